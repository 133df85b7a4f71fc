using System;
using System.Collections.Generic;

namespace UsbPrSimple
{
    /// <summary>
    /// Raised by JSR_Simple after devices were attached or removed.
    /// </summary>
    public class EventArgsUsbPrAttachDetach : EventArgs
    {
        public List<UsbPrDeviceInfo> ListOfNewlyAttachedDevices { get; private set; }
        public List<UsbPrDeviceInfo> ListOfDevicesJustRemoved { get; private set; }
        public List<UsbPrDeviceInfo> ListOfAttachedDevices { get; private set; }

        public EventArgsUsbPrAttachDetach(List<UsbPrDeviceInfo> listNew, List<UsbPrDeviceInfo> listRemoved, List<UsbPrDeviceInfo> listCurrent)
        {
            ListOfNewlyAttachedDevices = listNew;
            ListOfDevicesJustRemoved = listRemoved;
            ListOfAttachedDevices = listCurrent;
        }
    }

    /// <summary>
    /// Raised by JSR_Simple when a device failed to initialise or a transfer went wrong.
    /// </summary>
    public class EventArgsUsbWarning : EventArgs
    {
        public UsbPrDeviceInfo DeviceInfo { get; private set; }
        public string Message { get; private set; }

        public EventArgsUsbWarning(UsbPrDeviceInfo deviceInfo, string message)
        {
            DeviceInfo = deviceInfo;
            Message = message;
        }
    }
}

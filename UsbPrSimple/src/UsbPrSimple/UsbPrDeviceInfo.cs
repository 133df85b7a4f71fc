using System;

namespace UsbPrSimple
{
    /// <summary>
    /// What the attach/detach and warning events tell about a device. Its one channel has the
    /// unique name JSR_Simple.ChannelUniqueName gives it: "A " and the serial number.
    /// </summary>
    public class UsbPrDeviceInfo
    {
        public string ModelName { get; private set; }
        public string SerialNumber { get; private set; }
        public int ChannelCount { get; private set; }
        public int VendorID { get; private set; }
        public int ProductID { get; private set; }
        public string[] ChannelUniqueNames { get; private set; }

        public UsbPrDeviceInfo(string modelName, string serialNumber, int nChannels, int vendorID, int productID)
        {
            ModelName = modelName;
            SerialNumber = serialNumber;
            ChannelCount = nChannels;
            VendorID = vendorID;
            ProductID = productID;
            ChannelUniqueNames = new string[] { "A " + serialNumber };
        }
    }
}

/*
 * Carries one attach/detach notification as three lists of HID device info: devices newly
 * attached, devices just removed, and devices present now. The constructor stores the lists and
 * the read-only properties hand them back.
 */
using System;
using System.Collections.Generic;

namespace AlvoNix
{
    #pragma warning disable 1591        // Supress warning about missing XML in comment in public members
    public class EventArgsJSRHidAttachDetach : EventArgs
    {
        internal List<SimpleHID.HIDInfoSet> m_listDevicesNewlyAttached;
        internal List<SimpleHID.HIDInfoSet> m_listDevicesJustRemoved;
        internal List<SimpleHID.HIDInfoSet> m_listDevicesNowPresent;

        public List<SimpleHID.HIDInfoSet> ListOfNewlyAttachedDevices { get { return m_listDevicesNewlyAttached; } }
        public List<SimpleHID.HIDInfoSet> ListOfDevicesJustRemoved { get { return m_listDevicesJustRemoved; } }
        public List<SimpleHID.HIDInfoSet> ListOfDevicesNowPresent { get { return m_listDevicesNowPresent; } }

        public EventArgsJSRHidAttachDetach(List<SimpleHID.HIDInfoSet> listDevicesNewlyAttached,
            List<SimpleHID.HIDInfoSet> listDevicesJustRemoved,
            List<SimpleHID.HIDInfoSet> listDevicesNowPresent)
        {
            // The lists are kept by reference, not copied, so later changes by the caller show
            // through the properties, and a null argument stays null.
            m_listDevicesNewlyAttached = listDevicesNewlyAttached;
            m_listDevicesJustRemoved = listDevicesJustRemoved;
            m_listDevicesNowPresent = listDevicesNowPresent;
        }

    }
}

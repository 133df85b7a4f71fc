using System;
using ValroLio;

namespace UsbPrSimple {
    /// <summary>
    /// Base interface for all simple / project defs only.  Commonalities higher up must be separated
    /// because of the way c# handles multi inheritance (it doesn't)
    /// </summary>
    public interface IJSR_Simple {
        /// <summary>
        /// Handlers are added to a single event on the library singleton, so they receive
        /// attach/detach notifications for all devices.
        /// </summary>
        void SubscribeToAttachOrRemoveEvents(EventHandler handler);
        void UnSubscribeToAttachOrRemoveEvents(EventHandler handler);

        /// <summary>
        /// Lets the user application process the common usb warning events at its discretion.
        /// </summary>
        /// <param name="handler">the user's event handler / callback for the USB warnings</param>
        void SubscribeToUsbWarningEvents(EventHandler handler);
        void UnSubscribeToUsbWarningEvents(EventHandler handler);
    }

}

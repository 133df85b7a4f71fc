using System;

namespace UsbPrSimple
{
    /// <summary>
    /// A failed USB transfer (device gone, driver error, or no matching reply). Not a
    /// UsbPrException, so the hardware accessors can tolerate it on its own.
    /// </summary>
    public class UsbIOException : Exception
    {
        public UsbIOException(string msg) : base(msg)
        {
        }
    }
}

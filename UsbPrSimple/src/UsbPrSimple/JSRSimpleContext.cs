using System;

namespace UsbPrSimple
{
    /// <summary>
    /// The library an instrument was discovered through.
    /// </summary>
    public class JSRSimpleContext
    {
        public JSR_Simple JsrSimple { get; private set; }

        public JSRSimpleContext(JSR_Simple jsrSimple)
        {
            JsrSimple = jsrSimple;
        }
    }
}

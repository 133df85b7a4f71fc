using System;

namespace UsbPrSimple
{
    /// <summary>
    /// A serial number whose device gets the named model's defaults instead of its EEPROM.
    /// </summary>
    internal class SerialNumberOverride
    {
        public string model;
        public string serialNumber;

        public SerialNumberOverride(string model, string serialNumber)
        {
            this.model = model;
            this.serialNumber = serialNumber;
        }
    }
}

using ValroLio;

namespace JalviRo
{
    /// <summary>
    /// Identity of a simulated instrument.
    /// 
    /// This class is internal so that an instance of InstrumentId_Diag
    /// cannot be instantiated from any other assembly than this one.
    /// </summary>
    internal class InstrumentId_Diag : InstrumentIdentity
    {
        #region FIELDS (INTERNAL CONSTANTS)

        /// <summary>
        /// Model name used for default simulated instruments.
        /// </summary>
        internal const string STG_SIM_MODEL_NAME = "SIM";

        /// <summary>
        /// Format of the serial number of default simulated instruments (2-digit integer).
        /// </summary>
        internal const string STG_SIM_SERIAL_FORMAT = "D2";

        #endregion

        #region PROTECTED INTERNAL METHODS

        /// <summary>
        /// Constructs the identity from an explicit model name and serial number.
        /// </summary>
        /// <param name="modelName"></param>
        /// <param name="serialNumber"></param>
        /// <param name="address"></param>
        /// <param name="portName"></param>
        protected internal InstrumentId_Diag(string modelName, string serialNumber, int address = -1, string portName = "", string strPlugin = "")
            : base(modelName, serialNumber, "" /* was supposed to be strHardwareRevision*/, strPlugin)
        {
            // The port is built from portName and address. For example, "COM3" with address 2
            // gives "COM3:2", and with the default -1 it gives "COM3".
            SetPortAndAddress(portName, address);
        }

        /// <summary>
        /// Constructs a default simulated identity from an instance number.
        /// </summary>
        /// <param name="instanceNum"></param>
        protected internal InstrumentId_Diag(int instanceNum, string strPlugin = "")
            : base(STG_SIM_MODEL_NAME, instanceNum.ToString(STG_SIM_SERIAL_FORMAT), "", strPlugin)
        {
            // Call method to build port from given info
            SetPortAndAddress(null /* portName */, instanceNum);
        }

        /// <summary>
        /// Composes the Port from portName ("SOFTWARE" if none is given)
        /// and, if not negative, the address.
        /// </summary>
        /// <param name="portName"></param>
        /// <param name="address"></param>
        protected internal void SetPortAndAddress(string portName, int address)
        {
            // Compose port parameter string
            if (string.IsNullOrWhiteSpace(portName))
            {
                // A null, empty or whitespace port name falls back to "SOFTWARE". The
                // instance-number constructor gives instance 3 the serial "03" and the port
                // "SOFTWARE:3"; instance 123 keeps all three digits.
                Port = "SOFTWARE";
                // Only a negative address is omitted. Address 0 still gives "SOFTWARE:0".
                if (address >= 0)
                {
                    Port += ":" + address;
                }
            }
            else
            {
                Port = portName;
                if (address >= 0)
                {
                    Port += ":" + address;
                }
            }
        }
        #endregion
    }
}

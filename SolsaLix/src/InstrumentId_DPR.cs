/*
 * Builds an instrument identity for a DPR instrument, either from a live connection or from
 * explicit values, trimming the model name and serial number in both cases. The two constructors
 * form the Port text from the port name and address by different rules.
 */
using System;

using ValroLio;

namespace SolsaLix
{
    public class InstrumentId_DPR : InstrumentIdentity
    {
        #region Constructors

        internal InstrumentId_DPR(DPRConnection conn)
        {
            if (conn == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Connection cannot be NULL");
            }

            ModelName = conn.ModelName.Trim();
            SerialNum = conn.SerialNumber.Trim();

            // The address is always appended here, even when it is 0: port COM3 at address 0 gives
            // "COM3:0".
            Port = string.Format("{0}:{1}", conn.SerialPortName, conn.Address);
            PluginName = GetType().Assembly.GetName().Name;
        }
        internal InstrumentId_DPR(string modelName, string serialNumber, string portName = null, int address = -1, string strPlugin = "")
            : base(modelName, serialNumber, "", strPlugin)
        {
            // Trim needs non-null modelName and serialNumber; a null value throws here.
            ModelName = modelName.Trim();
            SerialNum = serialNumber.Trim();

            // An address of 0 or less counts as absent. With no port name, address 5 gives "5" and
            // -1 leaves Port unassigned here. With port COM3, address 5 gives "COM3:5" and 0 gives
            // "COM3".
            if (string.IsNullOrWhiteSpace(portName))
            {
                if (address > 0)
                {
                    Port = address.ToString();
                }
            }
            else
            {
                if (address > 0)
                {
                    Port = portName + ":" + address.ToString();
                }
                else
                {
                    Port = portName;
                }
            }
        }
        #endregion
    }
}

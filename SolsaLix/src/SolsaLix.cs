using System.Collections.Generic;
using ValroLio;

namespace SolsaLix
{
    /// <summary>
    /// Data types
    /// </summary>
    public enum DATATYPE
    {
        INT,
        BOOL,
        FLOAT,
        DOUBLE,
        STRING,
        INTARR,
        FLOATARR,
        DOUBLEARR,
        STRINGARR
    }

    /// <summary>
    /// IO interface to the DPR instruments
    /// </summary>
    internal interface DPRIOInterface
    {
        bool Abort { get; }
        void AddDeviceToPoll(DPRChannel channel);
        void RemoveDeviceToPoll(DPRChannel channel);
        List<DPRConnection> DPRDetectDevices(string strSerialPortName);
        bool DPRSendCommand(DPRChannel channel, int command, int value);
        int DPRSendQuery(DPRChannel channel, int command);
        /// <summary>
        /// The target value 82 is passed for every receiver inquiry. The type selects the field: 0
        /// for the model, 1 for the serial number, 2 for the revision and 3 for the hardware serial
        /// number.
        /// </summary>
        byte[] DPRSendInquiry(DPRChannel channel, int type, int target);
        bool DPRIsPulserPresent(DPRChannel channel, out bool pulserEnabled);
        byte[] DPRReadPulserModel(DPRChannel channel);
    }

    /// <summary>
    /// A client of the DPRIOParser, identified by its address
    /// </summary>
    internal interface DPRIOParserClient
    {
        /// <summary>
        /// Zero means the client has not been given an address, and AddParserClient assigns one.
        /// </summary>
        byte Address { get; }
        /// <summary>
        /// These are packets that have arrived for this client.
        /// </summary>
        List<DPRPacket> IncomingPackets { get; }
        /// <summary>
        /// The parser calls this on unaddressed clients when it registers them.
        /// </summary>
        void SetInstrumentAddress(byte address);
    }

    /// <summary>
    /// Pulse hot swap modes
    /// </summary>
    public enum PULSER_HOTSWAP_MODE
    {
        DETACH_REATTACH,
        SEND_PROPERTY_CHANGE_EVENTS
    };

    public enum READWRITE
    {
        READ,
        WRITE
    };
}

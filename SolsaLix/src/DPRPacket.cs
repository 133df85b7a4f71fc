/*
 * Defines the exception type for DPR-series instrument I/O and a packet wrapper over the raw bytes
 * exchanged with an instrument. A DPRPacket holds its DPRIOParserClient connection and a byte
 * array, and reads fields at fixed offsets: the address at 0, the count of bytes after the count
 * at 1, the command at 2 with its top bit masked off, and the payload from 3 onward. The constants
 * name address-mode, internal query and channel command codes and the reply lengths expected for
 * queries; DPRProtocol aliases many of them. Most accessors return zero or an empty array when the
 * packet is too short to hold their field.
 */
using System;
using ValroLio;

namespace SolsaLix
{
    #region ExceptionDPRIO
    /// <summary>
    /// Corresponds to the error codes found in IO.h.  This exception class is thrown exclusively by the DPRIOPacket
    /// class for handling communications with the DPR series instruments.
    /// </summary>
    public class ExceptionDPRIO : Exception
    {
        /// <summary>
        /// NONE is the first member, so an unset DPRERROR value equals NONE.
        /// </summary>
        public enum DPRERROR
        {
            NONE,
            DPR_OTHER_EXCEPTION,
            DPR_SERIAL_PORT_NOT_FOUND,
            DPR_SERIAL_PORT_OPEN_ERROR,
            DPR_COMMUNICATION_FAILURE,
            DPR_INTERNAL_SOFTWARE_ERROR,
            DPR_BAD_ADDRESS_IN_DPR_PACKET,
            DPR_BAD_COUNT_IN_DPR_PACKET,
            DPR_PULSER_UNKNOWN,
            DPR_INSTRUMENT_NOT_READY,
            DPR_RECEIVER_UNKNOWN,
            DPR_INTERNAL_CMD_NOT_SUPPORTED,
            DPR_PROPERTY_NOT_SUPPORTED,
            DPR_BAD_VALUE_FROM_DEVICE,
            DPR_ADDRESSES_EXHAUSTED
        }

        private DPRERROR m_errorCode;
        public DPRERROR ErrorCode { get { return m_errorCode; } }
        /// <summary>
        /// Name of the serial port involved; empty when the thrower passes none.
        /// </summary>
        public string SerialPortName { get; protected set; }

        public ExceptionDPRIO(DPRERROR errcode, string msg, string strSerialPort = "")
            : base(msg)
        {
            m_errorCode = errcode;
            this.SerialPortName = strSerialPort;
        }

        /// <summary>
        /// Joins the inner exception's message to msg on a new line, e.g. "Open failed" and "Access
        /// denied" become "Open failed\r\nAccess denied"; innerException must be non-null because
        /// its Message is read before the base constructor runs.
        /// </summary>
        public ExceptionDPRIO(DPRERROR errcode, string msg, Exception innerException, string strSerialPort = "")
            : base(innerException.Message == null ? msg : msg + "\r\n" + innerException.Message, innerException)
        {
            m_errorCode = errcode;
            this.SerialPortName = strSerialPort;
        }
    }
    #endregion

    #region DPRPacket
    internal class DPRPacket
    {
        public enum PACKETTYPE
        {
            INFORESPONSE,
            CMDRESPONSE
        }

        public enum READWRITE
        {
            WRITE,
            READ
        }

        #region -- Constants --
        /// <summary>
        /// Byte offsets within a packet: address, then a count of the bytes that follow it, then
        /// the command, then two value bytes; a default packet is five bytes long.
        /// </summary>
        public const int DPR_ADDRESS_OFST       = 0;
        public const int DPR_LENGTH_OFST        = 1;
        public const int DPR_COMMAND_OFST       = 2;
        public const int DPR_VALUE1_OFST        = 3;
        public const int DPR_VALUE2_OFST        = 4;
        public const int DPR_DEFAULT_LENGTH     = 5;
        /// <summary>
        /// The header accessors compare Length with this offset, so a packet must hold more than 2
        /// bytes before address, count or command are read from it.
        /// </summary>
        public const int DPR_MSG_ADDRESS_CMD_OFFSET = 2;
        public const int DPR_MSG_ADDRESS_ADDR_OFFSET = 3;
        public const int MIN_PKT_SZ             = 4;
        public const int MAX_PKT_SZ             = 32;

        /// <summary>
        /// DPRCommand applies DPR_COMMAND_MASK, so a reply byte of 0xF6, which is command 0x76 with
        /// the top bit set, still reads as 0x76.
        /// </summary>
        public const byte DPR_COMMAND_MASK      = 0x7F;
        public const byte DPR_ADDR_RESPONSE_MASK = 0x40;
        public const byte DPR_RESPONSE_MASK = 0x80;

        #region ENUM for ADDRESS
        /// <summary>
        /// These address-mode codes are reused by DPRForm3Protocol.COMMANDS as its AM_ members.
        /// </summary>
        public const byte ADDR_START_DETECT    = 0x0044;
        public const byte ADDR_SET_ADDRESS     = 0x0041;
        public const byte ADDR_END_DETECT      = 0x0045;
        public const byte ADDR_INFO_QUERY      = 0x0049;
        #endregion

        #region ENUM for the INTERNAL Commands
        /// <summary>
        /// Query targets and selectors; each ICMD_RESP_LEN_ constant is the reply length expected
        /// for the matching QUERYVALUE selector, e.g. a MODELNAME query expects 6 bytes and a
        /// REVISION query 2.
        /// </summary>
        public const byte ICMD_TARGET_PULSER = 0x0050;
        public const byte ICMD_TARGET_RECEIVER = 0x0052;
        public const byte ICMD_TARGET_INSTRUMENT = 0x004F;
        public const byte ICMD_QUERYVALUE_MODELNAME = 0x0000;
        public const byte ICMD_QUERYVALUE_SERIALNUM = 0x0001;
        public const byte ICMD_QUERYVALUE_REVISION = 0x0002;
        public const byte ICMD_QUERYVALUE_HWSERIALNUM = 0x0003;
        public const byte ICMD_QUERYVALUE_BANDWIDTH = 0x0004;
        public const byte ICMD_QUERYVALUE_MAX_VOLTS = 0x0005;
        public const byte ICMD_QUERYVALUE_HIGH_PASS = 0x0006;
        public const byte ICMD_QUERYVALUE_LOW_PASS = 0x0007;
        public const byte ICMD_QUERYVALUE_CAPACITORS = 0x0008;
        public const byte ICMD_QUERYVALUE_FRONTPNL = 0x0009;
        public const byte ICMD_QUERYVALUE_GAIN_RANGE = 0x000A;
        public const int ICMD_RESP_LEN_MODELNAME        = 6;
        public const int ICMD_RESP_LEN_SERIALNUM        = 6;
        public const int ICMD_RESP_LEN_REVISION         = 2;
        public const int ICMD_RESP_LEN_HWSERIALNUM      = 6;
        public const int ICMD_RESP_LEN_BANDWIDTH        = 2;
        public const int ICMD_RESP_LEN_MAX_VOLTS        = 3;
        public const int ICMD_RESP_LEN_HIGH_PASS        = 16;
        public const int ICMD_RESP_LEN_LOW_PASS         = 16;
        public const int ICMD_RESP_LEN_CAPACITORS       = 17;
        public const int ICMD_RESP_LEN_FRONTPNL         = 2;
        public const int ICMD_RESP_LEN_GAIN             = 7;
        /// <summary>
        /// Positions within the two-byte revision reply.
        /// </summary>
        public const int ICMD_RESP_REVISION_FW          = 0;
        public const int ICMD_RESP_REVISION_HW          = 1;
        public const byte ICMD_RESP_FRONTPNL_NONE       = 0x00FF;
        public const byte ICHAN_QUERY_INSTRUMENT = 0x004D;
        public const byte ICHAN_QUERY_CHANNEL_A = 0x0041;
        public const byte ICHAN_QUERY_CHANNEL_B = 0x0042;
        public const byte IPART_QUERY_INSTRUMENT = 0x004F;
        public const byte IPART_QUERY_RECEIVER = 0x0052;
        public const byte IPART_QUERY_PULSER = 0x0050;
        #endregion

        #region DPR Query Values...
        public const byte DPR_EXPECTED_BLINKRATE = 2;
        public const byte DPR_EXPECTED_MODELNAME = 5;
        public const byte DPR_EXPECTED_REVISION  = 2;
        public const byte DPR_EXPECTED_HWSERNUM = 13;
        public const byte DPR_EXPECTED_RECEIVER_SERNUM = 10;
        public const byte DPR_EXPECTED_PULSER_SERNUM = 7;
        #endregion

        // Query for DPR500
        public const byte DPR500_PULSER_QUERY_PRESENT = 0x80;
        public const byte DPR500_PULSER_QUERY_NAME    = 0x81;

        // FOR DPR300
        public const int DPR300_MASK_PULSER_VOLTAGE = 0x0F;
        /// <summary>
        /// The front-panel enable values form a 16-bit mask with one bit per command, from 0x0200
        /// down to 0x0001, so several can be combined with OR and tested with AND.
        /// </summary>
        public const UInt16 DPR300_FP_ENABLE_VOLTAGE   = 0x0200;   // if the "voltage" command is sent
        public const UInt16 DPR300_FP_ENABLE_IMPEDANCE = 0x0100;   // if the "impedance" command is sent
        public const UInt16 DPR300_FP_ENABLE_DAMPING   = 0x0080;   // if the "damping" command is sent
        public const UInt16 DPR300_FP_ENABLE_GAIN      = 0x0040;   // if the "gain" command is sent
        public const UInt16 DPR300_FP_ENABLE_HIGH_PASS = 0x0020;   // if the "high_pass" command is sent
        public const UInt16 DPR300_FP_ENABLE_LOW_PASS  = 0x0010;   // if the "low_pass" command is sent
        public const UInt16 DPR300_FP_ENABLE_ENERGY    = 0x0008;   // if the "energy" command is sent
        public const UInt16 DPR300_FP_ENABLE_PRF       = 0x0004;   // if the "PRF" command is sent
        public const UInt16 DPR300_FP_ENABLE_TRIG_SRC  = 0x0002;   // if the "triggerSource" command is sent
        public const UInt16 DPR300_FP_ENABLE_RCVRMODE  = 0x0001;   // if the "recieverMode" command is sent

        //**************************************************************************************
        //****************************** DPR 500 V1294 Only Commands
        //**************************************************************************************
        public const byte CMD_DPR_BLINKRATE        = 0x62;    //98
        public const byte CMD_DPR300_CONFIGURE     = 0x63;    //99
        public const byte CMD_DPR300_DAMPING       = 0x64;    //100
        public const byte CMD_DPR300_ENERGY        = 0x65;    //101
        /// <summary>
        /// Two codes carry different DPR300 and DPR500 meanings: 0x66 is both FRAC_GAIN and
        /// PULSER_F, and 0x6D both MODE and MASTER_SLAVE, so the code byte alone does not say which
        /// meaning applies.
        /// </summary>
        public const byte CMD_DPR300_FRAC_GAIN     = 0x66;    //102 n/a
        public const byte CMD_DPR500_PULSER_F      = 0x66;    //102 - pulser frequency
        public const byte CMD_DPR_RAW_GAIN         = 0x67;    //103
        public const byte CMD_DPR_HIGH_PASS_FILTER = 0x68;    //104
        public const byte CMD_DPR_INFO_QUERY       = 0x69;    //105
        public const byte CMD_DPR_LOW_PASS_FILTER  = 0x6C;    //108 n/a
        public const byte CMD_DPR300_MODE          = 0x6D;    //109 n/a
        public const byte CMD_DPR500_MASTER_SLAVE  = 0x6D;    //109 - master/slave
        public const byte CMD_DPR_PULSER_ENABLE    = 0x6F;    //111
        public const byte CMD_DPR_RAW_PRF          = 0x70;    //112
        public const byte CMD_DPR300_RECEIVERMODE  = 0x72;    //114 n/a
        public const byte CMD_DPR_TRIGGER_SOURCE   = 0x74;    //116
        public const byte CMD_DPR_PULSER_VOLTAGE   = 0x76;    //118
        public const byte CMD_DPR300_PULSER_IMPEDANCE = 0x7A; //122 n/a
        public const byte CMD_DPR300_TRIGGER_IMPEDANCE = 0x78; //120 n/a
        #endregion
        /// <summary>
        /// Same value as DPR_RESPONSE_MASK, and exactly the bit that DPR_COMMAND_MASK strips.
        /// </summary>
        public const byte CMD_DPR_QUERY_MASK       = 0x80;    //128


        #region -- Member Variables --
        /// <summary>
        /// Set once in the constructor and never null afterwards.
        /// </summary>
        protected DPRIOParserClient m_connection;
        protected byte[] m_bytes;
        #endregion


        #region -- Accessors --
        public DPRIOParserClient Connection { get { return m_connection; } }
        public byte[] Bytes { 
            get 
            { 
                return m_bytes; 
            }
        }
        /// <summary>
        /// Zero only when no array is held; every header and payload accessor checks this value
        /// before indexing.
        /// </summary>
        public int Length { get { return (m_bytes == null) ? 0 : m_bytes.Length; } }
        #endregion

        #region -- Public Functions --
        public override string ToString()
        {
            // Prints the connection's own string, then the length and the three header bytes in
            // hex, e.g. a packet 01 03 76 2C shows "4 bytes: [01][03][76]".
            return string.Format("{0} DPRPacket: {1} bytes: [{2:X2}][{3:X2}][{4:X2}]", this.m_connection, this.Length, this.Address, this.NumBytesAfterCount, this.DPRCommand);
        }
        #endregion

        #region -- Public Accessors --

        /// <summary>
        /// Return the bytes of this packet as an array of integers instead of bytes
        /// </summary>
        public int[] BytesAsInts
        {
            get
            {
                // Each byte is widened to its unsigned value from 0 to 255; an empty array is
                // returned rather than null.
                int len = this.Length;
                if (len > 0)
                {
                    int[] bytes_as_ints = new int[len];
                    for (int i = 0; i < len; ++i)
                    {
                        bytes_as_ints[i] = Convert.ToInt32(m_bytes[i]);
                    }
                    return bytes_as_ints;
                }
                return new int[0];
            }
        }


        /// <summary>
        /// The DPR Receiver Address from the Received Register Contents
        /// </summary>
        public byte Address
        {
            // Requires at least three bytes, so a two-byte packet reports address 0 even though
            // byte 0 is present.
            get { return (this.Length > DPR_MSG_ADDRESS_CMD_OFFSET) ? this.m_bytes[DPR_ADDRESS_OFST] : (byte)0; }
        }

        /// <summary>
        /// The Numer of Bytes after Count from the Received Register Contents
        /// </summary>
        public byte NumBytesAfterCount
        {
            // The same three-byte threshold applies, so a short packet reports a count of 0.
            get { return (this.Length > DPR_MSG_ADDRESS_CMD_OFFSET) ? this.m_bytes[DPR_LENGTH_OFST] : (byte)0; }
        }
        
        /// <summary>
        /// The DPR Command from the Received Register Contents
        /// </summary>
        public byte DPRCommand
        {
            // The top bit is dropped, so a query or response form of a command reads the same as
            // the plain code.
            get { return (this.Length > DPR_MSG_ADDRESS_CMD_OFFSET) ? (byte)(this.m_bytes[DPR_COMMAND_OFST] & DPR_COMMAND_MASK) : (byte)0; }
        }
        
        /// <summary>
        /// Value of the 3rd (1st Payload) Received Register Contents
        /// </summary>
        public int Value
        {
            // Needs at least four bytes; a packet holding only the three header bytes gives 0.
            get { return (this.Length > DPR_VALUE1_OFST) ? this.m_bytes[DPR_VALUE1_OFST] : 0; }
        }

        /// <summary>
        /// returns the 2 byte value consisting of bytes 3 & 4 of the received payload
        /// If the length of the payload is 3 bytes instead of 5 bytes, only bytes 3 is payload
        /// </summary>
        public int Value2Byte
        {
            // Five or more bytes combine byte 3 as the high byte and byte 4 as the low byte, e.g.
            // 0x01 and 0x2C give 0x012C = 300; a four-byte packet returns byte 3 on its own.
            get { return (this.Length < DPR_DEFAULT_LENGTH) ? this.m_bytes[DPR_VALUE1_OFST] : (this.m_bytes[DPR_VALUE1_OFST] << 8) + this.m_bytes[DPR_VALUE2_OFST]; }
        }

        /// <summary>
        /// Payload of Received Register Contents
        /// </summary>
        public byte[] Payload
        {
            get
            {
                byte[] payload;
                // Everything from offset 3 to the end is payload, e.g. a 7-byte packet gives 4
                // payload bytes; the result is a new array, so changing it does not alter the
                // packet.
                if (this.Length > DPR_VALUE1_OFST)
                {
                    payload = new byte[this.Length - DPR_VALUE1_OFST];
                    for (int i = 0; i < payload.Length; ++i)
                    {
                        payload[i] = m_bytes[i + DPR_VALUE1_OFST];
                    }
                }
                else
                {
                    payload = new byte[0];
                }
                return payload;
            }
        }

        /// <summary>
        /// Payload asc of Received Register Contents converted to String (stringified),
        /// with control characters shown as '.'
        /// </summary>
        public string PayloadString
        {
            get
            {
                byte[] payload = this.Payload;
                char[] chars = new char[payload.Length];
                for (int i = 0; i < payload.Length; ++i)
                {
                    // Each byte becomes the char with the same code; codes 0x00-0x1F and 0x7F-0x9F
                    // are control characters and show as '.', and all others print as themselves.
                    char c = Convert.ToChar(payload[i]);
                    chars[i] = char.IsControl(c) ? '.' : c;
                }
                return new string(chars);
            }
        }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="bytes"></param>
        public DPRPacket(DPRIOParserClient connection, byte[] bytes)
        {
            // Both checks run before any field is assigned, so every constructed packet has a
            // connection and at least one byte.
            if (connection == null)
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, "DPR Connection cannot be NULL");

            if ((bytes == null) || (bytes.Length == 0))
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, "Byte Array cannot be NULL or EMPTY");

            m_connection = connection;
            // The caller's array is stored as is, not copied, so later changes to it appear
            // through Bytes and every accessor.
            m_bytes = bytes;
        }
    }
    #endregion
}

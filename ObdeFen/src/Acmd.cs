/*
 * Describes one command frame on the device link as a flat byte array. The frame is a six-byte
 * header (destination, source, sequence, command, attribute flags, payload length) followed by up
 * to 48 payload bytes. makeRequest builds a fresh frame from its parts. The public constructor
 * wraps an array the caller already has without copying it, so every property reads and writes
 * that caller's bytes in place. The Payload getter is the only accessor that copies, taking Len
 * bytes from offset 6.
 */
using ValroLio;

namespace ObdeFen
{
    public class Acmd
    {
        #region constants

        // Attributes
        public const int ACMD_ATTR_NONE = 0x00;
        /// <summary>
        /// Attribute values for the byte at ACMD_OFF_ATTR. Each is a distinct bit, so several can
        /// be combined in one attribute byte.
        /// </summary>
        public const int ACMD_ATTR_REPLY = 0x01;
        public const int ACMD_ATTR_READONLY = 0x02;
        public const int ACMD_ATTR_ERROR = 0x04;

        // Error codes
        public const int ACMD_ERR_ADDR_BAD = 0x40;
        public const int ACMD_ERR_WRONG_STATE = 0x041;
        public const int ACMD_ERR_TIMEOUT = 0x42;
        public const int ACMD_ERR_UNK_CMD = 0x043;
        public const int ACMD_ERR_SEQ_OOB = 0x044;
        public const int ACMD_ERR_BAD_LEN = 0x45;
        public const int ACMD_ERR_EEPROM_ADR_OOB = 0x46;
        public const int ACMD_ERR_VALUE_OOR = 0x47;
        public const int ACMD_ERR_EEPROM_CRC_BAD = 0x48;


        // Commands
        public const int ACMD_CMD_RPT_ADDR = 0x11;
        /// <summary>
        /// General commands sit at 0x11 to 0x19, remote pulser commands at 0x20 to 0x2E and
        /// receiver commands at 0x30 to 0x52. USBPACKET.setCmd maps property IDs onto these codes.
        /// </summary>
        public const int ACMD_CMD_DEST_ADDRS = 0x12;
        public const int ACMD_CMD_BUF_TEST = 0x13;
        public const int ACMD_CMD_BBARQ_STATS = 0x14;
        public const int ACMD_CMD_SET_DIAG_LED_CODE = 0x15;
        public const int ACMD_CMD_PCMDS_ENABLE = 0x16;
        public const int ACMD_CMD_DIAG_UART_SEND = 0x17;
        public const int ACMD_CMD_GET_ERR_LOG = 0x18;
        public const int ACMD_CMD_GET_FIRMWARE_VER = 0x19;


        // commands for Remote Pulser
        public const int ACMD_CMD_RP_READ_EEPROM = 0x20;
        public const int ACMD_CMD_RP_WRITE_EEPROM = 0x21;
        public const int ACMD_CMD_RP_WRITE_EEPROM_ROW = 0x22;
        public const int ACMD_CMD_RP_EEPROM_QUERY = 0x23;
        public const int ACMD_CMD_RP_DAMPING_IDX = 0x24;
        public const int ACMD_CMD_RP_ECHO_THRU = 0x25;
        public const int ACMD_CMD_RP_ENERGY_IDX = 0x26;
        public const int ACMD_CMD_RP_DIAG_MODE = 0x27;
        public const int ACMD_CMD_RP_HV_NOTIFY = 0x28;
        public const int ACMD_CMD_RP_SET_LED_COLORS = 0x29;
        public const int ACMD_CMD_RP_LED_OVERRIDE = 0x2a;
        public const int ACMD_CMD_RP_SET_ATTEN = 0x2b;
        public const int ACMD_CMD_RP_GET_DIE_TEMP = 0x2c;
        public const int ACMD_CMD_RP_OVERHEATSTATUS = 0x2d;
        public const int ACMD_CMD_RP_HV_CUTOFF = 0x2e;

        // commands for the Recvr Pulser
        public const int ACMD_CMD_RCVR_READ_EEPROM = 0x30;
        public const int ACMD_CMD_RCVR_WRITE_EEPROM = 0x31;
        public const int ACMD_CMD_RCVR_WRITE_EEPROM_ROW = 0x32;
        public const int ACMD_CMD_RCVR_EEPROM_QUERY = 0x33;
        public const int ACMD_CMD_RCVR_CAL_MODE = 0x34;
        public const int ACMD_CMD_RCVR_GAIN = 0x35;
        public const int ACMD_CMD_RCVR_HV_ENABLE = 0x36;
        public const int ACMD_CMD_RCVR_HV_VALUE = 0x37;
        public const int ACMD_CMD_RCVR_TRIG_ENABLE = 0x38;
        public const int ACMD_CMD_RCVR_TRIG_MODE = 0x39;
        public const int ACMD_CMD_RCVR_TRIG_50OHMS = 0x3A;
        public const int ACMD_CMD_RCVR_PRF = 0x3B;
        public const int ACMD_CMD_RCVR_LPF = 0x3C;
        public const int ACMD_CMD_RCVR_HPF = 0x3D;
        public const int ACMD_CMD_RCVR_LED_BLINK = 0x3E;
        public const int ACMD_CMD_RCVR_GET_STATUS = 0x3F;
        public const int ACMD_CMD_RCVR_SET_PULSER = 0x40;
        public const int ACMD_CMD_RCVR_RESET_PULSER = 0x41;
        public const int ACMD_CMD_RCVR_CHK_RP_COMM = 0x42;
        public const int ACMD_CMD_RCVR_GET_VOLTAGES = 0x43;
        public const int ACMD_CMD_RCVR_SET_ATTENS = 0x44;
        public const int ACMD_CMD_RCVR_HV_DAC = 0x45;
        public const int ACMD_CMD_RCVR_HV_DROOP = 0x46;
        public const int ACMD_CMD_RCVR_HV_ADC = 0x47;
        public const int ACMD_CMD_RCVR_EEPROM_CKSUM = 0x48;
        public const int ACMD_CMD_RCVR_GET_DIE_TEMP = 0x49;
        public const int ACMD_CMD_RCVR_PLSRCONN_DIAG = 0x4A;
        public const int ACMD_CMD_RCVR_N_PC_GLITCHES = 0x4B;
        public const int ACMD_CMD_RCVR_FINEGAINVDACS = 0x4C;
        public const int ACMD_CMD_RCVR_HV_CUTOFF = 0x4D;
        public const int ACMD_CMD_RCVR_HV_AMPS_CUTOFF = 0x4E;
        public const int ACMD_CMD_RCVR_HV_CUTOFF_DELAY = 0x4F;
        public const int ACMD_CMD_RCVR_COSINE_TEST = 0x50;
        public const int ACMD_CMD_RCVR_HVLUT_CMPRS = 0x51;
        public const int ACMD_CMD_RCVR_HVLUT_CHECK = 0x52;
        

        /// <summary>
        /// Offsets count from the first byte of the frame, not of the USB report. USBPACKET places
        /// the frame at report byte 3, so ACMD_OFF_CMD lands on report byte 6. The six header bytes
        /// plus the 48-byte maximum payload give 54 bytes, the same as USBPACKET.NBYTES_IN_EXTRA.
        /// </summary>
        public const int ACMD_OFF_ADDR = 0x00;
        public const int ACMD_OFF_SRCADDR = 0x01;
        public const int ACMD_OFF_SEQ = 0x02;
        public const int ACMD_OFF_CMD = 0x03;
        public const int ACMD_OFF_ATTR = 0x04;
        public const int ACMD_OFF_LEN = 0x05;
        public const int ACMD_OFF_PAYLOAD = 0x06;
        public const int ACMD_NBYTES_MAX_PAYLOAD = 48;        // max length


        #endregion

        #region Variables
        // Provide internal access to these variables...
        internal Del_handleAcmdReply m_delAcmdCompleteHandler;
        internal object m_callbackContext;
        /// <summary>
        /// Backing store for every property. With the public constructor this is the caller's own
        /// array, not a copy.
        /// </summary>
        internal byte[] m_acmdBytes;

        #endregion
        /// <summary>
        /// Builds a new frame array sized header plus payload, with the source address written as 0
        /// and destAddr truncated to its low byte. A null payload gives a 7-byte frame whose LEN is
        /// 1 and whose single payload byte is 0x55, so the device still receives one payload byte.
        /// A non-null empty array gives a 6-byte frame with LEN 0 and no payload.
        /// </summary>
        internal static byte[] makeRequest(int destAddr, byte seq, byte acmd_cmd, byte attr, byte[] payloadBytes = null)
        {
            // Payload is 48 bytes MAX.   Max packet should be 54 bytes.

            int acmd_len = 0x01;

            if (payloadBytes != null) acmd_len = payloadBytes.Length;

            // The array is sized from the full payload length before the clamp below. A 50-byte
            // payload therefore yields a 56-byte array whose LEN reads 48 and whose last two bytes
            // stay zero.
            byte[] bytes = new byte[ACMD_OFF_PAYLOAD + acmd_len];

            bytes[ACMD_OFF_ADDR] = (byte)destAddr;
            bytes[ACMD_OFF_SRCADDR] = (byte)0;   // src is ALWAYS 0x00
            bytes[ACMD_OFF_SEQ] = seq;
            bytes[ACMD_OFF_CMD] = acmd_cmd;
            bytes[ACMD_OFF_ATTR] = attr;


            if (payloadBytes == null)
            {

                bytes[ACMD_OFF_LEN] = 0x01;
                bytes[ACMD_OFF_PAYLOAD] = (byte)0x55;	// Bogus value to see if we can consistently ignore this; also put in EEPROM.c  

            }
            else
            {

                // Only the first 48 payload bytes are counted in LEN and copied.
                if (acmd_len > ACMD_NBYTES_MAX_PAYLOAD)
                {
                    // ignore bytes beyond max length
                    acmd_len = (int)ACMD_NBYTES_MAX_PAYLOAD;
                }

                bytes[ACMD_OFF_LEN] = (byte)acmd_len;

                for (int i = 0; i < acmd_len; i++)
                {
                    bytes[ACMD_OFF_PAYLOAD + i] = payloadBytes[i];
                }
            }

            return bytes;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="Acmd"/> class.
        /// </summary>
        /// <param name="bytes">Bytes.</param>
        public Acmd(byte[] bytes)
        {
            m_delAcmdCompleteHandler = null;
            m_callbackContext = null;
            // The array is kept by reference, so the setters write straight into it.
            // USBPACKET.getAcmd passes its own packet buffer here, which means edits made through
            // this Acmd change the packet that is later serialised.
            m_acmdBytes = bytes;
        }


        #region Properties
        public byte Addr
        {
            get { return m_acmdBytes[ACMD_OFF_ADDR]; }
            set { m_acmdBytes[ACMD_OFF_ADDR] = value; }
        }

        public byte SrcAddr
        {
            get { return m_acmdBytes[ACMD_OFF_SRCADDR]; }
            set { m_acmdBytes[ACMD_OFF_SRCADDR] = value; }
        }

        public byte Cmd
        {
            get { return m_acmdBytes[ACMD_OFF_CMD]; }
            set { m_acmdBytes[ACMD_OFF_CMD] = value; }
        }

        public byte Seq
        {
            get { return m_acmdBytes[ACMD_OFF_SEQ]; }
            set { m_acmdBytes[ACMD_OFF_SEQ] = value; }
        }

        public byte Attr
        {
            get { return m_acmdBytes[ACMD_OFF_ATTR]; }
            set { m_acmdBytes[ACMD_OFF_ATTR] = value; }
        }

        public byte Len
        {
            get { return m_acmdBytes[ACMD_OFF_LEN]; }
            set { m_acmdBytes[ACMD_OFF_LEN] = value; }
        }

        public byte[] Payload
        {
            get
            {
                // Makes a copy of the payload and returns it....
                byte[] p;
                // Len is read from the frame itself. If the LEN byte is larger than the number of
                // bytes after offset 6, this loop throws IndexOutOfRangeException. A fresh array
                // is built on every read.
                p = new byte[Len];
                for (int i = 0; i < Len; i++)
                {
                    p[i] = m_acmdBytes[ACMD_OFF_PAYLOAD + i];
                }
                return p;
            }
        }
        #endregion

        /// <summary>
        /// Leaves m_acmdBytes null, so every property throws NullReferenceException until the array
        /// is assigned elsewhere in the assembly.
        /// </summary>
        internal Acmd()
        {
            m_delAcmdCompleteHandler = null;
            m_callbackContext = null;
            m_acmdBytes = null;
        }
    }
}

/*
 * Represents one instrument reached through a shared serial port connection. It caches the
 * instrument's identity values (model, serial number, revisions, bandwidth, voltage and gain
 * range) behind plain properties, and it holds a daisy-chain depth and a byte address. The
 * constructor requires an open port on the supplied port connection and registers the object as a
 * client of that port's packet parser. Polling of a channel is started and stopped by passing the
 * channel to the same port connection. IsDPR500 starts true, which keeps HasFrontPanel false until
 * IsDPR500 is cleared.
 */
using System.Collections.Generic;

using ValroLio;
using System.Security.Cryptography;
using System.Security;


namespace SolsaLix
{
    internal class DPRConnection : DPRIOParserClient
    {
        public enum OPERATINGMODE { ADDR_ASSIGN, NORMAL };

        // Inquiry types (the 'I' address-mode inquiry and SC_INQUIRY)
        public enum INQUIRY
        {
            MODEL_NAME = DPRPacket.ICMD_QUERYVALUE_MODELNAME,
            SERIAL_NUMBER = DPRPacket.ICMD_QUERYVALUE_SERIALNUM,
            FWHW_REVISIONS = DPRPacket.ICMD_QUERYVALUE_REVISION,
            DAISYNUM = DPRPacket.ICMD_QUERYVALUE_HWSERIALNUM,
            BANDWIDTH = DPRPacket.ICMD_QUERYVALUE_BANDWIDTH,
            MAX_VOLTAGE = DPRPacket.ICMD_QUERYVALUE_MAX_VOLTS,
            FRONTPANEL_FWHW_REVS = DPRPacket.ICMD_QUERYVALUE_FRONTPNL,
            GAIN_RANGE = DPRPacket.ICMD_QUERYVALUE_GAIN_RANGE,
            PULSER_WIDTH = 11,
            MAXPRF = 12,
            PULSER_ENABLED_STATUS = 13
        };

        public enum INQUIRE_PULSER
        {
            INQUIRY_PULSER_STATUS = DPRPacket.DPR500_PULSER_QUERY_PRESENT,
            INQUIRY_PULSER_TYPE_NAME = DPRPacket.DPR500_PULSER_QUERY_NAME
        };

        // DPR500 inquiry targets: the instrument, its receiver ('R') or its pulser ('P')
        public enum TARGET
        {
            _MASTER = DPRPacket.IPART_QUERY_INSTRUMENT,
            CHANNEL_A = DPRPacket.IPART_QUERY_RECEIVER,
            CHANNEL_B = DPRPacket.IPART_QUERY_PULSER
        };

        /// <summary>
        /// Stored and exposed through Mode only; nothing in this class branches on it.
        /// </summary>
        protected OPERATINGMODE m_mode;
        protected bool m_isDPR500;

        /// <summary>
        /// Shared port connection that owns the serial port; SerialPortName, Port and the polling
        /// methods all check it for null before using it.
        /// </summary>
        protected DPRPortConnection m_portThread;
        protected int m_iDaisyDepth;
        protected byte m_address;
        /// <summary>
        /// Created empty by the constructor. IncomingPackets hands out this same list object, so
        /// callers share it and can modify it.
        /// </summary>
        protected List<DPRPacket> m_listIncomingPackets;

        protected string m_modelName;
        protected string m_serialNumber;
        protected int m_iBandwidth;
        protected int m_iMaxVolts;
        protected int m_revFirmware;
        protected int m_revHardware;
        protected string m_strGainRange;

        protected bool m_bHasFrontPanel = true;

        public string GainRangeString
        {
            get { return m_strGainRange; }
            set { m_strGainRange = value; }
        }

        public int FirmwareRev
        {
            get { return m_revFirmware; }
            set { m_revFirmware = value; }
        }

        public int HardwareRev
        {
            get { return m_revHardware; }
            set { m_revHardware = value; }
        }

        public string ModelName
        {
            get { return m_modelName; }
            set { m_modelName = value; }
        }

        public string SerialNumber
        {
            get { return m_serialNumber; }
            set { m_serialNumber = value; }
        }

        public int DPR300Bandwidth
        {
            get { return m_iBandwidth;}
            set { m_iBandwidth = value; }

        }

        public int DPR300MaxVolts
        {
            get { return m_iMaxVolts; }
            set { m_iMaxVolts = value; }
        }

        public bool HasFrontPanel
        {
            // Both conditions must hold, so a DPR500 never reports a front panel. With the
            // constructor default of IsDPR500 = true, this returns false until IsDPR500 is set to
            // false.
            get { return !IsDPR500 && m_bHasFrontPanel; }
            set { m_bHasFrontPanel = value; }
        }

        public OPERATINGMODE Mode
        {
            get { return m_mode; }
            set { m_mode = value; }
        }

        public bool IsDPR500
        {
            get { return m_isDPR500; }
            set { m_isDPR500 = value; }
        }

        public string SerialPortName
        {
            get
            {
                // Falls back to an empty string when there is no port thread or the thread has no
                // port, so ToString then begins with "[:".
                if (m_portThread != null && m_portThread.Port != null)
                {
                    return m_portThread.Port.PortName;
                }
                return string.Empty;
            }
        }
        public DPRSerialPort Port
        {
            get
            {
                // Makes the same checks as SerialPortName, but yields null instead of an empty
                // string.
                if (m_portThread != null && m_portThread.Port != null)
                {
                    return m_portThread.Port;
                }
                return null;
            }
        }

        public int DaisyDepth
        { get { return m_iDaisyDepth; } }

        public byte Address
        { get { return m_address; } }

        public List<DPRPacket> IncomingPackets
        { get { return m_listIncomingPackets; } }

        // Constructor
        public DPRConnection(DPRPortConnection portThread, int _iDaisyDepth)
        {
            // check for null port thread
            if (portThread == null  )
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Port Connection cannot be NULL");
            }
            // check for null port in port thread or not open port
            if (portThread.Port == null || !portThread.Port.IsOpen)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PORT_OPEN_FAILED, string.Format("{0}: Serial Port is not open", portThread.PortName));
            }

            // An out-of-range depth is replaced by 0 rather than rejected: -1 and 300 both become
            // 0, while any value from 0 to 255 is kept.
            if (_iDaisyDepth < 0 || _iDaisyDepth > 255)
            {
                _iDaisyDepth = 0;
            }

            m_strGainRange = string.Empty;

            // Starting values: the instrument is treated as a DPR500, with address 0, bandwidth 1
            // and 475 max volts, until the properties are set.
            m_isDPR500 = true;
            m_portThread = portThread;
            m_iDaisyDepth = _iDaisyDepth;
            m_address = 0;
            m_listIncomingPackets = new List<DPRPacket>();

            m_modelName = "";
            m_serialNumber = "";
            m_iBandwidth = 1;
            m_iMaxVolts = 475;
            m_bHasFrontPanel = true;

            // Registration comes after every field is set, so the parser is only given a fully
            // initialized connection.
            portThread.Port.AddParserClient(this);
        }


        public void SetInstrumentAddress(byte address)
        {
            // Only 255 is refused, so addresses 0 through 254 are accepted. The address is not
            // compared with addresses held by other connections.
            if (address >= 255)
            {
                throw new ExceptionDPRIO(ExceptionDPRIO.DPRERROR.DPR_ADDRESSES_EXHAUSTED, "Max Number of DPRConnections have been assigned", "");
            } 
            m_address = address;    // set device's address

        }

        public void StartPolling(DPRChannel channel)
        {
            // A null channel or a missing port thread makes this a silent no-op; StopPolling
            // behaves the same way.
            if (channel != null && m_portThread != null)
            {
                m_portThread.AddDeviceToPoll(channel);
            }
        }

        public void StopPolling(DPRChannel channel)
        {
            if (channel != null && m_portThread != null)
            {
                m_portThread.RemoveDeviceToPoll(channel);
            }
        }

        public override string ToString()
        {
            return string.Format("[{0}:{1}] {2} S/N: {3}", SerialPortName, Address, ModelName, SerialNumber);
        }
    }
}

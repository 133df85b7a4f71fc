/*
 * Models one 64-byte HID report exchanged with the receiver: a report ID, a sequence byte and its
 * one's complement, then a 54-byte command frame laid out as in Acmd. Incoming reports go through
 * the byte-array constructor, which checks the size and splits the header from the frame. Outgoing
 * reports are built by one of three constructors: raw command, EEPROM access, or property ID
 * through setCmd and Acmd.makeRequest. Each of these picks a destination address from the primary
 * or secondary board type, plus 0x10 for the remote pulser. makeBytes reassembles the report,
 * getAcmd exposes the frame bytes in place, and isValid checks the sequence pair.
 */
using System;
using ValroLio;

namespace ObdeFen
{

    /// <summary>
    /// Represents a generic USB packet for sending comamnds or receiving data. The USB device
    /// handles the checksum and sequence bytes.
    /// </summary>
    public class USBPACKET
    {

        #region constants

        // Sizes etc
        public const int NBYTES = 64;       // should always be 64
        /// <summary>
        /// The 3 header bytes plus the 54 frame bytes fill report bytes 0 to 56. This stops just
        /// below the status offsets 57 to 63 declared further down.
        /// </summary>
        public const int NBYTES_HDR = 3;    // 1 rptID byte, 1 seq byte, 1 inverted seq byte
        public const int NBYTES_IN_EXTRA = 54;
        /// <summary>
        /// Besides sizing EEPROM rows, the raw-command constructor adds this value to the board
        /// type to reach the remote pulser, where it equals the 0x10 used in the other
        /// constructors.
        /// </summary>
        public const int NBYTES_EEPROM_ROW = 16;
		// FIELDS
		// Offsets into the USB report where each field can be found
		public const int HDR_OFF_REPORT = 0;
		public const int HDR_OFF_SEQ = 1;
		public const int HDR_OFF_NOTSEQ = 2;
		/// <summary>
		/// Report byte where the Acmd frame begins. Acmd offsets are added to it, so the Acmd
		/// command byte is report byte 3 + 3 = 6.
		/// </summary>
		public const int ACMD_OFF = 3;  // ACMD packet starts here

        // Report IDs for USB Packets
        public const int HID_OUTPUT_REPORT_ID = 2;
        /// <summary>
        /// Every outgoing constructor below sets report ID 2. The byte-array constructor does not
        /// check for ID 1; it stores whatever byte 0 holds.
        /// </summary>
        public const int HID_INPUT_REPORT_ID = 1;

        // USB PACKET get/set offsets
        internal const UInt32 HostFrame_FeedBack_LoByte = 57;
        /// <summary>
        /// These are positions in the full 64-byte report. They lie past the 3 + 54 bytes this
        /// class stores, so the byte-array constructor does not keep them in _bytes.
        /// </summary>
        internal const UInt32 Hv_LoBytePos = 58;
        internal const UInt32 Atten_1_Position = 59;
        internal const UInt32 Atten_2_Position = 60;
        internal const UInt32 Atten_3_Position = 61;
        internal const UInt32 Atten_4_Position = 62;
        internal const UInt32 Rcvr_Brd_Composite = 63;
        // This byte packs 4 fields into 8 bits:
        // Pos 0: PULSER_BOARD_ID
        //    1: TRIG ACTIVE
        //    2: is PULSE at 0x55
        //    3: Remote pulser present
        //    4: HV_BYTE1(only 4 bits) high nib (actually 12 bits)
        //    8: HV_BYTE0(full 8 bits) actually 12 bits total
        // Composite Rcvr_Brd_Composite_Mask defines for EP2 and EP3 decoding packing.  These work only for Recvr_Brd_Composite
        // Composite for Board ID's
        internal const UInt32 COMPOSITE_MASK_BRD_ID = (UInt32)0x03;
        // Composite for trigger
        internal const UInt32 COMPOSITE_MASK_TRIG_ACTIVE = (UInt32)0x04;
        /// <summary>
        /// Each field is read as (composite &amp; MASK) &gt;&gt; SHIFT. For composite 0xA5 this
        /// gives board ID 0xA5 &amp; 0x03 = 1, trigger active 0x04 &gt;&gt; 2 = 1, remote pulser
        /// present 0x00 &gt;&gt; 3 = 0, and HV high nibble 0xA0 &gt;&gt; 4 = 0xA.
        /// </summary>
        internal const UInt32 COMPOSITE_SHIFT_TRIG_ACTIVE = (UInt32)0x02;
        // Composite for Remote Puller Present
        internal const UInt32 COMPOSITE_MASK_RP_PRESENT = (UInt32)0x08;
        internal const UInt32 COMPOSITE_SHIFT_RP_PRESENT = (UInt32)0x03;
        // Composite for HV HighNib;
        internal const UInt32 COMPOSITE_MASK_HV_HIGH_NIB = (UInt32)0xF0;
        internal const UInt32 COMPOSITE_SHIFT_HV_HIGH_NIB = (UInt32)0x04;

        // Recveiver Board Types
        internal const int RECV_BOARD_TYPE_UNK = 0;
        /// <summary>
        /// The primary and secondary values double as destination addresses in the outgoing frames
        /// built here. Adding 0x10 addresses the remote pulser behind that receiver, giving 0x11 or
        /// 0x12.
        /// </summary>
        internal const int RECV_BOARD_TYPE_PRIMARY = 1;
        internal const int RECV_BOARD_TYPE_SECONDARY = 2;
        internal const int RECV_BOARD_TYPE_SINGLE = 3;

		//
		// These Ids are defined in the software manual.
		//
		public const byte PROPID_DAMPING_INDEX = 0x01;
		/// <summary>
		/// Property IDs are the host-side keys that setCmd translates into Acmd commands. The
		/// EEPROM read and write IDs 0x26 to 0x29 have no case there; the EEPROM constructor
		/// handles them instead.
		/// </summary>
		public const byte PROPID_GAIN_VALUE = 0x02;
		public const byte PROPID_HIGHPASSFILTER_INDEX = 0x03;
		public const byte PROPID_LOWPASSFILTER_INDEX = 0x04;
		public const byte PROPID_HVSUPPLY_INDEX = 0x05;
		public const byte PROPID_LEDBLINKMODE_INDEX = 0x06;
		public const byte PROPID_PULSEENERGY_INDEX = 0x07;
		public const byte PROPID_PULSEREPETITIONFREQUENCY_INDEX = 0x08;
		public const byte PROPID_PULSERIMPEDANCE_INDEX = 0x09;
		public const byte PROPID_PULSERTRIGGERCOUNT_VALUE = 0x0A;
		public const byte PROPID_RECEIVERMODE_INDEX = 0x0B;
		public const byte PROPID_TRIGGEREDGEPOLARITY_INDEX = 0x0C;
		public const byte PROPID_TRIGGERIMPEDANCE_INDEX = 0x0D;
		public const byte PROPID_TRIGGERSOURCE_INDEX = 0x0E;
		public const byte PROPID_ENERGYPERPULSE_VALUE = 0x0F;
		public const byte PROPID_HVSUPPLY_VALUE = 0x10;
		public const byte PROPID_HVSUPPLYENABLE_VALUE = 0x11;
		public const byte PROPID_PULSEREPETITIONFREQUENCY_VALUE = 0x12;
		public const byte PROPID_TRIGGERENABLE_VALUE = 0x13;
		public const byte PROPID_TRIGGERSENSELEVEL = 0x14;
		public const byte PROPID_TEMPERATURE = 0x15;
		public const byte PROPID_FIRMWAREVERSION = 0x16;
		public const byte PROPID_PULSERBOARDID = 0x17;
		public const byte PROPID_MAINBOARDID = 0x18;
		public const byte PROPID_RECVPROTCLOCKING = 0x19;
		public const byte PROPID_BRIDGEPULSEWIDTH = 0x1A;
		public const byte PROPID_RECVSWITCHWIDTH = 0x1B;
		public const byte PROPID_GAINBOOST = 0x1C;
		public const byte PROPID_CALMODEENABLE = 0x1D;
		public const byte PROPID_GAINOFFSET = 0x1E;
		public const byte PROPID_TRAILINGATTEN = 0x1F;
		public const byte PROPID_ISPULSING = 0x20;
		public const byte PROPID_PULSERTRIGGEROUTPUTENABLE = 0x21;    // (formerly Compressor Threshold)
		public const byte PROPID_LEDCONFIGURATION = 0x22;
		public const byte PROPID_BOOTLOADERENABLE = 0x23;
		public const byte PROPID_BRIDGECNTLWIDTH = 0x24;
		public const byte PROPID_SWITCHCNTLWIDTH = 0x25;
		public const byte PROPID_RCVR_EEPROM_READ = 0x26;
		public const byte PROPID_RCVR_EEPROM_WRITE = 0x27;
		public const byte PROPID_RP_EEPROM_READ = 0x28;
		public const byte PROPID_RP_EEPROM_WRITE = 0x29;
		public const byte PROPID_RP_DIAG_MODE = 0x2A;
		public const byte PROPID_RP_HV_NOTIFY = 0x2B;
		public const byte PROPID_RCVR_EEPROM_QUERY = 0x2C;
		public const byte PROPID_RP_EEPROM_QUERY = 0x2D;
		public const byte PROPID_RPFIRMWAREVERSION = 0x2E;
		public const byte PROPID_RP_LEDOVERRIDE = 0x2F;
		public const byte PROPID_RCVR_GET_VOLTAGES = 0x30;
		public const byte PROPID_RP_SET_ATTEN = 0x31;
		public const byte PROPID_RCVR_SET_ATTENS = 0x32;
		public const byte PROPID_RCVR_SET_HV_DAC = 0x33;
		public const byte PROPID_RCVR_SET_HV_DROOP = 0x34;
		public const byte PROPID_RCVR_HV_ADC = 0x35;
		public const byte PROPID_RCVR_EEPROM_CKSUM = 0x36;
		public const byte PROPID_RP_GET_DIE_TEMP = 0x37;
		public const byte PROPID_GET_DIE_TEMP = 0x38;
		public const byte PROPID_PLSRCONN_DIAG = 0x39;
		public const byte PROPID_RCVR_RESET_PULSER = 0x3A;
		public const byte PROPID_N_PLSRCONN_GLITCH_CAP = 0x3B;
		public const byte PROPID_RCVR_FINEGAINVDACS = 0x3C;
		public const byte PROPID_RCVR_HV_CUTOFF = 0x3D;
		public const byte PROPID_RCVR_HV_AMPS_CUTOFF = 0x3E;
		public const byte PROPID_RCVR_HV_CUTOFF_DELAY = 0x3F;
		public const byte PROPID_RP_OVERHEAT_STATUS = 0x40;
		public const byte PROPID_RP_HV_CUTOFF = 0x41;
		public const byte PROPID_RCVR_COSINE_TEST = 0x42;
		public const byte PROPID_RCVR_HVLUT_CMPRS = 0x43;
		public const byte PROPID_RCVR_RCVR_HVLUT_CHECK = 0x44;


		public const byte GETSET_ERROR_NONE = 0;
		public const byte GETSET_ERROR_UNKNOWN_PROP_ID = 1;
		public const byte GETSET_ERROR_VALUE_OUT_OF_BOUNDS = 2;
		public const byte GETSET_ERROR_UNKNOWN_SUBTYPE = 3;
		public const byte GETSET_ERROR_UNKNOWN_ERROR = 4;

		#endregion

		#region instance fields

		byte _reportID;
		byte _sequence;
		byte _notSequence;
		/// <summary>
		/// Holds the 54 frame bytes that follow the three header fields above, starting with the
		/// Acmd destination address.
		/// </summary>
		byte[] _bytes;

		// _sequence is incremented by 1 for each write, and 
		// theReport.Sequence, _notSequence are recalculated for each write

        bool m_bIsPrimary;


		#endregion


		#region properties

		/// <summary>
		/// Write-only; the stored value goes out as report byte 0 from makeBytes.
		/// </summary>
		internal byte ReportID { set { _reportID = value; } }

		/// <summary>
		/// Sets the USB sequence number.
		/// </summary>
		internal byte Sequence
		{
			get {  return _sequence; }
			set 
			{ 
				// Setting the sequence also stores its complement, so isValid holds for any value
				// set here. For example, 0x05 stores 0xFA alongside it.
				_sequence = value;
				_notSequence = (byte)~value;	// one's complement;
			}
		}

        /// <summary>
        /// indicate whether the underlying device is the primary or secondary (if split rcvr)
        /// </summary>
        internal bool IsPrimary
        {
            get { return m_bIsPrimary; }
        }

        #endregion

        #region Command Conversion
        /// <summary>
        /// Translates a property ID into an Acmd command code and a flag saying whether the command
        /// goes to the remote pulser. The property-ID constructor turns that flag into address 0x11
        /// or 0x12 instead of 0x01 or 0x02. IDs that cannot be set this way throw
        /// ExceptionZALRAVEXDotNET. Any ID without a case, such as the EEPROM IDs, falls through
        /// with the default ACMD_CMD_RPT_ADDR (0x11) and isPulserCmd false.
        /// </summary>
        private static void setCmd(UInt32 propID, out byte cmd, out Boolean isPulserCmd)
        {
            UInt32 intPropID = propID;

            // Set defaults...
            byte tempCmd = Acmd.ACMD_CMD_RPT_ADDR;
            isPulserCmd = false;
            switch (intPropID)
            {
                /* These are acmds that do not directly appear below but do appear in the EEPROM MAP */
                case PROPID_RCVR_COSINE_TEST:
                    tempCmd = Acmd.ACMD_CMD_RCVR_COSINE_TEST;
                    break;
                case PROPID_RCVR_HVLUT_CMPRS:
                    tempCmd = Acmd.ACMD_CMD_RCVR_HVLUT_CMPRS;
                    break;
                case PROPID_RCVR_RCVR_HVLUT_CHECK:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_HVLUT_CHECK);
                    break;
                case PROPID_RCVR_GET_VOLTAGES:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_GET_VOLTAGES);
                    break;
                case PROPID_DAMPING_INDEX:
                    tempCmd = (Acmd.ACMD_CMD_RP_DAMPING_IDX);
                    isPulserCmd = true;
                    break;
                case PROPID_GAIN_VALUE:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_GAIN);
                    break;
                case PROPID_HIGHPASSFILTER_INDEX:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_HPF);
                    break;
                case PROPID_LOWPASSFILTER_INDEX:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_LPF);
                    break;
                case PROPID_HVSUPPLY_INDEX:
                    // Throwing cases leave before cmd is assigned, so the out values only matter
                    // when the method returns normally.
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                        "HV is set by value, not by index.");
                case PROPID_LEDBLINKMODE_INDEX:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_LED_BLINK);
                    break;
                case PROPID_TRIGGERENABLE_VALUE:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_TRIG_ENABLE);
                    break;
                case PROPID_PULSEENERGY_INDEX:
                    tempCmd = (Acmd.ACMD_CMD_RP_ENERGY_IDX);
                    isPulserCmd = true;
                    break;
                case PROPID_PULSEREPETITIONFREQUENCY_INDEX:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                         "PRF is set by value, not by index.");
                case PROPID_PULSERIMPEDANCE_INDEX:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                         "Pulser Impedeance is not adjustable.");
                case PROPID_PULSERTRIGGERCOUNT_VALUE:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                         "No trigger Count.");
                case PROPID_RECEIVERMODE_INDEX:
                    // This is not a one byte GET/SET - the properties for noth the pulser and receiver need to be set.
                    // We just want the cmd/attr fields set correctly, and we can use the request.  Cross yer fingers.
                    isPulserCmd = true;
                    tempCmd = Acmd.ACMD_CMD_RP_ECHO_THRU;
                    break;
                case PROPID_TRIGGEREDGEPOLARITY_INDEX:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                         "Trigger Polarity is not adjustable.");
                case PROPID_TRIGGERIMPEDANCE_INDEX:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_TRIG_50OHMS);
                    break;
                case PROPID_TRIGGERSOURCE_INDEX:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_TRIG_MODE);
                    break;
                // Mapped explicitly to the same RPT_ADDR code as the default, with the receiver as
                // destination.
                case PROPID_ENERGYPERPULSE_VALUE:
                    tempCmd = (Acmd.ACMD_CMD_RPT_ADDR);
                    break;
                case PROPID_HVSUPPLY_VALUE:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_HV_VALUE);
                    break;
                case PROPID_HVSUPPLYENABLE_VALUE:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_HV_ENABLE);
                    break;
                case PROPID_PULSEREPETITIONFREQUENCY_VALUE:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_PRF);
                    break;
                case PROPID_TRIGGERSENSELEVEL:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                         "Trigger Sense Level is not adjustable.");
                case PROPID_TEMPERATURE:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                         "Temperature is not available.");
                // Receiver and remote pulser firmware versions share command 0x19. Only
                // isPulserCmd, and so the destination address, tells them apart.
                case PROPID_FIRMWAREVERSION:
                    tempCmd = (Acmd.ACMD_CMD_GET_FIRMWARE_VER);    // always internal
                    break;
                case PROPID_RPFIRMWAREVERSION:               // always remote
                    tempCmd = (Acmd.ACMD_CMD_GET_FIRMWARE_VER);
                    isPulserCmd = true;
                    break;
                case PROPID_RP_LEDOVERRIDE:
                    tempCmd = (Acmd.ACMD_CMD_RP_LED_OVERRIDE);
                    isPulserCmd = true;
                    break;
                case PROPID_RP_SET_ATTEN:
                    tempCmd = (Acmd.ACMD_CMD_RP_SET_ATTEN);
                    isPulserCmd = true;
                    break;
                case PROPID_RCVR_FINEGAINVDACS:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_FINEGAINVDACS);
                    break;
                case PROPID_RCVR_SET_ATTENS:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_SET_ATTENS);
                    break;
                case PROPID_RCVR_SET_HV_DAC:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_HV_DAC);
                    break;
                case PROPID_RCVR_SET_HV_DROOP:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_HV_DROOP);
                    break;
                case PROPID_RCVR_HV_ADC:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_HV_ADC);
                    break;
                case PROPID_RCVR_EEPROM_CKSUM:
                    tempCmd = Acmd.ACMD_CMD_RCVR_EEPROM_CKSUM;
                    break;
                case PROPID_RP_GET_DIE_TEMP:
                    tempCmd = (Acmd.ACMD_CMD_RP_GET_DIE_TEMP);
                    isPulserCmd = true;
                    break;
                case PROPID_GET_DIE_TEMP:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_GET_DIE_TEMP);
                    break;
                case PROPID_PLSRCONN_DIAG:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_PLSRCONN_DIAG);
                    break;
                case PROPID_RCVR_RESET_PULSER:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_RESET_PULSER);
                    break;
                case PROPID_N_PLSRCONN_GLITCH_CAP:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_N_PC_GLITCHES);
                    break;
                case PROPID_RCVR_HV_AMPS_CUTOFF:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_HV_AMPS_CUTOFF);
                    break;
                case PROPID_RCVR_HV_CUTOFF:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_HV_CUTOFF);
                    break;
                case PROPID_RCVR_HV_CUTOFF_DELAY:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_HV_CUTOFF_DELAY);
                    break;
                case PROPID_RP_OVERHEAT_STATUS:
                    tempCmd = (Acmd.ACMD_CMD_RP_OVERHEATSTATUS);
                    isPulserCmd = true;
                    break;
                case PROPID_RP_HV_CUTOFF:
                    tempCmd = (Acmd.ACMD_CMD_RP_HV_CUTOFF);
                    isPulserCmd = true;
                    break;
                case PROPID_PULSERBOARDID:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                        "Pulser board ID is not adjustable.");
                case PROPID_MAINBOARDID:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                        "Rcvr board ID is not adjustable.");
                case PROPID_RECVPROTCLOCKING:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                        "Recv Prot Clocking is not adjustable.");
                case PROPID_BRIDGEPULSEWIDTH:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                        "BridgePulseWidth is not adjustable.");
                case PROPID_RECVSWITCHWIDTH:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                        "RecvSwitchWidth is not adjustable.");
                case PROPID_GAINBOOST:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                        "Gain Boost is not adjustable.");
                case PROPID_CALMODEENABLE:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_CAL_MODE);
                    break;
                case PROPID_RP_DIAG_MODE:
                    tempCmd = (Acmd.ACMD_CMD_RP_DIAG_MODE);
                    isPulserCmd = true;
                    break;
                case PROPID_GAINOFFSET:
                    // The txt file says this exists but later on it almost seems not to
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                        "Gain Offset is not adjustable.");
                case PROPID_TRAILINGATTEN:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                        "Trailing Atten is not adjustable.");
                case PROPID_ISPULSING:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                        "Is Pulsing is not implmented yet.");
                case PROPID_PULSERTRIGGEROUTPUTENABLE:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                        "Pulser Trigger Output Enable is not implemented.");
                case PROPID_LEDCONFIGURATION:
                    isPulserCmd = true;
                    tempCmd = (Acmd.ACMD_CMD_RP_SET_LED_COLORS);
                    break;
                case PROPID_BOOTLOADERENABLE:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                        "Bootloader Enable is not implemented yet.");
                case PROPID_BRIDGECNTLWIDTH:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                        "Bridge Cntl Width is not implemented yet.");
                case PROPID_SWITCHCNTLWIDTH:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_HARDWARE,
                        "Switch Control Width is not implemented yet.");
                case PROPID_RCVR_EEPROM_QUERY:
                    tempCmd = (Acmd.ACMD_CMD_RCVR_EEPROM_QUERY);
                    break;
                case PROPID_RP_HV_NOTIFY:
                    isPulserCmd = true;
                    tempCmd = (Acmd.ACMD_CMD_RP_HV_NOTIFY);
                    break;
                case PROPID_RP_EEPROM_QUERY:
                    tempCmd = (Acmd.ACMD_CMD_RP_EEPROM_QUERY);
                    isPulserCmd = true;
                    break;
                // Unlisted IDs keep the RPT_ADDR default rather than throwing.
                default:
                    break;
            }

            cmd = tempCmd;
        }
		#endregion


		/// <summary>
		/// Converts a byte array into a USB packet including the header and checksum.
		/// </summary>
		/// <param name="usbPacketBytes">Incoming bytes.</param>
        public USBPACKET(byte[] usbPacketBytes, bool bIsPrimary, RCVRSTATE rcvrState =null)
		{

			// Only reports of exactly 64 bytes are accepted; any other size throws before any
			// field is set.
			if (usbPacketBytes.Length != NBYTES)
			{
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_LIBNI, 
					"USBPACKET(acmdbytes[]) failed because arr wrong size");
			}


			// Header bytes are stored as received. The sequence pair is not compared here; isValid
			// does that on demand.
			_reportID = usbPacketBytes[0];
			_sequence = usbPacketBytes[1];
			_notSequence = usbPacketBytes[2];

            // copy everything else
			_bytes = new byte[NBYTES_IN_EXTRA];	
			// Copies report bytes 3 to 56 into _bytes[0..53]. Report bytes 57 to 63, where the
			// status offsets above point, are not kept.
			for (int i = NBYTES_HDR; i < _bytes.Length + NBYTES_HDR; i++) 
				_bytes[i - NBYTES_HDR] = usbPacketBytes[i];

            // The primary flag comes from the caller, not from the report bytes.
            m_bIsPrimary = bIsPrimary;

        }



        /// <summary>
        /// An empty USB packet.
        /// </summary>
		public USBPACKET ()
		{
			_reportID = 0;
			_sequence = 0;
			_notSequence = 0;
			// With _bytes left null, makeBytes throws NullReferenceException on a packet made this
			// way, and an Acmd taken from getAcmd has no bytes to read.
			_bytes = null;
            m_bIsPrimary = false;
		}


		/// <summary>
		/// Creates an ACMD USB packet for executing commands (GET_VOLTAGE, etc) from the data.
		/// </summary>
		/// <param name="acmdAttr">ACMD Attribute.</param>
		/// <param name="acmdCmd">ACMD Command.</param>
		public USBPACKET(bool bIsPrimary, bool bIsForRemotePulser, byte acmdCmd, byte acmdAttr, byte[] bytesToWrite = null)
		{
            // LEN defaults to 1 for a null payload, matching Acmd.makeRequest's single 0x55 filler
            // byte. Otherwise LEN is the payload length cast to byte.
            byte acmdBytesToWrite = 1;
            if (bytesToWrite != null)
            {
                acmdBytesToWrite = (byte)bytesToWrite.Length;
            }

            int i;

            // The address computed next is the board type plus 16 for the remote pulser. For
            // example, the primary's pulser gets 1 + 16 = 17 (0x11), while the secondary receiver
            // itself gets 2.
            m_bIsPrimary = bIsPrimary;

            // ACMD packet must have destination address.
            byte addrByte = (byte)((bIsPrimary ? USBPACKET.RECV_BOARD_TYPE_PRIMARY : USBPACKET.RECV_BOARD_TYPE_SECONDARY) 
                                                + (bIsForRemotePulser ? USBPACKET.NBYTES_EEPROM_ROW : 0));
                                 


			_reportID = (byte)USBPACKET.HID_OUTPUT_REPORT_ID;
			_sequence = 0;					// DOESN'T MATTER
			// The complement of 0 is 0xFF, so the pair already satisfies isValid before any
			// sequence is assigned.
			_notSequence = (byte)~_sequence;

			// Sequence is incremented with each packet and is not calculated until the packet is sent
            _bytes = new byte[NBYTES_IN_EXTRA];		// Array starts out filled with 0's
            // The Acmd sequence byte at offset 2 is not written and stays 0 from the zeroed array.
            _bytes[Acmd.ACMD_OFF_ADDR] = addrByte;
			_bytes[Acmd.ACMD_OFF_SRCADDR] = (byte)0;
			_bytes[Acmd.ACMD_OFF_CMD] = acmdCmd;
			_bytes[Acmd.ACMD_OFF_ATTR] = acmdAttr;
			_bytes[Acmd.ACMD_OFF_LEN] = acmdBytesToWrite;

            // With no payload a single 0x55 filler byte is written, as in Acmd.makeRequest.
            if (bytesToWrite == null)
            {
                for (i = 0; i < acmdBytesToWrite; i++)
                {
                    _bytes[Acmd.ACMD_OFF_PAYLOAD + i] = 0x55;
                }
            }
            else
            {
                // The payload starts at frame byte 6 of 54, so at most 48 bytes fit. A longer
                // array throws IndexOutOfRangeException in this loop.
                for (i = 0; i < bytesToWrite.Length; i++)           // Fill the ACMD from the requested data.
                {
                    _bytes[Acmd.ACMD_OFF_PAYLOAD + i] = bytesToWrite[i];
                }
            }
	


		}

		/// <summary>
		/// Creates an ACMD USB packet for reading/writing a byte to EEPROM.
		/// </summary>
		/// <param name="bIsPrimary">If set to <c>true</c> b is primary.</param>
		/// <param name="propId">Property identifier.</param>
		/// <param name="eepromAddress">Eeprom address.</param>
		/// <param name="nBytes">How many bytes</param>
		/// <param name="bytesToWrite">Bytes to write </param>
        public USBPACKET(bool bIsPrimary, byte propId, Int32 eepromAddress, Int32 nBytes, byte[] bytesToWrite = null)
        {
            // The report header is set the same way as in the other outgoing constructors: ID 2,
            // sequence 0 and complement 0xFF.
            _reportID = (byte)USBPACKET.HID_OUTPUT_REPORT_ID;
            _sequence = 0;					// doesn't matter.
            _notSequence = (byte)~_sequence;

            m_bIsPrimary = bIsPrimary;


            // Each branch writes a fresh zeroed 54-byte frame with the EEPROM address
            // little-endian in the first two payload bytes. For example, address 0x0123 becomes
            // 0x23, 0x01. The frame's sequence byte stays 0.
            switch (propId)
            {
                // Remote pulser reads go to address 0x11 or 0x12 with payload [address low,
                // address high, count] and LEN 3. nBytes is truncated to a byte, so 256 would be
                // sent as 0.
                case PROPID_RP_EEPROM_READ:
                    {
                        byte addrByte;
                        if (bIsPrimary)
                            addrByte = (byte)(RECV_BOARD_TYPE_PRIMARY + 0x10);     // remote pulser
                        else
                            addrByte = (byte)(RECV_BOARD_TYPE_SECONDARY + 0x10);   // remote pulser

                        _bytes = new byte[NBYTES_IN_EXTRA];
                        _bytes[Acmd.ACMD_OFF_ADDR] = addrByte;
                        _bytes[Acmd.ACMD_OFF_SRCADDR] = (byte)0;
                        _bytes[Acmd.ACMD_OFF_CMD] = (byte)(Acmd.ACMD_CMD_RP_READ_EEPROM);
                        _bytes[Acmd.ACMD_OFF_ATTR] = 0;
                        _bytes[Acmd.ACMD_OFF_LEN] = 3;
                        _bytes[Acmd.ACMD_OFF_PAYLOAD] = (byte)(0xFF & eepromAddress);   // low byte
                        _bytes[Acmd.ACMD_OFF_PAYLOAD + 1] = (byte)(0xFF & (eepromAddress >> 8)); // high byte
                        _bytes[Acmd.ACMD_OFF_PAYLOAD + 2] = (byte)nBytes;               // how many bytes
                    }
                    break;
                case PROPID_RCVR_HVLUT_CMPRS:
                    {
                        // HV lookup table writes accept exactly one 16-byte row and go to the
                        // receiver itself, not the pulser.
                        if (nBytes != NBYTES_EEPROM_ROW)
                        {
                            throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_LIBNI,
                                "USBPACKET constructor failed:  HVLut Writes must be 16 bytes");
                        }

                        byte addrByte;
                        if (bIsPrimary)
                            addrByte = (byte)RECV_BOARD_TYPE_PRIMARY;
                        else
                            addrByte = (byte)RECV_BOARD_TYPE_SECONDARY;

                        _bytes = new byte[NBYTES_IN_EXTRA];
                        _bytes[Acmd.ACMD_OFF_ADDR] = addrByte;
                        _bytes[Acmd.ACMD_OFF_SRCADDR] = (byte)0;
                        _bytes[Acmd.ACMD_OFF_CMD] = (byte)(Acmd.ACMD_CMD_RCVR_HVLUT_CMPRS);
                        _bytes[Acmd.ACMD_OFF_ATTR] = 0;
                        _bytes[Acmd.ACMD_OFF_LEN] = 3;	// addr lo byte, addr hi byte, first byte to write....


                        // LEN is 3 + 16 = 19 here. The condition always holds in this branch
                        // because nBytes was checked above.
                        if (nBytes == USBPACKET.NBYTES_EEPROM_ROW)		//why the added 16?
                            _bytes[Acmd.ACMD_OFF_LEN] += (byte)(USBPACKET.NBYTES_EEPROM_ROW);

                        // The address fills payload bytes 0 and 1, and the row follows from
                        // payload byte 2. Every element of bytesToWrite is copied, so its length
                        // rather than nBytes decides how many bytes land in the frame, and a null
                        // array throws.
                        _bytes[Acmd.ACMD_OFF_PAYLOAD] = (byte)(0xFF & eepromAddress);   // low byte EEPROM destination
                        _bytes[Acmd.ACMD_OFF_PAYLOAD + 1] = (byte)(0xFF & (eepromAddress >> 8)); // high byte
                        // Copy bytes into the ACMD
                        for (int i = 0; i < bytesToWrite.Length; i++)		// bytes after the first byte after the addr, hi byte were skipped.
                            _bytes[Acmd.ACMD_OFF_PAYLOAD + 2 + i] = bytesToWrite[i];
                    }
                    break;
                // Same layout as the remote pulser read, but addressed to the receiver board
                // itself (1 or 2).
                case PROPID_RCVR_EEPROM_READ:
                    {
                        byte addrByte;
                        if (bIsPrimary)
                            addrByte = (byte)RECV_BOARD_TYPE_PRIMARY;
                        else
                            addrByte = (byte)RECV_BOARD_TYPE_SECONDARY;
                        _bytes = new byte[NBYTES_IN_EXTRA];
                        _bytes[Acmd.ACMD_OFF_ADDR] = addrByte;
                        _bytes[Acmd.ACMD_OFF_SRCADDR] = (byte)0;
                        _bytes[Acmd.ACMD_OFF_CMD] = (byte)(Acmd.ACMD_CMD_RCVR_READ_EEPROM);
                        _bytes[Acmd.ACMD_OFF_ATTR] = 0;
                        _bytes[Acmd.ACMD_OFF_LEN] = 3;
                        _bytes[Acmd.ACMD_OFF_PAYLOAD] = (byte)(0xFF & eepromAddress);   // low byte
                        _bytes[Acmd.ACMD_OFF_PAYLOAD + 1] = (byte)(0xFF & (eepromAddress >> 8)); // high byte
                        _bytes[Acmd.ACMD_OFF_PAYLOAD + 2] = (byte)nBytes;               // how many bytes
                    }
                    break;
                case PROPID_RCVR_EEPROM_WRITE:
                    {
                        // Receiver writes are either one byte or a full 16-byte row. The count
                        // also picks the command: 16 gives WRITE_EEPROM_ROW (0x32) and 1 gives
                        // WRITE_EEPROM (0x31).
                        if ((nBytes != USBPACKET.NBYTES_EEPROM_ROW) && (nBytes != 1))
                        {
                            throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_LIBNI,
                                "USBPACKET constructor failed:  EEPROM Writes must be 16 bytes or 1 byte");
                        }

                        byte addrByte;
                        if (bIsPrimary)
                            addrByte = (byte)RECV_BOARD_TYPE_PRIMARY;
                        else
                            addrByte = (byte)RECV_BOARD_TYPE_SECONDARY;

                        _bytes = new byte[NBYTES_IN_EXTRA];

                        _bytes[Acmd.ACMD_OFF_ADDR] = addrByte;
                        _bytes[Acmd.ACMD_OFF_SRCADDR] = (byte)0;
                        _bytes[Acmd.ACMD_OFF_CMD] = (byte)((nBytes == USBPACKET.NBYTES_EEPROM_ROW) ? Acmd.ACMD_CMD_RCVR_WRITE_EEPROM_ROW : Acmd.ACMD_CMD_RCVR_WRITE_EEPROM);
                        _bytes[Acmd.ACMD_OFF_ATTR] = 0;
                        _bytes[Acmd.ACMD_OFF_LEN] = 3;	// addr lo byte, addr hi byte, first byte to write....

                        // LEN stays 3 for a single byte (two address bytes plus the value) and
                        // becomes 19 for a row.
                        if (nBytes == USBPACKET.NBYTES_EEPROM_ROW)		//why the added 16?
                            _bytes[Acmd.ACMD_OFF_LEN] += (byte)(USBPACKET.NBYTES_EEPROM_ROW);

                        _bytes[Acmd.ACMD_OFF_PAYLOAD] = (byte)(0xFF & eepromAddress);   // low byte EEPROM destination
                        _bytes[Acmd.ACMD_OFF_PAYLOAD + 1] = (byte)(0xFF & (eepromAddress >> 8)); // high byte

                        if (nBytes == USBPACKET.NBYTES_EEPROM_ROW)
                        {
                            // Copy bytes into the ACMD
                            for (int i = 0; i < bytesToWrite.Length; i++)		// bytes after the first byte after the addr, hi byte were skipped.
                                _bytes[Acmd.ACMD_OFF_PAYLOAD + 2 + i] = bytesToWrite[i];
                        }
                        else
                        {
                            // A single-byte write takes only bytesToWrite[0]; any further elements
                            // are ignored.
                            _bytes[Acmd.ACMD_OFF_PAYLOAD + 2] = bytesToWrite[0];
                        }
                    }
                    break;
                // Remote pulser writes do not check nBytes. A count of 16 selects the row command
                // 0x22; every other count selects the single-byte command 0x21 with
                // bytesToWrite[0] as the value.
                case PROPID_RP_EEPROM_WRITE:
                    {
                        byte addrByte;
                        if (bIsPrimary)
                            addrByte = (byte)(RECV_BOARD_TYPE_PRIMARY + 0x10);     // remote pulser
                        else
                            addrByte = (byte)(RECV_BOARD_TYPE_SECONDARY + 0x10);   // remote pulser

                        _bytes = new byte[NBYTES_IN_EXTRA];

                        _bytes[Acmd.ACMD_OFF_ADDR] = addrByte;
                        _bytes[Acmd.ACMD_OFF_SRCADDR] = (byte)0;
                        _bytes[Acmd.ACMD_OFF_CMD] = (byte)((nBytes == USBPACKET.NBYTES_EEPROM_ROW) ? Acmd.ACMD_CMD_RP_WRITE_EEPROM_ROW : Acmd.ACMD_CMD_RP_WRITE_EEPROM);
                        _bytes[Acmd.ACMD_OFF_ATTR] = 0;
                        _bytes[Acmd.ACMD_OFF_LEN] = 3;	// addr lo byte, addr hi byte, first byte to write....

                        if (nBytes == USBPACKET.NBYTES_EEPROM_ROW)
                            _bytes[Acmd.ACMD_OFF_LEN] += (byte)(USBPACKET.NBYTES_EEPROM_ROW);

                        _bytes[Acmd.ACMD_OFF_PAYLOAD] = (byte)(0xFF & eepromAddress);   // low byte EEPROM destination
                        _bytes[Acmd.ACMD_OFF_PAYLOAD + 1] = (byte)(0xFF & (eepromAddress >> 8)); // high byte

                        if (nBytes == USBPACKET.NBYTES_EEPROM_ROW)
                        {
                            // Copy bytes into the ACMD
                            for (int i = 0; i < bytesToWrite.Length; i++)
                                _bytes[Acmd.ACMD_OFF_PAYLOAD + 2 + i] = bytesToWrite[i];
                        }
                        else
                        {
                            _bytes[Acmd.ACMD_OFF_PAYLOAD + 2] = bytesToWrite[0];
                        }
                    }
                    break;
                default:
                    // it is invalid to have called this constructor with any other Property ID.....
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_SDK_LIBNI,
                                "USBPACKET(byte PropID) can only be used with EEPROM Read or EEPROM Write");
            }
        }

		/// <summary>
		/// Create an ACMD USB packet based on a property ID.
		/// </summary>
		/// <param name="bIsPrimary">If set to <c>true</c> b is primary.</param>
		/// <param name="propID">Property I.</param>
		/// <param name="dataIn">Data in.</param>
		/// <param name="bReadOnly">If set to <c>true</c> b read only.</param>
		/// <param name="bInt32">If set to <c>true</c> b int32.</param>
        public USBPACKET(bool bIsPrimary, byte propID, UInt32 dataIn, Boolean bReadOnly = false, Boolean bInt32 = false)
        {
            Boolean isPulserCmd;
            byte acmdCmd, addrByte;

            // Values go out little-endian in two bytes, or four when bInt32 is set. For example,
            // 0x1234 gives 0x34, 0x12, and with bInt32 0x00012345 gives 0x45, 0x23, 0x01, 0x00.
            // Without bInt32, bits above 16 are dropped.
            byte[] data = new byte[bInt32 ? 4 : 2];

            m_bIsPrimary = bIsPrimary;

            // Create a byte array to pass into MakeAcmdRequest
            data[0] = (byte)(dataIn & 0x00FF);
            data[1] = (byte)((dataIn & 0xFF00) >> 8);
            if (bInt32)
            {
                data[2] = (byte)((dataIn & 0xFF0000) >> 16);
                data[3] = (byte)((dataIn & 0xFF000000) >> 24);
            }

            // No need to keep a weak reference to a new's object address. 
            // An acmd has very short lifetime.
            new Acmd(data);

            // setCmd runs after the value is packed. An unsettable property ID throws here, so no
            // packet results.
            setCmd(propID, out acmdCmd, out isPulserCmd);

            // Pulser commands go to 0x11 or 0x12, receiver commands to 0x01 or 0x02.
            if (isPulserCmd)
            {
                if (bIsPrimary)
                    addrByte = (byte)(USBPACKET.RECV_BOARD_TYPE_PRIMARY + 0x10);     // remote pulser
                else
                    addrByte = (byte)(USBPACKET.RECV_BOARD_TYPE_SECONDARY + 0x10);   // remote pulser
            }
            else
            {
                if (bIsPrimary)
                    addrByte = (byte)USBPACKET.RECV_BOARD_TYPE_PRIMARY;
                else
                    addrByte = (byte)USBPACKET.RECV_BOARD_TYPE_SECONDARY;
            }

            // makeRequest builds the frame with Acmd sequence 0 and attribute READONLY (0x02) or
            // none. For a 2-byte value it returns 6 + 2 = 8 bytes.
            byte[] usbBytes = Acmd.makeRequest(
                addrByte,
                0x00,
                acmdCmd,
                (byte)((bReadOnly) ? Acmd.ACMD_ATTR_READONLY : 0x00),
                data);


            _reportID = (byte)USBPACKET.HID_OUTPUT_REPORT_ID;	// doesn't matter.
            _sequence = 0;			// Sequence is incremented with each packet and is not calculated until the packet is sent
            _notSequence = (byte)~_sequence;

            _bytes = new byte[USBPACKET.NBYTES_IN_EXTRA];

            // The frame from makeRequest is copied into a 54-byte buffer and padded with zeros. An
            // 8-byte frame leaves bytes 8 to 53 zero.
            for (int i = 0; i < _bytes.Length; i++)
                _bytes[i] = (i < usbBytes.Length) ? usbBytes[i] : (byte)0;
        }

        #region Get Acmd and It's Bytes

        /// <summary>
        /// obtain an Acmd for this USBPACKET.
        /// </summary>
        /// <returns>Acmd</returns>
        internal Acmd getAcmd()
        {
            // The Acmd wraps _bytes itself, not a copy, so setting its fields changes what
            // makeBytes later sends.
            byte[] payloadBytes = _bytes;

            Acmd a = new Acmd(payloadBytes);
            return a;
        }


		#endregion

		#region Checksum validation

		internal bool isValid
		{
			get
			{
				// A report passes when the third header byte is the one's complement of the
				// second. For example, sequence 0x05 with 0xFA passes, while 0x05 with 0x05 fails.
				byte notSeq = (byte)~_notSequence;
				return _sequence == notSeq;
			}
		}

		#endregion

		#region Convert to Byte Array


		/// <summary>
		/// Converts the USB packet to a byte array.
		/// </summary>
		/// <returns>The bytes.</returns>
		public byte[] makeBytes()
		{      
            // Only 3 + 54 bytes are filled, so report bytes 57 to 63 stay zero in each report
            // built here. _bytes must be set; a packet from the empty constructor throws in the
            // copy loop.
            byte[] usbBytes = new byte[NBYTES];

			usbBytes[HDR_OFF_REPORT] = _reportID;
			usbBytes[HDR_OFF_SEQ]	= _sequence;
			usbBytes[HDR_OFF_NOTSEQ] = _notSequence;
			for (int i = 0; i < NBYTES_IN_EXTRA; i++)
				usbBytes[ACMD_OFF + i] = _bytes[i];

			return usbBytes;

		}

		#endregion
	}

}

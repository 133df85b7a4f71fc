using System;
using System.Linq;
using System.Text;

namespace AlvoNix
{
    /// <summary>
    /// Represents a USB packet that will be sent/received from the Brd' via USB commmunication.
    /// If you're reviewing this API, you'll need to refer to the documentation for more information.
    /// See HID_Pkt_Set_With_Serial.docx.
    /// </summary>
    public struct USBPACKET
    {
        /// <summary>
        /// 63 bytes on the wire: a 16-byte header and a 47-byte payload (NBYTES_IN_EXTRA).
        /// </summary>
        public const int NBYTES = 63;                // Specified in Brd PK
        public const int NBYTES_HDR = 16;                // header
        public const int NBYTES_IN_EXTRA = NBYTES - NBYTES_HDR;   

        // Packet type defines begin

        /// <summary>
        /// No operation (sometimes used for simple Ack/Nak response )
        /// </summary>
        public const byte PACKETTYPE_NOP = 0x00;        

        /// <summary>
        /// LED blinking and color assignments
        /// </summary>
        public const byte PACKETTYPE_LED = 0x01;        

        /// <summary>
        /// EEprom Write something
        /// </summary>
        public const byte PACKETTYPE_EEPROM_WRITE = 0x02;        

        /// <summary>
        /// EEprom Read something
        /// </summary>
        public const byte PACKETTYPE_EEPROM_READ = 0x03;        

        /// <summary>
        /// What is it query ? 
        /// </summary>
        public const byte PACKETTYPE_QUERY = 0x04;        

        /// <summary>
        /// Read ADC.
        /// </summary>
        public const byte PACKETTYPE_READ_ADC = 0x05;        

        /// <summary>
        /// Generic Get/Set of an integer property.  Won't work for float - use channel mechanism.
        /// </summary>
        public const byte PACKETTYPE_GETSET_INT_PROP = 0x06;        

        /// <summary>
        /// Authorization
        /// </summary>
        public const byte PACKETTYPE_AUTHORIZE = 0x07;        

        /// <summary>
        /// Get Main Brd serial number.  If Main Brd doesn't have one, then pulser receiver firmware will
        /// substitute.
        /// </summary>
        public const byte PACKETTYPE_GET_SERIALNUM = 0x08;        

        /// <summary>
        /// The packet types above under the names the EEPROM and query transactions use.
        /// </summary>
        public enum PACKET_TYPE : byte
        {
            CMD_WRITE_EEPROM = PACKETTYPE_EEPROM_WRITE,
            CMD_READ_EEPROM = PACKETTYPE_EEPROM_READ,
            CMD_QUERY = PACKETTYPE_QUERY
        }

        // sub packet type for PACKETTYPE_QUERY

        public const byte PACKETSUBTYPE_GET_COUNTER = 0x00;
        public const byte PACKETSUBTYPE_GET_EEPROM_SIZE = 0x01;
        public const byte PACKETSUBTYPE_GET_EEPROM_SECTOR_SIZE = 0x02;
        public const byte PACKETSUBTYPE_GET_VOLTAGES = 0x03;
        public const byte PACKETSUBTYPE_GET_ATTENS = 0x04;



        // sub packet types for PACKETTYPE_AUTHORIZE

        // Just read the authorization code, which will tell user what to email to us
        public const byte PACKETSUBTYPE_AUTH_READ_CODE = 0x00;

        // To unlock, must send the code we got (from SUBTYPE_AUTHREADCODE) after the packet is authorized
        public const byte PACKETSUBTYPE_AUTH_UNLOCK = 0x01;

        // Write the key to the eeprom
        public const byte PACKETSUBTYPE_AUTH_WRITE_KEY_TO_EEPROM = 0x02;
 


        // sub packet types for PACKETTYPE_GETSET_INT_PROP

            // Reading and not writing a read/write value or reading a read-only value
            public const byte PACKETSUBTYPE_GETSET_READ_ONLY = 0x00;

            // Will write a the value and return the old one
            public const byte PACKETSUBTYPE_GETSET_WRITE_RTN_OLD_VALUE = 0x01;

            // "Property IDs"
   
            public const byte PROPID_DAMPING_INDEX = 0x01;
            public const byte PROPID_GAIN_VALUE = 0x02;
            public const byte PROPID_HIGHPASSFILTER_INDEX = 0x03;
            public const byte PROPID_LOWPASSFILTER_INDEX = 0x04;
            public const byte PROPID_HVSUPPLY_INDEX = 0x05;     // use SUBTYPE_GETSET_WRITE_RTN_OLD_VALUE here to turn on/off
            public const byte PROPID_LEDBLINKMODE_INDEX = 0x06;
            public const byte PROPID_PULSEENERGY_INDEX = 0x07;
            public const byte PROPID_PULSEREPETITIONFREQUENCY_INDEX = 0x08;
            public const byte PROPID_PULSERIMPEDANCE_INDEX = 0x09;
            public const byte PROPID_PULSERTRIGGERCOUNT_VALUE = 0x0A;
            public const byte PROPID_RECEIVERMODE_INDEX = 0x0B;
            public const byte PROPID_TRIGGEREDGEPOLARITY_INDEX = 0x0C;
            public const byte PROPID_TRIGGERIMPEDANCE_INDEX = 0x0D;
            public const byte PROPID_TRIGGERSOURCE_INDEX = 0x0E;

            // the following are all marked read-only.  They cannot be "set".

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

            // marked read/write
            public const byte PROPID_RECVPROTCLOCKING = 0x19;
            public const byte PROPID_BRIDGEPULSEWIDTH = 0x1A;
            public const byte PROPID_RECVSWITCHWIDTH = 0x1B;
            public const byte PROPID_GAINBOOST = 0x1C;
            public const byte PROPID_CALMODEENABLE = 0x1D;      // Calibration mode
            public const byte PROPID_GAINOFFSET = 0x1E;
            public const byte PROPID_TRAILINGATTEN = 0x1F;
            public const byte PROPID_ISPULSING = 0x20;          // READ ONLY

            // (marked read-write)
            // Set to one to trigger the pulser output.
            public const byte PROPID_PULSERTRIGGEROUTPUTENABLE = 0x21;

            public const byte PROPID_LEDCONFIGURATION = 0x22;
            public const byte PROPID_BOOTLOADERENABLE = 0x23;       // 0 = Disabled, nonzero=Enabled.
            public const byte PROPID_BRIDGECNTLWIDTH = 0x24;    // read/write
            public const byte PROPID_SWITCHCNTLWIDTH = 0x25;    // read/write

        // end sub packet types for PACKETTYPE_GETSET_INT_PROP

            public const byte GETSET_ERROR_NONE = 0x00;
            public const byte GETSET_ERROR_UNKNOWN_PROP_ID = 0x01;
            public const byte GETSET_ERROR_VALUE_OUT_OF_BOUNDS = 0x02;
            public const byte GETSET_ERROR_UNKNOWN_SUBTYPE = 0x03;    // Subtype for this packettype was out of range or invalid
            public const byte GETSET_ERROR_UNKNOWN_ERROR = 0x04;

        // Packet type defines end



        /// <summary>
        /// Ctor.  Must pass bytes from USB.
        /// </summary>
        /// <param name="bytes">How the USB pkt is created</param>
        public USBPACKET(byte[] bytes)    
        {
            // Byte 0 is the HID report ID. The array must be at least 16 bytes long.
            _reportID = bytes[0];
            _packetType   = bytes[1];
            _packetSubType = bytes[2];
            _bparam1 = bytes[3];
            _bparam2 = bytes[4];
            _bparam3 = bytes[5];
            // Multi-byte header fields are big-endian, the opposite of the EEPROM header's
            // little-endian format. For example, bytes 0x12 0x34 give 0x1234.
            _wparam1 = (UInt16)((bytes[6] << 8) | bytes[7]);
            _wparam2 = (UInt16)((bytes[8] << 8) | bytes[9]);
            _sequence = (UInt16)((bytes[10] << 8) | bytes[11]);
            // Shifting a byte left by 24 yields an int that can be negative, but casting it to
            // UInt32 keeps the bit pattern unchanged.
            _lparam = (UInt32)(bytes[12] << 24);
            _lparam = _lparam | (UInt32)((bytes[13] << 16));
            _lparam = _lparam | (UInt32)(bytes[14] << 8);
            _lparam = _lparam | (UInt32)bytes[15];

            _bytes = new byte[NBYTES_IN_EXTRA];

            // Copies whatever follows the header. An input longer than 63 bytes overflows the
            // 47-byte payload and throws.
            for (int z = NBYTES_HDR; z < bytes.Length; z++)
            {
                _bytes[z-NBYTES_HDR] = bytes[z];
            }
        }


        /// <summary>
        /// Ctor for a packet with no payload.  All fields other than packeType not used.
        /// </summary>
        public USBPACKET(byte packetType, byte packetSubType, byte bParam)
        {
            // Outgoing packets always use report ID 1.
            _reportID = 1;
            _packetType   = packetType;
            _packetSubType = packetSubType;
            _bparam1 = bParam;
            _bparam2 = 0x00;
            _bparam3 = 0x00;
            _wparam1 = 0x00;
            _wparam2 = 0x00;
            _sequence = 0x00;
            _lparam = 0x00;

            _bytes = new byte[NBYTES_IN_EXTRA];
        }

        public USBPACKET(byte packetType, byte packetSubType, byte bParam, UInt32 dword)
        {
            _reportID = 1;
            _packetType   = packetType;
            _packetSubType = packetSubType;
            _bparam1 = bParam;
            _bparam2 = 0x00;
            _bparam3 = 0x00;
            _wparam1 = 0x00;
            _wparam2 = 0x00;
            _sequence = 0x00;
            _lparam = dword;

            _bytes = new byte[NBYTES_IN_EXTRA];

        }

        /// <summary>
        /// The string goes into the payload as UTF-8. A null throws ArgumentNullException, and more
        /// than 47 encoded bytes throws from Array.Copy. The payload is not null-terminated beyond
        /// the zero fill.
        /// </summary>
        public USBPACKET(byte packetType, byte packetSubType, String chars)
        {
            _reportID = 1;
            _packetType = packetType;
            _packetSubType = packetSubType;
            _bparam1 = 0x00;
            _bparam2 = 0x00;
            _bparam3 = 0x00;
            _wparam1 = 0x00;
            _wparam2 = 0x00;
            _sequence = 0x00;
            _lparam = 0x00;

            this._bytes = new byte[NBYTES_IN_EXTRA];
            // System.ArgumentNullException
            byte[] byteChars = System.Text.Encoding.UTF8.GetBytes(chars);
            System.Array.Copy(byteChars, this._bytes, byteChars.Length);
        }

        /// <summary>
        /// Converts the USB packet into a series of bytes and adds other required bytes
        /// as required by the API.  Some bytes may not be required and are set to 0 
        /// for future expansion.
        /// </summary>
        /// <returns>The byte array to be sent to the device</returns>
        public byte[] makeBytes()
        {
            byte[] bytes = new byte[NBYTES];

            bytes[0] = _reportID;
            bytes[1] = _packetType;
            bytes[2] = _packetSubType;
            bytes[3] = _bparam1;
            bytes[4] = _bparam2;
            bytes[5] = _bparam3;

            // BitConverter is little-endian on the platforms .NET Framework runs on. Reversing
            // gives network order, matching the shifts in the byte constructor.
            byte[] w = System.BitConverter.GetBytes(_wparam1);
            System.Array.Reverse(w);
            bytes[6] = w[0];
            bytes[7] = w[1];
            w = BitConverter.GetBytes(this._wparam2);
            System.Array.Reverse(w);
            bytes[8] = w[0];
            bytes[9] = w[1];
            w = BitConverter.GetBytes(this._sequence);
            System.Array.Reverse(w);
            bytes[10] = w[0];
            bytes[11] = w[1];

            w = BitConverter.GetBytes(this._lparam);
            System.Array.Reverse(w);
            bytes[12] = w[0];
            bytes[13] = w[1];
            bytes[14] = w[2];
            bytes[15] = w[3];

            // _bytes must hold at least 47 bytes. A packet built with default(USBPACKET) has a
            // null _bytes and throws here.
            for (int z = NBYTES_HDR; z < NBYTES; z++)
            {
                bytes[z] = _bytes[z-NBYTES_HDR];
            }

            return bytes;
        }

        /// <summary>
        /// This members are not documentated because they are internal implementation specific fields
        /// that shouldn't be exposed to the end user.
        /// </summary>
       
        public byte _reportID;
        public byte _packetType;
        public byte _packetSubType;

        // instead of using a double word here, use 2 separate bytes
        // bparam's will be (usually) limited to data ranges that can be held in 10 decimals,
        // which is enough precision for eveything we have ATM
        public byte _bparam1;
        public byte _bparam2;
        public byte _bparam3;

        public UInt16 _wparam1;
        public UInt16 _wparam2;
        public UInt16 _sequence;

        public UInt32 _lparam;

        /// <summary>
        /// The payload length is fixed at NBYTES_IN_EXTRA by every constructor.
        /// </summary>
        public byte[] _bytes;

    }
}

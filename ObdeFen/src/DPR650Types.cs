using System;
using ValroLio;

namespace ObdeFen
{
    /// <summary>
    /// Receiver state from the GET_STATUS reply (command 0x3F), payload of 13 bytes:
    /// [0..3] attenuator stages 1-4, [4,5] measured HV lo/hi, [6] trigger active (count),
    /// [7] remote pulser present, [8] error flags, [9] HV enabled, [10,11] programmed HV lo/hi (volts),
    /// [12] LED blink mode.
    /// </summary>
    public class RCVRSTATE
    {
        public const int NBYTES = 13;
        public int rcvr_Atten_1_Data;
        public int rcvr_Atten_2_Data;
        public int rcvr_Atten_3_Data;
        public int rcvr_Atten_4_Data;
        public int rcvr_HV_LoByte;
        public int rcvr_HV_HiByte;
        public uint rcvr_Trig_Active;
        public int rcvr_RP_Present;
        public int rcvr_Error_Flags;
        public int hv_enabled;
        public int hv_LoByte;
        public int hv_HiByte;
        public int led_blink;

        public void fromBytes(byte[] payload)
        {
            rcvr_Atten_1_Data = payload[0];
            rcvr_Atten_2_Data = payload[1];
            rcvr_Atten_3_Data = payload[2];
            rcvr_Atten_4_Data = payload[3];
            rcvr_HV_LoByte = payload[4];
            rcvr_HV_HiByte = payload[5];
            rcvr_Trig_Active = payload[6];
            rcvr_RP_Present = payload[7];
            rcvr_Error_Flags = payload[8];
            hv_enabled = payload[9];
            hv_LoByte = payload[10];
            hv_HiByte = payload[11];
            led_blink = payload[12];
        }

        public void CopyFrom(RCVRSTATE other)
        {
            lock (other)
            {
                fromBytes(other.toBytes());
            }
        }

        public byte[] toBytes()
        {
            byte[] ret = new byte[NBYTES];
            ret[0] = (byte)rcvr_Atten_1_Data;
            ret[1] = (byte)rcvr_Atten_2_Data;
            ret[2] = (byte)rcvr_Atten_3_Data;
            ret[3] = (byte)rcvr_Atten_4_Data;
            ret[4] = (byte)rcvr_HV_LoByte;
            ret[5] = (byte)rcvr_HV_HiByte;
            ret[6] = (byte)rcvr_Trig_Active;
            ret[7] = (byte)rcvr_RP_Present;
            ret[8] = (byte)rcvr_Error_Flags;
            ret[9] = (byte)hv_enabled;
            ret[10] = (byte)hv_LoByte;
            ret[11] = (byte)hv_HiByte;
            ret[12] = (byte)led_blink;
            return ret;
        }
    }

    /// <summary>
    /// Link transfer statistics (command 0x14): three 16-bit little-endian counts from an offset.
    /// </summary>
    public class XFERSTATS
    {
        public int nErrors;
        public int nPacketsSent;
        public int nTimeouts;

        public void fromBytes(byte[] payload, int offset)
        {
            nErrors = BitConverter.ToUInt16(payload, offset);
            nPacketsSent = BitConverter.ToUInt16(payload, offset + 2);
            nTimeouts = BitConverter.ToUInt16(payload, offset + 4);
        }
    }

    /// <summary>
    /// Which of the (one or two) pulser/receivers of a DPR650 an identity names.
    /// </summary>
    public enum PulserIndex
    {
        E_PRIMARY = 0,
        E_SECONDARY = 1
    }

    public class DPR650_PulserReceiverIdentity : PulserReceiverIdentity
    {
        public DPR650_PulserReceiverIdentity(IInstrumentIdentity id, PulserIndex index) : base(id, (int)index)
        {
        }
    }

    /// <summary>
    /// Error while parsing the EEPROM JSON.
    /// </summary>
    public class ExceptionJson : Exception
    {
        public MY_ERROR_CODE ErrorCode { get; private set; }

        public ExceptionJson(MY_ERROR_CODE errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}

using ValroLio;
using System;
using System.Linq;
using System.Threading;

namespace ObdeFen
{
  #region Enum ErrorCodes
  public enum MY_ERROR_CODE
  {
    SUCCESS = 0,                              //!< A successful operation returns this.
    UNKNOWN = -1000,                          //!< An unknown error was experienced.
    DEVICE_NOT_FOUND = -999,                  //!< The device was not found.
    PLUGINS_NOT_LOADED = -998,                //!< Failed to load external c dlls.
    NOT_FOUND = -997,                         //!< Something that was searched for was not found.
    COMMUNICATION_FAILURE = -996,             //!< Communication to the instrument failed.
    RESP_ADDRESS_MISMATCH = -995,             //!< Address in the device response failed to match the expected address.
    RESP_INVALID_LENGTH = -994,               //!< Response invalid length.
    PORT_OPEN_FAILED = -993,                  //!< COM Port open failed.
    TIMEOUT = -992,                           //!< Timeout period has passed, operation never completed.
    VALUE_OUT_RANGE = -991,                   //!< A parameter given was impossible or out of range.
    OPERATION_NOT_SUPPORTED = -990,           //!< An operation was tried that has not been implemented, or the product doesn't support it.
    HARDWARE_FAILURE = -989,                  //!< Instrument declared a hardware failure.
    INTERNAL_SOFTWARE_FAULT = -988,           //!< There was an internal software error.
    PROPERTY_WRITE_NOT_FINISHED_YET = -987,   //!< Reserved, obsolete, to be removed.
    NO_PULSER_RCVR_SELECTED = -986,           //!< Communication to the instrument failed because there is no instrument selected.
    INVALID_ARGUMENT = -985,                  //!< A parameter given was impossible or out of range.
    NULL_POINTER = -984,                      //!< During the communication to the instrument a null pointer was received.
    OPERATION_FAILED = -983,                  //!< Some internal problem occurred when performing a calculation.
    VERSION_MISMATCH = -982,                  //!< Indicates a "post version" (higher version) NOT expected by this version of software.
    PLUGIN_LOAD_ERROR = -981,                 //!< There was a problem loading one of the external c dlls from disk.
    DEVICE_DISCOVERY_ERROR = -980,            //!< Error in the search for hardware on USB ports.
    DEVICE_NOT_READY = -979,                  //!< The attached USB device is not ready.
  }
  #endregion Enum ErrorCodes 

  #region enum PULSER_HOTSWAP_MODE
  public enum PULSER_HOTSWAP_MODE
  {
    DETACH_REATTACH = 0,                 //!< This mode shuts down software connection to the
                                         //!< device such that the p/r must be detached and
                                         //!< reattached by the user.
    SEND_PROPERTY_CHANGE_EVENTS = 1      //!< This mode automatically resets connection to the device.
  }                                      //!< The UI receives the PropertyChanged events and
                                         //!< needs to refresh and reload all of its content.
  #endregion


  public partial class DPR650_JSRHidPulserReceiver : PulserReceiverBase
  {
    public partial class RP_EEPROM_Values
    {
      internal void fromBytes(byte[] b)
      {
        // Voltage limits are stored little-endian, low byte first: bytes 0x10 and 0x01 give
        // 0x0110, which is 272.
        this.hvMin = b[16] + (b[17] << 8);
        this.hvMax = b[18] + (b[19] << 8);
        this.gainType = b[20];
        this.gainCal = b[21];
        // Gain calibration is little-endian across bytes 21 and 22: bytes 0x00 and 0x08 give
        // 0x0800, which is 2048.
        this.gainCal += (ushort)(b[22] << 8);
        this.bridgeCWidth = b[23];
        this.swControlWidth = b[24];
        this.hwRev = b[25];
        // The 6-byte serial number at 0x1a follows hwRev directly and is read first. If the block
        // qualifies, the 16-byte serial number at offset 0 then overwrites it.
        int i = 0;
        for (; i < 6; ++i)
        {
          serialNum[i] = b[0x1a + i];
        }
        // The serial number at offset 0 only replaces the short one when the first byte passes the
        // range test below.
        if (this.isSerialNumberAt7EO(b))
        {
          for (i = 0; i < 16; ++i)
          {
            serialNum[i] = b[i];
          }
        }
      }
      /// <summary>
      /// Returns true only when byte 0 lies above NBYTES and no higher than 0x7f. The same range
      /// test ends the SerialNum getter.
      /// </summary>
      internal bool isSerialNumberAt7EO(byte[] bytes)
      {
        bool bRet = false;
        byte b = bytes[0x00];
        if (b > NBYTES)
        {
          if (b <= 0x7f)
          {
            bRet = true;
          }
        }
        return bRet;
      }

#region Convert to Bytes Routine
      /// <summary>
      /// Both serial number locations are written from the same array. The first 16 bytes therefore
      /// also reach 0x1a..0x1f, and serialNum must hold at least 16 bytes.
      /// </summary>
      internal byte[] toBytes()
      {
        int i;
        byte[] ret = new byte[NBYTES];

        ret[16] = (byte)(this.hvMin & 0xFF);
        ret[17] = (byte)((this.hvMin >> 8) & 0xFF);
        ret[18] = (byte)(this.hvMax & 0xFF);
        ret[19] = (byte)((this.hvMax >> 8) & 0xFF);

        ret[20] = this.gainType;
        ret[21] = (byte)(this.gainCal & 0xFF);
        ret[22] = (byte)((this.gainCal >> 8) & 0xFF);

        ret[23] = this.bridgeCWidth;
        ret[24] = this.swControlWidth;
        ret[25] = this.hwRev;
        for (i = 0; i < 6; ++i)
        {
          ret[0x1a + i] = this.serialNum[i];
        }
        // This runs after the 0x1a copy, so the first 16 bytes of the block always hold
        // serialNum[0..15].
        for (i = 0; i < 16; ++i)
        {
          ret[i] = this.serialNum[i];
        }
        return ret;
      }

#endregion // Convert to Bytes Routine

      #region Propertydefinitions
      public string SerialNum
      {
        get
        {
          string szRet = string.Empty;
          // Reading stops at the first byte outside the range NBYTES+1..0x7f, so a leading zero
          // gives an empty string.
          for (int i = 0; i < 0x10; ++i)
          {
            byte b = serialNum[i];

            if (b < NBYTES ||
                b > 0x7f)
            {
              break;
            }

            char c = (char)b;
            szRet = szRet + c.ToString();
          }
          return szRet;
        } 
        // The value is truncated to 16 characters and padded with zeros. Each char is cast to a
        // byte, keeping only the low 8 bits. A null value throws on value.Length.
        set
        {
          for (int i = 0; i < 0x10; ++i)
          {
            if (i < value.Length)
            {
              char cChar = value[i];
              serialNum[i] = (byte)cChar;
            }
            else
            {
              serialNum[i] = 0;
            }
          }
        }
      }
      #endregion //End Propertydefinitions

      /// <summary>
      /// The defaults cover a block that has not been read yet. serialNum[0] = 0 makes SerialNum
      /// return an empty string.
      /// </summary>
      public RP_EEPROM_Values()
      {
        this.hvMin = HV_CAL_VOLTS_MIN;
        this.hvMax = 380;
        this.gainType = 1;
        this.gainCal = 2048;
        this.bridgeCWidth = 15;
        this.swControlWidth = 33;
        this.hwRev = 90;
        this.serialNum = new byte[16];
        this.serialNum[0] = 0;
      }
    }

    public enum EEPROM_RESULT
    {
      SUCCESS = 0,
      EEPROM_CONTENT_ERROR = 1,
      EEPROM_READ_FAILURE = 2,
      EEPROM_WRITE_FAILURE = 3,
      PARSE_FAILURE = 4,
      UNKNOWN = 5,
      CRC_ERROR = 6
    }

    internal enum PulserInitState
    {
      NO_PULSER_PRESENT,
      WAIT_BEFORE_INIT,
      INITIALIZING,
      INITIALIZED,
      OVERHEATED,
      ERROR
    }
  }
}

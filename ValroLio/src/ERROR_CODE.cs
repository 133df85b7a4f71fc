/*
 * Defines the integer result codes used across the library. SUCCESS is 0 and every failure code is
 * negative. The failure codes run without gaps from UNKNOWN at -1000 up to USB_TRANS_FAIL at -941.
 * ExceptionZALRAVEXDotNET carries one of these codes, as the plugin helper shows with NOT_FOUND,
 * INVALID_ARGUMENT, VERSION_MISMATCH and PLUGIN_LOAD_ERROR.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

namespace ValroLio
{
  /// <summary>
  /// The underlying type is int, so a code can be cast to int and tested against zero: zero means
  /// success and any negative value means failure.
  /// </summary>
  public enum ERROR_CODE :int
  {
    SUCCESS = 0,
    UNKNOWN                     = -1000,
    DEVICE_NOT_FOUND            = -999,
    PLUGINS_NOT_LOADED          = -998,
    NOT_FOUND                   = -997,
    COMMUNICATION_FAILURE	    = -996,
    RESP_ADDRESS_MISMATCH       = -995,
    RESP_INVALID_LENGTH         = -994,
    PORT_OPEN_FAILED            = -993,
    TIMEOUT                     = -992,
    VALUE_OUT_RANGE             = -991,
    OPERATION_NOT_SUPPORTED     = -990,
    HARDWARE_FAILURE            = -989,
    INTERNAL_SOFTWARE_FAULT     = -988,
    PROPERTY_WRITE_NOT_FINISHED_YET = -987,
    NO_PULSER_RCVR_SELECTED         = -986,
    INVALID_ARGUMENT                = -985,
    NULL_POINTER                    = -984,
    OPERATION_FAILED                = -983,
    VERSION_MISMATCH                = -982,

    /// <summary>
    /// These three codes continue the sequence after VERSION_MISMATCH. The plugin helper raises
    /// PLUGIN_LOAD_ERROR when composition fails and when it finds a duplicate plugin name.
    /// </summary>
    PLUGIN_LOAD_ERROR           = -981,
    DEVICE_DISCOVERY_ERROR      = -980,
    DEVICE_NOT_READY            = -979,

    // Codes the drivers raise that have no counterpart above.
    INVALID_VALUE                   = -978,
    PULSER_RECEIVER_MISMATCH        = -977,
    BAD_DATA                        = -976,
    BAD_PARAMETER_VALUE             = -975,
    BAD_TYPE                        = -974,
    COMM_TIMEOUT                    = -973,
    COULDNT_OPEN_INSTRUMENT         = -972,
    EEPROM_CHECKSUM_INCORRECT       = -971,
    EEPROM_CONTENT_ERROR            = -970,
    ERROR_PROTOCOL_EXCHANGE         = -969,
    ERROR_SDK_HARDWARE              = -968,
    ERROR_SDK_LIBNI                 = -967,
    ERROR_UNSPECIFIED               = -966,
    ERROR_UNSUPPORTED_FEATURE       = -965,
    ERR_CODE_NOTIMPL                = -964,
    ERR_NOT_APPLICABLE              = -963,
    ERR_NO_PULSER                   = -962,
    ERR_READ_WRITE                  = -961,
    ERR_VALID_RANGE                 = -960,
    INDEX_OOR                       = -959,
    JSONConfigurationError          = -958,
    JSRDOTNET_ERROR_INTERNAL        = -957,
    JSRDotNETExceptionSimulation    = -956,
    JSR_BAD_IO                      = -955,
    JSR_INVALID_VALUE_ERROR         = -954,
    JSR_REMOTE_ERROR                = -953,
    NO_FACTORY_MODE                 = -952,
    OUT_OF_BOUNDS                   = -951,
    PLUGIN_ERROR                    = -950,
    PLUGIN_USB_HID_GENERAL          = -949,
    PR_ERROR                        = -948,
    READ_FAILED                     = -947,
    RECEIVER_FAILED_TO_READ_EEPROM  = -946,
    RECEIVER_HAD_MISSING_INVALID_JSON = -945,
    RP_INIT_FAILED_OVERHEAT         = -944,
    SERIALIZATION_FAILURE           = -943,
    SETTINGS_STATIC_FIELD_NOT_SET   = -942,
    /// <summary>
    /// Each value is unique. If a new code reused an existing number, the two names would alias,
    /// and Enum.ToString would report only one of them, so a new code should take -940.
    /// </summary>
    USB_TRANS_FAIL                  = -941
  }
}

using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

namespace ValroLio
{
  /// <summary>
  /// Codes are negative and consecutive from -1000 upward apart from SUCCESS, so a value below zero
  /// marks failure.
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
    /// Used when the plugin folder cannot be scanned or when two plugins share a name.
    /// </summary>
    PLUGIN_LOAD_ERROR           = -981,
    DEVICE_DISCOVERY_ERROR      = -980,
    DEVICE_NOT_READY            = -979
  }
}

using System;


namespace UsbPrSimple
{
    /// <summary>
    /// Status codes come in three bands: 0 is success, 1024 to 2047 are warnings, and 2048 and up
    /// are failures. A caller can sort a code by its range, for example code &gt;= 2048 means a
    /// failure. Keep new members inside their band.
    /// </summary>
    public enum ZALRAVEX_StatusEnum : Int32
    {
        ZALRAVEX_OK = 0,
        /// <summary>
        /// Written as 0 * 1024 + 1024 to match the 1 * 1024 + 1024 failure base. The warning band
        /// therefore starts at 1024.
        /// </summary>
        ZALRAVEX_WARN_GENERAL = 0 * 1024 + 1024,
        ZALRAVEX_WARN_INSTRUMENT_WAS_OPEN,
        /// <summary>
        /// The explicit value skips 1026, so 1026 belongs to no member. The members that follow run
        /// on from 1027 up to 1043.
        /// </summary>
        ZALRAVEX_WARN_FUNCTION_NOT_FINISHED = 0 * 1024 + 1024 + 3,
        ZALRAVEX_WARN_NO_BOARDS_FOUND,
        ZALRAVEX_WARN_NOT_RUNTIME_SCANNING,
        ZALRAVEX_WARN_MEMBUF_TOO_SMALL,
        ZALRAVEX_WARN_SET_DATASIZE_ZERO,
        ZALRAVEX_WARN_INSTRUMENT_WAS_LEFT_OPEN,
        ZALRAVEX_WARN_VALUE_NOT_EXACT,
        ZALRAVEX_WARN_PROP_NOT_INITIALIZED,
        ZALRAVEX_WARN_NO_DRIVER_FOUND,
        ZALRAVEX_WARN_NO_INSTRUMENT_FOUND,
        ZALRAVEX_WARN_PRC_OUTDATED_REGISTRY,
        ZALRAVEX_WARN_I2CPART_NOT_INSTALLED,
        ZALRAVEX_WARN_SOME_CARDS_ERRORED,
        ZALRAVEX_WARN_UNEXPECTED_NULL,
        ZALRAVEX_WARN_DPR_MUX_CABLE_NOT_CONNECTED,
        ZALRAVEX_WARN_HARDWARE_MODEL_CODE_UNKNOWN,
        ZALRAVEX_WARN_EEPROM_DATA_MISSING_OR_CORRUPTED,

        /// <summary>
        /// This is the top of the warning band, 2047. New warnings must stay below it, or they
        /// would meet the failure band at 2048.
        /// </summary>
        ZALRAVEX_WARN_LAST = 1024 + 1023,

        /// <summary>
        /// The failure band starts at 2048. Each group below sets an explicit base at 2048 plus an
        /// offset. This leaves gaps between groups, so members can be added without moving existing
        /// values.
        /// </summary>
        ZALRAVEX_FAIL_GENERAL = 1 * 1024 + 1024,
        ZALRAVEX_FAIL_DEFAULT,
        ZALRAVEX_FAIL_DEBUG,
        ZALRAVEX_FAIL_MEM_FULL,
        ZALRAVEX_FAIL_UNHANDLED_EXCEPTION,
        ZALRAVEX_FAIL_INTERNAL_NULL_POINTER,
        ZALRAVEX_FAIL_INTERNAL_NULL_POINTER2,
        ZALRAVEX_FAIL_MALLOC_ERROR,
        ZALRAVEX_FAIL_INTERNAL_PARAM_ERROR,
        /// <summary>
        /// The jump to 2060 leaves 2057 to 2059 unused. The implicit members before it end at 2056.
        /// </summary>
        ZALRAVEX_FAIL_INTERNAL_NULL_POINTER3 = 1 * 1024 + 1024 + 12,
        ZALRAVEX_FAIL_INTERNAL_NULL_POINTER4,
        ZALRAVEX_FAIL_ARRAY_TOO_SMALL,
        ZALRAVEX_FAIL_CONSTRUCTOR_ERROR,
        ZALRAVEX_FAIL_NO_INSTRUMENT_FOUND,


        ZALRAVEX_FAIL_PROP_CREATE = 1 * 1024 + 1024 + 22,
        ZALRAVEX_FAIL_FUNCTION_NOT_FOUND,
        ZALRAVEX_FAIL_VOLATILE_UPDATE_FAILED,
        ZALRAVEX_FAIL_INFO_SETTINGS_INVALID,

        /// <summary>
        /// This group runs from 2080 up to 2099, which fills every value up to the next explicit
        /// base. One more implicit member here would take 2100, the same value as
        /// ZALRAVEX_FAIL_INCOUNT_TOO_LOW. C# accepts duplicate enum values without warning, so such
        /// a clash would go unnoticed.
        /// </summary>
        ZALRAVEX_FAIL_PROP_OBJNEW_FAIL = 1 * 1024 + 1024 + 32,
        ZALRAVEX_FAIL_WRONG_CONSTRUCTOR,
        ZALRAVEX_FAIL_HANDLE_NOT_FOUND,
        ZALRAVEX_FAIL_IMPROPER_LIB_CLOSE,
        ZALRAVEX_FAIL_UNIMPLEMENTED_FUNCTION,
        ZALRAVEX_FAIL_UNIMPLEMENTED_CASE,
        ZALRAVEX_FAIL_TEMPLATE_FUNCTION,
        ZALRAVEX_FAIL_NOT_UPDATED,
        ZALRAVEX_FAIL_DIVIDE_BY_ZERO,
        ZALRAVEX_FAIL_NOT_IMPLEMENTED_YET,
        ZALRAVEX_FAIL_OUT_INFO_NULL,
        ZALRAVEX_FAIL_OUTPVALUE_NULL,
        ZALRAVEX_FAIL_INPVALUE_NULL,
        ZALRAVEX_FAIL_RESERVED_ARGUMENT_BAD,
        ZALRAVEX_FAIL_ERROR_STRING_NOT_FOUND,
        ZALRAVEX_FAIL_MUTEX_ERROR,
        ZALRAVEX_FAIL_MUTEX_ABANDONED,
        ZALRAVEX_FAIL_MUTEX_TIMEOUT,
        ZALRAVEX_FAIL_MUTEX_CREATE_ERROR,
        ZALRAVEX_FAIL_MUTEX_EXISTS_ALREADY,


        ZALRAVEX_FAIL_INCOUNT_TOO_LOW = 1 * 1024 + 1024 + 52,
        /// <summary>
        /// The value is 2111, not 2101. The four members that follow therefore take 2112 to 2115,
        /// which stay below the next base of 2120.
        /// </summary>
        ZALRAVEX_FAIL_INCOUNT_TOO_HIGH = 1 * 1024 + 1024 + 63,

        ZALRAVEX_FAIL_VALUE_TOO_LOW,
        ZALRAVEX_FAIL_VALUE_TOO_HIGH,
        ZALRAVEX_FAIL_RETURN_VALUE_TOO_LOW,
        ZALRAVEX_FAIL_RETURN_VALUE_TOO_HIGH,

        ZALRAVEX_FAIL_TYPE_NOT_DOUBLE = 1 * 1024 + 1024 + 72,
        ZALRAVEX_FAIL_TYPE_NOT_STRING,
        ZALRAVEX_FAIL_TYPE_NOT_INT32_BASED,
        ZALRAVEX_FAIL_TYPE_NOT_VALID,

        /// <summary>
        /// Here the base is 2130, so this group runs from 2130 to 2132. The next explicit base,
        /// 2140, follows two lines later.
        /// </summary>
        ZALRAVEX_FAIL_ID_OUTOFRANGE = 1 * 1024 + 1024 + 82,
        ZALRAVEX_FAIL_ID_NOT_FOUND,
        ZALRAVEX_FAIL_ID_ALREADY_IN_TABLE,
        ZALRAVEX_FAIL_PROP_DATAALLOC = 1 * 1024 + 1024 + 92,
        ZALRAVEX_FAIL_PROP_READ_ONLY,
        ZALRAVEX_FAIL_PROP_ONE_INST_ONLY,
        ZALRAVEX_FAIL_PROP_MAP_ERROR,

        /// <summary>
        /// The base 1024 + 1024 equals 2048, the same base used above. This group runs from 2150 to
        /// 2161.
        /// </summary>
        ZALRAVEX_FAIL_OBJECT_NOT_OPEN = 1024 + 1024 + 102,
        ZALRAVEX_FAIL_OBJECT_HANDLE_NULL,
        ZALRAVEX_FAIL_RMT_ID_NOT_VALID,
        ZALRAVEX_FAIL_PROP_RESIZE_NOT_ALLOWED,
        ZALRAVEX_FAIL_ATTEMPTED_HANDLE_REWRITE,
        ZALRAVEX_FAIL_LIB_INVALID_OPTION_BIT,
        ZALRAVEX_FAIL_LIB_OPTION_DISABLED,
        ZALRAVEX_FAIL_LIB_COULD_NOT_OPEN,
        ZALRAVEX_FAIL_LIB_ALREADY_OPEN,
        ZALRAVEX_FAIL_LIB_OS_VERSION,
        ZALRAVEX_FAIL_LIB_OPENED_IN_OTHER_DLL,
        ZALRAVEX_FAIL_LIB_SIM_MODE_NOT_ALLOWED,


        ZALRAVEX_FAIL_LIB_MODEL_NOT_SUPPORTED = 1024 + 1024 + 122,
        ZALRAVEX_FAIL_LIB_DRIVER_NOT_REQUESTED,
        ZALRAVEX_FAIL_LIB_DRIVER_NOT_FOUND,
        ZALRAVEX_FAIL_LIB_MODEL_INDEX_NOT_USED,
        ZALRAVEX_FAIL_LIB_NOT_OPEN,
        ZALRAVEX_FAIL_LIB_NULL,
        ZALRAVEX_FAIL_CALL_OTHER_OPEN_PLEASE,
        ZALRAVEX_FAIL_UNKNOWN_OPEN_OPTION,
        ZALRAVEX_FAIL_WRONG_DPR_MODEL_CODE,

        ZALRAVEX_FAIL_MD5_DIGEST_CHECK_FAIL = 1024 + 1024 + 132,
        ZALRAVEX_FAIL_MD5_FILE2_GEN,

        /// <summary>
        /// This group runs from 2200 to 2207.
        /// </summary>
        ZALRAVEX_FAIL_SCANS_ALL_FAILED = 1024 + 1024 + 152,
        ZALRAVEX_FAIL_SCANS_SIM_PRC_FAILED,
        ZALRAVEX_FAIL_SCANS_SIM_DPR_FAILED,
        ZALRAVEX_FAIL_SCANS_PRC_DPR_FAILED,
        ZALRAVEX_FAIL_LOWER_DLL_NOT_FOUND,
        ZALRAVEX_FAIL_DPRIO3_DLL_NOT_FOUND,
        ZALRAVEX_FAIL_ZALRAVEX_USBPRCLIENT_DLL_NOT_FOUND,
        ZALRAVEX_FAIL_USBPRSERVICE_NOT_FOUND,

        // instrument errors
        ZALRAVEX_FAIL_INSTRUMENT_NUMBER_NOT_VALID = 1024 + 1024 + 172,
        ZALRAVEX_FAIL_INSTRUMENT_NOT_OPEN,
        ZALRAVEX_FAIL_INSTRUMENT_STILL_OPEN,
        ZALRAVEX_FAIL_INSTRUMENT_DISCONNECTED,
        ZALRAVEX_FAIL_INSTRUMENT_BAD_MODEL_CHAR,
        ZALRAVEX_FAIL_INSTRUMENT_CONSTRUCTOR_ERROR,
        ZALRAVEX_FAIL_INSTRUMENT_POWER_CYCLED,
        ZALRAVEX_FAIL_INSTRUMENT_NO_MANUAL_CONTROLS,

        // channel errors
        ZALRAVEX_FAIL_CHANNEL_BAD_MODEL_CHAR = 1024 + 1024 + 192,

        // new pulser errors
        ZALRAVEX_FAIL_PULSER_POWER_LIMIT_EXCEEDED = 1024 + 1024 + 212,
        ZALRAVEX_FAIL_PULSER_POWER_CALCULATION_ERROR, // also old pulser
        ZALRAVEX_FAIL_PULSER_OTHER_PULSER_IS_SLAVE,  // also old pulser
        ZALRAVEX_FAIL_PULSER_NO_PULSER_TO_BE_SLAVE_OF,
        ZALRAVEX_FAIL_PULSER_BAD_MODEL_CHAR,
        ZALRAVEX_FAIL_PULSER_HARDWARE_NOT_FOUND,
        ZALRAVEX_FAIL_PULSER_RECONNECTED,
        ZALRAVEX_FAIL_PULSER_DISCONNECTED,
        ZALRAVEX_FAIL_PULSER_MODEL_UNKNOWN,
        ZALRAVEX_FAIL_PULSER_HARDWARE_FAILED,

        // receiver errors
        ZALRAVEX_FAIL_RECEIVER_BAD_MODEL_CHAR = 1024 + 1024 + 232,
        ZALRAVEX_FAIL_RECEIVER_HARDWARE_NOT_FOUND,


        // these ones are all introduced for the RMT lib and simulator card
        ZALRAVEX_FAIL_ID_OUTOFRANGE_RMT = 1024 + 1024 + 302,
        ZALRAVEX_FAIL_ID_NOT_FOUND_RMT,
        ZALRAVEX_FAIL_DATAALLOC_RMT,
        ZALRAVEX_FAIL_NELEM_OUT_OF_BOUNDS_RMT,
        ZALRAVEX_FAIL_NULLPTR_RMT,
        ZALRAVEX_FAIL_VALUE_TOO_LOW_RMT,
        ZALRAVEX_FAIL_VALUE_TOO_HIGH_RMT,
        ZALRAVEX_FAIL_NO_PCI_CARDS_FOUND,
        ZALRAVEX_FAIL_NO_PRC50_CARDS_FOUND,
        ZALRAVEX_FAIL_NO_DEV_CARDS_FOUND,
        ZALRAVEX_FAIL_PRC_SIM_WONT_START,
        ZALRAVEX_FAIL_PRC_SIM_THREAD_WONT_DIE,
        ZALRAVEX_FAIL_PRC_SIM_CREATE,
        ZALRAVEX_FAIL_PRC_SOFTWARE_KEY_MISSING,
        ZALRAVEX_FAIL_PRC_SIM_THREAD_CREATE_ERROR,

        // general hardware errors
        ZALRAVEX_FAIL_DI_GETCLASS_ERR = 1024 + 1024 + 332,
        ZALRAVEX_FAIL_DI_SCAN_DONE,
        ZALRAVEX_FAIL_DI_UNKNOWN_ERR1,
        ZALRAVEX_FAIL_DI_UNKNOWN_ERR2,
        ZALRAVEX_FAIL_DI_UNKNOWN_ERR3,
        ZALRAVEX_FAIL_DI_UNKNOWN_ERR4,
        ZALRAVEX_FAIL_DI_PCI_ADDR_ERROR = 1024 + 1024 + 342,
        ZALRAVEX_FAIL_DI_PCI_BUS_ERROR,

        // windriver kernel module
        ZALRAVEX_FAIL_WD_DRIVER_REGISTER = 1024 + 1024 + 352,
        ZALRAVEX_FAIL_WD_HANDLE_NOT_VALID,
        ZALRAVEX_FAIL_WD_LICENSE_NOT_VALID,
        ZALRAVEX_FAIL_WD_DRIVER_VERSION_WRONG,
        ZALRAVEX_FAIL_WD_DRIVER_WOULD_NOT_OPEN,
        ZALRAVEX_FAIL_WD_SCAN_CARDS_FAILED,
        ZALRAVEX_FAIL_WD_GET_CARD_INFO_FAILED,
        ZALRAVEX_FAIL_WD_LOCK_CARD_FAILED,
        ZALRAVEX_FAIL_WD_NOT_MEMORY_MAPPED,

        // pci error numbers
        ZALRAVEX_FAIL_PCI_UNKNOWN = 1024 + 1024 + 372,
        ZALRAVEX_FAIL_PCI_READ_TIMEOUT,
        ZALRAVEX_FAIL_PCI_WRITE_TIMEOUT,
        ZALRAVEX_FAIL_PCI_BAD_READ_SEQUENCE,
        ZALRAVEX_FAIL_PCI_BAD_WRITE_SEQUENCE,
        ZALRAVEX_FAIL_PCI_MEMORY_MAP_FAILED,
        ZALRAVEX_FAIL_PCI_INT_ENABLE_FAILED,
        ZALRAVEX_FAIL_PCI_INT_ALREADY_ENABLED,
        ZALRAVEX_FAIL_PCI_BAR_MEMORY_MAP_FAILED,
        ZALRAVEX_FAIL_PCI_NO_DEVICE_FOUND,
        ZALRAVEX_FAIL_PCI_CONTROLLER_BUILD,
        ZALRAVEX_FAIL_PCI_MEMORY_ERROR1,
        ZALRAVEX_FAIL_PCI_MUTEX_ERROR,
        ZALRAVEX_FAIL_PCI_CARD_COUNT,
        ZALRAVEX_FAIL_PCI_CARD_INFO_ERR,
        ZALRAVEX_FAIL_PCI_CARD_REGISTER_ERR,
        ZALRAVEX_FAIL_PCI_MUTEX_ABANDONED,
        ZALRAVEX_FAIL_PCI_MUTEX_TIMEOUT,

        // more library errors
        ZALRAVEX_FAIL_MSG_NOT_QUEUED = 1024 + 1024 + 392,
        ZALRAVEX_FAIL_PRCSIM_PTR_NULL,
        ZALRAVEX_FAIL_INTERNAL_HANDLE_UPDATE,
        ZALRAVEX_FAIL_MSG_OUTGOING_STATUS_BUSY,
        ZALRAVEX_FAIL_MSG_UNKNOWN_TYPE,
        ZALRAVEX_FAIL_POSTER_PTR_NULL,
        ZALRAVEX_FAIL_CREATEFILEFAILED,


        ZALRAVEX_FAIL_EEPROM_FAULT = 1024 + 1024 + 402,

        ZALRAVEX_FAIL_EEPROM_I2C_READ_TMO,
        ZALRAVEX_FAIL_EEPROM_I2C_BUSY_TMOE,
        ZALRAVEX_FAIL_EEPROM_I2C_XMT_TMO,
        ZALRAVEX_FAIL_EEPROM_I2C_ADDR_NAC,
        ZALRAVEX_FAIL_EEPROM_I2C_BUSY_TMO_B,
        ZALRAVEX_FAIL_EEPROM_I2C_PARAM_TYPE,
        ZALRAVEX_FAIL_EEPROM_I2C_ADDRNACK,
        ZALRAVEX_FAIL_EEPROM_I2C_BUSY_TMO_E,

        // EEPROM error messages
        ZALRAVEX_FAIL_EEPROM_PARAMTYPE = 1024 + 1024 + 462,
        ZALRAVEX_FAIL_EEPROM_INIT_FAILURE,
        ZALRAVEX_FAIL_EEPROM_PROPTYPE,
        ZALRAVEX_FAIL_EEPROM_WRITE_FAILURE,
        ZALRAVEX_FAIL_EEPROM_READ_FAILURE,
        ZALRAVEX_FAIL_EEPROM_INVALID_ID,
        ZALRAVEX_FAIL_EEPROM_BAD_STATE,

        // i2c error numbers
        ZALRAVEX_FAIL_I2C_DIRECTWRONGTYPE = 1024 + 1024 + 472,
        ZALRAVEX_FAIL_I2C_DIRECT_MSBITS_SET,
        ZALRAVEX_FAIL_I2C_DIRECTWRITE_FAIL,
        ZALRAVEX_FAIL_I2C_DIRECTREAD_FAIL,
        ZALRAVEX_FAIL_I2C_BYTE_OUT_OF_RANGE,
        ZALRAVEX_FAIL_I2C_DEV_ADDR_NACK,
        ZALRAVEX_FAIL_I2C_BUSY_TIMEOUT_B,
        ZALRAVEX_FAIL_I2C_XREADY_TIMEOUT,
        ZALRAVEX_FAIL_I2C_BUSY_TIMEOUT_E,
        ZALRAVEX_FAIL_I2C_READY_TIMEOUT,

        // calibration stuff
        ZALRAVEX_FAIL_CALIB_ELCNT_MISMATCH = 1024 + 1024 + 502,
        ZALRAVEX_FAIL_CALIB_PROP_NOT_ROXP,
        ZALRAVEX_FAIL_CALIB_PPRO_ID_NF,
        ZALRAVEX_FAIL_CALIB_ID_UNK,

        // ioexpander i2c errors
        ZALRAVEX_FAIL_IOEXPANDER_I2C_BUSY_TMO_B = 1024 + 1024 + 512,
        ZALRAVEX_FAIL_IOEXPANDER_I2C_ADDR_NAC,
        ZALRAVEX_FAIL_IOEXPANDER_I2C_XMT_TMO,
        ZALRAVEX_FAIL_IOEXPANDER_I2C_BUSY_TMO_E,
        ZALRAVEX_FAIL_IOEXPANDER_I2C_READ_TMO,
        ZALRAVEX_FAIL_IOEXPANDER_FAULT,

        // PRC instrument and FPGA errors
        ZALRAVEX_FAIL_PRC_INSTRUMENT_FW_HEX_FILE_NOT_FOUND = 1024 + 1024 + 552,
        ZALRAVEX_FAIL_PRC_INSTRUMENT_FW_DOWNLOAD_FAIL,
        ZALRAVEX_FAIL_PRC_MEMTEST_ONCHIP,
        ZALRAVEX_FAIL_PRC_MEMTEST_EMIF,
        ZALRAVEX_FAIL_FPGA_FILE_NOT_FOUND,
        ZALRAVEX_FAIL_FPGA_FILE_READ_ERR,
        ZALRAVEX_FAIL_PRC_INSTRUMENT_FW_BIN_FILE_NOT_FOUND,
        ZALRAVEX_FAIL_PRC_RGC_STRUCT_SIZE,
        ZALRAVEX_FAIL_PRC_RECEIVER_PROP_LOOKUP,

        /// <summary>
        /// This group holds 23 members and runs from 2620 to 2642. It must stay below the DPR base
        /// of 2700.
        /// </summary>
        ZALRAVEX_FAIL_PRC_SYSTEM_PTR_NULL = 1024 + 1024 + 572,
        ZALRAVEX_FAIL_PRC_OTHER_ID_LOOKUP,
        ZALRAVEX_FAIL_PRC_PULSER_PROP_LOOKUP,
        ZALRAVEX_FAIL_FPGA_CHAIN_VERIFY,
        ZALRAVEX_FAIL_FPGA_READCDF_FAIL,
        ZALRAVEX_FAIL_FPGA_JTNODEVICE,
        ZALRAVEX_FAIL_FPGA_NOJTAGLEN,
        ZALRAVEX_FAIL_FPGA_JTVERIF_FAIL,
        ZALRAVEX_FAIL_FPGA_FULLPATH,
        ZALRAVEX_FAIL_FPGA_INVALIDACTION,
        ZALRAVEX_FAIL_FPGA_CHKINVALIDACTION,
        ZALRAVEX_FAIL_FPGA_JTAGBROKEN,
        ZALRAVEX_FAIL_FPGA_CDF_ID_MISMATCH,
        ZALRAVEX_FAIL_FPGA_READCDF_NOTFND,
        ZALRAVEX_FAIL_PRC_FIRMWARE_REGISTRY_ERROR,
        ZALRAVEX_FAIL_PRC_EEPROM_CONSTRUCTOR,
        ZALRAVEX_FAIL_PRC_HW_INIT,
        ZALRAVEX_FAIL_PRC50_ADC_CONSTRUCTOR,
        ZALRAVEX_FAIL_PRC50_ADC_OPEN,
        ZALRAVEX_FAIL_PRC_I2C_CONSTRUCTOR,
        ZALRAVEX_FAIL_PRC_STRUCT_VER,
        ZALRAVEX_FAIL_PRC_STRUCT_SIZE,
        ZALRAVEX_FAIL_PRC_REGISTRY_SIZE_ERROR,

        // DPR error messages
        ZALRAVEX_FAIL_DPR_DLL_NOT_LOADED = 1024 + 1024 + 652,
        ZALRAVEX_FAIL_DPR_NO_COM_PORT_AVAILABLE,
        ZALRAVEX_FAIL_DPR_NO_DATA_AVAILABLE,
        ZALRAVEX_FAIL_DPR_COMMO_FAILURE,
        ZALRAVEX_FAIL_DPR_LPT_PORT_NOT_FOUND,
        ZALRAVEX_FAIL_DPR_LPT_PORT_ALLOC_FAILED,
        ZALRAVEX_FAIL_DPR_MUX_LPT_ALREADY_OPENED,
        ZALRAVEX_FAIL_DPR_MUX_LPT_IS_NOT_OPEN,
        ZALRAVEX_FAIL_DPR_MUX_OBJECT_IS_NULL,
        ZALRAVEX_FAIL_DPR_MUX_TIMEOUT_NOT_SET,
        ZALRAVEX_FAIL_DPR_MUX_SET_SELECT_FAIL,
        ZALRAVEX_FAIL_DPR_MUX_LPT_DEVICE_IN_USE,

        ZALRAVEX_FAIL_DPR_PULSER_CONFIG_ERROR = 1024 + 1024 + 802,
        ZALRAVEX_FAIL_DPR_RECEIVER_CONFIG_ERROR = 1024 + 1024 + 852,


        // function loader error messages
        ZALRAVEX_FAIL_LOADER_FILE_PATH_NULL = 1024 + 1024 + 902,
        ZALRAVEX_FAIL_LOADER_OUT_FUNCS_NULL,
        ZALRAVEX_FAIL_LOADER_COULD_NOT_OPEN_LIB,
        ZALRAVEX_FAIL_LOADER_PROC_ADDR_NOT_FOUND,
        ZALRAVEX_FAIL_LOADER_IN_FUNCS_NULL,
        ZALRAVEX_FAIL_LOADER_LIB_NOT_LOADED,


        // USB error message
        ZALRAVEX_FAIL_USB_DLL_NOT_LOADED = 1024 + 1024 + 952,
        ZALRAVEX_FAIL_USB_COMMO_FAILURE,
        /// <summary>
        /// The explicit values 3250 and 3300 break off from the USB base of 3000. The members
        /// before them are 3000 and 3001.
        /// </summary>
        ZALRAVEX_FAIL_USB_PULSER_CONFIG_ERROR = 1024 + 1024 + 1202,
        ZALRAVEX_FAIL_USB_RECEIVER_CONFIG_ERROR = 1024 + 1024 + 1252,

        /// <summary>
        /// This is 3302, and the member after it is 3303.
        /// </summary>
        ZALRAVEX_FAIL_EEPROM_DATA_WRONG_FORMAT_VERSION = 1024 + 1024 + 1254,
        ZALRAVEX_FAIL_EEPROM_DATA_CORRUPTED_OR_MISSING,

        // mark last element of enum list
        ZALRAVEX_FAIL_end

    } // end of ZALRAVEX_StatusEnum

    // ========================================================================

    // Note: the numbers 0 to 15 are reserved for types 
    // listed in ZALRAVEX_TypeEnum Keep all Unknown type propertyIDs after known types 
    // define property ID codes within the library or driver 

    // In general the property IDs between 0-999 are static for 
    // all property types, With additional uniquely defined list for individual
    // property types.

    public enum ZALRAVEX_PropertyIDEnum : Int32
    {
        /// <summary>
        /// IDs 0 to 5 are shared by every object type. The blocks that follow are grouped by
        /// thousands: 1000s for the library, 2000s for the instrument, 3000s for the channel, 4000s
        /// for the pulser, and 5000s for the receiver.
        /// </summary>
        ZALRAVEX_ID_Null = 0,
        ZALRAVEX_ID_AvailablePropertyIDs = 1,
        ZALRAVEX_ID_FirstIDNumber = 2,
        ZALRAVEX_ID_LastIDNumber = 3,
        ZALRAVEX_ID_ParentHandle = 4,
        ZALRAVEX_ID_ObjectType = 5,

        // since ver 11.4.0.2 3/18/13, try to reserve the 500-619 range for reference
        // lists inside drivers
        ZALRAVEX_ID_ReferenceModelNames = 500, // list of instrument model names
        ZALRAVEX_ID_ReferenceDataTypeNames = 501, // list of instrument data types
        ZALRAVEX_ID_ReferenceUnitNames = 502, // list of instrument unit short names
        ZALRAVEX_ID_ReferenceUnitAbbrNames = 503, // list of instrument unit long names
        ZALRAVEX_ID_ReferenceObjectTypeNames = 504, // list of instrument object types
        ZALRAVEX_ID_ReferenceEnableNames = 505, // list of instrument enable names
        ZALRAVEX_ID_ReferenceTriggerSourceNames = 506, // list of instrument trigger sources
        ZALRAVEX_ID_ReferenceSignalSelectNames = 507, // list of instrument signal select names
        ZALRAVEX_ID_ReferenceLowHighNames = 508, // list of instrument low/high names
        ZALRAVEX_ID_ReferenceBlinkNames = 509, // list of instrument blink mode names
        ZALRAVEX_ID_ReferenceTriggerEdgeNames = 510, // list of instrument trigger edge names
        ZALRAVEX_ID_ReferenceOffOnNames = 511,
        ZALRAVEX_ID_ReferenceFalseTrueNames = 512,
        ZALRAVEX_ID_ReferenceLowHighNames4 = 513,
        ZALRAVEX_ID_ReferenceHighLowNamesInv = 514,
        /// <summary>
        /// Library properties start at 1000. This sits just above the 500 to 514 block of reference
        /// lists.
        /// </summary>
        ZALRAVEX_ID_LibraryName = 1000,
        ZALRAVEX_ID_LibraryInstrumentHandles = 1001,
        ZALRAVEX_ID_LibraryVersion = 1002,
        ZALRAVEX_ID_LibrarySupportedModels = 1003,
        ZALRAVEX_ID_LibraryDriversStatus = 1004,
        ZALRAVEX_ID_LibraryVersionString = 1005,
        ZALRAVEX_ID_InstrumentChannelHandles = 2000,
        ZALRAVEX_ID_InstrumentModelName = 2001,
        ZALRAVEX_ID_InstrumentModelEnum = 2002,
        ZALRAVEX_ID_InstrumentSerNum = 2003,
        ZALRAVEX_ID_InstrumentHasManualControls = 2004,
        ZALRAVEX_ID_InstrumentConnectStatus = 2005,

        /// <summary>
        /// Within each object's block, values from the x500 range upward are kept for properties
        /// tied to a particular connection or hardware, as with PCI and RS232 here.
        /// </summary>
        ZALRAVEX_ID_InstrumentPCISlot = 2500, // 0xFFFF if not PCI instrument
        ZALRAVEX_ID_InstrumentFirmwareVer = 2501,
        ZALRAVEX_ID_InstrumentSerialComPort = 2520, // 0 if not RS232 instrument
        ZALRAVEX_ID_InstrumentSerialChainAddress = 2521, // given to derived driver during open
        ZALRAVEX_ID_InstrumentPowerLEDControl = 2522,

        ZALRAVEX_ID_InstrumentFPEnableSignalSelect = 2530,
        ZALRAVEX_ID_InstrumentFPEnableTriggerSource = 2531,
        ZALRAVEX_ID_InstrumentFPEnablePRF = 2532,
        ZALRAVEX_ID_InstrumentFPEnableEnergy = 2533,
        ZALRAVEX_ID_InstrumentFPEnableLPFilter = 2534,
        ZALRAVEX_ID_InstrumentFPEnableHPFilter = 2535,
        ZALRAVEX_ID_InstrumentFPEnableGainDB = 2536,
        ZALRAVEX_ID_InstrumentFPEnableDamping = 2537,
        ZALRAVEX_ID_InstrumentFPEnableImpedance = 2538,
        ZALRAVEX_ID_InstrumentFPEnableVolts = 2539,

        ZALRAVEX_ID_InstrumentLockoutCode = 2600,
        ZALRAVEX_ID_InstrumentNumPacketsSent = 2601,
        ZALRAVEX_ID_InstrumentNumPacketsRcvd = 2602,
        ZALRAVEX_ID_InstrumentNumUsbRetries = 2603,
        ZALRAVEX_ID_InstrumentNumUsbExceptions = 2604,
        ZALRAVEX_ID_InstrumentNumSecondsConnected = 2605,
        ZALRAVEX_ID_InstrumentAuthPseudoRandom = 2606,
        ZALRAVEX_ID_InstrumentAuthPseudo16bit = 2607,
        ZALRAVEX_ID_InstrumentFpgaBuildDate = 2608,
        ZALRAVEX_ID_InstrumentFpgaBuildTime = 2609,

        ZALRAVEX_ID_InstrumentDiagRegNum = 2700,
        ZALRAVEX_ID_InstrumentDiagRegValue = 2701,

        ZALRAVEX_ID_InstrumentDiagVolts0 = 2800,
        ZALRAVEX_ID_InstrumentDiagVolts1 = 2801,
        ZALRAVEX_ID_InstrumentDiagVolts2 = 2802,
        ZALRAVEX_ID_InstrumentDiagVolts3 = 2803,
        ZALRAVEX_ID_InstrumentDiagVolts4 = 2804,
        ZALRAVEX_ID_InstrumentDiagVolts5 = 2805,
        ZALRAVEX_ID_InstrumentDiagVolts6 = 2806,
        ZALRAVEX_ID_InstrumentDiagVolts7 = 2807,
        ZALRAVEX_ID_InstrumentDiagDivisors = 2808,
        ZALRAVEX_ID_InstrumentDiagVoltNames = 2809,

        ZALRAVEX_ID_InstrumentEEPromFormatVersion = 2900,

        ZALRAVEX_ID_ChannelDescription = 3000,
        ZALRAVEX_ID_ChannelLetter = 3001,
        ZALRAVEX_ID_ChannelPulserHandles = 3002,
        ZALRAVEX_ID_ChannelReceiverHandles = 3003,
        ZALRAVEX_ID_ChannelTriggerEnable = 3004,
        /// <summary>
        /// Channel IDs are not contiguous: 3005, 3006 and 3008 are unused. Code should not loop
        /// over this range as if every value were defined.
        /// </summary>
        ZALRAVEX_ID_ChannelExtTriggerZIndex = 3007,
        ZALRAVEX_ID_ChannelWaveformAcqInterval = 3009,
        ZALRAVEX_ID_ChannelTriggerSource = 3020,
        ZALRAVEX_ID_ChannelTriggerEdge = 3021,

        ZALRAVEX_ID_ChannelMuxLPTNumber = 3500,
        ZALRAVEX_ID_ChannelMuxSelector = 3501,

        ZALRAVEX_ID_PulserModelName = 4000,

        ZALRAVEX_ID_PulserTriggerEnable = 4001,
        ZALRAVEX_ID_PulserTriggerSource = 4002,
        ZALRAVEX_ID_PulserPRF = 4003,
        ZALRAVEX_ID_PulserVolts = 4004,
        ZALRAVEX_ID_PulserEnergyPerPulse = 4005,
        ZALRAVEX_ID_PulserEnergyIndex = 4006,
        ZALRAVEX_ID_PulserDampResistorList = 4007,
        ZALRAVEX_ID_PulserDampResistorIndex = 4008,
        ZALRAVEX_ID_PulserLEDControl = 4009,
        ZALRAVEX_ID_PulserIsPulsing = 4010,
        ZALRAVEX_ID_PulserExtTriggerZList = 4011,
        ZALRAVEX_ID_PulserExtTriggerZIndex = 4012,
        ZALRAVEX_ID_PulserTriggerEdge = 4013,

        ZALRAVEX_ID_PulserPowerLimitStatus = 4014,
        ZALRAVEX_ID_PulserPowerLimitPRF = 4015,
        ZALRAVEX_ID_PulserPowerLimitVolts = 4016,
        ZALRAVEX_ID_PulserPowerLimitEnergyIndex = 4017,

        ZALRAVEX_ID_PulserSerNum = 4018, // new for pulser / receiver cards solo operation
        ZALRAVEX_ID_PulserHardwareSerNum = 4019, // new for pulser / receiver cards solo operation
        ZALRAVEX_ID_PulserHardwareRev = 4020, // new for pulser / receiver cards solo operation
        ZALRAVEX_ID_PulserHVEnable = 4021, // new allows disabling of the high voltage
        ZALRAVEX_ID_PulserWaveformAcqInterval = 4022,

        /// <summary>
        /// 4500 and 4502 are skipped. Not every integer between the first and last pulser IDs names
        /// a property.
        /// </summary>
        ZALRAVEX_ID_PulserTriggerCount = 4501,
        ZALRAVEX_ID_PulserHoursMeter = 4503, // newly added
        ZALRAVEX_ID_PulserHoursPowerLimit = 4504, // newly added
        ZALRAVEX_ID_PulserLifetimeUseCount = 4505, // newly added
        ZALRAVEX_ID_PulserEnergyList = 4506,
        ZALRAVEX_ID_PulserCapactitorList = 4507,
        ZALRAVEX_ID_PulserImpedance = 4510,
        ZALRAVEX_ID_PulserEnergySelect = 4520,
        ZALRAVEX_ID_PulserHardConfigMatch = 4530,


        ZALRAVEX_ID_ReceiverBandwidth = 5000,
        ZALRAVEX_ID_ReceiverSignalSelect = 5001,
        ZALRAVEX_ID_ReceiverGainDB = 5002,
        ZALRAVEX_ID_ReceiverLPFilterList = 5003,
        ZALRAVEX_ID_ReceiverLPFilterIndex = 5004,
        ZALRAVEX_ID_ReceiverHPFilterList = 5005,
        ZALRAVEX_ID_ReceiverHPFilterIndex = 5006,

        ZALRAVEX_ID_ReceiverModelName = 5007, // instrument has this too
        ZALRAVEX_ID_ReceiverSerNum = 5008, // instrument has this too
        ZALRAVEX_ID_ReceiverHardwareRev = 5009, // like a PCI rev, only 65 version

        /// <summary>
        /// This pairs with ZALRAVEX_ID_ReceiverGainDB at 5002. The comment calls it a shadow of that
        /// value, yet it has its own ID, so it can be looked up separately.
        /// </summary>
        ZALRAVEX_ID_ReceiverTREchoGainDB = 5500, // shadow of the receiver gain, exactly the same
        ZALRAVEX_ID_ReceiverThroughGainDB = 5501,

        ZALRAVEX_ID_ReceiverReserved0 = 5510,
        /// <summary>
        /// This is one more than ZALRAVEX_ID_ReceiverReserved0. It marks the end of the ID list, so
        /// any new property must take a value below it, or it must be moved up.
        /// </summary>
        ZALRAVEX_ID_LastPropID = 5511
    }


    // ========================================================================

    // used to define property type codes within the library 
    // drivers need never use the ZALRAVEX_PropTypeCode directly  

    public enum ZALRAVEX_TypeEnum : Int32
    {
        /// <summary>
        /// These codes take the values 0 to 8, and ZALRAVEX_TYPE_ENUM_end is 9. The note above
        /// reserves 0 to 15 for type codes, so up to six more may be added before end would leave
        /// that range.
        /// </summary>
        ZALRAVEX_TYPE_ENUM_UNKNOWN = 0x0,
        ZALRAVEX_TYPE_ENUM_DOUBLE,
        ZALRAVEX_TYPE_ENUM_STRING,
        ZALRAVEX_TYPE_ENUM_INT32,
        ZALRAVEX_TYPE_ENUM_ENUM,
        ZALRAVEX_TYPE_ENUM_BOOL,
        ZALRAVEX_TYPE_ENUM_HANDLE,
        ZALRAVEX_TYPE_ENUM_PROP_ID,
        ZALRAVEX_TYPE_ENUM_STATUS, // ver 11.2.0.3  OMinst can use prop type status
        /// <summary>
        /// This marks the count of defined types and is not itself a type. Its value moves up
        /// whenever a type is inserted before it.
        /// </summary>
        ZALRAVEX_TYPE_ENUM_end
    }
    ; /* end ZALRAVEX_TypeEnum*/

    /// <summary>
    /// This enum has no access modifier, so it is internal to this assembly, unlike the public
    /// enums above. Its values, 0 to 2, stand apart from ZALRAVEX_StatusEnum. They describe events
    /// during USB transfers and are not returned as status codes.
    /// </summary>
    enum UsbPrWarningEnum
    {
        /// <summary>
        /// Listed with a packet retry and a failed transaction as the three transfer events. A
        /// corrupted packet is separate from both.
        /// </summary>
        CORRUPTED_PACKET_RCVD = 0,
        TRANSACTION_RETRY,
        TRANSACTION_FAILED
    }
}

using System;


namespace UsbPrSimple
{
    /// <summary>
    /// Status codes come in three bands: 0 is success, 1024 to 2047 are warnings, and 2048 and up
    /// are failures. A caller can sort a code by its range, for example code &gt;= 2048 means a
    /// failure. Keep new members inside their band.
    /// </summary>
    public enum JSR_StatusEnum : Int32
    {
        JSR_OK = 0,
        /// <summary>
        /// Written as 0 * 1024 + 1024 to match the 1 * 1024 + 1024 failure base. The warning band
        /// therefore starts at 1024.
        /// </summary>
        JSR_WARN_GENERAL = 0 * 1024 + 1024,
        JSR_WARN_INSTRUMENT_WAS_OPEN,
        /// <summary>
        /// The explicit value skips 1026, so 1026 belongs to no member. The members that follow run
        /// on from 1027 up to 1043.
        /// </summary>
        JSR_WARN_FUNCTION_NOT_FINISHED = 0 * 1024 + 1024 + 3,
        JSR_WARN_NO_BOARDS_FOUND,
        JSR_WARN_NOT_RUNTIME_SCANNING,
        JSR_WARN_MEMBUF_TOO_SMALL,
        JSR_WARN_SET_DATASIZE_ZERO,
        JSR_WARN_INSTRUMENT_WAS_LEFT_OPEN,
        JSR_WARN_VALUE_NOT_EXACT,
        JSR_WARN_PROP_NOT_INITIALIZED,
        JSR_WARN_NO_DRIVER_FOUND,
        JSR_WARN_NO_INSTRUMENT_FOUND,
        JSR_WARN_PRC_OUTDATED_REGISTRY,
        JSR_WARN_I2CPART_NOT_INSTALLED,
        JSR_WARN_SOME_CARDS_ERRORED,
        JSR_WARN_UNEXPECTED_NULL,
        JSR_WARN_DPR_MUX_CABLE_NOT_CONNECTED,
        JSR_WARN_HARDWARE_MODEL_CODE_UNKNOWN,
        JSR_WARN_EEPROM_DATA_MISSING_OR_CORRUPTED,

        /// <summary>
        /// This is the top of the warning band, 2047. New warnings must stay below it, or they
        /// would meet the failure band at 2048.
        /// </summary>
        JSR_WARN_LAST = 1024 + 1023,

        /// <summary>
        /// The failure band starts at 2048. Each group below sets an explicit base at 2048 plus an
        /// offset. This leaves gaps between groups, so members can be added without moving existing
        /// values.
        /// </summary>
        JSR_FAIL_GENERAL = 1 * 1024 + 1024,
        JSR_FAIL_DEFAULT,
        JSR_FAIL_DEBUG,
        JSR_FAIL_MEM_FULL,
        JSR_FAIL_UNHANDLED_EXCEPTION,
        JSR_FAIL_INTERNAL_NULL_POINTER,
        JSR_FAIL_INTERNAL_NULL_POINTER2,
        JSR_FAIL_MALLOC_ERROR,
        JSR_FAIL_INTERNAL_PARAM_ERROR,
        /// <summary>
        /// The jump to 2060 leaves 2057 to 2059 unused. The implicit members before it end at 2056.
        /// </summary>
        JSR_FAIL_INTERNAL_NULL_POINTER3 = 1 * 1024 + 1024 + 12,
        JSR_FAIL_INTERNAL_NULL_POINTER4,
        JSR_FAIL_ARRAY_TOO_SMALL,
        JSR_FAIL_CONSTRUCTOR_ERROR,
        JSR_FAIL_NO_INSTRUMENT_FOUND,


        JSR_FAIL_PROP_CREATE = 1 * 1024 + 1024 + 22,
        JSR_FAIL_FUNCTION_NOT_FOUND,
        JSR_FAIL_VOLATILE_UPDATE_FAILED,
        JSR_FAIL_INFO_SETTINGS_INVALID,

        /// <summary>
        /// This group runs from 2080 up to 2099, which fills every value up to the next explicit
        /// base. One more implicit member here would take 2100, the same value as
        /// JSR_FAIL_INCOUNT_TOO_LOW. C# accepts duplicate enum values without warning, so such
        /// a clash would go unnoticed.
        /// </summary>
        JSR_FAIL_PROP_OBJNEW_FAIL = 1 * 1024 + 1024 + 32,
        JSR_FAIL_WRONG_CONSTRUCTOR,
        JSR_FAIL_HANDLE_NOT_FOUND,
        JSR_FAIL_IMPROPER_LIB_CLOSE,
        JSR_FAIL_UNIMPLEMENTED_FUNCTION,
        JSR_FAIL_UNIMPLEMENTED_CASE,
        JSR_FAIL_TEMPLATE_FUNCTION,
        JSR_FAIL_NOT_UPDATED,
        JSR_FAIL_DIVIDE_BY_ZERO,
        JSR_FAIL_NOT_IMPLEMENTED_YET,
        JSR_FAIL_OUT_INFO_NULL,
        JSR_FAIL_OUTPVALUE_NULL,
        JSR_FAIL_INPVALUE_NULL,
        JSR_FAIL_RESERVED_ARGUMENT_BAD,
        JSR_FAIL_ERROR_STRING_NOT_FOUND,
        JSR_FAIL_MUTEX_ERROR,
        JSR_FAIL_MUTEX_ABANDONED,
        JSR_FAIL_MUTEX_TIMEOUT,
        JSR_FAIL_MUTEX_CREATE_ERROR,
        JSR_FAIL_MUTEX_EXISTS_ALREADY,


        JSR_FAIL_INCOUNT_TOO_LOW = 1 * 1024 + 1024 + 52,
        /// <summary>
        /// The value is 2111, not 2101. The four members that follow therefore take 2112 to 2115,
        /// which stay below the next base of 2120.
        /// </summary>
        JSR_FAIL_INCOUNT_TOO_HIGH = 1 * 1024 + 1024 + 63,

        JSR_FAIL_VALUE_TOO_LOW,
        JSR_FAIL_VALUE_TOO_HIGH,
        JSR_FAIL_RETURN_VALUE_TOO_LOW,
        JSR_FAIL_RETURN_VALUE_TOO_HIGH,

        JSR_FAIL_TYPE_NOT_DOUBLE = 1 * 1024 + 1024 + 72,
        JSR_FAIL_TYPE_NOT_STRING,
        JSR_FAIL_TYPE_NOT_INT32_BASED,
        JSR_FAIL_TYPE_NOT_VALID,

        /// <summary>
        /// Here the base is 2130, so this group runs from 2130 to 2132. The next explicit base,
        /// 2140, follows two lines later.
        /// </summary>
        JSR_FAIL_ID_OUTOFRANGE = 1 * 1024 + 1024 + 82,
        JSR_FAIL_ID_NOT_FOUND,
        JSR_FAIL_ID_ALREADY_IN_TABLE,
        JSR_FAIL_PROP_DATAALLOC = 1 * 1024 + 1024 + 92,
        JSR_FAIL_PROP_READ_ONLY,
        JSR_FAIL_PROP_ONE_INST_ONLY,
        JSR_FAIL_PROP_MAP_ERROR,

        /// <summary>
        /// The base 1024 + 1024 equals 2048, the same base used above. This group runs from 2150 to
        /// 2161.
        /// </summary>
        JSR_FAIL_OBJECT_NOT_OPEN = 1024 + 1024 + 102,
        JSR_FAIL_OBJECT_HANDLE_NULL,
        JSR_FAIL_RMT_ID_NOT_VALID,
        JSR_FAIL_PROP_RESIZE_NOT_ALLOWED,
        JSR_FAIL_ATTEMPTED_HANDLE_REWRITE,
        JSR_FAIL_LIB_INVALID_OPTION_BIT,
        JSR_FAIL_LIB_OPTION_DISABLED,
        JSR_FAIL_LIB_COULD_NOT_OPEN,
        JSR_FAIL_LIB_ALREADY_OPEN,
        JSR_FAIL_LIB_OS_VERSION,
        JSR_FAIL_LIB_OPENED_IN_OTHER_DLL,
        JSR_FAIL_LIB_SIM_MODE_NOT_ALLOWED,


        JSR_FAIL_LIB_MODEL_NOT_SUPPORTED = 1024 + 1024 + 122,
        JSR_FAIL_LIB_DRIVER_NOT_REQUESTED,
        JSR_FAIL_LIB_DRIVER_NOT_FOUND,
        JSR_FAIL_LIB_MODEL_INDEX_NOT_USED,
        JSR_FAIL_LIB_NOT_OPEN,
        JSR_FAIL_LIB_NULL,
        JSR_FAIL_CALL_OTHER_OPEN_PLEASE,
        JSR_FAIL_UNKNOWN_OPEN_OPTION,
        JSR_FAIL_WRONG_DPR_MODEL_CODE,

        JSR_FAIL_MD5_DIGEST_CHECK_FAIL = 1024 + 1024 + 132,
        JSR_FAIL_MD5_FILE2_GEN,

        /// <summary>
        /// This group runs from 2200 to 2207.
        /// </summary>
        JSR_FAIL_SCANS_ALL_FAILED = 1024 + 1024 + 152,
        JSR_FAIL_SCANS_SIM_PRC_FAILED,
        JSR_FAIL_SCANS_SIM_DPR_FAILED,
        JSR_FAIL_SCANS_PRC_DPR_FAILED,
        JSR_FAIL_LOWER_DLL_NOT_FOUND,
        JSR_FAIL_DPRIO3_DLL_NOT_FOUND,
        JSR_FAIL_ZALRAVEX_USBPRCLIENT_DLL_NOT_FOUND,
        JSR_FAIL_USBPRSERVICE_NOT_FOUND,

        // instrument errors
        JSR_FAIL_INSTRUMENT_NUMBER_NOT_VALID = 1024 + 1024 + 172,
        JSR_FAIL_INSTRUMENT_NOT_OPEN,
        JSR_FAIL_INSTRUMENT_STILL_OPEN,
        JSR_FAIL_INSTRUMENT_DISCONNECTED,
        JSR_FAIL_INSTRUMENT_BAD_MODEL_CHAR,
        JSR_FAIL_INSTRUMENT_CONSTRUCTOR_ERROR,
        JSR_FAIL_INSTRUMENT_POWER_CYCLED,
        JSR_FAIL_INSTRUMENT_NO_MANUAL_CONTROLS,

        // channel errors
        JSR_FAIL_CHANNEL_BAD_MODEL_CHAR = 1024 + 1024 + 192,

        // new pulser errors
        JSR_FAIL_PULSER_POWER_LIMIT_EXCEEDED = 1024 + 1024 + 212,
        JSR_FAIL_PULSER_POWER_CALCULATION_ERROR, // also old pulser
        JSR_FAIL_PULSER_OTHER_PULSER_IS_SLAVE,  // also old pulser
        JSR_FAIL_PULSER_NO_PULSER_TO_BE_SLAVE_OF,
        JSR_FAIL_PULSER_BAD_MODEL_CHAR,
        JSR_FAIL_PULSER_HARDWARE_NOT_FOUND,
        JSR_FAIL_PULSER_RECONNECTED,
        JSR_FAIL_PULSER_DISCONNECTED,
        JSR_FAIL_PULSER_MODEL_UNKNOWN,
        JSR_FAIL_PULSER_HARDWARE_FAILED,

        // receiver errors
        JSR_FAIL_RECEIVER_BAD_MODEL_CHAR = 1024 + 1024 + 232,
        JSR_FAIL_RECEIVER_HARDWARE_NOT_FOUND,


        // these ones are all introduced for the RMT lib and simulator card
        JSR_FAIL_ID_OUTOFRANGE_RMT = 1024 + 1024 + 302,
        JSR_FAIL_ID_NOT_FOUND_RMT,
        JSR_FAIL_DATAALLOC_RMT,
        JSR_FAIL_NELEM_OUT_OF_BOUNDS_RMT,
        JSR_FAIL_NULLPTR_RMT,
        JSR_FAIL_VALUE_TOO_LOW_RMT,
        JSR_FAIL_VALUE_TOO_HIGH_RMT,
        JSR_FAIL_NO_PCI_CARDS_FOUND,
        JSR_FAIL_NO_PRC50_CARDS_FOUND,
        JSR_FAIL_NO_DEV_CARDS_FOUND,
        JSR_FAIL_PRC_SIM_WONT_START,
        JSR_FAIL_PRC_SIM_THREAD_WONT_DIE,
        JSR_FAIL_PRC_SIM_CREATE,
        JSR_FAIL_PRC_SOFTWARE_KEY_MISSING,
        JSR_FAIL_PRC_SIM_THREAD_CREATE_ERROR,

        // general hardware errors
        JSR_FAIL_DI_GETCLASS_ERR = 1024 + 1024 + 332,
        JSR_FAIL_DI_SCAN_DONE,
        JSR_FAIL_DI_UNKNOWN_ERR1,
        JSR_FAIL_DI_UNKNOWN_ERR2,
        JSR_FAIL_DI_UNKNOWN_ERR3,
        JSR_FAIL_DI_UNKNOWN_ERR4,
        JSR_FAIL_DI_PCI_ADDR_ERROR = 1024 + 1024 + 342,
        JSR_FAIL_DI_PCI_BUS_ERROR,

        // windriver kernel module
        JSR_FAIL_WD_DRIVER_REGISTER = 1024 + 1024 + 352,
        JSR_FAIL_WD_HANDLE_NOT_VALID,
        JSR_FAIL_WD_LICENSE_NOT_VALID,
        JSR_FAIL_WD_DRIVER_VERSION_WRONG,
        JSR_FAIL_WD_DRIVER_WOULD_NOT_OPEN,
        JSR_FAIL_WD_SCAN_CARDS_FAILED,
        JSR_FAIL_WD_GET_CARD_INFO_FAILED,
        JSR_FAIL_WD_LOCK_CARD_FAILED,
        JSR_FAIL_WD_NOT_MEMORY_MAPPED,

        // pci error numbers
        JSR_FAIL_PCI_UNKNOWN = 1024 + 1024 + 372,
        JSR_FAIL_PCI_READ_TIMEOUT,
        JSR_FAIL_PCI_WRITE_TIMEOUT,
        JSR_FAIL_PCI_BAD_READ_SEQUENCE,
        JSR_FAIL_PCI_BAD_WRITE_SEQUENCE,
        JSR_FAIL_PCI_MEMORY_MAP_FAILED,
        JSR_FAIL_PCI_INT_ENABLE_FAILED,
        JSR_FAIL_PCI_INT_ALREADY_ENABLED,
        JSR_FAIL_PCI_BAR_MEMORY_MAP_FAILED,
        JSR_FAIL_PCI_NO_DEVICE_FOUND,
        JSR_FAIL_PCI_CONTROLLER_BUILD,
        JSR_FAIL_PCI_MEMORY_ERROR1,
        JSR_FAIL_PCI_MUTEX_ERROR,
        JSR_FAIL_PCI_CARD_COUNT,
        JSR_FAIL_PCI_CARD_INFO_ERR,
        JSR_FAIL_PCI_CARD_REGISTER_ERR,
        JSR_FAIL_PCI_MUTEX_ABANDONED,
        JSR_FAIL_PCI_MUTEX_TIMEOUT,

        // more library errors
        JSR_FAIL_MSG_NOT_QUEUED = 1024 + 1024 + 392,
        JSR_FAIL_PRCSIM_PTR_NULL,
        JSR_FAIL_INTERNAL_HANDLE_UPDATE,
        JSR_FAIL_MSG_OUTGOING_STATUS_BUSY,
        JSR_FAIL_MSG_UNKNOWN_TYPE,
        JSR_FAIL_POSTER_PTR_NULL,
        JSR_FAIL_CREATEFILEFAILED,


        JSR_FAIL_EEPROM_FAULT = 1024 + 1024 + 402,

        JSR_FAIL_EEPROM_I2C_READ_TMO,
        JSR_FAIL_EEPROM_I2C_BUSY_TMOE,
        JSR_FAIL_EEPROM_I2C_XMT_TMO,
        JSR_FAIL_EEPROM_I2C_ADDR_NAC,
        JSR_FAIL_EEPROM_I2C_BUSY_TMO_B,
        JSR_FAIL_EEPROM_I2C_PARAM_TYPE,
        JSR_FAIL_EEPROM_I2C_ADDRNACK,
        JSR_FAIL_EEPROM_I2C_BUSY_TMO_E,

        // EEPROM error messages
        JSR_FAIL_EEPROM_PARAMTYPE = 1024 + 1024 + 462,
        JSR_FAIL_EEPROM_INIT_FAILURE,
        JSR_FAIL_EEPROM_PROPTYPE,
        JSR_FAIL_EEPROM_WRITE_FAILURE,
        JSR_FAIL_EEPROM_READ_FAILURE,
        JSR_FAIL_EEPROM_INVALID_ID,
        JSR_FAIL_EEPROM_BAD_STATE,

        // i2c error numbers
        JSR_FAIL_I2C_DIRECTWRONGTYPE = 1024 + 1024 + 472,
        JSR_FAIL_I2C_DIRECT_MSBITS_SET,
        JSR_FAIL_I2C_DIRECTWRITE_FAIL,
        JSR_FAIL_I2C_DIRECTREAD_FAIL,
        JSR_FAIL_I2C_BYTE_OUT_OF_RANGE,
        JSR_FAIL_I2C_DEV_ADDR_NACK,
        JSR_FAIL_I2C_BUSY_TIMEOUT_B,
        JSR_FAIL_I2C_XREADY_TIMEOUT,
        JSR_FAIL_I2C_BUSY_TIMEOUT_E,
        JSR_FAIL_I2C_READY_TIMEOUT,

        // calibration stuff
        JSR_FAIL_CALIB_ELCNT_MISMATCH = 1024 + 1024 + 502,
        JSR_FAIL_CALIB_PROP_NOT_ROXP,
        JSR_FAIL_CALIB_PPRO_ID_NF,
        JSR_FAIL_CALIB_ID_UNK,

        // ioexpander i2c errors
        JSR_FAIL_IOEXPANDER_I2C_BUSY_TMO_B = 1024 + 1024 + 512,
        JSR_FAIL_IOEXPANDER_I2C_ADDR_NAC,
        JSR_FAIL_IOEXPANDER_I2C_XMT_TMO,
        JSR_FAIL_IOEXPANDER_I2C_BUSY_TMO_E,
        JSR_FAIL_IOEXPANDER_I2C_READ_TMO,
        JSR_FAIL_IOEXPANDER_FAULT,

        // PRC instrument and FPGA errors
        JSR_FAIL_PRC_INSTRUMENT_FW_HEX_FILE_NOT_FOUND = 1024 + 1024 + 552,
        JSR_FAIL_PRC_INSTRUMENT_FW_DOWNLOAD_FAIL,
        JSR_FAIL_PRC_MEMTEST_ONCHIP,
        JSR_FAIL_PRC_MEMTEST_EMIF,
        JSR_FAIL_FPGA_FILE_NOT_FOUND,
        JSR_FAIL_FPGA_FILE_READ_ERR,
        JSR_FAIL_PRC_INSTRUMENT_FW_BIN_FILE_NOT_FOUND,
        JSR_FAIL_PRC_RGC_STRUCT_SIZE,
        JSR_FAIL_PRC_RECEIVER_PROP_LOOKUP,

        /// <summary>
        /// This group holds 23 members and runs from 2620 to 2642. It must stay below the DPR base
        /// of 2700.
        /// </summary>
        JSR_FAIL_PRC_SYSTEM_PTR_NULL = 1024 + 1024 + 572,
        JSR_FAIL_PRC_OTHER_ID_LOOKUP,
        JSR_FAIL_PRC_PULSER_PROP_LOOKUP,
        JSR_FAIL_FPGA_CHAIN_VERIFY,
        JSR_FAIL_FPGA_READCDF_FAIL,
        JSR_FAIL_FPGA_JTNODEVICE,
        JSR_FAIL_FPGA_NOJTAGLEN,
        JSR_FAIL_FPGA_JTVERIF_FAIL,
        JSR_FAIL_FPGA_FULLPATH,
        JSR_FAIL_FPGA_INVALIDACTION,
        JSR_FAIL_FPGA_CHKINVALIDACTION,
        JSR_FAIL_FPGA_JTAGBROKEN,
        JSR_FAIL_FPGA_CDF_ID_MISMATCH,
        JSR_FAIL_FPGA_READCDF_NOTFND,
        JSR_FAIL_PRC_FIRMWARE_REGISTRY_ERROR,
        JSR_FAIL_PRC_EEPROM_CONSTRUCTOR,
        JSR_FAIL_PRC_HW_INIT,
        JSR_FAIL_PRC50_ADC_CONSTRUCTOR,
        JSR_FAIL_PRC50_ADC_OPEN,
        JSR_FAIL_PRC_I2C_CONSTRUCTOR,
        JSR_FAIL_PRC_STRUCT_VER,
        JSR_FAIL_PRC_STRUCT_SIZE,
        JSR_FAIL_PRC_REGISTRY_SIZE_ERROR,

        // DPR error messages
        JSR_FAIL_DPR_DLL_NOT_LOADED = 1024 + 1024 + 652,
        JSR_FAIL_DPR_NO_COM_PORT_AVAILABLE,
        JSR_FAIL_DPR_NO_DATA_AVAILABLE,
        JSR_FAIL_DPR_COMMO_FAILURE,
        JSR_FAIL_DPR_LPT_PORT_NOT_FOUND,
        JSR_FAIL_DPR_LPT_PORT_ALLOC_FAILED,
        JSR_FAIL_DPR_MUX_LPT_ALREADY_OPENED,
        JSR_FAIL_DPR_MUX_LPT_IS_NOT_OPEN,
        JSR_FAIL_DPR_MUX_OBJECT_IS_NULL,
        JSR_FAIL_DPR_MUX_TIMEOUT_NOT_SET,
        JSR_FAIL_DPR_MUX_SET_SELECT_FAIL,
        JSR_FAIL_DPR_MUX_LPT_DEVICE_IN_USE,

        JSR_FAIL_DPR_PULSER_CONFIG_ERROR = 1024 + 1024 + 802,
        JSR_FAIL_DPR_RECEIVER_CONFIG_ERROR = 1024 + 1024 + 852,


        // function loader error messages
        JSR_FAIL_LOADER_FILE_PATH_NULL = 1024 + 1024 + 902,
        JSR_FAIL_LOADER_OUT_FUNCS_NULL,
        JSR_FAIL_LOADER_COULD_NOT_OPEN_LIB,
        JSR_FAIL_LOADER_PROC_ADDR_NOT_FOUND,
        JSR_FAIL_LOADER_IN_FUNCS_NULL,
        JSR_FAIL_LOADER_LIB_NOT_LOADED,


        // USB error message
        JSR_FAIL_USB_DLL_NOT_LOADED = 1024 + 1024 + 952,
        JSR_FAIL_USB_COMMO_FAILURE,
        /// <summary>
        /// The explicit values 3250 and 3300 break off from the USB base of 3000. The members
        /// before them are 3000 and 3001.
        /// </summary>
        JSR_FAIL_USB_PULSER_CONFIG_ERROR = 1024 + 1024 + 1202,
        JSR_FAIL_USB_RECEIVER_CONFIG_ERROR = 1024 + 1024 + 1252,

        /// <summary>
        /// This is 3302, and the member after it is 3303.
        /// </summary>
        JSR_FAIL_EEPROM_DATA_WRONG_FORMAT_VERSION = 1024 + 1024 + 1254,
        JSR_FAIL_EEPROM_DATA_CORRUPTED_OR_MISSING,

        // mark last element of enum list
        JSR_FAIL_end

    } // end of JSR_StatusEnum

    // ========================================================================

    // Note: the numbers 0 to 15 are reserved for types 
    // listed in JSR_TypeEnum Keep all Unknown type propertyIDs after known types 
    // define property ID codes within the library or driver 

    // In general the property IDs between 0-999 are static for 
    // all property types, With additional uniquely defined list for individual
    // property types.

    public enum JSR_PropertyIDEnum : Int32
    {
        /// <summary>
        /// IDs 0 to 5 are shared by every object type. The blocks that follow are grouped by
        /// thousands: 1000s for the library, 2000s for the instrument, 3000s for the channel, 4000s
        /// for the pulser, and 5000s for the receiver.
        /// </summary>
        JSR_ID_Null = 0,
        JSR_ID_AvailablePropertyIDs = 1,
        JSR_ID_FirstIDNumber = 2,
        JSR_ID_LastIDNumber = 3,
        JSR_ID_ParentHandle = 4,
        JSR_ID_ObjectType = 5,

        // since ver 11.4.0.2 3/18/13, try to reserve the 500-619 range for reference
        // lists inside drivers
        JSR_ID_ReferenceModelNames = 500, // list of instrument model names
        JSR_ID_ReferenceDataTypeNames = 501, // list of instrument data types
        JSR_ID_ReferenceUnitNames = 502, // list of instrument unit short names
        JSR_ID_ReferenceUnitAbbrNames = 503, // list of instrument unit long names
        JSR_ID_ReferenceObjectTypeNames = 504, // list of instrument object types
        JSR_ID_ReferenceEnableNames = 505, // list of instrument enable names
        JSR_ID_ReferenceTriggerSourceNames = 506, // list of instrument trigger sources
        JSR_ID_ReferenceSignalSelectNames = 507, // list of instrument signal select names
        JSR_ID_ReferenceLowHighNames = 508, // list of instrument low/high names
        JSR_ID_ReferenceBlinkNames = 509, // list of instrument blink mode names
        JSR_ID_ReferenceTriggerEdgeNames = 510, // list of instrument trigger edge names
        JSR_ID_ReferenceOffOnNames = 511,
        JSR_ID_ReferenceFalseTrueNames = 512,
        JSR_ID_ReferenceLowHighNames4 = 513,
        JSR_ID_ReferenceHighLowNamesInv = 514,
        /// <summary>
        /// Library properties start at 1000. This sits just above the 500 to 514 block of reference
        /// lists.
        /// </summary>
        JSR_ID_LibraryName = 1000,
        JSR_ID_LibraryInstrumentHandles = 1001,
        JSR_ID_LibraryVersion = 1002,
        JSR_ID_LibrarySupportedModels = 1003,
        JSR_ID_LibraryDriversStatus = 1004,
        JSR_ID_LibraryVersionString = 1005,
        JSR_ID_InstrumentChannelHandles = 2000,
        JSR_ID_InstrumentModelName = 2001,
        JSR_ID_InstrumentModelEnum = 2002,
        JSR_ID_InstrumentSerNum = 2003,
        JSR_ID_InstrumentHasManualControls = 2004,
        JSR_ID_InstrumentConnectStatus = 2005,

        /// <summary>
        /// Within each object's block, values from the x500 range upward are kept for properties
        /// tied to a particular connection or hardware, as with PCI and RS232 here.
        /// </summary>
        JSR_ID_InstrumentPCISlot = 2500, // 0xFFFF if not PCI instrument
        JSR_ID_InstrumentFirmwareVer = 2501,
        JSR_ID_InstrumentSerialComPort = 2520, // 0 if not RS232 instrument
        JSR_ID_InstrumentSerialChainAddress = 2521, // given to derived driver during open
        JSR_ID_InstrumentPowerLEDControl = 2522,

        JSR_ID_InstrumentFPEnableSignalSelect = 2530,
        JSR_ID_InstrumentFPEnableTriggerSource = 2531,
        JSR_ID_InstrumentFPEnablePRF = 2532,
        JSR_ID_InstrumentFPEnableEnergy = 2533,
        JSR_ID_InstrumentFPEnableLPFilter = 2534,
        JSR_ID_InstrumentFPEnableHPFilter = 2535,
        JSR_ID_InstrumentFPEnableGainDB = 2536,
        JSR_ID_InstrumentFPEnableDamping = 2537,
        JSR_ID_InstrumentFPEnableImpedance = 2538,
        JSR_ID_InstrumentFPEnableVolts = 2539,

        JSR_ID_InstrumentLockoutCode = 2600,
        JSR_ID_InstrumentNumPacketsSent = 2601,
        JSR_ID_InstrumentNumPacketsRcvd = 2602,
        JSR_ID_InstrumentNumUsbRetries = 2603,
        JSR_ID_InstrumentNumUsbExceptions = 2604,
        JSR_ID_InstrumentNumSecondsConnected = 2605,
        JSR_ID_InstrumentAuthPseudoRandom = 2606,
        JSR_ID_InstrumentAuthPseudo16bit = 2607,
        JSR_ID_InstrumentFpgaBuildDate = 2608,
        JSR_ID_InstrumentFpgaBuildTime = 2609,

        JSR_ID_InstrumentDiagRegNum = 2700,
        JSR_ID_InstrumentDiagRegValue = 2701,

        JSR_ID_InstrumentDiagVolts0 = 2800,
        JSR_ID_InstrumentDiagVolts1 = 2801,
        JSR_ID_InstrumentDiagVolts2 = 2802,
        JSR_ID_InstrumentDiagVolts3 = 2803,
        JSR_ID_InstrumentDiagVolts4 = 2804,
        JSR_ID_InstrumentDiagVolts5 = 2805,
        JSR_ID_InstrumentDiagVolts6 = 2806,
        JSR_ID_InstrumentDiagVolts7 = 2807,
        JSR_ID_InstrumentDiagDivisors = 2808,
        JSR_ID_InstrumentDiagVoltNames = 2809,

        JSR_ID_InstrumentEEPromFormatVersion = 2900,

        JSR_ID_ChannelDescription = 3000,
        JSR_ID_ChannelLetter = 3001,
        JSR_ID_ChannelPulserHandles = 3002,
        JSR_ID_ChannelReceiverHandles = 3003,
        JSR_ID_ChannelTriggerEnable = 3004,
        /// <summary>
        /// Channel IDs are not contiguous: 3005, 3006 and 3008 are unused. Code should not loop
        /// over this range as if every value were defined.
        /// </summary>
        JSR_ID_ChannelExtTriggerZIndex = 3007,
        JSR_ID_ChannelWaveformAcqInterval = 3009,
        JSR_ID_ChannelTriggerSource = 3020,
        JSR_ID_ChannelTriggerEdge = 3021,

        JSR_ID_ChannelMuxLPTNumber = 3500,
        JSR_ID_ChannelMuxSelector = 3501,

        JSR_ID_PulserModelName = 4000,

        JSR_ID_PulserTriggerEnable = 4001,
        JSR_ID_PulserTriggerSource = 4002,
        JSR_ID_PulserPRF = 4003,
        JSR_ID_PulserVolts = 4004,
        JSR_ID_PulserEnergyPerPulse = 4005,
        JSR_ID_PulserEnergyIndex = 4006,
        JSR_ID_PulserDampResistorList = 4007,
        JSR_ID_PulserDampResistorIndex = 4008,
        JSR_ID_PulserLEDControl = 4009,
        JSR_ID_PulserIsPulsing = 4010,
        JSR_ID_PulserExtTriggerZList = 4011,
        JSR_ID_PulserExtTriggerZIndex = 4012,
        JSR_ID_PulserTriggerEdge = 4013,

        JSR_ID_PulserPowerLimitStatus = 4014,
        JSR_ID_PulserPowerLimitPRF = 4015,
        JSR_ID_PulserPowerLimitVolts = 4016,
        JSR_ID_PulserPowerLimitEnergyIndex = 4017,

        JSR_ID_PulserSerNum = 4018, // new for pulser / receiver cards solo operation
        JSR_ID_PulserHardwareSerNum = 4019, // new for pulser / receiver cards solo operation
        JSR_ID_PulserHardwareRev = 4020, // new for pulser / receiver cards solo operation
        JSR_ID_PulserHVEnable = 4021, // new allows disabling of the high voltage
        JSR_ID_PulserWaveformAcqInterval = 4022,

        /// <summary>
        /// 4500 and 4502 are skipped. Not every integer between the first and last pulser IDs names
        /// a property.
        /// </summary>
        JSR_ID_PulserTriggerCount = 4501,
        JSR_ID_PulserHoursMeter = 4503, // newly added
        JSR_ID_PulserHoursPowerLimit = 4504, // newly added
        JSR_ID_PulserLifetimeUseCount = 4505, // newly added
        JSR_ID_PulserEnergyList = 4506,
        JSR_ID_PulserCapactitorList = 4507,
        JSR_ID_PulserImpedance = 4510,
        JSR_ID_PulserEnergySelect = 4520,
        JSR_ID_PulserHardConfigMatch = 4530,


        JSR_ID_ReceiverBandwidth = 5000,
        JSR_ID_ReceiverSignalSelect = 5001,
        JSR_ID_ReceiverGainDB = 5002,
        JSR_ID_ReceiverLPFilterList = 5003,
        JSR_ID_ReceiverLPFilterIndex = 5004,
        JSR_ID_ReceiverHPFilterList = 5005,
        JSR_ID_ReceiverHPFilterIndex = 5006,

        JSR_ID_ReceiverModelName = 5007, // instrument has this too
        JSR_ID_ReceiverSerNum = 5008, // instrument has this too
        JSR_ID_ReceiverHardwareRev = 5009, // like a PCI rev, only 65 version

        /// <summary>
        /// This pairs with JSR_ID_ReceiverGainDB at 5002. The comment calls it a shadow of that
        /// value, yet it has its own ID, so it can be looked up separately.
        /// </summary>
        JSR_ID_ReceiverTREchoGainDB = 5500, // shadow of the receiver gain, exactly the same
        JSR_ID_ReceiverThroughGainDB = 5501,

        JSR_ID_ReceiverReserved0 = 5510,
        /// <summary>
        /// This is one more than JSR_ID_ReceiverReserved0. It marks the end of the ID list, so
        /// any new property must take a value below it, or it must be moved up.
        /// </summary>
        JSR_ID_LastPropID = 5511
    }


    // ========================================================================

    // used to define property type codes within the library 
    // drivers need never use the JSR_PropTypeCode directly  

    public enum JSR_TypeEnum : Int32
    {
        /// <summary>
        /// These codes take the values 0 to 8, and JSR_TYPE_ENUM_end is 9. The note above
        /// reserves 0 to 15 for type codes, so up to six more may be added before end would leave
        /// that range.
        /// </summary>
        JSR_TYPE_ENUM_UNKNOWN = 0x0,
        JSR_TYPE_ENUM_DOUBLE,
        JSR_TYPE_ENUM_STRING,
        JSR_TYPE_ENUM_INT32,
        JSR_TYPE_ENUM_ENUM,
        JSR_TYPE_ENUM_BOOL,
        JSR_TYPE_ENUM_HANDLE,
        JSR_TYPE_ENUM_PROP_ID,
        JSR_TYPE_ENUM_STATUS, // ver 11.2.0.3  OMinst can use prop type status
        /// <summary>
        /// This marks the count of defined types and is not itself a type. Its value moves up
        /// whenever a type is inserted before it.
        /// </summary>
        JSR_TYPE_ENUM_end
    }
    ; /* end JSR_TypeEnum*/

    /// <summary>
    /// This enum has no access modifier, so it is internal to this assembly, unlike the public
    /// enums above. Its values, 0 to 2, stand apart from JSR_StatusEnum. They describe events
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

    public enum JSR_BoolEnum : Int32
    {
        JSR_FALSE = 0,
        JSR_TRUE = 1
    }

    /// <summary>
    /// Taken only by the Open overload that is not supported.
    /// </summary>
    public enum JSR_LibOpenOptionsEnum { }
    public enum JSR_ModelEnum { }
}

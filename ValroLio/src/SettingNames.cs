/*
 * Defines a fixed set of string keys for device properties, such as gain, filters, trigger
 * settings, pulser energy and unit identity. It also defines three enums for trigger impedance,
 * edge polarity and trigger source. Code can name a property by its constant instead of retyping
 * the text, so the string value, not the identifier, is what appears at run time. Each enum ends
 * with a LAST_VAL member that comes one past its last real value.
 */
namespace ValroLio
{
    /// <summary>
    /// These are const fields, so C# copies each string into any assembly that uses it at compile
    /// time. Changing a value therefore needs those assemblies rebuilt.
    /// </summary>
    public static class PROP_NAMES
    {
        public const string ID = "Id";
        public const string STATE = "State";
        public const string LEDBLINKMODE = "LEDBlinkMode";
        public const string HASMANUALCONTROLS = "HasManualControls";
        public const string GAIN = "Gain";
        public const string RECEIVERMODE = "ReceiverMode";
        public const string LOWPASSFILTER = "LowPassFilter";
        public const string HIGHPASSFILTER = "HighPassFilter";
        public const string TRIGGEREDGEPOLARITY = "TriggerEdgePolarity";
        public const string PULSEREPETITIONFREQUENCY = "PulseRepetitionFrequency";
        public const string HVSUPPLY = "HVSupply";
        public const string DAMPING = "Damping";
        public const string PULSEENERGY = "PulseEnergy";

        public const string TRIGGERENABLE = "TriggerEnable";
        public const string TRIGGERSOURCE = "TriggerSource";
        public const string TRIGGERSOURCEEXTERNAL = "TriggerSourceExternal";
        public const string TRIGGERSOURCEINTERNAL = "TriggerSourceInternal";
        public const string TRIGGERSOURCESLAVE = "TriggerSourceSlave";

        public const string MAXFREQUENCY = "MaxFrequency";

        /// <summary>
        /// An identifier can differ from its text: these three names end in SUPPORTED, but their
        /// values do not, so "ReceiverModeEcho" is the key that is actually used.
        /// </summary>
        public const string RECEIVERMODEECHOSUPPORTED = "ReceiverModeEcho";
        public const string RECEIVERMODETHRUSUPPORTED = "ReceiverModeThru";
        public const string RECEIVERMODEBOTHSUPPORTED = "ReceiverModeBoth";
        public const string TRIGGERIMPEDANCE = "TriggerImpedance";
        public const string PULSERIMPEDANCE = "PulserImpedance";
        public const string ENERGYPERPULSE = "EnergyPerPulse";
        public const string INFO = "Info";
        public const string PULSERISPULSING = "PulserIsPulsing";
        public const string PULSERPOWERLIMITSTATUS = "PulserPowerLimitStatus";
        public const string PULSERTRIGGERCOUNT = "PulserTriggerCount";

        public const string HVSUPPLYENABLE = "HVSupplyEnable";

        public const string UNITMODELNAME = "UnitModelName";
        public const string UNITSERIALNUM = "UnitSerialNum";
        public const string RECEIVERMODELNAME = "ReceiverModelName";
        public const string PULSERMODELNAME = "PulserModelName";
        public const string RECEIVERHWREV = "ReceiverHWRev";
        public const string PULSERHWREV = "PulserHWRev";
        public const string RECEIVERSERIALNUM = "ReceiverSerialNum";
        public const string PULSERSERIALNUM = "PulserSerialNum";
        public const string RECEIVERFIRMWAREVER = "ReceiverFirmwareVer";
        public const string PULSERFIRMWAREVER = "PulserFirmwareVer";
        public const string RECEIVEROEMDATA = "ReceiverOEMData";
        public const string RECEIVERSUPPLYVOLTAGES = "ReceiverSupplyVoltages";
        public const string ISPULSERPRESENT = "IsPulserPresent";
        public const string HVMEASUREMENT = "HVMeasurement";
        public const string PULSERENERGYCAPACITORVALUES = "PulserEnergyCapacitorValues";
        public const string PULSERMAXPRFS = "PulserMaxPRFs";
        public const string PULSERTRIGGERSOURCE = "PulserTriggerSource";
        public const string PULSEROEMDATA = "PulserOEMData";
        public const string INDEX = "Index";

    }

    /// <summary>
    /// LAST_VAL equals the count of real members, 2 here for LOW_Z and HIGH_Z, so a value v is one
    /// of them when 0 &lt;= v &lt; LAST_VAL.
    /// </summary>
    public enum TRIGGER_IMPEDANCE
    {
        LOW_Z = 0,
        HIGH_Z = 1,
        LAST_VAL = 2
    };

    /// <summary>
    /// The same rule holds here: RISING and FALLING are 0 and 1, and LAST_VAL is 2.
    /// </summary>
    public enum TRIGGER_POLARITY
    {
        RISING = 0,
        FALLING = 1,
        LAST_VAL = 2
    };
    /// <summary>
    /// Here LAST_VAL is 3, covering INTERNAL, EXTERNAL and SLAVE. A new source goes before it, and
    /// LAST_VAL must be renumbered so it still equals the count.
    /// </summary>
    public enum TRIGGER_SOURCE
    {
        INTERNAL = 0,
        EXTERNAL = 1,
        SLAVE = 2,
        LAST_VAL = 3
    };
}

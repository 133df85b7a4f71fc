namespace ValroLio
{
    /// <summary>
    /// Keys are plain strings, so two settings with the same value would collide; every value here
    /// is distinct and must stay so.
    /// </summary>
    public static class SettingNames
    {
        public const string Id = "Id";
        public const string State = "State";
        public const string LEDBlinkMode = "LEDBlinkMode";
        public const string HasManualControls = "HasManualControls";
        public const string Gain = "Gain";
        public const string ReceiverMode = "ReceiverMode";
        public const string LowPassFilter = "LowPassFilter";
        public const string HighPassFilter = "HighPassFilter";
        public const string TriggerEdgePolarity = "TriggerEdgePolarity";
        public const string PulseRepetitionFrequency = "PulseRepetitionFrequency";
        public const string HVSupply = "HVSupply";
        public const string Damping = "Damping";
        public const string PulseEnergy = "PulseEnergy";

        public const string TriggerEnable = "TriggerEnable";
        public const string TriggerSource = "TriggerSource";
        public const string TriggerSourceExternal = "TriggerSourceExternal";
        public const string TriggerSourceInternal = "TriggerSourceInternal";
        public const string TriggerSourceSlave = "TriggerSourceSlave";

        public const string MaxFrequency = "MaxFrequency";

        /// <summary>
        /// The constant name ends in "Supported" but its value does not, so lookups by string must
        /// use "ReceiverModeEcho", not the member name; the same holds for the Thru and Both
        /// entries below.
        /// </summary>
        public const string ReceiverModeEchoSupported = "ReceiverModeEcho";
        public const string ReceiverModeThruSupported = "ReceiverModeThru";
        public const string ReceiverModeBothSupported = "ReceiverModeBoth";
        public const string TriggerImpedance = "TriggerImpedance";
        public const string PulserImpedance = "PulserImpedance";
        public const string EnergyPerPulse = "EnergyPerPulse";
        public const string Info = "Info";
        public const string PulserIsPulsing = "PulserIsPulsing";
        public const string PulserPowerLimitStatus = "PulserPowerLimitStatus";
        public const string PulserTriggerCount = "PulserTriggerCount";

        public const string HVSupplyEnable = "HVSupplyEnable";

        public const string UnitModelName = "UnitModelName";
        public const string UnitSerialNum = "UnitSerialNum";
        public const string ReceiverModelName = "ReceiverModelName";
        public const string PulserModelName = "PulserModelName";
        public const string ReceiverHWRev = "ReceiverHWRev";
        public const string PulserHWRev = "PulserHWRev";
        public const string ReceiverSerialNum = "ReceiverSerialNum";
        public const string PulserSerialNum = "PulserSerialNum";
        public const string ReceiverFirmwareVer = "ReceiverFirmwareVer";
        public const string PulserFirmwareVer = "PulserFirmwareVer";
        public const string ReceiverOEMData = "ReceiverOEMData";
        public const string ReceiverSupplyVoltages = "ReceiverSupplyVoltages";
        public const string IsPulserPresent = "IsPulserPresent";
        public const string HVMeasurement = "HVMeasurement";
        public const string PulserEnergyCapacitorValues = "PulserEnergyCapacitorValues";
        public const string PulserMaxPRFs = "PulserMaxPRFs";
        public const string PulserTriggerSource = "PulserTriggerSource";
        public const string PulserOEMData = "PulserOEMData";

    }

    public enum TRIGGER_IMPEDANCE
    {
        LOW_Z = 0,
        HIGH_Z = 1,
        /// <summary>
        /// LAST_VAL is a count of the real choices, not a choice itself; valid values are those
        /// below it, so a new value must go before it and LAST_VAL must be raised.
        /// </summary>
        LAST_VAL = 2
    };

    public enum TRIGGER_POLARITY
    {
        RISING = 0,
        FALLING = 1,
        LAST_VAL = 2
    };
    public enum TRIGGER_SOURCE
    {
        /// <summary>
        /// Explicit numbers fix each member's integer value, so reordering members does not change
        /// stored or transmitted values.
        /// </summary>
        INTERNAL = 0,
        EXTERNAL = 1,
        SLAVE = 2,
        /// <summary>
        /// LAST_VAL equals the number of real sources (3), so a range check of value &lt; LAST_VAL
        /// accepts INTERNAL, EXTERNAL and SLAVE only.
        /// </summary>
        LAST_VAL = 3
    };
}

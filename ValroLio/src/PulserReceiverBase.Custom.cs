/*
 * Declares the common shape of a pulser/receiver instrument as an abstract class implementing
 * IPulserReceiver, with one property per aspect of each setting. Each property carries a
 * PulserSetting attribute giving a setting name and a role such as DIRECT, MIN, MAX, STEPSIZE,
 * INDEX, INDEXMAX, INDEXVALUES or a SUPPORTED flag, so several properties that share a name string
 * together describe one setting. The string-keyed accessors near the end take that same name and
 * role pair, which gives callers a second, name-based route to the values the typed properties
 * expose. Most members are abstract and must be supplied by a concrete instrument class; a few are
 * virtual with fixed defaults that a derived class may override.
 */
using System;
using System.Collections.Generic;
using ValroLio;

namespace ValroLio
{
    /// <summary>
    /// A derived class must implement every abstract member, including those for settings its
    /// hardware lacks; the SUPPORTED-role flags are how it reports which ones are usable.
    /// </summary>
    public abstract class PulserReceiverBase : IPulserReceiver
    {
        /// <summary>Index of an instrument's first pulser/receiver channel.</summary>
        public const int RECEIVER_INDEX_FIRST = 0;

        /// <summary>
        /// Read-only identity of the unit, with only a DIRECT role and no support flag.
        /// </summary>
        [PulserSetting("Id", PulserPropertyRole.DIRECT)]
        public abstract IPulserReceiverIdentity Id { get; }

        /// <summary>
        /// LEDBlinkMode has no DIRECT property; it is reachable only by index, with its choices
        /// given as text in LEDBlinkModeValues.
        /// </summary>
        [PulserSetting("LEDBlinkMode", PulserPropertyRole.INDEXSUPPORTED)]
        public abstract bool LEDBlinkModeIndexSupported { get; }

        [PulserSetting("LEDBlinkMode", PulserPropertyRole.INDEX)]
        public abstract int LEDBlinkModeIndex { get; set; }

        [PulserSetting("LEDBlinkMode", PulserPropertyRole.INDEXMAX)]
        public abstract int LEDBlinkModeIndexMax { get; }

        [PulserSetting("LEDBlinkMode", PulserPropertyRole.INDEXVALUES)]
        public abstract String[] LEDBlinkModeValues { get; }

        [PulserSetting("HasManualControls", PulserPropertyRole.DIRECT)]
        public abstract bool HasManualControls { get; }

        /// <summary>
        /// Gain can be used directly as a dB value bounded by GainMin and GainMax, or by index
        /// through GainIndex and GainValues; each form has its own support flag.
        /// </summary>
        [PulserSetting("Gain", PulserPropertyRole.DIRECT, Units = PROPERTY_UNITS.UNIT_DB)]
        public abstract double Gain { get; set; }

        [PulserSetting("Gain", PulserPropertyRole.MIN, Units = PROPERTY_UNITS.UNIT_DB)]
        public abstract double GainMin { get; }

        [PulserSetting("Gain", PulserPropertyRole.MAX, Units = PROPERTY_UNITS.UNIT_DB)]
        public abstract double GainMax { get; }

        [PulserSetting("Gain", PulserPropertyRole.STEPSIZE, Units = PROPERTY_UNITS.UNIT_DB)]
        public abstract double GainStepSize { get; }

        /// <summary>
        /// Shares the Gain name with GainStepSize, under a distinct role, so the step size can be
        /// reported as unsupported separately from the gain value itself.
        /// </summary>
        [PulserSetting("Gain", PulserPropertyRole.STEPSIZESUPPORTED)]
        public abstract bool GainStepSizeSupported { get; }

        [PulserSetting("Gain", PulserPropertyRole.INDEXSUPPORTED)]
        public abstract bool GainIndexSupported { get; }

        [PulserSetting("Gain", PulserPropertyRole.INDEX)]
        public abstract int GainIndex { get; set; }

        [PulserSetting("Gain", PulserPropertyRole.INDEXMAX)]
        public abstract int GainIndexMax { get; }

        /// <summary>
        /// Units appear only on roles that carry a measured quantity; the boolean flags and integer
        /// index roles leave Units unset.
        /// </summary>
        [PulserSetting("Gain", PulserPropertyRole.INDEXVALUES, Units = PROPERTY_UNITS.UNIT_DB)]
        public abstract double[] GainValues { get; }

        /// <summary>
        /// IndexValue 0, 1 and 2 on the three ReceiverMode flags follow the order of the ECHO, THRU
        /// and BOTH entries in EnumXlator.ReceiverModeText.
        /// </summary>
        [PulserSetting("ReceiverMode", PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue = 0)]
        public abstract bool ReceiverModeEchoSupported { get; }

        [PulserSetting("ReceiverMode", PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue = 1)]
        public abstract bool ReceiverModeThruSupported { get; }

        [PulserSetting("ReceiverMode", PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue = 2)]
        public abstract bool ReceiverModeBothSupported { get; }

        /// <summary>
        /// Set through the RECEIVER_MODE enum; EnumXlator.GetReceiverModeText and
        /// GetReceiverModeVal translate it to and from display text.
        /// </summary>
        [PulserSetting("ReceiverMode", PulserPropertyRole.DIRECT)]
        public abstract RECEIVER_MODE ReceiverMode { get; set; }

        /// <summary>
        /// The filters are index-only settings; their INDEXSUPPORTED flags are not abstract here
        /// but come from the virtual defaults further down, which return true.
        /// </summary>
        [PulserSetting("LowPassFilter", PulserPropertyRole.INDEX)]
        public abstract int LowPassFilterIndex { get; set; }

        [PulserSetting("LowPassFilter", PulserPropertyRole.INDEXMAX)]
        public abstract int LowPassFilterIndexMax { get; }

        [PulserSetting("HighPassFilter", PulserPropertyRole.INDEX)]
        public abstract int HighPassFilterIndex { get; set; }

        [PulserSetting("HighPassFilter", PulserPropertyRole.INDEXMAX)]
        public abstract int HighPassFilterIndexMax { get; }

        /// <summary>
        /// Filter choices are reported in megahertz, one entry per selectable index.
        /// </summary>
        [PulserSetting("LowPassFilter", PulserPropertyRole.INDEXVALUES, Units = PROPERTY_UNITS.UNIT_MEGAHERTZ)]
        public abstract double[] LowPassFilterValues { get; }

        [PulserSetting("HighPassFilter", PulserPropertyRole.INDEXVALUES, Units = PROPERTY_UNITS.UNIT_MEGAHERTZ)]
        public abstract double[] HighPassFilterValues { get; }

        /// <summary>
        /// Polarity is set through the TRIGGER_POLARITY enum, whose display text comes from
        /// EnumXlator.TriggerPolarityText ("Rising" or "Falling").
        /// </summary>
        [PulserSetting("TriggerEdgePolarity", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool TriggerEdgePolaritySupported { get; }

        [PulserSetting("TriggerEdgePolarity", PulserPropertyRole.DIRECT)]
        public abstract TRIGGER_POLARITY TriggerEdgePolarity { get; set; }

        /// <summary>
        /// The repetition frequency is offered both as a direct hertz value between
        /// PulseRepetitionFrequencyMin and PulseRepetitionFrequencyMax and as an index into
        /// PulseRepetitionFrequencyValues.
        /// </summary>
        [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.DIRECT, Units = PROPERTY_UNITS.UNIT_HERTZ)]
        public abstract double PulseRepetitionFrequency { get; set; }

        [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.MAX, Units = PROPERTY_UNITS.UNIT_HERTZ)]
        public abstract double PulseRepetitionFrequencyMax { get; }

        [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.MIN, Units = PROPERTY_UNITS.UNIT_HERTZ)]
        public abstract double PulseRepetitionFrequencyMin { get; }

        [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.INDEXSUPPORTED)]
        public abstract bool PulseRepetitionFrequencyIndexSupported { get; }

        [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.INDEX)]
        public abstract int PulseRepetitionFrequencyIndex { get; set; }

        [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.INDEXMAX)]
        public abstract int PulseRepetitionFrequencyIndexMax { get; }

        [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.INDEXVALUES, Units = PROPERTY_UNITS.UNIT_HERTZ)]
        public abstract double[] PulseRepetitionFrequencyValues { get; }

        /// <summary>
        /// Integer read-only value registered under the NUMERATOR role of the
        /// PulseRepetitionFrequency setting.
        /// </summary>
        [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.NUMERATOR)]
        public abstract int PulseRepetitionFrequencyNumerator { get; }

        [PulserSetting("HVSupply", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool HVSupplySupported { get; }

        /// <summary>
        /// The high-voltage supply follows the same pattern as Gain: a direct value in volts with
        /// MIN and MAX bounds, plus an indexed list of allowed voltages.
        /// </summary>
        [PulserSetting("HVSupply", PulserPropertyRole.DIRECT, Units = PROPERTY_UNITS.UNIT_VOLTS)]
        public abstract double HVSupply { get; set; }

        [PulserSetting("HVSupply", PulserPropertyRole.MAX, Units = PROPERTY_UNITS.UNIT_VOLTS)]
        public abstract double HVSupplyMax { get; }

        [PulserSetting("HVSupply", PulserPropertyRole.MIN, Units = PROPERTY_UNITS.UNIT_VOLTS)]
        public abstract double HVSupplyMin { get; }

        [PulserSetting("HVSupply", PulserPropertyRole.INDEXSUPPORTED)]
        public abstract bool HVSupplyIndexSupported { get; }

        [PulserSetting("HVSupply", PulserPropertyRole.INDEX)]
        public abstract int HVSupplyIndex { get; set; }

        [PulserSetting("HVSupply", PulserPropertyRole.INDEXMAX)]
        public abstract int HVSupplyIndexMax { get; }

        [PulserSetting("HVSupply", PulserPropertyRole.INDEXVALUES, Units = PROPERTY_UNITS.UNIT_VOLTS)]
        public abstract double[] HVSupplyValues { get; }

        /// <summary>
        /// Damping is index-only, with its allowed values given in ohms.
        /// </summary>
        [PulserSetting("Damping", PulserPropertyRole.INDEXSUPPORTED)]
        public abstract bool DampingIndexSupported { get; }

        [PulserSetting("Damping", PulserPropertyRole.INDEX)]
        public abstract int DampingIndex { get; set; }

        [PulserSetting("Damping", PulserPropertyRole.INDEXMAX)]
        public abstract int DampingIndexMax { get; }

        [PulserSetting("Damping", PulserPropertyRole.INDEXVALUES, Units = PROPERTY_UNITS.UNIT_OHMS)]
        public abstract double[] DampingValues { get; }

        /// <summary>
        /// PulseEnergy choices are exposed as names rather than numbers, so no units are attached.
        /// </summary>
        [PulserSetting("PulseEnergy", PulserPropertyRole.INDEXSUPPORTED)]
        public abstract bool PulseEnergyIndexSupported { get; }

        [PulserSetting("PulseEnergy", PulserPropertyRole.INDEX)]
        public abstract int PulseEnergyIndex { get; set; }

        [PulserSetting("PulseEnergy", PulserPropertyRole.INDEXMAX)]
        public abstract int PulseEnergyIndexMax { get; }

        [PulserSetting("PulseEnergy", PulserPropertyRole.INDEXVALUES)]
        public abstract String[] PulseEnergyValueNames { get; }

        /// <summary>
        /// An index-based trigger source with named choices, kept separate from the enum-typed
        /// TriggerSource setting below.
        /// </summary>
        [PulserSetting("PulserTriggerSource", PulserPropertyRole.INDEX)]
        public abstract int PulserTriggerSourceIndex { get; set; }

        [PulserSetting("PulserTriggerSource", PulserPropertyRole.INDEXMAX)]
        public abstract int PulserTriggerSourceIndexMax { get; }

        [PulserSetting("PulserTriggerSource", PulserPropertyRole.INDEXVALUES)]
        public abstract String[] PulserTriggerSourceValueNames { get; }

        /// <summary>
        /// Marked IsVolatile, as are EnergyPerPulse, PulserIsPulsing, PulserPowerLimitStatus and
        /// PulserTriggerCount; these are the only members here that carry that flag.
        /// </summary>
        [PulserSetting("TriggerEnable", PulserPropertyRole.DIRECT, IsVolatile = true)]
        public abstract bool TriggerEnable { get; set; }

        /// <summary>
        /// IndexValue 0, 1 and 2 on the three TriggerSource flags follow the order of
        /// EnumXlator.TriggerSourceText, where SLAVE is shown as "Synchronize".
        /// </summary>
        [PulserSetting("TriggerSource", PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue = 0)]
        public abstract bool TriggerSourceExternalSupported { get; }

        [PulserSetting("TriggerSource", PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue = 1)]
        public abstract bool TriggerSourceInternalSupported { get; }

        [PulserSetting("TriggerSource", PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue = 2)]
        public abstract bool TriggerSourceSlaveSupported { get; }

        [PulserSetting("TriggerSource", PulserPropertyRole.DIRECT)]
        public abstract TRIGGER_SOURCE TriggerSource { get; set; }

        /// <summary>
        /// Identity strings are each paired with a DIRECTSUPPORTED flag, so a caller can check a
        /// flag before reading or writing the string.
        /// </summary>
        [PulserSetting("UnitSerialNum", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool UnitSerialNumSupported { get; }

        [PulserSetting("UnitModelName", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool UnitModelNameSupported { get; }

        [PulserSetting("ReceiverOEMData", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool ReceiverOEMDataSupported { get; }

        [PulserSetting("PulserOEMData", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool PulserOEMDataSupported { get; }

        [PulserSetting("UnitSerialNum", PulserPropertyRole.DIRECT)]
        public abstract String UnitSerialNum { get; set; }

        [PulserSetting("UnitModelName", PulserPropertyRole.DIRECT)]
        public abstract String UnitModelName { get; set; }

        /// <summary>
        /// IsFactoryProperty is set explicitly to false only on the IsPulserPresent and
        /// HVMeasurement pairs.
        /// </summary>
        [PulserSetting("IsPulserPresent", PulserPropertyRole.DIRECTSUPPORTED, IsFactoryProperty = false)]
        public abstract bool IsPulserPresentSupported { get; }

        [PulserSetting("IsPulserPresent", PulserPropertyRole.DIRECT, IsFactoryProperty = false)]
        public abstract bool IsPulserPresent { get; }

        [PulserSetting("PulserMaxPRFs", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool PulserMaxPRFsSupported { get; }

        /// <summary>
        /// One maximum repetition frequency per entry, in hertz.
        /// </summary>
        [PulserSetting("PulserMaxPRFs", PulserPropertyRole.DIRECT, Units = PROPERTY_UNITS.UNIT_HERTZ)]
        public abstract double[] PulserMaxPRFs { get; }

        [PulserSetting("PulserEnergyCapacitorValues", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool PulserEnergyCapacitorValuesSupported { get; }

        [PulserSetting("PulserEnergyCapacitorValues", PulserPropertyRole.DIRECT)]
        public abstract double[] PulserEnergyCapacitorValues { get; }

        [PulserSetting("HVMeasurement", PulserPropertyRole.DIRECTSUPPORTED, IsFactoryProperty = false)]
        public abstract bool HVMeasurementSupported { get; }

        [PulserSetting("HVMeasurement", PulserPropertyRole.DIRECT, IsFactoryProperty = false)]
        public abstract double HVMeasurement { get; }

        /// <summary>
        /// Supply voltages are returned as strings, so no numeric units are attached to them.
        /// </summary>
        [PulserSetting("ReceiverSupplyVoltages", PulserPropertyRole.DIRECT)]
        public abstract String[] ReceiverSupplyVoltages { get; }

        [PulserSetting("ReceiverSupplyVoltages", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool ReceiverSupplyVoltagesSupported { get; }

        /// <summary>
        /// The OEM data blocks are raw byte arrays that can be read and written, each with its own
        /// support flag.
        /// </summary>
        [PulserSetting("ReceiverOEMData", PulserPropertyRole.DIRECT)]
        public abstract byte[] ReceiverOEMData { get; set; }

        [PulserSetting("PulserOEMData", PulserPropertyRole.DIRECT)]
        public abstract byte[] PulserOEMData { get; set; }

        [PulserSetting("ReceiverModelName", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool ReceiverModelNameSupported { get; }

        [PulserSetting("ReceiverModelName", PulserPropertyRole.DIRECT)]
        public abstract String ReceiverModelName { get; set; }

        [PulserSetting("PulserModelName", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool PulserModelNameSupported { get; }

        [PulserSetting("PulserModelName", PulserPropertyRole.DIRECT)]
        public abstract String PulserModelName { get; set; }

        [PulserSetting("ReceiverSerialNum", PulserPropertyRole.DIRECT)]
        public abstract String ReceiverSerialNum { get; set; }

        [PulserSetting("ReceiverSerialNum", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool ReceiverSerialNumSupported { get; }

        [PulserSetting("PulserSerialNum", PulserPropertyRole.DIRECT)]
        public abstract String PulserSerialNum { get; set; }

        [PulserSetting("PulserSerialNum", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool PulserSerialNumSupported { get; }

        [PulserSetting("ReceiverHWRev", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool ReceiverHWRevSupported { get; }

        [PulserSetting("ReceiverHWRev", PulserPropertyRole.DIRECT)]
        public abstract String ReceiverHWRev { get; set; }

        [PulserSetting("PulserHWRev", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool PulserHWRevSupported { get; }

        [PulserSetting("PulserHWRev", PulserPropertyRole.DIRECT)]
        public abstract String PulserHWRev { get; set; }

        [PulserSetting("ReceiverFirmwareVer", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool ReceiverFirmwareVerSupported { get; }

        /// <summary>
        /// Firmware versions are read-only, unlike the hardware revisions above, which also have
        /// setters.
        /// </summary>
        [PulserSetting("ReceiverFirmwareVer", PulserPropertyRole.DIRECT)]
        public abstract String ReceiverFirmwareVer { get; }

        [PulserSetting("PulserFirmwareVer", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool PulserFirmwareVerSupported { get; }

        [PulserSetting("PulserFirmwareVer", PulserPropertyRole.DIRECT)]
        public abstract String PulserFirmwareVer { get; }

        /// <summary>
        /// Maximum frequency in megahertz, read-only and with no support flag of its own here.
        /// </summary>
        [PulserSetting("MaxFrequency", PulserPropertyRole.DIRECT, Units = PROPERTY_UNITS.UNIT_MEGAHERTZ)]
        public abstract double MaxFrequency { get; }

        /// <summary>
        /// Typed as the TRIGGER_IMPEDANCE enum but tagged in ohms; EnumXlator shows its two values
        /// as "50 Ohms" and "High Z".
        /// </summary>
        [PulserSetting("TriggerImpedance", PulserPropertyRole.DIRECT, Units = PROPERTY_UNITS.UNIT_OHMS)]
        public abstract TRIGGER_IMPEDANCE TriggerImpedance { get; set; }

        [PulserSetting("TriggerImpedance", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool TriggerImpedanceSupported { get; }

        /// <summary>
        /// The PULSER_IMPEDANCE enum maps to "Low Z" and "High Z" through
        /// EnumXlator.PulserImpedanceText.
        /// </summary>
        [PulserSetting("PulserImpedance", PulserPropertyRole.DIRECT)]
        public abstract PULSER_IMPEDANCE PulserImpedance { get; set; }

        [PulserSetting("PulserImpedance", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool PulserImpedanceSupported { get; }

        /// <summary>
        /// Energy per pulse in microjoules, read-only and volatile.
        /// </summary>
        [PulserSetting("EnergyPerPulse", PulserPropertyRole.DIRECT, IsVolatile = true, Units = PROPERTY_UNITS.UNIT_MICROJOULES)]
        public abstract double EnergyPerPulse { get; }

        [PulserSetting("Info", PulserPropertyRole.DIRECT)]
        public abstract String[] Info { get; }

        [PulserSetting("PulserIsPulsing", PulserPropertyRole.DIRECT, IsVolatile = true)]
        public abstract IS_PULSING PulserIsPulsing { get; }

        [PulserSetting("PulserPowerLimitStatus", PulserPropertyRole.DIRECT, IsVolatile = true)]
        public abstract POWER_LIMIT PulserPowerLimitStatus { get; }

        [PulserSetting("PulserTriggerCount", PulserPropertyRole.DIRECT, IsVolatile = true)]
        public abstract int PulserTriggerCount { get; }

        [PulserSetting("PulserTriggerCount", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool PulserTriggerCountSupported { get; }

        [PulserSetting("HVSupplyEnable", PulserPropertyRole.DIRECT)]
        public abstract bool HVSupplyEnable { get; set; }

        [PulserSetting("HVSupplyEnable", PulserPropertyRole.DIRECTSUPPORTED)]
        public abstract bool HVSupplyEnableSupported { get; }

        /// <summary>
        /// Looks up the description of a setting by the same name string used in the PulserSetting
        /// attributes.
        /// </summary>
        public abstract PulserSettingInfo GetPulserSettingInfo(String settingName);

        /// <summary>
        /// Returns the value for a given name and role as object, so the caller must cast it to the
        /// type of the matching typed property, for example double for Gain with role DIRECT.
        /// </summary>
        public abstract object GetPulserPropertyValue(String settingName, PulserPropertyRole role);

        public abstract int GetPulserPropertyAttributes(String settingName);

        public abstract PROPERTY_UNITS GetPulserPropertyUnits(String settingName);

        /// <summary>
        /// useShort defaults to false, so callers that pass only the name get the longer form of
        /// the unit text.
        /// </summary>
        public abstract String GetPulserPropertyUnitsAsString(String settingName, bool useShort = false);

        /// <summary>
        /// Single-string overload alongside the name-and-role form; its string is passed in as a
        /// whole.
        /// </summary>
        public abstract object GetPulserPropertyValue(String strProp);

        public abstract void SetPulserPropertyValue(String strProp, object value);

        /// <summary>
        /// Writes through the name-and-role route; value must be the type the matching typed
        /// property expects.
        /// </summary>
        public abstract void SetPulserPropertyValue(String settingName, PulserPropertyRole role, object value);

        public abstract bool IsPulserSettingSupported(String settingName);

        /// <summary>
        /// Abstract, so each instrument class decides what detaching does.
        /// </summary>
        public abstract void ForceDetach();

        /// <summary>
        /// Readable and writable criteria paired with the StatusChangeEventHandler event below.
        /// </summary>
        public abstract PropertyChangeEventCriteria StatusChangePropertyCriteria { get; set; }

        /// <summary>
        /// Enumerates the setting descriptions, one PulserSettingInfo per entry.
        /// </summary>
        public abstract IEnumerable<PulserSettingInfo> PulserSettings { get; }

        public abstract event EventHandler<EventArgsStatusChange> StatusChangeEventHandler;

        /// <summary>
        /// The current state of the pulser/receiver unit.
        /// Property available in all versions.
        /// </summary>
        [PulserSetting("State", PulserPropertyRole.DIRECT)]
        public virtual PulserReceiverState State { get { return PulserReceiverState.READY; } }

        /// <summary>
        /// Refreshes all of the pulser, receiver, and trigger settings.
        /// Function available in all versions.
        /// </summary>
        /// <returns>Returns True if the refresh succeeded, otherwise false.</returns>
        public virtual bool Refresh()
        {
            // The base version reloads nothing and always reports success; an instrument that
            // caches settings needs to override it for a refresh to have any effect.
            return true;
        }

        /// <summary>
        /// Returns if reading and writing operations on the Gain settings are supported.
        /// If not supported, calls to get/set the value will throw an exception.
        /// Property available in all versions.
        /// </summary>
        [PulserSetting("Gain", PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool GainSupported { get { return true; } }

        /// <summary>
        /// Returns if reading and writing operations on the LowPassFilterIAndex settings are supported.
        /// If not supported, calls to get/set the value will throw an exception.
        /// Property available in all versions.
        /// </summary>
        [PulserSetting("LowPassFilter", PulserPropertyRole.INDEXSUPPORTED)]
        public virtual bool LowPassFilterIndexSupported { get { return true; } }

        /// <summary>
        /// Returns if reading and writing operations on the HighPassFilter settings are supported.
        /// If not supported, calls to get/set the value will throw an exception.
        /// Property available in all versions.
        /// </summary>
        [PulserSetting("HighPassFilter", PulserPropertyRole.INDEXSUPPORTED)]
        public virtual bool HighPassFilterIndexSupported { get { return true; } }

        /// <summary>
        /// Returns if the Pulser's PulseRepetitionFrequency can be modified.
        /// Property available in all versions.
        /// </summary>
        [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool PulseRepetitionFrequencySupported { get { return true; } }

        /// <summary>
        /// Retrieves the names of the custom settings available for this Pulser/Receiver.
        /// </summary>
        /// <returns>Returns the custom settings names.</returns>
        public virtual String[] GetCustomSettings()
        {
            // Returns an empty array rather than null, so callers can loop over the result without
            // a null check when no custom settings exist.
            return (new String[0]);
        }
    }
}

/*
 * Holds the string keys for pulser receiver properties as compile-time constants. Some are setting
 * names that IPulserReceiver passes as the first PulserSetting attribute argument, such as Gain,
 * HVSupply and PulseRepetitionFrequency. The rest name single members by appending a role word,
 * such as GainMin or HVSupplyIndexMax. Because attribute arguments must be constants, these fields
 * have to stay const rather than static readonly. A const value is copied into each compiled
 * caller, so a change here reaches another assembly only after that assembly is rebuilt.
 */
using System;

namespace ValroLio
{
    public static class PRPropertyNames
    {
      //Pulser Receiver names
      public const String LEDBlinkModeIndex = "LEDBlinkModeIndex";
      /// <summary>
      /// There is no plain "LEDBlinkMode" constant; the attributes use that literal, and these
      /// strings name its index, maximum, values and support members.
      /// </summary>
      public const String LEDBlinkModeIndexMax = "LEDBlinkModeIndexMax";
      public const String LEDBlinkModeValues = "LEDBlinkModeValues";
        public const String LEDBlinkModeIndexSupported = "LEDBlinkModeIndexSupported";

        public const String HasManualControls = "HasManualControls";

        /// <summary>
        /// Serves both as a setting name in attributes and as the name of the direct Gain member.
        /// The Gain index names are declared separately, further down.
        /// </summary>
        public const String Gain = "Gain";
        public const String GainMin = "GainMin";
        public const String GainMax = "GainMax";
        public const String GainStepSize = "GainStepSize";
        public const String GainStepSizeSupported = "GainStepSizeSupported";
        /// <summary>
        /// A setting name; the per-mode support names such as ReceiverModeEchoSupported are
        /// declared further down.
        /// </summary>
        public const String ReceiverMode ="ReceiverMode";

        /// <summary>
        /// The filter entries exist only in suffixed form; IPulserReceiver names these settings
        /// with the literals "LowPassFilter" and "HighPassFilter".
        /// </summary>
        public const String LowPassFilterIndex = "LowPassFilterIndex";
        public const String LowPassFilterIndexMax = "LowPassFilterIndexMax";
        public const String HighPassFilterIndex = "HighPassFilterIndex";
        public const String HighPassFilterIndexMax = "HighPassFilterIndexMax";
        public const String LowPassFilterValues = "LowPassFilterValues";
        public const String HighPassFilterValues = "HighPassFilterValues";

        public const String TriggerEdgePolarity = "TriggerEdgePolarity";

        /// <summary>
        /// The setting name used in the attributes; the seven entries after it name its individual
        /// members.
        /// </summary>
        public const String PulseRepetitionFrequency = "PulseRepetitionFrequency";
        public const String PulseRepetitionFrequencyMax = "PulseRepetitionFrequencyMax";
        public const String PulseRepetitionFrequencyMin = "PulseRepetitionFrequencyMin";
        public const String PulseRepetitionFrequencyIndexSupported = "PulseRepetitionFrequencyIndexSupported";
        public const String PulseRepetitionFrequencyIndex = "PulseRepetitionFrequencyIndex";
        public const String PulseRepetitionFrequencyIndexMax = "PulseRepetitionFrequencyIndexMax";
        public const String PulseRepetitionFrequencyValues = "PulseRepetitionFrequencyValues";
        public const String PulseRepetitionFrequencyNumerator = "PulseRepetitionFrequencyNumerator";

        /// <summary>
        /// The setting name; HVSupplySupported is declared apart, further down, beside other
        /// support names.
        /// </summary>
        public const String HVSupply = "HVSupply";
        public const String HVSupplyMax = "HVSupplyMax";
        public const String HVSupplyMin = "HVSupplyMin";
        public const String HVSupplyIndexSupported = "HVSupplyIndexSupported";
        public const String HVSupplyIndex = "HVSupplyIndex";
        public const String HVSupplyIndexMax = "HVSupplyIndexMax";
        public const String HVSupplyValues = "HVSupplyValues";
        
        /// <summary>
        /// Like the filters, Damping appears only with suffixes; the attributes use the literal
        /// "Damping".
        /// </summary>
        public const String DampingIndex = "DampingIndex";
        public const String DampingIndexMax = "DampingIndexMax";
        public const String DampingValues = "DampingValues";

        /// <summary>
        /// PulseEnergy names likewise exist only in suffixed form, matching the literal
        /// "PulseEnergy" in the attributes.
        /// </summary>
        public const String PulseEnergyIndex = "PulseEnergyIndex";
        public const String PulseEnergyIndexMax = "PulseEnergyIndexMax";
        public const String PulseEnergyValueNames = "PulseEnergyValueNames";

        /// <summary>
        /// Names the one settable member that IPulserReceiver marks IsVolatile.
        /// </summary>
        public const String TriggerEnable = "TriggerEnable";

        /// <summary>
        /// These three names match the members whose attributes carry IndexValue 0, 1 and 2 on the
        /// TriggerSource setting.
        /// </summary>
        public const String TriggerSourceExternalSupported = "TriggerSourceExternalSupported";
        public const String TriggerSourceInternalSupported = "TriggerSourceInternalSupported";
        public const String TriggerSourceSlaveSupported = "TriggerSourceSlaveSupported";
        public const String TriggerSource = "TriggerSource";

        /// <summary>
        /// A setting name with only a DIRECT member in IPulserReceiver.
        /// </summary>
        public const String MaxFrequency = "MaxFrequency";

        public const String GainIndexSupported = "GainIndexSupported";
        public const String GainIndex = "GainIndex";
        public const String GainIndexMax = "GainIndexMax";
        public const String GainValues = "GainValues";

        public const String ReceiverModeEchoSupported = "ReceiverModeEchoSupported";
        public const String ReceiverModeThruSupported = "ReceiverModeThruSupported";
        public const String ReceiverModeBothSupported = "ReceiverModeBothSupported";

        public const String TriggerEdgePolaritySupported= "TriggerEdgePolaritySupported";

        public const String HVSupplySupported ="HVSupplySupported";

        public const String DampingIndexSupported = "DampingIndexSupported";

        public const String PulseEnergyIndexSupported = "PulseEnergyIndexSupported";

        /// <summary>
        /// TriggerImpedance and PulserImpedance are setting names, each paired with a support name.
        /// </summary>
        public const String TriggerImpedance = "TriggerImpedance";
        public const String TriggerImpedanceSupported = "TriggerImpedanceSupported";

        public const String PulserImpedance = "PulserImpedance";
        public const String PulserImpedanceSupported = "PulserImpedanceSupported";

        public const String EnergyPerPulse = "EnergyPerPulse";

        public const String Info = "Info";

        /// <summary>
        /// These names refer to get-only members marked IsVolatile in IPulserReceiver.
        /// </summary>
        public const String PulserIsPulsing = "PulserIsPulsing";
        public const String PulserPowerLimitStatus = "PulserPowerLimitStatus";
      
      /// <summary>
      /// The counter and its support flag share the setting name PulserTriggerCount in the
      /// attributes; this pair of strings names the two members.
      /// </summary>
      public const String PulserTriggerCount = "PulserTriggerCount";
      public const String PulserTriggerCountSupported = "PulserTriggerCountSupported";

      public const String HVSupplyEnable = "HVSupplyEnable";
      public const String HVSupplyEnableSupported = "HVSupplyEnableSupported";

      /// <summary>
      /// Names the criteria property, which carries no PulserSetting attribute.
      /// </summary>
      public const String StatusChangePropertyCriteria = "StatusChangePropertyCriteria";

      /// <summary>
      /// From here on, the constants use the string keyword, which is the same System.String type
      /// as the String entries above.
      /// </summary>
      public const string UnitModelName = "UnitModelName";
      public const string UnitSerialNum = "UnitSerialNum";
      public const string UnitModelNameSupported = "UnitModelNameSupported";
      public const string UnitSerialNumSupported = "UnitSerialNumSupported";
      public const string ReceiverModelName = "ReceiverModelName";
      /// <summary>
      /// Unlike its neighbours, this value does not repeat the identifier, so code that passes
      /// PulserModelName sends "PulserModel".
      /// </summary>
      public const string PulserModelName = "PulserModel";
      public const string ReceiverHWRev = "ReceiverHWRev";
      public const string PulserHWRev = "PulserHWRev";
      public const string ReceiverSerialNum = "ReceiverSerialNum";
      public const string PulserSerialNum = "PulserSerialNum";
      public const string ReceiverFirmwareVer = "ReceiverFirmwareVer";
      public const string PulserFirmwareVer = "PulserFirmwareVer";
      public const string ReceiverModelNameSupported = "ReceiverModelNameSupported";
      public const string PulserModelNameSupported = "PulserModelNameSupported";
      public const string ReceiverHWRevSupported = "ReceiverHWRevSupported";
      public const string PulserHWRevSupported = "PulserHWRevSupported";
      public const string ReceiverSerialNumSupported = "ReceiverSerialNumSupported";
      public const string PulserSerialNumSupported = "PulserSerialNumSupported";
      public const string ReceiverFirmwareVerSupported = "ReceiverFirmwareVerSupported";
      public const string PulserFirmwareVerSupported = "PulserFirmwareVerSupported";
      /// <summary>
      /// The OEM data names refer to byte-array members.
      /// </summary>
      public const string ReceiverOEMData = "ReceiverOEMData";
      public const string ReceiverOEMDataSupported = "ReceiverOEMDataSupported";
      public const string PulserOEMData = "PulserOEMData";
      public const string PulserOEMDataSupported = "PulserOEMDataSupported";
      public const string ReceiverSupplyVoltages = "ReceiverSupplyVoltages";
      public const string ReceiverSupplyVoltagesSupported = "ReceiverSupplyVoltagesSupported";
      /// <summary>
      /// IsPulserPresent and HVMeasurement name the members whose attributes set IsFactoryProperty
      /// to false.
      /// </summary>
      public const string IsPulserPresent = "IsPulserPresent";
      public const string IsPulserPresentSupported = "IsPulserPresentSupported";
      public const string HVMeasurement = "HVMeasurement";
      public const string HVMeasurementSupported = "HVMeasurementSupported";
      public const string PulserEnergyCapacitorValues = "PulserEnergyCapacitorValues";
      public const string PulserEnergyCapacitorValuesSupported = "PulserEnergyCapacitorValuesSupported";
      public const string PulserMaxPRFs = "PulserMaxPRFs";
      public const string PulserMaxPRFsSupported = "PulserMaxPRFsSupported";
      /// <summary>
      /// PulserTriggerSource appears only in suffixed form; the attributes use the literal
      /// "PulserTriggerSource".
      /// </summary>
      public const string PulserTriggerSourceIndex = "PulserTriggerSourceIndex";
      public const string PulserTriggerSourceIndexMax = "PulserTriggerSourceIndexMax";
      public const string PulserTriggerSourceValueNames = "PulserTriggerSourceValueNames";
  }
    
}

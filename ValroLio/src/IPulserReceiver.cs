/*
 * Declares the contract for one attached pulser receiver. Each hardware setting is exposed as a
 * typed property, and through its PulserSetting attribute also as a setting name plus a
 * PulserPropertyRole. Properties that share a setting name form one family. Gain, for example, has
 * a DIRECT value, MIN, MAX, STEPSIZE, INDEX, INDEXMAX and INDEXVALUES members, plus the
 * ...SUPPORTED flags that say which of those forms apply. The name-and-role pair in each attribute
 * matches the parameters of GetPulserPropertyValue and SetPulserPropertyValue, so generic callers
 * can reach the same values by string. Status changes are raised through the
 * StatusChangeEventHandler event.
 */
using System;
using System.Collections.Generic;

namespace ValroLio
{
    /// <summary>
    /// Members are grouped by #region, and two regions are both named Trigger Support, so
    /// trigger-related settings sit in two places.
    /// </summary>
    public interface IPulserReceiver
    {
        #region Power State and (De)Initialization

        /// <summary>
        /// Read-only DIRECT setting named by the literal "State"; no ...Supported member
        /// accompanies it, so every implementation has to provide the getter.
        /// </summary>
        [PulserSetting("State", PulserPropertyRole.DIRECT)]
        PulserReceiverState State
        {
            get;
        }
        #endregion

        #region Identity
        /// <summary>
        /// Returns the IPulserReceiverIdentity that pairs an instrument identity with this
        /// receiver's index; the same object is also reachable as the DIRECT role of the "Id"
        /// setting.
        /// </summary>
        [PulserSetting("Id", PulserPropertyRole.DIRECT)]
        IPulserReceiverIdentity Id
        {
            get;
        }
        #endregion Identity

        #region LED Mode

        /// <summary>
        /// LEDBlinkMode is an index-only family with no DIRECT, MIN or MAX members, so the mode is
        /// set through LEDBlinkModeIndex and listed as strings in LEDBlinkModeValues. The setting
        /// name is a literal, because PRPropertyNames has only suffixed forms such as
        /// LEDBlinkModeIndex.
        /// </summary>
        [PulserSetting("LEDBlinkMode", PulserPropertyRole.INDEXSUPPORTED)]
        bool LEDBlinkModeIndexSupported
        {
            get;
        }

        [PulserSetting("LEDBlinkMode", PulserPropertyRole.INDEX)]
        int LEDBlinkModeIndex
        {
            get;
            set;
        }

        [PulserSetting("LEDBlinkMode", PulserPropertyRole.INDEXMAX)]
        int LEDBlinkModeIndexMax
        {
            get;
        }

        [PulserSetting("LEDBlinkMode", PulserPropertyRole.INDEXVALUES)]
        String[] LEDBlinkModeValues
        {
            get;
        }
        #endregion LED Mode

        /// <summary>
        /// Has a DIRECT role only and no ...Supported companion.
        /// </summary>
        [PulserSetting(PRPropertyNames.HasManualControls, PulserPropertyRole.DIRECT)]
        bool HasManualControls
        {
            get;
        }

        #region Gain
        /// <summary>
        /// Gain is the family that declares every numeric role: a direct value bounded by GainMin
        /// and GainMax with a GainStepSize, and in parallel an index into GainValues. GainSupported
        /// and GainIndexSupported report the two access forms separately. This is the same split
        /// that PulserSettingAccessType encodes as DIRECT_ONLY 0x1, INDEX_ONLY 0x2 or both 0x3.
        /// </summary>
        [PulserSetting(PRPropertyNames.Gain, PulserPropertyRole.DIRECTSUPPORTED)]
        bool GainSupported
        {
            get;
        }

        /// <summary>
        /// Gain and its MIN, MAX, STEPSIZE and INDEXVALUES members all carry UNIT_DB, so a direct
        /// value and an entry of GainValues are in the same unit.
        /// </summary>
        [PulserSetting(PRPropertyNames.Gain, PulserPropertyRole.DIRECT, Units=PROPERTY_UNITS.UNIT_DB)]
        double Gain
        {
            get;
            set;
        }

        [PulserSetting(PRPropertyNames.Gain, PulserPropertyRole.MIN, Units = PROPERTY_UNITS.UNIT_DB)]
        double GainMin
        {
            get;
        }

        [PulserSetting(PRPropertyNames.Gain, PulserPropertyRole.MAX, Units = PROPERTY_UNITS.UNIT_DB)]
        double GainMax
        {
            get;
        }

        [PulserSetting(PRPropertyNames.Gain, PulserPropertyRole.STEPSIZE, Units = PROPERTY_UNITS.UNIT_DB)]
        double GainStepSize
        {
            get;
        }

        /// <summary>
        /// The only STEPSIZESUPPORTED role in the interface, just as GainStepSize is the only
        /// STEPSIZE role; no other family declares a step size.
        /// </summary>
        [PulserSetting(PRPropertyNames.Gain, PulserPropertyRole.STEPSIZESUPPORTED)]
        bool GainStepSizeSupported
        {
            get;
        }
        [PulserSetting(PRPropertyNames.Gain,  PulserPropertyRole.INDEXSUPPORTED)]
        bool GainIndexSupported
        {
            get;
        }

        /// <summary>
        /// Settable index form of the same "Gain" setting name as the direct Gain property above.
        /// </summary>
        [PulserSetting(PRPropertyNames.Gain, PulserPropertyRole.INDEX)]
        int GainIndex
        {
            get;
            set;
        }

        [PulserSetting(PRPropertyNames.Gain, PulserPropertyRole.INDEXMAX)]
        int GainIndexMax
        {
            get;
        }

        [PulserSetting(PRPropertyNames.Gain, PulserPropertyRole.INDEXVALUES,Units =PROPERTY_UNITS.UNIT_DB)]
        double[] GainValues
        {
            get;
        }

        #endregion Gain

        #region Receiver Mode

        /// <summary>
        /// Each mode-support flag uses SPECIFICVALUESUPPORTED with IndexValue set to the enum's
        /// integer: ECHO is 0, THRU is 1 and BOTH is 2. So the flag for value 1 of the ReceiverMode
        /// setting is ReceiverModeThruSupported.
        /// </summary>
        [PulserSetting(PRPropertyNames.ReceiverMode,PulserPropertyRole.SPECIFICVALUESUPPORTED,IndexValue=(int)RECEIVER_MODE.ECHO)]
        bool ReceiverModeEchoSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.ReceiverMode,PulserPropertyRole.SPECIFICVALUESUPPORTED,IndexValue=(int)RECEIVER_MODE.THRU)]
        bool ReceiverModeThruSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.ReceiverMode,PulserPropertyRole.SPECIFICVALUESUPPORTED,IndexValue=(int)RECEIVER_MODE.BOTH)]
        bool ReceiverModeBothSupported
        {
            get;
        }

        /// <summary>
        /// Typed as RECEIVER_MODE, whose LAST_VAL (3) has no matching ...Supported flag in this
        /// interface.
        /// </summary>
        [PulserSetting(PRPropertyNames.ReceiverMode, PulserPropertyRole.DIRECT)]
        RECEIVER_MODE ReceiverMode
        {
            get;
            set;
        }
        #endregion Receiver Mode

        #region Filters

        /// <summary>
        /// The low-pass and high-pass filters are index-only families whose INDEXVALUES arrays are
        /// in UNIT_MEGAHERTZ, like MaxFrequency. Pulse repetition frequency is in hertz, so a
        /// filter entry of 5 corresponds to 5,000,000 on the PRF scale.
        /// </summary>
        [PulserSetting("LowPassFilter",  PulserPropertyRole.INDEXSUPPORTED)]
        bool LowPassFilterIndexSupported
        {
            get;
        }

        [PulserSetting("LowPassFilter", PulserPropertyRole.INDEX)]
        int LowPassFilterIndex
        {
            get;
            set;
        }

        [PulserSetting("LowPassFilter", PulserPropertyRole.INDEXMAX)]
        int LowPassFilterIndexMax
        {
            get;
        }

        [PulserSetting("LowPassFilter", PulserPropertyRole.INDEXVALUES,Units=PROPERTY_UNITS.UNIT_MEGAHERTZ)]
        double[] LowPassFilterValues
        {
            get;
        }

        [PulserSetting("HighPassFilter",  PulserPropertyRole.INDEXSUPPORTED)]
        bool HighPassFilterIndexSupported
        {
            get;
        }

        [PulserSetting("HighPassFilter", PulserPropertyRole.INDEX)]
        int HighPassFilterIndex
        {
            get;
            set;
        }

        [PulserSetting("HighPassFilter", PulserPropertyRole.INDEXMAX)]
        int HighPassFilterIndexMax
        {
            get;
        }

        [PulserSetting("HighPassFilter", PulserPropertyRole.INDEXVALUES,Units=PROPERTY_UNITS.UNIT_MEGAHERTZ)]
        double[] HighPassFilterValues
        {
            get;
        }


        #endregion Filters

        #region Trigger Support
        /// <summary>
        /// Direct-only setting, with TriggerEdgePolaritySupported as its support flag and no index
        /// family.
        /// </summary>
        [PulserSetting(PRPropertyNames.TriggerEdgePolarity,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool TriggerEdgePolaritySupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.TriggerEdgePolarity, PulserPropertyRole.DIRECT)]
        TRIGGER_POLARITY TriggerEdgePolarity
        {
            get;
            set;
        }

        /// <summary>
        /// PulseRepetitionFrequency declares both forms: a direct hertz value bounded by
        /// PulseRepetitionFrequencyMin and PulseRepetitionFrequencyMax, and an index into
        /// PulseRepetitionFrequencyValues. Unlike Gain, it has no STEPSIZE member.
        /// </summary>
        [PulserSetting(PRPropertyNames.PulseRepetitionFrequency,PulserPropertyRole.DIRECTSUPPORTED)]
        bool PulseRepetitionFrequencySupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.PulseRepetitionFrequency, PulserPropertyRole.DIRECT,Units=PROPERTY_UNITS.UNIT_HERTZ)]
        double PulseRepetitionFrequency
        {
            get;
            set;
        }

        /// <summary>
        /// MAX is declared before MIN here, the reverse of the Gain family; the role in the
        /// attribute, not the declaration order, tells them apart.
        /// </summary>
        [PulserSetting(PRPropertyNames.PulseRepetitionFrequency, PulserPropertyRole.MAX, Units = PROPERTY_UNITS.UNIT_HERTZ)]
        double PulseRepetitionFrequencyMax
        {
            get;
        }

        [PulserSetting(PRPropertyNames.PulseRepetitionFrequency, PulserPropertyRole.MIN, Units = PROPERTY_UNITS.UNIT_HERTZ)]
        double PulseRepetitionFrequencyMin
        {
            get;
        }

        [PulserSetting(PRPropertyNames.PulseRepetitionFrequency,  PulserPropertyRole.INDEXSUPPORTED)]
        bool PulseRepetitionFrequencyIndexSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.PulseRepetitionFrequency, PulserPropertyRole.INDEX)]
        int PulseRepetitionFrequencyIndex
        {
            get;
            set;
        }

        [PulserSetting(PRPropertyNames.PulseRepetitionFrequency, PulserPropertyRole.INDEXMAX)]
        int PulseRepetitionFrequencyIndexMax
        {
            get;
        }

        [PulserSetting(PRPropertyNames.PulseRepetitionFrequency, PulserPropertyRole.INDEXVALUES,Units=PROPERTY_UNITS.UNIT_HERTZ)]
        double[] PulseRepetitionFrequencyValues
        {
            get;
        }

        /// <summary>
        /// The only member with the NUMERATOR role; it is a get-only int on the
        /// PulseRepetitionFrequency setting and carries no Units argument.
        /// </summary>
        [PulserSetting(PRPropertyNames.PulseRepetitionFrequency, PulserPropertyRole.NUMERATOR)]
        int PulseRepetitionFrequencyNumerator
        {
            get;
        }
        #endregion Trigger Support

        #region High Voltage
        /// <summary>
        /// HVSupply follows the PRF pattern in volts: a direct value with MIN and MAX, plus an
        /// index family. HVSupplyEnable, further down, is a separate boolean setting with its own
        /// support flag. HVMeasurement is a get-only value distinct from this settable one.
        /// </summary>
        [PulserSetting(PRPropertyNames.HVSupply, PulserPropertyRole.DIRECTSUPPORTED)]
        bool HVSupplySupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.HVSupply, PulserPropertyRole.DIRECT, Units = PROPERTY_UNITS.UNIT_VOLTS)]
        double HVSupply
        {
            get;
            set;
        }

        [PulserSetting(PRPropertyNames.HVSupply, PulserPropertyRole.MAX, Units = PROPERTY_UNITS.UNIT_VOLTS)]
        double HVSupplyMax
        {
            get;
        }

        [PulserSetting(PRPropertyNames.HVSupply, PulserPropertyRole.MIN, Units = PROPERTY_UNITS.UNIT_VOLTS)]
        double HVSupplyMin
        {
            get;
        }

        [PulserSetting(PRPropertyNames.HVSupply,  PulserPropertyRole.INDEXSUPPORTED)]
        bool HVSupplyIndexSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.HVSupply, PulserPropertyRole.INDEX)]
        int HVSupplyIndex
        {
            get;
            set;
        }

        [PulserSetting(PRPropertyNames.HVSupply, PulserPropertyRole.INDEXMAX)]
        int HVSupplyIndexMax
        {
            get;
        }

        [PulserSetting(PRPropertyNames.HVSupply, PulserPropertyRole.INDEXVALUES,Units=PROPERTY_UNITS.UNIT_VOLTS)]
        double[] HVSupplyValues
        {
            get;
        }
        #endregion High Voltage

        #region Damping Control
        /// <summary>
        /// Damping is index-only; DampingValues lists its entries in ohms.
        /// </summary>
        [PulserSetting("Damping",  PulserPropertyRole.INDEXSUPPORTED)]
        bool DampingIndexSupported
        {
            get;
        }

        [PulserSetting("Damping", PulserPropertyRole.INDEX)]
        int DampingIndex
        {
            get;
            set;
        }

        [PulserSetting("Damping", PulserPropertyRole.INDEXMAX)]
        int DampingIndexMax
        {
            get;
        }

        [PulserSetting("Damping", PulserPropertyRole.INDEXVALUES,Units=PROPERTY_UNITS.UNIT_OHMS)]
        double[] DampingValues
        {
            get;
        }

        #endregion Damping Control

        #region Energy Support

        /// <summary>
        /// PulseEnergy is index-only, and its INDEXVALUES are strings with no unit, so its entries
        /// are names rather than numbers. PulserTriggerSource, grouped in the same region, uses the
        /// same string-named index form.
        /// </summary>
        [PulserSetting("PulseEnergy",  PulserPropertyRole.INDEXSUPPORTED)]
        bool PulseEnergyIndexSupported
        {
            get;
        }

        [PulserSetting("PulseEnergy", PulserPropertyRole.INDEX)]
        int PulseEnergyIndex
        {
            get;
            set;
        }

        [PulserSetting("PulseEnergy", PulserPropertyRole.INDEXMAX)]
        int PulseEnergyIndexMax
        {
            get;
        }

        [PulserSetting("PulseEnergy", PulserPropertyRole.INDEXVALUES)]
        String[] PulseEnergyValueNames
        {
            get;
        }

        [PulserSetting("PulserTriggerSource", PulserPropertyRole.INDEX)]
        int PulserTriggerSourceIndex
        {
            get;
            set;
        }

        [PulserSetting("PulserTriggerSource", PulserPropertyRole.INDEXMAX)]
        int PulserTriggerSourceIndexMax
        {
            get;
        }

        [PulserSetting("PulserTriggerSource", PulserPropertyRole.INDEXVALUES)]
        String[] PulserTriggerSourceValueNames
        {
            get;
        }

        #endregion Energy Support

        #region Trigger Support

        /// <summary>
        /// TriggerEnable is the only settable member marked IsVolatile. The other volatile members,
        /// EnergyPerPulse, PulserIsPulsing, PulserPowerLimitStatus and PulserTriggerCount, are all
        /// get-only.
        /// </summary>
        [PulserSetting(PRPropertyNames.TriggerEnable, PulserPropertyRole.DIRECT,IsVolatile=true)]
        bool TriggerEnable
        {
            get;
            set;
        }

        /// <summary>
        /// These support flags give IndexValue as raw integers 0, 1 and 2, rather than casting
        /// TRIGGER_SOURCE members as the receiver-mode flags do. Renumbering that enum would
        /// therefore not change these attribute values.
        /// </summary>
        [PulserSetting(PRPropertyNames.TriggerSource,  PulserPropertyRole.SPECIFICVALUESUPPORTED,IndexValue=0)]
        bool TriggerSourceExternalSupported
        { 
            get;
        }

        [PulserSetting(PRPropertyNames.TriggerSource,  PulserPropertyRole.SPECIFICVALUESUPPORTED,IndexValue=1)]
        bool TriggerSourceInternalSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.TriggerSource,  PulserPropertyRole.SPECIFICVALUESUPPORTED,IndexValue=2)]
        bool TriggerSourceSlaveSupported
        {
            get;
        }

        /// <summary>
        /// No support flag covers the TriggerSource setting as a whole; support is reported per
        /// value by the three flags above.
        /// </summary>
        [PulserSetting(PRPropertyNames.TriggerSource, PulserPropertyRole.DIRECT)]
        TRIGGER_SOURCE TriggerSource
        {
            get;
            set;
        }

        #endregion Trigger Support


        #region Identification

        /// <summary>
        /// The identification settings come as pairs of a DIRECTSUPPORTED flag and a DIRECT value.
        /// Serial numbers, model names and hardware revisions are settable, while
        /// ReceiverFirmwareVer and PulserFirmwareVer are get-only.
        /// </summary>
        [PulserSetting(PRPropertyNames.UnitSerialNum,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool UnitSerialNumSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.UnitModelName,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool UnitModelNameSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.ReceiverOEMData,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool ReceiverOEMDataSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.PulserOEMData,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool PulserOEMDataSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.UnitSerialNum,PulserPropertyRole.DIRECT)]
        String UnitSerialNum
        {
            get;
            set;
        }

        [PulserSetting(PRPropertyNames.UnitModelName,PulserPropertyRole.DIRECT)]
        String UnitModelName
        {
            get;
            set;
        }

        /// <summary>
        /// OEM data is a byte array with both getter and setter; the interface fixes no length for
        /// it.
        /// </summary>
        [PulserSetting(PRPropertyNames.ReceiverOEMData,PulserPropertyRole.DIRECT)]
        Byte[] ReceiverOEMData
        {
            get;
            set;
        }

        [PulserSetting(PRPropertyNames.PulserOEMData,PulserPropertyRole.DIRECT)]
        Byte[] PulserOEMData
        {
            get;
            set;
        }

        [PulserSetting(PRPropertyNames.ReceiverModelName,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool ReceiverModelNameSupported
        {
            get;
        }

        /// <summary>
        /// IsPulserPresent and HVMeasurement, together with their support flags, are the four
        /// attributes that set IsFactoryProperty=false explicitly.
        /// </summary>
        [PulserSetting(PRPropertyNames.IsPulserPresent,  PulserPropertyRole.DIRECTSUPPORTED,IsFactoryProperty=false)]
        bool IsPulserPresentSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.IsPulserPresent, PulserPropertyRole.DIRECT,IsFactoryProperty=false)]
        bool IsPulserPresent
        {
            get;
        }

        [PulserSetting(PRPropertyNames.PulserMaxPRFs,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool PulserMaxPRFsSupported
        {
            get;
        }

        /// <summary>
        /// Returns an array of hertz values under the DIRECT role, not a single maximum and not an
        /// INDEXVALUES table.
        /// </summary>
        [PulserSetting(PRPropertyNames.PulserMaxPRFs, PulserPropertyRole.DIRECT,Units=PROPERTY_UNITS.UNIT_HERTZ)]
        double[] PulserMaxPRFs
        {
            get;
        }

        [PulserSetting(PRPropertyNames.PulserEnergyCapacitorValues,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool PulserEnergyCapacitorValuesSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.PulserEnergyCapacitorValues, PulserPropertyRole.DIRECT)]
        double[] PulserEnergyCapacitorValues
        {
            get;
        }

        [PulserSetting(PRPropertyNames.HVMeasurement,  PulserPropertyRole.DIRECTSUPPORTED,IsFactoryProperty=false)]
        bool HVMeasurementSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.HVMeasurement, PulserPropertyRole.DIRECT,IsFactoryProperty=false)]
        double HVMeasurement
        {
            get;
        }

        /// <summary>
        /// Supply voltages are returned as strings, and the attribute gives no Units for them.
        /// </summary>
        [PulserSetting(PRPropertyNames.ReceiverSupplyVoltages, PulserPropertyRole.DIRECT)]
        String[] ReceiverSupplyVoltages
        {
            get;
        }

        [PulserSetting(PRPropertyNames.ReceiverSupplyVoltages,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool ReceiverSupplyVoltagesSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.ReceiverModelName,PulserPropertyRole.DIRECT)]
        String ReceiverModelName
        {
            get;
           set;
        }

        [PulserSetting("PulserModelName",  PulserPropertyRole.DIRECTSUPPORTED)]
        bool PulserModelNameSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.ReceiverSerialNum,PulserPropertyRole.DIRECT)]
        String ReceiverSerialNum
        {
            get;
            set;
        }

        [PulserSetting(PRPropertyNames.ReceiverSerialNum,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool ReceiverSerialNumSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.PulserSerialNum,PulserPropertyRole.DIRECT)]
        String PulserSerialNum
        {
            get;
            set;
        }

        [PulserSetting(PRPropertyNames.PulserSerialNum,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool PulserSerialNumSupported
        {
            get;
        }

        [PulserSetting("PulserModelName", PulserPropertyRole.DIRECT)]
        String PulserModelName
        {
            get;
            set;
        }

        [PulserSetting(PRPropertyNames.ReceiverHWRev,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool ReceiverHWRevSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.ReceiverHWRev,PulserPropertyRole.DIRECT)]
        String ReceiverHWRev
        {
            get;
            set;
        }

        [PulserSetting(PRPropertyNames.PulserHWRev,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool PulserHWRevSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.PulserHWRev, PulserPropertyRole.DIRECT)]
        String PulserHWRev
        {
            get;
            set;
        }

        [PulserSetting(PRPropertyNames.ReceiverFirmwareVer,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool ReceiverFirmwareVerSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.ReceiverFirmwareVer, PulserPropertyRole.DIRECT)]
        String ReceiverFirmwareVer
        {
            get;
        }

        [PulserSetting(PRPropertyNames.PulserFirmwareVer,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool PulserFirmwareVerSupported
        {
            get;
        }

        [PulserSetting(PRPropertyNames.PulserFirmwareVer, PulserPropertyRole.DIRECT)]
        String PulserFirmwareVer
        {
            get;
        }

        /// <summary>
        /// In megahertz, the same unit as the filter tables, and without a ...Supported companion.
        /// </summary>
        [PulserSetting(PRPropertyNames.MaxFrequency, PulserPropertyRole.DIRECT,Units=PROPERTY_UNITS.UNIT_MEGAHERTZ)]
        double MaxFrequency
        {
            get;
        }

        ///low or high z at trigger input
        [PulserSetting(PRPropertyNames.TriggerImpedance, PulserPropertyRole.DIRECT, Units = PROPERTY_UNITS.UNIT_OHMS)]
        TRIGGER_IMPEDANCE TriggerImpedance
        {
            get;
            set;
        }

        [PulserSetting(PRPropertyNames.TriggerImpedance,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool TriggerImpedanceSupported
        {
            get;
        }

        ///low or high z at output to pulser
        [PulserSetting(PRPropertyNames.PulserImpedance, PulserPropertyRole.DIRECT)]
        PULSER_IMPEDANCE PulserImpedance
        {
            get;
            set;
        }

        [PulserSetting(PRPropertyNames.PulserImpedance,  PulserPropertyRole.DIRECTSUPPORTED)]
        bool PulserImpedanceSupported
        {
            get;
        }

        /// <summary>
        /// Get-only and marked volatile; with UNIT_MICROJOULES, a reading of 1500 stands for 1.5
        /// millijoules.
        /// </summary>
        [PulserSetting(PRPropertyNames.EnergyPerPulse, PulserPropertyRole.DIRECT,IsVolatile=true,Units=PROPERTY_UNITS.UNIT_MICROJOULES)]
        double EnergyPerPulse
        {
            get;
        }

        [PulserSetting(PRPropertyNames.Info,PulserPropertyRole.DIRECT)]
        String[] Info
        {
            get;
        }

        /// <summary>
        /// IS_PULSING and POWER_LIMIT each have an UNKNOWN member with value 2, so these readings
        /// can be neither active nor inactive, and neither within nor over the limit.
        /// </summary>
        [PulserSetting(PRPropertyNames.PulserIsPulsing,PulserPropertyRole.DIRECT,IsVolatile=true)]
        IS_PULSING PulserIsPulsing
        {
            get;
        }

        [PulserSetting(PRPropertyNames.PulserPowerLimitStatus,PulserPropertyRole.DIRECT,IsVolatile=true)]
        POWER_LIMIT PulserPowerLimitStatus
        {
            get;
        }

        /// <summary>
        /// An int counter, so it cannot hold values beyond int.MaxValue (2,147,483,647). Its
        /// support flag is declared after it rather than before.
        /// </summary>
        [PulserSetting(PRPropertyNames.PulserTriggerCount,PulserPropertyRole.DIRECT,IsVolatile=true)]
        int PulserTriggerCount
        {
            get;
        }

         [PulserSetting(PRPropertyNames.PulserTriggerCount,PulserPropertyRole.DIRECTSUPPORTED)]
        bool PulserTriggerCountSupported
        {
            get;
        }

         /// <summary>
         /// Boolean DIRECT setting, kept separate from the HVSupply level and its index family.
         /// </summary>
         [PulserSetting(PRPropertyNames.HVSupplyEnable,PulserPropertyRole.DIRECT)]
         bool HVSupplyEnable
         {
           get;
           set;
         }
         
         [PulserSetting(PRPropertyNames.HVSupplyEnable,PulserPropertyRole.DIRECTSUPPORTED)]
         bool HVSupplyEnableSupported
         {
           get;
         }


        #endregion Identification



        #region Public Methods
        /// <summary>
        /// Looks up one setting by name. PulserSettingInfo is also the element type that
        /// PulserSettings enumerates.
        /// </summary>
        PulserSettingInfo GetPulserSettingInfo(String settingName);

        /// <summary>
        /// Generic read keyed by the same setting name and role pair used in the attributes above;
        /// for example, ("Gain", PulserPropertyRole.MAX) names the member GainMax. The result is an
        /// Object, so callers cast it to the member's declared type, such as double for GainMax or
        /// double[] for GainValues.
        /// </summary>
        Object GetPulserPropertyValue(String settingName, PulserPropertyRole role);

        int GetPulserPropertyAttributes(String settingName);

        /// <summary>
        /// Returns the same PROPERTY_UNITS enum that the attributes' Units arguments use; for the
        /// filter settings, those arguments give UNIT_MEGAHERTZ.
        /// </summary>
        PROPERTY_UNITS GetPulserPropertyUnits(String settingName);

        /// <summary>
        /// useShort defaults to false, so a call that passes only the setting name requests the
        /// long form of the unit text.
        /// </summary>
        String GetPulserPropertyUnitsAsString(String settingName, bool useShort = false);

        /// <summary>
        /// The single-string overloads take strProp rather than a setting name and role.
        /// PRPropertyNames holds suffixed strings such as "GainMin" alongside plain setting names
        /// such as "Gain".
        /// </summary>
        Object GetPulserPropertyValue(String strProp);

        void SetPulserPropertyValue(String strProp, Object value);

        /// <summary>
        /// Generic write with the same name-and-role key as the read. Because value is an Object, a
        /// value of the wrong runtime type is not caught at compile time.
        /// </summary>
        void SetPulserPropertyValue(String settingName, PulserPropertyRole role, Object value);

        bool IsPulserSettingSupported(String settingName);

        String[] GetCustomSettings();

        bool Refresh();

        void ForceDetach();

        /// <summary>
        /// The only settable member without a PulserSetting attribute, though PRPropertyNames
        /// defines a string with the same name.
        /// </summary>
        PropertyChangeEventCriteria StatusChangePropertyCriteria
        {
            get;
            set;
        }

        IEnumerable<PulserSettingInfo> PulserSettings
        {
            get;
        }

        #endregion Public Methods

        #region Events
        /// <summary>
        /// Subscribers attach with += and receive an EventArgsStatusChange.
        /// </summary>
        event EventHandler<EventArgsStatusChange> StatusChangeEventHandler;
        #endregion Events
    }
}

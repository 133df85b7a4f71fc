/*
 * Maps property names, given as strings, onto the typed members of DPR650_JSRHidPulserReceiver,
 * and raises the class's status-change event. GetPulserPropertyValue and SetPulserPropertyValue
 * are two large switches on the exact, case-sensitive name. Most names read or write one member, a
 * few return fixed constants, and read-only names are refused on write through
 * throwCannotSetException. A second SetPulserPropertyValue overload takes a name prefix and a
 * role, and passes the value to the PulserSettingInfo stored for that prefix in
 * PulserPropertyInfoDictionary. sendStatusChange, sendOperationalFault and ForceDetach each raise
 * StatusChangeEventHandler with a different EventArgsStatusChange constructor.
 */
using System;
using System.Collections.Generic;
using ValroLio;
using System.Reflection;
namespace ObdeFen
{
    /// <summary>
    /// Reads and writes Properties on the device by name. The string
    /// names of the properties must match those in the interface so 
    /// they may be case sensitive.
    /// </summary>
    public partial class DPR650_JSRHidPulserReceiver : PulserReceiverBase 
    {
        /// <summary>
        /// Returns the current value of one property, boxed as object, by matching strProp against
        /// the case labels. The compiler rejects two case labels with the same value, so every
        /// CustomSettingName_ constant used here must differ from every other constant and from
        /// every literal name. Adding a constant that collides with an existing label is therefore
        /// caught at build time, not at run time.
        /// </summary>
        public override object GetPulserPropertyValue(string strProp)
        {
            // Every case assigns o, so null comes back only when the member that was read is
            // itself null. A name with no case never returns; it throws in the default branch
            // instead.
            object o = null;
            switch (strProp)
            {
                // This is a constant. It returns a boxed int 0 and never reads a property or
                // touches the device.
                case CustomSettingName_CustomGetRelay:
                    o = (int)0;
                    break;
                // The two HV DAC calibration values are read from fields of m_eepromValues, which
                // this object holds, rather than from a property.
                case CustomSettingName_HVDac100v:
                    o = m_eepromValues.eep_hv_dac_100v;
                    break;
                case CustomSettingName_HVDac475v:
                    o = m_eepromValues.eep_hv_dac_475v;
                    break;
                case CustomSettingName_RcvrHVDac:
                    o = RcvrHVDac;
                    break;
                case CustomSettingName_RcvrHVAdc:
                    o = RcvrHVAdc;
                    break;
                case CustomSettingName_RcvrHVAntiDroopEnable:
                    o = HVAntiDroopEnable;
                    break;
                case CustomSettingName_RcvrHVSupplyTemp:
                    o = HVSupplyTemp;
                    break;

                case CustomSettingName_RcvrHVCutoff:
                    o = HV_Supply_Cutoff;
                    break;
                
                case CustomSettingName_RcvrHVCutoffDelay:
                    o = HV_Supply_Cutoff_Delay;
                    break;

                case CustomSettingName_RcvrDieTemp:
                    o = DieTemp;
                    break;

                case CustomSettingName_DiagnosticVoltages:
                    o = DiagnosticVoltages;
                    break;

                case CustomSettingName_RPDieTemp:
                    o = DieTempRP;
                    break;

                // Two names differ only in their prefix: CustomSettingName_RPSetAtten, further
                // down, reads PulserAtten. The receiver-side values in this group come from Rcvr_
                // members.
                case CustomSettingName_Rcvr_FINEGAINVDACS:
                    o = Rcvr_FINEGAINVDACS;
                    break;

                case CustomSettingName_Rcvr_N_PC_Captures:
                    o = Rcvr_N_PC_Captures;
                    break;

                case CustomSettingName_RPSetAtten:
                    o = PulserAtten;
                    break;

                case CustomSettingName_RPxferStats:
                    o = RPXferStats;
                    break;

                case CustomSettingName_xferStats:
                    o = XferStats;
                    break;

                case CustomSettingName_CalModeEnable:
                    o = CalModeEnable;
                    break;

                case CustomSettingName_PulserDiagMode:
                    o = PulserDiagMode;
                    break;

                case CustomSettingName_LEDConfiguration:
                    o = LEDConfiguration;
                    break;
                // CustomSettingName_AttenValues, further down, returns this same AttenValues
                // member. A write to either name goes to ReceiverAttens instead, so a write
                // followed by a read does not use the same member.
                case CustomSettingName_RcvrAttenValues:
                    o = AttenValues;
                    break;

                case CustomSettingName_FineAttenuation:
                    o = FineAttenuation;
                    break;

                // This returns the backing field m_bAutoClearStats directly. The write path sets
                // the same field, so the value round-trips without any property logic.
                case CustomSettingName_AutoClearStats:
                    o = m_bAutoClearStats;
                    break;

                case CustomSettingName_PulserLEDOverride:
                    o = PulserLEDOverride;
                    break;

                case CustomSettingName_FineAttenMidpointCorrection:
                    o = FineAttenMidpointCorrection;
                    break;

                case CustomSettingName_FineAttenuationMaxDB:
                    o = FineAttenuationMaxDB;
                    break;
                // From here on, the labels are literal strings rather than CustomSettingName_
                // constants. A literal with a typo would not be caught by the compiler and would
                // simply fall to the default branch.
                case "LEDBlinkModeIndex":
                    o = LEDBlinkModeIndex;
                    break;
                case "LEDBlinkModeIndexMax":
                    o = LEDBlinkModeIndexMax;
                    break;
                case "LEDBlinkModeValues":
                    o = LEDBlinkModeValues;
                    break;
                case "HasManualControls":
                    o = HasManualControls;
                    break;
                case "Gain":
                    o = Gain;
                    break;
                case "GainMin":
                    o = GainMin;
                    break;
                case "GainMax":
                    o = GainMax;
                    break;
                case "ReceiverMode":
                    o = ReceiverMode;
                    break;
                case "LowPassFilterIndex":
                    o = LowPassFilterIndex;
                    break;
                case "LowPassFilterIndexMax":
                    o = LowPassFilterIndexMax;
                    break;
                case "HighPassFilterIndex":
                    o = HighPassFilterIndex;
                    break;
                case "HighPassFilterIndexMax":
                    o = HighPassFilterIndexMax;
                    break;
                case "LowPassFilterValues":
                    o = LowPassFilterValues;
                    break;
                case "HighPassFilterValues":
                    o = HighPassFilterValues;
                    break;
                case "TriggerEdgePolarity":
                    o = TriggerEdgePolarity;
                    break;
                case "PulseRepetitionFrequency":
                    o = PulseRepetitionFrequency;
                    break;
                case "PulseRepetitionFrequencyMax":
                    o = PulseRepetitionFrequencyMax;
                    break;
                case "PulseRepetitionFrequencyMin":
                    o = PulseRepetitionFrequencyMin;
                    break;
                case "PulseRepetitionFrequencyIndexSupported":
                    o = PulseRepetitionFrequencyIndexSupported;
                    break;
                case "PulseRepetitionFrequencyIndex":
                    o = PulseRepetitionFrequencyIndex;
                    break;
                case "PulseRepetitionFrequencyIndexMax":
                    o = PulseRepetitionFrequencyIndexMax;
                    break;
                case "PulseRepetitionFrequencyValues":
                    o = PulseRepetitionFrequencyValues;
                    break;
                case "PulseRepetitionFrequencyNumerator":
                    o = PulseRepetitionFrequencyNumerator;
                    break;
                case "HVSupply":
                    o = HVSupply;
                    break;
                case "HVSupplyMax":
                    o = HVSupplyMax;
                    break;
                case "HVSupplyMin":
                    o = HVSupplyMin;
                    break;
                case "HVSupplyIndexSupported":
                    o = HVSupplyIndexSupported;
                    break;
                case "HVSupplyIndex":
                    o = HVSupplyIndex;
                    break;
                case "HVSupplyIndexMax":
                    o = HVSupplyIndexMax;
                    break;
                case "HVSupplyValues":
                    o = HVSupplyValues;
                    break;
                case "DampingIndex":
                    o = DampingIndex;
                    break;
                case "DampingIndexMax":
                    o = DampingIndexMax;
                    break;
                case "DampingValues":
                    o = DampingValues;
                    break;
                case "PulseEnergyIndex":
                    o = PulseEnergyIndex;
                    break;
                case "PulseEnergyIndexMax":
                    o = PulseEnergyIndexMax;
                    break;
                case "PulseEnergyValueNames":
                    o = PulseEnergyValueNames;
                    break;
                case "TriggerEnable":
                    o = TriggerEnable;
                    break;
                case "TriggerSourceExternalSupported":
                    o = TriggerSourceExternalSupported;
                    break;
                case "TriggerSourceInternalSupported":
                    o = TriggerSourceInternalSupported;
                    break;
                case "TriggerSourceSlaveSupported":
                    o = TriggerSourceSlaveSupported;
                    break;
                case "TriggerSource":
                    o = TriggerSource;
                    break;
                case "MaxFrequency":
                    o = MaxFrequency;
                    break;
                case "GainIndexSupported":
                    o = GainIndexSupported;
                    break;
                case "GainIndex":
                    o = GainIndex;
                    break;
                case "GainIndexMax":
                    o = GainIndexMax;
                    break;
                case "GainValues":
                    o = GainValues;
                    break;
                case "ReceiverModeEchoSupported":
                    o = ReceiverModeEchoSupported;
                    break;
                case "ReceiverModeThruSupported":
                    o = ReceiverModeThruSupported;
                    break;
                case "ReceiverModeBothSupported":
                    o = ReceiverModeBothSupported;
                    break;
                case "TriggerEdgePolaritySupported":
                    o = TriggerEdgePolaritySupported;
                    break;
                case "HVSupplySupported":
                    o = HVSupplySupported;
                    break;
                case "DampingIndexSupported":
                    o = DampingIndexSupported;
                    break;
                case "LEDBlinkModeIndexSupported":
                    o = LEDBlinkModeIndexSupported;
                    break;
                case "PulseEnergyIndexSupported":
                    o = PulseEnergyIndexSupported;
                    break;
                case "GainStepSize":
                    o = GainStepSize;
                    break;
                // This is a constant true. GainStepSize above is still read from its property.
                case "GainStepSizeSupported":
                    o = true;
                    break;
                case "EnergyPerPulse":
                    o = EnergyPerPulse;
                    break;
                case "TriggerImpedance":
                    // When the trigger impedance is not supported, the fixed value
                    // LOW_Z is reported and the TriggerImpedance property is never
                    // read. Callers therefore always get an enum value back, never null.
                    if (TriggerImpedanceSupported)
                        o = TriggerImpedance;
                    else
                        o = TRIGGER_IMPEDANCE.LOW_Z;
                    break;
                case "TriggerImpedanceSupported":
                    o = TriggerImpedanceSupported;
                    break;
                case "PulserImpedanceSupported":
                    o = PulserImpedanceSupported;
                    break;
                case "PulserImpedance":
                    // Same pattern as the trigger impedance: when the pulser impedance is
                    // unsupported, LOW_Z is returned and the PulserImpedance property
                    // is never read.
                    if (PulserImpedanceSupported)
                        o = PulserImpedance;
                    else
                        o = PULSER_IMPEDANCE.LOW_Z;
                    break;
                case "Info":
                    o = Info;
                    break;
                case "PulserIsPulsing":
                    o = PulserIsPulsing;
                    break;
                case "PulserPowerLimitStatus":
                    o = PulserPowerLimitStatus;
                    break;
                case "PulserTriggerCount":
                    o = PulserTriggerCount;
                    break;
                case "PulserTriggerCountSupported":
                    o =PulserTriggerCountSupported;
                    break;
                case "HVSupplyEnableSupported":
                    o = HVSupplyEnableSupported;
                    break;
                case "HVSupplyEnable":
                    o = HVSupplyEnable;
                    break;
                // IsPulserPresent is read from the property. The matching
                // "IsPulserPresentSupported" name below is a constant true, not a query.
                case CustomSettingName_IsPulserPresent:
                    o = IsPulserPresent;
                    break;
                case "IsPulserPresentSupported":
                    o = true;
                    break;
                // The key "PulserModel" returns PulserModelName. The next case reports
                // "PulserModelNameSupported" as false even though this read still returns a value.
                case "PulserModel":
                    o = PulserModelName;
                    break;
                case "PulserModelNameSupported":
                    o = false;
                    break;
                // UnitModelName and UnitSerialNum are read from their properties, but their
                // Supported flags below are hard-coded true rather than derived from anything.
                case "UnitModelName":
                    o = UnitModelName;
                    break;
                case "UnitSerialNum":
                    o = UnitSerialNum;
                    break;
                case "UnitModelNameSupported":
                    o = true;
                    break;
                case "UnitSerialNumSupported":
                    o = true;
                    break;
                // The receiver and pulser identity values are read from properties. Every one of
                // their Supported flags in the cases after them is a constant true.
                case "ReceiverModelName":
                    o = ReceiverModelName;
                    break;
                case "ReceiverHWRev":
                    o = ReceiverHWRev;
                    break;
                case "PulserHWRev":
                    o = PulserHWRev;
                    break;
                case "ReceiverSerialNum":
                    o = ReceiverSerialNum;
                    break;
                case "PulserSerialNum":
                    o = PulserSerialNum;
                    break;
                case "ReceiverFirmwareVer":
                    o = ReceiverFirmwareVer;
                    break;
                case "PulserFirmwareVer":
                    o = PulserFirmwareVer;
                    break;
                case "ReceiverModelNameSupported":
                    o = true;
                    break;
                case "ReceiverHWRevSupported":
                    o = true;
                    break;
                case "PulserHWRevSupported":
                    o = true;
                    break;
                case "ReceiverSerialNumSupported":
                    o = true;
                    break;
                case "PulserSerialNumSupported":
                    o = true;
                    break;
                case "ReceiverFirmwareVerSupported":
                    o = true;
                    break;
                case "PulserFirmwareVerSupported":
                    o = true;
                    break;
                case "ReceiverOEMData":
                    o = ReceiverOEMData;
                    break;
                case "PulserOEMData":
                    o = PulserOEMData;
                    break;
                case "ReceiverOEMDataSupported":
                    o = true;
                    break;
                // Unlike the identity flags above, ReceiverSupplyVoltagesSupported and
                // HVMeasurementSupported are read from properties, so they can report false.
                case "ReceiverSupplyVoltages":
                    o = ReceiverSupplyVoltages;
                    break;
                case "ReceiverSupplyVoltagesSupported":
                    o = ReceiverSupplyVoltagesSupported;
                    break;
                case "HVMeasurement":
                    o = HVMeasurement;
                    break;
                case "HVMeasurementSupported":
                    o = HVMeasurementSupported;
                    break;
                case CustomSettingName_PulserEnergyCapacitorValues:
                    o = PulserEnergyCapacitorValues;
                    break;
                case "PulserEnergyCapacitorValuesSupported":
                    o = PulserEnergyCapacitorValuesSupported;
                    break;
                case "PulserMaxPRFs":
                    o = PulserMaxPRFs;
                    break;
                case "PulserMaxPRFsSupported":
                    o = PulserMaxPRFsSupported;
                    break;
                case "PulserTriggerSourceIndex":
                    o = PulserTriggerSourceIndex;
                    break;
                case "PulserTriggerSourceIndexMax":
                    o = PulserTriggerSourceIndexMax;
                    break;
                case "PulserTriggerSourceValueNames":
                    o = PulserTriggerSourceValueNames;
                    break;


                // These return the receiver's and the remote pulser's JSON status members, keyed
                // by the custom setting names.
                case CustomSettingName_RcvrJsonStatus:
                    o = RcvrJsonStatus;
                    break;
                case CustomSettingName_RPJsonStatus:
                    o = RPJsonStatus;
                    break;
                // The Min and Max cases here and below only report limits. None of them has a case
                // in SetPulserPropertyValue, so writing to them reaches the setter's default
                // branch.
                case CustomSettingName_TriggerSenseLevel:
                    o = TriggerSenseLevel;
                    break;
                case CustomSettingName_TriggerSenseLevelMin:
                    o = TriggerSenseLevelMin;
                    break;
                case CustomSettingName_TriggerSenseLevelMax:
                    o = TriggerSenseLevelMax;
                    break;

                case CustomSettingName_BridgePulseWidth:
                    o = BridgePulseWidth;
                    break;

                case CustomSettingName_BridgePulseWidthMin:
                    o = BridgePulseWidthMin;
                    break;
                case CustomSettingName_BridgePulseWidthMax:
                    o = BridgePulseWidthMax;
                    break;
                case CustomSettingName_CalModeEnableMin:
                    o = CalModeEnableMin;
                    break;
                case CustomSettingName_CalModeEnableMax:
                    o = CalModeEnableMax;
                    break;
                case CustomSettingName_GainBoost:
                    o = GainBoost;
                    break;
                case CustomSettingName_GainBoostMin:
                    o = GainBoostMin;
                    break;
                case CustomSettingName_GainBoostMax:
                    o = GainBoostMax;
                    break;
                case CustomSettingName_PulserId:
                    o = PulserId;
                    break;
                case CustomSettingName_ReceiverId:
                    o = ReceiverId;
                    break;
                case CustomSettingName_RecvSwitchWidth:
                    o = RecvSwitchWidth;
                    break;
                case CustomSettingName_RecvSwitchWidthMin:
                    o = RecvSwitchWidthMin;
                    break;
                case CustomSettingName_RecvSwitchWidthMax:
                    o = RecvSwitchWidthMax;
                    break;
                case CustomSettingName_Temperature:
                    o = Temperature;
                    break;
                // Same source as CustomSettingName_RcvrAttenValues.
                case CustomSettingName_AttenValues:
                    o = AttenValues;
                    break;
                case CustomSettingName_MaxTrailingAtten:
                    o = MaxTrailingAtten;
                    break;
                case CustomSettingName_MaxTrailingAttenMin:
                    o = MaxTrailingAttenMin;
                    break;
                case CustomSettingName_MaxTrailingAttenMax:
                    o = MaxTrailingAttenMax;
                    break;
                // The RPGainCal names map onto the GainOffset members: RPGainCalMin to
                // GainOffsetMin, and RPGainCalMax to GainOffsetMax.
                case CustomSettingName_RPGainCalMin:
                    o = GainOffsetMin;
                    break;
                case CustomSettingName_RPGainCalMax:
                    o = GainOffsetMax;
                    break;
                case CustomSettingName_MinRcvrGain:
                    o = MinRcvrGain;
                    break;
                case CustomSettingName_MinPulserGain:
                    o = MinPulserGain;
                    break;
                case CustomSettingName_MaxRcvrGain:
                    o = MaxRcvrGain;
                    break;
                case CustomSettingName_MaxPulserGain:
                    o = MaxPulserGain;
                    break;
                case CustomSettingName_RPGainCal:
                    o = GainOffset;
                    break;
                case CustomSettingName_PulserTriggerOutputEnable:
                    o = PulserTriggerOutputEnable;
                    break;
                case CustomSettingName_BridgeCntlWidth:
                    o = BridgeCntlWidth;
                    break;
                case CustomSettingName_SwitchCntlWidth:
                    o = SwitchCntlWidth;
                    break;
                case CustomSettingName_BootloaderEnable:
                    o = BootloaderEnable;
                    break;
                case CustomSettingName_FactoryModeEnabled:
                    o = FactoryModeEnabled;
                    break;
                case CustomSettingName_FactoryCode:
                    o = FactoryCode;
                    break;
                case CustomSettingName_ProductSerialNumber:
                    o =ProductSerialNumber ;
                    break;
                // The ExtraSettings name reads ExtraJsonSettings. The setter refuses this name as
                // read-only.
                case CustomSettingName_ExtraSettings:
                    o = ExtraJsonSettings;
                    break;
                // A null strProp also arrives here, because a switch on a null string matches no
                // case label. string.Format renders the null as empty quotes in the message.
                default:
                    {
                        string strErr = string.Format("PulserReceiver_USB.GetPulserProperty('{0}') did not have an entry for this prop.", strProp);
                        throw new ValroLio.ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_CODE_NOTIMPL, strErr);
                    }
            }
            return o;
        }
        /// <summary>
        /// This method always throws. The break after each call to it is still needed, because C#
        /// forbids falling out of a switch section and the compiler does not know that the call
        /// never returns.
        /// </summary>
        private void throwCannotSetException(string strProp)
        {
            string str = "Cannot set property '" + strProp + "' because is a read-only property";
            throw new ValroLio.ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_CODE_NOTIMPL, str);
        }

        /// <summary>
        /// Writes one property by name. The value is cast to the member's type: for int, double and
        /// bool this is an unboxing cast, which needs a boxed value of exactly that type, or an
        /// InvalidCastException is thrown. Names with no case, including some that
        /// GetPulserPropertyValue can read, such as the HV DAC values or temperatures, reach the
        /// default branch. There they get the same ERR_CODE_NOTIMPL code as a read-only name, but a
        /// different message.
        /// </summary>
        public override void SetPulserPropertyValue(string strPropertyName, Object value)
        { 
            switch (strPropertyName)
            {
                // This is a separate case so that an empty name gets its own message. A null name
                // has no case, so it goes to the default branch instead.
                case "":
                    {
                        string strErr = "Cannot set a property with an empty string";
                        throw new ValroLio.ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_CODE_NOTIMPL, strErr);
                    }
                // (int)value unboxes, so a caller must pass a boxed int. For example, a boxed long
                // 5L or a boxed short throws InvalidCastException, while a boxed int 5 sets the
                // value to 5.
                case CustomSettingName_RcvrHVDac:
                    RcvrHVDac = (int)value;
                    break;

                case CustomSettingName_RcvrHVAntiDroopEnable:
                    HVAntiDroopEnable = (bool)value;
                    break;

                case CustomSettingName_RcvrHVCutoff:
                    HV_Supply_Cutoff = (int)value;
                    break;

                case CustomSettingName_RcvrHVCutoffDelay:
                    HV_Supply_Cutoff_Delay = (int)value;
                    break;

                case CustomSettingName_RPSetAtten:
                    PulserAtten = (int)value;
                    break;

                case CustomSettingName_CalModeEnable:
                    CalModeEnable = (int)value;
                    break;

                case CustomSettingName_PulserDiagMode:
                    PulserDiagMode = (int)value;
                    break;

                case CustomSettingName_LEDConfiguration:
                    LEDConfiguration = (int)value;
                    break;
                    // N Captures
                case CustomSettingName_Rcvr_N_PC_Captures:
                    Rcvr_N_PC_Captures = (int)value;
                    break;
                    // Fine Gain VDACS
                case CustomSettingName_Rcvr_FINEGAINVDACS:
                    Rcvr_FINEGAINVDACS = (int)value;
                    break;

                // (byte)value unboxes as well, so a boxed int 3 throws InvalidCastException. The
                // caller has to pass (byte)3, already boxed as a byte.
                case CustomSettingName_FineAttenuation:
                    FineAttenuation = (byte)value;
                    break;

                // Both reset names ignore value and only call the reset method.
                // GetPulserPropertyValue has no case for either name, so reading them throws.
                case CustomSettingName_RcvrResetRemotePulser:
                    ResetRemotePulser();
                    break;
                case CustomSettingName_RcvrReset:
                    ResetReceiver();
                    break;

                case CustomSettingName_AutoClearStats:
                    m_bAutoClearStats = (bool)value;
                    break;

                case CustomSettingName_xferStats:
                    throwCannotSetException(strPropertyName);
                    break;
                    
                // Both attenuation names store an int[] into ReceiverAttens. A value of any other
                // array type, such as double[], throws InvalidCastException on the cast.
                case CustomSettingName_AttenValues:
                case CustomSettingName_RcvrAttenValues:
                    this.ReceiverAttens = (int[])value;
                    break;
                     
                case CustomSettingName_RPxferStats:
                    throwCannotSetException(strPropertyName);
                    break;

                case CustomSettingName_PulserLEDOverride:
                    PulserLEDOverride = (int)value;
                    break;
                case "LEDBlinkModeIndex":
                    LEDBlinkModeIndex = (int)value;
                    break;
                case "LEDBlinkModeIndexMax":
                    throwCannotSetException(strPropertyName);
                    break;
                case "LEDBlinkModeValues":
                    throwCannotSetException(strPropertyName);
                 break;
                case "HasManualControls":
                    throwCannotSetException(strPropertyName);
                    break;
                // The boxed value must be a double. For example, Gain 10 passed as a boxed int
                // throws, while 10.0 is accepted.
                case "Gain":
                    Gain = (double)value;
                    break;
                case "GainMin":
                    throwCannotSetException(strPropertyName);
                    break;
                case "GainMax":
                    throwCannotSetException(strPropertyName);
                    break;
                case "ReceiverMode":
                    // This is an unboxing cast to the enum. The value passed should be a boxed
                    // RECEIVER_MODE.
                    ReceiverMode = (RECEIVER_MODE)value;
                    break;
                case "LowPassFilterIndex":
                    LowPassFilterIndex = (int)value;
                    break;
                case "LowPassFilterIndexMax":
                    throwCannotSetException(strPropertyName);
                    break;
                case "HighPassFilterIndex":
                    HighPassFilterIndex = (int)value;
                    break;
                case "HighPassFilterIndexMax":
                    throwCannotSetException(strPropertyName);
                    break;
                case "LowPassFilterValues":
                    throwCannotSetException(strPropertyName);
                    break;
                case "HighPassFilterValues":
                    throwCannotSetException(strPropertyName);
                    break;
                case "TriggerEdgePolarity":
                    TriggerEdgePolarity = (TRIGGER_POLARITY)value;
                    break;
                case "PulseRepetitionFrequency":
                    PulseRepetitionFrequency = (double)value;
                    break;
                case "PulseRepetitionFrequencyMax":
                    throwCannotSetException(strPropertyName);
                    break;
                case "PulseRepetitionFrequencyMin":
                    throwCannotSetException(strPropertyName);
                    break;
                case "PulseRepetitionFrequencyIndexSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                case "PulseRepetitionFrequencyIndex":
                    PulseRepetitionFrequencyIndex = (int)value;
                    break;
                case "PulseRepetitionFrequencyIndexMax":
                    throwCannotSetException(strPropertyName);
                    break;
                case "PulseRepetitionFrequencyValues":
                    throwCannotSetException(strPropertyName);
                    break;
                case "HVSupply":
                    HVSupply = (double)value;
                    break;
                case "HVSupplyMax":
                    throwCannotSetException(strPropertyName);
                    break;
                case "HVSupplyMin":
                    throwCannotSetException(strPropertyName);
                    break;
                case "HVSupplyIndexSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                case "HVSupplyIndex":
                    HVSupplyIndex = (int)value;
                    break;
                case "HVSupplyIndexMax":
                    throwCannotSetException(strPropertyName);
                    break;
                case "HVSupplyValues":
                    throwCannotSetException(strPropertyName);
                    break;
                case "DampingIndex":
                    DampingIndex = (int)value;
                    break;
                case "DampingIndexMax":
                    throwCannotSetException(strPropertyName);
                    break;
                case "DampingValues":
                    throwCannotSetException(strPropertyName);
                    break;
                case "PulseEnergyIndex":
                    PulseEnergyIndex = (int)value;
                    break;
                case "PulseEnergyIndexMax":
                    throwCannotSetException(strPropertyName);
                    break;
                case "PulseEnergyValueNames":
                    throwCannotSetException(strPropertyName);
                    break;
                case "TriggerEnable":
                    TriggerEnable = (bool)value;
                    break;
                case "TriggerSourceExternalSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                case "TriggerSourceInternalSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                case "TriggerSourceSlaveSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                case "TriggerSource":
                    // The existing comment marks this as a property on the pulser receiver. The
                    // enum is unboxed the same way as ReceiverMode above.
                    TriggerSource = (TRIGGER_SOURCE)value; // Property on Pulser Receiver
                    break;
                case "MaxFrequency":
                    throwCannotSetException(strPropertyName);
                    break;
                case "GainIndexSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                case "GainIndex":
                    GainIndex = (int)value;
                    break;
                case "GainIndexMax":
                    throwCannotSetException(strPropertyName);
                    break;
                case "GainValues":
                    throwCannotSetException(strPropertyName);
                    break;
                case "ReceiverModeEchoSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                case "ReceiverModeThruSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                case "ReceiverModeBothSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                case "TriggerEdgePolaritySupported":
                    throwCannotSetException(strPropertyName);
                    break;
                case "HVSupplySupported":
                    throwCannotSetException(strPropertyName);
                    break;
                case "DampingIndexSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                case "LEDBlinkModeIndexSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                case "PulseEnergyIndexSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                case "GainStepSize":
                    throwCannotSetException(strPropertyName);
                    break;
                case "GainStepSizeSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                // The write goes straight to TriggerImpedance. No check of
                // TriggerImpedanceSupported is made here, unlike the read path, which substitutes
                // LOW_Z when it is unsupported.
                case "TriggerImpedance":
                    TriggerImpedance = (TRIGGER_IMPEDANCE)value;
                    break;
                case "TriggerImpedanceSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                // PulserImpedance can be read by name but is refused on write, so it cannot be
                // changed through this method.
                case "PulserImpedance":
                    throwCannotSetException(strPropertyName);
                    break;
                case "PulserImpedanceSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                case "EnergyPerPulse":
                    throwCannotSetException(strPropertyName);
                    break;
                case "Info":
                    throwCannotSetException(strPropertyName);
                    break;
                case "PulserIsPulsing":
                    throwCannotSetException(strPropertyName);
                    break;
                case "PulserPowerLimitStatus":
                    throwCannotSetException(strPropertyName);
                    break;
                case "PulserTriggerCount":
                    throwCannotSetException(strPropertyName);
                    break;
                case "PulserTriggerCountSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                case "HVSupplyEnable":
                    HVSupplyEnable = (bool)value;
                    break;
                case "HVSupplyEnableSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                // StatusChangePropertyCriteria is a settable property on the class, but it is
                // refused by name here. Reading it by name also fails, because
                // GetPulserPropertyValue has no case for it.
                case "StatusChangePropertyCriteria":
                    throwCannotSetException(strPropertyName);
                    break;
                case CustomSettingName_TriggerSenseLevel:
                    TriggerSenseLevel = (int)value;
                    break;
                // The gain limits are doubles and must be passed as boxed doubles. GainOffset,
                // reached through the RPGainCal name, must be passed as a boxed int.
                case CustomSettingName_MinRcvrGain:
                    MinRcvrGain = (double)value;
                    break;
                case CustomSettingName_MaxRcvrGain:
                    MaxRcvrGain = (double)value;
                    break;
                case CustomSettingName_MinPulserGain:
                    MinPulserGain = (double)value;
                    break;
                case CustomSettingName_MaxPulserGain:
                    MaxPulserGain = (double)value;
                    break;
                case CustomSettingName_RPGainCal:
                    GainOffset = (int)value;
                    break;
                case CustomSettingName_PulserTriggerOutputEnable:
                    PulserTriggerOutputEnable = (bool)value;
                    break;
                case CustomSettingName_BridgeCntlWidth:
                    BridgeCntlWidth = (int)value;
                    break;
                case CustomSettingName_SwitchCntlWidth:
                    SwitchCntlWidth = (int)value;
                    break;
                case CustomSettingName_BootloaderEnable:
                    BootloaderEnable = (int)value;
                    break;
                case CustomSettingName_FactoryCode:
                    FactoryCode = (int)value;
                    break;
                // This is the only setter that converts through ToString rather than casting, so
                // any value type is accepted. A null value throws NullReferenceException before
                // the property is set.
                case CustomSettingName_ProductSerialNumber:
                    ProductSerialNumber = value.ToString();
                    break;
                case CustomSettingName_ExtraSettings:
                    throwCannotSetException(strPropertyName);
                    break;
                // The default branch covers null and any unknown name. The message text it builds
                // names a get call even though this is the set path.
                default:
                {
                    string strErr = "PulserReceiverDPR.GetProperty(): Property not supported: " + strPropertyName;
                    throw new ValroLio.ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_CODE_NOTIMPL, strErr);
                }
            }
        }
        /// <summary>
        /// This is the role-based setter. It looks up the PulserSettingInfo registered under
        /// propertyNamePrefix and lets that object apply the value for the given role. A prefix
        /// that is not in PulserPropertyInfoDictionary does nothing: no exception is thrown and
        /// nothing is logged.
        /// </summary>
        public override void SetPulserPropertyValue(string propertyNamePrefix, PulserPropertyRole role, Object value)
        {
            PulserSettingInfo pulserSetting = null;
            // ContainsKey followed by the indexer means two lookups. A null prefix makes
            // ContainsKey throw ArgumentNullException, because the dictionary does not accept null
            // keys.
            if (PulserPropertyInfoDictionary.ContainsKey(propertyNamePrefix))
            {
                pulserSetting = PulserPropertyInfoDictionary[propertyNamePrefix];
                pulserSetting.SetPropertyValue(this, role, value);
            }
        }

        /// <summary>
        /// This logs the fault through logException on every call, then raises the event with the
        /// error-code constructor of EventArgsStatusChange, carrying this.Id.
        /// </summary>
        internal void sendOperationalFault(ERROR_CODE errCode, string errMessage)
        {
            ValroLio.JSRDotNET_Logger.logException(string.Format("sending Operational Fault Event ErrCode: {0} Msg: {1}", errCode.ToString(), errMessage));
            // tell the subscribers to the event that an operational fault occurred.
            EventHandler<EventArgsStatusChange> eh = StatusChangeEventHandler;
            // The delegate is copied to a local first, so an unsubscribe on another thread between
            // the null test and the call cannot leave a null delegate to be invoked.
            if (eh != null)
            {
                // This uses the error-code constructor, which tells subscribers apart from the
                // property-change and detach notifications that are raised with other
                // constructors.
                EventArgsStatusChange args = new EventArgsStatusChange(this.Id, errCode, errMessage);

                eh(this, args);
            }
        }
        /// <summary>
        /// Fires the OnStatusChange event with these parameters
        /// </summary>
        /// <param name="strProp">The Name of the property that changed</param>
        /// <param name="newValue">The Value of the property that changed (or null)</param>
        /// <param name="dataType">The data type of the property that changed</param>
        internal void sendStatusChange(string strProp, Object newValue, PulserPropertyDataType dataType)
        {
            // The log line is always written, even when there are no subscribers. Only the level
            // depends on the property name.
            string strSig = "PulserReceiver sendStatusChange: " + strProp;
            ValroLio.JSRDotNET_Logger.LOGLEVEL logLevel = ValroLio.JSRDotNET_Logger.LOGLEVEL.VERBOSE;
            // High-voltage readings, from RcvrHVAdc or HVMeasurement, are logged as SIGNIFICANT.
            // Every other property is logged at VERBOSE, so it appears only when verbose logging
            // is enabled.
            switch (strProp)
            {
                case CustomSettingName_RcvrHVAdc:
                case "HVMeasurement":
                    logLevel = ValroLio.JSRDotNET_Logger.LOGLEVEL.SIGNIFICANT;
                    break;
                default:
                    break;
            }
            ValroLio.JSRDotNET_Logger.logstr(logLevel, strSig);

            // tell the subscribers to the event that a property changed.
            EventHandler<EventArgsStatusChange> eh = StatusChangeEventHandler;
            // This repeats the local-copy pattern, so a concurrent unsubscribe cannot null the
            // delegate between the test and the call.
            if (eh != null)
            {

                EventArgsStatusChange args = new EventArgsStatusChange(this.Id, strProp, newValue, dataType);
                // The pulser attenuation change also gets a significant-level log line with its
                // value and data type. This happens only when there are subscribers, because it is
                // inside the null check.
                if (strProp == CustomSettingName_RPSetAtten)
                    ValroLio.JSRDotNET_Logger.logstrSignificant(String.Format("JSRHidPulserReceiver.sendStatusChange({0}, {1}, {2})", strProp, newValue, dataType));
                eh(this, args);
            }
        }
        /// <summary>
        /// Raised when a property changes, when an operational fault is reported,
        /// and when the device is detached.
        /// </summary>
        public override event EventHandler<EventArgsStatusChange> StatusChangeEventHandler;


        /// <summary>
        /// Marks the device as unattached and tells the subscribers that it
        /// is being released.
        /// </summary>
        public override void ForceDetach()
        {
            // The state is set before subscribers are told, so a handler that queries the state
            // already sees DETACHED.
            m_State = ValroLio.PulserReceiverState.DETACHED;
            // Tell the StatusChangeEventHandler that we will shortly be ourselves
            // released in the future.
            EventHandler<EventArgsStatusChange> eh = StatusChangeEventHandler;
            // The state is already DETACHED when subscribers run. If there are no subscribers, the
            // state still changes and no event is raised.
            if (eh != null)
            {
                // This is the detach form of EventArgsStatusChange, built from m_prId alone, with
                // no property name, value or error code.
                EventArgsStatusChange args = new EventArgsStatusChange(m_prId);
                eh(this, args);
            }
        }

        /// <summary>
        /// This is an automatic property with no logic. Nothing in this file reads it; it can be
        /// reached only through the property itself, not by name.
        /// </summary>
        public override PropertyChangeEventCriteria StatusChangePropertyCriteria { get; set; }

        /// <summary>
        /// Each read calls CreateListOfPulserProperties on this object. Nothing is stored here, so
        /// every enumeration starts from a newly returned list.
        /// </summary>
        public override IEnumerable<PulserSettingInfo> PulserSettings
        {
            get
            {
                List<PulserSettingInfo> retList = null;
                retList = PulserSettingInfo.CreateListOfPulserProperties(this);

                return retList;
            }
        }
    }
}

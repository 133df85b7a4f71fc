using System;
using System.Collections.Generic;

using ValroLio;

namespace MiriRen
{
    /// <summary>
    /// Base class for all pulser-receiver instances controlled through USB.
    /// </summary>
    public abstract class PulserReceiver_USB : PulserReceiverBase
    {
        /// <summary>
        /// Controls which properties will generate a PropertyChangeEvent when set.
        /// </summary>
        private PropertyChangeEventCriteria m_propFilterStatusChange;
        /// <summary>
        /// Provides access to PulserSettingsInfo by settingName (aka property).
        /// The name of each setting is the Key into the m_dictPropInfo dictionary.
        /// </summary>
        protected Dictionary<string, PulserSettingInfo> m_dictPropInfo = null;

        /// <summary>
        /// Holds the Discoverer ID class that represents this channel.
        /// </summary>
        protected IPulserReceiverIdentity m_prId = null;
        /// <summary>
        /// Holds the ChannelUniqueName for this instance.  This string is used to uniquely
        /// identify all samples gathered from this instance.
        /// </summary>
        protected string m_strChannelUniqueName = null;

        /// <summary>
        /// Sends a status change notification for the named property.
        /// </summary>
        /// <param name="strProp">The name of the property that changed.</param>
        protected internal abstract void sendStatusChange(string strProp);

        /// <summary>
        /// Gets the Identity for this channel.
        /// </summary>
        public override IPulserReceiverIdentity Id
        {
            get { return m_prId; }
        }

        /// <summary>
        /// An internal value set to the ChannelIndex for use with the
        /// SimpleChannnel class.
        /// </summary>
        /// <remarks>
        /// This property is INTERNAL to the SDK.  It is not really 
        /// a true property but just a place to store information that the SDK
        /// needs.
        /// </remarks>
        protected int m_iJsrSimpleChannelIndex = -1;
        internal int LibraryChannelIndex
        {
            get { return m_iJsrSimpleChannelIndex; }
            set { m_iJsrSimpleChannelIndex = value; }
        }
        /// <summary>
        /// An internal value set to the ChannelUniqueName 
        /// for use with the SimpleChannel class.
        /// </summary>
        /// <remarks>
        /// This property is INTERNAL to the SDK.  It is not really 
        /// a true property but just a place to store information 
        /// that the SDK needs.
        /// </remarks>
        internal string LibraryChannelUniqueName
        {
            get { return m_strChannelUniqueName; }
            set { m_strChannelUniqueName = value; }
        }

        /// <summary>
        /// Constructor requires a valid identity so that it can be initialized correctly
        /// </summary>
        /// <param name="prid">The identity of the channel.</param>
        protected internal PulserReceiver_USB(IPulserReceiverIdentity prid)
        {
            // The identity is stored as given and Id returns it unchanged.
            m_prId = prid;
        }

        #region Pulser instance-specific (not board-specific) functions

        /// <summary>
        /// Gets the value of the requested IPulserReceiver property using the string of the property name.
        /// </summary>
        /// <param name="strProp">A valid string property name.</param>
        /// <returns>Returns a object corresponding to the value of strProp, usually boxed to a specific type.</returns>
        /// <exception cref="ExceptionZALRAVEXDotNET">Thrown if strProp is does not match an IPulserReceiver property.</exception>
        public override object GetPulserPropertyValue(string strProp)
        {
            object oValue = null;

            switch (strProp)
            {
                // An empty name returns a boxed 0 rather than throwing, so it can serve as a
                // harmless default.
                case "": oValue = 0; break; // do nothing.  Used as default in a switch statement

                case "LEDBlinkModeIndex": oValue = LEDBlinkModeIndex; break;
                case "LEDBlinkModeIndexMax": oValue = LEDBlinkModeIndexMax; break;
                case "LEDBlinkModeValues": oValue = LEDBlinkModeValues; break;
                case "HasManualControls": oValue = HasManualControls; break;

                case "Gain": oValue = Gain; break;
                case "GainMin": oValue = GainMin; break;
                case "GainMax": oValue = GainMax; break;
                case "ReceiverMode": oValue = ReceiverMode; break;

                case "LowPassFilterIndex": oValue = LowPassFilterIndex; break;
                case "LowPassFilterIndexMax": oValue = LowPassFilterIndexMax; break;

                case "HighPassFilterIndex": oValue = HighPassFilterIndex; break;
                case "HighPassFilterIndexMax": oValue = HighPassFilterIndexMax; break;

                case "LowPassFilterValues": oValue = LowPassFilterValues; break;
                case "HighPassFilterValues": oValue = HighPassFilterValues; break;

                case "TriggerEdgePolarity": oValue = TriggerEdgePolarity; break;

                
                case "PulseRepetitionFrequency": oValue = PulseRepetitionFrequency; break;
                case "PulseRepetitionFrequencyMax": oValue = PulseRepetitionFrequencyMax; break;
                case "PulseRepetitionFrequencyMin": oValue = PulseRepetitionFrequencyMin; break;
                case "PulseRepetitionFrequencyIndexSupported": oValue = PulseRepetitionFrequencyIndexSupported; break;
                case "PulseRepetitionFrequencyIndex": oValue = PulseRepetitionFrequencyIndex; break;
                case "PulseRepetitionFrequencyIndexMax": oValue = PulseRepetitionFrequencyIndexMax; break;
                case "PulseRepetitionFrequencyValues": oValue = PulseRepetitionFrequencyValues; break;
                case "PulseRepetitionFrequencyNumerator": oValue = PulseRepetitionFrequencyNumerator; break;


                case "HVSupply": oValue = HVSupply; break;
                case "HVSupplyMax": oValue = HVSupplyMax; break;
                case "HVSupplyMin": oValue = HVSupplyMin; break;
                case "HVSupplyIndexSupported": oValue = HVSupplyIndexSupported; break;
                case "HVSupplyIndex": oValue = HVSupplyIndex; break;
                case "HVSupplyIndexMax": oValue = HVSupplyIndexMax; break;
                case "HVSupplyValues": oValue = HVSupplyValues; break;


                case "DampingIndex": oValue = DampingIndex; break;
                case "DampingIndexMax": oValue = DampingIndexMax; break;
                case "DampingValues": oValue = DampingValues; break;

                case "PulseEnergyIndex": oValue = PulseEnergyIndex; break;
                case "PulseEnergyIndexMax": oValue = PulseEnergyIndexMax; break;
                case "PulseEnergyValueNames": oValue = PulseEnergyValueNames; break;

                case "TriggerEnable": oValue = TriggerEnable; break;
                case "TriggerSourceExternalSupported": oValue = TriggerSourceExternalSupported; break;
                case "TriggerSourceInternalSupported": oValue = TriggerSourceInternalSupported; break;
                case "TriggerSourceSlaveSupported": oValue = TriggerSourceSlaveSupported; break;
                case "TriggerSource": oValue = TriggerSource; break;

                case "MaxFrequency": oValue = MaxFrequency; break;

                case "GainIndexSupported": oValue = GainIndexSupported; break;
                case "GainIndex": oValue = GainIndex; break;
                case "GainIndexMax": oValue = GainIndexMax; break;
                case "GainValues": oValue = GainValues; break;

                case "ReceiverModeEchoSupported": oValue = ReceiverModeEchoSupported; break;
                case "ReceiverModeThruSupported": oValue = ReceiverModeThruSupported; break;
                case "ReceiverModeBothSupported": oValue = ReceiverModeBothSupported; break;

                case "TriggerEdgePolaritySupported": oValue = TriggerEdgePolaritySupported; break;

                case "HVSupplySupported": oValue = HVSupplySupported; break;

                case "DampingIndexSupported": oValue = DampingIndexSupported; break;

                case "LEDBlinkModeIndexSupported": oValue = LEDBlinkModeIndexSupported; break;

                case "PulseEnergyIndexSupported": oValue = PulseEnergyIndexSupported; break;

                case "GainStepSize": oValue = GainStepSize; break;
                // Always true, without asking the instance; the GainStepSizeSupported property
                // itself answers true as well.
                case "GainStepSizeSupported": oValue = true; break;

                case "EnergyPerPulse": oValue = EnergyPerPulse; break;

                // When trigger impedance is unsupported, LAST_VAL is returned in place of
                // the stored impedance.
                case "TriggerImpedance":    oValue = (TriggerImpedanceSupported ? TriggerImpedance : TRIGGER_IMPEDANCE.LAST_VAL); break;
                case "TriggerImpedanceSupported":   oValue = TriggerImpedanceSupported; break;

                case "PulserImpedanceSupported":    oValue = PulserImpedanceSupported; break;
                // When pulser impedance is unsupported, LAST_VAL is returned; on this base
                // class that is always the case.
                case "PulserImpedance":             oValue = (PulserImpedanceSupported ? PulserImpedance : PULSER_IMPEDANCE.LAST_VAL); break;

                case "Info": oValue = Info; break;
                case "PulserIsPulsing": oValue = PulserIsPulsing; break;
                case "PulserPowerLimitStatus": oValue = PulserPowerLimitStatus; break;
                case "PulserTriggerCount": oValue = PulserTriggerCount; break;
                case "PulserTriggerCountSupported": oValue = PulserTriggerCountSupported; break;

                case "HVSupplyEnableSupported": oValue = HVSupplyEnableSupported; break;
                case "HVSupplyEnable": oValue = HVSupplyEnable; break;
                case "IsPulserPresent": oValue = IsPulserPresent; break;




                default:
                    // Every name not listed above is reported with NOT_FOUND.
                    string strMessageDad = string.Format("PulserReceiver_USB.GetProperty('{0}') did not have an entry for this prop.", strProp);
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NOT_FOUND, strMessageDad);
            }

            return oValue;
        }
        /// <summary>
        /// Throws an Exception with the an appropriate message that a particular
        /// property cannot be set.
        /// </summary>
        /// <param name="strProp">The strProp that has been set.</param>
        /// <exception cref="ExceptionZALRAVEXDotNET">With the appropriate message and errorCode.</exception>
        private void throwCannotSetException(string strProp)
        {
            // Read-only properties are reported with the same NOT_FOUND code used for
            // unknown names, so callers cannot distinguish the two by code alone.
            string strMessageDad = "Cannot set property '" + strProp + "' because is a read-only property";

            throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NOT_FOUND, strMessageDad);
        }

        /// <summary>
        /// Sets a property using the string name of the property.
        /// </summary>
        /// <param name="strPropertyName">The C# string name of the property.</param>
        /// <param name="value">A value representing the property, usually a boxed value.</param>
        /// <exception cref="ExceptionZALRAVEXDotNET">If strPropertyName does not identify a property.</exception>
        public override void SetPulserPropertyValue(string strPropertyName, object value)
        {
            switch (strPropertyName)
            {
                // The value is unboxed with a direct cast, so it must already be the exact boxed
                // type; a boxed int passed for a double property, for example, throws
                // InvalidCastException.
                case "LEDBlinkModeIndex": LEDBlinkModeIndex = (int)value; break;
                case "LEDBlinkModeIndexMax": throwCannotSetException(strPropertyName); break;
                case "LEDBlinkModeValues":throwCannotSetException(strPropertyName); break;
                case "HasManualControls": throwCannotSetException(strPropertyName); break;

                case "Gain": Gain = (double)value; break;
                case "GainMin": throwCannotSetException(strPropertyName); break;
                case "GainMax": throwCannotSetException(strPropertyName); break;

                case "ReceiverMode": ReceiverMode = (ValroLio.RECEIVER_MODE)value; break;

                case "LowPassFilterIndex": LowPassFilterIndex = (int)value; break;
                case "LowPassFilterIndexMax": throwCannotSetException(strPropertyName); break;

                case "HighPassFilterIndex": HighPassFilterIndex = (int)value; break;
                case "HighPassFilterIndexMax": throwCannotSetException(strPropertyName); break;

                case "LowPassFilterValues": throwCannotSetException(strPropertyName); break;
                case "HighPassFilterValues": throwCannotSetException(strPropertyName); break;

                case "TriggerEdgePolarity": TriggerEdgePolarity = (ValroLio.TRIGGER_POLARITY)value; break;

                case "PulseRepetitionFrequency":                    PulseRepetitionFrequency = (double)value; break;
                case "PulseRepetitionFrequencyMax":                 throwCannotSetException(strPropertyName); break;
                case "PulseRepetitionFrequencyMin":                 throwCannotSetException(strPropertyName); break;
                case "PulseRepetitionFrequencyIndexSupported":      throwCannotSetException(strPropertyName); break;
                case "PulseRepetitionFrequencyIndex":               PulseRepetitionFrequencyIndex = (int)value; break;
                case "PulseRepetitionFrequencyIndexMax":            throwCannotSetException(strPropertyName); break;
                case "PulseRepetitionFrequencyValues":              throwCannotSetException(strPropertyName); break;


                case "HVSupply": HVSupply = (double)value; break;
                case "HVSupplyMax": throwCannotSetException(strPropertyName); break;
                case "HVSupplyMin": throwCannotSetException(strPropertyName); break;
                case "HVSupplyIndexSupported": throwCannotSetException(strPropertyName); break;
                case "HVSupplyIndex": HVSupplyIndex = (int)value; break;
                case "HVSupplyIndexMax": throwCannotSetException(strPropertyName); break;
                case "HVSupplyValues": throwCannotSetException(strPropertyName); break;

                case "DampingIndex": DampingIndex = (int)value; break;
                case "DampingIndexMax": throwCannotSetException(strPropertyName); break;
                case "DampingValues": throwCannotSetException(strPropertyName); break;

                // PulseEnergyIndex can be read by name but not set through this method.
                case "PulseEnergyIndex": throwCannotSetException(strPropertyName); break;
                case "PulseEnergyIndexMax": throwCannotSetException(strPropertyName); break;
                case "PulseEnergyValueNames": throwCannotSetException(strPropertyName); break;

                case "TriggerEnable": TriggerEnable = (bool)value; break;
                case "TriggerSourceExternalSupported": throwCannotSetException(strPropertyName); break;
                case "TriggerSourceInternalSupported": throwCannotSetException(strPropertyName); break;
                case "TriggerSourceSlaveSupported": throwCannotSetException(strPropertyName); break;
                case "TriggerSource": TriggerSource = (ValroLio.TRIGGER_SOURCE)value; break;

                case "MaxFrequency": throwCannotSetException(strPropertyName); break;

                case "GainIndexSupported": throwCannotSetException(strPropertyName); break;
                case "GainIndex":   GainIndex = (int)value; break;
                case "GainIndexMax": throwCannotSetException(strPropertyName); break;
                case "GainValues": throwCannotSetException(strPropertyName); break;


                case "ReceiverModeEchoSupported": throwCannotSetException(strPropertyName); break;
                case "ReceiverModeThruSupported": throwCannotSetException(strPropertyName); break;
                case "ReceiverModeBothSupported": throwCannotSetException(strPropertyName); break;

                case "TriggerEdgePolaritySupported": throwCannotSetException(strPropertyName); break;

                case "HVSupplySupported": throwCannotSetException(strPropertyName); break;

                case "DampingIndexSupported": throwCannotSetException(strPropertyName); break;

                case "LEDBlinkModeIndexSupported": throwCannotSetException(strPropertyName); break;

                case "PulseEnergyIndexSupported": throwCannotSetException(strPropertyName); break;

                case "GainStepSize": throwCannotSetException(strPropertyName); break;
                case "GainStepSizeSupported": throwCannotSetException(strPropertyName); break;
                case "TriggerImpedance": TriggerImpedance = (TRIGGER_IMPEDANCE)value; break;
                case "TriggerImpedanceSupported": throwCannotSetException(strPropertyName); break;
                case "PulserImpedance": throwCannotSetException(strPropertyName); break;
                case "PulserImpedanceSupported": throwCannotSetException(strPropertyName); break;
                
                case "EnergyPerPulse": throwCannotSetException(strPropertyName); break;
                
                case "Info": throwCannotSetException(strPropertyName); break;
                case "PulserIsPulsing": throwCannotSetException(strPropertyName); break;
                case "PulserPowerLimitStatus": throwCannotSetException(strPropertyName); break;
                case "PulserTriggerCount": throwCannotSetException(strPropertyName); break;
                case "PulserTriggerCountSupported": throwCannotSetException(strPropertyName); break;
                
                case "HVSupplyEnableSupported": throwCannotSetException(strPropertyName); break;
                // An empty name is accepted and does nothing; no value is applied.
                case "": break;
                case "HVSupplyEnable": HVSupplyEnable = (bool)value; break;

                // StatusChangePropertyCriteria cannot be set by name here, though its property
                // setter is public.
                case "StatusChangePropertyCriteria": throwCannotSetException(strPropertyName); break;

                default:
                    // Any name not matched above throws NOT_FOUND.
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NOT_FOUND, "PulserReceiverDPR.GetProperty(): Property not supported: " + strPropertyName);
            }
        }



        /// <summary>
        /// Determines if setting the strSettingName is supported.
        /// </summary>
        /// <param name="propertyNamePrefix">Name of the setting.</param>
        /// <returns>Returns true if the pulser-receiver supports this setting.  Otherwise, returns false.</returns>
        public override bool IsPulserSettingSupported(string propertyNamePrefix)
        {
            bool bSupported = false;
            PulserSettingInfo psiProperty = GetPulserSettingInfo(propertyNamePrefix);
            // An unknown setting name reports false instead of throwing.
            if (psiProperty != null)
            {
                bSupported = psiProperty.IsPropertySupported(this);
            }
            return bSupported;
        }






        /// <summary>
        /// Gets the value of a setting using the Nickname of the setting and the PropertyRole.
        /// </summary>
        /// <param name="propertyNamePrefix">An example of valid nicknames is 'TriggerImpedance' (which is the same as StatusChangePropertyCriteria.FilterTriggerImpedance).</param>
        /// <param name="role">Specifies the type of numeric value requested of the setting.  The ValidRoles of each setting are defined in the XmlFile.</param>
        /// <returns>The value of the setting, or null if the setting is unknown.</returns>
        public override object GetPulserPropertyValue(string propertyNamePrefix, PulserPropertyRole role)
        {
            object oProp = null;
            PulserSettingInfo psiProperty = GetPulserSettingInfo(propertyNamePrefix);
            if (psiProperty != null)
            {
                // The final argument is always 0 here.
                oProp = psiProperty.GetPropertyValue(this, role, 0);
            }
            return oProp;
        }




        internal Dictionary<string, PulserSettingInfo> PulserPropertyInfoDictionary
        {
            get
            {
                // The dictionary is built once, on first use, from the list
                // CreateListOfPulserProperties returns for this instance; later reads reuse it.
                if (m_dictPropInfo == null)
                {
                    List<PulserSettingInfo> listProps = null;
                    listProps = PulserSettingInfo.CreateListOfPulserProperties(this);

                    m_dictPropInfo = new Dictionary<string, PulserSettingInfo>();
                    foreach (PulserSettingInfo psiProperty in listProps)
                    {
                        // Add throws on a duplicate SettingName, so the created list must not hold
                        // two settings with the same name.
                        m_dictPropInfo.Add(psiProperty.SettingName, psiProperty);
                    }
                }
                return m_dictPropInfo;
            }

        }

        /// <summary>
        /// Sets a setting/property using the name of the setting and the PropertyRole.
        /// </summary>
        /// <param name="propertyNamePrefix">An example of valid nicknames is 'TriggerImpedance' (which is the same as StatusChangePropertyCriteria.FilterTriggerImpedance).</param>
        /// <param name="role">Specifies the type of numeric value of the setting.  The ValidRoles of each setting are defined in the XmlFile.  Setting a property for a ValidRole not in the XmlFile has no effecet and will not generate an error.</param>
        /// <param name="value">The new value of the property.  Should be of type double, int, float, or string.  All other types are illegal.  The AddSettingType attribute of the XmlFile defines, in a string, the type.</param>
        public override void SetPulserPropertyValue(string propertyNamePrefix,
                                                    PulserPropertyRole role, object value)
        {
            PulserSettingInfo psiProperty = null;
            // An unknown setting name is ignored silently rather than raising an error, as is a
            // role not defined for the setting.
            if (PulserPropertyInfoDictionary.ContainsKey(propertyNamePrefix))
            {
                psiProperty = PulserPropertyInfoDictionary[propertyNamePrefix];
                psiProperty.SetPropertyValue(this, role, value);
            }
            // else do nothing,
        }
        /// <summary>
        /// Gets the PulserSettingInfo for the specified SettingName in the XmlFile.
        /// </summary>
        /// <param name="propertyNamePrefix">The name of the setting.</param>
        /// <returns>A PulserSettingInfo holding information about the requested setting/property, or null if the setting is unknown.</returns>
        public override PulserSettingInfo GetPulserSettingInfo(string propertyNamePrefix)
        {
            PulserSettingInfo psiProperty = null;

            if (PulserPropertyInfoDictionary.ContainsKey(propertyNamePrefix))
            {
                psiProperty = PulserPropertyInfoDictionary[propertyNamePrefix];
            }
            // else return null
            return psiProperty;
        }

        #endregion

        #region PulserProps interface specifications that can be hard-coded


        private string[] m_LEDBlinkModeValues = { "On", "Blink" };

        /// <summary>
        /// Each hard-coded capability getter calls SelectMe() before answering, so reading any
        /// property puts this instance's board in the selected state first; the local result is
        /// ignored and the answer is fixed for these models.
        /// </summary>
        public override bool LEDBlinkModeIndexSupported { get { SelectMe(); return true; } }
        public override bool ReceiverModeEchoSupported { get { SelectMe(); return true; } }
        public override bool ReceiverModeBothSupported { get { SelectMe(); return false; } }
        public override bool TriggerEdgePolaritySupported { get { SelectMe(); return false; } }
        public override bool HVSupplySupported { get { SelectMe(); return true; } }
        public override bool DampingIndexSupported { get { SelectMe(); return true; } }
        public override bool PulseEnergyIndexSupported { get { SelectMe(); return true; } }

        public override bool TriggerSourceExternalSupported { get { SelectMe(); return true; } }
        public override bool TriggerSourceInternalSupported { get { SelectMe(); return true; } }
        public override bool TriggerSourceSlaveSupported { get { SelectMe(); return false; } }


        /// <summary>
        /// Index 1 is the last valid index into m_LEDBlinkModeValues, which holds two entries.
        /// </summary>
        public override int LEDBlinkModeIndexMax { get { SelectMe(); return 1; } }
        /// <summary>
        /// Unlike the other value arrays, this returns the shared field, so a caller writing into
        /// it changes what every later read returns.
        /// </summary>
        public override string[] LEDBlinkModeValues { get { SelectMe(); return m_LEDBlinkModeValues; } }
        public override bool HasManualControls { get { SelectMe(); return false; } }
        public override int LowPassFilterIndexMax { get { SelectMe(); return 0; } }
        public override int HighPassFilterIndexMax { get { SelectMe(); return 0; } }

        public override TRIGGER_POLARITY TriggerEdgePolarity
        {
            get { SelectMe(); return TRIGGER_POLARITY.RISING; }
            // RISING is the only accepted edge; any other value throws VALUE_OUT_RANGE before a
            // status change is sent, so a rejected set produces no notification.
            set { SelectMe(); if (value != TRIGGER_POLARITY.RISING) throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, "The only legal value for TriggerEdgePolarity is RISING"); sendStatusChange("TriggerEdgePolarity"); }
        }

        public override bool PulseRepetitionFrequencyIndexSupported { get { SelectMe(); return false; } }
        public override int PulseRepetitionFrequencyIndex
        {
            get { SelectMe(); return 0; }
            // The index is not stored and the getter always returns 0, but setters still raise a
            // status change so listeners see the write.
            set { SelectMe(); sendStatusChange("PulseRepetitionFrequencyIndex"); }

        }
        public override int PulseRepetitionFrequencyIndexMax { get { SelectMe(); return 0; } }
        /// <summary>
        /// A new single-element array is built on each read, so callers cannot alter the value seen
        /// by later reads.
        /// </summary>
        public override double[] PulseRepetitionFrequencyValues { get { SelectMe(); double[] arrRetVal = { 0.0 }; return arrRetVal; } }


        /// <summary>
        /// Unlike its neighbours this getter never calls SelectMe(), so reading
        /// HVSupplyIndexSupported does not select the board.
        /// </summary>
        public override bool HVSupplyIndexSupported { get { return false; } }
        public override int HVSupplyIndex
        {
            get { SelectMe(); return 0; }
            // Setting the HV supply by index always throws, matching HVSupplyIndexSupported
            // returning false; callers must set HVSupply directly.
            set { SelectMe(); throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, "This model does not support setting the HV Supply via index."); }
        }
        public override int HVSupplyIndexMax { get { SelectMe(); return 0; } }
        public override double[] HVSupplyValues { get { SelectMe(); double[] arrRetVal = { 0.0 }; return arrRetVal;  } }

        public override int DampingIndexMax { get { SelectMe(); return 0; } }
        public override double[] DampingValues { get { SelectMe(); double[] arrRetVal = { 0.0 }; return arrRetVal; } }

        public override int PulseEnergyIndexMax { get { SelectMe(); return 0; } }
        public override string[] PulseEnergyValueNames { get { SelectMe(); string[] arrRetVal = { "normal" }; return arrRetVal; } }

        public override bool GainIndexSupported { get { SelectMe(); return false; } }
        public override int GainIndex
        {
            get { SelectMe(); return 0; }
            // The value is discarded and no status change is sent, unlike the other no-op setters
            // in this region.
            set { SelectMe(); }
        }
        public override int GainIndexMax { get { SelectMe(); return 0; } }
        public override double[] GainValues { get { SelectMe(); double[] arrRetVal = { 0.0 }; return arrRetVal; } }

        /// <summary>
        /// Gain moves in steps of 0.5; for example, 10.0, 10.5, 11.0.
        /// </summary>
        public override double GainStepSize { get { SelectMe(); return 0.5; } }
        public override bool GainStepSizeSupported { get { SelectMe(); return true; } }

        public override PULSER_IMPEDANCE PulserImpedance
        {
            get { SelectMe(); return PULSER_IMPEDANCE.LOW_Z; }
            // The value is not stored; the getter keeps returning LOW_Z while
            // PulserImpedanceSupported is false.
            set { SelectMe(); sendStatusChange("PulserImpedance"); }
        }
        public override bool PulserImpedanceSupported { get { SelectMe(); return false; } }

        public override bool TriggerImpedanceSupported { get { SelectMe(); return true; } }

        public override IS_PULSING PulserIsPulsing {
            // Reports INACTIVE when the trigger is disabled and ACTIVE in every enabled case;
            // internal triggering, when supported and selected, also gives ACTIVE, so internal
            // and external read the same.
            get { SelectMe(); IS_PULSING isPulsing = IS_PULSING.ACTIVE; if (!TriggerEnable) { isPulsing = IS_PULSING.INACTIVE; } else if (TriggerSourceInternalSupported && (TriggerSource == TRIGGER_SOURCE.INTERNAL)) { isPulsing = IS_PULSING.ACTIVE; } return isPulsing; } 
        }
        public override POWER_LIMIT PulserPowerLimitStatus { get { SelectMe(); return POWER_LIMIT.WITHIN_LIMIT; } }
        public override int PulserTriggerCount { get { SelectMe(); return 0; } }
        public override bool PulserTriggerCountSupported { get { SelectMe(); return false; } }

        public override bool HVSupplyEnableSupported { get { SelectMe(); return true; } }

        public override PropertyChangeEventCriteria StatusChangePropertyCriteria
        {
            get { SelectMe(); return m_propFilterStatusChange; }
            set { SelectMe(); m_propFilterStatusChange = value; }
        }
        #endregion

        #region Pulser instance-specific (not board-specific) properties

        /// <summary>
        /// returns AmISelected() -- a Property that describes whether this instance
        /// has sent the necessary commands to the board to make it selected so that
        /// you can get/set various properties specific to this instance.
        /// (programmers' note:  cause of confusion -- it would be tempting to use this routine
        /// to cache the last setting of the pulserID to a static and avoid unnecessary commands
        /// to the board to set this bit.  That won't work with the pulserCluster implementation.)
        /// </summary>
        protected virtual bool AmISelected
        {
            // Always true here. Caching the selected state in a static to skip board commands
            // would break the pulserCluster implementation.
            get { return true; }
        }

        protected internal virtual
            bool SelectMe()
        {
            // Every subclass must override this; since nearly every property getter in this class
            // calls it, using the base version makes those reads throw.
            throw new NotImplementedException("PulserReceiverUSB.SelectMe() needs to be overridden in a subclass.");
        }

        public override PROPERTY_UNITS GetPulserPropertyUnits ( string settingName )
        {
            // An unknown setting reports UNIT_NONE.
            PROPERTY_UNITS units = PROPERTY_UNITS.UNIT_NONE;

            PulserSettingInfo psiProperty = GetPulserSettingInfo ( settingName );
            if ( psiProperty != null )
            {
                units = psiProperty.Units;
            }

            return units;
        }

        public override string GetPulserPropertyUnitsAsString ( string settingName, bool useShort = false )
        {
            // An unknown setting yields an empty string.
            string strReturn = "";
            PulserSettingInfo psiProperty = GetPulserSettingInfo ( settingName );
            if ( psiProperty != null )
            {
                strReturn = psiProperty.GetUnitsAsString(useShort);
            }
            return strReturn;
        }

        public override int GetPulserPropertyAttributes(string settingName)
        {
            // An unknown setting reports no attributes instead of throwing, usually because this
            // model lacks that feature.
            int nAttributes = (int) SettingAttributes.NONE;

            PulserSettingInfo psiProperty = GetPulserSettingInfo(settingName);
            if (psiProperty != null)
            {
                nAttributes = psiProperty.AttributeFlags;
            } // else return SettingAttributes.NONE because the library does
              // NOT support the setting named settingName (which is almost certainly
              // because that feature is NOT on this model).  
            return nAttributes;
        }


        public override IEnumerable<PulserSettingInfo> PulserSettings
        {
            get
            {
                List<PulserSettingInfo> listProps = null;
                // A fresh list is built on every read rather than the cached dictionary, so its
                // entries are not the same objects used by the name lookups.
                listProps = PulserSettingInfo.CreateListOfPulserProperties(this);

                return listProps;
            }
        }
        #endregion
    }
}

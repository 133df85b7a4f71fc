/*
 * Holds the setting metadata and configuration loading for one pulser-receiver, plus its EEPROM
 * access. A dictionary of PulserSettingInfo descriptors is built on first use and keyed by setting
 * name. The public lookup methods and the private testNewValue... validators read from it, and the
 * validators throw before a value is accepted. Configuration arrives as JSON objects of the form
 * {"name": "...", "value": "..."}: readProperty takes one pair from a JsonTextReader and passes it
 * to setPropertyInfo, which parses the string and stores it in the matching field, sometimes
 * raising sendStatusChange. The EEPROM methods forward to the parent USB device, and every write
 * needs factory mode.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System.Globalization;
using System.IO;

using USHORT = System.UInt16;
using ULONG = System.UInt32;
using UCHAR = System.Byte;
using ValroLio;

namespace ObdeFen
{
    public partial class DPR650_JSRHidPulserReceiver: PulserReceiverBase
    {
        /// <summary>
        /// Built on the first get from CreateListOfPulserProperties(this) and cached in
        /// m_dictPropInfo, so later gets return the same dictionary without rebuilding it. Every
        /// lookup method in this class goes through here, so the first lookup of any kind pays the
        /// cost of building the list.
        /// </summary>
        internal Dictionary<String, PulserSettingInfo> PulserPropertyInfoDictionary
        {
            get
            {
                if (m_dictPropInfo == null)
                {
                    List<PulserSettingInfo> propInfoList = null;
                    propInfoList = PulserSettingInfo.CreateListOfPulserProperties(this);
                    m_dictPropInfo = new Dictionary<string, PulserSettingInfo>();
                    foreach (PulserSettingInfo pi in propInfoList)
                    {
                        // Dictionary.Add throws ArgumentException on a duplicate key, so each
                        // descriptor in the list must have a distinct SettingName or the first
                        // access fails.
                        m_dictPropInfo.Add(pi.SettingName, pi);
                    }
                }
                return m_dictPropInfo;
            }
        }

        /// <summary>
        /// Returns null for a name with no descriptor. Otherwise the descriptor computes the value
        /// for the requested role from this instance, with 0 passed as its last argument.
        /// </summary>
        public override object GetPulserPropertyValue(String propertyNamePrefix, PulserPropertyRole role)
        {
            object retVal = null; // null means unsupported property
            PulserSettingInfo psInfo = GetPulserSettingInfo(propertyNamePrefix); 
            if (psInfo != null)
            {
                retVal = psInfo.GetPropertyValue(this, role, 0);
            }
            return retVal;
        }
        /// <summary>
        /// An unknown name gives false. A known name still has to pass the descriptor's own
        /// IsPropertySupported check against this instance.
        /// </summary>
        public override bool IsPulserSettingSupported(String propertyNamePrefix)
        {
            bool retVal = false;
            PulserSettingInfo psInfo = GetPulserSettingInfo(propertyNamePrefix);
            if (psInfo != null)
            {
                retVal = psInfo.IsPropertySupported(this);
            }
            return retVal;
        }
        /// <summary>
        /// The parameter must equal a SettingName exactly, and the default string comparer is
        /// ordinal and case-sensitive, so "gainmax" does not find "GainMax". A miss returns null
        /// instead of throwing, which is why callers that dereference the result rely on the name
        /// being registered.
        /// </summary>
        public override PulserSettingInfo GetPulserSettingInfo(String propertyNamePrefix)
        {
            PulserSettingInfo retVal = null;
            if (this.PulserPropertyInfoDictionary.ContainsKey(propertyNamePrefix))
            {
                retVal = this.PulserPropertyInfoDictionary[propertyNamePrefix];
            }
            return retVal;
        }

        /// <summary>
        /// Applies an inclusive range of 0 to maxValue only when the descriptor's type is ENUM; a
        /// descriptor of any other type returns without a check. The upper bound comes from the
        /// caller, not from the descriptor. The name must be registered, because the descriptor is
        /// dereferenced without a null test. Example: with maxValue 3, the value 3 passes, 4 throws
        /// INDEX_OOR reporting max 3, and -1 throws reporting min 0.
        /// </summary>
        private void testNewValueForEnumSetting(String settingName, int value, int maxValue)
        {

            PulserSettingInfo psInfo = GetPulserSettingInfo(settingName);
            if (psInfo.DataType == PulserPropertyDataType.ENUM)
            {
                int valueMax = maxValue;
                int valueMin = 0;
                if (value > valueMax)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INDEX_OOR, 
                        string.Format("Error: Setting '{0}' cannot be set to {1} because the max allowed value is {2}", settingName, value, valueMax)
                        );
                }
                if (value < valueMin)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INDEX_OOR, 
                        string.Format("Error: Setting '{0}' cannot be set to {1} because the min allowed value is {2}", settingName, value, valueMin)
                        );
                }
            }
        }
        /// <summary>
        /// Only INTEGER and ENUM settings are accepted. Only INTEGER settings are range-checked
        /// against DirectValueMin and DirectValueMax, with both bounds inclusive.
        /// </summary>
        private void testNewValueForSetting(String settingName, int value)
        {
            // The name must be registered, because the descriptor is dereferenced directly. ENUM
            // values get past this method unchecked for range, so callers that need a bound for
            // them use testNewValueForEnumSetting.
            PulserSettingInfo psInfo = GetPulserSettingInfo(settingName);
            // A DOUBLE, BOOLEAN or array setting reaching the int overload throws BAD_TYPE and
            // reports the actual type in the message.
            if (psInfo.DataType != PulserPropertyDataType.INTEGER && psInfo.DataType != PulserPropertyDataType.ENUM)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.BAD_TYPE, 
                    string.Format("Error: setting '{0}' is not of integer type.  Instead it is a '{1}'", settingName, psInfo.DataType.ToString())
                    ); //Unexpected type
            }
            if (psInfo.DataType == PulserPropertyDataType.INTEGER )
            {
                // The descriptor's bounds are cast to int before the comparison. Example: with
                // DirectValueMin 0 and DirectValueMax 100, the value 100 passes and 101 throws
                // INDEX_OOR.
                int valueMax = (int)psInfo.DirectValueMax;
                int valueMin = (int)psInfo.DirectValueMin;
                if (value > valueMax)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INDEX_OOR, 
                        string.Format("Error: Setting '{0}' cannot be set to {1} because the max allowed value is {2}", settingName, value, valueMax)
                        );
                }
                if (value < valueMin)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INDEX_OOR, 
                        string.Format("Error: Setting '{0}' cannot be set to {1} because the min allowed value is {2}", settingName, value, valueMin)
                        );
                }
            }
        }
        /// <summary>
        /// C# overload resolution picks this version only when the argument's static type is
        /// double, so an int argument goes to the int overload even for a DOUBLE setting and fails
        /// there with BAD_TYPE. A NaN value passes both range tests, since every comparison with
        /// NaN is false.
        /// </summary>
        private void testNewValueForSetting(String settingName, double value)
        {
            PulserSettingInfo psInfo = GetPulserSettingInfo(settingName);
            if (psInfo.DataType != PulserPropertyDataType.DOUBLE)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.BAD_TYPE, 
                    string.Format("Error: setting '{0}' is not of double type.  Instead it is a '{1}'", settingName, psInfo.DataType.ToString())
                    ); //Unexpected type
            }
            // Both bounds are inclusive. Example: with min 0.5 and max 10.0, the value 10.0 passes
            // and 10.01 throws INDEX_OOR.
            double valueMax = (double)psInfo.DirectValueMax;
            double valueMin = (double)psInfo.DirectValueMin;
            if (value > valueMax)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INDEX_OOR, 
                    string.Format("Error: Setting '{0}' cannot be set to {1} because the max allowed value is {2}", settingName, value, valueMax)
                    );
            }
            if (value < valueMin)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INDEX_OOR, 
                    string.Format("Error: Setting '{0}' cannot be set to {1} because the min allowed value is {2}", settingName, value, valueMin)
                    );
            }
        }
        /// <summary>
        /// Checks only the index range from 0 to the descriptor's IndexMax, both inclusive; the
        /// data type is not looked at. Example: with IndexMax 7, index 7 passes, while 8 and -1
        /// throw INDEX_OOR with different messages.
        /// </summary>
        private void testNewValueForIndexSetting(String settingName, int index)
        {
            PulserSettingInfo psInfo = GetPulserSettingInfo(settingName);
            int indexMax = psInfo.IndexMax;
            if (0 > index)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INDEX_OOR, 
                    string.Format("Error: Setting '{0}' is an index value that cannot be set to {1} because negative values are not allowed", settingName, index)
                    );
            }
            if (index > indexMax)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INDEX_OOR, 
                    string.Format("Error: Setting '{0}' is an index value that cannot be set to {1} because the maximum index is {2}", settingName, index, indexMax)
                    );
            }
        }
        /// <summary>
        /// Only the type is checked. Any UInt32 value is accepted for a BOOLEAN setting.
        /// </summary>
        private void testNewValueForBooleanSetting(String settingName, UInt32 value)
        {
            PulserSettingInfo psInfo = GetPulserSettingInfo(settingName);
            if (psInfo.DataType != PulserPropertyDataType.BOOLEAN)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.BAD_TYPE, 
                    string.Format("Error: setting '{0}' is not of boolean type.  Instead it is a '{1}'", settingName, psInfo.DataType.ToString())
                    ); //Unexpected type
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive: only the strings true and false are accepted, so
        /// "True", "1" or " true" throw. Every parse failure in this family of helpers throws
        /// ERROR_CODE.USB_TRANS_FAIL, and that aborts the JSON load in readProperty.
        /// </summary>
        bool getBool(String propName, String propValue) 
        {
            bool result ; 
            switch (propValue)
            {
                case "true": result = true; break;
                case "false": result = false; break;
                default: throw new ExceptionZALRAVEXDotNET(ERROR_CODE.USB_TRANS_FAIL, "Expected value for prop "+ propName + " to be 'true' or 'false'.  Instead was :" + propValue);
            }
            return result;
        }
        /// <summary>
        /// Parses with the fixed en-US culture, so '.' is always the decimal point and ',' the
        /// thousands separator whatever the machine's culture. Surrounding spaces, a sign and an
        /// exponent are allowed, so " -1.5e3 " gives -1500. Thousands separators are accepted here,
        /// but getDoubleArray splits on commas first, so "1,000" in an array becomes two elements,
        /// 1 and 0.
        /// </summary>
        double getDouble(String propName, String propValue)
        {
            double result;
            CultureInfo myculture = new CultureInfo("en-US");
           
            bool success = double.TryParse(propValue, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
                               NumberStyles.AllowLeadingSign |
                               NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
                               myculture, out result);

            if (!success)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.USB_TRANS_FAIL, "Could not parse '" + propValue + "' as a double in prop: " + propName);
            }
            return result;
        }
        /// <summary>
        /// Uses int.TryParse with the default integer style and the thread's current culture,
        /// unlike getDouble. Surrounding whitespace and a leading sign are accepted; "3.0", "1,000"
        /// or a value outside the Int32 range fail and throw.
        /// </summary>
        int getInt(String propName, String propValue)
        {
            int result;
            bool success = int.TryParse(propValue , out result);
            if (!success)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.USB_TRANS_FAIL, "Could not parse '" + propValue + "' as a int in prop: " + propName);
            }
            return result;
        }
        /// <summary>
        /// Splits on every comma without trimming or dropping empty entries, and converts each
        /// piece with getDouble. Example: "10, 20.5" gives [10, 20.5], because getDouble accepts
        /// the leading space. An empty string or a trailing comma produces an empty piece that
        /// fails to parse, so the whole array throws and nothing is stored.
        /// </summary>
        private double[] getDoubleArray(String propName, String propValue)
        {
            double[] results;
            String[] values = propValue.Split(',');
            // LINQ Count on an array returns the same number as values.Length.
            int values_count = values.Count<string>();
            results = new double[values_count];
            for (int i = 0; i < values_count; i++)
            {
                results[i] = getDouble(propName, values[i]);
            }
            return results;
        }
        /// <summary>
        /// Pieces keep their whitespace, so "a, b" yields "a" and " b". String.Split always returns
        /// at least one element, so an empty input gives one empty string, never an empty array;
        /// the [0] index used by the single-string settings below relies on this.
        /// </summary>
        private String[] getStringArray(String propName, String propValue)
        {
            String[] results = propValue.Split(',');
            return results;
        }

        /// <summary>
        /// Equal only when the lengths match and each pair of elements is equal by ==. Both arrays
        /// must be non-null, since Length is read from each. An array containing NaN never equals
        /// anything, because NaN != NaN.
        /// </summary>
        private bool arraysEqual(double[] A, double[] B)
        {
            bool retVal = true;
            if (A.Length != B.Length)
            {
                retVal = false;
            }
            else
            {
                for (int i = 0; i < A.Length; i++)
                {
                    if (A[i] != B[i])
                    {
                        retVal = false;
                        break;
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// The string == operator compares contents ordinally and is case-sensitive, so separately
        /// split copies of the same text compare equal.
        /// </summary>
        private bool arraysEqual(String[] A, String[] B)
        {
            bool retVal = true;
            if (A.Length != B.Length)
            {
                retVal = false;
            }
            else
            {
                for (int i = 0; i < A.Length; i++)
                {
                    if (A[i] != B[i])
                    {
                        retVal = false;
                        break;
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Routes one name/value pair into device state through an if-else chain, where the first
        /// matching branch wins. Some branches compare against the current value and call
        /// sendStatusChange only on a real change. Others assign without any notification. A parse
        /// failure throws before anything is assigned, so the field keeps its old value and the
        /// name is not recorded. A name that matches no branch is logged and skipped.
        /// </summary>
        private void setPropertyInfo(String propName, String propValue)
        {
            double new_double_val;
            int new_int_val;
            bool new_bool_val;
            double[] new_double_array;
            String[] new_string_array;
            String new_String_val;
            bool success = true;
            // Comment and Version are only logged, but success stays true, so they are still added
            // to m_jsonPropNamesSet.
            if (propName == "Comment")
            {
                JSRDotNET_Logger.logstrSignificant(string.Format("JSON File Comment '{0}'", propValue));
            }

            else if (propName == "Version")
            {
                JSRDotNET_Logger.logstrSignificant(string.Format("JSON File Version '{0}'", propValue));
            }
            else if (propName == CustomSettingName_MaxRcvrGain)
            {
                // The value goes through the MaxRcvrGain property rather than a field, and this
                // branch sends no status change itself.
                new_double_val = getDouble(propName, propValue);
                if (new_double_val != this.MaxRcvrGain)
                {
                    this.MaxRcvrGain = new_double_val;
                }
            }
            else if (propName == CustomSettingName_MinRcvrGain)
            {
                new_double_val = getDouble(propName, propValue);
                if (new_double_val != this.MinRcvrGain)
                {
                    this.MinRcvrGain = new_double_val;
                }
            }
            else if (propName == "GainStepSize")
            {
                // The comparison is exact, so "1" and "1.00" parse to the same double and the
                // second sends no notification.
                new_double_val = getDouble(propName, propValue);
                if (new_double_val != this.m_GainStepSize)
                {
                    this.m_GainStepSize = new_double_val;
                    sendStatusChange("GainStepSize", new_double_val, PulserPropertyDataType.DOUBLE);
                }
            }
            else if (propName == "GainStepSizeSupported")
            {
                // The capability flags, index maxima and value tables from here on are overwritten
                // unconditionally and raise no status change.
                m_GainStepSizeSupported = getBool(propName, propValue);
            }
            else if (propName == "GainIndexSupported")
            {
                m_GainIndexSupported = getBool(propName, propValue);
            }
            else if (propName == "GainIndexMax")
            {
                m_GainIndexMax = getInt(propName, propValue);
            }
            else if (propName == "GainValues")
            {
                m_GainValues = getDoubleArray(propName, propValue);
            }
            else if (propName == "ReceiverModeEchoSupported")
            {
                new_bool_val = getBool(propName, propValue);
                if (new_bool_val != m_ReceiverModeEchoSupported)
                {
                    m_ReceiverModeEchoSupported = new_bool_val;
                }
            }
            else if (propName == "ReceiverModeThruSupported")
            {
                new_bool_val = getBool(propName, propValue);
                if (new_bool_val != m_ReceiverModeThruSupported)
                {
                    m_ReceiverModeThruSupported = new_bool_val;
                }
            }
            else if (propName == "ReceiverModeBothSupported")
            {
                m_ReceiverModeBothSupported = getBool(propName, propValue);
            }
            else if (propName == "LowPassFilterIndexMax")
            {
                new_int_val = getInt(propName, propValue);
                if (new_int_val != m_LowPassFilterIndexMax)
                {
                    // This one is special, because we have to remap the values for the incoming indicies.
                    // We expect that later in the process the gui will call OnFilterChange with an index to the high pass filter.
                    // without sorting then mapping the values in the table, remapping causes the value to shift ( for aliasing )
                    // and the UI to be not set to the right value ( for aliasing ).  then, users cant set the LPF to a new value.
                    // for the time being, the reason that this isnt an issue is that we dont call our sendstatuschange functions
                    // for the initiialization of special values that we want to remap ( like Low Pass filter. )
                    m_LowPassFilterIndexMax = new_int_val;
                }
            }
            else if (propName == "LowPassFilterValues")
            {
                // SortAndMap gets the newly parsed array and fills m_arrLPFIndexRemap through its
                // out parameter. The remap is rebuilt every time this name arrives, even if the
                // values match the old ones.
                m_LowPassFilterValues = getDoubleArray(propName, propValue);
                SortAndMap(m_LowPassFilterValues, out m_arrLPFIndexRemap);
            }
            else if (propName == "HighPassFilterIndexMax")
            {
                m_HighPassFilterIndexMax = getInt(propName, propValue);
            }
            else if (propName == "HighPassFilterValues")
            {
                m_HighPassFilterValues = getDoubleArray(propName, propValue);
                // The high-pass table gets the same treatment, producing m_arrHPFIndexRemap.
                SortAndMap(m_HighPassFilterValues, out m_arrHPFIndexRemap);
            }
            else if (propName == "TriggerEdgePolaritySupported")
            {
                m_TriggerEdgePolaritySupported = getBool(propName, propValue);
            }
            else if (propName == "PulseRepetitionFrequencyMax")
            {
                new_double_val = getDouble(propName, propValue);
                if (new_double_val != m_PulseRepetitionFrequencyMax)
                {
                    m_PulseRepetitionFrequencyMax = getDouble(propName, propValue);
                    // The receiver's maximum pulse repetition frequency is kept equal to the
                    // pulser's maximum. The notification carries the value that was just parsed.
                    m_RcvrPulseRepetitionFrequencyMax = m_PulseRepetitionFrequencyMax;
                    sendStatusChange("PulseRepetitionFrequencyMax", new_double_val, PulserPropertyDataType.DOUBLE);
                }
            }
            else if (propName == "PulseRepetitionFrequencyMin")
            {
                new_double_val = getDouble(propName, propValue);
                if (new_double_val != m_PulseRepetitionFrequencyMin)
                {
                    m_PulseRepetitionFrequencyMin = getDouble(propName, propValue);
                    sendStatusChange("PulseRepetitionFrequencyMin", new_double_val, PulserPropertyDataType.DOUBLE);
                }
            }
            else if (propName == "PulseRepetitionFrequencyIndexSupported")
            {
                m_PulseRepetitionFrequencyIndexSupported = getBool(propName, propValue);
            }
            else if (propName == "PulseRepetitionFrequencyIndexMax")
            {
                m_PulseRepetitionFrequencyIndexMax = getInt(propName, propValue);
            }
            else if (propName == "PulseRepetitionFrequencyValues")
            {
                m_PulseRepetitionFrequencyValues = getDoubleArray(propName, propValue);
            }
            else if (propName == "PulseRepetitionFrequencyNumerator")
            {
                m_PulseRepetitionFrequencyNumerator = getInt(propName, propValue);
            }
            else if (propName == "HVSupplySupported")
            {
                m_HVSupplySupported = getBool(propName, propValue);
            }
            else if (propName == "HVSupplyMin")
            {
                new_double_val = getDouble(propName, propValue);
                if (new_double_val != m_HVSupplyMin)
                {
                    m_HVSupplyMin = getDouble(propName, propValue);
                    // Here the notification name is propName itself, HVSupplyMin, and the same
                    // holds for HVSupplyMax below.
                    sendStatusChange(propName, new_double_val, PulserPropertyDataType.DOUBLE);
                }
            }
            else if (propName == "HVSupplyMax")
            {
                new_double_val = getDouble(propName, propValue);
                if (new_double_val != m_HVSupplyMax)
                {
                    m_HVSupplyMax = getDouble(propName, propValue);
                    sendStatusChange(propName, new_double_val, PulserPropertyDataType.DOUBLE);
                }
            }

            else if (propName == CustomSettingName_MinPulserGain)
            {
                new_double_val = getDouble(propName, propValue);
                if (new_double_val != m_MinPulserGain)
                {
                    // The notification is for GainMin and sends this.GainMin, the property's value
                    // after the field changed, not the raw number from the file.
                    m_MinPulserGain = new_double_val;
                    this.sendStatusChange("GainMin", this.GainMin, PulserPropertyDataType.DOUBLE);
                }
            }
            else if (propName == CustomSettingName_MaxPulserGain)
            {
                new_double_val = getDouble(propName, propValue);
                if (new_double_val != m_MaxPulserGain)
                {
                    m_MaxPulserGain = new_double_val;
                    this.sendStatusChange("GainMax", this.GainMax, PulserPropertyDataType.DOUBLE);
                }
            }
            else if (propName == CustomSettingName_PulserGainVariance)
            {
                new_double_val = getDouble(propName, propValue);
                if (new_double_val != m_PulserGainVariance)
                {
                    // A variance change can move both gain limits, so both GainMin and GainMax are
                    // re-sent.
                    m_PulserGainVariance = new_double_val;
                    this.sendStatusChange("GainMin", this.GainMin, PulserPropertyDataType.DOUBLE);
                    this.sendStatusChange("GainMax", this.GainMax, PulserPropertyDataType.DOUBLE);
                }
            }

            else if (propName == CustomSettingName_MinRcvrGain)
            {
                new_double_val = getDouble(propName, propValue);
                if (new_double_val != m_MinRcvrGain)
                {
                    m_MinRcvrGain = new_double_val;
                    this.sendStatusChange("GainMin", this.GainMin, PulserPropertyDataType.DOUBLE);
                }
            }
            else if (propName == CustomSettingName_MaxRcvrGain)
            {
                new_double_val = getDouble(propName, propValue);
                if (new_double_val != m_MaxRcvrGain)
                {
                    m_MaxRcvrGain = new_double_val;
                    this.sendStatusChange("GainMax", this.GainMax, PulserPropertyDataType.DOUBLE);
                }
            }
            else if (propName == CustomSettingName_RcvrGainVariance)
            {
                new_double_val = getDouble(propName, propValue);
                if (new_double_val != m_RcvrGainVariance)
                {
                    // Like the pulser variance, this can move both limits, so both are reported.
                    m_RcvrGainVariance = new_double_val;
                    this.sendStatusChange("GainMin", this.GainMin, PulserPropertyDataType.DOUBLE);
                    this.sendStatusChange("GainMax", this.GainMax, PulserPropertyDataType.DOUBLE);
                }
            }


            else if (propName == "HVSupplyIndexSupported")
            {
                m_HVSupplyIndexSupported = getBool(propName, propValue);
            }
            else if (propName == "HVSupplyIndexMax")
            {
                m_HVSupplyIndexMax = getInt(propName, propValue);
            }
			else if (propName == "HVSupplyValues")
			{
				m_HVSupplyValues = getDoubleArray(propName, propValue);
			}
            else if (propName == "DampingIndexSupported")
            {
                m_DampingIndexSupported = getBool(propName, propValue);
            }
            else if (propName == "DampingIndexMax")
            {
                new_int_val = getInt(propName, propValue);
                if (new_int_val != m_DampingIndexMax)
                {
                    // An index maximum is announced with the INTEGER type, unlike the silent index
                    // maxima earlier in the chain.
                    m_DampingIndexMax = new_int_val;
                    sendStatusChange(propName, new_int_val, PulserPropertyDataType.INTEGER);
                }
            }
            else if (propName == "DampingValues")
            {
                new_double_array = getDoubleArray(propName, propValue);
                // arraysEqual reads m_DampingValues.Length, so the field must already hold an
                // array when this name arrives.
                if (!arraysEqual(new_double_array, m_DampingValues))
                {
                    m_DampingValues = getDoubleArray(propName, propValue);
                    // The new table is announced first and then the current DampingIndex, so
                    // listeners re-read the selected index against the new table.
                    sendStatusChange(propName, new_double_array, PulserPropertyDataType.DOUBLE_ARRAY);
                    sendStatusChange("DampingIndex", DampingIndex, PulserPropertyDataType.INTEGER);
                }
            }
            else if (propName == "PulseEnergyIndexSupported")
            {
                new_bool_val = getBool(propName, propValue);
                if (new_bool_val != m_PulseEnergyIndexSupported)
                {
                    m_PulseEnergyIndexSupported = getBool(propName, propValue);
                    // Notifies with the BOOLEAN type only when the flag actually flips.
                    sendStatusChange(propName, new_bool_val, PulserPropertyDataType.BOOLEAN);
                }
            }
            else if (propName == "PulseEnergyIndexMax")
            {
                new_int_val = getInt(propName, propValue);
                if (new_int_val != m_PulseEnergyIndexMax)
                {
                    m_PulseEnergyIndexMax = getInt(propName, propValue);
                    sendStatusChange(propName, new_int_val, PulserPropertyDataType.INTEGER);
                }
            }
            else if (propName == "PulseEnergyValueNames")
            {
                new_string_array = getStringArray(propName, propValue);
                if (!arraysEqual(new_string_array, m_PulseEnergyValueNames))
                {
                    m_PulseEnergyValueNames = getStringArray(propName, propValue);
                    // Mirrors the damping table: the names are sent as STRING_ARRAY, then the
                    // current PulseEnergyIndex is re-sent.
                    sendStatusChange(propName, new_string_array, PulserPropertyDataType.STRING_ARRAY);
                    sendStatusChange("PulseEnergyIndex", PulseEnergyIndex, PulserPropertyDataType.INTEGER);
                }
            }
            else if (propName == "TriggerSourceExternalSupported")
            {
                m_TriggerSourceExternalSupported = getBool(propName, propValue);
            }
            else if (propName == "TriggerSourceInternalSupported")
            {
                m_TriggerSourceInternalSupported = getBool(propName, propValue);
            }
            else if (propName == "TriggerSourceSlaveSupported")
            {
                m_TriggerSourceSlaveSupported = getBool(propName, propValue);
            }
            else if (propName == "MaxFrequency")
            {
                new_double_val = getDouble(propName, propValue);
                if (new_double_val != m_MaxFrequency)
                {
                    m_MaxFrequency = getDouble(propName, propValue);
                    sendStatusChange(propName, new_double_val, PulserPropertyDataType.DOUBLE);
                }
            }
            else if (propName == "TriggerImpedanceSupported")
            {
                m_TriggerImpedanceSupported = getBool(propName, propValue);
            }
            else if (propName == "PulserImpedanceSupported")
            {
                m_PulserImpedanceSupported = getBool(propName, propValue);
            }
            else if (propName == "Info")
            {
            }
            else if (propName == "LEDBlinkModeIndexSupported")
            {
                m_LEDBlinkModeIndexSupported = getBool(propName, propValue);
            }
            else if (propName == "LEDBlinkModeIndexMax")
            {
                m_LEDBlinkModeIndexMax = getInt(propName, propValue);
            }
            else if (propName == "LEDBlinkModeValues")
            {
                m_LEDBlinkModeValues = getStringArray(propName, propValue);
            }
            else if (propName == "PulserTriggerCountSupported")
            {
                m_PulserTriggerCountSupported = getBool(propName, propValue);
            }
            else if (propName == "HVSupplyEnableSupported")
            {
                m_HVSupplyEnableSupported = getBool(propName, propValue);
            }
            else if (propName == "PulserModel")
            {
                // propValue is already a string, so ToString returns the same text and this stores
                // it unchanged.
                new_String_val = propValue.ToString();
                if (new_String_val != m_strPulserModel)
                {
                    m_strPulserModel = new_String_val;
                    sendStatusChange(propName, new_String_val, PulserPropertyDataType.STRING);
                }
            }
            else if (propName == "VoltageNames")
            {
                m_voltageNames = getStringArray(propName, propValue);
            }
            else if (propName == "VoltageMulipliers")
            {
                m_voltageMultipliers = getDoubleArray(propName, propValue);
            }
            else if (propName == "BoardRev")
            {
                // Only the text before the first comma is kept. "A,B" stores "A" and an empty
                // value stores an empty string; the index cannot fail, because Split always
                // returns at least one element.
                m_strBoardRev = getStringArray(propName, propValue)[0];
            }

            else if (propName == CustomSettingName_Model)
            {
                m_strModel = getStringArray(propName, propValue)[0];
            }
            else if (propName == "ReceiverModelName")
            {
                m_strReceiverModel = getStringArray(propName, propValue)[0];
            }
            else if (propName == CustomSettingName_LEDConfiguration)
            {
                // Only the desired LED configuration is stored here; nothing in this method
                // applies it to the device.
                m_iDesiredLEDConfig = getInt(propName, propValue);
            }
            else if (propName == CustomSettingName_BridgeCntlWidth || 
                propName == CustomSettingName_SwitchCntlWidth)
            {
            }
            else if (propName.Contains("Extra_"))
            {// Config param for debugging GUI
                // Any name containing "Extra_" anywhere reaches this branch, but only if no
                // earlier branch matched it. The dictionary is created on first use.
                if (m_ExtraParameters == null) 
                {
                    m_ExtraParameters = new Dictionary<String, String>();
                }
                // Dictionary.Add throws ArgumentException if the key already exists, and this
                // method only ever adds entries, so a repeated Extra_ name throws.
                m_ExtraParameters.Add(propName, propValue);
            }
            else if (propName == CustomSettingName_PulserEnergyCapacitorValues)
            {
                m_pulserEnergyCapacitorValues = getDoubleArray(propName, propValue);
            }
            else if (propName == CustomSettingName_PulserMaximumPowerDissipation)
            {
                m_pulserMaximumPowerDissipation = getDouble(propName, propValue);
            }
            else if (propName == CustomSettingName_PulserMaxPRFs)
            {
                m_pulserMaxPRFs = getDoubleArray(propName, propValue);
            }
            else if (propName == CustomSettingName_RcvrHVCutoff)
            {
                // The parsed value is scaled by 65536 / DEFAULT_RECEIVER_HV_MIN and truncated
                // toward zero by the int cast. Example: a value equal to DEFAULT_RECEIVER_HV_MIN
                // stores 65536, and half of it stores 32768.
                this.HV_Supply_Cutoff = (int)(65536 * getDouble(propName, propValue) / DEFAULT_RECEIVER_HV_MIN);
            }

            else if (propName == CustomSettingName_RcvrHVCutoffDelay)
            {
                this.HV_Supply_Cutoff_Delay = getInt(propName, propValue);
            }
            else
            {
                // An unknown name is logged as a warning instead of thrown, so the rest of the
                // file still loads. It is also left out of m_jsonPropNamesSet.
                success = false;
                JSRDotNET_Logger.logstrSignificant("Warning: unidentified propname '" + propName + "' in json");
            }
            
            if (success)
            {
                // The array is copied into a list, the name is appended, and the list is converted
                // back to an array. Names keep their arrival order and duplicates are kept.
                // m_jsonPropNamesSet must be non-null, since the List constructor throws on null.
                List<String> newlist = new List<string>(m_jsonPropNamesSet);
                newlist.Add(propName);
                m_jsonPropNamesSet = newlist.ToArray();
            }
        }

        /// <summary>
        /// Reads exactly four tokens: PropertyName "name", a string, PropertyName "value", and a
        /// string. The caller must already have consumed the object's StartObject token and must
        /// consume its EndObject afterwards. Key order is fixed, and the value must be a JSON
        /// string: {"name":"HVSupplyMax","value":"400"} is accepted, while "value":400 is a number
        /// token and throws. Each failing Read throws, so the method only ever returns true.
        /// </summary>
        bool readProperty(JsonTextReader reader)
        {
            bool keeplooping = reader.Read();
            if (!keeplooping)
            {
               
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.USB_TRANS_FAIL, "JSON Parse unexpected EOF prev propname: " + m_strLastParsedPropertyName);
            }
            if (reader.TokenType != JsonToken.PropertyName)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.USB_TRANS_FAIL, "JSON Parse expected PropertyName prev propname: " + m_strLastParsedPropertyName);
            }
            if (reader.Value.ToString() != "name")
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.USB_TRANS_FAIL, "JSON Parse expected PropertyName 'name' prev propname: " + m_strLastParsedPropertyName);
            }
            keeplooping = reader.Read();
            if (!keeplooping)
            {
                
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.USB_TRANS_FAIL, "JSON Parse unexpected EOF prev propname: " + m_strLastParsedPropertyName);
            }
            if (reader.TokenType != JsonToken.String)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.USB_TRANS_FAIL, "JSON Parse expected string prev propname: " + m_strLastParsedPropertyName);
            }
            String thisPropName = reader.Value.ToString();
            // This name is stored before its value is parsed, so an error in the next object's
            // tokens can report the last name that was read.
            m_strLastParsedPropertyName = thisPropName;
            keeplooping = reader.Read();
            if (!keeplooping)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.USB_TRANS_FAIL, "JSON Parse unexpected EOF after propname: " + thisPropName);
            }
            if (reader.TokenType != JsonToken.PropertyName)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.USB_TRANS_FAIL, "JSON Parse expected PropertyName value in " + thisPropName);
            }
            if (reader.Value.ToString() != "value")
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.USB_TRANS_FAIL, "JSON Parse expected PropertyName 'value' after " + thisPropName);
            }
            keeplooping = reader.Read();
            if (!keeplooping)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.USB_TRANS_FAIL, "JSON Parse unexpected EOF after " + thisPropName);
            }
            if (reader.TokenType != JsonToken.String)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.USB_TRANS_FAIL, "JSON Parse expected string after " + thisPropName);
            }
            String value = reader.Value.ToString();
            // A parse error inside setPropertyInfo propagates from here unchanged, so one bad
            // value ends the whole JSON load.
            setPropertyInfo(thisPropName, value);
            return keeplooping;
        }

        public void readRcvrEEPromBytes(int eepromAddress, Byte[] bytes)
        {
            // Forwards the read to the parent device with code byte 38. The flag is true for
            // PulserReceiverIndex 0, and the receiver state is passed only when this instance is
            // primary.
            m_parentUsbDevice.do_EEPROM_transaction((byte)38, m_prId.PulserReceiverIndex == 0, eepromAddress, bytes, (m_bIsPrimary ? m_rcvrState : null));
            // Only a read of exactly 24 bytes at address 2024 is decoded into m_eepromValues. Any
            // other address or length returns only the raw bytes in the buffer.
            if (eepromAddress == 2024 && bytes.Length == 24)
            {
                m_eepromValues.fromBytes(bytes);
            }
        }
        public void readRpEEPromBytes(int eepromAddress, Byte[] bytes)
        {
            m_parentUsbDevice.do_EEPROM_transaction((byte)40, m_prId.PulserReceiverIndex == 0, eepromAddress, bytes, (m_bIsPrimary ? m_rcvrState : null));
            // Uses code byte 40. A buffer of 32 bytes or more read at address 2016 is also decoded
            // into m_rpEepromValues; here the length test is >=, not ==.
            if (eepromAddress == 2016 && bytes.Length >= 32)
            {
                m_rpEepromValues.fromBytes(bytes);
            }
        }
        public void writeRcvrEEPromByte(int eepromAddress, Byte b)
        {
            // Outside factory mode the write throws BAD_TYPE and nothing is sent to the device.
            if (m_bFactoryMode)
            {
                // The single byte is wrapped in a one-element buffer, and no receiver state is
                // passed for writes.
                Byte[] xmitbuf = { b };
                m_parentUsbDevice.do_EEPROM_transaction((byte)39, m_prId.PulserReceiverIndex == 0, eepromAddress, xmitbuf, null);
            }
            else
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.BAD_TYPE, "writeRcvrEEProm requires Factory Mode");
            }
        }
        public void writeRpEEPromByte(int eepromAddress, Byte b)
        {
            if (m_bFactoryMode)
            {
                Byte[] xmitbuf = { b };
                // Uses code byte 41 but otherwise behaves like the receiver byte write above.
                m_parentUsbDevice.do_EEPROM_transaction((byte)41, m_prId.PulserReceiverIndex == 0, eepromAddress, xmitbuf, null);

            }
            else
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.BAD_TYPE, "writeRpEEProm requires Factory Mode");
            }
        }

        public void writeRcvrEEPromRow(int eepromAddress, Byte[] bytes)
        {
            if (m_bFactoryMode)
            {
                // The low four bits of the address must be zero: 0x40 passes and 0x48 throws. The
                // length of the row buffer is not checked here.
                if (((eepromAddress) & 0x0F) != 0)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.BAD_TYPE, "writeRcvrEEPromRow requires address to be a 16-byte boundary");
                }
                m_parentUsbDevice.do_EEPROM_transaction((byte)39, m_prId.PulserReceiverIndex == 0, eepromAddress, bytes, null);
            }
            else
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.BAD_TYPE, "writeRcvrEEPromRow requires Factory Mode");
            }
        }

        public void writeRcvrHVLutCompressedBytes(int iOffset, Byte[] bytes)
        {
            if (m_bFactoryMode)
            {
                // Only offsets 0 and 16 are accepted; any other offset throws BAD_TYPE before
                // anything is sent.
                if (iOffset == 0 || iOffset == 16)
                {
                    var result = m_parentUsbDevice.do_EEPROM_transaction((byte)67, m_prId.PulserReceiverIndex == 0, iOffset, bytes, null);
                    // DONT WANT TO THROW EXCEPTION FOR THIS.  ItS TOOO NOISY FOR USER GIVEN HV that is unsupported
                    if (result == ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                    {
                        JSRDotNET_Logger.logstrSignificant(string.Format("writeRcvrHVLutCompressedBytes success. Offset: {0}", iOffset));                    
                    }
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.BAD_TYPE, "writeRcvrHVLutCompressedBytes requires iOffset to be zero or 16");
                }
            }
            else
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.BAD_TYPE, "PROPID_RCVR_HVLUT_CMPRS requires Factory Mode");
            }
        }

        /// <summary>
        /// Polls with code byte 44 every 10 ms until the returned status is nonzero. The check
        /// comes after each poll, and maxTries++ &gt; 50 first holds on the 52nd pass, so the wait
        /// is at least 52 sleeps, about 520 ms. A timeout is logged, with errMsgOnFailure in
        /// parentheses as a prefix, and then the loop ends without throwing. On that 52nd pass the
        /// timeout is logged even if that poll returned a nonzero status.
        /// </summary>
        public void waitForRcvrEEPromWriteToFinish(String errMsgOnFailure)
        {
            int maxTries = 0;
            uint status;
            int maxLoops = 50;
            do
            {
                Thread.Sleep(10);
                m_parentUsbDevice.do_GetSetInt_transaction(m_bIsPrimary, (byte)44, true, 0u, out status, null);
                if (maxTries++ > maxLoops) {
                    String errMsg = string.Format("({0}) ZALRAVEXHidPulserReceiver.writeEEPromJsonData timeout waiting for EEPROM (Json Header) write row to finish.", errMsgOnFailure);
                    JSRDotNET_Logger.logException(errMsg);
                    break;
                }
            } while (status == 0);
        }
    }
}

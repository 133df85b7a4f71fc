/*
 * Describes one named setting of a pulser/receiver object by reflecting over its public
 * properties: properties tagged with a PulserSettingAttribute contribute roles (direct value,
 * index, min, max, supported flags and so on) to the setting whose name the attribute carries.
 * ExtractPulserProperties finds the distinct setting names and builds one PulserSettingInfo per
 * name. The constructor groups that setting's properties by role, then derives a data type and a
 * bit-flag word from what it found. Later reads and writes invoke the cached getters and setters
 * on the stored receiver, so most members call into the receiver every time rather than caching
 * values.
 */
namespace ValroLio {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;

    /// <summary>
    /// One instance per setting name and receiver. The constructor is internal, so outside this
    /// assembly instances come from ExtractPulserProperties or CreateListOfPulserProperties.
    /// </summary>
    public class PulserSettingInfo {
        /// <summary>
        /// Flattens the dictionary from ExtractPulserProperties into a list, in whatever order the
        /// dictionary enumerates its values. Every call reflects over the receiver again and builds
        /// new instances.
        /// </summary>
        public static System.Collections.Generic.List<PulserSettingInfo> CreateListOfPulserProperties(IPulserReceiver pulserReceiver) {

            System.Collections.Generic.Dictionary<string, PulserSettingInfo> dictOfPulserProperties = PulserSettingInfo.ExtractPulserProperties(pulserReceiver);
            List<PulserSettingInfo> listOfPulserProperties = new List<PulserSettingInfo>();
            listOfPulserProperties.AddRange(dictOfPulserProperties.Values);
            return listOfPulserProperties;
        }
        /// <summary>
        /// Works in two passes. The first walks the properties of the receiver's runtime type and
        /// collects distinct setting names from their PulserSettingAttribute tags. The second
        /// builds one PulserSettingInfo per name, and each constructor reflects over the type again
        /// to gather that name's properties. A receiver with no tagged properties yields an empty
        /// dictionary.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, PulserSettingInfo> ExtractPulserProperties(IPulserReceiver pulserReceiver) {
            System.Collections.Generic.Dictionary<string, PulserSettingInfo> dictOfPulserSettings = new Dictionary<string, PulserSettingInfo>();

            List<string> listOfPPNames = new List<string>();


            // GetProperties() with no flags returns public instance and static properties, whereas
            // the constructor later looks only at public instance ones.
            System.Reflection.PropertyInfo[] methodInfos = pulserReceiver.GetType().GetProperties();


            object[] attrs;

            foreach (PropertyInfo methodInfo in methodInfos) {
                // The true argument also picks up attributes inherited from overridden base
                // properties.
                attrs = Attribute.GetCustomAttributes(methodInfo, typeof(PulserSettingAttribute), true);
                foreach (var attr in attrs) {
                    if (attr is PulserSettingAttribute) {
                        PulserSettingAttribute settingAttr = (PulserSettingAttribute)attr;
                        // Both branches break, so only the first PulserSettingAttribute on a
                        // property contributes a name here, though the constructor registers all
                        // of them. The Contains check keeps names unique, so the dictionary Add
                        // below cannot hit a duplicate key.
                        if (listOfPPNames.Contains(settingAttr.SettingName)) {
                            break;
                        } else {
                            listOfPPNames.Add(settingAttr.SettingName);
                            break;
                        }

                    }
                }

            }

            PulserSettingInfo pulserSetting;
            // Example: properties tagged Gain/DIRECT, Gain/MAX and Mode/INDEX give the name list
            // {Gain, Mode} and therefore two instances.
            foreach (string settingName in listOfPPNames) {
                pulserSetting = new PulserSettingInfo(pulserReceiver, settingName);
                dictOfPulserSettings.Add(settingName, pulserSetting);


            }


            return dictOfPulserSettings;
        }
        /// <summary>
        /// Builds the property name for this setting and a role through SettingRoleNames.SettingId,
        /// passing iEnumIndex (default -1) through unchanged. A blank result becomes an
        /// INVALID_ARGUMENT exception instead of being returned.
        /// </summary>
        public string getPulserPropertyName(PulserPropertyRole role, int iEnumIndex = -1) {
            SettingRoleNames.SettingId settingId = new SettingRoleNames.SettingId(SettingName, role, iEnumIndex);
            string strPropName = settingId.GetPropertyName();
            if (string.IsNullOrWhiteSpace(strPropName)) {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, string.Format("Unable to retrieve Property Name from: {0}:{1}", SettingName, role));
            }
            return strPropName;
        }
        /// <summary>
        /// Reverse of the name building: asks SettingRoleNames for the setting id behind a property
        /// name and splits it into setting name and role. The out values are assigned only on
        /// success, and a blank name throws INVALID_ARGUMENT, so callers never see unassigned
        /// outputs.
        /// </summary>
        public static void GetSettingNameAndRoleFromName(string strPropName, out string strSettingName, out PulserPropertyRole role) {
            SettingRoleNames.SettingId settingId = SettingRoleNames.GetSettingInfo(strPropName);

            if (!string.IsNullOrWhiteSpace(settingId.Name)) {
                strSettingName = settingId.Name;
                role = settingId.Role;
            } else {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, string.Format("Unable to retrieve Setting Info from: '{0}'", strPropName));
            }



        }
        /// <summary>
        /// Same construction as getPulserPropertyName, but static, without an enum index, and
        /// without the blank check. A blank or null result is therefore returned to the caller as
        /// is.
        /// </summary>
        public static string MakePropertyName(string strSettingName, PulserPropertyRole role) {
            SettingRoleNames.SettingId settingId = new SettingRoleNames.SettingId(strSettingName, role);
            string strPropName = settingId.GetPropertyName();
            return strPropName;
        }
        public string SettingName {
            get { return m_strSettingName; }
        }


        public PulserPropertyDataType DataType {
            get { return m_dataType; }
        }

        public int AttributeFlags {
            get { return m_iAttr; }
        }
        /// <summary>
        /// Decodes the flag word set by analyzeDatatypeAndAccessType. Bit 1 marks that some access
        /// exists, 8 the index form and 16 the direct form, so 25 means both, 9 index only and 17
        /// direct only. Example: flags 11 (9 plus read-only 3) pass the bit-1 test, fail 25, match
        /// 9 and give INDEX_ONLY. With bit 1 clear, as for flags holding only the factory bit 64,
        /// the result is UNSUPPORTED. With bit 1 set but neither 8 nor 16, it throws
        /// INTERNAL_SOFTWARE_FAULT.
        /// </summary>
        public PulserSettingAccessType AccessType {
            get {
                PulserSettingAccessType type = PulserSettingAccessType.UNSUPPORTED;
                if ((m_iAttr & 1) == 1) {
                    if ((m_iAttr & 25) == 25) {
                        type = PulserSettingAccessType.INDEX_AND_DIRECT;
                    } else if ((m_iAttr & 9) == 9) {
                        type = PulserSettingAccessType.INDEX_ONLY;
                    } else if ((m_iAttr & 17) == 17) {
                        type = PulserSettingAccessType.DIRECT_ONLY;
                    } else {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, string.Format("{0}: Access type is NONE", SettingName));
                    }
                }


                return type;
            }
        }
        /// <summary>
        /// Read-only means bits 1 and 2 together (3). Besides the flag from construction, the
        /// getter also counts a setting as read-only when it offers at most one choice: an index
        /// list with zero or one entries, max equal to min, or exactly one supported enum value
        /// (EnumValues is null rather than empty when none are). Example: min 5 and max 5 box to
        /// equal ints. The result is OR-ed into m_iAttr, so it sticks for later calls and for
        /// AccessType, and each evaluation may invoke several receiver getters.
        /// </summary>
        public bool IsReadOnly {
            get {
                if ((m_iAttr & 3) != 3) {
                    // && binds tighter than ||, so the three tests are independent alternatives,
                    // and a null list or null max simply fails its own test.
                    if ((this.IndexValues != null && this.IndexValues.Length <= 1) || (this.DirectValueMax != null && this.DirectValueMax.Equals(this.DirectValueMin) || this.EnumValues != null && this.EnumValues.Length <= 1)) {
                        m_iAttr |= 3;
                    }
                }
                return (m_iAttr & 3) == 3;

            }
        }
        /// <summary>
        /// Bit 64 is set in initializeDictionaryUsingReflection when any of this setting's
        /// attributes has IsFactoryProperty.
        /// </summary>
        public bool IsFactory {
            get { return (m_iAttr & 64) == 64; }
        }
        /// <summary>
        /// True only when bits 1, 2, 16 and 32 are all set (1+2+16+32 = 51).
        /// </summary>
        public bool IsVolatile {
            get { return (m_iAttr & 51) == 51; }
        }





        /// <summary>
        /// Returns a new list of the roles this setting has properties for, so callers cannot
        /// change the internal dictionary through it.
        /// </summary>
        public IEnumerable<PulserPropertyRole> ListOfRoles {
            get {
                List<PulserPropertyRole> listRoles = new List<PulserPropertyRole>();
                listRoles.AddRange(this.m_dictPropInfos.Keys);

                return listRoles;
            }
        }
        /// <summary>
        /// Flattens every role's list into one sequence. Roles with several entries (told apart by
        /// attribute IndexValue) contribute all of them.
        /// </summary>
        public IEnumerable<PropInfoRole> PropInfoRoles {
            get {
                List<PropInfoRole> listPropRoles = new List<PropInfoRole>();
                foreach (PulserPropertyRole key in this.m_dictPropInfos.Keys) {

                    List<PropInfoRole> listProps = this.m_dictPropInfos[key];

                    listPropRoles.AddRange(listProps);

                }
                return listPropRoles;
            }
        }




        /// <summary>
        /// Units come from the attribute on the DIRECT property when the direct form is supported,
        /// otherwise from the INDEXVALUES property when the index form is. Only the entry tagged
        /// IndexValue 0 is consulted. A missing INDEXVALUES role, or no supported form, leaves
        /// UNIT_NONE. Evaluating this calls the receiver's supported-check getters.
        /// </summary>
        public PROPERTY_UNITS Units {
            get {
                PROPERTY_UNITS units = PROPERTY_UNITS.UNIT_NONE;
                PulserPropertyRole roleToCheck = PulserPropertyRole.OTHER;
                PropInfoRole roleInfo = null;
                if (this.IsDirectPresentAndSupported) {
                    roleToCheck = PulserPropertyRole.DIRECT;
                } else if (this.IsIndexedPresentAndSupported) {
                    roleToCheck = PulserPropertyRole.INDEXVALUES;
                }
                if (roleToCheck != PulserPropertyRole.OTHER) {
                    roleInfo = getRoleInfo(roleToCheck);
                    if (roleInfo != null) {
                        units = roleInfo.Attributes.Units;
                    }
                }


                return units;
            }
        }
        /// <summary>
        /// Maps Units to display text. useShort picks symbols (J, μJ, Ω, V, W) and otherwise words
        /// (Joules, μJoules, Ohms, Volts, Watts). dB, Hz, KHz and MHz are the same in both forms,
        /// and UNIT_NONE or any unlisted unit gives an empty string.
        /// </summary>
        public string GetUnitsAsString(bool useShort = false) {

            string strUnit = "";
            if (useShort) {
                switch (this.Units) {
                    case PROPERTY_UNITS.UNIT_DB:
                        strUnit = "dB";
                        break;
                    case PROPERTY_UNITS.UNIT_HERTZ:
                        strUnit = "Hz";
                        break;
                    case PROPERTY_UNITS.UNIT_JOULES:
                        strUnit = "J";
                        break;
                    case PROPERTY_UNITS.UNIT_KILOHERTZ:
                        strUnit = "KHz";
                        break;
                    case PROPERTY_UNITS.UNIT_MEGAHERTZ:
                        strUnit = "MHz";
                        break;
                    case PROPERTY_UNITS.UNIT_MICROJOULES:
                        strUnit = "μJ";
                        break;
                    case PROPERTY_UNITS.UNIT_OHMS:
                        strUnit = "Ω";
                        break;
                    case PROPERTY_UNITS.UNIT_VOLTS:
                        strUnit = "V";
                        break;
                    case PROPERTY_UNITS.UNIT_WATTS:
                        strUnit = "W";
                        break;
                    case PROPERTY_UNITS.UNIT_NONE:
                    default:
                        strUnit = "";
                        break;
                }
            } else {
                switch (this.Units) {
                    case PROPERTY_UNITS.UNIT_DB:
                        strUnit = "dB";
                        break;
                    case PROPERTY_UNITS.UNIT_HERTZ:
                        strUnit = "Hz";
                        break;
                    case PROPERTY_UNITS.UNIT_JOULES:
                        strUnit = "Joules";
                        break;
                    case PROPERTY_UNITS.UNIT_KILOHERTZ:
                        strUnit = "KHz";
                        break;
                    case PROPERTY_UNITS.UNIT_MEGAHERTZ:
                        strUnit = "MHz";
                        break;
                    case PROPERTY_UNITS.UNIT_MICROJOULES:
                        strUnit = "μJoules";
                        break;
                    case PROPERTY_UNITS.UNIT_OHMS:
                        strUnit = "Ohms";
                        break;
                    case PROPERTY_UNITS.UNIT_VOLTS:
                        strUnit = "Volts";
                        break;
                    case PROPERTY_UNITS.UNIT_WATTS:
                        strUnit = "Watts";
                        break;
                    case PROPERTY_UNITS.UNIT_NONE:
                    default:
                        strUnit = "";
                        break;
                }
            }

            return strUnit;

        }


        /// <summary>
        /// Answers whether a role is usable right now. DIRECT and INDEX, and their *SUPPORTED
        /// roles, need both the base role registered and a readable *SUPPORTED property, whose bool
        /// result is returned. With no *SUPPORTED property the answer is false, unlike
        /// IsDirectPresentAndSupported and IsIndexedPresentAndSupported, which default to true.
        /// Other roles count as supported whenever they are registered.
        /// </summary>
        public bool IsRoleSupported(PulserPropertyRole role, int index = 0) {
            bool isRoleSupported = false;

            System.Reflection.MethodInfo checkMethod = null;

            switch (role) {
                case PulserPropertyRole.DIRECT:
                case PulserPropertyRole.DIRECTSUPPORTED:
                    checkMethod = GetRoleReadMethod(PulserPropertyRole.DIRECTSUPPORTED);
                    if (this.m_dictPropInfos.ContainsKey(PulserPropertyRole.DIRECT)
                        && checkMethod != null) {
                        //check if direct is supported

                        isRoleSupported = (bool)(checkMethod.Invoke(this.m_pulserReceiver, null));
                    }
                    break;
                case PulserPropertyRole.INDEX:
                case PulserPropertyRole.INDEXSUPPORTED:
                    checkMethod = GetRoleReadMethod(PulserPropertyRole.INDEXSUPPORTED);
                    if (this.m_dictPropInfos.ContainsKey(PulserPropertyRole.INDEX)
                        && checkMethod != null) {

                        // The cast requires the getter to return a bool; a null or another type
                        // throws.
                        isRoleSupported = (bool)(checkMethod.Invoke(this.m_pulserReceiver, null));
                    }
                    break;
                // For SPECIFICVALUESUPPORTED, index selects the entry whose attribute IndexValue
                // equals it. If the setting has no such role at all, every value counts as
                // supported. If the role exists but no entry matches index, the answer is false.
                // This is the same rule IsEnumValueSupported applies.
                case PulserPropertyRole.SPECIFICVALUESUPPORTED:
                    if (this.m_dictPropInfos.ContainsKey(role)) {

                        checkMethod = GetRoleReadMethod(role, index);
                        if (checkMethod != null) {

                            isRoleSupported = (bool)(checkMethod.Invoke(this.m_pulserReceiver, null));
                        }
                    } else {
                        isRoleSupported = true;
                    }
                    break;
                default:

                    isRoleSupported = this.m_dictPropInfos.ContainsKey(role);
                    break;
            }
            return isRoleSupported;
        }

        /// <summary>
        /// Finds the entry for role and index via getRoleInfo and returns its public getter. The
        /// result is null when there is no matching entry, the property can't be read, or the
        /// getter isn't public, since GetGetMethod() returns only public accessors. Most members
        /// below treat null as no value.
        /// </summary>
        public System.Reflection.MethodInfo GetRoleReadMethod(PulserPropertyRole role, int index = 0) {
            MethodInfo method = null;
            PropInfoRole roleInfo = getRoleInfo(role, index);
            if (roleInfo != null && roleInfo.PropInfo.CanRead) {
                method = roleInfo.PropInfo.GetGetMethod();
            }
            return method;
        }
        /// <summary>
        /// Write counterpart of GetRoleReadMethod: null when there is no matching entry, no setter,
        /// or only a non-public one.
        /// </summary>
        public System.Reflection.MethodInfo GetRoleWriteMethod(PulserPropertyRole role, int index = 0) {
            MethodInfo method = null;
            PropInfoRole roleInfo = getRoleInfo(role, index);
            if (roleInfo != null && roleInfo.PropInfo.CanWrite) {
                method = roleInfo.PropInfo.GetSetMethod();
            }
            return method;
        }
        /// <summary>
        /// Linear search of the role's list for the first entry whose attribute IndexValue equals
        /// index. With the default 0, plain calls only find entries tagged IndexValue 0. Entries
        /// tagged with other values are reached only by passing their value, as
        /// IsEnumValueSupported does.
        /// </summary>
        protected PropInfoRole getRoleInfo(PulserPropertyRole role, int index = 0) {
            PropInfoRole roleInfo = null;
            if (this.m_dictPropInfos.ContainsKey(role)) {
                System.Collections.Generic.List<PropInfoRole> listRoleProps = this.m_dictPropInfos[role];
                foreach (PropInfoRole currentRoleInfo in listRoleProps) {
                    if (currentRoleInfo.IndexValue == index) {
                        roleInfo = currentRoleInfo;
                        break;
                    }
                }
            }
            return roleInfo;
        }
        /// <summary>
        /// Uses the direct value when the direct form is supported, otherwise the entry at the
        /// current position in the index list. A current position of -1, or a missing list, yields
        /// null rather than an empty string. Non-null values are formatted by objectToString
        /// according to DataType.
        /// </summary>
        public string GetValueAsString() {
            string strValue = null;
            Object value = null;
            if (m_pulserReceiver == null) {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
            }

            if (this.IsDirectPresentAndSupported) {
                value = this.DirectValue;
            } else if (this.IsIndexedPresentAndSupported) {
                var listOfValues = this.IndexValues;
                if (listOfValues != null) {
                    var index = this.IndexValue;
                    if (index >= 0) {
                        value = listOfValues[index];
                    }
                }
            }
            if (value != null) {
                strValue = objectToString(value);
            }

            return strValue;
        }
        /// <summary>
        /// Formats the whole index list, one string per entry. The result is null when the index
        /// form is unsupported or the list can't be read, so a direct-only setting never gets an
        /// array here.
        /// </summary>
        public string[] GetValuesAsStrings() {
            string[] arrayOfValues = null;
            if (m_pulserReceiver == null) {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
            }
            if (this.IsIndexedPresentAndSupported) {
                var values = this.IndexValues;
                if (values != null) {
                    arrayOfValues = new string[values.Length];
                    for (int index = 0; index < values.Length; index++) {
                        arrayOfValues[index] = objectToString(values[index]);
                    }
                }
            }

            return arrayOfValues;
        }
        /// <summary>
        /// Unified view over both forms: ENUM settings and supported direct forms go through
        /// DirectValue, others through the index list at the current position. For an ENUM setting
        /// the direct path is taken even when the direct form is unsupported, and DirectValue then
        /// returns null.
        /// </summary>
        public object Value {
            get {


                if (m_pulserReceiver == null) {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
                }

                if (this.DataType == PulserPropertyDataType.ENUM || this.IsDirectPresentAndSupported) {
                    return this.DirectValue;
                } else if (this.IsIndexedPresentAndSupported) {
                    var indexVals = this.IndexValues;
                    return indexVals[IndexValue];
                }
                return null;
            }
            // Writing an indexed setting stores a position, not a value: GetNearestIndexValue
            // picks the first list entry not below value, and IndexValue writes that position.
            // Example: with list {1.0, 2.5, 5.0}, value 2.0 fails 2.0 <= 1.0 and passes 2.0 <=
            // 2.5, so position 1 is written and the receiver ends up at 2.5.
            set {
                if (m_pulserReceiver == null) {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
                }

                if (this.DataType == PulserPropertyDataType.ENUM || this.IsDirectPresentAndSupported) {
                    this.DirectValue = value;
                } else if (this.IsIndexedPresentAndSupported) {
                    var index = GetNearestIndexValue(value);
                    IndexValue = index;
                } else {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, "Cannot set Value for " + SettingName + " in " + m_pulserReceiver.Id.GetDescription());
                }
            }
        }
        /// <summary>
        /// The index form counts as supported when an INDEX property exists and either there is no
        /// INDEXSUPPORTED property or its getter returns true. A missing public getter or a
        /// non-bool result leaves the default of true.
        /// </summary>
        public bool IsIndexedPresentAndSupported {
            get {
                bool supportsIndex = false;
                if (this.m_dictPropInfos.ContainsKey(PulserPropertyRole.INDEX)) {
                    supportsIndex = true;
                    if (this.m_dictPropInfos.ContainsKey(PulserPropertyRole.INDEXSUPPORTED)) {
                        System.Reflection.MethodInfo check = GetRoleReadMethod(PulserPropertyRole.INDEXSUPPORTED, 0);

                        if (null != check) {
                            object support = check.Invoke(this.m_pulserReceiver, null);
                            if (support is bool) {
                                supportsIndex = (bool)support;

                            }
                        }
                    }
                }
                return supportsIndex;

            }
        }
        /// <summary>
        /// Accepts positions 0 through IndexMax inclusive. Example: IndexMax 4 gives true for 0 to
        /// 4 and false for 5 or -1. When IndexMax is -1 (no readable INDEXMAX), every position is
        /// rejected.
        /// </summary>
        public bool IsIndexValueSupported(int idx) {
            bool indexidx = false;
            if (m_pulserReceiver == null) {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
            }
            if (idx >= 0) {
                if (this.IsIndexedPresentAndSupported) {
                    int indexMax = this.IndexMax;
                    if (indexMax >= 0) {
                        indexidx = idx <= indexMax;
                    }
                }
            }
            return indexidx;
        }

        /// <summary>
        /// Reads the current position from the INDEX getter. -1 means the index form is
        /// unsupported, there is no public getter, or the getter didn't return an int.
        /// </summary>
        public int IndexValue {
            get {
                int index = -1; ;
                if (m_pulserReceiver == null) {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
                }
                if (IsIndexedPresentAndSupported) {

                    System.Reflection.MethodInfo method = GetRoleReadMethod(PulserPropertyRole.INDEX);
                    if (method != null) {
                        object value = method.Invoke(this.m_pulserReceiver, null);
                        if (value is int) {
                            index = (int)value;
                        }
                    }
                }


                return index;

            }
            // Writes are rejected with OPERATION_NOT_SUPPORTED when the index form is unsupported
            // or value exceeds IndexMax. If IndexMax is -1, every value from 0 up is rejected.
            // When the checks pass but INDEX has no public setter, nothing is written and no error
            // is raised.
            set {
                if (m_pulserReceiver == null) {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
                }
                if (IsIndexedPresentAndSupported && value <= IndexMax) {

                    MethodInfo method = GetRoleWriteMethod(PulserPropertyRole.INDEX);

                    if (method != null) {
                        method.Invoke(this.m_pulserReceiver, new object[] { value });
                    }


                } else {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, "Cannot set IndexValue for " + SettingName + " in " + m_pulserReceiver.Id.GetDescription());
                }


            }
        }
        /// <summary>
        /// Largest valid position as reported by the INDEXMAX getter, or -1 when unsupported,
        /// unreadable or not an int. IsIndexValueSupported and the IndexValue setter both depend on
        /// it.
        /// </summary>
        public int IndexMax {
            get {
                int index = -1;
                if (m_pulserReceiver == null) {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
                }
                if (this.IsIndexedPresentAndSupported) {

                    System.Reflection.MethodInfo method = GetRoleReadMethod(PulserPropertyRole.INDEXMAX);
                    if (method != null) {
                        object value = method.Invoke(this.m_pulserReceiver, null);
                        if (value is int) {
                            index = (int)value;
                        }
                    }
                }


                return index;
            }
        }
        /// <summary>
        /// Returns the first position whose listed value is greater than or equal to rawValue,
        /// which is one past the last value that is less. With values {1.0, 2.5, 5.0}: 2.5 gives 1,
        /// 0.5 gives 0, 6.0 gives 3.
        /// </summary>
        public int GetNearestIndexValue(Object rawValue) {



            int indexOfNearest = -1; ;


            Object[] values = this.IndexValues;
            int index;
            // The numeric searches assume the list is in ascending order and can return
            // values.Length (3 in the summary's example), which the IndexValue setter then checks
            // against IndexMax. Both operands are unboxed with explicit casts, so rawValue and the
            // list entries must be boxed as the cast type, for example a boxed double for a DOUBLE
            // setting.
            if (this.DataType == PulserPropertyDataType.DOUBLE) {
                for (index = 0; index < values.Length; index++) {
                    if ((double)rawValue <= (double)values[index]) {
                        break;
                    }
                }
                indexOfNearest = index;
            } else if (this.DataType == PulserPropertyDataType.BYTE ||
                this.DataType == PulserPropertyDataType.INTEGER
                ) {
                for (index = 0; index < values.Length; index++) {
                    if ((int)rawValue <= (int)values[index]) {
                        break;
                    }
                }
                indexOfNearest = index;
            } else {
                // Every other data type, STRING and ENUM included, needs an exact Equals match,
                // and with no match the result stays -1.
                for (index = 0; index < values.Length; index++) {
                    if (rawValue.Equals(values[index])) {
                        indexOfNearest = index;
                        break;
                    }
                }

            }


            return indexOfNearest;
        }
        /// <summary>
        /// Finds the .NET type behind the setting from AccessType. When a direct form exists, that
        /// is the DIRECT getter's return type; for index-only settings, it is the element type of
        /// the INDEXVALUES array. The result is null when the setting is unsupported or the getter
        /// is missing, and AccessType's exception case propagates.
        /// </summary>
        public System.Type GetReturnType() {
            System.Type returnType = null;
            System.Reflection.MethodInfo method = null;
            if (m_pulserReceiver == null) {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
            }
            switch (AccessType) {
                case PulserSettingAccessType.DIRECT_ONLY:
                case PulserSettingAccessType.INDEX_AND_DIRECT:
                    method = GetRoleReadMethod(PulserPropertyRole.DIRECT);
                    if (method != null) {
                        returnType = method.ReturnType;
                    }
                    break;
                case PulserSettingAccessType.INDEX_ONLY:
                    method = GetRoleReadMethod(PulserPropertyRole.INDEXVALUES);
                    if (method != null) {
                        returnType = method.ReturnType;
                        if (returnType.IsArray) {
                            returnType = returnType.GetElementType();
                        }
                    }
                    break;
                default:
                    break;
            }


            return returnType;
        }
        /// <summary>
        /// Lists the members of the setting's enum type that pass IsEnumValueSupported, in the
        /// order GetEnumValues returns them (sorted by underlying value). The (int) unboxing works
        /// for enums whose underlying type is int. Any exception in the process gives null, and so
        /// do an empty result and non-ENUM settings.
        /// </summary>
        public object[] EnumValues {
            get {
                object[] arrayOfValues = null;
                if (m_pulserReceiver == null) {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
                }
                if (this.DataType == PulserPropertyDataType.ENUM) {
                    try {
                        System.Type returnType = this.GetReturnType();
                        if (returnType != null && returnType.IsEnum) {
                            List<object> listOfValues = new List<object>();
                            Array values = returnType.GetEnumValues();

                            for (int i = 0; i < values.Length; i++) {



                                if (IsEnumValueSupported((int)values.GetValue(i))) {
                                    listOfValues.Add(values.GetValue(i));

                                }

                            }
                            if (listOfValues.Count > 0) {
                                arrayOfValues = listOfValues.ToArray();
                            }

                        }
                    } catch (System.Exception) {
                        arrayOfValues = null;
                    }
                }
                return arrayOfValues;
            }
        }
        /// <summary>
        /// idx is the enum member's integer value, matched against the IndexValue of the
        /// SPECIFICVALUESUPPORTED entries. Without that role, every non-negative value is
        /// supported. With it, a value that has no matching entry, no public getter or a non-bool
        /// result is unsupported. Example: entries tagged 0 and 2 make value 1 unsupported.
        /// </summary>
        public bool IsEnumValueSupported(int idx) {
            bool isValueSupported = false;
            object value = null;
            System.Reflection.MethodInfo method = null;
            if (m_pulserReceiver == null) {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
            }
            if (idx < 0) {
                return false;
            }


            if (m_dictPropInfos.ContainsKey(PulserPropertyRole.SPECIFICVALUESUPPORTED)) {
                method = GetRoleReadMethod(PulserPropertyRole.SPECIFICVALUESUPPORTED, idx);
                if (method != null) {

                    value = method.Invoke(m_pulserReceiver, new object[] { });

                    if (value != null && value is bool) {
                        isValueSupported = (bool)value;
                    }
                }
            } else {
                isValueSupported = true;
            }
            return isValueSupported;
        }
        /// <summary>
        /// Copies whatever array the INDEXVALUES getter returns into a new object[], boxing
        /// value-type elements, so callers can index it uniformly and the returned array is
        /// separate from the receiver's. The result is null when the form is unsupported, the
        /// getter is unreadable, or the value is not an array; an empty array stays empty.
        /// </summary>
        public object[] IndexValues {
            get {


                object[] arrayOfValues = null;
                if (m_pulserReceiver == null) {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
                }
                if (this.IsIndexedPresentAndSupported) {



                    System.Reflection.MethodInfo method = GetRoleReadMethod(PulserPropertyRole.INDEXVALUES);
                    if (method != null) {
                        object value = method.Invoke(this.m_pulserReceiver, null);
                        if (value != null && value.GetType().IsArray) {
                            Array arrayIndex = value as Array;
                            if (arrayIndex != null) {
                                arrayOfValues = new object[arrayIndex.Length];
                                for (int index = 0; index < arrayIndex.Length; index++) {
                                    arrayOfValues[index] = arrayIndex.GetValue(index);
                                }
                            }
                        }
                    }

                }
                return arrayOfValues;

            }
        }
        /// <summary>
        /// Mirror of IsIndexedPresentAndSupported for DIRECT and DIRECTSUPPORTED, plus a
        /// null-receiver check.
        /// </summary>
        public bool IsDirectPresentAndSupported {
            get {
                bool supportsDirect = false;
                if (m_pulserReceiver == null) {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
                }


                if (this.m_dictPropInfos.ContainsKey(PulserPropertyRole.DIRECT)) {
                    supportsDirect = true;
                    if (this.m_dictPropInfos.ContainsKey(PulserPropertyRole.DIRECTSUPPORTED)) {
                        System.Reflection.MethodInfo check = GetRoleReadMethod(PulserPropertyRole.DIRECTSUPPORTED, 0);

                        if (null != check) {
                            object support = check.Invoke(this.m_pulserReceiver, null);
                            if (support is bool) {
                                supportsDirect = (bool)support;

                            }
                        }
                    }
                }
                return supportsDirect;
            }
        }
        /// <summary>
        /// Null when the direct form is unsupported or DIRECT has no public getter; otherwise
        /// whatever the getter returns, boxed.
        /// </summary>
        public object DirectValue {
            get {

                Object value = null;

                if (m_pulserReceiver == null) {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
                }
                if (IsDirectPresentAndSupported) {
                    System.Reflection.MethodInfo method = GetRoleReadMethod(PulserPropertyRole.DIRECT);
                    if (method != null) {
                        value = method.Invoke(this.m_pulserReceiver, null);
                    }
                }

                return value;


            }
            // Every write is first checked by IsDirectValueValid, and a failed check throws
            // INVALID_VALUE. ENUM settings then look up the matching member of the return type and
            // write it, without checking IsDirectPresentAndSupported. Other types need the direct
            // form supported and otherwise throw OPERATION_NOT_SUPPORTED. A missing public setter
            // makes the write a silent no-op.
            set {
                if (m_pulserReceiver == null) {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
                }

                if (IsDirectValueValid(value)) {
                    if (DataType == PulserPropertyDataType.ENUM) {
                        var method = GetRoleWriteMethod(PulserPropertyRole.DIRECT);
                        if (method != null
                            && this.GetReturnType().IsEnum) {
                            // == on two object references compares identity, so matches usually
                            // come from the ToString comparison, which is case-sensitive. Example:
                            // a member named High matches the string "High" or that boxed member,
                            // and the setter is invoked with the member. A value matching no
                            // member writes nothing.
                            foreach (var enumValue in GetReturnType().GetEnumValues()) {
                                if (enumValue == value || enumValue.ToString() == value.ToString()) {
                                    method.Invoke(this.m_pulserReceiver, new object[] { enumValue });
                                }
                            }
                        }
                    } else if (IsDirectPresentAndSupported) {
                        System.Reflection.MethodInfo method = GetRoleWriteMethod(PulserPropertyRole.DIRECT);

                        if (method != null) {
                            method.Invoke(this.m_pulserReceiver, new object[] { value });


                        }


                    } else {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, "Cannot set DirectValue for " + SettingName + " in " + m_pulserReceiver.Id.GetDescription());
                    }
                } else {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_VALUE, "Invalid value '" + value.ToString() + "' for " + SettingName + " in " + m_pulserReceiver.Id.GetDescription());
                }


            }
        }

        /// <summary>
        /// Type and range check used by the DirectValue setter. INTEGER and DOUBLE need a value of
        /// exactly that boxed type between DirectValueMin and DirectValueMax inclusive. BYTE
        /// accepts any byte, ENUM accepts a defined member or a string Enum.Parse accepts ignoring
        /// case, and STRING accepts null or a string. Array, ID and OTHER types, and any type
        /// mismatch, give false. Example: with min 0 and max 10, int 10 passes, while int 11 and
        /// double 5.0 fail.
        /// </summary>
        public bool IsDirectValueValid(object value) {
            bool valueValid = false;
            if (this.DataType == PulserPropertyDataType.INTEGER && value is int) {
                if ((int)value >= (int)this.DirectValueMin && (int)value <= (int)DirectValueMax) {
                    valueValid = true;
                }
            } else if (this.DataType == PulserPropertyDataType.BYTE && value is byte) {
                valueValid = true;
            } else if (this.DataType == PulserPropertyDataType.DOUBLE && value is double) {
                if ((double)value >= (double)this.DirectValueMin && (double)value <= (double)DirectValueMax) {
                    valueValid = true;
                }
            } else if (this.DataType == PulserPropertyDataType.ENUM) {
                try {
                    if (value.GetType().IsEnum) {
                        valueValid = Enum.IsDefined(GetReturnType(), value);
                    } else if (value is string) {
                        System.Object objVal = Enum.Parse(GetReturnType(), value.ToString(), true);
                        if (objVal != null) {
                            valueValid = true;
                        }
                    }
                } catch (System.Exception) {
                    valueValid = false;
                }
            } else if (this.DataType == PulserPropertyDataType.BOOLEAN) {
                valueValid = (bool)value || !(bool)value;// either true or false which are the only valid options for bool
            } else if (this.DataType == PulserPropertyDataType.STRING) {
                if (value == null || value is string) {
                    valueValid = true;
                    return valueValid;
                }
            }
            return valueValid;
        }
        /// <summary>
        /// Upper limit from the MAX role's getter, or null when the direct form is unsupported or
        /// there is no public MAX getter. IsDirectValueValid unboxes it with an explicit cast, so
        /// for INTEGER and DOUBLE settings it has to come back boxed as int or double respectively.
        /// </summary>
        public object DirectValueMax {
            get {
                object value = null;
                if (m_pulserReceiver == null) {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
                }
                if (IsDirectPresentAndSupported) {

                    System.Reflection.MethodInfo method = GetRoleReadMethod(PulserPropertyRole.MAX);
                    if (method != null) {
                        value = method.Invoke(this.m_pulserReceiver, null);
                    }
                }

                return value;

            }
        }
        /// <summary>
        /// Lower limit from the MIN role, with the same null cases and typing as DirectValueMax.
        /// </summary>
        public object DirectValueMin {
            get {

                object value = null;
                if (m_pulserReceiver == null) {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
                }
                if (IsDirectPresentAndSupported) {
                    System.Reflection.MethodInfo method = GetRoleReadMethod(PulserPropertyRole.MIN);
                    if (method != null) {
                        value = method.Invoke(this.m_pulserReceiver, null);
                    }
                }

                return value;
            }
        }
        /// <summary>
        /// Only checks that a public NUMERATOR getter exists on a supported direct form; the getter
        /// isn't invoked.
        /// </summary>
        public bool IsNumeratorSupported {
            get {
                bool isSupported = false;
                if (m_pulserReceiver == null) {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
                }
                if (IsDirectPresentAndSupported) {


                    System.Reflection.MethodInfo method = GetRoleReadMethod(PulserPropertyRole.NUMERATOR);
                    if (method != null) {
                        isSupported = true;
                    }
                }
                return isSupported;

            }
        }
        /// <summary>
        /// Raw NUMERATOR value, or null in the same cases as DirectValueMax.
        /// </summary>
        public object DirectValueNumerator {
            get {

                Object value = null;
                if (m_pulserReceiver == null) {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
                }
                if (IsDirectPresentAndSupported) {

                    System.Reflection.MethodInfo method = GetRoleReadMethod(PulserPropertyRole.NUMERATOR);
                    if (method != null) {
                        value = method.Invoke(this.m_pulserReceiver, null);
                    }
                }
                return value;
            }
        }
        /// <summary>
        /// Invokes the STEPSIZESUPPORTED getter. Unlike the present-and-supported checks, a missing
        /// getter or a non-bool result means false.
        /// </summary>
        public bool DirectValueStepSupported {
            get {
                bool isSupported = false;
                if (m_pulserReceiver == null) {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
                }
                if (IsDirectPresentAndSupported) {
                    System.Reflection.MethodInfo method = GetRoleReadMethod(PulserPropertyRole.STEPSIZESUPPORTED);
                    if (method != null) {
                        object support = method.Invoke(this.m_pulserReceiver, null);
                        if (support is bool) {
                            isSupported = (bool)support;
                        }
                    }
                }
                return isSupported;
            }
        }
        /// <summary>
        /// Raw STEPSIZE value, or null when the direct form is unsupported or there is no public
        /// STEPSIZE getter. DirectValueStepSupported is not consulted here.
        /// </summary>
        public object DirectValueStepSize {
            get {
                object value = null;
                if (m_pulserReceiver == null) {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
                }
                if (IsDirectPresentAndSupported) {
                    System.Reflection.MethodInfo method = GetRoleReadMethod(PulserPropertyRole.STEPSIZE);

                    if (method != null) {

                        value = method.Invoke(this.m_pulserReceiver, null);


                    }
                }
                return value;
            }
        }





        /// <summary>
        /// Order matters: the dictionary has to be filled before analyzeDatatypeAndAccessType,
        /// because that call decides support, read-only state and data type from the registered
        /// roles and invokes the receiver's *SUPPORTED getters. INTEGER and 0 are the defaults,
        /// kept when neither form is found. The factory bit may already be set by
        /// initializeDictionaryUsingReflection before the access bits are added.
        /// </summary>
        internal PulserSettingInfo(IPulserReceiver pulserReceiver, string strSettingName) {
            m_strSettingName = strSettingName;
            m_pulserReceiver = pulserReceiver;
            m_dataType = PulserPropertyDataType.INTEGER;
            m_iAttr = 0x0;

            m_dictPropInfos = new System.Collections.Generic.Dictionary<PulserPropertyRole, System.Collections.Generic.List<PulserSettingInfo.PropInfoRole>>();

            initializeDictionaryUsingReflection(pulserReceiver.GetType());

            analyzeDatatypeAndAccessType();




        }

        /// <summary>
        /// Formats a value by the setting's DataType, not by the object's own type, so a mismatched
        /// value (say an int for a DOUBLE setting) yields an empty string. Doubles use F2 (two
        /// decimals, current culture), and ints and bytes use D. Null also gives an empty string.
        /// </summary>
        protected string objectToString(object obj) {
            StringBuilder sb = new StringBuilder();
            if (obj != null) {

                switch (this.DataType) {
                    case PulserPropertyDataType.DOUBLE:
                        if (obj is double) {
                            double dVal = (double)obj;
                            sb.Append(dVal.ToString("F2"));
                        }
                        break;
                    case PulserPropertyDataType.INTEGER:
                        if (obj is int) {
                            int dVal = (int)obj;
                            sb.Append(dVal.ToString("D"));
                        }
                        break;
                    case PulserPropertyDataType.BYTE:
                        if (obj is byte) {
                            byte dVal = (byte)obj;
                            sb.Append(dVal.ToString("D"));
                        }
                        break;


                    // Even-length string arrays are read as name/value pairs: {"a","1","b","2"}
                    // becomes the line "2 Values" followed by "a: 1" and "b: 2". Odd lengths print
                    // each element on its own line. AppendLine leaves a trailing newline.
                    case PulserPropertyDataType.STRING_ARRAY:
                        if (obj.GetType().IsArray) {
                            Array arrayVal = obj as Array;

                            if (arrayVal != null) {
                                if (arrayVal.Length % 2 == 0) {
                                    sb.AppendLine(string.Format("{0}", (arrayVal.Length / 2)) + " Values");
                                    for (int i = 0; i + 1 < arrayVal.Length; i += 2) {
                                        sb.AppendLine(arrayVal.GetValue(i).ToString() + ": " + arrayVal.GetValue(i + 1).ToString());
                                    }
                                } else {

                                    foreach (var obj2 in arrayVal) {
                                        sb.AppendLine(obj2.ToString());
                                    }
                                }
                            }
                        }
                        break;
                    // Numeric and boolean arrays are concatenated with no separator. So {1, 2}
                    // becomes "12", and the doubles {1.5, 2.0} become "1.502.00" in a culture that
                    // uses a dot.
                    case PulserPropertyDataType.BYTE_ARRAY:
                    case PulserPropertyDataType.INTEGER_ARRAY:
                    case PulserPropertyDataType.DOUBLE_ARRAY:
                    case PulserPropertyDataType.BOOLEAN_ARRAY:
                        Array arrayStuff = obj as Array;
                        if (arrayStuff != null) {
                            foreach (var obj2 in arrayStuff) {
                                if (obj2 is double) {
                                    sb.Append(((double)obj2).ToString("F2"));

                                } else if (obj2 is int || obj2 is byte) {
                                    sb.Append(Convert.ToInt32(obj2).ToString("D"));

                                } else {
                                    sb.Append(obj2.ToString());
                                }
                            }
                        }
                        break;
                    // ENUM, ID and OTHER fall through to ToString, which for an enum gives the
                    // member name.
                    case PulserPropertyDataType.ENUM:
                    case PulserPropertyDataType.ID:
                    case PulserPropertyDataType.OTHER:

                    default:
                        sb.Append(obj.ToString());
                        break;
                }

            }
            return sb.ToString();
        }
        /// <summary>
        /// Classifies a property's own .NET type for its PropInfoRole; refname appears only in the
        /// error text. Supported primitives are Int32, Double, Boolean and Byte, and supported
        /// arrays have Byte, Int32, Double, Boolean or String elements. Any other primitive (for
        /// example Int64 or Single) or array element type throws INTERNAL_SOFTWARE_FAULT, which
        /// makes the constructor fail. Enums and strings map to ENUM and STRING, and all other
        /// non-primitive types map to OTHER.
        /// </summary>
        private static PulserPropertyDataType getPPDataTypeFromSystemType(string refname, Type type) {
            string strError = "";
            PulserPropertyDataType datatype = PulserPropertyDataType.OTHER;
            if (type.IsPrimitive) {

                switch (type.Name) {
                    case "Int32":
                        datatype = PulserPropertyDataType.INTEGER;
                        break;
                    case "Double":
                        datatype = PulserPropertyDataType.DOUBLE;
                        break;
                    case "Boolean":
                        datatype = PulserPropertyDataType.BOOLEAN;
                        break;
                    case "Byte":
                        datatype = PulserPropertyDataType.BYTE;
                        break;


                    default:
                        strError = string.Format("Direct access type for '{0}' was primtype '{1}' and not boolean, Int32, or Double", refname, type.Name);
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, strError);

                }
            } else if (type.IsArray) {
                switch (type.GetElementType().Name) {
                    case "Byte":
                        datatype = PulserPropertyDataType.BYTE_ARRAY;
                        break;
                    case "Int32":
                        datatype = PulserPropertyDataType.INTEGER_ARRAY;
                        break;
                    case "Double":
                        datatype = PulserPropertyDataType.DOUBLE_ARRAY;
                        break;

                    case "Boolean":
                        datatype = PulserPropertyDataType.BOOLEAN_ARRAY;
                        break;

                    case "String":
                        datatype = PulserPropertyDataType.STRING_ARRAY;
                        break;
                    default:
                        strError = string.Format("Direct access type for  '{0}' was primtype '{1}' and not Int32, Double or String", refname, type.Name);
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, strError);
                }
            } else {
                if (type.IsEnum) {
                    datatype = PulserPropertyDataType.ENUM;
                } else if (type.Name == "String") {
                    datatype = PulserPropertyDataType.STRING;
                } else {
                    datatype = PulserPropertyDataType.OTHER;
                }
            }
            return datatype;
        }
        /// <summary>
        /// Runs once from the constructor. It first sets the access bits (17 for direct, 9 for
        /// index, so both give 25). It then sets the read-only bits 3 when the relevant DIRECT or
        /// INDEX property has no setter. Finally it picks DataType: from the DIRECT getter's return
        /// type when direct is supported, else from the INDEXVALUES element type, else INTEGER.
        /// </summary>
        void analyzeDatatypeAndAccessType() {
            bool foundDirectVersion = IsDirectPresentAndSupported;
            bool foundIndexVersion = IsIndexedPresentAndSupported;
            if (foundDirectVersion) {
                m_iAttr |= 17;
            }
            if (foundIndexVersion) {
                m_iAttr |= 9;
            }
            string strErr;
            System.Reflection.MethodInfo propInfo;

            bool rdOnly = false;

            if (SettingName == "ReceiverMode") { JSRDotNET_Logger.logstrDefault("rm"); }

            // When both forms are found, the index test runs second and overwrites rdOnly, so only
            // INDEX's writability counts. Example: writable DIRECT with read-only INDEX gives
            // read-only; read-only DIRECT with writable INDEX does not. Only the first registered
            // property for each role is examined.
            if (foundDirectVersion) {
                rdOnly = !(m_dictPropInfos.ContainsKey(PulserPropertyRole.DIRECT));
                if (!rdOnly) {
                    rdOnly = !(m_dictPropInfos[PulserPropertyRole.DIRECT][0].PropInfo.CanWrite);
                }

            }
            if (foundIndexVersion) {
                rdOnly = !(m_dictPropInfos.ContainsKey(PulserPropertyRole.INDEX));
                if (!rdOnly) {
                    rdOnly = !(m_dictPropInfos[PulserPropertyRole.INDEX][0].PropInfo.CanWrite);
                }

            }
            if (rdOnly) {
                m_iAttr |= 3;
            }


            // The direct form wins when both exist, and every case returns, so the index branch
            // below is reached only for index-only settings. This mapping mirrors
            // getPPDataTypeFromSystemType, except that a non-primitive, non-enum type on a setting
            // named Id becomes ID.
            if (foundDirectVersion) {
                propInfo = GetRoleReadMethod(PulserPropertyRole.DIRECT);

                if (propInfo.ReturnType.IsPrimitive) {
                    switch (propInfo.ReturnType.Name) {
                        case "Int32":
                            this.m_dataType = PulserPropertyDataType.INTEGER;
                            return;
                        case "Byte":
                            this.m_dataType = PulserPropertyDataType.BYTE;
                            return;
                        case "Double":
                            this.m_dataType = PulserPropertyDataType.DOUBLE;
                            return;
                        case "Boolean":
                            this.m_dataType = PulserPropertyDataType.BOOLEAN;
                            return;
                        default:
                            strErr = string.Format("Direct access type for zalravex prop '{0}' was primtype '{1}' and not Int32, Double or String", m_strSettingName, propInfo.ReturnType.Name);
                            throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, strErr);


                    }
                } else if (propInfo.ReturnType.IsArray) {
                    switch (propInfo.ReturnType.GetElementType().Name) {
                        case "Int32":
                            this.m_dataType = PulserPropertyDataType.INTEGER_ARRAY;
                            return;

                        case "Double":
                            this.m_dataType = PulserPropertyDataType.DOUBLE_ARRAY;
                            return;
                        case "Boolean":
                            this.m_dataType = PulserPropertyDataType.BOOLEAN_ARRAY;
                            return;
                        case "String":
                            this.m_dataType = PulserPropertyDataType.STRING_ARRAY;
                            return;
                        case "Byte":
                            this.m_dataType = PulserPropertyDataType.BYTE_ARRAY;
                            return;
                        default:
                            strErr = string.Format("Direct access type for zalravex prop '{0}' was primtype '{1}' and not Int32, Double or String", m_strSettingName, propInfo.ReturnType.Name);
                            throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, strErr);


                    }
                } else {
                    if (propInfo.ReturnType.IsEnum) {
                        this.m_dataType = PulserPropertyDataType.ENUM;
                    } else if (this.SettingName == "Id") {
                        this.m_dataType = PulserPropertyDataType.ID;
                    } else if (propInfo.ReturnType.Name == "String") {
                        this.m_dataType = PulserPropertyDataType.STRING;
                    } else {
                        this.m_dataType = PulserPropertyDataType.OTHER;
                    }
                    return;
                }
            } else if (foundIndexVersion) {
                if (!m_dictPropInfos.ContainsKey(PulserPropertyRole.INDEXVALUES)) {
                    // no data type, simple index type using
                    m_dataType = PulserPropertyDataType.INTEGER;
                    return;
                }

                propInfo = GetRoleReadMethod(PulserPropertyRole.INDEXVALUES);
                if (!propInfo.ReturnType.IsArray) {
                    strErr = string.Format("ZALRAVEX Prop '{0}' has an INDEXVALUES property which does not return an array.", m_strSettingName);
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, strErr);
                }
                // The element type of INDEXVALUES becomes the scalar DataType, so an int[] list
                // makes an INTEGER setting. Only Int32, Byte, Double and String elements are
                // accepted; any other element type, Boolean included, throws.
                switch (propInfo.ReturnType.GetElementType().Name) {
                    case "Int32":
                        this.m_dataType = PulserPropertyDataType.INTEGER;
                        return;
                    case "Byte":
                        this.m_dataType = PulserPropertyDataType.BYTE;
                        return;
                    case "Double":
                        this.m_dataType = PulserPropertyDataType.DOUBLE;
                        return;
                    case "String":
                        this.m_dataType = PulserPropertyDataType.STRING;
                        return;


                    default:
                        strErr = string.Format("IndexValues type for zalravex prop '{0}' was primtype '{1}' and not Int32, Double or String", m_strSettingName, propInfo.ReturnType.Name);
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, strErr);


                }

            }


        }


        /// <summary>
        /// Registers every public instance property that carries an attribute for this setting
        /// name, counting all matching attributes on one property, so one property can serve
        /// several roles. Properties sharing a role are appended to that role's list in reflection
        /// order, which .NET does not guarantee. Code that takes entry [0] relies on that order,
        /// and getRoleInfo tells entries apart by attribute IndexValue.
        /// </summary>
        private void initializeDictionaryUsingReflection(Type IPulserReceiverType) {
            System.Reflection.PropertyInfo[] propInfos = IPulserReceiverType.GetProperties(BindingFlags.Public | BindingFlags.Instance);



            object[] attrs;
            foreach (PropertyInfo propInfo in propInfos) {
                attrs = Attribute.GetCustomAttributes(propInfo, typeof(PulserSettingAttribute), true);
                foreach (var attr in attrs) {
                    if (attr is PulserSettingAttribute) {
                        PulserSettingAttribute settingAttr = (PulserSettingAttribute)attr;
                        if (settingAttr.SettingName == m_strSettingName) {
                            if (!(m_dictPropInfos.ContainsKey(settingAttr.Role))) {
                                m_dictPropInfos.Add(settingAttr.Role, new List<PropInfoRole>());
                            }

                            if (settingAttr.IsFactoryProperty) {
                                m_iAttr |= 64;
                            }

                            // The per-entry data type comes from the property's own type, so a MIN
                            // or INDEXMAX entry can differ from the setting's DataType;
                            // SetPropertyValue switches on this one when writing.
                            m_dictPropInfos[settingAttr.Role].Add(new PropInfoRole(propInfo, settingAttr, getPPDataTypeFromSystemType(propInfo.Name, propInfo.PropertyType)));


                        }

                    }

                }

            }
        }
        /// <summary>
        /// Reads an arbitrary role through the cached getter, invoked on the pulser argument after
        /// its serial number is checked against the stored receiver's. Returns null when the role
        /// isn't registered; index chooses among entries tagged with different IndexValue values.
        /// </summary>
        public object GetPropertyValue(IPulserReceiver pulser, PulserPropertyRole role, int index = 0) {
            object value = null;

            if (pulser.Id.InstrumentId.SerialNum != m_pulserReceiver.Id.InstrumentId.SerialNum) {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PULSER_RECEIVER_MISMATCH,
                 "PulserSettingInfo.GetProperty(" + pulser.Id.InstrumentId.ToString() + ", " + m_strSettingName + role.ToString() + ") called but propinfo created with " + pulser.Id.InstrumentId.ToString());
            }


            if (m_dictPropInfos.ContainsKey(role)) {
                System.Reflection.MethodInfo getter = GetRoleReadMethod(role, index);
                value = getter.Invoke(pulser, null);
            }

            return value;
        }
        /// <summary>
        /// The pulser argument is not consulted. The answer comes from this instance's AccessType,
        /// so it can also throw whenever AccessType does.
        /// </summary>
        public bool IsPropertySupported(IPulserReceiver pulser) {
            bool supported = false;
            supported = (PulserSettingAccessType.UNSUPPORTED != AccessType);

            return supported;
        }
        /// <summary>
        /// Generic write by role. After the serial-number check it takes the first entry for role,
        /// which must have a setter, and requires the setting's DataType to be a scalar or an enum.
        /// The value is then cast to the entry's own data type and written to the stored receiver;
        /// the pulser argument is used only for the check. Unlike DirectValue, no range or enum
        /// validation happens here.
        /// </summary>
        public void SetPropertyValue(IPulserReceiver pulser, PulserPropertyRole role, object value) {
            string strErr;

            if (pulser.Id.InstrumentId.SerialNum != m_pulserReceiver.Id.InstrumentId.SerialNum) {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PULSER_RECEIVER_MISMATCH, "PulserSettingInfo.SetProperty(" + pulser.Id.InstrumentId.ToString() + ", " + m_strSettingName + role.ToString() + ") called but propinfo created with " + pulser.Id.InstrumentId.ToString());

            }

            bool boolVal;
            double doubleVal;
            string strVal;
            int intVal;
            byte byteVal;

            PropInfoRole propInfoRole;

            if (m_dictPropInfos.ContainsKey(role)) {
                propInfoRole = m_dictPropInfos[role][0];

                if (!propInfoRole.PropInfo.CanWrite) {
                    strErr = string.Format("PPI.SetProp({1}, {2}) failed for prop '{0}' because .NET prop was readonly.", this.SettingName, role.ToString(), value.ToString());
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, strErr);
                }
                // This gate uses the setting's DataType, so array, ID and OTHER settings are
                // refused for every role, even roles like MAX whose own type is scalar.
                switch (this.DataType) {
                    case PulserPropertyDataType.INTEGER:
                    case PulserPropertyDataType.BYTE:
                    case PulserPropertyDataType.DOUBLE:
                    case PulserPropertyDataType.BOOLEAN:
                    case PulserPropertyDataType.STRING:
                    case PulserPropertyDataType.ENUM:
                        break;
                    case PulserPropertyDataType.BYTE_ARRAY:
                    case PulserPropertyDataType.INTEGER_ARRAY:
                    case PulserPropertyDataType.DOUBLE_ARRAY:
                    case PulserPropertyDataType.BOOLEAN_ARRAY:
                    case PulserPropertyDataType.STRING_ARRAY:
                    case PulserPropertyDataType.ID:
                    case PulserPropertyDataType.OTHER:
                    default:
                        strErr = string.Format("PPI.SetProp({1}, {2}) failed for prop '{0}'. Only props of type bool, int, double, enum and string are supported.", this.SettingName, role.ToString(), value.ToString());
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, strErr);

                }
                // The second switch uses the role entry's own type. Array-typed entries return
                // without writing anything, and ID or OTHER entries leave the switch the same way.
                // The casts are unboxing, so the value must be boxed as exactly that type: an int
                // role given 5.0 throws InvalidCastException rather than converting.
                switch (propInfoRole.DataType) {
                    case PulserPropertyDataType.BYTE_ARRAY:
                    case PulserPropertyDataType.INTEGER_ARRAY:
                    case PulserPropertyDataType.DOUBLE_ARRAY:
                    case PulserPropertyDataType.BOOLEAN_ARRAY:
                    case PulserPropertyDataType.STRING_ARRAY:

                        return;
                    case PulserPropertyDataType.BOOLEAN:
                        boolVal = (bool)value;
                        GetRoleWriteMethod(role).Invoke(m_pulserReceiver, new object[] { boolVal });
                        break;
                    case PulserPropertyDataType.INTEGER:
                        intVal = (int)value;
                        GetRoleWriteMethod(role).Invoke(m_pulserReceiver, new object[] { intVal });
                        break;
                    case PulserPropertyDataType.BYTE:
                        byteVal = (byte)value;
                        GetRoleWriteMethod(role).Invoke(m_pulserReceiver, new object[] { byteVal });
                        break;

                    case PulserPropertyDataType.DOUBLE:
                        doubleVal = (double)value;
                        GetRoleWriteMethod(role).Invoke(m_pulserReceiver, new object[] { doubleVal });
                        break;
                    case PulserPropertyDataType.STRING:
                        strVal = (string)value;
                        GetRoleWriteMethod(role).Invoke(m_pulserReceiver, new object[] { strVal });

                        break;
                    case PulserPropertyDataType.ENUM:
                        GetRoleWriteMethod(role).Invoke(m_pulserReceiver, new object[] { value });
                        break;
                    case PulserPropertyDataType.ID:
                    case PulserPropertyDataType.OTHER:
                    default:

                        break;
                }
                return;




            }
            // Reached only when the role isn't registered for this setting.
            strErr = string.Format("PPI.SetProp({1}, {2}) failed for prop '{0}' no prop with that role.", this.SettingName, role.ToString(), value.ToString());
            throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, strErr);



        }


        /// <summary>
        /// Convenience overloads that use the stored receiver. The null check here turns a missing
        /// receiver into NULL_POINTER before the serial-number comparison dereferences it.
        /// </summary>
        public object GetPropertyValue(PulserPropertyRole role, int index = 0) {
            if (m_pulserReceiver == null) {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
            }
            return GetPropertyValue(m_pulserReceiver, role, index);

        }
        public bool IsPropertySupported() {
            if (m_pulserReceiver == null) {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
            }
            return IsPropertySupported(m_pulserReceiver);

        }
        /// <summary>
        /// Reads Id from the stored receiver without a null check.
        /// </summary>
        public IPulserReceiverIdentity PulserReceiverId {
            get { return m_pulserReceiver.Id; }
        }
        public void SetPropertyValue(PulserPropertyRole role, object value) {
            if (m_pulserReceiver == null) {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NULL_POINTER, "Pulser/Receiver reference is NULL");
            }
            SetPropertyValue(m_pulserReceiver, role, value);

        }

        /// <summary>
        /// Reading AccessType and IsReadOnly here invokes receiver getters, can set the read-only
        /// flag and can throw, so ToString has side effects.
        /// </summary>
        public override string ToString() {
            string strInfo = string.Format("SettingName: {0}, Datatype: {1}, AccessType: {2} IsReadonly: {3}", SettingName, DataType, AccessType, IsReadOnly);
            return strInfo;
        }
        string m_strSettingName;
        /// <summary>
        /// Setting-level type chosen by analyzeDatatypeAndAccessType; it drives validation,
        /// formatting, nearest-index search and the SetPropertyValue gate.
        /// </summary>
        PulserPropertyDataType m_dataType;
        /// <summary>
        /// Flag word: 2 (read-only), 8 (index form) and 16 (direct form) are only ever set together
        /// with 1, as 3, 9 and 17; 64 marks a factory setting.
        /// </summary>
        int m_iAttr;
        /// <summary>
        /// Receiver whose properties are read and written by reflection; nearly every instance
        /// member invokes getters on it.
        /// </summary>
        IPulserReceiver m_pulserReceiver;
        /// <summary>
        /// Maps each role to the properties tagged with that role for this setting; it is filled
        /// once in the constructor and never changed afterwards.
        /// </summary>
        System.Collections.Generic.Dictionary<PulserPropertyRole, System.Collections.Generic.List<PropInfoRole>> m_dictPropInfos;
        /// <summary>
        /// Immutable record of one tagged property: its PropertyInfo, the attribute that assigned
        /// the role, and the data type derived from the property's own type. Role and IndexValue
        /// are read from the attribute, so entries sharing a role differ by attribute IndexValue.
        /// </summary>
        public class PropInfoRole {
            System.Reflection.PropertyInfo m_propInfo;
            PulserSettingAttribute m_settingAttr;
            PulserPropertyDataType m_dataType;

            public System.Reflection.PropertyInfo PropInfo { get { return m_propInfo; } }
            public PulserPropertyRole Role { get { return m_settingAttr.Role; } }
            public int IndexValue { get { return m_settingAttr.IndexValue; } }
            public PulserSettingAttribute Attributes { get { return m_settingAttr; } }
            public PulserPropertyDataType DataType { get { return m_dataType; } }

            public PropInfoRole(System.Reflection.PropertyInfo propInfo, PulserSettingAttribute settingAttr, PulserPropertyDataType propertyDataType) {
                m_propInfo = propInfo;
                m_settingAttr = settingAttr;
                m_dataType = propertyDataType;

            }

        }

    }



}

/*
 * Converts between full pulser property names such as "GainIndexMax" and a structured identity
 * made of a base setting name, a role and an index. GetPropertyName builds a full name from those
 * parts using a hand-written table for each known setting, and GetSettingInfo reverses it with an
 * exact-match switch over the same strings. Parse and Get work only on the role suffix: Parse
 * classifies a name by its ending, and Get spells the suffix for a role. SettingId carries the
 * three parts and hands them back to GetPropertyName. The two name tables are separate code, so
 * adding or renaming a property means editing both to keep round trips working.
 */
namespace ValroLio
{
    using System;

    /// <summary>
    /// A stateless static helper. Every member is either a constant or a pure lookup, so it can be
    /// called from anywhere in any order.
    /// </summary>
    static public class SettingRoleNames {
        /// <summary>
        /// Identifies one property as a base setting name plus a role. Index is -1 unless Role is
        /// SPECIFICVALUESUPPORTED, where it selects which supported value is meant (for example 1
        /// means "Thru" for ReceiverMode). Because this is a struct, default(SettingId) has a null
        /// Name and Index 0, and IsValid reports it as invalid.
        /// </summary>
        public struct SettingId { public string Name; public ValroLio.PulserPropertyRole Role; public int Index;
            /// <summary>
            /// Gives the "not found" result that GetSettingInfo returns. It has an empty Name, role
            /// OTHER and, through the two-argument constructor, Index -1. Callers should test
            /// IsValid rather than compare roles, because OTHER is also a real role value.
            /// </summary>
            public static SettingId MakeEmpty()
            {
                return new SettingId(string.Empty, PulserPropertyRole.OTHER);
            }

            /// <summary>
            /// Validity depends on Name alone. A null, empty or whitespace-only name is invalid
            /// whatever Role and Index hold.
            /// </summary>
            public bool IsValid { get { return !string.IsNullOrWhiteSpace(Name); } }
            /// <summary>
            /// Delegates to the static lookup. If the name or role combination is not in the table,
            /// the result is an empty string rather than an exception.
            /// </summary>
            public string GetPropertyName() {
                return SettingRoleNames.GetPropertyName(this); 
            }
            /// <summary>
            /// Use this form for every role except SPECIFICVALUESUPPORTED. It fixes Index at -1,
            /// and GetPropertyName ignores the index for those roles anyway.
            /// </summary>
            public SettingId(string _name, ValroLio.PulserPropertyRole _role) :
                this(_name, _role, -1) {
            }
            /// <summary>
            /// Use this form for per-value support flags. Note that a literal 0 also converts
            /// implicitly to the enum, but C# overload resolution prefers this int overload as the
            /// exact match. As a result, new SettingId("ReceiverMode", 0) yields role
            /// SPECIFICVALUESUPPORTED with Index 0, not role 0.
            /// </summary>
            public SettingId(string _name, int _idx) :
                this(_name, PulserPropertyRole.SPECIFICVALUESUPPORTED, _idx) {
            }
            /// <summary>
            /// Both shorter constructors chain here, so this is the one place all three fields are
            /// assigned.
            /// </summary>
            public SettingId(string _name, ValroLio.PulserPropertyRole _role, int _idx) { Name = _name; Role = _role; Index = _idx; }
        };

        /// <summary>
        /// DIRECT has no suffix: a direct property's full name is just the setting name, as with
        /// "Gain" or "TriggerSource".
        /// </summary>
        public const string Direct = "";
        public const string DirectSupported = "Supported";
        public const string SpecificValueSupported = "SpecificValueSupported";
        public const string StepSize = "StepSize";
        public const string StepSizeSupported = "StepSizeSupported";
        /// <summary>
        /// Parse tests this suffix first. That order is safe because none of the longer suffixes
        /// (IndexMax, IndexSupported, IndexValues) ends in "Index".
        /// </summary>
        public const string Index = "Index";
        public const string IndexMax = "IndexMax";
        public const string IndexSupported = "IndexSupported";
        public const string Max = "Max";
        public const string Min = "Min";
        public const string IndexValues = "IndexValues";
        public const string Numerator = "Numerator";
        public const string Other = "Other";
        /// <summary>
        /// Classifies a name by its trailing suffix, without checking the setting part. The order
        /// of tests matters because some suffixes end with others. "GainIndexMax" must hit IndexMax
        /// before Max, or it would come back as MAX. StepSizeSupported, SpecificValueSupported and
        /// IndexSupported must be tested before DirectSupported for the same reason. Anything
        /// matching no suffix, such as "PulseRepetitionFrequency", falls through to DIRECT. A null
        /// argument throws, because EndsWith is called on it.
        /// </summary>
        static public ValroLio.PulserPropertyRole Parse(string strProp) {
            // The initial value is always overwritten, since the final else assigns DIRECT.
            ValroLio.PulserPropertyRole res = PulserPropertyRole.OTHER;
            if (strProp.EndsWith(Index))
                res = PulserPropertyRole.INDEX;
            else if (strProp.EndsWith(IndexSupported))
                res = PulserPropertyRole.INDEXSUPPORTED;
            else if (strProp.EndsWith(IndexMax))
                res = PulserPropertyRole.INDEXMAX;
            else if (strProp.EndsWith(IndexValues))
                res = PulserPropertyRole.INDEXVALUES;
            else if (strProp.EndsWith(Max))
                res = PulserPropertyRole.MAX;
            else if (strProp.EndsWith(Min))
                res = PulserPropertyRole.MIN;
            else if (strProp.EndsWith(Numerator))
                res = PulserPropertyRole.NUMERATOR;
            else if (strProp.EndsWith(StepSize))
                res = PulserPropertyRole.STEPSIZE;
            else if (strProp.EndsWith(StepSizeSupported))
                res = PulserPropertyRole.STEPSIZESUPPORTED;
            else if (strProp.EndsWith(Other))
                res = PulserPropertyRole.OTHER;
            else if (strProp.EndsWith(SpecificValueSupported))
                res = PulserPropertyRole.SPECIFICVALUESUPPORTED;
            else if (strProp.EndsWith(DirectSupported))
                res = PulserPropertyRole.DIRECTSUPPORTED;
            else
                res = PulserPropertyRole.DIRECT;
            // Trace: "PulserTriggerCountSupported" misses every earlier suffix and ends with
            // "Supported", so it returns DIRECTSUPPORTED. "HVSupplyMin" fails the Index and Max
            // tests and matches Min, giving MIN.
            return res;
        }
        /// <summary>
        /// Returns the suffix string for a role, the inverse of Parse at the suffix level. A full
        /// property name cannot be built by joining the setting name with this suffix, because
        /// GetPropertyName uses forms such as "GainValues" and "PulseEnergyValueNames" for
        /// INDEXVALUES.
        /// </summary>
        static public string Get(PulserPropertyRole role) {
            // A role not listed in the switch leaves this empty string in place. DIRECT also maps
            // to an empty suffix, so an empty result does not tell those two cases apart.
            string res = string.Empty;
            // Each listed case assigns the matching constant, one role to one suffix, with no
            // fall-through between cases.
            switch (role) {
                case PulserPropertyRole.DIRECT: res = SettingRoleNames.Direct;
                    break;
                case PulserPropertyRole.DIRECTSUPPORTED: res = SettingRoleNames.DirectSupported;
                    break;
                case PulserPropertyRole.INDEX: res = SettingRoleNames.Index;
                    break;
                case PulserPropertyRole.INDEXMAX: res = SettingRoleNames.IndexMax;
                    break;
                case PulserPropertyRole.INDEXSUPPORTED: res = SettingRoleNames.IndexSupported;
                    break;
                case PulserPropertyRole.INDEXVALUES: res = SettingRoleNames.IndexValues;
                    break;
                case PulserPropertyRole.MAX: res = SettingRoleNames.Max;
                    break;
                case PulserPropertyRole.MIN: res = SettingRoleNames.Min;
                    break;
                case PulserPropertyRole.NUMERATOR: res = SettingRoleNames.Numerator;
                    break;
                case PulserPropertyRole.STEPSIZE: res = SettingRoleNames.StepSize;
                    break;
                case PulserPropertyRole.STEPSIZESUPPORTED: res = SettingRoleNames.StepSizeSupported;
                    break;
                // OTHER maps to the literal suffix "Other", not to an empty string.
                case PulserPropertyRole.OTHER: res = SettingRoleNames.Other;
                    break;
                case PulserPropertyRole.SPECIFICVALUESUPPORTED: res = SettingRoleNames.SpecificValueSupported;
                    break;
            }
            // There is a single exit point, so any case added to the switch only needs to set res.
            return res;
        }
        /// <summary>
        /// Unpacks the struct and forwards all three fields. Index is passed even for roles that
        /// ignore it.
        /// </summary>
        static public string GetPropertyName(SettingRoleNames.SettingId setting) {
            return GetPropertyName(setting.Name, setting.Role, setting.Index);
        }
        /// <summary>
        /// Shortcut for per-value support flags: the index alone picks the property. For example,
        /// ("TriggerSource", 2) resolves to "TriggerSourceSlaveSupported".
        /// </summary>
        static public string GetPropertyName(string settingName, int idx) {
            return GetPropertyName(settingName, PulserPropertyRole.SPECIFICVALUESUPPORTED, idx);
        }
        /// <summary>
        /// The main forward table from setting name and role to a full property name. It matches
        /// the name with a case-sensitive ordinal string comparison, then switches on the role, and
        /// uses idx only for SPECIFICVALUESUPPORTED. An unknown name, a role the setting lacks, a
        /// whitespace-only or null name, or an out-of-range idx all yield an empty string. Each
        /// entry here has a mirror case in GetSettingInfo, and the two must change together.
        /// </summary>
        static public string GetPropertyName(string settingName, ValroLio.PulserPropertyRole role, int idx = -1) {
            // Null and whitespace-only names skip every comparison and reach the final empty
            // return.
            if (!string.IsNullOrWhiteSpace(settingName)) {
                // Settings are tested one after another. The first exact match decides the result,
                // and a name that matches none leaves the chain and returns empty.
                if ("LEDBlinkMode" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.INDEX: return "LEDBlinkModeIndex";
                        case PulserPropertyRole.INDEXMAX: return "LEDBlinkModeIndexMax";
                        // INDEXVALUES uses the "Values" spelling rather than "IndexValues" for
                        // this setting and for most others, which is why Get's suffix cannot be
                        // appended directly.
                        case PulserPropertyRole.INDEXVALUES: return "LEDBlinkModeValues";
                        case PulserPropertyRole.INDEXSUPPORTED: return "LEDBlinkModeIndexSupported";
                        default: return string.Empty;
                    }
                } else if ("Gain" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECT: return "Gain";
                        case PulserPropertyRole.MIN: return "GainMin";
                        case PulserPropertyRole.MAX: return "GainMax";
                        case PulserPropertyRole.STEPSIZE: return "GainStepSize";
                        case PulserPropertyRole.STEPSIZESUPPORTED: return "GainStepSizeSupported";
                        case PulserPropertyRole.INDEX: return "GainIndex";
                        case PulserPropertyRole.INDEXMAX: return "GainIndexMax";
                        case PulserPropertyRole.INDEXVALUES: return "GainValues";
                        case PulserPropertyRole.INDEXSUPPORTED: return "GainIndexSupported";
                        default: return string.Empty;
                    }
                } else if ("ReceiverMode" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECT: return "ReceiverMode";
                        // Here the role alone does not identify a property, so the nested switch
                        // on idx chooses one. ("ReceiverMode", SPECIFICVALUESUPPORTED, 2) gives
                        // "ReceiverModeBothSupported", while idx -1 or 3 gives an empty string.
                        case PulserPropertyRole.SPECIFICVALUESUPPORTED:
                            switch (idx) {
                                case 0: return "ReceiverModeEchoSupported";
                                case 1: return "ReceiverModeThruSupported";
                                case 2: return "ReceiverModeBothSupported";
                                default: return string.Empty;
                            }
                        // Breaking out instead of returning leads to the final empty return, so
                        // the result matches the `default: return string.Empty` used by other
                        // settings.
                        default: break;
                    }
                } else if ("LowPassFilter" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.INDEX: return "LowPassFilterIndex";
                        case PulserPropertyRole.INDEXMAX: return "LowPassFilterIndexMax";
                        case PulserPropertyRole.INDEXVALUES: return "LowPassFilterValues";
                        default: return string.Empty;
                    }
                } else if ("HighPassFilter" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.INDEX: return "HighPassFilterIndex";
                        case PulserPropertyRole.INDEXMAX: return "HighPassFilterIndexMax";
                        case PulserPropertyRole.INDEXVALUES: return "HighPassFilterValues";
                        default: return string.Empty;
                    }
                } else if ("TriggerEdgePolarity" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECT: return "TriggerEdgePolarity";
                        case PulserPropertyRole.DIRECTSUPPORTED: return "TriggerEdgePolaritySupported";
                        default: break;
                    }
                } else if ("PulseRepetitionFrequency" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECT: return "PulseRepetitionFrequency";
                        case PulserPropertyRole.MIN: return "PulseRepetitionFrequencyMin";
                        case PulserPropertyRole.MAX: return "PulseRepetitionFrequencyMax";
                        case PulserPropertyRole.NUMERATOR: return "PulseRepetitionFrequencyNumerator";
                        case PulserPropertyRole.INDEX: return "PulseRepetitionFrequencyIndex";
                        case PulserPropertyRole.INDEXMAX: return "PulseRepetitionFrequencyIndexMax";
                        case PulserPropertyRole.INDEXVALUES: return "PulseRepetitionFrequencyValues";
                        case PulserPropertyRole.INDEXSUPPORTED: return "PulseRepetitionFrequencyIndexSupported";
                        default: return string.Empty;
                    }
                } else if ("HVSupply" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECTSUPPORTED: return "HVSupplySupported";
                        case PulserPropertyRole.DIRECT: return "HVSupply";
                        case PulserPropertyRole.MIN: return "HVSupplyMin";
                        case PulserPropertyRole.MAX: return "HVSupplyMax";
                        case PulserPropertyRole.INDEX: return "HVSupplyIndex";
                        case PulserPropertyRole.INDEXMAX: return "HVSupplyIndexMax";
                        case PulserPropertyRole.INDEXVALUES: return "HVSupplyValues";
                        case PulserPropertyRole.INDEXSUPPORTED: return "HVSupplyIndexSupported";
                        default: return string.Empty;
                    }
                }else if ("Damping" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.INDEX: return "DampingIndex";
                        case PulserPropertyRole.INDEXMAX: return "DampingIndexMax";
                        case PulserPropertyRole.INDEXVALUES: return "DampingValues";
                        case PulserPropertyRole.INDEXSUPPORTED: return "DampingIndexSupported";
                        default: return string.Empty;
                    }
                } else if ("PulseEnergy" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.INDEX: return "PulseEnergyIndex";
                        case PulserPropertyRole.INDEXMAX: return "PulseEnergyIndexMax";
                        // For this setting the values property ends in "ValueNames" rather than
                        // "Values". GetSettingInfo maps that exact string back to INDEXVALUES.
                        case PulserPropertyRole.INDEXVALUES: return "PulseEnergyValueNames";
                        case PulserPropertyRole.INDEXSUPPORTED: return "PulseEnergyIndexSupported";
                        default: return string.Empty;
                    }
                } else if ("TriggerSource" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECT: return "TriggerSource";
                        case PulserPropertyRole.SPECIFICVALUESUPPORTED:
                            // The cases are written out of numeric order, but the mapping is 0 =
                            // Internal, 1 = External, 2 = Slave. GetSettingInfo assigns the same
                            // indices, so a round trip keeps them.
                            switch (idx) {
                                case 1: return "TriggerSourceExternalSupported";
                                case 0: return "TriggerSourceInternalSupported";
                                case 2: return "TriggerSourceSlaveSupported";
                                default: return string.Empty;
                            }
                        default: break;
                    }
                } else if ("PulserTriggerSource" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.INDEX: return "PulserTriggerSourceIndex";
                        case PulserPropertyRole.INDEXMAX: return "PulserTriggerSourceIndexMax";
                        case PulserPropertyRole.INDEXVALUES: return "PulserTriggerSourceValueNames";
                        default: return string.Empty;
                    }
                } else if ("TriggerImpedance" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECT: return "TriggerImpedance";
                        case PulserPropertyRole.DIRECTSUPPORTED: return "TriggerImpedanceSupported";
                        default: break;
                    }
                } else if ("PulserImpedance" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECT: return "PulserImpedance";
                        case PulserPropertyRole.DIRECTSUPPORTED: return "PulserImpedanceSupported";
                        default: break;
                    }
                } else if ("HasManualControls" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECT: return "HasManualControls";
                        default: break;
                    }
                } else if ("MaxFrequency" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECT: return "MaxFrequency";
                        default: break;
                    }
                } else if ("EnergyPerPulse" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECT: return "EnergyPerPulse";
                        default: break;
                    }
                } else if ("Info" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECT: return "Info";
                        default: break;
                    }
                } else if ("PulserIsPulsing" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECT: return "PulserIsPulsing";
                        default: break;
                    }
                }else if ("PulserPowerLimitStatus" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECT: return "PulserPowerLimitStatus";
                        default: break;
                    }
                } else if ("TriggerEnable" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECT: return "TriggerEnable";
                        default: break;
                    }
                } else if ("PulserTriggerCount" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECT: return "PulserTriggerCount";
                        case PulserPropertyRole.DIRECTSUPPORTED: return "PulserTriggerCountSupported";
                        default: break;
                    }
                } else if ("HVSupplyEnable" == settingName) {
                    switch (role) {
                        case PulserPropertyRole.DIRECT: return "HVSupplyEnable";
                        case PulserPropertyRole.DIRECTSUPPORTED: return "HVSupplyEnableSupported";
                        default: break;
                    }
                }
            }
            // This return is reached by every miss: an invalid name, an unknown setting, or a
            // setting whose role switch only breaks.
            return string.Empty;
        }

        /// <summary>
        /// Lists the thirteen suffix constants declared above. The array is built once when the
        /// class is initialized, and DIRECT's empty suffix is its first element.
        /// </summary>
        static public string[] Names = {Direct, DirectSupported, SpecificValueSupported, StepSize, StepSizeSupported, Index,
            IndexMax, IndexSupported, Max, Min, IndexValues, Numerator, Other};

        /// <summary>
        /// Reverse lookup from a full property name to its SettingId. Matching is exact and
        /// case-sensitive, with no suffix parsing, so only names listed here resolve. For example,
        /// "TriggerSourceExternalSupported" gives ("TriggerSource", SPECIFICVALUESUPPORTED, 1),
        /// which GetPropertyName turns back into the same string. A name not listed here returns
        /// MakeEmpty(), so callers check IsValid.
        /// </summary>
        static public ValroLio.SettingRoleNames.SettingId GetSettingInfo(string strProp) {
            // Null, empty and whitespace-only input is screened out here, so unlike Parse this
            // method does not throw on null.
            if (!string.IsNullOrWhiteSpace(strProp)) {
                // Non-indexed cases use the (name, role) constructor and get Index -1. Per-value
                // flags use the (name, int) constructor, which sets both the role and the index.
                switch (strProp) {
                    case "LEDBlinkModeIndex": return new SettingId("LEDBlinkMode", PulserPropertyRole.INDEX);
                    case "LEDBlinkModeIndexMax": return new SettingId("LEDBlinkMode", PulserPropertyRole.INDEXMAX);
                    case "LEDBlinkModeValues": return new SettingId("LEDBlinkMode", PulserPropertyRole.INDEXVALUES);
                    case "LEDBlinkModeIndexSupported": return new SettingId("LEDBlinkMode", PulserPropertyRole.INDEXSUPPORTED);
                    case "Gain": return new SettingId("Gain", PulserPropertyRole.DIRECT);
                    case "GainMin": return new SettingId("Gain", PulserPropertyRole.MIN);
                    case "GainMax": return new SettingId("Gain", PulserPropertyRole.MAX);
                    case "GainStepSize": return new SettingId("Gain", PulserPropertyRole.STEPSIZE);
                    case "GainStepSizeSupported": return new SettingId("Gain", PulserPropertyRole.STEPSIZESUPPORTED);
                    case "GainIndex": return new SettingId("Gain", PulserPropertyRole.INDEX);
                    case "GainIndexMax": return new SettingId("Gain", PulserPropertyRole.INDEXMAX);
                    case "GainValues": return new SettingId("Gain", PulserPropertyRole.INDEXVALUES);
                    case "GainIndexSupported": return new SettingId("Gain", PulserPropertyRole.INDEXSUPPORTED);
                    // The integer passed selects SPECIFICVALUESUPPORTED through constructor
                    // overloading. These indices must match the nested idx switch in
                    // GetPropertyName for round trips to work.
                    case "ReceiverModeEchoSupported": return new SettingId("ReceiverMode", 0);
                    case "ReceiverModeThruSupported": return new SettingId("ReceiverMode", 1);
                    case "ReceiverModeBothSupported": return new SettingId("ReceiverMode", 2);
                    case "ReceiverMode": return new SettingId("ReceiverMode", PulserPropertyRole.DIRECT);
                    case "LowPassFilterIndex": return new SettingId("LowPassFilter", PulserPropertyRole.INDEX);
                    case "LowPassFilterIndexMax": return new SettingId("LowPassFilter", PulserPropertyRole.INDEXMAX);
                    case "LowPassFilterValues": return new SettingId("LowPassFilter", PulserPropertyRole.INDEXVALUES);
                    case "HighPassFilterIndex": return new SettingId("HighPassFilter", PulserPropertyRole.INDEX);
                    case "HighPassFilterIndexMax": return new SettingId("HighPassFilter", PulserPropertyRole.INDEXMAX);
                    case "HighPassFilterValues": return new SettingId("HighPassFilter", PulserPropertyRole.INDEXVALUES);
                    case "TriggerEdgePolaritySupported": return new SettingId("TriggerEdgePolarity", PulserPropertyRole.DIRECTSUPPORTED);
                    case "TriggerEdgePolarity": return new SettingId("TriggerEdgePolarity", PulserPropertyRole.DIRECT);
                    case "PulseRepetitionFrequency": return new SettingId("PulseRepetitionFrequency", PulserPropertyRole.DIRECT);
                    case "PulseRepetitionFrequencyMin": return new SettingId("PulseRepetitionFrequency", PulserPropertyRole.MIN);
                    case "PulseRepetitionFrequencyMax": return new SettingId("PulseRepetitionFrequency", PulserPropertyRole.MAX);
                    case "PulseRepetitionFrequencyNumerator": return new SettingId("PulseRepetitionFrequency", PulserPropertyRole.NUMERATOR);
                    case "PulseRepetitionFrequencyIndex": return new SettingId("PulseRepetitionFrequency", PulserPropertyRole.INDEX);
                    case "PulseRepetitionFrequencyIndexMax": return new SettingId("PulseRepetitionFrequency", PulserPropertyRole.INDEXMAX);
                    case "PulseRepetitionFrequencyValues": return new SettingId("PulseRepetitionFrequency", PulserPropertyRole.INDEXVALUES);
                    case "PulseRepetitionFrequencyIndexSupported": return new SettingId("PulseRepetitionFrequency", PulserPropertyRole.INDEXSUPPORTED);
                    case "HVSupplySupported": return new SettingId("HVSupply", PulserPropertyRole.DIRECTSUPPORTED);
                    case "HVSupply": return new SettingId("HVSupply", PulserPropertyRole.DIRECT);
                    case "HVSupplyMin": return new SettingId("HVSupply", PulserPropertyRole.MIN);
                    case "HVSupplyMax": return new SettingId("HVSupply", PulserPropertyRole.MAX);
                    case "HVSupplyIndex": return new SettingId("HVSupply", PulserPropertyRole.INDEX);
                    case "HVSupplyIndexMax": return new SettingId("HVSupply", PulserPropertyRole.INDEXMAX);
                    case "HVSupplyValues": return new SettingId("HVSupply", PulserPropertyRole.INDEXVALUES);
                    case "HVSupplyIndexSupported": return new SettingId("HVSupply", PulserPropertyRole.INDEXSUPPORTED);
                    case "DampingIndex": return new SettingId("Damping", PulserPropertyRole.INDEX);
                    case "DampingIndexMax": return new SettingId("Damping", PulserPropertyRole.INDEXMAX);
                    case "DampingValues": return new SettingId("Damping", PulserPropertyRole.INDEXVALUES);
                    case "DampingIndexSupported": return new SettingId("Damping", PulserPropertyRole.INDEXSUPPORTED);
                    case "PulseEnergyIndex": return new SettingId("PulseEnergy", PulserPropertyRole.INDEX);
                    case "PulseEnergyIndexMax": return new SettingId("PulseEnergy", PulserPropertyRole.INDEXMAX);
                    case "PulseEnergyValueNames": return new SettingId("PulseEnergy", PulserPropertyRole.INDEXVALUES);
                    case "PulseEnergyIndexSupported": return new SettingId("PulseEnergy", PulserPropertyRole.INDEXSUPPORTED);
                    // These three cases supply the same 0, 1 and 2 mapping that GetPropertyName's
                    // TriggerSource branch expects.
                    case "TriggerSourceExternalSupported": return new SettingId("TriggerSource", 1);
                    case "TriggerSourceInternalSupported": return new SettingId("TriggerSource", 0);
                    case "TriggerSourceSlaveSupported": return new SettingId("TriggerSource", 2);
                    case "TriggerSource": return new SettingId("TriggerSource", PulserPropertyRole.DIRECT);
                    case "PulserTriggerSourceIndex": return new SettingId("PulserTriggerSource", PulserPropertyRole.INDEX);
                    case "PulserTriggerSourceIndexMax": return new SettingId("PulserTriggerSource", PulserPropertyRole.INDEXMAX);
                    case "PulserTriggerSourceValueNames": return new SettingId("PulserTriggerSource", PulserPropertyRole.INDEXVALUES);
                    case "TriggerImpedanceSupported": return new SettingId("TriggerImpedance", PulserPropertyRole.DIRECTSUPPORTED);
                    case "TriggerImpedance": return new SettingId("TriggerImpedance", PulserPropertyRole.DIRECT);
                    case "PulserImpedanceSupported": return new SettingId("PulserImpedance", PulserPropertyRole.DIRECTSUPPORTED);
                    case "PulserImpedance": return new SettingId("PulserImpedance", PulserPropertyRole.DIRECT);
                    case "HasManualControls": return new SettingId("HasManualControls", PulserPropertyRole.DIRECT);
                    case "MaxFrequency": return new SettingId("MaxFrequency", PulserPropertyRole.DIRECT);
                    case "EnergyPerPulse": return new SettingId("EnergyPerPulse", PulserPropertyRole.DIRECT);
                    case "Info": return new SettingId("Info", PulserPropertyRole.DIRECT);
                    case "PulserIsPulsing": return new SettingId("PulserIsPulsing", PulserPropertyRole.DIRECT);
                    case "PulserPowerLimitStatus": return new SettingId("PulserPowerLimitStatus", PulserPropertyRole.DIRECT);
                    case "TriggerEnable": return new SettingId("TriggerEnable", PulserPropertyRole.DIRECT);
                    case "PulserTriggerCountSupported": return new SettingId("PulserTriggerCount", PulserPropertyRole.DIRECTSUPPORTED);
                    case "PulserTriggerCount": return new SettingId("PulserTriggerCount", PulserPropertyRole.DIRECT);
                    case "HVSupplyEnableSupported": return new SettingId("HVSupplyEnable", PulserPropertyRole.DIRECTSUPPORTED);
                    case "HVSupplyEnable": return new SettingId("HVSupplyEnable", PulserPropertyRole.DIRECT);
                    // This name is recognised but deliberately given no SettingId. It breaks to
                    // the shared empty return, just as an unknown name does.
                    case "StatusChangePropertyCriteria": break;
                }
            }
            // One exit serves every miss: invalid input, an unlisted name, or the explicit break
            // above.
            return SettingId.MakeEmpty();
        }
    };
}

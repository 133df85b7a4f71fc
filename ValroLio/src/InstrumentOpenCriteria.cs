/*
 * Collects the criteria for opening an instrument: a dictionary of named open options, include and
 * exclude port lists, and a list of allowed connection types. ModelName, SerialNumber and guid are
 * typed views over fixed keys of that same dictionary, so they share state with AddOpenOption and
 * RemoveOpenOption. Option values are checked against a spec that maps option names to allowed
 * values and is supplied internally through SetOpenOptionsSpec. Until it is set, Validate returns
 * false and only the three fixed keys pass validateOpenOption.
 */
using System.Linq;
using System.Collections.Generic;

namespace ValroLio
{
    public class InstrumentOpenCriteria
    {
        public static readonly string MODELNAME = "MODELNAME";

        /// <summary>
        /// Reading returns an empty string when the key is absent. Writing trims the value and
        /// removes the key on null or whitespace, so this setter never stores a blank model name.
        /// Unlike AddOpenOption, it keeps the value's case.
        /// </summary>
        public string ModelName
        {
            get { 
                string strVal = string.Empty;
                if (m_dictionary.ContainsKey(MODELNAME)) {
                    strVal = m_dictionary[MODELNAME];
                }
                return strVal;
            }
            set {
                if (m_dictionary.ContainsKey(MODELNAME)) {
                    if (string.IsNullOrWhiteSpace(value)) {
                        m_dictionary.Remove(MODELNAME);
                    } else {
                        m_dictionary[MODELNAME] = value.Trim();
                    }
                } else {
                    if (!string.IsNullOrWhiteSpace(value)) {
                        m_dictionary.Add(MODELNAME, value.Trim());
                    }
                }
            }
        }

        public static readonly string SERIALNUMBER = "SERIALNUMBER";

        /// <summary>
        /// Uses the same storage rules as ModelName, under the SERIALNUMBER key.
        /// </summary>
        public string SerialNumber
        {
            get { 
                string strVal = string.Empty;
                if (m_dictionary.ContainsKey(SERIALNUMBER)) {
                    strVal = m_dictionary[SERIALNUMBER];
                }
                return strVal;
            }
            set {
                if (m_dictionary.ContainsKey(SERIALNUMBER)) {
                    if (string.IsNullOrWhiteSpace(value)) {
                        m_dictionary.Remove(SERIALNUMBER);
                    } else {
                        m_dictionary[SERIALNUMBER] = value.Trim();
                    }
                } else {
                    if (!string.IsNullOrWhiteSpace(value)) {
                        m_dictionary.Add(SERIALNUMBER, value.Trim());
                    }
                }
            }
        }

        /// <summary>
        /// Names of open options that have no typed property; they are set through AddOpenOption
        /// like any other option.
        /// </summary>
        public const string SHOW_SIMULATOR_WINDOWS = "SHOW_SIMULATOR_WINDOWS";

        public const string CONNECT_ON_OPEN = "CONNECT_ON_OPEN";

        private Dictionary<string, string> m_dictionary;

        public List<string> PortsToInclude
        {
            get { return m_portsToInclude; }
        }

        private List<string> m_portsToInclude;

        public List<string> PortsToExclude
        {
            get { return m_portsToExclude; }
        }

        private List<string> m_portsToExclude;

        public static readonly string GUID = "GUID";

        /// <summary>
        /// Read-only. A guid can only be set through AddOpenOption with the name GUID, which
        /// upper-cases the value. Without that entry, the plugin default identifier is returned.
        /// </summary>
        public string guid
        {
            get
            {
                if (m_dictionary.ContainsKey(GUID))
                {
                    return m_dictionary[GUID];
                }
                return ExportZALRAVEXDotNETLibAttribute.PLUGIN_TYPE_DEFAULT;
            }
        }

        /// <summary>
        /// Keeps the two port lists disjoint: adding a port here removes it from the exclude list,
        /// and a repeated add is ignored. Null, empty or comma-containing names throw
        /// INVALID_ARGUMENT, though the message mentions only commas.
        /// </summary>
        public void AddPortToInclude(string strPortName)
        {
            if(!string.IsNullOrEmpty(strPortName) && !strPortName.Contains(","))
            {
                if(m_portsToExclude.Contains(strPortName))
                    m_portsToExclude.Remove(strPortName);

                if (!m_portsToInclude.Contains(strPortName))
                    m_portsToInclude.Add(strPortName);
            }else
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT,
                    "InstrumentOpenCriteria.(PortsToInclude) Commas are not allowed in port name.");
            }
        }

        /// <summary>
        /// Mirrors AddPortToInclude: the port leaves the include list and is added to the exclude
        /// list once.
        /// </summary>
        public void AddPortToExclude(string strPortName)
        {
            if (!string.IsNullOrEmpty(strPortName) && !strPortName.Contains(","))
            {
                if (m_portsToInclude.Contains(strPortName))
                    m_portsToInclude.Remove(strPortName);

                if (!m_portsToExclude.Contains(strPortName))
                    m_portsToExclude.Add(strPortName);
            }
            else
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT,
                    "InstrumentOpenCriteria.(PortsToExclude) Commas are not allowed in port name.");
            }
        }


        public string[] GetValidOpenOptionNames()
        {
            return m_optionsSpec.Keys.ToArray();
        }

        public Dictionary<string, List<string>> GetOpenOptionsSpec()
        {
            // Returns the spec object itself, which is null until SetOpenOptionsSpec has been
            // called.
            return m_optionsSpec;
        }

        /// <summary>
        /// An unknown option name yields an empty array rather than null.
        /// </summary>
        public string[] GetValidOpenOptionValues(string openOptionName)
        {
            if (m_optionsSpec.Keys.Contains(openOptionName))
            {
                return m_optionsSpec[openOptionName].ToArray();
            }
            return new string[0];
        }

        public string[] GetOpenOptionNames()
        {
            return m_dictionary.Keys.ToArray();
        }

        public string GetOpenOption(string openOptionName)
        {
            string strVal = string.Empty;
            // Names are stored trimmed and upper-cased, and lookups normalize the same way, so "
            // connect_on_open " finds CONNECT_ON_OPEN.
            string strName = openOptionName.Trim().ToUpper();
            if (m_dictionary.ContainsKey(strName))
            {
                strVal = m_dictionary[strName];
            }
            return strVal;
        }

        /// <summary>
        /// Stores the option before validating it, so an invalid value is still kept and only the
        /// false return reports it. A null or whitespace value removes the option and returns
        /// whether one existed, and a blank name returns false without any change. Names and values
        /// are trimmed and upper-cased, so (" model ", "ab1") stores MODEL=AB1.
        /// </summary>
        public bool AddOpenOption(string openOptionName, string openOptionValue)
        {
            bool bValid = false;
            if (!string.IsNullOrWhiteSpace(openOptionName))
            {
                string strName = openOptionName.Trim().ToUpper();
                if (string.IsNullOrWhiteSpace(openOptionValue))
                {
                    bValid = RemoveOpenOption(strName);
                }
                else
                {
                    string strVal = openOptionValue.Trim().ToUpper();
                    if (m_dictionary.ContainsKey(strName))
                    {
                        m_dictionary[strName] = strVal;
                    }
                    else
                    {
                        m_dictionary.Add(strName, strVal);
                    }

                    bValid = validateOpenOption(strName, strVal);
                }
            }
            return bValid;
        }

        public bool RemoveOpenOption(string openOptionName)
        {
            bool bVal = false;
            string strName = openOptionName.Trim().ToUpper();
            if (m_dictionary.ContainsKey(strName))
            {
                m_dictionary.Remove(strName);
                bVal = true;
            }
            return bVal;
        }

        public void RemoveAllOpenOptions()
        {
            m_dictionary.Clear();
        }

        public List<CONNECTION_TYPE> AllowedInterfaces
        {
            get { return m_allowedInterfaces; }
        }

        public void AddAllowedInterface(CONNECTION_TYPE ifcType)
        {
            if (! m_allowedInterfaces.Contains(ifcType))
            {
                m_allowedInterfaces.Add(ifcType);
            }
        }

        /// <summary>
        /// AddAllowedInterface skips duplicates in the input and types already in the list.
        /// </summary>
        public void AddAllowedInterfaces(CONNECTION_TYPE[] ifcTypes)
        {
            foreach (CONNECTION_TYPE ct in ifcTypes)
            {
                AddAllowedInterface(ct);
            }
        }

        /// <summary>
        /// Drops blank MODELNAME and SERIALNUMBER entries, then ANDs validateOpenOption over the
        /// stored options that appear in the spec. Options absent from the spec are not checked
        /// here. The removals run before the loop because removing keys while enumerating them
        /// would throw.
        /// </summary>
        public bool Validate()
        {
            bool bValid = (null != m_optionsSpec);

            if (m_dictionary.ContainsKey(MODELNAME) && string.IsNullOrWhiteSpace(m_dictionary[MODELNAME]))
            {
                m_dictionary.Remove(MODELNAME);
            }
            if (m_dictionary.ContainsKey(SERIALNUMBER) && string.IsNullOrWhiteSpace(m_dictionary[SERIALNUMBER]))
            {
                m_dictionary.Remove(SERIALNUMBER);
            }

            if (null != m_optionsSpec)
            {
                foreach (string openOptName in m_dictionary.Keys)
                {
                    if (m_optionsSpec.Keys.Contains(openOptName))
                    {
                        bValid &= validateOpenOption(openOptName, m_dictionary[openOptName]);
                    }
                }
            }

            return bValid;
        }

        /// <summary>
        /// The fixed keys MODELNAME, SERIALNUMBER and GUID always pass. Any other name passes only
        /// if the spec lists it with a non-empty value list and the value matches; unknown names
        /// fail.
        /// </summary>
        protected bool validateOpenOption(string openOptionName, string value)
        {
            bool bValid = false;

            if (openOptionName == MODELNAME)
            {
                bValid = true;
            }
            else if (openOptionName == SERIALNUMBER)
            {
                bValid = true;
            }
            else if(openOptionName == GUID)
            {
                bValid = true;
            } else if ((null != m_optionsSpec) && m_optionsSpec.Keys.Contains(openOptionName))
            {
                List<string> allowedValues = m_optionsSpec[openOptionName];
                if ((null != allowedValues) && (allowedValues.Count > 0))
                {
                    // A single entry starting with "int" describes a range of the form
                    // int|min|max, where min and max are optional. With "int|0|10", "5" passes,
                    // "11" fails, and "x" fails because it does not parse. A bound that does not
                    // parse is ignored.
                    if ((allowedValues.Count == 1) && allowedValues[0].StartsWith("int")) 
                    {
                        string[] intRange = allowedValues[0].Split('|');
                        int intVal = 0;
                        int intMax = 0;
                        if (int.TryParse(value, out intVal))
                        {
                            bValid = true;
                            if ((intRange.Length > 1) && int.TryParse(intRange[1], out intMax))
                            {
                                bValid = intVal >= intMax;
                            }
                            if ((intRange.Length > 2) && int.TryParse(intRange[2], out intMax))
                            {
                                bValid = bValid && (intVal <= intMax);
                            }
                        }
                    }
                    else
                    {
                        // Otherwise the value must exactly match one list entry. The comparison is
                        // case-sensitive, and AddOpenOption stores values upper-cased.
                        bValid = allowedValues.Contains(value);
                    }
                }
            }

            return bValid;
        }

        /// <summary>
        /// Creates every collection before assigning ModelName and SerialNumber, because those
        /// setters write into m_dictionary.
        /// </summary>
        protected void Initialize(string modelName, string serialNumber)
        {
            m_dictionary = new Dictionary<string, string>();
            m_allowedInterfaces = new List<CONNECTION_TYPE>();

            m_portsToExclude = new List<string>();
            m_portsToInclude = new List<string>();

            ModelName = modelName;
            SerialNumber = serialNumber;
        }

        /// <summary>
        /// Starts with no spec; the internal SetOpenOptionsSpec supplies it later.
        /// </summary>
        public InstrumentOpenCriteria()
        {
            m_optionsSpec = null;
            Initialize(null, null);
        }

        internal void SetOpenOptionsSpec(Dictionary<string, List<string>> openOptions){
            m_optionsSpec = openOptions;
        }

        private List<CONNECTION_TYPE> m_allowedInterfaces;

        private Dictionary<string, List<string>> m_optionsSpec;
    }
}

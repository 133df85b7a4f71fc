/*
 * Stores arbitrary setting values keyed by the combination of a name, a pulser property role and
 * an index, and reads them back. The nested struct serves as the dictionary key, and add and
 * getSetting each build one from their arguments. A key can be added only once, and reading a key
 * that was never added throws, so callers must add a setting before fetching it.
 */
using System;
using System.Collections.Generic;
using ValroLio;

namespace JalviRo
{
    internal class FixedPulserSettings
    {
        #region Inner class SettingProp

        /// <summary>
        /// Equals is not overridden, so two keys match only when name, role and index are all
        /// equal; the same name under another role or index is a separate entry.
        /// </summary>
        internal struct SettingProp
        {
            #region Private member fields

            private string m_name;
            private PulserPropertyRole m_role;
            private int m_index;

            #endregion

            #region Public properties

            internal string Name
            {
                get { return m_name; }
            }
            internal PulserPropertyRole Role
            {
                get { return m_role; }
            }
            internal int Index
            {
                get { return m_index; }
            }

            #endregion

            #region Public Methods

            public override string ToString()
            {
                // Yields text of the form name:role:index, used in the error messages below.
                return String.Format("{0}:{1}:{2}", Name, Role.ToString(), Index);
            }

            #endregion

            #region Construction

            /// <summary>
            /// Index defaults to 0, so settings without an index share that slot.
            /// </summary>
            internal SettingProp(string name, PulserPropertyRole role, int index = 0)
            {
                m_name = name;
                m_role = role;
                m_index = index;
            }
            #endregion
        }
        #endregion

        #region Private member fields

        private Dictionary<SettingProp, object> m_dict;

        #endregion

        #region Public methods

        internal void add(string settingName, PulserPropertyRole role, object value,
                                              int index = 0)
        {
            var prop = new SettingProp(settingName, role, index);
            // Checking first reports a duplicate with the library's own exception and error code
            // instead of the ArgumentException that Dictionary.Add would throw.
            if (m_dict.ContainsKey(prop))
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED,
                    String.Format("FixedPulserSettings.Add('{0}') error already in dictionary.", prop.ToString()));
            }
            m_dict.Add(prop, value);
        }

        internal object getSetting(string settingName, PulserPropertyRole role, int index = 0)
        {
            var prop = new SettingProp(settingName, role, index);
            // A missing key throws rather than returning null.
            if (!m_dict.ContainsKey(prop))
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED,
                    String.Format("FixedPulserSettings.getSetting('{0}') error not in dictionary.", prop.ToString()));
            }
            return m_dict[prop];
        }
        #endregion

        #region Construction

        internal FixedPulserSettings()
        {
            // Each instance starts empty; it holds only what add has stored.
            m_dict = new Dictionary<SettingProp, object>();
        }
        #endregion
    }
}

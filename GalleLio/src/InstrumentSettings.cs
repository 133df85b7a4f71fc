/*
 * Represents a named instrument settings entry backed by a JSON file in a shared folder. The
 * static folder path must be set before the named constructor runs, because that constructor
 * builds the file path by joining the folder, the name and a .json extension. The parameterless
 * constructor leaves the instance uninitialized, with an empty name and path.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using ValroLio;

namespace GalleLio
{
    public class InstrumentSettings
    {
        /// <summary>
        /// True only after the named constructor has built a file path.
        /// </summary>
        public bool m_bInitialized;

        private string m_name;
        private string m_pathname;
        private static string g_pathInstrumentSettingsFolder;

        public static string PathInstrumentSettingsFolder
        {
            get
            {
                return g_pathInstrumentSettingsFolder;
            }
            set
            {
                g_pathInstrumentSettingsFolder = value;
                // Appends a trailing backslash so that adding a name yields a path inside the
                // folder, e.g. C:\Settings becomes C:\Settings\.
                if (!g_pathInstrumentSettingsFolder.EndsWith("\\"))
                {
                    g_pathInstrumentSettingsFolder += "\\";
                }
            }
        }

        public string Name { get { return m_name; } }

        public static List<string> getInstrumentSettingsNames()
        {
            List<string> namesList = new List<string>();
            return (namesList);
        }

        public static InstrumentSettings getInstrumentSettingsInstance(string settingsName)
        {
            InstrumentSettings ss = new InstrumentSettings();
            return (ss);
        }

        public InstrumentSettings()
        {
            m_name = string.Empty;
            m_pathname = string.Empty;
            m_bInitialized = false;
        }

        public InstrumentSettings(string name, ZALRAVEXDotNETManager jsrDotNetManager)
        {
            m_name = name;
            if (g_pathInstrumentSettingsFolder == null)
            {
                throw(new ExceptionZALRAVEXDotNET(ERROR_CODE.SETTINGS_STATIC_FIELD_NOT_SET, "PathInstrumentSettingsFolder static property must be set before constructing instances."));
            }
            // For the name Probe and the folder C:\Settings\ this gives C:\Settings\Probe.json.
            m_pathname = g_pathInstrumentSettingsFolder + name + ".json";

            m_bInitialized = true;
        }

        public void Save(ZALRAVEXDotNETManager jsrDotNetManager)
        {
        }

    }   // InstrumentSettings
}

/*
 * Holds the control panel's settings in memory and moves them to and from the current user's
 * registry under Software, then the company and product subkeys. The constructor sets defaults,
 * and ReadFromRegistry loads every setting, falling back to those same defaults for any missing
 * value. Three store methods each write only their own group: general settings, simulator
 * settings, or the disabled plugin list. Each of these methods calls getRegistryKey first and
 * returns quietly if it yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Microsoft.Win32;
using ValroLio;

namespace GalleLio
{
    /// <summary>
    /// Settings kept under HKCU\Software\TorvoZo\GalleLio; the constants are the registry value
    /// names.
    /// </summary>
    internal class ControlPanelOptions
    {
        /// <summary>
        /// The three CU_ constants name the keys that form the path; the other constants are value
        /// names inside the product key.
        /// </summary>
        public const string CU_KEY = "Software";
        public const string CU_COMPANY_KEY = "TorvoZo";
        public const string CU_PRODUCT_KEY = "GalleLio";
        public const string SHOW_LOG_FORM = "ShowLogForm";
        public const string SCREEN_POS_X = "ScreenPositionX";
        public const string SCREEN_POS_Y = "ScreenPositionY";
        public const string NUM_SIM_INSTR = "NumSimulatedInstruments";
        public const string NUM_PULSERS = "NumPulsersPerSim";
        public const string LOG_WIN_BOUNDS = "LogWindowBounds";
        public const string LOG_LEVEL = "LogLevel";
        public const string ENABLE_SIM = "EnableSimulation";
        public const string DISABLED_PLUGINS = "DisabledPlugins";

        // Initialization options
        public Boolean LoggerFormVisible { get; set; }
        public Point ScreenPosition { get; set; }
        /// <summary>
        /// Returns a new array on each call, so callers cannot change the stored list through it;
        /// it is null only if m_disabledPlugins has been set to null.
        /// </summary>
        public string[] DisabledPlugins
        {
            get
            {
                if (m_disabledPlugins != null)
                {
                    return m_disabledPlugins.ToArray();
                }
                return null;
            }
        }
        public Boolean EnableSimulation { get; set; }
        public Int32 SimulatedInstruments { get; set; }
        public Int32 NumPulsersPerSim { get; set; }
        public Rectangle LoggerWindowBounds { get; set; }
        public int LogLevel { get; set; }

        /// <summary>
        /// These defaults match the fallbacks ReadFromRegistry uses for missing values.
        /// </summary>
        public ControlPanelOptions()
        {
            LoggerFormVisible = false;
            ScreenPosition = new Point(0, 0);
            m_disabledPlugins = new List<string>();
            EnableSimulation = false;
            SimulatedInstruments = 1;
            NumPulsersPerSim = 1;
            LoggerWindowBounds = new Rectangle(0, 0, 0, 0);
            LogLevel = -1;
        }

        /// <summary>
        /// Opens Software with write access, then creates or opens the company and product subkeys
        /// beneath it; any exception is logged and becomes null, which every caller takes as a
        /// signal to do nothing.
        /// </summary>
        protected RegistryKey getRegistryKey()
        {
            RegistryKey cpKey = null;
            try
            {
                RegistryKey swKey = Registry.CurrentUser.OpenSubKey(CU_KEY, true);
                RegistryKey coKey = swKey.CreateSubKey(CU_COMPANY_KEY);
                cpKey = coKey.CreateSubKey(CU_PRODUCT_KEY);
            }
            catch (Exception e)
            {
                JSRDotNET_Logger.logException(e, ":Options:Unable to retrieve Control Panel registry key");
                cpKey = null;
            }

            return cpKey;
        }

        /// <summary>
        /// Writes only the general settings, since simulator values and the disabled plugin list
        /// are saved by their own methods; a failure partway leaves the earlier values already
        /// written.
        /// </summary>
        public void StoreToRegistry()
        {
            RegistryKey key = getRegistryKey();
            if (key == null)
                return;

            try
            {
                JSRDotNET_Logger.logstrSignificant(":Options:Updating Registry - General Settings");
                key.SetValue(SHOW_LOG_FORM, LoggerFormVisible ? 1 : 0, RegistryValueKind.DWord);
                key.SetValue(SCREEN_POS_X, ScreenPosition.X, RegistryValueKind.DWord);
                key.SetValue(SCREEN_POS_Y, ScreenPosition.Y, RegistryValueKind.DWord);
                // Bounds are stored as one X,Y,W,H string; for example Rectangle(10, 20, 300, 400)
                // becomes 10,20,300,400, the form ReadFromRegistry splits and parses back.
                string[] bounds = { LoggerWindowBounds.X.ToString(), LoggerWindowBounds.Y.ToString(), LoggerWindowBounds.Width.ToString(), LoggerWindowBounds.Height.ToString() };
                key.SetValue(LOG_WIN_BOUNDS, String.Join(",", bounds), RegistryValueKind.String);
                key.SetValue(LOG_LEVEL, LogLevel, RegistryValueKind.DWord);
            }
            catch (Exception e)
            {
                JSRDotNET_Logger.logException(e, ":Options:Exception while writing to registry.");
            }
        }

        /// <summary>
        /// Also reads the values written by StoreSimulatorSettings and StoreDisabledPlugins. The
        /// casts expect DWORD values, which come back as int; a value of another kind throws, the
        /// outer catch logs it, and every setting after it keeps its earlier value.
        /// </summary>
        public void ReadFromRegistry()
        {
            RegistryKey key = getRegistryKey();
            if (key == null)
                return;

            try
            {
                JSRDotNET_Logger.logstrSignificant(":Options:Reading from Registry - General Settings");

                Object value = key.GetValue(SHOW_LOG_FORM);
                // Any nonzero DWORD counts as true, which matches the 1 or 0 that StoreToRegistry
                // writes.
                if (value != null) LoggerFormVisible = ((int)value != 0);
                else LoggerFormVisible = false;

                Object x = key.GetValue(SCREEN_POS_X);
                Object y = key.GetValue(SCREEN_POS_Y);
                // Both coordinates must be present; if either is missing, the position falls back
                // to the origin.
                if (x != null && y != null) ScreenPosition = new Point((int)x, (int)y);
                else ScreenPosition = new Point(0, 0);

                value = key.GetValue(DISABLED_PLUGINS);
                // The list is reset before parsing, so an absent, empty or whitespace-only value
                // leaves an empty list rather than the previous one.
                m_disabledPlugins = new List<string>();
                if (value != null)
                {
                    String disabledPlugins = (String)value;
                    if (!string.IsNullOrWhiteSpace(disabledPlugins))
                    {
                        // Entries are kept exactly as stored with no trimming, so "a, b" yields
                        // "a" and " b".
                        m_disabledPlugins = new List<string>(disabledPlugins.Split(','));
                    }
                }

                value = key.GetValue(ENABLE_SIM);
                if (value != null) EnableSimulation = ((int)value != 0);
                else EnableSimulation = false;

                value = key.GetValue(NUM_SIM_INSTR);
                if (value != null) SimulatedInstruments = (int)value;
                else SimulatedInstruments = 1;

                value = key.GetValue(NUM_PULSERS);
                if (value != null) NumPulsersPerSim = (int)value;
                else NumPulsersPerSim = 1;

                value = key.GetValue(LOG_WIN_BOUNDS);
                if (value != null)
                {
                    String bounds = (String)value;
                    String[] points = bounds.Split(',');
                    // Fewer than four parts, or a part that is not an integer, throws here; the
                    // inner catch turns that into an empty rectangle without stopping the
                    // remaining reads.
                    try
                    {
                        LoggerWindowBounds = new Rectangle(int.Parse(points[0]), int.Parse(points[1]), int.Parse(points[2]), int.Parse(points[3]));
                    }
                    catch (Exception)
                    {
                        LoggerWindowBounds = new Rectangle(0, 0, 0, 0);
                    }
                }
                else LoggerWindowBounds = new Rectangle(0, 0, 0, 0);

                value = key.GetValue(LOG_LEVEL);
                if (value != null) LogLevel = (int)value;
                else LogLevel = -1;
            }
            catch (Exception e)
            {
                JSRDotNET_Logger.logException(e, ":Options:Unable to read Control Panel registry key");
            }

        }

        /// <summary>
        /// Writes only the three simulator values, inside its own try, so a failure is logged
        /// instead of thrown.
        /// </summary>
        public void StoreSimulatorSettings()
        {
            RegistryKey key = getRegistryKey();
            if (key == null)
                return;

            JSRDotNET_Logger.logstrSignificant(":Options:Updating Registry - Simulator Settings");
            try
            {
                key.SetValue(ControlPanelOptions.ENABLE_SIM, EnableSimulation ? 1 : 0, RegistryValueKind.DWord);
                key.SetValue(ControlPanelOptions.NUM_SIM_INSTR, SimulatedInstruments, RegistryValueKind.DWord);
                key.SetValue(ControlPanelOptions.NUM_PULSERS, NumPulsersPerSim, RegistryValueKind.DWord);
            }
            catch (Exception e)
            {
                JSRDotNET_Logger.logException(e, ":Options:Exception while writing to registry.");
            }
        }

        public List<string> m_disabledPlugins;

        /// <summary>
        /// Replaces the in-memory list with a copy of the given names, and null or empty input
        /// leaves an empty list. Nothing is saved until StoreDisabledPlugins runs.
        /// </summary>
        public void UpdateDisabledPlugins(IEnumerable<string> disabledPlugins)
        {
            m_disabledPlugins = new List<string>();
            if (disabledPlugins != null && disabledPlugins.Count() > 0)
            {
                m_disabledPlugins.AddRange(disabledPlugins);
            }
        }

        public void StoreDisabledPlugins()
        {
            RegistryKey key = getRegistryKey();
            if (key == null)
            {
                return;
            }
            JSRDotNET_Logger.logstrSignificant(":Options:Updating Registry - Disabled Plugins Setting");
            try
            {
                // An empty or null list is written as an empty string rather than deleting the
                // value, and ReadFromRegistry reads that back as an empty list.
                if (m_disabledPlugins != null && m_disabledPlugins.Count > 0)
                {
                    JSRDotNET_Logger.logstrSignificant(":Options:Disabled Plugins: '" + String.Join(", ",m_disabledPlugins) + "'");
                    key.SetValue(ControlPanelOptions.DISABLED_PLUGINS, String.Join(",", m_disabledPlugins), RegistryValueKind.String);
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant(":Options:Disabled Plugins: <NONE>");
                    key.SetValue(ControlPanelOptions.DISABLED_PLUGINS, "", RegistryValueKind.String);
                }
            }
            catch (Exception e)
            {
                JSRDotNET_Logger.logException(e, ":Options:Exception while writing to registry.");
            }
        }

    }
}

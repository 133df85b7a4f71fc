/*
 * Finds IJSRDotNET back-end plugins in a directory using MEF, admits them by GUID, and creates and
 * configures each one on first request. The required order is LoadPlugins, which registers the
 * built-in GUID, runs the private constructor and then AssembleComponents. Lookups then go through
 * findPlugin, which needs PluginsLoaded and an admitted name. Shutdown shuts down every plugin
 * that was created and disposes the container. After Shutdown the instance and metadata getters
 * return null, GetPluginLibOpenOptions returns an empty dictionary and GetPluginNames throws.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;


namespace ValroLio
{
    internal sealed class ZalravexPluginHelper : IPluginManager
    {
        #region singleton
        /// <summary>
        /// This list is static, so GUIDs registered through AddPluginType apply to every helper
        /// instance. AssembleComponents admits a plugin only if its GUID is blank or appears in
        /// this list.
        /// </summary>
        static List<string> s_pluginTypes = new List<string>();
        #endregion

        #region fields

        /// <summary>
        /// MEF fills this field when ComposeParts(this) runs. Each Lazy entry exposes its metadata
        /// without creating the plugin, and the plugin object is built only when Value is first
        /// read.
        /// </summary>
        [System.ComponentModel.Composition.ImportMany(typeof(IJSRDotNET), RequiredCreationPolicy = CreationPolicy.Shared)]
        private System.Collections.Generic.IEnumerable<Lazy<IJSRDotNET, IJSRDotNETLibMetadata>> m_plugins;

        /// <summary>
        /// Only Shutdown sets this flag. It lets the getters return null after shutdown, whereas
        /// findPlugin throws INTERNAL_SOFTWARE_FAULT when plugins were never loaded.
        /// </summary>
        private bool m_bHasBeenShutdown;
        CompositionContainer m_container;
        
        /// <summary>
        /// Holds the names admitted by AssembleComponents. findPlugin resolves only these names,
        /// even when other plugins were exported.
        /// </summary>
        List<string> m_PluginNames;
        #endregion

        #region properties
        
        /// <summary>
        /// This becomes true only when AssembleComponents finishes without throwing. Shutdown sets
        /// it back to false.
        /// </summary>
        public bool PluginsLoaded
        {
          get;
          private set;
        }

        public string PluginPath 
        { 
            get;
            set;
        }
        #endregion

        #region methods

        /// <summary>
        /// A type already in the list is ignored. To affect filtering, a type must be added before
        /// AssembleComponents runs.
        /// </summary>
        public static void AddPluginType(string type)
        {
          if (!s_pluginTypes.Contains(type))
            s_pluginTypes.Add(type);
        }

        /// <summary>
        /// If pluginType is a registered type that parses as a GUID, this returns the name of the
        /// first admitted plugin whose metadata GUID matches exactly, which is a case-sensitive
        /// string comparison. In every other case the input is returned unchanged. Before plugins
        /// load, GetPluginLibraryMetadata throws through findPlugin.
        /// </summary>
        public string ConvertPluginType(string pluginType)
        {
          if(s_pluginTypes.Contains(pluginType))
          {
            Guid guid;
            bool b_isGUID = Guid.TryParse(pluginType, out guid);
            if(b_isGUID)
            {
              foreach(string plugName in this.m_PluginNames)
              {
                IJSRDotNETLibMetadata metax = GetPluginLibraryMetadata(plugName);
                if(metax != null && metax.GUID == pluginType)
                {
                  pluginType = plugName;
                  break;
                }
              }
            }
          }
          return pluginType;
        }
        /// <summary>
        /// Loads the default plugins to be used.
        /// </summary>
        public static ZalravexPluginHelper LoadPlugins(string pluginPath = null)
        {
          // The built-in GUID is registered before assembly so that plugins carrying it pass the
          // GUID filter. Calling LoadPlugins again does not add it twice.
          AddPluginType("af9fad00-d782-49d7-bb28-22523c04f5ee");

          ZalravexPluginHelper zalravexPlugin = new ZalravexPluginHelper(pluginPath);

          // Any exception from AssembleComponents propagates out of this method, so a helper is
          // never returned half-loaded.
          zalravexPlugin.AssembleComponents();
          return zalravexPlugin;
        }

        /// <summary>
        /// To be called at the end of the program to release connections.
        /// </summary>
        public void Shutdown()
        {
            //Check so that this will perform the desired operations only once. Error/exceptions should only be reported once in futher function calls.
            if (this.PluginsLoaded)
            {
                // The flag is cleared first, so a second call to Shutdown skips the whole block.
                this.PluginsLoaded = false;
                foreach (var itr in m_plugins)
                {
                    // Checking IsValueCreated first avoids reading Value, which would create a
                    // plugin only to shut it down.
                    if (itr.IsValueCreated && itr.Value != null)
                    {
                        itr.Value.Shutdown();
                    }
                }

                m_container.Dispose();
                // From here on m_plugins is null. Every method that reads it is guarded by
                // m_bHasBeenShutdown or PluginsLoaded.
                m_plugins = null;
                m_bHasBeenShutdown = true;
            }
        }

        /// <summary>
        /// Provides the list of all supported libraries.
        /// </summary>
        /// <returns>String containing the names.</returns>
        public string[] GetPluginNames()
        {
            // This throws NOT_FOUND both before loading has happened and after Shutdown.
            if (m_bHasBeenShutdown || this.PluginsLoaded == false)
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NOT_FOUND, "Plugins have not been loaded");

            return this.m_PluginNames.ToArray();
        }


        /// <summary>
        /// Loads and gives the library associated with the requested plugin.
        /// </summary>
        /// <param name="strPluginName">String containing the name of the plugin</param>
        /// <returns>IJSRDotNET instance associated with the plugin</returns>
        public IJSRDotNET GetPluginLibraryInstance(string strPluginName)
        {
            IJSRDotNET returnVal = null;
            if (!m_bHasBeenShutdown)
            {
                try
                {
                  // findPlugin throws if plugins are not loaded, if the name is blank or if the
                  // name is not admitted.
                  Lazy<IJSRDotNET, IJSRDotNETLibMetadata > pLazypLIB = findPlugin(strPluginName);
                  // IsValueCreated must be captured before Value is read, because reading Value
                  // creates the instance. This keeps Configure to a single call per plugin
                  // instance, as the interface requires.
                  bool previouslyLoaded = pLazypLIB.IsValueCreated;
                  returnVal = pLazypLIB.Value;
                  if (returnVal != null && !previouslyLoaded)
                  {
                    // The plugin is configured with its own metadata GUID and with the options
                    // parsed from its OpenOptions.
                    returnVal.Configure(pLazypLIB.Metadata.GUID, this.GetPluginLibOpenOptions(strPluginName));
                  }

                }
                catch (ExceptionZALRAVEXDotNET ex)
                {
                    //Dont handle. Just throw forward.
                    throw ex;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Returns the plugin name for a given library instance.
        /// Usefull in getting plugin name when using the IJSRDotNET instance.
        /// </summary>
        /// <param name="lib">The library instance</param>
        /// <returns>Plugin name</returns>
        public string GetPluginNameFromLibraryInstance(IJSRDotNET lib)
        {
            // The result stays empty if the helper has been shut down, plugins are not loaded, lib
            // is null or no created plugin matches.
            string sPluginName = String.Empty;
            if (!m_bHasBeenShutdown && PluginsLoaded && lib != null)
            {
                foreach (var itr in m_plugins)
                {
                    // Plugins are compared by reference, and only plugins already created are
                    // considered, so the search never instantiates one. Because the loop does not
                    // break, the last match wins.
                    if (itr.IsValueCreated && itr.Value == lib)
                        sPluginName = itr.Metadata.Name;
                }
            }
            return sPluginName;
        }

        /// <summary>
        /// Gets the libraries Facts as defined within each library.
        /// Usefull when trying to determine behavior of the library.
        /// </summary>
        /// <param name="strPluginName">String containing the name of the library whose metadata is to be determined</param>
        /// <returns></returns>
        public IJSRDotNETLibMetadata GetPluginLibraryMetadata(string strPluginName)
        {
            IJSRDotNETLibMetadata returnVal = null;
            if (!m_bHasBeenShutdown)
            {
                try
                {
                  Lazy<IJSRDotNET, IJSRDotNETLibMetadata> lib = findPlugin(strPluginName);
                  // Only the metadata is read, so the plugin itself is not created.
                  returnVal = lib.Metadata;
                }
                catch (ExceptionZALRAVEXDotNET ex)
                {
                    throw ex;
                }

            }
            return returnVal;
        }

        /// <summary>
        /// Each OpenOptions entry has the form "key:v1,v2". For example, "Rate:100,200" becomes the
        /// key "Rate" with the list ["100","200"]. If two entries share a key, Dictionary.Add
        /// throws ArgumentException, which the catch below does not handle.
        /// </summary>
        public Dictionary<string, List<string>> GetPluginLibOpenOptions(string strPluginName)
        {            
            Dictionary<string, List<string>> openOptionsDictionary = new Dictionary<string,List<string>>();
            string[] openOptionsData = null;
            if (!m_bHasBeenShutdown)
            {
                try
                {
                    openOptionsData = findPlugin(strPluginName).Metadata.OpenOptions;
                    if (openOptionsData != null)
                    {
                        foreach (string opts in openOptionsData)
                        {
                            // The shortest usable entry is three characters, such as "a:b".
                            // Entries that are null or two characters or shorter are skipped.
                            if (opts != null && opts.Length > 2)
                            {
                                string[] optionParts = opts.Split(':');
                                // An entry with no colon, or with more than one colon, does not
                                // split into exactly two parts and is skipped.
                                if (optionParts.Length == 2)
                                {
                                    string key = optionParts[0];
                                    string[] optionsAvailable = optionParts[1].Split(',');
                                    List<string> options_enumList = new List<string>(optionsAvailable);
                                    openOptionsDictionary.Add(key, options_enumList);
                                }
                            }
                        }
                    }

                }
                catch (ExceptionZALRAVEXDotNET ex)
                {
                  //Dont handle. Just throw forward.
                  throw ex;
                
                }
            }
            return openOptionsDictionary;
        }
        #endregion

        #region helper

        private ZalravexPluginHelper(string pluginPath)
        {
            m_bHasBeenShutdown = false;

            if(string.IsNullOrWhiteSpace(pluginPath))
            {
                // A blank path defaults to a "plugins" folder beside the executing assembly,
                // joined with a backslash.
                this.PluginPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + @"plugins";
            }
            else
            {
                this.PluginPath = pluginPath;
            }

            PluginsLoaded = false;
            m_PluginNames = new List<string>();
        }

        public void AssembleComponents()
        {
            // The interface version every plugin must match is derived from this assembly's own
            // version.
            int reqPlugInterfaceVersion = ExportZALRAVEXDotNETLibAttribute.CreateInterfaceVersion(Assembly.GetAssembly(GetType()).GetName().Version);
            if(!string.IsNullOrWhiteSpace(this.PluginPath))
            {
              try
              {
                  var pluginLocation = new AggregateCatalog(new DirectoryCatalog(this.PluginPath));

                  m_container = new CompositionContainer(pluginLocation);

                  //Fill the imports of this object
                  this.m_container.ComposeParts(this);
              }
              catch (ReflectionTypeLoadException ex)
              {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(ex.Message);
                // Each loader exception's message is appended, so the wrapped error shows which
                // type loads failed and not only the outer message.
                foreach (Exception exSub in ex.LoaderExceptions)
                {
                    sb.AppendLine(exSub.Message);
                }
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PLUGIN_LOAD_ERROR, "Error loading plugins: " + sb.ToString(), ex);
              }
              catch (Exception ex)
              {
                  // Any other failure while building the catalog or composing is wrapped as
                  // PLUGIN_LOAD_ERROR, and the original exception is kept as the inner exception.
                  throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PLUGIN_LOAD_ERROR, "Error loading plugins: " + ex.Message, ex);
              }


              // Every exported plugin is checked, including plugins the GUID filter will reject. A
              // single version mismatch or duplicate name aborts the whole load and leaves
              // PluginsLoaded false.
              foreach (var itr in m_plugins)
              {
                  // Check that the plugins are using the interface version that the SDK wants
                  if (itr.Metadata.InterfaceVersion != reqPlugInterfaceVersion)
                  {
                    ERROR_CODE errorCode = ERROR_CODE.VERSION_MISMATCH;
                    string message = "Plugin Version Mismatch: '{0}'({1}) Plugin Interface Version: {2} SDK Version: {3}";
                    throw new ExceptionZALRAVEXDotNET(errorCode, string.Format(message, itr.Metadata.Name, itr.Metadata.Version, itr.Metadata.InterfaceVersion, reqPlugInterfaceVersion));
                  }

                  // The duplicate check compares only against names already admitted. A rejected
                  // plugin that shares a name with a later plugin therefore does not trigger it.
                  if (m_PluginNames.Contains(itr.Metadata.Name))
                  {
                      //plugin with this name was found once before, this cannot go ahead.Exception should be thrown.
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PLUGIN_LOAD_ERROR, string.Format("Duplicate plugins found for '{0}'", itr.Metadata.Name));
                  }
                  if (string.IsNullOrWhiteSpace(itr.Metadata.GUID) || s_pluginTypes.Contains(itr.Metadata.GUID))
                  {
                    m_PluginNames.Add(itr.Metadata.Name);
                  }
              }
              // This line is reached only if every plugin passed the checks.
              PluginsLoaded = true;
            }
            else
            {
                // The constructor replaces a blank path with the default, so this branch runs only
                // if PluginPath was set blank after construction.
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "PluginPath cannot be an empty string");
            }
        }

        /// <summary>
        /// Internal function to call all time time the IJSRDotNET instance has to be used. 
        /// </summary>
        /// <param name="pluginName"></param>
        /// <returns></returns>
        private Lazy<IJSRDotNET, IJSRDotNETLibMetadata> findPlugin(string pluginName)
        {
            Lazy<IJSRDotNET, IJSRDotNETLibMetadata> returnVal = null;
            if (!PluginsLoaded)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, "Plugins have not been loaded");
            }
            else if (string.IsNullOrWhiteSpace(pluginName))
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "Plugin name is null or empty string");
            }
            else
            {
                // A name that was exported but not admitted still ends in NOT_FOUND.
                if (m_PluginNames.Contains(pluginName))
                {
                    foreach (var itr in m_plugins)
                    {
                        // The name comparison is exact and case-sensitive, and the first match is
                        // returned.
                        if (pluginName == itr.Metadata.Name)
                        {
                            returnVal = itr;
                            break;
                        }
                    }
                }

                if (returnVal == null)
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NOT_FOUND, string.Format("Plugin name '{0}' was not found", pluginName));
            }
            return returnVal;
        }
        #endregion

    }
}

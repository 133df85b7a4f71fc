using System;
using System.Collections.Generic;

namespace ValroLio
{
    /// <summary>
    /// Internal contract for the plugin host; plugin names are the metadata Name values.
    /// </summary>
    internal interface IPluginManager
    {
        /// <summary>
        /// Returns true if plugins are loaded. Returns false after <see cref="Shutdown"/> is called.
        /// </summary>
        bool PluginsLoaded { get; }

        /// <summary>
        /// Get or set the plugin path. If not set, the directouy of the executing assembly
        /// is used.
        /// </summary>
        string PluginPath { get; set;}

        /// <summary>
        /// Shuts down all plugins. To be called once all discovery has finished.
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Get the names of all available plugins.
        /// </summary>
        /// <returns>An array of strings, each the name of an available plugin.</returns>
        string[] GetPluginNames();

        /// <summary>
        /// Get an instance of an instance of <see cref="IJSRDotNET"/> for the plugin indicated by the submitted string name.
        /// </summary>
        /// <param name="strPluginName">String naming the plugin in <see cref="IJSRDotNETLibMetadata.Name"/>.</param>
        /// <returns>The instance of the plugin back-end library as <see cref="IJSRDotNET"/>,
        /// or null if the plugin name is not found or <see cref="Shutdown"/> has been called.</returns>
        IJSRDotNET GetPluginLibraryInstance(string strPluginName);

        /// <summary>
        /// Get the name of the plugin being used by the instance of <see cref="IJSRDotNET"/> provided.
        /// </summary>
        /// <param name="lib">An instance of <see cref="IJSRDotNET"/>.</param>
        /// <returns>The name of the plugin.</returns>
        string GetPluginNameFromLibraryInstance(IJSRDotNET lib);

        /// <summary>
        /// Get the metadata of the plugin back end library associated with the submitted string name.
        /// Note that this need not create an instance of the plugin library.
        /// </summary>
        /// <param name="strPluginName">String naming the plugin in <see cref="IJSRDotNETLibMetadata.Name"/>.</param>
        /// <returns>The instance of the plugin back-end library metadata as <see cref="IJSRDotNET"/>,
        /// or null the plugin name is not found or <see cref="Shutdown"/> has been called.</returns>
        IJSRDotNETLibMetadata GetPluginLibraryMetadata(string strPluginName);

        /// <summary>
        /// Get the library options that are associated with IJSRDotNET instance for the specified plugin name.
        /// </summary>
        /// <param name="strPluginName">String naming the plugin in <see cref="IJSRDotNETLibMetadata.Name"/>.</param>
        /// <returns>Returns a <see cref="Dictionary{String}{List}"/> which describes the libraries options.</returns>
        Dictionary<string, List<string>> GetPluginLibOpenOptions(string strPluginName);
    }
}

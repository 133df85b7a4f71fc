using System;

namespace ValroLio
{
    /// <summary>
    /// Export metadata, readable without creating the driver, used to filter and look plugins up.
    /// </summary>
    public interface IJSRDotNETLibMetadata
    {
        /// <summary>
        /// Get the Name of the back end library.
        /// </summary>
        string Name{ get; }

        /// <summary>
        /// Get the unique GUID of the back end library.
        /// </summary>
        string GUID { get; }
        /// <summary>
        /// Get the friendly . Is the human readable version of the name of the library and is desinged to be user friendly. Should not be used to reference the library for anyother operations.
        /// </summary>
        string FriendlyName{ get; }

        /// <summary>
        /// Get the connection types supported by the back end library.
        /// </summary>
        CONNECTION_TYPE[] ConnectionType { get; }

        /// <summary>
        /// Instrument models the driver claims to support.
        /// </summary>
        string[] SupportedModels { get; }

        /// <summary>
        /// Get an array of possible settings which can be configured.
        /// </summary>
        string[] OpenOptions { get; }

        /// <summary>
        /// To indicate the remote procedure call interface version to be referenced during building with the Sample SDK.
        /// Sample SDK determines out of date API code using this element.
        /// </summary>
        int InterfaceVersion { get; }

        /// <summary>
        /// Get the Version of the back end library.
        /// </summary>
        string Version { get; }
    }
}

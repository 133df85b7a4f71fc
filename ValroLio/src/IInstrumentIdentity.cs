using System;

namespace ValroLio
{
    /// <summary>
    /// Contains ID's which need to be provided when adding a new instrument. 
    /// Unique identifier for every specific instrument connected to the system.
    /// This enables the IPulserReceiver value to be used to reference a instrument regardless of different types of connections the computer has.
    /// </summary>
    public interface IInstrumentIdentity : IEquatable<IInstrumentIdentity>, IEquatable<string>
    {
        /// <summary>
        /// Get the model name of the instrument.
        /// </summary>
        string ModelName { get; }

        /// <summary>
        /// Get the serial number associated with the instrument.
        /// </summary>
        string SerialNum { get; }

        /// <summary>
        /// Determines the port the instrument should be located on the system.
        /// </summary>
        string Port { get; }

        /// <summary>
        /// Get the name of the plugin managing this instrument.
        /// </summary>
        string PluginName { get; }


        /// <summary>
        /// Consolidates ModelName, SerialNum, Port and PluginName into a single string.
        /// </summary>
        /// <returns>Returns a string containing the combined description.</returns>
        string GetDescription();

        /// <summary>
        /// Consolidates ModelName, SerialNum, Port and PluginName into a single string that is also a valid id string.
        /// </summary>
        /// <returns>Returns a string containing the combined description.</returns>
        string ToString();

    }
}

using System;
using System.Linq;

namespace JalviRo
{
    public interface IFormDeviceSelectorClient
    {
        /// <summary>
        /// Called before instruments are selected
        /// </summary>
        /// <returns>True if instruments can be loaded</returns>
        bool LoadInstrument(string path);

        /// <summary>
        /// Called after valid instruments are sucessfully loaded from the client
        /// </summary>
        /// <returns>Instrument file to load</returns>
        string GetInstrumentFilename(String displayName);

        /// <summary>
        /// Called after valid instruments are sucessfully loaded from the client
        /// </summary>
        /// <returns>Available Pulser Names</returns>
        string[] GetInstrumentPulserNames(String displayName);
        /// <summary>
        /// Returns the receiver names offered for the instrument with this display name, the
        /// receiver counterpart of GetInstrumentPulserNames.
        /// </summary>
        string[] GetInstrumentReceiverNames(String displayName);

        /// <summary>
        /// Records the chosen instrument, pulser and receiver; setDefault also makes this
        /// combination the default.
        /// </summary>
        void SelectInstrument(String displayName, String pulser, String receiver, bool setDefault);
        /// <summary>
        /// True when this exact instrument, pulser and receiver combination is the current default.
        /// </summary>
        bool IsDefault(String displayName, String pulser, String receiver);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace ValroLio
{
    /// <summary>
    /// Kinds of events a driver reports during instrument discovery.
    /// </summary>
    public enum DiscoveryEventType
    {
        /// <summary>
        ///  Discovery Event for calling process for start (useful for starting process indicator)
        /// </summary>
        DISCOVERY_STARTED,
        
        /// <summary>
        /// Discovery Event for finding new instrument
        /// NOTES: this can come when first starting and calling "StartInstrumentDiscovery"
        /// </summary>
        NEW_INSTRUMENT,

        /// <summary>
        /// Discovery event to signify all sub processes have finished (useful for logic to stop processes)
        /// </summary>
        DISCOVERY_COMPLETE,

        /// <summary>
        /// Discovery event for error during discovery
        /// </summary>
        DISCOVERY_ERROR
    }
    
    /// <summary>
    /// Flags, so a state can combine bits, for example ACTIVE | PENDING = 3.
    /// </summary>
    [Flags]
    public enum DiscoveryStateFlags
    {
      NONE = 0,

      ACTIVE = (1<<0),

      PENDING = (1<<1),
        
      STOPPED_ON_ERR = (1<<2),

      TIMEOUT = (1<<3)
    }

    public enum CONNECTION_TYPE
    {
        SOFTWARE = 0,
        SERIALPORT = 1,
        PCI = 2,
        USB = 3,
        ETHERNET = 4,
        FIREWIRE = 5,
        BLUETOOTH = 6
    }

    /// <summary>
    /// Contract each driver plugin exports; the plugin helper calls Configure once on first
    /// creation and Shutdown when it shuts down.
    /// </summary>
    public interface IJSRDotNET
    {
        /// <summary>
        /// Describes which instruments the driver will open.
        /// </summary>
        InstrumentOpenCriteria InstrumentOpenCriteria
        {
            get;
        }

        /// <summary>
        /// Turns the driver's instrument discovery on or off.
        /// </summary>
        bool InstrumentDiscoveryEnable
        {
            get;
            set;
        }
        
        /// <summary>
        /// Gets the PluginName,
        /// Normally this would be plugin name Library.Instrument 
        /// ie: ZALRAVEX_JPR.DPR300
        /// </summary>
        string PluginName
        {
            get;
        }
        /// <summary>
        /// Returns the PulserReceiver for the specified PulserReceiverIdentity.
        /// </summary>
        /// <param name="id">The <see cref="IPulserReceiverIdentity"/> of the pulser receiver.</param>
        /// <returns>An instance of <see cref="ValroLio.IPulserReceiver"/>.</returns>
        IPulserReceiver GetPulserReceiver(IPulserReceiverIdentity id);
        
        /// <summary>
        /// To get an array of identities for all instruments currently available to the SDK.
        /// This should be called after Identifymanager.Start() or when a event is received from discovery
        /// </summary>
        IInstrumentIdentity[] InstrumentIdentities
        {
            get;
        }

        /// <summary>
        /// Event that is called when a new instrument is discovered by the <see cref="ValroLio.ZALRAVEXDotNETManager"/>
        /// <example>
        ///  This sample shows how to subscribe to the InstrumentDiscoveredEventHandler event.
        ///  <code>
        ///     OpenLib.InstrumentDiscoveredEventHandler += new System.EventHandler&lt;EventArgsInstrumentDiscovered&gt;(instrumentDiscovered);
        ///     OpenLib.StartInstrumentDiscovery();
        ///  </code>
        /// </example>
        /// </summary>
        event EventHandler<EventArgsInstrumentDiscovered> InstrumentDiscoveredEventHandler;


        /// <summary>
        /// Returns an array of <see cref="ValroLio.IPulserReceiver"/> for a given instrument specified by an <see cref="ValroLio.IInstrumentIdentity"/>
        /// </summary>
        /// <param name="instId"> An instrument returned from <see cref="IInstrumentIdentity"/>.</param>
        /// <returns></returns>
        IPulserReceiver[] GetPulserReceivers(IInstrumentIdentity instId);

        /// <summary>
        /// Returns an array of <see cref="ValroLio.IPulserReceiver"/> for a given instrument specified by its model name and serial number.
        /// </summary>
        /// <param name="modelName"></param>
        /// <param name="serialNum"></param>
        /// <returns></returns>
        IPulserReceiver[] GetPulserReceivers(string modelName, string serialNum);

        /// <summary>
        /// Configures and sets the options for the IJSRDotNET which is being used by the SDK.
        /// This needs to be called before using the class depending on whether the back end needs and type of configuration or not.
        /// Note: This function needs to be called only once per session. Calling it mutiple times before calling Shutdown() will result in exceptions being thrown.
        /// </summary>
        /// <param name="info">An id to supply in the configuration. is AKA Plugin GUID</param>
        /// <param name="options">A Dictionary containing desired options when configuring the library. Can be null </param>
        void Configure(string info, Dictionary<string, List<string>> options);

        /// <summary>
        /// Needs to be called to clean up all the allocated memory and resources. Note: This function needs to be called only once per session. Calling it mutiple times before calling Shutdown() will result in exceptions being thrown.
        /// </summary>
        void Shutdown();

        /// <summary>
        /// To reset the instrument if communication has failed.
        /// If error recovery fails the plugin should throw.
        /// </summary>
        /// <returns>True if it is able to recover successfully</returns>
        bool Reset();

        /// <summary>
        /// Gets and Sets the communication timeout
        /// </summary>
        int TimeoutMSec { get; set; }

        /// <summary>
        /// Number of buffered log lines waiting to be read.
        /// </summary>
        int GetLogLineCount();

        /// <summary>
        /// Returns the oldest buffered log line; use with GetLogLineCount to drain the log in
        /// order.
        /// </summary>
        string GetEarliestLogLine();



    }
}

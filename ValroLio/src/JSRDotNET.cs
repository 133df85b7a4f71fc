/*
 * Abstract base for driver plugins. Subclasses supply discovery, shutdown and the pulser-receiver
 * lookups, while the base keeps the open criteria and the discovery flag and merges option specs.
 * The discovery events are built here and raised synchronously on the caller's thread, with the
 * plugin as sender. Setting InstrumentDiscoveryEnable calls the subclass first and stores the flag
 * afterwards. If enableInstrumentDiscovery throws, the flag keeps its old value. Shutdown passes
 * through to doShutdown only on its first call.
 */
using System;
using System.Collections.Generic;

namespace ValroLio
{
    /// <summary>
    /// Base of every driver plugin: keeps the open criteria and the discovery switch, merges the
    /// option specs of repeated Configure calls, and raises the discovery events with the plugin
    /// as sender.
    /// </summary>
    public abstract class JSRDotNET : IJSRDotNET
    {
        protected InstrumentOpenCriteria m_OpenCriteria;
        protected bool m_DiscoveryEnable;
        private bool m_bShutdown;

        protected JSRDotNET()
        {
            m_OpenCriteria = new InstrumentOpenCriteria();
        }

        public event EventHandler<EventArgsInstrumentDiscovered> InstrumentDiscoveredEventHandler;

        public InstrumentOpenCriteria InstrumentOpenCriteria
        {
            get { return m_OpenCriteria; }
        }

        public bool InstrumentDiscoveryEnable
        {
            get { return m_DiscoveryEnable; }
            set
            {
                // Validate runs on every set, even when the value is unchanged, and its result
                // reaches the subclass as validated. The getter still returns the old value while
                // this call runs.
                enableInstrumentDiscovery(value, m_OpenCriteria, m_OpenCriteria.Validate());
                m_DiscoveryEnable = value;
            }
        }

        public string PluginName
        {
            // The runtime type name of the concrete plugin, not of this base class.
            get { return GetType().Name; }
        }

        public virtual int TimeoutMSec { get; set; }

        /// <summary>
        /// May be called more than once (plugin constructor, then the loader): each call adds its
        /// option specs to those already known.
        /// </summary>
        public void Configure(string info, Dictionary<string, List<string>> options)
        {
            // Merges into the spec already held, starting from empty when there is none. For
            // example, {"Port":["A"]} merged with {"Port":["A","B"]} gives {"Port":["A","B"]},
            // because values are added without duplicates.
            Dictionary<string, List<string>> spec = m_OpenCriteria.GetOpenOptionsSpec();
            if (spec == null)
                spec = new Dictionary<string, List<string>>();
            if (options != null)
            {
                foreach (KeyValuePair<string, List<string>> kvp in options)
                {
                    if (!spec.ContainsKey(kvp.Key))
                        spec[kvp.Key] = new List<string>();
                    foreach (string value in kvp.Value)
                    {
                        if (!spec[kvp.Key].Contains(value))
                            spec[kvp.Key].Add(value);
                    }
                }
            }
            m_OpenCriteria.SetOpenOptionsSpec(spec);
            // info is stored as the GUID open option only when it has non-whitespace text.
            if (!String.IsNullOrWhiteSpace(info))
                m_OpenCriteria.AddOpenOption(InstrumentOpenCriteria.GUID, info);
        }

        public void Shutdown()
        {
            if (!m_bShutdown)
            {
                // The flag is set before doShutdown runs, so a repeated call, or one made from
                // inside doShutdown, returns without running it again.
                m_bShutdown = true;
                doShutdown();
            }
        }

        public virtual bool Reset()
        {
            return true;
        }

        /// <summary>
        /// Logging is not kept per plugin: the count is always 0 and the earliest line is always
        /// null.
        /// </summary>
        public int GetLogLineCount()
        {
            return 0;
        }

        public string GetEarliestLogLine()
        {
            return null;
        }

        public abstract IPulserReceiver GetPulserReceiver(IPulserReceiverIdentity id);
        public abstract IInstrumentIdentity[] InstrumentIdentities { get; }
        public abstract IPulserReceiver[] GetPulserReceivers(IInstrumentIdentity instId);
        public abstract IPulserReceiver[] GetPulserReceivers(string modelName, string serialNum);

        protected abstract void doShutdown();
        protected abstract void enableInstrumentDiscovery(bool enable, InstrumentOpenCriteria ioc, bool validated);

        protected void sendEvent(EventArgsInstrumentDiscovered e)
        {
            // Reads the handler once into a local, so a handler removed between the null check and
            // the call does not cause a null call.
            EventHandler<EventArgsInstrumentDiscovered> handler = InstrumentDiscoveredEventHandler;
            if (handler != null)
                handler(this, e);
        }

        protected void fireDiscoveryStartedEvent()
        {
            sendEvent(EventArgsInstrumentDiscovered.CreateStartedEvent());
        }

        protected void fireDiscoveryCompleteEvent(DiscoveryStateFlags flags)
        {
            sendEvent(EventArgsInstrumentDiscovered.CreateCompleteEvent(flags));
        }

        protected void fireInstrumentDiscoveredEvent(IInstrumentIdentity id, bool morePending)
        {
            // Asks the subclass for the instrument's pulser-receivers, so the instrument must
            // already be known to it when this runs.
            IPulserReceiver[] prs = GetPulserReceivers(id);
            IPulserReceiverIdentity[] ids = new IPulserReceiverIdentity[prs.Length];
            for (int i = 0; i < prs.Length; i++)
            {
                ids[i] = prs[i].Id;
            }
            // The flags are always ACTIVE, with PENDING added when the caller says more
            // instruments are still to be reported.
            sendEvent(EventArgsInstrumentDiscovered.CreateNewInstrumentEvent(id, ids,
                DiscoveryStateFlags.ACTIVE | (morePending ? DiscoveryStateFlags.PENDING : DiscoveryStateFlags.NONE)));
        }

        protected void fireExceptionDiscoveryEvent(Exception e, bool stop)
        {
            ExceptionZALRAVEXDotNET ex = e as ExceptionZALRAVEXDotNET;
            // Any other exception is wrapped as DEVICE_DISCOVERY_ERROR, keeping the original as
            // the inner exception.
            if (ex == null)
                ex = new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_DISCOVERY_ERROR, e.Message, e);
            // With stop true, STOPPED_ON_ERR replaces ACTIVE in the flags.
            sendEvent(EventArgsInstrumentDiscovered.CreateErrorEvent(ex, stop ? DiscoveryStateFlags.STOPPED_ON_ERR : DiscoveryStateFlags.ACTIVE));
        }
    }
}

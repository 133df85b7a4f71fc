/*
 * Carries one manager notification. The private constructor sets the type, plugin name and
 * pulser-receiver identity, and each Create method adds through an object initializer only the
 * properties its NOTIFY_TYPE uses. Every other property keeps its default: null, 0, false or the
 * first enum value. The derived getters follow PulserReceiverId to InstrumentId and fall back when
 * either is missing. Events built without an identity, such as discovery started or complete, can
 * therefore still be asked for Model, Serial or PRIndex.
 */
using System;

namespace ValroLio
{
    /// <summary>
    /// A notification the manager hands to the application's NotifyEventHandler; only the static
    /// Create methods build one, each filling the fields of its NOTIFY_TYPE.
    /// </summary>
    public class EventArgsManagerNotify : EventArgs
    {
        public NOTIFY_TYPE NotifyType { get; private set; }
        public string PluginName { get; private set; }
        public IPulserReceiverIdentity PulserReceiverId { get; private set; }
        public string[] Info { get; private set; }
        public double MaxFrequency { get; private set; }
        public PulserReceiverState State { get; private set; }
        public string PropertyName { get; private set; }
        public object NewValue { get; private set; }
        public PulserPropertyDataType DataType { get; private set; }
        public bool WasCurrent { get; private set; }
        public string ExceptionTypeInfo { get; private set; }
        public string ErrorMsg { get; private set; }
        public string ErrorText { get; private set; }
        public DiscoveryStateFlags DiscoverState { get; private set; }

        /// <summary>
        /// Null when the event has no pulser-receiver identity, as for the discovery started and
        /// complete events.
        /// </summary>
        public IInstrumentIdentity InstrumentId { get { return (PulserReceiverId == null) ? null : PulserReceiverId.InstrumentId; } }
        /// <summary>
        /// Empty string, not null, when no instrument identity is present. Serial below follows the
        /// same rule.
        /// </summary>
        public string Model { get { return (InstrumentId == null) ? String.Empty : InstrumentId.ModelName; } }
        public string Serial { get { return (InstrumentId == null) ? String.Empty : InstrumentId.SerialNum; } }
        /// <summary>
        /// -1 stands for "no pulser-receiver" when the event has no identity.
        /// </summary>
        public int PRIndex { get { return (PulserReceiverId == null) ? -1 : PulserReceiverId.PulserReceiverIndex; } }

        private EventArgsManagerNotify(NOTIFY_TYPE type, string pluginName, IPulserReceiverIdentity id)
        {
            NotifyType = type;
            PluginName = pluginName;
            PulserReceiverId = id;
        }

        static public EventArgsManagerNotify CreateDiscoveryEvent(string pluginName, IPulserReceiverIdentity id, string[] info, double maxFrequency, PulserReceiverState state, DiscoveryStateFlags flags)
        {
            // The only factory that fills Info and MaxFrequency.
            return new EventArgsManagerNotify(NOTIFY_TYPE.PULSER_RCVR_DISCOVERED, pluginName, id) { Info = info, MaxFrequency = maxFrequency, State = state, DiscoverState = flags };
        }

        static public EventArgsManagerNotify CreatePRChangedEvent(string pluginName, IPulserReceiverIdentity id)
        {
            return new EventArgsManagerNotify(NOTIFY_TYPE.CURRENT_PULSER_RCVR_CHANGED, pluginName, id);
        }

        static public EventArgsManagerNotify CreateDetachEvent(string pluginName, IPulserReceiverIdentity id, bool wasCurrent)
        {
            // State is always DETACHED here, whatever the caller's view of the device was.
            return new EventArgsManagerNotify(NOTIFY_TYPE.PULSER_RCVR_DETACH, pluginName, id) { WasCurrent = wasCurrent, State = PulserReceiverState.DETACHED };
        }

        static public EventArgsManagerNotify CreateDiscoveryStartedEvent(string pluginName, DiscoveryStateFlags flags)
        {
            return new EventArgsManagerNotify(NOTIFY_TYPE.DISCOVERY_STARTED, pluginName, null) { DiscoverState = flags };
        }

        static public EventArgsManagerNotify CreateDiscoveryCompleteEvent(string pluginName, DiscoveryStateFlags flags)
        {
            return new EventArgsManagerNotify(NOTIFY_TYPE.DISCOVERY_COMPLETE, pluginName, null) { DiscoverState = flags };
        }

        static public EventArgsManagerNotify CreatePropertyChangeEvent(string pluginName, IPulserReceiverIdentity id, string propertyName, object newValue, PulserPropertyDataType dataType)
        {
            return new EventArgsManagerNotify(NOTIFY_TYPE.PROPERTY_CHANGE, pluginName, id) { PropertyName = propertyName, NewValue = newValue, DataType = dataType };
        }

        static public EventArgsManagerNotify CreateStateChangeEvent(string pluginName, IPulserReceiverIdentity id, PulserReceiverState state)
        {
            // The state is stored both in State and, boxed, in NewValue, so a handler reading
            // NewValue as it does for property changes still gets it.
            return new EventArgsManagerNotify(NOTIFY_TYPE.STATE_CHANGE, pluginName, id) { State = state, NewValue = state };
        }

        static public EventArgsManagerNotify CreateErrorEvent(string pluginName, string exceptionType, string context, string stackTrace, DiscoveryStateFlags flags)
        {
            // The context argument lands in ErrorMsg and the stack trace in ErrorText. This
            // overload carries discovery flags but no identity, so PRIndex is -1.
            return new EventArgsManagerNotify(NOTIFY_TYPE.ERROR, pluginName, null) { ExceptionTypeInfo = exceptionType, ErrorMsg = context, ErrorText = stackTrace, DiscoverState = flags };
        }

        static public EventArgsManagerNotify CreateErrorEvent(string pluginName, string exceptionType, string context, string stackTrace, IPulserReceiverIdentity id)
        {
            // This overload carries an identity and leaves DiscoverState at its default value.
            return new EventArgsManagerNotify(NOTIFY_TYPE.ERROR, pluginName, id) { ExceptionTypeInfo = exceptionType, ErrorMsg = context, ErrorText = stackTrace };
        }
    }
}

/*
 * Describes one request for the manager's request thread. The private constructor sets the type
 * and identity, and each Create method adds only the fields its REQUEST_TYPE uses. Unset fields
 * keep their defaults: PropertyName and NewValue stay null, and DataType and DiscoverEnable keep
 * their zero values.
 */
using System;

namespace ValroLio
{
    /// <summary>
    /// A request queued for the manager's request thread; only the static Create methods build one.
    /// </summary>
    internal class EventArgsManagerRequest : EventArgs
    {
        public REQUEST_TYPE RequestType { get; private set; }
        public IPulserReceiverIdentity PulserReceiverId { get; private set; }
        public string PropertyName { get; private set; }
        public object NewValue { get; private set; }
        public PulserPropertyDataType DataType { get; private set; }
        public bool DiscoverEnable { get; private set; }

        /// <summary>
        /// Returns an empty string when there is no identity. Serial below does the same.
        /// </summary>
        public string Model { get { return (PulserReceiverId == null) ? String.Empty : PulserReceiverId.InstrumentId.ModelName; } }
        public string Serial { get { return (PulserReceiverId == null) ? String.Empty : PulserReceiverId.InstrumentId.SerialNum; } }
        /// <summary>
        /// -1 means the request carries no pulser-receiver identity.
        /// </summary>
        public int PRIndex { get { return (PulserReceiverId == null) ? -1 : PulserReceiverId.PulserReceiverIndex; } }

        private EventArgsManagerRequest(REQUEST_TYPE type, IPulserReceiverIdentity id)
        {
            RequestType = type;
            PulserReceiverId = id;
        }

        static public EventArgsManagerRequest CreateAddPREvent(IPulserReceiverIdentity id)
        {
            return new EventArgsManagerRequest(REQUEST_TYPE.ADD_PULSER_RCVR, id);
        }

        static public EventArgsManagerRequest CreateSelectPREvent(IPulserReceiverIdentity id)
        {
            return new EventArgsManagerRequest(REQUEST_TYPE.SELECT_PULSER_RCVR, id);
        }

        static public EventArgsManagerRequest CreatePropReadEvent(IPulserReceiverIdentity id, string propertyName)
        {
            // Carries only the property name. NewValue stays null.
            return new EventArgsManagerRequest(REQUEST_TYPE.PROPERTY_READ, id) { PropertyName = propertyName };
        }

        static public EventArgsManagerRequest CreatePropWriteEvent(IPulserReceiverIdentity id, string propertyName)
        {
            // Also carries only the name, with no value.
            return new EventArgsManagerRequest(REQUEST_TYPE.PROPERTY_WRITE, id) { PropertyName = propertyName };
        }

        static public EventArgsManagerRequest CreatePropChangeEvent(IPulserReceiverIdentity id, string propertyName, object newValue, PulserPropertyDataType dataType)
        {
            // The only factory that fills DataType together with a value.
            return new EventArgsManagerRequest(REQUEST_TYPE.SEND_PROP_CHANGE_NOTIFICATION, id) { PropertyName = propertyName, NewValue = newValue, DataType = dataType };
        }

        static public EventArgsManagerRequest CreateStateChangeEvent(IPulserReceiverIdentity id, PulserReceiverState state)
        {
            // The state goes into NewValue as a boxed PulserReceiverState. DataType keeps its
            // default.
            return new EventArgsManagerRequest(REQUEST_TYPE.STATE_CHANGE, id) { NewValue = state };
        }

        static public EventArgsManagerRequest CreateDetachPREvent(IPulserReceiverIdentity id)
        {
            return new EventArgsManagerRequest(REQUEST_TYPE.SEND_PULSER_RCVR_DETACH_NOTIFICATION, id);
        }
    }
}

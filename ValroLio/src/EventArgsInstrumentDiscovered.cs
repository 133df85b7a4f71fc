/*
 * Carries the data for instrument-discovery notifications. Four static factories each build an
 * instance for one DiscoveryEventType and fill in only the members that kind of event uses,
 * leaving the rest at the constructor's null defaults. Consumers should branch on NotifyType
 * before reading InstrumentId, PulserReceiverIds or ZALRAVEXException, since the members that
 * don't belong to that event are null.
 */
namespace ValroLio
{
    using System;

    public class EventArgsInstrumentDiscovered : EventArgs
    {
        /// <summary>
        /// The private setter fixes the event kind at construction, while the other members have
        /// protected setters so subclasses can fill them.
        /// </summary>
        public DiscoveryEventType NotifyType { get; private set; }

        public IInstrumentIdentity InstrumentId { get; protected set; }

        public IPulserReceiverIdentity[] PulserReceiverIds { get; protected set; }

        public ExceptionZALRAVEXDotNET ZALRAVEXException { get; protected set; }

        public DiscoveryStateFlags DiscoverState { get; protected set; }


        // ==================== CONSTRUCTORS ================================
        static public EventArgsInstrumentDiscovered CreateNewInstrumentEvent(
            IInstrumentIdentity identity,
            IPulserReceiverIdentity[] pulserReceiverIds,
            DiscoveryStateFlags stateFlags = DiscoveryStateFlags.ACTIVE)
        {
            EventArgsInstrumentDiscovered args = new EventArgsInstrumentDiscovered(DiscoveryEventType.NEW_INSTRUMENT);
            args.InstrumentId = identity;
            args.PulserReceiverIds = pulserReceiverIds;
            args.DiscoverState = stateFlags;
            return args;
        }

        /// <summary>
        /// Unlike the other factories, the started event takes no state flags and is always marked
        /// ACTIVE.
        /// </summary>
        static public EventArgsInstrumentDiscovered CreateStartedEvent()
        {
            EventArgsInstrumentDiscovered args = new EventArgsInstrumentDiscovered(DiscoveryEventType.DISCOVERY_STARTED);
            args.DiscoverState = DiscoveryStateFlags.ACTIVE;
            return args;
        }

        static public EventArgsInstrumentDiscovered CreateCompleteEvent(DiscoveryStateFlags stateFlags = DiscoveryStateFlags.ACTIVE)
        {
            EventArgsInstrumentDiscovered args = new EventArgsInstrumentDiscovered(DiscoveryEventType.DISCOVERY_COMPLETE);
            args.DiscoverState = stateFlags;
            return args;
        }

        static public EventArgsInstrumentDiscovered CreateErrorEvent(
            ExceptionZALRAVEXDotNET eZALRAVEX,
            DiscoveryStateFlags stateFlags = DiscoveryStateFlags.ACTIVE)
        {
            EventArgsInstrumentDiscovered args = new EventArgsInstrumentDiscovered(DiscoveryEventType.DISCOVERY_ERROR);
            args.ZALRAVEXException = eZALRAVEX;
            args.DiscoverState = stateFlags;
            return args;
        }

        /// <summary>
        /// Protected, so instances come from the factories or from subclasses. DiscoverState starts
        /// at NONE, and every shown factory then overwrites it.
        /// </summary>
        protected EventArgsInstrumentDiscovered(DiscoveryEventType eventType)
        {
            NotifyType = eventType;
            InstrumentId = null;
            PulserReceiverIds = null;
            ZALRAVEXException = null;
            DiscoverState = DiscoveryStateFlags.NONE;
        }
    }
}

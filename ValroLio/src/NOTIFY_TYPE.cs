namespace ValroLio
{
    /// <summary>
    /// The numeric values may be sent to clients, so existing numbers should stay fixed.
    /// </summary>
    public enum NOTIFY_TYPE
    {
        PULSER_RCVR_DISCOVERED = 0,
        CURRENT_PULSER_RCVR_CHANGED = 1, ///already had another PULSER attached
        PULSER_RCVR_DETACH = 2, ///A specific pulser has been detached
        DISCOVERY_STARTED = 3, ///Scan device discovery period has started
        DISCOVERY_COMPLETE = 4, ///Scan device discovery period has finished
        PROPERTY_CHANGE = 5, ///event notification that a property changed
        STATE_CHANGE = 6, ///event notification that the state of pulser has changed
        ERROR = 7 ///any errors that can be delivered through api to client

    }
}

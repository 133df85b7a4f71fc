using System.Linq;

namespace ValroLio
{
    /// <summary>
    /// Kind of change carried by status change events.
    /// </summary>
    public enum STATUS_CHANGE
    {
        INSTRUMENT_DISCONNECT = 0, ///The instrument has been detached
        PROPERTY_CHANGE = 1, ///Some setting on the pulser has changed
        OPERATIONAL_FAULT = 2, ///Some operational fault condition
        STATE_CHANGE = 3 ///Change of state from Detected to Ready, for example
    }
}

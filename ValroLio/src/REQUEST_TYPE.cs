using System.Linq;

namespace ValroLio
{
    /// <summary>
    /// Internal requests; values after the first count up from zero in order, so inserting one
    /// shifts the later numbers.
    /// </summary>
    enum REQUEST_TYPE
    {
        ADD_PULSER_RCVR = 0,             // add a pulser when connected
        SEND_PROP_CHANGE_NOTIFICATION,   // send a message that a property has changed
        SEND_PULSER_RCVR_DETACH_NOTIFICATION, // send a message that a pulser has been released
        SELECT_PULSER_RCVR,              // select a pulser
        PROPERTY_READ,                   // read a property from the HW
        PROPERTY_WRITE,                   // write a property to the HW
        SET_DISCOVER_ENABLE,               //whether to discover pulser receivers
        STATE_CHANGE
    }
}

namespace ValroLio
{
    /// <summary>
    /// Only READY is meant for normal use; DETACHED is final.
    /// </summary>
    public enum PulserReceiverState
    {
        DETECTED = 0, //any attached device with supported firmware
        INITIALIZING = 1, //cannot communicate command protocol yet
        READY = 2, //ready to use
        ERROR = 3, //Device with error code
        NO_PULSER = 4, //NO PULSER connected
        DETACHED = 5, //pulser receiver no longer exists and cannot be used
        UNKNOWN = 6 //state not known
    }

}

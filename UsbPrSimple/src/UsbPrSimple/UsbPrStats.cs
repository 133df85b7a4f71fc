/*
 * Holds process-wide USB counters as public static fields that other code increments directly.
 * dumpToLoggie writes them all on one log line.
 */
using System;
using ValroLio;

namespace UsbPrSimple
{
    /// <summary>
    /// Process-wide USB statistics, counted over all devices and written to the log on demand.
    /// </summary>
    public static class UsbPrStats
    {
        public static int m_nExceptions;
        public static int m_nAttached;
        public static int m_nRemoved;
        public static int m_nMaxConnectedDevices;
        public static int m_nPacketsSent;
        public static int m_nPacketsRcvd;
        public static int m_nSendRetries;

        public static void dumpToLoggie()
        {
            // Logged at INFO (16), which the default LogLevel of 15 filters out, so the line
            // appears only when LogLevel is raised to 16 or more.
            JSRDotNET_Logger.logstrDefault("UsbPrStats: attached " + m_nAttached + ", removed " + m_nRemoved +
                ", max connected " + m_nMaxConnectedDevices + ", packets sent " + m_nPacketsSent + ", rcvd " + m_nPacketsRcvd +
                ", send retries " + m_nSendRetries + ", exceptions " + m_nExceptions);
        }
    }
}

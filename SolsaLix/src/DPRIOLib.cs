/*
 * Manages DPR300 and DPR500 instruments on serial ports through one process-wide instance, which
 * maps each port name to a DPRPortConnection. A connection is opened on first use under a mutex,
 * and Close shuts all of them down. The public DPR request methods find the channel's port
 * connection and pass the request to it. The Port methods build Form 3 byte frames for the
 * channel's model, write them, wait for the reply packet with retries and parse its value.
 * Detection walks the daisy chain one depth at a time in address mode, reading identity and, for
 * DPR300, extra settings, until no model name comes back. Instance stays null until Reset runs,
 * and once Close sets the abort flags, calls return early, return null or stop retrying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO.Ports;

using ValroLio;

namespace SolsaLix
{
    /// <summary>
    /// The only constructor is private, so the sole object comes from Reset and is reached through
    /// Instance or the static helpers.
    /// </summary>
    internal class DPRIOLib : DPRIOInterface
    {
        /// <summary>
        /// Pause in milliseconds at the start of each portGetNextDPRInstrument call, before any
        /// address-mode byte is written.
        /// </summary>
        private const int MSEC_WAIT_BEFORE_DETECT = 50;
        /// <summary>
        /// Gap in milliseconds between successive address-mode steps during detection, such as
        /// between set-address and each inquiry.
        /// </summary>
        private const int MSEC_WAIT_BETWEEN_ICMDS = 10;
        public const int DEFAULT_SERIALPORT_TIMEOUT = 100;
        public const int DEFAULT_NRETRIES = 2;
        /// <summary>
        /// Number of WaitForPacket calls per waitForDPRPacket; with 2, a reply that has not come
        /// after two waits gives null.
        /// </summary>
        public const int DEFAULT_RX_RETRIES = 2;
        public const int SHORTENED_TIMEOUT = 50;
        /// <summary>
        /// Sleep in milliseconds after an attempt that got no usable reply, before the input is
        /// discarded and the next write is made.
        /// </summary>
        private const int MSEC_WAIT_AFTER_BAD_PKT = 100;
        private const int MSEC_TX_TIMEOUT = 500;
        private const int DPR_SERIAL_BAUD = 4800;
        /// <summary>
        /// Kept for a DPR300 whose bandwidth reply is missing or blank; the max-voltage default
        /// below follows the same rule.
        /// </summary>
        private const int DPR300_BANDWIDTH_DEFAULT = 50;
        private const int DPR300_MAXVOLTS_DEFAULT = 475;

        /// <summary>
        /// Set by Reset and set back to null by Close; Instance returns it as is.
        /// </summary>
        private static DPRIOLib g_instance;
        /// <summary>
        /// Set by Close and cleared by Reset; it is read together with m_bAbort by the Abort
        /// property.
        /// </summary>
        private static bool     g_aborted;

        /// <summary>
        /// Open port connections keyed by serial port name; every lookup, insert and removal takes
        /// m_portMutex first.
        /// </summary>
        protected Dictionary<String, DPRPortConnection> m_portThreads;
        /// <summary>
        /// Set to true by Close while it holds m_portMutex, and never cleared on this object.
        /// </summary>
        protected bool                                  m_bAbort;
        /// <summary>
        /// Guards m_portThreads and also covers opening a new connection in getPortThread, so two
        /// callers cannot open the same port name at once.
        /// </summary>
        protected Mutex                                 m_portMutex;

        /// <summary>
        /// Write attempts per command, query or inquiry in the Port methods; PortSendPulserQuery
        /// lowers its own copy to 1 for a channel whose last exchange timed out.
        /// </summary>
        private int m_iNumRetries = DEFAULT_NRETRIES; //! Number of times to retry commands

        /// <summary>
        /// Null before the first Reset and again after Close, so callers must handle a missing
        /// instance.
        /// </summary>
        internal static DPRIOInterface Instance 
        { 
            get { return g_instance; }
        }

        #region Public Instance methods

        public static String[] GetSerialPortNames()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// Sets g_aborted first and then takes the mutex. It detaches the instance, sets m_bAbort
        /// and closes every connection while still holding the lock, so getPortThread cannot add a
        /// connection in between. An exception from one connection's Close is swallowed so the
        /// remaining ones are still closed. A second call returns at once because g_instance is
        /// already null.
        /// </summary>
        public static void Close ()
        {
            if ( g_instance != null && !g_aborted )
            {
                g_aborted = true;

                // The local reference keeps the object reachable after g_instance is set to null
                // below.
                DPRIOLib lib = g_instance;

                if (lib != null)
                {
                    lib.m_portMutex.WaitOne();

                    // Cleared before the connections are closed, so from here on Instance returns
                    // null and IsAborted reports true.
                    g_instance = null;
                    lib.m_bAbort = true;

                    // first close all the DPR port connections
                    foreach (DPRPortConnection portThread in lib.m_portThreads.Values)
                    {
                        try
                        {
                            portThread.Close();
                        }
                        catch (Exception){ }
                    }

                    lib.m_portThreads.Clear();
                    lib.m_portMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Any current instance is closed first. g_aborted is then cleared and a new instance with
        /// an empty port map is created. After Close, Reset is the only way to get a working
        /// instance again.
        /// </summary>
        public static void Reset()
        {
            // If we've already been here close the existing instance
            if (g_instance != null)
            {
                Close();
            }

            if ( g_instance == null )
            {
                g_aborted = false;
                g_instance = new DPRIOLib();
            }
        }

        /// <summary>
        /// True when Close has run, when Reset has never run, or when the current instance reports
        /// Abort.
        /// </summary>
        public static bool IsAborted()
        {
            return g_aborted || g_instance == null || g_instance.Abort;
        }

        /// <summary>
        /// True only while both the instance flag and the static flag are set, which Close does.
        /// getPortThread, detection and every Port retry loop check it to stop early.
        /// </summary>
        public bool Abort
        {
            get
            {
                return (m_bAbort && g_aborted);
            }
        }

        /// <summary>
        /// Passes the channel to the connection already open for its port name and never opens a
        /// port. A channel whose port has not been opened by detection or a request is ignored
        /// without error. The mutex covers only the lookup, and the forwarding call runs outside
        /// it, as it does for a null channel or an abort, where nothing happens.
        /// </summary>
        public void AddDeviceToPoll(DPRChannel channel)
        {
            if (channel != null && !Abort)
            {
                DPRPortConnection portThread = null;
                String strPortName = channel.PortName;

                m_portMutex.WaitOne();

                if (m_portThreads.ContainsKey(strPortName))
                {
                    portThread = m_portThreads[strPortName];
                }

                m_portMutex.ReleaseMutex();

                if (portThread != null)
                {
                    portThread.AddDeviceToPoll(channel);
                }
            }
        }

        /// <summary>
        /// Works like AddDeviceToPoll: it looks up the existing connection under the mutex and
        /// forwards the removal outside it. No connection, a null channel or an abort means nothing
        /// is done.
        /// </summary>
        public void RemoveDeviceToPoll(DPRChannel channel)
        {
            if (channel != null && !Abort)
            {
                DPRPortConnection portThread = null;
                String strPortName = channel.PortName;

                m_portMutex.WaitOne();

                if (m_portThreads.ContainsKey(strPortName))
                {
                    portThread = m_portThreads[strPortName];
                }

                m_portMutex.ReleaseMutex();

                if (portThread != null)
                {
                    portThread.RemoveDeviceToPoll(channel);
                }
            }
        }

        /// <summary>
        /// Opens or reuses the connection for the named port and asks it to detect instruments.
        /// When nothing is found, the connection is closed and taken out of the map, so a port
        /// without instruments does not stay open. The result is never null: an abort, or a
        /// connection that is not running after Open, gives an empty list, while an exception from
        /// opening the port propagates.
        /// </summary>
        public List<DPRConnection> DPRDetectDevices(String strSerialPortName)
        {
            DPRPortConnection portThread = getPortThread(strSerialPortName);
            List<DPRConnection> 	rlstDPRConnections = null;

            JSRDotNET_Logger.logstrVerbose("{0}: DPRDetectDevices", strSerialPortName);

            if (portThread != null)
            {
                rlstDPRConnections = portThread.DPRDetectDevices(strSerialPortName);

                if (rlstDPRConnections == null || rlstDPRConnections.Count == 0)
                {
                    closePortThread(portThread);
                }
            }

            return rlstDPRConnections ?? new List<DPRConnection>();
        }

        /// <summary>
        /// Checks the channel, gets or opens its port connection, and passes the command on. Unlike
        /// DPRIsPulserPresent, a missing connection, which is also the result after an abort,
        /// raises PORT_OPEN_FAILED instead of returning false.
        /// </summary>
        public bool DPRSendCommand(DPRChannel channel, int command, int value)
        {
            bool bCommand = false;

            // Validate the channel
            if (channel == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Channel cannot be NULL");
            }
            // Can throw COMMUNICATION_FAILURE when opening the port fails. A null result means
            // either an abort or a new connection that did not start running.
            DPRPortConnection portThread = getPortThread(channel.PortName);

            JSRDotNET_Logger.logstrVerbose("{0}: DPRSendCommand({1:X2}, {2})", channel, (byte)command, value);
            if (portThread == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PORT_OPEN_FAILED, String.Format("{0}: Port Connection is not available", channel));
            }

            // Send the command
            bCommand = portThread.DPRSendCommand(channel, command, value);
            return bCommand;
        }

        /// <summary>
        /// Follows the same lookup as DPRSendCommand and returns the connection's integer result; a
        /// missing connection raises PORT_OPEN_FAILED.
        /// </summary>
        public int DPRSendQuery(DPRChannel channel, int command)
        {
            int result = 0;

            // Validate the channel
            if (channel == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Channel cannot be NULL");
            }
            DPRPortConnection portThread = getPortThread(channel.PortName);

            JSRDotNET_Logger.logstrVerbose("{0}: DPRSendQuery({1:X2})", channel, (byte)command);
            if (portThread == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PORT_OPEN_FAILED, String.Format("{0}: Port Connection is not available", channel));
            }

            // Send the command
            result = portThread.DPRSendQuery(channel, command);
            return result;
        }

        /// <summary>
        /// Follows the same lookup, and the connection's byte array is returned as given; the empty
        /// array set first is replaced on every path that returns.
        /// </summary>
        public byte[] DPRSendInquiry(DPRChannel channel, int type, int target)
        {
            byte[] result = new byte[0];

            // Validate the channel
            if (channel == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Channel cannot be NULL");
            }
            DPRPortConnection portThread = getPortThread(channel.PortName);

            JSRDotNET_Logger.logstrVerbose("{0}: DPRSendInquiry({1:X2}, {2})", channel, (byte)type, (char)target);
            if (portThread == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PORT_OPEN_FAILED, String.Format("{0}: Port Connection is not available", channel));
            }

            // Send the command
            result = portThread.DPRSendInquiry(channel, type, target);

            return result;
        }

        /// <summary>
        /// Gives false, with pulserEnabled false, when no connection can be had instead of
        /// throwing. Only a null channel throws, and it does so before the out argument is
        /// assigned.
        /// </summary>
        public bool DPRIsPulserPresent(DPRChannel channel, out bool pulserEnabled)
        {
            bool isPulserPresent = false;

            // Validate the channel
            if (channel == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Channel cannot be NULL");
            }
            pulserEnabled = false;

            DPRPortConnection portThread = getPortThread(channel.PortName);

            JSRDotNET_Logger.logstrVerbose("{0}: IsPulserPresent", channel);
            if (portThread != null)
            {
                // Send the command
                isPulserPresent = portThread.DPRIsPulserPresent(channel, out pulserEnabled);
            }

            return isPulserPresent;
        }

        /// <summary>
        /// Returns an empty array, not null, when no connection is available; otherwise it returns
        /// whatever the connection reads.
        /// </summary>
        public byte[] DPRReadPulserModel(DPRChannel channel)
        {
            // Validate the channel
            if (channel == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Channel cannot be NULL");
            }
            DPRPortConnection portThread = getPortThread(channel.PortName);

            JSRDotNET_Logger.logstrVerbose("{0}: ReadPulserModel", channel);
            if (portThread != null)
            {
                // Send the command
                return portThread.DPRReadPulserModel(channel);
            }
            else
            {
                return new byte[] { };
            }
        }
        #endregion // Public Instance methods

        #region Private DPR methods

        /// <summary>
        /// Looks up the connection for a port name, or creates and opens one while still holding
        /// the mutex. A new connection is stored only if IsRunning is true after Open; otherwise
        /// nothing is stored and null is returned. A failure while opening is logged and rethrown
        /// as COMMUNICATION_FAILURE with the original exception inside.
        /// </summary>
        protected DPRPortConnection getPortThread(String strSerialPortName)
        {
            DPRPortConnection rPortThread = null;
            
            m_portMutex.WaitOne();
            // Checked after the mutex is taken, so a caller that was waiting while Close ran sees
            // the abort and does not reopen a port that Close just shut.
            if (Abort)
            {
                // If an Abort command arrived while locked
                m_portMutex.ReleaseMutex();
                return null;
            }
            if ( m_portThreads.ContainsKey(strSerialPortName) )
            {
                rPortThread = m_portThreads[strSerialPortName];
            }
            else
            {
                try
                {
                    rPortThread = new DPRPortConnection(this, strSerialPortName);
                    rPortThread.Open();
                    if ( rPortThread.IsRunning )
                    {
                        m_portThreads.Add(strSerialPortName, rPortThread);                        
                    }
                    else
                    {
                        rPortThread = null;
                    }
                }
                catch (Exception ex)
                {
                    // Released here because the throw below skips the release at the end of the
                    // method; leaving it held would block every later caller.
                    m_portMutex.ReleaseMutex();
                    rPortThread = null;

                    JSRDotNET_Logger.logException("{0}: Unable to open Serial Port", strSerialPortName);

                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: Unable to open Serial Port", strSerialPortName), ex);
                }
            }                                    
            m_portMutex.ReleaseMutex();

            return rPortThread;
        }

        /// <summary>
        /// Removes the connection from the map under the mutex, then closes it outside the lock. A
        /// connection that is not running is neither removed nor closed.
        /// </summary>
        protected void closePortThread(DPRPortConnection portThread)
        {
            if (portThread != null && portThread.IsRunning )
            {
                m_portMutex.WaitOne();
                if (m_portThreads.ContainsKey(portThread.PortName))
                {
                    m_portThreads.Remove(portThread.PortName);
                }
                m_portMutex.ReleaseMutex();

                portThread.Close();                
            }
        }

        /// <summary>
        /// Count of packets still queued on the connection; waitForDPRPacket removes each packet it
        /// returns from the same queue.
        /// </summary>
        private int getNumPacketsInQueue(DPRConnection dprConnection)
        {
            return dprConnection.IncomingPackets.Count;
        }

        /// <summary>
        /// Walks the daisy chain from depth 0 upward with one portGetNextDPRInstrument call per
        /// depth, and stops at the first depth that gives null. For example, with instruments at
        /// depths 0 and 1, depth 2 returns null and the list holds two connections. An exception at
        /// any depth is logged and ends the walk but keeps what was found. An abort ends it before
        /// that round's instrument is added.
        /// </summary>
        public List<DPRConnection> PortDetectAllDPRInstruments(DPRPortConnection portThread)
        {
            
            // Validate the port thread 
            if (portThread == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Port Connection cannot be NULL");
            }
            DPRSerialPort port = portThread.Port;

            List<DPRConnection> rlstDPRConnections = new List<DPRConnection>();
            DPRConnection tDPRConnection = null;
            int iDaisyDepth = 0;

            if (port == null || !port.IsOpen)
            {
                // Serial port needs to be open in order to to detect devices
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: DPR Serial Port is not Open", portThread.PortName));
            }

            JSRDotNET_Logger.logstrDefault("{0}: DetectAllDPRInstrumentsOnPort()", port.PortName);

            do
            {
                tDPRConnection = null;

                try
                {
                    tDPRConnection = portGetNextDPRInstrument(portThread, iDaisyDepth);

                    if (Abort)
                    {
                        break;
                    }
                    
                    if (tDPRConnection != null)
                    {
                        JSRDotNET_Logger.logstrVerbose("{0}: Instrument detection: Discovered {1}", port.PortName, tDPRConnection);

                        rlstDPRConnections.Add(tDPRConnection);
                    }
                }
                catch (Exception ex)
                {
                    JSRDotNET_Logger.logException(ex, "{0}: Instrument Detection Exception: {1}", port, ex.GetType().Name);
                    break;
                }

                // Raised after every round, so the next call creates the connection, and thus the
                // address, for the next position in the chain.
                ++iDaisyDepth;
            } while (tDPRConnection != null);

            JSRDotNET_Logger.logstrVerbose(":DPR:{0}: Detection complete: {1} instruments found", port, rlstDPRConnections.Count);
            // tDPRConnection will return null if we've reached the end of the daisy chain

            return rlstDPRConnections;
        }

        /// <summary>
        /// Detects one instrument by putting it into address mode and asking a fixed series of
        /// inquiries, with MSEC_WAIT_BETWEEN_ICMDS between them. Begin-detect is sent only at depth
        /// 0, then set-address, then the model name, whose reply decides what follows. A missing
        /// model name gives null, which the caller reads as the end of the chain. An unrecognized
        /// name still returns a connection with only ModelName set, and skips the other inquiries
        /// and the exit-address-mode command.
        /// </summary>
        protected DPRConnection portGetNextDPRInstrument(DPRPortConnection portThread, int iDaisyDepth)
        {
            // Validate the port thread parameter
            if (portThread == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Port Connection cannot be NULL");
            }

            // Negative depths are treated as 0, so they also cause begin-detect to be sent.
            if (iDaisyDepth < 0)
            {
                iDaisyDepth = 0;
            }

            DPRConnection rDPRConnection = null;
            DPRSerialPort port = portThread.Port;

            if ( port == null || !port.IsOpen )
            {
                // Serial port needs to be open in order to to detect devices
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: Serial Port is not open", portThread));
            }

            // The Address used by set-address and in the logs comes from the depth given to this
            // constructor.
            rDPRConnection = new DPRConnection(portThread, iDaisyDepth);

            JSRDotNET_Logger.logstrVerbose("{0}: DetectNextDPRInstrument({1}) - address: {2:X2}", port.PortName, iDaisyDepth, rDPRConnection.Address);

            Thread.Sleep(MSEC_WAIT_BEFORE_DETECT);

            // Begin detection (address will be 0)
            if (iDaisyDepth == 0)
            {
                // Have to grab the byte immediately after the daisy 
                if (!portBeginDetection(port))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: BEGIN DETECTION - Unable to write to port", port.PortName));
                }
                Thread.Sleep(MSEC_WAIT_BETWEEN_ICMDS);
            }

            // Set the address
            if (!portSetAddress(rDPRConnection))
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: SET ADDRESS - Unable to write to port", port.PortName));
            }

            // Poll it

            // Get the model number
            byte[] result;
            String strInstrInfo = String.Empty;

            strInstrInfo = String.Empty;
            Thread.Sleep(MSEC_WAIT_BETWEEN_ICMDS);

            // The reply to inquiry type 0 is decoded as UTF-8, trimmed, and taken as the model
            // name. An empty array after failed retries leaves strInstrInfo empty.
            result = portSendAddressModeInquiry(rDPRConnection, 0);
            if (result != null && result.Length > 0)
            {
                strInstrInfo = Encoding.UTF8.GetString(result, 0, result.Length).Trim();

                JSRDotNET_Logger.logstrVerbose("{0}: DPR Model Name: '{1}'", rDPRConnection, strInstrInfo);
            }

            // Both an abort during the inquiry and a blank name drop the connection, and no
            // exit-address-mode command is sent for it.
            if (Abort || String.IsNullOrWhiteSpace(strInstrInfo))
            {
                // We got a timeout while reading, probably end of list
                rDPRConnection = null;
            }
            else
            {
                rDPRConnection.ModelName = strInstrInfo;
                bool bKnownModel = true;

                // Only the prefix is tested. IsDPR500 set here decides whether
                // portSendAddressModeInquiry will send the DPR300-only inquiries later in this
                // method.
                if (strInstrInfo.StartsWith("DPR500"))
                {
                    rDPRConnection.IsDPR500 = true;
                }
                else if (strInstrInfo.StartsWith("DPR300"))
                {
                    rDPRConnection.IsDPR500 = false;
                }
                else
                {
                    JSRDotNET_Logger.logException("{0}: Unrecognized Model Name: '{1}'", rDPRConnection, strInstrInfo);
                    bKnownModel = false;
                }

                if (bKnownModel)
                {
                    //Get the serial number
                    strInstrInfo = String.Empty;
                    Thread.Sleep(MSEC_WAIT_BETWEEN_ICMDS);

                    // A failed serial number inquiry is only logged; SerialNumber is then set to
                    // an empty string rather than left unset.
                    result = portSendAddressModeInquiry(rDPRConnection, 1);
                    if (result != null && result.Length > 0)
                    {
                        strInstrInfo = Encoding.UTF8.GetString(result, 0, result.Length).Trim();

                        JSRDotNET_Logger.logstrVerbose("{0}: DPR Serial Num: '{1}'", rDPRConnection, strInstrInfo);
                    }
                    else
                    {
                        JSRDotNET_Logger.logException("{0}: DPR Serial Num Query Failed", rDPRConnection);
                    }
                    rDPRConnection.SerialNumber = strInstrInfo;

                    // Get the Firmware/Hardware Revisions
                    Thread.Sleep(MSEC_WAIT_BETWEEN_ICMDS);

                    result = portSendAddressModeInquiry(rDPRConnection, (int)DPRConnection.INQUIRY.FWHW_REVISIONS);
                    // Needs two bytes, firmware first and hardware second; a shorter reply leaves
                    // both revisions unassigned on the connection.
                    if (result != null && result.Length >= 2)
                    {
                        rDPRConnection.FirmwareRev = result[0];
                        rDPRConnection.HardwareRev = result[1];

                        JSRDotNET_Logger.logstrVerbose("{0}: DPR Revisions - FW:{1} HW:{2}", rDPRConnection, (char)rDPRConnection.FirmwareRev, (char)rDPRConnection.HardwareRev);
                    }
                    else
                    {
                        JSRDotNET_Logger.logException("{0}: DPR FW/HW Revisions Query Failed", rDPRConnection);
                    }

                    if (!rDPRConnection.IsDPR500)
                    {
                        int iBandwidth = DPR300_BANDWIDTH_DEFAULT;
                        // Get Bandwidth (DPR300 Only)
                        Thread.Sleep(MSEC_WAIT_BETWEEN_ICMDS);
                        result = portSendAddressModeInquiry(rDPRConnection, (int)DPRConnection.INQUIRY.BANDWIDTH);
                        if (result != null && result.Length > 0)
                        {
                            strInstrInfo = Encoding.UTF8.GetString(result, 0, result.Length).Trim();

                            // The default of 50 survives only when no reply or a blank reply comes
                            // back. Non-numeric text leaves 0, because int.TryParse writes 0 to
                            // its out argument when it fails.
                            if ( !String.IsNullOrWhiteSpace(strInstrInfo) && int.TryParse(strInstrInfo, out iBandwidth) )
                            {
                                JSRDotNET_Logger.logstrVerbose("{0}: DPR300 Bandwidth: '{1}'", rDPRConnection, iBandwidth);
                            }
                            else
                            {
                                JSRDotNET_Logger.logException("{0}: Unable to parse DPR300 Bandwidth: '{1}'", rDPRConnection, strInstrInfo);
                            }
                        }
                        else
                        {
                            JSRDotNET_Logger.logException("{0}: DPR300 Bandwidth Query Failed", rDPRConnection);
                        }
                        // Store in DPR Connection
                        rDPRConnection.DPR300Bandwidth = iBandwidth;

                        // Get Gain Range (DPR300 Only)
                        Thread.Sleep(MSEC_WAIT_BETWEEN_ICMDS);
                        result = portSendAddressModeInquiry(rDPRConnection, (int)DPRConnection.INQUIRY.GAIN_RANGE);
                        if (result != null && result.Length > 0)
                        {
                            strInstrInfo = Encoding.UTF8.GetString(result, 0, result.Length).Trim();

                            JSRDotNET_Logger.logstrVerbose("{0}: DPR300 Gain Range: '{1}'", rDPRConnection, strInstrInfo);

                            // Stored as trimmed text with no parsing; a missing reply stores an
                            // empty string instead.
                            rDPRConnection.GainRangeString = strInstrInfo;
                        }
                        else
                        {
                            rDPRConnection.GainRangeString = String.Empty;
                            JSRDotNET_Logger.logException("{0}: DPR300 Bandwidth Query Failed", rDPRConnection);
                        }

                        // Get Voltage (DPR300 Only)
                        int iMaxVolts = DPR300_MAXVOLTS_DEFAULT;
                        Thread.Sleep(MSEC_WAIT_BETWEEN_ICMDS);
                        result = portSendAddressModeInquiry(rDPRConnection, (int)DPRConnection.INQUIRY.MAX_VOLTAGE);
                        if (result != null && result.Length > 0)
                        {
                            strInstrInfo = Encoding.UTF8.GetString(result, 0, result.Length).Trim();

                            // Same rule as bandwidth: 475 stays only for a missing or blank reply,
                            // and text such as "4x5" makes TryParse store 0.
                            if ( !String.IsNullOrWhiteSpace(strInstrInfo) &&  int.TryParse(strInstrInfo, out iMaxVolts) )
                            {
                                JSRDotNET_Logger.logstrVerbose("{0}: DPR300 Max Voltage: '{1}'", rDPRConnection, iMaxVolts);
                            }
                            else
                            {
                                JSRDotNET_Logger.logException("{0}: Unable to parse DPR300 MaxVoltage: '{1}'", rDPRConnection, strInstrInfo);
                            }
                        }
                        else
                        {
                            JSRDotNET_Logger.logException("{0}: DPR300 Max Voltage Query Failed", rDPRConnection);
                        }
                        // Store in DPR Connection
                        rDPRConnection.DPR300MaxVolts = iMaxVolts;

                        // Get Front Panel info

                        bool bHasFrontPanel = false;
                        Thread.Sleep(MSEC_WAIT_BETWEEN_ICMDS);
                        // Presence is read from the front panel revisions: both bytes must differ
                        // from 0xFF. For example, FW 0x10 with HW 0xFF gives no front panel, and a
                        // reply shorter than two bytes also leaves HasFrontPanel false.
                        result = portSendAddressModeInquiry(rDPRConnection, (int)DPRConnection.INQUIRY.FRONTPANEL_FWHW_REVS);
                        if (result != null && result.Length >= 2)
                        {
                            byte btFW = result[0];
                            byte btHW = result[1];

                            // Front Panel is considered present if there are non-0xFF rev numbers
                            bHasFrontPanel = ( (btFW != 0xFF) && (btHW != 0xFF) );
                            if (bHasFrontPanel)
                            {
                                JSRDotNET_Logger.logstrVerbose("{0}: DPR300 Front Panel - FW:{1} HW:{2}", rDPRConnection, (char)btFW, (char)btHW);
                            }
                            else
                            {
                                JSRDotNET_Logger.logstrVerbose("{0}: DPR300 Front Panel - Not Installed", rDPRConnection);
                            }
                        }
                        else
                        {
                            JSRDotNET_Logger.logException("{0}: DPR300 Front Panel Query Failed", rDPRConnection);
                        }

                        rDPRConnection.HasFrontPanel = bHasFrontPanel;
                    }

                    // Exit the mode

                    // Send the exit command
                    if (!portExitAddressMode(rDPRConnection))
                    {
                        // Exit-address-mode is sent only for a known model. A write failure throws
                        // here, and PortDetectAllDPRInstruments catches it and ends detection.
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: EXIT ADDRESS MDOE - Unable to write to port", port.PortName));
                    }
                    JSRDotNET_Logger.logstrVerbose("{0}: DetectNextDPRInstrument() - COMPLETE", rDPRConnection);
                }
            }

            // Every returned connection, known model or not, is put in NORMAL mode; a null result
            // skips this.
            if (rDPRConnection != null)
            {
                // Return to normal mode
                rDPRConnection.Mode = DPRConnection.OPERATINGMODE.NORMAL;
            }

            return rDPRConnection;
        }

        /// <summary>
        /// Returns false and writes nothing for a null or closed port or a null or empty byte
        /// array. An exception from Write is not caught here, so callers other than
        /// portSendAddressCommand see it directly.
        /// </summary>
        private bool writePacket(DPRSerialPort port, byte[] bytes)
        {
            bool bWritten = false;

            if (port != null && port.IsOpen && bytes != null && bytes.Length > 0)
            {
                // Clearing the parser and the unread input first keeps bytes left over from an
                // earlier exchange from being taken as the reply to this packet.
                port.Parser.Clear(-1);
                port.DiscardInBuffer();

                port.Write(bytes, 0, bytes.Length);

                bWritten = true;
            }

            return bWritten;
        }

        /// <summary>
        /// Calls WaitForPacket up to DEFAULT_RX_RETRIES times and stops early on abort or on the
        /// first packet. It returns null when every wait comes back empty, and it throws for a null
        /// connection or a closed port.
        /// </summary>
        private DPRPacket waitForDPRPacket(DPRConnection conn, byte txCommand = 0x00)
        {
            // Validate the DPR Connection
            if (conn == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Connection cannot be NULL");
            }

            // No high bit for query responses
            byte btCommand = (byte)(txCommand & ~0x80);
            DPRPacket dPacket = null;
            int retries = DEFAULT_RX_RETRIES;

            DPRSerialPort port = conn.Port;
            if (port == null || !port.IsOpen)
            {
                // Serial port needs to be open in order to to detect devices
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: Serial Port is not open", conn));
            }

            JSRDotNET_Logger.logstrVerbose("{0}: waitForDPRPacket: {1:X2}", conn, btCommand);

            do
            {
                dPacket = port.WaitForPacket(conn, txCommand);
                if (dPacket != null)
                {
                    JSRDotNET_Logger.logMessage<byte>(dPacket.Bytes, "{0}: New Packet", conn); 
                    break;
                }
                --retries;
            } while (!Abort && dPacket == null && retries > 0);
            
            // Remove the DPR packet from the queue
            if (dPacket != null)
            {
                // Removed so that a later wait on the same connection does not return this reply a
                // second time.
                conn.IncomingPackets.Remove(dPacket);
            }

            return dPacket;
        }

        /// <summary>
        /// Begin-detect carries no address: portSendAddressCommand puts 0x00 in the first byte, and
        /// the value defaults to 0x00.
        /// </summary>
        protected bool portBeginDetection(DPRSerialPort port)
        {
            return portSendAddressCommand(port, (byte) DPRForm3Protocol.COMMANDS.AM_BEGIN_DETECT);
        }

        /// <summary>
        /// Set-address sends the connection's Address as the single payload byte, so the instrument
        /// at this depth takes that address.
        /// </summary>
        protected bool portSetAddress(DPRConnection conn)
        {
            // Validate the connection parameter
            if (conn == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Connection cannot be NULL");
            }

            return portSendAddressCommand(conn.Port, (byte)DPRForm3Protocol.COMMANDS.AM_SET_ADDRESS, conn.Address);
        }

        /// <summary>
        /// Exit-address-mode also sends the connection's Address as its payload byte.
        /// </summary>
        protected bool portExitAddressMode(DPRConnection conn)
        {
            // Validate the connection parameter
            if (conn == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Connection cannot be NULL");
            }

            return portSendAddressCommand(conn.Port, (byte)DPRForm3Protocol.COMMANDS.AM_EXIT_ADDRESSMODE, conn.Address);
        }

        /// <summary>
        /// Sends an address-mode inquiry and returns the reply payload. Identity types are asked of
        /// any instrument, while the DPR300-only types are sent only when conn.IsDPR500 is false;
        /// any other type is never sent. Up to m_iNumRetries write-and-wait rounds are made. A
        /// refused type or a reply that never comes gives an empty array, not null; for example,
        /// BANDWIDTH on a DPR500 connection returns an empty array with nothing written.
        /// </summary>
        protected byte[] portSendAddressModeInquiry(DPRConnection conn, int type)
        {
            // Validate the connection parameter
            if (conn == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Connection cannot be NULL");
            }

            byte btCommand = 0x49; // 'I' - address mode inquiry
            // Only the low byte of type is used; 0x105 would be sent as 0x05.
            byte btType = (byte)(type & 0xFF);
            byte[] arrResult = new byte[0];
            bool bIncludeIt = false;
            int iRetryIndex = 0;
            int retries = m_iNumRetries;
            
            DPRSerialPort port = conn.Port;
            if (port == null || !port.IsOpen)
            {
                // Serial port needs to be open in order to to detect devices
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: Serial Port is not open", conn));
            }

            JSRDotNET_Logger.logstrVerbose("{0}: portSendAddressModeInquiry({1:X2})", conn, type);

            switch (btType)
            {
                case (byte)DPRConnection.INQUIRY.MODEL_NAME:
                case (byte)DPRConnection.INQUIRY.SERIAL_NUMBER:
                case (byte)DPRConnection.INQUIRY.FWHW_REVISIONS:
                case (byte)DPRConnection.INQUIRY.DAISYNUM:
                    bIncludeIt = true;
                    break;

                case (byte)DPRConnection.INQUIRY.BANDWIDTH:
                case (byte)DPRConnection.INQUIRY.GAIN_RANGE:
                case (byte)DPRConnection.INQUIRY.MAX_VOLTAGE:
                case (byte)DPRConnection.INQUIRY.PULSER_WIDTH:
                case (byte)DPRConnection.INQUIRY.MAXPRF:
                case (byte)DPRConnection.INQUIRY.PULSER_ENABLED_STATUS:
                case (byte)DPRConnection.INQUIRY.FRONTPANEL_FWHW_REVS:
                    if (!conn.IsDPR500)
                    {
                        bIncludeIt = true;
                    }
                    break;

                default:
                    bIncludeIt = false;
                    break;
            }

            DPRPacket dPacket = null;

            // A refused type never enters the loop. A failed write skips the wait but still uses
            // up an attempt.
            while (bIncludeIt && dPacket == null && iRetryIndex < retries)
            {
                ++iRetryIndex;

                if (portSendAddressCommand(port, btCommand, btType))
                {
                    dPacket = waitForDPRPacket(conn, btCommand);
                }

                if (dPacket != null)
                {
                    arrResult = dPacket.Payload;
                }
                else
                {
                    JSRDotNET_Logger.logException("{0}: portSendAddressModeInquiry({1:X2}) - Packet is NULL @ address: {2:X2}", conn, btType, conn.Address);
                }

            }
            return arrResult;
        }

        // assumes that the command has a single byte payload
        protected bool portSendAddressCommand(DPRSerialPort port, byte command, byte value = 0x00)
        {
            // Validate the port parameter
            if (port == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Serial Port cannot be NULL");
            }
            else if (!port.IsOpen)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: Serial Port is not open", port.PortName));
            }

            // NOTE: Payload length = 1, so protocol length = 3
            byte[] btCommandBytes = new byte[5]
            {
               0x00
			  ,0x00
              ,command
              ,value
              ,0x00 // CHECKSUM 
            };

            // The frame written is five bytes long, with command and value in the middle. bResult
            // becomes true once writePacket returns without throwing; an exception is logged and
            // gives false.
            bool bResult = false;

            JSRDotNET_Logger.logstrVerbose("{0}: portSendAddressCommand({1:X2}, {2:X2})", port.PortName, command, value);

                if (btCommandBytes != null)
                {
                    JSRDotNET_Logger.logMessage<byte>(btCommandBytes, "{0}: portSendAddressCommand({1:X2}, {2:X2})", port.PortName, command, value);

                    // A write exception is logged and reported as false, so callers raise their
                    // own COMMUNICATION_FAILURE with the step name.
                    try
                    {
                        writePacket(port, btCommandBytes);
                        bResult = true;
                    }
                    catch (Exception ex)
                    {
                        JSRDotNET_Logger.logException(ex, "{0}: portSendAddressCommand({1:X2}, {2:X2}) - Exception occurred", port.PortName, command, value);
                        bResult = false;
                    }
                }

            return bResult;
        }

        /// <summary>
        /// Builds a write frame for the channel's model, sends it, waits for the reply and checks
        /// that the reply parses. Each attempt that gets no reply sleeps, marks the channel as
        /// timed out and discards input before the next write. A DPR500 command outside the listed
        /// cases builds nothing, writes nothing and returns false.
        /// </summary>
        public bool PortSendCommand(DPRChannel channel, int command, int value)
        {
            // Validate the channel parameter
            if (channel == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Channel cannot be NULL");
            }

            // The high bit is cleared, so a command given in its query form is still sent as a
            // write; for example, 0xE8 becomes 0x68.
            byte btCommand = (byte)(command & ~0x80);
            // The value is split into two bytes; for example, value 300 gives high 0x01 and low
            // 0x2C. Frames that carry only the low byte send 0x2C, and the high byte is lost.
            byte btCommandValueHigher = (byte)((value >> 8) & 0xFF);
            byte btCommandValueLower = (byte)(value & 0xFF);

            byte[] arrCommand;
            bool bResult = false;

            int iRetryIndex = 0;
            int retries = m_iNumRetries;

            DPRConnection conn = channel.Connection;
            DPRSerialPort port = conn.Port;
            if (port == null || !port.IsOpen )
            {
                // Serial port needs to be open in order to to send a command
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: Serial Port is not open", channel));
            }

            JSRDotNET_Logger.logstrVerbose("{0}: PortSendCommand({1:X2}, {2})", channel, btCommand, value);

            if ( !channel.IsDPR500 )
            {
                // On DPR300 only 0x6D is sent with both value bytes and the channel character;
                // every other DPR300 command sends the low byte alone.
                if (btCommand == 0x6D) //DAISY_ADDRESSING_CMD_SET_UCAR_THRESHOLD = 0x6D
                {
                    // Special extended DPR300 Form 3
                    // UCAR threshold command is a special for DPR300, uses long form of commmand, PAYLOAD LENGTH 2
                    // BYTE #:   0      1    2   3  4  5
                    // BYTES:   [addr, 0x02, CMD, VH, VL, CHAR]
                    //                            HIGH LOW
                    // ie:		[0x67, 0x02, 0x6D, 0x01, 0x23, 'A']
                    arrCommand = new byte[]
                    {
                        conn.Address
                        ,0x02
                        ,btCommand
                        ,btCommandValueHigher
                        ,btCommandValueLower
                        ,(byte)channel.ChannelChar
                        ,0x00 // CHECKSUM 
                    };

                }
                else
                {
                    // Regular DPR300 Form 3 Packet
                    // NOTE: Payload length = 1, so protocol length = 3
                    // BYTE #:   0 1   2   3  4
                    // BYTES:   [addr, CMD, VAL]
                    arrCommand = new byte[]
                    {
                        conn.Address
                        ,0x00
                        ,btCommand
                        ,btCommandValueLower
                        ,0x00 // CHECKSUM 
                    };
                }
            }
            else
            {
                // DPR500 frames depend on the command: 0x62 sends one value byte with no channel,
                // the next group adds the channel character, and 0x70/0x76 carry both value bytes.
                switch (btCommand)
                {
                    case 0x62: //<! Pulser Width Upper
                        // Regular DPR500 Form 3 Packet
                        // DAISY_ADDRESSING_CMD_SET_PULSE_WIDTH_UPPER = 0x62
                        // NOTE: Payload length = 1, so protocol length = 3
                        // BYTE #:   0 1   2   3  4
                        // BYTES:   [addr, CMD, VAL]
			            arrCommand = new byte[]
			            {
                            conn.Address
                           ,0x00
	                       ,btCommand
	                       ,btCommandValueLower
	                       ,0x00 // CHECKSUM 
			            };

                        break;

                    case 0x66: //<! Pulser Energy
                    case 0x67: //<! Pulser Polarity
                    case 0x68: //<! Pulser Electrical Damping
                    case 0x6C: //<! UCAR THRESHOLD
                    case 0x6D: //<! UCAR GAIN
                    case 0x6F: //<! Spare
                    case 0x74: //<! PRF
                        // Regular DPR500 Form 3 Packet
                        // NOTE: Payload length = 1, so protocol length = 3
                        // BYTE #:   0  1   2   3    4  5
                        // BYTES:   [addr, 1, CMD, VAL, DC, CHKSM   ]
                        // ie:      [0x67, 1, 0x68, 0x02, 'C', 0x62]
			            arrCommand = new byte[]
			            {
                            conn.Address
                           ,0x01
	                       ,btCommand
	                       ,btCommandValueLower
	                       ,(byte)channel.ChannelChar
	                       ,0x00   // CHECKSUM 
			            };


                        break;

                    case 0x70: //<! Pulser Width Lower
                    case 0x76: //<! Pulser Damping Resistor
                        // New DPR500 Form 3 Packet
                        // DAISY_ADDRESSING_CMD_SET_DAMPING_RESISTOR = 0x70,
                        // NOTE: Payload length = 2, so protocol length = 4
                        // BYTE #:   0  1   2   3   4  5   6
                        // BYTES:   [addr, 2, CMD, VH, VL, DC, CHKSM   ]
			            arrCommand = new byte[]
			            {
                            conn.Address
                           ,0x02
	                       ,btCommand
	                       ,btCommandValueHigher
	                       ,btCommandValueLower
	                       ,(byte)channel.ChannelChar
	                       ,0x00   // CHECKSUM 
			            };
                        break;

                    default:
                        arrCommand = null;
                        break;
                }
            }

            if (arrCommand != null)
            {
                DPRPacket dPacket = null;

                // Each attempt writes the same frame. A reply ends the loop, as does an abort, and
                // at most m_iNumRetries writes are made.
                while (!Abort && dPacket == null && iRetryIndex < retries)
                {
                    ++iRetryIndex;

                    JSRDotNET_Logger.logMessage<byte>(arrCommand, "{0}: PortSendCommand({1:X2}, {2})", channel, btCommand, value);

                    writePacket(port, arrCommand);

                    // The reply is awaited under the command code without its high bit, the same
                    // code placed in the frame.
                    dPacket = waitForDPRPacket(conn, btCommand);
                    if (dPacket == null)
                    {
                        // This sleep, the timeout flag and the buffer flush let the next attempt
                        // start with an empty parser; the flag stays set unless a later reply
                        // clears it.
                        System.Threading.Thread.Sleep(MSEC_WAIT_AFTER_BAD_PKT);

                        channel.LastTransactionTimedOut = true;
                        port.DiscardInBuffer();
                        port.Parser.Clear(-1);
                    }
                }

                // TIMEOUT is raised only when every attempt was used without an abort; with
                // m_iNumRetries at 2, that means after two writes and two empty waits.
                if (!Abort && dPacket == null && iRetryIndex >= retries)
                {
                    JSRDotNET_Logger.logException("{0}: PortSendCommand({1:X2}) - Timed out", channel, btCommand);

                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.TIMEOUT, String.Format("{0}: PortSendCommand failed - cmd:{1:X2} - TIMEOUT", channel, btCommand));
                }

                // A received reply clears the timeout flag. It must still parse under the model's
                // rules, otherwise RESP_INVALID_LENGTH is thrown even though the device answered.
                if (dPacket != null)
                {
                    channel.LastTransactionTimedOut = false;
                    int? resultValue = null;
                    if (channel.IsDPR500)
                    {
                        resultValue = parseDPR500QueryResponse(dPacket);
                    }
                    else
                    {
                        resultValue = parseDPR300QueryResponse(dPacket);
                    }

                    if (!resultValue.HasValue)
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.RESP_INVALID_LENGTH, String.Format("{0}: PortSendCommand({1:X2}) - Invalid response length", channel, btCommand));
                    }
                    else
                    {
                        bResult = true;
                    }
                }
                else
                {
                    // Reached only when an abort ended the loop before a reply arrived.
                    JSRDotNET_Logger.logException("{0}: PortSendCommand({1:X2}) - Packet is NULL", channel, btCommand );

                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: PortSendCommand failed - cmd:{1:X2} - Response not received", channel, btCommand));
                }
            }

            return bResult;
        }

        /// <summary>
        /// Gets the reply value from a DPR500 packet. 0x70 and 0x76 replies of length 6 or more
        /// give the two-byte Value2Byte. For example, a 0x70 reply of length 5 falls through to the
        /// single-byte Value, and any reply shorter than 4 gives null.
        /// </summary>
        private int? parseDPR500QueryResponse(DPRPacket packet)
        {
            if (packet != null)
            {
                if ( (packet.DPRCommand == 0x70)            // DAISY_ADDRESSING_CMD_SET_PULSE_WIDTH_LOWER
                  || (packet.DPRCommand == 0x76) )          // DAISY_ADDRESSING_CMD_SET_DAMPING_RESISTOR
                {
                    if (packet.Length >= 6)
                    {
                        return packet.Value2Byte;
                    }
                }

                // Every other DPR500 reply, and a short 0x70/0x76 reply, needs at least four bytes
                // to yield a single-byte value. Anything shorter returns null, which callers turn
                // into a RESP_INVALID_LENGTH exception.
                if (packet.Length >= 4)
                {
                    return packet.Value;
                }

            }

            return null;
        }

        /// <summary>
        /// Gets the reply value from a DPR300 packet. At length 5 or more, gain, max-voltage and
        /// mode replies give Value, the UCAR-threshold reply gives Value2Byte, and any other
        /// command needs length 6. A length of exactly 4 gives Value for any command. For example,
        /// a length-5 reply to some other command matches no branch and gives null.
        /// </summary>
        private int? parseDPR300QueryResponse(DPRPacket packet)
        {
            if (packet != null)
            {
                if (packet.Length >= 5)
                {
                    if ((packet.DPRCommand == (byte) DPRForm3Protocol.COMMANDS.SC_SET_GAIN ) 
                     || (packet.DPRCommand == (byte) DPRForm3Protocol.COMMANDS.SC_SET_MAXVOLTAGE)
                     || (packet.DPRCommand == (byte) DPRForm3Protocol.COMMANDS.SC_SET_MODE) )
                    {
                        return packet.Value;
                    }
                    else if (packet.DPRCommand == (byte) DPRForm3Protocol.COMMANDS.SC_SET_UCARTHRESHOLD)
                    {
                        return packet.Value2Byte;
                    }

                    // New commands have payload length of 2, so need to check the payload rather than the length
                    else if (packet.Length >= 6)
                    {
                        byte[] arrPayload = packet.Bytes;
                        // Byte 5 chooses where the value sits: 0x00 there means byte 3, otherwise
                        // byte 4. For example, bytes [addr, 0x02, cmd, 0x01, 0x23, 0x41] give
                        // 0x23, and [addr, 0x01, cmd, 0x05, 0x41, 0x00] give 0x05.
                        return ( (arrPayload[5] == 0x00) ? arrPayload[3] : arrPayload[4]);
                    }
                }
                else if (packet.Length >= 4)
                {
                    return packet.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Sends a read for one setting and returns its parsed value. A DPR300 accepts every
        /// command, while a DPR500 accepts only the listed codes. A timeout or a reply that cannot
        /// be parsed throws. The method returns -1 when the command has no DPR500 case, or when an
        /// abort ends the attempts before a reply.
        /// </summary>
        public int PortSendQuery(DPRChannel channel, int command)
        {
            // Validate the channel parameter
            if (channel == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Channel cannot be NULL");
            }

            // Low byte of the DPR command
            byte btBaseCommand = (byte)(command & 0xFF);
            // Set the high bit (query bit) for the command sent to the device
            byte btCommand = (byte)(command | 0x80);

            // For example, command 0x68 gives btBaseCommand 0x68 and btCommand 0xE8, and the reply
            // is awaited under the base code. A command that already has the high bit keeps it in
            // btBaseCommand, so the DPR500 switch below finds no case for it.
            byte[] arrCommand;
            int? resultValue=null;

            int iRetryIndex = 0;
            int retries = m_iNumRetries;

            DPRConnection conn = channel.Connection;

            DPRSerialPort port = conn.Port;
            if (port == null || !port.IsOpen)
            {
                // Serial port needs to be open in order to to send a query
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: Serial Port is not open", channel));
            }

            JSRDotNET_Logger.logstrVerbose("{0}: PortSendQuery({1:X2})", channel, btBaseCommand);

            // Every DPR300 query uses the same five-byte frame with 0x00 in the value position,
            // whatever the command.
            if (!channel.IsDPR500)
            {
                // Regular DPR300 Form 3 Packet
                // NOTE: Payload length = 1, so protocol length = 3
                // BYTE #:   0 1   2   3  4
                // BYTES:   [addr, CMD, VAL]
                arrCommand = new byte[]
                {
                    conn.Address
                    ,0x00
                    ,btCommand
                    ,0x00
                    ,0x00 // CHECKSUM 
                };
            }
            else
            {
                byte chrChannel = (byte)channel.ChannelChar;

                switch (btBaseCommand)
                {
                    // The 0x62 query always carries 0x41, whatever the channel's own character is;
                    // the other cases send chrChannel.
                    case 0x62: //<! Pulser Width Upper
		                // BYTES:		    [addr,		0x00,	    CMD,	'A']
                        arrCommand = new byte[]
                        {
                            conn.Address
                            ,0x00   // Length
                            ,btCommand
                            ,0x41   // 'A'
                            ,0x00 // CHECKSUM 
                        };

                        break;

                    case 0x66: //<! Pulser Energy
                    case 0x67: //<! Pulser Polarity
                    case 0x68: //<! Pulser Electrical Damping
                    case 0x6C: //<! UCAR THRESHOLD
                    case 0x6D: //<! UCAR GAIN
                    case 0x6F: //<! Spare
                    case 0x70: //<! Pulser Width Lower
                    case 0x74: //<! PRF
                    case 0x76: //<! Damping Resistor
		                // Form 3 protocol Packet
		                // ie:					[addr,		0x00,		CMD,		'A']
                        arrCommand = new byte[]
                        {
                            conn.Address
                            ,0x00   // Length
                            ,btCommand
                            ,chrChannel
                            ,0x00 // CHECKSUM 
                        };


                        break;
                    default:
                        arrCommand = null;
                        break;
                }
            }

            if (arrCommand != null)
            {
                DPRPacket packet = null;

                // Uses the same retry rule as PortSendCommand: one write per attempt, up to
                // m_iNumRetries, ending early on abort.
                while (!Abort && packet == null && iRetryIndex < retries)
                {
                    ++iRetryIndex;

                    JSRDotNET_Logger.logMessage<byte>(arrCommand, "{0}: PortSendQuery({1:X2})", channel, btBaseCommand);

                    writePacket(port, arrCommand);

                    packet = waitForDPRPacket(conn, btBaseCommand);
                    if (packet == null)
                    {
                        System.Threading.Thread.Sleep(MSEC_WAIT_AFTER_BAD_PKT);
                        channel.LastTransactionTimedOut = true;
                        port.DiscardInBuffer();
                        port.Parser.Clear(-1);
                    }
                }

                // After an abort nothing is thrown and resultValue stays null, so the method
                // returns -1.
                if (!Abort)
                {
                    if (packet == null && iRetryIndex >= retries)
                    {
                        JSRDotNET_Logger.logException("{0}: PortSendQuery({1:X2}) - Timed out", channel, btBaseCommand);

                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.TIMEOUT, String.Format("{0}: PortSendQuery failed - cmd:{1:X2} - TIMEOUT", channel, btBaseCommand));
                    }
                    else if (packet != null)
                    {
                        channel.LastTransactionTimedOut = false;

                        if (channel.IsDPR500)
                        {
                            resultValue = parseDPR500QueryResponse(packet);
                        }
                        else
                        {
                            resultValue = parseDPR300QueryResponse(packet);
                        }

                        if (!resultValue.HasValue)
                        {
                            throw new ExceptionZALRAVEXDotNET(ERROR_CODE.RESP_INVALID_LENGTH, String.Format("{0}: PortSendQuery({1:X2}) - Invalid response length", channel, btBaseCommand));
                        }
                    }
                    else
                    {
                        JSRDotNET_Logger.logException("{0}: PortSendQuery({1:X2}) - Packet is NULL", channel, btBaseCommand);

                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: PortSendQuery failed - cmd:{1:X2} - Response not received", channel, btBaseCommand));
                    }
                }
            }

            // -1 also comes back for a DPR500 command with no case above, since no frame was built
            // or sent.
            return resultValue ?? -1;
        }

        /// <summary>
        /// Sends an inquiry of a given type and returns the raw reply payload. A DPR300 frame
        /// carries only the type, while a DPR500 frame adds a channel byte and the target and is
        /// built only for the identity types. An unsupported type or target sends nothing and
        /// returns an empty array. An abort before a reply also returns empty, and running out of
        /// attempts throws TIMEOUT.
        /// </summary>
        public byte[] PortSendInquiry(DPRChannel channel, int type, int target)
        {
            // Validate the channel
            if (channel == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Channel cannot be NULL");
            }

            byte btType = (byte)(type & 0xFF);
            byte btTarget = (byte)(target & 0xFF);
            // The inquiry is sent with the high bit set, while the reply is awaited under
            // SC_INQUIRY without it.
            byte btCommand = (byte)((byte)DPRForm3Protocol.COMMANDS.SC_INQUIRY | 0x80);

            byte[]		    arrCommand = null;
            byte[]		    arrPayload = new byte[0];
            int 	 	    iRetryIndex = 0;
            int				retries = m_iNumRetries;

            DPRConnection conn = channel.Connection;

            DPRSerialPort port = conn.Port;
            if (port == null || !port.IsOpen)
            {
                // Serial port needs to be open in order to to send a query
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: Serial Port is not open", channel));
            }

            JSRDotNET_Logger.logstrVerbose("{0}: PortSendInquiry({1:X2}, {2})", channel, type, (char) target);

            if (!channel.IsDPR500)
            {
                switch (btType)
                {
                    case (byte)DPRConnection.INQUIRY.MODEL_NAME:
                    case (byte)DPRConnection.INQUIRY.SERIAL_NUMBER:
                    case (byte)DPRConnection.INQUIRY.FWHW_REVISIONS:
                    case (byte)DPRConnection.INQUIRY.DAISYNUM:
                    case (byte)DPRConnection.INQUIRY.BANDWIDTH:
                    case (byte)DPRConnection.INQUIRY.GAIN_RANGE:
                    case (byte)DPRConnection.INQUIRY.MAX_VOLTAGE:
                    case (byte)DPRConnection.INQUIRY.PULSER_WIDTH:
                    case (byte)DPRConnection.INQUIRY.MAXPRF:
                    case (byte)DPRConnection.INQUIRY.PULSER_ENABLED_STATUS:
                    case (byte)DPRConnection.INQUIRY.FRONTPANEL_FWHW_REVS:
                        // Regular DPR300 Form 3 Packet
                        // BYTE #:   0 1   2   3    4
                        // BYTES:   [addr, 0, CMD, TYPE, CHKSM]
                        arrCommand = new byte[]
                        {
                            conn.Address
                            ,0x00
                            ,btCommand
                            ,btType
                            ,0x00 // CHECKSUM 
                        };
                        break;
                    default:
                        arrCommand = null;
                        break;
                }
            }
            else // DPR500
            {
                // The channel byte follows the target: the master target uses 0x4D, and channel A
                // or B uses this channel's character. Any other target leaves 0x00, and then no
                // frame is built.
                byte btChannel = 0x00;
                if (btTarget == (byte)DPRConnection.TARGET._MASTER)
                {
                    btChannel = 0x4D;
                }
                else if (btTarget == (byte)DPRConnection.TARGET.CHANNEL_A || btTarget == (byte)DPRConnection.TARGET.CHANNEL_B)
                {
                    btChannel = (byte)channel.ChannelChar;
                }

                if (btChannel != 0x00)
                {
                    switch (btType)
                    {
                        case (byte)DPRConnection.INQUIRY.MODEL_NAME:
                        case (byte)DPRConnection.INQUIRY.SERIAL_NUMBER:
                        case (byte)DPRConnection.INQUIRY.FWHW_REVISIONS:
                        case (byte)DPRConnection.INQUIRY.DAISYNUM:
       				        // NEW Inquiry command
				            // BYTE #:   0 1   2   3    4        5       6
				            // BYTES:   [addr, 2, CMD, TYPE, CHANNEL, TARGET, CHKSM]
				            arrCommand = new byte[]
				            {
                                conn.Address
						        ,0x02
						        ,btCommand
						        ,btType
						        ,btChannel
						        ,btTarget
						        ,0x00 // checksum
				            };

                            break;
                    }
                }

            }

            if (arrCommand != null)
            {
                DPRPacket packet = null;

                while (!Abort && packet == null && iRetryIndex < retries)
                {
                    ++iRetryIndex;

                    JSRDotNET_Logger.logMessage<byte>(arrCommand, "{0}: PortSendInquiry({1:X2}, {2})", channel, type, (char) target);

                    writePacket(port, arrCommand);

                    // Reply matching uses SC_INQUIRY for every type, so the type itself is not
                    // checked against the reply.
                    packet = waitForDPRPacket(conn, (byte)DPRForm3Protocol.COMMANDS.SC_INQUIRY);
                    if (packet == null)
                    {
                        System.Threading.Thread.Sleep(MSEC_WAIT_AFTER_BAD_PKT);

                        channel.LastTransactionTimedOut = true;
                        port.DiscardInBuffer();
                        port.Parser.Clear(-1);
                    }
                }

                if (!Abort)
                {
                    if (packet == null && iRetryIndex >= retries)
                    {
                        JSRDotNET_Logger.logException("{0}: PortSendInquiry({1:X2}, {2}) - Timed out", channel, type, (char) target);

                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.TIMEOUT, String.Format("{0}: PortSendInquiry failed - type:{1:X2} target: {2} - TIMEOUT", channel, type, (char)target));
                    }
                    else if (packet != null)
                    {
                        channel.LastTransactionTimedOut = false;

                        arrPayload = packet.Payload;
                    }
                    else
                    {
                        JSRDotNET_Logger.logException("{0}: PortSendInquiry({1:X2}, {2}) - Packet is NULL", channel, type, (char)target);

                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: PortSendInquiry failed - type:{1:X2} target: {2} - Response not received", channel, type, (char)target));
                    }
                }
            }

            // The payload is returned as the packet gives it, with no length check; callers must
            // handle an empty or short array.
            return arrPayload;
        }

        /// <summary>
        /// Sends two frames in one write to a DPR500 channel: a request chosen by command, then a
        /// 0x62 query. It returns the first reply's data, and the 0x62 reply marks the end of the
        /// exchange. A DPR300 channel or an unknown command sends nothing and returns an empty
        /// array.
        /// </summary>
        public byte[] PortSendPulserQuery(DPRChannel channel, int command)
        {
            // Validate the channel parameter
            if (channel == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Channel cannot be NULL");
            }

            byte btExpectedResponse = 0x00;
            byte btCommand1 = 0x00;
            byte btBaseCommand = 0x62;   // Pulser Width Upper, answered after the first response
            // 0x62 with the high bit set gives 0xE2, which is placed in the second frame of every
            // combined write.
            byte btCommand2 = (byte)(btBaseCommand | 0x80);
            byte btInquiryType = 0x00;
            byte btTarget = 0x00;

            byte[] arrCommand = null;
            byte[] arrPayload = null;

            int iRetryIndex = 0;
            int retries = m_iNumRetries;

            DPRConnection conn = channel.Connection;

            DPRSerialPort port = conn.Port;
            if (port == null || !port.IsOpen)
            {
                // Serial port needs to be open in order to to send a query
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: Serial Port is not open", channel));
            }

            JSRDotNET_Logger.logstrVerbose("{0}: PortSendPulserQuery({1:X2})", channel, command);

            if (channel.IsDPR500)
            {
                byte chrChannel = (byte)channel.ChannelChar;

                // Each case sets btExpectedResponse; it stays 0x00 for the default case, and the
                // check below then skips sending.
                switch (command)
                {
                    case (int)DPRConnection.INQUIRE_PULSER.INQUIRY_PULSER_TYPE_NAME:
                        btExpectedResponse = (byte)DPRForm3Protocol.COMMANDS.SC_INQUIRY;
                        btCommand1 = (byte)(btExpectedResponse | 0x80);
                        btInquiryType = 0x00;
                        btTarget = 0x50;    // 'P'

                        // BYTES: [addr, 0x02, INQ, TYPE, CHAN, 'P', 0x00, addr, 0x00, QUERY, 'A', 0x00]
                        arrCommand = new byte[]
                        {
                            conn.Address
                            ,0x02
                            ,btCommand1
                            ,btInquiryType
                            ,chrChannel
                            ,btTarget
                            ,0x00
                            ,conn.Address
                            ,0x00
                            ,btCommand2
                            ,0x41
                            ,0x00
                        };

                        break;

                    case (int)DPRConnection.INQUIRE_PULSER.INQUIRY_PULSER_STATUS:
                        // For the status request the expected reply code is 0x6F, sent as 0xEF in
                        // the first frame; its value is parsed as a DPR500 single value.
                        btExpectedResponse = 0x6F;
                        btCommand1 = (byte)(btExpectedResponse | 0x80);

                        // BYTES: [addr, 0x00, QUERY, CHAN, 0x00, addr, 0x00, QUERY, 'A', 0x00]
                        arrCommand = new byte[]
                        {
                            conn.Address
                            ,0x00
                            ,btCommand1
                            ,chrChannel
                            ,0x00
                            ,conn.Address
                            ,0x00
                            ,btCommand2
                            ,0x41
                            ,0x00
                        };

                        break;
                    default:
                        arrCommand = null;
                        break;
                }
            }

            if (arrCommand != null && btExpectedResponse != 0x00)
            {
                // A channel whose last exchange timed out gets one write instead of m_iNumRetries,
                // so a pulser that is not answering costs only one round.
                if (channel.LastTransactionTimedOut)
                {
                    retries = 1;
                }

                DPRPacket packet = null;

                while (!Abort && arrPayload == null && iRetryIndex < retries)
                {
                    ++iRetryIndex;

                    // Each write allows two reads, one for each expected reply; an unrelated
                    // packet uses up one of them.
                    int result_tries = 2;

                    JSRDotNET_Logger.logMessage<byte>(arrCommand, "{0}: PortSendPulserQuery({1:X2})", channel, btExpectedResponse);

                    writePacket(port, arrCommand);

                    for (; !Abort && result_tries > 0; result_tries--)
                    {
                        // Called with the default 0x00, so the replies are told apart here by
                        // DPRCommand.
                        packet = waitForDPRPacket(conn);
                        if (packet != null)
                        {
                            // The first reply fills arrPayload but does not break, so the second
                            // read can still take the 0x62 reply off the queue.
                            if (packet.DPRCommand == btExpectedResponse)
                            {
                                JSRDotNET_Logger.logstrVerbose("{0}: PortSendQuery - Received 1st command:{1:X2} len:{2} result:'{3}'", channel, packet.DPRCommand, packet.Length, packet.PayloadString);

                                //<! Response to an inquiry
                                if (packet.DPRCommand == (int) DPRForm3Protocol.COMMANDS.SC_INQUIRY)
                                {
                                    arrPayload = packet.Payload;
                                }
                                else
                                {
                                    // A reply that cannot be parsed leaves arrPayload null, so the
                                    // second read, or another write, decides the result.
                                    int? resultValue = parseDPR500QueryResponse(packet);

                                    if (resultValue.HasValue)
                                    {
                                        arrPayload = new byte[] { (byte)resultValue.Value };
                                    }
                                }
                            }
                            else if (packet.DPRCommand == btBaseCommand)
                            {
                                JSRDotNET_Logger.logstrVerbose("{0}: PortSendQuery - Received 2nd command:{1:X2} len:{2} Result: '{3}'", channel, packet.DPRCommand, packet.Length, packet.PayloadString);

                                // Return an empty array rather than null when the field is empty
                                if (arrPayload != null)
                                {
                                    break;
                                }
                                else
                                {
                                    arrPayload = new byte[] { };
                                    break;
                                }
                            }
                            else
                            {
                                // Unrelated packets are only logged; they are already removed from
                                // the queue by waitForDPRPacket.
                                JSRDotNET_Logger.logstrVerbose("{0}: PortSendQuery - Unknown Command: cmd:{1:X2} len:{2} Result: '{3}'", channel, packet.DPRCommand, packet.Length, packet.PayloadString);
                            }
                        }
                    }

                    // Neither read gave usable data: this is the same recovery as in the other
                    // Port loops, run before the next write.
                    if (arrPayload == null)
                    {
                        System.Threading.Thread.Sleep(MSEC_WAIT_AFTER_BAD_PKT);

                        channel.LastTransactionTimedOut = true;
                        port.DiscardInBuffer();
                        port.Parser.Clear(-1);
                    }
                }

                if (!Abort)
                {
                    // Once every attempt is used, a missing payload throws TIMEOUT; an abort skips
                    // both throws.
                    if (arrPayload == null && iRetryIndex >= retries)
                    {
                        JSRDotNET_Logger.logException("{0}: PortSendQuery({1:X2}) - Timed out", channel, btExpectedResponse);

                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.TIMEOUT, String.Format("{0}: PortSendQuery failed - cmd:{1:X2} - TIMEOUT", channel, btExpectedResponse));
                    }
                    else if (arrPayload == null)
                    {
                        JSRDotNET_Logger.logException("{0}: PortSendQuery({1:X2}) - Packet is NULL", channel, btExpectedResponse);

                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: PortSendQuery failed - cmd:{1:X2} - Response not received", channel, btExpectedResponse));
                    }
                }
            }

            // When an abort leaves no payload, an empty array is returned instead of null.
            return arrPayload ?? new byte[0];
        }

        /// <summary>
        /// Reports whether a pulser answered, and sets pulserEnabled from its reply. A DPR300 reads
        /// setting 0x6F through PortSendQuery and treats any non-zero value as enabled; a DPR500
        /// uses the status pulser query and the first reply byte. Every exception inside the try is
        /// logged and swallowed, so a pulser that does not answer gives false with pulserEnabled
        /// false.
        /// </summary>
        public bool PortIsPulserPresent(DPRChannel channel, out bool pulserEnabled)
        {
            // Validate the channel parameter
            if (channel == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Channel cannot be NULL");
            }
            DPRSerialPort port = channel.Connection.Port;
            byte[] response = null;
            bool bResult = false;
            pulserEnabled = false;

            if (port == null || !port.IsOpen)
            {
                // Serial port needs to be open in order to to send a query
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: Serial Port is not open", channel));
            }

            try
            {
                if (!channel.IsDPR500)
                {
                    JSRDotNET_Logger.logstrVerbose("{0}: IsPulserPresent() - DPR300", channel);

                    // Any value that comes back counts as present, and only its zero or non-zero
                    // state matters for pulserEnabled.
                    pulserEnabled = (PortSendQuery(channel, 0x6F) != 0);
                    bResult = true;
                }
                else
                {
                    JSRDotNET_Logger.logstrVerbose("{0}: IsPulserPresent() - DPR500", channel);

                    response = PortSendPulserQuery(channel, (int)DPRConnection.INQUIRE_PULSER.INQUIRY_PULSER_STATUS);

                    if (response != null && response.Length > 0)
                    {
                        JSRDotNET_Logger.logstrVerbose("{0}: IsPulserPresent() - {1:X2}", channel, response[0]);
                        // Convert.ToBoolean on a byte is true for any non-zero value; for example,
                        // 0x02 gives true.
                        pulserEnabled = System.Convert.ToBoolean(response[0]);
                        bResult = true;
                    }
                    else
                    {
                        JSRDotNET_Logger.logstrVerbose("{0}: IsPulserPresent() - Result is null or empty", channel);
                    }
                }
            }
            catch (Exception ex)
            {
                // The log shows the error code for library exceptions and the type name for any
                // other exception, so the log tells a timeout apart from other failures.
                ExceptionZALRAVEXDotNET jsrEx = ex as ExceptionZALRAVEXDotNET;
                if (jsrEx != null)
                {
                    JSRDotNET_Logger.logstrDefault("{0}: IsPulserPresent - Not Responding: {1}", channel, jsrEx.ErrorCode);
                }
                else
                {
                    JSRDotNET_Logger.logstrDefault("{0}: IsPulserPresent - Not Responding: {1}", channel, ex.GetType().Name);
                }
            }

            JSRDotNET_Logger.logstrVerbose("{0}: IsPulserPresent() - {1}", channel, bResult ? "YES" : "NO");

            return bResult;
        }

        /// <summary>
        /// Only DPR500 channels are asked, using the pulser type-name query; a DPR300 gets an empty
        /// array without any write.
        /// </summary>
        public byte[] PortReadPulserModel(DPRChannel channel)
        {
            // Validate the channel parameter
            if (channel == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Channel cannot be NULL");
            }
            DPRSerialPort port = channel.Connection.Port;
            byte[] response = null;

            if (port == null || !port.IsOpen)
            {
                // Serial port needs to be open in order to to send a query
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: Serial Port is not open", channel));
            }

            if (channel.IsDPR500)
            {
                response = PortSendPulserQuery(channel, (int)DPRConnection.INQUIRE_PULSER.INQUIRY_PULSER_TYPE_NAME);
            }
            else
            {
                JSRDotNET_Logger.logstrVerbose("{0}: PortReadPulserModel() - DPR300", channel);

                response = new byte[0];
            }

            return response ?? new byte[0];
        }
        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Starts with no port connections and the abort flag cleared.
        /// </summary>
        private DPRIOLib()
        {
            m_portThreads = new Dictionary<String, DPRPortConnection>();
            m_bAbort = false;
            // Created with false, so no thread owns it until the first WaitOne.
            m_portMutex = new Mutex(false);
        }
        #endregion
    }

}

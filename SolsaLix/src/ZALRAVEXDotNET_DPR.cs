using System;
using System.Collections.Generic;
using System.Threading;
using System.IO.Ports;
using ValroLio;

#pragma warning disable 0168

namespace SolsaLix
{
    /// <summary>
    ///
    /// IMPLEMENTATION OF ZALRAVEXDotNET INTERFACE FOR THE DPR PULSER/RECEIVER/HUB LINE OF INSTRUMENTS
    ///
    /// </summary>
    [ExportZALRAVEXDotNETLib(typeof(ZALRAVEXDotNET_DPR),
                        "DPR Series",
                        new CONNECTION_TYPE[] { CONNECTION_TYPE.SERIALPORT },
                        new String[] { "DPR300", "DPR500" },
                        "",
                        OpenOptions=new String[] { "SERIAL_PORT_TIMEOUT_MSEC:int|100|10000",
                                                   "SERIAL_PORT_TIMEOUT_RETRIES:int|1|10",
                                                   "DPR500_POLL:ENABLE,DISABLE"})]
    public class ZALRAVEXDotNET_DPR : JSRDotNET
    {
        #region Instance Data

        // Default Timeouts for serial I/O, and for command response waiting
        //
        public const int DEFAULT_COMMAND_TIMEOUT = 2000;
        public const int DEFAULT_DETECT_TIMEOUT = 15000;
        public const int DEFAULT_POLLING_INTERVAL = 1000;
        // The error poll interval follows the command timeout, which is 2000 ms.
        public const int ERROR_POLLING_INTERVAL = DEFAULT_COMMAND_TIMEOUT;
        public const int DEFAULT_POLL_CHECK_INTERVAL = 100;
        public const int DEFAULT_READ_TIMEOUT = 75;
        public const int DEFAULT_WRITE_TIMEOUT = 250;

        // Timeouts and other things that can be optionally adjusted via CONNECTION options
        //
        private const int NMSEC_BEFORE_REATTACH = 2000;
        private const int NMSEC_DPR500_POLL_INTERVAL = 1000;
        private const int NMSEC_DPR500_POLL_CHECK = 100;
        private const int MAX_QUEUED_CMDS = 32;

        // These timeouts are static, so every instance shares them. Each constructor puts them
        // back to the defaults.
        public static int CommandTimeout { get; set; }
        public static int DetectTimeout { get; set; }

        public static int PollingInterval { get; set; }

        public static int PollCheckInterval { get; set; }

        public static int ReadTimeout { get; set; }
        public static int WriteTimeout { get; set; }

        // Used in hot-swap mode configuration settings (used with a hot-swappable connection) for
        // logical-to-physical mapping of remembered instruments/pulsers
        //
        public const String PulserModelSetting = "PulserModel";
        public const String ReceiverModelSetting = "ReceiverModel";
        public const String IsPulserPresentSetting = "IsPulserPresent";

        // used if we have already performed instrument enumeration once, and use the same
        // instruments already detected if the user chooses to re-discover.
        //
        private bool m_bDiscoveryEnabledOnce = false;

        // Determines how instrument hotswapping should be handled
        //
        private PULSER_HOTSWAP_MODE m_hotswapMode = PULSER_HOTSWAP_MODE.SEND_PROPERTY_CHANGE_EVENTS;

        public PULSER_HOTSWAP_MODE PulserHotSwapMode
        {
            get
            {
                return m_hotswapMode;
            }
            set
            {
                m_hotswapMode = value;
            }
        }

        private bool m_bDPR500PollEnable = false;

        public bool DPR500_Poll_Enable
        {
            get
            {
                return m_bDPR500PollEnable;
            }
            set
            {
                m_bDPR500PollEnable = value; 
            }
        }

        // Contains all the cached instruments
        //
        private Dictionary<IInstrumentIdentity, DPRInstrument> m_instruments =
            new Dictionary<IInstrumentIdentity, DPRInstrument>();

        // Map of InstrumentIdentity to array of PulserReceivers
        // underlying each instrument (might be empty if there
        // are no pulser/receivers on the instrument)
        //
        private Dictionary<IInstrumentIdentity, PulserReceiver_DPR[]> m_pulserReceivers =
            new Dictionary<IInstrumentIdentity, PulserReceiver_DPR[]>();

        private CancellationTokenSource m_workItemCancelToken = null;

        #endregion

        #region Constructor

        public ZALRAVEXDotNET_DPR()
            : base()
        {
            // The shared I/O library is reset before any instrument state is built for this
            // instance.
            DPRIOLib.Reset();

            SerialPortTimeoutMsec = 100;

            NumSerialPortTimeoutsBeforeGivingUp = 2;

            ReadTimeout = DEFAULT_READ_TIMEOUT;
            WriteTimeout = DEFAULT_WRITE_TIMEOUT;
            DetectTimeout = DEFAULT_DETECT_TIMEOUT;
            CommandTimeout = DEFAULT_COMMAND_TIMEOUT;
            PollingInterval = DEFAULT_POLLING_INTERVAL;
            PollCheckInterval = DEFAULT_POLL_CHECK_INTERVAL;

            m_workItemCancelToken = new CancellationTokenSource();
            m_bDPR500PollEnable = false;
            m_hotswapMode = PULSER_HOTSWAP_MODE.SEND_PROPERTY_CHANGE_EVENTS;
            m_bDiscoveryEnabledOnce = false;

            m_instruments = new Dictionary<IInstrumentIdentity, DPRInstrument>();
            m_pulserReceivers = new Dictionary<IInstrumentIdentity, PulserReceiver_DPR[]>();
        }

        #endregion

        #region ZALRAVEXDotNET base overrides

        // Setting this changes the static CommandTimeout for all instances.
        public override int TimeoutMSec
        {
            get
            {
                return CommandTimeout;
            }

            set
            {
                CommandTimeout = value;
            }
        }

        /***********************************************************************
         * static public String[] AvailableSerialPorts
         *
         * This property returns a list of serial port names that are candidates for
         * detecting instruments on.
         *
         *   NOTE: It returns the names returned by Windows SerialPort.GetPortNames()
         *
         **********************************************************************/
        public static String[] AvailableSerialPorts
        {
            get
            {
                // These names come straight from the system on each read, so the list can change
                // between calls.
                return SerialPort.GetPortNames();
            }
        }

        // SerialPort Timeout used for each DPR instrument's reads/writes that occur
        // in the background reader thread that monitors the instrument state,
        // and performs menial tasks such as STALK/TALK/attenuation control
        // and other states not requiring software control.
        //
        // Argument must be a value from 100 - 10000 (ms)
        //
        public int SerialPortTimeoutMsec { get; set; }

        // during background reader thread that monitors the instrument state,
        // this determines how many serial port timeouts to encounter before
        // we give up on a connection and attempt a reset/power-cycle
        // of the device.
        //
        // Argument must be a value from 1-10
        //
        public int NumSerialPortTimeoutsBeforeGivingUp { get; set; }

        public override IInstrumentIdentity[] InstrumentIdentities
        {
            get
            {
                IInstrumentIdentity[] ret = null;
                lock (m_instruments)
                {
                    if ((m_instruments != null) && m_instruments.Count > 0)
                    {
                        ret = new IInstrumentIdentity[m_instruments.Count];
                        m_instruments.Keys.CopyTo(ret, 0);
                    }
                }
                // An empty array is returned instead of null when nothing is cached.
                return ret != null ? ret : new IInstrumentIdentity[0];
            }
        }

        public override IPulserReceiver GetPulserReceiver(IPulserReceiverIdentity id)
        {
            IPulserReceiver ret = null;
            if (id != null)
            {
                IPulserReceiver[] pulsers = GetPulserReceivers(id.InstrumentId);
                // Channels that failed their refresh are not stored, so the channel is found by
                // its own index, not by its position. An unknown instrument or channel yields a
                // null result.
                foreach (IPulserReceiver pulser in pulsers)
                {
                    if (pulser.Id.PulserReceiverIndex == id.PulserReceiverIndex)
                    {
                        ret = pulser;
                    }
                }
            }
            return ret;
        }

        public override IPulserReceiver[] GetPulserReceivers(IInstrumentIdentity instId = null)
        {
            IPulserReceiver[] ret = null;
            lock (m_instruments)
            {
                if (m_pulserReceivers != null && m_pulserReceivers.Count > 0)
                {
                    // A null instId returns the channels of all instruments combined into one new
                    // array.
                    if (instId == null)
                    {
                        List<IPulserReceiver> all = new List<IPulserReceiver>();
                        foreach (var arr in m_pulserReceivers.Values)
                        {
                            all.AddRange(arr);
                        }
                        ret = all.ToArray();
                    }
                    else
                    if (m_pulserReceivers.ContainsKey(instId))
                    {
                        ret = m_pulserReceivers[instId];
                    }
                }
            }
            // The result is never null; it is empty when nothing matches.
            return ret != null ? ret : new IPulserReceiver[0];
        }

        public override IPulserReceiver[] GetPulserReceivers(String modelName, String serialNum)
        {
            IPulserReceiver[] ret = null;
            lock (m_instruments)
            {
                if (m_pulserReceivers != null && m_pulserReceivers.Count > 0)
                {
                    foreach (IInstrumentIdentity id in m_pulserReceivers.Keys)
                    {
                        // Both model name and serial must match exactly. The first matching instrument
                        // wins.
                        if (id.ModelName == modelName && id.SerialNum == serialNum)
                        {
                            ret = m_pulserReceivers[id];
                            break;
                        }
                    }
                }
            }
            return ret != null ? ret : new IPulserReceiver[0];
        }

        protected override void doShutdown()
        {
            // Cancel comes first so detection loops stop between devices and a pending completion
            // waiter reports NONE before I/O is closed.
            m_workItemCancelToken.Cancel();

            // This shuts down all serial I/O to any open serial port
            //
            DPRIOLib.Close();

            // for each instrument that was detected, for each pulser detected on that instrument,
            // stop it's status polling/notification thread.
            //
            lock (m_instruments)
            {
                while (m_pulserReceivers.Count > 0)
                {
                    // A fresh enumerator is taken on each pass because removing a key while
                    // enumerating would invalidate it. Each pass detaches one instrument's channels
                    // and removes that entry until the map is empty.
                    Dictionary<IInstrumentIdentity, PulserReceiver_DPR[]>.Enumerator e
                        = m_pulserReceivers.GetEnumerator();

                    if (e.MoveNext())
                    {
                        KeyValuePair<IInstrumentIdentity, PulserReceiver_DPR[]> pair = e.Current;
                        foreach (PulserReceiver_DPR dpr in pair.Value)
                        {
                            dpr.ForceDetach();
                        }
                        m_pulserReceivers.Remove(pair.Key);
                    }
                }

                m_instruments.Clear();
            }
        }

        public override bool Reset()
        {
            // Reset is not supported and always reports false.
            return false;
        }

        protected override void enableInstrumentDiscovery(bool enable, InstrumentOpenCriteria ioc, bool validated)
        {
            // This body runs only on the first enable over the object's lifetime. Later enables,
            // and any call with enable false, change nothing, so m_DiscoveryEnable is never
            // cleared here.
            if (enable && !m_DiscoveryEnable && !m_bDiscoveryEnabledOnce)
            {
                // An invalid numeric option throws here, before m_bDiscoveryEnabledOnce is set, so
                // a later call with corrected options can still start discovery.
                parseOpenOptions(ioc);

                if (enable && !m_DiscoveryEnable && !m_bDiscoveryEnabledOnce)
                {
                    m_bDiscoveryEnabledOnce = true;

                    List<String> portsToQuery = getPortsToQuery(ioc);
                    if (portsToQuery.Count > 0)
                    {
                        // The count equals the number of port work items. The completion work item
                        // queued below is not counted; it only waits.
                        CountdownEvent countDown = new CountdownEvent(portsToQuery.Count);

                        fireDiscoveryStartedEvent();

                        WaitCallback workItem = null;
                        foreach (String port in portsToQuery)
                        {
                            if (workItem == null)
                            {
                                workItem = delegate(Object p)
                                {
                                    // One delegate serves every port. The port name arrives as the
                                    // work item state, while countDown and the cancel token are
                                    // captured from this call.
                                    workItem_Detect(p, m_workItemCancelToken.Token, countDown);
                                };
                            }

                            ThreadPool.QueueUserWorkItem(workItem, port);
                        }

                        ThreadPool.QueueUserWorkItem(delegate(Object count)
                        {
                            workItem_DetectComplete(count, m_workItemCancelToken.Token, countDown);
                        }, portsToQuery.Count);
                    }
                    else
                    {
                        // With nothing to scan, discovery fails at once and no work items or
                        // countdown are created.
                        JSRDotNET_Logger.logException("DPR: No ports found to query");
                        fireDiscoveryCompleteEvent(DiscoveryStateFlags.STOPPED_ON_ERR);
                    }
                }

                m_DiscoveryEnable = enable;
            }
        }

        // This method not only enumerates instruments and pulser/receivers, it also *CREATES* and allocates these
        // objects to further validate the number/type of insturments/pulsers in each device. so constructs
        // are called here to build and cache the information.
        // for example:
        //    - new DPRInstrument(DPRConnection)  is called here,
        //                                        creating the DPRInstrument constructs the list of pulsers/receivers,
        //                                        stores itin a local dictionary for future calls
        //    - new PulserReceiver_DPR(PulserReceiverIdentity, DPRInstrument)   stores it into local dictionary, and sends the
        //                                        instrument discovered notification
        //
        protected void workItem_Detect(Object arg, CancellationToken token, CountdownEvent countDown)
        {
            String port = arg as String;

            List<PulserReceiver_DPR> lstPulserReceivers = new List<PulserReceiver_DPR>();

            List<DPRConnection> lstDetectedDevices = null;
            if (!String.IsNullOrWhiteSpace(port))
            {
                // the query is initiated on this one port, the return value may contain responses from more than one device
                //
                try
                {
                    lstDetectedDevices = DPRIOLib.Instance.DPRDetectDevices(port);
                }
                catch (Exception e)
                {
                    // A failed port query is reported but does not stop other ports. The list
                    // stays null and nothing is added for this port.
                    fireExceptionDiscoveryEvent(e, false);
                }

                if (lstDetectedDevices != null && lstDetectedDevices.Count > 0)
                {
                    for (int i = 0; i < lstDetectedDevices.Count; i++)
                    {
                        // Cancellation is checked once per device, so a device already being
                        // initialized finishes first.
                        if (token.IsCancellationRequested) break;

                        DPRConnection conn = lstDetectedDevices[i];
                        if (conn != null)
                        {
                            try
                            {
                                // The list is reused for each device. ToArray below stores a
                                // separate array, so clearing it does not touch cached entries.
                                lstPulserReceivers.Clear();

                                // throws ExceptionZalravexDotNet with appropriate error code, if something failed.
                                //
                                DPRInstrument dprInst = new DPRInstrument(conn);
                                InstrumentId_DPR instId = new InstrumentId_DPR(conn);

                                for (int j = 0; j < dprInst.NumChannels; j++)
                                {
                                    try
                                    {
                                        IPulserReceiverIdentity pulserId = new PulserReceiverIdentity(instId, j);
                                        PulserReceiver_DPR pulser = new PulserReceiver_DPR(pulserId, dprInst);
                                        // Only channels that answer a refresh are kept and polled.
                                        // Failed ones are detached so they leave no polling
                                        // running.
                                        if (pulser.Refresh())
                                        {
                                            lstPulserReceivers.Add(pulser);
                                            pulser.StartPolling();
                                        }
                                        else
                                        {
                                            pulser.ForceDetach();
                                        }
                                    }
                                    catch (Exception e1)
                                    {
                                        // A failing channel is logged and skipped; the remaining
                                        // channels of the same instrument are still tried.
                                        JSRDotNET_Logger.logException(e1, "{0}: Exception initializing channel #{1}", conn, j);
                                    }
                                }

                                // An instrument is cached only if at least one channel refreshed.
                                // Instruments with no working channel are neither stored nor
                                // reported.
                                if (lstPulserReceivers.Count > 0)
                                {
                                    lock (m_instruments)
                                    {
                                        m_instruments.Add(instId, dprInst);
                                        m_pulserReceivers.Add(instId, lstPulserReceivers.ToArray());
                                    }
                                    // The second argument is true while more devices from this
                                    // same port are still to be processed. For example, with 3
                                    // devices it is true, true, false.
                                    fireInstrumentDiscoveredEvent(instId, i < lstDetectedDevices.Count - 1);
                                }
                            }
                            catch (Exception e)
                            {
                                JSRDotNET_Logger.logException(e, "{0}: Exception initializing instrument: {1}", port, conn);
                                fireExceptionDiscoveryEvent(e, false);
                            }
                        }
                        else
                        {
                            JSRDotNET_Logger.logException("{0}: Found NULL Connection in device list", port);
                        }
                    }
                }
            }
            // Signal is reached on every path: a blank or non-string port, a detection exception,
            // or cancellation. This gives exactly one signal per queued port, so the waiter in
            // workItem_DetectComplete can finish.
            countDown.Signal();
        }

        protected void workItem_DetectComplete(Object arg, CancellationToken token, CountdownEvent countDown)
        {
            try
            {
                // Wait(token) throws OperationCanceledException once doShutdown cancels the token,
                // which turns the result into NONE instead of ACTIVE.
                countDown.Wait(token);
                fireDiscoveryCompleteEvent(DiscoveryStateFlags.ACTIVE);
            }
            catch (Exception e)
            {
                JSRDotNET_Logger.logException("DPR: Detection cancelled");
                fireDiscoveryCompleteEvent(DiscoveryStateFlags.NONE);
            }
        }

        protected void parseOpenOptions(InstrumentOpenCriteria ioc)
        {
            int val = 0;
            if (ioc != null)
            {
                String option_val = ioc.GetOpenOption("DPR500_POLL");
                if (!String.IsNullOrWhiteSpace(option_val))
                {
                    // Any value other than ENABLE, in any letter case, turns polling off. For
                    // example, "enable" is on and "YES" is off.
                    DPR500_Poll_Enable = (option_val.ToUpper() == "ENABLE");

                    JSRDotNET_Logger.logstrDefault("DPR Open Options: DPR500_POLL: {0}", 
                                DPR500_Poll_Enable ? "ENABLE" : "DISABLE");
                }

                option_val = ioc.GetOpenOption("SERIAL_PORT_TIMEOUT_MSEC");
                if (!String.IsNullOrWhiteSpace(option_val))
                {
                    // A non-numeric value throws. The parsed number is stored as given.
                    if (Int32.TryParse(option_val, out val))
                    {
                        SerialPortTimeoutMsec = val;
                        JSRDotNET_Logger.logstrDefault("DPR Open Options: SERIAL_PORT_TIMEOUT_MSEC: {0}", 
                                    SerialPortTimeoutMsec);
                    }
                    else
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT,
                                String.Format("DPR Open Options: Invalid SERIAL_PORT_TIMEOUT_MSEC: '{0}'", option_val));
                    }
                }

                option_val = ioc.GetOpenOption("SERIAL_PORT_TIMEOUT_RETRIES");
                if (!String.IsNullOrWhiteSpace(option_val))
                {
                    if (Int32.TryParse(option_val, out val))
                    {
                        NumSerialPortTimeoutsBeforeGivingUp = val;

                        JSRDotNET_Logger.logstrDefault("DPR Open Options: SERIAL_PORT_TIMEOUT_RETRIES: {0}", 
                                    NumSerialPortTimeoutsBeforeGivingUp);
                    }
                    else
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT,
                                String.Format("DPR Open Options: Invalid SERIAL_PORT_TIMEOUT_RETRIES: '{0}'", option_val));
                    }
                }
            }
        }

        protected List<String> getPortsToQuery(InstrumentOpenCriteria ioc)
        {
            // ioc must not be null here, since its include and exclude lists are read directly.
            List<String> all_ports = new List<String>(SerialPort.GetPortNames());
            List<String> ports_to_query = new List<String>();

            // A non-empty include list is reduced to ports that exist now; an empty one means
            // every present port. Exclusions are applied afterwards, so they win. Example: present
            // COM1 and COM3, include COM3 and COM7, exclude COM3; the result is empty.
            if (ioc.PortsToInclude.Count > 0)
            {
                foreach (String port in ioc.PortsToInclude)
                {
                    if (all_ports.Contains(port))
                    {
                        ports_to_query.Add(port);
                    }
                    else
                    {
                        JSRDotNET_Logger.logstrDefault("DPR: OpenCriteria included port: '{0}' (INVALID)", port);
                    }
                }
            }
            else
            {
                ports_to_query.AddRange(all_ports);
            }

            foreach (String portx in ioc.PortsToExclude)
            {
                if (ports_to_query.Contains(portx))
                {
                    JSRDotNET_Logger.logstrDefault("DPR: OpenCriteria excluded port: '{0}'", portx);
                    ports_to_query.Remove(portx);
                }
                else
                {
                    JSRDotNET_Logger.logstrDefault("DPR: OpenCriteria excluded port: '{0}' (NOT FOUND)", portx);
                }
            }

            // The log lists every present port and marks the ones selected for scanning.
            JSRDotNET_Logger.logstrDefault("DPR: Found {0} COM Ports (Ports with '***' will be used)", all_ports.Count);
            foreach (String port in all_ports)
            {
                JSRDotNET_Logger.logstrDefault("    PORT: '{0}' {1}", port, ports_to_query.Contains(port) ? "***" : "");
            }

            return ports_to_query;
        }
        #endregion
    }
}

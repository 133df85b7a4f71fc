/*
 * Finds USB HID pulser-receiver instruments, keeps the list of connected devices, and reports
 * changes through discovery events. Enabling discovery parses the open options and calls open(),
 * which starts a background thread that runs doDeviceDiscovery and then sleeps for the timer
 * period, until a kill flag is set. Each scan compares the serial numbers of acceptable HID
 * devices with the tracked list: it detaches, closes and drops missing devices, and creates and
 * announces new ones. A second thread waits out a timeout and fires a TIMEOUT discovery-complete
 * event if none was sent. m_instruments is the shared list and the lock for every lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ValroLio;
using SimpleHID;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using System.Reflection;

namespace ObdeFen
{
    /// <summary>
    /// The attribute supplies this class's type, the "DPR Series" label, USB as the only connection
    /// type, the model list and a DPR650_POLL open option that takes ENABLE or DISABLE.
    /// </summary>
    [ExportZALRAVEXDotNETLib(typeof(ZALRAVEXDotNET_Dpr650), "DPR Series",
        new CONNECTION_TYPE[]{CONNECTION_TYPE.USB }, 
        new string[]{"DPR650"},
        "",
        OpenOptions = new string[]{"DPR650_POLL:ENABLE,DISABLE"})]
    public class ZALRAVEXDotNET_Dpr650 : JSRDotNET
    {
        // Static and writable, so changing it affects instances built afterwards; the constructor
        // copies it into m_iDiscoveryTimerPeriodMsec.
        public static int DEFAULT_DISCOVER_TIMER_PERIOD_MSEC = 1000;
        public static int DEFAULT_TRANSACTION_TIMEOUT_MSEC = 1000;
        // Seeds m_iDiscoveryCompleteTimeout; the complete-timer splits it into 500 ms steps, so
        // 3000 gives six checks.
        public static int DEFAULT_DISCOVERY_COMPLETE_TIMEOUT_MSEC = 3000;
        public const int DEFAULT_COMMAND_TIMEOUT = 2000;
        public const int DEFAULT_DETECT_TIMEOUT = 15000;
        public const int DEFAULT_POLLING_INTERVAL = 1000;
        public const int ERROR_POLLING_INTERVAL = 2000;
        public const int DEFAULT_POLL_CHECK_INTERVAL = 100;
        public const int DEFAULT_READ_TIMEOUT = 75;
        public const int DEFAULT_WRITE_TIMEOUT = 250;
        public const int EEPROM_ADDRESS_JSON = 0x0000;
        public const int EEPROM_ROW_SIZE = 16;
        public const int NUM_VOLTAGES = 9;

        private const int NMSEC_BEFORE_REATTACH = 2000;
        private const int NMSEC_DPR500_POLL_INTERVAL = 1000;
        private const int NMSEC_DPR500_POLL_CHECK = 100;

        // These are static, so every instance shares them; TimeoutMSec reads and writes
        // CommandTimeout, so setting it through one instance changes it for all.
        public static int CommandTimeout { get; set; }
        public static int DetectTimeout { get; set; }
        public static int PollingInterval { get; set; }
        public static int PollCheckInterval { get; set; }
        public static int ReadTimeout { get; set; }
        public static int WriteTimeout { get; set; }

        private const int MAX_QUEUED_CMDS = 32;

        public const string PulserModelSetting = "PulserModel";
        public const string ReceiverModelSetting = "ReceiverModel";
        public const string IsPulserPresentSetting = "IsPulserPresent";

        public const string PROPNAME_ATTEN_1 = "atten1";
        public const string PROPNAME_ATTEN_2 = "atten2";
        public const string PROPNAME_ATTEN_3 = "atten3";
        public const string PROPNAME_ATTEN_4 = "atten4";
        public const string PROPNAME_PULSER_GAIN_ATTEN = "pulserGainAtten";

        public const int ACMD_SYS_PRIMARY_ID = 1;
        public const int ACMD_SYS_SECONDARY_ID = 2;
        public const int ACMD_SYS_PRIM_RP_ID = 17;
        public const int ACMD_SYS_SEC_RP_ID = 18;

        public const byte PACKET_INPUT_REPORT_ID = 0x01;
        public const byte PACKET_OUTPUT_REPORT_ID = 0x02;

        // HidTransaction starts each result at ERROR_NULL until something records an outcome.
        public enum TRANSACTIONRESULT : int { ERROR_WRITE, ERROR_READ, ERROR_NULL, ERROR_UNK_PROPID, 
            ERROR_VALUE_BOUNDS, SUCCESS, TIMEOUT, NONE }

        // Callback shape for a finished exchange: the outcome plus the packet it concerns.
        public delegate void del_transaction_done(TRANSACTIONRESULT result, Acmd packet);

        // pulserhotswaptype
        private PULSER_HOTSWAP_MODE m_hotswapMode;
        // A plain pass-through, with no lock and no validation.
        public PULSER_HOTSWAP_MODE PulserHotSwapMode { get { return m_hotswapMode; } set { m_hotswapMode = value; } }

        private bool m_bDPR500PollEnable; // poll DPR settings in dpr500 mode
        public bool DPR500_Poll_Enable { get { return m_bDPR500PollEnable; } set { m_bDPR500PollEnable = value; } }

        // Read by the discovery loop after each sleep; open clears it before starting a thread and
        // killDiscoveryThread sets it.
        private bool m_bKillUsbDiscoverThread;
        // Touched by the discovery thread and by callers, so every access in this class happens
        // under lock(m_instruments), and the list is also the lock object.
        protected List<UsbHidDevice> m_instruments = new List<UsbHidDevice>();
        private Thread m_threadUsbDiscover;
        // Assigned by open before the thread starts, so the first scan can already call
        // isVidAndPidAcceptable on it.
        private JSRHid_OpenOptions m_openOptions;
		// Stops open from starting a second discovery thread; close clears it so a later open can
		// start one again.
		private bool m_bOpen;

        /* tranaction status	*/
        internal class HidTransaction
        {
            /// <summary>
            /// Holds one request/response exchange: the device, the outgoing packet, a fresh
            /// incoming buffer, the result, and two auto-reset events for cancel and completion.
            /// </summary>
            internal USBPACKET m_outgoingPacket;
            internal USBPACKET m_incomingPacket;
            internal TRANSACTIONRESULT m_result;
            internal HIDDevice m_hidDevice;
            internal AutoResetEvent m_eventCancel;
            internal AutoResetEvent m_eventDone;
            internal RCVRSTATE m_rcvrState;

            /// <summary>
            /// Being private, this leaves the three-argument constructor as the only way to build
            /// one from outside the class.
            /// </summary>
            private HidTransaction()
            {
            }

            /// <summary>
            /// Both events start unsignaled; an AutoResetEvent releases one waiter per Set and then
            /// resets itself.
            /// </summary>
            internal HidTransaction(HIDDevice hidDevice, USBPACKET outgoingPacket, RCVRSTATE rcvrState)
            {
                m_hidDevice = hidDevice;
                m_incomingPacket = new USBPACKET();
                m_outgoingPacket = outgoingPacket;
                m_eventCancel = new AutoResetEvent(false);
                m_eventDone = new AutoResetEvent(false);
                m_result = TRANSACTIONRESULT.ERROR_NULL;
                m_rcvrState = rcvrState;
            }
        }

        private int m_iDiscoveryCompleteTimeout = DEFAULT_DISCOVERY_COMPLETE_TIMEOUT_MSEC;
        private int m_iDiscoveryTimerPeriodMsec;
        // The complete-timer checks this; if it is true when the timer wakes, no TIMEOUT event
        // fires. Each enable clears it and shutdown sets it.
        private bool m_bDiscoverCompleteSent = false;
        // Holds the validated flag passed to the latest enabling call.
        private bool m_Validated = false;
        // Polled every 500 ms by the complete-timer thread; when true, that thread returns without
        // firing anything.
        private bool m_bKillDiscoveryCompleteThread = false;
        // Starts false and changes only through the ALLOW_HWID_MISMATCH open option.
        private bool m_bAllowHardwareIdMismatch = false;

        internal bool AllowHardwareIdMismatch
        { get { return m_bAllowHardwareIdMismatch; } }

        // Starts true, so it stays enabled unless a non-blank option value other than ENABLE is
        // given.
        private bool m_bAllowHardcodedJson = true;

        internal bool AllowHardcodedJson
        { get { return m_bAllowHardcodedJson; } }

        // Same rule as above: true unless ALLOW_CORRUPTED_EEPROM carries a non-blank value other
        // than ENABLE.
        private bool m_bAllowCorruptedEEProm = true;

        internal bool AllowCorruptedEEProm
        { get { return m_bAllowCorruptedEEProm; } }

        // Only the setter locks. The discovery loop reads the field on every pass, so a new value
        // applies at its next sleep and also sets killDiscoveryThread's join limit.
        public int DiscoveryTimerPeriodMsec 
        {
            get { return m_iDiscoveryTimerPeriodMsec; }
            set
            {
                lock (this)
                {
                    m_iDiscoveryTimerPeriodMsec = value;
                }
            }
        }

        // Forwards to the static CommandTimeout, so the value is shared across instances.
        public override int TimeoutMSec
        {
            get { return CommandTimeout; }
            set { CommandTimeout = value; }
        }

        void killDiscoveryThread()
        {
            // Kill the thread that does the discovery.
            if (m_threadUsbDiscover != null)
            {
                // The loop only sees this flag after its current scan and sleep finish, which is
                // why the steps below wait and then interrupt.
                m_bKillUsbDiscoverThread = true;
                try
                {
                    if (m_threadUsbDiscover.IsAlive)
                    {
                        // Waits up to two periods, enough for one scan plus one full sleep; with a
                        // 1000 ms period that is 2000 ms.
                        bool bExit = m_threadUsbDiscover.Join(m_iDiscoveryTimerPeriodMsec * 2);
                        if (!bExit)
                        {
                            // Interrupt wakes Thread.Sleep with ThreadInterruptedException; the
                            // loop catches it, reaches its while test, sees the kill flag and
                            // exits.
                            m_threadUsbDiscover.Interrupt();
                        }
                        // A thread blocked in Sleep or Join reports WaitSleepJoin, not Running, so
                        // this branch is taken only while the thread is still executing code. Any
                        // exception from Join, Interrupt or Abort is swallowed below.
                        if (m_threadUsbDiscover.ThreadState == System.Threading.ThreadState.Running)
                        {
                            m_threadUsbDiscover.Abort();
                        }
                    }
                }
                catch (System.Exception)
                {
                    // eat it.
                }

                // Clearing the reference makes a second call a no-op and lets a later open create
                // a fresh thread.
                m_threadUsbDiscover = null;
            }
        }

        public ZALRAVEXDotNET_Dpr650()
            : base()
        {
            JSRDotNET_Logger.logstrSignificant("DPR650Lib() constructor.");
            JSRDotNET_Logger.logstrSignificant(string.Format("DPR650 Plugin Version: {0}", Assembly.GetAssembly(typeof(ZALRAVEXDotNET_Dpr650)).GetName().Version));

            // Builds the option table handed to Configure: three keys, each offering ENABLE and
            // DISABLE.
            Dictionary<string, List<string>> openOptions = new Dictionary<string, List<string>>();
            // All three keys share this same list instance.
            List<string> options = new List<string>()
            {
                "ENABLE",
                "DISABLE"
            };
            openOptions.Add("ALLOW_HWID_MISMATCH", options);
            openOptions.Add("ALLOW_HARDCODED_JSON", options);
            openOptions.Add("ALLOW_CORRUPTED_EEPROM", options);
            Configure("", openOptions );
            

            m_bKillUsbDiscoverThread = false;
            m_bOpen = false;
            // The period is copied from the static default at construction, so later changes to
            // that default do not reach existing instances.
            m_iDiscoveryTimerPeriodMsec = DEFAULT_DISCOVER_TIMER_PERIOD_MSEC;
        }

        public void open(JSRHid_OpenOptions openOptions)
        {
            JSRDotNET_Logger.logstrSignificant("JSRHidLib.open() called. mbOpen: " + m_bOpen.ToString());
            // Stored even when already open, so the running thread's next scan filters with these
            // options.
            m_openOptions = openOptions;

            if (!m_bOpen)
            {
                JSRDotNET_Logger.logstrSignificant("JSRHidLib.open() starting discovery thread.");
                // If this stayed true after an earlier close, the do-while would run one scan and
                // stop.
                m_bKillUsbDiscoverThread = false;

                // Start the discovery thread
                m_threadUsbDiscover = new Thread(new ThreadStart(this.threadProcDeviceDiscovery));
                // Discovery runs below normal priority so that periodic scanning yields to other
                // work.
                m_threadUsbDiscover.Priority= ThreadPriority.BelowNormal;
                m_threadUsbDiscover.Start();

                m_bOpen = true;
            }
        }

        public void open()
        {
            JSRDotNET_Logger.logstrSignificant("JSRHidLib.open() called with no openOptions");
            // enableInstrumentDiscovery uses this overload, so its scans filter with a default
            // JSRHid_OpenOptions.
            open(new JSRHid_OpenOptions());
        }

        public void close()
        {
            // Does nothing when not open; otherwise it stops the thread, waiting up to two
            // periods, and clears m_bOpen.
            if (m_bOpen)
            {
                 // Kill the discovery thread
                killDiscoveryThread();
                m_bOpen = false;
            }
        }

        /// <summary>
        /// Scan USB ports for pulser-receiver devices and add them to the 
        /// list of connected instruments.
        /// </summary>
        private void doDeviceDiscovery()
        {
            // Example: tracked A and B, present B and C. A is detached, closed and removed, and C
            // is created and announced, but only while InstrumentDiscoveryEnable is true. Devices
            // are matched only by serial-number string.
            List<string> knownSerialNumbers = new List<string>();
            List<string> presentSerialNumbers = new List<string>();

            // Enumeration happens before taking the lock, so the HID snapshot can be slightly
            // older than the list it is compared with.
            List<HIDInfoSet> availableDevices = HIDManager.GetInfoSets().ToList();

            List<UsbHidDevice> missingDevices = new List<UsbHidDevice>();
            List<HIDInfoSet> newDevices = new List<HIDInfoSet>();

            // First build a list of serial numbers that are already know to the system.
            lock (m_instruments)
            {
                foreach (UsbHidDevice usbHidDevice in m_instruments)
                {
                    knownSerialNumbers.Add(usbHidDevice.InstrumentId.SerialNum);
                }

                // Now see what devices are actually out there.
                
                foreach (HIDInfoSet hidInfo in availableDevices)
                {
                    // Devices whose VID/PID the options reject are treated as absent, so a tracked
                    // device that no longer passes the filter is handled as missing.
                    if (m_openOptions.isVidAndPidAcceptable(hidInfo.Vid, hidInfo.Pid))
                    {
                        // Acceptable device found. Note its serial number.
                        presentSerialNumbers.Add(hidInfo.SerialNumberString);

                        // check to see if the Discovery process was started.
                        if (InstrumentDiscoveryEnable)
                        {
                            // Is this a device that isn't in our tracking list?
                            if (!knownSerialNumbers.Contains(hidInfo.SerialNumberString))
                            {
                                // if so then save it for later.
                                JSRDotNET_Logger.logstrSignificant("DPR650Lib.doDeviceDiscovery discovered a new device with serial num:" + hidInfo.SerialNumberString);

                                newDevices.Add(hidInfo);
                            }
                        }
                    }
                }

                // Now check for any missing devices.
                foreach (UsbHidDevice usbHidDevice in m_instruments)
                {
                    if (!presentSerialNumbers.Contains(usbHidDevice.InstrumentId.SerialNum))
                    {
                        // This device is missing!
                        JSRDotNET_Logger.logstrSignificant("DPR650Lib.doDeviceDiscovery noticed a device has gone missing serial num:" + usbHidDevice.InstrumentId.SerialNum);
                        // Collected separately because removing from m_instruments while
                        // enumerating it would throw InvalidOperationException.
                        missingDevices.Add(usbHidDevice);
                    }
                }

                // Process any missing devices.
                foreach (UsbHidDevice missingDevice in missingDevices)
                {
                    // throw a message to all the channels for this device that they need to register detachment.
                    foreach (DPR650_JSRHidPulserReceiver pr in missingDevice.ListOfPulserReceivers)
                    {
                        JSRDotNET_Logger.logstrSignificant("DPR650Lib Calling force_detach for pulser: " + pr.Id.ToString());
                        // Each pulser-receiver is detached before its device is closed.
                        pr.ForceDetach();
                    }

                    // Then close the device.
                    missingDevice.close();

                    // finally, remove it from our list of connected devices.
                    m_instruments.Remove(missingDevice);

                } // for another device.
            } // lock m_instruments

            // Process any new devices - Need to release the lock on this list or we will have deadlock issues.
            {
                // A device whose construction throws is reported with false as the second argument
                // and is never added to m_instruments, so the next scan finds it unknown again and
                // retries.
                List<HIDInfoSet> invalidDevices = new List<HIDInfoSet>();

                // go through each device
                foreach (HIDInfoSet hidDevice in newDevices)
                {
                    try
                    {
                        // Create usbhid device.
                        UsbHidDevice usbHidDevice = new UsbHidDevice(this, hidDevice);

                        // Add it to the list.
                        lock (m_instruments)
                        {
                            m_instruments.Add(usbHidDevice);
                        }
                    }
                    catch (System.Exception ee)
                    {
                        fireExceptionDiscoveryEvent(ee, false);
                        invalidDevices.Add(hidDevice);
                    }
                }

                // Clean up the list of devices
                foreach (HIDInfoSet hid in invalidDevices)
                {
                    // After this, nToSend counts only devices that were actually created.
                    newDevices.Remove(hid);
                }

                // Now send out notifications about the new devices.
                try
                {
                    // The second argument to the event is true for all but the last: three new
                    // devices give true, true, false.
                    int nToSend = newDevices.Count();
                    int nSent = 0;

                    // for each new hid info block
                    foreach (HIDInfoSet hidDevice in newDevices)
                    {
                        // fetch out the usb device.
                        UsbHidDevice usbHidDevice = GetUsbHidDevice(hidDevice.SerialNumberString);

                        if (usbHidDevice != null)
                        {
                            //Now Fire an event so the calling app knows something changed.
                            JSRDotNET_Logger.logstrSignificant("DPR650Lib Firing discovery event for pulser: " + hidDevice.SerialNumberString);
                            // Fired outside the lock, so handlers can call the lookups here, which
                            // take the same lock.
                            fireInstrumentDiscoveredEvent(usbHidDevice.InstrumentId, nSent < (nToSend - 1));
                        }

                        // increment sent count.
                        nSent++;
                    }
                }
                catch (System.Exception e)
                {
                    // An exception ends the notification loop; devices not yet announced remain in
                    // m_instruments, and later scans count them as known.
                    fireExceptionDiscoveryEvent(e, true);
                }
            } // outside of lock(m_instruments)
        }

        private void threadProcDeviceDiscovery()
        {
            do
            {
                try
                {
                    doDeviceDiscovery();
                }
                catch (System.Exception eee)
                {
                    // Catching here keeps the thread alive; an unhandled exception on a worker
                    // thread would end the process.
                    JSRDotNET_Logger.logException("JSRHidLIb.doDeviceDiscovery Exception of type: " + eee.GetType().ToString());
                    fireExceptionDiscoveryEvent(eee, true);
                }
                // The sleep follows every scan, including one that throws.
                try
                {
                    // The period is read on each pass; an Interrupt from killDiscoveryThread lands
                    // here and is absorbed.
                    Thread.Sleep(m_iDiscoveryTimerPeriodMsec);
                }
                catch (ThreadInterruptedException)
                {
                }
            }
            while (!m_bKillUsbDiscoverThread);
        }

        public override IInstrumentIdentity[] InstrumentIdentities
        {
            get 
            {
                // The array is sized inside the lock, so it matches the list being copied.
                IInstrumentIdentity[] ai;

                lock (m_instruments)
                {
                    ai = new IInstrumentIdentity[m_instruments.Count];
                    for (int ii = 0; ii < m_instruments.Count; ii++)
                    {
                        ai[ii] = m_instruments[ii].InstrumentId;
                    }
                }
                // The result is a copy, so later list changes do not appear in it; an empty list
                // gives a zero-length array.
                return ai; 
            }
        }


        public override IPulserReceiver GetPulserReceiver(IPulserReceiverIdentity id)
        {
            IPulserReceiver pr = null;

            // This loop locks m_instruments, like the other lookups.
            lock (m_instruments)
            {
            foreach (UsbHidDevice dev in m_instruments)
            {
                // Devices are matched with the == operator on their identities, and
                // pulser-receivers with Equals.
                if(dev.InstrumentId == id.InstrumentId)
                {
                    // find the right pulser receiver by comparing received identity.
                    foreach (IPulserReceiver prLoop in dev.ListOfPulserReceivers)
                    {
                        IPulserReceiverIdentity testid = prLoop.Id;
                        if (testid.Equals(id))
                        {
                            pr = prLoop;
                            // This break leaves only the inner loop, so the outer loop still
                            // visits the remaining devices. The method returns null when nothing
                            // matches.
                            break;
                        }
                    }
                }
            }
            }

            return pr;
        }

        public UsbHidDevice GetUsbHidDevice(string serialnum)
        {
            UsbHidDevice retDevice = null;
            lock (m_instruments)
                {
                    foreach (UsbHidDevice dev in m_instruments)
                    {
                        // There is no break, so with duplicate serials the last match wins.
                        if (dev.InstrumentId.SerialNum == serialnum)
                        {
                            retDevice = dev;
                        }
                    }
                }

            return retDevice;
        }

        public override IPulserReceiver[] GetPulserReceivers(IInstrumentIdentity instId)
        {
            IPulserReceiver[] ret = null;

            lock (m_instruments)
            {
                    foreach (UsbHidDevice dev in m_instruments)
                    {
                        if (dev.InstrumentId == instId)
                        {
                            // Returns a copy of the first matching device's list; unlike the
                            // string overload, this one returns null when nothing matches.
                            ret = dev.ListOfPulserReceivers.ToArray();
                            break;
                        }
                    }
            }
            return ret;
        }


        public override IPulserReceiver[] GetPulserReceivers(string modelName, string serialNum)
        {
            // The probe identity carries only model and serial number; blank strings fill its
            // other two fields.
            IInstrumentIdentity instId = new InstrumentIdentity(modelName, serialNum, "", "");

            IPulserReceiver[] ret = null;

            lock (m_instruments)
            {
                    foreach (UsbHidDevice dev in m_instruments)
                    {
                        if (dev.InstrumentId == instId)
                        {
                            ret = dev.ListOfPulserReceivers.ToArray();
                            break;
                        }
                    }
            }
            if (ret == null)
            {
                // Callers of this overload get an empty array instead of null.
                ret = new IPulserReceiver[]{};
            }

            return ret;
        }

        protected void parseOpenOptions(InstrumentOpenCriteria ioc)
        {
            if (ioc != null)
            {
                // For each key, a missing or blank value leaves the current flag unchanged.
                // Matching ignores case through ToUpper, so "enable" gives true, while "Disable"
                // or "no" gives false. A null ioc changes nothing.
                string val = ioc.GetOpenOption("ALLOW_HWID_MISMATCH");
                if (!string.IsNullOrWhiteSpace(val))
                {
                    m_bAllowHardwareIdMismatch = val.ToUpper() == "ENABLE";
                    JSRDotNET_Logger.logstrDefault("PV Open Options: ALLOW_HWID_MISMATCH: {0}", m_bAllowHardwareIdMismatch ? "ENABLE" : "DISABLE");
                }

                val = ioc.GetOpenOption("ALLOW_HARDCODED_JSON");
                if (!string.IsNullOrWhiteSpace(val))
                {
                    m_bAllowHardcodedJson = val.ToUpper() == "ENABLE";
                    JSRDotNET_Logger.logstrDefault("PV Open Options: ALLOW_HARDCODED_JSON: {0}", m_bAllowHardcodedJson ? "ENABLE" : "DISABLE");
                }
                val = ioc.GetOpenOption("ALLOW_CORRUPTED_EEPROM");
                if (!string.IsNullOrWhiteSpace(val))
                {
                    m_bAllowCorruptedEEProm = val.ToUpper() == "ENABLE";
                    JSRDotNET_Logger.logstrDefault("PV Open Options: ALLOW_CORRUPTED_EEPROM: {0}", m_bAllowCorruptedEEProm ? "ENABLE" : "DISABLE");
                }
            }
        }

        /// <summary>
        /// This function is implemented by derived types with "discovery" capability. If it is set to true the device
        /// driver will periodically scan for instruments of the type it supports. As instruments are discovered or lost,
        /// the device driver will fire events to notify client application of changes to the list of attached instruments.
        /// </summary>
        protected override void enableInstrumentDiscovery(bool enable, InstrumentOpenCriteria ioc, bool validated)
        {
            JSRDotNET_Logger.logstrSignificant("JSRHidLibrary: InstrumentDiscoveryEnable old: " + m_DiscoveryEnable.ToString() + ", new: " + enable.ToString());
            // Acts only on a change. Disabling just clears m_bDiscoverCompleteSent here; the
            // discovery thread keeps running and stops adding devices through the
            // InstrumentDiscoveryEnable check.
            if (enable != m_DiscoveryEnable)
            {
                m_bDiscoverCompleteSent = false;

                if (enable)
                {
                    // Go ahead and process any open options.
                    parseOpenOptions(ioc);

                    // If already open, this swaps m_openOptions for a fresh default instance.
                    open();

                    // grab validated flag.
                    m_Validated = validated;

                    fireDiscoveryStartedEvent();
                    // Clears the kill flag that shutdown may have set; otherwise the new timer
                    // thread would return at its first check.
                    StopDiscoveryCompleteThread(false);

                    Thread timerThread = new Thread(new ParameterizedThreadStart(fireDiscoveryCompleteEventIfNeeded))
                    {
                        Name = "JSR.NET_USB_DiscComplete",
                        Priority = ThreadPriority.BelowNormal
                    };
                    // The timeout is passed boxed, and the thread procedure casts it back to int.
                    timerThread.Start(m_iDiscoveryCompleteTimeout);
                }
            }
        }

        // Only sets the flag; it does not wait for the timer thread to exit.
        protected virtual void StopDiscoveryCompleteThread(bool bStop)
        {
            m_bKillDiscoveryCompleteThread = bStop;
        }

        protected void fireDiscoveryCompleteEventIfNeeded(object oTimeDelay)
        {
            JSRDotNET_Logger.logstrSignificant("JSRHidLibrary starting discovery complete timer: ");
            // Counts 500 ms steps by integer division: 3000 gives 6 steps (3 s), 1200 gives 2
            // steps (1 s), and anything under 500 is raised to one step.
            int iSleep = (int)oTimeDelay / 500;
            if (0 >= iSleep)
            {
                iSleep = 1;
            }

            for (int ii = 0; ii < iSleep; ii++)
            {
                Thread.Sleep(500);
                // The kill check comes before the sent check, so a shutdown leaves without logging
                // or firing.
                if (m_bKillDiscoveryCompleteThread)
                {
                    return;
                }
                if (m_bDiscoverCompleteSent)
                {
                    break;
                }
            }

            // A complete event sent during the wait suppresses this one; otherwise the event
            // carries DiscoveryStateFlags.TIMEOUT.
            if (!m_bDiscoverCompleteSent)
            {
                JSRDotNET_Logger.logstrSignificant("JSRHidLibrary disc timer expired- Firing complete event. ");
                fireDiscoveryCompleteEvent(DiscoveryStateFlags.TIMEOUT);
            }
            else
            {
                JSRDotNET_Logger.logstrSignificant("JSRHidLibrary disc timer expired- event already sent. ");
            }
        }

        /// <summary>
        /// Shut down per the IUnknown definition.
        /// 
        /// <para>So here we are! This instance of the device driver is about to get cleaned out and 
        /// essentially told that it will no longer be used. our job is to go through and clean up.</para>
        /// </summary>
        protected override void doShutdown()
        {
            // Stopping the timer and marking the complete event as sent come first, so a timer
            // thread mid-wait fires nothing, whichever check it reaches.
            StopDiscoveryCompleteThread(true);
            m_bDiscoverCompleteSent = true;

            InstrumentDiscoveryEnable = false;

            // likewise with instrument list.
            lock (m_instruments)
                {
                    // Each device is closed under the lock and the list is then cleared, so no
                    // lookup can return a closed device.
                    foreach (UsbHidDevice usbDevice in m_instruments)
                    {
                        // close it out.
                        usbDevice.close();
                    }

                    // now clear out the lists
                    m_instruments.Clear();
                }

            // Runs after the tracked devices are closed.
            UsbHidDevice.CloseAllInstances();
            // Stops the discovery thread last; this can block for up to two timer periods.
            close();
        }

        protected void doNotifyAttachDetachException(System.Exception ee)
        {
            String msg = string.Format("{0} Exception occurred in JSRHidLibrary handle Attach/Detach",
                                       ee.GetType().Name);
            JSRDotNET_Logger.logstrSignificant(msg);

            // The original exception becomes the inner exception and its type name starts the
            // message, for example "IOException Exception occurred in JSRHidLibrary handle
            // Attach/Detach".
            fireExceptionDiscoveryEvent(new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_BAD_IO, msg, ee), true);
        }
    }

    /* my hid exception that catches the win32 error as well	*/
    public class HIDDeviceException : System.Exception
    {
        /// <summary>
        /// Read in the constructor, so the exception must be built right after the failing native
        /// call, before another call changes the thread's last error.
        /// </summary>
        public int LastWin32Error { get; private set; }

        public string Win32ErrorMessage { get; private set; }

        /// <summary>
        /// The message appends the code, so an error of 2 gives "callerMsg Win32Error: 2".
        /// </summary>
        public HIDDeviceException(string callerMsg)
            : base(callerMsg + " Win32Error: " +
                   (System.Runtime.InteropServices.Marshal.GetLastWin32Error()).ToString())
        {
            this.LastWin32Error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            // Win32Exception(int) looks up the system's text for that code.
            this.Win32ErrorMessage = new System.ComponentModel.Win32Exception(this.LastWin32Error).Message;
        }
    }
}

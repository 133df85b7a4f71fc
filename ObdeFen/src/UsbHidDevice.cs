/*
 * Drives one USB HID instrument that holds one or two pulser/receivers, exchanging fixed-size
 * reports of USBPACKET.NBYTES bytes. The constructor opens the HIDDevice and probes the last byte
 * of a reply to learn whether a second pulser/receiver exists. It then builds the pulser objects
 * and starts a background polling thread. Each device command goes through a do_*_transaction
 * method that wraps a USBPACKET in a HidTransaction and, under lock(this), passes it to
 * doPacketTransaction. That method stamps a sequence number, writes, and reads until the reply
 * with that sequence arrives, retrying writes and reads; the poller uses the same path every 200
 * msec to refresh receiver state, and close() stops both threads, raises the cancel flag and
 * disposes the device.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ValroLio;
using SimpleHID;

namespace ObdeFen
{
    public class UsbHidDevice
    {
        /// <summary>
        /// Together with NLOOPS_BEFORE_BRD_TYPE_DETECT this sets a floor on the probe: the 21
        /// passes whose readings are discarded sleep at least 210 msec in total before any reply is
        /// trusted.
        /// </summary>
        private const int NMSEC_FIND_BRD_TYPE_LOOP_DELAY = 10;      // delay before repeating inner loop.

        // # of times to loop inside inner loop before we try reading...
        // ...in case a prior packet is still in the Rcvr board SPI buffer.
        private const int NLOOPS_BEFORE_BRD_TYPE_DETECT = 20;

        // We give up if we spend more than this amount of time finding board type.
        private const int NMSEC_FIND_BOARD_TYPE_TIMEOUT = 2000;

        /// <summary>
        /// Pause at the end of each ThreadProcPolling pass; a dual device gets two state requests
        /// per pass, so roughly two every 200 msec plus the time the transactions take.
        /// </summary>
        internal const int NMSEC_POLLING_INTERVAL = 200;

        /// <summary>
        /// Wait in readHidPacket for one asynchronous input report; a read that does not finish in
        /// this time returns null with result TIMEOUT.
        /// </summary>
        public const int USB_READ_TIMEOUT = 200;        // msec
        /// <summary>
        /// Number of write attempts doPacketTransaction makes for one transaction; each attempt
        /// goes out with a fresh sequence number.
        /// </summary>
        public const int NUM_USB_RETRIES = 5;
        /// <summary>
        /// Read limit per write attempt: on read 101 the device is re-initialised and the attempt
        /// ends, so timeouts alone can hold one attempt for about 101 × 200 = 20.2 seconds.
        /// </summary>
        public const int NUM_USB_READS = 100;

        /// <summary>
        /// The primary sits at index 0 and, for dual devices, the secondary at index 1; the polling
        /// thread and the power-limit checks index the list by that order.
        /// </summary>
        private List<DPR650_JSRHidPulserReceiver> m_listPulserReceivers;
        /// <summary>
        /// Same object as m_listPulserReceivers[0].
        /// </summary>
        private DPR650_JSRHidPulserReceiver m_primaryPulserReceiver;
        /// <summary>
        /// Built from the product and serial strings with the last two fields empty, unlike the
        /// identity the pulsers get, which carries the plugin name.
        /// </summary>
        private InstrumentIdentity m_instrumentId;
        private string m_strLastError;
        /// <summary>
        /// DETACHED after construction and after close(), READY after a successful open(), ERROR
        /// when open() fails.
        /// </summary>
        private PulserReceiverState m_state;
        private HIDInfoSet m_hidInfo;
        /// <summary>
        /// Replaced by open() and set to null by close(); each transaction captures the current
        /// value through HidDevice when its HidTransaction is built.
        /// </summary>
        private HIDDevice m_hidDevice;
        private bool m_bIsSingle;   // WARNING: this variable is also used for deferred creation of 2nd
        // Pulser. Downstream code will try to create Primary if only this is true.

        internal static void CloseAllInstances()
        {
            // Walks the static registry that the internal constructor fills; each close() failure
            // is swallowed so one faulty device does not keep the rest from closing.
            foreach (UsbHidDevice device in g_listInstances)
            {
                try
                {
                    device.close();
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// Read by threadProcUsbNotify once per 500 msec pass and set by killUsbNotifyThread.
        /// </summary>
        private bool m_bKillUsbNotifyThread = false;
        /// <summary>
        /// Started only by open(), so for an instance that was never opened it stays null and
        /// killUsbNotifyThread does nothing.
        /// </summary>
        private Thread m_threadUsbNotify;

        /// <summary>
        /// Tested once per polling pass, so the thread may need a whole pass, transactions plus the
        /// 200 msec sleep, before it sees the request to stop.
        /// </summary>
        private bool m_bKillPollingThread = false;
        private Thread m_threadPolling;

        /// <summary>
        /// Serialises doPacketTransaction, so write/read exchanges and updates of the shared
        /// sequence counter from different threads do not interleave.
        /// </summary>
        private object m_transactionLock = new object();
        /// <summary>
        /// Raised by close() and cleared at the start of the EEPROM and GetSetInt transactions.
        /// While it is set, doPacketTransaction neither writes nor reads, so the other transactions
        /// run five empty attempts and return NONE.
        /// </summary>
        private bool m_bCancel;
        /// <summary>
        /// A byte that wraps; the increment skips 0 and 1, so sent values run 100..255 and then
        /// 2..255 again. The first transaction goes out with 100.
        /// </summary>
        private byte m_iSequence = 100;    // Seq cntr. Starting arbitrarily at 100 to catch Mistakes.

        private int m_iTransactionTimeoutMsec = ZALRAVEXDotNET_Dpr650.DEFAULT_TRANSACTION_TIMEOUT_MSEC;
        /// <summary>
        /// Shared by all instances; the internal constructor appends to it and CloseAllInstances
        /// walks it.
        /// </summary>
        private static List<UsbHidDevice> g_listInstances = new List<UsbHidDevice>();

        /// <summary>
        /// Private and empty: an instance made here has no device and no pulser list, and it is not
        /// added to the registry.
        /// </summary>
        private UsbHidDevice()
        {

        }

        /// <summary>
        /// Reads one input report directly, outside the transaction lock and without sequence
        /// checks; the board-type probe uses it. Passing null makes it allocate the buffer, which
        /// is why the filled array is returned.
        /// </summary>
        internal byte[] ReadRawInputReport(byte[] barray)
        {
            int index = 0;
            int count = USBPACKET.NBYTES;
            if (barray == null) barray = new byte[USBPACKET.NBYTES];
            // Reports are fixed at NBYTES bytes. Any other size is rejected rather than
            // padded.
            if (barray.Length != USBPACKET.NBYTES)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PLUGIN_ERROR, "UsbHidDevice.ReadRawInput( BUFFER SIZE NOT 64)");
            }

            // Byte 0 is the report ID slot under the HID convention; input reads here use 1, while
            // output reports are built with 2.
            barray[0] = 1;

            // Fills the whole buffer from offset 0, NBYTES bytes, report ID byte included.
            m_hidDevice.ReadRawInputReport(barray, index, count);

            return barray;
        }
        /// <summary>
        /// Writes one report directly, with no sequence stamping or retry; in this class only the
        /// board-type probe uses it.
        /// </summary>
        internal void WriteRawOutputReport(byte[] data)
        {
            // Output reports must be exactly NBYTES bytes long. A null array throws here
            // when its Length is read.
            if (data.Length != USBPACKET.NBYTES)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PLUGIN_ERROR, "UsbHidDevice.WriteOutputReport( ILLEGAL BUFFER SIZE )");
            }
            m_hidDevice.WriteRawOutputReport(data);
        }
        /// <summary>
        /// Repeats the same probe write and read and keeps the low two bits of the reply's last
        /// byte. Status 3 leaves m_bIsSingle true, status 1 makes it false, and any other value
        /// keeps the loop going until the 2000 msec timeout throws COMM_TIMEOUT. Readings from the
        /// first 21 passes are never accepted, which gives earlier replies time to drain.
        /// </summary>
        void determineRcvrBoardType(ZALRAVEXDotNET_Dpr650 lib, HIDInfoSet hidInfo)
        {
            // Temp vars local to this function.
            uint nDualStatus = 0;
            byte[] outBytes = new byte[USBPACKET.NBYTES];
            byte[] inBytes = new byte[USBPACKET.NBYTES];
            // Environment.TickCount is an int of milliseconds; subtracting in int arithmetic keeps
            // the elapsed time right even if the counter wraps during the probe.
            int iStartTime = Environment.TickCount;
            bool bFoundBoardType = false;

            int nLoopsInScope = 0;

            // Report ID 2, as used for output reports; every other byte of the probe stays zero.
            outBytes[0] = 2;
            outBytes[1] = 0;
            // doPacketTransaction never sends 0 as a sequence, because its counter skips 0 and 1.
            outBytes[2] = 0; // special value so we ignore Sequence number.

            JSRDotNET_Logger.logstrSignificant("UsbHidDevice.determineRcvrBoardType() called.");

            do
            {
                // Checked only at the top of a pass, so the probe can run past 2000 msec by one
                // write, one read and a 10 msec sleep before it throws.
                int iElapsedTime = Environment.TickCount - iStartTime;
                if (iElapsedTime > NMSEC_FIND_BOARD_TYPE_TIMEOUT)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMM_TIMEOUT, "Device timed out or has illegal Rcvr Brd Id");
                }

                // The write and the read below are direct report calls, so the probe does not take
                // m_transactionLock and does not touch the sequence counter.
                WriteRawOutputReport(outBytes);
                ReadRawInputReport(inBytes);
                // Only bits 0 and 1 of byte 63 count; for example 0x07 gives 3 and 0x05 gives 1.
                nDualStatus = (uint)(inBytes[63] & 3u);
                Thread.Sleep(NMSEC_FIND_BRD_TYPE_LOOP_DELAY);

                // The post-increment compares the old count, so counts 0 through 20 fail the test
                // and the status is first examined on the 22nd pass.
                if (nLoopsInScope++ > NLOOPS_BEFORE_BRD_TYPE_DETECT)
                {
                    // Status 0 or 2 is never accepted; the loop keeps probing until 3 or 1 appears
                    // or the timeout fires.
                    if (nDualStatus == 3u ||
                        nDualStatus == 1u)
                    {
                        JSRDotNET_Logger.logstrSignificant(String.Format("Found Recv Board type: {0} after {1} msec",
                                                                         nDualStatus.ToString(),
                                                                         iElapsedTime));
                        bFoundBoardType = true; //Found it, break out of outer do-while
                    }
                }

            } while (!bFoundBoardType);
            // After the loop nDualStatus can only be 3 or 1, so this sets true for 3 and false for
            // 1.
            m_bIsSingle = nDualStatus == 3u;
        }

        /// <summary>
        /// Registers the instance before any step that can throw, so even when Init or the probe
        /// fails, the object stays in the list that CloseAllInstances walks.
        /// </summary>
        internal UsbHidDevice(ZALRAVEXDotNET_Dpr650 lib, HIDInfoSet hidInfo )
        {
            g_listInstances.Add(this);
            JSRDotNET_Logger.logstrSignificant("UsbHidDevice.open() called. hidInfo: " + hidInfo.SerialNumberString);

            // A new instance starts DETACHED; only open() moves it to READY.
            m_strLastError = "";
            m_state = PulserReceiverState.DETACHED;
            m_hidInfo = hidInfo;

            m_instrumentId = new InstrumentIdentity(hidInfo.ProductString, hidInfo.SerialNumberString,
                                                        "", "");

            m_hidDevice = null;
            m_listPulserReceivers = new List<DPR650_JSRHidPulserReceiver>();
            m_bKillUsbNotifyThread = false;

            // A default that determineRcvrBoardType overwrites; that method either sets it or
            // throws, so the pulser creation below never sees an unprobed value.
            m_bIsSingle = true;
            m_hidDevice = new HIDDevice();
            // The probe below talks to this device through the direct report calls, so Init must
            // come first.
            m_hidDevice.Init(hidInfo.DevicePath);

            // Determine how many pulser/receivers are present in this device.
            determineRcvrBoardType(lib, hidInfo);

            // Unlike m_instrumentId, this identity carries lib.PluginName; both pulser identities
            // are built from it.
            IInstrumentIdentity instId =
             new InstrumentIdentity(hidInfo.ProductString, hidInfo.SerialNumberString, "", lib.PluginName);

            IPulserReceiverIdentity idPri = new DPR650_PulserReceiverIdentity(instId, PulserIndex.E_PRIMARY);

            DPR650_JSRHidPulserReceiver pulserPri = new DPR650_JSRHidPulserReceiver(lib, this, idPri);
            m_primaryPulserReceiver = pulserPri;
            // The primary is always created and always goes in at index 0.
            m_listPulserReceivers.Add(pulserPri);

            // The secondary exists only when the probe read status 1, and it goes in at index 1
            // after the primary.
            if (!m_bIsSingle)
            {
                JSRDotNET_Logger.logstrSignificant("UsbHidDevice constructor is creating a Secondary Pulser");

                idPri = new DPR650_PulserReceiverIdentity(instId, PulserIndex.E_SECONDARY);
                DPR650_JSRHidPulserReceiver pulserSec = new DPR650_JSRHidPulserReceiver(lib, this, idPri);
                m_listPulserReceivers.Add(pulserSec);
            }
            m_bKillPollingThread = false;
            // Started last, once the pulser list is complete, because the thread reads the list's
            // count and indexes entry 0.
            m_threadPolling = new System.Threading.Thread(ThreadProcPolling);
            m_threadPolling.Priority = System.Threading.ThreadPriority.BelowNormal;
            // The name carries the first pulser's serial number, so each device's poller can be
            // told apart among threads.
            m_threadPolling.Name = String.Format("DPR650_Polling_SerNum: {0}", m_listPulserReceivers[0].ProductSerialNumber);
            m_threadPolling.Start();
        }
        /// <summary>
        /// Sets the stop flag, waits up to 1 second for the loop to exit, then interrupts the
        /// thread and, if it still reports Running, aborts it. All exceptions are swallowed and the
        /// reference is cleared. The join and the escalation run only when the state reads exactly
        /// Running at that moment; otherwise only the flag stops the thread.
        /// </summary>
        void killPollingThread()
        {
            if (m_threadPolling != null)
            {
                m_bKillPollingThread = true;
                try
                {
                    if (ThreadState.Running == m_threadPolling.ThreadState)
                    {
                        bool bJoined = m_threadPolling.Join(1000);

                        if (!bJoined)
                        {
                            // Interrupt takes effect when the thread next blocks in Sleep, Join or
                            // a wait.
                            m_threadPolling.Interrupt();
                        }

                        if (ThreadState.Running == m_threadPolling.ThreadState)
                        {
                            m_threadPolling.Abort();
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Cleared even when stopping failed, so a second call does nothing.
                m_threadPolling = null;
            }
        }
        /// <summary>
        /// Stops both threads; releasing the HID device is left to close().
        /// </summary>
        ~UsbHidDevice()
        {
            killPollingThread();
            killUsbNotifyThread();
        }

        /// <summary>
        /// Runs until the stop flag is set, two transaction failures occur in a row, or a
        /// notification call throws. Each pass saves every receiver state, refreshes it from the
        /// device, then raises change notifications and power-limit events.
        /// </summary>
        void ThreadProcPolling()
        {
            int i;
            int nloopErrorCount = 0;
            POWER_LIMIT powerLimitOld0 = POWER_LIMIT.UNKNOWN;
            POWER_LIMIT powerLimitOld1 = POWER_LIMIT.UNKNOWN;
            String strMsg;
            // We slow down here to put off the time when Grabber Plugin comes in and
            // starts writing data.
            System.Threading.Thread.Sleep(1500);

            while (!m_bKillPollingThread)
            {
                // The copy is taken under lock(this), the monitor the do_*_transaction methods
                // hold while they fill m_rcvrState, so the snapshot is not taken halfway through
                // an update.
                lock (this)
                {
                    for (i = 0; i < m_listPulserReceivers.Count; i++)
                    {
                        m_listPulserReceivers[i].m_oldRcvrState.CopyFrom(
                            m_listPulserReceivers[i].m_rcvrState);
                    }
                }
                try
                {
                    // Power limits are captured before the transactions, so the checks further
                    // down compare old and new values. With two pulsers, the secondary is read
                    // first and the primary second.
                    if (m_listPulserReceivers.Count > 1)
                    {
                        powerLimitOld0 = m_listPulserReceivers[0].PulserPowerLimitStatus;
                        powerLimitOld1 = m_listPulserReceivers[1].PulserPowerLimitStatus;
                        // The returned result is not examined: TIMEOUT or ERROR_READ leaves
                        // m_rcvrState unchanged and counts as a good pass. Only an exception
                        // counts as a failure.
                        do_RECVSTATE_transaction(false, m_listPulserReceivers[1].m_rcvrState);
                        do_RECVSTATE_transaction(true, m_listPulserReceivers[0].m_rcvrState);
                    }
                    else
                    {
                        powerLimitOld0 = m_listPulserReceivers[0].PulserPowerLimitStatus;
                        do_RECVSTATE_transaction(true, m_listPulserReceivers[0].m_rcvrState);
                    }
                }
                catch (Exception exc)
                {
                    strMsg = string.Format("ThreadProcPolling Exception calling do_RECVSTATE_transaction");
                    // Switches thread IDs and timestamps on for the logger as a whole, and they
                    // stay on after this call.
                    JSRDotNET_Logger.IncludeThreadIds = true;
                    JSRDotNET_Logger.IncludeTimestamps = true;
                    JSRDotNET_Logger.logException(exc, strMsg);

                    // A second exception in a row ends polling. After the first the loop goes
                    // straight round again without sleeping.
                    if (0 < nloopErrorCount++) break;
                    continue; // give it one more try.
                }
                // Reached only after a pass with no exception, so failures separated by a good
                // pass never stop polling; fail, succeed, fail keeps the thread alive.
                nloopErrorCount = 0;

                try
                {
                    // Each pulser compares its current state with the copy saved above; an
                    // exception from any of them ends polling for good.
                    for (i = 0; i < m_listPulserReceivers.Count; i++)
                    {
                        m_listPulserReceivers[i].sendNotificationsFromRcvrStateChange();
                    }
                }
                catch (Exception exc)
                {
                    strMsg = string.Format("ThreadProcPolling Exception calling sendNotificationsFromRcvrStateChange()");
                    JSRDotNET_Logger.IncludeThreadIds = true;
                    JSRDotNET_Logger.IncludeTimestamps = true;
                    JSRDotNET_Logger.logException(exc, strMsg);
                    break;
                }

                // The event fires only when the value differs from the one captured before this
                // pass's transactions.
                if (powerLimitOld0 != m_listPulserReceivers[0].PulserPowerLimitStatus)
                {
                    m_listPulserReceivers[0].sendStatusChange("PulserPowerLimitStatus",
                        m_listPulserReceivers[0].PulserPowerLimitStatus,
                        PulserPropertyDataType.INTEGER
                        );
                }
                // The count test keeps index 1 from being used on single devices.
                if (m_listPulserReceivers.Count > 1
                 && (powerLimitOld1 != m_listPulserReceivers[1].PulserPowerLimitStatus))
                {
                    m_listPulserReceivers[1].sendStatusChange("PulserPowerLimitStatus",
                        m_listPulserReceivers[1].PulserPowerLimitStatus,
                        PulserPropertyDataType.INTEGER
                        );
                }
                // Skipped on the first-failure path above because of its continue, so that retry
                // follows at once.
                Thread.Sleep(NMSEC_POLLING_INTERVAL);
            }
        }

        internal DPR650_JSRHidPulserReceiver PrimaryPulserReceiver
        {
            get { return m_primaryPulserReceiver; }
        }

        /// <summary>
        /// Returns the live list itself, so callers see, and share, the same object the poller
        /// walks.
        /// </summary>
        internal List<DPR650_JSRHidPulserReceiver> ListOfPulserReceivers
        {
            get { return m_listPulserReceivers; }
        }

        internal InstrumentIdentity InstrumentId
        {
            get { return m_instrumentId; }
        }

        /// <summary>
        /// Read each time a transaction is built; null after close().
        /// </summary>
        internal HIDDevice HidDevice
        {
            get { return m_hidDevice; }
        }

        internal HIDInfoSet HidInfoSet
        {
            get { return m_hidInfo; }
        }


        /// <summary>
        /// This method disposes the HIDDevice made in the constructor, builds a new one on the
        /// stored path and starts the notify thread. A failure to open is turned into
        /// COULDNT_OPEN_INSTRUMENT with state ERROR.
        /// </summary>
        void
        open()
        {
            try
            {
                // open the device and creat filestream
                if (m_hidDevice != null)
                {
                    m_hidDevice.Dispose();
                }
                m_hidDevice = new HIDDevice();
                // Init uses the path saved by the constructor; an exception from Dispose or Init
                // ends in the catch below.
                m_hidDevice.Init(m_hidInfo.DevicePath);

                m_state = PulserReceiverState.READY;
            }
            catch (Exception)
            {
                m_strLastError = "Could not open device: " + m_hidInfo.ProductString +
                                 " serial num: " + m_hidInfo.SerialNumberString;

                m_state = PulserReceiverState.ERROR;

                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COULDNT_OPEN_INSTRUMENT, m_strLastError);
            }

            // Reached only when opening succeeded, so a failed open starts no notify thread.
            m_bKillUsbNotifyThread = false;
            m_threadUsbNotify = new System.Threading.Thread(threadProcUsbNotify);
            m_threadUsbNotify.Priority = System.Threading.ThreadPriority.BelowNormal;
            m_threadUsbNotify.Start();
        }

        //---------------------------------------------------------------------
        internal void
        close()
        {
            // Both threads are stopped first, then m_bCancel is raised so a transaction still
            // inside doPacketTransaction stops reading, and only then is the device disposed. Any
            // exception along the way is swallowed, and the state still becomes DETACHED.
            try
            {
                killPollingThread();
                killUsbNotifyThread();
                // The read loop tests this flag before each read, so a running transaction leaves
                // its loop after its current read.
                m_bCancel = true;
                if (m_hidDevice != null)
                {
                    m_hidDevice.Dispose();
                    m_hidDevice = null;
                }
            }
            catch (Exception)
            {
            }

            m_state = PulserReceiverState.DETACHED;
        }

        /// <summary>
        /// Loops every 500 msec until killUsbNotifyThread sets the flag; each pass only reads the
        /// pulser count.
        /// </summary>
        void
        threadProcUsbNotify()
        {
            do
            {
                int npulsers = m_listPulserReceivers.Count;
                System.Threading.Thread.Sleep(500);

            } while (!m_bKillUsbNotifyThread);   // Danger: do stuff until destructor signals exit.
        }

        private void killUsbNotifyThread()
        {
            // Same stop sequence as killPollingThread: flag, join up to 1 second, interrupt,
            // abort, then clear the reference.
            if (m_threadUsbNotify != null)
            {
                m_bKillUsbNotifyThread = true;
                try
                {
                    if (ThreadState.Running == m_threadUsbNotify.ThreadState)
                    {
                        bool bJoined = m_threadUsbNotify.Join(1000);

                        if (!bJoined)
                        {
                            m_threadUsbNotify.Interrupt();
                        }

                        if (ThreadState.Running == m_threadUsbNotify.ThreadState)
                        {
                            m_threadUsbNotify.Abort();
                        }
                    }
                }
                catch (Exception) { }

                m_threadUsbNotify = null;
            }
        }

        /// <summary>
        /// Starts one asynchronous input read and waits up to USB_READ_TIMEOUT for its event. It
        /// returns the bytes, or null with TIMEOUT; a short read sets ERROR_READ but still returns
        /// its bytes. When BeginRawInputReport returns null or the read failed, it sets m_eventDone
        /// before throwing, which releases any thread waiting on the transaction;
        /// doPacketTransaction does not catch these exceptions.
        /// </summary>
        byte[]
        readHidPacket(ZALRAVEXDotNET_Dpr650.HidTransaction hidTransactionInfo)
        {
            byte[] bytesReply = null;
            bool bReadFinished = false;
            string strMsg;
            // Saved so the logger flags can be restored after the short-read and timeout messages;
            // the null and exception paths leave both flags on.
            bool bOldThreadIds = JSRDotNET_Logger.IncludeThreadIds;
            bool bOldTimestamps = JSRDotNET_Logger.IncludeTimestamps;
            // Filled in by the read completion: its event, byte count, bytes and exception are all
            // read below.
            HIDDevice.MyAsyncInfo asyncInfo = new HIDDevice.MyAsyncInfo(null, null);

            HIDDevice device = hidTransactionInfo.m_hidDevice;
            IAsyncResult asyncRead = device.BeginRawInputReport(asyncInfo, 0, USBPACKET.NBYTES);

            if (asyncRead == null)
            {
                hidTransactionInfo.m_result = ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.ERROR_NULL;
                const bool logIds = true;
                JSRDotNET_Logger.IncludeThreadIds = logIds;
                JSRDotNET_Logger.IncludeTimestamps = logIds;
                strMsg = "readHidPacket got NULL back from BeginRawInputReport!";
                JSRDotNET_Logger.logException(strMsg);
                hidTransactionInfo.m_eventDone.Set();
                throw new System.ArgumentNullException(strMsg);
            }
            // WaitOne returns false once 200 msec pass without the completion event.
            bReadFinished = asyncInfo.m_eventReadFinished.WaitOne(USB_READ_TIMEOUT);

            if (bReadFinished)
            {
                if (asyncInfo.m_exception != null)
                {
                    strMsg = "UsbHidDevice.readHidPacket got exception trying to read USB device.";
                    const bool logIds = true;
                    JSRDotNET_Logger.IncludeThreadIds = logIds;
                    JSRDotNET_Logger.IncludeTimestamps = logIds;
                    JSRDotNET_Logger.logException(strMsg, asyncInfo.m_exception);
                    hidTransactionInfo.m_eventDone.Set();
                    throw new ExceptionZALRAVEXDotNET(
                        ERROR_CODE.PLUGIN_USB_HID_GENERAL,
                        "UsbHidDevice.readHidPacket got exception trying to read USB device.",
                        asyncInfo.m_exception
                        );
                }


                // A completion of any other size, say 63 bytes, is logged and marked ERROR_READ.
                // The bytes are still returned, and doPacketTransaction parses any non-null reply,
                // which may then replace this result.
                if (asyncInfo.m_nBytes != USBPACKET.NBYTES)
                {
                    bOldThreadIds = JSRDotNET_Logger.IncludeThreadIds;
                    bOldTimestamps = JSRDotNET_Logger.IncludeTimestamps;
                    const bool logIds = true;
                    JSRDotNET_Logger.IncludeThreadIds = logIds;
                    JSRDotNET_Logger.IncludeTimestamps = logIds;
                    strMsg = "UsbHidDevice.readHidPacket did not read 64 bytes. Instead: ("
                             + asyncInfo.m_nBytes + ")";
                    JSRDotNET_Logger.logException(strMsg);
                    JSRDotNET_Logger.IncludeThreadIds = bOldThreadIds;
                    JSRDotNET_Logger.IncludeTimestamps = bOldTimestamps;

                    hidTransactionInfo.m_result = ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.ERROR_READ;
                }
                bytesReply = asyncInfo.m_bytes;

            }
            else
            {
                bOldThreadIds = JSRDotNET_Logger.IncludeThreadIds;
                bOldTimestamps = JSRDotNET_Logger.IncludeTimestamps;
                const bool logIds = true;
                JSRDotNET_Logger.IncludeThreadIds = logIds;
                JSRDotNET_Logger.IncludeTimestamps = logIds;
                JSRDotNET_Logger.logException("UsbHidDevice.readHidPacket timed out waiting for USB device to respond. ("
                    + USB_READ_TIMEOUT + " msec)");
                JSRDotNET_Logger.IncludeThreadIds = bOldThreadIds;
                JSRDotNET_Logger.IncludeTimestamps = bOldTimestamps;
                hidTransactionInfo.m_result = ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.TIMEOUT;
            }
            return bytesReply;
        }
        /// <summary>
        /// Runs one request/reply exchange under m_transactionLock. Each of up to NUM_USB_RETRIES
        /// write attempts stamps a new sequence into the outgoing packet, writes it, then reads
        /// reports until one carrying that sequence arrives; replies with other sequences are
        /// skipped as stale. A valid match whose Attr bit with value 4 is clear gives SUCCESS; with
        /// that bit set the result is ERROR_READ and the write is retried. m_eventDone is set once
        /// the loop ends normally.
        /// </summary>
        void
        doPacketTransaction(ZALRAVEXDotNET_Dpr650.HidTransaction hidTransactionInfo)
        {
            lock (m_transactionLock)
            {
                bool bSuccess = false;
                string strMsg;
                int iNumWriteRetries;
                int iNumRdRetries;
                bool bOldThreadIds = JSRDotNET_Logger.IncludeThreadIds;
                bool bOldTimestamps = JSRDotNET_Logger.IncludeTimestamps;
                for (iNumWriteRetries = 0; iNumWriteRetries < NUM_USB_RETRIES; iNumWriteRetries++)
                {
                    byte[] bytesRead = null;
                    iNumRdRetries = 0;
                    // Reset on each attempt so a result left by an earlier attempt does not carry
                    // into this one.
                    hidTransactionInfo.m_result = ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.NONE;

                    HIDDevice device = hidTransactionInfo.m_hidDevice;
                    // Also very important: the incoming packet Sequence must == our Seq_ as
                    // set below or we loop (Rcvr have problem & give us old packet)
                    byte iOldIdx = (byte)(m_iSequence - 1);
                    // iOldIdx starts one below the sent value so the read loop is entered at least
                    // once; sending 100 starts it at 99.
                    byte iSentSequence = m_iSequence;

                    // For example, after 255 is sent the counter wraps to 0 and is moved to 2, so
                    // the next send uses 2.
                    m_iSequence++;
                    if (m_iSequence == 0 ||
                        m_iSequence == 1) // Values we don't allow so we can catch rogue packets.
                        m_iSequence = (byte)2; // Pick #2 arbitrarily to avoid anything we CAN'T use.

                    // With no device and no cancel, nothing is written, but the read loop below
                    // still runs and ends at once with ERROR_NULL.
                    if (!m_bCancel && device != null)
                    {
                        if (iNumWriteRetries > 0)
                        {
                            strMsg = String.Format("doPacketTransaction() doing a write-retry for pkt (seq: {0}). retry idx: {1}",
                                                   hidTransactionInfo.m_outgoingPacket.Sequence, iNumWriteRetries);
                            JSRDotNET_Logger.IncludeTimestamps = true;
                            JSRDotNET_Logger.logException(strMsg);
                            JSRDotNET_Logger.IncludeTimestamps = bOldTimestamps;
                        }
                        // The packet object is changed in place, so a write retry resends the same
                        // packet with the newer sequence. The retry log line above reads Sequence
                        // before this assignment, so it shows the previous attempt's number.
                        hidTransactionInfo.m_outgoingPacket.ReportID = 2;
                        hidTransactionInfo.m_outgoingPacket.Sequence = iSentSequence;
                        byte[] bytesOut = hidTransactionInfo.m_outgoingPacket.makeBytes();
                        try
                        {
                            device.WriteRawOutputReport(bytesOut);
                        }
                        catch (Exception)
                        {
                            hidTransactionInfo.m_result = ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.ERROR_WRITE;
                            // A failed write ends every attempt at once with ERROR_WRITE; it is
                            // not retried.
                            break; // give up
                        }
                    } // END if (!m_bCancel && device != null)


                    // We sent the AcmdPacket. Now read back into bytesRead.
                    while (!m_bCancel && iOldIdx != iSentSequence)
                    {
                        device = hidTransactionInfo.m_hidDevice;

                        if (device == null)
                        {
                            hidTransactionInfo.m_result = ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.ERROR_NULL;
                            // bSuccess here only stops further write attempts; the result stays
                            // ERROR_NULL.
                            bSuccess = true; // stop write-retries too
                            break; // give up
                        }

                        // Exceptions from readHidPacket are outside the try below, so they leave
                        // this method and release the lock.
                        bytesRead = readHidPacket(hidTransactionInfo);
                        ++iNumRdRetries;
                        if (bytesRead == null)
                        {
                            strMsg = String.Format("doPktTrans() readHidPkt() returned null. iNumRdRetries: {0}, hidTrans.m_result = {1}",
                                iNumRdRetries,
                                hidTransactionInfo.m_result.ToString());
                            const bool logIds = true;
                            JSRDotNET_Logger.IncludeThreadIds = logIds;
                            JSRDotNET_Logger.IncludeTimestamps = logIds;
                            JSRDotNET_Logger.logException(strMsg);
                            JSRDotNET_Logger.IncludeThreadIds = bOldThreadIds;
                            JSRDotNET_Logger.IncludeTimestamps = bOldTimestamps;
                        }
                        // Checked after each read, so the device is re-initialised on the 101st
                        // read of an attempt. That read's bytes are dropped and the next write
                        // attempt begins.
                        if (iNumRdRetries > NUM_USB_READS)
                        {
                            const bool logIds = true;
                            JSRDotNET_Logger.IncludeThreadIds = logIds;
                            JSRDotNET_Logger.IncludeTimestamps = logIds;
                            JSRDotNET_Logger.logException(
                                String.Format("doPktTrans() readHidPkt() failed {1} more than {0} times. This failure: {1} closing and reopening Filestream...",
                                NUM_USB_READS,
                                iNumRdRetries,
                                hidTransactionInfo.m_result.ToString()
                                 ));
                            // Re-initialises m_hidDevice on the path saved at construction.
                            m_hidDevice.Init(m_hidInfo.DevicePath);
                            JSRDotNET_Logger.logException("USB Hid Device Re-opened.");
                            JSRDotNET_Logger.IncludeThreadIds = bOldThreadIds;
                            JSRDotNET_Logger.IncludeTimestamps = bOldTimestamps;
                            break;
                        }

                        if (bytesRead != null)
                        {
                            try
                            {
                                USBPACKET packet = new USBPACKET(bytesRead,
                                    hidTransactionInfo.m_outgoingPacket.IsPrimary,
                                    hidTransactionInfo.m_rcvrState);

                                // The parsed sequence replaces iOldIdx, which decides the loop
                                // test. An invalid packet that carries the sent sequence still
                                // ends the read loop without success, which leads to another write
                                // attempt.
                                iOldIdx = packet.Sequence;

                                if (packet.isValid && iOldIdx == iSentSequence)
                                {
                                    Acmd acmd = packet.getAcmd();

                                    // Stored before the Attr check, so callers can reach the reply
                                    // even when the device flagged an error.
                                    hidTransactionInfo.m_incomingPacket = packet;
                                    // For example, Attr 0x40 passes this test and 0x44 fails it.
                                    if ((acmd.Attr & 4) == 0)
                                    {
                                        hidTransactionInfo.m_result = ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS;
                                        bSuccess = true;
                                        break; // out of inner-most while loop
                                    }
                                    else // Acmd reported error. Warn now in debugout.
                                    {
                                        hidTransactionInfo.m_result = ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.ERROR_READ;
                                        const bool logIds = true;
                                        JSRDotNET_Logger.IncludeThreadIds = logIds;
                                        JSRDotNET_Logger.IncludeTimestamps = logIds;
                                        JSRDotNET_Logger.logException(String.Format(
                                            "Acmd transaction failed. iAddr: 0x{0:x2}, iSrcAddr: 0x{1:x2}, cmd: 0x{2:x2}, Err: 0x{3:x2}",
                                            acmd.Addr, acmd.SrcAddr, acmd.Cmd, acmd.Payload[0]));
                                        JSRDotNET_Logger.IncludeThreadIds = bOldThreadIds;
                                        JSRDotNET_Logger.IncludeTimestamps = bOldTimestamps;
                                        if (acmd.Payload[0] == 72)
                                            throw new ExceptionZALRAVEXDotNET(ERROR_CODE.EEPROM_CHECKSUM_INCORRECT,
                                                "DPR650 Rcvr Command failed because EEPROM Cksum is not correct.");

                                        // Leaves the read loop with bSuccess false, so the outer
                                        // loop sends again with a new sequence until the attempts
                                        // run out.
                                        break;  // out of inner-most while(); the write is retried.
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                // Any exception raised while parsing or handling the reply ends
                                // the whole transaction with ERROR_READ.
                                strMsg = exc.Message;
                                if (strMsg == null) strMsg = "(none)";
                                JSRDotNET_Logger.logstr(
                                    JSRDotNET_Logger.LOGLEVEL.WARNING,
                                    String.Format("Exc of type {0} occurred while get/set of Acmd 0x{1:x2}.", exc.GetType().ToString(),
                                        hidTransactionInfo.m_outgoingPacket.getAcmd().Cmd)
                                    );
                                JSRDotNET_Logger.logstr(JSRDotNET_Logger.LOGLEVEL.WARNING, "MSG: " + strMsg);

                                hidTransactionInfo.m_result = ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.ERROR_READ;

                                // Here bSuccess stops the write retries; it does not mean the
                                // reply was good.
                                bSuccess = true;  // Just this once, ignore bad packets by not
                                // attempting any more writes with write-retry loop...
                                break;  // out of inner-most while()
                            }
                        }            // END if (bytesRead != null)
                    }               // END while( indexOld != iSentSequence )
                    // bSuccess is also set on the ERROR_NULL and exception paths, so here it means
                    // stop retrying, not that the reply was good.
                    if (bSuccess)
                        break;               // Break it we've got a good reply packet from Rcvr
                }                       // END for( iNumWrites...
            }                           // END lock(xfr_lock_)
            // Write Results ASAP.
            hidTransactionInfo.m_eventDone.Set();
        } // END doPacketTransaction

        //---------------------------------------------------------
        internal ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT
        do_SetPulser_transaction(bool bIsPrimary, byte[] bytesToSend)
        {
            // Builds a packet around bytesToSend with the constant 64 and sub-value 0, then
            // returns the result; no reply data is copied back. Holding lock(this) keeps it from
            // running during the poller's state copy.
            const byte Attrs = 64;
            ZALRAVEXDotNET_Dpr650.HidTransaction hidTransactionInfo
            = new ZALRAVEXDotNET_Dpr650.HidTransaction(HidDevice,
                                      new USBPACKET(bIsPrimary,
                                               false,
                                               Attrs, // Set Pulser
                                               (byte)0,
                                               bytesToSend),
                                               null);
            lock (this)
            {
                doPacketTransaction(hidTransactionInfo);
            }
            return hidTransactionInfo.m_result;
        }
        //---------------------------------------------------------
        internal ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT
        do_xferstats_transaction(bool bIsPrimary, bool bAskPulser, bool bClearStats,
                                         XFERSTATS xferStats)
        {
            // The fourth packet argument is 0 when bClearStats is true and 2 otherwise. On SUCCESS
            // the reply payload is parsed into xferStats under its own lock, from offset 0 when
            // bAskPulser is true and offset 6 when it is false.
            const byte Action = 20;
            ZALRAVEXDotNET_Dpr650.HidTransaction hidTransactionInfo
            = new ZALRAVEXDotNET_Dpr650.HidTransaction(
                         HidDevice,
                                     new USBPACKET(bIsPrimary,
                                                   bAskPulser,
                                                   Action,
                                                   (byte)((bClearStats) ? 0 : 2),
                                                   null),
                         null);
            lock (this)
            {
                doPacketTransaction(hidTransactionInfo);
                if (hidTransactionInfo.m_result == ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    Acmd acmd = hidTransactionInfo.m_incomingPacket.getAcmd();
                    lock (xferStats)
                    {
                        xferStats.fromBytes(acmd.Payload, ((bAskPulser) ? 0 : 6));
                    }
                }
            }
            return hidTransactionInfo.m_result;
        }

        //-----------------------------------------------------------------------------
        internal ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT
        do_GetVoltages_transaction(bool bIsPrimary, ushort[] iaVoltages)
        {
            const byte Action = 67;
            ZALRAVEXDotNET_Dpr650.HidTransaction hidTransactionInfo
                = new ZALRAVEXDotNET_Dpr650.HidTransaction(HidDevice,
                                      new USBPACKET(
                                          bIsPrimary,
                                                   false,
                                                   Action, // Get AD volts
                                                  (byte)0,
                                                  null),
                                                 null);

            // Each value takes two payload bytes, so the 9 values read payload bytes 0 through 17;
            // iaVoltages must hold at least 9 entries.
            const int BytesPerShortX2 = 2;
            const int value = 9;
            lock (this)
            {
                doPacketTransaction(hidTransactionInfo);

                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT result = hidTransactionInfo.m_result;

                // On any other result iaVoltages is left as the caller passed it.
                if (result == ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    Acmd acmd = hidTransactionInfo.m_incomingPacket.getAcmd();
                    for (int i = 0; i < value; i++)
                    {
                        // BitConverter uses the machine's byte order; on little-endian hardware
                        // the bytes 0x10 0x27 give 10000.
                        iaVoltages[i] = BitConverter.ToUInt16(acmd.Payload, i * BytesPerShortX2);
                    }
                }
            }
            return hidTransactionInfo.m_result;
        }

        //-----------------------------------------------------------------------------
        internal ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT
        do_RECVSTATE_transaction(bool bIsPrimary, RCVRSTATE recvState)
        {
            // The polling thread calls this for each pulser. On SUCCESS, recvState is refilled
            // from the payload under both lock(this) and lock(recvState); on any other result it
            // keeps its previous contents.
            const byte Action = 63;
            ZALRAVEXDotNET_Dpr650.HidTransaction hidTransactionInfo
                = new ZALRAVEXDotNET_Dpr650.HidTransaction(HidDevice,
                                      new USBPACKET(
                                          bIsPrimary, false, // Get recv state
                                                      Action, (byte)0,
                                                      null),
                                      null);
            lock (this)
            {
                doPacketTransaction(hidTransactionInfo);
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT result = hidTransactionInfo.m_result;

                if (result == ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    Acmd acmd = hidTransactionInfo.m_incomingPacket.getAcmd();
                    lock (recvState)
                    {
                        recvState.fromBytes(acmd.Payload);
                    }
                } // END if (result.SUCCESS)
            }
            return hidTransactionInfo.m_result;
        }
        //-------------------------------------------------------
        internal ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT
        do_SetRcvrAttens_transaction(bool bIsPrimary,
                                             bool bReadOnly,
                                             byte[] iaAttens)
        {
            // bReadOnly selects 2 instead of 0 for the fourth packet argument. On SUCCESS the
            // reply payload is copied back over iaAttens, so the same array carries values in and
            // the device's values out.
            const byte Attrs = 68;
            ZALRAVEXDotNET_Dpr650.HidTransaction hidTransactionInfo
                = new ZALRAVEXDotNET_Dpr650.HidTransaction(HidDevice,
                                      new USBPACKET(bIsPrimary, false,
                                                       Attrs, // Set RCVR
                                                        (byte)(((bReadOnly) ? 2 : 0)),
                                                        iaAttens),
                                                null);

            lock (this)
            {
                doPacketTransaction(hidTransactionInfo);
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT result = hidTransactionInfo.m_result;

                if (result == ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    int iNum = iaAttens.Length;
                    Acmd acmd = hidTransactionInfo.m_incomingPacket.getAcmd();

                    // Copies the shorter of the two lengths; 4 attenuations with a 3-byte payload
                    // copy 3 and leave iaAttens[3] as it was sent.
                    if (iNum > acmd.Payload.Length)
                        iNum = acmd.Payload.Length;

                    for (int i = 0; i < iNum; i++)
                    {
                        iaAttens[i] = acmd.Payload[i];
                    }
                } // END if (result.SUCCESS)
            }

            return hidTransactionInfo.m_result;
        }


        //-----------------------------------------------------------------------------
        internal ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT
        do_EEPROM_transaction(byte propId, bool bIsPrimary,
                                    int eepromAddress, byte[] buffer = null, RCVRSTATE rcvrState = null)
        {
            // Like the two GetSetInt methods, this clears m_bCancel before its transaction, so
            // after close() raised the flag, transactions reach the device again. buffer.Length is
            // also passed as the request length, so buffer must be non-null.
            m_bCancel = false; // Don't cancel till do_EEPROM finishes.
            HIDDevice device = HidDevice;
            ZALRAVEXDotNET_Dpr650.HidTransaction hidTransactionInfo
            = new ZALRAVEXDotNET_Dpr650.HidTransaction(device, new USBPACKET(
                                      bIsPrimary,
                                      propId,
                                      eepromAddress,
                                      buffer.Length,
                                      buffer),
                                      rcvrState);


            lock (this)
            {
                doPacketTransaction(hidTransactionInfo);

                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT result = hidTransactionInfo.m_result;

                if (result == ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    // The copy is capped at buffer.Length; a 32-byte payload into a 16-byte buffer
                    // copies 16.
                    Acmd acmd = hidTransactionInfo.m_incomingPacket.getAcmd();
                    // Put the read bytes in the callerr's buffer.
                    // Watch buffer overflow if we accidentally try to write > ::EEPROM_MAX_REC_SZ
                    int lenToCopy = (acmd.Payload.Length < buffer.Length) ? acmd.Payload.Length : buffer.Length;
                    for (int i = 0; i < lenToCopy; i++)
                    {
                        buffer[i] = acmd.Payload[i];
                    }
                } // END if (result.SUCCESS)
            }

            return hidTransactionInfo.m_result;
        }

        //-----------------------------------------------------------------------------
        internal ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT
        do_GetSetInt_transaction(bool bIsPrimary, byte bytePropId, bool bReadOnly, UInt32 dataIn,
                                    out UInt32 dataOut, RCVRSTATE rcvrState = null)
        {
            // Sends dataIn for property bytePropId, passing bReadOnly and false as the last packet
            // arguments. dataOut stays uint.MaxValue unless the transaction succeeds with a
            // payload length of at least 1.
            JSRDotNET_Logger.logMessage(string.Format("IN do_GetSetInt_transaction propID: {0}", bytePropId));
            m_bCancel = false; // Don't cancel till do_EEPROM finishes.
            HIDDevice device = HidDevice;
            dataOut = uint.MaxValue;
            ZALRAVEXDotNET_Dpr650.HidTransaction hidTransactionInfo
            = new ZALRAVEXDotNET_Dpr650.HidTransaction(
                                      device,
                                      new USBPACKET(bIsPrimary,
                                                   bytePropId,
                                                   dataIn,
                                                   bReadOnly,
                                                   false),
                                      rcvrState);

            lock (this)
            {
                doPacketTransaction(hidTransactionInfo);

                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT result = hidTransactionInfo.m_result;

                if (result == ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    Acmd acmd = hidTransactionInfo.m_incomingPacket.getAcmd();
                    if ((acmd.Attr & 4) != 0)
                    {
                        JSRDotNET_Logger.logException(
                            String.Format("DPR650Lib.do_GetSetInt_transaction failed because device ACMD error: " +
                            "{0} (0x{0:x2})",
                            (int)acmd.Payload[0]), (int)acmd.Payload[0]);
                        hidTransactionInfo.m_result = ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.ERROR_NULL;
                    }

                    // Length 1 takes one byte; any longer length takes only the first two, low
                    // byte first. Payload 0x34 0x12 gives 0x1234 = 4660, and a 4-byte payload
                    // still yields only 16 bits.
                    if (acmd.Len == 1)
                        dataOut = (uint)acmd.Payload[0];
                    if (acmd.Len > 1)
                        dataOut = (UInt32)(acmd.Payload[0] + ((UInt32)(acmd.Payload[1]) << 8));

                } // END if (result.SUCCESS)
            }

            return hidTransactionInfo.m_result;
        }
        //-----------------------------------------------------------------------------
        internal ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT
        do_GetSetInt32_transaction(bool bIsPrimary, byte bytePropId, bool bReadOnly, UInt32 dataIn,
                                    out UInt32 dataOut, RCVRSTATE rcvrState = null)
        {
            // Same request as do_GetSetInt_transaction except for true as the last packet
            // argument, and dataOut is assembled from up to four payload bytes.
            JSRDotNET_Logger.logMessage(string.Format("IN do_GetSetInt32_transaction propID: {0}", bytePropId));
            m_bCancel = false; // Don't cancel till do_EEPROM finishes.
            HIDDevice device = HidDevice;
            dataOut = uint.MaxValue;
            ZALRAVEXDotNET_Dpr650.HidTransaction hidTransactionInfo
            = new ZALRAVEXDotNET_Dpr650.HidTransaction(
                                      device,
                                      new USBPACKET(bIsPrimary,
                                                   bytePropId,
                                                   dataIn,
                                                   bReadOnly,
                                                   true),
                                      rcvrState);

            lock (this)
            {
                doPacketTransaction(hidTransactionInfo);

                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT result = hidTransactionInfo.m_result;

                if (result == ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    Acmd acmd = hidTransactionInfo.m_incomingPacket.getAcmd();
                    if ((acmd.Attr & 4) != 0)
                    {
                        JSRDotNET_Logger.logException(
                            String.Format("DPR650Lib.do_GetSetInt_transaction failed because device ACMD error: " +
                            "{0} (0x{0:x2})",
                            (int)acmd.Payload[0]), (int)acmd.Payload[0]);
                        hidTransactionInfo.m_result = ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.ERROR_NULL;
                    }

                    // The length picks how many low-byte-first bytes form dataOut. Len 3 with 0x01
                    // 0x00 0x01 gives 0x010001 = 65537; any length above 3 uses only the first
                    // four bytes, and Len 0 leaves uint.MaxValue.
                    if (acmd.Len == 1)
                        dataOut = (uint)acmd.Payload[0];
                    if (acmd.Len == 2)
                        dataOut = (UInt32)(acmd.Payload[0] + ((UInt32)(acmd.Payload[1]) << 8));
                    else if (acmd.Len == 3)
                        dataOut = (UInt32)(acmd.Payload[0]
                            + ((UInt32)(acmd.Payload[1]) << 8)
                            + ((UInt32)(acmd.Payload[2]) << 16));
                    else if (acmd.Len > 3)
                        dataOut = (UInt32)(acmd.Payload[0]
                            + ((UInt32)(acmd.Payload[1]) << 8)
                            + ((UInt32)(acmd.Payload[2]) << 16)
                            + ((UInt32)(acmd.Payload[3]) << 24));

                } // END if (result.SUCCESS)
            }

            return hidTransactionInfo.m_result;
        }

    }
}

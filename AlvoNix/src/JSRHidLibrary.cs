using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


//References
using ValroLio;
using SimpleHID;
using Newtonsoft.Json;


//Required for thread and HidTransaction packet handling
using System.Threading;
using System.Diagnostics;

namespace AlvoNix
{
    /// <summary>
    /// Discovery side of the HID driver: a background thread polls SimpleHID for devices whose
    /// vendor and product ids pass the open options, keeps m_instruments keyed by serial number,
    /// and runs numbered request/reply packet transactions, one at a time, with a timeout.
    /// </summary>
    public class JSRHidLibrary : JSRDotNET
    {

        /// <summary>
        /// Time to wait for discovery complete event in absence of newly attached units (or newly discovered ethernet devices- in case of multi interface instrument
        /// ) to set that event being set
        /// </summary>
        public static int DEFAULT_DISCOVERY_COMPLETE_TIMEOUT_MSEC = 3000;

        /// <summary>
        /// KEY TO UNDERSTANDING the DISCOVERY model:-
        /// 
        /// See doDeviceDiscovery below.
        /// 
        /// To understand the above, you need to understand that:-
        /// 
        /// (1) In the -NET_USB version of the discovery model, the INSTRUMENT_CHANGE event happens
        ///     BEFORE the creation of the pulserReceiver objects. 
        /// 
        /// (2) In the  -NET_HID version of the discovery model, the INSTRUMENT_CHANGE event happens
        ///     AFTER the creation of the pulserReceiver objects.
        /// 
        /// THEREFORE, you could say that
        ///      
        ///      (-NET_USB version  discovery) = (-NET_HID version discovery) + another  INSTRUMENT_CHANGE event
        ///      
        /// In the case where
        ///  
        ///     a.  a new instrument has just been discovered, we fire the 2 events:  INSTRUMENT_CHANGE + pulserReceive_change.
        ///     
        ///     b.    an existing instrument has gone missing, we fire the 1 event:   pulserReceive_change
        /// 
        /// 
        /// </summary>

        public static int DEFAULT_DISCOVER_TIMER_PERIOD_MSEC = 1000; // 1 sec

       

        /// <summary>
        /// Each get/set call waits this long for the reply, then waits up to twice this long again
        /// for its worker thread to end before aborting it.
        /// </summary>
        public static int DEFAULT_TRANSACTION_TIMEOUT_MSEC = 1000;

        /// <summary>
        /// Stamped into every outgoing packet by doPacketTransaction, overwriting whatever report
        /// id the caller set.
        /// </summary>
        public const byte PACKET_REPORT_ID = 1;

        //discovery
        private Boolean m_bKillUsbDiscoverThread;
        private Thread m_threadUsbDiscover;
        private JSRHid_OpenOptions m_openOptions;
        private Boolean m_bOpen;
        private object m_transactionLock = new Object();
        /// <summary>
        /// Shared by all devices and only incremented under m_transactionLock, so a reply can be
        /// matched to its request by sequence alone; it wraps at 65535 back to 0.
        /// </summary>
        private ushort m_iSequence = 100; // just away from 0 and 1
        private int m_iTransactionTimeoutMsec = DEFAULT_TRANSACTION_TIMEOUT_MSEC;
        private int m_iDiscoveryTimerPeriodMsec;

        /// <summary>
        /// One flag for the whole library: every transaction call clears it on entry and sets it on
        /// timeout, so a timeout on one call also ends the read loop of any transaction still
        /// running.
        /// </summary>
        private Boolean m_bCancel;

        private int m_iDiscoveryCompleteTimeout = DEFAULT_DISCOVERY_COMPLETE_TIMEOUT_MSEC;
        /// <summary>
        /// Set to true by doShutdown so the pending discovery-complete timer does not fire after
        /// shutdown; reset to false whenever discovery is enabled.
        /// </summary>
        private Boolean m_bDiscoverCompleteSent=false;


        private bool m_Validated = false;  // indicates we have completed the "Online Validation"
        private bool m_bKillDiscoveryCompleteThread = false;

        private bool m_bAllowHardwareIdMismatch = false;
        internal bool AllowHardwareIdMismatch { get { return m_bAllowHardwareIdMismatch; } }

        private bool m_bAllowHardcodedJson = false;
        internal bool AllowHardcodedJson { get { return m_bAllowHardcodedJson; } }
        
        private bool m_bAllowCorruptedEEProm = false;
        internal bool AllowCorruptedEEProm { get { return m_bAllowCorruptedEEProm; } }
  
        public int DiscoveryTimerPeriodMsec
        {
            get
            {
                return m_iDiscoveryTimerPeriodMsec;
            }
            set
            {
                lock (this)
                {
                    m_iDiscoveryTimerPeriodMsec = value;
                }
            }
        }
        public int TransactionTimeoutMsec
        {
            get
            {
                return m_iTransactionTimeoutMsec;
            }
            set
            {
                lock (this)
                {
                    m_iTransactionTimeoutMsec = value;
                }
            }
        }

        //PV-specific
        protected  List<UsbHidDevice> m_instruments = new List<UsbHidDevice>();
        

        /// <summary>
        /// Does not start discovery; that happens in open(), called when instrument discovery is
        /// enabled.
        /// </summary>
        public JSRHidLibrary()
        {
            m_bKillUsbDiscoverThread = false;
            m_bOpen = false;
            m_iDiscoveryTimerPeriodMsec = DEFAULT_DISCOVER_TIMER_PERIOD_MSEC;
        }

        //discovery- 
        private void killDiscoveryThread()
        {
            // A null thread means open() was never called or the thread was already killed, so
            // there is nothing to stop.
            if (m_threadUsbDiscover != null)
            {
                m_bKillUsbDiscoverThread = true;
                // signal the thread to quit, wait a while and then interrupt or abort it if it is still running
                try
                {
                    // since we have signaled the thread to quit itself...wait the time of a discovery cycle
                    // 
                    if (m_threadUsbDiscover.IsAlive)
                    {
                        //then wait for timer pass
                        Boolean stopped = m_threadUsbDiscover.Join(m_iDiscoveryTimerPeriodMsec * 2);
                        // Join waits two discovery periods, e.g. 2000 ms with the default 1000 ms
                        // period, because the thread may be inside its Sleep for one full period
                        // before it checks the kill flag.
                        if (!stopped)
                        {
                            m_threadUsbDiscover.Interrupt();
                        }
                        //now if it is stilll running call abor
                        if (m_threadUsbDiscover.ThreadState == System.Threading.ThreadState.Running)
                        {

                            m_threadUsbDiscover.Abort();
                        }
                        
                    }
                }
                catch (Exception)
                {
                }

                // Dropped even if stopping failed, so the next open() always starts a fresh
                // thread.
                m_threadUsbDiscover = null;
            }
        }
        ///
        /// open()- start the discovery thread
        /// 
        public void open(JSRHid_OpenOptions openOptions)
        {
            JSRDotNET_Logger.logstrSignificant("JSRHidLib.open() called. mbOpen: " + m_bOpen);
          
            // Options are replaced on every call, even when already open, and the running
            // discovery thread reads the new filter on its next pass.
            m_openOptions = openOptions;

            // A second open() while already open starts no second discovery thread.
            if (!m_bOpen)
            {
                JSRDotNET_Logger.logstrSignificant("JSRHidLib.open() starting discovery thread.");
                m_bKillUsbDiscoverThread = false;
                

                m_threadUsbDiscover = new System.Threading.Thread(new System.Threading.ThreadStart(threadProcDeviceDiscovery));
                m_threadUsbDiscover.Priority = ThreadPriority.BelowNormal;
                m_threadUsbDiscover.Start();

                m_bOpen = true;



            }

        }
        ///
        /// open()- start the discovery thread
        /// 
        public void open()
        {
            JSRDotNET_Logger.logstrSignificant("JSRHidLib.open() called with no openOptions");
            open(new JSRHid_OpenOptions());
        }


        ///
        /// close()- doesn't do anything except kill the discovery thread.
        ///          
        public void close()
        {
            if (m_bOpen)
            {
                killDiscoveryThread();
                m_bOpen = false;
            }
        }
       

        ///  doDeviceDiscovery()
        /// 
        private void doDeviceDiscovery()
        {
            //
            // KEY TO UNDERSTANDING the DISCOVERY model:-
            //
            // To understand the below, you need to understand that:-
            //
            // (1) In the -NET_USB version of the discovery model, the INSTRUMENT_CHANGE event happens
            //     BEFORE the creation of the pulserReceiver objects.
            //
            // (2) In the  -NET_HID version of the discovery model, the INSTRUMENT_CHANGE event happens
            //     AFTER the creation of the pulserReceiver objects.
            //
            // THEREFORE, you could say that
            //
            //      (-NET_USB version  discovery) = (-NET_HID version discovery) + another  INSTRUMENT_CHANGE event

            //

            // In the case where
            //
            //     a.  a new instrument has just been discovered, we fire the 2 events:  INSTRUMENT_CHANGE + pulserReceive_change.
            //
            //     b.    an existing instrument has gone missing, we fire the 1 event:   pulserReceive_change
            //

             List<string> existingSerialNumbers = new List<string>();
             // Holds every matching serial seen this pass, whether new or known; any existing
             // device missing from it counts as removed.
             List<string> allFoundSerialNumbers = new List<string>();
             // Taken once at the start so the whole pass works from one snapshot of the attached
             // devices.
             List<HIDInfoSet> currentHIDInfoSets = SimpleHID.HIDManager.GetInfoSets().ToList<HIDInfoSet>();
             List<HIDInfoSet> newHidInfoSets = new List<HIDInfoSet>();
         

             List<UsbHidDevice> devicesToRemove = new List<UsbHidDevice>(); 
            

            //Walk the current instruements and store away all of the existing serial numbers
            lock (m_instruments)
            {
                foreach (UsbHidDevice existingDevice in m_instruments)
                {
                    existingSerialNumbers.Add(existingDevice.InstrumentId.SerialNum);
                }

                //-------------
                // walk through the  HIDInfoSet's returned from the HidManager, and store away
                // the serial number so we can determine which units went missing.
                //
                foreach (HIDInfoSet hisTemp in currentHIDInfoSets)
                {
                    if ( m_openOptions.isVidAndPidAcceptable(hisTemp.Vid, hisTemp.Pid))
                    {
                        allFoundSerialNumbers.Add(hisTemp.SerialNumberString);

                        // When discovery is disabled, known devices are still checked for removal,
                        // but no new device is opened.
                        if (InstrumentDiscoveryEnable)
                        {
                            if (!existingSerialNumbers.Contains(hisTemp.SerialNumberString))
                            {
                                // whoppee we found a new instrument!
                                JSRDotNET_Logger.logstrSignificant("JSRHidLibrary.doDeviceDiscovery discovered a new device with serial num:" + hisTemp.SerialNumberString);

                                newHidInfoSets.Add(hisTemp);
                               
                            }
                        }
                    }
                }

                //-----------------
                // Check for missing units and force detach their pulserReceivers
                foreach (UsbHidDevice existingDevice in m_instruments)
                {
                    // Serial number is the only identity; two units reporting the same serial
                    // would be treated as one.
                    if (!allFoundSerialNumbers.Contains(existingDevice.InstrumentId.SerialNum))
                    {
                        JSRDotNET_Logger.logstrSignificant("JSRHidLibrary.doDeviceDiscovery noticed a device has gone missing serial num:" + existingDevice.InstrumentId.SerialNum);
                        devicesToRemove.Add(existingDevice);
                    }
                }

                // Removal happens after the scan because a List cannot be modified while foreach
                // walks it.
                foreach (UsbHidDevice missingDevice in devicesToRemove)
                {
                    //
                    // Force Detach delivers a notice to calling threads that this thread is going away.
                    //
                    foreach (JSRHidPulserReceiver pr in missingDevice.ListOfPulserReceivers)
                    {
                        // Each pulser receiver is detached before the device leaves the list, so
                        // users of it are told it is going away.
                        JSRDotNET_Logger.logstrSignificant("JSRHidLibary: Calling force_detach for pulser: " + pr.Id.ToString());
                        pr.ForceDetach();
                        m_instruments.Remove(missingDevice);
                    }
                }
            }
            //
            // for each of the newly found instruments, attempt open.  This will create the UsbHidDevice instance
            // Any open errors we report through the discovery exception event



            List<HIDInfoSet> failedHIDInfoSets = new List<HIDInfoSet>();
         

            // Devices are opened outside the lock so a slow or failing open does not block readers
            // of m_instruments.
            foreach (HIDInfoSet hisTemp in newHidInfoSets)
            {
                try
                {
                    //n.b. this could be an exception since an open attempt is in this constructor
                    UsbHidDevice pvIdNew = new UsbHidDevice(this, hisTemp);

                    lock (m_instruments)
                    {
                        m_instruments.Add(pvIdNew);
                    }
                }
                catch (Exception excp)
                {
                    fireExceptionDiscoveryEvent(excp, false);
                    failedHIDInfoSets.Add(hisTemp);

                    
                }
               
            }

            // Failed devices are dropped so the discovered event below fires only for devices that
            // opened.
            foreach (HIDInfoSet hisTemp in failedHIDInfoSets)
            {

                newHidInfoSets.Remove(hisTemp);
               
            }

            



            //PV is unique in its handling of the HID model re when the pulser receiver change event is fired.
            //the  common part of the  hid model is to no bother firing the INSTRUMENT_CHANGE event
            // until now...after we have attempted to create the pulserReceiver objects
           {
                {
                        try
                        {
                            // The second argument of fireInstrumentDiscoveredEvent is true for all
                            // but the last new device, e.g. with 3 devices it is true, true,
                            // false.
                            int count = newHidInfoSets.Count();
                            int i = 0;
                            foreach (HIDInfoSet hisTemp in newHidInfoSets)
                            {
                                {
                                    // The device is looked up again by serial number, so one
                                    // removed in the meantime is skipped without an event.
                                    UsbHidDevice foundDevice = GetUsbHidDevice(hisTemp.SerialNumberString);
                                    if (foundDevice != null)
                                    {
                                        JSRDotNET_Logger.logstrSignificant("JSRHidLibary: Firing discovery event for pulser: " + hisTemp.SerialNumberString);
                                        fireInstrumentDiscoveredEvent(foundDevice.InstrumentId, i < count - 1);
                                    }
                                }
                                i++;
                        }
                    }
                    catch (Exception excp)
                    {
                        fireExceptionDiscoveryEvent(excp, true);
					}
                }
            }
          

        }// end do_device_discovery

        /// <summary>
        /// A failed pass is reported and the loop goes on; the kill flag is checked only after the
        /// sleep, so stopping can take up to one period.
        /// </summary>
        private void threadProcDeviceDiscovery()
        {
            do
            {
                try
                {
                    doDeviceDiscovery();
                }
                catch (Exception excp)
                {
                    JSRDotNET_Logger.logException("JSRHidLIb.doDeviceDiscovery Exception of type: " + excp.GetType().ToString());
                    fireExceptionDiscoveryEvent(excp, true);
                }

                Thread.Sleep(m_iDiscoveryTimerPeriodMsec);
            } while (!m_bKillUsbDiscoverThread);

        }

        public enum TRANSACTIONRESULT
        {
            ERROR_WRITE,
            ERROR_READ,
            ERROR_NULL,
            ERROR_UNK_PROPID,
            ERROR_VALUE_BOUNDS,

            SUCCESS,
            TIMEOUT
            
        };

        public delegate void del_transaction_done(TRANSACTIONRESULT result, USBPACKET packet);

        /// <summary>
        /// State shared between the calling thread and the worker thread for one request and reply;
        /// m_eventDone is set once the worker has finished, whatever the result.
        /// </summary>
        internal class HidTransaction
        {

            internal USBPACKET m_outgoingPacket;
            internal USBPACKET m_incomingPacket;
            internal TRANSACTIONRESULT m_result;
            internal SimpleHID.HIDDevice m_hidDevice;
            internal AutoResetEvent m_eventCancel;
            internal AutoResetEvent m_eventDone;

            HidTransaction()
            {
            }
            internal HidTransaction(SimpleHID.HIDDevice hidDevice, USBPACKET outgoingPacket)
            {
                m_hidDevice = hidDevice;
                m_incomingPacket = new USBPACKET();
                m_outgoingPacket = outgoingPacket;
                m_eventCancel = new AutoResetEvent(false);
                m_eventDone = new AutoResetEvent(false);

                //typically overwritten by actual result                
                m_result = TRANSACTIONRESULT.ERROR_NULL;
            }
        }
        /// <summary>
        /// Writes the outgoing packet, then reads reports until the one with the matching sequence number arrives
        /// (or cancel or error occurs), and signals m_eventDone when finished
        /// </summary>
        private void doPacketTransaction(HidTransaction hidTransactionInfo)
        {
            //////
            ////// serialize all transactions
            //////
            bool done = false;
            // The lock puts all transactions, on every device, one after another, so sequence
            // numbers and the reads that match them never interleave.
            lock (m_transactionLock)
            {
          

                byte[] packetBytes = null;
                SimpleHID.HIDDevice trackLost = hidTransactionInfo.m_hidDevice;
                // Set to curSeq minus one so that it differs from curSeq and the read loop is
                // entered at least once.
                ushort matchSeq = (ushort)(m_iSequence - 1);
                ushort curSeq = m_iSequence++;
                // A cancelled or null-device request is not written, and the read loop below is
                // then also skipped or fails at once.
                if (!m_bCancel && trackLost!=null)
                {
                    hidTransactionInfo.m_outgoingPacket._reportID = PACKET_REPORT_ID;
                    hidTransactionInfo.m_outgoingPacket._sequence = curSeq;
                

                    byte[] outBuffer = hidTransactionInfo.m_outgoingPacket.makeBytes();
                    try
                    {
                        trackLost.WriteRawOutputReport(outBuffer);
                    }
                    catch (Exception)
                    {
                        hidTransactionInfo.m_result = TRANSACTIONRESULT.ERROR_WRITE;
                        done = true;
                    }
                }

                // Replies carrying a different sequence are read and thrown away, e.g. late
                // replies from earlier timed-out requests, until the matching one arrives.
                while (!done && !m_bCancel && matchSeq != curSeq)
                {
                    trackLost = hidTransactionInfo.m_hidDevice;

                    if (trackLost != null)
                    {
                        ///
                        /// this reads until packet seq matches up (or cancel or error occurs)
                        try
                        {
                            // This read blocks; only a reply, a read error or a thread abort ends
                            // it, since m_bCancel is only checked between reads.
                            packetBytes = trackLost.ReadRawInputReport();

                            USBPACKET incomingPacket = new USBPACKET(packetBytes);
                            matchSeq = incomingPacket._sequence;
                            if (matchSeq == curSeq)
                            {
                                hidTransactionInfo.m_incomingPacket = incomingPacket;
                                hidTransactionInfo.m_result = TRANSACTIONRESULT.SUCCESS;
                                done = true;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            hidTransactionInfo.m_result = TRANSACTIONRESULT.ERROR_READ;
                            done = true;
                            break;

                        }
                    }// null check on trackLost
                    else
                    {
                        hidTransactionInfo.m_result = TRANSACTIONRESULT.ERROR_NULL;
                        done = true;
                        break;

                    }
                }



                //---------------
                //-------------
                //  due diligence layer1 exception check
                //
                if (!done)
                {
                    // Reached when the loop left because of m_bCancel rather than a result.
                    hidTransactionInfo.m_result = TRANSACTIONRESULT.TIMEOUT;
                }

            } //lock

        
            
            // Signalled outside the lock so the next transaction can start while the caller wakes
            // up.
            hidTransactionInfo.m_eventDone.Set();
        }

        internal TRANSACTIONRESULT do_GetSetInt_transaction(SimpleHID.HIDDevice hidDevice, byte bytePropId, bool bReadOnly, uint dataIn, out uint dataOut)
        {

            JSRDotNET_Logger.logMessage("IN do_GetSetInt_transaction");
            // Clears any cancel left by an earlier timeout; this also affects any other
            // transaction still in progress.
            m_bCancel = false;

            // UInt32.MaxValue is returned in dataOut on every failure.
            dataOut = UInt32.MaxValue;

            // 0 reads the property, 1 writes dataIn to it.
            byte bReadWrite = bReadOnly ? (byte)0 : (byte)1;
            HidTransaction hidTransaction;

            hidTransaction = new HidTransaction(hidDevice, new USBPACKET(USBPACKET.PACKETTYPE_GETSET_INT_PROP, bReadWrite, bytePropId, dataIn));

            //-------
            //do the actual pipe transaction
            Thread HidTransactionThread = new Thread(() => doPacketTransaction(hidTransaction));

            //n.b. if anything returns through this path, it means that the packet transaction completed( got error write, read, or success)
            // or the timeout completed
            HidTransactionThread.Start();
            bool normalComplete = false;

         
            try
            {
                // The worker thread is used so this wait, and not the blocking HID read, sets the
                // timeout.
                normalComplete = hidTransaction.m_eventDone.WaitOne(m_iTransactionTimeoutMsec);
            }
            catch (Exception)
            {
                hidTransaction.m_result = TRANSACTIONRESULT.ERROR_NULL;

            }
                
 
            //enforce a timeout managem
            if (!normalComplete)
            {
                // Tells the worker to stop its read loop; a worker blocked in a read keeps going
                // until the join and abort below.
                m_bCancel = true;

                hidTransaction.m_result = TRANSACTIONRESULT.TIMEOUT;

            }
 
            //n.b. a bad device can return success below
            // but we are testing the boundaries so we need to translate
            // framework error back to a signifcant type
            if (hidTransaction.m_result == TRANSACTIONRESULT.SUCCESS)
            {
                // The device reports rejection in _bparam2 of an otherwise valid reply: 1 means
                // unknown property, 2 means value out of range.
                if ( hidTransaction.m_incomingPacket._bparam2 == 1)
                {
                    hidTransaction.m_result = TRANSACTIONRESULT.ERROR_UNK_PROPID;
                }
                else if (hidTransaction.m_incomingPacket._bparam2 == 2)
                    hidTransaction.m_result = TRANSACTIONRESULT.ERROR_VALUE_BOUNDS;
            }


            switch (normalComplete ? hidTransaction.m_result : TRANSACTIONRESULT.TIMEOUT)
            {
                //paranoid, should have been handled with a state machine
                case TRANSACTIONRESULT.SUCCESS:
                {
                    dataOut = hidTransaction.m_incomingPacket._lparam;
                    break;
               }
                default:
                {
                    break;
                }
            }


            // Waits up to twice the transaction timeout for the worker so it does not outlive the
            // call while holding m_transactionLock.
            bool isFinished = HidTransactionThread.Join(m_iTransactionTimeoutMsec * 2);
            if (!isFinished)
            {
                try
                {
                    HidTransactionThread.Abort();
                }
                catch (Exception)
                {
                }
            }

            return normalComplete ? hidTransaction.m_result : TRANSACTIONRESULT.TIMEOUT;


        }

        /// <summary>
        /// Sends or reads a short text value; on any failure dataOut stays empty.
        /// </summary>
        internal TRANSACTIONRESULT do_GetSetString_transaction(SimpleHID.HIDDevice hidDevice, bool bReadOnly, string dataIn, out string dataOut)
        {
            dataOut = "";
            m_bCancel = false;

            byte bReadWrite = bReadOnly ? (byte)0 : (byte)1;

            HidTransaction hidTransaction;
            hidTransaction = new HidTransaction(hidDevice, new USBPACKET(USBPACKET.PACKETTYPE_GET_SERIALNUM,bReadWrite, dataIn));
            //-------
            //do the actual pipe transaction
            Thread HidTransactionThread = new Thread(() => doPacketTransaction(hidTransaction));

            
//n.b. if anything returns through this path, it means that the packet transaction completed( got error write, read, or success)
            // or the timeout of the request itself
            HidTransactionThread.Start();
            bool normalComplete = false;

            
            try
            {
                normalComplete = hidTransaction.m_eventDone.WaitOne(m_iTransactionTimeoutMsec);
            }
            catch (Exception)
            {
                hidTransaction.m_result = TRANSACTIONRESULT.ERROR_NULL;
            }
                
 
            //enforce a timeout managem
            if (!normalComplete)
            {
                m_bCancel = true;

                hidTransaction.m_result = TRANSACTIONRESULT.TIMEOUT;

            }
            switch (normalComplete ? hidTransaction.m_result : TRANSACTIONRESULT.TIMEOUT)
            {
                //paranoid, should have been handled with a state machine
                case TRANSACTIONRESULT.SUCCESS:
                {
                    int i;
                    int nzterm = 0;
                    // Only the first 9 bytes are searched for a zero terminator; text with no zero
                    // there, or a zero at byte 0, gives an empty string.
                    for (i = 0; i < 9; i += 1)
                    {
                        if (hidTransaction.m_incomingPacket._bytes[i] == 0)
                        {
                            nzterm = i;
                            break;
                        }
                    }

                    if (nzterm > 0)
                    {
                        dataOut =System.Text.Encoding.UTF8.GetString( hidTransaction.m_incomingPacket._bytes,0,nzterm);
                    }

                       
                       
                    break;
               }
                default:
                {
                    break;
                }
            }

            //thread cleanup
            bool isFinished = HidTransactionThread.Join(m_iTransactionTimeoutMsec * 2);
            if (!isFinished)
            {
                try
                {
                    HidTransactionThread.Abort();
                }
                catch (Exception)
                {
                }
            }
            return normalComplete ? hidTransaction.m_result : TRANSACTIONRESULT.TIMEOUT;
        }
         internal TRANSACTIONRESULT do_Eeprom_transaction(SimpleHID.HIDDevice hidDevice, string readOrWrite, uint blocknum, byte[] bytesToWrite, out USBPACKET outPacket)
        {
            m_bCancel = false;
 
            // The command type alone decides read or write; the read/write byte is always 0 here.
            byte bReadWrite = 0; // only one currently supports READ_OPERATION;

            USBPACKET packet = new USBPACKET((readOrWrite == "write") ?(byte) USBPACKET.PACKET_TYPE.CMD_WRITE_EEPROM: (byte) USBPACKET.PACKET_TYPE.CMD_READ_EEPROM, bReadWrite, (byte)0, (uint)blocknum);
            //-------
            if (readOrWrite == "write")
            {
                
                // A write copies exactly 32 bytes into the packet, so bytesToWrite must hold at
                // least 32 bytes, otherwise IndexOutOfRangeException is thrown.
                for (int i = 0;i<32;i++)
                {
                    packet._bytes[i] = bytesToWrite[i];
                   
                }
            }
            HidTransaction hidTransaction = new HidTransaction(hidDevice, packet);
            //-------
            //do the actual pipe transaction
            Thread HidTransactionThread = new Thread(() => doPacketTransaction(hidTransaction));

            //n.b. if anything returns through this path, it means that the packet transaction completed( got error write, read, or success)
            // or the timeout of the request itself
            HidTransactionThread.Start();
            bool normalComplete = false;


            try
            {
                normalComplete = hidTransaction.m_eventDone.WaitOne(m_iTransactionTimeoutMsec);
            }
            catch (Exception)
            {
                hidTransaction.m_result = TRANSACTIONRESULT.ERROR_NULL;
            }
                

            //enforce a timeout managem
            if (!normalComplete)
            {
                m_bCancel = true;

                hidTransaction.m_result = TRANSACTIONRESULT.TIMEOUT;

            }

//n.b. a bad device can return success below
            // but we are testing the boundaries so we need to translate
            // framework error back to a signifcant type
            if (hidTransaction.m_result == TRANSACTIONRESULT.SUCCESS)
            {
                if ( hidTransaction.m_incomingPacket._bparam2 == 1)
                {
                    hidTransaction.m_result = TRANSACTIONRESULT.ERROR_UNK_PROPID;
                }
                else if (hidTransaction.m_incomingPacket._bparam2 == 2)
                    hidTransaction.m_result = TRANSACTIONRESULT.ERROR_VALUE_BOUNDS;
            }


            //pass the packet that returned from the read buffer for interpretation
            if (normalComplete && hidTransaction.m_result == TRANSACTIONRESULT.SUCCESS)
            {
                // Callers get the raw reply to decode; on failure they get an empty packet
                // instead.
                outPacket = hidTransaction.m_incomingPacket;
            }
            else
            {
                outPacket = new USBPACKET();
            }

            bool isFinished = HidTransactionThread.Join(m_iTransactionTimeoutMsec * 2);
            if (!isFinished)
            {
                try
                {
                    HidTransactionThread.Abort();
                }
                catch (Exception)
                {
                }
            }

            return normalComplete ? hidTransaction.m_result : TRANSACTIONRESULT.TIMEOUT;
        }
        internal TRANSACTIONRESULT do_Query_transaction(SimpleHID.HIDDevice hidDevice, byte byteQueryId, byte index, out uint dataOut, out USBPACKET replyPacket)
        {
            m_bCancel = false;


            dataOut = UInt32.MaxValue;

            // Here the read/write field carries the query id and the property field carries the
            // index.
            byte bReadWrite =  byteQueryId;

            HidTransaction hidTransaction = new HidTransaction(hidDevice, new USBPACKET((byte)USBPACKET.PACKET_TYPE.CMD_QUERY, bReadWrite, index,(uint)0));
            //-------
            //do the actual pipe transaction
            Thread HidTransactionThread = new Thread(() => doPacketTransaction(hidTransaction));

            //n.b. if anything returns through this path, it means that the packet transaction completed( got error write, read, or success)
            // or the timeout of the request itself
            HidTransactionThread.Start();
            bool normalComplete = false;


            try
            {

                normalComplete = hidTransaction.m_eventDone.WaitOne(m_iTransactionTimeoutMsec);
            }
            catch (Exception)
            {
                hidTransaction.m_result = TRANSACTIONRESULT.ERROR_NULL;

            }
 
            //enforce a timeout managem
            if (!normalComplete)
            {
                m_bCancel = true;

                hidTransaction.m_result = TRANSACTIONRESULT.TIMEOUT;

            }

            //n.b. a bad device can return success below
            // but we are testing the boundaries so we need to translate
            // framework error back to a signifcant type
            if (hidTransaction.m_result == TRANSACTIONRESULT.SUCCESS)
            {
                if ( hidTransaction.m_incomingPacket._bparam2 == 1)
                {
                    hidTransaction.m_result = TRANSACTIONRESULT.ERROR_UNK_PROPID;
                }
                else if (hidTransaction.m_incomingPacket._bparam2 == 2)
                    hidTransaction.m_result = TRANSACTIONRESULT.ERROR_VALUE_BOUNDS;
            }
            switch (normalComplete ? hidTransaction.m_result : TRANSACTIONRESULT.TIMEOUT)
            {
                //paranoid, should have been handled with a state machine
                case TRANSACTIONRESULT.SUCCESS:
                {
                    dataOut = ( uint) hidTransaction.m_incomingPacket._lparam;
                    break;
               }
                default:
                {
                    break;
                }
            }

            bool isFinished = HidTransactionThread.Join(m_iTransactionTimeoutMsec * 2);
            if (!isFinished)
            {
                try
                {
                    HidTransactionThread.Abort();
                }
                catch (Exception)
                {
                }
            }


            // The reply packet is returned even on failure, in which case it is the empty packet
            // made by the HidTransaction constructor.
            replyPacket = hidTransaction.m_incomingPacket;
            return normalComplete ? hidTransaction.m_result : TRANSACTIONRESULT.TIMEOUT;


        }
        //----- override methods from parent
        public override IInstrumentIdentity[]  InstrumentIdentities
        {
            get 
            {

                //this allows to find devices that went missing
                IInstrumentIdentity[] retVal;
                lock (m_instruments)
                {
                    retVal = new IInstrumentIdentity[m_instruments.Count];
                    for (int x = 0; x < m_instruments.Count; x++)
                    {
                        retVal[x] = m_instruments[x].InstrumentId;

                    }
                }
                 
                return retVal;
            }
           
        }

        /// <summary>
        /// I musn't do any exception throwing in gettors
        /// I don't verify that the instrument is a pulserreceiver either
        /// </summary>
        public override IPulserReceiver GetPulserReceiver(IPulserReceiverIdentity id)
        {
            
            IPulserReceiver retVal = null;
            lock (m_instruments)
            {
                foreach (UsbHidDevice pvid in m_instruments)
                {
                    if (pvid.InstrumentId == id.InstrumentId)
                    {
                        var found = (from pr in pvid.ListOfPulserReceivers where pr.Id.Equals(id) select pr).FirstOrDefault();
                        if (found != null)
                        {
                            retVal = found;
                        }
                    }
                }
            }

            return retVal;
        }
        public UsbHidDevice GetUsbHidDevice(string serialnum)
        {

            UsbHidDevice retVal = null;
            lock (m_instruments)
            {
                foreach (UsbHidDevice pvid in m_instruments)
                {
                    // The last match wins if serials repeat.
                    if (pvid.InstrumentId.SerialNum == serialnum)
                    {
                        retVal = pvid;

                    }
                }
            }
            return retVal;

        }
        public override IPulserReceiver[] GetPulserReceivers(IInstrumentIdentity instId)
        {

            // Returns null, not an empty array, when no instrument matches, unlike the overload
            // below.
            IPulserReceiver[] retVal = null;
            lock (m_instruments)
            {
                foreach (UsbHidDevice pvid in m_instruments)
                {
                    if (pvid.InstrumentId == instId)
                    {
                        retVal = pvid.ListOfPulserReceivers.ToArray();
                        break;
                    }
                }
            }
      
            return retVal;
        }
        public override IPulserReceiver[] GetPulserReceivers(string modelName, string serialNum)
        {
            // Equality is tested with ==, so the match depends on how InstrumentIdentity defines
            // that operator.
            IInstrumentIdentity selector = new InstrumentIdentity(modelName, serialNum, "", "");
            IPulserReceiver[] retVal = null;
            lock (m_instruments)
            {
                foreach (UsbHidDevice pvid in m_instruments)
                {
                    if (pvid.InstrumentId == selector)
                    {
                        retVal = pvid.ListOfPulserReceivers.ToArray();
                        break;
                    }
                }
            }
            if (retVal == null)
            {
                retVal = new IPulserReceiver[0];
            }
            return retVal;
          
        }

        /// <summary>
        /// Each flag changes only when its option is present; a value other than "ENABLE" in any
        /// letter case turns it off, and an absent option keeps the earlier setting.
        /// </summary>
        protected  void parseOpenOptions(InstrumentOpenCriteria ioc)
        {
          
            //
            // double check for null parameters-- we do get one back when we open the .NET instrument via USB
            // , since we passed a null parameter through and error checked it, we will get back a null parameter
            //
            if (ioc != null)
            {
                string option;

                option = ioc.GetOpenOption("ALLOW_HWID_MISMATCH");
                if (!string.IsNullOrWhiteSpace(option))
                {
                    m_bAllowHardwareIdMismatch = option.ToUpper() == "ENABLE";
                    JSRDotNET_Logger.logstrDefault("PV Open Options: ALLOW_HWID_MISMATCH: {0}", AllowHardwareIdMismatch ? "ENABLE" : "DISABLE");
                }

                option = ioc.GetOpenOption("ALLOW_HARDCODED_JSON");
                if (!string.IsNullOrWhiteSpace(option))
                {
                    m_bAllowHardcodedJson = option.ToUpper() == "ENABLE";
                    JSRDotNET_Logger.logstrDefault("PV Open Options: ALLOW_HARDCODED_JSON: {0}", AllowHardcodedJson ? "ENABLE" : "DISABLE");
                }

                option = ioc.GetOpenOption("ALLOW_CORRUPTED_EEPROM");
                if (!string.IsNullOrWhiteSpace(option))
                {
                    m_bAllowCorruptedEEProm = option.ToUpper() == "ENABLE";
                    JSRDotNET_Logger.logstrDefault("PV Open Options: ALLOW_CORRUPTED_EEPROM: {0}", AllowCorruptedEEProm ? "ENABLE" : "DISABLE");
                }
            }

        }


        /// <summary>
        /// Acts only on a change; disabling here just clears the sent flag and stops nothing, while
        /// shutdown stops discovery.
        /// </summary>
        protected override void enableInstrumentDiscovery(bool enable, InstrumentOpenCriteria ioc, bool validated)
        {

            JSRDotNET_Logger.logstrSignificant("JSRHidLibrary: InstrumentDiscoveryEnable old: " + m_DiscoveryEnable.ToString() + ", new: " + enable.ToString());
            if (enable != m_DiscoveryEnable)
            {
                m_bDiscoverCompleteSent = false;
                if (enable)
                {
                    //
                    // do the actual open here( the InstrumentOpenCriteria may be null)
                    /////
                    parseOpenOptions(ioc);
                    this.open();

                    m_Validated = validated;
                    fireDiscoveryStartedEvent();

                    // Clears the kill flag so the new timer thread runs to completion.
                    StopDiscoveryCompleteThread(false);

                    Thread threadDiscoveryComplete = new Thread(fireDiscoveryCompleteEventIfNeeded);
                    threadDiscoveryComplete.Name = "JSR.NET_USB_DiscComplete";
                    threadDiscoveryComplete.Priority = System.Threading.ThreadPriority.BelowNormal;
                    // The timer gives up to this many milliseconds for discovery to complete
                    // before firing ACTIVE itself.
                    threadDiscoveryComplete.Start(m_iDiscoveryCompleteTimeout);

                }
            }
        }

        protected virtual void StopDiscoveryCompleteThread(bool bStop)
        {
            m_bKillDiscoveryCompleteThread = bStop;
        }

        /// <summary>
        /// Polls every 500 ms, so the delay is rounded down to whole steps with at least one, e.g.
        /// 3000 ms gives 6 steps and 200 ms gives 1 step of 500 ms.
        /// </summary>
        protected void fireDiscoveryCompleteEventIfNeeded(Object oTimeDelay )
        {
            
            JSRDotNET_Logger.logstrSignificant("JSRHidLibrary starting discovery complete timer: ");
            int iSleepTimeMsec = 500;

            int i = (int)oTimeDelay / iSleepTimeMsec;
            if (i <= 0)
            {
                i = 1;
            }

            for (int j = 0; j < i; j++)
            {
                Thread.Sleep(iSleepTimeMsec);

                // A kill request ends the timer without firing the event.
                if (m_bKillDiscoveryCompleteThread)
                {
                    return;
                }

                if (m_bDiscoverCompleteSent)
                {
                    break;
                }
            }
            
            if (!m_bDiscoverCompleteSent)
            {

                JSRDotNET_Logger.logstrSignificant("JSRHidLibrary disc timer expired- Firing complete event. ");
                fireDiscoveryCompleteEvent(DiscoveryStateFlags.ACTIVE);
            }
            else
            {
                JSRDotNET_Logger.logstrSignificant("JSRHidLibrary disc timer expired- event already sent. ");
            }
        }

        //n.b. override 'no -wait' version
        protected  override void doShutdown()
        {
            // Stops the timer first and marks the event as sent, so it cannot fire during or after
            // shutdown.
            StopDiscoveryCompleteThread(true);

            m_bDiscoverCompleteSent = true;
            this.InstrumentDiscoveryEnable = false;
            this.close();
            lock (m_instruments)
            {
                 // Each pulser is detached, as when its board goes missing, which ends its event
                 // thread.
                 foreach (UsbHidDevice device in m_instruments)
                 {
                     foreach (JSRHidPulserReceiver pr in device.ListOfPulserReceivers)
                     {
                         pr.ForceDetach();
                     }
                 }
                 m_instruments.ForEach(device => device.close());
                 m_instruments.Clear();

            }
        }


        /// <summary>
        /// outgoing events
        /// </summary>
        protected void doNotifyAttachDetachException(Exception ee)
        {
            //
            // issue an exception event and let the App deal with the fallout.
            //
            string exceptionMessage = String.Format("{0} Exception occurred in JSRHidLibrary handle Attach/Detach", ee.GetType().Name);
            JSRDotNET_Logger.logstrSignificant(exceptionMessage);
            fireExceptionDiscoveryEvent(new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_DISCOVERY_ERROR, exceptionMessage, ee), true);
        }



    }//end of class JSRHidLibrary
}//end of namespace

/*
 * Tracks attached CyUSB devices whose vendor and product IDs pass the options filter, and
 * exchanges 64-byte request and reply packets with them. Device presence is kept in two places:
 * the library's USBDeviceList, guarded by m_lockUsbDeviceList, and m_listDevicesLastKnown, which
 * is locked on itself. The attach and detach events update the known list directly, while a 25 ms
 * timer polls an AutoResetEvent and reconciles both lists through refreshDevicesList. Any change
 * is passed on to the owning JSR_Simple as preHandleDeviceAttachDetach followed by
 * handleDeviceAttachDetach. The request methods build a PPMsg, send it with sendPacket and poll
 * recvPacket for a matching reply, retrying up to five sends of five reads each.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CyUSB;
using ValroLio;

namespace UsbPrSimple
{
    public class FormCyUSB : Form
    {
        private const int MAX_ATTACH_QUEUE = 32;
        /// <summary>
        /// Fixed sequence number sent with every GETINFO request; getPSoCFirmwareVersion accepts a
        /// reply only if it carries this same value.
        /// </summary>
        private const ushort usFPGAVERSEQ = 22096;
        /// <summary>
        /// Fixed sequence number sent with every TEMPERATURE request and required in its reply, in
        /// the same way as usFPGAVERSEQ.
        /// </summary>
        private const ushort c_usTEMPERATURE_SEQUENCE_NUM = 22272;

        /// <summary>
        /// Library device list. refreshDevicesList(true) disposes and replaces it, so every read or
        /// transfer through it is done under m_lockUsbDeviceList.
        /// </summary>
        private USBDeviceList m_usbDeviceList;
        /// <summary>
        /// Devices that passed the vendor/product filter. The list object doubles as its own lock,
        /// taken by the event handlers, the refresh and the UsbPrDeviceList getter.
        /// </summary>
        private List<UsbPrDevice> m_listDevicesLastKnown;
        /// <summary>
        /// The handler delegates are stored so that Form1_FormClosed can detach exactly the
        /// instances that were attached.
        /// </summary>
        private EventHandler m_handlerDeviceAttached;
        private EventHandler m_handlerDeviceDetached;
        /// <summary>
        /// Set in the constructor and polled without blocking by timer1_Tick; a successful WaitOne
        /// also resets it, so each Set causes at most one refresh.
        /// </summary>
        private AutoResetEvent m_evtAttachOrDetach;
        private JSR_Simple m_jsrSimple;
        /// <summary>
        /// Re-entry counter for timer1_Tick: the tick body runs only when the increment brings it
        /// to 1.
        /// </summary>
        private int m_flagInTimerTick;
        /// <summary>
        /// Counts completed tick bodies; timer1_Tick uses it to dump statistics every 7500 ticks.
        /// </summary>
        private int m_nTicks;
        /// <summary>
        /// Countdown in ticks, set by requestTotalDeviceRefreshAfterDelay; -1 after construction.
        /// </summary>
        private int m_nTicksCountdownToTotalDeviceRefresh;
        /// <summary>
        /// Request sequence counter. It is incremented once per request call and wraps from 65535
        /// to 0 because it is a ushort.
        /// </summary>
        private ushort m_sequence;
        private IContainer components;
        private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// Returns a new list filled under the lock, so callers can enumerate it while the event
        /// handlers or the refresh change the underlying list.
        /// </summary>
        public List<UsbPrDevice> UsbPrDeviceList
        {
            get 
            {
                List<UsbPrDevice> result = new List<UsbPrDevice>();
                lock (m_listDevicesLastKnown)
                {
                    foreach (UsbPrDevice dev in m_listDevicesLastKnown)
                    {
                        result.Add(dev);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Guards m_usbDeviceList and every endpoint transfer that sendPacket and recvPacket make
        /// through it.
        /// </summary>
        internal object m_lockUsbDeviceList = new object();

        /// <summary>
        /// Rebuilds a UsbPrDevice from each CyUSBDevice's vendor ID, product ID and serial number
        /// and compares its DevHashCode. It returns the first match, or null when none matches;
        /// non-Cypress entries are skipped.
        /// </summary>
        private CyUSBDevice getCyUSBDeviceByDevHashCode(int devHashCode)
        {
            CyUSBDevice result = null;
            lock(m_lockUsbDeviceList)
            {
                foreach (USBDevice thingy in m_usbDeviceList)
                {
                    if (thingy is CyUSBDevice)
                    {
                        UsbPrDevice devProbe = new UsbPrDevice(thingy.VendorID, thingy.ProductID, thingy.SerialNumber);
                        if (devProbe.DevHashCode == devHashCode)
                        {
                            result = (CyUSBDevice)thingy;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Both tests must pass: the vendor ID must be in VendorID_List and the product ID must be
        /// a key of ProductID_Dictionary, whose value serves as the type name in log messages.
        /// </summary>
        private bool filterVendorIdAndProductId(int vendorId, int productId)
        {
            bool result = (m_jsrSimple.Options.VendorID_List.Contains(vendorId) &&
                m_jsrSimple.Options.ProductID_Dictionary.ContainsKey(productId));
            return result;
        }

        /// <summary>
        /// Reconciles m_listDevicesLastKnown with the library list and returns true when any device
        /// came or went. Gone devices are counted first against the current library list, then the
        /// list is optionally replaced, new devices are counted, and on a change the known list is
        /// rebuilt from scratch from the library list.
        /// </summary>
        private bool refreshDevicesList(bool bDisposeAndReallocate)
        {
            bool bDevicesChanged = false;
            int nDevicesGone = 0;
            int nDevicesCome = 0;
            string deviceTypeName = String.Empty;
            //
            // For each device ID in the known list, make sure it is still present otherwise
            // we count it as a device that has left the system.
            List<UsbPrDevice> listNow;

            // The snapshot lets getCyUSBDeviceByDevHashCode take m_lockUsbDeviceList below without
            // holding the known-list lock at the same time.
            lock (m_listDevicesLastKnown)
            {
                //  make a copy of the known devices list
                listNow = new List<UsbPrDevice>(m_listDevicesLastKnown);
            }

            foreach (UsbPrDevice devTmp in listNow)
            {
                // This check runs before any reallocation, so it compares the known devices
                // against the list as it was before this refresh.
                if (null == getCyUSBDeviceByDevHashCode(devTmp.DevHashCode))
                {
                    // count devices that where on the list that are not on the device list now.
                    JSRDotNET_Logger.logstrDefault("FormCyUSB.refreshDevicesList() noticed device is now missing.  Hashcode: " + devTmp.DevHashCode);
                    nDevicesGone++;
                }
            }

            {   // begin lock
                lock (m_lockUsbDeviceList)
                {
                    if (bDisposeAndReallocate)
                    {
                        JSRDotNET_Logger.logstrDefault("FormCyUSB.refreshDevicesList() disposing the USBDeviceList and asking for a fresh copy");

                        // why?  the Cypress interface wrapper (cs_interface_wrapper.cs)
                        // has a feature called "StopList" that keeps copies of USBDeviceList.  Not sure why, but I 
                        // do know they keep getting appended to so making a new list seems to keep us from running out of memory.
                        m_usbDeviceList.Dispose();
                        // The new list has to be rewired at once, because the old list's event
                        // subscriptions went away with it.
                        m_usbDeviceList = new USBDeviceList(CyConst.DEVICES_CYUSB);

                        // Re hookup the device attach and detach events.
                        m_usbDeviceList.DeviceAttached += m_handlerDeviceAttached = new EventHandler(usbDevices_DeviceAttached);
                        m_usbDeviceList.DeviceRemoved += m_handlerDeviceDetached = new EventHandler(usbDevices_DeviceRemoved);
                    }

                    foreach (USBDevice usbDev in m_usbDeviceList)
                    {
                        // The filter and the type test together decide membership; the dictionary
                        // index on the next line relies on the filter having confirmed the key.
                        if (filterVendorIdAndProductId(usbDev.VendorID, usbDev.ProductID) &&
                            usbDev is CyUSBDevice)
                        {
                            deviceTypeName = m_jsrSimple.Options.ProductID_Dictionary[usbDev.ProductID];
                            UsbPrDevice devTmp = new UsbPrDevice(usbDev.VendorID, usbDev.ProductID, usbDev.SerialNumber);
                            bool bAlreadyOnList = false;
                            // Taken while m_lockUsbDeviceList is already held, so the nesting here
                            // is the device-list lock outside and the known-list lock inside.
                            lock (m_listDevicesLastKnown)
                            {
                                // List.Contains uses UsbPrDevice equality, so the freshly built
                                // probe matches an entry only under that equality.
                                bAlreadyOnList = m_listDevicesLastKnown.Contains(devTmp);
                            }
                            if (!bAlreadyOnList)
                            {
                                // count devices that are in the usb device list that are not what we think is in the device list.
                                JSRDotNET_Logger.logstrDefault(deviceTypeName + " FormCyUSB.refreshDevicesList() noticed new device that" +
                                    " wasn't there before.  Hashcode: " + devTmp.DevHashCode);
                                nDevicesCome++;
                            }
                        }
                    }   // foreach(USBDevice usbDev in m_usbDeviceList)
                }       //lock (m_lockUsbDeviceList)
            }   //end of lock

            // Example: one device unplugged and another plugged in gives nDevicesGone 1 and
            // nDevicesCome 1, so the result is true; an unchanged set gives 0 and 0, so the known
            // list is left alone.
            bDevicesChanged = (nDevicesCome != 0 || nDevicesGone != 0);
            if (bDevicesChanged)
            {
                // Lock the m_listDevicesLastKnown while we rebuild it.
                lock (m_listDevicesLastKnown)
                {
                    // The known list is cleared and refilled rather than patched, so after this
                    // block it mirrors the filtered library list exactly.
                    m_listDevicesLastKnown.Clear();

                    //
                    // now repopulate the lastknown list.
                    foreach (USBDevice usbDev in m_usbDeviceList)
                    {
                        if (filterVendorIdAndProductId(usbDev.VendorID, usbDev.ProductID) &&
                            usbDev is CyUSBDevice)
                        {
                            deviceTypeName = m_jsrSimple.Options.ProductID_Dictionary[usbDev.ProductID];
                            UsbPrDevice devTmp = new UsbPrDevice(usbDev.VendorID, usbDev.ProductID, usbDev.SerialNumber);

                            JSRDotNET_Logger.logstrDefault(deviceTypeName + " FormCyUSB.refreshDevicesList() noticed new device that" +
                                " wasn't there before.  Hashcode: " + devTmp.DevHashCode);

                            m_listDevicesLastKnown.Add(devTmp);
                        }
                    }   // foreach(USBDevice usbDev in m_usbDeviceList)

                    //  end of lock (m_listDevicesLastKnown)
                }
            }

            JSRDotNET_Logger.logstrDefault("FormCyUSB.refreshDeviceList() exitting");
            return bDevicesChanged;
        } // refreshDevicesList()


        /// <summary>
        /// Creates the event and the known list, builds the form with timer1, then opens the
        /// library list and wires its events. The timer is enabled only after both lists exist, so
        /// the first tick can safely refresh them.
        /// </summary>
        public FormCyUSB(JSR_Simple jsrSimple)
        {
            JSRDotNET_Logger.logstrSignificant("FormCyUSB() Constructor");
            m_jsrSimple = jsrSimple;

            m_evtAttachOrDetach = new AutoResetEvent(false);
            m_listDevicesLastKnown = new List<UsbPrDevice>();

            // Set before InitializeComponent so the form never appears as a normal window.
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            InitializeComponent();

            m_usbDeviceList = new USBDeviceList(CyConst.DEVICES_CYUSB);
            m_usbDeviceList.DeviceAttached += m_handlerDeviceAttached = new EventHandler(usbDevices_DeviceAttached);
            m_usbDeviceList.DeviceRemoved += m_handlerDeviceDetached = new EventHandler(usbDevices_DeviceRemoved);
            timer1.Enabled = true;
            m_flagInTimerTick = 0;
            m_nTicks = 0;
            // A negative countdown means no delayed total refresh has been asked for.
            m_nTicksCountdownToTotalDeviceRefresh = -1;

            // prime the event so we initially populate the m_listDevicesLastKnown
            m_evtAttachOrDetach.Set();
        }

        /// <summary>
        /// Filters on the event's vendor and product IDs, removes the matching entry from the known
        /// list, and calls the JSR_Simple handlers only if an entry was actually removed, so a
        /// repeat or unknown removal triggers nothing.
        /// </summary>
        private void usbDevices_DeviceRemoved(object sender, EventArgs e)
        {
            bool bDeviceForUs = false;
            USBEventArgs evt = null;

            if (e is USBEventArgs)
            {
                evt = (USBEventArgs)e;
                // The same two tests as filterVendorIdAndProductId, written out inline with casts
                // to int.
                bDeviceForUs = m_jsrSimple.Options.VendorID_List.Contains((int)evt.VendorID) &&
                    m_jsrSimple.Options.ProductID_Dictionary.ContainsKey((int)evt.ProductID);
            }

            string isForUs = (bDeviceForUs ? "removing" : "ignoring because of");
            JSRDotNET_Logger.logstrSignificant(String.Format("FormCyUSB.usbDevices_DeviceRemoved() evt {0} Vend,Prod id: 0x{1:x4}, 0x{2:x4} sernum: {3}",
                isForUs, evt.VendorID, evt.ProductID, evt.SerialNum));

            // ** IF THIS IS ONE OF OUR DEVICES
            if (bDeviceForUs)
            {
                // Remove the device from our list of devices known about.
                bool bRemovedDev = false;
                lock (m_listDevicesLastKnown)
                {
                    // The probe is built from the event's IDs and serial number so that the
                    // equality used by Contains and Remove lines up with the entries the refresh
                    // added.
                    UsbPrDevice devTmp = new UsbPrDevice(evt.VendorID, evt.ProductID, evt.SerialNum);
                    if (m_listDevicesLastKnown.Contains(devTmp))
                    {
                        JSRDotNET_Logger.logstrSignificant("FormCyUSB.usbDevices_DeviceRemoved() removing '" + evt.SerialNum + "' from m_listDevicesLastKnown");
                        m_listDevicesLastKnown.Remove(devTmp);
                        bRemovedDev = true;
                    }
                    else
                    {
                        JSRDotNET_Logger.logstrSignificant("FormCyUSB.usbDevices_DeviceRemoved() not removing '" + evt.SerialNum +
                            "' because not in m_listDevicesLastKnown");
                    }   //m_listDevicesLastKnown.Contains()
                }   //lock (m_listDevicesLastKnown)

                // ** IF WE REMOVED A DEVICE FROM OUR LIST, HANDLE THAT ATTACH DETACHMENT
                if (bRemovedDev)
                {
                    JSRDotNET_Logger.logstrSignificant("FormCyUSB.usbDevices_DeviceRemoved() calling preHandleDevAttachDetach() '" + evt.SerialNum + "'");
                    // The handlers run after the lock is released, so they can read
                    // UsbPrDeviceList without blocking on this method.
                    m_jsrSimple.preHandleDeviceAttachDetach();
                    JSRDotNET_Logger.logstrSignificant("FormCyUSB.usbDevices_DeviceRemoved() calling handleDevAttachDetach() '" + evt.SerialNum + "'");
                    m_jsrSimple.handleDeviceAttachDetach();
                }   //if (bRemovedDev)
            }   //if (bDeviceForUs)
        }

        /// <summary>
        /// The mirror of usbDevices_DeviceRemoved: it adds a filtered device that is not yet known
        /// and runs the JSR_Simple handlers only when the add actually happened, so repeated attach
        /// events for one device run them once.
        /// </summary>
        private void usbDevices_DeviceAttached(object sender, EventArgs e)
        {
            bool bDeviceForUs = false;
            USBEventArgs evt = null;

            if (e is USBEventArgs)
            {
                evt = (USBEventArgs)e;
                bDeviceForUs = filterVendorIdAndProductId(evt.VendorID, evt.ProductID);
            }

            string isForUs = (bDeviceForUs ? "accepted" : "rejected because of");
            JSRDotNET_Logger.logstrSignificant(String.Format("FormCyUSB.usbDevices_DeviceAttached() evt {0} Vend,Prod id: 0x{1:x4}, 0x{2:x4} sernum: {3}",
                isForUs, evt.VendorID, evt.ProductID, evt.SerialNum));
            // ** IF THIS DEVICE IS FOR US
            if (bDeviceForUs)
            {
                // ** IF IT'S NOT ON THE LIST OF DEVICES WE KNOW ABOUT
                bool bAddedDev = false;
                UsbPrDevice devTmp = new UsbPrDevice(evt.VendorID, evt.ProductID, evt.SerialNum);
                lock (m_listDevicesLastKnown)
                {
                    // The duplicate check and the add happen under a single lock, so a timer
                    // refresh cannot add the same device in between.
                    if (!m_listDevicesLastKnown.Contains(devTmp))
                    {
                        JSRDotNET_Logger.logstrSignificant("FormCyUSB.usbDevices_DeviceAttached() adding " + evt.SerialNum +
                            " to m_listDevicesLastKnown");
                        // ** ADD THE DEVICE TO THE LIST OF DEVICES WE HAVE ATTACHED
                        m_listDevicesLastKnown.Add(devTmp);
                        bAddedDev = true;
                    }
                    else
                    {
                        JSRDotNET_Logger.logstrSignificant("FormCyUSB.usbDevices_DeviceAttached() NOT ADDING because " + evt.SerialNum + " already in list.");
                    }
                }   //lock (m_listDevicesLastKnown)

                if (bAddedDev)
                {
                    // don't need to call refresh device list because when the new device arrives, it generates a windows event that
                    // causes the 'DeviceArrived' event that gets us here to fire.
                    JSRDotNET_Logger.logstrSignificant("FormCyUSB.usbDevices_DeviceAttached() calling preHandleDevAttachDetach() '" + evt.SerialNum + "'");
                    m_jsrSimple.preHandleDeviceAttachDetach();
                    JSRDotNET_Logger.logstrSignificant("FormCyUSB.usbDevices_DeviceAttached() calling handleDevAttachDetach() '" + evt.SerialNum + "'");
                    m_jsrSimple.handleDeviceAttachDetach();
                }   //if( bAddedDev )
            }   //if (bDeviceForUs)
        }

        /// <summary>
        /// Stops the timer first so no tick can refresh the list while it is being torn down, then
        /// detaches the stored handlers and disposes the library list. Dispose also calls it with a
        /// null argument, which it never reads.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            JSRDotNET_Logger.logstrSignificant("FormCyUSB.Form1_FormClosed()");
            timer1.Enabled = false;
            m_usbDeviceList.DeviceAttached -= m_handlerDeviceAttached;
            m_usbDeviceList.DeviceRemoved -= m_handlerDeviceDetached;

            m_usbDeviceList.Dispose();
        }

        /// <summary>
        /// Converts milliseconds to timer ticks, rounding down and adding one. Example: 100 ms at a
        /// 25 ms interval gives 1 + 4 = 5 ticks; 10 ms gives 1 + 0 = 1 tick.
        /// </summary>
        private void requestTotalDeviceRefreshAfterDelay(int nMsecDelay)
        {
            m_nTicksCountdownToTotalDeviceRefresh = 1 + (nMsecDelay / timer1.Interval);
        }

        /// <summary>
        /// Each tick checks the attach/detach event without blocking; if it was set, it does a full
        /// refresh with reallocation and, on a change, runs the JSR_Simple handlers. Statistics are
        /// dumped on every such tick and every 7500 ticks, which is 7500 × 25 ms = 187.5 s.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Increment and decrement pair on every path, so a tick that arrives while another is
            // still inside the body only adjusts the counter and leaves.
            if (1 == Interlocked.Increment(ref m_flagInTimerTick))
            {
                bool bWaitOneResult = m_evtAttachOrDetach.WaitOne(0); /* make it non blocking */
                /* and see if it came on.  if it did, it means there was an attach or detach event. */
                if (bWaitOneResult)
                {
                    bool bDevicesChanged = refreshDevicesList(true);
                    if (bDevicesChanged)
                    {
                        JSRDotNET_Logger.logstrSignificant("FormCyUSB.timer1_Tick() detected a device was attached or removed");
                        try
                        {
                            m_jsrSimple.preHandleDeviceAttachDetach();
                            m_jsrSimple.handleDeviceAttachDetach();
                        }
                        catch (Exception e1)
                        {
                            // Exception.Message can be null for some exception types; substituting
                            // "(null)" keeps the string concatenation readable.
                            string errMsg = (e1.Message == null) ? "(null)" : e1.Message;
                            string msg = "Error: FormCyUSB.timer1_Tick() exception of type '" + e1.GetType().ToString() +
                                " occurred while handling device attach/detach.  Msg: " + errMsg;
                            JSRDotNET_Logger.logException(e1, msg);
                            m_jsrSimple.m_strLastError = msg;
                            JSRDotNET_Logger.logstrSignificant(msg);
                            // disable the timer to avoid an endless loop.. we have to go through this block
                            // to reset the m_evtAttachOrDetach event, which needs to be outside of try... 
                            // but would also shut down if we keep trying it.
                            timer1.Enabled = false;
                        }
                    }   //if (refreshDevicesList())
                }   //if (bWaitOneResult )

                // m_nTicks is 0 on the first tick, so statistics are dumped once right at start-up
                // as well.
                if (bWaitOneResult || ((m_nTicks % 7500) == 0))
                {
                    UsbPrStats.dumpToLoggie();
                }   //if (bWaitOneResult || ((m_nTicks % 7500 ) == 0))

                m_nTicks++;
            }   //if (1 == Interlocked.Increment( ref m_flagInTimerTick))
            Interlocked.Decrement(ref m_flagInTimerTick);
        }

        /// <summary>
        /// Serializes the message into a 64-byte buffer, finds the device whose rebuilt DevHashCode
        /// matches, and writes the buffer to its bulk OUT endpoint while holding the device-list
        /// lock. A missing device or a short or failed write throws UsbIOException, after recording
        /// m_strLastError and, for write failures, a TRANSACTION_FAILED warning.
        /// </summary>
        private void sendPacket(PPMsg msgToSend, int iDevHashCode)
        {
            CyUSBDevice intfc = null;
            bool fStatus = false;
            int bytesWritten = 0;
            UsbPrDevice dev = null;

            //
            // Send the packet to the device.
            //
            byte[] buf = new byte[64];
            msgToSend.fillPacket( ref buf );

            // NI-21332 support.  Allow user setable fraction of packets to be corrupted.
            if( ( 0 < m_jsrSimple.m_iPercentPacketsToCorrupt ) && ( g_random.Next(100) < m_jsrSimple.m_iPercentPacketsToCorrupt ) )
            {
                //
                // corrupt the signature.
                buf[0] = (byte)'B';
                buf[1] = (byte)'A';
                buf[2] = (byte)'D';
                buf[3] = (byte)'!';
            }   //if( ( 0 < m_jsrSimple.m_iPercentPacketsToCorrupt ) && ( g_random.Next(100) < m_jsrSimple.m_iPercentPacketsToCorrupt ) )
                
            // XferData takes the count by reference: in goes the length to send, and out comes the
            // number of bytes actually written.
            bytesWritten = buf.Length;
            // The sequence is read big-endian from bytes 12 and 13 for the log line only. Example:
            // buf[12] 0x01 and buf[13] 0x02 give 0x0102.
            UInt16 sequence = (UInt16)((buf[12] << 8) | buf[13]);

            // lock the usb device list.. not sure if this is the best approach.  The idea being
            // that any access to the usb endpoint should be protected.
            lock (m_lockUsbDeviceList)
            {
                foreach (USBDevice usbdev in m_usbDeviceList)
                {
                    if (usbdev is CyUSBDevice)
                    {       //if(usbdev is CyUSBDevice)
                        CyUSBDevice tintfc = (CyUSBDevice)usbdev;
                        // The loop breaks right after a match, so when a device is found dev still
                        // refers to it and supplies the serial number used in the error messages
                        // below.
                        dev = new UsbPrDevice(usbdev.VendorID, usbdev.ProductID, usbdev.SerialNumber);
                        if (dev.DevHashCode == iDevHashCode)
                        {
                            intfc = tintfc as CyUSBDevice;
                            break;
                        }   //if(dev.DevHashCode == iDevHashCode)
                    }   //if(usbdev is CyUSBDevice)
                }   //foreach( USBDevice usbdev in m_usbDeviceList )

                if (intfc == null)
                {
                    m_jsrSimple.m_strLastError = "FormCyUSB.sendPacket() Device Not Found";
                    throw new UsbIOException(m_jsrSimple.m_strLastError);
                }

                //
                // Send the packet.
                //
                JSRDotNET_Logger.logstrVerbose("sendPacket(" + iDevHashCode + ") [0]:0x" + buf[0].ToString("x2") +
                    " cmd:0x" + buf[4].ToString("x2") + " bP:0x" + buf[6].ToString("x2") + " wP:0x" + sequence.ToString("x4"));
                // The transfer stays inside the lock, so no refresh can dispose the list or the
                // device while the write is in progress.
                fStatus = ((CyUSBEndPoint)intfc.BulkOutEndPt).XferData(ref buf, ref bytesWritten);
            }   //lock(m_lockUsbDeviceList)

            //
            // check for what we wrote to the device.
            //
            if ((!fStatus) || (bytesWritten != buf.Length))
            {
                m_jsrSimple.incrementStatsProperty(JSR_PropertyIDEnum.JSR_ID_InstrumentNumUsbExceptions, iDevHashCode);
                if (!fStatus)
                {
                    m_jsrSimple.m_strLastError = "FormCyUSB.sendPacket() Usb Device '" + dev.SerialNumber + "' Driver Write Fail because endpt" +
                        " xfer returned false.";
                    m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.TRANSACTION_FAILED, iDevHashCode, m_jsrSimple.m_strLastError);
                    throw new UsbIOException( m_jsrSimple.m_strLastError );
                }
                else
                {
                    m_jsrSimple.m_strLastError = "FormCyUSB.sendPacket() Usb Device '" + dev.SerialNumber + "' Driver Write Fail" +
                        " because endpt xfer indicated nBytesWritten not 64: " + bytesWritten;
                    m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.TRANSACTION_FAILED, iDevHashCode, m_jsrSimple.m_strLastError);
                    throw new UsbIOException(m_jsrSimple.m_strLastError);
                }
            }   //if( !fStatus || bytesWritten != buf.Length )
            // The global counter and the per-device statistic are both updated only after a
            // complete 64-byte write.
            UsbPrStats.m_nPacketsSent++;
            m_jsrSimple.incrementStatsProperty(JSR_PropertyIDEnum.JSR_ID_InstrumentNumPacketsSent, iDevHashCode);
        }

        //
        // Return the 64 byte message packet read from the device.
        //
        private byte[] recvPacket(int iDevHashCode)
        {
            CyUSBDevice intfc = null;
            bool fStatus = false;
            UsbPrDevice dev = null;

            int bytesRead = 0;
            byte[] buf = new byte[64];
            bytesRead = buf.Length;

            // lock the usb device list.. not sure if this is the best approach.  The idea being
            // that any access to the usb endpoint should be protected.
            lock (m_lockUsbDeviceList)
            {
                foreach (USBDevice usbdev in m_usbDeviceList)
                {
                    if (usbdev is CyUSBDevice)
                    {       //if(usbdev is CyUSBDevice)
                        CyUSBDevice tintfc = (CyUSBDevice)usbdev;
                        dev = new UsbPrDevice(usbdev.VendorID, usbdev.ProductID, usbdev.SerialNumber);
                        if (dev.DevHashCode == iDevHashCode)
                        {
                            intfc = tintfc as CyUSBDevice;
                            break;
                        }   //if(dev.DevHashCode == iDevHashCode)
                    }   //if(usbdev is CyUSBDevice)
                }   //foreach( USBDevice usbdev in m_usbDeviceList )

                if (intfc == null)
                {
                    // Unlike the write path, this case throws without setting m_strLastError or
                    // raising a warning.
                    throw new UsbIOException("FormCyUSB.recvPacket() Device Not Found");
                }

                fStatus = ((CyUSBEndPoint)intfc.BulkInEndPt).XferData(ref buf, ref bytesRead);
            }   //lock(m_lockUsbDeviceList)

            //
            // check for packet read.
            //
            if ((!fStatus) || (bytesRead != buf.Length))
            {
                m_jsrSimple.incrementStatsProperty(JSR_PropertyIDEnum.JSR_ID_InstrumentNumUsbExceptions, iDevHashCode);
                if (!fStatus)
                {
                    m_jsrSimple.m_strLastError = "FormCyUSB.recvPacket() Usb Device '" + dev.SerialNumber + "' Driver Read Fail because" +
                        " endpt xfer returned false";
                    m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.TRANSACTION_FAILED, iDevHashCode, m_jsrSimple.m_strLastError);
                    throw new UsbIOException( m_jsrSimple.m_strLastError );
                }
                else
                {
                    m_jsrSimple.m_strLastError = "FormCyUSB.recvPacket() Usb Device '" + dev.SerialNumber +
                        "' Driver Read Fail because nBytesRead was not 64: " + bytesRead;
                    m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.TRANSACTION_FAILED, iDevHashCode, m_jsrSimple.m_strLastError);
                    throw new UsbIOException(m_jsrSimple.m_strLastError);
                }
            }   //if( !fStatus || bytesRead != buf.Length )

            UsbPrStats.m_nPacketsRcvd++;
            m_jsrSimple.incrementStatsProperty(JSR_PropertyIDEnum.JSR_ID_InstrumentNumPacketsRcvd, iDevHashCode);
            UInt16 sequence = (UInt16)((buf[12] << 8) |
                buf[13]);
            JSRDotNET_Logger.logstrVerbose("recvPacket(" + iDevHashCode + ") [0]:0x" + buf[0].ToString("x2") +
                " cmd:0x" + buf[4].ToString("x2") + " bP:0x" + buf[6].ToString("x2") + " wP:0x" + sequence.ToString("x4"));

            // Each successful read therefore takes at least 15 ms, which sets the pace of the
            // retry loops in the request methods.
            System.Threading.Thread.Sleep(15);

            return buf;
        }

        /// <summary>
        /// Performs two reads and throws away what they return. Any failed read throws out of this
        /// method; otherwise it spends at least 5 + 15 + 5 + 15 + 15 = 55 ms sleeping.
        /// </summary>
        public void clearUsbDataPath(int iDevHashCode)
        {
            JSRDotNET_Logger.logstrDefault("FormCyUSB.clearUsbDataPath(" + iDevHashCode + ") called");
            System.Threading.Thread.Sleep(5);
            recvPacket(iDevHashCode);
            System.Threading.Thread.Sleep(5);
            recvPacket(iDevHashCode);
            System.Threading.Thread.Sleep(15);
            JSRDotNET_Logger.logstrDefault("FormCyUSB.clearUsbDataPath(" + iDevHashCode + ") exitting");
        }

        //
        // Fetch the firmware version from the USB circuit.
        static private Random g_random = new Random();
        /// <summary>
        /// Sends GETINFO with the fixed usFPGAVERSEQ sequence and accepts the first valid reply
        /// that echoes both that sequence and the command. The result is "1.bParam.wParam", so
        /// bParam 3 and wParam 12 give "1.3.12". After five sends without a match it returns
        /// "(unknown)" rather than throwing, but a send or read failure still throws.
        /// </summary>
        public string getPSoCFirmwareVersion(int iDevHashCode)
        {
            string result = "(unknown)";
            UInt16 wParam = 0;
            UInt16 bParam = 0;
            bool fStatus = false;

            int nSendRetries = 0;
            m_sequence++;
            // The post-increment lets nSendRetries take the values 0 to 4 in the test, so there
            // are at most five sends, each followed by up to five reads: 25 reads in all.
            while (!fStatus && nSendRetries++ < 5)
            {
                PPMsg msgToSend = new PPMsg(PPMsg.PPMsgCMD.PPMSGCMD_GETINFO, 0, 0, 0, usFPGAVERSEQ);

                sendPacket(msgToSend, iDevHashCode);

                int nRecvRetries = 0;
                fStatus = false;
                while (!fStatus && nRecvRetries++ < 5)
                {
                    byte[] rbuf = recvPacket(iDevHashCode);
                    PPMsg getInfoResponse = null;
                    if (!PPMsg.isValidPacket(rbuf))
                    {
                        // An invalid packet whose first byte is zero is skipped without a warning;
                        // any other invalid packet raises CORRUPTED_PACKET_RCVD.
                        if (rbuf[0] != 0)
                        {
                            m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.CORRUPTED_PACKET_RCVD, iDevHashCode, "Received corrupted reply packet from device");

                        }   //if( rbuf[0] != 0 )
                    }   //if (!PPMsg.isValidPacket(rbuf))
                    else
                    {

                        getInfoResponse = new PPMsg(rbuf);
                        if (getInfoResponse.wSequence == usFPGAVERSEQ &&
                            getInfoResponse.cmdCode == (byte)PPMsg.PPMsgCMD.PPMSGCMD_GETINFO)
                        {
                            fStatus = true;
                            wParam = getInfoResponse.wParam;
                            bParam = (ushort)getInfoResponse.bParam;
                            result = String.Format("1.{0}.{1}", bParam, wParam);
                        }
                        else
                        {
                            m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.CORRUPTED_PACKET_RCVD, iDevHashCode, "Received reply packet from device" +
                                " with unexpected cmd type or sequence number.");
                        }   //else( getInfoResponse.wSequence != 
                    }   //else( packetReadIsGood )
                }   //while( !fStatus && nRecvRetries++ < 5 )
            }   //while( !fStatus && nSendRetries++ < 5 )
            return result;
        }

        /// <summary>
        /// Follows the same send and poll pattern as getPSoCFirmwareVersion, with the TEMPERATURE
        /// command and its fixed sequence number. It returns the reply's raw wParam, or -1 when no
        /// matching reply arrives in five sends; transfer failures still throw.
        /// </summary>
        public int getCurrentTemperature(int iDevHashCode)
        {
            int wParam = -1;
            bool fStatus = false;
            int nSendRetries = 0;
            m_sequence++;
            while (!fStatus && nSendRetries++ < 5)
            {
                PPMsg msgToSend = new PPMsg(PPMsg.PPMsgCMD.PPMSGCMD_TEMPERATURE, 0, 0, 0, c_usTEMPERATURE_SEQUENCE_NUM);
                sendPacket(msgToSend, iDevHashCode);
                int nRecvRetries = 0;
                fStatus = false;
                while (!fStatus && nRecvRetries++ < 5)
                {
                    byte[] rbuf = recvPacket(iDevHashCode);
                    PPMsg getInfoResponse = null;
                    if (!PPMsg.isValidPacket(rbuf))
                    {
                        if (rbuf[0] != 0)
                        {
                            m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.CORRUPTED_PACKET_RCVD, iDevHashCode, "Received corrupted reply packet from device");

                        }   //if( rbuf[0] != 0 )
                    }   //if (!PPMsg.isValidPacket(rbuf))
                    else
                    {

                        getInfoResponse = new PPMsg(rbuf);
                        if (getInfoResponse.wSequence == c_usTEMPERATURE_SEQUENCE_NUM &&
                            getInfoResponse.cmdCode == (byte)PPMsg.PPMsgCMD.PPMSGCMD_TEMPERATURE)
                        {
                            fStatus = true;
                            wParam = (int)getInfoResponse.wParam;
                        }
                        else
                        {
                            m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.CORRUPTED_PACKET_RCVD, iDevHashCode, "Received reply packet from device" +
                                " with unexpected cmd type or sequence number.");

                        }   //else( getInfoResponse.wSequence != 
                    }   //else( packetReadIsGood )
                }   //while( !fStatus && nRecvRetries++ < 5 )
            }   //while( !fStatus && nSendRetries++ < 5 )

            return wParam;
        }

        /// <summary>
        /// Sends an SPITEST message carrying the register number and value, and returns the reply's
        /// wParam. The reply must echo m_sequence, which is incremented once per call and reused on
        /// every resend, so a late reply to an earlier call is rejected. regnum is cast to a byte
        /// and value to a UInt16, so 0x12345 goes out as 0x2345.
        /// </summary>
        public int accessFpgaRegister(int regnum, int value, int iDevHashCode)
        {
            int read32 = 0;

            bool fStatus = false;

            int nSendRetries = 0;
            m_sequence++;
            while (!fStatus && nSendRetries++ < 5)
            {
                PPMsg msgToSend = new PPMsg(PPMsg.PPMsgCMD.PPMSGCMD_SPITEST, (byte)regnum,
                    (UInt16)value, 0, m_sequence);


                sendPacket(msgToSend, iDevHashCode);
                int nRecvRetries = 0;
                fStatus = false;
                while (!fStatus && nRecvRetries++ < 5)
                {
                    byte[] rbuf = recvPacket(iDevHashCode);
                    PPMsg getInfoResponse = null;
                    if (!PPMsg.isValidPacket(rbuf))
                    {
                        if (rbuf[0] != 0)
                        {
                            m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.CORRUPTED_PACKET_RCVD, iDevHashCode, "Received corrupted reply packet from device");

                        }   //if( rbuf[0] != 0 )
                    }   //if (!PPMsg.isValidPacket(rbuf))
                    else
                    {

                        getInfoResponse = new PPMsg(rbuf);
                        // The explicit UInt16 cast matches the message's 16-bit sequence field
                        // even after m_sequence wraps from 65535 to 0.
                        if (getInfoResponse.wSequence == (UInt16)m_sequence && getInfoResponse.cmdCode == (byte)PPMsg.PPMsgCMD.PPMSGCMD_SPITEST)
                        {
                            fStatus = true;
                            read32 = (int)getInfoResponse.wParam;
                        }
                        else
                        {
                            m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.CORRUPTED_PACKET_RCVD, iDevHashCode, "Received reply packet from device" +
                                " with unexpected cmd type or sequence number.");
                        }   //else( getInfoResponse.wSequence != 
                    }   //else( packetReadIsGood )
                }   //while( !fStatus && nRecvRetries++ < 5 )
                // Each send whose five reads all fail counts as one retry in the warning event,
                // the global counter and the per-device statistic.
                if (!fStatus)
                {
                    m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.TRANSACTION_RETRY, iDevHashCode, "Failed to find reply after 5 reads");
                    JSRDotNET_Logger.logstrSignificant("Warning: FormCyUSB.accessFpgaRegister() failed to find reply after 5 reads." +
                        "  nSendRetries: " + nSendRetries);
                    UsbPrStats.m_nSendRetries++;
                    m_jsrSimple.incrementStatsProperty(JSR_PropertyIDEnum.JSR_ID_InstrumentNumUsbRetries, iDevHashCode);
                }   //if( !fStatus )
            }   //while( !fStatus && nSendRetries++ < 5 )
            if (!fStatus)
            {
                string readwrite = "read";
                // The error text calls the access a read when bit 0x80 of regnum is set and a
                // write when it is clear; for example, 0x85 logs "read" and 0x05 logs "write".
                if ((regnum & 0x80) == 0)
                {
                    readwrite = "write";
                }
                string msg = "Fpga Register " + readwrite + " Never got a reply packet.";
                m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.TRANSACTION_FAILED, iDevHashCode, msg);

                throw new UsbIOException(msg);
            }
            return read32;
        }

        /// <summary>
        /// Writes one 32-byte EEPROM block at byte offset blockNumber × 32, so block 3 starts at
        /// offset 96. It throws UsbIOException after five sends without an accepted reply.
        /// </summary>
        public void writeEEPromBlock(int blockNumber, byte[] data, int iDevHashCode)
        {
            byte[] returnData = null;
            byte[] rbuf = null;

            bool fStatus = false;


            int nSendRetries = 0;
            while (!fStatus && nSendRetries++ < 5)
            {
                // The offset is cast to ushort, so block 2048 gives 65536, which wraps to 0. The
                // sequence is 0, so replies are matched by byte count and command only.
                PPMsg msgToSend = new PPMsg(PPMsg.PPMsgCMD.PPMSGCMD_EEPROMWRITE, 0, (ushort)(blockNumber * 32), 0, 0);
                // Copies data.Length bytes into the message's extra bytes; Array.Copy throws if
                // data is longer than that array.
                Array.Copy(data, msgToSend.extraBytes, data.Length);


                sendPacket(msgToSend, iDevHashCode);
                int nRecvRetries = 0;
                fStatus = false;
                while (!fStatus && nRecvRetries++ < 5)
                {
                    rbuf = recvPacket(iDevHashCode);
                    PPMsg getInfoResponse = null;
                    if (!PPMsg.isValidPacket(rbuf))
                    {
                        if (rbuf[0] != 0)
                        {
                            m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.CORRUPTED_PACKET_RCVD, iDevHashCode, "writeEEPromBlock Received" +
                                " corrupted reply packet from device");

                        }   //if( rbuf[0] != 0 )
                    }   //if (!PPMsg.isValidPacket(rbuf))
                    else
                    {

                        getInfoResponse = new PPMsg(rbuf);
                        // A reply counts as an acknowledgement when it carries the EEPROMWRITE
                        // command and a byte count of 32 in wParam.
                        if (getInfoResponse.wParam == 32 && getInfoResponse.cmdCode == (byte)PPMsg.PPMsgCMD.PPMSGCMD_EEPROMWRITE)
                        {
                            fStatus = true;
                            returnData = new byte[32];
                            Array.Copy(getInfoResponse.extraBytes, returnData, 32);
                        }
                        else
                        {
                            m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.CORRUPTED_PACKET_RCVD, iDevHashCode, "writeEEPromBlock Received" +
                                " reply with bad #bytes or cmdCode.");
                        }   //else( getInfoResponse.wSequence != 
                    }   //else( packetReadIsGood )
                }   //while( !fStatus && nRecvRetries++ < 5 )
                if (!fStatus)
                {
                    m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.TRANSACTION_RETRY, iDevHashCode, "writeEEPromBlock() Failed to find reply" +
                        " after 5 reads");
                    JSRDotNET_Logger.logstrSignificant("Warning: FormCyUSB.writeEEPromBlock() failed to find reply after 5 reads.  nSendRetries: " +
                        nSendRetries);
                    UsbPrStats.m_nSendRetries++;
                    m_jsrSimple.incrementStatsProperty(JSR_PropertyIDEnum.JSR_ID_InstrumentNumUsbRetries, iDevHashCode);
                }   //if( !fStatus )
            }   //while( !fStatus && nSendRetries++ < 5 )
            if (!fStatus)
            {
                m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.TRANSACTION_FAILED, iDevHashCode, "writeEEPromBlock failed to get a valid response.");
                throw new UsbIOException("writeEEPromBlock failed to get a valid response");
            }
        }

        /// <summary>
        /// Reads one 32-byte EEPROM block using the same offset, retry and reply rules as
        /// writeEEPromBlock, and returns a new 32-byte array copied from the reply's extra bytes.
        /// It throws rather than returning null when no reply is accepted.
        /// </summary>
        public byte[] readEEPromBlock(int blockNumber, int iDevHashCode)
        {
            byte[] returnData = null;
            byte[] rbuf = null;

            bool fStatus = false;


            int nSendRetries = 0;
            JSRDotNET_Logger.logstrDefault("FormCyUSB.readEEPromBlock( " + blockNumber + ", " + iDevHashCode + " )");
            while (!fStatus && nSendRetries++ < 5)
            {
                PPMsg msgToSend = new PPMsg(PPMsg.PPMsgCMD.PPMSGCMD_EEPROMREAD, 0, (ushort)(blockNumber * 32), 0, 0);
                sendPacket(msgToSend, iDevHashCode);
                int nRecvRetries = 0;
                fStatus = false;
                while (!fStatus && nRecvRetries++ < 5)
                {
                    rbuf = recvPacket(iDevHashCode);
                    PPMsg getInfoResponse = null;
                    if (!PPMsg.isValidPacket(rbuf))
                    {
                        if (rbuf[0] != 0)
                        {
                            m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.CORRUPTED_PACKET_RCVD, iDevHashCode, "readEEPromBlock Received" +
                                " corrupted reply packet from device");

                        }   //if( rbuf[0] != 0 )
                    }   //if (!PPMsg.isValidPacket(rbuf))
                    else
                    {

                        getInfoResponse = new PPMsg(rbuf);
                        if (getInfoResponse.wParam == 32 && getInfoResponse.cmdCode == (byte)PPMsg.PPMsgCMD.PPMSGCMD_EEPROMREAD)
                        {
                            fStatus = true;
                            returnData = new byte[32];
                            Array.Copy(getInfoResponse.extraBytes, returnData, 32);
                        }
                        else
                        {
                            m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.CORRUPTED_PACKET_RCVD, iDevHashCode, "readEEPromBlock Received" +
                                " reply with bad #bytes or cmdCode.");
                        }   //else( getInfoResponse.wSequence != 
                    }   //else( packetReadIsGood )
                }   //while( !fStatus && nRecvRetries++ < 5 )
                if (!fStatus)
                {
                    m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.TRANSACTION_RETRY, iDevHashCode, "readEEPromBlock() Failed to find reply" +
                        " after 5 reads");

                    JSRDotNET_Logger.logstrSignificant("Warning: FormCyUSB.readEEPromBlock() failed to find reply after 5 reads.  nSendRetries: " +
                        nSendRetries);
                    UsbPrStats.m_nSendRetries++;
                    m_jsrSimple.incrementStatsProperty(JSR_PropertyIDEnum.JSR_ID_InstrumentNumUsbRetries, iDevHashCode);
                }   //if( !fStatus )
            }   //while( !fStatus && nSendRetries++ < 5 )
            if (!fStatus)
            {
                m_jsrSimple.notifyUsbWarningEvent(UsbPrWarningEnum.TRANSACTION_FAILED, iDevHashCode, "readEEPromBlock failed to get a valid response.");
                throw new UsbIOException("readEEPromBlock failed to get a valid response");
            }
            return returnData;
        }   //public byte[] readEEPromBlock( int blockNumber, int iDevHashCode )

        /// <summary>
        /// components owns timer1, so disposing the form also disposes the timer. The form is never
        /// shown, so Close only disposes it without FormClosed: the device list is released here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Calling the close handler here detaches the USB events and disposes the library list
            // before components.Dispose disposes timer1.
            if (disposing && components != null)
            {
                Form1_FormClosed(this, null);
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates timer1 inside components with a 25 ms interval, hooks its Tick to timer1_Tick,
        /// and hooks FormClosed to Form1_FormClosed. requestTotalDeviceRefreshAfterDelay divides by
        /// this interval.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Interval = 25;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // FormCyUSB
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(284, 262);
            this.Name = "Form1";
            this.Text = "Form1";
            this.FormClosed += new FormClosedEventHandler(this.Form1_FormClosed);
            this.ResumeLayout(false);
        }
    }
}

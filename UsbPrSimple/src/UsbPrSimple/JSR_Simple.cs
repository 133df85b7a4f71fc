/*
 * Tracks the USB devices the library knows as a numbered channel list and maps API properties onto
 * device registers, EEPROM contents or in-memory values. Open creates a window form that supplies
 * the raw device list and the register, EEPROM, firmware and temperature calls. On a device
 * change, preHandleDeviceAttachDetach compares that list with m_knownDevices and fills two pending
 * queues; handleDeviceAttachDetach then applies them, initialises each new device (default
 * properties, hardware model code, EEPROM image, startup register writes), re-selects the previous
 * channel and notifies the user. The get_/set_Property calls resolve the selected channel's hash
 * code and its property dictionary, then use the stored value or convert it to and from a register
 * bit field. Most shared state is guarded by the monitor on this object, which the nested calls
 * re-enter, and the single instance is reached through getInstance.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CyUSB;
using ValroLio;

using System.Windows.Forms;

using System.Reflection;
using System.Linq;

namespace UsbPrSimple {
    public class JSR_Simple : IJSR_Simple
    {

        #region "hard-coded" values (HARD-CODED-VALUE)
        /// <summary>
        /// updatePropertiesFromEEProm compares the first value of property 2900 read from EEPROM
        /// with this number and reports the wrong-format status on any mismatch.
        /// initPropertyListsCommon puts this same number into the default 2900 entry, so a default
        /// dictionary burned by burnEEProm passes the check.
        /// </summary>
        public const int EEPROM_FORMAT_VERSION = 2;
        public const string DEFAULT_MODEL_NAME = "USB_UNK";
        public const int EEPROM_BIN_SETTINGS_BLK_NUM = 0x3fc;
        /// <summary>
        /// First EEPROM block of the serialized property image. burnEEProm writes from it and
        /// updatePropertiesFromEEProm reads from it, so the writer and reader stay aligned only
        /// while both use this constant.
        /// </summary>
        public const int EEPROM_APIPROPS_START_BLK = 0x000;
        /// <summary>
        /// FPGA register that holds the hardware model code read by resetToDefaultProperties;
        /// initPropertyListsCommon also uses it as the register of property 4020.
        /// </summary>
        internal const int FPGA_REGISTER_HARDWARE_REV = 0x24;
        /// <summary>
        /// Only the low eight bits of the register value and of each hardwareConfigs entry are
        /// compared. For example, a register read of 0x0BFD and the table value 0xFD both reduce to
        /// 0xFD and match.
        /// </summary>
        internal const int HARDWARE_MODEL_MASK = 0xff;
        #endregion


        /// <summary>
        /// Names of the system-wide event handles created in the constructor. Any other instance or
        /// process that opens an event with the same name shares its signalled state.
        /// </summary>
        public const string ATTACH_EVENT_NAME = "LORRAZO_USB_DEVICE_ATTACH_EVENT";
        public const string DETACH_EVENT_NAME = "LORRAZO_USB_DEVICE_DETACH_EVENT";

        /// <summary>
        /// Bytes per EEPROM block. Block counts and offsets in burnByteArrayToEEPROM and
        /// readAPIPropertiesFromEEProm are multiples of this value, and eraseEEProm fills exactly
        /// one block of it.
        /// </summary>
        public const Int32 EEPROM_BLKSZ = 32;

        /// <summary>
        /// The hardware accessors rethrow a UsbIOException only when the selected channel's
        /// exception count is above this number. Up to that count, a read returns the property's
        /// LimitLo and a write is dropped.
        /// </summary>
        private const int MAX_ALLOWED_USB_EXCEPTIONS = 2;

        /// <summary>
        /// Created by Open and closed and set to null by Close. The device list, register, EEPROM,
        /// firmware and temperature paths all go through it, so those paths need Open to have run.
        /// </summary>
        private FormCyUSB m_form = null;
        /// <summary>
        /// Set by Open and cleared by Close. The attach and detach wait handles are signalled only
        /// while it is true.
        /// </summary>
        private bool m_bOpen;
        /// <summary>
        /// A callback set by the user, this callback is fired whenever a control device (usb_pr etc) is inserted or removed from our libraries list.
        /// </summary>
        public Action m_callback;
        /// <summary>
        /// Index into m_listHashCodes of the selected channel, or -1 when none is selected.
        /// handleDeviceAttachDetach resets it whenever the device set changes, and Open and Close
        /// set it back to -1.
        /// </summary>
        private int m_iChannelIndex;
        /// <summary>
        /// Maps a device hash code to its device object. It holds the same keys as m_listHashCodes,
        /// because handleDeviceAttachDetach, Open and Close always add, remove or clear the two
        /// together.
        /// </summary>
        private Dictionary<int, UsbPrDevice> m_knownDevices;
        /// <summary>
        /// Channel order: position i is channel i and holds the hash code used to find that device
        /// in m_knownDevices.
        /// </summary>
        private List<int> m_listHashCodes;
        /// <summary>
        /// Auto-reset named events. handleDeviceAttachDetach signals them after devices are added
        /// or removed while the library is open, so a waiter elsewhere learns of the change.
        /// </summary>
        private EventWaitHandle m_ewhDeviceAttached;
        private EventWaitHandle m_ewhDeviceDetached;

        /// <summary>
        /// private events under the hood, but the the public subscribe / unsubscribe pass
        /// a handler through to the private events so that we get
        /// global / library (all instances of this object instance ..)
        /// callbacks at all times, rather than one per instance of the class
        /// </summary>
        internal event EventHandler OnAttachOrRemove = null;
        /// <summary>
        /// Raised synchronously by handleDeviceAttachDetach when a new device fails to initialise,
        /// and from a worker thread by notifyUsbWarningEvent.
        /// </summary>
        internal event EventHandler OnUsbWarning = null;

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// The constructor is private, so this is the only way to obtain one.
        /// </summary>
        public static IJSR_Simple getInstance()
        {
            if (g_jsrSimple == null)
            {
                g_jsrSimple = new JSR_Simple();
            }
            return g_jsrSimple;
        }

        /// <summary>
        /// The handler is added before the log line runs. A null handler is accepted by +=, but the
        /// log line then calls ToString on it and throws. The log shows only the low 12 bits of the
        /// handler's hash code as four hex digits, for example 0x0abc.
        /// </summary>
        public void SubscribeToAttachOrRemoveEvents(EventHandler handler)
        {
            OnAttachOrRemove += handler;
            JSRDotNET_Logger.logstrSignificant("JSR_Simple.SubscribeToAttachOrRemoveEvents" + "('" + handler.ToString() + " (0x" + (handler.GetHashCode() &(0xfff)).ToString("x4") + "')");
        }
        /// <summary>
        /// Removing a handler that was never added leaves the event unchanged; the same logging as
        /// the subscribe call follows, with the same need for a non-null handler.
        /// </summary>
        public void UnSubscribeToAttachOrRemoveEvents(EventHandler handler)
        {
            OnAttachOrRemove -= handler;
            JSRDotNET_Logger.logstrSignificant("JSR_Simple.UnSubscribeToAttachOrRemoveEvents" + "('" + handler.ToString() + " (0x" + (handler.GetHashCode()&(0xfff)).ToString("x4") + "')");
        }

        /// <summary>
        /// Handlers added here receive EventArgsUsbWarning from two places: the device-init path,
        /// which calls them on the thread handling the device change, and notifyUsbWarningEvent,
        /// which calls them on a worker thread.
        /// </summary>
        public void SubscribeToUsbWarningEvents(EventHandler handler)
        {
            OnUsbWarning += handler;
            JSRDotNET_Logger.logstrSignificant("JSR_Simple.SubscribeToUsbWarningEvents" + "('" + handler.ToString() + " (0x" + (handler.GetHashCode() &(0xfff)).ToString("x4") + "')");
        }
        /// <summary>
        /// Mirrors UnSubscribeToAttachOrRemoveEvents for the warning event.
        /// </summary>
        public void UnSubscribeToUsbWarningEvents(EventHandler handler)
        {
            OnUsbWarning -= handler;
            JSRDotNET_Logger.logstrSignificant("JSR_Simple.UnSubscribeToUsbWarningEvents" + "('" + handler.ToString() + " (0x" + (handler.GetHashCode() &(0xfff)).ToString("x4") + "')");
        }

        #region hardware config data.
        /// <summary>
        /// Pairs a hardware model code with the model it identifies. Only the low byte of iBits is
        /// compared, against the register read in resetToDefaultProperties.
        /// </summary>
        internal struct MODEL_HARDWARE_CONFIG
        {
            public Int32 iBits;
            public KNOWN_MODELS model;

            public MODEL_HARDWARE_CONFIG(Int32 bits, KNOWN_MODELS m)
            {
                iBits = bits;
                model = m;
            }

        }

        /// <summary>
        /// Models that have a model-specific property initializer. resetToDefaultProperties starts
        /// from USB_H and also uses it for any value not listed in its switch.
        /// </summary>
        public enum KNOWN_MODELS { USB_H, USB_L, USB_U };

        /// <summary>
        /// Scanned in order by resetToDefaultProperties, and the first entry whose low byte matches
        /// the hardware register wins. A register whose low byte is none of these leaves the model
        /// from the earlier steps.
        /// </summary>
        MODEL_HARDWARE_CONFIG[] hardwareConfigs = new MODEL_HARDWARE_CONFIG[]{
            new MODEL_HARDWARE_CONFIG(0xfe, KNOWN_MODELS.USB_H), //HARD-CODED-VALUE
            new MODEL_HARDWARE_CONFIG(0xfd, KNOWN_MODELS.USB_U), //HARD-CODED-VALUE
            new MODEL_HARDWARE_CONFIG(0xfc, KNOWN_MODELS.USB_L) //HARD-CODED-VALUE
        };
        #endregion //HW_CONFIG_DATA

        /// <summary>
        /// Vendor / product id options passed to the main Open().
        /// </summary>
        public class OpenOptions
        {
            /// <summary>
            /// Vendor ids passed to Open; exposed read-only through VendorID_List.
            /// </summary>
            private List<Int32> m_listVendorIds;
            /// <summary>
            /// Product id to library name. Keys must be unique, because both constructors fill it
            /// with Dictionary.Add.
            /// </summary>
            private Dictionary<Int32, String> m_dictProductIds;

            public IEnumerable<Int32> VendorID_List
            {
                get
                {
                    return m_listVendorIds;
                }
            }

            public Dictionary<Int32, String> ProductID_Dictionary
            {
                get
                {
                    return m_dictProductIds;
                }
            }

            /// <summary>
            /// productIds and libnames are parallel arrays read at the same index. The loop runs
            /// over libnames, so productIds needs at least that many entries, and a repeated
            /// product id throws ArgumentException.
            /// </summary>
            public OpenOptions(Int32 vendorID, Int32[] productIds, String[] libnames)
            {
                m_listVendorIds = new List<Int32>();
                m_listVendorIds.Add(vendorID);
                m_dictProductIds = new Dictionary<Int32, String>();
                for (Int32 i = 0; i < libnames.Length; i++)
                {
                    m_dictProductIds.Add(productIds[i], libnames[i]);
                }
            }

            /// <summary>
            /// Works like the single-vendor constructor but copies all vendor ids in order;
            /// duplicates in vendorIDs are kept.
            /// </summary>
            public OpenOptions(Int32[] vendorIDs, Int32[] productIds, String[] libnames)
            {
                m_listVendorIds = new List<Int32>();
                m_listVendorIds.AddRange(vendorIDs);
                m_dictProductIds = new Dictionary<Int32, String>();
                for (Int32 i = 0; i < libnames.Length; i++)
                {
                    m_dictProductIds.Add(productIds[i], libnames[i]);
                }
            }
        }

        /// <summary>
        /// Devices present in the form's list but not yet known. preHandleDeviceAttachDetach queues
        /// them, and handleDeviceAttachDetach consumes and clears them.
        /// </summary>
        List<UsbPrDevice> m_listNewDevs = new List<UsbPrDevice>();
        /// <summary>
        /// Hash codes of known devices that are missing from the form's list. They are queued and
        /// consumed the same way as m_listNewDevs.
        /// </summary>
        List<Int32> m_listRemovedDevHashCode = new List<int>();

        /// <summary>
        /// Text of the most recent error. LastError reports a general failure whenever it is
        /// non-empty, and only Open and the LastErrorString setter clear it.
        /// </summary>
        internal String m_strLastError = "";

        /// <summary>
        /// When a device's serial number equals one of these, resetToDefaultProperties takes the
        /// paired model name and initProperties skips the EEPROM read for that device.
        /// </summary>
        private SerialNumberOverride[] m_serialNumberOverrides = new SerialNumberOverride[]
        {
             new SerialNumberOverride("USB_H", "PCU0039"),
             new SerialNumberOverride("USB_L", "PCU0035"),
             new SerialNumberOverride("USB_U", "PCU0040")
         };

        /// <summary>
        /// Hash code of the channel that was selected when preHandleDeviceAttachDetach ran, or -1.
        /// handleDeviceAttachDetach uses it to re-select the same device after the list changes.
        /// </summary>
        int m_iCurChannelHashCode = -1;
        /// <summary>
        /// Index into m_serialNumberOverrides found by the last resetToDefaultProperties call, or
        /// -1. initProperties reads it right after that call, so the two must run in that order.
        /// </summary>
        private int m_iOverride = -1;
        /// <summary>
        /// Register read and written through the JSR_ID_InstrumentDiagRegValue property.
        /// set_PropertyInt32 keeps it in 1..127.
        /// </summary>
        private int m_iDiagFpgaRegNum = 7;

        /// <summary>
        /// An internal percentage of packets that will have bad data inserted as a test
        /// </summary>
        internal Int32 m_iPercentPacketsToCorrupt = 0x00;
        /// <summary>
        /// Random code handed out by get_DiagnosticState; eraseEEProm acts only when given this
        /// same value.
        /// </summary>
        internal Int32 m_iCode;
        /// <summary>
        /// While true, checkChannelIndexBounds does nothing. It is set during device init so that
        /// per-hash-code access works regardless of the current channel, and cleared when init ends.
        /// </summary>
        private bool m_bDisableChanBoundsCheck;
        
        
        
        /// <summary>
        /// Do not use this constructor, it's private because in this class we follow the singleton
        /// pattern, where we only allow a single creation of the simple's through the use of the
        /// #getInstance() method
        /// </summary>
        private JSR_Simple()
        {
            m_iPercentPacketsToCorrupt = 0;

            JSRDotNET_Logger.logstrSignificant("JSR_Simple() constructor called at " + DateTime.Now.ToString("yyyy_MM dd_H_mm"));

            // Starts with no devices and no selected channel; Open clears these again before use.
            m_listHashCodes = new List<int>();
            m_knownDevices = new Dictionary<int, UsbPrDevice>();
            m_iChannelIndex = -1;

            m_bOpen = false;
            m_form = null;

            m_callback = null;

            // Creating a named event opens the existing one if it was already created elsewhere.
            // The zero-timeout WaitOne consumes any signal left pending on it, so a later waiter
            // does not see an old attach.
            m_ewhDeviceAttached = new EventWaitHandle(false, EventResetMode.AutoReset, JSR_Simple.ATTACH_EVENT_NAME);
            m_ewhDeviceAttached.WaitOne(0x00000000);
            // Same clearing for the detach event.
            m_ewhDeviceDetached = new EventWaitHandle(false, EventResetMode.AutoReset, JSR_Simple.DETACH_EVENT_NAME);
            m_ewhDeviceDetached.WaitOne(0x00000000);

        }

        /// <summary>
        /// Determine if this instance of the instrument API is open.
        /// </summary>
        /// <returns>An integer value: zero means closed, non-zero means open.</returns>
        public int IsOpen
        {
            // Reports 1 after Open and 0 before any Open or after Close.
            get
            {
                if (m_bOpen == false)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }

        #region device list / callback management

        /// <summary>
        /// Only one callback is held, so a new call replaces the previous one and null turns it
        /// off. handleDeviceAttachDetach calls it before OnAttachOrRemove each time the device set
        /// changes.
        /// </summary>
        public void setDeviceStatusChangeCallback(Action cb)
        {
            m_callback = cb;
        }

        /// <summary>
        /// Routine to pre-handle the device attach / detach events that come in from windows message procedure
        /// in the form code.  This routine has to be called via the winproc, because it dips down to handle
        /// the attach/detach of devices in the winproc, in order to create the nice synchronous environment
        /// between notificaitons of attach/detach and the SDK code of the user application being in sync.
        /// </summary>
        public void preHandleDeviceAttachDetach()
        {
            // Copies the form's list before taking the lock, so the comparison below works on one
            // fixed list. m_form must exist, so Open must have run.
            List<UsbPrDevice> listCurDevs = new List<UsbPrDevice>(m_form.UsbPrDeviceList);

            lock (this)
            {
                // Remembers the selected device by hash code rather than by index, because indexes
                // shift when devices are removed; -1 when nothing is selected.
                m_iCurChannelHashCode = -1;

                if (m_listHashCodes.Count > 0x00000000 && m_iChannelIndex >= 0x00000000)
                {
                    m_iCurChannelHashCode = m_listHashCodes[m_iChannelIndex];
                }

                // Any device whose hash code is not yet in m_knownDevices is queued for init.
                // Nothing is registered here; that waits for handleDeviceAttachDetach.
                foreach (UsbPrDevice dev in listCurDevs)
                {
                    if (!m_knownDevices.ContainsKey(dev.DevHashCode))
                    {
                        JSRDotNET_Logger.logstrSignificant("JSR_Simple.preHandleDeviceAttachDetach() found new device with sernum '" + dev.SerialNumber + "' hashcode: " + dev.DevHashCode);
                        m_listNewDevs.Add(dev);
                    }
                }
                // A known hash code whose device object is no longer in the snapshot is queued for
                // removal. The device stays in both collections until handleDeviceAttachDetach
                // runs.
                foreach (int iHashCode in m_listHashCodes)
                {
                    if (!listCurDevs.Contains(m_knownDevices[iHashCode]))
                    {
                        JSRDotNET_Logger.logstrSignificant("JSR_Simple.preHandleDeviceAttachDetach() noticed device now missing.  sernum '" + m_knownDevices[iHashCode].SerialNumber + "' hashcode: " + iHashCode);
                        m_listRemovedDevHashCode.Add(iHashCode);
                    }
                }
            }
        }

        /// <summary>
        /// A function which directly causes devices to be removed from our list of open devices.
        /// 
        /// Also opens, and causes to be initialized, devices which is has found plugged in new.
        /// Note this member is public in case the developer wants to manually perform the
        /// windows event processing function manually, however all currently active instance
        /// of the JSR_Simple API will be affected, so the developer should take care to close
        /// any instances of the api before calling this function, so they don't get unexpected
        /// callbacks during cleanup.
        /// </summary>
        public void handleDeviceAttachDetach()
        {
            // Must follow preHandleDeviceAttachDetach. Under the lock it processes removals first,
            // then additions with per-device init, then re-selects the channel, notifies the user
            // and signals the named events, and finally empties both queues.
            String strErrorMessage = "";
            JSR_StatusEnum status = JSR_StatusEnum.JSR_OK;
            List<UsbPrDeviceInfo> listRemovedDevices = new List<UsbPrDeviceInfo>();

            lock (this)
            {
                strErrorMessage = "";

                status = JSR_StatusEnum.JSR_OK;

                listRemovedDevices = new List<UsbPrDeviceInfo>();

                // Captured before the queues are processed, because the attach and detach signals
                // below depend on what was queued, not on what survived init.
                bool bRemovedDevices = (m_listRemovedDevHashCode.Count > 0x0000000);
                bool bAddedDevices = (m_listNewDevs.Count > 0x0000000);

                // When both queues are empty nothing happens, not even the user callback.
                if (m_listRemovedDevHashCode.Count > 0x00000000 || m_listNewDevs.Count > 0x00000000)
                {
                    // remove devices first 
                    foreach (Int32 iHash in m_listRemovedDevHashCode)
                    {
                        JSRDotNET_Logger.logstrSignificant("JSR_Simple.handleDeviceAttachDetach() removing device with sernum '" + m_knownDevices[iHash].SerialNumber + "' and hashcode :" + m_knownDevices[iHash].DevHashCode);
                        // The removal report is built before the device leaves m_knownDevices,
                        // since its model, serial and ids are read from there.
                        listRemovedDevices.Add(new UsbPrDeviceInfo(m_knownDevices[iHash].ModelName,
                            m_knownDevices[iHash].SerialNumber,
                            1,
                            m_knownDevices[iHash].VendorID,
                            m_knownDevices[iHash].ProductID));

                        // Both collections drop the hash together, keeping their keys in step. The
                        // UsbPrStats counters are static and shared across the library.
                        m_knownDevices.Remove(iHash);
                        m_listHashCodes.Remove(iHash);
                        UsbPrStats.m_nRemoved++;
                    }

                    // Add new  devices 
                    foreach (UsbPrDevice dev in m_listNewDevs)
                    {
                        JSRDotNET_Logger.logstrSignificant("JSR_Simple.handleDeviceAttachDetach() adding device with sernum '" + dev.SerialNumber + "' and hashcode :" + dev.DevHashCode);
                        // The device is registered before init because initUsbPrDevice and
                        // everything it calls find the device by hash code in m_knownDevices. A
                        // device whose init throws stays registered.
                        m_listHashCodes.Add(dev.DevHashCode);
                        m_knownDevices.Add(dev.DevHashCode, dev);

                        try
                        {
                            status = initUsbPrDevice(dev.DevHashCode, out strErrorMessage);

                            // Maps the init status onto the device's InitStatus and a user-facing
                            // message. Every non-OK status, including unlisted ones through
                            // default, also sets m_strLastError.
                            switch (status)
                            {
                                case JSR_StatusEnum.JSR_OK:
                                    dev.InitStatus = UsbPrDevice.USBPR_INITSTATUS.OK;
                                    break;

                                case JSR_StatusEnum.JSR_WARN_HARDWARE_MODEL_CODE_UNKNOWN:
                                    m_strLastError = "Error: Unknown hardware model code or firmware in device is outdated.";
                                    dev.InitStatus = UsbPrDevice.USBPR_INITSTATUS.WARN_UNKNOWN_HARDWARE_CONFIG;
                                    dev.MessageErrorDuringInit = String.Copy(m_strLastError);
                                    break;

                                case JSR_StatusEnum.JSR_FAIL_EEPROM_DATA_WRONG_FORMAT_VERSION:
                                    m_strLastError = "Error: EEProm data in wrong format or firmware in device is outdated.";
                                    dev.InitStatus = UsbPrDevice.USBPR_INITSTATUS.WARN_EEPROM_DATA_WRONG_FORMAT_VERSION;
                                    dev.MessageErrorDuringInit = String.Copy(m_strLastError);

                                    break;

                                // Treated as a warning: initProperties has already rebuilt the
                                // default dictionary, so the device stays in the channel list with
                                // defaults.
                                case JSR_StatusEnum.JSR_FAIL_EEPROM_DATA_CORRUPTED_OR_MISSING:
                                    m_strLastError = "Error: EEProm data corrupted or missing.  Will attempt to use defaults values.";
                                    dev.InitStatus = UsbPrDevice.USBPR_INITSTATUS.WARN_EEPROM_DATA_CORRUPTED_OR_MISSING;
                                    dev.MessageErrorDuringInit = String.Copy(m_strLastError);
                                    break;

                                // Reached when the hardware model register could not be read; in
                                // that case initUsbPrDevice skipped the startup register writes.
                                case JSR_StatusEnum.JSR_FAIL_USB_COMMO_FAILURE:
                                    m_strLastError = "Error: USB Communication Failure while trying to read Hardware Model ID";
                                    dev.InitStatus = UsbPrDevice.USBPR_INITSTATUS.ERR_COMMUNICATION_FAIL;
                                    dev.MessageErrorDuringInit = String.Copy(m_strLastError);
                                    break;

                                default:
                                    m_strLastError = "Unhandled device init failure. Code: " + status.ToString();
                                    dev.InitStatus = UsbPrDevice.USBPR_INITSTATUS.WARN_UNKNOWN_INIT_FAILURE;
                                    dev.MessageErrorDuringInit = String.Copy(m_strLastError);
                                    break;
                            } // end switch for status values

                            // Warnings here run synchronously, inside the lock, on the thread
                            // running this method. notifyUsbWarningEvent instead uses a worker
                            // thread.
                            if (status != JSR_StatusEnum.JSR_OK)
                            {
                                // Notify the app that we have warning issues
                                if (OnUsbWarning != null)
                                {
                                    EventArgsUsbWarning argsWarning = new EventArgsUsbWarning(
                                        new UsbPrDeviceInfo(dev.ModelName,
                                            dev.SerialNumber,
                                            1,
                                            dev.VendorID,
                                            dev.ProductID),
                                        String.Copy(m_strLastError));
                                    OnUsbWarning(this, argsWarning);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Any exception from init, including a property id missing from the
                            // dictionary during the startup writes, becomes a warning. The loop
                            // then continues, so one bad device does not stop the rest of the
                            // queue.
                            String strMessage = e.Message ?? "(null)";
                            m_strLastError = "Exception of type '" + e.GetType().ToString() + "' occurred while initing device '" + dev.SerialNumber + "' Msg: " + strMessage;
                            JSRDotNET_Logger.logstrSignificant("Error in initUsbPrDevice(): " + m_strLastError);
                            // Notify the app that we have warning issues
                            if (OnUsbWarning != null)
                            {
                                EventArgsUsbWarning argsWarning = new EventArgsUsbWarning(
                                    new UsbPrDeviceInfo(dev.ModelName,
                                        dev.SerialNumber,
                                        1,
                                        dev.VendorID,
                                        dev.ProductID),
                                    m_strLastError);
                                OnUsbWarning(this, argsWarning);
                            }
                        }

                        // Counted as attached whether init succeeded or not.
                        UsbPrStats.m_nAttached++;
                    }

                    // 
                    // update stats
                    // 

                    if (m_listHashCodes.Count > UsbPrStats.m_nMaxConnectedDevices)
                    {
                        UsbPrStats.m_nMaxConnectedDevices = m_listHashCodes.Count;
                    }

                    //
                    // The chan index can become out of bounds as devices are added or removed
                    // so we need to clamp the channel index back to a proper bounds
                    //

                    if (m_listHashCodes.Count == 0x00000000)
                    {
                        m_iChannelIndex = -1; //nothing selected at all
                    }
                    else
                    {
                        // Defaults to the first channel whenever any device remains, so a
                        // selection exists even if the old device is gone.
                        m_iChannelIndex = 0x00000000;
                    }

                    //
                    // If the old device still exists, re-select
                    // 

                    if (-1 != m_iCurChannelHashCode && m_listHashCodes.Count > 0x00000000)
                    {
                        m_iChannelIndex = 0x00000000;
                        for (Int32 iChanIndex = 0x00000000; iChanIndex < m_listHashCodes.Count; iChanIndex++)
                        {
                            if (m_listHashCodes[iChanIndex] == m_iCurChannelHashCode)
                            {
                                JSRDotNET_Logger.logstrSignificant("JSR_Simple.handleDeviceAttachDetach() changing current handle index from " + m_iChannelIndex + " to " + iChanIndex + " OldDevHash: " + m_iCurChannelHashCode + " newDevHash: " + m_listHashCodes[iChanIndex]);
                                m_iChannelIndex = iChanIndex;
                                break;
                            }
                        }
                    }

                    // 
                    // call the Control Device Application event handler
                    // But catch our own exceptions so that they are not thrown to the next
                    // layer up.
                    // 
                    JSRDotNET_Logger.logstrSignificant("JSR_simple.handleDeviceAttachDetach() calling user App's event handler");
                    // m_callback fires first, then OnAttachOrRemove, then the signals. An
                    // exception from any of them is caught below, which also skips whatever comes
                    // after it in this block.
                    try
                    {
                        if (m_callback != null)
                        {
                            m_callback();
                        }

                        if (OnAttachOrRemove != null)
                        {
                            // listAttachedCurNow holds only the devices added in this pass, and
                            // listCurAttached holds every device known after it; the removal list
                            // was built above. m_listNewDevs must still be intact here, so the
                            // queues are cleared only after this block.
                            List<UsbPrDeviceInfo> listAttachedCurNow = new List<UsbPrDeviceInfo>();
                            List<UsbPrDeviceInfo> listCurAttached = new List<UsbPrDeviceInfo>();
                            foreach (UsbPrDevice dev in m_listNewDevs)
                            {
                                listAttachedCurNow.Add(new UsbPrDeviceInfo(dev.ModelName,
                                    dev.SerialNumber,
                                    1,
                                    dev.VendorID,
                                    dev.ProductID));
                            }
                            foreach (UsbPrDevice dev in m_knownDevices.Values)
                            {
                                listCurAttached.Add(new UsbPrDeviceInfo(dev.ModelName,
                                    dev.SerialNumber,
                                    1,
                                    dev.VendorID,
                                    dev.ProductID));
                            }
                            EventArgsUsbPrAttachDetach args = new EventArgsUsbPrAttachDetach(
                                listAttachedCurNow,
                                listRemovedDevices,
                                listCurAttached);
                            OnAttachOrRemove(this, args);
                        }

                        //
                        // Trigger the attach / detach handler so it can resend any settings to any attached devices
                        // 

                        if (m_bOpen)
                        {
                            // The named events are signalled only while the library is open, and
                            // each only for the kind of change that was queued.
                            if (bAddedDevices)
                            {
                                m_ewhDeviceAttached.Set();
                            }
                        }
                        if (m_bOpen)
                        {
                            if (bRemovedDevices)
                            {
                                m_ewhDeviceDetached.Set();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        String strMessage = e.Message ?? "(null)";

                        String strException = "Exception of type '" + e.GetType().ToString() + "' occurred while firing user's event handler.  Msg: " + strMessage;
                        JSRDotNET_Logger.logException(e, strException);
                        m_strLastError = strException;
                    }
                    JSRDotNET_Logger.logstrSignificant("JSR_Simple.handleDeviceAttachDetach() returned from App's event handler");

                    // Emptying the queues here, after notification, readies them for the next
                    // preHandleDeviceAttachDetach pass.
                    m_listRemovedDevHashCode.Clear();
                    m_listNewDevs.Clear();
                }
            }
        }

        #endregion

        #region open/close etc

        /// <summary>
        /// Not supported; use the Open() which takes open options.
        /// </summary>
        public void Open()
        {
            throw new NotImplementedException("Do not use this open.  Use the one with open options.");
        }
        public void Open(JSR_LibOpenOptionsEnum openOptions, JSR_ModelEnum model)
        {
            throw new NotImplementedException("Do not use this open.  Use the one with open options.");
        }

        /// <summary>
        /// The options of the last call to open.
        /// </summary>
        public OpenOptions Options { get; protected set; }

        /// <summary>
        /// KEY Function used to open to the SDK library configured to talk to external
        /// USB hardware.
        /// 
        /// Use THIS Open() 
        /// </summary>
        public void Open(OpenOptions openOptions)
        {
            // Options is replaced on every call, even when already open. The device state and form
            // are set up only on the first call after construction or after a Close.
            Options = openOptions;
            DateTime d = DateTime.Now;
            String strDate = d.ToString("yyyy_MM dd_H_mm");
            JSRDotNET_Logger.logstrSignificant("JSR_Simple.Open() called at time '" + strDate + "'.");
            m_strLastError = "";
            if (!m_bOpen)
            {
                lock (this)
                {
                    // Starting from empty collections means every device in the form's list counts
                    // as new on the next preHandleDeviceAttachDetach pass.
                    m_knownDevices.Clear();
                    m_listNewDevs.Clear();
                    m_listRemovedDevHashCode.Clear();
                    m_listHashCodes.Clear();
                    m_iChannelIndex = -1;

                    if (null == m_form)
                    {
                        // The form receives this instance. It is created once here and kept until
                        // Close.
                        m_form = new FormCyUSB(this);
                    }
                }

                // Set after the lock is released; a second Open while already open skips the reset
                // entirely.
                m_bOpen = true;
            }
        }

        /// <summary>
        /// KEY FUNCTION used to close the SDK library.
        /// </summary>
        public void Close()
        {
            // Statistics are dumped on every Close call, including when the library is not open.
            UsbPrStats.dumpToLoggie();

            DateTime d = DateTime.Now;
            String strDate = d.ToString("yyyy_MM dd_H_mm");
            JSRDotNET_Logger.logstrSignificant("JSR_Simple.Close() called at time '" + strDate + "'.");
            if (m_bOpen)
            {
                lock (this)
                {
                    m_knownDevices.Clear();
                    m_listNewDevs.Clear();
                    m_listRemovedDevHashCode.Clear();
                    m_listHashCodes.Clear();
                    m_iChannelIndex = -1;

                    // After the form is closed and m_form set to null, every form-backed member
                    // fails until the next Open.
                    m_form.Close();
                    m_form = null;
                    m_bOpen = false;
                }
            }
        }
        #endregion open / close etc

        #region other / miscellaneous

        /// <summary>
        /// Replaces the device's dictionary with the EEPROM image, then checks its format version.
        /// Any exception from the read leaves the previous dictionary in place and returns the
        /// corrupted-or-missing status with strerr set.
        /// </summary>
        private JSR_StatusEnum updatePropertiesFromEEProm(Int32 iDevHashCode, out String strerr)
        {
            JSR_StatusEnum status = JSR_StatusEnum.JSR_OK;
            Boolean success = true;

            strerr = "";
            try
            {
                readAPIPropertiesFromEEProm(iDevHashCode, EEPROM_APIPROPS_START_BLK);
            }
            catch (Exception e)
            {
                String strMessage = e.Message ?? "(null)";

                strerr = "Error: JSR_Simple.updatePropertiesFromEEProm() Exception of type '" + e.GetType().ToString() + "' occurred.  Msg: " + strMessage;
                JSRDotNET_Logger.logException(e, strerr);
                status = JSR_StatusEnum.JSR_FAIL_EEPROM_DATA_CORRUPTED_OR_MISSING;
                success = false;
            }

            if (success)
            {
                // If entry 2900 is absent, iFormatVer stays 0, which never equals
                // EEPROM_FORMAT_VERSION, so the result is the wrong-format status. The same
                // happens after the inner catch, and the version check below then replaces that
                // catch's corrupted status.
                Int32 iFormatVer = 0x00000000;
                Dictionary<Int32, APIProperty> dictProps = m_knownDevices[iDevHashCode].DictProps;
                if (dictProps.ContainsKey(2900))
                {
                    try
                    {
                        APIProperty version = dictProps[2900];
                        iFormatVer = version.Int32Values[0x00000000];
                    }
                    catch (Exception e)
                    {
                        String strMessage = e.Message ?? "(null)";
                        strerr = "Error: JSR_Simple.updatePropertiesFromEEProm() read of EEProm format ver failed. Exc type '" + e.GetType().ToString() + "' occurred.  Msg: " + strMessage;
                        JSRDotNET_Logger.logException(e, strMessage);

                        status = JSR_StatusEnum.JSR_FAIL_EEPROM_DATA_CORRUPTED_OR_MISSING;
                        success = false;
                    }
                }
                if (iFormatVer != EEPROM_FORMAT_VERSION)
                {
                    strerr = "Error: EEProm version (" + iFormatVer + ") incorrect, it should be: " + EEPROM_FORMAT_VERSION;

                    status = JSR_StatusEnum.JSR_FAIL_EEPROM_DATA_WRONG_FORMAT_VERSION;
                    success = false;
                }
            }

            JSRDotNET_Logger.logstrSignificant("JSR_Simple.updatePropertiesFromEEProm() complete");

            return status;
        }
        #endregion other / miscellaneous

            #region logging / debug "dump"

        /// <summary>
        /// Writes one log line per descriptor field. For multi-element values only the first two
        /// elements are logged, and register placement fields are logged only for hardware-backed
        /// properties.
        /// </summary>
        private void writeAPIPropertyToLog(APIProperty prop)
        {
            JSRDotNET_Logger.logstrDefault("API_PROP.PropID: " + prop.PropID);
            JSRDotNET_Logger.logstrDefault("API_PROP.Name  : " + prop.Name);
            JSRDotNET_Logger.logstrDefault("API_PROP.ElemTy: " + prop.ElementType);
            JSRDotNET_Logger.logstrDefault("API_PROP.DispTx: " + prop.DisplayText);
            JSRDotNET_Logger.logstrDefault("API_PROP.Attrib: " + prop.Attribs);
            JSRDotNET_Logger.logstrDefault("API_PROP.ElemCt: " + prop.ElementCount);
            JSRDotNET_Logger.logstrDefault("API_PROP.LimHi : " + prop.LimitHi);
            JSRDotNET_Logger.logstrDefault("API_PROP.LimLo : " + prop.LimitLo);

            if (prop.IsInt32)
            {
                if (prop.ElementCount == 1)
                {
                    JSRDotNET_Logger.logstrDefault("API_Prop.IVal0  : " + prop.Int32Values[0]);
                }
                // A count above 1 relies on the values array holding at least two elements.
                if (prop.ElementCount > 1)
                {
                    JSRDotNET_Logger.logstrDefault("API_Prop.IVals  : " + prop.Int32Values[0] + ", " + prop.Int32Values[1]);
                }
            }
            if (prop.isDouble)
            {
                if (prop.ElementCount == 1)
                {
                    JSRDotNET_Logger.logstrDefault("API_Prop.dVal0  : " + prop.DoubleValues[0]);
                }
                if (prop.ElementCount > 1)
                {
                    JSRDotNET_Logger.logstrDefault("API_Prop.dVals  : " + prop.DoubleValues[0] + ", " + prop.DoubleValues[1]);
                }
            }
            if (prop.isString)
            {
                if (prop.ElementCount == 1)
                {
                    JSRDotNET_Logger.logstrDefault("API_Prop.sVal0  : " + prop.StringValues[0]);
                }
                if (prop.ElementCount > 1)
                {
                    JSRDotNET_Logger.logstrDefault("API_Prop.sVals  : " + prop.StringValues[0] + ", " + prop.StringValues[1]);
                }
            }

            if (prop.IsHardware)
            {
                JSRDotNET_Logger.logstrDefault("API_PROP.fpgarg: " + prop.FpgaReg);
                JSRDotNET_Logger.logstrDefault("API_PROP.bitLen: " + prop.BitFieldLen);
                JSRDotNET_Logger.logstrDefault("API_PROP.bStart: " + prop.BitFieldStart);
                JSRDotNET_Logger.logstrDefault("API_PROP.multip: " + prop.FpgaMultiplier);
                JSRDotNET_Logger.logstrDefault("API_PROP.offset: " + prop.FpgaOffset);
            }
        }

        /// <summary>
        /// Logging only: any exception is swallowed, so a dump failure never affects device init,
        /// and an unknown hash code logs nothing.
        /// </summary>
        private void writeAllPropsToLog(Int32 iDevHashCode)
        {
            try
            {
                if (m_knownDevices.ContainsKey(iDevHashCode))
                {
                    UsbPrDevice dev = m_knownDevices[iDevHashCode];

                    JSRDotNET_Logger.logstrDefault("Writing Properties for Dev Model '" + dev.ModelName + "' and serial number: " + dev.SerialNumber);
                    foreach (APIProperty prop in dev.DictProps.Values)
                    {
                        writeAPIPropertyToLog(prop);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Each call draws a new random value and stores it in m_iCode, replacing the previous one,
        /// so eraseEEProm accepts only the most recent value.
        /// </summary>
        public Int32 get_DiagnosticState()
        {
            Random r = new Random();
            m_iCode = r.Next();
            return m_iCode;
        }

        /// <summary>
        /// On the selected channel, overwrites block 0 with 0xFF bytes when i1 matches m_iCode. An
        /// all-0xFF header fails the complement check in readAPIPropertiesFromEEProm (0xFF XOR 0xFF
        /// is 0, not 0xFF), so the next init of that device falls back to defaults.
        /// </summary>
        public void eraseEEProm(Int32 i1)
        {
            Int32 iDevHash = getCurrentChannelHashCode();
            if (i1 == m_iCode)
            {
                Byte[] bytes = new Byte[EEPROM_BLKSZ];
                for (Int32 iIndex = 0x00000000; iIndex < EEPROM_BLKSZ; iIndex++)
                {
                    bytes[iIndex] = 0xff;
                }
                m_form.writeEEPromBlock(0x00000000, bytes, iDevHash);
            }
        }

        /// <summary>
        /// Uses the selected channel index directly with no bounds check and a blank hint, so an
        /// index of -1 fails on the list lookup.
        /// </summary>
        public void resetToDefaultProperties()
        {
            resetToDefaultProperties(m_listHashCodes[m_iChannelIndex], ' ');
        }
        /// <summary>
        /// Builds a fresh default dictionary for one device and installs it. The model is chosen in
        /// steps, each able to override the last: USB_H, then a serial-number override, then a
        /// match of the hardware model register. chModelHint decides only when that register value
        /// is 0. The status reports the register step only: OK on a table match, the unknown-model
        /// warning when nothing matches, or communication failure when the read threw.
        /// </summary>
        public JSR_StatusEnum resetToDefaultProperties(int iDevHashCode, Char chModelHint)
        {
            JSR_StatusEnum status = JSR_StatusEnum.JSR_OK;

            KNOWN_MODELS model = KNOWN_MODELS.USB_H;

            if (!m_knownDevices.ContainsKey(iDevHashCode))
            {
                throw new UsbPrException("JSR_Simple.initProperties() failed because hash code is not in the list of known devices");
            }

            UsbPrDevice dev = m_knownDevices[iDevHashCode];

            // Reset before the search, so a device with no override leaves -1 for initProperties
            // to see.
            m_iOverride = -1;
            for (Int32 i = 0x00000000; i < m_serialNumberOverrides.Length; i++)
            {
                if (m_serialNumberOverrides[i].serialNumber.Equals(dev.SerialNumber))
                {
                    m_iOverride = i;
                    break;
                }
            }

            if (0x00000000 <= m_iOverride)
            {
                if (m_serialNumberOverrides[m_iOverride].model.Equals("USB_H"))
                {
                    model = KNOWN_MODELS.USB_H; //HARD-CODED-VALUE
                }
                if (m_serialNumberOverrides[m_iOverride].model.Equals("USB_L"))
                {
                    model = KNOWN_MODELS.USB_L; //HARD-CODED-VALUE
                }
                if (m_serialNumberOverrides[m_iOverride].model.Equals("USB_U"))
                {
                    model = KNOWN_MODELS.USB_U; //HARD-CODED-VALUE
                }
            }

            Int32 iHWModelCode = 0x00000000;
            status = JSR_StatusEnum.JSR_WARN_HARDWARE_MODEL_CODE_UNKNOWN;
            try
            {
                // Reads in this file OR 0x80 into the register number and pass 0 as data, while
                // writes pass the register number as is. Here the model register of the given
                // device is read.
                iHWModelCode = m_form.accessFpgaRegister(0x80 | FPGA_REGISTER_HARDWARE_REV, 0, iDevHashCode);
                for (Int32 iModelIter = 0x00000000; iModelIter < hardwareConfigs.Length; iModelIter++)
                {
                    // Example: a register value of 0x0BFC masks to 0xFC, which matches the USB_L
                    // entry. A low byte that matches no entry leaves the earlier model and the
                    // warning status.
                    if ((hardwareConfigs[iModelIter].iBits & HARDWARE_MODEL_MASK) == (iHWModelCode & HARDWARE_MODEL_MASK))
                    {
                        model = hardwareConfigs[iModelIter].model;
                        status = JSR_StatusEnum.JSR_OK;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                status = JSR_StatusEnum.JSR_FAIL_USB_COMMO_FAILURE;
            }
            // A zero value, either as read or because the read threw before assigning it, lets the
            // hint pick the model. Any other letter, including the blank default, keeps the model
            // chosen above.
            if (iHWModelCode == 0x00000000) //HARD-CODED-VALUE
            {
                Char chModelLtrFromSerial = chModelHint;
                switch (chModelLtrFromSerial)
                {
                    case 'H': //HARD-CODED-VALUE
                        model = KNOWN_MODELS.USB_H;
                        break;

                    case 'U': //HARD-CODED-VALUE
                        model = KNOWN_MODELS.USB_U;
                        break;

                    case 'L': //HARD-CODED-VALUE
                        model = KNOWN_MODELS.USB_L;
                        break;

                    default:
                        break;
                }
            }

            // Common entries go in first and model entries after. Both use Dictionary.Add, so the
            // two sets of ids must not overlap or this throws.
            Dictionary<Int32, APIProperty> dictProps = new Dictionary<Int32, APIProperty>();
            initPropertyListsCommon(dictProps);

            // Any other enum value falls through to the USB_H list.
            switch (model)
            {
                case KNOWN_MODELS.USB_L:
                    initPropertyListsUSB_L(dictProps);
                    break;

                case KNOWN_MODELS.USB_U:
                    initPropertyListsUSB_U(dictProps);
                    break;

                case KNOWN_MODELS.USB_H:
                default:
                    initPropertyListsUSB_H(dictProps);
                    break;
            }

            // The new dictionary replaces the old one as a whole, so values stored earlier in
            // non-hardware properties are lost.
            m_knownDevices[iDevHashCode].DictProps = dictProps;

            return status;
        }

        /// <summary>
        /// Rebuilds one device's dictionary: defaults first, then the EEPROM image unless the
        /// hardware read failed or a serial-number override matched. If the EEPROM step fails,
        /// defaults are rebuilt with a model letter taken from the model-name entry. The device's
        /// ModelName is then refreshed from entry 2001.
        /// </summary>
        private JSR_StatusEnum initProperties(Int32 iDevHashCode, out String strErrorMessage)
        {
            JSR_StatusEnum status = JSR_StatusEnum.JSR_OK;

            strErrorMessage = "";

            // The device's USB data path is cleared before any register or EEPROM access in this
            // init.
            m_form.clearUsbDataPath(iDevHashCode);

            status = resetToDefaultProperties(iDevHashCode, ' ');

            if (status != JSR_StatusEnum.JSR_FAIL_USB_COMMO_FAILURE)
            {
                // m_iOverride was set by the resetToDefaultProperties call just above. A match
                // means the model is fixed by the serial number and the EEPROM is not read.
                if (0 > m_iOverride)
                {
                    status = updatePropertiesFromEEProm(iDevHashCode, out strErrorMessage);

                    if (status != JSR_StatusEnum.JSR_OK)
                    {
                        // The letter stays blank unless the name has one of two forms: 'pulser2-'
                        // plus one letter (nine characters, letter at index 8) or 'USB_' plus one
                        // letter (five characters, letter at index 4). For example, 'USB_L' yields
                        // 'L'. The name comes from the dictionary installed now: the defaults if
                        // the read threw, or the EEPROM image if only its version was wrong.
                        Char chModelLetterFromSerNum = ' ';

                        Dictionary<Int32, APIProperty> dictProps = m_knownDevices[iDevHashCode].DictProps;

                        if (dictProps.ContainsKey(2001))
                        {
                            String strSerNumPrefix = dictProps[2001].StringValues[0x00000000];

                            if (strSerNumPrefix.StartsWith("pulser2-"))
                            {
                                if (strSerNumPrefix.Length == 9)
                                {
                                    chModelLetterFromSerNum = strSerNumPrefix[8];
                                }
                            }
                            else if (strSerNumPrefix.StartsWith("USB_") && strSerNumPrefix.Length == 5)
                            {
                                chModelLetterFromSerNum = strSerNumPrefix[4];
                            }               
                        }

                        // The hint matters only when the hardware model register reads 0;
                        // otherwise the register match decides as before. Its status is discarded,
                        // so the method still returns the EEPROM status.
                        resetToDefaultProperties(iDevHashCode, chModelLetterFromSerNum);

                        // A wrong-format EEPROM also gets a fixed FpgaOffset on entry 5002, the
                        // gain entry, replacing the default from initPropertyListsCommon. This
                        // must follow the reset, or the reset would overwrite it.
                        if (status == JSR_StatusEnum.JSR_FAIL_EEPROM_DATA_WRONG_FORMAT_VERSION)
                        {
                            m_knownDevices[iDevHashCode].DictProps[5002].FpgaOffset = 23;
                        }
                    }
                }
            }

            // Entry 2001 must exist in whichever dictionary is installed now; the defaults always
            // add it.
            UsbPrDevice dev = m_knownDevices[iDevHashCode];

            // reset model, model can change with eeprom values
            String strModelNameNew = dev.DictProps[2001].StringValues[0x00000000];
            dev.ModelName = strModelNameNew;

            return status;
        }

       /// <summary>
       /// Runs the full init of one newly registered device: properties, then a fixed set of
       /// startup register writes, then the model name and a log dump. The startup writes are
       /// skipped only on the communication-failure status; the EEPROM warnings still get them.
       /// </summary>
       private JSR_StatusEnum initUsbPrDevice(Int32 iDevHashCode, out String strErrorMessage)
        {
            JSR_StatusEnum status = JSR_StatusEnum.JSR_OK;

            strErrorMessage = "";

            if (m_knownDevices.ContainsKey(iDevHashCode))
            {
                JSRDotNET_Logger.logstrSignificant("JSR_Simple.initUsbPrDevice() called for device with sernum: " + m_knownDevices[iDevHashCode].SerialNumber);
            }

            m_bDisableChanBoundsCheck = true;

            status = initProperties(iDevHashCode, out strErrorMessage);
            if (status != JSR_StatusEnum.JSR_FAIL_USB_COMMO_FAILURE)
            {
                // These calls write fixed startup values to the device. Partial-field writes build
                // on the cached register contents, so each one keeps bits set by earlier writes to
                // the same register.
                setInt32PropFromHardware(JSR_PropertyIDEnum.JSR_ID_PulserTriggerEnable, (Int32)0, iDevHashCode);
                setInt32PropFromHardware(JSR_PropertyIDEnum.JSR_ID_PulserHVEnable, (Int32)0, iDevHashCode);
                setInt32PropFromHardware(JSR_PropertyIDEnum.JSR_ID_PulserEnergySelect, (Int32)1, iDevHashCode);
                setInt32PropFromHardware(JSR_PropertyIDEnum.JSR_ID_ReceiverReserved0, (Int32)0, iDevHashCode);
                setInt32PropFromHardware(JSR_PropertyIDEnum.JSR_ID_ReceiverSignalSelect, (Int32)0, iDevHashCode);
                setDoublePropFromHardware(JSR_PropertyIDEnum.JSR_ID_ReceiverGainDB, (Double)(-11.5), iDevHashCode);
                setInt32PropFromHardware(JSR_PropertyIDEnum.JSR_ID_PulserExtTriggerZIndex, (Int32)0, iDevHashCode);
                setInt32PropFromHardware(JSR_PropertyIDEnum.JSR_ID_InstrumentPowerLEDControl, (Int32)0, iDevHashCode);
                setInt32PropFromHardware(JSR_PropertyIDEnum.JSR_ID_ChannelTriggerSource, (Int32)0, iDevHashCode);
                setInt32PropFromHardware(JSR_PropertyIDEnum.JSR_ID_PulserPRF, (Int32)1000, iDevHashCode);
            }
            // Reads back the ModelName that initProperties set, because this id is answered from
            // the device object rather than from a register.
            String modelName = getStringPropFromHardware(JSR_PropertyIDEnum.JSR_ID_InstrumentModelName, iDevHashCode);

            m_bDisableChanBoundsCheck = false;
            m_knownDevices[iDevHashCode].ModelName = modelName;

            // Dumps the final property set to the log; failures there are ignored.
            writeAllPropsToLog(iDevHashCode);

            return status;
        }
        #endregion logging / debug "dump"


        /// <summary>
        /// Direct access class member purely for convenience, provides user with access
        /// to a list of all known devices (known to us, the global library).
        /// </summary>
        public List<UsbPrDevice> UsbPrDeviceList
        {
            get
            {
                // Delegates to the form, so it needs Open to have run.
                return m_form.UsbPrDeviceList;
            }
        }

        /// <summary>
        /// Internal utility function to check for a bogus channel index and throw exception
        /// if so.
        /// </summary>
        /// <param name="value"></param>
        private void checkChannelIndexBounds(int value)
        {
            // Valid indexes are 0 through ChannelCount - 1. With two channels, -1 throws 'Channel
            // not set', 2 throws the upper-bound message, and 0 or 1 pass. ChannelCount takes the
            // monitor, which callers already holding it simply re-enter.
            if (!m_bDisableChanBoundsCheck)
            {
                if (0 > value)
                {
                    throw new UsbPrException("JsrSimple.Channel not set.  value=" + value.ToString());
                }
                else if (value >= ChannelCount)
                {
                    throw new UsbPrException(string.Format("JsrSimple.Channel index {0} cannot be >= ChannelCount ({1})", value, ChannelCount));
                }
            }
        }

        /// <summary>
        /// Set / Get the currently selected channel protected by locks
        /// </summary>
        public int Channel
        {
            get
            {
                return m_iChannelIndex;
            }

            // Checks and assigns under the monitor, so a change cannot interleave with
            // handleDeviceAttachDetach, which locks the same object; the getter reads without
            // locking. -1 is rejected here unless init has the bounds check disabled, so a
            // selection cannot be cleared through this setter.
            set
            {
                bool b = false;

                try
                {
                    Monitor.Enter(this, ref b);

                    if (value != m_iChannelIndex)
                    {
                        JSRDotNET_Logger.logstrSignificant("JSR_Simple.Channel getting changed from " + m_iChannelIndex + " to " + value);
                    }
                    else
                    {
                        JSRDotNET_Logger.logstrVerbose("JSR_Simple.Channel set to value it already has: " + m_iChannelIndex + ", " + value);
                    }

                    checkChannelIndexBounds(value);

                    m_iChannelIndex = value;
                }
                finally
                {
                    if (b)
                    {
                        Monitor.Exit(this);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the description of the current channel
        /// </summary>
        public string ChannelDescription
        {
            // Returns null when no channel is selected. Otherwise it returns the selected serial
            // number prefixed with 'A ', and throws if the selected hash is not a known device.
            get
            {
                String strDescription = null;
                Int32 iHashCode;
                bool b = false;

                try
                {
                    Monitor.Enter(this, ref b);

                    if (m_iChannelIndex >= 0)
                    {
                        checkChannelIndexBounds(m_iChannelIndex);

                        iHashCode = m_listHashCodes[m_iChannelIndex];
                        if (m_knownDevices.ContainsKey(iHashCode))
                        {
                            strDescription = "A " + m_knownDevices[iHashCode].SerialNumber;
                        }
                        else
                        {
                            throw new UsbPrException("Device Not Found");
                        }

                        JSRDotNET_Logger.logstrSignificant("JSR_Simple.ChannelDescription returning : " + strDescription);
                    }
                }
                finally
                {
                    if (b)
                    {
                        Monitor.Exit(this);
                    }
                }
                return strDescription;
            }
        }

        public string ChannelUniqueName
        {
            // Produces the same string as ChannelDescription by the same steps.
            get
            {
                String strDescription = null;
                Int32 iHashCode;
                bool b = false;

                try
                {
                    Monitor.Enter(this, ref b);

                    if (m_iChannelIndex >= 0)
                    {
                        checkChannelIndexBounds(m_iChannelIndex);

                        iHashCode = m_listHashCodes[m_iChannelIndex];
                        if (m_knownDevices.ContainsKey(iHashCode))
                        {
                            strDescription = "A " + m_knownDevices[iHashCode].SerialNumber;
                        }
                        else
                        {
                            throw new UsbPrException("Device Not Found");
                        }

                        JSRDotNET_Logger.logstrSignificant("JSR_Simple.ChannelUniqueName returning : " + strDescription);
                    }
                }
                finally
                {
                    if (b)
                    {
                        Monitor.Exit(this);
                    }
                }
                return strDescription;
            }
        }

        public string ChannelLetter
        {
            get
            {
                // Constant; every channel reports the same letter.
                return "A";
            }
        }

        public int ChannelCount
        {
            // Counts m_listHashCodes under the monitor and logs only when the count differs from
            // the last logged value, so repeated polling does not flood the log.
            get
            {
                Int32 iRet = 0x00000000;
                
                bool b = false;

                try
                {
                    Monitor.Enter(this, ref b);

                    iRet = m_listHashCodes.Count;
                    if (m_lastLoggedChannelCount != iRet)
                    {
                        JSRDotNET_Logger.logstrDefault("JSR_Simple.ChannelCount is returning " + iRet + " (last time it was: " + m_lastLoggedChannelCount + ")");

                        m_lastLoggedChannelCount = iRet;
                    }
                }
                finally
                {
                    if (b)
                    {
                        Monitor.Exit(this);
                    }
                }
                
                return iRet;
            }
        }

        /// <summary>
        /// Last count logged by ChannelCount; the initial -1 makes the first call always log.
        /// </summary>
        private Int32 m_lastLoggedChannelCount = -1;

        /// <summary>
        /// Returns the selected channel's hash code, or 0 when nothing is selected. Callers then
        /// use 0 as a dictionary key, so an unselected channel surfaces later as a missing key
        /// rather than here.
        /// </summary>
        private Int32 getCurrentChannelHashCode()
        {
            Int32 iHashCode = 0x00000000;
            bool b = false;

            try
            {
                Monitor.Enter(this, ref b);

                if (m_iChannelIndex >= 0)
                {
                    checkChannelIndexBounds(m_iChannelIndex);

                    iHashCode = m_listHashCodes[m_iChannelIndex];
                }
            }
            finally
            {
                if (b)
                {
                    Monitor.Exit(this);
                }
            }
            return iHashCode;
        }

        /// <summary>
        /// A utility function to return the status of a given device starting
        /// from the serial number's perspective.
        /// </summary>
        /// <param name="serialNum">the serial number of the device to check</param>
        /// <returns>A truth value indicating if the given device is or is not selected. </returns>
        public Boolean isDevicePresentAndSelected(String serialNum)
        {
            // True only when a valid channel is selected, its hash is known, and its serial
            // matches after trimming both sides, so ' 123 ' matches '123'. serialNum must not be
            // null, since Trim is called on it. No lock is taken.
            Boolean bSelected = (m_iChannelIndex >= 0) && (m_iChannelIndex < ChannelCount);

            if (bSelected)
            {
                Int32 iHashCode = m_listHashCodes[m_iChannelIndex];
                bSelected = m_knownDevices.ContainsKey(iHashCode);

                if (bSelected)
                {
                    String sn = m_knownDevices[iHashCode].SerialNumber;

                    bSelected = serialNum.Trim() == sn.Trim();
                }
            }

            return bSelected;
        }

        #region ACCESS PROPERTIES WITH INT32 AND DOUBLE FORMATS

        #region UtilitiesNotAPIRelated
        /// <summary>
        /// The overloads in this region resolve the selected channel's hash code and delegate to
        /// the hash-based versions, so they inherit that method's return of 0 when nothing is
        /// selected.
        /// </summary>
        public String getStringPropFromHardware(JSR_PropertyIDEnum id)
        {
            String strRet = null;
            strRet = getStringPropFromHardware(id, getCurrentChannelHashCode());
            return strRet;
        }

        public Int32 getInt32PropFromHardware(JSR_PropertyIDEnum id)
        {
            Int32 iRet = 0x00000000;
            iRet = getInt32PropFromHardware(id, getCurrentChannelHashCode());
            return iRet;
        }

        public void setInt32PropFromHardware(JSR_PropertyIDEnum id, Int32 value)
        {
            setInt32PropFromHardware(id, value, getCurrentChannelHashCode());
        }

        public Double getDoublePropFromHardware(JSR_PropertyIDEnum id)
        {
            Double dRet = 0;
            dRet = getDoublePropFromHardware(id, getCurrentChannelHashCode());
            return dRet;
        }

        public void setDoublePropFromHardware(JSR_PropertyIDEnum id, Double value)
        {
            setDoublePropFromHardware(id, value, getCurrentChannelHashCode());
        }

        
        #endregion UtilitiesNotAPIRelated

        /// <summary>
        /// Older API call for backwards compat
        /// </summary>
        /// <param name="i1"></param>
        /// <param name="i2"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public int burnEEProm(Int32 i1, Int32 i2, String str, Int32 iGainOffset)
        {
            // Serializes the selected channel's properties and writes them from
            // EEPROM_APIPROPS_START_BLK, returning the block count, or -1 when i1 and i2 fail the
            // arithmetic check. The channel index is used with no bounds check, so -1 fails on the
            // list lookup.
            Int32 iStatus = -0x001;
            Int32 iDevHashCode = m_listHashCodes[m_iChannelIndex];

            if (i1 + i2 == 0x0a && i1 - i2 == -0x04)
            {
                List<APIProperty> listProps = getListOfAPIProperties();
                Byte[] bytesSend = APIPropertySerializer.serializeAPIProperties(listProps);

                iStatus = burnByteArrayToEEPROM(iDevHashCode, bytesSend, EEPROM_APIPROPS_START_BLK);
            }
            return iStatus;
        }

        public Int32 burnByteArrayToEEPROM(Int32 iDevHashCode, Byte[] bytesToBurn, Int32 iStartBlk)
        {
            int iByte;
            
            // Image layout: bytes 0-1 hold the total length (data plus 4) low byte first, bytes
            // 2-3 hold their bitwise complements, the data starts at byte 4, and the rest of the
            // last block is 0xFF. Example: 100 data bytes give a total of 104 = 0x0068, a header
            // of 68 00 97 FF, and (103 / 32) + 1 = 4 blocks, which is 128 bytes ending in 24 bytes
            // of 0xFF.
            Int32 iTotalLen = bytesToBurn.Length + 0x004; // 4 extra bytes for length twice (it's doubled for error detection on reads)
            Int32 iDataLen = bytesToBurn.Length;

            // The buffer is longer than the blocks written (104 + 100 + 32 = 236 bytes against 128
            // in the example), so the last block copy stays in range.
            Int32 iPaddedLen = iTotalLen + iDataLen + EEPROM_BLKSZ;

            Byte[] bytes = new Byte[iPaddedLen];

            for (iByte = 0x00000000; iByte < bytes.Length; iByte++)
            {
                bytes[iByte] = 0xFF;
            }

            // Only 16 bits of length are stored, so a total above 0xFFFF cannot be represented in
            // this header.
            bytes[0x00000000] = (Byte)(iTotalLen & 0xff);
            bytes[0x00000001] = (Byte)((iTotalLen >> 0x08) & 0xff);
            // The complement copies let the reader detect an erased or damaged header: each length
            // byte XOR its complement must give 0xFF.
            bytes[0x00000002] = (Byte)~bytes[0x00000000];
            bytes[0x00000003] = (Byte)~bytes[0x00000001];

            Array.Copy(bytesToBurn, 0, bytes, 0x0004, iDataLen);

            // Ceiling division: a total of 32 gives 1 block, and 33 gives 2.
            Int32 iNumBlocks = ((iTotalLen - 1) / EEPROM_BLKSZ) + 1;

            Byte[] blockBytes = new Byte[EEPROM_BLKSZ];

            for (iByte = 0x00000000; iByte < iNumBlocks; iByte++)
            {
                Array.Copy(bytes, iByte * EEPROM_BLKSZ, blockBytes, 0x00000000, EEPROM_BLKSZ);
                // Block n of the image goes to EEPROM block iStartBlk + n; the return value is the
                // number of blocks written.
                m_form.writeEEPromBlock(iByte + iStartBlk, blockBytes, iDevHashCode);
            }
            return iNumBlocks;
        }

        /// <summary>
        ///  Re-initializes the API property dictionary of the device from values in eeprom.
        ///  Throws if the eeprom data is missing or corrupted.
        /// </summary>
        protected internal void readAPIPropertiesFromEEProm(Int32 iDevHashCode, Int32 iStartBlk)
        {
            Int32 iByte;

            JSRDotNET_Logger.logstrSignificant("JSR_Simple.readAPIPropertiesFromEEProm()");

            // Block iStartBlk holds the 4-byte header written by burnByteArrayToEEPROM, followed
            // by the first 28 payload bytes.
            Byte[] fromEEProm = m_form.readEEPromBlock(iStartBlk, iDevHashCode);

            // Both length bytes must XOR with their complements to 0xFF. An erased block of 0xFF
            // gives 0 and throws; the message includes the four header bytes when the device is
            // known.
            if ((Byte)0xff != ((Byte)(fromEEProm[0x00000000] ^ fromEEProm[0x00000002])) || (Byte)0xff != ((Byte)(fromEEProm[0x00000001] ^ fromEEProm[0x00000003])))
            {
                if (m_knownDevices.ContainsKey(iDevHashCode))
                {
                    UsbPrDevice dev = m_knownDevices[iDevHashCode];
                    String m = "Error: Device with sernum '" + dev.SerialNumber + "' appears to have missing or corrupted data in eeprom.";
                    m += " 0x" + fromEEProm[0x0000000].ToString("x2");
                    m += " 0x" + fromEEProm[0x0000001].ToString("x2");
                    m += " 0x" + fromEEProm[0x0000002].ToString("x2");
                    m += " 0x" + fromEEProm[0x0000003].ToString("x2");
                    throw new UsbPrException(m);
                }
                else
                {
                    String m = "Error: JSR_Simple.readAPIPropertiesFromEEProm failed.   iDevHashCode: ";
                    m += iDevHashCode.ToString();
                    m += " does not appear to be valid, and data appears to be missing or corrupted";
                    throw new UsbPrException(m);
                }
            }

            // iDataLen is the stored total including the 4 header bytes, and iByteLen is the
            // payload size. A stored total below 4 makes the size negative, and the array
            // allocation below throws.
            Int32 iDataLen = fromEEProm[0x00000000] + (fromEEProm[0x00000001] << 0x00000008);

            Int32 iByteLen = (Int32)(iDataLen - 0x00000004); //minus 4 bytes of extra length info..

            // Same ceiling division as the writer, so both sides agree on the block count.
            Int32 iNumBlocks = ((iDataLen - 1) / EEPROM_BLKSZ) + 1;


            Byte[] allBytes = new Byte[iByteLen];

            Int32 iBytesToWr = EEPROM_BLKSZ - 0x04;
            if (iBytesToWr > iByteLen)
            {
                iBytesToWr = iByteLen;
            }

            Array.Copy(fromEEProm, 0x00000004, allBytes, 0x0000000, iBytesToWr);
            JSRDotNET_Logger.logstrSignificant(String.Format("Reading {0} blocks of size {1} bytes from EEPROM", iNumBlocks, EEPROM_BLKSZ));

            // Worked example with a stored total of 104 (100 payload bytes): block 0 gave 28
            // bytes; block 1 copies 32 bytes to offset 28; block 2 copies 32 to offset 60; block 3
            // has 100 - 92 = 8 left and copies 8 to offset 92, which is 100 in all.
            for (iByte = 0x00000001; iByte < iNumBlocks; iByte++)
            {
                Int32 iBytesRemaining = (Int32)(iByteLen - ((iByte * EEPROM_BLKSZ) - 0x00000004));

                iBytesToWr = EEPROM_BLKSZ;
                if (iBytesToWr > iBytesRemaining)
                {
                    iBytesToWr = iBytesRemaining;
                }

                fromEEProm = m_form.readEEPromBlock(iByte + iStartBlk, iDevHashCode);
                Array.Copy(fromEEProm, 0x00000000, allBytes, iByte * EEPROM_BLKSZ - 0x00000004, iBytesToWr);
            }

            List<APIProperty> newProps = new List<APIProperty>();

            JSRDotNET_Logger.logstrSignificant("JSR_Simple.readAPIPropertiesFromEEPROM() read done, now deserializing properties from compressed data.");

            APIPropertySerializer.deserializePropsToList(allBytes, newProps);

            // Ids become keys through Dictionary.Add, so two properties with the same id in the
            // image throw, and the device keeps its old dictionary.
            Dictionary<Int32, APIProperty> newDictProps = new Dictionary<Int32, APIProperty>();

            JSRDotNET_Logger.logstrSignificant(String.Format("JSR_Simple.readAPIPropertiesFromEEPROM(): Deserialize succeeded. found {0} properties.", newProps.Count));

            foreach (APIProperty prop in newProps)
            {
                newDictProps.Add(prop.PropID, prop);
            }

            // Installed only after the whole read and deserialization succeed, so any failure
            // above leaves the current dictionary untouched.
            m_knownDevices[iDevHashCode].DictProps = newDictProps;
        }
        /// <summary>
        /// Answers the three string ids kept outside the register map: model name and serial from
        /// the device object, and the firmware version from the form. Any other id, the model enum
        /// included, throws, and an unknown hash code fails on the dictionary lookup.
        /// </summary>
        public String getStringPropFromHardware(JSR_PropertyIDEnum id, Int32 iDevHashCode)
        {
            String strRet = null;

            switch (id)
            {
                case JSR_PropertyIDEnum.JSR_ID_InstrumentModelName:
                    strRet = m_knownDevices[iDevHashCode].ModelName;
                    break;

                case JSR_PropertyIDEnum.JSR_ID_InstrumentSerNum:
                    strRet = m_knownDevices[iDevHashCode].SerialNumber;
                    break;

                case JSR_PropertyIDEnum.JSR_ID_InstrumentFirmwareVer:
                    strRet = m_form.getPSoCFirmwareVersion(iDevHashCode);
                    break;

                case JSR_PropertyIDEnum.JSR_ID_InstrumentModelEnum:
                default:
                    throw new UsbPrException("Error: Property ID '" + id.ToString() + "' flagged as hardware implemented, but no code found");
            }

            return strRet;
        }

        /// <summary>
        /// A utility fucntion to check various parameters to see if they are (likely or not) correct
        /// </summary>
        /// <param name="id"></param>
        /// <param name="fpgaReg"></param>
        /// <param name="bitFieldLen"></param>
        /// <param name="bitFieldStart"></param>
        /// <param name="fpgaOffset"></param>
        /// <param name="fpgaMultiplier"></param>
        private void checkFpgaRegParams(JSR_PropertyIDEnum id, Int32 fpgaReg, Int32 bitFieldLen, Int32 bitFieldStart, Int32 fpgaOffset, Int32 fpgaMultiplier)
        {
            // (0x7f & fpgaReg) ^ fpgaReg keeps only the bits above 0x7f, so together with the zero
            // test this limits fpgaReg to 1..127. For example, 0x85 leaves 0x80 and throws, while
            // 0x24 leaves 0 and passes. Bit 0x80 stays clear for the accessors, which OR it in
            // when reading.
            if ((0x00000000 >= fpgaReg) || (0x00000000 < (0x7f & fpgaReg ^ fpgaReg))) //HARD-CODED-VALUE
            {
                m_strLastError = "Cannot access hardware property '" + id.ToString() + " because fpgaReg value '" + fpgaReg.ToString() + "' is out of range.";
                throw new UsbPrException(m_strLastError);
            }
            else if ((0x00000000 >= bitFieldLen) || (bitFieldLen > BITFIELD_LENGTH_MASKS.Length))
            {
                m_strLastError = "Cannot access hardware property '" + id.ToString() + " because bit field length value '" + bitFieldLen.ToString() + "' is out of range.";
                throw new UsbPrException(m_strLastError);
            }
            else if ((0x00000000 > bitFieldStart) || (bitFieldStart >= 0x10)) //HARD-CODED-VALUE
            {
                m_strLastError = "Cannot access hardware property '" + id.ToString() + " because bit field start value '" + bitFieldStart.ToString() + "' is out of range.";
                throw new UsbPrException(m_strLastError);
            }

            else if ((sbyte.MinValue > fpgaOffset) || (fpgaOffset > sbyte.MaxValue))
            {
                m_strLastError = "Cannot access hardware property '" + id.ToString() + " because offset value '" + fpgaOffset.ToString() + "' is out of range.";
                throw new UsbPrException(m_strLastError);
            }
            else if ((sbyte.MinValue > fpgaMultiplier) || (fpgaMultiplier > sbyte.MaxValue) || (0x0000000 == fpgaMultiplier))
            {
                m_strLastError = "Cannot access hardware property '" + id.ToString() + " because multiplier value '" + fpgaMultiplier.ToString() + "' is out of range.";
                throw new UsbPrException(m_strLastError);
            }
        }

        /// <summary>
        /// Gets the property as an int, reads data from hardware
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Int32 getInt32PropFromHardware(JSR_PropertyIDEnum id, Int32 iDevHashCode)
        {
            // Reads an integer property of the given device from its register. With Attribs bit
            // 0x8000 the value spans two registers; with bit 0x100 it is LimitHi divided by the
            // field; otherwise it is (field - offset) / multiplier in integer arithmetic.
            Int32 iRet = 0x00000000;
            Int32 iTemp = 0x00000000;

            Dictionary<Int32, APIProperty> dictProps = m_knownDevices[iDevHashCode].DictProps;

            APIProperty prop = dictProps[(Int32)id];

            Int32 fpgaReg = prop.FpgaReg;
            Int32 bitFieldLen = prop.BitFieldLen;
            Int32 bitFieldMask = BITFIELD_LENGTH_MASKS[bitFieldLen - 0x00000001];
            Int32 bitFieldStart = prop.BitFieldStart;
            Int32 offset = prop.FpgaOffset;
            Int32 multiplier = prop.FpgaMultiplier;

            // Taken before the access: the USB exception count of the selected channel, not of
            // iDevHashCode. It decides below whether a UsbIOException is rethrown.
            Int32 iMaxAllowedUsbExceptions = GetNumberOfUsbExceptionsOnCurrentDevice();

            checkFpgaRegParams(id, fpgaReg, bitFieldLen, bitFieldStart, offset, multiplier);

            try
            {
                lock (this)
                {
                    if (0x0 != (prop.Attribs & 0x8000))
                    {
                        Int32 iLowWord = m_form.accessFpgaRegister(0x80 | fpgaReg, 0x00, iDevHashCode);

                        Int32 iHighWord = m_form.accessFpgaRegister(0x80 | (fpgaReg + 0x1), 0x00, iDevHashCode);

                        // Low word from fpgaReg and high word from fpgaReg + 1: 0x1234 and 0x0001
                        // give 0x00011234.
                        iRet = iHighWord << 16 | iLowWord;

                        JSRDotNET_Logger.logstrVerbose("JSR_Simple.getInt32PropFromHardware(" + id + ") read reg# 0x" + fpgaReg.ToString("x2") + " which was raw value '0x" + iLowWord.ToString("x4") + "' and Reg[0x" + (fpgaReg + 0x01).ToString("x2") + "] = '0x" + iHighWord.ToString("x4") + "' and is returning value: " + iRet);
                    }
                    else
                    {
                        iTemp = m_form.accessFpgaRegister(0x80 | fpgaReg, 0x00, iDevHashCode);
                        // Example: a register value of 0x0310 with start 8 and length 2 (mask 0x3)
                        // gives 0x3.
                        iRet = (Int32)(iTemp >> bitFieldStart) & bitFieldMask;
                        if (0x0 != (prop.Attribs & 0x100))
                        {
                            // With LimitHi 625000 and a field of 625 this gives 1000. A field of 0
                            // throws DivideByZeroException, which the UsbIOException catch below
                            // does not handle.
                            iRet = (Int32)(prop.LimitHi / iRet);
                        }
                        else
                        {
                            // Integer division truncates toward zero: with offset 40 and
                            // multiplier 2, a field of 17 gives (17 - 40) / 2 = -11.
                            iRet -= offset;
                            iRet /= multiplier;
                        }

                        JSRDotNET_Logger.logstrVerbose("JSR_Simple.getInt32PropFromHardware(" + id + ") read reg# 0x" + fpgaReg.ToString("x2") + " which was raw value '0x" + iTemp.ToString("x4") + "' and is returning value: " + iRet);
                    }
                }
            }
            catch (UsbIOException)
            {
                // Up to the allowed count, the failure does not propagate and LimitLo is returned
                // in place of a reading.
                if (iMaxAllowedUsbExceptions > MAX_ALLOWED_USB_EXCEPTIONS)
                {
                    throw;
                }
                else
                {
                    iRet = (Int32)prop.LimitLo;
                }
            }

            return iRet;
        }

        /// <summary>
        /// Writes an integer property into the device's register, mirroring the read conversions: a
        /// 32-bit value split over two registers, a whole 16-bit register, or a partial field
        /// merged into the cached register contents.
        /// </summary>
        public void setInt32PropFromHardware(JSR_PropertyIDEnum id, Int32 value, Int32 iDevHashCode)
        {
            Int32 iData = 0x00000000;
            UsbPrDevice dev = m_knownDevices[iDevHashCode];

            APIProperty prop = dev.DictProps[(Int32)id];

            Int32 fpgaReg = prop.FpgaReg;
            Int32 bitFieldLen = prop.BitFieldLen;
            // The length is checked before the mask lookup, so a bad length raises UsbPrException
            // rather than an index error.
            if ((0x00000000 >= bitFieldLen) || (bitFieldLen > BITFIELD_LENGTH_MASKS.Length))
            {
                throw new UsbPrException("Error: Prop with id: " + id.ToString() + " had illegal bitfield len of '" + bitFieldLen + "'");
            }
            Int32 bitFieldMask = BITFIELD_LENGTH_MASKS[bitFieldLen - 0x00000001];
            Int32 bitFieldStart = prop.BitFieldStart;
            Int32 offset = prop.FpgaOffset;
            Int32 multiplier = prop.FpgaMultiplier;

            Int32 iMaxAllowedUsbExceptions = GetNumberOfUsbExceptionsOnCurrentDevice();

            checkFpgaRegParams(id, fpgaReg, bitFieldLen, bitFieldStart, offset, multiplier);

            try
            {
                lock (this)
                {
                    if (0x0 != (prop.Attribs & 0x8000))
                    {
                        // Example: 0x00011234 writes 0x1234 to fpgaReg and then 0x0001 to fpgaReg
                        // + 1, low word first.
                        Int32 iHighWord = 0xffff & (value >> 0x10);
                        Int32 iLowWord = 0xffff & (value);

                        JSRDotNET_Logger.logstrDefault("JSR_Simple.setInt32PropFromHardware(" + id + ") write reg# 0x" + fpgaReg.ToString("x2") + " with raw value '0x" + iLowWord.ToString("x4") + "' and wrote reg[0x" + (fpgaReg + 0x01).ToString("x2") + "] with '0x" + iHighWord.ToString("x4") + "',  prop value: " + value);

                        m_form.accessFpgaRegister(fpgaReg, iLowWord, iDevHashCode);
                        m_form.accessFpgaRegister(fpgaReg + 0x1, iHighWord, iDevHashCode);
                    }
                    else if (16 == bitFieldLen)
                    {
                        if ((prop.Attribs & 0x100) != 0)
                        {
                            // Inverse form: with LimitHi 625000, a value of 1000 stores 625. A
                            // value of 0 throws DivideByZeroException.
                            iData = (Int32)prop.LimitHi / value;
                        }
                        else
                        {
                            iData = value * multiplier;
                            iData += offset;
                        }

                        // Accepts -0x10000 through 0xFFFF and then keeps the low 16 bits, so -1 is
                        // written as 0xFFFF.
                        if (-0x10000 > iData || 0xffff < iData) //HARD-CODED-VALUE
                        {
                            m_strLastError = "Could not set hardware property '" + id.ToString() + "' because value '" + value.ToString() + "' was out of range. Off: " + offset.ToString() + " Mult: " + multiplier.ToString();
                            throw new UsbPrException(m_strLastError);
                        }
                        iData &= 0xffff;

                        JSRDotNET_Logger.logstrDefault("JSR_Simple.setInt32PropFromHardware(" + id + ") write reg# 0x" + fpgaReg.ToString("x2") + " with raw value '0x" + iData.ToString("x4") + "' prop value: " + value);

                        m_form.accessFpgaRegister(fpgaReg, iData, iDevHashCode);
                    }
                    else
                    {
                        // In C#, << binds looser than +, so this is (value * multiplier + offset)
                        // << bitFieldStart. The register is not read back; the cached
                        // LastKnownFpgaRegContents supplies the other bits. Example: with cache
                        // 0x0100, start 4, length 1, multiplier -1 and offset 1, value 0 gives 1
                        // << 4 = 0x10 and writes 0x0110, while value 1 gives 0 and writes 0x0100.
                        Int32 iTemp = value * multiplier + offset << bitFieldStart;

                        iData = dev.LastKnownFpgaRegContents[fpgaReg];
                        iData &= ~(BITFIELD_LENGTH_MASKS[bitFieldLen - 0x00000001] << bitFieldStart);
                        // Bits of iTemp outside the field are masked off, so a value too wide for
                        // the field is truncated to its width rather than rejected.
                        iData |= (iTemp & (BITFIELD_LENGTH_MASKS[bitFieldLen - 0x00000001] << bitFieldStart));

                        JSRDotNET_Logger.logstrDefault("JSR_Simple.setInt32PropFromHardware(" + id + ") write reg# 0x" + fpgaReg.ToString("x2") + " with raw value '0x" + iData.ToString("x4") + "' prop value: " + value);

                        //REM: iData is an additive representation of bits.  It's many individual values scaled, than masked, than shifted by the scale amount,
                        //  and 'or'ed together to create the actual value to write to the hardware unit by the fpga (fpga def specifies what each value is)
                        m_form.accessFpgaRegister(fpgaReg, iData, iDevHashCode);

                        //REM: update the cheater struct to 'cheat' and save some writes.
                        dev.LastKnownFpgaRegContents[fpgaReg] = (UInt16)iData;
                    }
                }
            }
            catch (UsbIOException)
            {
                // Up to the allowed count, a failed write is dropped without raising anything.
                if (iMaxAllowedUsbExceptions > MAX_ALLOWED_USB_EXCEPTIONS)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the property as a double, reads data from hardware
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Double getDoublePropFromHardware(JSR_PropertyIDEnum id, Int32 iDevHashCode)
        {
            // Extracts the field like the integer read but divides in floating point: with offset
            // 40 and multiplier 2, a field of 17 gives -11.5. This read has no 32-bit or inverse
            // branch.
            Double dRet = 0;
            Int32 iTemp = 0x00000000;

            UsbPrDevice dev = m_knownDevices[iDevHashCode];

            APIProperty prop = dev.DictProps[(Int32)id];

            Int32 fpgaReg = prop.FpgaReg;
            Int32 bitFieldLen = prop.BitFieldLen;
            Int32 bitFieldMask = BITFIELD_LENGTH_MASKS[bitFieldLen - 0x00000001];
            Int32 bitFieldStart = prop.BitFieldStart;
            Int32 offset = prop.FpgaOffset;
            Int32 multiplier = prop.FpgaMultiplier;

            Int32 iMaxAllowedUsbExceptions = GetNumberOfUsbExceptionsOnCurrentDevice();

            checkFpgaRegParams(id, fpgaReg, bitFieldLen, bitFieldStart, offset, multiplier);

            try
            {
                lock (this)
                {
                    Int32 iData = m_form.accessFpgaRegister(0x80 | fpgaReg, 0x00, iDevHashCode);
                    iTemp = (Int32)(iData >> bitFieldStart) & bitFieldMask;
                    iTemp -= offset;
                    dRet = ((Double)iTemp) / ((Double)multiplier);

                    JSRDotNET_Logger.logstrDefault("JSR_Simple.getDoublePropFromHardware(" + id + ") read reg# 0x" + fpgaReg.ToString("x2") + " which was raw value '0x" + iData.ToString("x4") + "' and is returning value: " + dRet);
                }
            }
            catch (UsbIOException)
            {
                // Same rule as the integer read: below the allowed count, LimitLo comes back in
                // place of a reading.
                if (iMaxAllowedUsbExceptions > MAX_ALLOWED_USB_EXCEPTIONS)
                {
                    throw;
                }
                else
                {
                    dRet = prop.LimitLo;
                }
            }

            return dRet;
        }

        /// <summary>
        /// Double counterpart of setInt32PropFromHardware without the 32-bit and inverse branches.
        /// The cast truncates value * multiplier toward zero before the offset is added.
        /// </summary>
        public void setDoublePropFromHardware(JSR_PropertyIDEnum id, Double value, Int32 iDevHashCode)
        {
            Int32 iData = 0x00000000;
            UsbPrDevice dev = m_knownDevices[iDevHashCode];

            APIProperty prop = dev.DictProps[(Int32)id];

            Int32 fpgaReg = prop.FpgaReg;
            Int32 bitFieldLen = prop.BitFieldLen;
            Int32 bitFieldMask = BITFIELD_LENGTH_MASKS[bitFieldLen - 0x00000001];
            Int32 bitFieldStart = prop.BitFieldStart;
            Int32 offset = prop.FpgaOffset;
            Int32 multiplier = prop.FpgaMultiplier;

            Int32 iMaxAllowedUsbExceptions = GetNumberOfUsbExceptionsOnCurrentDevice();

            checkFpgaRegParams(id, fpgaReg, bitFieldLen, bitFieldStart, offset, multiplier);

            try
            {
                lock (this)
                {
                    if (16 == bitFieldLen)
                    {
                        // Example with multiplier 2 and offset 40: -11.5 gives -23 + 40 = 17, and
                        // 10.3 gives 20.6, cast to 20, plus 40 = 60.
                        iData = (Int32)(value * multiplier);
                        iData += offset;

                        if (-0x10000 > iData || 0xffff < iData) //HARD-CODED-VALUE
                        {
                            m_strLastError = "Could not set hardware property '" + id.ToString() + "' because value '" + value.ToString() + "' was out of range. Off: " + offset.ToString() + " Mult: " + multiplier.ToString();
                            throw new UsbPrException(m_strLastError);
                        }
                        iData &= 0xffff;

                        JSRDotNET_Logger.logstrDefault("JSR_Simple.setDoublePropFromHardware(" + id + ") write reg# 0x" + fpgaReg.ToString("x2") + " with raw value '0x" + iData.ToString("x4") + "' prop value: " + value);

                        m_form.accessFpgaRegister(fpgaReg, iData, iDevHashCode);
                    }
                    else
                    {
                        Int32 iTemp = (Int32)(value * multiplier) + offset;

                        iData = dev.LastKnownFpgaRegContents[fpgaReg];

                        // The cached register is shifted down so the field sits at bit 0. The
                        // field bits are then cleared and replaced, and the result is shifted back
                        // into place before it is written and cached.
                        iData >>= bitFieldStart;
                        iData &= ~(BITFIELD_LENGTH_MASKS[bitFieldLen - 0x00000001]);
                        iData |= (iTemp & BITFIELD_LENGTH_MASKS[bitFieldLen - 0x00000001]);

                        iData <<= bitFieldStart;

                        JSRDotNET_Logger.logstrDefault("JSR_Simple.setDoublePropFromHardware(" + id + ") write reg# 0x" + fpgaReg.ToString("x2") + " with raw value '0x" + iData.ToString("x4") + "' prop value: " + value);

                        m_form.accessFpgaRegister(fpgaReg, iData, iDevHashCode);
                        
                        //REM: update the cheater struct to 'cheat' and save some writes.
                        dev.LastKnownFpgaRegContents[fpgaReg] = (UInt16)iData;
                    }
                }
            }
            catch (UsbIOException)
            {
                if (iMaxAllowedUsbExceptions > MAX_ALLOWED_USB_EXCEPTIONS)
                {
                    throw;
                }
            }
        }

        public bool CheckIfPropertyExists(Int32 propID)
        {
            // The bounds check runs first, so with no channel selected this throws rather than
            // returning false, except while init has the check disabled.
            checkChannelIndexBounds(m_iChannelIndex);
            return DictPropsCurChannel.ContainsKey(propID);
        }

        /// <summary>
        /// A protected class member allowing direct read access to the class APIProperty
        /// data structure / list / dictionary (for serialization etc).
        /// </summary>
        protected internal Dictionary<Int32, APIProperty> DictPropsCurChannel
        {
            // Returns the selected device's DictProps. With no channel selected it returns a new
            // empty dictionary, so callers then report the id as not found.
            get
            {
                if (m_iChannelIndex >= 0)
                {
                    checkChannelIndexBounds(m_iChannelIndex);

                    Int32 iHashCode = m_listHashCodes[m_iChannelIndex];
                    if (!m_knownDevices.ContainsKey(iHashCode))
                    {
                        m_strLastError = "JSR_Simple.DictPropsCurChannel.get failed.  Hashcode " + iHashCode + "  channel: " + m_iChannelIndex.ToString() + " (nCHan: " + ChannelCount.ToString() + " ) didn't match any known device.";

                        throw new UsbPrException(m_strLastError);
                    }

                    Dictionary<Int32, APIProperty> dict = m_knownDevices[m_listHashCodes[m_iChannelIndex]].DictProps;
                    return dict;
                }
                return new Dictionary<Int32, APIProperty>();
            }
        }

        /// <summary>
        /// Retrieves the string contained in a string property of the API.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public String get_PropertyString(JSR_PropertyIDEnum id)
        {
            // Three ids bypass the dictionary: the library version comes from the executing
            // assembly, the serial from the selected device (null when none is selected), and the
            // firmware version from the hardware path. Any other id uses the first stored string,
            // or getStringPropFromHardware for hardware-backed entries.
            String strRet = null;
            String strError = null;

            try
            {
                lock (this)
                {
                    if (id == JSR_PropertyIDEnum.JSR_ID_LibraryVersionString)
                    {
                        strRet = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    }
                    else if (id == JSR_PropertyIDEnum.JSR_ID_InstrumentSerNum)
                    {
                        if (m_iChannelIndex >= 0)
                        {
                            checkChannelIndexBounds(m_iChannelIndex);

                            Int32 iHashCode = m_listHashCodes[m_iChannelIndex];

                            if (!m_knownDevices.ContainsKey(iHashCode))
                            {
                                m_strLastError = "JSR_Simple.get_PropertyString() failed.  Hashcode " + iHashCode + "  channel: " + m_iChannelIndex.ToString() + " (nCHan: " + ChannelCount.ToString() + " ) didn't match any known device.";

                                throw new UsbPrException(m_strLastError);
                            }

                            strRet = m_knownDevices[m_listHashCodes[m_iChannelIndex]].SerialNumber;
                        }
                    }
                    else if (id == JSR_PropertyIDEnum.JSR_ID_InstrumentFirmwareVer)
                    {
                        strRet = getStringPropFromHardware(id);

                    }
                    else
                    {
                        Dictionary<Int32, APIProperty> dictPropsCurChannel = DictPropsCurChannel;
                        if (!dictPropsCurChannel.ContainsKey((Int32)id))
                        {
                            strError = "JSR_Simple.get_PropertyString( " + id.ToString() + " ) property not found in dictionary for this device";
                        }
                        else
                        {
                            APIProperty prop = dictPropsCurChannel[(Int32)id];
                            if (!prop.IsHardware)
                            {
                                strRet = prop.StringValues[0x00000000];
                            }
                            else
                            {
                                strRet = getStringPropFromHardware(id);
                            }
                            JSRDotNET_Logger.logstrDefault("JSR_Simple.get_PropertyString(" + id + ") returning: " + strRet);
                        }
                    }
                }
            }
            catch (UsbIOException)
            {
                // A USB failure is reported as the text '(error)' instead of an exception.
                strRet = "(error)";
            }

            // Missing-property errors are held in strError and thrown here after the lock is
            // released, with the message also kept in m_strLastError.
            if (strError != null)
            {
                m_strLastError = strError;

                throw new UsbPrException(strError);
            }
            return strRet;
        }

        internal void incrementStatsProperty(JSR_PropertyIDEnum id, Int32 iDevHashCode)
        {
            // Bumps one per-device counter; unknown hash codes and ids outside the four counters
            // are ignored.
            if (m_knownDevices.ContainsKey(iDevHashCode))
            {
                UsbPrDevice dev = m_knownDevices[iDevHashCode];
                switch (id)
                {
                    case JSR_PropertyIDEnum.JSR_ID_InstrumentNumPacketsSent:
                        dev.NumPacketsSent++;
                        break;
                    case JSR_PropertyIDEnum.JSR_ID_InstrumentNumPacketsRcvd:
                        dev.NumPacketsRcvd++;
                        break;
                    case JSR_PropertyIDEnum.JSR_ID_InstrumentNumUsbRetries:
                        dev.NumUsbRetries++;
                        break;
                    case JSR_PropertyIDEnum.JSR_ID_InstrumentNumUsbExceptions:
                        dev.NumUsbExceptions++;
                        break;
                }
            }
        }
        /// <summary>
        /// Returns true and fills iRet for the five statistics ids of the selected channel, and
        /// false for any other id so callers go on to the dictionary. With no channel selected, or
        /// when an exception is swallowed, the result stays true with iRet 0, so callers treat the
        /// id as handled.
        /// </summary>
        private Boolean handleStatsProperty(JSR_PropertyIDEnum id, out Int32 iRet)
        {
            bool bRet = true;
            iRet = 0x00000000;

            try
            {
                if (m_iChannelIndex >= 0)
                {
                    checkChannelIndexBounds(m_iChannelIndex);

                    Int32 iHashCode = m_listHashCodes[m_iChannelIndex];

                    UsbPrDevice dev = m_knownDevices[iHashCode];

                    switch (id)
                    {
                        case JSR_PropertyIDEnum.JSR_ID_InstrumentNumPacketsSent:
                            iRet = (Int32)dev.NumPacketsSent;
                            break;
                        case JSR_PropertyIDEnum.JSR_ID_InstrumentNumPacketsRcvd:
                            iRet = (Int32)dev.NumPacketsRcvd;
                            break;
                        case JSR_PropertyIDEnum.JSR_ID_InstrumentNumUsbRetries:
                            iRet = dev.NumUsbRetries;
                            break;
                        case JSR_PropertyIDEnum.JSR_ID_InstrumentNumUsbExceptions:
                            iRet = dev.NumUsbExceptions;
                            break;

                        case JSR_PropertyIDEnum.JSR_ID_InstrumentNumSecondsConnected:
                            TimeSpan ts = DateTime.Now.Subtract(dev.TimeAttached);
                            // Whole seconds since attach, truncated: 2.9 s gives 2.
                            iRet = (Int32)(ts.TotalMilliseconds / 1000.0);
                            break;

                        default:
                            iRet = 0x00000000;
                            bRet = false;
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }


            return bRet;
        }

        public Int32 GetNumberOfUsbExceptionsOnCurrentDevice()
        {
            bool bRet = true;
            Int32 iRet = 0x00000000;

            // Whether the id was handled is ignored, so with no channel selected this returns 0.
            bRet = handleStatsProperty(JSR_PropertyIDEnum.JSR_ID_InstrumentNumUsbExceptions, out iRet);

            return iRet;
        }

        /// <summary>
        /// Reads an integer property of the current channel.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Int32 get_PropertyInt32(JSR_PropertyIDEnum id)
        {

            // Order of lookup: statistics ids, then the diagnostic register number and value, then
            // the dictionary. Because handleStatsProperty treats every id as handled with 0 when
            // no channel is selected, this returns 0 in that state rather than throwing.
            Int32 iRet = 0x00000000;
            String strError = null;
            try
            {
                lock (this)
                {

                    if (!handleStatsProperty(id, out iRet))
                    {
                        if (id == JSR_PropertyIDEnum.JSR_ID_InstrumentDiagRegNum)
                        {
                            iRet = m_iDiagFpgaRegNum;
                        }
                        else if (id == JSR_PropertyIDEnum.JSR_ID_InstrumentDiagRegValue)
                        {
                            if (m_iChannelIndex >= 0)
                            {
                                checkChannelIndexBounds(m_iChannelIndex);

                                // Reads the register chosen through JSR_ID_InstrumentDiagRegNum on
                                // the selected channel, with 0x80 ORed in as for the other reads.
                                iRet = m_form.accessFpgaRegister(m_iDiagFpgaRegNum | 0x80, 0x00, m_listHashCodes[m_iChannelIndex]);//HARD-CODED-VALUE
                            }
                        }
                        else
                        {
                            Dictionary<Int32, APIProperty> dictPropsCurChannel = DictPropsCurChannel;
                            if (!dictPropsCurChannel.ContainsKey((Int32)id))
                            {
                                strError = "JSR_Simple.get_PropertyInt32( " + id.ToString() + " ) property not found in dictionary for this device";
                            }
                            else
                            {
                                APIProperty prop = dictPropsCurChannel[(Int32)id];
                                if (!prop.IsHardware)
                                {
                                    iRet = prop.Int32Values[0x00000000];
                                }
                                else
                                {
                                    try
                                    {
                                        // A UsbIOException rethrown by the hardware read is
                                        // swallowed here, leaving iRet at the 0 set by
                                        // handleStatsProperty.
                                        iRet = getInt32PropFromHardware(id);
                                    }
                                    catch (UsbIOException)
                                    {
                                        // The API will always return a value, even if USB is hosed on this device.
                                        // this way we don't error out and die...
                                    }
                                }
                                JSRDotNET_Logger.logstrVerbose("JSR_Simple.get_PropertyInt32(" + id + ") returning: " + iRet);
                            }
                        }
                    }
                }
            }
            finally
            {

            }

            if (strError != null)
            {
                m_strLastError = strError;

                throw new UsbPrException(strError);
            }

            return iRet;
        }

        public Int32 get_PropertyInt32(JSR_PropertyIDEnum id, Int32 index)
        {
            // Works like the single-value overload, but checks index against ElementCount for
            // dictionary entries. Hardware-backed entries ignore index and return the single
            // register value, and their USB exceptions are not caught here.
            Int32 iRet = 0x00000000;
            String strError = null;
            try
            {
                lock (this)
                {
                    if (!handleStatsProperty(id, out iRet))
                    {
                        if (id == JSR_PropertyIDEnum.JSR_ID_InstrumentDiagRegNum)
                        {
                            iRet = m_iDiagFpgaRegNum;
                        }
                        else if (id == JSR_PropertyIDEnum.JSR_ID_InstrumentDiagRegValue)
                        {
                            if (m_iChannelIndex >= 0)
                            {
                                checkChannelIndexBounds(m_iChannelIndex);

                                iRet = m_form.accessFpgaRegister(m_iDiagFpgaRegNum | 0x80, 0x00, m_listHashCodes[m_iChannelIndex]);//HARD-CODED-VALUE
                            }
                        }
                        else
                        {

                            Dictionary<Int32, APIProperty> dictPropsCurChannel = DictPropsCurChannel;
                            if (!dictPropsCurChannel.ContainsKey((Int32)id))
                            {
                                strError = "JSR_Simple.get_PropertyInt32( " + id.ToString() + " ) property not found in dictionary for this device";
                            }
                            else
                            {

                                APIProperty prop = dictPropsCurChannel[(Int32)id];
                                if (index >= prop.ElementCount)
                                {
                                    strError = "JSR_Simple.get_PropertyInt32( " + id.ToString() + ", " + index + "  ) Err index > than elem count (" + prop.ElementCount + ").";
                                }
                                else if (!prop.IsHardware)
                                {
                                    iRet = prop.Int32Values[index];
                                }
                                else
                                {
                                    iRet = getInt32PropFromHardware(id);
                                }
                                JSRDotNET_Logger.logstrDefault("JSR_Simple.get_PropertyInt32(" + id + ") returning: " + iRet);
                            }
                        }
                    }
                }
            }
            finally
            {

            }

            if (strError != null)
            {
                m_strLastError = strError;

                throw new UsbPrException(strError);
            }

            return iRet;
        }

        public Double get_PropertyDouble(JSR_PropertyIDEnum id, Int32 index)
        {
            // The index is checked against ElementCount before any read, and the channel bounds
            // check at the end runs only after a value has been obtained.
            Double dRet = 0;
            String strError = null;
            try
            {
                lock (this)
                {
                    Dictionary<Int32, APIProperty> dictPropsCurChannel = DictPropsCurChannel;
                    if (!dictPropsCurChannel.ContainsKey((Int32)id))
                    {
                        strError = "JSR_Simple.get_PropertyDouble( " + id.ToString() + " ) property not found in dictionary for this device";
                    }
                    else
                    {
                        APIProperty prop = dictPropsCurChannel[(Int32)id];
                        if (index >= prop.ElementCount)
                        {
                            strError = "JSR_Simple.get_PropertyDouble( " + id.ToString() + " ) property has only " + prop.ElementCount + " elements, but index was " + index;
                        }
                        else if (!prop.IsHardware)
                        {
                            dRet = prop.DoubleValues[index];
                        }
                        else
                        {
                            dRet = getDoublePropFromHardware(id);
                        }
                        JSRDotNET_Logger.logstrDefault("JSR_Simple.get_PropertyDouble(" + id + ") returning: " + dRet);
                    }
                }
            }
            finally
            {

            }

            if (strError != null)
            {
                m_strLastError = strError;

                throw new UsbPrException(strError);
            }

            checkChannelIndexBounds(m_iChannelIndex);

            return dRet;
        }

        public Double get_PropertyDouble(JSR_PropertyIDEnum id)
        {
            // Returns element 0 for stored entries; errors are raised in the same order as in the
            // indexed overload.
            Double dRet = 0;
            String strError = null;
            try
            {
                lock (this)
                {
                    Dictionary<Int32, APIProperty> dictPropsCurChannel = DictPropsCurChannel;
                    if (!dictPropsCurChannel.ContainsKey((Int32)id))
                    {
                        strError = "JSR_Simple.get_PropertyDouble( " + id.ToString() + " ) property not found in dictionary for this device";
                    }
                    else
                    {
                        APIProperty prop = dictPropsCurChannel[(Int32)id];
                        if (!prop.IsHardware)
                        {
                            dRet = prop.DoubleValues[0x00000000];
                        }
                        else
                        {
                            dRet = getDoublePropFromHardware(id);
                        }
                        JSRDotNET_Logger.logstrDefault("JSR_Simple.get_PropertyDouble(" + id + ") returning: " + dRet);
                    }
                }
            }
            finally
            {
            }

            if (strError != null)
            {
                m_strLastError = strError;
                throw new UsbPrException(strError);
            }

            checkChannelIndexBounds(m_iChannelIndex);

            return dRet;
        }

        /// <summary>
        /// Synonym for get_PropertyInt32, first index.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool get_PropertyBool(JSR_PropertyIDEnum id)
        {
            // Any non-zero value counts as true.
            return (0 != get_PropertyInt32(id));
        }

        /// <summary>
        /// Synonym for get_PropertyInt32.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Int32 get_PropertyEnum(JSR_PropertyIDEnum id)
        {
            return get_PropertyInt32(id);
        }

        public Int32 get_PropertyStatus(JSR_PropertyIDEnum id)
        {
            return get_PropertyInt32(id);
        }

        /// <summary>
        /// Diagnostic ids are handled first: the register number must be 1..127, the same range
        /// checkFpgaRegParams allows, and the value is written straight to that register without
        /// 0x80, like other writes. Other ids need write attribute bit 0x2 and a value within
        /// LimitLo..LimitHi.
        /// </summary>
        public void set_PropertyInt32(JSR_PropertyIDEnum id, Int32 value)
        {
            String strError = null;

            try
            {
                lock (this)
                {

                    if (id == JSR_PropertyIDEnum.JSR_ID_InstrumentDiagRegNum)
                    {
                        if (value > 0x7f || value < 0x1)
                        {
                            throw new UsbPrException("set_PropertyInt32(JSR_ID_InstrumentDiagRegNum) error.  Value must be between 1 and 127");
                        }

                        m_iDiagFpgaRegNum = value;
                    }
                    else if (id == JSR_PropertyIDEnum.JSR_ID_InstrumentDiagRegValue)
                    {
                        if (m_iChannelIndex >= 0)
                        {
                            checkChannelIndexBounds(m_iChannelIndex);

                            JSRDotNET_Logger.logstrDefault("JSR_Simple.set_PropertyInt32( Register:" + m_iDiagFpgaRegNum + ") to: " + value);
                            m_form.accessFpgaRegister(m_iDiagFpgaRegNum, value, m_listHashCodes[m_iChannelIndex]);
                        }
                    }
                    else
                    {
                        Dictionary<Int32, APIProperty> dictPropsCurChannel = DictPropsCurChannel;
                        if (!dictPropsCurChannel.ContainsKey((Int32)id))
                        {
                            strError = "JSR_Simple.set_PropertyInt32( " + id.ToString() + " ) property not found in dictionary for this device";
                        }
                        else
                        {
                            APIProperty prop = dictPropsCurChannel[(Int32)id];
                            if (0x0 == (prop.Attribs & 0x2))
                            {
                                strError = "JSR_Simple.set_PropertyInt32( " + id.ToString() + " ) cannot set property, it does not have attribute JSR_ATTRIB_WRITE";
                            }
                            else
                            {

                                JSRDotNET_Logger.logstrDefault("JSR_Simple.set_PropertyInt32(" + id + ") to: " + value);

                                // Entry 2600, the lockout code in initPropertyListsCommon, skips
                                // the limit checks.
                                if (2600 != prop.PropID) //HARD-CODED-VALUE
                                {
                                    if (value > prop.LimitHi)
                                    {
                                        m_strLastError = "JSR_Simple.set_PropertyInt32(" + id.ToString() + ", " + value.ToString() + " ) failed because value is greater than LimitHi: " + prop.LimitHi.ToString();
                                        throw new UsbPrException(m_strLastError);
                                    }
                                    if (value < prop.LimitLo)
                                    {
                                        m_strLastError = "JSR_Simple.set_PropertyInt32(" + id.ToString() + ", " + value.ToString() + " ) failed because value is less than LimitLo: " + prop.LimitLo.ToString();
                                        throw new UsbPrException(m_strLastError);
                                    }
                                }
                                // Stored entries keep only element 0; an entry with no elements
                                // keeps its value without any error.
                                if (!prop.IsHardware)
                                {
                                    if (prop.ElementCount > 0x00000000 && prop.Int32Values.Length > 0x00000000)
                                    {
                                        prop.Int32Values[0x00000000] = value;
                                    }
                                }
                                else
                                {
                                    setInt32PropFromHardware(id, value);
                                }

                            }
                        }
                    }
                }
            }
            finally
            {

            }

            if (strError != null)
            {
                m_strLastError = strError;

                throw new UsbPrException(strError);
            }
        }

        public void set_PropertyDouble(JSR_PropertyIDEnum id, Double value)
        {
            // Same checks as set_PropertyInt32, but no id is exempt from the limits.
            // Hardware-backed entries go through setDoublePropFromHardware, whose conversion
            // truncates value * multiplier.
            String strError = null;

            try
            {
                lock (this)
                {
                    Dictionary<Int32, APIProperty> dictPropsCurChannel = DictPropsCurChannel;
                    if (!dictPropsCurChannel.ContainsKey((Int32)id))
                    {
                        strError = "JSR_Simple.set_PropertyDouble( " + id.ToString() + " ) property not found in dictionary for this device";
                    }
                    else
                    {

                        APIProperty prop = dictPropsCurChannel[(Int32)id];
                        if (0x0 == (prop.Attribs & 0x2))
                        {
                            strError = "JSR_Simple.set_PropertyDouble( " + id.ToString() + " ) cannot set property, it does not have attribute JSR_ATTRIB_WRITE";
                        }
                        else
                        {

                            JSRDotNET_Logger.logstrDefault("JSR_Simple.set_PropertyDouble(" + id + ") to: " + value);
                            if (value > prop.LimitHi)
                            {
                                m_strLastError = "JSR_Simple.set_PropertyDouble(" + id.ToString() + ", " + value.ToString() + " ) failed because value is greater than LimitHi: " + prop.LimitHi.ToString();
                                throw new UsbPrException(m_strLastError);
                            }
                            if (value < prop.LimitLo)
                            {
                                m_strLastError = "JSR_Simple.set_PropertyDouble(" + id.ToString() + ", " + value.ToString() + " ) failed because value is less than LimitLo: " + prop.LimitLo.ToString();
                                throw new UsbPrException(m_strLastError);
                            }

                            if (!prop.IsHardware)
                            {
                                if (prop.ElementCount > 0x0 && prop.DoubleValues.Length > 0x0)
                                {
                                    prop.DoubleValues[0x0] = value;
                                }
                            }
                            else
                            {
                                setDoublePropFromHardware(id, value);
                            }

                        }
                    }
                }
            }
            finally
            {

            }

            if (strError != null)
            {
                m_strLastError = strError;
                throw new UsbPrException(strError);
            }
        }

        public String get_PropertyDisplayString(JSR_PropertyIDEnum id)
        {
            // Returns the enum member's name, not the property's DisplayText;
            // get_PropertyInfoDisplayName returns that.
            String strRet = (id).ToString();

            return strRet;
        }

        /// <summary>
        /// A utility function to retreive a given property by its id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected internal APIProperty getPropertyFromID(JSR_PropertyIDEnum id)
        {
            // Takes no lock itself; the get_PropertyInfo and limit getters call it while holding
            // the monitor. It throws for an id missing from the selected dictionary, and with no
            // channel selected every id is missing.
            APIProperty retProp = null;
            String strError = null;

            Dictionary<Int32, APIProperty> dictPropsCurChannel = DictPropsCurChannel;
            if (!dictPropsCurChannel.ContainsKey((Int32)id))
            {
                strError = "JSR_Simple.getPropertyFromID( " + id.ToString() + " ) property not found in dictionary for this device";
            }
            else
            {
                retProp = dictPropsCurChannel[(Int32)id];
            }

            if (strError != null)
            {
                m_strLastError = strError;
                throw new UsbPrException(strError);
            }

            return retProp;
        }

        /// <summary>
        /// Gets the display name / label name of a given api property, synchronized against other access.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public String get_PropertyInfoDisplayName(JSR_PropertyIDEnum id)
        {
            // The get_PropertyInfo getters take the monitor so that a device change cannot swap
            // the dictionary in the middle of the lookup.
            String strRet;
            bool b = false;

            try
            {
                Monitor.Enter(this, ref b);
                strRet = getPropertyFromID(id).DisplayText;
            }
            finally
            {
                if (b)
                {
                    Monitor.Exit(this);
                }
            }
            return strRet;
        }

        public String get_PropertyInfoName(JSR_PropertyIDEnum id)
        {
            String strRet;
            bool b = false;

            try
            {
                Monitor.Enter(this, ref b);
                strRet = getPropertyFromID(id).Name;
            }
            finally
            {
                if (b)
                {
                    Monitor.Exit(this);
                }
            }
            return strRet;
        }

        /// <summary>
        /// Retrieve information about a specified property, synchronized
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Int32 get_PropertyInfoElementCount(JSR_PropertyIDEnum id)
        {
            Int32 iRet;
            bool b = false;

            try
            {
                Monitor.Enter(this, ref b);
                iRet = getPropertyFromID(id).ElementCount;
            }
            finally
            {
                if (b)
                {
                    Monitor.Exit(this);
                }
            }
            return iRet;
        }

        /// <summary>
        /// Access to a specified property's element type, synchronized
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Int32 get_PropertyInfoElementType(JSR_PropertyIDEnum id)
        {
            Int32 iRet;
            bool b = false;

            try
            {
                Monitor.Enter(this, ref b);
                iRet = getPropertyFromID(id).ElementType;
            }
            finally
            {
                if (b)
                {
                    Monitor.Exit(this);
                }
            }
            return iRet;
        }

        /// <summary>
        /// Access to the attributes of a given property, synchronized
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Int32 get_PropertyInfoElementAttribute(JSR_PropertyIDEnum id)
        {
            Int32 iRet = 0;
            bool b = false;

            try
            {
                Monitor.Enter(this, ref b);
                iRet = getPropertyFromID(id).Attribs;
            }
            finally
            {
                if (b)
                {
                    Monitor.Exit(this);
                }
            }
            return iRet;
        }

        public String get_DataTypeName(JSR_TypeEnum t)
        {
            String strRet = "Unknown";
            switch (t)
            {
                case JSR_TypeEnum.JSR_TYPE_ENUM_BOOL:
                    strRet = "boolean";
                    break;
                case JSR_TypeEnum.JSR_TYPE_ENUM_DOUBLE:
                    strRet = "double";
                    break;
                case JSR_TypeEnum.JSR_TYPE_ENUM_ENUM:
                    strRet = "enum";
                    break;
                case JSR_TypeEnum.JSR_TYPE_ENUM_HANDLE:
                    strRet = "handle";
                    break;
                case JSR_TypeEnum.JSR_TYPE_ENUM_INT32:
                    strRet = "int";
                    break;
                case JSR_TypeEnum.JSR_TYPE_ENUM_PROP_ID:
                    strRet = "propID";
                    break;
                case JSR_TypeEnum.JSR_TYPE_ENUM_STATUS:
                    strRet = "status";
                    break;
                case JSR_TypeEnum.JSR_TYPE_ENUM_STRING:
                    strRet = "string";
                    break;
            }
            return strRet;
        }

        public String get_ErrorString(JSR_StatusEnum status)
        {
            String strRet = status.ToString();
            return strRet;
        }

        public int get_PropertyMaxValueInt32(JSR_PropertyIDEnum id)
        {
            // Entries with Attribs bit 0x100 report fixed bounds here and in the minimum getter
            // instead of their stored limits. Other entries truncate the stored double limit to
            // int.
            Int32 iRet;
            bool b = false;
            APIProperty props;

            try
            {
                Monitor.Enter(this, ref b);
                props = getPropertyFromID(id);

                if (0 != (props.Attribs & 0x100))
                {
                    iRet = 25000; //HARD-CODED-VALUE
                }
                else
                {
                    iRet = (Int32)props.LimitHi;
                }
            }
            finally
            {
                if (b)
                {
                    Monitor.Exit(this);
                }
            }
            return iRet;
        }

        public int get_PropertyMinValueInt32(JSR_PropertyIDEnum id)
        {
            // Counterpart of get_PropertyMaxValueInt32 for the lower bound.
            Int32 iRet;
            bool b = false;
            APIProperty props;

            try
            {
                Monitor.Enter(this, ref b);
                props = getPropertyFromID(id);

                if (0 != (props.Attribs & 0x100))
                {
                    iRet = 200; //HARD-CODED-VALUE
                }
                else
                {
                    iRet = (Int32)props.LimitLo;
                }
            }
            finally
            {
                if (b)
                {
                    Monitor.Exit(this);
                }
            }
            return iRet;
        }

        public Double get_PropertyMaxValueDouble(JSR_PropertyIDEnum id)
        {
            // Double limits are returned as stored, with no special case for bit 0x100.
            Double dRet;
            bool b = false;

            try
            {
                Monitor.Enter(this, ref b);
                dRet = getPropertyFromID(id).LimitHi;
            }
            finally
            {
                if (b)
                {
                    Monitor.Exit(this);
                }
            }
            return dRet;
        }

        public Double get_PropertyMinValueDouble(JSR_PropertyIDEnum id)
        {
            Double dRet;
            bool b = false;

            try
            {
                Monitor.Enter(this, ref b);
                dRet = getPropertyFromID(id).LimitLo;
            }
            finally
            {
                if (b)
                {
                    Monitor.Exit(this);
                }
            }
            return dRet;
        }

        /// <summary>
        /// High-voltage enable of the pulser
        /// </summary>
        public JSR_BoolEnum PulserHVEnable
        {
            // Any non-zero reading maps to JSR_TRUE.
            get
            {
                JSR_BoolEnum result = JSR_BoolEnum.JSR_FALSE;

                Int32 retArg;
                if (get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_PulserHVEnable) == 0)
                {
                    retArg = 0x00000000; //HARD-CODED-VALUE: This value corresponds to the false value in the crossplatform uint32_t truth value encoding scheme
                }
                else
                {
                    retArg = 0x00000001; //HARD-CODED-VALUE: This value corresponds to the true value in the crossplatform uint32_t truth value encoding scheme
                }
                result = (JSR_BoolEnum)retArg;
                return result;
            }
            // Anything other than JSR_FALSE writes 1.
            set
            {
                if (value == JSR_BoolEnum.JSR_FALSE)
                {
                    this.set_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_PulserHVEnable, 0x00000000);
                }
                else
                {
                    this.set_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_PulserHVEnable, 0x00000001);
                }
            }
        }

        public JSR_BoolEnum PulserTriggerEnable
        {
            // Same mapping as PulserHVEnable, applied to the trigger enable entry.
            get
            {
                JSR_BoolEnum result = JSR_BoolEnum.JSR_FALSE;

                Int32 retArg;
                if (get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_PulserTriggerEnable) == 0)
                {
                    retArg = 0x00000000; //HARD-CODED-VALUE: This value corresponds to the false value in the crossplatform uint32_t truth value encoding scheme
                }
                else
                {
                    retArg = 0x00000001; //HARD-CODED-VALUE: This value corresponds to the true value in the crossplatform uint32_t truth value encoding scheme
                }
                result = (JSR_BoolEnum)retArg;
                return result;
            }
            set
            {
                if (value == JSR_BoolEnum.JSR_FALSE)
                {
                    this.set_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_PulserTriggerEnable, 0x00000000);
                }
                else
                {
                    this.set_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_PulserTriggerEnable, 0x00000001);
                }
            }
        }

        /// <summary>
        /// Reads and writes the channel trigger source id, not the pulser trigger source entry
        /// 4002.
        /// </summary>
        public Int32 PulserTriggerSource
        {
            get
            {
                return get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_ChannelTriggerSource);
            }
            set
            {
                set_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_ChannelTriggerSource, value);
            }
        }

        /// <summary>
        /// Accesses properties in the database
        /// </summary>
        public Int32 PulserInternalPRF
        {
            // Goes through the integer path, which applies the inverse conversion when the entry
            // has Attribs bit 0x100.
            get
            {
                return get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_PulserPRF);
            }
            set
            {
                set_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_PulserPRF, value);
            }
        }

        public Int32 InstrumentPowerLEDBlink
        {
            get
            {
                return get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentPowerLEDControl);
            }
            set
            {
                set_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentPowerLEDControl, value);
            }
        }

        /// <summary>
        /// This member and the damp-resistor and energy members down to PulserEnergyIndexMin return
        /// 0 without touching the device.
        /// </summary>
        public Int32 OpenLibraryStatus
        {
            get
            {
                return 0x0;
            }
        }
        public Int32 PulserDampResistorIndex
        {
            get
            {
                return 0x0;
            }
        }
        public Int32 PulserDampResistorIndexMax
        {
            get
            {
                return 0x0;
            }
        }
        public Int32 PulserDampResistorIndexMin
        {
            get
            {
                return 0x0;
            }
        }
        public Int32 PulserDampResistorOhms
        {
            get
            {
                return 0x0;
            }
        }
        public Int32 PulserEnergyIndex
        {
            get
            {
                return 0x0;
            }
        }
        public Int32 PulserEnergyIndexMax
        {
            get
            {
                return 0x0;
            }
        }
        public Int32 PulserEnergyIndexMin
        {
            get
            {
                return 0x0;
            }
        }

        #region receiver

        public Int32 ReceiverSignalSelect
        {
            get
            {
                return get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_ReceiverSignalSelect);
            }
            set
            {
                set_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_ReceiverSignalSelect, value);
            }
        }

        /// <summary>
        /// Access to the chosen receiver signal select key
        /// </summary>
        public String ReceiverSignalSelectString
        {
            // Returns the integer selection as text; setting is refused with an exception.
            get
            {
                return get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_ReceiverSignalSelect).ToString();
            }
            set
            {
                throw new UsbPrException("This propery not implemented in string form.");
            }
        }
        /// <summary>
        /// The filter index members below return 0 without touching the device.
        /// </summary>
        public Int32 ReceiverHPFilterIndex
        {
            get
            {
                return 0x0;
            }
        }
        public Int32 ReceiverHPFilterIndexMax
        {
            get
            {
                return 0x0;
            }
        }
        public Int32 ReceiverHPFilterIndexMin
        {
            get
            {
                return 0x0;
            }
        }
        public Int32 ReceiverLPFilterIndex
        {
            get
            {
                return 0x0;
            }
        }
        public Int32 ReceiverLPFilterIndexMax
        {
            get
            {
                return 0x0;
            }
        }
        public Int32 ReceiverLPFilterIndexMin
        {
            get
            {
                return 0x0;
            }
        }
        /// <summary>
        /// Reads the bandwidth through the integer path and widens it to double.
        /// </summary>
        public Double ReceiverBandwidth
        {
            get
            {
                return get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_ReceiverBandwidth);
            }
        }

        /// <summary>
        /// Access to the receiver gain value in double precision floating point
        /// </summary>
        public Double ReceiverGainDB
        {
            // The gain, through-gain and echo-gain members all read and write the same entry,
            // JSR_ID_ReceiverGainDB, so they share one value and one pair of limits.
            get
            {
                return get_PropertyDouble(JSR_PropertyIDEnum.JSR_ID_ReceiverGainDB);
            }
            set
            {
                set_PropertyDouble(JSR_PropertyIDEnum.JSR_ID_ReceiverGainDB, value);
            }
        }
        public Double ReceiverGainDBMax
        {
            get
            {
                return get_PropertyMaxValueDouble(JSR_PropertyIDEnum.JSR_ID_ReceiverGainDB);
            }
        }
        public Double ReceiverGainDBMin
        {
            get
            {
                return get_PropertyMinValueDouble(JSR_PropertyIDEnum.JSR_ID_ReceiverGainDB);
            }
        }
        public Double ReceiverThroughGainDB
        {
            get
            {
                return get_PropertyDouble(JSR_PropertyIDEnum.JSR_ID_ReceiverGainDB);
            }
            set
            {
                set_PropertyDouble(JSR_PropertyIDEnum.JSR_ID_ReceiverGainDB, value);
            }
        }
        public Double ReceiverThroughGainDBMax
        {
            get
            {
                return get_PropertyMaxValueDouble(JSR_PropertyIDEnum.JSR_ID_ReceiverGainDB);
            }
        }
        public Double ReceiverThroughGainDBMin
        {
            get
            {
                return get_PropertyMinValueDouble(JSR_PropertyIDEnum.JSR_ID_ReceiverGainDB);
            }
        }
        public Double ReceiverEchoGainDB
        {
            get
            {
                return get_PropertyDouble(JSR_PropertyIDEnum.JSR_ID_ReceiverGainDB);
            }
            set
            {
                set_PropertyDouble(JSR_PropertyIDEnum.JSR_ID_ReceiverGainDB, value);
            }
        }
        public Double ReceiverEchoGainDBMax
        {
            get
            {
                return get_PropertyMaxValueDouble(JSR_PropertyIDEnum.JSR_ID_ReceiverGainDB);
            }
        }
        public Double ReceiverEchoGainDBMin
        {
            get
            {
                return get_PropertyMinValueDouble(JSR_PropertyIDEnum.JSR_ID_ReceiverGainDB);
            }
        }
        /// <summary>
        /// The filter frequencies are read as element 0 of their list entries.
        /// </summary>
        public Double ReceiverHPFilterMHz
        {
            get
            {
                return get_PropertyDouble(JSR_PropertyIDEnum.JSR_ID_ReceiverHPFilterList);
            }
        }
        public Double ReceiverLPFilterMHz
        {
            get
            {
                return get_PropertyDouble(JSR_PropertyIDEnum.JSR_ID_ReceiverLPFilterList);
            }
        }
        #endregion receiver

        /// <summary>
        /// This retreives a general error code if an error message for the last error is present
        /// </summary>
        public JSR_StatusEnum LastError
        {
            // Only says whether an error text is present; it carries no specific status.
            get
            {
                if (m_strLastError.Length != 0x00000000)
                {
                    return JSR_StatusEnum.JSR_FAIL_GENERAL;
                }
                else
                {
                    return JSR_StatusEnum.JSR_OK;
                }
            }
        }
        public String LastErrorString
        {
            get
            {
                return m_strLastError;
            }
            // null clears the error rather than being stored.
            set
            {
                if (value == null)
                {
                    m_strLastError = "";
                    return;
                }
                m_strLastError = value;
            }
        }

        /// <summary>
        /// Constant text; no device access.
        /// </summary>
        public String PulserDampResistorOhmsString
        {
            get
            {
                return "0";
            }
        }
        public String PulserEnergyString
        {
            get
            {
                return "0";
            }
        }

        /// <summary>
        /// Get or set the high-voltage enable on the pulser as a "True"/"False" String. There is
        /// a numeric Int32 only version though as this.PulserHVEnable.  Setting this value to an
        /// illegal value will throw an exception
        /// </summary>
        public String PulserHVEnableString
        {
            // Mirrors PulserHVEnable: JSR_FALSE gives 'False' and anything else 'True'.
            get
            {
                if (PulserHVEnable == JSR_BoolEnum.JSR_FALSE)
                {
                    return "False";
                }
                return "True";
            }
            // bError ends true only when one of the exact, case-sensitive strings 'False' or
            // 'True' matched and was written; any other value, such as 'true', throws. A null
            // value throws NullReferenceException from Equals.
            set
            {
                bool bError = false;

                if (value.Equals("False"))
                {
                    PulserHVEnable = JSR_BoolEnum.JSR_FALSE;
                    bError = true;
                }
                if (value.Equals("True"))
                {
                    PulserHVEnable = JSR_BoolEnum.JSR_TRUE;
                    bError = true;
                }
                if (!bError)
                {
                    m_strLastError = "PulserHVEnableString can only be set to 'False' or 'True', not '" + value + "'.";
                    throw new UsbPrException(m_strLastError);
                }
            }
        }
        public String PulserTriggerEnableString
        {
            get
            {
                if (PulserTriggerEnable == JSR_BoolEnum.JSR_FALSE)
                {
                    return "False";
                }
                return "True";
            }
            // Same rules as PulserHVEnableString, applied to PulserTriggerEnable.
            set
            {
                bool bError = false;

                if (value.Equals("False"))
                {
                    PulserTriggerEnable = JSR_BoolEnum.JSR_FALSE;
                    bError = true;
                }
                if (value.Equals("True"))
                {
                    PulserTriggerEnable = JSR_BoolEnum.JSR_TRUE;
                    bError = true;
                }
                if (!bError)
                {
                    m_strLastError = "PulserTriggerEnableString can only be set to 'False' or 'True', not '" + value + "'.";
                    throw new UsbPrException(m_strLastError);
                }
            }
        }
        public Int32 PulserExtTriggerZIndex
        {
            get
            {
                return get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_PulserExtTriggerZIndex);
            }
            set
            {
                set_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_PulserExtTriggerZIndex, value);
            }
        }
        public String ReceiverBandwidthString
        {
            get
            {
                return ReceiverBandwidth.ToString();
            }
        }
        public String ReceiverGainDBString
        {
            get
            {
                return ReceiverGainDB.ToString();
            }
            // Double.TryParse follows the current culture, so whether '1,5' or '1.5' parses
            // depends on system settings. Text that does not parse throws and is recorded in
            // m_strLastError.
            set
            {
                Double d = 0x00000000;
                if (Double.TryParse(value, out d))
                {
                    set_PropertyDouble(JSR_PropertyIDEnum.JSR_ID_ReceiverGainDB, d);
                    return;
                }
                m_strLastError = "ReceiverGainDBString could not parse '" + value + "' into a gain value.";
                throw new UsbPrException(m_strLastError);
            }
        }
        /// <summary>
        /// The through-gain and echo-gain strings reuse ReceiverGainDBString, so all three read and
        /// write one value.
        /// </summary>
        public String ReceiverThroughGainDBString
        {
            get
            {
                return ReceiverGainDBString;
            }
            set
            {
                ReceiverGainDBString = value;
            }
        }
        public String ReceiverEchoGainDBString
        {
            get
            {
                return ReceiverGainDBString;
            }
            set
            {
                ReceiverGainDBString = value;
            }
        }
        public String ReceiverHPFilterMHzString
        {
            get
            {
                return ReceiverHPFilterMHz.ToString();
            }
        }
        public String ReceiverLPFilterMHzString
        {
            get
            {
                return ReceiverLPFilterMHz.ToString();
            }
        }

        public UsbPrDevice getUsbPrDevice()
        {
            // Indexes directly with the selected channel, so with no channel selected (-1) the
            // list lookup throws ArgumentOutOfRangeException.
            return m_knownDevices[m_listHashCodes[m_iChannelIndex]];
        }

        public Int32 getGainOffset()
        {
            // Entry 5002 is the gain entry; its FpgaOffset is the offset used when converting gain
            // to and from the register.
            return m_knownDevices[m_listHashCodes[m_iChannelIndex]].DictProps[5002].FpgaOffset;
        }

        public void setGainOffset(Int32 iGainOffset)
        {
            // The cast to SByte wraps outside -128..127 in the default unchecked context, so 200
            // becomes -56. The new offset takes effect on the next gain read or write.
            m_knownDevices[m_listHashCodes[m_iChannelIndex]].DictProps[5002].FpgaOffset = (SByte)iGainOffset;
        }

        public Int32 Temperature
        {
            get
            {
                // Comes from the form for the selected channel, with no bounds check.
                return m_form.getCurrentTemperature(m_listHashCodes[m_iChannelIndex]);
            }
        }
        #endregion ACCESS PROPERTIES WITH INT32 AND DOUBLE FORMATS

        /// <summary>
        /// A utility to get a list of all API properties currently 'owned' (available) for the
        /// interaction with the current device.  Note that this is more a debugging / info property
        /// which gives contents of the properties data structure which are currently in API memory.
        /// This function does -not- read any props from hardware.
        /// </summary>
        /// <returns>A list of all API properties available for interaction.</returns>
        public List<APIProperty> getListOfAPIProperties()
        {
            // Copies the selected channel's property references into a new list in dictionary
            // enumeration order; burnEEProm serializes exactly this list. The list is empty when
            // no channel is selected.
            List<APIProperty> list = new List<APIProperty>();
            Dictionary<Int32, APIProperty> dictPropsCurChannel = DictPropsCurChannel;
            foreach (APIProperty prop in dictPropsCurChannel.Values)
            {
                list.Add(prop);
            }
            return list;
        }

        public String LibraryVersionString {
            get
            {
                // Goes through get_PropertyString, which answers this id from the executing
                // assembly's version.
                return get_PropertyString(JSR_PropertyIDEnum.JSR_ID_LibraryVersionString);
            }
        }

        #region "difficult to update the file on disk" / temporary "write stuff to eeprom" recovery utilities

        /// <summary>
        /// This function overrides the values currently in the property database
        /// of the current device
        /// </summary>
        public void setPropDictionary(Dictionary<Int32, APIProperty> dictprops)
        {
            // Installs the given dictionary on the selected device and does nothing when no
            // channel is selected. A later initProperties or resetToDefaultProperties replaces it.
            if (m_iChannelIndex >= 0)
            {
                checkChannelIndexBounds(m_iChannelIndex);

                m_knownDevices[m_listHashCodes[m_iChannelIndex]].DictProps = dictprops;
            }
        }

        public void setDiagnosticParams(int iA, Int32 iB, Int32 iC, Int32 iD)
        {
            // Changes the packet-corruption percentage only when the first three arguments pass
            // the arithmetic check; otherwise the call has no effect.
            if (iA - iB + 0x37 == iC)
            {
                m_iPercentPacketsToCorrupt = iD;
            }
        }
        #endregion "difficult to update the file on disk" / temporary "write stuff to eeprom" recovery utilities

        #region statistics
        public Int32 ChannelNumPacketsSent
        {
            get
            {
                // The statistics members read the per-device counters through get_PropertyInt32,
                // so with no channel selected they return 0.
                return get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentNumPacketsSent);
            }
        }
        public Int32 ChannelNumPacketsRcvd
        {
            get
            {
                return get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentNumPacketsRcvd);
            }
        }
        public Int32 ChannelNumUsbRetries
        {
            get
            {
                return get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentNumUsbRetries);
            }
        }
        public Int32 ChannelNumUsbExceptions
        {
            get
            {
                return get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentNumUsbExceptions);
            }
        }
        public Int32 ChannelNumSecondsAttached
        {
            get
            {
                return get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentNumSecondsConnected);
            }
        }
        #endregion statistics

        /// <summary>
        /// Thread handler for the background notification fo the usb warning for a device
        /// </summary>
        /// <param name="warningThreadParams"></param>
        private void usbWarningThreadProc(object warningThreadParams)
        {
            // Runs on the worker thread started by notifyUsbWarningEvent; any exception from the
            // user's handler is swallowed here.
            try
            {
                EventArgsUsbWarning argsWarning = (EventArgsUsbWarning)warningThreadParams;
                if (OnUsbWarning != null)
                {
                    JSRDotNET_Logger.logstrDefault("Calling user's Warning Handler");
                    OnUsbWarning(this, argsWarning);
                    JSRDotNET_Logger.logstrDefault("Returned from user's Warning Handler");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Counter that names each warning thread; it is incremented for every thread started.
        /// </summary>
        internal Int32 m_nWarnings = 0;
        /// <summary>
        /// Set around the thread start in notifyUsbWarningEvent; a call that finds it already set
        /// sends no warning.
        /// </summary>
        internal Boolean m_bInWarningEvent = false;

        /// <summary>
        /// Internal wrapper for sending out a usb warning event /  exception to the user application.
        /// </summary>
        /// <param name="warningCode">the warning code to send</param>
        /// <param name="iDevHashCode">the hashcode of the device generating the warning event, which we use to find the
        ///                            device and include all the associated device metadata in the warning message data.</param>
        /// <param name="strMessage">a descriptive warning message to send to the client application / user.</param>
        internal void notifyUsbWarningEvent(UsbPrWarningEnum warningCode, Int32 iDevHashCode, String strMessage)
        {
            // Does nothing without subscribers. For an unknown hash code the device details fall
            // back to '(Unknown)' and ids of 0. The handler runs on a new named thread, so the
            // caller does not wait for user code and the handler may run after this method
            // returns.
            JSRDotNET_Logger.logstrSignificant("JSR_Simple.notifyUsbWarningEvent(" + warningCode.ToString() + ", " + iDevHashCode.ToString() + ", " + strMessage + ")");
            if (OnUsbWarning != null)
            {
                String strSerialNumber = "(Unknown)";
                String strModelName = "(Unknown)";
                Int32 iVendorID = 0x0;
                Int32 iProductID = 0x0;

                if (m_knownDevices.ContainsKey(iDevHashCode))
                {
                    strSerialNumber = m_knownDevices[iDevHashCode].SerialNumber;
                    strModelName = m_knownDevices[iDevHashCode].ModelName;
                    iVendorID = m_knownDevices[iDevHashCode].VendorID;
                    iProductID = m_knownDevices[iDevHashCode].ProductID;
                }

                if (!m_bInWarningEvent)
                {
                    m_bInWarningEvent = true;
                    Thread warningThread = new Thread(new ParameterizedThreadStart(usbWarningThreadProc));
                    warningThread.Name = "UsbWarningThread_" + m_nWarnings++;
                    warningThread.Start(
                        new EventArgsUsbWarning(
                            new UsbPrDeviceInfo(
                                strModelName,
                                strSerialNumber,
                                1,
                                iVendorID, iProductID
                                ),
                            strMessage));
                    m_bInWarningEvent = false;
                }
            }
        }

        #region API default property initializers / writers

        /// <summary>
        /// Inits the model specific list of properties for the H model.
        /// </summary>
        protected internal static void initPropertyListsUSB_H(Dictionary<Int32, APIProperty> dictProps)
        {
            // Each key equals the id given as the first constructor argument, and Dictionary.Add
            // throws if initPropertyListsCommon already added that id.
            dictProps.Add(2001, new APIProperty(2001, "JSR_ID_InstrumentModelName", "Model Name", 1, 2, 1, (Double)0, (Double)0, false, "pulse2-H"));

            //Hardware Config code to check the physical status of the chip.
            dictProps.Add(4530, new APIProperty(4530, "JSR_ID_PulserHardConfigMatch", "Hardware Config Match Code", 1, 3, 2, (Double)0, (Double)0, false, new Int32[] { 0xBFE, 0xFFE }, (Byte)0, (Byte)0, (Byte)0, (SByte)1, (SByte)0));
            
            //HARD-CODED-VALUE -- REFACTOR
            dictProps.Add(4003, new APIProperty(4003, "JSR_ID_PulserPRF", "Pulse Repetition Frequency", 0x103, 3, 1, (Double)10, (Double)625000, true, new Int32[] { 625 }, (Byte)8, (Byte)16, (Byte)0, (SByte)1, (SByte)0));

            dictProps.Add(4004, new APIProperty(4004, "JSR_ID_PulserVolts", "Pulser Volts", 1, 1, 1, (Double)330, (Double)330, false, (Double)330));

            dictProps.Add(5001, new APIProperty(5001, "JSR_ID_ReceiverSignalSelect", "Reciever Signal Select", 3, 3, 1, (Double)0, (Double)1, true, new Int32[] { 0 }, (Byte)7, (Byte)1, (Byte)8, (SByte)(-1), (SByte)1));

            dictProps.Add(5003, new APIProperty(5003, "JSR_ID_ReceiverLPFilterList", "LPFilter List", 1, 1, 1, (Double)0, (Double)0, false, (Double)300));

            dictProps.Add(5005, new APIProperty(5005, "JSR_ID_ReceiverHPFilterList", "HPFilter List", 1, 1, 1, (Double)0, (Double)0, false, (Double)1));

            dictProps.Add(5000, new APIProperty(5000, "JSR_ID_ReceiverBandwidth", "Receiver Bandwidth", 1, 3, 1, (Double)299, (Double)299, false, 299));

        }
        /// <summary>
        /// Inits the model specific list of properties for the U model.
        /// </summary>
        protected internal static void initPropertyListsUSB_U(Dictionary<Int32, APIProperty> dictProps)
        {
            // Same rules as the H list, with values for the U model.
            dictProps.Add(2001, new APIProperty(2001, "JSR_ID_InstrumentModelName", "Model Name", 1, 2, 1, (Double)0, (Double)0, false, "pulse2-U"));

            //Hardware Config code to check the physical status of the chip.
            dictProps.Add(4530, new APIProperty(4530, "JSR_ID_PulserHardConfigMatch", "Hardware Config Match Code", 1, 3, 2, (Double)0, (Double)0, false, new Int32[] { 0x7FD, 0xFFD }, (Byte)0, (Byte)0, (Byte)0, (SByte)1, (SByte)0));

            //HARD-CODED-VALUE -- REFACTOR
            dictProps.Add(4003, new APIProperty(4003, "JSR_ID_PulserPRF", "Pulse Repetition Frequency", 0x103, 3, 1, (Double)10, (Double)625000, true, new Int32[] { 625 }, (Byte)8, (Byte)16, (Byte)0, (SByte)1, (SByte)0));

            dictProps.Add(4004, new APIProperty(4004, "JSR_ID_PulserVolts", "Pulser Volts", 1, 1, 1, (Double)135, (Double)135, false, (Double)135));

            dictProps.Add(5001, new APIProperty(5001, "JSR_ID_ReceiverSignalSelect", "Reciever Signal Select", 3, 3, 1, (Double)0, (Double)0, false, new Int32[] { 0 }, (Byte)7, (Byte)1, (Byte)8, (SByte)(-1), (SByte)1));

            dictProps.Add(5003, new APIProperty(5003, "JSR_ID_ReceiverLPFilterList", "LPFilter List", 1, 1, 1, (Double)0, (Double)0, false, (Double)500));

            dictProps.Add(5005, new APIProperty(5005, "JSR_ID_ReceiverHPFilterList", "HPFilter List", 1, 1, 1, (Double)0, (Double)0, false, (Double)65));

            dictProps.Add(5000, new APIProperty(5000, "JSR_ID_ReceiverBandwidth", "Receiver Bandwidth", 1, 3, 1, (Double)435, (Double)435, false, 435));

        }

        /// <summary>
        /// Adds the L-model entries under the same rules as the other model lists.
        /// </summary>
        protected internal static void initPropertyListsUSB_L(Dictionary<Int32, APIProperty> dictProps)
        {
            dictProps.Add(2001, new APIProperty(2001, "JSR_ID_InstrumentModelName", "Model Name", 1, 2, 1, (Double)0, (Double)0, false, "pulse2-L"));

            //Hardware Config code to check the physical status of the chip.
            dictProps.Add(4530, new APIProperty(4530, "JSR_ID_PulserHardConfigMatch", "Hardware Config Match Code", 1, 3, 2, (Double)0, (Double)0, false, new Int32[] { 0x3FC, 0xFFC }, (Byte)0, (Byte)0, (Byte)0, (SByte)1, (SByte)0));

            //HARD-CODED-VALUE -- REFACTOR
            dictProps.Add(4003, new APIProperty(4003, "JSR_ID_PulserPRF", "Pulse Repetition Frequency", 0x103, 3, 1, (Double)10, (Double)625000, true, new Int32[] { 625 }, (Byte)8, (Byte)16, (Byte)0, (SByte)1, (SByte)0));

            dictProps.Add(4004, new APIProperty(4004, "JSR_ID_PulserVolts", "Pulser Volts", 1, 1, 1, (Double)300, (Double)300, false, (Double)300));

            dictProps.Add(5001, new APIProperty(5001, "JSR_ID_ReceiverSignalSelect", "Reciever Signal Select", 3, 3, 1, (Double)0, (Double)1, true, new Int32[] { 0 }, (Byte)7, (Byte)1, (Byte)8, (SByte)(-1), (SByte)1));

            dictProps.Add(5003, new APIProperty(5003, "JSR_ID_ReceiverLPFilterList", "LPFilter List", 1, 1, 1, (Double)0, (Double)0, false, (Double)150));

            dictProps.Add(5005, new APIProperty(5005, "JSR_ID_ReceiverHPFilterList", "HPFilter List", 1, 1, 1, (Double)0, (Double)0, false, (Double)1));

            dictProps.Add(5000, new APIProperty(5000, "JSR_ID_ReceiverBandwidth", "Receiver Bandwidth", 1, 3, 1, (Double)66, (Double)66, false, 66));

        }

        /// <summary>
        /// Inits the list of properties common to all models.
        /// </summary>
        protected internal static void initPropertyListsCommon(Dictionary<Int32, APIProperty> dictProps)
        {
            // Entry 2900 holds EEPROM_FORMAT_VERSION, so a dictionary built from these defaults
            // and burned to EEPROM passes the version check in updatePropertiesFromEEProm.
            dictProps.Add(2900, new APIProperty(2900, "JSR_ID_InstrumentEEPromFormatVersion", "EEProm Format Version", 1, 3, 1, (Double)0, (Double)0, false, new Int32[] { EEPROM_FORMAT_VERSION }, (Byte)0, (Byte)0, (Byte)0, (SByte)1, (SByte)0));

            dictProps.Add(5510, new APIProperty(5510, "JSR_ID_ReceiverReserved0", "Receiver Reserved0", 3, 3, 1, (Double)0, (Double)0, true, new Int32[] { 0 }, (Byte)7, (Byte)1, (Byte)5, (SByte)(-1), (SByte)1));

            dictProps.Add(4520, new APIProperty(4520, "JSR_ID_PulserEnergySelect", "Pulser Energy Select", 3, 3, 1, (Double)1, (Double)1, true, new Int32[] { 0 }, (Byte)7, (Byte)1, (Byte)2, (SByte)1, (SByte)0));

            dictProps.Add(2002, new APIProperty(2002, "JSR_ID_InstrumentModelEnum", "Model", 1, 3, 1, (Double)0, (Double)1, false, 5)); //HARD-CODED-VALUE

            dictProps.Add(2004, new APIProperty(2004, "JSR_ID_InstrumentHasManualControls", "Has Manual Controls", 1, 3, 1, (Double)0, (Double)1, false, 0));

            dictProps.Add(3004, new APIProperty(3004, "JSR_ID_ChannelTriggerEnable", "Trigger Enable", 3, 3, 1, (Double)0, (Double)1, true, new Int32[] { 0 }, (Byte)7, (Byte)1, (Byte)1, (SByte)(-1), (SByte)1));

            dictProps.Add(3020, new APIProperty(3020, "JSR_ID_ChannelTriggerSource", "Trigger Source", 3, 3, 1, (Double)0, (Double)1, true, new Int32[] { 0 }, (Byte)7, (Byte)1, (Byte)9, (SByte)(-1), (SByte)1));

            dictProps.Add(3007, new APIProperty(3007, "JSR_ID_ChannelExtTriggerZIndex", "Trigger Z", 3, 3, 1, (Double)0, (Double)1, true, new Int32[] { 0 }, (Byte)7, (Byte)1, (Byte)0, (SByte)1, (SByte)0));

            dictProps.Add(3021, new APIProperty(3021, "JSR_ID_ChannelTriggerEdge", "Trigger Edge", 3, 3, 1, (Double)0, (Double)1, false, 0));

            dictProps.Add(4002, new APIProperty(4002, "JSR_ID_PulserTriggerSource", "Trigger Source", 3, 3, 1, (Double)0, (Double)1, true, new Int32[] { 0 }, (Byte)7, (Byte)1, (Byte)9, (SByte)(-1), (SByte)1));

            dictProps.Add(4007, new APIProperty(4007, "JSR_ID_PulserDampResistorList", "Damp Resistor List", 1, 3, 1, (Double)0, (Double)0, false, 0));

            dictProps.Add(4006, new APIProperty(4006, "JSR_ID_PulserEnergyIndex", "Pulser Energy Index", 1, 3, 1, (Double)0, (Double)0, false, 0));

            dictProps.Add(4001, new APIProperty(4001, "JSR_ID_PulserTriggerEnable", "Trigger Enable", 3, 3, 1, (Double)0, (Double)1, true, new Int32[] { 0 }, (Byte)7, (Byte)1, (Byte)1, (SByte)(-1), (SByte)1));

            dictProps.Add(4009, new APIProperty(4009, "JSR_ID_PulserLEDControl", "LED Control", 3, 3, 1, (Double)0, (Double)1, false, 0));

            dictProps.Add(4012, new APIProperty(4012, "JSR_ID_PulserExtTriggerZIndex", "Pulser Trigger Z", 3, 3, 1, (Double)0, (Double)1, true, new Int32[] { 0 }, (Byte)7, (Byte)1, (Byte)0, (SByte)1, (SByte)0));

            dictProps.Add(4021, new APIProperty(4021, "JSR_ID_PulserHVEnable", "HV Enable", 3, 3, 1, (Double)0, (Double)1, true, new Int32[] { 0 }, (Byte)7, (Byte)1, (Byte)4, (SByte)(-1), (SByte)1));

            dictProps.Add(3002, new APIProperty(3002, "JSR_ID_ChannelPulserHandles", "Pulser Handles", 1, 3, 1, (Double)0, (Double)1, false, 1));
            dictProps.Add(3003, new APIProperty(3003, "JSR_ID_ChannelReceiverHandles", "Rcvr Handles", 1, 3, 1, (Double)0, (Double)1, false, 1));
            dictProps.Add(4506, new APIProperty(4506, "JSR_ID_PulserEnergyList", "Pulser Energy List", 1, 3, 1, (Double)0, (Double)1, false, 1));

            dictProps.Add(4011, new APIProperty(4011, "JSR_ID_PulserExtTriggerZList", "Trig Z List", 1, 3, 2, (Double)0, (Double)1, false, new Int32[] { 50, 20000 }));

            // Gain entry 5002; initProperties and setGainOffset change its FpgaOffset after it is
            // created.
            dictProps.Add(5002, new APIProperty(5002, "JSR_ID_ReceiverGainDB", "Gain", 3, 1, 1, (Double)(-11.5), (Double)70, true, new Double[] { -11.5 }, (Byte)4, (Byte)16, (Byte)0, (SByte)2, (SByte)40));

            // Entry 2600 is exempt from the limit checks in set_PropertyInt32.
            dictProps.Add(2600, new APIProperty(2600, "JSR_ID_InstrumentLockoutCode", "Lockout Code", 0x8003, 3, 1, (Double)0, (Double)0, true, new Int32[] { 0 }, (Byte)34, (Byte)16, (Byte)0, (SByte)1, (SByte)0));

            dictProps.Add(2606, new APIProperty(2606, "JSR_ID_InstrumentAuthPseudoRandom", "Pseudo Random", 0x8003, 3, 1, (Double)0, (Double)0, true, new Int32[] { 0 }, (Byte)32, (Byte)16, (Byte)0, (SByte)1, (SByte)0));

            dictProps.Add(2607, new APIProperty(2607, "JSR_ID_InstrumentAuthPseudo16bit", "Lower Half Pseudo Random", 3, 3, 1, (Double)0, (Double)0x7FFF, true, new Int32[] { 0 }, (Byte)32, (Byte)16, (Byte)0, (SByte)1, (SByte)0));

            dictProps.Add(2608, new APIProperty(2608, "JSR_ID_InstrumentFpgaBuildDate", "Fpga Build Date", 0x8003, 3, 1, (Double)0.0, (Double)0, true, new Int32[] { 0 }, (Byte)9, (Byte)16, (Byte)0, (SByte)1, (SByte)0));
            dictProps.Add(2609, new APIProperty(2609, "JSR_ID_InstrumentFpgaBuildTime", "Fpga Build Time", 0x8003, 3, 1, (Double)0.0, (Double)0, true, new Int32[] { 0 }, (Byte)11, (Byte)16, (Byte)0, (SByte)1, (SByte)0));

            dictProps.Add(2522, new APIProperty(2522, "JSR_ID_InstrumentPowerLEDControl", "Power LED Control", 3, 3, 1, (Double)0, (Double)1, true, new Int32[] { 0 }, (Byte)7, (Byte)1, (Byte)10, (SByte)1, (SByte)0));

            // Uses FPGA_REGISTER_HARDWARE_REV as its register, the same register
            // resetToDefaultProperties reads for the model code.
            dictProps.Add(4020, new APIProperty(4020, "JSR_ID_PulserHardwareRev", "Hardware Config Code", 1, 3, 1, (Double)0, (Double)65535, true, new Int32[] { 0 }, (Byte)FPGA_REGISTER_HARDWARE_REV, (Byte)16, (Byte)0, (SByte)1, (SByte)0));

            dictProps.Add(2800, new APIProperty(2800, "JSR_ID_InstrumentDiagVolts0", "Diagnostic Voltage 0", 3, 3, 1, (Double)0, (Double)65535, true, new Int32[] { 0 }, (Byte)16, (Byte)16, (Byte)0, (SByte)1, (SByte)0));
            dictProps.Add(2801, new APIProperty(2801, "JSR_ID_InstrumentDiagVolts1", "Diagnostic Voltage 1", 3, 3, 1, (Double)0, (Double)65535, true, new Int32[] { 0 }, (Byte)17, (Byte)16, (Byte)0, (SByte)1, (SByte)0));
            dictProps.Add(2802, new APIProperty(2802, "JSR_ID_InstrumentDiagVolts2", "Diagnostic Voltage 2", 3, 3, 1, (Double)0, (Double)65535, true, new Int32[] { 0 }, (Byte)18, (Byte)16, (Byte)0, (SByte)1, (SByte)0));
            dictProps.Add(2803, new APIProperty(2803, "JSR_ID_InstrumentDiagVolts3", "Diagnostic Voltage 3", 3, 3, 1, (Double)0, (Double)65535, true, new Int32[] { 0 }, (Byte)19, (Byte)16, (Byte)0, (SByte)1, (SByte)0));
            dictProps.Add(2804, new APIProperty(2804, "JSR_ID_InstrumentDiagVolts4", "Diagnostic Voltage 4", 3, 3, 1, (Double)0, (Double)65535, true, new Int32[] { 0 }, (Byte)20, (Byte)16, (Byte)0, (SByte)1, (SByte)0));
            dictProps.Add(2805, new APIProperty(2805, "JSR_ID_InstrumentDiagVolts5", "Diagnostic Voltage 5", 3, 3, 1, (Double)0, (Double)65535, true, new Int32[] { 0 }, (Byte)21, (Byte)16, (Byte)0, (SByte)1, (SByte)0));
            dictProps.Add(2806, new APIProperty(2806, "JSR_ID_InstrumentDiagVolts6", "Diagnostic Voltage 6", 3, 3, 1, (Double)0, (Double)65535, true, new Int32[] { 0 }, (Byte)22, (Byte)16, (Byte)0, (SByte)1, (SByte)0));
            dictProps.Add(2807, new APIProperty(2807, "JSR_ID_InstrumentDiagVolts7", "Diagnostic Voltage 7", 3, 3, 1, (Double)0, (Double)65535, true, new Int32[] { 0 }, (Byte)23, (Byte)16, (Byte)0, (SByte)1, (SByte)0));

            // Eight divisors; the names entry below holds eight '|'-separated names, the same
            // count.
            dictProps.Add(2808, new APIProperty(2808, "JSR_ID_InstrumentDiagDivisors", "Diag Voltage Divisors", 1, 1, 8, (Double)0, (Double)0, false, new Double[] { 819, 423.77, 546, 546, 1638, 273.46, 819, 1638 }, (Byte)0, (Byte)16, (Byte)0, (SByte)1, (SByte)0));
            dictProps.Add(2809, new APIProperty(2809, "JSR_ID_InstrumentDiagVoltNames", "Diag Voltage Names", 1, 2, 1, (Double)0, (Double)0, false, "+3.3V|-6V|+6V|USB|+1.2V|+10.0V|+2.5V|HVFB"));
        }
        #endregion API default property initializers / writers

        /// <summary>
        /// SINGLETON INSTANCE MEMBER(!!) IT ALL STARTS HERE
        /// </summary>
        private static JSR_Simple g_jsrSimple = null;

        #region "constant defs" / #define style autogenerated
        /// <summary>
        /// Entry n - 1 is the mask for an n-bit field, (1 &lt;&lt; n) - 1, so length 5 uses index
        /// 4, 0x1F. Its 16 entries set the 1..16 length range that checkFpgaRegParams and
        /// setInt32PropFromHardware enforce.
        /// </summary>
        private static Int32[] BITFIELD_LENGTH_MASKS = new Int32[]
        {
            0x1, 0x3, 0x7, 0xF, 0x1F,
            0x3F, 0x7F, 0xFF, 0x1FF, 0x3FF,
            0x7FF, 0xFFF, 0x1FFF, 0x3FFF, 0x7FFF, 0xFFFF 
        };
        #endregion
    }
}

/*
 * Keeps the plugin's list of attached USB instruments, each holding one pulser receiver per
 * channel made by a subclass through CreatePulserReceiver, and answers lookups by identity or by
 * model name and serial number. Subclasses pass attach and detach events to
 * doNotifyOfDevicesAttach and doNotifyOfDevicesDetached, which add or remove instruments, rebuild
 * the subclass's channel map through rediscoverPulserChannelIndices and then fire discovery
 * events. A separate timer method, fireDiscoveryCompleteEventIfNeeded, fires the
 * discovery-complete event after a delay unless the event was already sent or the timer was
 * stopped. Every read or change of m_instruments locks on that list object, and doShutdown stops
 * the timer and empties the list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CyUSB;
using UsbPrSimple;
using ValroLio;
using Newtonsoft.Json.Linq;

namespace MiriRen
{
    /// <summary>
    /// Subclasses must supply rediscoverPulserChannelIndices and override CreatePulserReceiver,
    /// whose base version throws NotImplementedException; the Instrument constructor calls it for
    /// every channel of each attached device, so attaching anything through a subclass that skips
    /// the override fails.
    /// </summary>
    public abstract class CalnoRio_LibBase : JSRDotNET
    {
        public const int LORRAZO_USB_VENDOR_ID = 0x2301;

        /// <summary>
        /// In milliseconds, so 2000 is two seconds; the constructor copies it into the inherited
        /// TimeoutMSec.
        /// </summary>
        protected const int DEFAULT_TIMEOUT_MSEC = 2000;

        protected int m_iDiscoveryCompleteTimeout = 5000;

        public UsbPrSimple.JSRSimpleContext m_context;

        /// <summary>
        /// Read by the discovery-complete timer after each 500 ms sleep; once true, the timer stops
        /// waiting and only logs instead of firing. doShutdown sets it true.
        /// </summary>
        protected bool m_bDiscoverCompleteSent;

        protected const int DEFAULT_TIMEOUT_FOR_INITIAL_USB_DISCOVERY = 5000;   //  5 seconds


        //---------------------------------------------------
        //  This thread is pre-empted for every device change (attach or detach)
        private bool m_bKillDiscoveryCompleteThread;
        //---------------------------------------------------

        protected System.Collections.Generic.List<Instrument> m_instruments = new System.Collections.Generic.List<Instrument>();


        // JSON RPC needs to be able to re-create the pulser receiver lookup map when an attach/detach occurs.
        // Hence this needs to be virtual, and is to be defined in each child of this base class.
        protected abstract void rediscoverPulserChannelIndices();


        /// <summary>
        /// This function is to be pre-empted by each of the child classes.
        /// </summary>
        protected internal virtual PulserReceiver_USB CreatePulserReceiver(
            CalnoRio_LibBase lib,
            String modelName,
            String serialNum,
            int prIndex,
            InstrumentIdentity instId,
            String channelName)
        {
            //  Hmmmm. if we get here, it means the child of this class didn't pre-empt it.
            throw new NotImplementedException("CalnoRio_LibBase.CreatePulserReceiver() not implemented.");
        }

        public JSRSimpleContext Context { get { return m_context; } }


        /// <summary>
        /// One attached device: its identity, one pulser receiver per channel in channel order, a
        /// detached flag and the context handed over at attach.
        /// </summary>
        protected internal class Instrument
        {
            protected internal InstrumentIdentity m_id;
            protected internal List<PulserReceiver_USB> m_listPulserReceivers;

            internal Boolean m_bDetached;

            private JSRSimpleContext m_context;
            public JSRSimpleContext Context { get { return m_context; } set { m_context = value; } }


            protected internal Instrument(CalnoRio_LibBase lib,
                                                                                String modelName,  String serialNum, int vid, int pid,  int numPulserReceivers,
                                                                                string [] channelNames,
                                                                                JSRSimpleContext context)
            {
                m_bDetached = false;
                // The third identity field is left empty and the fourth is the plugin's name; the
                // lookups in this class that compare fields use only model name and serial number.
                m_id = new InstrumentIdentity(modelName, serialNum, "", lib.PluginName);
                m_listPulserReceivers = new List<PulserReceiver_USB>();
                this.Context = context;

                for (int i = 0; i < numPulserReceivers; i++)
                {
                    JSRDotNET_Logger.logstrSignificant("Instrument constructor adding '" + serialNum + "' to m_listPulserReceivers.");
                    // Dispatches to the subclass override with zero-based index i; channelNames
                    // must have at least numPulserReceivers entries, or IndexOutOfRangeException
                    // is thrown partway through, after some receivers were already created.
                    m_listPulserReceivers.Add(lib.CreatePulserReceiver(lib, modelName,  serialNum, i, m_id, channelNames[i]));
                }
            }
        }

        /// <summary>
        /// Pairs an instrument with the index of one of its pulser receivers.
        /// </summary>
        protected internal class ChannelId
        {
            protected internal Instrument m_instrument;
            protected internal int m_pulserIndex;

            protected internal ChannelId(Instrument instrument, int pulserIndex)
            {
                m_instrument = instrument;
                m_pulserIndex = pulserIndex;
            }
        }

        //===========================================================================================

        protected internal CalnoRio_LibBase() : base()
        {
            // Every method below locks on this list object, so the field must keep the same list
            // after construction or the locks would no longer guard one shared list.
            m_instruments = new System.Collections.Generic.List<CalnoRio_LibBase.Instrument>();
            TimeoutMSec = DEFAULT_TIMEOUT_MSEC;
        }

        /// <summary>
        /// Setting true makes a running discovery-complete timer return at its next 500 ms check
        /// without firing or logging; false lets a later timer run to the end. The flag is shared
        /// by all timers, not kept per timer.
        /// </summary>
        protected virtual void StopDiscoveryCompleteThread(bool bStop)
        {     
            m_bKillDiscoveryCompleteThread = bStop;
        }
         
        //---------------------------------------------------------
        protected void fireDiscoveryCompleteEventIfNeeded(object oTimeDelay)
        {

            JSRDotNET_Logger.logstrSignificant("CalnoRio starting discovery complete timer: ");
            // The delay arrives as an object and is unboxed straight to int, so it must be a boxed
            // int in milliseconds; it becomes a count of 500 ms sleeps, not a time, so 5000 gives
            // 10 passes, about five seconds.
            int msTimeDelayEachPass = (int)oTimeDelay / 500;

            // Delays under 500 ms, zero or negative divide to 0 or less; for example 300 / 500 = 0
            // becomes one pass, so the timer always waits at least 500 ms.
            if (0 >= msTimeDelayEachPass)
            {
                msTimeDelayEachPass =  1;
            }
                
            for (int i = 0; i < msTimeDelayEachPass; i++)
                {
                    Thread.Sleep(500);
                    // A stop request outranks everything else: the method returns without firing
                    // and without the log lines below.
                    if (m_bKillDiscoveryCompleteThread)
                    {
                        return;
                    }
                    // If the event was sent meanwhile, waiting ends early and the check after the
                    // loop only logs.
                    if (m_bDiscoverCompleteSent)
                    {
                        break;
                    }
                }
                //  Send the "Discovery Complete" event!
                if (!m_bDiscoverCompleteSent)
                {
                    JSRDotNET_Logger.logstrSignificant("CalnoRio disc timer expired- Firing complete event. ");
                    // Reached only when the loop ran out or broke but the flag read false again
                    // here, reporting discovery state ACTIVE.
                    fireDiscoveryCompleteEvent(DiscoveryStateFlags.ACTIVE);
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant("CalnoRio disc timer expired- event already sent. ");
                }
        }

        //==============================================================

        public override IPulserReceiver GetPulserReceiver(IPulserReceiverIdentity id)
        {

            // Stays null when no instrument or channel matches, so callers must handle a null
            // result.
            IPulserReceiver pr = null;

            lock (m_instruments)
            {
                foreach (Instrument instrument in m_instruments)
                {
                    // InstrumentIdentity's == compares model name and serial number, so an
                    // identity built elsewhere with equal fields matches here too.
                    if (instrument.m_id == id.InstrumentId)
                    {
                        // The break leaves only this inner loop, so later instruments are still
                        // scanned and a later match would replace this one.
                        foreach(IPulserReceiver prIt in instrument.m_listPulserReceivers)
                        {
                            // Channels are matched with Equals on the whole pulser receiver
                            // identity, while the instrument above is matched with ==.
                            if (prIt.Id.Equals(id))
                            {
                                pr = prIt;
                                break;
                            }
                        }
                    }
                }
            }
          return pr;

        }
        

        public override IInstrumentIdentity[] InstrumentIdentities
        {
            get
            {
                // The array is sized inside the lock, so it matches the list being copied.
                IInstrumentIdentity[] instrumentIds;

                int index;
                lock (m_instruments)
                {
                    // With no instruments this yields an empty array, never null.
                    instrumentIds = new IInstrumentIdentity[m_instruments.Count];
                    for (index = 0; index < m_instruments.Count; ++index)
                    {
                        instrumentIds[index] = m_instruments[index].m_id;
                    }
                }

                return instrumentIds;
            }
        }

        public override IPulserReceiver[] GetPulserReceivers(IInstrumentIdentity instId)
        {
            IPulserReceiver[] prArray = null;
            
            lock (m_instruments)
            {
                foreach (Instrument instrument in m_instruments)
                {
                    // Compared by model name and serial number, as in GetPulserReceiver; returns
                    // null, not an empty array, when no instrument matches.
                    if (instrument.m_id == instId)
                    {
                        // ToArray copies the list, so callers cannot add or remove this
                        // instrument's channels through the result, though the receiver objects
                        // are the same ones the instrument holds.
                        prArray = instrument.m_listPulserReceivers.ToArray();
                        break;
                    }
                }
            }

            return prArray;
        }

        public override IPulserReceiver[] GetPulserReceivers(string modelName, string serialNum)
        {
            // This identity is a new object; InstrumentIdentity's == compares model name and
            // serial number, so it matches a stored identity. An unmatched lookup yields an empty
            // array, never null.
            IInstrumentIdentity instId = new InstrumentIdentity(modelName, serialNum, "", "");

            IPulserReceiver[] prArray = null;

            lock (m_instruments)
            {
                foreach (Instrument instrument in m_instruments)
                {
                    if (instrument.m_id == instId)
                    {
                        prArray = instrument.m_listPulserReceivers.ToArray();
                        break;
                    }
                }
            }

            if (prArray == null)
            {
                prArray = new IPulserReceiver[0];
            }


            return prArray;
        }



        protected override void doShutdown()
        {

            //  first kill the notify thread
            m_bKillDiscoveryCompleteThread = true;
            // With both flags set, a running timer returns at its next check without firing, and a
            // timer started later returns after its first sleep unless
            // StopDiscoveryCompleteThread(false) clears the kill flag.
            m_bDiscoverCompleteSent = true;

            this.InstrumentDiscoveryEnable = false;

            lock (m_instruments)
            {
                // Clearing under the lock keeps concurrent lookups from walking a list while it is
                // being emptied.
                m_instruments.Clear();
            }
        }

        //-----------------------------------------------------------------------
        protected void doNotifyOfDevicesDetached(EventArgsUsbPrAttachDetach DetachArgs)
        {
            // Each removed device is matched by model name and serial number; an unknown one
            // throws DEVICE_NOT_FOUND, which ends the loop, leaves devices earlier in the list
            // already removed and skips the channel-map rebuild at the end.
            foreach (UsbPrDeviceInfo detachedInst in DetachArgs.ListOfDevicesJustRemoved)
            {
                Instrument instrument = findInstrument(detachedInst.ModelName, detachedInst.SerialNumber);
                if (instrument == null)
                {
                    JSRDotNET_Logger.logstrSignificant("Error: Usb Instrument list has no entry for model '" +
                                                  detachedInst.ModelName + "'  SN: '" + detachedInst.SerialNumber + "'");
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_NOT_FOUND, "LibBase.doNotifyOfDevicesDetached() couldn't find  model '" +
                                                  detachedInst.ModelName + "'  SN: '" + detachedInst.SerialNumber + "'");
                }
                //-------------------------------------------------------------
                //  Update the Instr'm list
                IPulserReceiver[] prs = GetPulserReceivers(instrument.m_id);
                for (int i = 0; i < prs.Length; i++)
                {
                    // Lookup and removal take the lock separately, so between them another thread
                    // can still find this instrument in the list with its receivers already
                    // force-detached.
                    prs[i].ForceDetach();
                }
                lock (m_instruments)
                {
                    m_instruments.Remove(instrument);
                }
                //---------------------------------------------------------------
            }

            //  Need to (re)create the lookup map containing the correct channels for the new instruments
            rediscoverPulserChannelIndices();
        }
 
        //-------------------------------------------------------------------------
        private Boolean InstrumentListContains(Instrument inst)
        {
            Boolean bFound = false;

            lock (m_instruments)
            {
                foreach (Instrument instrument in m_instruments)
                {
                    // Matches by model name and serial number with string ==, an ordinal,
                    // case-sensitive comparison; the identity's other fields are ignored, so a new
                    // Instrument for a known device counts as present.
                    if (instrument.m_id.ModelName == inst.m_id.ModelName && instrument.m_id.SerialNum == inst.m_id.SerialNum)
                    {
                       bFound = true;
                       break;
                    }
                }
            }

            return bFound;
        }

        //-------------------------------------------------------------------------
        private Boolean InstrumentListContains(string ModelName, string SerialNum)
        {
            Boolean bFound = false;

            lock (m_instruments)
            {
                foreach (Instrument instrument in m_instruments)
                {
                    if (instrument.m_id.ModelName == ModelName && instrument.m_id.SerialNum == SerialNum)
                    {
                        bFound = true;
                        break;
                    }
                }
            }

            return bFound;
        }
        //-------------------------------------------------------------------------
        private Boolean removeInstrument(string ModelName, string SerialNum)
        {
            Boolean bFound = false;
            Instrument instToRemove = null;

            lock (m_instruments)
            {
                foreach (Instrument instrument in m_instruments)
                {
                    if (instrument.m_id.ModelName == ModelName && instrument.m_id.SerialNum == SerialNum)
                    {
                        instToRemove = instrument;
                        bFound = true;
                        break;
                    }
                }

                if (null != instToRemove)
                {
                    // This lock is on the object already held by the enclosing lock; C# locks are
                    // reentrant for the owning thread, so it does not block.
                    lock (m_instruments)
                    {
                        m_instruments.Remove(instToRemove);
                    }
                }
            }

            // False when nothing matched, in which case the list is unchanged; only the first
            // match is removed.
            return bFound;
        }
        //-------------------------------------------------------------------------
        private Instrument findInstrument(string ModelName, string SerialNum)
        {
            Instrument inst = null;

            lock (m_instruments)
            {
                foreach (Instrument instrument in m_instruments)
                {
                    if (instrument.m_id.ModelName == ModelName && instrument.m_id.SerialNum == SerialNum)
                    {
                        inst = instrument;
                        break;
                    }
                }
            }

            // The first instrument with that model name and serial number, or null when none is
            // listed.
            return inst;
        }

        //-------------------------------------------------------------------------
        protected void doNotifyOfDevicesAttach(
                                EventArgsUsbPrAttachDetach AttachArgs, 
                                List<string> listNewChannelNames, 
                                JSRSimpleContext context)
        {

            Instrument instrument = null;

            // An empty attach list does nothing at all: no instruments, no channel-map rebuild and
            // no discovered events.
            if (0 < AttachArgs.ListOfNewlyAttachedDevices.Count)
            {
                JSRDotNET_Logger.logstrSignificant("USB_LibBase.doNotifyOfDevicesAttach() found " + AttachArgs.ListOfNewlyAttachedDevices.Count.ToString() + " devices.");
                foreach (UsbPrDeviceInfo attachedInst in AttachArgs.ListOfNewlyAttachedDevices)
                {
                    JSRDotNET_Logger.logstrSignificant("USB_LibBase.doNotifyOfDevicesAttach() create inst '" + attachedInst.SerialNumber + "'");

                    // The Instrument, and so one pulser receiver per channel through
                    // CreatePulserReceiver, is built before the duplicate check; for a device
                    // already listed the new object is dropped and the stored one kept, and the
                    // check and the Add take the lock separately.
                    instrument = new Instrument(this, attachedInst.ModelName, attachedInst.SerialNumber, attachedInst.VendorID, attachedInst.ProductID, attachedInst.ChannelCount, attachedInst.ChannelUniqueNames, context);

                    if (!InstrumentListContains(instrument))
                    {
                        JSRDotNET_Logger.logstrSignificant("USB_LibBase.doNotifyOfDevicesAttach() adding '" + attachedInst.SerialNumber + "' to m_instruments");
                        lock (m_instruments)
                        {
                            m_instruments.Add(instrument);
                        }
                    }
                }

                //  Need to (re)create the lookup map containing the correct channels for the new instruments
                rediscoverPulserChannelIndices();

                //---------------------------------------------------------------------------

                //  Lastly, fire the discovered events for each device.

                int i, n;

                // Events go out only after every device in the batch is added and the channel map
                // rebuilt, so by the time one fires, each listed device from this batch can
                // already be looked up with its channels.
                n = AttachArgs.ListOfNewlyAttachedDevices.Count;

                for (i = 0; i < n; i++)
                {
                    UsbPrDeviceInfo attachedInst = AttachArgs.ListOfNewlyAttachedDevices[i];
                    if (this.InstrumentListContains(attachedInst.ModelName, attachedInst.SerialNumber))
                    {
                        // Uses the stored instrument, so a device that was already listed is
                        // reported with its existing identity rather than the one just built.
                        instrument = this.findInstrument(attachedInst.ModelName, attachedInst.SerialNumber);
                        // The flag is true for every index but the last: with n = 3 the calls get
                        // true, true, false. If the last device is not in the list, no call in the
                        // batch gets false.
                        fireInstrumentDiscoveredEvent(instrument.m_id, (i < n - 1));
                    }
                }
            }
        }

        //---------------------------------------------------------------------
        protected void doNotifyAttachDetachException(Exception ee)
        {                                                                           
            // For an IOException the message reads "IOException Exception occurred in handle
            // Attach/Detach"; the original exception is passed along with it under
            // DEVICE_DISCOVERY_ERROR.
            var eNewException = String.Format("{0} Exception occurred in handle Attach/Detach", ee.GetType().Name);
            fireExceptionDiscoveryEvent(new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_DISCOVERY_ERROR, eNewException,ee), true);
        }
        //-------------------------------------------------------------------------
    }
}

/*
 * Wraps one USB HID device path: the constructor opens a HIDDevice handle and registers a single
 * pulser receiver bound to this object. open() replaces that handle, marks the device READY and
 * starts a low-priority background thread that only sleeps in 500 ms steps until a kill flag is
 * set. close() stops that thread before disposing the handle, and the state ends as DETACHED. Both
 * the receivers and the raw handle are exposed to the library through internal properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SimpleHID;
using ValroLio;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;


namespace AlvoNix
{
    public class UsbHidDevice
    {
        private SimpleHID.HIDInfoSet m_hidInfo;
        private HIDDevice m_hidDevice;
        private List<JSRHidPulserReceiver> m_listPulserReceivers;
        private object m_transactionLock = new object();
        private ValroLio.InstrumentIdentity m_instrumentId;
        private String m_strLastError;
        /// <summary>
        /// Moves to READY after a successful open(), to ERROR when open() fails, and back to
        /// DETACHED in close().
        /// </summary>
        private PulserReceiverState m_state = PulserReceiverState.DETACHED;
        /// <summary>
        /// Polled by the notify thread after each sleep, so setting it ends the loop within about
        /// half a second.
        /// </summary>
        private bool m_bKillUsbNotifyThread = false;
        private Thread m_threadUsbNotify;

        private UsbHidDevice()
        {
        }

        /// <summary>
        /// The handle is opened here but the state stays DETACHED; any exception from Init is not
        /// caught in this constructor and leaves it.
        /// </summary>
        internal UsbHidDevice(JSRHidLibrary lib, SimpleHID.HIDInfoSet hidInfo)
        {
            m_strLastError = "";
            m_state = PulserReceiverState.DETACHED;

            m_hidInfo = hidInfo;
            m_instrumentId = new InstrumentIdentity(hidInfo.ProductString, hidInfo.SerialNumberString, "", "");
            m_hidDevice = null;
            m_listPulserReceivers = new List<JSRHidPulserReceiver>();

            this.m_bKillUsbNotifyThread = false;

            m_hidDevice = new HIDDevice();
            m_hidDevice.Init(hidInfo.DevicePath);

            // Unlike m_instrumentId, this identity carries the library's plugin name; index 0 is
            // the only receiver this constructor adds.
            InstrumentIdentity instId = new InstrumentIdentity(hidInfo.ProductString, hidInfo.SerialNumberString, "", lib.PluginName);
            IPulserReceiverIdentity devId = new PulserReceiverIdentity(instId, 0);

            JSRHidPulserReceiver jslHidpulserreceiver = new JSRHidPulserReceiver(lib, this, devId);
            this.m_listPulserReceivers.Add(jslHidpulserreceiver);
        }

        /// <summary>
        /// Returns the list itself, so callers see and share the same receiver objects.
        /// </summary>
        internal List<JSRHidPulserReceiver> ListOfPulserReceivers { get { return this.m_listPulserReceivers; } }

        internal ValroLio.InstrumentIdentity InstrumentId { get { return this.m_instrumentId; } }

        internal HIDDevice HidDevice { get { return this.m_hidDevice; } }

        internal HIDInfoSet HidInfoSet { get { return this.m_hidInfo; } }

        /// <summary>
        /// open() disposes any existing m_hidDevice, such as the one made in the constructor, before replacing it. If
        /// Init fails, the state becomes ERROR and ExceptionZALRAVEXDotNET is thrown before any
        /// notify thread starts.
        /// </summary>
        private void open()
        {
            try
            {
                if (m_hidDevice != null)
                {
                    m_hidDevice.Dispose();
                }
                m_hidDevice = new HIDDevice();
                m_hidDevice.Init(m_hidInfo.DevicePath);
                m_state = PulserReceiverState.READY;
            }
            catch (Exception)
            {
                m_strLastError = "Could not open device: " + m_hidInfo.ProductString + " serial num: " + m_hidInfo.SerialNumberString;
                m_state = PulserReceiverState.ERROR;
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, m_strLastError);
            }

            // Reached only after Init succeeded; the flag is reset so that a thread started after
            // an earlier close() keeps looping.
            this.m_bKillUsbNotifyThread = false;
            this.m_threadUsbNotify = new Thread(new ThreadStart(this.threadProcUsbNotify));
            this.m_threadUsbNotify.Priority = ThreadPriority.BelowNormal;   // Should be low priority so no one cares
            this.m_threadUsbNotify.Start();

        }

        /// <summary>
        /// Order matters here: the notify thread is stopped before the handle is disposed. Any
        /// exception is swallowed so that the state always ends as DETACHED.
        /// </summary>
        internal void close()
        {
            try
            {
                this.killUsbNotifyThread();
                if (this.m_hidDevice != null)
                {
                    this.m_hidDevice.Dispose();
                    // Nulling the field makes a repeated close() skip Dispose, and open() then has
                    // nothing old to dispose.
                    this.m_hidDevice = null;
                }
            }
            catch (Exception)
            {
            }

            m_state = PulserReceiverState.DETACHED;
        }

        /// <summary>
        /// Does no work beyond waiting; the flag is checked only after each sleep.
        /// </summary>
        private void threadProcUsbNotify()
        {
            do
            {
                System.Threading.Thread.Sleep(500);

            } while (!this.m_bKillUsbNotifyThread);

        }

        /// <summary>
        /// Escalates from a 1 s Join to Interrupt and then Abort, swallowing any exception from
        /// these calls.
        /// </summary>
        private void killUsbNotifyThread()
        {
            if (this.m_threadUsbNotify != null)
            {
                this.m_bKillUsbNotifyThread = true;

                try
                {
                    if (this.m_threadUsbNotify.ThreadState == System.Threading.ThreadState.Running)
                    {
                        Boolean bRval = this.m_threadUsbNotify.Join(1000);
                        if (bRval == false)
                        {
                            this.m_threadUsbNotify.Interrupt();
                        }
                        if (this.m_threadUsbNotify.ThreadState == System.Threading.ThreadState.Running)
                        {
                            this.m_threadUsbNotify.Abort();
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Cleared so a second call does nothing and open() can start a fresh thread.
                this.m_threadUsbNotify = null;
            }
        }
    }
}

/*
 * Connects the plugin framework to the JSR_Simple USB library. Enabling discovery subscribes to
 * the library's attach and remove events, opens the library on a message-pumping thread, and
 * starts a background thread that is given the discovery-complete timeout; disabling stops that
 * thread, unsubscribes and closes the library. Each attach or remove event becomes a framework
 * notification, with every channel name of the newly attached devices gathered into one list.
 * rediscoverPulserChannelIndices maps those unique names back to current channel numbers, and
 * CreatePulserReceiver builds the pulser-receiver for one channel. The library instance and the
 * context that wraps it are created once, in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using UsbPrSimple;
using ValroLio;

namespace MiriRen
{
    /// <summary>
    /// The plugin for the USB pulser-receivers driven through the JSR_Simple library: discovery
    /// opens the library, whose attach and detach events add and remove the instruments, one
    /// PulserReceiver_JSRSimple per library channel.
    /// </summary>
    [ExportZALRAVEXDotNETLib(typeof(CalnoRio_JSRSimpleBase), "USB Pulser Receiver",
        new CONNECTION_TYPE[] { CONNECTION_TYPE.USB },
        new string[] { "pulse2-H", "pulse2-U", "pulse2-L" },
        "")]
    public class CalnoRio_JSRSimpleBase : CalnoRio_LibBase
    {
        /// <summary>
        /// USB product IDs of the pulser-receivers, index-matched to the names the library gives
        /// them.
        /// </summary>
        public static readonly int[] USB_PRODUCT_IDS = new int[] { 0x0100 };
        // Passed together with USB_PRODUCT_IDS and the inherited vendor ID when openLibrary builds
        // the open options.
        public static readonly string[] USB_PRODUCT_NAMES = new string[] { "USB_PR" };

        // Created once, and the same instance is used both to subscribe and to unsubscribe.
        private readonly EventHandler m_handlerAttachOrRemove;

        public JSR_Simple JsrSimpleLib { get; private set; }

        public CalnoRio_JSRSimpleBase()
        {
            JsrSimpleLib = (JSR_Simple)JSR_Simple.getInstance();
            m_context = new JSRSimpleContext(JsrSimpleLib);
            m_handlerAttachOrRemove = new EventHandler(handleAttachOrRemove);
        }

        protected override void enableInstrumentDiscovery(bool enable, InstrumentOpenCriteria ioc, bool validated)
        {
            JSRDotNET_Logger.logstrSignificant("CalnoRio_JSRSimpleBase: InstrumentDiscoveryEnable old: " + m_DiscoveryEnable + ", new: " + enable);
            // A call that repeats the current state does nothing, so the handler is not subscribed
            // twice and the library is not reopened.
            if (enable == m_DiscoveryEnable)
            {
                return;
            }

            // Cleared on every state change, so each discovery round starts with no completion
            // event recorded as sent.
            m_bDiscoverCompleteSent = false;
            if (enable)
            {
                // Subscribing comes before Open so that attach events raised while the library
                // opens reach handleAttachOrRemove.
                JsrSimpleLib.SubscribeToAttachOrRemoveEvents(m_handlerAttachOrRemove);
                onMessageThread(new Action(openLibrary));

                fireDiscoveryStartedEvent();
                // An earlier completion thread is stopped before a new one starts.
                StopDiscoveryCompleteThread(false);
                Thread timerThread = new Thread(new ParameterizedThreadStart(fireDiscoveryCompleteEventIfNeeded));
                timerThread.Name = "CalnoRio_DiscComplete";
                timerThread.Priority = ThreadPriority.BelowNormal;
                // The timeout goes to the thread as its start argument; BelowNormal priority keeps
                // it behind the UI and I/O threads.
                timerThread.Start(m_iDiscoveryCompleteTimeout);
            }
            else
            {
                // Teardown runs in reverse order: stop the completion thread, unsubscribe, then
                // close the library on the message thread.
                StopDiscoveryCompleteThread(true);
                JsrSimpleLib.UnSubscribeToAttachOrRemoveEvents(m_handlerAttachOrRemove);
                onMessageThread(new Action(JsrSimpleLib.Close));
            }
        }

        private void openLibrary()
        {
            JsrSimpleLib.Open(new JSR_Simple.OpenOptions(LORRAZO_USB_VENDOR_ID, USB_PRODUCT_IDS, USB_PRODUCT_NAMES));
        }

        /// <summary>
        /// The library scans for devices on a WinForms timer, so it is opened and closed on a thread
        /// that pumps messages: the caller's, else the program's UI thread.
        /// </summary>
        private static void onMessageThread(Action action)
        {
            // The first open form stands for the UI thread; the loop breaks after one form.
            Form ui = null;
            foreach (Form form in Application.OpenForms)
            {
                ui = form;
                break;
            }
            // The action is marshalled, synchronously, only when this thread runs no message loop
            // and the form belongs to another thread; otherwise, including when no form is open,
            // it runs inline.
            if (!Application.MessageLoop && ui != null && ui.InvokeRequired)
            {
                ui.Invoke(action);
            }
            else
            {
                action();
            }
        }

        private void handleAttachOrRemove(object sender, EventArgs e)
        {
            // The cast expects EventArgsUsbPrAttachDetach; removals are reported before
            // attachments within one event.
            EventArgsUsbPrAttachDetach args = (EventArgsUsbPrAttachDetach)e;
            try
            {
                if (0 < args.ListOfDevicesJustRemoved.Count)
                {
                    doNotifyOfDevicesDetached(args);
                }
                if (0 < args.ListOfNewlyAttachedDevices.Count)
                {
                    List<string> listNewChannelNames = new List<string>();
                    foreach (UsbPrDeviceInfo device in args.ListOfNewlyAttachedDevices)
                    {
                        // A device can carry several channels, so two devices of two channels each
                        // yield four names in one notification.
                        listNewChannelNames.AddRange(device.ChannelUniqueNames);
                    }
                    doNotifyOfDevicesAttach(args, listNewChannelNames, m_context);
                }
            }
            catch (Exception ee)
            {
                doNotifyAttachDetachException(ee);
            }
        }

        /// <summary>
        /// Gives each pulser-receiver the library channel that carries its unique name now, or -1
        /// when its device is gone.
        /// </summary>
        protected override void rediscoverPulserChannelIndices()
        {
            // Each channel's name is read by selecting that channel, so the library stays locked
            // during the whole scan; e.g. channels named A, B and C with channel 1 selected give
            // {A:0, B:1, C:2} and leave channel 1 selected. A name seen twice keeps its last
            // channel.
            Dictionary<string, int> channels = new Dictionary<string, int>();
            lock (JsrSimpleLib)
            {
                int iSelected = JsrSimpleLib.Channel;
                for (int ch = 0; ch < JsrSimpleLib.ChannelCount; ch++)
                {
                    JsrSimpleLib.Channel = ch;
                    channels[JsrSimpleLib.ChannelUniqueName] = ch;
                }
                // When the earlier selection is out of range, e.g. -1 or past a now smaller
                // channel count, the last scanned channel stays selected.
                if (0 <= iSelected && iSelected < JsrSimpleLib.ChannelCount)
                {
                    JsrSimpleLib.Channel = iSelected;
                }
            }

            lock (m_instruments)
            {
                foreach (Instrument instrument in m_instruments)
                {
                    foreach (PulserReceiver_USB pr in instrument.m_listPulserReceivers)
                    {
                        int ch;
                        // -1 marks a pulser-receiver whose unique name no current channel carries.
                        pr.LibraryChannelIndex = channels.TryGetValue(pr.LibraryChannelUniqueName, out ch) ? ch : -1;
                    }
                }
            }
        }

        protected internal override PulserReceiver_USB CreatePulserReceiver(CalnoRio_LibBase lib, String modelName, String serialNum,
            int prIndex, InstrumentIdentity instId, String channelName)
        {
            // prIndex becomes the pulser-receiver index within the instrument's identity, and
            // channelName ties the object to its library channel.
            return new PulserReceiver_JSRSimple(lib, new PulserReceiverIdentity(instId, prIndex), channelName);
        }
    }
}

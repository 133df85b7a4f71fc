/*
 * Keeps the instrument list box and the pulser settings controls in step with notifications from
 * the pulser-receiver manager, and configures the simulator plugin before discovery.
 * HandleManagerNotifyEvents routes each notification by type; handlers that touch controls re-post
 * themselves to the UI thread with BeginInvoke and return, so their real work always runs there. A
 * list of recently detached pulser-receivers, guarded by a lock, is shared between threads: a
 * detach adds an entry, a rediscovery removes it, and error notifications for listed entries are
 * dropped. configurePRF chooses how the pulse repetition frequency is shown, from what the setting
 * reports it supports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using ValroLio;


namespace GalleLio
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Acts only when the manager lists the simulator plugin name. It shuts the simulator down,
        /// fetches the library instance if none is cached, and then either registers the plugin as
        /// managed with a fresh set of open options and discovery switched on, or removes it from
        /// management. Removal happens when the plugin is named in DisabledPlugins or when
        /// simulation is off.
        /// </summary>
        protected void ConfigureSimulator()
        {
            string strSimulatorName = DIAG_PLUGIN_NAME;

            if (m_jsrManager.GetPluginNames().Contains(strSimulatorName))
            {
                // The null check below reuses m_SimulatorLib if it is still set after shutdown, so
                // the library is fetched from the manager only when no instance is held.
                ShutdownSimulator();

                // Try to get the simulator library instance
                if (m_SimulatorLib == null)
                {
                    try
                    {
                        m_SimulatorLib = m_jsrManager.GetPluginLibraryInstance(strSimulatorName);
                    }
                    catch (Exception ex) 
                    {
                        // A failed fetch is logged and not rethrown, so the caller carries on.
                        JSRDotNET_Logger.logException(ex, "{0}: Unable to retrieve plugin", strSimulatorName);

                        // Leaving the field null skips the configuration below, and the next call
                        // to this method tries the fetch again.
                        m_SimulatorLib = null;
                    }

                }

                if (m_SimulatorLib != null)
                {
                    // Startup...
                    if ((m_options.DisabledPlugins == null) || !m_options.DisabledPlugins.Contains(strSimulatorName))
                    {
                        if (m_options.EnableSimulation)
                        {
                            try
                            {
                                JSRDotNET_Logger.logstrSignificant("{0}: Configuring plugin open options", strSimulatorName);
                                m_jsrManager.AddManagedPlugin(strSimulatorName);
                                // Existing options are cleared before the new ones are added, so
                                // calling this method again does not stack duplicate options for
                                // the plugin.
                                m_jsrManager.RemoveAllOpenOptions(strSimulatorName);
                                m_jsrManager.AddPluginOpenOption(strSimulatorName, "NUM_PULSERS_PER_SIM", m_options.NumPulsersPerSim.ToString());
                                m_jsrManager.AddPluginOpenOption(strSimulatorName, "NUM_SIMULATED_INSTRUMENTS", m_options.SimulatedInstruments.ToString());
                                // This line only runs inside the EnableSimulation branch, so the
                                // value passed here is always "YES".
                                m_jsrManager.AddPluginOpenOption(strSimulatorName, "SHOW_SIMULATOR_WINDOWS", (m_options.EnableSimulation ? "YES" : "NO"));
                                m_jsrManager.AddPluginOpenOption(strSimulatorName, "CONNECT_ON_OPEN", "NO");
                                JSRDotNET_Logger.logstrSignificant("{0}: Enabling Instrument Discovery", strSimulatorName);
                                // Discovery is enabled last, after every open option is in place.
                                // An exception from any earlier call in this block is logged and
                                // skips the remaining steps, so discovery then stays unchanged.
                                m_SimulatorLib.InstrumentDiscoveryEnable = true;
                            } catch (Exception ex)
                            {
                                JSRDotNET_Logger.logException(ex, "{0}: Exception during instrument discovery", strSimulatorName);
                            }

                        }
                        else
                        {
                            // Simulation is off, so the plugin is taken out of management even
                            // though its library was found.
                            m_jsrManager.RemoveManagedPlugin(strSimulatorName);
                        }
                    } else
                    {
                        m_jsrManager.RemoveManagedPlugin(strSimulatorName);
                    }


                }

            }

        }

        /// <summary>
        /// Identities are compared by model name, serial number and pulser-receiver index, not by
        /// reference. A new PulserReceiverIdentity built from the caller's values is stored, not
        /// the caller's object. Returns true when an entry was added and false when a match was
        /// already there, so the list never holds duplicates. The lock is needed because this runs
        /// on the notifying thread, before any marshal to the UI thread.
        /// </summary>
        private bool addToRecentlyDetached(IPulserReceiverIdentity id)
        {
            bool bFound = false;

            lock (m_recentlyDetached)
            {
                foreach (IPulserReceiverIdentity pItem in m_recentlyDetached)
                {
                    bFound = ((pItem.InstrumentId.ModelName == id.InstrumentId.ModelName) &&
                              (pItem.InstrumentId.SerialNum == id.InstrumentId.SerialNum) &&
                              (pItem.PulserReceiverIndex == id.PulserReceiverIndex));
                    if (bFound) break;
                }
                if (!bFound)
                {
                    m_recentlyDetached.Add(new PulserReceiverIdentity(id.InstrumentId, id.PulserReceiverIndex));                    
                }
            }

            return (!bFound);
        }

        /// <summary>
        /// A null id returns false without taking the lock. Otherwise the match rule is the same as
        /// in addToRecentlyDetached.
        /// </summary>
        internal bool isInRecentlyDetached(IPulserReceiverIdentity id)
        {
            bool bFound = false;

            if (id != null)
            {
                lock (m_recentlyDetached)
                {
                    foreach (IPulserReceiverIdentity pItem in m_recentlyDetached)
                    {
                        bFound = ((pItem.InstrumentId.ModelName == id.InstrumentId.ModelName) &&
                                  (pItem.InstrumentId.SerialNum == id.InstrumentId.SerialNum) &&
                                  (pItem.PulserReceiverIndex == id.PulserReceiverIndex));
                        if (bFound) break;
                    }
                }
            }

            return bFound;
        }

        /// <summary>
        /// Removes at most one matching entry and reports whether it found one. The match is
        /// recorded first and removed after the loop, because changing a List while a foreach walks
        /// it throws.
        /// </summary>
        private bool removeFromRecentlyDetached(IPulserReceiverIdentity id)
        {
            bool bFound = false;

            lock (m_recentlyDetached)
            {
                IPulserReceiverIdentity itemToRemove = null;
                foreach (IPulserReceiverIdentity pItem in m_recentlyDetached)
                {
                    bFound = ((pItem.InstrumentId.ModelName == id.InstrumentId.ModelName) &&
                              (pItem.InstrumentId.SerialNum == id.InstrumentId.SerialNum) &&
                              (pItem.PulserReceiverIndex == id.PulserReceiverIndex));
                    if (bFound)
                    {
                        itemToRemove = pItem;
                        break;
                    }
                }
                if (bFound)
                {
                    m_recentlyDetached.Remove(itemToRemove);
                }
            }

            return (bFound);
        }

        /// <summary>
        /// The detachment is recorded before the UI-thread check, so an error notification that
        /// follows straight after already sees it in isInRecentlyDetached and is ignored. On the UI
        /// thread the matching row is removed, the group box count is updated, and either the first
        /// row is selected or, when the list is now empty, every control is disabled.
        /// </summary>
        private void RemovePulserReceiverFromList(EventArgsManagerNotify args)
        {
            string strModel = null;
            string strSerial = null;
            int iPRIndex = 0;

            // When the call is re-posted to the UI thread this runs a second time, but the match
            // found then leaves the list unchanged.
            addToRecentlyDetached(args.PulserReceiverId);

            if (listBoxPulserSelect.InvokeRequired)
            {
                // BeginInvoke only queues the call, so this returns at once and the removal
                // happens later on the UI thread.
                listBoxPulserSelect.BeginInvoke((Action<EventArgsManagerNotify>)RemovePulserReceiverFromList, args);
                return;
            }
            strModel = args.Model;
            strSerial = args.Serial;
            iPRIndex = args.PRIndex;
            m_myToaster.MakeToast("Removing {0}", args.Model);
            JSRDotNET_Logger.logstrSignificant(":Form:RemovePulserReceiverFromList: {0} S/N: {1}", args.Model, args.Serial);
            object itemToRemove = null;
            foreach (object obj in listBoxPulserSelect.Items)
            {
                PulserReceiverItem pItem = obj as PulserReceiverItem;
                if (pItem != null)
                {
                    // A row matches only on all three of model, serial and channel index, so other
                    // channels of the same instrument stay in the list.
                    if ((pItem.Model == strModel) && (pItem.Serial == strSerial) && (pItem.PRIndex == iPRIndex))
                    {
                        itemToRemove = obj;
                        break;
                    }
                }
            }
            if (itemToRemove != null)
            {
                object oSelected = listBoxPulserSelect.SelectedItem;
                listBoxPulserSelect.Items.Remove(itemToRemove);

                // For example, three rows with one removed gives "Instruments (2 connected)".
                grpBoxInstrument.Text = "Instruments (" + listBoxPulserSelect.Items.Count + " connected)";

                if (listBoxPulserSelect.Items.Count > 0)
                {
                    listBoxPulserSelect.SelectedIndex = 0;
                }
                else
                {
                    // No instruments are left, so the controls are emptied and disabled rather
                    // than left showing the removed device.
                    DisableControls();
                }
            }
        }

        /// <summary>
        /// A linear search that returns the first row matching model, serial and index, or null
        /// when none match. Rows that are not PulserReceiverItem are skipped.
        /// </summary>
        private PulserReceiverItem GetItemFromPulserSelectList(string strModel, string strSerial, int prIndex)
        {
            PulserReceiverItem piFound = null;

            foreach (object obj in listBoxPulserSelect.Items)
            {
                PulserReceiverItem pItem = obj as PulserReceiverItem;
                if (pItem != null)
                {
                    if ((pItem.Model == strModel) && (pItem.Serial == strSerial) && (pItem.PRIndex == prIndex))
                    {
                        piFound = pItem;
                        break;
                    }
                }
            }

            return piFound;
        }

        /// <summary>
        /// Unpacks the identity into its three keys. A null identity gives null without searching.
        /// </summary>
        private PulserReceiverItem GetItemFromPulserSelectList(IPulserReceiverIdentity pulserId)
        {
            PulserReceiverItem piFound = null;

            if (pulserId != null)
            {
                string strModel = pulserId.InstrumentId.ModelName;
                string strSerial = pulserId.InstrumentId.SerialNum;
                int prIndex = pulserId.PulserReceiverIndex;
                piFound = GetItemFromPulserSelectList(strModel, strSerial, prIndex);
            }


            return piFound;
        }

        /// <summary>
        /// False when either the identity is null or no PulserReceiverItem is selected.
        /// </summary>
        private bool isThisPulserTheCurrentlySelectedOne(IPulserReceiverIdentity pulserId)
        {
            PulserReceiverItem pItem = listBoxPulserSelect.SelectedItem as PulserReceiverItem;
            return (pulserId != null) && (pItem != null)
                && pItem.isMatch(pulserId.InstrumentId.ModelName, pulserId.InstrumentId.SerialNum, pulserId.PulserReceiverIndex);
        }

        /// <summary>
        /// Returns an empty string when nothing is selected, so callers can use the result without
        /// a null check.
        /// </summary>
        private string getCurrentModelName()
        {
            PulserReceiverItem pItem = listBoxPulserSelect.SelectedItem as PulserReceiverItem;
            return (pItem != null) ? pItem.ModelDescription : string.Empty;
        }

        /// <summary>
        /// Builds a list row for a newly discovered pulser-receiver and selects it if nothing was
        /// selected before. An empty Model marks a discovery pass that found nothing: a warning
        /// with the plugin's friendly name is shown, or nothing at all happens when the plugin name
        /// is empty too.
        /// </summary>
        private void AddPulserReceiverToList(EventArgsManagerNotify args)
        {
            string strModel = args.Model;
            string strSerial = args.Serial;
            int iPRIndex = 0;
            iPRIndex = args.PRIndex;
            // Clearing the recently detached entry on the notifying thread means errors from a
            // rediscovered device are shown again.
            removeFromRecentlyDetached(args.PulserReceiverId);

            if (listBoxPulserSelect.InvokeRequired)
            {
                listBoxPulserSelect.BeginInvoke((Action<EventArgsManagerNotify>)AddPulserReceiverToList, args);
                return;
            }
            if (string.IsNullOrEmpty(args.Model))
            {
                if (string.IsNullOrEmpty(args.PluginName)) return;

                IJSRDotNETLibMetadata md = m_jsrManager.GetPluginLibraryMetadata(args.PluginName);

                m_myToaster.MakeToastWarning("No {0} instruments found.", md.FriendlyName);
                return;
            }
            string strPort = string.Empty;
            string strAddress = string.Empty;
            string strType = string.Empty;
            string strMaxFrequency = string.Empty;

            // Info is a flat array of alternating property names and values, read two entries at a
            // time. Later pairs with the same name overwrite earlier ones.
            string[] infoItems = args.Info;

            for (int jj = 0; jj < infoItems.Length; jj += 2)
            {
                string strPropName = infoItems[jj];
                string strPropValue = infoItems[jj + 1];
                if (strPropName == "SerialPortName") strPort = strPropValue + ", ";
                if (strPropName == "PulserModel") strType = strPropValue;
                if (strPropName == "InstrumentAddress") strAddress = strPropValue;
            }

            if (!string.IsNullOrWhiteSpace(strAddress))
            {
                // Example: SerialPortName "COM3", InstrumentAddress "2" and PRIndex 1 give "COM3,
                // Addr 2, Ch B". Indexes outside 0 to 3 add no channel label.
                strPort = strPort + "Addr " + strAddress + ", ";
            }
            switch (iPRIndex)
            {
                case 0: strPort += "Ch A"; break;
                case 1: strPort += "Ch B"; break;
                case 2: strPort += "Ch C"; break;
                case 3: strPort += "Ch D"; break;
            }
            // The format gives at least one digit before the point and exactly one after: 15
            // becomes "15.0MHz", 0.5 becomes "0.5MHz" and 1234.56 becomes "1234.6MHz".
            strMaxFrequency = args.MaxFrequency.ToString("###0.0") + "MHz";

            PulserReceiverItem pItemNew = new PulserReceiverItem(args.PulserReceiverId, strModel, strSerial, iPRIndex, strPort, strMaxFrequency, strType, listBoxPulserSelect);
            IPulserReceiver pr = m_jsrManager.GetPulserReceiver(args.PulserReceiverId);
            // NoPulserPresent is true only when the manager returns a pulser-receiver that
            // supports the presence query and reports no pulser. In every other case it is false.
            pItemNew.NoPulserPresent = ((pr != null && pr.IsPulserPresentSupported) ? (!pr.IsPulserPresent) : false);
            pItemNew.ErrorReported = (args.State == PulserReceiverState.ERROR);

            // Items.Add returns the index the row landed at, and that index is used for the
            // auto-select below.
            int iNewIndex = listBoxPulserSelect.Items.Add(pItemNew);
            grpBoxInstrument.Text = "Instruments (" + listBoxPulserSelect.Items.Count + " connected)";

            if (pr != null)
            {
                // The criteria are set only when the manager returned a pulser-receiver for this
                // identity. The names listed are the properties assigned as its
                // StatusChangePropertyCriteria.
                PropertyChangeEventCriteria fuCriteria = new PropertyChangeEventCriteria(
                    new string[] { "PulserModel",
                                       "IsPulserPresent",
                                       "PulserIsPulsing", "PulserPowerLimitStatus", 
                                       "EnergyPerPulse", "PulseEnergyIndex", 
                                       "PulseRepetitionFrequencyIndex",
                                       "PulseRepetitionFrequency",
                                       "HVSupplyIndex",
                                       "HVSupply"});

                pr.StatusChangePropertyCriteria = fuCriteria;
            }

            m_myToaster.MakeToast("Discovered {0}", pItemNew.ToString());
            JSRDotNET_Logger.logstrSignificant(":Form:AddPulserReceiverToList: " + pItemNew.ToString());

            // The new row is selected only when nothing was selected, so a choice the user already
            // made is kept as more devices are found.
            bool bWasNoneSelected = (listBoxPulserSelect.SelectedIndex < 0);

            if (bWasNoneSelected)
            {
                listBoxPulserSelect.SelectedIndex = iNewIndex;
            }
        }

        /// <summary>
        /// Marshals to the UI thread through the form itself, then clears the error flag on the row
        /// of the new current pulser-receiver, reloads every control from it and tells the factory
        /// window, if one is open.
        /// </summary>
        private void HandleCurrentPulserReceiverChanged(EventArgsManagerNotify args)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((Action<EventArgsManagerNotify>)HandleCurrentPulserReceiverChanged, args);
                return;
            }

            PulserReceiverItem piItem = null;
            if (args.PulserReceiverId != null)
            {
                piItem = GetItemFromPulserSelectList(args.PulserReceiverId);
                if (piItem != null)
                {
                    piItem.ErrorReported = false;
                }
            }

            SetControlsFromCurrentPR(true);

            if (m_formFactoryWindow != null)
            {
                m_formFactoryWindow.handlePulserReceiverChange();
            }
        }
        /// <summary>
        /// Logs every notification on the thread that raised it, then routes it by type. Discovery
        /// started and complete are handled inline with a toast and a log line. Types not listed
        /// here are logged only.
        /// </summary>
        private void HandleManagerNotifyEvents(object sender, EventArgsManagerNotify args)
        {
            JSRDotNET_Logger.logstrSignificant(":Form:Manager Notify: {0} Args: {1}, {2}, {3}, {4}",
                args.NotifyType,
                args.PropertyName,
                args.Model,
                args.Serial,
                args.PRIndex);
            switch (args.NotifyType)
            {
                case NOTIFY_TYPE.PULSER_RCVR_DISCOVERED:
                    AddPulserReceiverToList(args);
                    break;
                case NOTIFY_TYPE.CURRENT_PULSER_RCVR_CHANGED:
                    HandleCurrentPulserReceiverChanged(args);
                    break;
                case NOTIFY_TYPE.PULSER_RCVR_DETACH:
                    RemovePulserReceiverFromList(args);
                    break;
                case NOTIFY_TYPE.DISCOVERY_STARTED:
                    m_myToaster.MakeToast("{0} : Device Discovery Started", args.PluginName);
                    JSRDotNET_Logger.logstrSignificant(":Form:{0} : DISCOVERY STARTED", args.PluginName);
                    break;
                case NOTIFY_TYPE.DISCOVERY_COMPLETE:
                    m_myToaster.MakeToast("{0} : Device Discovery Complete", args.PluginName);
                    JSRDotNET_Logger.logstrSignificant(":Form:{0} : DISCOVERY COMPLETE", args.PluginName);
                    break;
                case NOTIFY_TYPE.ERROR:
                    HandleErrorNotification(args);
                    break;
                case NOTIFY_TYPE.STATE_CHANGE:
                    HandlePRStateChange(args);
                    break;
                case NOTIFY_TYPE.PROPERTY_CHANGE:
                    HandlePropertyChangeNotification(args);
                    break;
            }
        }

        /// <summary>
        /// Runs inside HandlePropertyChangeNotification, so it is already on the UI thread. The
        /// loop does not stop at the first match, so every matching row gets the new name. Only the
        /// changed row is redrawn, and the settings combo is refilled only when that row is the
        /// selected one. A null NewValue is ignored.
        /// </summary>
        private void HandleDPR500_PulserNameChanged(EventArgsManagerNotify args)
        {
            if (args.NewValue == null) return;
            string strPulserName = args.NewValue.ToString();
            JSRDotNET_Logger.logstrDefault(":Form:PulserNameChanged('{0}') - Model: {1} S/N: {2}",
                                    strPulserName, args.Model, args.Serial);
            for (int ii = 0; ii < listBoxPulserSelect.Items.Count; ii++)
            {
                object oItem = listBoxPulserSelect.Items[ii];
                PulserReceiverItem pMatch = (oItem as PulserReceiverItem);

                if ((pMatch != null) && pMatch.isMatch(args.Model, args.Serial, args.PRIndex))
                {
                    JSRDotNET_Logger.logstrSignificant(":Form:PulserNameChange - Found match: '{0}' -> '{1}'", pMatch.PulserModel, strPulserName);

                    pMatch.PulserModel = strPulserName;

                    RefreshableListBox rItems = listBoxPulserSelect;

                    // The row's text depends on PulserModel, so it is redrawn here; the list box
                    // would not redraw it on its own after the property changes.
                    rItems.RefreshOneItem(ii);

                    if (pMatch == listBoxPulserSelect.SelectedItem as PulserReceiverItem)
                    {
                        fillComboBoxInstSettings();
                    }

                }
            }
        }



        private void HandlePRStateChange(EventArgsManagerNotify args)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((Action<EventArgsManagerNotify>)HandlePRStateChange, args);
                return;
            }

            // The pulser-receiver is looked up only for logging. The switch below uses args.State
            // whether or not the lookup found one.
            IPulserReceiver pr = m_jsrManager.GetPulserReceiver(args.PulserReceiverId);

            if (pr == null)
            {
                JSRDotNET_Logger.logstrSignificant("ERROR: HandlePRStateChange GetPulserReceiver(" + args.PulserReceiverId.ToString() + ") was null");
            }
            else
            {
                JSRDotNET_Logger.logstrSignificant(string.Format("HandlePRState: args.PRSTate: {0}.  Pulser state property: {1}", args.State.ToString(), pr.State.ToString()));

            }

            // READY counts as the pulser being present; ERROR, NO_PULSER and DETACHED as not
            // present. Other states change nothing.
            switch (args.State)
            {
                case PulserReceiverState.READY:
                    handlePulserPresentChange(args.PulserReceiverId, true);
                    break;
                case PulserReceiverState.ERROR:
                case PulserReceiverState.NO_PULSER:
                case PulserReceiverState.DETACHED:
                    handlePulserPresentChange(args.PulserReceiverId, false);
                    break;
            }
        }

        /// <summary>
        /// Updates a row's presence flags and reloads the controls when the presence changes or an
        /// error was pending. Example: NoPulserPresent true and present true gives a refresh.
        /// NoPulserPresent false and present true gives none, unless ErrorReported was set.
        /// ErrorReported is read before it is cleared below, so a READY state that clears an error
        /// still refreshes the controls. Identities with no row are ignored.
        /// </summary>
        private void handlePulserPresentChange(IPulserReceiverIdentity prId, bool present)
        {
            PulserReceiverItem pMatch = GetItemFromPulserSelectList(prId);

            if (pMatch != null)
            {
                bool bNoPulserStateChange = ((pMatch.NoPulserPresent == present) || pMatch.ErrorReported);
                if (present)
                {
                    pMatch.ErrorReported = false;                   // reset error state here
                    // Clearing the last message lets the same error text open a message box again
                    // in HandleErrorNotification after the device recovers.
                    m_strLastErrorMessage = string.Empty;
                }
                pMatch.NoPulserPresent = !present;

                // fill in the selected item if the status of "no pulser connected" changes.
                if (bNoPulserStateChange)
                {
                    SetControlsFromCurrentPR(true);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. It logs the change, then, when the manager exists and both the
        /// name and the value are non-null, updates the controls that depend on that property. The
        /// if blocks are not exclusive and the switch runs after them, so one name can trigger
        /// several updates, as HVSupplyMin does.
        /// </summary>
        private void HandlePropertyChangeNotification(EventArgsManagerNotify args)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((Action<EventArgsManagerNotify>)HandlePropertyChangeNotification, args);
                return;
            }
            if (args.PropertyName == "PulserModel" || args.PropertyName == "PulserModel")
            {
                JSRDotNET_Logger.logstrSignificant(":Form:Property change: Processing PulserModel change - Model: {0} S/N: {1}",
                    args.Model, args.Serial);
            }
            else if (args.NewValue != null)
            {
                string strValue = args.NewValue.ToString();
                JSRDotNET_Logger.logstrSignificant(":Form:Property change [{0}] - Model: {1} S/N: {2}, newValue: {3}",
                    args.PropertyName,
                    args.Model,
                    args.Serial,
                    strValue);
            }
            else
            {
                JSRDotNET_Logger.logstrSignificant(":Form:Property change [{0}] - Model: {1} S/N: {2}",
                    args.PropertyName,
                    args.Model,
                    args.Serial);
            }
            if ((m_jsrManager != null) && (args.PropertyName != null) && (args.NewValue != null))
            {

                if (args.PropertyName == "EnergyPerPulse")
                {
                    // The unboxing cast requires NewValue to be a boxed double; any other type
                    // throws InvalidCastException here.
                    double dVal = (double)args.NewValue;
                    // "F1" keeps one decimal, so 12.34 is shown as "12.3".
                    tbEnergyPerPulse.Text = dVal.ToString("F1");
                }
                if (args.PropertyName == "PulserModel")
                {
                    HandleDPR500_PulserNameChanged(args);
                }
                if ((args.PropertyName == "Gain") || (args.PropertyName == "GainMin") || (args.PropertyName == "GainMax"))
                {
                    // Gain controls are rebuilt only when the gain value or its range changes.
                    if ((m_jsrManager.Gain != m_oldGain) ||
                        (m_jsrManager.GainMin != m_oldGainMin) ||
                        (m_jsrManager.GainMax != m_oldGainMax))
                    {
                        PulserSettingInfo psi = m_jsrManager.GetPulserSettingInfo("Gain");
                        SetControlsFromSettingValue(psi);
                        // Caching the three values after the rebuild means a following Gain,
                        // GainMin or GainMax notification with nothing changed skips the rebuild.
                        m_oldGain = m_jsrManager.Gain;
                        m_oldGainMin = m_jsrManager.GainMin;
                        m_oldGainMax = m_jsrManager.GainMax;
                    }
                }
                if ((args.PropertyName == "PulseRepetitionFrequency") ||
                    (args.PropertyName == "PulseRepetitionFrequencyMax") ||
                    (args.PropertyName == "PulseRepetitionFrequencyMin") ||
                    (args.PropertyName == "PulseRepetitionFrequencyIndex") ||
                    (args.PropertyName == "PulseRepetitionFrequencyIndexMax"))
                {

                    // Any of the five frequency names rebuilds the controls from the single
                    // PulseRepetitionFrequency setting, which holds both the direct and the
                    // indexed values.
                    PulserSettingInfo psi = m_jsrManager.GetPulserSettingInfo("PulseRepetitionFrequency");
                    SetControlsFromSettingValue(psi);
                }
                if ((args.PropertyName == "HVSupply") ||
                    (args.PropertyName == "HVSupplyMin") ||
                    (args.PropertyName == "HVSupplyMax"))
                {
                    PulserSettingInfo psi = m_jsrManager.GetPulserSettingInfo("HVSupply");
                    SetControlsFromSettingValue(psi);
                }


                switch (args.PropertyName)
                {
                    case "IsPulserPresent":
                        // Only a boxed bool is applied. Other value types leave the row unchanged.
                        if ((args.NewValue != null) && (args.NewValue is bool))
                        {
                            handlePulserPresentChange(args.PulserReceiverId, (bool)args.NewValue);
                        }
                        break;
                    case "HVSupplyMin":
                    case "HVSupplyMax":
                        // Both bounds are read back from the setting info rather than from
                        // NewValue, so the control gets a current pair whichever bound changed.
                        double min = (double)m_jsrManager.GetPulserSettingInfo("HVSupply").DirectValueMin;
                        double max = (double)m_jsrManager.GetPulserSettingInfo("HVSupply").DirectValueMax;
                        JSRDotNET_Logger.logstrSignificant("Form1:HandlePropChange HVSupplyMin: {0:0.00} HVSupplyMax: {1:0.00}",
                            min, max);
                        setHVMinMaxControl(min, max);

                        break;
                    case "HVSupplyEnable":
                        // The checkbox is set from the manager's current value, not from NewValue.
                        ckBoxHVEnable.Checked = m_jsrManager.HVSupplyEnable;
                        break;
                }

            }

        }

        /// <summary>
        /// Errors for a recently detached pulser-receiver are dropped before marshaling. Otherwise
        /// the method marks the matching row as errored, shows an authentication failure as a
        /// warning box or any other error as a toast, and logs the message and detail. A generic
        /// message box appears only when none from this method is open and the text differs from
        /// the last one. Outside discovery a further report follows, as two dialogs or as a toast.
        /// </summary>
        private void HandleErrorNotification(EventArgsManagerNotify args)
        {
            if (isInRecentlyDetached(args.PulserReceiverId)) return;

            if (this.InvokeRequired)
            {
                this.BeginInvoke((Action<EventArgsManagerNotify>)HandleErrorNotification, args);
                return;
            }

            PulserReceiverItem pItem = null;
            if (args.PulserReceiverId != null)
            {
                // The row is looked up by the Model, Serial and PRIndex fields, but only when an
                // identity is present.
                pItem = GetItemFromPulserSelectList(args.Model, args.Serial, args.PRIndex);
                if (pItem != null)
                {
                    pItem.ErrorReported = true;
                }
            }

            m_bExceptionAlreadyReported = true;
            // Upper-casing makes the match case-insensitive, so "Auth failure" also takes this
            // branch.
            if (args.ErrorMsg.ToUpperInvariant().Contains("AUTH FAILURE"))
            {
                MessageBox.Show(args.ErrorMsg, "Could not start device", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                JSRDotNET_Logger.logstrSignificant(":Form:ERROR: AUTH FAILURE: Plugin: {0} - Exception: {1}", args.PluginName, args.ExceptionTypeInfo);
            }
            else
            {
                m_myToaster.MakeToastWarning("{0}: {1}", args.PluginName, args.ErrorMsg);

                if (args.InstrumentId == null)
                {
                    JSRDotNET_Logger.logstrSignificant(":Form:ERROR: Plugin: {0} - Exception: {1}", args.PluginName, args.ExceptionTypeInfo);
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant(":Form:ERROR: Device: {0} - Exception: {1}", 
                                        args.InstrumentId.ToString(), args.ExceptionTypeInfo);
                }
            }
            JSRDotNET_Logger.logstrSignificant(":Form:ERROR: Message: " + args.ErrorMsg);
            JSRDotNET_Logger.logstrSignificant(":Form:ERROR:  Detail: " + args.ErrorText);

            // MessageBox.Show is modal but still pumps messages, so a queued error can re-enter
            // this method while a box is open; the counter then skips a second box. Only the last
            // text is remembered: "A", "A" shows one box, while "A", "B", "A" shows three.
            if ((m_nMessageBoxesUp == 0) && (m_strLastErrorMessage != args.ErrorMsg))
            {
                m_strLastErrorMessage = args.ErrorMsg;

                m_nMessageBoxesUp++;
                MessageBox.Show(args.ErrorMsg, "Pulser Receiver Error Occurred");
                m_nMessageBoxesUp--;
            }

            // The ACTIVE bit being clear means the error came outside a discovery pass.
            if ((args.DiscoverState & DiscoveryStateFlags.ACTIVE) == 0)
            {
                if (m_bShowErrorDialogs)
                {
                    MessageBox.Show(args.ErrorMsg, args.ExceptionTypeInfo, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    MessageBox.Show(args.ErrorText, ":Form:ERROR: Stack Trace", MessageBoxButtons.OK);
                }
                else
                {
                    m_myToaster.MakeToastWarning(args.ErrorMsg);
                }
            }
        }

        /// <summary>
        /// Sends the selected row's model, serial and channel index to the manager as the current
        /// pulser-receiver. Does nothing when no PulserReceiverItem is selected.
        /// </summary>
        private void cbPulserSelect_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            PulserReceiverItem pr = listBoxPulserSelect.SelectedItem as PulserReceiverItem;

            if (pr != null)
            {
                m_jsrManager.SetCurrentPulserReceiver(pr.Model, pr.Serial, pr.PRIndex);
                JSRDotNET_Logger.logstrSignificant(":Form:Pulser selected: {0}", pr.ToString());
            }
        }

        private void DisableControls()
        {
            // The flag is held true only while the controls below are cleared, because clearing
            // combo boxes and unchecking boxes can raise change events.
            m_bIgnoreSelChanges = true;
            trackBarPRF.Enabled = false;
            DisableControl(ckboxTrigEnable);
            DisableControl(ckBoxHVEnable);
            DisableControl(tbTrackPRF);
            DisableControl(tbEnergyPerPulse);
            DisableControl(cbLEDBlink);
            DisableControl(cbBoxRcvrMode);
            DisableControl(cbBoxGain);
            DisableControl(cbBoxHPFilter);
            DisableControl(cbBoxLPFilter);
            DisableControl(cbBoxTriggerSrc);
            DisableControl(cbBoxPRF);
            DisableControl(cbBoxHVSupply);
            DisableControl(cbBoxEnergy);
            DisableControl(cbBoxPulserZ);
            DisableControl(cbBoxDamping);
            DisableControl(cbBoxTrigZ);
            DisableControl(cbBoxTriggerPolarity);

            DisableControl(comboBoxInstSettings);
            butSettingsSave.Enabled = false;
            butSettingsDelete.Enabled = false;
            m_bIgnoreSelChanges = false;

            // The indicator LEDs and the model label go to unknown and empty after the flag is
            // restored, so they do not show a device that is no longer selected.
            setPulsingLED(IS_PULSING.UNKNOWN);
            setPowerLimitLED(POWER_LIMIT.UNKNOWN);
            setPulserModelLabel(string.Empty);

        }

        /// <summary>
        /// Disables the control, then clears its value by type: a TextBox loses its text, a
        /// CheckBox is unchecked, and a ComboBox loses its items and text. Any other control type
        /// is only disabled, and null is ignored.
        /// </summary>
        private void DisableControl(Control cbControl)
        {
            if (cbControl != null)
            {
                cbControl.Enabled = false;

                if (cbControl is TextBox)
                {
                    cbControl.Text = "";
                    return;
                }
                if (cbControl is CheckBox)
                {
                    ((CheckBox)cbControl).Checked = false;
                    return;
                }
                if (cbControl is ComboBox)
                {
                    ((ComboBox)cbControl).Items.Clear();
                    cbControl.Text = "";
                    return;
                }
            }
        }

        #region Properties of the pulser receiver
        /// <summary>
        /// Picks one of four PRF display modes. If the direct role is supported, indexed values
        /// give a drop list of those values with the current index selected. Without a numerator,
        /// the list is filled from the direct minimum and maximum. With a numerator, the track bar
        /// is used. Without direct support, the PRF controls are disabled.
        /// </summary>
        private void configurePRF(PulserSettingInfo setting)
        {
            // PRF need not be "present and supported" because it can be derived from the Period
        
            if (setting.IsRoleSupported(PulserPropertyRole.DIRECT, 1))
            {
                if (setting.IsIndexedPresentAndSupported)
                {
                    initPrfControls(PRFMode.PRF_DROPBOX);
                    fillComboBox(cbBoxPRF, ObjectArrayToDoubleArray((Object[])setting.IndexValues), true, setting.IndexValue, 0);
                }
                else if (!setting.IsNumeratorSupported)
                {
                    initPrfControls(PRFMode.PRF_DROPBOX);
                    fillComboBoxUsingMinAndMax(cbBoxPRF, (Double)setting.DirectValueMin, (Double)setting.DirectValueMax,
                        (Double)setting.DirectValue, 1);
                }
                else
                {
                    initPrfControls(PRFMode.PRF_SCROLLBAR);

                    // The bounds are stored as doubles for later conversion, while the track bar
                    // below gets them as whole numbers.
                    m_prfValueMin = Convert.ToDouble(setting.DirectValueMin);
                    m_prfValueMax = Convert.ToDouble(setting.DirectValueMax);
                    if (setting.IsNumeratorSupported)
                    {
                        m_prfNumerator = Convert.ToInt32(setting.DirectValueNumerator);
                    }
                    else
                    {
                        m_prfNumerator = 0;
                    }
                    // Convert.ToInt32 rounds to the nearest integer, with ties going to the even
                    // one: a minimum of 0.5 becomes 0 and a maximum of 5000.5 becomes 5000.
                    trackBarPRF.Minimum = Convert.ToInt32(m_prfValueMin);
                    trackBarPRF.Maximum = Convert.ToInt32(m_prfValueMax);

                    updatePRFValue(Convert.ToDouble(setting.DirectValue));
                    // m_prfLastVal is copied from m_prfCurrVal after updatePRFValue has run, so it
                    // holds whatever that call stored.
                    m_prfLastVal = m_prfCurrVal;
                }
            }
            else
            {
                initPrfControls(PRFMode.PRF_DISABLED);
            }
        }

        #endregion
    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ValroLio;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace GalleLio {
    public partial class Form1 : Form {

        private void timer1_Tick(object sender, EventArgs e) {
            // Re-entrancy guard: every entry increments the counter, but only the entry that
            // brings it to 1 does any work. A tick that arrives while another is still running
            // (for example through a message box pumping messages) only increments and decrements.
            Interlocked.Increment(ref m_iInTimerTick);

            // Everything below runs for the single active entry only. The decrement at the end
            // must stay outside this block so the counter returns to 0.
            if (1 == m_iInTimerTick) {
                // m_nTicks counts only ticks that did the work, so the throttles below are
                // measured in active ticks.
                m_nTicks++;

                // if there's a problem we will display a messagebox or toast.
                string exceptionMessage = null;
                string exceptionTitle = null;

                // added 2015-12-09 - check for pulser not plugged in :
                if (m_jsrManager != null && m_jsrManager.ManagerState == ValroLio.ZALRAVEXDotNETManager.MANAGER_STATE.RUNNING) {
                    // are we shut down?                    
                    if (m_desiredManagerState == ValroLio.ZALRAVEXDotNETManager.MANAGER_STATE.RUNNING) {
                        // are we in the process of changing states?
                        if (m_jsrManager.IsPulserReceiverSelected) {
                            // do we have a PR selected?
                            if (isThisPulserTheCurrentlySelectedOne(m_jsrManager.Id)) {
                                // is the threaded transfer complete for the current PR (as of last Selection)?
                                // Note - we throttle these calls to once per 4 timer ticks.
                                if ((m_nTicks & 3) == 0) {
                                    // (m_nTicks & 3) == 0 lets this run on every 4th active tick.
                                    try {
                                        PulserReceiverItem item = GetItemFromPulserSelectList(m_jsrManager.Id);
                                        // A healthy item is polled on every 4th tick. An item that
                                        // already reported an error or has no pulser is retried
                                        // only when m_nTicks is a multiple of 8, which is every
                                        // other throttled pass.
                                        if (item != null && ((!item.ErrorReported && !item.NoPulserPresent) || 0 == (m_nTicks % 8))) {
                                            updatePulserPresent(item);
                                            // The LEDs are refreshed only after
                                            // updatePulserPresent has confirmed a pulser and no
                                            // error is recorded for the item.
                                            if (!item.NoPulserPresent && !item.ErrorReported) {
                                                // is the PR for the current PR selected?
                                                // if we haven't received any messages yet the LED will display 'UNKNOWN'.
                                                updatePowerLimitLED();
                                                updatePulsingLED();
                                            }
                                        }
                                    } catch (ExceptionZALRAVEXDotNET exjsr) {
                                        // Simulation exceptions are not shown to the user. The
                                        // reported flag below is still set, so the manager's
                                        // stored exception is not reported a second time either.
                                        if (!(exjsr.ErrorCode == ERROR_CODE.JSRDotNETExceptionSimulation)) {
                                            exceptionMessage = getExceptionMessage(exjsr);
                                            exceptionTitle = string.Format("{0} Exception in Timer Tick", getExceptionType(exjsr));
                                            JSRDotNET_Logger.logException(exjsr, ":Form:ERROR: {0}", exceptionTitle);
                                            m_myToaster.MakeToastWarning("{0}: {1}", exceptionTitle, exceptionMessage);
                                            if (m_bShowErrorDialogs) {
                                                MessageBox.Show(exceptionMessage, exceptionTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                            }
                                        }
                                        // This flag makes the next check of LastExceptionOrNull
                                        // clear the stored exception instead of reporting it
                                        // again.
                                        m_bExceptionAlreadyReported = true;
                                    } catch (Exception ex) {
                                        exceptionMessage = getExceptionMessage(ex);
                                        exceptionTitle = string.Format("{0} Exception in Timer Tick", getExceptionType(ex));
                                        JSRDotNET_Logger.logException(ex, ":Form:ERROR: {0}", exceptionTitle);
                                        m_myToaster.MakeToastWarning("{0}: {1}", exceptionTitle, exceptionMessage);
                                        if (m_bShowErrorDialogs) {
                                            MessageBox.Show(exceptionMessage, exceptionTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // check for and resolve exception, if any... by building a string holding printable info..
                if (m_jsrManager != null && m_jsrManager.LastExceptionOrNull != null) {
                    // A stored exception is reported on the first tick that sees it. On a later
                    // tick, once the flag is set, it is cleared instead.
                    if (!m_bExceptionAlreadyReported) {
                        StringBuilder sbBuilder = new StringBuilder();

                        // the type of exception is now the title when displaying the error to the user
                        exceptionTitle = string.Format("{0} Exception in Timer Tick", getExceptionType(m_jsrManager.LastExceptionOrNull));

                        // if there is a context string, clarify the problem with the exception... build a compound string (That's one line, separated by ' : ')

                        if (string.IsNullOrWhiteSpace(m_jsrManager.LastExceptionContextMessage)) {
                            // No context : e.g. " Serial Sim Transfer Exception : Timeout"
                            exceptionMessage = getExceptionMessage(m_jsrManager.LastExceptionOrNull);
                            // Without a context string, only the exception's own message goes into
                            // the dialog text.
                            sbBuilder.AppendLine(exceptionMessage);
                        } else {
                            // Use err context string as error message in messagebox :
                            exceptionMessage = m_jsrManager.LastExceptionContextMessage;
                            // With a context string, the context is the first line and the
                            // exception message follows on a second line. The toast shows only the
                            // context.
                            sbBuilder.AppendLine(exceptionMessage);
                            sbBuilder.AppendFormat(" Msg: {0}", getExceptionMessage(m_jsrManager.LastExceptionOrNull));
                        }

                        // show a messagebox if we're going to pause the app on error
                        if (m_bShowErrorDialogs) {
                            // The dialog is modal and pumps messages. Ticks that arrive while it
                            // is open fall through the re-entrancy guard above.
                            MessageBox.Show(sbBuilder.ToString(), exceptionTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        } else {
                            m_myToaster.MakeToastWarning("{0} : {1}", exceptionTitle, exceptionMessage);
                        }
                        JSRDotNET_Logger.logException(m_jsrManager.LastExceptionOrNull, ":Form:ERROR: {0}", exceptionTitle);
                        m_bExceptionAlreadyReported = true;
                    } else {
                        // The exception was already reported on an earlier tick, so clearing it
                        // here ends the reporting cycle.
                        m_jsrManager.LastExceptionOrNull = null;
                    }
                }

                // are we in the desired state?
                if (m_jsrManager == null || m_desiredManagerState != m_jsrManager.ManagerState) {
                    // no? tell user.
                    JSRDotNET_Logger.logstrSignificant(":Form:TimerTick - desired state: {0} - current state: {1}",
                        m_desiredManagerState, (m_jsrManager != null) ? m_jsrManager.ManagerState.ToString() : "NULL");
                }

                // RUNNING together with a null manager is the signal that a shutdown has finished
                // and a restart is due.
                if (m_desiredManagerState == ZALRAVEXDotNETManager.MANAGER_STATE.RUNNING) {
                    // if we just finished waiting for m_jsrManager==null so that we could restart it... do that.
                    // Note, we don't want to do this if there was a startup error from a previous attempt, hence
                    // the m_bStartupError test.
                    if (!m_bStartupError && m_jsrManager == null) {
                        // m_bStartupError blocks this call so that a failed start is not retried
                        // on every tick.
                        JSRDotNET_Logger.logstrSignificant(":Form:TimerTick - new state is RUNNING and m_jsrManger is null - calling LoadPluginsAndStart()");
                        // LoadPluginsAndStart is expected to assign m_jsrManager. After that,
                        // later ticks skip this branch.
                        LoadPluginsAndStart();
                    }
                } else if (m_desiredManagerState == ZALRAVEXDotNETManager.MANAGER_STATE.SHUTTING_DOWN) {
                    // Shutdown in progress - stop the timer while we clean things up.
                    // If our old device went away, select a different device (if one is available)
                    // If no devices are available, call shutdown.
                    if (m_jsrManager != null) {
                        // The timer is stopped while devices are switched or shut down, so no tick
                        // runs in the middle of this work. It is restarted below.
                        timer1.Stop();
                        // Switching or shutting down is done only from PLUGINS_LOADED or RUNNING.
                        // In any other state the timer is simply restarted and the work is tried
                        // again on a later tick.
                        if (m_jsrManager.ManagerState == ZALRAVEXDotNETManager.MANAGER_STATE.RUNNING
                            || m_jsrManager.ManagerState == ZALRAVEXDotNETManager.MANAGER_STATE.PLUGINS_LOADED) {

                            // 2015-11-17 - we are trying to shut down, but we're still PLUGINS_LOADED or RUNNING, and our options
                            // have changed.
                            JSRDotNET_Logger.logstrSignificant(":Form:TimerTick - new state is SHUTTINGDOWN - turning off discovery");
                            // Discovery is turned off first so that no new devices appear while
                            // the pulser list is read and acted on.
                            m_jsrManager.SetDiscoveryEnable(false);

                            // are there any valid pulsers?
                            IPulserReceiverIdentity[] pulsers = m_jsrManager.GetPulserReceivers(null);

                            // pulsers[0] is always the target. If it is already the selected
                            // device, it is detached so it re-attaches through discovery.
                            // Otherwise it is selected.
                            if (pulsers.Length > 0) {
                                // 2015-11-17 restructured a bit...
                                // are we simply closing this particular instrument?
                                if (m_jsrManager.IsPulserReceiverSelected
                                    && (m_jsrManager.Id.InstrumentId.ModelName == pulsers[0].InstrumentId.ModelName)
                                    && (m_jsrManager.Id.InstrumentId.SerialNum == pulsers[0].InstrumentId.SerialNum)
                                    && (m_jsrManager.Id.PulserReceiverIndex == pulsers[0].PulserReceiverIndex)) {

                                    // The model, serial number and index must all match the
                                    // selected device before it counts as the same pulser.
                                    JSRDotNET_Logger.logstrSignificant(":Form:TimerTick - new state is SHUTTINGDOWN - forcing detach: {0}", m_jsrManager.Id);
                                    // The desired state stays SHUTTING_DOWN here. Discovery events
                                    // continue the work through handleSelect.
                                    m_jsrManager.ForceDetach();
                                    // we init discovery for every attachment. handleSelect() will be called on subsequent
                                    // discoveryEvents. When that happens we continue on.
                                } else {
                                    // change the device : select the first pulser in the list, discovery event
                                    // will happen and we continue starting up again there.
                                    JSRDotNET_Logger.logstrSignificant(":Form:TimerTick - new state is SHUTTINGDOWN - Selecting pulser: {0}", pulsers[0].ToString());
                                    // Selecting a different pulser also raises discovery and
                                    // selection events, which carry the startup onward.
                                    m_jsrManager.SetCurrentPulserReceiver(pulsers[0]);
                                } // end else detaching instrument that's writing settings
                            } else {
                                // no pulsers. currently shutting down, no valid pulser
                                JSRDotNET_Logger.logstrSignificant(":Form:TimerTick - new state is SHUTTINGDOWN but is RUNNING - calling shutdown()");
                                // NOT_STARTED is an interim state that blocks Reload while
                                // Shutdown runs.
                                m_desiredManagerState = ZALRAVEXDotNETManager.MANAGER_STATE.NOT_STARTED; // stops Reload button
                                // After Shutdown, the manager is released so that the RUNNING plus
                                // null check above starts a fresh one on the next tick.
                                m_jsrManager.Shutdown();
                                m_jsrManager = null;
                                // continue the startup...
                                JSRDotNET_Logger.logstrSignificant(":Form:TimerTick - shutdown complete - restarting");
                                // Setting RUNNING with a null manager makes the next active tick
                                // call LoadPluginsAndStart.
                                m_desiredManagerState = ZALRAVEXDotNETManager.MANAGER_STATE.RUNNING;
                            }
                        }

                        // The timer is restarted on every path through this block.
                        timer1.Start();
                    }
                }
            }
            // RELEASE LOCK. Necessary.
            Interlocked.Decrement(ref m_iInTimerTick);
        }

        /// <summary>
        /// Returns the item whose Value is nearest to enteredValue. For example, with items 1, 2.5
        /// and 5 and an input of 3, the distances are 2, 0.5 and 2, so 2.5 is chosen. The strict
        /// &lt; keeps the first item on a tie, so 3.75 between 2.5 and 5 also picks 2.5. An empty
        /// list returns null, and any item that is not a DoubleCBItem throws on the cast.
        /// </summary>
        private DoubleCBItem findClosestItem(ComboBox cb, double enteredValue) {
            DoubleCBItem item = null;
            double dDelta = double.MaxValue;
            double d;

            foreach (object obj in cb.Items) {
                d = ((DoubleCBItem)obj).Value - enteredValue;
                // Absolute difference, worked out without Math.Abs.
                if (0 > d) {
                    d = -d;
                }
                if (d < dDelta) {
                    item = (DoubleCBItem)obj;
                    dDelta = d;
                }
            }

            return item;
        }

        /// <summary>
        /// determines the range of items in a dropdown-list - if
        /// that's literally what it is - returns min and max items
        /// in the dropdown
        /// </summary>
        /// <param name="cb">COmbobox representing a range of drop-down items/value</param>
        /// <param name="minItem">Item representing minimum value in the dropdown list</param>
        /// <param name="maxItem">Item representing maximum value in the dropdown list</param>
        protected void cbBoxGetMinMax(ComboBox cb, out DoubleCBItem minItem, out DoubleCBItem maxItem) {
            // Items that are not DoubleCBItem are skipped. With no such items, both outputs stay
            // null, and the callers below check for that.
            minItem = null;
            maxItem = null;

            foreach (var item in cb.Items) {
                DoubleCBItem item2 = item as DoubleCBItem;
                if (item2 != null) {
                    if (minItem == null || item2.Value < minItem.Value) {
                        minItem = item2;
                    }
                    if (maxItem == null || item2.Value > maxItem.Value) {
                        maxItem = item2;
                    }
                }
            }
        }

        /// <summary>
        /// attempts to perform a 'snap' on a property value when a user presses Escape or Enter 
        /// </summary>
        /// <param name="cb">combobox representing the property's value</param>
        /// <param name="paramName">name of the parameter represented by cb</param>
        /// <param name="e">field from the key down event representing the key pressed</param>
        /// <returns>true if frequency changed and focus needs moved to trans combobox</returns>
        protected bool cbBox_KeyDown(ComboBox cb, string paramName, KeyEventArgs e, out DoubleCBItem itemToSelect) {
            // True is returned only when an in-range value was snapped. Values clamped to the
            // minimum or maximum return false even though a selection is made.
            bool bReturn = false;
            string strError = string.Empty;
            DoubleCBItem dcbItemMin, dcbItemMax;
            double attemptedValue = 0.0;

            dcbItemMin = null;
            dcbItemMax = null;
            itemToSelect = null;

            if (cb.Enabled && cb.Visible && IsValidPulserSelected) {
                // Escape, or Return on empty text, restores the last committed item and shows no
                // error.
                if (e.KeyData == Keys.Escape || ((e.KeyData == Keys.Return) && (0 == cb.Text.Length))) {
                    // reset back to previous valid value...                    
                    itemToSelect = getLastSelectedItem(cb);
                } else if (e.KeyData == Keys.Return) {
                    // Text is parsed with the current culture. Unparsable text selects nothing, so
                    // the typed text stays and is shown in red.
                    if (double.TryParse(cb.Text, out attemptedValue)) {
                        cbBoxGetMinMax(cb, out dcbItemMin, out dcbItemMax);
                        // Out-of-range input is clamped to the nearest limit, and a warning toast
                        // is shown as well.
                        if (dcbItemMin != null && attemptedValue < dcbItemMin.Value) {
                            strError = string.Format("The {0} value entered '{1}' is below the minimum value of '{2}'.", paramName, attemptedValue, dcbItemMin.Value);
                            itemToSelect = dcbItemMin;
                        } else if (dcbItemMax != null && attemptedValue > dcbItemMax.Value) {
                            strError = string.Format("The {0} value entered '{1}' is above the maximum value of '{2}'.", paramName, attemptedValue, dcbItemMax.Value);
                            itemToSelect = dcbItemMax;
                        } else {
                            // An in-range value snaps to the nearest item in the list, not to the
                            // typed number.
                            itemToSelect = findClosestItem(cb, attemptedValue);
                            bReturn = true;
                        }
                    } else {
                        strError = string.Format("The {0} value entered '{1}' is invalid.", paramName, cb.Text);
                    }
                }
                // The caller gets this item back through itemToSelect, whether it came from
                // Escape, clamping or snapping.
                if (itemToSelect != null) {
                    cb.ForeColor = Color.Black;
                    // m_bIgnoreSelChanges is held true while SelectedItem is set programmatically,
                    // so the selection-changed handlers ignore the change. It must be reset
                    // immediately afterwards.
                    m_bIgnoreSelChanges = true;
                    setSelectedFlagInItem(cb, itemToSelect);
                    cb.SelectedItem = itemToSelect;
                    m_bIgnoreSelChanges = false;
                    // The key press is consumed, so Return does not reach the ComboBox or the
                    // form's accept button.
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    cb.SelectAll();
                }
                if (!string.IsNullOrWhiteSpace(strError)) {
                    m_myToaster.MakeToastWarning(strError);
                    JSRDotNET_Logger.logstrSignificant(":Form:KeyDown: {0}", strError);
                    // Red text marks a rejected entry. Black is restored on the next successful
                    // selection or on Leave.
                    cb.ForeColor = Color.Red;
                }
            }

            return bReturn;
        }

        // move from KeyDown to the Combobox.Leave event.
        // Don't display message or toast, just snap value back to
        // current (valid) value... and don't do the checking for min/max values.
        private void cbBox_Leave(ComboBox cb) {
            // no cb passed? happens when trans freq box isn't visible.
            if (null == cb) {
                // just bail...nothing to do.
                return;
            }
            // Leave always restores the last committed item without validating the text. Any typed
            // value that was not confirmed with Return is discarded.
            cb.ForeColor = Color.Black;
            // With no valid pulser there is no committed value to restore, so the text is blanked.
            if (IsValidPulserSelected) {
                DoubleCBItem itemToSelect;
                itemToSelect = getLastSelectedItem(cb);
                // Same suppression of selection-changed handling as in cbBox_KeyDown.
                m_bIgnoreSelChanges = true;
                setSelectedFlagInItem(cb, itemToSelect);
                cb.SelectedItem = itemToSelect;
                m_bIgnoreSelChanges = false;
            } else {
                // clear in case something was entered prior to finally selecting PR
                cb.Text = string.Empty;
            }
        }
        #region ComboBox Event Handlers

        private void listBoxPulserSelect_SelectedIndexChanged(object sender, EventArgs e) {
            // Early bailout if it's not a selection event
            var newSelectedPulser = listBoxPulserSelect.SelectedItem as PulserReceiverItem;
            if (newSelectedPulser == null) {
                // clearing the selection = programmer set it to null/invalid
                return;
            }

            try {
                // The selection only starts a switch. The device change completes later through
                // manager events.
                m_jsrManager.SetCurrentPulserReceiver(newSelectedPulser.Model, newSelectedPulser.Serial, newSelectedPulser.PRIndex);
            } catch (Exception ex) {
                // Failures are logged only. The list selection is not reverted.
                JSRDotNET_Logger.logstrSignificant(ex.Message);
            }
        }

        #endregion

        #region MenuStrip EventHandlers

        #region hidden menu items - log, diag, etc.

        // show/hide the log window.
        // Hide() just hides the window, Show() makes the window visible again.
        // Both preserve the window contents.
        private void logWindowToolStripMenuItem_CheckStateChanged(object sender, EventArgs e) {
            // Setting m_options.LoggerFormVisible keeps the stored option in step with the menu
            // check state. The Visible tests avoid showing or hiding the window twice.
            if (logWindowToolStripMenuItem.CheckState == CheckState.Checked) {
                // 2016-11-10 - timing case if using <shift>C and <esc> to show and hide window during app startup (prior to
                // this change, hiding could result in a form/handle being destroyed before creation completed, which
                // results in an exception)
                // 2017-06-09 - make sure the log window is visible even if it was minimized.
                m_options.LoggerFormVisible = true;
                m_loggerForm.showFactoryWindow(true);
                if (!m_loggerForm.Visible) {
                    m_loggerForm.Show();
                }
            } else {
                // 2016-11-10 - timing case if using <shift>C and <esc> to show and hide window during app startup (prior to
                // this change, hiding could result in a form/handle being destroyed before creation completed, which
                // results in an exception)
                m_options.LoggerFormVisible = false;
                if (m_loggerForm.Visible) {
                    m_loggerForm.Hide();
                }
            }
        }

        // called from the LoggerForm when the user hides it.
        public void HideLogForm() {
            // At close time the menu check state is not touched. The logger form can call this
            // while the main form is being torn down.
            if (m_bIsClosing) {
                // need this to prevent exception at shutdown: AV +34 within LoggerForm::logWindowClosed()->HideLogform()->clear check state
                return;
            }
            // Unchecking the menu item raises CheckStateChanged, which keeps the option and the
            // window state in step.
            logWindowToolStripMenuItem.Checked = false;
        }

        #endregion hidden menu items - log, diag, etc.

        #region File

        private void Form1_FormClosing(object sender, FormClosingEventArgs e) {
            // Set first, so that HideLogForm, called as the logger is hidden below, returns early.
            m_bIsClosing = true;

            JSRDotNET_Logger.logstrSignificant(":Form:Main Window Closing. Reason: " + e.CloseReason);

            // save the screen location... and sizes and stuff...
            m_options.ScreenPosition = this.Bounds.Location;
            // The options are captured before the logger form is hidden. Visibility is read from
            // the menu check state, because the window's Visible property becomes false below.
            m_options.LoggerWindowBounds = m_loggerForm.Bounds;
            // 2016-08-23 changed: storing all log levels, added 2016-07-15
            m_options.LogLevel = (int)m_loggerForm.LogLevel;
            m_options.LoggerFormVisible = (logWindowToolStripMenuItem.CheckState == CheckState.Checked);

            // hide the log window before shutting down...
            if (m_loggerForm.Visible) {
                m_loggerForm.Hide();
            }

            // The toaster is closed so it does not outlive the main form.
            m_myToaster.Close();

            // allow the form to continue closing
            e.Cancel = false;
        }

        #endregion File

        #region Options

        #region Device Info

        private void deviceInformationToolStripMenuItem_Click(object sender, EventArgs e) {

            // The device info form is created once and reused. updateDeviceInfoWindow does nothing
            // until it exists.
            if (null == m_formDevInfo) {
                m_formDevInfo = new FormDevInfo();
            }
            // The form is filled before it is shown, so it never appears with stale values.
            updateDeviceInfoWindow();
            m_formDevInfo.Show();
        }

        private void updateDeviceInfoWindow() {
            // A local copy of m_jsrManager keeps the reads below on one manager instance.
            ZALRAVEXDotNETManager jsrManager = m_jsrManager; // local cache, since it's getting set to null in some events. (it's not in the events in this module)

            // !! potential issue - asynch selection : set when selection is complete
            FormDevInfo fDevInfo = m_formDevInfo;

            // If form was never shown, bail out... nothing to do.
            if (null == fDevInfo) {
                return;
            }

            // The form is cleared first, so with no device selected it stays empty.
            fDevInfo.Clear();

            // make sure a device is selected!
            if (jsrManager == null || !jsrManager.IsPulserReceiverSelected) {
                return;
            }

            fDevInfo.tbBandwidth.Text = jsrManager.MaxFrequency.ToString();
            // Indexes 0 to 3 are shown as channel letters A to D. Higher indexes are shown as
            // numbers.
            switch (jsrManager.Id.PulserReceiverIndex) {
            case 0:
                fDevInfo.tbChannel.Text = "A";
                break;
            case 1:
                fDevInfo.tbChannel.Text = "B";
                break;
            case 2:
                fDevInfo.tbChannel.Text = "C";
                break;
            case 3:
                fDevInfo.tbChannel.Text = "D";
                break;
            default:
                fDevInfo.tbChannel.Text = jsrManager.Id.PulserReceiverIndex.ToString();
                break;
            }

            // device specific?
            fDevInfo.tbModel.Text = jsrManager.Id.InstrumentId.ModelName;
            fDevInfo.tbProductSerNum.Text = jsrManager.Id.InstrumentId.SerialNum;

            // Info is read as a flat list of alternating key and value entries, so the loop steps
            // by 2 and reads the value at n + 1.
            string[] info = jsrManager.Info;

            for (int n = 0; n < info.Length; n += 2) {
                switch (info[n]) {
                case "Firmware Version":
                    fDevInfo.lblPlsrSerNum.Text = "Firmware Version";
                    fDevInfo.tbPlsrSerNum.Text = info[n + 1];
                    break;
                case "ReceiverModel":
                    fDevInfo.tbRcvrModel.Text = info[n + 1];
                    break;
                case "ReceiverHWSerialNum":
                case "ReceiverSerialNum":
                    fDevInfo.tbRcvrHardwareSerNum.Text = info[n + 1];
                    break;
                case "ReceiverHWRevision":
                    fDevInfo.tbRcvrRevision.Text = info[n + 1];
                    break;
                // "Hardware Revision" fills both the receiver and the pulser revision boxes. A
                // later "PulserHWRevision" key overrides the pulser box.
                case "Hardware Revision":
                    fDevInfo.tbRcvrRevision.Text = info[n + 1];
                    fDevInfo.tbPlsrRev.Text = info[n + 1];
                    break;
                case "FPGA Version":
                    fDevInfo.lblPlsrHardwareSerNum.Text = "FPGA Version";
                    fDevInfo.tbPlsrHardwareSerNum.Text = info[n + 1];
                    break;
                case "ReceiverFWVersion":
                    fDevInfo.tbRcvrFirmwareVer.Text = info[n + 1];
                    break;
                }
            }

            // Pulser-specific keys are applied only for a valid pulser. The second pass runs after
            // the first, so its labels and values replace those from the first pass, for example
            // "Serial Num" replacing "Firmware Version".
            if (!IsValidPulserSelected) {
                return;
            }

            for (int n = 0; n < info.Length; n += 2) {
                switch (info[n]) {
                case "PulserModel":
                    fDevInfo.tbPulserModel.Text = info[n + 1];
                    break;
                case "PulserSerialNum":
                    fDevInfo.lblPlsrSerNum.Text = "Serial Num";
                    fDevInfo.tbPlsrSerNum.Text = info[n + 1];
                    break;
                case "PulserHWRevision":
                    fDevInfo.tbPlsrRev.Text = info[n + 1];
                    break;
                case "PulserFWVersion":
                    fDevInfo.tbPlsrFirmwareVer.Text = info[n + 1];
                    break;
                case "PulserHWSerialNum":
                    fDevInfo.lblPlsrHardwareSerNum.Text = "Hardware Serial Num";
                    fDevInfo.tbPlsrHardwareSerNum.Text = info[n + 1];
                    break;
                }// end switch
            }// end for
        }

        #endregion Device Info

        #region Preferences

        private void preferencesToolStripMenuItem_Click(object sender, EventArgs e) {
            FormPreferences frmOptions = new FormPreferences();

            // A new form is created on every open, so its values always come from the current
            // options.
            if (null != frmOptions) {
                frmOptions.ClearInstrumentModels();
                IJSRDotNETLibMetadata metadata;
                foreach (string name in (m_jsrManager != null) ? m_jsrManager.GetPluginNames() : new string[0]) {
                    metadata = m_jsrManager.GetPluginLibraryMetadata(name);
                    if (metadata != null) {
                        // A plugin is shown as enabled unless it is in DisabledPlugins. A null
                        // list means every plugin is enabled. The last argument flags the
                        // diagnostic plugin.
                        frmOptions.AddInstrumentModel(
                            name,
                            string.Join(", ", metadata.SupportedModels),
                            (m_options.DisabledPlugins != null) ? (!m_options.DisabledPlugins.Contains(name)) : true,
                            name == DIAG_PLUGIN_NAME
                            );
                    }
                }
                frmOptions.IsSimulation = m_options.EnableSimulation;
                frmOptions.NumInstruments = m_options.SimulatedInstruments;
                frmOptions.NumPulsers = m_options.NumPulsersPerSim;

                JSRDotNET_Logger.logstrSignificant(":Form:Options dialog shown");
                if (frmOptions.ShowDialog() == DialogResult.OK) {
                    // after options are changed in Form_ViewOptions we should
                    // update our local cached options.
                    List<string> newDisabledPlugins = new List<string>(frmOptions.DisabledPlugins);
                    // Both lists are sorted before comparing, so a change only in order does not
                    // trigger a reload. A null stored list, as above, disables no plugin.
                    List<string> existingDisabledPlugins = new List<string>(m_options.DisabledPlugins ?? new string[0]);
                    newDisabledPlugins.Sort();
                    existingDisabledPlugins.Sort();
                    if (existingDisabledPlugins.Count != newDisabledPlugins.Count ||
                        false == existingDisabledPlugins.SequenceEqual(newDisabledPlugins)) {
                        m_options.UpdateDisabledPlugins(newDisabledPlugins);
                        // m_bReloadPlugins stays set if the user declines the reload below. Only
                        // reloadPlugins clears it.
                        m_bReloadPlugins = true;
                    }
                    if (m_options.SimulatedInstruments != frmOptions.NumInstruments ||
                        m_options.NumPulsersPerSim != frmOptions.NumPulsers ||
                        m_options.EnableSimulation != frmOptions.IsSimulation) {
                        m_options.EnableSimulation = frmOptions.IsSimulation;
                        m_options.SimulatedInstruments = frmOptions.NumInstruments;
                        m_options.NumPulsersPerSim = frmOptions.NumPulsers;
                        // Simulator settings are applied immediately only when no reload is
                        // pending, because a reload applies them anyway.
                        if (!m_bReloadPlugins) {
                            // if it's going to be reloaded, no point doing this.
                            ConfigureSimulator();
                        }
                    }
                    // The changes are written to the stored defaults only when requested.
                    // Otherwise they last only for this session.
                    if (frmOptions.SetDefaults) {
                        m_options.StoreDisabledPlugins();
                        m_options.StoreSimulatorSettings();
                    }
                    if (m_bReloadPlugins && MessageBox.Show(this, "Enabled plugins have been changed.  Reload devices?", "Reload devices",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes) {
                        reloadPlugins();
                    }
                    JSRDotNET_Logger.logstrSignificant(":Form:Options dialog - new values saved");
                } else {
                    JSRDotNET_Logger.logstrSignificant(":Form:Options dialog - CANCEL was pressed");
                }
            }
        }

        #endregion Preferences

        #endregion Options

        #region Help

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e) {
            // The About form is built once. Plugin data reflects the plugins loaded at the time it
            // is first opened.
            if (m_formAbout == null) {
                var models = new List<string>();
                m_formAbout = new FormAbout();
                m_formAbout.m_parent = this;
                m_formAbout.PluginDataList = new List<IJSRDotNETLibMetadata>();
                m_formAbout.PluginLocationList = new List<string>();

                IJSRDotNETLibMetadata metadata;
                IJSRDotNET pluginInstance;
                foreach (string name in (m_jsrManager != null) ? m_jsrManager.GetPluginNames() : new string[0]) {
                    metadata = m_jsrManager.GetPluginLibraryMetadata(name);
                    if (metadata != null) {
                        m_formAbout.PluginDataList.Add(metadata);
                        models.AddRange(metadata.SupportedModels);
                    }
                    // The location is added for each plugin instance found, regardless of whether
                    // metadata was found. The two lists therefore need not line up item for item.
                    pluginInstance = m_jsrManager.GetPluginLibraryInstance(name);
                    if (pluginInstance != null) {
                        m_formAbout.PluginLocationList.Add(pluginInstance.GetType().Assembly.Location);
                    }
                }
                m_formAbout.SetModelsText(String.Join(",", models.ToArray()));
            }
            m_formAbout.ShowDialog();
        }

        #endregion Help

        #region Print

        private void CaptureScreen() {
            // The Bitmap takes its resolution from the form's graphics, and the size includes the
            // window border.
            Graphics myGraphics = this.CreateGraphics();
            Size s = this.Size;
            m_memoryImage = new Bitmap(s.Width, s.Height, myGraphics);
            Graphics memoryGraphics = Graphics.FromImage(m_memoryImage);
            // Copies the screen area under the form, so any window overlapping it is captured as
            // well.
            memoryGraphics.CopyFromScreen(this.Location.X, this.Location.Y, 0, 0, s);
        }

        private void printDoc1_PrintPage(System.Object sender, PrintPageEventArgs e) {
            // The image is drawn at the page origin without scaling, as a single page.
            e.Graphics.DrawImage(m_memoryImage, 0, 0);
            e.HasMorePages = false;
        }

        private void printToolStripMenuItem_Click(object sender, EventArgs e) {
            // The capture happens before the print dialog opens, so the dialog itself does not
            // appear in the image.
            CaptureScreen();

            if (null != m_printDoc) {
                m_printDialog = new PrintDialog();
                m_printDialog.Document = m_printDoc;

                DialogResult result = m_printDialog.ShowDialog();
                if (result == DialogResult.OK) {
                    m_printDoc.Print();
                }
            }
        }

        private void refreshToolStripMenuItem_Click(object sender, EventArgs e) {
            reloadPlugins();
        }

        // called to reload plugins
        private void reloadPlugins() {
            // Cleared first, so a pending reload from Preferences is treated as done.
            m_bReloadPlugins = false;
            ShutdownSimulator();
            DisableControls();
            // 2015-12-10 : added to clear toasts before the busy wait for shutdown() in the timer...
            m_myToaster.Flush();

            if (null != m_jsrManager) {
                JSRDotNET_Logger.logstrSignificant(":Form:Reloading devices... - cur state: {0}", m_jsrManager.ManagerState);
                // The shutdown is left to the timer tick: SHUTTING_DOWN makes the tick switch
                // devices or shut down and restart. In any other state, the desired state is left
                // unchanged.
                if (m_jsrManager.ManagerState == ZALRAVEXDotNETManager.MANAGER_STATE.RUNNING) {
                    // prevent new devices from being created
                    m_jsrManager.SetDiscoveryEnable(false);
                    // change our desired state...
                    m_desiredManagerState = ZALRAVEXDotNETManager.MANAGER_STATE.SHUTTING_DOWN;
                }
                // The timer is enabled even if it was stopped, so the shutdown and restart can
                // proceed.
                timer1.Enabled = true;
                m_myToaster.MakeToast("Refreshing devices...");
            }
        }

        #endregion Print

        #endregion MenuStrip EventHandlers

        private void exitToolStripMenuItem_Click(object sender, EventArgs e) {
            this.Close();
        }

        private void fillComboBoxInstSettings() {
            string model = getCurrentModelName();
            IEnumerable<string> files = new List<string>();
            // An empty model name lists no files, but the "<new>" entry is still added when a
            // valid pulser is selected.
            if (0 < model.Length) {
                string dir = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "Example Instruments",
                    Application.ProductName,
                    model
                    );
                if (System.IO.Directory.Exists(dir)) {
                    files = System.IO.Directory.EnumerateFiles(dir, "*.json", SearchOption.TopDirectoryOnly);
                }
            }

            // clear 'old' files
            this.comboBoxInstSettings.Items.Clear();

            if (IsValidPulserSelected) {
                // allow user to save/delete config settings.
                this.butSettingsSave.Enabled = true;
                this.butSettingsDelete.Enabled = true;
                this.comboBoxInstSettings.Enabled = true;
                // always fill in the 'new' file entry.
                this.comboBoxInstSettings.Items.Add(new ComboBoxColoredItems.ComboBoxItem("<new>", new object()));
                this.comboBoxInstSettings.SelectedIndex = 0;
                foreach (string file in files) {
                    string filepath = Path.GetFileNameWithoutExtension(file);
                    this.comboBoxInstSettings.Items.Add(new ComboBoxColoredItems.ComboBoxItem(filepath, file));
                }
            } else {
                this.butSettingsSave.Enabled = false;
                this.butSettingsDelete.Enabled = false;
                this.comboBoxInstSettings.Enabled = false;
            }
        }// end fillComboBoxInstSettings

        private void butSettingsSave_Click(object sender, EventArgs e) {
            ComboBoxColoredItems.ComboBoxItem item = comboBoxInstSettings.SelectedItem as ComboBoxColoredItems.ComboBoxItem;
            try {
                writeSettingsFile(new DeviceConfig(m_jsrManager), (item == null || !(item.Value is string)) ? null : (string)item.Value);
            } catch (Exception ex) {
                HandleExceptionInControlHandler("Settings Save Fail", ex, false);
            }
            fillComboBoxInstSettings();
        }

        private void butSettingsDelete_Click(object sender, EventArgs e) {
            ComboBoxColoredItems.ComboBoxItem item = comboBoxInstSettings.SelectedItem as ComboBoxColoredItems.ComboBoxItem;
            if (item != null && item.Value is string) {
                File.Delete((string)item.Value);
                fillComboBoxInstSettings();
            }
        }

        private void comboBoxInstSettings_SelectionChangeCommitted(object sender, EventArgs e) {
            ComboBoxColoredItems.ComboBoxItem item = comboBoxInstSettings.SelectedItem as ComboBoxColoredItems.ComboBoxItem;
            if (m_bIgnoreSelChanges || item == null || !(item.Value is string)) {
                return;
            }
            try {
                string strError;
                DeviceConfig config;
                using (StreamReader reader = new StreamReader((string)item.Value)) {
                    config = LoadValuesFromJson(reader);
                }
                if (!config.ConfigurePulserReceiver(m_jsrManager, out strError)) {
                    m_myToaster.MakeToastWarning("{0}: {1}", item.Text, strError);
                }
                SetControlsFromCurrentPR(false);
            } catch (Exception ex) {
                HandleExceptionInControlHandler("Settings Load Fail: " + item.Text, ex, false);
            }
        }

        private string writeSettingsFile(DeviceConfig devConfig, string path) {
            // A null or empty path means the settings are new, and the dialog opens in the model
            // folder under ApplicationData.
            bool bNew = null == path;
            if (!bNew) {
                bNew = path.Length == 0;
            }
            string sReturn = string.Empty;
            string tempstr = string.Empty;
            string tempTitle = string.Empty;
            DialogResult result = DialogResult.OK;
            string newPath = path;
            if (bNew) {
                // directories...
                newPath = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "Example Instruments"
                    );
                // A failure to create a folder is shown as a warning only, and processing
                // continues with the next level of the path.
                if (!System.IO.Directory.Exists(newPath)) {
                    try {
                        System.IO.Directory.CreateDirectory(newPath);
                    } catch (Exception ee) {
                        tempTitle = ee.GetType().ToString() + " while creating settings folder.";
                        tempstr = ee.Message;
                        if (null == tempstr) {
                            tempstr = "(no message)";
                        }
                        MessageBox.Show(
                            tempstr,
                            tempTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning
                            );
                    }// end catch
                }
                // now append the application base name.
                newPath = Path.Combine(newPath, Application.ProductName);
                if (false == System.IO.Directory.Exists(newPath)) {
                    try {
                        System.IO.Directory.CreateDirectory(newPath);
                    } catch (Exception ee) {
                        tempTitle = ee.GetType().ToString() + " while creating app settings folder.";
                        tempstr = ee.Message;
                        if (null == tempstr) {
                            tempstr = "(no message)";
                        }
                        MessageBox.Show(
                            tempstr,
                            tempTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning
                            );
                    }// end catch
                }
                // finally add the device name... model... product name... etc.
                newPath = Path.Combine(newPath, getCurrentModelName());
                if (false == System.IO.Directory.Exists(newPath)) {
                    try {
                        System.IO.Directory.CreateDirectory(newPath);
                    } catch (Exception ee) {
                        tempTitle = ee.GetType().ToString() + " while creating model settings folder.  Path: " + newPath;
                        tempstr = ee.Message;
                        if (null == tempstr) {
                            tempstr = "(no message)";
                        }
                        MessageBox.Show(
                            tempstr,
                            tempTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning
                            );
                    }// end catch
                }
            }

            // create a save file dialog...
            SaveFileDialog saveFileDialog;


            bool bRetryDlg = false;
            string sFileDialogInitialDir;
            if (bNew) {
                sFileDialogInitialDir = newPath;
            } else {
                sFileDialogInitialDir = System.IO.Path.GetDirectoryName(newPath);
            }
            do {
                bRetryDlg = false;
                saveFileDialog = new SaveFileDialog();
                saveFileDialog.Title = "Save Settings - change the filename if desired.";
                saveFileDialog.Filter = "Settings Files (*.json)|*.json";
                saveFileDialog.InitialDirectory = sFileDialogInitialDir;
                saveFileDialog.FileName = (bNew) ? getCurrentModelName() : System.IO.Path.GetFileName(newPath);
                result = saveFileDialog.ShowDialog();
                if (result == DialogResult.OK) {
                    // make sure the path is the same...
                    string sNewDir = System.IO.Path.GetDirectoryName(saveFileDialog.FileName).ToLowerInvariant();
                    // The folder is compared case-insensitively. Saving is allowed only into the
                    // folder the dialog started in, and Cancel on the retry prompt ends without
                    // saving.
                    bRetryDlg = sFileDialogInitialDir.ToLowerInvariant() != sNewDir;
                    if (bRetryDlg) {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("Cannot save settings to any folder except the");
                        sb.AppendLine("correct one for this model of instrument.");
                        sb.AppendLine("Select the correct directory for this model.");
                        bRetryDlg = DialogResult.Retry == MessageBox.Show(sb.ToString(), "Settings File Not Saved",
                            MessageBoxButtons.RetryCancel,
                            MessageBoxIcon.Error);
                    } else {
                        // On cancel, an empty string is returned, and callers can use that to tell
                        // that nothing was saved.
                        newPath = saveFileDialog.FileName;
                        // finally, write out the file to disk as a JSON doc.
                        SaveValuesToJson(devConfig, newPath);
                        sReturn = newPath;
                    }
                }
            } while (bRetryDlg);

            return sReturn;
        }// end writeSettingsFile

        internal void SaveValuesToJson(DeviceConfig devconfig, string strJsonPath) {
            JsonSerializer serializer = new JsonSerializer();
            JsonSerializerSettings settings = new JsonSerializerSettings();
            serializer.Formatting = Newtonsoft.Json.Formatting.Indented;
            // 2017-06-04 changed 'using' pattern
            using (StreamWriter pwriter = new StreamWriter(strJsonPath, false))
            using (JsonWriter writer = new JsonTextWriter(pwriter)) {
                // create a line with the file date
                DateTime now = DateTime.Now.ToLocalTime();
                // The comment line is written straight to the stream before any JSON. Json.NET's
                // reader accepts comments, so LoadValuesFromJson can still read the file.
                pwriter.WriteLine("/* File Created: {0} {1} */", now.ToShortDateString(), now.ToShortTimeString());
                serializer.Serialize(writer, devconfig, typeof(DeviceConfig));
            }
        }// end saveValuesToJson

        internal DeviceConfig LoadValuesFromJson(TextReader reader) {
            JsonSerializer serializer = new JsonSerializer();
            DeviceConfig pDevConfig = null;
            // 2017-06-04 changed 'using' pattern
            using (JsonReader jsonReader = new JsonTextReader(reader)) {
                // Empty input deserializes to null, and null is returned without running
                // validation.
                object obj = serializer.Deserialize(jsonReader, typeof(DeviceConfig));
                pDevConfig = obj as DeviceConfig;
            }
            // if there was a problem validating, throw an exception with the errors.
            if (null != pDevConfig && false == pDevConfig.Validate()) {
                // A configuration that fails Validate is thrown as an exception rather than
                // returned, so callers never receive an invalid DeviceConfig.
                throw new ExceptionZALRAVEXDotNET(
                    ERROR_CODE.JSONConfigurationError,
                    "JSON Configuration validation failed: " + pDevConfig.ToString()
                    );
            }
            return pDevConfig;
        }// end loadValuesFromJson
    }// end Form1
}// end namespace GalleLio

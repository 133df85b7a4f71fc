/*
 * Event handlers that turn user edits on the form's pulser/receiver controls into property writes
 * on m_jsrManager, plus helpers for the status LEDs, the pulser label and the HV range label.
 * Pulse repetition frequency (PRF) is kept as a real value that is snapped to m_prfNumerator
 * divided by an integer raw divisor. Every PRF input path ends in updatePRFValue, which clamps and
 * stores m_prfCurrVal under m_prfMutex and starts prfTimer. Each timer tick runs doPRFValueUpdate,
 * which writes the latest value to the device and stops the timer once the device matches. The
 * other combo-box and check-box handlers skip work while m_bIgnoreSelChanges is set, write either
 * an index or a value depending on what the device supports, and pass failures to
 * HandleExceptionInControlHandler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValroLio;
using System.Media;

namespace GalleLio
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Stores the mode that the PRF handlers below check, then shows and enables the text box
        /// and track bar only in scroll-bar mode and the drop-down only in drop-box mode, so
        /// exactly one input style is live.
        /// </summary>
        private void initPrfControls(PRFMode newMode)
        {
            m_prfMode = newMode;
            tbTrackPRF.Enabled = (m_prfMode == PRFMode.PRF_SCROLLBAR);
            tbTrackPRF.Visible = (m_prfMode == PRFMode.PRF_SCROLLBAR);
            trackBarPRF.Enabled = (m_prfMode == PRFMode.PRF_SCROLLBAR);
            trackBarPRF.Visible = (m_prfMode == PRFMode.PRF_SCROLLBAR);

            cbBoxPRF.Enabled = (m_prfMode == PRFMode.PRF_DROPBOX);
            cbBoxPRF.Visible = (m_prfMode == PRFMode.PRF_DROPBOX);
        }

        /// <summary>
        /// Converts a frequency to the integer divisor that produces it, rounding to nearest with
        /// Math.Round's default midpoint-to-even rule. For example, with a numerator of 100000 and
        /// 3000 as input, 33.33 rounds to 33. A zero input makes the quotient infinite, and
        /// Convert.ToInt32 then throws OverflowException.
        /// </summary>
        private int getPRFRawValue(double prfValue)
        {
            return Convert.ToInt32(Math.Round(m_prfNumerator / prfValue));
        }

        /// <summary>
        /// Returns the achievable PRF closest to the request. Values outside [m_prfValueMin,
        /// m_prfValueMax] come back as the bound itself, without snapping. In-range values are
        /// rounded to a divisor and converted back. With a numerator of 100000, 3000 becomes raw 33
        /// and then 3030.30. When the numerator is not positive, the value is returned unchanged.
        /// </summary>
        private double findNearestPRFValue(double prfValue)
        {
            if (prfValue > m_prfValueMax)
            {
                prfValue = m_prfValueMax;
            }
            else if (prfValue < m_prfValueMin)
            {
                prfValue = m_prfValueMin;
            }
            else
            {
                if (m_prfNumerator > 0)
                {
                    // This converts it to an integer and back again to a flooat to find nearest value
                    int rawValue = getPRFRawValue(prfValue);
                    // Both operands are cast to double so that the result is a real frequency and
                    // not an integer quotient.
                    prfValue = (double)m_prfNumerator/(double)rawValue;
                }
            }
            return prfValue;
        }

        /// <summary>
        /// Turns a raw divisor back into a frequency. A larger divisor gives a lower PRF, so
        /// callers subtract 1 to go up. A raw value of 0 divides to positive infinity, which
        /// updatePRFValue clamps to the maximum.
        /// </summary>
        private bool updateRawPRFValue(int rawValue)
        {
            return updatePRFValue((double)m_prfNumerator/(double)rawValue);
        }

        /// <summary>
        /// Clamps the value, records it as the pending m_prfCurrVal, and starts prfTimer when it
        /// differs from the last committed m_prfLastVal. It then mirrors the value into the track
        /// bar and the text box. The device is not written here; that happens on the next timer
        /// tick. Whenever the method returns normally, it returns true.
        /// </summary>
        private bool updatePRFValue(double prfValue)
        {
            Boolean bHandled = false;

            JSRDotNET_Logger.logstrDefault(String.Format(":FORM1:updatePRFValue PrfTimer En[{0}], prfValue: {1}, m_prfLastVal: {2}", prfTimer.Enabled, prfValue, m_prfLastVal));
            // The mutex guards m_prfCurrVal and m_prfLastVal, which doPRFValueUpdate also reads
            // and changes.
            m_prfMutex.WaitOne();
            if(prfValue > m_prfValueMax)
            {
                prfValue = m_prfValueMax;
            }
            if(prfValue < m_prfValueMin)
            {
                prfValue = m_prfValueMin;
            }

            m_prfCurrVal = prfValue;
            bHandled = true;
            // When the value already matches the committed one, the timer is left as it is, so no
            // device write is scheduled.
            if (m_prfCurrVal != m_prfLastVal)
            {
                signalPRFValueUpdate();
            }
			else
			{
                JSRDotNET_Logger.logstrDefault(String.Format(":FORM1:updatePRFValue not calling signalPRFValueUpdate, prfValue: {0}, m_prfLastVal: {1}", prfValue, m_prfLastVal));
            }
            // The mutex is released before the controls are touched, so it is not held during the
            // control updates.
            m_prfMutex.ReleaseMutex();


            if (bHandled)
            {
                // The track bar holds only integers, so the value is rounded for it, while the
                // text box shows one decimal place.
                trackBarPRF.Value = Convert.ToInt32(prfValue);
                tbTrackPRF.Text = prfValue.ToString("F1");
                JSRDotNET_Logger.logstrDefault(":Form:updatePRFValue: {0} ({1})", prfValue.ToString("F1"), getPRFRawValue(prfValue));
            }

            return bHandled;
        }

        /// <summary>
        /// Only arms the timer. Several changes made before the next tick produce a single device
        /// write, with whatever m_prfCurrVal holds at that time.
        /// </summary>
        protected void signalPRFValueUpdate()
        {
            if (!prfTimer.Enabled)
            {
                prfTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Commits the pending PRF to the device. It snapshots m_prfCurrVal under the mutex and
        /// writes outside it, then locks again to decide whether the timer should keep running. The
        /// timer stays on only when the write succeeded or was not needed and m_prfCurrVal changed
        /// during the write. In that case the next tick commits the newer value. With no valid
        /// pulser selected, or after an exception, bHandled stays false and the timer stops.
        /// </summary>
        protected void doPRFValueUpdate(object param)
        {
            Boolean bHandled = false;

            m_prfMutex.WaitOne();
            // This snapshot lets updatePRFValue keep changing m_prfCurrVal while the slower device
            // write is in progress.
            double latestPRFVal = m_prfCurrVal;
            m_prfMutex.ReleaseMutex();
            try
            {
                if(IsValidPulserSelected && m_jsrManager.IsPulserReceiverSelected)
                {
                    // The device write is skipped when the snapshot equals the committed value,
                    // but the call still counts as handled.
                    if (m_prfLastVal != latestPRFVal)
                    {
                        JSRDotNET_Logger.logstrDefault(":Form:signalCommitPRFValue: {0} ({1})", latestPRFVal.ToString("F1"), getPRFRawValue(latestPRFVal));
                        // m_prfLastVal advances only after the setter returns. If the setter
                        // throws, the old committed value is kept.
                        m_jsrManager.PulseRepetitionFrequency = latestPRFVal;
                        m_prfLastVal = latestPRFVal;
                        bHandled = true;
                    }
                    else
                    {
                        bHandled = true;
                    }
                }
            }
            catch(Exception ex)
            {
                HandleExceptionInControlHandler(":Form:PRF Set Failed (keypress): " + ex.Message, ex);
            }

            m_prfMutex.WaitOne();
            if (!bHandled)
            {
                JSRDotNET_Logger.logstrDefault(":Form1:Stopping PRFTimer because !bHandled");
                prfTimer.Enabled = false;
            }
            else if (m_prfLastVal == m_prfCurrVal)
            {
                JSRDotNET_Logger.logstrDefault(String.Format(":Form1:Stopping PRFTimer because m_prfLastVal[{0}] == m_prfCurrVal[{1}]", m_prfLastVal, m_prfCurrVal));
            }

            // The timer stops on failure or once the committed value has caught up with the
            // current one.
            if (!bHandled || m_prfLastVal == m_prfCurrVal)
            {
                prfTimer.Enabled = false;
            }
            m_prfMutex.ReleaseMutex();
        }

        /// <summary>
        /// Each tick makes one commit attempt; the state parameter is not used, so null is passed.
        /// </summary>
        private void prfTimer_Tick(object sender, EventArgs e)
        {
            doPRFValueUpdate(null);
        }

        /// <summary>
        /// Handles a drop-down PRF pick. The chosen item is written by index when the device
        /// supports PRF indexes, and by value otherwise. Failures in the write go to the shared
        /// handler. Exceptions from outside that inner block are dropped without any report.
        /// </summary>
        private void cbBoxPRF_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_bIgnoreSelChanges)
            {
                return;
            }

            try
            {
                DoubleCBItem item = cbBoxPRF.SelectedItem as DoubleCBItem;
                if (item != null)
                {
                    try
                    {
                        // The item is marked selected before the write is attempted, so the mark
                        // is set even if the write fails.
                        setSelectedFlagInItem(cbBoxPRF, item);
                        if (m_jsrManager.PulseRepetitionFrequencyIndexSupported)
                        {
                            m_jsrManager.PulseRepetitionFrequencyIndex = item.Index;
                        }
                        else
                        {
                            m_jsrManager.PulseRepetitionFrequency = item.Value;
                        }
                    }
                    catch (Exception e2)
                    {
                        HandleExceptionInControlHandler("PRF Index Set Fail", e2);
                    }
                }
                else
                {
                    // When the selection is not a DoubleCBItem, every selected mark in the list is
                    // cleared and nothing is sent.
                    clearSelectedFlagsInItems(cbBoxPRF);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Index support is read first. The shared cbBox_KeyDown then decides whether the key chose
        /// an item, and the device is written only when it reports the key as handled and returns
        /// an item.
        /// </summary>
        private void cbBoxPRF_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                DoubleCBItem item = null;
                Boolean bUseIndex = m_jsrManager.PulseRepetitionFrequencyIndexSupported;

                Boolean bHandled = cbBox_KeyDown(cbBoxPRF, "PRF", e, out item);
                if (bHandled && item != null)
                {
                    if(bUseIndex)
                    {
                        m_jsrManager.PulseRepetitionFrequencyIndex = item.Index;
                    }
                    else
                    {
                        m_jsrManager.PulseRepetitionFrequency = item.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                HandleExceptionInControlHandler("PRF Set Fail (keypress): " + ex.Message, ex);
            }
        }

        private void cbBoxPRF_Leave(object sender, EventArgs e)
        {
            cbBox_Leave(cbBoxPRF);
        }

        /// <summary>
        /// Re-applying the current value rewrites the text box with m_prfCurrVal, so any text left
        /// there without pressing Enter is replaced.
        /// </summary>
        private void tbTrackPRF_Leave(object sender, EventArgs e)
        {
            if (m_prfMode == PRFMode.PRF_SCROLLBAR)
            {
                updatePRFValue(m_prfCurrVal);
            }
        }

        /// <summary>
        /// Text-box PRF entry, active only in scroll-bar mode while the box is enabled and visible.
        /// On Enter, a parsed number below the minimum or above the maximum is replaced by that
        /// bound and a warning toast is shown. A number inside the range is snapped to the nearest
        /// achievable value. Text that does not parse turns red and raises a toast, but the key is
        /// not consumed and no update is made.
        /// </summary>
        private void tbTrackPRF_KeyDown(object sender, KeyEventArgs e)
        {
            if (m_prfMode == PRFMode.PRF_SCROLLBAR)
            {
                Boolean bWasKeyHandled = false;
                Double newVal = 0.0;
                String toastMsg = String.Empty;
                if (this.tbTrackPRF.Enabled && this.tbTrackPRF.Visible)
                {
                    if (e.KeyData == Keys.Escape ||
                         (e.KeyData == Keys.Return && this.tbTrackPRF.Text.Length == 0))
                    {
                        updatePRFValue(m_prfCurrVal);
                        bWasKeyHandled = true;
                    }
                    else if (e.KeyData == Keys.Return)
                    {
                        String strVal = this.tbTrackPRF.Text;
                        // Double.TryParse uses the current culture, so the decimal separator
                        // follows the user's locale.
                        if (Double.TryParse(strVal, out newVal))
                        {
                            if (newVal < m_prfValueMin)
                            {
                                toastMsg = String.Format("PRF value '{0}' is less than minimum value of '{1}'.", newVal, m_prfValueMin);
                                // Out-of-range input takes the bound directly, which is already a
                                // permitted value. For example, with a maximum of 5000, an entry
                                // of 6000 becomes 5000.
                                newVal = m_prfValueMin;
                                bWasKeyHandled = true;
                            }
                            else if (newVal > m_prfValueMax)
                            {
                                toastMsg = String.Format("PRF value '{0}' is greater than maximum value of '{1}'.", newVal, m_prfValueMax);
                                newVal = m_prfValueMax;
                                bWasKeyHandled = true;
                            }
                            else
                            {
                                newVal = findNearestPRFValue(newVal);
                                bWasKeyHandled = true;
                            }
                        }
                        else
                        {
                            toastMsg = String.Format("PRF Value '{0}' is invalid.", strVal);
                            // bWasKeyHandled stays false on this path, so the red colour remains
                            // until a later key is handled and resets it to black.
                            tbTrackPRF.ForeColor = System.Drawing.Color.Red;
                        }
                    }
                    if (bWasKeyHandled)
                    {
                        tbTrackPRF.ForeColor = System.Drawing.Color.Black;
                        // The flag is set for the duration of the update, so handlers that check
                        // m_bIgnoreSelChanges ignore events raised by it.
                        m_bIgnoreSelChanges = true;
                        updatePRFValue(newVal);
                        m_bIgnoreSelChanges = false;
                        // Marking the key handled and suppressing it keeps Enter or Escape from
                        // being processed further by the text box.
                        e.Handled = true;
                        e.SuppressKeyPress = true;
                        this.tbTrackPRF.SelectAll();
                    }

                    // The toast and the significant-level log run whether or not the value was
                    // applied, which covers both the clamped case and the invalid-text case.
                    if (!String.IsNullOrWhiteSpace(toastMsg))
                    {
                        m_myToaster.MakeToastWarning(toastMsg);
                        JSRDotNET_Logger.logstrSignificant(":Form:{0}", toastMsg);
                    }
                }
            }
        }

        /// <summary>
        /// The drag flag lets the Scroll handler act only on mouse drags, and lets the mouse-wheel
        /// handler act only when no drag is in progress.
        /// </summary>
        private void trackBarPRF_MouseDown(object sender, MouseEventArgs e)
        {
            if (m_prfMode == PRFMode.PRF_SCROLLBAR)
            {
                m_trackbarDragging = true;
            }
        }

        /// <summary>
        /// The active flag is set on focus and cleared on Leave. The scroll, wheel and key handlers
        /// all require it.
        /// </summary>
        private void trackBarPRF_Enter(object sender, EventArgs e)
        {
            if (m_prfMode == PRFMode.PRF_SCROLLBAR)
            {
                m_trackbarActive = true;
            }
        }

        /// <summary>
        /// During a drag, the track bar's integer position is snapped to an achievable PRF. With a
        /// numerator of 100000, position 3000 becomes 3030.30, and updatePRFValue then moves the
        /// bar to 3030.
        /// </summary>
        private void trackBarPRF_Scroll(object sender, EventArgs e)
        {
            if (m_prfMode == PRFMode.PRF_SCROLLBAR &&
                m_trackbarDragging && m_trackbarActive)
            {
                updatePRFValue(findNearestPRFValue(trackBarPRF.Value));
            }
        }

        /// <summary>
        /// Each wheel notch moves the raw divisor by one. A positive delta lowers the divisor and
        /// so raises the PRF. With a numerator of 100000 and a current value of 3030.30 (raw 33),
        /// wheeling up gives raw 32, which is 3125. A delta of zero changes nothing.
        /// </summary>
        private void trackBarPRF_MouseWheel(object sender, MouseEventArgs e)
        {
            if (m_prfMode == PRFMode.PRF_SCROLLBAR && 
                    !m_trackbarDragging && m_trackbarActive )
            {
                Boolean bHandled = true;
                Int32 rawValue = getPRFRawValue(m_prfCurrVal);
                if (e.Delta > 0)
                {
                    bHandled = updateRawPRFValue(rawValue - 1);
                }
                else if (e.Delta < 0)
                {
                    bHandled = updateRawPRFValue(rawValue + 1);
                }

                if (!bHandled)
                {
                    SystemSounds.Beep.Play();
                }
            }
        }

        /// <summary>
        /// Keyboard control of the track bar. Arrow keys step the raw divisor by one: Left and Down
        /// lower the PRF, Right and Up raise it. Home and End jump to the bounds. Page Up and Page
        /// Down move to the neighbouring multiple of tickInterval and then snap. Home, End and the
        /// page keys beep when the value is already at the bound in that direction. Keys not listed
        /// here are passed on.
        /// </summary>
        private void trackBarPRF_KeyDown(object sender, KeyEventArgs e)
        {
            Boolean bHandled = true;
            Boolean bConsumeEvent = true;
            Double tickInterval = 1000.0;
            Int32 rawValue = getPRFRawValue(m_prfCurrVal);

            // Outside scroll-bar mode, or without focus, the method returns before the event is
            // marked consumed, so the TrackBar's default key handling still runs.
            if (m_prfMode != PRFMode.PRF_SCROLLBAR ||
                    !m_trackbarActive ) 
            {
                return;
            }

            if (e.KeyData == Keys.Left || e.KeyData == Keys.Down)
            {
                bHandled = updateRawPRFValue(rawValue + 1);
            }
            else if (e.KeyData == Keys.Right || e.KeyData == Keys.Up)
            {
                bHandled = updateRawPRFValue(rawValue-1);
            }
            else if (e.KeyData == Keys.Home)
            {
                if (m_prfCurrVal == m_prfValueMin)
                {
                    bHandled = false;
                }
                else
                {
                    updatePRFValue(m_prfValueMin);
                }

            }
            else if (e.KeyData == Keys.End)
            {
                if (m_prfCurrVal == m_prfValueMax)
                {
                    bHandled = false;
                }
                else
                {
                    updatePRFValue(m_prfValueMax);
                }
            }
            else if (e.KeyData == Keys.PageUp)
            {
                if (m_prfCurrVal == m_prfValueMax)
                {
                    bHandled = false;
                }
                else
                {
                    // The value is rounded to the nearest thousand, moved one step up, and
                    // snapped. With a numerator of 100000, 3030.30 rounds to 3, becomes 4000, and
                    // snaps to raw 25, which is 4000.
                    double tempVal = findNearestPRFValue((Math.Round(m_prfCurrVal / tickInterval) + 1.0) * tickInterval);
                    bHandled = updatePRFValue(tempVal);
                }
            }
            else if (e.KeyData == Keys.PageDown)
            {
                if (m_prfCurrVal == m_prfValueMin)
                {
                    bHandled = false;
                }
                else
                {
                    // Same as Page Up but one step down: 3030.30 gives 3, then 2, then 2000, which
                    // is raw 50 and snaps to 2000.
                    double tempVal = findNearestPRFValue((Math.Round(m_prfCurrVal / tickInterval) - 1.0) * tickInterval);
                    bHandled = updatePRFValue(tempVal);
                }
            }
            else
            {
                // Keys not listed above are left unconsumed so the control or form can still
                // process them.
                bConsumeEvent = false;
            }
            e.Handled = (bConsumeEvent);
            e.SuppressKeyPress = (bConsumeEvent);
            if (!bHandled)
            {
                SystemSounds.Beep.Play();
            }
        }

        private void trackBarPRF_Leave(object sender, EventArgs e)
        {
            m_trackbarActive = false;
        }

        private void trackBarPRF_MouseUp(object sender, MouseEventArgs e)
        {
            m_trackbarDragging = false;
        }

        /// <summary>
        /// Builds gain labels as one-decimal strings. In index mode, the device's GainValues are
        /// listed in reverse array order. In step mode, the list counts down from GainMax by
        /// GainStepSize. The test runs before each value is computed, so the last entry is the
        /// first value at or below GainMin. For example, max 10, min 0 and step 2.5 give 10.0, 7.5,
        /// 5.0, 2.5 and 0.0. When neither mode is supported, the list is empty.
        /// </summary>
        public List<Object> FillGainList()
        {
            List<Object> gainDoubleList = new List<Object>();
            if (m_jsrManager.GainIndexSupported)
            {
                double[] gainArr = m_jsrManager.GainValues;
                for (int i = gainArr.Length - 1; i >= 0; i--)
                {
                    gainDoubleList.Add(gainArr[i].ToString("F1"));
                }
            }
            else if (m_jsrManager.GainStepSizeSupported)
            {
                double gainMax = m_jsrManager.GainMax;
                double gainMin = m_jsrManager.GainMin;
                double gainStep = m_jsrManager.GainStepSize;

                double tempGain = gainMax;
                // GainStepSize must be positive for tempGain to reach GainMin; with zero the loop
                // does not end.
                for (int i = 0; tempGain > gainMin; i++)
                {
                    tempGain = gainMax - (gainStep * i);
                    gainDoubleList.Add(tempGain.ToString("F1"));
                }
            }
            return gainDoubleList;
        }

        /// <summary>
        /// Gain pick handler. It writes the index when supported and the value otherwise. timer1 is
        /// re-enabled on each exit path, including when changes are being ignored and when there is
        /// no valid item.
        /// </summary>
        private void cbBoxGain_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_bIgnoreSelChanges)
            {
                timer1.Enabled = true;
                return;
            }

            DoubleCBItem item = cbBoxGain.SelectedItem as DoubleCBItem;
            if (item == null)
            {
                clearSelectedFlagsInItems(cbBoxGain);
                timer1.Enabled = true;
                return;
            }

            try
            {
                setSelectedFlagInItem(cbBoxGain, item);
                if (m_jsrManager.GainIndexSupported)
                {
                    m_jsrManager.GainIndex = item.Index;
                }
                else
                {
                    m_jsrManager.Gain = item.Value;
                }
            }
            catch (Exception e2)
            {
                HandleExceptionInControlHandler("Gain Index Set Fail", e2);
            }
            timer1.Enabled = true;
        }

        /// <summary>
        /// Same key pattern as the PRF drop-down: index support is read before the shared key
        /// handler, and the device is written only for a handled key that yields an item.
        /// </summary>
        private void cbBoxGain_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                DoubleCBItem item = null;
                Boolean bUseIndex = m_jsrManager.GainIndexSupported;

                Boolean bHandled = cbBox_KeyDown(cbBoxGain, "Gain", e, out item);
                if (bHandled && item != null)
                {
                    if(bUseIndex)
                    {
                        m_jsrManager.GainIndex = item.Index;
                    }
                    else
                    {
                        m_jsrManager.Gain = item.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                HandleExceptionInControlHandler("Gain Set Fail (keypress): " + ex.Message, ex);
            }
        }

        private void cbBoxGain_Leave(object sender, EventArgs e)
        {
            cbBox_Leave(cbBoxGain);
        }

        /// <summary>
        /// An empty selection clears the selected marks. Otherwise the item is written by index, or
        /// by value when only direct HV values are supported. When neither is supported, nothing is
        /// sent.
        /// </summary>
        private void cbBoxHVSupply_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_bIgnoreSelChanges)
            {
                return;
            }

            if (this.cbBoxHVSupply.SelectedIndex < 0)
            {
                clearSelectedFlagsInItems(cbBoxHVSupply);
                return;
            }

            try
            {
                // A direct cast is used here, so a selected object that is not a DoubleCBItem
                // throws InvalidCastException, which is caught below.
                DoubleCBItem item = (DoubleCBItem)cbBoxHVSupply.SelectedItem;
                setSelectedFlagInItem(cbBoxHVSupply, item);
                if (m_jsrManager.HVSupplyIndexSupported)
                {
                    m_jsrManager.HVSupplyIndex = item.Index;
                }
                else if (m_jsrManager.HVSupplySupported)
                {
                    m_jsrManager.HVSupply = item.Value;
                }

            }
            catch (Exception e2)
            {
                HandleExceptionInControlHandler("HV Supply Index Set Fail", e2);
            }
        }

        /// <summary>
        /// When indexes are not supported, the chosen item's value is written directly, without the
        /// HVSupplySupported check that the commit handler makes.
        /// </summary>
        private void cbBoxHVSupply_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                DoubleCBItem item = null;
                Boolean bUseIndex = m_jsrManager.HVSupplyIndexSupported;

                Boolean bHandled = cbBox_KeyDown(cbBoxHVSupply, "HV Supply", e, out item);
                if (bHandled && item != null)
                {
                    if (bUseIndex)
                    {
                        m_jsrManager.HVSupplyIndex = item.Index;
                    }
                    else
                    {
                        m_jsrManager.HVSupply = item.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                HandleExceptionInControlHandler("HVSupply Set Fail (keypress): " + ex.Message, ex);
            }
        }

        private void cbBoxHVSupply_Leave(object sender, EventArgs e)
        {
            cbBox_Leave(cbBoxHVSupply);
        }

        /// <summary>
        /// Sends the box's new checked state straight to the device unless the change came from
        /// code that set m_bIgnoreSelChanges.
        /// </summary>
        private void ckBoxHVEnable_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bIgnoreSelChanges)
            {
                return;
            }
            try
            {
                m_jsrManager.HVSupplyEnable = ckBoxHVEnable.Checked;
            }
            catch (Exception e2)
            {
                HandleExceptionInControlHandler("HV Enable set fail", e2);
            }
        }

        /// <summary>
        /// The list position is used directly as the device's LED blink mode index, so the list
        /// order must match the device's order.
        /// </summary>
        private void cbLEDBlink_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_bIgnoreSelChanges || cbLEDBlink.SelectedIndex < 0)
            {
                return;
            }

            try
            {
                m_jsrManager.LEDBlinkModeIndex = cbLEDBlink.SelectedIndex;
            }
            catch (Exception e2)
            {
                HandleExceptionInControlHandler("LEDBlink set fail", e2);
            }
        }

        /// <summary>
        /// The displayed text is translated into the enum value by EnumXlator, so the list entries
        /// must be strings that the translator recognises.
        /// </summary>
        private void cbBoxTriggerPolarity_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_bIgnoreSelChanges || cbBoxTriggerPolarity.SelectedItem == null)
            {
                return;
            }

            try
            {
                m_jsrManager.TriggerEdgePolarity = EnumXlator.GetTriggerPolarityVal(cbBoxTriggerPolarity.Text);
            }
            catch (Exception e2)
            {
                HandleExceptionInControlHandler("Trig Polarity Set Fail", e2);
            }
        }

        /// <summary>
        /// The index is read before the guard. A negative index means nothing is selected, and the
        /// device is not written.
        /// </summary>
        private void cbBoxDamping_SelectionChangeCommitted(object sender, EventArgs e)
        {
            int ndx = cbBoxDamping.SelectedIndex;
            if (m_bIgnoreSelChanges || ndx < 0)
            {
                return;
            }

            try
            {
                m_jsrManager.DampingIndex = ndx;
            }
            catch (Exception e2)
            {
                HandleExceptionInControlHandler("Damping Index Set Fail", e2);
            }
        }

        /// <summary>
        /// Nothing is sent when the device does not support trigger impedance, in addition to the
        /// usual ignore and empty-selection checks.
        /// </summary>
        private void cbBoxTrigZ_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_bIgnoreSelChanges || cbBoxTrigZ.SelectedIndex < 0 ||
                !m_jsrManager.TriggerImpedanceSupported ||
                cbBoxTrigZ.SelectedItem == null)
            {
                return;
            }

            try
            {
                m_jsrManager.TriggerImpedance = EnumXlator.GetTriggerImpedanceVal(cbBoxTrigZ.Text);
            }
            catch (Exception e2)
            {
                HandleExceptionInControlHandler("TrigZ Set Fail", e2);
            }
        }

        /// <summary>
        /// Unlike the trigger impedance handler, this one does not check the selection. Whatever
        /// text the box holds goes to EnumXlator.
        /// </summary>
        private void cbBoxPulserZ_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_bIgnoreSelChanges)
            {
                return;
            }

            try
            {
                m_jsrManager.PulserImpedance = EnumXlator.GetPulserImpedanceVal(cbBoxPulserZ.Text);
            }
            catch (Exception e2)
            {
                HandleExceptionInControlHandler("Pulser Z Set Fail", e2);
            }
        }

        private void cbBoxRcvrMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_bIgnoreSelChanges)
            {
                return;
            }

            try
            {
                m_jsrManager.ReceiverMode = EnumXlator.GetReceiverModeVal(cbBoxRcvrMode.Text);
            }
            catch (Exception e2)
            {
                HandleExceptionInControlHandler("Receiver Mode Set Fail", e2);
            }
        }

        /// <summary>
        /// Low-pass filters are always written by index; there is no fallback that writes a value.
        /// </summary>
        private void cbBoxLPFilter_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_bIgnoreSelChanges)
            {
                return;
            }

            DoubleCBItem item = cbBoxLPFilter.SelectedItem as DoubleCBItem;
            if (item == null)
            {
                clearSelectedFlagsInItems(cbBoxLPFilter);
                return;
            }

            try
            {
                setSelectedFlagInItem(cbBoxLPFilter, item);
                m_jsrManager.LowPassFilterIndex = item.Index;
            }
            catch (Exception e2)
            {
                HandleExceptionInControlHandler("LPFilter Index Set Fail", e2);
            }
        }

        private void cbBoxHPFilter_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_bIgnoreSelChanges)
            {
                return;
            }

            DoubleCBItem item = cbBoxHPFilter.SelectedItem as DoubleCBItem;
            if (item == null)
            {
                clearSelectedFlagsInItems(cbBoxHPFilter);
                return;
            }

            try
            {
                setSelectedFlagInItem(cbBoxHPFilter, item);
                m_jsrManager.HighPassFilterIndex = item.Index;
            }
            catch (Exception e2)
            {
                HandleExceptionInControlHandler("HPFilter Index Set Fail", e2);
            }
        }

        private void ckboxTrigEnable_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bIgnoreSelChanges)
            {
                return;
            }

            try
            {
                m_jsrManager.TriggerEnable = ckboxTrigEnable.Checked;
            }
            catch (Exception e2)
            {
                HandleExceptionInControlHandler("Trig Enable Set Fail", e2);
            }
        }

        /// <summary>
        /// On failure, the exception is reported with the extra false argument, then marked as
        /// already reported, and the controls are reloaded from the current device state.
        /// </summary>
        private void cbBoxTriggerSrc_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_bIgnoreSelChanges || this.cbBoxTriggerSrc.SelectedIndex < 0)
            {
                return;
            }

            try
            {
                m_jsrManager.PulserTriggerSourceIndex = cbBoxTriggerSrc.SelectedIndex;
            }
            catch (Exception e2)
            {
                HandleExceptionInControlHandler("Trig Source Set Fail", e2, false);
                m_bExceptionAlreadyReported = true;
                SetControlsFromCurrentPR(false);
            }
        }


        /// <summary>
        /// The list position is sent as the pulse energy index, so the list order must match the
        /// device's order.
        /// </summary>
        private void cbBoxEnergy_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_bIgnoreSelChanges || this.cbBoxEnergy.SelectedIndex < 0)
            {
                return;
            }

            try
            {
                m_jsrManager.PulseEnergyIndex = cbBoxEnergy.SelectedIndex;
            }
            catch (Exception e2)
            {
                HandleExceptionInControlHandler("Energy Select Set Fail", e2);
            }
        }

        /// <summary>
        /// Shows the pulsing state only for a selected item that has a pulser. INACTIVE is
        /// reported as UNKNOWN, so this path never shows the green light.
        /// </summary>
        private void updatePulsingLED()
        {
            IS_PULSING pulsing = IS_PULSING.UNKNOWN;
            if (m_jsrManager != null && m_jsrManager.Id!= null)
            {
                // The LED is updated only for an Id that appears in the pulser selection list and
                // has a pulser present. Otherwise it stays grey.
                PulserReceiverItem pulserItem = GetItemFromPulserSelectList(m_jsrManager.Id);
                if (pulserItem != null && !pulserItem.NoPulserPresent)
                {
                    pulsing = m_jsrManager.PulserIsPulsing;
                    if (pulsing == IS_PULSING.INACTIVE)
                    {
                        pulsing = IS_PULSING.UNKNOWN;
                    }
                }
            }
            setPulsingLED(pulsing);
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread, it re-invokes itself synchronously
        /// through Control.Invoke before changing the image. ACTIVE shows red and INACTIVE shows
        /// green. UNKNOWN, and any value not listed, shows grey.
        /// </summary>
        private void setPulsingLED(IS_PULSING isPulsing)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<IS_PULSING>(setPulsingLED), new object[] { isPulsing });
                return;
            }
            switch (isPulsing)
            {
                // The default label shares the UNKNOWN case, so any unexpected enum value shows
                // the grey LED.
                default:
                case IS_PULSING.UNKNOWN:
                    this.picBoxPulsing.BackgroundImage = lstLedImages.Images["GreyLed32T.png"];
                    break;
                case IS_PULSING.ACTIVE:
                    this.picBoxPulsing.BackgroundImage = lstLedImages.Images["RedLed32T.png"];
                    break;
                case IS_PULSING.INACTIVE:
                    this.picBoxPulsing.BackgroundImage = lstLedImages.Images["GreenLed32T.png"];
                    break;
            }
        }

        /// <summary>
        /// For a present pulser, an UNKNOWN status is shown as WITHIN_LIMIT (green). Grey is shown
        /// only when no pulser is selected or present.
        /// </summary>
        private void updatePowerLimitLED()
        {
            POWER_LIMIT limitStatus = POWER_LIMIT.UNKNOWN;
            if (m_jsrManager != null && m_jsrManager.Id != null)
            {
                // Same lookup rule as the pulsing LED: without a present pulser, the status stays
                // UNKNOWN and is drawn grey.
                PulserReceiverItem pulserItem = GetItemFromPulserSelectList(m_jsrManager.Id);
                if (pulserItem != null && !pulserItem.NoPulserPresent)
                {
                    limitStatus = m_jsrManager.PulserPowerLimitStatus;
                    if (limitStatus == POWER_LIMIT.UNKNOWN)
                    {
                        limitStatus = POWER_LIMIT.WITHIN_LIMIT;
                    }
                }
            }
            setPowerLimitLED(limitStatus);
        }

        /// <summary>
        /// Marshals to the UI thread like setPulsingLED. OVER_LIMIT shows red, WITHIN_LIMIT shows
        /// green, and anything else shows grey.
        /// </summary>
        private void setPowerLimitLED(POWER_LIMIT limitStatus)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<POWER_LIMIT>(setPowerLimitLED), new object[] { limitStatus });
                return;
            }
            switch (limitStatus)
            {
                default:
                case POWER_LIMIT.UNKNOWN:
                    this.picBoxPowerLimit.BackgroundImage = lstLedImages.Images["GreyLed32T.png"];
                    break;
                case POWER_LIMIT.OVER_LIMIT:
                    this.picBoxPowerLimit.BackgroundImage = lstLedImages.Images["RedLed32T.png"];
                    break;
                case POWER_LIMIT.WITHIN_LIMIT:
                    this.picBoxPowerLimit.BackgroundImage = lstLedImages.Images["GreenLed32T.png"];
                    break;
            }
        }

        /// <summary>
        /// Returns an empty string when the receiver lacks either queried pulser setting, "NONE"
        /// when no pulser is present, and otherwise the pulser model property. An empty result
        /// makes setPulserModelLabel hide the label.
        /// </summary>
        private String getCurrentPulserName()
        {
            String strPulserModel = String.Empty;
            if (!m_jsrManager.GetPulserReceiver(m_jsrManager.Id).IsPulserSettingSupported("IsPulserPresent") ||
                    !m_jsrManager.GetPulserReceiver(m_jsrManager.Id).IsPulserSettingSupported("PulserModelName"))
            {
                return strPulserModel;
            }

            Boolean isPulserPresent = (Boolean)m_jsrManager.GetPulserReceiver(m_jsrManager.Id).GetPulserPropertyValue("IsPulserPresent");
            if (!isPulserPresent)
            {
                strPulserModel = "NONE";
            }
            else
            {
                strPulserModel = (String)m_jsrManager.GetPulserReceiver(m_jsrManager.Id).GetPulserPropertyValue("PulserModel");
            }

            return strPulserModel;
        }

        private void setPulserModelLabel(String strPulserModel)
        {
            // The label is hidden for null, empty or whitespace names. Its text is set either way,
            // so it is ready if it is shown later.
            lblPulserModel.Visible = !String.IsNullOrWhiteSpace(strPulserModel);
            lblPulserModel.Text = "Type: " + strPulserModel;
        }

        /// <summary>
        /// Each element is unboxed with a cast, so it must be a boxed int. Any other boxed type, or
        /// null, throws InvalidCastException or NullReferenceException.
        /// </summary>
        private static int[] ObjectArrayToIntArray(object[] oarr)
        {
            int[] iarr = new int[oarr.Length];
            for (int i = 0; i < oarr.Length; i++)
            {
                iarr[i] = (int)oarr[i];
            }
            return iarr;
        }

        private static string[] ObjectArrayToStringArray(object[] oarr)
        {
            string[] strarr = new string[oarr.Length];
            for (int i = 0; i < oarr.Length; i++)
            {
                // ToString is called on each element, so a null element throws
                // NullReferenceException.
                strarr[i] = oarr[i].ToString();
            }
            return strarr;
        }

        private static double[] ObjectArrayToDoubleArray(object[] oarr)
        {
            double[] doubarr = new double[oarr.Length];
            for (int i = 0; i < oarr.Length; i++)
            {
                // Unboxing requires each element to be a boxed double exactly; a boxed int or
                // float throws InvalidCastException.
                doubarr[i] = (double)oarr[i];
            }
            return doubarr;
        }

        /// <summary>
        /// Shows the HV range as "[min Volts to max Volts]". A bound counts as whole when it is
        /// within 0.05 of its truncated value, and then no decimal is shown. For example, 100.02
        /// shows as "[100 Volts". Because the value is truncated and not rounded, 99.97 counts as
        /// fractional and is formatted as "100.0".
        /// </summary>
        private void setHVMinMaxControl(double HVSupplyMin, double HVSupplyMax)
        {
            Boolean minIsInteger = Math.Abs(HVSupplyMin - (int)(HVSupplyMin)) < 0.05;
            Boolean maxIsInteger = Math.Abs(HVSupplyMax - (int)(HVSupplyMax)) < 0.05;
            String minStr = String.Format(minIsInteger ? "[{0:##0} Volts" : "[{0:##0.0} Volts", HVSupplyMin);
            String maxStr = String.Format(maxIsInteger ? "{0:##0} Volts]" : "{0:##0.0} Volts]", HVSupplyMax);
            lblHVSupply.Text = minStr + " to " + maxStr;
        }
    }
}

/*
 * Fills the form's pulser-receiver controls from device settings, and disables them when the
 * selected pulser is missing or failing. SetControlsFromCurrentPR runs on the UI thread and finds
 * the list item for the manager's current pulser-receiver. It then passes each PulserSettingInfo
 * to SetControlsFromSettingValue, which switches on the setting name and fills one combo box,
 * check box, label or text box. Numeric ranges that have no index list go through
 * fillComboBoxUsingMinAndMax, which picks a stepping scheme by range width, and every numeric list
 * ends in fillComboBox, which adds DoubleCBItem entries and flags the selected one. Failures are
 * logged, shown as a toast or a dialog, and set the item's ErrorReported flag, which makes the
 * refresh end in DisableControls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ValroLio;

namespace GalleLio
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Maps one setting onto its controls by SettingName. Returns false only when an exception
        /// is caught inside the switch. A null setting or a null name returns true and touches
        /// nothing, and an unrecognized name falls through the switch with no change. The list item
        /// for the setting's pulser-receiver is looked up first so that a failure can be flagged on
        /// it.
        /// </summary>
        public bool SetControlsFromSettingValue(ValroLio.PulserSettingInfo setting)
        {
            bool bReturn = true;
            if (setting != null && setting.SettingName != null)
            {
                int curIndex = 0;
                double curValue = 0;
                string[] values = null;
                object[] objValues = null;
                string strTraceInfo = null;
                PulserReceiverItem piCurrent = null;

                // These reads and the lookup run before the try, so an exception thrown here
                // propagates to the caller instead of reaching the catch below.
                string modelName = setting.PulserReceiverId.InstrumentId.ModelName;
                string serialNum = setting.PulserReceiverId.InstrumentId.SerialNum;
                int prIndex = setting.PulserReceiverId.PulserReceiverIndex;

                piCurrent = GetItemFromPulserSelectList(modelName, serialNum, prIndex);

                try
                {
                    switch (setting.SettingName)
                    {
                        //--------------------------------------------------------
                        case "PulserModelName":
                            // Convert.ToString returns an empty string for a null object, so a
                            // null DirectValue, like an empty one, leaves the model label
                            // unchanged.
                            string strVersion = Convert.ToString(setting.DirectValue);
                            if (strVersion.Length > 0)
                            {
                                setPulserModelLabel(strVersion);
                            }
                            break;
                        //--------------------------------------------------------
                        case "MaxFrequency":
                            // The unboxing cast needs DirectValue to be a boxed double; for
                            // example, 50.0 produces the text "50 MHz Receiver".
                            curValue = (double)setting.DirectValue;
                            grbBoxReceiver.Text = curValue.ToString() + " MHz Receiver";
                            break;
                        //--------------------------------------------------------
                        case "LEDBlinkMode":
                            // The list is rebuilt on every call. When indexed values are not
                            // supported it stays empty and disabled. An IndexValue outside the
                            // list makes SelectedIndex throw, and the catch below reports it.
                            cbLEDBlink.Items.Clear();
                            if (setting.IsIndexedPresentAndSupported)
                            {
                                curIndex = setting.IndexValue;
                                objValues = (object[])setting.IndexValues;
                                values = ObjectArrayToStringArray(objValues);
                                cbLEDBlink.Enabled = true;
                                for (int i = 0; i < values.Length; ++i)
                                    cbLEDBlink.Items.Add(values[i]);
                                cbLEDBlink.SelectedIndex = curIndex;
                            }
                            else
                            {
                                cbLEDBlink.Enabled = false;
                            }
                            break;
                        //--------------------------------------------------------
                        case "ReceiverMode":
                            // The selection is cleared before the items, so the box never points
                            // at a removed entry while it is refilled.
                            cbBoxRcvrMode.SelectedIndex = -1;
                            cbBoxRcvrMode.Items.Clear();
                            // Only receiver modes 0 to 2 are probed. A mode is listed only if the
                            // device reports SPECIFICVALUESUPPORTED for it; the device's
                            // DirectValue is selected by its text.
                            for (int ireceiverMode = 0; ireceiverMode < 3; ireceiverMode++)
                            {
                                if (setting.IsRoleSupported(ValroLio.PulserPropertyRole.SPECIFICVALUESUPPORTED, ireceiverMode))
                                {
                                    cbBoxRcvrMode.Items.Add(ValroLio.EnumXlator.GetReceiverModeText((ValroLio.RECEIVER_MODE)ireceiverMode));
                                }
                            }
                            // The current mode is chosen by matching its display text against the
                            // items just added, not by position.
                            cbBoxRcvrMode.SelectedItem = ValroLio.EnumXlator.GetReceiverModeText((ValroLio.RECEIVER_MODE)setting.DirectValue);
                            // The box is enabled only when two or more modes are listed, so a
                            // single supported mode is shown but cannot be changed.
                            cbBoxRcvrMode.Enabled = cbBoxRcvrMode.Items.Count > 1;
                            break;
                        //--------------------------------------------------------
                        case "Gain":
                            // Indexed gains are listed in reverse, last source value first.
                            // Without an index list, the range is stepped by the device's STEPSIZE
                            // only when STEPSIZESUPPORTED reads true; otherwise
                            // fillComboBoxUsingMinAndMax uses its default step of 1.0.
                            cbBoxGain.Enabled = true;
                            if (setting.IsIndexedPresentAndSupported)
                            {
                                fillComboBox(cbBoxGain, ObjectArrayToDoubleArray((object[])setting.IndexValues), true, setting.IndexValue);
                            }
                            else
                            {
                                if ((bool)setting.GetPropertyValue(ValroLio.PulserPropertyRole.STEPSIZESUPPORTED, 0))
                                {
                                    object osz = setting.GetPropertyValue(ValroLio.PulserPropertyRole.STEPSIZE, 0);
                                    double stepsize = (double)osz;
                                    fillComboBoxUsingMinAndMax(cbBoxGain,
                                        (double)setting.DirectValueMin,
                                        (double)setting.DirectValueMax,
                                        (double)setting.DirectValue,
                                        stepsize);
                                }
                                else
                                {
                                    fillComboBoxUsingMinAndMax(cbBoxGain,
                                        (double)setting.DirectValueMin,
                                        (double)setting.DirectValueMax,
                                        (double)setting.DirectValue);
                                }
                            }
                            {
                                // The range label is built from DirectValueMin and DirectValueMax
                                // whichever branch filled the box. A bound within 0.05 of its
                                // truncated value drops the decimal: -10.0 to 40.5 gives "[-10 dB
                                // to 40.5 dB]". Because (int) truncates toward zero, 39.97 is not
                                // treated as whole and shows as "40.0 dB]".
                                double gmin = (double)setting.DirectValueMin;
                                double gmax = (double)setting.DirectValueMax;

                                bool bIntMin = (System.Math.Abs(gmin - ((int)gmin)) < 0.05);
                                bool bIntMax = (System.Math.Abs(gmax - ((int)gmax)) < 0.05);

                                string strMin = string.Format(bIntMin ? "[{0:##0} dB" : "[{0:##0.0} dB", gmin);
                                string strMax = string.Format(bIntMax ? "{0:##0} dB]" : "{0:##0.0} dB]", gmax);
                                lblGain.Text = strMin + " to " + strMax;
                            }
                            break;
                        //--------------------------------------------------------
                        case "HighPassFilter":
                            // Filter values keep the device's order (bReverse false). The box is
                            // enabled only when there is more than one choice.
                            fillComboBox(cbBoxHPFilter, ObjectArrayToDoubleArray((object[])setting.IndexValues), false, setting.IndexValue);
                            cbBoxHPFilter.Enabled = cbBoxHPFilter.Items.Count > 1;
                            break;
                        //--------------------------------------------------------
                        case "LowPassFilter":
                            fillComboBox(cbBoxLPFilter, ObjectArrayToDoubleArray((object[])setting.IndexValues), false, setting.IndexValue);
                            cbBoxLPFilter.Enabled = cbBoxLPFilter.Items.Count > 1;
                            break;
                        //--------------------------------------------------------
                        case "TriggerEnable":
                            // This check box is enabled unconditionally. The cast requires
                            // DirectValue to be a boxed bool.
                            ckboxTrigEnable.Enabled = true;
                            ckboxTrigEnable.Checked = (bool)setting.DirectValue;
                            break;
                        //--------------------------------------------------------
                        case "PulserTriggerSource":
                            // When indexed values are not supported, the box is left empty and its
                            // Enabled state is not changed. If IndexValue matches no position,
                            // idxSel stays -1 and nothing is selected.
                            cbBoxTriggerSrc.SelectedIndex = -1;
                            cbBoxTriggerSrc.Items.Clear();
                            if (setting.IsIndexedPresentAndSupported)
                            {
                                values = ObjectArrayToStringArray((object[])setting.IndexValues);
                                curIndex = setting.IndexValue;
                                int idxSel = -1;
                                for (int isrc = 0; isrc < values.Length; ++isrc)
                                {
                                    int idx = cbBoxTriggerSrc.Items.Add(values[isrc]);
                                    if (isrc == curIndex)
                                    {
                                        idxSel = idx;
                                    }
                                }
                                cbBoxTriggerSrc.Enabled = cbBoxTriggerSrc.Items.Count > 1;
                                cbBoxTriggerSrc.SelectedIndex = idxSel;
                            }
                            break;
                        //--------------------------------------------------------
                        case "PulseRepetitionFrequency":
                            // All PRF handling is done in configurePRF.
                            configurePRF(setting);
                            break;
                        //--------------------------------------------------------
                        case "HVSupplyEnable":
                            // Checked is set to true first, so when direct access is unsupported
                            // the box is shown disabled and checked.
                            ckBoxHVEnable.Checked = true;
                            ckBoxHVEnable.Enabled = setting.IsDirectPresentAndSupported;
                            if (ckBoxHVEnable.Enabled)
                            {
                                ckBoxHVEnable.Checked = (bool)setting.DirectValue;
                            }
                            break;
                        //--------------------------------------------------------
                        case "HVSupply":
                            // Indexed voltages are listed in reverse with precision 0. Otherwise
                            // the box is filled from the direct range. In both branches the
                            // min/max control is then set from DirectValueMin and DirectValueMax.
                            if (setting.IsDirectPresentAndSupported || setting.IsIndexedPresentAndSupported)
                            {
                                if (setting.IsIndexedPresentAndSupported)
                                {
                                    fillComboBox(cbBoxHVSupply, ObjectArrayToDoubleArray((object[])setting.IndexValues), true, setting.IndexValue, 0);
                                }
                                else
                                {
                                    fillComboBoxUsingMinAndMax(cbBoxHVSupply,
                                        (double)setting.DirectValueMin,
                                        (double)setting.DirectValueMax,
                                        (double)setting.DirectValue);
                                }
                                cbBoxHVSupply.Enabled = cbBoxHVSupply.Items.Count > 1;
                                {
                                    double ddMin = (double)setting.DirectValueMin;
                                    double ddMax = (double)setting.DirectValueMax;
                                    setHVMinMaxControl(ddMin, ddMax);
                                }
                            }
                            else
                            {
                                cbBoxHVSupply.Enabled = false;
                            }
                            break;
                        //--------------------------------------------------------
                        case "PulseEnergy":
                            // This follows the same pattern as the trigger source, except that the
                            // box is disabled when indexed values are not supported.
                            cbBoxEnergy.SelectedIndex = -1;
                            cbBoxEnergy.Items.Clear();
                            if (setting.IsIndexedPresentAndSupported)
                            {
                                values = ObjectArrayToStringArray((object[])setting.IndexValues);
                                curIndex = setting.IndexValue;
                                int idxSel = -1;
                                for (int iengy = 0; iengy < values.Length; ++iengy)
                                {
                                    int idx = cbBoxEnergy.Items.Add(values[iengy]);
                                    if (iengy == curIndex)
                                    {
                                        idxSel = idx;
                                    }
                                }
                                cbBoxEnergy.Enabled = cbBoxEnergy.Items.Count > 1;
                                cbBoxEnergy.SelectedIndex = idxSel;
                            }
                            else
                            {
                                cbBoxEnergy.Enabled = false;
                            }
                            break;
                        //--------------------------------------------------------
                        case "PulserImpedance":
                            // Support is tested through the DIRECT role with index 0. When it is
                            // unsupported, both the box and its label are hidden. DirectValue is
                            // used as a position in PulserImpedanceText, so the enum's numeric
                            // values must match the order of that text array.
                            cbBoxPulserZ.Items.Clear();
                            if (setting.IsRoleSupported(ValroLio.PulserPropertyRole.DIRECT, 0/*no index*/))
                            {
                                cbBoxPulserZ.Enabled = true;
                                cbBoxPulserZ.Visible = true;
                                lblPulserZ.Visible = true;
                                cbBoxPulserZ.Items.AddRange(ValroLio.EnumXlator.PulserImpedanceText);
                                cbBoxPulserZ.SelectedIndex = (int)setting.DirectValue;
                            }
                            else
                            {
                                cbBoxPulserZ.Enabled = false;
                                cbBoxPulserZ.Visible = false;
                                lblPulserZ.Visible = false;
                            }
                            break;
                        //--------------------------------------------------------
                        case "EnergyPerPulse":
                            // Shown with one decimal; for example, 12.345 becomes "12.3".
                            curValue = (double)setting.DirectValue;
                            tbEnergyPerPulse.Text = curValue.ToString("F1");
                            break;
                        //--------------------------------------------------------
                        case "Damping":
                            cbBoxDamping.SelectedIndex = -1;
                            cbBoxDamping.Items.Clear();
                            if (setting.IsIndexedPresentAndSupported)
                            {
                                // Damping values are shown with no decimals ("F0"); for example,
                                // 50.0 becomes "50". The item whose source position equals
                                // IndexValue is selected.
                                double[] dampvalues = ObjectArrayToDoubleArray((object[])setting.IndexValues);
                                curIndex = setting.IndexValue;
                                int idxSel = -1;
                                for (int i = 0; i < dampvalues.Length; ++i)
                                {
                                    int idx = cbBoxDamping.Items.Add(dampvalues[i].ToString("F0"));
                                    if (i == curIndex)
                                    {
                                        idxSel = idx;
                                    }
                                }
                                cbBoxDamping.Enabled = cbBoxDamping.Items.Count > 1;
                                cbBoxDamping.SelectedIndex = idxSel;
                            }
                            else
                            {
                                cbBoxDamping.Enabled = false;
                            }
                            break;
                        //--------------------------------------------------------
                        case "TriggerImpedance":
                            // DirectValue is cast to int and used as a position in
                            // TriggerImpedanceText, so it must fall within that array's length, or
                            // SelectedIndex throws and the catch reports it.
                            cbBoxTrigZ.SelectedIndex = -1;
                            cbBoxTrigZ.Items.Clear();
                            if (setting.IsDirectPresentAndSupported)
                            {
                                cbBoxTrigZ.Enabled = true;
                                cbBoxTrigZ.Items.AddRange(ValroLio.EnumXlator.TriggerImpedanceText);
                                cbBoxTrigZ.SelectedIndex = (int)setting.DirectValue;
                            }
                            else
                            {
                                cbBoxTrigZ.Enabled = false;
                            }
                            break;
                        //--------------------------------------------------------
                        case "TriggerEdgePolarity":
                            // This uses the same direct-value-as-position pattern as trigger
                            // impedance, with TriggerPolarityText.
                            cbBoxTriggerPolarity.SelectedIndex = -1;
                            cbBoxTriggerPolarity.Items.Clear();
                            if (setting.IsDirectPresentAndSupported)
                            {
                                cbBoxTriggerPolarity.Enabled = true;
                                cbBoxTriggerPolarity.Items.AddRange(ValroLio.EnumXlator.TriggerPolarityText);
                                cbBoxTriggerPolarity.SelectedIndex = (int)setting.DirectValue;
                            }
                            else
                            {
                                cbBoxTriggerPolarity.Enabled = false;
                            }
                            break;
                        //--------------------------------------------------------
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception from the switch lands here, including invalid unboxing when
                    // DirectValue holds a different type. It is logged, then shown as a dialog or
                    // a toast depending on m_bShowErrorDialogs. The list item is flagged and false
                    // is returned.
                    strTraceInfo = String.Format(":Form:ERROR: during {0} query - Exception: {1}", setting.SettingName, ex.GetType().ToString());
                    ValroLio.JSRDotNET_Logger.logException(ex, strTraceInfo);

                    if (m_bShowErrorDialogs)
                    {
                        MessageBox.Show(strTraceInfo, "Error While Filling Controls",
                           MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        m_myToaster.MakeToastWarning(strTraceInfo);
                    }
                    if (piCurrent != null)
                        piCurrent.ErrorReported = true;
                    bReturn = false;
                }
            }

            return bReturn;
        }

        /// <summary>
        /// Refreshes every control from the current pulser-receiver. In this method, bReturn true
        /// means "stop and disable". A call from another thread is re-posted with BeginInvoke and
        /// returns at once, so that refresh runs later on the UI thread.
        /// </summary>
        public void SetControlsFromCurrentPR(bool bResetSettingsComboBox)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new Action<bool>(s => SetControlsFromCurrentPR(s)), bResetSettingsComboBox);
                return;
            }

            bool bPulserDisconnected = false;
            PulserReceiverItem piCurrent = null;
            bool bReturn = false;
            // The item is looked up only when the manager exists, neither its desired nor its
            // actual state is SHUTTING_DOWN, and it has an Id. Otherwise piCurrent stays null and
            // the refresh halts.
            if (m_jsrManager != null && m_desiredManagerState != ValroLio.ZALRAVEXDotNETManager.MANAGER_STATE.SHUTTING_DOWN
                && m_jsrManager.Id != null && m_jsrManager.ManagerState != ValroLio.ZALRAVEXDotNETManager.MANAGER_STATE.SHUTTING_DOWN)
            {
                String modelName = m_jsrManager.Id.InstrumentId.ModelName;
                String serialNum = m_jsrManager.Id.InstrumentId.SerialNum;
                int prIndex = m_jsrManager.Id.PulserReceiverIndex;
                piCurrent = GetItemFromPulserSelectList(modelName, serialNum, prIndex);
            }

            bReturn = (null == piCurrent);
            if (!bReturn)
            {
                // IsValidPulserSelected reads NoPulserPresent of the list item found by
                // m_jsrManager.Id, and the result decides whether the refresh continues.
                piCurrent.NoPulserPresent = !IsValidPulserSelected;
                bReturn = piCurrent.NoPulserPresent;
            }

            try
            {
                // The instrument-settings combo is refilled only when the caller asks for it and
                // the refresh has not already halted.
                if (bResetSettingsComboBox && !bReturn)
                {
                    fillComboBoxInstSettings();
                }

                // A pulser found in the recently detached set is flagged as absent, and the
                // refresh halts. Otherwise the model label is refreshed from the current pulser's
                // name.
                if (!bReturn && 0 <= listBoxPulserSelect.SelectedIndex && m_jsrManager.IsPulserReceiverSelected)
                {
                    bReturn = bPulserDisconnected =
                        (isInRecentlyDetached(m_jsrManager.Id));

                    if (!bPulserDisconnected)
                    {
                        setPulserModelLabel(getCurrentPulserName());
                    }
                    else
                    {
                        piCurrent.NoPulserPresent = bPulserDisconnected;
                    }
                }

                if (!bReturn)
                {
                    bReturn = !IsValidPulserSelected;
                    if (!bReturn)
                    {
                        // Held true while settings are written into the controls, and cleared
                        // after the loop.
                        m_bIgnoreSelChanges = true;

                        // Detachment is checked again before each setting, so a pulser removed
                        // during the refresh stops the loop. The first setting that fails to load
                        // raises a single toast, only when no error was already flagged, and ends
                        // the loop.
                        foreach (PulserSettingInfo ese in m_jsrManager.GetPulserReceiver(m_jsrManager.Id).PulserSettings)
                        {
                            bReturn = bPulserDisconnected =
                                (isInRecentlyDetached(m_jsrManager.Id));

                            if (!bPulserDisconnected)
                            {
                                if (!SetControlsFromSettingValue(ese))
                                {
                                    if (!piCurrent.ErrorReported)
                                        m_myToaster.MakeToastWarning("Problem Communicating with Device");
                                    piCurrent.ErrorReported = true;
                                    break;
                                }
                            }
                            else
                            {
                                piCurrent.NoPulserPresent = true;
                                break;
                            }
                        }

                        m_bIgnoreSelChanges = false;
                    }
                }
            }
            catch (ValroLio.ExceptionZALRAVEXDotNET edotNET)
            {
                // NoPulserPresent is updated only if it is not already set, and becomes true only
                // for a DEVICE_NOT_FOUND error code. In either case the item is flagged with an
                // error and the refresh halts.
                if (!piCurrent.NoPulserPresent)
                    piCurrent.NoPulserPresent = bPulserDisconnected = (edotNET.ErrorCode == ERROR_CODE.DEVICE_NOT_FOUND);

                bReturn = true;
                piCurrent.ErrorReported = true;

                string strMessage = getExceptionMessage(edotNET);
                string strTitle = string.Format("{0} Exception During Form Refresh", getExceptionType(edotNET));

                ValroLio.JSRDotNET_Logger.logException(edotNET, ":Form:ERROR: {0}", strTitle);
                m_myToaster.MakeToastWarning("{0}: {1}", strTitle, strMessage);
                if (m_bShowErrorDialogs)
                {
                    MessageBox.Show(strMessage, string.Format(strTitle), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (System.Exception ex)
            {
                // Any other exception is handled like a manager exception, but without changing
                // NoPulserPresent.
                bReturn = true;
                piCurrent.ErrorReported = true;

                string strMessage = getExceptionMessage(ex);
                string strTitle = string.Format("{0} Exception During Form Refresh", getExceptionType(ex));

                ValroLio.JSRDotNET_Logger.logException(ex, ":Form:ERROR: {0}", strTitle);
                m_myToaster.MakeToastWarning("{0}: {1}", strTitle, strMessage);
                if (m_bShowErrorDialogs)
                {
                    MessageBox.Show(strMessage, strTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            // Controls are disabled when the refresh halted or when the item is flagged as absent
            // or in error. The device info window is updated in every case that reaches this
            // point.
            if (bReturn || (piCurrent != null && (piCurrent.NoPulserPresent || piCurrent.ErrorReported)))
            {
                DisableControls();
            }


            updateDeviceInfoWindow();
        }

        /// <summary>
        /// Builds a roughly logarithmic list for wide ranges and selects the entry nearest
        /// curValue. The start is dmin truncated to an integer (at least 1) and cut to its two
        /// leading digits: 1234 gives 1200, 150 stays 150, and 0.5 gives 1. Repeated multiplication
        /// rebuilds the start exactly, without a floating-point power.
        /// </summary>
        private void fillComboBoxUsingMinMaxWideRange(ComboBox cb, double dmin, double dmax, double curValue)
        {
            double[] values = null;

            int idxSel = -1;

            cb.SelectedIndex = -1;
            cb.Items.Clear();

            if (dmin == dmax)
            {
                idxSel = 0;
                values = new double[] { dmin };
            }
            else
            {
                int imin = (int)dmin;
                if (imin < 1) imin = 1;

                int iPower = 0;
                while (imin / 10 > 1)
                {
                    imin = imin / 10;
                    ++iPower;
                }

                double d1st = 1.0;
                for (int i = 0; i < iPower; ++i)
                {
                    imin = imin * 10;
                } // DO NOT USE POWER  --  this guarantees exact specification according to te range of the desired exponent

                d1st = imin;


                double curBest = double.MaxValue;

                // iPower is the desired initial 10s value;  2 significant figures
                // range multipliers
                List<double> list = new List<double>();

                int index = 1;
                int ig = 1;
                int ik1 = 1;
                double dn1 = d1st;
                double dn = d1st;
                // Entries follow d1st scaled by g_rangeMultiplier: entries 1 to 9 first, then each
                // later decade reads entries 0 to 9 with ik1 multiplied by 10. dmin is inserted
                // only when a generated value below dmin came before the first value above it.
                // Generation stops at the first value above dmax.
                while (dn1 <= dmax)
                {
                    if (dn1 >= dmin)
                    {
                        if ((dn1 > dmin) && (dn < dmin))
                        {
                            list.Add(dmin);
                        }
                        list.Add(dn1);
                    }

                    dn = dn1;

                    dn1 = d1st * ik1 * g_rangeMultiplier[ig];
                    ++index;
                    ig = index % 10;
                    if (ig == 0)
                        ik1 *= 10;
                }
                // dn holds the last generated value not above dmax; if it falls short, dmax is
                // appended as the final entry.
                if (dn < dmax)
                {
                    list.Add(dmax);
                }

                values = list.ToArray();

                idxSel = -1;
                curBest = double.MaxValue;
                // Ties keep the earlier entry because the comparison is strict. idxSel is a source
                // position, which fillComboBox matches against item indices.
                for (int i = 0; i < values.Length; ++i)
                {
                    double dn2 = values[i];
                    double diff = dn2 - curValue;
                    if (diff < 0)
                        diff = -diff;

                    if (diff < curBest)
                    {
                        idxSel = i;
                        curBest = diff;
                    }
                }
            }

            fillComboBox(cb, values, true, idxSel);
        }

        /// <summary>
        /// Lists the multiples of stepsize from ceil(dmin/stepsize) to floor(dmax/stepsize), plus
        /// each bound that is not itself a multiple. For example, dmin 0.5, dmax 3.2 and step 1
        /// give 0.5, 1, 2, 3, 3.2. The entry nearest curValue is selected.
        /// </summary>
        private void fillComboBoxUsingStepsize(ComboBox cb, double dmin, double dmax, double curValue, double stepsize = 1.0)
        {
            int idxSel = -1;
            double[] values = null;

            cb.SelectedIndex = -1;
            cb.Items.Clear();

            if (dmin == dmax)
            {
                idxSel = 0;
                values = new double[] { dmin };
            }
            else
            {
                int imin = (int)System.Math.Ceiling(dmin / stepsize);
                int imax = (int)System.Math.Floor(dmax / stepsize);

                List<double> list = new List<double>();

                if ((stepsize * imin) != dmin)
                {
                    list.Add(dmin);
                }

                for (int i = imin; i <= imax; ++i)
                {
                    list.Add(i * stepsize);
                }

                if ((stepsize * imax) != dmax)
                {
                    list.Add(dmax);
                }

                values = list.ToArray();

                idxSel = -1;
                double curBest = double.MaxValue;
                for (int i = 0; i < values.Length; ++i)
                {
                    double curValue1 = values[i];
                    double diff = curValue1 - curValue;
                    if (diff < 0)
                        diff = -diff;

                    if (diff < curBest)
                    {
                        idxSel = i;
                        curBest = diff;
                    }
                }

            }

            fillComboBox(cb, values, true, idxSel);
        }

        /// <summary>
        /// Like the stepsize version, but with a fixed step of 10. For example, dmin 5 and dmax
        /// 1234 give 5, 10, 20 … 1230, 1234.
        /// </summary>
        private void fillComboBoxUsingStepsizeTen(ComboBox cb, double dmin, double dmax, double curValue)
        {
            int idxSel = -1;
            double[] values = null;

            cb.SelectedIndex = -1;
            cb.Items.Clear();

            if (dmin == dmax)
            {
                idxSel = 0;
                values = new double[] { dmin };
            }
            else
            {
                int imin = 10 * (int)System.Math.Ceiling(dmin / 10.0);
                int imax = 10 * (int)System.Math.Floor(dmax / 10.0);

                List<double> list = new List<double>();

                if (imin != dmin)
                {
                    list.Add(dmin);
                }

                for (int i = imin; i <= imax; i += 10)
                {
                    list.Add(i);
                }

                if (imax != dmax)
                {
                    list.Add(dmax);
                }

                values = list.ToArray();

                idxSel = -1;
                double curBest = double.MaxValue;
                for (int i = 0; i < values.Length; ++i)
                {
                    double curValue1 = values[i];
                    double diff = curValue1 - curValue;
                    if (diff < 0)
                        diff = -diff;

                    if (diff < curBest)
                    {
                        idxSel = i;
                        curBest = diff;
                    }
                }
            }

            fillComboBox(cb, values, true, idxSel);
        }

        /// <summary>
        /// Chooses a scheme by range width. Equal bounds give a single entry. A width of 300 or
        /// less is stepped by stepsize, a width of 3000 or less by tens, and anything wider by the
        /// logarithmic list. For example, 0 to 2500 uses tens. stepsize only affects the first
        /// stepped case.
        /// </summary>
        private void fillComboBoxUsingMinAndMax(ComboBox cb, double dmin, double dmax, double curValue, double stepsize = 1.0)
        {
            double[] values = null;

            int idxSel = -1;

            cb.SelectedIndex = -1;
            cb.Items.Clear();

            if (dmin == dmax)
            {
                idxSel = 0;
                values = new double[] { dmin };

                fillComboBox(cb, values, true, idxSel);
                return;
            }

            if (dmax - dmin <= 300)
            { // stepsize should be set  10s place - BUT use stepsize anyways due to the stepsize parameter
                fillComboBoxUsingStepsize(cb, dmin, dmax, curValue, stepsize);
                return;
            }

            if (dmax - dmin <= 3000)
            {
                fillComboBoxUsingStepsizeTen(cb, dmin, dmax, curValue);
                return;
            }

            fillComboBoxUsingMinMaxWideRange(cb, dmin, dmax, curValue);
        }

        /// <summary>
        /// Clears the Selected flag on leading DoubleCBItem entries, stopping at the first item of
        /// another type.
        /// </summary>
        private void clearSelectedFlagsInItems(ComboBox cb)
        {
            if (cb.Items.Count <= 0)
                return;

            foreach (var item in cb.Items)
            {
                if (!(item is DoubleCBItem))
                    break;

                DoubleCBItem itemD = (DoubleCBItem)item;
                itemD.Selected = false;
            }
        }

        /// <summary>
        /// Matches by Index, which is the item's source position, so the flag lands on the right
        /// value even in a reversed list. Stops at the first item that is not a DoubleCBItem.
        /// </summary>
        private void setSelectedFlagInItem(ComboBox cb, DoubleCBItem itemToSelect)
        {
            if (cb.Items.Count <= 0)
                return;

            foreach (var item in cb.Items)
            {
                if (!(item is DoubleCBItem))
                    break;

                DoubleCBItem itemD = (DoubleCBItem)item;
                itemD.Selected = (itemD.Index == itemToSelect.Index);
            }
        }

        /// <summary>
        /// Returns the first item whose Selected flag is set, or null when the box is empty or no
        /// DoubleCBItem before another item type has the flag.
        /// </summary>
        private DoubleCBItem getLastSelectedItem(ComboBox cb)
        {
            DoubleCBItem ret = null;
            if (cb.Items.Count <= 0)
                return ret;

            foreach (var item in cb.Items)
            {
                if (!(item is DoubleCBItem))
                    break;

                DoubleCBItem itemD = (DoubleCBItem)item;
                if (itemD.Selected)
                {
                    ret = itemD;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Adds one DoubleCBItem per value, carrying its source position and precision. curIndex
        /// refers to that source position, not the display row: values {1,2,3} reversed with
        /// curIndex 0 show as 3,2,1 with row 2 selected. If curIndex matches no value, nothing is
        /// selected and no flag is set.
        /// </summary>
        private void fillComboBox(ComboBox cb, double[] values, bool bReverse, int curIndex, int precision = 1)
        {
            int index = 0;
            int idxSel = -1;
            cb.Items.Clear();
            if (!bReverse)
            {
                for (int i = 0; i < values.Length; ++i)
                {
                    DoubleCBItem item = new DoubleCBItem(i, values[i], precision);
                    index = cb.Items.Add(item);
                    if (i == curIndex)
                    {
                        idxSel = index;
                    }
                }
            }
            else
            {
                for (int i = values.Length - 1; i >= 0; --i)
                {
                    DoubleCBItem item = new DoubleCBItem(i, values[i], precision);
                    index = cb.Items.Add(item);
                    if (i == curIndex)
                    {
                        idxSel = index;
                    }
                }
            }
            if (idxSel > -1)
            {
                cb.SelectedIndex = idxSel;
                setSelectedFlagInItem(cb, cb.SelectedItem as DoubleCBItem);
            }
        }

        /// <summary>
        /// Parses each item's ToString text as a double and returns the row nearest value. Text
        /// that does not parse is skipped. Returns -1 when no item parses. Ties keep the earlier
        /// row.
        /// </summary>
        private int findIndexOfClosest(ComboBox cb, double value)
        {
            int bestIndex = -1;
            double curBest = double.MaxValue;

            for (int i = 0; i < cb.Items.Count; ++i)
            {
                double dd = 0;
                string str = cb.Items[i].ToString();
                if (double.TryParse(str, out dd))
                {
                    double diff = dd - value;
                    if (diff < 0) diff = -diff;
                    if (diff < curBest)
                    {
                        bestIndex = i;
                        curBest = diff;
                    }
                }
            }

            return bestIndex;
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The timer is stopped first. Each child window has m_bPreventClose cleared before
            // Close is called, and the log window is closed before the manager shuts down.
            timer1.Enabled = false;

            if (m_formFactoryWindow != null)
            {
                m_formFactoryWindow.Close();
                m_formFactoryWindow = null;
            }

            if (m_formDevInfo != null)
            {
                m_formDevInfo.m_bPreventClose = false;
                m_formDevInfo.Close();
            }

            if (m_formAbout != null)
            {
                m_formAbout.m_bPreventClose = false;
                m_formAbout.Close();
            }

            m_loggerForm.CloseLogWindow();

            // Since this is called after form close - check for null
            if (m_jsrManager != null)
                m_jsrManager.Shutdown();

            /// Store registry last in case an exception gets thrown
            /// perhaps from a COM proxy.  If exception is thrown
            /// it could embarrass/trump the registry write.
            m_options.StoreToRegistry();
        }

        /// <summary>
        /// Builds the message from the context, plus the exception's type and text when one is
        /// given, then logs it and shows it as a toast and optionally as a dialog. When
        /// bKillPulserOnFailure is set and a pulser is selected, its item is flagged with an error
        /// and the list is repainted. The controls are then refreshed, and because of the flag that
        /// refresh ends by disabling them.
        /// </summary>
        private void HandleExceptionInControlHandler(string strContext, System.Exception exc, bool bKillPulserOnFailure = true)
        {
            string strMessage = strContext;
            if (exc != null)
            {
                strMessage = string.Format("{0}: [{1}] {2}", strContext, getExceptionType(exc), getExceptionMessage(exc));
                ValroLio.JSRDotNET_Logger.logException(exc, ":Form:{0}", strContext);
            }
            else
            {
                ValroLio.JSRDotNET_Logger.logException(":Form:{0}", strContext);
            }
            m_myToaster.MakeToast(Toaster.MessageType.WARNING, strMessage, 4000);
            if (m_bShowErrorDialogs)
            {
                MessageBox.Show(strMessage, strContext, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            if (m_jsrManager != null)
            {
                if (bKillPulserOnFailure && m_jsrManager.IsPulserReceiverSelected)
                {
                    PulserReceiverItem piCurrent = GetItemFromPulserSelectList(m_jsrManager.Id);
                    if (piCurrent != null)
                    {
                        piCurrent.ErrorReported = true;
                        listBoxPulserSelect.Invalidate();
                        SetControlsFromCurrentPR(true);
                    }
                }
            }
        }

        /// <summary>
        /// True only when the manager exists, its Id has an item in the pulser list, and that item
        /// is not flagged NoPulserPresent.
        /// </summary>
        private bool IsValidPulserSelected
        {
            get
            {
                bool bIsValidPulserSelected = false;
                if ((m_jsrManager != null))
                {
                    PulserReceiverItem piCurrent = GetItemFromPulserSelectList(m_jsrManager.Id);
                    if (piCurrent != null)
                    {
                        bIsValidPulserSelected = !piCurrent.NoPulserPresent;
                    }
                }

                return bIsValidPulserSelected;
            }
        }

        /// <summary>
        /// The computed value ends true only when the manager exists, a pulser-receiver is
        /// selected, it is not recently detached, and IsPulserPresent is either unsupported or
        /// reads true. If reading it throws, the value is true only for an OPERATION_NOT_SUPPORTED
        /// error. handlePulserPresentChange runs only when the item's NoPulserPresent equals that
        /// value, and it receives the value.
        /// </summary>
        private void updatePulserPresent(PulserReceiverItem pulserItem)
        {
            if (pulserItem == null)
                return;

            bool bNewStatusNoPulser = !(null == this.m_jsrManager);
            if (bNewStatusNoPulser)
            {
                bNewStatusNoPulser = m_jsrManager.IsPulserReceiverSelected;
            }

            if (bNewStatusNoPulser)
            {
                bNewStatusNoPulser = !(isInRecentlyDetached(m_jsrManager.Id));
            }

            if (bNewStatusNoPulser && m_jsrManager.IsPulserSettingSupported("IsPulserPresent"))
            {
                try
                {
                    bNewStatusNoPulser = (bool)m_jsrManager.GetPulserPropertyValue("IsPulserPresent");
                }
                catch (Exception x)
                {
                    bNewStatusNoPulser = ((x is ExceptionZALRAVEXDotNET) && ((x as ExceptionZALRAVEXDotNET).ErrorCode == ERROR_CODE.OPERATION_NOT_SUPPORTED));
                }
            }

            if (pulserItem.NoPulserPresent == bNewStatusNoPulser)
            {
                this.handlePulserPresentChange(pulserItem.PRId, bNewStatusNoPulser);
            }
        }
    }
}

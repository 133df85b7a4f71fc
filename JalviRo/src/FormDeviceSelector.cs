using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace JalviRo
{
    /// <summary>
    /// This class is meant for selecting from a list of fake devices to be created in
    /// the Simulator Plugin. It's just a dialog for accepting user input into the
    /// simulator plugin, begun by clicking the configure button when there is no connection.
    /// </summary>
    public partial class FormDeviceSelector : Form
    {
        /// <summary>
        /// A single shared empty sequence, used to clear and disable a selector.
        /// </summary>
        public readonly IEnumerable<string> EMPTY_LIST = new string[]{};

        private bool m_wantsDefault;
        private bool m_isDefault;
        protected IFormDeviceSelectorClient m_client;

        /// <summary>
        /// SelectedInstrument: Display name of selected instrument in the Instrument
        /// selector.
        /// </summary>
        public string SelectedInstrument
        {
            // Returns null when nothing is selected.
            get { return (string)cboxInstrument.SelectedItem; }
            set { selectCboxItem(cboxInstrument, value); }
        }

        /// <summary>
        /// SelectedPulser: Display name of selected pulser in the Pulser selector.
        /// </summary>
        public string SelectedPulser
        {
            get { return (string)cboxPulser.SelectedItem; }
            set { selectCboxItem(cboxPulser, value); }
        }

        /// <summary>
        /// SelectedReceiver: Display name of selected receiver in the Receiver selector.
        /// </summary>
        public string SelectedReceiver
        {
            get { return (string)cboxReceiver.SelectedItem; }
            set { selectCboxItem(cboxReceiver, value); }
        }

        /// <summary>
        /// SelectedInstrumentFilename: The JSON file name corresponding to the selected model name.
        /// </summary>
        public string SelectedInstrumentFilename
        {
            // The file name is kept as the instrument box's tooltip text, so the user sees it on
            // hover. Setting "" clears it.
            get { return ttSelectModel.GetToolTip(cboxInstrument); }
            set { ttSelectModel.SetToolTip(cboxInstrument, value); }
        }

        /// <summary>
        /// SaveAsDefault: Sets the state of the "Save as Default" checkbox.
        /// </summary>
        public bool SaveAsDefault { get { return chkSaveDefaults.Checked; } set { m_isDefault = value; updateDefaultChk(); } }

        /// <summary>
        /// Get/SetInstrumentList: Attaches or Retrieves the Instrument (display) names
        /// from the Instrument selector.
        /// </summary>
        public IEnumerable<string> InstrumentList { get { return getCboxList(cboxInstrument); }  set { resetWindow(); setCboxList(cboxInstrument, value); } }

        /// <summary>
        /// Get/SetPulserList: Attaches or retrieves the Pulser names from the Pulser Selector.
        /// </summary>
        public IEnumerable<string> PulserList { get { return getCboxList(cboxPulser); } set { setCboxList(cboxPulser, value); } }

        /// <summary>
        /// Get/SetReceiverList: Attaches or retrieves the Receiver names from the Receiver Selector.
        /// </summary>
        public IEnumerable<string> ReceiverList { get { return getCboxList(cboxReceiver); } set { setCboxList(cboxReceiver, value); } }

        /// <summary>
        /// AddInstrument
        /// </summary>
        /// <param name="instrDisplayName"></param>
        /// <returns></returns>
        public bool AddInstrument(string instrDisplayName)
        {
            bool ret = false;
            // Duplicates are rejected and return false. The box is Sorted, so a new name lands in
            // sorted order rather than at the end.
            if (!cboxInstrument.Items.Contains(instrDisplayName))
            {
                cboxInstrument.Items.Add(instrDisplayName);
                // A list that started empty was disabled; it can be chosen from now.
                cboxInstrument.Enabled = true;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// RemoveInstrument
        /// </summary>
        /// <param name="instrDisplayName"></param>
        /// <returns></returns>
        public bool RemoveInstrument(string instrDisplayName)
        {
            bool ret = false;
            // The selection is captured before removal because removing the selected item changes
            // SelectedItem. It is "" when the box is disabled or blank.
            string currentSelection = getCboxSelectedItem(cboxInstrument);
            if (cboxInstrument.Items.Contains(instrDisplayName))
            {
                cboxInstrument.Items.Remove(instrDisplayName);
                // if the instrument removed was currently selected, set the selected index to zero
                if (currentSelection == instrDisplayName)
                    selectCboxItem(cboxInstrument, 0);
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// ctor for FormDeviceSelector -- this constructor is used when
        /// instantiating this dialog form in response to the click of
        /// the ConfigControl in the V_Diag plugin.
        /// </summary>
        /// <param name="client"></param>
        public FormDeviceSelector(IFormDeviceSelectorClient client)
            : base()
        {
            InitializeComponent();
            // All three selectors start empty and disabled until InstrumentList is assigned.
            resetWindow();
            m_client = client;
        }

        /// <summary>
        /// resetWindow()
        /// </summary>
        private void resetWindow()
        {
            setCboxList(cboxInstrument, EMPTY_LIST);
            setCboxList(cboxPulser, EMPTY_LIST);
            setCboxList(cboxReceiver, EMPTY_LIST);
        }

        /// <summary>
        /// FormDeviceSelector_Shown:
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormDeviceSelector_Shown(object sender, EventArgs e)
        {
            // Placeholder names are passed to the client as empty strings. The user's pending
            // "save as default" wish is reset each time the dialog is shown.
            m_isDefault = m_client.IsDefault(SelectedInstrument,
                                             checkForEmptyItem(SelectedPulser),
                                             checkForEmptyItem(SelectedReceiver));
            m_wantsDefault = false;
            updateDefaultChk();
            btnAccept.Select();
        }

        /// <summary>
        /// FormDeviceSelector_FormClosing:
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormDeviceSelector_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A dialog shown modally is only hidden when it closes, so the same instance can be
            // shown again; the result is always Cancel. The close is not vetoed: a veto leaves the
            // owner windows disabled and blocks the program's exit.
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Hide();
        }

        /// <summary>
        /// setCboxList:
        /// </summary>
        /// <param name="cbox"></param>
        /// <param name="cboxList"></param>
        private void setCboxList(ComboBox cbox, IEnumerable<string> cboxList)
        {
            cbox.Items.Clear();
            if (cboxList != null
                && (cboxList.Count() > 0))
            {
                string[] list = cboxList.ToArray();

                for (int i = 0; i < list.Length; i++)
                {
                    // Blank entries become their index in angle brackets, e.g. ["A", "", " "]
                    // becomes ["A", "<1>", "<2>"]. checkForEmptyItem maps these back to empty.
                    list[i] = convertEmptyItem(list[i], i);
                }
                cbox.Items.AddRange(list.ToArray());        // just in case we load this from a config file
                // Selecting the first entry raises SelectedIndexChanged. For the instrument box
                // that loads the pulser and receiver lists.
                cbox.SelectedIndex = 0;
                cbox.Enabled = true;
            }
            else
            {
                // A null or empty list leaves the box blank and disabled.
                cbox.Text = "";
                cbox.Enabled = false;
            }
        }

        /// <summary>
        /// convertEmptyItem
        /// </summary>
        /// <param name="stgRaw"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        protected string convertEmptyItem(string stgRaw, int i)
        {
            // here's a str we cannot use, so make the display name something else
            if (string.IsNullOrWhiteSpace(stgRaw))
            {
                return string.Format("<{0}>", i);
            }
            return stgRaw;
        }


        /// <summary>
        /// checkForEmptyItem:
        /// </summary>
        /// <param name="stgRaw"></param>
        /// <returns></returns>
        protected string checkForEmptyItem(string stgRaw)
        {
            // Any name starting with '<' and ending with '>' counts as empty, including one that
            // really came from the list that way. The whitespace test runs first so indexing never
            // sees an empty string.
            if (string.IsNullOrWhiteSpace(stgRaw)
                || ((stgRaw[0] == '<')
                    && (stgRaw[stgRaw.Length - 1] == '>')))
            {
                return String.Empty;
            }
            return stgRaw;
        }

        /// <summary>
        /// getCboxList:
        /// </summary>
        /// <param name="cbox"></param>
        /// <returns></returns>
        private IEnumerable<string> getCboxList(ComboBox cbox)
        {
            if (cbox.Items.Count > 0)
            {
                return cbox.Items.Cast<String>();
            }
            return new string[] { };
        }

        /// <summary>
        /// selectCboxItem:
        /// </summary>
        /// <param name="cbox"></param>
        /// <param name="displayName"></param>
        /// <returns></returns>
        private bool selectCboxItem(ComboBox cbox, string displayName)
        {
            if (string.IsNullOrWhiteSpace(displayName))
            {
                // Only the empty string can match here, since checkForEmptyItem returns
                // String.Empty; it selects the first placeholder item.
                for (int i = 0; i < cbox.Items.Count; i++)
                {
                    if (displayName == checkForEmptyItem(cbox.Items[i].ToString()))
                    {
                        return selectCboxItem(cbox, i);
                    }
                }
            }
            else if (cbox.Items.Contains(displayName))
            {
                return selectCboxItem(cbox, cbox.Items.IndexOf(displayName));
            }
            // An unknown name leaves the current selection as it is and returns false.
            return false;
        }

        /// <summary>
        ///  Selct the passed index into the provided combobox
        /// </summary>
        /// <param name="cbox"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool selectCboxItem(ComboBox cbox, int index = 0)
        {
            bool ret = false;
            if ((index >= 0) && (index < cbox.Items.Count))
            {
                cbox.SelectedIndex = index;
                ret = true;
            }
            else
            {
                // An out-of-range index, such as 0 on an empty box, only clears the displayed
                // text.
                cbox.Text = "";
            }
            return ret;
        }

        private void updateDefaultChk()
        {
            // When the current choice is already the default, the box is shown checked and cannot
            // be changed.
            chkSaveDefaults.Enabled = !m_isDefault;
            chkSaveDefaults.Checked = m_wantsDefault || m_isDefault;
        }

        private string getCboxSelectedItem(ComboBox cbox)
        {
            // Returns "" rather than null when the box is disabled, blank or has no valid
            // selection.
            if (cbox.Enabled
                && !string.IsNullOrWhiteSpace(cbox.Text)
                && ((cbox.SelectedIndex >= 0) && (cbox.SelectedIndex < cbox.Items.Count)))
            {
                return cbox.SelectedItem as string;
            }
            return "";
        }

        #region EVENT HANDLERS
        private void cboxInstrument_SelectedIndexChanged(object sender, EventArgs e)
        {
            string instrDisplayName = SelectedInstrument;
            // Dependent lists and the file name are cleared first, so a blank instrument leaves
            // them empty and disabled.
            PulserList = new string[]{};
            ReceiverList = new string[]{};
            SelectedInstrumentFilename = "";

            if (!string.IsNullOrWhiteSpace(instrDisplayName))
            {
                SelectedInstrumentFilename = m_client.GetInstrumentFilename(instrDisplayName);
                PulserList = m_client.GetInstrumentPulserNames(instrDisplayName);
                ReceiverList = m_client.GetInstrumentReceiverNames(instrDisplayName);
                // IsDefault is queried after the lists are reloaded, because setting them selects
                // their first entries.
                m_isDefault = m_client.IsDefault(SelectedInstrument,
                                   checkForEmptyItem(SelectedPulser),
                                   checkForEmptyItem(SelectedReceiver));
                updateDefaultChk();
            }
        }

        private void cboxPulser_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_isDefault = m_client.IsDefault(SelectedInstrument,
                                   checkForEmptyItem(SelectedPulser),
                                   checkForEmptyItem(SelectedReceiver));
            updateDefaultChk();
        }

        private void cboxReceiver_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_isDefault = m_client.IsDefault(SelectedInstrument,
                   checkForEmptyItem(SelectedPulser),
                   checkForEmptyItem(SelectedReceiver));
            updateDefaultChk();
        }

        private void btnLoad_Click(object sender, EventArgs e)
        {
            if (DialogResult.OK == dlgOpenJson.ShowDialog(this))
            {
                m_client.LoadInstrument(dlgOpenJson.FileName);
            }
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            // Placeholder names are sent to the client as empty strings.
            string stgFriendlyPulserName   = checkForEmptyItem(SelectedPulser);
            string stgFriendlyReceiverName = checkForEmptyItem(SelectedReceiver);

            try
            {
                m_client.SelectInstrument(SelectedInstrument,
                                          stgFriendlyPulserName,
                                          stgFriendlyReceiverName, SaveAsDefault);
                // DialogResult is set and the dialog hidden only on success. On an exception the
                // dialog stays open so the user can choose again.
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Hide();
            }
            catch (Exception ex)
            {
                var msg = new StringBuilder();
                msg.AppendLine("Unable to select instrument:");
                msg.AppendLine(ex.Message);
                MessageBox.Show(this, msg.ToString(),
                                "Unable to Select Instrument",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void chkSaveDefaults_MouseClick(object sender, MouseEventArgs e)
        {
            // MouseClick fires after the toggle, so Checked already holds the new state.
            m_wantsDefault = chkSaveDefaults.Checked;
            updateDefaultChk();
        }

        private void chkSaveDefaults_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Space) || (e.KeyCode == Keys.Return))
            {
                // KeyDown fires before Space toggles the box, so the wish recorded is the inverse
                // of the current state. KeyUp then reapplies it.
                m_wantsDefault = !chkSaveDefaults.Checked;
            }
        }

        private void chkSaveDefaults_KeyUp(object sender, KeyEventArgs e)
        {
            updateDefaultChk();
        }
        #endregion
    }
}

/*
 * Shows instrument, receiver and pulser details in text boxes. The constructor builds the controls
 * and empties them, and Load makes them read-only. While m_bPreventClose is true, closing only
 * hides the form, so the same instance and its values can be shown again.
 */
using System;
using System.Windows.Forms;

namespace GalleLio {
	public partial class FormDevInfo : System.Windows.Forms.Form {
        /// <summary>
        /// The closing handler copies this into e.Cancel, so every close request is refused while
        /// it stays true.
        /// </summary>
        public bool m_bPreventClose = true;
		// Constructors ////////////////////////////////////////////////////////////////////////////

		public FormDevInfo() {
			InitializeComponent();
			Clear();
		}


		private void FormDevInfo_Load(object sender, System.EventArgs e) {
			// Callers may pass true later to EnableFields to make the fields editable.
			EnableFields(false);
		}

        private void FormDevInfo_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
                e.Cancel = m_bPreventClose;
                // The form is hidden whether or not the close was cancelled.
                this.Hide();
        }

		// Regular Methods /////////////////////////////////////////////////////////////////////////

		public void EnableFields(bool enable) {
			tbChannel.ReadOnly = !enable;
			tbProductSerNum.ReadOnly = !enable;
			tbModel.ReadOnly = !enable;
			tbBandwidth.ReadOnly = !enable;
			tbRcvrRevision.ReadOnly = !enable;
			tbRcvrHardwareSerNum.ReadOnly = !enable;
            tbRcvrModel.ReadOnly = !enable;
            tbRcvrFirmwareVer.ReadOnly = !enable;
			tbPlsrHardwareSerNum.ReadOnly = !enable;
			tbPlsrRev.ReadOnly = !enable;
			tbPlsrSerNum.ReadOnly = !enable;
			tbPulserModel.ReadOnly = !enable;
            tbPlsrFirmwareVer.ReadOnly = !enable;
		}

		public void Clear() {
			tbChannel.Text = "";
			tbProductSerNum.Text = "";
			tbModel.Text = "";
			tbBandwidth.Text = "";
			tbRcvrRevision.Text = "";
			tbRcvrHardwareSerNum.Text = "";
			tbRcvrFirmwareVer.Text = "";
			tbRcvrModel.Text = "";
			tbPlsrHardwareSerNum.Text = "";
			tbPlsrRev.Text = "";
			tbPlsrSerNum.Text = "";
			tbPulserModel.Text = "";
			tbPlsrFirmwareVer.Text = "";
		}

		private void btnClose_Click(object sender, System.EventArgs e) {
			// Close raises FormClosing, so while m_bPreventClose is true this only hides the form.
			Close();
		}
	} // class FormDevInfo : System.Windows.Forms.Form
} // namespace GalleLio

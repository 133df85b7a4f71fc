/*
 * Builds a read-only text report of the program name and version, the build tag and date, each
 * plugin's names and version, the plugin locations and a models line, shown in a dialog with a
 * single OK button along the bottom. The report is rebuilt every time the form is shown, so
 * PluginDataList, PluginLocationList and SetModelsText must be set before Show or ShowDialog; the
 * form only reads them then. A close request is cancelled while m_bPreventClose is set and the
 * form is not modal, so a modeless instance stays alive for reuse.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValroLio;

namespace GalleLio
{
    /// <summary>
    /// Help/About: the program's version and build, and the loaded plugins with their versions,
    /// locations and models. Built once and reused: shown modally, closing it only hides it.
    /// </summary>
    public class FormAbout : System.Windows.Forms.Form
    {
        public Form1 m_parent;
        public bool m_bPreventClose = true;
        public List<IJSRDotNETLibMetadata> PluginDataList;
        public List<string> PluginLocationList;
        private string m_modelsText = "";
        private TextBox tbAbout;

        public FormAbout()
        {
            tbAbout = new TextBox();
            tbAbout.Multiline = true;
            tbAbout.ReadOnly = true;
            tbAbout.TabStop = false;
            tbAbout.Dock = DockStyle.Fill;
            tbAbout.ScrollBars = ScrollBars.Both;
            tbAbout.WordWrap = false;
            Button btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.Dock = DockStyle.Bottom;
            btnOk.DialogResult = DialogResult.OK;
            Controls.Add(tbAbout);
            Controls.Add(btnOk);
            AcceptButton = btnOk;
            Text = "About " + Application.ProductName;
            ClientSize = new System.Drawing.Size(520, 300);
            StartPosition = FormStartPosition.CenterParent;
            FormClosing += FormAbout_FormClosing;
            Shown += FormAbout_Shown;
        }

        private void FormAbout_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a modeless form with m_bPreventClose true refuses to close; a modal dialog
            // closes through the OK button's DialogResult.
            e.Cancel = m_bPreventClose && !Modal;
        }

        private void FormAbout_Shown(object sender, EventArgs e)
        {
            // Regenerated on every Shown, so lists or models text changed between showings appear
            // the next time.
            tbAbout.Text = AboutText();
        }

        public void SetModelsText(string models)
        {
            m_modelsText = models;
        }

        private string AboutText()
        {
            List<string> lines = new List<string>();
            lines.Add(Application.ProductName + " " + Application.ProductVersion);
            lines.Add("Build " + ApplicationInfo.BuildTag + ", " + ApplicationInfo.BuildDate);
            lines.Add("");
            lines.Add("Plugins:");
            foreach (IJSRDotNETLibMetadata md in PluginDataList)
            {
                lines.Add("  " + md.FriendlyName + " (" + md.Name + ") version " + md.Version);
            }
            // Locations follow all the plugin names as a separate block, not paired line by line
            // with them, so the two lists need not match in length.
            foreach (string loc in PluginLocationList)
            {
                lines.Add("  " + loc);
            }
            lines.Add("");
            // Until SetModelsText supplies a value, this line shows only its label.
            lines.Add("Models: " + m_modelsText);
            return string.Join(Environment.NewLine, lines);
        }
    }
}

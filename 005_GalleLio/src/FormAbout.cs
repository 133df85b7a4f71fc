using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValroLio;

namespace GalleLio {
    /// <summary>
    /// Help/About: the program's version and build, and the loaded plugins with their versions,
    /// locations and models. Built once and reused: shown modally, closing it only hides it.
    /// </summary>
    public class FormAbout : System.Windows.Forms.Form {
        public Form1 m_parent;
        public bool m_bPreventClose = true;
        public List<IJSRDotNETLibMetadata> PluginDataList;
        public List<string> PluginLocationList;
        private string m_modelsText = "";
        private TextBox tbAbout;

        public FormAbout() {
            tbAbout = new TextBox { Multiline = true, ReadOnly = true, TabStop = false, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both, WordWrap = false };
            Button btnOk = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(tbAbout);
            Controls.Add(btnOk);
            AcceptButton = btnOk;
            Text = "About " + Application.ProductName;
            ClientSize = new System.Drawing.Size(520, 300);
            StartPosition = FormStartPosition.CenterParent;
            FormClosing += (s, e) => e.Cancel = m_bPreventClose && !Modal;
            Shown += (s, e) => tbAbout.Text = AboutText();
        }

        public void SetModelsText(string models) {
            m_modelsText = models;
        }

        private string AboutText() {
            var lines = new List<string> {
                Application.ProductName + " " + Application.ProductVersion,
                "Build " + ApplicationInfo.BuildTag + ", " + ApplicationInfo.BuildDate,
                "",
                "Plugins:"
            };
            foreach (IJSRDotNETLibMetadata md in PluginDataList) {
                lines.Add("  " + md.FriendlyName + " (" + md.Name + ") version " + md.Version);
            }
            lines.AddRange(PluginLocationList.ConvertAll(loc => "  " + loc));
            lines.Add("");
            lines.Add("Models: " + m_modelsText);
            return String.Join(Environment.NewLine, lines);
        }
    }
}

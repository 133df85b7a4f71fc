/*
 * Lists each given voltage in a two-column details view, one row per array element, with its value
 * formatted to two decimals.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GalleLio
{
    /// <summary>
    /// Shows the nine diagnostic voltages a DPR650 receiver reads (DiagnosticVoltages): its supply
    /// rails and the bias of amplifier stages 2-4.
    /// </summary>
    public class FormDiagnosticVoltages : Form
    {
        static readonly string[] VoltageNames = { "+10v", "+8v", "+5v", "+3.3v", "-8v", "-5v", "Amp2Bias", "Amp3Bias", "Amp4Bias" };

        public FormDiagnosticVoltages(double[] voltages)
        {
            ListView list = new ListView();
            list.Dock = DockStyle.Fill;
            list.View = View.Details;
            list.FullRowSelect = true;
            list.Columns.Add("Name", 100);
            list.Columns.Add("Volts", 80, HorizontalAlignment.Right);
            for (int i = 0; i < voltages.Length; i++)
            {
                // An index past the nine known names is labelled with the index itself, e.g. a
                // tenth value (i = 9) shows as "9"; a shorter array simply gives fewer rows.
                string name = (i < VoltageNames.Length) ? VoltageNames[i] : i.ToString();
                list.Items.Add(new ListViewItem(new string[] { name, voltages[i].ToString("0.00") }));
            }
            Text = "Diagnostic Voltages";
            ClientSize = new Size(200, 230);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(list);
        }
    }
}

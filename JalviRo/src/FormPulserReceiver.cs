using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;

using ValroLio;

namespace JalviRo
{
    public partial class FormPulserReceiver : Form, IFormDeviceSelectorClient
    {
        private const int TOAST_TIME = 4000;

        private const string CU_KEY = "Software";
        private const string CU_COMPANY_KEY = "JSR Ultrasonics";
        private const string CU_PRODUCT_KEY = "JSRDotNETSimulator";

        private const string CU_SIM_DEVICE = "simdevice";
        private const string CU_SIM_FILE = "simfile";

        private const string JSON_EXTENSION = ".json";
        private const string BACKUP_EXTENSION = ".bak";

        private const string DEFAULT_BASENAME = "SimulatorConfig";
        private const string DEFAULT_JSON_FILENAME = DEFAULT_BASENAME + JSON_EXTENSION;
        private const string BACKUP_JSON_FILENAME = DEFAULT_BASENAME + BACKUP_EXTENSION;
        

        /// <summary>
        /// One grid row per pulser setting, or a single error row. Timestamp also drives the row
        /// coloring in updateListView.
        /// </summary>
        protected internal class PropertyItem
        {
            public string Property { get; protected set; }
            public string Value { get; set; }
            public int Index { get; set; }
            public string IndexAsString
            {
                get
                {
                    // Index is -1 for settings without a supported index, and those show a blank
                    // cell.
                    if (Index < 0)
                        return "";
                    else
                        return Index.ToString();
                }
            }
            public long Timestamp { get; set; }
            public string ErrorTxt { get; set; }

            public PulserSettingInfo SettingInfo { get; protected set; }

            public static PropertyItem CreateErrorItem( string errTxt)
            {
                PropertyItem pi = new PropertyItem(errTxt);
                pi.ErrorTxt = errTxt;
                pi.Timestamp = 0; // No toast.

                return pi;
            }
            
            /// <summary>
            /// A null setting yields an error item instead of throwing.
            /// </summary>
            public static PropertyItem CreateNewProperty (PulserSettingInfo psi)
            {
                if (psi != null)
                {
                    PropertyItem pi = new PropertyItem(psi.SettingName);
                    pi.SettingInfo = psi;
                    pi.UpdateValue();

                    return pi;
                }

                return CreateErrorItem("PulserSetting is NULL");
            }
            /// <summary>
            /// Returns false when there is no setting info. In that case the item becomes an error
            /// item, and the next updateListView pass shows it in red.
            /// </summary>
            public bool UpdateValue ()
            {
                bool rtn = false;

                if (SettingInfo != null)
                {
                    // The index is refreshed together with the value, so a changed index shows up
                    // too.
                    Index = SettingInfo.IsIndexedPresentAndSupported ?
                        SettingInfo.IndexValue :
                        -1;
                    Value = SettingInfo.GetValueAsString();

                    rtn = true;
                }
                else
                {
                    ErrorTxt = "PulserSetting is NULL";
                    Timestamp = 0; // No timeout for this message
                }

                return rtn;
            }

            public PropertyItem (string name)
            {
                Property = name;
                Value = "";
                Index = -1;
                ErrorTxt = "";

                SettingInfo = null;

                Timestamp = 0;
            }
        }

        /// <summary>
        /// Keyed by setting name, so status updates can find their row.
        /// </summary>
        private Dictionary<string, PropertyItem> m_propList = new Dictionary<string, PropertyItem>();

        // Note, Value is the full path
        private Dictionary<string, KeyValuePair<string, DeviceConfigStorage>> m_instruments = new Dictionary<string, KeyValuePair<string, DeviceConfigStorage>>();
        
        /// <summary>
        /// Handles of queued BeginInvoke calls, ended in waitForAsyncComplete.
        /// </summary>
        protected List<IAsyncResult> invokeList = new List<IAsyncResult>();
        private JalviRoLib m_diaglib;
        private PulserReceiver_Diag m_pulserReceiver;
        private bool m_bShutdown;
        private BindingSource m_gridSource;

        #region Initiation and Destruction Code Blocks

        public FormPulserReceiver(JalviRoLib parent)
        {
            m_diaglib = parent;

            InitializeComponent();
            PulserReceiver = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void FormPulserReceiver_Load(object sender, EventArgs e)
        {
            // The following code will cause the Simulated Pulsers to be in different locations
            // on the desktop so they won't be on top of each other.

            Screen currentScreen = Screen.FromControl(this);
            Rectangle screenBounds = currentScreen.WorkingArea;

            int num = m_pulserReceiver.InstrumentIndex;
            // Each slot is 5/4 of the form height, which leaves a gap between stacked windows. The
            // clamp below keeps at least one row, so the divide and modulo never use zero.
            int numVert = screenBounds.Height / ((5 * Height) / 4);
            if (numVert < 1)
                numVert = 1;
            int horNum = num / numVert;

            int w = Bounds.Width;
            int h = Bounds.Height;

            int x = 12 + horNum * (w + 12);
            // Rows are stacked by InstrumentIndex, then wrap into a new column. With a 1040 px
            // working area and Height 400, each slot is 500 px tall, so numVert is 2. Instrument 3
            // goes to column 1, row 1, at x = 12 + (w + 12) and y = 12 + 500.
            Bounds = new Rectangle(x, 12 + (num % numVert) * ((5 * h) / 4), w, h);

            updateListView();
        }

        protected internal JalviRoLib JSRDotNetObj
        {
            get { return m_diaglib; }
            set { m_diaglib = value; }
        }

        protected internal PulserReceiver_Diag PulserReceiver
        {
            get { return m_pulserReceiver; }
            set
            {
                m_pulserReceiver = value;
                updateMenu();
                // The menu is updated first. A null pulser receiver leaves a single error row in
                // the list.
                if (value != null)
                {
                    initializeValues();
                }
                else
                {
                    initListView();
                }
            }
        }

        protected internal void initListView()
        {
            m_propList.Clear();

            // Without a pulser receiver the grid shows one error row keyed "Error".
            if (m_pulserReceiver == null)
            {
                m_propList.Add("Error", PropertyItem.CreateErrorItem("Pulser Receiver is NULL"));
            }
            else
            {
                IEnumerable<PulserSettingInfo> pl = m_pulserReceiver.PulserSettings;

                foreach (PulserSettingInfo pi in pl)
                {
                    // Unsupported settings get no row, so updates for them find no item.
                    if (pi.IsPropertySupported())
                        m_propList.Add(pi.SettingName, PropertyItem.CreateNewProperty (pi));
                }
            }

            // A new BindingSource over the dictionary values is needed after each rebuild. The row
            // order follows the dictionary's enumeration order.
            m_gridSource = new BindingSource();
            m_gridSource.DataSource = m_propList.Values;

            gridProperties.DataSource = m_gridSource;
            updateListView();
        }

        protected void updateListViewItem (string prPropertyName)
        {
            if (this.InvokeRequired)
            {
                // Property changes arrive off the UI thread and are queued asynchronously. The
                // handle is kept so reloadListView and timer1_Tick can EndInvoke the call before
                // touching the grid.
                lock (invokeList)
                    invokeList.Add(this.BeginInvoke(new Action<string>(updateListViewItem), prPropertyName));
                return;
            }

            PropertyItem pi = null;
            if (m_propList.ContainsKey(prPropertyName))
            {
                pi = m_propList[prPropertyName];
            }
            else
            {
                string settingName = "";
                PulserPropertyRole role = PulserPropertyRole.OTHER;

                PulserSettingInfo.GetSettingNameAndRoleFromName(prPropertyName, out settingName, out role);

                m_propList.TryGetValue(settingName, out pi);
            }

            if (pi != null)
            {
                pi.UpdateValue();

                // Sets a timeout for the red text to be displayed in the control
                setListItemRed(pi.Property);

                timer1.Start();
            }
        }

        protected void waitForAsyncComplete()
        {
            // Under Mono, EndInvoke on the form's own thread waits for a call that only this thread
            // can run, so a call still queued is left to run later. Ended calls leave the list.
            lock (invokeList)
                for (int i = invokeList.Count - 1; i >= 0; i--)
                    if (invokeList[i].IsCompleted || InvokeRequired)
                    {
                        IAsyncResult iar = invokeList[i];
                        invokeList.RemoveAt(i);
                        EndInvoke(iar);
                    }
        }

        protected void reloadListView()
        {
            if (this.InvokeRequired)
            {
                lock (invokeList)
                    invokeList.Add(BeginInvoke(new Action(reloadListView)));
                return;
            }

            // The timer is stopped and pending item updates are drained first, so a queued update
            // cannot recolor a row after the reset below.
            timer1.Stop();

            // Ensure all background events are done
            waitForAsyncComplete();

            foreach (PropertyItem pi in m_propList.Values)
            {
                pi.UpdateValue();
                // Every row is forced back to the default style on the next updateListView pass.
                pi.Timestamp = 1; // Force Initial Color Update to Black
            }

            updateListView();
            gridProperties.Refresh();
        }

        // Update the list, returning TRUE if there is a change colored item
        protected bool updateListView()
        {
            if (this.InvokeRequired)
            {
                // Invoke is synchronous here because the caller needs the bool result. The
                // background updaters use BeginInvoke instead.
                return (bool) Invoke(new Func<bool>(updateListView));
            }

            bool changeMade = false;

            bool refresh = false;

            for (int i = 0; i < gridProperties.Rows.Count; ++i)
            {
                DataGridViewRow dgvr = gridProperties.Rows[i];

                if (dgvr != null)
                {
                    PropertyItem pi = dgvr.DataBoundItem as PropertyItem;

                    if (pi != null)
                    {
                        // The Timestamp field encodes the row state. A positive value is the tick
                        // at which the highlight ends. Zero means plain. 1 forces a revert on the
                        // next pass. -1 marks an error row whose styling has already been applied.
                        if (!String.IsNullOrWhiteSpace(pi.ErrorTxt) && pi.Timestamp >= 0)
                        {
                            dgvr.ErrorText = pi.ErrorTxt;
                            dgvr.Cells[0].ErrorText = pi.ErrorTxt;
                            dgvr.DefaultCellStyle = dgvr.DefaultCellStyle.Clone();

                            dgvr.DefaultCellStyle.ForeColor = Color.Red;
                            dgvr.DefaultCellStyle.BackColor = Color.MistyRose;
                            dgvr.DefaultCellStyle.SelectionForeColor = Color.Red;
                            dgvr.DefaultCellStyle.SelectionBackColor = Color.MistyRose;
                            dgvr.DefaultCellStyle.Font = new Font(gridProperties.DefaultCellStyle.Font, FontStyle.Bold);
                            changeMade = true;

                            gridProperties.FirstDisplayedScrollingRowIndex = i;

                            // Setting -1 makes the error styling apply once. Later passes skip
                            // this row and do not count it as a change, so the timer can stop.
                            pi.Timestamp = -1;
                            refresh = true;
                        }
                        else
                        {
                            if (pi.Timestamp > 0)
                            {
                                changeMade = true;

                                // Timestamp 1 is always below the current tick count, so rows
                                // marked by reloadListView revert on the first pass.
                                if (pi.Timestamp < Environment.TickCount)
                                {
                                    // Reverting assigns the grid's shared RowsDefaultCellStyle
                                    // object rather than a copy. Any row that is to be recolored
                                    // must therefore clone it first.
                                    dgvr.DefaultCellStyle = gridProperties.RowsDefaultCellStyle;
                                    pi.Timestamp = 0;
                                    refresh = true;
                                }
                            }
                        }
                    }
                }
            }

            if (refresh)
                gridProperties.Refresh();

            // A true result means some row is still highlighted. timer1_Tick keeps the timer
            // running only while this returns true.
            return changeMade;
        }

        protected bool setListItemRed(string propertyName)
        {
            bool retval = false;

            if (!String.IsNullOrWhiteSpace(propertyName))
            {
                for (int i = 0; i < gridProperties.Rows.Count; ++i)
                {
                    DataGridViewRow dgvr = gridProperties.Rows[i];

                    if (dgvr != null)
                    {
                        PropertyItem pi = dgvr.DataBoundItem as PropertyItem;

                        if (pi != null && pi.Property == propertyName)
                        {
                            // The highlight lasts TOAST_TIME ms. With a tick count of 10000, the
                            // row reverts on the first timer pass after tick 14000.
                            pi.Timestamp = Environment.TickCount + TOAST_TIME;
                            // The style is cloned so the red font applies to this row only.
                            // Without the clone, every row that shares the same default style
                            // object would turn red too.
                            dgvr.DefaultCellStyle = dgvr.DefaultCellStyle.Clone();

                            dgvr.DefaultCellStyle.ForeColor = Color.Red;
                            dgvr.DefaultCellStyle.SelectionForeColor = Color.Red;
                            dgvr.DefaultCellStyle.Font = new Font(gridProperties.DefaultCellStyle.Font, FontStyle.Bold);

                            retval = true;
                            gridProperties.FirstDisplayedScrollingRowIndex = i;
                            gridProperties.Refresh();
                            
                            break;
                        }
                    }
                }
            }

            return retval;
        }

        protected internal bool Attached
        {
            get { return cbAttach.Checked; }
            set
            {
                cbAttach.Checked = value;
                updateMenu();
                // While attached the grid follows the host's changes to its pulser. A detach
                // (ForceDetach) clears the pulser's handlers, so this subscribes again on attach.
                if (m_pulserReceiver != null)
                {
                    m_pulserReceiver.StatusChangeEventHandler -= dummyPulserStatusChangeHandler;
                    if (value)
                        m_pulserReceiver.StatusChangeEventHandler += dummyPulserStatusChangeHandler;
                }
            }
        }

        protected void updateMenu()
        {
            bool puResPresent = (m_pulserReceiver != null);
            bool bAttach = Attached;

            mnuItemSave.Visible = puResPresent;
            mnuItemSeparator1.Visible = puResPresent;
            mnuItemReloadDefault.Visible = puResPresent;
            mnuItemReloadSelected.Visible = puResPresent;
            mnuItemSeparator2.Visible = puResPresent;
            mnuItemSelectInstrument.Visible = puResPresent;

            mnuItemSave.Enabled = puResPresent;
            // Reload and instrument selection are allowed only while detached. Save is allowed in
            // either state.
            mnuItemReloadDefault.Enabled = puResPresent && !bAttach;
            mnuItemReloadSelected.Enabled = puResPresent && !bAttach;
            mnuItemSelectInstrument.Enabled = puResPresent && !bAttach;

            mnuItemAttach.Checked = Attached;
        }

        #endregion

        #region Callbacks

        private void dummyPulserStatusChangeHandler(object sender, EventArgsStatusChange args)
        {
            // Pulsers, Receivers, and Pulser/Receivers can have status changes but we will only
            // deal with the Pulser Receiver type here.  Also, we will only process changes local
            // to this GUI.

            switch (args.ChangeType)
            {
                default:
                    break;
                case STATUS_CHANGE.PROPERTY_CHANGE:

                    if (!String.IsNullOrWhiteSpace(args.PulserProperty))
                    {
                        try
                        {
                            updateListViewItem(args.PulserProperty);
                        }
                        catch (Exception ex)
                        {
                            StringBuilder sb = new StringBuilder();

                            sb.AppendLine(String.Format("Error processing property {0}: {1}", args.PulserProperty, ex.Message));
                            sb.AppendLine(ex.StackTrace);

                            MessageBox.Show(sb.ToString(), "Pulser Property Error");
                        }
                    }

                    break;

                case STATUS_CHANGE.INSTRUMENT_DISCONNECT:

                    if (m_pulserReceiver != null && args.PulserReceiverId == m_pulserReceiver.Id)
                    {
                        // The field is cleared directly rather than through the PulserReceiver
                        // setter, so neither the menu nor the list view is rebuilt here.
                        m_pulserReceiver = null;
                    }

                    break;
            }
        }
        #endregion

        #region Check Box Event Handlers

        private void cbAttach_MouseClick(object sender, MouseEventArgs e)
        {
            if (!IsShutdown)
            {
                if (m_diaglib.InstrumentDiscoveryEnable)
                {
                    // cbAttach has AutoCheck off, so a click does not toggle it. The requested
                    // state is the opposite of what is currently shown.
                    bool newAttached = !cbAttach.Checked;

                    m_pulserReceiver.InstrumentAttachedOrDetached(newAttached);
                }
                else
                {
                    MessageBox.Show("The library has InstrumentDiscoveryEnable currently set to false, so no " +
                        "instruments can be discovered.",
                        "Discover Enable Off", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void mnuItemAttach_Click(object sender, EventArgs e)
        {
            cbAttach_MouseClick(sender, null);
        }

        private void cbAttach_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Space and Enter are handled like a mouse click, with a null e
            if ((e.KeyChar == ' ') || (e.KeyChar == '\r'))
            {
                cbAttach_MouseClick(sender, null);
                e.Handled = true;
            }
        }

        private void FormPulserReceiver_FormClosed(object sender, FormClosedEventArgs e)
        {
            Shutdown();
        }

        internal bool IsShutdown { get { return m_bShutdown; } }

        internal void Shutdown()
        {
            JalviRoLib tempJSRDotNet = null;
            PulserReceiver_Diag tempPulser = null;

            if (!m_bShutdown)
            {
                // The flag makes repeat calls do nothing. Both close paths, FormClosed and direct
                // callers, end up here.
                m_bShutdown = true;

                // Prevent or monitor out for asynchronous events
                timer1.Stop();

                lock (m_diaglib)
                {
                    tempJSRDotNet = m_diaglib;
                    m_diaglib = null;
                }

                // The form itself is locked: a removal notice may already have cleared the field.
                lock (this)
                {
                    tempPulser = m_pulserReceiver;
                    m_pulserReceiver = null;
                }

                // The references are taken out under their locks, and the library removal runs
                // outside the locks.
                if (tempJSRDotNet != null && tempPulser != null)
                {
                    tempJSRDotNet.RemovePulserReceiver(tempPulser);
                }
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            waitForAsyncComplete();

            // The timer only runs while some highlight is still pending.
            if (!updateListView())
                timer1.Stop();
        }

        #endregion

        #region Mouse Event Handlers
        private void mnuItemSave_Click(object sender, EventArgs e)
        {
            if (m_pulserReceiver != null)
            {
                dlgSaveJson.RestoreDirectory = false;
                dlgLoadJson.FileName = DEFAULT_JSON_FILENAME;
                dlgSaveJson.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                if (dlgSaveJson.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        // The file is written through the pulser receiver. The stored default and
                        // the registry stay unchanged.
                        m_pulserReceiver.SaveDeviceConfig(dlgSaveJson.FileName, false);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, "Error during save: " + ex.Message, "Error During JSON Save",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }

            }
            else
            {
                mnuItemSave.Enabled = false;
            }
        }

        private void mnuItemDefaults_Click(object sender, EventArgs e)
        {
            string home = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            string pathJson = Path.Combine(home, DEFAULT_JSON_FILENAME);
            string backupJson = Path.Combine(home, BACKUP_JSON_FILENAME);

            // Move the default to .bak
            try
            {
                if (File.Exists(pathJson))
                {
                    // File.Move fails when the target exists, so any older backup is deleted
                    // first. After the move, the next start with no stored default falls back to
                    // the pulser's own values.
                    if (File.Exists(backupJson))
                        File.Delete(backupJson);

                    File.Move(pathJson, backupJson);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error during defaults save: " + ex.Message, "Error During Defaults Save", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
            }
        }

        private void mnuItemReloadDefault_Click(object sender, EventArgs e)
        {
            // Change the Instrument to the default
            SelectInstrument(
                m_defaultInstrument,
                m_defaultPulser,
                m_defaultReceiver,
                false);
        }

        private void mnuItemReloadSelected_Click(object sender, EventArgs e)
        {
            // Reload the currently selected instrument
            SelectInstrument(
                m_currentInstrument,
                m_currentPulser,
                m_currentReceiver,
                false);
        }

        private void mnuItemClose_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        #region Instrument Processing

        private string m_currentInstrument = "";
        private string m_currentPulser = "";
        private string m_currentReceiver = "";
        private string m_currentFilename = "";

        private string m_defaultInstrument = "";
        private string m_defaultPulser = "";
        private string m_defaultReceiver = "";
        private string m_defaultFilename = "";

        private void initializeValues()
        {
            //*
            // ** Normally it is the Pulser Receiver Object that invokes this method.
            // ** Towards this end, there is a dependency on certain processing
            // ** to effectively overwrite what may have been read from file.
            // *

            string home = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            string fileName = Path.Combine(home, DEFAULT_JSON_FILENAME);

            try
            {

                // The order matters. The defaults are read first, the instrument list is built
                // next, and then a selection is made. A default file outside the list, such as one
                // outside the module folder, is loaded on its own before it is selected.
                loadDefaultsFromRegistry();

                initializeInstrumentList();

                if (!String.IsNullOrWhiteSpace(m_defaultFilename) &&  !String.IsNullOrWhiteSpace(m_defaultInstrument))
                {
                    if (!m_instruments.ContainsKey(m_defaultInstrument))
                        LoadInstrument(m_defaultFilename);

                    // SelectInstrument throws when the instrument, pulser or receiver cannot be
                    // set. The catch below reports that failure in a message box.
                    SelectInstrument(m_defaultInstrument, m_defaultPulser, m_defaultReceiver, false);
                }
                else if (File.Exists(fileName))
                {
                    // Use the default name

                    LoadInstrument(fileName);
                    // With no stored default, the first pulser and receiver of
                    // SimulatorConfig.json in the module folder are used.
                    this.selectFirstInstrument(fileName);
                }
                else
                {
                    // With no stored default and no default JSON, the pulser keeps its own initial
                    // values.
                    m_pulserReceiver.InitializeValues();
                }

                // This has not been called when initial values were established
                initListView();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error during initialize: " + ex.Message, "Error During Initialize", MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
            }
        }

        private FormDeviceSelector devSel = null;
        
        private void setInstrumentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (devSel == null)
            {
                // Defer the setting of the Selection and the Show
                devSel = new FormDeviceSelector(this);
                // The selector is created once and receives the key collection. Later additions
                // and removals reach it through AddInstrument and RemoveInstrument.
                devSel.InstrumentList = m_instruments.Keys;
            }

            devSel.SelectedInstrument = m_currentInstrument;
            devSel.SelectedPulser = m_currentPulser;
            devSel.SelectedReceiver = m_currentReceiver;

            devSel.ShowDialog(this);
        }

        private bool initializeInstrumentList()
        {
            bool rtn = false;

            Assembly thisAssembly = Assembly.GetExecutingAssembly();

            DeviceConfigStorage dcs = null;

            m_instruments.Clear();

            foreach (string s in thisAssembly.GetManifestResourceNames())
            {
                dcs = loadJsonManifestResource(thisAssembly, s);

                if (dcs != null)
                {
                    addInstrument(s, dcs);
                    
                }
            }
            

            // Now get the JSON Files in the same directory as this module
            string home = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            // Bundled resources are added before files. A file whose name clashes with a resource
            // therefore gets a numbered suffix rather than replacing it.
            IEnumerable<string> jsonFiles = Directory.EnumerateFiles(home, "*.json");

            if (jsonFiles.Count() > 0)
            {
                foreach (string filename in jsonFiles)
                {
                    dcs = loadJsonFile(filename);

                    if (dcs != null)
                    {
                        addInstrument(filename, dcs);
                    }
                }
            }

            rtn = m_instruments.Count > 0;

            return rtn;
        }

        
        

        private DeviceConfigStorage loadJsonManifestResource (Assembly assembly, string rsrcName)
        {
            StreamReader sr = null;
            DeviceConfigStorage dcs = null;
            String simpleRsrcType = "";

            if (!String.IsNullOrWhiteSpace(rsrcName) && rsrcName.ToUpper().EndsWith(".JSON"))
            {

                try
                {
                    // Handle the stream from file system

                    ManifestResourceInfo mri = assembly.GetManifestResourceInfo(rsrcName);

                    // A linked resource has a file name and is read from disk. Otherwise the
                    // resource is embedded and is read from the assembly stream.
                    if (mri != null && mri.FileName != null)
                    {
                        simpleRsrcType = Path.GetFileName(mri.FileName);
                        sr = new StreamReader(mri.FileName, true);
                    }
                    else
                    {
                        // Handle the embedded resource from Assembly

                        sr = new StreamReader(assembly.GetManifestResourceStream(rsrcName));

                        // The embedded resource name carries the namespace prefix; keep only the
                        // last two dotted parts for display.

                        String[] substrStrays = rsrcName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                        if (substrStrays.Length > 2)
                        {
                            // A name with more than two dotted parts is cut to its last two. For
                            // example, "JalviRo.Configs.Foo.json" becomes "Foo.json".
                            simpleRsrcType = String.Join(".", substrStrays, substrStrays.Length - 2, 2);
                        }
                        else
                        {
                            simpleRsrcType = rsrcName;
                        }
                    }

                    if (sr != null)
                    {
                        // The resource file name, or the last two dotted parts of the resource
                        // name, serves as the display name when the JSON gives none.
                        dcs = DeviceConfigStorage.LoadValuesFromJson(sr);

                        if (dcs != null && String.IsNullOrWhiteSpace(dcs.DisplayName))
                        {
                            dcs.DisplayName = simpleRsrcType;
                        }
                    }
                }

                catch (Exception ex)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("Error parsing JSON Resource file");
                    sb.AppendLine("NAME: " + rsrcName);
                    
                    if (ex.InnerException != null)
                        sb.AppendLine("ERROR: " + ex.InnerException.Message);
                    else
                        sb.AppendLine("ERROR: " + ex.Message);

                    // A resource that fails to parse is reported and skipped, and null is
                    // returned.
                    MessageBox.Show(this, sb.ToString(), "Error during Load", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }

            return dcs;
        }

        private DeviceConfigStorage loadJsonFile (String filename)
        {
            DeviceConfigStorage dcs = null;

            if (!String.IsNullOrWhiteSpace(filename) && filename.ToUpper().EndsWith(".JSON"))
            {
                try
                {
                    dcs = DeviceConfigStorage.LoadValuesFromJson(filename);

                    if (dcs != null && String.IsNullOrWhiteSpace(dcs.DisplayName))
                        dcs.DisplayName = Path.GetFileName(filename);
                }

                catch (Exception ex)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("Error parsing JSON file");
                    sb.AppendLine("PATH: " + filename);

                    if (ex.InnerException != null)
                        sb.AppendLine("ERROR: " + ex.InnerException.Message);
                    else
                        sb.AppendLine("ERROR: " + ex.Message);


                    // A file that fails to parse is reported and skipped. The inner exception's
                    // message is preferred when there is one.
                    MessageBox.Show(this, sb.ToString(), "Error during Load", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }

            return dcs;
        }

        private void addInstrument(String path, DeviceConfigStorage config)
        {
            String fullName = "";
            String modelNumber = "";
            String displayName = "";
            int dupeCount = 1;

            Trace.Assert(!String.IsNullOrWhiteSpace(path));
            Trace.Assert(config != null);

            if (!String.IsNullOrWhiteSpace(config.ModelNumber))
            {
                modelNumber = config.ModelNumber;
            }
            else
            {
                modelNumber = Path.GetFileNameWithoutExtension(path);
            }

            if (!String.IsNullOrWhiteSpace(config.DisplayName))
            {
                displayName = config.DisplayName;
            }
            else
            {
                displayName = Path.GetFileName(path);
            }

            // The key shown to users is "model (display)". The model comes from the config, or
            // else from the file name without its extension. The display part comes from the
            // config, or else from the file name.
            fullName = String.Format("{0} ({1})", modelNumber, displayName);

            // If the instrument already exists...
            while (m_instruments.ContainsKey(fullName))
            {
                // The same source path under the same name replaces the older entry, and the
                // selector drops it before it is added again. A different path gets a numbered
                // suffix until the name is free. For example, "M100 (Foo.json)" becomes "M100_1
                // (Foo.json)", then "M100_2 (Foo.json)".
                if (path == m_instruments[fullName].Key)
                {
                    // If the paths are the same, we want to REPLACE, not add...

                    // Restore the config if it was null.
                    if (config == null)
                        config = m_instruments[fullName].Value;

                    // Remove the prior entry...
                    m_instruments.Remove(fullName);
                    
                    // Update the Selector
                    if (devSel != null)
                    {
                        devSel.RemoveInstrument(fullName);
                    }

                    break;
                }
                else
                {
                    // Modify the name to make it unique, and keep trying if needed
                    fullName = String.Format("{0}_{2} ({1})", modelNumber, displayName, dupeCount++);
                }
            }

            // The entry keeps the source path, a resource name or a file path, so the instrument
            // can be reloaded and stored as the default file.
            KeyValuePair<String, DeviceConfigStorage> kp = new KeyValuePair<string, DeviceConfigStorage>(path, config);

            m_instruments.Add(fullName, kp);

            if (devSel != null )
            {
                devSel.AddInstrument(fullName);
            }
        }

        private DeviceConfigStorage getInstrument (String stgInstrument)
        {
            DeviceConfigStorage dcs = null;

            if (m_instruments.ContainsKey(stgInstrument))
            {
                dcs = m_instruments[stgInstrument].Value;
            }

            return dcs;
        }

        public bool LoadInstrument (string path)
        {
            DeviceConfigStorage dcs = null;
            Assembly assembly = Assembly.GetExecutingAssembly();

            bool retval = false;

            if (!String.IsNullOrWhiteSpace(path))
            {
                // Paths that match a manifest resource name load from the assembly. Anything else
                // is treated as a file path, which is why resource names and file paths share the
                // instrument key space.
                if (assembly.GetManifestResourceNames().Contains(path))
                {
                    dcs = loadJsonManifestResource(assembly, path);
                }
                else
                {
                    dcs = loadJsonFile(path);
                }

                if (dcs != null)
                {
                    this.addInstrument(path, dcs);
                    retval = true;
                }
            }

            return retval;
        }

        public String GetInstrumentFilename(String stgInstrument)
        {
            String pathname = null;

            if (m_instruments.ContainsKey(stgInstrument))
            {
                pathname = m_instruments[stgInstrument].Key;
            }

            return pathname;
        }

        public String[] GetInstrumentPulserNames(String stgInstrument)
        {
            DeviceConfigStorage dcs = getInstrument(stgInstrument);

            if (dcs != null)
            {
                return dcs.GetPulserNames();
            }

            return new string[] { };
        }

        public String[] GetInstrumentReceiverNames(String stgInstrument)
        {
            DeviceConfigStorage dcs = getInstrument(stgInstrument);

            if (dcs != null)
            {
                return dcs.GetReceiverNames();
            }

            return new string[] { };
        }

        public bool IsDefault(String stgInstrument, String stgPulser, String stgReceiver)
        {
            // A match needs all three names to be equal to the stored default.
            return stgInstrument == m_defaultInstrument && stgPulser == m_defaultPulser && stgReceiver == m_defaultReceiver;
        }

        // Searchs the Instrument Dictionary by path (fullPathName).  Returns NULL if not found.
        internal DeviceConfigStorage getInstrumentFromPath(String stgPath)
        {
            DeviceConfigStorage deviceStore = null;

            if (!String.IsNullOrWhiteSpace(stgPath))
            {
                // Scans all entries by source path. Returns null when no path matches or the path
                // is blank.
                foreach (KeyValuePair<String, DeviceConfigStorage> kp in m_instruments.Values)
                {
                    if (kp.Key == stgPath)
                        deviceStore = kp.Value;
                }
            }

            return deviceStore;
        }

        internal bool selectInstrument(DeviceConfig device, bool bSetDefault=false)
        {
            bool retval = false;

            // The list view is rebuilt and the defaults updated only after the pulser receiver has
            // accepted the device.
            if (device != null && device.Pulser != null && device.Receiver != null && m_pulserReceiver.SetPulserReceiver(device))
            {
                lblInstrument.Text = device.ToString();
                
                initListView();
                updateDefaults(bSetDefault);

                retval = true;
            }

            return retval;
        }

        internal bool selectFirstInstrument(String stgPath)
        {
            DeviceConfigStorage devStore = getInstrumentFromPath(stgPath);
            DeviceConfig devConfig = null;
            bool bSucceed = false;

            if (devStore != null)
            {
                // A storage with pulser and receiver lists uses the first of each. A storage
                // without lists is itself the device config. A null devConfig makes
                // selectInstrument return false.
                if (devStore.Pulsers != null && devStore.Pulsers.Count > 0 && devStore.Receivers != null && devStore.Receivers.Count > 0)
                    devConfig = devStore.GetDevice(devStore.Pulsers[0].ModelNumber, devStore.Receivers[0].ModelNumber);
                else if (devStore.Pulser != null && devStore.Receiver != null)
                    devConfig = devStore;

                bSucceed = selectInstrument(devConfig);
            }
          
            return bSucceed;
        }

        public void SelectInstrument(String stgInstrument, String stgPulser, String stgReceiver, bool bSetDefault)
        {
            String stgFailReason = "Pulser/Receiver not found or not intialized";
        
            try
            {
                DeviceConfigStorage store = getInstrument(stgInstrument);

                if (store != null)
                {
                    // The current fields are set before the device is applied, so they change even
                    // when the set fails.
                    m_currentInstrument = stgInstrument;
                    m_currentPulser = stgPulser;
                    m_currentReceiver = stgReceiver;
                    m_currentFilename = GetInstrumentFilename(stgInstrument);

                    DeviceConfig device = store.GetDevice(stgPulser, stgReceiver);

                    if (selectInstrument(device, bSetDefault))
                    {
                        stgFailReason = String.Empty;
                    }
                    else
                    {
                        stgFailReason = "Set Pulser/Receiver failed";
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure while looking up or applying the device is wrapped as a simulator
                // error, with the original kept as the inner exception.
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_FAILED, ex.Message, ex);
            }

            if (!String.IsNullOrWhiteSpace(stgFailReason))
            {
                // This throw sits outside the try, so a not-found result is not rewrapped as a
                // general simulator error. A missing instrument leaves the initial reason in
                // place.
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_NOT_FOUND, stgFailReason);
            }
        }

        protected void loadDefaultsFromRegistry()
        {
            // Note:  The access restrictions in here use the native key path to avoid 
            //        "Key NOT Found" conditions.
            try
            {
                // CreateSubKey opens an existing subkey or creates a missing one. The company and
                // product keys therefore always exist after this, and a missing value reads as
                // empty.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(CU_KEY, true);
                RegistryKey company = key.CreateSubKey(CU_COMPANY_KEY);
                RegistryKey product = company.CreateSubKey(CU_PRODUCT_KEY);

                m_defaultInstrument = String.Empty;
                m_defaultPulser = String.Empty;
                m_defaultReceiver = String.Empty;

                // This is intended to be a single string with the three key addresses:
                // modelNumber|pulserName|receiverName
                String degenerateDevice = product.GetValue(CU_SIM_DEVICE, String.Empty) as String;

                m_defaultFilename = product.GetValue(CU_SIM_FILE, String.Empty) as String;

                if (!String.IsNullOrWhiteSpace(degenerateDevice))
                {
                    // The stored value must split into exactly three parts: instrument, pulser and
                    // receiver. Any other count, including a name that contains '|', leaves the
                    // defaults empty.
                    string[] degens = degenerateDevice.Split(new char[] { '|' });

                    if (degens.Length == 3)
                    {
                        m_defaultInstrument = degens[0];
                        m_defaultPulser = degens[1];
                        m_defaultReceiver = degens[2];
                    }
                }

                // Current selection starts as the stored default, so Reload before any other
                // selection reloads the default.
                m_currentInstrument = m_defaultInstrument;
                m_currentPulser = m_defaultPulser;
                m_currentReceiver = m_defaultReceiver;
                m_currentFilename = m_defaultFilename;
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Error loading defaults from registry");
                sb.AppendLine(ex.Message);

                MessageBox.Show(this, sb.ToString(), "Error Loading from Registry", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected void saveDefaultsToRegistry()
        {
            // Note:  This Version of Microsoft Registry does NOT auto-create keys.

            // Note:  The access restrictions in here use the native key path to avoid 
            //        "Key NOT Found" conditions.
            try
            {
                // This is intended to be a single string with the three key addresses:
                // modelNumber|pulserName|receiverName
                string degenerateStr = String.Format("{0}|{1}|{2}",
                    m_defaultInstrument,
                    m_defaultPulser,
                    m_defaultReceiver);


                RegistryKey key = Registry.CurrentUser.OpenSubKey(CU_KEY, true);

                // Create the keys if they don't already exist.
                RegistryKey company = key.CreateSubKey(CU_COMPANY_KEY);
                RegistryKey product = company.CreateSubKey(CU_PRODUCT_KEY);

                product.SetValue(CU_SIM_DEVICE, degenerateStr, RegistryValueKind.String);
                // The file path is stored separately, so a default instrument can be reloaded even
                // when its file is not in the module folder.
                product.SetValue(CU_SIM_FILE, m_defaultFilename, RegistryValueKind.String);
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Error saving defaults to registry");
                sb.AppendLine(ex.Message);

                MessageBox.Show(this, sb.ToString(), "Error Saving to Registry", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected void updateDefaults(bool saveDefaults)
        {
            // Defaults are written when a save is asked for, or when no default instrument or file
            // is known yet. The first successful selection therefore becomes the stored default.
            if (saveDefaults || String.IsNullOrWhiteSpace (m_defaultInstrument) || String.IsNullOrWhiteSpace(m_defaultFilename))
            {
                m_defaultInstrument = m_currentInstrument;
                m_defaultPulser = m_currentPulser;
                m_defaultReceiver = m_currentReceiver;
                m_defaultFilename = m_currentFilename;

                // The registry is written only when the default actually changes.
                saveDefaultsToRegistry();
            }
        }
        #endregion
    }
}

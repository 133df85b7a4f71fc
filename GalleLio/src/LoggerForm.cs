/*
 * Collects log lines from any thread and shows them in a list box, optionally mirroring them to a
 * file. AddLine enqueues entries under a lock into a bounded queue; a UI timer, ticking every 250
 * ms, drains that queue into the list through postLine, which also writes to the open log file.
 * The combo box and the context menu both change the level through setLogLevel, which keeps the
 * shared JSRDotNET_Logger level and both controls in step. A user close hides the form through the
 * parent instead of destroying it, unless CloseLogWindow ran first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Text;
using System.Drawing;

using ValroLio;
using Newtonsoft.Json.Linq;

using static ValroLio.JSRDotNET_Logger;

namespace GalleLio
{
    public partial class LoggerForm : Form
    {
        /// <summary>
        /// Queue bound: once more than 1024 lines are waiting, the oldest are dropped until 1014
        /// remain, so a trim happens every ten or so lines rather than on every add.
        /// </summary>
        private const int QUEUE_SIZE = 1024;
        private const int QUEUE_HYSTERESIS = 10;
        private const int QUEUE_PROCESSS_SIZE = 50;


        /// <summary>
        /// List bound, same idea: past 100000 rows the oldest are removed until 99950 remain.
        /// </summary>
        private const int LIST_SIZE = 100000;
        private const int LIST_HYSTERESIS = 50;

        /// <summary>
        /// Shared between producer threads (AddLine) and the UI timer; every enqueue and dequeue
        /// locks on this queue itself.
        /// </summary>
        protected Queue<LogLine> m_queuedLines;

        protected Form1 m_parentForm;
        private bool timerRunning;

        /// <summary>
        /// Only this form's copy of the level; the controls are first selected from the global
        /// JSRDotNET_Logger.LogLevel, not from this field.
        /// </summary>
        protected LOGLEVEL m_logLevel = LOGLEVEL.LOGLEVEL_FORCE;

        protected string m_sLogFilePath;
        protected StreamWriter m_logWriter;
        /// <summary>
        /// While true the timer tick does not drain the queue; set in the constructor and cleared
        /// in LoggerForm_Load.
        /// </summary>
        protected bool m_bLogPaused;
        /// <summary>
        /// Once set by CloseLogWindow, AddLine drops every entry and FormClosing no longer cancels
        /// the close.
        /// </summary>
        protected bool m_bIsClosing;

        /// <summary>
        /// Gap between form width and label width, measured after InitializeComponent; Resize keeps
        /// the label at form width minus this gap.
        /// </summary>
        protected int m_nLabelPadding;

        protected StringBuilder m_sbuilder;
        protected BackgroundWorker m_bgWorker;

        /// <summary>
        /// Wraps an enum value so the combo box shows its name through ToString and the selection
        /// can be mapped back to the level.
        /// </summary>
        protected class LogLevelItem
        {
            public LogLevelItem(LOGLEVEL level)
            {
                LogLevel = level;
            }
            public LOGLEVEL LogLevel { get; set; }
            public int Value { get { return (int)LogLevel; } }
            public string Text { get { return LogLevel.ToString(); } }

            public override string ToString()
            {
                return Text;
            }
        }

        public LOGLEVEL LogLevel
        {
            get
            {
                return m_logLevel;
            }
            set
            {
                // Setting the property has the same effects as a user choice: a notice line, the
                // global level, and both controls.
                setLogLevel(value);
            } 
        }

        //----------

        public LoggerForm(Form1 parent)
        {
            m_parentForm = parent;
            m_queuedLines = new Queue<LogLine>();

            m_logWriter = null;
            m_sLogFilePath = "";
            m_bIsClosing = false;
            // Paused until Load so no tick drains the queue before the form is ready.
            pauseLogUpdates();

            m_sbuilder = new StringBuilder();
            timerRunning = false;
            m_bgWorker = new BackgroundWorker();

            InitializeComponent();

            // Must follow InitializeComponent, since it reads control sizes; initLogLevel likewise
            // fills controls that must already exist.
            m_nLabelPadding = this.Width - lblLogFile.Width;


            initLogLevel();
        }


        //------------------------------
        //  Internal Methods
        //------------------------------

        public void CloseLogWindow()
        {
            // Stops the timer, so lines still queued are never shown, and marks the form so the
            // next close goes through.
            startTimer(false);
            m_bIsClosing = true;
        }

        //------------------------------------
        //  Add Line
        //------------------------------------
        public void AddLine(string text, LOGLEVEL level = LOGLEVEL.LOGLEVEL_FORCE)
        {
            // Wraps plain text as a LogLine with empty strings for its last two fields.
            AddLine(new LogLine(text, level, "", ""));
        }

        public void AddLine(LogLine entry)
        {
            // Only OFF entries and blank text are filtered here; other levels are queued whatever
            // the current log level.
            if (!m_bIsClosing &&
                entry.Level != LOGLEVEL.LOGLEVEL_OFF &&
                !string.IsNullOrWhiteSpace(entry.Text))
            {
                lock (m_queuedLines)
                {
                    m_queuedLines.Enqueue(entry);

                    // Example: the 1025th waiting entry triggers the trim, and eleven oldest
                    // entries are dequeued to leave 1014.
                    if (m_queuedLines.Count > QUEUE_SIZE)
                    {
                        while (m_queuedLines.Count > QUEUE_SIZE - QUEUE_HYSTERESIS)
                        {
                            m_queuedLines.Dequeue();
                        }
                    }
                }
            }
        }

        //-------------------------------------
        //  Logging Control
        //-------------------------------------

        protected void initLogLevel()
        {
            cbBoxLogLevel.Items.Clear();
            logLevelToolStripMenuItem.DropDownItems.Clear();

            LogLevelItem item;

            // Adds one combo item and one menu item per enum value; the menu item's text is the
            // enum name, which logLevelToolStripMenuItem_Click parses back.
            foreach (LOGLEVEL level in Enum.GetValues(typeof(JSRDotNET_Logger.LOGLEVEL)))
            {
                item = new LogLevelItem(level);
                cbBoxLogLevel.Items.Add(item);
                if (level == JSRDotNET_Logger.LogLevel)
                {
                    cbBoxLogLevel.SelectedItem = item;
                }

                logLevelToolStripMenuItem.DropDownItems.Add(item.Text, null, logLevelToolStripMenuItem_Click);
            }
        }
        protected void setLogLevel(LOGLEVEL level)
        {
            // postLine writes straight to the list and file, bypassing the queue, so the notice
            // appears at once and before the level changes.
            postLine(String.Format("* LOG LEVEL CHANGED TO {0}: {1} ", level.ToString(), DateTime.Now.ToString()));

            JSRDotNET_Logger.LogLevel = level;
            m_logLevel = level;

            updateLogLevelDropDown(level);
            updateLogLevelMenu(level);
        }
        protected void updateLogLevelDropDown(LOGLEVEL level)
        {
            foreach (object item in cbBoxLogLevel.Items)
            {
                LogLevelItem llItem = item as LogLevelItem;
                if (llItem != null && llItem.LogLevel == level)
                {
                    cbBoxLogLevel.SelectedItem = llItem;
                    break;
                }
            }
        }
        protected void updateLogLevelMenu(LOGLEVEL level)
        {
            foreach (ToolStripMenuItem item in logLevelToolStripMenuItem.DropDownItems)
            {
                // Menu items are matched by their text, so exactly the item named after the level
                // ends up checked.
                item.Checked = item.Text == level.ToString();
            }
        }

        //-------------------------------------
        //  Log File Handling
        //-------------------------------------
        protected void pauseLogUpdates()
        {
            m_bLogPaused = true;
        }
        protected void resumeLogUpdates()
        {
            m_bLogPaused = false;
        }
        /// <summary>
        /// Asks for a file name, proposing "jsrcp_" plus the current time as yyyyMMdd_HHmm; returns
        /// true only when the user confirmed and the file was created.
        /// </summary>
        protected bool openLogFile()
        {
            bool bResult = false;

            DateTime now = DateTime.Now;

            dlgSaveLog.FileName = "jsrcp_" + now.ToString("yyyyMMdd_HHmm");
            dlgSaveLog.DefaultExt = "log";
            dlgSaveLog.AddExtension = true;

            DialogResult selection = dlgSaveLog.ShowDialog(this);
           

            if (selection == DialogResult.OK && !String.IsNullOrWhiteSpace(dlgSaveLog.FileName.Trim()))
            {
                try
                {
                    m_sLogFilePath = dlgSaveLog.FileName.Trim();

                    // FileMode.Create overwrites an existing file; FileShare.Read lets other
                    // programs read it while it is open.
                    m_logWriter = new StreamWriter(File.Open(m_sLogFilePath, FileMode.Create, FileAccess.Write, FileShare.Read));
                    // The chosen folder becomes the starting folder for the next save dialog.
                    dlgSaveLog.InitialDirectory = Path.GetDirectoryName(m_sLogFilePath);

                    pauseLogUpdates();
                    // Header first, then every row already in the list, so the file starts with
                    // the whole current backlog.
                    writeLogFileStatus("Log File Opened");
                    foreach (object item in lbLogger.Items)
                    {
                        string entry = item.ToString();
                        if (!String.IsNullOrWhiteSpace(entry)) m_logWriter.WriteLine(entry);
                    }

                    // Auto-flush is turned on only after the backlog, so the backlog is buffered
                    // and later single lines reach disk as they are written.
                    m_logWriter.AutoFlush = true;

                    resumeLogUpdates();
                    bResult = true;
                }
                catch (Exception ex)
                {
                    // closeLogFile resets the writer and path whether or not the file was created;
                    // the exception text then lands in the list.
                    closeLogFile();
                    MessageBox.Show(this, "Unable to open log file", "Log Save Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    postLine(ex.Message);
                    resumeLogUpdates();

                }
            }

            return bResult;
        }
        /// <summary>
        /// Writes a closing status into the file before closing it; with no file open it only
        /// resets the writer and path.
        /// </summary>
        protected void closeLogFile()
        {
            if (m_logWriter != null)
            {
                writeLogFileStatus("Log File Closed");
                m_logWriter.Close();
            }

            m_logWriter = null;
            m_sLogFilePath = "";


        }
        //-------------------------------------
        //  UI Updating
        //-------------------------------------
        protected void updateLogStatus()
        {
            // Exactly one of the two menu items is shown, and the button text reflects the same
            // state.
            bool isOpen = !(m_logWriter == null);

            saveLogToolStripMenuItem.Visible = !isOpen;
            saveLogToolStripMenuItem.Enabled = !isOpen;
            closeLogToolStripMenuItem.Visible = isOpen;
            closeLogToolStripMenuItem.Enabled = isOpen;

            if (isOpen)
            {
                btnSaveLog.Text = "Close Log File";

                lblLogFile.Text = leftTrimPath(m_sLogFilePath, lblLogFile);

            }
            else
            {
                btnSaveLog.Text = "Save Log File";
                lblLogFile.Text = "";
            }
        }

        /// <summary>
        /// Cuts characters from the start of the text until it fits the label, then prefixes "...";
        /// the ellipsis width is deducted from the budget once, on the first cut. The width limit
        /// is MaximumSize.Width when set, otherwise the label's current width. Example: a path
        /// wider than a 486 pixel label loses leading characters one at a time until the rest fits
        /// in 486 minus the width of "...".
        /// </summary>
        protected string leftTrimPath(string text, Label label)
        {
            int maxWidth = label.MaximumSize.Width == 0 ? label.Width : label.MaximumSize.Width;
            string sNewText = text;
            bool bAddDots = false;

            while (TextRenderer.MeasureText(sNewText, label.Font).Width > maxWidth)
            {
                sNewText = sNewText.Substring(1);
                if (!bAddDots)
                {
                    bAddDots = true;
                    maxWidth -= TextRenderer.MeasureText("...", label.Font).Width;
                }
            }

            if (bAddDots) sNewText = "..." + sNewText;

            return sNewText;

        }

        /// <summary>
        /// The separators go only to the file; the clear notice goes to both the emptied list and
        /// the file.
        /// </summary>
        protected void clearLog()
        {
            lbLogger.Items.Clear();
            writeLogFileSeparator();
            postLine("* LOG CLEARED: " + DateTime.Now.ToString());
            writeLogFileSeparator();
        }

        /// <summary>
        /// Trailing whitespace is trimmed and blank text skipped; it touches the list box, so it
        /// must run on the UI thread.
        /// </summary>
        protected void postLine(string text)
        {
            if (!String.IsNullOrWhiteSpace(text))
            {
                string temp = text.TrimEnd();

                lbLogger.Items.Add(temp);
                if (m_logWriter != null)
                {
                    m_logWriter.WriteLine(temp);
                }
            }
        }
        /// <summary>
        /// Writes nothing unless a file is open; its lines also appear in the list through
        /// postLine.
        /// </summary>
        protected void writeLogFileStatus(string message)
        {
            if (m_logWriter != null)
            {
                writeLogFileSeparator();
                postLine("* " + message + ": " + DateTime.Now.ToString());
                postLine("* Log File Path: " + m_sLogFilePath.TrimEnd());
                writeLogFileSeparator();
            }
        }
        protected void writeLogFileSeparator()
        {
            if (m_logWriter != null)
            {
                m_logWriter.WriteLine("--------------------------------------------------------------------------------");
            }
        }

        //--------------------------------------------
        //  Timer Methods
        //--------------------------------------------
        protected void startTimer_int(bool enabled)
        {
            // Keeps timerRunning matching the timer's own enabled state.
            updateTimer.Enabled = enabled;
            timerRunning = enabled;
            if (enabled)
            {
                updateTimer.Start();
            }
            else
            {
                updateTimer.Stop();
            }
        }

        protected void startTimer(bool enabled)
        {
            // Calls from another thread are posted to the UI thread with BeginInvoke and run
            // later.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<bool>(startTimer), enabled);
            }
            else
            {
                // Changing the pause button fires cbPause_CheckedChanged, which also sets the
                // timer and swaps the button icon.
                cbPause.Checked = !enabled;
                startTimer_int(enabled);
            }
        }

        //--------------------------------------
        // Misc
        //--------------------------------------

        private void copySelectedValuesToClipboard()
        {
            // List rows are strings added by postLine, so the cast holds; each selected row
            // becomes one line of text.
            var builder = new StringBuilder(1024 * 1024, int.MaxValue);
            foreach (var item in lbLogger.SelectedItems)
            {
                builder.AppendLine((string)item);
            }
            Clipboard.SetData(DataFormats.Text, builder.ToString());
        }
        //---------------------------------------
        //  Form
        //---------------------------------------
        private void LoggerForm_Load(object sender, EventArgs e)
        {
            // The save dialog starts in the user's documents folder until a file has been saved.
            dlgSaveLog.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            resumeLogUpdates();
            updateLogStatus();
        }

        private void LoggerForm_Resize(object sender, EventArgs e)
        {
            lblLogFile.Width = this.Width - m_nLabelPadding;
            updateLogStatus();
        }

        private void LoggerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close only hides the form: the timer stops, the file is closed and the parent
            // hides it. Other close reasons, or a close after CloseLogWindow, proceed normally.
            if (!m_bIsClosing && e.CloseReason == CloseReason.UserClosing)
            {
                startTimer_int(false);
                e.Cancel = true;
                m_parentForm.HideLogForm();

                closeLogFile();

                updateLogStatus();
            }
        }

        //---------------------------------------
        //  Controls
        //---------------------------------------
        private void LoggerForm_VisibleChanged(object sender, EventArgs e)
        {
            // Showing the form starts draining; hiding it stops the timer and sets the pause
            // button.
            startTimer(Visible);
        }

        protected void updateTimer_Tick(object sender, EventArgs e)
        {

            // Count is read outside the lock only as a quick check; the drain itself happens under
            // the lock.
            if (!m_bLogPaused && m_queuedLines.Count > 0)
            {
                // Saved so the view can stay on the same lines when scroll lock is on.
                int nTopIndex = lbLogger.TopIndex;

                lbLogger.BeginUpdate();
                lock (m_queuedLines)
                {
                    while (m_queuedLines.Count > 0)
                    {
                        postLine(m_queuedLines.Dequeue().Text);
                    }
                }

                if (lbLogger.Items.Count > LIST_SIZE)
                {
                    while (lbLogger.Items.Count > LIST_SIZE - LIST_HYSTERESIS)
                    {
                        lbLogger.Items.RemoveAt(0);
                        // Each removed top row shifts the rest up by one, so the saved index
                        // follows it.
                        nTopIndex--;
                    }
                }

                if (!cbScroll.Checked)
                {
                    // Without scroll lock the view jumps to the newest line.
                    lbLogger.TopIndex = lbLogger.Items.Count - 1;
                }
                else
                {
                    lbLogger.TopIndex = nTopIndex;
                }

                lbLogger.EndUpdate();
            }



        }

        private void lbLogger_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender != lbLogger)
            {
                return;
            }

            // Ctrl+C copies the selected rows; other keys keep their default list box behavior.
            if (e.Control && e.KeyCode == Keys.C)
            {
                copySelectedValuesToClipboard();
            }
        }

        private void btnSaveLog_Click(object sender, EventArgs e)
        {
            if (m_logWriter != null)
            {
                closeLogFile();
            }
            else
            {
                openLogFile();
            }

            updateLogStatus();
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            clearLog();
        }

        private void cbPause_CheckedChanged(object sender, EventArgs e)
        {
            // Image 1 shows the checked state. While paused the queue keeps filling, and once past
            // its bound the oldest lines are lost.
            cbPause.ImageIndex = cbPause.Checked ? 1 : 0;
            startTimer_int(!cbPause.Checked);
        }

        private void cbScroll_CheckedChanged(object sender, EventArgs e)
        {
            cbScroll.ImageIndex = cbScroll.Checked ? 1 : 0;
        }

        private void cbBoxLogLevel_SelectionChangeCommitted(object sender, EventArgs e)
        {
            LogLevelItem item = cbBoxLogLevel.SelectedItem as LogLevelItem;
            if (item != null)
            {
                // SelectionChangeCommitted fires only for user choices, so setting SelectedItem
                // from code does not loop back here.
                setLogLevel(item.LogLevel);
            }
        }

        private void saveLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            openLogFile();
            updateLogStatus();
        }

        private void closeLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            closeLogFile();
            updateLogStatus();
        }

        private void clearLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            clearLog();
        }

        private void logLevelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The parent "Log Level" item also uses this handler; its text does not parse as a
            // level, so clicking it changes nothing.
            LOGLEVEL level = LOGLEVEL.LOGLEVEL_OFF;
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem != null && Enum.TryParse<LOGLEVEL>(menuItem.Text, out level))
            {
                setLogLevel(level);
            }
        }

        internal void showFactoryWindow(bool bShow)
        {
            checkBoxFactoryWindow.Visible = bShow;

            if (!bShow)
            {
                // Unchecking fires checkBoxFactoryWindow_CheckedChanged, which closes the factory
                // window if one is open.
                checkBoxFactoryWindow.Checked = false;
            }
        }

        private void checkBoxFactoryWindow_CheckedChanged(object sender, EventArgs e)
        {
            bool bPassedRequirements = true;

            if (checkBoxFactoryWindow.Checked)
            {
                try
                {
                    // Read only as a test: any exception is taken to mean no device is selected.
                    var pulserSettings = m_parentForm.m_jsrManager.PulserSettings;
                }
                catch (Exception)
                {
                    MessageBox.Show("Cannot display factory window because no device is selected");
                    bPassedRequirements = false;
                }
                if (bPassedRequirements)
                {
                    // Creates and shows the window only when the parent has none yet.
                    if (m_parentForm.m_formFactoryWindow == null)
                    {
                        m_parentForm.m_formFactoryWindow = new FormFactoryWindow(m_parentForm);
                        m_parentForm.m_formFactoryWindow.Show();
                    }
                }
            }
            else
            {
                if (m_parentForm.m_formFactoryWindow != null)
                {
                    m_parentForm.m_formFactoryWindow.Close();
                }
            }
        }


    }
}

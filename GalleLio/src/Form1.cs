/*
 * Main control-panel window for pulser/receiver instruments. The constructor sets the logging
 * levels and logger callback, reads saved options from the registry, and moves the logger and main
 * windows back into the working area when the saved positions are off-screen. Form1_Load sets the
 * desired manager state to RUNNING and starts timer1. LoadPluginsAndStart finds the plugins folder
 * and creates the manager, then loads, filters and configures plugins before turning on discovery
 * in a background task. Helpers flatten exceptions into strings, owner-draw the instrument list,
 * marshal toasts onto the UI thread and read OS and framework names for the startup log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.IO;
using System.Windows.Forms;
using ValroLio;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Linq;
using System.Drawing.Printing;
using Microsoft.Win32;

namespace GalleLio
{
  public partial class Form1 : Form
  {
    #region Constants
    /// <summary>
    /// Default Log level initial value for SPSW/CP.
    /// </summary>
    private const JSRDotNET_Logger.LOGLEVEL DEFAULT_LOG_LEVEL = JSRDotNET_Logger.LOGLEVEL.ERROR | JSRDotNET_Logger.LOGLEVEL.SIGNIFICANT | JSRDotNET_Logger.LOGLEVEL.INFO | JSRDotNET_Logger.LOGLEVEL.EXCEPTION;

    /// <summary>
    /// Diagnostic Plugin identifier
    /// </summary>
    private const string DIAG_PLUGIN_NAME = "JalviRoLib";

    /// <summary>
    /// DPR Plugin identifier
    /// </summary>
    private const string DPR_PLUGIN_NAME = "ZALRAVEXDotNET_DPR";

    /// <summary>
    /// Command Line Option switch that causes error boxes to be displayed.
    /// (If not given, error boxes will be withheld.)
    /// </summary>
    private const string CMD_LINE_OPT_SHOW_ERROR_DIALOGS = "ShowErrorBoxes";
    #endregion

    #region Private Data
    /// <summary>
    /// The custom plugins.
    /// </summary>
    private List<CustomPlugin> customPlugins;
    #endregion

    #region Important Members
    /// <summary>
    /// The JSRDotNET Manager.
    /// </summary>
    internal ZALRAVEXDotNETManager m_jsrManager;
    
    /// <summary>
    /// The most recently requested desired manager state.
    /// </summary>
    private ZALRAVEXDotNETManager.MANAGER_STATE m_desiredManagerState;

    /// <summary>
    /// A guard against the Form1.Timer1 changing some control box which raises an SelectionChanged event,
    /// Timer1 needs no kind of notification that this Form1 variable is being adjusted.
    /// </summary>
    private int m_iInTimerTick;

    /// <summary>
    /// A guard against this Form1 changing some control box which raises an SelectionChanged event.
    /// m_iInTimerTick deals with changes coming from Timer1, while this member should deal with all other sources.
    /// </summary>
    internal bool m_bIgnoreSelChanges;

    /// <summary>
    /// The Logger Form
    /// </summary>
    internal LoggerForm m_loggerForm;

    /// <summary>
    /// The Options
    /// </summary>
    private ControlPanelOptions m_options;

    /// <summary>
    /// Dev Info Dialog.
    /// </summary>
    private FormDevInfo m_formDevInfo;

    /// <summary>
    /// The About Form
    /// </summary>
    private FormAbout m_formAbout;

    /// <summary>
    /// A pointer to the Form's memory image.
    /// </summary>
    private Bitmap m_memoryImage;

    /// <summary>
    /// The print document to write the memory image to
    /// </summary>
    private PrintDocument m_printDoc;

    /// <summary>
    /// File->Print Dialog
    /// </summary>
    private PrintDialog m_printDialog;

    /// <summary>
    /// Simulator Library Reference.  Null if simulator is not enabled.
    /// </summary>
    private IJSRDotNET m_SimulatorLib;
    #endregion
    #region Helper Members
    /// <summary>
    /// The pop over applet class to display pop overs above the status strip
    /// </summary>
    private Toaster m_myToaster;
    #endregion
    #region Other Members
    /// <summary>
    /// Factory Window.  Null if not created before.
    /// </summary>
    internal FormFactoryWindow m_formFactoryWindow;
    #endregion

    private bool m_bExceptionAlreadyReported = false;
    /// <summary>
    /// Set to true when the plugins folder is missing, when loading plugins throws, when no plugins
    /// are found, or when enabling discovery throws.
    /// </summary>
    private bool m_bStartupError;
    /// <summary>
    /// Created empty by the constructor.
    /// </summary>
    private List<IPulserReceiverIdentity> m_recentlyDetached;
    /// <summary>
    /// True only when one command-line argument equals the switch text exactly, because Contains on
    /// the argument array compares whole elements; a prefixed form such as a slash plus the switch
    /// does not match.
    /// </summary>
    private bool m_bShowErrorDialogs;
    private int m_nMessageBoxesUp;

    #region PRF and State Members
    private PRFMode m_prfMode;
    private int m_prfNumerator;
    private double m_prfValueMax;
    private double m_prfValueMin;
    private double m_prfCurrVal;
    private double m_prfLastVal;
    private bool m_trackbarDragging;
    private bool m_trackbarActive;
    private int m_nTicks;
    /// <summary>
    /// While true, DisplayToast drops messages instead of updating the status strip.
    /// </summary>
    private bool m_bIsClosing;
    private bool m_bReloadPlugins;

    /// <summary>
    /// Value, minimum and maximum all start at 1000.
    /// </summary>
    private double m_oldGain = 1000d;
    private double m_oldGainMin = 1000d;
    private double m_oldGainMax = 1000d;
    private string m_strLastErrorMessage = string.Empty;
    private System.Threading.Mutex m_prfMutex = new System.Threading.Mutex();
    /// <summary>
    /// Ten ascending multipliers from 1 to 8. readonly fixes only the array reference, so other
    /// code can still change its elements.
    /// </summary>
    public readonly double[] g_rangeMultiplier = new double[] { 1d, 1.25, 1.5, 2d, 2.5, 3d, 4d, 5d, 6.5, 8d };
    #endregion

    #region Controls
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.GroupBox grpBoxInstrument;
    private System.Windows.Forms.GroupBox grbBoxReceiver;
    private System.Windows.Forms.GroupBox grpBoxPulser;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.ComboBox cbBoxHPFilter;
    private System.Windows.Forms.ComboBox cbBoxLPFilter;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ComboBox cbBoxGain;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ComboBox cbBoxRcvrMode;
    private System.Windows.Forms.Label lblPulserModel;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label label14;
    private System.Windows.Forms.ComboBox cbBoxTrigZ;
    private System.Windows.Forms.Label label13;
    private System.Windows.Forms.ComboBox cbBoxDamping;
    private System.Windows.Forms.Label label12;
    private System.Windows.Forms.TextBox tbEnergyPerPulse;
    private System.Windows.Forms.Label label11;
    private System.Windows.Forms.ComboBox cbBoxEnergy;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.ComboBox cbBoxHVSupply;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.ComboBox cbBoxPRF;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.ComboBox cbBoxTriggerSrc;
    private System.Windows.Forms.CheckBox ckboxTrigEnable;
    private System.Windows.Forms.PictureBox picBoxPulsing;
    private System.Windows.Forms.PictureBox picBoxPowerLimit;
    private System.Windows.Forms.Timer timer1;
    private System.Windows.Forms.Label label16;
    private System.Windows.Forms.ComboBox cbLEDBlink;
    private System.Windows.Forms.Label label15;
    private System.Windows.Forms.ComboBox cbBoxTriggerPolarity;
    private System.Windows.Forms.CheckBox ckBoxHVEnable;
    private System.Windows.Forms.PictureBox picBoxLogo;
    private System.Windows.Forms.MenuStrip menuStrip1;
    private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
    private System.Windows.Forms.Label label20;
    private System.Windows.Forms.Label label19;
    private System.Windows.Forms.Label lblGain;
    private System.Windows.Forms.Label label25;
    private System.Windows.Forms.Label label24;
    private System.Windows.Forms.Label label23;
    private System.Windows.Forms.Label lblHVSupply;
    private System.Windows.Forms.Label label21;
    private System.Windows.Forms.BindingSource bindingSource1;
    private System.Windows.Forms.StatusStrip statusStrip1;
    private System.Windows.Forms.ToolStripStatusLabel lblToaster;
    private System.Windows.Forms.ToolStripMenuItem logWindowToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem printToolStripMenuItem;
    private System.Windows.Forms.Button butSettingsDelete;
    private System.Windows.Forms.Button butSettingsSave;
    private System.Windows.Forms.GroupBox groupBoxSettings;
    private ComboBoxColoredItems comboBoxInstSettings;
    private System.Windows.Forms.ToolStripMenuItem preferencesToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem deviceInformationToolStripMenuItem1;
    private System.Windows.Forms.TextBox tbTrackPRF;
    private System.Windows.Forms.TrackBar trackBarPRF;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
    private System.Windows.Forms.Label lblPulserZ;
    private System.Windows.Forms.ComboBox cbBoxPulserZ;
    private RefreshableListBox listBoxPulserSelect;
    private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelBlank;
    private System.Windows.Forms.Label debugLabel;
    private System.Windows.Forms.ImageList lstLedImages;
    private System.Windows.Forms.Timer prfTimer;
    #endregion

    #region Exception Helpers
    /// <summary>
    /// Follows the InnerException chain to its innermost exception and returns that type's short
    /// name. For example, a TargetInvocationException wrapping an IOException yields "IOException".
    /// A null argument yields "&lt;null&gt;".
    /// </summary>
    protected string getExceptionType(Exception ex)
    {
      string exceptionType = "<null>";

      if (ex != null)
      {
        if (ex.InnerException != null)
        {
          // Recursion stops at the first exception whose InnerException is null.
          exceptionType = getExceptionType(ex.InnerException);
        }
        else if (ex.GetBaseException() != null)
        {
          // With no inner exception, GetBaseException returns the exception itself, so this names
          // the type of ex.
          exceptionType = ex.GetBaseException().GetType().Name;
        }
        else
        {
          exceptionType = ex.GetType().Name;
        }
      }
      return exceptionType;
    }

    /// <summary>
    /// Prefers the deepest non-blank message. It descends into an inner exception only while that
    /// inner message is not blank or whitespace. If every candidate is blank, it returns
    /// "&lt;null&gt;".
    /// </summary>
    protected string getExceptionMessage(Exception ex)
    {
      string exceptionMessage = "<null>";

      if (ex != null)
      {
        // Example: an outer message "Exception has been thrown" wrapping an inner "Access denied"
        // returns "Access denied". If the inner message is blank, the outer message is used and
        // deeper exceptions are not searched.
        if ((ex.InnerException != null) && (!string.IsNullOrWhiteSpace(ex.InnerException.Message)))
        {
          exceptionMessage = getExceptionMessage(ex.InnerException);
        }
        else if (!string.IsNullOrWhiteSpace(ex.Message))
        {
          exceptionMessage = ex.Message;
        }
        else if ((ex.GetBaseException() != null) && (!string.IsNullOrWhiteSpace(ex.GetBaseException().Message)))
        {
          exceptionMessage = ex.GetBaseException().Message;
        }
      }
      return exceptionMessage;
    }
    #endregion

    /// <summary>
    /// Owner-draw handler for the pulser/receiver selection list.
    /// </summary>
    private void listBox_DrawItem(object sender, DrawItemEventArgs e)
    {
      e.DrawBackground();
      Color backColor = listBoxPulserSelect.BackColor;
      Color foreColor = listBoxPulserSelect.ForeColor;
      Graphics g = e.Graphics;
      ListBox listBox = (ListBox)sender;
      PulserReceiverItem item;
      // An index outside the item range, such as -1 when the list is empty, gets a fresh
      // placeholder item, so the colour logic below always has an item to read.
      if (e.Index >= 0 && e.Index < listBox.Items.Count)
        item = listBox.Items[e.Index] as PulserReceiverItem;
      else
        item = new PulserReceiverItem(listBoxPulserSelect);

      // An unselected entry keeps the list's normal background and is drawn with red text when no
      // pulser is present or an error was reported.
      if (!e.State.HasFlag(DrawItemState.Selected))
      {
        if (item.NoPulserPresent)
          foreColor = Color.Red;
        if (item.ErrorReported)
          foreColor = Color.Red;
      }
      else
      {
        // A selected entry with a problem gets a red background and white text. Otherwise it gets
        // the system highlight colours. The two conditions are exact opposites, so exactly one
        // branch runs.
        if (item.NoPulserPresent || item.ErrorReported)
        {
          backColor = Color.Red;
          foreColor = Color.White;
        }
        if (!item.NoPulserPresent && !item.ErrorReported)
        {
          backColor = SystemColors.Highlight;
          foreColor = SystemColors.HighlightText;
        }
      }
      JSRDotNET_Logger.logstrVerbose("-------------------------------Drawing ListBox: F:{0} | B:{1}", new object[] { foreColor, backColor });
      // The background is filled by hand after DrawBackground, so the colour chosen above replaces
      // the default selection colour.
      g.FillRectangle(new SolidBrush(backColor), e.Bounds);
      // Text is drawn at the top-left corner of the item bounds using the item's ToString.
      g.DrawString(item.ToString(), e.Font, new SolidBrush(foreColor), new PointF(e.Bounds.X, e.Bounds.Y));
      e.DrawFocusRectangle();
    }

    /// <summary>
    /// The Form1 Constructor
    /// </summary>
    public Form1()
    {
      // Error dialogs are shown only when the switch is given on the command line.
      m_bShowErrorDialogs = Environment.GetCommandLineArgs().Contains(CMD_LINE_OPT_SHOW_ERROR_DIALOGS);
      m_recentlyDetached = new List<IPulserReceiverIdentity>();

      // Build LoggerForm
      m_loggerForm = new LoggerForm(this);
      // The default level applies to the global logger from the start. The saved level read below
      // is applied to the logger window only.
      JSRDotNET_Logger.LogLevel = DEFAULT_LOG_LEVEL;
      JSRDotNET_Logger.IncludeTimestamps = true;
      JSRDotNET_Logger.IncludeThreadIds = true;
      // Every logged line is routed into the logger window through AddLine.
      JSRDotNET_Logger.SetCallback(m_loggerForm.AddLine);

      // Stays NOT_STARTED until Form1_Load changes it to RUNNING.
      m_desiredManagerState = ZALRAVEXDotNETManager.MANAGER_STATE.NOT_STARTED;

      // Read Registry's Saved Settings
      m_options = new ControlPanelOptions();
      // Options must be read before any positioning, because the saved window bounds and log level
      // come from them.
      m_options.ReadFromRegistry();

      // first thing: check location of logger window - if visible, or out of bounds do something about it.
      Screen myscreen = Screen.FromControl(this);
      Rectangle monitor = myscreen.WorkingArea;
      Rectangle rc = new Rectangle();

      // big enough to see?
      int iWidth = m_loggerForm.Bounds.Width;
      int iHeight = m_loggerForm.Bounds.Height;
      // A saved logger position counts as off-screen when X exceeds the working width minus 50,
      // when Y exceeds the height minus 30, or when X is below -50 or Y is below -30. For example,
      // in a 1920x1040 area a saved X of 1900 exceeds 1870 and forces a new position.
      bool bNeedNewSettings = (m_options.LoggerWindowBounds.X > (monitor.Width - 50)) || (m_options.LoggerWindowBounds.Y > (monitor.Height - 30)) ||
          (m_options.LoggerWindowBounds.X < -50) || (m_options.LoggerWindowBounds.Y < -30);

      // log window level
      if (m_options.LogLevel >= 0)
        m_loggerForm.LogLevel = JSRDotNET_Logger.XlateLogLevel(m_options.LogLevel);
      else
        m_loggerForm.LogLevel = DEFAULT_LOG_LEVEL;

      // need a position, or it needs to be out of sight..
      if ((!m_options.LoggerWindowBounds.Height.Equals(0)) && (!bNeedNewSettings))
      {
        rc = m_options.LoggerWindowBounds;
        m_loggerForm.Bounds = rc;
      }
      else
      {
        // Otherwise the logger goes to the bottom-right corner with a 2-pixel margin and keeps its
        // current size, and the result is written back to options. For example, a 400x300 logger
        // in a 1920x1040 area lands at X 1518, Y 738.
        rc.X = monitor.Width - iWidth - 2;
        rc.Y = monitor.Height - iHeight - 2;
        rc.Width = m_loggerForm.Bounds.Width;
        rc.Height = m_loggerForm.Bounds.Height;
        m_loggerForm.Bounds = rc;
        m_options.LoggerWindowBounds = rc;
      }

      // configure my window location - if OOBs, use a default position
      // Make a rect out of my current size...
      iWidth = this.Bounds.Width;
      iHeight = this.Bounds.Height;
      rc = new Rectangle();
      rc.X = this.Bounds.X;
      rc.Y = this.Bounds.Y;
      rc.Width = this.Bounds.Width;
      rc.Height = this.Bounds.Height;
      bNeedNewSettings = ((m_options.ScreenPosition.X > (monitor.Width - 50)) || (m_options.ScreenPosition.Y > (monitor.Height - 30)) ||
                            (m_options.ScreenPosition.X < -50) || (m_options.ScreenPosition.Y < -30));
      if (!bNeedNewSettings)
      {
        rc.Location = m_options.ScreenPosition;
        this.Bounds = rc;
      }

      InitializeComponent();

      // The custom plugin list.
      customPlugins = new List<CustomPlugin>
            {
            };


      debugLabel.Visible = false;
      // Owner-draw mode is what makes listBox_DrawItem paint every entry with its status colours.
      listBoxPulserSelect.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      listBoxPulserSelect.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox_DrawItem);
      // Set the version description.
      string versionString = System.Windows.Forms.Application.ProductVersion;
      string vString = versionString;
      // Keeps only the first space-separated token of the product version. For example, "1.2.3
      // beta" becomes "1.2.3". A version without spaces is used whole.
      foreach (string str in versionString.Split(' '))
      {
        vString = str;
        break;
      }

      // The toaster reports messages through DisplayToast, which may be called from worker
      // threads.
      m_myToaster = new Toaster(DisplayToast);
      this.Text = string.Format("Lorvenex JSR .NET Control Panel (Ver: {0})", vString);
      JSRDotNET_Logger.logstrSignificant(string.Format("BYKGalleLio Ver {0} started at {1}", versionString, System.DateTime.Now.ToString()));
      JSRDotNET_Logger.logstrSignificant(string.Format("Build Date:       {0}", "11/11/2024 02:52:47 PM UTC"));
      JSRDotNET_Logger.logstrSignificant(string.Format("Operating System: {0} {1}", Environment.Is64BitOperatingSystem ? "64bit " : "32bit ", OS_FriendlyName()));
      JSRDotNET_Logger.logstrSignificant($"Framework:        {GetFriendFrameworkName()} - Environment Version: {Environment.Version}");
      JSRDotNET_Logger.logstrSignificant(string.Format("Process is        {0}", Environment.Is64BitProcess ? "64bit " : "32bit "));

      // Update Window Menus
      logWindowToolStripMenuItem.CheckState = m_options.LoggerFormVisible ? CheckState.Checked : CheckState.Unchecked;
      m_loggerForm.Hide();

      DisableControls();
      // Initialize the printing system.
      m_printDoc = new System.Drawing.Printing.PrintDocument();
      // Printing the form's memory image is driven by this PrintPage handler.
      m_printDoc.PrintPage += new PrintPageEventHandler(this.printDoc1_PrintPage);
    }

    #region Toaster Control
    internal void DisplayToast(Toaster.MessageType type, string text)
    {
      // Messages arriving after closing has begun are dropped, so no update reaches controls that
      // are being torn down.
      if (m_bIsClosing)
        return;
      // Calls from other threads, such as the discovery task, are re-dispatched with Invoke, which
      // blocks the caller until the UI thread runs it. Any failure of the dispatch is logged
      // rather than thrown back to the worker.
      if (this.InvokeRequired)
      {
        try
        {
          Invoke(new Action<Toaster.MessageType, string>(DisplayToast), type, text);
        }
        catch (Exception ex)
        {
          JSRDotNET_Logger.logException(ex, ":FORM: Exception displaying Toast");
        }
      }
      else
      {
        lblToaster.Text = text;

        // Warnings are shown in red and every other type in black, so a later normal toast resets
        // the colour.
        if (type == Toaster.MessageType.WARNING)
          lblToaster.ForeColor = System.Drawing.Color.Red;
        else
          lblToaster.ForeColor = System.Drawing.Color.Black;
      }
    }

	/// <summary>
	/// Returns an empty string when the key cannot be opened or any exception occurs. A value
	/// missing under an existing key is cast from null and comes back as null.
	/// </summary>
	private static string HKLM_GetString(string path, string key)
	{
		try
		{
			RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path);
			if (rk == null) return "";
			return (string)rk.GetValue(key);
		}
		catch { return ""; }
	}

	/// <summary>
	/// Builds a name from ProductName, adds a "Microsoft " prefix when the name lacks it and
	/// appends CSDVersion when present. For example, "Windows 10 Pro" becomes "Microsoft Windows 10
	/// Pro". Any failure leaves "(Unknown)".
	/// </summary>
	private static string OS_FriendlyName()
	{
		string result = "(Unknown)";
		try
		{
			string productName = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
			string CSDVersion = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CSDVersion");
			if (productName != "")
			{
				if (productName.StartsWith("Microsoft"))
					result = productName;
				else
					result = "Microsoft " + productName;
				if (CSDVersion != "")
					result += " " + CSDVersion;
			}
		}
		catch (Exception) { }
		return result;
	}

	/// <summary>
	/// Reads the Release value from the 32-bit registry view of the v4 Full key and looks it up in
	/// the table. Only exact matches get a name. An unlisted value, or a missing key whose null
	/// reference throws inside the try, leaves "(Unknown)".
	/// </summary>
	private string GetFriendFrameworkName()
	{
		string result = "(Unknown)";
		try
		{
			Dictionary<int, string> fxReleaseValueToName = new Dictionary<int, string>
			{
				  {378389, "4.5"},
				  {378675, "4.5.1 on Windows 8.1"},
				  {378758, "4.5.1 on Windows 8, Windows 7 SP1, and Vista"},
				  {379893, "4.5.2"},
				  {393295, "4.6 on Windows 10" },
				  {393297, "4.6 on Windows not 10" },
				  {394254, "4.6.1 Windows 10"},
				  {394271, "4.6.1 Windows not 10"},
				  {394747, "4.6.2 Windows 10 pvw"},
				  {394748, "4.6.2 Windows not 10"}
			};

			using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
			{
				int releaseKey = Convert.ToInt32(ndpKey.GetValue("Release"));
				if (fxReleaseValueToName.ContainsKey(releaseKey))
					result = fxReleaseValueToName[releaseKey];
			}
		}
		catch (Exception) { }

		return result;
	}

	#endregion

	/// <summary>
	/// Load the plugins and start instrument discovery.
	/// </summary>
	private void LoadPluginsAndStart()
    {
      string pluginPath;
      List<string> pluginNames = null;
      bool ok = true;
      // Make sure this gets displayed...
      if (m_options.LoggerFormVisible)
        m_loggerForm.Show();
      // By default plugins are read from a "plugins" folder beside the application base directory.
      pluginPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins");
      // When running from a bin\Release or bin\Debug build folder, the path instead climbs three
      // levels up from the executing assembly into the deliverable's Plugins folder.
      if (pluginPath.Contains(@"bin\Release") || pluginPath.Contains(@"bin\Debug"))
        pluginPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\" + @"..\..\..\ValroLio_Deliverable\Plugins";
      // A missing folder shows a message, flags a startup error and returns before the manager is
      // created, so no event subscription or discovery happens.
      if (!Directory.Exists(pluginPath))
      {
        MessageBox.Show(string.Format("Plugins folder does not exist: '{0}'", pluginPath));
        m_bStartupError = true;
        ok = false;
        return;
      }
      JSRDotNET_Logger.logstrSignificant(string.Format("JSRDotNET plugins folder: '{0}'", pluginPath));
      // Create the manager.
      m_jsrManager = new ZALRAVEXDotNETManager(null);
      if (ok)
      {
        // load plugins
        try
        {
          m_jsrManager.PluginPath = pluginPath;
          // Custom plugin types whose command-line check passes must be registered before
          // LoadPlugins so that they load with the rest.
          foreach (CustomPlugin cusplug in customPlugins)
          {
            if (cusplug.CheckCommandLine())
            {
              m_jsrManager.AddPluginType(cusplug.PluginType);
            }
          }
          m_jsrManager.LoadPlugins(null);  // null is the default instrument profile - if null and none in command line, it auto-loads.
        }
        catch (Exception ex)
        {
          var sb = new StringBuilder();
          sb.AppendLine("EXCEPTION: '" + ex.GetType().FullName + "'");
          sb.AppendLine("---------------------------------------------------------------------");
          sb.AppendLine(ex.Message);
          System.Windows.Forms.MessageBox.Show(sb.ToString(), "Error Loading Plugins");
          ok = false;
          JSRDotNET_Logger.logException(ex, "Exception loading plugins");
          m_bStartupError = true;
        }
      }

      // get the actual list of loaded plugin names.
      if (ok)
      {
        // The plugin names are copied into a list so that the custom plugins and the loop below
        // share the same snapshot.
        pluginNames = new List<string>(m_jsrManager.GetPluginNames());

        // check off all the new-style plugins
        foreach (CustomPlugin cusplug in customPlugins)
        {
          cusplug.CheckAction(pluginNames);
        }
        // An empty plugin list clears ok, shows a message and flags a startup error.
        ok = (0 < pluginNames.Count);
        if (0 >= pluginNames.Count)
        {
          MessageBox.Show(string.Format("The plugins folder '{0}' has no plugins.", pluginPath));
          m_bStartupError = true;
        }
        JSRDotNET_Logger.logstrSignificant(string.Format("Found {0} library plugins", pluginNames.Count));
      }

      if (ok)
      {
        // Each loaded plugin is skipped if it is the diagnostic plugin or is disabled in options.
        // Otherwise it is logged and passed to configurePlugin. A plugin whose metadata is null is
        // neither logged in detail nor configured.
        foreach (string pluginName in pluginNames)
        {
          if (pluginName == DIAG_PLUGIN_NAME)  // VCCS diag plugin.  Skip loading it.
          {
          }
          else if ((null != m_options.DisabledPlugins) && (m_options.DisabledPlugins.Contains(pluginName)))
          {
            // plugin is disabled by Options.
          }
          else
          {
            JSRDotNET_Logger.logstrSignificant(string.Format("Adding plugin library '{0}'", pluginName));
            IJSRDotNETLibMetadata md = m_jsrManager.GetPluginLibraryMetadata(pluginName);
            if (null != md)
            {
              JSRDotNET_Logger.logstrSignificant(string.Format("Friendly Name: '{0}'", md.FriendlyName));
              JSRDotNET_Logger.logstrSignificant(string.Format("Connection type: '{0}'", md.ConnectionType.ToString()));
              m_myToaster.MakeToast("Found plugin Library: {0}", md.FriendlyName);
              if (null != md.SupportedModels)
              {
                JSRDotNET_Logger.logstrSignificant(string.Format("Supported Models: '{0}'", string.Join(",", md.SupportedModels)));
              }
              // Each open option is logged as its name followed by its comma-joined allowed
              // values.
              Dictionary<string, List<string>> openOptions = m_jsrManager.GetPluginLibOpenOptions(pluginName);
              if (openOptions != null)
              {
                foreach (string optionName in openOptions.Keys)
                {
                  JSRDotNET_Logger.logstrSignificant(string.Format("{0} : {1}", optionName, string.Join(",", openOptions[optionName].ToArray())));
                }
              }
              else
              {
                JSRDotNET_Logger.logstrSignificant(string.Format("{0} OpenOptions was null", pluginName));
              }
              configurePlugin(pluginName);
            }
          }
        }
        ConfigureSimulator();
        foreach (CustomPlugin cusplug in customPlugins)
        {
          // Only custom plugins that survived configuration into the managed set get the GUID open
          // option.
          if (m_jsrManager.GetManagedPluginNames().Contains(cusplug.PluginName))
          {
            m_jsrManager.AddPluginOpenOption(cusplug.PluginName, InstrumentOpenCriteria.GUID, cusplug.PluginType);
          }
        }
      }
      // The handler is attached before the discovery task starts, so notifications raised by
      // discovery reach HandleManagerNotifyEvents.
      m_jsrManager.NotifyEventHandler += HandleManagerNotifyEvents;
      // once all the ports are registered and configured, start the discovery by setting discovery enable TRUE in a task that may throw.
      {
        // Discovery is enabled on a thread-pool task that nothing waits on, so the UI thread
        // continues at once.
        Task t = new Task(threadProcSetDiscoveryEnable);
        t.Start();
        timer1.Enabled = true;
        // When no plugin ended up managed, because all were disabled or failed configuration, the
        // user is offered the preferences dialog.
        var ManagerPlugins = this.m_jsrManager.GetManagedPluginNames();
        if (ManagerPlugins == null || ManagerPlugins.Length == 0)
        {
          if (MessageBox.Show(this, "All plugins disabled.  Configure preferences now?", "No plugins selected", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
          {
            preferencesToolStripMenuItem_Click(preferencesToolStripMenuItem, null);
          }
        }
      }
    }

    /// <summary>
    /// Private helper function to allow Task.Run to run a function that throws an exception.
    /// </summary>
    private void threadProcSetDiscoveryEnable()
    {
      // Nothing observes this task, so catching here is the only way a failure to enable discovery
      // gets logged and shown. The toast reaches the status strip through DisplayToast's Invoke.
      try
      {
        this.m_myToaster.MakeToast("Turning on Instrument Discovery");
        this.m_jsrManager.SetDiscoveryEnable(true);
      }
      catch (Exception ex)
      {
        JSRDotNET_Logger.logException(ex, "Exception Manager SetDiscoveryEnable(true)");
        string title = string.Format("Got {0} while setting DiscoverEnable to true", ex.GetType().ToString());
        string text = ex.Message;
        // A null message is shown as "(null)".
        if (null == text)
          text = "(null)";
        // This message box is shown from the worker thread with no owner window.
        MessageBox.Show(text, title);
        m_bStartupError = true;
      }
    }

    /// <summary>
    /// Returns true only when the plugin instance is obtained, the plugin is added to the managed
    /// set and its open options are set without an exception. A null manager, the diagnostic
    /// plugin, a disabled plugin or a null instance return false before anything is added.
    /// </summary>
    private bool configurePlugin(string pluginName)
    {
      Boolean didit = false;
      if (null == m_jsrManager || pluginName == DIAG_PLUGIN_NAME)
        return didit;
      if ((null != m_options.DisabledPlugins) && (m_options.DisabledPlugins.Contains(pluginName)))
      {
        // plugin is disabled by Options.
        m_myToaster.MakeToast("Plugin disabled: {0}", pluginName);
        return didit; // can't do much for this one.
      }
      try
      {
        var IJSRObject = m_jsrManager.GetPluginLibraryInstance(pluginName);
        if (null == IJSRObject)
        {
          // some kind of exception happened.
          return didit;
        }
        // The plugin must be in the managed set before its open options are changed.
        m_jsrManager.AddManagedPlugin(pluginName);

        if (pluginName == DPR_PLUGIN_NAME)
        {
          JSRDotNET_Logger.logstrSignificant("Setting plugin open options for " + pluginName + " library.");
          // The existing options are cleared first, so the two options below are the only ones for
          // this plugin.
          m_jsrManager.RemoveAllOpenOptions(pluginName);
          m_jsrManager.AddPluginOpenOption(pluginName, "DPR500_POLL", "ENABLE");
          m_jsrManager.AddPluginOpenOption(pluginName, "SERIAL_PORT_LOG", "DISABLE");

          didit = true;
        }
        else
        {
          JSRDotNET_Logger.logstrSignificant("No open options to set for " + pluginName + " library.");
          didit = true;
        }
      }
      catch (Exception ex)
      {
        JSRDotNET_Logger.logException(ex, "Error configuring " + pluginName + " plugin");
        didit = false;
      }
      // A failure after the plugin was added removes it again, so a half-configured plugin does
      // not stay managed.
      if (!didit)
        // some kind of error. The porting for this plugin doesn't work right.  Remove it from the Manager.
        m_jsrManager.RemoveManagedPlugin(pluginName);
      return didit;
    }


    /// <summary>
    /// Shows the logger window if it was saved as visible, then marks RUNNING as the desired
    /// manager state and starts timer1.
    /// </summary>
    private void Form1_Load(object sender, EventArgs e)
    {
      // Make sure this gets displayed...
      if (m_options.LoggerFormVisible)
      {
        m_loggerForm.Show();
      }
      this.m_desiredManagerState = ZALRAVEXDotNETManager.MANAGER_STATE.RUNNING;
      // Set the monitoring timer going
      this.timer1.Enabled = true;
    }

    /// <summary>
    /// Cleanly shut down the simulator library.
    /// </summary>
    protected void ShutdownSimulator()
    {
      // Calling this without a simulator does nothing.
      if (null == m_SimulatorLib)
        return;
      // wind down the device for safety
      m_SimulatorLib.InstrumentDiscoveryEnable = false;
      // Discovery is switched off before Reset, so the simulator stops discovering before it is
      // reset.
      m_SimulatorLib.Reset();
      // Clearing the reference makes later calls return at once.
      m_SimulatorLib = null;
    }
  }
}

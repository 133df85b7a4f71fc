/*
 * Runs the WinForms main window, Form1, inside the test process with a simulator plugin as the
 * only device. Its private fields, handlers and methods are reached through reflection, and Pump
 * waits until their effects appear. Each test starts through StartWithSimulator and ends with
 * Exit. StartWithSimulator closes any Form1 still open, copies the simulator plugin beside the
 * test assembly and rewrites the program's registry options; it then attaches a simulated
 * instrument and waits until a pulser is selected. Modal windows the program opens are answered by
 * timers from Answer, which fire in the same message loop. Tests share the registry key, the
 * plugin folder and the process's open forms.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using ValroLio;
using Xunit;

namespace GalleLio.Tests
{
    /// <summary>The program's own jobs, driven through Form1 with the simulator plugin as the device.</summary>
    public class GalleLioTests
    {
        /// <summary>
        /// Binding flags that reach both public and private instance members, used by the
        /// reflection helpers.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Reads an instance field by name and casts it to T; a wrong name makes GetField return
        /// null, and the call then throws.
        /// </summary>
        static T Get<T>(object o, string name) { return (T)o.GetType().GetField(name, Any).GetValue(o); }
        static object Call(object o, string name, params object[] args)
        {
            // Overloads are told apart by parameter count only, and the first method with this
            // name and count is invoked.
            return o.GetType().GetMethods(Any).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(o, args);
        }
        /// <summary>
        /// Calls an event handler as WinForms would, with the form as the sender and empty
        /// EventArgs.
        /// </summary>
        static void Handler(Form1 f, string name) { Call(f, name, f, EventArgs.Empty); }

        /// <summary>Runs the form's message loop (its timers and posted calls) until the condition holds.</summary>
        static bool Pump(Func<bool> condition, int msec = 20000)
        {
            // The default 20000 ms covers discovery. Some checks pass 5000 or 10000, and the log
            // test passes a condition that never holds so that 1000 ms of messages simply run.
            return TestSupport.WaitFor(condition, msec);
        }

        /// <summary>The program's own options in the registry, from its defaults; simulation with 2 instruments of 2 pulsers.</summary>
        static void SetOptions(bool simulation)
        {
            // The key is deleted first, without throwing if it is absent, so values left by an
            // earlier test do not carry over.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\TorvoZo\GalleLio", false);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TorvoZo\GalleLio"))
            {
                key.SetValue("EnableSimulation", simulation ? 1 : 0, RegistryValueKind.DWord);
                key.SetValue("NumSimulatedInstruments", 2, RegistryValueKind.DWord);
                key.SetValue("NumPulsersPerSim", 2, RegistryValueKind.DWord);
                key.SetValue("DisabledPlugins", "", RegistryValueKind.String);
                key.SetValue("ShowLogForm", 0, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// The program looks for plugins in its own folder, under the test host the test folder:
        /// it gets the simulator plugin alone, so no other device is looked for.
        /// </summary>
        static void ProvidePlugins(bool simulator)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins");
            string dll = Path.Combine(dir, "JalviRo.dll");
            Directory.CreateDirectory(dir);
            // Overwrite is on, so a copy left by an earlier test is replaced. File.Delete does not
            // throw for an absent file, so the no-plugin case also works on a fresh folder.
            if (simulator) File.Copy(Path.Combine(TestSupport.PluginsDir, "JalviRo.dll"), dll, true);
            else File.Delete(dll);
        }

        /// <summary>Starts the program's window with the simulator and waits until its first pulser is selected.</summary>
        static Form1 StartWithSimulator()
        {
            // Any Form1 left open is exited first. ToList copies the collection because exiting
            // closes forms, which changes Application.OpenForms.
            foreach (Form1 earlier in Application.OpenForms.OfType<Form1>().ToList()) Exit(earlier);
            ProvidePlugins(true);
            SetOptions(true);
            Form1 f = new Form1();
            f.Show();
            // m_SimulatorLib being set shows that the simulator plugin has been loaded.
            Assert.True(Pump(() => Get<IJSRDotNET>(f, "m_SimulatorLib") != null));
            // The simulator's instruments connect when their "Attach Instrument" box is checked.
            Form sim = Application.OpenForms.Cast<Form>().First(w => w.GetType().Name == "FormPulserReceiver");
            // Only the first simulator window found is attached.
            Call(sim, "cbAttach_MouseClick", sim, null);
            ListBox list = Get<ListBox>(f, "listBoxPulserSelect");
            // Ready means the list has pulsers, one is selected and the gain box is enabled.
            Assert.True(Pump(() => list.Items.Count > 0 && list.SelectedIndex >= 0 && Get<ComboBox>(f, "cbBoxGain").Enabled));
            return f;
        }

        static void Exit(Form1 f)
        {
            Handler(f, "exitToolStripMenuItem_Click");
            Pump(() => f.IsDisposed, 10000);
        }

        static Color LedColor(PictureBox led)
        {
            Bitmap bmp = (Bitmap)led.BackgroundImage;
            // Samples the centre pixel of the LED's image; the tests read G == 128 before pulsing
            // and R == 220 while pulsing.
            return bmp.GetPixel(bmp.Width / 2, bmp.Height / 2);
        }

        [Fact]
        public void Start_LoadsPluginsConfiguresSimulatorAndDiscovers()
        {
            Form1 f = StartWithSimulator();
            ZALRAVEXDotNETManager mgr = Get<ZALRAVEXDotNETManager>(f, "m_jsrManager");
            Assert.Equal(ZALRAVEXDotNETManager.MANAGER_STATE.RUNNING, mgr.ManagerState);
            Assert.Contains("JalviRoLib", mgr.GetManagedPluginNames());
            ListBox list = Get<ListBox>(f, "listBoxPulserSelect");
            // One instrument of two pulsers is attached, so the list shows two entries with the
            // first selected.
            Assert.Equal(2, list.Items.Count);
            Assert.Equal(0, list.SelectedIndex);
            Assert.True(mgr.IsPulserReceiverSelected);
            Exit(f);
        }

        [Fact]
        public void Start_WithoutPlugins_OffersPreferencesInsteadOfFailing()
        {
            // No plugin file and simulation off leave the program with nothing to manage.
            ProvidePlugins(false);
            SetOptions(false);
            string asked = null;
            // The program's question box is modal: a timer in its message loop answers "No".
            System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 200 };
            answer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(w => w.GetType().Name == "MessageBoxForm");
                // The box's caption is kept for the assertion, and the box is closed with
                // DialogResult.No so that Form1's startup can continue.
                if (box != null) { asked = box.Text; box.DialogResult = DialogResult.No; box.Close(); }
            };
            answer.Start();
            Form1 f = new Form1();
            f.Show();
            Assert.True(Pump(() => asked != null));
            // The timer is stopped once the question is seen, so it answers no later box.
            answer.Stop();
            Assert.Equal("No plugins selected", asked);
            // After the answer No, the manager manages no plugin.
            Assert.Empty(Get<ZALRAVEXDotNETManager>(f, "m_jsrManager").GetManagedPluginNames());
            Exit(f);
        }

        [Fact]
        public void Select_AnotherPulserMakesItCurrentAndShowsItsValues()
        {
            Form1 f = StartWithSimulator();
            ZALRAVEXDotNETManager mgr = Get<ZALRAVEXDotNETManager>(f, "m_jsrManager");
            ListBox list = Get<ListBox>(f, "listBoxPulserSelect");
            IPulserReceiverIdentity second = mgr.GetPulserReceivers()[1];
            // The second pulser's HVSupply is changed directly, so its box can show 222.0 only if
            // selecting that pulser reloads the values from it.
            mgr.GetPulserReceiver(second).HVSupply = 222;
            list.SelectedIndex = 1;
            // The handler is also called directly, so the selection is handled whether or not
            // setting SelectedIndex raised the event.
            Handler(f, "listBoxPulserSelect_SelectedIndexChanged");
            Assert.True(Pump(() => second.Equals(mgr.Id) && Get<ComboBox>(f, "cbBoxHVSupply").Text == "222.0"));
            Exit(f);
        }

        [Fact]
        public void Change_EachControlSetsThePulserAndOutOfRangeIsRefused()
        {
            Form1 f = StartWithSimulator();
            ZALRAVEXDotNETManager mgr = Get<ZALRAVEXDotNETManager>(f, "m_jsrManager");
            IPulserReceiver pr = mgr.GetPulserReceiver(mgr.Id);
            // Each combo box takes another entry; the pulser reads it back.
            var combos = new System.Collections.Generic.Dictionary<string, Func<object>> {
                ["cbBoxGain"] = () => pr.Gain, ["cbBoxHVSupply"] = () => pr.HVSupply, ["cbBoxDamping"] = () => pr.DampingIndex,
                ["cbBoxEnergy"] = () => pr.PulseEnergyIndex, ["cbBoxLPFilter"] = () => pr.LowPassFilterIndex,
                ["cbBoxHPFilter"] = () => pr.HighPassFilterIndex, ["cbBoxRcvrMode"] = () => pr.ReceiverMode,
                ["cbBoxTrigZ"] = () => pr.TriggerImpedance, ["cbBoxTriggerSrc"] = () => pr.TriggerSource,
                ["cbBoxTriggerPolarity"] = () => pr.TriggerEdgePolarity, ["cbBoxPulserZ"] = () => pr.PulserImpedance,
                ["cbLEDBlink"] = () => pr.LEDBlinkModeIndex };
            foreach (var c in combos)
            {
                ComboBox cb = Get<ComboBox>(f, c.Key);
                object before = c.Value();
                // Each box moves to its last entry, or to the first if it is already last, so the
                // selection changes whenever the box has more than one entry.
                cb.SelectedIndex = (cb.SelectedIndex == cb.Items.Count - 1) ? 0 : cb.Items.Count - 1;
                // SelectionChangeCommitted is raised only by user action, not by setting
                // SelectedIndex, so its handler is called by name.
                Handler(f, c.Key + "_SelectionChangeCommitted");
                // before is boxed and Equals compares by value; the box name is the failure
                // message.
                Assert.True(Pump(() => !before.Equals(c.Value()), 5000), c.Key);
            }
            Get<CheckBox>(f, "ckBoxHVEnable").Checked = false;
            Get<CheckBox>(f, "ckboxTrigEnable").Checked = true;
            // The check boxes are set without a handler call and must still reach the pulser.
            Assert.True(Pump(() => !pr.HVSupplyEnable && pr.TriggerEnable));
            // PRF typed into the track bar's text box.
            TextBox prf = Get<TextBox>(f, "tbTrackPRF");
            prf.Text = "2000";
            // Return in the box's KeyDown handler commits the typed frequency.
            Call(f, "tbTrackPRF_KeyDown", prf, new KeyEventArgs(Keys.Return));
            // The stored frequency may differ from 2000 by less than 50.
            Assert.True(Pump(() => Math.Abs(pr.PulseRepetitionFrequency - 2000) < 50));
            // A typed gain above the maximum is refused and reported.
            ComboBox gain = Get<ComboBox>(f, "cbBoxGain");
            double gainBefore = pr.Gain;
            gain.Text = "999";
            Call(f, "cbBoxGain_KeyDown", gain, new KeyEventArgs(Keys.Return));
            // The refused gain leaves the pulser unchanged, and the box's text turns red.
            Assert.Equal(gainBefore, pr.Gain);
            Assert.Equal(Color.Red, gain.ForeColor);
            Exit(f);
        }

        [Fact]
        public void Monitor_ChangesMadeAtThePulserReachTheControlsAndLeds()
        {
            Form1 f = StartWithSimulator();
            ZALRAVEXDotNETManager mgr = Get<ZALRAVEXDotNETManager>(f, "m_jsrManager");
            IPulserReceiver pr = mgr.GetPulserReceiver(mgr.Id);
            PictureBox pulsing = Get<PictureBox>(f, "picBoxPulsing");
            // The LED's image must exist before it is sampled, since LedColor dereferences
            // BackgroundImage.
            Assert.True(Pump(() => pulsing.BackgroundImage != null && LedColor(pulsing).G == 128));
            pr.HVSupply = 123;
            pr.HVSupplyEnable = false;
            // Changes made on the pulser itself must reach the form: the supply in one-decimal
            // format and the enable box unchecked.
            Assert.True(Pump(() => Get<ComboBox>(f, "cbBoxHVSupply").Text == "123.0" && !Get<CheckBox>(f, "ckBoxHVEnable").Checked));
            // Each change of the gain value reaches its box, not only the first.
            foreach (double gain in new[] { 17.0, 18.0 })
            {
                pr.Gain = gain;
                // The formats "17.0" and then "18.0", matching the box's one-decimal text.
                Assert.True(Pump(() => Get<ComboBox>(f, "cbBoxGain").Text == gain.ToString("0.0")));
            }
            // The pulser's own clock triggers it: pulsing.
            pr.TriggerSource = TRIGGER_SOURCE.INTERNAL;
            pr.TriggerEnable = true;
            // The LED's red channel must reach 220 once triggering is on.
            Assert.True(Pump(() => LedColor(pulsing).R == 220));
            Exit(f);
        }

        [Fact]
        public void Exit_ShutsDownAndStoresPositionAndOptions()
        {
            Form1 f = StartWithSimulator();
            ZALRAVEXDotNETManager mgr = Get<ZALRAVEXDotNETManager>(f, "m_jsrManager");
            // The location set before exit is what the registry must hold as ScreenPositionX and
            // ScreenPositionY.
            f.Location = new Point(40, 30);
            Exit(f);
            Assert.True(f.IsDisposed);
            // Exiting shuts the manager down to NOT_STARTED.
            Assert.Equal(ZALRAVEXDotNETManager.MANAGER_STATE.NOT_STARTED, mgr.ManagerState);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\TorvoZo\GalleLio"))
            {
                Assert.Equal(40, key.GetValue("ScreenPositionX"));
                Assert.Equal(30, key.GetValue("ScreenPositionY"));
                // LogWindowBounds is a comma-separated string whose third field must equal the log
                // window's width.
                Assert.Equal(Get<Form>(f, "m_loggerForm").Bounds.Width.ToString(), ((string)key.GetValue("LogWindowBounds")).Split(',')[2]);
            }
        }

        /// <summary>Answers the program's next modal window of the given type, from a timer in its message loop.</summary>
        static System.Windows.Forms.Timer Answer(string formType, Action<Form> answer)
        {
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 200 };
            t.Tick += (s, e) =>
            {
                Form w = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().Name == formType && x.Visible);
                // The timer stops itself before answering, so the action runs once. Only visible
                // windows count, so a hidden instance of the type is passed over.
                if (w != null) { t.Stop(); answer(w); }
            };
            t.Start();
            return t;
        }

        [Fact]
        public void LogWindow_ShowsLinesAtTheChosenLevelAndClears()
        {
            Form1 f = StartWithSimulator();
            Form log = Get<Form>(f, "m_loggerForm");
            // Checking the menu item must make the log window visible.
            Get<ToolStripMenuItem>(f, "logWindowToolStripMenuItem").Checked = true;
            Assert.True(log.Visible);
            ListBox lines = Get<ListBox>(log, "lbLogger");
            // logstrSignificant writes through the shared logger, whose lines the window lists.
            JSRDotNET_Logger.logstrSignificant("first line for the log window");
            Assert.True(Pump(() => lines.Items.Cast<object>().Any(l => l.ToString().Contains("first line for the log window"))));
            Call(log, "btnClear_Click", log, EventArgs.Empty);
            Assert.True(Pump(() => !lines.Items.Cast<object>().Any(l => l.ToString().Contains("first line"))));
            Get<CheckBox>(log, "cbPause").Checked = true;
            JSRDotNET_Logger.logstrSignificant("line while paused");
            // The condition never holds, so this only lets 1000 ms of messages run before the
            // check.
            Pump(() => false, 1000);
            Assert.DoesNotContain(lines.Items.Cast<object>(), l => l.ToString().Contains("line while paused"));
            Get<CheckBox>(log, "cbPause").Checked = false;
            // After unpausing, the line logged while paused must appear, so pausing holds lines
            // back rather than losing them.
            Assert.True(Pump(() => lines.Items.Cast<object>().Any(l => l.ToString().Contains("line while paused"))));
            ComboBox level = Get<ComboBox>(log, "cbBoxLogLevel");
            level.SelectedItem = level.Items.Cast<object>().First(l => l.ToString() == "ERROR");
            // Level ERROR is committed through its handler; a significant line logged afterwards
            // must then stay out of the list.
            Call(log, "cbBoxLogLevel_SelectionChangeCommitted", log, EventArgs.Empty);
            JSRDotNET_Logger.logstrSignificant("second line below the level");
            Pump(() => false, 1000);
            Assert.DoesNotContain(lines.Items.Cast<object>(), l => l.ToString().Contains("second line"));
            Exit(f);
        }

        [Fact]
        public void DeviceInformation_ShowsTheCurrentPulserAndFollowsTheSelection()
        {
            Form1 f = StartWithSimulator();
            Handler(f, "deviceInformationToolStripMenuItem_Click");
            FormDevInfo info = Get<FormDevInfo>(f, "m_formDevInfo");
            Assert.True(info.Visible);
            // The first pulser must show model SIM, channel A and bandwidth 500.
            Assert.Equal("SIM", info.tbModel.Text);
            Assert.Equal("A", info.tbChannel.Text);
            Assert.Equal("500", info.tbBandwidth.Text);
            Get<ListBox>(f, "listBoxPulserSelect").SelectedIndex = 1;
            Handler(f, "listBoxPulserSelect_SelectedIndexChanged");
            // Selecting the second pulser must switch the open window to channel B.
            Assert.True(Pump(() => info.tbChannel.Text == "B"));
            Exit(f);
        }

        [Fact]
        public void Preferences_SetAsDefaultReconfiguresTheSimulatorAndStores()
        {
            Form1 f = StartWithSimulator();
            // The answer timer is set up before the handler runs, because the preferences window
            // is modal and the handler returns only after it closes.
            Answer("FormPreferences", w =>
            {
                Get<NumericUpDown>(w, "nudNumInstruments").Value = 1;
                Get<Button>(w, "btnDefaults").PerformClick();
            });
            Handler(f, "preferencesToolStripMenuItem_Click");
            // Two visible simulator windows are expected afterwards, while the registry must hold
            // the one instrument entered.
            Assert.True(Pump(() => Application.OpenForms.Cast<Form>().Count(w => w.GetType().Name == "FormPulserReceiver" && w.Visible) == 2));
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\TorvoZo\GalleLio"))
                Assert.Equal(1, key.GetValue("NumSimulatedInstruments"));
            Exit(f);
        }

        [Fact]
        public void Refresh_ReloadsPluginsAndRediscovers()
        {
            Form1 f = StartWithSimulator();
            ZALRAVEXDotNETManager before = Get<ZALRAVEXDotNETManager>(f, "m_jsrManager");
            Handler(f, "refreshToolStripMenuItem_Click");
            // Refresh must put a new manager in place and have it running.
            Assert.True(Pump(() => Get<ZALRAVEXDotNETManager>(f, "m_jsrManager") != null && Get<ZALRAVEXDotNETManager>(f, "m_jsrManager") != before
                && Get<ZALRAVEXDotNETManager>(f, "m_jsrManager").ManagerState == ZALRAVEXDotNETManager.MANAGER_STATE.RUNNING));
            // The replaced manager is left NOT_STARTED.
            Assert.Equal(ZALRAVEXDotNETManager.MANAGER_STATE.NOT_STARTED, before.ManagerState);
            Form sim = Application.OpenForms.Cast<Form>().First(w => w.GetType().Name == "FormPulserReceiver" && w.Visible);
            // The new simulator window must be attached again before its two pulsers are listed.
            Call(sim, "cbAttach_MouseClick", sim, null);
            Assert.True(Pump(() => Get<ListBox>(f, "listBoxPulserSelect").Items.Count == 2));
            Exit(f);
        }

        [Fact]
        public void SavedConfiguration_IsListedAppliedReportedWhenMalformedAndDeleted()
        {
            Form1 f = StartWithSimulator();
            ZALRAVEXDotNETManager mgr = Get<ZALRAVEXDotNETManager>(f, "m_jsrManager");
            IPulserReceiver pr = mgr.GetPulserReceiver(mgr.Id);
            // Saved configurations are kept under the user's application data, in a folder for the
            // assembly name and then model SIM.
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Example Instruments", typeof(Form1).Assembly.GetName().Name, "SIM");
            Directory.CreateDirectory(dir);
            string good = Path.Combine(dir, "damping-20.json"), bad = Path.Combine(dir, "broken.json");
            pr.DampingIndex = 1;
            // DeviceConfig is built by reflection from the pulser, whose damping index is 1, and
            // saved to good; bad gets truncated JSON.
            Call(f, "SaveValuesToJson", Activator.CreateInstance(typeof(Form1).Assembly.GetType("GalleLio.DeviceConfig"), pr), good);
            File.WriteAllText(bad, "{ \"LEDBlinkModeIndex\": ");
            // Damping is reset to 0 so that applying the entry must restore index 1, which the
            // damping box shows as 20.
            pr.DampingIndex = 0;
            Call(f, "fillComboBoxInstSettings");
            ComboBox settings = Get<ComboBox>(f, "comboBoxInstSettings");
            // Entries are listed by file name without .json.
            Func<string, object> entry = name => settings.Items.Cast<object>().First(x => x.ToString() == name);
            settings.SelectedItem = entry("damping-20");
            Handler(f, "comboBoxInstSettings_SelectionChangeCommitted");
            Assert.True(Pump(() => pr.DampingIndex == 1 && Get<ComboBox>(f, "cbBoxDamping").Text == "20"));
            pr.DampingIndex = 0;
            settings.SelectedItem = entry("broken");
            Handler(f, "comboBoxInstSettings_SelectionChangeCommitted");
            // The malformed file is reported in the status bar and leaves damping at 0.
            Assert.True(Pump(() => Get<ToolStripStatusLabel>(f, "lblToaster").Text.Contains("Settings Load Fail: broken")));
            Assert.Equal(0, pr.DampingIndex);
            settings.SelectedItem = entry("damping-20");
            Handler(f, "butSettingsDelete_Click");
            // Deleting the selected entry removes its file and its list entry.
            Assert.False(File.Exists(good));
            Assert.DoesNotContain(settings.Items.Cast<object>(), x => x.ToString() == "damping-20");
            File.Delete(bad);
            Exit(f);
        }

        [Fact]
        public void About_ListsPluginsLocationsModelsAndBuildDate()
        {
            Form1 f = StartWithSimulator();
            string text = null;
            // The answer collects all text in the About window, nested controls included, and then
            // closes it.
            Answer("FormAbout", w => { text = AllText(w); w.Close(); });
            Handler(f, "aboutToolStripMenuItem_Click");
            Assert.Contains("Generic Simulator (JalviRoLib)", text);
            Assert.Contains("JalviRo.dll", text);
            Assert.Contains("SimPR", text);
            Assert.Contains("11/11/2024", text);
            Exit(f);
        }

        static string AllText(Control c)
        {
            // Joins a control's own text with that of its children, one per line, depth first.
            return c.Text + "\n" + string.Join("\n", c.Controls.Cast<Control>().Select(AllText));
        }

        [Fact]
        public void Errors_FromThePulserShowAsToastOrMessageBox()
        {
            Form1 f = StartWithSimulator();
            ZALRAVEXDotNETManager mgr = Get<ZALRAVEXDotNETManager>(f, "m_jsrManager");
            // A write of index 99 through the manager must throw, and the form reports it in the
            // status bar toast.
            Assert.ThrowsAny<Exception>(() => mgr.LowPassFilterIndex = 99);
            Assert.True(Pump(() => Get<ToolStripStatusLabel>(f, "lblToaster").Text.Contains("Excptn writing prop: LowPassFilterIndex")));
            // As started with ShowErrorBoxes: the next error waits in a message box.
            typeof(Form1).GetField("m_bShowErrorDialogs", Any).SetValue(f, true);
            // The reported flag is cleared so the next error is not treated as already reported.
            typeof(Form1).GetField("m_bExceptionAlreadyReported", Any).SetValue(f, false);
            string shown = null;
            Answer("MessageBoxForm", w => { shown = AllText(w); w.Close(); });
            // With error dialogs on, the next failing write must be shown in a message box
            // instead.
            Assert.ThrowsAny<Exception>(() => mgr.HighPassFilterIndex = 99);
            Assert.True(Pump(() => shown != null));
            Assert.Contains("Exception in Timer Tick", shown);
            Exit(f);
        }

        [Fact]
        public void Print_SendsTheWindowThroughThePrintDialogToThePdfQueue()
        {
            // The printer is cupsd's default queue on cups-pdf (set up by .ci/run); the PDF lands in its Out folder.
            const string conf = "/etc/cups/cups-pdf.conf";
            Assert.True(File.Exists(conf) && new System.Drawing.Printing.PrinterSettings().IsValid,
                "the Print test needs cupsd running with a default cups-pdf queue (see .ci/run)");
            // The output folder comes from the last line of the config that starts with "Out ", or
            // "${HOME}/PDF" if there is none; the HOME and USER placeholders are then expanded.
            string dir = (File.ReadLines(conf).LastOrDefault(l => l.StartsWith("Out ")) ?? "Out ${HOME}/PDF").Substring(4).Trim()
                .Replace("${HOME}", Environment.GetEnvironmentVariable("HOME")).Replace("${USER}", Environment.UserName);
            Func<string[]> pdfs = () => Directory.Exists(dir) ? Directory.GetFiles(dir, "*.pdf") : new string[0];
            // PDFs already present are recorded, so only a file made by this print counts.
            string[] before = pdfs();
            Form1 f = StartWithSimulator();
            // The print dialog is accepted through its AcceptButton.
            Answer("DialogForm", w => ((Button)w.AcceptButton).PerformClick());
            Handler(f, "printToolStripMenuItem_Click");
            string pdf = null;
            // A new file counts only once its text ends with %%EOF, so a PDF that is still being
            // written is not read.
            Assert.True(Pump(() => (pdf = pdfs().Except(before).FirstOrDefault()) != null && File.ReadAllText(pdf).TrimEnd().EndsWith("%%EOF"), 30000),
                "no PDF from the queue in " + dir);
            string text = File.ReadAllText(pdf);
            Assert.StartsWith("%PDF", text);
            // The printed window must arrive as a PDF with an image object in it.
            Assert.Contains("/Subtype/Image", text);
            Exit(f);
        }
    }
}

/*
 * Drives the JalviRoLib simulator plugin through ZALRAVEXDotNETManager the way the program does.
 * Each test builds a manager around a list that collects notifications, loads the plugins, sets
 * open options and turns discovery on. It then checks the collected notifications and the settings
 * it reads back. Start and Discover are the shared setup: Discover returns only after exactly one
 * DISCOVERY_COMPLETE, so the pulser list is filled for tests that select a pulser. Notifications
 * are checked through TestSupport.WaitFor, and every read of the notes list is locked. The window
 * test also swaps HOME and removes the registry key that its device selection stores.
 */
using System;
using System.Collections.Generic;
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
    /// <summary>The simulator plugin's jobs, and the manager's jobs through it, as the program joins them.</summary>
    public class JalviRoTests
    {
        /// <summary>
        /// Plugin name passed to every manager call that takes one.
        /// </summary>
        private const string Plugin = "JalviRoLib";

        private static int Count(List<EventArgsManagerNotify> notes, NOTIFY_TYPE type)
        {
            // Every read of the notes list in these tests takes this lock, because the list is
            // filled while the test thread waits.
            lock (notes) return notes.Count(n => n.NotifyType == type);
        }

        /// <summary>Loads the plugins, manages the simulator with 2 x 2 pulsers and sets the options given.</summary>
        private static ZALRAVEXDotNETManager Start(List<EventArgsManagerNotify> notes, string showWindows)
        {
            ZALRAVEXDotNETManager mgr = TestSupport.NewManager(notes);
            mgr.LoadPlugins();
            mgr.AddManagedPlugin(Plugin);
            // Clearing first leaves only the four options set below, which is the count the load
            // test checks.
            mgr.RemoveAllOpenOptions(Plugin);
            // Two instruments of two pulsers each give the four ids the discovery test expects:
            // serials 00 and 01, each with channels 0 and 1.
            mgr.AddPluginOpenOption(Plugin, "NUM_PULSERS_PER_SIM", "2");
            mgr.AddPluginOpenOption(Plugin, "NUM_SIMULATED_INSTRUMENTS", "2");
            // Callers pass "NO" for headless runs and "YES" only in the window test, which needs
            // the simulator's forms open.
            mgr.AddPluginOpenOption(Plugin, "SHOW_SIMULATOR_WINDOWS", showWindows);
            mgr.AddPluginOpenOption(Plugin, "CONNECT_ON_OPEN", "NO");
            return mgr;
        }

        /// <summary>Headless discovery: with the windows hidden the simulator attaches its instruments itself.</summary>
        private static ZALRAVEXDotNETManager Discover(List<EventArgsManagerNotify> notes)
        {
            ZALRAVEXDotNETManager mgr = Start(notes, "NO");
            // Discovery is enabled only after all options are set. The wait needs exactly one
            // DISCOVERY_COMPLETE, so a second pass would fail the assertion.
            mgr.SetDiscoveryEnable(true);
            Assert.True(TestSupport.WaitFor(() => Count(notes, NOTIFY_TYPE.DISCOVERY_COMPLETE) == 1));
            return mgr;
        }

        [Fact]
        public void Load_ListsTheSimulatorWithItsMetadataAndOpenOptions()
        {
            // No notes list is needed, because only metadata and options are read.
            ZALRAVEXDotNETManager mgr = TestSupport.NewManager(null);
            mgr.LoadPlugins();
            Assert.Contains(Plugin, mgr.GetPluginNames());
            IJSRDotNETLibMetadata md = mgr.GetPluginLibraryMetadata(Plugin);
            Assert.Equal("Generic Simulator", md.FriendlyName);
            Assert.Equal(new[] { "SimPR" }, md.SupportedModels);
            // Each option maps to an array of strings. Its range, 1 to 4, is the one the discovery
            // test leaves with the value 5.
            Assert.Equal(new[] { "int|1|4" }, mgr.GetPluginLibOpenOptions(Plugin)["NUM_SIMULATED_INSTRUMENTS"]);
            // Four options, matching the four keys Start sets.
            Assert.Equal(4, mgr.GetPluginLibOpenOptions(Plugin).Count);
            mgr.Shutdown();
        }

        [Fact]
        public void Discover_TwoInstrumentsOfTwoPulsers_RefusesACountOutOfRange()
        {
            var notes = new List<EventArgsManagerNotify>();
            ZALRAVEXDotNETManager mgr = Start(notes, "NO");
            // The criteria are the manager's own, so the value accepted here is the one discovery
            // uses.
            InstrumentOpenCriteria ioc = mgr.GetPluginOpenOptions(Plugin);
            // The value 5 is refused, and the criteria then fail to validate. Adding 2 afterwards
            // is accepted.
            Assert.False(ioc.AddOpenOption("NUM_SIMULATED_INSTRUMENTS", "5"));
            Assert.False(ioc.Validate());
            Assert.True(ioc.AddOpenOption("NUM_SIMULATED_INSTRUMENTS", "2"));
            mgr.SetDiscoveryEnable(true);
            Assert.True(TestSupport.WaitFor(() => Count(notes, NOTIFY_TYPE.DISCOVERY_COMPLETE) == 1));
            Assert.Equal(1, Count(notes, NOTIFY_TYPE.DISCOVERY_STARTED));
            // 2 instruments × 2 pulsers = 4 PULSER_RCVR_DISCOVERED notes.
            Assert.Equal(4, Count(notes, NOTIFY_TYPE.PULSER_RCVR_DISCOVERED));
            // Ids are sorted as strings so the check does not depend on the order that
            // GetPulserReceivers returns them in.
            Assert.Equal(new[] { "SIM SN: 00 CHAN# 0", "SIM SN: 00 CHAN# 1", "SIM SN: 01 CHAN# 0", "SIM SN: 01 CHAN# 1" },
                mgr.GetPulserReceivers().Select(id => id.ToString()).OrderBy(s => s));
            mgr.Shutdown();
        }

        [Fact]
        public void Select_ADiscoveredPulser_UnknownOnesGiveNotFound()
        {
            var notes = new List<EventArgsManagerNotify>();
            ZALRAVEXDotNETManager mgr = Discover(notes);
            // Takes the second discovered id. Identities are compared below by their string form.
            IPulserReceiverIdentity id = mgr.GetPulserReceivers()[1];
            mgr.SetCurrentPulserReceiver(id);
            // Selection is checked only after CURRENT_PULSER_RCVR_CHANGED arrives;
            // IsPulserReceiverSelected and Id are read after that.
            Assert.True(TestSupport.WaitFor(() => Count(notes, NOTIFY_TYPE.CURRENT_PULSER_RCVR_CHANGED) == 1));
            Assert.True(mgr.IsPulserReceiverSelected);
            Assert.Equal(id.ToString(), mgr.Id.ToString());

            // The overload taking prefix, serial and channel throws NOT_FOUND at once. Serial 07
            // was never discovered, since only 00 and 01 exist.
            Assert.Equal(ERROR_CODE.NOT_FOUND, Assert.Throws<ExceptionZALRAVEXDotNET>(() => mgr.SetCurrentPulserReceiver("SIM", "07", 0)).ErrorCode);
            // By identity the request thread finds nothing: the error goes to the notify handler, without a wait.
            mgr.SetCurrentPulserReceiver(new PulserReceiverIdentity("SIM", "07", 0));
            // The error reaches the notes as an ERROR whose message contains "could not find". The
            // wait is capped at 1500 ms.
            Assert.True(TestSupport.WaitFor(() => { lock (notes) return notes.Any(n => n.NotifyType == NOTIFY_TYPE.ERROR && n.ErrorMsg.Contains("could not find")); }, 1500));
            mgr.Shutdown();
        }

        [Fact]
        public void Settings_ReadBack_RefuseOutOfRange_RaiseStatusChanges()
        {
            var notes = new List<EventArgsManagerNotify>();
            ZALRAVEXDotNETManager mgr = Discover(notes);
            var changes = new List<string>();
            // Records the property name of each status change, under a lock like the notes list.
            mgr.StatusChangeEventHandler += (s, e) => { lock (changes) changes.Add(e.PulserProperty); };
            mgr.SetCurrentPulserReceiver(mgr.GetPulserReceivers()[0]);

            mgr.Gain = 20; mgr.PulseRepetitionFrequency = 5000; mgr.HVSupply = 200;
            mgr.LowPassFilterIndex = 2; mgr.HighPassFilterIndex = 3;
            mgr.TriggerSource = TRIGGER_SOURCE.INTERNAL; mgr.ReceiverMode = RECEIVER_MODE.THRU;
            Assert.Equal((20.0, 5000.0, 200.0), (mgr.Gain, mgr.PulseRepetitionFrequency, mgr.HVSupply));
            // Low-pass index 2 reads 500.0 from LowPassFilterValues, so the index picks an entry
            // of that array.
            Assert.Equal((2, 3, 500.0), (mgr.LowPassFilterIndex, mgr.HighPassFilterIndex, mgr.LowPassFilterValues[mgr.LowPassFilterIndex]));
            Assert.Equal((TRIGGER_SOURCE.INTERNAL, RECEIVER_MODE.THRU), (mgr.TriggerSource, mgr.ReceiverMode));
            IPulserReceiver pr = mgr.GetPulserReceiver(mgr.Id);
            // The maximum trigger-source index is the last index of the names array; for example,
            // 3 names give a maximum of 2.
            Assert.Equal(pr.PulserTriggerSourceValueNames.Length - 1, pr.PulserTriggerSourceIndexMax);

            // The manager wraps the setter's error; the simulator's own code is the base exception.
            Exception ex = Assert.Throws<ExceptionZALRAVEXDotNET>(() => mgr.PulseRepetitionFrequency = 50000);
            // GetBaseException walks the inner exceptions to the innermost one, which carries
            // VALUE_OUT_RANGE.
            Assert.Equal(ERROR_CODE.VALUE_OUT_RANGE, ((ExceptionZALRAVEXDotNET)ex.GetBaseException()).ErrorCode);
            // The refused value leaves the earlier 5000 in place.
            Assert.Equal(5000.0, mgr.PulseRepetitionFrequency);
            // Status changes can come after the setters return, so the test waits for them.
            Assert.True(TestSupport.WaitFor(() => { lock (changes) return changes.Contains("Gain") && changes.Contains("ReceiverMode"); }));
            // The HVSupply change also shows up as a PROPERTY_CHANGE notification on the manager.
            Assert.True(TestSupport.WaitFor(() => { lock (notes) return notes.Any(n => n.NotifyType == NOTIFY_TYPE.PROPERTY_CHANGE && n.PropertyName == "HVSupply"); }));
            mgr.Shutdown();
        }

        [Fact]
        public void Detach_NotifiesTheManager_ShutdownEndsAllThreads()
        {
            // Counted before the manager exists, so the final check can compare against the
            // process's starting thread count.
            int threadsBefore = System.Diagnostics.Process.GetCurrentProcess().Threads.Count;
            var notes = new List<EventArgsManagerNotify>();
            ZALRAVEXDotNETManager mgr = Discover(notes);
            IPulserReceiverIdentity id = mgr.GetPulserReceivers()[0];
            mgr.SetCurrentPulserReceiver(id);
            // Detaches the selected pulser, so the DETACH note that follows has WasCurrent set.
            mgr.ForceDetach();
            Assert.True(TestSupport.WaitFor(() => { lock (notes) return notes.Any(n => n.NotifyType == NOTIFY_TYPE.PULSER_RCVR_DETACH && n.WasCurrent); }));
            Assert.False(mgr.IsPulserReceiverSelected);
            // Four discovered pulsers minus the detached one leaves 3.
            Assert.Equal(3, mgr.GetPulserReceivers().Length);
            mgr.Shutdown();
            // After Shutdown the thread count must fall back to at most one above the starting
            // count.
            Assert.True(TestSupport.WaitFor(() => System.Diagnostics.Process.GetCurrentProcess().Threads.Count <= threadsBefore + 1));
        }

        private static string GridValue(Form form, string setting)
        {
            // Finds gridProperties anywhere under the form, including nested controls. It takes
            // the first row whose first cell equals the setting and returns the second cell as a
            // string. First throws if no such row exists.
            return ((DataGridView)form.Controls.Find("gridProperties", true)[0]).Rows.Cast<DataGridViewRow>()
                .First(r => (string)r.Cells[0].Value == setting).Cells[1].Value as string;
        }

        private static object Call(object o, string method, params object[] args)
        {
            // Finds public or non-public instance methods by name. Exceptions thrown by the method
            // come back wrapped in TargetInvocationException.
            return o.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        [Fact]
        public void Windows_ShowEachPulser_SelectADeviceJson_FollowChanges_SaveAndLoadBack()
        {
            // The simulator keeps its default device in the user's registry, under HOME on Mono.
            string home = Environment.GetEnvironmentVariable("HOME");
            // A fresh temporary HOME keeps the simulator's registry writes out of the real user
            // profile. The old value is restored at the end.
            Environment.SetEnvironmentVariable("HOME", TestSupport.NewTempDir());
            var notes = new List<EventArgsManagerNotify>();
            // With windows shown, the simulator opens one form per pulser.
            ZALRAVEXDotNETManager mgr = Start(notes, "YES");
            // As the program, whose UI thread turns on the simulator's discovery; here the test's thread is that thread.
            mgr.GetPluginLibraryInstance(Plugin).InstrumentDiscoveryEnable = true;
            // 2 × 2 pulsers give the four FormPulserReceiver windows.
            Form[] windows = Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "FormPulserReceiver").ToArray();
            Assert.Equal(4, windows.Length);
            Assert.All(windows, w => Assert.True(w.Visible));
            Form win = windows[0];

            // Save the simulator's device, make a new model of it, and choose that model in the device selector.
            string dir = TestSupport.NewTempDir(), saved = Path.Combine(dir, "saved.json"), model = Path.Combine(dir, "model.json");
            // The window's non-public PulserReceiver property is the device that gets saved.
            object pr = win.GetType().GetProperty("PulserReceiver", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(win);
            // The second argument, false, is passed as given. The call returns true when the file
            // was written.
            Assert.True((bool)Call(pr, "SaveDeviceConfig", saved, false));
            // Renames the device to MYDEV, sets HVSupply from 150.0 to 222.0 and marks impedance
            // unsupported. A Replace whose text is absent changes nothing, and the 222.00 check
            // below would then fail.
            File.WriteAllText(model, File.ReadAllText(saved).Replace("\"SIM\"", "\"MYDEV\"").Replace("\"HVSupply\": 150.0", "\"HVSupply\": 222.0")
                .Replace("\"PulserImpedanceSupported\": true", "\"PulserImpedanceSupported\": false"));
            // The selector is modal: a timer in its loop does what the user does there.
            var user = new System.Windows.Forms.Timer { Interval = 300 };
            // Polls every 300 ms. Stopping once the selector is visible makes the body run only
            // once.
            user.Tick += (s, e) =>
            {
                Form selector = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "FormDeviceSelector" && f.Visible);
                // Ticks before the selector opens do nothing.
                if (selector == null) return;
                user.Stop();
                // Adds the model file to the window's device list. This is what makes the "MYDEV
                // (model.json)" entry exist for the combo box.
                Call(win, "LoadInstrument", model);   // what the folder button does with the file picked
                ((ComboBox)selector.Controls.Find("cboxInstrument", true)[0]).SelectedItem = "MYDEV (model.json)";
                ((Button)selector.Controls.Find("btnAccept", true)[0]).PerformClick();
            };
            // The timer must be started before the menu call, because that call blocks in the
            // selector's modal loop.
            user.Start();
            // Returns only after btnAccept closes the selector. By then the grid shows the model's
            // HVSupply formatted to two decimals.
            Call(win, "setInstrumentToolStripMenuItem_Click", win, EventArgs.Empty);
            Assert.Equal("222.00", GridValue(win, "HVSupply"));

            // Attached, the host's changes show in the window.
            Call(win, "mnuItemAttach_Click", win, EventArgs.Empty);
            // Waits for the second PULSER_RCVR_DISCOVERED after attaching.
            Assert.True(TestSupport.WaitFor(() => Count(notes, NOTIFY_TYPE.PULSER_RCVR_DISCOVERED) == 2));
            // The selected pulser reports the model's 222.0 rather than the saved 150.0.
            mgr.SetCurrentPulserReceiver("SIM", "00", 0);
            Assert.Equal(222.0, mgr.HVSupply);
            mgr.Gain = 20;
            // The grid updates after the manager's setter returns, so the test waits until Gain
            // reads "20.00".
            Assert.True(TestSupport.WaitFor(() => GridValue(win, "Gain") == "20.00"));
            // Ended updates leave the window's list; one for a setting with no row is skipped.
            var pending = (System.Collections.ICollection)win.GetType().GetField("invokeList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(win);
            // invokeList holds the window's pending updates. The test waits until every one has
            // ended and left it.
            Assert.True(TestSupport.WaitFor(() => pending.Count == 0));
            // PulserImpedance has no row, because the model turned its support off.
            Call(win, "updateListViewItem", "PulserImpedance");

            // The saved file loads back as a device model.
            Assert.True((bool)Call(win, "LoadInstrument", saved));
            // The selection became the simulator's stored default: forget it, its file is temporary.
            Func<string, string> key = name => (string)win.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The registry key names are read from the window's static fields. The whole product
            // subtree is deleted under the company key.
            using (RegistryKey company = Registry.CurrentUser.OpenSubKey("Software\\" + key("CU_COMPANY_KEY"), true))
                company.DeleteSubKeyTree(key("CU_PRODUCT_KEY"));
            mgr.Shutdown();
            // The simulator's forms close after Shutdown, so the test waits until none remain
            // open.
            Assert.True(TestSupport.WaitFor(() => !Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "FormPulserReceiver")));
            // Puts the caller's HOME back.
            Environment.SetEnvironmentVariable("HOME", home);
        }
    }
}

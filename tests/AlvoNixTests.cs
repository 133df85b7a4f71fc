/*
 * Drives the HID plugin named in Plugin through a ZALRAVEXDotNETManager against a board process
 * reached over a pty pair. The tests cover discovery, unplug, settings written and read back,
 * values taken from the board's JSON description, open options, saved settings and shutdown. Each
 * test builds a Board, which starts the pty pair and the board process and lists the board in
 * SIMPLEHID_DEVICES. Start then creates a manager with discovery on, and WaitForBoard polls until
 * the board's serial appears. Boards are disposed by using blocks and managers are shut down in
 * finally blocks, so a failed assertion still releases the device for the next start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ValroLio;
using Xunit;

namespace GalleLio.Tests
{
    /// <summary>The PureView HID plugin's jobs, through the manager, against the PureView stand-in board.</summary>
    public class AlvoNixTests
    {
        /// <summary>
        /// Plugin name given to AddManagedPlugin, AddPluginOpenOption, GetInstruments and
        /// GetPluginLibraryInstance alike, so every call reaches the same plugin.
        /// </summary>
        private const string Plugin = "JSRDotNET_PureViewHid";

        /// <summary>A stand-in board on a pty pair, listed in SIMPLEHID_DEVICES while plugged.</summary>
        private sealed class Board : IDisposable
        {
            /// <summary>
            /// Host is the pty end that is listed for the plugin to open; Serial is passed to the
            /// board process with --serial and is also what WaitForBoard matches among the
            /// manager's pulsers.
            /// </summary>
            public readonly string Host, Serial;
            /// <summary>
            /// Holds the pty pair process and the board process so that Dispose can kill both.
            /// </summary>
            private readonly List<Process> m_procs = new List<Process>();

            public Board(string serial, string options)
            {
                // Each board gets a fresh folder from TestSupport.NewTempDir for its two pty ends.
                string dir = TestSupport.NewTempDir();
                Host = Path.Combine(dir, "pv.host");
                Serial = serial;
                // The pty pair is started before the board process, which is given the pv.dev end;
                // the plugin later reaches the pv.host end through the listing.
                m_procs.Add(TestSupport.PtyPair(Host, dir + "/pv.dev"));
                // The board process runs under mono with UseShellExecute off, so Process.Start
                // returns the process object that Dispose later kills.
                m_procs.Add(Process.Start(new ProcessStartInfo("mono", $"{TestSupport.DevicesExe} PureView {dir}/pv.dev --serial {serial} {options}") { UseShellExecute = false }));
                // The board is listed only after both processes have been started.
                Plug(true);
            }

            public void Plug(bool plugged)
            {
                // A plugged board is one pipe-separated entry: host path, two number fields,
                // serial and the model name that the discovery test expects back as ModelName.
                // Setting null removes the variable, so the plugin's next scan finds no board. The
                // variable is process-wide and each call overwrites it, so at most one board is
                // listed at a time.
                Environment.SetEnvironmentVariable("SIMPLEHID_DEVICES", plugged ? $"{Host}|2301|0888|{Serial}|PureView Float Board" : null);
            }

            /// <summary>The open descriptors of this process that reach the board's pty.</summary>
            public int OpenHandles()
            {
                // Counts entries of /proc/self/fd whose link target equals Host's target. The
                // tests expect 1 while the plugin holds the board open and 0 after a detach, a
                // refusal or a shutdown.
                return Directory.GetFiles("/proc/self/fd").Count(fd => LinkTarget(fd) == LinkTarget(Host));
            }

            /// <summary>
            /// readlink from libc writes a symlink's target into buf without a terminating zero and
            /// returns the byte count, or -1 on failure.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("libc")]
            private static extern int readlink(string path, byte[] buf, int size);

            private static string LinkTarget(string path)
            {
                byte[] buf = new byte[256];
                // A result of -1 or 0 gives null; otherwise only the n bytes written are decoded
                // as UTF-8.
                int n = readlink(path, buf, buf.Length);
                return (n > 0) ? System.Text.Encoding.UTF8.GetString(buf, 0, n) : null;
            }

            public void Dispose()
            {
                // The board is unlisted before its processes are killed, so the plugin sees it
                // leave. Kill failures, such as for a process that has already exited, are
                // swallowed so that every process still gets its turn.
                Plug(false);
                foreach (Process p in m_procs) { try { p.Kill(); } catch (Exception) { } }
            }
        }

        /// <summary>
        /// Writes the given JSON to description.json in a fresh folder and returns the path for
        /// --json, so a test can give the board a description holding only the fields it checks.
        /// </summary>
        private static string DescriptionFile(string json)
        {
            string file = Path.Combine(TestSupport.NewTempDir(), "description.json");
            File.WriteAllText(file, json);
            return file;
        }

        private static string ShippedDescription
        {
            // The full description kept in the repository, used where a test needs a complete
            // board.
            get { return Path.Combine(TestSupport.RepoRoot, "AlvoNix", "src", "PureView.json"); }
        }

        /// <summary>
        /// notes becomes the manager's notification sink, or null when a test reads no notices.
        /// Each option is enabled for this plugin with the value ENABLE. Discovery is turned on
        /// last, so the options are already set when scanning starts.
        /// </summary>
        private static ZALRAVEXDotNETManager Start(List<EventArgsManagerNotify> notes, params string[] options)
        {
            ZALRAVEXDotNETManager mgr = TestSupport.NewManager(notes);
            mgr.LoadPlugins();
            mgr.AddManagedPlugin(Plugin);
            foreach (string option in options)
                mgr.AddPluginOpenOption(Plugin, option, "ENABLE");
            mgr.SetDiscoveryEnable(true);
            return mgr;
        }

        private static IPulserReceiver WaitForBoard(ZALRAVEXDotNETManager mgr, Board board)
        {
            IPulserReceiver pr = null;
            // The assignment inside the condition keeps the match: each identity is mapped to its
            // pulser, and the first whose serial equals the board's is taken. If the wait runs
            // out, the last attempt's result, null, is returned.
            TestSupport.WaitFor(() => (pr = mgr.GetPulserReceivers().Select(mgr.GetPulserReceiver).FirstOrDefault(p => p.Id.InstrumentId.SerialNum == board.Serial)) != null);
            return pr;
        }

        [Fact]
        public void Discover_BoardAppearsWithModelAndSerial_UnplugDetachesIt()
        {
            List<EventArgsManagerNotify> notes = new List<EventArgsManagerNotify>();
            using (Board board = new Board("PVD01", "--json " + ShippedDescription))
            {
                ZALRAVEXDotNETManager mgr = Start(notes);
                try
                {
                    IPulserReceiver pr = WaitForBoard(mgr, board);
                    Assert.NotNull(pr);
                    Assert.Equal("PureView Float Board", pr.Id.InstrumentId.ModelName);
                    // The discovered notice must carry serial PVD01 and pulser index 0. notes is
                    // searched through a ToArray copy, because the manager may still be adding to
                    // the list.
                    Assert.True(TestSupport.WaitFor(() => notes.ToArray().Any(n => n.NotifyType == NOTIFY_TYPE.PULSER_RCVR_DISCOVERED && n.Serial == "PVD01" && n.PRIndex == 0)));

                    // A subscriber that reads a setting on the pulser's event thread while the unplug detaches it holds the detach up no longer than a moment.
                    var inHandler = new ManualResetEventSlim();
                    // The criteria name only Gain, so the Gain write below is the change that
                    // reaches the handler.
                    pr.StatusChangePropertyCriteria = new PropertyChangeEventCriteria(new[] { "Gain" });
                    pr.StatusChangeEventHandler += (s, e) =>
                    {
                        // The handler acts once: other change types, and any event after the
                        // first, return at once.
                        if (e.ChangeType != STATUS_CHANGE.PROPERTY_CHANGE || inHandler.IsSet) return;
                        inHandler.Set();
                        // The handler holds the event thread for up to 10 s until the pulser
                        // reports DETACHED, then reads Gain. Any ExceptionZALRAVEXDotNET from that
                        // read is swallowed, so the test checks only that the detach is not held
                        // up.
                        SpinWait.SpinUntil(() => pr.State == PulserReceiverState.DETACHED, 10000);
                        try { double gain = pr.Gain; } catch (ExceptionZALRAVEXDotNET) { }
                    };
                    pr.Gain = 12;
                    // Waiting until the handler is entered makes the unplug below happen while the
                    // event thread is held inside it.
                    Assert.True(inHandler.Wait(5000));
                    board.Plug(false);
                    Assert.True(TestSupport.WaitFor(() => notes.ToArray().Any(n => n.NotifyType == NOTIFY_TYPE.PULSER_RCVR_DETACH && n.Serial == "PVD01")));
                    // After the detach notice, the pulser is DETACHED, the plugin lists no
                    // instruments and no descriptor to the pty remains open.
                    Assert.Equal(PulserReceiverState.DETACHED, pr.State);
                    Assert.Empty(mgr.GetInstruments(Plugin));
                    Assert.Equal(0, board.OpenHandles());
                }
                finally { mgr.Shutdown(); }
            }
        }

        [Fact]
        public void Settings_AreSentToTheBoardAndReadBack_UnknownPropertyRefusedWithTheBoardsError()
        {
            // The --unknown option gives the property code the board refuses, which the
            // trigger-count check below relies on.
            using (Board board = new Board("PVS01", "--unknown 0a --json " + ShippedDescription))
            {
                ZALRAVEXDotNETManager mgr = Start(null);
                try
                {
                    IPulserReceiver pr = WaitForBoard(mgr, board);
                    // Each setting is written through the plugin; the second manager below must
                    // read back these same values from the board.
                    pr.Gain = 12;
                    pr.PulseRepetitionFrequencyIndex = 3;
                    pr.HVSupplyIndex = 2;
                    pr.LowPassFilterIndex = 1;
                    pr.HighPassFilterIndex = 2;
                    pr.DampingIndex = 3;
                    pr.TriggerEdgePolarity = TRIGGER_POLARITY.FALLING;
                    pr.LEDBlinkModeIndex = 2;
                    // A gain of 61 must be refused with VALUE_OUT_RANGE.
                    Assert.Equal(ERROR_CODE.VALUE_OUT_RANGE, Assert.Throws<ExceptionZALRAVEXDotNET>(() => pr.Gain = 61).ErrorCode);
                    // Trigger count (0x0A) is a property this board lacks.
                    Assert.Equal(ERROR_CODE.OPERATION_NOT_SUPPORTED, Assert.Throws<ExceptionZALRAVEXDotNET>(() => pr.PulserTriggerCount).ErrorCode);
                }
                finally { mgr.Shutdown(); }

                // A new manager reads what the board kept.
                mgr = Start(null);
                try
                {
                    IPulserReceiver pr = WaitForBoard(mgr, board);
                    // The expected values follow the writes in order. Gain is a double, so it
                    // compares as 12.0; the indices are boxed ints and the polarity is the enum
                    // value.
                    Assert.Equal(new object[] { 12.0, 3, 2, 1, 2, 3, TRIGGER_POLARITY.FALLING, 2 },
                        new object[] { pr.Gain, pr.PulseRepetitionFrequencyIndex, pr.HVSupplyIndex, pr.LowPassFilterIndex, pr.HighPassFilterIndex, pr.DampingIndex, pr.TriggerEdgePolarity, pr.LEDBlinkModeIndex });
                }
                finally { mgr.Shutdown(); }
            }
        }

        [Fact]
        public void ProgramRefresh_ReadsPulserModelByNameAndTriggerSourceNamesFromTheDescription()
        {
            // The description carries only a pulser model name and two trigger source names.
            using (Board board = new Board("PVR01", "--json " + DescriptionFile("{ \"PulserModelName\": \"PV-R\", \"PulserTriggerSourceValueNames\": [\"Internal\", \"External\"] }")))
            {
                ZALRAVEXDotNETManager mgr = Start(null);
                try
                {
                    IPulserReceiver pr = WaitForBoard(mgr, board);
                    // Support is asked for as PulserModelName, while the value is fetched as
                    // PulserModel; both must resolve to the description's "PV-R".
                    Assert.True(pr.IsPulserSettingSupported("PulserModelName"));
                    Assert.Equal("PV-R", pr.GetPulserPropertyValue("PulserModel"));
                    Assert.Equal(new[] { "Internal", "External" }, pr.PulserTriggerSourceValueNames);
                }
                finally { mgr.Shutdown(); }
            }
        }

        [Fact]
        public void SerialAndEepromSize_ComeFromTheBoard()
        {
            // --eeprom 2048 sets the EEPROM size the board reports, which must then appear in
            // Info.
            using (Board board = new Board("PVQ01", "--eeprom 2048 --json " + ShippedDescription))
            {
                ZALRAVEXDotNETManager mgr = Start(null);
                try
                {
                    IPulserReceiver pr = WaitForBoard(mgr, board);
                    Assert.Equal("PVQ01", pr.UnitSerialNum);
                    pr.UnitSerialNum = "PVQ02";
                    // Read with the DIRECT role, the serial must be the one just written.
                    Assert.Equal("PVQ02", pr.GetPulserPropertyValue(PROP_NAMES.UNITSERIALNUM, PulserPropertyRole.DIRECT));
                    string[] info = pr.Info;
                    // Info alternates names and values, so each value sits one place after its
                    // name.
                    Assert.Equal("2048", info[Array.IndexOf(info, "EEPROM Size") + 1]);
                    Assert.Equal("PVQ02", info[Array.IndexOf(info, "ReceiverSerialNum") + 1]);
                }
                finally { mgr.Shutdown(); }
            }
        }

        [Fact]
        public void EepromDescription_GivesTheReportedValues_CorruptedEepromRefusedUnlessAllowed()
        {
            // One description serves both boards below: gain range, maximum frequency, two
            // low-pass values and pulse energy names.
            string description = DescriptionFile("{ \"GainMin\": 5, \"GainMax\": 45, \"MaxFrequency\": 22, \"LowPassFilterValues\": [7.5, 15], \"PulseEnergyIndexSupported\": true, \"PulseEnergyValueNames\": [\"Soft\", \"Hard\"] }");
            using (Board board = new Board("PVE01", "--json " + description))
            {
                ZALRAVEXDotNETManager mgr = Start(null);
                try
                {
                    IPulserReceiver pr = WaitForBoard(mgr, board);
                    // Boxed doubles compare by value, so the JSON integers 5, 45 and 22 must come
                    // back as the doubles 5.0, 45.0 and 22.0.
                    Assert.Equal(new object[] { 5.0, 45.0, 22.0 }, new object[] { pr.GainMin, pr.GainMax, pr.MaxFrequency });
                    // The array is of doubles, so 15 here means 15.0.
                    Assert.Equal(new[] { 7.5, 15 }, pr.LowPassFilterValues);
                    Assert.Equal(new[] { "Soft", "Hard" }, pr.PulseEnergyValueNames);
                }
                finally { mgr.Shutdown(); }
            }

            List<EventArgsManagerNotify> notes = new List<EventArgsManagerNotify>();
            // With --corrupt and no allow option, the plugin must report EEPROM_CONTENT_ERROR,
            // list no pulser and release the pty.
            using (Board board = new Board("PVE02", "--corrupt --json " + description))
            {
                ZALRAVEXDotNETManager mgr = Start(notes);
                try
                {
                    Assert.True(TestSupport.WaitFor(() => notes.ToArray().Any(n => n.NotifyType == NOTIFY_TYPE.ERROR && n.ExceptionTypeInfo.Contains("EEPROM_CONTENT_ERROR"))));
                    Assert.Empty(mgr.GetPulserReceivers());
                    Assert.True(TestSupport.WaitFor(() => board.OpenHandles() == 0));
                }
                finally { mgr.Shutdown(); }

                // ALLOW_CORRUPTED_EEPROM makes the same board accepted, but with no low-pass
                // values.
                mgr = Start(null, "ALLOW_CORRUPTED_EEPROM");
                try
                {
                    IPulserReceiver pr = WaitForBoard(mgr, board);
                    Assert.NotNull(pr);
                    Assert.Empty(pr.LowPassFilterValues);
                }
                finally { mgr.Shutdown(); }
            }
        }

        [Fact]
        public void OpenOptions_BuiltInDescriptionForBlankEeprom_HardwareIdMismatchRefusedUnlessAllowed()
        {
            // An empty option string gives a board with no description; with ALLOW_HARDCODED_JSON
            // the plugin uses its built-in one, whose GainMax is 60.
            using (Board board = new Board("PVO01", ""))
            {
                ZALRAVEXDotNETManager mgr = Start(null, "ALLOW_HARDCODED_JSON");
                try
                {
                    IPulserReceiver pr = WaitForBoard(mgr, board);
                    Assert.Equal(60.0, pr.GainMax);
                }
                finally { mgr.Shutdown(); }
            }

            List<EventArgsManagerNotify> notes = new List<EventArgsManagerNotify>();
            // A MainBoardId of 7 must be refused as PULSER_RECEIVER_MISMATCH unless
            // ALLOW_HWID_MISMATCH is given.
            using (Board board = new Board("PVO02", "--json " + DescriptionFile("{ \"MainBoardId\": 7 }")))
            {
                ZALRAVEXDotNETManager mgr = Start(notes);
                try
                {
                    Assert.True(TestSupport.WaitFor(() => notes.ToArray().Any(n => n.NotifyType == NOTIFY_TYPE.ERROR && n.ExceptionTypeInfo.Contains("PULSER_RECEIVER_MISMATCH"))));
                    Assert.Empty(mgr.GetPulserReceivers());
                }
                finally { mgr.Shutdown(); }

                mgr = Start(null, "ALLOW_HWID_MISMATCH");
                try { Assert.NotNull(WaitForBoard(mgr, board)); }
                finally { mgr.Shutdown(); }
            }
        }

        [Fact]
        public void SavedSettings_AppliedToTheBoard_RestoreTheSavedGain()
        {
            using (Board board = new Board("PVG01", "--json " + ShippedDescription))
            {
                ZALRAVEXDotNETManager mgr = Start(null);
                try
                {
                    IPulserReceiver pr = WaitForBoard(mgr, board);
                    // The manager's Gain acts on its current pulser, so this board is made current
                    // first.
                    mgr.SetCurrentPulserReceiver(pr.Id);
                    mgr.Gain = 40;
                    // SaveChangeAndApply is given a change that moves Gain to 10. Afterwards the
                    // gain must be the 40 in force before that change.
                    TestSupport.SaveChangeAndApply(mgr, () => mgr.Gain = 10);
                    Assert.Equal(40.0, mgr.Gain);
                }
                finally { mgr.Shutdown(); }
            }
        }

        [Fact]
        public void Shutdown_DetachesThePulserStopsDiscoveryAndClosesTheDevice()
        {
            using (Board board = new Board("PVX01", "--json " + ShippedDescription))
            {
                // The thread count is taken before the manager starts; after shutdown it may
                // exceed this count by at most one.
                int threadsBefore = Process.GetCurrentProcess().Threads.Count;
                ZALRAVEXDotNETManager mgr = Start(null);
                // The library instance is fetched before shutdown so that its identities can still
                // be checked afterwards.
                IJSRDotNET lib = mgr.GetPluginLibraryInstance(Plugin);
                IPulserReceiver pr = WaitForBoard(mgr, board);
                // Exactly one descriptor reaches the pty while the board is open.
                Assert.Equal(1, board.OpenHandles());
                // As the program does: its status-change criteria, then a setting written.
                pr.StatusChangePropertyCriteria = new PropertyChangeEventCriteria(new[] { "HVSupplyIndex" });
                pr.HVSupplyIndex = 1;
                // After shutdown the pulser must be DETACHED, the pty released, the library's
                // identities cleared and the extra threads gone.
                mgr.Shutdown();
                Assert.Equal(PulserReceiverState.DETACHED, pr.State);
                Assert.Equal(0, board.OpenHandles());
                Assert.Empty(lib.InstrumentIdentities);
                Assert.True(TestSupport.WaitFor(() => Process.GetCurrentProcess().Threads.Count <= threadsBefore + 1));
            }
        }
    }
}

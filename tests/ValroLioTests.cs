/*
 * Tests the core library through its public surface: loading plugins from a folder, describing a
 * selected pulser's settings, building and parsing id strings, and checking open options against
 * merged specs. Tests that build a manager call Shutdown when done. The first test compares the
 * process thread count with the count taken before any manager exists, allowing one extra thread.
 * The settings test needs a plugin named JalviRoLib that LoadPlugins finds with no argument, and
 * it polls a notification list that it reads under a lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ValroLio;
using Xunit;

namespace GalleLio.Tests
{
    /// <summary>The core library's own jobs: plugin folders, setting descriptions, identities and open options.</summary>
    public class ValroLioTests
    {
        /// <summary>A plugin with nothing to discover: only its open criteria are used.</summary>
        private class SpecLib : JSRDotNET
        {
            /// <summary>
            /// Each override returns null, an empty array or does nothing, so the class can be
            /// built with nothing to discover and only its InstrumentOpenCriteria is exercised.
            /// </summary>
            public override IPulserReceiver GetPulserReceiver(IPulserReceiverIdentity id) { return null; }
            public override IInstrumentIdentity[] InstrumentIdentities { get { return new IInstrumentIdentity[0]; } }
            public override IPulserReceiver[] GetPulserReceivers(IInstrumentIdentity instId) { return new IPulserReceiver[0]; }
            public override IPulserReceiver[] GetPulserReceivers(string modelName, string serialNum) { return new IPulserReceiver[0]; }
            protected override void doShutdown() { }
            protected override void enableInstrumentDiscovery(bool enable, InstrumentOpenCriteria ioc, bool validated) { }
        }

        [Fact]
        public void LoadPlugins_EmptyFolderGivesNoNames_MissingFolderRaises_ShutdownEndsThreads()
        {
            // Taken before either manager exists, so the final check measures only threads the
            // managers leave behind.
            int threadsBefore = System.Diagnostics.Process.GetCurrentProcess().Threads.Count;
            ZALRAVEXDotNETManager mgr = new ZALRAVEXDotNETManager(null);
            mgr.PluginPath = TestSupport.NewTempDir();
            // An empty folder is not an error: no plugin names, and the state still reaches
            // PLUGINS_LOADED.
            mgr.LoadPlugins(null);
            Assert.Empty(mgr.GetPluginNames());
            Assert.Equal(ZALRAVEXDotNETManager.MANAGER_STATE.PLUGINS_LOADED, mgr.ManagerState);
            // With no pulser selected, reading Gain raises NO_PULSER_RCVR_SELECTED instead of
            // returning a value.
            Assert.Equal(ERROR_CODE.NO_PULSER_RCVR_SELECTED, Assert.Throws<ExceptionZALRAVEXDotNET>(() => mgr.Gain).ErrorCode);
            mgr.Shutdown();

            ZALRAVEXDotNETManager mgr2 = new ZALRAVEXDotNETManager(null);
            // The subfolder is never created, so loading must fail with PLUGIN_LOAD_ERROR.
            mgr2.PluginPath = Path.Combine(TestSupport.NewTempDir(), "none");
            ExceptionZALRAVEXDotNET e = Assert.Throws<ExceptionZALRAVEXDotNET>(() => mgr2.LoadPlugins(null));
            Assert.Equal(ERROR_CODE.PLUGIN_LOAD_ERROR, e.ErrorCode);
            mgr2.Shutdown();
            Assert.True(TestSupport.WaitFor(() => System.Diagnostics.Process.GetCurrentProcess().Threads.Count <= threadsBefore + 1));
        }

        [Fact]
        public void PulserSettings_DescribeTheCurrentPulsersSettingsWithRolesAndUnits()
        {
            var notes = new List<EventArgsManagerNotify>();
            ZALRAVEXDotNETManager mgr = TestSupport.NewManager(notes);
            // Kept as a lambda so the same sequence can run again after Shutdown, showing the
            // manager can be restarted.
            Action start = () =>
            {
                mgr.LoadPlugins();
                mgr.AddManagedPlugin("JalviRoLib");
                mgr.AddPluginOpenOption("JalviRoLib", "SHOW_SIMULATOR_WINDOWS", "NO");
                mgr.SetDiscoveryEnable(true);
                // Discovery finishes asynchronously, so the test polls for a DISCOVERY_COMPLETE
                // note, holding the list's lock while it searches.
                Assert.True(TestSupport.WaitFor(() => { lock (notes) return notes.Any(n => n.NotifyType == NOTIFY_TYPE.DISCOVERY_COMPLETE); }));
                // Takes the first discovered pulser, so at least one must have been found; the
                // selection is also awaited.
                mgr.SetCurrentPulserReceiver(mgr.GetPulserReceivers()[0]);
                Assert.True(TestSupport.WaitFor(() => mgr.IsPulserReceiverSelected));
            };
            start();

            // As the program asks: the current pulser's settings, described from its attributed properties.
            Dictionary<string, PulserSettingInfo> settings = mgr.PulserSettings.ToDictionary(p => p.SettingName);
            Assert.Contains(PulserPropertyRole.DIRECT, settings["Gain"].ListOfRoles);
            Assert.Contains(PulserPropertyRole.MAX, settings["Gain"].ListOfRoles);
            Assert.Equal(PROPERTY_UNITS.UNIT_DB, settings["Gain"].Units);
            Assert.Equal(PROPERTY_UNITS.UNIT_HERTZ, settings["PulseRepetitionFrequency"].Units);
            Assert.Contains(PulserPropertyRole.INDEXVALUES, settings["LowPassFilter"].ListOfRoles);
            // The exact value stored at index 1 is its own nearest value, so the index returned is
            // 1.
            Assert.Equal(1, settings["LowPassFilter"].GetNearestIndexValue(settings["LowPassFilter"].IndexValues[1]));
            // The setting name joined with the role's suffix: Gain plus INDEXMAX gives
            // GainIndexMax.
            Assert.Equal("GainIndexMax", PulserSettingInfo.MakePropertyName("Gain", PulserPropertyRole.INDEXMAX));

            // Shut down and loaded again, the same manager discovers and reads as before.
            mgr.Shutdown();
            // Cleared so the second wait needs a fresh DISCOVERY_COMPLETE rather than the first
            // run's.
            lock (notes) notes.Clear();
            start();
            Assert.Equal(PROPERTY_UNITS.UNIT_DB, mgr.PulserSettings.First(p => p.SettingName == "Gain").Units);
            mgr.Shutdown();
        }

        [Fact]
        public void IdStrings_RoundTripAndRefuseMalformed()
        {
            // Surrounding spaces in the model are trimmed, so parsing gives back DPR500, 1234 and
            // 1.
            string id = ZALRAVEXDotNETManager.MakeIdString(" DPR500 ", "1234", 1);
            ZALRAVEXDotNETManager.ParseIdString(id, out string model, out string serial, out int idx);
            Assert.Equal(("DPR500", "1234", 1), (model, serial, idx));
            // A blank serial produces an empty id instead of an error.
            Assert.Equal("", ZALRAVEXDotNETManager.MakeIdString("DPR500", " ", 0));
            Assert.Equal(ERROR_CODE.INVALID_ARGUMENT, Assert.Throws<ExceptionZALRAVEXDotNET>(() => ZALRAVEXDotNETManager.ParseIdString("", out model, out serial, out idx)).ErrorCode);
            // Only two comma-separated fields, or a non-numeric index as in the next line, is out
            // of range.
            Assert.Equal(ERROR_CODE.VALUE_OUT_RANGE, Assert.Throws<ExceptionZALRAVEXDotNET>(() => ZALRAVEXDotNETManager.ParseIdString("A, B", out model, out serial, out idx)).ErrorCode);
            Assert.Equal(ERROR_CODE.VALUE_OUT_RANGE, Assert.Throws<ExceptionZALRAVEXDotNET>(() => ZALRAVEXDotNETManager.ParseIdString("A, B, x", out model, out serial, out idx)).ErrorCode);
        }

        [Fact]
        public void OpenCriteria_AcceptOnlyWhatTheMergedSpecAllows()
        {
            SpecLib lib = new SpecLib();
            // Before any Configure call, the criteria do not validate.
            Assert.False(lib.InstrumentOpenCriteria.Validate());
            // Configured twice, as a plugin constructor and the loader do: the specs merge.
            lib.Configure("", new Dictionary<string, List<string>> { { "MODE", new List<string> { "ON", "OFF" } } });
            // The second call adds the COUNT spec to the existing MODE spec and sets the GUID,
            // which is stored in upper case.
            lib.Configure("guid-1", new Dictionary<string, List<string>> { { "COUNT", new List<string> { "int|1|4" } } });
            InstrumentOpenCriteria ioc = lib.InstrumentOpenCriteria;
            Assert.Equal("GUID-1", ioc.GetOpenOption(InstrumentOpenCriteria.GUID));
            // Option names and listed values are matched without regard to case.
            Assert.True(ioc.AddOpenOption("mode", "off"));
            Assert.False(ioc.AddOpenOption("MODE", "MAYBE"));
            Assert.True(ioc.AddOpenOption("MODE", "ON"));
            // The bounds in int|1|4 are inclusive: 4 is accepted, while 5 and 0 are refused.
            Assert.True(ioc.AddOpenOption("COUNT", "4"));
            Assert.False(ioc.AddOpenOption("COUNT", "5"));
            Assert.False(ioc.AddOpenOption("COUNT", "0"));
            Assert.False(ioc.AddOpenOption("OTHER", "1"));
            // The test expects refused options to remain recorded, so validation fails until OTHER
            // is removed and COUNT holds an allowed value.
            Assert.False(ioc.Validate());
            ioc.RemoveOpenOption("OTHER");
            ioc.AddOpenOption("COUNT", "2");
            Assert.True(ioc.Validate());
        }
    }
}

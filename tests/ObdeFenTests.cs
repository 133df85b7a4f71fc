using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ValroLio;
using Xunit;

namespace GalleLio.Tests
{
    /// <summary>The DPR650 plugin's jobs, through the manager with the real plugin and the DPR650 stand-in.</summary>
    public class ObdeFenTests
    {
        const string Plugin = "ZALRAVEXDotNET_Dpr650";

        /// <summary>A DPR650 stand-in (stubs/Devices mode Dpr650) on a socat pty pair, listed in SIMPLEHID_DEVICES.</summary>
        sealed class Dpr650StandIn : IDisposable
        {
            readonly Process m_socat, m_device;

            /// <summary>
            /// The device process gets one end of the pty pair, and the manager is pointed at the
            /// other through the environment.
            /// </summary>
            public Dpr650StandIn(string serial, bool dual)
            {
                string dir = TestSupport.NewTempDir();
                string host = Path.Combine(dir, "dpr650.host"), dev = Path.Combine(dir, "dpr650.dev");
                m_socat = TestSupport.PtyPair(host, dev);
                // Input redirection, which needs UseShellExecute off, is what Send writes to.
                m_device = Process.Start(new ProcessStartInfo("mono", $"{TestSupport.DevicesExe} Dpr650 {dev} {(dual ? "dual" : "single")} {serial}")
                { UseShellExecute = false, RedirectStandardInput = true });
                Environment.SetEnvironmentVariable("SIMPLEHID_DEVICES", $"{host}|2301|7882|{serial}|DPR650");
            }

            /// <summary>Acts on the stand-in's hardware: "rp 0|1", "fault".</summary>
            public void Send(string line)
            {
                m_device.StandardInput.WriteLine(line);
                m_device.StandardInput.Flush();
            }

            /// <summary>Unplugs it: socat ends on TERM and removes the links.</summary>
            public void Stop()
            {
                // The HasExited checks let Stop run twice: once by a test to unplug, and again
                // from Dispose.
                if (!m_device.HasExited) m_device.Kill();
                // The kill command sends TERM by default, which gives socat the chance to remove
                // its links.
                if (!m_socat.HasExited) Process.Start("kill", m_socat.Id.ToString()).WaitForExit();
                m_socat.WaitForExit();
            }

            public void Dispose()
            {
                Stop();
                Environment.SetEnvironmentVariable("SIMPLEHID_DEVICES", null);
            }
        }

        static ZALRAVEXDotNETManager Start(List<EventArgsManagerNotify> notes)
        {
            ZALRAVEXDotNETManager mgr = TestSupport.NewManager(notes);
            mgr.LoadPlugins();
            mgr.AddManagedPlugin(Plugin);
            mgr.SetDiscoveryEnable(true);
            return mgr;
        }

        /// <summary>
        /// Waits up to 30 s for exactly count pulsers. A dual unit has indexes 0 and 1, and index 0
        /// is returned.
        /// </summary>
        static IPulserReceiver WaitForPulser(ZALRAVEXDotNETManager mgr, int count)
        {
            Assert.True(TestSupport.WaitFor(() => mgr.GetPulserReceivers().Length == count, 30000), "pulser/receivers found: " + mgr.GetPulserReceivers().Length);
            // The lowest index comes first after sorting.
            return mgr.GetPulserReceiver(mgr.GetPulserReceivers().OrderBy(id => id.PulserReceiverIndex).First());
        }

        [Fact]
        public void Discovery_SingleAndDual_AppearWithIdentity_AndDetachWhenUnplugged()
        {
            List<EventArgsManagerNotify> notes = new List<EventArgsManagerNotify>();
            ZALRAVEXDotNETManager mgr = Start(notes);
            try
            {
                using (Dpr650StandIn dev = new Dpr650StandIn("D650A", false))
                {
                    IPulserReceiver pr = WaitForPulser(mgr, 1);
                    Assert.Equal("DPR650", pr.Id.InstrumentId.ModelName);
                    Assert.Equal("D650A", pr.Id.InstrumentId.SerialNum);
                    Assert.Equal("0.146", pr.GetPulserPropertyValue("ReceiverFirmwareVer"));
                    // Unplugged inside the using block. Dispose then finds both processes already
                    // ended.
                    dev.Stop();
                    Assert.True(TestSupport.WaitFor(() => mgr.GetPulserReceivers().Length == 0, 15000), "not detached");
                    lock (notes) Assert.Contains(notes, n => n.NotifyType == NOTIFY_TYPE.PULSER_RCVR_DETACH);
                }
                using (new Dpr650StandIn("D650B", true))
                {
                    WaitForPulser(mgr, 2);
                    Assert.Equal(new[] { 0, 1 }, mgr.GetPulserReceivers().Select(id => id.PulserReceiverIndex).OrderBy(i => i));
                }
            }
            finally
            {
                // Shutdown runs even when an assertion fails, so its threads do not outlive the
                // test.
                mgr.Shutdown();
            }
        }

        /// <summary>The notes for a property change to the value given.</summary>
        static bool Changed(List<EventArgsManagerNotify> notes, string property, object value)
        {
            lock (notes) return notes.Any(n => n.NotifyType == NOTIFY_TYPE.PROPERTY_CHANGE && n.PropertyName == property && Equals(n.NewValue, value));
        }

        [Fact]
        public void Settings_SetThroughTheManager_ReadBackFromTheStandIn_OutOfRangeRefused()
        {
            ZALRAVEXDotNETManager mgr = Start(null);
            try
            {
                using (new Dpr650StandIn("D650C", false))
                {
                    IPulserReceiver pr = WaitForPulser(mgr, 1);
                    mgr.SetCurrentPulserReceiver(pr.Id);
                    mgr.Gain = 30.5; mgr.HVSupply = 200; mgr.HVSupplyEnable = true; mgr.PulseRepetitionFrequency = 500;
                    mgr.DampingIndex = 2; pr.SetPulserPropertyValue("PulseEnergyIndex", 1); mgr.LowPassFilterIndex = 2; mgr.HighPassFilterIndex = 1;
                    mgr.TriggerEnable = true; mgr.TriggerSource = TRIGGER_SOURCE.INTERNAL; mgr.TriggerImpedance = TRIGGER_IMPEDANCE.LOW_Z;
                    mgr.LEDBlinkModeIndex = 1; mgr.ReceiverMode = RECEIVER_MODE.THRU;
                    // The expected types must match what the plugin returns: doubles for levels,
                    // ints for indexes, bools and enums.
                    Assert.Equal(new object[] { 30.5, 200.0, true, 500.0, 2, 1, 2, 1, true, TRIGGER_SOURCE.INTERNAL, TRIGGER_IMPEDANCE.LOW_Z, 1, RECEIVER_MODE.THRU },
                        new[] { "Gain", "HVSupply", "HVSupplyEnable", "PulseRepetitionFrequency", "DampingIndex", "PulseEnergyIndex", "LowPassFilterIndex",
                            "HighPassFilterIndex", "TriggerEnable", "TriggerSource", "TriggerImpedance", "LEDBlinkModeIndex", "ReceiverMode" }
                        .Select(name => mgr.GetPulserPropertyValue(name)));
                    Assert.Throws<ExceptionZALRAVEXDotNET>(() => mgr.HVSupply = 1000);
                    ExceptionZALRAVEXDotNET e = Assert.Throws<ExceptionZALRAVEXDotNET>(() => mgr.LowPassFilterIndex = 99);
                    Assert.Equal(ERROR_CODE.INDEX_OOR, ((ExceptionZALRAVEXDotNET)e.InnerException.InnerException).ErrorCode);
                    // Refused values leave the earlier 2 and 200.0 in place.
                    Assert.Equal(2, mgr.LowPassFilterIndex);
                    Assert.Equal(200.0, mgr.HVSupply);
                    // One fine attenuation code loads both DACs alike.
                    pr.SetPulserPropertyValue("FineAttenuation", (byte)0x40);
                    // The code 0x40 in each byte gives 0x4040.
                    Assert.Equal(0x4040, pr.GetPulserPropertyValue("Rcvr_FINEGAINVDACS"));
                }
            }
            finally
            {
                mgr.Shutdown();
            }
        }

        [Fact]
        public void StatusPolling_PulsingRemotePulserAndOverload_ArriveAsEvents()
        {
            List<EventArgsManagerNotify> notes = new List<EventArgsManagerNotify>();
            ZALRAVEXDotNETManager mgr = Start(notes);
            try
            {
                using (Dpr650StandIn dev = new Dpr650StandIn("D650D", false))
                {
                    mgr.SetCurrentPulserReceiver(WaitForPulser(mgr, 1).Id);
                    mgr.TriggerSource = TRIGGER_SOURCE.INTERNAL;
                    mgr.TriggerEnable = true;
                    // Pulsing is reported by polling once the internal trigger is on.
                    Assert.True(TestSupport.WaitFor(() => Changed(notes, "PulserIsPulsing", true)));
                    dev.Send("rp 0");
                    Assert.True(TestSupport.WaitFor(() => Changed(notes, "IsPulserPresent", false)));
                    dev.Send("rp 1");
                    Assert.True(TestSupport.WaitFor(() => Changed(notes, "PulserSerialNum", "RPD650D-1")));
                    mgr.HVSupplyEnable = true;
                    // Cleared so the ERROR note checked below can only come from the fault.
                    lock (notes) notes.Clear();
                    dev.Send("fault");
                    Assert.True(TestSupport.WaitFor(() => Changed(notes, "HVSupplyEnable", false)));
                    lock (notes) Assert.Contains(notes, n => n.NotifyType == NOTIFY_TYPE.ERROR);
                }
            }
            finally
            {
                mgr.Shutdown();
            }
        }

        [Fact]
        public void Diagnostics_VoltagesTransferStatsAndTemperatures_ReadFromTheStandIn()
        {
            ZALRAVEXDotNETManager mgr = Start(null);
            try
            {
                using (new Dpr650StandIn("D650E", false))
                {
                    IPulserReceiver pr = WaitForPulser(mgr, 1);
                    double[] volts = (double[])pr.GetPulserPropertyValue("DiagnosticVoltages");
                    // Rounded to two places because the readings are converted values. The nine
                    // values are checked in order.
                    Assert.Equal(new[] { 10.0, 8.0, 5.0, 3.3, -8.0, -5.0, 2.5, 2.5, 2.5 }, volts.Select(v => Math.Round(v, 2)));
                    int[] stats = (int[])pr.GetPulserPropertyValue("xferStats");
                    Assert.True(stats[1] > 0 && stats[0] == 0, string.Join(",", stats));
                    // A second read must show index 1 grown past the first read.
                    Assert.True(((int[])pr.GetPulserPropertyValue("xferStats"))[1] > stats[1]);
                    // Boxed ints, so the expected values are written as ints.
                    Assert.Equal(38, pr.GetPulserPropertyValue("RcvrDieTemp"));
                    Assert.Equal(36, pr.GetPulserPropertyValue("RPDieTemp"));
                    Assert.Equal("D650E-1", pr.UnitSerialNum);
                }
            }
            finally
            {
                mgr.Shutdown();
            }
        }

        [Fact]
        public void FactoryCode_WrongAnswerRefusedAndRerolled_FactorySettingsRefusedWithoutIt()
        {
            ZALRAVEXDotNETManager mgr = Start(null);
            try
            {
                using (new Dpr650StandIn("D650F", false))
                {
                    IPulserReceiver pr = WaitForPulser(mgr, 1);
                    int challenge = (int)pr.GetPulserPropertyValue("FactoryCode");
                    // Returning the challenge unchanged is a wrong answer. It is refused, factory
                    // mode stays off, and a new challenge is issued.
                    pr.SetPulserPropertyValue("FactoryCode", challenge);
                    Assert.False((bool)pr.GetPulserPropertyValue("FactoryModeEnabled"));
                    Assert.NotEqual(challenge, pr.GetPulserPropertyValue("FactoryCode"));
                    // Without factory mode these two settings are refused, each with its own code.
                    Assert.Equal(ERROR_CODE.JSR_INVALID_VALUE_ERROR, Assert.Throws<ExceptionZALRAVEXDotNET>(() => pr.SetPulserPropertyValue("CalModeEnable", 1)).ErrorCode);
                    Assert.Equal(ERROR_CODE.ERR_NOT_APPLICABLE, Assert.Throws<ExceptionZALRAVEXDotNET>(() => pr.SetPulserPropertyValue("RcvrHVDac", 100)).ErrorCode);
                }
            }
            finally
            {
                mgr.Shutdown();
            }
        }
    }
}

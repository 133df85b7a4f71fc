using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ValroLio;
using Xunit;

namespace GalleLio.Tests
{
    /// <summary>
    /// The DPR300/DPR500 serial plugin's jobs, through the manager with the real plugin and the DPR
    /// chain stand-in (stubs/Devices mode Dpr) on a pty linked as /dev/ttyUSB&lt;n&gt;. Mono opens the
    /// pty only with stubs/ptyshim preloaded (LD_PRELOAD) into the test process.
    /// </summary>
    public class SolsaLixTests
    {
        const string Plugin = "ZALRAVEXDotNET_DPR";

        /// <summary>socat pty pairs for the chain and for an empty port, and the stand-in on the first.</summary>
        sealed class DprChain : IDisposable
        {
            readonly List<Process> m_procs = new List<Process>();
            readonly List<string> m_sets = new List<string>();
            public readonly string Port, EmptyPort, PulserFile, HostPty;

            public DprChain(string receiverA = "RH02")
            {
                string dir = TestSupport.NewTempDir();
                // The base is 100..899, so the second port is at most /dev/ttyUSB900 and the two
                // names never coincide.
                int n = 100 + new Random().Next(800);
                Port = "/dev/ttyUSB" + n;
                EmptyPort = "/dev/ttyUSB" + (n + 1);
                foreach (string name in new[] { "dpr", "empty" })
                    m_procs.Add(TestSupport.PtyPair($"{dir}/{name}.host", $"{dir}/{name}.dev"));
                // readlink -f resolves socat's link to the real pty path, so the /dev/ttyUSB link
                // is a single hop. The Shutdown test also needs this resolved path, because
                // /proc/<pid>/fd shows that path.
                HostPty = Shell($"readlink -f {dir}/dpr.host");
                Link(HostPty, Port);
                Link(Shell($"readlink -f {dir}/empty.host"), EmptyPort);
                PulserFile = $"{dir}/dpr.nopulser";
                Process dev = Process.Start(new ProcessStartInfo("mono", $"{TestSupport.DevicesExe} Dpr {dir}/dpr.dev {PulserFile} {receiverA}")
                { UseShellExecute = false, RedirectStandardOutput = true });
                // Output arrives on another thread, hence the lock that GotSet also takes. A null
                // Data only marks the end of the stream.
                dev.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_sets) m_sets.Add(e.Data); };
                dev.BeginOutputReadLine();
                m_procs.Add(dev);
            }

            static void Link(string target, string link)
            {
                // -f replaces a link left by an earlier chain with the same number. -n replaces
                // the link itself instead of following it.
                Shell($"ln -sfn {target} {link}");
            }

            /// <summary>True once the stand-in was sent "set &lt;addr&gt; &lt;ch&gt; &lt;cmd&gt; &lt;value&gt;".</summary>
            public bool GotSet(string line)
            {
                // The match is on the whole line, within 3 s.
                return TestSupport.WaitFor(() => { lock (m_sets) return m_sets.Contains(line); }, 3000);
            }

            public void StopDevice()
            {
                m_procs.Last().Kill();
                m_procs.Last().WaitForExit();
            }

            public void Dispose()
            {
                foreach (Process p in m_procs)
                    if (!p.HasExited) { p.Kill(); p.WaitForExit(); }
                File.Delete(Port);
                File.Delete(EmptyPort);
            }
        }

        /// <summary>The manager as the program sets it up, scanning the two ports of the chain.</summary>
        static ZALRAVEXDotNETManager Start(DprChain chain, List<EventArgsManagerNotify> notes, int channels = 3)
        {
            // Without the shim the pty cannot be opened, so this check fails at once instead of at
            // the 30 s discovery wait.
            Assert.Contains("ptyshim", Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "");
            ZALRAVEXDotNETManager mgr = TestSupport.NewManager(notes);
            mgr.LoadPlugins();
            mgr.AddManagedPlugin(Plugin);
            mgr.GetPluginOpenOptions(Plugin).AddPortToInclude(chain.Port);
            mgr.GetPluginOpenOptions(Plugin).AddPortToInclude(chain.EmptyPort);
            mgr.SetDiscoveryEnable(true);
            // The default of 3 is the DPR300's one channel plus the DPR500's two.
            Assert.True(TestSupport.WaitFor(() => mgr.GetPulserReceivers().Length == channels, 30000));
            return mgr;
        }

        static string Shell(string command)
        {
            // The command is wrapped in double quotes, so it must not contain any itself.
            Process p = Process.Start(new ProcessStartInfo("sh", $"-c \"{command}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // Output is read before WaitForExit so a full pipe cannot block the child. Trim drops
            // readlink's newline.
            string output = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            return output;
        }

        /// <summary>The manager wraps a setter's refusal; the plugin's own code is innermost.</summary>
        static ERROR_CODE Refused(Action write)
        {
            // The cast requires the innermost exception to be the plugin's own type, or the test
            // fails with InvalidCastException.
            return ((ExceptionZALRAVEXDotNET)Assert.Throws<ExceptionZALRAVEXDotNET>(write).GetBaseException()).ErrorCode;
        }

        static IPulserReceiver Pr(ZALRAVEXDotNETManager mgr, string model, int idx)
        {
            // Single throws unless exactly one channel matches the model and index.
            return mgr.GetPulserReceiver(mgr.GetPulserReceivers().Single(id => id.InstrumentId.ModelName == model && id.PulserReceiverIndex == idx));
        }

        [Fact]
        public void Discover_ChainChannelsAppearWithModelSerialAndPort_EmptyPortSkipped()
        {
            List<EventArgsManagerNotify> notes = new List<EventArgsManagerNotify>();
            using (DprChain chain = new DprChain())
            {
                ZALRAVEXDotNETManager mgr = Start(chain, notes);
                try
                {
                    // The list is only final after DISCOVERY_COMPLETE. The empty port must add
                    // nothing by then.
                    Assert.True(TestSupport.WaitFor(() => { lock (notes) return notes.Any(n => n.NotifyType == NOTIFY_TYPE.DISCOVERY_COMPLETE); }));
                    IPulserReceiverIdentity[] ids = mgr.GetPulserReceivers();
                    // Entries read "model serial port:address index". They are sorted because
                    // discovery order is not fixed.
                    Assert.Equal(new[] { "DPR300 DS3001 " + chain.Port + ":1 0", "DPR500 D50012 " + chain.Port + ":2 0", "DPR500 D50012 " + chain.Port + ":2 1" },
                        ids.Select(id => $"{id.InstrumentId.ModelName} {id.InstrumentId.SerialNum} {id.InstrumentId.Port} {id.PulserReceiverIndex}").OrderBy(s => s));
                }
                finally { mgr.Shutdown(); }
            }
            // Channel A's receiver (type U) has no settings, so only channel B of the DPR500 is kept, and found by its index.
            using (DprChain chain = new DprChain("RU01"))
            {
                // Two channels are expected: the DPR300 and only channel B of the DPR500.
                ZALRAVEXDotNETManager mgr = Start(chain, null, 2);
                try { Assert.Equal(PulserReceiverState.READY, Pr(mgr, "DPR500", 1).State); }
                finally { mgr.Shutdown(); }
            }
        }

        [Fact]
        public void Initialise_EachChannelReady_WithModelsAndTablesFromTheInstrument()
        {
            using (DprChain chain = new DprChain())
            {
                ZALRAVEXDotNETManager mgr = Start(chain, null);
                try
                {
                    IPulserReceiver dpr300 = Pr(mgr, "DPR300", 0), a = Pr(mgr, "DPR500", 0), b = Pr(mgr, "DPR500", 1);
                    Assert.All(new[] { dpr300, a, b }, pr => Assert.Equal(PulserReceiverState.READY, pr.State));
                    Assert.Equal("DPR300", dpr300.GetPulserPropertyValue("ReceiverModel"));
                    Assert.Equal(("RH02", "RP-L1"), (b.GetPulserPropertyValue("ReceiverModel"), b.GetPulserPropertyValue("PulserModel")));
                    // DPR300: gain range "-13,+66", 0.1 dB steps (firmware 'E'), 50 MHz filters, 475 V table.
                    Assert.Equal((-13.0, 66.0, 0.1), (dpr300.GainMin, dpr300.GainMax, Math.Round(dpr300.GainStepSize, 3)));
                    Assert.Equal(50.0, dpr300.LowPassFilterValues.Last());
                    Assert.Equal((100.0, 475.0), (dpr300.HVSupplyMin, dpr300.HVSupplyMax));
                    // DPR500 with an RP-L1 pulser: 275..500 V.
                    Assert.Equal((275.0, 500.0), (a.HVSupplyMin, a.HVSupplyMax));
                }
                finally { mgr.Shutdown(); }
            }
        }

        [Fact]
        public void Settings_ReachTheInstrumentAndReadBack_OutOfRangeRefused()
        {
            using (DprChain chain = new DprChain())
            {
                ZALRAVEXDotNETManager mgr = Start(chain, null);
                try
                {
                    mgr.SetCurrentPulserReceiver(Pr(mgr, "DPR300", 0).Id);
                    mgr.Gain = 12.3;            // 25.3 dB above the -13 dB minimum: coarse 25, tenths 3
                    // Both writes must arrive; the tenths go out with 66 and the whole dB with 67.
                    Assert.True(chain.GotSet("set 1 A 66 3") && chain.GotSet("set 1 A 67 25"));
                    Assert.Equal(12.3, mgr.Gain, 3);
                    mgr.PulseRepetitionFrequency = 2000;
                    Assert.True(chain.GotSet("set 1 A 70 9"));
                    Assert.Equal(2000.0, mgr.PulseRepetitionFrequency);
                    mgr.HVSupply = 300;
                    Assert.True(chain.GotSet("set 1 A 76 8"));
                    Assert.Equal(300.0, mgr.HVSupply);
                    mgr.LowPassFilterIndex = 2;
                    mgr.HighPassFilterIndex = 3;
                    mgr.DampingIndex = 4;
                    mgr.PulseEnergyIndex = 1;
                    mgr.ReceiverMode = RECEIVER_MODE.THRU;
                    mgr.TriggerSource = TRIGGER_SOURCE.EXTERNAL;
                    mgr.TriggerEnable = true;
                    mgr.TriggerImpedance = TRIGGER_IMPEDANCE.LOW_Z;
                    mgr.PulserImpedance = PULSER_IMPEDANCE.LOW_Z;
                    mgr.LEDBlinkModeIndex = 2;
                    foreach (string set in new[] { "6C 2", "68 3", "64 4", "65 1", "72 1", "74 1", "6F 1", "78 1", "7A 1", "62 240" })
                        Assert.True(chain.GotSet("set 1 A " + set), set);
                    Assert.Equal((2, 3, 4, 1, RECEIVER_MODE.THRU, TRIGGER_SOURCE.EXTERNAL, true),
                        (mgr.LowPassFilterIndex, mgr.HighPassFilterIndex, mgr.DampingIndex, mgr.PulseEnergyIndex, mgr.ReceiverMode, mgr.TriggerSource, mgr.TriggerEnable));
                    Assert.Equal((TRIGGER_IMPEDANCE.LOW_Z, PULSER_IMPEDANCE.LOW_Z, 2), (mgr.TriggerImpedance, mgr.PulserImpedance, mgr.LEDBlinkModeIndex));
                    // 70 dB is above the 66 dB maximum.
                    Assert.Equal(ERROR_CODE.VALUE_OUT_RANGE, Refused(() => mgr.Gain = 70));

                    // DPR500 channel B: gain in whole dB, PRF as a 12 MHz divisor, HV in volts, FCMD bits.
                    mgr.SetCurrentPulserReceiver(Pr(mgr, "DPR500", 1).Id);
                    mgr.Gain = 12;
                    mgr.PulseRepetitionFrequency = 1000;
                    mgr.HVSupply = 400;
                    mgr.DampingIndex = 2;
                    // 12 MHz / 1000 Hz = 12000.
                    foreach (string set in new[] { "70 12000", "76 400", "66 32" })
                        Assert.True(chain.GotSet("set 2 B " + set), set);
                    Assert.Equal((12.0, 1000.0, 400.0, 2), (mgr.Gain, mgr.PulseRepetitionFrequency, mgr.HVSupply, mgr.DampingIndex));
                    // 600 V is above the RP-L1 table's 500 V.
                    Assert.Equal(ERROR_CODE.VALUE_OUT_RANGE, Refused(() => mgr.HVSupply = 600));

                    // An instrument that stops answering: the command times out.
                    mgr.SetCurrentPulserReceiver(Pr(mgr, "DPR300", 0).Id);
                    chain.StopDevice();
                    Assert.Equal(ERROR_CODE.TIMEOUT, Refused(() => mgr.Gain = 5));
                }
                finally { mgr.Shutdown(); }
            }
        }

        [Fact]
        public void HotSwap_Dpr500PulserRemovedGoesNoPulser_ReturnedReinitialises()
        {
            using (DprChain chain = new DprChain())
            {
                ZALRAVEXDotNETManager mgr = Start(chain, null);
                try
                {
                    IPulserReceiver a = Pr(mgr, "DPR500", 0);
                    // The file's existence means no pulser. Only channel A reacts; channel B must
                    // stay READY.
                    File.WriteAllText(chain.PulserFile, "");
                    Assert.True(TestSupport.WaitFor(() => a.State == PulserReceiverState.NO_PULSER, 10000));
                    Assert.False(a.IsPulserPresent);
                    Assert.Equal(PulserReceiverState.READY, Pr(mgr, "DPR500", 1).State);
                    File.Delete(chain.PulserFile);
                    Assert.True(TestSupport.WaitFor(() => a.State == PulserReceiverState.READY, 10000));
                    Assert.Equal("RP-L1", a.GetPulserPropertyValue("PulserModel"));
                }
                finally { mgr.Shutdown(); }
            }
        }

        [Fact]
        public void Shutdown_ClosesThePortAndEndsTheWorkers()
        {
            // Taken before any process or manager exists, so workers the manager leaves behind
            // show as extra threads.
            int threadsBefore = Process.GetCurrentProcess().Threads.Count;
            using (DprChain chain = new DprChain())
            {
                // The test process's open descriptors are searched for the resolved pty path.
                Func<bool> portOpen = () => Shell($"ls -l /proc/{Process.GetCurrentProcess().Id}/fd").Contains(chain.HostPty);
                ZALRAVEXDotNETManager mgr = Start(chain, null);
                Assert.True(portOpen());
                mgr.Shutdown();
                // Checked straight after Shutdown returns, so the port must already be closed by
                // then.
                Assert.False(portOpen());
                // Two threads over the starting count are tolerated.
                Assert.True(TestSupport.WaitFor(() => Process.GetCurrentProcess().Threads.Count <= threadsBefore + 2));
            }
        }
    }
}

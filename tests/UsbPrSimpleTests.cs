/*
 * Runs the USB pulser plugin through the manager against a device process that serves one end of a
 * pty pair. Plug starts the pair and the device process, then lists the host end and serial in
 * CYUSB_DEVICES for the plugin to find. Unplug kills those processes. Replug chains the two, waits
 * for the matching DETACH and DISCOVERED notes, and selects the pulser again. Each test calls
 * Plug, then StartAndSelect, then reads or writes settings through the manager or the pulser
 * itself. Dispose shuts the manager down before unplugging, clears the variable and unhooks the UI
 * error handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ValroLio;
using Xunit;

namespace GalleLio.Tests
{
    /// <summary>
    /// The USB pulser plugin's jobs, through the manager with the real plugin, on the stand-in pulser
    /// (stubs/Devices mode UsbPulser behind stubs/CyUSB).
    /// </summary>
    public class UsbPrSimpleTests : IDisposable
    {
        private const string PLUGIN = "CalnoRio_JSRSimpleBase";
        /// <summary>
        /// Used both to select the pulser and to filter which notes are counted.
        /// </summary>
        private const string SERIAL = "PCU0100";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own directory and
        /// EEPROM file.
        /// </summary>
        private readonly string m_dir = TestSupport.NewTempDir();
        /// <summary>
        /// The pty process and the device process, which Unplug ends.
        /// </summary>
        private readonly List<Process> m_standIn = new List<Process>();
        private readonly List<EventArgsManagerNotify> m_notes = new List<EventArgsManagerNotify>();
        private ZALRAVEXDotNETManager m_mgr;
        /// <summary>
        /// Filled by onUiError and checked empty at the end of the discovery test.
        /// </summary>
        private readonly List<Exception> m_uiErrors = new List<Exception>();

        /// <summary>The library's device scan runs on the test thread's messages; errors there are collected.</summary>
        public UsbPrSimpleTests()
        {
            // Removed again in Dispose.
            Application.ThreadException += onUiError;
        }

        private void onUiError(object sender, ThreadExceptionEventArgs e)
        {
            lock (m_uiErrors) m_uiErrors.Add(e.Exception);
        }

        /// <summary>
        /// Handed to the device process so a burned image lasts across Replug, and so a test can
        /// overwrite it.
        /// </summary>
        private string EepromFile { get { return Path.Combine(m_dir, "usbpr.eeprom"); } }

        /// <summary>Plugs the stand-in pulser in: a pty pair with the device serving one end.</summary>
        private void Plug()
        {
            string host = Path.Combine(m_dir, "usbpr.host"), dev = Path.Combine(m_dir, "usbpr.dev");
            m_standIn.Add(TestSupport.PtyPair(host, dev));
            m_standIn.Add(Process.Start(new ProcessStartInfo("mono", TestSupport.DevicesExe + " UsbPulser " + dev + " " + EepromFile) { UseShellExecute = false }));
            // Set only after both processes are started, so the plugin sees the host end once the
            // device is serving.
            Environment.SetEnvironmentVariable("CYUSB_DEVICES", host + "|2301|0100|" + SERIAL);
        }

        private void Unplug()
        {
            // A stopped socat removes its links, as unplugging removes the device.
            foreach (Process p in m_standIn)
            {
                // kill with no signal sends SIGTERM. WaitForExit on kill itself only waits for the
                // command to finish.
                if (!p.HasExited) Process.Start("kill", p.Id.ToString()).WaitForExit();
                // Waits for the process to actually end, so the links are gone before the test
                // goes on.
                p.WaitForExit();
            }
            // Cleared so that Dispose after Unplug does not kill the same processes twice.
            m_standIn.Clear();
        }

        private int Count(NOTIFY_TYPE type)
        {
            // Counts only notes for this serial.
            lock (m_notes) return m_notes.Count(n => n.NotifyType == type && n.Serial == SERIAL);
        }

        /// <summary>Starts the manager with the USB plugin, as the program does, and selects the pulser once found.</summary>
        private void StartAndSelect()
        {
            m_mgr = TestSupport.NewManager(m_notes);
            m_mgr.LoadPlugins();
            m_mgr.AddManagedPlugin(PLUGIN);
            m_mgr.SetDiscoveryEnable(true);
            // Discovery gets up to 20 s and must report exactly one pulser.
            Assert.True(TestSupport.WaitFor(() => Count(NOTIFY_TYPE.PULSER_RCVR_DISCOVERED) == 1, 20000));
            // Selects by model name, serial and channel 0.
            m_mgr.SetCurrentPulserReceiver("pulse2-H", SERIAL, 0);
        }

        /// <summary>The pulser-receiver itself, which the program's windows use for its custom settings.</summary>
        private IPulserReceiver PR { get { return m_mgr.GetPulserReceiver(m_mgr.Id); } }

        public void Dispose()
        {
            // The manager shuts down while the device still exists; only then is it unplugged.
            if (m_mgr != null) m_mgr.Shutdown();
            Application.ThreadException -= onUiError;
            Unplug();
            Environment.SetEnvironmentVariable("CYUSB_DEVICES", null);
        }

        /// <summary>Unplugs the pulser and plugs it in again, then selects it once rediscovered.</summary>
        private void Replug()
        {
            // Counts are taken first, so the waits below look for exactly one more of each.
            int detached = Count(NOTIFY_TYPE.PULSER_RCVR_DETACH), found = Count(NOTIFY_TYPE.PULSER_RCVR_DISCOVERED);
            Unplug();
            Assert.True(TestSupport.WaitFor(() => Count(NOTIFY_TYPE.PULSER_RCVR_DETACH) == detached + 1, 10000));
            Plug();
            Assert.True(TestSupport.WaitFor(() => Count(NOTIFY_TYPE.PULSER_RCVR_DISCOVERED) == found + 1, 20000));
            m_mgr.SetCurrentPulserReceiver("pulse2-H", SERIAL, 0);
        }

        [Fact]
        public void Discover_UnplugDetaches_PlugRediscovers()
        {
            Plug();
            StartAndSelect();
            EventArgsManagerNotify found;
            lock (m_notes) found = m_notes.First(n => n.NotifyType == NOTIFY_TYPE.PULSER_RCVR_DISCOVERED);
            Assert.Equal(PLUGIN, found.PluginName);
            Assert.Equal("pulse2-H", found.Model);
            Replug();
            // After replugging, the frequency is back at the 1000 that initialisation sets.
            Assert.Equal(1000.0, m_mgr.PulseRepetitionFrequency);

            // with discovery off the library is closed: unplugging then reaches nothing
            m_mgr.SetDiscoveryEnable(false);
            int detached = Count(NOTIFY_TYPE.PULSER_RCVR_DETACH);
            Unplug();
            // The condition never holds, so this simply gives a detach one second to appear.
            TestSupport.WaitFor(() => false, 1000);
            Assert.Equal(detached, Count(NOTIFY_TYPE.PULSER_RCVR_DETACH));
            // No exceptions reached the UI thread during the device scans.
            lock (m_uiErrors) Assert.Empty(m_uiErrors);
        }

        [Fact]
        public void PulserPresent_IsAnsweredByName_AsTheProgramPollsIt()
        {
            Plug();
            StartAndSelect();
            Assert.True(m_mgr.IsPulserSettingSupported("IsPulserPresent"));
            // The manager answers this query by property name.
            Assert.True((bool)m_mgr.GetPulserPropertyValue("IsPulserPresent"));
        }

        [Fact]
        public void SavedSettings_AreAppliedWithTheirOneHVSupplyEntry()
        {
            Plug();
            StartAndSelect();
            m_mgr.Gain = 20;
            // Gain was 20 before the change to 5 inside the call and reads 20 after it, so the
            // saved settings were applied over that change.
            TestSupport.SaveChangeAndApply(m_mgr, () => m_mgr.Gain = 5);
            Assert.Equal(20.0, m_mgr.Gain);
            // the program's HV Supply box selects the entry the core reads at the INDEX role
            PulserSettingInfo hv = m_mgr.GetPulserSettingInfo("HVSupply");
            // Index 0 is the one HVSupply entry, and its value is the current supply.
            Assert.Equal(0, hv.IndexValue);
            Assert.Equal(m_mgr.HVSupply, hv.IndexValues[0]);
        }

        [Fact]
        public void Initialise_BlankOrDamagedEepromGivesDefaults_AndSafeStartIsWritten()
        {
            Plug();
            StartAndSelect();
            // Values after initialising from a blank EEPROM file: offset 40, gain −11.5, 1000 Hz,
            // trigger and HV off, internal trigger.
            Assert.Equal(40, m_mgr.GetPulserPropertyValue("GainOffsetI"));
            Assert.Equal(-11.5, m_mgr.Gain);
            Assert.Equal(1000.0, m_mgr.PulseRepetitionFrequency);
            Assert.False(m_mgr.TriggerEnable);
            Assert.False(m_mgr.HVSupplyEnable);
            Assert.Equal(TRIGGER_SOURCE.INTERNAL, m_mgr.TriggerSource);

            // a header that checks out over a payload that does not: the defaults again
            PR.SetPulserPropertyValue("GainOffsetI", 30);
            // 0x10000 = 65536 bytes, all filled with 0x5A.
            byte[] image = Enumerable.Repeat((byte)0x5A, 0x10000).ToArray();
            // Bytes 2 and 3 are 255 minus bytes 0 and 1: 255 − 36 = 219, and 255 − 0 = 255.
            image[0] = 36; image[1] = 0; image[2] = 255 - 36; image[3] = 255;
            File.WriteAllBytes(EepromFile, image);
            // The device process starts again and reads the file just written.
            Replug();
            Assert.Equal(40, m_mgr.GetPulserPropertyValue("GainOffsetI"));
            Assert.Equal(-11.5, m_mgr.Gain);
        }

        [Fact]
        public void Settings_AreWrittenToTheDeviceAndReadBack_OutOfRangeRefused()
        {
            Plug();
            StartAndSelect();
            m_mgr.Gain = 20.5;
            m_mgr.PulseRepetitionFrequency = 2500;
            m_mgr.HVSupplyEnable = true;
            m_mgr.TriggerEnable = true;
            m_mgr.TriggerSource = TRIGGER_SOURCE.EXTERNAL;
            m_mgr.ReceiverMode = RECEIVER_MODE.THRU;
            m_mgr.TriggerImpedance = TRIGGER_IMPEDANCE.HIGH_Z;
            m_mgr.LEDBlinkModeIndex = 1;
            Assert.Equal(20.5, m_mgr.Gain);
            Assert.Equal(2500.0, m_mgr.PulseRepetitionFrequency);
            Assert.True(m_mgr.HVSupplyEnable);
            // A change made on the pulser itself is what the manager reads back.
            m_mgr.GetPulserReceiver(m_mgr.Id).SetPulserPropertyValue("HVSupplyEnable", false);
            Assert.False(m_mgr.HVSupplyEnable);
            Assert.True(m_mgr.TriggerEnable);
            Assert.Equal(TRIGGER_SOURCE.EXTERNAL, m_mgr.TriggerSource);
            // The names array is indexed by the enum's value.
            Assert.Equal("External", PR.PulserTriggerSourceValueNames[(int)TRIGGER_SOURCE.EXTERNAL]);
            Assert.Equal(RECEIVER_MODE.THRU, m_mgr.ReceiverMode);
            Assert.Equal(TRIGGER_IMPEDANCE.HIGH_Z, m_mgr.TriggerImpedance);
            Assert.Equal(1, m_mgr.LEDBlinkModeIndex);

            Assert.ThrowsAny<Exception>(() => m_mgr.Gain = 80);
            Assert.ThrowsAny<Exception>(() => m_mgr.PulseRepetitionFrequency = 5);
            // Both refused values leave the earlier ones in place.
            Assert.Equal(20.5, m_mgr.Gain);
            Assert.Equal(2500.0, m_mgr.PulseRepetitionFrequency);

            // Settings that fail to load are refused, and the device's settings stay.
            PR.SetPulserPropertyValue("GainOffsetI", 30);
            // Malformed JSON throws, and the offset set just before stays at 30.
            Assert.Throws<ExceptionZALRAVEXDotNET>(() => PR.SetPulserPropertyValue("JSONSettings", "{ not json"));
            Assert.Equal(30, m_mgr.GetPulserPropertyValue("GainOffsetI"));
        }

        [Fact]
        public void Diagnostics_FirmwareTemperatureSuppliesAndUsbStatistics()
        {
            Plug();
            StartAndSelect();
            string[] info = m_mgr.Info;
            // Info is a flat list of keys and values, so a value follows its key; for a key at
            // index 4 the value is at index 5.
            Func<string, string> infoOf = key => info[Array.IndexOf(info, key) + 1];
            Assert.Equal("1.4.17", infoOf("Firmware Version"));
            Assert.Equal("6/15/2014 - 14:30", infoOf("FPGA Build Date"));
            Assert.Equal("0xBFE", infoOf("Hardware Revision"));
            Assert.Equal("pulse2-H", infoOf("PulserModel"));
            Assert.Equal(31, m_mgr.GetPulserPropertyValue("Temperature"));
            string[] supplies = (string[])m_mgr.GetPulserPropertyValue("SupplyVoltages");
            // The supplies come as name and value pairs; the first two pairs are checked.
            Assert.Equal(new[] { "+3.3V", "3.30", "-6V", "-6.00" }, supplies.Take(4));

            object device = m_mgr.GetPulserPropertyValue("UsbPrDevice");
            // Reads a public property by reflection. Convert.ToInt64 accepts any integer type it
            // returns.
            Func<string, long> stat = name => Convert.ToInt64(device.GetType().GetProperty(name).GetValue(device));
            long sent = stat("NumPacketsSent");
            Assert.True(sent > 10);
            // At least as many packets received as sent; no USB exceptions.
            Assert.True(stat("NumPacketsRcvd") >= sent);
            Assert.Equal(0, stat("NumUsbExceptions"));
        }

        [Fact]
        public void Eeprom_BurnIsReadAtNextInit_EraseNeedsItsCode()
        {
            Plug();
            StartAndSelect();
            PR.SetPulserPropertyValue("GainOffsetI", 30);
            // Burns the EEPROM while the offset is 30. After Replug the offset reads 30, and the
            // gain still reads the default −11.5.
            PR.SetPulserPropertyValue("BurnEEPROM", true);
            Replug();
            Assert.Equal(30, m_mgr.GetPulserPropertyValue("GainOffsetI"));
            Assert.Equal(-11.5, m_mgr.Gain);

            // the library behind the plugin, as the program loaded it
            Type lib = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "UsbPrSimple").GetType("UsbPrSimple.JSR_Simple");
            object jsr = lib.GetMethod("getInstance").Invoke(null, null);
            // Reads the DiagnosticState property through its getter method.
            int code = (int)lib.GetMethod("get_DiagnosticState").Invoke(jsr, null);
            // A wrong code, one above the current state, leaves the burned image in place: the
            // offset still reads 30.
            lib.GetMethod("eraseEEProm").Invoke(jsr, new object[] { code + 1 });
            Replug();
            Assert.Equal(30, m_mgr.GetPulserPropertyValue("GainOffsetI"));
            code = (int)lib.GetMethod("get_DiagnosticState").Invoke(jsr, null);
            // The current code erases the image, so the next initialisation gives back the default
            // 40.
            lib.GetMethod("eraseEEProm").Invoke(jsr, new object[] { code });
            Replug();
            Assert.Equal(40, m_mgr.GetPulserPropertyValue("GainOffsetI"));
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using ValroLio;
using Xunit;

// The manager, its hidden form and the devices are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalleLio.Tests
{
    /// <summary>Paths and the manager set-up that the tests share.</summary>
    public static class TestSupport
    {
        public static string RepoRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (dir != null && !File.Exists(Path.Combine(dir, "GalleLio.sln")))
                    dir = Path.GetDirectoryName(dir.TrimEnd('/'));
                return dir;
            }
        }

        /// <summary>The plugins folder the build fills beside GalleLio.exe.</summary>
        public static string PluginsDir
        {
            get { return Path.Combine(RepoRoot, "GalleLio", "bin", "Debug", "net48", "plugins"); }
        }

        public static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "gallelio-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>The stand-in instruments' program (stubs/Devices).</summary>
        public static string DevicesExe
        {
            get { return Path.Combine(RepoRoot, "stubs", "Devices", "bin", "Debug", "net48", "Devices.exe"); }
        }

        /// <summary>Starts socat with a pty pair linked at host and dev, as stubs/start-devices.sh does, and waits for both links.</summary>
        public static System.Diagnostics.Process PtyPair(string host, string dev)
        {
            System.Diagnostics.Process socat = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("socat",
                $"pty,raw,echo=0,link={host} pty,raw,echo=0,link={dev}") { UseShellExecute = false });
            Assert.True(WaitFor(() => File.Exists(host) && File.Exists(dev), 5000));
            return socat;
        }

        /// <summary>A manager on the real plugins folder, as the program starts it; notifications are collected.</summary>
        public static ZALRAVEXDotNETManager NewManager(List<EventArgsManagerNotify> notes)
        {
            ZALRAVEXDotNETManager mgr = new ZALRAVEXDotNETManager(null);
            mgr.PluginPath = PluginsDir;
            if (notes != null)
                mgr.NotifyEventHandler += (s, e) => { lock (notes) notes.Add(e); };
            return mgr;
        }

        /// <summary>
        /// The program's saved-settings round trip on the manager's current pulser: its settings are
        /// saved as Form1 saves them, change runs, then the file is read and applied as Form1 applies it.
        /// </summary>
        public static void SaveChangeAndApply(ZALRAVEXDotNETManager mgr, Action change)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            string file = Path.Combine(NewTempDir(), "saved.json");
            using (Form1 form = new Form1())
            {
                object config = Activator.CreateInstance(typeof(Form1).Assembly.GetType("GalleLio.DeviceConfig"), mgr);
                typeof(Form1).GetMethod("SaveValuesToJson", any).Invoke(form, new object[] { config, file });
                change();
                using (StreamReader reader = new StreamReader(file))
                    config = typeof(Form1).GetMethod("LoadValuesFromJson", any).Invoke(form, new object[] { reader });
                object[] args = { mgr, null };
                Assert.True((bool)config.GetType().GetMethod("ConfigurePulserReceiver").Invoke(config, args), (string)args[1]);
            }
        }

        /// <summary>
        /// Waits until the condition holds or the time runs out, pumping the test thread's messages
        /// meanwhile (under Mono the test thread is the one UI thread); returns the condition.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int msec = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(msec);
            while (!condition() && DateTime.Now < end)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }
    }
}

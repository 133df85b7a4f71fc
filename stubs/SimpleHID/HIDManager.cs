// Stand-in for the outside HID library (SimpleHID) that the DPR650 and PureView plugins call.
// No HID stack is reached: the devices are listed by the setting SIMPLEHID_DEVICES =
// "path|vid|pid|serial|product;..." (vid and pid in hex), and each device's reports go to and come
// from its path, where a stand-in instrument (stubs/Devices) serves the other end of a pty.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SimpleHID
{
    public class HIDInfoSet
    {
        public string DevicePath { get; set; }
        public int Vid { get; set; }
        public int Pid { get; set; }
        public string SerialNumberString { get; set; }
        public string ProductString { get; set; }
    }

    public static class HIDManager
    {
        /// <summary>The devices of SIMPLEHID_DEVICES whose path exists now (a device that is gone is not listed).</summary>
        public static IEnumerable<HIDInfoSet> GetInfoSets()
        {
            List<HIDInfoSet> sets = new List<HIDInfoSet>();
            string setting = Environment.GetEnvironmentVariable("SIMPLEHID_DEVICES") ?? "";
            foreach (string entry in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = entry.Split('|');
                if (f.Length < 5 || !File.Exists(f[0])) continue;
                sets.Add(new HIDInfoSet
                {
                    DevicePath = f[0],
                    Vid = int.Parse(f[1].Replace("0x", ""), NumberStyles.HexNumber),
                    Pid = int.Parse(f[2].Replace("0x", ""), NumberStyles.HexNumber),
                    SerialNumberString = f[3],
                    ProductString = f[4]
                });
            }
            return sets;
        }
    }
}

// Stand-in for a DPR650 instrument (mode "Dpr650"): serves the 64-byte HID reports of the DPR650
// plugin on a pty end. Usage: Devices Dpr650 <path> [single|dual] [serial]
// Reports: [0] report id, [1] seq, [2] ~seq, [3..56] ACMD (addr, src, seq, cmd, attr, len, payload),
// [57..63] status (63: bits 0-1 board type 3 single / 1 dual, bit 2 pulsing, bit 3 remote pulser).
// Each receiver (addr 1, 2) and its remote pulser (addr 0x11, 0x12) keeps its settings and a 2 KiB
// EEPROM image (factory-programmed blocks only: calibration, serials, HV range; no JSON), and answers
// the board probe, get/set by command, status (13 bytes, the layout of the plugin's RCVRSTATE),
// voltages, transfer statistics, EEPROM reads and writes. The device pulses while its trigger is
// enabled on the internal source. Lines on stdin act on the hardware:
// "rp 0|1 [ch]" removes/attaches the remote pulser, "fault [ch]" trips the HV overload.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace Devices
{
    public static class Dpr650Device
    {
        class Channel
        {
            public readonly Dictionary<int, uint> Rcvr = new Dictionary<int, uint>();
            public readonly Dictionary<int, uint> Rp = new Dictionary<int, uint>();
            public readonly byte[] RcvrEe = new byte[2048];
            public readonly byte[] RpEe = new byte[2048];
            public readonly byte[] Attens = new byte[3];
            public bool RpPresent = true;
            public int ErrorFlags;
            public int[] Stats = new int[6];   // pulser link errors, packets, timeouts; receiver link the same

            public Channel(int n, string serial)
            {
                for (int i = 0; i < 2048; i++) RcvrEe[i] = RpEe[i] = 0xFF;
                // receiver block at 2024: HV DAC/ADC calibration at 100 V and 475 V, gain cal, hw rev, serial (7), boot flag
                byte[] cal = { 0x00, 0x04, 0x00, 0x13, 0x40, 0x01, 0x70, 0x05, 0, 36, 36, 0, 0, 0, 0, 90 };
                Array.Copy(cal, 0, RcvrEe, 2024, cal.Length);
                string s = (serial + "-" + n).PadRight(16, '\0');
                for (int i = 0; i < 7; i++) RcvrEe[2040 + i] = (byte)s[i];
                for (int i = 0; i < 16; i++) RcvrEe[1968 + i] = (byte)s[i];   // unit serial
                RcvrEe[2047] = 0;
                // remote pulser block at 2016: serial (16), HV min/max, gain type 1 (fixed), gain cal, widths, hw rev
                for (int i = 0; i < 16; i++) RpEe[2016 + i] = (byte)("RP" + s).PadRight(16, '\0')[i];
                byte[] rp = { 100, 0, 0x7C, 0x01, 1, 0, 0, 15, 33, 90 };
                Array.Copy(rp, 0, RpEe, 2032, rp.Length);
                Rcvr[0x19] = 0x0092; Rp[0x19] = 0x0088;   // firmware 0.146 / 0.136
                Rcvr[0x37] = 100; Rcvr[0x3B] = 100;       // HV volts, PRF Hz
            }

            public uint Get(bool rp, int cmd)
            {
                uint v;
                return (rp ? Rp : Rcvr).TryGetValue(cmd, out v) ? v : 0;
            }

            public bool HvOn { get { return Get(false, 0x36) != 0; } }
            public bool Pulsing { get { return Get(false, 0x38) != 0 && Get(false, 0x39) == 0; } }
            public int HvMeasured32 { get { return HvOn ? (int)Get(false, 0x37) * 32 : 0; } }
        }

        static readonly object g_lock = new object();
        static Channel[] g_channels;

        public static void Run(string[] args)
        {
            string path = args[1];
            bool dual = args.Length > 2 && args[2] == "dual";
            string serial = args.Length > 3 ? args[3] : "SIM650";
            g_channels = dual ? new[] { new Channel(1, serial), new Channel(2, serial) } : new[] { new Channel(1, serial) };
            new Thread(ReadControl) { IsBackground = true }.Start();

            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
            {
                byte[] req = new byte[64];
                while (true)
                {
                    int got = 0;
                    while (got < 64)
                    {
                        int n = fs.Read(req, got, 64 - got);
                        if (n <= 0) return;
                        got += n;
                    }
                    byte[] reply;
                    lock (g_lock) reply = Answer(req, dual);
                    if (reply == null) continue;
                    fs.Write(reply, 0, 64);
                    fs.Flush();
                }
            }
        }

        static void ReadControl()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                string[] w = line.Trim().Split(' ');
                lock (g_lock)
                {
                    if (w[0] == "rp" && w.Length > 1)
                        g_channels[w.Length > 2 ? int.Parse(w[2]) - 1 : 0].RpPresent = w[1] == "1";
                    else if (w[0] == "fault")
                    {
                        Channel c = g_channels[w.Length > 1 ? int.Parse(w[1]) - 1 : 0];
                        c.ErrorFlags = 1;
                        c.Rcvr[0x36] = 0;
                    }
                }
            }
        }

        static byte[] Answer(byte[] req, bool dual)
        {
            byte[] rep = new byte[64];
            Channel first = g_channels[0];
            rep[0] = 1;
            rep[58] = (byte)first.HvMeasured32;
            for (int i = 0; i < 3; i++) rep[60 + i] = first.Attens[i];
            rep[63] = (byte)((dual ? 1 : 3) | (first.Pulsing ? 4 : 0) | (first.RpPresent ? 8 : 0) | ((first.HvMeasured32 >> 4) & 0xF0));
            if (req[1] == 0 && req[2] == 0) return rep;   // board probe
            if ((byte)~req[1] != req[2]) { first.Stats[3]++; return null; }
            rep[1] = req[1];
            rep[2] = req[2];

            int addr = req[3], cmd = req[6], attr = req[7], len = req[8];
            byte[] p = new byte[len];
            Array.Copy(req, 9, p, 0, Math.Min(len, 48));
            bool rp = (addr & 0x10) != 0, read = (attr & 2) != 0;
            int idx = (addr & 0x0F) - 1;
            byte[] data;
            int err = 0;
            Channel c = (idx >= 0 && idx < g_channels.Length) ? g_channels[idx] : null;
            if (c == null || (rp && !c.RpPresent)) { err = 0x40; data = null; }
            else
            {
                c.Stats[rp ? 1 : 4]++;
                data = Command(c, rp, cmd, read, p, out err);
            }

            rep[3] = 0;
            rep[4] = (byte)addr;
            rep[5] = req[5];
            rep[6] = (byte)cmd;
            rep[7] = (byte)(attr | 1 | (err != 0 ? 4 : 0));
            if (err != 0) data = new[] { (byte)err };
            rep[8] = (byte)data.Length;
            Array.Copy(data, 0, rep, 9, data.Length);
            return rep;
        }

        static byte[] U16(uint v) { return new[] { (byte)v, (byte)(v >> 8) }; }

        static byte[] Command(Channel c, bool rp, int cmd, bool read, byte[] p, out int err)
        {
            err = 0;
            byte[] ee = rp ? c.RpEe : c.RcvrEe;
            int eeAddr = p.Length > 1 ? p[0] | (p[1] << 8) : 0;
            uint arg = p.Length > 1 ? (uint)(p[0] | (p[1] << 8)) : (p.Length > 0 ? p[0] : 0u);
            if (p.Length == 4) arg |= (uint)(p[2] << 16 | p[3] << 24);
            switch (cmd)
            {
                case 0x3F:   // status
                    uint hv = c.Get(false, 0x37);
                    return new byte[] { (byte)c.Get(true, 0x2B), c.Attens[0], c.Attens[1], c.Attens[2],
                        (byte)c.HvMeasured32, (byte)(c.HvMeasured32 >> 8), (byte)(c.Pulsing ? 1 : 0), (byte)(c.RpPresent ? 1 : 0),
                        (byte)c.ErrorFlags, (byte)(c.HvOn ? 1 : 0), (byte)hv, (byte)(hv >> 8), (byte)c.Get(false, 0x3E) };
                case 0x43:   // ADC counts (6.144 V full scale) at the divider taps of +10, +8, +5, +3.3, -8, -5 V and three amplifier biases
                    List<byte> v = new List<byte>();
                    foreach (uint count in new uint[] { 8907, 8832, 8907, 8800, 7118, 12854, 13010, 13010, 13010 }) v.AddRange(U16(count));
                    return v.ToArray();
                case 0x44:   // attenuator stages 2-4
                    byte[] old = (byte[])c.Attens.Clone();
                    if (!read) Array.Copy(p, c.Attens, Math.Min(3, p.Length));
                    return old;
                case 0x14:   // transfer statistics, pulser link at 0, receiver link at 6
                    List<byte> s = new List<byte>();
                    foreach (int n in c.Stats) s.AddRange(U16((uint)n));
                    if (!read) c.Stats = new int[6];
                    return s.ToArray();
                case 0x40:   // receiver told of the pulser's EEPROM settings
                    return new byte[] { 0 };
                case 0x30: case 0x20:   // EEPROM read: address, count
                    if (p.Length < 3 || eeAddr + p[2] > ee.Length) { err = 0x46; return null; }
                    byte[] r = new byte[p[2]];
                    Array.Copy(ee, eeAddr, r, 0, r.Length);
                    return r;
                case 0x31: case 0x32: case 0x21: case 0x22:   // EEPROM write: address, byte or 16-byte row
                    if (eeAddr + p.Length - 2 > ee.Length) { err = 0x46; return null; }
                    Array.Copy(p, 2, ee, eeAddr, p.Length - 2);
                    byte[] w = new byte[p.Length - 2];
                    Array.Copy(p, 2, w, 0, w.Length);
                    return w;
                case 0x33: case 0x23:   // EEPROM write finished
                    return new byte[] { 1 };
                case 0x48:   // settings checksum good once the calibration block is programmed
                    return new byte[] { (byte)(ee[2024] == 0xFF && ee[2025] == 0xFF ? 0 : 1) };
                case 0x49:   // temperatures: 0 die, 1 HV supply
                    return U16(arg == 1 ? 30u + (c.HvOn ? c.Get(false, 0x37) / 20 : 0) : 38u);
                case 0x2C:
                    return U16(36);
                case 0x47:   // HV ADC counts
                    return U16((uint)c.HvMeasured32 / 4);
                case 0x2E:   // HV cutoff acknowledged
                    c.ErrorFlags = 0;
                    return U16(0);
            }
            Dictionary<int, uint> regs = rp ? c.Rp : c.Rcvr;
            uint prev = c.Get(rp, cmd);
            if (!read) regs[cmd] = arg;
            return cmd == 0x3B ? new[] { (byte)prev, (byte)(prev >> 8), (byte)(prev >> 16), (byte)(prev >> 24) } : U16(prev);
        }
    }
}

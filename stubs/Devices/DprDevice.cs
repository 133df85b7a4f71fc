// Stand-in for a DPR300 + DPR500 daisy chain on a serial line (mode "Dpr"), for SolsaLix: no
// instrument is reached. It serves the device end of a pty pair and answers the frames the plugin
// writes: address-mode detection ('D', 'A', 'I', 'E'), the DPR300 and DPR500 set/query frames and
// the model/serial/revision inquiries. Every set value is kept per unit, channel and command, and
// each query is answered from it; each set is also printed as "set <addr> <ch> <cmd> <value>".
// Usage: Devices Dpr <pty-path> [pulser-file] [receiver-model]. While pulser-file (default
// <pty-path>.nopulser) exists, the DPR500 channel A pulser is unplugged (hot-swap); receiver-model
// (default RH02) is the model that channel A's receiver reports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Devices
{
    public static class DprDevice
    {
        class Unit
        {
            public string Model, Serial;
            public byte Fw, Hw, Addr;
            public bool InAddressMode = true;
            public Dictionary<string, int> Regs = new Dictionary<string, int>();
            public bool Is500 { get { return Model.StartsWith("DPR500"); } }
        }

        static Unit[] s_chain;
        static Unit s_current;
        static string s_pulserFile;
        static string s_receiverA;
        static Stream s_port;

        public static void Run(string[] args)
        {
            s_pulserFile = args.Length > 2 ? args[2] : args[1] + ".nopulser";
            s_receiverA = args.Length > 3 ? args[3] : "RH02";
            Unit dpr300 = new Unit { Model = "DPR300", Serial = "DS3001", Fw = (byte)'E', Hw = (byte)'P' };
            Unit dpr500 = new Unit { Model = "DPR500", Serial = "D50012", Fw = (byte)'C', Hw = (byte)'B' };
            // DPR300: PRF and voltage are table indices; DPR500: PRF divisor (12e6/div) and volts.
            Preset(dpr300, 'A', 0x67, 20, 0x6C, 5, 0x70, 5, 0x76, 4, 0x62, 0xFF);
            foreach (char ch in "AB")
                Preset(dpr500, ch, 0x67, 30, 0x70, 12000, 0x76, 300);
            s_chain = new[] { dpr300, dpr500 };

            s_port = new FileStream(args[1], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            List<byte> rx = new List<byte>();
            byte[] buf = new byte[256];
            int n;
            while ((n = s_port.Read(buf, 0, buf.Length)) > 0)
            {
                for (int i = 0; i < n; i++) rx.Add(buf[i]);
                // Host frames: ADDR LEN CMD ... 00, LEN+5 bytes in all (LEN is 0, 1 or 2).
                while (rx.Count >= 2)
                {
                    if (rx[1] > 2) { rx.RemoveAt(0); continue; }
                    int len = rx[1] + 5;
                    if (rx.Count < len) break;
                    byte[] frame = rx.GetRange(0, len).ToArray();
                    rx.RemoveRange(0, len);
                    Handle(frame);
                }
            }
        }

        static void Preset(Unit u, char ch, params int[] cmdValues)
        {
            for (int i = 0; i < cmdValues.Length; i += 2)
                u.Regs[Key(ch, cmdValues[i])] = cmdValues[i + 1];
        }

        static string Key(char ch, int cmd) { return ch + ":" + cmd.ToString("X2"); }

        static int Get(Unit u, char ch, int cmd)
        {
            int v;
            return u.Regs.TryGetValue(Key(ch, cmd), out v) ? v : 0;
        }

        static bool PulserPresent(Unit u, char ch)
        {
            return !(u.Is500 && ch == 'A' && File.Exists(s_pulserFile));
        }

        static void Handle(byte[] f)
        {
            if (f[0] == 0 && f[1] == 0)
            {
                AddressMode(f[2], f[3]);
                return;
            }
            Unit u = Array.Find(s_chain, x => x.Addr == f[0] && !x.InAddressMode);
            if (u == null) return;
            byte cmd = (byte)(f[2] & 0x7F);
            bool query = (f[2] & 0x80) != 0;
            if (!u.Is500)
            {
                if (cmd == 0x69 && query) { Reply(u, 0x69, Inquiry(u, f[3], 'M', 'O')); return; }
                if (!query) Set(u, 'A', cmd, f[3]);
                Reply(u, cmd, (byte)Get(u, 'A', cmd));
                return;
            }
            char ch = (cmd == 0x62) ? 'A' : (char)(f[1] == 0 ? f[3] : f[1] == 1 ? f[4] : f[5]);
            if (cmd == 0x69)
            {
                byte[] answer = Inquiry(u, f[3], (char)f[4], (char)f[5]);
                if (answer != null) Reply(u, 0x69, answer);
                return;
            }
            // DPR500 pulser status (0x6F query) is unanswered while that channel has no pulser.
            if (cmd == 0x6F && query && !PulserPresent(u, ch)) return;
            if (!query) Set(u, ch, cmd, f[1] == 2 ? (f[3] << 8) | f[4] : f[3]);
            int v = Get(u, ch, cmd);
            if (cmd == 0x70 || cmd == 0x76)
                Reply(u, cmd, (byte)(v >> 8), (byte)v, (byte)ch);
            else
                Reply(u, cmd, (byte)v, (byte)ch);
        }

        static void AddressMode(byte cmd, byte val)
        {
            switch (cmd)
            {
                case 0x44: // 'D' begin detection
                    foreach (Unit u in s_chain) { u.InAddressMode = true; u.Addr = 0; }
                    s_current = null;
                    break;
                case 0x41: // 'A' the next unaddressed unit takes address val
                    s_current = Array.Find(s_chain, u => u.InAddressMode && u.Addr == 0);
                    if (s_current != null) s_current.Addr = val;
                    break;
                case 0x49: // 'I' inquiry to the unit just addressed
                    if (s_current != null)
                    {
                        byte[] answer = Inquiry(s_current, val, 'M', 'O');
                        if (answer != null) Reply(s_current, 0x49, answer);
                    }
                    break;
                case 0x45: // 'E' unit val leaves address mode
                    foreach (Unit u in s_chain)
                        if (u.Addr == val) u.InAddressMode = false;
                    s_current = null;
                    break;
            }
        }

        // Inquiry payloads: target 'O' the instrument, 'R' a channel's receiver, 'P' its pulser.
        static byte[] Inquiry(Unit u, int type, char ch, char target)
        {
            if (target == 'R')
                return Ascii(type == 0 ? (ch == 'A' ? s_receiverA : "RH02") : type == 2 ? "B" : type == 1 ? "RS" + u.Serial : "RH" + u.Serial);
            if (target == 'P')
                return !PulserPresent(u, ch) ? null
                    : Ascii(type == 0 ? "PL01" : type == 2 ? "A" : type == 1 ? "PS" + u.Serial : "PH" + u.Serial);
            switch (type)
            {
                case 0: return Ascii(u.Model);
                case 1: return Ascii(u.Serial);
                case 2: return new[] { u.Fw, u.Hw };
                case 3: return Ascii("HW" + u.Serial);
                case 4: return Ascii("50");
                case 5: return Ascii("475");
                case 9: return new byte[] { 0xFF, 0xFF };
                case 10: return Ascii("-13,+66");
            }
            return null;
        }

        static byte[] Ascii(string s) { return Encoding.ASCII.GetBytes(s); }

        static void Set(Unit u, char ch, int cmd, int value)
        {
            u.Regs[Key(ch, cmd)] = value;
            Console.WriteLine("set {0} {1} {2:X2} {3}", u.Addr, ch, cmd, value);
            Console.Out.Flush();
        }

        // Replies: ADDR SIZE CMD PAYLOAD, SIZE = 1 + payload length, CMD without the query bit.
        static void Reply(Unit u, byte cmd, params byte[] payload)
        {
            byte[] r = new byte[3 + payload.Length];
            r[0] = u.Addr;
            r[1] = (byte)(1 + payload.Length);
            r[2] = cmd;
            Array.Copy(payload, 0, r, 3, payload.Length);
            s_port.Write(r, 0, r.Length);
            s_port.Flush();
        }
    }
}

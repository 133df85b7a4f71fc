// Stand-in for the USB pulser-receiver (UsbPrSimple, reached through stubs/CyUSB): serves 64-byte
// bulk packets on the given pty end. It answers GETINFO (firmware 1.4.17), TEMPERATURE, register
// read/write (SPITEST: bParam = register, | 0x80 to read; wParam = value) and 32-byte EEPROM block
// read/write, echoing command and sequence. Registers keep what is written, except the read-only
// hardware ones (build date/time, supply ADCs, model code 0x0BFE = "H"); the EEPROM (64 KiB, blank
// 0xFF) is kept in a file, by default <path>.eeprom. A packet without the signature gets no reply.
// Usage: Devices UsbPulser <path> [eeprom-file]
using System;
using System.IO;
using System.Linq;

namespace Devices
{
    public static class UsbPulserDevice
    {
        private const int PACKET = 64, EXTRA = 16, BLOCK = 32;
        private const byte GETINFO = 1, TEMPERATURE = 2, SPITEST = 3, EEPROMREAD = 4, EEPROMWRITE = 5;
        private static readonly byte[] SIGNATURE = { (byte)'P', (byte)'P', (byte)'M', (byte)'G' };
        private static readonly int[] READ_ONLY = { 0x09, 0x0A, 0x0B, 0x0C, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x24 };

        public static void Run(string[] args)
        {
            string eepromFile = args.Length > 2 ? args[2] : args[1] + ".eeprom";
            byte[] eeprom = File.Exists(eepromFile) ? File.ReadAllBytes(eepromFile) : Enumerable.Repeat((byte)0xFF, 0x10000).ToArray();
            ushort[] regs = new ushort[128];
            // build date 06152014 (MMDDYYYY) and time 143000, low word first
            regs[0x09] = 0xDF4E; regs[0x0A] = 0x005D; regs[0x0B] = 0x2E98; regs[0x0C] = 0x0002;
            // supply ADCs: +3.3V, -6V, +6V, USB, +1.2V, +10V, +2.5V, HV feedback
            ushort[] adc = { 2703, 1464, 3276, 2730, 1966, 2735, 2048, 0 };
            Array.Copy(adc, 0, regs, 0x10, adc.Length);
            regs[0x24] = 0x0BFE;

            using (FileStream port = new FileStream(args[1], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
            {
                byte[] p = new byte[PACKET];
                while (ReadPacket(port, p))
                {
                    if (!SIGNATURE.SequenceEqual(p.Take(4)))
                        continue;
                    int w = (p[8] << 8) | p[9];
                    int reply = -1;
                    switch (p[4])
                    {
                        case GETINFO: p[6] = 4; reply = 17; break;
                        case TEMPERATURE: reply = 31; break;
                        case SPITEST:
                            int reg = p[6] & 0x7F;
                            if ((p[6] & 0x80) == 0 && !READ_ONLY.Contains(reg))
                                regs[reg] = (ushort)w;
                            reply = regs[reg];
                            break;
                        case EEPROMREAD:
                            Array.Copy(eeprom, w, p, EXTRA, BLOCK);
                            reply = BLOCK;
                            break;
                        case EEPROMWRITE:
                            Array.Copy(p, EXTRA, eeprom, w, BLOCK);
                            File.WriteAllBytes(eepromFile, eeprom);
                            reply = BLOCK;
                            break;
                    }
                    if (reply < 0)
                        continue;
                    p[8] = (byte)(reply >> 8);
                    p[9] = (byte)reply;
                    port.Write(p, 0, PACKET);
                    port.Flush();
                }
            }
        }

        private static bool ReadPacket(Stream port, byte[] p)
        {
            for (int got = 0; got < PACKET;)
            {
                int n = port.Read(p, got, PACKET - got);
                if (n <= 0) return false;
                got += n;
            }
            return true;
        }
    }
}

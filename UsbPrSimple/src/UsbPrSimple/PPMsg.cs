/*
 * Builds and parses the fixed 64-byte pulser packet. The command, parameters, sequence and 32
 * extra bytes are held as fields. fillPacket writes them into a caller's buffer, and the byte[]
 * constructor reads them back from one. isValidPacket only checks the length and signature, and it
 * must be called before the parsing constructor, which indexes up to byte 47 without checks.
 */
using System;

namespace UsbPrSimple
{
    /// <summary>
    /// One 64-byte bulk packet to or from the pulser. Layout: bytes 0-3 signature "PPMG", 4 command,
    /// 6 bParam, 8-9 wParam, 10-11 wParam2, 12-13 sequence (16-bit fields big-endian), 16-47 the
    /// 32 extra bytes (EEPROM data); the rest is zero. A reply echoes the command.
    /// </summary>
    public class PPMsg
    {
        public const int PACKET_SIZE = 64;
        public const int EXTRA_BYTES_OFFSET = 16;
        public const int EXTRA_BYTES_COUNT = 32;
        private static readonly byte[] SIGNATURE = { (byte)'P', (byte)'P', (byte)'M', (byte)'G' };

        public enum PPMsgCMD : byte
        {
            PPMSGCMD_GETINFO = 1,
            PPMSGCMD_TEMPERATURE = 2,
            PPMSGCMD_SPITEST = 3,
            PPMSGCMD_EEPROMREAD = 4,
            PPMSGCMD_EEPROMWRITE = 5
        }

        public byte cmdCode;
        public byte bParam;
        public ushort wParam;
        public ushort wParam2;
        public ushort wSequence;
        /// <summary>
        /// Always 32 bytes. fillPacket copies exactly EXTRA_BYTES_COUNT from it, so a shorter
        /// replacement array would throw there.
        /// </summary>
        public byte[] extraBytes = new byte[EXTRA_BYTES_COUNT];

        public PPMsg(PPMsgCMD cmd, byte bParam, ushort wParam, ushort wParam2, ushort wSequence)
        {
            cmdCode = (byte)cmd;
            this.bParam = bParam;
            this.wParam = wParam;
            this.wParam2 = wParam2;
            this.wSequence = wSequence;
        }

        /// <summary>
        /// Reads a received packet; check it with isValidPacket first.
        /// </summary>
        public PPMsg(byte[] packet)
        {
            cmdCode = packet[4];
            bParam = packet[6];
            // Big-endian: bytes 0x12 at index 8 and 0x34 at index 9 give wParam 0x1234.
            wParam = (ushort)((packet[8] << 8) | packet[9]);
            wParam2 = (ushort)((packet[10] << 8) | packet[11]);
            wSequence = (ushort)((packet[12] << 8) | packet[13]);
            Array.Copy(packet, EXTRA_BYTES_OFFSET, extraBytes, 0, EXTRA_BYTES_COUNT);
        }

        /// <summary>
        /// The buffer must be at least 48 bytes long to take the extra bytes. It is filled in place
        /// and never replaced.
        /// </summary>
        public void fillPacket(ref byte[] packet)
        {
            // Zeroing first makes the unused bytes (5, 7, 14, 15 and 48 onward) zero. Without it,
            // leftovers from an earlier packet in a reused buffer would be sent.
            Array.Clear(packet, 0, packet.Length);
            Array.Copy(SIGNATURE, packet, SIGNATURE.Length);
            packet[4] = cmdCode;
            packet[6] = bParam;
            packet[8] = (byte)(wParam >> 8);
            packet[9] = (byte)wParam;
            packet[10] = (byte)(wParam2 >> 8);
            packet[11] = (byte)wParam2;
            packet[12] = (byte)(wSequence >> 8);
            packet[13] = (byte)wSequence;
            Array.Copy(extraBytes, 0, packet, EXTRA_BYTES_OFFSET, EXTRA_BYTES_COUNT);
        }

        /// <summary>
        /// Checks only the length and the signature. The command echo and the sequence number are
        /// left to the caller to match.
        /// </summary>
        public static bool isValidPacket(byte[] packet)
        {
            if (packet == null || packet.Length != PACKET_SIZE)
            {
                return false;
            }
            for (int i = 0; i < SIGNATURE.Length; i++)
            {
                if (packet[i] != SIGNATURE[i])
                    return false;
            }
            return true;
        }
    }
}

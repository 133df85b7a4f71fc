using System;
using System.IO;
using System.Text;

#region ZALRAVEX Preliminaries: FILE: "ZALRAVEX_Simple.Data.cs, Linux and PIC C Compatible Base Data Structures"

namespace UsbPrSimple
{   
    /// <summary>
    /// BinaryWriter that writes integers and strings in a compact, length-prefixed
    /// encoding which CompressedBinaryReader can read back.
    /// </summary>
    public class CompressedBinaryWriter : System.IO.BinaryWriter
    {
        /// <summary>
        /// Maximum string length supported by this compression library.
        /// </summary>
        public const int MAX_STR_LEN = 254;
        
        public override void Write(short value)
        {
            int iValue = (int)value;
            // Values 0..127 are written as one byte whose high bit is clear, which is the marker
            // the reader checks for.
            if ((0 <= value) && (128 > value))                     // 7  BITS SIGNED integer representation (no negatives)
            {
                Write((byte)(value));
            }
            else if ((iValue & 0xC000) == 0xC000)             // 14 BITS SIGNED integer representation format
            {
                Write((byte)(0xFF & (iValue >> 8)));
                Write((byte)(iValue & 0xFF));
            }
            else                                                    // 16 BITS SIGNED integer representation format, plus special sentinel character
            {
                // The 0x80 prefix marks an escaped 16-bit value, for example 300 is written as 80
                // 01 2C.
                Write((byte)(0x80));
                Write((byte)(0xFF & (iValue >> 8)));
                Write((byte)(iValue & 0xFF));
            }
        }
        
        public override void Write(int value)
        {
            // Each branch must write a first byte that the ReadInt32 mask tests can identify:
            // 0xxxxxxx, 111xxxxx, 110xxxxx, 101xxxxx or 100xxxxx.
            if ((0 <= value) && (value < 128))                     // 7  BITS SIGNED integer representation (no negatives)
            {
                Write((byte)(value));
            }
            else if ((value < 0) && (value >= -16))           // 5  BITS SIGNED integer representation format
            {
                // A value from -16 to -1 is written as F0..FF, whose top three bits are 111. The
                // reader then subtracts 256, for example -3 is written as FD and read back as 253
                // - 256 = -3.
                Write((byte)(value));
            }
            else if ((0 <= value) && (value < 65536))         // 16 BITS SIGNED integer representation format
            {
                // The 0xC0 prefix is followed by the low 16 bits, big-endian. For example 1000 is
                // written as C0 03 E8.
                Write((byte)(0xC0));                            // initial escape char
                Write((byte)(value >> 8));
                Write((byte)(value & 0xFF));
            }
            else if ((0 > value) && (-65536 <= value))        // 16 BITS SIGNED integer representation format
            {
                // Only the low 16 bits of the negative value are written. The reader adds -65536
                // to them, for example -1000 is written as A0 FC 18, and 64536 - 65536 = -1000.
                Write((byte)(0xA0));                            // initial escape char
                Write((byte)(0xFF & (value >> 8)));
                Write((byte)(0xFF & (value)));
            }
            else                                                    // 32 BITS SIGNED integer representation format, plus special sentinel character
            {
                // Everything outside the shorter ranges gets 0x80 followed by 4 big-endian bytes.
                Write((byte)(0x80));                            // initial escape char
                Write((byte)(0xFF & (value >> 24)));
                Write((byte)(0xFF & (value >> 16)));
                Write((byte)(0xFF & (value >> 8)));
                Write((byte)(0xFF & (value)));
            }
        }

        /// <summary>
        /// Write a string that is no more than MAX_STR_LEN chars in length,
        /// which will be prefixed by a single byte length field.
        /// </summary>
        /// <param name="str">this is the string to write</param>
        public override void Write(string str)
        {
            if (str.Length > MAX_STR_LEN)
            {
                throw new UsbPrException(

                    string.Format(
                        @"CompressedBinaryWriter.Write(String) failed because string of len '{0}' is longer than max allowed string length of '{1}'",
                        str.Length,
                        MAX_STR_LEN)

                    );
            }
            
            // The length fits in one byte because of the check above. The largest length, 254, is
            // 0xFE.
            byte iStrLen = (byte)str.Length;
            // The byte overload is used so that the length takes exactly one byte. The overridden
            // int overload would use the compressed encoding.
            Write(iStrLen);
            for (int i = 0; i < iStrLen; i++)
            {
                // Only the low 8 bits of each char are written, so characters above U+00FF are
                // truncated.
                Write((byte)str[i]);   // Strings are 7-bit Byte ASCII printable only.
            }
        }

        /// <summary>
        /// Passthrough constructor
        /// </summary>
        /// 
        public CompressedBinaryWriter(Stream stream)
            :base(stream)
        {
        }

    }

    /// <summary>
    /// BinaryReader that reads back the compressed/encoded data written by
    /// CompressedBinaryWriter.
    /// </summary>
    public class CompressedBinaryReader : System.IO.BinaryReader
    {
        public override Int16 ReadInt16()
        {
            Int16 iRetVal = 0;
            int iFirstByte = ReadByte();
            // Any first byte with the high bit clear is a one-byte value from 0 to 127.
            if (0 == (iFirstByte & 0x80))                           // 7  BITS SIGNED integer representation (no negatives)
            {
                iRetVal = (Int16)iFirstByte;
            }
            else if (0xC0 == (iFirstByte & 0xC0))                   // 14 BITS SIGNED integer representation format
            {
                // Using all 16 bits keeps the two set top bits, so the cast produces a negative
                // value, for example C0 00 becomes -16384.
                iRetVal = (Int16)((iFirstByte << 8) | (0xFF & ReadByte()));
            }
            else if (0x80 == (iFirstByte & 0xFF))                   // 16 BITS SIGNED integer representation format, plus special sentinel character
            {
                iFirstByte = ReadByte();
                iRetVal = (Int16)( (iFirstByte << 8) | (0xFF & ReadByte()) );
            }
            else
            {
                throw new UsbPrException(
                    string.Format(
                        @"CompressedBinaryReader() encountered illegal token: '{0}'",
                        iFirstByte)); 
            }

            return iRetVal;
        }
 
        public override Int32 ReadInt32()
        {
            Int32 iRetVal = 0;
            int iFirstByte = ReadByte();
            if ((0 <= iFirstByte) && (128 > iFirstByte))             // 7  BITS SIGNED integer representation (no negatives)
            {
                iRetVal = iFirstByte;
            }
            else if (0xE0 == (iFirstByte & 0xE0))                   // 5  BITS SIGNED integring representation format
            {
                // A single byte from E0 to FF decodes to -32 .. -1, for example FD decodes to -3.
                iRetVal = (-256) + (iFirstByte);
            }
            else if (0xC0 == (iFirstByte & 0xE0))                   // 16 BITS SIGNED integer representation format
            {
                iFirstByte = ReadByte();
                // The result is masked to 0..65535, which matches the values that the writer gives
                // the 0xC0 prefix.
                iRetVal = (0xFFFF & ( (iFirstByte << 8) | (0xFF & ReadByte()) ));
            }
            else if (0xA0 == (iFirstByte & 0xE0))                   // 16 BITS SIGNED integer representation format, inverted!
            {
                iFirstByte = ReadByte();
                iRetVal = ((-65536) + ( (iFirstByte << 8) + (ReadByte()) ));
            }
            else if (0x80 == (iFirstByte & 0xE0))                   // 32 BITS SIGNED integer representation format, plus special sentinel character
            {
                iFirstByte = ReadByte();
                // The bytes are combined most significant first, matching the writer's order for
                // 80 xx xx xx xx.
                iRetVal = (iFirstByte              << 24);
                iRetVal += (ReadByte()       << 16);
                iRetVal += (ReadByte()       << 8);
                iRetVal += (ReadByte());
            }
            // Only the exact prefix bytes 0xC0, 0xA0 and 0x80 are written by
            // CompressedBinaryWriter, but the mask tests here accept the whole prefix group, for
            // example any byte from C0 to DF counts as the 16-bit form.
            return iRetVal;
        }

        /// <summary>
        /// Reads a string prefixed by a single length byte, instead of the
        /// 7-bit encoded length used by the base implementation.
        /// </summary>
        /// <returns></returns>
        public override String ReadString()
        {
            // ReadByte throws EndOfStreamException at the end of the stream. A length byte of 0
            // gives an empty string.
            int len = ReadByte();
            int ch;
            StringBuilder sb = new StringBuilder();
            for (ch = 0; ch < len; ch++)
            {
                // Each byte becomes a char from U+0000 to U+00FF, which reverses the writer's one
                // byte per char encoding.
                sb.Append((char)ReadByte());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Passthrough constructor
        /// </summary>
        /// 
        public CompressedBinaryReader(Stream stream)
            : base(stream)
        {
        }
    }
}
#endregion

/*
 * Turns a list of APIProperty objects into a deflated binary payload and reads it back; JSON text
 * can also be parsed into the same list. Writing puts the property count through
 * CompressedBinaryWriter, then each property's fields in a fixed order, then its three value
 * arrays. Each array is written as a length followed by its elements. Reading first inflates the
 * whole payload into memory and then reads the same fields in the same order, so the write and
 * read sequences must change together. Every count read back passes through readCount. Bytes left
 * after the last property raise UsbPrException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Newtonsoft.Json;

namespace UsbPrSimple
{
    /// <summary>
    /// Turns a device's property list into the EEPROM payload and back: the properties written with
    /// CompressedBinaryWriter (count, then each property's fields and value arrays), deflated.
    /// Settings files hold the same list as JSON.
    /// </summary>
    public static class APIPropertySerializer
    {
        public static byte[] serializeAPIProperties(List<APIProperty> props)
        {
            MemoryStream packed = new MemoryStream();
            // leaveOpen is true, so packed is still usable after the DeflateStream is disposed.
            // The compressed data is only complete once that disposal flushes the final block.
            using (DeflateStream zip = new DeflateStream(packed, CompressionMode.Compress, true))
            using (CompressedBinaryWriter w = new CompressedBinaryWriter(zip))
            {
                w.Write(props.Count);
                foreach (APIProperty p in props)
                {
                    w.Write(p.PropID);
                    w.Write(p.Name);
                    w.Write(p.DisplayText);
                    w.Write(p.Attribs);
                    w.Write(p.ElementType);
                    w.Write(p.ElementCount);
                    w.Write(p.LimitLo);
                    w.Write(p.LimitHi);
                    w.Write(p.FpgaReg);
                    w.Write(p.BitFieldLen);
                    w.Write(p.BitFieldStart);
                    w.Write(p.FpgaMultiplier);
                    w.Write(p.FpgaOffset);
                    // A null array is written as count 0 with no elements, so after a round trip
                    // it comes back as an empty array, not null.
                    writeArray(w, p.Int32Values, w.Write);
                    writeArray(w, p.DoubleValues, w.Write);
                    writeArray(w, p.StringValues, w.Write);
                }
            }
            // Runs only after both using blocks have closed, so the deflate output has been
            // flushed into packed.
            return packed.ToArray();
        }

        /// <summary>
        /// Adds the properties in the payload to props; throws if the payload is damaged.
        /// </summary>
        public static void deserializePropsToList(byte[] payload, List<APIProperty> props)
        {
            MemoryStream data = new MemoryStream();
            using (DeflateStream unzip = new DeflateStream(new MemoryStream(payload), CompressionMode.Decompress))
            {
                // The whole payload is inflated before parsing so that data has a known Length.
                // readCount uses that length to bound counts, and the leftover check needs it to
                // find unread bytes.
                unzip.CopyTo(data);
            }
            data.Position = 0;
            using (CompressedBinaryReader r = new CompressedBinaryReader(data))
            {
                int count = readCount(r);
                for (int i = 0; i < count; i++)
                {
                    APIProperty p = new APIProperty();
                    p.PropID = r.ReadInt32();
                    p.Name = r.ReadString();
                    p.DisplayText = r.ReadString();
                    p.Attribs = r.ReadInt32();
                    p.ElementType = r.ReadInt32();
                    p.ElementCount = r.ReadInt32();
                    p.LimitLo = r.ReadDouble();
                    p.LimitHi = r.ReadDouble();
                    p.FpgaReg = r.ReadByte();
                    p.BitFieldLen = r.ReadByte();
                    p.BitFieldStart = r.ReadByte();
                    p.FpgaMultiplier = r.ReadSByte();
                    p.FpgaOffset = r.ReadSByte();
                    p.Int32Values = readArray(r, r.ReadInt32);
                    p.DoubleValues = readArray(r, r.ReadDouble);
                    p.StringValues = readArray(r, r.ReadString);
                    props.Add(p);
                }
                // Trailing bytes mean the payload does not match the field order read above, or it
                // is damaged. The properties already added to props stay there even when this
                // throws.
                if (data.Position != data.Length)
                {
                    throw new UsbPrException("APIPropertySerializer: " + (data.Length - data.Position) + " bytes left over after the properties");
                }
            }
        }

        /// <summary>
        /// Parses a JSON array of properties from a string. It skips the count and leftover checks
        /// that the binary path applies.
        /// </summary>
        public static List<APIProperty> fromJsonStream(string json)
        {
            return JsonConvert.DeserializeObject<List<APIProperty>>(json);
        }

        private static void writeArray<T>(CompressedBinaryWriter w, T[] values, Action<T> write)
        {
            w.Write(values == null ? 0 : values.Length);
            // Falls back to an empty array so a null input loops zero times, matching the 0
            // written just above.
            foreach (T v in values ?? new T[0])
            {
                write(v);
            }
        }

        private static T[] readArray<T>(CompressedBinaryReader r, Func<T> read)
        {
            T[] values = new T[readCount(r)];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = read();
            }
            return values;
        }

        private static int readCount(CompressedBinaryReader r)
        {
            int n = r.ReadInt32();
            // Rejects negative counts and counts larger than the unread bytes, so a damaged count
            // cannot size a huge array in readArray. For example, a count of 1000 with 40 bytes
            // left throws.
            if (n < 0 || n > r.BaseStream.Length - r.BaseStream.Position)
            {
                throw new UsbPrException("APIPropertySerializer: bad count " + n);
            }
            return n;
        }
    }
}

// Stand-in for CyUSB's bulk endpoint (see USBDeviceList.cs): an OUT transfer writes the buffer to the
// device's path; an IN transfer returns the next 64-byte packet the device wrote there, or, when the
// device has queued none within a short time, a zeroed packet (what the device answers then).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace CyUSB
{
    public class CyUSBEndPoint
    {
        private const int PACKET = 64;
        private const int IN_WAIT_MSEC = 100;
        private static readonly Dictionary<string, Link> s_links = new Dictionary<string, Link>();
        private readonly string m_path;
        private readonly bool m_in;

        internal CyUSBEndPoint(string path, bool bIn)
        {
            m_path = path;
            m_in = bIn;
        }

        public bool XferData(ref byte[] buf, ref int len)
        {
            try
            {
                Link link = Open(m_path);
                if (!m_in)
                {
                    link.Stream.Write(buf, 0, len);
                    link.Stream.Flush();
                    return true;
                }
                byte[] packet;
                if (!link.Packets.TryTake(out packet, IN_WAIT_MSEC))
                    packet = new byte[PACKET];
                len = Math.Min(len, PACKET);
                Array.Copy(packet, buf, len);
                return true;
            }
            catch (IOException)
            {
                Unplug(m_path);
                return false;
            }
        }

        /// <summary>Forgets the device's link, so a device plugged in again at the path starts afresh.</summary>
        internal static void Unplug(string path)
        {
            Link link;
            lock (s_links)
            {
                if (!s_links.TryGetValue(path, out link)) return;
                s_links.Remove(path);
            }
            try { link.Stream.Dispose(); } catch (IOException) { }
        }

        private static Link Open(string path)
        {
            lock (s_links)
            {
                Link link;
                if (!s_links.TryGetValue(path, out link))
                {
                    link = new Link { Stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1) };
                    new Thread(link.Read) { IsBackground = true, Name = "CyUSB " + path }.Start();
                    s_links[path] = link;
                }
                return link;
            }
        }

        /// <summary>One open device: a reader thread cuts what the device writes into packets.</summary>
        private class Link
        {
            public FileStream Stream;
            public readonly BlockingCollection<byte[]> Packets = new BlockingCollection<byte[]>();

            public void Read()
            {
                try
                {
                    while (true)
                    {
                        byte[] packet = new byte[PACKET];
                        for (int got = 0; got < PACKET;)
                        {
                            int n = Stream.Read(packet, got, PACKET - got);
                            if (n <= 0) return;
                            got += n;
                        }
                        Packets.Add(packet);
                    }
                }
                catch (Exception) { }
            }
        }
    }
}

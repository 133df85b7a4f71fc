// Stand-in for the outside USB library (CyUSB) that the USB pulser plugin (002, FormCyUSB) calls.
// No USB stack is reached: the devices are listed by the setting CYUSB_DEVICES =
// "path|vid|pid|serial;..." (vid and pid in hex), a device is present while its path exists, and its
// bulk endpoints carry 64-byte packets to and from that path, where a stand-in instrument
// (stubs/Devices, mode UsbPulser) serves the other end of a pty. The list polls the setting and the
// paths and raises DeviceAttached / DeviceRemoved on the thread that created it, through a hidden
// window as the real library's device-change messages do (so that thread must pump messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace CyUSB
{
    public static class CyConst
    {
        public const byte DEVICES_CYUSB = 0x01;
    }

    public class USBEventArgs : EventArgs
    {
        public ushort VendorID { get; internal set; }
        public ushort ProductID { get; internal set; }
        public string SerialNum { get; internal set; }
    }

    public class USBDevice
    {
        public ushort VendorID { get; internal set; }
        public ushort ProductID { get; internal set; }
        public string SerialNumber { get; internal set; }
        internal string Path;
        internal string Key { get { return Path + "|" + VendorID + "|" + ProductID + "|" + SerialNumber; } }
    }

    public class CyUSBDevice : USBDevice
    {
        public CyUSBEndPoint BulkOutEndPt { get { return new CyUSBEndPoint(Path, false); } }
        public CyUSBEndPoint BulkInEndPt { get { return new CyUSBEndPoint(Path, true); } }
    }

    public class USBDeviceList : IDisposable, IEnumerable
    {
        public event EventHandler DeviceAttached;
        public event EventHandler DeviceRemoved;

        private List<USBDevice> m_devices;
        private readonly Control m_window = new Control();
        private System.Threading.Timer m_poll;
        private bool m_disposed;

        public USBDeviceList(byte deviceMask)
        {
            m_devices = Scan();
            m_window.CreateControl();
            m_poll = new System.Threading.Timer(Poll, null, 200, 200);
        }

        /// <summary>The devices of CYUSB_DEVICES whose path exists now.</summary>
        private static List<USBDevice> Scan()
        {
            List<USBDevice> found = new List<USBDevice>();
            string setting = Environment.GetEnvironmentVariable("CYUSB_DEVICES") ?? "";
            foreach (string entry in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = entry.Split('|');
                if (f.Length < 4 || !File.Exists(f[0])) continue;
                found.Add(new CyUSBDevice
                {
                    Path = f[0],
                    VendorID = ushort.Parse(f[1].Replace("0x", ""), NumberStyles.HexNumber),
                    ProductID = ushort.Parse(f[2].Replace("0x", ""), NumberStyles.HexNumber),
                    SerialNumber = f[3]
                });
            }
            return found;
        }

        private void Poll(object state)
        {
            List<USBDevice> now = Scan();
            List<USBDevice> gone, come;
            lock (this)
            {
                if (m_disposed) return;
                gone = m_devices.Where(d => !now.Any(n => n.Key == d.Key)).ToList();
                come = now.Where(n => !m_devices.Any(d => d.Key == n.Key)).ToList();
                if (gone.Count == 0 && come.Count == 0) return;
                m_devices = m_devices.Except(gone).Concat(come).ToList();
            }
            foreach (USBDevice d in gone)
            {
                CyUSBEndPoint.Unplug(d.Path);
                Raise(false, d);
            }
            foreach (USBDevice d in come)
                Raise(true, d);
        }

        private void Raise(bool attached, USBDevice d)
        {
            USBEventArgs e = new USBEventArgs { VendorID = d.VendorID, ProductID = d.ProductID, SerialNum = d.SerialNumber };
            MethodInvoker raise = () =>
            {
                EventHandler h = attached ? DeviceAttached : DeviceRemoved;
                try
                {
                    if (!m_disposed && h != null) h(this, e);
                }
                catch (Exception ex)
                {
                    Application.OnThreadException(ex);   // where a window message's handler failure goes
                }
            };
            try
            {
                m_window.BeginInvoke(raise);
            }
            catch (Exception) { }   // the list was disposed meanwhile
        }

        public IEnumerator GetEnumerator()
        {
            lock (this) return m_devices.ToList().GetEnumerator();
        }

        public void Dispose()
        {
            lock (this) m_disposed = true;
            m_poll.Dispose();
            m_window.Dispose();
        }
    }
}

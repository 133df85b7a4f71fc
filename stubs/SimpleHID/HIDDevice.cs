// Stand-in for SimpleHID's device: reports are written to and read from the device's path. An input
// report has the length of the device's output report (the reports of the instruments served here
// are of one size each way).
using System;
using System.IO;

namespace SimpleHID
{
    public class HIDDevice : IDisposable
    {
        private FileStream m_stream;
        private int m_reportLength = 63;

        public void Init(string devicePath)
        {
            m_stream = new FileStream(devicePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
        }

        public void WriteRawOutputReport(byte[] report)
        {
            m_reportLength = report.Length;
            m_stream.Write(report, 0, report.Length);
            m_stream.Flush();
        }

        /// <summary>Blocks until a whole report has come.</summary>
        public byte[] ReadRawInputReport()
        {
            byte[] report = new byte[m_reportLength];
            int got = 0;
            while (got < report.Length)
            {
                int n = m_stream.Read(report, got, report.Length - got);
                if (n <= 0) throw new IOException("HID device closed");
                got += n;
            }
            return report;
        }

        public void Dispose()
        {
            if (m_stream != null) m_stream.Dispose();
            m_stream = null;
        }
    }
}

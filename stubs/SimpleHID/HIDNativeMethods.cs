// Stand-in for the kernel32 CreateFile/CloseHandle that the DPR650 plugin's own HIDDevice calls:
// CreateFile opens the device's path (where a stand-in instrument serves the other end of a pty) as a
// FileStream, keeps it open and hands out its handle; CloseHandle closes it.
using System;
using System.Collections.Generic;
using System.IO;

namespace SimpleHID
{
    public static class HIDNativeMethods
    {
        [Flags]
        public enum AccessType : uint { GenericRead = 0x80000000, GenericWrite = 0x40000000 }

        [Flags]
        public enum ShareModes : uint { FILE_SHARE_READ = 1, FILE_SHARE_WRITE = 2 }

        public enum CreationDisposition : uint { OPEN_EXISTING = 3 }

        [Flags]
        public enum EFileAttributes : uint { Overlapped = 0x40000000 }

        public static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

        private static readonly Dictionary<IntPtr, FileStream> g_open = new Dictionary<IntPtr, FileStream>();

        public static IntPtr CreateFile(string fileName, AccessType access, ShareModes share, IntPtr security,
            CreationDisposition disposition, EFileAttributes attributes, IntPtr template)
        {
            try
            {
                FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 64,
                    (attributes & EFileAttributes.Overlapped) != 0);
                IntPtr handle = fs.SafeFileHandle.DangerousGetHandle();
                lock (g_open) g_open[handle] = fs;
                return handle;
            }
            catch (Exception)
            {
                return InvalidHandleValue;
            }
        }

        public static bool CloseHandle(IntPtr handle)
        {
            FileStream fs;
            lock (g_open)
            {
                if (!g_open.TryGetValue(handle, out fs)) return false;
                g_open.Remove(handle);
            }
            fs.Dispose();
            return true;
        }
    }
}

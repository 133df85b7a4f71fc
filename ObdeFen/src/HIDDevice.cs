using System;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using System.IO;
using ValroLio;
using SimpleHID;

namespace ObdeFen
{
  public class HIDDevice : IDisposable
  {
    public class MyAsyncInfo
    {
      public AutoResetEvent m_eventReadFinished = new AutoResetEvent(false);
      public int m_nBytes;
      public byte[] m_bytes;
      public System.IO.FileStream m_filestream;
      public System.Exception m_exception;
      public MyAsyncInfo(System.IO.FileStream filestream, byte[] bytes)
      {
        m_exception = null;
        m_nBytes = 0;
        m_bytes = bytes;
        m_filestream = filestream;
      }
    }

    #region "Members"
    public const int TIMEOUT_WRITE_RAW_REPORT = 15000;
    private IntPtr handle;
    private FileStream fileStream;
    /// <summary>
    /// One mutex serializes reads and writes on the shared FileStream across threads.
    /// </summary>
    private Mutex m_readWriteMutex = new Mutex();
    #endregion

    #region "Methods"

    public HIDDevice()
    {
      // initialize the handle for checking the state
      this.handle = System.IntPtr.Zero;
    }

    public void Init(string devicePath)
    {
      // If there is already an open handle, close it.
      if (this.handle != (System.IntPtr)0)
      {
        // Timestamps are forced on for this one log entry and then restored to the caller's
        // setting.
        bool bIncludeTimestamps = JSRDotNET_Logger.IncludeTimestamps;
        JSRDotNET_Logger.IncludeTimestamps = true;
        string szMsg = "HIDDevice.Init() called with handle non-zero.  Closing unmanaged handle and re-opening.";
        JSRDotNET_Logger.logException(szMsg);
        JSRDotNET_Logger.IncludeTimestamps = bIncludeTimestamps;
        HIDNativeMethods.CloseHandle(this.handle);
        Thread.Sleep(3);
        // Set to null to allow the Get function to succeed.
        this.handle = IntPtr.Zero;
      }

      // Try to open the handle to the device.
      handle = HIDNativeMethods.CreateFile(devicePath,
          HIDNativeMethods.AccessType.GenericRead | HIDNativeMethods.AccessType.GenericWrite,
          HIDNativeMethods.ShareModes.FILE_SHARE_READ | HIDNativeMethods.ShareModes.FILE_SHARE_WRITE,
          System.IntPtr.Zero,
          HIDNativeMethods.CreationDisposition.OPEN_EXISTING,
          HIDNativeMethods.EFileAttributes.Overlapped, 
          System.IntPtr.Zero);

      // If handle isn't INVALID_HANDLE_VALUE (defined as (IntPtr)(-1)), we've got a live one!
      if (handle != HIDNativeMethods.InvalidHandleValue)
      {
        // Make a SafeFileHandle with our handle and open a FileStream. 
        // Async values required for Read()
        this.fileStream = new FileStream(new SafeFileHandle(handle, false), FileAccess.ReadWrite, 64, true);
      }
      else
      {
        handle = IntPtr.Zero;
        throw new HIDDeviceException("Error trying to open USB Hid Stream!");
      }
    }

    /// <summary>
    /// This is a function for getting reports.
    /// </summary>
    /// <param name="barray">optional byte array, if not specified default size</param>
    /// <param name="idxStart">what index in the array to start at</param>
    /// <param name="iCount">how many bytes to read</param>
    /// <returns>the byte array holding the report</returns>
    public byte[] ReadRawInputReport(byte[] barray=null, int idxStart=0, int iCount=0)
    {
      Exception myEx = null;
      this.m_readWriteMutex.WaitOne();
      try {        
        if (barray == null) {
          barray = new byte[64];
        }
        if (iCount == 0)
        {
          iCount = barray.Length;
        }
        // Byte 0 is set to the report ID before reading, but the read starts at idxStart. If
        // idxStart is 0, the incoming data overwrites it.
        barray[0] = 0x01;   // our standard report ID

        fileStream.Read(barray, idxStart, iCount);                
      }
      catch (Exception exc)
      {
        myEx = exc;
      }
      finally {
        this.m_readWriteMutex.ReleaseMutex();
      }
      // The exception is rethrown only after the mutex is released, so a failed read never leaves
      // the lock held.
      if (myEx != null)
      {
        throw myEx;
      }
      return barray;
    }

    /// <summary>
    /// The mutex covers only the start of the read. Completion is signalled through
    /// info.m_eventReadFinished, and any error lands in info.m_exception instead of being thrown.
    /// </summary>
    public IAsyncResult BeginRawInputReport(MyAsyncInfo info, int idxStart = 0, int iCount = 0)
    {
      IAsyncResult readResult = null;
      info.m_exception = null;
      info.m_filestream = this.fileStream;
      info.m_nBytes = 0;

      this.m_readWriteMutex.WaitOne();
      try {
        if (info.m_bytes == null) {
          info.m_bytes = new byte[64];
        }
        if (iCount == 0) {
          iCount = info.m_bytes.Length;
        }
        info.m_bytes[0] = 0x01;   // our standard report ID
        readResult = fileStream.BeginRead(info.m_bytes, idxStart, iCount, ReadAsyncCallback, info);
      }
      catch (Exception exc) {
        info.m_exception = exc;
      }
      this.m_readWriteMutex.ReleaseMutex();      
      return readResult;
    }

    /// <summary>
    /// This runs on a completion thread. EndRead exceptions are stored in info.m_exception, and the
    /// event is set whether or not the read failed.
    /// </summary>
    private void ReadAsyncCallback(System.IAsyncResult ar)
    {
      MyAsyncInfo info = ar.AsyncState as MyAsyncInfo;
      if (info == null)
      {
        throw new System.ArgumentNullException("MyAsyncInfo was null in ReadAsyncCallback");
      }
      try {
        info.m_nBytes = info.m_filestream.EndRead(ar);
      }
      catch (System.Exception exc)
      {
        info.m_exception = exc;
      }
      // Signal read completion status.
      info.m_eventReadFinished.Set();
    }


    /// <summary>
    /// Writes a non-standard Raw Output Report.
    /// </summary>
    /// <param name="data">An array of bytes to send</param>
    public void WriteRawOutputReport(byte[] data)
    {
      // A wait that times out does not own the mutex, so ReleaseMutex throws and that exception is
      // ignored. The caller gets a HIDDeviceException after 15000 ms.
      if (!this.m_readWriteMutex.WaitOne(TIMEOUT_WRITE_RAW_REPORT)) {
        try {
          m_readWriteMutex.ReleaseMutex();
        }
        catch (Exception){}  // emit no exception
        throw new HIDDeviceException(string.Format("Timeout of more than {0} msec waiting for response to USB Read", TIMEOUT_WRITE_RAW_REPORT));
      }
      
      try
      {
        this.fileStream.Write(data, 0, data.Length);
        this.fileStream.Flush();  // may not be necessary
      }
      catch (Exception)
      {
        // The mutex is released before the wrapped exception is thrown. Otherwise the next read or
        // write would block.
        this.m_readWriteMutex.ReleaseMutex();
        throw new HIDDeviceException("Error trying to write to USB Hid Device!");
      }
      this.m_readWriteMutex.ReleaseMutex();
    }

    /// <summary>
    /// The stream is closed before the handle, because the stream does not own the handle.
    /// </summary>
    public void Dispose()
    {
      if (this.fileStream != null)
      {
        this.fileStream.Close();
        this.fileStream = null;
      }
      if (this.handle != IntPtr.Zero)
      {
        HIDNativeMethods.CloseHandle(this.handle);
        this.handle = IntPtr.Zero;
      }
    }
   #endregion

  }
}

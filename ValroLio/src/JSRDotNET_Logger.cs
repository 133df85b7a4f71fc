/*
 * The SDK's static log. Every helper maps to a level and formats its text, then passes it through
 * logstr. logstr drops OFF lines and lines above the threshold, adds optional timestamp and thread
 * prefixes, and delivers the line. Delivery goes to the callback set by SetCallback, or to Trace
 * when there is none. The threshold is a number comparison against LogLevel, not a flag test.
 * LOGLEVEL_FORCE bypasses it.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace ValroLio
{
    /// <summary>
    /// The SDK's log: lines pass when their level is at or below the chosen LogLevel (a single level
    /// or a set of flags), LOGLEVEL_FORCE always passes; they go to the callback, else to Trace.
    /// </summary>
    public static class JSRDotNET_Logger
    {
        [Flags]
        public enum LOGLEVEL
        {
            LOGLEVEL_OFF = 0,
            ERROR = (1 << 0),
            EXCEPTION = (1 << 1),
            WARNING = (1 << 2),
            SIGNIFICANT = (1 << 3),
            INFO = (1 << 4),
            MESSAGE = (1 << 5),
            VERBOSE = (1 << 6),
            DIAGNOSTIC = (1 << 7),
            LOGLEVEL_FORCE = (1 << 8)
        }

        public class LogLine
        {
            public string Text { get; private set; }
            public LOGLEVEL Level { get; private set; }
            public string Timestamp { get; private set; }
            public string ThreadId { get; private set; }

            public LogLine(string text, LOGLEVEL level, string timestamp, string threadId)
            {
                Text = text;
                Level = level;
                Timestamp = timestamp;
                ThreadId = threadId;
            }
        }

        private static Action<LogLine> s_callback;
        /// <summary>
        /// 1|2|4|8 = 15. INFO (16) and every level above it are filtered out by default.
        /// </summary>
        private static LOGLEVEL s_logLevel = LOGLEVEL.ERROR | LOGLEVEL.EXCEPTION | LOGLEVEL.WARNING | LOGLEVEL.SIGNIFICANT;

        public static LOGLEVEL LogLevel
        {
            get { return s_logLevel; }
            set { s_logLevel = value; }
        }

        public static bool IncludeTimestamps { get; set; }
        public static bool IncludeThreadIds { get; set; }

        public static void SetCallback(Action<LogLine> callback)
        {
            s_callback = callback;
        }

        /// <summary>
        /// Turns a number kept in settings back into a level; an unknown number gives the default levels.
        /// </summary>
        public static LOGLEVEL XlateLogLevel(int level)
        {
            // The OR of all defined levels, 0 through LOGLEVEL_FORCE, is 511.
            int all = 0;
            foreach (LOGLEVEL value in Enum.GetValues(typeof(LOGLEVEL)))
            {
                all |= (int)value;
            }
            // Any bit outside those nine gives the default levels. For example, 512 gives
            // ERROR|EXCEPTION|WARNING|SIGNIFICANT, while 17 gives INFO|ERROR.
            if ((level & ~all) != 0)
                return LOGLEVEL.ERROR | LOGLEVEL.EXCEPTION | LOGLEVEL.WARNING | LOGLEVEL.SIGNIFICANT;
            return (LOGLEVEL)level;
        }

        public static void logstr(LOGLEVEL level, string text)
        {
            // An OFF line is never written, even when LogLevel is OFF too.
            if (level == LOGLEVEL.LOGLEVEL_OFF)
                return;
            // The comparison is numeric, so each single level whose value is at most LogLevel
            // passes. With LogLevel = INFO|ERROR = 17, WARNING (4) passes, and with DIAGNOSTIC
            // (128) every level below it passes.
            if (level != LOGLEVEL.LOGLEVEL_FORCE && (int)level > (int)LogLevel)
                return;
            // Local time as hours, minutes, seconds and milliseconds. It is empty when timestamps
            // are off.
            string timestamp = IncludeTimestamps ? DateTime.Now.ToString("HH:mm:ss.fff") : "";
            string threadId = IncludeThreadIds ? Thread.CurrentThread.ManagedThreadId.ToString() : "";
            // The LogLine gets the full prefixed text and also the timestamp and thread id as
            // separate fields.
            string line = (IncludeTimestamps ? timestamp + " " : "") + (IncludeThreadIds ? "[" + threadId + "] " : "") + text;
            // Takes a local copy, so the callback read for the null check is the same one that is
            // called.
            Action<LogLine> callback = s_callback;
            if (callback != null)
                callback(new LogLine(line, level, timestamp, threadId));
            else
                Trace.WriteLine(line);
        }

        private static string format(string fmt, object[] args)
        {
            // With no arguments the text is used as is, so braces in a plain message are not
            // parsed as format items.
            return (args == null || args.Length == 0) ? fmt : String.Format(fmt, args);
        }

        private static string hex<T>(T[] data)
        {
            if (data == null)
                return "";
            string[] parts = new string[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                // Each element is formatted as two uppercase hex digits, for example bytes {0x0A,
                // 0xFF} give "0A FF". Element types without an X format throw here.
                parts[i] = String.Format("{0:X2}", data[i]);
            }
            return String.Join(" ", parts);
        }

        public static void logstrSignificant(string fmt, params object[] args)
        {
            logstr(LOGLEVEL.SIGNIFICANT, format(fmt, args));
        }

        public static void logstrVerbose(string fmt, params object[] args)
        {
            logstr(LOGLEVEL.VERBOSE, format(fmt, args));
        }

        public static void logstrDefault(string fmt, params object[] args)
        {
            logstr(LOGLEVEL.INFO, format(fmt, args));
        }

        public static void logException(string fmt, params object[] args)
        {
            logstr(LOGLEVEL.EXCEPTION, format(fmt, args));
        }

        public static void logException(Exception e, string fmt, params object[] args)
        {
            // Appends the exception's type name and message, but not its stack trace.
            logstr(LOGLEVEL.EXCEPTION, format(fmt, args) + ": " + e.GetType().Name + ": " + e.Message);
        }

        public static void logMessage(string text)
        {
            logstr(LOGLEVEL.MESSAGE, text);
        }

        public static void logMessage<T>(T[] data, string fmt, params object[] args)
        {
            // The hex dump follows a space. A null array contributes nothing after that space.
            logstr(LOGLEVEL.MESSAGE, format(fmt, args) + " " + hex(data));
        }

        public static void logProtocol(string fmt, params object[] args)
        {
            logstr(LOGLEVEL.DIAGNOSTIC, format(fmt, args));
        }

        public static void logProtocol<T>(T[] data, string fmt, params object[] args)
        {
            // Same as logMessage with data, but at DIAGNOSTIC (128), so it shows only when
            // LogLevel is at least 128.
            logstr(LOGLEVEL.DIAGNOSTIC, format(fmt, args) + " " + hex(data));
        }
    }
}

/*
 * Writes the device log: one time-stamped, tab-separated line per entry in one log file shared by
 * every service of the process, and raises LogEvent with each line for live views.
 */
using System;
using System.IO;

namespace ZalnoTo.lanteTor
{
    public static class EQLog
    {
        /// <summary>
        /// Carries one log line, or the reason why writing failed.
        /// </summary>
        public class LogEventArgs : EventArgs
        {
            public string Message { get; private set; }

            public LogEventArgs(string message)
            {
                Message = message;
            }
        }

        private static readonly object Sync = new object();
        private static string _filePath;

        /// <summary>
        /// Raised with every written line unless SuppressLogEvent is set.
        /// </summary>
        public static event EventHandler<LogEventArgs> LogEvent;

        /// <summary>
        /// Raised once when a line can't be written; file logging is off from then on.
        /// </summary>
        public static event EventHandler<LogEventArgs> LoggingFailed;

        public static bool SuppressLogEvent { get; set; }

        /// <summary>
        /// Sets the log file. The path set first stays, so that the entries of every service
        /// created later reach the same file.
        /// </summary>
        public static void Initialize(string filePath)
        {
            lock (Sync)
            {
                if (_filePath == null) _filePath = filePath;
            }
        }

        /// <summary>
        /// Appends one line: time stamp, device id and the entries, separated by tabs.
        /// </summary>
        public static void Write(string deviceId, params string[] entries)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}", DateTime.Now, deviceId, string.Join("\t", entries));
            string failure = null;
            lock (Sync)
            {
                try
                {
                    if (_filePath != null) File.AppendAllText(_filePath, line + Environment.NewLine);
                }
                catch (Exception ex)
                {
                    _filePath = null;
                    failure = ex.Message;
                }
            }

            if (failure != null)
            {
                if (LoggingFailed != null) LoggingFailed(null, new LogEventArgs(failure));
            }
            else if (!SuppressLogEvent && LogEvent != null)
            {
                LogEvent(null, new LogEventArgs(line));
            }
        }

        /// <summary>
        /// Each Write opens and closes the file itself, so there is nothing to release here; the
        /// path stays for the services that are created later.
        /// </summary>
        public static void Close()
        {
        }
    }
}

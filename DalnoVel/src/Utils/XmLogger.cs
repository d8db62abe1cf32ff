/*
 * Appends one line a message to the log file, holding the time to the millisecond, a level word
 * and the message; the four level methods differ only in the word they pass to the one writer.
 */
using System;
using System.Globalization;
using System.IO;

namespace DalnoVel.Utils
{
    /// <summary>
    /// The program's log: one line a message in DalnoVel.log, in the program's settings folder.
    /// </summary>
    public static class XmLogger
    {
        public static class Logger
        {
            private static readonly object _lock = new object();

            /// <summary>
            /// Read on each write, so the settings folder is created again if it has gone.
            /// </summary>
            public static string LogFile => Path.Combine(Utils.SettingsDir, "DalnoVel.log");

            public static void Debug(string message) => Write("DEBUG", message);
            public static void Info(string message) => Write("INFO", message);
            public static void Error(string message) => Write("ERROR", message);
            public static void Fatal(string message) => Write("FATAL", message);

            private static void Write(string level, string message)
            {
                var line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + level + " " + message + Environment.NewLine;
                // Keeps lines written from several threads from interleaving.
                lock (_lock)
                {
                    File.AppendAllText(LogFile, line);
                }
            }
        }
    }
}

using System;
using System.IO;

namespace ClickOnceInstaller
{
    /// <summary>
    /// The /log file of a quiet install. Until CreateLog has opened a file, LogMessage writes
    /// nothing.
    /// </summary>
    static class Logger
    {
        private static StreamWriter writer = null;

        /// <summary>
        /// Creates (or overwrites) the file. A path that cannot be written leaves logging off, so
        /// the install still runs.
        /// </summary>
        public static void CreateLog(string LogFile)
        {
            Close();
            try
            {
                writer = new StreamWriter(LogFile, false);
                writer.AutoFlush = true;
            }
            catch
            {
                writer = null;
            }
        }

        public static void LogMessage(string Message)
        {
            if (writer != null)
                writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + Message);
        }

        public static void Close()
        {
            if (writer != null)
            {
                writer.Close();
                writer = null;
            }
        }
    }
}

using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace PrineLia.Utils
{
    /// <summary>
    /// Writes one log file for AppMessageLogger. The file rolls over to Path.1 .. Path.N when it
    /// would pass the length limit. Every line is also kept in memory so that the uploader can send
    /// it without reading the file.
    /// </summary>
    public class Logger
    {
        private readonly string filePath;
        private readonly string header;
        private readonly long maxFileLength;
        private readonly int backupCount;
        private readonly object lockObj = new object();
        private readonly StringBuilder inMemoryLog = new StringBuilder();
        private StreamWriter writer;
        // The in-memory text up to this index has been handed out (or is in the files being sent)
        // and is removed by ClearInMemoryLog; lines logged after it stay.
        private int deleteIndex;

        public Logger(string FilePath, string UserName, string UserOrg, string AppVersion, string BuildTimeStamp, long MaxFileLength, int BackupCount)
        {
            this.filePath = FilePath;
            this.maxFileLength = MaxFileLength;
            this.backupCount = BackupCount;
            this.header = string.Format(CultureInfo.InvariantCulture, "User: {0}, Organization: {1}, Version: {2}, Build: {3}", UserName, UserOrg, AppVersion, BuildTimeStamp);
            Open();
        }

        /// <summary>
        /// Characters logged since this was last set to zero.
        /// </summary>
        public long InMemoryLogLength { get; set; }

        public void LogMessage(string MessageText)
        {
            string line = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + MessageText + Environment.NewLine;
            lock (lockObj)
            {
                if (writer == null)
                    return;
                if (maxFileLength > 0 && writer.BaseStream.Length + line.Length > maxFileLength)
                    RollOver();
                writer.Write(line);
                inMemoryLog.Append(line);
                InMemoryLogLength += line.Length;
            }
        }

        public string GetInMemoryLog()
        {
            lock (lockObj)
            {
                deleteIndex = inMemoryLog.Length;
                return inMemoryLog.ToString();
            }
        }

        /// <summary>
        /// Marks everything logged so far as sent; used when the files themselves are uploaded.
        /// </summary>
        public void UpdateInMemoryLogIndexForDelete()
        {
            lock (lockObj)
            {
                deleteIndex = inMemoryLog.Length;
            }
        }

        public void ClearInMemoryLog()
        {
            lock (lockObj)
            {
                inMemoryLog.Remove(0, Math.Min(deleteIndex, inMemoryLog.Length));
                deleteIndex = 0;
            }
        }

        public void Close()
        {
            lock (lockObj)
            {
                if (writer != null)
                {
                    writer.Dispose();
                    writer = null;
                }
            }
        }

        private void Open()
        {
            FileStream stream = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.Read);
            writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
            writer.Write(header + Environment.NewLine);
        }

        private void RollOver()
        {
            writer.Dispose();
            writer = null;
            if (backupCount > 0)
            {
                string oldest = filePath + "." + backupCount;
                if (File.Exists(oldest))
                    File.Delete(oldest);
                for (int i = backupCount - 1; i >= 1; i--)
                {
                    if (File.Exists(filePath + "." + i))
                        File.Move(filePath + "." + i, filePath + "." + (i + 1));
                }
                File.Move(filePath, filePath + ".1");
            }
            else
            {
                File.Delete(filePath);
            }
            Open();
        }
    }
}

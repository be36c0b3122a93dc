using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using PrineLia.GlobalData;
using System.Threading;
using System.Globalization;
using BrameVan.Common.Utils;

namespace PrineLia.Utils
{
    /// <summary>
    /// Logging class to log to the log files in the System's roaming appdata folder
    /// </summary>
    public class AppMessageLogger : MessageLogger
    {
        #region Constants

        /// <summary>
        /// Log file names are built as user_org_suffix. GetLogs and BackupLogs find files with the
        /// matching user_org_* pattern, so the name order must stay the same.
        /// </summary>
        private const string LOG_FILE_NAME_DELIMITER = "_";

        /// <summary>
        /// Size limit passed to each Logger along with ROLLOVER_BACKUP_COUNT for file rollover.
        /// </summary>
        private const long MAX_FILE_LENGTH = 3072000;

        private const int ROLLOVER_BACKUP_COUNT = 1;
        
        /// <summary>
        /// Interval in milliseconds to upload the in-memory logs from all the Log files to the server
        /// 30 minutes
        /// </summary>
        private const int UPLOAD_INTERVAL = 1800000;

        #endregion

        #region Private and Internal attributes

        private string userName;
        private string orgName;

        /// <summary>
        /// Threshold on the combined in-memory length of all five loggers. Reaching it triggers an
        /// upload before the timer would.
        /// </summary>
        private readonly long configuredFileLength = 5120000;

        private Logger generalLogger;
        private Logger dealingLogger;
        private Logger gridAPIClientLogger;
        private Logger addInLogger;
        private Logger throughputLogger;

        private bool initialized;
        private Timer timer;

        #endregion

        /// <summary>
        /// Gets directory at user's roaming-appdata folder
        /// </summary>
        /// <returns></returns>
        public override string GetLogDirectory()
        {
            return StorageUtils.Instance.GetStorageInfo().LogDirectory;
        }

        public override void LogMessage(MessageLogTypes MsgLogType, LogLevels LogLevel, string MessageText)
        {
            // Debug messages are dropped only when the configured level is Live. With no AppConfig
            // loaded, everything is logged.
            if (ApplicationInfo.AppConfig != null && ApplicationInfo.AppConfig.LogLevel == LogLevels.Live && LogLevel == LogLevels.Debug)
                return;

            LogMessage(MsgLogType, MessageText);
        }

        /// <summary>
        /// Log messages to specific log file
        /// </summary>
        /// <param name="LogFileType"></param>
        /// <param name="MessageText"></param>
        public override void LogMessage(MessageLogTypes MsgLogType, string MessageText)
        {
            // Until Initialize has succeeded, messages are discarded without any error.
            if (!initialized )
                return;

            switch (MsgLogType)
            {
                case MessageLogTypes.General:
                    if (generalLogger != null)
                        generalLogger.LogMessage(MessageText);
                    break;

                case MessageLogTypes.Dealing:
                    if (dealingLogger != null)
                        dealingLogger.LogMessage(MessageText);
                    break;

                case MessageLogTypes.GridAPIClient:
                    if (gridAPIClientLogger != null)
                        gridAPIClientLogger.LogMessage(MessageText);
                    break;

                case MessageLogTypes.AddIn:
                    if (addInLogger != null)
                        addInLogger.LogMessage(MessageText);
                    break;

                case MessageLogTypes.Througput:
                    if (throughputLogger != null)
                        throughputLogger.LogMessage(MessageText);
                    break;
            }
            // Runs after every message, so the size check and a possible upload trigger happen on
            // the logging thread.
            PerformInMemoryLogFileUpload();
        }

        public override void LogMessage(string MessageText)
        {
            LogMessage(MessageLogTypes.General, MessageText);
        }

        /// <summary>
        /// Log the given exception to specific log file not specifying the message explicitly
        /// </summary>
        /// <param name="LogFileType"></param>
        /// <param name="MessageText"></param>
        public override void LogException(MessageLogTypes MsgLogType, string MessageContext, Exception ExceptionObj)
        {
            string messageText = MessageContext;
            if (ExceptionObj != null)
                messageText += System.Environment.NewLine + "Exception: " + ExceptionObj.Message + System.Environment.NewLine + "Stack trace: " + ExceptionObj.StackTrace;
            LogMessage(MsgLogType, messageText);
        }

        public override void InitializePostLogin()
        {
            // Any earlier timer is removed so that logging in again does not leave two timers
            // uploading.
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }

            // Uploading the logs to server while aggregating occupies CPU leading to abrupt behaviour of Trade panel.
            //Using the timer to upload the logs to server continuously after a particular time interval, so that
            //the load is distributed.

            if(AppData.UserPermissionsObj.UploadLogFilesAtPeriodInternval)
            {
                // The first tick comes one full interval after login, not at once.
                timer = new Timer(OnUploadLogTimerTick, null, UPLOAD_INTERVAL, UPLOAD_INTERVAL);
            }
        }

        /// <summary>
        /// Called when the user logs in
        /// Creates all the Log files
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="UserOrg"></param>
        public override void Initialize(String UserName, String UserOrg, string AppVersion, string BuildTimeStamp)
        {
            // Closes the previous user's files and timer before switching names. If anything below
            // throws, initialized stays false and all later logging is ignored.
            Close();
            initialized = false;
            this.userName = UserName;
            this.orgName = UserOrg;

            try
            {
                string logDirectory = GetLogDirectory();
                if (!System.IO.Directory.Exists(logDirectory))
                    System.IO.Directory.CreateDirectory(logDirectory);

                // logDirectory is joined by plain concatenation, so it must already end with a
                // path separator.
                string GeneralFile = logDirectory + this.userName + LOG_FILE_NAME_DELIMITER + this.orgName + "_FXInside.log";
                generalLogger = new Logger(GeneralFile, UserName, UserOrg, AppVersion, BuildTimeStamp, MAX_FILE_LENGTH, ROLLOVER_BACKUP_COUNT);

                string DealingFile = logDirectory + this.userName + LOG_FILE_NAME_DELIMITER + this.orgName + "_FXIDealing.log";
                dealingLogger = new Logger(DealingFile, UserName, UserOrg, AppVersion, BuildTimeStamp, MAX_FILE_LENGTH, ROLLOVER_BACKUP_COUNT);

                string GridAPIClientFile = logDirectory + this.userName + LOG_FILE_NAME_DELIMITER + this.orgName + "_GridAPIClient.log";
                gridAPIClientLogger = new Logger(GridAPIClientFile, UserName, UserOrg, AppVersion, BuildTimeStamp, MAX_FILE_LENGTH, ROLLOVER_BACKUP_COUNT);

                string AddInFile = logDirectory + this.userName + LOG_FILE_NAME_DELIMITER + this.orgName + "_FXIAddIn.log";
                addInLogger = new Logger(AddInFile, UserName, UserOrg, AppVersion, BuildTimeStamp, MAX_FILE_LENGTH, ROLLOVER_BACKUP_COUNT);

                string ThroughputFile = logDirectory + this.userName + LOG_FILE_NAME_DELIMITER + this.orgName + "_Throughput.log";
                throughputLogger = new Logger(ThroughputFile, UserName, UserOrg, AppVersion, BuildTimeStamp, MAX_FILE_LENGTH, ROLLOVER_BACKUP_COUNT);

                initialized = true;
            }
            catch (Exception)
            {
                // Not sure how to log the issue here, so returning silently.
                return;
            }
        }

        /// <summary>
        /// Returns the memory stream of the specified log file type
        /// </summary>
        /// <param name="MsgLogType"></param>
        /// <returns></returns>
        public override string GetInMemoryLogs(MessageLogTypes MsgLogType)
        {
            if(!initialized)
                return string.Empty;

            Logger objLogger = null;
            switch (MsgLogType)
            {
                case MessageLogTypes.General:
                    objLogger = generalLogger;
                    break;

                case MessageLogTypes.Dealing:
                    objLogger = dealingLogger;
                    break;

                case MessageLogTypes.GridAPIClient:
                    objLogger = gridAPIClientLogger;
                    break;

                case MessageLogTypes.AddIn:
                    objLogger = addInLogger;
                    break;

                case MessageLogTypes.Througput:
                    objLogger = throughputLogger;
                    break;
            }

            if (objLogger == null)
                return string.Empty;

            return objLogger.GetInMemoryLog();
        }

        public override List<string> GetLogs()
        {
            // Dereferences each logger without a null check, so calling this before Initialize or
            // after Close throws NullReferenceException.
            this.generalLogger.UpdateInMemoryLogIndexForDelete();
            this.dealingLogger.UpdateInMemoryLogIndexForDelete();
            this.gridAPIClientLogger.UpdateInMemoryLogIndexForDelete();
            this.addInLogger.UpdateInMemoryLogIndexForDelete();
            this.throughputLogger.UpdateInMemoryLogIndexForDelete();

            // Files that match the pattern but were not written by these loggers, such as the
            // user's own backup zip if it matches, are included.
            string[] arrFiles = System.IO.Directory.GetFiles(this.GetLogDirectory(), this.userName + "_" + this.orgName + "_*");

            return arrFiles.ToList<string>();
        }

        /// <summary>
        /// Backup Logs from userlog Directory and return the zip file path
        /// </summary>
        /// <returns></returns>
        public override string BackupLogs()
        {
            return BackupLogs(BrameVan.Portable.GlobalData.UserInfo.UserOrganizationName, BrameVan.Portable.GlobalData.UserInfo.UserName);
        }

        /// <summary>
        /// Backup Logs from userlog Directory and return the zip file path
        /// </summary>
        /// <returns></returns>
        public override string BackupLogs(string OrgName, string UserName)
        {
            // The zip is named org_user while log files are user_org_, so the zip itself does not
            // match the search pattern below.
            string zipFileName = string.Format(CultureInfo.InvariantCulture, "{0}_{1}_Logs.zip", OrgName, UserName);
            zipFileName = System.IO.Path.Combine(StorageUtils.Instance.GetStorageInfo().LogDirectory, zipFileName);
            if (System.IO.File.Exists(zipFileName))
            {
                // Removes any earlier backup so it is fully replaced, not appended to.
                System.IO.File.Delete(zipFileName);
            }
            using (System.IO.FileStream destZipIOStream = System.IO.File.Open(zipFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, FileShare.Read))
            {
                Dictionary<string, string> logFiles = new Dictionary<string, string>();
                string[] arrFiles = System.IO.Directory.GetFiles(this.GetLogDirectory(), UserName + "_" + OrgName + "_*");
                foreach (string strLogFileName in arrFiles)
                {
                    logFiles[strLogFileName] = null;
                }
                byte[] compressedContents = BrameVan.Common.Utils.CompressionHelper.CompressFiles(logFiles);
                destZipIOStream.Write(compressedContents, 0, compressedContents.Count());
                destZipIOStream.Close();
            }
            return zipFileName;
        }

        /// <summary>
        /// Clears the memory stream of all the log files to free up the resources.
        /// </summary>
        public override void ClearInMemoryLogs()
        {
            // Throws NullReferenceException if called before Initialize or after Close.
            this.generalLogger.ClearInMemoryLog();
            this.dealingLogger.ClearInMemoryLog();
            this.gridAPIClientLogger.ClearInMemoryLog();
            this.addInLogger.ClearInMemoryLog();
            this.throughputLogger.ClearInMemoryLog();
        }

        /// <summary>
        /// Closes all the Log files. 
        /// </summary>
        public override void Close()
        {
            try
            {
                if(timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
                if (this.generalLogger != null)
                {
                    this.generalLogger.Close();
                    this.generalLogger = null;
                }
                if (this.dealingLogger != null)
                {
                    this.dealingLogger.Close();
                    this.dealingLogger = null;
                }
                if (this.gridAPIClientLogger != null)
                {
                    this.gridAPIClientLogger.Close();
                    this.gridAPIClientLogger = null;
                }
                if (this.addInLogger != null)
                {
                    this.addInLogger.Close();
                    this.addInLogger = null;
                }
                if (this.throughputLogger != null)
                {
                    this.throughputLogger.Close();
                    this.throughputLogger = null;
                }
            }
            catch
            {
                //Sometimes during handler shutdown, the objects may be disposed-off. So returning silently
            }
        }

        /// <summary>
        /// Called when the class is destroyed
        /// </summary>
        ~AppMessageLogger()
        {
            Close();
        }

        /// <summary>
        /// Timer Delgate to call the log files to upload
        /// </summary>
        /// <param name="state"></param>
        private void OnUploadLogTimerTick(object state)
        {
            // Lengths are reset before the upload starts, so a failed upload does not cause an
            // immediate size-triggered retry.
            ResetInMemoryLogLength();
            FileUploader.UploadLogFiles(true, LogUploadTriggers.Timer);
        }

        /// <summary>
        /// Checks the total in-memory length log of all the 5 log files and sends a request to upload the logs to the server if the 
        /// inmemory log length exceeds the maximum configured length.
        /// </summary>
        private void PerformInMemoryLogFileUpload()
        {
            // Size-triggered uploads happen only for users who also have the periodic-upload timer
            // enabled.
            if(!AppData.UserPermissionsObj.UploadLogFilesAtPeriodInternval)
            {
                return;
            }
            if(generalLogger != null && dealingLogger != null && gridAPIClientLogger != null && addInLogger != null && throughputLogger != null)
            {
                long totalSize = generalLogger.InMemoryLogLength + dealingLogger.InMemoryLogLength + gridAPIClientLogger.InMemoryLogLength + addInLogger.InMemoryLogLength + throughputLogger.InMemoryLogLength;
                // Example: loggers holding 3,000,000 and 2,120,000 characters reach 5,120,000,
                // which triggers an upload.
                if (totalSize >= configuredFileLength)
                {
                    try
                    {
                        // The timer is paused so it cannot tick while this upload is being queued.
                        // The finally restarts it with a full interval, pushing back the next
                        // timed upload.
                        timer.Change(-1, -1);  // Stop the timer when the size is more
                        ResetInMemoryLogLength();
                        FileUploader.UploadLogFiles(true, LogUploadTriggers.Timer);
                    }
                    finally
                    {
                        timer.Change(UPLOAD_INTERVAL, UPLOAD_INTERVAL);
                    }
                }
            }
        }

        /// <summary>
        /// Clear the in-memory lengths of all the Log files
        /// </summary>
        private void ResetInMemoryLogLength()
        {
            // Only the length counters are reset; the buffered log text stays until
            // ClearInMemoryLogs.
            generalLogger.InMemoryLogLength = 0;
            dealingLogger.InMemoryLogLength = 0;
            gridAPIClientLogger.InMemoryLogLength = 0;
            addInLogger.InMemoryLogLength = 0;
            throughputLogger.InMemoryLogLength = 0;
        }
    }
}

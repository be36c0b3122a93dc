/*
 * Packs the application's options, layout and connection settings, or its log files, into
 * compressed requests and sends them through GridAPIClient.Instance.UploadFile. Each public entry
 * point uses a static in-progress flag to turn away a request while an earlier one of the same
 * kind is running. It then runs the worker either inline or on a background thread. The worker
 * clears the flag in its finally block, so a later request is accepted whether the upload
 * succeeded, failed or threw. For log uploads, the trigger decides whether log content comes from
 * memory or from files on disk, and whether config files are added.
 */
using PrineLia.Utils;
using BrameVan.Common.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Serialization;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;

namespace PrineLia.GlobalData
{
    public class FileUploader
    {
        /// <summary>
        /// FileName set on every config FileUploadRequest; the TimeStamp field is what tells one
        /// config upload from another.
        /// </summary>
        private const string CONFIG_FILE_NAME = "ConfigFile.zip";

        private const string LOG_FILE_NAME = "Log.zip";

        /// <summary>
        /// Set by UploadConfigFiles before the worker starts and cleared in the finally block of
        /// AsyncUploadConfigFiles.
        /// </summary>
        private static bool isConfigUploadInProgress;

        /// <summary>
        /// Checked and set under lockObj in UploadLogFiles; cleared in the finally block of
        /// AsyncUploadLogFiles.
        /// </summary>
        private static bool isLogUploadInProgress;

        /// <summary>
        /// Makes the check-and-set of isLogUploadInProgress atomic, so a timer tick and a
        /// size-triggered upload cannot both start a log upload.
        /// </summary>
        private static object lockObj = new object();

        private static FileUploader fileUploader;

        /// <summary>
        /// With AsyncUpload true the work runs on a new background thread, which does not keep the
        /// process alive; otherwise the caller blocks until the upload finishes. A call made while
        /// the flag is set is only logged and dropped.
        /// </summary>
        public static void UploadConfigFiles(bool AsyncUpload)
        {
            if (isConfigUploadInProgress)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.General, "Config files upload is in Progress, So ignoring current request");
            }
            else
            {
                // The flag is set before the work starts, so a second call during a background
                // upload is rejected.
                isConfigUploadInProgress = true;
                if (AsyncUpload)
                {
                    System.Threading.Thread thread = new System.Threading.Thread(AsyncUploadConfigFiles);
                    thread.IsBackground = true;
                    thread.Start();
                }
                else
                {
                    AsyncUploadConfigFiles();
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as UploadConfigFiles, but uses the thread pool and passes the
        /// trigger as the work item's state object.
        /// </summary>
        public static void UploadLogFiles(bool AsyncUpload, LogUploadTriggers LogUploadTrigger)
        {
            lock (lockObj)
            {
                if (isLogUploadInProgress)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.General, "Log files upload is in progress, So ignoring current request");
                }
                else
                {
                    isLogUploadInProgress = true;
                    if (AsyncUpload)
                    {
                        System.Threading.ThreadPool.QueueUserWorkItem(AsyncUploadLogFiles, LogUploadTrigger);
                    }
                    else
                    {
                        // This synchronous path runs while lockObj is still held, so any other
                        // caller waits for the whole upload to finish.
                        AsyncUploadLogFiles(LogUploadTrigger);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on either the caller's thread or a new background thread, as chosen by
        /// UploadConfigFiles.
        /// </summary>
        private static void AsyncUploadConfigFiles()
        {
            try
            {
                string timestamp = string.Empty;
                // The timestamp is derived from the options' last-modified ticks and is sent with
                // the request.
                Dictionary<string, string> configFiles = GetConfigFilesContent(out timestamp);
                byte[] compressedContent = BrameVan.Common.Utils.CompressionHelper.CompressFiles(configFiles);
                FileUploadRequest uploadRequest = new FileUploadRequest();
                uploadRequest.UploadContent = compressedContent;
                uploadRequest.FileType = FileTypes.Config;
                uploadRequest.FileName = CONFIG_FILE_NAME;
                uploadRequest.TimeStamp = timestamp;
                uploadRequest.ClientReferenceId = CommonUtils.CreateUniqueIdentifier();
                // A false return and an exception are both only logged; nothing is retried.
                bool retVal = GridAPIClient.Instance.UploadFile(uploadRequest);
                if (retVal)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.General, "Config files upload successfull.");
                }
                else
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.General, "Config  files upload failed. ");
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.General, "Exception while uploading config files:", ex);
            }
            finally
            {
                // Clearing the flag here lets the next UploadConfigFiles call proceed even after
                // an exception.
                isConfigUploadInProgress = false;
            }
        }

        private static void AsyncUploadLogFiles(object State)
        {
            try
            {
                // When not connected nothing is sent. The finally block still clears the flag, and
                // the in-memory logs are kept for a later attempt.
                if (!GridAPIClient.Instance.GetConnectionState())
                    return;
                // State is the LogUploadTriggers value boxed by UploadLogFiles.
                LogUploadTriggers LogUploadTrigger = (LogUploadTriggers)State;
                MessageLogger.Instance.LogMessage(MessageLogTypes.General, "Log file upload requested. Trigger: " + LogUploadTrigger.ToString());
                FileUploadRequest uploadRequest = new FileUploadRequest();
                uploadRequest.ClientReferenceId = CommonUtils.CreateUniqueIdentifier();
                uploadRequest.FileName = LOG_FILE_NAME;
                uploadRequest.FileType = FileTypes.Log;
                // Log uploads carry an empty timestamp, unlike config uploads.
                uploadRequest.TimeStamp = string.Empty;
                Dictionary<string, string> logFiles = GetLogFilesContent(LogUploadTrigger);
                uploadRequest.UploadContent = BrameVan.Common.Utils.CompressionHelper.CompressFiles(logFiles);
                bool retVal = GridAPIClient.Instance.UploadFile(uploadRequest);
                if (retVal)
                {
                    // In-memory logs are cleared only after a successful upload, so the text from
                    // a failed Timer upload is still there for the next one.
                    MessageLogger.Instance.ClearInMemoryLogs();
                    MessageLogger.Instance.LogMessage(MessageLogTypes.General, "Log file upload successfull.");
                }
                else
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.General, "Log  files upload failed. ");
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.General, "Exception while uploading Log files:", ex);
            }
            finally
            {
                isLogUploadInProgress = false;
            }
        }

        /// <summary>
        /// Maps each file name to its serialized XML text, and also outputs the options'
        /// last-modified time as text for the request.
        /// </summary>
        private static Dictionary<string, string> GetConfigFilesContent(out string TimeStamp)
        {
            Dictionary<string, string> retVal = new Dictionary<string, string>();
            string fileContent = SerializationUtils.Instance.SerializeAsXML(AppData.OptionsObj.GetType(), AppData.OptionsObj);
            retVal[AppFileInfoHelper.GetUserOptionsFileName()] = fileContent;
            string layoutContent = SerializationUtils.Instance.SerializeAsXML(typeof(ApplicationLayout), AppData.Layout);
            retVal[AppFileInfoHelper.GetUserLayoutFileName()] = layoutContent;
            string oldLayoutPath = AppFileInfoHelper.GetUserOldLayoutFilePath();
            // The old layout path is added only when that file exists, and it is stored with a
            // null value instead of serialized text.
            if (System.IO.File.Exists(oldLayoutPath))
                retVal[oldLayoutPath] = null;
            string connectionPropertiesContent = SerializationUtils.Instance.SerializeAsXML(typeof(ConnectionProperties), ConnectionProperties.Instance);
            retVal["ServerConfig.xml"] = connectionPropertiesContent;
            // The cast result is used without a null check, so OptionsObj must be an Options
            // instance here.
            Options opts = AppData.OptionsObj as Options;
            // The ticks are added to new DateTime(), which is 1 January of year 1; for example, a
            // LastModified of 0 yields that date at midnight.
            DateTime lastModified = new DateTime().AddTicks(opts.ICCOptionsObj.LastModified);
            TimeStamp = Converter.ConvertToString(lastModified, "yyyyMMdd-HHmmss");
            return retVal;
        }

        /// <summary>
        /// Matches the overload above but leaves out ServerConfig.xml and the timestamp;
        /// GetLogFilesContent uses this one when it bundles config files with logs.
        /// </summary>
        private static Dictionary<string, string> GetConfigFilesContent()
        {
            Dictionary<string, string> retVal = new Dictionary<string, string>();
            string fileContent = SerializationUtils.Instance.SerializeAsXML(AppData.OptionsObj.GetType(), AppData.OptionsObj);
            retVal[AppFileInfoHelper.GetUserOptionsFileName()] = fileContent;
            string layoutContent = SerializationUtils.Instance.SerializeAsXML(typeof(ApplicationLayout), AppData.Layout);
            retVal[AppFileInfoHelper.GetUserLayoutFileName()] = layoutContent;
            string oldLayoutPath = AppFileInfoHelper.GetUserOldLayoutFilePath();
            if (System.IO.File.Exists(oldLayoutPath))
                retVal[oldLayoutPath] = null;
            return retVal;
        }

        /// <remarks>
        /// If the trigger is Timer, return in-memory streams of log files, config files. This saves IO operations
        /// If the trigger is Login then return MRU Log files also. If the trigger is Logout, return new log files also after the action performed on client
        /// </remarks>
        private static Dictionary<string, string> GetLogFilesContent(LogUploadTriggers LogUploadTrigger)
        {
            Dictionary<string, string> retVal = new Dictionary<string, string>();
            // Timer uploads send the in-memory text of the General, Dealing, GridAPI and
            // Throughput logs; this branch leaves out the AddIn log.
            if (LogUploadTrigger == LogUploadTriggers.Timer)
            {
                retVal.Add(AppFileInfoHelper.GeneralLogFileName, MessageLogger.Instance.GetInMemoryLogs(MessageLogTypes.General));
                retVal.Add(AppFileInfoHelper.DealingLogFileName, MessageLogger.Instance.GetInMemoryLogs(MessageLogTypes.Dealing));
                retVal.Add(AppFileInfoHelper.GridAPILogFileName, MessageLogger.Instance.GetInMemoryLogs(MessageLogTypes.GridAPIClient));
                retVal.Add(AppFileInfoHelper.ThroughputLogFileName, MessageLogger.Instance.GetInMemoryLogs(MessageLogTypes.Througput));
            }
            else
            {
                // Every other trigger sends each file that GetLogs finds for the user and
                // organization, keyed by its path with a null value.
                List<string> logFiles = MessageLogger.Instance.GetLogs();
                foreach (string strLogFileName in logFiles)
                {
                    retVal[strLogFileName] = null;
                }

            }
            // Upload config files, except when the logout trigger is invoked.
            try
            {
                // Config entries are added with Add, so a key already present in retVal throws.
                // The empty catch then drops the remaining config entries but keeps the log
                // entries and any config entries already added.
                if( LogUploadTrigger != LogUploadTriggers.Logout)
                {
                    Dictionary<string, string> configFiles = GetConfigFilesContent();
                    foreach (string FilePath in configFiles.Keys)
                    {
                        retVal.Add(FilePath, configFiles[FilePath]);
                    }
                }
            }
            catch(Exception)
            {

            }
            return retVal;
        }
    }
}

/*
 * Abstract contract for application message logging, reached through a static Instance. Instance
 * is null until code assigns a concrete subclass, so calls through it before that throw
 * NullReferenceException.
 */
using System;
using System.Collections.Generic;

namespace BrameVan.Portable.Utils
{
    public abstract class MessageLogger
    {
        /// <summary>
        /// Kept for subclasses; no code shown here reads or writes it.
        /// </summary>
        protected DateTime lastUploadedTime;

        public abstract void Initialize(string UserName, string UserOrg, string AppVersion, string BuildTimeStamp);

        public abstract void InitializePostLogin();

        public abstract void LogMessage(string MessageText);

        public abstract void LogMessage(MessageLogTypes MsgLogType, string MessageText);

        public abstract void LogMessage(MessageLogTypes MsgLogType, LogLevels LogLevel, string MessageText);

        public abstract void LogException(MessageLogTypes MsgLogType, string MessageContext, Exception ExceptionObj);

        public abstract string GetInMemoryLogs(MessageLogTypes MsgLogType);

        public abstract List<string> GetLogs();

        public abstract string BackupLogs();

        public abstract string BackupLogs(string OrgName, string UserName);

        public abstract void ClearInMemoryLogs();

        public abstract string GetLogDirectory();

        public abstract void Close();

        public static MessageLogger Instance
        {
            get;
            set;
        }

        /// <summary>
        /// The default does nothing, so logs are saved only by subclasses that override it.
        /// </summary>
        public virtual void SaveLogs()
        {
        }
    }
}

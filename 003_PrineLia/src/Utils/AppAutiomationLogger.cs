using System;
using BrameVan.Portable.Utils;

namespace PrineLia.Utils
{
    /// <summary>
    /// The program's automation log, installed as AutomationLogger.Instance by
    /// DealingPageControl.Initialize and opened at login (LoginViewController.Login). Callers log
    /// only when AppData.IsAutomationEnabled; each event goes to user_org_Automation.log in the log
    /// folder as "event: text".
    /// </summary>
    public class AppAutiomationLogger : AutomationLogger
    {
        private const long MAX_FILE_LENGTH = 3072000;
        private const int ROLLOVER_BACKUP_COUNT = 1;

        private Logger logger;

        public override void Initialize(string UserName, string UserOrg, string AppVersion, string BuildTimeStamp)
        {
            Close();
            string file = StorageUtils.Instance.GetStorageInfo().LogDirectory + UserName + "_" + UserOrg + "_Automation.log";
            logger = new Logger(file, UserName, UserOrg, AppVersion, BuildTimeStamp, MAX_FILE_LENGTH, ROLLOVER_BACKUP_COUNT);
        }

        public override void Log(string Event, IAutomationData Obj)
        {
            Log(Event, Obj == null ? string.Empty : Obj.GetAutomationLog());
        }

        public override void Log(string Event, string Log)
        {
            Logger current = logger;
            if (current != null)
            {
                current.LogMessage(Event + ": " + Log);
            }
        }

        public override void Close()
        {
            Logger current = logger;
            logger = null;
            if (current != null)
            {
                current.Close();
            }
        }
    }
}

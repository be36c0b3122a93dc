/*
 * Builds the per-user file names and paths the app reads and writes by joining the static UserInfo
 * and ServerInfo values with "_" and a fixed suffix. Each call reads those static values afresh,
 * so they must be set before any member is used, and a null part concatenates as nothing. The path
 * variants put AppData.SystemDirectory in front with no separator added, so that directory string
 * has to end with its own separator. For organization "ORG", user "u1" and server "S1",
 * GetUserOptionsFileName returns "ORG_u1_S1_Options.xml".
 */
namespace BrameVan.Portable.GlobalData
{
    public class AppFileInfoHelper
    {
        private const string FILE_NAME_DELIMITER = "_";

        public static string GetUserOptionsFileFullPath()
        {
            // This is the same name GetUserOptionsFileName builds, with the directory in front, so
            // the two must stay in step if the pattern changes.
            string filePath = AppData.SystemDirectory + UserInfo.UserOrganizationName + FILE_NAME_DELIMITER + UserInfo.UserName + FILE_NAME_DELIMITER + ServerInfo.ServerName + "_Options.xml";
            return filePath;
        }

        public static string GetUserOptionsFileName()
        {
            string fileName = UserInfo.UserOrganizationName + FILE_NAME_DELIMITER + UserInfo.UserName + FILE_NAME_DELIMITER + ServerInfo.ServerName + "_Options.xml";
            return fileName;
        }

        public static string GetFXProUserOptionsFileName()
        {
            string fileName = UserInfo.UserOrganizationName + FILE_NAME_DELIMITER + UserInfo.UserName + FILE_NAME_DELIMITER + ServerInfo.ServerName + "_ICCOpt.xml";
            return fileName;
        }

        /// <summary>
        /// Unlike the other builders, this one appends no file extension.
        /// </summary>
        public static string GetFXProUserLayoutFileName()
        {
            string fileName = UserInfo.UserOrganizationName + FILE_NAME_DELIMITER + UserInfo.UserName + FILE_NAME_DELIMITER + ServerInfo.ServerName + "_IccPanelLayout";
            return fileName;
        }

        public static string GetUserLayoutFilePath()
        {
            string filePath = AppData.SystemDirectory + UserInfo.UserOrganizationName + FILE_NAME_DELIMITER + UserInfo.UserName + FILE_NAME_DELIMITER + ServerInfo.ServerName + "_OCXLayout.xml";
            return filePath;
        }

        /// <summary>
        /// The "_Layout.xml" names differ from the current layout names only in the suffix,
        /// "_OCXLayout.xml", so both files can exist side by side for the same user and server.
        /// </summary>
        public static string GetUserOldLayoutFilePath()
        {
            string filePath = AppData.SystemDirectory + UserInfo.UserOrganizationName + FILE_NAME_DELIMITER + UserInfo.UserName + FILE_NAME_DELIMITER + ServerInfo.ServerName + "_Layout.xml";
            return filePath;
        }

        public static string GetUserOldLayoutFileName()
        {
            string fileName = UserInfo.UserOrganizationName + FILE_NAME_DELIMITER + UserInfo.UserName + FILE_NAME_DELIMITER + ServerInfo.ServerName + "_Layout.xml";
            return fileName;
        }

        public static string GetUserLayoutFileName()
        {
            string fileName = UserInfo.UserOrganizationName + FILE_NAME_DELIMITER + UserInfo.UserName + FILE_NAME_DELIMITER + ServerInfo.ServerName + "_OCXLayout.xml";
            return fileName;
        }

        /// <summary>
        /// Log names put the user before the organization and leave out the server, so all servers
        /// share one log file per user. With user "u1" and organization "ORG" this gives
        /// "u1_ORG_FXInside.log".
        /// </summary>
        public static string GeneralLogFileName => UserInfo.UserName + FILE_NAME_DELIMITER + UserInfo.OrganizationName + "_FXInside.log";

        public static string DealingLogFileName => UserInfo.UserName + FILE_NAME_DELIMITER + UserInfo.OrganizationName + "_FXIDealing.log";

        public static string GridAPILogFileName => UserInfo.UserName + FILE_NAME_DELIMITER + UserInfo.OrganizationName + "_GridAPIClient.log";

        public static string ThroughputLogFileName => UserInfo.UserName + FILE_NAME_DELIMITER + UserInfo.OrganizationName + "_Throughput.log";

        /// <summary>
        /// Returns only a bare file name, so callers must supply the directory.
        /// </summary>
        public static string GetPersistOrdersFileName()
        {
            string fileName = UserInfo.UserOrganizationName + FILE_NAME_DELIMITER + UserInfo.UserName + FILE_NAME_DELIMITER + ServerInfo.ServerName + "_orders.obj";
            return fileName;
        }

        public static string GetPersistTradesFileName()
        {
            string fileName = UserInfo.UserOrganizationName + FILE_NAME_DELIMITER + UserInfo.UserName + FILE_NAME_DELIMITER + ServerInfo.ServerName + "_trades.obj";
            return fileName;
        }
    }
}

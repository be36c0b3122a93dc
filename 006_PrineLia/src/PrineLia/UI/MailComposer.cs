// System Imports
using System;
using System.Threading;
using System.Text;
using System.Globalization;
using System.Xml.Linq;

// Framework Imports
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Common.RefData;

namespace PrineLia.UI
{
    ///<summary>
    ///The MailComposer class composes a new popup email to the support desk along with custom-
    ///defined subject and message body and current log and server configuration files.
    ///</summary>
    public class MailComposer
    {

        #region Member Variables
        private const string SUB_FORMAT_FOR_LOGGED_IN_USER = "{0} (Version: {1}) - Helpdesk assistance needed for User: {2} @ Org: {3} (Host: {4})";
        private const string SUB_FORMAT_FOR_NON_LOGGED_IN_USER = "{0} (Version: {1}) - Helpdesk assistance needed (Host: {2})";
        /// <summary>
        /// The lock covers only creating and starting the thread; the mail is composed on that
        /// thread without it.
        /// </summary>
        private object mailComposerLock = new object();
        #endregion Member Variables

        #region Public Methods ...

        #region Public Constructors ...
        public MailComposer()
        {
        }
        #endregion Public Constructors ...

        /// <summary>
        ///This method backs up and attaches current log as well as server configuration 
        ///files and composes a support mail (from before login)
        /// </summary>
        public void SendMailBeforeLogin(string SupportDeskMailId)
        {
            // COMPOSING MAIL IN NEW THREAD - SOLVE 2.1 ISS 275 ...
            Action<object> uiOperationDelegate = delegate(object parameter)
            {
                // Support Desk MailID
                string supportDeskMailID = parameter as string;
                // With no recipient, nothing is composed and nothing is logged.
                if (string.IsNullOrWhiteSpace(supportDeskMailID))
                {
                    return;
                }

                // COMPOSING MAIL ...
                try
                {
                    // Server Configuration File
                    string serverConfigurationFile = StorageUtils.Instance.GetStorageInfo().ConfigDirectory + "ServerConfig.xml";

                    // USER INFO
                    XDocument serverconfigurationXML = XDocument.Load(serverConfigurationFile);
                    string userName = string.Empty;
                    string orgName = string.Empty;

                    // Before login, user and organisation come from the saved server configuration
                    // rather than the session.
                    XElement element = XmlUtility.GetElementByXPath(serverconfigurationXML, "ConnectionProperties/OrgName");
                    if (element != null)
                    {
                        orgName = element.Value;
                    }

                    element = XmlUtility.GetElementByXPath(serverconfigurationXML, "ConnectionProperties/UserName");
                    if (element != null)
                    {
                        userName = element.Value;
                    }

                    // If either name is missing, only the configuration file is attached, because
                    // log backup needs both names.
                    if (string.IsNullOrWhiteSpace(orgName) || string.IsNullOrWhiteSpace(userName))
                    {
                        // No User Name/ Org Name
                        string subText = string.Format(CultureInfo.InvariantCulture,
                                                        SUB_FORMAT_FOR_NON_LOGGED_IN_USER,
                                                        ApplicationInfo.ApplicatiionTitle,
                                                        ApplicationInfo.ApplicatiionVersion,
                                                        ConnectionProperties.Instance.Host);

                        // Create Mail
                        MAPI mail = new MAPI();

                        // Add Recipient
                        mail.AddRecipientTo(supportDeskMailID);

                        // Attach Server Configuration File
                        mail.AddAttachment(serverConfigurationFile);

                        // Open Mail Popup (Support Desk MailID, Subject, BodyText)
                        mail.SendMailPopup(subText, "");
                    }
                    else
                    {
                        // User Name/ Org Name Valid
                        // Create Subject Text
                        string subText = string.Format(CultureInfo.InvariantCulture,
                                                        SUB_FORMAT_FOR_LOGGED_IN_USER,
                                                        ApplicationInfo.ApplicatiionTitle,
                                                        ApplicationInfo.ApplicatiionVersion,
                                                        userName,
                                                        orgName,
                                                        ConnectionProperties.Instance.Host);
                        // Create Mail Attachment
                        string logsFile = MessageLogger.Instance.BackupLogs(orgName, userName);

                        // Log Information
                        StringBuilder logText = new StringBuilder();
                        logText.AppendLine("Composing OCX Trader support mail starts");
                        logText.AppendLine("Support Desk E-Mail Id: " + SupportDeskMailId);
                        logText.AppendLine("Subject: " + subText);
                        logText.AppendLine("Attched File: " + logsFile);
                        MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.LOGLVL_MEDIUM, logText.ToString());

                        // Create Mail
                        MAPI mail = new MAPI();

                        // Add Recipient
                        mail.AddRecipientTo(supportDeskMailID);

                        // Attach Server Configuration File
                        mail.AddAttachment(serverConfigurationFile);

                        // Attached Log Files
                        mail.AddAttachment(logsFile);

                        // Open Mail Popup (Support Desk MailID, Subject, BodyText)
                        mail.SendMailPopup(subText, "");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including a missing or malformed configuration file, is only
                    // logged, since it happens on a background thread with no caller to report to.
                    MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Failed to compose support mail", ex);
                }
            };
            lock (mailComposerLock)
            {
                Thread mailComposerThread = new Thread(new ParameterizedThreadStart(counter => { uiOperationDelegate(counter); }));

                // The mail popup runs on its own single-threaded-apartment thread; setting the
                // state before Start is required.
                mailComposerThread.SetApartmentState(ApartmentState.STA);
                mailComposerThread.Start(SupportDeskMailId);
            }
        }

        /// <summary>
        ///This method backs up and attaches current log as well as server configuration 
        ///files and composes a support mail (from after login)
        /// </summary>
        public void SendMailAfterLogin(string SupportDeskMailId)
        {
            // COMPOSING MAIL IN NEW THREAD - SOLVE 2.1 ISS 275 ...
            Action<object> uiOperationDelegate = delegate(object parameter)
            {
                // Support Desk MailID
                string supportDeskMailID = parameter as string;
                if (string.IsNullOrWhiteSpace(supportDeskMailID))
                {
                    return;
                }

                // COMPOSING MAIL ...
                try
                {
                    // Create Subject Text
                    string subText = string.Format(CultureInfo.InvariantCulture,
                                                    SUB_FORMAT_FOR_LOGGED_IN_USER,
                                                    ApplicationInfo.ApplicatiionTitle,
                                                    ApplicationInfo.ApplicatiionVersion,
                                                    UserInfo.UserName,
                                                    UserInfo.UserOrganizationName,
                                                    ConnectionProperties.Instance.Host);
                    // Server Configuration File
                    string serverConfigurationFile = StorageUtils.Instance.GetStorageInfo().ConfigDirectory + "ServerConfig.xml";

                    // Create Mail Attachment
                    string filesToBeAttached = MessageLogger.Instance.BackupLogs();

                    // Log Information
                    StringBuilder logText = new StringBuilder();
                    logText.AppendLine("Composing OCX Trader support mail starts");
                    logText.AppendLine("Support Desk E-Mail Id: " + SupportDeskMailId);
                    logText.AppendLine("Subject: " + subText);
                    logText.AppendLine("Attched File: " + filesToBeAttached);
                    // The mail is logged before the popup opens, so the attempt is recorded even
                    // if the mail client fails.
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.LOGLVL_MEDIUM, logText.ToString());

                    // Create Mail
                    MAPI mail = new MAPI();

                    // Add Recipient
                    mail.AddRecipientTo(supportDeskMailID);

                    // Attach Server Configuration File
                    mail.AddAttachment(serverConfigurationFile);

                    // Attached Log Files
                    mail.AddAttachment(filesToBeAttached);

                    // Open Mail Popup (Support Desk MailID, Subject, BodyText)
                    mail.SendMailPopup(subText, "");

                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Failed to compose support mail", ex);
                }
            };

            lock (mailComposerLock)
            {
                Thread mailComposerThread = new Thread(new ParameterizedThreadStart(counter => { uiOperationDelegate(counter); }));

                mailComposerThread.SetApartmentState(ApartmentState.STA);
                mailComposerThread.Start(SupportDeskMailId);
            }
        }

        #endregion Public Methods ...
    }
}

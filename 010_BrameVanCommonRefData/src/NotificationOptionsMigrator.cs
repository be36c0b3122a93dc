using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BrameVan.Common.RefData
{
    /// <summary>
    /// Migration logic for MSTradingOptions/Global/NotificationOptions.xml
    /// </summary>
    public class NotificationOptionsMigrator : OptionsMigrator
    {
        /// <summary>
        /// This will be used for copying windows system directory path where wav files will be stored.
        /// </summary>
        private const string xPathUserLayoutPath = @"/Options/ICCOptionsObj/UserLayoutPath";

        /// <summary>
        /// Display messagebox node
        /// </summary>
        private const string xPathDisplayMessageBox = @"/DisplayMessageBox";
        
        /// <summary>
        /// Play audio alert node
        /// </summary>
        private const string xPathPlayAudioAlert = @"/PlayAudioAlert";
        
        /// <summary>
        /// Alert wav file node
        /// </summary>
        private const string xPathAlertWaveFile = @"/AlertWaveFile";

        /// <summary>
        /// Alerts for organization node
        /// </summary>
        private const string xPathAlertForOrganization = @"/AlertsForOrganization";
        
        /// <summary>
        /// Alert for customer trades only
        /// </summary>
        private const string xPathAlertForCustomerTradesOnly = @"/AlertForCustomerTradesOnly";

        /// <summary>
        /// This will have xPaths which can be migrated with Notification Object's DealEvent property.
        /// </summary>
        private readonly List<Tuple<int, string, string>> notifObjXPaths = new List<Tuple<int, string, string>>{            
            new Tuple<int, string, string>(1, "/Options/ICCOptionsObj/DealAlertList/DealAlert[DealEvent='TradeIsVerified']", @"/Options/ICCOptionsObj/NotificationOptionsObj/TradeVerificationAlert"),
            new Tuple<int, string, string>(1, "/Options/ICCOptionsObj/DealAlertList/DealAlert[DealEvent='OrderHasExpired']",  @"/Options/ICCOptionsObj/NotificationOptionsObj/OrderExpiryAlert"),
            new Tuple<int, string, string>(1, "/Options/ICCOptionsObj/DealAlertList/DealAlert[DealEvent='OrderIsCancelled']",  @"/Options/ICCOptionsObj/NotificationOptionsObj/OrderCancellationAlert")
        };
        public NotificationOptionsMigrator()
        {
        }

        public override void Migrate(XDocument FXIUserOptionsXmlDoc, XDocument OCXDefOptionsDoc)
        {
            string userDataDirPath = string.Empty;
            // userDataDirPath is resolved once, on the first alert that plays audio, then reused
            // for the remaining alerts.
            foreach (Tuple<int, string, string> notifObjXPath in notifObjXPaths)
            {
                // Migration logic for DisplayMessageBox node.
                string sourceNodeXPath = notifObjXPath.Item2 + xPathDisplayMessageBox;
                string targetNodeXPath = notifObjXPath.Item3 + xPathDisplayMessageBox;
                XmlUtility.CopyData(FXIUserOptionsXmlDoc, OCXDefOptionsDoc, sourceNodeXPath, targetNodeXPath);

                // Migration logic for AlertsForOrganization node.
                sourceNodeXPath = notifObjXPath.Item2 + xPathAlertForOrganization;
                targetNodeXPath = notifObjXPath.Item3 + xPathAlertForOrganization;
                XmlUtility.CopyData(FXIUserOptionsXmlDoc, OCXDefOptionsDoc, sourceNodeXPath, targetNodeXPath);

                // Migration logic for wav file nodes.
                sourceNodeXPath = notifObjXPath.Item2 + xPathPlayAudioAlert;
                XElement sourceElem = XmlUtility.GetElementByXPath(FXIUserOptionsXmlDoc, sourceNodeXPath);
                if(string.IsNullOrWhiteSpace(sourceElem.Value))
                {
                    // An empty PlayAudioAlert value throws rather than being read as false.
                    throw new NullReferenceException("Element value is null or empty at XPath " + sourceNodeXPath);
                }
                // Only "true", compared case-insensitively, migrates the audio nodes; any other
                // value leaves the target's PlayAudioAlert and AlertWaveFile defaults unchanged.
                if (string.Compare(sourceElem.Value, "true", CultureInfo.InvariantCulture, CompareOptions.IgnoreCase) == 0)
                {
                    // Migrate user specific path from user layout path
                    if (string.IsNullOrWhiteSpace(userDataDirPath))
                    {
                        XElement userLayoutPathElem = XmlUtility.GetElementByXPath(FXIUserOptionsXmlDoc, xPathUserLayoutPath);
                        userDataDirPath = userLayoutPathElem.Value;

                        // Validation 
                        if (string.IsNullOrWhiteSpace(userDataDirPath))
                        {
                            throw new NullReferenceException("User Layout Path is empty or null");
                        }
                        // Trailing backslashes are trimmed so the path matches
                        // Path.GetDirectoryName output, which has none, e.g. C:\Users\a\ becomes
                        // C:\Users\a.
                        userDataDirPath = userDataDirPath.TrimEnd('\\');
                        MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.INFO, "User's System Directory Path " + userDataDirPath);
                    }

                    // Migrate PlayAudioAlert status, Note: sourceElem already contains PlayAudioAlert node
                    sourceNodeXPath = notifObjXPath.Item2 + xPathPlayAudioAlert; 
                    targetNodeXPath = notifObjXPath.Item3 + xPathPlayAudioAlert;
                    XmlUtility.CopyData(FXIUserOptionsXmlDoc, OCXDefOptionsDoc, sourceNodeXPath, targetNodeXPath);

                    // Migrate AlertWaveFile if there is a user system path mentioned in the .wav file
                    sourceNodeXPath = notifObjXPath.Item2 + xPathAlertWaveFile;
                    targetNodeXPath = notifObjXPath.Item3 + xPathAlertWaveFile;
                    sourceElem = XmlUtility.GetElementByXPath(FXIUserOptionsXmlDoc, sourceNodeXPath);
                    XElement destElem = XmlUtility.GetElementByXPath(OCXDefOptionsDoc, targetNodeXPath);
                    if (string.IsNullOrWhiteSpace(sourceElem.Value))
                    {
                        throw new NullReferenceException("Element value is null or empty at XPath " + sourceNodeXPath);
                    }
                    string wavFilePath = sourceElem.Value;
                    string directoryPath = Path.GetDirectoryName(wavFilePath);
                    string fileName = Path.GetFileName(wavFilePath);
                    // Directory comparison is case-insensitive, so C:\USERS\A matches C:\Users\a.
                    if (string.Compare(userDataDirPath, directoryPath, CultureInfo.InvariantCulture, CompareOptions.IgnoreCase) == 0)
                    {
                        // Where Sound1.wav, Sound2.wav or Sound3.wav lies in the user's directory,
                        // only the file name is kept in the destination node.
                        if (string.Compare(fileName, "Sound1.wav", CultureInfo.InvariantCulture, CompareOptions.IgnoreCase) == 0 ||
                            string.Compare(fileName, "Sound2.wav", CultureInfo.InvariantCulture, CompareOptions.IgnoreCase) == 0 ||
                            string.Compare(fileName, "Sound3.wav", CultureInfo.InvariantCulture, CompareOptions.IgnoreCase) == 0)
                        {
                            // Only the three bundled sounds stored in the user's directory are
                            // reduced to a bare file name; continue skips the full-path copy
                            // below.
                            destElem.Value = fileName;
                            continue;
                        }
                    }

                    // Any other wav file, or a bundled name stored elsewhere, keeps its full
                    // source path.
                    destElem.Value = sourceElem.Value;
                }
            }
        }
    }
}

/*
 * Reads a forced logout message into SessionDisconnectionEventArgs. The payload is a JSON object
 * whose "data" property holds a JSON string, which is parsed a second time to read "reason". Any
 * failure is logged and leaves the default reason "N/A", so the method never returns null.
 */
using System;
using BrameVan.Portable.Utils;

using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    internal class LogoutNotificationProcessor
    {
        #region Methods
        public static SessionDisconnectionEventArgs Parse(string JSONMessageText)
        {
            SessionDisconnectionEventArgs sessionDisconnectionUpdate = new SessionDisconnectionEventArgs("N/A");
            try
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INBOUND_MESSAGE, "Forced logout message received." + Environment.NewLine + JSONMessageText);
                JObject forceLogoutMessageData = JObject.Parse(JSONMessageText);
                string messageBody = (string)forceLogoutMessageData["data"];
                JObject parsedData = JObject.Parse(messageBody);
                sessionDisconnectionUpdate = new SessionDisconnectionEventArgs((string)parsedData["reason"]);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.INBOUND_MESSAGE, "Exception at LogoutNotificationProcessor.Parse.", ex);
            }

            return sessionDisconnectionUpdate;
        }
        #endregion
    }
}

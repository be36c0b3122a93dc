/*
 * Decodes a JSON notification into a NotificationMessage by reading its "event" field and
 * dispatching to a per-event parser that sets the message type and the fields that event carries.
 * Parse logs the raw text first and then picks the parser. Each parser catches its own errors,
 * logs them and returns null. Parse also returns null for an unknown event or unparsable JSON, so
 * callers must treat null as nothing to act on and cannot tell a malformed message from an
 * unrecognised one.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    internal class NotificationMessageProcessor
    {
        #region constants

        /// <summary>
        /// Property names looked up in the notification object; JObject lookups are by exact name,
        /// so a differently cased key reads as missing.
        /// </summary>
        private const string EVENT_KEY_NAME = "event";

        private const string VALUE_KEY_NAME = "value";

        private const string PRIORITY_KEY_NAME = "priority";

        private const string PARAMETERS_KEY_NAME = "parameters";

        private const string PARAM_KEY_NAME = "param";

        /// <summary>
        /// Event names matched case-sensitively by the switch in Parse.
        /// </summary>
        private const string EVENT_TRADE_DATE_CHANGE = "TRADE_DATE_CHANGE";

        private const string EVENT_NZD_TRADE_DATE_CHANGE = "NZD_TRADE_DATE_CHANGE";

        private const string EVENT_VALUE_DATE_CHANGE = "VALUE_DATE_CHANGE";

        private const string ORDER_EXECUTION_CHANGE = "ORDER_EXECUTION_CHANGE";

        private const string EVENT_LOG_UPLOAD = "logUpload";

        private const string EVENT_ALERT = "ALERT";

        #endregion

        public static NotificationMessage Parse(string NotificationMessageText)
        {
            NotificationMessage NotificationMessage = null;

            try
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Trade date/value date change notification messages received." + Environment.NewLine + NotificationMessageText);

                JObject MessageDescription = JObject.Parse(NotificationMessageText);
                // A missing or null event key casts to null, which matches no case and falls to
                // default, so Parse returns null.
                string Event = (string)MessageDescription[EVENT_KEY_NAME];

                switch (Event)
                {
                    case EVENT_TRADE_DATE_CHANGE:
                        NotificationMessage = ParseTradeDateChangeNotification(MessageDescription);
                        break;
                    case EVENT_NZD_TRADE_DATE_CHANGE:
                        NotificationMessage = ParseNZDTradeDateChangeNotification(MessageDescription);
                        break;
                    case EVENT_VALUE_DATE_CHANGE:
                        NotificationMessage = ParseValueDateChangeNotification(MessageDescription);
                        break;
                    case EVENT_LOG_UPLOAD:
                        // A log upload carries no payload, so no fields are read.
                        NotificationMessage = new NotificationMessage(NotificationMessageTypes.LogUpload);
                        break;
                    case ORDER_EXECUTION_CHANGE:
                        NotificationMessage = ParseOrderExecutionChangeNotification(MessageDescription);
                        break;
                    case EVENT_ALERT:
                        NotificationMessage = ParseAlertMessage(MessageDescription);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.INFO, "Exception at NotificationMessageProcessor.Parse.", e);
            }

            return NotificationMessage;
        }

        private static NotificationMessage ParseOrderExecutionChangeNotification(JObject MessageDescription)
        {
            NotificationMessage notificationMessage = new NotificationMessage(NotificationMessageTypes.OrderExecutionChanged);

            try
            {
                // Boolean.Parse accepts only "true" or "false" in any case, with surrounding
                // whitespace allowed. A missing value or any other text throws, and the catch
                // turns the whole notification into null. A missing "param" simply leaves
                // Organization null.
                notificationMessage.IsTradingEnabled = Boolean.Parse((string)MessageDescription[VALUE_KEY_NAME]);
                notificationMessage.Organization = (string)MessageDescription[PARAM_KEY_NAME];
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.INFO, "Exception at NotificationMessageProcessor.ParseTradeDateChangeNotification:", e);
                return null;
            }
            return notificationMessage;
        }

        private static NotificationMessage ParseTradeDateChangeNotification(JObject MessageDescription)
        {
            NotificationMessage notificationMessage = new NotificationMessage(NotificationMessageTypes.TradeDate);

            try
            {
                // A missing value key casts to null without throwing, so TradeDate can come back
                // null. The catch fires only when the value is an object or array, which cannot
                // convert to a string.
                notificationMessage.TradeDate = (string)MessageDescription[VALUE_KEY_NAME];
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.INFO, "Exception at NotificationMessageProcessor.ParseTradeDateChangeNotification:", e);
                return null;
            }
            return notificationMessage;
        }

        private static NotificationMessage ParseNZDTradeDateChangeNotification(JObject MessageDescription)
        {
            NotificationMessage notificationMessage = new NotificationMessage(NotificationMessageTypes.NZDTradeDate);

            try
            {
                // Reads the same key into the same TradeDate property as the general trade-date
                // parser; only the message type distinguishes the NZD case.
                notificationMessage.TradeDate = (string)MessageDescription[VALUE_KEY_NAME];
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.INFO, "Exception at NotificationMessageProcessor.ParseNZDTradeDateChangeNotification:", e);
                return null;
            }
            return notificationMessage;
        }


        private static NotificationMessage ParseValueDateChangeNotification(JObject MessageDescription)
        {
            NotificationMessage notificationMessage = new NotificationMessage(NotificationMessageTypes.ValueDate);

            try
            {
                // "parameters" must be a JSON object mapping names to date strings. If it is
                // missing, the cast gives null and Properties() throws; a non-object value fails
                // the cast. Either way the message becomes null.
                IEnumerable<JProperty> valueDatePropList = ((JObject)MessageDescription[PARAMETERS_KEY_NAME]).Properties();                

                Dictionary<string, string> valueDates = new Dictionary<string, string>();

                foreach (var valueDateProp in valueDatePropList)
                {
                    // Each property is stored as its name mapped to its text; a nested object or
                    // array as a value throws and nulls the whole message.
                    valueDates[valueDateProp.Name] = (string)valueDateProp.Value;
                }

                notificationMessage.ValueDates = valueDates;
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.INFO, "Exception at NotificationMessageProcessor.ParseValueDateChangeNotification:", e);
                return null;
            }
            return notificationMessage;
        }

        private static NotificationMessage ParseAlertMessage(JObject MessageDescription)
        {
            NotificationMessage notificationMessage = new NotificationMessage(NotificationMessageTypes.Alert);

            try
            {
                notificationMessage.AlertMessage = (string)MessageDescription[VALUE_KEY_NAME];
                string priority = (string)MessageDescription[PRIORITY_KEY_NAME];
                // Priority is optional. Only a non-blank value that lowercases to "high" (for
                // example "HIGH" or "High") sets High; any other value leaves AlertPriorityType as
                // the constructor set it.
                if (string.IsNullOrWhiteSpace(priority) == false &&
                    Converter.ConvertToLower(priority) == "high")
                    notificationMessage.AlertPriorityType = AlertPriorityTypes.High;
                
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.INFO, "Exception at NotificationMessageProcessor.ParseAlertMessage:", e);
                return null;
            }
            return notificationMessage;
        }
    }
}

/*
 * Holds one server notification whose type is fixed when it is built; the other members are left
 * for the parser to fill, according to that type.
 */
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// A server notification (NM push); which members are set depends on MessageType.
    /// </summary>
    public class NotificationMessage
    {
        public NotificationMessage(NotificationMessageTypes MessageType)
        {
            this.MessageType = MessageType;
            // Alerts start at low priority until a parser sets another level.
            this.AlertPriorityType = AlertPriorityTypes.Low;
        }

        public NotificationMessageTypes MessageType { get; private set; }
        public string TradeDate { get; set; }
        public Dictionary<string, string> ValueDates { get; set; }
        public bool IsTradingEnabled { get; set; }
        public string Organization { get; set; }
        public string AlertMessage { get; set; }
        public AlertPriorityTypes AlertPriorityType { get; set; }
    }
}

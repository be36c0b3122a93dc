/*
 * Event data pairing a notification type with a trade date string.
 */
#region Using Directives


#endregion

namespace BrameVan.Portable.GridAPI
{
    public class TradeDateUpdateEventArgs
    {
        public NotificationMessageTypes Notification;
        public string TradeDate;
    }
}

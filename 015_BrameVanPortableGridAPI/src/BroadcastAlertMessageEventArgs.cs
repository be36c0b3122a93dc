/*
 * Event data carrying an alert message text and its priority type.
 */
using System;

namespace BrameVan.Portable.GridAPI
{
    public class BroadcastAlertMessageEventArgs : EventArgs
    {
        public string Message { get; set; }

        public AlertPriorityTypes PriorityType { get; set; }
    }
}

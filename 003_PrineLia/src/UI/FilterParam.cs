using System;

namespace PrineLia.UI
{
    /// <summary>
    /// Plain value type for blotter filter settings; copies are independent, so a changed copy does
    /// not alter the caller's value.
    /// </summary>
    public struct FilterParam
    {
        String period;
        String orderState;
        BlotterViewTypes blotterViewType;

        public string Period
        {
            get { return period; }
            set { period = value; }
        }

        public string OrderState
        {
            get { return orderState; }
            set { orderState = value; }
        }

        public BlotterViewTypes BlotterViewType
        {
            get { return blotterViewType; }
            set { blotterViewType = value; }
        }
    }

    /// <summary>
    /// Class which contains the arguments passes on a Trade history complete event.
    /// </summary>
    public class TradeHistoryCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the Trade history from tradedate value.
        /// </summary>
        public DateTime FromTradeDate { get; set; }
    }
}

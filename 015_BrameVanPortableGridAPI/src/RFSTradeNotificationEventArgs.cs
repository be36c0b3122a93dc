/*
 * Event payload for a trade notification carrying a list of trades. The caller's list reference is
 * stored as passed.
 */
using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    public class RFSTradeNotificationEventArgs : EventArgs
    {
        private List<Trade> tradeCollection;

        public RFSTradeNotificationEventArgs(List<Trade> Trades)
            : base()
        {
            this.tradeCollection = Trades;
        }

        public List<Trade> TradeCollection
        {
            get { return tradeCollection; }
        }
    }
}

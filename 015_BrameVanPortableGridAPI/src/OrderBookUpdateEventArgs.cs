using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// The order book view updates of one poll.
    /// </summary>
    public class OrderBookUpdateEventArgs : EventArgs
    {
        public OrderBookUpdateEventArgs(List<OrderBookUpdateData> OrderBookUpdates)
        {
            this.OrderBookUpdates = OrderBookUpdates;
        }

        public List<OrderBookUpdateData> OrderBookUpdates { get; private set; }
    }
}

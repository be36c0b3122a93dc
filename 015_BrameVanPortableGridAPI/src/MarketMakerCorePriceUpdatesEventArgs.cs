/*
 * Event data wrapping the core price list of one poll. The list is stored as given, not copied.
 */
using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Core price updates of one poll.
    /// </summary>
    public class MarketMakerCorePriceUpdatesEventArgs : EventArgs
    {
        public MarketMakerCorePriceUpdatesEventArgs(List<MarketMakerCorePrices> CorePrices)
        {
            this.CorePrices = CorePrices;
        }

        public List<MarketMakerCorePrices> CorePrices { get; private set; }
    }
}

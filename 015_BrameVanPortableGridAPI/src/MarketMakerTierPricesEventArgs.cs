using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Tiered core price updates of one poll.
    /// </summary>
    public class MarketMakerTierPricesEventArgs : EventArgs
    {
        public MarketMakerTierPricesEventArgs(List<MarketMakerTierPriceCollection> TierPrices)
        {
            this.TierPrices = TierPrices;
        }

        public List<MarketMakerTierPriceCollection> TierPrices { get; private set; }
    }
}

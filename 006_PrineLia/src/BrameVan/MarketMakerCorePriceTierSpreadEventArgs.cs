/*
 * Event data carrying a spread value, its spread type and the price tier it applies to.
 */
using System;

namespace BrameVan
{
    public class MarketMakerCorePriceTierSpreadEventArgs : EventArgs
    {
        public decimal Spread { get; set; }

        public MarketMakerSpreadTypes SpreadType { get; set; }

        public int Tier { get; set; }
    }
}

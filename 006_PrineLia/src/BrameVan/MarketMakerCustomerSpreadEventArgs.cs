using System;

namespace BrameVan
{
    /// <summary>
    /// Event args for MarketMakerCustomerSpreadEventArgs class
    /// </summary>
    public class MarketMakerCustomerSpreadEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor for MarketMakerCustomerSpreadEventArgs class
        /// </summary>
        public MarketMakerCustomerSpreadEventArgs()
        {
            // Tier spreads are adjusted by default; a handler must clear this flag to update only
            // the given tier.
            AdjustTierSpreads = true;
        }

        /// <summary>
        /// Spread in decimal
        /// </summary>
        public decimal Spread { get; set; }

        /// <summary>
        /// Default is False, if ASK_SPREAD ,set to True
        /// </summary>
        public bool IsBid { get; set; }

        /// <summary>
        /// Stream  - MM/CTI
        /// </summary>
        public string Stream { get; set; }

        /// <summary>
        /// Price Tier whose value has to be update
        /// </summary>
        public int Tier { get; set; }

        /// <summary>
        /// When true, which is the default, the change also adjusts the spreads of other tiers, not
        /// just Tier.
        /// </summary>
        public bool AdjustTierSpreads { get; set; }
    }
}

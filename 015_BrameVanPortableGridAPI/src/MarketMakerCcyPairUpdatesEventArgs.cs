using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// The market maker currency pair list changed.
    /// </summary>
    public class MarketMakerCcyPairUpdatesEventArgs : EventArgs
    {
        public MarketMakerCcyPairUpdatesEventArgs(List<string> CcyPairsUpdated)
        {
            this.CcyPairsUpdated = CcyPairsUpdated;
        }

        public List<string> CcyPairsUpdated { get; private set; }
    }
}

/*
 * Event data mapping each pair name to its changed provider switches. The dictionary is stored as
 * given, without copying.
 */
using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Provider switches changed, per pair.
    /// </summary>
    public class MarketMakerProviderDataUpdatesEventArgs : EventArgs
    {
        public MarketMakerProviderDataUpdatesEventArgs(Dictionary<string, List<MarketMakerProviderData>> ProviderUpdates)
        {
            this.ProviderUpdates = ProviderUpdates;
        }

        public Dictionary<string, List<MarketMakerProviderData>> ProviderUpdates { get; private set; }
    }
}

/*
 * Event data carrying MarketMakerCoreTieredPricesSettings keyed by string, given at construction
 * and exposed only through a getter.
 */
using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    public class MarketMakerTieredPricesUpdateEventArgs
    {
        private Dictionary<String, MarketMakerCoreTieredPricesSettings> tieredPricesUpdates;

        public MarketMakerTieredPricesUpdateEventArgs(Dictionary<String, MarketMakerCoreTieredPricesSettings> CoreTieredPricesSettingsObj)
        {
            // The dictionary reference is kept rather than copied, so the caller and every handler
            // share the same instance and its changes.
            tieredPricesUpdates = CoreTieredPricesSettingsObj;
        }

        public Dictionary<String, MarketMakerCoreTieredPricesSettings> TieredPricesUpdates
        {
            get { return tieredPricesUpdates; }
        }
    }
}

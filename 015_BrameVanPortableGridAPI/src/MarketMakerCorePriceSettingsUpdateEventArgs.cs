/*
 * Event data mapping each pair name to its new core price settings. The dictionary is stored as
 * given, without copying, so a handler sees the same instance the raiser built.
 */
using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Core price settings changed, per pair.
    /// </summary>
    public class MarketMakerCorePriceSettingsUpdateEventArgs : EventArgs
    {
        public MarketMakerCorePriceSettingsUpdateEventArgs(Dictionary<string, MarketMakerCorePriceSettings> CorePriceSettingsUpdates)
        {
            this.CorePriceSettingsUpdates = CorePriceSettingsUpdates;
        }

        public Dictionary<string, MarketMakerCorePriceSettings> CorePriceSettingsUpdates { get; private set; }
    }
}

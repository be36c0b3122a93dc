/*
 * Six module identifiers, each fixed to an explicit integer from zero to five.
 */
#region


#endregion

namespace BrameVan.Common.RefData
{
    public enum MarketMakerModules
    {
        CCyPairs = 0,
        Providers = 1,
        CorePrice = 2,
        TieredPrices = 3,
        CustomerSpreads = 4,
        ChannelManager = 5
    }
}

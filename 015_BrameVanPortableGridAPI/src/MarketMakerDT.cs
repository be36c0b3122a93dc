
namespace BrameVan.Portable.GridAPI
{
    public enum MarketMakerAggregationStrategies
    {
        BestPriceMidRate, WeightedAverage
    }
    public enum MarketMakerProviderStatus
    {
        /// <summary>
        /// The lower-case members on and off differ in case from the ON and OFF members of
        /// MarketMakerChannelStates.
        /// </summary>
        on, off
    }
    /// <summary>
    /// Spread types for CorePriceSettings
    /// </summary>
    public enum SpreadTypes
    {
        /// <summary>
        /// PIPS is zero and so is the default spread type.
        /// </summary>
        PIPS, BPS, BPSSpot, PercentageOfFwdPoints
    }
    public enum MarketMakerPricingModes
    {
        /// <summary>
        /// Pricing and skewing modes are separate enums with the same members, so their values do
        /// not convert into each other by type.
        /// </summary>
        AUTO, MANUAL, Manual = MANUAL
    }
    public enum MarketMakerSkewingModes
    {
        AUTO, MANUAL, Manual = MANUAL
    }

    public enum MarketMakerChannelStates
    {
        ON, OFF
    }
}


namespace BrameVan.Portable.GridAPI
{
    public enum MarketMakerAggregationStrategies
    {
        BestPriceMidRate, WeightedAverage, AdjustedWeightedAverage
    }
    public enum MarketMakerProviderStatus
    {
        /// <summary>
        /// The lower-case members on and off differ in case from the ON and OFF members of
        /// MarketMakerChannelStates.
        /// </summary>
        on, off,
        // Other names the upper parts use for the members above.
        Provided = on,
        Unprovided = off,
        Enabled = on,
        Disabled = off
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
        AUTO, MANUAL, Manual = MANUAL,
        // Other names the upper parts use for the members above.
        Calculated = AUTO,
        Normal = AUTO,
        MarketPrice = AUTO,
        OverridenPrice = MANUAL
    }
    public enum MarketMakerSkewingModes
    {
        AUTO, MANUAL, Manual = MANUAL, Auto = AUTO, ManualPrice = MANUAL
    }

    public enum MarketMakerChannelStates
    {
        ON, OFF, OPEN = ON, CLOSED = OFF
    }
}

namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// BestPriceOnly is zero and the default when nothing is set.
    /// </summary>
    public enum OrderExecutionModes
    {
        BestPriceOnly,
        SweepMarket,
        VWAP,
        // The options' default mode under its other names.
        Standard = BestPriceOnly,
        FULL_OR_PARTIAL_FILL_IMMEDIATELY = BestPriceOnly
    }
}

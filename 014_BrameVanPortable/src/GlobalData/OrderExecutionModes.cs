namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// BestPriceOnly is zero and the default when nothing is set.
    /// </summary>
    public enum OrderExecutionModes
    {
        BestPriceOnly,
        SweepMarket,
        VWAP
    }
}

namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// None is zero, so default(OCXTradingModes) is neither Trading nor ViewOnly.
    /// </summary>
    public enum OCXTradingModes
    {
        None,
        Trading,
        ViewOnly,
        // Members the upper parts use.
        Aggregated,
        StandardNube,
        UseOcxPricing,
        // Other names the settings and mid-rate controls (006) use.
        OCX = Trading,
        ReadOnly = ViewOnly
    }
}

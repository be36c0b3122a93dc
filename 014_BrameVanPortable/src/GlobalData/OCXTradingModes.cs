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
        // Other names the upper parts use for Trading, the mode the "OCX" permission sets: its
        // mid-rate order types, TWAP fills at mid rate and the advanced-trading toggle.
        Aggregated = Trading,
        StandardNube = Trading,
        UseOcxPricing = Trading,
        // Other names the settings and mid-rate controls (006) use.
        OCX = Trading,
        ReadOnly = ViewOnly
    }
}

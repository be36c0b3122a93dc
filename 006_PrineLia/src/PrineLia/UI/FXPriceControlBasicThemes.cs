namespace PrineLia.UI
{
    /// <summary>
    /// Default is first, so an unset value selects it.
    /// </summary>
    public enum FXPriceControlBasicThemes
    {
        Default,
        LiquidityManager,
        PriceSkewing
    }
}

namespace PrineLia.UI
{
    /// <summary>
    /// Default is first, so an unset value selects it.
    /// </summary>
    public enum FXPriceControlBasicThemes
    {
        Default,
        LiquidityManager,
        PriceSkewing,

        // Names the market maker pages use: the skewing page and the liquidity manager.
        ThemePriceSkewing = PriceSkewing,
        Big4XLarge = LiquidityManager
    }
}

namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Members are numbered from zero; OCXTrader is the default value.
    /// </summary>
    public enum ProductCodes
    {
        OCXTrader,
        MarketMaker
    }
}

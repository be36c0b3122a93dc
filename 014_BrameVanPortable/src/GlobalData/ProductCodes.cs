namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Members are numbered from zero; OCXTrader is the default value.
    /// </summary>
    public enum ProductCodes
    {
        OCXTrader,
        MarketMaker,
        FXTrading,
        BrokerDesktop,
        FMM,
        FX,
        FXIESPPro,
        FXIP,
        FXPRICING,
        IR,
        MD,
        MM,
        OCX,
        PRODUCT_FXIPRO_EXCEL,
        Ralvinor,
        Retail,
        SingleFXPro,
        Zenvito_Dealer
    }
}

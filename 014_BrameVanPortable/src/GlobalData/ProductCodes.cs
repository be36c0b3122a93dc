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
        FX,
        FXIESPPro,
        FXIP,
        FXPRICING,
        IR,
        OCX,
        PRODUCT_FXIPRO_EXCEL,
        Ralvinor,
        Retail,
        SingleFXPro,
        Zenvito_Dealer,
        // The market-maker product under the names the dealing page (FMM, MD: set for the IMM
        // brand), the settings page (MD) and the orders blotter (MM) use.
        FMM = MarketMaker,
        MD = MarketMaker,
        MM = MarketMaker
    }
}

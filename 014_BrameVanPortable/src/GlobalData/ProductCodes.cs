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
        FX,
        FXIESPPro,
        FXIP,
        FXPRICING,
        IR,
        PRODUCT_FXIPRO_EXCEL,
        Ralvinor,
        Retail,
        Zenvito_Dealer,
        // The market-maker product under the names the dealing page (FMM, MD: set for the IMM
        // brand), the settings page (MD), the orders blotter (MM) and DealingViewsController
        // (SingleFXPro: only the price subscriber after login) use.
        FMM = MarketMaker,
        MD = MarketMaker,
        MM = MarketMaker,
        SingleFXPro = MarketMaker,
        // The product the "OCX" brand sets (OCX) and the "OCX" permission asks for (BrokerDesktop).
        OCX = OCXTrader,
        BrokerDesktop = OCXTrader
    }
}

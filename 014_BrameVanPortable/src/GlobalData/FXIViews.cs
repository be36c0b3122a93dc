namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Values follow declaration order from zero, so None is the default.
    /// </summary>
    public enum FXIViews
    {
        None,
        MainFrame,
        FXBoard,
        FullBook,
        PriceLadder,
        FXBoardDirect,
        FullBookDirect,
        PriceLadderDirect,
        Ticker,
        Prices,
        Chart,
        OrderEntry,
        Blotter,
        RFS,
        RFSDetails,
        RFSSpot,
        RFSOutright,
        RFSSwap,
        RFSSwapPoints,
        BulletinBoard,
        FXTradingWindow,
        OrderStatus,
        ManualRFQStatus,
        ESPWindow,
        RFSWindow,
        SDWindow,
        SDSpotOutright,
        SDSwap,
        BookTradingWindow,
        BookTradingView,
        PriceGrid
    }
}

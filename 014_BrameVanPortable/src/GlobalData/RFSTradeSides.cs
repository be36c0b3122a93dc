namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Buy is zero, so default(RFSTradeSides) is Buy, not TwoWay.
    /// </summary>
    public enum RFSTradeSides
    {
        Buy,
        Sell,
        TwoWay,
        // Names the GridAPI (015) uses for the same sides.
        BUY = Buy,
        SELL = Sell,
        TWO_WAY = TwoWay,
        // Other names the upper parts use for the sides above. A swap's side is its far leg's
        // (ManualRFQRequest). A customer trading on the bid sells (the sales-dealer swap ticket's
        // bid is its Buy/Sell button); the manual-RFQ pricer's bid and BuyOnly answer a BUY request.
        TWOWAY = TwoWay,
        Mid = TwoWay,
        Two_Way = TwoWay,
        Both = TwoWay,
        Buy_Sell = TwoWay,
        BID_OFFER = TwoWay,
        None = TwoWay,
        Dealer = TwoWay,
        RFS_BUY = Buy,
        RFS_SELL = Sell,
        FarBuy = Buy,
        FarSell = Sell,
        BID = Sell,
        OFFER = Buy,
        BuyOnly = Buy,
        SellOnly = Sell,
        Bid = Buy,
        Offer = Sell
    }
}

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
        // Members the upper parts use, then other names they use for members above.
        BID,
        OFFER,
        Mid,
        None,
        Dealer,
        FarBuy,
        FarSell,
        TWOWAY = TwoWay,
        Two_Way = TwoWay,
        Both = TwoWay,
        BID_OFFER = TwoWay,
        RFS_BUY = Buy,
        RFS_SELL = Sell,
        BuyOnly = Buy,
        SellOnly = Sell,
        Bid = BID,
        Offer = OFFER
    }
}

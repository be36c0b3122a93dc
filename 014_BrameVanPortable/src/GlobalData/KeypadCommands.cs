namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Values are implicit from zero in declaration order; Buy is zero.
    /// </summary>
    public enum KeypadCommands
    {
        Buy,
        Sell,
        Bid,
        Offer,
        BidPlusOne,
        OfferMinusOne,
        Size1,
        Size2,
        Size3,
        Size4,
        AutoCcyPair1,
        AutoCcyPair2,
        AutoCcyPair3,
        CustomCcyPair1,
        CustomCcyPair2,
        CustomCcyPair3,
        AtSymbol,
        Prices,
        FXI,
        PriceDetails,
        DealBlotter,
        Orders,
        Message,
        Print,
        Tools,
        Logout,
        OffAll,
        CalearAll,
        Cancel
    }
}

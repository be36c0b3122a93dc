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
        Cancel,
        // Other names the upper parts use for members above: the order-entry controls take the
        // bid and offer shortcuts as Left and Right (the bid and offer price controls).
        Left = Bid,
        Right = Offer,
        BidButtonClickCommand = Bid,
        OfferButtonClickCommand = Offer,
        BidPlusOneButtonClickCommand = BidPlusOne,
        OfferMinusOneButtonClickCommand = OfferMinusOne,
        Size1ButtonClickCommand = Size1,
        Size2ButtonClickCommand = Size2,
        Size3ButtonClickCommand = Size3,
        Size4ButtonClickCommand = Size4,
        AtButtonClickCommand = AtSymbol,
        CancelButtonClickCommand = Cancel,
        OrdersButtonClickIfPRICESEnabledCommand = Orders,
        CLEAR_ALL = CalearAll,
        LOGOUT = Logout,
        OFF_ALL = OffAll,
        OPEN_TOOLS = Tools,
        ShowDealBlotter = DealBlotter,
        ShowMessageBlotter = Message
    }
}

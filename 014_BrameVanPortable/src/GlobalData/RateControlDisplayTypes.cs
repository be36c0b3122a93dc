namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Quote is zero and therefore the default display type.
    /// </summary>
    public enum RateControlDisplayTypes
    {
        Quote,
        Order,
        // Other names the data stores use: a provider's quote, and the user's own orders merged into
        // the book (provider "FXI"), which the user cannot deal on.
        OCXQuote = Quote,
        FXIQuote = Order,
        RateNotTradable = Order,
        // The rate of the user's own order.
        User = Order
    }
}

namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Quote is zero and therefore the default display type.
    /// </summary>
    public enum RateControlDisplayTypes
    {
        Quote,
        Order,
        // Members the upper parts use.
        FXIQuote,
        OCXQuote,
        RateNotTradable,
        // The rate of the user's own order.
        User = Order
    }
}

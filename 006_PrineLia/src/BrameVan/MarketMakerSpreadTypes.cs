namespace BrameVan
{
    /// <summary>
    /// Side the market maker spread is measured from; numeric values follow declaration order.
    /// </summary>
    public enum MarketMakerSpreadTypes
    {
        Mid,
        Bid,
        Offer,
        // The single (not one-sided) tier spread.
        Buckets = Mid,
        COMMON = Mid,
        // The one-sided spreads.
        BidSpread = Bid,
        OfferSpread = Offer,
        Ask = Offer
    }
}

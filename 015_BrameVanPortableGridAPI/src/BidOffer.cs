namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Enumeration specifying whether it's a bid or offer
    /// </summary>
    public enum BidOffer
    {
        /// <summary>
        /// Denotes a Bid price
        /// </summary>
        Bid,

        /// <summary>
        /// Denotes an Offer price
        /// </summary>
        Offer,
        // Other names the upper parts use for the members above.
        BID = Bid,
        OFFER = Offer
    }
}

/*
 * Enumerates trade tick types, with None as the default ahead of Bid and Offer.
 */
namespace PrineLia.UI
{
    public enum TradeTickTypes
    {
        None,
        Bid,
        Offer
    }
}

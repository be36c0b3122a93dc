/*
 * Request sides; TwoWay is zero, so a default value means two-way.
 */
namespace BrameVan.Portable.GlobalData
{
    public enum SubscriptionRequestDirections
    {
        TwoWay,
        Bid,
        Offer
    }
}

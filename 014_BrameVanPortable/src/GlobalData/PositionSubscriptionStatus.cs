/*
 * Position subscription states; Subscribing is zero, so it is the default.
 */
namespace BrameVan.Portable.GlobalData
{
    public enum PositionSubscriptionStatus
    {
        Subscribing,
        Subscribed,
        SubscriptionFailed,
        Cancelling,
        Cancelled,
        CancellationFailed,
        // Members the upper parts use.
        NoRequestMade,
        PendingUnsubscribe,
        Unsubscribing
    }
}

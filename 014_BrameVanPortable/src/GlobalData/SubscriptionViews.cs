/*
 * Two subscription views; CurrencyPairView is zero, so it is the default.
 */
namespace BrameVan.Portable.GlobalData
{
    public enum SubscriptionViews
    {
        CurrencyPairView,
        ProviderView
    }
}

/*
 * Names which dealing-view setting changed, such as pair, tenor, amount, providers, or the whole
 * view (All). Members from CCYPair on are aliases that add no new values.
 */
namespace BrameVan
{
    public enum DealingViewConfigProperties
    {
        ViewLoad,
        ViewToggle,
        CcyPair,
        Tenor ,
        DealtAmount,
        Providers ,
        DealtCcy,
        ViewClose,
        All,
        /// <summary>
        /// Each alias below equals CcyPair or Providers, so comparisons treat them as that setting.
        /// A switch cannot list an alias beside its target.
        /// </summary>
        CCYPair = CcyPair,
        CCY_PAIR = CcyPair,
        CurrencyPair = CcyPair,
        CcyPairChanged = CcyPair,
        ActiveCcyPair = CcyPair,
        DisplayedCcyPairTenor = CcyPair,
        PROVIDER_LIST = Providers,
        PreferredProvider = Providers
    }
}

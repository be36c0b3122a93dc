namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// PricePriority is zero and therefore the default sort type.
    /// </summary>
    public enum RFSPriceSortType
    {
        PricePriority,
        ProviderPriority,
        // The GridAPI (015) name of the provider-ordered (custom) book.
        CUSTOMBOOK = ProviderPriority,
        // Members the upper parts use, then other names they use for members above.
        BySpread,
        Price = PricePriority,
        Provider = ProviderPriority,
        Default = PricePriority
    }
}

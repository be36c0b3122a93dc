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
        CUSTOMBOOK = ProviderPriority
    }
}

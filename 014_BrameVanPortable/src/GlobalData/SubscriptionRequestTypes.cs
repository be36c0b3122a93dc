namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// ESP is zero, so default(SubscriptionRequestTypes) is ESP.
    /// </summary>
    public enum SubscriptionRequestTypes
    {
        ESP,
        RFS,
        RFQ
    }
}

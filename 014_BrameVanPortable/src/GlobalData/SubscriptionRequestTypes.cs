namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// ESP is zero, so default(SubscriptionRequestTypes) is ESP.
    /// </summary>
    public enum SubscriptionRequestTypes
    {
        ESP,
        RFS,
        RFQ,
        // Other names the options (010) use: streaming prices and the request for stream.
        SSP = ESP, AnyStreaming = ESP, StreamingPrices = ESP,
        RequestForStream = RFS, PricedRFS = RFS
    }
}

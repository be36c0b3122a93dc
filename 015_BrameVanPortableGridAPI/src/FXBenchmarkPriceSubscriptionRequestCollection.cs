using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Benchmark subscriptions sent in one request; the price source goes once as "ps".
    /// </summary>
    public class FXBenchmarkPriceSubscriptionRequestCollection : List<FXBenchmarkPriceSubscriptionRequest>
    {
        public FXBenchmarkPriceSources PriceSource { get; set; }
    }
}

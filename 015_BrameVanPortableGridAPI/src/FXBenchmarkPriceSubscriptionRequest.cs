/*
 * Holds one pair's benchmark subscription; RequestId, CcyPair and PriceSource are fixed at
 * construction, and RetryAttempt is the only settable member, starting at 0 because nothing here
 * sets it.
 */
namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Benchmark price subscription of one pair ("clientReferenceId", "currencyPair").
    /// </summary>
    public class FXBenchmarkPriceSubscriptionRequest
    {
        public FXBenchmarkPriceSubscriptionRequest(string RequestId, string CcyPair, FXBenchmarkPriceSources PriceSource)
        {
            this.RequestId = RequestId;
            this.CcyPair = CcyPair;
            this.PriceSource = PriceSource;
        }

        /// <summary>
        /// This id keys the matching FXBenchmarkPriceSubscriptionResponse, which carries the same
        /// RequestId back.
        /// </summary>
        public string RequestId { get; private set; }
        public string CcyPair { get; private set; }
        public FXBenchmarkPriceSources PriceSource { get; private set; }
        public int RetryAttempt { get; set; }
    }
}

/*
 * Carries a batch's overall success flag and error code, set on members the ResponseEventArgs base
 * declares, plus one response per subscription, which a handler can match by request id.
 */
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Outcome of one benchmark subscription request: one response per subscription.
    /// </summary>
    public class FXBenchmarkPriceSubscriptionEventArgs : ResponseEventArgs
    {
        public FXBenchmarkPriceSubscriptionEventArgs(bool Successful, string ErrorCode, List<FXBenchmarkPriceSubscriptionResponse> ResponseCollection)
        {
            this.Successful = Successful;
            this.ErrorCode = ErrorCode;
            this.ResponseCollection = ResponseCollection;
        }

        public List<FXBenchmarkPriceSubscriptionResponse> ResponseCollection { get; private set; }
    }
}

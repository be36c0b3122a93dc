using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Outcome of one benchmark subscription, keyed by the request's id.
    /// </summary>
    public class FXBenchmarkPriceSubscriptionResponse : BaseResponse
    {
        /// <summary>The server rejected the whole batch.</summary>
        public FXBenchmarkPriceSubscriptionResponse(string RequestId)
            : this(RequestId, false)
        {
        }

        /// <summary>A failed request; IsHttpError tells a transport failure.</summary>
        public FXBenchmarkPriceSubscriptionResponse(string RequestId, bool IsHttpError)
        {
            this.RequestId = RequestId;
            this.IsHttpError = IsHttpError;
        }

        public FXBenchmarkPriceSubscriptionResponse(string RequestId, string Status, string ErrorCode, JObject JSONResponse)
            : base(Status, ErrorCode, JSONResponse)
        {
            this.RequestId = RequestId;
        }

        public string RequestId { get; private set; }
        public bool IsHttpError { get; private set; }
    }
}

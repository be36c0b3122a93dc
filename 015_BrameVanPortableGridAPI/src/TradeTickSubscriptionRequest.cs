using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Trade tick subscription of one currency pair. RequestId goes out as "clientReferenceId";
    /// SubscriptionId is the server's id, set on a successful reply and used to cancel.
    /// </summary>
    public class TradeTickSubscriptionRequest
    {
        public TradeTickSubscriptionRequest(string RequestId)
        {
            this.RequestId = RequestId;
        }

        public string RequestId { get; private set; }
        public string CcyPair { get; set; }
        public string SubscriptionId { get; set; }
        public bool IsSucessful { get; set; }
        public SubscriptionActions Action { get; set; }
        public bool Processing { get; set; }
        public bool MarkedForRetry { get; set; }
        public int RetryCount { get; set; }
    }
}

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Common result of a request: success, server error code and time-out flag.
    /// </summary>
    public class ResponseEventArgs
    {
        public bool Successful { get; set; }
        public string ErrorCode { get; set; }

        public bool RequestTimedOut { get; set; }
    }

    /// <summary>
    /// Event arguments sent after subscribing the GetMarket
    /// </summary>
    public class MarketBookSubscriptionResponseEventArgs
    {
        private MarketBookSubscriptionResponse[] subscriptionResponses;

        /// <summary>
        /// Creates the class object with server sent response
        /// </summary>
        /// <param name="Responses">Response Array</param>
        public MarketBookSubscriptionResponseEventArgs(MarketBookSubscriptionResponse[] Responses)
        {
            subscriptionResponses = Responses;
        }

        /// <summary>
        /// Response Array
        /// </summary>
        public MarketBookSubscriptionResponse[] SubscriptionResponses
        {
            get { return subscriptionResponses; }
        }
    }
}

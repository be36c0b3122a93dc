using BrameVan.Common.GridAPI;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
namespace BrameVan.Common.Subscriptions
{
    /// <summary>
    /// SubscriptionSender struct for sending subscription request
    /// </summary>
    internal struct SubscriptionSender
    {
        /// <summary>
        /// A sinlge subscription request to be processed
        /// </summary>
        private MarketBookSubscriptionRequest subscriptionRequest;
        /// <summary>
        /// A batch of subscription requests. Batches help processing large number of subscription requests
        /// </summary>
        private MarketBookSubscriptionRequest[] requestBatch;
        /// <summary>
        /// SubscriptionSender struct for sending a single subscription requert
        /// </summary>
        /// <param name="Request">a subscription request of type MarketBookSubscriptionRequest</param>
        public SubscriptionSender(MarketBookSubscriptionRequest Request)
        {
            this.subscriptionRequest = Request;
            this.requestBatch = null;
        }
        /// <summary>
        /// SubscriptionSender struct for sending subscription requests in a batch
        /// </summary>
        /// <param name="RequestBatch">An array of subscription requests</param>
        public SubscriptionSender(MarketBookSubscriptionRequest[] RequestBatch)
        {
            this.requestBatch = RequestBatch;
            this.subscriptionRequest = null;
        }
        /// <summary>
        /// This can be a single or a batch of requests. It Inturn calls the Grid API Client SubscribeForMarketBookUpdates method.
        /// </summary>
        public void Send()
        {
            // Send only uses the single request; a sender built from a batch holds a null request
            // here, so Send does nothing for it.
            if (this.subscriptionRequest == null)
            {
                return;
            }
            string logMessage = "ESPMarketBookSubscriptionManager: Sending subscription request " + subscriptionRequest.RequestId + "|" +
                subscriptionRequest.CcyPair + "|" + subscriptionRequest.Size.ToString() + "|" + subscriptionRequest.MinFillSize.ToString() + "|"
                + subscriptionRequest.DealtCcy + "|" + subscriptionRequest.ViewType;

            if (!string.IsNullOrEmpty(subscriptionRequest.RequestedView))
            {
                logMessage += "|Initiated by: " + subscriptionRequest.RequestedView + "|" + subscriptionRequest.RequestedViewId;
            }
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, logMessage);
            // Processing is set before the grid call so the request already reads as in flight
            // when the client acts on it.
            subscriptionRequest.Processing = true;
            // The grid client takes an array, so the single request is wrapped in a one-element
            // array.
            GridAPIClient.Instance.SubscribeForMarketBookUpdates(new[] { subscriptionRequest });
        }
        /// <summary>
        /// This can be a single or a batch of requests. this method will inturn call the Grid API Client Unsubscribe() method
        /// </summary>
        public void Cancel()
        {
            // Cancel also ignores the batch; a batch sender must use CancelBatch instead.
            if (this.subscriptionRequest == null)
            {
                return;
            }
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "ESPMarketBookSubscriptionManager: Sending subscription cancellation request " + subscriptionRequest.RequestId + "|" +
                subscriptionRequest.CcyPair + "|" + subscriptionRequest.Size.ToString() + "|" + subscriptionRequest.DealtCcy
                 + "|" + subscriptionRequest.ViewType);
            // As in Send, Processing is flagged before the unsubscribe call so the request reads
            // as in flight.
            subscriptionRequest.Processing = true;
            GridAPIClient.Instance.Unsubscribe(new[] { subscriptionRequest });
        }
        /// <summary>
        /// This can be a single or a batch of requests. this method will inturn call the Grid API Client Unsubscribe() method
        /// </summary>
        public void CancelBatch()
        {
            // This is the counterpart of Cancel for batch senders; a single-request sender does
            // nothing here.
            if (this.requestBatch == null)
            {
                return;
            }
            // Every request in the batch is flagged and logged before one Unsubscribe call carries
            // the whole array.
            for (int i = 0; i < this.requestBatch.Length; i++)
            {
                MarketBookSubscriptionRequest subRequest = this.requestBatch[i];
                subRequest.Processing = true;
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "ESPMarketBookSubscriptionManager: Sending subscription cancellation request " + subRequest.RequestId + "|" +
                subRequest.CcyPair + "|" + subRequest.Size.ToString() + "|" + subRequest.DealtCcy
                + "|" + subRequest.ViewType);

            }
            // The grid client gets the caller's own array, not a copy.
            GridAPIClient.Instance.Unsubscribe(this.requestBatch);
        }
    }
}

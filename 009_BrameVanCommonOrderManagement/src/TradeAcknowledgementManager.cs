/*
 * Sends trade acknowledgements through GridAPIClient and resends those that fail. Each outgoing
 * request is kept in a dictionary keyed by trade id until its response arrives. A failed response
 * raises FailedCount on that same object and schedules a resend through the thread pool after
 * RETRY_ATTEMPT_DELAY. InitializePostLogin subscribes to responses and re-enables sending. Clear
 * unsubscribes, drops pending requests and sets disposed, so resends that are already scheduled
 * then do nothing.
 */
namespace BrameVan.Common.OrderManagement
{
    using System.Collections.Generic;
    using System.Threading;

    using BrameVan.Common.GridAPI;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Utils;

    internal class TradeAcknowledgementManager
    {
        private AutoResetEvent autoResetEvent;

        private Dictionary<string, TradeAckRequest> tradeAckRequestDictionary;

        /// <summary>
        /// Checked with "&gt;", so the 41st failure is logged and dropped, giving at most 40
        /// resends after the first send.
        /// </summary>
        private int MAX_RETRY_ATTEMPT = 40;

        /// <summary>
        /// Milliseconds, used as the wait timeout passed to RegisterWaitForSingleObject.
        /// </summary>
        private int RETRY_ATTEMPT_DELAY = 100;

        private bool disposed = false;

        public TradeAcknowledgementManager()
        {
            this.tradeAckRequestDictionary = new Dictionary<string, TradeAckRequest>();
            this.autoResetEvent = new AutoResetEvent(false);
        }

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription across repeated
        /// logins.
        /// </summary>
        public void InitializePostLogin()
        {
            try
            {
                GridAPIClient.Instance.TradeAckResponseReceived -= this.OnTradeAckResponseReceived;
            }
            finally
            {
                GridAPIClient.Instance.TradeAckResponseReceived += this.OnTradeAckResponseReceived;
            }
            this.disposed = false;
        }

        public void Clear()
        {
            GridAPIClient.Instance.TradeAckResponseReceived -= this.OnTradeAckResponseReceived;
            this.tradeAckRequestDictionary.Clear();
            this.disposed = true;
        }

        /// <summary>
        /// An empty or null trade id is ignored. Otherwise a new request with FailedCount 0 is
        /// sent.
        /// </summary>
        public void AcknowledgeTrade(string TradeId)
        {
            if (string.IsNullOrEmpty(TradeId))
            {
                return;
            }

            TradeAckRequest tradeAckRequestObj = new TradeAckRequest();
            tradeAckRequestObj.TradeId = TradeId;
            this.AcknowledgeTrade(tradeAckRequestObj);
        }

        /// <summary>
        /// The pending entry is removed whatever the outcome. A failure for a trade id that is not
        /// pending is ignored, and a success needs no further action.
        /// </summary>
        private void OnTradeAckResponseReceived(object sender, TradeAckResponseEventArgs e)
        {
            if (e == null || string.IsNullOrEmpty(e.TradeId))
            {
                return;
            }

            TradeAckRequest requestObj = null;

            lock (this.tradeAckRequestDictionary)
            {
                if (this.tradeAckRequestDictionary.ContainsKey(e.TradeId))
                {
                    requestObj = this.tradeAckRequestDictionary[e.TradeId];
                    this.tradeAckRequestDictionary.Remove(e.TradeId);
                }
            }

            if (e.Successful)
            {
                return;
            }
            else if (!e.Successful && requestObj != null)
            {
                requestObj.FailedCount += 1;

                if (requestObj.FailedCount > this.MAX_RETRY_ATTEMPT)
                {
                    MessageLogger.Instance.LogMessage("Trade Acknowlegement maximum retry reached for TradeId:" + requestObj.TradeId);
                    return;
                }

                // Try to resend after few delay
                AutoResetEvent SendDelayResetEvent = new AutoResetEvent(false);
                // The event is never set, so the callback runs once, on timeout after the delay,
                // and resends the same request object so that its FailedCount keeps growing.
                ThreadPool.RegisterWaitForSingleObject(SendDelayResetEvent, this.AcknowledgeTrade, requestObj, this.RETRY_ATTEMPT_DELAY, true);
            }
        }

        /// <summary>
        /// Thread-pool callback signature; the timeout flag is ignored.
        /// </summary>
        private void AcknowledgeTrade(object TradeAckRequestObj, bool TimeOut)
        {
            this.AcknowledgeTrade(TradeAckRequestObj);
        }

        /// <summary>
        /// Synchronized locks on the instance. Storing the request before the send lets
        /// OnTradeAckResponseReceived find it when the response arrives, and the disposed check
        /// cancels resends after Clear.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void AcknowledgeTrade(object State)
        {
            if (disposed)
            {
                return;
            }

            TradeAckRequest requestObj = State as TradeAckRequest;
            if (requestObj == null)
            {
                return;
            }

            lock (this.tradeAckRequestDictionary)
            {
                this.tradeAckRequestDictionary[requestObj.TradeId] = requestObj;
            }

            GridAPIClient.Instance.AcknowledgeTrade(requestObj.TradeId);
        }
    }
}

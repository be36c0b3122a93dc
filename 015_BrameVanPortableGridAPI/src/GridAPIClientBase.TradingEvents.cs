using System;
using System.Threading;
using Newtonsoft.Json;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Derives an abstract base class from the IGridAPIClient Interface.
    /// </summary>
    public abstract partial class GridAPIClientBase : IGridAPIClient
    {
        /// <summary>
        /// A trade tick unsubscription response has been received.
        /// </summary>
        public event TradeTickSubscriptionResponseEventHandler TradeTickUnSubscriptionResponseReceived
        {
            // Every event below uses custom accessors over its own backing field, so subscribing
            // and unsubscribing go through the atomic helpers instead of the compiler-generated
            // accessors. Each event must keep a distinct field, or handlers would be shared
            // between events.
            add { AddHandler(ref n, value); }
            remove { RemoveHandler(ref n, value); }
        }

        /// <summary>
        /// A trade tick update has been received.
        /// </summary>
        public event TradeTickUpdateEventHandler TradeTickUpdateReceived
        {
            add { AddHandler(ref o, value); }
            remove { RemoveHandler(ref o, value); }
        }

        /// <summary>
        /// A FX benchmark price subscription response has been received.
        /// </summary>
        public event FXBenchmarkPriceSubscriptionResponseEventHandler FXBenchmarkPriceSubscriptionResponseReceived
        {
            add { AddHandler(ref p, value); }
            remove { RemoveHandler(ref p, value); }
        }

        /// <summary>
        /// A FX benchmark price update has been received.
        /// </summary>
        public event FXBenchmarkPriceUpdateEventHandler FXBenchmarkPriceUpdateReceived
        {
            add { AddHandler(ref q, value); }
            remove { RemoveHandler(ref q, value); }
        }

        /// <summary>
        /// A position subscription response has been received.
        /// </summary>
        public event PositionSubscriptionResponseEventHandler PositionSubscriptionResponseReceived
        {
            add { AddHandler(ref r, value); }
            remove { RemoveHandler(ref r, value); }
        }

        /// <summary>
        /// A position unsubscription response has been received.
        /// </summary>
        public event PositionSubscriptionResponseEventHandler PositionUnSubscriptionResponseReceived
        {
            add { AddHandler(ref s, value); }
            remove { RemoveHandler(ref s, value); }
        }

        /// <summary>
        /// A positions update response has been received.
        /// </summary>
        public event PositionsUpdateEventHandler PositionsUpdateReceived
        {
            add { AddHandler(ref t, value); }
            remove { RemoveHandler(ref t, value); }
        }

        /// <summary>
        /// An order book update response has been received.
        /// </summary>
        public event OrderBookUpdateEventHandler OrderBookUpdateReceived
        {
            add { AddHandler(ref u, value); }
            remove { RemoveHandler(ref u, value); }
        }

        /// <summary>
        /// A chief dealer notification has been received.
        /// </summary>
        public event ChiefDealerNotificationEventHandler ChiefDealerNotificationsReceived
        {
            add { AddHandler(ref v, value); }
            remove { RemoveHandler(ref v, value); }
        }

        /// <summary>
        /// A trade cancellation has been received.
        /// </summary>
        public event TradeUpdateEventHandler TradeCancellationsReceived
        {
            // Shares TradeUpdateEventHandler with TradeAmendmentReceived and
            // PendingTradesReceived, but keeps its own field so each event has a separate handler
            // list.
            add { AddHandler(ref w, value); }
            remove { RemoveHandler(ref w, value); }
        }

        /// <summary>
        /// A trade amendment has been received.
        /// </summary>
        public event TradeUpdateEventHandler TradeAmendmentReceived
        {
            add { AddHandler(ref x, value); }
            remove { RemoveHandler(ref x, value); }
        }

        /// <summary>
        /// An account details update has been received.
        /// </summary>
        public event AccountDetailsUpdateEventHandler AccountDetailsUpdateReceived
        {
            add { AddHandler(ref y, value); }
            remove { RemoveHandler(ref y, value); }
        }

        /// <summary>
        /// A swap points subscription response has been received.
        /// </summary>
        public event SwapPointsSubscriptionResponseEventHandler SwapPointsSubscriptionResponseReceived
        {
            add { AddHandler(ref z, value); }
            remove { RemoveHandler(ref z, value); }
        }

        /// <summary>
        /// A swap points update has been received.
        /// </summary>
        public event SwapPointsUpdateEventHandler SwapPointsUpdateReceived
        {
            add { AddHandler(ref aa, value); }
            remove { RemoveHandler(ref aa, value); }
        }

        /// <summary>
        /// An order submission ack has been received.
        /// </summary>
        public event OrderSubmissionAckEventHandler OrderSubmissionAcknowledged
        {
            add { AddHandler(ref ab, value); }
            remove { RemoveHandler(ref ab, value); }
        }

        /// <summary>
        /// An order batch submission ack has been received.
        /// </summary>
        public event OrderBatchSubmissionAckEventHandler OrderBatchSubmissionAcknowledged
        {
            add { AddHandler(ref ac, value); }
            remove { RemoveHandler(ref ac, value); }
        }

        /// <summary>
        /// An order update has been received.
        /// </summary>
        public event OrderUpdateEventHandler OrderUpdateReceived
        {
            add { AddHandler(ref ad, value); }
            remove { RemoveHandler(ref ad, value); }
        }

        /// <summary>
        /// A pending trade update has been received.
        /// </summary>
        public event TradeUpdateEventHandler PendingTradesReceived
        {
            add { AddHandler(ref ae, value); }
            remove { RemoveHandler(ref ae, value); }
        }

        /// <summary>
        /// An active orders query response has been received.
        /// </summary>
        public event ActiveOrderQueryEventHandler ActiveOrdersReceived
        {
            add { AddHandler(ref af, value); }
            remove { RemoveHandler(ref af, value); }
        }

        /// <summary>
        /// A trade history download response has been received.
        /// </summary>
        public event TradeHistoryDownloadEventHandler TradeHistoryDownloaded
        {
            add { AddHandler(ref ag, value); }
            remove { RemoveHandler(ref ag, value); }
        }

        /// <summary>
        /// An order cancellation ack has been received.
        /// </summary>
        public event OrderCancellationAckEventHandler OrderCancellationAcknowledged
        {
            add { AddHandler(ref ah, value); }
            remove { RemoveHandler(ref ah, value); }
        }

        /// <summary>
        /// An order batch cancellation ack has been received.
        /// </summary>
        public event OrderBatchCancellationAckEventHandler OrderBatchCancellationAcknowledged
        {
            add { AddHandler(ref ai, value); }
            remove { RemoveHandler(ref ai, value); }
        }

        /// <summary>
        /// A suspend order ack has been received.
        /// </summary>
        public event SuspendResumeOrderAckEventHandler SuspendOrderRequestAcknowledged
        {
            add { AddHandler(ref aj, value); }
            remove { RemoveHandler(ref aj, value); }
        }

        /// <summary>
        /// A resume order ack has been received.
        /// </summary>
        public event SuspendResumeOrderAckEventHandler ResumeOrderRequestAcknowledged
        {
            add { AddHandler(ref ak, value); }
            remove { RemoveHandler(ref ak, value); }
        }

        /// <summary>
        /// An order amendment ack has been received.
        /// </summary>
        public event OrderAmendmentAckEventHandler OrderAmendmentRequestAcknowledged
        {
            add { AddHandler(ref al, value); }
            remove { RemoveHandler(ref al, value); }
        }

        /// <summary>
        /// An trade ack has been received.
        /// </summary>
        public event TradeAckEventHandler TradeAckResponseReceived
        {
            add { AddHandler(ref am, value); }
            remove { RemoveHandler(ref am, value); }
        }

        /// <summary>
        /// A RFS price request ack has been received.
        /// </summary>
        public event RFSResponseEventHandler RFSPriceRequestAcknowledged
        {
            // The three RFS acknowledgement events share one handler type but not one field; keep
            // them apart when adding new RFS events.
            add { AddHandler(ref an, value); }
            remove { RemoveHandler(ref an, value); }
        }

        /// <summary>
        /// A RFS trade request ack has been received.
        /// </summary>
        public event RFSResponseEventHandler RFSTradeRequestAcknowledged
        {
            add { AddHandler(ref ao, value); }
            remove { RemoveHandler(ref ao, value); }
        }

        /// <summary>
        /// A RFS price cancellation ack has been received.
        /// </summary>
        public event RFSResponseEventHandler RFSPriceCancellationAcknowledged
        {
            add { AddHandler(ref ap, value); }
            remove { RemoveHandler(ref ap, value); }
        }

        /// <summary>
        /// A RFS price update has been received.
        /// </summary>
        public event RFSPriceUpdateEventHandler RFSPriceUpdateReceived
        {
            add { AddHandler(ref aq, value); }
            remove { RemoveHandler(ref aq, value); }
        }

        /// <summary>
        /// Atomically adds a handler to the given delegate field.
        /// </summary>
        private static void AddHandler<T>(ref T field, T value) where T : class
        {
            // Reads the field once before the loop; later rounds take the fresh value returned by
            // CompareExchange instead of reading the field again.
            T current = field;
            T previous;
            do
            {
                previous = current;
                // Delegate.Combine returns a new delegate and never changes previous, so readers
                // that already hold the old list keep a consistent snapshot. Combining with a null
                // field yields value itself, and combining with a null value yields previous
                // unchanged.
                T combined = (T)(object)Delegate.Combine((Delegate)(object)previous, (Delegate)(object)value);
                // CompareExchange returns what the field held before the call; that equals
                // previous exactly when this thread's store took effect.
                current = Interlocked.CompareExchange(ref field, combined, previous);
            } while ((object)current != (object)previous);
        }

        /// <summary>
        /// Atomically removes a handler from the given delegate field.
        /// </summary>
        private static void RemoveHandler<T>(ref T field, T value) where T : class
        {
            T current = field;
            T previous;
            do
            {
                previous = current;
                // Delegate.Remove takes out the last occurrence of value's invocation list and
                // returns previous unchanged when value is not present. When the last handler is
                // removed it returns null, so the field goes back to null rather than to an empty
                // delegate.
                T remaining = (T)(object)Delegate.Remove((Delegate)(object)previous, (Delegate)(object)value);
                // The comparison in the loop condition is by reference, so a different delegate
                // with an equal invocation list still counts as a change made by another thread
                // and forces a retry.
                current = Interlocked.CompareExchange(ref field, remaining, previous);
            } while ((object)current != (object)previous);
        }
    }
}

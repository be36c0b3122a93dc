/*
 * Declares the client's RFS, trade and value date, order, alert, risk warehouse, session
 * disconnection, market-maker, manual RFQ, log upload and WebSocket events with explicit add and
 * remove accessors, each passing its delegate field by reference to one of two generic helpers.
 * The helpers update that field with a compare-exchange retry loop instead of a lock, so handlers
 * can be subscribed and unsubscribed from several threads at once without one change overwriting
 * another. A protected PollingType property stores the polling mode and calls
 * UpdateWebSocketStateInSessionManager only when the stored value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Threading;


using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Base class for grid APi client
    /// </summary>
    public abstract partial class GridAPIClientBase : IGridAPIClient
    {
        #region Events
        /// <summary>
        /// Every event in this region has the same shape: add and remove never assign the field
        /// directly but go through CombineEventHandler and RemoveEventHandler, so a subscription
        /// racing with another subscription or removal on a different thread is retried rather than
        /// lost.
        /// </summary>
        public event RFSTradeNotificationEventHandler RFSTradeNotificationReceived
        {
            add { CombineEventHandler(ref this.ar, value); }
            remove { RemoveEventHandler(ref this.ar, value); }
        }

        public event RFSRequestStateEventHandler RFSRequestStateUpdated
        {
            add { CombineEventHandler(ref this.at, value); }
            remove { RemoveEventHandler(ref this.at, value); }
        }

        public event TradeDateUpdateEventHandler TradeDateChanged
        {
            add { CombineEventHandler(ref this.au, value); }
            remove { RemoveEventHandler(ref this.au, value); }
        }

        public event ValueDateUpdateEventHandler ValueDateUpdateReceived
        {
            add { CombineEventHandler(ref this.av, value); }
            remove { RemoveEventHandler(ref this.av, value); }
        }

        public event OrderExecutionChangedEventHandler OrderExecutionChanged
        {
            add { CombineEventHandler(ref this.aw, value); }
            remove { RemoveEventHandler(ref this.aw, value); }
        }

        public event BroadcastAlertMessageEventHandler BroadcastAlertMessageReceived
        {
            add { CombineEventHandler(ref this.ax, value); }
            remove { RemoveEventHandler(ref this.ax, value); }
        }

        public event RiskWarehouseSettingsEventHandler RiskWarehouseSettingsReceived
        {
            add { CombineEventHandler(ref this.ay, value); }
            remove { RemoveEventHandler(ref this.ay, value); }
        }

        public event RiskPolicyRulesEventHandler RiskPolicyRulesReceived
        {
            add { CombineEventHandler(ref this.az, value); }
            remove { RemoveEventHandler(ref this.az, value); }
        }

        public event RiskWarehouseDataUpdatesEventHandler RiskWarehouseDataUpdatesReceived
        {
            add { CombineEventHandler(ref this.ba, value); }
            remove { RemoveEventHandler(ref this.ba, value); }
        }

        /// <summary>
        /// Uses the generic EventHandler of its args type instead of a dedicated delegate type; the
        /// helpers infer T from the field, so the accessors are unchanged.
        /// </summary>
        public event EventHandler<RiskWarehouseRiskModeUpdateEventArgs> RiskWarehousePolicyRiskModeUpdateAcknowledged
        {
            add { CombineEventHandler(ref this.bb, value); }
            remove { RemoveEventHandler(ref this.bb, value); }
        }

        /// <summary>
        /// Plain EventHandler events like this one go through the same helpers as the typed ones,
        /// since any delegate type satisfies the helpers' cast.
        /// </summary>
        public event EventHandler PrimaryServerDisconnected
        {
            add { CombineEventHandler(ref this.bc, value); }
            remove { RemoveEventHandler(ref this.bc, value); }
        }

        public event EventHandler MarketMakerSessionDisconnected
        {
            add { CombineEventHandler(ref this.bd, value); }
            remove { RemoveEventHandler(ref this.bd, value); }
        }

        public event EventHandler SecondaryServerDisconnected
        {
            add { CombineEventHandler(ref this.be, value); }
            remove { RemoveEventHandler(ref this.be, value); }
        }

        public event SessionDisconnectionEventHandler SessionDisconnected
        {
            add { CombineEventHandler(ref this.bf, value); }
            remove { RemoveEventHandler(ref this.bf, value); }
        }

        public event ResponseEventHandler MarketMakerSubscriptionResponseReceived
        {
            add { CombineEventHandler(ref this.bg, value); }
            remove { RemoveEventHandler(ref this.bg, value); }
        }

        public event MarketMakerCorePriceUpdateEventHandler MarketMakerCorePriceUpdatesReceived
        {
            add { CombineEventHandler(ref this.bh, value); }
            remove { RemoveEventHandler(ref this.bh, value); }
        }

        public event MarketMakerTierPricesEventHandler MarketMakerTierPricesReceived
        {
            add { CombineEventHandler(ref this.bi, value); }
            remove { RemoveEventHandler(ref this.bi, value); }
        }

        public event MarketMakerCcyPairUpdateEventHandler MarketMakerCcyPairUpdatesReceived
        {
            add { CombineEventHandler(ref this.bj, value); }
            remove { RemoveEventHandler(ref this.bj, value); }
        }

        public event MarketMakerProviderDataUpdateEventHandler MarketMakerProviderDataUpdatesReceived
        {
            add { CombineEventHandler(ref this.bk, value); }
            remove { RemoveEventHandler(ref this.bk, value); }
        }

        public event MarketMakerCorePriceSettingsUpdateEventHandler MarketMakerCorePriceSettingsUpdateReceived
        {
            add { CombineEventHandler(ref this.bl, value); }
            remove { RemoveEventHandler(ref this.bl, value); }
        }

        public event MarketMakerTieredPricesUpdateEventHandler MarketMakerTieredPricesUpdateReceived
        {
            add { CombineEventHandler(ref this.bm, value); }
            remove { RemoveEventHandler(ref this.bm, value); }
        }

        public event MarketMakerCustomerSpreadsUpdateEventHandler MarketMakerCustomerSpreadsUpdateReceived
        {
            add { CombineEventHandler(ref this.bn, value); }
            remove { RemoveEventHandler(ref this.bn, value); }
        }

        public event MarketMakerChannelUpdateEventHandler MarketMakerChannelUpdateReceived
        {
            add { CombineEventHandler(ref this.bo, value); }
            remove { RemoveEventHandler(ref this.bo, value); }
        }

        public event ManualRFQUpdateEventHandler ManualRFQUpdatesReceived
        {
            add { CombineEventHandler(ref this.bp, value); }
            remove { RemoveEventHandler(ref this.bp, value); }
        }

        public event ResponseEventHandler ManualRFQSubscriptionResponseReceived
        {
            add { CombineEventHandler(ref this.bq, value); }
            remove { RemoveEventHandler(ref this.bq, value); }
        }

        public event MRFQResponseEventHandler ManualRFQBeginQuoteEditResponseReceived
        {
            add { CombineEventHandler(ref this.br, value); }
            remove { RemoveEventHandler(ref this.br, value); }
        }

        public event MRFQActiveRequestsResponseEventHandler ManualRFQActiveRequestsReceived
        {
            add { CombineEventHandler(ref this.bs, value); }
            remove { RemoveEventHandler(ref this.bs, value); }
        }

        public event EventHandler LogUploadRequested
        {
            add { CombineEventHandler(ref this.bt, value); }
            remove { RemoveEventHandler(ref this.bt, value); }
        }

        public event EventHandler WebSocketDisonnected
        {
            add { CombineEventHandler(ref this.bu, value); }
            remove { RemoveEventHandler(ref this.bu, value); }
        }
        #endregion

        /// <summary>
        /// Protected, so only this class and derived clients can change the mode; reading it has no
        /// side effects.
        /// </summary>
        protected PollingTypes PollingType
        {
            get
            {
                return this.pollingType;
            }
            set
            {
                // Assigning the mode it already holds returns without notifying the session
                // manager, so repeated assignments of the same mode cause at most one update.
                if (this.pollingType != value)
                {
                    this.pollingType = value;
                    // Runs after the field is written, so anything this update reads through
                    // PollingType sees the new mode.
                    this.UpdateWebSocketStateInSessionManager();
                }
            }
        }

        /// <summary>
        /// Adds value to the delegate held in handlerField without taking a lock. Delegates are
        /// immutable, so Delegate.Combine builds a new invocation list and the field is swapped
        /// only if it still holds the list that new one was built from. T is cast through object
        /// because generic code cannot convert T to Delegate directly; a T that is not a delegate
        /// type would throw at that cast at run time.
        /// </summary>
        private static void CombineEventHandler<T>(ref T handlerField, T value) where T : class
        {
            // Read once up front; later iterations reuse the value CompareExchange returned
            // instead of reading the field again.
            T current = handlerField;
            T original;
            do
            {
                original = current;
                // Delegate.Combine treats null as an empty list: with no current handlers the
                // result is just value, and combining with a null value leaves the list as it was.
                T combined = (T)(object)Delegate.Combine((Delegate)(object)original, (Delegate)(object)value);
                // CompareExchange stores combined only if the field still equals original, and
                // returns what the field held before. Example: the field holds A and two threads
                // add B and C; both build from A, one stores A+B, the other gets back A+B instead
                // of A, loops, and stores A+B+C.
                current = Interlocked.CompareExchange(ref handlerField, combined, original);
            }
            while ((object)current != (object)original);
        }

        /// <summary>
        /// Counterpart of CombineEventHandler for unsubscribing, with the same retry loop and the
        /// same cast rules.
        /// </summary>
        private static void RemoveEventHandler<T>(ref T handlerField, T value) where T : class
        {
            T current = handlerField;
            T original;
            do
            {
                original = current;
                // Delegate.Remove drops the last occurrence of value's invocation list; if value
                // was never added the original comes back unchanged, and removing the only handler
                // yields null, leaving the event with no subscribers.
                T remaining = (T)(object)Delegate.Remove((Delegate)(object)original, (Delegate)(object)value);
                // A failed exchange means another thread changed the list in between, so the
                // removal is recomputed from that newer list rather than undoing the other
                // thread's change.
                current = Interlocked.CompareExchange(ref handlerField, remaining, original);
            }
            while ((object)current != (object)original);
        }
    }
}

/*
 * Hands batches of typed messages from producer threads to a single consumer loop that forwards
 * them to a GridAPIClientBase. Publish adds a dictionary keyed by AsyncMessageTypes to
 * messageQueue under a lock and sets autoResetEvent. PublishMessage never returns: on each pass it
 * dequeues one dictionary, sorts its entries into typed locals, and then calls the matching client
 * method for each non-null local outside the lock. The queue and the event are the only shared
 * state. Neither is created in this class, so a derived type must assign both before either method
 * runs.
 */
using System.Collections.Generic;
using System.Threading;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public abstract class AsyncMessagePublisher
    {
        // Start of Fields
        protected GridAPIClientBase gridAPIClient;

        /// <summary>
        /// Publish sets this event, and PublishMessage waits on it only when the queue looked empty
        /// after a pass. Because it is an auto-reset event, a Set that arrives while nobody waits
        /// stays pending and releases the next WaitOne, so a message queued just before the wait is
        /// not missed.
        /// </summary>
        protected AutoResetEvent autoResetEvent;
        /// <summary>
        /// Holds IDictionary&lt;AsyncMessageTypes, object&gt; entries typed as object. The queue is
        /// also the lock object for both producer and consumer, so every Enqueue and Dequeue must
        /// happen inside lock(messageQueue).
        /// </summary>
        protected Queue<object> messageQueue;
        // End of Fields

        // Start of Constructors
        public AsyncMessagePublisher(GridAPIClientBase GridAPIClientObj)
        {
            // The client receives every dispatched message on the thread running PublishMessage,
            // not on the thread that called Publish.
            this.gridAPIClient = GridAPIClientObj;
        }
        // End of Constructors

        // Start of Public Methods
        /// <summary>
        /// Used to append the given message to the messageQueue
        /// </summary>
        /// <param name="NewMessage"></param>
        public void Publish(IDictionary<AsyncMessageTypes, object> NewMessage)
        {
            // Locking the queue keeps this Enqueue from racing the Dequeue in PublishMessage,
            // since Queue<T> has no internal synchronisation of its own.
            lock (messageQueue)
            {
                // One call enqueues one dictionary, which may carry several message types at once;
                // all of them are dispatched together in a single pass of the consumer loop.
                this.messageQueue.Enqueue(NewMessage);
            }

            // Set comes after the lock is released, so the woken consumer can take the lock at
            // once. Several Publish calls made before the consumer wakes collapse into one signal.
            // That is enough, because the loop keeps draining while the queue count is non-zero.
            this.autoResetEvent.Set();
        }
        // End of Public Methods

        // Start of Private Methods
        /// <summary>
        /// Invokes the corresponding methods in the GridAPIClientBase based on the message type
        /// </summary>
        protected void PublishMessage()
        {
            // queCount holds the queue length seen after a dispatch pass. A value of zero, which
            // includes the case after an exception, sends the loop to WaitOne.
            int queCount;
            IDictionary<AsyncMessageTypes, object> queMessages;
            // There is one local per message type, and each pass fills only those whose key
            // appears in the dequeued dictionary.
            List<MarketBookSubscriptionResponse> marketBookSubscriptionResponseList;
            List<ESPQuoteBook> marketDataUpdates;
            List<TradeTickMessage> tradeTickCollection;
            Dictionary<string, FXBenchmarkPrice> FXMidRateUpdate;
            Dictionary<string, FXBenchmarkPrice> GMRMidRateUpdate;
            List<OrderBase> orderUpdates;
            List<RFSQuoteBook> RFSPriceUpdates;
            List<Trade> RFSTradeNotifications;
            List<RFSRequestStateUpdate> RFSRequestUpdates;
            List<PositionMessage> Positions;
            List<OrderBookUpdateData> OrderBookUpdates;
            List<SwapPointsUpdateData> SwapPointUpdates;
            List<AccountDetailsData> AccountDetailsUpdates;
            List<Trade> pendingTrades;
            List<Trade> tradeHistory;
            ChiefDealerMessages chiefDealerNotifications;
            List<NotificationMessage> notificationMessages;
            List<MarketMakerCorePrices> mmCorePrices;
            List<MarketMakerTierPriceCollection> mmTierPrices;
            List<string> mmSubscribedCPs;
            Dictionary<string, List<MarketMakerProviderData>> mmProviders;
            Dictionary<string, MarketMakerCorePriceSettings> mmCPSettings;
            Dictionary<string, MarketMakerCoreTieredPricesSettings> mmTieredSettings;
            Dictionary<string, MarketMakerCustomerSpreads> mmCustSpreadDataList;
            Dictionary<string, MarketMakerChannelSettings> mmChannelStateList;
            TradeHistoryDownloadAsyncResponse AsyncTradeHistoryResponse;
            SessionDisconnectionEventArgs sessionDisconnectionEventArgs;
            List<ManualRFQRequest> manualRFQRequestList;

            // The loop has no exit, so the caller must give this method a thread of its own.
            while (true)
            {
                queCount = 0;
                try
                {
                    #region initialise and reset variables
                    // Every local is cleared at the top of each pass. A message only sets the
                    // types it contains, so without this reset, values from the previous message
                    // would be dispatched again.
                    marketBookSubscriptionResponseList = null;
                    marketDataUpdates = null;
                    tradeTickCollection = null;
                    // These two start as empty dictionaries rather than null. As a result, both
                    // mid-rate calls below run on every pass, with an empty dictionary when the
                    // dequeued message had no such entry or when nothing was dequeued.
                    FXMidRateUpdate = new Dictionary<string, FXBenchmarkPrice>();
                    GMRMidRateUpdate = new Dictionary<string, FXBenchmarkPrice>();
                    orderUpdates = null;
                    RFSPriceUpdates = null;
                    RFSTradeNotifications = null;
                    RFSRequestUpdates = null;
                    Positions = null;
                    OrderBookUpdates = null;
                    SwapPointUpdates = null;
                    AccountDetailsUpdates = null;
                    pendingTrades = null;
                    tradeHistory = null;
                    chiefDealerNotifications = null;
                    notificationMessages = null;
                    mmCorePrices = null;
                    mmTierPrices = null;
                    mmSubscribedCPs = null;
                    mmProviders = null;
                    mmCPSettings = null;
                    mmTieredSettings = null;
                    mmCustSpreadDataList = null;
                    mmChannelStateList = null;
                    AsyncTradeHistoryResponse = null;
                    sessionDisconnectionEventArgs = null;
                    manualRFQRequestList = null;
                    #endregion

                    // The lock covers only the dequeue and the sorting step. The client calls
                    // below run after it is released, so Publish callers are not blocked while
                    // handlers work.
                    lock (messageQueue)
                    {
                        // If the queue is empty, for example after a wake with nothing left,
                        // nothing is dequeued and every local except the two mid-rate dictionaries
                        // stays null.
                        if (messageQueue.Count > 0)
                        {
                            // If the dequeued item is not this dictionary type, the cast throws
                            // InvalidCastException. The catch below logs it, and the item is gone
                            // because it was already dequeued.
                            queMessages = (IDictionary<AsyncMessageTypes, object>)messageQueue.Dequeue();
                            // Keys are read in dictionary order, but they only fill locals. The
                            // order of client calls is fixed by the if blocks below, not by key
                            // order.
                            foreach (AsyncMessageTypes messageType in queMessages.Keys)
                            {
                                // A key with no matching case is ignored without any log.
                                switch (messageType)
                                {
                                    case AsyncMessageTypes.MarketBookSubscriptionResponses:
                                        // The as cast yields null when the value has another type.
                                        // A null local then skips its client call rather than
                                        // throwing.
                                        marketBookSubscriptionResponseList = queMessages[messageType] as List<MarketBookSubscriptionResponse>;
                                        break;

                                    case AsyncMessageTypes.MarketDataUpdates:
                                        marketDataUpdates = queMessages[messageType] as List<ESPQuoteBook>;
                                        break;

                                    case AsyncMessageTypes.TradeTicks:
                                        tradeTickCollection = queMessages[messageType] as List<TradeTickMessage>;
                                        break;

                                    case AsyncMessageTypes.FXBMidRateUpdates:
                                        FXMidRateUpdate = queMessages[messageType] as Dictionary<string, FXBenchmarkPrice>;
                                        break;

                                    case AsyncMessageTypes.GMRMidRateUpdates:
                                        GMRMidRateUpdate = queMessages[messageType] as Dictionary<string, FXBenchmarkPrice>;
                                        break;

                                    case AsyncMessageTypes.OrderUpdates:
                                        orderUpdates = queMessages[messageType] as List<OrderBase>;
                                        break;

                                    case AsyncMessageTypes.RFSPriceUpdates:
                                        RFSPriceUpdates = queMessages[messageType] as List<RFSQuoteBook>;
                                        break;

                                    case AsyncMessageTypes.RFSTradeNotifications:
                                        RFSTradeNotifications = queMessages[messageType] as List<Trade>;
                                        break;

                                    case AsyncMessageTypes.RFSRequestStateUpdates:
                                        RFSRequestUpdates = queMessages[messageType] as List<RFSRequestStateUpdate>;
                                        break;

                                    case AsyncMessageTypes.PositionUpdates:
                                        // Indexing with the constant uses the same key as
                                        // messageType here, because this case matches only that
                                        // value.
                                        Positions = queMessages[AsyncMessageTypes.PositionUpdates] as List<PositionMessage>;
                                        break;

                                    case AsyncMessageTypes.OrderBookUpdates:
                                        OrderBookUpdates = queMessages[AsyncMessageTypes.OrderBookUpdates] as List<OrderBookUpdateData>;
                                        break;

                                    case AsyncMessageTypes.SwapPointUpdates:
                                        SwapPointUpdates = queMessages[AsyncMessageTypes.SwapPointUpdates] as List<SwapPointsUpdateData>;
                                        break;

                                    case AsyncMessageTypes.AccountDetails:
                                        AccountDetailsUpdates = queMessages[AsyncMessageTypes.AccountDetails] as List<AccountDetailsData>;
                                        break;

                                    case AsyncMessageTypes.PendingTrades:
                                        pendingTrades = queMessages[messageType] as List<Trade>;
                                        break;

                                    case AsyncMessageTypes.TradeHistory:
                                        tradeHistory = queMessages[messageType] as List<Trade>;
                                        break;

                                    case AsyncMessageTypes.ChiefDealerNotifications:
                                        chiefDealerNotifications = queMessages[messageType] as ChiefDealerMessages;
                                        break;

                                    case AsyncMessageTypes.NotificationMessages:
                                        notificationMessages = queMessages[messageType] as List<NotificationMessage>;
                                        break;

                                    case AsyncMessageTypes.MarketMakerCorePrices:
                                        mmCorePrices = queMessages[messageType] as List<MarketMakerCorePrices>;
                                        break;

                                    case AsyncMessageTypes.MarketMakerTierPrices:
                                        mmTierPrices = queMessages[messageType] as List<MarketMakerTierPriceCollection>;
                                        break;

                                    case AsyncMessageTypes.MarketMakerCcPairUpdates:
                                        mmSubscribedCPs = queMessages[messageType] as List<string>;
                                        break;

                                    case AsyncMessageTypes.MarketMakerProviderUpdates:
                                        mmProviders = queMessages[messageType] as Dictionary<string, List<MarketMakerProviderData>>;
                                        break;

                                    case AsyncMessageTypes.MarketMakerCorePriceSettingsUpdates:
                                        mmCPSettings = queMessages[messageType] as Dictionary<string, MarketMakerCorePriceSettings>;
                                        break;

                                    case AsyncMessageTypes.MarketMakerTieredPricesUpdates:
                                        mmTieredSettings = queMessages[messageType] as Dictionary<string, MarketMakerCoreTieredPricesSettings>;
                                        break;

                                    case AsyncMessageTypes.MarketMakerCustomerSpreadsUpdates:
                                        mmCustSpreadDataList = queMessages[messageType] as Dictionary<string, MarketMakerCustomerSpreads>;
                                        break;

                                    case AsyncMessageTypes.MarketMakerChannelStatesUpdates:
                                        mmChannelStateList = queMessages[messageType] as Dictionary<string, MarketMakerChannelSettings>;
                                        break;

                                    case AsyncMessageTypes.TradeHistoryAsyncNotification:
                                        AsyncTradeHistoryResponse = queMessages[messageType] as TradeHistoryDownloadAsyncResponse;
                                        break;

                                    case AsyncMessageTypes.SessionDisconnection:
                                        sessionDisconnectionEventArgs = queMessages[messageType] as SessionDisconnectionEventArgs;
                                        break;

                                    case AsyncMessageTypes.ManualRFQUpdates:
                                        manualRFQRequestList = queMessages[messageType] as List<ManualRFQRequest>;
                                        break;
                                }
                            }
                        }
                    }

                    //Invoke the corresponding methods based on the message type
                    if (marketBookSubscriptionResponseList != null)
                    {
                        // ToArray hands the client a new array, separate from the list held in the
                        // message.
                        gridAPIClient.PublishMarketBookSubscriptionResponses(marketBookSubscriptionResponseList.ToArray());
                    }

                    if (marketDataUpdates != null)
                    {
                        gridAPIClient.PublishMarketBookUdates(marketDataUpdates);
                    }

                    if (tradeTickCollection != null)
                    {
                        gridAPIClient.PublishTradeTickMessages(tradeTickCollection.ToArray());
                    }

                    if (FXMidRateUpdate != null)
                    {
                        // The FX and GMR benchmark dictionaries go through the same client method,
                        // FX first and then GMR, so the method called does not tell the two
                        // sources apart.
                        gridAPIClient.PublishFXBenchmarkMidRates(FXMidRateUpdate);
                    }

                    if (GMRMidRateUpdate != null)
                    {
                        gridAPIClient.PublishFXBenchmarkMidRates(GMRMidRateUpdate);
                    }

                    if (orderUpdates != null)
                    {
                        // Within one pass, order updates are delivered before swap points, account
                        // details and the RFS messages.
                        gridAPIClient.PublishOrderUpdateMessages(orderUpdates);
                    }

                    if (SwapPointUpdates != null)
                    {
                        gridAPIClient.PublishSwapPointsUpdates(SwapPointUpdates);
                    }

                    if (AccountDetailsUpdates != null)
                    {
                        gridAPIClient.PublishAccountDetailsUpdates(AccountDetailsUpdates);
                    }

                    if (RFSPriceUpdates != null)
                    {
                        gridAPIClient.PublishRFSPriceUpdates(RFSPriceUpdates);
                    }

                    if (RFSTradeNotifications != null)
                    {
                        gridAPIClient.PublishRFSTradeNotifications(RFSTradeNotifications);
                    }

                    if (RFSRequestUpdates != null)
                    {
                        gridAPIClient.PublishRFSRequestStateUpdateMessages(RFSRequestUpdates);
                    }

                    if (Positions != null)
                    {
                        gridAPIClient.PublishPositionUpdates(Positions);
                    }

                    if (OrderBookUpdates != null)
                    {
                        gridAPIClient.PublishOrderBookUpdates(OrderBookUpdates);
                    }

                    if (pendingTrades != null)
                    {
                        gridAPIClient.PublishPendingTrades(pendingTrades);
                    }

                    if (tradeHistory != null)
                    {
                        gridAPIClient.PublishTradeHistory(tradeHistory);
                    }

                    if (chiefDealerNotifications != null)
                    {
                        // This is a single ChiefDealerMessages object rather than a list, so it is
                        // passed on as it is.
                        gridAPIClient.PublishChiefDealerNotifications(chiefDealerNotifications);
                    }

                    if (notificationMessages != null)
                    {
                        gridAPIClient.PublishNotificationMessages(notificationMessages);
                    }

                    if (mmCorePrices != null)
                    {
                        gridAPIClient.PublishMarketMakerCorePrices(mmCorePrices);
                    }

                    if (mmTierPrices != null)
                    {
                        gridAPIClient.PublishMarketMakerTierPrices(mmTierPrices);
                    }

                    if (mmSubscribedCPs != null)
                    {
                        gridAPIClient.PublishMarketMakerCcyPairUpdates(mmSubscribedCPs);
                    }

                    if (mmCPSettings != null)
                    {
                        gridAPIClient.PublishMarketMakerCorePriceSettingsUpdates(mmCPSettings);
                    }

                    if (mmTieredSettings != null)
                    {
                        gridAPIClient.PublishMarketMakerTieredPricesUpdates(mmTieredSettings);
                    }

                    if (mmCustSpreadDataList != null)
                    {
                        gridAPIClient.PublishMarketMakerCustomerSpreadUpdates(mmCustSpreadDataList);
                    }

                    if (mmChannelStateList != null)
                    {
                        gridAPIClient.PublishMarketMakerChannelStateUpdates(mmChannelStateList);
                    }

                    if (mmProviders != null)
                    {
                        gridAPIClient.PublishMarketMakerProviderDataUpdates(mmProviders);
                    }

                    if(AsyncTradeHistoryResponse != null)
                    {
                        // A trade history download response goes to a Handle method rather than a
                        // Publish method.
                        gridAPIClient.HandleTradeHistoryDownloadAsyncResponse(AsyncTradeHistoryResponse);
                    }
                    
                    if(sessionDisconnectionEventArgs != null)
                    {
                        // The disconnection notice comes after every data type carried in the same
                        // message, so handlers see those updates first.
                        gridAPIClient.NotifySessionDisconnection(sessionDisconnectionEventArgs);
                    }

                    if (manualRFQRequestList != null)
                    {
                        gridAPIClient.PublishManualRFQUpdates(manualRFQRequestList);
                    }
                    // Reading the count after dispatch lets messages queued while the handlers ran
                    // be processed straight away. For example, with 3 waiting, queCount is 3, the
                    // wait is skipped, and the next pass dequeues the next message.
                    queCount = this.messageQueue.Count;
                }
                catch (System.Exception ex)
                {
                    // The exception is logged and the loop goes on. queCount is still 0 here, so
                    // the loop waits for the next Set even if messages remain queued.
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at AsyncMessagePublisher.PublishMessage.", ex);
                }

                //Wait for new message
                if (queCount == 0)
                {
                    // Blocks until Publish sets the event; if a Set was made since the last wait,
                    // this returns at once.
                    this.autoResetEvent.WaitOne();
                }
            }
        }
        // End of Private Methods
    }
}

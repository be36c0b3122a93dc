/*
 * Turns data pushed by the server into events for this client's subscribers, routes each completed
 * HTTP request to its response processor, and tears down heartbeats and polling when a session
 * drops. Most publish methods drop a null collection, skip the work when the handler field is
 * null, wrap the data in an event-args object and catch and log any handler exception. Blocking
 * calls such as login, secondary initialization and dealing-service termination store an
 * AutoResetEvent in RequestState.AdditionalData, send the request and wait until
 * OnHttpResponseReceived or a response processor sets it. A trade history download is shared
 * between a background task and a timeout timer. Both use tradeHistoryQueryInProgress under
 * tradeHistoryQueryLock, so only the one that clears the flag first publishes a result.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Base class for the FX Grid API client
    /// </summary>
    public abstract partial class GridAPIClientBase : IGridAPIClient
    {
        #region Implementation

        #region Event Notifications

        /// <summary>
        /// Raises t with the position messages, using this client as sender. A handler exception is
        /// caught and logged to the CONNECTION log, so it does not propagate into the code that
        /// delivered the messages. The other publishers in this region use the same steps: drop
        /// null, check the handler, wrap, invoke and catch.
        /// </summary>
        internal void PublishPositionUpdates(List<PositionMessage> PositionMessageCollection)
        {
            // Only null is dropped. An empty list still raises the event with an empty collection.
            if (PositionMessageCollection == null) return;

            try
            {

                if (t != null)
                {
                    // The args object is built only after the handler check, so nothing is
                    // allocated when no one is subscribed.
                    PositionsUpdateEventArgs positionsUpdateEventArgObj = new PositionsUpdateEventArgs(PositionMessageCollection);
                    t(this, positionsUpdateEventArgObj);
                }

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.CONNECTION, "Exception at GridAPIClient.PublishPositionUpdates.", ex);
            }
        }

        /// <summary>
        /// Raises u with the order book updates. As with positions, a null list is ignored, an
        /// empty one is still delivered, and handler exceptions are logged rather than rethrown.
        /// </summary>
        internal void PublishOrderBookUpdates(List<OrderBookUpdateData> OrderBookUpdateMessageCollection)
        {
            if (OrderBookUpdateMessageCollection == null) return;

            try
            {
                if (u != null)
                {
                    OrderBookUpdateEventArgs orderBookUpdateEventArgObj = new OrderBookUpdateEventArgs(OrderBookUpdateMessageCollection);
                    u(this, orderBookUpdateEventArgObj);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.CONNECTION, "Exception at GridAPIClient.PublishOrderBookUpdates.", ex);
            }
        }

        /// <summary>
        /// Raises bh with the core price list. Null is dropped and a handler exception ends up in
        /// the CONNECTION log with this method's name.
        /// </summary>
        internal void PublishMarketMakerCorePrices(List<MarketMakerCorePrices> CorePriceUpdates)
        {
            if (CorePriceUpdates == null) return;

            try
            {
                if (bh != null)
                {
                    MarketMakerCorePriceUpdatesEventArgs orderBookUpdateEventArgObj = new MarketMakerCorePriceUpdatesEventArgs(CorePriceUpdates);
                    bh(this, orderBookUpdateEventArgObj);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.CONNECTION, "Exception at GridAPIClient.PublishMarketMakerCorePrices.", ex);
            }
        }

        /// <summary>
        /// Raises bi with the tier price collections. The rules match the other list publishers:
        /// null returns early, empty is delivered, and exceptions are logged.
        /// </summary>
        internal void PublishMarketMakerTierPrices(List<MarketMakerTierPriceCollection> TierPriceUpdates)
        {
            if (TierPriceUpdates == null) return;

            try
            {
                if (bi != null)
                {
                    MarketMakerTierPricesEventArgs orderBookUpdateEventArgObj = new MarketMakerTierPricesEventArgs(TierPriceUpdates);
                    bi(this, orderBookUpdateEventArgObj);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.CONNECTION, "Exception at GridAPIClient.PublishMarketMakerTierPrices.", ex);
            }
        }

        /// <summary>
        /// Raises bj with the list of strings exactly as received. An empty list still reaches
        /// subscribers.
        /// </summary>
        internal void PublishMarketMakerCcyPairUpdates(List<string> CcyPairUpdateList)
        {
            if (CcyPairUpdateList == null) return;

            try
            {
                if (bj != null)
                {
                    MarketMakerCcyPairUpdatesEventArgs args = new MarketMakerCcyPairUpdatesEventArgs(CcyPairUpdateList);
                    bj(this, args);
                }

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.CONNECTION, "Exception at GridAPIClient.PublishMarketMakerCcyPairUpdates.", ex);
            }
        }

        /// <summary>
        /// Raises bk with the dictionary as passed in. The method neither reads nor checks the keys
        /// and the lists under them, so subscribers receive whatever the caller built.
        /// </summary>
        internal void PublishMarketMakerProviderDataUpdates(Dictionary<string, List<MarketMakerProviderData>> ProviderUpdateCollection)
        {
            if (ProviderUpdateCollection == null) return;

            try
            {
                if (bk != null)
                {
                    MarketMakerProviderDataUpdatesEventArgs args = new MarketMakerProviderDataUpdatesEventArgs(ProviderUpdateCollection);
                    bk(this, args);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.CONNECTION, "Exception at GridAPIClient.PublishMarketMakerProviderDataUpdates.", ex);
            }
        }

        /// <summary>
        /// Raises bl with the settings dictionary. A null dictionary is dropped, while an empty one
        /// is still published.
        /// </summary>
        internal void PublishMarketMakerCorePriceSettingsUpdates(Dictionary<string, MarketMakerCorePriceSettings> CorePriceSettingsUpdateCollection)
        {
            if (CorePriceSettingsUpdateCollection == null) return;

            try
            {
                if (bl != null)
                {
                    MarketMakerCorePriceSettingsUpdateEventArgs args = new MarketMakerCorePriceSettingsUpdateEventArgs(CorePriceSettingsUpdateCollection);
                    bl(this, args);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.CONNECTION, "Exception at GridAPIClient.PublishMarketMakerCorePriceSettingsUpdates.", ex);
            }
        }

        /// <summary>
        /// Raises bm with the tiered price settings dictionary. The null-drop, handler check and
        /// logged-exception steps are the same as its neighbours.
        /// </summary>
        internal void PublishMarketMakerTieredPricesUpdates(Dictionary<string, MarketMakerCoreTieredPricesSettings> TieredPricesUpdateCollection)
        {
            if (TieredPricesUpdateCollection == null) return;

            try
            {
                if (bm != null)
                {
                    MarketMakerTieredPricesUpdateEventArgs args = new MarketMakerTieredPricesUpdateEventArgs(TieredPricesUpdateCollection);
                    bm(this, args);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.CONNECTION, "Exception at GridAPIClient.PublishMarketMakerTieredPricesUpdates.", ex);
            }
        }

        /// <summary>
        /// Raises bn with the customer spread dictionary. Handler exceptions are caught and logged,
        /// so the caller continues normally.
        /// </summary>
        internal void PublishMarketMakerCustomerSpreadUpdates(Dictionary<string, MarketMakerCustomerSpreads> CustomerSpreadsUpdateCollection)
        {
            if (CustomerSpreadsUpdateCollection == null) return;

            try
            {
                if (bn != null)
                {
                    MarketMakerCustomerSpreadsUpdateEventArgs args = new MarketMakerCustomerSpreadsUpdateEventArgs(CustomerSpreadsUpdateCollection);
                    bn(this, args);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.CONNECTION, "Exception at GridAPIClient.PublishMarketMakerCustomerSpreadUpdates.", ex);
            }
        }

        /// <summary>
        /// Raises bo with the channel settings dictionary. The steps are the same as the other
        /// dictionary publishers.
        /// </summary>
        internal void PublishMarketMakerChannelStateUpdates(Dictionary<string, MarketMakerChannelSettings> ChannelStatesUpdateCollection)
        {
            if (ChannelStatesUpdateCollection == null) return;

            try
            {
                if (bo != null)
                {
                    MarketMakerChannelUpdateEventArgs args = new MarketMakerChannelUpdateEventArgs(ChannelStatesUpdateCollection);
                    bo(this, args);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.CONNECTION, "Exception at GridAPIClient.PublishMarketMakerChannelStateUpdates.", ex);
            }
        }

        /// <summary>
        /// Raises ae with the trade list wrapped in TradeUpdateEventArgs, the same args type
        /// PublishChiefDealerNotifications uses for cancelled and amended trades.
        /// </summary>
        internal void PublishPendingTrades(List<Trade> TradesCollection)
        {
            if (TradesCollection == null) return;

            try
            {
                if (ae != null)
                {
                    TradeUpdateEventArgs args = new TradeUpdateEventArgs(TradesCollection);
                    ae(this, args);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.CONNECTION, "Exception at GridAPIClient.PublishPendingTrades.", ex);
            }
        }

        /// <summary>
        /// Wraps a plain trade list as a trade history result, so subscribers to ag receive it
        /// through the same event as a full history download.
        /// </summary>
        internal void PublishTradeHistory(List<Trade> TradesCollection)
        {
            if (TradesCollection == null) return;

            // The trades go in the middle argument and empty order lists go in the first and
            // third, so the result carries trades only. The argument order is positional, so
            // swapping these would put the trades in an order slot.
            TradeHistoryData tempTradeHistory = new TradeHistoryData(new List<OrderBase>(), TradesCollection, new List<OrderBase>());

            // Reported as successful with an empty error code, since the trades are already in
            // hand and no download took place.
            PublishTradeHistory(tempTradeHistory, true, string.Empty);
        }

        /// <summary>
        /// Unlike the list publishers, this one does not check TradeHistoryDataObj for null. The
        /// failure and timeout paths pass null on purpose, with IsSuccessful false, so subscribers
        /// must check IsSuccessful before reading the data.
        /// </summary>
        internal void PublishTradeHistory(TradeHistoryData TradeHistoryDataObj, bool IsSuccessful, string ErrorCode)
        {
            try
            {
                if (ag != null)
                {
                    TradeHistoryDownloadEventArgs args = new TradeHistoryDownloadEventArgs(TradeHistoryDataObj, IsSuccessful, ErrorCode);
                    ag(this, args);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.CONNECTION, "Exception at GridAPIClient.PublishTradeHistory.", ex);
            }

        }

        /// <summary>
        /// Splits the trades in one message into cancelled, amended and other, then raises up to
        /// three events: v gets the message's orders plus the other trades, w gets the cancelled
        /// trades, and x gets the amended ones. This method has no catch, so an exception from any
        /// handler propagates to the caller, and handlers after the one that threw are not invoked.
        /// </summary>
        public void PublishChiefDealerNotifications(ChiefDealerMessages ChiefDealerMessageCollection)
        {
            if (ChiefDealerMessageCollection == null) return;

            List<OrderBase> orderCollection = new List<OrderBase>();
            List<Trade> tradeCancellationCollection = new List<Trade>();
            List<Trade> tradeAmendCollection = new List<Trade>();
            List<Trade> tradeNewCollection = new List<Trade>();

            // Null entries are skipped. The standard and RFS variants of each event share a
            // bucket. For example, trades tagged TradeCancelled, RFSTradeAmended and any third
            // event go one to each list; a TradeCancelled and an RFSTradeCancelled both land in
            // the cancellation list.
            foreach (Trade tradeObj in ChiefDealerMessageCollection.TradeCollection)
            {
                if (tradeObj != null)
                {
                    if (tradeObj.TradingEvent == TradingEvents.TradeCancelled || tradeObj.TradingEvent == TradingEvents.RFSTradeCancelled)
                        tradeCancellationCollection.Add(tradeObj);
                    else if (tradeObj.TradingEvent == TradingEvents.TradeAmended || tradeObj.TradingEvent == TradingEvents.RFSTradeAmended)
                        tradeAmendCollection.Add(tradeObj);
                    else tradeNewCollection.Add(tradeObj);
                }
            }

            //Notification Pertaining to any Changes in Orders ( AddOrders / Modify Orders)
            if (v != null)
            {
                // Orders are passed through from the message unchanged. Only the trades outside
                // the cancel and amend buckets go with them, so a trade never appears in two
                // events.
                ChiefDealerNotificationEventArgs orderUpdateEventArgObj = new ChiefDealerNotificationEventArgs(ChiefDealerMessageCollection.OrderCollection, tradeNewCollection);
                v(this, orderUpdateEventArgObj);
            }

            //Notification Pretaining to Trade Cancelled
            if (w != null)
            {
                // w and x are raised even when their list is empty, so subscribers can receive a
                // TradeUpdateEventArgs with no trades.
                w(this, new TradeUpdateEventArgs(tradeCancellationCollection));
            }

            //Notification Pretaining to Trade Amended
            if (x != null)
            {
                x(this, new TradeUpdateEventArgs(tradeAmendCollection));
            }
        }

        /// <summary>
        /// Returns false only when the message's user and organization are both non-empty and both
        /// match the logged-in user's details exactly. Every other case counts as a chief dealer
        /// message. For example, UserName "a" with OrgName "o" returns false only if UserInfo holds
        /// "a" and "o". A null or empty name on either side returns true.
        /// </summary>
        private bool IsChiefDelerMessage(string UserName, string OrgName)
        {
            // Missing sender details cannot be matched to the local user, so the message is
            // treated as coming from someone else.
            if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(OrgName))
                return true;

            // When the local identity is not yet known, no message can be matched to it, so the
            // result is again true.
            if (string.IsNullOrEmpty(UserInfo.UserOrganizationName) || string.IsNullOrEmpty(UserInfo.UserName))
                return true;

            // The comparison is ordinal and case-sensitive, so names that differ only in case are
            // treated as different users.
            if (UserInfo.UserOrganizationName == OrgName && UserInfo.UserName == UserName)
                return false;

            return true;
        }

        /// <summary>
        /// Each message gets its own try block, so a message whose handler throws is logged and the
        /// loop moves on to the next one instead of abandoning the batch. Message types not listed
        /// in the switch are ignored.
        /// </summary>
        internal void PublishNotificationMessages(List<NotificationMessage> NotificationMessageCollection)
        {
            for (int index = 0; index < NotificationMessageCollection.Count; index++)
            {
                try
                {
                    // Indexed access reads the list live. Items added to it during the loop are
                    // also visited, because Count is re-read on each iteration.
                    NotificationMessage notification = NotificationMessageCollection[index];
                    switch (notification.MessageType)
                    {
                        // Both trade-date types take the same path and raise au. They differ only
                        // in the Notification value copied into the args.
                        case NotificationMessageTypes.TradeDate:     // Update primary and Secondary TradeDates
                        case NotificationMessageTypes.NZDTradeDate:     // Update primary and Secondary TradeDates

                            TradeDateUpdateEventArgs tradeDateUpdateArgsObj = new TradeDateUpdateEventArgs();
                            // Records which of the two types arrived, so a subscriber can tell the
                            // NZD update from the general one.
                            tradeDateUpdateArgsObj.Notification = notification.MessageType;
                            tradeDateUpdateArgsObj.TradeDate = notification.TradeDate;
                            if (au != null)
                            {
                                au(this, tradeDateUpdateArgsObj);
                            }
                            break;

                        case NotificationMessageTypes.ValueDate:     // Update Cached ValueDates
                            ValueDateUpdateEventArgs valueDateUpdateArgsObj = new ValueDateUpdateEventArgs();
                            // The value-date collection is handed over without copying, so the
                            // subscriber and the notification share the same object.
                            valueDateUpdateArgsObj.ValueDates = notification.ValueDates;
                            if (av != null)
                            {
                                av(this, valueDateUpdateArgsObj);
                            }
                            break;

                        // Only the request itself is signalled. No data from the notification is
                        // passed, so bt receives a plain EventArgs.
                        case NotificationMessageTypes.LogUpload:     // Log upload requested
                            if (bt != null)
                            {
                                bt(this, new EventArgs());
                            }
                            break;

                        case NotificationMessageTypes.OrderExecutionChanged:     // Trading enabled state changed
                            {
                                if (aw != null)
                                {
                                    // The args are created only inside the handler check.
                                    // Trading-enabled state and organization are copied straight
                                    // from the notification.
                                    OrderExecutionUpdateEventArgs executionChangeEventArgObj = new OrderExecutionUpdateEventArgs();
                                    executionChangeEventArgObj.IsTradingEnabled = notification.IsTradingEnabled;
                                    executionChangeEventArgObj.Organization = notification.Organization;

                                    aw(this, executionChangeEventArgObj);
                                }
                                break;
                            }

                        case NotificationMessageTypes.Alert:     // New Alert Notification
                            {
                                if (ax != null)
                                {
                                    // The alert text and priority are copied as they are. When ax
                                    // has no subscribers the alert is discarded.
                                    BroadcastAlertMessageEventArgs msgArgs = new BroadcastAlertMessageEventArgs();
                                    msgArgs.Message = notification.AlertMessage;
                                    msgArgs.PriorityType = notification.AlertPriorityType;
                                    ax(this, msgArgs);
                                }
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.CONNECTION, "Exception at GridAPIClient.PublishNotificationMessages.", ex);
                }
            }
        }

        /// <summary>
        /// Acts only on a "file ready" notification with a file name, and only while a trade
        /// history query is pending. It then downloads and publishes the file on a background task,
        /// so the thread delivering the notification is not held up by the download.
        /// </summary>
        internal void HandleTradeHistoryDownloadAsyncResponse(TradeHistoryDownloadAsyncResponse TradeHistoryDownloadAsyncResponseObj)
        {
            if (TradeHistoryDownloadAsyncResponseObj == null)
                return;

            // This unlocked check is only an early exit. The locked check inside the task decides
            // whether this response or the timeout gets to publish.
            if (!this.tradeHistoryQueryInProgress)
                return;

            // Other async responses, such as progress without a file, fall through and do nothing,
            // leaving the timeout timer running.
            if (TradeHistoryDownloadAsyncResponseObj.IsHistoryFileReadyNotification
                && !string.IsNullOrEmpty(TradeHistoryDownloadAsyncResponseObj.TradeHistoryFile))
            {
                Action dummyAction = delegate
                {
                    // The download call blocks this task until it returns. The query stays marked
                    // in progress during the download, so the timeout can still win the race.
                    FileDownloadData response = DownloadTradeHistoryFile(TradeHistoryDownloadAsyncResponseObj.TradeHistoryFile);
                    // The in-progress flag and the timeout timer are reset only after the download
                    // call returns. If that call throws inside the task, neither is reset and the
                    // exception stays inside the task. If the timeout already reported a result,
                    // this one is dropped.
                    lock (this.tradeHistoryQueryLock)
                    {
                        if (!this.tradeHistoryQueryInProgress)
                            return;
                        // Clearing the flag while holding the lock means a timer callback that
                        // runs later finds it false and publishes nothing.
                        this.tradeHistoryQueryInProgress = false;
                    }
                    // Change with Infinite for both due time and period disables the timer, so no
                    // timeout fires after a result has been claimed.
                    this.tradeHistoryQueryTimer.Change(Timeout.Infinite, Timeout.Infinite);

                    if (response.RequestSuccessful)
                    {
                        // Decodes the whole byte array as UTF-8, from offset 0 through its full
                        // length.
                        string downloadedFileContent = System.Text.Encoding.UTF8.GetString(
                            response.FileData, 0, response.FileData.GetLength(0));

                        // The entire decoded file is written to the CONNECTION log before parsing.
                        MessageLogger.Instance.LogMessage(MessageLogTypes.CONNECTION, "Trade History file downloaded content:"
                             + Environment.NewLine + downloadedFileContent);

                        // The parsed result is published as a success even if it is empty. Parse
                        // failures throw inside the task and are not caught here.
                        TradeHistoryData tradeHistoryInfo = CompactMessageProcessor.ParseTradeHistory(downloadedFileContent);

                        PublishTradeHistory(tradeHistoryInfo, true, string.Empty);
                    }
                    else
                    {
                        // A failed download reports null data with an empty error code. The
                        // timeout path reports "FX_CLIENT_TIME_OUT" instead, which lets
                        // subscribers tell the two failures apart.
                        PublishTradeHistory(null, false, string.Empty);
                    }
                };

                // The task is created and then started, so it runs on the default scheduler, and
                // this method returns before the download finishes.
                Task async = new Task(dummyAction);
                async.Start();

            }
        }

        /// <summary>
        /// Marks the session invalid, stops heartbeats and polling for both primary and secondary,
        /// then forwards the given args to bf unchanged. The teardown runs before the event, so
        /// handlers already see a stopped client. Any exception, including one from a handler, is
        /// logged.
        /// </summary>
        internal void NotifySessionDisconnection(SessionDisconnectionEventArgs SessionDisconnectedEventArgsObj)
        {
            try
            {
                //Session Invalid
                this.sessionValid = false;
                StopHeartbeatRequests();
                StopPolling();

                if (bf != null)
                {
                    bf(this, SessionDisconnectedEventArgsObj);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.CONNECTION,
                "Exception at GridAPIClient.NotifySessionDisconnection.", ex);
            }
        }

        /// <summary>
        /// Unlike the other publishers, this one also skips an empty collection, so bp is raised
        /// only when there is at least one request. It has no catch, so handler exceptions reach
        /// the caller.
        /// </summary>
        internal void PublishManualRFQUpdates(List<ManualRFQRequest> ManualRFQUpdateCollection)
        {
            if (ManualRFQUpdateCollection == null || ManualRFQUpdateCollection.Count == 0)
            {
                return;
            }

            // The handler is copied to a local first. An unsubscribe on another thread between the
            // null check and the call then cannot make the call hit null.
            var handler = this.bp;
            if (handler != null)
            {
                handler(this, new ManualRFQUpdateEventArgs(ManualRFQUpdateCollection));
            }
        }
        #endregion

        #region Http Request / Response

        /// <summary>
        /// Dispatches a completed HTTP request by its RequestType. Any exception from a processor
        /// is caught and logged under this method's name. A type not listed in the switch is
        /// ignored.
        /// </summary>
        protected void OnHttpResponseReceived(object sender, RequestState RequestStateObj)
        {
            try
            {
                switch (RequestStateObj.Type)
                {
                    // SSOLogin and Login go to their own processors rather than the signalling
                    // group below, even though their senders block on the AutoResetEvent in
                    // AdditionalData. Those processors therefore have to release the waiting
                    // caller.
                    case RequestType.SSOLogin:
                        ProcessSSOLoginResponse(RequestStateObj);
                        break;

                    case RequestType.Login:
                        ProcessLoginResponse(RequestStateObj);
                        break;

                    case RequestType.SecondaryServerInitialization:
                    case RequestType.SecondaryServerLogin:
                    case RequestType.ForgotPassword:
                    case RequestType.ChangePassword:
                    case RequestType.REXRefDataQuery:
                    case RequestType.OrderBookUpdateSubscription:
                    case RequestType.CancelOrderBookUpdateSubscription:
                    case RequestType.ChiefDealerNotificationSubscription:
                    case RequestType.PendingOrderSubmissionQuery:
                    case RequestType.DealingServiceTermination:
                    case RequestType.AccountDetailsSubscription:
                    case RequestType.CancelAccountDetailsSubscription:
                    case RequestType.FileDownload:
                    case RequestType.MarketMakerCcyPairsQuery:
                    case RequestType.MarketMakerCcyPairsUpdate:
                    case RequestType.MarketMakerProvidersQuery:
                    case RequestType.MarketMakerProvidersUpdate:
                    case RequestType.MarketMakerTieredPriceConfigQuery:
                    case RequestType.MarketMakerTieredPriceConfigUpdate:
                    case RequestType.MarketMakerCorePriceSettingsQuery:
                    case RequestType.MarketMakerCorePriceSettingsUpdate:
                    case RequestType.MarketMakerCustomerSpreadsQuery:
                    case RequestType.MarketMakerCustomerSpreadsUpdate:
                    case RequestType.MarketMakerChannelSettingsQuery:
                    case RequestType.MarketMakerChannelSettingsUpdate:
                    case RequestType.MifidUsers:
                    case RequestType.RetrieveLicenseAgreement:
                    case RequestType.AcceptLicenseAgreement:
                    case RequestType.MarketSnapshotQuery:
                    case RequestType.DisableWebSocketStreaming:
                    case RequestType.WebSocketInitalize:
                    case RequestType.ManualRFQGetRequestByIdQuery:
                        // For these types the response handling stays with the blocked sender.
                        // Setting the handle wakes the thread waiting in WaitOne, which then reads
                        // the response text and status from the same RequestState. If
                        // AdditionalData is missing or is not an AutoResetEvent, nothing is
                        // signalled.
                        AutoResetEvent waitHandle = RequestStateObj.AdditionalData as AutoResetEvent;
                        if (waitHandle != null)
                            waitHandle.Set();
                        break;

                    //Query Response
                    case RequestType.CcyPairsQuery:
                    case RequestType.CcysQuery:
                        // Currency pairs and currencies share one reference-data processor, which
                        // handles both query types.
                        ProcessRefernceDataQueryResponse(RequestStateObj);
                        break;

                    //Query Response 
                    case RequestType.MarketBookSubscription:         //Inner type for Async response
                        ProcessMarketBookSubscriptionResponse(RequestStateObj);
                        break;
                    case RequestType.TradeTickSubscription:
                        ProcessTradeTickSubscriptionResponse(RequestStateObj);
                        break;
                    case RequestType.CancelTradeTickSubscription:
                        ProcessTradeTickSubscriptionCancellationResponse(RequestStateObj);
                        break;
                    case RequestType.FXBenchmarkPriceSubscription:
                        ProcessFXBenchmarkPriceSubscriptionResponse(RequestStateObj);
                        break;
                    case RequestType.AggregatedOrderFillSubscription:
                        ProcessAggregatedOrderFillSubscriptionResponse(RequestStateObj);
                        break;
                    case RequestType.PositionSubscription:
                        ProcessPositionSubscriptionResponse(RequestStateObj);
                        break;
                    case RequestType.CancelPositionSubscription:
                        ProcessPositionSubscriptionCancellationResponse(RequestStateObj);
                        break;
                    case RequestType.OrderSubmission:
                        ProcessOrderSubmissionResponse(RequestStateObj);
                        break;
                    case RequestType.OrderBatchSubmission:
                        ProcessOrderBatchSubmissionResponse(RequestStateObj);
                        break;
                    case RequestType.OrderCancellation:
                        ProcessOrderCancellationResponse(RequestStateObj);
                        break;
                    case RequestType.OrderBatchCancellation:
                        ProcessOrderBatchCancellationResponse(RequestStateObj);
                        break;
                    case RequestType.SuspendOrder:
                        ProcessSuspendOrderResponse(RequestStateObj);
                        break;
                    case RequestType.ResumeOrder:
                        ProcessResumeOrderResponse(RequestStateObj);
                        break;
                    case RequestType.OrderAmendment:
                        ProcessOrderAmendmentResponse(RequestStateObj);
                        break;
                    case RequestType.OrderBatchAmendment:
                        ProcessOrderBatchAmendmentResponse(RequestStateObj);
                        break;
                    case RequestType.TradeAcknowledgement:
                        ProcessTradeAcknowledgementResponse(RequestStateObj);
                        break;
                    case RequestType.RFSPriceRequest:
                        ProcessRFSPriceRequestAcknowledgementResponse(RequestStateObj);
                        break;
                    case RequestType.RFSTradeRequest:
                        ProcessRFSTradeRequestAcknowledgementResponse(RequestStateObj);
                        break;
                    case RequestType.RFSPriceCancellationRequest:
                        ProcessRFSPriceCancellationResponse(RequestStateObj);
                        break;
                    case RequestType.RFSNothingDoneRequest:
                        ProcessRFSNothingDoneResponse(RequestStateObj);
                        break;
                    case RequestType.SwapPointsSubscription:
                        ProcessSwapPointsSubscriptionResponse(RequestStateObj);
                        break;
                    case RequestType.OrderDetailsQuery:
                        ProcessOrderDetailsQueryResponse(RequestStateObj);
                        break;
                    case RequestType.TradeDetailsQuery:
                        ProcessTradeDetailsQueryResponse(RequestStateObj);
                        break;
                    case RequestType.ActiveOrderQuery:
                        ProcessActiveOrdersQueryResponse(RequestStateObj);
                        break;
                    case RequestType.TradeHistoryQuery:
                        ProcessTradeHistoryQueryResponse(RequestStateObj);
                        break;
                    case RequestType.ExtendedTradeHistoryQuery:
                        ProcessExtendedTradeHistoryQueryResponse(RequestStateObj);
                        break;
                    case RequestType.HistoricalDataQuery:
                        ProcessHistoricalDataQueryResponse(RequestStateObj);
                        break;
                    case RequestType.RWSettingsQuery:
                        ProcessRiskWarehouseSettingsQueryResponse(RequestStateObj);
                        break;
                    case RequestType.RWCcyPairRiskRulesQuery:
                        ProcessCcyPairRiskPolicyRulesQueryResponse(RequestStateObj);
                        break;
                    case RequestType.RWSummaryQuery:
                        ProcessRiskWarehouseSnapshotQueryResponse(RequestStateObj);
                        break;
                    case RequestType.RWUpdateRiskMode:
                        ProcessRiskWarehouseRiskModeUpdateQuery(RequestStateObj);
                        break;
                    case RequestType.Logout:
                        ProcessLogoutResponse(RequestStateObj);
                        break;
                    case RequestType.FileUpload:
                        ProcessFileUploadResponse(RequestStateObj);
                        break;
                    case RequestType.MarketMakerSubscription:
                        ProcessMarketMakerSubscriptionResponse(RequestStateObj);
                        break;
                    case RequestType.MarketMakerPriceUpdateToggle:
                        ProcessMarketMakerPriceUpdateToggleResponse(RequestStateObj);
                        break;
                    case RequestType.ManualRFQSubscription:
                        ProcessManualRFQSubscriptionResponse(RequestStateObj);
                        break;
                    case RequestType.ManualRFQSendQuote:
                        ProcessManualRFQSendQuoteResponse(RequestStateObj);
                        break;
                    case RequestType.ManualRFQBeginQuoteEdit:
                        ProcessManualRFQBeginQuoteEditResponse(RequestStateObj);
                        break;
                    case RequestType.ManualRFQEndQuoteEdit:
                        ProcessManualRFQEndQuoteEditResponse(RequestStateObj);
                        break;
                    case RequestType.ManualRFQRejectRequest:
                        ProcessManualRFQRejectResponse(RequestStateObj);
                        break;
                    case RequestType.ManualRFQWithdrawPrice:
                        ProcessManualRFQWithdrawResponse(RequestStateObj);
                        break;
                    case RequestType.ManuaRFQActiveRequestsQuery:
                        ProcessManuaRFQActiveRequestsResponse(RequestStateObj);
                        break;

                }
            }
            catch (Exception ex)
            {
                // This catch covers every branch above, so an exception in one processor is logged
                // and does not reach the HTTP layer that raised the event.
                MessageLogger.Instance.LogException(MessageLogTypes.CONNECTION, "Exception at FXGridClientAPI.OnHttpResponseReceived:", ex);
            }
        }
        #endregion


        #region Async Messaging Poll

        /// <summary>
        /// Hands the whole batch of polled async messages to asyncMessagePublisher without
        /// inspecting it. Sorting and publishing by message type happen there.
        /// </summary>
        protected void OnPollingResponseReceived(object sender, IDictionary<AsyncMessageTypes, Object> AsyncMessageCollection)
        {
            asyncMessagePublisher.Publish(AsyncMessageCollection);
        }

        /// <summary>
        /// Stops primary and secondary heartbeats and polling before clearing sessionValid and
        /// raising bc. StopHeartbeatRequests and StopPolling also stop the secondary side, so a
        /// primary disconnect ends both sessions.
        /// </summary>
        protected void OnPrimarySessionDisconnected(object sender, System.EventArgs ea)
        {
            StopHeartbeatRequests();
            StopPolling();
            this.sessionValid = false;

            if (bc != null)
            {
                bc(this, ea);
            }
        }

        /// <summary>
        /// Clears sessionValid first, then runs the same full teardown as a primary disconnect. It
        /// stops the primary side too, and then raises be.
        /// </summary>
        protected void OnSecondarySessionDisconnected(object sender, System.EventArgs ea)
        {
            this.sessionValid = false;
            StopHeartbeatRequests();
            StopPolling();

            if (be != null)
            {
                be(this, ea);
            }
        }
        #endregion


        #region SSO / Login / Initialize / Logout
        /// <summary>
        /// Posts the SSO login and blocks the calling thread until the wait handle is set. It then
        /// returns whatever loginResponse holds at that point, which stays null if nothing assigned
        /// it while the response was handled.
        /// </summary>
        private LoginResponse SSOLogin(LoginRequest RequestData)
        {
            // Stored in a field because LoginToDealingServer later reads
            // loginRequest.IsReconnecting from this field, not from its own parameter.
            this.loginRequest = RequestData;
            AuthenticationModes authenticationMode = ConnectionProperties.GetAuthenticationMode(RequestData.AuthenticationMode);

            string connectionURL = conProps.GetHTTPServerURL() + "/fxi/fxiapi/sso/login";
            string postData = CreateSSOLoginPostData(RequestData);

            RequestState requestState = new RequestState();
            requestState.Type = RequestType.SSOLogin;
            requestState.Method = MethodType.POST;
            requestState.Url = connectionURL;
            requestState.PostData = postData;

            MessageLogger.Instance.LogMessage(MessageLogTypes.CONNECTION, LogLevels.INFO, "FX Grid Client API: Sending SSO login request...");
            MessageLogger.Instance.LogMessage(MessageLogTypes.CONNECTION, LogLevels.INFO, "FX Grid Client API: SSO login data: " + connectionURL + Environment.NewLine);

            // Cleared before sending, so a response left over from an earlier attempt cannot be
            // returned as the result of this one.
            this.loginResponse = null;
            AutoResetEvent waitHandle = new AutoResetEvent(false);
            requestState.AdditionalData = waitHandle;
            httpManager.SendRequest(requestState);

            // WaitOne has no timeout here, so this call returns only after the response side sets
            // the handle.
            waitHandle.WaitOne();

            return loginResponse;
        }

        /// <summary>
        /// Chooses the URL, posts the login and blocks until the response side sets the handle. It
        /// then returns loginResponse, which was reset to null before the send.
        /// </summary>
        private LoginResponse LoginToDealingServer(LoginRequest RequestData)
        {
            AuthenticationModes authenticationMode = ConnectionProperties.GetAuthenticationMode(RequestData.AuthenticationMode);

            string connectionURL = conProps.GetHTTPServerURL() + "/fxi/fxiapi/auth/login";
            // With SSO enabled, the session has already been authenticated by SSOLogin, so this
            // step goes to the dealing-service initialize endpoint instead of auth/login.
            if (Globals.SSO_ENABLED)
            {
                connectionURL = conProps.GetHTTPServerURL() + "/fxi/fxiapi/dealingService/initialize";
            }

            // The reLogin endpoint takes precedence over both choices above. For example, with SSO
            // enabled, a non-simple authentication mode and IsReconnecting true, the final URL is
            // auth/reLogin, not dealingService/initialize. Under simple authentication the
            // reconnect flag is never consulted.
            if (authenticationMode != AuthenticationModes.SimpleAuthentication)
            {
                if (loginRequest.IsReconnecting)
                {
                    connectionURL = conProps.GetHTTPServerURL() + "/fxi/fxiapi/auth/reLogin";
                }
            }

            string postData = CreateLoginPostData(RequestData);
            RequestState requestState = new RequestState();
            requestState.Type = RequestType.Login;
            requestState.Method = MethodType.POST;
            requestState.Url = connectionURL;
            requestState.PostData = postData;

            MessageLogger.Instance.LogMessage(MessageLogTypes.CONNECTION, LogLevels.INFO, "FX Grid Client API: Sending login request...");
            MessageLogger.Instance.LogMessage(MessageLogTypes.CONNECTION, LogLevels.INFO, "FX Grid Client API: login data: " + connectionURL + Environment.NewLine);

            this.loginResponse = null;
            AutoResetEvent waitHandle = new AutoResetEvent(false);
            requestState.AdditionalData = waitHandle;
            httpManager.SendRequest(requestState);

            waitHandle.WaitOne();

            return loginResponse;
        }

        /// <summary>
        /// Sends an empty POST to the secondary initialize endpoint and blocks until
        /// OnHttpResponseReceived signals it. Returns true only when the HTTP request succeeded and
        /// the parsed body reports success. An HTTP error, an unsuccessful body or any exception
        /// all give false.
        /// </summary>
        private bool InitializeSecondaryServer()
        {
            bool success = false;

            try
            {
                string url = conProps.GetHTTPServerURL() + "/fxi/fxiapi/secondaryService/initialize";
                string postData = string.Empty;

                RequestState requestState = new RequestState();
                requestState.Type = RequestType.SecondaryServerInitialization;
                requestState.Method = MethodType.POST;
                requestState.Url = url;
                requestState.PostData = postData;

                MessageLogger.Instance.LogMessage(MessageLogTypes.CONNECTION, LogLevels.INFO, "FX Grid Client API: Initializing secondary server: " + url);

                AutoResetEvent waitHandle = new AutoResetEvent(false);
                requestState.AdditionalData = waitHandle;

                //Send Request
                httpManager.SendRequest(requestState);

                waitHandle.WaitOne();

                MessageLogger.Instance.LogMessage(MessageLogTypes.CONNECTION, LogLevels.INFO, "FX Grid Client API: Secondary server initialization response: " + requestState.ResposeText + Environment.NewLine);

                // On an HTTP failure the body is not parsed, and the error code is only logged.
                // success stays false.
                if (!requestState.IsSuccessful)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.CONNECTION, LogLevels.INFO, "FX Grid Client API: Secondary server initialization failed due to http error. " + requestState.ErrorCode);
                }
                else
                {
                    // The response text is read from the same RequestState that was sent, which
                    // the HTTP layer filled in before the handle was set.
                    BaseResponse BaseResponseObj = MessageProcessor.Parse(requestState.ResposeText);
                    success = BaseResponseObj.IsSuccessful;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.CONNECTION, "Exception at GridAPIClient.InitializeSecondaryServer", ex);
            }
            return success;
        }

        /// <summary>
        /// Stops the primary heartbeat manager and then the secondary one. Setting each field to
        /// null after Stop makes repeated calls harmless, because a second call finds null and does
        /// nothing.
        /// </summary>
        private void StopHeartbeatRequests()
        {
            if (null != primarySessionManager)
            {
                primarySessionManager.Stop();
                this.primarySessionManager = null;
            }

            StopSecondaryHeartbeatRequests();
        }

        private void StopSecondaryHeartbeatRequests()
        {
            if (null != secondarySessionManager)
            {
                secondarySessionManager.Stop();
                this.secondarySessionManager = null;
            }
        }

        /// <summary>
        /// Public, unlike the heartbeat stoppers, so callers outside the class can halt both
        /// pollers. Each poller is stopped and set to null, so calling this twice is harmless.
        /// </summary>
        public void StopPolling()
        {
            if (null != primaryPoller)
            {
                primaryPoller.Stop();
                this.primaryPoller = null;
            }

            StopSecondaryPolling();
        }

        private void StopSecondaryPolling()
        {
            if (null != secondaryPoller)
            {
                secondaryPoller.Stop();
                this.secondaryPoller = null;
            }
        }

        /// <summary>
        /// Posts an empty termination request and blocks without a timeout until the response
        /// handler sets the wait handle. The response content and success flag are not examined, so
        /// this method reports nothing back.
        /// </summary>
        private void TerminateDealingService()
        {
            string connectionURL = conProps.GetHTTPServerURL() + "/fxi/fxiapi/dealingService/terminate";
            RequestState terminateDSRequest = new RequestState();
            terminateDSRequest.Type = RequestType.DealingServiceTermination;
            terminateDSRequest.Method = MethodType.POST;
            terminateDSRequest.PostData = string.Empty;
            terminateDSRequest.Url = connectionURL;
            AutoResetEvent waitHandle = new AutoResetEvent(false);
            terminateDSRequest.AdditionalData = waitHandle;

            MessageLogger.Instance.LogMessage(MessageLogTypes.CONNECTION, LogLevels.INFO, "FX Grid Client API: Sending request to terminate dealing service...  URL: " + connectionURL);

            //Send Request                
            httpManager.SendRequest(terminateDSRequest);

            waitHandle.WaitOne();
        }
        #endregion

        /// <summary>
        /// Guards tradeHistoryQueryInProgress between the timeout callback and the download task,
        /// so exactly one of them can clear the flag and publish.
        /// </summary>
        private readonly object tradeHistoryQueryLock = new object();

        /// <summary>
        /// Runs when the trade history timer expires. It disables the timer, then claims the
        /// pending query under the lock. If the download task has already claimed it, timedOut
        /// stays false and nothing is published.
        /// </summary>
        private void OnTradeHistoryQueryTimeout(Object State)
        {
            // Disabling the timer first stops a periodic schedule from firing this callback again
            // while it is still running.
            this.tradeHistoryQueryTimer.Change(Timeout.Infinite, Timeout.Infinite);
            bool timedOut = false;
            lock (this.tradeHistoryQueryLock)
            {
                if (this.tradeHistoryQueryInProgress)
                {
                    this.tradeHistoryQueryInProgress = false;
                    timedOut = true;
                }
            }
            // The result is published outside the lock, so subscriber code never runs while
            // holding tradeHistoryQueryLock.
            if (timedOut)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.CONNECTION, LogLevels.INFO, "FX Grid Client API: Trade History Query client timeout occured");

                PublishTradeHistory(null, false, "FX_CLIENT_TIME_OUT");
            }
        }
        #endregion
    }
}

/*
 * Turns one batch of asynchronous server messages into typed updates and collects the
 * acknowledgement ids the batch asks for. Process parses the text as a JSON array of message
 * arrays and dispatches each message on its first element to a per-type parser. It gathers the
 * results in local lists and dictionaries, then publishes each non-empty collection under its
 * AsyncMessageTypes key. Ack ids from a batch that parsed without an exception are appended under
 * a lock to the instance field ackIdList. GetAckIdList hands back and clears that text, so ids
 * build up over several Process calls until the caller drains them.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;

using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Holds the pending ack id text between Process and GetAckIdList; the parsing itself keeps
    /// nothing from one call to the next.
    /// </summary>
    internal class AsyncMessageResponseProcessor
    {
        #region Fields
        /// <summary>
        /// Comma-separated ack ids from every Process call since the last GetAckIdList that raised
        /// no exception; empty means nothing is pending. Only UpdateAckIdList appends to it and
        /// only GetAckIdList resets it, both while holding lockObj.
        /// </summary>
        private string ackIdList = string.Empty;
        #endregion

        #region Constructors
        public AsyncMessageResponseProcessor()
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns a dictionary keyed by message type that holds only the kinds present in the
        /// batch; null or empty text returns an empty dictionary and leaves the ack list untouched.
        /// Each value's runtime type depends on its key (a list, a dictionary keyed by link id or
        /// currency pair, or a single object), so callers must cast per key. Exceptions raised
        /// while parsing are logged here rather than thrown.
        /// </summary>
        public IDictionary<AsyncMessageTypes, object> Process(string JSONMessageText)
        {
            IDictionary<AsyncMessageTypes, object> responses = new Dictionary<AsyncMessageTypes, object>();
            if (string.IsNullOrEmpty(JSONMessageText))
            {
                return responses;
            }

            // Ack ids gathered in this call only; they are merged into ackIdList in the finally
            // block, and are cleared on failure so a failed batch is not acknowledged.
            string ackIds = string.Empty;
            // Running totals used only for the summary log lines at the end: bid quotes over all
            // RM books, and trades over all NH messages.
            int totalPriceUpdates = 0;
            int totalTradeUpdates = 0;
            try
            {
                // The outer text must be a JSON array whose elements are arrays of the form [type,
                // payload, ack flag, ack id], the last two optional. Text that is not an array
                // throws here and ends in the catch block with no responses and no acks.
                JArray jsonMessages = JArray.Parse(JSONMessageText);

                List<MarketBookSubscriptionResponse> marketBookResponses = new List<MarketBookSubscriptionResponse>();
                List<ESPQuoteBook> priceUpdates = new List<ESPQuoteBook>();
                List<TradeTickMessage> tradeTicks = new List<TradeTickMessage>();
                List<PositionMessage> positionUpdates = new List<PositionMessage>();
                List<OrderBase> orderUpdates = new List<OrderBase>();
                List<RFSQuoteBook> rfsPriceUpdates = new List<RFSQuoteBook>();
                List<Trade> rfsTradeNotifications = new List<Trade>();
                List<RFSRequestStateUpdate> rfsRequestStateUpdates = new List<RFSRequestStateUpdate>();
                Dictionary<string, FXBenchmarkPrice> fxbMidRateUpdates = new Dictionary<string, FXBenchmarkPrice>();
                Dictionary<string, FXBenchmarkPrice> gmrMidRateUpdates = new Dictionary<string, FXBenchmarkPrice>();
                List<OrderBookUpdateData> orderBookUpdates = new List<OrderBookUpdateData>();
                List<SwapPointsUpdateData> orderSwapPointUpdates = new List<SwapPointsUpdateData>();
                // Starts as null rather than empty so that AccountDetails is published only when
                // an ADE message actually arrived.
                List<AccountDetailsData> accountDetailsUpdates = null;
                List<NotificationMessage> notificationMessages = new List<NotificationMessage>();
                List<ChiefDealerMessages> cdNotifications = new List<ChiefDealerMessages>();
                List<MarketMakerCorePrices> marketMakerCorePrices = new List<MarketMakerCorePrices>();
                List<MarketMakerTierPriceCollection> marketMakerTierPrices = new List<MarketMakerTierPriceCollection>();
                List<string> marketMakerCcyPairUpdates = new List<string>();
                Dictionary<string, List<MarketMakerProviderData>> marketMakerProviderUpdates = new Dictionary<string, List<MarketMakerProviderData>>();
                Dictionary<string, MarketMakerCorePriceSettings> marketMakerCorePriceSettingsUpdates = new Dictionary<string, MarketMakerCorePriceSettings>();
                Dictionary<string, MarketMakerCoreTieredPricesSettings> marketMakerTieredPricesUpdates = new Dictionary<string, MarketMakerCoreTieredPricesSettings>();
                Dictionary<string, MarketMakerCustomerSpreads> marketMakerCustomerSpreadUpdates = new Dictionary<string, MarketMakerCustomerSpreads>();
                Dictionary<string, MarketMakerChannelSettings> marketMakerChannelStateUpdates = new Dictionary<string, MarketMakerChannelSettings>();
                // Single-value slots: the last non-null CDQ notification and the last FL message
                // of the batch are the ones published.
                TradeHistoryDownloadAsyncResponse tradeHistoryUpdate = null;
                SessionDisconnectionEventArgs sessionDisconnectionUpdate = null;
                List<ManualRFQRequest> manualRFQRequests = new List<ManualRFQRequest>();

                // Messages are handled in array order, which decides the winner wherever a later
                // message overwrites an earlier one (CDQ, ADE, FL, FXB, GMR, MMCPV, MMSPV).
                for (int i = 0; i < jsonMessages.Count; i++)
                {
                    JArray jsonMessage = jsonMessages[i] as JArray;
                    // Element 0 is the type tag and element 1 the payload, which is turned back
                    // into text with ToString and handed to that type's parser; unrecognised tags
                    // fall to default and add nothing.
                    string messageType = jsonMessage[0].ToString();
                    switch (messageType)
                    {
                        case "SM":
                            string marketBookSubscription = jsonMessage[1].ToString();
                            MarketBookSubscriptionResponse marketBookResponse = new MarketBookSubscriptionResponse(marketBookSubscription);
                            marketBookResponses.Add(marketBookResponse);
                            break;

                        case "RM":
                            ESPQuoteBook priceUpdate = MarketDataBookProcessor.Parse(jsonMessage[1].ToString());
                            priceUpdates.Add(priceUpdate);
                            // Only the bid side is counted. Example: two RM books with 3 and 2 bid
                            // quotes give totalPriceUpdates 5 and the log line "Price updates: 5".
                            totalPriceUpdates += priceUpdate.BidQuotes.Count;
                            break;

                        case "OM":
                            string orderUpdateMessageText = jsonMessage[1].ToString();
                            OrderBase orderUpdate = OrderUpdateResponseProcessor.Parse(orderUpdateMessageText);
                            // OrderUpdateResponseProcessor returns null after logging a parse
                            // failure, so a bad order message is dropped without failing the rest
                            // of the batch.
                            if (orderUpdate == null)
                                break;
                            orderUpdates.Add(orderUpdate);
                            break;

                        case "CDQ":
                            string tradeHistoryNotificationText = jsonMessage[1].ToString();
                            TradeHistoryDownloadAsyncResponse tradesNotification = TradeQueryResponseProcessor.ParseAsyncNotification(tradeHistoryNotificationText);
                            // A null result leaves any earlier CDQ notification in place;
                            // otherwise the newest one replaces it.
                            if (tradesNotification == null)
                                break;
                            tradeHistoryUpdate = tradesNotification;
                            break;

                        case "NH":
                            ChiefDealerMessages processor = CompactMessageProcessor.Parse(jsonMessage[1].ToString());
                            cdNotifications.Add(processor);
                            // Each NH result is kept separately here and merged into one
                            // ChiefDealerMessages after the loop.
                            totalTradeUpdates += processor.TradeCollection.Count;
                            break;

                        case "TT":
                            string tradeTickUpdateText = jsonMessage[1].ToString();
                            TradeTickMessage[] tradeTickCollection = TradeTickResponseProcessor.Parse(tradeTickUpdateText);
                            // TradeTickResponseProcessor returns null only when its payload cannot
                            // be parsed as a JSON array; an empty array adds nothing.
                            if (tradeTickCollection == null)
                                break;
                            tradeTicks.AddRange(tradeTickCollection);
                            break;

                        case "FXB":
                            string fxbMidRateUpdateText = jsonMessage[1].ToString();
                            Dictionary<string, FXBenchmarkPrice> fxbPriceCollection = FXBenchmarkPriceUpdateProcessor.Parse(fxbMidRateUpdateText);
                            // Several FXB messages are merged by link id, with a later price
                            // replacing an earlier one for the same id.
                            foreach (string linkId in fxbPriceCollection.Keys)
                            {
                                fxbMidRateUpdates[linkId] = fxbPriceCollection[linkId];
                            }
                            // The key is set inside the loop to the same dictionary each time, so
                            // it is present even if the merged dictionary is empty. It is also
                            // already in the result if a later message in the batch throws.
                            responses[AsyncMessageTypes.FXBMidRateUpdates] = fxbMidRateUpdates;
                            break;

                        case "GMR":
                            string gmrMidRateUpdateText = jsonMessage[1].ToString();
                            Dictionary<string, FXBenchmarkPrice> gmrPriceCollection = FXBenchmarkPriceUpdateProcessor.Parse(gmrMidRateUpdateText);
                            // Same merge as FXB, but keyed by currency pair and kept apart from
                            // the FXB results.
                            foreach (string ccyPair in gmrPriceCollection.Keys)
                            {
                                gmrMidRateUpdates[ccyPair] = gmrPriceCollection[ccyPair];
                            }
                            responses[AsyncMessageTypes.GMRMidRateUpdates] = gmrMidRateUpdates;
                            break;

                        case "PM":
                            PositionMessage[] positionCollection = PositionsMessageProcessor.Parse(jsonMessage[1].ToString());
                            if (positionCollection == null)
                                break;
                            positionUpdates.AddRange(positionCollection);
                            break;

                        case "RFSF":
                            RFSQuoteBook rfsPriceUpdate = RFSPriceUpdateProcessor.Parse(jsonMessage[1].ToString());
                            rfsPriceUpdates.Add(rfsPriceUpdate);
                            break;

                        case "RFST":
                            List<Trade> rfsTrades = RFSTradeNotificationProcessor.Parse(jsonMessage[1].ToString());
                            rfsTradeNotifications.AddRange(rfsTrades);
                            break;

                        case "RFSE":
                            string rfsRequestStateResponseText = jsonMessage[1].ToString();
                            RFSRequestStateUpdate rfsRequestStateResponse = RFSRequestStateUpdateProcessor.Parse(rfsRequestStateResponseText);
                            rfsRequestStateUpdates.Add(rfsRequestStateResponse);
                            break;

                        case "OBV":
                            string orderBookUpdateText = jsonMessage[1].ToString();
                            OrderBookUpdateData orderBookUpdate = OrderBookUpdateProcessor.Parse(orderBookUpdateText);
                            if (orderBookUpdate == null)
                            {
                                break;
                            }
                            orderBookUpdates.Add(orderBookUpdate);
                            break;

                        case "MDSF":
                            string orderSwapPointsText = jsonMessage[1].ToString();
                            List<SwapPointsUpdateData> swapPointsList = SwapPointsUpdateProcessor.Parse(orderSwapPointsText);
                            orderSwapPointUpdates.AddRange(swapPointsList);
                            break;

                        case "NM":
                            string notificationMessageText = jsonMessage[1].ToString();
                            NotificationMessage notification = NotificationMessageProcessor.Parse(notificationMessageText);
                            if (notification == null)
                            {
                                break;
                            }
                            notificationMessages.Add(notification);
                            break;

                        case "ADE":
                            string accountDetailsText = jsonMessage[1].ToString();
                            // The list is replaced rather than appended to, so only the last ADE
                            // message of the batch is published.
                            accountDetailsUpdates = AccountDetailsUpdateProcessor.Parse(accountDetailsText);
                            break;

                        case "MMCPD":
                            string corePricedata = jsonMessage[1].ToString();
                            // Each MMCPD payload, like each MMTPD payload below, adds one entry in
                            // arrival order.
                            marketMakerCorePrices.Add(MarketMakerUpdatesProcessor.ParsePriceUpdates(corePricedata));
                            break;

                        case "MMTPD":
                            string tierPriceData = jsonMessage[1].ToString();
                            marketMakerTierPrices.Add(MarketMakerUpdatesProcessor.ParseTierPrices(tierPriceData));
                            break;

                        case "MMBV":
                            string ccypairUpdatesData = jsonMessage[1].ToString();
                            marketMakerCcyPairUpdates.AddRange(MarketMakerUpdatesProcessor.ParseCcyPairUpdates(ccypairUpdatesData));
                            break;

                        case "MMPV":
                            string providerUpdatesData = jsonMessage[1].ToString();
                            // The provider, tiered price and channel state parsers receive the
                            // batch-wide dictionary by ref, so whatever they store there
                            // accumulates over every matching message in the batch.
                            MarketMakerUpdatesProcessor.ParseProviderUpdates(providerUpdatesData, ref marketMakerProviderUpdates);
                            break;


                        case "MMCPV":
                            string cpSettingsData = jsonMessage[1].ToString();
                            MarketMakerCorePriceSettings settings = MarketMakerUpdatesProcessor.ParseCorePriceSettingsUpdates(cpSettingsData);
                            // Keyed by the settings' currency pair, so a later MMCPV for the same
                            // pair replaces the earlier one; MMSPV below works the same way.
                            marketMakerCorePriceSettingsUpdates[settings.CcyPairName] = settings;
                            break;

                        case "MMTPV":
                            string tpSettingsData = jsonMessage[1].ToString();
                            MarketMakerUpdatesProcessor.ParseTieredPricesUpdates(tpSettingsData, ref marketMakerTieredPricesUpdates);
                            break;

                        case "MMSPV":
                            string csSettingsData = jsonMessage[1].ToString();
                            MarketMakerCustomerSpreads customerSpread = MarketMakerUpdatesProcessor.ParseCustomerSpreadUpdates(csSettingsData);
                            marketMakerCustomerSpreadUpdates[customerSpread.CcyPairName] = customerSpread;
                            break;

                        case "MMCS":
                            string chSettingsData = jsonMessage[1].ToString();
                            MarketMakerUpdatesProcessor.ParseChannelStateUpdates(chSettingsData, ref marketMakerChannelStateUpdates);
                            break;

                        case "FL":
                            string logoutMessageText = jsonMessage[1].ToString();
                            // LogoutNotificationProcessor never returns null, so any FL message
                            // publishes a SessionDisconnection entry, with reason "N/A" when its
                            // payload could not be read.
                            sessionDisconnectionUpdate = LogoutNotificationProcessor.Parse(logoutMessageText);
                            break;

                        case "MRFQ":
                            string maualRfqData = jsonMessage[1].ToString();
                            MessageLogger.Instance.LogMessage(MessageLogTypes.INBOUND_MESSAGE, "ManualRFQ message received: " + maualRfqData);
                            // The raw payload is logged before parsing, and the parser is given
                            // manualRFQRequests to fill.
                            ManualRFQUpdatesProcessor.Parse(maualRfqData, manualRFQRequests);
                            break;
                        // Unknown tags still fall through to the ack collection below, so their
                        // ack ids are acknowledged even though nothing is parsed.
                        default:
                            break;

                    }

                    // this section is to collect ack id data
                    if (jsonMessage == null)
                        continue;

                    // Ack data sits at index 2 (flag) and index 3 (id), and shorter messages carry
                    // none. Example: [type, payload, "1", "42"] adds 42, while a flag of "0" or an
                    // empty id adds nothing.
                    if (jsonMessage.Count < 4)
                        continue;

                    string ackIdText = jsonMessage[3].ToString();
                    string needAcknowledgmentIndicator = jsonMessage[2].ToString();
                    if (string.IsNullOrEmpty(ackIdText))
                        continue;
                    if (string.IsNullOrEmpty(needAcknowledgmentIndicator))
                        continue;
                    if (needAcknowledgmentIndicator != "1")
                        continue;
                    // Ids are comma-joined in message order, so ids 42 then 43 give "42,43".
                    if (ackIds == string.Empty)
                    {
                        ackIds = ackIdText;
                    }
                    else
                    {
                        ackIds = ackIds + "," + ackIdText;
                    }
                }

                // Collections are published only when non-empty, so an absent key means no message
                // of that kind arrived; FXB and GMR were already published inside the loop.
                if (marketBookResponses.Count > 0)
                {
                    responses[AsyncMessageTypes.MarketBookSubscriptionResponses] = marketBookResponses;
                }

                if (priceUpdates.Count > 0)
                {
                    responses[AsyncMessageTypes.MarketDataUpdates] = priceUpdates;
                }

                if (orderUpdates.Count > 0)
                {
                    responses[AsyncMessageTypes.OrderUpdates] = orderUpdates;
                }

                if (rfsPriceUpdates.Count > 0)
                {
                    responses[AsyncMessageTypes.RFSPriceUpdates] = rfsPriceUpdates;
                }

                if (rfsTradeNotifications.Count > 0)
                {
                    responses[AsyncMessageTypes.RFSTradeNotifications] = rfsTradeNotifications;
                }

                if (rfsRequestStateUpdates.Count > 0)
                {
                    responses[AsyncMessageTypes.RFSRequestStateUpdates] = rfsRequestStateUpdates;
                }

                if (positionUpdates.Count > 0)
                {
                    responses[AsyncMessageTypes.PositionUpdates] = positionUpdates;
                }

                if (tradeTicks.Count > 0)
                {
                    responses[AsyncMessageTypes.TradeTicks] = tradeTicks;
                }

                // Tested for null rather than for count, so an ADE message that yields an empty
                // list still publishes an empty AccountDetails entry.
                if (accountDetailsUpdates != null)
                {
                    responses[AsyncMessageTypes.AccountDetails] = accountDetailsUpdates;
                }

                if (tradeHistoryUpdate != null)
                {
                    responses[AsyncMessageTypes.TradeHistoryAsyncNotification] = tradeHistoryUpdate;
                }

                if (orderBookUpdates.Count > 0)
                {
                    responses[AsyncMessageTypes.OrderBookUpdates] = orderBookUpdates;
                }

                if (orderSwapPointUpdates.Count > 0)
                {
                    responses[AsyncMessageTypes.SwapPointUpdates] = orderSwapPointUpdates;
                }

                // All NH results are flattened into one ChiefDealerMessages whose orders and
                // trades keep message order, with null or empty collections skipped. Example: NH
                // messages with 1 order and 2 trades, then 0 orders and 1 trade, give 1 order and
                // 3 trades.
                if (cdNotifications.Count > 0)
                {
                    List<OrderBase> Orders = new List<OrderBase>();
                    List<Trade> Trades = new List<Trade>();
                    for (int colIndex = 0; colIndex < cdNotifications.Count; colIndex++)
                    {
                        if (cdNotifications[colIndex].OrderCollection != null && cdNotifications[colIndex].OrderCollection.Count > 0)
                        {
                            Orders.AddRange(cdNotifications[colIndex].OrderCollection);
                        }
                        if (cdNotifications[colIndex].TradeCollection != null && cdNotifications[colIndex].TradeCollection.Count > 0)
                        {
                            Trades.AddRange(cdNotifications[colIndex].TradeCollection);
                        }
                    }
                    ChiefDealerMessages chiefDealers = new ChiefDealerMessages(Orders, Trades);
                    responses[AsyncMessageTypes.ChiefDealerNotifications] = chiefDealers;
                }

                if (marketMakerCorePrices.Count > 0)
                {
                    responses[AsyncMessageTypes.MarketMakerCorePrices] = marketMakerCorePrices;
                }

                if (marketMakerTierPrices.Count > 0)
                {
                    responses[AsyncMessageTypes.MarketMakerTierPrices] = marketMakerTierPrices;
                }

                if (marketMakerCcyPairUpdates.Count > 0)
                {
                    responses[AsyncMessageTypes.MarketMakerCcPairUpdates] = marketMakerCcyPairUpdates;
                }

                if (marketMakerProviderUpdates.Count > 0)
                {
                    responses[AsyncMessageTypes.MarketMakerProviderUpdates] = marketMakerProviderUpdates;
                }

                if (marketMakerCorePriceSettingsUpdates.Count > 0)
                {
                    responses[AsyncMessageTypes.MarketMakerCorePriceSettingsUpdates] = marketMakerCorePriceSettingsUpdates;
                }

                if (marketMakerTieredPricesUpdates.Count > 0)
                {
                    responses[AsyncMessageTypes.MarketMakerTieredPricesUpdates] = marketMakerTieredPricesUpdates;
                }

                if (marketMakerCustomerSpreadUpdates.Count > 0)
                {
                    responses[AsyncMessageTypes.MarketMakerCustomerSpreadsUpdates] = marketMakerCustomerSpreadUpdates;
                }

                if (marketMakerChannelStateUpdates.Count > 0)
                {
                    responses[AsyncMessageTypes.MarketMakerChannelStatesUpdates] = marketMakerChannelStateUpdates;
                }

                if (manualRFQRequests.Count > 0)
                {
                    responses[AsyncMessageTypes.ManualRFQUpdates] = manualRFQRequests;
                }

                if (notificationMessages.Count > 0)
                {
                    responses[AsyncMessageTypes.NotificationMessages] = notificationMessages;
                }

                if (sessionDisconnectionUpdate != null)
                {
                    responses[AsyncMessageTypes.SessionDisconnection] = sessionDisconnectionUpdate;
                }

                // The summary counts are logged only after every collection is published, and only
                // when they are non-zero.
                if (totalPriceUpdates > 0)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.INBOUND_PRICE, "Price updates: " + totalPriceUpdates.ToString());
                }

                if (tradeTicks.Count > 0)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.INBOUND_PRICE, "Trade tick updates: " + tradeTicks.Count.ToString());
                }

                if (totalTradeUpdates > 0)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.INBOUND_PRICE, "Trade notification updates: " + totalTradeUpdates.ToString());
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.INBOUND_MESSAGE, "Exception at AsyncMessageResponseProcessor.Process.", ex);
                // Clearing the ids keeps the finally block from acknowledging any message of a
                // batch that threw, including messages parsed before the failure.
                ackIds = string.Empty;
            }
            finally
            {
                // Runs on success and failure alike; after a failure ackIds is empty, so nothing
                // is added.
                if (!string.IsNullOrEmpty(ackIds))
                    UpdateAckIdList(ackIds);
            }

            return responses;
        }

        /// <summary>
        /// Guards ackIdList; being static, this one lock object is shared by every instance of the
        /// class.
        /// </summary>
        private static object lockObj = new object();
        /// <summary>
        /// Hands back all ack ids gathered since the previous call and resets the list, so each id
        /// is returned once. An empty list is returned directly without taking the lock.
        /// </summary>
        public string GetAckIdList()
        {
            if (string.IsNullOrEmpty(ackIdList))
                return ackIdList;

            string ackIds = string.Empty;
            // Reading and clearing under the same lock that UpdateAckIdList uses means ids
            // appended by a concurrent Process call land either in this result or in the next one.
            lock (lockObj)
            {
                ackIds = ackIdList;
                ackIdList = string.Empty;
            }

            return ackIds;
        }

        /// <summary>
        /// Appends one batch's comma-joined ids to the pending list, adding a separator only when
        /// the list already holds ids: "42,43" then "44" becomes "42,43,44". Empty input is
        /// ignored.
        /// </summary>
        private void UpdateAckIdList(string AckIds)
        {
            if (string.IsNullOrEmpty(AckIds))
                return;

            lock (lockObj)
            {
                if (string.IsNullOrEmpty(ackIdList))
                {
                    ackIdList = AckIds;
                }
                else
                {
                    ackIdList = ackIdList + "," + AckIds;
                }
            }
        }
        #endregion

    }
}

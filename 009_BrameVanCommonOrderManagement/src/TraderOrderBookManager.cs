/*
 * Handles the trader's own order flow. It subscribes to grid client events (submission and batch
 * acknowledgements, order updates, pending trades, active-order query results, batch
 * cancellations), to benchmark price updates and to events from the trader order book, and passes
 * each one on to the order book or to a helper. Order book events in turn drive trade
 * acknowledgement, pending-trade tracking in the reliability tracker, and publishing of the
 * trader's orders as quotes. After login, the active-order query result restores persistent
 * orders, routes each one to a book, raises ActiveOrderQueryCompleted and then cancels loop
 * orders. InitializePostLogin must run before events flow, and Clear reverses most of that setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;
using BrameVan.Common.Utils;
using BrameVan.Common.RefData;

namespace BrameVan.Common.OrderManagement
{
    /// <summary>
    /// Contains trader specific order handling logics.
    /// </summary>
    public class TraderOrderBookManager : OrderBookManager
    {
        #region Constants
        /// <summary>
        /// A failed active-order query ends the query once the tracker's retry counter reaches this
        /// value. For example, a failure reported at counter 5 clears the in-progress flags and
        /// raises ActiveOrderQueryCompleted with IsSucessfull false; a failure at counter 4 only
        /// logs.
        /// </summary>
        private const int MAX_ACTIVE_ORDER_RETRY_COUNT = 5;
        #endregion

        #region Public Events
        /// <summary>
        /// Notifies that Active Order Persistence Query is completed.
        /// </summary>
        public event EventHandler<ActiveOrderQueryStatusEventArgs> ActiveOrderQueryCompleted;
        #endregion

        #region Private Members
        /// <summary>
        /// Keeps the trade ids still awaiting confirmation. OnQueryPendingTrades adds ids and
        /// OnPendingTradesReceived removes them. Its retry counter and QueryActiveOrders flag also
        /// govern the active-order query.
        /// </summary>
        private OrderReliabilityTraker orderReliabilityTraker;
        /// <summary>
        /// Raises OrderSubmitRequested, which this class turns into SubmitOrder calls unless the
        /// loop's link id has been marked as cancelled. It is subscribed only when the user may see
        /// loop orders.
        /// </summary>
        LoopOrderManager loopOrderManager = new LoopOrderManager();
        QuotePublisher quotePublisher;
        /// <summary>
        /// Sends an acknowledgement for each processed trade id that OnESPTradesProcessed passes to
        /// it.
        /// </summary>
        TradeAcknowledgementManager tradeAcknowledgementManager;
        #endregion

        #region Construction and Initialization
        /// <summary>
        /// Default constructor for TraderOrderBookManager.
        /// </summary>
        public TraderOrderBookManager() : base(OrderBook.ESPOrderBookInstance)
        {
            orderReliabilityTraker = new OrderReliabilityTraker();
            quotePublisher = new QuotePublisher();
            tradeAcknowledgementManager = new TradeAcknowledgementManager();
        }

        /// <summary>
        /// Perfroms post login initialization for TraderOrderBookManager object.
        /// </summary>
        public void InitializePostLogin()
        {
            // This flag is raised before any subscription. It stays set until
            // OnActiveOrdersReceived either reports success or gives up at the retry limit.
            AppData.ActiveOrderQueryIsInProgress = true;

            // Each handler is removed before it is re-added, so repeated post-login calls leave a
            // single subscription. The additions sit in finally, so they still happen if a removal
            // throws.
            try
            {
                GridAPIClient.Instance.OrderSubmissionAcknowledged -= OnOrderSubmissionAcknowledged;
                GridAPIClient.Instance.OrderUpdateReceived -= OnOrderUpdateReceived;
                GridAPIClient.Instance.OrderBatchCancellationAcknowledged -= OnOrderBatchCancellationAcknowledged;
                GridAPIClient.Instance.PendingTradesReceived -= OnPendingTradesReceived;
                GridAPIClient.Instance.ActiveOrdersReceived -= OnActiveOrdersReceived;
                GridAPIClient.Instance.OrderBatchSubmissionAcknowledged -= OnOrderBatchSubmissionAcknowledged;

                BenchmarkDataStore.GetInstance().BenchmarkPriceUpdateAvailable -= OnBenchmarkPriceUpdateAvailable;

                OrderBook.ESPOrderBookInstance.TradesProcessed -= OnESPTradesProcessed;
                OrderBook.ESPOrderBookInstance.QueryPendingTrades -= OnQueryPendingTrades;
                OrderBook.ESPOrderBookInstance.OrderSubmitted -= OnESPOrderSubmitted;
                OrderBook.ESPOrderBookInstance.OrderUpdated -= OnESPOrderUpdated;

                OrderBook.ESPOrderBookInstance.OrderClosed -= OnESPOrderClosed;


                
            }
            finally
            {
                GridAPIClient.Instance.OrderSubmissionAcknowledged += OnOrderSubmissionAcknowledged;
                GridAPIClient.Instance.OrderUpdateReceived += OnOrderUpdateReceived;
                GridAPIClient.Instance.OrderBatchCancellationAcknowledged += OnOrderBatchCancellationAcknowledged;
                GridAPIClient.Instance.PendingTradesReceived += OnPendingTradesReceived;
                GridAPIClient.Instance.ActiveOrdersReceived += OnActiveOrdersReceived;
                GridAPIClient.Instance.OrderBatchSubmissionAcknowledged += OnOrderBatchSubmissionAcknowledged;

                BenchmarkDataStore.GetInstance().BenchmarkPriceUpdateAvailable += OnBenchmarkPriceUpdateAvailable;

                OrderBook.ESPOrderBookInstance.TradesProcessed += OnESPTradesProcessed;
                OrderBook.ESPOrderBookInstance.QueryPendingTrades += OnQueryPendingTrades;
                OrderBook.ESPOrderBookInstance.OrderSubmitted += OnESPOrderSubmitted;
                OrderBook.ESPOrderBookInstance.OrderUpdated += OnESPOrderUpdated;

                OrderBook.ESPOrderBookInstance.OrderClosed += OnESPOrderClosed;
                OrderBook.ESPOrderBookInstance.OrderCancelled += OnESPOrderCancelled;
            }

            orderReliabilityTraker.Start();
            tradeAcknowledgementManager.InitializePostLogin();

            // Clears link ids cancelled in an earlier session, so loop orders can submit again
            // after a new login.
            cancelledLoopOrderLinkIds.Clear();

            if (AppData.UserPermissionsObj.ShowLoopOrders)
            {
                // The loop manager's submit event is removed before it is added. Repeated
                // post-login calls therefore leave exactly one handler attached.
                loopOrderManager.IntializePostLogin();
                loopOrderManager.OrderSubmitRequested-=OnLoopOrderManagerOrderSubmitRequested;
                loopOrderManager.OrderSubmitRequested+=OnLoopOrderManagerOrderSubmitRequested;
            }

        }

        

        /// <summary>
        /// Handle Loop Order
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnLoopOrderManagerOrderSubmitRequested(object sender, LoopOrderRequestEventArgs e)
        {
            // A loop whose link id was marked by MarkLoopOrdersForCancellation stops here. It is
            // logged but its next order is not submitted.
            if (e == null || e.OrderRequestObj == null) return;
            if (cancelledLoopOrderLinkIds.Contains(e.LoopOrderLinkId))
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ORDER_MESSAGE, "Loop Order ends for Liink Id: " + e.LoopOrderLinkId);
                return;
            }

            SubmitOrder(e.OrderRequestObj);
        }

        /// <summary>
        /// Submits a bactch of OrderRequest objects.
        /// </summary>
        /// <param name="OrderRequests"></param>
        public void SubmitOrderBatch(List<OrderRequest> OrderRequests)
        {
            // The list must not be null. Every request is added to the order book and logged
            // first, and then the whole list goes to the grid in one batch call; its
            // acknowledgements come back through OnOrderBatchSubmissionAcknowledged.
            foreach (OrderRequest orderRequestObj in OrderRequests)
            {
                OrderBook.ESPOrderBookInstance.AddOrderRequest(orderRequestObj);

                MessageLogger.Instance.LogMessage(MessageLogTypes.ORDER_MESSAGE, "Submitting Order: " + orderRequestObj.ClientOrderId + "|" + orderRequestObj.CcyPair + "|" +
                                orderRequestObj.BuySell.ToString() + "|" + Converter.ConvertToString(orderRequestObj.OrderAmount) + "|" + orderRequestObj.TradeChannel);
            }
            GridAPIClient.Instance.SubmitOrderBatch(OrderRequests);
        }

        public void CancelAllOrders()
        {
            // Issues one cancel request per non-null open order, carrying only its OrderId. A null
            // or empty list returns without doing anything.
            List<Order> ordlist = OrderBook.ESPOrderBookInstance.GetAllOpenOrders();

            if (ordlist == null || ordlist.Count == 0)
            {
                return;
            }

            for (int i = 0; i < ordlist.Count; i++)
            {
                Order openOrder = ordlist[i];
                if (openOrder != null)
                {
                    OrderCancelEventArgs OrderCancelEArgsObj = new OrderCancelEventArgs();
                    OrderCancelEArgsObj.OrderId = openOrder.OrderId;
                    CancelOrder(OrderCancelEArgsObj);
                }
            }
        }

        public void MarkLoopOrdersForCancellation()
        {
            try
            {
                // Adds every loop link id currently in the order book to the cancellation list,
                // which OnLoopOrderManagerOrderSubmitRequested checks before each submission. An
                // exception is logged and not rethrown, so ids added before the failure stay
                // marked.
                List<string> loopOrderLinkIdList = orderBook.GetAllLoopOrderLinkIds();
                foreach (string linkId in loopOrderLinkIdList)
                {
                    AddLinkIdToCancellationList(linkId);
                }
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception Occured at TraderOrderBookManager.MarkLoopOrdersForCancellation ", e);
            }
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Clears the object.
        /// </summary>
        public void Clear()
        {
            // Each singleton and helper is null-checked, and the whole teardown is wrapped so that
            // a failure is logged instead of propagated. A throw partway through leaves the
            // remaining steps undone.
            try
            {
                if (GridAPIClient.Instance != null)
                {
                    GridAPIClient.Instance.OrderSubmissionAcknowledged -= OnOrderSubmissionAcknowledged;
                    GridAPIClient.Instance.OrderUpdateReceived -= OnOrderUpdateReceived;
                    GridAPIClient.Instance.OrderBatchCancellationAcknowledged -= OnOrderBatchCancellationAcknowledged;
                    GridAPIClient.Instance.PendingTradesReceived -= OnPendingTradesReceived;
                    GridAPIClient.Instance.ActiveOrdersReceived -= OnActiveOrdersReceived;
                    GridAPIClient.Instance.OrderBatchSubmissionAcknowledged -= OnOrderBatchSubmissionAcknowledged;

                    BenchmarkDataStore.GetInstance().BenchmarkPriceUpdateAvailable -= OnBenchmarkPriceUpdateAvailable;
                }

                if (OrderBook.ESPOrderBookInstance != null)
                {
                    OrderBook.ESPOrderBookInstance.TradesProcessed -= OnESPTradesProcessed;
                    OrderBook.ESPOrderBookInstance.QueryPendingTrades -= OnQueryPendingTrades;

                    OrderBook.ESPOrderBookInstance.OrderSubmitted -= OnESPOrderSubmitted;
                    OrderBook.ESPOrderBookInstance.OrderUpdated -= OnESPOrderUpdated;

                    OrderBook.ESPOrderBookInstance.OrderClosed -= OnESPOrderClosed;
                }

                if (orderReliabilityTraker != null)
                {
                    orderReliabilityTraker.Disponse();
                }

                if (quotePublisher != null)
                {
                    quotePublisher.Clear();
                }

                if (tradeAcknowledgementManager != null)
                {
                    tradeAcknowledgementManager.Clear();
                }

                // The cancellation list is also emptied in InitializePostLogin, so loop
                // cancellations do not carry over from one session to the next.
                cancelledLoopOrderLinkIds.Clear();
                loopOrderManager.ReleaseResources();
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderBookManager.Clear", ex);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Hanldes OrderUpdate.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOrderUpdateReceived(object sender, OrderUpdateEventArgs e)
        {
            // The update is handled in two passes. The first logs each non-null order with
            // comma-joined id lists; for example, verified ids A and B give "A,B,". The second
            // passes each entry to the order book, so every order is logged before the book reacts
            // to any of them.
            if (e == null || e.OrderCollection == null || e.OrderCollection.Count == 0) return;


            for (int i = 0; i < e.OrderCollection.Count; i++)
            {
                if (e.OrderCollection[i] != null)
                {
                    string tradeIds = string.Empty;
                    if (e.OrderCollection[i].TradeNotificationUpdates != null)
                    {
                        foreach (Trade trade in e.OrderCollection[i].TradeNotificationUpdates)
                        {
                            tradeIds += trade.TradeId + ",";
                        }
                    }
                    string pendingAckTradeIds = string.Empty;
                    if (e.OrderCollection[i].VerifiedTradeIds != null)
                    {
                        foreach (string TradeId in e.OrderCollection[i].VerifiedTradeIds)
                        {
                            pendingAckTradeIds += TradeId + ",";
                        }
                    }
                    
                    MessageLogger.Instance.LogMessage(MessageLogTypes.ORDER_MESSAGE, "Order Update Message Received at OrderBookManager. OrderId: " + e.OrderCollection[i].OrderId
                        + " |" + pendingAckTradeIds + "|" + tradeIds);

                    WriteToAutomationLog(e.OrderCollection[i]);
                }
            }

            for (int i = 0; i < e.OrderCollection.Count; i++)
            {
                OrderBook.ESPOrderBookInstance.HandlerOrderUpdate(e.OrderCollection[i]);
            }   
        }

        /// <summary>
        /// Handles OrderSubmissionAcknowledgement.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOrderSubmissionAcknowledged(object sender, OrderSubmissionAckEventArgs e)
        {
            if (e == null || e.RequestObj == null) return;


            // The acknowledgement itself is written to the automation log whether it succeeded or
            // failed. The order is logged separately, after the book has handled it.
            if (AppData.IsAutomationEnabled)
            {
                AutomationLogger.Instance.Log(e.GetAutomationEvent(), e);
            }

            // On failure, the error code is logged and the request goes to
            // HandleOrderSubmissionFailure. On success, the order id is logged, along with
            // MetaData for loop orders, and the order is registered through HandleOrderSubmission.
            if (!e.Successful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ORDER_MESSAGE, "Order Submission Failed for Client Order Id: " + e.RequestObj.ClientOrderId + ". Error Message :" + e.ErrorCode);
                OrderBook.ESPOrderBookInstance.HandleOrderSubmissionFailure(e.RequestObj);
                return;
            }

            string responseMsg = "Order Submission successful for Client Order Id: " + e.RequestObj.ClientOrderId + ", Order Id:" + e.OrderObj.OrderId;
            if (e.OrderObj.ExecutionStrategyType == OrderTypes.Loop)
            {
                responseMsg += ", Loop Details: " + e.OrderObj.MetaData;
            }
            MessageLogger.Instance.LogMessage(MessageLogTypes.ORDER_MESSAGE, responseMsg);

            OrderBook.ESPOrderBookInstance.HandleOrderSubmission(e.OrderObj);

            WriteToAutomationLog(e.OrderObj);
        }

        /// <summary>
        /// Handles OrderSubmissionAcknowledgement for OrderBatchSubmission.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOrderBatchSubmissionAcknowledged(object sender, OrderBatchSubmissionAckEventArgs e)
        {
            // Each acknowledgement in the batch goes through the single-order handler, so batch
            // and single submissions share the same success and failure handling.
            if (e == null) return;

            foreach (OrderSubmissionAckEventArgs args in e.OrderSubmissionAckEventArgsList)
            {
                OnOrderSubmissionAcknowledged(sender, args);
            }
        }

        private void OnOrderBatchCancellationAcknowledged(object sender, OrderBatchCancellationAckEventArgs e)
        {
            if (e == null) return;

            // Only a failed batch cancellation changes order book state; a successful one is only
            // logged.
            if (!e.Successful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ORDER_MESSAGE, "Order batch cancellation Failed");
                OrderBook.ESPOrderBookInstance.ProcessOrderBatchCancellationFailure();
                return;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.ORDER_MESSAGE, "Order batch cancellation successful");
        }

        /// <summary>
        /// Handles Trades Processed at ECN Level. (Not Order Book Level)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnESPTradesProcessed(object sender, TradesProcessedEventArgs e)
        {
            // Acknowledges each processed trade by its id. Null trades, trades without an id and
            // trades flagged by RestorePersistentOrders are skipped.
            if (e == null || e.Trades == null || e.Trades.Count == 0) return;

            foreach (Trade trade in e.Trades)
            {
                if (trade == null || string.IsNullOrEmpty(trade.TradeId) || trade.ReceivedInPersistenceOrderQuery)
                {
                    // we should not acknowledge trade recevied in persistence query as the trades belonggs to old sequence.
                    // In that case, Update message will handle ack notification. 
                    continue;
                }

                tradeAcknowledgementManager.AcknowledgeTrade(trade.TradeId);
            }
        }

        /// <summary>
        /// Handles QueryPendingTrades Event From OrderBook and passes it to OrderReliabilityTraker.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnQueryPendingTrades(object sender, QueryPendingTradesEventArgs e)
        {
            // Missing or empty id lists are ignored; otherwise the ids are added to the tracker's
            // pending list.
            if (e == null || e.TradeIds == null || e.TradeIds.Count == 0) return;
            orderReliabilityTraker.AddTradesToPendingList(e.TradeIds);
        }

        /// <summary>
        /// Handles PendingTrades Received Event from GridApi. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPendingTradesReceived(object sender, TradeUpdateEventArgs e)
        {
            // Trades are first written to the automation log, then applied to the book, and only
            // then removed from the tracker's pending list. So an id stays pending until the book
            // has processed its trade.
            if (e == null || e.TradeCollection == null || e.TradeCollection.Count == 0) return;

            foreach (Trade trade in e.TradeCollection)
            {
                WriteToAutomationLog(trade);
            }

            OrderBook.ESPOrderBookInstance.ProcessPendingTrades(e.TradeCollection);
            // Ids are taken from every trade in the received collection, in order.
            List<string> tradeIds = e.TradeCollection.Select((Trade t) => { return t.TradeId; }).ToList();
            orderReliabilityTraker.RemoveTradesFromPendingList(tradeIds);
        }

        /// <summary>
        /// Handles ActiveOrderQueryCompleted. i.e OrderPersistence Query Response.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnActiveOrdersReceived(object sender, ActiveOrderQueryEventArgs e)
        {
            if (e == null) return;

            // A failure below the retry limit only logs, leaving the in-progress flag set and
            // QueryActiveOrders unchanged. At the limit both are cleared and listeners are told
            // the query failed. On success both are cleared and the returned orders are restored.
            if (!e.Successful)
            {
                MessageLogger.Instance.LogMessage("Persistent Order Query is failed, Attempt:" + orderReliabilityTraker.ActiveOrderQueryRetryCounter);
                if (orderReliabilityTraker.ActiveOrderQueryRetryCounter >= MAX_ACTIVE_ORDER_RETRY_COUNT)
                {
                    AppData.ActiveOrderQueryIsInProgress = false;
                    orderReliabilityTraker.QueryActiveOrders = false;
                    if (ActiveOrderQueryCompleted != null)
                    {
                        ActiveOrderQueryCompleted(this, new ActiveOrderQueryStatusEventArgs() { IsSucessfull = false });
                    }
                }
            }
            else
            {
                MessageLogger.Instance.LogMessage("Persistent Order Query is Sucessfull.");

                orderReliabilityTraker.QueryActiveOrders = false;
                AppData.ActiveOrderQueryIsInProgress = false;
                RestorePersistentOrders(e.OrderCollection);
            }
        }

        /// <summary>
        /// Restores Persistent Orders
        /// </summary>
        /// <param name="PersistentOrders"></param>
        private void RestorePersistentOrders(List<OrderBase> PersistentOrders)
        {
            // Runs in two passes. First, every order and each of its trades is flagged as coming
            // from the persistence query, so that OnESPTradesProcessed skips acknowledging those
            // trades when the book processes them. Second, each order is routed to a book.
            if (PersistentOrders == null) return;
            foreach (OrderBase order in PersistentOrders)
            {
                if (order == null) continue;
                order.ReceivedInPersistenceOrderQuery = true;
                // An order without trade notifications has no trades to flag.
                if (order.TradeNotificationUpdates == null) continue;
                foreach (Trade trade in order.TradeNotificationUpdates)
                {
                    if (trade == null) continue;
                    trade.ReceivedInPersistenceOrderQuery = true;
                }
            }

            // The user's own orders go to the trader book. Other users' orders go to the chief
            // dealer book only when the user may view organization orders. Otherwise the order is
            // logged with its organization and customer and is not added to any book.
            foreach (OrderBase order in PersistentOrders)
            {
                WriteToAutomationLog(order);
                if (order.IsLoggedInUserOrder)
                {
                    OrderBook.ESPOrderBookInstance.HandleOrderSubmission(order);
                }
                else if (AppData.UserPermissionsObj.ViewOrdersForOrganization)
                {
                    ChiefDealerOrderBook.ESPOrderBookInstance.HandleOrderSubmission(order);
                }
                else
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.ORDER_MESSAGE, "Order received in PersistentOrderResponse is Ignored. OrderId:" + order.OrderId +"|" + order.CustomerOrg + "|" +order.CustomerId );
                }
            }

            // Notify that Order Query is completed.
            if (ActiveOrderQueryCompleted != null)
            {
                ActiveOrderQueryCompleted(this, new ActiveOrderQueryStatusEventArgs() { IsSucessfull = true });
            }

            // Runs last, after the restored orders are in their books and listeners have been
            // notified.
            CancelLoopOrders();
        }

        /// <summary>
        /// Handler OrderCancel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnESPOrderCancelled(object sender, OrderUpdatedEventArgs e)
        {
            // Only loop orders that reached the completed or expired state are treated as closed
            // here; all other cancellations are ignored.
            if (e == null || string.IsNullOrEmpty(e.ClientOrderId) || e.OrderObj == null) return;

            if (e.OrderObj.ExecutionStrategyType != OrderTypes.Loop) return;

            if (e.OrderObj.OrderState == OrderStates.ORDER_COMPLETED || e.OrderObj.OrderState == OrderStates.ORDER_EXPIRED)
            {
                OnESPOrderClosed(sender, e);
            }
        }

        /// <summary>
        /// Handles OrderClosed from OrderBook.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnESPOrderClosed(object sender, OrderUpdatedEventArgs e)
        {
            if (e == null || string.IsNullOrEmpty(e.ClientOrderId) || e.OrderObj == null) return;

            // Only orders with a recorded fill-at-market request trigger the follow-up order, but
            // the quote is republished for every closed order.
            if (fillAtMktRequestsDictionary.ContainsKey(e.OrderObj.OrderId))
            {
                SubmitFillAtMktOrder(e.OrderObj);
            }

            PublishOrderAsQuote(e.OrderObj.OrderId);
        }

        /// <summary>
        /// Handles OrderUpdated from OrderBook.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnESPOrderUpdated(object sender, OrderUpdatedEventArgs e)
        {
            // Works from e.OrderId alone. The quote is republished before the amend state is
            // recalculated.
            if (e == null || string.IsNullOrEmpty(e.ClientOrderId)) return;
            PublishOrderAsQuote(e.OrderId);
            UpdateOrderAllowAmendState(e.OrderId);
        }

        /// <summary>
        /// Handles OrderSubmitted from OrderBook.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnESPOrderSubmitted(object sender, OrderUpdatedEventArgs e)
        {
            // Unlike the other order book handlers, this one checks the order id rather than the
            // client order id.
            if (e == null || string.IsNullOrEmpty(e.OrderId)) return;
            PublishOrderAsQuote(e.OrderId);
        }

        /// <summary>
        /// Handles OrderBookUpdate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOrderBookUpdateReceived(object sender, OrderBookUpdateEventArgs e)
        {

        }

        /// <summary>
        /// Handles BenchmarkPriceUpdate Events From Grid and forwards the updated currency pairs to the OrderBook.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBenchmarkPriceUpdateAvailable(object sender, BenchmarkPriceUpdateEventArgs e)
        {
            // An empty UpdatedCcyPairs list is still forwarded; only a missing list is ignored.
            if (e == null || e.UpdatedCcyPairs == null) return;

            OrderBook.ESPOrderBookInstance.HandleOrderRateUpdate(e.UpdatedCcyPairs);           
        }

        /// <summary>
        /// Publishes the given order as a quote
        /// </summary>
        /// <param name="OrderId"></param>
        private void PublishOrderAsQuote(string OrderId)
        {
            // Does nothing unless the user may display their own orders in the full book. The
            // order is looked up again in the trader book by id, so the publisher gets the book's
            // copy rather than the event's.
            if (string.IsNullOrEmpty(OrderId)) return;
            if (!AppData.UserPermissionsObj.DisplayUserOwnOrdersInFullbook) return;

            Order orderObj = OrderBook.ESPOrderBookInstance.GetOrderByOrderId(OrderId);
            quotePublisher.PublishQuotesFromOrder(orderObj);
        }
        #endregion

        #region Automation
        /// <summary>
        /// Only when automation is enabled, formats and logs the order, then each of its trade
        /// notifications through the Trade overload.
        /// </summary>
        private void WriteToAutomationLog(OrderBase OrderBaseObj)
        {
            if (OrderBaseObj == null) return;

            if (!AppData.IsAutomationEnabled)
            {
                return;
            }

            OrderBaseObj.ApplyFormatting();
            AutomationLogger.Instance.Log(OrderBaseObj.GetAutomationEvent(), OrderBaseObj.GetAutomationLog());
            if (OrderBaseObj.TradeNotificationUpdates == null) return;
            foreach (Trade TradeObj in OrderBaseObj.TradeNotificationUpdates)
            {
                WriteToAutomationLog(TradeObj);
            }
        }

        private void WriteToAutomationLog(Trade TradeObj)
        {
            if (TradeObj == null) return;

            // Trades without an id are never written to the automation log.
            if (string.IsNullOrEmpty(TradeObj.TradeId)) return;

            if (!AppData.IsAutomationEnabled)
            {
                return;
            }

            TradeObj.ApplyFormatting();
            AutomationLogger.Instance.Log(TradeObj.GetAutomationEvent(), TradeObj.GetAutomationLog());
        }


        #endregion

        protected override string InstanceName
        {
            get { return "Trader"; }
        }
    }
}

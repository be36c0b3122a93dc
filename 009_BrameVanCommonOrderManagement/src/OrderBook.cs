// OrderBook: written for this repository from its callers (the order book managers, the
// reliability tracker, the loop and chief dealer parts in 009 and the blotters and status views
// of 003). It holds the user's ESP orders and the order requests still waiting for their
// submission acknowledgement, applies order updates and trades to them and tells its listeners.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.OrderManagement
{
    /// <summary>
    /// ESP client level order book of the logged-in user. Orders are keyed by OrderId; requests
    /// sent but not yet acknowledged are kept by ClientOrderId in PendingOrderRequests.
    /// </summary>
    public class OrderBook
    {
        #region Events

        public event EventHandler<OrderUpdatedEventArgs> OrderSubmitted;
        public event EventHandler<OrderUpdatedEventArgs> OrderSubmissionFailed;
        public event EventHandler<OrderUpdatedEventArgs> OrderSubmissionPending;
        public event EventHandler<OrderUpdatedEventArgs> OrderPending;
        public event EventHandler<OrderUpdatedEventArgs> OrderUpdated;
        public event EventHandler<OrderUpdatedEventArgs> OrderClosed;
        public event EventHandler<OrderUpdatedEventArgs> OrderCancelled;
        public event EventHandler<OrderUpdatedEventArgs> OrderCancellationFailed;
        public event EventHandler<OrderUpdatedEventArgs> OrderRestated;
        public event EventHandler<OrderUpdatedEventArgs> OrderAmended;
        public event EventHandler<TradesProcessedEventArgs> TradesProcessed;
        public event EventHandler<QueryPendingTradesEventArgs> QueryPendingTrades;
        public event EventHandler<OpenOrdersCountChangedEventArg> OpenOrdersCountChanged;
        public event EventHandler<OrdersCountChangedEventArgs> SuspendedOrdersCountChanged;

        #endregion

        #region Members

        protected static object createObjectLock = new object();
        private static OrderBook espOrderBook = null;

        private ConcurrentDictionary<string, Order> orders = new ConcurrentDictionary<string, Order>();
        private Dictionary<string, OrderRequest> pendingOrderRequests = new Dictionary<string, OrderRequest>();
        /// <summary>
        /// Last state the server reported for each order, so a refused cancel can put the order
        /// back into it.
        /// </summary>
        private ConcurrentDictionary<string, OrderStates> receivedStates = new ConcurrentDictionary<string, OrderStates>();

        #endregion

        protected OrderBook()
        {
        }

        /// <summary>
        /// The logged-in user's order book, created on first use.
        /// </summary>
        public static OrderBook ESPOrderBookInstance
        {
            get
            {
                if (espOrderBook == null)
                {
                    lock (createObjectLock)
                    {
                        if (espOrderBook == null)
                        {
                            espOrderBook = new OrderBook();
                        }
                    }
                }
                return espOrderBook;
            }
        }

        /// <summary>
        /// True where fill price and amounts are built from the trades instead of taken from the
        /// server's order update.
        /// </summary>
        protected virtual bool ComputeFilledAmountUsingTrades
        {
            get { return false; }
        }

        /// <summary>
        /// Order requests sent and not yet acknowledged, by ClientOrderId.
        /// </summary>
        public Dictionary<string, OrderRequest> PendingOrderRequests
        {
            get { return pendingOrderRequests; }
        }

        public Order this[string OrderId]
        {
            get { return GetOrderByOrderId(OrderId); }
        }

        #region Submission

        public void AddOrderRequest(OrderRequest OrderRequestObj)
        {
            if (OrderRequestObj == null || string.IsNullOrEmpty(OrderRequestObj.ClientOrderId))
                return;

            lock (pendingOrderRequests)
            {
                pendingOrderRequests[OrderRequestObj.ClientOrderId] = OrderRequestObj;
            }
        }

        /// <summary>
        /// A submitted order (acknowledged, restored or first seen in an update) enters the book.
        /// An order already held is updated instead.
        /// </summary>
        public void HandleOrderSubmission(OrderBase OrderBaseObj)
        {
            if (OrderBaseObj == null || string.IsNullOrEmpty(OrderBaseObj.OrderId))
                return;

            OrderRequest requestObj = RemovePendingRequest(OrderBaseObj.ClientOrderId);

            if (orders.ContainsKey(OrderBaseObj.OrderId))
            {
                HandlerOrderUpdate(OrderBaseObj);
                return;
            }

            Order orderObj = new Order(OrderBaseObj);
            List<Trade> newTrades;
            lock (orderObj.SyncObject)
            {
                // The trades are taken through ProcessTrade, so amounts and state follow from them.
                orderObj.VerifiedTrades.Clear();
                newTrades = ProcessTrades(orderObj, OrderBaseObj.TradeNotificationUpdates);
                if (requestObj != null && !string.IsNullOrEmpty(requestObj.ViewId))
                    orderObj.ViewId = requestObj.ViewId;
                orderObj.TradingEvent = TradingEvents.OrderSubmitted;
                orderObj.UnfilledAmount = orderObj.OrderAmount - orderObj.FilledAmount;
                orderObj.ApplyFormatting();
                orderObj.UpdatedProperties.Clear();
            }

            if (!orders.TryAdd(orderObj.OrderId, orderObj))
            {
                HandlerOrderUpdate(OrderBaseObj);
                return;
            }
            receivedStates[orderObj.OrderId] = OrderBaseObj.OrderState;

            MessageLogger.Instance.LogMessage(MessageLogTypes.ORDER_MESSAGE, "Order added to OrderBook: " + orderObj.OrderId + "|" + orderObj.ClientOrderId + "|" + orderObj.OrderState.ToString());

            Raise(OrderSubmitted, orderObj, true);
            RaiseTradeEvents(orderObj, newTrades, OrderBaseObj.VerifiedTradeIds);
            if (orderObj.IsClosed)
                Raise(OrderClosed, orderObj, true);
            NotifyOpenOrdersCountChanged();
        }

        public void HandleOrderSubmissionFailure(OrderRequest OrderRequestObj)
        {
            if (OrderRequestObj == null)
                return;

            RemovePendingRequest(OrderRequestObj.ClientOrderId);

            Order orderObj = new Order(OrderRequestObj);
            orderObj.ViewId = OrderRequestObj.ViewId;
            orderObj.OrderState = OrderStates.Failed;
            orderObj.TradingEvent = TradingEvents.OrderSubmissionFailed;
            orderObj.ApplyFormatting();

            MessageLogger.Instance.LogMessage(MessageLogTypes.ORDER_MESSAGE, "Order submission failed at OrderBook: " + OrderRequestObj.ClientOrderId);
            Raise(OrderSubmissionFailed, orderObj, false);
        }

        /// <summary>
        /// The request has waited too long for its acknowledgement: it is flagged so the warning
        /// is given once, and stays pending.
        /// </summary>
        public void HandleOrderSubmissionPending(OrderRequest OrderRequestObj)
        {
            if (OrderRequestObj == null || OrderRequestObj.TimeoutWarningIssued)
                return;

            OrderRequestObj.TimeoutWarningIssued = true;

            Order orderObj = new Order(OrderRequestObj);
            orderObj.ViewId = OrderRequestObj.ViewId;
            orderObj.TradingEvent = TradingEvents.OrderPending;
            orderObj.ApplyFormatting();

            MessageLogger.Instance.LogMessage(MessageLogTypes.ORDER_MESSAGE, "Order submission pending at OrderBook: " + OrderRequestObj.ClientOrderId);
            Raise(OrderSubmissionPending, orderObj, true);
        }

        #endregion

        #region Updates

        /// <summary>
        /// Applies an order update from the server. An order the book does not hold yet is added.
        /// </summary>
        public void HandlerOrderUpdate(OrderBase OrderBaseObj)
        {
            if (OrderBaseObj == null || string.IsNullOrEmpty(OrderBaseObj.OrderId))
                return;

            Order orderObj = GetOrderByOrderId(OrderBaseObj.OrderId);
            if (orderObj == null)
            {
                HandleOrderSubmission(OrderBaseObj);
                return;
            }

            List<string> updatedProperties = new List<string>();
            List<Trade> newTrades;
            bool wasClosed;
            OrderStates oldState;
            lock (orderObj.SyncObject)
            {
                wasClosed = orderObj.IsClosed;
                oldState = orderObj.OrderState;
                updatedProperties.AddRange(orderObj.UpdatedProperties);
                orderObj.BeginEdit();

                // An update older than the one applied keeps only its trades.
                bool stale = OrderBaseObj.Version != 0 && OrderBaseObj.Version < orderObj.Version;
                if (!stale)
                {
                    orderObj.Version = OrderBaseObj.Version;
                    orderObj.OrderAmount = OrderBaseObj.OrderAmount;
                    orderObj.Price = OrderBaseObj.Price;
                    orderObj.StopPrice = OrderBaseObj.StopPrice;
                    orderObj.MaxDisplaySize = OrderBaseObj.MaxDisplaySize;
                    orderObj.ExpiryTime = OrderBaseObj.ExpiryTime;
                    orderObj.LastModifiedTime = OrderBaseObj.LastModifiedTime;
                    orderObj.OrderExecutionState = OrderBaseObj.OrderExecutionState;
                    orderObj.PendingAmount = OrderBaseObj.PendingAmount;
                    if (!ComputeFilledAmountUsingTrades)
                    {
                        orderObj.FillPrice = OrderBaseObj.FillPrice;
                        orderObj.FilledAmountReceived = OrderBaseObj.FilledAmountReceived;
                        orderObj.UnfilledAmountReceived = OrderBaseObj.UnfilledAmountReceived;
                    }
                    if (OrderBaseObj.VerifiedTradeIds != null)
                        orderObj.VerifiedTradeIds = new List<string>(OrderBaseObj.VerifiedTradeIds);
                    // An update carrying metadata (an amended loop leg or if-done order) replaces
                    // it, and the if-done TP/SL prices and loop details are read from it again.
                    if (OrderBaseObj.MetaData != null)
                    {
                        orderObj.MetaData = OrderBaseObj.MetaData;
                        OrderMetadataProcessor.Process(orderObj);
                    }
                    receivedStates[orderObj.OrderId] = OrderBaseObj.OrderState;
                }

                // The trades are applied before the state, so an order seen closed holds its trades.
                newTrades = ProcessTrades(orderObj, OrderBaseObj.TradeNotificationUpdates);
                if (!stale)
                    orderObj.OrderState = GetNextState(orderObj, OrderBaseObj.OrderState);
                orderObj.UnfilledAmount = orderObj.OrderAmount - orderObj.FilledAmount;

                OrderStates state = orderObj.OrderState;
                if (state == OrderStates.Suspended || state == OrderStates.Resumed)
                    orderObj.SuspendResumeIsInProgress = false;
                if (state == OrderStates.Amended || state == OrderStates.Restated || orderObj.IsClosed)
                    orderObj.AmendmentIsInProgress = false;
                if (state != oldState)
                    orderObj.TradingEvent = GetTradingEvent(state, orderObj.TradingEvent);

                orderObj.ApplyingFormattingForUpdatedProperties();
                // A property named before and after the processing is raised once.
                foreach (string property in orderObj.UpdatedProperties)
                    if (!updatedProperties.Contains(property))
                        updatedProperties.Add(property);
                orderObj.UpdatedProperties.Clear();
            }

            orderObj.EndEdit(updatedProperties);

            OrderStates newState = orderObj.OrderState;
            if (newState != oldState)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ORDER_MESSAGE, "Order state changed at OrderBook: " + orderObj.OrderId + "|" + oldState.ToString() + "->" + newState.ToString());
                if (newState == OrderStates.Cancelled || newState == OrderStates.Expired)
                    Raise(OrderCancelled, orderObj, true);
                else if (newState == OrderStates.Amended)
                    Raise(OrderAmended, orderObj, true);
                else if (newState == OrderStates.Restated)
                    Raise(OrderRestated, orderObj, true);
                else if (newState == OrderStates.NotifPending)
                    Raise(OrderPending, orderObj, true);
            }

            RaiseTradeEvents(orderObj, newTrades, OrderBaseObj.VerifiedTradeIds);
            Raise(OrderUpdated, orderObj, true);
            if (!wasClosed && orderObj.IsClosed)
                Raise(OrderClosed, orderObj, true);
            NotifyOpenOrdersCountChanged();
        }

        /// <summary>
        /// Trade details received after a query: each trade goes to its order in this book; trades
        /// of orders the book does not hold are left alone.
        /// </summary>
        public void ProcessPendingTrades(List<Trade> Trades)
        {
            if (Trades == null || Trades.Count == 0)
                return;

            Dictionary<string, List<Trade>> tradesByOrder = new Dictionary<string, List<Trade>>();
            foreach (Trade tradeObj in Trades)
            {
                if (tradeObj == null || string.IsNullOrEmpty(tradeObj.OrderId))
                    continue;
                if (!tradesByOrder.ContainsKey(tradeObj.OrderId))
                    tradesByOrder[tradeObj.OrderId] = new List<Trade>();
                tradesByOrder[tradeObj.OrderId].Add(tradeObj);
            }

            foreach (KeyValuePair<string, List<Trade>> orderTrades in tradesByOrder)
            {
                Order orderObj = GetOrderByOrderId(orderTrades.Key);
                if (orderObj == null)
                    continue;

                List<string> updatedProperties = new List<string>();
                List<Trade> newTrades;
                bool wasClosed;
                lock (orderObj.SyncObject)
                {
                    wasClosed = orderObj.IsClosed;
                    updatedProperties.AddRange(orderObj.UpdatedProperties);
                    orderObj.BeginEdit();
                    newTrades = ProcessTrades(orderObj, orderTrades.Value);
                    orderObj.ApplyingFormattingForUpdatedProperties();
                    // A property named before and after the processing is raised once.
                    foreach (string property in orderObj.UpdatedProperties)
                        if (!updatedProperties.Contains(property))
                            updatedProperties.Add(property);
                    orderObj.UpdatedProperties.Clear();
                }
                orderObj.EndEdit(updatedProperties);

                if (newTrades.Count == 0)
                    continue;
                RaiseTradeEvents(orderObj, newTrades, null);
                Raise(OrderUpdated, orderObj, true);
                if (!wasClosed && orderObj.IsClosed)
                    Raise(OrderClosed, orderObj, true);
            }
            NotifyOpenOrdersCountChanged();
        }

        /// <summary>
        /// The server refused to cancel: the order leaves Cancelling for the state last reported.
        /// </summary>
        public void ProcessOrderCancellationFailure(string ClientOrderId)
        {
            Order orderObj = GetOrderByClientOrderId(ClientOrderId);
            if (orderObj == null)
                return;

            RestoreStateAfterCancellationFailure(orderObj);
            NotifyOpenOrdersCountChanged();
        }

        /// <summary>
        /// The server answered an amendment: the order is no longer being amended and can be
        /// amended again.
        /// </summary>
        public void ProcessOrderAmendmentAcknowledgement(string OrderId)
        {
            Order orderObj = GetOrderByOrderId(OrderId);
            if (orderObj == null || !orderObj.AmendmentIsInProgress)
                return;

            lock (orderObj.SyncObject)
            {
                orderObj.AmendmentIsInProgress = false;
            }
            Raise(OrderUpdated, orderObj, true);
        }

        public void ProcessOrderBatchCancellationFailure()
        {
            foreach (Order orderObj in orders.Values)
            {
                if (orderObj.OrderState == OrderStates.Cancelling)
                    RestoreStateAfterCancellationFailure(orderObj);
            }
            NotifyOpenOrdersCountChanged();
        }

        /// <summary>
        /// Benchmark prices of the pairs changed: open orders of these pairs take the new mid as
        /// their market rate.
        /// </summary>
        public void HandleOrderRateUpdate(List<string> CcyPairs)
        {
            if (CcyPairs == null || CcyPairs.Count == 0)
                return;

            foreach (Order orderObj in GetAllOpenOrders())
            {
                if (!CcyPairs.Contains(orderObj.CcyPair))
                    continue;

                var price = BenchmarkDataStore.GetInstance().GetBenchmarkPrice(orderObj.CcyPair);
                if (price == null || price.Mid == 0)
                    continue;

                List<string> updatedProperties;
                lock (orderObj.SyncObject)
                {
                    orderObj.BeginEdit();
                    orderObj.MarketRate = price.Mid;
                    orderObj.ApplyingFormattingForUpdatedProperties();
                    updatedProperties = new List<string>(orderObj.UpdatedProperties);
                    orderObj.UpdatedProperties.Clear();
                }
                orderObj.EndEdit(updatedProperties);
            }
        }

        /// <summary>
        /// Pairs disabled for trading (rapid hit protection) block Fill@Mkt on their open orders.
        /// </summary>
        public void HandleTradingCcyPairUpdated(List<string> DisabledCcyPairs)
        {
            foreach (Order orderObj in GetAllOpenOrders())
            {
                bool disabled = DisabledCcyPairs != null && DisabledCcyPairs.Contains(orderObj.CcyPair);
                if (orderObj.RapidHitProtectionEnabled == disabled)
                    continue;

                lock (orderObj.SyncObject)
                {
                    orderObj.RapidHitProtectionEnabled = disabled;
                }
                orderObj.EndEdit(new List<string> { "AllowFillAtMarket" });
                Raise(OrderUpdated, orderObj, true);
            }
        }

        #endregion

        #region Notifications

        public void NotifyOrderUpdate(string OrderId)
        {
            Order orderObj = GetOrderByOrderId(OrderId);
            if (orderObj == null)
                return;

            Raise(OrderUpdated, orderObj, true);
        }

        /// <summary>
        /// A trade of the order was cancelled (the order has already taken it off); an order it
        /// closed is reported cancelled.
        /// </summary>
        public void NotifyTradeCancellation(string OrderId)
        {
            Order orderObj = GetOrderByOrderId(OrderId);
            if (orderObj == null)
                return;

            orderObj.TradingEvent = TradingEvents.TradeCancelled;
            if (orderObj.IsClosed)
                Raise(OrderCancelled, orderObj, true);
            Raise(OrderUpdated, orderObj, true);
            NotifyOpenOrdersCountChanged();
        }

        public void NotifyOpenOrdersCountChanged()
        {
            List<Order> openOrders = GetAllOpenOrders();
            int suspended = 0;
            foreach (Order orderObj in openOrders)
            {
                if (orderObj.OrderState == OrderStates.Suspended)
                    suspended++;
            }

            if (OpenOrdersCountChanged != null)
                OpenOrdersCountChanged(this, new OpenOrdersCountChangedEventArg { Count = openOrders.Count });

            if (SuspendedOrdersCountChanged != null)
                SuspendedOrdersCountChanged(this, new OrdersCountChangedEventArgs { SuspenedOrdersCount = suspended, NonSuspenedOrdersCount = openOrders.Count - suspended, OpenOrdersCount = openOrders.Count });
        }

        #endregion

        #region Look-ups

        public Order GetOrderByOrderId(string OrderId)
        {
            if (string.IsNullOrEmpty(OrderId))
                return null;

            Order orderObj;
            orders.TryGetValue(OrderId, out orderObj);
            return orderObj;
        }

        public Order GetOrderByClientOrderId(string ClientOrderId)
        {
            if (string.IsNullOrEmpty(ClientOrderId))
                return null;

            foreach (Order orderObj in orders.Values)
            {
                if (orderObj.ClientOrderId == ClientOrderId)
                    return orderObj;
            }
            return null;
        }

        /// <summary>
        /// The other leg of a TP/SL (OUO) pair: the order with the same OUO group id.
        /// </summary>
        public Order GetTPSLOrderOtherLeg(Order OrderObj)
        {
            if (OrderObj == null || string.IsNullOrEmpty(OrderObj.OUOGroupId))
                return null;

            foreach (Order orderObj in orders.Values)
            {
                if (orderObj.OUOGroupId == OrderObj.OUOGroupId && orderObj.OrderId != OrderObj.OrderId)
                    return orderObj;
            }
            return null;
        }

        /// <summary>
        /// Orders neither closed nor in a pre-rate final state.
        /// </summary>
        public List<Order> GetAllOpenOrders()
        {
            List<Order> openOrders = new List<Order>();
            foreach (Order orderObj in orders.Values)
            {
                if (!orderObj.IsClosed && !orderObj.InPreRateFinalState)
                    openOrders.Add(orderObj);
            }
            return openOrders;
        }

        public List<string> GetAllOrderIds()
        {
            return new List<string>(orders.Keys);
        }

        /// <summary>
        /// Link ids of the open loop orders.
        /// </summary>
        public List<string> GetAllLoopOrderLinkIds()
        {
            List<string> linkIds = new List<string>();
            foreach (Order orderObj in GetAllOpenOrders())
            {
                if (!string.IsNullOrEmpty(orderObj.LoopOrderLinkId) && !linkIds.Contains(orderObj.LoopOrderLinkId))
                    linkIds.Add(orderObj.LoopOrderLinkId);
            }
            return linkIds;
        }

        public void Clear()
        {
            orders.Clear();
            receivedStates.Clear();
            lock (pendingOrderRequests)
            {
                pendingOrderRequests.Clear();
            }
            NotifyOpenOrdersCountChanged();
        }

        #endregion

        #region Private

        private OrderRequest RemovePendingRequest(string ClientOrderId)
        {
            if (string.IsNullOrEmpty(ClientOrderId))
                return null;

            lock (pendingOrderRequests)
            {
                OrderRequest requestObj;
                if (pendingOrderRequests.TryGetValue(ClientOrderId, out requestObj))
                    pendingOrderRequests.Remove(ClientOrderId);
                return requestObj;
            }
        }

        /// <summary>
        /// A closed order stays closed, and a cancel in progress stays in Cancelling until the
        /// server closes the order or refuses the cancel.
        /// </summary>
        private static OrderStates GetNextState(Order OrderObj, OrderStates Received)
        {
            bool receivedClosed = Received == OrderStates.Filled || Received == OrderStates.Cancelled || Received == OrderStates.Expired
                || Received == OrderStates.PreRateFilled || Received == OrderStates.PreRateCancelled || Received == OrderStates.PreRateExpired;

            if (OrderObj.IsClosed && !receivedClosed)
                return OrderObj.OrderState;
            if (OrderObj.OrderState == OrderStates.Cancelling && !receivedClosed)
                return OrderStates.Cancelling;
            return Received;
        }

        private static TradingEvents GetTradingEvent(OrderStates State, TradingEvents Current)
        {
            switch (State)
            {
                case OrderStates.Cancelled: return TradingEvents.OrderCanceled;
                case OrderStates.Expired: return TradingEvents.OrderExpired;
                case OrderStates.Amended: return TradingEvents.OrderAmended;
                case OrderStates.NotifPending: return TradingEvents.OrderPending;
                case OrderStates.Filled:
                case OrderStates.Partial: return TradingEvents.TradeVerified;
                default: return TradingEvents.OrderUpdated;
            }
        }

        /// <summary>
        /// Runs the trades through the order; returns those new to it. For the chief dealer's
        /// book the amounts and fill price are then rebuilt from the trades.
        /// </summary>
        private List<Trade> ProcessTrades(Order OrderObj, List<Trade> Trades)
        {
            List<Trade> newTrades = new List<Trade>();
            if (Trades != null)
            {
                foreach (Trade tradeObj in Trades)
                {
                    if (tradeObj != null && OrderObj.ProcessTrade(tradeObj))
                        newTrades.Add(tradeObj);
                }
            }

            if (ComputeFilledAmountUsingTrades)
                OrderObj.UpdateFilledAmountUsingTrades();
            else
                OrderObj.UpdateOrderState();
            return newTrades;
        }

        /// <summary>
        /// Reports the new trades, and asks for the verified trades the order has not received.
        /// </summary>
        private void RaiseTradeEvents(Order OrderObj, List<Trade> NewTrades, List<string> VerifiedTradeIds)
        {
            if (NewTrades != null && NewTrades.Count > 0 && TradesProcessed != null)
                TradesProcessed(this, new TradesProcessedEventArgs { Trades = NewTrades });

            if (VerifiedTradeIds == null || VerifiedTradeIds.Count == 0)
                return;

            List<string> received = new List<string>();
            foreach (Trade tradeObj in OrderObj.VerifiedTrades)
            {
                if (tradeObj != null)
                    received.Add(tradeObj.TradeId);
            }

            List<string> missing = new List<string>();
            foreach (string tradeId in VerifiedTradeIds)
            {
                if (!string.IsNullOrEmpty(tradeId) && !received.Contains(tradeId) && !missing.Contains(tradeId))
                    missing.Add(tradeId);
            }

            if (missing.Count > 0 && QueryPendingTrades != null)
                QueryPendingTrades(this, new QueryPendingTradesEventArgs { TradeIds = missing });
        }

        private void RestoreStateAfterCancellationFailure(Order OrderObj)
        {
            List<string> updatedProperties;
            lock (OrderObj.SyncObject)
            {
                if (OrderObj.OrderState != OrderStates.Cancelling)
                    return;

                OrderStates previous;
                if (!receivedStates.TryGetValue(OrderObj.OrderId, out previous) || previous == OrderStates.Cancelling)
                    previous = OrderStates.Pending;

                OrderObj.BeginEdit();
                OrderObj.OrderState = previous;
                OrderObj.TradingEvent = TradingEvents.OrderCancellationFailed;
                OrderObj.ApplyingFormattingForUpdatedProperties();
                updatedProperties = new List<string>(OrderObj.UpdatedProperties);
                OrderObj.UpdatedProperties.Clear();
            }
            OrderObj.EndEdit(updatedProperties);

            Raise(OrderCancellationFailed, OrderObj, false);
            Raise(OrderUpdated, OrderObj, true);
        }

        private void Raise(EventHandler<OrderUpdatedEventArgs> Handler, Order OrderObj, bool Successful)
        {
            if (Handler == null)
                return;

            try
            {
                Handler(this, new OrderUpdatedEventArgs { ClientOrderId = OrderObj.ClientOrderId, OrderId = OrderObj.OrderId, OrderObj = OrderObj, ViewId = OrderObj.ViewId, IsSucessfull = Successful });
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderBook event handler, OrderId: " + OrderObj.OrderId, ex);
            }
        }

        #endregion
    }
}

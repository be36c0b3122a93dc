/*
 * Merges a downloaded trade history response into the blotter's trade and order repositories.
 * Process checks the result and, on the first run only, restores the cache and finds the earliest
 * trade or order date. It then suspends blotter message processing, hands active orders to a
 * background task, and filters the orders and attaches their trades. Those orders go through the
 * order books so that only closed ones remain. Trades are filtered, both lists are merged with
 * what the repositories already hold, and processing resumes in a finally block. The completed
 * event fires only when both repository updates report success; otherwise an error is shown and
 * the failed event fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrameVan.Portable;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Common.Data;
using BrameVan.Common.OrderManagement;
using BrameVan.Portable.GlobalData;
using Order = BrameVan.Common.GridAPI.Order;

namespace PrineLia.UI
{
    /// <summary>
    /// Holds no per-download state besides the comparers and the view, so one instance can handle
    /// each download in turn through Process.
    /// </summary>
    internal class TradeHistoryProcessor
    {
        /// <summary>
        /// Raised synchronously from Process. FromTradeDate is DateTime.MinValue when the cache was
        /// already restored or the restored response held no trades or orders.
        /// </summary>
        public event EventHandler<TradeHistoryCompleteEventArgs> TradeHisoryProcessingCompleted;

        /// <summary>
        /// Raised both when the download itself failed and when a repository update did not succeed
        /// or threw; handlers get a plain EventArgs.
        /// </summary>
        public event EventHandler TradeHisoryProcessingFailed;

        /// <summary>
        /// Identifies a trade by TradeId, BuySell and OrderId; used both to deduplicate downloaded
        /// trades and to find repository trades absent from the download.
        /// </summary>
        private TradeComparer tradeComparer;

        /// <summary>
        /// Identifies an Order by OrderId alone, so a downloaded closed order replaces the
        /// repository copy with the same id.
        /// </summary>
        private OrderComparer orderComparer;

        /// <summary>
        /// Used only to list the orders dropped for lack of organization view permission, for
        /// logging.
        /// </summary>
        private OrderBaseComparer orderBaseComparer;

        /// <summary>
        /// Supplies the UI Dispatcher, the status and error display methods, and the
        /// TradeHistoryHelperObj that owns the restored cache.
        /// </summary>
        MonitoringViews monitoringViews;


        public TradeHistoryProcessor(MonitoringViews MonitoringViewsObj)
        {
            monitoringViews = MonitoringViewsObj;
            tradeComparer = new TradeComparer();
            orderComparer = new OrderComparer();
            orderBaseComparer = new OrderBaseComparer();
        }

        /// <summary>
        /// Runs the chief dealer handling on a separate task, so Process neither waits for it nor
        /// sees its exceptions in its own try block. Users without organization order view
        /// permission skip it entirely.
        /// </summary>
        private void ProcessActiveOrders(List<OrderBase> Orders)
        {
            if (!AppData.UserPermissionsObj.ViewOrdersForOrganization)
                return;

            Task task = new Task(
               () =>
               {
                   ChiefDealerMessageController.Instance.ProcessActiveOrdersReceivedInTradeHistory(Orders);
               }
               );

            task.Start();
        }

        /// <summary>
        /// Every UI update here goes through Dispatcher.BeginInvoke, so it is queued for the UI
        /// thread rather than run inline; the events, however, are raised on the calling thread.
        /// </summary>
        public void Process(TradeHistoryDownloadEventArgs TradeHistoryDownloadEventArgsObj)
        {
            // A failed download or a missing TradeHistory ends processing before the blotter is
            // suspended, so nothing needs resuming on this path.
            if (!TradeHistoryDownloadEventArgsObj.IsSuccessful || TradeHistoryDownloadEventArgsObj.TradeHistory == null)
            {
                monitoringViews.Dispatcher.BeginInvoke(new Action<string>(monitoringViews.ShowError), MessageDisplayUtils.Instance.GetDisplayText("ID_TRADE_HISTORY_FAILURE"));
                MessageLogger.Instance.LogMessage("No Messages received in TradeHistoryDownload.");
                if (TradeHisoryProcessingFailed != null)
                    TradeHisoryProcessingFailed(this, new EventArgs());
                return;
            }

            monitoringViews.Dispatcher.BeginInvoke(new Action<string>(monitoringViews.UpdateStatus), MessageDisplayUtils.Instance.GetDisplayText("PROCESSING_TRADE_HISTORY_RESPONSE"));
            var tHistory = TradeHistoryDownloadEventArgsObj.TradeHistory;


            // MinValue serves as the "no date found" marker that the completed event passes on
            // unchanged when no minimum is computed.
            DateTime tradeDateLowest = DateTime.MinValue;

            bool tradeSuccess = false;
            bool orderSuccess = false;
            try
            {
                MessageLogger.Instance.LogMessage("No of Trade Messages received in trade history response:" + tHistory.TradeCollection.Count.ToString());
                MessageLogger.Instance.LogMessage("No of Order Messages received in trade history response:" + tHistory.OrderCollection.Count.ToString());
                MessageLogger.Instance.LogMessage("No of Active Order Messages received in trade history response:" + tHistory.ActiveOrderCollection.Count.ToString());


                // Counts are logged before and after RestoreCache, which receives the same
                // TradeHistory object, so any change it makes to the collections shows in the log.
                if (!monitoringViews.TradeHistoryHelperObj.IsCacheRestored)
                {
                    monitoringViews.TradeHistoryHelperObj.RestoreCache(TradeHistoryDownloadEventArgsObj.TradeHistory);
                    MessageLogger.Instance.LogMessage("No of Trade Messages after restoring  cache:" + tHistory.TradeCollection.Count.ToString());
                    MessageLogger.Instance.LogMessage("No of Order Messages after restoring  cache:" + tHistory.OrderCollection.Count.ToString());

                    // The trade minimum takes priority: with trades on day 3 and day 5 and orders
                    // on day 1, the result is day 3. The order minimum only fills in when there
                    // were no trades.
                    if (tHistory.TradeCollection.Count != 0)
                        tradeDateLowest = tHistory.TradeCollection.Min(t => t.TradeDate);

                    if (tHistory.OrderCollection.Count != 0)
                    {
                        DateTime orderDateLowest = tHistory.OrderCollection.Min(o => o.TradeDate);
                        if (tradeDateLowest == DateTime.MinValue)
                            tradeDateLowest = orderDateLowest;
                    }
                }

                List<Order> tempOrders = new List<Order>();
                // Every step from here runs while live blotter updates are held back; the finally
                // block guarantees ResumeMessageProcessing even if a step throws.
                BlottersDataStrore.Instance.SuspendMessageProcessing();
                Thread.Sleep(1000);

                ProcessActiveOrders(tHistory.ActiveOrderCollection);
                // Orders must be filtered before trades. FilterDownloadedOrders reads
                // tHistory.TradeCollection to attach REJECTED trades, and FilterDownloadedTrades
                // then removes REJECTED and ALLOCATED entries from that same list in place.
                List<OrderBase> tempDownloadedOrders = FilterDownloadedOrders(tHistory);
                tempOrders = ProcessOrders(tempDownloadedOrders);
              
                List<Trade> tempDownloadedTrades = FilterDownloadedTrades(TradeHistoryDownloadEventArgsObj.TradeHistory.TradeCollection);
                // Repository trades missing from the download are appended so the update keeps
                // them. With repository T1, T2 and download T2, T3, the result is T2, T3, T1, and
                // the downloaded T2 wins.
                List<Trade> tradesFromcache = BlottersDataStrore.Instance.TradesRepository.Except(tempDownloadedTrades, tradeComparer).ToList();
                if (tradesFromcache.Count > 0)
                    tempDownloadedTrades.AddRange(tradesFromcache);

                foreach (var trade in tempDownloadedTrades)
                {
                    // Formatting is applied to cached trades as well as downloaded ones, since
                    // both go into the same update.
                    trade.ApplyFormatting(true);
                }

                // If this call throws, orderSuccess keeps its false value and the failure branch
                // runs.
                tradeSuccess = BlottersDataStrore.Instance.UpdateTradesRepository(tempDownloadedTrades);
                // Orders still held in the repository but not returned as closed in this download
                // are kept, matched by OrderId alone.
                List<Order> ordersFromCache = BlottersDataStrore.Instance.OrdersRepository.Except(tempOrders, orderComparer).ToList();
                if (ordersFromCache.Count > 0)
                    tempOrders.AddRange(ordersFromCache);

                orderSuccess = BlottersDataStrore.Instance.UpdateOrdersRepository(tempOrders);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; the success flags then decide which event
                // is raised.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at TradeHistoryProcessor.Process: ", ex);
            }
            finally
            {
                BlottersDataStrore.Instance.ResumeMessageProcessing();
            }

            // The condition reduces to both updates returning true.
            if (tradeSuccess && orderSuccess != false)
            {
                if (TradeHisoryProcessingCompleted != null)
                    TradeHisoryProcessingCompleted(this, new TradeHistoryCompleteEventArgs() { FromTradeDate = tradeDateLowest });
            }
            else

            {
                monitoringViews.Dispatcher.BeginInvoke(new Action<string>(monitoringViews.ShowError), MessageDisplayUtils.Instance.GetDisplayText("PROCESSING_FAILED_STATUS_MSG"));
                if (TradeHisoryProcessingFailed != null)
                    TradeHisoryProcessingFailed(this, new EventArgs());
            }
        }

        /// <summary>
        /// Modifies the caller's list: REJECTED and ALLOCATED trades are removed from it directly.
        /// Distinct then keeps the first occurrence of each TradeId, BuySell and OrderId
        /// combination. Without organization trade permission, only trades whose Trader equals
        /// UserInfo.UserName are returned.
        /// </summary>
        private List<Trade> FilterDownloadedTrades(List<Trade> DownloadedTrades)
        {
            List<Trade> active = DownloadedTrades.Where((trade) =>
            {
                return trade.TradingEvent == TradingEvents.REJECTED || trade.TradingEvent == TradingEvents.ALLOCATED;
            }).ToList<Trade>();

            foreach (Trade Trade in active)
            {
                MessageLogger.Instance.LogMessage("Trade History: Dropping Trade Message OrderId: " + Trade.TradeId + "|" + Trade.TradingEvent.ToString());
                DownloadedTrades.Remove(Trade);
            }

            // From here the local refers to a new list, so the caller's list loses the removed
            // events but keeps its duplicates.
            DownloadedTrades = DownloadedTrades.Distinct(tradeComparer).ToList();
            if (AppData.UserPermissionsObj.ViewTradesForOrganization)
                return DownloadedTrades;

            List<Trade> loggedInUserTrades = DownloadedTrades.Where((trade) =>
            {
                return trade.Trader == UserInfo.UserName;
            }).ToList<Trade>();

            // Dropped trades are logged only when the user filter actually removed something.
            if (loggedInUserTrades.Count != DownloadedTrades.Count)
            {
                var droppedTrades = DownloadedTrades.Where((trade) =>
               {
                   return trade.Trader != UserInfo.UserName;
               }).ToList<Trade>();
                
                foreach (Trade trade in droppedTrades)
                    MessageLogger.Instance.LogMessage(string.Format("Blotter: Chief dealer trade received and dropped. Order Id: {0} Trade Id: {1} Trader:{2} Reason: No permission for org view.",trade.OrderId,trade.TradeId, trade.Trader));

            }

            return loggedInUserTrades;
        }

        /// <summary>
        /// Each non-null order is applied to the logged-in user's OrderBook or to
        /// ChiefDealerOrderBook and then read back by OrderId. The returned list holds the order
        /// book's objects, not the downloaded ones.
        /// </summary>
        private List<Order> ProcessOrders(List<OrderBase> TradeHistoryOrderList)
        {
            List<Order> OrderList = new List<Order>();
            if (TradeHistoryOrderList.Count == 0)
                return OrderList; 

            foreach (OrderBase TradeHistoryOrder in TradeHistoryOrderList)
            {
                if(TradeHistoryOrder != null)
                {
                    Order orderBookOrder = null;

                    if (TradeHistoryOrder.IsLoggedInUserOrder)
                    {
                        OrderBook.ESPOrderBookInstance.HandlerOrderUpdate(TradeHistoryOrder);
                        orderBookOrder = OrderBook.ESPOrderBookInstance.GetOrderByOrderId(TradeHistoryOrder.OrderId);
                    }
                    else
                    {
                        ChiefDealerOrderBook.ESPOrderBookInstance.HandlerOrderUpdate(TradeHistoryOrder);
                        orderBookOrder = ChiefDealerOrderBook.ESPOrderBookInstance.GetOrderByOrderId(TradeHistoryOrder.OrderId);
                    }

                    if (orderBookOrder != null)
                    {
                        // CancelledTrades was filled from REJECTED trades in
                        // FilterDownloadedOrders; each one is applied to the order book copy
                        // before the closed check.
                        if (TradeHistoryOrder.CancelledTrades != null && TradeHistoryOrder.CancelledTrades.Count > 0)
                        {
                            foreach (var trade in TradeHistoryOrder.CancelledTrades)
                            {
                                orderBookOrder.ProcessCancelledTrade(trade, true);
                            }
                        }

                        // Only closed orders are returned; the filled amount is recomputed from
                        // trades after the cancellations have been applied.
                        if(orderBookOrder.IsClosed)
                        {
                            orderBookOrder.UpdateFilledAmountUsingTrades();
                            orderBookOrder.ApplyFormatting();
                            OrderList.Add(orderBookOrder);
                        }
                        else
                        {
                            string logtext = "Skipping Active Downloaded Order: " + orderBookOrder.OrderId + "|" + orderBookOrder.BuySell.ToString() + "|" + orderBookOrder.OrderState.ToString();
                            MessageLogger.Instance.LogMessage(logtext);
                        }
                    }
                    else
                    { 
                        // Reached when the order book has no entry for the id after the update.
                        string logtext = "Error Occred while processing , Dropping the Order: " + TradeHistoryOrder.OrderId + "|" + TradeHistoryOrder.BuySell.ToString() + "|" + TradeHistoryOrder.OrderState.ToString();
                        MessageLogger.Instance.LogMessage(logtext);
                    }                
                }
            }
                     
            return OrderList;
        }

        /// <summary>
        /// Returns an empty list when the response has no orders. Otherwise it keeps one entry per
        /// OrderId, the one with the latest LastModifiedTime; for example, entries modified at t1
        /// and a later t2 keep t2. It then applies the permission filter and attaches matching
        /// trades.
        /// </summary>
        private List<OrderBase> FilterDownloadedOrders(TradeHistoryData TradeHistoryDataObj)
        {
            List<OrderBase> tempOrderCollection = TradeHistoryDataObj.OrderCollection;

            //first check if the tradehistory response contains any order.
            if (tempOrderCollection == null || tempOrderCollection.Count == 0)
                return new List<OrderBase>();

            //Remove Duplicates
            IEnumerable<OrderBase> uneqOrders = tempOrderCollection.GroupBy(order => order.OrderId).Select(grp => grp.OrderByDescending(a => a.LastModifiedTime).First());
            List<OrderBase> tempOrders = uneqOrders.ToList();
            //Check User has permission for Process/Display other organization orders in blotter
            if (!AppData.UserPermissionsObj.ViewOrdersForOrganization)
            {
                // Without organization view permission, only orders flagged as the logged-in
                // user's are kept.
                List<OrderBase> ordersCurrentUserOrg = tempOrders.Where((order) =>
                {
                    return order.IsLoggedInUserOrder;
                }).ToList<OrderBase>();

                if (ordersCurrentUserOrg.Count != tempOrders.Count)
                {
                    var droppedOrders = tempOrders.Except(ordersCurrentUserOrg,orderBaseComparer);

                    foreach(OrderBase order in droppedOrders)  
                        MessageLogger.Instance.LogMessage(string.Format("Blotter: Chief dealer order received and dropped. Order Id: {0} Amount: {1}  State: {2} Trader:{3} Reason: No permission for org view.",order.OrderId, Converter.ConvertToString(order.OrderAmount), order.OrderState.ToString(), order.CustomerId));
                }

                
                // The filtered list replaces the deduplicated one even when nothing was dropped,
                // which makes no difference since the contents match.
                tempOrders = ordersCurrentUserOrg;

            }

            // Trade attachment is skipped when either side is empty, leaving each order's trade
            // lists as they came.
            if (tempOrders.Count > 0 && TradeHistoryDataObj.TradeCollection != null && TradeHistoryDataObj.TradeCollection.Count > 0)
            {
                Dictionary<string, List<Trade>> tradeNotificationMapping = new Dictionary<string, List<Trade>>();
                Dictionary<string, List<Trade>> cancelledTradesMapping = new Dictionary<string, List<Trade>>();

                for (int i = 0; i < TradeHistoryDataObj.TradeCollection.Count; i++)
                {
                    Trade currTrade = TradeHistoryDataObj.TradeCollection[i];

                    // Trades with no OrderId cannot be keyed, so they are ignored; trading events
                    // other than the two below are ignored too.
                    if (currTrade == null || currTrade.OrderId == null)
                        continue;

                    switch (currTrade.TradingEvent)
                    {
                        // Partial fills are grouped per OrderId in response order, to become the
                        // order's trade notification updates.
                        case TradingEvents.PARTIAL_FILL:
                            {
                                List<Trade> tradeList = null;

                                if (!tradeNotificationMapping.ContainsKey(currTrade.OrderId))
                                {
                                    tradeList = new List<Trade>();
                                    tradeNotificationMapping[currTrade.OrderId] = tradeList;
                                }
                                else
                                { tradeList = tradeNotificationMapping[currTrade.OrderId]; }

                                tradeList.Add(currTrade);
                            }
                            break;
                        // Rejected trades are grouped separately and later processed as cancelled
                        // trades by ProcessCancelledTrade.
                        case TradingEvents.REJECTED:
                            {
                                List<Trade> cancelledTrades = null;

                                if (!cancelledTradesMapping.ContainsKey(currTrade.OrderId))
                                {
                                    cancelledTrades = new List<Trade>();
                                    cancelledTradesMapping[currTrade.OrderId] = cancelledTrades;
                                }
                                else
                                { cancelledTrades = cancelledTradesMapping[currTrade.OrderId]; }

                                cancelledTrades.Add(currTrade);
                            }
                            break;
                    }
                }


                // Trades are appended to each order's existing lists; orders without matching
                // trades are left untouched.
                foreach (OrderBase orderObj in tempOrders)
                {
                    if (tradeNotificationMapping.ContainsKey(orderObj.OrderId))
                        orderObj.TradeNotificationUpdates.AddRange(tradeNotificationMapping[orderObj.OrderId]);

                    if (cancelledTradesMapping.ContainsKey(orderObj.OrderId))
                        orderObj.CancelledTrades.AddRange(cancelledTradesMapping[orderObj.OrderId]);

                }
            }
            return tempOrders;
        }
    }

    /// <summary>
    /// Equal trades share TradeId, BuySell and OrderId. The hash XORs the three field hashes, with
    /// null or empty ids contributing 0, so equal trades always hash alike.
    /// </summary>
    class TradeComparer : IEqualityComparer<Trade>
    {
        //https://msdn.microsoft.com/en-us/library/bb338049.aspx
        public bool Equals(Trade x,Trade y)
        {
            //Check whether the compared objects reference the same data.
            if (Object.ReferenceEquals(x, y)) 
                return true;

            //Check whether any of the compared objects is null.
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                return false;            

            //Check whether the objects' properties are equal.
            return x.TradeId == y.TradeId && x.BuySell == y.BuySell && x.OrderId == y.OrderId;
        }

        // If Equals() returns true for a pair of objects 
        // then GetHashCode() must return the same value for these objects.

        public int GetHashCode(Trade TradeObj)
        {
            //Check whether the object is null
            if (Object.ReferenceEquals(TradeObj, null)) return 0;

            //Get hash code for the TradeId field if it is not null.
            int hashTradeId = string.IsNullOrEmpty(TradeObj.TradeId) ? 0 : TradeObj.TradeId.GetHashCode();

            //Get hash code for the BuySell field.
            int hashTradeBuySell = TradeObj.BuySell.GetHashCode();

            //Get hash code for the OrderId field if it is not null.
            int hashOrderId = string.IsNullOrEmpty(TradeObj.OrderId) ? 0 : TradeObj.OrderId.GetHashCode();

            //Calculate the hash code for the Trade.
            return hashTradeId ^ hashTradeBuySell ^ hashOrderId;
        }
      
    }

    /// <summary>
    /// Equality and hashing use OrderId only, so two Order objects with the same id count as one in
    /// Except.
    /// </summary>
    class OrderComparer : IEqualityComparer<Order>
    {
        //https://msdn.microsoft.com/en-us/library/bb338049.aspx
        public bool Equals(Order x, Order y)
        {
            //Check whether the compared objects reference the same data.
            if (Object.ReferenceEquals(x, y))
                return true;

            //Check whether any of the compared objects is null.
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                return false;

            //Check whether the objects' properties are equal.
            return x.OrderId == y.OrderId;
        }

        // If Equals() returns true for a pair of objects 
        // then GetHashCode() must return the same value for these objects.

        public int GetHashCode(Order OrderObj)
        {
            //Check whether the object is null
            if (Object.ReferenceEquals(OrderObj, null)) return 0;

            //Get hash code for the OrderId field if it is not null.
            int hashOrderId = string.IsNullOrEmpty(OrderObj.OrderId) ? 0 : OrderObj.OrderId.GetHashCode();

            // Null and empty OrderId both hash to 0, while Equals still tells them apart with ==;
            // this costs only extra collisions.
            return hashOrderId;
        }

    }

    /// <summary>
    /// The same OrderId-only rule as OrderComparer, applied to OrderBase for the permission logging
    /// in FilterDownloadedOrders.
    /// </summary>
    class OrderBaseComparer : IEqualityComparer<OrderBase>
    {
        //https://msdn.microsoft.com/en-us/library/bb338049.aspx
        public bool Equals(OrderBase x, OrderBase y)
        {
            //Check whether the compared objects reference the same data.
            if (Object.ReferenceEquals(x, y))
                return true;

            //Check whether any of the compared objects is null.
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                return false;

            //Check whether the objects' properties are equal.
            return x.OrderId == y.OrderId;
        }

        // If Equals() returns true for a pair of objects 
        // then GetHashCode() must return the same value for these objects.

        public int GetHashCode(OrderBase OrderObj)
        {
            //Check whether the object is null
            if (Object.ReferenceEquals(OrderObj, null)) return 0;

            //Get hash code for the OrderId field if it is not null.
            int hashOrderId = string.IsNullOrEmpty(OrderObj.OrderId) ? 0 : OrderObj.OrderId.GetHashCode();

            // As in OrderComparer, an id-less order hashes to 0.
            return hashOrderId;
        }

    }
}

/*
 * Keeps order state in step with the server by polling on a one-second timer. Each tick may
 * re-query active orders, raises a pending alert for order requests still waiting after the
 * configured time, hands late order requests to a background PendingOrderQueryProcessor that asks
 * the server for their submission state, requests order details for orders whose fills may be
 * incomplete, and re-queries trade ids held in pendingTradesQueue every five seconds until callers
 * remove them. Start must run before anything is polled and Disponse stops the timer. Every
 * interval is a difference of millisecond timestamps kept in fields or on each OrderRequest.
 */
using BrameVan.Common.GridAPI;
using BrameVan.Portable.Finance;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.Utils;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace BrameVan.Common.OrderManagement
{
    /// <summary>
    /// Only changes to pendingTradesQueue take queueLock; the other fields are read and written by
    /// the timer callback without a lock.
    /// </summary>
    internal class OrderReliabilityTraker
    {
        #region constants

        /// <summary>
        /// Tick period in ms; the other constants are also ms and are compared with differences of
        /// GetCurrentTimeInMs values.
        /// </summary>
        public const int ORDER_STATUS_CHECK_INTERVAL = 1000;
        public const int PENDING_TRADE_QUERY_INTERVAL = 5000;
        public const int PENDING_ORDER_QUERY_INTERVAL = 2000;
        /// <summary>
        /// Once a request has been outstanding longer than this, its status polling slows from
        /// PENDING_ORDER_QUERY_INTERVAL to PENDING_ORDER_LAZY_QUERY_INTERVAL.
        /// </summary>
        public const int PENDING_ORDER_QUERY_TIMEOUT = 120000; //2 minutes
        public const int PENDING_ORDER_LAZY_QUERY_INTERVAL = 180000; //3 minutes
        public const int ACTIVE_ORDER_QUERY_INTERVAL = 30000;

        #endregion constants

        #region private members

        /// <summary>
        /// Zero until the first trade query, so the first check in CanQueryRequiredForTrades
        /// measures against the whole current time.
        /// </summary>
        private double timeLastQueriedForTrades = 0;
        private Timer timer;
        /// <summary>
        /// Zero means no active-order query has been sent yet, which lets the next tick send one
        /// without regard to time.
        /// </summary>
        private int activeOrderQueryRetryCounter = 0; //This counter must be incremented when ever we schedule an active order query.
        private double timeLastQueriedForActiveOrders = 0;
        /// <summary>
        /// Trade id mapped to the time it was last queried; 0 marks an id never queried, which the
        /// next tick picks up at once.
        /// </summary>
        private Dictionary<string, double> pendingTradesQueue = new Dictionary<string, double>();
        private object queueLock = new object();
        /// <summary>
        /// When false, ticks send no active-order query at all; changed through QueryActiveOrders.
        /// </summary>
        private bool queryActiveOrders = true;

        #endregion private members

        #region public methods

        /// <summary>
        /// Disposes any earlier timer first, so calling Start twice leaves a single timer running.
        /// </summary>
        public void Start()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }

            // Due time 0 fires the first tick immediately, then every ORDER_STATUS_CHECK_INTERVAL
            // ms.
            timer = new Timer(OnReliablityTimerTick, null, 0, ORDER_STATUS_CHECK_INTERVAL);
        }

        public void Disponse()
        {
            if (timer != null)
            {
                // Stopping the timer before disposing prevents further ticks; a tick already
                // running still finishes.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
                timer.Dispose();
                timer = null;
            }
        }

        public void AddTradesToPendingList(List<string> TradeIds)
        {
            if ((TradeIds == null) || (TradeIds.Count == 0))
            {
                return;
            }

            lock (queueLock)
            {
                foreach (String TradeId in TradeIds)
                {
                    // An id already queued keeps its last-queried time, so adding it again does
                    // not bring its next query forward; null, empty and duplicate ids are ignored.
                    if ((!String.IsNullOrEmpty(TradeId)) && (!pendingTradesQueue.ContainsKey(TradeId)))
                    {
                        MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Adding to PendingTradeQueue, TradeId:" + TradeId);

                        pendingTradesQueue[TradeId] = 0;
                    }
                }
            }
        }

        public void RemoveTradesFromPendingList(List<string> TradeIds)
        {
            if ((TradeIds == null) || (TradeIds.Count == 0))
            {
                return;
            }

            lock (queueLock)
            {
                foreach (String TradeId in TradeIds)
                {
                    // Ids not in the queue are ignored, so removing an id twice has no effect.
                    if ((!String.IsNullOrEmpty(TradeId)) && (pendingTradesQueue.ContainsKey(TradeId)))
                    {
                        pendingTradesQueue.Remove(TradeId);
                        MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Removing from PendingTradeQueue, TradeId:" + TradeId);
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Any exception ends the rest of this tick and is logged; the timer keeps firing.
        /// </summary>
        private void OnReliablityTimerTick(Object State)
        {
            try
            {
                //Orders which are pending submission & PendingOrderResponse not received
                List<string> PendingOrderIds = OrderBook.ESPOrderBookInstance.PendingOrderRequests.Keys.ToList();

                // Order ids for querying trade details
                List<String> TradeIdsToQuery = new List<string>();
                List<OrderRequest> OrdersToQueryForPendingStatus = new List<OrderRequest>();
                List<String> PendingTradeIds = new List<string>();

                // The time is stamped and the counter incremented before the query goes out, so
                // the next attempt waits ACTIVE_ORDER_QUERY_INTERVAL even if this one gets no
                // reply.
                if(CanQueryRequiredForActiveOrders())
                {
                    timeLastQueriedForActiveOrders = GeneralUtils.GetCurrentTimeInMs();
                    GridAPIClient.Instance.QueryActiveOrders(AppData.UserPermissionsObj.ViewOrdersForOrganization);
                    ++activeOrderQueryRetryCounter;
                }

                foreach (string PendingClientOrderId in PendingOrderIds)
                {
                    OrderRequest OrderRequestObj;

                    // The keys are a snapshot, so the entry is re-checked before reading in
                    // case it was removed meanwhile.
                    if (OrderBook.ESPOrderBookInstance.PendingOrderRequests.ContainsKey(PendingClientOrderId))
                    {
                        OrderRequestObj = OrderBook.ESPOrderBookInstance.PendingOrderRequests[PendingClientOrderId];

                        if (OrderRequestObj != null)
                        {
                            //Current time is greater than TimeoutThreshold & Warning has not been issued yet
                            CheckOrderPendingAlertTimeout(OrderRequestObj);

                            // Requests already being queried by a background thread are excluded
                            // through QueryingPendingStatus.
                            if (CanQueryOrderPendingStatus(OrderRequestObj))
                            {
                                OrdersToQueryForPendingStatus.Add(OrderRequestObj);
                            }
                        }
                    }
                }

                // All eligible requests of one tick go to a single background thread.
                if (OrdersToQueryForPendingStatus.Count > 0)
                {
                    QueryPendingOrders(OrdersToQueryForPendingStatus);
                }

                // Gated by SessionControlParameters.OrderTradeSyncInterval; the time is stamped
                // only when some order qualifies, so with nothing to query the scan repeats on
                // every tick.
                if (CanQueryRequiredForTrades())
                {
                    List<String> OpenOrderIds = OrderBook.ESPOrderBookInstance.GetAllOrderIds();

                    if ((OpenOrderIds != null) && (OpenOrderIds.Count > 0))
                    {
                        for (int i = 0; i < OpenOrderIds.Count; i++)
                        {
                            String OrderId = OpenOrderIds[i];

                            if (String.IsNullOrEmpty(OrderId))
                            {
                                continue;
                            }
                            
                            // The order may have gone since the id snapshot was taken, so a null
                            // result is skipped.
                            Order OrderObj = OrderBook.ESPOrderBookInstance[OrderId];

                            if (OrderObj == null)
                            {
                                continue;
                            }

                            if (QueryRequiredForTrades(OrderObj))
                            {
                                TradeIdsToQuery.Add(OrderObj.OrderId);
                            }

                        }
                    }

                    if (TradeIdsToQuery.Count > 0)
                    {
                        QueryOrdersForTrades(TradeIdsToQuery);
                    }
                }

                //Querying For Pending Trades
                if (pendingTradesQueue.Count > 0)
                {
                    //Gets current time in millisec
                    double CurrentTime = GeneralUtils.GetCurrentTimeInMs();

                    // An id qualifies once more than PENDING_TRADE_QUERY_INTERVAL ms have passed
                    // since its stamp; stamped at 10,000 and now 15,001 gives 5,001 and qualifies,
                    // while at 15,000 it waits another tick.
                    foreach (String PendingTradeId in pendingTradesQueue.Keys)
                    {
                        //Out Timestamp
                        double TimeLastQueried = pendingTradesQueue[PendingTradeId];

                        //Queries only after 5 secs
                        if ((CurrentTime - TimeLastQueried) > PENDING_TRADE_QUERY_INTERVAL)
                        {
                            //Add TradeId to query list
                            PendingTradeIds.Add(PendingTradeId);
                        }
                    }

                    if (PendingTradeIds.Count > 0)
                    {
                        QueryPendingTrades(PendingTradeIds);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderReliabilityTraker.OnReliabilityTimerTick :", ex);
            }
        }

        /// <summary>
        /// Returns true when the warning was already issued, or when the request has waited at
        /// least WaitTimeToDisplayPendingAlert ms since TimeSubmitted, in which case the order book
        /// is told the submission is pending. Math.Abs makes a submit time ahead of the clock count
        /// by its distance as well.
        /// </summary>
        private bool CheckOrderPendingAlertTimeout(OrderRequest OrderRequestObj)
        {
            if (OrderRequestObj == null)
            {
                return false;
            }

            //If order is already in timout, return
            if (OrderRequestObj.TimeoutWarningIssued)
            {
                return true;
            }

            double CurrentTime = GeneralUtils.GetCurrentTimeInMs();

            double Delta = Math.Abs(CurrentTime - OrderRequestObj.TimeSubmitted);

            if (Delta >= SessionControlParameters.WaitTimeToDisplayPendingAlert)
            {
                OrderBook.ESPOrderBookInstance.HandleOrderSubmissionPending(OrderRequestObj);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Polls every PENDING_ORDER_QUERY_INTERVAL ms while the request is younger than
        /// PENDING_ORDER_QUERY_TIMEOUT, then every PENDING_ORDER_LAZY_QUERY_INTERVAL. Submitted
        /// 30,000 ms ago and last queried 2,500 ms ago gives a delay of 2,000 and returns true;
        /// submitted 150,000 ms ago and last queried 60,000 ms ago gives 180,000 and returns false.
        /// </summary>
        private bool CanQueryOrderPendingStatus(OrderRequest OrderRequestObj)
        {
            bool IsEligible = false;

            if (OrderRequestObj.QueryingPendingStatus)
            {
                // If there is already a query going on ignore it.
                return false;
            }

            double CurrentTime = GeneralUtils.GetCurrentTimeInMs();

            //Is it past the pending order query timeout.
            double Delta = Math.Abs(CurrentTime - OrderRequestObj.TimeSubmitted);

            //Calculate the polling delay depending on the state of the order.
            double PollingDelay = PENDING_ORDER_QUERY_INTERVAL;

            if (Delta > PENDING_ORDER_QUERY_TIMEOUT)
            {
                //If we have already waited for a long time slow down the polling rate.
                PollingDelay = PENDING_ORDER_LAZY_QUERY_INTERVAL;
            }

            double TimeElapsedAfterLastQeury = Math.Abs(CurrentTime - OrderRequestObj.TimeLastQueriedForStatus);


            if (TimeElapsedAfterLastQeury >= PollingDelay)
            {
                return true;
            }

            return IsEligible;
        }

        /// <summary>
        /// True only when strictly more than OrderTradeSyncInterval ms have passed since the last
        /// trade query.
        /// </summary>
        private bool CanQueryRequiredForTrades()
        {
            double CurrentTime = GeneralUtils.GetCurrentTimeInMs();

            double Delta = Math.Abs(CurrentTime - timeLastQueriedForTrades);

            if (Delta <= SessionControlParameters.OrderTradeSyncInterval)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Open orders always qualify. Closed orders and those in InPreRateFinalState qualify only
        /// while FilledAmountReceived differs from FilledAmount; a closed order with FilledAmount
        /// 1,000,000 and FilledAmountReceived 600,000 is queried, one with both at 1,000,000 is
        /// not.
        /// </summary>
        private bool QueryRequiredForTrades(Order OrderObj)
        {
            if (OrderObj == null)
            {
                return false;
            }

            if ((OrderObj.IsClosed) || (OrderObj.InPreRateFinalState))
            {
                //Order.FilledAmountRecieved property indicates the cumulative amount sum
                if (OrderObj.FilledAmountReceived == OrderObj.FilledAmount)
                {
                    return false;
                }
            }

            return true;
        }

        private void QueryOrdersForTrades(List<String> OpenOrdersList)
        {
            try
            {
                // Stamped before the call, so a failing call still delays the next trade query by
                // the full interval.
                timeLastQueriedForTrades = GeneralUtils.GetCurrentTimeInMs();

                GridAPIClient.Instance.QueryOrderDetails(OpenOrdersList);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderReliabilityTraker.QueryOrdersForTrades: ", ex);
            }
        }

        /// <summary>
        /// Each call starts a new background thread, which does not keep the process alive and
        /// keeps the blocking server calls off the timer tick.
        /// </summary>
        private void QueryPendingOrders(List<OrderRequest> ClientOrderIds)
        {
            PendingOrderQueryProcessor QueryExecutor = new PendingOrderQueryProcessor(ClientOrderIds);

            ThreadStart ThreadEntryFn = QueryExecutor.QueryOrderDetails;

            Thread QueryThread = new Thread(ThreadEntryFn);

            QueryThread.IsBackground = true;

            QueryThread.Start();
        }

        private void QueryPendingTrades(List<String> TradeIds)
        {
            //No TradeIds for querying
            if ((TradeIds == null) || (TradeIds.Count == 0))
            {
                return;
            }

            //Gets current time in millisec
            double CurrentTime = GeneralUtils.GetCurrentTimeInMs();

            StringBuilder TradeIdsLog = new StringBuilder();


            lock (queueLock)
            {
                // Stamping before the query makes each id wait PENDING_TRADE_QUERY_INTERVAL for
                // its next query whatever the reply; the indexer also adds an id that is absent,
                // so one removed after the tick's scan is put back with this stamp.
                foreach (String TradeId in TradeIds)
                {
                    //update pendingTradeQueue with time stamp
                    pendingTradesQueue[TradeId] = CurrentTime;

                    TradeIdsLog.Append(TradeId);
                    TradeIdsLog.Append(",");
                }
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Querying Trade Details, TradeId(s):" + TradeIdsLog.ToString());

            // Sent after queueLock is released, so adds and removals are not held up by the server
            // call.
            GridAPIClient.Instance.QueryTradeDetails(TradeIds);

        }

        #endregion Private Methods 

        #region PublicProperties

        /// <summary>
        /// Setting this to 0 makes the next tick send an active-order query without waiting for the
        /// interval.
        /// </summary>
        public int ActiveOrderQueryRetryCounter
        {
            get
            {
                return activeOrderQueryRetryCounter;
            }

            set
            {
                activeOrderQueryRetryCounter = value;
            }
        }

        /// <summary>
        /// False stops ticks from sending active-order queries until it is set back to true.
        /// </summary>
        public bool QueryActiveOrders
        {
            get
            {
                return queryActiveOrders;
            }

            set
            {
                queryActiveOrders = value;
            }
        }

        #endregion PublicProperties

        #region Private Properties

        /// <summary>
        /// With the counter at 3 and the last query at 100,000 ms, at 125,000 the delta 25,000 is
        /// within ACTIVE_ORDER_QUERY_INTERVAL and this returns false; at 130,001 it returns true.
        /// </summary>
        private bool CanQueryRequiredForActiveOrders()
        {
            // OrderBookSync Both sides received
            if (!queryActiveOrders)
            {
                return false;
            }

            //initial Retry
            if (activeOrderQueryRetryCounter == 0)
            {
                return true;
            }

            //Gets current time in millisec
            double CurrentTime = GeneralUtils.GetCurrentTimeInMs();

            double Delta = Math.Abs(CurrentTime - timeLastQueriedForActiveOrders);

            if (Delta <= ACTIVE_ORDER_QUERY_INTERVAL)
            {
                return false;
            }

            return true;
        }
        #endregion
    }

    /// <summary>
    /// Carries one tick's batch of order requests onto a background thread; the list is kept as
    /// given, not copied.
    /// </summary>
    class PendingOrderQueryProcessor
    {
        #region private members

        List<OrderRequest> orderRequests;

        #endregion

        #region constructor

        public PendingOrderQueryProcessor(List<OrderRequest> OrderRequests)
        {
            orderRequests = OrderRequests;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Marks every request as being queried and stamps TimeLastQueriedForStatus before the
        /// first server call, so ticks during the run skip these requests; the finally block clears
        /// the flag even if a call throws partway.
        /// </summary>
        public void QueryOrderDetails()
        {
            if ((orderRequests == null) || (orderRequests.Count == 0))
            {
                return;
            }

            UpdateQueryingPendingStatus(true, GeneralUtils.GetCurrentTimeInMs());

            try
            {
            foreach(OrderRequest OrderRequestObj in orderRequests)
            {
                //No OrderRequestObj for querying
                if ((OrderRequestObj == null) || (String.IsNullOrEmpty(OrderRequestObj.ClientOrderId)))
                {
                    continue;
                }

                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Querying for Order Status, Client OrderId: " + OrderRequestObj.ClientOrderId);
                // Blocking call, one request at a time; a null response leaves that request
                // unchanged.
                OrderSubmissionPendingResponse Response = GridAPIClient.Instance.QueryPendingOrderSubmission(OrderRequestObj.ClientOrderId);

                if (Response != null)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "PendingOrderSubmission Query response, Client OrderId:" + OrderRequestObj.ClientOrderId + "|" + Response.SubmissionState.ToString());

                    switch (Response.SubmissionState)
                    {
                        case PendingOrderSubmissionStates.Failure:
                            //send Order Submission Pending & immidiately Order Submission Failure...
                            OrderBook.ESPOrderBookInstance.HandleOrderSubmissionFailure(OrderRequestObj);
                            break;
                        case PendingOrderSubmissionStates.Timeout:
                            // Submitted returns order data, which is handed to the order book as a
                            // normal update; other states are ignored.
                            OrderBook.ESPOrderBookInstance.HandlerOrderUpdate(Response.OrderData);
                            break;
                        default:
                            break;
                    }
                }
            }

            }
            catch (Exception ex)
            {
                // An exception stops the remaining requests of this batch; since the flag is
                // cleared below, they are picked up on a later tick once their polling delay has
                // passed.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at PendingOrderQueryProcessor.QueryOrderDetails: ", ex);
            }
            finally
            {
                UpdateQueryingPendingStatus(false, GeneralUtils.GetCurrentTimeInMs());
            }
        }

        #endregion

        /// <summary>
        /// Only setting the flag to true updates the timestamp, so the polling delay counts from
        /// when the query started, not when it ended.
        /// </summary>
        private void UpdateQueryingPendingStatus(bool Status, double UpdateTime)
        {
            foreach (OrderRequest OrderRequestObj in orderRequests)
            {
                if ((OrderRequestObj != null))
                {
                    OrderRequestObj.QueryingPendingStatus = Status;

                    if (Status)
                    {
                        OrderRequestObj.TimeLastQueriedForStatus = UpdateTime;
                    }
                }
            }
        }
    }
}

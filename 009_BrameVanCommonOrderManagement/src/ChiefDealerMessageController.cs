/*
 * Receives chief dealer notifications from GridAPIClient and routes their orders and trades into
 * the user's own OrderBook or the ChiefDealerOrderBook. InitializePostLogin attaches the
 * notification handler, subscribes with timed retries and starts a periodic timer. Each
 * notification passes through OnMessagesReceived. Its orders are applied first, and its trades are
 * then split by ClassifyTrades. Trades whose order is not yet in either book go to a locked
 * pending list, which the timer drains and feeds back through ProcessTrades. ReleaseResources
 * undoes this setup, and subscribers learn results through the TradesProcessed and
 * CDNotificationSubscriptionCompleted events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.Utils;
using GlobalData = BrameVan.Portable.GlobalData;

namespace BrameVan.Common.OrderManagement
{
    public class ChiefDealerMessageController
    {
        /// <summary>
        /// Period in milliseconds, used both as the first delay and as the repeat interval of the
        /// pending-trade timer, so unmatched trades are retried every 5 seconds.
        /// </summary>
        private const int PENDING_TRADES_PROCESSING_INTERVAL = 5000;
        private Timer timer;
        /// <summary>
        /// Upper bound on subscription attempts: retryCount is incremented after every attempt, and
        /// once a failure leaves it at 4 no further retry is scheduled.
        /// </summary>
        private const int MAX_RETRY_COUNT = 4;
        private int retryCount = 0;
        /// <summary>
        /// Delay in milliseconds before a failed subscription attempt is repeated from a
        /// thread-pool wait.
        /// </summary>
        private const int SUBSCRIPTION_RETRY_INTERVAL = 5000;
        /// <summary>
        /// Trades whose order was found in neither order book; appended by AddToPendingQueue and
        /// drained by the timer callback, both under pendingTradesLockObj because the timer
        /// callback runs on a thread-pool thread.
        /// </summary>
        private List<Trade> pendingTrades = new List<Trade>();
        private object pendingTradesLockObj = new object();


        /// <summary>
        /// Stays null until a subscription outcome is known, and InitializePostLogin resets it to
        /// null at each login.
        /// </summary>
        private bool? isSubsciptionSuccessful = null;


        #region Client Event Declaration

        /// <summary>
        /// Raised from OnMessagesReceived, separately for the ordinary trades and for the suspended
        /// and far-leg trades, and only for a list that is not empty.
        /// </summary>
        public event EventHandler<TradesProcessedEventArgs> TradesProcessed;
        /// <summary>
        /// Reports whether subscribing for chief dealer notifications succeeded; IsSucessfull
        /// carries the outcome.
        /// </summary>
        public event EventHandler<ActiveOrderQueryStatusEventArgs> CDNotificationSubscriptionCompleted;

        #endregion

        #region Singleton Implementation

        private static object SyncRoot = new Object();
        private static ChiefDealerMessageController instance = null;

        private ChiefDealerMessageController()
        {

        }

        public static ChiefDealerMessageController Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (SyncRoot)
                    {
                        instance = new ChiefDealerMessageController();
                    }
                }
                return instance;
            }
        }

        public bool? IsSubsciptionSuccessful
        {
            get
            {
                return this.isSubsciptionSuccessful;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Re-arms the controller after each login: it clears the subscription state and retry
        /// count, attaches the handler exactly once, subscribes, and starts the pending-trade
        /// timer.
        /// </summary>
        public void InitializePostLogin()
        {
            isSubsciptionSuccessful = null;
            retryCount = 0;
            try
            {
                // Removing first keeps a repeated login from attaching OnMessagesReceived twice,
                // which would process every notification twice; delegates with the same target and
                // method compare equal, so this removes the earlier one.
                GridAPIClient.Instance.ChiefDealerNotificationsReceived -= new ChiefDealerNotificationEventHandler(OnMessagesReceived);
            }
            catch (Exception) { }
            finally
            {
                // Attached before subscribing so the handler is already in place when
                // notifications begin to arrive.
                GridAPIClient.Instance.ChiefDealerNotificationsReceived += new ChiefDealerNotificationEventHandler(OnMessagesReceived);
            }
            MakeSubscriptionForNotification();
            StartTimer();
        }

        /// <summary>
        /// Counterpart of InitializePostLogin: it detaches the handler, drops queued trades, clears
        /// the chief dealer book for users with organisation order rights, and stops the timer.
        /// </summary>
        public void ReleaseResources()
        {
            if (GridAPIClient.Instance != null)
            {
                GridAPIClient.Instance.ChiefDealerNotificationsReceived -= new ChiefDealerNotificationEventHandler(OnMessagesReceived);
            }
            pendingTrades.Clear();
            if (GlobalData.AppData.UserPermissionsObj.ViewOrdersForOrganization)
                ChiefDealerOrderBook.ESPOrderBookInstance.Clear();

            if (timer != null)
            {
                // Stops any further callbacks before the timer is disposed and dropped, so
                // StartTimer can later create a new one.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
                timer.Dispose();
                timer = null;
            }
        }
               
        /// <summary>
        /// Loads orders returned by a persistence query into the order books.
        /// </summary>
        public void RestorePersistentOrders(List<OrderBase> PersistentOrders)
        {
            if (PersistentOrders == null)
                return;
            try
            {
                foreach (OrderBase order in PersistentOrders)
                {
                    if (order == null) continue;

                    // All trades are flagged before any order reaches a book, so every trade
                    // handed to HandlerOrderUpdate already carries
                    // ReceivedInPersistenceOrderQuery.
                    foreach (Trade trd in order.TradeNotificationUpdates)
                    {
                        if (trd == null) continue;
                        trd.ReceivedInPersistenceOrderQuery = true;
                    }
                }

                foreach (OrderBase order in PersistentOrders)
                {
                    // An order belongs to the user only when both customer id and organisation
                    // match the logged-in user; every other order goes to the chief dealer book.
                    if (order.CustomerId == GlobalData.UserInfo.UserName && order.CustomerOrg == GlobalData.UserInfo.OrganizationName)
                        OrderBook.ESPOrderBookInstance.HandlerOrderUpdate(order);
                    else
                        ChiefDealerOrderBook.ESPOrderBookInstance.HandlerOrderUpdate(order);
                }
            }
            catch (Exception ex) {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at ChiefDealerMessageController.RestorePersistentOrders", ex);
            }
        }

        /// <summary>
        /// Sends active orders found in trade history through the same ProcessOrderMessages path as
        /// live notifications, logging each one first.
        /// </summary>
        public void ProcessActiveOrdersReceivedInTradeHistory(List<OrderBase> Orders)
        {
            if (Orders == null || Orders.Count == 0)
                return;

            foreach (OrderBase ordObj in Orders)
            {
                if (ordObj == null) return;
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, " Order received at CDMessageController: " + ordObj.OrderId + "|" + ordObj.OrderState.ToString() + "|" + ordObj.IsLoggedInUserOrder.ToString() + "|" + "TradeHistory");
            }

            ProcessOrderMessages(Orders);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Notification handler; exceptions are logged and not rethrown, so one bad message does
        /// not stop later notifications.
        /// </summary>
        private void OnMessagesReceived(object sender, ChiefDealerNotificationEventArgs e)
        {
            if (e == null) return;

            LogNotificationMessages(e);

            try
            {
                Tuple<List<Trade>, List<Trade>> ret = ClassifyTrades(e.TradeCollection);
                List<Trade> t = ret.Item1;
                List<Trade> tFar = ret.Item2;

                // Orders are applied before trades so that a trade whose order arrives in the same
                // notification finds it in the chief dealer book instead of landing in the pending
                // queue.
                if (GlobalData.AppData.UserPermissionsObj.ViewOrdersForOrganization)
                {
                    //Order notification message - update the order
                    ProcessOrderMessages(e.OrderCollection);
                    //Trade notification messages
                    ProcessTrades(t);
                }

                // Publishing trades needs a separate permission, so a user may receive trade
                // events without any order processing, or the reverse.
                if (GlobalData.AppData.UserPermissionsObj.ViewTradesForOrganization)
                {
                    if (TradesProcessed != null && t.Count != 0)
                        TradesProcessed(this, new TradesProcessedEventArgs() { Trades = t });
                    if (TradesProcessed != null && tFar.Count != 0)
                        TradesProcessed(this, new TradesProcessedEventArgs() { Trades = tFar });
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Error at ChiefDealerMessageController.OnMessageReceived ", ex);
            }
        }

        /// <summary>
        /// Takes a snapshot of the queue and clears it under the lock, then processes it outside
        /// the lock. Trades still unmatched are queued again by ProcessTrades, so a trade keeps
        /// cycling every interval until its order appears or ReleaseResources clears the queue.
        /// </summary>
        private void OnProcessPendingTradesTimerTick(object state)
        {
            List<Trade> pendingTradesToBeProcessed = new List<Trade>();
            try
            {
                lock (pendingTradesLockObj)
                {
                    if (pendingTrades.Count != 0)
                    {
                        pendingTradesToBeProcessed.AddRange(pendingTrades);
                        pendingTrades.Clear();
                    }
                }

                if (pendingTradesToBeProcessed.Count > 0)
                {
                    //Log Message - start 
                    StringBuilder tradeList = new StringBuilder();
                    tradeList.Append("Chief Dealer: Processing Trades from pending queue: ");
                    foreach (Trade tr in pendingTradesToBeProcessed)
                    {
                        tradeList.Append(tr.TradeId + ",");
                    }
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, tradeList.ToString());
                    //Log Message - end
                }

                ProcessTrades(pendingTradesToBeProcessed);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at ChiefDealerMessageController.OnProcessPendingTradesTimerTick", ex);
            }
        }


        /// <summary>
        /// Has the WaitOrTimerCallback signature so it can serve as the retry callback; both
        /// arguments are ignored.
        /// </summary>
        private void MakeSubscriptionForNotification(Object Request, bool TimeOut)
        {
            MakeSubscriptionForNotification();
        }

        private void MakeSubscriptionForNotification()
        {
            // With no valid session nothing is attempted, retryCount is not advanced and no retry
            // is scheduled.
            if (!GridAPIClient.Instance.SessionValid)
                return;

            //Subscribe ERDT for Trade Notification messages [--START--]
            bool retVal = GridAPIClient.Instance.SubscribeForChiefDealerNotifications(retryCount);
            // Trace: retryCount starts at 0, so the attempts pass 0, 1, 2 and 3. After the fourth
            // failure retryCount is 4, the state becomes false and the failure event fires. Each
            // earlier failure schedules another attempt 5 seconds later.
            retryCount++;
            if (retVal)
            {
                if (CDNotificationSubscriptionCompleted != null)
                {
                    isSubsciptionSuccessful = true;
                    MessageLogger.Instance.LogMessage("Subscribe for ChiefDealer Notifications Successful.");
                    CDNotificationSubscriptionCompleted(this, new ActiveOrderQueryStatusEventArgs()
                    {
                        IsSucessfull = true
                    });
                }
            }
            else if (retryCount >= MAX_RETRY_COUNT)
            {
                isSubsciptionSuccessful = false;
                MessageLogger.Instance.LogMessage("Error: Subscribe for ChiefDealer Notifications failed.");
                if (CDNotificationSubscriptionCompleted != null)
                {
                    CDNotificationSubscriptionCompleted(this, new ActiveOrderQueryStatusEventArgs()
                    {
                        IsSucessfull = false
                    });
                }
            }
            else
            {
                MessageLogger.Instance.LogMessage("Error: Subscribe For ChiefDealer Notifications failed. Retry Count: " + Converter.ConvertToString(retryCount));
                // The event is never signalled, so the registered wait always ends by timeout
                // after SUBSCRIPTION_RETRY_INTERVAL; executeOnlyOnce set to true runs the callback
                // a single time.
                AutoResetEvent are = new AutoResetEvent(false);
                ThreadPool.RegisterWaitForSingleObject(are, new WaitOrTimerCallback(MakeSubscriptionForNotification), null,
                    SUBSCRIPTION_RETRY_INTERVAL, true);
            }
            //Subscribe ERDT for Trade Notification messages [--END --]
        }

        /// <summary>
        /// Writes one debug line per received trade and per received order.
        /// </summary>
        void LogNotificationMessages(ChiefDealerNotificationEventArgs e)
        {
            foreach (Trade tradeObj in e.TradeCollection ?? Enumerable.Empty<Trade>())
            {
                if (tradeObj == null) return;
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, " Trade received at CDMessageController: " + tradeObj.TradeId + "|" + tradeObj.OrderId + "|" + tradeObj.TradeType.ToString() + "|" + tradeObj.TradingEvent.ToString());
            }

            foreach (OrderBase ordObj in e.OrderCollection ?? Enumerable.Empty<OrderBase>())
            {
                if (ordObj == null) return;
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, " Order received at CDMessageController: " + ordObj.OrderId + "|" + ordObj.OrderState.ToString() + "|" + ordObj.IsLoggedInUserOrder.ToString());
            }

        }

        /// <summary>
        /// Only orders not owned by the logged-in user reach the chief dealer book; the user's own
        /// orders are ignored here.
        /// </summary>
        void ProcessOrderMessages(List<OrderBase> OrderCollection)
        {
            if (OrderCollection == null || OrderCollection.Count == 0)
                return;

            foreach (OrderBase ordObj in OrderCollection)
            {
                if (ordObj != null && ordObj.IsLoggedInUserOrder == false)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, " Processing CD Order at CDMessageController: " + ordObj.OrderId + "|" + ordObj.OrderState.ToString() + "|" + Converter.ConvertToString(ordObj.OrderAmount));
                    ChiefDealerOrderBook.ESPOrderBookInstance.HandlerOrderUpdate(ordObj);
                }
            }
        }

        /// <summary>
        /// Item1 holds the ordinary trades. Item2 holds OrderSuspended trades plus generated far
        /// legs. For example, a suspended swap adds two entries to Item2, the trade and its far
        /// leg, and nothing to Item1.
        /// </summary>
        Tuple<List<Trade>, List<Trade>> ClassifyTrades(List<Trade> TradeCollection)
        {
            List<Trade> validTrades = new List<Trade>();
            List<Trade> tradesFar = new List<Trade>();

            if (TradeCollection != null && TradeCollection.Count > 0)
            {
                foreach (Trade tradeObj in TradeCollection)
                {
                    if (tradeObj == null) continue;

                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Chief dealer: processing trade message:" + tradeObj.OrderId + "|" + tradeObj.TradeId);
                    // The flag and formatting are applied to every non-null trade before the
                    // split, so both lists hold prepared trades.
                    tradeObj.IsChiefDealerMessage = true;
                    tradeObj.ApplyFormatting();
                    if (tradeObj.TradingEvent == TradingEvents.OrderSuspended)
                    {
                        tradesFar.Add(tradeObj);
                        if (tradeObj.TradeType == TradeTypes.Swap || tradeObj.TradeType == TradeTypes.ManualRollover)
                        {
                            //swap far leg trade - generate from near leg trade
                            tradesFar.Add(tradeObj.GetFarLegTrade());
                        }
                        continue;
                    }
                    validTrades.Add(tradeObj);
                }
            }
            return new Tuple<List<Trade>, List<Trade>>(validTrades, tradesFar);
        }

        /// <summary>
        /// The user's own book is checked before the chief dealer book. Matched trades are passed
        /// to each book's ProcessPendingTrades in a single batch, and unmatched ones are queued for
        /// the timer.
        /// </summary>
        void ProcessTrades(List<Trade> TradeCollection)
        {
            List<Trade> copyTradesForChiefDealerOrderBook = new List<Trade>();
            List<Trade> copyTradesForFXIOrderBook = new List<Trade>();
            List<Trade> pendingTradesObj = new List<Trade>();
            foreach (Trade tradeObj in TradeCollection)
            {

                // Trades without an order id are dropped rather than queued, since they could
                // never be matched.
                if (string.IsNullOrEmpty(tradeObj.OrderId)) continue;

                Order orderObj = (Order)OrderBook.ESPOrderBookInstance.GetOrderByOrderId(tradeObj.OrderId);
                if (orderObj != null)
                {
                    //copy in FXI Grid and remove 
                    copyTradesForFXIOrderBook.Add(tradeObj);
                    continue;
                }
                //try in chief dealer orderbook
                Order orderObjCD = (Order)ChiefDealerOrderBook.ESPOrderBookInstance.GetOrderByOrderId(tradeObj.OrderId);
                if (orderObjCD != null)
                {
                    copyTradesForChiefDealerOrderBook.Add(tradeObj);
                    continue;
                }
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "ChiefDealer:Adding trade to pending queue. Order not found trade : " + tradeObj.OrderId + "|" + tradeObj.TradeId);
                pendingTradesObj.Add(tradeObj);

            }

            if (copyTradesForChiefDealerOrderBook.Count != 0)
                ChiefDealerOrderBook.ESPOrderBookInstance.ProcessPendingTrades(copyTradesForChiefDealerOrderBook);
            if (copyTradesForFXIOrderBook.Count != 0)
                OrderBook.ESPOrderBookInstance.ProcessPendingTrades(copyTradesForFXIOrderBook);
            //Add non - matching  to a private list
            if (pendingTradesObj.Count != 0)
                AddToPendingQueue(pendingTradesObj);
        }

        void AddToPendingQueue(List<Trade> UnProcessedTrades)
        {
            if (UnProcessedTrades == null || UnProcessedTrades.Count == 0)
                return;
            lock (pendingTradesLockObj)
            {
                pendingTrades.AddRange(UnProcessedTrades);
            }
        }


        /// <summary>
        /// The timer is created only for users with organisation order rights, matching the only
        /// path in OnMessagesReceived that calls ProcessTrades. Any timer left from an earlier
        /// login is disposed first.
        /// </summary>
        void StartTimer()
        {

            if (!GlobalData.AppData.UserPermissionsObj.ViewOrdersForOrganization)
                return;

            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }

            timer = new Timer(OnProcessPendingTradesTimerTick, null, PENDING_TRADES_PROCESSING_INTERVAL, PENDING_TRADES_PROCESSING_INTERVAL);
        }


        #endregion
    }
}

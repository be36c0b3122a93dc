using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PrineLia
{
    public class BlottersDataStrore
    {
        #region Private Data Members

        private const int BATCH_MESSAGES_UPDATE_TIME_INTERVAL = 400; //In milli-seconds
        private const double HIGHLIGHT_SECONDS = 4.0; // In seconds

        // Done Trades repository:
        private RadObservableCollection<Trade> tradesRepository;
        private object tradeKeysLock = new object();

        //Orders repository:
        private RadObservableCollectionEx<Order> ordersRepository;
        private object orderKeysLock = new object();

        //Messages repository:
        private RadObservableCollection<AuditMessage> auditMessagesRepository;

        //Cancelled Trades repository:
        private List<Trade> cancelledTradesRepository;

        //Pending Bulk data repositories:
        private Queue<Trade> pendingTradesRepository;

        private Queue<Trade> pendingCancelledTradesRepository;

        private Queue<Order> pendingOrdersRepository;

        private Queue<AuditMessage> pendingAuditMessageRepository;

        private static object pendingCancelledTradesSyncObject = new object();
        private static object pendingTradesSyncObject = new object();
        private static object pendingOrdersSyncObject = new object();
        private static object pendingAuditMessagesSyncObject = new object();
        private static object SyncObject = new object();

        private HashSet<string> processedTradeKeys;
        private HashSet<string> processedOrderKeys;

        private Dictionary<Trade, DateTime> newTradesDictionary = new Dictionary<Trade, DateTime>();
        private object newTradesLock = new object();

        // DataStore Sigleton Instance: 
        private static BlottersDataStrore blottersDataStore; 
        
        // Other members:
        private Action addPendingBatchDataToViewDelegate;
        private UI.MonitoringViews monitoringViews;
        private Queue<object> messagesQueue;
        private bool suspendMessageProcessing;
        private object lockObject = new object();
        private Thread messageProcessThread;
        private AutoResetEvent addToViewAutoResetEvent;
        private WaitOrTimerCallback addToViewCallBack;

        private bool selectNewTrades;
        
        private object messagesQueueLock = new object();

        private CancellationTokenSource cts;

        private CancellationToken cancellationToken;

        #endregion

        #region Constructor
        
        /// <summary>
        /// Construction only builds collections; the processing thread and timer start in
        /// InitializePostLogin, so queued messages wait until then.
        /// </summary>
        private BlottersDataStrore(UI.MonitoringViews MonitoringViewsObj)
        {
            monitoringViews = MonitoringViewsObj;

            Initialize();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes thesingleton data store
        /// </summary>
        /// <param name="MonitoringViewsObj">Monitoring views (UI) instance</param>
        public static void Initialize(UI.MonitoringViews MonitoringViewsObj)
        {
            // Double-checked creation: the outer test skips the lock once created, the inner test
            // stops two racing callers from both constructing.
            if(blottersDataStore == null)
            {
                lock(SyncObject)
                {
                    if(blottersDataStore == null)
                    {
                        // Only the first call's views are used; later calls with other views are
                        // ignored while the instance exists.
                        blottersDataStore = new BlottersDataStrore(MonitoringViewsObj);
                    }
                }
            }
        }

        public static BlottersDataStrore Instance { get { return blottersDataStore; } }

        /// <summary>
        /// Initializes the various collections and the message processing thread
        /// </summary>
        private void Initialize()
        {
            tradesRepository = new RadObservableCollection<BrameVan.Portable.GridAPI.Trade>();
            ordersRepository = new RadObservableCollectionEx<BrameVan.Common.GridAPI.Order>();
            auditMessagesRepository = new RadObservableCollection<AuditMessage>();
            cancelledTradesRepository = new List<BrameVan.Portable.GridAPI.Trade>();

            pendingTradesRepository = new Queue<Trade>();

            pendingOrdersRepository = new Queue<Order>();

            pendingAuditMessageRepository = new Queue<AuditMessage>();

            pendingCancelledTradesRepository = new Queue<Trade>();

            messagesQueue = new Queue<object>();

            addPendingBatchDataToViewDelegate = new Action(AddProcessedRecondsToView);

            processedTradeKeys = new HashSet<string>();

            processedOrderKeys = new HashSet<string>();
        }

        /// <summary>
        /// Initalizes post successful login
        /// </summary>
        public void InitializePostLogin()
        {
            // Initialize the cancellation token:
            cts = new CancellationTokenSource();
            cancellationToken = cts.Token;

            ParameterizedThreadStart threadStart = new ParameterizedThreadStart(ProcessMessage);
            messageProcessThread = new Thread(threadStart);
            // As a background thread it does not keep the process alive on exit.
            messageProcessThread.IsBackground = true;
            // The token is passed as the thread argument, so ProcessMessage watches the token
            // captured at start even if cts is replaced later.
            messageProcessThread.Start(cts.Token);
            
            addToViewCallBack = new WaitOrTimerCallback(AddBatchDataToView);
            addToViewAutoResetEvent = new AutoResetEvent(false);
            // The event is normally never set, so the callback fires on the 400 ms timeout;
            // setting it only fires the callback early.
            ThreadPool.RegisterWaitForSingleObject(addToViewAutoResetEvent, addToViewCallBack, null, BATCH_MESSAGES_UPDATE_TIME_INTERVAL, true);
            
        }

        /// <summary>
        /// Queues the message to be processed by the message processing thread
        /// </summary>
        /// <param name="Obj"></param>
        public void Add(object Obj)
        {
            lock (messagesQueueLock)
            {
                messagesQueue.Enqueue(Obj);
                Monitor.Pulse(messagesQueueLock);
            }
        }

        /// <summary>
        /// Updates the Trades repository with the donwloaded trades
        /// </summary>
        /// <param name="DownloadedTrades">List of trade objecys downloaded from the server</param>
        public bool UpdateTradesRepository(List<Trade> DownloadedTrades)
        {
            // An empty or null download leaves the current repository and keys untouched and
            // reports success.
            if(DownloadedTrades == null || DownloadedTrades.Count == 0)
            {
                return true;
            }

            bool status = true;

            try
            {
                // Notifications are suspended before the clear and adds so the grid is not
                // refreshed once per row.
                Instance.TradesRepository.SuspendNotifications();

                tradesRepository.Clear();

                // The trade keys are reset with the repository, so session events matching a
                // downloaded trade are then treated as duplicates.
                processedTradeKeys.Clear();

                foreach (var tradeObj in DownloadedTrades)
                {
                    if (!IsTradeProcessed(tradeObj))
                    {
                        MessageLogger.Instance.LogMessage("Adding to Trade Repository, Trade Id:" + tradeObj.TradeId + "|" + tradeObj.TradeType + "|" + tradeObj.BuySell + "|History");
                        Instance.TradesRepository.Add(tradeObj);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception while Updating TradesRepository: ", ex);
                status = false;
            }

            return status;
        }

        /// <summary>
        /// Update the Orders repository with the downloaded orders from server
        /// </summary>
        /// <param name="DownloadedOrders">List of orders dowloaded from the server</param>
        public bool UpdateOrdersRepository(List<Order> DownloadedOrders)
        {
            // An empty or null download leaves existing orders in place and reports success.
            if (DownloadedOrders == null || DownloadedOrders.Count == 0)
            {
                return true;
            }

            bool status = true;
            try
            {
                ordersRepository.SuspendNotifications();

                ordersRepository.Clear();

                processedOrderKeys.Clear();

                foreach (var orderObj in DownloadedOrders)
                {
                    // Completed orders are left out of the repository and do not record a
                    // processed key.
                    if (orderObj.OrderExecutionState == OrderExecutionStates.Completed)
                    {
                        MessageLogger.Instance.LogMessage("Skipping adding to Orders Repository, Order Id:" + orderObj.OrderId + "|" + orderObj.BuySell + "|" + orderObj.OrderExecutionState + "|History");
                    }
                    else
                    {
                        if (!IsOrderProcessed(orderObj))
                        {
                            MessageLogger.Instance.LogMessage("Adding to Orders Repository, Order Id:" + orderObj.OrderId + "|" + orderObj.BuySell + "|History");
                            ordersRepository.Add(orderObj);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception while Updating OrdersRepository: ", ex);
                status = false;
            }

            return status;
        }

        /// <summary>
        /// Suspend the processing of messages. To be used by external classes
        /// during Metals rate updations
        /// </summary>
        public void SuspendMessageProcessing()
        {
            lock (lockObject)
            {
                suspendMessageProcessing = true;
            }
        }

        /// <summary>
        /// Resume the processing of messages. To be used by external classes
        /// during Metals rate updations
        /// </summary>
        public void ResumeMessageProcessing()
        {
            lock (lockObject)
            {
                suspendMessageProcessing = false;
            }

            lock (messagesQueueLock)
            {
                Monitor.Pulse(messagesQueueLock);
            }
        }

        /// <summary>
        /// Release the resources and clean up. Called only during application exit
        /// </summary>
        public void ReleaseResources()
        {
            try
            {
                // Suspension is set first so the processing thread re-queues rather than processes
                // messages during cleanup.
                SuspendMessageProcessing();
                Clear();
                messagesQueue.Clear();

                // Cancel and Pulse happen under the queue lock so a thread blocked in Wait wakes
                // and sees the cancellation.
                lock (messagesQueueLock)
                {
                    cts.Cancel();
                    Monitor.Pulse(messagesQueueLock);
                }

                if (messageProcessThread != null && messageProcessThread.IsAlive)
                {
                    // The thread gets 100 ms to leave on its own before it is aborted.
                    messageProcessThread.Join(100);
                    messageProcessThread.Abort();
                    messageProcessThread = null;
                }

                if (addToViewAutoResetEvent != null)
                {
                    // Setting the event fires the timer callback at once, which then sees
                    // cancellation and stops re-registering.
                    addToViewAutoResetEvent.Set();
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at BlotterDataStore.ReleaseResources.", ex);
            }
            finally
            {
                // The singleton is cleared even if cleanup throws, so a later Initialize builds a
                // new store.
                blottersDataStore = null;
            }
        }

        /// <summary>
        /// Cleans up the repositories
        /// </summary>
        public void Clear()
        {
            // Clear is not marshalled to the UI thread and takes none of the pending or key locks.
            newTradesDictionary.Clear();

            tradesRepository.Clear();

            ordersRepository.Clear();

            auditMessagesRepository.Clear();
            
            pendingTradesRepository.Clear();

            pendingOrdersRepository.Clear();

            pendingAuditMessageRepository.Clear();

            processedTradeKeys.Clear();

            processedOrderKeys.Clear();
        }

        /// <summary>
        ///  Method that does the actual processing of the queued messages
        /// </summary>
        /// <param name="Token">Cancellation token</param>
        private void ProcessMessage(object Token)
        {
            CancellationToken token = (CancellationToken)Token;

            try
            {
                // The inner catch logs and keeps the loop alive; only a cancellation return or
                // thread abort leaves it, and the finally then logs the exit.
                while (true)
                {
                    try
                    {
                        List<object> messages = new List<object>();

                        lock (messagesQueueLock)
                        {
                            while (((messagesQueue.Count == 0)))
                            {
                                // The 3000 ms timeout lets the loop notice cancellation even if no
                                // Pulse arrives; the loop re-checks Count because Wait can return
                                // without a new message.
                                Monitor.Wait(messagesQueueLock, 3000);

                                if (token.IsCancellationRequested)
                                {
                                    return;
                                }
                            }

                            // Messages stay queued while suspended; ResumeMessageProcessing pulses
                            // this lock so the wait ends early instead of after the 1000 ms
                            // timeout.
                            while(suspendMessageProcessing)
                            {
                                Monitor.Wait(messagesQueueLock, 1000);

                                if (token.IsCancellationRequested)
                                {
                                    return;
                                }
                            }

                            // Cancellation is checked once more when the queue was already
                            // non-empty and no wait ran, so shutdown is not delayed by one more
                            // batch.
                            if (token.IsCancellationRequested)
                            {
                                return;
                            }

                            messages.Clear();

                            if (messagesQueue.Count > 0)
                            {
                                // Only the pending-message count is taken here: the limit is
                                // re-read while the queue shrinks, so a queue of 6 yields 3 this
                                // pass and the rest stay for the next wake-up, which comes within
                                // 3 seconds because Count is no longer zero.
                                for (int i = 0; i < messagesQueue.Count; i++)
                                {
                                    messages.Add(messagesQueue.Dequeue());
                                }
                            }
                        }
                    
                        for (int i = 0; i < messages.Count; i++)
                        {
                            var item = messages[i];

                            if (item != null)
                            {
                                // The suspend flag is read again per message, so a suspension that
                                // arrives mid-batch sends the remaining messages back to the queue
                                // instead of processing them.
                                if (suspendMessageProcessing)
                                {
                                    // The re-queued item is added under the same lock that Add
                                    // and the drain loop hold.
                                    lock (messagesQueueLock)
                                    {
                                        messagesQueue.Enqueue(item);
                                    }
                                }
                                else
                                {
                                    ProcessTradingEvent(item);
                                    // A 6 ms pause after every processed message caps throughput
                                    // at roughly 160 messages per second on this thread.
                                    Thread.Sleep(6);
                                }
                            }
                        }

                        // While suspended, the pending batches are flushed at once rather than
                        // waiting for the 400 ms timer tick.
                        if (suspendMessageProcessing)
                        {
                            AddProcessedRecondsToView();
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at BlottersDataStore.ProcessMessage ", ex);
                    }
                }
            }
            finally
            {
                MessageLogger.Instance.LogMessage("Exiting BlotterDataStore.ProcessMessage");
            }
        }

        /// <summary>
        /// Method that gets invoked every BATCH_MESSAGES_UPDATE_TIME_INTERVAL ms to add the processed records to the 
        /// repositories and view
        /// </summary>
        /// <param name="State"></param>
        /// <param name="Timeout"></param>
        private void AddBatchDataToView(object State, bool Timeout)
        {
            // ReleaseResources cancels the token and then sets the event, so the pending wait
            // fires at once and this check ends the cycle without another flush.
            if (cancellationToken.IsCancellationRequested)
            {
                MessageLogger.Instance.LogMessage("Exiting BlotterDataStore.AddBatchDataToView");
                return;
            }

            AddProcessedRecondsToView();

            // The wait is registered with executeOnlyOnce set to true, so each callback
            // re-registers itself; returning early on cancellation is what stops the 400 ms cycle.
            ThreadPool.RegisterWaitForSingleObject(addToViewAutoResetEvent, addToViewCallBack, null, BATCH_MESSAGES_UPDATE_TIME_INTERVAL, true);
        }

        #region Process Trading Events

        /// <summary>
        /// Method that invokes the corresponding method based on the type of trading object
        /// </summary>
        /// <param name="Message">Tradin object (Order/Trade/RFSRequest)</param>
        private void ProcessTradingEvent(object Message)
        {
            // No msg to process -> return:
            if (Message == null)
            {
                return;
            }

            try
            {
                if (Message is Trade)
                {
                    var tradeObject = Message as Trade;

                    if ((tradeObject.TradingEvent == TradingEvents.TradeCancellation) || (tradeObject.TradingEvent == TradingEvents.AllocationCancellation))
                    {
                        ProcessTradeCancellation(tradeObject);
                    }
                    else
                    {
                        ProcessTradeVerification(tradeObject);
                    }
                }
                else if (Message is Order)
                {
                    ProcessOrder(Message as Order);
                }
                else if (Message is RFSRequest)
                {
                    ProcessRFSRequest(Message as RFSRequest);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at BlottersDataStore.ProcessTradingEvent: ", ex);
            }
        }

        /// <summary>
        /// Method for processing the received order object
        /// </summary>
        /// <param name="OrderObj">Order object to process</param>
        private void ProcessOrder(Order OrderObj)
        {
            if (OrderObj == null)
            {
                return;
            }

            bool addMessageToAuditQueue = true;

            // Only placement events add a row; other order events are audited only, and a
            // duplicate placement suppresses its audit message too.
            if (OrderObj.TradingEvent == TradingEvents.OrderPlacement)
            {
                addMessageToAuditQueue = AddOrderMessage(OrderObj);
            }

            // Audit entries are written only for the logged-in user's orders.
            if (addMessageToAuditQueue && OrderObj.IsLoggedInUserOrder)
            {
                var orderMessageObj = AuditMessageBuilder.GetAuditMessage(OrderObj);

                AddAuditMessage(orderMessageObj);
            }
        }

        /// <summary>
        /// Method to process the received trade object
        /// </summary>
        /// <param name="TradeObj">Trade Object to process</param>
        private void ProcessTradeVerification(Trade TradeObj)
        {
            // No trade obj -> return
            if (TradeObj == null)
            {
                return;
            }

            // The key is recorded on first sight, so a second copy is dropped here even while the
            // first still waits in the pending queue.
            bool isTradeFound = IsTradeProcessed(TradeObj);

            if (isTradeFound)
            {
                MessageLogger.Instance.LogMessage("Message ignored. Trade found in TradesRepository. Trade Id:" + TradeObj.TradeId + "|" + TradeObj.BuySell + "|" + TradeObj.TradeType + "|Session");
                return;
            }

            lock (pendingTradesSyncObject)
            {
                // Formatting is applied before the trade is queued, so the grid never shows an
                // unformatted row.
                TradeObj.ApplyFormatting(true);

                // Rejected trades are not shown, but still produce an audit message and still go
                // to the position service below.
                if (!TradeObj.Rejected)
                {
                    pendingTradesRepository.Enqueue(TradeObj);
                    MessageLogger.Instance.LogMessage("Adding to Trade Repository, Trade Id:" + TradeObj.TradeId + "|" + TradeObj.TradeType + "|" + TradeObj.BuySell + "|Session");
                }
            }

            if (TradeObj.IsLoggedInUserTrade)
            {
                var tradeMessageObj = AuditMessageBuilder.GetAuditMessage(TradeObj);
                AddAuditMessage(tradeMessageObj);
            }

            // Every non-duplicate trade, rejected or not, is passed to the position service.
            UI.PositionService.GetInstance().Add(TradeObj);
        }

        /// <summary>
        /// Method to process the received trade cancellation object
        /// </summary>
        /// <param name="TradeObj">Trade Object to process</param>
        private void ProcessTradeCancellation(Trade TradeObj)
        {
            // No trade obj -> return
            if (TradeObj == null)
            {
                return;
            }

            //See if the trade has already been cancelled. If yes, ignore the message
            var cancelledTrade = cancelledTradesRepository.FirstOrDefault(x => x.TradeId == TradeObj.TradeId && x.OrderId == TradeObj.OrderId && x.BuySell == TradeObj.BuySell);

            if (cancelledTrade != null)
            {
                MessageLogger.Instance.LogMessage("Message ignored. Trade found in Cancelled Trades Repository. Trade Id:" + TradeObj.TradeId + "|" + TradeObj.BuySell + "|" + TradeObj.TradeType + "|Session");
                return;
            }

            lock (pendingCancelledTradesSyncObject)
            {
                //See if the trade has been added to the pending cancelled trades repository but is yet to be added to the view
                //If yes, ignore the message
                cancelledTrade = pendingCancelledTradesRepository.FirstOrDefault(x => x.TradeId == TradeObj.TradeId && x.OrderId == TradeObj.OrderId && x.BuySell == TradeObj.BuySell);

                if (cancelledTrade != null)
                {
                    MessageLogger.Instance.LogMessage("Message ignored. Trade found in PendingCancelledTradesRepository. Trade Id:" + TradeObj.TradeId + "|Session");
                    return;
                }

                pendingCancelledTradesRepository.Enqueue(TradeObj);
                cancelledTradesRepository.Add(TradeObj);
            }

            if (TradeObj.IsLoggedInUserTrade)
            {
                var tradeMessageObj = AuditMessageBuilder.GetAuditMessage(TradeObj);
                AddAuditMessage(tradeMessageObj);
            }
        }

        /// <summary>
        /// Method to process the received RFS Request
        /// </summary>
        /// <param name="RFSRequestObj">RFS Request object to process</param>
        private void ProcessRFSRequest(RFSRequest RFSRequestObj)
        {
            if (RFSRequestObj == null)
            {
                return;
            }

            var tradeMessageObj = AuditMessageBuilder.GetAuditMessage(RFSRequestObj);
            AddAuditMessage(tradeMessageObj);
        }

        /// <summary>
        /// Method that adds the received order object to the pending repository. This method is triggered directly 
        /// during user login if the user session table already has order records. If not, it is only
        /// added to the repositories on receiving the order row insertion message and if it is 
        /// not already in the repository
        /// </summary>
        /// <param name="OrderObj">Order object that was fetched</param>
        /// <returns>True if the order was added (inserted), False if the order was ignored (updated == already inserted)</returns>
        private bool AddOrderMessage(Order OrderObj)
        {
            if (OrderObj == null)
            {
                return false;
            }

            // If Order Already exists in orders repository -> skip
            bool isOrderFound = IsOrderProcessed(OrderObj);

            if (isOrderFound)
            {
                MessageLogger.Instance.LogMessage("Message ignored. Order found in OrdersRepository. Order Id:" + OrderObj.OrderId + "|Session");
                return false;
            }
            
            lock (pendingOrdersSyncObject)
            {
                OrderObj.ApplyFormatting();
                pendingOrdersRepository.Enqueue(OrderObj);
            }

            MessageLogger.Instance.LogMessage("Adding to Orders Repository, Order Id:" + OrderObj.OrderId + "|Session");

            return true;
        }


        /// <summary>
        /// Method to add tha audit message to the pending messages repository
        /// To be used by different types of messages. Used for adding messages like RFS Request, Order Execution, Trade Verification / Trade Cancellation
        /// </summary>
        /// <param name="NewMessageObj">Audit  object to add</param>
        private void AddAuditMessage(AuditMessage NewMessageObj)
        {
            if (NewMessageObj == null)
            {
                return;
            }

            //Check if this messages has been added to the messages repository and already in view.
            //If yes, then ignore the current message (Example: RFS Request that has been approved gets
            //executed and an Execution Event message is received too. It has to be skipped)
            AuditMessage msgObj;
            lock (pendingAuditMessagesSyncObject)
            {
            msgObj = AuditMessagesRepository.FirstOrDefault(auditMessage => auditMessage.TradeId == NewMessageObj.TradeId &&
                                                                                                auditMessage.OrderId == NewMessageObj.OrderId &&
                                                                                                auditMessage.TradingEvent == NewMessageObj.TradingEvent &&
                                                                                                auditMessage.Version == NewMessageObj.Version);
            }
            if (msgObj != null)
            {
                return;
            }

            lock (pendingAuditMessagesSyncObject)
            {
                //Check if this messages has been added to the pending messages repository.
                //If yes, then ignore the current message (Example: RFS Request that has been approved gets
                //executed and an Execution Event message is received too. It has to be skipped)
                msgObj = pendingAuditMessageRepository.FirstOrDefault(auditMessage => auditMessage.TradeId == NewMessageObj.TradeId &&
                                                                                                    auditMessage.OrderId == NewMessageObj.OrderId &&
                                                                                                    auditMessage.TradingEvent == NewMessageObj.TradingEvent &&
                                                                                                    auditMessage.Version == NewMessageObj.Version);
                if (msgObj != null)
                {
                    MessageLogger.Instance.LogMessage("Message ignored. Message found in PendingAuditMessagesRepository." + NewMessageObj.OrderId + "|" + NewMessageObj.TradeId + "|" + NewMessageObj.TradingEvent + "|Session");
                    return;
                }

                pendingAuditMessageRepository.Enqueue(NewMessageObj);
            }
        }

        /// <summary>
        /// Method to add the pending trade records to the trade repository and the view
        /// </summary>
        private void AddProcessedRecondsToView()
        {
            // Nothing pending and no highlighted trades means no dispatcher round trip;
            // newTradesDictionary is counted so highlights still expire after the last trade
            // arrives.
            if (pendingAuditMessageRepository.Count == 0 && pendingOrdersRepository.Count == 0 && pendingTradesRepository.Count == 0 && newTradesDictionary.Count == 0 && pendingCancelledTradesRepository.Count == 0)
            {
                return;
            }

            // Grid collections must be touched on the UI thread; from the timer or the processing
            // thread the whole method is re-posted to the Dispatcher and the off-thread call
            // returns without flushing.
            if (!monitoringViews.Dispatcher.CheckAccess())
            {
                monitoringViews.Dispatcher.BeginInvoke(addPendingBatchDataToViewDelegate);
                return;
            }

            // Expiry runs before new trades are added, so trades added in this pass are never
            // examined against their own timestamp.
            MonitorTradeState();
            
            AddPendingTradesBatchToView();

            AddPendingOrdersBatchToView();

            AddPendingAuditMessagesBatchToView();

            // Cancellations are applied after the trades batch, so a trade and its cancellation
            // that arrive in the same 400 ms window are added and then removed in the same pass.
            ProcessCancelledTrades();
        }
        
        /// <summary>
        /// Returns the list of pending trade/order/messages for processing
        /// </summary>
        /// <typeparam name="T">Generic parameter type. To be used for
        /// invoking this method with Pending Trades repository, pending
        /// orders repository or pending messages repository</typeparam>
        /// <param name="pendingQueue">Queue of pending trades / orders / messages 
        /// on which we need to perform the processing. This is one of [pendingTradesRepository, pendingOrdersRepository or pendingMessageRepository]</param>
        /// <param name="lockObj">Lock object that should be used while processing the pendingQue.
        /// This depends on the pending queue: pendingTardesRepository => pendingTradesLockObj
        /// pendingOrdersRepository => pendingOrdersLockObj, 
        /// pendingOrderMessageRepository => pendingOrderMessageLockObj</param>
        /// <returns>List of pending items to be processed</returns>
        private List<T> GetPendingMessages<T>(Queue<T> pendingQueue, object lockObj)
        {
            List<T> pendingItems = new List<T>();

            lock (lockObj)
            {
                pendingItems.Clear();  

                // The count is captured once before the loop, so exactly the items present when
                // the lock was taken are drained; a queue of 5 gives a list of 5 and leaves the
                // queue empty.
                for (int i = pendingQueue.Count; i > 0; i--)
                {
                    pendingItems.Add(pendingQueue.Dequeue());
                }
            }

            return pendingItems;
        }

        /// <summary>
        /// Monitors and updates the state of the new trades that were added to
        /// the new trades dictionary. If there were any trades that were added
        /// more than 4 seconds ago, it is no longer a new trade. Remove it from
        /// the dictionary
        /// </summary>
        private void MonitorTradeState()
        {
            DateTime currentTime = DateTime.Now;

            lock(newTradesLock)
            {
                if (newTradesDictionary.Count > 0)
                {
                    // A trade expires once its add time plus 4 seconds is earlier than now: added
                    // at 10:00:00.000, it is still highlighted at 10:00:04.000 and cleared on the
                    // first tick after that, at most about 400 ms later.
                    var expiredTrades = newTradesDictionary.Where(trade => trade.Value.AddSeconds(HIGHLIGHT_SECONDS) < currentTime).Select(trade => trade.Key);
                    var expirtedTradesList = expiredTrades.ToList();

                    foreach (var trade in expirtedTradesList)
                    {
                        trade.IsNewTrade = false;
                        newTradesDictionary.Remove(trade);

                        // EditItem and CommitEdit make the grid re-read the item so the cleared
                        // IsNewTrade flag is redrawn.
                        monitoringViews.doneTradesView.doneTradesGridView.Items.EditItem(trade);
                        monitoringViews.doneTradesView.doneTradesGridView.Items.CommitEdit();
                    }
                }
            }
        }

        /// <summary>
        /// Adds the pending trades to the trades repository and selects
        /// the new trades of the net position currency pair
        /// </summary>
        private void AddPendingTradesBatchToView()
        {
            List<Trade> pendingTradeItems = GetPendingMessages(pendingTradesRepository, pendingTradesSyncObject);

            if (pendingTradeItems == null || pendingTradeItems.Count == 0)
            {
                return;
            }
           
            var newTradesList = new List<Trade>();
            var tradeAddTime = DateTime.Now;

            foreach (var tradeItem in pendingTradeItems)
            {
                tradeItem.IsNewTrade = true;
                
                lock (newTradesLock)
                {
                    // Dictionary.Add throws on a key already present; IsTradeProcessed filters
                    // duplicate keys before trades are queued, so each trade object reaches here
                    // once.
                    newTradesDictionary.Add(tradeItem, tradeAddTime);
                }

                // Only trades in the done-trades view's net position currency pair are selected,
                // and only while SelectNewTrades is on.
                if (selectNewTrades)
                {
                    if (tradeItem.CcyPair == monitoringViews.doneTradesView.NetPositionCcyPair)
                    {
                        newTradesList.Add(tradeItem);
                    }
                }
            }

            tradesRepository.AddRange(pendingTradeItems);
            // The grid scrolls to the last item of the batch, which is the most recently queued
            // trade.
            monitoringViews.doneTradesView.doneTradesGridView.ScrollIntoView(pendingTradeItems[pendingTradeItems.Count - 1]);

            if (newTradesList.Count > 0)
            {
                foreach (var tradeItem in newTradesList)
                {
                    monitoringViews.doneTradesView.doneTradesGridView.SelectedItems.Add(tradeItem);                    
                }
            }
        }
        
        /// <summary>
        /// Processes the cancelled trades. It removes the trade from the trade repository
        /// and updates the corresponding order
        /// </summary>
        private void ProcessCancelledTrades()
        {
            var pendingCancelledTrades = GetPendingMessages(pendingCancelledTradesRepository, pendingCancelledTradesSyncObject);

            if(pendingCancelledTrades == null || pendingCancelledTrades.Count == 0)
            {
                return;
            }

            List<Trade> cancelledTrades = new List<Trade>();
            foreach (var pendingTrade in pendingCancelledTrades)
            {
                // Every repository row with the same TradeId is removed, whatever its OrderId or
                // BuySell, even though duplicate detection above matches on all three.
                var tradesToRemove = TradesRepository.Where(x => x.TradeId == pendingTrade.TradeId);

                // Where never returns null; an empty match simply adds nothing.
                if (tradesToRemove != null)
                {
                    foreach (var trade in tradesToRemove)
                    {
                        cancelledTrades.Add(trade);
                    }
                }
            }

            //Remove the trades from the trad repository:
            if (cancelledTrades.Count > 0)
            {
                // Matches are collected first and removed afterwards because removing while
                // enumerating TradesRepository would invalidate the Where query.
                TradesRepository.RemoveRange(cancelledTrades);
            }

            foreach(var cancelledTrade in pendingCancelledTrades)
            {
                // Allocation cancellations only remove the trade row; order state is updated for
                // trade cancellations alone.
                if(cancelledTrade.TradingEvent != TradingEvents.AllocationCancellation)
                {
                    UpdateOrder(cancelledTrade);
                }
            }
        }
        
        /// <summary>
        /// Updates the orders repository with the trade cancellation status
        /// </summary>
        /// <param name="CancelledTrade">Trade to process</param>
        private void UpdateOrder(Trade CancelledTrade)
        {
            // Guard repeats the caller's filter so only TradeCancellation events change an order.
            if (CancelledTrade == null || CancelledTrade.TradingEvent != TradingEvents.TradeCancellation)
            {
                return;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "Trade Cancelled message: " + CancelledTrade.OrderId + "|" + CancelledTrade.TradeId);

            var currentOrder = OrdersRepository.FirstOrDefault(o => o.OrderId == CancelledTrade.OrderId);

            if (currentOrder == null)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "Order not found for Trade Cancelled message: " + CancelledTrade.OrderId + "|" + CancelledTrade.TradeId + " ignoring message");
                return;
            }

            try
            {
                // The order's own ProcessCancelledTrade is called before the order book is
                // notified, so the book sees the updated order.
                currentOrder.ProcessCancelledTrade(CancelledTrade, true);

                OrderBook.ESPOrderBookInstance.NotifyTradeCancellation(currentOrder.OrderId);
            }
            catch(Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderBook.HandleTradeCancellation ", ex);
            }
        }

        /// <summary>
        /// Adds the pending orders to the Orders repository
        /// </summary>
        private void AddPendingOrdersBatchToView()
        {
            List<Order> pendingOrderItems = GetPendingMessages(pendingOrdersRepository, pendingOrdersSyncObject);

            if (pendingOrderItems == null || pendingOrderItems.Count == 0)
            {
                return;
            }

            OrdersRepository.AddRange(pendingOrderItems);
            monitoringViews.ordersView.ordersGridView.ScrollIntoView(pendingOrderItems[pendingOrderItems.Count - 1]);
        }

        /// <summary>
        /// Add the pending messages to the audit messages repository
        /// </summary>
        private void AddPendingAuditMessagesBatchToView()
        {
            List<AuditMessage> pendingAuditMessageItems = GetPendingMessages(pendingAuditMessageRepository, pendingAuditMessagesSyncObject);

            if (pendingAuditMessageItems == null || pendingAuditMessageItems.Count == 0)
            {
                return;
            }

            lock (pendingAuditMessagesSyncObject)
            {
                AuditMessagesRepository.AddRange(pendingAuditMessageItems);
            }
            monitoringViews.auditMessagesView.messagesGridView.ScrollIntoView(pendingAuditMessageItems[pendingAuditMessageItems.Count - 1]);
        }

        #endregion

        /// <summary>
        /// To be used during adding of new orders.
        /// Called by AddOrderMessage and UpdateOrdersRepository.
        /// First, the order checks if it is already present in the processed keys hashset.
        /// If found, return true.
        /// If not found, add the key and return false to indicate that this
        /// was the first time this key was added. This informationa will be
        /// used by the caller of this method.
        /// If 2nd request is recevied for the same key (while the first request is being flushed to the
        /// repositories), the key will be found in the processed keys hashset.
        /// </summary>
        /// <param name="OrderObj">Order object to validate</param>
        /// <returns>False if not a dup. True if the key was already found previously for the current batch.</returns>
        private bool IsOrderProcessed(Order OrderObj, bool AddKeyIfNotFound = true)
        {
            bool flag = false;
            // Deduplication is by GetKey, not by reference, so two distinct order objects with
            // equal keys count as one.
            string key = OrderObj.GetKey();

            lock (orderKeysLock)
            {
                if (processedOrderKeys.Contains(key))
                {
                    flag = true;
                }
                else
                {
                    // With AddKeyIfNotFound false this becomes a pure lookup that leaves the key
                    // set unchanged.
                    if (AddKeyIfNotFound)
                    {
                        processedOrderKeys.Add(key);
                    }
                }
            }

            return flag;
        }

        /// <summary>
        /// To be used during adding of new trades.
        /// Called by ProcessTradeVerification and UpdateTradesRepository.
        /// First, the trade checks if it is already present in the processed keys hashset.
        /// If found, return.
        /// If not found, add it and return false to indicate that this
        /// was the first time this key was added. This informationa will be
        /// used by the caller of this method.
        /// If 2nd request is recevied for the same key (while the first request is being flushed to the
        /// repositories), the key will be found in the processed keys hashset.
        /// </summary>
        /// <param name="TradeObj">Trade object to validate</param>
        /// <returns>False if not a dup. True if the key was already found previously for the current batch.</returns>
        private bool IsTradeProcessed(Trade TradeObj, bool AddKeyIfNotFound = true)
        {
            bool flag = false;
            // Trade deduplication is by GetKey; keys persist until the repository is reloaded or
            // cleared, not just for one batch.
            string key = TradeObj.GetKey();

            lock (tradeKeysLock)
            {
                if (processedTradeKeys.Contains(key))
                {
                    flag = true;
                }
                else
                {
                    if(AddKeyIfNotFound)
                    {
                        processedTradeKeys.Add(key);
                    }
                }
            }

            return flag;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Public getter to access the done trades repository
        /// </summary>
        public RadObservableCollection<Trade> TradesRepository { get { return tradesRepository; } }

        /// <summary>
        /// Public getter to access the orders repository
        /// </summary>
        internal RadObservableCollectionEx<BrameVan.Common.GridAPI.Order> OrdersRepository { get { return ordersRepository; } }

        /// <summary>
        /// Public getter to access the audit messages repository
        /// </summary>
        public RadObservableCollection<AuditMessage> AuditMessagesRepository { get { return auditMessagesRepository; } }

        /// <summary>
        /// Property to set or get if new trades need to be selected (For highlighting
        /// the new trades)
        /// </summary>
        public bool SelectNewTrades {
            get
            {
                return selectNewTrades;
            }
            set
            {
                // The field is written only when the value changes.
                if(value != selectNewTrades)
                {
                    selectNewTrades = value;
                }
            }
        }

        /// <summary>
        /// Property to get the state of message processing
        /// </summary>
        public bool IsMessageProcessingSuspended { get { return suspendMessageProcessing; } }

        #endregion
    }
}

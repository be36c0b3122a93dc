/*
 * Keeps one shared set of trade tick subscriptions to the grid API client, so that many views
 * asking for the same currency pair share a single server subscription. Views map to pairs in one
 * table, and pairs map to their live request in another. A pair that no view uses any more moves
 * to a pending cancellation table with a timestamp. A timer sends the cancel once that entry has
 * waited past the grace period, and a view asking for the pair before then revives the same
 * request. Client events clear in-flight flags, schedule delayed retries for HTTP failures, and
 * rebuild everything from the view table when the socket drops.
 */
namespace BrameVan.Common.TradeTickSubscriptions
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using BrameVan.Common.GridAPI;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Utils;
    using System.Linq;
    using System.Runtime.CompilerServices;

    public class TradeTickDataSubscriber
    {
        /// <summary>
        /// Period of the cancellation timer in milliseconds; the first tick also comes 30000 ms
        /// after construction.
        /// </summary>
        const int SUBSCRIPTION_CANCELLATION_MONITOR_INTERVAL = 30000;
        /// <summary>
        /// Seconds an entry must sit in pendingCancellation before the timer cancels it; with the
        /// 30 s timer period, a pair dropped at t=0 is cancelled on the first tick past 60 s, so
        /// between 60 and 90 s.
        /// </summary>
        const int WAIT_TIME_TO_CANCEL_SUBSCRIPTION = 60;//In seconds
        const int SUBSCRIPTION_MAX_RETRY_ATTEMPTS = 5;
        /// <summary>
        /// Delay before each retry send, slept on a background task.
        /// </summary>
        const int SUBSCRIPTION_RETRY_INTERVAL = 10000; //Milliseconds

        private static TradeTickDataSubscriber instance;

        /// <summary>
        /// View id to pair requests parked while reSubscriptionInProcess is set; a later request
        /// for the same view overwrites the earlier one.
        /// </summary>
        Dictionary<string, string> pendingRequestCollection;
        /// <summary>
        /// View id to currency pair for every view that wants ticks; several views may map to one
        /// pair, and this table decides which pairs are still needed.
        /// </summary>
        Dictionary<string, string> requestCollection;
        /// <summary>
        /// Currency pair to the single request that is live or in flight for it.
        /// </summary>
        private Dictionary<string, TradeTickSubscriptionRequest> currentSubscriptions;
        /// <summary>
        /// Requests no view wants any more, each keyed to the time it was moved here; the timer
        /// cancels them after WAIT_TIME_TO_CANCEL_SUBSCRIPTION.
        /// </summary>
        private Dictionary<TradeTickSubscriptionRequest, DateTime> pendingCancellation;
        private Queue<TradeTickSubscriptionRequest> failedSubscriptions = new Queue<TradeTickSubscriptionRequest>();
        private Timer subscriptionCancellationMonitor;
        /// <summary>
        /// While set, Subscribe parks requests and the cancellation timer skips its pass.
        /// </summary>
        private bool reSubscriptionInProcess;
        
        /// <summary>
        /// Guards the collections above; the Synchronized methods lock the instance itself, which
        /// is a different lock.
        /// </summary>
        private object objLock = new object();

        const int SUBSCRIPTION_INTERVAL_AFTER_DISCONNECTION = 60000; //Time interval in milliseconds | 1 minute
        private object reSubscribeObjLock = new object();

        /// <summary>
        /// Hooks the client's subscribe, unsubscribe and socket disconnect events and starts the
        /// cancellation timer, so building the instance wires it into the client.
        /// </summary>
        private TradeTickDataSubscriber()
        {
            requestCollection = new Dictionary<string, string>();
            this.currentSubscriptions = new Dictionary<string, TradeTickSubscriptionRequest>();
            this.pendingCancellation = new Dictionary<TradeTickSubscriptionRequest, DateTime>();
            pendingRequestCollection = new Dictionary<string, string>();
            GridAPIClient.Instance.TradeTickSubscriptionResponseReceived += OnTradeTickSubscriptionResponseReceived;
            GridAPIClient.Instance.TradeTickUnSubscriptionResponseReceived += OnTradeTickUnSubscriptionResponseReceived;
            GridAPIClient.Instance.WebSocketDisonnected += this.OnWebSocketDisonnected;
            this.subscriptionCancellationMonitor = new Timer(new TimerCallback(MonitorSubscriptionCancellations), null, TradeTickDataSubscriber.SUBSCRIPTION_CANCELLATION_MONITOR_INTERVAL, TradeTickDataSubscriber.SUBSCRIPTION_CANCELLATION_MONITOR_INTERVAL);
        }

        /// <summary>
        /// Returns the shared instance, building it on the first call that finds none.
        /// </summary>
        public static TradeTickDataSubscriber GetInstance()
        {
            if (TradeTickDataSubscriber.instance == null)
            {
                TradeTickDataSubscriber.instance = new TradeTickDataSubscriber();
            }
            return TradeTickDataSubscriber.instance;
        }

        #region Public Methods
        /// <summary>
        /// Synchronized locks on the instance, so Subscribe and the Synchronized response handlers
        /// run one at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Subscribe(string CcyPairName, string ViewId)
        {
            // Users with ExcludeTradeTicks get nothing, not even a parked request.
            if (AppData.UserPermissionsObj.ExcludeTradeTicks)
                return;

            // During a resubscription the request is only parked, ahead of the empty-pair check;
            // the merge in OnSecondaryServerDisconnected skips empty pairs.
            if (this.reSubscriptionInProcess)
            {
                this.pendingRequestCollection[ViewId] = CcyPairName;
                return;
            }

            if (string.IsNullOrEmpty(CcyPairName))
                return;

            if (IsSubscriptionPresent(CcyPairName, ViewId))
                return;

            // Another view already holds a live request for the pair, so this view only joins it
            // and no message is sent. CheckObsoleteSubscriptions then handles the pair this view
            // used before: view V moving from EURUSD to GBPUSD leaves EURUSD unused if no other
            // view maps to it.
            TradeTickSubscriptionRequest request = GetSubscriptionRequest(CcyPairName);
            if (request != null)
            {
                lock (this.objLock)
                {
                    this.requestCollection[ViewId] = CcyPairName;
                }
                CheckObsoleteSubscriptions();
                return;
            }

            // A request waiting for cancellation is revived rather than sending a new one, as long
            // as its cancel has not been sent.
            request = GetSubscriptionRequestPendingCancellation(CcyPairName);
            if (request != null)
            {
                MovePendingCancellationRequest(request, ViewId);
                CheckObsoleteSubscriptions();
                return;
            }

            MakeSubscription(CcyPairName, ViewId);
            CheckObsoleteSubscriptions();
        }

        /// <summary>
        /// Drops the view's mapping; the pair's request moves to pending cancellation only if no
        /// other view still maps to it, and the timer sends the cancel later.
        /// </summary>
        public void Cancel(string CcyPairName, string ViewId)
        {
            lock (this.objLock)
            {
                this.requestCollection.Remove(ViewId);
            }
            CheckObsoleteSubscriptions();
        }

        /// <summary>
        /// The view table is copied before Reset clears it, then each view is subscribed afresh.
        /// With views A and B both on EURUSD, A's call sends one new request and B's call finds it
        /// in currentSubscriptions and only joins it.
        /// </summary>
        public void Reconnect()
        {
            try
            {
                Dictionary<string, string> subscriptionList = new Dictionary<string, string>(this.requestCollection);
                Reset();
                foreach (string viewId in subscriptionList.Keys)
                {
                    Subscribe(subscriptionList[viewId], viewId);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at TradeTickDataSubscriber.Reconnect", ex);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// True only when the view is already mapped to exactly this pair; a view mapped to another
        /// pair returns false so it can switch.
        /// </summary>
        private bool IsSubscriptionPresent(string CcyPairName, string ViewId)
        {
            if (!requestCollection.ContainsKey(ViewId))
                return false;

            string ccyCombo = requestCollection[ViewId];
            if (ccyCombo == CcyPairName)
                return true;

            return false;
        }

        /// <summary>
        /// Plain lookup in currentSubscriptions; null when the pair has no live or in-flight
        /// request.
        /// </summary>
        private TradeTickSubscriptionRequest GetSubscriptionRequest(string CcyPairName)
        {
            TradeTickSubscriptionRequest request = null;
            if (currentSubscriptions.ContainsKey(CcyPairName))
                request = currentSubscriptions[CcyPairName];

            return request;
        }

        /// <summary>
        /// Returns the first pending entry for the pair whose unsubscribe has not been sent; an
        /// entry already being cancelled (Action UnSubscribe) cannot be revived.
        /// </summary>
        private TradeTickSubscriptionRequest GetSubscriptionRequestPendingCancellation(string CcyPairName)
        {
            TradeTickSubscriptionRequest request = null;
            lock (this.objLock)
            {
                try
                {
                    foreach (TradeTickSubscriptionRequest subscription in pendingCancellation.Keys)
                    {
                        if (subscription.CcyPair == CcyPairName && subscription.Action != SubscriptionActions.UnSubscribe)
                        {
                            request = subscription;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at TradeTickDataSubscriber.GetSubscriptionRequestPendingCancellation", ex);
                }
            }
            return request;
        }

        /// <summary>
        /// The view is recorded before sending, so the new pair already counts as in use when
        /// CheckObsoleteSubscriptions runs next.
        /// </summary>
        private void MakeSubscription(string CcyPairName, string ViewId)
        {
            lock (this.objLock)
            {
                requestCollection[ViewId] = CcyPairName;
            }
            SendSubscription(CcyPairName);
        }

        /// <summary>
        /// Finds pairs in currentSubscriptions that no view maps to. Example: views A→EURUSD and
        /// B→GBPUSD with requests for EURUSD, GBPUSD and USDJPY leave only USDJPY obsolete, and it
        /// is moved out of currentSubscriptions.
        /// </summary>
        private void CheckObsoleteSubscriptions()
        {
            Dictionary<object, int> ccyComboTable = new Dictionary<object, int>();
            Dictionary<string, int> obsoleteTable = new Dictionary<string, int>();
            TradeTickSubscriptionRequest subscription;
            try
            {
                lock (this.objLock)
                {
                    //Take a copy to iterate since items could get deleted during the loop.
                    foreach (object ccyCombo in requestCollection.Values)
                    {
                        ccyComboTable[ccyCombo] = 0;
                    }

                    foreach (string key in currentSubscriptions.Keys)
                    {
                        if (!ccyComboTable.ContainsKey(key))
                            obsoleteTable[key] = 0;
                    }
                }

                foreach (string ccyPair in obsoleteTable.Keys)
                {
                    subscription = GetSubscriptionRequest(ccyPair);
                    if (subscription != null)
                    {
                        lock (this.objLock)
                        {
                            // Successful feeds and requests still awaiting a response wait for
                            // delayed cancellation. Any other request is just dropped from
                            // currentSubscriptions and no cancel is sent for it.
                            if (subscription.IsSucessful || subscription.Processing)
                            {
                                pendingCancellation[subscription] = DateTime.Now;
                                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Moved trade tick subscription request for " + subscription.CcyPair + " to pending cancellation list.");

                            }
                            currentSubscriptions.Remove(ccyPair);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at TradeTickSubscriber.CheckObsoleteSubscriptions", ex);
            }
        }

        /// <summary>
        /// Takes the request out of pendingCancellation and puts it back into currentSubscriptions
        /// under its pair, mapping the view to it; nothing is sent, since the server subscription
        /// was never cancelled.
        /// </summary>
        private void MovePendingCancellationRequest(TradeTickSubscriptionRequest SubscriptionRequest, string ViewId)
        {
            if (SubscriptionRequest == null)
                return;

            if (SubscriptionRequest.Action == SubscriptionActions.UnSubscribe)
                return;

            lock (this.objLock)
            {
                pendingCancellation.Remove(SubscriptionRequest);
                requestCollection[ViewId] = SubscriptionRequest.CcyPair;
                currentSubscriptions[SubscriptionRequest.CcyPair] = SubscriptionRequest;
            }
            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Moved trade tick subscription request for " + SubscriptionRequest.CcyPair + " to active list.");

        }

        /// <summary>
        /// Timer callback on a thread pool thread. Entries with no timestamp, a null key, a cancel
        /// already sent (Action UnSubscribe) or a response still awaited are skipped; the rest are
        /// cancelled once older than WAIT_TIME_TO_CANCEL_SUBSCRIPTION.
        /// </summary>
        private void MonitorSubscriptionCancellations(object state)
        {
            if (reSubscriptionInProcess)
                return;

            List<TradeTickSubscriptionRequest> unsubscriptionCollection = new List<TradeTickSubscriptionRequest>();
            lock (this.objLock)
            {
                foreach (TradeTickSubscriptionRequest request in pendingCancellation.Keys)
                {
                    DateTime dateMovedToPendingCancellation = pendingCancellation[request];
                    if (dateMovedToPendingCancellation == DateTime.MinValue)
                        continue;

                    int waitTime = WAIT_TIME_TO_CANCEL_SUBSCRIPTION;
                    if (request == null || request.Action == SubscriptionActions.UnSubscribe || request.Processing)
                        continue;

                    // Moved at t=0 and checked at t=65 s gives 65 > 60, so the request is
                    // cancelled; at t=45 s it waits for a later tick.
                    TimeSpan span = DateTime.Now - dateMovedToPendingCancellation;
                    if (span.TotalSeconds > waitTime)
                        unsubscriptionCollection.Add(request);
                }
            }

            if (unsubscriptionCollection.Count == 0)
                return;

            // Cancels are sent outside objLock; each request stays in pendingCancellation until
            // its unsubscribe response reports success.
            TradeTickSubscriptionRequest[] subscriptionRequests = unsubscriptionCollection.ToArray();
            CancelSubscriptions(subscriptionRequests);
        }

        /// <summary>
        /// Removes every view mapped to the pair and the pair's current request; the view ids are
        /// gathered first because a dictionary cannot be changed while it is being enumerated.
        /// </summary>
        private void RemoveCcyPairFromSubscriptionRepository(string CcyPairName)
        {
            try
            {
                Dictionary<string, int> viewTable = new Dictionary<string, int>();
                foreach (KeyValuePair<string, string> entry in requestCollection)
                {
                    if (entry.Value == CcyPairName)
                        viewTable[entry.Key] = 0;
                }

                lock (this.objLock)
                {
                    foreach (string viewId in viewTable.Keys)
                    {
                        requestCollection.Remove(viewId);
                    }
                    currentSubscriptions.Remove(CcyPairName);
                }
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Removed trade tick subscription request for " + CcyPairName + " from the repository.");
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at TradeTickSubscriber.RemoveCcyPairFromSubscriptionRepository. " + ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Each new send gets a fresh view identifier from CommonUtils.CreateUniqueViewIdentifier.
        /// </summary>
        private void SendSubscription(string CcyPairName)
        {
            TradeTickSubscriptionRequest request = new TradeTickSubscriptionRequest(CommonUtils.CreateUniqueViewIdentifier());
            request.CcyPair = CcyPairName;
            SendSubscription(request);
        }

        /// <summary>
        /// Marks the request as a subscribe in flight and clears MarkedForRetry, so a later HTTP
        /// failure can schedule another retry. It also becomes the pair's entry in
        /// currentSubscriptions, replacing any earlier one.
        /// </summary>
        private void SendSubscription(TradeTickSubscriptionRequest SubscriptionRequest)
        {
            if (SubscriptionRequest == null)
                return;

            lock (this.objLock)
            {
                SubscriptionRequest.Action = SubscriptionActions.Subscribe;
                SubscriptionRequest.Processing = true;
                SubscriptionRequest.MarkedForRetry = false;

                currentSubscriptions[SubscriptionRequest.CcyPair] = SubscriptionRequest;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Sending trade tick subscription request for " + SubscriptionRequest.CcyPair + " ....");
            GridAPIClient.Instance.SubscribeForTradeTicks(SubscriptionRequest);
        }

        /// <summary>
        /// Null arrays and null entries are skipped. Setting Action to UnSubscribe and Processing
        /// to true makes the timer and GetSubscriptionRequestPendingCancellation ignore the request
        /// until the unsubscribe response resets both.
        /// </summary>
        private void CancelSubscriptions(TradeTickSubscriptionRequest[] SubscriptionRequests)
        {
            if (SubscriptionRequests == null)
                return;

            for (int i = 0; i < SubscriptionRequests.Length; i++)
            {
                TradeTickSubscriptionRequest request = SubscriptionRequests[i];
                if (request == null)
                    continue;

                request.Action = SubscriptionActions.UnSubscribe;
                request.Processing = true;
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Cancelling trade tick subscription request for " + request.CcyPair + " ....");
                GridAPIClient.Instance.CancelTradeTickSubscription(request);
            }
        }

        /// <summary>
        /// Schedules a resend after SUBSCRIPTION_RETRY_INTERVAL on a new task. MarkedForRetry
        /// blocks a second schedule for the same request until SendSubscription clears it.
        /// </summary>
        private void RetrySubscription(TradeTickSubscriptionResponseEventArgs e)
        {
            try
            {
                TradeTickSubscriptionRequest subscriptionRequest = e.RequestData;

                if (subscriptionRequest == null)
                    return;

                if (subscriptionRequest.MarkedForRetry)
                    return;

                if (e.ErrorCode == "SUBSCRIPTION_CURRENCY_PAIR_NOT_SUPPORTED")
                {
                    //No point in retrying 
                    subscriptionRequest.RetryCount = TradeTickDataSubscriber.SUBSCRIPTION_MAX_RETRY_ATTEMPTS;
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Trade tick subscription for " + subscriptionRequest.CcyPair + " is not supported.");
                }

                // A retry is scheduled whenever the incremented count is at most
                // SUBSCRIPTION_MAX_RETRY_ATTEMPTS.
                subscriptionRequest.RetryCount++;
                if (e.RequestData.RetryCount <= TradeTickDataSubscriber.SUBSCRIPTION_MAX_RETRY_ATTEMPTS)
                {
                    subscriptionRequest.MarkedForRetry = true;
                    Action action = () =>
                    {
                        Thread.Sleep(TradeTickDataSubscriber.SUBSCRIPTION_RETRY_INTERVAL);
                        MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Retrying trade tick subscription for " + subscriptionRequest.CcyPair + "... Attempt: " + subscriptionRequest.RetryCount);
                        SendSubscription(subscriptionRequest);
                    };
                    Task task = new Task(action);
                    task.Start();
                    return;
                }

                if (e.ErrorCode != "SUBSCRIPTION_CURRENCY_PAIR_NOT_SUPPORTED")
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Trade tick subscription for " + subscriptionRequest.CcyPair + " has reached maximum attempts.");
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at TradeTickSubscriber.RetrySubscription", ex);
            }
        }

        /// <summary>
        /// Clears the view, current and pending tables without sending any cancels;
        /// pendingRequestCollection is left as it is.
        /// </summary>
        private void Reset()
        {
            lock (this.objLock)
            {
                requestCollection.Clear();
                currentSubscriptions.Clear();
                pendingCancellation.Clear();
            }
            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Trade tick repository cleared.");
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Clearing Processing lets the timer act on the request again. A failed subscribe is taken
        /// out of pendingCancellation, since there is no server subscription to cancel. Only HTTP
        /// errors are retried; other failures are just logged, and the request keeps its place in
        /// currentSubscriptions.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTradeTickSubscriptionResponseReceived(object sender, TradeTickSubscriptionResponseEventArgs e)
        {
            if (e == null || e.RequestData == null)
                return;

            lock (this.objLock)
            {
                e.RequestData.Processing = false;
                if (!e.RequestSuccessful)
                    this.pendingCancellation.Remove(e.RequestData);
            }

            if (!e.RequestSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Trade tick subscription for " + e.RequestData.CcyPair + " failed. Error code: " + e.ErrorCode);

                if (e.IsHttpError)
                {
                    //Retry
                    RetrySubscription(e);
                    return;
                }
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Trade tick subscription for " + e.RequestData.CcyPair + " succeeded.");
            }
        }

        /// <summary>
        /// Action is set back to Subscribe and Processing cleared whatever the outcome. On success
        /// the entry leaves pendingCancellation; on failure it stays there with its old timestamp,
        /// so the next timer tick sends the cancel again.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTradeTickUnSubscriptionResponseReceived(object sender, TradeTickSubscriptionResponseEventArgs e)
        {
            if (e == null || e.RequestData == null)
                return;

            lock (this.objLock)
            {
                e.RequestData.Action = SubscriptionActions.Subscribe;
                e.RequestData.Processing = false;
                if (e.RequestData.IsSucessful)
                {
                    this.pendingCancellation.Remove(e.RequestData);
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Trade tick subscription for " + e.RequestData.CcyPair + " cancelled successfully.");
                }
                else
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Trade tick subscription for " + e.RequestData.CcyPair + " could not be cancelled. Error code: " + e.ErrorCode);
                }
            }
        }

        /// <summary>
        /// Returns at once when all three tables are empty. Otherwise it cancels every pending and
        /// current request, clears both tables, merges parked requests over a copy of the view
        /// table, and clears the view and parked tables. It then starts a task that waits
        /// SUBSCRIPTION_INTERVAL_AFTER_DISCONNECTION (60000 ms) before subscribing each view again.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSecondaryServerDisconnected(object sender, EventArgs e)
        {
            if (requestCollection.Keys.Count == 0 && this.pendingCancellation.Count == 0 && this.currentSubscriptions.Count == 0)
            {
                MessageLogger.Instance.LogMessage("No Active trade ticker subscription exists");
                return;
            }
            lock (this.reSubscribeObjLock)
            {
                try
                {
                    reSubscriptionInProcess = true;
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Preparing trade tick subscription cancellations on server disconnection...");

                    List<TradeTickSubscriptionRequest> activeSubscriptions = new List<TradeTickSubscriptionRequest>();
                    foreach (TradeTickSubscriptionRequest SubscriptionRequest in pendingCancellation.Keys)
                    {
                        activeSubscriptions.Add(SubscriptionRequest);
                    }

                    foreach (TradeTickSubscriptionRequest SubscriptionRequest in currentSubscriptions.Values)
                    {
                        activeSubscriptions.Add(SubscriptionRequest);
                    }

                    TradeTickSubscriptionRequest[] subscriptionRequests = activeSubscriptions.ToArray();
                    CancelSubscriptions(subscriptionRequests);

                    pendingCancellation.Clear();
                    currentSubscriptions.Clear();

                    // The copy is taken before requestCollection is cleared; a parked request for
                    // the same view then overwrites the older mapping.
                    Dictionary<string, string> activeRequests = requestCollection.ToDictionary(entry => entry.Key, entry => entry.Value);
                    foreach (string viewId in this.pendingRequestCollection.Keys)
                    {
                        string ccyPair = this.pendingRequestCollection[viewId];
                        if (!string.IsNullOrEmpty(ccyPair))
                        {
                            activeRequests[viewId] = ccyPair;

                        }
                    }
                    this.requestCollection.Clear();
                    this.pendingRequestCollection.Clear();

                    // The finally block resets the flag right after this task starts, so its
                    // Subscribe calls take the normal path; with the tables cleared, each pair
                    // sends a fresh request.
                    Action subscribeAndUnsubscribeAction = () =>
                {
                    Thread.Sleep(SUBSCRIPTION_INTERVAL_AFTER_DISCONNECTION); //1 minute

                    string ccyPair;
                    foreach (string viewId in activeRequests.Keys)
                    {
                        ccyPair = activeRequests[viewId];
                        if (!string.IsNullOrEmpty(ccyPair))
                        {
                            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Sending trade tick subscription for :" + ccyPair + "|" + viewId);
                            Subscribe(ccyPair, viewId);
                        }
                    }
                };

                    Task task = new Task(subscribeAndUnsubscribeAction);
                    task.Start();
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Exception at TradeTickDataSubscriber.OnSecondaryServerDisconnected " + ex.Message + "\r\n" + ex.StackTrace);
                }
                finally
                {
                    reSubscriptionInProcess = false;
                }
            }
        }

        /// <summary>
        /// Runs Reconnect on a separate task, so the handler returns without waiting for the
        /// resubscriptions.
        /// </summary>
        private void OnWebSocketDisonnected(object sender, EventArgs e)
        {
            Action action = () =>
            {
                this.Reconnect();
            };

            Task task = new Task(action);
            task.Start();
        }
        #endregion
    }
}

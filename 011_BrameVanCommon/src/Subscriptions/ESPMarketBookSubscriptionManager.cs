/*
 * Keeps market book subscriptions shared between price views: views whose requests have equal
 * parameters are attached to one request sent to the grid, and requests left without views are
 * cancelled after a grace period. Update and Remove change the maps under updateLock. The grid's
 * answers are queued by the response handler and applied later by a timer. A view that switches to
 * different parameters keeps its old request until the new one answers, and only then is detached
 * from it. Failed requests are retried by a second timer. Requests that lose their last view wait
 * in pendingCancellation until a third timer sends a batch cancellation.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;

using BrameVan.Common.RefData;
using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;

namespace BrameVan.Common.Subscriptions
{
    /// <summary>
    /// Every public entry point checks the grid connection first and does nothing when it is down.
    /// All work on the maps below runs under updateLock, whether it comes from callers or from the
    /// three timer callbacks.
    /// </summary>
    public class ESPMarketBookSubscriptionManager : IMarketBookSubscriptionManager
    {
        /// <summary>
        /// Delay in milliseconds before queued responses are applied. Each new response pushes the
        /// next run back by this amount.
        /// </summary>
        private const int SUBSCRIPTION_RESPONSE_PROCESSING_DELAY = 300;
        /// <summary>
        /// Period of the cancellation monitor: 2 × 60000 ms = 120000 ms, so it runs every two
        /// minutes.
        /// </summary>
        private const int SUBSCRIPTION_CANCELLATION_MONITOR_INTERVAL = 2 * 60000;
        /// <summary>
        /// Grace period in seconds (10 × 60 = 600) before an idle request is cancelled. It is
        /// compared against TimeSpan.TotalSeconds.
        /// </summary>
        private const int WAIT_TIME_TO_CANCEL_SUBSCRIPTION = 10 * 60;
        /// <summary>
        /// Shorter grace period of 120 s, used for FULLBOOK and REGULAR_SIZE_ONLY requests.
        /// </summary>
        private const int WAIT_TIME_TO_CANCEL_FULL_BOOK_SUBSCRIPTION = 2 * 60;
        /// <summary>
        /// Period in milliseconds of the retry timer while failed requests are queued.
        /// </summary>
        private const int SUBSCRIPTION_RETRY_MONITOR_INTERVAL = 1000;
        /// <summary>
        /// Seconds that must pass after a failure response before that request is resent.
        /// </summary>
        private const int SUBSCRIPTION_RETRY_INTERVAL = 5;
        /// <summary>
        /// Cap on RetryCount. A failure is reported to views only when the count equals this value,
        /// and no retry is queued once the count goes past it.
        /// </summary>
        private const int SUBSCRIPTION_MAX_RETRY_ATTEMPTS = 5;

        /// <summary>
        /// Active requests, each mapped to the books (views) it feeds. An empty list means the
        /// request has no views left, and CheckForSubscriptionCancellations will move it out.
        /// </summary>
        private Dictionary<MarketBookSubscriptionRequest, List<MarketDataBookIdentifier>> subscriptionCollection = new Dictionary<MarketBookSubscriptionRequest, List<MarketDataBookIdentifier>>();
        /// <summary>
        /// Old requests mapped to books that are switching to a request with different parameters.
        /// The books stay attached to the old request until the new request answers.
        /// </summary>
        private Dictionary<MarketBookSubscriptionRequest, List<MarketDataBookIdentifier>> pendingRemovalCollection = new Dictionary<MarketBookSubscriptionRequest, List<MarketDataBookIdentifier>>();
        /// <summary>
        /// Requests without views, mapped to the time they lost their last view. They are cancelled
        /// by MonitorSubscriptionCancellations, or revived if a view asks for equal parameters
        /// again.
        /// </summary>
        private Dictionary<MarketBookSubscriptionRequest, DateTime> pendingCancellation = new Dictionary<MarketBookSubscriptionRequest, DateTime>();
        /// <summary>
        /// Last accepted request data for each view id. IsUpdateRequired uses it to drop repeated
        /// identical updates.
        /// </summary>
        private Dictionary<string, SubscriptionRequestData> subscritpionRequestList = new Dictionary<string, SubscriptionRequestData>();
        /// <summary>
        /// Provider short names per currency pair, as last seen in the options. UpdateAll uses them
        /// to detect changes.
        /// </summary>
        private Dictionary<string, List<string>> providerListByCcyPairs = new Dictionary<string, List<string>>();
        /// <summary>
        /// Minimum fill size per currency pair, as last seen in the options. It is used together
        /// with the provider cache above.
        /// </summary>
        private Dictionary<string, Amount> minFillSizeByCcyPairs = new Dictionary<string, Amount>();
        /// <summary>
        /// Guards the dictionaries above and failedSubscriptions. It is taken by callers and by all
        /// three timer callbacks.
        /// </summary>
        private object updateLock = new object();
        /// <summary>
        /// Raw response batches from the grid. They are filled on the grid's callback thread and
        /// drained by ProcessSubscriptionResponse.
        /// </summary>
        private Queue<MarketBookSubscriptionResponseEventArgs> subscriptionResponses = new Queue<MarketBookSubscriptionResponseEventArgs>();
        /// <summary>
        /// Requests waiting for a retry. They are drained by MonitorSubscriptionFailures.
        /// </summary>
        private Queue<MarketBookSubscriptionRequest> failedSubscriptions = new Queue<MarketBookSubscriptionRequest>();
        /// <summary>
        /// Guards only the response queue, so the grid callback never waits on updateLock work.
        /// </summary>
        private object subscriptionResponseLock = new object();
        /// <summary>
        /// Counter placed in front of every request id. It is only incremented inside updateLock,
        /// on the Update path.
        /// </summary>
        private long sequenceId;

        private Options userOptions;
        private Timer subscriptionResponseProcessor;
        private Timer subscriptionCancellationMonitor;
        private Timer subscriptionFailureMonitor;

        public event MarketBookSubscriptionResponseEventHandler MarketBookSubscriptionResponseReceived;

        /// <summary>
        /// Hooks the grid client's subscribe and unsubscribe responses. The response processor and
        /// the failure monitor are created stopped and are started on demand. The cancellation
        /// monitor runs every two minutes from construction.
        /// </summary>
        public ESPMarketBookSubscriptionManager(Options OptionsObj)
        {
            userOptions = OptionsObj;

            GridAPIClient.Instance.MarketBookSubscriptionResponseReceived += new MarketBookSubscriptionResponseEventHandler(OnMarketBookSubscriptionResponseReceived);
            GridAPIClient.Instance.MarketBookUnSubscriptionResponseReceived += new MarketBookSubscriptionResponseEventHandler(OnMarketBookUnSubscriptionResponseReceived);

            subscriptionResponseProcessor = new Timer(new TimerCallback(OnSubscriptionResponseProcessorElapsed), null, Timeout.Infinite, Timeout.Infinite);
            subscriptionCancellationMonitor = new Timer(new TimerCallback(MonitorSubscriptionCancellations), null, SUBSCRIPTION_CANCELLATION_MONITOR_INTERVAL, SUBSCRIPTION_CANCELLATION_MONITOR_INTERVAL);
            subscriptionFailureMonitor = new Timer(new TimerCallback(MonitorSubscriptionFailures), null, Timeout.Infinite, Timeout.Infinite);
        }

        #region IMarketBookSubscriptionManager

        /// <summary>
        /// Applies each view's request in order. It then moves every request left with no views
        /// into pendingCancellation, once, at the end of the batch. A view that moves from one
        /// request to another within the same batch therefore never causes a cancellation in
        /// between.
        /// </summary>
        public void Update(SubscriptionRequestData[] SubscriptionRequestCollection)
        {
            if (!GridAPIClient.Instance.GetConnectionState())
            {
                MessageLogger.Instance.LogMessage("ESPMarketBookSubscriptionManager: Subscription update failed. Reason: Session disconnected.");
                return;
            }

            lock (updateLock)
            {
                for (int i = 0; i < SubscriptionRequestCollection.Length; i++)
                {
                    UpdateSubscription(SubscriptionRequestCollection[i]);
                }

                CheckForSubscriptionCancellations();
            }
        }

        /// <summary>
        /// Rebuilds the request data for views whose currency pair has changed provider or minimum
        /// fill size options, and feeds it back through Update. It returns one pair name per
        /// rebuilt view, so a pair shared by two views appears twice. It returns an empty list when
        /// disconnected or when nothing changed.
        /// </summary>
        public List<string> UpdateAll()
        {
            List<string> ccyPairsMatching = new List<string>();

            List<SubscriptionRequestData> modifiedSubscriptions = null;

            if (!GridAPIClient.Instance.GetConnectionState())
            {
                MessageLogger.Instance.LogMessage("ESPMarketBookSubscriptionManager: Subscription update failed. Reason: Session disconnected.");
                return ccyPairsMatching;
            }

            lock (updateLock)
            {
                // The lock is released before Update takes it again, so the rebuilt list is worked
                // out from one snapshot and applied separately.
                modifiedSubscriptions = GetAllSubscriptionsToBeUpdated();
            }

            if (modifiedSubscriptions == null || modifiedSubscriptions.Count == 0)
            {
                return ccyPairsMatching;
            }

            try
            {
                var updateRequests = modifiedSubscriptions.ToArray();
                Update(updateRequests);

                for (int i = 0; i < updateRequests.Length; i++)
                {
                    ccyPairsMatching.Add(updateRequests[i].CcyPair);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Exception at ESPMarketBookSubscriptionManager.UpdateAll." + ex.Message + "\r\n" + ex.StackTrace);
            }

            return ccyPairsMatching;
        }

        /// <summary>
        /// Detaches each listed view from every request it is on. The same batch then moves
        /// requests left without views into pendingCancellation.
        /// </summary>
        public void Remove(BrameVan.Common.Subscriptions.SubscriptionRequestData[] SubscriptionRequestCollection)
        {
            if (!GridAPIClient.Instance.GetConnectionState())
            {
                MessageLogger.Instance.LogMessage("ESPMarketBookSubscriptionManager: Subscription removal failed. Reason: Session disconnected.");
                return;
            }

            lock (updateLock)
            {
                for (int i = 0; i < SubscriptionRequestCollection.Length; i++)
                {
                    var subscriptionRequestObj = SubscriptionRequestCollection[i];
                    RemoveSubscription(subscriptionRequestObj);
                }

                CheckForSubscriptionCancellations();
            }
        }

        /// <summary>
        /// Removes whole currency pairs: it empties the book lists of every active request for
        /// those pairs and moves those requests straight into pendingCancellation, timestamped now.
        /// </summary>
        public void Remove(List<string> CcyPairCollection)
        {
            if (!GridAPIClient.Instance.GetConnectionState())
            {
                MessageLogger.Instance.LogMessage("ESPMarketBookSubscriptionManager: Subscription removal failed. Reason: Session disconnected.");
                return;
            }

            List<MarketBookSubscriptionRequest> subscriptionsToBeCancelled = new List<MarketBookSubscriptionRequest>();

            lock (updateLock)
            {
            for (int i = 0; i < CcyPairCollection.Count; i++)
            {
                string ccyPairName = CcyPairCollection[i];

                // Matches are collected first and taken out of subscriptionCollection in a second
                // loop, because a Dictionary cannot be changed while its Keys are being
                // enumerated.
                foreach (MarketBookSubscriptionRequest subRequest in subscriptionCollection.Keys)
                {
                    if (subRequest.CcyPair == ccyPairName)
                    {
                        List<MarketDataBookIdentifier> existingBooks = this.subscriptionCollection[subRequest];
                        existingBooks.Clear();
                        subscriptionsToBeCancelled.Add(subRequest);
                    }
                }
            }

            for (int i = 0; i < subscriptionsToBeCancelled.Count; i++)
            {
                subscriptionCollection.Remove(subscriptionsToBeCancelled[i]);

                this.pendingCancellation[subscriptionsToBeCancelled[i]] = DateTime.Now;

                var subRequest = subscriptionsToBeCancelled[i];
                if (subRequest != null)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "ESPMarketBookSubscriptionManager: Moved subscription to pending cancellation list. Subscription Id: " + subRequest.RequestId + "|" + subRequest.CcyPair + "|" + subRequest.Size.ToString() + "|" + subRequest.DealtCcy);
                }
            }
            }
        }

        /// <summary>
        /// Pauses only the cancellation monitor, so idle requests are not cancelled while
        /// suspended. Response processing and retries keep running.
        /// </summary>
        public void Suspend()
        {
            if (subscriptionCancellationMonitor == null)
            {
                return;
            }

            subscriptionCancellationMonitor.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void Resume()
        {
            if (subscriptionCancellationMonitor == null)
            {
                return;
            }

            // Restarts the two-minute cycle from now. An idle request's wait still counts from the
            // time stored in pendingCancellation, not from when it was resumed.
            subscriptionCancellationMonitor.Change(SUBSCRIPTION_CANCELLATION_MONITOR_INTERVAL, SUBSCRIPTION_CANCELLATION_MONITOR_INTERVAL);
        }

        /// <summary>
        /// Timers are stopped before the state is cleared, so no new timer run starts on the
        /// emptied maps. The lock keeps the clearing from interleaving with a callback that already
        /// holds it.
        /// </summary>
        public void ReleaseResources()
        {
            if (subscriptionResponseProcessor != null)
            {
                subscriptionResponseProcessor.Change(Timeout.Infinite, Timeout.Infinite);
            }

            if (subscriptionCancellationMonitor != null)
            {
                subscriptionCancellationMonitor.Change(Timeout.Infinite, Timeout.Infinite);
            }

            if (subscriptionFailureMonitor != null)
            {
                subscriptionFailureMonitor.Change(Timeout.Infinite, Timeout.Infinite);
            }

            lock (updateLock)
            {
                failedSubscriptions.Clear();
                subscriptionResponses.Clear();
                subscriptionCollection.Clear();
                pendingRemovalCollection.Clear();
                pendingCancellation.Clear();
                subscritpionRequestList.Clear();
            }
        }

        #endregion IMarketBookSubscriptionManager

        /// <summary>
        /// Returns true when the view is new or its parameters differ from the stored ones, and
        /// stores the new data in either case. It returns false, and keeps the stored data, when
        /// everything matches. Provider lists match when their counts are equal and every stored
        /// name is in the new list. For example, stored [A,B] and new [B,A] give false, while
        /// stored [A,B] and new [A,C] give true.
        /// </summary>
        private bool IsUpdateRequired(SubscriptionRequestData SubscriptionRequestObj)
        {
            bool retVal = true;

            if (!subscritpionRequestList.ContainsKey(SubscriptionRequestObj.ViewId))
            {
                subscritpionRequestList[SubscriptionRequestObj.ViewId] = SubscriptionRequestObj;
            }
            else
            {
                SubscriptionRequestData existingSubscription = subscritpionRequestList[SubscriptionRequestObj.ViewId];

                if ((existingSubscription.CcyPair == SubscriptionRequestObj.CcyPair)
                    && (existingSubscription.DealtAmount == SubscriptionRequestObj.DealtAmount)
                    && (existingSubscription.DealtCcy == SubscriptionRequestObj.DealtCcy)
                    && (existingSubscription.MinFillSize == SubscriptionRequestObj.MinFillSize)
                    && (existingSubscription.MarketDataViewType == SubscriptionRequestObj.MarketDataViewType)
                    && (existingSubscription.Tenor == SubscriptionRequestObj.Tenor)
                    && (existingSubscription.ProviderList.Count == SubscriptionRequestObj.ProviderList.Count))
                {
                    retVal = false;
                    foreach (string existingProvider in existingSubscription.ProviderList)
                    {
                        if (!SubscriptionRequestObj.ProviderList.Contains(existingProvider))
                        {
                            retVal = true;
                        }
                    }
                }

                if (retVal)
                {
                    subscritpionRequestList[SubscriptionRequestObj.ViewId] = SubscriptionRequestObj;
                }
            }

            return retVal;
        }

        private void UpdateSubscription(SubscriptionRequestData SubscriptionRequestObj)
        {
            // Provider list and minimum fill size are filled in before IsUpdateRequired compares
            // them, so an empty list and its resolved provider names compare the same way on every
            // call.
            if (!UpdateSubscriptionRequest(ref SubscriptionRequestObj))
            {
                return;
            }

            if (!IsUpdateRequired(SubscriptionRequestObj))
            {
                return;
            }

            // A fresh request id is taken here, even if the request turns out to equal an existing
            // one and is discarded.
            MarketBookSubscriptionRequest subReq = CreateSubscriptionRequest(SubscriptionRequestObj);
            if (subReq == null)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "ESPMarketBookSubscriptionManager: Subscription not made for " + SubscriptionRequestObj.CcyPair + " as no providers configured.");
                return;
            }

            // The book ties this view's pair, tenor and view id to whichever request feeds it.
            // Below, every request the view is currently on is checked against the new parameters.
            MarketDataBookIdentifier bookIdentifier = new MarketDataBookIdentifier(SubscriptionRequestObj.CcyPair, SubscriptionRequestObj.Tenor, SubscriptionRequestObj.ViewId);

            MarketBookSubscriptionRequest[] existingSubscriptions = GetSubscription(bookIdentifier);
            if (existingSubscriptions != null)
            {
                for (int i = 0; i < existingSubscriptions.Length; i++)
                {
                    MarketBookSubscriptionRequest existingSubscription = existingSubscriptions[i];
                    if (existingSubscription != null)
                    {
                        MarketBookSubscriptionComparisonResult compareResult = existingSubscription.Compare(subReq);

                        if (compareResult.Equal)
                        {
                            // Subscription unchanged. No update required.
                            // Just remove book id from all other subs.
                            RemoveMarketDataBookIdFromAllSubscriptions(bookIdentifier, existingSubscription);

                            // But move it out of pending removal list
                            RemoveFromPendingRemovalCollection(bookIdentifier, false);

                            // Update subscription details
                            SubscriptionDetails.Add(bookIdentifier.UID, existingSubscription, true);

                            return;
                        }
                        else if (compareResult.CcyPairDifferent)
                        {
                            // A different currency pair cannot share prices, so the view is
                            // detached from the old request at once instead of waiting for the new
                            // one.
                            RemoveMarketDataBookIdFromSubscriptionCollection(existingSubscription, bookIdentifier);

                            // But move it out of pending removal list
                            RemoveFromPendingRemovalCollection(bookIdentifier, false);
                        }
                        else
                        {
                            // Same pair with other parameters changed: the view stays on the old
                            // request and is only marked for removal. ProcessSubscriptionResponse
                            // detaches it once the new request answers. It returns true only the
                            // first time the book is marked, so the log line is not repeated.
                            if (AddToPendingRemovalCollection(existingSubscription, bookIdentifier))
                            {
                                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "ESPMarketBookSubscriptionManager: Subscription parameter changed in the view " + SubscriptionRequestObj.ViewId + "|" + SubscriptionRequestObj.CcyPair + "|" + SubscriptionRequestObj.DealtAmount.ToString() + "|" + SubscriptionRequestObj.DealtCcy);
                            }
                        }
                    }
                }
            }

            // Attaches the book to a request with the new parameters: one already active, one
            // revived from pendingCancellation, or a new one that is then sent.
            UpdateSubscription(subReq, bookIdentifier);
        }

        /// <summary>
        /// Reuses before sending. If an active request has equal parameters, the view joins it and
        /// is detached from its old request at once, since the shared request is already live.
        /// Otherwise an equal request that is waiting for cancellation and not Processing is
        /// revived. Only when neither exists is the new request stored and sent.
        /// </summary>
        private void UpdateSubscription(MarketBookSubscriptionRequest NewSubscriptionRequest, MarketDataBookIdentifier BookIdentifier)
        {
            bool sendRequest = false;

            MarketBookSubscriptionRequest existingSubRequest = GetSubscription(NewSubscriptionRequest);

            if (existingSubRequest != null)
            {
                RemoveFromPendingRemovalCollection(BookIdentifier, true);

                // For an existing key this returns false, so no duplicate request goes out. The
                // call may instead queue a retry if the shared request had failed.
                sendRequest = UpdateSubscriptionCollection(existingSubRequest, BookIdentifier);
            }
            else
            {
                MarketBookSubscriptionRequest pendingRequest = GetPendingCancellationRequest(NewSubscriptionRequest);
                if (pendingRequest != null)
                {
                    RemoveFromPendingRemovalCollection(BookIdentifier, true);

                    MovePendingCancellationRequest(pendingRequest, BookIdentifier);
                }
                else
                {
                    sendRequest = UpdateSubscriptionCollection(NewSubscriptionRequest, BookIdentifier);
                }
            }

            if (sendRequest)
            {
                SendSubscriptionRequest(NewSubscriptionRequest);
            }
        }

        /// <summary>
        /// Forgets the stored request data for the view, then takes the book off every active
        /// request and every pending-removal list. Requests emptied by this are handled by the
        /// caller's CheckForSubscriptionCancellations.
        /// </summary>
        private void RemoveSubscription(SubscriptionRequestData SubscriptionRequestObj)
        {
            // A default entry carries no view id and has no stored request.
            if (SubscriptionRequestObj.ViewId != null)
            {
                subscritpionRequestList.Remove(SubscriptionRequestObj.ViewId);
            }

            MarketDataBookIdentifier bookIdentifier = new MarketDataBookIdentifier(SubscriptionRequestObj.CcyPair, SubscriptionRequestObj.Tenor, SubscriptionRequestObj.ViewId);

            MarketBookSubscriptionRequest[] existingSubscriptions = GetSubscription(bookIdentifier);
            if (existingSubscriptions == null)
            {
                return;
            }

            for (int i = 0; i < existingSubscriptions.Length; i++)
            {
                MarketBookSubscriptionRequest existingSubscription = existingSubscriptions[i];
                if (existingSubscription != null)
                {
                    RemoveMarketDataBookIdFromSubscriptionCollection(existingSubscription, bookIdentifier);

                    // But move it out of pending removal list
                    RemoveFromPendingRemovalCollection(bookIdentifier, false);
                }
            }
        }

        /// <summary>
        /// Returns false, so that nothing is sent, when no provider names can be found and
        /// UseAllProviders is not set. With UseAllProviders, an empty list is kept and stands for
        /// all providers. A MinFillSize of zero is replaced by the pair's option, converted through
        /// double to decimal. The ref parameter hands the filled-in values back to
        /// UpdateSubscription.
        /// </summary>
        private bool UpdateSubscriptionRequest(ref SubscriptionRequestData SubscriptionRequestObj)
        {
            if (SubscriptionRequestObj.ProviderList == null || SubscriptionRequestObj.ProviderList.Count == 0)
            {
                if (SubscriptionRequestObj.UseAllProviders == true)
                {
                    SubscriptionRequestObj.ProviderList = new List<string>();
                }
                else
                {
                    SubscriptionRequestObj.ProviderList = new List<string>(GetProviderListFor(SubscriptionRequestObj.CcyPair));

                    // GetProviderListFor never returns null in the shown code, so in practice this
                    // checks only for an empty list, which happens when the pair has no price
                    // panel options or no selected providers.
                    if (SubscriptionRequestObj.ProviderList == null || SubscriptionRequestObj.ProviderList.Count == 0)
                    {
                        MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "ESPMarketBookSubscriptionManager: Subscription request not sent for " + SubscriptionRequestObj.CcyPair + " as no providers are configured.");
                        return false;
                    }
                }
            }

            if (SubscriptionRequestObj.MinFillSize == 0)
            {
                SubscriptionRequestObj.MinFillSize = (decimal)Convert.ToDouble(userOptions.FXIOptionsObj.GetFXICcyPairOptions(SubscriptionRequestObj.CcyPair).GetMinFillSize().AbsoluteAmount);
            }

            return true;
        }

        /// <summary>
        /// Copies the view's data into a new grid request with a new id. The view name is parsed as
        /// an FXIViews value only to switch on zero-size prices for FXIPRICEPANELZEROSIZE.
        /// Enum.Parse throws for a null or unknown name, and the empty catch leaves the flag at its
        /// default in that case.
        /// </summary>
        private MarketBookSubscriptionRequest CreateSubscriptionRequest(SubscriptionRequestData SubscriptionRequestObj)
        {
            MarketBookSubscriptionRequest subReq = new MarketBookSubscriptionRequest();
            subReq.RequestId = CreateSubscriptionId();
            subReq.CcyPair = SubscriptionRequestObj.CcyPair;
            subReq.ProviderList = SubscriptionRequestObj.ProviderList;
            subReq.Size = SubscriptionRequestObj.DealtAmount;
            subReq.DealtCcy = SubscriptionRequestObj.DealtCcy;
            subReq.ViewType = SubscriptionRequestObj.MarketDataViewType;
            subReq.MinFillSize = SubscriptionRequestObj.MinFillSize;
            subReq.TenorName = SubscriptionRequestObj.Tenor;

            subReq.RequestedView = SubscriptionRequestObj.RequestedView;
            subReq.RequestedViewId = SubscriptionRequestObj.ViewId;

            try
            {
                FXIViews requestedView = (FXIViews)Enum.Parse(typeof(FXIViews), SubscriptionRequestObj.RequestedView);

                if (requestedView == FXIViews.FXIPRICEPANELZEROSIZE)
                {
                    subReq.IsZeroSizedPriceEnabled = true;
                }
            }
            catch
            {
            }

            return subReq;
        }

        private List<string> GetProviderListFor(string CcyPairName)
        {
            List<string> retVal = GetProvidersFromOptions(CcyPairName);

            return retVal;
        }

        /// <summary>
        /// Returns every active request whose book list holds this book's UID, or null when there
        /// is none. Callers test for null, not for an empty array.
        /// </summary>
        private MarketBookSubscriptionRequest[] GetSubscription(MarketDataBookIdentifier BookIdentifier)
        {
            List<MarketBookSubscriptionRequest> subscriptionRequestCollection = new List<MarketBookSubscriptionRequest>();

            MarketBookSubscriptionRequest[] retVal = null;

            foreach (MarketBookSubscriptionRequest subReq in subscriptionCollection.Keys)
            {
                List<MarketDataBookIdentifier> bookIds = subscriptionCollection[subReq];

                if (bookIds != null)
                {
                    MarketDataBookIdentifier existingBookId = FindMarketDataBookIdentifier(bookIds, BookIdentifier);

                    // FindMarketDataBookIdentifier returns a default-constructed identifier when
                    // there is no match, so a null or empty UID means not found.
                    if ((existingBookId.UID != null) && (existingBookId.UID != string.Empty))
                    {
                        subscriptionRequestCollection.Add(subReq);
                    }
                }
            }

            if (subscriptionRequestCollection.Count > 0)
            {
                retVal = subscriptionRequestCollection.ToArray();
            }

            return retVal;
        }

        /// <summary>
        /// Finds an active request by parameters, using Compare, rather than by dictionary key.
        /// Only the first match is returned.
        /// </summary>
        private MarketBookSubscriptionRequest GetSubscription(MarketBookSubscriptionRequest SubscriptionRequest)
        {
            MarketBookSubscriptionRequest retVal = null;

            foreach (object item in subscriptionCollection.Keys)
            {
                MarketBookSubscriptionRequest subReq = item as MarketBookSubscriptionRequest;

                if (subReq.Compare(SubscriptionRequest).Equal)
                {
                    retVal = subReq;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Requests flagged Processing are skipped, so a request whose cancellation is in flight is
        /// not revived.
        /// </summary>
        private MarketBookSubscriptionRequest GetPendingCancellationRequest(MarketBookSubscriptionRequest SubscriptionRequest)
        {
            MarketBookSubscriptionRequest retVal = null;

            foreach (object item in pendingCancellation.Keys)
            {
                MarketBookSubscriptionRequest subReq = item as MarketBookSubscriptionRequest;

                if ((!subReq.Processing) && subReq.Compare(SubscriptionRequest).Equal)
                {
                    retVal = subReq;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Matches on UID only, and returns the first hit or a default-constructed identifier.
        /// </summary>
        private MarketDataBookIdentifier FindMarketDataBookIdentifier(List<MarketDataBookIdentifier> BookIds, MarketDataBookIdentifier BookIdentifier)
        {
            MarketDataBookIdentifier retVal = new MarketDataBookIdentifier();

            if (BookIds == null)
            {
                return retVal;
            }

            for (int i = 0; i < BookIds.Count; i++)
            {
                MarketDataBookIdentifier bookId = BookIds[i];
                if (bookId.UID == BookIdentifier.UID)
                {
                    retVal = bookId;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Adds the book to the request's list. A request that was not yet a key gets a new list
        /// and a true result, meaning "send it". For a request that is already a key and whose last
        /// answer was a failure (idle and not successful), RetryCount is capped at the maximum and
        /// the request is queued for one more retry. Because the count equals the maximum, the new
        /// view will see the failure if that retry fails too. SubscriptionDetails is updated on
        /// both paths.
        /// </summary>
        private bool UpdateSubscriptionCollection(MarketBookSubscriptionRequest SubscriptionRequest, MarketDataBookIdentifier BookIdentifier)
        {
            bool requestSent = false;

            List<MarketDataBookIdentifier> existingBooks = null;

            if (subscriptionCollection.ContainsKey(SubscriptionRequest))
            {
                existingBooks = subscriptionCollection[SubscriptionRequest];
            }

            if (existingBooks == null)
            {
                existingBooks = new List<MarketDataBookIdentifier>();
                existingBooks.Add(BookIdentifier);
                subscriptionCollection[SubscriptionRequest] = existingBooks;
                requestSent = true;
            }
            else
            {
                existingBooks.Add(BookIdentifier);

                if (!SubscriptionRequest.Processing && !SubscriptionRequest.IsSucessful)
                {
                    if (SubscriptionRequest.RetryCount > SUBSCRIPTION_MAX_RETRY_ATTEMPTS)
                    {
                        SubscriptionRequest.RetryCount = SUBSCRIPTION_MAX_RETRY_ATTEMPTS;
                    }

                    failedSubscriptions.Enqueue(SubscriptionRequest);

                    // Starts or restarts the retry timer at one-second ticks.
                    // MonitorSubscriptionFailures stops it again once the queue is empty.
                    subscriptionFailureMonitor.Change(SUBSCRIPTION_RETRY_MONITOR_INTERVAL, SUBSCRIPTION_RETRY_MONITOR_INTERVAL);
                }
            }

            SubscriptionDetails.Add(BookIdentifier.UID, SubscriptionRequest, true);

            return requestSent;
        }

        /// <summary>
        /// Marks the book as leaving this request. It returns true and moves the book to the
        /// pending list in SubscriptionDetails only when the book's UID was not already marked.
        /// </summary>
        private bool AddToPendingRemovalCollection(MarketBookSubscriptionRequest SubscriptionRequest, MarketDataBookIdentifier BookIdentifier)
        {
            List<MarketDataBookIdentifier> existingBooks = null;

            if (pendingRemovalCollection.ContainsKey(SubscriptionRequest))
            {
                existingBooks = pendingRemovalCollection[SubscriptionRequest];
            }

            bool addToPendingList = true;

            if (existingBooks == null)
            {
                existingBooks = new List<MarketDataBookIdentifier>();
                existingBooks.Add(BookIdentifier);
                pendingRemovalCollection[SubscriptionRequest] = existingBooks;
            }
            else
            {
                for (int i = 0; i < existingBooks.Count; i++)
                {
                    if (existingBooks[i].UID == BookIdentifier.UID)
                    {
                        addToPendingList = false;
                        break;
                    }
                }

                if (addToPendingList)
                {
                    existingBooks.Add(BookIdentifier);
                }
            }

            if (addToPendingList)
            {
                SubscriptionDetails.MoveToPendingList(BookIdentifier.UID);
            }

            return addToPendingList;
        }

        private void AddToPendingRemovalCollection(MarketBookSubscriptionRequest SubscriptionRequest)
        {
            List<MarketDataBookIdentifier> existingBooks = null;

            if (subscriptionCollection.ContainsKey(SubscriptionRequest))
            {
                existingBooks = subscriptionCollection[SubscriptionRequest];
            }

            if (existingBooks == null)
            {
                return;
            }

            pendingRemovalCollection[SubscriptionRequest] = existingBooks;
        }

        /// <summary>
        /// Clears the book's UID from every pending-removal list. When RemoveFromActiveList is
        /// true, the book is also detached from each old request it was leaving, which completes a
        /// switch. The list is walked backwards so RemoveAt does not skip entries. Lists left empty
        /// are dropped after the loop, because the dictionary cannot change during the foreach.
        /// </summary>
        private void RemoveFromPendingRemovalCollection(MarketDataBookIdentifier BookIdentifier, bool RemoveFromActiveList)
        {
            List<MarketBookSubscriptionRequest> pendingRequestToRemove = new List<MarketBookSubscriptionRequest>();

            foreach (MarketBookSubscriptionRequest subReq in pendingRemovalCollection.Keys)
            {
                List<MarketDataBookIdentifier> existingBooks = pendingRemovalCollection[subReq];
                if (existingBooks != null)
                {
                    for (int i = existingBooks.Count - 1; i >= 0; i--)
                    {
                        MarketDataBookIdentifier existingBook = existingBooks[i];
                        if (existingBook.UID == BookIdentifier.UID)
                        {
                            existingBooks.RemoveAt(i);
                            SubscriptionDetails.RemoveFromPendingList(existingBook.UID);

                            if (RemoveFromActiveList)
                            {
                                RemoveMarketDataBookIdFromSubscriptionCollection(subReq, existingBook);
                            }
                        }
                    }

                    if (existingBooks.Count == 0)
                    {
                        pendingRequestToRemove.Add(subReq);
                    }
                }
            }

            for (int i = 0; i < pendingRequestToRemove.Count; i++)
            {
                pendingRemovalCollection.Remove(pendingRequestToRemove[i]);
            }
        }

        /// <summary>
        /// Called when a request answers: for each book on that request, it finishes the switch
        /// away from any old request. Old requests emptied this way are moved to
        /// pendingCancellation by the caller.
        /// </summary>
        private void RemoveFromPendingRemovalCollection(MarketBookSubscriptionRequest SubscriptionRequest)
        {
            List<MarketDataBookIdentifier> existingBooks = null;

            if (subscriptionCollection.ContainsKey(SubscriptionRequest))
            {
                existingBooks = subscriptionCollection[SubscriptionRequest];
            }

            if (existingBooks == null)
            {
                return;
            }

            // This is an index loop rather than a foreach, so it does not throw if the nested
            // calls change lists during the walk.
            for (int i = existingBooks.Count - 1; i >= 0; i--)
            {
                MarketDataBookIdentifier bookId = existingBooks[i];

                RemoveFromPendingRemovalCollection(bookId, true);
            }
        }

        /// <summary>
        /// Removes every entry with the book's UID from the request's list and drops the matching
        /// SubscriptionDetails link. The request stays as a key even when its list becomes empty. A
        /// null request or an unknown key is ignored.
        /// </summary>
        private void RemoveMarketDataBookIdFromSubscriptionCollection(MarketBookSubscriptionRequest SubscriptionRequest, MarketDataBookIdentifier BookIdentifier)
        {
            if (SubscriptionRequest == null)
            {
                return;
            }

            List<MarketDataBookIdentifier> subscribers = null;

            if (subscriptionCollection.ContainsKey(SubscriptionRequest))
            {
                subscribers = subscriptionCollection[SubscriptionRequest];
            }

            if (subscribers == null)
            {
                return;
            }

            int count = subscribers.Count;

            for (int i = count - 1; i >= 0; i--)
            {
                if (subscribers[i].UID == BookIdentifier.UID)
                {
                    subscribers.RemoveAt(i);
                    SubscriptionDetails.Remove(BookIdentifier.UID, SubscriptionRequest.RequestId);
                }
            }
        }

        /// <summary>
        /// Detaches the book from every active request except the one it stays on. Requests are
        /// compared by RequestId, and a null exclusion means the book is removed from all of them.
        /// </summary>
        private void RemoveMarketDataBookIdFromAllSubscriptions(MarketDataBookIdentifier BookIdentifier, MarketBookSubscriptionRequest SubscriptionRequestToExclude)
        {
            foreach (MarketBookSubscriptionRequest subReq in subscriptionCollection.Keys)
            {
                List<MarketDataBookIdentifier> subscribers = subscriptionCollection[subReq];

                if ((subscribers != null) && (subReq != null))
                {
                    if ((SubscriptionRequestToExclude == null) || (SubscriptionRequestToExclude.RequestId != subReq.RequestId))
                    {
                        RemoveMarketDataBookIdFromSubscriptionCollection(subReq, BookIdentifier);
                    }
                }
            }
        }

        /// <summary>
        /// Revives a request that was waiting for cancellation. UpdateSubscriptionCollection sees
        /// no key and answers true, but the result is ignored, so the request is not sent again.
        /// The view is then told the request's last known outcome, because no new response will
        /// arrive for it.
        /// </summary>
        private void MovePendingCancellationRequest(MarketBookSubscriptionRequest PendingCancellationRequest, MarketDataBookIdentifier BookIdentifier)
        {
            pendingCancellation.Remove(PendingCancellationRequest);

            UpdateSubscriptionCollection(PendingCancellationRequest, BookIdentifier);

            NotifySubscriptionResponse(BookIdentifier.UID, PendingCancellationRequest);
        }

        /// <summary>
        /// Moves every active request whose book list is null or empty into pendingCancellation,
        /// timestamped now. The grace period counts from that time. Two passes are used because the
        /// dictionary cannot change during the foreach.
        /// </summary>
        private void CheckForSubscriptionCancellations()
        {
            List<MarketBookSubscriptionRequest> subscriptionsToBeCancelled = new List<MarketBookSubscriptionRequest>();

            foreach (MarketBookSubscriptionRequest subReq in subscriptionCollection.Keys)
            {
                List<MarketDataBookIdentifier> existingBooks = subscriptionCollection[subReq];

                if ((existingBooks == null) || (existingBooks.Count == 0))
                {
                    subscriptionsToBeCancelled.Add(subReq);
                }
            }

            for (int i = 0; i < subscriptionsToBeCancelled.Count; i++)
            {
                subscriptionCollection.Remove(subscriptionsToBeCancelled[i]);

                pendingCancellation[subscriptionsToBeCancelled[i]] = DateTime.Now;

                var subRequest = subscriptionsToBeCancelled[i];
                if (subRequest != null)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "ESPMarketBookSubscriptionManager: Moved subscription to pending cancellation list. Subscription Id: " + subRequest.RequestId + "|" + subRequest.CcyPair + "|" + subRequest.Size.ToString() + "|" + subRequest.DealtCcy);
                }
            }
        }

        /// <summary>
        /// Builds the id as the counter followed by minutes, seconds and milliseconds. For example,
        /// counter 12 at minute 07, second 09, millisecond 042 gives "12" + "0709042" =
        /// "120709042".
        /// </summary>
        private string CreateSubscriptionId()
        {
            string retVal = string.Empty;

            //Generate unique Id. 
            //Add seq# and sysdate to make it unique
            DateTime dt = CommonUtils.GetCurrentDateTime();
            string dtString = dt.ToString("mm:ss fff");
            dtString = dtString.Replace(":", string.Empty);
            dtString = dtString.Replace(" ", string.Empty);
            sequenceId++;

            retVal = retVal + sequenceId.ToString() + dtString;

            return retVal;
        }

        #region Get Providers

        /// <summary>
        /// Returns the short names of the providers selected in the pair's price panel options, or
        /// an empty list when there are no such options.
        /// </summary>
        private List<string> GetProvidersFromOptions(string CcyPair)
        {
            List<string> providersShortName = new List<string>();

            PricePanelOptions pricePanelOptions = userOptions.FXIOptionsObj.GetFXICcyPairOptions(CcyPair).PricePanelOptionsObj;

            if (pricePanelOptions == null)
            {
                return providersShortName;
            }

            return GetProvidersFromOptions(CcyPair, pricePanelOptions);
        }

        private List<string> GetProvidersFromOptions(string CcyPair, PricePanelOptions PricePanelOptionsObj)
        {
            List<string> providersShortName = new List<string>();

            // Null entries in the selected list are skipped.
            for (int i = 0; i < PricePanelOptionsObj.SelectedProviderList.Count; i++)
            {
                Organization selectedProvider = PricePanelOptionsObj.SelectedProviderList[i];
                if (selectedProvider != null)
                {
                    providersShortName.Add(selectedProvider.ShortName);
                }
            }

            return providersShortName;
        }

        /// <summary>
        /// Finds the currency pairs of active requests whose options changed since the last call. A
        /// pair with no cached provider list counts as changed and has its providers cached. When
        /// the cached count matches, providers are compared by name, and the minimum fill size is
        /// compared too. A pair whose fill size changed while its providers did not is also put in
        /// the second set, as a fill-size-only change.
        /// </summary>
        private List<SubscriptionRequestData> GetAllSubscriptionsToBeUpdated()
        {
            Dictionary<string, int> updatedCcyPairs = new Dictionary<string, int>();

            Dictionary<string, int> overrideOnlyUpdatedCcyPairs = new Dictionary<string, int>();

            foreach (object item in subscriptionCollection.Keys)
            {
                MarketBookSubscriptionRequest subReq = item as MarketBookSubscriptionRequest;

                if (subReq != null)
                {
                    string ccyPair = subReq.CcyPair;

                    if (!updatedCcyPairs.ContainsKey(ccyPair))
                    {
                        PricePanelOptions pricePanelOptions = userOptions.FXIOptionsObj.GetFXICcyPairOptions(ccyPair).PricePanelOptionsObj;
                        if (pricePanelOptions != null)
                        {
                            List<string> selectedProviders = new List<string>();
                            for (int j = 0; j < pricePanelOptions.SelectedProviderList.Count; j++)
                            {
                                Organization selectedProvider = pricePanelOptions.SelectedProviderList[j];
                                if (selectedProvider != null)
                                {
                                    selectedProviders.Add(selectedProvider.ShortName);
                                }
                            }

                            List<string> existingProviders = null;
                            providerListByCcyPairs.TryGetValue(ccyPair, out existingProviders);
                            // A count difference is enough to mark the pair changed. The
                            // name-by-name comparison and the fill size check run only when the
                            // counts are equal.
                            if (existingProviders == null || existingProviders.Count != selectedProviders.Count)
                            {
                                updatedCcyPairs[ccyPair] = 0;
                                providerListByCcyPairs[ccyPair] = selectedProviders;
                            }
                            else
                            {
                                foreach (string existingProvider in existingProviders)
                                {
                                    if (!selectedProviders.Contains(existingProvider))
                                    {
                                        updatedCcyPairs[ccyPair] = 0;
                                        providerListByCcyPairs[ccyPair] = selectedProviders;
                                        break;
                                    }
                                }

                                Amount existingMinFillSize = null;
                                minFillSizeByCcyPairs.TryGetValue(ccyPair, out existingMinFillSize);
                                if ((existingMinFillSize == null) || (existingMinFillSize.AbsoluteAmount != userOptions.FXIOptionsObj.GetFXICcyPairOptions(ccyPair).GetMinFillSize().AbsoluteAmount))
                                {
                                    if (!updatedCcyPairs.ContainsKey(ccyPair))
                                    {
                                        // Only recorded when the provider comparison above did not
                                        // already mark the pair. The pair is then marked as
                                        // changed on the next line as well.
                                        overrideOnlyUpdatedCcyPairs[ccyPair] = 0;
                                    }

                                    updatedCcyPairs[ccyPair] = 0;
                                    minFillSizeByCcyPairs[ccyPair] = userOptions.FXIOptionsObj.GetFXICcyPairOptions(ccyPair).GetMinFillSize();
                                }
                            }
                        }
                    }
                }
            }

            return GetAllSubscriptionsToBeUpdated(updatedCcyPairs, overrideOnlyUpdatedCcyPairs);
        }

        /// <summary>
        /// Rebuilds one SubscriptionRequestData per book on the requests of changed pairs. Views on
        /// MINIMAL_SIZE_ONLY requests are left out when only the fill size changed. bookIdList
        /// ensures each book UID appears once, even when a book sits on two requests during a
        /// switch.
        /// </summary>
        private List<SubscriptionRequestData> GetAllSubscriptionsToBeUpdated(Dictionary<string, int> UpdatedCcyPairs, Dictionary<string, int> MinSizeOnlyUpdatedCcyPairs)
        {
            List<SubscriptionRequestData> retVal = new List<SubscriptionRequestData>();

            List<string> bookIdList = new List<string>();

            foreach (object item in subscriptionCollection.Keys)
            {
                MarketBookSubscriptionRequest subReq = item as MarketBookSubscriptionRequest;

                if (UpdatedCcyPairs.ContainsKey(subReq.CcyPair))
                {
                    if ((subReq.ViewType != MarketDataViewTypes.MINIMAL_SIZE_ONLY) || (!MinSizeOnlyUpdatedCcyPairs.ContainsKey(subReq.CcyPair)))
                    {
                        List<MarketDataBookIdentifier> existingBooks = null;

                        if (subscriptionCollection.ContainsKey(subReq))
                        {
                            existingBooks = subscriptionCollection[subReq];
                        }

                        if (existingBooks != null)
                        {
                            for (int i = 0; i < existingBooks.Count; i++)
                            {
                                MarketDataBookIdentifier bookId = existingBooks[i];
                                if (!bookIdList.Contains(bookId.UID))
                                {
                                    SubscriptionRequestData requestData = new SubscriptionRequestData();
                                    requestData.CcyPair = subReq.CcyPair;
                                    // ProviderList and MinFillSize are not set here.
                                    // UpdateSubscriptionRequest later fills the list from the
                                    // options, unless UseAllProviders is set, and fills
                                    // MinFillSize when it is zero.
                                    requestData.DealtAmount = subReq.Size;

                                    requestData.DealtCcy = subReq.DealtCcy;
                                    requestData.MarketDataViewType = subReq.ViewType;
                                    requestData.Tenor = subReq.TenorName;
                                    requestData.ViewId = bookId.UID;
                                    requestData.RequestedView = subReq.RequestedView;
                                    // An empty provider list on the request means all providers,
                                    // so UseAllProviders is set for it and the list is not
                                    // refilled from the options.
                                    requestData.UseAllProviders = (subReq.ProviderList != null && subReq.ProviderList.Count == 0);
                                    retVal.Add(requestData);

                                    bookIdList.Add(bookId.UID);
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        #endregion Get Providers

        #region Async Calls

        /// <summary>
        /// Sends on a new thread so that callers holding updateLock do not wait on the grid. The
        /// outcome comes back later through OnMarketBookSubscriptionResponseReceived.
        /// </summary>
        private void SendSubscriptionRequest(MarketBookSubscriptionRequest NewSubscriptionRequest)
        {
            SubscriptionSender sender = new SubscriptionSender(NewSubscriptionRequest);

            ThreadStart ts = new ThreadStart(sender.Send);
            Thread th = new Thread(ts);
            th.Start();
        }

        /// <summary>
        /// Drops each request's SubscriptionDetails links before the batch is sent on its own
        /// thread. The requests stay in pendingCancellation until ProcessUnSubscriptionResponse
        /// receives a successful answer for them.
        /// </summary>
        private void SendSubscriptionCancellationRequest(MarketBookSubscriptionRequest[] CancellationRequests)
        {
            if (CancellationRequests == null)
            {
                return;
            }

            if (CancellationRequests.Length == 0)
            {
                return;
            }

            for (int i = 0; i < CancellationRequests.Length; i++)
            {
                MarketBookSubscriptionRequest subReq = CancellationRequests[i];

                SubscriptionDetails.Remove(subReq.RequestId);
            }

            SubscriptionSender sender = new SubscriptionSender(CancellationRequests);

            ThreadStart ts = new ThreadStart(sender.CancelBatch);
            Thread th = new Thread(ts);
            th.Start();
        }

        #endregion Async Calls

        #region Event Processing

        /// <summary>
        /// Timer callback. It drains the queue under subscriptionResponseLock into a local copy, so
        /// the grid can keep adding batches while these are applied. Each response is matched to an
        /// active request by RequestId. Responses for requests no longer active are skipped.
        /// Successes are reported at once. A failure is reported only on the request's last allowed
        /// attempt.
        /// </summary>
        private void ProcessSubscriptionResponse()
        {
            List<MarketBookSubscriptionResponse> subscriptionResponsesList = new List<MarketBookSubscriptionResponse>();
            List<MarketBookSubscriptionResponseEventArgs> queueCopy = new List<MarketBookSubscriptionResponseEventArgs>();

            if (subscriptionResponses.Count > 0)
            {
                lock (subscriptionResponseLock)
                {
                    while (subscriptionResponses.Count > 0)
                    {
                        queueCopy.Add(subscriptionResponses.Dequeue());
                    }
                }
            }

            foreach (MarketBookSubscriptionResponseEventArgs subscriptionResponseObj in queueCopy)
            {
                if (subscriptionResponseObj == null)
                {
                    continue;
                }

                List<MarketBookSubscriptionRequest> completedSubscriptions = new List<MarketBookSubscriptionRequest>();

                // The lock covers only the for statement that follows. The follow-up work below
                // takes it again.
                lock (updateLock)
                for (int k = 0; k < subscriptionResponseObj.SubscriptionResponses.Length; k++)
                {
                    foreach (MarketBookSubscriptionRequest subReq in subscriptionCollection.Keys)
                    {
                        if (subReq.RequestId == subscriptionResponseObj.SubscriptionResponses[k].RequestId)
                        {
                            subReq.Processing = false;
                            subReq.IsSucessful = subscriptionResponseObj.SubscriptionResponses[k].IsSucessful;
                            completedSubscriptions.Add(subReq);

                            if (subReq.IsSucessful)
                            {
                                subscriptionResponsesList.Add(subscriptionResponseObj.SubscriptionResponses[k]);

                                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "ESPMarketBookSubscriptionManager: Subscription request " + subReq.RequestId + " succeeded.");
                            }
                            else
                            {
                                // RetryCount is checked before it is raised below. For example,
                                // with the count at 4, a failure is not reported and the count
                                // becomes 5, which queues one more retry. If that retry also
                                // fails, the count is 5 here, so the failure is reported, and it
                                // then becomes 6, which is past the cap, so no further retry is
                                // queued.
                                if (subReq.RetryCount == SUBSCRIPTION_MAX_RETRY_ATTEMPTS)
                                {
                                    subscriptionResponsesList.Add(subscriptionResponseObj.SubscriptionResponses[k]);
                                }

                                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "ESPMarketBookSubscriptionManager: Subscription request " + subReq.RequestId + " failed. Ccy pair:" + subReq.CcyPair + "|Size:" + subReq.Size.ToString() + "|Dealt ccy:" + subReq.DealtCcy + "|View:" + subReq.ViewType.ToString());
                            }

                            break;
                        }
                    }
                }

                Dictionary<string, int> bookIdsAffected = new Dictionary<string, int>();

                lock (updateLock)
                {
                    for (int i = 0; i < completedSubscriptions.Count; i++)
                    {
                        MarketBookSubscriptionRequest subReq = completedSubscriptions[i];

                        // The answered request now serves its views, so those views are detached
                        // from the old requests they were leaving. This must run before
                        // CheckForSubscriptionCancellations below, so that old requests emptied
                        // here are moved out in the same pass.
                        RemoveFromPendingRemovalCollection(subReq);

                        // Holds request ids, not book ids.
                        // ESPMarketDataBookCollection.NotifyUpdate is called with these outside
                        // the lock.
                        bookIdsAffected[subReq.RequestId] = 0;

                        if (!subReq.IsSucessful)
                        {
                            subReq.RetryCount += 1;

                            if (subReq.RetryCount <= SUBSCRIPTION_MAX_RETRY_ATTEMPTS)
                            {
                                failedSubscriptions.Enqueue(subReq);
                            }
                        }
                    }

                    if (failedSubscriptions.Count > 0)
                    {
                        subscriptionFailureMonitor.Change(SUBSCRIPTION_RETRY_MONITOR_INTERVAL, SUBSCRIPTION_RETRY_MONITOR_INTERVAL);
                    }

                    CheckForSubscriptionCancellations();
                }

                if (bookIdsAffected.Count > 0)
                {
                    ESPMarketDataBookCollection.NotifyUpdate(bookIdsAffected);
                }
            }

            // One event is raised for all batches drained in this run, after every request has
            // been updated.
            if (MarketBookSubscriptionResponseReceived != null && subscriptionResponsesList.Count > 0)
            {
                NotifySubscriptionResponse(subscriptionResponsesList);
            }

            // The timer repeats every 300 ms. It is only stopped once the queue is empty, so
            // batches that arrived during this run are picked up on the next tick.
            if (subscriptionResponses.Count == 0)
            {
                subscriptionResponseProcessor.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Turns each request-level response into one response per view fed by that request, using
        /// SubscriptionDetails.GetViewIds. The view id is carried in the RequestId field. bookIds
        /// is cleared every time so that only one request is looked up at a time. Exceptions,
        /// including those thrown by event handlers, are logged and not rethrown.
        /// </summary>
        private void NotifySubscriptionResponse(List<MarketBookSubscriptionResponse> SubscriptionResponseList)
        {
            try
            {
                if (SubscriptionResponseList == null)
                {
                    return;
                }

                List<MarketBookSubscriptionResponse> subscriptionResponses = new List<MarketBookSubscriptionResponse>();
                Dictionary<string, int> bookIds = new Dictionary<string, int>();

                for (int i = 0; i < SubscriptionResponseList.Count; i++)
                {
                    bookIds.Clear();

                    MarketBookSubscriptionResponse subscriptionResponse = SubscriptionResponseList[i];
                    bookIds[subscriptionResponse.RequestId] = 0;

                    Dictionary<string, int> associatedViews = SubscriptionDetails.GetViewIds(bookIds);
                    foreach (string viewId in associatedViews.Keys)
                    {
                        MarketBookSubscriptionResponse newResponse = new MarketBookSubscriptionResponse();
                        newResponse.RequestId = viewId;
                        newResponse.IsSucessful = subscriptionResponse.IsSucessful;
                        newResponse.ErrorCode = subscriptionResponse.ErrorCode;

                        subscriptionResponses.Add(newResponse);
                    }
                }

                if (subscriptionResponses.Count > 0)
                {
                    MarketBookSubscriptionResponseEventArgs eventArgs = new MarketBookSubscriptionResponseEventArgs(subscriptionResponses.ToArray());
                    MarketBookSubscriptionResponseReceived(this, eventArgs);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Exception at ESPMarketBookSubscriptionManager.NotifySubscriptionResponse. " + ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Reports a revived request's stored result to the single view that joined it. Nothing is
        /// raised while the request is Processing, because its outcome will come through the normal
        /// response path.
        /// </summary>
        private void NotifySubscriptionResponse(string ViewId, MarketBookSubscriptionRequest ExistingRequest)
        {
            if (ExistingRequest == null)
            {
                return;
            }

            if (ExistingRequest.Processing)
            {
                return;
            }

            List<MarketBookSubscriptionResponse> subscriptionResponses = new List<MarketBookSubscriptionResponse>();

            MarketBookSubscriptionResponse newResponse = new MarketBookSubscriptionResponse();
            newResponse.RequestId = ViewId;
            newResponse.IsSucessful = ExistingRequest.IsSucessful;
            newResponse.ErrorCode = ExistingRequest.ErrorCode;
            subscriptionResponses.Add(newResponse);

            if (subscriptionResponses.Count > 0 && MarketBookSubscriptionResponseReceived != null)
            {
                MarketBookSubscriptionResponseEventArgs eventArgs = new MarketBookSubscriptionResponseEventArgs(subscriptionResponses.ToArray());

                MarketBookSubscriptionResponseReceived(this, eventArgs);
            }
        }

        /// <summary>
        /// Splits the answers into success and failure sets by request id. A successful
        /// cancellation removes the request from pendingCancellation. A failed one clears
        /// Processing, so the request can be revived again, or picked up by the cancellation
        /// monitor on a later tick; since its timestamp is kept, it needs no new wait.
        /// </summary>
        private void ProcessUnSubscriptionResponse(MarketBookSubscriptionResponseEventArgs SubscriptionCancellationResponse)
        {
            Dictionary<string, int> successfulCancellationResponses = new Dictionary<string, int>();
            Dictionary<string, int> failedCancellationResponses = new Dictionary<string, int>();

            for (int i = 0; i < SubscriptionCancellationResponse.SubscriptionResponses.Length; i++)
            {
                if (SubscriptionCancellationResponse.SubscriptionResponses[i].IsSucessful)
                {
                    successfulCancellationResponses[SubscriptionCancellationResponse.SubscriptionResponses[i].RequestId] = 0;
                }
                else
                {
                    failedCancellationResponses[SubscriptionCancellationResponse.SubscriptionResponses[i].RequestId] = 0;
                }
            }

            Dictionary<MarketBookSubscriptionRequest, int> subscriptionsToBeRemoved = new Dictionary<MarketBookSubscriptionRequest, int>();

            lock (updateLock)
            {
                foreach (object key in pendingCancellation.Keys)
                {
                    MarketBookSubscriptionRequest subReq = key as MarketBookSubscriptionRequest;

                    if (subReq != null)
                    {
                        if (successfulCancellationResponses.ContainsKey(subReq.RequestId))
                        {
                            subscriptionsToBeRemoved[subReq] = 0;

                            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "ESPMarketBookSubscriptionManager: Subscription request " + subReq.RequestId + " cancelled successfully.");
                        }

                        if (failedCancellationResponses.ContainsKey(subReq.RequestId))
                        {
                            subReq.Processing = false;
                        }
                    }
                }

                // The removals happen after the foreach because pendingCancellation cannot change
                // while it is being enumerated.
                foreach (MarketBookSubscriptionRequest subReq in subscriptionsToBeRemoved.Keys)
                {
                    pendingCancellation.Remove(subReq);
                }
            }
        }

        /// <summary>
        /// Timer callback, run every two minutes. It selects waiting requests that are not
        /// Processing and whose idle time is past their grace period, then sends them as one batch
        /// outside the lock. Because of the two-minute tick, a FULLBOOK request idle since time T
        /// is sent at the first tick after T+120 s, somewhere up to T+240 s. Other view types are
        /// sent between T+600 s and T+720 s.
        /// </summary>
        private void MonitorSubscriptionCancellations(object state)
        {
            List<MarketBookSubscriptionRequest> subscriptionsToBeRemoved = new List<MarketBookSubscriptionRequest>();

            lock (updateLock)
            {
                foreach (MarketBookSubscriptionRequest subReq in pendingCancellation.Keys)
                {
                    DateTime cancellationRequestTime = pendingCancellation[subReq];

                    // Entries stamped DateTime.MinValue are never cancelled by this monitor.
                    if (cancellationRequestTime == DateTime.MinValue)
                    {
                        continue;
                    }

                    int waitTime = WAIT_TIME_TO_CANCEL_SUBSCRIPTION;

                    MarketBookSubscriptionRequest subRequest = subReq as MarketBookSubscriptionRequest;
                    if ((subRequest != null) && (!subRequest.Processing))
                    {
                        if ((subRequest.ViewType == MarketDataViewTypes.FULLBOOK) || (subRequest.ViewType == MarketDataViewTypes.REGULAR_SIZE_ONLY))
                        {
                            waitTime = WAIT_TIME_TO_CANCEL_FULL_BOOK_SUBSCRIPTION;
                        }

                        TimeSpan timeDiff = DateTime.Now - cancellationRequestTime;

                        if (timeDiff.TotalSeconds > waitTime)
                        {
                            subscriptionsToBeRemoved.Add(subRequest);
                        }
                    }
                }
            }

            if (subscriptionsToBeRemoved.Count == 0)
            {
                return;
            }

            MarketBookSubscriptionRequest[] cancellationRequests = subscriptionsToBeRemoved.ToArray();

            SendSubscriptionCancellationRequest(cancellationRequests);
        }

        #endregion Event Processing

        #region Event Handler

        /// <summary>
        /// Runs on the grid's thread and only queues the batch. Each call resets the timer to 300
        /// ms, so a burst of responses is handled in one run after the burst ends.
        /// </summary>
        private void OnMarketBookSubscriptionResponseReceived(object sender, MarketBookSubscriptionResponseEventArgs e)
        {
            lock (subscriptionResponseLock)
            {
                subscriptionResponses.Enqueue(e);
            }

            subscriptionResponseProcessor.Change(SUBSCRIPTION_RESPONSE_PROCESSING_DELAY, SUBSCRIPTION_RESPONSE_PROCESSING_DELAY);
        }

        private void OnSubscriptionResponseProcessorElapsed(object state)
        {
            ProcessSubscriptionResponse();
        }

        private void OnMarketBookUnSubscriptionResponseReceived(object sender, MarketBookSubscriptionResponseEventArgs e)
        {
            // Unlike subscription responses, cancellation responses are applied at once on the
            // calling thread, under updateLock.
            ProcessUnSubscriptionResponse(e);
        }

        /// <summary>
        /// Retries queued failures once they are more than 5 s past their response time and still
        /// active. Younger ones go back on the queue. This runs under updateLock.
        /// </summary>
        private void MonitorSubscriptionFailures(object state)
        {
            List<MarketBookSubscriptionRequest> failedSubsToBeRetried = new List<MarketBookSubscriptionRequest>();
            List<MarketBookSubscriptionRequest> partialList = new List<MarketBookSubscriptionRequest>();

            // The lock covers the whole try/catch statement that follows. An exception is logged,
            // and the lock is still released as the statement exits.
            lock (updateLock)
            try
            {
                while (failedSubscriptions.Count > 0)
                {
                    // The queue is fully drained first. Requests that are not yet due are put back
                    // after the retries, so they are kept for the next one-second tick.
                    MarketBookSubscriptionRequest failedSubRequest = failedSubscriptions.Dequeue();

                    if (failedSubRequest != null)
                    {
                        double totalSecondsPassed = (DateTime.Now - failedSubRequest.TimeResponseReceived).TotalSeconds;

                        if (totalSecondsPassed > SUBSCRIPTION_RETRY_INTERVAL)
                        {
                            failedSubsToBeRetried.Add(failedSubRequest);
                        }
                        else
                        {
                            partialList.Add(failedSubRequest);
                        }
                    }
                }

                for (int i = 0; i < failedSubsToBeRetried.Count; i++)
                {
                    MarketBookSubscriptionRequest failedSubRequest = failedSubsToBeRetried[i];

                    // A request is resent only while it is still an active key. Failures whose
                    // request has moved to pendingCancellation are dropped here without a retry.
                    foreach (MarketBookSubscriptionRequest subReq in subscriptionCollection.Keys)
                    {
                        if (subReq.RequestId == failedSubRequest.RequestId)
                        {
                            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "ESPMarketBookSubscriptionManager: Retrying subscription " + failedSubRequest.RequestId + "...");

                            SendSubscriptionRequest(failedSubRequest);

                            break;
                        }
                    }
                }

                for (int i = 0; i < partialList.Count; i++)
                {
                    failedSubscriptions.Enqueue(partialList[i]);
                }

                // The retry timer stops only when nothing was put back. Otherwise it keeps ticking
                // every second until the remaining requests are due.
                if (failedSubscriptions.Count == 0)
                {
                    subscriptionFailureMonitor.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Exception at ESPMarketBookSubscriptionManager.MonitorSubscriptionFailures. " + ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        #endregion Event Handler
    }
}

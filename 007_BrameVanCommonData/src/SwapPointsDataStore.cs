/*
 * Keeps swap points for each currency pair, keyed by tenor, for display, and manages their
 * subscriptions over GridAPIClient. A single instance made through GetInstance hooks the
 * subscription-response and points-update events. MakeSubscription records a SwapPointsRequest per
 * pair and subscribes for eight default tenors. Failed responses with an HTTP error are retried on
 * a thread-pool timer every ten seconds until the retry count passes its cap. Updates for
 * requested pairs become DisplaySwapPointsData, which scales points by the pair's pips factor and
 * formats them, and each change ends in PointsUpdateReceived listing the affected pairs.
 */
using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GlobalData = BrameVan.Portable.GlobalData;

namespace BrameVan.Common.Data
{
    /// <summary>
    /// Event payload naming the currency pairs whose stored points changed. The points themselves
    /// are not carried and can be read with GetSwapPoints.
    /// </summary>
    public class SwapPointsUpdateArgs : EventArgs
    {
        public SwapPointsUpdateArgs()
        {
            CcyPairs = new List<string>();
        }

        public List<string> CcyPairs { get; set; }

    }

    /// <summary>
    /// Tracks one pair's subscription: the request sent to the grid, which gets its own unique id
    /// once at construction, and how many retries have been made.
    /// </summary>
    internal class SwapPointsRequest
    {
        public SwapPointsRequest(string CcyPair, List<string> Tenors)
        {
            CcyPairName = CcyPair;
            RetryAttempt = 0;
            IsSubscriptionSucessfull = false;

            SubscriptionRequest = new SwapPointsSubscriptionRequest() {
                CcyPairName = CcyPair,
                TenorList = Tenors,
                RequestId = CommonUtils.CreateUniqueViewIdentifier()
            };
        }

        public SwapPointsSubscriptionRequest SubscriptionRequest { get; set; }
        public string CcyPairName { get; set; }
        public int RetryAttempt { get; set; }

        public bool IsSubscriptionSucessfull { get; set; }
    }

    /// <summary>
    /// Swap points for one pair and tenor, with display strings added. The scaled values are
    /// computed once from the base data; ApplyFormatting rebuilds only the strings.
    /// </summary>
    public class DisplaySwapPointsData : SwapPointsUpdateData
    {
        private decimal scaledBidPoints;

        private decimal scaledOfferPoints;

        public DisplaySwapPointsData(SwapPointsUpdateData SwapPointsUpdateDataObj)
            : base(SwapPointsUpdateDataObj)
        {
            FXIRefData fxiRefData = (GlobalData.AppData.FXIRefDataObj as FXIRefData);
            FXRateBasis FXRateBasisObj = (FXRateBasis)fxiRefData.GetQuoteConvention(base.CcyPairName);

            // GetScaledPoints gives 0 when the pair has no quote convention.
            scaledBidPoints = GetScaledPoints(base.BidPoints, FXRateBasisObj);
            scaledOfferPoints = GetScaledPoints(base.OfferPoints, FXRateBasisObj);

            ApplyFormatting();
        }

        /// <summary>
        /// Rebuilds both display strings from the stored scaled values using the pair's current
        /// display precision, so a precision change re-formats without rescaling. The stored values
        /// stay rounded to the precision in force when this object was built.
        /// </summary>
        public void ApplyFormatting()
        {
            FXIRefData fxiRefData = (GlobalData.AppData.FXIRefDataObj as FXIRefData);
            FXRateBasis FXRateBasisObj = (FXRateBasis)fxiRefData.GetQuoteConvention(base.CcyPairName);
            int precision = FXRateBasisObj.GetDisplayPointsPrecision();
            DisplayBidPoints = FormatterBase.Instance.GetFormattedValue(scaledBidPoints, precision);
            DisplayOfferPoints = FormatterBase.Instance.GetFormattedValue(scaledOfferPoints, precision);
        }

        private decimal GetScaledPoints(decimal swapPoints, FXRateBasis FXRateBasisObj)
        {
            decimal scaledValue = 0;
            if (FXRateBasisObj != null)
            {
                // Multiplies by the pips factor and rounds to the display precision. For example,
                // bid points of 0.00125 with a pips factor of 10000 and a precision of 2 give
                // 12.50.
                scaledValue = swapPoints * (Decimal)FXRateBasisObj.PipsFactor;
                scaledValue = Math.Round(scaledValue, FXRateBasisObj.GetDisplayPointsPrecision());
            }
            return scaledValue;
        }

        public string DisplayBidPoints { get; set; }
        public string DisplayOfferPoints { get; set; }
    }

    public class SwapPointsDataStore
    {

        public event EventHandler<SwapPointsUpdateArgs> PointsUpdateReceived;

        private static object instanceLock = new object();
        /// <summary>
        /// Milliseconds, so a failed subscription is retried ten seconds later.
        /// </summary>
        private const int SUBSCRIPTION_RETRY_INTERVAL = 10000;
        /// <summary>
        /// Compared with &gt; in the response handler, so a pair gets 31 retries after its first
        /// request before being dropped.
        /// </summary>
        private const int SUBSCRIPTION_RETRY_MAX_ATTEMPTS = 30;

        private static SwapPointsDataStore instance;

        private FXIRefData fxiRefData;

        /// <summary>
        /// Maps each currency pair to its tenors' display data. Only the update handler adds to it,
        /// through GetSwapPointsDictonary.
        /// </summary>
        private Dictionary<string, Dictionary<string, DisplaySwapPointsData>> swapPointsRepository = new Dictionary<string, Dictionary<string, DisplaySwapPointsData>>();

        /// <summary>
        /// Maps each currency pair to its pending or active subscription. An entry here stops a
        /// second subscription for the same pair.
        /// </summary>
        private Dictionary<string, SwapPointsRequest> swapPointsRequestRepository = new Dictionary<string, SwapPointsRequest>();

        private object objLock = new object();

        private List<string> defaultTenors = new List<string>();

        private SwapPointsDataStore()
        {
            fxiRefData = (GlobalData.AppData.FXIRefDataObj as FXIRefData);

            GridAPIClient.Instance.SwapPointsSubscriptionResponseReceived += OnSwapPointsSubscriptionResponseReceived;
            GridAPIClient.Instance.SwapPointsUpdateReceived += OnSwapPointsUpdateReceived;

            // Every new subscription asks for these eight tenors.
            string strDefaultTenors = "ON;TN;SN;1M;3M;6M;9M;1Y";
            defaultTenors = strDefaultTenors.Split(new char[] { ';' }).ToList();

        }

        /// <summary>
        /// Double-checked locking: the lock is taken only while no instance exists, and the second
        /// null check stops two racing threads from each building one.
        /// </summary>
        public static SwapPointsDataStore GetInstance()
        {
            if (instance == null)
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new SwapPointsDataStore();
                    }
                }
            }
            return instance;
        }

        public void MakeSubscription(string CcyPairName)
        {
            // Without RFS permission, nothing is subscribed and no event is raised.
            if (GlobalData.AppData.UserPermissionsObj.EnableRFS == false)
                return;

            // A pair that already has data only gets a fresh notification. It is raised on a
            // separate task, so handlers do not run on the caller's thread.
            if (swapPointsRepository.ContainsKey(CcyPairName))
            {
                Action act = new Action(() =>
                {
                    List<string> ccyPair = new List<string>();
                    ccyPair.Add(CcyPairName);
                    NotifyUpdatesAvailable(ccyPair);
                });

                Task t = new Task(act);
                t.Start();
                return;
            }

            // A request already pending, or one that got a non-HTTP failure and so was never
            // retried, makes this call a no-op.
            if (swapPointsRequestRepository.ContainsKey(CcyPairName))
            {
                return;
            }

            SwapPointsRequest SwapPointsRequestObj = new SwapPointsRequest(CcyPairName, defaultTenors);
            MakeSubscription(SwapPointsRequestObj);
        }

        /// <summary>
        /// The response handler is detached and attached again once; updates still arrive and,
        /// with the request map empty, the update handler skips them.
        /// </summary>
        public void Reset()
        {
            swapPointsRequestRepository.Clear();
            swapPointsRepository.Clear();

            GridAPIClient.Instance.SwapPointsSubscriptionResponseReceived -= OnSwapPointsSubscriptionResponseReceived;
            GridAPIClient.Instance.SwapPointsSubscriptionResponseReceived += OnSwapPointsSubscriptionResponseReceived;
        }

        public Dictionary<string, DisplaySwapPointsData> GetSwapPoints(string CcyPair)
        {
            Dictionary<string, DisplaySwapPointsData> TenorDict = new Dictionary<string, DisplaySwapPointsData>();
            if (swapPointsRepository.ContainsKey(CcyPair))
            {
                TenorDict = swapPointsRepository[CcyPair];
            }
            return TenorDict;
        }

        public void ApplySettings()
        {
            // Snapshot of the pairs that have data; the same list is handed to the event after the
            // loop.
            List<string> CcyPairNames = swapPointsRepository.Keys.ToList();
            // Any exception is logged and ends the pass, and then no notification is raised for
            // any pair.
            try
            {
                foreach (string ccyPair in CcyPairNames)
                {
                    SwapPointsRequest SwapPointsRequestObj = swapPointsRequestRepository[ccyPair];
                    if (SwapPointsRequestObj != null)
                    {
                        // Locking the request object keeps this re-formatting from interleaving
                        // with the update handler, which takes the same lock while writing the
                        // pair's tenor map.
                        lock (SwapPointsRequestObj)
                        {
                            Dictionary<string, DisplaySwapPointsData> TenorDict = swapPointsRepository[ccyPair];
                            foreach (DisplaySwapPointsData DisplaySwapPointsDataObj in TenorDict.Values)
                            {
                                DisplaySwapPointsDataObj.ApplyFormatting();
                            }
                        }
                    }
                }
                NotifyUpdatesAvailable(CcyPairNames);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at SwapPointsDataStore.ApplySettings: ", ex);
            }
        }

        private void OnSwapPointsSubscriptionResponseReceived(object sender, SwapPointsSubscriptionResponseEventArgs e)
        {

            if (e == null || e.RequestData == null)
            {
                return;
            }

            SwapPointsRequest SwapPointsRequestObj = null;

            // Responses for pairs not in the request map are ignored, as after Reset or after the
            // cap was reached.
            if (swapPointsRequestRepository.ContainsKey(e.RequestData.CcyPairName))
            {
                SwapPointsRequestObj = swapPointsRequestRepository[e.RequestData.CcyPairName];
            }

            if (SwapPointsRequestObj == null)
            {
                return;
            }

            // Success only sets the flag; stored points change only in the update handler.
            if (e.IsSuccessful)
            {
                SwapPointsRequestObj.IsSubscriptionSucessfull = true;
                MessageLogger.Instance.LogMessage("Swap Points Subscription is Sucessfull for " + SwapPointsRequestObj.CcyPairName);
            }
            else
            {
                lock (objLock)
                {
                    // The first request leaves RetryAttempt at 0 and each retry adds 1. The
                    // failure seen after the 31st retry finds 31, passes the cap and removes the
                    // pair, which also lets MakeSubscription start that pair afresh.
                    if (SwapPointsRequestObj.RetryAttempt > SUBSCRIPTION_RETRY_MAX_ATTEMPTS)
                    {
                        MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Swap Points subscription for " + SwapPointsRequestObj.CcyPairName + " reached maximum attempts.");
                        swapPointsRequestRepository.Remove(SwapPointsRequestObj.CcyPairName);
                        return;
                    }
                }

                // Only HTTP errors are retried. Other failures keep the entry in the map without
                // rescheduling.
                if (e.IsHttpError)
                {
                    AutoResetEvent resetEvent = new AutoResetEvent(false);
                    // The event is never signalled, so the wait always times out after
                    // SUBSCRIPTION_RETRY_INTERVAL. With executeOnlyOnce true, it then calls
                    // MakeSubscription(object, bool) once on a pool thread.
                    ThreadPool.RegisterWaitForSingleObject(resetEvent, new WaitOrTimerCallback(MakeSubscription), SwapPointsRequestObj, SUBSCRIPTION_RETRY_INTERVAL, true);
                }


            }
        }

        private void OnSwapPointsUpdateReceived(object sender, SwapPointsUpdateEventArgs e)
        {

            if (e == null || e.SwapPointsCollection == null)
            {
                return;
            }

            List<string> CcyPairNames = new List<string>();
            try
            {
                foreach (SwapPointsUpdateData SwapPointsUpDateDataObj in e.SwapPointsCollection)
                {
                    // An unrequested pair is skipped; the rest of the batch is still processed.
                    SwapPointsRequest SwapPointsRequestObj = null;
                    swapPointsRequestRepository.TryGetValue(SwapPointsUpDateDataObj.CcyPairName, out SwapPointsRequestObj);

                    if (SwapPointsRequestObj != null)
                    {
                        lock (SwapPointsRequestObj)
                        {
                            DisplaySwapPointsData DisplaySwapPointsDataObj = new DisplaySwapPointsData(SwapPointsUpDateDataObj);
                            Dictionary<string, DisplaySwapPointsData> TenorDict = GetSwapPointsDictonary(SwapPointsUpDateDataObj.CcyPairName);
                            // A new display object replaces any earlier one for the same tenor, so
                            // each tenor keeps only its latest points.
                            TenorDict[DisplaySwapPointsDataObj.Tenor] = DisplaySwapPointsDataObj;
                            // Each pair is listed once, however many of its tenors the batch
                            // carries.
                            if (CcyPairNames.Contains(SwapPointsUpDateDataObj.CcyPairName) == false)
                            {
                                CcyPairNames.Add(SwapPointsUpDateDataObj.CcyPairName);
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at SwapPointsDataStore.OnSwapPointsUpdateReceived: ", ex);
            }
            // Also reached after the catch, so pairs stored before an exception are still
            // announced, in one event for the whole batch.
            if (CcyPairNames.Count > 0)
            {
                NotifyUpdatesAvailable(CcyPairNames);
            }
        }

        /// <summary>
        /// Timer callback for retries. It drops the retry when the pair has left the request map in
        /// the meantime, as after Reset or the cap.
        /// </summary>
        private void MakeSubscription(object SwapPointsRequestObj, bool TimeOut)
        {
            SwapPointsRequest SwapPointsRequestObj1 = SwapPointsRequestObj as SwapPointsRequest;
            if (SwapPointsRequestObj1 == null)
            {
                return;
            }
            if (swapPointsRequestRepository.ContainsKey(SwapPointsRequestObj1.CcyPairName) == false)
            {
                return;
            }
            MakeSubscription(SwapPointsRequestObj1);
        }
        private void MakeSubscription(SwapPointsRequest SwapPointsRequestObj)
        {
            if (SwapPointsRequestObj == null)
            {
                return;
            }

            // The first call for a pair records the request with RetryAttempt 0. Every later call
            // for the same pair counts as a retry and raises the count.
            lock (objLock)
            {
                if (swapPointsRequestRepository.ContainsKey(SwapPointsRequestObj.CcyPairName) == false)
                {
                    swapPointsRequestRepository[SwapPointsRequestObj.CcyPairName] = SwapPointsRequestObj;
                }
                else
                {
                    SwapPointsRequestObj.RetryAttempt++;
                }
            }
            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Retrying Swap Points subscription for " + SwapPointsRequestObj.CcyPairName + ". Attempt: " + SwapPointsRequestObj.RetryAttempt.ToString());
            // Sent outside objLock; every retry resends the same SubscriptionRequest, request id
            // included.
            GridAPIClient.Instance.SubscribeForSwapPoints(SwapPointsRequestObj.SubscriptionRequest);
        }

        private void NotifyUpdatesAvailable(List<string> CcyPairNames)
        {
            if (CcyPairNames == null || CcyPairNames.Count == 0)
            {
                return;
            }
            // Handlers run synchronously on the calling thread, which is the update handler's, the
            // timer's or a task's, depending on the caller.
            if (PointsUpdateReceived != null)
            {
                PointsUpdateReceived(this, new SwapPointsUpdateArgs { CcyPairs = CcyPairNames });
            }
        }

        private Dictionary<string, DisplaySwapPointsData> GetSwapPointsDictonary(string CcyPair)
        {
            // Creates the pair's tenor map on first use, so the caller always gets a map it can
            // write into.
            if (swapPointsRepository.ContainsKey(CcyPair) == false)
            {
                swapPointsRepository[CcyPair] = new Dictionary<string, DisplaySwapPointsData>();
            }
            return swapPointsRepository[CcyPair];
        }

    }
}

/*
 * Keeps a single, shared store of FX benchmark prices per price source and currency pair,
 * subscribing to them on demand through GridAPIClient and caching the formatted results. A price
 * request records the pair in BenchMarkSubscriptions, sends a subscription request the first time
 * only, and returns whatever BenchmarkPriceRepository holds, which is a "--" placeholder until an
 * update arrives. Sent requests are kept by request id in subscriptionRequestsSent, so failed
 * responses with HTTP errors can be retried after a delay on a background task, up to a cap.
 * Incoming prices are rounded to spot precision, stored and announced through
 * BenchmarkPriceUpdateAvailable. After a web socket disconnect, every recorded subscription is
 * sent again, and Reset clears all state and cancels pending retries.
 */
using System;
using System.Collections.Generic;

using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.MathUtils;
using BrameVan.Portable.Utils;
using BrameVan.Common.GridAPI;
using BrameVan.Common.RefData;



namespace BrameVan.Common.Data
{
    public class BenchmarkDataStore
    {
        #region delegates
        public delegate void BenchmarkPriceUpdateEventHandler(object sender, BenchmarkPriceUpdateEventArgs e);
        #endregion

        #region  member fileds _ constants, private members, public members, events

        /// <summary>
        /// Delay in milliseconds that Thread.Sleep waits before a retry is sent: 10 * 1000 = 10000
        /// ms, so 10 seconds.
        /// </summary>
        private const int SUBSCRIPTION_RETRY_INTERVAL = 10 * 1000;
        /// <summary>
        /// Cap on the per-request RetryAttempt counter; once a failure pushes it above 30, the
        /// request is logged and not retried.
        /// </summary>
        private const int SUBSCRIPTION_RETRY_MAX_ATTEMPTS = 30;

        /// <summary>
        /// Pairs requested per price source; it stops duplicate subscriptions and is the list
        /// Reconnect sends again.
        /// </summary>
        private BenchMarkSubscriptions benchMarkSubscriptions = new BenchMarkSubscriptions();
        /// <summary>
        /// Latest display prices per price source and pair, filled by Update and read by
        /// GetFXBenchmarkPrice.
        /// </summary>
        private BenchmarkPriceRepository benchmarkRateRepository = new BenchmarkPriceRepository();
        

        /// <summary>
        /// Requests awaiting a response, keyed by RequestId and guarded by objLock, so a failed
        /// response can be matched back to the request it answers.
        /// </summary>
        private Dictionary<string, FXBenchmarkPriceSubscriptionRequest> subscriptionRequestsSent = new Dictionary<string,FXBenchmarkPriceSubscriptionRequest>();
        /// <summary>
        /// Each pending retry task with its cancellation source, so Reset can stop retries that
        /// have not yet fired.
        /// </summary>
        private Dictionary<System.Threading.Tasks.Task, System.Threading.CancellationTokenSource> subscriptionRetryTasks = new Dictionary<System.Threading.Tasks.Task, System.Threading.CancellationTokenSource>();

        /// <summary>
        /// Guards creation of the single instance in GetInstance.
        /// </summary>
        private static object instanceLock = new Object();
        /// <summary>
        /// Guards subscriptionRequestsSent, which is touched from callers, response handlers and
        /// retry tasks.
        /// </summary>
        private static object objLock = new Object();
        private static BenchmarkDataStore instance;
        /// <summary>
        /// Cached reference data; cleared by Reset and Reconnect and fetched again lazily by
        /// GetRefData.
        /// </summary>
        private FXIRefData fxiRefData;

        public event BenchmarkPriceUpdateEventHandler BenchmarkPriceUpdateAvailable;
        #endregion

        #region constructor

        /// <summary>
        /// Private so that instances come only from GetInstance; the three GridAPIClient handlers
        /// attached here stay attached for the life of the singleton.
        /// </summary>
        private BenchmarkDataStore()
        {
            fxiRefData = AppData.FXIRefDataObj as FXIRefData;

            GridAPIClient.Instance.FXBenchmarkPriceSubscriptionResponseReceived += new FXBenchmarkPriceSubscriptionResponseEventHandler(OnFXBenchmarkPriceSubscriptionResponseReceived);
            GridAPIClient.Instance.FXBenchmarkPriceUpdateReceived += new FXBenchmarkPriceUpdateEventHandler(OnFXBenchmarkPriceUpdateReceived);
            GridAPIClient.Instance.WebSocketDisonnected += new EventHandler(OnWebSocketDisonnected);
        }

        #endregion


        #region public methods

        /// <summary>
        /// Double-checked locking: the outer check skips the lock once the instance exists, and the
        /// inner check stops two racing first callers from each creating one.
        /// </summary>
        public static BenchmarkDataStore GetInstance()
        {
            if (instance == null)
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new BenchmarkDataStore();
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// Initializes the Benchmark data store for the secondary server spot ReferenceData call
        /// for strategy and 2 way fwd pricing
        /// 
        /// NOTE: FXIPRO4-14705
        /// While ReInitializing BenchmarkDataStore, if we are just subscribing for the Price sources which have already been subscribed by the client then,
        /// Benchmark update response received from server will be empty.
        /// Because server does not send the information again if the same subscription is requested again.
        /// 
        /// Server thinks that It has already send the information to client. In reality it is not.
        /// So ensure that when ReInitializeBenchmarkDataStore is called, the new subscription request is attempted
        /// with new Price Source. So that the new subscription response will not be empty and the price source will be visible after 2W  fwd.
        /// </summary>
        /// <param name="CcyPairName"></param>
        /// <returns></returns>
        public bool InitializeSecondaryServer(string CcyPairName)
        {
            // AddSubscription returns false when the pair is already recorded for the strategy
            // page source, so a request goes out only on the first call for that pair.
            if (benchMarkSubscriptions.AddSubscription(FXBenchmarkPriceSources.FXPlannerStrategyPage, CcyPairName))
            {
                FXBenchmarkPriceSubscriptionRequestCollection fxSubReqCollection = new FXBenchmarkPriceSubscriptionRequestCollection();
                fxSubReqCollection.PriceSource = FXBenchmarkPriceSources.FXPlannerStrategyPage;
                lock (objLock)
                {
                    // A fresh unique id is recorded before sending, so the response can be matched
                    // to this request.
                    FXBenchmarkPriceSubscriptionRequest fxSubReq = new FXBenchmarkPriceSubscriptionRequest(CommonUtils.CreateUniqueViewIdentifier(), CcyPairName, FXBenchmarkPriceSources.FXPlannerStrategyPage);
                    subscriptionRequestsSent[fxSubReq.RequestId] = fxSubReq;
                    fxSubReqCollection.Add(fxSubReq);
                }
                GridAPIClient.Instance.SubscribeForFXBenchmarkPrices(fxSubReqCollection, false);
                return true;
            }

            // Returns true even when nothing was sent because the pair was already subscribed.
            return true;
        }

        /// <summary>
        /// Returns the benchmark price of the default price source.
        /// </summary>
        /// <param name="CcyPairName"></param>
        /// <returns></returns>
        public DisplayFXBenchmarkPrice GetBenchmarkPrice(string CcyPairName)
        {
            // Uses FXPlanner as the default price source.
            return GetFXBenchmarkPrice(FXBenchmarkPriceSources.FXPlanner, CcyPairName);
        }

        public DisplayFXBenchmarkPrice GetFXBenchmarkPrice(FXBenchmarkPriceSources PriceSource, string CcyPairName)
        {
            // Subscribes only on the first request for this source and pair. The price comes
            // straight from the cache either way: on the first call for a pair the answer is
            // usually the "--" placeholder, and later calls get the stored price once an update
            // has arrived.
            if (benchMarkSubscriptions.AddSubscription(PriceSource, CcyPairName))
            {
                List<string> ccyPairList = new List<string>();
                ccyPairList.Add(CcyPairName);
                MakeSubscription(PriceSource, ccyPairList);
            }
            return benchmarkRateRepository.GetBenchmarkPrice(PriceSource, CcyPairName);
        }

        /// <summary>
        /// Clears subscriptions, pending requests, cached prices and reference data; handlers
        /// attached to BenchmarkPriceUpdateAvailable stay attached.
        /// </summary>
        public void Reset()
        {
            subscriptionRequestsSent.Clear();
            benchMarkSubscriptions.Clear();
            benchmarkRateRepository.Clear();
            fxiRefData = null;
            try
            {
                // Only unfinished tasks are cancelled; a retry task checks its token after its
                // sleep, so cancelling it during the sleep stops the resend.
                foreach (var task in subscriptionRetryTasks.Keys)
                {
                    if (!task.IsCompleted && !task.IsCanceled)
                    {
                        var cts = subscriptionRetryTasks[task];
                        cts.Cancel();
                    }
                }
                subscriptionRetryTasks.Clear();

            }
            catch
            {

            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Clears cached prices and reference data, then sends every recorded subscription again
        /// with new request ids.
        /// </summary>
        public void Reconnect()
        {
            benchmarkRateRepository.Clear();
            fxiRefData = null;

            // One request collection is sent per price source, holding all the pairs recorded for
            // it.
            foreach (FXBenchmarkPriceSources priceSource in benchMarkSubscriptions.Keys)
            {
                List<string> ccyList = benchMarkSubscriptions[priceSource];
                MakeSubscription(priceSource, ccyList);
            }
        }

        /// <summary>
        /// Synchronized locks on the instance, so response batches are handled one at a time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void OnFXBenchmarkPriceSubscriptionResponseReceived(object sender, FXBenchmarkPriceSubscriptionEventArgs e)
        {
            // Requests to retry in this batch, grouped by price source so that each source gets
            // one delayed resend.
            Dictionary<FXBenchmarkPriceSources, FXBenchmarkPriceSubscriptionRequestCollection> dictRetryAttempts = new Dictionary<FXBenchmarkPriceSources, FXBenchmarkPriceSubscriptionRequestCollection>();
            
            try
            {
                for (int i = 0; i < e.ResponseCollection.Count; i++)
                {
                    FXBenchmarkPriceSubscriptionResponse benchmarkRateResponse = e.ResponseCollection[i];

                    // A successful response only removes its request from the pending set.
                    if (benchmarkRateResponse.IsSuccessful)
                    {
                        lock (objLock)
                        {
                            //remove the originally sent request
                            if (subscriptionRequestsSent.ContainsKey(benchmarkRateResponse.RequestId))
                            {
                                subscriptionRequestsSent.Remove(benchmarkRateResponse.RequestId);
                            }
                        }
                        continue;
                    }


                    FXBenchmarkPriceSubscriptionRequest fxSubReq = null;
                    // A response whose request is no longer pending, for example after Reset, is
                    // skipped.
                    if (subscriptionRequestsSent.ContainsKey(benchmarkRateResponse.RequestId))
                    {
                        fxSubReq = subscriptionRequestsSent[benchmarkRateResponse.RequestId];
                    }

                    if (fxSubReq == null)
                    {
                        continue;
                    }

                    FXBenchmarkPriceSubscriptionRequestCollection reqCollection = null;
                    // The collection is kept for retry only when the first failure seen for the
                    // source in this batch is an HTTP error; otherwise a throwaway collection is
                    // made, and the next failure for that source creates another.
                    if (!dictRetryAttempts.ContainsKey(fxSubReq.PriceSource))
                    {
                        reqCollection = new FXBenchmarkPriceSubscriptionRequestCollection();
                        reqCollection.PriceSource = fxSubReq.PriceSource;

                        //If error is not HTTP one, it may be due to invalid subscription request. 
                        //Retyring will result automatic unsubscription by Server.
                        if (benchmarkRateResponse.IsHttpError)
                        {
                            dictRetryAttempts[fxSubReq.PriceSource] = reqCollection;
                        }
                    }
                    else
                    {
                        reqCollection = dictRetryAttempts[fxSubReq.PriceSource];
                    }

                    // The counter lives on the request object, and that same object is sent again,
                    // so the count builds up across retries.
                    fxSubReq.RetryAttempt = fxSubReq.RetryAttempt + 1;

                    // Past the cap the request is only logged; a failure that is not an HTTP error
                    // is neither logged nor retried.
                    if (fxSubReq.RetryAttempt > SUBSCRIPTION_RETRY_MAX_ATTEMPTS)
                    {
                        MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "FX Benchmark subscription for " + fxSubReq.CcyPair + ". Price source: " + fxSubReq.PriceSource.ToString() + " reached maximum attempts.");
                    }
                    else if (benchmarkRateResponse.IsHttpError)
                    {
                        MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Retrying FX Benchmark subscription for " + fxSubReq.CcyPair + ". Price source: " + fxSubReq.PriceSource.ToString() + ". Attempt: " + fxSubReq.RetryAttempt);
                        reqCollection.Add(fxSubReq);
                    }


                    // Every failed request leaves the pending set here; a retried one is put back
                    // by its task just before it is sent again.
                    lock (objLock)
                    {
                        subscriptionRequestsSent.Remove(benchmarkRateResponse.RequestId);
                    }
                }

                // One delayed task is started per price source that has requests to retry.
                foreach (FXBenchmarkPriceSources priceSource in dictRetryAttempts.Keys)
                {
                    FXBenchmarkPriceSubscriptionRequestCollection reqCollection = dictRetryAttempts[priceSource];

                    var tokenSource2 = new System.Threading.CancellationTokenSource();
                    var token = tokenSource2.Token;

                    var task = System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        // Blocks a pool thread for the retry interval, then sends only if Reset
                        // has not cancelled the token in the meantime.
                        System.Threading.Thread.Sleep(SUBSCRIPTION_RETRY_INTERVAL);
                        if (token.IsCancellationRequested == false)
                        {
                            lock (objLock)
                            {
                                foreach (FXBenchmarkPriceSubscriptionRequest fxReq in reqCollection)
                                {
                                    // Requests go back under their original RequestId so that the
                                    // next response can again be matched.
                                    subscriptionRequestsSent[fxReq.RequestId] = fxReq;
                                }
                            }
                            GridAPIClient.Instance.SubscribeForFXBenchmarkPrices(reqCollection);
                        }

                    }, token);

                    // Registered so Reset can cancel it; entries remain here until Reset clears
                    // them.
                    subscriptionRetryTasks[task] = tokenSource2;
                }
            }
            catch (Exception ex)
            {
                // Any failure while handling the batch is logged and not rethrown to
                // GridAPIClient.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at BenchmarkDataStore.OnFXBenchmarkPriceSubscriptionResponseReceived. ", ex);
            }

        }

        private void OnFXBenchmarkPriceUpdateReceived(object sender, FXBenchmarkPriceUpdateEventArgs e)
        {
            // Passes the incoming prices, keyed by currency pair, to Update.
            Update(e.FXBenchmarkPriceUpdateCollection);
        }


        /// <summary>
        /// Runs Reconnect on a separate task so the thread raising the disconnect event is not held
        /// up while subscriptions are sent again.
        /// </summary>
        private void OnWebSocketDisonnected(object sender, EventArgs e)
        {
            Action action = () =>
            {
                Reconnect();
            };

            System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(action);
            task.Start();
        }

        /// <summary>
        /// Fetches reference data again when none is cached or its currency pair list is null, so
        /// data cleared by Reset or Reconnect is reloaded on first use.
        /// </summary>
        FXIRefData GetRefData()
        {
            if (fxiRefData == null || fxiRefData.CurrencyPairs.GetCurrencyPairList() == null)
            {
                fxiRefData = AppData.FXIRefDataObj as FXIRefData;
            }

            return fxiRefData;
        }

        private void MakeSubscription(FXBenchmarkPriceSources PriceSource, List<string> CcyPairList)
        {
            // A null list sends nothing; an empty list still sends an empty collection.
            if (CcyPairList == null)
            {
                return;
            }

            FXBenchmarkPriceSubscriptionRequestCollection fxSubReqCollection = new FXBenchmarkPriceSubscriptionRequestCollection();
            fxSubReqCollection.PriceSource = PriceSource;
            lock (objLock)
            {
                for (int i = 0; i < CcyPairList.Count; i++)
                {
                    // Each pair gets its own request id, but all pairs for the source go out in
                    // one collection.
                    FXBenchmarkPriceSubscriptionRequest fxSubReq = new FXBenchmarkPriceSubscriptionRequest(CommonUtils.CreateUniqueViewIdentifier(),
                        CcyPairList[i]
                        , PriceSource
                        );
                    subscriptionRequestsSent[fxSubReq.RequestId] = fxSubReq;

                    fxSubReqCollection.Add(fxSubReq);
                }
            }

            GridAPIClient.Instance.SubscribeForFXBenchmarkPrices(fxSubReqCollection);
        }

        /// <summary>
        /// Turns raw prices into display prices, stores them and raises
        /// BenchmarkPriceUpdateAvailable once for the whole batch.
        /// </summary>
        private void Update(
            Dictionary<string, FXBenchmarkPrice> FXBenchmarkPrices
            )
        {
            List<String> ccyPairsUpdated = new List<String>();
            try
            {
                foreach (string ccyPair in FXBenchmarkPrices.Keys)
                {
                    FXBenchmarkPrice benchmarkRate = FXBenchmarkPrices[ccyPair];

                    // The pair's quote convention supplies the spot precision used both for
                    // rounding and for formatting.
                    FXRateBasis rateBasis = GetRefData().GetQuoteConvention(ccyPair);
                    //The benchmark rate is converted to accommodate the spot rate precision. This way the conversion
                    //is done centrally and all subscribers of the Benchmark rate get the converted rate in a consistent manner.
                    benchmarkRate.RoundedMid = MathUtil.TrimPrecision(benchmarkRate.Mid, rateBasis.SpotPrecision);

                    //Front End MUST call the code to correct bench mark rate in the same manner as the Quote
                    RateComponents displayMidRateComponents = Utils.GetFormattedSpotRateComponents(benchmarkRate.Mid, rateBasis, true, 0);
                    // Only the mid has formatted components; bid and offer get default
                    // RateComponents.
                    DisplayFXBenchmarkPrice displBenchmarkRate = new DisplayFXBenchmarkPrice(benchmarkRate, displayMidRateComponents, new RateComponents(), new RateComponents());

                    // Stored under the price source carried by the price itself, replacing any
                    // earlier price for the pair.
                    benchmarkRateRepository.AddBenchmarkPrice(ccyPair, displBenchmarkRate);

                    ccyPairsUpdated.Add(ccyPair);
                }

                // The event is raised only when it has handlers and at least one pair was
                // processed.
                if (BenchmarkPriceUpdateAvailable == null || ccyPairsUpdated.Count == 0)
                {
                    return;
                }

                // No request id is given for price updates; handlers get only the list of pairs
                // that changed.
                BenchmarkPriceUpdateEventArgs e = new BenchmarkPriceUpdateEventArgs(null, ccyPairsUpdated);
                BenchmarkPriceUpdateAvailable(this, e);
            }
            catch (Exception ex)
            {
                // If one pair fails, the pairs already stored stay in the repository, but no event
                // is raised for the batch.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at BenchmarkDataStore.Update. ", ex);
            }
        }
        #endregion
    }

    /// <summary>
    /// A benchmark price together with formatted mid, bid and offer components for display.
    /// </summary>
    public class DisplayFXBenchmarkPrice : FXBenchmarkPrice
    {
        private RateComponents displayMid;
        private RateComponents displayBid;
        private RateComponents displayOffer;

        /// <summary>
        /// Copies the base fields through the base constructor, then sets RoundedMid, which that
        /// constructor does not take.
        /// </summary>
        public DisplayFXBenchmarkPrice(FXBenchmarkPrice FXBenchmarkPriceObj, RateComponents DisplayMidRate
            , RateComponents DisplayBidRate, RateComponents DisplayOfferRate)
            : base(FXBenchmarkPriceObj.RequestId, FXBenchmarkPriceObj.CcyPair, FXBenchmarkPriceObj.Mid,
                FXBenchmarkPriceObj.Bid, FXBenchmarkPriceObj.Offer, FXBenchmarkPriceObj.PriceSource)
        {
            displayMid = DisplayMidRate;
            displayBid = DisplayBidRate;
            displayOffer = DisplayOfferRate;
            RoundedMid = FXBenchmarkPriceObj.RoundedMid;
        }



        /// <summary>
        /// Makes the placeholder returned for prices that are not yet available.
        /// </summary>
        public DisplayFXBenchmarkPrice()
        {
            Initialize();
        }

        void Initialize()
        {
            RateComponents notAvailRateComponents = new RateComponents();
            // All four text fields show "--" until a real price arrives.
            notAvailRateComponents.FormattedRate = notAvailRateComponents.BigFigure = notAvailRateComponents.Pips = notAvailRateComponents.FractionalPips = "--";
            // The three components share one object, so a change to one shows in all three.
            displayMid = displayBid = displayOffer = notAvailRateComponents;
        }

        public RateComponents DisplayMid
        {
            get
            {
                return displayMid;
            }
        }

        public RateComponents DisplayBid
        {
            get
            {
                return displayBid;
            }
        }

        public RateComponents DisplayOffer
        {
            get
            {
                return displayOffer;
            }
        }

    }

    /// <summary>
    /// Two-level cache: price source, then currency pair, then the latest display price.
    /// </summary>
    public class BenchmarkPriceRepository : Dictionary<FXBenchmarkPriceSources, Dictionary<string, DisplayFXBenchmarkPrice>>
    {
        public void AddBenchmarkPrice(string CcyPairName, DisplayFXBenchmarkPrice BenchmarkPrice)
        {
            try
            {
                // The inner dictionary is created on the first price for a source; later prices
                // overwrite by pair.
                if (!this.ContainsKey(BenchmarkPrice.PriceSource))
                {
                    this[BenchmarkPrice.PriceSource] = new Dictionary<string, DisplayFXBenchmarkPrice>();
                }
                this[BenchmarkPrice.PriceSource][CcyPairName] = BenchmarkPrice;

            }
            catch (Exception e)
            {
                // Failures while storing are logged and not rethrown, so Update goes on with the
                // next pair.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at BenchmarkRateRepository.AddBenchmarkPrice. ", e);
            }
        }

        public DisplayFXBenchmarkPrice GetBenchmarkPrice(FXBenchmarkPriceSources PriceSource
            , string CcyPairName)
        {
            // A new placeholder is built on every call, so callers never get null and never share
            // one placeholder.
            DisplayFXBenchmarkPrice invalidBMKPrice = new DisplayFXBenchmarkPrice();

            if (!this.ContainsKey(PriceSource))
            {
                return invalidBMKPrice;
            }

            if (!this[PriceSource].ContainsKey(CcyPairName))
            {
                return invalidBMKPrice;
            }
            return this[PriceSource][CcyPairName];
        }
    }

    /// <summary>
    /// Currency pairs that have been requested, listed per price source.
    /// </summary>
    public class BenchMarkSubscriptions : Dictionary<FXBenchmarkPriceSources, List<string>>
    {
        public bool AddSubscription(FXBenchmarkPriceSources PriceSource, string CcyPairName)
        {
            // An empty list is created the first time a source is seen, so the first pair for a
            // source always counts as new.
            if (!this.ContainsKey(PriceSource))
            {
                this[PriceSource] = new List<string>();
            }

            List<string> ccyPairNameList = this[PriceSource];

            // Returns false for a duplicate, which callers take as "already subscribed, send
            // nothing".
            if (ccyPairNameList.Contains(CcyPairName))
            {
                return false;
            }

            ccyPairNameList.Add(CcyPairName);

            return true;
        }
    }

    /// <summary>
    /// Event args for monitoring updates to benchmark price update.
    /// </summary>
    public class BenchmarkPriceUpdateEventArgs : EventArgs
    {
        #region private instance fields

        /// <summary>
        /// Stays null when the event is raised by Update.
        /// </summary>
        private string reqId;
        /// <summary>
        /// Pair names whose prices changed in the batch.
        /// </summary>
        private List<string> updatedCcyPairs;

        #endregion

        #region constructor

        public BenchmarkPriceUpdateEventArgs(string BenchmarkRequestId,List<string> CcyPairsUpdated)
        {
            reqId = BenchmarkRequestId;
            updatedCcyPairs = CcyPairsUpdated;
        }
        #endregion

        #region public accessors

        /// <summary>
        /// The request id for which the response was sent.
        /// </summary>
        public string RequestId
        {
            get { return reqId; }
        }

        public List<string> UpdatedCcyPairs
        {
            // Returns the list passed to the constructor itself, not a copy.
            get { return updatedCcyPairs; }
        }
        #endregion

    }
}

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BrameVan.Common.Data;
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using Options = BrameVan.Common.RefData.Options;

namespace BrameVan.Common.Subscriptions
{
    /// <summary>
    /// TOBSubscriptionHelper class
    /// </summary>
    public class TOBSubscriptionHelper
    {
        /// <summary>
        /// A dictionary of instances of TOBSubscriptionHelper objects
        /// </summary>
        private static Dictionary<string, TOBSubscriptionHelper> instaces;
        /// <summary>
        /// A subscription manager object called IMarketBookSubscriptionManager is created
        /// </summary>
        private static IMarketBookSubscriptionManager espMarketBookSubscriber;
        /// <summary>
        /// A dictionary of currency pairs that are subscribed. This dictionary has currency pair as key and
        /// SubscriptionRequestData as value
        /// </summary>
        private Dictionary<string, SubscriptionRequestData> subscribedCcyPairs;
        /// <summary>
        ///  The instanceName says which object is subscribing, this value is same as the InstanceId value which is
        ///  passed in the TOBSubscriptionHelper.GetInstance(string InstanceId) method
        /// </summary>
        private string instanceName = string.Empty;
        /// <summary>
        /// A locking object to synchronise the dictionary 
        /// </summary>
        private object lockObj = new object();

		/// <summary>
		/// The name of the requesting view (for diagnostic logging)
		/// </summary>
		public string RequestedView
        {
            get;
            set;
        }
        /// <summary>
        /// Private constructor of TOBSubscriptionHelper, this object is supposed to be created with out using 
        /// default constructor
        /// </summary>
        private TOBSubscriptionHelper()
        {
            this.subscribedCcyPairs = new Dictionary<string, SubscriptionRequestData>();
        }
        /// <summary>
        /// A global initialization method is created to clear all the previous objects and to initialise with new data
        /// </summary>
        /// <param name="SubscriptionManagerObj">A subscription manager object is created</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Initialize(IMarketBookSubscriptionManager SubscriptionManagerObj)
        {
            // The new manager replaces the old one for every helper, including helpers already
            // handed out.
            espMarketBookSubscriber = SubscriptionManagerObj;
            if (instaces == null)
            {
                instaces = new Dictionary<string, TOBSubscriptionHelper>();
            }
            else
            {
                // Clearing each old helper's cache matters because callers may still hold those
                // objects; after this they start with no cached pairs.
                foreach (string key in instaces.Keys)
                {
                    TOBSubscriptionHelper obj = instaces[key];
                    obj.subscribedCcyPairs.Clear();
                }
            }
            // Clearing the registry means a later GetInstance with a known id returns a fresh
            // helper, not the old one.
            instaces.Clear();
        }
        /// <summary>
        /// This method is solely designed to support singleton like behaviour, to obtain the TOBSubscriptionHelper object. 
        /// </summary>
        /// <param name="InstanceId">
        /// This Id should be a unique one, so that it is expected to be external object like active view, Processor etc. who know it quite well
        /// </param>
        /// <returns>
        /// returns a TOBSubscriptionHelper object
        /// </returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static TOBSubscriptionHelper GetInstance(string InstanceId)
        {

            if (string.IsNullOrEmpty(InstanceId))
            {
                throw new Exception("InstanceId cannot be null or empty");
            }
            // GetInstance throws on a null registry, so Initialize must run first.
            if (!instaces.ContainsKey(InstanceId))
            {
                // A helper is created once per id; later calls with the same id share that helper
                // and its cache.
                instaces[InstanceId] = new TOBSubscriptionHelper();
                TOBSubscriptionHelper obj = instaces[InstanceId];
                obj.instanceName = InstanceId;

            }

            TOBSubscriptionHelper instanceObj = instaces[InstanceId];
            return instanceObj;
        }
        /// <summary>
        /// A method to initate a request subscription to a currency pair
        /// </summary>
        /// <param name="CcyPair">An input currency pair for which a subscription request to made</param>
        /// <returns>
        /// A string contains the ViewId for which subscription request is made
        /// </returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string MakeSubscription(string CcyPair)
        {
            if (string.IsNullOrEmpty(CcyPair))
            {
                return string.Empty;
            }
            // A one-element array is needed because the manager's Update takes an array.
            SubscriptionRequestData[] subReqList = new SubscriptionRequestData[] { default };


            // This reuses the cached request for the pair when there is one, so a repeat subscribe
            // keeps the same ViewId.
            SubscriptionRequestData reqData = this.GetSubscriptionRequest(CcyPair);
            subReqList[0] = reqData;
			MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "TOBSubscriptionHelper.MakeSubscription:" + this.RequestedView + "|" + CcyPair);
			// Update is called even when the pair was already cached, so the manager gets the
			// request again.
			espMarketBookSubscriber.Update(subReqList);
            return reqData.ViewId;
        }
        /// <summary>
        /// A method to initate a request subscription to a list of currency pairs.
        /// </summary>
        /// <param name="CcyPairList">An input currency pair List for which a subscription request to made at once</param>
        /// <returns>A dictionary containig key as CcyPair and Value as ViewId which is generated by the subscription request respectively </returns>
        public Dictionary<string, string> MakeSubscription(List<string> CcyPairList)
        {
            // If the list holds a null or empty pair, GetSubscriptionRequest builds and caches a
            // request under that key, and CurrencyPair decides what happens to it.
            SubscriptionRequestData[] subReqList = new SubscriptionRequestData[CcyPairList.Count];


            Dictionary<string, string> ccyPairVsViewId = new Dictionary<string, string>();
            string ccyPairs = string.Empty;
            for (int i = 0; i < CcyPairList.Count; ++i)
            {
                SubscriptionRequestData reqData = this.GetSubscriptionRequest(CcyPairList[i]);
                subReqList[i] = reqData;
                ccyPairs += CcyPairList[i] + ",";
                // When the list holds a pair twice, both slots get the same cached request and the
                // dictionary keeps one entry.
                ccyPairVsViewId[reqData.CcyPair] = reqData.ViewId;
            }

			MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "TOBSubscriptionHelper.MakeSubscription:" + this.RequestedView + "|" + ccyPairs);
			espMarketBookSubscriber.Update(subReqList);

            return ccyPairVsViewId;
        }
        /// <summary>
        /// A method to cancel a subscribed request for a currency pair.
        /// </summary>
        /// <param name="CcyPair">An input currency pair for which a subscription is made and want to cancel it</param>
        /// <returns>
        /// A string contains the ViewId for which subscription is cancelled
        /// </returns>
        public string CancelSubscription(string CcyPair)
        {

            if (string.IsNullOrEmpty(CcyPair))
            {
                return string.Empty;
            }
            SubscriptionRequestData[] subReqList = new SubscriptionRequestData[] { default };


            // Cancelling a pair that was never subscribed first builds and caches a new request,
            // gives it a new ViewId, and then removes it again below.
            SubscriptionRequestData reqData = this.GetSubscriptionRequest(CcyPair);
            subReqList[0] = reqData;

			MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "TOBSubscriptionHelper.CancelSubscription: Caller Id " + this.instanceName + " Ccy pair: " + CcyPair);
			// The manager is told to remove the request before the pair leaves the local cache.
			espMarketBookSubscriber.Remove(subReqList);
            lock (lockObj)
            {
                //Removing the data from cache
                if (this.subscribedCcyPairs.ContainsKey(CcyPair))
                {
                    this.subscribedCcyPairs.Remove(CcyPair);
                }
            }
            //Returning the Viewid for which subscription is cancelled
            return reqData.ViewId;
        }
        /// <summary>
        /// A method to cancel a bunch of subscribed currencypairs
        /// </summary>
        /// <param name="CcyPairList">A list containing currency pair objects for which subscription request is requested to cancel</param>
        public void CancelSubscription(List<string> CcyPairList)
        {
            SubscriptionRequestData[] subRequestList = new SubscriptionRequestData[CcyPairList.Count];
            string ccyPairs = string.Empty;
            for (int i = 0; i < CcyPairList.Count; i++)
            {
                string ccypair = CcyPairList[i];
                // An empty pair is skipped, but its slot stays null in the array passed to Remove.
                if (string.IsNullOrEmpty(ccypair))
                {
                    continue;
                }
                SubscriptionRequestData reqData = this.GetSubscriptionRequest(ccypair);
                subRequestList[i] = reqData;
                ccyPairs += CcyPairList[i] + ",";
            }

			MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "TOBSubscriptionHelper.CancelSubscription: Caller Id " + this.instanceName + " Ccy pairs: " + ccyPairs);
			espMarketBookSubscriber.Remove(subRequestList);
            // The cache is cleared only after the manager has been asked to remove the requests.
            this.RemoveCcypairsFromCache(CcyPairList);
        }
        /// <summary>
        /// A method to remove a list of currency pairs from subscribed dictionary
        /// </summary>
        /// <param name="CcyPairList">An input list of currency pairs to be removed from the cache</param>
        private void RemoveCcypairsFromCache(List<string> CcyPairList)
        {
            lock (lockObj)
            {
                for (int i = 0; i < CcyPairList.Count; ++i)
                {
                    string ccypair = CcyPairList[i];
                    if (this.subscribedCcyPairs.ContainsKey(ccypair))
                    {
                        this.subscribedCcyPairs.Remove(ccypair);
                    }
                }
            }
        }
        /// <summary>
        /// A method to get the price information for an aleady subscribed ViewId 
        /// </summary>
        /// <param name="ViewId">The ViewId of an existing subscription</param>
        /// <returns> 
        /// a MarketDataBook object
        /// </returns>
        public MarketDataBook GetPriceForViewId(string ViewId)
        {
            MarketDataBook marketData = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(ViewId);
            return marketData;
        }
        /// <summary>
        /// A method to get the price information for a subscribed Currency Pair.
        /// </summary>
        /// <param name="CcyPair">An input currency pair for which a subscription can be made or already done is expected
        /// </param>
        /// <returns> 
        /// A market data book object or a empty type object， ESPMarkeDataBook
        /// </returns>
        public MarketDataBook GetPriceForCcyPair(string CcyPair)
        {
            if (string.IsNullOrEmpty(CcyPair))
            {
                // When the pair is empty, this returns an empty book and does not subscribe.
                return new ESPMarkeDataBook(string.Empty, string.Empty);
            }

            // The first price request for a pair also subscribes it as a side effect;
            // MakeSubscription adds the pair to the cache, so the lookup below then succeeds.
            if (!subscribedCcyPairs.ContainsKey(CcyPair))
            {
                MakeSubscription(CcyPair);
            }
            SubscriptionRequestData reqData = this.subscribedCcyPairs[CcyPair];
            string viewId = reqData.ViewId;
            MarketDataBook marketdata = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(viewId);

            return marketdata;
        }
        /// <summary>
        /// A method to get the price information for a subscribed Currency Pair. The output parameter viewId can be used in future
        /// to get the price data as it's subscription was initiated from this call
        /// </summary>
        /// <param name="CcyPair">An input currency pair for which a subscription can be made or already done is expected
        /// </param>
        /// <param name="ViewId">An output parameter say what is the ViewId associated with the requested CcyPair or string.Empty in negative cases
        /// This out value can be used in forthcoming calls to get the data associated with the ViewId
        /// </param>
        /// <returns> 
        /// A market data book object
        /// </returns> 
        public MarketDataBook GetPrice(string CcyPair, out string ViewId)
        {
            ViewId = string.Empty;
            if (string.IsNullOrEmpty(CcyPair))
            {
                // ViewId stays empty on this path, as the out parameter describes.
                return new ESPMarkeDataBook(string.Empty, string.Empty);
            }
            if (!subscribedCcyPairs.ContainsKey(CcyPair))
            {
                MakeSubscription(CcyPair);
            }
            SubscriptionRequestData reqData = this.subscribedCcyPairs[CcyPair];
            ViewId = reqData.ViewId;
            MarketDataBook marketdata = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(ViewId);

            return marketdata;
        }
        /// <summary>
        /// A method to get the subscribed currency pair list
        /// </summary>
        /// <returns>a list of subscribed currency pairs</returns>
        public List<string> GetSubscribedCcyPairs()
        {
            List<string> subscribedCcyPairList = new List<string>();

            subscribedCcyPairList.AddRange(this.subscribedCcyPairs.Keys);
            return subscribedCcyPairList;
        }
        /// <summary>
        /// A method to handle the preferred provider change for already subscribed currency pairs
        /// This Handler is called only for preferred provider configuration changes only
        /// </summary>
        public void HandlePreferredProviderChange()
        {

            List<SubscriptionRequestData> tobSubRequestList = new List<SubscriptionRequestData>();
            string ccyPairs = string.Empty;
            // The cached requests are changed in place, so the new provider choice also sticks for
            // later MakeSubscription calls.
            foreach (string ccyPair in this.subscribedCcyPairs.Keys)
            {
                SubscriptionRequestData reqData = this.subscribedCcyPairs[ccyPair];
                reqData.ProviderList = this.GetProvidersForSubscription();
                // A null provider list means all providers are used; the flag is set both ways
                // because a request built earlier may hold the old value.
                if (reqData.ProviderList == null)
                {
                    reqData.UseAllProviders = true;
                }
                else
                {
                    reqData.UseAllProviders = false;
                }

                tobSubRequestList.Add(reqData);
                ccyPairs += ccyPair + ",";
            }

            // No Update is sent when this helper has no subscriptions.
            if (tobSubRequestList.Count > 0)
            {
				MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "TOBSubscriptionHelper.HandlePreferredProviderChange:" + this.RequestedView + "|" + ccyPairs);
				espMarketBookSubscriber.Update(tobSubRequestList.ToArray());
            }
        }
        /// <summary>
        /// for test preferred provider it returns the provider list otherwise it returns null.
        /// </summary>
        /// <returns>
        /// a list of strings conatains only one string which is the test preferred provider if Test Mode is enabled, 
        /// otherwise null is returned.
        /// </returns> 

        private List<string> GetProvidersForSubscription()
        {
            Options opt = AppData.OptionsObj as Options;
            // A provider list is returned only when test mode is on, the options cast works, and a
            // test preferred provider is set; otherwise null means all providers.
            if (AppData.UserPermissionsObj.EnableTestMode && opt != null && !string.IsNullOrEmpty(opt.FXIOptionsObj.TestModePreferredProvider))
            {
                // The list always holds exactly one entry, the preferred provider.
                List<string> providerList = new List<string>(new string[] { opt.FXIOptionsObj.TestModePreferredProvider });
                return providerList;
            }
            return null;

        }
        /// <summary>
        /// A method to return a subscription line for a given CCyPair
        /// </summary>
        /// <param name="CcyPair">Input currency pair</param>
        /// <returns>A SubscriptionRequestData contains all the details associated with a given CcyPair</returns>
        private SubscriptionRequestData GetSubscriptionRequest(string CcyPair)
        {
            if (this.subscribedCcyPairs.ContainsKey(CcyPair))
            {
                return this.subscribedCcyPairs[CcyPair];
            }

            SubscriptionRequestData reqData = new SubscriptionRequestData();

            reqData.CcyPair = CcyPair;
            reqData.Tenor = "SPOT";

            // Defaults are 1000000 dealt and 1000 minimum fill; metal pairs use 1000 and 1
            // instead.
            reqData.DealtAmount = 1000000;
            reqData.MinFillSize = 1000;
            if (AppData.IsMetalCurrencyPair(CcyPair))
            {
                reqData.DealtAmount = 1000;
                reqData.MinFillSize = 1;
            }

            CurrencyPair cp = new CurrencyPair(CcyPair);
            // The dealt currency is always the base of the pair; for a pair such as "EUR/USD" that
            // is EUR.
            reqData.DealtCcy = cp.BaseCurrency;

            reqData.ProviderList = this.GetProvidersForSubscription();
            // UseAllProviders is set only when the list is null; a new request otherwise keeps the
            // default value of the field.
            if (reqData.ProviderList == null)
            {
                reqData.UseAllProviders = true;
            }
            // Each new request gets a new ViewId; it is reused only while the pair stays in this
            // helper's cache.
            reqData.ViewId = CommonUtils.CreateUniqueViewIdentifier();
            reqData.MarketDataViewType = MarketDataViewTypes.CALCON;
			reqData.RequestedView = this.RequestedView;

            lock (lockObj)
            {
                // The request is cached before the manager sees it, so callers that check the
                // cache find the pair at once.
                this.subscribedCcyPairs[CcyPair] = reqData;
            }

            return reqData;
        }

    }
}

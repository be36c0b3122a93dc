/*
 * Builds the application-wide reference data object and fills it from the server through
 * GridAPIClient. Load installs a fresh FXIRefData in AppData.FXIRefDataObj and, unless reading
 * from cache, calls QueryReferenceData. That method fetches currencies, and RiskNet data when the
 * user's permissions allow it, on worker threads while it fetches currency pairs on the calling
 * thread. The worker threads report through two static flags, which are read only after joining
 * the threads. Currency pair messages are translated into CcyPairReferenceData entries whose
 * pairs, conventions and providers are copied into the shared object. UpdateMetalCurrencyPairs
 * reads that object to feed MetalsRepository.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;
using BrameVan.Common.GridAPI;

namespace BrameVan.Common.RefData
{
    public class Loader
    {
        #region declringVariables
        /// <summary>
        /// Set by QuerySupportedCcys on its worker thread and read by QueryReferenceData after that
        /// thread is joined. Because it is static, a value stays from one run until the next query
        /// resets it.
        /// </summary>
        private static bool supportedCcyQuerySuccessfull;
        /// <summary>
        /// Result flag of QueryRexReferenceData. It is only looked at when a RiskNet permission
        /// caused its thread to start, and a false value only produces a log line.
        /// </summary>
        private static bool rexCcyPairRefQuerySucessfull;
        #endregion

        #region Public Members
        /// <summary>
        /// Creates the RefData and, unless loading from cache, queries it from the server
        /// </summary>
        /// <returns></returns>
        public static bool Load(bool FromCache)
        {
            // Both branches replace AppData.FXIRefDataObj with a new, empty FXIRefData, so
            // anything stored by an earlier load is dropped. The cache path returns true without
            // filling it here.
            if (FromCache)
            {
                FXIRefData refDataObj = new FXIRefData();
                AppData.FXIRefDataObj = refDataObj;
            }
            else
            {
                //Query needed data from the server
                FXIRefData refDataObj = new FXIRefData();
                AppData.FXIRefDataObj = refDataObj;
                // False when the currency or currency pair query fails. A RiskNet failure does not
                // change the result.
                return QueryReferenceData();
            }
            return true;
        }
        #endregion

        #region Internal Members

        /// <summary>
        /// Queries reference data from CM2
        /// Methods queries the supported currencies, currency pairs
        /// and, if permitted, the RiskNet reference data
        /// </summary>
        internal static bool QueryReferenceData()
        {
			// Currencies load on a background thread while currency pairs load on this one, so the
			// two server queries overlap.
			Thread t1 = new Thread(QuerySupportedCcys);
			t1.Start();

            // The thread is created on every call but started only under either RiskNet
            // permission. The same permission check below decides whether its result is waited for
            // and examined.
            Thread t2 = new Thread(QueryRexReferenceData);
            if (AppData.UserPermissionsObj.AllowNonFixingRiskNetOrders || AppData.UserPermissionsObj.AllowOCXFixingOrders)
            {
                t2.Start(); 
            }

            // Runs synchronously, so its result comes back as a return value instead of through a
            // shared flag.
            bool bCurrencyPairResult = QuerySupportedCcyPairs();

            // Joining before reading supportedCcyQuerySuccessfull matters: until the worker has
            // run, the flag still holds whatever a previous run left in it.
            if (t1 != null && t1.IsAlive)
                t1.Join();

            // Returns at this point without waiting for the RiskNet thread, which may still be
            // running and writing into FXIRefDataObj.
            if (!supportedCcyQuerySuccessfull || !bCurrencyPairResult)
                return false;


            if (AppData.UserPermissionsObj.AllowNonFixingRiskNetOrders || AppData.UserPermissionsObj.AllowOCXFixingOrders)
            {
                if (t2 != null && t2.IsAlive)
                    t2.Join();
                // RiskNet data is optional here: a failure is logged and the method still returns
                // true.
                if (rexCcyPairRefQuerySucessfull == false)
                {
                    MessageLogger.Instance.LogMessage("Rex Reference Data Query Failed.");
                }
            }

            return true;
        }

        /// <summary>
        /// Used as a thread body, so it returns nothing and reports only through
        /// supportedCcyQuerySuccessfull.
        /// </summary>
        internal static void QuerySupportedCcys()
        {
            try
            {
                // The flag is set true first and cleared on a null reply or any exception, so it
                // ends false on every failure path.
                supportedCcyQuerySuccessfull = true;
                Dictionary<string, CcyRefData> CcyRefDataDictionary = GridAPIClient.Instance.QuerySupportedCcys();

                if (CcyRefDataDictionary == null)
                {
                    supportedCcyQuerySuccessfull = false;
                    return;
                }

                StoreCcyReferenceData(CcyRefDataDictionary);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Loader.QuerySupportedCcys: " + ex.Message + "\r\n" + ex.StackTrace);
                supportedCcyQuerySuccessfull = false;
            }
        }

        /// <summary>
        /// QuerySupportedCcyPairs
        /// </summary>
        /// <returns></returns>
        internal static bool QuerySupportedCcyPairs()
        {
            CcyPairReferenceDataCollection CcyPairRefDataCollection = null;
             
            try
            {
                ReferenceDataCollection CcyPairRefData = GridAPIClient.Instance.QuerySupportedCcyPairs();

                // A null reply counts as failure without a log entry. An exception is logged with
                // its stack trace.
                if (CcyPairRefData == null)
                {
                    return false;
                }

                // An exception thrown while translating or storing the pairs is caught below and
                // also turns into false.
                CcyPairRefDataCollection = ProcessCcyPairRefData(CcyPairRefData);

                StoreCcyPairReferenceData(CcyPairRefDataCollection);

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Loader.QuerySupportedCcyPairs: " + ex.Message + "\r\n" + ex.StackTrace);
                return false;
            }
                       
            return true;
        }

        /// <summary>
        /// Thread body for the RiskNet query. It writes RiskNetRefData into the shared object only
        /// when both the reply and FXIRefDataObj are non-null; every other outcome clears
        /// rexCcyPairRefQuerySucessfull.
        /// </summary>
        internal static void QueryRexReferenceData()
        {
            try
            {
                rexCcyPairRefQuerySucessfull = true;
                RiskNetReferenceData rexCcyPairRefDataCollection = GridAPIClient.Instance.QueryREXReferenceData();

                if (rexCcyPairRefDataCollection == null)
                {
                    rexCcyPairRefQuerySucessfull = false;
                    return;
                }
                // Runs on a worker thread, so it depends on Load having installed the new
                // FXIRefData before QueryReferenceData started the thread.
                FXIRefData refDataObj = AppData.FXIRefDataObj as FXIRefData;
                if (refDataObj == null)
                {
                    rexCcyPairRefQuerySucessfull = false;
                    return;
                }
                refDataObj.RiskNetRefData = rexCcyPairRefDataCollection;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Loader.QueryRexReferenceData: " + ex.Message + "\r\n" + ex.StackTrace);
                rexCcyPairRefQuerySucessfull = false;
            }
        }

        /// <summary>
        /// Stores the currency pair reference data, providers and quote conventions
        /// </summary>
        /// <param name="CcyPairRefData"></param>
        /// <returns></returns>
        private static bool StoreCcyPairReferenceData(CcyPairReferenceDataCollection CcyPairRefData)
        {
            CcyPairRefData.GetSupportedCcyPairs();
            CurrencyPair[] CurrencyPairs = CcyPairRefData.GetSupportedCcyPairObjects();
            FXRateBasis[] QuoteConventions = CcyPairRefData.GetQuoteConventionList();

            // No null check here: a missing FXIRefDataObj throws, and QuerySupportedCcyPairs
            // catches that and reports false.
            FXIRefData refDataObj = AppData.FXIRefDataObj as FXIRefData;

            
            // Providers are assigned outside the try, so they are stored even if setting the pair
            // list fails.
            refDataObj.Organizations = CcyPairRefData.SupportedProviders;

            try
            {
                // The pair list is created on first use. Later loads pass the new array to the
                // existing CcyPairList.
                if (refDataObj.CurrencyPairs == null)
                {
                    refDataObj.CurrencyPairs = new CcyPairList();
                }
                // Any exception from setting the pair list is swallowed, and the quote conventions
                // below are still stored.
                refDataObj.CurrencyPairs.SetCurrencyPairList(CurrencyPairs);
            }
            catch { }
            // Unlike CurrencyPairs, QuoteConventions is not created here, so it must already exist
            // on FXIRefData.
            refDataObj.QuoteConventions.SetFXRateBasisList(QuoteConventions);

            // Always true; failures only show up as exceptions thrown to the caller.
            return true;
        }

        private static void StoreCcyReferenceData(Dictionary<string, CcyRefData> ccyRefDataDictionary)
        {
            FXIRefData refDataObj = AppData.FXIRefDataObj as FXIRefData;
            // Currencies are collected into a new list and handed to FXIRefData in one call after
            // the loop.
            List<Currency> currencyList = new List<Currency>();

            //Initialize the Currencies
            foreach( string currencyKey in ccyRefDataDictionary.Keys)
            {
                // One Currency per dictionary entry. The dictionary key is not used; the stored
                // name comes from the entry's ShortName.
                CcyRefData ccyRefData = ccyRefDataDictionary[currencyKey];
                Currency currency = new Currency();
                currency.ShortName = ccyRefData.ShortName;
                currency.Classification = ccyRefData.Classification;
                currency.SortOrder = ccyRefData.SortOrder;
                currency.SetRoundingType(ccyRefData.RoundingType);
                currency.TickValue = (double)ccyRefData.TickValue;

                currencyList.Add(currency);
            }
            // Currencies must already be non-null on FXIRefData, since it is not created lazily
            // the way CurrencyPairs is.
            refDataObj.Currencies.SetCurrencyList(currencyList);
    
        }

        /// <summary>
        /// Load does not call this. It uses whatever currencies and pairs FXIRefDataObj holds when
        /// it runs, so those must have been stored first.
        /// </summary>
        public static void UpdateMetalCurrencyPairs()
        {
            FXIRefData refDataObj = AppData.FXIRefDataObj as FXIRefData;

            // Only FXIRefData itself is null-checked; its CurrencyPairs and Currencies are
            // dereferenced directly below.
            if (refDataObj == null)
            {
                MessageLogger.Instance.LogMessage("Metals repository could not be updated userOptions or ReferenceData is null.");
                return;
            }
            List<string> ccyPairList = refDataObj.CurrencyPairs.GetCurrencyPairList().Select(t => t.Name).ToList();
            List<Currency> currencyList = refDataObj.Currencies.GetCurrencyList();

            // An empty pair list stops the update, but an empty currency list does not, so
            // MetalsRepository can receive two empty sets.
            if (currencyList == null || ccyPairList == null || ccyPairList.Count == 0)
            {
                MessageLogger.Instance.LogMessage("Metals repository could not be updated as the currency list is empty.");
                return;
            }

            HashSet<string> metalList = new HashSet<string>();
            HashSet<string> indexList = new HashSet<string>();

            foreach (var currency in currencyList)
            {
                if (currency != null 
                    && !string.IsNullOrEmpty(currency.ShortName) 
                    && !string.IsNullOrEmpty(currency.Classification) 
                    && (currency.Classification == "METAL" || currency.Classification == "INDEX"))
                {
                    // METAL names always go to metalList, while INDEX names go to indexList only
                    // if not already in metalList. Example: a name X marked METAL and a later X
                    // marked INDEX leaves X only in metalList; if the INDEX entry came first, X
                    // ends up in both sets.
                    if (!metalList.Contains(currency.ShortName) && currency.Classification == "METAL" && !metalList.Contains(currency.ShortName))
                    {
                        metalList.Add(currency.ShortName);
                    }
                    if (!metalList.Contains(currency.ShortName) && currency.Classification == "INDEX" && !indexList.Contains(currency.ShortName))
                    {
                        indexList.Add(currency.ShortName);
                    }
                }
            }
            // Passes pair names, not CurrencyPair objects, along with the two name sets.
            MetalsRepository.Update(ccyPairList, metalList, indexList);
        }
        #endregion

        #region CcyPairRefData

        /// <summary>
        /// Translates a reference data message (FPML)
        /// to specific CcyPairRefData objects
        /// </summary>
        /// <param name="RefDataCollection"></param>
        /// <returns></returns>
        private static CcyPairReferenceDataCollection ProcessCcyPairRefData(ReferenceDataCollection RefDataCollection)
        {
            // Each result entry keeps its source key, so the output is looked up by the same keys
            // as RefDataCollection.CcyPairData.
            CcyPairReferenceDataCollection Collection = new CcyPairReferenceDataCollection();
            Dictionary<string, CcyPairRefData> RefDataDictionary = RefDataCollection.CcyPairData;
            Dictionary<string, ProviderInfo> ProviderInfoDictionary = RefDataCollection.ProviderData;

            // Providers are registered on the collection before the loop, and the loop then asks
            // that same collection for each pair's providers.
            Collection.AddProviders(ProviderInfoDictionary);
            foreach (string key in RefDataDictionary.Keys)
            {
                CcyPairRefData SourceRef = RefDataDictionary[key];
                FXRateBasis Convention = new FXRateBasis();

                // Base and variable currencies come from parsing the instrument string, not from
                // separate fields.
                CurrencyPair CcyPair = new CurrencyPair(SourceRef.Instrument);
                Convention.BaseCurrency = CcyPair.BaseCurrency;
                Convention.VariableCurrency = CcyPair.VariableCurrency;
                Convention.SpotPrecision = (int)SourceRef.SpotPrecision;
                Convention.SpotPointsPrecision = (int)SourceRef.SpotPointsPrecision;
                Convention.ForwardPointsPrecision = (int)SourceRef.ForwardPointsPrecision;

                Convention.InverseForwardPointsPrecision = (int)SourceRef.InverseForwardPointsPrecision;
                Convention.InverseSpotPrecision = (int)SourceRef.InverseSpotPrecision;
                Convention.InverseSpotPointsPrecision = (int)SourceRef.InverseSpotPointsPrecision;

                // Pips factors pass through int before double, so any fractional part is dropped:
                // 10000 stays 10000.0, while 2.7 would become 2.0. The currency factors below are
                // not truncated.
                Convention.PipsFactor = (double)(int)SourceRef.PipsFactor;
                Convention.InversePipsFactor = (double)(int)SourceRef.InversePipsFactor;
                Convention.BaseCurrencyFactor = (double)SourceRef.BaseCurrencyFactor;
                Convention.VariableCurrencyFactor = (double)SourceRef.VariableCurrencyFactor;

                Convention.NonDeliverable = SourceRef.NonDeliverable;
                //add to the collection
                Collection[key] = new CcyPairReferenceData(CcyPair, Convention, Collection.GetProviders(SourceRef.SupportedProviders,true));
            }
            
            return Collection;
        }

        #endregion

    }

    /// <summary>
    /// Read-only holder pairing one CurrencyPair with its rate convention and provider list. The
    /// references are kept as given, so the provider List can still be modified through
    /// SupportedProviders.
    /// </summary>
    public class CcyPairReferenceData
    {
        private CurrencyPair currencyPair;
        private FXRateBasis fxRateBasis;
        private List<Organization> supportedProviders;

        public CcyPairReferenceData(CurrencyPair CcyPair, FXRateBasis RateBasis, List<Organization> Providers)
        {
            currencyPair = CcyPair;
            fxRateBasis = RateBasis;
            supportedProviders = Providers;
        }

        public CurrencyPair CurrencyPairObj
        {
            get
            {
                return currencyPair;
            }
        }

        public FXRateBasis FXRateBasisObj
        {
            get
            {
                return fxRateBasis;
            }
        }

        public List<Organization> SupportedProviders
        {
            get
            {
                return supportedProviders;
            }
        }
    }

}

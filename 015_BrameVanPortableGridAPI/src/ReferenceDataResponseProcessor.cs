/*
 * Builds currency pair, provider and currency reference data from JSON replies. ParseCcyPairsData
 * reuses SubscriptionResponseProcessor.ParseCcyPairRefData for the pair list and keys providers by
 * feed name. ParseCcysData keys currencies by short name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    //This class parses reference data in JSON format to objects.
    class ReferenceDataResponseProcessor
    {
        const string CCY_PAIR_REFDATA_KEY = "ccyPairRefData";
        const string PROVIDER_INFO_KEY = "providerInfo";

        /// <summary>
        /// Nothing here is caught, so malformed JSON or a missing "providerInfo" object throws to
        /// the caller. A missing "ccyPairRefData" array gives a null pair dictionary.
        /// </summary>
        public static ReferenceDataCollection ParseCcyPairsData(string JsonMessageText)
        {
            ReferenceDataCollection RefDataCollectionObj = null;

            JObject JAObject = JObject.Parse(JsonMessageText);
            JArray CcyPairRefDataArray = (JArray)JAObject[CCY_PAIR_REFDATA_KEY];
            JObject ProviderRefDataArray = (JObject)JAObject[PROVIDER_INFO_KEY];

            Dictionary<string, CcyPairRefData> ReferenceData = SubscriptionResponseProcessor.ParseCcyPairRefData(CcyPairRefDataArray);
            Dictionary<string, ProviderInfo> ProviderRefData = ParseProviderRefData(ProviderRefDataArray);

            RefDataCollectionObj = new ReferenceDataCollection(ReferenceData, ProviderRefData);

            return RefDataCollectionObj;
        }

        public static Dictionary<string, CcyRefData> ParseCcysData(string JsonMessageText)
        {
            JArray CcyRefDataArray = JArray.Parse(JsonMessageText);
            int NoOfCcys = CcyRefDataArray.Count;

            Dictionary<string, CcyRefData> CcyReferenceData = new Dictionary<string, CcyRefData>();

            // Each currency is parsed in its own try, so one bad entry is logged by its
            // "shortName" and skipped while the rest are kept. A repeated short name keeps the
            // last entry.
            for (int i = 0; i < NoOfCcys; i++)
            {
                try
                {
                    CcyRefData CcyRefDataObj = new CcyRefData(CcyRefDataArray[i] as JObject);
                    CcyReferenceData[CcyRefDataObj.ShortName] = CcyRefDataObj;
                }
                catch (Exception ex)
                {
                    string CcyPair = (string)CcyRefDataArray[i]["shortName"];
                    MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception while parsing ccy reference data for " + CcyPair, ex);
                }
            }

            return CcyReferenceData;
        }

        private static Dictionary<string, ProviderInfo> ParseProviderRefData(IDictionary<string, JToken> ProviderRefDataCollection)
        {  
            Dictionary<string, ProviderInfo> ProviderRefDataObjects = new Dictionary<string, ProviderInfo>();
            
            // Each key of the "providerInfo" object is a feed name mapped to its JSON body. A
            // value that is not an object reaches ProviderInfo as null.
            foreach(string FeedName in ProviderRefDataCollection.Keys)
            {
                ProviderInfo ProviderRefDataObj = new ProviderInfo(FeedName, ProviderRefDataCollection[FeedName] as JObject);
                ProviderRefDataObjects[FeedName] = ProviderRefDataObj;
            }
            return ProviderRefDataObjects;
        }
    }
}

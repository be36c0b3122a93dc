/*
 * Loads market-maker configuration from the grid API. QueryMarketMakerDetails starts one task per
 * pair, and each task fetches providers, tiered prices, core prices and customer spreads in that
 * order. A task gives up on its pair (returns null) at the first missing part. Channel settings
 * for all pairs are fetched in one batched call on the calling thread while the tasks run. After
 * every task finishes, the pairs that succeeded are added and given their channel settings. Each
 * Get helper wraps a single GridAPIClient call, logs failures and returns null on a failed query.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.RefData
{
    public class MarketMakerConfigurationHelper
    {

        public static MarketMakerConfigData QueryMarketMakerDetails(List<string> QueryCcyPairs)
        {
            var retData = new MarketMakerConfigData();

            List<Task<MarketMakerCcyPairConfigDetails>> taskList = new List<Task<MarketMakerCcyPairConfigDetails>>();
            // The delegate takes object because the StartNew overload used below passes its state
            // argument as object.
            var Mmta = new Func<object, MarketMakerCcyPairConfigDetails>(QueryCcyPairObj =>
             {
                 string QueryCcyPair = QueryCcyPairObj as string;
                 var newCcyPair = new MarketMakerCcyPairConfigDetails(QueryCcyPair);

                 var providers = GetProviders(QueryCcyPair);
                 // GetProviders returns an empty list when the server has no providers, so both
                 // that case and a failed query drop the pair here.
                 if (providers == null || providers.Count == 0)
                 {
                     return null;
                 }
                 newCcyPair.Providers.AddRange(providers);

                 var tieredPricesConfig = GetTieredPricesConfig(QueryCcyPair);
                 // GetTieredPricesConfig still returns settings with an empty tier list, only
                 // logging it, so this check is what drops such a pair.
                 if (tieredPricesConfig == null
                    || tieredPricesConfig.TieredPricesConfigList == null
                    || tieredPricesConfig.TieredPricesConfigList.Count == 0)
                 {
                     return null;
                 }
                 newCcyPair.UpdateCoreTieredPriceSettings(tieredPricesConfig);

                 var corePriceSettings = GetCorePriceSettings(QueryCcyPair);
                 if (corePriceSettings == null)
                 {
                     return null;
                 }
                 // If the returned settings carry a different CcyPairName, UpdateCorePriceSettings
                 // ignores them and the pair keeps default core settings, yet it is still
                 // returned.
                 newCcyPair.UpdateCorePriceSettings(corePriceSettings);

                 var streamSpreads = GetCustomerSpreadDetails(QueryCcyPair);
                 // Null only means the query failed. A pair whose streams were all invalid comes
                 // back with an empty collection and is kept.
                 if (streamSpreads == null)
                 {
                     return null;
                 }
                 newCcyPair.UpdateCustomerSpreads(streamSpreads);

                 return newCcyPair;
             });

            foreach (var CcyPair in QueryCcyPairs)
            {
                // taskList keeps input order, so SupportedCcyPairs follows QueryCcyPairs minus
                // dropped pairs. If a pair appears twice, it is added to the list twice, and the
                // dictionary keeps the later result.
                taskList.Add(Task<MarketMakerCcyPairConfigDetails>.Factory.StartNew(Mmta, CcyPair));
            }


            // This runs while the tasks are working. Failure yields an empty dictionary, so the
            // ContainsKey check below needs no null test.
            Dictionary<string, MarketMakerChannelSettings> channelSettings = GetChannelSettings(QueryCcyPairs);



            // Task.WaitAll throws an AggregateException if any task threw, so an exception for one
            // pair aborts the whole query.
            Task.WaitAll(taskList.ToArray());
            foreach (Task<MarketMakerCcyPairConfigDetails> task in taskList)
            {
                if (task.Result != null)
                {
                    retData.SupportedCcyPairs.Add(task.Result.CcyPair);
                    retData.CcyPairsConfigDetails[task.Result.CcyPair] = task.Result;

                    if (channelSettings.ContainsKey(task.Result.CcyPair))
                    {
                        // UpdateChannelSettings also ignores settings whose CcyPairName differs
                        // from this pair, leaving ChannelSettings null.
                        task.Result.UpdateChannelSettings(channelSettings[task.Result.CcyPair]);
                    }
                    else
                    {
                        // The pair stays in the result with ChannelSettings still null.
                        MessageLogger.Instance.LogMessage("MarketMaker: Channel Settings not retrived for " + task.Result.CcyPair);
                    }
                }
            }

            return retData;
        }

        public static List<MarketMakerProviderData> GetProviders(string QueryCcyPair)
        {
            // This is a blocking call, run on the task thread that handles this pair.
            var response = GridAPIClient.Instance.GetMarketMakerProviders(QueryCcyPair);
            if (!response.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage("MarketMaker: GetMarketMakerProviders query failed for CcyPair:" + QueryCcyPair);
                return null;
            }

            if (response.ProviderDataList == null || response.ProviderDataList.Count == 0)
            {
                MessageLogger.Instance.LogMessage("MarketMaker: No providers are retrived from GetMarketMakerProviders for CcyPair:" + QueryCcyPair);
                // An empty list rather than null separates "no providers" from a failed query in
                // the log, though the caller drops the pair in both cases.
                return new List<MarketMakerProviderData>();
            }

            return response.ProviderDataList;
        }

        public static MarketMakerCoreTieredPricesSettings GetTieredPricesConfig(string QueryCcyPair)
        {
            var response = GridAPIClient.Instance.GetMarketMakerTieredPricesConfig(QueryCcyPair);

            if (!response.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage("MarketMaker: GetMarketMakerTieredPricesConfig query failed for CcyPair:" + QueryCcyPair);
                return null;
            }

            // An empty tier list is only logged; the settings are returned anyway.
            if (response.CoreTieredPricesSettings.TieredPricesConfigList == null
                || response.CoreTieredPricesSettings.TieredPricesConfigList.Count == 0)
            {
                MessageLogger.Instance.LogMessage("MarketMaker: No tieredPrice configration details are retrived from GetMarketMakerTieredPricesConfig for CcyPair:" + QueryCcyPair);
            }

            return response.CoreTieredPricesSettings;
        }

        public static MarketMakerCorePriceSettings GetCorePriceSettings(string QueryCcyPair)
        {
            var response = GridAPIClient.Instance.GetMarketMakerCorePriceSettings(QueryCcyPair);
            if (!response.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage("MarketMaker: GetMarketMakerCorePriceSettings query failed for CcyPair: " + QueryCcyPair);
                return null;
            }

            // Null settings from the server pass straight through, and the caller then drops the
            // pair.
            return response.CorePriceSettings;
        }

        public static MarketMakerCustomerSpreads GetCustomerSpreadDetails(string QueryCcyPair)
        {
            MarketMakerCustomerSpreads retObj = null;
            var streamSpreadsResponse = GridAPIClient.Instance.GetMarketMakerCustomerSpreads(QueryCcyPair);
            if (!streamSpreadsResponse.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage("MarketMaker: GetMarketMakerCustomerSpreads query failed for CcyPair: " + QueryCcyPair);
                return null;
            }
            retObj = streamSpreadsResponse.CustomerSpreads;
            if (retObj == null)
            {
                MessageLogger.Instance.LogMessage("MarketMaker: GetMarketMakerCustomerSpreads returned no details for CcyPair: " + QueryCcyPair);
                retObj = new MarketMakerCustomerSpreads(QueryCcyPair, new List<MarketMakerCustomerSpreads.StreamSpreads>());
            }

            // Invalid streams are gathered first, because removing from StreamSpreadsCollection
            // inside the foreach would break the enumeration.
            List<MarketMakerCustomerSpreads.StreamSpreads> removeStreamSpreads = new List<MarketMakerCustomerSpreads.StreamSpreads>();
            foreach (MarketMakerCustomerSpreads.StreamSpreads streamSpr in retObj.StreamSpreadsCollection)
            {
                // A stream is dropped when it has no name or no tiers. For example, with stream A
                // holding two tiers and stream B holding none, only A survives.
                if (string.IsNullOrEmpty(streamSpr.Name) || streamSpr.TierSpreadsCollection == null || streamSpr.TierSpreadsCollection.Count == 0)
                {
                    MessageLogger.Instance.LogMessage(string.Format("MarketMaker: No tier spread details found for Ccy: {0}, Stream : {1}... dropping the stream.", QueryCcyPair, streamSpr.Name));
                    removeStreamSpreads.Add(streamSpr);
                }
            }

            foreach (MarketMakerCustomerSpreads.StreamSpreads streamSpr in removeStreamSpreads)
            {
                retObj.StreamSpreadsCollection.Remove(streamSpr);
            }

            // An empty collection is still returned, so the pair is not dropped for this.
            if (retObj.StreamSpreadsCollection.Count == 0)
            {
                MessageLogger.Instance.LogMessage(string.Format("MarketMaker: No Valid Stream Details found for  Ccy: {0} .", QueryCcyPair));
            }
            return retObj;
        }

        public static Dictionary<string, MarketMakerChannelSettings> GetChannelSettings(List<string> QueryCcyPairs)
        {
            // One batched request covers every queried pair.
            var response = GridAPIClient.Instance.GetMarketMakerChannelSettings(QueryCcyPairs);
            if (!response.IsSuccessful || response.ChannelSettingsCollection == null)
            {
                return new Dictionary<string, MarketMakerChannelSettings>();
            }
            return response.ChannelSettingsCollection;
        }
    }
}

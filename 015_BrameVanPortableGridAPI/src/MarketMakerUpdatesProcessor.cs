/*
 * Parses market-maker push messages from JSON text into core prices, tier prices, pair lists,
 * provider states, price settings, customer spreads and channel states. Each method wraps its
 * parsing in a try that logs exceptions instead of throwing. Methods that return an object give
 * null on failure when they start from null, and a default-constructed object when they start from
 * one. Methods that take a dictionary update the caller's collection keyed by currency pair, so a
 * newer message for a pair replaces the older entry.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    internal class MarketMakerUpdatesProcessor
    {
        public static MarketMakerCorePrices ParsePriceUpdates(string PriceUpdateResponseText)
        {
            // Left null when the JSON or the MarketMakerCorePrices constructor throws, so callers
            // must check for null.
            MarketMakerCorePrices PriceUpdateData = null;
            try
            {
                JObject JAResponse = JObject.Parse(PriceUpdateResponseText);
                PriceUpdateData = new MarketMakerCorePrices(JAResponse);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at MarketMakerUpdatesProcessor.ParsePriceUpdates.", ex);
            }
            return PriceUpdateData;
        }

        public static MarketMakerTierPriceCollection ParseTierPrices(string PriceUpdateResponseText)
        {
            // Null on any failure, as in ParsePriceUpdates.
            MarketMakerTierPriceCollection PriceUpdateData = null;
            try
            {
                JObject JAResponse = JObject.Parse(PriceUpdateResponseText);
                PriceUpdateData = new MarketMakerTierPriceCollection(JAResponse);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at MarketMakerUpdatesProcessor.ParseTierPrices.", ex);
            }
            return PriceUpdateData;
        }

        public static List<string> ParseCcyPairUpdates(string CcyPairUpdateResponseText)
        {
            List<string> CcyPairToAdd = new List<string>();
            
            try
            {
                JObject JAResponse = JObject.Parse(CcyPairUpdateResponseText);
                // A missing "cps" key makes the cast yield null, so the Count access throws and an
                // empty list is returned after logging. A failure midway returns the pairs added
                // so far.
                JArray CcyPairs = (JArray)JAResponse["cps"];   
                for (int i = 0; i < CcyPairs.Count; i++)
                {
                    // For string elements ToString gives the bare value without JSON quotes, so
                    // "EURUSD" is stored as EURUSD.
                    CcyPairToAdd.Add(CcyPairs[i].ToString());
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at MarketMakerUpdatesProcessor.ParseCcyPairUpdates", ex);
            }
            return CcyPairToAdd;
        }

        public static void ParseProviderUpdates(string ProviderUpdateResponseText, ref Dictionary<string, List<MarketMakerProviderData>> ProviderUpdateCollection)
        {
            try
            {
                JObject JAResponse = JObject.Parse(ProviderUpdateResponseText);
                string CcyPair = JAResponse["cp"].ToString();
                JObject ProviderStates = (JObject)JAResponse["ps"];
                List<MarketMakerProviderData> ProviderStateList = new List<MarketMakerProviderData>();

                // "ps" maps each provider name to a status name, which is matched
                // case-insensitively against MarketMakerProviderStatus. An unknown name throws.
                foreach (KeyValuePair<string, JToken> ProviderState in ProviderStates)
                {
                    MarketMakerProviderStatus ProviderStatus = (MarketMakerProviderStatus)Enum.Parse(typeof(MarketMakerProviderStatus), ProviderStates[ProviderState.Key].ToString(), true);
                    MarketMakerProviderData ProviderData = new MarketMakerProviderData(ProviderState.Key, ProviderStatus);
                    ProviderStateList.Add(ProviderData);
                }
                // The list is stored only after every provider has parsed, so one bad status
                // leaves the pair's previous entry untouched. A stored list replaces the old one
                // and does not merge with it.
                ProviderUpdateCollection[CcyPair] = ProviderStateList;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at MarketMakerUpdatesProcessor.ParseProviderUpdates", ex);
            }
        }
        
        public static MarketMakerCorePriceSettings ParseCorePriceSettingsUpdates(string CorePriceSettinsUpdateResponseText)
        {
            // Built up front so a failure returns an empty settings object instead of null.
            MarketMakerCorePriceSettings CorePriceSettings = new MarketMakerCorePriceSettings();
            try
            {
                JObject JAResponse = JObject.Parse(CorePriceSettinsUpdateResponseText);
                CorePriceSettings = new MarketMakerCorePriceSettings(JAResponse);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at MarketMakerUpdatesProcessor.ParseCorePriceSettingsUpdates", ex);
            }
            return CorePriceSettings;
        }

        public static void ParseTieredPricesUpdates(string TieredPricesUpdateResponseText, ref Dictionary<string, MarketMakerCoreTieredPricesSettings> TieredPricesUpdateCollection)
        {
            try
            {
                JObject JAResponse = JObject.Parse(TieredPricesUpdateResponseText);
                MarketMakerCoreTieredPricesSettings TieredPricesData = new MarketMakerCoreTieredPricesSettings(JAResponse);
                // The settings object is built before "cp" is read, so a missing pair key discards
                // it and leaves the dictionary unchanged.
                string CcyPair = JAResponse["cp"].ToString();
                TieredPricesUpdateCollection[CcyPair] = TieredPricesData;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at MarketMakerUpdatesProcessor.ParseTieredPricesUpdates", ex);
            }
        }

        public static MarketMakerCustomerSpreads ParseCustomerSpreadUpdates(string CustomerSpreadsUpdateResponseText)
        {
            // Same default-on-failure behaviour as ParseCorePriceSettingsUpdates.
            MarketMakerCustomerSpreads CustomerSpreads = new MarketMakerCustomerSpreads();
            try
            {
                JObject JAResponse = JObject.Parse(CustomerSpreadsUpdateResponseText);
                CustomerSpreads = new MarketMakerCustomerSpreads(JAResponse);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at MarketMakerUpdatesProcessor.ParseCustomerSpreadUpdates", ex);
            }
            return CustomerSpreads;
        }

        public static void ParseChannelStateUpdates(string ChannelStatesUpdateResponseText, ref Dictionary<string, MarketMakerChannelSettings> ChannelStatesUpdateCollection)
        {
            try
            {
                // The top-level JSON is an array of channel states, and each is keyed by its own
                // CcyPairName. Entries written before a failing element stay in the dictionary.
                JArray ChannelStates = JArray.Parse(ChannelStatesUpdateResponseText);
                for (int i = 0; i < ChannelStates.Count; i++)
                {
                    MarketMakerChannelSettings ChannelStatus = new MarketMakerChannelSettings((JObject)ChannelStates[i]);
                    ChannelStatesUpdateCollection[ChannelStatus.CcyPairName] = ChannelStatus;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at MarketMakerUpdatesProcessor.ParseChannelStateUpdates", ex);
            }
        }
    }
}

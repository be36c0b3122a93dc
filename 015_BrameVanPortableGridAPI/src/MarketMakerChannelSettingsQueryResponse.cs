/*
 * Turns a channel settings query reply into a dictionary keyed by pair name, parsing each array
 * entry with MarketMakerChannelSettings. The base class parses the text first, and only a
 * successful reply with data is read further. Any failure while reading is logged at DEBUG and
 * swallowed.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Channel settings of the pairs asked for: {"status":"OK","channelSettings":[{"CurrencyPair","ESP","RFS",..}]}, keyed by pair.
    /// A reply that is not "OK", or whose data cannot be read, leaves the data null.
    /// </summary>
    public class MarketMakerChannelSettingsQueryResponse : BaseResponse
    {
        public MarketMakerChannelSettingsQueryResponse(string JSONMessageText)
            : base(JSONMessageText)
        {
            if (!this.IsSuccessful || this.ResponseDictionary == null)
                return;
            try
            {
                // A missing "channelSettings" key gives null, and reading Count then throws. A
                // non-array value fails the cast. Both cases end in the catch below.
                JArray channelSettings = (JArray)this.ResponseDictionary["channelSettings"];
                Dictionary<string, MarketMakerChannelSettings> collection = new Dictionary<string, MarketMakerChannelSettings>();
                for (int i = 0; i < channelSettings.Count; i++)
                {
                    MarketMakerChannelSettings settings = new MarketMakerChannelSettings((JObject)channelSettings[i]);
                    // Indexer store, so two entries for the same pair keep the later one. An entry
                    // without "CurrencyPair" gives a null key, which throws and is caught.
                    collection[settings.CcyPairName] = settings;
                }
                // Assigned only after the loop completes, so one bad entry leaves the collection
                // null instead of holding the pairs read before it.
                this.ChannelSettingsCollection = collection;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception at MarketMakerChannelSettingsQueryResponse.", ex);
            }
        }

        public Dictionary<string, MarketMakerChannelSettings> ChannelSettingsCollection { get; private set; }
    }
}

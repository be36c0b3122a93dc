/*
 * Reads the "ps" object of a provider query reply into one MarketMakerProviderData per property,
 * in property order. Each status is parsed by name, ignoring case. Only a successful reply with
 * data is read. Any failure, such as a missing "ps" or an unknown status name, is logged at DEBUG
 * and leaves ProviderDataList null.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Providers of one pair: {"status":"OK","cp":"EUR/USD","ps":{"LP1":"on","LP2":"off"}}.
    /// A reply that is not "OK", or whose data cannot be read, leaves the data null.
    /// </summary>
    public class MarketMakerProviderQueryResponse : BaseResponse
    {
        public MarketMakerProviderQueryResponse(string JSONMessageText)
            : base(JSONMessageText)
        {
            if (!this.IsSuccessful || this.ResponseDictionary == null)
                return;
            try
            {
                // A missing "ps" gives null, and calling Properties then throws. A non-object
                // value fails the cast. Both are caught below.
                JObject providerStates = (JObject)this.ResponseDictionary["ps"];
                List<MarketMakerProviderData> providerDataList = new List<MarketMakerProviderData>();
                foreach (JProperty providerState in providerStates.Properties())
                {
                    MarketMakerProviderStatus status = (MarketMakerProviderStatus)Enum.Parse(typeof(MarketMakerProviderStatus), (string)providerState.Value, true);
                    providerDataList.Add(new MarketMakerProviderData(providerState.Name, status));
                }
                // Assigned only after every provider parses, so a failure leaves null rather than
                // a partial list.
                this.ProviderDataList = providerDataList;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception at MarketMakerProviderQueryResponse.", ex);
            }
        }

        public List<MarketMakerProviderData> ProviderDataList { get; private set; }
    }
}

/*
 * Parses one pair's aggregated core prices from a price push object and, when present, each
 * provider's bid and offer, kept in push order. Its ReadRate helper is also used by the other
 * market maker parsers in this namespace. With it, a missing or null value reads as 0, and
 * anything else is formatted with Converter's default culture and then converted to decimal.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Core (aggregated) prices of one pair from a market maker price push:
    /// {"cp":"EUR/USD","bid":..,"offer":..,"mid":..,"lps":[{"lp":"LP1","bid":..,"offer":..}]}.
    /// </summary>
    public class MarketMakerCorePrices
    {
        public MarketMakerCorePrices(JObject Data)
        {
            CcyPairName = (string)Data["cp"];
            BidRate = ReadRate(Data, "bid");
            OfferRate = ReadRate(Data, "offer");
            MidRate = ReadRate(Data, "mid");
            // The "as" cast treats a non-array "lps" like a missing one, leaving the list null
            // instead of throwing.
            JArray providers = Data["lps"] as JArray;
            if (providers != null)
            {
                ProviderCorePrices = new List<MarketMakerProviderCorePrice>();
                for (int i = 0; i < providers.Count; i++)
                {
                    // Hard cast: an array element that is not a JSON object throws
                    // InvalidCastException out of the constructor.
                    JObject provider = (JObject)providers[i];
                    ProviderCorePrices.Add(new MarketMakerProviderCorePrice
                    {
                        ProviderName = (string)provider["lp"],
                        BidRate = ReadRate(provider, "bid"),
                        OfferRate = ReadRate(provider, "offer")
                    });
                }
            }
        }

        /// <summary>
        /// A missing key and a JSON null both return 0, so an absent rate looks the same as a real
        /// zero; for example, a push without "mid" gives MidRate 0. The (JValue) cast throws when
        /// the value is an object or an array.
        /// </summary>
        internal static decimal ReadRate(JObject Data, string Key)
        {
            JToken value = Data[Key];
            if (value == null || value.Type == JTokenType.Null)
                return 0;
            return Converter.ConvertToDecimal(((JValue)value).ToString(Converter.GetDefaultCultureInfo()));
        }

        public string CcyPairName { get; private set; }
        public decimal BidRate { get; private set; }
        public decimal OfferRate { get; private set; }
        public decimal MidRate { get; private set; }
        /// <summary>Prices per liquidity provider; null when the push carries none.</summary>
        public List<MarketMakerProviderCorePrice> ProviderCorePrices { get; private set; }
    }

    /// <summary>
    /// Bid and offer of one liquidity provider.
    /// </summary>
    public class MarketMakerProviderCorePrice
    {
        public string ProviderName { get; set; }
        public decimal BidRate { get; set; }
        public decimal OfferRate { get; set; }
    }
}

/*
 * Parses one pair's tiered core prices into size, bid and offer entries kept in push order. Values
 * are read through MarketMakerCorePrices.ReadRate, so a missing size or rate reads as 0.
 * TierPrices is never null: a missing or non-array "tp" returns early with an empty list.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Tiered core prices of one pair: {"cp":"EUR/USD","tp":[{"ta":1000000,"bid":..,"offer":..}]}.
    /// </summary>
    public class MarketMakerTierPriceCollection
    {
        public MarketMakerTierPriceCollection(JObject Data)
        {
            CcyPairName = (string)Data["cp"];
            TierPrices = new List<MarketMakerTierPrice>();
            JArray tiers = Data["tp"] as JArray;
            if (tiers == null)
                return;
            for (int i = 0; i < tiers.Count; i++)
            {
                // Hard cast: a "tp" element that is not a JSON object throws InvalidCastException
                // out of the constructor.
                JObject tier = (JObject)tiers[i];
                TierPrices.Add(new MarketMakerTierPrice
                {
                    TierSize = MarketMakerCorePrices.ReadRate(tier, "ta"),
                    BidRate = MarketMakerCorePrices.ReadRate(tier, "bid"),
                    OfferRate = MarketMakerCorePrices.ReadRate(tier, "offer")
                });
            }
        }

        public string CcyPairName { get; private set; }
        public List<MarketMakerTierPrice> TierPrices { get; private set; }
    }

    /// <summary>
    /// Bid and offer for one tier size.
    /// </summary>
    public class MarketMakerTierPrice
    {
        public decimal TierSize { get; set; }
        public decimal BidRate { get; set; }
        public decimal OfferRate { get; set; }
    }
}

/*
 * Holds one pair's core price settings, filled from a JSON object or set by the caller, and copied
 * with Clone. Mode keys are read only when present, so absent ones leave enum defaults. Numeric
 * keys go through MarketMakerCorePrices.ReadRate, so absent ones read as 0. Mode names parse
 * ignoring case, and an unknown name throws.
 */
using System;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Core price settings of one pair: {"cp","pm":"AUTO|MANUAL","mr":manual rate,"sp":spread,
    /// "sm":"AUTO|MANUAL","sk":skew,"aggregationStrategy":"BestPriceMidRate|WeightedAverage"}.
    /// </summary>
    public class MarketMakerCorePriceSettings
    {
        /// <summary>
        /// Leaves every property at its default, for callers that set the properties themselves.
        /// </summary>
        public MarketMakerCorePriceSettings()
        {
        }

        public MarketMakerCorePriceSettings(JObject Data)
        {
            CcyPairName = (string)Data["cp"];
            // Only a missing key is skipped. A present value must name a pricing mode, matched
            // ignoring case, so "auto" and "AUTO" parse alike.
            if (Data["pm"] != null)
                PricingMode = (MarketMakerPricingModes)Enum.Parse(typeof(MarketMakerPricingModes), (string)Data["pm"], true);
            ManualPrice = MarketMakerCorePrices.ReadRate(Data, "mr");
            Spread = MarketMakerCorePrices.ReadRate(Data, "sp");
            if (Data["sm"] != null)
                SkewingMode = (MarketMakerSkewingModes)Enum.Parse(typeof(MarketMakerSkewingModes), (string)Data["sm"], true);
            Skew = MarketMakerCorePrices.ReadRate(Data, "sk");
            if (Data["aggregationStrategy"] != null)
                AggregationStrategy = (MarketMakerAggregationStrategies)Enum.Parse(typeof(MarketMakerAggregationStrategies), (string)Data["aggregationStrategy"], true);
        }

        public string CcyPairName { get; set; }
        public MarketMakerPricingModes PricingMode { get; set; }
        public decimal ManualPrice { get; set; }
        public decimal Spread { get; set; }
        public MarketMakerSkewingModes SkewingMode { get; set; }
        public decimal Skew { get; set; }
        public MarketMakerAggregationStrategies AggregationStrategy { get; set; }

        /// <summary>
        /// MemberwiseClone is a full copy here because every property is a string, decimal or enum,
        /// so the clone shares nothing mutable with the original.
        /// </summary>
        public MarketMakerCorePriceSettings Clone()
        {
            return (MarketMakerCorePriceSettings)this.MemberwiseClone();
        }
    }
}

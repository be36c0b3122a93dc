/*
 * Parses or builds one pair's tier definitions. Each "td" entry becomes a
 * MarketMakerTieredPricesConfig with size, spread and side spreads, numbered by position rather
 * than by any id in the data. Numeric fields go through MarketMakerCorePrices.ReadRate, so missing
 * ones read as 0. The parameterless constructor guarantees a non-null tier list, and the JSON
 * constructor reuses it through this(). Clone copies the list, so adding or removing tiers on the
 * copy leaves the original alone, while editing a tier changes both.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Tier definitions of one pair: {"cp","td":[{"ta":size,"bosp":spread,"bidsp","offersp"}],
    /// "minSpEn":bool}. Tiers are numbered from 1 in list order.
    /// </summary>
    public class MarketMakerCoreTieredPricesSettings
    {
        public MarketMakerCoreTieredPricesSettings()
        {
            TieredPricesConfigList = new List<MarketMakerTieredPricesConfig>();
        }

        public MarketMakerCoreTieredPricesSettings(JObject Data)
            : this()
        {
            CcyPairName = (string)Data["cp"];
            // A missing or non-array "td" leaves the tier list empty, not null.
            JArray tiers = Data["td"] as JArray;
            if (tiers != null)
            {
                for (int i = 0; i < tiers.Count; i++)
                {
                    JObject tier = (JObject)tiers[i];
                    // Tier is set to i + 1, so the first entry is tier 1 and the third is tier 3,
                    // whatever their sizes.
                    TieredPricesConfigList.Add(new MarketMakerTieredPricesConfig(MarketMakerCorePrices.ReadRate(tier, "ta"), MarketMakerCorePrices.ReadRate(tier, "bosp"))
                    {
                        Tier = i + 1,
                        BidSpread = MarketMakerCorePrices.ReadRate(tier, "bidsp"),
                        OfferSpread = MarketMakerCorePrices.ReadRate(tier, "offersp")
                    });
                }
            }
            // Only a missing key is skipped, and that leaves MinimumSpreadEnabled false.
            if (Data["minSpEn"] != null)
                MinimumSpreadEnabled = (bool)Data["minSpEn"];
        }

        public string CcyPairName { get; set; }
        public List<MarketMakerTieredPricesConfig> TieredPricesConfigList { get; private set; }
        public bool MinimumSpreadEnabled { get; set; }

        /// <summary>Copy with its own tier list (tier objects shared).</summary>
        public MarketMakerCoreTieredPricesSettings Clone()
        {
            MarketMakerCoreTieredPricesSettings clone = (MarketMakerCoreTieredPricesSettings)this.MemberwiseClone();
            clone.TieredPricesConfigList = new List<MarketMakerTieredPricesConfig>(TieredPricesConfigList);
            return clone;
        }
    }

    /// <summary>
    /// One price tier: its number, size and spreads.
    /// </summary>
    public class MarketMakerTieredPricesConfig
    {
        public MarketMakerTieredPricesConfig(decimal Size, decimal Spread)
        {
            this.Size = Size;
            this.Spread = Spread;
        }

        public int Tier { get; set; }
        public decimal Size { get; set; }
        public decimal Spread { get; set; }
        public decimal BidSpread { get; set; }
        public decimal OfferSpread { get; set; }
        public string DisplaySize { get; private set; }

        /// <summary>Rebuilds the abbreviated size text.</summary>
        public void ApplyFormatting()
        {
            // Without a formatter instance, DisplaySize keeps its previous value, which is null
            // until the first successful call.
            if (FormatterBase.Instance != null)
                DisplaySize = FormatterBase.Instance.GetFormattedAbbreviatedAmount(Size);
        }
    }
}

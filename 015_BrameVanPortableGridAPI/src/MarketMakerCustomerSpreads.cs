/*
 * Holds one pair's customer spreads as a list of price streams, each with its tier spreads, read
 * from JSON or built by the caller. Streams and tiers keep their order in the data, and a missing
 * or non-array "std" or "ts" simply yields no streams or no tiers. Tier sizes and spreads go
 * through MarketMakerCorePrices.ReadRate, so missing values read as 0, while "tid" must be present
 * and integral. ApplyFormatting walks every stream and tier to set DisplayTierSize, and
 * GetLowestTier picks a stream's smallest tier index.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Customer spreads of one pair per price stream: {"cp","std":[{"sn":stream,
    /// "ts":[{"tid":tier,"bsp":bid spread,"osp":offer spread,"st":"PIPS"}]}]}.
    /// </summary>
    public class MarketMakerCustomerSpreads
    {
        /// <summary>
        /// Starts with an empty stream list and a null pair name. The JSON constructor chains here
        /// so the list exists before streams are added.
        /// </summary>
        public MarketMakerCustomerSpreads()
        {
            StreamSpreadsCollection = new List<StreamSpreads>();
        }

        /// <summary>
        /// Keeps the caller's list without copying, so later changes made through either reference
        /// are shared.
        /// </summary>
        public MarketMakerCustomerSpreads(string CcyPairName, List<StreamSpreads> StreamSpreadsCollection)
        {
            this.CcyPairName = CcyPairName;
            this.StreamSpreadsCollection = StreamSpreadsCollection;
        }

        public MarketMakerCustomerSpreads(JObject Data)
            : this()
        {
            CcyPairName = (string)Data["cp"];
            JArray streams = Data["std"] as JArray;
            // Returning here keeps the pair name already read and an empty stream list.
            if (streams == null)
                return;
            for (int i = 0; i < streams.Count; i++)
            {
                JObject stream = (JObject)streams[i];
                StreamSpreads streamSpreads = new StreamSpreads { Name = (string)stream["sn"] };
                JArray tiers = stream["ts"] as JArray;
                if (tiers != null)
                {
                    for (int j = 0; j < tiers.Count; j++)
                    {
                        JObject tier = (JObject)tiers[j];
                        // "tid" is cast directly, so a missing or non-integral value throws.
                        // Inside MarketMakerCustomerSpreadsQueryResponse that exception is caught
                        // and logged, unlike the ReadRate fields, which fall back to 0.
                        streamSpreads.TierSpreadsCollection.Add(new TierSpreads
                        {
                            Index = (int)tier["tid"],
                            TierSize = MarketMakerCorePrices.ReadRate(tier, "ta"),
                            BidSpread = MarketMakerCorePrices.ReadRate(tier, "bsp"),
                            OfferSpread = MarketMakerCorePrices.ReadRate(tier, "osp")
                        });
                    }
                }
                StreamSpreadsCollection.Add(streamSpreads);
            }
        }

        public string CcyPairName { get; set; }
        public List<StreamSpreads> StreamSpreadsCollection { get; private set; }

        /// <summary>Rebuilds the display text of every tier.</summary>
        public void ApplyFormatting()
        {
            foreach (StreamSpreads stream in StreamSpreadsCollection)
            {
                // TierSpreadsCollection has a public setter and can be set to null after
                // construction; such streams are skipped.
                if (stream.TierSpreadsCollection == null)
                    continue;
                foreach (TierSpreads tier in stream.TierSpreadsCollection)
                {
                    tier.ApplyFormatting();
                }
            }
        }

        /// <summary>Spreads of one customer price stream, per tier.</summary>
        public class StreamSpreads
        {
            public StreamSpreads()
            {
                TierSpreadsCollection = new List<TierSpreads>();
            }

            public string Name { get; set; }
            public List<TierSpreads> TierSpreadsCollection { get; set; }

            /// <summary>The tier with the smallest index, or null when there are none.</summary>
            public TierSpreads GetLowestTier()
            {
                TierSpreads lowest = null;
                if (TierSpreadsCollection == null)
                    return lowest;
                foreach (TierSpreads tier in TierSpreadsCollection)
                {
                    // Strict < keeps the first of equal indexes, and list order does not matter
                    // otherwise. For example, indexes 2, 1, 3 give the tier with index 1, and 3,
                    // 1, 1 give the first of the two tiers with index 1.
                    if (lowest == null || tier.Index < lowest.Index)
                        lowest = tier;
                }
                return lowest;
            }
        }

        /// <summary>Bid and offer spread (pips) of one tier; "ta" gives its size.</summary>
        public class TierSpreads
        {
            public int Index { get; set; }
            public decimal TierSize { get; set; }
            public decimal BidSpread { get; set; }
            public decimal OfferSpread { get; set; }
            public string DisplayTierSize { get; private set; }

            public void ApplyFormatting()
            {
                // Without a formatter instance, DisplayTierSize keeps its previous value, which is
                // null at first.
                if (FormatterBase.Instance != null)
                    DisplayTierSize = FormatterBase.Instance.GetFormattedAbbreviatedAmount(TierSize);
            }
        }
    }
}

/*
 * Holds the configuration for a set of currency pairs: a list of supported pair names and a
 * dictionary of per-pair details keyed by pair name. RemoveCcyPairs edits both collections under
 * this object's LockObj. ApplyFormatting instead takes each pair's own lock while it formats that
 * pair's tiers and spreads. Clone builds an independent container by cloning every pair entry and
 * copying the name list.
 */
using System.Collections.Generic;

namespace BrameVan.Common.RefData
{
    public class MarketMakerConfigData
    {
        object lockObj = new object();

        /// <summary>
        /// Creates a new instance of <see cref="MarketMakerConfigData"/>
        /// </summary>
        public MarketMakerConfigData()
        {
            this.SupportedCcyPairs = new List<string>();
            this.CcyPairsConfigDetails = new Dictionary<string, MarketMakerCcyPairConfigDetails>();
        }

        /// <summary>
        /// Supported CcyPairs for which Trader is subscribed to data.
        /// </summary>
        public List<string> SupportedCcyPairs { get; set; }

        /// <summary>
        /// Details of all the supported CcyPairs.
        /// </summary>
        public Dictionary<string, MarketMakerCcyPairConfigDetails> CcyPairsConfigDetails { get; set; }

        /// <summary>
        /// Clears the collection.
        /// </summary>
        public void Clear()
        {
            this.SupportedCcyPairs.Clear();
            this.CcyPairsConfigDetails.Clear();
        }

        /// <summary>
        /// Returns a clone of current object
        /// </summary>
        /// <returns></returns>
        public MarketMakerConfigData Clone()
        {
            MarketMakerConfigData newMarketMakerConfigDataObj = new MarketMakerConfigData();
            foreach (KeyValuePair<string, MarketMakerCcyPairConfigDetails> entry in CcyPairsConfigDetails)
            {
                // The key comes from entry.Value.CcyPair, not entry.Key. An entry stored under A
                // whose CcyPair was renamed to B ends up under B in the clone.
                newMarketMakerConfigDataObj.CcyPairsConfigDetails[entry.Value.CcyPair] = entry.Value.Clone();
            }

            // Names are copied in order, and duplicates are kept.
            foreach (string ccyPair in SupportedCcyPairs)
            {
                newMarketMakerConfigDataObj.SupportedCcyPairs.Add(ccyPair);
            }
            return newMarketMakerConfigDataObj;
        }

        public object LockObj
        { 
            get { return lockObj; }
        }

        public void RemoveCcyPairs(List<string> Ccypairs)
        {
            if (Ccypairs == null || Ccypairs.Count == 0)
            {
                return;
            }

            lock (lockObj)
            {
                foreach (string ccypair in Ccypairs)
                {
                    // List.Remove drops only the first match. If the list holds a pair twice, one
                    // copy remains.
                    if (SupportedCcyPairs.Contains(ccypair))
                    {
                        SupportedCcyPairs.Remove(ccypair);
                    }

                    if (CcyPairsConfigDetails.ContainsKey(ccypair))
                    {
                        CcyPairsConfigDetails.Remove(ccypair);
                    }
                }
            }
        }

        /// <summary>
        /// Only each pair's LockObj is taken here, not this object's LockObj.
        /// </summary>
        public void ApplyFormatting()
        {
            foreach (var ccypairConfig in CcyPairsConfigDetails.Values)
            {
                lock (ccypairConfig.LockObj)
                {
                    foreach (var tieredData in ccypairConfig.CoreTieredPricesSettings.TieredPricesConfigList)
                    {
                        tieredData.ApplyFormatting();
                    }

                    ccypairConfig.CustomerSpreads.ApplyFormatting();
                }
            }
        }
    }
}

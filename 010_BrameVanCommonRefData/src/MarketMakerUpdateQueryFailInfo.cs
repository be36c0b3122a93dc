/*
 * Records a failed update query by module, pair and retry attempt. The comparer treats two records
 * as equal when module and pair match, ignoring RetryAttempt, so a HashSet or dictionary built
 * with it keeps one entry per module and pair. MarketMakerConfigUpdateEventArgs carries the
 * affected pairs and a force-refresh flag.
 */
using System.Collections.Generic;

namespace BrameVan.Common.RefData
{
    public class MarketMakerUpdateQueryFailInfo
    {
        public MarketMakerModules MarketMakerModule { get; set; }

        public int RetryAttempt { get; set; }

        public string CcyPair { get; set; }
    }

    public class MarketMakerUpdateQueryFailInfoComparer : IEqualityComparer<MarketMakerUpdateQueryFailInfo>
    {
        public bool Equals(MarketMakerUpdateQueryFailInfo x, MarketMakerUpdateQueryFailInfo y)
        {
            if (object.ReferenceEquals(x, y))
                return true;

            if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
                return false;

            // RetryAttempt is left out, so records differing only in attempt count are equal.
            return x.MarketMakerModule == y.MarketMakerModule
                && x.CcyPair == y.CcyPair;
        }

        public int GetHashCode(MarketMakerUpdateQueryFailInfo obj)
        {
            if (object.ReferenceEquals(obj, null))
                return 0;

            //Get hash code for the module.
            int hashMarketMakerModule = obj.MarketMakerModule.GetHashCode();

            //Get hash code for the currency pair.
            int hashCcyPair = string.IsNullOrEmpty(obj.CcyPair) ? 0 : obj.CcyPair.GetHashCode();

            // XOR of the two hashes keeps the hash consistent with Equals, since it uses only the
            // fields Equals compares.
            return hashMarketMakerModule ^ hashCcyPair;
        }

    }

    public class MarketMakerConfigUpdateEventArgs : System.EventArgs
    {
        public List<string> CcyPairs { get; set; }

        public bool ForceRefresh { get; set; }
    }
}

using System;
using System.Collections.Generic;
using BrameVan.Common.RefData;

namespace BrameVan.Common.Data.MarketMaker
{
    /// <summary>
    /// Currency Pair to SkewPriceDetails resository
    /// </summary>
    class SkewedPricesRepository : Dictionary<string, SkewPriceDetails>
    {
        /// <summary>
        /// Get SkewPriceDetails details for a given Currency Pair, adds if not already present
        /// </summary>
        /// <param name="CcyPair"></param>
        /// <returns></returns>
        public SkewPriceDetails GetSkewDetails(String CcyPair)
        {
            //Validate inputs
            if (string.IsNullOrEmpty(CcyPair))
                return null;

            // The ContainsKey check runs under the same lock as the synchronized add, which checks again.
            lock (this)
            {
                if (ContainsKey(CcyPair))
                    return this[CcyPair];
            }

            try
            {
                // Creation throws when the pair has no configuration; that becomes a null result,
                // and a later call will try again.
                return AddSkewDetails(CcyPair);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Create SkewPriceDetails if not already available
        /// Warning: MUST BE called just after a test for presence of the key for a ccypair
        /// </summary>
        /// <param name="CcyPair"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private SkewPriceDetails AddSkewDetails(String CcyPair)
        {
            if (!ContainsKey(CcyPair))
                this[CcyPair] = new SkewPriceDetails(CcyPair);

            return this[CcyPair];
        }
    }
}

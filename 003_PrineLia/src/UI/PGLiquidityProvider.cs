/*
 * Plain data holder for a provider name, a list of currency-pair name strings and a collection of
 * PGCcyPair objects.
 */
using System.Collections.Generic;

namespace PrineLia.UI
{
    public class PGLiquidityProvider
    {
        #region Public Properties

        public string Name
        { get; set; }

        public IEnumerable<string> ConfiguredCcyPairs
        { get; set; }

        public IEnumerable<PGCcyPair> CcyPairs
        { get; set; }

        #endregion
    }
}

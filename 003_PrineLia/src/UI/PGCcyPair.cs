/*
 * Plain data holder for a currency pair name, a list of provider-name strings and a collection of
 * PGLiquidityProvider objects.
 */
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace PrineLia.UI
{
    public class PGCcyPair
    {
        #region Public Properties

        public string Name
        { get; set; }

        public IEnumerable<string> ConfiguredLiquidityProviders
        { get; set; }

        public IEnumerable<PGLiquidityProvider> LiquidityProviders
        { get; set; }

        #endregion
    }
}

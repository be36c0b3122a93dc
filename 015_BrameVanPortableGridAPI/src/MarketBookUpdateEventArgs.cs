using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Update message containing ESPQuoteBook.
    /// </summary>
    public class MarketBookUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// This is a public field, not a property, and nothing here initializes it.
        /// </summary>
        public List<ESPQuoteBook> ESPQuoteBookCollection;
    }
}

/*
 * Event payload for a price update carrying a list of RFS quote books. The list reference is
 * stored as passed, so handlers see the caller's list.
 */
using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    public class RFSPriceUpdateEventArgs : EventArgs
    {
        private List<RFSQuoteBook> quoteBookCollection;

        public RFSPriceUpdateEventArgs(List<RFSQuoteBook> QuoteBooks)
            : base()
        {
            quoteBookCollection = QuoteBooks;
        }

        public List<RFSQuoteBook> QuoteBookCollection  
        {
            get { return quoteBookCollection; }
        }
    }
}

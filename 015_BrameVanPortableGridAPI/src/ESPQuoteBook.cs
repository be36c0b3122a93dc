/*
 * A QuoteBook of ESPQuote entries plus a public flag; both constructors leave IsFromUserOrderBook
 * false.
 */
#region Using Directives


#endregion

namespace BrameVan.Portable.GridAPI
{
    public class ESPQuoteBook : QuoteBook<ESPQuote>
    {
        public bool IsFromUserOrderBook;
        public ESPQuoteBook()
            : base()
        {
        }

        public ESPQuoteBook(string Id)
            : base(Id)
        {
            this.IsFromUserOrderBook = false;
        }
    }
}

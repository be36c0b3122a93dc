/*
 * Holds two lists of quotes, bids and offers, of any quote type. It also keeps the currency pair,
 * a dealt-currency flag, an active flag, a timestamp and the id of the request that produced the
 * quotes. A new book starts with empty lists, DealtCcyBase and Active true, and a zero timestamp.
 * The copy constructor carries over these header fields but gives the copy fresh, empty lists
 * instead of copying quotes.
 */
namespace BrameVan.Portable.GridAPI
{
    using System.Collections.Generic;
    using BrameVan.Portable.GlobalData;

    public class QuoteBook<T>
    {
        public List<T> BidQuotes;
        public List<T> OfferQuotes;

        public long TimeStamp;
        /// <summary>
        /// Set only by the constructors; RequestId exposes it read-only.
        /// </summary>
        protected string requestId;
        public string CcyPair;
        public bool DealtCcyBase;
        public bool Active;

        public QuoteBook()
        {
            requestId = string.Empty;
            Initialize();
        }

        public QuoteBook(string Id)
        {
            requestId = Id;
            Initialize();
        }

        public QuoteBook(QuoteBook<T> QuoteBookObj)
        {
            CcyPair = QuoteBookObj.CcyPair;
            DealtCcyBase = QuoteBookObj.DealtCcyBase;
            Active = QuoteBookObj.Active;
            TimeStamp = QuoteBookObj.TimeStamp;
            requestId = QuoteBookObj.requestId;

            BidQuotes = new List<T>();
            OfferQuotes = new List<T>();
        }

        private void Initialize()
        {
            CcyPair = string.Empty;
            DealtCcyBase = true;
            Active = true;
            TimeStamp = 0;
            BidQuotes = new List<T>();
            OfferQuotes = new List<T>();
        }

        public string RequestId
        {
            get { return requestId; }
        }
    }
}

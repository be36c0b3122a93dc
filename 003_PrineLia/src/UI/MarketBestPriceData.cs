/*
 * A value type holding the best bid and offer for one ccy pair: numeric rates, display text,
 * provider names and the book timestamp. FullBookView builds one from the top entry of each side
 * of a market data book and hands it to the ticker. The two comparison methods decide whether a
 * new value differs from an old one. Everything except ClearPrices is read-only after
 * construction.
 */
using System;

namespace PrineLia.UI
{
   
    /// <summary>
    /// Structure representing the best market prices to be displayed in the ticker.
    /// </summary>
    public struct MarketBestPriceData
    {
        #region Data Members
        #region Private
        private string ccyPair;
        private string bidText;
        private string bidProvider;
        private string offerText;
        private string offerProvider;
        /// <summary>
        /// Zero when the book side was empty; the matching text field then holds "--" as set by
        /// FullBookView.
        /// </summary>
        private decimal bid;
        private decimal offer;
        private DateTime timeStamp;
        #endregion
        #endregion

        #region Properties
        public string CcyPair
        {
            get { return ccyPair; }
        }

        public string BidText
        {
            get { return bidText; }
        }

        public string BidProvider
        {
            get { return bidProvider; }
        }

        public string OfferText
        {
            get { return offerText; }
        }

        public string OfferProvider
        {
            get { return offerProvider; }
        }

        public decimal Bid
        {
            get { return bid; }
        }

        public decimal Offer
        {
            get { return offer; }
        }

        public DateTime TimeStamp
        {
            get { return timeStamp; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Parameterised constructor.
        /// </summary>
        public MarketBestPriceData(string CcyPairName, decimal BidPrice, string BidPriceText, string BidPriceProvider, decimal OfferPrice, string OfferPriceText, string OfferPriceProvider, DateTime CreatedTimeStamp)
        {
            // The constructor takes the rate before the display text for each side, while the
            // fields are stored in a different order.
            ccyPair = CcyPairName;
            bid = BidPrice;
            offer = OfferPrice;
            bidText = BidPriceText;
            bidProvider = BidPriceProvider;
            offerText = OfferPriceText;
            offerProvider = OfferPriceProvider;
            timeStamp = CreatedTimeStamp;
        }
        #endregion

        #region Public Methods

        public bool IsDifferent(MarketBestPriceData MarketBestPriceDataObj)
        {
            // Compares rates and provider names only; pair, text and timestamp are ignored. For
            // example, same rates with a new bid provider returns true.
            if (this.bid != MarketBestPriceDataObj.bid || this.BidProvider != MarketBestPriceDataObj.BidProvider || this.offer != MarketBestPriceDataObj.offer || this.OfferProvider != MarketBestPriceDataObj.OfferProvider)
            {
                return true;
            }
            return false;
        }

        public bool IsPriceDifferent(MarketBestPriceData MarketBestPriceDataObj)
        {
            // Rates only: the provider-change example above returns false here.
            if (this.bid != MarketBestPriceDataObj.bid || this.offer != MarketBestPriceDataObj.offer)
            {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Clears text to empty and rates to zero but keeps pair, providers and timestamp. Because
        /// this is a struct, calling it on a copy, such as a value read from a list or property,
        /// changes only that copy.
        /// </summary>
        public void ClearPrices()
        {
            bidText = string.Empty;
            offerText = string.Empty;
            bid = 0;
            offer = 0;
        }
    }

    
}

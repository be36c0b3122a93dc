/*
 * Reads prices for a currency pair from the TOB subscription helper of the given view, returning 0
 * when no usable price exists.
 */
using BrameVan.Common.Data;
using BrameVan.Common.Subscriptions;

namespace PrineLia.UI
{
    
    public static class RateUtils
    {
        public static decimal GetBidRate(string ViewId, string CcyPair)
        {
            decimal bid = 0;
            // Takes the first entry of the bid list. A missing book, an empty list, a null entry
            // or a null quote all leave the result at 0; GetOfferRate applies the same checks to
            // the offer list.
            MarketDataBook book = TOBSubscriptionHelper.GetInstance(ViewId).GetPriceForCcyPair(CcyPair);
            if (book != null && book.BidRates != null && book.BidRates.Count > 0)
            {
                DataSrcRate rate = book.BidRates[0];
                if (rate != null && rate.FXQuoteObj != null)
                {
                    bid = rate.FXQuoteObj.Rate;
                }
            }
            return bid;
        }

        public static decimal GetOfferRate(string ViewId, string CcyPair)
        {
            decimal offer = 0;
            MarketDataBook book = TOBSubscriptionHelper.GetInstance(ViewId).GetPriceForCcyPair(CcyPair);
            if (book != null && book.OfferRates != null && book.OfferRates.Count > 0)
            {
                DataSrcRate rate = book.OfferRates[0];
                if (rate != null && rate.FXQuoteObj != null)
                {
                    offer = rate.FXQuoteObj.Rate;
                }
            }
            return offer;
        }

        public static decimal GetMidRate(string ViewId, string CcyPair)
        {
            decimal mid = 0;
            // There are no list checks here: the MidRate of any non-null book is returned as it
            // is.
            MarketDataBook book = TOBSubscriptionHelper.GetInstance(ViewId).GetPriceForCcyPair(CcyPair);
            if (book != null)
            {
                mid = book.MidRate;
            }
            return mid;
        }

    }
}

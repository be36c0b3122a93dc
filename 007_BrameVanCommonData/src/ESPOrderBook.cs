/*
 * Wraps one user quote book for a currency pair as two lists of ESPDataSrcRate, one for bids and
 * one for offers, each built with the pair's quote convention from the reference data. The
 * constructor fills and sorts both lists once, bids highest rate first and offers lowest first,
 * through OrderPriceComparer; UpdateDealtAmount later updates each rate in place.
 */
using System;
using System.Collections.Generic;
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using GlobalData = BrameVan.Portable.GlobalData;

namespace BrameVan.Common.Data
{
    struct ESPOrderBook
    {
        private ESPQuoteBook userOrders;
        private FXRateBasis fxRateBasis;
        private List<DataSrcRate> bidOrders;
        private List<DataSrcRate> offerOrders;

        private OrderPriceComparer bidOrderPriceComparer;
        private OrderPriceComparer offerOrderPriceComparer;
        
        public ESPOrderBook(ESPQuoteBook UserOrders)
        {
            userOrders = UserOrders;
            // This is a hard cast, so reference data of another type throws InvalidCastException
            // here instead of being skipped.
            fxRateBasis = ((FXIRefData)GlobalData.AppData.FXIRefDataObj).GetQuoteConvention(UserOrders.CcyPair);
            bidOrders = new List<DataSrcRate>();
            offerOrders = new List<DataSrcRate>();
            bidOrderPriceComparer = new OrderPriceComparer(true);
            offerOrderPriceComparer = new OrderPriceComparer(false);
            // Must run after the lists and comparers above are assigned, because it fills and
            // sorts them.
            UpdateOrderCollection();
        }

        public List<DataSrcRate> BidOrders { get { return bidOrders; } }
        public List<DataSrcRate> OfferOrders { get { return offerOrders; } }

        /// <summary>
        /// The lists are reference types, so copies of this struct share them, and an update made
        /// through any copy reaches the same rate objects.
        /// </summary>
        public void UpdateDealtAmount(bool DealtCcyBase)
        {
            UpdateDealtAmount(bidOrders, DealtCcyBase);
            UpdateDealtAmount(offerOrders, DealtCcyBase);
        }

        /// <summary>
        /// Updates the collection of ESPSrcOrder held by an indivdual ESPOrderBook.
        /// </summary>
        void UpdateOrderCollection()
        {
            UpdateOrderCollection(userOrders.BidQuotes, bidOrders);
            UpdateOrderCollection(userOrders.OfferQuotes, offerOrders);
            bidOrders.Sort(bidOrderPriceComparer);
            offerOrders.Sort(offerOrderPriceComparer);
        }

        void UpdateOrderCollection(List<ESPQuote> OrderList, List<DataSrcRate> ESPQuoteDataCollection)
        {
            for (int i = 0; i < OrderList.Count; i++)
            {
                ESPQuote QuoteObj = OrderList[i];
                ESPDataSrcRate ESPQuoteData = new ESPDataSrcRate(QuoteObj, fxRateBasis);
                ESPQuoteDataCollection.Add(ESPQuoteData);
            }
        }

        void UpdateDealtAmount(List<DataSrcRate> OrderList, bool DealtCcyBase)
        {
            // Null lists and null entries are skipped.
            if (OrderList == null)
                return;

            for (int i = 0; i < OrderList.Count; i++)
            {
                DataSrcRate DataSrcQuote = OrderList[i];
                if (DataSrcQuote != null)
                {
                    DataSrcQuote.UpdateDealtAmount(DealtCcyBase);
                }
            }
        }
    }
}

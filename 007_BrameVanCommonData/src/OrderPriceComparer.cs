/*
 * Orders DataSrcRate entries by quote rate, highest first for bids and lowest first for offers,
 * and equal rates compare as 0.
 */
using System.Collections.Generic;

namespace BrameVan.Common.Data
{
    public class OrderPriceComparer : Comparer<DataSrcRate>
    {
        private bool isBid = true;

        public OrderPriceComparer(bool Bid)
        {
            isBid = Bid;
        }

        /// <summary>
        /// Example: bids 1.10 and 1.12 sort as 1.12, 1.10; offers 1.13 and 1.11 sort as 1.11, 1.13.
        /// </summary>
        public override int Compare(DataSrcRate x, DataSrcRate y)
        {
            if (x.FXQuoteObj.Rate == y.FXQuoteObj.Rate)
                return 0;
            int retVal = -1;
            bool IsXMoreThanY = x.FXQuoteObj.Rate > y.FXQuoteObj.Rate;
            if (isBid)
            {
                if (!IsXMoreThanY)
                    retVal = 1;
            }
            else
            {
                if (IsXMoreThanY)
                    retVal = 1;
            }
            return retVal;
        }
    }
}

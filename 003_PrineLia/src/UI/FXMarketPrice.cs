/*
 * Value type pairing a decimal price with its value date and trade side.
 */
using System;

using BrameVan.Portable.Finance;

namespace PrineLia.UI
{
    public struct FXMarketPrice
    {
        public decimal Price;
        public DateTime ValueDate;
        public TradeSide BidOffer;
    }
}

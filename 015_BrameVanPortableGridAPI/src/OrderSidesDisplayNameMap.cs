/*
 * Maps order sides and bid/offer choices to user-facing labels and back. The side labels come from
 * a text lookup on first use of the class, while the bid/offer labels are fixed constants. In both
 * directions, any input that is not the second choice resolves to the first.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public static class OrderSidesDisplayNameMap
    {
        public static string BUY;
        public static string SELL;

        /// <summary>
        /// The static constructor runs once before first use, and the BUY and SELL labels are
        /// whatever MessageDisplayUtils returns for those keys.
        /// </summary>
        static OrderSidesDisplayNameMap()
        {
            BUY = String.Empty;
            SELL = String.Empty;

            BUY = MessageDisplayUtils.Instance.GetDisplayText("BUY_TEXT_PROPER_CASE");
            SELL = MessageDisplayUtils.Instance.GetDisplayText("SELL_TEXT_PROPER_CASE");
        }

        public static List<string> GetDisplayNames()
        {

            List<string> OrderSideDisplayNamesList = new List<string>();
            OrderSideDisplayNamesList.Add(BUY);
            OrderSideDisplayNamesList.Add(SELL);

            return OrderSideDisplayNamesList;

        }


        /// <summary>
        /// Only an exact, case-sensitive match with SELL gives SELL; null or any other text gives
        /// BUY.
        /// </summary>
        public static OrderSides GetValueForDisplayName(string DisplayName)
        {

            OrderSides OrderSide = OrderSides.BUY;

            if (DisplayName == SELL)
            {
                OrderSide = OrderSides.SELL;
            }

            return OrderSide;
        }

        /// <summary>
        /// Any side other than SELL gets the BUY label.
        /// </summary>
        public static string GetDisplayName(OrderSides OrderSide)
        {

            string OrderSideDisplayName = BUY;
            if (OrderSides.SELL == OrderSide)
            {
                OrderSideDisplayName = SELL;
            }

            return OrderSideDisplayName;
        }
    }

    public struct BidOfferDisplayNameMap
    {
        public const string BID   = "Bid";
        public const string OFFER = "Offer";

        public static List<string> GetDisplayNames()
        {

            List<string> BidOfferDisplayNamesList = new List<string>();
            BidOfferDisplayNamesList.Add(BidOfferDisplayNameMap.BID);
            BidOfferDisplayNamesList.Add(BidOfferDisplayNameMap.OFFER);

            return BidOfferDisplayNamesList;

        }


        /// <summary>
        /// Any label other than exactly "Offer", including null, gives Bid.
        /// </summary>
        public static BidOffer GetValueForDisplayName(string DisplayName)
        {

            BidOffer BidOffer = BidOffer.Bid;

            if (DisplayName == BidOfferDisplayNameMap.OFFER)
            {
                BidOffer = BidOffer.Offer;
            }

            return BidOffer;
        }
    }
}

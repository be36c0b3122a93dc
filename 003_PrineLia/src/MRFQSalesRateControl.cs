/*
 * Shows a manual quote request's rates in the sales rate display, reusing the base control's bid
 * and offer text elements and adding a market-rate row with its own movement indicator. The
 * constructor reshapes the grid, installs that market indicator and sets the dealer-rate label.
 * UpdateUI is called once per side: it picks the buy or sell rate from the request and fills that
 * side's market, spot, forward-points and all-in fields. A side with no rate is shown as "--"
 * placeholders, and its all-in Tag is set to zero.
 */
using System.Windows;
using BrameVan.Common.Data;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace PrineLia
{
    public class MRFQSalesRateControl : SalesRateControl
    {
        #region Variables & Properties
        /// <summary>
        /// A third movement indicator for the market offer rate, separate from the base class's bid
        /// and offer indicators; the constructor places it and starts it at None.
        /// </summary>
        protected SDPriceMovementIndicatorControl mktPriceMovementIndicator = new SDPriceMovementIndicatorControl();
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public MRFQSalesRateControl()
        {
            // Star widths share the space in proportion, so these columns get 0.25 : 0.18 : 0.25
            // of what remains after fixed-size columns.
            this.col2.Width = new GridLength(0.25, GridUnitType.Star);
            this.col3.Width = new GridLength(0.18, GridUnitType.Star);
            this.col4.Width = new GridLength(0.25, GridUnitType.Star);

            // A star height makes the market rate row take up the leftover vertical space.
            this.rowMarketRate.Height = new GridLength(1, GridUnitType.Star);

            mktPriceMovementIndicator.IndicatorHorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            // Assigning the indicator as Content is what puts it into the visual tree.
            this.marketOfferPriceMovementCtrlContainer.Content = this.mktPriceMovementIndicator;
            mktPriceMovementIndicator.SetPriceMovementIndicator(PriceMovementIndicators.None);

            this.tbSalesRate.Text = MessageDisplayUtils.Instance.GetDisplayText("DEALER_RATE_PROPER_CASE");
        }
        #endregion

        /// <summary>
        /// Updates the uI.
        /// </summary>
        /// <param name="RequestObj">The request obj.</param>
        /// <param name="IsBid">if set to <c>true</c> [is bid].</param>
        internal void UpdateUI(ManualRFQRequest RequestObj, bool IsBid)
        {
            // A null request returns at once, so that side keeps whatever it showed before.
            if (RequestObj == null)
            {
                return;
            }

            //Cover the senario where Dealer has not yet provide MRFQRate
            MRFQRateEx MrfqRate = IsBid ? RequestObj.BuyRate : RequestObj.SellRate;
            // The side the customer requested is blanked on the matching panel. With RequestedSide
            // Sell, the offer call gets null and only the bid shows BuyRate; with Buy, the bid
            // call gets null and only the offer shows SellRate. Any other side value keeps both
            // rates.
            if (RequestObj.RequestedSide == RFSTradeSides.Sell && !IsBid)
            {
                MrfqRate = null;
            }
            else if (RequestObj.RequestedSide == RFSTradeSides.Buy)
            {
                if (IsBid)
                    MrfqRate = null;
            }

            // These defaults are what a side shows when it has no rate: "--" for the main parts
            // and empty fractional pips, the same values ClearPrice uses.
            string MktBigFigure = "--";
            string MktPips = "--";
            string MktFractionalPips = string.Empty;
            string spotBigFigure = "--";
            string spotPips = "--";
            string spotFractionalPips = string.Empty;
            string fwdPoints = "--";
            string nlsBigFigure = "--";
            string nlsPips = "--";
            string nlsFractionalPips = string.Empty;
            decimal AllInRate = 0.0m;
            PriceMovementIndicators priceMovementIndicator = PriceMovementIndicators.None;

            if (MrfqRate != null)
            {
                MktBigFigure = MrfqRate.DisplayMarketRateCompnents.BigFigure;
                MktPips = MrfqRate.DisplayMarketRateCompnents.Pips;
                MktFractionalPips = MrfqRate.DisplayMarketRateCompnents.FractionalPips;
                spotBigFigure = MrfqRate.DisplaySpotRateCompnents.BigFigure;
                spotPips = MrfqRate.DisplaySpotRateCompnents.Pips;
                spotFractionalPips = MrfqRate.DisplaySpotRateCompnents.FractionalPips;

                // For a Spot trade the all-in fields repeat the spot rate and forward points stay
                // "--"; other trade types take the near-leg forward rate and points.
                if (RequestObj.TradeType == TradeTypes.Spot)
                {
                    AllInRate = MrfqRate.DisplaySpotRateCompnents.Rate;
                    nlsBigFigure = spotBigFigure;
                    nlsPips = spotPips;
                    nlsFractionalPips = spotFractionalPips;
                }
                else
                {
                    fwdPoints = MrfqRate.NearLegDetails.DisplayFwdPoints;
                    AllInRate = MrfqRate.NearLegDetails.DisplayFwdRateCompnents.Rate;
                    nlsBigFigure = MrfqRate.NearLegDetails.DisplayFwdRateCompnents.BigFigure;
                    nlsPips = MrfqRate.NearLegDetails.DisplayFwdRateCompnents.Pips;
                    nlsFractionalPips = MrfqRate.NearLegDetails.DisplayFwdRateCompnents.FractionalPips;
                }
            }

            // Each element is picked by IsBid, so one method body writes either panel.
            Run RunMktRateBigFigure = IsBid ? txtBlockBidMarketRateBigFigure : txtBlockOfferMarketRateBigFigure;
            Run RunMktRatePips = IsBid ? txtBlockBidMarketRatePips : txtBlockOfferMarketRatePips;
            Run RunMktRateFractionalPips = IsBid ? txtBlockBidMarketRateFractionalPips : txtBlockOfferMarketRateFractionalPips;
            Run RunSpotRateBigFigure = IsBid ? txtBlockBidSpotRateBigFigure : txtBlockOfferSpotRateBigFigure;
            Run RunSpotRatePips = IsBid ? txtBlockBidSpotRatePips : txtBlockOfferSpotRatePips;
            Run RunSpotRateFractionalPips = IsBid ? txtBlockBidSpotRateFractionalPips : txtBlockOfferSpotRateFractionalPips;
            TextBlock TextBlockFwdPoints = IsBid ? txtBlockBidNearLegPoints : txtBlockOfferNearLegPoints;
            TextBlock TextBlockAllInRate = IsBid ? txtBlockBidAllInRate : txtBlockOfferAllInRate;
            Run RunAllInRateBigFigure = IsBid ? txtBlockBidAllInRateBigFigure : txtBlockOfferAllInRateBigFigure;
            Run RunAllInRatePips = IsBid ? txtBlockBidAllInRatePips : txtBlockOfferAllInRatePips;
            Run RunAllInRateFractionalPips = IsBid ? txtBlockBidAllInRateFractionalPips : txtBlockOfferAllInRateFractionalPips;
            SDPriceMovementIndicatorControl PriceMovementIndicatorControl = IsBid ? bidPriceMovementIndicator : offerPriceMovementIndicator;

            RunMktRateBigFigure.Text = MktBigFigure;
            RunMktRatePips.Text = MktPips;
            RunMktRateFractionalPips.Text = MktFractionalPips;

            RunSpotRateBigFigure.Text = spotBigFigure;
            RunSpotRatePips.Text = spotPips;
            RunSpotRateFractionalPips.Text = spotFractionalPips;
            TextBlockFwdPoints.Text = fwdPoints;

            // The Tag holds the decimal rate that GetSalesDealerAllInRate casts back to decimal,
            // so it must stay a boxed decimal or that cast throws.
            TextBlockAllInRate.Tag = AllInRate;
            RunAllInRateBigFigure.Text = nlsBigFigure;
            RunAllInRatePips.Text = nlsPips;
            RunAllInRateFractionalPips.Text = nlsFractionalPips;

            // priceMovementIndicator is never changed above, so this always puts the side's
            // indicator back to None.
            PriceMovementIndicatorControl.SetPriceMovementIndicator(priceMovementIndicator);
        }
    }
}

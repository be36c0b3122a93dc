#region Namespaces

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using BrameVan.Common.Data;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GridAPI;
#endregion

namespace PrineLia
{
    /// <summary>
    /// Interaction logic for SalesRateControl.xaml
    /// </summary>
    public partial class SalesRateControl : UserControl
    {
        #region Variables & Properties

        /// <summary>
        /// Rate pip strings are split at this length: the first two characters are shown as the
        /// large bold pips and any remainder as fractional pips. Example: "456" shows as pips "45"
        /// and fractional "6"; "45" has no fractional part.
        /// </summary>
        private const int pipsLength = 2;
        /// <summary>
        /// One indicator instance per side. The layout methods move this same instance between the
        /// spot and all-in containers, so only one container holds it at a time.
        /// </summary>
        protected SDPriceMovementIndicatorControl bidPriceMovementIndicator = new SDPriceMovementIndicatorControl();
        protected SDPriceMovementIndicatorControl offerPriceMovementIndicator = new SDPriceMovementIndicatorControl();
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public SalesRateControl()
        {
            // Initialize subscribes to named elements, so it must run after InitializeComponent
            // has created them.
            this.InitializeComponent();
            this.Initialize();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the spot movement control layout.
        /// </summary>
        public void UpdateSpotLayout()
        {
            //hide unwanted controls
            viewBoxBidNearLegPointsLabel.Visibility = System.Windows.Visibility.Collapsed;
            // In spot layout only the spot row and the spread stay visible.
            viewBoxBidNearLegPoints.Visibility = System.Windows.Visibility.Collapsed;
            viewBoxBidAllInRateLabel.Visibility = System.Windows.Visibility.Collapsed;
            viewBoxBidAllInRate.Visibility = System.Windows.Visibility.Collapsed;
            viewBoxOfferNearLegPointsLabel.Visibility = System.Windows.Visibility.Collapsed;
            viewBoxOfferNearLegPoints.Visibility = System.Windows.Visibility.Collapsed;
            viewBoxOfferAllInRateLabel.Visibility = System.Windows.Visibility.Collapsed;
            viewBoxOfferAllInRate.Visibility = System.Windows.Visibility.Collapsed;
            
            //layout bid "Spot" rate at the middle row
            Grid.SetRow(viewBoxBidNearLegSpotLabel, 1);
            // The spot rows move to the middle row so the single rate sits centred among the three
            // rows.
            Grid.SetRow(viewBoxBidNearLegSpotRate, 1);

            //layout offer "Spot" rate at the middle row
            Grid.SetRow(viewBoxOfferNearLegSpotLabel, 1);
            Grid.SetRow(viewBoxOfferNearLegSpotRate, 1);

            //layout spot spread at the first row
            Grid.SetRow(viewBoxSpread, 0);
            // The spread caption goes above the spot row and the spread value beside it.
            Grid.SetRow(viewBoxAllInSpread, 1);

            //remove right movement indicator container from the layout. 
            //It will be assigned to spot movement indicator container as currently single movement indicator showing for 
            //Spot and OutRight rates - indication will be shown based on last rate beat by dealer whether Spot / OutRight rates.
            this.outRightBidPriceMovementCtrlContainer.Content = null;

            //add movement indicator for Spot Bid Rate
            this.spotBidPriceMovementCtrlContainer.Content = this.bidPriceMovementIndicator;

            //remove movement indicator for OutRight Offer Rate
            this.outRightOfferPriceMovementCtrlContainer.Content = null;

            //add movement indicator for Spot Ofer Rate
            this.spotOfferPriceMovementCtrlContainer.Content = this.offerPriceMovementIndicator;
        }

        /// <summary>
        /// Updates the non spot movement control layout.
        /// </summary>
        public void UpdateNonSpotLayout()
        {
            //show all controls
            viewBoxBidNearLegPointsLabel.Visibility = System.Windows.Visibility.Visible;
            // These reverse every visibility change made by UpdateSpotLayout, so the two layouts
            // can be switched back and forth on the same instance.
            viewBoxBidNearLegPoints.Visibility = System.Windows.Visibility.Visible;
            viewBoxBidAllInRateLabel.Visibility = System.Windows.Visibility.Visible;
            viewBoxBidAllInRate.Visibility = System.Windows.Visibility.Visible;
            viewBoxOfferNearLegPointsLabel.Visibility = System.Windows.Visibility.Visible;
            viewBoxOfferNearLegPoints.Visibility = System.Windows.Visibility.Visible;
            viewBoxOfferAllInRateLabel.Visibility = System.Windows.Visibility.Visible;
            viewBoxOfferAllInRate.Visibility = System.Windows.Visibility.Visible;
            
            //layout bid "Spot" rate at the top row
            Grid.SetRow(viewBoxBidNearLegSpotLabel, 0);
            // The spot rate goes back to the top row, above points and all-in.
            Grid.SetRow(viewBoxBidNearLegSpotRate, 0);

            //layout offer "Spot" rate at the top row
            Grid.SetRow(viewBoxOfferNearLegSpotLabel, 0);
            Grid.SetRow(viewBoxOfferNearLegSpotRate, 0);

            //hide movement indicator for Spot Bid Rate
            this.spotBidPriceMovementCtrlContainer.Content = null;

            //add movement indicator for OutRight Bid Rate
            this.outRightBidPriceMovementCtrlContainer.Content = this.bidPriceMovementIndicator;

            //hide movement indicator for Spot Ofer Rate
            this.spotOfferPriceMovementCtrlContainer.Content = null;

            //add movement indicator for OutRight Offer Rate
            this.outRightOfferPriceMovementCtrlContainer.Content = this.offerPriceMovementIndicator;

            //layout spread below the spot rate
            Grid.SetRow(viewBoxSpread, 1);
            // The caption sits in the points row and the value beside the all-in rate it measures.
            Grid.SetRow(viewBoxAllInSpread, 2);
        }

        /// <summary>
        /// Clears the price.
        /// </summary>
        public void ClearPrice()
        {
            //Bid
            this.txtBlockBidSpotRateBigFigure.Text = "--";
            this.txtBlockBidSpotRatePips.Text = "--";
            this.txtBlockBidSpotRateFractionalPips.Text = string.Empty;
            this.txtBlockBidNearLegPoints.Text = "--";

            this.txtBlockBidAllInRateBigFigure.Text = "--";
            this.txtBlockBidAllInRatePips.Text = "--";
            this.txtBlockBidAllInRateFractionalPips.Text = string.Empty;

            //Offer
            this.txtBlockOfferSpotRateBigFigure.Text = "--";
            this.txtBlockOfferSpotRatePips.Text = "--";
            this.txtBlockOfferSpotRateFractionalPips.Text = string.Empty;
            this.txtBlockOfferNearLegPoints.Text = "--";

            this.txtBlockOfferAllInRateBigFigure.Text = "--";
            this.txtBlockOfferAllInRatePips.Text = "--";
            this.txtBlockOfferAllInRateFractionalPips.Text = string.Empty;

            //AllIn spread
            txtBlockAllInSpread.Text = "--";

            //Bid
            this.bidPriceMovementIndicator.SetPriceMovementIndicator(PriceMovementIndicators.None);

            //Offer
            this.offerPriceMovementIndicator.SetPriceMovementIndicator(PriceMovementIndicators.None);

            // The Tag holds the numeric all-in rate that GetSalesDealerAllInRate reads. Resetting
            // it to a boxed decimal keeps that cast valid, and zero means no price.
            this.txtBlockBidAllInRate.Tag = 0.0m;
            this.txtBlockOfferAllInRate.Tag = 0.0m;
        }

        /// <summary>
        /// Updates the sales dealer UI.
        /// </summary>
        /// <param name="DataSrcRateObj">The data source rate obj.</param>
        /// <param name="IsBid">if set to <c>true</c> [is bid].</param>
        public void UpdateSalesDealerUI(DataSrcRate DataSrcRateObj, bool IsBid)
        {
            // These defaults are the same placeholders ClearPrice uses. A null rate therefore
            // blanks this side and sets its indicator to None.
            string BigFigure = "--";
            string Pips = "--";
            string FractionalPips = string.Empty;
            string AllInRateBigFigure = "--";
            string AllInRatePips = "--";
            string AllInRateFractionalPips = string.Empty;
            string FwdPoints = "--";
            decimal AllInRate = 0.0m;
            PriceMovementIndicators priceMovementIndicator = PriceMovementIndicators.None;

            if (DataSrcRateObj != null)
            {
                BigFigure = DataSrcRateObj.DisplaySDSpotRateBigfigure;
                Pips = DataSrcRateObj.DisplaySDSpotRatePips;
                FractionalPips = string.Empty;
                // Only the pip strings are split; the big figure is shown unchanged.
                if (Pips.Length > SalesRateControl.pipsLength)
                {
                    FractionalPips = Pips.Substring(SalesRateControl.pipsLength, Pips.Length - SalesRateControl.pipsLength);
                    Pips = Pips.Substring(0, SalesRateControl.pipsLength);
                }

                FwdPoints = DataSrcRateObj.DisplaySDForwardPoints;
                AllInRate = DataSrcRateObj.SalesDealerRate;
                AllInRateBigFigure = DataSrcRateObj.DisplaySDRateBigfigure;
                AllInRatePips = DataSrcRateObj.DisplaySDRatePips;
                AllInRateFractionalPips = string.Empty;
                if (AllInRatePips.Length > SalesRateControl.pipsLength)
                {
                    AllInRateFractionalPips = AllInRatePips.Substring(SalesRateControl.pipsLength, AllInRatePips.Length - SalesRateControl.pipsLength);
                    AllInRatePips = AllInRatePips.Substring(0, SalesRateControl.pipsLength);
                }

                // Only the sign of PriceMovementIndicator matters. Zero leaves the indicator at
                // None.
                if (DataSrcRateObj.PriceMovementIndicator > 0)
                {
                    priceMovementIndicator = PriceMovementIndicators.Up;
                }
                else if (DataSrcRateObj.PriceMovementIndicator < 0)
                {
                    priceMovementIndicator = PriceMovementIndicators.Down;
                }
            }
            
            // Every target is chosen by side, so one call updates only the bid or only the offer
            // and leaves the other side as it was.
            Run RunSpotRateBigFigure = IsBid ? txtBlockBidSpotRateBigFigure : txtBlockOfferSpotRateBigFigure;
            Run RunSpotRatePips = IsBid ? txtBlockBidSpotRatePips : txtBlockOfferSpotRatePips;
            Run RunSpotRateFractionalPips = IsBid ? txtBlockBidSpotRateFractionalPips : txtBlockOfferSpotRateFractionalPips;
            TextBlock TextBlockFwdPoints = IsBid ? txtBlockBidNearLegPoints : txtBlockOfferNearLegPoints;
            TextBlock TextBlockAllInRate = IsBid ? txtBlockBidAllInRate : txtBlockOfferAllInRate;
            Run RunAllInRateBigFigure = IsBid ? txtBlockBidAllInRateBigFigure : txtBlockOfferAllInRateBigFigure;
            Run RunAllInRatePips = IsBid ? txtBlockBidAllInRatePips : txtBlockOfferAllInRatePips;
            Run RunAllInRateFractionalPips = IsBid ? txtBlockBidAllInRateFractionalPips : txtBlockOfferAllInRateFractionalPips;
            SDPriceMovementIndicatorControl PriceMovementIndicatorControl = IsBid ? bidPriceMovementIndicator : offerPriceMovementIndicator;

            RunSpotRateBigFigure.Text = BigFigure;
            RunSpotRatePips.Text = Pips;
            RunSpotRateFractionalPips.Text = FractionalPips;
            TextBlockFwdPoints.Text = FwdPoints;

            // The Tag must hold a decimal because GetSalesDealerAllInRate unboxes it directly.
            TextBlockAllInRate.Tag = AllInRate;
            RunAllInRateBigFigure.Text = AllInRateBigFigure;
            RunAllInRatePips.Text = AllInRatePips;
            RunAllInRateFractionalPips.Text = AllInRateFractionalPips;
            PriceMovementIndicatorControl.SetPriceMovementIndicator(priceMovementIndicator);
        }

        /// <summary>
        /// Gets the allin rate.
        /// </summary>
        /// <returns></returns>
        public decimal GetSalesDealerAllInRate(bool IsBid)
        {
            decimal allInRate = 0.0m;
            TextBlock textBlockAllInRate = IsBid ? txtBlockBidAllInRate : txtBlockOfferAllInRate;

            // A Tag that was never set returns 0. Any non-null Tag must be a boxed decimal, or
            // this cast throws.
            if (textBlockAllInRate.Tag != null)
            {
                allInRate = (decimal)textBlockAllInRate.Tag;
            }

            return allInRate;
        }

        /// <summary>
        /// Updates the spread.
        /// </summary>
        /// <param name="Spread">The spread.</param>
        public void UpdateSpread(string Spread)
        {
            this.txtBlockAllInSpread.Text = Spread;
        }

        /// <summary>
        /// Determines whether this instance has allin rate.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance has allin rate; otherwise, <c>false</c>.
        /// </returns>
        public bool HasAllInRate()
        {
            // A side counts as priced once its big figure differs from the "--" placeholder, so
            // either side having a price returns true.
            return (txtBlockBidAllInRateBigFigure.Text != "--" || txtBlockOfferAllInRateBigFigure.Text != "--");
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // Only the offer all-in block is watched. Its width changes drive the widths of the
            // other offer blocks.
            this.txtBlockOfferAllInRate.SizeChanged += new SizeChangedEventHandler(OnSalesAllInOfferRateTextBlockSizeChanged);
            bidPriceMovementIndicator.IndicatorHorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            offerPriceMovementIndicator.IndicatorHorizontalAlignment = System.Windows.HorizontalAlignment.Left;
        }

        /// <summary>
        /// Called when [sales all in offer rate  text block size changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.SizeChangedEventArgs"/> instance containing the event data.</param>
        private void OnSalesAllInOfferRateTextBlockSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // All offer text blocks take the wider of the all-in and spot widths, so the offer
            // column stays left-aligned as one block. Assigning Width can fire this handler again;
            // once the widths match it settles on the same value.
            if (txtBlockOfferAllInRate.ActualWidth >= txtBlockSalesSpotRateOffer.ActualWidth)
            {
                txtBlockSalesMarketRateOffer.Width = txtBlockSalesSpotRateOffer.Width = txtBlockOfferNearLegPoints.Width = txtBlockOfferAllInRate.Width = txtBlockOfferAllInRate.ActualWidth;
            }
            else
            {
                txtBlockSalesMarketRateOffer.Width = txtBlockOfferAllInRate.Width = txtBlockOfferNearLegPoints.Width = txtBlockSalesSpotRateOffer.Width = txtBlockSalesSpotRateOffer.ActualWidth;
            }
        }
        #endregion
    }
}

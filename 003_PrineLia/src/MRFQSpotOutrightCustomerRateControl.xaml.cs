/*
 * Drives the manual RFQ pricing panel for spot and outright trades. UpdateUI stores the incoming
 * ManualRFQRequest and pushes its bid and offer spot rates, forward points, mid values and
 * settlement text into the entry controls. UpdatePriceProvisionSpreadsFromUI does the reverse: it
 * writes the dealer's edited values back into that same stored request, as spreads against the
 * request's base rates. The stored request is the state both directions share, so UpdateUI has to
 * run first; until it does, the read-back returns without effect. A notes panel slides open and
 * closed through two storyboards built in the constructor, and their completion handlers also
 * toggle two lock grids.
 */
namespace PrineLia
{
    using PrineLia.UI;
    using BrameVan.Portable.Finance;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.GridAPI;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Interaction logic for MRFQSpotOutrightCustomerRateControl.xaml
    /// </summary>
    public class MRFQSpotOutrightCustomerRateControl : SpotOutrightCustomerRateControl
    {
         #region Constants

        /// <summary>
        /// Target size of the open notes panel, in WPF device-independent units; the show and hide
        /// storyboards animate between zero and these values.
        /// </summary>
        private const double ORDER_NOTES_PANEL_HEIGHT = 200;
        private const double ORDER_NOTES_PANEL_WIDTH = 300;
        /// <summary>
        /// Duration of each slide animation in milliseconds.
        /// </summary>
        private const int ORDER_NOTES_PANEL_TOGGLE_DELAY = 300;
        //To display rate increments in steps of 0.1 pip as diagnosed by validation team
        private const double RATE_INCREMENT_OFFSET = 0.1; 
        /// <summary>
        /// Used as the SmallChange of both points up-down boxes, so one arrow step moves the
        /// forward points by 0.01.
        /// </summary>
        private const double FWD_POINTS_INCREMENT_OFFSET = 0.01;
        /// <summary>
        /// Decimal places shown in the points up-down boxes and the points skew/spread control.
        /// </summary>
        private const int FWD_POINTS_DISPLAY_PRECISION = 2;
         #endregion // Constants

        #region Private Members
        /// <summary>
        /// The request last passed to UpdateUI. The read-back methods write the dealer's edits into
        /// this same object, and UpdatePriceProvisionSpreadsFromUI and GetFinalMidPrice return
        /// early while it is null.
        /// </summary>
        private ManualRFQRequest requestObj;

        /// <summary>
        /// Both storyboards are built once in InitializeAdditionalNotesCtrlAnimation and always run
        /// against notesControlContainer.
        /// </summary>
        private Storyboard storyBoardToShowAdditionalNotesCtrl;
        private Storyboard storyBoardToHideAdditionalNotesCtrl;
        #endregion // Private Members

        #region C'Tor
        public MRFQSpotOutrightCustomerRateControl()
        {
            // Layout, step sizes and the two notes storyboards are set up first, so the notes
            // button handler and DisableControl find their storyboards already built.
            InitializeManualPricer();

            ClearPrice();

            // Restricts the quote validity box to digits and editing keys; see
            // OnQuoteValidityPreviewKeyDown.
            txtQuoteValidity.PreviewKeyDown += OnQuoteValidityPreviewKeyDown;
            //Hide Remember check box of Notes control 
            NotesControl.checkBoxRember.Visibility = Visibility.Collapsed;
        }
        #endregion // C'Tor

        #region Public Methods
        public void InitializePostLogin(ManualRFQRequest ManualRequestObj)
        {
            // Hiding the box also means UpdatePriceProvisionSpreadsFromUI leaves QuoteValidity on
            // the request untouched, because that method reads the box only while it is visible.
            if (!ManualRequestObj.IsQuoteValidityEnabled)
            {
                labelQuoteValidity.Visibility = Visibility.Collapsed;
                txtQuoteValidity.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// This function is called just after the click on price button from order ticket
        /// Current UI spread value is read from the UI and updated in the price request.
        /// </summary>
        public void UpdatePriceProvisionSpreadsFromUI()
        {
            if (requestObj == null)
            {
                return;
            }

            // A two-way request updates both sides. A one-way request updates only the bid side
            // for BUY and the offer side for any other side value.
            if (requestObj.RequestedSide == RFSTradeSides.TWOWAY)
            {
                UpdatePriceProvisionSpreadsFromUI(true);
                UpdatePriceProvisionSpreadsFromUI(false);
            }
            else
            {
                bool isBid = requestObj.RequestedSide == RFSTradeSides.BUY;
                UpdatePriceProvisionSpreadsFromUI(isBid);
            }

            if (txtQuoteValidity.Visibility == Visibility.Visible)
            {
                // Text that fails the integer check clears QuoteValidity to an empty string rather
                // than keeping the earlier value; valid text is stored trimmed.
                if (UI.RFSUtils.IsValidInteger(txtQuoteValidity.Text))
                {
                    requestObj.QuoteValidity = txtQuoteValidity.Text.Trim();
                }
                else
                {
                    requestObj.QuoteValidity = string.Empty;
                }
            }
            // The notes text is copied as typed, and the sales mid rate is taken from the mid
            // price entry box.
            requestObj.SettlementInst = this.NotesControl.textBoxOrderNotes.Text;
            requestObj.MidRateNear = peMidPrice.GetPrice();
        }

        /// <summary>
        /// Each side updates its spot rate and then its points. The mids are computed only after
        /// both sides are in place, because they need the buy and sell rates together. Each side
        /// update returns early while prices are frozen or the matching skew/spread control is
        /// overridden, so dealer edits survive incoming rates.
        /// </summary>
        public void UpdateUI(ManualRFQRequest RequestObj)
        {
            requestObj = RequestObj;

            //Update Spot prices
            UpdateCustomerSpotRateUI(RequestObj, true);
            UpdateCustomerPointsUI(RequestObj.BuyRate, true);

            UpdateCustomerSpotRateUI(RequestObj, false);
            UpdateCustomerPointsUI(RequestObj.SellRate, false);

            CalculateSpotMidRate(RequestObj.BuyRate, RequestObj.SellRate);

            CalculateMidPoints(RequestObj.BuyRate, RequestObj.SellRate);

            //update buttons and other states
            UpdateControlStateOnRateUpdate();

            //Update Front office Settlement instruction
            UpdateSettlementInst();
        }

        /// <summary>
        /// Update Settlement instruction with empty string for Manual RFQ
        /// Because there will not be any free text other than for RFQ Sent and Rejected cases.
        /// For these 2 cases, this text will be udpated in POSTRFQ FreeText.
        /// While Processing POstRFq FreeText, we will anyway update Settlement insutrction.
        /// If this is not done, bid/ask will be wrongly displayed for Manual RFQ
        /// </summary>
        public void UpdateSettlementInst()
        {
            // Calls from a non-UI thread are re-queued on the dispatcher, and the return stops the
            // text box from being touched off-thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(UpdateSettlementInst), null);
                return;
            }
            string statusStr = string.Empty;
            // A null or empty instruction leaves the notes box empty, so text from an earlier
            // request never stays on screen.
            if (!string.IsNullOrEmpty(requestObj.SettlementInst))
            {
                statusStr = requestObj.SettlementInst;
            }

            this.NotesControl.textBoxOrderNotes.Text = statusStr;
        }

        public void UpdateCustomerPointsUI(MRFQRateEx MRFQRateObj, bool isBid)
        {
            // Incoming points are ignored while prices are frozen or the dealer has overridden the
            // points spread, so the typed value is kept.
            if (freezeCustomerRateUpdate || pointsSkewSpreadControl.IsValueOverrriden)
            {
                return;
            }

            double? fwdPoints = null;
            // A missing rate or missing spreaded points sets the box to null, which clears it
            // rather than showing zero.
            if (MRFQRateObj != null
                && MRFQRateObj.NearLegDetails.SpreadedFwdPoints != null)
            {
                fwdPoints = (double)MRFQRateObj.NearLegDetails.SpreadedFwdPoints;
            }

            FXNumbericUpDownControl upDownPriceProvisionControl = isBid ? upDownCustRateBidPoints : upDownCustRateOfferPoints;
            upDownPriceProvisionControl.Value = fwdPoints;
        }

        public void UpdateCustomerSpotRateUI(ManualRFQRequest ManualRequestObj, bool isBid)
        {
            if (ManualRequestObj == null)
            {
                return;
            }
            if (freezeCustomerRateUpdate || spotRateSkewSpreadControl.IsValueOverrriden)
            {
                return;
            }

            // The bid side reads BuyRate and the offer side reads SellRate.
            MRFQRateEx MRFQRateObj = isBid ? ManualRequestObj.BuyRate : ManualRequestObj.SellRate;
            // Both displays fall back to "--" when the rate is missing or the trade type is
            // neither SPOT nor OUTRIGHT.
            string spotRateUI = "--";
            string finalPriceUI = "--";
            if (MRFQRateObj != null)
            {
                // For spot, the spot and final boxes show the same spreaded spot rate; for
                // outright, the final box shows the near-leg spreaded forward rate instead.
                if (ManualRequestObj.TradeType == TradeTypes.SPOT)
                {
                    //In case Buy on price for side 'T' shall have offset points for call side
                    spotRateUI = finalPriceUI = MRFQRateObj.DisplaySpreadedSpotRate;
                }
                else if (ManualRequestObj.TradeType == TradeTypes.OUTRIGHT)
                {
                    spotRateUI = MRFQRateObj.DisplaySpreadedSpotRate;
                    finalPriceUI = MRFQRateObj.NearLegDetails.DisplaySpreadedFwdRate;
                }
            }

            //This special handling is done because of given size is NULL for auto quote engine in the back end. so we return <--> in the rate. hence I am converting it to --
            if (spotRateUI.Contains("--"))
            {
                spotRateUI = "--";
            }
            if (finalPriceUI.Contains("--"))
            {
                finalPriceUI = "--";
            }

            FXSDPriceEntryControl customerSpotControl = isBid ? peBidSpotRate : peOfferSpotRate;
            FXSDPriceEntryControl finalPriceControl = isBid ? peFinalBidPrice : peFinalOfferPrice;


            customerSpotControl.UpdatePrice(spotRateUI);
            finalPriceControl.UpdatePrice(finalPriceUI);
        }

        /// <summary>
        /// Returns a mid only for a two-way request with both final prices nonzero; otherwise it
        /// returns 0. Example: bid 1.1000 and offer 1.1004 give (1.1004 + 1.1000) / 2 = 1.1002.
        /// </summary>
        public decimal GetFinalMidPrice()
        {
            if (requestObj == null)
            {
                return 0;
            }
            if (requestObj.RequestedSide != RFSTradeSides.TWOWAY)
            {
                return 0;
            }

            decimal bidPrice = peFinalBidPrice.GetPrice();
            decimal offerPrice = peFinalOfferPrice.GetPrice();

            if(bidPrice == 0 || offerPrice == 0)
            {
                return 0;
            }

            decimal midPrice = (offerPrice + bidPrice) / 2;

            return midPrice;
        }

        public void DisableControl()
        {
            // The hide animation runs only when the panel is open. Its explicit From values would
            // otherwise make a closed panel flash to full size before shrinking.
            if (notesControlContainer.Width != 0 && notesControlContainer.Height != 0)
            {
                storyBoardToHideAdditionalNotesCtrl.Begin(notesControlContainer);
            }
            this.IsEnabled = false;
        }
        /// <summary>
        /// Price entry control for Near Mid Rate outright is intialized with FX Rateb Basis only when we receive export file
        /// FX Rate Basis are now not available only from logon response
        /// </summary>
        /// <param name="FxRateBasisObj"></param>
        public override void UpdatePriceEntryControlQuoteConvention(FXRateBasis FxRateBasisObj)
        {
            base.UpdatePriceEntryControlQuoteConvention(FxRateBasisObj);
            // The mid box uses the forward rate precision and, as its points precision, the sum of
            // the spot and forward points precisions. For example, 4 and 2 give 6.
            peMidPrice.InitializeQuoteConvention(FxRateBasisObj.GetForwardRatePrecision(),
                                                 FxRateBasisObj.SpotPointsPrecision + FxRateBasisObj.ForwardPointsPrecision,
                                                 FxRateBasisObj.PipsFactor);
        }

        public override void ApplyTheme()
        {
            base.ApplyTheme();
            peMidPrice.ApplyTheme();
        }

        public override void UpdateSpotLayout()
        {
            base.UpdateSpotLayout();
            // In spot layout the mid label and the sales mid box move to rows 4 and 5.
            Grid.SetRow(viewBoxMidRateLabel, 4);
            Grid.SetRow(viewBoxSalesMidRate, 5);
        }


        #endregion

        #region Public Properties
        /// <summary>
        /// Set by the owning window. Both storyboard completion handlers change its visibility, so
        /// it must be assigned before the notes panel is toggled.
        /// </summary>
        public Grid GridMPLockPanel { get; set; }
        #endregion

        #region Private / Protected methods

        protected override void UpdateFreezeButtonState()
        {
            base.UpdateFreezeButtonState();

            // Freeze, reset and the freeze border are hidden whatever state the base class chose.
            btnFreeze.Visibility = Visibility.Collapsed;
            btnReset.Visibility = Visibility.Collapsed;
            borderPriceFreeze.Visibility = Visibility.Collapsed;
        }

        protected override void UpdateControlStateOnRateUpdate()
        {
            base.UpdateControlStateOnRateUpdate();

        }

        /// <summary>
        /// Returns the spreaded near-leg forward points, or 0 when the object is not an MRFQRateEx
        /// or the points are null.
        /// </summary>
        protected override decimal GetForwardPoints(object DataSrcRateObj)
        {
            decimal Points = 0;
            MRFQRateEx customerRateObj = DataSrcRateObj as MRFQRateEx;
            if (customerRateObj != null)
            {
                Points = customerRateObj.NearLegDetails.SpreadedFwdPoints ?? 0;
            }
            return Points;
        }

        protected override decimal GetSpotRate(object DataSrcRateObj)
        {
            // Returns the spreaded spot rate, or 0 when the object is not an MRFQRateEx or has no
            // spreaded spot rate.
            decimal SpotRate = 0;
            MRFQRateEx MRFQRateObj = DataSrcRateObj as MRFQRateEx;
            if (MRFQRateObj != null && MRFQRateObj.SpreadedSpotRate != null)
            {
                SpotRate = (decimal)MRFQRateObj.SpreadedSpotRate;
            }
            return SpotRate;
        }

        /// <summary>
        /// After loading order notes control, we compute its location on order ticket
        /// Based on that we update the margin of Grid containing this control. 
        /// Only the right margin gets updated with the margin which is padded by Order ticket window size
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Point notesCtrlStartingPoint = new Point(0, 0);
            notesCtrlStartingPoint = borderNotesPlaceHolder.TranslatePoint(notesCtrlStartingPoint, this);
            // Aligns the right edge of gridNotes with the placeholder's right edge. Example: a
            // control 600 wide with the placeholder at x = 350 and 200 wide gives a right margin
            // of 600 − 550 = 50.
            double rightMarginToBeProvided = this.ActualWidth - (notesCtrlStartingPoint.X + borderNotesPlaceHolder.Width);
            gridNotes.Margin = new Thickness(0, 0, rightMarginToBeProvided, 2);
        }

        private void OnQuoteValidityPreviewKeyDown(object sender, KeyEventArgs e)
        {
            bool allow = false;
            if (e.Key == Key.Back ||
                e.Key == Key.Tab ||
                e.Key == Key.End ||
                e.Key == Key.Home ||
                e.Key == Key.Left ||
                e.Key == Key.Right ||
                e.Key == Key.Delete)
            {
                allow = true;
            }
            else
            {
                // Digits from the top row or the numeric keypad are accepted unless Shift alone is
                // held, which turns the top-row digits into symbols.
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                {
                    // Digit keys
                    if ((e.Key >= Key.D0 && e.Key <= Key.D9) ||
                        (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                    {
                        allow = true;
                    }
                }
            }
            // Setting Handled stops every key not allowed above from reaching the text box.
            e.Handled = !allow;

        }

        /// <summary>
        /// On clicking the additional notes button, sliding window event will be triggered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAdditionalNotesClicked(object sender, RoutedEventArgs e)
        {
            // Opens the panel when it is fully closed and closes it when both sizes are nonzero,
            // which includes partway through the opening animation. A state with only one size
            // zero is ignored.
            if (notesControlContainer.Width == 0 && notesControlContainer.Height == 0)
            {
                storyBoardToShowAdditionalNotesCtrl.Begin(notesControlContainer);
            }
            else if (notesControlContainer.Width != 0 && notesControlContainer.Height != 0)
            {
                storyBoardToHideAdditionalNotesCtrl.Begin(notesControlContainer);
            }
        }

      
        #endregion

        #region Manual pricer animation methods

        private void InitializeManualPricer()
        {
            //Initialize column widths for manual pricer UI
            col2.Width = new GridLength(0.24, GridUnitType.Star);
            // Star widths are relative, so col3 gets 0.2 / 0.68 of the width shared by these three
            // columns.
            col3.Width = new GridLength(0.2, GridUnitType.Star);
            col4.Width = new GridLength(0.24, GridUnitType.Star);

            //Make Mid price related Grids visible
            gridLasRowMP.Visibility = Visibility.Visible;
            gridNotes.Visibility = Visibility.Visible;

            //Make Last row of Portrait pricer, point pricer & near mid rate as collapsed
            gridLasRow.Visibility = Visibility.Collapsed;
            viewBoxBtnSell.Visibility = Visibility.Collapsed;
            viewBoxBtnBuy.Visibility = Visibility.Collapsed;
            viewBoxBtnFreeze.Visibility = Visibility.Collapsed;
            viewBoxNtgDone.Visibility = Visibility.Collapsed;

            //Remove Mid rate price entry box
            viewBoxMidRate.Visibility = Visibility.Collapsed;
            viewBoxMidRateLabel.Visibility = Visibility.Visible;
            viewBoxSalesMidRate.Visibility = Visibility.Visible;

            //Update the position of Sales velocity price entry
            Grid.SetRow(viewBoxMidRate, 7);

            //Make Price provisioning controls at the center, otherwise they come at the bottom of Price entry box
            viewBoxBtnFreeze.VerticalAlignment = VerticalAlignment.Top;


            //Register to Notes button
            btnNotes.Click += OnAdditionalNotesClicked;

            //Initialize sliding panel animation
            InitializeAdditionalNotesCtrlAnimation();

            // Arrow steps in every rate box move by 0.1 of a pip.
            peBidSpotRate.IncrementOffset = RATE_INCREMENT_OFFSET;
            peFinalBidPrice.IncrementOffset = RATE_INCREMENT_OFFSET;
            peOfferSpotRate.IncrementOffset = RATE_INCREMENT_OFFSET;
            peFinalOfferPrice.IncrementOffset = RATE_INCREMENT_OFFSET;
            peMidPrice.IncrementOffset = RATE_INCREMENT_OFFSET;

            // Spot spread and skew step by 0.1, and points spread and skew step by 0.01, matching
            // the rate and points increments.
            spotRateSkewSpreadControl.SpreadStepValue = 0.1M;
            spotRateSkewSpreadControl.SkewStepValue = 0.1M;

            pointsSkewSpreadControl.SpreadStepValue = 0.01M;
            pointsSkewSpreadControl.SkewStepValue = 0.01M;
            pointsSkewSpreadControl.DisplayPrecision = FWD_POINTS_DISPLAY_PRECISION;


            upDownCustRateBidPoints.NumberDecimalDigits = FWD_POINTS_DISPLAY_PRECISION;
            upDownCustRateOfferPoints.NumberDecimalDigits = FWD_POINTS_DISPLAY_PRECISION;

            upDownCustRateBidPoints.SmallChange = FWD_POINTS_INCREMENT_OFFSET;
            upDownCustRateOfferPoints.SmallChange = FWD_POINTS_INCREMENT_OFFSET;
        }

        private void InitializeAdditionalNotesCtrlAnimation()
        {
            // The storyboard animates width 0 to 300 and height 0 to 200 over 300 ms. Targets are
            // given by name, so Begin(notesControlContainer) resolves them in that container's
            // name scope.
            storyBoardToShowAdditionalNotesCtrl = new Storyboard();

            //Width animation
            var widthAnimation = new DoubleAnimation();
            widthAnimation.From = 0;
            widthAnimation.To = ORDER_NOTES_PANEL_WIDTH;
            widthAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, ORDER_NOTES_PANEL_TOGGLE_DELAY));

            //Height animation
            var heightAnimation = new DoubleAnimation();
            heightAnimation.From = 0;
            heightAnimation.To = ORDER_NOTES_PANEL_HEIGHT;
            heightAnimation.Duration = widthAnimation.Duration;

            storyBoardToShowAdditionalNotesCtrl.Children.Add(widthAnimation);
            Storyboard.SetTargetName(widthAnimation, notesControlContainer.Name);
            Storyboard.SetTargetProperty(widthAnimation, new PropertyPath(NotesControl.WidthProperty));

            storyBoardToShowAdditionalNotesCtrl.Children.Add(heightAnimation);
            Storyboard.SetTargetName(heightAnimation, notesControlContainer.Name);
            Storyboard.SetTargetProperty(heightAnimation, new PropertyPath(NotesControl.HeightProperty));

            // The lock grids appear only after the panel has finished opening.
            storyBoardToShowAdditionalNotesCtrl.Completed += delegate(object obj, EventArgs args)
            {
                GridMPLockPanel.Visibility = Visibility.Visible;
                gridLockPanel.Visibility = Visibility.Visible;
            };

            //Hide Notes control
            storyBoardToHideAdditionalNotesCtrl = new Storyboard();
            //Width animation
            var widthHiddingAnimation = new DoubleAnimation();
            widthHiddingAnimation.From = ORDER_NOTES_PANEL_WIDTH;
            widthHiddingAnimation.To = 0;
            widthHiddingAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, ORDER_NOTES_PANEL_TOGGLE_DELAY));

            //Height animation
            var heightHiddingAnimation = new DoubleAnimation();
            heightHiddingAnimation.From = ORDER_NOTES_PANEL_HEIGHT;
            heightHiddingAnimation.To = 0;
            heightHiddingAnimation.Duration = widthAnimation.Duration;

            storyBoardToHideAdditionalNotesCtrl.Children.Add(widthHiddingAnimation);
            Storyboard.SetTargetName(widthHiddingAnimation, notesControlContainer.Name);
            Storyboard.SetTargetProperty(widthHiddingAnimation, new PropertyPath(NotesControl.WidthProperty));

            storyBoardToHideAdditionalNotesCtrl.Children.Add(heightHiddingAnimation);
            Storyboard.SetTargetName(heightHiddingAnimation, notesControlContainer.Name);
            Storyboard.SetTargetProperty(heightHiddingAnimation, new PropertyPath(NotesControl.HeightProperty));

            // After closing, both lock grids collapse again; this mirrors the show handler.
            storyBoardToHideAdditionalNotesCtrl.Completed += delegate(object obj, EventArgs args)
            {
                GridMPLockPanel.Visibility = Visibility.Collapsed;
                gridLockPanel.Visibility = Visibility.Collapsed;
            };
        }

       
        
        #endregion

        /// <summary>
        /// Writes one side's edited prices back into the stored request as spreads from the base
        /// rates. The spot spread is measured so that a worse customer price is positive: on the
        /// bid side it is base minus entered, on the offer side entered minus base. Example: a base
        /// bid of 1.2000 entered as 1.1995 gives a spread of 0.0005, which is then converted to
        /// pips.
        /// </summary>
        private void UpdatePriceProvisionSpreadsFromUI(bool IsBid)
        {
            // The entered spot rate is read from the spot box, and for outright trades the final
            // forward rate is read from the final box.
            FXSDPriceEntryControl finalPriceControl = IsBid ? peBidSpotRate : peOfferSpotRate;
            FXSDPriceEntryControl customerPriceControl = IsBid ? peFinalBidPrice : peFinalOfferPrice;

            MRFQRateEx mRFQRateObj = IsBid ? requestObj.BuyRate : requestObj.SellRate;
            // Without a rate or its base spot rate there is nothing to measure the spread against, so
            // the rate object is left unchanged.
            if (mRFQRateObj?.SpotRate == null )
            {
                return;
            }

            decimal finalSpotRate = finalPriceControl.GetPrice();
            decimal spotSpread = 0;
            if (IsBid)
            {
                spotSpread = (decimal)mRFQRateObj.SpotRate - finalSpotRate;
            }
            else
            {
                spotSpread = finalSpotRate - (decimal)mRFQRateObj.SpotRate;
            }
            // The spread is converted to pips with GetSpreadInPips using the base class's
            // fxRateBasisObj, and the entered rate becomes the new spreaded spot rate.
            mRFQRateObj.PriceProvisionSpotSpread = (decimal)BrameVan.Portable.Finance.Utils.GetSpreadInPips(fxRateBasisObj, (double)spotSpread);
            mRFQRateObj.SpreadedSpotRate = finalSpotRate;

            if (requestObj.TradeType == TradeTypes.OUTRIGHT)
            {
                //Update spot & Outright
                //Update Spot price
                FXNumbericUpDownControl pointsControl = IsBid ? upDownCustRateBidPoints : upDownCustRateOfferPoints;
                // Value is a nullable double; an empty points box counts as zero points.
                decimal finalPoints = (decimal)(pointsControl.Value ?? 0);

                decimal pointsSpread = 0;
                if (IsBid)
                {
                    // Same sign rule as the spot spread, with missing base points treated as 0.
                    // Example: base bid points 12.50 entered as 12.00 give a spread of 0.50.
                    pointsSpread = (mRFQRateObj.NearLegDetails.FwdPoints ?? 0) - finalPoints;
                }
                else
                {
                    pointsSpread = finalPoints - (mRFQRateObj.NearLegDetails.FwdPoints ?? 0);
                }
                mRFQRateObj.NearLegDetails.PriceProvisionFwdSpread = pointsSpread;
                mRFQRateObj.NearLegDetails.SpreadedFwdRate = customerPriceControl.GetPrice();

                // For this case the spread is also stored as a fraction of the absolute base
                // points, so 0.50 / 12.50 = 0.04. When the base points are zero the division is
                // skipped, and the previous fraction stays as it was.
                if (mRFQRateObj.NearLegDetails.IsPPP)
                {
                    decimal fwdPointsAbs = Math.Abs(mRFQRateObj.NearLegDetails.FwdPoints ?? 0);
                    if (fwdPointsAbs != 0)
                    {
                        mRFQRateObj.NearLegDetails.PPFwdSpreadInPerOfFwdPoints = mRFQRateObj.NearLegDetails.PriceProvisionFwdSpread /
                            fwdPointsAbs;
                    }
                }
            }
        }
    }
}

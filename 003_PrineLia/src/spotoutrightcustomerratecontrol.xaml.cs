/*
 * Shows a customer's bid and offer spot rates and forward points, fed from incoming rate data, and
 * lets the user freeze them or override them through skew/spread controls. Update writes each
 * side's spot text and points into the entry controls, skipping frozen or overridden fields. It
 * then averages bid and offer into spotMidRate and midPoints, and rebuilds the overridden fields
 * from those mids. Finally it derives every enable state from the two final price controls. The
 * freeze flag and the override flags together decide whether incoming rates or mid-based values
 * fill the fields. Buy and Sell clicks are re-raised as this control's own events.
 */
using PrineLia.UI;
using BrameVan.Common.Data;
using BrameVan.Common.Utils;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.MathUtils;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace PrineLia
{
    public partial class SpotOutrightCustomerRateControl : UserControl
    {
        #region Member Variables
        /// <summary>
        /// Used only in Initialize, as the Minimum and Maximum of both forward points up-down
        /// controls.
        /// </summary>
        protected const double POINTS_MIN_RANGE = -999999;
        protected const double POINTS_MAX_RANGE = 999999;

        /// <summary>
        /// Default captions for the buy and sell buttons. The constructor replaces them with
        /// localized text.
        /// </summary>
        protected readonly string BUYS = "BUYS";
        protected readonly string SELLS = "SELLS";

        /// <summary>
        /// While true, incoming rates neither overwrite the customer spot and points fields nor
        /// trigger the mid-based recalculation.
        /// </summary>
        protected bool freezeCustomerRateUpdate = false;
        /// <summary>
        /// Average of the bid and offer spot rates. Zero means at least one side had no spot rate,
        /// and UpdateSpotRateFromMid then shows placeholders.
        /// </summary>
        protected decimal spotMidRate = 0;
        /// <summary>
        /// Average of the bid and offer forward points. A missing side counts as zero here, unlike
        /// the spot mid.
        /// </summary>
        protected decimal midPoints = 0;
        protected FXRateBasis fxRateBasisObj;
        /// <summary>
        /// Raised while UpdateSpotRateFromMid or UpdatePointsFromMid write values programmatically.
        /// It is lowered again in a finally block, even if those writes throw.
        /// </summary>
        protected bool ignoreSpotPriceUpdate = false;
        protected RFSPriceRequest currentRFSPriceRequest;
        /// <summary>
        /// Set as DataContext of btnSell and btnBuy in Initialize. UpdateBuySellButtonTexts edits
        /// these same instances rather than assigning new ones.
        /// </summary>
        protected SDCustomerBuySellButtonText sellButtonDataContext;
        protected SDCustomerBuySellButtonText buyButtonDataContext;
        /// <summary>
        /// Backing delegates for the public BuyClicked and SellClicked event accessors below.
        /// </summary>
        event EventHandler onBuyClicked;
        event EventHandler onSellClicked;
        #endregion

        #region Properties
        public FXRateBasis FXRateBasisObj
        {
            set
            {
                fxRateBasisObj = value;
            }
        }

        /// <summary>
        /// Acts only on an actual change. Setting the current value again therefore does not rerun
        /// UpdateFreezeButtonState, which clears every override flag on unfreeze.
        /// </summary>
        public bool FreezeCustomerRateUpdate
        {
            set
            {
                if (value != freezeCustomerRateUpdate)
                {
                    freezeCustomerRateUpdate = value;
                    UpdateFreezeButtonState();
                }
            }
        }

        public RFSPriceRequest RFSPriceRequestObj
        {
            set
            {
                currentRFSPriceRequest = value;
            }
        }

        public event EventHandler BuyClicked
        {
            add
            {
                onBuyClicked += value;
            }
            remove
            {
                onBuyClicked -= value;
            }
        }

        public event EventHandler SellClicked
        {
            add
            {
                onSellClicked += value;
            }
            remove
            {
                onSellClicked -= value;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// InitializeComponent must run first because Initialize touches named XAML elements such
        /// as btnSell and the up-down controls.
        /// </summary>
        public SpotOutrightCustomerRateControl()
        {
            InitializeComponent();
            Initialize();
            // Initialize has already built the button data contexts from the default captions. The
            // localized strings reach the buttons only once UpdateBuySellButtonTexts runs.
            BUYS = MessageDisplayUtils.Instance.GetDisplayText("BUYS_TEXT_UPPER_CASE");
            SELLS = MessageDisplayUtils.Instance.GetDisplayText("SELLS_TEXT_UPPER_CASE");
        }

        /// <summary>
        /// Re-themes the four price entry controls. It is virtual so derived controls can theme
        /// their own parts.
        /// </summary>
        public virtual void ApplyTheme()
        {
            peBidSpotRate.ApplyTheme();
            peOfferSpotRate.ApplyTheme();
            peFinalBidPrice.ApplyTheme();
            peFinalOfferPrice.ApplyTheme();
        }

        public void UpdatePrice()
        {

        }

        /// <summary>
        /// Writes one side's near-leg forward points into its up-down control, e.g.
        /// NearLegForwardPoints 12.5 gives Value 12.5. Nothing is written while frozen or while the
        /// points skew/spread control is overridden.
        /// </summary>
        public void UpdateCustomerPointsUI(DataSrcRate DataSrcRateObj, bool isBid)
        {
            if (freezeCustomerRateUpdate || pointsSkewSpreadControl.IsValueOverrriden == true)
            {
                return;
            }

            double? NearLegForwardPointsInDouble = null;

            // A "--" display string, or no rate at all, leaves the value null, which empties the
            // field instead of showing zero.
            if (DataSrcRateObj != null && DataSrcRateObj.DisplayNearLegForwardPoints != "--")
            {
                NearLegForwardPointsInDouble = (double)DataSrcRateObj.NearLegForwardPoints;
            }

            FXNumbericUpDownControl upDownControlObj = isBid == true ? upDownCustRateBidPoints : upDownCustRateOfferPoints;
            upDownControlObj.Value = NearLegForwardPointsInDouble;
        }

        /// <summary>
        /// Fills one side's spot entry control and final price control. The local names "Bid" and
        /// "Offer" really mean the spot field and the final field of whichever side isBid selects.
        /// For SPOT both get big figure plus pips with spread. For SWAP the spot field gets
        /// DisplaySpotRate and the final field gets the spread-adjusted rate.
        /// </summary>
        public void UpdateCustomerSpotRateUI(DataSrcRate DataSrcRateObj, bool isBid)
        {
            if (freezeCustomerRateUpdate || spotRateSkewSpreadControl.IsValueOverrriden == true)
            {
                return;
            }

            string DisplayedCustomerSpotRateBidDisplayString = "--";
            string DisplayedCustomerSpotRateOfferDisplayString = "--";

            if (DataSrcRateObj != null && DataSrcRateObj.FXQuoteObj != null)
            {
                if (DataSrcRateObj.FXQuoteObj.TradeType == TradeTypes.SPOT)
                {
                    DisplayedCustomerSpotRateOfferDisplayString = DisplayedCustomerSpotRateBidDisplayString = DataSrcRateObj.BigFigureWithSpread + DataSrcRateObj.PipsWithSpread;
                }
                else if (DataSrcRateObj.FXQuoteObj.TradeType == TradeTypes.SWAP)
                {
                    //bid
                    DisplayedCustomerSpotRateBidDisplayString = DataSrcRateObj.DisplaySpotRate;
                    
                    //offer
                    DisplayedCustomerSpotRateOfferDisplayString = DataSrcRateObj.BigFigureWithSpread + DataSrcRateObj.PipsWithSpread;
                }
            }

            // Any string containing the placeholder is reduced to exactly "--". The enable check
            // at the end then only needs to compare against that single form.
            if (DisplayedCustomerSpotRateBidDisplayString.Contains("--"))
            {
                DisplayedCustomerSpotRateBidDisplayString = "--";
            }

            if (DisplayedCustomerSpotRateOfferDisplayString.Contains("--"))
            {
                DisplayedCustomerSpotRateOfferDisplayString = "--";
            }

            FXSDPriceEntryControl peControlObj = isBid == true ? peBidSpotRate : peOfferSpotRate;
            FXSDPriceEntryControl finalPriceControlObj = isBid == true ? peFinalBidPrice : peFinalOfferPrice;

            peControlObj.UpdatePrice(DisplayedCustomerSpotRateBidDisplayString);
            finalPriceControlObj.UpdatePrice(DisplayedCustomerSpotRateOfferDisplayString);
            // This enable state is later read by UpdateControlStateOnRateUpdate, so Update must
            // call this method before it.
            finalPriceControlObj.IsEnabled = DisplayedCustomerSpotRateOfferDisplayString != "--";
        }

        /// <summary>
        /// The final bid control's enable state drives the sell side: bid spot, bid points and
        /// Sell. The final offer control drives the buy side. The skew/spread controls need both
        /// sides, while Freeze, Nothing Done and Reset need either one.
        /// </summary>
        protected virtual void UpdateControlStateOnRateUpdate()
        {
            peBidSpotRate.IsEnabled = peFinalBidPrice.IsEnabled;
            upDownCustRateBidPoints.IsEnabled = peFinalBidPrice.IsEnabled;

            peOfferSpotRate.IsEnabled = peFinalOfferPrice.IsEnabled;
            upDownCustRateOfferPoints.IsEnabled = peFinalOfferPrice.IsEnabled;

            pointsSkewSpreadControl.IsEnabled = peFinalBidPrice.IsEnabled && peFinalOfferPrice.IsEnabled;
            spotRateSkewSpreadControl.IsEnabled = peFinalBidPrice.IsEnabled && peFinalOfferPrice.IsEnabled;

            btnSell.IsEnabled = peFinalBidPrice.IsEnabled;
            btnBuy.IsEnabled = peFinalOfferPrice.IsEnabled;

            btnFreeze.IsEnabled = peFinalBidPrice.IsEnabled || peFinalOfferPrice.IsEnabled;
            btnNtgDone.IsEnabled = peFinalBidPrice.IsEnabled || peFinalOfferPrice.IsEnabled;
            btnReset.IsEnabled = peFinalBidPrice.IsEnabled || peFinalOfferPrice.IsEnabled;
        }

        /// <summary>
        /// Order matters. The per-side writes set the final controls' enable states, the mid
        /// calculations may then overwrite overridden fields, and the control states are read last.
        /// </summary>
        public void Update(DataSrcRate BidDataSrcRate, DataSrcRate OfferDataSrcRate)
        {
            // UI for Bid
            UpdateCustomerSpotRateUI(BidDataSrcRate, true);
            UpdateCustomerPointsUI(BidDataSrcRate, true);

            // UI for Offer
            UpdateCustomerSpotRateUI(OfferDataSrcRate, false);
            UpdateCustomerPointsUI(OfferDataSrcRate, false);

            CalculateSpotMidRate(BidDataSrcRate, OfferDataSrcRate);
            CalculateMidPoints(BidDataSrcRate, OfferDataSrcRate);
            UpdateControlStateOnRateUpdate();
        }

        /// <summary>
        /// Rebuilds both spot fields from spotMidRate when the spot skew/spread control is
        /// overridden. Half the spread is converted to absolute pips, subtracted for bid and added
        /// for offer, and the converted skew is added to both. If the conversion gives 0.0002 for
        /// half the spread and the skew is 0, a mid of 1.1000 gives bid 1.0998 and offer 1.1002.
        /// </summary>
        public void UpdateSpotRateFromMid()
        {
            if (spotRateSkewSpreadControl.IsValueOverrriden == false)
            {
                return;
            }

            try
            {
                ignoreSpotPriceUpdate = true;
                // A zero mid means a side had no spot rate. Both fields therefore show the
                // placeholder rather than a spread around zero.
                if (spotMidRate == 0)
                {
                    peBidSpotRate.UpdatePrice("--");    
                    peOfferSpotRate.UpdatePrice("--");
                }
                else
                {
                    decimal skew_by_2 = spotRateSkewSpreadControl.Spread / 2;
                    // fxRateBasisObj is dereferenced without a null check, so FXRateBasisObj must
                    // be set before a non-zero mid reaches this point.
                    decimal pipsFactor = BrameVan.Portable.Finance.Utils.GetAbsolutePips(skew_by_2, this.fxRateBasisObj.CcyPairString);
                    decimal skew_pips = 0;
                    // The skew is converted only when it is non-zero; otherwise skew_pips stays 0
                    // and both rates are unshifted.
                    if (this.spotRateSkewSpreadControl.Skew != 0)
                    {
                        skew_pips = BrameVan.Portable.Finance.Utils.GetAbsolutePips(this.spotRateSkewSpreadControl.Skew, this.fxRateBasisObj.CcyPairString);
                    }

                    decimal bidRate = spotMidRate - pipsFactor;
                    decimal offerRate = spotMidRate + pipsFactor;
                    decimal bidRateWithSkew = bidRate + skew_pips;
                    decimal offerRateWithSkew = offerRate + skew_pips;

                    // Rounds to the currency pair's spot precision before formatting, so both
                    // fields carry the same number of decimals.
                    decimal formattedBidRate = MathUtil.round(bidRateWithSkew, this.fxRateBasisObj.SpotPrecision, 2);
                    decimal formattedOfferRate = MathUtil.round(offerRateWithSkew, this.fxRateBasisObj.SpotPrecision, 2);

                    peBidSpotRate.UpdatePrice(FormatterBase.Instance.GetFormattedPrice(formattedBidRate, this.fxRateBasisObj.CcyPairString, true));
                    peOfferSpotRate.UpdatePrice(FormatterBase.Instance.GetFormattedPrice(formattedOfferRate, this.fxRateBasisObj.CcyPairString, true));
                }

            }
            finally
            {
                ignoreSpotPriceUpdate = false;
            }
        }

        /// <summary>
        /// Same scheme as UpdateSpotRateFromMid, but in raw points with no pip conversion. For
        /// example, midPoints 10, spread 4 and skew 1 give bid 9 and offer 13.
        /// </summary>
        public void UpdatePointsFromMid()
        {
            if (pointsSkewSpreadControl.IsValueOverrriden == false)
            {
                return;
            }

            try
            {
                ignoreSpotPriceUpdate = true;

                // A zero mid, including bid and offer points that cancel out, writes 0 to both
                // sides and applies neither spread nor skew.
                if (midPoints == 0)
                {
                    upDownCustRateBidPoints.Value = 0;
                    upDownCustRateOfferPoints.Value = 0;
                }
                else
                {
                    decimal skew_by_2 = pointsSkewSpreadControl.Spread / 2;

                    upDownCustRateBidPoints.Value = (double)(midPoints - skew_by_2 + pointsSkewSpreadControl.Skew);
                    upDownCustRateOfferPoints.Value = (double)(midPoints + skew_by_2 + pointsSkewSpreadControl.Skew);
                }

            }
            finally
            {
                ignoreSpotPriceUpdate = false;
            }
        }

        /// <summary>
        /// Empties every displayed value and clears the override flags and skews. The next Update
        /// can then repopulate all fields from incoming rates.
        /// </summary>
        public void ClearPrice()
        {
            spotMidRate = 0;
            spotRateSkewSpreadControl.Spread = 0;
            pointsSkewSpreadControl.Spread = 0;

            peBidSpotRate.ClearPrice();
            peOfferSpotRate.ClearPrice();

            upDownCustRateBidPoints.Value = null;
            upDownCustRateOfferPoints.Value = null;

            peFinalBidPrice.ClearPrice();
            peFinalOfferPrice.ClearPrice();

            txtBlockBidPnL.Text = "--";
            txtBlockOfferPnL.Text = "--";

            spotRateSkewSpreadControl.IsValueOverrriden = false;
            pointsSkewSpreadControl.IsValueOverrriden = false;

            upDownCustRateBidPoints.PriceOverriden = false;
            upDownCustRateOfferPoints.PriceOverriden = false;

            spotRateSkewSpreadControl.Skew = 0;
            pointsSkewSpreadControl.Skew = 0;

            txtBlockFinalMidRatePips.Text = "--";
            txtBlockFinalMidRateFractionalPips.Text = "--";
        }

        /// <summary>
        /// Recomputes the spot mid from the values currently shown, e.g. after the user edits them.
        /// For example, 1.2345 and 1.2349 give 1.2347. A zero on either side sets the mid to 0.
        /// </summary>
        public void UpdateSpotMidRate()
        {
            decimal peBidSpotRatePrice = peBidSpotRate.GetPrice();
            decimal peOfferSpotRatePrice = peOfferSpotRate.GetPrice();

            if (peBidSpotRatePrice == 0 || peOfferSpotRatePrice == 0)
            {
                spotMidRate = 0;
                return;
            }

            spotMidRate = (peBidSpotRatePrice + peOfferSpotRatePrice) / 2;
        }

        /// <summary>
        /// Empty up-down fields count as zero. For example, bid empty and offer 8 give midPoints 4.
        /// </summary>
        public void UpdateMidPoints()
        {
            decimal midRateBidPointsInDecimal = (decimal)(upDownCustRateBidPoints.Value ?? 0);
            decimal midRateOfferPointsInDecimal = (decimal)(upDownCustRateOfferPoints.Value ?? 0);
            midPoints = (midRateBidPointsInDecimal + midRateOfferPointsInDecimal) / 2;
        }

        /// <summary>
        /// Enables or disables the entry controls and the Buy, Sell, Freeze and Nothing Done
        /// buttons together. btnReset is left as it is.
        /// </summary>
        public void UpdateControlsState(bool Enable)
        {
            peBidSpotRate.IsEnabled = Enable;
            peFinalBidPrice.IsEnabled = Enable;

            peOfferSpotRate.IsEnabled = Enable;
            peFinalOfferPrice.IsEnabled = Enable;

            upDownCustRateBidPoints.IsEnabled = Enable;
            upDownCustRateOfferPoints.IsEnabled = Enable;

            pointsSkewSpreadControl.IsEnabled = Enable;
            spotRateSkewSpreadControl.IsEnabled = Enable;

            btnBuy.IsEnabled = Enable;
            btnSell.IsEnabled = Enable;

            btnFreeze.IsEnabled = Enable;
            btnNtgDone.IsEnabled = Enable;
        }

        /// <summary>
        /// Hides the forward points label, field and skew/spread control. It then moves P&amp;L,
        /// final rate, mid rate and Nothing Done up to grid rows 3–6 to close the gap.
        /// </summary>
        public virtual void UpdateSpotLayout()
        {
            viewBoxCustRateBidPointsLabel.Visibility = Visibility.Collapsed;
            viewBoxUpDownCustRateBidPoints.Visibility = Visibility.Collapsed;
            viewBoxPointsSkewSpreadControl.Visibility = Visibility.Collapsed;

            viewBoxUpDownCustRateOfferPoints.Visibility = Visibility.Collapsed;
            viewBoxCustRateOfferPointsLabel.Visibility = Visibility.Collapsed;

            Grid.SetRow(viewBoxBidPnLLabel, 3);
            Grid.SetRow(viewBoxBidPnL, 3);
            Grid.SetRow(viewBoxOfferPnL, 3);
            Grid.SetRow(viewBoxOfferPnLLabel, 3);

            Grid.SetRow(borderCustomerFinalRate, 4);
            Grid.SetRow(viewBoxBtnSell, 4);
            Grid.SetRow(viewBoxPeFinalBidPrice, 4);
            Grid.SetRow(viewBoxPeFinalOfferPrice, 4);
            Grid.SetRow(viewBoxBtnBuy, 4);
            Grid.SetRow(viewBoxBtnFreeze, 4);
            Grid.SetRow(viewBoxBtnReset, 4);

            Grid.SetRow(viewBoxMidRate, 5);

            Grid.SetRow(viewBoxNtgDone, 6);
        }

        /// <summary>
        /// Reverses UpdateSpotLayout. It shows the points elements again and moves the same
        /// elements back down to rows 6–9 below them.
        /// </summary>
        public void UpdateNonSpotLayout()
        {
            viewBoxCustRateBidPointsLabel.Visibility = Visibility.Visible;
            viewBoxUpDownCustRateBidPoints.Visibility = Visibility.Visible;
            viewBoxPointsSkewSpreadControl.Visibility = Visibility.Visible;

            viewBoxUpDownCustRateOfferPoints.Visibility = Visibility.Visible;
            viewBoxCustRateOfferPointsLabel.Visibility = Visibility.Visible;

            Grid.SetRow(viewBoxBidPnLLabel, 6);
            Grid.SetRow(viewBoxBidPnL, 6);
            Grid.SetRow(viewBoxOfferPnL, 6);
            Grid.SetRow(viewBoxOfferPnLLabel, 6);

            Grid.SetRow(borderCustomerFinalRate, 7);
            Grid.SetRow(viewBoxBtnSell, 7);
            Grid.SetRow(viewBoxPeFinalBidPrice, 7);
            Grid.SetRow(viewBoxPeFinalOfferPrice, 7);
            Grid.SetRow(viewBoxBtnBuy, 7);
            Grid.SetRow(viewBoxBtnFreeze, 7);
            Grid.SetRow(viewBoxBtnReset, 7);

            Grid.SetRow(viewBoxMidRate, 8);

            Grid.SetRow(viewBoxNtgDone, 9);
        }

        /// <summary>
        /// The dealt currency is always stored. When it is the base currency, the buttons keep
        /// SELLS and BUYS with the currency hidden. Otherwise the two captions are swapped and the
        /// dealt currency is shown beside them.
        /// </summary>
        public void UpdateBuySellButtonTexts(bool IsBaseCcy, string DealtCcy)
        {
            sellButtonDataContext.TermCcy = DealtCcy;
            buyButtonDataContext.TermCcy = DealtCcy;

            if (IsBaseCcy == true)
            {
                sellButtonDataContext.BuySellText = SELLS;
                buyButtonDataContext.BuySellText = BUYS;

                sellButtonDataContext.TermCcyVisibility = Visibility.Collapsed;
                buyButtonDataContext.TermCcyVisibility = Visibility.Collapsed;
            }
            else
            {
                sellButtonDataContext.BuySellText = BUYS;
                buyButtonDataContext.BuySellText = SELLS;

                sellButtonDataContext.TermCcyVisibility = Visibility.Visible;
                buyButtonDataContext.TermCcyVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The spot fields use spot precision. The final price fields use forward rate precision
        /// and spot plus forward points precision, since the final price includes forward points. A
        /// null basis leaves all controls unchanged.
        /// </summary>
        public virtual void UpdatePriceEntryControlQuoteConvention(FXRateBasis FxRateBasisObj)
        {
            if (FxRateBasisObj != null)
            {
                peBidSpotRate.InitializeQuoteConvention(FxRateBasisObj.SpotPrecision, FxRateBasisObj.SpotPointsPrecision, FxRateBasisObj.PipsFactor);
                peOfferSpotRate.InitializeQuoteConvention(FxRateBasisObj.SpotPrecision, FxRateBasisObj.SpotPointsPrecision, FxRateBasisObj.PipsFactor);
                peFinalBidPrice.InitializeQuoteConvention(FxRateBasisObj.GetForwardRatePrecision(), FxRateBasisObj.SpotPointsPrecision + FxRateBasisObj.ForwardPointsPrecision, FxRateBasisObj.PipsFactor);
                peFinalOfferPrice.InitializeQuoteConvention(FxRateBasisObj.GetForwardRatePrecision(), FxRateBasisObj.SpotPointsPrecision + FxRateBasisObj.ForwardPointsPrecision, FxRateBasisObj.PipsFactor);
                upDownCustRateBidPoints.NumberDecimalDigits = FxRateBasisObj.GetDisplayPointsPrecision();
                upDownCustRateOfferPoints.NumberDecimalDigits = FxRateBasisObj.GetDisplayPointsPrecision();
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Re-raises the click with this control as sender rather than the button, so subscribers
        /// see SellClicked from the rate control.
        /// </summary>
        private void OnSellClicked(object sender, RoutedEventArgs e)
        {
            if (onSellClicked != null)
            {
                onSellClicked(this, new EventArgs());
            }
        }

        private void OnBuyClicked(object sender, RoutedEventArgs e)
        {
            if (onBuyClicked != null)
            {
                onBuyClicked(this, new EventArgs());
            }
        }
        #endregion

        #region Utilty Methods
        /// <summary>
        /// Runs once from the constructor, so the Click handlers are attached exactly once per
        /// instance.
        /// </summary>
        private void Initialize()
        {
            //Initialize Button Text
            sellButtonDataContext = new SDCustomerBuySellButtonText() { BuySellText = SELLS, TermCcy = string.Empty, TermCcyVisibility = Visibility.Collapsed };
            buyButtonDataContext = new SDCustomerBuySellButtonText() { BuySellText = BUYS, TermCcy = string.Empty, TermCcyVisibility = Visibility.Collapsed };

            btnSell.DataContext = sellButtonDataContext;
            btnBuy.DataContext = buyButtonDataContext;

            //Initialize UpDown Controls
            upDownCustRateBidPoints.Minimum = POINTS_MIN_RANGE;
            upDownCustRateOfferPoints.Minimum = POINTS_MIN_RANGE;

            upDownCustRateBidPoints.Maximum = POINTS_MAX_RANGE;
            upDownCustRateOfferPoints.Maximum = POINTS_MAX_RANGE;

            //Subscribe Events
            btnBuy.Click += new RoutedEventHandler(OnBuyClicked);
            btnSell.Click += new RoutedEventHandler(OnSellClicked);
        }

        /// <summary>
        /// On unfreeze, it clears every override flag so incoming rates fill all fields again,
        /// shows Freeze and hides Reset. On freeze, it swaps the buttons and shows the freeze
        /// border, keeping existing overrides.
        /// </summary>
        protected virtual void UpdateFreezeButtonState()
        {
            if (freezeCustomerRateUpdate == false)
            {
                btnFreeze.Visibility = Visibility.Visible;
                btnReset.Visibility = Visibility.Collapsed;

                peBidSpotRate.PriceOverriden = false;
                peOfferSpotRate.PriceOverriden = false;
                peFinalBidPrice.PriceOverriden = false;
                peFinalOfferPrice.PriceOverriden = false;

                spotRateSkewSpreadControl.IsValueOverrriden = false;
                pointsSkewSpreadControl.IsValueOverrriden = false;

                upDownCustRateBidPoints.PriceOverriden = false;
                upDownCustRateOfferPoints.PriceOverriden = false;
                borderPriceFreeze.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnFreeze.Visibility = Visibility.Collapsed;
                btnReset.Visibility = Visibility.Visible;
                borderPriceFreeze.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Either side missing a spot rate gives a mid of 0. For example, bid 1.2000 and offer
        /// 1.2004 give 1.2002. UpdateCustomerSpotRateUI skips overridden fields, so this is where
        /// they get values from the mid, unless frozen.
        /// </summary>
        protected void CalculateSpotMidRate(object BidDataSrcRate, object OfferDataSrcRate)
        {
            decimal bidSpotRate = 0;
            decimal offerSpotRate = 0;

            bidSpotRate = GetSpotRate(BidDataSrcRate);
            offerSpotRate = GetSpotRate(OfferDataSrcRate);

            if (bidSpotRate == 0 || offerSpotRate == 0)
            {
                spotMidRate = 0;
            }
            else
            {
                spotMidRate = (bidSpotRate + offerSpotRate) / 2;
            }

            if (spotRateSkewSpreadControl.IsValueOverrriden == true && freezeCustomerRateUpdate == false)
            {
                UpdateSpotRateFromMid();
            }
        }

        /// <summary>
        /// Unlike the spot mid, a missing side contributes 0 here. For example, bid null and offer
        /// 10 give midPoints 5, which then feeds UpdatePointsFromMid when overridden and not
        /// frozen.
        /// </summary>
        protected void CalculateMidPoints(object BidDataSrcRate, object OfferDataSrcRate)
        {
            decimal bidForwardPoints = 0;
            decimal offerForwardPoints = 0;

            if (BidDataSrcRate != null)
            {
                bidForwardPoints = GetForwardPoints(BidDataSrcRate);
            }

            if (OfferDataSrcRate != null)
            {
                offerForwardPoints = GetForwardPoints(OfferDataSrcRate);
            }

            midPoints = (bidForwardPoints + offerForwardPoints) / 2;

            if (pointsSkewSpreadControl.IsValueOverrriden == true && freezeCustomerRateUpdate == false)
            {
                UpdatePointsFromMid();
            }
        }

        /// <summary>
        /// Returns 0 for anything that is not a DataSrcRate. It is virtual, so derived controls can
        /// read points from other rate types.
        /// </summary>
        protected virtual decimal GetForwardPoints(object DataSrcRateObj)
        {
            decimal forwardPoints = 0;
            DataSrcRate dataSrcRate = DataSrcRateObj as DataSrcRate;
            if (dataSrcRate != null)
            {
                forwardPoints = dataSrcRate.NearLegForwardPoints;
            }

            return forwardPoints;
        }

        /// <summary>
        /// A SPOT quote uses its Rate, while any other trade type uses its separate SpotRate. A
        /// missing rate or quote yields 0, which CalculateSpotMidRate treats as no mid.
        /// </summary>
        protected virtual decimal GetSpotRate(object DataSrcRateObj)
        {
            decimal spotRate = 0;
            DataSrcRate dataSrcRate = DataSrcRateObj as DataSrcRate;
            if (dataSrcRate != null && dataSrcRate.FXQuoteObj != null)
            {
                spotRate = dataSrcRate.FXQuoteObj.TradeType == TradeTypes.SPOT ? dataSrcRate.FXQuoteObj.Rate : dataSrcRate.FXQuoteObj.SpotRate;
            }

            return spotRate;
        }
        #endregion
    }
}

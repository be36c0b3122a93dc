/*
 * A WPF user control that shows the customer bid and offer spot rates and swap points for a quote
 * request, lets the user skew or widen the points, and raises events for the two trade buttons.
 * The owner drives it: InitializePostLogin loads options and reference data, SelectedCcyPair and
 * RFSPriceRequestObj set context, RFSViewState moves it through the request lifecycle, and each
 * market data book arrives through UpdateUI. Rates flow from the book into the side controls, then
 * into a mid, a spread and the max notional check. A thread-pool timer counts down the quote
 * expiry and marshals each display update onto the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using PrineLia.UI;

using BrameVan.Common.Data;
using BrameVan.Common.RefData;

using BrameVan.Portable;
using BrameVan.Portable.Utils;

using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;

namespace PrineLia
{
    /// <summary>
    /// Interaction logic for SwapCustomerRateControl.xaml
    /// </summary>
    public partial class SwapCustomerRateControl : UserControl
    {
        #region constants
        /// <summary>
        /// Bounds that Initialize applies to all four swap point up-down controls, so typed or spun
        /// values cannot run past six digits either way.
        /// </summary>
        private const double POINTS_MIN_RANGE = -999999;
        private const double POINTS_MAX_RANGE = 999999;
        #endregion

        #region private fields and events

        /// <summary>
        /// Raised when the Buy/Sell button is clicked; the control only forwards the click and does
        /// nothing else with it.
        /// </summary>
        public event EventHandler BuySellClick;
        public event EventHandler SellBuyClick;
        /// <summary>
        /// Raised after a user skew or spread change has re-derived the points from the mid; never
        /// raised while the skew control's override flag is off.
        /// </summary>
        public event EventHandler SkewSpreadUpdated;
        /// <summary>
        /// Initialize runs before the constructor replaces these with display text, so the buttons
        /// start with these literal labels and get the localized ones only through
        /// UpdateBuySellButtonTexts. Readonly fields may still be assigned in the constructor.
        /// </summary>
        private readonly string BUY_SELL = "B/S";
        private readonly string SELL_BUY = "S/B";

        private Options userOptions;
        /// <summary>
        /// Created on the first RFS_RATE_REQUEST_SENT state and reused after that; its callback
        /// runs on a thread-pool thread, not the UI thread.
        /// </summary>
        private System.Threading.Timer expiryTimer;
        /// <summary>
        /// Local countdown in seconds, reset to the configured expiry on each new request and
        /// decremented once per tick, stopping at zero.
        /// </summary>
        private int expiryCount;
        /// <summary>
        /// Expiry from the last market data book whose Expiry was nonzero; a zero Expiry in a later
        /// book leaves it unchanged.
        /// </summary>
        private int serverExpiryCount;

        /// <summary>
        /// Cached delegate so every tick that arrives off the UI thread can queue
        /// UpdateExpiryTimeControls on the dispatcher.
        /// </summary>
        private Action expiryTimeUpdater;

        private string selectedCcyPair;

        /// <summary>
        /// Set when the user clicks the amount override button; while true UpdateUI skips the max
        /// notional check. Only a new request resets it.
        /// </summary>
        private bool isUserClickOverrideButton = false;
        private string overrideButtonToolTip;
        private Amount maxNotionalAmount;

        private RFSViewStates rfsViewState;

        /// <summary>
        /// Quote convention for the selected pair, set by SelectedCcyPair; UpdatePointsFromMid
        /// reads its points precision when rounding.
        /// </summary>
        private FXRateBasis fxRateBasisObj;
        private FXIRefData fxiRefData;
        /// <summary>
        /// While true, incoming books no longer overwrite the customer rate controls and a new mid
        /// no longer moves the points.
        /// </summary>
        private bool freezeCustomerRateUpdate;

        /// <summary>
        /// Average of bid and offer swap points, taken from the book in CalculateMidSwapPoints or
        /// from the controls in UpdateMidSwapPoints.
        /// </summary>
        private decimal midSwapPoints;
        /// <summary>
        /// Request whose amounts and currencies ValidateMaxNotionalAmount compares against the
        /// limit; while null the check is skipped.
        /// </summary>
        private RFSPriceRequest currentRFSPriceRequest;

        //Any values that need to be formatted or concitanated
        //should be stored to the following objects.
        private SDCustomerBuySellButtonText buySellButtonDataContext;
        private SDCustomerBuySellButtonText sellBuyButtonDataContext;

        #endregion

        public SwapCustomerRateControl()
        {
            this.InitializeComponent();

            // Runs after InitializeComponent because it wires and configures the named XAML
            // controls.
            this.Initialize();

            this.BUY_SELL = MessageDisplayUtils.Instance.GetDisplayText("BUY_SELL_UPPER_CASE");
            this.SELL_BUY = MessageDisplayUtils.Instance.GetDisplayText("SELL_BUY_UPPER_CASE");

        }

        /// <summary>
        /// Must run before SelectedCcyPair, UpdatePriceEntryControlQuoteConvention or the view
        /// states that read options, as those dereference userOptions and fxiRefData set here. It
        /// then reapplies the current view state now that options exist.
        /// </summary>
        internal void InitializePostLogin()
        {
            this.userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            this.fxiRefData = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj as FXIRefData;
            this.UpdateNumberFormat();
            this.HandleRFSViewStateChange();

        }

        public void ApplySettings()
        {
            this.UpdateMaxNotionalAmount();
        }

        internal void UpdateMaxNotionalAmount()
        {
            // Without a pair or options the method returns and the previous limit and tooltip stay
            // in place.
            if (string.IsNullOrEmpty(this.selectedCcyPair))
            {
                return;
            }

            if (this.userOptions == null)
            {
                return;
            }

            string maxOrderSize = this.userOptions.FXIOptionsObj.GetMaxOrderSize(this.selectedCcyPair);

            if (string.IsNullOrEmpty(maxOrderSize))
            {
                this.maxNotionalAmount = new Amount();
            }
            else
            {
                this.maxNotionalAmount = new Amount(maxOrderSize);
            }

            // The tooltip is built once here with the abbreviated limit, and
            // ValidateMaxNotionalAmount shows it whenever the limit is exceeded.
            this.overrideButtonToolTip = MessageDisplayUtils.Instance.GetDisplayText("ID_PRICE_GRID_DEALING_SIZE_OVER_LIMIT_MESSAGE", this.maxNotionalAmount.AbbreviatedAmount);

        }


        /// <summary>
        /// Updates the quote convention of price entry controls. Should only be called when selected currency pair changes
        /// as it may be a time taking step.
        /// </summary>
        internal void UpdatePriceEntryControlQuoteConvention()
        {
            if (string.IsNullOrEmpty(this.selectedCcyPair))
            {
                return;
            }

            // Spot controls take the full spot precision and pips factor, while all four swap
            // point controls share one display precision for the pair.
            FXRateBasis basisObj = this.fxiRefData.GetQuoteConvention(this.selectedCcyPair);

            this.peBidSpotRate.InitializeQuoteConvention(basisObj.SpotPrecision, basisObj.SpotPointsPrecision, basisObj.PipsFactor);
            this.peOfferSpotRate.InitializeQuoteConvention(basisObj.SpotPrecision, basisObj.SpotPointsPrecision, basisObj.PipsFactor);

            int pointsPrecision = basisObj.GetDisplayPointsPrecision();
            this.upDownBidSwapPoints.NumberDecimalDigits = pointsPrecision;
            this.upDownOfferSwapPoints.NumberDecimalDigits = pointsPrecision;
            this.upDownFinalBidSwapPoints.NumberDecimalDigits = pointsPrecision;
            this.upDownFinalOfferSwapPoints.NumberDecimalDigits = pointsPrecision;
        }


        /// <summary>
        /// Updates UI based on given Market Data Book. This function must only be called when new order created or 
        /// when rates are updated.
        /// </summary>
        /// <param name="MarketDataBookObj"></param>
        internal void UpdateUI(MarketDataBook MarketDataBookObj)
        {
            // A zero Expiry keeps the previous server expiry, so the countdown limit carries over
            // between books that omit it.
            if (MarketDataBookObj.Expiry != 0)
            {
                this.serverExpiryCount = MarketDataBookObj.Expiry;
            }

            DataSrcRate bidDataSrcRate = null;
            DataSrcRate offerDataSrcRate = null;

            // Only the first rate on each side is used; a null or empty list leaves that side
            // null, which UpdateCustomerRateUI shows as "--" and disables.
            if (MarketDataBookObj.BidRates != null)
                bidDataSrcRate = (MarketDataBookObj.BidRates.Count > 0 ? MarketDataBookObj.BidRates[0] : null);
            if (MarketDataBookObj.OfferRates != null)
                offerDataSrcRate = (MarketDataBookObj.OfferRates.Count > 0 ? MarketDataBookObj.OfferRates[0] : null);

            // Order matters: the side controls are filled first, then the mid is taken from the
            // book's raw points (re-deriving the points when skew or spread is overridden), then
            // the spread is recomputed from the controls.
            this.UpdateCustomerRateUI(bidDataSrcRate, true);
            this.UpdateCustomerRateUI(offerDataSrcRate, false);

            CalculateMidSwapPoints(bidDataSrcRate, offerDataSrcRate);
            this.UpdateSwapPointsSpread();

            // The expiry panel appears once either side has a nonzero spot rate; it is hidden
            // again only by a new request or a negative remaining time.
            if ((bidDataSrcRate != null && bidDataSrcRate.FXQuoteObj != null && bidDataSrcRate.FXQuoteObj.SpotRate != 0) ||
                (offerDataSrcRate != null && offerDataSrcRate.FXQuoteObj != null && offerDataSrcRate.FXQuoteObj.SpotRate != 0))
            {
                this.ShowExpiryTimePanel();
            }

            // The final mid text is taken from the book as is, not from midSwapPoints.
            this.txtBlockFinalMidSwapPoints.Text = MarketDataBookObj.DisplaySDMidSwapPoints;            

            if (!this.isUserClickOverrideButton)
            {
                // The mid rate converts the dealt amount for the limit check; skipped entirely
                // once the user has clicked override for this request.
                decimal midRate = RFSUtils.GetMidRateForMaxNotionalAmountValidation(MarketDataBookObj);
                this.ValidateMaxNotionalAmount(midRate);
            }
            // Runs last so the enable states follow what UpdateCustomerRateUI and
            // ValidateMaxNotionalAmount just set on the spot controls.
            this.UpdateControlStateOnRateUpdate();
        }

        //This function does not recalculate Points from Mid.. This is called on INIT and MarketDataBook update
        public void UpdateSwapPointsSpread(bool IsForceUpdate = false)
        {
            //switch of IsValueOverrriden to force this function to update results
            if (IsForceUpdate)
            {
                // Clearing the override here lets the rest of the method recompute the spread even
                // after a user edit.
                this.skewSwapPointsSpread.IsValueOverrriden = false;                
            }

            if (this.skewSwapPointsSpread.IsValueOverrriden)
            {
                //Do nothing when the swap points are overriden
                return;
            }            

            // The spread is offer minus bid, e.g. bid 12.5 and offer 14 give 1.5; if either
            // control is empty the spread becomes 0.
            if (this.upDownBidSwapPoints.Value == null || this.upDownOfferSwapPoints.Value == null)
            {
                this.skewSwapPointsSpread.Spread = 0;
            }
            else
            { 
                this.skewSwapPointsSpread.Spread = (decimal)(this.upDownOfferSwapPoints.Value.Value - this.upDownBidSwapPoints.Value.Value);
            }

            // A forced update also recomputes the mid from the controls, so a later
            // UpdatePointsFromMid starts from the points now shown rather than the last book.
            if (IsForceUpdate)
            {
                this.UpdateMidSwapPoints();
            }
        }

        /// <summary>
        /// Updates the number format info of controls. This function should only be called when settings have changed.
        /// </summary>
        internal void UpdateNumberFormat()
        {
            // The up-down separators are only assigned when they differ, while the spot controls
            // and skew control are always re-initialized with the current format.
            string newDecimalSeperator = FormatterBase.Instance.NumberFormatInfoObj.NumberDecimalSeparator;

            if (this.upDownBidSwapPoints.NumberDecimalSeparator != newDecimalSeperator)
            {
                this.upDownBidSwapPoints.NumberDecimalSeparator = newDecimalSeperator;
            }

            if (this.upDownOfferSwapPoints.NumberDecimalSeparator != newDecimalSeperator)
            {
                this.upDownOfferSwapPoints.NumberDecimalSeparator = newDecimalSeperator;
            }

            if (this.upDownFinalBidSwapPoints.NumberDecimalSeparator != newDecimalSeperator)
            {
                this.upDownFinalBidSwapPoints.NumberDecimalSeparator = newDecimalSeperator;
            }
            if (this.upDownFinalOfferSwapPoints.NumberDecimalSeparator != newDecimalSeperator)
            {
                this.upDownFinalOfferSwapPoints.NumberDecimalSeparator = newDecimalSeperator;
            }

            this.peBidSpotRate.InitializeDecimalSeparator(FormatterBase.Instance.NumberFormatInfoObj, FormatterBase.Instance.NumberStyle);
            this.peOfferSpotRate.InitializeDecimalSeparator(FormatterBase.Instance.NumberFormatInfoObj, FormatterBase.Instance.NumberStyle);

            this.skewSwapPointsSpread.HandleNumberFormatChange();
        }


        public void ApplyTheme()
        {
            this.peBidSpotRate.ApplyTheme();
            this.peOfferSpotRate.ApplyTheme();
        }

        /// <summary>
        /// With a base-currency dealt amount the labels stay as B/S and S/B and the currency is
        /// hidden; otherwise the labels swap between buttons and the dealt currency is shown.
        /// </summary>
        internal void UpdateBuySellButtonTexts(bool IsBaseCcy, string DealtCcy)
        {      
            this.buySellButtonDataContext.TermCcy = DealtCcy;
            this.sellBuyButtonDataContext.TermCcy = DealtCcy;

            if (IsBaseCcy)
            {
                this.buySellButtonDataContext.BuySellText = BUY_SELL;
                this.sellBuyButtonDataContext.BuySellText = SELL_BUY;

                this.buySellButtonDataContext.TermCcyVisibility = Visibility.Collapsed;
                this.sellBuyButtonDataContext.TermCcyVisibility = Visibility.Collapsed;
            }
            else
            {
                this.buySellButtonDataContext.BuySellText = SELL_BUY;
                this.sellBuyButtonDataContext.BuySellText = BUY_SELL;

                this.buySellButtonDataContext.TermCcyVisibility = Visibility.Visible;
                this.sellBuyButtonDataContext.TermCcyVisibility = Visibility.Visible;
            }
        }

        #region properties

        /// <summary>
        /// The setter only acts on a change; unfreezing through UpdateFreezeButtonState also clears
        /// every override flag, including the skew control's.
        /// </summary>
        public bool FreezeCustomerRateUpdate
        {
            set
            {
                if (value != this.freezeCustomerRateUpdate)
                {
                    this.freezeCustomerRateUpdate = value;
                    this.UpdateFreezeButtonState();
                }
            }
        }

        public string SelectedCcyPair
        {
            set
            {
                this.selectedCcyPair = value;
                // Needs fxiRefData, so InitializePostLogin must have run; this does not refresh
                // control precision, which UpdatePriceEntryControlQuoteConvention does.
                this.fxRateBasisObj = this.fxiRefData.GetQuoteConvention(this.selectedCcyPair);
            }
        }
        public RFSViewStates RFSViewState
        {
            get { return this.rfsViewState; }
            set
            {
                // Assigning the current state again does nothing, so repeating a state's actions,
                // such as restarting the timer, needs a different state in between.
                if (this.rfsViewState != value)
                {
                    this.rfsViewState = value;
                    this.HandleRFSViewStateChange();
                }
            }
        }

        public RFSPriceRequest RFSPriceRequestObj
        {
            set
            {
                this.currentRFSPriceRequest = value;
            }
        }

        #endregion

        #region private functions

        //The Timer's callback
        private void OnExpiryTimerTick(object state)
        {
            // Runs on a timer thread; the count stops at zero and the display update is marshalled
            // inside UpdateExpiryTimeControls.
            if (this.expiryCount > 0)
            {
                this.expiryCount--;
            }
            
            this.UpdateExpiryTimeControls();
        }

        private void OnAmountOverrideButtonClick(object sender, RoutedEventArgs e)
        {
            // Hides the button and re-enables the trade buttons; the flag sticks until the next
            // RFS_NEW_REQUEST.
            isUserClickOverrideButton = true;
            this.UpdateMaxAmountButtonState(false, string.Empty);
        }

        private void OnSellBuyClicked(object sender, RoutedEventArgs e)
        {
            if (this.SellBuyClick != null)
            {
                this.SellBuyClick(this, new EventArgs());
            }
        }

        private void OnBuySellClicked(object sender, RoutedEventArgs e)
        {
            if (this.BuySellClick != null)
            {
                this.BuySellClick(this, new EventArgs());
            }
        }

        private void ValidateMaxNotionalAmount(decimal MidRate)
        {
            if (MidRate == 0)
            {
                //Default 0 Mid Rate
                this.UpdateMaxAmountButtonState(false, string.Empty);
                return;
            }

            // A missing request, a zero limit or a user override all hide the override button if
            // shown and skip the comparison.
            if (this.currentRFSPriceRequest == null || this.maxNotionalAmount.AbsoluteDecimalAmount == 0 || 
                MidRate == 0 || this.isUserClickOverrideButton == true)
            {
                if (this.btnAmountOverride.Visibility == System.Windows.Visibility.Visible)
                {
                    this.UpdateMaxAmountButtonState(false, string.Empty);
                }
                return;
            }

            CurrencyPair ccyPairObj = new CurrencyPair(this.currentRFSPriceRequest.CcyPair);

            // The larger of near and far amounts is checked, e.g. near 2,000,000 and far 3,000,000
            // compare 3,000,000 against the limit.
            decimal dealAmount = Math.Max(this.currentRFSPriceRequest.DealtAmount, this.currentRFSPriceRequest.FarDealtAmount);


            // When the dealt currency is the pair's variable currency the amount is divided by the
            // mid rate first, e.g. 3,000,000 at mid 1.5 compares 2,000,000.
            if (ccyPairObj.VariableCurrency == this.currentRFSPriceRequest.DealtCcy)
            {
                //The amount is in base currency(Eg EURUSD...EUR amount to be converted in USD when comparing)
                dealAmount = dealAmount / MidRate;
            }

            // Exceeding the limit shows the override button with its tooltip and disables both
            // trade buttons; otherwise the button is hidden.
            if (dealAmount > this.maxNotionalAmount.AbsoluteDecimalAmount)
            {
                this.UpdateMaxAmountButtonState(true, this.overrideButtonToolTip);
                return;
            }
            else
            {
                this.UpdateMaxAmountButtonState(false, string.Empty);
            }
        }
        private void UpdateMidSwapPoints()
        {
            // An empty control counts as zero, e.g. bid 10 with an empty offer gives a mid of 5.
            decimal buy = (decimal)(this.upDownBidSwapPoints.Value ?? 0);
            decimal offer = (decimal)(this.upDownOfferSwapPoints.Value ?? 0);

            this.midSwapPoints = (buy + offer) / 2;
        }

        private void CalculateMidSwapPoints(DataSrcRate BidDataSrcRate, DataSrcRate OfferDataSrcRate)
        {
            decimal tempBuySwapPoints = 0;
            decimal tempOfferSwapPoints = 0;

            if (BidDataSrcRate != null)
                tempBuySwapPoints = BidDataSrcRate.ScaledSwapPoints;
            if (OfferDataSrcRate != null)
                tempOfferSwapPoints = OfferDataSrcRate.ScaledSwapPoints;

            // A side missing from the book counts as zero points here as well.
            this.midSwapPoints = (tempBuySwapPoints + tempOfferSwapPoints) / 2;

            // With skew or spread overridden, the user's spread and skew are kept but moved onto
            // the new mid; when frozen the points stay where they are.
            if (this.skewSwapPointsSpread.IsValueOverrriden && !this.freezeCustomerRateUpdate)
            {
                this.UpdatePointsFromMid();
            }
        }

        public void UpdatePointsFromMid()
        {
            // Only acts while the skew control is overridden, so plain book updates never go
            // through here.
            if (!this.skewSwapPointsSpread.IsValueOverrriden)
            {
                return;
            }

            // A mid of exactly zero, which includes both sides missing from the book, zeroes all
            // four controls instead of applying spread and skew.
            if (this.midSwapPoints == 0)
            {
                this.upDownBidSwapPoints.Value = 0.0;
                this.upDownOfferSwapPoints.Value = 0.0;
                this.upDownFinalBidSwapPoints.Value = 0.0;
                this.upDownFinalOfferSwapPoints.Value = 0.0;
            }
            else
            {
                decimal halfSpread = this.skewSwapPointsSpread.Spread / 2;
                // Example: mid 10.5, spread 2 and skew 0.3 give bid 10.5 - 1 + 0.3 = 9.8 and offer
                // 11.8, rounded to the pair's display points precision and copied to the final
                // controls.
                this.upDownFinalBidSwapPoints.Value = this.upDownBidSwapPoints.Value = (double)Math.Round(this.midSwapPoints - halfSpread + this.skewSwapPointsSpread.Skew, this.fxRateBasisObj.GetDisplayPointsPrecision());
                this.upDownFinalOfferSwapPoints.Value = this.upDownOfferSwapPoints.Value = (double)Math.Round(this.midSwapPoints + halfSpread + this.skewSwapPointsSpread.Skew, this.fxRateBasisObj.GetDisplayPointsPrecision());
            }
        }

        private void UpdateControlStateOnRateUpdate()
        {
            // Skew needs both sides priced, while reset, done and freeze need only one.
            this.skewSwapPointsSpread.IsEnabled = (this.peBidSpotRate.IsEnabled && this.peOfferSpotRate.IsEnabled);
            this.btnReset.IsEnabled = (this.peBidSpotRate.IsEnabled || this.peOfferSpotRate.IsEnabled);
            this.btnNtgDone.IsEnabled = (this.peBidSpotRate.IsEnabled || this.peOfferSpotRate.IsEnabled);
            this.btnFreeze.IsEnabled = (this.peBidSpotRate.IsEnabled || this.peOfferSpotRate.IsEnabled);
        }

        private void UpdateCustomerRateUI(DataSrcRate DataSrcRateObj, bool IsBid)
        {
            // Frozen or overridden controls are left untouched, so user-set points survive
            // incoming books.
            if (this.freezeCustomerRateUpdate || this.skewSwapPointsSpread.IsValueOverrriden)
            {
                return;
            }

            FXNumbericUpDownControl swapRateUpDownControl = (IsBid == false ? this.upDownOfferSwapPoints : this.upDownBidSwapPoints);
            FXSDPriceEntryControl spotRatePriceEntryControl = (IsBid == false ? this.peOfferSpotRate : this.peBidSpotRate);
            FXNumbericUpDownControl finalSwapRateUpDownContrl = (IsBid == false ? this.upDownFinalOfferSwapPoints : this.upDownFinalBidSwapPoints);
            Button ccyActionButton = (IsBid == false ? this.btnSellBuy : this.btnBuySell);

            double points = 0.0;
            // "--" is both the placeholder text and the no-price marker that validPrice tests
            // against.
            string spotRateToDisplay = "--";

            if (DataSrcRateObj != null)
            {
                points = (double)DataSrcRateObj.ScaledSwapPoints;
                spotRateToDisplay = DataSrcRateObj.DisplaySpotRate;
            }

            swapRateUpDownControl.Value = points;
            spotRatePriceEntryControl.UpdatePrice(spotRateToDisplay);
            finalSwapRateUpDownContrl.Value = points;

            bool validPrice = (spotRateToDisplay != "--");
            swapRateUpDownControl.IsEnabled = validPrice;
            spotRatePriceEntryControl.IsEnabled = validPrice;
            finalSwapRateUpDownContrl.IsEnabled = validPrice;
            ccyActionButton.IsEnabled = validPrice;
        }

        private void Initialize()
        {
            // The buttons bind to these objects; UpdateBuySellButtonTexts later changes their
            // labels and currency in place.
            this.buySellButtonDataContext = new SDCustomerBuySellButtonText()
            {
                BuySellText = BUY_SELL,
                TermCcy = string.Empty,
                TermCcyVisibility = Visibility.Collapsed
            };


            this.sellBuyButtonDataContext = new SDCustomerBuySellButtonText()
            {
                BuySellText = SELL_BUY,
                TermCcy = string.Empty,
                TermCcyVisibility = Visibility.Collapsed
            };

            this.btnSellBuy.DataContext = this.sellBuyButtonDataContext;
            this.btnBuySell.DataContext = this.buySellButtonDataContext;

            //Prevent number up down text going too far...
            this.upDownBidSwapPoints.Minimum = POINTS_MIN_RANGE;
            this.upDownOfferSwapPoints.Minimum = POINTS_MIN_RANGE;
            this.upDownFinalBidSwapPoints.Minimum = POINTS_MIN_RANGE;
            this.upDownFinalOfferSwapPoints.Minimum = POINTS_MIN_RANGE;
            this.upDownBidSwapPoints.Maximum = POINTS_MAX_RANGE;
            this.upDownOfferSwapPoints.Maximum = POINTS_MAX_RANGE;
            this.upDownFinalBidSwapPoints.Maximum = POINTS_MAX_RANGE;
            this.upDownFinalOfferSwapPoints.Maximum = POINTS_MAX_RANGE;

            // Each handler is attached once here, as Initialize runs only from the constructor.
            this.btnAmountOverride.Click += new RoutedEventHandler(this.OnAmountOverrideButtonClick);
            this.btnBuySell.Click += new RoutedEventHandler(this.OnBuySellClicked);
            this.btnSellBuy.Click += new RoutedEventHandler(this.OnSellBuyClicked);
            // Both skew and spread changes lead to the same handler,
            // HandleSwapPointsSkewSpreadUpdate.
            this.skewSwapPointsSpread.SpreadUpdated += OnSwapPointsSpreadUpdated;
            this.skewSwapPointsSpread.SkewUpdated += OnSwapPointsSkewUpdated;
            this.expiryTimeUpdater = new System.Action(this.UpdateExpiryTimeControls);
        }
        #endregion

        #region Swap Points event handlers related functions
        private void OnSwapPointsSkewUpdated(object sender, SkewUpdatedEventArgs e)
        {
            this.HandleSwapPointsSkewSpreadUpdate();
        }

        private void OnSwapPointsSpreadUpdated(object sender, SpreadUpdatedEventArgs e)
        {
            this.HandleSwapPointsSkewSpreadUpdate();
        }

        private void HandleSwapPointsSkewSpreadUpdate()
        {
            // Updates raised while the override flag is off change nothing here and raise no
            // event.
            if (!this.skewSwapPointsSpread.IsValueOverrriden)
            {
                return;
            }

            this.UpdatePointsFromMid();

            if (this.SkewSpreadUpdated != null)
            {
                this.SkewSpreadUpdated(this, new EventArgs());
            }
        }

        #endregion
        #region expiry time controls
        /// <summary>
        /// Also resets skew, spread and the text placeholders, then refreshes the freeze button,
        /// which clears all override flags when not frozen.
        /// </summary>
        private void ClearPrice()
        {
            //Clear Actual Price (A NULL price will disable controls where appropriate)
            this.upDownBidSwapPoints.Value = null;
            this.upDownOfferSwapPoints.Value = null;

            this.upDownFinalBidSwapPoints.Value = null;
            this.upDownFinalOfferSwapPoints.Value = null;

            this.peBidSpotRate.ClearPrice();
            this.peOfferSpotRate.ClearPrice();

            this.skewSwapPointsSpread.Spread = 0;
            this.skewSwapPointsSpread.Skew = 0;

            this.txtBlockFinalMidSwapPoints.Text = "--";
            this.txtBlockBidPnL.Text = "--";
            this.txtBlockOfferPnL.Text = "--";
            this.UpdateFreezeButtonState();
        }

        /// <summary>
        /// Sets every rate control and action button to the same state; UpdateUI later enables each
        /// side separately.
        /// </summary>
        private void UpdateRateControlStates(bool Enabled)
        {
            this.peOfferSpotRate.IsEnabled = Enabled;
            this.peBidSpotRate.IsEnabled = Enabled;

            this.upDownBidSwapPoints.IsEnabled = Enabled;
            this.upDownFinalBidSwapPoints.IsEnabled = Enabled;
            this.upDownOfferSwapPoints.IsEnabled = Enabled;
            this.upDownFinalOfferSwapPoints.IsEnabled = Enabled;
            this.skewSwapPointsSpread.IsEnabled = Enabled;

            this.btnBuySell.IsEnabled = Enabled;
            this.btnSellBuy.IsEnabled = Enabled;
            this.btnNtgDone.IsEnabled = Enabled;
            this.btnReset.IsEnabled = Enabled;
            this.btnFreeze.IsEnabled = Enabled;
        }

        private void HandleRFSViewStateChange()
        {
           
            // States not listed here leave the control unchanged.
            switch (this.rfsViewState)
            {
                case RFSViewStates.RFS_NEW_REQUEST:
                    this.ClearPrice();
                    if (this.expiryTimer != null)
                    {
                        // Change(-1, -1) stops the timer without disposing it, so
                        // RFS_RATE_REQUEST_SENT can restart the same instance.
                        this.expiryTimer.Change(-1, -1);
                    }

                    // Reads userOptions, so this state must not be entered before
                    // InitializePostLogin.
                    this.expiryCount = this.userOptions.ICCOptionsObj.RFSExpiryTime;
                    this.expiryStatusProgressBar.Value = this.expiryStatusProgressBar.Maximum;
                    this.textBlockExpiryTimeRemaining.Text = Converter.ConvertToString(this.userOptions.ICCOptionsObj.RFSExpiryTime);

                    this.isUserClickOverrideButton = false;
                    this.UpdateMaxAmountButtonState(false, string.Empty);

                    this.progressBarPanel.Visibility = System.Windows.Visibility.Collapsed;

                    //Disable Rate Controls...
                    this.UpdateRateControlStates(false);

                    break;
                case RFSViewStates.RFS_RATE_REQUEST_SENT:
                    if (this.expiryTimer == null)
                    {
                        // Created without a due time, so it does not fire until the Change call
                        // below.
                        this.expiryTimer = new System.Threading.Timer(this.OnExpiryTimerTick);
                    }
                    this.expiryTimer.Change(1000, 1000); //Start in 1 second and continue to track ticks 1 per second
                    break;
                case RFSViewStates.RFS_NTG_REQUEST_SENT:
                    // Only the done button is disabled; the trade buttons stay as they are.
                    this.btnNtgDone.IsEnabled = false;
                    break;
                case RFSViewStates.RFS_RATE_DEFAULT:
                    this.textBlockExpiryTimeRemaining.Text = Converter.ConvertToString(this.userOptions.ICCOptionsObj.RFSExpiryTime);
                    break;
                case RFSViewStates.RFS_ACCEPT_REQUEST_SENT:
                    this.btnBuySell.IsEnabled = false;
                    this.btnSellBuy.IsEnabled = false;
                    break;
                case RFSViewStates.RFS_REQUEST_EXPIRED:
                    //Disable Rate Controls...
                    this.UpdateRateControlStates(false);

                    //Any other case should be triggered by controller...
                    break;
            }
        }

        private void UpdateMaxAmountButtonState(bool IsVisible, string ToolTip)
        {
            // The tooltip content is set together with visibility so a hidden button never keeps a
            // stale limit message.
            if (IsVisible)
            {
                this.btnAmountOverride.Visibility = System.Windows.Visibility.Visible;
                this.toolTipButtonAmountOverride.Content = ToolTip;
                // While the limit is exceeded both trade buttons stay disabled. Hiding the button
                // re-enables each one only when its side's spot rate control is enabled.
                this.btnBuySell.IsEnabled = false;
                this.btnSellBuy.IsEnabled = false;
            }
            else if (!IsVisible)
            {
                this.btnAmountOverride.Visibility = System.Windows.Visibility.Collapsed;
                this.toolTipButtonAmountOverride.Content = string.Empty;
                this.btnBuySell.IsEnabled = this.peBidSpotRate.IsEnabled;
                this.btnSellBuy.IsEnabled = this.peOfferSpotRate.IsEnabled;
            }


        }

        private void UpdateExpiryTimeControls()
        {
            // Timer ticks arrive on thread-pool threads, so the call is queued to the UI thread
            // and rerun there.
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke(expiryTimeUpdater);
            }
            else
            {
                
                //The server expiry count, sent with each price update from datahub.. needed for hedging rules this
                //should only be used to prevent additional expiry time after the rules time has been exceeded
                int remainingTime = this.serverExpiryCount < this.expiryCount ? this.serverExpiryCount : this.expiryCount;
                // Only the server count can drive this negative, since expiryCount stops at zero.
                if (remainingTime < 0)
                {
                    //Hide In View State
                    this.progressBarPanel.Visibility = System.Windows.Visibility.Collapsed;
                    return;
                }

                // Example: server 8 and local 12 give 8 remaining; with a configured expiry of 20
                // the bar shows 8 / 20 * 100 = 40.
                double newProgressValue = ((double)remainingTime / (double)this.userOptions.ICCOptionsObj.RFSExpiryTime) * 100.0f;
                // A configured expiry of 0 gives NaN for 0 remaining, clamped to the minimum, and
                // infinity for anything more, clamped to the maximum.
                if (double.IsNaN(newProgressValue) || newProgressValue < this.expiryStatusProgressBar.Minimum)
                {
                    newProgressValue = this.expiryStatusProgressBar.Minimum;
                }
                else if (newProgressValue > this.expiryStatusProgressBar.Maximum)
                {
                    newProgressValue = this.expiryStatusProgressBar.Maximum;
                }

                this.textBlockExpiryTimeRemaining.Text = Converter.ConvertToString(remainingTime);
                this.expiryStatusProgressBar.Value = newProgressValue;
            }
        }

        private void ShowExpiryTimePanel()
        {
            // Visibility is only set when it changes, as UpdateUI calls this on every book with a
            // spot rate.
            if (this.progressBarPanel.Visibility != Visibility.Visible)
            {
                this.progressBarPanel.Visibility = System.Windows.Visibility.Visible;
            }
        }


        #endregion


        private void UpdateFreezeButtonState()
        {
            // Unfrozen shows freeze and hides reset, and clears override flags on every rate
            // control and the skew control so incoming books apply again.
            if (this.freezeCustomerRateUpdate == false)
            {
                this.btnFreeze.Visibility = System.Windows.Visibility.Visible;
                this.btnReset.Visibility = System.Windows.Visibility.Collapsed;
                this.peBidSpotRate.PriceOverriden = false;
                this.peOfferSpotRate.PriceOverriden = false;
                this.upDownOfferSwapPoints.PriceOverriden = false;
                this.upDownFinalOfferSwapPoints.PriceOverriden = false;
                this.upDownBidSwapPoints.PriceOverriden = false;
                this.upDownFinalBidSwapPoints.PriceOverriden = false;
                this.skewSwapPointsSpread.IsValueOverrriden = false;
                this.borderPriceFreeze.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Frozen swaps to the reset button and shows the freeze border; override flags are
                // left as they are.
                this.btnFreeze.Visibility = System.Windows.Visibility.Collapsed;
                this.btnReset.Visibility = System.Windows.Visibility.Visible;
                this.borderPriceFreeze.Visibility = Visibility.Visible;
            }
        }

    }
}

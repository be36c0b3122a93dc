/*
 * Collects and checks the settings of a time-sliced algorithmic order: total amount, execution
 * time, clip size and interval with optional randomisation, a no-worse-than price, a range, a
 * start time and the action at expiry. It runs in one of three modes, Normal, LitSwitchAlgo or
 * DarkSwitchAlgo, which change the layout, the order type and some limits. The constructor fixes
 * the mode and the height figures, and Initialize seeds the inputs from a fresh TradingAlgo before
 * wiring the handlers; InitializePostLogin later loads options, reference data and the minimum
 * clip size. The host view then drives currency-pair changes and market-book updates into it. Each
 * Validate method sets a validity property whose setter refreshes the host's submit button, and
 * UpdateOrderRequestParameters copies the inputs into the TradingAlgo. Editing the amount, time,
 * clip size or interval recalculates the other clip value, steered by recentlyModifiedClip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.Data;
using BrameVan.Portable.Utils;
using BrameVan.Portable.MathUtils;
using Telerik.Windows.Controls.GridView;
using BrameVan.Common.Utils;
using static BrameVan.Common.Utils.ValidationUtils;
using BrameVan.Common.Utils;
using BrameVan.Common.RefData;

namespace PrineLia.UI
{
    public partial class TWAPOrderInputEntryControl : UserControl, IOrderInputEntryControl
    {
        /// <summary>
        /// Heights the host reads through GetControlHeight. The two TWAP figures are not constants
        /// because the constructor and InitializePostLogin adjust them by mode. Example: the
        /// collapsed TWAP height is 422 - 192 + 36 = 266; in DarkSwitchAlgo mode both drop by 54,
        /// giving 368 expanded and 212 collapsed. The algo collapsed height is 458 - 228 + 36 =
        /// 266.
        /// </summary>
        private const double CONTROL_HEIGHT_ALGO_MODE = 458;
        private double CONTROL_HEIGHT_TWAP_MODE = 422;
        private double CONTROL_HEIGHT_TWAP_MODE_CLIP_DETAILS_COLLAPSED;
        private readonly double CONTROL_HEIGHT_ALGO_MODE_CLIP_DETAILS_COLLAPSED;
        /// <summary>
        /// Row heights in pixels for the clip-details expander and for the rows that some modes
        /// hide. The constructor and InitializePostLogin subtract or add them to the control
        /// heights.
        /// </summary>
        private const double ROW_CLIP_DETAILS_EXPANDED_HEIGHT = 192;
        private const double ROW_CLIP_DETAILS_EXPANDED_ALGO_MODE_HEIGHT = 228;
        private const double ROW_NO_WORSE_THAN_HEIGHT = 54;
        private const double ROW_CLIP_DETAILS_COLLAPSED_HEIGHT = 36;
        private const double ROW_ENABLE_FILLS_AT_MIDRATE = 38;
        /// <summary>
        /// ValidateTotalExecutionTime rejects anything under this many seconds; for example, 4
        /// seconds fails and 5 passes.
        /// </summary>
        private const int MIN_EXECUTION_TIME_SECONDS = 5;
        /// <summary>
        /// Fallback clip-size step, used until GetMinClipSize reads a positive value from the login
        /// response. Every rounded clip size is a multiple of the step in use.
        /// </summary>
        private const long DEFAULT_MIN_CLIP_SIZE = 10000;
        /// <summary>
        /// GetIntialClipInterval never returns more than this many seconds and also falls back to
        /// it when its calculation throws.
        /// </summary>
        private const int MIN_CLIP_INTERVAL = 5;
        /// <summary>
        /// Inclusive bounds that ValidateRange applies to the execution range when the range box is
        /// ticked.
        /// </summary>
        private const double MIN_RANGE_VALUE = 0;
        private const double MAX_RANGE_VALUE = 999;
        private const double START_TIME_LABEL_WIDTH = 75;
        /// <summary>
        /// Serves three purposes: the smallest order amount allowed for non-metal pairs, the floor
        /// LoadOrderSize applies, and the starting show and clip amount in LitSwitchAlgo mode.
        /// </summary>
        private const string NON_METAL_CCY_PAIR_DEFAULT_ORDER_AMT = "1M";
        /// <summary>
        /// Starts false, unlike the other validity flags. Only IsControlValid in LitSwitchAlgo mode
        /// reads it, so a lit-switch order stays blocked until ValidateShowAmount has passed once.
        /// </summary>
        private bool isShowAmountValid = false;

        public event System.EventHandler OrderSubmitRequested;
        public event System.EventHandler TWAPControlSizeChanged;

        /// <summary>
        /// Lets UpdateMarketRateError re-post itself to the UI thread through
        /// Dispatcher.BeginInvoke when a market update arrives on another thread.
        /// </summary>
        private delegate void UpdateMarketRateErrorEventHandler(bool IsBidPriceValid, bool IsOfferPriceValid);

        /// <summary>
        /// Initialize sets both delegates, pointing them at UpdatePriceContol and
        /// UpdateMarketRateError. Those methods use them to re-enter themselves on the dispatcher
        /// thread.
        /// </summary>
        private UpdateUIEventHandler uiUpdater = null;
        private UpdateMarketRateErrorEventHandler updateMarketRateError = null;

        /// <summary>
        /// Brushes for the dealt-currency button. The base pair is captured from the button in
        /// Initialize, and the term pair comes from resources with fixed fallbacks. ApplyTheme
        /// reloads all four from resources, and SetDealtCcyColor picks one pair depending on
        /// whether the base currency is dealt.
        /// </summary>
        private Brush dealtCcyBaseBackColor = null;
        private Brush dealtCcyBaseForeColor = null;
        private Brush dealtCcyTermBackColor = null;
        private Brush dealtCcyTermForeColor = null;
        /// <summary>
        /// Host view that supplies the selected pair, the view id for market data, the summary text
        /// block and the submit button. Both constructors leave it null.
        /// </summary>
        private OrderEntryView orderEntryView;
        /// <summary>
        /// Reference-rate display owned by the host. Market updates are shown in it, and
        /// UpdateMarketRateError marks its bid and offer controls with errors.
        /// </summary>
        private RefernceMarketRateControl referenceMarketRateControl = null;
        /// <summary>
        /// Created in Initialize with the order type that matches the mode. Its defaults seed the
        /// inputs, and UpdateOrderRequestParameters writes the user's settings back into it;
        /// TradingAlgoObj exposes it to the host.
        /// </summary>
        private TradingAlgo tradingAlgo = null;
        private Options userOptions = null;
        private FXIRefData fxiRefData = null;
        /// <summary>
        /// Set in HandleCurrencyPairChange. The dealt-currency toggle, the trade-side choice and
        /// the mid-rate eligibility check all read its base and variable currencies.
        /// </summary>
        private CurrencyPair selectedCcyPair = null;
        private string selectedDealtCcy = null;
        /// <summary>
        /// Remembers which clip value the user typed last. Size is set while the clip-size box has
        /// keyboard focus, and Interval while the interval picker has it. HandleOrderAmountChange
        /// then keeps that value and recalculates the other; any value other than Size leads to the
        /// clip size being recalculated.
        /// </summary>
        private ClipDetails recentlyModifiedClip;
        private TWAPControlMode twapControlMode = TWAPControlMode.Normal;
        /// <summary>
        /// Mid rate from the last market book that reached UpdatePriceContol. It stays 0 until
        /// then, and while it is 0 ValidateMaxClipSizeAmount skips the term-to-base conversion.
        /// </summary>
        private decimal midRate = 0;
        /// <summary>
        /// Minimum clip size as an Amount, built in InitializePostLogin; only the minimum-clip-size
        /// error message uses it.
        /// </summary>
        private Amount minClipSizeAmount;
        private Amount orderAmount, showAmount;
        /// <summary>
        /// Result of the latest ValidateInputControls call. Each call replaces it, and it is also
        /// what that method returns.
        /// </summary>
        private ValidationResult validationResult;
        /// <summary>
        /// Backing fields for the validity properties at the end of the class. They start true so
        /// the submit button is not blocked before the first validation, and each property setter
        /// refreshes the button.
        /// </summary>
        private bool isOrderAmountValid = true;
        private bool isNoWorseThanPriceValid = true;
        private bool isRangeValid = true;
        private bool isClipSizeValid = true;
        private bool isTotalExecutionTimeValid = true;
        private bool isClipIntervalValid = true;
        private bool isStartTimeValid = true;
        private bool isMarketRateValid = true;
        /// <summary>
        /// Clip-size step used for the minimum check and for every rounding. It holds the default
        /// until InitializePostLogin replaces it, so the clip size that Initialize writes is based
        /// on the default.
        /// </summary>
        long minClipSize = DEFAULT_MIN_CLIP_SIZE;

        /// <summary>
        /// Builds the control without a host view or mode, so the mode stays Normal and
        /// orderEntryView stays null.
        /// </summary>
        public TWAPOrderInputEntryControl()
        {
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// Main constructor. The mode has to be stored before Initialize runs, because Initialize
        /// chooses the order type and the layout from it.
        /// </summary>
        public TWAPOrderInputEntryControl(OrderEntryView OrderEntryViewObj, TWAPControlMode TWAPControlMode)
        {
            InitializeComponent();
            this.orderEntryView = OrderEntryViewObj;
            this.referenceMarketRateControl = orderEntryView.ReferenceMarketRateControlObj;
            this.twapControlMode = TWAPControlMode;
            if (this.orderEntryView != null)
            {
                // UpdateOrderSummary does nothing while the summary expander is closed, so the
                // summary is rebuilt each time the expander opens.
                this.orderEntryView.expanderOrderSummary.Expanded += OnOrderSummaryExpanded;
            }
            Initialize();
            // Collapsed TWAP height: the expanded clip row is swapped for the collapsed one. With
            // the defaults this is 422 - 192 + 36 = 266.
            this.CONTROL_HEIGHT_TWAP_MODE_CLIP_DETAILS_COLLAPSED = this.CONTROL_HEIGHT_TWAP_MODE - ROW_CLIP_DETAILS_EXPANDED_HEIGHT + ROW_CLIP_DETAILS_COLLAPSED_HEIGHT;
            // In DarkSwitchAlgo mode Initialize sets the no-worse-than row to zero height, so both
            // TWAP heights lose that row's 54 pixels.
            if (this.twapControlMode == TWAPControlMode.DarkSwitchAlgo)
            {
                this.CONTROL_HEIGHT_TWAP_MODE_CLIP_DETAILS_COLLAPSED -= ROW_NO_WORSE_THAN_HEIGHT;
                this.CONTROL_HEIGHT_TWAP_MODE -= ROW_NO_WORSE_THAN_HEIGHT;
            }
            // Algo-mode collapsed height, used by LitSwitchAlgo: 458 - 228 + 36 = 266.
            this.CONTROL_HEIGHT_ALGO_MODE_CLIP_DETAILS_COLLAPSED = CONTROL_HEIGHT_ALGO_MODE - ROW_CLIP_DETAILS_EXPANDED_ALGO_MODE_HEIGHT + ROW_CLIP_DETAILS_COLLAPSED_HEIGHT;
        }

        #region IOrderInputEntryControl Members

        /// <summary>
        /// Must run once the login data exists, because it reads the application options, the
        /// reference data, the user's trading mode and the login response.
        /// </summary>
        public void InitializePostLogin()
        {
            userOptions = AppData.OptionsObj as Options;
            fxiRefData = AppData.FXIRefDataObj as FXIRefData;
            // The mid-rate fills option stays only in Normal mode when the user's OCX trading mode
            // is UseOcxPricing. In every other case it is unticked, hidden and its rows are set to
            // zero height.
            if ((this.twapControlMode == TWAPControlMode.Normal && (AppData.UserPermissionsObj.OCXTradingMode != OCXTradingModes.UseOcxPricing)) ||
                this.twapControlMode == TWAPControlMode.DarkSwitchAlgo || this.twapControlMode == TWAPControlMode.LitSwitchAlgo)
            {
                checkBoxEnableFillsAtMidRate.IsChecked = false;
                checkBoxEnableFillsAtMidRate.Visibility = Visibility.Collapsed;
                rowEnableFillsAtMidRateSeparator.Height = new GridLength(0, GridUnitType.Pixel);
                rowEnableFillsAtMidRate.Height = new GridLength(0, GridUnitType.Pixel);
            }
            // If the mid-rate row is still visible in Normal mode, both TWAP heights grow by its
            // 38 pixels. For example, 422 becomes 460 and 266 becomes 304.
            if (this.twapControlMode == TWAPControlMode.Normal && checkBoxEnableFillsAtMidRate.Visibility == Visibility.Visible)
            {
                CONTROL_HEIGHT_TWAP_MODE = CONTROL_HEIGHT_TWAP_MODE + ROW_ENABLE_FILLS_AT_MIDRATE;
                CONTROL_HEIGHT_TWAP_MODE_CLIP_DETAILS_COLLAPSED = CONTROL_HEIGHT_TWAP_MODE_CLIP_DETAILS_COLLAPSED + ROW_ENABLE_FILLS_AT_MIDRATE;
            }
            // Replaces the default clip-size step with the server value, if one is usable, before
            // later validations and roundings use it.
            minClipSize = GetMinClipSize();
            minClipSizeAmount = new Amount((decimal)minClipSize);
            UpdateNumberFormat();
            orderStartTimeControl.ApplySettings();
        }

        /// <summary>
        /// Entry point for market-data ticks. The book is looked up by the host's view id, and if
        /// no book is found nothing happens. The book is then shown in the reference control,
        /// checked for a usable top of book, and used to record the mid rate and perhaps seed the
        /// no-worse-than price.
        /// </summary>
        public void HandleMarketBookUpdateAvailable()
        {
            MarketDataBook oMarketDataBook = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(orderEntryView.ViewId);
            if (oMarketDataBook == null)
            {
                return;
            }

            referenceMarketRateControl.UpdateUI(oMarketDataBook);
            ValidateMarketRate(oMarketDataBook);
            UpdatePriceContol(oMarketDataBook);
        }

        /// <summary>
        /// Benchmark updates have no effect on this control.
        /// </summary>
        public void HandleBenchMarkUpdateAvailable()
        {

        }

        /// <summary>
        /// Rebuilds the whole panel for a newly selected pair and returns at once if no pair is
        /// selected. The steps run in order because each one reads what the previous one set: first
        /// the amount, then the range (which depends on the amount), the quote convention, the
        /// dealt currency and the mid-rate eligibility.
        /// </summary>
        public void HandleCurrencyPairChange()
        {
            if (string.IsNullOrEmpty(orderEntryView.SelectedCcyPair))
                return;

            selectedCcyPair = new CurrencyPair(orderEntryView.SelectedCcyPair);
            tradingAlgo.CcyPair = orderEntryView.SelectedCcyPair;
            // Passing true reverts to the default size for the new pair instead of keeping the
            // previous pair's amount.
            this.LoadOrderSize(true);
            SetRangeValue();
            UpdatePriceEntryControlQuoteConvention();
            // Null is not one of the pair's currencies, so SetDealtCcy falls back to the base
            // currency.
            SetDealtCcy(null);
            EnableDisableControls();
            // The price is cleared first because UpdatePriceContol only seeds a no-worse-than
            // price while the control holds zero. Without this step the next book would leave the
            // previous pair's price in place.
            priceControlNoWorseThan.ClearPrice();
            HandleMarketBookUpdateAvailable();
            SetPriceControlValue();
            // Revalidates the amount and recalculates the clip size or interval for the new
            // default amount, then refreshes the summary.
            HandleOrderAmountChange();
            UpdateOrderSummary();
        }

        /// <summary>
        /// Restores an action-at-expiry choice if neither radio button is checked, then runs the
        /// full pair refresh.
        /// </summary>
        public void HandleOrderTypeSelectionChange()
        {
            SetActionAtExpiry();
            HandleCurrencyPairChange();
        }

        /// <summary>
        /// A reset request from the host has no effect here.
        /// </summary>
        public void HandleResetButtonClick()
        {

        }

        /// <summary>
        /// Reloads the order size, reverting to the default only when the user's option asks for
        /// that, then refreshes the start-time settings and the summary.
        /// </summary>
        public void ApplySettings()
        {
            this.LoadOrderSize(this.userOptions.RevertToDefaultSizeAfterPriceTaking());
            this.orderStartTimeControl.ApplySettings();
            UpdateOrderSummary();
        }

        /// <summary>
        /// Reformats the amount and show-amount texts after the number format changes. If a text
        /// cannot be reformatted, it is replaced by the configured default instead of being kept in
        /// the old format.
        /// </summary>
        public void HandleNumberFormattingChange()
        {
            this.UpdateNumberFormat();
            string dealtAmount = this.orderAmountInputControl.textBoxAmount.Text;
            // The formatter rewrites the text through the ref argument and returns whether it
            // succeeded. The text box is only assigned when the text really changed, which avoids
            // firing TextChanged and its recalculations for nothing.
            bool bCheck = FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref dealtAmount, false);
            if (bCheck)
            {
                if (orderAmountInputControl.textBoxAmount.Text != dealtAmount)
                    this.orderAmountInputControl.textBoxAmount.Text = dealtAmount;
            }
            else
            {
                Options oOptions = AppData.OptionsObj as Options;
                // An empty current amount combined with RevertToDefault true always returns the
                // options' default Buy-side size for the pair.
                orderAmountInputControl.textBoxAmount.Text = GetOrderSize(orderEntryView.SelectedCcyPair, String.Empty, OrderSides.Buy, true);
            }

            // An empty show amount is left as it is. A show amount that cannot be reformatted
            // falls back to the pair's default show size.
            string showAmount = textBoxShowAmount.Text;
            if (!string.IsNullOrEmpty(showAmount))
            {
                bCheck = FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref showAmount, false);
                if (bCheck)
                {
                    if (textBoxShowAmount.Text != showAmount)
                    {
                        this.textBoxShowAmount.Text = showAmount;
                    }
                }
                else
                {
                    Options oOptions = AppData.OptionsObj as Options;
                    textBoxShowAmount.Text = oOptions.FXIOptionsObj.GetDefaultShowSize(orderEntryView.SelectedCcyPair);
                }
            }
        }

        /// <summary>
        /// Reads the currency straight from the toggle button's content, which SetDealtCcy and
        /// ToggleDealtCcy keep in step with selectedDealtCcy.
        /// </summary>
        public string GetDealtCcy()
        {
            return this.orderAmountInputControl.buttonDealtCcy.Content as string;
        }

        /// <summary>
        /// Normal and DarkSwitchAlgo use the TWAP heights, and LitSwitchAlgo uses the algo heights;
        /// the expander's state picks between the expanded and collapsed figure. Example:
        /// LitSwitchAlgo with clip details collapsed returns 266.
        /// </summary>
        public double GetControlHeight()
        {
            double height = CONTROL_HEIGHT_TWAP_MODE;
            if (expanderClipDetails.IsExpanded)
            {
                height = ((twapControlMode == TWAPControlMode.Normal) || (twapControlMode == TWAPControlMode.DarkSwitchAlgo)) ? CONTROL_HEIGHT_TWAP_MODE : CONTROL_HEIGHT_ALGO_MODE;
            }
            else
            {
                height = ((twapControlMode == TWAPControlMode.Normal) || (twapControlMode == TWAPControlMode.DarkSwitchAlgo)) ? CONTROL_HEIGHT_TWAP_MODE_CLIP_DETAILS_COLLAPSED : CONTROL_HEIGHT_ALGO_MODE_CLIP_DETAILS_COLLAPSED;
            }
            return height;
        }

        /// <summary>
        /// Runs every validator in turn without stopping at the first failure. Each one also
        /// updates its validity property and its on-screen error. Failing controls are mapped to a
        /// short message, and IsValid is true only when no entry was added.
        /// </summary>
        public ValidationResult ValidateInputControls()
        {
            validationResult = new ValidationResult();
            if (!ValidateOrderAmount())
            {
                validationResult.Errors[orderAmountInputControl.textBoxAmount] = "Invalid Order Amount.";
            }
            if (!ValidateTotalExecutionTime())
            {
                validationResult.Errors[timePickerTotalExecutionTime] = "Invalid Total Execution Time.";
            }
            if (!ValidateNoWorseThanPriceContol())
            {
                validationResult.Errors[priceControlNoWorseThan] = "Invalid No Worse Than Price";
            }
            if (!ValidateRange())
            {
                validationResult.Errors[numericUpDownRange] = "Invalid Range.";
            }
            // The maximum-size check is skipped here (false). A clip over the limit still fails as
            // long as the override button is visible, which is the case until the user clicks it
            // or a later check passes.
            if (!ValidateClipSize(false) || btnClipSizeOverride.Visibility == Visibility.Visible)
            {
                validationResult.Errors[textBoxClipSize] = "Invalid Clip Size.";
            }
            if (!ValidateClipInterval())
            {
                validationResult.Errors[timePickerClipInterval] = "Invalid Clip Interval";
            }
            if (!ValidateStartTime())
            {
                validationResult.Errors[orderStartTimeControl] = "Invalid Start Time.";
            }
            // The show amount only exists in LitSwitchAlgo mode, so it is checked only there.
            if ((twapControlMode == TWAPControlMode.LitSwitchAlgo) && !ValidateShowAmount())
            {
                validationResult.Errors[textBoxShowAmount] = "Invalid Show Amount.";
            }
            if (validationResult.Errors == null || validationResult.Errors.Count == 0)
            {
                validationResult.IsValid = true;
            }
            else
            {
                validationResult.IsValid = false;
            }
            return validationResult;
        }

        /// <summary>
        /// Removes any leftover errors from the host's pair combo and rate controls, then rebuilds
        /// the panel for the current pair.
        /// </summary>
        public void LoadUI()
        {
            if (orderEntryView != null)
            {
                UIHelpers.ClearValidationError(orderEntryView.comboCcyPair);
                UIHelpers.ClearValidationError(referenceMarketRateControl.bidPriceControl);
                UIHelpers.ClearValidationError(referenceMarketRateControl.offerPriceControl);
            }
            HandleCurrencyPairChange();
        }

        /// <summary>
        /// Empties the reference rates and the no-worse-than price and removes the
        /// market-unavailable marks. A later book update can seed the price again, because
        /// UpdatePriceContol only fills an empty control.
        /// </summary>
        public void ClearPrices()
        {
            referenceMarketRateControl.ClearPrices();
            UIHelpers.ClearValidationError(referenceMarketRateControl.bidPriceControl);
            UIHelpers.ClearValidationError(referenceMarketRateControl.offerPriceControl);
            priceControlNoWorseThan.ClearPrice();
        }

        /// <summary>
        /// Reapplies brushes, fonts and styles from the application resources to every part of the
        /// panel. Any exception is logged, and the remaining theme steps are skipped.
        /// </summary>
        public void ApplyTheme()
        {
            try
            {
                if ((orderEntryView != null) && (orderEntryView.ReferenceMarketRateControlObj != null))
                {
                    orderEntryView.ReferenceMarketRateControlObj.ApplyTheme();
                }

                this.orderAmountInputControl.ApplyTheme();

                textBlockAlgoType.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                textBlockAlgoType.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

                textBlockAlgoTypeValue.Foreground = Application.Current.Resources["oepOrderTypeSelectedButtonBackground"] as Brush;
                textBlockAlgoTypeValue.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

                separator1.ApplyTheme();

                textBlockParametersLabel.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                textBlockParametersLabel.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

                textBlockTotalExecutionTime.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                textBlockTotalExecutionTime.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

                timePickerTotalExecutionTime.ApplyTheme();
                timePickerTotalExecutionTime.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                timePickerTotalExecutionTime.SetValue(Validation.ErrorTemplateProperty, Application.Current.Resources["validationErrorTemplate"]);
                checkBoxNoWorseThan.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                checkBoxNoWorseThan.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                checkBoxNoWorseThan.Style = Application.Current.Resources["FXICheckBoxStyle"] as System.Windows.Style;
                priceControlNoWorseThan.ApplyTheme();

                separator2.ApplyTheme();

                clipDetailsHeaderTextBlock.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                clipDetailsHeaderTextBlock.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

                borderClipSize.BorderBrush = Application.Current.Resources["oepSectionSeparatorForeColor"] as Brush;

                textBlockClipSize.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                textBlockClipSize.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBoxClipSize.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBoxClipSize.Style = Application.Current.Resources["FXITextBoxStyle"] as Style;
                textBoxClipSize.SetValue(Validation.ErrorTemplateProperty, Application.Current.Resources["validationErrorTemplate"]);

                sliderRandomizeSize.Style = Application.Current.Resources["FXIRadSliderStyle"] as Style;
                checkBoxRange.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                checkBoxRange.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                checkBoxRange.Style = Application.Current.Resources["FXICheckBoxStyle"] as System.Windows.Style;
                numericUpDownRange.Style = Application.Current.Resources["FXIRadNumericUpDownStyle"] as System.Windows.Style;
                numericUpDownRange.SetValue(Validation.ErrorTemplateProperty, Application.Current.Resources["validationErrorTemplate"]);

                checkBoxRandomizeSize.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                checkBoxRandomizeSize.Style = Application.Current.Resources["FXICheckBoxStyle"] as System.Windows.Style;
                checkBoxRandomizeSize.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

                checkBoxRandomizeInterval.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                checkBoxRandomizeInterval.Style = Application.Current.Resources["FXICheckBoxStyle"] as System.Windows.Style;
                checkBoxRandomizeInterval.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBlockRandomizeSizePercent.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBlockRandomizeSizeRange.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                // Reapplies the enabled or disabled brushes for the randomize-size texts, because
                // the resources behind them may have changed.
                SetRandomizeSizeForeColor(checkBoxRandomizeSize.IsChecked.Value);
                borderClipInterval.BorderBrush = Application.Current.Resources["oepSectionSeparatorForeColor"] as Brush;
                textBlockClipInterval.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                textBlockClipInterval.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

                timePickerClipInterval.ApplyTheme();
                timePickerClipInterval.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                timePickerClipInterval.SetValue(Validation.ErrorTemplateProperty, Application.Current.Resources["validationErrorTemplate"]);
                sliderRandomizeInterval.Style = Application.Current.Resources["FXIRadSliderStyle"] as Style;
                textBlockRandomizeIntervalPercent.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBlockRandomizeIntervalRange.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                SetRandomizeIntervalForeColor(checkBoxRandomizeInterval.IsChecked.Value);
                separator3.ApplyTheme();

                separator4.ApplyTheme();

                orderStartTimeControl.ApplyTheme();

                separator5.ApplyTheme();

                textAction.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                textAction.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                radioBtnCancel.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                radioBtnFill.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                radioBtnCancel.Style = Application.Current.Resources["FXIRadioButtonStyle"] as System.Windows.Style;
                radioBtnFill.Style = Application.Current.Resources["FXIRadioButtonStyle"] as System.Windows.Style;

                // Replaces the dealt-currency brushes with the theme's values. Resources that are
                // missing or not SolidColorBrush give null here, with no fallback.
                dealtCcyBaseBackColor = Application.Current.Resources["FXIDealtCcyButtonBackColor"] as SolidColorBrush;
                dealtCcyBaseForeColor = Application.Current.Resources["FXIDealtCcyButtonForeColor"] as SolidColorBrush;
                dealtCcyTermBackColor = Application.Current.Resources["dcbTermCcyBackground"] as SolidColorBrush;
                dealtCcyTermForeColor = Application.Current.Resources["dcbTermCcyForeground"] as SolidColorBrush;

                // Before a pair is selected selectedCcyPair is null, so reading BaseCurrency
                // throws. The empty catch keeps the rest of the theme being applied.
                try
                {
                    string DealtCcyText = this.orderAmountInputControl.buttonDealtCcy.Content as string;
                    bool BaseCcySelected = true;
                    if (selectedCcyPair.BaseCurrency != DealtCcyText)
                    {
                        BaseCcySelected = false;
                    }
                    SetDealtCcyColor(BaseCcySelected);
                }
                catch { }

                separator6.ApplyTheme();

                checkBoxEnableFillsAtMidRate.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                checkBoxEnableFillsAtMidRate.Style = Application.Current.Resources["FXICheckBoxStyle"] as System.Windows.Style;
                checkBoxEnableFillsAtMidRate.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

                textBlockPegToOption.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                textBlockPegToOption.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                comboBoxPegToOptions.Style = Application.Current.Resources["FXIComboBoxStyle"] as System.Windows.Style;
                comboBoxPegToOptions.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

                textBlockShowAmount.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                textBlockShowAmount.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBoxShowAmount.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBoxShowAmount.Style = Application.Current.Resources["FXITextBoxStyle"] as Style;
                textBoxShowAmount.SetValue(Validation.ErrorTemplateProperty, Application.Current.Resources["validationErrorTemplate"]);
            }
            catch (Exception oExc)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at TWAPOrderInputEntryControl:ApplyTheme", oExc);
            }
        }

        /// <summary>
        /// Reloads the order size after a submission; it reverts to the default only if the user's
        /// option asks for it, and does nothing before login has supplied the options.
        /// </summary>
        public void ResetAfterOrderSubmission()
        {
            if (this.userOptions != null)
                this.LoadOrderSize(this.userOptions.RevertToDefaultSizeAfterPriceTaking());
        }

        /// <summary>
        /// Builds the confirmation text from the message template with five values: side, absolute
        /// amount formatted, dealt currency, clip size or size range, and clip interval or interval
        /// range.
        /// </summary>
        public string GetOrderConfirmationMessage()
        {
            Amount amount = new Amount(this.orderAmountInputControl.textBoxAmount.Text, false);
            string formattedAmount = FormatterBase.Instance.GetFormattedValue(amount.AbsoluteDecimalAmount);

            return MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_SUMMARY",
                new object[] { orderAmountInputControl.comboBuySell.Text,
                formattedAmount,
                orderAmountInputControl.buttonDealtCcy.Content.ToString(),
                GetClipSize(),
                GetClipInterval()});
        }
        /// <summary>
        /// Keypad commands have no effect on this control.
        /// </summary>
        public void HandleKeyPadCommand(KeypadCommands KeypadCommand)
        {

        }

        #endregion

        #region Control Event Handlers and Methods

        /// <summary>
        /// The side decides whether the no-worse-than price is seeded from the bid or the offer, so
        /// it is re-seeded before the summary is refreshed.
        /// </summary>
        private void OnBuySellSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetPriceControlValue();
            UpdateOrderSummary();
        }

        /// <summary>
        /// Adds thousand separators while the user types, but only to amounts that pass validation.
        /// The handler unhooks itself while it rewrites the text so the assignment does not
        /// re-enter it.
        /// </summary>
        private void OnOrderAmountTextChanged(object sender, TextChangedEventArgs e)
        {
            FXITextBox oSenderControl = sender as FXITextBox;
            string oAmount = oSenderControl.Text;
            if (!String.IsNullOrWhiteSpace(oAmount))
            {
                if (ESPDealingUtils.ShouldAddThousandSeparator(oAmount))
                {
                    string outMessageId = string.Empty;
                    string oDealtAmount = oAmount;

                    bool dealtAmountValid = InputValidator.ValidateAmount(ref oDealtAmount, false, orderEntryView.SelectedCcyPair, out outMessageId);
                    if (dealtAmountValid)
                    {
                        oAmount = FormatterBase.Instance.AddThousandSeparator(oAmount);
                        if (oAmount != oSenderControl.Text)
                        {
                            oSenderControl.TextChanged -= OnOrderAmountTextChanged;
                            int iCaretPos = oSenderControl.CaretIndex;
                            // A caret that was at the end of the old text is placed past the new
                            // text's length so it stays after the added separators. A caret
                            // anywhere else keeps its numeric index.
                            iCaretPos = iCaretPos == oSenderControl.Text.Length ? (oAmount.Length + 1) : iCaretPos;
                            oSenderControl.Text = oAmount;
                            oSenderControl.CaretIndex = iCaretPos;
                            oSenderControl.TextChanged += OnOrderAmountTextChanged;
                        }
                    }
                }
            }
            // Validation and recalculation run on every change, including invalid text, so the
            // flags and the clip values always follow what is shown.
            ValidateOrderAmount();
            HandleOrderAmountChange();
        }

        /// <summary>
        /// On leaving the amount box, a valid text is replaced by the validator's normalised form.
        /// orderAmount is then rebuilt, adding the unit shortcut automatically when the user's
        /// options call for it.
        /// </summary>
        private void OnOrderAmountLostFocus(Object obj, RoutedEventArgs args)
        {
            string oDealtAmount = orderAmountInputControl.textBoxAmount.Text;
            string outMessageId = string.Empty;

            bool dealtAmountValid = InputValidator.ValidateAmount(ref oDealtAmount, false, orderEntryView.SelectedCcyPair, out outMessageId);
            if (dealtAmountValid)
            {
                orderAmountInputControl.textBoxAmount.Text = oDealtAmount;
                bool shouldAppendUomShortCut = ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(userOptions, orderEntryView.SelectedCcyPair);
                orderAmount = new Amount(oDealtAmount, shouldAppendUomShortCut);
            }
        }

        /// <summary>
        /// Switches between the base and term currency. The no-worse-than price is re-seeded
        /// because the trade side depends on the dealt currency, and the clip size is revalidated
        /// because the maximum check converts term amounts. Mid-rate eligibility requires the base
        /// currency to be dealt.
        /// </summary>
        private void OnDealtCcyClick(object sender, RoutedEventArgs e)
        {
            ToggleDealtCcy();
            SetPriceControlValue();
            ValidateClipSize();
            EnableDisableControls();
            UpdateOrderSummary();
        }

        private void OnTotalExecutionTimeChanged(object sender, System.EventArgs e)
        {
            HandleExecutionTimeChange();
        }

        /// <summary>
        /// Enables the price control and seeds it from the current book straight away.
        /// </summary>
        private void OnNoWorseThanChecked(object sender, RoutedEventArgs e)
        {
            priceControlNoWorseThan.IsEnabled = true;
            this.SetPriceControlValue();
        }

        /// <summary>
        /// Clears the price and its error before disabling the control, so a stale error is not
        /// left on a disabled input.
        /// </summary>
        private void OnNoWorseThanUnchecked(object sender, RoutedEventArgs e)
        {
            ClearPriceControlValue();
            priceControlNoWorseThan.IsEnabled = false;
        }

        private void OnNoWorseThanPriceChanged(object sender, System.EventArgs e)
        {
            UpdateOrderSummary();
        }

        /// <summary>
        /// Resizes the clip row for the mode (192 for Normal and DarkSwitchAlgo, 228 for
        /// LitSwitchAlgo) and tells the host, which can read the new total from GetControlHeight.
        /// </summary>
        private void OnClipDetailsExpanded(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            if (this.twapControlMode == TWAPControlMode.Normal || this.twapControlMode == TWAPControlMode.DarkSwitchAlgo)
            {
                rowClipDetails.Height = new GridLength(ROW_CLIP_DETAILS_EXPANDED_HEIGHT);
            }
            else
            {
                rowClipDetails.Height = new GridLength(ROW_CLIP_DETAILS_EXPANDED_ALGO_MODE_HEIGHT);
            }
            RaiseControlSizeChangedEvent();
        }

        /// <summary>
        /// Shrinks the clip row to its collapsed height and tells the host the control's size
        /// changed.
        /// </summary>
        private void OnClipDetailsCollapsed(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            rowClipDetails.Height = new GridLength(ROW_CLIP_DETAILS_COLLAPSED_HEIGHT);
            RaiseControlSizeChangedEvent();
        }

        /// <summary>
        /// The interval is recalculated only while the clip-size box has keyboard focus, meaning
        /// the user is typing. When CalculateAndSetClipSize writes this box, focus is elsewhere, so
        /// the two recalculations do not trigger each other endlessly.
        /// </summary>
        private void OnClipSizeChanged(object sender, TextChangedEventArgs e)
        {
            bool bValidate = ValidateClipSize();
            if (bValidate)
            {
                if (this.textBoxClipSize.IsKeyboardFocusWithin)
                {
                    recentlyModifiedClip = ClipDetails.Size;
                    CalculateAndSetClipInterval();
                }
            }
            // The range text and summary are refreshed even when the size is invalid, so they
            // follow the visible value.
            SetRandomizeSliceRangeText(GetRandomizeSizePercent());
            UpdateOrderSummary();
        }

        /// <summary>
        /// Caps the show amount at the clip size. Example: with a 2M clip and a 3M show amount, the
        /// show box is set to the clip's abbreviated text. A show amount at or below the clip size
        /// is left untouched.
        /// </summary>
        private void UpdateShowAmount()
        {
            Amount clipSize = GetAmountObject(this.textBoxClipSize.Text);
            Amount showAmt = GetAmountObject(textBoxShowAmount.Text);
            if (showAmt.AbsoluteAmount > clipSize.AbsoluteAmount)
            {
                this.textBoxShowAmount.Text = clipSize.AbbreviatedAmount;
                showAmount = showAmt;
            }
        }
        /// <summary>
        /// On leaving the clip box, a valid size is rounded up to a multiple of minClipSize.
        /// Example: with a 10,000 step, 25,000 becomes 30,000 and 30,000 stays 30,000.
        /// </summary>
        private void OnClipSizeLostFocus(Object obj, RoutedEventArgs args)
        {
            string clipSize = this.textBoxClipSize.Text;
            string outMessageId = string.Empty;
            bool bIsValid = AmountValidator.ValidateAmount(ref clipSize, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(userOptions, orderEntryView.SelectedCcyPair), out outMessageId);
            if (bIsValid)
            {
                //round clipsize to minclipsize multiple
                Amount amtClipSize = new Amount(clipSize, false);
                long clip = GetRoundedClipSize((long)amtClipSize.AbsoluteDecimalAmount, minClipSize);
                Amount newClip = new Amount((decimal)clip);
                textBoxClipSize.Text = newClip.AbbreviatedAmount;
                // The recalculation only runs when rounding changed the text. An unchanged value
                // already triggered it through OnClipSizeChanged while the user typed.
                if (clipSize != newClip.AbbreviatedAmount)
                {
                    //Size changed so recalculate Interval based on on it
                    CalculateAndSetClipInterval();
                    SetRandomizeSliceRangeText(GetRandomizeSizePercent());
                    UpdateOrderSummary();
                }
                // In LitSwitchAlgo mode the show amount must not exceed the rounded clip size.
                if (twapControlMode == TWAPControlMode.LitSwitchAlgo)
                {
                    UpdateShowAmount();
                }
            }
        }

        /// <summary>
        /// Validates the show amount and refreshes the summary first. Thousand separators are added
        /// only to a valid amount, with the handler unhooked during the rewrite and the same caret
        /// rule as for the order amount.
        /// </summary>
        private void OnShowAmountChanged(object sender, TextChangedEventArgs e)
        {
            bool bIsValid = ValidateShowAmount();
            UpdateOrderSummary();
            if (bIsValid)
            {
                FXITextBox oSenderControl = sender as FXITextBox;
                string oAmount = oSenderControl.Text;
                if (ESPDealingUtils.ShouldAddThousandSeparator(oAmount))
                {
                    oAmount = FormatterBase.Instance.AddThousandSeparator(oAmount);
                    if (oAmount != oSenderControl.Text)
                    {
                        oSenderControl.TextChanged -= OnShowAmountChanged;
                        int iCaretPos = oSenderControl.CaretIndex;
                        iCaretPos = iCaretPos == oSenderControl.Text.Length ? (oAmount.Length + 1) : iCaretPos;
                        oSenderControl.Text = oAmount;
                        oSenderControl.CaretIndex = iCaretPos;
                        oSenderControl.TextChanged += OnShowAmountChanged;
                    }
                }
            }
        }

        /// <summary>
        /// On leaving the show box, a valid amount is replaced by its normalised text, stored in
        /// showAmount and reflected in the summary.
        /// </summary>
        private void OnShowAmountLostFocus(object sender, RoutedEventArgs e)
        {
            string oDealtAmount = textBoxShowAmount.Text;
            bool dealtAmountValid = ValidateShowAmount();
            if (dealtAmountValid)
            {
                string outMessageId = string.Empty;

                dealtAmountValid = InputValidator.ValidateAmount(ref oDealtAmount, false, orderEntryView.SelectedCcyPair, out outMessageId);
                if (dealtAmountValid)
                {
                    textBoxShowAmount.Text = oDealtAmount;
                    showAmount = new Amount(oDealtAmount, false);
                    UpdateOrderSummary();
                }
            }
        }

        /// <summary>
        /// Copies the panel into the TradingAlgo, creating one if none exists. It reads the
        /// controls directly and does not validate them. Any exception is logged, which leaves the
        /// object only partly updated.
        /// </summary>
        public void UpdateOrderRequestParameters()
        {
            if (tradingAlgo == null)
            {
                tradingAlgo = new TradingAlgo(OrderTypes.OEO_TWAP);
            }
            try
            {
                // Text that does not validate becomes 0 here, because GetAmountObject returns a
                // zero Amount for invalid input.
                tradingAlgo.OrderAmount = this.GetAmountObject(this.orderAmountInputControl.textBoxAmount.Text).AbsoluteDecimalAmount;
                tradingAlgo.EndTimeSpan = timePickerTotalExecutionTime.SelectedTime;
                tradingAlgo.IsNoWorseThanChecked = (bool)checkBoxNoWorseThan.IsChecked;
                if (tradingAlgo.IsNoWorseThanChecked)
                {
                    // The price and the execution range are only copied when their boxes are
                    // ticked, so unticked options keep whatever values the object already had.
                    tradingAlgo.NoWorseThanPrice = priceControlNoWorseThan.GetPrice();
                }
                tradingAlgo.IsRangeChecked = (bool)checkBoxRange.IsChecked;
                if (tradingAlgo.IsRangeChecked)
                {
                    tradingAlgo.ExecutionRange = Convert.ToDecimal(numericUpDownRange.Value.Value);
                }
                tradingAlgo.UseRandomizeSize = (bool)checkBoxRandomizeSize.IsChecked;
                // The slider percentage is stored whether or not randomisation is on. Only the
                // slice fields copied below depend on the checkbox.
                tradingAlgo.RandomSliceSize = Convert.ToDecimal(GetRandomizeSizePercent());
                if (!tradingAlgo.UseRandomizeSize)
                {
                    tradingAlgo.FixedSliceSize = GetAmountObject(textBoxClipSize.Text).AbsoluteDecimalAmount;
                }
                else
                {
                    string minValue;
                    string maxValue;
                    // The randomised bounds come from the same calculation that fills the range
                    // text: floored at minClipSize, capped at the order amount and rounded to the
                    // step. The abbreviated strings are parsed back into amounts.
                    GetRandomizeSliceSizes(Convert.ToDouble(tradingAlgo.RandomSliceSize), out minValue, out maxValue);
                    tradingAlgo.MinimumSliceSize = GetAmountObject(minValue).AbsoluteDecimalAmount;
                    tradingAlgo.MaximumSliceSize = GetAmountObject(maxValue).AbsoluteDecimalAmount;
                }
                tradingAlgo.UseRandomizeInterval = (bool)checkBoxRandomizeInterval.IsChecked;
                tradingAlgo.RandomSliceInterval = Convert.ToDecimal(GetRandomizeIntervalPercent());
                if (!tradingAlgo.UseRandomizeInterval)
                {
                    tradingAlgo.FixedSliceInterval = timePickerClipInterval.SelectedTime;
                }
                else
                {
                    TimeSpan TimeSpanMinInterval;
                    TimeSpan TimeSpanMaxInterval;
                    // Randomised interval bounds are whole seconds and are stored as TimeSpan
                    // ticks.
                    GetRandomizeSliceInterval(Convert.ToDouble(tradingAlgo.RandomSliceInterval), out TimeSpanMinInterval, out TimeSpanMaxInterval);
                    tradingAlgo.MinimumSliceInterval = TimeSpanMinInterval.Ticks;
                    tradingAlgo.MaximumSliceInterval = TimeSpanMaxInterval.Ticks;
                }
                // Only the start field that matches the start type is copied. Any other start type
                // copies neither the time span nor the date.
                tradingAlgo.StartTimeType = orderStartTimeControl.StartTimeParams.OrderStartType;
                if (tradingAlgo.StartTimeType == OrderStartTypes.StartTime)
                {
                    tradingAlgo.StartTimeSpan = orderStartTimeControl.StartTimeParams.StartTimeSpan;
                }
                if (tradingAlgo.StartTimeType == OrderStartTypes.StartAt)
                {
                    tradingAlgo.StartAtTime = orderStartTimeControl.StartTimeParams.StartAt.Value;
                }

                // If the Cancel button is not checked the expiry action is Fill, including when
                // neither radio button is checked.
                if (radioBtnCancel.IsChecked == true)
                {
                    tradingAlgo.OrderExpiryAction = ActionsAtOrderExpiry.Cancel;
                }
                else
                {
                    tradingAlgo.OrderExpiryAction = ActionsAtOrderExpiry.Fill;
                }
            }
            catch (Exception oExc)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception while updating TradingAlgo at TWAPOrderInputEntryControl:OnOrderSubmissionRequested", oExc);
            }
        }

        private void OnOrderSummaryExpanded(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            UpdateOrderSummary();
        }

        /// <summary>
        /// The slider value is rounded to a whole percent for the label and the range text.
        /// Example: 12.6 shows "13%".
        /// </summary>
        private void OnRandomizeSizeValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double percentage = Math.Round(e.NewValue, 0);
            string percentageRepresentation = Convert.ToString(percentage) + "%";
            this.textBlockRandomizeSizePercent.Text = percentageRepresentation;
            this.SetRandomizeSliceRangeText(percentage);
            UpdateOrderSummary();
        }

        /// <summary>
        /// Validation and the summary use the new value; the range is not applied to any other
        /// field.
        /// </summary>
        private void OnRangeValueChanged(object sender, Telerik.Windows.Controls.RadRangeBaseValueChangedEventArgs e)
        {
            ValidateRange();
            UpdateOrderSummary();
        }

        /// <summary>
        /// Ticking the range enables the box and loads the market range configured for the pair and
        /// amount. Unticking disables it and sets it to 0.
        /// </summary>
        private void OnRangeChecked(object sender, RoutedEventArgs e)
        {
            numericUpDownRange.IsEnabled = true;
            SetRangeValue();
            UpdateOrderSummary();
        }

        private void OnRangeUnChecked(object sender, RoutedEventArgs e)
        {
            numericUpDownRange.IsEnabled = false;
            SetRangeValue();
            UpdateOrderSummary();
        }

        private void OnRandomizeSizeChecked(object sender, RoutedEventArgs e)
        {
            SetRandomizeSizeState(true);
        }

        private void OnRandomizeSizeUnchecked(object sender, RoutedEventArgs e)
        {
            SetRandomizeSizeState(false);
        }

        /// <summary>
        /// Mirror of OnClipSizeChanged. Only an interval the user typed, with focus inside the
        /// picker, recalculates the clip size, and it records Interval as the value to keep when
        /// the amount changes.
        /// </summary>
        private void OnClipIntervalTimeChanged(object sender, EventArgs e)
        {
            bool bValidate = ValidateClipInterval();
            if (bValidate)
            {
                if (timePickerClipInterval.IsKeyboardFocusWithin)
                {
                    recentlyModifiedClip = ClipDetails.Interval;
                    CalculateAndSetClipSize();
                }
            }
            SetRandomizeIntervalRangeText(GetRandomizeIntervalPercent());
            UpdateOrderSummary();
        }

        /// <summary>
        /// Rounds the slider to a whole percent, as for size, and updates the label and the seconds
        /// range.
        /// </summary>
        private void OnRandomizeIntervalValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double percentage = Math.Round(e.NewValue, 0);
            string percentageRepresentation = Convert.ToString(Math.Round(e.NewValue, 0)) + "%";
            this.textBlockRandomizeIntervalPercent.Text = percentageRepresentation;
            this.SetRandomizeIntervalRangeText(percentage);
            UpdateOrderSummary();
        }

        private void OnRandomizeIntervalChecked(object sender, RoutedEventArgs e)
        {
            SetRandomizeIntervalState(true);
        }

        private void OnRadomizeIntervalUnchecked(object sender, RoutedEventArgs e)
        {
            SetRandomizeIntervalState(false);
        }

        /// <summary>
        /// Any start-type or start-time change is revalidated at once, so a past StartAt time marks
        /// its picker and blocks submission.
        /// </summary>
        private void OnStartTimeParamsChanged(OrderStartTimeChangedEventArgs StartTimeChangedEventArgs)
        {
            ValidateStartTime();
            this.UpdateOrderSummary();
        }

        /// <summary>
        /// The expiry choice appears in the summary, so each radio change rebuilds it.
        /// </summary>
        private void OnCancelAtExpiryChecked(object sender, RoutedEventArgs e)
        {
            UpdateOrderSummary();
        }

        private void OnCancelAtExpiryUnChecked(object sender, RoutedEventArgs e)
        {
            UpdateOrderSummary();
        }

        private void OnFillAtExpiryChecked(object sender, RoutedEventArgs e)
        {
            UpdateOrderSummary();
        }

        private void OnFillAtExpiryUnChecked(object sender, RoutedEventArgs e)
        {
            UpdateOrderSummary();
        }

        /// <summary>
        /// Clicking the override accepts a clip above the configured maximum. The button is hidden
        /// and the clip size counts as valid until the next check with the maximum enabled.
        /// </summary>
        private void OnButtonClipSizeOverrideClick(object sender, RoutedEventArgs e)
        {
            HideMaxClipSizeOverrideButton();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// One-time setup shared by both constructors. Delegates and brushes come first, then
        /// validation bindings, dropdown contents and mode-specific layout. The inputs are seeded
        /// from a fresh TradingAlgo before ChangeControlMode, and event handlers are attached last
        /// so none of these initial assignments trigger recalculation or validation.
        /// </summary>
        private void Initialize()
        {
            uiUpdater = UpdatePriceContol;
            updateMarketRateError = UpdateMarketRateError;
            dealtCcyBaseBackColor = orderAmountInputControl.buttonDealtCcy.Background;
            dealtCcyBaseForeColor = orderAmountInputControl.buttonDealtCcy.Foreground;
            // The resource lookups can return null, so the finally block supplies fixed fallback
            // brushes for the term-currency colours.
            try
            {
                dealtCcyTermBackColor = Application.Current.Resources["dcbTermCcyBackground"] as SolidColorBrush;
                dealtCcyTermForeColor = Application.Current.Resources["dcbTermCcyForeground"] as SolidColorBrush;
            }
            finally
            {
                if (dealtCcyTermBackColor == null)
                {
                    dealtCcyTermBackColor = new SolidColorBrush(Color.FromArgb(255, 251, 225, 137));
                }
                if (dealtCcyTermForeColor == null)
                {
                    dealtCcyTermForeColor = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                }
            }
            // Prepares each control that the Validate methods mark with errors.
            this.InitializeErrorProviders();
            this.LoadOrderSideTypes();
            this.LoadOrderStartTimeControl();
            orderStartTimeControl.SetStartTimeLabelWidth(START_TIME_LABEL_WIDTH);

            // Picks the order type for the mode. DarkSwitchAlgo also hides and disables the
            // no-worse-than row, sets the parameters row to 60 pixels and locks the dealt currency
            // to the base currency.
            OrderTypes oOrderType = OrderTypes.OEO_TWAP;
            if (this.twapControlMode == TWAPControlMode.LitSwitchAlgo)
            {
                oOrderType = OrderTypes.OEO_LIT_SWITCH;
            }
            else if (this.twapControlMode == TWAPControlMode.DarkSwitchAlgo)
            {
                oOrderType = OrderTypes.OEO_DARK_SWITCH;
                rowNoWorseThan.Height = new GridLength(0, GridUnitType.Pixel);
                checkBoxNoWorseThan.IsChecked = false;
                checkBoxNoWorseThan.IsEnabled = false;
                priceControlNoWorseThan.IsEnabled = false;

                rowParameters.Height = new GridLength(60, GridUnitType.Pixel);
                orderAmountInputControl.buttonDealtCcy.IsEnabled = false;
            }

            tradingAlgo = new TradingAlgo(oOrderType);
            // Index 0 of the side combo is Buy and index 1 is Sell; GetTradeSide relies on the
            // same order.
            orderAmountInputControl.comboBuySell.SelectedIndex = tradingAlgo.IsBuy ? 0 : 1;
            // When the new algo object carries no amount, the control starts at 5,000,000.
            if (tradingAlgo.OrderAmount > 0)
            {
                orderAmount = new Amount(tradingAlgo.OrderAmount);
                orderAmountInputControl.textBoxAmount.Text = orderAmount.AbbreviatedAmount;
            }
            else
            {
                orderAmount = new Amount(5000000d);
                orderAmountInputControl.textBoxAmount.Text = orderAmount.AbbreviatedAmount;
            }
            timePickerTotalExecutionTime.SelectedTime = tradingAlgo.EndTimeSpan;
            checkBoxNoWorseThan.IsChecked = tradingAlgo.IsNoWorseThanChecked;
            priceControlNoWorseThan.IsEnabled = tradingAlgo.IsNoWorseThanChecked;
            checkBoxRange.IsChecked = tradingAlgo.IsRangeChecked;
            numericUpDownRange.IsEnabled = tradingAlgo.IsRangeChecked;
            sliderRandomizeSize.Value = (double)tradingAlgo.RandomSliceSize;
            sliderRandomizeInterval.Value = (double)tradingAlgo.RandomSliceInterval;
            if (tradingAlgo.OrderExpiryAction == ActionsAtOrderExpiry.Fill)
            {
                radioBtnFill.IsChecked = true;
            }
            else
            {
                radioBtnCancel.IsChecked = true;
            }
            orderStartTimeControl.comboStartTime.SelectedItem = OrderStartTypesDisplayNameMap.GetDisplayNameForValue(tradingAlgo.StartTimeType);
            if (tradingAlgo.StartTimeType == OrderStartTypes.StartTime)
            {
                orderStartTimeControl.timePickerStartTime.SelectedTime = tradingAlgo.StartTimeSpan;
            }
            if (tradingAlgo.StartTimeType == OrderStartTypes.StartAt)
            {
                orderStartTimeControl.dateTimePickerStartTime.SelectedValue = tradingAlgo.StartAtTime;
            }

            // The starting interval is at most five seconds, taken from the execution time just
            // set above.
            timePickerClipInterval.SelectedTime = new TimeSpan(0, 0, GetIntialClipInterval());
            // Uses the default clip-size step, because InitializePostLogin has not replaced it
            // yet. ChangeControlMode overwrites this text in LitSwitchAlgo mode.
            textBoxClipSize.Text = new Amount((decimal)minClipSize).AbbreviatedAmount;

            this.SetRandomizeSliceRangeText(sliderRandomizeSize.Value);
            this.SetRandomizeIntervalRangeText(sliderRandomizeInterval.Value);
            checkBoxRandomizeSize.IsChecked = tradingAlgo.UseRandomizeSize;
            sliderRandomizeSize.IsEnabled = tradingAlgo.UseRandomizeSize;
            SetRandomizeSizeForeColor(tradingAlgo.UseRandomizeSize);
            checkBoxRandomizeInterval.IsChecked = tradingAlgo.UseRandomizeInterval;
            sliderRandomizeInterval.IsEnabled = tradingAlgo.UseRandomizeInterval;
            SetRandomizeIntervalForeColor(tradingAlgo.UseRandomizeInterval);

            // Mode-specific text and defaults are applied before the handlers are attached, so the
            // lit-switch defaults do not cause any recalculation.
            ChangeControlMode();
            SubscribeToControlEvents();

            // Sets which part of each time picker gets focus first: minutes for the total
            // execution time, seconds for the clip interval.
            timePickerTotalExecutionTime.DefaultFocus = TimePickerParts.Minutes;
            timePickerClipInterval.DefaultFocus = TimePickerParts.Seconds;
        }

        private void InitializeErrorProviders()
        {
            UIHelpers.SetValidationBinding(timePickerTotalExecutionTime, FrameworkElement.TagProperty);
            UIHelpers.SetValidationBinding(numericUpDownRange, FrameworkElement.TagProperty);
            UIHelpers.SetValidationBinding(textBoxClipSize, FrameworkElement.TagProperty);
            UIHelpers.SetValidationBinding(timePickerClipInterval, FrameworkElement.TagProperty);
            UIHelpers.SetValidationBinding(priceControlNoWorseThan, FrameworkElement.TagProperty);
            UIHelpers.SetValidationBinding(textBoxShowAmount, FrameworkElement.TagProperty);
        }

        /// <summary>
        /// Wires every input to its handler. Since Initialize calls this last, only changes made
        /// afterwards are handled. The mid-rate checkbox is only wired in Normal mode, the one mode
        /// where it can stay visible.
        /// </summary>
        private void SubscribeToControlEvents()
        {
            orderAmountInputControl.comboBuySell.SelectionChanged += new SelectionChangedEventHandler(OnBuySellSelectionChanged);
            orderAmountInputControl.textBoxAmount.TextChanged += new TextChangedEventHandler(OnOrderAmountTextChanged);
            orderAmountInputControl.textBoxAmount.LostFocus += new RoutedEventHandler(OnOrderAmountLostFocus);
            orderAmountInputControl.buttonDealtCcy.Click += new RoutedEventHandler(OnDealtCcyClick);
            timePickerTotalExecutionTime.SelectedTimeChanged += new EventHandler(OnTotalExecutionTimeChanged);
            checkBoxNoWorseThan.Checked += new RoutedEventHandler(OnNoWorseThanChecked);
            checkBoxNoWorseThan.Unchecked += new RoutedEventHandler(OnNoWorseThanUnchecked);
            priceControlNoWorseThan.PriceChanged += new EventHandler(OnNoWorseThanPriceChanged);
            expanderClipDetails.Expanded += new Telerik.Windows.RadRoutedEventHandler(OnClipDetailsExpanded);
            expanderClipDetails.Collapsed += new Telerik.Windows.RadRoutedEventHandler(OnClipDetailsCollapsed);
            textBoxClipSize.TextChanged += new TextChangedEventHandler(OnClipSizeChanged);
            textBoxClipSize.LostFocus += new RoutedEventHandler(OnClipSizeLostFocus);
            btnClipSizeOverride.Click += new RoutedEventHandler(OnButtonClipSizeOverrideClick);
            sliderRandomizeSize.ValueChanged += new RoutedPropertyChangedEventHandler<double>(OnRandomizeSizeValueChanged);
            numericUpDownRange.ValueChanged += new EventHandler<Telerik.Windows.Controls.RadRangeBaseValueChangedEventArgs>(OnRangeValueChanged);
            checkBoxRange.Checked += new RoutedEventHandler(OnRangeChecked);
            checkBoxRange.Unchecked += new RoutedEventHandler(OnRangeUnChecked);
            checkBoxRandomizeSize.Checked += new RoutedEventHandler(OnRandomizeSizeChecked);
            checkBoxRandomizeSize.Unchecked += new RoutedEventHandler(OnRandomizeSizeUnchecked);
            timePickerClipInterval.SelectedTimeChanged += new EventHandler(OnClipIntervalTimeChanged);
            sliderRandomizeInterval.ValueChanged += new RoutedPropertyChangedEventHandler<double>(OnRandomizeIntervalValueChanged);
            checkBoxRandomizeInterval.Checked += new RoutedEventHandler(OnRandomizeIntervalChecked);
            checkBoxRandomizeInterval.Unchecked += new RoutedEventHandler(OnRadomizeIntervalUnchecked);
            orderStartTimeControl.StartTimeParamsChanged += OnStartTimeParamsChanged;
            radioBtnCancel.Checked += new RoutedEventHandler(OnCancelAtExpiryChecked);
            radioBtnCancel.Unchecked += new RoutedEventHandler(OnCancelAtExpiryUnChecked);
            radioBtnFill.Checked += new RoutedEventHandler(OnFillAtExpiryChecked);
            radioBtnFill.Unchecked += new RoutedEventHandler(OnFillAtExpiryUnChecked);
            textBoxShowAmount.TextChanged += new TextChangedEventHandler(OnShowAmountChanged);
            textBoxShowAmount.LostFocus += new RoutedEventHandler(OnShowAmountLostFocus);
            if (this.twapControlMode == TWAPControlMode.Normal)
            {
                checkBoxEnableFillsAtMidRate.Click += OnEnableFillsAtMidRateCheckBoxClicked;
            }
        }

        /// <summary>
        /// Sets the clip-section header for the two switch modes; Normal keeps its existing header.
        /// LitSwitchAlgo also shows the lit panel, expands the clip row to the algo height, starts
        /// the show and clip amounts at 1M and offers a single peg option.
        /// </summary>
        void ChangeControlMode()
        {
            if (this.twapControlMode == TWAPControlMode.LitSwitchAlgo)
            {
                clipDetailsHeaderTextBlock.Text = MessageDisplayUtils.Instance.GetDisplayText("ID_LIT_SWITCH_EXPANDER_HEADER");
            }
            else if (this.twapControlMode == TWAPControlMode.DarkSwitchAlgo)
            {
                clipDetailsHeaderTextBlock.Text = MessageDisplayUtils.Instance.GetDisplayText("ID_DARK_SWITCH_EXPANDER_HEADER");
            }

            if (this.twapControlMode == TWAPControlMode.LitSwitchAlgo)
            {
                borderLitSwitchAlgo.Visibility = Visibility.Visible;
                rowClipDetails.Height = new GridLength(ROW_CLIP_DETAILS_EXPANDED_ALGO_MODE_HEIGHT, GridUnitType.Pixel);
                string amount = NON_METAL_CCY_PAIR_DEFAULT_ORDER_AMT;
                this.textBoxShowAmount.Text = amount;
                this.textBoxClipSize.Text = amount;

                this.comboBoxPegToOptions.Items.Add("Mid");
            }
        }
        /// <summary>
        /// Fills the Buy/Sell combo from the display-name map. Its order has to match the 0 = Buy,
        /// 1 = Sell indexing used elsewhere.
        /// </summary>
        private void LoadOrderSideTypes()
        {
            List<string> sideDisplayValues = OrderSidesDisplayNameMap.GetDisplayNames();
            this.orderAmountInputControl.LoadOrderSideValues(sideDisplayValues);
        }

        private void LoadOrderStartTimeControl()
        {
            this.LoadStartTimeDropdown();
        }

        /// <summary>
        /// Fills the start-type dropdown with the display names meant for order entry.
        /// </summary>
        private void LoadStartTimeDropdown()
        {
            List<string> startTimeDisplayValues = OrderStartTypesDisplayNameMap.GetDisplayNamesForOrderEntry();
            this.orderStartTimeControl.LoadStartTimeValues(startTimeDisplayValues);
        }

        /// <summary>
        /// Sets the amount box either to the default size or to the current text. Non-metal pairs
        /// are raised to at least 1M, for example a default of 500K becomes 1M. The floor text goes
        /// through ReplaceDecimalIndicator to match the user's decimal separator.
        /// </summary>
        private void LoadOrderSize(bool LoadDefaultSize)
        {
            string ccyPair = orderEntryView.SelectedCcyPair;
            string sizeText = GetOrderSize(ccyPair, this.orderAmountInputControl.textBoxAmount.Text, OrderSides.Buy, LoadDefaultSize);
            orderAmount = this.GetAmountObject(sizeText);
            Amount minAmountForNonMetals = new Amount(NON_METAL_CCY_PAIR_DEFAULT_ORDER_AMT, false);
            if (AppData.IsMetalCurrencyPair(ccyPair) == false && orderAmount.AbsoluteDecimalAmount < minAmountForNonMetals.AbsoluteDecimalAmount)
            {
                orderAmount = minAmountForNonMetals;
                this.orderAmountInputControl.textBoxAmount.Text = FormatterBase.Instance.ReplaceDecimalIndicator(orderAmount.AbbreviatedAmount);
            }
            else
            {
                this.orderAmountInputControl.textBoxAmount.Text = sizeText;
            }
            // Setting the property, not just the field, also refreshes the host's submit button.
            IsOrderAmountValid = true;//It was already validated to come in here
        }

        /// <summary>
        /// Example: a 60-second execution time gives min(5, 15) = 5 seconds, and an 8-second one
        /// gives min(5, 2) = 2. The quarter is truncated to whole seconds.
        /// </summary>
        private int GetIntialClipInterval()
        {
            try
            {
                long LongSeconds = Math.Min(MIN_CLIP_INTERVAL, (long)(timePickerTotalExecutionTime.SelectedTime.TotalSeconds / (double)4));
                int SecondsToUse = (int)LongSeconds;
                return SecondsToUse;
            }
            catch { }
            return MIN_CLIP_INTERVAL;
        }

        /// <summary>
        /// Keeps the current text unless a revert is requested or the text is empty. In those cases
        /// it asks the user's options for the pair's size on the given side at the application's
        /// default tenor.
        /// </summary>
        private string GetOrderSize(string CcyPairName, string CurrentDealtAmount, OrderSides Side, bool RevertToDefault)
        {
            string DealtAmountToReturn = CurrentDealtAmount;
            TradeSide SelectedSide = (Side == OrderSides.Buy ? TradeSide.Buy : TradeSide.Sell);
            if (RevertToDefault || String.IsNullOrEmpty(DealtAmountToReturn))
            {
                DealtAmountToReturn = userOptions.FXIOptionsObj.GetOrderSize(CcyPairName, AppData.DefaultTenor.ToString(), SelectedSide, true);
            }

            return DealtAmountToReturn;
        }

        /// <summary>
        /// Puts the pair's currency on the dealt button, using DealtCcyText only when it is the
        /// pair's base or variable currency and the base currency otherwise. With no pair selected
        /// the button is blanked and given the base colours. Afterwards the term option may be
        /// locked for metals or dark switch.
        /// </summary>
        private void SetDealtCcy(string DealtCcyText)
        {
            bool setBaseColor = true;
            if (string.IsNullOrEmpty(orderEntryView.SelectedCcyPair))
            {
                this.orderAmountInputControl.buttonDealtCcy.Content = string.Empty;
                SetDealtCcyColor(setBaseColor);
            }
            else
            {
                string ccy = selectedCcyPair.BaseCurrency;
                if (selectedCcyPair.BaseCurrency == DealtCcyText || selectedCcyPair.VariableCurrency == DealtCcyText)
                {
                    ccy = DealtCcyText;
                }
                if (ccy != selectedCcyPair.BaseCurrency) setBaseColor = false;
                this.orderAmountInputControl.buttonDealtCcy.Content = ccy;

                selectedDealtCcy = this.orderAmountInputControl.buttonDealtCcy.Content as string;
                SetDealtCcyColor(setBaseColor);
                DisableTermCcyForMetals();
            }
        }
        /// <summary>
        /// Locks the dealt button when the pair does not allow term-currency trading, and always in
        /// DarkSwitchAlgo mode. Otherwise it unlocks it.
        /// </summary>
        private void DisableTermCcyForMetals()
        {
            if (String.IsNullOrEmpty(selectedCcyPair.Name)) return;

            if (UIHelpers.IsTermCcyTradingAllowed(selectedCcyPair.Name) == false ||
                twapControlMode == TWAPControlMode.DarkSwitchAlgo)
                orderAmountInputControl.buttonDealtCcy.IsEnabled = false;
            else
                orderAmountInputControl.buttonDealtCcy.IsEnabled = true;
        }

        /// <summary>
        /// Makes the range box and the no-worse-than price use the formatter's current decimal
        /// separator and number style.
        /// </summary>
        private void UpdateNumberFormat()
        {
            string strDecimalSeparator = FormatterBase.Instance.NumberFormatInfoObj.NumberDecimalSeparator;
            if (this.numericUpDownRange.NumberDecimalSeparator != strDecimalSeparator)
            {
                this.numericUpDownRange.NumberDecimalSeparator = strDecimalSeparator;
            }
            priceControlNoWorseThan.InitializeDecimalSeparator(FormatterBase.Instance.NumberFormatInfoObj, FormatterBase.Instance.NumberStyle);
        }

        /// <summary>
        /// Passes the pair's spot precision, points precision and pips factor to the price control
        /// so it splits and formats prices correctly. It is skipped until a pair and the reference
        /// data are available.
        /// </summary>
        private void UpdatePriceEntryControlQuoteConvention()
        {
            if (selectedCcyPair != null && this.fxiRefData != null)
            {
                FXRateBasis oFXRateBasis = this.fxiRefData.GetQuoteConvention(orderEntryView.SelectedCcyPair);
                priceControlNoWorseThan.InitializeQuoteConvention(oFXRateBasis.SpotPrecision, oFXRateBasis.SpotPointsPrecision, oFXRateBasis.PipsFactor);
            }
        }

        private void SetDealtCcyColor(bool BaseCcySelected)
        {
            if (BaseCcySelected)
            {
                this.orderAmountInputControl.buttonDealtCcy.Background = dealtCcyBaseBackColor;
                this.orderAmountInputControl.buttonDealtCcy.Foreground = dealtCcyBaseForeColor;
            }
            else
            {
                this.orderAmountInputControl.buttonDealtCcy.Background = dealtCcyTermBackColor;
                this.orderAmountInputControl.buttonDealtCcy.Foreground = dealtCcyTermForeColor;
            }
        }

        /// <summary>
        /// Cycles the dealt currency: an empty button becomes the base currency, the base currency
        /// becomes the variable currency, and anything else becomes the base currency. Only the
        /// variable currency uses the term colours.
        /// </summary>
        private void ToggleDealtCcy()
        {
            bool BaseCcySelected = true;
            string ccy = this.orderAmountInputControl.buttonDealtCcy.Content as string;
            if (string.IsNullOrEmpty(ccy))
            {
                ccy = selectedCcyPair.BaseCurrency;
            }
            else if (selectedCcyPair.BaseCurrency == ccy)
            {
                ccy = selectedCcyPair.VariableCurrency;
                BaseCcySelected = false;
            }
            else
            {
                ccy = selectedCcyPair.BaseCurrency;
            }
            this.orderAmountInputControl.buttonDealtCcy.Content = ccy;
            selectedDealtCcy = this.orderAmountInputControl.buttonDealtCcy.Content as string;
            SetDealtCcyColor(BaseCcySelected);
        }

        /// <summary>
        /// No pair means no change. With the box unticked the value is set to 0. With it ticked the
        /// value is the market range from the user's options for the pair and the current amount;
        /// before login has supplied the options the value is left as it is.
        /// </summary>
        private void SetRangeValue()
        {
            if (string.IsNullOrEmpty(orderEntryView.SelectedCcyPair))
                return;

            if (!checkBoxRange.IsChecked.Value)
            {
                this.numericUpDownRange.Value = 0;
                return;
            }
            if (this.userOptions != null)
            {
                string strAmount = this.orderAmountInputControl.textBoxAmount.Text;
                Amount AmountObj = GetAmountObject(strAmount);
                double marketRange = this.userOptions.FXIOptionsObj.GetExecutionRange(orderEntryView.SelectedCcyPair, AmountObj.AbsoluteAmount).MarketRange;
                this.numericUpDownRange.Value = marketRange;
            }
        }

        /// <summary>
        /// An amount counts as abbreviated when it ends in the K, M or B unit symbol.
        /// </summary>
        private bool IsAbbreviatedAmount(string Amount)
        {
            return ((Amount.EndsWith(AmountUOMSymbols.K.ToString())) ||
                    (Amount.EndsWith(AmountUOMSymbols.M.ToString())) ||
                    (Amount.EndsWith(AmountUOMSymbols.B.ToString())));
        }

        /// <summary>
        /// Checks the amount text first with the shared validator; that error is shown only if the
        /// validator supplied a message id. Metal pairs must then be at least the configured
        /// default size for the selected side, and other pairs at least 1M. The result is stored in
        /// IsOrderAmountValid.
        /// </summary>
        private bool ValidateOrderAmount()
        {
            string errMessage = string.Empty;
            string strAmount = this.orderAmountInputControl.textBoxAmount.Text;
            string outMessageId = string.Empty;

            bool validAmount = InputValidator.ValidateAmount(ref strAmount, false, orderEntryView.SelectedCcyPair, out outMessageId);
            if (!validAmount && !string.IsNullOrEmpty(outMessageId))
            {
                errMessage = MessageDisplayUtils.Instance.GetDisplayText(outMessageId);
                UIHelpers.SetValidationError(errMessage, orderAmountInputControl.textBoxAmount);
            }
            else
            {
                // Both sides of the metal comparison are parsed the same way: abbreviated text
                // through Amount, plain numbers through double.TryParse, which leaves 0 on
                // failure. Example: "500" against a default of "1K" gives 500 < 1000 and an error
                // that quotes "1K".
                if (AppData.IsMetalCurrencyPair(orderEntryView.SelectedCcyPair))
                {
                    double amountDoubleValue = 0;
                    if (IsAbbreviatedAmount(strAmount))
                    {
                        amountDoubleValue = new Amount(strAmount).AbsoluteAmount;
                    }
                    else
                    {
                        double.TryParse(strAmount, out amountDoubleValue);
                    }
                    OrderSides side = orderAmountInputControl.GetSelectedOrderSide();
                    // Passing true always fetches the configured default for the selected side,
                    // whatever is typed, so the typed amount is compared with that default.
                    string sizeText = GetOrderSize(orderEntryView.SelectedCcyPair, strAmount, side, true);
                    double sizeDoubleValue = 0;
                    if (IsAbbreviatedAmount(sizeText))
                    {
                        sizeDoubleValue = new Amount(sizeText).AbsoluteAmount;
                    }
                    else
                    {
                        double.TryParse(sizeText, out sizeDoubleValue);
                    }
                    if (amountDoubleValue < sizeDoubleValue)
                    {
                        validAmount = false;
                        errMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ALGO_INVALID_ORDER_SIZE", new object[] { sizeText });
                        UIHelpers.SetValidationError(errMessage, orderAmountInputControl.textBoxAmount);
                    }
                }
                else
                {
                    Amount amount = new Amount(strAmount, false);
                    Amount minAmount = new Amount(NON_METAL_CCY_PAIR_DEFAULT_ORDER_AMT);
                    if (amount.AbsoluteAmount < minAmount.AbsoluteAmount)
                    {
                        validAmount = false;
                        errMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ALGO_INVALID_ORDER_SIZE", new object[] { NON_METAL_CCY_PAIR_DEFAULT_ORDER_AMT });
                        UIHelpers.SetValidationError(errMessage, orderAmountInputControl.textBoxAmount);
                    }
                }
                if (validAmount == true)
                {
                    UIHelpers.ClearValidationError(orderAmountInputControl.textBoxAmount);
                }
            }
            this.IsOrderAmountValid = validAmount;
            return validAmount;
        }

        /// <summary>
        /// The total execution time must be at least five seconds. The result is shown on the
        /// picker and stored in IsTotalExecutionTimeValid.
        /// </summary>
        private bool ValidateTotalExecutionTime()
        {
            bool bIsValid = true;
            TimeSpan MinExecutionTimeSpan = new TimeSpan(0, 0, MIN_EXECUTION_TIME_SECONDS);
            if (timePickerTotalExecutionTime.SelectedTime < MinExecutionTimeSpan)
            {
                bIsValid = false;
                string szErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_EXECUTION_TIME");

                UIHelpers.SetValidationError(szErrorMessage, timePickerTotalExecutionTime);
            }
            else
            {
                bIsValid = true;
                UIHelpers.ClearValidationError(timePickerTotalExecutionTime);
            }
            this.IsTotalExecutionTimeValid = bIsValid;
            return bIsValid;
        }

        /// <summary>
        /// A relative start must be a valid time span. An absolute start must be set and not
        /// earlier than now in the application's time zone. Errors go to the specific picker, and
        /// both pickers are cleared only when no error was found.
        /// </summary>
        private bool ValidateStartTime()
        {
            bool bIsValid = true;
            string errorMessage = string.Empty;
            OrderStartTimeParams startTimeParams = orderStartTimeControl.StartTimeParams;
            if (startTimeParams.OrderStartType == OrderStartTypes.StartTime)
            {
                if (!TimeValidator.IsValidTimeSpan(startTimeParams.StartTimeSpan))
                {
                    errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_START_TIME_IS_ZERO");
                    UIHelpers.SetValidationError(errorMessage, orderStartTimeControl.timePickerStartTime);
                }
            }
            if (startTimeParams.OrderStartType == OrderStartTypes.StartAt)
            {
                if (startTimeParams.StartAt == null)
                {
                    errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_START_AT_TIME");
                    UIHelpers.SetValidationError(errorMessage, orderStartTimeControl.dateTimePickerStartTime);
                }
                else
                {
                    // Both times go through the same time-zone adjustment so they can be compared
                    // directly.
                    DateTime currentTime = TimeUtils.GetAdjustedTimeZone(TimeUtils.GetCurrentAppTimeZoneDateTime());
                    DateTime startAtTime = TimeUtils.GetAdjustedTimeZone((DateTime)startTimeParams.StartAt);
                    if (startAtTime < currentTime)
                    {
                        errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_STRATEGY_ERROR_START_AT_T0_LESS_THAN_CURRENT_TIME");
                        UIHelpers.SetValidationError(errorMessage, orderStartTimeControl.dateTimePickerStartTime);
                    }
                }
            }
            if (errorMessage != string.Empty)
            {
                bIsValid = false;
            }
            else
            {
                bIsValid = true;
                UIHelpers.ClearValidationError(orderStartTimeControl.timePickerStartTime);
                UIHelpers.ClearValidationError(orderStartTimeControl.dateTimePickerStartTime);
            }
            this.IsStartTimeValid = bIsValid;
            return bIsValid;
        }

        /// <summary>
        /// Only checked while the box is ticked and the control is enabled. A price of zero,
        /// meaning empty, is the one value that fails.
        /// </summary>
        private bool ValidateNoWorseThanPriceContol()
        {
            bool bIsValid = true;
            string errorMessage = string.Empty;
            if (checkBoxNoWorseThan.IsChecked.Value && this.priceControlNoWorseThan.IsEnabled)
            {
                if (priceControlNoWorseThan.GetPrice() == 0)
                {
                    errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_INVALID_PRICE");
                    bIsValid = false;
                }
                else
                {
                    bIsValid = true;
                }
            }

            if (!bIsValid)
            {
                UIHelpers.SetValidationError(errorMessage, priceControlNoWorseThan);
            }
            else
            {
                UIHelpers.ClearValidationError(priceControlNoWorseThan);
            }
            this.IsNoWorseThanPriceValid = bIsValid;
            return bIsValid;
        }

        /// <summary>
        /// A clip must be valid text, no larger than the order amount and no smaller than
        /// minClipSize. Example: with a 1M order, a 2M clip fails, and with a 10,000 step a 5,000
        /// clip fails. The maximum-size check runs last and only when asked for.
        /// </summary>
        private bool ValidateClipSize(bool ValidateMaxClipSize = true)
        {
            string errorMessage = string.Empty;
            string strAmount = textBoxClipSize.Text;
            string outMessageId = string.Empty;

            bool validAmount = AmountValidator.ValidateAmount(ref strAmount, false, out outMessageId);
            if (!validAmount && !string.IsNullOrEmpty(outMessageId))
            {
                errorMessage = MessageDisplayUtils.Instance.GetDisplayText(outMessageId);
                UIHelpers.SetValidationError(errorMessage, textBoxClipSize);
            }

            if (validAmount)
            {
                double amountValue = GetAmountObject(orderAmountInputControl.textBoxAmount.Text).AbsoluteAmount;
                double clipSizeValue = GetAmountObject(textBoxClipSize.Text).AbsoluteAmount;
                if (amountValue < clipSizeValue)
                {
                    validAmount = false;
                    errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_INVALID_CLIP_SIZE_GREATER_THAN_ORDER");
                    UIHelpers.SetValidationError(errorMessage, textBoxClipSize);
                }
                else if (clipSizeValue < minClipSize)
                {
                    validAmount = false;
                    errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_INVALID_MINIMUM_CLIP_SIZE", new object[] { minClipSizeAmount.AbbreviatedAmount });
                    UIHelpers.SetValidationError(errorMessage, textBoxClipSize);
                }
            }

            if (validAmount)
            {
                UIHelpers.ClearValidationError(textBoxClipSize);
            }
            // The maximum check receives the validator's normalised text, not the raw box
            // contents.
            if (validAmount)
            {
                if (ValidateMaxClipSize)
                    validAmount = ValidateMaxClipSizeAmount(strAmount);
            }

            this.IsClipSizeValid = validAmount;
            // The show amount is checked against the clip size, so in LitSwitchAlgo mode it is
            // rechecked whenever the clip size is.
            if (twapControlMode == TWAPControlMode.LitSwitchAlgo)
            {
                ValidateShowAmount();
            }
            return validAmount;
        }

        /// <summary>
        /// Compares the clip with the pair's configured maximum order size, if one exists. When the
        /// dealt currency is the term currency and a mid rate is known, the clip is divided by the
        /// mid rate first; for example, 15M term at 1.5 becomes 10M base. If the clip is too large,
        /// the override button is shown with the message in its tooltip instead of an input error.
        /// </summary>
        private bool ValidateMaxClipSizeAmount(string AmountText)
        {
            bool bIsValid = true;
            string errorMessage = string.Empty;
            string dealtCcy = orderAmountInputControl.buttonDealtCcy.Content as string;
            Amount amount = new Amount(AmountText, false);
            Options options = AppData.OptionsObj as Options;
            decimal amountObjValueToCompare = amount.AbsoluteDecimalAmount;
            if (options != null)
            {
                FXICcyPairOptions ccyPairOptions = options.FXIOptionsObj.GetFXICcyPairOptions(orderEntryView.SelectedCcyPair);
                if (ccyPairOptions != null && !string.IsNullOrEmpty(ccyPairOptions.OrderPanelOptionsObj.MaximumOrderSize))
                {
                    Amount maxClipSizeAmountObj = new Amount(ccyPairOptions.OrderPanelOptionsObj.MaximumOrderSize);
                    decimal maxClipSizeAmountValue = (decimal)maxClipSizeAmountObj.AbsoluteDecimalAmount;
                    if (orderEntryView.SelectedCcyPair.EndsWith(dealtCcy) && midRate != 0)
                    {
                        amountObjValueToCompare = amountObjValueToCompare / midRate;
                    }
                    if (amountObjValueToCompare > maxClipSizeAmountValue)
                    {
                        bIsValid = false;
                        errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_CLIP_SIZE_OVER_LIMIT_MESSAGE", new object[] { maxClipSizeAmountObj.AbbreviatedAmount });
                        btnClipSizeOverride.Visibility = Visibility.Visible;
                        toolTipClipSizeOverride.Content = errorMessage;
                    }
                }
            }
            // A passing check hides the override button, which also marks the clip size valid and
            // refreshes the summary.
            if (bIsValid)
            {
                HideMaxClipSizeOverrideButton();
            }
            return bIsValid;
        }

        /// <summary>
        /// The interval must be at least one second, at least two seconds in either switch mode,
        /// and no longer than the total execution time. The result is stored in
        /// IsClipIntervalValid.
        /// </summary>
        private bool ValidateClipInterval()
        {
            bool bIsValid = true;
            string errorMessage = string.Empty;

            TimeSpan executionTimeSpan = timePickerTotalExecutionTime.SelectedTime;
            TimeSpan sliceInterval = timePickerClipInterval.SelectedTime;

            if (sliceInterval < new TimeSpan(0, 0, 1))
            {
                bIsValid = false;
                errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_SLICE_INTERVAL_IS_ZERO");
                UIHelpers.SetValidationError(errorMessage, timePickerClipInterval);
            }
            else
            {
                if ((sliceInterval < new TimeSpan(0, 0, 2)) &&
                    ((this.twapControlMode == TWAPControlMode.LitSwitchAlgo) || (this.twapControlMode == TWAPControlMode.DarkSwitchAlgo)))
                {
                    bIsValid = false;
                    errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_LIT_INVALID_SLICE_INTERVAL_IS_LESS_THAN_TWO");
                    UIHelpers.SetValidationError(errorMessage, timePickerClipInterval);
                }
                else if (executionTimeSpan < sliceInterval)
                {
                    bIsValid = false;
                    errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_SLICE_INTERVAL_GREATER_THAN_EXPIRY_TIME");
                    UIHelpers.SetValidationError(errorMessage, timePickerClipInterval);
                }
            }

            if (bIsValid)
            {
                UIHelpers.ClearValidationError(timePickerClipInterval);
            }
            this.IsClipIntervalValid = bIsValid;
            return bIsValid;
        }

        /// <summary>
        /// A side counts as unavailable when it has no rates or its top rate's big figure is "--".
        /// Only the first entry of each side is looked at.
        /// </summary>
        private bool ValidateMarketRate(MarketDataBook MarketDataBookObj)
        {
            bool bIsValid = true;
            bool bidPriceValid = true;
            bool offerPriceValid = true;
            DataSrcRate offerSrcRate = null;
            if (MarketDataBookObj.OfferRates != null && MarketDataBookObj.OfferRates.Count > 0)
            {
                offerSrcRate = MarketDataBookObj.OfferRates[0];
            }
            if (offerSrcRate != null)
            {
                if (offerSrcRate.BigFigureWithSpread == "--")
                {
                    offerPriceValid = false;
                }
            }
            else
            {
                offerPriceValid = false;
            }
            DataSrcRate bidSrcRate = null;
            if (MarketDataBookObj.BidRates != null && MarketDataBookObj.BidRates.Count > 0)
            {
                bidSrcRate = MarketDataBookObj.BidRates[0];
            }
            if (bidSrcRate != null)
            {
                if (bidSrcRate.BigFigureWithSpread == "--")
                {
                    bidPriceValid = false;
                }
            }
            else
            {
                bidPriceValid = false;
            }
            // May be queued to the UI thread, so the validity property can change after this
            // method returns.
            this.UpdateMarketRateError(bidPriceValid, offerPriceValid);
            bIsValid = (bidPriceValid == false ? false : offerPriceValid);
            return bIsValid;
        }

        /// <summary>
        /// Only checked while the box is ticked and enabled. An empty value fails, and so does any
        /// value outside 0 to 999 inclusive.
        /// </summary>
        private bool ValidateRange()
        {
            bool bIsValid = true;
            string errorMessage = string.Empty;

            if (checkBoxRange.IsChecked.Value && numericUpDownRange.IsEnabled)
            {
                double? executionRange = numericUpDownRange.Value;
                if (executionRange == null)
                {
                    bIsValid = false;
                    errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_NUMBER");
                }
                else
                {
                    double ExecutionRange = numericUpDownRange.Value.Value;
                    if ((ExecutionRange < MIN_RANGE_VALUE) || (ExecutionRange > MAX_RANGE_VALUE))
                    {
                        bIsValid = false;
                        errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_RANGE_EXECUTION_RANGE");
                    }
                    else
                    {
                        bIsValid = true;
                    }
                }
            }

            if (!bIsValid)
            {
                UIHelpers.SetValidationError(errorMessage, numericUpDownRange);
            }
            else
            {
                UIHelpers.ClearValidationError(numericUpDownRange);
            }
            this.IsRangeValid = bIsValid;
            return bIsValid;
        }

        /// <summary>
        /// The show amount must be valid text, adding the unit shortcut when the options call for
        /// it, above zero and no larger than the clip size. Example: a 1M clip with a 1.5M show
        /// amount fails with the maximum message.
        /// </summary>
        private bool ValidateShowAmount()
        {
            string sAmount = textBoxShowAmount.Text;
            string outMessageId = string.Empty;

            bool bIsValid = AmountValidator.ValidateAmount(ref sAmount, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(userOptions, orderEntryView.SelectedCcyPair), out outMessageId);
            if (!bIsValid && !string.IsNullOrEmpty(outMessageId))
            {
                string errorMessage = MessageDisplayUtils.Instance.GetDisplayText(outMessageId);
                UIHelpers.SetValidationError(errorMessage, textBoxShowAmount);
            }

            if (bIsValid)
            {
                double amountValue = GetAmountObject(textBoxClipSize.Text).AbsoluteAmount;
                double showSizeValue = GetAmountObject(sAmount).AbsoluteAmount;
                // Comparing against the clip size, not the order amount, ties the show amount to a
                // single slice.
                bIsValid = (showSizeValue > 0 && showSizeValue <= amountValue);
                if (bIsValid)
                {
                    UIHelpers.ClearValidationError(textBoxShowAmount);
                    bIsValid = true;
                }
                else
                {
                    string errorMessage = string.Empty;
                    if (showSizeValue <= 0)
                    {
                        errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_LIT_INVALID_MIN_SHOW_AMT");
                    }
                    else if (showSizeValue > amountValue)
                    {
                        errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_LIT_INVALID_MAX_SHOW_AMT");
                    }
                    UIHelpers.SetValidationError(errorMessage, textBoxShowAmount);
                }
            }

            IsShowAmountValid = bIsValid;
            return bIsValid;
        }

        /// <summary>
        /// Re-queues itself on the dispatcher when called off the UI thread. An error is only set
        /// or cleared when the state actually changes, which the existing error count reveals, so
        /// each tick does not rebuild the error.
        /// </summary>
        private void UpdateMarketRateError(bool IsBidPriceValid, bool IsOfferPriceValid)
        {
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke(updateMarketRateError, new Object[] { IsBidPriceValid, IsOfferPriceValid });
                return;
            }
            string szErrorMessage;
            if (IsBidPriceValid && Validation.GetErrors(referenceMarketRateControl.bidPriceControl).Count > 0)
            {
                UIHelpers.ClearValidationError(referenceMarketRateControl.bidPriceControl);
            }
            else if (!IsBidPriceValid && Validation.GetErrors(referenceMarketRateControl.bidPriceControl).Count == 0)
            {
                szErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_MARKET_RATE_UNAVAILABLE");
                UIHelpers.SetValidationError(szErrorMessage, referenceMarketRateControl.bidPriceControl);
            }

            if (IsOfferPriceValid && Validation.GetErrors(referenceMarketRateControl.offerPriceControl).Count > 0)
            {
                UIHelpers.ClearValidationError(referenceMarketRateControl.offerPriceControl);
            }
            else if (!IsOfferPriceValid && Validation.GetErrors(referenceMarketRateControl.offerPriceControl).Count == 0)
            {
                szErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_MARKET_RATE_UNAVAILABLE");
                UIHelpers.SetValidationError(szErrorMessage, referenceMarketRateControl.offerPriceControl);
            }

            // The property is written only on a change, so unchanged ticks do not refresh the
            // submit button.
            bool bIsValid = (IsBidPriceValid == false ? false : IsOfferPriceValid);
            if (this.IsMarketRateValid != bIsValid)
            {
                this.IsMarketRateValid = bIsValid;
            }
        }

        /// <summary>
        /// Hiding the button also marks the clip size valid, so an acknowledged over-limit clip no
        /// longer blocks the order.
        /// </summary>
        private void HideMaxClipSizeOverrideButton()
        {
            this.IsClipSizeValid = true;
            btnClipSizeOverride.Visibility = Visibility.Collapsed;
            this.UpdateOrderSummary();
        }

        /// <summary>
        /// Example: 1 hour 5 minutes 30 seconds formats as "01hrs:05min:30sec"; the quoted parts of
        /// the pattern are literal text.
        /// </summary>
        private string GetFormattedDateTime(DateTime DateTimeToFormat)
        {
            string formatSpecifier = "HH'hrs':mm'min':ss'sec'";
            string formattedTime = DateTimeToFormat.ToString(formatSpecifier);
            return formattedTime;
        }

        /// <summary>
        /// Rebuilds the shared summary text only when there is a host, its summary expander is open
        /// and a pair is selected. The text is written only when this control's mode matches the
        /// host's selected order type, so a mismatched control leaves the text alone.
        /// </summary>
        void UpdateOrderSummary()
        {
            if (orderEntryView == null || orderEntryView.expanderOrderSummary.IsExpanded == false ||
                String.IsNullOrEmpty(orderEntryView.SelectedCcyPair))
                return;

            OrderTypes orderType = orderEntryView.GetSelectedOrderType();
            if (this.twapControlMode == TWAPControlMode.Normal && orderType == OrderTypes.OEO_TWAP)
            {
                orderEntryView.textBlockOrderSummary.Text = GetTWAPOrderSummary();
            }
            else if (this.twapControlMode == TWAPControlMode.LitSwitchAlgo && orderType == OrderTypes.OEO_LIT_SWITCH)
            {
                orderEntryView.textBlockOrderSummary.Text = GetLitSwitchAlgoOrderSummary();
            }
            else if (this.twapControlMode == TWAPControlMode.DarkSwitchAlgo && orderType == OrderTypes.OEO_DARK_SWITCH)
            {
                orderEntryView.textBlockOrderSummary.Text = GetTWAPOrderSummary();
            }
        }

        /// <summary>
        /// The header line naming the pair and order type is always added. The details follow only
        /// when every validity flag is true, so an invalid input shrinks the summary to the header.
        /// Any exception is logged and yields an empty string.
        /// </summary>
        private string GetTWAPOrderSummary()
        {
            StringBuilder sb = new StringBuilder();
            string strNewLine = System.Environment.NewLine;
            string selectedVal = orderEntryView.SelectedCcyPair;
            OrderTypes orderType = orderEntryView.GetSelectedOrderType();

            string orderTypeDisplay = OrderTypesDisplayNameMap.GetDisplayName(orderType);

            // In Normal mode with the mid-rate option enabled and ticked, the order type is shown
            // under a different display name.
            if (this.twapControlMode == TWAPControlMode.Normal && checkBoxEnableFillsAtMidRate.IsEnabled)
            {
                bool? isEnableFillsAtMidRateChecked = checkBoxEnableFillsAtMidRate.IsChecked;
                if (isEnableFillsAtMidRateChecked == true)
                {
                    orderTypeDisplay = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_EXECUTION_STGY_TWAPPLUS");
                }
            }
            sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_ORDER", new object[] { selectedVal, orderTypeDisplay }));
            sb.Append(strNewLine);
            try
            {
                if (IsOrderAmountValid &&
                    IsTotalExecutionTimeValid &&
                    IsNoWorseThanPriceValid &&
                    IsRangeValid &&
                    IsClipSizeValid &&
                    IsClipIntervalValid &&
                    IsStartTimeValid &&
                    IsMarketRateValid)
                {
                    sb.Append(orderAmountInputControl.comboBuySell.Text + " " + orderAmountInputControl.textBoxAmount.Text + " " + orderAmountInputControl.buttonDealtCcy.Content.ToString());
                    sb.Append(strNewLine);

                    string totalExecutionTime = GetFormattedDateTime(new DateTime(timePickerTotalExecutionTime.SelectedTime.Ticks));

                    sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_SUMMARY_EXECUTION_TIME", new object[] { totalExecutionTime }));
                    sb.Append(strNewLine);

                    if (checkBoxNoWorseThan.IsChecked.Value)
                    {
                        sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_SUMMARY_NO_WORSE_THAN_PRICE", new object[] { 
                        priceControlNoWorseThan.GetPrice()}));
                        sb.Append(strNewLine);
                    }

                    if (checkBoxRange.IsChecked.Value)
                    {
                        sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_SUMMARY_SLIPPAGE", new object[]{
                        numericUpDownRange.Value}));
                        sb.Append(strNewLine);
                    }

                    if (!checkBoxRandomizeInterval.IsChecked.Value)
                    {
                        string clipInterval = GetFormattedDateTime(new DateTime(timePickerClipInterval.SelectedTime.Ticks));
                        sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_SUMMARY_FIXED_INTERVAL", new object[] { clipInterval }));
                    }
                    else
                    {
                        sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_SUMMARY_RANDOMIZE_INTERVAL", new object[] { textBlockRandomizeIntervalRange.Text }));
                    }
                    sb.Append(strNewLine);

                    if (!checkBoxRandomizeSize.IsChecked.Value)
                    {
                        sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_SUMMARY_FIXED_SIZE", new object[] { GetAmountObject(textBoxClipSize.Text).AbbreviatedAmount }));
                    }
                    else
                    {
                        sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_SUMMARY_RANDOMIZE_SIZE", new object[] { textBlockRandomizeSizeRange.Text }));
                    }
                    sb.Append(strNewLine);
                    // Falls back to a fixed day/month/year pattern until the user's options are
                    // available.
                    string strDateFormat = "dd/MM/yyyy";
                    if (this.userOptions != null)
                    {
                        strDateFormat = this.userOptions.ICCOptionsObj.DateFormat;
                    }
                    sb.Append(orderStartTimeControl.GetStartTimeDescription(strDateFormat));

                    sb.Append(strNewLine);

                    if (radioBtnCancel.IsChecked == true)
                    {
                        sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_SUMMARY_BALANCE_CALCELLED"));
                    }
                    else
                    {
                        sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_SUMMARY_BALANCE_FILLED"));
                    }

                }
            }
            catch (Exception oExc)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at TWAPOrderInputEntryControl:UpdateOrderSummary", oExc);
                sb.Clear();
            }
            return sb.ToString();
        }

        /// <summary>
        /// A fixed interval is shown as formatted hours, minutes and seconds, a randomised one as
        /// the range text already on screen.
        /// </summary>
        private string GetClipInterval()
        {
            string clipInterval = string.Empty;
            if (!checkBoxRandomizeInterval.IsChecked.Value)
            {
                clipInterval = GetFormattedDateTime(new DateTime(timePickerClipInterval.SelectedTime.Ticks));
            }
            else
            {
                clipInterval = textBlockRandomizeIntervalRange.Text;
            }
            return clipInterval;
        }

        /// <summary>
        /// A fixed size is shown as its abbreviated amount, a randomised one as the range text
        /// already on screen.
        /// </summary>
        private string GetClipSize()
        {
            string clipSize = string.Empty;
            if (!checkBoxRandomizeSize.IsChecked.Value)
            {
                clipSize = GetAmountObject(textBoxClipSize.Text).AbbreviatedAmount;
            }
            else
            {
                clipSize = textBlockRandomizeSizeRange.Text;
            }
            return clipSize;
        }

        /// <summary>
        /// Lit-switch version of the summary, built in its own order and with its own templates.
        /// Its details need IsControlValid, which includes the show amount. Exceptions are logged
        /// and yield an empty string.
        /// </summary>
        private string GetLitSwitchAlgoOrderSummary()
        {
            StringBuilder sb = new StringBuilder();
            string strNewLine = System.Environment.NewLine;
            string selectedVal = orderEntryView.SelectedCcyPair;
            OrderTypes orderType = orderEntryView.GetSelectedOrderType();

            string orderTypeDisplay = OrderTypesDisplayNameMap.GetDisplayName(orderType);

            sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_ORDER", new object[] { selectedVal, orderTypeDisplay }));
            sb.Append(strNewLine);
            try
            {
                if (IsControlValid())
                {
                    string clipInterval = GetClipInterval();
                    string clipSize = GetClipSize();

                    sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_LIT_SUMMARY_ORDER", new object[] { orderAmountInputControl.comboBuySell.Text, orderAmountInputControl.textBoxAmount.Text, 
                        orderAmountInputControl.buttonDealtCcy.Content.ToString(), clipSize, clipInterval }));
                    sb.Append(strNewLine);

                    sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_LIT_SUMMARY_SHOWAMT", new object[] { GetAmountObject(textBoxShowAmount.Text).AbbreviatedAmount, comboBoxPegToOptions.SelectedItem }));
                    sb.Append(strNewLine);

                    sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_LIT_SUMMARY_RANGE", new object[] { numericUpDownRange.Value }));
                    sb.Append(strNewLine);

                    if (checkBoxNoWorseThan.IsChecked.Value)
                    {
                        sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_SUMMARY_NO_WORSE_THAN_PRICE", new object[] { 
                        priceControlNoWorseThan.GetPrice()}));
                        sb.Append(strNewLine);
                    }

                    string totalExecutionTime = GetFormattedDateTime(new DateTime(timePickerTotalExecutionTime.SelectedTime.Ticks));

                    sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_LIT_SUMMARY_EXECUTION_TIME", new object[] { totalExecutionTime }));
                    sb.Append(strNewLine);

                    string strDateFormat = "dd/MM/yyyy";
                    if (this.userOptions != null)
                    {
                        strDateFormat = this.userOptions.ICCOptionsObj.DateFormat;
                    }
                    sb.Append(orderStartTimeControl.GetStartTimeDescription(strDateFormat));

                    sb.Append(strNewLine);

                    if (radioBtnCancel.IsChecked == true)
                    {
                        sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_SUMMARY_BALANCE_CALCELLED"));
                    }
                    else
                    {
                        sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_TWAP_SUMMARY_BALANCE_FILLED"));
                    }
                }
            }
            catch (Exception oExc)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at TWAPOrderInputEntryControl:UpdateOrderSummary for LIT Switch Order", oExc);
                sb.Clear();
            }
            return sb.ToString();
        }

        /// <summary>
        /// All the shared validity flags must be true, and in LitSwitchAlgo mode the show amount as
        /// well. The submit button and the lit summary use this.
        /// </summary>
        private bool IsControlValid()
        {
            bool bIsValid = false;

            bIsValid = (IsOrderAmountValid &&
                                IsTotalExecutionTimeValid &&
                                IsNoWorseThanPriceValid &&
                                IsRangeValid &&
                                IsClipSizeValid &&
                                IsClipIntervalValid &&
                                IsStartTimeValid &&
                                IsMarketRateValid);
            if (this.twapControlMode == TWAPControlMode.LitSwitchAlgo)
            {
                bIsValid = bIsValid && IsShowAmountValid;
            }
            return bIsValid;
        }

        /// <summary>
        /// Only updates the range text while interval randomisation is ticked and its slider
        /// enabled. Example: a 10-second interval at 20% shows "(8 - 12 sec)".
        /// </summary>
        private void SetRandomizeIntervalRangeText(double IntervalPercent)
        {
            if (checkBoxRandomizeInterval.IsChecked.Value && sliderRandomizeInterval.IsEnabled)
            {
                TimeSpan RangeStart = new TimeSpan();
                TimeSpan RangeEnd = new TimeSpan();
                GetRandomizeSliceInterval(IntervalPercent, out RangeStart, out RangeEnd);
                textBlockRandomizeIntervalRange.Text = "(" + RangeStart.TotalSeconds + " - " + RangeEnd.TotalSeconds + " sec)";
            }
        }

        /// <summary>
        /// Spreads the fixed interval by the percentage either way. The minimum is floored at 1
        /// second, the maximum at 2 seconds, and both are capped at the total execution time.
        /// Results are truncated to whole hours, minutes and seconds. Example: 3 seconds at 80%
        /// gives 0.6→1 second and 5.4→5 seconds.
        /// </summary>
        private void GetRandomizeSliceInterval(double IntervalPercent, out TimeSpan RangeStart, out TimeSpan RangeEnd)
        {
            TimeSpan totalExecutiontime = timePickerTotalExecutionTime.SelectedTime;
            long totalExecutionTimeTicks = totalExecutiontime.Ticks;

            TimeSpan clipInterval = timePickerClipInterval.SelectedTime;
            long clipIntervalTicks = clipInterval.Ticks;
            long minClipIntervalTicks = new TimeSpan(0, 0, 1).Ticks;
            long minClipIntervalForLitDarkSwitchTicks = new TimeSpan(0, 0, 2).Ticks;

            long MinInterval = Math.Max(minClipIntervalTicks, (long)(clipIntervalTicks - (clipIntervalTicks * (IntervalPercent / 100.0))));
            long MaxInterval = Math.Max(minClipIntervalForLitDarkSwitchTicks, (long)(clipIntervalTicks + (clipIntervalTicks * (IntervalPercent / 100.0))));
            if (MinInterval > totalExecutionTimeTicks)
            {
                MinInterval = totalExecutionTimeTicks;
            }
            if (MaxInterval > totalExecutionTimeTicks)
            {
                MaxInterval = totalExecutionTimeTicks;
            }
            TimeSpan TimeMinInterval = new TimeSpan(MinInterval);
            TimeSpan TimeMaxInterval = new TimeSpan(MaxInterval);

            RangeStart = new TimeSpan(TimeMinInterval.Hours, TimeMinInterval.Minutes, TimeMinInterval.Seconds);
            RangeEnd = new TimeSpan(TimeMaxInterval.Hours, TimeMaxInterval.Minutes, TimeMaxInterval.Seconds);
        }

        /// <summary>
        /// Only updates the text while size randomisation is ticked and its slider enabled. The
        /// percentage is rounded to a whole number first.
        /// </summary>
        private void SetRandomizeSliceRangeText(double SizePercent)
        {
            if (checkBoxRandomizeSize.IsChecked.Value && sliderRandomizeSize.IsEnabled)
            {
                SizePercent = Math.Round(SizePercent, 0);
                string RangeStart;
                string RangeEnd;
                GetRandomizeSliceSizes(SizePercent, out RangeStart, out RangeEnd);
                textBlockRandomizeSizeRange.Text = "(" + RangeStart + " - " + RangeEnd + ")";
            }
        }

        /// <summary>
        /// Spreads the clip size by the percentage either way, floors both ends at minClipSize and
        /// caps them at the order amount. The minimum is then rounded down and the maximum up to
        /// the step. Example: a 55,000 clip at 10% with a 10,000 step gives 49,500→40,000 and
        /// 60,500→70,000. Any exception leaves both strings empty.
        /// </summary>
        private void GetRandomizeSliceSizes(double SizePercent, out string RangeStart, out string RangeEnd)
        {
            RangeStart = string.Empty;
            RangeEnd = string.Empty;
            try
            {
                double clipSize = GetAmountObject(textBoxClipSize.Text).AbsoluteAmount;
                double amt = GetAmountObject(orderAmountInputControl.textBoxAmount.Text).AbsoluteAmount;
                long MinSize = Math.Max(minClipSize, (long)(clipSize - (clipSize * ((double)SizePercent / 100.0))));
                if (MinSize > amt)
                {
                    MinSize = (long)amt;
                }
                long MaxSize = Math.Max(minClipSize, (long)(clipSize + (clipSize * ((double)SizePercent / 100.0))));
                if (MaxSize > amt)
                {
                    MaxSize = (long)amt;
                }
                //using floor
                MinSize = GetRoundedClipSize(MinSize, minClipSize, true);

                //using ceil
                MaxSize = GetRoundedClipSize(MaxSize, minClipSize);

                RangeStart = new Amount((double)MinSize).AbbreviatedAmount;
                RangeEnd = new Amount((double)MaxSize).AbbreviatedAmount;
                RangeStart = FormatterBase.Instance.ReplaceDecimalIndicator(RangeStart);
                RangeEnd = FormatterBase.Instance.ReplaceDecimalIndicator(RangeEnd);
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Snaps a size to a multiple of the minimum, rounding up by default and down when asked.
        /// Sizes at or below the minimum return the minimum, and so does any exception. Example
        /// with 10,000: 25,000 becomes 30,000, or 20,000 when rounding down; 30,000 stays; 8,000
        /// becomes 10,000.
        /// </summary>
        public long GetRoundedClipSize(long SizeInput, long MinimumClipSize, bool RoundToFloor = false)
        {
            try
            {
                //if sizeinput is less than min clip size then use min clip size otherwise round it to nearest min clip size
                if (SizeInput > MinimumClipSize)
                {
                    // The remainder is only used to decide whether to add one more step when
                    // rounding up.
                    double intermediateVal = MathUtil.Remainder((double)SizeInput, (double)MinimumClipSize);
                    // Decimal division followed by a cast to long drops the fraction, which gives
                    // the rounded-down multiple for positive sizes.
                    long factor = (long)(Convert.ToDecimal(SizeInput) / Convert.ToDecimal(MinimumClipSize));
                    if (intermediateVal > 0 && !RoundToFloor) factor++;
                    long resultantClipSize = factor * MinimumClipSize;
                    return resultantClipSize;
                }
                else
                {
                    return MinimumClipSize;
                }
            }
            catch
            {
                return MinimumClipSize;
            }
        }
        /// <summary>
        /// Parses amount text through the shared validator and returns a zero Amount for invalid
        /// text, so callers compare and calculate with 0 and never get an exception or null.
        /// </summary>
        private Amount GetAmountObject(string AmountText)
        {
            Amount amount = null;
            string strAmount = AmountText;
            string outMessageId = string.Empty;
            bool isValidAmount = InputValidator.ValidateAmount(ref strAmount, false, orderEntryView.SelectedCcyPair, out outMessageId);
            if (isValidAmount)
            {
                amount = new Amount(strAmount, false);
            }
            else
            {
                amount = new Amount(0d);
            }
            return amount;
        }

        /// <summary>
        /// Seeds the no-worse-than price from the view's current book. It does nothing when the box
        /// is unticked or there is no book, and logs any exception.
        /// </summary>
        private void SetPriceControlValue()
        {
            try
            {
                if (checkBoxNoWorseThan.IsChecked == false)
                    return;
                MarketDataBook marketDataBookObj = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(orderEntryView.ViewId);
                if (marketDataBookObj == null)
                    return;

                this.SetPriceControlValue(marketDataBookObj);
            }
            catch (Exception expObj)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at TWAPOrderInputEntryControl:SetPriceControlValue", expObj);
            }
        }

        /// <summary>
        /// Buying uses the top offer and selling the top bid. The price text joins the big figure
        /// and the pips, a "--" placeholder is passed on as it is, and a missing side clears the
        /// control. The price is then revalidated.
        /// </summary>
        private void SetPriceControlValue(MarketDataBook MarketDataBookObj)
        {
            try
            {
                if (checkBoxNoWorseThan.IsChecked == false)
                    return;

                TradeSide oTradeSide = GetTradeSide();
                // Buy Side
                if (oTradeSide == TradeSide.Buy)
                {
                    DataSrcRate offerRate = null;
                    if (MarketDataBookObj.OfferRates != null && MarketDataBookObj.OfferRates.Count > 0)
                    {
                        offerRate = MarketDataBookObj.OfferRates[0];
                    }
                    if (offerRate != null)
                    {
                        if (offerRate.BigFigureWithSpread == "--")
                        {
                            priceControlNoWorseThan.UpdatePrice("--");
                        }
                        else
                        {
                            priceControlNoWorseThan.UpdatePrice(offerRate.BigFigureWithSpread + offerRate.PipsWithSpread);
                        }
                    }
                    else if (offerRate == null)
                    {
                        priceControlNoWorseThan.ClearPrice();
                    }
                }
                else
                {
                    DataSrcRate bidRate = null;
                    if (MarketDataBookObj.BidRates != null && MarketDataBookObj.BidRates.Count > 0)
                    {
                        bidRate = MarketDataBookObj.BidRates[0];
                    }
                    if (bidRate != null)
                    {
                        if (bidRate.BigFigureWithSpread == "--")
                        {
                            priceControlNoWorseThan.UpdatePrice("--");
                        }
                        else
                        {
                            priceControlNoWorseThan.UpdatePrice(bidRate.BigFigureWithSpread + bidRate.PipsWithSpread);
                        }
                    }
                    else if (bidRate == null)
                    {
                        priceControlNoWorseThan.ClearPrice();
                    }
                }
                ValidateNoWorseThanPriceContol();
            }
            catch (Exception expObj)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at TWAPOrderInputEntryControl:SetPriceControlValue", expObj);
            }
        }

        private void ClearPriceControlValue()
        {
            priceControlNoWorseThan.ClearPrice();
            UIHelpers.ClearValidationError(priceControlNoWorseThan);
            UpdateOrderSummary();
        }

        /// <summary>
        /// Turns the Buy/Sell choice and the dealt currency into the base-currency side. Buying the
        /// term currency sells the base, and selling the term currency buys it. Any other
        /// combination defaults to Buy.
        /// </summary>
        private TradeSide GetTradeSide()
        {
            TradeSide oTradeSide = TradeSide.Buy;
            string sDealtCcyNo = orderAmountInputControl.buttonDealtCcy.Content.ToString();
            if (orderAmountInputControl.comboBuySell.SelectedIndex == 0 && selectedCcyPair.BaseCurrency == sDealtCcyNo)
                oTradeSide = TradeSide.Buy;
            else if (orderAmountInputControl.comboBuySell.SelectedIndex == 0 && selectedCcyPair.VariableCurrency == sDealtCcyNo)
                oTradeSide = TradeSide.Sell;
            else if (orderAmountInputControl.comboBuySell.SelectedIndex == 1 && selectedCcyPair.BaseCurrency == sDealtCcyNo)
                oTradeSide = TradeSide.Sell;
            else if (orderAmountInputControl.comboBuySell.SelectedIndex == 1 && selectedCcyPair.VariableCurrency == sDealtCcyNo)
                oTradeSide = TradeSide.Buy;

            return oTradeSide;
        }

        /// <summary>
        /// Re-queues itself on the UI thread when needed. The mid rate is recorded before any early
        /// exit, so the maximum clip check has it even while the price control is disabled. A price
        /// that is already set is never overwritten by later ticks.
        /// </summary>
        private void UpdatePriceContol(MarketDataBook MarketDataBookObj)
        {
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke(uiUpdater, new Object[] { MarketDataBookObj });
                return;
            }

            if (MarketDataBookObj == null)
                return;
            midRate = MarketDataBookObj.MidRate;
            if (!priceControlNoWorseThan.IsEnabled)
                return;

            if (priceControlNoWorseThan.GetPrice() != Decimal.Zero)
                return;

            this.SetPriceControlValue(MarketDataBookObj);
        }

        /// <summary>
        /// Clip size = amount × interval ÷ total time, rounded up to the step. Example: 5,000,000
        /// over 10 minutes with a 30-second interval gives 20 clips of 250,000. If the time or the
        /// interval is zero, the raw size stays 0 and rounds to the minimum.
        /// </summary>
        private void CalculateAndSetClipSize()
        {
            double clipSize = 0;
            double amount = GetAmountObject(orderAmountInputControl.textBoxAmount.Text).AbsoluteAmount; ;
            long executiontTime;
            long clipInterval;
            TimeSpan executiontTimeSpan = timePickerTotalExecutionTime.SelectedTime;
            executiontTime = executiontTimeSpan.Ticks;
            clipInterval = timePickerClipInterval.SelectedTime.Ticks;

            if (clipInterval > 0 && executiontTime > 0)
            {
                clipSize = (amount / ((double)executiontTime / (double)clipInterval));
            }

            //round to nearest minclipsize multiple
            clipSize = GetRoundedClipSize((long)clipSize, minClipSize);

            //Ensure correct cult format for decimals separator
            textBoxClipSize.Text = FormatterBase.Instance.ReplaceDecimalIndicator(new Amount(clipSize).AbbreviatedAmount);
            // Writing the box fires OnClipSizeChanged, which does not recalculate the interval
            // because the box lacks keyboard focus; the size is validated here instead, including
            // the maximum check.
            this.ValidateClipSize();
            SetRandomizeSliceRangeText(GetRandomizeSizePercent());
            // In LitSwitchAlgo mode the show amount is capped at the new clip size.
            if (twapControlMode == TWAPControlMode.LitSwitchAlgo)
            {
                UpdateShowAmount();
            }
        }

        /// <summary>
        /// Both getters round their slider to a whole percent, so the stored percentages and range
        /// texts use whole numbers.
        /// </summary>
        private double GetRandomizeIntervalPercent()
        {
            double percentage = 0;
            percentage = Math.Round(this.sliderRandomizeInterval.Value, 0);
            return percentage;
        }
        private double GetRandomizeSizePercent()
        {
            double percentage = 0;
            percentage = Math.Round(this.sliderRandomizeSize.Value, 0);
            return percentage;
        }
        /// <summary>
        /// Interval = total time ÷ (amount ÷ clip size), as ticks. Example: 10 minutes, 5,000,000
        /// and 250,000 give 20 slices of 30 seconds. A zero amount or clip gives a zero interval,
        /// which ValidateClipInterval then rejects as under one second.
        /// </summary>
        private void CalculateAndSetClipInterval()
        {
            long clipInterval = 0;
            long totalExecutionTimeTicks = timePickerTotalExecutionTime.SelectedTime.Ticks;

            double amount = GetAmountObject(orderAmountInputControl.textBoxAmount.Text).AbsoluteAmount; ;
            double clipSize = GetAmountObject(textBoxClipSize.Text).AbsoluteAmount;

            if (clipSize > 0 && amount > 0)
            {
                clipInterval = (long)(totalExecutionTimeTicks / (amount / clipSize));
            }

            // Setting the picker fires OnClipIntervalTimeChanged, but without keyboard focus it
            // does not recalculate the size back.
            timePickerClipInterval.SelectedTime = new TimeSpan(clipInterval);
            this.ValidateClipInterval();
            SetRandomizeIntervalRangeText(GetRandomizeIntervalPercent());
        }

        /// <summary>
        /// After an amount change the clip value the user typed last stays fixed and the other is
        /// recalculated. The recalculation only happens for a valid amount, but the clip, time and
        /// interval are revalidated either way because they depend on the amount.
        /// </summary>
        private void HandleOrderAmountChange()
        {
            bool isValidOrderAmount = this.ValidateOrderAmount();
            if (isValidOrderAmount == true)
            {
                this.SetRangeValue();
                if (this.recentlyModifiedClip == ClipDetails.Size)
                {
                    this.CalculateAndSetClipInterval();
                }
                else
                {
                    this.CalculateAndSetClipSize();
                }
            }
            this.ValidateClipSize();
            this.ValidateTotalExecutionTime();
            this.ValidateClipInterval();
            this.UpdateOrderSummary();
        }

        /// <summary>
        /// A valid new execution time keeps the interval and recalculates the clip size. The
        /// interval is revalidated either way because it must not exceed the total time.
        /// </summary>
        private void HandleExecutionTimeChange()
        {
            bool IsValidationSuccessFul = this.ValidateTotalExecutionTime();
            
            if (IsValidationSuccessFul)
            {
                this.CalculateAndSetClipSize();
            }
            this.ValidateClipInterval();
            this.UpdateOrderSummary();
        }

        /// <summary>
        /// Called from every validity setter. It only touches the host's submit button when the
        /// host's selected order type matches this control's mode, and then enables it exactly when
        /// IsControlValid holds.
        /// </summary>
        private void UpdatePlaceOrderButtonState()
        {
            if (((orderEntryView.orderTypesControl.OrderTypeSelected == OrderTypes.OEO_TWAP) && (this.twapControlMode == TWAPControlMode.Normal)) ||
                ((orderEntryView.orderTypesControl.OrderTypeSelected == OrderTypes.OEO_LIT_SWITCH) && (this.twapControlMode == TWAPControlMode.LitSwitchAlgo)) ||
                ((orderEntryView.orderTypesControl.OrderTypeSelected == OrderTypes.OEO_DARK_SWITCH) && (this.twapControlMode == TWAPControlMode.DarkSwitchAlgo)))
            {
                this.orderEntryView.buttonSubmitOrder.IsEnabled = this.IsControlValid();
            }
        }
        /// <summary>
        /// The host handles this to resize the panel, normally by reading GetControlHeight.
        /// </summary>
        private void RaiseControlSizeChangedEvent()
        {
            if (TWAPControlSizeChanged != null)
            {
                TWAPControlSizeChanged(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// Enables or disables the size slider. The range text is recalculated only when enabling;
        /// when disabling the text stays but is dimmed.
        /// </summary>
        private void SetRandomizeSizeState(bool UseRandomizeSize)
        {
            sliderRandomizeSize.IsEnabled = UseRandomizeSize;
            if (UseRandomizeSize)
            {
                SetRandomizeSliceRangeText(GetRandomizeSizePercent());
            }
            SetRandomizeSizeForeColor(UseRandomizeSize);
            this.UpdateOrderSummary();
        }

        /// <summary>
        /// Enabled shows the percentage in normal text colour and the range in hint colour;
        /// disabled shows both in the disabled colour.
        /// </summary>
        private void SetRandomizeSizeForeColor(bool IsRangeEnabled)
        {
            if (IsRangeEnabled)
            {
                textBlockRandomizeSizePercent.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                textBlockRandomizeSizeRange.Foreground = Application.Current.Resources["oepHintTextForeColor"] as Brush;
            }
            else
            {
                textBlockRandomizeSizePercent.Foreground = Application.Current.Resources["oepDisabledTextForeColor"] as Brush;
                textBlockRandomizeSizeRange.Foreground = Application.Current.Resources["oepDisabledTextForeColor"] as Brush;
            }
        }

        /// <summary>
        /// Same pattern as SetRandomizeSizeState, for the interval slider and its texts.
        /// </summary>
        private void SetRandomizeIntervalState(bool UseRandomizeInterval)
        {
            sliderRandomizeInterval.IsEnabled = UseRandomizeInterval;
            if (UseRandomizeInterval)
            {
                SetRandomizeIntervalRangeText(GetRandomizeIntervalPercent());
            }
            SetRandomizeIntervalForeColor(UseRandomizeInterval);
            this.UpdateOrderSummary();
        }

        private void SetRandomizeIntervalForeColor(bool IsRangeEnabled)
        {
            if (IsRangeEnabled)
            {
                textBlockRandomizeIntervalPercent.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                textBlockRandomizeIntervalRange.Foreground = Application.Current.Resources["oepHintTextForeColor"] as Brush;
            }
            else
            {
                textBlockRandomizeIntervalPercent.Foreground = Application.Current.Resources["oepDisabledTextForeColor"] as Brush;
                textBlockRandomizeIntervalRange.Foreground = Application.Current.Resources["oepDisabledTextForeColor"] as Brush;
            }
        }

        /// <summary>
        /// Only acts when neither radio button is checked, and then restores the choice stored in
        /// the TradingAlgo. An existing user choice is left alone.
        /// </summary>
        private void SetActionAtExpiry()
        {
            if (radioBtnCancel.IsChecked == false)
            {
                if (radioBtnFill.IsChecked == false)
                {
                    if (tradingAlgo.OrderExpiryAction == ActionsAtOrderExpiry.Fill)
                    {
                        radioBtnFill.IsChecked = true;
                    }
                    else
                    {
                        radioBtnCancel.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the clip-size step from the login response under its key. A positive value is
        /// truncated to a whole number and used. A zero or negative value, or a conversion that
        /// throws, is logged and the default of 10,000 is kept; for example "0" keeps 10,000.
        /// </summary>
        private long GetMinClipSize()
        {
            long minTwapSize = DEFAULT_MIN_CLIP_SIZE;
            if (AppData.LoginResponse != null && AppData.LoginResponse.ContainsKey("DEFAULTTWAPSIZE"))
            {
                string sMinTwapSizeFromServer = AppData.LoginResponse["DEFAULTTWAPSIZE"];
                if (!string.IsNullOrEmpty(sMinTwapSizeFromServer))
                {
                    try
                    {
                        decimal iMinTwapSizeFromServer = Converter.ConvertToDecimal(sMinTwapSizeFromServer);
                        if (iMinTwapSizeFromServer != 0 && iMinTwapSizeFromServer > 0)
                        {
                            minTwapSize = (long)iMinTwapSizeFromServer;
                        }
                        else
                        {
                            MessageLogger.Instance.LogMessage("TWap Regular Size from server not used:" + sMinTwapSizeFromServer);
                        }
                    }
                    catch (Exception)
                    {
                        MessageLogger.Instance.LogMessage("Invalid defaultTwapSize received :" + sMinTwapSizeFromServer);
                    }
                }
            }
            return minTwapSize;
        }

        /// <summary>
        /// Only applies in Normal mode with OCX pricing. The mid-rate option is enabled when
        /// RiskNet is on, the pair is in the non-fixing RiskNet list, the base currency is dealt
        /// and the pair is not a metal. Otherwise it is unticked and disabled.
        /// </summary>
        private void EnableDisableControls()
        {
            if (twapControlMode != TWAPControlMode.Normal)
                return;

            if (AppData.UserPermissionsObj.OCXTradingMode != OCXTradingModes.UseOcxPricing)
                return;

            if (fxiRefData.RiskNetRefData.RiskNetEnabled &&
                fxiRefData.RiskNetRefData.NonFixingRiskNetDataCollection.GetRiskNetReferenceData().GetCcyPairs().Contains(orderEntryView.SelectedCcyPair)
                && selectedCcyPair != null && selectedCcyPair.BaseCurrency == GetDealtCcy() && AppData.IsMetalCurrencyPair(orderEntryView.SelectedCcyPair) == false)
            {
                checkBoxEnableFillsAtMidRate.IsEnabled = true;
            }
            else
            {
                checkBoxEnableFillsAtMidRate.IsChecked = false;
                checkBoxEnableFillsAtMidRate.IsEnabled = false;
            }
        }

        /// <summary>
        /// The tick changes the order-type name shown in the summary, so the summary is rebuilt.
        /// </summary>
        private void OnEnableFillsAtMidRateCheckBoxClicked(object sender, RoutedEventArgs e)
        {
            this.UpdateOrderSummary();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The host reads the order parameters here, after UpdateOrderRequestParameters has copied
        /// the inputs in.
        /// </summary>
        public TradingAlgo TradingAlgoObj
        {
            get
            {
                return this.tradingAlgo;
            }
        }

        /// <summary>
        /// Every validity property follows one rule: the setter stores the value and immediately
        /// refreshes the host's submit button, so each Validate call updates the button as a side
        /// effect.
        /// </summary>
        private bool IsOrderAmountValid
        {
            get { return isOrderAmountValid; }
            set
            {
                isOrderAmountValid = value;
                this.UpdatePlaceOrderButtonState();
            }
        }
        public bool IsTotalExecutionTimeValid
        {
            get { return isTotalExecutionTimeValid; }
            set
            {
                isTotalExecutionTimeValid = value;
                this.UpdatePlaceOrderButtonState();
            }
        }
        public bool IsNoWorseThanPriceValid
        {
            get { return isNoWorseThanPriceValid; }
            set
            {
                isNoWorseThanPriceValid = value;
                this.UpdatePlaceOrderButtonState();
            }
        }
        public bool IsRangeValid
        {
            get { return isRangeValid; }
            set
            {
                isRangeValid = value;
                this.UpdatePlaceOrderButtonState();
            }
        }
        public bool IsClipSizeValid
        {
            get { return isClipSizeValid; }
            set
            {
                isClipSizeValid = value;
                this.UpdatePlaceOrderButtonState();
            }
        }
        public bool IsClipIntervalValid
        {
            get { return isClipIntervalValid; }
            set
            {
                isClipIntervalValid = value;
                this.UpdatePlaceOrderButtonState();
            }
        }
        public bool IsStartTimeValid
        {
            get { return isStartTimeValid; }
            set
            {
                isStartTimeValid = value;
                this.UpdatePlaceOrderButtonState();
            }
        }
        /// <summary>
        /// Only UpdateMarketRateError changes this, and only when the combined bid-and-offer state
        /// differs from the stored one.
        /// </summary>
        public bool IsMarketRateValid
        {
            get { return isMarketRateValid; }
            set
            {
                isMarketRateValid = value;
                this.UpdatePlaceOrderButtonState();
            }
        }
        /// <summary>
        /// Only read when the mode is LitSwitchAlgo; in other modes it never blocks the order even
        /// when false.
        /// </summary>
        public bool IsShowAmountValid
        {
            get { return isShowAmountValid; }
            set
            {
                isShowAmountValid = value;
                this.UpdatePlaceOrderButtonState();
            }
        }
        #endregion
    }

}

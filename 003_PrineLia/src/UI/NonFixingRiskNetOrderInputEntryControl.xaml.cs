/*
 * Provides the entry panel for a non-fixing RiskNet order, covering currency pair, buy/sell side,
 * amount, time in force, start time and mid-rate match settings, inside a host OrderEntryView. A
 * currency pair change drives most of the flow: it sets the dealt currency, checks the pair
 * against RiskNet reference data, resets amount and time defaults and refreshes the reference mid
 * rate. The validators record their results in four validity flags. Each flag's setter recomputes
 * whether the host's submit button is enabled. Every input change rebuilds the host's order
 * summary text, but only while its expander is open. InitializePostLogin must run before the pair,
 * options and reference-data paths are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Common.Data;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using Telerik.Windows;
using BrameVan.Common.Utils;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for NonFixingRiskNetOrderInputEntryControl.xaml
    /// </summary>
    public partial class NonFixingRiskNetOrderInputEntryControl : UserControl, IOrderInputEntryControl
    {
        /// <summary>
        /// Shortest specified time in force accepted by ValidateEndTime; spans under 3 seconds are
        /// flagged on the TIF time picker.
        /// </summary>
        public const int MIN_TIF_IN_SECONDS = 3;

        /// <summary>
        /// Height in pixels reported to the host through GetControlHeight.
        /// </summary>
        private const int CONTROL_HEIGHT = 150;

        #region Private/Protected Attributes

        /// <summary>
        /// Host view that owns the currency pair combo, submit button, reference mid-rate control
        /// and summary text block; it stays null with the parameterless constructor.
        /// </summary>
        private OrderEntryView orderEntryView = null;

        /// <summary>
        /// Reference data and user options, both read from AppData in InitializePostLogin; they are
        /// null until that call.
        /// </summary>
        private FXIRefData fxiRefData = null;
        private Options userOptions = null;

        /// <summary>
        /// Set from the host's selection in HandleCurrencyPairChange;
        /// HandleBenchMarkUpdateAvailable and SetDealtCurrency read its name and base currency, so
        /// that method must run first.
        /// </summary>
        private CurrencyPair selectedCcyPair = null;
        /// <summary>
        /// Cached parsed amount, refreshed when a default amount is applied or the amount box loses
        /// focus with a valid value.
        /// </summary>
        private Amount orderAmount = null;

        /// <summary>
        /// Replaced with a fresh result on every ValidateInputControls call, so errors from an
        /// earlier call are not carried over.
        /// </summary>
        private ValidationResult validationResult = null;

        /// <summary>
        /// Validity flags behind the properties of the same name; all start true, and the submit
        /// button is enabled only when all four are true.
        /// </summary>
        private bool isCcyPairValid = true;
        private bool isAmountValid = true;
        private bool isTIFValid = true;
        private bool isTIRValid = true;

        #endregion Private/Protected Attributes

        #region Constructors

        /// <summary>
        /// Default constructor 
        /// </summary>
        public NonFixingRiskNetOrderInputEntryControl()
        {
            // InitializeUI needs the child controls that InitializeComponent creates, so the order
            // of these two calls matters.
            InitializeComponent();
            InitializeUI();
        }

        /// <summary>
        /// With this constructor the summary expander is wired and the reference mid price is
        /// cleared. Several members, such as ClearPrices and ValidateSelectedCcyPair, read
        /// orderEntryView without a null check, so they depend on a view being passed here.
        /// </summary>
        public NonFixingRiskNetOrderInputEntryControl(OrderEntryView OrderEntryViewObj)
        {
            InitializeComponent();
            InitializeUI();

            orderEntryView = OrderEntryViewObj;

            if (orderEntryView != null)
            {
                // Summary updates are skipped while the expander is collapsed, so opening it must
                // rebuild the text.
                orderEntryView.expanderOrderSummary.Expanded += new RadRoutedEventHandler(OnOrderSummaryExpanded);
            }
            orderEntryView?.ReferenceMidRateControlObj.ClearPrice();
        }

        #endregion Constructors

        #region IOrderInputEntryControl Events

        /// <summary>
        /// Event handler for OrderSubmitRequested for IOrderInputEntryControl
        /// </summary>
        public event EventHandler OrderSubmitRequested;

        #endregion IOrderInputEntryControl Events

        #region IOrderInputEntryControl Methods

        public void HandleMarketBookUpdateAvailable()
        {
        }

        /// <summary>
        /// Looks up the MIDRATE benchmark for the current pair and pushes it to the host's
        /// reference rate control; selectedCcyPair must already be set by HandleCurrencyPairChange.
        /// </summary>
        public void HandleBenchMarkUpdateAvailable()
        {
            if (orderEntryView != null)
            {
                DisplayFXBenchmarkPrice displayFXBenchmarkPrice =
                    BenchmarkDataStore.GetInstance().GetFXBenchmarkPrice(
                        FXBenchmarkPriceSources.MIDRATE, selectedCcyPair.Name);

                orderEntryView.ReferenceMidRateControlObj.UpdateUI(displayFXBenchmarkPrice);
            }
        }

        /// <summary>
        /// Validates the input controls
        /// </summary>
        /// <returns>Input validation result</returns>
        public ValidationResult ValidateInputControls()
        {
            // Each check keys its message by the control at fault, so a failing check adds one
            // entry and a repeated key overwrites it.
            validationResult = new ValidationResult();

            if (!ValidateStartTime())
            {
                validationResult.Errors[this.orderStartTimeControl] = "Invalid Start Time.";
            }

            if (!ValidateEndTime())
            {
                validationResult.Errors[this.orderTIFControl] = "Invalid Time in Force.";
            }

            // The maximum-size check is skipped here (false). An over-limit amount is still
            // rejected while the override button is visible, which ValidateMaxOrderAmount shows
            // when the limit is exceeded and which a click on the button hides.
            if (!ValidateOrderAmount(false) || orderAmountInputControl.btnAmountOverride.Visibility == Visibility.Visible)
            {
                validationResult.Errors[this.orderAmountInputControl.textBoxAmount] = "Invalid Order Amount.";
            }

            if(!ValidateSelectedCcyPair())
            {
                validationResult.Errors[this.orderEntryView.comboCcyPair] = "Currency Pair is not supported.";
            }

            // The result is valid only when no entry was added, e.g. a bad TIF plus an unsupported
            // pair gives two errors and IsValid false.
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
        /// Handles currency pair change
        /// </summary>
        public void HandleCurrencyPairChange()
        {
            // The pair object is rebuilt from the host's selected name before anything reads it,
            // since the dealt currency and benchmark lookup use it.
            selectedCcyPair = new CurrencyPair(orderEntryView.SelectedCcyPair);
            
            SetDealtCurrency();

            bool isSupportedCcyPair = ValidateSelectedCcyPair();
            // Defaults and the benchmark price are applied only for pairs found in the non-fixing
            // RiskNet reference data; otherwise the stale mid price is cleared.
            if (isSupportedCcyPair)
            {
                SetDefaultTimes();
                // True forces the configured default size, replacing whatever amount was typed for
                // the previous pair.
                SetDefaultAmount(true);
                HandleBenchMarkUpdateAvailable();
            }
            else
            {
                orderEntryView.ReferenceMidRateControlObj.ClearPrice();
            }

            UpdateOrderSummary();
        }

        /// <summary>
        /// Handles the order type selection change
        /// This method may get invoked even if order type selection has not changed 
        /// 
        /// In such cases, no changes will be required
        /// </summary>
        public void HandleOrderTypeSelectionChange()
        {
            // Re-runs the full pair handling, so calling it when nothing changed only reapplies
            // the same defaults.
            HandleCurrencyPairChange();
        }

        /// <summary>
        /// Handles the reset button click
        /// </summary>
        public void HandleResetButtonClick()
        {
        }

        /// <summary>
        /// Applies settings
        /// </summary>
        public void ApplySettings()
        {
            // userOptions must be loaded by InitializePostLogin first; the option decides whether
            // the configured default size replaces the typed amount.
            SetDefaultAmount(userOptions.RevertToDefaultSizeAfterPriceTaking());
        }

        /// <summary>
        /// Handles number formatting change event
        /// </summary>
        public void HandleNumberFormattingChange()
        {
            // Reformats the typed amount for the new separator settings; if that fails the box is
            // filled with the default size for the pair.
            string modifiedAmountString = orderAmountInputControl.textBoxAmount.Text;

            if (FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref modifiedAmountString))
            {
                if (orderAmountInputControl.textBoxAmount.Text != modifiedAmountString)
                {
                    orderAmountInputControl.textBoxAmount.Text = modifiedAmountString;
                }
            }
            else
            {
                // An empty current size with RevertToDefault true makes GetOrderSize fetch the
                // configured default.
                orderAmountInputControl.textBoxAmount.Text = GetOrderSize(string.Empty, true);
            }
        }

        /// <summary>
        /// Reads the dealt currency from the text shown on the dealt-currency button; it is null if
        /// the content is not a string.
        /// </summary>
        public string GetDealtCcy()
        {
            return orderAmountInputControl.buttonDealtCcy.Content as string;
        }

        public double GetControlHeight()
        {
            return CONTROL_HEIGHT;
        }

        public void LoadUI()
        {
            HandleCurrencyPairChange();
        }

        public void ClearPrices()
        {
            this.orderEntryView.ReferenceMidRateControlObj.ClearPrice();
        }

        public void ApplyTheme()
        {
            if (orderEntryView != null && orderEntryView.ReferenceMidRateControlObj != null)
            {
                orderEntryView.ReferenceMidRateControlObj.ApplyTheme();
            }
            orderAmountInputControl.ApplyTheme();
            separator1.ApplyTheme();
            orderTIFControl.ApplyTheme();
            separator2.ApplyTheme();
            midRateMatchConfigControl.ApplyTheme();
            separator3.ApplyTheme();
            orderStartTimeControl.ApplyTheme();
        }

        public void UpdateOrderRequestParameters()
        {
        }

        /// <summary>
        /// System will take action according to the settings after order is placed
        /// If "retain previous order amount after price taking" is on then do not clear of revert back to default; otherwise reset to default.
        /// </summary>
        public void ResetAfterOrderSubmission()
        {
            // Skipped before InitializePostLogin has loaded options; afterwards the option picks
            // between keeping the typed amount and restoring the default.
            if (userOptions != null)
            {
                SetDefaultAmount(userOptions.RevertToDefaultSizeAfterPriceTaking());
            }
        }

        /// <summary>
        /// Builds the side, formatted absolute amount and dealt currency as one line, e.g. side
        /// text "Buy", amount 1000000 and currency EUR give "Buy 1,000,000 EUR" under a comma
        /// thousands separator.
        /// </summary>
        public string GetOrderConfirmationMessage()
        {
            string orderAmountString = GetOrderAmount();
            string orderAmountActionString = orderAmountInputControl.comboBuySell.Text;
            string dealtCurrency = orderAmountInputControl.buttonDealtCcy.Content as string;
            Amount orderAmount = new Amount(orderAmountString, false);
            // The absolute value is used, so the sign of the entered amount never shows in the
            // message.
            orderAmountString = FormatterBase.Instance.GetFormattedValue(orderAmount.AbsoluteDecimalAmount);

            string tooltip = orderAmountActionString + " " + orderAmountString + " " + dealtCurrency;

            return tooltip;
        }

        public void HandleKeyPadCommand(KeypadCommands KeypadCommand)
        {
        }

        /// <summary>
        /// Loads the options and reference data that the pair, default-size and summary paths read;
        /// it has to run before LoadUI or any pair change.
        /// </summary>
        public void InitializePostLogin()
        {
            userOptions = AppData.OptionsObj as Options;
            fxiRefData = AppData.FXIRefDataObj as FXIRefData;
        }

        #endregion IOrderInputEntryControl Methods

        #region Event Handlers

        /// <summary>
        /// A mid-rate config change revalidates the expiry span, which may change the TIF flag and
        /// with it the submit button state.
        /// </summary>
        private void OnMidRateConfigParamsChanged()
        {
            ValidateEndTime();

            UpdateOrderSummary();
        }

        private void OnExpiryTimeParamsChanged(OrderExpiryTimeChangedEventArgs ExpiryTimeChangedEventArgs)
        {
            // Changes are ignored while the pair is unsupported, so no defaults or errors are
            // applied for it.
            if (!IsSelectedCcyPairSupported())
            {
                return;
            }

            OrderExpiryTimeParams selectedExpiryTimeParams = orderTIFControl.ExpiryTimeParams;

            // A change of expiry type resets time errors and flags; a change of value alone is
            // checked only for the Specified type, the one type ValidateEndTime inspects.
            if (ExpiryTimeChangedEventArgs.OrderExpiryTypeModified)
            {
                SetDefaultTimes();
            }
            else
            {
                if (selectedExpiryTimeParams.OrderExpiryType == OrderExpiryTypes.Specified)
                {
                    ValidateEndTime();
                }
            }
            UpdateOrderSummary();
        }

        private void OnStartTimeParamsChanged(OrderStartTimeChangedEventArgs StartTimeChangedEventArgs)
        {
            // Any start type other than NOW only shows a message; the selection itself is left
            // unchanged.
            if (StartTimeChangedEventArgs.OrderStartType != OrderStartTypes.NOW)
            {
                FXIMessageBox.Show("The selected start time is not supported for FIX orders.");
            }
        }

        private void OnMidRateMatchExecuteResidualChanged(object sender, EventArgs e)
        {
            UpdateOrderSummary();
        }

        private void OnOrderAmountChanged(object sender, TextChangedEventArgs e)
        {
            FXITextBox textBoxAmount = sender as FXITextBox;

            string amountText = textBoxAmount.Text;

            string modifiedText = amountText;

            string dummyError = string.Empty;

            // Validation here only decides whether separators may be added; the text is normalised
            // into modifiedText, but that result is not written back.
            bool isValidAmount = InputValidator.ValidateAmount(ref modifiedText, false,
                orderEntryView.SelectedCcyPair, out dummyError);

            // The formatting should not occur if the intermediate text is a decimal indicator and/or 'M'/'m'
            if (isValidAmount && ESPDealingUtils.ShouldAddThousandSeparator(amountText))
            {
                amountText = FormatterBase.Instance.AddThousandSeparator(amountText);

                // Only apply changes we actually made
                if (amountText != textBoxAmount.Text)
                {
                    // The handler is detached while the text is replaced, so that setting Text
                    // does not re-enter this method.
                    textBoxAmount.TextChanged -= OnOrderAmountChanged;

                    int index = textBoxAmount.CaretIndex;
                    // A caret at the end of the old text is set one past the new text's length.
                    // Any other caret index is kept as is, so inserted separators shift it
                    // relative to the digits.
                    index = (index == textBoxAmount.Text.Length) ? amountText.Length + 1 : index;
                    textBoxAmount.Text = amountText;
                    textBoxAmount.CaretIndex = index;

                    textBoxAmount.TextChanged += OnOrderAmountChanged;
                }
            }

            // Runs with the max-size check on, so every keystroke can show or hide the override
            // button.
            ValidateOrderAmount();
            UpdateOrderSummary();
        }

        /// <summary>
        /// On leaving the box, a valid amount is replaced with its normalised text and cached in
        /// orderAmount; an invalid one is left as typed.
        /// </summary>
        private void OnOrderAmountLostFocus(object sender, RoutedEventArgs e)
        {
            string amountText = orderAmountInputControl.textBoxAmount.Text;

            string dummyError = string.Empty;

            bool isValidAmount = InputValidator.ValidateAmount(ref amountText, false,
                orderEntryView.SelectedCcyPair, out dummyError);

            if (isValidAmount)
            {
                orderAmountInputControl.textBoxAmount.Text = amountText;
                orderAmount = GetAmountObj(amountText);
            }
        }

        private void OnBuySellComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateOrderSummary();
        }

        private void OnOrderSummaryExpanded(object sender, RadRoutedEventArgs e)
        {
            UpdateOrderSummary();
        }

        /// <summary>
        /// Clicking override accepts an amount above the configured maximum: the button is hidden
        /// and the amount flag set valid until the next validation.
        /// </summary>
        private void OnOrderAmountOverrideClick(object sender, RoutedEventArgs e)
        {
            HideMaxAmountOverrideButton();
        }

        #endregion Event Handlers

        #region Validate Input Controls

        /// <summary>
        /// The order start time is always treated as valid.
        /// </summary>
        /// <returns>true</returns>
        private bool ValidateStartTime()
        {
            return true;
        }

        /// <summary>
        /// Validates whether the order end time is not past the current time, at least as much as the minimum time in force duration.
        /// Sets validation error for orderTIFControl, if not valid.
        /// </summary>
        /// <returns>true, if order end time is valid</returns>
        private bool ValidateEndTime()
        {
            bool isValid = true;

            string errorMessage = string.Empty;

            OrderExpiryTimeParams timeInForceParams = orderTIFControl.ExpiryTimeParams;

            if (timeInForceParams.OrderExpiryType == OrderExpiryTypes.Specified)
            {
                // Only the Specified expiry type carries a span to check; all other types pass and
                // clear any earlier error.
                if (!ValidationUtils.TimeValidator.IsValidTimeSpan(timeInForceParams.ExpiryTimeSpan,
                    TimeSpan.FromSeconds(MIN_TIF_IN_SECONDS), true))
                {
                    errorMessage = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_EXPIRY_TIME_IS_INVALID");
                }
            }

            if (errorMessage != string.Empty)
            {
                isValid = false;
                IsTIFValid = false;

                UIHelpers.SetValidationError(errorMessage, orderTIFControl.timePickerTIF);
            }
            else
            {
                isValid = true;
                IsTIFValid = true;
                // The error is cleared only while the picker is visible.
                if (orderTIFControl.timePickerTIF.Visibility == Visibility.Visible)
                {
                    UIHelpers.ClearValidationError(orderTIFControl.timePickerTIF);
                }
            }

            return isValid;
        }

        /// <summary>
        /// Validates the typed amount and, by default, the per-pair maximum. The result is stored
        /// in IsAmountValid, which recomputes the submit button state.
        /// </summary>
        public bool ValidateOrderAmount(bool ValidateMaxAmount = true)
        {
            string errorMessage = string.Empty;
            string amountText = orderAmountInputControl.textBoxAmount.Text;
            bool isValid = false;

            string actualModifiedText = amountText;
            string dummyError = string.Empty;

            isValid = InputValidator.ValidateAmount(ref actualModifiedText, false,
                orderEntryView.SelectedCcyPair, out dummyError);

            // A failed parse with no error key falls through to the else branch and counts as
            // valid.
            if (isValid == false && string.IsNullOrEmpty(dummyError) == false)
            {
                errorMessage = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText(dummyError);

                UIHelpers.SetValidationError(errorMessage, orderAmountInputControl.textBoxAmount);
                // Hiding the button sets IsAmountValid true, but the assignment after these
                // branches stores the final result.
                HideMaxAmountOverrideButton();
            }
            else
            {
                isValid = true;
                UIHelpers.ClearValidationError(orderAmountInputControl.textBoxAmount);
            }

            if (isValid)
            {
                if (ValidateMaxAmount)
                {
                    // The normalised text, not the raw box text, is compared to the limit.
                    isValid = ValidateMaxOrderAmount(actualModifiedText);
                }
            }

            IsAmountValid = isValid;

            return isValid;
        }

        /// <summary>
        /// Compares absolute values against the pair's MaximumOrderSize option. With no options, no
        /// pair options or an empty limit the amount passes. E.g. an amount of 15,000,000 against a
        /// limit of 10,000,000 fails, shows the override button with the limit in its tooltip, and
        /// returns false.
        /// </summary>
        private bool ValidateMaxOrderAmount(string AmountText)
        {
            bool bIsValid = true;
            string sErrorMessage = string.Empty;

            // Reads options from AppData again, so this check works even before
            // InitializePostLogin has set the field.
            Options userOptions = AppData.OptionsObj as Options;
            if (userOptions != null)
            {
                FXICcyPairOptions fxiCcyPairOptions = userOptions.FXIOptionsObj.GetFXICcyPairOptions(this.orderEntryView.SelectedCcyPair);

                if (fxiCcyPairOptions != null && !string.IsNullOrEmpty(fxiCcyPairOptions.OrderPanelOptionsObj.MaximumOrderSize))
                {
                    Amount amountEntered = new Amount(AmountText, false);
                    Amount maxOrderSize = new Amount(fxiCcyPairOptions.OrderPanelOptionsObj.MaximumOrderSize);

                    decimal amountEnteredDecimal = amountEntered.AbsoluteDecimalAmount;
                    decimal maxOrderSizeDecimal = maxOrderSize.AbsoluteDecimalAmount;

                    if (amountEnteredDecimal > maxOrderSizeDecimal)
                    {
                        bIsValid = false;
                        sErrorMessage = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_PRICE_GRID_DEALING_SIZE_OVER_LIMIT_MESSAGE", maxOrderSize.AbbreviatedAmount);
                        orderAmountInputControl.btnAmountOverride.Visibility = Visibility.Visible;
                        orderAmountInputControl.toolTipButtonAmountOverride.Content = sErrorMessage;
                    }
                }
            }

            if (bIsValid)
            {
                // Any passing amount hides the override button and marks the amount valid.
                HideMaxAmountOverrideButton();
            }

            return bIsValid;
        }

        private void HideMaxAmountOverrideButton()
        {
            IsAmountValid = true;
            orderAmountInputControl.btnAmountOverride.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Sets or clears the error on the host's pair combo and updates IsCcyPairValid, so calling
        /// it, even from the summary builder, can change the submit button state.
        /// </summary>
        private bool ValidateSelectedCcyPair()
        {
            string errorMessage = string.Empty;
            bool isSupportedCurrencyPair = IsSelectedCcyPairSupported();
            if (!isSupportedCurrencyPair)
            {
                errorMessage = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_REX_CCY_PAIR_NOT_SUPPORTED");
            }

            if (errorMessage != string.Empty)
            {
                isSupportedCurrencyPair = false;
                IsCcyPairValid = false;

                UIHelpers.SetValidationError(errorMessage, orderEntryView.comboCcyPair);
            }
            else
            {
                isSupportedCurrencyPair = true;
                IsCcyPairValid = true;

                UIHelpers.ClearValidationError(orderEntryView.comboCcyPair);
            }
            return isSupportedCurrencyPair;
        }

        #endregion Validate Input Controls

        #region Private Methods

        /// <summary>
        /// Loads drop-down values and wires up the handlers of the child controls
        /// </summary>
        private void InitializeUI()
        {
            LoadOrderSideTypes();
            LoadStartTimeTypes();
            LoadTimeInForceTypes();

            // Start time selection is disabled; the In and At types loaded above are shown but
            // cannot be picked.
            orderStartTimeControl.comboStartTime.IsEnabled = false;

            // These subscriptions are what route child-control edits into validation and summary
            // updates.
            orderStartTimeControl.StartTimeParamsChanged += new StartTimeParamsChangedEventHandler(OnStartTimeParamsChanged);
            orderTIFControl.ExpiryTimeParamsChanged += new ExpiryTimeParamsChangedEventHandler(OnExpiryTimeParamsChanged);
            midRateMatchConfigControl.ExecuteResidualChanged += OnMidRateMatchExecuteResidualChanged;
            midRateMatchConfigControl.MidRateConfigParamsChanged += new MidRateConfigParamsChangedEventHandler(OnMidRateConfigParamsChanged);

            orderAmountInputControl.textBoxAmount.TextChanged += OnOrderAmountChanged;
            orderAmountInputControl.textBoxAmount.LostFocus += OnOrderAmountLostFocus;
            orderAmountInputControl.btnAmountOverride.Click += OnOrderAmountOverrideClick;
            orderAmountInputControl.comboBuySell.SelectionChanged += OnBuySellComboSelectionChanged;
        }

        /// <summary>
        /// A pair is supported only if its name appears in the non-fixing RiskNet reference data's
        /// pair list; this reads fxiRefData, which is null before InitializePostLogin.
        /// </summary>
        private bool IsSelectedCcyPairSupported()
        {
            bool isMatchSupported = false;
            
            string selectedCcyPair = orderEntryView.SelectedCcyPair;

            if (fxiRefData.RiskNetRefData.NonFixingRiskNetDataCollection.
                GetRiskNetReferenceData().GetCcyPairs().Contains(selectedCcyPair))
            {
                isMatchSupported = true;
            }

            return isMatchSupported;
        }

        /// <summary>
        /// The decimal frequency is cast to int, which drops the fraction, e.g. 2.7 becomes 2.
        /// </summary>
        private int GetMatchFrequency()
        {
            decimal matchFrequency = fxiRefData.RiskNetRefData.NonFixingRiskNetDataCollection.
                GetRiskNetReferenceData().GetMatchFrequency(orderEntryView.SelectedCcyPair);

            return (int)matchFrequency;
        }

        private void SetDealtCurrency()
        {
            // The base currency of the pair is always the dealt currency, e.g. EUR for EUR/USD.
            orderAmountInputControl.SetDealtCurrency(this.selectedCcyPair.BaseCurrency);
        }

        private void UpdateOrderSummary()
        {
            // Nothing is rebuilt while the summary is collapsed, there is no view or no pair is
            // selected; opening the expander catches up.
            if (orderEntryView == null || !orderEntryView.expanderOrderSummary.IsExpanded ||
                string.IsNullOrEmpty(orderEntryView.SelectedCcyPair))
            {
                return;
            }

            OrderTypes orderType = orderEntryView.GetSelectedOrderType();

            // The host may hold other order types, and the summary belongs to whichever type is
            // selected.
            if (orderType != OrderTypes.NonFixingRiskNetOrder)
            {
                return;
            }

            StringBuilder summaryText = new StringBuilder();
            string lineBreak = Environment.NewLine;
            string indent = "\t";

            string ccyPairText = orderEntryView.SelectedCcyPair;
            string actionText = OrderTypesDisplayNameMap.GetDisplayName(orderType);
            summaryText.Append(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_ORDER", ccyPairText, actionText));
            summaryText.Append(lineBreak);

            // Build up Amout
            string orderAmountString = GetOrderAmount();
            OrderSides orderSide = OrderSidesDisplayNameMap.GetValueForDisplayName(orderAmountInputControl.comboBuySell.Text);
            string orderSideText = (orderSide == OrderSides.Buy) ? "BUY_TEXT_PROPER_CASE" : "SELL_TEXT_PROPER_CASE";
            string buysellText = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText(orderSideText);
            string dealtCurrency = orderAmountInputControl.buttonDealtCcy.Content as string;
            // The amount, start, TIF and residual lines are added only for a valid amount, a known
            // dealt currency and a supported pair; otherwise just the header line is shown.
            if (orderAmountString != string.Empty && !string.IsNullOrEmpty(dealtCurrency) && ValidateSelectedCcyPair())
            {
                summaryText.Append(indent + buysellText + " " + orderAmountString + " " + dealtCurrency);
                summaryText.Append(lineBreak);

                // Build up Start Time
                summaryText.Append(orderStartTimeControl.GetStartTimeDescription(string.Empty));
                summaryText.Append(lineBreak);

                // Build up TIF
                string timeFormat = "dd/MM/yyyy";
                if (userOptions != null)
                {
                    timeFormat = userOptions.ICCOptionsObj.DateFormat;
                }

                summaryText.Append(orderTIFControl.GetTimeInForceDescription(timeFormat));
                summaryText.Append(lineBreak);

                summaryText.Append(midRateMatchConfigControl.GetResidualActionDescription());
            }

            orderEntryView.textBlockOrderSummary.Text = summaryText.ToString();
        }

        /// <summary>
        /// Returns the normalised amount text, or an empty string when it does not validate, which
        /// callers treat as "no amount".
        /// </summary>
        private string GetOrderAmount()
        {
            string amountString = string.Empty;
            string errorMessage = string.Empty;

            amountString = orderAmountInputControl.textBoxAmount.Text;

            // Whether a unit shortcut is appended automatically depends on the user options and
            // the pair.
            bool isValidAmount = ValidationUtils.AmountValidator.ValidateAmount(ref amountString,
                ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(userOptions, orderEntryView.SelectedCcyPair),
                out errorMessage);

            if (!isValidAmount)
            {
                amountString = string.Empty;
            }

            return amountString;
        }

        private Amount GetAmountObj(string AmountText)
        {
            // Empty text gives a zero amount, not a failed parse.
            if (string.IsNullOrEmpty(AmountText))
            {
                return new Amount(new decimal(0));
            }

            Amount amountObj = new Amount(AmountText, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(userOptions, orderEntryView.SelectedCcyPair));

            return amountObj;
        }

        /// <summary>
        /// Loads drop-down values for order sides
        /// </summary>
        private void LoadOrderSideTypes()
        {
            List<string> enabledOrderSideTypes = OrderSidesDisplayNameMap.GetDisplayNames();
            orderAmountInputControl.LoadOrderSideValues(enabledOrderSideTypes);
        }

        /// <summary>
        /// Loads drop-down values for Time in Force
        /// </summary>
        private void LoadTimeInForceTypes()
        {
            //Load values for date time picker
            List<OrderExpiryTypes> enabledTIFTypes = new List<OrderExpiryTypes>
            {
                OrderExpiryTypes.Ioc,
                OrderExpiryTypes.Day,
                OrderExpiryTypes.GTT,
                OrderExpiryTypes.Good_For_Config
            };
            List<string> tifDescriptions = OrderExpiryTypesDisplayNameMap.GetDisplayNames(enabledTIFTypes);

            this.orderTIFControl.LoadTIFValues(tifDescriptions);

            enabledTIFTypes = new List<OrderExpiryTypes>
            {
                OrderExpiryTypes.Specified,
                OrderExpiryTypes.Ioc,
                OrderExpiryTypes.Day,
                OrderExpiryTypes.GTT,
                OrderExpiryTypes.Good_For_Config
            };
            List<string> tirDescriptions = OrderExpiryTypesDisplayNameMap.GetDisplayNames(enabledTIFTypes);

            // Sets the GTT span to two minutes (0 h, 2 min, 0 s).
            this.orderTIFControl.SetTimeInForceGTT(new TimeSpan(0, 2, 0));
        }

        /// <summary>
        /// Loads drop-down values for Start Time
        /// </summary>
        private void LoadStartTimeTypes()
        {
            List<OrderStartTypes> enabledStartTimeTypes = new List<OrderStartTypes>
            {
                OrderStartTypes.In,
                OrderStartTypes.At
            };
            List<string> enabledStartTimeTypeDisplayNames =
                OrderStartTypesDisplayNameMap.GetDisplayNamesForOrderEntry(enabledStartTimeTypes);

            orderStartTimeControl.LoadStartTimeValues(enabledStartTimeTypeDisplayNames);
        }

        /// <summary>
        /// Resetting time defaults clears the TIF picker error and marks both time flags valid.
        /// </summary>
        private void SetDefaultTimes()
        {
            ClearTimeValidationErrors();
        }

        /// <summary>
        /// Clears any amount error, puts the chosen size in the box, caches it and marks the amount
        /// valid. Setting Text here also raises OnOrderAmountChanged, which revalidates.
        /// </summary>
        private void SetDefaultAmount(bool RevertToDefault)
        {
            UIHelpers.ClearValidationError(orderAmountInputControl.textBoxAmount);

            string orderSize = this.GetOrderSize(this.orderAmountInputControl.textBoxAmount.Text, RevertToDefault);
            this.orderAmountInputControl.textBoxAmount.Text = orderSize;
            this.orderAmount = GetAmountObj(orderSize);

            IsAmountValid = true;
        }


        /// <summary>
        /// Updates place order button status depending on validations
        /// </summary>
        private void UpdatePlaceOrderButtonState()
        {
            // Submit state is managed here only while the non-fixing RiskNet type is selected, so
            // flag changes for other types leave the button alone.
            if (orderEntryView.orderTypesControl.OrderTypeSelected != OrderTypes.NonFixingRiskNetOrder)
            {
                return;
            }

            // Enable/Disable Place order button
            if (!IsCcyPairValid || !IsAmountValid || !IsTIFValid || !IsTIRValid)
            {
                orderEntryView.buttonSubmitOrder.IsEnabled = false;
            }
            else
            {
                orderEntryView.buttonSubmitOrder.IsEnabled = true;
            }
        }

        /// <summary>
        /// Keeps the typed size unless a revert is forced or the box is empty. The configured size
        /// for the pair, default tenor and side is then looked up, e.g. with Buy selected and a
        /// configured buy size, that size is returned with its decimal indicator replaced.
        /// </summary>
        private string GetOrderSize(string CurrentOrderSize, bool RevertToDefault)
        {
            string defaultOrderSize = string.Empty;
            if (RevertToDefault || string.IsNullOrEmpty(CurrentOrderSize))
            {
                // The side comes from the combo's selected item string, so a selection is required
                // here.
                TradeSide tradeSide = (this.orderAmountInputControl.comboBuySell.SelectedItem.ToString().Equals(OrderSidesDisplayNameMap.BUY) ?
                    TradeSide.buy : TradeSide.sell);

                defaultOrderSize = userOptions.FXIOptionsObj.GetOrderSize(this.orderEntryView.SelectedCcyPair, AppData.DefaultTenor.ToString(), tradeSide, RevertToDefault);
                defaultOrderSize = BrameVan.Portable.Utils.Formatter.ReplaceDecimalIndicator(defaultOrderSize);
            }
            else
            {
                defaultOrderSize = CurrentOrderSize;
            }

            return defaultOrderSize;
        }


        #region Handle Validations Widgets States

        /// <summary>
        /// Returns or Sets whether the selected ccy pair is valid or not
        /// </summary>
        private bool IsCcyPairValid
        {
            get
            {
                return isCcyPairValid;
            }
            set
            {
                isCcyPairValid = value;
                UpdatePlaceOrderButtonState();
            }
        }

        /// <summary>
        /// Returns or Sets whether the amount entered is valid or not
        /// </summary>
        private bool IsAmountValid
        {
            get
            {
                return isAmountValid;
            }
            set
            {
                isAmountValid = value;
                UpdatePlaceOrderButtonState();
            }
        }

        /// <summary>
        /// Returns or Sets whether the TIF selected/ chosen is valid or not
        /// </summary>
        private bool IsTIFValid
        {
            get
            {
                return isTIFValid;
            }
            set
            {
                isTIFValid = value;
                UpdatePlaceOrderButtonState();
            }
        }

        /// <summary>
        /// Returns or Sets whether the TIR selected/ chosen is valid or not
        /// </summary>
        private bool IsTIRValid
        {
            get
            {
                return isTIRValid;
            }
            set
            {
                isTIRValid = value;
                UpdatePlaceOrderButtonState();
            }
        }

        #endregion Handle Validations Widgets States

        private void ClearTimeValidationErrors()
        {
            // Cleared only while the picker is visible, matching the rule in ValidateEndTime.
            if (orderTIFControl.timePickerTIF.Visibility == Visibility.Visible)
            {
                UIHelpers.ClearValidationError(orderTIFControl.timePickerTIF);
            }

            IsTIFValid = true;

            // Nothing in this control sets this flag false, so it stays true after every reset.
            IsTIRValid = true;
        }
        #endregion Private Methods
    }
}

/*
 * Collects and validates the inputs for a fixing order: currency pair, amount and side, start
 * time, time in force and the action taken at expiry. The host view calls the interface methods,
 * and the child controls' events feed into the validation methods. Each check stores its outcome
 * through the IsCcyPairValid, IsAmountValid or IsTIFValid property, and every setter recomputes
 * whether the host's submit button is enabled. The pair check also sets matchingInterval, which
 * the end-time check then uses as its minimum. InitializePostLogin must run before any method that
 * reads userOptions or fxiRefData, because it is what fills them.
 */
using BrameVan.Common.Data;
using BrameVan.Common.RefData;
using BrameVan.Common.Utils;
using static BrameVan.Common.Utils.ValidationUtils;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using BrameVan;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FixingRiskNetOrderInputEntryControl.xaml
    /// </summary>
    public partial class FixingRiskNetOrderInputEntryControl : UserControl, IOrderInputEntryControl
    {
        /// <summary>
        /// Fixed height returned to the host by GetControlHeight.
        /// </summary>
        private const int CONTROL_HEIGHT = 216;
        public event System.EventHandler OrderSubmitRequested;

        #region Private Data Members
        /// <summary>
        /// Host view that owns the currency pair combo, the submit button and the order summary
        /// expander. The parameterless constructor leaves it null. Only a few members guard against
        /// null, so the other members expect the view-taking constructor to have been used.
        /// </summary>
        private OrderEntryView orderEntryView;
        /// <summary>
        /// Filled by InitializePostLogin through an "as" cast, so it stays null before login or if
        /// AppData holds a different type.
        /// </summary>
        private Options userOptions;
        /// <summary>
        /// Supplies the fixing reference data that IsSelectedCcyPairSupported searches. It is set
        /// in InitializePostLogin.
        /// </summary>
        private FXIRefData fxiRefData;

        /// <summary>
        /// Set only by HandleCurrencyPairChange. HandleBenchMarkUpdateAvailable reads its Name, so
        /// that method needs a currency pair change to have happened first.
        /// </summary>
        private CurrencyPair selectedCcyPair;
        private Amount orderAmount;
        /// <summary>
        /// Replaced with a new instance on each ValidateInputControls call.
        /// </summary>
        private ValidationResult validationResult;

        /// <summary>
        /// These three flags start true and are changed through their properties, so that the
        /// submit button state follows every change.
        /// </summary>
        private bool isCcyPairValid = true;
        private bool isAmountValid = true;
        private bool isTIFValid = true;
        /// <summary>
        /// Minimum time in force for GTT orders, in seconds. It starts at 1 and is overwritten with
        /// the reference data's match frequency whenever the selected pair is supported. An
        /// unsupported pair leaves the previous value in place.
        /// </summary>
        private int matchingInterval = 1;
        #endregion

        #region Constructor

        /// <summary>
        /// Leaves orderEntryView null, so InitializeUI skips the order summary expander
        /// subscription.
        /// </summary>
        public FixingRiskNetOrderInputEntryControl()
        {
            InitializeComponent();
            InitializeUI();
        }

        /// <summary>
        /// InitializeComponent must come first because InitializeUI uses the child controls that
        /// XAML loading creates. The view is stored before InitializeUI so that the expander
        /// subscription takes place.
        /// </summary>
        public FixingRiskNetOrderInputEntryControl(OrderEntryView OrderEntryViewObj)
        {
            InitializeComponent();
            orderEntryView = OrderEntryViewObj;
            InitializeUI();
        }

        #endregion

        #region IOrderInputEntryControl Interface

        /// <summary>
        /// Refreshes the cached options and reference data from AppData and then initializes the
        /// fixing configuration child control.
        /// </summary>
        public void InitializePostLogin()
        {
            userOptions = AppData.OptionsObj as Options;
            fxiRefData = AppData.FXIRefDataObj as FXIRefData;

            // Update Control in Place
            fixingConfigControl.InitializePostLogin();
        }

        public void HandleMarketBookUpdateAvailable()
        {
        }

        /// <summary>
        /// Looks up the benchmark price for the selected pair in the singleton benchmark store and
        /// passes it to the host's reference mid-rate control.
        /// </summary>
        public void HandleBenchMarkUpdateAvailable()
        {
            if (orderEntryView != null)
            {
                DisplayFXBenchmarkPrice benchmarkRate = BenchmarkDataStore.GetInstance().GetFXBenchmarkPrice(FXBenchmarkPriceSources.RefinitivWMR, selectedCcyPair.Name);
                orderEntryView.ReferenceMidRateControlObj.UpdateUI(benchmarkRate);
            }
        }

        /// <summary>
        /// Full refresh after the pair changes. The dealt currency is set first. For a supported
        /// pair, it then refreshes the benchmark price, replaces the amount with the pair's default
        /// size and rechecks the end time. For an unsupported pair, it clears the displayed price.
        /// The summary is rebuilt in both cases.
        /// </summary>
        public void HandleCurrencyPairChange()
        {
            selectedCcyPair = new CurrencyPair (orderEntryView.SelectedCcyPair);
            SetDealtCurrency();
            // This check can also change matchingInterval and raise the time-in-force picker, so
            // ValidateEndTime must come after it to test against the new interval.
            if (ValidateSelectedCcyPair())
            {
                HandleBenchMarkUpdateAvailable();
                // Passing true always replaces the current amount with the configured default for
                // the new pair.
                SetDefaultAmount(true);
                ValidateEndTime();
            }
            else
            {
                orderEntryView.ReferenceMidRateControlObj.ClearPrice();
            }
            UpdateOrderSummary();
        }

        public void HandleOrderTypeSelectionChange()
        {
            // A change of order type reruns the whole currency pair refresh.
            HandleCurrencyPairChange();
        }

        public void HandleResetButtonClick()
        {
            // When the option returns false, the current amount is kept unless the box is empty,
            // in which case the default size is loaded.
            SetDefaultAmount(userOptions.RevertToDefaultSizeAfterPriceTaking());
        }

        public void ApplySettings()
        {
            SetDefaultAmount(userOptions.RevertToDefaultSizeAfterPriceTaking());
        }

        /// <summary>
        /// Reformats the amount text in place after the number format setting changes, and writes
        /// it back only when it differs from what is shown.
        /// </summary>
        public void HandleNumberFormattingChange()
        {
            string amount = orderAmountInputControl.textBoxAmount.Text;
            if (FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref amount))
            {
                if (orderAmountInputControl.textBoxAmount.Text != amount)
                {
                    orderAmountInputControl.textBoxAmount.Text = amount;
                }
            }
            else
            {
                // Runs when reformatting fails. With options loaded, GetOrderSize called with an
                // empty size and true gives the pair's default. A non-empty default is then kept
                // by SetDefaultAmount(false), and an empty one leads to a second lookup through
                // SetDefaultAmount(true).
                if (BrameVan.Portable.GlobalData.AppData.OptionsObj != null)
                {
                    orderAmountInputControl.textBoxAmount.Text = GetOrderSize(string.Empty,true);
                    if (string.IsNullOrEmpty(orderAmountInputControl.textBoxAmount.Text))
                        SetDefaultAmount (true);
                    else
                        SetDefaultAmount(false);
                }
                else
                    SetDefaultAmount(true);
            }
        }

        public string GetDealtCcy()
        {
            // Returns null when the button content is not a string.
            return orderAmountInputControl.buttonDealtCcy.Content as string;
        }

        public double GetControlHeight()
        {
            return CONTROL_HEIGHT;
        }

        /// <summary>
        /// Runs all three checks, and each one also updates its flag and its error display, so this
        /// call refreshes the submit button as well. Each failure adds an error keyed by the
        /// control at fault. IsValid is true only when no errors were added.
        /// </summary>
        public ValidationResult ValidateInputControls()
        {
            validationResult = new ValidationResult();
            if (!ValidateSelectedCcyPair())
            {
                validationResult.Errors[orderEntryView.comboCcyPair] = "Currency Pair is not supported.";
            }
            // The maximum size is not rechecked here, but a visible override button still counts
            // as an error. For example, with a configured maximum of 1,000,000 and an entry of
            // 1,500,000, the earlier text change showed the button. The amount stays invalid until
            // the user clicks it, which collapses it.
            if (!ValidateOrderAmount(false) || orderAmountInputControl.btnAmountOverride.Visibility == Visibility.Visible)
            {
                validationResult.Errors[orderAmountInputControl.textBoxAmount] = "Invalid Order Amount.";
            }
            if (!ValidateEndTime())
            {
                validationResult.Errors[fixingConfigControl.orderTIFControl] = "Invalid End Time";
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

        public void LoadUI()
        {
            // Loading runs the same refresh as a currency pair change.
            HandleCurrencyPairChange();
        }

        public void ClearPrices()
        {
            //No Prices Displyaed on the control
        }

        public void ApplyTheme()
        {
            // The reference mid-rate control belongs to the host view, so it is only themed when
            // the view and that control exist.
            if (orderEntryView != null && orderEntryView.ReferenceMidRateControlObj != null)
            {
                orderEntryView.ReferenceMidRateControlObj.ApplyTheme();
            }

            orderAmountInputControl.ApplyTheme();
            orderStartTimeControl.ApplyTheme();
            fixingConfigControl.ApplyTheme();

            separator1.ApplyTheme();
            separator2.ApplyTheme();
        }

        public void UpdateOrderRequestParameters()
        {
           // No Order Params are to be Updated
        }


        public void ResetAfterOrderSubmission()
        {
            SetDefaultAmount(userOptions.RevertToDefaultSizeAfterPriceTaking());
        }

        /// <summary>
        /// Builds the text "side amount dealt-currency". The amount comes from GetOrderAmount and
        /// is re-formatted from its AbsoluteDecimalAmount.
        /// </summary>
        public string GetOrderConfirmationMessage()
        {
            string amountText = GetOrderAmount();
            // Get Side Text
            string buySideText = orderAmountInputControl.comboBuySell.Text;

            string ccyString = orderAmountInputControl.buttonDealtCcy.Content as string;
            Amount amtObj = new Amount(amountText);
            amountText = FormatterBase.Instance.GetFormattedValue(amtObj.AbsoluteDecimalAmount);
            string confirmation = buySideText + " " + amountText + " " + ccyString;
            return confirmation;
        }

        public void HandleKeyPadCommand(KeypadCommands KeypadCommand)
        {

        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Whether a pair is supported depends on the fixing source, so the pair is revalidated
        /// here. This can also raise the time-in-force minimum. Unlike a currency pair change, the
        /// amount is not reset.
        /// </summary>
        private void OnFixingSourceChanged(object sender, EventArgs e)
        {
            if(ValidateSelectedCcyPair())
            {
                //Get price for currency pair
                HandleBenchMarkUpdateAvailable();
            }
            else
            {
                orderEntryView.ReferenceMidRateControlObj.ClearPrice();
            }
            UpdateOrderSummary();
            
        }

        /// <summary>
        /// On leaving the box, a valid amount is replaced with the validator's normalized text and
        /// orderAmount is rebuilt from it. Invalid text is left as typed, and orderAmount keeps its
        /// previous value.
        /// </summary>
        private void OnOrderAmountLostFocus(object sender, RoutedEventArgs e)
        {
            string amountText = orderAmountInputControl.textBoxAmount.Text;
            string errorMessageId = string.Empty;

            bool isOrderAmountValid = InputValidator.ValidateAmount(ref amountText, false,
                orderEntryView.SelectedCcyPair, out errorMessageId);

            if (isOrderAmountValid)
            {
                orderAmountInputControl.textBoxAmount.Text = amountText;
                orderAmount = GetAmountObj(amountText);
            }
        }

        /// <summary>
        /// Validates a copy of the text so that the validator's normalization does not change what
        /// the user is typing. Thousand separators are added only when the text is valid. The full
        /// validation, including the maximum size check, and the summary refresh run after every
        /// change.
        /// </summary>
        private void OnOrderAmountChanged(object sender, TextChangedEventArgs e)
        {
            FXITextBox obj = sender as FXITextBox;
            string amountText = orderAmountInputControl.textBoxAmount.Text;
            string strAmount = amountText;
            string errorMessageId = string.Empty;
            bool isOrderAmountValid = InputValidator.ValidateAmount(ref strAmount, false,
                 orderEntryView.SelectedCcyPair, out errorMessageId);

            if (isOrderAmountValid)
            {
                if (ESPDealingUtils.ShouldAddThousandSeparator(amountText))
                {
                    amountText = FormatterBase.Instance.AddThousandSeparator(amountText);
                    if (amountText != orderAmountInputControl.textBoxAmount.Text)
                    {
                        // The handler is detached while the formatted text is written, so that the
                        // assignment does not re-enter this method. It is reattached afterwards.
                        obj.TextChanged -= new TextChangedEventHandler(OnOrderAmountChanged);
                        int original = orderAmountInputControl.textBoxAmount.CaretIndex;
                        // A caret at the end of the old text gets an index one past the new text's
                        // length, while any other caret keeps its numeric index. For example,
                        // typing "1000000" with the caret at 7 gives "1,000,000" with the caret
                        // index set to 10.
                        original = original == orderAmountInputControl.textBoxAmount.Text.Length ? amountText.Length + 1 : original;
                        orderAmountInputControl.textBoxAmount.Text = amountText;
                        orderAmountInputControl.textBoxAmount.CaretIndex = original;
                        obj.TextChanged += new TextChangedEventHandler(OnOrderAmountChanged);
                    }
                }
            }

            ValidateOrderAmount();
            UpdateOrderSummary();
        }

        private void OnOrderAmountOverrideClick(object sender, RoutedEventArgs e)
        {
            // Collapsing the override button also sets IsAmountValid to true, which accepts a size
            // above the configured maximum.
            HideMaxAmountOverrideButton();
        }

        private void OnTIFParamsChanged(OrderExpiryTimeChangedEventArgs ExpiryTimeChangedEventArgs)
        {
            ValidateEndTime();
            UpdateOrderSummary();
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            // The summary is only built while the expander is open, so this handler and the expand
            // handler below rebuild it when it becomes visible.
            UpdateOrderSummary();
        }

        private void OnActionAtExpiryChanged(object sender, RoutedEventArgs e)
        {
            UpdateOrderSummary();
        }

        private void OnBuySellComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateOrderSummary();
        }
        private void OnOrderSummaryExpanded(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            UpdateOrderSummary();
        }
        #endregion


        #region Limit Order Handling

        /// <summary>
        /// Only GTT expiries are checked, and every other expiry type passes and has its error
        /// cleared. A GTT span shorter than matchingInterval seconds fails. For example, with an
        /// interval of 30, an expiry of 00:00:20 fails, while 00:00:30 passes. The outcome is
        /// stored through IsTIFValid, which updates the submit button.
        /// </summary>
        private bool ValidateEndTime()
        {
            bool result = true;
            string errorMsg = string.Empty;

            OrderExpiryTimeParams expiryParams = fixingConfigControl.orderTIFControl.ExpiryTimeParams;
            
            if (expiryParams.OrderExpiryType == OrderExpiryTypes.GTT)
            {
                if (!BrameVan.Common.Utils.ValidationUtils.TimeValidator.IsValidTimeSpan(expiryParams.ExpiryTimeSpan))
                {
                    errorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_EXPIRY_TIME_IS_ZERO");
                }

                if (result)
                {
                    // The three-argument TimeSpan constructor takes hours, minutes and seconds, so
                    // the interval is read as seconds.
                    TimeSpan minExpiryTime = new TimeSpan(0, 0, matchingInterval);
                    if (expiryParams.ExpiryTimeSpan < minExpiryTime)
                    {
                        result = false;
                        errorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_FIXING_INVALID_MINIMUM_MATCHING_INVERVAL",matchingInterval);
                    }
                }

            }

            if (!result)
            {
                UIHelpers.SetValidationError(errorMsg, fixingConfigControl.orderTIFControl.timePickerTIF);
            }
            else
            {
                UIHelpers.ClearValidationError(fixingConfigControl.orderTIFControl.timePickerTIF);
            }

            IsTIFValid = result;
            return result;
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Clears the amount error and writes the new text. When the text differs, writing it fires
        /// OnOrderAmountChanged, which may validate the amount and set an error again.
        /// IsAmountValid is then forced to true after that handler has run.
        /// </summary>
        private void SetDefaultAmount(bool RevertToDefault)
        {
            UIHelpers.ClearValidationError(orderAmountInputControl.textBoxAmount);

            string amountText = GetOrderSize(orderAmountInputControl.textBoxAmount.Text, RevertToDefault);
            orderAmountInputControl.textBoxAmount.Text = amountText;

            orderAmount = GetAmountObj(amountText);
            IsAmountValid = true;
        }

        /// <summary>
        /// Returns CurrentOrderSize unchanged unless RevertToDefault is true or the size is empty.
        /// For example, ("2M", false) returns "2M". Otherwise the size comes from the options for
        /// the pair, the default tenor and the side. The side is Buy only when the selected combo
        /// item equals the Buy display name, and anything else counts as Sell.
        /// </summary>
        private string GetOrderSize(string CurrentOrderSize,bool RevertToDefault)
        {
            string amountText = string.Empty;
            if(RevertToDefault || string.IsNullOrEmpty(CurrentOrderSize))
            {
                TradeSide side = orderAmountInputControl.comboBuySell.SelectedItem.ToString().
                Equals(OrderSidesDisplayNameMap.BUY) ? TradeSide.Buy : TradeSide.Sell;

                amountText = userOptions.FXIOptionsObj.GetOrderSize(orderEntryView.SelectedCcyPair,
                   AppData.DefaultTenor.ToString(), side, RevertToDefault);

            }
            else
            {
                amountText = CurrentOrderSize;
            }

            return amountText;
        }
        private void SetDealtCurrency()
        {
            // The dealt currency is always the base currency. InitializeUI disables the button, so
            // the user cannot switch it.
            orderAmountInputControl.SetDealtCurrency(selectedCcyPair.BaseCurrency);
        }

        #region UI Setup

        /// <summary>
        /// Fills the side and start time lists, disables the start time combo and the dealt
        /// currency button, and attaches all handlers. Handlers are added with +=, so this is meant
        /// to run once per instance.
        /// </summary>
        private void InitializeUI()
        {
            LoadOrderSideTypes();
            LoadStartTimeTypes();

            orderStartTimeControl.comboStartTime.IsEnabled = false;
            orderAmountInputControl.buttonDealtCcy.IsEnabled = false;
            orderAmountInputControl.textBoxAmount.TextChanged += new TextChangedEventHandler(OnOrderAmountChanged);
            orderAmountInputControl.textBoxAmount.LostFocus += new RoutedEventHandler(OnOrderAmountLostFocus);
            orderAmountInputControl.btnAmountOverride.Click += new RoutedEventHandler(OnOrderAmountOverrideClick);
            orderAmountInputControl.comboBuySell.SelectionChanged += new SelectionChangedEventHandler(OnBuySellComboSelectionChanged);

            fixingConfigControl.FixingSourceChanged += OnFixingSourceChanged;
            fixingConfigControl.orderTIFControl.ExpiryTimeParamsChanged += OnTIFParamsChanged;
            fixingConfigControl.radioBtnFillUsingTWAP.Checked += OnActionAtExpiryChanged;
            fixingConfigControl.radioBtnCancelBalance.Checked += OnActionAtExpiryChanged;

            // Register Load event
            this.Loaded += OnControlLoaded;

            // Register for OrderSummary change event to update order summary
            if (orderEntryView != null)
            {
                orderEntryView.expanderOrderSummary.Expanded += OnOrderSummaryExpanded;
            }
            
        }
        /// <summary>
        /// Only acts while the Fixing order type is selected, so the button state set by other
        /// order types is left alone. The button is enabled only when all three flags are true.
        /// </summary>
        private void UpdatePlaceOrderButtonState()
        {
            if (orderEntryView.orderTypesControl.OrderTypeSelected != OrderTypes.Fixing)
            {
                return;
            }
            if (IsCcyPairValid && IsAmountValid && isTIFValid)
            {
                   orderEntryView.buttonSubmitOrder.IsEnabled = true;
            }
            else
            {
                orderEntryView.buttonSubmitOrder.IsEnabled = false;
            }
        }


        /// <summary>
        /// A pair is supported only when a fixing source is selected, reference data exists for it
        /// and its pair list contains the pair. Support also sets matchingInterval from the match
        /// frequency, truncated by the int cast, and may raise the time-in-force picker.
        /// </summary>
        private bool IsSelectedCcyPairSupported()
        {
            bool isSupported = false;
            string selectedCcyPair = orderEntryView.SelectedCcyPair;
            string fixingName= fixingConfigControl.GetSelectedFixingSource();
            RiskNetData refData = null;
            if (!string.IsNullOrEmpty(fixingName))
            {
                refData = fxiRefData.RiskNetRefData.FixingRiskNetDataCollection.GetRiskNetReferenceDataByFixingName(fixingName);
                if (refData != null)
                {
                    if (refData.GetCcyPairs().Contains(selectedCcyPair))
                    {
                        isSupported = true;
                        matchingInterval = (int)refData.GetMatchFrequency(selectedCcyPair);
                        UpdateMinimumTimeInForce();
                    }
                }
            }
            return isSupported;
        }
        /// <summary>
        /// Raises the picker and the default GTT span to the interval when the current value is
        /// below it. For example, with an interval of 60 and a picker at 00:00:30, both become
        /// 00:01:00. A picker value at or above the interval is left unchanged.
        /// </summary>
        private void UpdateMinimumTimeInForce()
        {
            int currentTifInSeconds = (int)(fixingConfigControl.orderTIFControl.timePickerTIF.SelectedTime.TotalSeconds);
            if ((currentTifInSeconds) < matchingInterval)
            {
                fixingConfigControl.orderTIFControl.timePickerTIF.SelectedTime = new TimeSpan(0, 0, matchingInterval);
                fixingConfigControl.orderTIFControl.DefaultGTTTimeSpan = new TimeSpan(0, 0, matchingInterval);
            }
        }

        /// <summary>
        /// Records the result in IsCcyPairValid and shows or clears the error on the host's
        /// currency pair combo. It has the same side effects as IsSelectedCcyPairSupported.
        /// </summary>
        private bool ValidateSelectedCcyPair()
        {
            string errorMsg = string.Empty;
            bool isSupported = IsSelectedCcyPairSupported();
            if (!isSupported)
            {
                errorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_FIXING_CCY_PAIR_NOT_SUPPORTED");
            }

            if(!isSupported)
            {
                IsCcyPairValid = false;
                UIHelpers.SetValidationError(errorMsg, orderEntryView.comboCcyPair);
            }
            else
            {
                IsCcyPairValid = true;
                UIHelpers.ClearValidationError(orderEntryView.comboCcyPair);
            }
            return isSupported;
        }
        private void LoadStartTimeTypes()
        {
            // Start time choices. The combo is disabled in InitializeUI, so these values are
            // display-only.
            System.Collections.Generic.List<OrderStartTypes> possibleStartTimes = new System.Collections.Generic.List<OrderStartTypes> { OrderStartTypes.ON_TRADE_CLICK, OrderStartTypes.ON_CHART_MARKER };
            System.Collections.Generic.List<string> possibleStartTimesWithDisplayNames =
                OrderStartTypesDisplayNameMap.GetDisplayNamesForOrderEntry(possibleStartTimes);
            orderStartTimeControl.LoadStartTimeValues(possibleStartTimesWithDisplayNames);
        }
        private void LoadOrderSideTypes()
        {
            System.Collections.Generic.List<string> orderSides = OrderSidesDisplayNameMap.GetDisplayNames();
            orderAmountInputControl.LoadOrderSideValues(orderSides);
        }

        /// <summary>
        /// Also sets IsAmountValid to true. When ValidateOrderAmount calls this after a basic
        /// failure, that method overwrites the flag with false afterwards.
        /// </summary>
        private void HideMaxAmountOverrideButton()
        {
            IsAmountValid = true;
            orderAmountInputControl.btnAmountOverride.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Reads the options again from AppData into a local variable. When no options, pair
        /// options or maximum are configured, the size is valid. An amount above the maximum shows
        /// the override button with the limit message as its tooltip. A valid size hides the
        /// button.
        /// </summary>
        private bool ValidateMaxOrderAmount(string AmountText)
        {
            bool isSizeValid = true;
            string errorMessage = string.Empty;

            Options userOptions = AppData.OptionsObj as Options;
            if (userOptions != null)
            {
                FXICcyPairOptions ccyPairOptions = userOptions.FXIOptionsObj.GetFXICcyPairOptions(orderEntryView.SelectedCcyPair);
                if ((ccyPairOptions != null) && !string.IsNullOrEmpty(ccyPairOptions.OrderPanelOptionsObj.MaximumOrderSize))
                {
                    Amount orderSize = new Amount(AmountText);
                    Amount maxOrderSize = new Amount(ccyPairOptions.OrderPanelOptionsObj.MaximumOrderSize);
                    decimal maxOrderSizeDecimal = maxOrderSize.AbsoluteDecimalAmount;
                    if (orderSize.AbsoluteDecimalAmount > maxOrderSizeDecimal)
                    {
                        isSizeValid = false;
                        errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_PRICE_GRID_DEALING_SIZE_OVER_LIMIT_MESSAGE", maxOrderSize.AbbreviatedAmount);
                        orderAmountInputControl.btnAmountOverride.Visibility = Visibility.Visible;
                        orderAmountInputControl.toolTipButtonAmountOverride.Content = errorMessage;
                    }
                }
            }

            if (isSizeValid)
            {
                HideMaxAmountOverrideButton();
            }

            return isSizeValid;
        }

        /// <summary>
        /// Returns the validator's normalized amount text, or empty when the text is invalid. The
        /// text box itself is not changed.
        /// </summary>
        private string GetOrderAmount()
        {
            string amountText = string.Empty;
            string errorMessageId = string.Empty;
            amountText = orderAmountInputControl.textBoxAmount.Text;

            bool isOrderSizeValid = AmountValidator.ValidateAmount(ref amountText,
                ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(userOptions, orderEntryView.SelectedCcyPair),
                out errorMessageId);

            if (!isOrderSizeValid)
            {
                amountText = string.Empty;
            }

            return amountText;
        }

        /// <summary>
        /// Empty text gives a zero Amount. Otherwise the automatic unit-of-measure setting for the
        /// pair decides how the text is parsed.
        /// </summary>
        private Amount GetAmountObj(string AmountText)
        {
            if (string.IsNullOrEmpty(AmountText))
            {
                return new Amount(0M);
            }
            else
            {
                Amount amount = new Amount(AmountText, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(userOptions, orderEntryView.SelectedCcyPair));
                return amount;
            }
        }


        /// <summary>
        /// Returns early with no view, a collapsed expander, no pair or a non-Fixing order type,
        /// and leaves the previous text in place. The header line is always written. The detail
        /// lines are added only for a valid amount, a dealt currency and a supported pair.
        /// </summary>
        private void UpdateOrderSummary()
        {
            if (orderEntryView == null || !orderEntryView.expanderOrderSummary.IsExpanded || string.IsNullOrEmpty(orderEntryView.SelectedCcyPair))
            {
                return;
            }
            OrderTypes orderType = orderEntryView.GetSelectedOrderType();
            if (orderType != OrderTypes.Fixing)
                return;

            // Get Summary Data
            StringBuilder stringBuilderOrderSummary = new StringBuilder();
            string newLine = Environment.NewLine;
            string tab = "\t";

            // Get Ccy Pair
            string ccyPair = orderEntryView.SelectedCcyPair;
            string orderType2 = OrderTypesDisplayNameMap.GetDisplayName(orderType);
            stringBuilderOrderSummary.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_ORDER", ccyPair, orderType2));
            stringBuilderOrderSummary.Append(newLine);

            // Get Side
            string amountText = GetOrderAmount();
            OrderSides orderSide = OrderSidesDisplayNameMap.GetValueForDisplayName(orderAmountInputControl.comboBuySell.Text);
            string orderSideText = (orderSide == OrderSides.Buy) ? "BUY_TEXT_PROPER_CASE" : "SELL_TEXT_PROPER_CASE";
            string buySideText = MessageDisplayUtils.Instance.GetDisplayText(orderSideText);
            string sCcyString = orderAmountInputControl.buttonDealtCcy.Content as string;
            // ValidateSelectedCcyPair here also updates the pair flag, its error display,
            // matchingInterval and possibly the time-in-force picker.
            if (amountText != string.Empty && !string.IsNullOrEmpty(sCcyString) && ValidateSelectedCcyPair())
            {
                stringBuilderOrderSummary.Append(tab + buySideText + " " + amountText + " " + sCcyString);
                stringBuilderOrderSummary.Append(newLine);

                stringBuilderOrderSummary.Append(orderStartTimeControl.GetStartTimeDescription(string.Empty));
                stringBuilderOrderSummary.Append(newLine);


                // Fallback date format, used when no options are loaded.
                string dateFormat = "dd/MM/yyyy";
                if (userOptions != null)
                    dateFormat = userOptions.ICCOptionsObj.DateFormat;

                stringBuilderOrderSummary.Append(fixingConfigControl.orderTIFControl.GetTimeInForceDescription(dateFormat));
                stringBuilderOrderSummary.Append(newLine);

                // A null IsChecked gives false from GetValueOrDefault, so anything other than a
                // checked TWAP button selects the cancel text.
                string actionText = fixingConfigControl.radioBtnFillUsingTWAP.IsChecked.GetValueOrDefault() && fixingConfigControl.radioBtnFillUsingTWAP.IsChecked.HasValue ? "ID_FIXING_BALANCE_FILLED" : "ID_FIXING_BALANCE_CANCEL";
                stringBuilderOrderSummary.Append(MessageDisplayUtils.Instance.GetDisplayText(actionText));

            }

            orderEntryView.textBlockOrderSummary.Text = stringBuilderOrderSummary.ToString();
        }

        #endregion
        #region Validation

        /// <summary>
        /// A failure is shown only when the validator also returns a message id. A failure without
        /// an id is treated as valid. The maximum size check runs only when the basic check passes
        /// and ValidateMaxAmount is true. The outcome is stored through IsAmountValid.
        /// </summary>
        public bool ValidateOrderAmount(bool ValidateMaxAmount=true)
        {
            string errorString = string.Empty;

            string amountText = orderAmountInputControl.textBoxAmount.Text;
            string errorMessageId = string.Empty;

            bool isOrderSizeValid = InputValidator.ValidateAmount(ref amountText, false,
                 orderEntryView.SelectedCcyPair, out errorMessageId);

            if (!isOrderSizeValid && !string.IsNullOrEmpty(errorMessageId))
            {
                errorString = MessageDisplayUtils.Instance.GetDisplayText(errorMessageId);
                UIHelpers.SetValidationError(errorString, orderAmountInputControl.textBoxAmount);
                HideMaxAmountOverrideButton();
            }
            else
            {
                isOrderSizeValid = true;
                UIHelpers.ClearValidationError(orderAmountInputControl.textBoxAmount);
            }

            // Validate Max Order Size
            if (isOrderSizeValid)
            {
                if (ValidateMaxAmount)
                {
                    isOrderSizeValid = ValidateMaxOrderAmount(amountText);
                }
            }
            IsAmountValid = isOrderSizeValid;
            return isOrderSizeValid;
        }
        #endregion


        #region Place Order Button State Change
        /// <summary>
        /// Each setter recomputes the submit button state, even when the value does not change.
        /// </summary>
        private bool IsCcyPairValid
        {
            get { return isCcyPairValid; }
            set
            {
                isCcyPairValid = value;
                UpdatePlaceOrderButtonState();
            }
        }

        private bool IsAmountValid
        {
            get { return isAmountValid; }
            set
            {
                isAmountValid = value;
                UpdatePlaceOrderButtonState();
            }
        }

        private bool IsTIFValid 
        {
            get { return isTIFValid; }
            set
            {
                isTIFValid = value;
                UpdatePlaceOrderButtonState();
            }
        }
        #endregion

        #endregion
    }
}

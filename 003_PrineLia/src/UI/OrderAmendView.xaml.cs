/*
 * Provides the editing panel for amending one working order: its amount, its price and, where
 * present, the prices of its if-done take-profit and stop-loss legs; for a loop (linked) order it
 * also edits the loop leg's amount and price. Initialize fills the controls from the order and
 * picks a layout, and OnLoaded then attaches the edit handlers, so the first values do not trigger
 * validation. Each handler validates its field, stores the result and sets a flag if the value now
 * differs from the order, then calls HandleValueChange. That method enables Amend only when
 * something changed and nothing has an error, and it rebuilds the summary text. Amending either
 * runs at once or after a warning dialog, and it raises Amend before AmendOrder sends one request
 * or a batch.
 */
namespace PrineLia.UI
{
    #region Namespaces

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using BrameVan.Common.GridAPI;
    using BrameVan.Common.OrderManagement;
    using BrameVan.Portable.Finance;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Utils;
    using Telerik.Windows.Controls;
    using BrameVan.Common.RefData;
    using BrameVan;

    #endregion Namespaces

    /// <summary>
    /// Interaction logic for OrderAmendView.xaml
    /// </summary>
    public partial class OrderAmendView : UserControl
    {
        #region Private Field(s)
        /// <summary>
        /// The order being amended. Its original amount, prices and metadata are the baselines that
        /// every change flag is compared against, and it is only assigned in the constructor.
        /// </summary>
        private BrameVan.Common.GridAPI.Order orderObj;
        /// <summary>
        /// Passed to RateUtils to look up the bid, offer and mid rates that price and amount
        /// validation use.
        /// </summary>
        private string ordersViewId = string.Empty;

        /// <summary>
        /// Change flags. Each is set only when its field passes validation; a field that fails
        /// keeps the flag from its last valid value. HandleValueChange combines them, and
        /// AmendOrder uses them to decide what goes into the requests.
        /// </summary>
        private bool isAmountChanged = false;
        private bool isLoopOrderAmountChanged = false;
        private bool isPriceChanged = false;
        private bool isTPLimitPriceChanged = false;
        private bool isSLTriggerPriceChanged = false;
        private bool isLoopOrderPriceChanged = false;

        /// <summary>
        /// Set only in Initialize, for non-loop OTO parents whose display leg price is not blank.
        /// They gate leg validation, the change flags, HasError and the summary.
        /// </summary>
        private bool hasIfDoneTPLimitOrder = false;
        private bool hasIfDoneSLTriggerOrder = false;

        /// <summary>
        /// The loop leg's original amount and price, read from the order metadata in Initialize.
        /// They are the baselines for the loop change flags and stay zero for a non-loop order.
        /// </summary>
        private decimal loopOrderAmount = (decimal)0.0;
        private decimal loopOrderPrice = (decimal)0.0;

        /// <summary>
        /// The latest validation outcome for each field, replaced on every validation. Initialize
        /// gives each one a fresh instance, so the handlers and HasError never read null.
        /// </summary>
        private InputValidationResult amountValidationResult;
        private InputValidationResult loopOrderAmountValidationResult;
        private InputValidationResult priceValidationResult;
        private InputValidationResult tpLimitPriceValidationResult;
        private InputValidationResult slTriggerPriceValidationResult;
        private InputValidationResult loopOrderPriceValidationResult;
        #endregion Private Field(s)

        #region Constructor(s)

        #region Public Constructor(s)

        /// <summary>
        /// The order and view id are stored first because Initialize reads them.
        /// InitializeComponent must run before Initialize, which uses the named controls.
        /// </summary>
        public OrderAmendView(BrameVan.Common.GridAPI.Order OrderObj, string OrdersViewId)
        {
            this.orderObj = OrderObj;
            this.ordersViewId = OrdersViewId;

            this.InitializeComponent();
            this.Initialize();
        }

        #endregion Public Constructor(s)

        #endregion Constructor(s)

        #region Event Handler(s)

        #region Event(s)

        #region Public Event(s)

        #region Cancel

        /// <summary>
        /// Notifies when cancelled.
        /// </summary>
        public event EventHandler Cancel;

        #endregion Cancel

        #region Amend

        /// <summary>
        /// Notifies when the order is amended.
        /// </summary>
        public event EventHandler<AmendEventArgs> Amend;

        #endregion Amend

        #region Close

        /// <summary>
        /// Notifies when window is closed.
        /// </summary>
        public event EventHandler Close;

        #endregion Close

        #endregion Public Event(s)

        #endregion Event(s)

        #region Public Method(s)

        /// <summary>
        /// Overwrites the amount text and the main price. The amount text is validated through
        /// OnOrderAmountChanged only if OnLoaded has already attached that handler.
        /// </summary>
        public void LoadOrderData(string Amount, string Price)
        {
            this.tBoxAmount.Text = Amount;
            this.pec.UpdatePrice(Price);
        }
        #endregion Public Method(s)

        #region Event Handler(s)

        /// <summary>
        /// Re-applies each price control's formatted price before any PriceChanged handler is
        /// attached, so these updates run no validation. It then wires the handlers, builds the
        /// first summary and hooks the other windows.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.pec.UpdatePrice(this.pec.GetFormattedPrice());
            this.pecTPLimit.UpdatePrice(this.pecTPLimit.GetFormattedPrice());
            this.pecSLTrigger.UpdatePrice(this.pecSLTrigger.GetFormattedPrice());
            this.pecLoop.UpdatePrice(this.pecLoop.GetFormattedPrice());

            // Both amount inputs are subscribed. Only one is visible, though: tBoxAmount for
            // normal orders and comboAmount for loop orders.
            this.tBoxAmount.TextChanged += new TextChangedEventHandler(OnOrderAmountChanged);

            this.comboAmount.TextChanged += new TextChangedEventHandler(this.OnOrderAmountTextChanged);
            this.comboAmount.SelectionChanged += new SelectionChangedEventHandler(this.OnOrderAmountSelectionChanged);
            this.comboAmount.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(this.OnAmountLostKeyboardFocus);
            this.comboLoopAmount.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.OnLoopOrderAmountTextChanged);
            this.comboLoopAmount.SelectionChanged += new SelectionChangedEventHandler(this.OnLoopOrderAmountSelectionChanged);

            // Enter in any of the four price controls goes through OnEnterKeyPressed, which amends
            // if the button is enabled.
            this.pec.PriceChanged += new EventHandler(this.OnPriceChanged);
            this.pec.EnterKeyPressed += new EventHandler(this.OnEnterKeyPressed);
            this.pecTPLimit.PriceChanged += new EventHandler(this.OnTPLimitPriceChanged);
            this.pecTPLimit.EnterKeyPressed += new EventHandler(this.OnEnterKeyPressed);
            this.pecSLTrigger.PriceChanged += new EventHandler(this.OnSLTriggerPriceChanged);
            this.pecSLTrigger.EnterKeyPressed += new EventHandler(this.OnEnterKeyPressed);
            this.pecLoop.PriceChanged += new EventHandler(this.OnLoopOrderPriceChanged);
            this.pecLoop.EnterKeyPressed += new EventHandler(this.OnEnterKeyPressed);

            this.textBoxMultiplier.TextChanged += new TextChangedEventHandler(this.OnMultiplierChanged);
            this.checkBoxAmountMultiplier.Click += new RoutedEventHandler(this.OnMultiplierClick);

            this.btnAmend.Click += new RoutedEventHandler(this.OnAmendClicked);
            this.btnCancel.Click += new RoutedEventHandler(this.OnCancelClicked);
            this.KeyDown += new KeyEventHandler(this.OnKeyDown);

            // Built once here with the initial validation results. After this it is rebuilt on
            // every value change.
            this.UpdateOrderSummary();

            // Each application window except the one hosting this view gets WndProc as a message
            // hook, so a click in another window raises Close. Any exception is logged rather than
            // thrown.
            try
            {
                var mainWindow = this.ParentOfType<System.Windows.Window>();
                var otherWindows = System.Windows.Application.Current.Windows.OfType<Window>().ToList();
                foreach (var window in otherWindows)
                {
                    if (window != mainWindow)
                    {
                        var hwndSource = (System.Windows.PresentationSource.FromVisual(window) as System.Windows.Interop.HwndSource);
                        hwndSource.AddHook(new System.Windows.Interop.HwndSourceHook(this.WndProc));
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Failed to load Order amend view", ex);
            }
        }

        /// <summary>
        /// Enter amends only if the Amend button is enabled. The IsRepeat check keeps a held key
        /// from starting several amendments.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && e.IsRepeat == false && this.btnAmend.IsEnabled)
            {
                this.OnAmendClicked(this.btnAmend, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Raised by the price controls themselves. Unlike OnKeyDown, there is no auto-repeat check
        /// here.
        /// </summary>
        private void OnEnterKeyPressed(object sender, EventArgs e)
        {
            if (this.btnAmend.IsEnabled)
            {
                this.OnAmendClicked(this.btnAmend, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Removes the hook from every window, including the host. A new delegate for the same
        /// method and target compares equal, so RemoveHook matches the delegate added in OnLoaded.
        /// </summary>
        private void OnUnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var otherWindows = System.Windows.Application.Current.Windows.OfType<Window>().ToList();
                foreach (var window in otherWindows)
                {
                    var hwndSource = (System.Windows.PresentationSource.FromVisual(window) as System.Windows.Interop.HwndSource);
                    hwndSource.RemoveHook(new System.Windows.Interop.HwndSourceHook(this.WndProc));
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Failed to Unload Order amend view", ex);
            }
        }

        /// <summary>
        /// Only notifies the host; the view itself stays as it is.
        /// </summary>
        private void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            if (this.Cancel != null)
            {
                this.Cancel(this, new EventArgs());
            }
        }

        /// <summary>
        /// The action raises Amend before sending, so subscribers see the event first. It runs at
        /// once when the amount, price, stop-loss trigger and take-profit limit results are all
        /// valid. Otherwise a warning dialog asks whether to continue.
        /// </summary>
        private void OnAmendClicked(object sender, RoutedEventArgs e)
        {
            Action amendOrderAction = () =>
                {
                    if (this.Amend != null)
                    {
                        this.Amend(this, new AmendEventArgs());
                    }

                    this.AmendOrder();
                };

            if (this.amountValidationResult.IsValid && this.priceValidationResult.IsValid && this.slTriggerPriceValidationResult.IsValid && this.tpLimitPriceValidationResult.IsValid)
            {
                amendOrderAction();
                return;
            }

            // One line per result that carries a warning, then a blank line, then the continue
            // prompt. A result that is invalid without a warning adds no line.
            var messageInfo = new StringBuilder(string.Empty);

            if (this.amountValidationResult.HasWarning)
            {
                messageInfo.AppendLine(this.amountValidationResult.WarningMessage);
            }

            if (this.priceValidationResult.HasWarning)
            {
                messageInfo.AppendLine(this.priceValidationResult.WarningMessage);
            }

            if (this.slTriggerPriceValidationResult.HasWarning)
            {
                messageInfo.AppendLine(this.slTriggerPriceValidationResult.WarningMessage);
            }

            if (this.tpLimitPriceValidationResult.HasWarning)
            {
                messageInfo.AppendLine(this.tpLimitPriceValidationResult.WarningMessage);
            }

            messageInfo.AppendLine().AppendLine(MessageDisplayUtils.Instance.GetDisplayText("ID_WARNING_CONTINUE"));

            var win = new FXIAlertWindow(MessageDisplayUtils.Instance.GetDisplayText("ID_VALIDATION_WARNING_CAPTION"), messageInfo.ToString(), AlertImages.WARNING);
            win.Owner = System.Windows.Application.Current.MainWindow;
            win.IsTopmost = true;
            // The amendment goes ahead only when the dialog closes with a true result.
            // The main window is activated first because the alert is owned by it and topmost.
            win.Closed += (obj, args) =>
                {
                    if (args.DialogResult != true)
                    {
                        return;
                    }

                    Application.Current.MainWindow.Activate();
                    amendOrderAction();
                };
            win.ShowValidationError(null, ValidationErrorWindowButtons.OkCancel, ValidationErrorWindowButtons.Cancel);
        }

        /// <summary>
        /// The normal-order amount box. On error the control is marked and isAmountChanged keeps
        /// its old value. Otherwise the parsed amount is compared with the order's: with an
        /// original of 1000000, text that parses to 2000000 sets the flag, and text that parses
        /// back to 1000000 clears it.
        /// </summary>
        private void OnOrderAmountChanged(object sender, TextChangedEventArgs e)
        {
            this.amountValidationResult = this.ValidateAmount(this.tBoxAmount.Text);
            if (!this.amountValidationResult.IsValid && this.amountValidationResult.HasError)
            {
                UIHelpers.SetValidationError(this.amountValidationResult.ErrorMessage, this.tBoxAmount);
            }
            else
            {
                this.isAmountChanged = this.AreNotEqual(this.orderObj.OrderAmount, this.tBoxAmount.Text);
                UIHelpers.ClearValidationError(this.tBoxAmount);
            }

            this.HandleValueChange();
        }

        private void OnOrderAmountTextChanged(object sender, TextChangedEventArgs e)
        {
            this.ValidateOrderAmount(sender as FXIOrderAmountComboBox);
            this.HandleValueChange();
        }

        /// <summary>
        /// A picked value is validated and also copied into the loop leg amount at once. Typed text
        /// reaches the loop amount only when focus leaves the box.
        /// </summary>
        private void OnOrderAmountSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ValidateOrderAmount(sender as FXIOrderAmountComboBox);
            this.UpdateLoopOrderAmount();
        }

        /// <summary>
        /// Copies the amount into the loop leg only if the last amount validation had no error.
        /// </summary>
        private void OnAmountLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!this.amountValidationResult.HasError)
            {
                this.UpdateLoopOrderAmount();
            }
        }

        /// <summary>
        /// Loop leg amount edits are validated against the loop baseline loopOrderAmount, not the
        /// order amount.
        /// </summary>
        private void OnLoopOrderAmountTextChanged(object sender, TextChangedEventArgs e)
        {
            this.ValidateLoopOrderAmount(sender as FXIOrderAmountComboBox);
            this.HandleValueChange();
        }

        private void OnLoopOrderAmountSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ValidateLoopOrderAmount(sender as FXIOrderAmountComboBox);
            this.HandleValueChange();
        }

        /// <summary>
        /// Both leg handlers validate against the current main price, so the result depends on pec
        /// as well as on the leg's own control.
        /// </summary>
        private void OnSLTriggerPriceChanged(object sender, EventArgs e)
        {
            this.ValidateSLTriggerPrice();
            this.HandleValueChange();
        }

        private void OnTPLimitPriceChanged(object sender, EventArgs e)
        {
            this.ValidateTPLimitPrice();
            this.HandleValueChange();
        }

        /// <summary>
        /// Event handler fired when the display value of the price field changes.
        /// </summary>
        private void OnPriceChanged(object sender, EventArgs e)
        {
            var price = this.pec.GetPrice();

            InputValidationResult validationResult;

            // Loop orders use the loop limit rule with the order side and live rates. All other
            // orders are checked by order type and side.
            if (this.IsLoopOrder())
            {
                validationResult = InputValidator.ValidateLoopLimitOrderPrice(price,
                    this.orderObj.BuySell,
                    RateUtils.GetBidRate(this.ordersViewId, this.orderObj.CcyPair),
                    RateUtils.GetOfferRate(this.ordersViewId, this.orderObj.CcyPair));
            }
            else
            {
                // Any side other than Buy maps to SELL.
                var orderSide = this.orderObj.BuySell == OrderSides.Buy ? TradeSide.BUY : TradeSide.SELL;
                validationResult = InputValidator.ValidatePrice(price,
                    RateUtils.GetBidRate(this.ordersViewId, this.orderObj.CcyPair),
                    RateUtils.GetOfferRate(this.ordersViewId, this.orderObj.CcyPair),
                    this.orderObj.OrderType,
                    orderSide);
            }

            this.priceValidationResult = validationResult;

            if (!validationResult.IsValid && validationResult.HasError)
            {
                UIHelpers.SetValidationError(validationResult.ErrorMessage, this.pec);
            }
            else
            {
                // The baseline depends on type: LIMIT compares with Price, STOP_LIMIT and
                // STOP_LOSS_SINGLE with StopPrice, and any other type with zero. For a limit order
                // at 1.2500, entering 1.2510 sets isPriceChanged and entering 1.2500 again clears
                // it.
                decimal prevPrice = 0;
                if (this.orderObj.OrderType == OrderTypes.LIMIT)
                {
                    prevPrice = this.orderObj.Price;
                }
                else if (this.orderObj.OrderType == OrderTypes.STOP_LIMIT || this.orderObj.OrderType == OrderTypes.STOP_LOSS_SINGLE)
                {
                    prevPrice = this.orderObj.StopPrice;
                }

                this.isPriceChanged = prevPrice != price;
                UIHelpers.ClearValidationError(this.pec);

                // The leg prices and the loop price are validated relative to pec, so they are
                // re-checked after a valid main price change. The change flags they set can change
                // as well.
                if (this.hasIfDoneTPLimitOrder)
                {
                    this.ValidateTPLimitPrice();
                }

                if (this.hasIfDoneSLTriggerOrder)
                {
                    this.ValidateSLTriggerPrice();
                }

                if (this.IsLoopOrder())
                {
                    this.OnLoopOrderPriceChanged(this.pecLoop, EventArgs.Empty);
                }
            }

            this.HandleValueChange();
        }

        private void OnLoopOrderPriceChanged(object sender, EventArgs e)
        {
            // The loop leg's price is validated against the linked leg's current price from pec,
            // not against live rates. A valid change to pec also re-runs this check.
            var linkedOrderPrice = this.pec.GetPrice();
            var newLoopOrderPrice = this.pecLoop.GetPrice();

            // LoopOrderSide is the opposite of the order's side, so a Buy order's loop leg is
            // checked as a Sell.
            var validationResult = InputValidator.ValidateLoopOrderPrice(linkedOrderPrice, this.LoopOrderSide, newLoopOrderPrice);
            this.loopOrderPriceValidationResult = validationResult;

            if (!validationResult.IsValid && validationResult.HasError)
            {
                UIHelpers.SetValidationError(validationResult.ErrorMessage, this.pecLoop);
            }
            else
            {
                // The baseline is the loop price read from metadata, not the order's own price.
                this.isLoopOrderPriceChanged = this.loopOrderPrice != newLoopOrderPrice;
                UIHelpers.ClearValidationError(this.pecLoop);
            }

            this.HandleValueChange();
        }

        /// <summary>
        /// Ticking the multiplier box or editing the multiplier recomputes the loop amount from the
        /// main amount.
        /// </summary>
        private void OnMultiplierClick(object sender, RoutedEventArgs e)
        {
            this.UpdateLoopOrderAmount();
        }

        private void OnMultiplierChanged(object sender, TextChangedEventArgs e)
        {
            this.UpdateLoopOrderAmount();
        }

        #endregion Event Handler(s)

        #region Private Method(s)

        /// <summary>
        /// Sets up the controls from reference data and the order, and chooses the normal or loop
        /// layout. It resets the validation results last and then subscribes to Loaded and
        /// Unloaded. If the reference data is not an FXIRefData, the price controls keep their
        /// default precision and separators.
        /// </summary>
        private void Initialize()
        {
            var refData = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj as FXIRefData;

            if (refData != null)
            {
                var quoteConvention = refData.GetQuoteConvention(this.orderObj.CcyPair);

                this.pec.InitializeQuoteConvention(quoteConvention.SpotPrecision, quoteConvention.SpotPointsPrecision, quoteConvention.PipsFactor);
                this.pecTPLimit.InitializeQuoteConvention(quoteConvention.SpotPrecision, quoteConvention.SpotPointsPrecision, quoteConvention.PipsFactor);
                this.pecSLTrigger.InitializeQuoteConvention(quoteConvention.SpotPrecision, quoteConvention.SpotPointsPrecision, quoteConvention.PipsFactor);
                this.pec.InitializeDecimalSeparator((System.Globalization.NumberFormatInfo)FormatterBase.Instance.NumberFormatInfoObj, FormatterBase.Instance.NumberStyle);
                this.pecTPLimit.InitializeDecimalSeparator((System.Globalization.NumberFormatInfo)FormatterBase.Instance.NumberFormatInfoObj, FormatterBase.Instance.NumberStyle);
                this.pecSLTrigger.InitializeDecimalSeparator((System.Globalization.NumberFormatInfo)FormatterBase.Instance.NumberFormatInfoObj, FormatterBase.Instance.NumberStyle);

                // pecLoop is configured only for loop orders, because it is used only in that
                // layout.
                if (this.IsLoopOrder())
                {
                    this.pecLoop.InitializeQuoteConvention(quoteConvention.SpotPrecision, quoteConvention.SpotPointsPrecision, quoteConvention.PipsFactor);
                    this.pecLoop.InitializeDecimalSeparator((System.Globalization.NumberFormatInfo)FormatterBase.Instance.NumberFormatInfoObj, FormatterBase.Instance.NumberStyle);
                }
            }

            // The price shown is chosen by ExecutionStrategyType: the stop price for stop types,
            // nothing for a market range order, and the market rate otherwise.
            var orderRate = string.Empty;
            if (this.orderObj.ExecutionStrategyType == OrderTypes.STOP_LIMIT ||
                this.orderObj.ExecutionStrategyType == OrderTypes.STOP_LOSS_SINGLE)
            {
                orderRate = this.orderObj.DisplayStopPrice;
            }
            else if (this.orderObj.ExecutionStrategyType == OrderTypes.MARKET_RANGE)
            {
                orderRate = string.Empty;
            }
            else
            {
                orderRate = this.orderObj.DisplayMarketRate;
            }

            // The amount is shown in abbreviated form, with the decimal indicator adjusted by the
            // formatter.
            var order = new BrameVan.Portable.Finance.Amount(this.orderObj.OrderAmount);
            this.tBoxAmount.Text = BrameVan.Portable.Utils.FormatterBase.Instance.ReplaceDecimalIndicator(order.AbbreviatedDisplayAmount());
            this.pec.UpdatePrice(orderRate);

            if (!this.IsLoopOrder())
            {
                // A take-profit or stop-loss row is shown only when the parent's display price for
                // that leg is not blank. That same test sets the flags that decide whether the leg
                // is validated and amended.
                if (this.orderObj.IsOTOParent())
                {
                    if (!string.IsNullOrWhiteSpace(this.orderObj.DisplayIfDoneTPLimitPrice))
                    {
                        this.hasIfDoneTPLimitOrder = true;
                        this.gridTPLimitContainer.Visibility = Visibility.Visible;
                        this.pecTPLimit.UpdatePrice(this.orderObj.DisplayIfDoneTPLimitPrice);
                    }

                    if (!string.IsNullOrWhiteSpace(this.orderObj.DisplayIfDoneSLTriggerPrice))
                    {
                        this.hasIfDoneSLTriggerOrder = true;
                        this.gridSLTriggerContainer.Visibility = Visibility.Visible;
                        this.pecSLTrigger.UpdatePrice(this.orderObj.DisplayIfDoneSLTriggerPrice);
                    }
                }

                // The price cannot be edited for market and stop-limit orders, so isPriceChanged
                // can only change on other types.
                if (this.orderObj.OrderType == OrderTypes.MARKET || this.orderObj.OrderType == OrderTypes.STOP_LIMIT)
                {
                    this.pec.IsEnabled = false;
                }

                UIHelpers.SetValidationBinding(this.tBoxAmount, FrameworkElement.TagProperty);
                UIHelpers.SetValidationBinding(this.pecSLTrigger, FrameworkElement.TagProperty);
                UIHelpers.SetValidationBinding(this.pecTPLimit, FrameworkElement.TagProperty);
            }
            else
            {
                // A WPF element can have only one logical parent, so pec must leave gridPrice
                // before it becomes pecContainer's content. It then sits in the loop grid, sized
                // like the loop price control.
                this.gridPrice.Children.Remove(this.pec);

                this.pec.Height = this.pecLoop.Height;
                this.pec.Width = this.pecLoop.Width;
                this.pecContainer.Content = this.pec;

                this.gridPrice.Visibility = Visibility.Hidden;
                this.gridOrderAmt.Visibility = Visibility.Hidden;
                this.gridLoop.Visibility = Visibility.Visible;

                this.comboAmount.CcyPair = this.orderObj.CcyPair;
                this.comboLoopAmount.CcyPair = this.orderObj.CcyPair;
                // comboAmount takes the abbreviated text already put into tBoxAmount above.
                this.comboAmount.Text = this.tBoxAmount.Text;
                this.textBlockDealtCcy.Text = this.orderObj.DealtCcy;

                var buyForeColor = System.Windows.Application.Current.Resources["buyForeColor"] as System.Windows.Media.SolidColorBrush;
                var sellForeColor = System.Windows.Application.Current.Resources["sellForeColor"] as System.Windows.Media.SolidColorBrush;
                // The order leg is labelled with its own side and the loop leg with the opposite
                // side. A side that is neither Buy nor Sell leaves both labels unset.
                if (this.orderObj.BuySell == OrderSides.Buy)
                {
                    this.textBlockOrderLeg.Text = OrderSidesDisplayNameMap.BUY;
                    this.textBlockOrderLeg.Foreground = buyForeColor;
                    this.textBlockLoopOrderLeg.Text = OrderSidesDisplayNameMap.SELL;
                    this.textBlockLoopOrderLeg.Foreground = sellForeColor;
                }
                else if (this.orderObj.BuySell == OrderSides.Sell)
                {
                    this.textBlockOrderLeg.Text = OrderSidesDisplayNameMap.SELL;
                    this.textBlockOrderLeg.Foreground = sellForeColor;
                    this.textBlockLoopOrderLeg.Text = OrderSidesDisplayNameMap.BUY;
                    this.textBlockLoopOrderLeg.Foreground = buyForeColor;
                }

                // The loop amount and price read here become the baselines in loopOrderAmount and
                // loopOrderPrice. They are also shown in the loop controls.
                var loopOrderDetails = new LoopOrderDetails(this.orderObj.MetaData);

                if (loopOrderDetails != null)
                {
                    this.loopOrderAmount = loopOrderDetails.DealtAmount;
                    var amount = new BrameVan.Portable.Finance.Amount(this.loopOrderAmount);
                    this.comboLoopAmount.Text = BrameVan.Portable.Utils.FormatterBase.Instance.ReplaceDecimalIndicator(amount.AbbreviatedDisplayAmount());
                    this.loopOrderPrice = loopOrderDetails.Price;
                    var formattedLoopOrderPrice = FormatterBase.Instance.GetFormattedPrice(this.loopOrderPrice, this.orderObj.CcyPair, true);
                    this.pecLoop.UpdatePrice(formattedLoopOrderPrice);
                }

                UIHelpers.SetValidationBinding(this.comboAmount, FrameworkElement.TagProperty);
                UIHelpers.SetValidationBinding(this.comboLoopAmount, FrameworkElement.TagProperty);
                UIHelpers.SetValidationBinding(this.pecLoop, FrameworkElement.TagProperty);
            }

            UIHelpers.SetValidationBinding(this.pec, FrameworkElement.TagProperty);

            // Any earlier text or price updates cannot have set these results, because no edit
            // handler is attached yet.
            this.amountValidationResult = new InputValidationResult();
            this.loopOrderAmountValidationResult = new InputValidationResult();
            this.priceValidationResult = new InputValidationResult();
            this.slTriggerPriceValidationResult = new InputValidationResult();
            this.tpLimitPriceValidationResult = new InputValidationResult();
            this.loopOrderPriceValidationResult = new InputValidationResult();

            // OnLoaded attaches the edit handlers, so validation starts only once the view is
            // loaded.
            this.Loaded += new RoutedEventHandler(this.OnLoaded);
            this.Unloaded += new RoutedEventHandler(this.OnUnLoaded);
        }

        /// <summary>
        /// A warning message takes precedence over an error message. When the result has neither,
        /// an empty message is passed.
        /// </summary>
        private void SetValidationError(InputValidationResult Result, FrameworkElement Control)
        {
            var message = string.Empty;

            if (Result.HasWarning)
            {
                message = Result.WarningMessage;
            }
            else if (Result.HasError)
            {
                message = Result.ErrorMessage;
            }

            UIHelpers.SetValidationError(message, Control);
        }

        /// <summary>
        /// Only HasError is checked here, so warnings never disable Amend; they are shown in the
        /// dialog instead. Leg results count only when the leg exists, and loop results only for
        /// loop orders.
        /// </summary>
        private bool HasError()
        {
            var hasError =
                this.amountValidationResult.HasError ||
                this.priceValidationResult.HasError;

            if (this.hasIfDoneSLTriggerOrder)
            {
                hasError = hasError || this.slTriggerPriceValidationResult.HasError;
            }

            if (this.hasIfDoneTPLimitOrder)
            {
                hasError = hasError || this.tpLimitPriceValidationResult.HasError;
            }

            if (this.IsLoopOrder())
            {
                hasError = hasError ||
                    this.loopOrderAmountValidationResult.HasError ||
                    this.loopOrderPriceValidationResult.HasError;
            }

            return hasError;
        }

        /// <summary>
        /// A left-button press in the client or non-client area of a hooked window raises Close.
        /// handled is left untouched and zero is returned, so the window still processes the click.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == PrineLia.UILib.NativeStructs.NativeConstants.WM_LBUTTONDOWN ||
                msg == PrineLia.UILib.NativeStructs.NativeConstants.WM_NCLBUTTONDOWN)
            {
                if (this.Close != null)
                {
                    this.Close(this, new EventArgs());
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Returns the order book that contains the order.
        /// This will either return the ESPOrderBookInstance or ChiefDealerOrderBook.ESPOrderBookInstance
        /// </summary>
        private OrderBook GetOrderBook()
        {
            OrderBook orderBook = null;

            // The logged-in user's own orders come from OrderBook; all other orders come from the
            // chief dealer book.
            if (this.orderObj.IsLoggedInUserOrder)
            {
                orderBook = OrderBook.ESPOrderBookInstance;
            }
            else
            {
                orderBook = ChiefDealerOrderBook.ESPOrderBookInstance;
            }

            return orderBook;
        }

        /// <summary>
        /// A rate of 0 means the price is unchanged. A nonzero rate is sent as UpdatedPrice for
        /// LIMIT and as UpdatedStopPrice for STOP_LOSS_SINGLE; other types get no price. The amount
        /// is added only when it is nonzero and isAmountChanged is set. A leg request therefore
        /// passes 0, and for a limit leg at 1.2600 only UpdatedPrice is filled.
        /// </summary>
        private WorkingOrderAmendmentRequest GetOrderAmendRequest(BrameVan.Common.GridAPI.Order OrderObj, decimal UpdatedAmount, decimal UpdatedRate = 0)
        {
            var amendmentRequest = new WorkingOrderAmendmentRequest();
            amendmentRequest.FXIView = BrameVan.Portable.GlobalData.FXIViews.ORDERS_BLOTTER;
            amendmentRequest.OrderId = OrderObj.OrderId;
            amendmentRequest.OrderMetaData = OrderObj.MetaData;

            if (UpdatedRate != 0)
            {
                if (OrderObj.OrderType == OrderTypes.LIMIT)
                {
                    amendmentRequest.UpdatedPrice = UpdatedRate;
                }
                else if (OrderObj.OrderType == OrderTypes.STOP_LOSS_SINGLE)
                {
                    amendmentRequest.UpdatedStopPrice = UpdatedRate;
                }
            }

            if (UpdatedAmount != 0 && this.isAmountChanged)
            {
                amendmentRequest.UpdatedAmount = UpdatedAmount;
            }

            return amendmentRequest;
        }

        /// <summary>
        /// Sends the amendment: the order's amount and price, a loop order's loop leg inside its
        /// metadata, and the new prices of an if-done order's take-profit (limit) and stop-loss
        /// (stop) legs, which share its OTO group. One request goes alone, several as a batch. The
        /// live order is marked as being amended until the order book sees it amended or closed.
        /// </summary>
        private void AmendOrder()
        {
            var requests = new List<WorkingOrderAmendmentRequest>();
            bool isLoopOrder = this.IsLoopOrder();
            // The amount comes from comboAmount for loop orders and from tBoxAmount otherwise. It
            // is parsed with the same shortcut rule as AreNotEqual and sent as its absolute value.
            string amountText = isLoopOrder ? this.comboAmount.GetOrderAmountText() : this.tBoxAmount.Text;
            decimal amount = new BrameVan.Portable.Finance.Amount(amountText, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(this.orderObj.CcyPair)).AbsoluteDecimalAmount;

            // The price is passed only when isPriceChanged is set; otherwise 0 keeps it out of the
            // request.
            var request = this.GetOrderAmendRequest(this.orderObj, amount, this.isPriceChanged ? this.pec.GetPrice() : 0);

            // Loop leg changes travel inside the main request's metadata rather than as a separate
            // request. Both the loop amount and the loop price are taken from the controls, even
            // if only one of them changed.
            if (isLoopOrder && (this.isLoopOrderAmountChanged || this.isLoopOrderPriceChanged))
            {
                decimal loopAmount = new BrameVan.Portable.Finance.Amount(this.comboLoopAmount.GetOrderAmountText(), ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(this.orderObj.CcyPair)).AbsoluteDecimalAmount;
                request.OrderMetaData = new LoopOrderDetails(this.orderObj.MetaData).GetUpdatedMetaData(loopAmount, this.pecLoop.GetPrice());
            }

            requests.Add(request);

            OrderBook orderBook = this.GetOrderBook();

            // Leg requests are built only for non-loop orders in an OTO group where a present
            // leg's price changed. The legs are found among open orders with the same group id,
            // excluding the parent itself.
            if (!isLoopOrder && !string.IsNullOrEmpty(this.orderObj.OTOGroupId)
                && ((this.hasIfDoneTPLimitOrder && this.isTPLimitPriceChanged) || (this.hasIfDoneSLTriggerOrder && this.isSLTriggerPriceChanged)))
            {
                // A LIMIT leg gets the take-profit price and a STOP_LOSS_SINGLE leg gets the
                // stop-loss price, each only if its flag is set. Legs of other types are skipped.
                foreach (var leg in orderBook.GetAllOpenOrders().Where(o => o.OTOGroupId == this.orderObj.OTOGroupId && o.OrderId != this.orderObj.OrderId))
                {
                    if (leg.OrderType == OrderTypes.LIMIT && this.isTPLimitPriceChanged)
                    {
                        requests.Add(this.GetOrderAmendRequest(leg, 0, this.pecTPLimit.GetPrice()));
                    }
                    else if (leg.OrderType == OrderTypes.STOP_LOSS_SINGLE && this.isSLTriggerPriceChanged)
                    {
                        requests.Add(this.GetOrderAmendRequest(leg, 0, this.pecSLTrigger.GetPrice()));
                    }
                }
            }

            // Each order found in the book is marked as being amended before sending. Requests for
            // orders that are not in the book are still sent.
            foreach (var amendmentRequest in requests)
            {
                var liveOrder = orderBook.GetOrderByOrderId(amendmentRequest.OrderId);
                if (liveOrder != null)
                {
                    liveOrder.AmendmentIsInProgress = true;
                }

                MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "Order Amend View: amending OrderId: " + amendmentRequest.OrderId + "|" + Converter.ConvertToString(amendmentRequest.UpdatedAmount) + "|" + Converter.ConvertToString(amendmentRequest.UpdatedPrice) + "|" + Converter.ConvertToString(amendmentRequest.UpdatedStopPrice));
            }

            // With only the main request, for example an amount change alone, AmendOrder is used;
            // two or more requests go through AmendOrderBatch.
            if (requests.Count == 1)
            {
                GridAPIClient.Instance.AmendOrder(requests[0]);
            }
            else
            {
                GridAPIClient.Instance.AmendOrderBatch(requests);
            }
        }

        /// <summary>
        /// The header line names the currency pair and order type, using the order's own display
        /// type for loop orders. The details and the submit time are added only while HasError is
        /// false.
        /// </summary>
        private void UpdateOrderSummary()
        {
            var summaryMessage = new StringBuilder();
            var orderType = this.orderObj.OrderType;
            var ccyPair = this.orderObj.CcyPair;
            string orderTypeDisplayName = OrderTypesDisplayNameMap.GetDisplayName(orderType);
            if (this.IsLoopOrder())
            {
                orderTypeDisplayName = this.orderObj.DisplayOrderType;
            }

            var orderSide = this.orderObj.BuySell;
            summaryMessage.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_ORDER", ccyPair, orderTypeDisplayName));
            summaryMessage.AppendLine();

            if (!this.HasError())
            {
                var orderAmount = this.tBoxAmount.Text;
                var orderPrice = this.pec.GetFormattedPrice();
                var tpLimitPrice = this.pecTPLimit.GetFormattedPrice();
                var slTriggerPrice = this.pecSLTrigger.GetFormattedPrice();

                var stopLimitRate = this.orderObj.Price.ToString();
                var order = new BrameVan.Portable.Finance.Amount(this.orderObj.MaxDisplaySize);
                var maxDisplaySize = order.AbbreviatedAmount;
                var dealtCcy = this.orderObj.DealtCcy;
                var trigger = string.Empty;
                // The trigger text comes from the execution strategies. If both are present, Bid
                // wins over Offer; with neither, it stays empty.
                if (this.orderObj.ExecutionStrategies != null && this.orderObj.ExecutionStrategies.Count > 0)
                {
                    if (this.orderObj.ExecutionStrategies.Contains(OrderExecutionStrategies.StopLossBid))
                    {
                        trigger = "Bid";
                    }
                    else if (this.orderObj.ExecutionStrategies.Contains(OrderExecutionStrategies.StopLossOffer))
                    {
                        trigger = "Offer";
                    }
                }

                var dealingRange = this.orderObj.DisplayMarketRange;

                // Picks the if-done text by which legs exist, and returns an empty string when
                // there are none. It is added only for OTO parents of limit, market and stop-loss
                // types.
                Func<string> ifDoneSummary = () =>
                {
                    var tpTpSummary = string.Empty;

                    if (this.hasIfDoneSLTriggerOrder && this.hasIfDoneTPLimitOrder)
                    {
                        tpTpSummary = OrderSummary.GetIfDoneOrderSummary(orderSide, orderAmount, dealtCcy, tpLimitPrice, slTriggerPrice, trigger);
                    }
                    else if (this.hasIfDoneTPLimitOrder)
                    {
                        tpTpSummary = OrderSummary.GetIfDoneLimitOrderSummary(orderSide, orderAmount, dealtCcy, tpLimitPrice);
                    }
                    else if (this.hasIfDoneSLTriggerOrder)
                    {
                        tpTpSummary = OrderSummary.GetIfDoneStopOrderSummary(orderSide, orderAmount, dealtCcy, slTriggerPrice, trigger);
                    }

                    return tpTpSummary;
                };

                // This is the same test as IsLoopOrder. Each leg gets its own line, built from its
                // side label, amount, the dealt currency, and its side condition text followed by
                // its price.
                if (this.orderObj.DisplayOrderType == OrderTypesDisplayNameMap.GetDisplayName(OrderTypes.LINKED))
                {
                    orderAmount = this.comboAmount.GetOrderAmountText();
                    var loopOrderAmount = this.comboLoopAmount.GetOrderAmountText();
                    var loopPrice = this.pecLoop.GetFormattedPrice();

                    var linkOrderSide = OrderSummary.GetOrderSideConditionalText(orderSide);
                    linkOrderSide += orderPrice;
                    var loopOrderSide = OrderSummary.GetOrderSideConditionalText(this.LoopOrderSide);
                    loopOrderSide += loopPrice;

                    summaryMessage.AppendLine("\t" + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_LIMIT", this.textBlockOrderLeg.Text, orderAmount, dealtCcy, linkOrderSide));
                    summaryMessage.AppendLine("\t" + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_LIMIT", this.textBlockLoopOrderLeg.Text, loopOrderAmount, dealtCcy, loopOrderSide));
                }
                else if (orderType == OrderTypes.LIMIT)
                {
                    summaryMessage.Append(OrderSummary.GetLimitOrderSummary(orderSide, orderAmount, dealtCcy, orderPrice, maxDisplaySize, this.orderObj.IsOmsOrder));

                    if (this.orderObj.IsOTOParent())
                    {
                        summaryMessage.AppendLine();
                        summaryMessage.Append(ifDoneSummary());
                    }
                }
                else if (orderType == OrderTypes.MARKET)
                {
                    summaryMessage.Append(OrderSummary.GetMarketOrderSummary(orderAmount, dealingRange));

                    if (this.orderObj.IsOTOParent())
                    {
                        summaryMessage.AppendLine();
                        summaryMessage.Append(ifDoneSummary());
                    }
                }
                else if (orderType == OrderTypes.STOP_LOSS_SINGLE)
                {
                    summaryMessage.Append(OrderSummary.GetStopOrderSummary(orderSide, orderAmount, dealtCcy, orderPrice, trigger));

                    if (this.orderObj.IsOTOParent())
                    {
                        summaryMessage.AppendLine();
                        summaryMessage.Append(ifDoneSummary());
                    }
                }
                else if (orderType == OrderTypes.STOP_LIMIT)
                {
                    summaryMessage.Append(OrderSummary.GetStopLimitOrderSummary(orderSide, orderAmount, dealtCcy, orderPrice, stopLimitRate));
                }
                else if (orderType == OrderTypes.TPSL)
                {
                    summaryMessage.Append(OrderSummary.GetTPSLOrderSummary(orderSide, orderAmount, dealtCcy, tpLimitPrice, slTriggerPrice, trigger));
                }

                var orderSubmitTime = MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_SUBMITTED_AT", this.orderObj.DisplayTimeSubmitted);

                summaryMessage.AppendLine();
                summaryMessage.Append(orderSubmitTime);
            }

            this.tbOrderSummary.Text = summaryMessage.ToString();
        }

        /// <summary>
        /// Leg flags count only when the leg exists, and loop flags only for loop orders. For
        /// example, a changed take-profit price on an order with that leg enables Amend, as long as
        /// no field has an error.
        /// </summary>
        private void HandleValueChange()
        {
            var hasChanged = this.isAmountChanged || this.isPriceChanged;
            if (this.hasIfDoneTPLimitOrder)
            {
                hasChanged = hasChanged || this.isTPLimitPriceChanged;
            }

            if (this.hasIfDoneSLTriggerOrder)
            {
                hasChanged = hasChanged || this.isSLTriggerPriceChanged;
            }

            if (this.IsLoopOrder())
            {
                hasChanged = hasChanged || this.isLoopOrderAmountChanged || this.isLoopOrderPriceChanged;
            }

            this.btnAmend.IsEnabled = hasChanged && !this.HasError();
            this.UpdateOrderSummary();
        }

        /// <summary>
        /// The stop-loss trigger is checked against the current main price and side. On error it
        /// returns early and isSLTriggerPriceChanged keeps its old value. Otherwise the trigger is
        /// compared with the order's original IfDoneSLTriggerPrice.
        /// </summary>
        private void ValidateSLTriggerPrice()
        {
            var slTriggerPrice = this.pecSLTrigger.GetPrice();
            var orderPrice = this.pec.GetPrice();
            var orderSide = this.orderObj.BuySell == OrderSides.Buy ? TradeSide.BUY : TradeSide.SELL;
            var validationResult = InputValidator.ValidateIfDoneSLTriggerPrice(slTriggerPrice,
                orderPrice,
                orderSide);
            this.slTriggerPriceValidationResult = validationResult;

            if (!validationResult.IsValid && validationResult.HasError)
            {
                UIHelpers.SetValidationError(validationResult.ErrorMessage, this.pecSLTrigger);
                return;
            }

            this.isSLTriggerPriceChanged = this.orderObj.IfDoneSLTriggerPrice != slTriggerPrice;
            UIHelpers.ClearValidationError(this.pecSLTrigger);
        }

        /// <summary>
        /// Same flow as ValidateSLTriggerPrice, for the take-profit limit price and its original
        /// IfDoneTPLimitPrice.
        /// </summary>
        private void ValidateTPLimitPrice()
        {
            var tpLimitPrice = this.pecTPLimit.GetPrice();
            var orderPrice = this.pec.GetPrice();
            var orderSide = this.orderObj.BuySell == OrderSides.Buy ? TradeSide.BUY : TradeSide.SELL;
            var validationResult = InputValidator.ValidateIfDoneTPLimitPrice(tpLimitPrice,
                orderPrice,
                orderSide);
            this.tpLimitPriceValidationResult = validationResult;

            if (!validationResult.IsValid && validationResult.HasError)
            {
                UIHelpers.SetValidationError(validationResult.ErrorMessage, this.pecTPLimit);
                return;
            }

            this.isTPLimitPriceChanged = this.orderObj.IfDoneTPLimitPrice != tpLimitPrice;
            UIHelpers.ClearValidationError(this.pecTPLimit);
        }

        /// <summary>
        /// A loop order is recognised by comparing display name strings, not an order type value.
        /// </summary>
        private bool IsLoopOrder()
        {
            return this.orderObj.DisplayOrderType == OrderTypesDisplayNameMap.GetDisplayName(OrderTypes.LINKED);
        }

        /// <summary>
        /// Any side other than Buy yields Buy.
        /// </summary>
        private OrderSides LoopOrderSide
        {
            get
            {
                return this.orderObj.BuySell == OrderSides.Buy ? OrderSides.Sell : OrderSides.Buy;
            }
        }

        /// <summary>
        /// Copies the main amount into the loop leg, multiplied if the multiplier box is ticked. An
        /// amount that IsValidAmount rejects leaves the loop amount as it was. IsChecked is a
        /// nullable bool, so only an explicit true applies the multiplier.
        /// </summary>
        private void UpdateLoopOrderAmount()
        {
            var newAmount = this.comboAmount.GetOrderAmountText();
            bool isValidAmount = InputValidator.IsValidAmount(newAmount, this.orderObj.CcyPair);

            if (!isValidAmount)
            {
                return;
            }

            if (this.checkBoxAmountMultiplier.IsChecked == true)
            {
                newAmount = this.textBoxMultiplier.GetOrderAmount(newAmount);
            }

            this.comboLoopAmount.Text = newAmount;
            this.HandleValueChange();
        }

        /// <summary>
        /// The order amount and the loop leg amount share this check, which uses the order's
        /// currency pair, dealt currency and current mid rate.
        /// </summary>
        private InputValidationResult ValidateAmount(string Amount)
        {
            var midRate = RateUtils.GetMidRate(this.ordersViewId, this.orderObj.CcyPair);
            return InputValidator.ValidateOrderAmount(Amount, this.orderObj.CcyPair, this.orderObj.DealtCcy, midRate);
        }

        /// <summary>
        /// An error marks the combo passed in. On success, the flag is compared with the order
        /// amount and the error is cleared on comboAmount.
        /// </summary>
        private void ValidateOrderAmount(FXIOrderAmountComboBox ComboBox)
        {
            this.amountValidationResult = this.ValidateAmount(ComboBox.GetOrderAmountText());
            if (!this.amountValidationResult.IsValid && this.amountValidationResult.HasError)
            {
                UIHelpers.SetValidationError(this.amountValidationResult.ErrorMessage, ComboBox);
                return;
            }

            this.isAmountChanged = this.AreNotEqual(this.orderObj.OrderAmount, ComboBox.GetOrderAmountText());
            UIHelpers.ClearValidationError(this.comboAmount);
        }

        /// <summary>
        /// Same flow as ValidateOrderAmount, but it stores loopOrderAmountValidationResult and
        /// compares with the loop baseline.
        /// </summary>
        private void ValidateLoopOrderAmount(FXIOrderAmountComboBox ComboBox)
        {
            this.loopOrderAmountValidationResult = this.ValidateAmount(ComboBox.GetOrderAmountText());
            if (!this.loopOrderAmountValidationResult.IsValid && this.loopOrderAmountValidationResult.HasError)
            {
                UIHelpers.SetValidationError(this.loopOrderAmountValidationResult.ErrorMessage, ComboBox);
                return;
            }

            this.isLoopOrderAmountChanged = this.AreNotEqual(this.loopOrderAmount, ComboBox.GetOrderAmountText());
            UIHelpers.ClearValidationError(this.comboLoopAmount);
        }

        /// <summary>
        /// Parses the text with the currency pair's shortcut rule and compares its absolute amount.
        /// An original of 500000 against text parsing to -500000 gives false.
        /// </summary>
        private bool AreNotEqual(decimal Amount1, string Amount2)
        {
            var amount = new BrameVan.Portable.Finance.Amount(Amount2, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(this.orderObj.CcyPair));
            var decimalAmount = amount.AbsoluteDecimalAmount;

            return Amount1 != decimalAmount;
        }

        #endregion Private Method(s)
        #endregion Event Handler(s)
    }
}

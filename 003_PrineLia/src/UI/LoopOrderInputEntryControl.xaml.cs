/*
 * Drives a two-leg loop limit order entry: an initial limit order and a subsequent loop order
 * whose side is kept opposite to it. Market rates are looked up in the shared data source by the
 * owning view's id; the top bid or offer fills the first price, and the loop price is that rate
 * shifted by a fixed pip offset. The initial amount, optionally run through a multiplier, is
 * copied into the loop amount. Both amounts and prices are validated, and a summary is written
 * into the owning view's expander. Child-control events all funnel into UpdateMarketPrice,
 * UpdateLoopOrderAmount and UpdateOrderSummary, and the Enter key raises OrderSubmitRequested.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using BrameVan.Common.Data;
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

using Telerik.Windows;

using GlobalData = BrameVan.Portable.GlobalData;
using BrameVan;

namespace PrineLia.UI
{
  public partial class LoopOrderInputEntryControl : UserControl, IOrderInputEntryControl
  {
    #region Fields

    /// <summary>
    /// Prefix that indents the loop detail line under the header line in the order summary.
    /// </summary>
    private const string TAB_SPACE = "\t";
    /// <summary>
    /// Backing delegate for OrderSubmitRequested; the event accessors swap it with
    /// compare-exchange, and RaiseOrderSubmitRequest invokes it.
    /// </summary>
    private EventHandler orderSubmitRequested;
    /// <summary>
    /// Taken from Height right after InitializeComponent in either constructor, so it holds the
    /// XAML-set height; GetControlHeight returns it unchanged.
    /// </summary>
    private readonly double CONTROL_HEIGHT;
    private OrderEntryView orderEntryView;
    /// <summary>
    /// Cached from the owning view in Initalize; UpdateUI pushes market book updates into it and
    /// LoadUI clears its bid and offer validation errors.
    /// </summary>
    private RefernceMarketRateControl referenceMarketRateControl;
    /// <summary>
    /// Set only by HandleCurrencyPairChange when the view's pair is non-empty; used for pip
    /// conversion, price formatting, validation and the summary header.
    /// </summary>
    private string selectedCcyPair;
    /// <summary>
    /// Delegate pointing back at UpdateUI, so that UpdateUI can re-queue itself on the dispatcher
    /// when called from another thread.
    /// </summary>
    private UpdateUIEventHandler uiUpdater;
    /// <summary>
    /// Null until InitializePostLogin runs, and also when the application's options object is not
    /// of type Options.
    /// </summary>
    private Options userOptions;
    /// <summary>
    /// Distance in pips between the rate and the loop price; UpdateMarketPrice converts it to an
    /// absolute price step for the selected pair.
    /// </summary>
    private const decimal DEFAULT_PIPS_OFFSET = 10m;

    #endregion

    #region Constructor


    public LoopOrderInputEntryControl()
    {
      InitializeComponent();

      // Read after InitializeComponent so the height comes from the loaded XAML.
      this.CONTROL_HEIGHT = this.Height;

      Initalize();
    }

    public LoopOrderInputEntryControl(OrderEntryView OrderEntryViewObj)
    {
      InitializeComponent();

      this.CONTROL_HEIGHT = this.Height;
      // Assigned before Initalize, which reads the view's reference rate control, view id and
      // summary expander.
      orderEntryView = OrderEntryViewObj;
      Initalize();
    }

    #endregion

    #region IOrderInputEntryControl Members

    /// <summary>
    /// Refreshes the price controls' number format, then caches the user options and applies the
    /// unit-shortcut setting to both amount combos.
    /// </summary>
    public void InitializePostLogin()
    {
      this.UpdateNumberFormat();

      this.userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

      if (this.userOptions != null)
      {
        // Text search is turned off on both amount combos when the user has disabled automatic
        // unit shortcuts, and turned on otherwise.
        this.comboAmount.IsTextSearchEnabled = !this.userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts;
        this.comboLoopAmount.IsTextSearchEnabled = !this.userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts;
      }
    }

    public void HandleNumberFormattingChange()
    {
      UpdateNumberFormat();

      comboAmount.HandleNumberFormatChange();
      comboLoopAmount.HandleNumberFormatChange();
    }

    /// <summary>
    /// Keypad commands are ignored by this control.
    /// </summary>
    public void HandleKeyPadCommand(BrameVan.Portable.GlobalData.KeypadCommands KeypadCommand)
    {
    }

    public OrderSides OrderSide
    {
      get
      {
        // Checked maps to Sell; unchecked and null (indeterminate) both map to Buy because of the
        // == true test.
        return this.toggleOrderSide.IsChecked == true && this.toggleOrderSide.IsChecked.Value ? OrderSides.Sell : OrderSides.Buy;
      }
    }

    public OrderSides LoopOrderSide
    {
      get
      {
        // Same mapping as OrderSide, applied to the loop toggle.
        return this.toggleLoopOrderSide.IsChecked == true && this.toggleLoopOrderSide.IsChecked.Value ? OrderSides.Sell : OrderSides.Buy;
      }
    }

    public void HandleMarketBookUpdateAvailable()
    {
      // The book is looked up by the owning view's id; when none exists, nothing is updated.
      // UpdateUI handles moving the update onto the UI thread.
      MarketDataBook marketDataBookObj = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(orderEntryView.ViewId);

      if (marketDataBookObj == null)
      {
        return;
      }

      UpdateUI(marketDataBookObj);
    }

    public void HandleBenchMarkUpdateAvailable()
    {
    }

    /// <summary>
    /// Handles the currency pair change event.
    /// </summary>
    public void HandleCurrencyPairChange()
    {
      // An empty pair returns early and leaves the previously selected pair and all controls
      // untouched.
      if (string.IsNullOrEmpty(orderEntryView.SelectedCcyPair))
      {
        return;
      }

      this.selectedCcyPair = orderEntryView.SelectedCcyPair;

      // The dealt-currency button takes a parsed CurrencyPair, while the amount and price controls
      // take the pair string.
      CurrencyPair ccyPair = new CurrencyPair(orderEntryView.SelectedCcyPair);

      this.comboAmount.CcyPair = this.selectedCcyPair;
      this.comboLoopAmount.CcyPair = this.selectedCcyPair;
      this.priceControl.CcyPair = this.selectedCcyPair;
      this.priceControlLoop.CcyPair = this.selectedCcyPair;
      this.buttonDealtCcy.CcyPair = ccyPair;
      // Prices are refreshed first. The loop amount is refreshed next, which also refreshes the
      // summary when the amount is valid. The summary is then refreshed once more, which covers
      // the case where the amount is invalid.
      this.UpdateMarketPrice();
      this.UpdateLoopOrderAmount();
      this.UpdateOrderSummary();
    }

    /// <summary>
    /// Handles the order type selection change.
    /// </summary>
    public void HandleOrderTypeSelectionChange()
    {
      // A change of order type reruns the full currency-pair refresh of prices, amounts and
      // summary.
      HandleCurrencyPairChange();
    }

    public void HandleResetButtonClick()
    {
    }

    /// <summary>
    /// Applies the settings.
    /// </summary>
    public void ApplySettings()
    {
      this.comboAmount.ApplySettings();
      this.comboLoopAmount.ApplySettings();

      // When the option to revert to default size after price taking is set, the multiplier is
      // unchecked and reset, so the loop amount again mirrors the initial amount.
      bool revertAmountMultiplier = this.userOptions.RevertToDefaultSizeAfterPriceTaking();

      if (revertAmountMultiplier)
      {
        this.checkBoxAmountMultiplier.IsChecked = false;
        this.textBoxMultiplier.Reset();
      }

      this.UpdateOrderSummary();
    }

    public string GetDealtCcy()
    {
      return this.buttonDealtCcy.DealtCcy;
    }

    public double GetControlHeight()
    {
      return CONTROL_HEIGHT;
    }

    /// <summary>
    /// Validates the controls.
    /// </summary>
    public ValidationResult ValidateInputControls()
    {
      // Logs the raw control texts before validation, so the log captures input even when it later
      // fails validation.
      MessageLogger.Instance.LogMessage("Loop Order Details: Inital amount: " + this.comboAmount.Text 
                                        + ", multiplier:" + this.checkBoxAmountMultiplier.IsChecked + "|" + this.textBoxMultiplier.Text
                                        + ", subsequent amount:" + this.comboLoopAmount.Text);

      ValidationResult validationResult = ValidateControls();

      if (!validationResult.IsValid)
      {
        // Only errors make the result invalid, so a result with warnings alone is returned without
        // being shown here.
        validationResult.ShowValidationResult();
      }

      return validationResult;
    }

    /// <summary>
    /// Called when the user login is successful and UI is loaded.
    /// </summary>
    public void LoadUI()
    {
      // Clears stale validation markers on the view's pair combo and reference bid/offer controls,
      // re-enables submit, then reruns the pair refresh.
      if (this.orderEntryView != null)
      {
        UIHelpers.ClearValidationError(this.orderEntryView.comboCcyPair);
        UIHelpers.ClearValidationError(this.referenceMarketRateControl.bidPriceControl);
        UIHelpers.ClearValidationError(this.referenceMarketRateControl.offerPriceControl);

        this.orderEntryView.buttonSubmitOrder.IsEnabled = true;
      }

      this.HandleCurrencyPairChange();
    }

    /// <summary>
    /// Clears the prices.
    /// </summary>
    public void ClearPrices()
    {
      this.priceControl.ClearPrice();
      this.priceControlLoop.ClearPrice();
    }

    /// <summary>
    /// Applies the theme.
    /// </summary>
    public void ApplyTheme()
    {
      this.comboAmount.ApplyTheme();
      this.comboLoopAmount.ApplyTheme();
      this.priceControl.ApplyTheme();
      this.priceControlLoop.ApplyTheme();
      this.toggleOrderSide.Style = Application.Current.Resources["FXIBuySellToggleButtonStyle"] as Style;
      this.toggleLoopOrderSide.Style = Application.Current.Resources["FXIBuySellToggleButtonStyle"] as Style;
      this.orderStartTimeControl.ApplyTheme();
      this.orderTIFControl.ApplyTheme();
      this.separator1.ApplyTheme();
      this.separator2.ApplyTheme();
      this.textBoxMultiplier.ApplyTheme();
      this.checkBoxAmountMultiplier.Style = Application.Current.Resources["FXICheckBoxStyle"] as Style;
    }

    public void UpdateOrderRequestParameters()
    {
    }

    public event System.EventHandler OrderSubmitRequested
    {
      // Lock-free add: the current delegate is combined with the new handler and stored only if
      // the field still holds the value read; otherwise the loop retries with the newer value, so
      // concurrent subscriptions are not lost.
      add
      {
        EventHandler orderSubmit = this.orderSubmitRequested;
        EventHandler orderSubmitAssumed;

        do
        {
          orderSubmitAssumed = orderSubmit;
          EventHandler orderSubmitDesired = (EventHandler)Delegate.Combine(orderSubmitAssumed, value);

          // CompareExchange returns the value that was in the field; when it equals the assumed
          // value, the swap succeeded and the loop ends.
          orderSubmit = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.orderSubmitRequested, orderSubmitDesired, orderSubmitAssumed);
        } while (orderSubmit != orderSubmitAssumed);
      }

      remove
      {
        // Lock-free remove using the same read, build and compare-exchange retry pattern as add.
        EventHandler orderSubmit = this.orderSubmitRequested;
        EventHandler orderSubmitAssumed;
        do
        {
          orderSubmitAssumed = orderSubmit;
          EventHandler orderSubmitDesired = (EventHandler)Delegate.Remove(orderSubmitAssumed, value);

          orderSubmit = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.orderSubmitRequested, orderSubmitDesired, orderSubmitAssumed);
        } while (orderSubmit != orderSubmitAssumed);
      }
    }

    /// <summary>
    /// Resets the after order submission.
    /// </summary>
    public void ResetAfterOrderSubmission()
    {
      Options options = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

      // Amounts go back to default sizes and the multiplier is cleared only when the
      // revert-after-price-taking option is on; prices and summary are refreshed either way.
      if (options.RevertToDefaultSizeAfterPriceTaking())
      {
        comboAmount.SetDefaultSize();
        comboLoopAmount.SetDefaultSize();
        checkBoxAmountMultiplier.IsChecked = false;
        textBoxMultiplier.Reset();
      }

      this.UpdateMarketPrice();
      this.UpdateOrderSummary();
    }

    /// <summary>
    /// Gets the order confirmation message.
    /// </summary>
    /// <returns>
    /// The order confirmation message.
    /// </returns>
    public string GetOrderConfirmationMessage()
    {
      // Builds two lines, "Order 1" and "Order 2", from the same display template, each with its
      // side, absolute amount, shared dealt currency and price.
      System.Text.StringBuilder confirmationMessageText = new System.Text.StringBuilder();

      string dealtCcy = this.GetDealtCcy();

      string orderSide = OrderSummary.GetOrderSideConditionalText(OrderSide);
      orderSide += this.priceControl.GetFormattedPrice();
      // TrimEnd drops any trailing whitespace left when the formatted price adds nothing.
      orderSide = orderSide.TrimEnd();

      string loopOrderSide = OrderSummary.GetOrderSideConditionalText(LoopOrderSide);
      loopOrderSide += this.priceControlLoop.GetFormattedPrice();
      loopOrderSide = loopOrderSide.TrimEnd();

      // Amounts are rendered from AbsoluteDecimalAmount, so any sign in the entered text does not
      // appear in the confirmation.
      Amount amount = new Amount(this.comboAmount.GetOrderAmountText(), false);
      string amtText = FormatterBase.Instance.GetFormattedValue(amount.AbsoluteDecimalAmount);

      amount = new Amount(this.comboLoopAmount.GetOrderAmountText(), false);
      string loopAmtText = FormatterBase.Instance.GetFormattedValue(amount.AbsoluteDecimalAmount);

      confirmationMessageText.Append("Order 1: " + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_LIMIT", GetSelectedOrderSideText(this.toggleOrderSide), amtText, dealtCcy, orderSide));
      confirmationMessageText.AppendLine();
      confirmationMessageText.Append("Order 2: " + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_LIMIT", GetSelectedOrderSideText(this.toggleLoopOrderSide), loopAmtText, dealtCcy, loopOrderSide));

      return (confirmationMessageText.ToString());
    }

    #endregion

    #region Methods

    #region Event Handlers

    /// <summary>
    /// Handles the Click event of the OnLoopOrderSideClicked control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void OnLoopOrderSideClicked(object sender, RoutedEventArgs e)
    {
      // Keeps the two legs on opposite sides. If the loop toggle becomes checked (Sell), the first
      // toggle becomes unchecked (Buy). A null state stays null on both, because negating a null
      // bool? gives null.
      this.toggleOrderSide.IsChecked = !this.toggleLoopOrderSide.IsChecked;

      // The first leg's price source depends on its side (bid for Buy, offer for Sell), so prices
      // are refreshed before the summary.
      this.UpdateMarketPrice();
      this.UpdateOrderSummary();
    }

    /// <summary>
    /// Handles the Click event of the OnOrderSideClicked control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void OnOrderSideClicked(object sender, RoutedEventArgs e)
    {
      // Mirror of OnLoopOrderSideClicked: the loop toggle is set to the negation of the first
      // toggle.
      this.toggleLoopOrderSide.IsChecked = !this.toggleOrderSide.IsChecked;

      this.UpdateMarketPrice();
      this.UpdateOrderSummary();
    }

    /// <summary>
    /// Handles the TextChanged event of the OnMultiplierChanged control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
    private void OnMultiplierChanged(object sender, TextChangedEventArgs e)
    {
      // Any change in the multiplier text recomputes the loop amount from the initial amount.
      this.UpdateLoopOrderAmount();
    }

    /// <summary>
    /// Handles the Click event of the OnMultiplierCheckBoxClick control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void OnMultiplierCheckBoxClick(object sender, RoutedEventArgs e)
    {
      // Checking or unchecking the multiplier switches the loop amount between a plain copy and a
      // multiplied copy.
      this.UpdateLoopOrderAmount();
    }

    /// <summary>
    /// Handles the SelectionChanged event of the OnAmountSelectionChanged control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
    private void OnAmountSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Choosing a new initial amount overwrites the loop amount, including any value the user
      // typed there.
      this.UpdateLoopOrderAmount();
    }

    /// <summary>
    /// Handles the SelectionChanged event of the OnLoopAmountSelectionChanged control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
    private void OnLoopAmountSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Changing the loop amount only refreshes the summary and never touches the initial amount.
      this.UpdateOrderSummary();
    }

    /// <summary>
    /// Handles the amount lost focus.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.Input.KeyboardFocusChangedEventArgs"/> instance containing the event data.</param>
    private void OnAmountLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
    {
      // Validates the initial amount alone into a fresh result with an empty label. A valid amount
      // is propagated to the loop amount (which also refreshes the summary); an invalid one only
      // refreshes the summary.
      ValidationResult result = new ValidationResult();

      this.ValidateAmount(this.comboAmount, result, string.Empty);

      if (!result.HasError(this.comboAmount))
      {
        this.UpdateLoopOrderAmount();
      }
      else
      {
        this.UpdateOrderSummary();
      }
    }

    /// <summary>
    /// Handles the Click event of the OnDealtCcyClick control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void OnDealtCcyClick(object sender, RoutedEventArgs e)
    {
      this.UpdateOrderSummary();
    }

    /// <summary>
    /// Handles the PriceChanged event of the OnPriceChanged control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnPriceChanged(object sender, EventArgs e)
    {
      this.UpdateOrderSummary();
    }

    /// <summary>
    /// Handles the Expanded event of the OnOrderSummaryExpanded control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RadRoutedEventArgs"/> instance containing the event data.</param>
    private void OnOrderSummaryExpanded(object sender, RadRoutedEventArgs e)
    {
      this.UpdateOrderSummary();
    }

    /// <summary>
    /// Handles the preview key down.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
    private void OnControlPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      // Only a fresh Enter press submits; auto-repeat from a held key is ignored, so holding Enter
      // does not send repeated submit requests.
      if (e.Key == System.Windows.Input.Key.Return)
      {
        if (e.IsRepeat == false)
        {
          this.RaiseOrderSubmitRequest();
        }
      }
    }

    /// <summary>
    /// Submit order on returns key.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnPriceControlEnterKeyPressed(object sender, System.EventArgs e)
    {
      // The price controls report Enter through their own event, which submits the same way as
      // Enter in the amount combos.
      this.RaiseOrderSubmitRequest();
    }

    #endregion

    private void Initalize()
    {
      this.uiUpdater = new UpdateUIEventHandler(this.UpdateUI);

      this.referenceMarketRateControl = this.orderEntryView.ReferenceMarketRateControlObj;

      // Time in force is fixed to a single GTC entry and the control is disabled, so the user
      // cannot change it.
      List<string> tifValues = new List<string> { OrderExpiryTypesDisplayNameMap.GetDisplayValue(OrderExpiryTypes.GTC) };
      this.orderTIFControl.LoadTIFValues(tifValues);
      this.orderTIFControl.IsEnabled = false;

      // Start time is likewise fixed to a single value and locked.
      List<string> startTimeValues = new List<string> { OrderStartTypesDisplayNameMap.GetDisplayNameForValue(OrderStartTypes.AtlastPossibleMarketTime) };
      this.orderStartTimeControl.LoadStartTimeValues(startTimeValues);
      this.orderStartTimeControl.IsEnabled = false;

      this.checkBoxAmountMultiplier.IsChecked = false;

      this.comboAmount.SelectionChanged += OnAmountSelectionChanged;
      this.comboLoopAmount.SelectionChanged += OnLoopAmountSelectionChanged;

      // Default sides are opposite: the first leg is Buy (unchecked) and the loop leg is Sell
      // (checked).
      this.toggleOrderSide.IsChecked = false;
      this.toggleLoopOrderSide.IsChecked = true;

      this.toggleOrderSide.Click += OnOrderSideClicked;
      this.toggleLoopOrderSide.Click += OnLoopOrderSideClicked;
      this.priceControl.PriceChanged += OnPriceChanged;
      this.priceControlLoop.PriceChanged += OnPriceChanged;
      this.comboAmount.LostKeyboardFocus += OnAmountLostKeyboardFocus;
      this.textBoxMultiplier.TextChanged += OnMultiplierChanged;
      this.checkBoxAmountMultiplier.Click += OnMultiplierCheckBoxClick;
      this.buttonDealtCcy.Click += OnDealtCcyClick;
      // Summary work is skipped while the expander is collapsed, so expanding it triggers a
      // refresh.
      this.orderEntryView.expanderOrderSummary.Expanded += OnOrderSummaryExpanded;

      // Enter in either amount combo is caught in the preview phase and raises the submit request.
      this.comboAmount.PreviewKeyDown += OnControlPreviewKeyDown;
      this.comboLoopAmount.PreviewKeyDown += OnControlPreviewKeyDown;
      this.priceControl.EnterKeyPressed += OnPriceControlEnterKeyPressed;
      this.priceControlLoop.EnterKeyPressed += OnPriceControlEnterKeyPressed;
    }

    private TradeSide GetTradeSide()
    {
      // Same checked-to-Sell mapping as OrderSide, expressed as a TradeSide.
      return this.toggleOrderSide.IsChecked == true && this.toggleOrderSide.IsChecked.Value ? TradeSide.Sell : TradeSide.Buy;
    }

    private TradeSide GetLoopTradeSide()
    {
      return this.toggleLoopOrderSide.IsChecked == true && this.toggleLoopOrderSide.IsChecked.Value ? TradeSide.Sell : TradeSide.Buy;
    }

    private void UpdateMarketPrice()
    {
      // Both prices are cleared first, so they stay empty whenever the book lacks a bid or an
      // offer.
      this.priceControl.ClearPrice();
      this.priceControlLoop.ClearPrice();

      MarketDataBook marketDataBookObj = null;
      
      try
      {
        marketDataBookObj = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(this.orderEntryView.ViewId);

        DataSrcRate dataSrcRateBid = null;
        DataSrcRate dataSrcRateAsk = null;

        // Only the first (top) entry of each side is used.
        if (marketDataBookObj.BidRates != null && marketDataBookObj.BidRates.Count > 0)
        {
          dataSrcRateBid = marketDataBookObj.BidRates[0];
        }

        if (marketDataBookObj.OfferRates != null && marketDataBookObj.OfferRates.Count > 0)
        {
          dataSrcRateAsk = marketDataBookObj.OfferRates[0];
        }

        if (dataSrcRateBid == null || dataSrcRateAsk == null)
        {
          this.priceControl.ClearPrice();
          this.priceControlLoop.ClearPrice();
        }
        else
        {
          // A Buy first leg takes the bid entry and a Sell takes the offer entry; the loop price
          // below is derived from the same entry.
          DataSrcRate dataSrcRateRoute = dataSrcRateBid;

          if (this.OrderSide == OrderSides.Sell)
          {
            dataSrcRateRoute = dataSrcRateAsk;
          }

          // A "--" placeholder rate is passed through to both price controls unchanged.
          if (dataSrcRateRoute.BigFigureWithSpread == "--")
          {
            this.priceControl.UpdatePrice("--");
            this.priceControlLoop.UpdatePrice("--");
          }
          else
          {
            // Because && binds tighter than ||, the live price replaces the current value when the
            // user has neither overridden nor focused the control, or whenever the control's price
            // is zero.
            if (this.priceControl.PriceOverriden == false && this.priceControl.IsFocusedEx == false || this.priceControl.GetPrice() == 0)
            {
              this.priceControl.UpdatePrice(dataSrcRateRoute.BigFigureWithSpread + dataSrcRateRoute.PipsWithSpread);
            }

            // The loop price follows the same rule, except that the zero-price case also requires
            // a quote object to be present.
            if (this.priceControlLoop.PriceOverriden == false && this.priceControlLoop.IsFocusedEx == false
                || (this.priceControlLoop.GetPrice() == 0 && dataSrcRateRoute.FXQuoteObj != null))
            {
              decimal rate = dataSrcRateRoute.FXQuoteObj.Rate;

              decimal oppositePips = BrameVan.Portable.Finance.Utils.GetAbsolutePips(DEFAULT_PIPS_OFFSET, this.selectedCcyPair);

              // A Sell loop is placed above the rate and a Buy loop below it. For example, with a
              // rate of 1.2500 and an offset converted to 0.0010, Sell gives 1.2510 and Buy gives
              // 1.2490.
              if (this.LoopOrderSide == OrderSides.Sell)
              {
                rate += oppositePips;
              }
              else if (this.LoopOrderSide == OrderSides.Buy)
              {
                rate -= oppositePips;
              }

              string formattedPrice = FormatterBase.Instance.GetFormattedPrice(rate, this.selectedCcyPair, true);
              this.priceControlLoop.UpdatePrice(formattedPrice);
            }
          }
        }
      }
      catch (Exception e)
      {
        // Any exception in lookup or formatting is logged and swallowed, and whatever price was
        // set before it remains.
        MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "LoopOrderInputEntryControl:UpdateControlDataAsync", e);
      }
    }

    private void UpdateLoopOrderAmount()
    {
      // The loop amount is derived from the initial amount's text. An invalid initial amount
      // returns early, leaving both the loop amount and the summary as they were.
      string amount = this.comboAmount.GetOrderAmountText();
      bool isValidAmount = InputValidator.IsValidAmount(amount, this.selectedCcyPair);

      if (!isValidAmount)
      {
        return;
      }

      if (this.checkBoxAmountMultiplier.IsChecked == true)
      {
        // When the multiplier is checked, the multiplier box transforms the initial amount text
        // before it is copied.
        amount = this.textBoxMultiplier.GetOrderAmount(amount);
      }

      this.comboLoopAmount.Text = amount;
      this.UpdateOrderSummary();
    }

    /// <summary>
    /// Updates the number format.
    /// </summary>
    private void UpdateNumberFormat()
    {
      // Both price controls take their decimal separator and number style from the shared
      // formatter.
      this.priceControl.InitializeDecimalSeparator(FormatterBase.Instance.NumberFormatInfoObj, FormatterBase.Instance.NumberStyle);
      this.priceControlLoop.InitializeDecimalSeparator(FormatterBase.Instance.NumberFormatInfoObj, FormatterBase.Instance.NumberStyle);
    }

    private void UpdateOrderSummary()
    {
      // Nothing is written when there is no view, the summary expander is collapsed, or no pair is
      // selected.
      if (this.orderEntryView == null || this.orderEntryView.expanderOrderSummary.IsExpanded == false || string.IsNullOrEmpty(this.orderEntryView.SelectedCcyPair))
      {
        return;
      }

      OrderTypes orderType = this.orderEntryView.GetSelectedOrderType();

      // The summary is left to other controls unless the view's selected order type is LimitLoop.
      if (orderType != OrderTypes.LimitLoop)
      {
        return;
      }

      System.Text.StringBuilder summaryText = new System.Text.StringBuilder();

      string orderTypeText = OrderTypesDisplayNameMap.GetDisplayName(OrderTypes.LimitLoop);

      summaryText.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_ORDER", selectedCcyPair, orderTypeText));
      summaryText.AppendLine();

      // The header line is always written, but the detail lines appear only when validation finds
      // no errors; warnings do not hide them.
      ValidationResult validationResult = this.ValidateControls();

      if (!validationResult.HasError())
      {
        string dealtCcy = this.GetDealtCcy();

        string orderSide = OrderSummary.GetOrderSideConditionalText(OrderSide);
        orderSide += this.priceControl.GetFormattedPrice();
        orderSide = orderSide.TrimEnd();

        string loopOrderSide = OrderSummary.GetOrderSideConditionalText(LoopOrderSide);
        loopOrderSide += this.priceControlLoop.GetFormattedPrice();
        loopOrderSide = loopOrderSide.TrimEnd();

        // One tab-indented line carries both sides, the dealt currency, both prices and both
        // amounts, in the order the ID_LOOP_SUMMARY template expects.
        summaryText.AppendLine(TAB_SPACE + MessageDisplayUtils.Instance.GetDisplayText("ID_LOOP_SUMMARY",
                                                                     GetSelectedOrderSideText(this.toggleOrderSide),
                                                                     dealtCcy,
                                                                     orderSide,
                                                                     GetSelectedOrderSideText(this.toggleLoopOrderSide),
                                                                     loopOrderSide,
                                                                     this.comboAmount.GetOrderAmountText(),
                                                                     this.comboLoopAmount.GetOrderAmountText()));
        
        summaryText.AppendLine(this.orderStartTimeControl.GetStartTimeDescription(string.Empty));
        summaryText.Append(this.orderTIFControl.GetTimeInForceDescription(string.Empty));
      }

      // Overwrites the view's summary text block each time, rather than appending to it.
      this.orderEntryView.textBlockOrderSummary.Text = summaryText.ToString();
    }

    private void ValidateAmount(FXIOrderAmountComboBox OrderAmountComboBox, ValidationResult ValidationResult, string AmountType)
    {
      string amount = OrderAmountComboBox.GetOrderAmountText();

      // The amount check uses the current mid rate for the pair, looked up by view id.
      decimal midRate = RateUtils.GetMidRate(this.orderEntryView.ViewId, this.selectedCcyPair);
      InputValidationResult result = InputValidator.ValidateOrderAmount(amount, this.orderEntryView.SelectedCcyPair, this.GetDealtCcy(), midRate);

      if (result.HasError)
      {
        // Errors are keyed by the combo box, so a later error for the same combo replaces an
        // earlier one; warnings are appended. With an empty AmountType, the message starts with a
        // single space.
        ValidationResult.Errors[OrderAmountComboBox] = AmountType + " " + result.ErrorMessage;
      }
      else if (result.HasWarning)
      {
        ValidationResult.Warnings.Add(AmountType + " " + result.WarningMessage);
      }
    }

    /// <summary>
    /// Validates the controls.
    /// </summary>
    private ValidationResult ValidateControls()
    {
      // Checks the two amounts, then the first price against the live bid and offer for its side,
      // then the loop price relative to the first price for the loop side.
      ValidationResult validationResult = new ValidationResult();
      decimal priceLO = this.priceControl.GetPrice();
      decimal priceSO = this.priceControlLoop.GetPrice();

      this.ValidateAmount(this.comboAmount, validationResult, MessageDisplayUtils.Instance.GetDisplayText("ID_LOOP_INITIAL"));
      this.ValidateAmount(this.comboLoopAmount, validationResult, MessageDisplayUtils.Instance.GetDisplayText("ID_LOOP_SUBSEQUENT"));

      decimal bidRate = RateUtils.GetBidRate(this.orderEntryView.ViewId, this.selectedCcyPair);
      decimal offerRate = RateUtils.GetOfferRate(this.orderEntryView.ViewId, this.selectedCcyPair);

      InputValidationResult result = InputValidator.ValidateLoopLimitOrderPrice(priceLO, this.OrderSide, bidRate, offerRate);

      if (result.HasError)
      {
        // Errors are keyed by the control they belong to, so a caller can tell which field failed.
        validationResult.Errors[this.priceControl] = result.ErrorMessage;
      }
      else if (result.HasWarning)
      {
        validationResult.Warnings.Add(result.WarningMessage);
      }

      result = InputValidator.ValidateLoopOrderPrice(priceLO, this.LoopOrderSide, priceSO);

      if (result.HasError)
      {
        validationResult.Errors[this.priceControlLoop] = result.ErrorMessage;
      }
      else if (result.HasWarning)
      {
        validationResult.Warnings.Add(result.WarningMessage);
      }

      // Validity depends only on errors; warnings never make the result invalid.
      validationResult.IsValid = !validationResult.HasError();

      return validationResult;
    }

    /// <summary>
    /// Raises the order submit request.
    /// </summary>
    private void RaiseOrderSubmitRequest()
    {
      // Does nothing when there are no subscribers; handlers receive this control as the sender
      // and empty event arguments.
      if (this.orderSubmitRequested != null)
      {
        this.orderSubmitRequested(this, new EventArgs());
      }
    }

    /// <summary>
    /// Updates the UI.
    /// </summary>
    /// <param name="marketDataBookObj">The market data book.</param>
    private void UpdateUI(MarketDataBook marketDataBookObj)
    {
      // Calls from a non-UI thread are re-queued asynchronously through uiUpdater, which points
      // back here, so the second call runs on the dispatcher thread and passes this check.
      if (!this.Dispatcher.CheckAccess())
      {
        this.Dispatcher.BeginInvoke(this.uiUpdater, marketDataBookObj);
        return;
      }

      this.referenceMarketRateControl.UpdateUI(marketDataBookObj);
      // The value date goes into the view's ReferenceMarketRateControlObj, the same control that
      // Initalize cached.
      this.orderEntryView.ReferenceMarketRateControlObj.textBlockValueDateValue.Text = marketDataBookObj.DisplayValueDate;
    }

    /// <summary>
    /// Gets the selected order side text.
    /// </summary>
    /// <param name="BuySellToggleButton">The buy sell toggle button.</param>
    private string GetSelectedOrderSideText(FXIToggleButton BuySellToggleButton)
    {
      // Uses the same checked-means-Sell rule as OrderSide, but returns display text for the
      // summary and confirmation templates.
      return BuySellToggleButton.IsChecked == true && BuySellToggleButton.IsChecked.Value ? OrderSidesDisplayNameMap.SELL : OrderSidesDisplayNameMap.BUY;
    }

    #endregion
  }
}

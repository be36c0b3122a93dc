using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;
using BrameVan.Common.RefData;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GridAPI;
using Telerik.Windows;
using Telerik.Windows.Controls;
using BrameVan.Common;
using BrameVan.Portable;
using BrameVan.Common.Data;
using BrameVan.Common.Utils;
using static BrameVan.Common.Utils.ValidationUtils;
using BrameVan.Common.Utils;
using GlobalData = BrameVan.Portable.GlobalData;
using BrameVan;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for BasicOrderInputEntryControl.xaml
    /// </summary>
    public partial class BasicOrderInputEntryControl : UserControl, IOrderInputEntryControl
    {
        /// <summary>
        /// Shared result of the latest validation pass. ValidateControls replaces it with a new
        /// instance each time, and the summary builders, ShowValidationResult and
        /// ValidateInputControls read it afterwards, so any later pass (including the one inside
        /// UpdateOrderSummary) overwrites what an earlier caller saw.
        /// </summary>
        private ValidationResult validationResult = new ValidationResult();
        /// <summary>
        /// Indent placed before each order line produced by the limit and stop summary builders.
        /// </summary>
        private readonly string TAB_SPACE = "\t";
        private readonly string NEW_LINE = Environment.NewLine;

        //the height of the input control when all input elements are expanded
        private readonly double CONTROL_INITIAL_MAX_HEIGHT;
        //current max height of the control. This may change from the default value on dynamic modification in layout
        //(eg:- is display of buy and sell amount disabled)
        private double CONTROL_MAX_HEIGHT;
        //height of the range entry element
        private readonly double ROW_RANGE_ENTRY_HEIGHT ;

        //height of the row containing if done order configuration
        private readonly double IFDONE_CONFIG_ROW_HEIGHT;

        //height of the range entry row when collapsed
        private const int COLLAPSED_ROW_RANGE_ENTRY_HEIGHT = 1;
        //height of the row containing amount entry
        private const double ROW_AMOUNT_ENTRY_HEIGHT = 54.0;

        /// <summary>
        /// Raised from the buy and sell handlers only after ValidateControls records no errors; the
        /// order sizes are reloaded once the subscribers have returned.
        /// </summary>
        public event System.EventHandler OrderSubmitRequested;

        /// <summary>
        /// Raised whenever row heights change (if-done permission, TP/SL switch, show-amount
        /// visibility, if-done layout), so the host can query GetControlHeight again.
        /// </summary>
        public event System.EventHandler LayoutChanged;

        /// <summary>
        /// Brushes for the dealt-currency button: the base pair is applied while the base currency
        /// is dealt and the term pair otherwise. Initialize seeds them from the button and
        /// application resources, and ApplyTheme reloads them from the current theme.
        /// </summary>
        private System.Windows.Media.Brush dealtCcyBaseBackColor;
        private System.Windows.Media.Brush dealtCcyBaseForeColor;
        private System.Windows.Media.Brush dealtCcyTermBackColor;
        private System.Windows.Media.Brush dealtCcyTermForeColor;

        /// <summary>
        /// Reference data set by InitializePostLogin; UpdatePriceEntryControlQuoteConvention does
        /// nothing while it is null.
        /// </summary>
        private FXIRefData fxiRefData;
        /// <summary>
        /// Owning view, which supplies the selected pair, the order type, the view id, the summary
        /// expander and the summary text block. Only the constructor that takes a view sets it.
        /// </summary>
        private OrderEntryView orderEntryView;
        /// <summary>
        /// Taken from the view. Its OMS auto and manual radio buttons decide which expiry types,
        /// start times, show amounts and trigger choices are allowed.
        /// </summary>
        private RefernceMarketRateControl referenceMarketRateControl;
        /// <summary>
        /// Created in Initialize and placed into the price area only while TP/SL entry is enabled;
        /// its price controls feed the same bid and offer handlers as the main ones.
        /// </summary>
        private TPSLOrderConfigurationControl tpSlOrderConfigurationControl;
        /// <summary>
        /// Delegate over UpdateUI, used to re-post a market book to the dispatcher when it arrives
        /// off the UI thread.
        /// </summary>
        private UpdateUIEventHandler uiUpdater;

        /// <summary>
        /// Side the user is working on. It starts as Buy and changes when a price control gets
        /// focus or a buy or sell action runs. GetOrderSide returns it unchanged, so every side
        /// used in validation and summaries comes from this field.
        /// </summary>
        private OrderSides orderSideRequested = OrderSides.Buy;

        /// <summary>
        /// Parsed from the view's pair name in UpdatCcyPairSelected; null until a pair is first
        /// selected.
        /// </summary>
        private CurrencyPair selectedCcyPair;
        /// <summary>
        /// Mirrors the dealt-currency button text and is compared with the base currency to decide
        /// whether the side must be flipped for term-currency dealing.
        /// </summary>
        private string selectedDealtCcy = string.Empty;
        /// <summary>
        /// Set by InitializePostLogin; most option-driven methods read it without a null check.
        /// </summary>
        private Options userOptions;

        /// <summary>
        /// Button styles and brushes cached from the theme; Initialize falls back to the buy
        /// button's own style when the style resources are missing.
        /// </summary>
        private Style buttonHotKeyStyle;
        private Style buttonStyle;
        private Brush buySellButtonHotKeyBackColor;
        private Brush buySellButttonBackColor;

        /// <summary>
        /// Mid rate from the latest book handled by UpdateUI. It stays 0 until then, and
        /// ValidateMaxOrderAmount skips its currency conversion while it is 0.
        /// </summary>
        private decimal midRate = 0;

        /// <summary>
        /// First control that had an error in the last ShowValidationResult; it receives focus when
        /// the alert window closes.
        /// </summary>
        private Control errorControl;

        /// <summary>
        /// Localized section headings for the TP/SL and if-done summaries, each indented by four
        /// spaces. Only the constructor that takes a view sets them, so they are null after the
        /// parameterless one.
        /// </summary>
        private readonly string ID_TPSL_ORDER1_SUMMARY;
        private readonly string ID_TPSL_ORDER2_SUMMARY;
        private readonly string ID_IF_DONE_TP_LIMIT_SUMMARY;
        private readonly string ID_IF_DONE_SL_STOP_SUMMARY;

        private bool ignoreEnterKeyPress = false;

        /// <summary>
        /// Last amounts parsed from the amount and show-amount fields. They are refreshed on focus
        /// loss, on default-size loads and after submission, and only when the text passes
        /// validation.
        /// </summary>
        private Amount buyAmount = null;
        private Amount sellAmount = null;
        private Amount buyShowAmount = null;
        private Amount sellShowAmount = null;

        #region Constructor Functions

        /// <summary>
        /// Parameterless path: it captures the XAML row heights but takes no view, so the view, the
        /// reference rate control and the summary headings stay null.
        /// </summary>
        public BasicOrderInputEntryControl()
        {
            InitializeComponent();

            // The XAML height is read before any code changes it, giving the fully expanded size
            // that DisableUnsupoortedOrderTypes subtracts from.
            this.CONTROL_INITIAL_MAX_HEIGHT = this.CONTROL_MAX_HEIGHT = this.rowOrderInputControl.Height.Value;
            this.ROW_RANGE_ENTRY_HEIGHT = this.rowRangeEntry.Height.Value;
            this.IFDONE_CONFIG_ROW_HEIGHT = this.rowIfDoneOrderInputEntryControl.Height.Value;
            this.Initialize();
        }

        /// <summary>
        /// Runtime path. The view supplies the reference rate control and the summary expander,
        /// whose Expanded event rebuilds the summary because UpdateOrderSummary returns early while
        /// it is collapsed.
        /// </summary>
        public BasicOrderInputEntryControl(OrderEntryView OrderEntryViewObj)
        {
            InitializeComponent();

            this.ID_TPSL_ORDER1_SUMMARY = "    " + MessageDisplayUtils.Instance.GetDisplayText("ID_TPSL_ORDER1_SUMMARY");
            this.ID_TPSL_ORDER2_SUMMARY = "    " + MessageDisplayUtils.Instance.GetDisplayText("ID_TPSL_ORDER2_SUMMARY");
            this.ID_IF_DONE_TP_LIMIT_SUMMARY = "    " + MessageDisplayUtils.Instance.GetDisplayText("ID_IF_DONE_TP_LIMIT_SUMMARY");
            this.ID_IF_DONE_SL_STOP_SUMMARY = "    " + MessageDisplayUtils.Instance.GetDisplayText("ID_IF_DONE_SL_STOP_SUMMARY");

            this.CONTROL_INITIAL_MAX_HEIGHT = this.CONTROL_MAX_HEIGHT = this.rowOrderInputControl.Height.Value;
            this.ROW_RANGE_ENTRY_HEIGHT = this.rowRangeEntry.Height.Value;
            this.IFDONE_CONFIG_ROW_HEIGHT = this.rowIfDoneOrderInputEntryControl.Height.Value;

            this.orderEntryView = OrderEntryViewObj;
            this.referenceMarketRateControl = orderEntryView?.ReferenceMarketRateControlObj;
            if (this.orderEntryView != null)
            {
                this.orderEntryView.expanderOrderSummary.Expanded += OnOrderSummaryExpanded;
            }
            // Initialize runs last because it subscribes to the reference rate control assigned
            // above.
            this.Initialize();
        }
        #endregion

        #region IOrderEntryControl Functions

        /// <summary>
        /// Must run once options and reference data exist. Later calls such as ApplySettings,
        /// LoadOrderSizeControls and ChangeShowAmountVisibility dereference userOptions without a
        /// null check.
        /// </summary>
        public void InitializePostLogin()
        {
            this.userOptions =
                BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

            this.fxiRefData =
                BrameVan.Portable.GlobalData.AppData.FXIRefDataObj as FXIRefData;

            // The number format is applied first, so the price controls and the range box use the
            // current separators before the validity controls load their settings.
            this.UpdateNumberFormat();

            this.orderStartTimeControl.ApplySettings();
            this.orderTIFControl.ApplySettings();
            this.DisableUnsupoortedOrderTypes();

            // Localized upper-case labels replace the XAML text only when the permission asks for
            // buy/sell labels in price controls.
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.DisplayBuySellLabelsInPriceControls)
            {
                this.textBlockBuy.Text = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("BUY_TEXT_UPPER_CASE");
                this.textBlockSell.Text = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("SELL_TEXT_UPPER_CASE");
            }

            this.ChangeShowAmountVisibility();
        }

        /// <summary>
        /// When the user may not place if-done orders, the whole control shrinks by the if-done row
        /// and its separator, and both are collapsed; LayoutChanged is raised in every case.
        /// Example: a 300 pixel control with a 60 pixel if-done row and a 2 pixel separator becomes
        /// 238 pixels, and CONTROL_MAX_HEIGHT follows it.
        /// </summary>
        private void DisableUnsupoortedOrderTypes()
        {
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders)
            {
                this.rowOrderInputControl.Height =
                    new GridLength(CONTROL_INITIAL_MAX_HEIGHT - this.IFDONE_CONFIG_ROW_HEIGHT - this.rowIfDoneSeparator.Height.Value);
                this.CONTROL_MAX_HEIGHT = this.rowOrderInputControl.Height.Value;

                this.rowIfDoneOrderInputEntryControl.Height =
                    this.rowIfDoneSeparator.Height = new GridLength(0);

                this.ifDoneSeparator.Visibility =
                    this.ifDoneOrderControl.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (this.LayoutChanged != null)
            {
                this.LayoutChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Swaps the price area for the TP/SL configuration control and sets the price row to 76
        /// pixels, adding the height difference to CONTROL_MAX_HEIGHT. Example: from a 54 pixel row
        /// the difference is 22, so a 300 pixel control becomes 322.
        /// </summary>
        public void EnableTpSlOrderEntry()
        {
            this.priceEntryContainer.Child = this.tpSlOrderConfigurationControl;

            double height = this.rowPriceEntry.Height.Value;
            double tpslHeight = 2 * 38; // (for stop - (TPSL trigger type))
            // Example: enabling from a 54 pixel row adds 22, and disabling from 76 subtracts the
            // same 22. Repeating either call finds a difference of 0 and leaves the total
            // unchanged.
            double difference = Math.Abs(height - tpslHeight);

            this.rowPriceEntry.Height = new GridLength(tpslHeight);
            this.CONTROL_MAX_HEIGHT += difference;
            this.rowOrderInputControl.Height = new GridLength(this.CONTROL_MAX_HEIGHT);

            //Disable if done orders while TPSL is enabled
            if(BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders)
            {
                ifDoneOrderControl.checkBoxIfDone.IsChecked = false;
                this.rowIfDoneOrderInputEntryControl.Height = this.rowIfDoneSeparator.Height = new GridLength(0);
            }

            //fire the layout changed event
            if (this.LayoutChanged != null)
            {
                this.LayoutChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Reverse of EnableTpSlOrderEntry: the price row returns to ROW_AMOUNT_ENTRY_HEIGHT and
        /// the difference is subtracted. When if-done is permitted, the 2 pixel separator comes
        /// back and OnLayoutChangedInIfDoneOrderControl sizes the if-done row for the current order
        /// type.
        /// </summary>
        public void DisableTpSlOrderEntry()
        {
            //swicth back to basic order control entry
            this.priceEntryContainer.Child = this.basicOrderPriceInputControl;

            double height = this.rowPriceEntry.Height.Value;
            double defaultHeight = ROW_AMOUNT_ENTRY_HEIGHT;
            double difference = Math.Abs(height - defaultHeight);

            this.rowPriceEntry.Height = new GridLength(defaultHeight);
            this.CONTROL_MAX_HEIGHT -= difference;
            this.rowOrderInputControl.Height = new GridLength(this.CONTROL_MAX_HEIGHT);

            //Enable if done order height 
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders)
            {
                this.rowIfDoneSeparator.Height = new GridLength(2);
                OnLayoutChangedInIfDoneOrderControl(this.ifDoneOrderControl, new EventArgs());
            }

            //fire the layout changed event
            if (this.LayoutChanged != null)
            {
                this.LayoutChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Pulls the current book for this view from DataSrcHolder; a missing book leaves every
        /// price untouched. The reference rate control is updated before this control's own prices.
        /// </summary>
        public void HandleMarketBookUpdateAvailable()
        {
            MarketDataBook data = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(this.orderEntryView.ViewId);

            if (data == null)
                return;

            this.referenceMarketRateControl.UpdateUI(data);

            this.UpdateUI(data);
        }

        /// <summary>
        /// Benchmark updates have no effect on this control.
        /// </summary>
        public void HandleBenchMarkUpdateAvailable()
        {
        }

        /// <summary>
        /// The order of steps matters. The pair and its quote convention come first, then the show
        /// size and order sizes (forced to defaults), then the range, which reads the buy amount
        /// just loaded, and last the price and summary refresh.
        /// </summary>
        public void HandleCurrencyPairChange()
        {
            if (string.IsNullOrEmpty(orderEntryView.SelectedCcyPair))
                return;

            this.UpdatCcyPairSelected();

            this.LoadOrderShowSizeControls();
            this.LoadOrderSizeControls(true);

            SetRangeValue();

            this.UpdateControlDataAsync();
        }

        /// <summary>
        /// Reloads expiry choices for the new type, shows or hides the type-specific controls, and
        /// applies OMS-mode restrictions, which can reload the expiry list again. Prices are then
        /// refreshed, and the view's submit button is re-enabled last.
        /// </summary>
        public void HandleOrderTypeSelectionChange()
        {
            this.LoadTimeInForceDropdown(this.orderEntryView.GetSelectedOrderType());
            this.DisplayControlsBasedOnOrderType();
            this.DisplayControlsBasedOnOMSState();
            this.UpdateControlDataAsync();
            this.orderEntryView.buttonSubmitOrder.IsEnabled = true;
        }

        /// <summary>
        /// Clears every price left over from the previous context, then refills from market data:
        /// UpdateControlsBasedOnOrderSide seeds limit and stop prices, and market orders take the
        /// live book through HandleMarketBookUpdateAvailable. It runs synchronously on the caller's
        /// thread and finishes by rebuilding the summary.
        /// </summary>
        private void UpdateControlDataAsync()
        {
            this.priceControlBid.ClearPrice();
            this.priceControlOffer.ClearPrice();

            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders)
            {
                this.ifDoneOrderControl.priceControlTPLimit.ClearPrice();
                this.ifDoneOrderControl.priceControlSLTrigger.ClearPrice();
            }

            if(this.orderEntryView.GetSelectedOrderType() == OrderTypes.TPSLOrderCategory)
            {
                this.tpSlOrderConfigurationControl.priceControlTPLimitBid.ClearPrice();
                this.tpSlOrderConfigurationControl.priceControlTPLimitOffer.ClearPrice();
                this.tpSlOrderConfigurationControl.priceControlTPTriggerBid.ClearPrice();
                this.tpSlOrderConfigurationControl.priceControlTPTriggerOffer.ClearPrice();
            }

            this.UpdateControlsBasedOnOrderSide();
            
            if (this.orderEntryView.GetSelectedOrderType() == OrderTypes.MarketOrder)
            {
                this.HandleMarketBookUpdateAvailable();
            }

            this.UpdateOrderSummary();
        }

        /// <summary>
        /// Public validation entry: it runs the full pass and shows the alert if any error was
        /// recorded. The returned result can carry warnings even when valid, since warnings never
        /// affect IsValid.
        /// </summary>
        public ValidationResult ValidateInputControls()
        {
            this.ValidateControls();

            if (this.validationResult != null && !validationResult.IsValid && validationResult.Errors.Count > 0)
            {
                this.ShowValidationResult();
            }
            return validationResult;
        }

        /// <summary>
        /// Rebuilds the result from scratch and validates the price, then the requested side's
        /// amount and show amount, then start and expiry times. Each validator writes into Errors
        /// keyed by the failing control, so a later check on the same control replaces the earlier
        /// message. IsValid depends only on errors; warnings such as an off-market limit or an
        /// over-limit size leave it true.
        /// </summary>
        private ValidationResult ValidateControls()
        {
            this.validationResult = new ValidationResult();

            this.ValidatePrice();

            FXIComboBox ComboOrderAmount = this.orderSideRequested == OrderSides.Buy ? this.comboBuyAmount : this.comboSellAmount;
            this.ValidateOrderAmount(ComboOrderAmount);
            System.Windows.Controls.TextBox ShowAmountTextBox = this.orderSideRequested == OrderSides.Buy ? this.textBoxBuyShowAmount : this.textBoxSellShowAmount;
            this.ValidateShowAmount(ShowAmountTextBox);
            this.ValidateStartTime();
            this.ValidateEndTime();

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
        /// Reapplies user options. Order sizes return to defaults only when the revert option is
        /// on, the validity controls reload their settings, the GTT expiry is recomputed from the
        /// amount, and the trigger side and show-amount visibility are refreshed.
        /// </summary>
        public void ApplySettings()
        {
            this.LoadOrderSizeControls(userOptions.RevertToDefaultSizeAfterPriceTaking());
            this.orderStartTimeControl.ApplySettings();
            this.orderTIFControl.ApplySettings();
            this.PopulateGTTExpiry();

            this.UpdateOrderSummary();
            this.UpdateTriggerSide();
            this.ChangeShowAmountVisibility();
        }

        /// <summary>
        /// Reformats an amount combo's text for the new number format. When the text cannot be
        /// reformatted, it is replaced by the configured default spot size for the pair, which
        /// needs selectedCcyPair to be set.
        /// </summary>
        private void HandleNumberFormattingChange(FXIComboBox FXIComboBoxObj)
        {
            if (FXIComboBoxObj.EditableTextBox != null)
            {
                string Text = FXIComboBoxObj.EditableTextBox.Text;

                if (FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref Text, false))
                {
                    if (FXIComboBoxObj.EditableTextBox.Text != Text)
                        FXIComboBoxObj.EditableTextBox.Text = Text;
                }
                else
                {
                    string CcyPair = this.selectedCcyPair.ToString();
                    string NewText =
                        userOptions.FXIOptionsObj.GetOrderSize(CcyPair, "SPOT", TradeSide.None, true);

                    FXIComboBoxObj.EditableTextBox.Text = NewText;
                }
            }
        }

        /// <summary>
        /// Same as the combo overload but for a show-amount box: an empty box stays empty, and a
        /// value that cannot be reformatted falls back to the pair's default show size.
        /// </summary>
        private void HandleNumberFormattingChange(FXITextBox FXITextBoxObj)
        {
            if (!string.IsNullOrEmpty(FXITextBoxObj.Text))
            {
                string Text = FXITextBoxObj.Text;

                if (FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref Text, false))
                {
                    if (FXITextBoxObj.Text != Text)
                        FXITextBoxObj.Text = Text;
                }
                else
                {
                    string CcyPair = this.selectedCcyPair.ToString();
                    string NewText =
                        userOptions.FXIOptionsObj.GetDefaultShowSize(CcyPair);

                    FXITextBoxObj.Text = NewText;
                }
            }
        }

        /// <summary>
        /// Separators are switched first so the reformatting below uses the new format; then both
        /// amount combos and both show-amount boxes are reformatted.
        /// </summary>
        public void HandleNumberFormattingChange()
        {
            this.UpdateNumberFormat();

            //UpdateNumberFormat method should be invoked prior to retrieving the text value in textbox
            string strTextboxContent = string.Empty;
            // Reformatting the main show-amount boxes raises their TextChanged handler, which
            // pushes the main show amount into the if-done control. The if-done text is therefore
            // saved here first and handed back to that control at the end.
            if(this.ifDoneOrderControl != null)
            {
                strTextboxContent =
                    this.ifDoneOrderControl.textBoxBuyShowAmount.Text;
            }

            this.HandleNumberFormattingChange(this.comboBuyAmount);
            this.HandleNumberFormattingChange(this.comboSellAmount);
            this.HandleNumberFormattingChange(this.textBoxBuyShowAmount);
            this.HandleNumberFormattingChange(this.textBoxSellShowAmount);
            
            if(this.ifDoneOrderControl != null)
                this.ifDoneOrderControl.HandleNumberFormattingChange(strTextboxContent);
        }

        /// <summary>
        /// Reset restores the default show size and, with defaults forced, both order sizes, then
        /// rebuilds the summary.
        /// </summary>
        public void HandleResetButtonClick()
        {
            this.LoadOrderShowSizeControls();
            this.LoadOrderSizeControlsOnOrderSubmission(true);

            this.UpdateOrderSummary();
        }

        /// <summary>
        /// Returns the dealt-currency button's text, or null when its content is not a string.
        /// </summary>
        public string GetDealtCcy()
        {
            return
                this.buttonDealtCcy.Content as string;
        }

        /// <summary>
        /// Returns the height the host should allow; CalculateControlHeight subtracts whatever
        /// collapsed rows no longer use.
        /// </summary>
        public double GetControlHeight()
        {
            double height =  this.CalculateControlHeight();

            return height;
        }

        /// <summary>
        /// Clears leftover validation marks on the view's pair combo and the reference prices, then
        /// reloads everything for the current pair as a pair change would.
        /// </summary>
        public void LoadUI()
        {
            if (this.orderEntryView != null)
            {
                UIHelpers.ClearValidationError(this.orderEntryView.comboCcyPair);
                UIHelpers.ClearValidationError(this.referenceMarketRateControl.bidPriceControl);
                UIHelpers.ClearValidationError(this.referenceMarketRateControl.offerPriceControl);
            }

            this.HandleCurrencyPairChange();
        }

        /// <summary>
        /// Clears only the reference rates and the main bid and offer; the if-done, stop-limit and
        /// TP/SL prices keep their values.
        /// </summary>
        public void ClearPrices()
        {
            this.referenceMarketRateControl.ClearPrices();
            this.priceControlBid.ClearPrice();
            this.priceControlOffer.ClearPrice();
        }

        /// <summary>
        /// Reapplies theme styles and brushes to the child controls and caches the theme's
        /// dealt-currency brushes and button styles; the dealt-currency colours are then re-applied
        /// for the side currently dealt.
        /// </summary>
        public void ApplyTheme()
        {
            this.referenceMarketRateControl.ApplyTheme();

            this.buttonBuy.Style = Application.Current.Resources["OEButtonStyle"] as Style;
            this.textBlockBuy.Style = Application.Current.Resources["TradeSideTextBlockStyle"] as Style;
            this.priceControlBid.ApplyTheme();
            this.priceControlOffer.ApplyTheme();
            this.buttonSell.Style = Application.Current.Resources["OEButtonStyle"] as Style;
            this.textBlockSell.Style = Application.Current.Resources["TradeSideTextBlockStyle"] as Style;

            this.textBlockShowBuyAmountLabel.Foreground = Application.Current.Resources["oepTextForeColor"] as SolidColorBrush;
            this.textBlockShowSellAmountLabel.Foreground = Application.Current.Resources["oepTextForeColor"] as SolidColorBrush;

            this.checkBoxFullFill.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.checkBoxFullFill.Foreground = Application.Current.Resources["oepTextForeColor"] as SolidColorBrush;
            this.checkBoxFullFill.Style = Application.Current.Resources["FXICheckBoxStyle"] as Style;

            this.buttonDealtCcy.Style = Application.Current.Resources["FXIDealtCcyButtonStyle"] as Style;
            this.buttonDealtCcy.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

            this.textBoxBuyShowAmount.Style = Application.Current.Resources["FXITextBoxStyle"] as Style;
            this.comboBuyAmount.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
            this.comboBuyAmount.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.comboBuyAmount.ItemContainerStyle = Application.Current.Resources["FXComboDealtAmountItemStyle"] as Style;
            this.comboBuyAmount.TextBoxStyle = Application.Current.Resources["Win8ComboTextStyle"] as Style;
            
            this.comboSellAmount.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
            this.comboSellAmount.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.comboSellAmount.ItemContainerStyle = Application.Current.Resources["FXComboDealtAmountItemStyle"] as Style;
            this.comboSellAmount.TextBoxStyle = Application.Current.Resources["Win8ComboTextStyle"] as Style;

            this.textBoxSellShowAmount.Style = Application.Current.Resources["FXITextBoxStyle"] as Style;
            this.numericUpDownRange.Style = Application.Current.Resources["FXIRadNumericUpDownStyle"] as Style;

            this.textBlockTrigger.Foreground = Application.Current.Resources["oepTextForeColor"] as SolidColorBrush;
            this.textBlockRange.Foreground = Application.Current.Resources["oepTextForeColor"] as SolidColorBrush;

            this.comboTriggerTypes.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            this.comboTriggerTypes.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

            this.separator1.ApplyTheme();

            this.orderStartTimeControl.ApplyTheme();

            this.ifDoneSeparator.ApplyTheme();
            this.ifDoneOrderControl.ApplyTheme();

            this.separator3.ApplyTheme();

            this.orderTIFControl.ApplyTheme();

            //Theme variables
            this.dealtCcyBaseBackColor = Application.Current.Resources["FXIDealtCcyButtonBackColor"] as SolidColorBrush;
            this.dealtCcyBaseForeColor = Application.Current.Resources["FXIDealtCcyButtonForeColor"] as SolidColorBrush;
            this.dealtCcyTermBackColor = Application.Current.Resources["dcbTermCcyBackground"] as SolidColorBrush;
            this.dealtCcyTermForeColor = Application.Current.Resources["dcbTermCcyForeground"] as SolidColorBrush;

            // The lookup reads selectedCcyPair, which is null before any pair is selected. Any
            // exception here is swallowed, and the button keeps its current colours until the next
            // dealt-currency change.
            try
            {
                string dealtCcy = this.buttonDealtCcy.Content as string;
                bool baseCcySelected = true;
                if (this.selectedCcyPair.BaseCurrency != dealtCcy)
                {
                    baseCcySelected = false;
                }

                this.SetDealtCcyColor(baseCcySelected);
            }
            catch { }

            this.buttonStyle = Application.Current.Resources["OEButtonStyle"] as Style;
            this.buttonHotKeyStyle = Application.Current.Resources["OEBuySellButtonStyle"] as Style;
            this.buySellButtonHotKeyBackColor = Application.Current.Resources["oepBuySellSelectedButtonBackground"] as Brush;
            this.buySellButttonBackColor = Application.Current.Resources["FXIButtonBackColor"] as Brush;

            this.tpSlOrderConfigurationControl.ApplyTheme();
            this.priceControlStopLimit.ApplyTheme();
        }

        public void UpdateOrderRequestParameters()
        {
        }

        /// <summary>
        /// Reloads order sizes according to the revert option and clears the overridden flags, so
        /// later market updates may again write into the bid, offer, stop-limit and if-done prices.
        /// </summary>
        public void ResetAfterOrderSubmission()
        {
            this.LoadOrderSizeControlsOnOrderSubmission(userOptions.RevertToDefaultSizeAfterPriceTaking());

            //reset the price override property of price controls after order 
            this.priceControlBid.PriceOverriden = false;
            this.priceControlOffer.PriceOverriden = false;

            this.ifDoneOrderControl.ResetAfterOrderSubmission();

            priceControlStopLimit.PriceOverriden = false;
        }

        /// <summary>
        /// Builds the confirmation text through ConfirmationOrderSummary rather than the summary
        /// builders below, so it is produced whatever the last validation found. The side passed on
        /// is the side in dealt currency, while TP/SL prices are read with the base-currency side.
        /// </summary>
        public string GetOrderConfirmationMessage()
        {
            StringBuilder OrderDetails = new StringBuilder();

            OrderTypes OrderType = this.orderEntryView.GetSelectedOrderType();
            string CcyPairName = this.orderEntryView.SelectedCcyPair;
            string DealtCcy = this.buttonDealtCcy.Content.ToString();
            OrderSides OrderSide = this.GetOrderSideInDealtCcy();
            OrderSides OrderSideInBaseCcy = this.GetOrderSide();
            string OrderAmount = this.GetOrderAmount();
            string PriceStr = this.GetFormattedPrice();
            string LmtPriceStr = this.priceControlStopLimit.GetFormattedPrice();
            string TriggerStr = this.comboTriggerTypes.SelectedItem.ToString();
            TradeSide TradeSide = this.GetTradeSide();

            if (OrderType == OrderTypes.LimitOrder)
            {
                OrderDetails.Append(ConfirmationOrderSummary.GetLimitOrderSummary(OrderSide, OrderAmount, DealtCcy, PriceStr));
            }
            else if (OrderType == OrderTypes.MarketOrder)
            {
                // A market order is confirmed with the limit wording and whatever the requested
                // side's price control currently shows.
                OrderDetails.Append(ConfirmationOrderSummary.GetLimitOrderSummary(OrderSide, OrderAmount, DealtCcy, PriceStr));
            }
            else if (OrderType == OrderTypes.StopOrder)
            {
                OrderDetails.Append(ConfirmationOrderSummary.GetStopOrderSummary(TradeSide, OrderSide, OrderAmount, DealtCcy, PriceStr, TriggerStr));
            }
            else if (OrderType == OrderTypes.StopLimitOrder)
            {
                OrderDetails.Append(ConfirmationOrderSummary.GetStopLimitOrderSummary(TradeSide, OrderSide, OrderAmount, DealtCcy, PriceStr, LmtPriceStr, TriggerStr));
            }
            else if (OrderType == OrderTypes.TPSLOrderCategory)
            {
                // Both TP/SL legs use the same amount; their prices come from the TP/SL control
                // for the base-currency side and are formatted with the pair's convention.
                string limitPriceStr = FormatterBase.Instance.GetFormattedPrice(this.tpSlOrderConfigurationControl.GetLimitPrice(OrderSideInBaseCcy), CcyPairName, true);
                string stopPriceStr = FormatterBase.Instance.GetFormattedPrice(this.tpSlOrderConfigurationControl.GetStopPrice(OrderSideInBaseCcy), CcyPairName, true);

                OrderDetails.Append(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_TPSL_ORDER1_SUMMARY"));
                OrderDetails.AppendLine();
                OrderDetails.Append("\t" + ConfirmationOrderSummary.GetLimitOrderSummary(OrderSide, OrderAmount, DealtCcy, limitPriceStr));

                OrderDetails.AppendLine();
                OrderDetails.Append(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_TPSL_ORDER2_SUMMARY"));
                OrderDetails.AppendLine();
                OrderDetails.Append("\t" + ConfirmationOrderSummary.GetStopOrderSummary(TradeSide, OrderSide, OrderAmount, DealtCcy, stopPriceStr, TriggerStr));
            }

            OrderSides ifdoneOrderSide = OrderSides.Buy;
            string ifdoneLimitPrice, ifdoneTrigger;
            TradeSide ifdoneTradeSide; 

            // If-done legs take the opposite side of the main order. Example: a Buy main order
            // produces a Sell take-profit at the TP price and a Sell stop at the SL trigger, both
            // for the main order's amount.
            if (this.ifDoneOrderControl.checkBoxIfDone.IsChecked ?? false )
            {
                ifdoneOrderSide = (OrderSide == OrderSides.Buy) ? OrderSides.Sell : OrderSides.Buy;

                if((this.ifDoneOrderControl.checkBoxTPLimit.IsChecked ?? false))
                {
                    ifdoneLimitPrice = this.ifDoneOrderControl.priceControlTPLimit.GetFormattedPrice();

                    OrderDetails.AppendLine();
                    OrderDetails.Append(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_IF_DONE_TP_LIMIT_SUMMARY"));
                    OrderDetails.AppendLine();
                    OrderDetails.Append("\t" + ConfirmationOrderSummary.GetLimitOrderSummary(ifdoneOrderSide, OrderAmount, DealtCcy, ifdoneLimitPrice));
                }

                if ((this.ifDoneOrderControl.checkBoxSLTrigger.IsChecked ?? false))
                {
                    // The stop leg's trade side is flipped separately from its order side: the
                    // trade side follows the requested side, while the order side follows the
                    // dealt currency.
                    ifdoneTradeSide = (TradeSide == TradeSide.Buy) ? TradeSide.Sell : TradeSide.Buy;
                    ifdoneLimitPrice = this.ifDoneOrderControl.priceControlSLTrigger.GetFormattedPrice();
                    ifdoneTrigger = this.ifDoneOrderControl.comboTriggerTypes.SelectedItem.ToString();

                    OrderDetails.AppendLine();
                    OrderDetails.Append(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_IF_DONE_SL_STOP_SUMMARY"));
                    OrderDetails.AppendLine();
                    OrderDetails.Append("\t" + ConfirmationOrderSummary.GetStopOrderSummary(ifdoneTradeSide, ifdoneOrderSide, OrderAmount, DealtCcy, ifdoneLimitPrice, ifdoneTrigger));
                }
            }

            return OrderDetails.ToString();
        }

        /// <summary>
        /// Keypad Left focuses the bid price and Right the offer price; any other command does
        /// nothing.
        /// </summary>
        public void HandleKeyPadCommand(KeypadCommands KeypadCommand)
        {
            OrderTypes OrderType = this.orderEntryView.GetSelectedOrderType();

            // The bid and offer shortcuts do not move focus into the price controls for market
            // orders, where those controls are disabled.
            if (KeypadCommand == KeypadCommands.Left && OrderType != OrderTypes.MarketOrder)
            {
                this.priceControlBid.SetFocus();
            }
            if (KeypadCommand == KeypadCommands.Right && OrderType != OrderTypes.MarketOrder)
            {
                this.priceControlOffer.SetFocus();
            }
        }

        #endregion

        #region Event Handlers


        #region Order Entry Events

        /// <summary>
        /// Buy becomes the requested side before validation, so validation reads the buy amount,
        /// bid price and buy show amount. On errors the alert is shown and nothing is submitted.
        /// Otherwise subscribers receive OrderSubmitRequested, both sizes are reloaded (reverted to
        /// defaults only if the option says so), and the bid's override flag is cleared.
        /// </summary>
        private void OnBuyButtonClick(object sender, RoutedEventArgs e)
        {
            this.orderSideRequested = OrderSides.Buy;

            this.ValidateControls();

            if (this.validationResult != null && !validationResult.IsValid && validationResult.Errors.Count > 0)
            {
                this.ShowValidationResult();
                return;
            }

            if (this.OrderSubmitRequested != null)
            {
                this.OrderSubmitRequested(this, new EventArgs());
            }

            this.LoadOrderSizeControlsOnOrderSubmission(userOptions.RevertToDefaultSizeAfterPriceTaking());
            this.priceControlBid.PriceOverriden = false;
        }

        /// <summary>
        /// Mirror of OnBuyButtonClick for Sell: it reads the sell amount, offer price and sell show
        /// amount, and clears the offer's override flag.
        /// </summary>
        private void OnSellButtonClick(object sender, RoutedEventArgs e)
        {
            this.orderSideRequested = OrderSides.Sell;

            this.ValidateControls();

            if (this.validationResult != null && !validationResult.IsValid && validationResult.Errors.Count > 0)
            {
                this.ShowValidationResult();
                return;
            }

            if (this.OrderSubmitRequested != null)
            {
                this.OrderSubmitRequested(this, new EventArgs());
            }

            this.LoadOrderSizeControlsOnOrderSubmission(userOptions.RevertToDefaultSizeAfterPriceTaking());
            this.priceControlOffer.PriceOverriden = false;
        }

        /// <summary>
        /// After the dealt currency flips, the if-done trigger side is recomputed, since it depends
        /// on both the side and the dealt currency.
        /// </summary>
        private void OnDealtCcyClick(object sender, RoutedEventArgs e)
        {
            this.ToggleDealtCcy();

            this.UpdateIfDoneOrderTriggerSide();
            this.UpdateOrderSummary();
        }

        /// <summary>
        /// Runs after layout, when the range column's ActualWidth is known.
        /// </summary>
        private void OnBasicOrderInputEntryControlLoaded(object sender, RoutedEventArgs e)
        {
            this.SetTextBoxWidth();
        }

        /// <summary>
        /// End of day and good-till-cancel carry no time to compare, so only the other expiry types
        /// are checked again. Errors land in validationResult, but no alert is shown here.
        /// </summary>
        private void OnExpiryTimeParamsChanged(OrderExpiryTimeChangedEventArgs ExpiryTimeChangedEventArgs)
        {
            // Need to validate beacuse there could be a mismatch between start time and expiry time
            if(ExpiryTimeChangedEventArgs.OrderExpiryType != OrderExpiryTypes.EndOfDay &&
                ExpiryTimeChangedEventArgs.OrderExpiryType != OrderExpiryTypes.GoodTillCancel)
            {
                this.ValidateTimeControls();
            }

            this.UpdateOrderSummary();
        }

        /// <summary>
        /// Only start types other than StartNow carry a time; as with expiry, errors are recorded
        /// but not displayed.
        /// </summary>
        private void OnStartTimeParamsChanged(OrderStartTimeChangedEventArgs StartTimeChangedEventArgs)
        {
            // Need to validate beacuse there could be a mismatch between start time and expiry time
            if(StartTimeChangedEventArgs.OrderStartType != OrderStartTypes.StartNow)
            {
                this.ValidateTimeControls();
            }

            this.UpdateOrderSummary();
        }

        /// <summary>
        /// Validates a show-amount box and, where the text qualifies, inserts thousand separators;
        /// the result is then mirrored into the if-done control and the summary is rebuilt. Empty
        /// and zero text pass ValidateShowAmount, and other invalid text adds an error entry.
        /// </summary>
        private void OnBuySellShowAmountChanged(object sender, TextChangedEventArgs e)
        {
            FXITextBox ShowAmountTextBox = e.OriginalSource as FXITextBox;

            string shownAmount = ShowAmountTextBox.Text;
            if(!string.IsNullOrWhiteSpace(shownAmount))
            {   
                if(ValidateShowAmount(ShowAmountTextBox)
                    && ESPDealingUtils.ShouldAddThousandSeparator(shownAmount))
                {
                    shownAmount = FormatterBase.Instance.AddThousandSeparator(shownAmount);
                    if(shownAmount != ShowAmountTextBox.Text)
                    {
                        // Setting Text raises TextChanged again, so the handler is detached around
                        // the write to avoid running itself. A caret at the end of the old text is
                        // moved to one past the new text's length; any other caret index is kept.
                        ShowAmountTextBox.TextChanged -= OnBuySellShowAmountChanged;
                        int caretIndex = ShowAmountTextBox.CaretIndex;
                        caretIndex = caretIndex == ShowAmountTextBox.Text.Length ? shownAmount.Length + 1 : caretIndex;
                        ShowAmountTextBox.Text = shownAmount;
                        ShowAmountTextBox.CaretIndex = caretIndex;
                        ShowAmountTextBox.TextChanged += OnBuySellShowAmountChanged;
                    }
                }
                
            }
            
            this.ifDoneOrderControl.UpdateShowAmount(ShowAmountTextBox.Text);
            
            this.UpdateOrderSummary();
        }

        /// <summary>
        /// Same formatting for the amount combos: the text is checked with InputValidator for the
        /// current pair and, when it qualifies, separators are inserted with the handler detached
        /// during the write. The summary and the GTT expiry then follow the new amount.
        /// </summary>
        private void OnBuySellAmountChanged(object sender, TextChangedEventArgs e)
        {
            FXIComboBox OrderAmount = sender as FXIComboBox;

            string shownAmount = OrderAmount.EditableTextBox.Text;
            

            string amountText = shownAmount;
            string error = string.Empty;
            bool valid = InputValidator.ValidateAmount(ref amountText, false, this.orderEntryView.SelectedCcyPair, out error);

            if (valid && ESPDealingUtils.ShouldAddThousandSeparator(shownAmount))
            {
                shownAmount = FormatterBase.Instance.AddThousandSeparator(shownAmount);
                if (shownAmount != OrderAmount.EditableTextBox.Text)
                {
                    OrderAmount.TextChanged -= OnBuySellAmountChanged;
                    int caretIndex = OrderAmount.EditableTextBox.CaretIndex;
                    caretIndex = caretIndex == OrderAmount.EditableTextBox.Text.Length ? shownAmount.Length + 1 : caretIndex;
                    OrderAmount.EditableTextBox.Text = shownAmount;
                    OrderAmount.EditableTextBox.CaretIndex = caretIndex;
                    OrderAmount.TextChanged += OnBuySellAmountChanged;
                }
            }
                

            this.UpdateOrderSummary();
            this.PopulateGTTExpiry();
        }

        /// <summary>
        /// Picking a preset sell size rebuilds the summary and the GTT expiry, which depends on the
        /// amount.
        /// </summary>
        private void OnSellAmountSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateOrderSummary();
            this.PopulateGTTExpiry();
        }

        /// <summary>
        /// Buy-side counterpart of OnSellAmountSelectionChanged.
        /// </summary>
        private void OnBuyAmountSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateOrderSummary();
            this.PopulateGTTExpiry();
        }

        /// <summary>
        /// On leaving the field, valid text is written back in the form
        /// InputValidator.ValidateAmount leaves it in (it takes the text by reference) and parsed
        /// into sellShowAmount. Empty or invalid text stays as typed, and the cached amount is
        /// kept.
        /// </summary>
        private void OnSellShowAmountLostFocus(object sender, RoutedEventArgs e)
        {
            string tempText = this.textBoxSellShowAmount.Text;

            if (this.GetValidatedAmount(ref tempText))
            {
                this.textBoxSellShowAmount.Text = tempText;
                this.sellShowAmount = new Amount(tempText, false);
            }
        }

        /// <summary>
        /// As for the show amount, but for the sell order amount; a new valid amount also
        /// recomputes the GTT expiry.
        /// </summary>
        private void OnSellAmountLostFocus(object sender, RoutedEventArgs e)
        {
            string tempText = this.comboSellAmount.EditableTextBox.Text;

            if (this.GetValidatedAmount(ref tempText))
            {
                this.comboSellAmount.EditableTextBox.Text = tempText;
                this.sellAmount = new Amount(tempText, false);
                this.PopulateGTTExpiry();
            }
        }

        /// <summary>
        /// Buy-side counterpart of OnSellShowAmountLostFocus.
        /// </summary>
        private void OnBuyShowAmountLostFocus(object sender, RoutedEventArgs e)
        {
            string tempText = this.textBoxBuyShowAmount.Text;

            if (this.GetValidatedAmount(ref tempText))
            {
                this.textBoxBuyShowAmount.Text = tempText;
                this.buyShowAmount = new Amount(tempText, false);
            }
        }

        /// <summary>
        /// Buy-side counterpart of OnSellAmountLostFocus.
        /// </summary>
        private void OnBuyAmountLostFocus(object sender, RoutedEventArgs e)
        {
            string tempText = this.comboBuyAmount.EditableTextBox.Text;

            if (this.GetValidatedAmount(ref tempText))
            {
                this.comboBuyAmount.EditableTextBox.Text = tempText;
                this.buyAmount = new Amount(tempText, false);
                this.PopulateGTTExpiry();
            }
        }

        private void OnTriggerTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateOrderSummary();
        }

        /// <summary>
        /// UpdateOrderSummary skips all work while the summary is collapsed, so the text is rebuilt
        /// when it opens.
        /// </summary>
        private void OnOrderSummaryExpanded(object sender, RadRoutedEventArgs e)
        {
            this.UpdateOrderSummary();
        }

        /// <summary>
        /// Clearing the range box leaves no value; it is reset to 0, and the summary is not rebuilt
        /// in this call.
        /// </summary>
        private void OnUpDownRangeValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            if (!this.numericUpDownRange.Value.HasValue)
            {
                this.numericUpDownRange.Value = 0;
                return;
            }

            this.UpdateOrderSummary();
        }

        /// <summary>
        /// A change of time in force may select GTT, whose time is derived from the amount.
        /// </summary>
        private void OnTimeInForceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.PopulateGTTExpiry();
        }

        /// <summary>
        /// Both OMS modes go through DisplayControlsBasedOnOMSState, which reads the radio buttons
        /// itself.
        /// </summary>
        private void OnOMSManualClicked(object sender, RoutedEventArgs e)
        {
            this.DisplayControlsBasedOnOMSState();
        }

        private void OnOMSAutoClicked(object sender, RoutedEventArgs e)
        {
            this.DisplayControlsBasedOnOMSState();
        }
        #endregion

        #region Price Entry Control Events

        /// <summary>
        /// Only the requested side's changes propagate. A bid change while Buy is active is copied
        /// into the if-done control and, for stop-limit orders, into the stop-limit price. The
        /// TP/SL price controls are wired here too, but the copy always reads the main bid control.
        /// </summary>
        private void OnBidPriceChanged(object sender, EventArgs e)
        {
            if (this.orderSideRequested == OrderSides.Buy)
            {
                this.ifDoneOrderControl.UpdatePrice(this.priceControlBid.GetFormattedPrice());

                if (this.orderEntryView.GetSelectedOrderType() == OrderTypes.StopLimitOrder)
                    this.UpdateStopLimitPrice();
            }

            //no need to update order summary while market order is selected since order summary
            //will be udpated anyhow while recieving amt/bidmove update availability
            if (this.orderSideRequested == OrderSides.Buy && 
                this.orderEntryView.GetSelectedOrderType() != OrderTypes.MarketOrder)
                this.UpdateOrderSummary();
        }

        /// <summary>
        /// Sell-side counterpart of OnBidPriceChanged, reading the offer control.
        /// </summary>
        private void OnOfferPriceChanged(object sender, EventArgs e)
        {
            if (this.orderSideRequested == OrderSides.Sell)
            {
                this.ifDoneOrderControl.UpdatePrice(this.priceControlOffer.GetFormattedPrice());

                if (this.orderEntryView.GetSelectedOrderType() == OrderTypes.StopLimitOrder)
                    this.UpdateStopLimitPrice();
            }

            //no need to update order summary while market order is selected since order summary
            //will be udpated anyhow while recieving amt/bidmove update availability
            if (this.orderSideRequested == OrderSides.Sell &&
                this.orderEntryView.GetSelectedOrderType() != OrderTypes.MarketOrder)
                this.UpdateOrderSummary();
        }

        private void OnStopLimitPriceChanged(object sender, EventArgs e)
        {
            this.UpdateOrderSummary();
        }

        /// <summary>
        /// Focusing a price control chooses the side. Entering the offer makes Sell the requested
        /// side, which swaps the enabled amount and show-amount fields, reloads prices for that
        /// side, recomputes the GTT expiry and rebuilds the summary.
        /// </summary>
        private void OnOfferPriceControlGotFocus(object sender, RoutedEventArgs e)
        {
            this.orderSideRequested = OrderSides.Sell;

            this.UpdateControlsBasedOnOrderSide();
            this.PopulateGTTExpiry();
            this.UpdateOrderSummary();
        }

        /// <summary>
        /// Buy counterpart of OnOfferPriceControlGotFocus.
        /// </summary>
        private void OnBidPriceControlGotFocus(object sender, RoutedEventArgs e)
        {
            this.orderSideRequested = OrderSides.Buy;

            this.UpdateControlsBasedOnOrderSide();
            this.PopulateGTTExpiry();
            this.UpdateOrderSummary();
        }

        /// <summary>
        /// Focus loss on either price control has no effect.
        /// </summary>
        private void OnOfferPriceControlLostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void OnBidPriceControlLostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Enter in the bid price control submits as Buy, the same as clicking the buy button.
        /// </summary>
        private void OnBidControlEnterKeyPressed(object sender, EventArgs e)
        {
            this.OnBuyButtonClick(this.buttonBuy, new RoutedEventArgs());
        }

        private void OnOfferControlEnterKeyPressed(object sender, EventArgs e)
        {
            this.OnSellButtonClick(this.buttonSell, new RoutedEventArgs());
        }

        /// <summary>
        /// Return in the sell amount or sell show amount submits as Sell; auto-repeated key presses
        /// are ignored, so holding the key submits once.
        /// </summary>
        private void OnOfferControlPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return && !e.IsRepeat)
            {
                this.OnSellButtonClick(sender, e);
            }
        }

        /// <summary>
        /// Return in the buy amount or buy show amount submits as Buy; auto-repeat is ignored.
        /// </summary>
        private void OnBidControlPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return && !e.IsRepeat)
            {
                this.OnBuyButtonClick(sender, e);
            }
        }

        /// <summary>
        /// Enter in a TP/SL price control submits for the side of the control that raised it.
        /// </summary>
        private void OnTPSLOfferPriceControlEnterKeyPressed(object sender, EventArgs e)
        {
            this.OnSellButtonClick(this.buttonSell, new RoutedEventArgs());
        }

        private void OnTPSLBidPriceControlEnterKeyPressed(object sender, EventArgs e)
        {
            this.OnBuyButtonClick(this.buttonBuy, new RoutedEventArgs());
        }

        /// <summary>
        /// Return in the if-done show-amount box submits for the requested side through
        /// OnPriceControlEnterKeyPressed.
        /// </summary>
        private void OnIfDoneControlPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return && !e.IsRepeat)
            {
                OnPriceControlEnterKeyPressed(sender, e);
            }
        }

        /// <summary>
        /// Shared submit for price controls that belong to no single side (the if-done prices and
        /// the stop-limit price); it submits for the side currently requested.
        /// </summary>
        private void OnPriceControlEnterKeyPressed(object sender, EventArgs e)
        {
            //No need to submit order while order type is Market order
            if (this.orderEntryView.GetSelectedOrderType() == OrderTypes.MarketOrder)
            {
                return;
            }

            if (orderSideRequested == OrderSides.Buy)
            {
                this.OnBuyButtonClick(this.buttonBuy, new RoutedEventArgs());
            }
            else if (orderSideRequested == OrderSides.Sell)
            {
                this.OnSellButtonClick(this.buttonBuy, new RoutedEventArgs());
            }
        }
        #endregion

        #region IF DONE Order Entry Events

        /// <summary>
        /// Fills the if-done prices from the main price once the if-done price control has loaded,
        /// but only when if-done orders are permitted.
        /// </summary>
        private void OnIfDonePriceControlLoadedEx(object sender, EventArgs e)
        {
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders)
                return;

            this.UpdateIfDonePriceControls();
        }

        /// <summary>
        /// If either if-done price is still zero, the requested side's main price is passed to the
        /// if-done control; when both already hold prices nothing is sent.
        /// </summary>
        private void UpdateIfDonePriceControls()
        {
            if(this.ifDoneOrderControl.priceControlTPLimit.GetPrice() == 0
                || this.ifDoneOrderControl.priceControlSLTrigger.GetPrice() == 0)
            {
                if (this.orderSideRequested == OrderSides.Buy)
                {
                    this.ifDoneOrderControl.UpdatePrice(this.priceControlBid.GetFormattedPrice());
                }
                else
                {
                    this.ifDoneOrderControl.UpdatePrice(this.priceControlOffer.GetFormattedPrice());
                }
            }
        }

        /// <summary>
        /// Ticking take-profit seeds missing if-done prices and copies the requested side's show
        /// amount into the if-done control. Unchecking it, or lacking the permission, does nothing.
        /// </summary>
        private void OnIfDoneTPLimitCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders
                || this.ifDoneOrderControl.checkBoxTPLimit.IsChecked == false)
                return;

            this.UpdateIfDonePriceControls();

            this.ifDoneOrderControl.UpdateShowAmount(this.orderSideRequested == OrderSides.Buy ? 
                this.textBoxBuyShowAmount.Text : this.textBoxSellShowAmount.Text);
        }

        private void OnIfDoneOrderControlOrderParameterChanged(object sender, EventArgs e)
        {
            this.UpdateOrderSummary();
        }

        /// <summary>
        /// Ticking stop-loss seeds missing prices and passes the requested side to the if-done
        /// control's trigger update.
        /// </summary>
        private void OnIfDoneSLTriggerCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders
                || this.ifDoneOrderControl.checkBoxSLTrigger.IsChecked == false)
                return;

            this.UpdateIfDonePriceControls();

            this.ifDoneOrderControl.UpdateTrigger(this.orderSideRequested);
        }
        #endregion
        #endregion

        #region Private Functions

        /// <summary>
        /// One-time setup shared by both constructors. It caches theme defaults, configures the
        /// range box, loads dropdowns, subscribes to the child controls, and creates the TP/SL
        /// control that EnableTpSlOrderEntry swaps in later.
        /// </summary>
        private void Initialize()
        {
            //Declare delegates
            uiUpdater = new UpdateUIEventHandler(this.UpdateUI);

            //Initialize Theme variables to the default values (from the custom control template resources)
            this.dealtCcyBaseBackColor = this.buttonDealtCcy.Background;
            this.dealtCcyBaseForeColor = this.buttonDealtCcy.Foreground;

            // The finally block runs even if the resource lookup throws, so both term brushes end
            // up non-null, falling back to fixed colours; an exception would still propagate to
            // the constructor.
            try
            {
                this.dealtCcyTermBackColor = Application.Current.Resources["dcbTermCcyBackground"] as SolidColorBrush;
                this.dealtCcyTermForeColor = Application.Current.Resources["dcbTermCcyForeground"] as SolidColorBrush;
            }
            finally
            {
                if (this.dealtCcyTermBackColor == null)
                    this.dealtCcyTermBackColor = new SolidColorBrush(Color.FromArgb(255, 251, 225, 137));
                if (this.dealtCcyTermForeColor == null)
                    this.dealtCcyTermForeColor = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            }

            // Same pattern: a missing hot-key or normal button style falls back to the buy
            // button's current style.
            try
            {
                this.buttonStyle = Application.Current.Resources["OEButtonStyle"] as Style;
                this.buttonHotKeyStyle = Application.Current.Resources["OEBuySellButtonStyle"] as Style;
            }
            finally
            {
                if (this.buttonStyle == null)
                    this.buttonStyle = this.buttonBuy.Style;

                if (this.buttonHotKeyStyle == null)
                    this.buttonHotKeyStyle = this.buttonBuy.Style;
            }

            // The range accepts non-negative values with one decimal place and steps by 0.1.
            this.numericUpDownRange.Minimum = 0;
            this.numericUpDownRange.NumberDecimalDigits = 1;
            this.numericUpDownRange.SmallChange = 0.1;

            //Register for control events
            this.buttonDealtCcy.Click += new RoutedEventHandler(OnDealtCcyClick);
            this.buttonBuy.Click += new RoutedEventHandler(OnBuyButtonClick);
            this.buttonSell.Click += new RoutedEventHandler(OnSellButtonClick);

            this.numericUpDownRange.ValueChanged += new EventHandler<RadRangeBaseValueChangedEventArgs>(OnUpDownRangeValueChanged);
            this.Loaded += new RoutedEventHandler(OnBasicOrderInputEntryControlLoaded);
            this.comboTriggerTypes.SelectionChanged += new SelectionChangedEventHandler(OnTriggerTypeSelectionChanged);
            // Both amount combos share one TextChanged handler, which finds its combo through
            // sender; the show-amount boxes share one that uses OriginalSource.
            this.comboBuyAmount.TextChanged += OnBuySellAmountChanged;
            this.comboSellAmount.TextChanged += OnBuySellAmountChanged;
            this.comboBuyAmount.SelectionChanged += OnBuyAmountSelectionChanged;
            this.comboSellAmount.SelectionChanged += OnSellAmountSelectionChanged;
            this.textBoxBuyShowAmount.TextChanged += OnBuySellShowAmountChanged;
            this.textBoxSellShowAmount.TextChanged += OnBuySellShowAmountChanged;

            this.comboBuyAmount.LostFocus += OnBuyAmountLostFocus;
            this.textBoxBuyShowAmount.LostFocus += OnBuyShowAmountLostFocus;
            this.comboSellAmount.LostFocus += OnSellAmountLostFocus;
            this.textBoxSellShowAmount.LostFocus += OnSellShowAmountLostFocus;

            //load validity controls
            this.LoadOrderStartTimeControl();
            this.LoadOrderTIFControl();

            //load the trigger side dropdown
            this.LoadTriggerSideDropdown(this.comboTriggerTypes);

            //range and trigger controls are disabled initially
            this.EnableRangeAndTriggerControls(false);

            this.orderStartTimeControl.StartTimeParamsChanged += OnStartTimeParamsChanged;
            this.orderTIFControl.ExpiryTimeParamsChanged += OnExpiryTimeParamsChanged;
            this.orderTIFControl.comboTimeInForce.SelectionChanged += OnTimeInForceSelectionChanged;

            this.priceControlBid.GotFocus += new RoutedEventHandler(OnBidPriceControlGotFocus);
            this.priceControlOffer.GotFocus += new RoutedEventHandler(OnOfferPriceControlGotFocus);
            this.priceControlBid.PriceChanged += OnBidPriceChanged;
            this.priceControlOffer.PriceChanged += OnOfferPriceChanged;
            this.priceControlBid.MaxCharsEntered += new EventHandler(OnBidPriceControlMaxCharsEntered);
            this.priceControlOffer.MaxCharsEntered += new EventHandler(OnOfferPriceControlMaxCharsEntered);
            this.priceControlStopLimit.PriceChanged += OnStopLimitPriceChanged;
            this.priceControlBid.LostFocus += new RoutedEventHandler(OnBidPriceControlLostFocus);
            this.priceControlOffer.LostFocus += new RoutedEventHandler(OnOfferPriceControlLostFocus);

            this.ifDoneOrderControl.LayoutChanged += OnLayoutChangedInIfDoneOrderControl;
            this.ifDoneOrderControl.checkBoxSLTrigger.Checked += OnIfDoneSLTriggerCheckBoxChecked;
            this.ifDoneOrderControl.checkBoxTPLimit.Checked += OnIfDoneTPLimitCheckBoxChecked;
            this.ifDoneOrderControl.OrderParameterChanged += OnIfDoneOrderControlOrderParameterChanged;

            this.LoadTriggerSideDropdown(this.ifDoneOrderControl.comboTriggerTypes);

            // The TP/SL control is created in code rather than XAML. Its focus and Enter events
            // reuse the main handlers, so focusing its bid or offer also sets the requested side.
            this.tpSlOrderConfigurationControl = new TPSLOrderConfigurationControl();
            this.tpSlOrderConfigurationControl.BidPriceControlGotFocus += OnBidPriceControlGotFocus;
            this.tpSlOrderConfigurationControl.OfferPriceControlGotFocus += OnOfferPriceControlGotFocus;
            this.tpSlOrderConfigurationControl.BidPriceControlEnterKeyPressed += OnTPSLBidPriceControlEnterKeyPressed;
            this.tpSlOrderConfigurationControl.OfferPriceControlEnterKeyPressed += OnTPSLOfferPriceControlEnterKeyPressed;

            this.tpSlOrderConfigurationControl.priceControlTPLimitBid.PriceChanged += OnBidPriceChanged;
            this.tpSlOrderConfigurationControl.priceControlTPLimitOffer.PriceChanged += OnOfferPriceChanged;
            this.tpSlOrderConfigurationControl.priceControlTPTriggerBid.PriceChanged += OnBidPriceChanged;
            this.tpSlOrderConfigurationControl.priceControlTPTriggerOffer.PriceChanged += OnOfferPriceChanged;
            this.tpSlOrderConfigurationControl.priceControlTPTriggerBid.MaxCharsEntered += OnBidPriceControlMaxCharsEntered;
            this.tpSlOrderConfigurationControl.priceControlTPTriggerOffer.MaxCharsEntered += OnOfferPriceControlMaxCharsEntered;

            // The parameterless constructor has no reference rate control to wire.
            if (this.referenceMarketRateControl != null)
            {
                this.referenceMarketRateControl.rbOMSAuto.Click += OnOMSAutoClicked;
                this.referenceMarketRateControl.rbOMSManual.Click += OnOMSManualClicked;
            }

            // Return in an amount or show-amount field submits for that field's side, while the
            // if-done and stop-limit price controls submit for the requested side.
            this.priceControlBid.EnterKeyPressed += new EventHandler(OnBidControlEnterKeyPressed);
            this.comboBuyAmount.PreviewKeyDown += new KeyEventHandler(OnBidControlPreviewKeyDown);
            this.textBoxBuyShowAmount.PreviewKeyDown += new KeyEventHandler(OnBidControlPreviewKeyDown);
            this.priceControlOffer.EnterKeyPressed += new EventHandler(OnOfferControlEnterKeyPressed);
            this.comboSellAmount.PreviewKeyDown += new KeyEventHandler(OnOfferControlPreviewKeyDown);
            this.textBoxSellShowAmount.PreviewKeyDown += new KeyEventHandler(OnOfferControlPreviewKeyDown);
            this.ifDoneOrderControl.priceControlTPLimit.EnterKeyPressed += new EventHandler(OnPriceControlEnterKeyPressed);
            this.ifDoneOrderControl.priceControlSLTrigger.EnterKeyPressed += new EventHandler(OnPriceControlEnterKeyPressed);
            this.priceControlStopLimit.EnterKeyPressed += new EventHandler(OnPriceControlEnterKeyPressed);
            this.ifDoneOrderControl.textBoxBuyShowAmount.PreviewKeyDown += OnIfDoneControlPreviewKeyDown;
        }

        /// <summary>
        /// Once the offer price is fully typed, focus moves on to the sell amount.
        /// </summary>
        void OnOfferPriceControlMaxCharsEntered(object sender, EventArgs e)
        {
            comboSellAmount.Focus();
        }

        /// <summary>
        /// Once the bid price is fully typed, focus moves on to the buy amount.
        /// </summary>
        void OnBidPriceControlMaxCharsEntered(object sender, EventArgs e)
        {
            comboBuyAmount.Focus();
        }

        /// <summary>
        /// Re-parses the pair from the view and pushes its quote convention to every price control.
        /// It then resets the dealt currency to the base currency (SetDealtCcy with null) and
        /// passes the pair to the if-done control.
        /// </summary>
        private void UpdatCcyPairSelected()
        {
            if (string.IsNullOrEmpty(this.orderEntryView.SelectedCcyPair))
                return;

            selectedCcyPair = new CurrencyPair(this.orderEntryView.SelectedCcyPair);

            this.UpdatePriceEntryControlQuoteConvention();

            this.SetDealtCcy(null);

            if(this.ifDoneOrderControl != null)
                this.ifDoneOrderControl.UpdateCcyPair(this.orderEntryView.SelectedCcyPair);
        }

        /// <summary>
        /// Method that fixes the dealing ccy amount button content based on a passed in Ccy
        /// </summary>
        /// <param name="DealtCcyText">Expects a Base Ccy or Variable Ccy (e.g.: EUR or USD)</param>
        private void SetDealtCcy(string DealtCcyText)
        {
            bool BaseCcySelected = true;

            if (string.IsNullOrEmpty(this.orderEntryView.SelectedCcyPair))
            {
                this.buttonDealtCcy.Content = string.Empty;
                this.SetDealtCcyColor(BaseCcySelected);
                return;
            }

            // An argument that is neither of the pair's currencies, including null, falls back to
            // the base currency. Example: for base EUR and variable USD, "USD" selects USD with
            // term colours, while "GBP" or null selects EUR with base colours.
            string DealtCcy = this.selectedCcyPair.BaseCurrency;

            if (this.selectedCcyPair.BaseCurrency == DealtCcyText || this.selectedCcyPair.VariableCurrency == DealtCcyText)
                DealtCcy = DealtCcyText;

            if (DealtCcy != this.selectedCcyPair.BaseCurrency)
                BaseCcySelected = false;

            this.buttonDealtCcy.Content = DealtCcy;
            this.selectedDealtCcy = this.buttonDealtCcy.Content as string;

            this.SetDealtCcyColor(BaseCcySelected);

            this.DisableTermCcyForMetals();
        }

        /// <summary>
        /// Disables the dealt-currency toggle for pairs where UIHelpers reports that term-currency
        /// trading is not allowed, and enables it otherwise; a pair with no name leaves the button
        /// as it is.
        /// </summary>
        private void DisableTermCcyForMetals()
        {
            if (string.IsNullOrEmpty(this.selectedCcyPair.Name))
                return;

            if (!UIHelpers.IsTermCcyTradingAllowed(this.selectedCcyPair.Name))
            {
                this.buttonDealtCcy.IsEnabled = false;
                return;
            }

            this.buttonDealtCcy.IsEnabled = true;
        }

        /// <summary>
        /// Flips the dealt currency: empty goes to the base currency, base goes to variable, and
        /// anything else goes back to base. Market orders then re-read the book, because the dealt
        /// currency decides which book side feeds each price control.
        /// </summary>
        private void ToggleDealtCcy()
        {
            bool BaseCcySelected = true;

            string DealtCcy = this.buttonDealtCcy.Content as string;

            if (string.IsNullOrEmpty(DealtCcy))
            {
                DealtCcy = this.selectedCcyPair.BaseCurrency;
            }
            else if (this.selectedCcyPair.BaseCurrency == DealtCcy)
            {
                DealtCcy = this.selectedCcyPair.VariableCurrency;
                BaseCcySelected = false;
            }
            else
            {
                DealtCcy = this.selectedCcyPair.BaseCurrency;
            }

            this.buttonDealtCcy.Content = DealtCcy;

            this.selectedDealtCcy = this.buttonDealtCcy.Content as string;

            this.SetDealtCcyColor(BaseCcySelected);

            if (this.orderEntryView.GetSelectedOrderType() == OrderTypes.MarketOrder)
            {
                this.HandleMarketBookUpdateAvailable();
            }
        }

        /// <summary>
        /// Applies the base brushes while the base currency is dealt and the term brushes
        /// otherwise.
        /// </summary>
        private void SetDealtCcyColor(bool BaseCcySelected)
        {
            if (BaseCcySelected)
            {
                this.buttonDealtCcy.Background = dealtCcyBaseBackColor;
                this.buttonDealtCcy.Foreground = dealtCcyBaseForeColor;
            }
            else
            {
                this.buttonDealtCcy.Background = dealtCcyTermBackColor;
                this.buttonDealtCcy.Foreground = dealtCcyTermForeColor;
            }
        }

        /// <summary>
        /// Market-data entry point, callable from any thread: off the UI thread it re-posts itself
        /// through uiUpdater and returns. On the UI thread it stores the mid rate and value date,
        /// then writes bid and offer prices for market orders, or clears a price when its book side
        /// is empty.
        /// </summary>
        private void UpdateUI(MarketDataBook MarketDataBookObj)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(this.uiUpdater, MarketDataBookObj);
                return;
            }

            if (MarketDataBookObj == null)
            {
                return;
            }

            this.midRate = MarketDataBookObj.MidRate;
            this.orderEntryView.ReferenceMarketRateControlObj.textBlockValueDateValue.Text = MarketDataBookObj.DisplayValueDate;

            OrderTypes OrderType = this.orderEntryView.GetSelectedOrderType();
            // For limit, stop and stop-limit orders with no price in either control, or TP/SL
            // orders with no limit price on either side, prices are seeded through
            // UpdateControlsBasedOnOrderSide instead. Once a price exists, later ticks for those
            // types only clear it when a book side is empty.
            if ((OrderType == OrderTypes.LimitOrder || OrderType == OrderTypes.StopOrder || OrderType == OrderTypes.StopLimitOrder)
                && (this.priceControlBid.GetPrice() == 0 && this.priceControlOffer.GetPrice() == 0)
                
                || (OrderType == OrderTypes.TPSLOrderCategory && this.tpSlOrderConfigurationControl != null
                && this.tpSlOrderConfigurationControl.priceControlTPLimitBid.GetPrice() == 0
                && this.tpSlOrderConfigurationControl.priceControlTPLimitOffer.GetPrice() == 0))
            {
                this.UpdateControlsBasedOnOrderSide();
                return;
            }

            DataSrcRate bidUpdateProperties = null, offerUpdateProperties = null;
            if (MarketDataBookObj.BidRates != null && MarketDataBookObj.BidRates.Count > 0)
            {
                bidUpdateProperties = MarketDataBookObj.BidRates[0];
            }
            if (MarketDataBookObj.OfferRates != null && MarketDataBookObj.OfferRates.Count > 0)
            {
                offerUpdateProperties = MarketDataBookObj.OfferRates[0];
            }

            // For market orders with the base currency dealt, the sides are swapped: the bid
            // control shows the first offer rate and the offer control the first bid rate.
            // Example: dealing EUR in a book with bid 1.1000 and offer 1.1002 puts 1.1002 on the
            // buy side. With the term currency dealt, the book is used as it is.
            if (OrderType == OrderTypes.MarketOrder)
            {
                if (selectedCcyPair == null)
                {
                    this.UpdatCcyPairSelected();
                }
                if (selectedCcyPair != null && this.selectedCcyPair.BaseCurrency == this.selectedDealtCcy)
                {
                    offerUpdateProperties = (MarketDataBookObj.BidRates != null && MarketDataBookObj.BidRates.Count > 0) ? MarketDataBookObj.BidRates[0] : null;
                    bidUpdateProperties = (MarketDataBookObj.OfferRates != null && MarketDataBookObj.OfferRates.Count > 0) ? MarketDataBookObj.OfferRates[0] : null;
                }
            }

            if (bidUpdateProperties != null && OrderType == OrderTypes.MarketOrder)
            {
                // "--" marks an unavailable rate and is passed through instead of being joined
                // with the pips.
                if (bidUpdateProperties.BigFigureWithSpread == "--")
                {
                    this.priceControlBid.UpdatePrice("--");
                }
                else
                {
                    this.priceControlBid.UpdatePrice(bidUpdateProperties.BigFigureWithSpread + bidUpdateProperties.PipsWithSpread);
                }
            }
            else if (bidUpdateProperties == null)
            {
                this.priceControlBid.ClearPrice();
            }

            if (offerUpdateProperties != null && OrderType == OrderTypes.MarketOrder)
            {
                if (offerUpdateProperties.BigFigureWithSpread == "--")
                {
                    this.priceControlOffer.UpdatePrice("--");
                }
                else
                {
                    this.priceControlOffer.UpdatePrice(offerUpdateProperties.BigFigureWithSpread + offerUpdateProperties.PipsWithSpread);
                }
            }
            else if (offerUpdateProperties == null)
            {
                this.priceControlOffer.ClearPrice();
            }
        }

        /// <summary>
        /// After a submission each size is recomputed from its current text, or from the default
        /// when reverting or empty. The cached Amount is refreshed only if Amount.IsValid accepts
        /// the new text.
        /// </summary>
        private void LoadOrderSizeControlsOnOrderSubmission(bool LoadDefaultSize)
        {
            this.comboBuyAmount.EditableTextBox.Text = this.GetOrderSize(this.orderEntryView.SelectedCcyPair, this.comboBuyAmount.EditableTextBox.Text, OrderSides.Buy, LoadDefaultSize);

            string Error = string.Empty;
            if(Amount.IsValid(this.comboBuyAmount.EditableTextBox.Text, out Error))
                this.buyAmount = new Amount(this.comboBuyAmount.EditableTextBox.Text, false);

            this.comboSellAmount.EditableTextBox.Text = this.GetOrderSize(this.orderEntryView.SelectedCcyPair, this.comboSellAmount.EditableTextBox.Text, OrderSides.Sell, LoadDefaultSize);
            if (Amount.IsValid(this.comboSellAmount.EditableTextBox.Text, out Error))
                this.sellAmount = new Amount(this.comboSellAmount.EditableTextBox.Text, false);
        }

        /// <summary>
        /// Loads the pair's preset sizes into both combos and, when defaults are requested or a
        /// combo is empty, sets its text to the default size. Both target sizes are computed from
        /// the current text before the lists are reloaded. A pair with no preset sizes leaves the
        /// combos untouched.
        /// </summary>
        private void LoadOrderSizeControls(bool LoadDeafaultSize)
        {
            if (string.IsNullOrEmpty(this.orderEntryView.SelectedCcyPair))
                return;

            List<string> OrderSizes = this.userOptions.FXIOptionsObj.GetBuySellSizes(this.orderEntryView.SelectedCcyPair);
            
            if (OrderSizes.Count > 0)
            {
                string BuySize = this.GetOrderSize(this.orderEntryView.SelectedCcyPair, this.comboBuyAmount.EditableTextBox.Text, OrderSides.Buy, LoadDeafaultSize);
                string SellSize = this.GetOrderSize(this.orderEntryView.SelectedCcyPair, this.comboSellAmount.EditableTextBox.Text, OrderSides.Sell, LoadDeafaultSize);

                OptionsHelper.LoadDropDownList(this.comboBuyAmount, OrderSizes);
                OptionsHelper.LoadDropDownList(this.comboSellAmount, OrderSizes);
                
                if(LoadDeafaultSize || string.IsNullOrEmpty(this.comboBuyAmount.EditableTextBox.Text))
                {
                    this.comboBuyAmount.Text =
                        this.comboBuyAmount.EditableTextBox.Text = BuySize;
                    this.buyAmount = new Amount(BuySize, false );
                }

                if(LoadDeafaultSize || string.IsNullOrEmpty(this.comboSellAmount.EditableTextBox.Text))
                {
                    this.comboSellAmount.Text =
                        this.comboSellAmount.EditableTextBox.Text = SellSize;
                    this.sellAmount = new Amount(SellSize, false);
                }
                    
            }
        }

        /// <summary>
        /// Applies the pair's default show size to both show-amount boxes and to the if-done
        /// control. A blank default clears them, and the cached show amounts change only when the
        /// default parses.
        /// </summary>
        private void LoadOrderShowSizeControls()
        {
            string ShowSize = this.userOptions.FXIOptionsObj.GetDefaultShowSize(this.orderEntryView.SelectedCcyPair);
            if(string.IsNullOrWhiteSpace(ShowSize))
                ShowSize = string.Empty;
            else
            {
                string error = string.Empty;
                if (Amount.IsValid(ShowSize, out error))
                    this.buyShowAmount = this.sellShowAmount = new Amount(ShowSize, false);
            }

            this.textBoxBuyShowAmount.Text = ShowSize;
            this.textBoxSellShowAmount.Text = ShowSize;

            this.ifDoneOrderControl.UpdateShowAmount(ShowSize);
        }

        /// <summary>
        /// Method to dtermine the order size for a new order input session, taking into account the ccy pair and 
        /// whether to revert to current amount or default amount in options
        /// </summary>
        /// <param name="CcyPairName">String representatino of Ccy Pair</param>
        /// <param name="CurrentDealtAmount">Current dealt amount in the combo control</param>
        /// <param name="Side">Buy/Sell side</param>
        /// <param name="RevertToDefault">Revert to the default amount specified in the options/negotiation rules</param>
        /// <returns></returns>
        private string GetOrderSize(string CcyPairName, string CurrentDealtAmount, OrderSides Side, bool RevertToDefault)
        {
            string OrderSize = CurrentDealtAmount;

            TradeSide TS = (Side == OrderSides.Buy) ? TradeSide.Buy : TradeSide.Sell;

            // Example: with RevertToDefault false and "2,000,000" in the combo, the text is
            // returned unchanged. With an empty combo, the options' size for the default tenor and
            // side is returned with its decimal indicator replaced.
            if (RevertToDefault || string.IsNullOrEmpty(CurrentDealtAmount))
            {
                OrderSize =
                this.userOptions.FXIOptionsObj.GetOrderSize(CcyPairName, BrameVan.Portable.GlobalData.AppData.DefaultTenor.ToString(), TS, true);

                return Formatter.ReplaceDecimalIndicator(OrderSize);
            }

            return OrderSize;
        }

        /// <summary>
        /// Expiry choices depend on OMS mode. In manual mode, limit, stop and stop-limit orders are
        /// limited to good-till-cancel, good-till-time and good-till-date; every other case gets
        /// all display names, since the disabled list passed is empty.
        /// </summary>
        private void LoadTimeInForceDropdown(OrderTypes OrderType)
        {
            List<string> Opts = null;

            if(this.referenceMarketRateControl.rbOMSManual.IsChecked ?? false)
            {
                if (OrderType == OrderTypes.LimitOrder || OrderType == OrderTypes.StopOrder || OrderType == OrderTypes.StopLimitOrder)
                {
                    Opts =
                    new List<string>()
                {
                    OrderExpiryTypesDisplayNameMap.GetDisplayValue(OrderExpiryTypes.GoodTillCancel),
                    OrderExpiryTypesDisplayNameMap.GetDisplayValue(OrderExpiryTypes.GoodTillTime),
                    OrderExpiryTypesDisplayNameMap.GetDisplayValue(OrderExpiryTypes.GoodTillDate)
                };

                    this.orderTIFControl.LoadTIFValues(Opts);
                    return;
                }
            }

            {
                List<OrderExpiryTypes> DisabledOptions = new List<OrderExpiryTypes>();

                Opts = OrderExpiryTypesDisplayNameMap.GetDisplayNames(DisabledOptions);
                this.orderTIFControl.LoadTIFValues(Opts);
            }
        }

        private void LoadStartTimeDropdown()
        {
            List<string> Opts = OrderStartTypesDisplayNameMap.GetDisplayNamesForOrderEntry(); 
            this.orderStartTimeControl.LoadStartTimeValues(Opts);
        }

        /// <summary>
        /// Fills a trigger combo with the bid/offer display names and selects the first one, so
        /// SelectedItem is set when the summaries call ToString on it, provided the map returns at
        /// least one name.
        /// </summary>
        private void LoadTriggerSideDropdown(RadComboBox ComboTriggerTypes)
        {
            List<string> Opts = BidOfferDisplayNameMap.GetDisplayNames();
            ComboTriggerTypes.Items.Clear();
            
            foreach (string opt in Opts)
            {
                ComboTriggerTypes.Items.Add(opt);
            }

            if(ComboTriggerTypes.Items.Count > 0)
                ComboTriggerTypes.SelectedIndex = 0;
        }

        private void LoadOrderStartTimeControl()
        {
            this.LoadStartTimeDropdown();
        }

        private void LoadOrderTIFControl()
        {
            this.LoadTimeInForceDropdown(OrderTypes.LimitOrder);
        }

        /// <summary>
        /// Enables or disables the range and trigger inputs together; Initialize disables both
        /// until an order type enables them.
        /// </summary>
        private void EnableRangeAndTriggerControls(bool Enable)
        {
            this.numericUpDownRange.IsEnabled = Enable;
            this.comboTriggerTypes.IsEnabled = Enable;
        }

        /// <summary>
        /// Only an auto-width range box is fixed, to its column's actual width minus its horizontal
        /// margins; an explicit XAML width is kept.
        /// </summary>
        private void SetTextBoxWidth()
        {
            if (Double.IsNaN(this.numericUpDownRange.Width))
            {
                this.numericUpDownRange.Width = this.colRange.ActualWidth -
                                                (this.numericUpDownRange.Margin.Left + this.numericUpDownRange.Margin.Right);
                this.numericUpDownRange.MaxWidth = this.colRange.ActualWidth -
                                                (this.numericUpDownRange.Margin.Left + this.numericUpDownRange.Margin.Right);
            }
        }

        /// <summary>
        /// Method to display/hide the controls based on the selected order type
        /// </summary>
        private void DisplayControlsBasedOnOrderType()
        {
            switch (this.orderEntryView.GetSelectedOrderType())
            {
                case OrderTypes.LimitOrder:
                    {
                        // The range row collapses to 1 pixel for limit orders;
                        // CalculateControlHeight then subtracts the full range row and adds back
                        // that 1 pixel.
                        this.rowRangeEntry.Height = new GridLength(COLLAPSED_ROW_RANGE_ENTRY_HEIGHT, GridUnitType.Pixel);
                        this.priceControlBid.IsEnabled = true;
                        this.priceControlOffer.IsEnabled = true;

                        this.textBoxBuyShowAmount.IsEnabled = true;
                        this.textBoxSellShowAmount.IsEnabled = true;
                        break;
                    }
                case OrderTypes.MarketOrder:
                    {
                        // Market orders take their prices from the book, so the price controls are
                        // disabled and only the range is editable.
                        this.rowRangeEntry.Height = new GridLength(ROW_RANGE_ENTRY_HEIGHT, GridUnitType.Pixel);
                        this.priceControlBid.IsEnabled = false;
                        this.priceControlOffer.IsEnabled = false;
                        this.numericUpDownRange.IsEnabled = true;
                        this.comboTriggerTypes.IsEnabled = false;
                        this.textBoxBuyShowAmount.IsEnabled = true;
                        this.textBoxSellShowAmount.IsEnabled = true;
                        this.comboSellAmount.IsEnabled = true;
                        this.comboBuyAmount.IsEnabled = true;
                        break;
                    }
                case OrderTypes.StopOrder:
                case OrderTypes.StopLimitOrder:
                    {
                        // Stop and stop-limit orders allow a trigger choice only under OMS auto
                        // and disable the range and both show amounts.
                        this.rowRangeEntry.Height = new GridLength(ROW_RANGE_ENTRY_HEIGHT, GridUnitType.Pixel);
                        this.priceControlBid.IsEnabled = true;
                        this.priceControlOffer.IsEnabled = true;
                        this.comboTriggerTypes.IsEnabled = this.referenceMarketRateControl.rbOMSAuto.IsChecked.Value;
                        this.numericUpDownRange.IsEnabled = false;

                        this.textBoxBuyShowAmount.IsEnabled = false;
                        this.textBoxSellShowAmount.IsEnabled = false;

                        break;
                    }
                case OrderTypes.TPSLOrderCategory:
                    {
                        this.rowRangeEntry.Height = new GridLength(ROW_RANGE_ENTRY_HEIGHT, GridUnitType.Pixel);
                        this.priceControlBid.IsEnabled = true;
                        this.priceControlOffer.IsEnabled = true;
                        this.comboTriggerTypes.IsEnabled = true;
                        this.numericUpDownRange.IsEnabled = false;

                        this.textBoxBuyShowAmount.IsEnabled = true;
                        this.textBoxSellShowAmount.IsEnabled = true;
                        break;
                    }
            }

            // The stop-limit price box is editable only for stop-limit orders.
            OrderTypes orderType = this.orderEntryView.GetSelectedOrderType();
            if (orderType == OrderTypes.StopLimitOrder)
            {
                this.priceControlStopLimit.IsEnabled = true;
            }
            else
            {
                this.priceControlStopLimit.IsEnabled = false;
            }

            // Market orders show clickable buy and sell buttons; other types show plain labels and
            // submit through Enter.
            if (orderType == OrderTypes.MarketOrder)
            {
                this.buttonBuy.Visibility = System.Windows.Visibility.Visible;
                this.buttonSell.Visibility = System.Windows.Visibility.Visible;

                this.textBlockBuy.Visibility = System.Windows.Visibility.Collapsed;
                this.textBlockSell.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.buttonBuy.Visibility = System.Windows.Visibility.Collapsed;
                this.buttonSell.Visibility = System.Windows.Visibility.Collapsed;

                this.textBlockBuy.Visibility = System.Windows.Visibility.Visible;
                this.textBlockSell.Visibility = System.Windows.Visibility.Visible;
            }

            // TP/SL uses three columns at 18, 41 and 41 percent and hides the fourth. Other types
            // use 2:4:4:2 stars, that is one sixth, one third, one third and one sixth.
            if (orderType == OrderTypes.TPSLOrderCategory)
            {
                this.col1.Width = new GridLength(0.18, GridUnitType.Star);
                this.col2.Width = new GridLength(0.41, GridUnitType.Star);
                this.col3.Width = new GridLength(0.41, GridUnitType.Star);
                this.col4.Width = new GridLength(0, GridUnitType.Star);
            }
            else
            {
                this.col1.Width = new GridLength(2, GridUnitType.Star);
                this.col2.Width = new GridLength(4, GridUnitType.Star);
                this.col3.Width = new GridLength(4, GridUnitType.Star);
                this.col4.Width = new GridLength(2, GridUnitType.Star);
            }
        }

        /// <summary>
        /// The if-done row takes the if-done control's own height for market, limit, stop and
        /// stop-limit orders and is zeroed for any other type, such as TP/SL. Layout is forced
        /// before LayoutChanged, so listeners see updated ActualHeight values.
        /// </summary>
        private void OnLayoutChangedInIfDoneOrderControl(object sender, EventArgs e)
        {
            if(this.orderEntryView.GetSelectedOrderType() == OrderTypes.MarketOrder
                || this.orderEntryView.GetSelectedOrderType() == OrderTypes.LimitOrder
                || this.orderEntryView.GetSelectedOrderType() == OrderTypes.StopOrder
                || this.orderEntryView.GetSelectedOrderType() == OrderTypes.StopLimitOrder)
            {
                this.rowIfDoneOrderInputEntryControl.Height = this.ifDoneOrderControl.GetControlHeight();
            }
            else
            {
                this.rowIfDoneOrderInputEntryControl.Height = new GridLength(0);
            }

            this.UpdateLayout();

            if (this.LayoutChanged != null)
            {
                this.LayoutChanged(this, e);
            }
        }
        /// <summary>
        /// Starts from CONTROL_MAX_HEIGHT, the expanded height as adjusted for permissions and
        /// TP/SL, and replaces each collapsible row's full height with its actual height. Example:
        /// max 300, amount row actually 34 of 54, range row 1 of 30: 300 − 54 + 34 − 30 + 1 = 251.
        /// A non-positive maximum is returned as it is.
        /// </summary>
        private double CalculateControlHeight()
        {
            // Layout is updated first so the ActualHeight values reflect the latest row changes.
            this.UpdateLayout();
            double ControlHeight = this.CONTROL_MAX_HEIGHT;

            if (ControlHeight > 0)
            {
                //subtract the height of the row containing amount entry area taking into account collapsed area
                if (this.rowAmountEntry.ActualHeight < ROW_AMOUNT_ENTRY_HEIGHT)
                {
                    ControlHeight -= ROW_AMOUNT_ENTRY_HEIGHT;
                    ControlHeight += this.rowAmountEntry.ActualHeight;
                }

                //subtract the height of the row containing range entry area taking into account collapsed area
                if (this.rowRangeEntry.ActualHeight < ROW_RANGE_ENTRY_HEIGHT)
                {
                    ControlHeight -= ROW_RANGE_ENTRY_HEIGHT;
                    ControlHeight += this.rowRangeEntry.ActualHeight;
                }

                if(BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders && this.rowIfDoneOrderInputEntryControl.ActualHeight < this.IFDONE_CONFIG_ROW_HEIGHT)
                {
                    ControlHeight -= this.IFDONE_CONFIG_ROW_HEIGHT;
                    ControlHeight += this.rowIfDoneOrderInputEntryControl.ActualHeight;
                }
                
            }

            return ControlHeight;
        }

        /// <summary>
        /// Checks only timed start types: a wait span must pass TimeValidator, and a start-at time
        /// must exist and not lie before the current application time. Any error is keyed by the
        /// start-time control.
        /// </summary>
        private bool ValidateStartTime()
        {
            bool IsValid = true;
            string ErrorMsg = string.Empty;

            OrderStartTimeParams ParamsObj = this.orderStartTimeControl.StartTimeParams;

            if (ParamsObj.OrderStartType == OrderStartTypes.WaitTimeSpan)
            {
                if (!TimeValidator.IsValidTimeSpan(ParamsObj.StartTimeSpan))
                {
                    ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_START_TIME_IS_ZERO");
                }
            }


            if (ParamsObj.OrderStartType == OrderStartTypes.StartAt)
            {
                if (ParamsObj.StartAt == null)
                {
                    ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_START_AT_TIME");
                }
                else
                {
                    DateTime AdjustedServerTime = TimeUtils.GetAdjustedTimeZone(TimeUtils.GetCurrentAppTimeZoneDateTime());

                    DateTime StartAt = TimeUtils.GetAdjustedTimeZone((DateTime)ParamsObj.StartAt);

                    if (StartAt < AdjustedServerTime)
                    {
                        ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_STRATEGY_ERROR_START_AT_T0_LESS_THAN_CURRENT_TIME");
                    }
                }
            }

            if (ErrorMsg != string.Empty)
            {
                this.validationResult.Errors[this.orderStartTimeControl] = ErrorMsg;
                IsValid = false;
            }

            return IsValid;
        }

        /// <summary>
        /// Applies to good-till-time, whose span must be valid, and good-till-date, whose end must
        /// not lie before now or before the start. A later failing check replaces an earlier
        /// message, so an end before both shows the start-time message. Example: with a wait span
        /// of 01:30:00, the start is 01:30 today, so an end-at of 01:00 today fails.
        /// </summary>
        private bool ValidateEndTime()
        {
            bool IsValid = true;
            string ErrorMsg = string.Empty;

            OrderStartTimeParams StartTimeParamsObj = this.orderStartTimeControl.StartTimeParams;
            OrderExpiryTimeParams ParamsObj = this.orderTIFControl.ExpiryTimeParams;

            if (ParamsObj.OrderExpiryType == OrderExpiryTypes.GoodTillTime)
            {
                if (!TimeValidator.IsValidTimeSpan(ParamsObj.ExpiryTimeSpan))
                {
                    ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_EXPIRY_TIME_IS_ZERO");
                }
            }

            if (ParamsObj.OrderExpiryType == OrderExpiryTypes.GoodTillDate)
            {
                if (ParamsObj.EndAt == null)
                {
                    ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_END_AT_TIME");
                }
                else
                {
                    DateTime AdjustedServerTime = TimeUtils.GetAdjustedTimeZone(TimeUtils.GetCurrentAppTimeZoneDateTime());

                    DateTime EndAt = TimeUtils.GetAdjustedTimeZone((DateTime)ParamsObj.EndAt);

                    if (EndAt < AdjustedServerTime)
                    {
                        ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_STRATEGY_ERROR_END_AT_TIME_LESS_THAN_CURRENT_TIME");
                    }

                    if (StartTimeParamsObj.OrderStartType == OrderStartTypes.WaitTimeSpan)
                    {
                        // The wait span is read as a time of day on the current date, not added to
                        // the current time.
                        DateTime _temp = TimeUtils.GetAdjustedTimeZone(new DateTime(AdjustedServerTime.Year,
                            AdjustedServerTime.Month, AdjustedServerTime.Day, StartTimeParamsObj.StartTimeSpan.Hours,
                            StartTimeParamsObj.StartTimeSpan.Minutes, StartTimeParamsObj.StartTimeSpan.Seconds));

                        if (EndAt < _temp)
                        {
                            ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_STRATEGY_ERROR_END_TIME_LESS_THAN_START_TIME");
                        }
                    }
                    else if(StartTimeParamsObj.OrderStartType == OrderStartTypes.StartAt)
                    {
                        if (StartTimeParamsObj.StartAt != null)
                        {
                            DateTime _temp = TimeUtils.GetAdjustedTimeZone(StartTimeParamsObj.StartAt.Value);

                            if (EndAt < _temp)
                            {
                                ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_STRATEGY_ERROR_END_TIME_LESS_THAN_START_TIME");
                            }
                        }
                    }
                }
            }

            if (ErrorMsg != string.Empty)
            {
                this.validationResult.Errors[this.orderTIFControl] = ErrorMsg;
                IsValid = false;
            }

            return IsValid;
        }

        /// <summary>
        /// Records start and end time errors without showing an alert.
        /// </summary>
        private void ValidateTimeControls()
        {
            this.ValidateStartTime();
            this.ValidateEndTime();
        }


        private bool ValidateShowAmount(string ShowAmount)
        {
            bool IsValid = this.ValidateAmount(ShowAmount);

            return IsValid;
        }

        private bool ValidateAmount(string AmountText)
        {
            string MessageBoxErrorMsg = string.Empty;

            string txt = AmountText;
            string mapToken = string.Empty;

            bool IsValid = InputValidator.ValidateAmount(ref txt, false, this.orderEntryView.SelectedCcyPair, out mapToken);

            if (!IsValid && !string.IsNullOrEmpty(mapToken))
            {
                MessageBoxErrorMsg = MessageDisplayUtils.Instance.GetDisplayText(mapToken);
                string CaptionText = ApplicationInfo.ApplicatiionTitle;

                FXIMessageBox.Show(MessageBoxErrorMsg, CaptionText, MessageBoxButton.OK);
            }

            return IsValid;
        }

        /// <summary>
        /// Empty and zero show amounts pass without further checks; any other text must be a valid
        /// amount, otherwise an error is recorded against the box.
        /// </summary>
        private bool ValidateShowAmount(System.Windows.Controls.TextBox ShowAmountTextBox)
        {
            if (string.IsNullOrEmpty(ShowAmountTextBox.Text))
                return true;

            if (AmountValidator.IsZeroAmountString(ShowAmountTextBox.Text))
                return true;

            string ErrorMsg = string.Empty;

            bool Valid = this.ValidateAmount(ShowAmountTextBox.Text, out ErrorMsg);
            if (!Valid)
            {
                this.validationResult.Errors[ShowAmountTextBox] = ErrorMsg;
            }

            return Valid;
        }

        /// <summary>
        /// Checks the if-done show amount only when if-done is permitted and take-profit is ticked.
        /// </summary>
        private bool ValidateIfDoneTPShowAmount()
        {
            if(!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders
                || this.ifDoneOrderControl.checkBoxTPLimit.IsChecked == false)
                return true;

            return this.ValidateShowAmount(this.ifDoneOrderControl.textBoxBuyShowAmount);
        }

        /// <summary>
        /// The amount is read for the requested side through GetOrderAmount, not from the combo
        /// passed in; the combo only keys the error. A valid amount is then checked against the
        /// maximum size, which adds a warning but no error.
        /// </summary>
        private bool ValidateOrderAmount(FXIComboBox ComboOrderAmount)
        {
            string ErrorMsg = string.Empty;

            string OrderAmount = this.GetOrderAmount();

            bool ValidAmount = this.ValidateAmount(OrderAmount, out ErrorMsg);

            if (ValidAmount)
            {
                ValidAmount =ValidateMaxOrderAmount(OrderAmount);
            }
            else
            {
                this.validationResult.Errors[ComboOrderAmount] = ErrorMsg;
            }

            return ValidAmount;
        }

        private bool ValidateAmount(string AmountText, out string ErrorMsg)
        {
            ErrorMsg = string.Empty;

            string txt = AmountText;
            string mapToken = string.Empty;

            bool ValidAmount = InputValidator.ValidateAmount(ref txt, false, this.orderEntryView.SelectedCcyPair, out mapToken);

            if (!ValidAmount && !string.IsNullOrEmpty(mapToken))
            {
                ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText(mapToken);
            }

            return ValidAmount;
        }

        /// <summary>
        /// Compares the amount with the pair's MaximumOrderSize from options. When the pair name
        /// ends with the dealt currency, the amount is divided by the mid rate first. Example:
        /// 1,000,000 at mid 1.25 becomes 800,000; against a maximum of 500,000 a warning is added
        /// and false is returned, with no error recorded.
        /// </summary>
        private bool ValidateMaxOrderAmount(string AmountText)
        {
            string ErrorToken = string.Empty;

            string txt = AmountText;
            string mapToken = string.Empty;
            bool ValidAmount = true;

            ValidAmount = InputValidator.ValidateAmount(ref txt, false, this.orderEntryView.SelectedCcyPair, out mapToken);

            if (ValidAmount)
            {
                Amount Amt = new Amount(txt, false);
                Decimal MaxOrderSize = 0;

                Options Opts = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
                string DealtCcy = this.buttonDealtCcy.Content as string;
                Decimal AbsDecOrderAmt = Amt.AbsoluteDecimalAmount;
                FXICcyPairOptions FXIOptions = Opts.FXIOptionsObj.GetFXICcyPairOptions(this.orderEntryView.SelectedCcyPair);
                if (FXIOptions != null && !string.IsNullOrEmpty(FXIOptions.OrderPanelOptionsObj.MaximumOrderSize))
                {
                    Amount MaxOrderAmt = new Amount(FXIOptions.OrderPanelOptionsObj.MaximumOrderSize);
                    MaxOrderSize = MaxOrderAmt.AbsoluteDecimalAmount;

                    if (this.orderEntryView.SelectedCcyPair.EndsWith(DealtCcy))
                    {
                        if (midRate != 0)
                        {
                            AbsDecOrderAmt = AbsDecOrderAmt / midRate;
                        }
                    }

                    if (AbsDecOrderAmt > MaxOrderSize)
                    {
                        ErrorToken = MessageDisplayUtils.Instance.GetDisplayText("ID_PRICE_GRID_DEALING_SIZE_OVER_LIMIT_MESSAGE1",
                            new object[] {
                                MaxOrderAmt.AbbreviatedAmount
                        });
                        validationResult.Warnings.Add(ErrorToken);
                    }
                }
            }

            if (ErrorToken != string.Empty)
            {
                ValidAmount = false;
            }

            return ValidAmount;
        }

        /// <summary>
        /// Runs both if-done price checks and the if-done show-amount check; each one records its
        /// own error.
        /// </summary>
        private void ValidateIfDoneOrderControl()
        {
            this.ValidateIfDoneSLTriggerPrice();
            this.ValidateIfDoneTPLimitPrice();
            this.ValidateIfDoneTPShowAmount();
        }

        /// <summary>
        /// A non-positive limit fails first. Then a buy stop-limit needs its limit at or above the
        /// trigger, and a sell needs it at or below. Example: buy trigger 1.2500 with limit 1.2490
        /// fails; sell trigger 1.2500 with limit 1.2510 fails.
        /// </summary>
        private bool ValidateStopLimitPrice(decimal TriggerPrice, TradeSide Side, out string ErrorMsg)
        {
            ErrorMsg = string.Empty;
            decimal StopLimitRate = this.priceControlStopLimit.GetPrice();

            if (StopLimitRate <= 0)
            {
                ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_STOP_LIMIT_PRICE");
                return false;
            }
            
            if (Side == TradeSide.Buy)
            {
                if (StopLimitRate < TriggerPrice)
                {
                    ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_STOP_LIMIT_BID_RATE");
                    return false;
                }
            }
            else if (Side == TradeSide.Sell)
            {
                if (StopLimitRate > TriggerPrice)
                {
                    ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_STOP_LIMIT_OFFER_RATE");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validates one price control for an order type and side, and a non-positive price is
        /// always an error with a type-specific message. Limit prices through the market only warn,
        /// unless options disable that alert. Stop prices are errors when the book rate is 0 or the
        /// trigger is not beyond it. Example: with offer 1.1002, a buy stop at 1.1002 fails and
        /// 1.1003 passes.
        /// </summary>
        private bool ValidatePrice(FXPriceEntryControl FXPriceEntryControlObj, OrderTypes OrderType, TradeSide TradeSide)
        {
            bool IsValid = true;

            string ErrorMsg = string.Empty;

            decimal Price = FXPriceEntryControlObj.GetPrice();

            if (Price <= 0)
            {
                IsValid = false;
                if (OrderType == OrderTypes.LimitOrder)
                {
                    ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_LIMIT_PRICE");
                }
                else if (OrderType == OrderTypes.MarketOrder)
                {
                    ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_MARKET_RATE_UNAVAILABLE");
                }
                else if (OrderType == OrderTypes.StopOrder || OrderType == OrderTypes.StopLimitOrder)
                {
                    ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_STOP_PRICE");
                }

                this.validationResult.Errors[FXPriceEntryControlObj] = ErrorMsg;
            }
            else
            {
                //additional validations
                if (TradeSide == TradeSide.Buy)
                {
                    decimal SellPrice = this.GetOfferRate();
                    if (OrderType == OrderTypes.LimitOrder)
                    {
                        if (SellPrice != 0 && Price > SellPrice && !this.userOptions.ICCOptionsObj.OrderEntryOptionsObj.DisableOffMarketPriceOrderAlert)
                        {
                            ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_BID_GREATER_THAN_OFFER");

                            this.validationResult.Warnings.Add(ErrorMsg);
                        }

                    }
                    else if (OrderType == OrderTypes.StopOrder || OrderType == OrderTypes.StopLimitOrder)
                    {
                        if (SellPrice == 0)
                        {
                            IsValid = false;
                            ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_MARKET_RATE_UNAVAILABLE");
                        }
                        else if (Price <= SellPrice)
                        {
                            IsValid = false;
                            ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_BID_TRIGGER");
                        }

                        if (!IsValid)
                        {
                            this.validationResult.Errors[FXPriceEntryControlObj] = ErrorMsg;
                        }
                    }
                }
                else if (TradeSide == TradeSide.Sell)
                {
                    decimal BuyPrice = this.GetBidRate();
                    if (OrderType == OrderTypes.LimitOrder)
                    {
                        if (BuyPrice != 0 && Price < BuyPrice && !this.userOptions.ICCOptionsObj.OrderEntryOptionsObj.DisableOffMarketPriceOrderAlert)
                        {
                            ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_OFFER_LESSER_THAN_BID");

                            this.validationResult.Warnings.Add(ErrorMsg);
                        }
                    }
                    else if (OrderType == OrderTypes.StopOrder || OrderType == OrderTypes.StopLimitOrder)
                    {
                        if (BuyPrice == 0)
                        {
                            IsValid = false;
                            ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_MARKET_RATE_UNAVAILABLE");
                        }
                        else if (Price >= BuyPrice)
                        {
                            IsValid = false;
                            ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_OFFER_TRIGGER");
                        }

                        if (!IsValid)
                        {
                            this.validationResult.Errors[FXPriceEntryControlObj] = ErrorMsg;
                        }
                    }
                }

                // Stop-limit orders also check their limit price against this trigger; that error
                // is keyed by the stop-limit control.
                if (OrderType == OrderTypes.StopLimitOrder)
                {
                    if (!this.ValidateStopLimitPrice(Price, TradeSide, out ErrorMsg))
                    {
                        IsValid = false;
                        this.validationResult.Errors[this.priceControlStopLimit] = ErrorMsg;
                    }
                }
            }

            return IsValid;
        }

        /// <summary>
        /// FX deal orders skip price checks. TP/SL validates its limit leg as a limit and its stop
        /// leg as a stop for the requested side, and the stop leg is not checked once the limit leg
        /// fails. Other types check the requested side's main price, then the if-done legs, whose
        /// results go into errors but not into the return value.
        /// </summary>
        private bool ValidatePrice()
        {
            bool IsValid = true;

            OrderTypes orderType = this.orderEntryView.GetSelectedOrderType();

            if (orderType == OrderTypes.FxDealOrder)
            {
                return IsValid;
            }

            TradeSide TradeSide = this.GetTradeSide();
            FXPriceEntryControl PriceControl = null;

            if(orderType == OrderTypes.TPSLOrderCategory)
            {
                PriceControl = this.tpSlOrderConfigurationControl.GetLimitPriceControl(this.orderSideRequested);
                IsValid = this.ValidatePrice(PriceControl, OrderTypes.LimitOrder, TradeSide);
                FXPriceEntryControl StopPriceControl = this.tpSlOrderConfigurationControl.GetStopPriceControl(this.orderSideRequested);
                IsValid = IsValid && this.ValidatePrice(StopPriceControl, OrderTypes.StopOrder, TradeSide);
            }
            else
            {
                PriceControl =
                OrderSideRequested == OrderSides.Buy ? this.priceControlBid : this.priceControlOffer;

                IsValid = this.ValidatePrice(PriceControl, orderType, TradeSide);

                this.ValidateIfDoneOrderControl();
            }

            return IsValid;
        }

        /// <summary>
        /// Stop-loss leg, checked only when ticked and permitted: it must be non-zero, at or below
        /// the main price for a buy, and at or above it for a sell. Example: a buy at 1.1000 with
        /// an SL of 1.1010 fails.
        /// </summary>
        private bool ValidateIfDoneSLTriggerPrice()
        {
            if (this.ifDoneOrderControl.checkBoxSLTrigger.IsChecked == false
                || !BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders)
                return true;

            bool IsValid = true;

            string ErrorMsg = string.Empty;

            decimal Price = this.ifDoneOrderControl.priceControlSLTrigger.GetPrice();

            if (Price == 0)
            {
                ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_STOP_PRICE");
                IsValid = false;
            }

            //additional validations
            if (IsValid)
            {
                FXPriceEntryControl PriceControl = this.orderSideRequested == OrderSides.Buy ? this.priceControlBid : this.priceControlOffer;
                TradeSide TradeSide = this.GetTradeSide();

                decimal MarketPrice = PriceControl.GetPrice();

                if (TradeSide == TradeSide.Buy)
                {
                    if (Price  > MarketPrice)
                    {
                        ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_IF_DONE_SL_TRIGGER_BID_RATE");                        
                        IsValid = false;
                    }
                }
                else if (TradeSide == TradeSide.Sell)
                {
                    if (Price < MarketPrice)
                    {
                        ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_IF_DONE_SL_TRIGGER_OFFER_RATE", null);                        
                        IsValid = false;
                    }
                }
            }

            if (!IsValid)
            {
                this.validationResult.Errors[this.ifDoneOrderControl.priceControlSLTrigger] = ErrorMsg;
            }

            return IsValid;
        }

        /// <summary>
        /// Take-profit leg, checked only when ticked and permitted: it must be non-zero, at or
        /// above the main price for a buy, and at or below it for a sell. Example: a sell at 1.1000
        /// with a TP of 1.1010 fails.
        /// </summary>
        private bool ValidateIfDoneTPLimitPrice()
        {
            if (this.ifDoneOrderControl.checkBoxTPLimit.IsChecked == false
                || !BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders)
                return true;

            bool IsValid = true;

            string ErrorMsg = string.Empty;

            decimal Price = this.ifDoneOrderControl.priceControlTPLimit.GetPrice();

            if (Price == 0)
            {
                ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_LIMIT_PRICE");
                IsValid = false;
            }

            //additional validations
            if (IsValid)
            {
                FXPriceEntryControl PriceControl = this.orderSideRequested == OrderSides.Buy ? this.priceControlBid : this.priceControlOffer;
                TradeSide TradeSide = this.GetTradeSide();

                decimal MarketPrice = PriceControl.GetPrice();

                if (TradeSide == TradeSide.Buy)
                {
                    if (Price < MarketPrice)
                    {
                        ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_IF_DONE_TP_LIMIT_BID_RATE");
                        IsValid = false;
                    }
                }
                else if (TradeSide == TradeSide.Sell)
                {
                    if (Price > MarketPrice)
                    {
                        ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_IF_DONE_TP_LIMIT_OFFER_RATE");
                        IsValid = false;
                    }
                }
            }

            if (!IsValid)
            {
                this.validationResult.Errors[this.ifDoneOrderControl.priceControlTPLimit] = ErrorMsg;
            }

            return IsValid;
        }

        /// <summary>
        /// Builds one alert listing every error after a localized heading and remembers the first
        /// control in enumeration order, which gets focus when the alert closes. Warnings are not
        /// shown here.
        /// </summary>
        private void ShowValidationResult()
        {
            this.errorControl = null;
            if (this.validationResult != null && validationResult.Errors.Count > 0)
            {
                this.validationResult.IsValid = false;

                StringBuilder ErrorMessage = new StringBuilder();
                ErrorMessage.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_ERROR_SUMMARY")).Append("\r\n").Append("\r\n");
                foreach (KeyValuePair<Control, string> error in validationResult.Errors)
                {
                    ErrorMessage.Append(error.Value);
                    ErrorMessage.Append("\r\n");

                    if (this.errorControl == null)
                    {
                        this.errorControl = error.Key;
                    }
                }

                ShowErrorAlert(ErrorMessage.ToString(), this);
            }
        }

        /// <summary>
        /// The alert is attached to this control; focus returns to the remembered error control
        /// through the Closed handler.
        /// </summary>
        private void ShowErrorAlert(string ErrorMessage, FrameworkElement ErrorControl)
        {
            FXIAlertWindow AlertWindowObj =
                    new FXIAlertWindow(MessageDisplayUtils.Instance.GetDisplayText("ID_VALIDATION_ERROR_CAPTION"), ErrorMessage, AlertImages.Information);

            AlertWindowObj.Closed += OnErrorAlertWindowClosed;
            AlertWindowObj.ShowValidationError(ErrorControl, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);
        }

        private void OnErrorAlertWindowClosed(object sender, WindowClosedEventArgs e)
        {
            if (this.errorControl != null)
            {
                this.errorControl.Focus();
            }
        }

        /// <summary>
        /// Top-of-book bid rate from this view's book, or 0 when the book, its bids or the quote is
        /// missing; the price validators treat 0 as market rate unavailable.
        /// </summary>
        private decimal GetBidRate()
        {
            decimal BidRate = 0;

            MarketDataBook MarketDataBookObj = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(this.orderEntryView.ViewId);

            if (MarketDataBookObj != null && MarketDataBookObj.BidRates != null && MarketDataBookObj.BidRates.Count > 0)
            {
                DataSrcRate rateObj = MarketDataBookObj.BidRates[0];
                if (rateObj != null && rateObj.FXQuoteObj != null)
                {
                    BidRate = rateObj.FXQuoteObj.Rate;
                }
            }

            return BidRate;
        }

        /// <summary>
        /// Offer counterpart of GetBidRate, with 0 for a missing book, side or quote.
        /// </summary>
        private decimal GetOfferRate()
        {
            decimal OfferRate = 0;

            MarketDataBook MarketDataBookObj = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(this.orderEntryView.ViewId);

            if (MarketDataBookObj != null && MarketDataBookObj.OfferRates != null && MarketDataBookObj.OfferRates.Count > 0)
            {
                DataSrcRate rateObj = MarketDataBookObj.OfferRates[0];
                if (rateObj != null && rateObj.FXQuoteObj != null)
                {
                    OfferRate = rateObj.FXQuoteObj.Rate;
                }
            }

            return OfferRate;
        }

        /// <summary>
        /// Maps the requested side to a trade side without regard to the dealt currency.
        /// </summary>
        private TradeSide GetTradeSide()
        {
            TradeSide TradeSide = this.orderSideRequested == OrderSides.Buy ? TradeSide.Buy : TradeSide.Sell;

            return TradeSide;
        }

        /// <summary>
        /// Applies the pair's spot precision, points precision and pips factor to every price
        /// control, including the if-done ones when permitted. It does nothing before
        /// InitializePostLogin sets the reference data or before a pair is parsed.
        /// </summary>
        private void UpdatePriceEntryControlQuoteConvention()
        {
            if (this.selectedCcyPair != null && this.fxiRefData != null)
            {
                FXRateBasis FXBasis = this.fxiRefData.GetQuoteConvention(this.orderEntryView.SelectedCcyPair);
                this.priceControlBid.InitializeQuoteConvention(FXBasis.SpotPrecision, FXBasis.SpotPointsPrecision,
                    FXBasis.PipsFactor);
                this.priceControlOffer.InitializeQuoteConvention(FXBasis.SpotPrecision, FXBasis.SpotPointsPrecision,
                    FXBasis.PipsFactor);

                if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders)
                {
                    this.ifDoneOrderControl.priceControlTPLimit.InitializeQuoteConvention(FXBasis.SpotPrecision, FXBasis.SpotPointsPrecision,
                        FXBasis.PipsFactor);
                    this.ifDoneOrderControl.priceControlSLTrigger.InitializeQuoteConvention(FXBasis.SpotPrecision, FXBasis.SpotPointsPrecision,
                        FXBasis.PipsFactor);
                }

                this.tpSlOrderConfigurationControl.InitializeQuoteConvention(FXBasis);

                this.priceControlStopLimit.InitializeQuoteConvention(FXBasis.SpotPrecision, FXBasis.SpotPointsPrecision,
                    FXBasis.PipsFactor);
            }
        }

        /// <summary>
        /// Sets the range box from the options' execution range for the pair and the current buy
        /// amount, so it must run after the buy size is loaded.
        /// </summary>
        private void SetRangeValue()
        {
            if (string.IsNullOrEmpty(this.orderEntryView.SelectedCcyPair))
                return;

            if (this.userOptions != null)
            {
                Amount amountObj = new Amount(this.comboBuyAmount.EditableTextBox.Text);


                double range = this.userOptions.FXIOptionsObj.GetExecutionRange(this.orderEntryView.SelectedCcyPair, amountObj.AbsoluteAmount).MarketRange;
                this.numericUpDownRange.Value = range;
            }
        }

        /// <summary>
        /// Empty text is rejected before validation; otherwise InputValidator's verdict is
        /// returned, with AmountText updated by reference.
        /// </summary>
        private bool GetValidatedAmount(ref string AmountText)
        {
            string ErrorMsg = string.Empty;

            if (AmountText == string.Empty)
                return false;

            bool IsValid = InputValidator.ValidateAmount(ref AmountText, false, this.orderEntryView.SelectedCcyPair, out ErrorMsg);
            
            return IsValid;
        }

        #region Confirmation Message Helpers

        /// <summary>
        /// Builds one limit line: "&lt;=" before the price for buys and "&gt;=" for sells, with the
        /// amount and dealt currency. A show-size line follows only in OMS auto mode when options
        /// do not hide show amounts, and with no options loaded the show size stays hidden. It
        /// returns empty text if the last validation failed.
        /// </summary>
        private string GetLimitOrderSummary(TradeSide TradeSide, OrderSides OrderSide, string OrderAmount, string PriceStr, string ShowAmountStr)
        {
            StringBuilder OrderDetails = new StringBuilder();

            if (this.validationResult != null && this.validationResult.IsValid)
            {
                string TradeSideStr = OrderSide == OrderSides.Buy ? "<=" : ">=";
                TradeSideStr += PriceStr;
                TradeSideStr = TradeSideStr.TrimEnd();

                if (OrderSide == OrderSides.Buy)
                {
                    OrderDetails.Append(TAB_SPACE + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_BUY_LIMIT",
                                                                        new object[]
                                                                {
                                                                    OrderAmount,
                                                                    this.buttonDealtCcy.Content,
                                                                    TradeSideStr
                                                                }));
                }
                else if (OrderSide == OrderSides.Sell)
                {
                    OrderDetails.Append(TAB_SPACE + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_SELL_LIMIT",
                                                                        new object[]
                                                            {
                                                                OrderAmount,
                                                                this.buttonDealtCcy.Content,
                                                                TradeSideStr
                                                            }));
                }

                var hideShowAmountTag = true;
                if (this.userOptions != null)
                {
                    hideShowAmountTag = this.userOptions.ICCOptionsObj.OrderEntryOptionsObj.HideShowAmount;
                }

                if (this.referenceMarketRateControl.rbOMSManual.IsChecked == false &&
                    !hideShowAmountTag)
                {
                    OrderDetails.AppendLine();
                    OrderDetails.Append(TAB_SPACE + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_SHOW_SIZE", new object[] { ShowAmountStr }));
                }
            }

            return OrderDetails.ToString();
        }

        /// <summary>
        /// The limit line comes first, then the if-done legs when if-done and at least one leg are
        /// ticked, then the start and expiry footer.
        /// </summary>
        private string GetLimitOrderSummaryWithFooter(TradeSide TradeSide, OrderSides OrderSide, string OrderAmount, string PriceStr, string ShowAmountStr)
        {
            StringBuilder OrderDetails = new StringBuilder();

            if (this.validationResult != null && this.validationResult.IsValid)
            {
                OrderDetails.Append(this.GetLimitOrderSummary(TradeSide, OrderSide, OrderAmount, PriceStr, ShowAmountStr));

                if((this.ifDoneOrderControl.checkBoxIfDone.IsChecked ?? false)
                    && ((this.ifDoneOrderControl.checkBoxTPLimit.IsChecked ?? false)
                        || (this.ifDoneOrderControl.checkBoxSLTrigger.IsChecked ?? false)))
                {
                    OrderDetails.AppendLine();
                    OrderDetails.Append(this.GetIfDoneOrderSummary(TradeSide, OrderSide, OrderAmount));
                }
                
                    OrderDetails.AppendLine();
                OrderDetails.Append(this.GetFooterOrderSummary());
            }

            return OrderDetails.ToString();
        }

        /// <summary>
        /// Stop line: "&gt;=" for a buy and "&lt;=" for a sell, the reverse of the limit
        /// comparison, together with the trigger type. It returns empty text if validation failed.
        /// </summary>
        private string GetStopOrderSummary(TradeSide TradeSide, OrderSides OrderSide, string OrderAmount, string PriceStr, string TriggerStr)
        {
            string OrderDetails = String.Empty ;

            if (this.validationResult != null && this.validationResult.IsValid)
            {
                string TradeSideStr = TradeSide == TradeSide.Buy ? ">=" : "<=";
                TradeSideStr += PriceStr;
                TradeSideStr = TradeSideStr.TrimEnd();

                 if (OrderSide == OrderSides.Buy)
                {
                    OrderDetails = TAB_SPACE + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_BUY_STOP", new object[]{
                                                                        OrderAmount,
                                                                        this.buttonDealtCcy.Content,
                                                                        TriggerStr,
                                                                        TradeSideStr
                                                                    });
                }
                else if (OrderSide == OrderSides.Sell)
                {
                    OrderDetails = TAB_SPACE + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_SELL_STOP", new object[]{
                                                                        OrderAmount,
                                                                        this.buttonDealtCcy.Content,
                                                                        TriggerStr,
                                                                        TradeSideStr
                                                                    });
                }
            }

            return OrderDetails;
        }

        /// <summary>
        /// Same layout as the limit version, built around the stop line.
        /// </summary>
        private string GetStopOrderSummaryWithFooter(TradeSide TradeSide, OrderSides OrderSide, string OrderAmount, string PriceStr, string TriggerStr)
        {
            StringBuilder OrderDetails = new StringBuilder();

            if (this.validationResult != null && this.validationResult.IsValid)
            {
                OrderDetails.Append(this.GetStopOrderSummary(TradeSide, OrderSide, OrderAmount, PriceStr, TriggerStr));

                if ((this.ifDoneOrderControl.checkBoxIfDone.IsChecked ?? false)
                    && ((this.ifDoneOrderControl.checkBoxTPLimit.IsChecked ?? false)
                        || (this.ifDoneOrderControl.checkBoxSLTrigger.IsChecked ?? false)))
                {
                    OrderDetails.AppendLine();
                    OrderDetails.Append(this.GetIfDoneOrderSummary(TradeSide, OrderSide, OrderAmount));
                }

                OrderDetails.AppendLine();
                OrderDetails.Append(this.GetFooterOrderSummary());
            }

            return OrderDetails.ToString();
        }


        /// <summary>
        /// The stop-limit line carries both the limit price from the stop-limit control and the
        /// trigger comparison; the if-done legs and footer follow.
        /// </summary>
        private string GetStopLimitOrderSummary(TradeSide TradeSide, OrderSides OrderSide, string OrderAmount, string PriceStr, string TriggerStr)
        {
            StringBuilder OrderDetails = new StringBuilder(); 

            string PriceStr1 = this.priceControlStopLimit.GetFormattedPrice();

            if (this.validationResult != null && this.validationResult.IsValid)
            {
                string TradeSideStr = TradeSide == TradeSide.Buy ? ">=" : "<=";
                TradeSideStr += PriceStr;
                TradeSideStr = TradeSideStr.TrimEnd();

                if (OrderSide == OrderSides.Buy)
                {
                    OrderDetails.Append(TAB_SPACE + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_BUY_STOP_LMT",
                                                                                new object[]
                                                                    {
                                                                        OrderAmount,
                                                                        this.buttonDealtCcy.Content,
                                                                        PriceStr1.TrimEnd(),
                                                                        TriggerStr,
                                                                        TradeSideStr
                                                                    }));
                }
                else if (OrderSide == OrderSides.Sell)
                {
                    OrderDetails.Append(TAB_SPACE + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_SELL_STOP_LMT",
                                                                                new object[]
                                                                    {
                                                                        OrderAmount,
                                                                        this.buttonDealtCcy.Content,
                                                                        PriceStr1.TrimEnd(),
                                                                        TriggerStr,
                                                                        TradeSideStr
                                                                    }));
                }

                if((this.ifDoneOrderControl.checkBoxIfDone.IsChecked ?? false)
                    && ((this.ifDoneOrderControl.checkBoxTPLimit.IsChecked ?? false)
                        || (this.ifDoneOrderControl.checkBoxSLTrigger.IsChecked ?? false)))
                {
                    OrderDetails.AppendLine();
                    OrderDetails.Append(this.GetIfDoneOrderSummary(TradeSide, OrderSide, OrderAmount));
                }

                OrderDetails.AppendLine();
                OrderDetails.Append(this.GetFooterOrderSummary());
            }

            return OrderDetails.ToString();
        }

        /// <summary>
        /// The market summary states the range when the range box has a value, or a plain market
        /// line otherwise; the amount is used only by the if-done legs.
        /// </summary>
        private string GetMarketOrderSummary(TradeSide TradeSide, OrderSides OrderSide, string OrderAmount)
        {
            StringBuilder OrderDetails = new StringBuilder();

            if (this.validationResult != null && this.validationResult.IsValid)
            {
                if (this.numericUpDownRange.Value != null)
                {
                    OrderDetails.Append(TAB_SPACE + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_MARKET_RANGE", new object[] { this.numericUpDownRange.ContentText }));
                }
                else
                {
                    OrderDetails.Append(TAB_SPACE + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_MARKET"));
                }

                if ((this.ifDoneOrderControl.checkBoxIfDone.IsChecked ?? false)
                    && ((this.ifDoneOrderControl.checkBoxTPLimit.IsChecked ?? false)
                        || (this.ifDoneOrderControl.checkBoxSLTrigger.IsChecked ?? false)))
                {
                    OrderDetails.AppendLine();
                    OrderDetails.Append(this.GetIfDoneOrderSummary(TradeSide, OrderSide, OrderAmount));
                }

                OrderDetails.AppendLine();
                OrderDetails.Append(this.GetFooterOrderSummary());
            }

            return OrderDetails.ToString();
        }

        /// <summary>
        /// Each leg appears only when its price is non-zero, with a line break between them only
        /// when both appear. Prices use decimal ToString rather than the pair's formatter, and both
        /// legs share the main trigger combo's choice.
        /// </summary>
        private string GetTPSLOrderSummary(TradeSide TradeSide, OrderSides OrderSideInBaseCcy, OrderSides OrderSide, string OrderAmount,  string ShowAmount)
        {
            StringBuilder OrderDetails = new StringBuilder();
                        
            if (this.validationResult != null && this.validationResult.IsValid)
            {
                decimal limitPrice = this.tpSlOrderConfigurationControl.GetLimitPrice(OrderSideInBaseCcy);
                if(limitPrice != 0)
                {
                    OrderDetails.Append(this.ID_TPSL_ORDER1_SUMMARY);
                    OrderDetails.AppendLine();
                    OrderDetails.Append(this.GetLimitOrderSummary(TradeSide, OrderSide, OrderAmount, limitPrice.ToString(), ShowAmount));
                }

                decimal stopPrice = this.tpSlOrderConfigurationControl.GetStopPrice(OrderSideInBaseCcy);
                if(stopPrice != 0)
                {
                    if (limitPrice != 0)
                        OrderDetails.AppendLine();

                    OrderDetails.Append(this.ID_TPSL_ORDER2_SUMMARY);
                    OrderDetails.AppendLine();
                    OrderDetails.Append(this.GetStopOrderSummary(TradeSide, OrderSide, OrderAmount, stopPrice.ToString(), this.comboTriggerTypes.SelectedItem.ToString()));
                }

                OrderDetails.AppendLine();
                OrderDetails.Append(this.GetFooterOrderSummary());
            }

            return OrderDetails.ToString();
        }

        /// <summary>
        /// Each if-done leg takes the opposite side of the main order and the main order's amount,
        /// and a leg is printed only when ticked with a non-zero price. The take-profit leg shows
        /// the if-done show amount.
        /// </summary>
        private string GetIfDoneOrderSummary(TradeSide TradeSide, OrderSides OrderSide, string OrderAmount)
        {
            StringBuilder OrderDetails = new StringBuilder();

            decimal ifDoneTPLimit = this.ifDoneOrderControl.priceControlTPLimit.GetPrice();
            decimal ifDoneSLTrigger = this.ifDoneOrderControl.priceControlSLTrigger.GetPrice();
            TradeSide ifDoneTrade = TradeSide == TradeSide.Buy ? TradeSide.Sell : TradeSide.Buy;
            OrderSides ifDoneOrderSide = OrderSide == OrderSides.Buy ? OrderSides.Sell : OrderSides.Buy;

            if ((this.ifDoneOrderControl.checkBoxTPLimit.IsChecked ?? false)
                && ifDoneTPLimit != 0)
            {
                OrderDetails.Append(this.ID_IF_DONE_TP_LIMIT_SUMMARY);
                OrderDetails.AppendLine();
                OrderDetails.Append(this.GetLimitOrderSummary(ifDoneTrade, ifDoneOrderSide, OrderAmount, ifDoneTPLimit.ToString(), this.GetIfDoneShowAmount()));
            }


            if ((this.ifDoneOrderControl.checkBoxSLTrigger.IsChecked ?? false)
                && ifDoneSLTrigger != 0)
            {
                if ((this.ifDoneOrderControl.checkBoxTPLimit.IsChecked ?? false)
                && ifDoneTPLimit != 0)
                    OrderDetails.AppendLine();

                OrderDetails.Append(this.ID_IF_DONE_SL_STOP_SUMMARY);
                OrderDetails.AppendLine();
                OrderDetails.Append(this.GetStopOrderSummary(ifDoneTrade, ifDoneOrderSide, OrderAmount, ifDoneSLTrigger.ToString(), this.ifDoneOrderControl.comboTriggerTypes.SelectedItem.ToString()));
            }

            return OrderDetails.ToString();
        }

        /// <summary>
        /// Start and expiry descriptions in the user's date format, or in "dd/MM/yyyy" when options
        /// are absent.
        /// </summary>
        private string GetFooterOrderSummary()
        {
            StringBuilder OrderDetails = new StringBuilder();

            string DateFormat = "dd/MM/yyyy";

            if (this.userOptions != null)
            {
                DateFormat = this.userOptions.ICCOptionsObj.DateFormat;
            }

            OrderDetails.Append(this.orderStartTimeControl.GetStartTimeDescription(DateFormat));
            OrderDetails.AppendLine();
            OrderDetails.Append(this.orderTIFControl.GetTimeInForceDescription(DateFormat));
            return OrderDetails.ToString();
        }

        /// <summary>
        /// Rebuilds the text only while the view exists, its summary is expanded and a pair is
        /// chosen; deal-type orders are skipped. Values are read before ValidateControls runs, and
        /// the per-type builders print details only if that pass found no errors, so an invalid
        /// order shows just the heading line.
        /// </summary>
        private void UpdateOrderSummary()
        {
            if (this.orderEntryView == null || !this.orderEntryView.expanderOrderSummary.IsExpanded
                || string.IsNullOrEmpty(this.orderEntryView.SelectedCcyPair))
                return;

            OrderTypes OrderType = this.orderEntryView.GetSelectedOrderType();
            if (OrderType == OrderTypes.FxDealOrder
                || OrderType == OrderTypes.TpSlDealOrder
                || OrderType == OrderTypes.FxOrder)
                return;

            StringBuilder OrderDetails = new StringBuilder();

            string CcyPairName = this.orderEntryView.SelectedCcyPair;
            string OrderStr = OrderTypesDisplayNameMap.GetDisplayName(OrderType);

            OrderDetails.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_ORDER",
                new object[] { CcyPairName, OrderStr }));
            OrderDetails.AppendLine();

            TradeSide TS = this.GetTradeSide();
            OrderSides side = this.GetOrderSideInDealtCcy();
            OrderSides SideInBaseCcy = this.GetOrderSide();
            string OrderAmount = this.GetOrderAmount();
            string PriceStr = this.GetFormattedPrice();
            string ShowAmount = this.GetShowAmount();
            string TriggerStr = this.comboTriggerTypes.SelectedItem.ToString();
            this.ValidateControls();

            if (OrderType == OrderTypes.LimitOrder)
            {
                OrderDetails.Append(this.GetLimitOrderSummaryWithFooter(TS, side, OrderAmount, PriceStr, ShowAmount));
            }
            else if (OrderType == OrderTypes.MarketOrder)
            {
                OrderDetails.Append(this.GetMarketOrderSummary(TS, side, OrderAmount));
            }
            else if (OrderType == OrderTypes.StopOrder)
            {
                OrderDetails.Append(this.GetStopOrderSummaryWithFooter(TS, side, OrderAmount, PriceStr, TriggerStr));
            }
            else if (OrderType == OrderTypes.StopLimitOrder)
            {
                OrderDetails.Append(this.GetStopLimitOrderSummary(TS, side, OrderAmount, PriceStr, TriggerStr));
            }
            else if (OrderType == OrderTypes.TPSLOrderCategory)
            {
                OrderDetails.Append(this.GetTPSLOrderSummary(TS, SideInBaseCcy, side, OrderAmount, ShowAmount));
            }

            this.orderEntryView.textBlockOrderSummary.Text = OrderDetails.ToString();
        }

        /// <summary>
        /// Reads the requested side's amount combo, taking the editable text first and the selected
        /// item second. The returned string is the one passed by reference to
        /// InputValidator.ValidateAmount, so it carries whatever that call leaves in it.
        /// </summary>
        private string GetOrderAmount()
        {
            string OrderAmount = string.Empty, Listvalue = string.Empty, ErrorMsg = string.Empty;

            OrderSides Side = this.GetOrderSide();
            if (Side == OrderSides.Buy)
            {
                if (this.comboBuyAmount.EditableTextBox != null)
                {
                    OrderAmount = this.comboBuyAmount.EditableTextBox.Text;
                }
                else if (this.comboBuyAmount.SelectedItem != null)
                {
                    OrderAmount = this.comboBuyAmount.SelectedItem.ToString();
                }
            }
            else
            {
                if (this.comboSellAmount.EditableTextBox != null)
                {
                    OrderAmount = this.comboSellAmount.EditableTextBox.Text;
                }
                else if (this.comboSellAmount.SelectedItem != null)
                {
                    OrderAmount = this.comboSellAmount.SelectedItem.ToString();
                }
            }

            Listvalue = OrderAmount;

            if (!string.IsNullOrEmpty(Listvalue))
            {
                bool isValidAmount = InputValidator.ValidateAmount(ref Listvalue, false, this.orderEntryView.SelectedCcyPair, out ErrorMsg);

                if (!isValidAmount)
                {
                    OrderAmount = string.Empty;
                }
            }

            return Listvalue;
        }

        /// <summary>
        /// Returns the requested side's show amount, falling back to that side's order amount when
        /// the box is empty; text that AmountValidator rejects yields an empty string.
        /// </summary>
        private string GetShowAmount()
        {
            string ShowAmount = string.Empty, Listvalue = string.Empty, ErrorMsg = string.Empty;

            OrderSides Side = this.GetOrderSide();
            
            ShowAmount = Side == OrderSides.Buy ? this.textBoxBuyShowAmount.Text : this.textBoxSellShowAmount.Text;
            
            Listvalue = ShowAmount;

            if (ShowAmount == string.Empty)
            {
                ShowAmount = Side == OrderSides.Buy ? this.comboBuyAmount.EditableTextBox.Text : this.comboSellAmount.EditableTextBox.Text;
            }
            else
            {
                bool isValidAmount = AmountValidator.ValidateAmount(ref Listvalue, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(this.userOptions, this.orderEntryView.SelectedCcyPair), out ErrorMsg);

                if (!isValidAmount)
                {
                    ShowAmount = string.Empty;
                }
            }

            return ShowAmount;
        }

        /// <summary>
        /// If-done show amount, falling back to the main order amount when empty; rejected text
        /// yields an empty string.
        /// </summary>
        private string GetIfDoneShowAmount()
        {
            string ShowAmount = string.Empty, Listvalue = string.Empty, ErrorMsg = string.Empty;

            ShowAmount = this.ifDoneOrderControl.textBoxBuyShowAmount.Text;

            Listvalue = ShowAmount;

            if (ShowAmount == string.Empty)
            {
                ShowAmount = this.GetOrderAmount();
            }
            else
            {
                bool isValidAmount = AmountValidator.ValidateAmount(ref Listvalue, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(this.userOptions, this.orderEntryView.SelectedCcyPair), out ErrorMsg);

                if (!isValidAmount)
                {
                    ShowAmount = string.Empty;
                }
            }

            return ShowAmount;
        }

        /// <summary>
        /// Numeric price of the requested side's main price control.
        /// </summary>
        private decimal GetPrice()
        {
            OrderSides Side = this.GetOrderSide();

            decimal Price = Side == OrderSides.Buy ? priceControlBid.GetPrice() : priceControlOffer.GetPrice();

            return Price;
        }

        /// <summary>
        /// Formatted text of the requested side's main price control.
        /// </summary>
        private string GetFormattedPrice()
        {
            OrderSides Side = this.GetOrderSide();

            string PriceStr = Side == OrderSides.Buy ? priceControlBid.GetFormattedPrice() : priceControlOffer.GetFormattedPrice();

            return PriceStr;
        }

        private OrderSides GetOrderSide()
        {
            return this.orderSideRequested;
        }

        /// <summary>
        /// Converts the requested side into the dealt currency: dealing the term currency flips it.
        /// Example: Buy with USD dealt in EUR/USD becomes Sell, since buying EUR means selling USD.
        /// It needs selectedCcyPair to be set.
        /// </summary>
        private OrderSides GetOrderSideInDealtCcy()
        {
            OrderSides Side = this.GetOrderSide();

            if (this.selectedDealtCcy != this.selectedCcyPair.BaseCurrency)
            {
                if (Side == OrderSides.Buy)
                    Side = OrderSides.Sell;
                else
                    Side = OrderSides.Buy;
            }

            return Side;
        }

        /// <summary>
        /// Exposes the requested side to the host.
        /// </summary>
        public OrderSides OrderSideRequested
        {
            get { return this.orderSideRequested; }
        }

        /// <summary>
        /// Exposes the TP/SL control created in Initialize.
        /// </summary>
        public TPSLOrderConfigurationControl TPSLOrderConfigurationControlObj
        {
            get
            {
                return this.tpSlOrderConfigurationControl;
            }
        }

        /// <summary>
        /// The trigger for if-done legs is Buy when buying the base currency or selling the term
        /// currency, and Sell otherwise. Example: a requested Sell with USD dealt in EUR/USD gives
        /// Buy.
        /// </summary>
        private void UpdateIfDoneOrderTriggerSide()
        {
            if (this.selectedCcyPair == null || this.ifDoneOrderControl == null)
                return;

            string dealtCcy = this.buttonDealtCcy.Content.ToString();
            OrderSides trigger = OrderSides.Buy;

            if ((this.orderSideRequested == OrderSides.Buy && this.selectedCcyPair.BaseCurrency == dealtCcy)
                || (this.orderSideRequested == OrderSides.Sell && this.selectedCcyPair.VariableCurrency == dealtCcy))
            {
                trigger = OrderSides.Buy;
            }
            else
            {
                trigger = OrderSides.Sell;
            }

            this.ifDoneOrderControl.UpdateTrigger(trigger);
        }

        /// <summary>
        /// Sets the main trigger from the buy or sell default in the execution options, according
        /// to the requested side.
        /// </summary>
        private void UpdateTriggerSide()
        {
            OrderSides Side = this.GetOrderSide();
            
            if(Side == OrderSides.Buy)
            {
                this.comboTriggerTypes.SelectedItem =
                    this.userOptions.ICCOptionsObj.OrderExecutionOptionsObj.BuyTrigger;
                return;
            }

            this.comboTriggerTypes.SelectedItem =
                    this.userOptions.ICCOptionsObj.OrderExecutionOptionsObj.SellTrigger;
        }

        /// <summary>
        /// For limit, stop, stop-limit and TP/SL orders, enables only the requested side's amount
        /// and label. It then updates both trigger sides and, for non-market orders, loads prices
        /// for that side from the book. Market-data errors are swallowed, so a missing book leaves
        /// the prices as they are.
        /// </summary>
        private void UpdateControlsBasedOnOrderSide()
        {
            OrderTypes OrderType = this.orderEntryView.GetSelectedOrderType();

            if (this.orderSideRequested == OrderSides.Buy)
            {
                if (OrderType == OrderTypes.LimitOrder
                    || OrderType == OrderTypes.TPSLOrderCategory)
                {
                    this.comboBuyAmount.IsEnabled = true;
                    if (!this.textBlockBuy.IsEnabled)
                        this.textBlockBuy.IsEnabled = true;
                    this.comboSellAmount.IsEnabled = false;
                    if (this.textBlockSell.IsEnabled)
                        this.textBlockSell.IsEnabled = false;

                    this.UpdateShowAmountTextBoxBasedOnOrderSide();
                    
                }
                else if (OrderType == OrderTypes.StopOrder
                    || OrderType == OrderTypes.StopLimitOrder)
                {
                    this.comboBuyAmount.IsEnabled = true;
                    if (!this.textBlockBuy.IsEnabled)
                        this.textBlockBuy.IsEnabled = true;
                    this.comboSellAmount.IsEnabled = false;
                    if (this.textBlockSell.IsEnabled)
                        this.textBlockSell.IsEnabled = false;
                }
            }
            else if (this.orderSideRequested == OrderSides.Sell)
            {
                if (OrderType == OrderTypes.LimitOrder
                    || OrderType == OrderTypes.TPSLOrderCategory)
                {
                    this.comboBuyAmount.IsEnabled = false;
                    if (this.textBlockBuy.IsEnabled)
                        this.textBlockBuy.IsEnabled = false;
                    this.comboSellAmount.IsEnabled = true;
                    if (!this.textBlockSell.IsEnabled)
                        this.textBlockSell.IsEnabled = true;

                    this.UpdateShowAmountTextBoxBasedOnOrderSide();
                }
                else if (OrderType == OrderTypes.StopOrder
                            || OrderType == OrderTypes.StopLimitOrder)
                {
                    this.comboBuyAmount.IsEnabled = false;
                    if (this.textBlockBuy.IsEnabled)
                        this.textBlockBuy.IsEnabled = false;
                    this.comboSellAmount.IsEnabled = true;
                    if (!this.textBlockSell.IsEnabled)
                        this.textBlockSell.IsEnabled = true;
                }
            }

            this.UpdateIfDoneOrderTriggerSide();
            this.UpdateTriggerSide();

            if(OrderType == OrderTypes.MarketOrder)
            {
                return;
            }

            //Update the market rates for the selected order side
            try
            {
                MarketDataBook data = null;
                try
                {
                    data = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(this.orderEntryView.ViewId);
                }
                catch { }

                if (data == null)
                    return;

                DataSrcRate bidUpdateProperties = GetMarketRate(data, true);
                DataSrcRate offerUpdateProperties = GetMarketRate(data, false);

                if(OrderType == OrderTypes.TPSLOrderCategory)
                {
                    if (this.orderSideRequested == OrderSides.Buy)
                    {
                        this.tpSlOrderConfigurationControl.UpdateBidPriceControls(bidUpdateProperties);
                    }
                    else
                    {
                        this.tpSlOrderConfigurationControl.UpdateOfferPriceControls(offerUpdateProperties);
                    }
                }
                else
                {
                    this.UpdatePriceControls(bidUpdateProperties, offerUpdateProperties);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Limit orders allow a show amount only on the requested side and only in OMS auto mode.
        /// TP/SL allows it on the requested side, stop types disable both, and market orders enable
        /// both.
        /// </summary>
        private void UpdateShowAmountTextBoxBasedOnOrderSide()
        {
            OrderTypes OrderType = this.orderEntryView.GetSelectedOrderType();
            if (this.orderSideRequested == OrderSides.Buy)
            {
                if (OrderType == OrderTypes.LimitOrder)
                {
                    this.textBoxBuyShowAmount.IsEnabled = this.referenceMarketRateControl.rbOMSAuto.IsChecked.Value;
                    this.textBoxSellShowAmount.IsEnabled = false;
                }
                else if(OrderType == OrderTypes.TPSLOrderCategory)
                {
                    this.textBoxBuyShowAmount.IsEnabled = true;
                    this.textBoxSellShowAmount.IsEnabled = false;
                }
            }
            else if (this.orderSideRequested == OrderSides.Sell)
            {
                if (OrderType == OrderTypes.LimitOrder)
                {
                    this.textBoxBuyShowAmount.IsEnabled = false;
                    this.textBoxSellShowAmount.IsEnabled = this.referenceMarketRateControl.rbOMSAuto.IsChecked.Value;
                }
                else if(OrderType == OrderTypes.TPSLOrderCategory)
                {
                    this.textBoxBuyShowAmount.IsEnabled = false;
                    this.textBoxSellShowAmount.IsEnabled = true;
                }
            }

            if(OrderType == OrderTypes.StopOrder
                    || OrderType == OrderTypes.StopLimitOrder)
            {
                this.textBoxBuyShowAmount.IsEnabled = false;
                this.textBoxSellShowAmount.IsEnabled = false;
            }
            else if (OrderType == OrderTypes.MarketOrder)
            {
                this.textBoxBuyShowAmount.IsEnabled = true;
                this.textBoxSellShowAmount.IsEnabled = true;
            }

        }

        /// <summary>
        /// The requested side's control shows "--" when there is no usable rate, and otherwise the
        /// book price unless the user has overridden a non-zero price. The other side is blanked,
        /// or shows "--" if it has focus.
        /// </summary>
        private void UpdatePriceControls(DataSrcRate BidUpdateProperties, DataSrcRate OfferUpdateProperties)
        {
            if (this.orderSideRequested == OrderSides.Buy)
            {
                if (BidUpdateProperties == null || BidUpdateProperties.BigFigureWithSpread == "--")
                {
                    this.priceControlBid.UpdatePrice("--");
                }
                else if (!this.priceControlBid.PriceOverriden || this.priceControlBid.GetPrice() == 0)
                {
                       
                    this.priceControlBid.UpdatePrice(BidUpdateProperties.BigFigureWithSpread + BidUpdateProperties.PipsWithSpread);
                    
                }


                //update offer price control with empty string unless the focus is there
                this.priceControlOffer.UpdatePrice((this.priceControlOffer.IsFocused) ? "--" : string.Empty);
            }
            else
            {
                if (OfferUpdateProperties == null || OfferUpdateProperties.BigFigureWithSpread == "--")
                {
                    this.priceControlOffer.UpdatePrice("--");
                }
                else if (!this.priceControlOffer.PriceOverriden || this.priceControlOffer.GetPrice() == 0)
                {
                    this.priceControlOffer.UpdatePrice(OfferUpdateProperties.BigFigureWithSpread + OfferUpdateProperties.PipsWithSpread);

                }

                //update bid price control with empty string unless the focus is there
                this.priceControlBid.UpdatePrice((this.priceControlBid.IsFocused) ? "--" : string.Empty);
            }
        }

        /// <summary>
        /// First rate of the chosen book side, or null when the book or that side is empty.
        /// </summary>
        private DataSrcRate GetMarketRate(MarketDataBook MarketDataBookObj, bool BidRate)
        {
            DataSrcRate MarketRateObj = null;

            if (MarketDataBookObj == null)
                return MarketRateObj;

            DataSrcRates Rates = null;
            Rates = BidRate ? MarketDataBookObj.BidRates : MarketDataBookObj.OfferRates;

            if (Rates == null || Rates.Count == 0)
                return MarketRateObj;

            MarketRateObj = Rates[0];
            return MarketRateObj;
        }

        /// <summary>
        /// Pushes the formatter's current decimal separator and number style into the range box and
        /// every price control, including the if-done and TP/SL ones when they exist.
        /// </summary>
        private void UpdateNumberFormat()
        {
            string NumberDecimalSeparator = FormatterBase.Instance.NumberFormatInfoObj.NumberDecimalSeparator;
            if (this.numericUpDownRange.NumberDecimalSeparator != NumberDecimalSeparator)
            {
                this.numericUpDownRange.NumberDecimalSeparator = NumberDecimalSeparator;
            }

            this.priceControlBid.InitializeDecimalSeparator(FormatterBase.Instance.NumberFormatInfoObj, FormatterBase.Instance.NumberStyle);
            this.priceControlOffer.InitializeDecimalSeparator(FormatterBase.Instance.NumberFormatInfoObj, FormatterBase.Instance.NumberStyle);
            this.priceControlStopLimit.InitializeDecimalSeparator(FormatterBase.Instance.NumberFormatInfoObj, FormatterBase.Instance.NumberStyle);

            if(this.ifDoneOrderControl != null)
                this.ifDoneOrderControl.UpdateNumberFormat();

            if (this.tpSlOrderConfigurationControl != null)
            {
                this.tpSlOrderConfigurationControl.UpdateNumberFormat();
            }
        }

        /// <summary>
        /// Fills the GTT time only for non-market orders with GTT selected and a non-zero amount,
        /// using the execution range's expiry in seconds for the pair and amount. Example: an
        /// expiry of 300 sets the picker to 00:05:00.
        /// </summary>
        private void PopulateGTTExpiry()
        {
            OrderTypes OrderType = this.orderEntryView.GetSelectedOrderType();
            if (OrderType == OrderTypes.MarketOrder)
            {
                return;
            }

            OrderExpiryTypes TIF = this.orderTIFControl.GetSelectedTIFType();
            if (TIF != OrderExpiryTypes.GoodTillTime)
            {
                return;
            }

            string OrderAmount = this.GetOrderAmount();
            if (string.IsNullOrEmpty(OrderAmount))
            {
                return;
            }

            Amount OrderAmountObj = new Amount(OrderAmount);
            if (OrderAmountObj.AbsoluteDecimalAmount == 0)
            {
                return;
            }

            FXIExecutionRangeOptions FXIExecutionOptions = userOptions.FXIOptionsObj.GetExecutionRange(this.orderEntryView.SelectedCcyPair, OrderAmountObj.AbsoluteAmount);
            this.orderTIFControl.timePickerTIF.SelectedTime = TimeSpan.FromSeconds(FXIExecutionOptions.Expiry);
        }

        /// <summary>
        /// In OMS manual mode, limit and stop types untick and disable if-done and force start-now
        /// with the start control disabled; otherwise both controls are enabled. Stop types also
        /// preselect trigger item 1 for buys and 0 for sells, and allow changing it only in auto
        /// mode. Expiry choices are then reloaded for the mode.
        /// </summary>
        private void DisplayControlsBasedOnOMSState()
        {
            OrderTypes orderType = this.orderEntryView.GetSelectedOrderType();

            if (this.referenceMarketRateControl.rbOMSManual.IsChecked.ToBool())
            {
                if (orderType == OrderTypes.LimitOrder
                    || orderType == OrderTypes.StopOrder
                    || orderType == OrderTypes.StopLimitOrder)
                {
                    this.ifDoneOrderControl.IsEnabled = false;
                    this.ifDoneOrderControl.checkBoxIfDone.IsChecked = false;

                    string DisplayName = OrderStartTypesDisplayNameMap.GetDisplayNameForValue(OrderStartTypes.StartNow);
                    this.orderStartTimeControl.comboStartTime.SelectedItem = DisplayName;
                    this.orderStartTimeControl.IsEnabled = false;
                }
                else
                {
                    this.ifDoneOrderControl.IsEnabled = true;
                    this.orderStartTimeControl.IsEnabled = true;
                }
            }
            else
            {
                this.ifDoneOrderControl.IsEnabled = true;
                this.orderStartTimeControl.IsEnabled = true;
            }

            if (orderType == OrderTypes.StopOrder || orderType == OrderTypes.StopLimitOrder)
            {
                this.comboTriggerTypes.SelectedIndex = this.orderSideRequested == OrderSides.Buy ? 1 : 0;
                this.comboTriggerTypes.IsEnabled = this.referenceMarketRateControl.rbOMSAuto.IsChecked.Value;
            }

            this.UpdateShowAmountTextBoxBasedOnOrderSide();
            this.LoadTimeInForceDropdown(orderType);

            this.UpdateOrderSummary();
        }

        /// <summary>
        /// Copies the requested side's price into the stop-limit control unless the user has
        /// overridden a non-zero stop-limit price or the control has focus.
        /// </summary>
        private void UpdateStopLimitPrice()
        {
            string bidOfferPrice = string.Empty;
            if (this.orderSideRequested == OrderSides.Buy)
            {
                bidOfferPrice = this.priceControlBid.GetFormattedPrice();
            }
            else
            {
                bidOfferPrice = this.priceControlOffer.GetFormattedPrice();
            }

            decimal lmtPriceCtrlPrice = this.priceControlStopLimit.GetPrice();
            if (!this.priceControlStopLimit.PriceOverriden || lmtPriceCtrlPrice == 0)
            {
                if (!this.priceControlStopLimit.IsFocusedEx)
                    this.priceControlStopLimit.UpdatePrice(bidOfferPrice);
            }
        }

        /// <summary>
        /// Shows or hides both show-amount areas according to options. When hidden, the amount row
        /// shrinks from 54 to 34 pixels, which CalculateControlHeight picks up as a 20 pixel
        /// reduction, and LayoutChanged tells the host.
        /// </summary>
        private void ChangeShowAmountVisibility()
        {
            bool showControls = !userOptions.ICCOptionsObj.OrderEntryOptionsObj.HideShowAmount;
            if (showControls)
            {
                this.gridBuyShowAmount.Visibility =
                this.gridSellShowAmount.Visibility = System.Windows.Visibility.Visible;

                this.rowAmountEntry.Height = new GridLength(ROW_AMOUNT_ENTRY_HEIGHT, GridUnitType.Pixel);
            }
            else
            {
                this.gridBuyShowAmount.Visibility =
                this.gridSellShowAmount.Visibility = System.Windows.Visibility.Collapsed;

                this.rowAmountEntry.Height = new GridLength(34.0, GridUnitType.Pixel);
            }

            this.ifDoneOrderControl.ChangeShowAmountVisibility(showControls);

            //fire the layout changed event
            if (this.LayoutChanged != null)
            {
                this.LayoutChanged(this, new EventArgs());
            }
        }
        #endregion
        #endregion
    }
}

/*
 * Edits the user's order settings: mid-order type, expiry and action at expiry; quick-order
 * time-in-force; per-currency-pair pip increments; default stop trigger sides; and auto-clearing
 * of done orders. The constructor sets defaults, validation bindings and the trigger combos.
 * InitializePostLogin must run next: it stores the global options object and the per-pair helper,
 * applies permissions, loads the TIF combos and only then attaches the control event handlers.
 * PopulateOptions copies stored values into the controls, and ApplyChanges validates and writes
 * them back into the same shared objects. The mid-order and quick-order sections are hidden, and
 * are neither filled nor saved, unless the trading mode is OCX. Focus-loss and grid-cell
 * validation are skipped while IsUserCancelling is true.
 */
namespace PrineLia.UI
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using BrameVan.Common.RefData;
    using BrameVan.Portable;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Utils;
    using System.Linq;

    /// <summary>
    /// Interaction logic for OrderSettingsControl.xaml
    /// </summary>
    public partial class OrderSettingsControl : UserControl
    {
        #region Private Data

        /// <summary>
        /// Shared options object taken from global app data at login. PopulateOptions reads
        /// quick-order, trigger and auto-clear values from this field rather than from its
        /// parameter, and ApplyChanges writes every setting back into it, so it must be set before
        /// either runs.
        /// </summary>
        Options userOptions = null;
        /// <summary>
        /// Supplied to InitializePostLogin; gives access to each currency pair's options and to the
        /// copy-to-all options that ApplyChanges updates.
        /// </summary>
        CcyPairOptionsHelper ccyPairOptionsHelperObj = null;
        /// <summary>
        /// One row per currency pair. PopulatePipIncrementGrid rebuilds it, cell validation and
        /// Apply-to-all edit the rows in place, and ApplyChanges copies each row's Pip into that
        /// pair's options.
        /// </summary>
        Telerik.Windows.Data.RadObservableCollection<PipIncrememnt> quickOrderPipsGridItemSource = new Telerik.Windows.Data.RadObservableCollection<PipIncrememnt>();

        //Following lists will be used while populating mid-order TIF combo
        List<string> midOrderOrderExpiryTypes = null;
        /// <summary>
        /// Filled by a separate GetDisplayNames call and then stripped of the GFX entry;
        /// LoadMidOrderTIFCombo uses it while the OCXRiskNet radio is checked.
        /// </summary>
        List<string> ocxRiskNetOrderExpiryTypes = null;
        /// <summary>
        /// True only while LoadMidOrderTIFCombo refills the mid-order combo, so that the selection
        /// changes caused by the reload do not re-run DisplayMidOrderControlsBasedOnTIF.
        /// </summary>
        bool supressMidOrderTIFSelectionChange = false;
        #endregion

        #region Constructor

        /// <summary>
        /// Does no options work here; InitializePostLogin must follow before PopulateOptions or
        /// ApplyChanges can use the options fields.
        /// </summary>
        public OrderSettingsControl()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it sets values and bindings on the named XAML
            // controls.
            Initialize();
        }

        #endregion

        #region Initialization

        public void InitializePostLogin(CcyPairOptionsHelper CcyPairOptionsHelperObj)
        {
            this.userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            // Hides or disables sections from global permissions and reference data before any
            // combo is filled or any value is shown.
            HandleUserPermissions();
            this.midOrderOrderExpiryTypes = OrderExpiryTypesDisplayNameMap.GetDisplayNames();
            this.ocxRiskNetOrderExpiryTypes = OrderExpiryTypesDisplayNameMap.GetDisplayNames();
            // Removing GFX from this list only is what lets LoadMidOrderTIFCombo offer GFX for
            // Limit and Peg but not for OCXRiskNet.
            this.ocxRiskNetOrderExpiryTypes.Remove(OrderExpiryTypesDisplayNameMap.GetDisplayValue(OrderExpiryTypes.GFX));

            // The mid-order combo starts with the full list; the OCXRiskNet Checked and Unchecked
            // handlers swap the list later.
            OptionsHelper.LoadDropDownList(comboMidOrderTIF, this.midOrderOrderExpiryTypes);
            List<string> qodisplayNames = OrderExpiryTypesDisplayNameMap.GetDisplayNames();
            OptionsHelper.LoadDropDownList(comboBoxTimeInForce, qodisplayNames);

            // Assigned before SubscribeToControlEvents, so OnUpDownPipIncrementValueChanged does
            // not run for this default.
            upDownPipIncrement.Value = 0.5;
            this.ccyPairOptionsHelperObj = CcyPairOptionsHelperObj;
            // Handlers are attached last, so the combo loading and default values above do not
            // trigger the visibility or validation handlers.
            SubscribeToControlEvents();
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Populates the controls from the given options.
        /// </summary>
        /// <param name="OptionsObj">UserOptions object for modification</param>
        public void PopulateOptions(Options OptionsObj)
        {
            // Outside OCX mode the mid-order and quick-order controls are left untouched, because
            // HandleUserPermissions has collapsed them; only the trigger and auto-clear fields
            // below are filled.
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.OCXTradingMode == BrameVan.Portable.GlobalData.OCXTradingModes.OCX)
            {
                // Re-arms the focus-loss and cell validation handlers after a reload.
                IsUserCancelling = false;
                // Mid-order values come from the parameter, while the quick-order values below
                // come from the userOptions field.
                MidOrderOptions midOrderOptionsObj = OptionsObj.FXIOptionsObj.MidOrderOptionsObj;

                OrderTypes orderType = midOrderOptionsObj.OrderType;
                // Once the handlers are attached, checking a radio runs its Checked handler. That
                // handler refreshes the expiry-action radios, reloads the TIF list for OCXRiskNet
                // and validates the duration. A type matching none of the three cases leaves the
                // radios as they were.
                if (orderType == OrderTypes.Limit)
                {
                    radioBtnLimit.IsChecked = true;
                }
                else if (orderType == OrderTypes.PegOrder)
                {
                    radioBtnPeg.IsChecked = true;
                }
                else if (orderType == OrderTypes.OCXRiskNet)
                {
                    radioBtnOCXRiskNet.IsChecked = true;
                }

                // Any stored action other than CancelOrder is shown as Fill.
                if (midOrderOptionsObj.ActionAtOrderExpiry == ActionsAtOrderExpiry.CancelOrder)
                    radioBtnCancel.IsChecked = true;
                else
                    radioBtnFill.IsChecked = true;

                comboMidOrderTIF.Text = OrderExpiryTypesDisplayNameMap.GetDisplayValue(midOrderOptionsObj.OrderExpiryType);
                // The stored expiry time is an int; the numeric up-down takes a double.
                // ValidateMidTIF later accepts it only within 1 to 999, or 3 to 999 for
                // OCXRiskNet.
                upDownMidTIFDuration.Value = (double)midOrderOptionsObj.GTTExpiryTime;

                // The quick-order TIF is stored as an enum name string and parsed
                // case-insensitively, so "gfx" becomes OrderExpiryTypes.GFX before being shown by
                // its display name. Enum.Parse throws on a name that is not in the enum.
                // ApplyChanges stores the value back with ToString, which keeps the round trip
                // consistent.
                comboBoxTimeInForce.Text = OrderExpiryTypesDisplayNameMap.GetDisplayValue((OrderExpiryTypes)Enum.Parse(typeof(OrderExpiryTypes), userOptions.ICCOptionsObj.QuickOrderEntryOptions.LimitOrderTimeInForce, true));
                upDownTIFDuration.Value = (double)userOptions.ICCOptionsObj.QuickOrderEntryOptions.GTTForLimitOrder;
                ///First set the decimal seperator. Then populate the grid. Otherwise
                ///we will get the exception for unknown decimal seperator.
                upDownPipIncrement.NumberDecimalSeparator = Formatter.GetNumberFormatInfoObj().NumberDecimalSeparator;
                // Both radios are driven from one flag, so exactly one of them ends up checked.
                radioBtnQODisplayIncrement.IsChecked = userOptions.ICCOptionsObj.QuickOrderEntryOptions.DisplayValueAsIncremental;
                radioBtnQODisplayPips.IsChecked = !userOptions.ICCOptionsObj.QuickOrderEntryOptions.DisplayValueAsIncremental;
                // Rebuilds the rows from current per-pair options, which discards any unsaved grid
                // edits.
                PopulatePipIncrementGrid();
                //apply default value to ApplyToAll upDown pip increment, but should be the last step
                upDownPipIncrement.Value = 0.5;
            }
            // Trigger sides are stored as display strings and matched against the names
            // LoadTriggerSideDropdown put in both combos.
            string buyTrigger = userOptions.ICCOptionsObj.OrderExecutionOptionsObj.BuyTrigger;
            this.comboBuyTriggerTypes.SelectedItem = buyTrigger;
            string sellTrigger = userOptions.ICCOptionsObj.OrderExecutionOptionsObj.SellTrigger;
            this.comboSellTriggerTypes.SelectedItem = sellTrigger;

            checkBoxAutoClearDoneOrders.IsChecked = userOptions.ICCOptionsObj.OrderEntryOptionsObj.AutoClearDoneOrders;
            checkBoxOffMarketPriceOrderAlert.IsChecked = userOptions.ICCOptionsObj.OrderEntryOptionsObj.DisableOffMarketPriceOrderAlert;
            checkBoxHideShowAmount.IsChecked = userOptions.ICCOptionsObj.OrderEntryOptionsObj.HideShowAmount;
            // Stored as an int and shown as text; ApplyChanges converts it back with
            // Converter.ConvertToInt32.
            textBoxTimeToAutoClearDoneOrders.Text = userOptions.ICCOptionsObj.OrderEntryOptionsObj.TimeToAutoClearDoneOrders.ToString();
        }


        /// <summary>
        /// Re-renders separator-dependent values after the number format changes. This only applies
        /// in OCX mode, the only mode in which the pip grid is shown.
        /// </summary>
        public void HandleNumberFormatChange()
        {
            if (!(BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.OCXTradingMode == BrameVan.Portable.GlobalData.OCXTradingModes.OCX))
                return;

            for (int i = 0; i < quickOrderPipsGridItemSource.Count; i++)
            {
                PipIncrememnt pipIncrementObj = quickOrderPipsGridItemSource[i];
                if (pipIncrementObj != null)
                {
                    // Rebuilds the display text from the numeric Pip instead of converting the old
                    // text, so the previous separator has no effect on the result.
                    pipIncrementObj.PipTick = FormatterBase.Instance.ReplaceDecimalIndicator(Converter.ConvertToString(pipIncrementObj.Pip));
                    pipIncrementObj.DecimalFormat = Formatter.GetNumberFormatInfoObj().NumberDecimalSeparator;
                }
            }

            upDownTIFDuration.Value = upDownTIFDuration.Value;
            // Keeps the Apply-to-all up-down parsing with the same separator as the grid rows.
            upDownPipIncrement.NumberDecimalSeparator = Formatter.GetNumberFormatInfoObj().NumberDecimalSeparator;
        }


        /// <summary>
        /// Validate all the UI Controls before the Order Settings options are applied.
        /// </summary>
        /// <returns>True is all fields are valid, else False</returns>
        public bool ApplyChanges()
        {
            // Validation comes first, so a failure returns false before anything is written to the
            // options.
            if (!ValidateAllControls())
                return false;

            // Mid-order, quick-order and pip settings are saved only in OCX mode; the trigger and
            // auto-clear settings after this block are saved in every mode.
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.OCXTradingMode == BrameVan.Portable.GlobalData.OCXTradingModes.OCX)
            {
                //Mid order
                if (radioBtnLimit.IsChecked == true)
                    userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType = OrderTypes.Limit;
                else if (radioBtnPeg.IsChecked == true)
                    userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType = OrderTypes.PegOrder;
                else if (radioBtnOCXRiskNet.IsChecked == true)
                    userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType = OrderTypes.OCXRiskNet;

                // Only a checked Fill radio saves FillAtMarketOrder; every other state saves
                // CancelOrder.
                userOptions.FXIOptionsObj.MidOrderOptionsObj.ActionAtOrderExpiry = radioBtnFill.IsChecked.Value ? ActionsAtOrderExpiry.FillAtMarketOrder : ActionsAtOrderExpiry.CancelOrder;
                userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderExpiryType = OrderExpiryTypesDisplayNameMap.GetValueFromDisplayName(comboMidOrderTIF.Text);

                // The duration is saved only for GTD; for any other TIF the previously stored
                // GTTExpiryTime stays. The int cast truncates, so 5.7 would be stored as 5.
                if (comboMidOrderTIF.Text == OrderExpiryTypesDisplayNameMap.GTD_DISPLAY_NAME)
                {
                    if (this.upDownMidTIFDuration.Value != null)
                        userOptions.FXIOptionsObj.MidOrderOptionsObj.GTTExpiryTime = (int)this.upDownMidTIFDuration.Value.Value;
                }


                //Quick order
                userOptions.ICCOptionsObj.QuickOrderEntryOptions.LimitOrderTimeInForce = OrderExpiryTypesDisplayNameMap.GetValueFromDisplayName(comboBoxTimeInForce.Text).ToString();

                // The quick-order TIF is saved as the enum name string that PopulateOptions
                // parses. As with the mid order, the duration is written only when GTD is
                // selected.
                if (comboBoxTimeInForce.Text == OrderExpiryTypesDisplayNameMap.GTD_DISPLAY_NAME)
                {
                    if (this.upDownTIFDuration.Value != null)
                        userOptions.ICCOptionsObj.QuickOrderEntryOptions.GTTForLimitOrder = (int)this.upDownTIFDuration.Value.Value;
                }

                userOptions.ICCOptionsObj.QuickOrderEntryOptions.DisplayValueAsIncremental = radioBtnQODisplayIncrement.IsChecked.Value;

                // The Apply-to-all value is read with Value.Value, which requires the up-down to
                // hold a value. OnUpDownPipIncrementLostFocus puts 0.10 back when it is emptied.
                FXICcyPairOptions copyToAllObj = this.ccyPairOptionsHelperObj.GetCopyToAllFXICcyPairOptions();
                copyToAllObj.PricePanelOptionsObj.QuickOrderPipTick = this.upDownPipIncrement.Value.Value;
                // Each row's Pip was validated and rounded on edit, so an edit of "0.46" is saved
                // to its pair as 0.5.
                foreach (PipIncrememnt item in quickOrderPipsGridItemSource)
                {
                    FXICcyPairOptions FXICcyPairOptionsObj = this.ccyPairOptionsHelperObj.GetFXICcyPairOptions(item.CcyPair);
                    FXICcyPairOptionsObj.PricePanelOptionsObj.QuickOrderPipTick = item.Pip;
                }
            }
            userOptions.ICCOptionsObj.OrderExecutionOptionsObj.BuyTrigger = this.comboBuyTriggerTypes.SelectedItem as string;
            userOptions.ICCOptionsObj.OrderExecutionOptionsObj.SellTrigger = this.comboSellTriggerTypes.SelectedItem as string;

            userOptions.ICCOptionsObj.OrderEntryOptionsObj.AutoClearDoneOrders = this.checkBoxAutoClearDoneOrders.IsChecked.Value;
            userOptions.ICCOptionsObj.OrderEntryOptionsObj.DisableOffMarketPriceOrderAlert = checkBoxOffMarketPriceOrderAlert.IsChecked.Value;
            userOptions.ICCOptionsObj.OrderEntryOptionsObj.HideShowAmount = checkBoxHideShowAmount.IsChecked.Value;
            // Saved even when auto-clear is unchecked, because ValidateTimeToAutoClearDoneOrders
            // checks the text only when the box is checked.
            userOptions.ICCOptionsObj.OrderEntryOptionsObj.TimeToAutoClearDoneOrders = Converter.ConvertToInt32(this.textBoxTimeToAutoClearDoneOrders.Text);
            return true;
        }

        public bool ValidateAllControls()
        {
            // Stops at the first failing check, in the order mid-order TIF, quick-order TIF,
            // auto-clear time. Controls after the failure keep whatever error state they already
            // had.
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.OCXTradingMode == BrameVan.Portable.GlobalData.OCXTradingModes.OCX)
            {
                if (!this.ValidateMidTIF())
                {
                    //validation fail
                    return false;
                }
                if (!this.ValidateTIF())
                {
                    //validation fail
                    return false;
                }
            }
            if (!this.ValidateTimeToAutoClearDoneOrders())
            {
                //validation fail
                return false;
            }
            return true;
        }

        /// <summary>
        /// The duration up-downs are cleared only while visible, which is when GTD is selected; the
        /// auto-clear text box is always cleared.
        /// </summary>
        public void ClearErrors()
        {
            if (upDownMidTIFDuration.Visibility == Visibility.Visible)
                UIHelpers.ClearValidationError(upDownMidTIFDuration);
            if (upDownTIFDuration.Visibility == Visibility.Visible)
                UIHelpers.ClearValidationError(upDownTIFDuration);
            UIHelpers.ClearValidationError(textBoxTimeToAutoClearDoneOrders);
        }

        public void ApplyTheme()
        {
            // Every lookup uses `as`, so a missing key or a resource of the wrong type assigns
            // null rather than throwing.
            this.gridOrders.Background = Application.Current.Resources["spFormBackground"] as Brush;

            this.borderMidOrderTitle.Background = Application.Current.Resources["fxipTitleBarBackground"] as Brush;
            this.txtBlockMidOrder.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.txtBlockMidOrder.Foreground = Application.Current.Resources["fxipForeGround"] as Brush;

            this.textBlockMidOrderType.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.textBlockMidOrderType.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;
            this.separator1.Background = Application.Current.Resources["spGroupSeparatorBackground"] as Brush;
            this.radioBtnPeg.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;
            this.radioBtnLimit.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;
            this.radioBtnOCXRiskNet.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;

            this.textAction.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.textAction.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;
            this.separator2.Background = Application.Current.Resources["spGroupSeparatorBackground"] as Brush;
            this.radioBtnCancel.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;
            this.radioBtnFill.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;

            this.textBlockMidOrderTIF.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.textBlockMidOrderTIF.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;
            this.separator1.Background = Application.Current.Resources["spGroupSeparatorBackground"] as Brush;
            this.comboMidOrderTIF.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            this.comboMidOrderTIF.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

            this.upDownMidTIFDuration.Style = Application.Current.Resources["FXIRadNumericUpDownStyle"] as Style;
            // Gives the duration up-down the shared template used to display the errors that
            // UIHelpers.SetValidationError raises.
            this.upDownMidTIFDuration.SetValue(Validation.ErrorTemplateProperty, Application.Current.Resources["validationErrorTemplate"]);
            this.textBlockMidSeconds.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.textBlockMidSeconds.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;

            //------------------------------------------
            this.borderQuickOrderTitle.Background = Application.Current.Resources["fxipTitleBarBackground"] as Brush;
            this.txtBlockQuickOrder.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.txtBlockQuickOrder.Foreground = Application.Current.Resources["fxipForeGround"] as Brush;

            this.textBlockQuickOrderType.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.textBlockQuickOrderType.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;
            this.separator2.Background = Application.Current.Resources["spGroupSeparatorBackground"] as Brush;

            this.textBlockQuickOrderLimit.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.textBlockQuickOrderLimit.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;

            this.comboBoxTimeInForce.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            this.comboBoxTimeInForce.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

            this.upDownTIFDuration.Style = Application.Current.Resources["FXIRadNumericUpDownStyle"] as Style;
            // Same error template as the mid-order duration, so both TIF validations look alike.
            this.upDownTIFDuration.SetValue(Validation.ErrorTemplateProperty, Application.Current.Resources["validationErrorTemplate"]);
            this.textBlockSeconds.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.textBlockSeconds.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;

            textBlockPipIncrement.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            textBlockPipIncrement.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;
            this.gridViewPipIncrement.BorderBrush = Application.Current.Resources["spGridBorderColor"] as Brush;
            this.upDownPipIncrement.Style = Application.Current.Resources["FXIRadNumericUpDownStyle"] as Style;
            this.buttonApplyToAllCcyPairs.Style = Application.Current.Resources["FXIButtonStyle"] as Style;

            //------------------------------------------------
            this.tbDefStopTrigger.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.tbDefStopTrigger.Foreground = Application.Current.Resources["fxipForeGround"] as Brush;
            this.separator3.Background = Application.Current.Resources["spGroupSeparatorBackground"] as Brush;

            this.tbBuy.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.tbBuy.Foreground = Application.Current.Resources["fxipForeGround"] as Brush;
            this.comboBuyTriggerTypes.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            this.comboBuyTriggerTypes.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

            this.tbSell.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.tbSell.Foreground = Application.Current.Resources["fxipForeGround"] as Brush;
            this.comboSellTriggerTypes.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            this.comboSellTriggerTypes.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;
            //-------------------------------------
            this.btnCancel.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
        }

        #endregion

        /// <summary>
        /// checking cancellation is in progress
        /// </summary>
        public bool IsUserCancelling
        { get; set; }

        #region Event Handlers - Pip Increment

        /// <summary>
        /// Validates edits in the pip grid. While IsUserCancelling is true, any edit is accepted so
        /// that cancelling is never blocked.
        /// </summary>
        void OnPipIncrementGridCellValidating(object sender, Telerik.Windows.Controls.GridViewCellValidatingEventArgs e)
        {
            if (IsUserCancelling)
            {
                //Ignore the cell validating event and return
                e.IsValid = true;
                e.ErrorMessage = null;
                return;
            }
            string ErrorCode = string.Empty;
            double NewPipValue = 0;

            // Only the PipTick column is checked; CcyPair is always accepted, and any other column
            // keeps the IsValid value it arrived with.
            switch (e.Cell.Column.UniqueName)
            {
                case "CcyPair":
                    e.IsValid = true;
                    e.ErrorMessage = null;
                    break;
                case "PipTick":
                    // Reads the editor's raw text, because the bound value has not been committed
                    // yet during validation.
                    e.IsValid = IsValidPipIncrement((e.EditingElement as Telerik.Windows.Controls.RadNumericUpDown).ContentText, out NewPipValue, out ErrorCode);
                    break;
            }

            // On failure the cell shows the message as a tooltip. On success the rounded number is
            // written to both PipTick text and Pip, so "0.46" becomes 0.5 in both.
            if (!e.IsValid)
            {
                UIHelpers.SetErrorToolTip(e.Cell, ErrorCode);
                e.ErrorMessage = ErrorCode;
            }
            else
            {
                ToolTipService.SetToolTip(e.Cell, null); // clear tool tip from the cell
                e.ErrorMessage = null; // clear error from property grid
                (e.Row.Item as PipIncrememnt).PipTick = Formatter.FormatDecimalIndicator(Converter.ConvertToString(NewPipValue));
                (e.Row.Item as PipIncrememnt).Pip = NewPipValue;
            }
        }

        /// <summary>
        /// Copies the Apply-to-all value into every grid row. It changes only the rows; the
        /// per-pair options are updated later by ApplyChanges. An empty up-down makes this do
        /// nothing.
        /// </summary>
        void OnApplyToAllCcyPairsClick(object sender, RoutedEventArgs e)
        {
            //(set to all quick orders are not associated with correct ccy)
            if (!this.upDownPipIncrement.Value.HasValue)
            {//check valid value
                return;
            }

            for (int i = 0; i < this.quickOrderPipsGridItemSource.Count; i++)
            {
                PipIncrememnt pipIncrementObj = this.quickOrderPipsGridItemSource[i];
                pipIncrementObj.PipTick = Formatter.FormatDecimalIndicator(Converter.ConvertToString(this.upDownPipIncrement.Value.Value));
                pipIncrementObj.Pip = this.upDownPipIncrement.Value.Value;
            }

            // Rebind refreshes the grid so that the rows changed above are shown.
            this.gridViewPipIncrement.Rebind();//need to refresh the column datasource
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Shows or hides the quick-order duration controls for the newly selected TIF.
        /// </summary>
        void OnTimeInForceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DisplayQuickOrderControls();
        }

        /// <summary>
        /// Fix for mantis 10686
        /// Starting with a blank ApplyToAll default Pips field, enter a numeric values into the field – the   
        /// Apply to all CCY pairs’ button could be clicked to apply that entry into the Pips, if the   
        /// value is completely deleted, the ApplyAll… button should be disabled
        /// </summary>
        void OnUpDownPipIncrementValueChanged(object sender, Telerik.Windows.Controls.RadRangeBaseValueChangedEventArgs e)
        {
            // Works together with OnUpDownPipIncrementPreviewKeyUp: this handler covers typed
            // values and the key-up handler covers deletion.
            if (this.upDownPipIncrement.Value.HasValue)
            {
                this.buttonApplyToAllCcyPairs.IsEnabled = true;
            }
            else
            {
                this.buttonApplyToAllCcyPairs.IsEnabled = false;
            }
        }
        /// <summary>
        /// This is a special case case for ApplyToAll   
        /// Pips field: when a value is not null and set into the field, the Value property is changed   
        /// first, but if the value is completely deleted, ContentText is changed first, so we need these   
        /// both controls.
        /// </summary>
        void OnUpDownPipIncrementPreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Checks the raw text because, as described above, it changes before Value does when
            // the field is cleared.
            if (this.upDownPipIncrement.ContentText == string.Empty)
            {
                this.buttonApplyToAllCcyPairs.IsEnabled = false;
            }
            else
            {
                this.buttonApplyToAllCcyPairs.IsEnabled = true;
            }
        }

        /// <summary>
        /// Swallowing both minus keys prevents negative input in the pip editor;
        /// IsValidPipIncrement rejects non-positive values anyway.
        /// </summary>
        void OnGridPipPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Marking the event handled cancels the focus change, so focus stays on the quick-order
        /// duration until it is valid.
        /// </summary>
        void OnUpDownTIFDurationPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (this.IsUserCancelling)
            {
                return;
            }

            if (!ValidateTIF())
                e.Handled = true;
        }

        /// <summary>
        /// Shared by the quick-order duration and Apply-to-all up-downs to block typing a minus
        /// sign.
        /// </summary>
        void OnUpDownControlPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Fix for mantis 10686
        /// When the ApplyToAll default Pips field loses focus without a value,
        /// a default value is put back into it.
        /// </summary>
        void OnUpDownPipIncrementLostFocus(object sender, RoutedEventArgs e)
        {
            // Refills an emptied field with 0.10, so ApplyChanges can always read Value.Value.
            if (this.upDownPipIncrement.Value == null ||
                this.upDownPipIncrement.Value == double.NaN)
            {
                this.upDownPipIncrement.Value = 0.10;
            }
        }

        /// <summary>
        /// Discards unsaved edits by reloading every control from the global options, which also
        /// rebuilds the pip grid, and then clears the error markers.
        /// </summary>
        void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            Options userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            PopulateOptions(userOptions);
            ClearErrors();
        }
        #endregion

        #region Event Handlers - Mid order

        /// <summary>
        /// Limit allows the expiry-action radios for any TIF other than GTC; revalidates the
        /// duration with the 1-second minimum.
        /// </summary>
        void OnLimitMidOrderChecked(object sender, RoutedEventArgs e)
        {
            this.EnableActionAtExpiryControls();

            ValidateMidTIF();
        }

        /// <summary>
        /// Peg disables the expiry-action radios; the duration is revalidated with the 1-second
        /// minimum.
        /// </summary>
        void OnPegMidOrderChecked(object sender, RoutedEventArgs e)
        {
            this.EnableActionAtExpiryControls();

            ValidateMidTIF();
        }
        /// <summary>
        /// The TIF list is reloaded before validating, so a GFX selection is replaced first.
        /// ValidateMidTIF then applies the 3-second minimum because the OCXRiskNet radio is now
        /// checked.
        /// </summary>
        void OnOCXRiskNetChecked(object sender, RoutedEventArgs e)
        {
            this.EnableActionAtExpiryControls();

            this.LoadMidOrderTIFCombo();

            //Since OCXRiskNet has only minimum 3 sec needs to be validated.
            ValidateMidTIF();
        }

        /// <summary>
        /// Restores the full TIF list, including GFX; validation is left to the Checked handler of
        /// the radio that was selected instead.
        /// </summary>
        void OnOCXRiskNetUnchecked(object sender, RoutedEventArgs e)
        {
            this.LoadMidOrderTIFCombo();
        }

        void OnMidOrderTIFSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores the selection changes raised while LoadMidOrderTIFCombo refills the combo.
            if (supressMidOrderTIFSelectionChange)
                return;

            DisplayMidOrderControlsBasedOnTIF();
        }

        void OnUpDownMidTIFPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (this.IsUserCancelling)
            {
                return;
            }

            // Handling the event keeps focus on the mid-order duration while it is invalid.
            if (!ValidateMidTIF())
                e.Handled = true;
        }

        void OnUpDownMidTIFPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
            {
                e.Handled = true;
            }
        }
        #endregion

        #region Event Handlers - Common (Auto Clear Done Orders)

        /// <summary>
        /// Only marks the error; unlike the duration up-downs, focus is not held here.
        /// </summary>
        void OnTimeToAutoClearDoneOrdersLostFocus(object sender, RoutedEventArgs e)
        {
            if (this.IsUserCancelling)
                return;

            ValidateTimeToAutoClearDoneOrders();
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Outside OCX mode, both order rows get zero height and their grids are collapsed. The
        /// enable rules below run in every mode: the mid-order group is enabled if CLOB or RiskNet
        /// is on, the OCXRiskNet radio follows RiskNet, and Limit and Peg follow CLOB. The
        /// stop-trigger row is hidden when order entry is hidden or stop orders are not allowed.
        /// </summary>
        private void HandleUserPermissions()
        {
            if (!(BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.OCXTradingMode == BrameVan.Portable.GlobalData.OCXTradingModes.OCX))
            {
                rowMidOrder.Height = new GridLength(0);
                rowQuickOrder.Height = new GridLength(0);

                this.gridMidOrders.Visibility = Visibility.Collapsed;
                this.gridQuickOrdersPipsGrid.Visibility = Visibility.Collapsed;
            }

            // The `as` cast gives null if the global object is not an FXIRefData, and the property
            // reads below would then throw.
            FXIRefData fxiRefDataObj = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj as FXIRefData;

            /* Default mid order (group) should be disabled if both CLOB and riskNet is disabled for OCX. */
            if (!fxiRefDataObj.RiskNetRefData.ClobEnabled && !fxiRefDataObj.RiskNetRefData.RiskNetEnabled)
                this.gridMidOrders.IsEnabled = false;
            else
                this.gridMidOrders.IsEnabled = true;

            /* 
             * If OCX RiskNet is disabled for OCX user,  
             * then disable that option for normal orders.
             * 
             *  Limit/Peg check should be done based on the CLOB. 
            */
            radioBtnOCXRiskNet.IsEnabled = fxiRefDataObj.RiskNetRefData.RiskNetEnabled;
            // Limit and Peg share one enabled state, taken from the CLOB flag.
            radioBtnLimit.IsEnabled = radioBtnPeg.IsEnabled = fxiRefDataObj.RiskNetRefData.ClobEnabled;

            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.HideOrderEntry || !BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowStopOrders)
            {
                // Zero height hides the stop-trigger row without removing its controls, which
                // PopulateOptions and ApplyChanges still read and write.
                rowStopTrigger.Height = new GridLength(0);
            }
        }

        /// <summary>
        /// Each call adds another copy of every handler, so this runs once, from
        /// InitializePostLogin.
        /// </summary>
        private void SubscribeToControlEvents()
        {
            //----------------- Event handlers for mid order -------------------------
            this.radioBtnLimit.Checked += new RoutedEventHandler(OnLimitMidOrderChecked);
            this.radioBtnPeg.Checked += new RoutedEventHandler(OnPegMidOrderChecked);
            this.radioBtnOCXRiskNet.Checked += new RoutedEventHandler(OnOCXRiskNetChecked);
            this.radioBtnOCXRiskNet.Unchecked += new RoutedEventHandler(OnOCXRiskNetUnchecked);

            this.upDownMidTIFDuration.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnUpDownMidTIFPreviewKeyDown);
            this.upDownMidTIFDuration.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(this.OnUpDownMidTIFPreviewLostKeyboardFocus);
            comboMidOrderTIF.SelectionChanged += new SelectionChangedEventHandler(OnMidOrderTIFSelectionChanged);

            //----------------- Event handlers for quick order -------------------------
            comboBoxTimeInForce.SelectionChanged += new SelectionChangedEventHandler(OnTimeInForceSelectionChanged);
            this.buttonApplyToAllCcyPairs.Click += new RoutedEventHandler(this.OnApplyToAllCcyPairsClick);
            this.upDownPipIncrement.ValueChanged += new EventHandler<Telerik.Windows.Controls.RadRangeBaseValueChangedEventArgs>(OnUpDownPipIncrementValueChanged);

            this.upDownTIFDuration.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnUpDownControlPreviewKeyDown);
            this.upDownTIFDuration.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(this.OnUpDownTIFDurationPreviewLostKeyboardFocus);

            // The Apply-to-all up-down shares the minus-blocking handler with the quick-order
            // duration up-down.
            this.upDownPipIncrement.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnUpDownControlPreviewKeyDown);
            this.upDownPipIncrement.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(this.OnUpDownPipIncrementPreviewKeyUp);
            this.upDownPipIncrement.LostFocus += new RoutedEventHandler(OnUpDownPipIncrementLostFocus);
            this.btnCancel.Click += new RoutedEventHandler(OnCancelClicked);
        }

        /// <summary>
        /// The expiry-action radios are enabled only for Limit with a selected TIF other than GTC.
        /// For example, Limit with GTD enables them, while Limit with GTC, any Peg, any OCXRiskNet
        /// or no selection disables them.
        /// </summary>
        private void EnableActionAtExpiryControls()
        {
            bool EnableActionAtExpiry = false;

            // ActionAtExpiry is not supported by Peg orders and OCXRiskNet orders.
            if (this.radioBtnPeg.IsChecked == true || this.radioBtnOCXRiskNet.IsChecked == true)
            {
                //nothing to do
            }
            else
            {
                if ((comboMidOrderTIF.SelectedItem != null) && (comboMidOrderTIF.SelectedItem.ToString() != OrderExpiryTypesDisplayNameMap.GTC_DISPLAY_NAME))
                    EnableActionAtExpiry = true;
            }

            this.radioBtnFill.IsEnabled = EnableActionAtExpiry;
            this.radioBtnCancel.IsEnabled = EnableActionAtExpiry;
        }

        /// <summary>
        /// Shows the duration only for GTD. Peg with GTC forces Cancel, then the expiry-action
        /// radios are refreshed. If SelectedItem is null, ToString throws, the empty catch swallows
        /// it, displayGTD stays false and the duration controls are collapsed.
        /// </summary>
        private void DisplayMidOrderControlsBasedOnTIF()
        {
            bool displayGTD = false;

            try
            {
                if (comboMidOrderTIF.SelectedItem.ToString() == OrderExpiryTypesDisplayNameMap.GTD_DISPLAY_NAME)
                    displayGTD = true;

                if (this.radioBtnPeg.IsChecked == true && comboMidOrderTIF.SelectedItem.ToString() == OrderExpiryTypesDisplayNameMap.GTC_DISPLAY_NAME)
                {
                    this.radioBtnCancel.IsChecked = true;
                    this.radioBtnFill.IsChecked = false;
                }

                this.EnableActionAtExpiryControls();
            }
            catch
            { }

            if (displayGTD)
            {
                upDownMidTIFDuration.Visibility = Visibility.Visible;
                textBlockMidSeconds.Visibility = Visibility.Visible;
            }
            else
            {
                upDownMidTIFDuration.Visibility = Visibility.Collapsed;
                textBlockMidSeconds.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Checks the duration only when GTD is selected; for any other TIF it returns true and
        /// leaves any earlier error marker in place. The allowed range is 1 to 999, or 3 to 999
        /// when OCXRiskNet is checked. For example, "2" fails under OCXRiskNet with
        /// ID_INVALID_RANGE_TIF1 but passes otherwise.
        /// </summary>
        private bool ValidateMidTIF()
        {
            bool validationStatus = true;

            if (this.comboMidOrderTIF.Text == OrderExpiryTypesDisplayNameMap.GTD_DISPLAY_NAME)
            {
                if (string.IsNullOrEmpty(this.upDownMidTIFDuration.ContentText))
                {
                    string errMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_NUMBER");
                    UIHelpers.SetValidationError(errMessage, upDownMidTIFDuration);
                    validationStatus = false;
                }
                else
                {
                    // OCXRiskNet requires minimum 3 second duration
                    int minSecValue = 1;
                    string errorCode = "ID_INVALID_RANGE_TIF";

                    if (radioBtnOCXRiskNet.IsChecked == true)
                    {
                        minSecValue = 3;
                        errorCode = "ID_INVALID_RANGE_TIF1";
                    }

                    int duration = 0;
                    // A failed parse leaves duration at 0, below either minimum, so text such as
                    // "5.5" is reported as out of range.
                    Int32.TryParse(this.upDownMidTIFDuration.ContentText, out duration);
                    if (duration < minSecValue || duration > 999)
                    {
                        string errMessage = MessageDisplayUtils.Instance.GetDisplayText(errorCode);
                        UIHelpers.SetValidationError(errMessage, upDownMidTIFDuration);
                        validationStatus = false;
                    }
                    else
                    {
                        UIHelpers.ClearValidationError(upDownMidTIFDuration);
                    }
                }
            }
            return validationStatus;
        }

        private void Initialize()
        {
            // Both durations start at 5, which is inside either allowed range.
            upDownMidTIFDuration.Value = 5;
            upDownTIFDuration.Value = 5;
            // Binds validation to Tag so that UIHelpers can raise and clear errors on these
            // controls.
            UIHelpers.SetValidationBinding(upDownTIFDuration, Control.TagProperty);
            UIHelpers.SetValidationBinding(upDownMidTIFDuration, Control.TagProperty);
            UIHelpers.SetValidationBinding(textBoxTimeToAutoClearDoneOrders, Control.TagProperty);
            this.textBoxTimeToAutoClearDoneOrders.LostFocus += new RoutedEventHandler(this.OnTimeToAutoClearDoneOrdersLostFocus);
            // The trigger combos are filled here, before PopulateOptions selects saved values in
            // them.
            LoadTriggerSideDropdown();
        }

        /// <summary>
        /// Notifications are suspended while clearing and refilling, so the grid sees one refresh
        /// instead of one per row. The rows follow the order of GetCcyPairList.
        /// </summary>
        private void PopulatePipIncrementGrid()
        {
            this.quickOrderPipsGridItemSource.SuspendNotifications();
            this.quickOrderPipsGridItemSource.Clear();
            List<string> ccyPairList = userOptions.FXIOptionsObj.GetCcyPairList();
            string numberDecimalSeparator = Formatter.GetNumberFormatInfoObj().NumberDecimalSeparator;
            foreach (var CcyPair in ccyPairList)
            {
                FXICcyPairOptions FXICcyPairOptionsObj = this.ccyPairOptionsHelperObj.GetFXICcyPairOptions(CcyPair);
                //cache value
                PipIncrememnt ccyPairPipIncrementObj = new PipIncrememnt() { CcyPair = CcyPair, PipTick = Formatter.FormatDecimalIndicator(Converter.ConvertToString(FXICcyPairOptionsObj.PricePanelOptionsObj.QuickOrderPipTick)), Pip = FXICcyPairOptionsObj.PricePanelOptionsObj.QuickOrderPipTick, DecimalFormat = numberDecimalSeparator };

                this.quickOrderPipsGridItemSource.Add(ccyPairPipIncrementObj);
            }
            this.quickOrderPipsGridItemSource.ResumeNotifications();
            gridViewPipIncrement.ItemsSource = this.quickOrderPipsGridItemSource;
        }

        /// <summary>
        /// Writes the Apply-to-all value into one pair's options; a null argument is ignored.
        /// </summary>
        private void ApplyCcyPairOptions(FXICcyPairOptions FXICcyPairOptionsObj)
        {
            if (FXICcyPairOptionsObj == null)
            {
                return;
            }
            FXICcyPairOptionsObj.PricePanelOptionsObj.QuickOrderPipTick = this.upDownPipIncrement.Value.Value;
        }

        /// <summary>
        /// Accepts values above 0 and up to 9.9, parsed with the app's number format and
        /// NumberStyles.Any, then rounds them to one decimal. For example, "9.9" passes, "10" fails
        /// with ID_INVALID_PIP_RANGE, "abc" fails with ID_INVALID_NUMBER and "0.46" returns 0.5.
        /// </summary>
        private bool IsValidPipIncrement(string PipValue, out double NewPipValue, out string ErrorCode)
        {
            ErrorCode = string.Empty;
            bool IsValid = true;
            NewPipValue = 0;

            if (string.IsNullOrEmpty(PipValue))
            {
                IsValid = false;
                ErrorCode = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_NUMBER");
            }
            else
            {
                IsValid = Double.TryParse(PipValue, System.Globalization.NumberStyles.Any, FormatterBase.Instance.NumberFormatInfoObj, out NewPipValue);

                if (IsValid == true)
                {
                    if (NewPipValue <= 0 || NewPipValue > 9.9)
                    {
                        ErrorCode = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_PIP_RANGE");
                        IsValid = false;
                    }
                    else
                    {
                        NewPipValue = Math.Round(NewPipValue, 1);
                    }
                }
                else
                {
                    ErrorCode = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_NUMBER");
                    IsValid = false;
                }
            }

            return IsValid;
        }

        /// <summary>
        /// Same pattern as ValidateMidTIF but for the quick order, with a fixed range of 1 to 999.
        /// Non-GTD selections return true without touching the error marker, and unparsable text
        /// becomes 0 and fails the range check.
        /// </summary>
        private bool ValidateTIF()
        {
            bool validationStatus = true;

            if (this.comboBoxTimeInForce.Text == OrderExpiryTypesDisplayNameMap.GTD_DISPLAY_NAME)
            {
                if (string.IsNullOrEmpty(this.upDownTIFDuration.ContentText))
                {
                    string errMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_NUMBER");
                    UIHelpers.SetValidationError(errMessage, upDownTIFDuration);
                    validationStatus = false;
                }
                else
                {
                    int duration = 0;
                    Int32.TryParse(this.upDownTIFDuration.ContentText, out duration);
                    if (duration <= 0 || duration > 999)
                    {
                        string errMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_RANGE_TIF");
                        UIHelpers.SetValidationError(errMessage, upDownTIFDuration);
                        validationStatus = false;
                    }
                    else
                    {
                        UIHelpers.ClearValidationError(upDownTIFDuration);
                    }
                }
            }

            return validationStatus;
        }

        /// <summary>
        /// Checks the text only when auto-clear is checked: it must be non-empty, a non-zero
        /// positive number and within 1 to 9999, so "10000" fails on range. If the box is unchecked
        /// or all checks pass, any earlier error is cleared.
        /// </summary>
        private bool ValidateTimeToAutoClearDoneOrders()
        {
            string errMessage = string.Empty;
            bool isAutoClearDoneOrdersCheckBoxChecked = this.checkBoxAutoClearDoneOrders.IsChecked.Value;
            if (isAutoClearDoneOrdersCheckBoxChecked == true)
            {
                string timeToClearDoneOrders = this.textBoxTimeToAutoClearDoneOrders.Text;

                if (string.IsNullOrEmpty(timeToClearDoneOrders))
                {
                    errMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_NUMBER");
                    UIHelpers.SetValidationError(errMessage, textBoxTimeToAutoClearDoneOrders);
                    return false;
                }

                if (!Validator.IsNonZeroPositiveNumber(timeToClearDoneOrders))
                {
                    errMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_NUMBER_ERR");
                    UIHelpers.SetValidationError(errMessage, textBoxTimeToAutoClearDoneOrders);
                    return false;
                }

                if (!Validator.IsNumberInRange(timeToClearDoneOrders, 1, 9999))
                {
                    errMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_TIMETOAUTOCLEARDONEORDERS_INVALID_RANGE_ERR");
                    UIHelpers.SetValidationError(errMessage, textBoxTimeToAutoClearDoneOrders);
                    return false;
                }
            }
            UIHelpers.ClearValidationError(textBoxTimeToAutoClearDoneOrders);
            return true;
        }

        /// <summary>
        /// Loads the TIF Dropdown list
        /// If user has not selected any TIF value, then it will set the TIF to GTC as default
        /// If user has a selected a TIF, then it would still show it.
        /// Fix for 8599
        /// </summary>
        private void LoadMidOrderTIFCombo()
        {
            // Load the combo based on whether OCX RiskNet is enabled or disabled. OCXRiskNet does not support GFX orders
            List<string> listCollection;
            // The list depends on the OCXRiskNet radio, which the Checked and Unchecked handlers
            // have just changed.
            if (radioBtnOCXRiskNet.IsChecked == true)
                listCollection = ocxRiskNetOrderExpiryTypes;
            else
                listCollection = midOrderOrderExpiryTypes;

            string selectedExpiryType = string.Empty;
            if (comboMidOrderTIF.SelectedItem != null)
                selectedExpiryType = comboMidOrderTIF.SelectedItem as string;

            // The flag is raised around the reload only, so the reselection below does run the
            // selection handler.
            supressMidOrderTIFSelectionChange = true;
            OptionsHelper.LoadDropDownList(this.comboMidOrderTIF, listCollection);
            supressMidOrderTIFSelectionChange = false;

            // The previous choice is kept only if it is still in the new list. For example, GFX
            // selected before switching to OCXRiskNet is not in the list, so index 0 is selected
            // instead.
            if (string.IsNullOrEmpty(selectedExpiryType) || listCollection.Contains(selectedExpiryType) == false)
            {
                //If no duration was there, then set the duration to GTC
                this.comboMidOrderTIF.SelectedIndex = 0;
            }
            else
            {
                //Restore the duration that user selected
                this.comboMidOrderTIF.SelectedItem = selectedExpiryType;
            }
        }

        /// <summary>
        /// Fix for CSOMA - 4501
        /// </summary>
        private void DisplayQuickOrderControls()
        {
            // Stays false when nothing is selected, because the resulting exception is caught, so
            // the duration controls are collapsed.
            bool displayGTD = false;
            try
            {
                if (comboBoxTimeInForce.SelectedItem.ToString() == OrderExpiryTypesDisplayNameMap.GTD_DISPLAY_NAME)
                    displayGTD = true;
            }
            catch
            { }

            if (displayGTD)
            {
                upDownTIFDuration.Visibility = Visibility.Visible;
                textBlockSeconds.Visibility = Visibility.Visible;
            }
            else
            {
                upDownTIFDuration.Visibility = Visibility.Collapsed;
                textBlockSeconds.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Both trigger combos get the same display names. Clearing first keeps a second load from
        /// duplicating the entries.
        /// </summary>
        private void LoadTriggerSideDropdown()
        {
            List<string> triggerSideCollection = BidOfferDisplayNameMap.GetDisplayNames();

            this.comboBuyTriggerTypes.Items.Clear();
            this.comboSellTriggerTypes.Items.Clear();

            foreach (var triggerSide in triggerSideCollection)
            {
                this.comboBuyTriggerTypes.Items.Add(triggerSide);
                this.comboSellTriggerTypes.Items.Add(triggerSide);
            }
        }

        #endregion
    }
}

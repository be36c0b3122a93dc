/*
 * Lets the user edit trading preferences held in the shared login options object: single- or
 * double-click dealing, order confirmation, market order time in force, fast market multiplier,
 * and a set of per-currency-pair values. The per-pair values are full book rows, trade and ladder
 * sizes, three order amounts, and an execution range grid. InitializePostLogin must run first,
 * because it caches the global options and the per-pair options helper that every other step
 * reads. After that, PopulateOptions fills the controls and ApplyChanges validates and writes them
 * back. Switching the pair combo first validates the previous pair and saves it. Only then does it
 * load the new pair, using prevSelectedCcyPair and activeCcyPair to track which pair the controls
 * hold. Focus-loss and grid cell handlers check each field as it is edited, and IsUserCancelling
 * turns those checks off.
 */
namespace PrineLia.UI
{
    using static BrameVan.Common.Utils.ValidationUtils;
    using BrameVan.Portable.Finance;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Utils;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;
    using GlobalData = BrameVan.Portable.GlobalData;
    using Login_Options = BrameVan.Common.RefData.Options;
    using BrameVan.Common.RefData;

    /// <summary>
    /// Interaction logic for TradingSettingsControl.xaml
    /// </summary>
    public partial class TradingSettingsControl : UserControl
    {
        #region Private Constants
        /// <summary>
        /// Expiry, in seconds, given to every execution range row the user adds; 5 lies inside the
        /// 1 to 999 range that IsValidGTT accepts.
        /// </summary>
        private const int DEFAULT_EXPIRY_IN_SECONDS = 5;
        /// <summary>
        /// Fill-at-market range given to added rows, stored as a double and shown with one decimal;
        /// 0.1 meets the rule in IsValidExecutionRange that this value be above 0 and at most 999.
        /// </summary>
        private const decimal DEFAULT_FILL_AT_MKT_RANGE = 0.1M;
        #endregion

        #region Static Members
        /// <summary>
        /// Defining Command to support delete operation
        /// </summary>
        public static RoutedCommand DeleteCommand = new RoutedCommand();
        #endregion

        #region Private Data Members
        /// <summary>
        /// Taken from the global options in InitializePostLogin. PopulateOptions and ApplyChanges
        /// read and write through this field, so they need InitializePostLogin to have run.
        /// </summary>
        private Login_Options userOptions = null;
        private FXIRefData fxiRefData = null;
        /// <summary>
        /// Supplies the FXICcyPairOptions object for each pair. Every populate and apply step goes
        /// through it, and OnCancelClicked re-initialises it.
        /// </summary>
        private CcyPairOptionsHelper ccyPairOptionsHelperObj = null;
        /// <summary>
        /// Pair whose values the controls showed before the current selection change; it is saved
        /// before the newly selected pair is loaded. An empty value tells
        /// OnCcyPairSelectedIndexChanged to skip that save.
        /// </summary>
        private string prevSelectedCcyPair = null;
        private bool bIsCcyPairSetUpError = false;
        /// <summary>
        /// First entry of the last trade sizes that passed validation. ApplyCcyPairOptions consumes
        /// it once as the price panel default size and then empties it.
        /// </summary>
        private string tradeSizeFirstEntry = String.Empty;
        private bool cellInEditMode = false;
        /// <summary>
        /// At most one confirmation window is kept; its Yes/No handlers are detached before it is
        /// replaced or closed.
        /// </summary>
        private FXICopyToAllCcyPairsConfirmationWindow copyToAllConfirmWindow = null;
        /// <summary>
        /// Set while the pair combo's text is reverted in code, so the selection handler it raises
        /// returns at once instead of validating again.
        /// </summary>
        private bool supressCcypairSelectionChange = false;
        /// <summary>
        /// Pair whose options PopulateCcyPairOptions last loaded into the controls.
        /// ApplyCcyPairOptions(string) only saves when it is asked for this same pair.
        /// </summary>
        private string activeCcyPair;
        #endregion

        #region Constructor
        /// <summary>
        /// InitializeComponent must run before Initialize, because Initialize binds the delete
        /// command and validation to the named elements that the markup creates.
        /// </summary>
        public TradingSettingsControl()
        {
            this.InitializeComponent();
            this.Initialize();
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Initialize the trading settings control options after login
        /// </summary>
        /// <param name="CcyPairOptionsHelperObj"></param>
        public void InitializePostLogin(CcyPairOptionsHelper CcyPairOptionsHelperObj)
        {
            // The as-casts give null when the global objects are of another type; the methods
            // below use userOptions without a null check.
            userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Login_Options;
            fxiRefData = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj as FXIRefData;

            // Cleared before LoadDropDownList refills it, so calling this again does not add the
            // pairs twice.
            this.comboBoxCcyPairs.Items.Clear();
            // The ESP Pro product shows a different caption on the ladder sizes label;
            // FilterControls also hides other rows for it.
            if (BrameVan.Portable.GlobalData.ApplicationInfo.ProductCode == BrameVan.Portable.GlobalData.ProductCodes.FXIESPPro)
            {
                this.textBlockLadderSizes.Text = MessageDisplayUtils.Instance.GetDisplayText("ID_SETTINGS_LADDER_SIZES_LABEL");
            }

            // Fills the pair combo from the FXI options list and the time-in-force combo from the
            // display names of OrderExpiryTypes, which line up with the lookups in PopulateOptions
            // and ApplyChanges.
            List<string> ccypairs = userOptions.FXIOptionsObj.GetCcyPairList();
            OptionsHelper.LoadDropDownList(this.comboBoxCcyPairs, ccypairs);
            List<string> displayList = OrderExpiryTypesDisplayNameMap.GetDisplayNames();
            OptionsHelper.LoadDropDownList(this.comboBoxTimeInForce, displayList);
            // The helper is stored before any event is subscribed, because the selection and copy
            // handlers use it as soon as they fire.
            this.ccyPairOptionsHelperObj = CcyPairOptionsHelperObj;
            this.SubscribeToControlEvents();
            // Hides rows according to product and permissions; this has to follow
            // InitializeComponent, so it runs here rather than in the constructor.
            this.FilterControls();
        }

        /// <summary>
        /// Populates Options to be displayed on the controls
        /// </summary>
        /// <param name="OptionsObj"></param>
        public void PopulateOptions(Login_Options OptionsObj)
        {
            // Reset so the focus-loss and cell validation handlers check input again after an
            // earlier cancel.
            this.IsUserCancelling = false;
            // Emptied so that any selection change raised while the list is reloaded and the text
            // is set below does not save the old pair's values.
            this.prevSelectedCcyPair = String.Empty;

            // Both radio buttons are set explicitly, so their state does not depend on group
            // behaviour.
            if (this.userOptions.FXIOptionsObj.SingleClickDealing)
            {
                this.RadioButtonSingleClick.IsChecked = true;
                this.RadioButtonDoubleClick.IsChecked = false;
            }
            else
            {
                this.RadioButtonDoubleClick.IsChecked = true;
                this.RadioButtonSingleClick.IsChecked = false;
            }

            this.checkBoxConfirmOrderSubmission.IsChecked = this.userOptions.FXIOptionsObj.ConfirmOrderSubmission;
            // The stored time in force is parsed case-insensitively into OrderExpiryTypes and
            // shown by its display name. Enum.Parse throws when the stored text names no member.
            this.comboBoxTimeInForce.Text = OrderExpiryTypesDisplayNameMap.GetDisplayValue((OrderExpiryTypes)Enum.Parse(typeof(OrderExpiryTypes), this.userOptions.ICCOptionsObj.PriceTakingOptionsObj.MarketOrderTimeInForce, true));

            List<string> ccypairs = userOptions.FXIOptionsObj.GetCcyPairList();
            OptionsHelper.LoadDropDownList(this.comboBoxCcyPairs, ccypairs);
            // ESP Pro keeps its selected pair on the market maker options; other products keep it
            // on the FXI options.
            string selectedCcyPair = BrameVan.Portable.GlobalData.ApplicationInfo.ProductCode == BrameVan.Portable.GlobalData.ProductCodes.FXIESPPro ? this.userOptions.ICCOptionsObj.MarketMakerOptionsObj.SelectedCcyPair : this.userOptions.FXIOptionsObj.SelectedCcyPair;
            // Falls back to the first pair when none is stored or the stored one is not in the
            // list; this needs the list to hold at least one pair.
            if (string.IsNullOrEmpty(selectedCcyPair) || !this.comboBoxCcyPairs.Items.Contains(selectedCcyPair))
            {
                //select any ccypair for disaply by default
                selectedCcyPair = ccypairs[0];
            }
            this.upDownFastMarketMultiplier.Value = this.userOptions.FXIOptionsObj.FastMarketMultiplier;
            OptionsHelper.SetComboBoxText(this.comboBoxCcyPairs, selectedCcyPair);
            // Loads using the combo's resulting text rather than selectedCcyPair, so the controls
            // match whatever SetComboBoxText actually selected.
            this.PopulateCcyPairOptions(comboBoxCcyPairs.Text);
            // Recorded so that the next pair switch saves the values of the pair now shown.
            prevSelectedCcyPair = this.comboBoxCcyPairs.Text;
        }
        /// <summary>
        /// Validate and apply the settings
        /// </summary>
        /// <returns></returns>
        public bool ApplyChanges()
        {
            // Nothing is written unless the shown pair's values validate; validation also focuses
            // the first bad field.
            if (!this.ValidateControls())
            {
                return false;
            }

            // A null IsChecked is stored as false, here and for the other check states below.
            this.userOptions.FXIOptionsObj.SingleClickDealing = RadioButtonSingleClick.IsChecked.HasValue ? RadioButtonSingleClick.IsChecked.Value : false;
            // Turns the chosen display name back into an OrderExpiryTypes value and stores its
            // name, the reverse of the lookup in PopulateOptions.
            this.userOptions.ICCOptionsObj.PriceTakingOptionsObj.MarketOrderTimeInForce = OrderExpiryTypesDisplayNameMap.GetValueFromDisplayName(this.comboBoxTimeInForce.Text).ToString();
            this.userOptions.FXIOptionsObj.ConfirmOrderSubmission = this.checkBoxConfirmOrderSubmission.IsChecked.HasValue ? this.checkBoxConfirmOrderSubmission.IsChecked.Value : false;
            // Limit orders are given the market order time in force and GTT value, so after each
            // apply the two order types match.
            this.userOptions.ICCOptionsObj.PriceTakingOptionsObj.LimitOrderTimeInForce = userOptions.ICCOptionsObj.PriceTakingOptionsObj.MarketOrderTimeInForce;
            this.userOptions.ICCOptionsObj.PriceTakingOptionsObj.GTTForLimitOrder = userOptions.ICCOptionsObj.PriceTakingOptionsObj.GTTForMarketOrder;
            // Nullable.Value throws if the up-down has no value, so this needs a value in the
            // multiplier box.
            this.userOptions.FXIOptionsObj.FastMarketMultiplier = this.upDownFastMarketMultiplier.Value.Value;
            // Validates again and saves the per-pair values only if the combo text still names
            // activeCcyPair; its result is not checked here.
            this.ApplyCcyPairOptions(this.comboBoxCcyPairs.Text);
            return true;
        }

        /// <summary>
        /// Validates the options of the selected currency pair
        /// </summary>
        /// <returns></returns>
        public bool ValidateControls()
        {
            // Only the per-pair fields of the pair now shown are checked; the dealing style, time
            // in force and multiplier are not validated here.
            if (!this.ValidateCcyPairOptions(this.comboBoxCcyPairs.Text))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears the validation errors of the input controls
        /// </summary>
        public void ClearErrors()
        {
            // Clears the error state on the six text boxes that Initialize prepared for
            // validation.
            UIHelpers.ClearValidationError(this.textBoxTradeSizes);
            UIHelpers.ClearValidationError(this.textBoxFullbookRows);
            UIHelpers.ClearValidationError(this.textBoxLadderSizes);
            UIHelpers.ClearValidationError(this.textBoxMaxNotionalAmount);
            UIHelpers.ClearValidationError(this.textBoxOrderAmount);
            UIHelpers.ClearValidationError(this.textBoxMaxShowAmount);
        }

        /// <summary>
        /// Applies the current theme resources to the controls
        /// </summary>
        public void ApplyTheme()
        {
            // Each resource is looked up by key. The as-casts give null when an entry is of
            // another type, and that null is then assigned to the control.
            ResourceDictionary resources = Application.Current.Resources;
            FontFamily fontFamily = resources["FXIFontName"] as FontFamily;
            Brush labelForeground = resources["spLabelForeground"] as Brush;
            Brush separatorBackground = resources["spGroupSeparatorBackground"] as Brush;
            Style radioButtonStyle = resources["FXIRadioButtonStyle"] as Style;
            Style textBoxStyle = resources["FXITextBoxStyle"] as Style;
            Style checkBoxStyle = resources["FXISettingsCheckBoxStyle"] as Style;
            Style buttonStyle = resources["FXIButtonStyle"] as Style;
            Style comboItemContainerStyle = resources["FXIComboItemContainerStyle"] as Style;
            // Kept as object because it is applied through SetValue on
            // Validation.ErrorTemplateProperty, not through a typed property.
            object errorTemplate = resources["validationErrorTemplate"];

            this.gridTradingSettings.Background = resources["spFormBackground"] as Brush;
            this.textBlockTradingStyle.FontFamily = fontFamily;
            this.textBlockTradingStyle.Foreground = labelForeground;
            this.separator1.Background = separatorBackground;
            this.RadioButtonSingleClick.Style = radioButtonStyle;
            this.RadioButtonDoubleClick.Style = radioButtonStyle;
            this.textBlockFastMarket.FontFamily = fontFamily;
            this.textBlockFastMarket.Foreground = labelForeground;
            this.upDownFastMarketMultiplier.Style = resources["FXIRadNumericUpDownStyle"] as Style;
            this.textBlockTimeInForce.FontFamily = fontFamily;
            this.textBlockTimeInForce.Foreground = labelForeground;
            this.comboBoxTimeInForce.Style = resources["FXIComboBoxStyle"] as Style;
            this.comboBoxTimeInForce.ItemContainerStyle = comboItemContainerStyle;
            this.comboBoxCcyPairs.FontFamily = fontFamily;
            this.comboBoxCcyPairs.Style = resources["IntelliComboStyle"] as Style;
            this.comboBoxCcyPairs.ItemContainerStyle = comboItemContainerStyle;
            this.separator2.Background = separatorBackground;

            this.textBlockTradeSizes.FontFamily = fontFamily;
            this.textBlockTradeSizes.Foreground = labelForeground;
            this.textBoxTradeSizes.FontFamily = fontFamily;
            this.textBoxTradeSizes.Style = textBoxStyle;
            // Gives this box the themed template for how a validation error is drawn; the other
            // amount and size boxes get the same template below.
            this.textBoxTradeSizes.SetValue(System.Windows.Controls.Validation.ErrorTemplateProperty, errorTemplate);

            this.textBlockLadderSizes.FontFamily = fontFamily;
            this.textBlockLadderSizes.Foreground = labelForeground;
            this.textBoxLadderSizes.FontFamily = fontFamily;
            this.textBoxLadderSizes.Style = textBoxStyle;
            this.textBoxLadderSizes.SetValue(System.Windows.Controls.Validation.ErrorTemplateProperty, errorTemplate);

            // The full book rows box only receives the text box style, with no font or error
            // template set here.
            this.textBoxFullbookRows.Style = textBoxStyle;

            this.textBlocMaxNotionalAmount.FontFamily = fontFamily;
            this.textBlocMaxNotionalAmount.Foreground = labelForeground;
            this.textBoxMaxNotionalAmount.FontFamily = fontFamily;
            this.textBoxMaxNotionalAmount.Style = textBoxStyle;
            this.textBoxMaxNotionalAmount.SetValue(System.Windows.Controls.Validation.ErrorTemplateProperty, errorTemplate);

            this.textBlockOrderAmount.FontFamily = fontFamily;
            this.textBlockOrderAmount.Foreground = labelForeground;
            this.textBoxOrderAmount.FontFamily = fontFamily;
            this.textBoxOrderAmount.Style = textBoxStyle;
            this.textBoxOrderAmount.SetValue(System.Windows.Controls.Validation.ErrorTemplateProperty, errorTemplate);

            this.textBlockMaxShowAmount.FontFamily = fontFamily;
            this.textBlockMaxShowAmount.Foreground = labelForeground;
            this.textBoxMaxShowAmount.FontFamily = fontFamily;
            this.textBoxMaxShowAmount.Style = textBoxStyle;
            this.textBoxMaxShowAmount.SetValue(System.Windows.Controls.Validation.ErrorTemplateProperty, errorTemplate);

            this.textBlockExecutionRange.FontFamily = fontFamily;
            this.textBlockExecutionRange.Foreground = labelForeground;
            this.gridViewExecutionRange.BorderBrush = resources["spGridBorderColor"] as Brush;
            // The dealt size column edits through the max-length text box style, while the other
            // columns use their own editors.
            this.columnDealtSize.EditorStyle = resources["FXITextBoxMaxLengthStyle"] as Style;
            this.checkBoxAdjustMarketRange.Style = checkBoxStyle;
            this.buttonCopyToAllCcyPairs.Style = buttonStyle;
            this.checkBoxConfirmOrderSubmission.Style = checkBoxStyle;
            this.btnCancel.Style = buttonStyle;
        }

        /// <summary>
        /// Repopulates the currency pair options after the number format has changed
        /// </summary>
        public void HandleNumberFormatChange()
        {
            // Reloads the shown pair from its stored options so that numbers and decimal
            // separators are re-rendered, which replaces any unsaved edits in the controls.
            this.PopulateCcyPairOptions(this.comboBoxCcyPairs.Text);
        }

        /// <summary>
        /// Checks one grid cell when its edit is committed, switching on the column's UniqueName.
        /// Each branch sets IsValid, ErrorMessage and the cell tooltip. The range and expiry
        /// branches read the RadNumericUpDown's ContentText and write the parsed value straight
        /// into the row's FXIExecutionRange.
        /// </summary>
        private void OnExecutionRangeGridCellValidating(object sender, GridViewCellValidatingEventArgs e)
        {
            // While the user is cancelling, any value is accepted so the editor can close without
            // blocking.
            if (this.IsUserCancelling)
            {
                e.IsValid = true;
                e.ErrorMessage = null;
                return;
            }

            int Expiry = 0;
            double newRange = 0;
            string ErrorMsg = string.Empty;
            bool Valid = true;
            RadNumericUpDown numericUpDown = null;
            try
            {
                switch (e.Cell.Column.UniqueName)
                {
                    // The use-market-range check box cannot hold an invalid value.
                    case "columnUseMarketRange":
                        {
                            e.IsValid = true;
                            e.ErrorMessage = null;
                            break;
                        }
                    case "columnDealtSize":
                        // newValue goes by ref, so the uniqueness check sees the value as
                        // Amount.IsValid may have rewritten it.
                        string newValue = e.NewValue as string;
                        Valid = IsValidExecutionRangeDealtAmount(ref newValue, this.comboBoxCcyPairs.Text, out ErrorMsg);
                        if (Valid)
                        {
                            FXIExecutionRange executionRangeObj = e.Cell.ParentRow.Item as FXIExecutionRange;
                            // Compares absolute amounts against the other rows, so two texts that
                            // parse to the same AbsoluteDecimalAmount count as duplicates.
                            if (!IsDealtAmountUnique(executionRangeObj, newValue, out ErrorMsg))
                            {
                                e.IsValid = false;
                                e.ErrorMessage = ErrorMsg;
                                UIHelpers.SetErrorToolTip(e.Cell, ErrorMsg);
                                break;
                            }
                        }
                        else
                        {
                            e.IsValid = false;
                            e.ErrorMessage = ErrorMsg;
                            UIHelpers.SetErrorToolTip(e.Cell, ErrorMsg);
                            break;
                        }
                        // Reached only when both the format check and the uniqueness check pass.
                        e.IsValid = true;
                        e.ErrorMessage = null;
                        System.Windows.Controls.ToolTipService.SetToolTip(e.Cell, null);
                        break;
                    case "columnMarketRange":
                        // For example, a typed "12.34" passes, is rounded to 12.3, and is stored
                        // both as the formatted MarketRange text and as the Range double.
                        numericUpDown = e.EditingElement as RadNumericUpDown;
                        Valid = IsValidExecutionRange(numericUpDown.ContentText, "columnMarketRange", out newRange, out ErrorMsg);
                        if (Valid)
                        {
                            e.IsValid = true;
                            e.ErrorMessage = null;
                            System.Windows.Controls.ToolTipService.SetToolTip(e.Cell, null);
                            ((e.Row.Item as FXIExecutionRange)).MarketRange = Formatter.FormatDecimalIndicator(newRange.ToString());
                            (e.Row.Item as FXIExecutionRange).Range = newRange;
                        }
                        else
                        {
                            e.IsValid = false;
                            e.ErrorMessage = ErrorMsg;
                            UIHelpers.SetErrorToolTip(e.Cell, ErrorMsg);
                        }
                        break;
                    case "columnFillAtMarketRange":
                        numericUpDown = e.EditingElement as RadNumericUpDown;
                        // Same as the market range, except that a fill-at-market range of 0 is
                        // refused.
                        Valid = IsValidExecutionRange(numericUpDown.ContentText, "columnFillAtMarketRange", out newRange, out ErrorMsg);
                        if (Valid)
                        {
                            e.IsValid = true;
                            e.ErrorMessage = null;
                            System.Windows.Controls.ToolTipService.SetToolTip(e.Cell, null);
                            (e.Row.Item as FXIExecutionRange).FillAtMktRangeStr = Formatter.FormatDecimalIndicator(newRange.ToString());
                            (e.Row.Item as FXIExecutionRange).FillAtMktRange = newRange;
                        }
                        else
                        {
                            e.IsValid = false;
                            e.ErrorMessage = ErrorMsg;
                            UIHelpers.SetErrorToolTip(e.Cell, ErrorMsg);
                        }
                        break;
                    case "columnExpiry":
                        numericUpDown = e.EditingElement as RadNumericUpDown;
                        // Expiry must parse to an integer from 1 to 999; the parsed value is
                        // stored on the row.
                        Valid = IsValidGTT(numericUpDown.ContentText, out Expiry, out ErrorMsg);
                        if (Valid)
                        {
                            e.IsValid = true;
                            e.ErrorMessage = null;
                            System.Windows.Controls.ToolTipService.SetToolTip(e.Cell, null);
                            (e.Row.Item as FXIExecutionRange).Expiry = Expiry;
                        }
                        else
                        {
                            e.IsValid = false;
                            e.ErrorMessage = ErrorMsg;
                            UIHelpers.SetErrorToolTip(e.Cell, ErrorMsg);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and leaves e.IsValid as it stood, so the edit is not
                // rejected.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception in TradingSettingsControl.OnExecutionRangeGridCellValidating : ", ex);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Before loading the new pair, saves the previous pair's values. If that pair fails
        /// validation, the combo is put back on it, so the user cannot leave a pair that holds
        /// invalid input.
        /// </summary>
        private void OnCcyPairSelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.supressCcypairSelectionChange)
            {
                return;
            }
            // An empty prevSelectedCcyPair, as set during PopulateOptions, skips the save.
            if (!String.IsNullOrEmpty(this.prevSelectedCcyPair) && !this.ApplyCcyPairOptions(this.prevSelectedCcyPair))
            {
                // The guard stops the text change below from re-entering this handler and
                // validating again.
                this.supressCcypairSelectionChange = true;
                this.comboBoxCcyPairs.Text = this.prevSelectedCcyPair;
                this.supressCcypairSelectionChange = false;
                return;
            }
            this.PopulateCcyPairOptions(this.comboBoxCcyPairs.Text);
            // Updated only after a successful load, so the next switch saves the pair now shown.
            this.prevSelectedCcyPair = this.comboBoxCcyPairs.Text;
            // For metal pairs the copy-to-all button is hidden and the market range adjustment box
            // is disabled; both come back for other pairs.
            var isMetal = BrameVan.Portable.GlobalData.MetalsRepository.IsMetalPair(comboBoxCcyPairs.Text);
            this.buttonCopyToAllCcyPairs.Visibility = isMetal ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            this.checkBoxAdjustMarketRange.IsEnabled = !isMetal;            
        }

        /// <summary>
        /// Raised when the typed pair is not in the list. It shows an error alert and sets Cancel
        /// so the combo does not accept the text.
        /// </summary>
        private void OnCcyPairNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            e = new FXIComboBoxValidateEventArgs();
            string WarningMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ESP_CCY_PAIR_NOT_VALID");
            string Title = BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle;
            FXIAlertWindow alertWindow = new FXIAlertWindow(Title, WarningMessage, AlertImages.Error);
            alertWindow.ShowValidationError(null, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);
            e.Cancel = true;
        }

        /// <summary>
        /// The shown pair must validate before its values can be copied to every pair.
        /// </summary>
        private void OnCopyToAllCcyPairsClick(object sender, RoutedEventArgs e)
        {
            if (!this.ValidateCcyPairOptions(this.comboBoxCcyPairs.Text))
            {
                return;
            }

            // The handlers of any earlier window are detached so they do not keep it alive or fire
            // twice.
            if (this.copyToAllConfirmWindow != null)
            {
                this.copyToAllConfirmWindow.btnYes.Click -= this.OnCopyToAllConfirmWindowYesButtonClick;
                this.copyToAllConfirmWindow.btnNo.Click -= this.OnCopyToAllConfirmWindowNoButtonClick;
            }

            this.copyToAllConfirmWindow = new FXICopyToAllCcyPairsConfirmationWindow();
            this.copyToAllConfirmWindow.btnYes.Click += this.OnCopyToAllConfirmWindowYesButtonClick;
            this.copyToAllConfirmWindow.btnNo.Click += this.OnCopyToAllConfirmWindowNoButtonClick;
            this.copyToAllConfirmWindow.IsTopmost = true;
            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Copy to All Currency Pairs confirmation window displayed. ");
            // ShowDialog blocks until the Yes or No handler closes the window through
            // CloseOrdersubmitConfirmWindow.
            copyToAllConfirmWindow.ShowDialog();
        }

        private void OnCopyToAllConfirmWindowYesButtonClick(object sender, RoutedEventArgs e)
        {
            // Whether the execution range and GTT expiry table is copied as well, as chosen in the
            // window.
            bool copyExecRangeDealtAmtTableState = this.copyToAllConfirmWindow.checkBoxCopyExecRange.IsChecked.Value;
            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Copy to All Currency Pairs... confirmed by user. Include Execution Range & GTT Expiry Table State:" + copyExecRangeDealtAmtTableState.ToString(Converter.GetDefaultCultureInfo()));

            // Writes the current controls into the options object the helper returns for copying.
            // The helper then copies the common settings to all pairs, with or without the
            // execution range table.
            FXICcyPairOptions FXICcyPairOptionsObj = ccyPairOptionsHelperObj.GetCopyToAllFXICcyPairOptions();
            this.ApplyCcyPairOptions(FXICcyPairOptionsObj);
            ccyPairOptionsHelperObj.CopyCommonTradingSettingsToAllCcyPairs(copyExecRangeDealtAmtTableState);
            this.CloseOrdersubmitConfirmWindow();
        }

        private void OnCopyToAllConfirmWindowNoButtonClick(object sender, RoutedEventArgs e)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Copy to All Currency Pairs... declined by user");
            this.CloseOrdersubmitConfirmWindow();
        }

        /// <summary>
        /// Detaches both button handlers before closing and then drops the reference, so the next
        /// click builds a new window.
        /// </summary>
        private void CloseOrdersubmitConfirmWindow()
        {
            if (this.copyToAllConfirmWindow == null)
            {
                return;
            }

            this.copyToAllConfirmWindow.btnYes.Click -= this.OnCopyToAllConfirmWindowYesButtonClick;
            this.copyToAllConfirmWindow.btnNo.Click -= this.OnCopyToAllConfirmWindowNoButtonClick;
            this.copyToAllConfirmWindow.Close();
            this.copyToAllConfirmWindow = null;
        }

        /// <summary>
        /// Marking PreviewLostKeyboardFocus handled keeps focus in the box, so the user cannot
        /// leave an invalid full book row count.
        /// </summary>
        private void OnFullbookRowsPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                bool Valid = this.ValidateFullBookRows();
                if (!Valid)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at TradingSettingsControl.OnFullbookRowsPreviewLostKeyboardFocus : ", ex);
            }
        }

        /// <summary>
        /// Shared focus-loss check for the max notional, order and max show amount boxes. A valid
        /// value is written back in the form the validator produced; an invalid one keeps focus in
        /// the box.
        /// </summary>
        private void OnTextBoxAmountPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (this.IsUserCancelling)
            {
                return;
            }

            try
            {
                FXITextBox FXITextBoxObj = null;
                FXITextBoxObj = sender as FXITextBox;
                string NewValue = FXITextBoxObj.Text.Trim();
                string ErrorMessage = String.Empty;
                // Max notional and max show may be left empty; the order amount gets no such
                // exemption.
                if (FXITextBoxObj == this.textBoxMaxNotionalAmount || FXITextBoxObj == this.textBoxMaxShowAmount)
                {
                    if (String.IsNullOrEmpty(NewValue))
                    {
                        UIHelpers.ClearValidationError(FXITextBoxObj);
                        return;
                    }
                }

                // Any zero amount in the max show box is shown as "0" and accepted without further
                // checks.
                if (FXITextBoxObj == this.textBoxMaxShowAmount && AmountValidator.IsZeroAmountString(NewValue))
                {
                    textBoxMaxShowAmount.Text = "0";
                    UIHelpers.ClearValidationError(FXITextBoxObj);
                    return;
                }

                // NewValue goes by ref, so the text written back is the form ValidateAmount
                // produced.
                if (this.ValidateAmount(ref NewValue, out ErrorMessage))
                {
                    UIHelpers.ClearValidationError(FXITextBoxObj);
                    (sender as TextBox).Text = NewValue;
                }
                else
                {
                    UIHelpers.SetValidationError(ErrorMessage, FXITextBoxObj);
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at TradingSettingsControl.OnTextBoxAmountLostFocus : ", ex);
            }
        }

        /// <summary>
        /// On success ValidateTradingSizeOptions has already rewritten the box to the cleaned list.
        /// The first entry it returns is discarded for ladder sizes.
        /// </summary>
        private void OnTextBoxLadderSizesPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (this.IsUserCancelling)
            {
                return;
            }

            string ErrorMsg = String.Empty;
            FXITextBox FXITextBoxObj = null;
            FXITextBoxObj = sender as FXITextBox;

            if (String.IsNullOrEmpty(FXITextBoxObj.Text) || !this.ValidateTradingSizeOptions(FXITextBoxObj, this.comboBoxCcyPairs.Text, out ErrorMsg))
            {
                this.bIsCcyPairSetUpError = true;
                string validationMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_PRICE_TIER_SIZES_ERR");
                UIHelpers.SetValidationError(validationMessage, sender as FXITextBox);
                e.Handled = true;
                return;
            }

            UIHelpers.ClearValidationError(FXITextBoxObj);
        }

        /// <summary>
        /// Same check as the ladder sizes box, except that the first trade size is kept for the
        /// next apply.
        /// </summary>
        private void OnTextBoxTradeSizesPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (this.IsUserCancelling)
            {
                return;
            }

            string ErrorMsg = String.Empty;
            FXITextBox FXITextBoxObj = null;
            FXITextBoxObj = sender as FXITextBox;

            if (String.IsNullOrEmpty(FXITextBoxObj.Text) || !this.ValidateTradingSizeOptions(FXITextBoxObj, this.comboBoxCcyPairs.Text, out ErrorMsg))
            {
                this.bIsCcyPairSetUpError = true;
                string validationMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_TAKE_SIZES_ERR");
                UIHelpers.SetValidationError(validationMessage, sender as FXITextBox);
                e.Handled = true;
                return;
            }

            UIHelpers.ClearValidationError(FXITextBoxObj);
            // ErrorMsg holds the first validated size from ValidateTradingSizeOptions's out
            // parameter, not an error text.
            this.tradeSizeFirstEntry = ErrorMsg;
        }

        /// <summary>
        /// Swallows both minus keys so no negative sign can be typed into a range editor.
        /// </summary>
        private void OnRangeUpDownPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Swallows comma and period so the expiry editor only takes whole numbers.
        /// </summary>
        private void OnExpiryUpDownPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.OemComma || e.Key == Key.OemPeriod)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// After a dealt size edit ends, stores the size in upper case together with its absolute
        /// decimal amount. IsDealtAmountUnique compares that amount, so it must be kept in step
        /// with the text.
        /// </summary>
        private void OnExecutionRangeGridCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            this.cellInEditMode = false;
            if (e.Cell.Column.UniqueName == "columnDealtSize")
            {
                string sizeValue = e.NewData as string;
                string errorMsg = string.Empty;
                // The automatic UOM shortcut is applied for non-metal pairs only, as
                // ShouldAppendAutomaticUOMShortcut decides.
                if (Amount.IsValid(ref sizeValue, this.ShouldAppendAutomaticUOMShortcut(this.comboBoxCcyPairs.Text), out errorMsg))
                {
                    FXIExecutionRange executionRangeObj = e.Cell.ParentRow.Item as FXIExecutionRange;
                    executionRangeObj.DealtSize = BrameVan.Portable.Utils.Converter.ConvertToUpper(sizeValue);
                    executionRangeObj.DealtAbsoluteSize = new Amount(sizeValue).AbsoluteDecimalAmount;
                }
            }
        }

        /// <summary>
        /// Every added row starts with the default expiry and fill-at-market range, with the range
        /// also stored as text formatted to one decimal.
        /// </summary>
        private void OnExecutionRangeGridAddingNewDataItem(object sender, GridViewAddingNewEventArgs e)
        {
            e.NewObject = new FXIExecutionRange() { Expiry = DEFAULT_EXPIRY_IN_SECONDS, FillAtMktRange = (double)DEFAULT_FILL_AT_MKT_RANGE, FillAtMktRangeStr = FormatterBase.Instance.GetFormattedValue(DEFAULT_FILL_AT_MKT_RANGE, 1) };
            // Moves the current column to index 1, the same column ValidateCcyPairOptions opens
            // when a row has no dealt size.
            if (this.gridViewExecutionRange.Columns != null && this.gridViewExecutionRange.Columns.Count > 1)
            {
                this.gridViewExecutionRange.CurrentColumn = this.gridViewExecutionRange.Columns[1];
            }
        }

        /// <summary>
        /// When a deletion leaves a single row, the delete button of the first row found in the
        /// visual tree is disabled, in step with CanExecuteCustomCommand.
        /// </summary>
        private void OnGridViewExecutionRangeDeleted(object sender, GridViewDeletedEventArgs e)
        {
            if (this.gridViewExecutionRange.Items.Count == 1)
            {
                GridViewRow gridViewRow = this.gridViewExecutionRange.ChildrenOfType<GridViewRow>().FirstOrDefault();
                if (gridViewRow != null)
                {
                    RadButton rDeleteControl = gridViewRow.ChildrenOfType<RadButton>().FirstOrDefault();
                    if (rDeleteControl != null)
                        rDeleteControl.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Re-initialises the helper's per-pair options and reloads every control from the global
        /// options, dropping unsaved edits.
        /// </summary>
        private void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            this.ccyPairOptionsHelperObj.Initialize();
            Login_Options fxOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Login_Options;
            this.PopulateOptions(fxOptions);
        }
        /// <summary>
        /// Initializes the controls
        /// </summary>
        private void FilterControls()
        {
            // Collapsing only hides these rows and boxes; ValidateCcyPairOptions still checks
            // their text, including the required order amount.
            if (BrameVan.Portable.GlobalData.ApplicationInfo.ProductCode == BrameVan.Portable.GlobalData.ProductCodes.FXIESPPro)
            {
                this.rowDefaultDisplaySize.Height = new GridLength(0);
                this.rowTradeSizes.Height = new GridLength(0);
                this.rowDefaultOrderSize.Height = new GridLength(0);
                this.textBlockTradeSizes.Visibility = System.Windows.Visibility.Collapsed;
                this.textBoxTradeSizes.Visibility = System.Windows.Visibility.Collapsed;
                this.textBlockOrderAmount.Visibility = System.Windows.Visibility.Collapsed;
                this.textBoxOrderAmount.Visibility = System.Windows.Visibility.Collapsed;
                this.textBlockMaxShowAmount.Visibility = System.Windows.Visibility.Collapsed;
                this.textBoxMaxShowAmount.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                // In other products, users with HideOrderEntry lose the order size and display
                // size rows, while trade sizes stay visible.
                if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.HideOrderEntry)
                {
                    //hide price ladder settings
                    this.rowDefaultOrderSize.Height = new GridLength(0);
                    this.rowDefaultDisplaySize.Height = new GridLength(0);
                }
            }
        }

        /// <summary>
        /// Subscribes to the control events
        /// </summary>
        private void SubscribeToControlEvents()
        {
            // Ties each control to its handler; most handlers read ccyPairOptionsHelperObj or
            // userOptions, which are set before this runs.
            this.comboBoxCcyPairs.SelectedIndexChanged += this.OnCcyPairSelectedIndexChanged;
            this.comboBoxCcyPairs.ItemNotFoundInList += OnCcyPairNotFoundInList;
            this.buttonCopyToAllCcyPairs.Click += this.OnCopyToAllCcyPairsClick;
            this.textBoxMaxNotionalAmount.PreviewLostKeyboardFocus += this.OnTextBoxAmountPreviewLostKeyboardFocus;
            this.textBoxOrderAmount.PreviewLostKeyboardFocus += this.OnTextBoxAmountPreviewLostKeyboardFocus;
            this.textBoxMaxShowAmount.PreviewLostKeyboardFocus += this.OnTextBoxAmountPreviewLostKeyboardFocus;
            this.textBoxFullbookRows.PreviewLostKeyboardFocus += this.OnFullbookRowsPreviewLostKeyboardFocus;
            this.textBoxLadderSizes.PreviewLostKeyboardFocus += this.OnTextBoxLadderSizesPreviewLostKeyboardFocus;
            this.textBoxTradeSizes.PreviewLostKeyboardFocus += this.OnTextBoxTradeSizesPreviewLostKeyboardFocus;
            this.gridViewExecutionRange.AddingNewDataItem += this.OnExecutionRangeGridAddingNewDataItem;
            this.btnCancel.Click += OnCancelClicked;
        }

        /// <summary>
        /// Adds the delete command binding to the control, and prepares each of the six text boxes,
        /// via its Tag property, for the UIHelpers validation calls used throughout.
        /// </summary>
        private void Initialize()
        {
            // ExecutedCustomCommand removes the row and CanExecuteCustomCommand allows it only
            // while more than one row remains.
            CommandBinding commandBindingObj = new CommandBinding(DeleteCommand, ExecutedCustomCommand, CanExecuteCustomCommand);
            this.CommandBindings.Add(commandBindingObj);

            UIHelpers.SetValidationBinding(this.textBoxMaxNotionalAmount, FrameworkElement.TagProperty);
            UIHelpers.SetValidationBinding(this.textBoxOrderAmount, FrameworkElement.TagProperty);
            UIHelpers.SetValidationBinding(this.textBoxMaxShowAmount, FrameworkElement.TagProperty);
            UIHelpers.SetValidationBinding(this.textBoxFullbookRows, FrameworkElement.TagProperty);
            UIHelpers.SetValidationBinding(this.textBoxTradeSizes, FrameworkElement.TagProperty);
            UIHelpers.SetValidationBinding(this.textBoxLadderSizes, FrameworkElement.TagProperty);
        }

        /// <summary>
        /// Populates currency pair options to be displayed on the window.
        /// </summary>
        /// <param name="CcyPair"></param>
        private void PopulateCcyPairOptions(string CcyPair)
        {
            // With no options or no price panel for the pair, nothing changes, including
            // activeCcyPair. A later ApplyCcyPairOptions(string) for this pair then skips the
            // save.
            FXICcyPairOptions fxiCcyOptionsObj = ccyPairOptionsHelperObj.GetFXICcyPairOptions(CcyPair);  
            if (fxiCcyOptionsObj == null || fxiCcyOptionsObj.PricePanelOptionsObj == null)
            {
                return;
            }

            // Set only once the pair's options exist, so it always names the pair whose values the
            // controls hold.
            activeCcyPair = CcyPair;
            PricePanelOptions pricePanelOptions = fxiCcyOptionsObj.PricePanelOptionsObj;
            this.textBoxFullbookRows.Text = pricePanelOptions.NoEntriesInBook.ToString();
            // Sizes are trimmed and passed through GetFormattedSizes to drop empty entries between
            // separators.
            this.textBoxTradeSizes.Text = this.GetFormattedSizes(pricePanelOptions.BuySellSizes.Trim());
            this.textBoxLadderSizes.Text = this.GetFormattedSizes(pricePanelOptions.PriceTiersSizes.Trim());
            this.textBoxMaxNotionalAmount.Text = fxiCcyOptionsObj.OrderPanelOptionsObj.MaximumOrderSize;
            this.checkBoxAdjustMarketRange.IsChecked = pricePanelOptions.AdjustMktRangeForTermCcyTrading;
            OrderPanelOptions orderPanelOptions = fxiCcyOptionsObj.OrderPanelOptionsObj;
            this.textBoxOrderAmount.Text = orderPanelOptions.DefaultSize.Trim();
            this.textBoxMaxShowAmount.Text = orderPanelOptions.DefaultShowSize.Trim();
            // The grid is rebuilt last, from the same price panel options.
            this.PopulateExecutionRangeOptions(pricePanelOptions);
        }

        /// <summary>
        /// Removes empty entries from a semicolon-separated size list. For example, "1M;;5M;"
        /// splits into "1M", "", "5M", "". The builder makes "1M;5M;" from the non-empty parts, and
        /// TrimEnd returns "1M;5M". Null or empty input gives an empty string.
        /// </summary>
        private string GetFormattedSizes(string TradeSizes)
        {
            if (string.IsNullOrEmpty(TradeSizes))
            {
                return string.Empty;
            }
            StringBuilder newSizeBuillder = new StringBuilder();
            List<string> splittedSizes = TradeSizes.Split(new char[] { ';' }).ToList();
            for (int i = 0; i < splittedSizes.Count; i++)
            {
                if (!String.IsNullOrEmpty(splittedSizes[i]))
                {
                    string sizeString = splittedSizes[i];
                    newSizeBuillder.Append(sizeString);
                    newSizeBuillder.Append(";");
                }
            }
            string returnValue = newSizeBuillder.ToString().TrimEnd(new char[] { ';' });
            return returnValue;
        }

        /// <summary>
        /// Replaces every grid row with one row per stored execution range. Each row holds the
        /// abbreviated and absolute dealt size, both ranges as text with one decimal and as
        /// doubles, the current decimal separator and the expiry.
        /// </summary>
        private void PopulateExecutionRangeOptions(PricePanelOptions pricePanelOptions)
        {
            // Each row carries the decimal separator of the current number format.
            string decimalFormat = Formatter.GetNumberFormatInfoObj().NumberDecimalSeparator;
            // Clearing drops any unsaved rows; only the stored list is shown afterwards.
            this.gridViewExecutionRange.Items.Clear();
            for (int i = 0; i < pricePanelOptions.FXIExecutionRangeList.Count; i++)
            {
                FXIExecutionRangeOptions executionRangeOptionsObj = pricePanelOptions.FXIExecutionRangeList[i];
                this.gridViewExecutionRange.Items.Add(new FXIExecutionRange()
                {
                    UseRange = executionRangeOptionsObj.UseMarketRange,
                    DealtSize = executionRangeOptionsObj.DealtSize.AbbreviatedAmount, DealtAbsoluteSize = executionRangeOptionsObj.DealtSize.AbsoluteDecimalAmount,
                    MarketRange = FormatterBase.Instance.GetFormattedValue((decimal)executionRangeOptionsObj.MarketRange, 1),
                    Range = executionRangeOptionsObj.MarketRange,
                    FillAtMktRangeStr = FormatterBase.Instance.GetFormattedValue((decimal)executionRangeOptionsObj.FillAtMarketRange, 1),
                    FillAtMktRange = executionRangeOptionsObj.FillAtMarketRange,
                    DecimalFormat = decimalFormat,
                    Expiry = executionRangeOptionsObj.Expiry
                });
            }
        }

        /// <summary>
        /// Returns false only when validation fails. When the controls hold a different pair than
        /// the one asked for, it logs and returns true without saving, so one pair's values never
        /// overwrite another's.
        /// </summary>
        private bool ApplyCcyPairOptions(string CcyPair)
        {
            if (!this.ValidateCcyPairOptions(CcyPair))
            {
                return false;
            }
            // Fetched before the active-pair check; it is used only when that check passes.
            FXICcyPairOptions fxiCcyOptionsObj = ccyPairOptionsHelperObj.GetFXICcyPairOptions(CcyPair);
            
            if (activeCcyPair != CcyPair)
            {
                MessageLogger.Instance.LogMessage("Trading Settings: controls Poulated for " + activeCcyPair + ", but saving for " + CcyPair + " ,details are not saved.");
                return true;
            }
            this.ApplyCcyPairOptions(fxiCcyOptionsObj);
            return true;
        }

        /// <summary>
        /// Copies every per-pair control into the given options object; a null object is ignored.
        /// </summary>
        private void ApplyCcyPairOptions(FXICcyPairOptions FXICcyPairOptionsObj)
        {
            if (FXICcyPairOptionsObj == null)
            {
                return;
            }
            FXICcyPairOptionsObj.PricePanelOptionsObj.NoEntriesInBook = Converter.ConvertToInt32(textBoxFullbookRows.Text);
            // Size lists are stored in upper case, in the form validation last left in the boxes.
            FXICcyPairOptionsObj.PricePanelOptionsObj.PriceTiersSizes = Converter.ConvertToUpper(textBoxLadderSizes.Text);
            FXICcyPairOptionsObj.PricePanelOptionsObj.BuySellSizes = Converter.ConvertToUpper(textBoxTradeSizes.Text);
            // The first trade size becomes the price panel default size once and is then emptied,
            // so it is not applied to a later pair.
            if (!String.IsNullOrEmpty(this.tradeSizeFirstEntry))
            {
                FXICcyPairOptionsObj.PricePanelOptionsObj.DefaultSize = this.tradeSizeFirstEntry;
                this.tradeSizeFirstEntry = String.Empty;
            }
            FXICcyPairOptionsObj.PricePanelOptionsObj.AdjustMktRangeForTermCcyTrading = this.checkBoxAdjustMarketRange.IsChecked.HasValue ? this.checkBoxAdjustMarketRange.IsChecked.Value : false;
            FXICcyPairOptionsObj.OrderPanelOptionsObj.MaximumOrderSize = textBoxMaxNotionalAmount.Text;
            FXICcyPairOptionsObj.OrderPanelOptionsObj.DefaultSize = textBoxOrderAmount.Text;
            FXICcyPairOptionsObj.OrderPanelOptionsObj.DefaultShowSize = textBoxMaxShowAmount.Text;

            // The stored execution range list is rebuilt from the grid. Rows missing a dealt size,
            // market range text or fill-at-market text are left out.
            PricePanelOptions currentPricePanelOptions = FXICcyPairOptionsObj.PricePanelOptionsObj;
            currentPricePanelOptions.FXIExecutionRangeList.Clear();

            foreach (FXIExecutionRange executionRangeObj in this.gridViewExecutionRange.Items)
            {
                // The UOM flag follows activeCcyPair, or the combo text when no pair has been
                // loaded yet.
                if (executionRangeObj != null && !string.IsNullOrEmpty(executionRangeObj.DealtSize) && !string.IsNullOrEmpty(executionRangeObj.MarketRange) && !string.IsNullOrEmpty(executionRangeObj.FillAtMktRangeStr))
                    currentPricePanelOptions.FXIExecutionRangeList.Add(new FXIExecutionRangeOptions()
                    {
                        UseMarketRange = executionRangeObj.UseRange,
                        DealtSize = new Amount(executionRangeObj.DealtSize, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(this.userOptions, this.activeCcyPair ?? this.comboBoxCcyPairs.Text)),
                        MarketRange = executionRangeObj.Range,
                        FillAtMarketRange = executionRangeObj.FillAtMktRange,
                        Expiry = executionRangeObj.Expiry
                    });
            }
        }

        /// <summary>
        /// Splits the upper-cased text on ';' and checks each non-empty entry. An entry fails if
        /// Amount.IsValid rejects it, if it holds a group separator, if it is longer than ten
        /// characters and its eleventh is not an amount symbol, or if it repeats an earlier entry.
        /// On success the box is rewritten to the cleaned list and FirstEntry receives its first
        /// item.
        /// </summary>
        private bool ValidateTradingSizeOptions(FXITextBox ChildControl, string CurrencyPair, out string FirstEntry)
        {
            FirstEntry = String.Empty;
            if (ChildControl == null)
            {
                return false;
            }
            string NewValue = Converter.ConvertToUpper(ChildControl.Text.Trim());
            if (String.IsNullOrEmpty(NewValue))
            {
                return false;
            }
            try
            {
                List<string> tradeSizes = new List<string>();
                string ErrorMessage = string.Empty;
                string individualEntry = null, newTradeSize = String.Empty;
                string[] splittedSizes = NewValue.Split(new char[] { ';' });
                foreach (string size in splittedSizes)
                {
                    if (size != null && size != String.Empty)
                    {
                        individualEntry = size;
                        // individualEntry goes by ref, so any rewriting by Amount.IsValid applies
                        // to the duplicate check and to the rebuilt list.
                        if (!Amount.IsValid(ref individualEntry, this.ShouldAppendAutomaticUOMShortcut(CurrencyPair), out ErrorMessage))
                        {
                            return false;
                        }
                        else if (individualEntry.Contains(FormatterBase.Instance.NumberFormatInfoObj.NumberGroupSeparator))
                        {
                            return false;
                        }
                        else if (individualEntry.Length > 10 && !Amount.IsValidAmountSymbol(individualEntry.Substring(10, 1)))
                        {
                            return false;
                        }
                        else if (tradeSizes.Contains(individualEntry))
                        {
                            return false;
                        }
                        else
                        {
                            tradeSizes.Add(individualEntry);
                            newTradeSize = newTradeSize + individualEntry + ";";
                        }
                    }
                }
                // The trailing ';' left by the loop is removed, so "1m;;2m" becomes "1M;2M" when
                // Amount.IsValid leaves both entries unchanged.
                if (!String.IsNullOrEmpty(newTradeSize) && newTradeSize.EndsWith(";", true, null))
                {
                    newTradeSize = newTradeSize.Remove(newTradeSize.Length - 1, 1);
                }
                ChildControl.Text = newTradeSize;
                // With text of only separators, such as ";;", the box is first emptied. tradeSizes
                // then has no first item, and the resulting exception is logged and returns false.
                FirstEntry = tradeSizes[0];
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at TradingSettingsControl.ValidateTradingSizeOptions : ", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts a whole number from 1 to 12 inclusive, so "0", "13" and "abc" all fail. It sets
        /// or clears the box's error display to match.
        /// </summary>
        private bool ValidateFullBookRows()
        {
            bool Valid = false;
            int FullBookRows;
            string ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_FULLBOOK_ROWS");
            bool valid = Int32.TryParse(this.textBoxFullbookRows.Text, out FullBookRows);
            if (valid && FullBookRows >= 1 && FullBookRows <= 12)
            {
                UIHelpers.ClearValidationError(textBoxFullbookRows);
                Valid = true;
            }
            else
            {
                UIHelpers.SetValidationError(ErrorMessage, this.textBoxFullbookRows);
                Valid = false;
            }

            return Valid;
        }

        /// <summary>
        /// Checks the shown pair's fields in a fixed order: full book rows, trade sizes, ladder
        /// sizes, max notional, order amount, max show, then the dealt size of each grid row. It
        /// stops at the first failure, marking and focusing that field. Along the way it rewrites
        /// the size boxes, sets tradeSizeFirstEntry and may turn a zero max show into "0".
        /// </summary>
        private bool ValidateCcyPairOptions(string CcyPair)
        {
            string ErrorMsg = String.Empty;
            string message = String.Empty;
            bool Valid = this.ValidateFullBookRows();
            if (!Valid)
            {
                return Valid;
            }

            if (String.IsNullOrEmpty(this.textBoxTradeSizes.Text) || !this.ValidateTradingSizeOptions(this.textBoxTradeSizes, CcyPair, out ErrorMsg))
            {
                this.bIsCcyPairSetUpError = true;
                message = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_TAKE_SIZES_ERR");
                UIHelpers.SetValidationError(message, this.textBoxTradeSizes);
                this.textBoxTradeSizes.Focus();
                return false;
            }
            else
            {
                UIHelpers.ClearValidationError(this.textBoxTradeSizes);
                // ErrorMsg holds the first trade size from the out parameter; ApplyCcyPairOptions
                // later uses it as the default size.
                this.tradeSizeFirstEntry = ErrorMsg;
            }

            if (String.IsNullOrEmpty(this.textBoxLadderSizes.Text) || !this.ValidateTradingSizeOptions(this.textBoxLadderSizes, CcyPair, out ErrorMsg))
            {
                this.bIsCcyPairSetUpError = true;
                message = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_PRICE_TIER_SIZES_ERR");
                UIHelpers.SetValidationError(message, this.textBoxLadderSizes);
                this.textBoxLadderSizes.Focus();
                return false;
            }
            else
            {
                UIHelpers.ClearValidationError(this.textBoxLadderSizes);
            }
            // Max notional is optional. A group separator is refused before Amount.IsValid runs,
            // and the value that check may rewrite is not put back in the box.
            string maxNotionalAmount = this.textBoxMaxNotionalAmount.Text;
            ErrorMsg = String.Empty;

            if (String.IsNullOrEmpty(maxNotionalAmount))
            {
                UIHelpers.ClearValidationError(this.textBoxMaxNotionalAmount);
            }
            else
            {
                if (maxNotionalAmount.Contains(FormatterBase.Instance.NumberFormatInfoObj.NumberGroupSeparator))
                {
                    this.bIsCcyPairSetUpError = true;
                    message = MessageDisplayUtils.Instance.GetDisplayText("ID_PRICE_TAKING_SEPERATOR_VALIDATION");
                    UIHelpers.SetValidationError(message, this.textBoxMaxNotionalAmount);
                    this.textBoxMaxNotionalAmount.Focus();
                    return false;
                }
                else
                {
                    if (!Amount.IsValid(ref maxNotionalAmount, this.ShouldAppendAutomaticUOMShortcut(CcyPair), out ErrorMsg))
                    {
                        this.bIsCcyPairSetUpError = true;
                        message = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_AMOUNT_ERR");
                        UIHelpers.SetValidationError(message, this.textBoxMaxNotionalAmount);
                        this.textBoxMaxNotionalAmount.Focus();
                        return false;
                    }
                    else
                    {
                        UIHelpers.ClearValidationError(this.textBoxMaxNotionalAmount);
                    }
                }
            }

            // The order amount is required, unlike max notional and max show.
            string amount = this.textBoxOrderAmount.Text;
            ErrorMsg = String.Empty;

            if (String.IsNullOrEmpty(amount))
            {
                this.bIsCcyPairSetUpError = true;
                message = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_AMOUNT_ERR");
                UIHelpers.SetValidationError(message, this.textBoxOrderAmount);
                this.textBoxOrderAmount.Focus();
                return false;
            }
            else
            {
                if (amount.Contains(FormatterBase.Instance.NumberFormatInfoObj.NumberGroupSeparator))
                {
                    this.bIsCcyPairSetUpError = true;
                    message = MessageDisplayUtils.Instance.GetDisplayText("ID_PRICE_TAKING_SEPERATOR_VALIDATION");
                    UIHelpers.SetValidationError(message, this.textBoxOrderAmount);
                    this.textBoxOrderAmount.Focus();
                    return false;
                }
                else
                {
                    if (!Amount.IsValid(ref amount, this.ShouldAppendAutomaticUOMShortcut(CcyPair), out ErrorMsg))
                    {
                        this.bIsCcyPairSetUpError = true;
                        message = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_AMOUNT_ERR");
                        UIHelpers.SetValidationError(message, this.textBoxOrderAmount);
                        this.textBoxOrderAmount.Focus();
                        return false;
                    }
                    else
                    {
                        UIHelpers.ClearValidationError(this.textBoxOrderAmount);
                    }
                }
            }
            string maxShowSize = this.textBoxMaxShowAmount.Text;
            ErrorMsg = String.Empty;
            if (String.IsNullOrEmpty(maxShowSize))
            {
                UIHelpers.ClearValidationError(this.textBoxMaxShowAmount);
            }
            else
            {
                // Any zero max show value is replaced with "0" and counted as valid.
                if (AmountValidator.IsZeroAmountString(maxShowSize))
                {
                    textBoxMaxShowAmount.Text = "0";
                }
                else
                {
                    if (maxShowSize.Contains(FormatterBase.Instance.NumberFormatInfoObj.NumberGroupSeparator))
                    {
                        this.bIsCcyPairSetUpError = true;
                        message = MessageDisplayUtils.Instance.GetDisplayText("ID_PRICE_TAKING_SEPERATOR_VALIDATION");
                        UIHelpers.SetValidationError(message, this.textBoxMaxShowAmount);
                        this.textBoxMaxShowAmount.Focus();
                        return false;
                    }
                    else
                    {
                        if (!Amount.IsValid(ref maxShowSize, this.ShouldAppendAutomaticUOMShortcut(CcyPair), out ErrorMsg))
                        {
                            this.bIsCcyPairSetUpError = true;
                            message = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_AMOUNT_ERR");
                            UIHelpers.SetValidationError(message, this.textBoxMaxShowAmount);
                            this.textBoxMaxShowAmount.Focus();
                            return false;
                        }
                        else
                        {
                            UIHelpers.ClearValidationError(this.textBoxMaxShowAmount);
                        }
                    }
                }
            }
            // A row without a dealt size selects the cell in column index 1 and opens it for
            // editing, so the user lands on the missing value.
            foreach (FXIExecutionRange ExecutionRangeObj in this.gridViewExecutionRange.Items)
            {
                if (ExecutionRangeObj != null)
                {
                    if (String.IsNullOrEmpty(ExecutionRangeObj.DealtSize))
                    {
                        this.bIsCcyPairSetUpError = true;
                        GridViewCellInfo Info = new GridViewCellInfo(ExecutionRangeObj, this.gridViewExecutionRange.Columns[1], this.gridViewExecutionRange);
                        this.gridViewExecutionRange.CurrentCellInfo = Info;
                        this.gridViewExecutionRange.BeginEdit();
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Parses a range with NumberStyles.Any and the formatter's number format. The market range
        /// must be 0 to 999, while the fill-at-market range must be above 0 and at most 999. The
        /// value is then rounded to one decimal. Column names are matched by case-insensitive
        /// prefix.
        /// </summary>
        private bool IsValidExecutionRange(string RangeText, string ColumnName, out double newRange, out string ErrorMsg)
        {
            bool valid = true;
            ErrorMsg = String.Empty;
            newRange = 0;
            // Empty text is invalid, with the error text chosen by column.
            if (String.IsNullOrEmpty(RangeText))
            {
                valid = false;
                if (ColumnName.StartsWith("columnFillAtMarketRange", true, null))
                {
                    ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_FILL_AT_MARKET_RANGE_FIELD");
                }
                else if (ColumnName.StartsWith("columnMarketRange", true, null))
                {
                    ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_MARKET_RANGE_FIELD");
                }
            }
            else
            {
                valid = double.TryParse(RangeText, System.Globalization.NumberStyles.Any, FormatterBase.Instance.NumberFormatInfoObj, out newRange);
                if (valid)
                {
                    if (ColumnName.StartsWith("columnMarketRange", true, null))
                    {
                        // Bounds are checked before rounding, so 999.04 passes and becomes 999.0,
                        // while 1000 is refused.
                        if (newRange < 0 || newRange > 999)
                        {
                            valid = false;
                            ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_RANGE_EXECUTION_RANGE");
                            return valid;
                        }
                    }
                    if (ColumnName.StartsWith("columnFillAtMarketRange", true, null))
                    {
                        if (newRange <= 0 || newRange > 999)
                        {
                            valid = false;
                            ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_FILL_AT_MKT_EXECUTION_RANGE");
                            return valid;
                        }
                    }
                    // Math.Round to one decimal, so 12.34 is stored as 12.3.
                    newRange = Math.Round(newRange, 1);
                }
                else
                {
                    if (ColumnName.StartsWith("columnFillAtMarketRange", true, null))
                    {
                        ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_FILL_AT_MARKET_RANGE_FIELD");
                    }
                    else if (ColumnName.StartsWith("columnMarketRange", true, null))
                    {
                        ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_MARKET_RANGE_FIELD");
                    }
                }
            }
            return valid;
        }
        /// <summary>
        /// Refuses empty text and any text holding the decimal separator, so dealt sizes are whole
        /// amounts. The rest is left to Amount.IsValid, which may rewrite AmountText. Any failure
        /// returns the metal or non-metal integer-amount message, replacing the one from
        /// Amount.IsValid.
        /// </summary>
        bool IsValidExecutionRangeDealtAmount(ref string AmountText, string CcyPair, out string ErrorMsg)
        {
            bool Valid = true;
            ErrorMsg = string.Empty;
            bool bIsMetalCurrencyPair = BrameVan.Portable.GlobalData.AppData.IsMetalCurrencyPair(CcyPair);
            if (String.IsNullOrEmpty(AmountText) || AmountText.Contains(FormatterBase.Instance.NumberFormatInfoObj.NumberDecimalSeparator))
            {
                Valid = false;
                ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText(bIsMetalCurrencyPair ? "ID_INVALID_INT_AMOUNT_ERR1" : "ID_INVALID_INT_AMOUNT_ERR");                                
            }
            if (Valid && !Amount.IsValid(ref AmountText, this.ShouldAppendAutomaticUOMShortcut(CcyPair), out ErrorMsg))
            {
                Valid = false;
                ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText(bIsMetalCurrencyPair ? "ID_INVALID_INT_AMOUNT_ERR1" : "ID_INVALID_INT_AMOUNT_ERR");                                
            }
            return Valid;
        }

        /// <summary>
        /// A TryParse failure leaves Expiry at 0, so "abc" reports the range message, not
        /// ID_INVALID_NUMBER; valid values are 1 to 999.
        /// </summary>
        private bool IsValidGTT(string GTTText, out int Expiry, out string ErrorMsg)
        {
            Expiry = 0;
            bool valid = true;
            ErrorMsg = String.Empty;
            if (string.IsNullOrEmpty(GTTText))
            {
                ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_NUMBER");
                valid = false;
            }
            else
            {
                Int32.TryParse(GTTText, out Expiry);
                if (Expiry <= 0 || Expiry > 999)
                {
                    ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_RANGE_TIF");
                    valid = false;
                }
            }
            return valid;
        }
         /// <summary>
         /// The text returned by Amount.IsValid is passed through GetDisplayText even when it is
         /// empty. A value that passes is then refused if its possibly rewritten form holds a group
         /// separator.
         /// </summary>
         private bool ValidateAmount(ref string AmountString, out string ErrorMsg)
        {
            bool Valid = true;
            ErrorMsg = String.Empty;
            Valid = Amount.IsValid(ref AmountString, this.ShouldAppendAutomaticUOMShortcut(this.comboBoxCcyPairs.Text), out ErrorMsg);
            ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText(ErrorMsg); 
            if (Valid)
            {
                if (AmountString.Contains(FormatterBase.Instance.NumberFormatInfoObj.NumberGroupSeparator))
                {
                    Valid = false;
                    ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_PRICE_TAKING_SEPERATOR_VALIDATION");
                }
            }
            return Valid;
        }

        /// <summary>
        /// Null or empty input always counts as unique. Otherwise the absolute amount is compared
        /// with every other row that has a dealt size, and the edited row itself is skipped by
        /// reference.
        /// </summary>
        private bool IsDealtAmountUnique(FXIExecutionRange ExecutionRangeObj, string NewValue, out string ErrorMsg)
        {
            bool IsUniqueAmount = true;
            ErrorMsg = string.Empty;
            Amount lAmount = null;
            if (!string.IsNullOrEmpty(NewValue))
            {
                lAmount = new Amount(NewValue);
            }
            if (lAmount == null)
            {
                return IsUniqueAmount;
            }
            for (int i = 0; i < this.gridViewExecutionRange.Items.Count; i++)
            {
                if (ExecutionRangeObj != this.gridViewExecutionRange.Items[i] &&
                    !string.IsNullOrEmpty((this.gridViewExecutionRange.Items[i] as FXIExecutionRange).DealtSize) &&
                    lAmount.AbsoluteDecimalAmount == (this.gridViewExecutionRange.Items[i] as FXIExecutionRange).DealtAbsoluteSize)
                {
                    IsUniqueAmount = false;
                    ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_EXECUTION_RANGE_DUPLICATE_SIZE_ERROR");
                    break;
                }
            }
            return IsUniqueAmount;
        }

        /// <summary>
        /// Auto Append automatic UOM ShortCut char for FX but not for Metal
        /// </summary>
        /// <param name="pCcyPair"></param>
        /// <returns></returns>
        private bool ShouldAppendAutomaticUOMShortcut(string pCcyPair)
        {
            // Metal pairs get no automatic UOM shortcut; every other pair does.
            bool IsMetal = BrameVan.Portable.GlobalData.AppData.IsMetalCurrencyPair(pCcyPair);
            return !IsMetal;
        }

        /// <summary>
        /// Deletes the execution range row whose delete button was clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecutedCustomCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Only a RadButton inside a grid row triggers deletion. The row's DataContext is
                // looked up in the grid's items to find the index to remove.
                if (e.OriginalSource is RadButton)
                {
                    GridViewRow gridViewRow = (e.OriginalSource as RadButton).ParentOfType<GridViewRow>();
                    if (gridViewRow.DataContext != null)
                    {
                        // gridViewRow.DataContext is comes with item that is to be deleted.
                        int index = this.gridViewExecutionRange.Items.IndexOf(gridViewRow.DataContext);
                        if (index >= 0)
                        {
                            // Reset Tooltips.
                            foreach (GridViewCellBase gridViewCell in gridViewRow.Cells)
                            {
                                object toolTipContent = ToolTipService.GetToolTip(gridViewCell);
                                if (toolTipContent != null)
                                {
                                    KeyEventArgs ke = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Escape);
                                    ke.RoutedEvent = Keyboard.KeyDownEvent;
                                    InputManager.Current.ProcessInput(ke);
                                    ToolTipService.SetToolTip(gridViewCell, null);
                                }
                            }
                            this.gridViewExecutionRange.Items.RemoveAt(index);
                        }
                        else
                        {
                            this.gridViewExecutionRange.Items.CancelNew();
                            this.gridViewExecutionRange.Items.Refresh();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception while deleting rows at TradingSettingsControl.ExecutedCustomCommand", exception);
            }
        }

        private void CanExecuteCustomCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Deleting is allowed only while more than one row exists, so at least one execution
            // range always remains.
            if (this.gridViewExecutionRange.Items.Count <= 1)
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Set by the caller while a cancel is in progress. The focus-loss and cell validation
        /// handlers then skip their checks, and PopulateOptions resets it to false.
        /// </summary>
        public bool IsUserCancelling { get; set; }
        #endregion
    }
}

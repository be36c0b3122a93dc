/*
 * Builds and drives the configuration panel for a two-way swap request: a currency-pair combo,
 * near and far dates and amounts, two dealt-currency buttons and an account selector. The
 * constructor hooks the event handlers and sets fallback button colours. InitializePostLogin then
 * caches the user options that LoadCcyPairs and LoadAccounts read, so RestoreLayout and
 * ApplySettings only fill the pair list after login. A user selection flows through
 * OnCcyPairSelectionChanged, HandleCcyPairChange and SetDealtCcy before CcyPairChanged is raised,
 * and the suspendNotifications flag silences that path while the code itself changes the combo.
 * Every path that sets the dealt currency writes the same text and brushes to both buttons, and
 * clicking either button toggles both between the base and variable currency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PrineLia.UI;
using Telerik.Windows.Controls;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;
using System.Windows.Media;
using BrameVan.Common.RefData;
using BrameVan.Portable.Utils;

namespace PrineLia
{
    public partial class RFSSwapTwoWayConfigurationView : UserControl, IRFSSwapConfiguration
    {
        /// <summary>
        /// True while the code itself is changing the pair combo, so OnCcyPairSelectionChanged
        /// skips HandleCcyPairChange and CcyPairChanged is not raised for those changes;
        /// LoadCcyPairs resets it to false on exit.
        /// </summary>
        private bool suspendNotifications;
        /// <summary>
        /// Cached pair that SetDealtCcy, ToggleDealtCcy, DisableTermCcyForMetals and ApplyTheme
        /// turn into a CurrencyPair; it is updated by HandleCcyPairChange and RestoreLayout, not
        /// read live from the combo.
        /// </summary>
        private string selectedCcyPair;
        /// <summary>
        /// Base brushes are used when the base currency is dealt and term brushes when the variable
        /// currency is dealt; Initialize sets all four and ApplyTheme replaces them from theme
        /// resources.
        /// </summary>
        private Brush dealtCcyBaseBackColor;
        private Brush dealtCcyBaseForeColor;
        private Brush dealtCcyTermBackColor;
        private Brush dealtCcyTermForeColor;
        /// <summary>
        /// Null until InitializePostLogin runs; while it is null LoadCcyPairs leaves the list as it
        /// is, and LoadAccounts dereferences it, so LoadAccounts must run after login.
        /// </summary>
        private Options userOptions;

        public RFSSwapTwoWayConfigurationView()
        {
            // InitializeComponent must come first because Initialize reads named XAML elements
            // such as btnNearDealtCcy.
            InitializeComponent();
            Initialize();
        }

        #region IRFSSwapConfiguration Members

        /// <summary>
        /// Each getter returns the element InitializeComponent created, so callers of the interface
        /// can read and arrange the date, amount and provider controls directly.
        /// </summary>
        public Grid ProviderGrid
        {
            get { return this.providerGrid; }
        }

        public FXITenorDatePicker NearDatePicker
        {
            get { return this.nearDatePicker; }
        }

        public Border NearDateTenorTextBlockContainer
        {
            get { return this.nearDateTenorTextBlockBorder; }
        }

        public TextBlock NearDateTenorTextBlock
        {
            get { return this.nearDateTenorTextBlock; }
        }

        public FXIComboBox ComboBoxNearAmount
        {
            get { return this.comboNearAmount; }
        }

        public FXITenorDatePicker FarDatePicker
        {
            get { return this.farDatePicker; }
        }

        public Border FarDateTenorTextBlockContainer
        {
            get { return this.farDateTenorTextBlockBorder; }
        }

        public TextBlock FarDateTenorTextBlock
        {
            get { return this.farDateTenorTextBlock; }
        }

        public FXIComboBox ComboBoxFarAmount
        {
            get { return this.comboFarAmount; }
        }

        public FXIToggleTransparentImageButton ButtonMismatchedSwap
        {
            get { return this.btnMismatchedSwap; }
        }

        /// <summary>
        /// Property to capture the selected currency pair
        /// </summary>
        public string SelectedCcyPair
        {
            get { return this.selectedCcyPair; }
        }

        public string DealtCcy
        {
            // Reads only the near button, which carries the same text as the far one; the result
            // is null when the content is not a string.
            get { return this.btnNearDealtCcy.Content as string; }
        }

        /// <summary>
        /// Initialize the control
        /// Called when the user has logged-in (so user permissions etc are available)
        /// </summary>
        public void InitializePostLogin()
        {
            // The as-cast yields null if the options object is of another type.
            this.userOptions = AppData.OptionsObj as Options;

            // if legal entity trading is NOT allowed then hide the account fields
            if (AppData.UserPermissionsObj.AllowLegalEntityTrading == false)
            {
                this.gridAccountDetails.Visibility = Visibility.Collapsed;

                this.contentCtrlAccounts.Visibility = Visibility.Collapsed;
                // Unhooks the handler that Initialize attached, since the account combo stays
                // hidden in this case.
                this.comboAccounts.ItemNotFoundInList -= this.OnAccountsNotFoundInList;
            }
        }

        /// <summary>
        /// Configure for MiFID
        /// </summary>
        /// <param name="MiFIDControl"></param>
        public void ConfigMiFID(RFSMiFIDControl MiFIDControl)
        {
            // A star height lets this row take the remaining space once the pair and account
            // controls move out.
            this.configGridRow.Height = new GridLength(1.0, GridUnitType.Star);

            // A WPF element can have only one logical parent, so the combo is removed from its
            // container before the MiFID control adds it; the same applies to the account control
            // below.
            this.comboBoxCcyPairContainer.Content = null;
            MiFIDControl.AddCcyPairControl(this.comboCcyPair);

            this.comboBoxAccountContainer.Content = null;
            MiFIDControl.AddAccountControl(this.contentCtrlAccounts);
        }

        public void LoadAccounts(string SelectedLegalEntity)
        {
            // With more than one legal entity an editable dropdown is shown for the selected
            // entity; with one or zero, the entity name is shown as plain text.
            if (this.userOptions.ICCOptionsObj.LegalEntities.Count > 1)
            {
                RFSUtils.LoadAccountDropdown(this.comboAccounts, SelectedLegalEntity);
                this.comboAccounts.Visibility = Visibility.Visible;
                this.textBlockAccount.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.textBlockAccount.Text = SelectedLegalEntity;
                this.comboAccounts.Visibility = Visibility.Collapsed;
                this.textBlockAccount.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Get the currently selected legal entity
        /// </summary>
        /// <returns></returns>
        public string GetSelectedLegalEntity()
        {
            // Reads whichever of the two controls LoadAccounts left visible.
            if (this.comboAccounts.Visibility == Visibility.Visible)
                return this.comboAccounts.Text; // user can edit this combo ...
            else
                return this.textBlockAccount.Text;
        }

        /// <summary>
        /// Apply the theme
        /// </summary>
        public void ApplyTheme()
        {
            this.comboCcyPair.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
            this.comboCcyPair.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

            // store the dealt currency button colors
            this.dealtCcyBaseBackColor = Application.Current.Resources["FXIDealtCcyButtonBackColor"] as SolidColorBrush;
            this.dealtCcyBaseForeColor = Application.Current.Resources["FXIDealtCcyButtonForeColor"] as SolidColorBrush;
            // The as-cast gives null for an absent key, and the fallback colours from Initialize
            // are not reapplied here.
            this.dealtCcyTermBackColor = Application.Current.Resources["dcbTermCcyBackground"] as SolidColorBrush;
            this.dealtCcyTermForeColor = Application.Current.Resources["dcbTermCcyForeground"] as SolidColorBrush;

            this.comboAccounts.Style = Application.Current.Resources["IntelliComboStyle"] as Style;

            // if the currency pair is already set, we need to apply the appropriate dealt ccy color
            CurrencyPair Cp = new CurrencyPair(this.selectedCcyPair);
            // If the near button shows the pair's base currency, base colours are used; any other
            // content gets term colours.
            bool IsBaseCcySelected = true;
            if (this.btnNearDealtCcy.Content.ToString() != Cp.BaseCurrency)
            {
                IsBaseCcySelected = false; // variable/term ccy is selected 
            }
            this.SetDealtCcyColor(IsBaseCcySelected);
        }

        /// <summary>
        /// ApplySettings
        /// </summary>
        public void ApplySettings()
        {
            // Kept as text because LoadCcyPairs clears the items and the old selection with them.
            string org_selected_item = this.comboCcyPair.SelectedItem == null ? null : this.comboCcyPair.SelectedItem.ToString();
            // Set again after LoadCcyPairs, as it clears the flag on exit.
            this.suspendNotifications = true;
            this.LoadCcyPairs();
            this.suspendNotifications = true;
            // Reselects by string match; if the pair is gone from the reloaded list,
            // FirstOrDefault gives null and nothing is selected. With the flag set,
            // selectedCcyPair and the dealt buttons keep their old values and CcyPairChanged is
            // not raised.
            this.comboCcyPair.SelectedItem = this.comboCcyPair.Items.OfType<string>().Where(i => i.Equals(org_selected_item)).FirstOrDefault();
            this.suspendNotifications = false;
        }

        /// <summary>
        /// Restore the layout
        /// </summary>
        /// <param name="LayoutObj"></param>
        public void RestoreLayout(RFSSwapTradeViewLayout LayoutObj)
        {
            // These defaults apply when the layout or its pair is missing: an empty pair is
            // normally not in the list, so the first pair is selected, its base currency is dealt
            // and the mismatched toggle is off.
            string CcyPair = string.Empty;
            string DealtCcyText = string.Empty;
            bool IsMismatchedSwap = false;

            if ((LayoutObj != null) && LayoutObj.CcyPairTenorObj != null && !string.IsNullOrEmpty(LayoutObj.CcyPairTenorObj.CcyPairName))
            {
                CcyPair = LayoutObj.CcyPairTenorObj.CcyPairName;
                DealtCcyText = LayoutObj.CcyPairTenorObj.DealtCcy;
                IsMismatchedSwap = LayoutObj.MisMatchedSwap;
            }

            // Update the ccy pair dropdown
            this.comboCcyPair.Items.Clear();
            // LoadCcyPairs fills the list only once userOptions is set; before login the combo
            // stays empty.
            this.LoadCcyPairs();

            // The field is set before SelectedItem, and SetDealtCcy then applies the saved dealt
            // currency. If the saved text matches neither currency of the pair, SetDealtCcy falls
            // back to the base currency.
            if (this.comboCcyPair.Items.Contains(CcyPair))
            {
                this.selectedCcyPair = CcyPair;
                this.comboCcyPair.SelectedItem = this.selectedCcyPair;

                // set the selected currency pair
                this.SetDealtCcy(DealtCcyText);
            }
            else
            {
                // set the selected currency pair
                this.comboCcyPair.SelectedIndex = 0;
                // Reads the combo's text after selecting index 0, so the first pair in the options
                // list becomes current with its base currency dealt.
                this.selectedCcyPair = this.comboCcyPair.Text;

                CurrencyPair Cp = new CurrencyPair(this.selectedCcyPair);
                this.SetDealtCcy(Cp.BaseCurrency);
            }

            this.btnMismatchedSwap.IsChecked = IsMismatchedSwap;
        }

        /// <summary>
        /// Get the control layout
        /// </summary>
        public RFSSwapTradeViewLayout GetLayout()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Set the currently displayed ccypair
        /// </summary>
        /// <param name="CcyPair"></param>
        public void SetCcyPair(string CcyPair)
        {
            // Only changes the combo selection, so selectedCcyPair and the buttons follow through
            // the selection handler, subject to suspendNotifications. A pair not in the list
            // clears the selection to null.
            this.comboCcyPair.SelectedItem = this.comboCcyPair.Items.OfType<string>().Where(i => i.Equals(CcyPair)).FirstOrDefault();
        }

        /// <summary>
        /// Validate
        /// </summary>
        public PrineLia.UI.ValidationResult ValidateInputParameters()
        {
            PrineLia.UI.ValidationResult Result = new PrineLia.UI.ValidationResult();

            // Checks the typed text rather than SelectedItem, so text that is not exactly an item
            // in the list (string equality is case-sensitive) is reported as an error.
            var ccypair = this.comboCcyPair.EditableTextBox.Text;
            if (string.IsNullOrEmpty(ccypair) || !this.comboCcyPair.Items.Contains(ccypair))
            {
                // Errors are keyed by control, so the message is tied to the pair combo.
                Result.Errors.Add(this.comboCcyPair, MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_CCY_PAIR_NOT_VALID"));
            }

            return Result;
        }

        /// <summary>
        /// GetTradeSide
        /// </summary>
        /// <returns></returns>
        public RFSTradeSides GetTradeSide()
        {
            return RFSTradeSides.Two_Way;
        }
        #endregion


        /// <summary>
        /// Raised by HandleCcyPairChange after the cached pair and the dealt buttons are updated,
        /// and only while suspendNotifications is false.
        /// </summary>
        public event EventHandler CcyPairChanged;

        #region Implementation

        #region Eventhandlers
        /// <summary>
        /// Handle this event and ask the currency pair to be added to the currency pair dropdown
        /// If the user doesnt handle this event, the combo box will not accept the new value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCcyPairNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            // An out parameter must be assigned before any return.
            e = new FXIComboBoxValidateEventArgs();

            // for RFS we do not allow the user to add new currency pairs
            string message = MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_CCY_PAIR_NOT_VALID");
            PrineLia.UI.ValidationResult result = new PrineLia.UI.ValidationResult();
            result.Errors[this.comboCcyPair] = message;
            // Shows the error straight away instead of handing it back to the combo.
            result.ShowValidationResult();

            // cancel the validate event so that the old value
            // is reinstated, after we have handled it here
            e.Cancel = true;
        }

        private void OnCcyPairSelectionChanged(object sender, EventArgs e)
        {
            if (this.suspendNotifications == true)
                return;

            // ccypair has changed
            this.HandleCcyPairChange();
        }

        private void OnDealtCcyClick(object sender, RoutedEventArgs e)
        {
            // The near and far buttons share this handler, and a click on either toggles both.
            this.ToggleDealtCcy(sender as RadButton);
        }

        private void OnAccountsNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            // ResetValue together with Cancel makes the combo restore the previous account instead
            // of keeping typed text that matches no entry.
            e = new FXIComboBoxValidateEventArgs();

            // reset our original account
            e.ResetValue = true;

            e.Cancel = true;
        }

        #endregion

        #region Private Members

        /// <summary>
        ///  1. Setup the event handlers
        ///  2. Store the dealt ccy colors
        /// </summary>
        private void Initialize()
        {
            // Base colours start from the button's XAML values until ApplyTheme replaces them.
            this.dealtCcyBaseBackColor = this.btnNearDealtCcy.Background;
            this.dealtCcyBaseForeColor = this.btnNearDealtCcy.Foreground;

            // The finally block ensures the term brushes are never left null when the resources
            // are absent; an exception from the lookup still propagates after it runs.
            try
            {
                this.dealtCcyTermBackColor = Application.Current.Resources["dcbTermCcyBackground"] as SolidColorBrush;
                this.dealtCcyTermForeColor = Application.Current.Resources["dcbTermCcyForeground"] as SolidColorBrush;
            }
            finally
            {
                if (this.dealtCcyTermBackColor == null)
                {
                    this.dealtCcyTermBackColor = new SolidColorBrush(Color.FromArgb(255, 251, 225, 137));
                }

                if (this.dealtCcyTermForeColor == null)
                {
                    this.dealtCcyTermForeColor = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                }
            }

            // The account handler attached here is removed again in InitializePostLogin when
            // legal-entity trading is off.
            this.comboCcyPair.SelectedIndexChanged += OnCcyPairSelectionChanged;
            this.comboCcyPair.ItemNotFoundInList += this.OnCcyPairNotFoundInList;

            this.btnNearDealtCcy.Click += OnDealtCcyClick;
            this.btnFarDealtCcy.Click += OnDealtCcyClick;

            this.comboAccounts.ItemNotFoundInList += OnAccountsNotFoundInList;
        }

        /// <summary>
        /// Load the currency pairs
        /// </summary>
        private void LoadCcyPairs()
        {
            try
            {
                // Does nothing before login, but the finally block still clears the flag, which is
                // why ApplySettings sets it again after this call.
                if (this.userOptions != null)
                {
                    // Clearing and adding items can change the selection, and the flag keeps those
                    // changes away from HandleCcyPairChange.
                    this.suspendNotifications = true;

                    if (this.comboCcyPair.Items != null && this.comboCcyPair.Items.Count > 0)
                        this.comboCcyPair.Items.Clear();

                    // The order of this list sets the combo order, so its first entry is the
                    // fallback that RestoreLayout selects.
                    List<string> CcyPairs = this.userOptions.FXIOptionsObj.GetCcyPairList();
                    foreach (string CcyPair in CcyPairs)
                        this.comboCcyPair.Items.Add(CcyPair);
                }
            }
            finally
            {
                this.suspendNotifications = false;
            }
        }

        /// <summary>
        /// Set the dealt currency
        /// </summary>
        /// <param name="DealtCcyText"></param>
        private void SetDealtCcy(string DealtCcyText)
        {
            bool IsBaseCcySelected = true;

            // With no pair, both buttons are blanked and base colours are used; the enabled state
            // of the buttons is left unchanged.
            if (string.IsNullOrEmpty(this.selectedCcyPair))
            {
                this.btnNearDealtCcy.Content = string.Empty;
                this.btnFarDealtCcy.Content = string.Empty;
                this.SetDealtCcyColor(IsBaseCcySelected);

                return;
            }

            CurrencyPair Cp = new CurrencyPair(this.selectedCcyPair);

            string DealtCcy = Cp.BaseCurrency;
            // Example: for a pair with base A and variable B, text B keeps B and gives term
            // colours, while null or unrelated text falls back to A with base colours.
            // HandleCcyPairChange passes null, so a new pair always starts on its base currency.
            if (Cp.BaseCurrency == DealtCcyText || Cp.VariableCurrency == DealtCcyText)
            {
                DealtCcy = DealtCcyText;
            }

            if (DealtCcy != Cp.BaseCurrency)
            {
                IsBaseCcySelected = false;
            }

            this.btnFarDealtCcy.Content = this.btnNearDealtCcy.Content = DealtCcy;
            this.SetDealtCcyColor(IsBaseCcySelected);
            this.DisableTermCcyForMetals();
        }

        /// <summary>
        /// Disable the dealt currency buttons when term currency trading
        /// is not allowed for the selected currency pair
        /// </summary>
        private void DisableTermCcyForMetals()
        {
            if (string.IsNullOrEmpty(this.selectedCcyPair))
            {
                return;
            }

            // Both buttons are enabled again when the new pair allows term-currency trading, so
            // the state never carries over from a previous pair.
            if (UIHelpers.IsTermCcyTradingAllowed(this.selectedCcyPair) == false)
            {
                this.btnNearDealtCcy.IsEnabled = false;
                this.btnFarDealtCcy.IsEnabled = false;
            }
            else
            {
                this.btnNearDealtCcy.IsEnabled = true;
                this.btnFarDealtCcy.IsEnabled = true;
            }
        }

        /// <summary>
        /// Set the dealt ccy color based on whether the dealt ccy is base ccy or 
        /// term ccy
        /// </summary>
        /// <param name="BaseCcySelected">if true then the base ccy is selected and if
        /// false then the term ccy is selected</param>
        private void SetDealtCcyColor(bool BaseCcySelected)
        {
            if (BaseCcySelected)
            {
                this.btnNearDealtCcy.Background = this.dealtCcyBaseBackColor;
                this.btnNearDealtCcy.Foreground = this.dealtCcyBaseForeColor;

                this.btnFarDealtCcy.Background = this.dealtCcyBaseBackColor;
                this.btnFarDealtCcy.Foreground = this.dealtCcyBaseForeColor;
            }
            else
            {
                this.btnNearDealtCcy.Background = this.dealtCcyTermBackColor;
                this.btnNearDealtCcy.Foreground = this.dealtCcyTermForeColor;

                this.btnFarDealtCcy.Background = this.dealtCcyTermBackColor;
                this.btnFarDealtCcy.Foreground = this.dealtCcyTermForeColor;
            }
        }

        /// <summary>
        /// Handle the ccypair changed event 
        /// </summary>
        private void HandleCcyPairChange()
        {
            // Takes the combo's display text, not SelectedItem.
            this.selectedCcyPair = this.comboCcyPair.Text;
            // Null text makes SetDealtCcy reset both buttons to the base currency.
            this.SetDealtCcy(null);

            if (this.CcyPairChanged != null)
            {
                this.CcyPairChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Toggles the currently dealt currency
        /// </summary>
        /// <param name="DealtCcyButton"></param>
        private void ToggleDealtCcy(RadButton DealtCcyButton)
        {
            bool IsBaseCcySelected = true;

            string DealtCcyText = DealtCcyButton.Content as string;

            CurrencyPair Cp = new CurrencyPair(this.selectedCcyPair);

            // Example with base A and variable B: empty content goes to A, A goes to B with term
            // colours, and B or any other text goes back to A with base colours.
            if (string.IsNullOrEmpty(DealtCcyText))
            {
                DealtCcyText = Cp.BaseCurrency;
            }
            else if (Cp.BaseCurrency == DealtCcyText) // base ccy selected, toggle to term ccy
            {
                DealtCcyText = Cp.VariableCurrency;
                IsBaseCcySelected = false;
            }
            else
            {
                DealtCcyText = Cp.BaseCurrency;
            }

            this.btnNearDealtCcy.Content = DealtCcyText;
            this.btnFarDealtCcy.Content = DealtCcyText;
            this.SetDealtCcyColor(IsBaseCcySelected);
        }

        #endregion

        #endregion
    }
}

/*
 * A WPF user control that configures a two-way spot outright RFS request with a currency-pair
 * combo, a dealt-currency toggle button and an account or legal-entity selector. The constructor
 * hooks the event handlers and sets fallback button brushes, and InitializePostLogin reads the
 * global options and permissions. RestoreLayout or LoadData then fill the pair list and choose a
 * pair and a dealt currency. The suspendNotifications flag is shared by LoadCcyPairs,
 * ApplySettings and the selection handler, so reloading the list from code does not raise
 * CcyPairChanged. ConfigMiFID moves the pair and account controls into or out of an
 * RFSMiFIDControl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using PrineLia.UI;
using Telerik.Windows.Controls;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;


namespace PrineLia
{
    /// <summary>
    /// Interaction logic for RFSSpotOutrightTwoWayConfigurationView.xaml
    /// </summary>
    public partial class RFSSpotOutrightTwoWayConfigurationView : UserControl , IRFSSpotOutrightConfiguration
    {
        /// <summary>
        /// Raised by OnCcyPairSelectionChanged when the pair changes while notifications are not
        /// suspended.
        /// </summary>
        public event EventHandler CcyPairChanged;
        /// <summary>
        /// Brushes for the dealt-currency button when it shows the base currency. They are first
        /// taken from the button itself and replaced by ApplyTheme.
        /// </summary>
        Brush dealtCcyBaseBackColor;
        Brush dealtCcyBaseForeColor;
        /// <summary>
        /// Brushes for the dealt-currency button when it shows the term (variable) currency.
        /// </summary>
        Brush dealtCcyTermBackColor;
        Brush dealtCcyTermForeColor;
        /// <summary>
        /// Pair name that SetDealtCcy, OnDealtCcyClick and ApplyTheme parse into a CurrencyPair. It
        /// is set by the selection handler, RestoreLayout and LoadData.
        /// </summary>
        string selectedCcyPair;
        /// <summary>
        /// While true, OnCcyPairSelectionChanged returns at once, so selection changes made from
        /// code do not raise CcyPairChanged.
        /// </summary>
        bool suspendNotifications = false;
        /// <summary>
        /// Set in InitializePostLogin. LoadAccounts reads it, so it must run after login
        /// initialisation.
        /// </summary>
        Options userOptions;

        public RFSSpotOutrightTwoWayConfigurationView()
        {
            InitializeComponent();
            Initialize();
        }

        public FXIComboBox ComboBoxAmount
        {
            get
            {
                return this.comboAmount as FXIComboBox;
            }
        }

        public FXITenorDatePicker TenorDatePicker
        {
            get
            {
                return this.datePicker as FXITenorDatePicker;
            }
        }

        public Border TenorDateTextBlockContainer
        {
            get
            {
                return this.dateTenorTextBlockBorder as Border;
            }
        }

        public TextBlock TenorDateTextBlock
        {
            get
            {
                return this.dateTenorTextBlock as TextBlock;
            }
        }

        public string SelectedCcyPair
        {
            get { return selectedCcyPair; }
        }

        public string DealtCcy
        {
            get { return this.btnDealtCcy.Content as string; }
        }

        public void InitializePostLogin()
        {
            userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;  
          
            // Without legal-entity trading the account area is hidden, and its not-found handler
            // is unhooked so the hidden combo raises no validation.
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowLegalEntityTrading)
            {
                this.gridAccountDetails.Visibility = Visibility.Collapsed;
                this.contentCtrlAccounts.Visibility = Visibility.Collapsed;
                this.comboAccounts.ItemNotFoundInList -= OnAccountsNotFoundInList;               
            }           
        }


        /// <summary>
        /// Moves the pair combo and account selector into the MiFID control when it is visible, and
        /// puts them back into this view's containers when it is hidden.
        /// </summary>
        public void ConfigMiFID(RFSMiFIDControl MiFIDControl, bool IsVisible)
        {           
            if (IsVisible)
            {
                // occupy more space
                configGridRow.Height = new GridLength(1, GridUnitType.Star);

                // move the fields
                this.comboBoxCcyPairContainer.Content = null;
                MiFIDControl.AddCcyPairControl(comboCcyPair);

                this.comboBoxAccountContainer.Content = null;
                MiFIDControl.AddAccountControl(contentCtrlAccounts);                
            }
            else
            {
                // Collapses the configuration row that was given star height while the MiFID area
                // was shown.
                configGridRow.Height = new GridLength(0, GridUnitType.Pixel);

                // The remove calls may return null, for example when the controls were never
                // moved, so the containers are only refilled when a control comes back.
                Control comboBoxCcyPair = MiFIDControl.RemoveCcyPairControl();
                if (comboBoxCcyPair != null)
                {
                    // The margin is reset here because the control may carry different spacing
                    // while it is hosted in the MiFID control.
                    comboBoxCcyPair.Margin = new Thickness(4);
                    this.comboBoxCcyPairContainer.Content = comboBoxCcyPair;
                }

                Control comboBoxAccounts = MiFIDControl.RemoveAccountControl();
                if (comboBoxAccounts != null)
                {
                    this.comboBoxAccountContainer.Content = comboBoxAccounts;
                }               
            }
        }

        /// <summary>
        /// With more than one configured legal entity, an editable account dropdown is shown.
        /// Otherwise the single entity name is shown as read-only text.
        /// </summary>
        public void LoadAccounts(string SelectedLegalEntity)
        {
            if (this.userOptions.ICCOptionsObj.LegalEntities.Count > 1)
            {
                RFSUtils.LoadAccountDropdown(this.comboAccounts, SelectedLegalEntity);

                this.comboAccounts.Visibility = System.Windows.Visibility.Visible;
                this.textBlockAccount.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.textBlockAccount.Text = SelectedLegalEntity;
          
                this.comboAccounts.Visibility = System.Windows.Visibility.Collapsed;
                this.textBlockAccount.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Reads whichever of the two controls LoadAccounts left visible, so it reflects the choice
        /// made there.
        /// </summary>
        public string GetSelectedLegalEntity()
        {
            if (this.comboAccounts.Visibility == System.Windows.Visibility.Visible)
            {
                return this.comboAccounts.Text;
            }
            else
            {
                return this.textBlockAccount.Text;
            }
        }

        /// <summary>
        /// Re-resolves styles and dealt-currency brushes from the application resources, then
        /// repaints the button for its current side.
        /// </summary>
        public void ApplyTheme()
        {
            this.comboCcyPair.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
            this.comboCcyPair.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

            this.dealtCcyBaseBackColor = Application.Current.Resources["FXIDealtCcyButtonBackColor"] as SolidColorBrush;
            this.dealtCcyBaseForeColor = Application.Current.Resources["FXIDealtCcyButtonForeColor"] as SolidColorBrush;
            this.dealtCcyTermBackColor = Application.Current.Resources["dcbTermCcyBackground"] as SolidColorBrush;
            this.dealtCcyTermForeColor = Application.Current.Resources["dcbTermCcyForeground"] as SolidColorBrush;

            this.comboAccounts.Style = Application.Current.Resources["IntelliComboStyle"] as Style;

            // If the button shows the base currency, the base brushes are used. Any other content,
            // including the variable currency, gets the term brushes.
            CurrencyPair ccyPair = new CurrencyPair(this.selectedCcyPair);
            bool isBaseSelected = true;

            if (this.btnDealtCcy.Content.ToString() != ccyPair.BaseCurrency)
            {
                isBaseSelected = false;
            }

            SetDealtCcyColor(isBaseSelected);
        }
        
        public void ApplySettings()
        {
            // With no pair selected, nothing is reselected after the reload.
            string prevCcyPair = this.comboCcyPair.SelectedItem == null ? null : this.comboCcyPair.SelectedItem.ToString();
            // Prevents the clearing of the list from raising CcyPairChanged before LoadCcyPairs
            // takes over the flag.
            suspendNotifications = true;
            
            // LoadCcyPairs clears suspendNotifications in its finally block, so the flag is set
            // again before the reselection below.
            this.LoadCcyPairs();
            suspendNotifications = true;

            //reset the original selection
            this.comboCcyPair.SelectedItem = comboCcyPair.Items.OfType<string>().Where(i => i.Equals(prevCcyPair)).FirstOrDefault();
            
            // selectedCcyPair is not updated by the suppressed reselection. If the previous pair
            // is missing from the new list, the combo selection becomes null while selectedCcyPair
            // keeps its old value.
            suspendNotifications = false;
        }

        /// <summary>
        /// Rebuilds the pair list and selects the saved pair and dealt currency. When the layout is
        /// null or has no pair name, ccyPairName stays empty, is not found in the list, and the
        /// first pair is chosen.
        /// </summary>
        public void RestoreLayout(RFSSpotOutrightTradeViewLayout LayoutObj)
        {
            string ccyPairName = string.Empty;
            string dealtCcy = string.Empty;

            if (LayoutObj != null && LayoutObj.CcyPairTenorObj != null && 
                !string.IsNullOrEmpty(LayoutObj.CcyPairTenorObj.CcyPairName))
            {
                ccyPairName = LayoutObj.CcyPairTenorObj.CcyPairName;
                dealtCcy = LayoutObj.CcyPairTenorObj.DealtCcy;
            }

            // LoadCcyPairs clears the list itself only when it has options, so the list is also
            // cleared here.
            this.comboCcyPair.Items.Clear();
            LoadCcyPairs();

            if (this.comboCcyPair.Items.Contains(ccyPairName))
            {
                this.selectedCcyPair = ccyPairName;
                // LoadCcyPairs has already cleared the flag, so a handler run by this selection
                // may reset the dealt currency. The SetDealtCcy call that follows applies the
                // saved value last.
                this.comboCcyPair.SelectedItem = this.selectedCcyPair;               
                SetDealtCcy(dealtCcy);                
            }
            else
            {
                // Falls back to the first pair in the list and deals in its base currency.
                this.comboCcyPair.SelectedIndex = 0;
                this.selectedCcyPair = this.comboCcyPair.Text;

                CurrencyPair ccyPair = new CurrencyPair(this.selectedCcyPair);
                SetDealtCcy(ccyPair.BaseCurrency);
            }           
        }

        /// <summary>
        /// Works like RestoreLayout but takes the pair and dealt currency directly. An unknown pair
        /// falls back to the first list item.
        /// </summary>
        public void LoadData(string CcyPair, string DealtCcy)
        {
            this.comboCcyPair.Items.Clear();
            LoadCcyPairs();

            if (this.comboCcyPair.Items.Contains(CcyPair))
            {
                this.selectedCcyPair = CcyPair;
                this.comboCcyPair.SelectedItem = this.selectedCcyPair;
                this.SetDealtCcy(DealtCcy);
            }
            else
            {
                this.comboCcyPair.SelectedIndex = 0;
                this.selectedCcyPair = this.comboCcyPair.Text;

                CurrencyPair ccyPair = new CurrencyPair(this.selectedCcyPair);
                this.SetDealtCcy(ccyPair.BaseCurrency);
            }
        }

        /// <summary>
        /// A two-way request always asks for both sides.
        /// </summary>
        public RFSTradeSides GetTradeSide()
        {
            return RFSTradeSides.Both;
        }

        /// <summary>
        /// Checks the typed text rather than the selected item, so text that is empty or not
        /// exactly in the list produces an error tied to the pair combo.
        /// </summary>
        public UI.ValidationResult ValidateInputParameters()
        {
            UI.ValidationResult result = new UI.ValidationResult();

            string text = this.comboCcyPair.EditableTextBox.Text;
            if (string.IsNullOrEmpty(text) || !this.comboCcyPair.Items.Contains(text))
            {
                result.Errors.Add(this.comboCcyPair, MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_CCY_PAIR_NOT_VALID"));
            }
          
            return result;
        }
      
        /// <summary>
        /// On a user change, records the new pair and resets the dealt currency. SetDealtCcy(null)
        /// matches neither currency, so it picks the base.
        /// </summary>
        private void OnCcyPairSelectionChanged(object sender, EventArgs e)
        {
            if (this.suspendNotifications)
            {
                return;
            }

            this.selectedCcyPair = comboCcyPair.Text;
            SetDealtCcy(null);

            if (this.CcyPairChanged != null)
            {
                this.CcyPairChanged(this, new EventArgs());
            }          
        }
      
        /// <summary>
        /// Shows an alert for an unlisted pair and cancels the entry through the out argument.
        /// </summary>
        private void OnCcyPairNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            e = new FXIComboBoxValidateEventArgs();

            string text = MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_CCY_PAIR_NOT_VALID");
            string title = ApplicationInfo.ApplicatiionTitle;
            FXIAlertWindow window = new FXIAlertWindow(title, text, AlertImages.Information);
            window.ShowValidationError(null, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);

            e.Cancel = true;
        }

        /// <summary>
        /// Returns focus to the pair combo after the validation alert closes.
        /// </summary>
        private void OnCcyPairValidationAlertWindowClosed(object sender, WindowClosedEventArgs e)
        {
            this.comboCcyPair.Focus();
        }

        /// <summary>
        /// Toggles the dealt currency. For a pair with base A and variable B, a button showing A
        /// switches to B with term brushes, B switches back to A, and empty content becomes A.
        /// </summary>
        private void OnDealtCcyClick(object sender, RoutedEventArgs e)
        {
            bool isBaseSelected = true;

            string currentCcy = this.btnDealtCcy.Content as string;
            CurrencyPair ccyPair = new CurrencyPair(this.selectedCcyPair);

            if (string.IsNullOrEmpty(currentCcy))
            {
                currentCcy = ccyPair.BaseCurrency;
            }
            else
            {
                if (ccyPair.BaseCurrency == currentCcy)
                {
                    currentCcy = ccyPair.VariableCurrency;
                    isBaseSelected = false;
                }
                else
                {
                    currentCcy = ccyPair.BaseCurrency;
                }
            }

            this.btnDealtCcy.Content = currentCcy;
            SetDealtCcyColor(isBaseSelected);
        }

        /// <summary>
        /// An unlisted account is silently reset and cancelled, with no alert.
        /// </summary>
        private void OnAccountsNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            e = new FXIComboBoxValidateEventArgs();
            e.ResetValue = true;
            e.Cancel = true;
        }

        /// <summary>
        /// Captures the button's own brushes as the base look, then loads the term brushes from the
        /// resources.
        /// </summary>
        private void Initialize()
        {
            this.dealtCcyBaseBackColor = this.btnDealtCcy.Background;
            this.dealtCcyBaseForeColor = this.btnDealtCcy.Foreground;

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

            // The handlers are hooked in code. InitializePostLogin may later unhook the accounts
            // handler.
            this.comboCcyPair.SelectedIndexChanged += OnCcyPairSelectionChanged;
            this.comboCcyPair.ItemNotFoundInList += OnCcyPairNotFoundInList;
            this.comboAccounts.ItemNotFoundInList += OnAccountsNotFoundInList;
            this.btnDealtCcy.Click += OnDealtCcyClick;
        }

        /// <summary>
        /// Shows DealtCcyText on the button only if it equals the pair's base or variable currency,
        /// and uses the base currency otherwise. For example, null or an unrelated code gives the
        /// base currency with base brushes.
        /// </summary>
        private void SetDealtCcy(string DealtCcyText)
        {
            bool isBaseSelected = true;

            // With no pair selected, the button is blanked and the enable check is skipped, so its
            // IsEnabled state is left unchanged.
            if (string.IsNullOrEmpty(this.selectedCcyPair))
            {
                this.btnDealtCcy.Content = string.Empty;
                SetDealtCcyColor(isBaseSelected);

                return;
            }

            CurrencyPair ccyPair = new CurrencyPair(this.selectedCcyPair);

            string currentCcy = ccyPair.BaseCurrency;
            if (ccyPair.BaseCurrency == DealtCcyText || ccyPair.VariableCurrency == DealtCcyText)
            {
                currentCcy = DealtCcyText;
            }

            if (currentCcy != ccyPair.BaseCurrency)
            {
                isBaseSelected = false;
            }

            this.btnDealtCcy.Content = currentCcy;
            SetDealtCcyColor(isBaseSelected);
            // Runs after the content is set, so the button's enabled state follows the newly
            // selected pair.
            DisableTermCcyForMetals();
        }

        /// <summary>
        /// Disables the dealt-currency toggle for pairs where UIHelpers.IsTermCcyTradingAllowed is
        /// false and enables it otherwise. It only blocks user toggling and does not change the
        /// content already shown.
        /// </summary>
        private void DisableTermCcyForMetals()
        {
            if (string.IsNullOrEmpty(this.selectedCcyPair))
            {
                return;
            }

            if (!UIHelpers.IsTermCcyTradingAllowed(this.selectedCcyPair))
            {
                this.btnDealtCcy.IsEnabled = false;
            }
            else
            {
                this.btnDealtCcy.IsEnabled = true;
            }
        }

        /// <summary>
        /// Repaints the button with the base or the term brush pair.
        /// </summary>
        private void SetDealtCcyColor(bool BaseCcySelected)
        {
            if (BaseCcySelected)
            {
                this.btnDealtCcy.Background = dealtCcyBaseBackColor;
                this.btnDealtCcy.Foreground = dealtCcyBaseForeColor;
            }
            else
            {
                this.btnDealtCcy.Background = dealtCcyTermBackColor;
                this.btnDealtCcy.Foreground = dealtCcyTermForeColor;
            }
        }

        /// <summary>
        /// Reads the options fresh from AppData rather than from userOptions, so it also works
        /// before InitializePostLogin. When the options are null, the list is left as it was.
        /// </summary>
        private void LoadCcyPairs()
        {
            Options userOptionsObj = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

            try
            {
                if (userOptionsObj != null)
                {
                    //since we use the sender control for settings refresh, we need to suspend notifications now.
                    this.suspendNotifications = true;

                    //we remove all items, otherwise the selected item (an object) & the list may not match
                    if (this.comboCcyPair.Items != null && this.comboCcyPair.Items.Count > 0)
                    {
                        this.comboCcyPair.Items.Clear();
                    }

                    // Items are added in the order GetCcyPairList returns them.
                    List<string> quickSteps = userOptionsObj.FXIOptionsObj.GetCcyPairList();
                    foreach (string instrument in quickSteps)
                    {
                        this.comboCcyPair.Items.Add(instrument);
                    }
                }
            }
            finally
            {
                // Always clears the flag, even after an exception. Callers that need suppression
                // afterwards, such as ApplySettings, must set it again.
                suspendNotifications = false;
            }
        }

     
    }
}

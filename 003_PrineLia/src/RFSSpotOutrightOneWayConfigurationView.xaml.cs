/*
 * Backs a WPF panel where the user picks a currency pair, a trade side and an account. After
 * login, the permitted pair names are split into base and variable currency sets, and these fill
 * the two currency combos. A change in either combo looks the two currencies up as a pair, in
 * either order. A match is stored as the selected pair, shown in a label and announced through
 * CcyPairChanged. The suspendNotifications flag keeps those handlers quiet while the combos are
 * being refilled. InitializePostLogin sets userOptions, and LoadAccounts and the fallback in
 * RestoreLayout read it, so it has to run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PrineLia.UI;
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using Telerik.Windows.Controls;
using BrameVan.Portable.Utils;

namespace PrineLia
{
    /// <summary>
    /// Interaction logic for RFSSpotOutrightOneWayConfigurationView.xaml
    /// </summary>
    public partial class RFSSpotOutrightOneWayConfigurationView : UserControl, IRFSSpotOutrightConfiguration
    {
        #region Protected Members

        /// <summary>
        /// Pair names exactly as GetCcyPairList returns them. HandleBaseTermCcyChange builds "X/Y"
        /// strings and looks them up here, so a pair is only found if its name has that form.
        /// </summary>
        private HashSet<string> ccyPairsHash = new HashSet<string>();
        /// <summary>
        /// Base currencies of the permitted pairs. LoadCcyPairs merges these with termCcys to fill
        /// both combos.
        /// </summary>
        private HashSet<string> baseCcys = new HashSet<string>();
        private HashSet<string> termCcys = new HashSet<string>();
        /// <summary>
        /// Empty means no permitted pair matches the current combos. ValidateInputParameters turns
        /// that into an error.
        /// </summary>
        private string selectedCcyPair = string.Empty;
        /// <summary>
        /// True only while LoadCcyPairs clears and refills the combos, so the selection handlers
        /// skip HandleBaseTermCcyChange for those changes.
        /// </summary>
        private bool suspendNotifications = false;
        private Options userOptions;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public RFSSpotOutrightOneWayConfigurationView()
        {
            InitializeComponent();

            // Runs after InitializeComponent because it wires handlers to the named controls that
            // InitializeComponent creates.
            Initialize();
        }

        #endregion

        #region Events

        /// <summary>
        /// See IRFSSpotOutrightConfiguration.CcyPairChanged.
        /// </summary>
        public event EventHandler CcyPairChanged;

        #endregion

        #region Public Methods

        /// <summary>
        /// See IRFSSpotOutrightConfiguration.ComboBoxAmount.
        /// </summary>
        public FXIComboBox ComboBoxAmount
        {
            get { return comboAmount; }
        }

        /// <summary>
        /// See IRFSSpotOutrightConfiguration.TenorDatePicker.
        /// </summary>
        public FXITenorDatePicker TenorDatePicker
        {
            get { return datePicker; }
        }

        /// <summary>
        /// See IRFSSpotOutrightConfiguration.TenorDateTextBlockContainer.
        /// </summary>
        public Border TenorDateTextBlockContainer
        {
            get { return dateTenorTextBlockBorder; }
        }

        /// <summary>
        /// See IRFSSpotOutrightConfiguration.TenorDateTextBlock.
        /// </summary>
        public TextBlock TenorDateTextBlock
        {
            get { return dateTenorTextBlock; }
        }
        
        /// <summary>
        /// See IRFSConfigurationBase.SelectedCcyPair.
        /// </summary>
        public string SelectedCcyPair
        {
            get { return this.selectedCcyPair; }
        }

        /// <summary>
        /// See IRFSSpotOutrightConfiguration.DealtCcy.
        /// </summary>
        public string DealtCcy
        {
            get
            {
                // This returns whatever currency sits in the base combo. After RestoreLayout swaps
                // the combos, that can be the pair's variable currency.
                if (comboBaseCcy.SelectedItem != null)
                {
                    return comboBaseCcy.SelectedItem.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// See IRFSSpotOutrightConfiguration.InitializePostLogin.
        /// </summary>
        public void InitializePostLogin()
        {
            // Every later method that reads userOptions depends on this assignment.
            userOptions = AppData.OptionsObj as Options;

            // -- Initialize the collection of valid Ccy Pairs --

            this.ccyPairsHash.Clear();
            this.baseCcys.Clear();
            this.termCcys.Clear();
            List<string> ccyPairs = userOptions.FXIOptionsObj.GetCcyPairList();

            foreach (string ccyPairName in ccyPairs)
            {
                CurrencyPair ccyPairObj = new CurrencyPair(ccyPairName);

                // A name that appears more than once in the list ends up as one entry. The same
                // holds for currencies shared by several pairs.
                if (!this.ccyPairsHash.Contains(ccyPairName))
                {
                    this.ccyPairsHash.Add(ccyPairName);
                }

                if (!this.baseCcys.Contains(ccyPairObj.BaseCurrency))
                {
                    this.baseCcys.Add(ccyPairObj.BaseCurrency);
                }

                if (!this.termCcys.Contains(ccyPairObj.VariableCurrency))
                {
                    this.termCcys.Add(ccyPairObj.VariableCurrency);
                }
            }

            // Without legal-entity trading, the account area is hidden and its not-found handler
            // is detached.
            if (!AppData.UserPermissionsObj.AllowLegalEntityTrading)
            {
                this.gridAccountDetails.Visibility = Visibility.Collapsed;
                this.contentCtrlAccounts.Visibility = Visibility.Collapsed;

                this.comboAccounts.ItemNotFoundInList -= new FXIComboBoxValidateEventHandler(this.OnAccountsNotFoundInList);
            }
        }

        /// <summary>
        /// See IRFSSpotOutrightConfiguration.ConfigMiFID.
        /// </summary>
        public void ConfigMiFID(RFSMiFIDControl MiFIDControl, bool IsVisible)
        {
            // When shown, the MiFID row takes the star height. The pair and account controls are
            // first detached from their own containers, because a WPF element can have only one
            // parent, and then handed to the MiFID control.
            if (IsVisible)
            {
                this.configGridRow.Height = new GridLength(1, GridUnitType.Star);
                this.ccyPairContainer.Content = null;
                MiFIDControl.AddCcyPairControl(this.ccyPairContainerCtrl);
                this.comboBoxAccountContainer.Content = null;
                MiFIDControl.AddAccountControl(this.contentCtrlAccounts);
            }
            else
            {
                // When hidden, the row shrinks to zero. Any controls the MiFID control gives back
                // are re-hosted here, and the pair control gets a 4-pixel left margin.
                this.configGridRow.Height = new GridLength(0, GridUnitType.Pixel);

                Control ccyPairControl;
                ccyPairControl = MiFIDControl.RemoveCcyPairControl();
                if (ccyPairControl != null)
                {
                    ccyPairControl.Margin = new Thickness(4, 0, 0, 0);
                    this.ccyPairContainer.Content = ccyPairControl;
                }

                Control accountControl;
                accountControl = MiFIDControl.RemoveAccountControl();
                if (accountControl != null)
                {
                    this.comboBoxAccountContainer.Content = accountControl;
                }
            }
        }

        /// <summary>
        /// See IRFSSpotOutrightConfiguration.LoadAccounts.
        /// </summary>
        public void LoadAccounts(string SelectedLegalEntity)
        {
            // With more than one legal entity the user picks an account from a dropdown. Otherwise
            // the single entity name is shown as read-only text.
            if (userOptions.ICCOptionsObj.LegalEntities.Count > 1)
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
        /// See IRFSSpotOutrightConfiguration.GetSelectedLegalEntity.
        /// </summary>
        public string GetSelectedLegalEntity()
        {
            // This reads whichever control LoadAccounts left visible, so the value matches what
            // the user sees.
            if (this.comboAccounts.Visibility == Visibility.Visible)
            {
                return this.comboAccounts.Text;
            }
            else
            {
                return this.textBlockAccount.Text;
            }
        }
        
        /// <summary>
        /// See IRFSSpotOutrightConfiguration.ApplyTheme.
        /// </summary>
        public void ApplyTheme()
        {
            // If a resource key is missing or is not a Style, the `as` cast yields null and the
            // control's Style is set to null.
            this.comboOrderSides.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            this.comboBaseCcy.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
            this.comboTermCcy.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
            this.comboAccounts.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
        }

        /// <summary>
        /// See IRFSSpotOutrightConfiguration.ApplySettings.
        /// </summary>
        public void ApplySettings()
        {
        }

        /// <summary>
        /// See IRFSSpotOutrightConfiguration.RestoreLayout.
        /// </summary>
        /// <param name="LayoutObj">A layout object.</param>
        public void RestoreLayout(RFSSpotOutrightTradeViewLayout LayoutObj)
        {
            // Set the Ccy Pair Name
            selectedCcyPair = string.Empty;
            // The pair name saved in the layout wins. If it is absent or blank, the first
            // permitted pair is used instead, and FirstOrDefault gives null when the list is
            // empty.
            if (LayoutObj != null && LayoutObj.CcyPairTenorObj != null &&
                !string.IsNullOrEmpty(LayoutObj.CcyPairTenorObj.CcyPairName))
            {
                selectedCcyPair = LayoutObj.CcyPairTenorObj.CcyPairName;
            }

            if (string.IsNullOrWhiteSpace(selectedCcyPair))
            {
                // -- Use the first Ccy Pair from the list of Permissible Ccy Pairs --
                selectedCcyPair = userOptions.FXIOptionsObj.GetCcyPairList().FirstOrDefault();
            }

            // The combos have to be filled before their SelectedItem is set below.
            this.LoadCcyPairs();

            // Set Default Values for Combo Boxes
            // Base Term Ccy
            CurrencyPair ccyPair = new CurrencyPair(selectedCcyPair);
            // Example: the layout pair is EUR/USD and the layout's DealtCcy is USD, so the else
            // branch runs and puts USD in the base combo and EUR in the term combo. With no layout
            // pair data, the base currency is treated as dealt.
            bool hasCcyPairTenor = LayoutObj != null && LayoutObj.CcyPairTenorObj != null;
            if (!hasCcyPairTenor || ccyPair.BaseCurrency == LayoutObj.CcyPairTenorObj.DealtCcy)
            {
                // These assignments happen with suspendNotifications false, so the selection
                // handlers are not suppressed here.
                comboBaseCcy.SelectedItem = ccyPair.BaseCurrency;
                comboTermCcy.SelectedItem = ccyPair.VariableCurrency;
            }
            else
            {
                comboBaseCcy.SelectedItem = ccyPair.VariableCurrency;
                comboTermCcy.SelectedItem = ccyPair.BaseCurrency;
            }

            // Trade Side
            string TradeSide = OrderSidesDisplayNameMap.BUY;
            // The side defaults to BUY and becomes SELL only when the layout says so.
            if (LayoutObj != null && LayoutObj.RFSTradeSide == RFSTradeSides.SELL)
                TradeSide = OrderSidesDisplayNameMap.SELL;

            comboOrderSides.SelectedItem = TradeSide;
        }

        /// <summary>
        /// See IRFSSpotOutrightConfiguration.ValidateInputParameters.
        /// </summary>
        public UI.ValidationResult ValidateInputParameters()
        {
            UI.ValidationResult validationResult = new UI.ValidationResult();
            if (string.IsNullOrEmpty(this.selectedCcyPair))
            {
                // The error is attached to the base combo, which is where the pair choice starts.
                validationResult.Errors.Add(comboBaseCcy, MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_CCY_PAIR_NOT_VALID"));
            }

            return validationResult;
        }
        
        /// <summary>
        /// See IRFSSpotOutrightConfiguration.GetTradeSide.
        /// </summary>
        public RFSTradeSides GetTradeSide()
        {
            // Any selection other than BUY is reported as SELL.
            if (comboOrderSides.SelectedItem.Equals(OrderSidesDisplayNameMap.BUY))
                return RFSTradeSides.BUY;
            else
                return RFSTradeSides.SELL;
        }

        #endregion

        #region Private Methods

        private void OnOrderSidesSelectionChanged(object sender, EventArgs e)
        {
            // The label shows the opposite of the chosen side: picking BUY displays SELL, and
            // picking SELL displays BUY.
            if (comboOrderSides.SelectedItem.Equals(OrderSidesDisplayNameMap.BUY))
            {
                textBlockOrdeSide.Text = OrderSidesDisplayNameMap.SELL;
            }
            else if (comboOrderSides.SelectedItem.Equals(OrderSidesDisplayNameMap.SELL))
            {
                textBlockOrdeSide.Text = OrderSidesDisplayNameMap.BUY;
            }
        }

        private void OnBaseCcySelectionChanged(object sender, EventArgs e)
        {
            // Changes made while LoadCcyPairs is refilling the combos are ignored.
            if (suspendNotifications)
                return;

            HandleBaseTermCcyChange();
        }

        private void OnTermCcySelectionChanged(object sender, EventArgs e)
        {
            if (suspendNotifications)
                return;

            HandleBaseTermCcyChange();
        }

        /// <summary>
        /// Typed text that matches no item resets the currency combo to its first item and cancels
        /// the entry.
        /// </summary>
        private void OnCcyNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            FXIComboBox combobox = sender as FXIComboBox;
            combobox.SelectedIndex = 0;

            e = new FXIComboBoxValidateEventArgs();
            e.Cancel = true;
        }
        
        
        /// <summary>
        /// For accounts, an unmatched entry is cancelled and the value reset, and the selected
        /// index is left as it is.
        /// </summary>
        private void OnAccountsNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            e = new FXIComboBoxValidateEventArgs();
            e.ResetValue = true;
            e.Cancel = true;
        }

        private void Initialize()
        {
            this.ccyPairsHash = new HashSet<string>();
            this.baseCcys = new HashSet<string>();
            this.termCcys = new HashSet<string>();

            // Reset IntelliSense
            this.comboBaseCcy.EnableCcyPairIntelliSense = false;
            this.comboTermCcy.EnableCcyPairIntelliSense = false;

            // Set combo lists
            this.comboOrderSides.Items.Add(OrderSidesDisplayNameMap.BUY);
            this.comboOrderSides.Items.Add(OrderSidesDisplayNameMap.SELL);

            // Set Event Handlers
            this.comboOrderSides.SelectionChanged += OnOrderSidesSelectionChanged;
            this.comboBaseCcy.SelectedIndexChanged += OnBaseCcySelectionChanged;
            this.comboBaseCcy.ItemNotFoundInList += OnCcyNotFoundInList;
            this.comboTermCcy.SelectedIndexChanged += OnTermCcySelectionChanged;
            this.comboTermCcy.ItemNotFoundInList += OnCcyNotFoundInList;
            this.comboAccounts.ItemNotFoundInList += OnAccountsNotFoundInList;
        }

        /// <summary>
        /// The base combo gets the sorted union of all base and variable currencies. The term combo
        /// gets the same list except metals, currencies missing from reference data, and
        /// ENERGY-classified ones. Example: bases {EUR, GBP} and terms {USD, EUR} give EUR, GBP,
        /// USD.
        /// </summary>
        private void LoadCcyPairs()
        {
            try
            {
                FXIRefData fxiRefDataObj = AppData.FXIRefDataObj as FXIRefData;
                // If userOptions is null, nothing is loaded, and the finally block still resets
                // the flag.
                if (userOptions != null)
                {
                    // To avoid the overhead of selection notifications caused by adding and removing elements from combo boxes,
                    // we'll suspend notifications and reset it back after we finish loading up combo boxes.

                    suspendNotifications = true;

                    if (comboBaseCcy.Items != null && comboBaseCcy.Items.Count > 0)
                    {
                        comboBaseCcy.Items.Clear();
                    }

                    if (comboTermCcy.Items != null && comboTermCcy.Items.Count > 0)
                    {
                        comboTermCcy.Items.Clear();
                    }

                    // Merge Both Base Ccy and Term Ccy Collections for Base Ccy
                    List<string> listBaseCcys = new List<string>();
                    listBaseCcys.AddRange(this.baseCcys);

                    // Merge unique terms ccys to base ccys
                    foreach (string termCcy in this.termCcys)
                    {
                        // A currency that is both a base and a term is added only once.
                        if (!this.baseCcys.Contains(termCcy))
                        {
                            listBaseCcys.Add(termCcy);
                        }
                    }

                    // Prepare Sorted List
                    listBaseCcys.Sort();

                    Currency ccyObj;
                    foreach (string ccyName in listBaseCcys)
                    {
                        comboBaseCcy.Items.Add(ccyName);

                        // A null currency from reference data keeps that name out of the term
                        // combo only. It stays in the base combo.
                        ccyObj = fxiRefDataObj.GetCurrency(ccyName);
                        if (!MetalsRepository.IsMetalCurrency(ccyName) && ccyObj != null && ccyObj.Classification != "ENERGY")
                            comboTermCcy.Items.Add(ccyName);
                    }
                }
            }
            finally
            {
                // The flag is reset even if loading throws, otherwise the selection handlers would
                // stay silent from then on.
                suspendNotifications = false;
            }
        }

        private void HandleBaseTermCcyChange()
        {
            // A pair is only looked up when both combos have text. Otherwise the selection is
            // cleared.
            if (!string.IsNullOrWhiteSpace(comboBaseCcy.Text) && !string.IsNullOrWhiteSpace(comboTermCcy.Text))
            {
                string sortedCcyPair = comboBaseCcy.Text + "/" + comboTermCcy.Text;
                string reversedCcyPair = comboTermCcy.Text + "/" + comboBaseCcy.Text;
                // The combos' order is tried first and the reversed order second. Example: base
                // USD and term EUR give "USD/EUR", which is not found, then "EUR/USD", which is
                // found and becomes the selection. If neither is found, the result is empty.
                if (ccyPairsHash.Contains(sortedCcyPair))
                {
                    selectedCcyPair = sortedCcyPair;
                }
                else if(ccyPairsHash.Contains(reversedCcyPair))
                {
                    selectedCcyPair = reversedCcyPair;
                }
                else
                {
                    selectedCcyPair = string.Empty;
                }
            }
            else
            {
                this.selectedCcyPair = string.Empty;
            }

            // The label is updated even when the selection becomes empty.
            textBlockCcyPair.Text = this.selectedCcyPair;

            // Fire the event that's listened to by the main control.
            if (!string.IsNullOrWhiteSpace(this.selectedCcyPair) && CcyPairChanged != null)
            {
                CcyPairChanged(this, new EventArgs());
            }
        }

        #endregion
    }
}

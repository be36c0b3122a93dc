/*
 * Configures a one-way FX swap request: it resolves a currency pair from base and term currency
 * combos, keeps the near and far buy/sell sides opposite each other, and picks an account or legal
 * entity. After the constructor wires the combos, InitializePostLogin must run to read the user
 * options and fill the currency lists, because RestoreLayout, LoadAccounts and the currency-change
 * handling all read those options. A change in any currency combo checks the pair against the
 * options list and stores it in selectedCcyPair. CcyPairChanged is raised only when a listed pair
 * is found. Validation and the SelectedCcyPair property both read that stored value.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using BrameVan.Common.RefData;
using PrineLia.UI;

namespace PrineLia
{
    /// <summary>
    /// Interaction logic for RFSSwapOneWayConfigurationView.xaml
    /// </summary>
    public partial class RFSSwapOneWayConfigurationView : UserControl, IRFSSwapConfiguration
    {
        #region Private Members
        /// <summary>
        /// Backing delegate for CcyPairChanged; only HandleBaseTermCcyChange invokes it, and only
        /// after it has resolved a listed pair.
        /// </summary>
        private EventHandler _ccyPairChanged;
        /// <summary>
        /// Holds the pair last resolved from the combos or restored from a layout, in the form
        /// found in the options list; empty means no valid pair.
        /// </summary>
        private string selectedCcyPair = string.Empty;
        /// <summary>
        /// Set while LoadCcyPairs clears and refills the shared collections, so the selection
        /// events those edits fire do not try to resolve a pair from half-filled lists.
        /// </summary>
        private bool suspendNotifications = false;
        private Options userOptions;

        /// <summary>
        /// One collection feeds both the near and far base combos and the other feeds both term
        /// combos, so the two legs offer the same currencies.
        /// </summary>
        private ObservableCollection<string> baseCcyCollection;
        private ObservableCollection<string> termCcyCollection; 
        #endregion

        #region Constructor
        public RFSSwapOneWayConfigurationView()
        {
            InitializeComponent();
            Initialize();
        } 
        #endregion

        #region Public Properties
        public Grid ProviderGrid
        {
            get { return providerGrid; }
        }

        public FXITenorDatePicker NearDatePicker
        {
            get { return nearDatePicker; }
        }

        public Border NearDateTenorTextBlockContainer
        {
            get { return nearDateTenorTextBlockBorder; }
        }

        public TextBlock NearDateTenorTextBlock
        {
            get { return nearDateTenorTextBlock; }
        }

        public FXIComboBox ComboBoxNearAmount
        {
            get { return comboNearAmount; }
        }

        public FXITenorDatePicker FarDatePicker
        {
            get { return farDatePicker; }
        }

        public Border FarDateTenorTextBlockContainer
        {
            get { return farDateTenorTextBlockBorder; }
        }

        public TextBlock FarDateTenorTextBlock
        {
            get { return farDateTenorTextBlock; }
        }

        public FXIComboBox ComboBoxFarAmount
        {
            get { return comboFarAmount; }
        }

        public FXIToggleTransparentImageButton ButtonMismatchedSwap
        {
            get { return btnMismatchedSwap; }
        }

        public string SelectedCcyPair
        {
            get
            {
                return this.selectedCcyPair;
            }
        }

        public string DealtCcy
        {
            get
            {
                // Only the near base combo is read, so its currency is reported as dealt; the
                // result is an empty string when nothing is selected.
                if (comboNearBaseCcy.SelectedItem != null)
                    return comboNearBaseCcy.SelectedItem as string;
                return string.Empty;
            }
        }
        #endregion

        #region Public Events

        public event EventHandler CcyPairChanged
        {
            add { _ccyPairChanged += value; }
            remove { _ccyPairChanged -= value; }
        } 
        #endregion

        #region Public Methods
        public void InitializePostLogin()
        {
            // Must run before LoadAccounts, RestoreLayout or any currency change, since those
            // dereference userOptions.
            userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            LoadCcyPairs();

            //If the user doesn't have legal entity trading permissions, the account controls are hidden
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowLegalEntityTrading)
            {
                this.gridAccountDetails.Visibility = Visibility.Collapsed;
                this.contentCtrlAccounts.Visibility = Visibility.Collapsed;

                //Remove the event handler
                this.comboAccounts.ItemNotFoundInList -= OnAccountsNotFoundInList;
            }
        }

        public void ConfigMiFID(RFSMiFIDControl MiFIDControl)
        {
            // Star sizing lets this row take the remaining space once the controls are moved out.
            configGridRow.Height = new GridLength(1, GridUnitType.Star);
            // A WPF element can have only one logical parent, so each container's Content is
            // cleared before its control is handed to the MiFID control.
            this.ccyPairContainer.Content = null;
            MiFIDControl.AddCcyPairControl(this.ccyPairContainerCtrl);

            this.comboBoxAccountContainer.Content = null;
            MiFIDControl.AddAccountControl(this.contentCtrlAccounts);
        }

        public void LoadAccounts(string SelectedLegalEntity)
        {
            // With more than one legal entity a dropdown is shown; otherwise the single entity is
            // shown as fixed text, and GetSelectedLegalEntity reads whichever of the two is
            // visible.
            if (userOptions.ICCOptionsObj.LegalEntities.Count > 1)
            {
                RFSUtils.LoadAccountDropdown(comboAccounts, SelectedLegalEntity);
                comboAccounts.Visibility = Visibility.Visible;
                textBlockAccount.Visibility = Visibility.Collapsed;
            }
            else
            {
                textBlockAccount.Text = SelectedLegalEntity;
                comboAccounts.Visibility = Visibility.Collapsed;
                textBlockAccount.Visibility = Visibility.Visible;
            }
        }

        public string GetSelectedLegalEntity()
        {
            if (comboAccounts.Visibility == Visibility.Visible)
                return comboAccounts.Text;
            return textBlockAccount.Text;
        }

        public void ApplyTheme()
        {
            comboNearOrderSides.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            comboFarOrderSides.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;

            comboNearBaseCcy.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
            comboNearTermCcy.Style = Application.Current.Resources["IntelliComboStyle"] as Style;

            comboFarBaseCcy.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
            comboFarTermCcy.Style = Application.Current.Resources["IntelliComboStyle"] as Style;

            comboAccounts.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
        }

        public void ApplySettings()
        {
        }

        public void RestoreLayout(RFSSwapTradeViewLayout LayoutObj)
        {
            selectedCcyPair = string.Empty;

            // The pair stored in the layout takes precedence; the first pair in the user's options
            // list is the fallback.
            if (LayoutObj != null && LayoutObj.CcyPairTenorObj != null
                && !string.IsNullOrEmpty(LayoutObj.CcyPairTenorObj.CcyPairName))
            {
                selectedCcyPair = LayoutObj.CcyPairTenorObj.CcyPairName;
            }

            //If no ccy pair is stored in the layout, select the first ccy pair of the options
            if (string.IsNullOrWhiteSpace(selectedCcyPair))
            {
                selectedCcyPair = userOptions.FXIOptionsObj.GetCcyPairList().FirstOrDefault();
            }

            // The pair is split to drive the near combos; for "EUR/USD" the base combo gets EUR
            // and the term combo gets USD.
            CurrencyPair ccyPair = new CurrencyPair(selectedCcyPair);
            comboNearBaseCcy.SelectedItem = ccyPair.BaseCurrency;
            comboNearTermCcy.SelectedItem = ccyPair.VariableCurrency;

            btnMismatchedSwap.IsChecked = LayoutObj != null && LayoutObj.MisMatchedSwap;

            // The near side defaults to Buy. A stored FarBuy sets near to Sell, the near-side
            // handler then sets far to Buy, and GetTradeSide reports FarBuy again.
            string orderSide = OrderSidesDisplayNameMap.BUY;

            if (LayoutObj != null && LayoutObj.RFSTradeSide == RFSTradeSides.FarBuy)
                orderSide = OrderSidesDisplayNameMap.SELL;

            comboNearOrderSides.SelectedItem = orderSide;
        }

        public RFSSwapTradeViewLayout GetLayout()
        {
            throw new NotSupportedException();
        }

        public void SetCcyPair(string CcyPair)
        {
            throw new NotSupportedException();
        }

        public UI.ValidationResult ValidateInputParameters()
        {
            UI.ValidationResult vResult = new UI.ValidationResult();
            // The error is attached to the near base combo, so the message appears there when
            // neither currency order matched a listed pair.
            if (string.IsNullOrWhiteSpace(selectedCcyPair))
                vResult.Errors.Add(comboNearBaseCcy, MessageDisplayUtils.Instance
                    .GetDisplayText("ID_RFS_CCY_PAIR_NOT_VALID"));
            return vResult;
        }

        public RFSTradeSides GetTradeSide()
        {
            // Maps the far combo to the trade side: far showing Buy gives FarBuy, and any other
            // selection gives FarSell.
            RFSTradeSides tradeSide = RFSTradeSides.FarSell;
            if (comboFarOrderSides.SelectedItem.Equals(OrderSidesDisplayNameMap.BUY))
                tradeSide = RFSTradeSides.FarBuy;
            return tradeSide;
        }
        #endregion

        #region Event Handlers
        private void OnNearOrderSidesSelectionChanged(object sender, EventArgs e)
        {
            // Keeps the legs opposite: near Buy sets the far combo to Sell, and near Sell sets it
            // to Buy. The far handler then computes the opposite of far, which is the near side
            // already chosen, so the two combos agree.
            string side = OrderSidesDisplayNameMap.SELL;
            if (comboNearOrderSides.SelectedItem.ToString() == OrderSidesDisplayNameMap.SELL)
                side = OrderSidesDisplayNameMap.BUY;

            // The text block beside the near leg shows the side opposite to the near selection.
            this.textBlockNearOrdeSide.Text = side;
            comboFarOrderSides.SelectedItem = side;
        }

        private void OnFarOrderSidesSelectionChanged(object sender, EventArgs e)
        {
            // Mirror of the near handler: the near combo is set to the opposite of the far
            // selection.
            string side = OrderSidesDisplayNameMap.SELL;
            if (comboFarOrderSides.SelectedItem.ToString() == OrderSidesDisplayNameMap.SELL)
                side = OrderSidesDisplayNameMap.BUY;

            this.textBlockFarOrdeSide.Text = side;
            comboNearOrderSides.SelectedItem = side;
        }

        private void OnCcyNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            FXIComboBox combo = sender as FXIComboBox;
            // Typed text that matches no currency falls back to the first item in the list, and
            // the entry is cancelled.
            combo.SelectedIndex = 0;
            e = new FXIComboBoxValidateEventArgs();
            e.Cancel = true;
        }

        private void OnBaseTermCcySelectionChanged(object sender, EventArgs e)
        {
            // Skips resolution while LoadCcyPairs is rebuilding the lists.
            if (suspendNotifications) return;

            HandleBaseTermCcyChange();
        }

        private void OnAccountsNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
			e = new FXIComboBoxValidateEventArgs();
            // An unknown account restores the previous value instead of selecting the first item,
            // as the currency combos do.
            e.ResetValue = true;
			e.Cancel = true;
        }
        #endregion

        #region Private Methods
        private void Initialize()
        {
            baseCcyCollection = new ObservableCollection<string>();
            termCcyCollection = new ObservableCollection<string>();

            comboNearBaseCcy.ItemsSource = baseCcyCollection;
            comboFarBaseCcy.ItemsSource = baseCcyCollection;

            comboNearTermCcy.ItemsSource = termCcyCollection;
            comboFarTermCcy.ItemsSource = termCcyCollection;

            // Both side combos hold Buy at index 0 and Sell at index 1.
            comboNearOrderSides.Items.Add(OrderSidesDisplayNameMap.BUY);
            comboNearOrderSides.Items.Add(OrderSidesDisplayNameMap.SELL);

            comboFarOrderSides.Items.Add(OrderSidesDisplayNameMap.BUY);
            comboFarOrderSides.Items.Add(OrderSidesDisplayNameMap.SELL);

            comboNearOrderSides.SelectionChanged += OnNearOrderSidesSelectionChanged;
            comboFarOrderSides.SelectionChanged += OnFarOrderSidesSelectionChanged;

            // All four currency combos share one handler, so a change on the far leg also resolves
            // the pair from the near combos' text.
            comboNearBaseCcy.SelectedIndexChanged += OnBaseTermCcySelectionChanged;
            comboNearBaseCcy.ItemNotFoundInList += OnCcyNotFoundInList;

            comboNearTermCcy.SelectedIndexChanged += OnBaseTermCcySelectionChanged;
            comboNearTermCcy.ItemNotFoundInList += OnCcyNotFoundInList;

            comboFarBaseCcy.SelectedIndexChanged += OnBaseTermCcySelectionChanged;
            comboFarBaseCcy.ItemNotFoundInList += OnCcyNotFoundInList;

            comboFarTermCcy.SelectedIndexChanged += OnBaseTermCcySelectionChanged;
            comboFarTermCcy.ItemNotFoundInList += OnCcyNotFoundInList;

            comboAccounts.ItemNotFoundInList += OnAccountsNotFoundInList;

        }

        private void LoadCcyPairs()
        {
            try
            {
                var refData = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj as FXIRefData;
                // Without options the lists are left as they were and nothing is loaded.
                if (userOptions != null)
                {
                    //Suspend notifications
                    suspendNotifications = true;

                    baseCcyCollection.Clear();
                    termCcyCollection.Clear();

                    HashSet<string> baseCcySet = new HashSet<string>();
                    HashSet<string> termCcySet = new HashSet<string>();

                    // Base and term currencies are gathered separately and then merged without
                    // duplicates, so each currency of a listed pair appears once. For EUR/USD and
                    // USD/JPY the merge gives EUR, USD, JPY, which sorts to EUR, JPY, USD.
                    List<string> fxiCcyPairs = userOptions.FXIOptionsObj.GetCcyPairList();
                    foreach(string ccyPairStr in fxiCcyPairs)
                    {
                        CurrencyPair ccyPair = new CurrencyPair(ccyPairStr);

                        if (!baseCcySet.Contains(ccyPair.BaseCurrency))
                            baseCcySet.Add(ccyPair.BaseCurrency);
                        if (!termCcySet.Contains(ccyPair.VariableCurrency))
                            termCcySet.Add(ccyPair.VariableCurrency);
                    }


                    List<string> uniqueCcys = new List<string>();
                    uniqueCcys.AddRange(baseCcySet);

                    foreach(string item in termCcySet)
                    {
                        if (!uniqueCcys.Contains(item))
                            uniqueCcys.Add(item);
                    }

                    //Sort
                    uniqueCcys.Sort();

                    // Every currency goes into the base list. The term list leaves out metals,
                    // currencies the reference data does not return and currencies classified as
                    // energy.
                    foreach (string currency in uniqueCcys)
                    {
                        baseCcyCollection.Add(currency);
                        BrameVan.Portable.Finance.Currency ccy = refData.GetCurrency(currency);
                        if (!MetalsRepository.IsMetalCurrency(currency) && ccy != null && ccy.Classification != "ENERGY")
                            termCcyCollection.Add(currency);
                    }
                }
            }
            finally
            {
                // Cleared in finally so an exception while loading cannot leave currency changes
                // ignored for good.
                suspendNotifications = false;
            }
        }

        private void HandleBaseTermCcyChange()
        {
            //Check for the Ccy validity in both the sides
            List<string> ccyPairList = userOptions.FXIOptionsObj.GetCcyPairList();

            // Both orders are tried because the combos may hold the currencies in either
            // direction. With base USD, term EUR and only EUR/USD listed, "USD/EUR" fails and
            // "EUR/USD" is chosen.
            string ccyPair1 = comboNearBaseCcy.Text + "/" + comboNearTermCcy.Text;
            string ccyPair2 = comboNearTermCcy.Text + "/" + comboNearBaseCcy.Text;

            if (ccyPairList.Contains(ccyPair1))
                selectedCcyPair = ccyPair1;
            else if (ccyPairList.Contains(ccyPair2))
                selectedCcyPair = ccyPair2;
            else
                selectedCcyPair = string.Empty;

            // The label shows the resolved pair, or goes blank when neither order is listed.
            this.textBlockCcyPair.Text = selectedCcyPair;

            //Raise only if the currency pair is valid
            if (!string.IsNullOrWhiteSpace(selectedCcyPair) && _ccyPairChanged != null)
                _ccyPairChanged(this, new EventArgs());
        }
        #endregion
    }
}

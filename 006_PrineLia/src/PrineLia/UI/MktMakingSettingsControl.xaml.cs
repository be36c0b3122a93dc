/*
 * Hosts the market maker settings editor, with three parts: a dual list that moves currency pairs
 * between supported and selected, a second dual list that moves liquidity providers in and out of
 * the chosen pair, and an editable grid of tiered limits and spreads for that pair. The
 * constructor wires every event. InitializePostLogin must run before PopulateOptions, because
 * PopulateOptions reads the stored configuration and builds view objects from it. The user then
 * edits those objects directly. ApplyChanges validates them and writes everything back through
 * Update. The fields hold state between those calls. Static validators on the tier row type route
 * grid edits back into this control.
 */
using System;
using BrameVan;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.RefData;

namespace PrineLia.UI
{
    public partial class MktMakingSettingsControl : UserControl
    {
        // Market Maker Delete Command to Delete the row
        public static RoutedCommand DeleteCommand = new RoutedCommand();

        // Stores the User Options
        private Options userOptions;
        // Holds the supported CcyPairs
        private ObservableCollection<MktMakerViewCcyDetails> supportedCcyPairs;
        // Holds the selected CcyPairs
        private ObservableCollection<MktMakerViewCcyDetails> selectedCcyPairs;
        // Holds the MarketMakerConfiguration objcet created in AppData
        private MarketMakerConfiguration mktMakerConfiguration;
        // Holds the market maker configuration data
        private MarketMakerConfigData mktMakerConfigData;
        // To track the error state of the tiered price grid
        private bool gridViewTieredPricesIsInErrorMode;
        // To track the error state of the listbox selected (CcyPair listbox)
        private bool listBoxCcySelectedIsInErrorMode;
        // To track the error state of the listbox selected (LP listbox)
        private bool listBoxLPSelectedIsInErrorMode;

        /// <summary>
        /// InitializeComponent has to run first, because Initialize subscribes to the named
        /// elements it creates. Initialize also creates supportedCcyPairs, which PopulateOptions
        /// clears and fills.
        /// </summary>
        public MktMakingSettingsControl()
        {
            this.InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// Takes the configuration object from AppData after login. If AppData holds another type,
        /// the as-cast leaves the field null, and PopulateOptions and ApplyChanges would then fail.
        /// </summary>
        public void InitializePostLogin()
        {
            mktMakerConfiguration = AppData.MarketMakerConfigurationObj as MarketMakerConfiguration;
        }

        /// <summary>
        /// Rebuilds both pair lists from the stored configuration and the user's options. Pairs the
        /// user may trade but that are not configured go to the supported list with no providers
        /// selected and no tiers. Configured pairs go to the selected list with their providers,
        /// tiers and flags. It can be called again to discard unsaved edits, since both lists are
        /// rebuilt from the stored data.
        /// </summary>
        public void PopulateOptions(Options Options)
        {
            // The returned data is kept in a field, because ApplyChanges later clears and refills
            // this same object before passing it to Update.
            mktMakerConfigData = mktMakerConfiguration.GetConfgiuration();
            userOptions = Options;

            // Except drops pairs that are already configured and also removes duplicates. For
            // example, a list of EURUSD, USDJPY and GBPUSD with USDJPY configured gives GBPUSD,
            // EURUSD, which is then sorted to EURUSD, GBPUSD.
            var ccyPairs = userOptions.FXIOptionsObj.CurrencyPairList.Except(mktMakerConfigData.SupportedCcyPairs).OrderBy(i => i);
            // Clears entries left over from an earlier call so pairs are not listed twice.
            if (supportedCcyPairs.Count > 0)
                supportedCcyPairs.Clear();
            foreach (var ccy in ccyPairs)
            {
                var ccyDetails = new MktMakerViewCcyDetails();
                ccyDetails.CcyPair = ccy;
                ccyDetails.SupportedProviders = new ObservableCollection<MktMakerViewProvider>();
                // Every available provider starts on the supported side with Status true, so
                // moving a pair to the selected list gives it a full provider list to choose from.
                foreach (var org in userOptions.FXIOptionsObj.AvailableProviderOrganizarionList)
                {
                    ccyDetails.SupportedProviders.Add(new MktMakerViewProvider
                    {
                        Name = org.ShortName,
                        Status = true
                    });
                }
                // Starts with no selected providers and no tiers, so ValidateControls rejects this
                // pair if it is moved to the selected side without any being added.
                ccyDetails.SelectedProviders = new ObservableCollection<MktMakerViewProvider>();
                ccyDetails.TieredConfigData = new ObservableCollection<MktMakerViewTieredConfigData>();
                supportedCcyPairs.Add(ccyDetails);
            }

            listBoxCcySupported.ItemsSource = supportedCcyPairs;

            // A new collection each call, so selected pairs from a previous call are not carried
            // over.
            selectedCcyPairs = new ObservableCollection<MktMakerViewCcyDetails>();
            foreach (var ccyPair in mktMakerConfigData.SupportedCcyPairs)
            {
                MarketMakerCcyPairConfigDetails mktmkrCcyPairConfigDetails = null;
                // A pair named in SupportedCcyPairs but without a details entry is skipped, so it
                // appears in neither list.
                if (mktMakerConfigData.CcyPairsConfigDetails.ContainsKey(ccyPair))
                    mktmkrCcyPairConfigDetails = mktMakerConfigData.CcyPairsConfigDetails[ccyPair];
                if (mktmkrCcyPairConfigDetails != null)
                {
                    var ccyDetails = new MktMakerViewCcyDetails();
                    ccyDetails.CcyPair = mktmkrCcyPairConfigDetails.CcyPair;
                    ccyDetails.SelectedProviders = new ObservableCollection<MktMakerViewProvider>();
                    // Keeps the stored provider order, which is the order the Up and Down buttons
                    // edit and ApplyChanges saves.
                    foreach (var mktMkrProviderData in mktmkrCcyPairConfigDetails.Providers)
                    {
                        var prvdr = new MktMakerViewProvider
                        {
                            Name = mktMkrProviderData.Name,
                            Status = mktMkrProviderData.Status == MarketMakerProviderStatus.Enabled ? true : false
                        };

                        ccyDetails.SelectedProviders.Add(prvdr);
                    }

                    ccyDetails.SupportedProviders = new ObservableCollection<MktMakerViewProvider>();
                    // The supported side gets only the available providers not already selected,
                    // matched by name. A stored provider that is no longer available still stays
                    // on the selected side.
                    var remainingProviders = userOptions.FXIOptionsObj.AvailableProviderOrganizarionList.Select(i => i.ShortName).Except(mktmkrCcyPairConfigDetails.Providers.Select(i => i.Name));
                    foreach (var provider in remainingProviders)
                    {
                        ccyDetails.SupportedProviders.Add(new MktMakerViewProvider
                        {
                            Name = provider,
                            Status = true
                        });
                    }

                    ccyDetails.TieredConfigData = new ObservableCollection<MktMakerViewTieredConfigData>();
                    foreach (var tconfig in mktmkrCcyPairConfigDetails.CoreTieredPricesSettings.TieredPricesConfigList)
                    {
                        // The display text is used as is unless it contains the decimal separator;
                        // then the numeric Size's text is used instead. IsValidLimitSize rejects
                        // any text containing the separator, so this keeps reopened tiers from
                        // failing validation.
                        string DecimalSeparator = tconfig.DisplaySize;
                        if (tconfig.DisplaySize.Contains(FormatterBase.Instance.NumberFormatInfoObj.NumberDecimalSeparator))
                        { 
                            DecimalSeparator = tconfig.Size.ToString();
                        }
                        // The current decimal separator is stored on the row so the row can format
                        // its spreads with it.
                        var tieredConfigData = new MktMakerViewTieredConfigData(tconfig.Tier, tconfig.Size, DecimalSeparator, tconfig.Spread, tconfig.BidSpread, tconfig.OfferSpread)
                            {
                                DecimalFormat = Formatter.GetNumberFormatInfoObj().NumberDecimalSeparator                                
                            };

                        ccyDetails.TieredConfigData.Add(tieredConfigData);
                    }

                    ccyDetails.UseFixedSpreadAsMinimumSpread = mktmkrCcyPairConfigDetails.CoreTieredPricesSettings.MinimumSpreadEnabled;
                    ccyDetails.AggregationStrategy = mktmkrCcyPairConfigDetails.CorePriceSettings.AggregationStrategy;

                    selectedCcyPairs.Add(ccyDetails);
                }
            }

            listBoxCcySelected.ItemsSource = selectedCcyPairs;

            // Restores the pair the user last had selected, using an exact, case-sensitive
            // comparison. If no selected pair matches, the selection is left alone.
            var selectedCcyPair = userOptions.ICCOptionsObj.MarketMakerOptionsObj.SelectedCcyPair;
            if (selectedCcyPairs.Count > 0 && !string.IsNullOrWhiteSpace(selectedCcyPair))
            {
                var pair = selectedCcyPairs.Where(i => i.CcyPair.Equals(selectedCcyPair)).FirstOrDefault();
                if (pair != null) listBoxCcySelected.SelectedItem = pair;
            }

            // The count check keeps repeated calls to PopulateOptions from stacking identical sort
            // descriptors.
            if (listBoxCcySupported.Items.SortDescriptions.Count <= 0)
            {
                // Sort the Supported ListBox in AscendingOrder on CcyPair
                var CcyPair_SortDescriptor = new SortDescription()
                {
                    Direction = ListSortDirection.Ascending,
                    PropertyName = "CcyPair"
                };
                listBoxCcySupported.Items.SortDescriptions.Add(CcyPair_SortDescriptor);
            }

            if (listBoxLPAvailable.Items.SortDescriptions.Count <= 0)
            {
                // Sort the Supported ListBox in AscendingOrder on Name
                var Prvdr_SortDescriptor = new SortDescription()
                {
                    Direction = ListSortDirection.Ascending,
                    PropertyName = "Name"
                };
                listBoxLPAvailable.Items.SortDescriptions.Add(Prvdr_SortDescriptor);
            }
        }

        /// <summary>
        /// Applies brushes, fonts and styles to the named elements from application resources,
        /// looked up by key. A key that is missing or holds another type yields null through the
        /// as-casts. Calling it again reapplies the current resources, for example after a theme
        /// change.
        /// </summary>
        public void ApplyTheme()
        {
            SolidColorBrush lblForeground = Application.Current.Resources["spLabelForeground"] as SolidColorBrush;
            FontFamily FXIFont = Application.Current.Resources["FXIFontName"] as FontFamily;
            SolidColorBrush groupeSeparatorBackground = Application.Current.Resources["spGroupSeparatorBackground"] as SolidColorBrush;
            
            this.borderMktMakerSettings.Background = Application.Current.Resources["spFormBackground"] as SolidColorBrush;

            this.textBlockSelectCcyPair.Foreground = lblForeground;
            this.textBlockSelectCcyPair.FontFamily = FXIFont;
            this.separator1.Background = groupeSeparatorBackground;
            this.textBlockCcySupported.Foreground = lblForeground;
            this.textBlockCcySupported.FontFamily = FXIFont;
            this.tbCcyPairSearchText.Style = Application.Current.Resources["WatermarkTextBoxStyle"] as Style;            
            this.textBlockCcySelected.Foreground = lblForeground;
            this.textBlockCcySelected.FontFamily = FXIFont;
            this.listBoxCcySupported.Style = Application.Current.Resources["FXIRadListBoxStyle"] as Style;
            this.listBoxCcySupported.ItemContainerStyle = Application.Current.Resources["FXIRadListboxItemStyle"] as Style;
            this.btnAddAllCcyPairs.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
            this.btnAddSelectedCcyPairs.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
            this.btnRemoveSelectedCcyPairs.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
            this.btnRemoveAllCcyPairs.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
            this.listBoxCcySelected.Style = Application.Current.Resources["FXIRadListBoxStyle"] as Style;
            this.listBoxCcySelected.ItemContainerStyle = Application.Current.Resources["FXIRadListboxItemStyle"] as Style;
            this.textBlockSelectedCcyPair.Foreground = lblForeground;
            this.textBlockSelectedCcyPair.FontFamily = FXIFont;
            this.textBlockMktMakingConfig.Foreground = lblForeground;
            this.textBlockMktMakingConfig.FontFamily = FXIFont;
            this.textBlockLiqProviders.Foreground = lblForeground;
            this.textBlockLiqProviders.FontFamily = FXIFont;
            this.separator2.Background = groupeSeparatorBackground;
            this.textBlockLPAvailable.Foreground = lblForeground;
            this.textBlockLPAvailable.FontFamily = FXIFont;            
            this.textBlockLPSelected.Foreground = lblForeground;
            this.textBlockLPSelected.FontFamily = FXIFont;
            this.listBoxLPAvailable.Style = Application.Current.Resources["FXIRadListBoxStyle"] as Style;
            this.listBoxLPAvailable.ItemContainerStyle = Application.Current.Resources["FXIRadListboxItemStyle"] as Style;
            this.btnAddAllLP.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
            this.btnAddSelectedLP.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
            this.btnRemoveSelectedLP.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
            this.btnRemoveAllLP.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
            this.btnUp.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
            this.btnDown.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
            this.listBoxLPSelected.Style = Application.Current.Resources["FXIRadListBoxStyle"] as Style;
            this.listBoxLPSelected.ItemContainerStyle = Application.Current.Resources["FXIRadListboxItemStyle"] as Style;
            this.textBlockTieredPrices.Foreground = lblForeground;
            this.textBlockTieredPrices.FontFamily = FXIFont;
            this.separator3.Background = groupeSeparatorBackground;
            this.gridViewTieredPrices.FontFamily = FXIFont;
            this.gridViewTieredPrices.BorderBrush = Application.Current.Resources["spGridBorderColor"] as SolidColorBrush;
            this.checkBoxUseFixedSpread.Style = Application.Current.Resources["FXISettingsCheckBoxStyle"] as Style;
        }

        /// <summary>
        /// Returns false and leaves the stored configuration unchanged if validation fails.
        /// Otherwise it replaces the stored pair list and every pair's details with what the lists
        /// currently hold, so pairs moved back to supported are dropped from the configuration. It
        /// then hands the result to Update.
        /// </summary>
        public bool ApplyChanges()
        {
            if (!ValidateControls()) return false;

            // This query runs lazily inside AddRange after the Clear. That is correct only because
            // it reads selectedCcyPairs, not the list being cleared.
            var ccyPairs = selectedCcyPairs.Select(i => i.CcyPair);
            mktMakerConfigData.SupportedCcyPairs.Clear();
            mktMakerConfigData.SupportedCcyPairs.AddRange(ccyPairs);

            mktMakerConfigData.CcyPairsConfigDetails.Clear();
            foreach (var ccy in selectedCcyPairs)
            {
                // Tiers are saved in Tier order. OnTierdPricesGridItemsCollectionChanged renumbers
                // Tier by ascending Size whenever the grid's items change.
                var tieredConfigs = ccy.TieredConfigData.OrderBy(i => i.Tier).Select(i =>
                    new MarketMakerTieredPricesConfig(i.Size, i.Spread){ 
                        Tier = i.Tier,
                    BidSpread = i.BidSpread,
                    OfferSpread = i.OfferSpread
                }
                    ).ToList();
                // Providers are saved in their displayed order, with true mapped to Enabled and
                // false to Disabled.
                var mktmkrCcyPairConfigDetails = new MarketMakerCcyPairConfigDetails(ccy.CcyPair)
                {
                    Providers = ccy.SelectedProviders.Select(i => new MarketMakerProviderData(i.Name, i.Status ? MarketMakerProviderStatus.Enabled : MarketMakerProviderStatus.Disabled)).ToList()
                };
                // Drops whatever the new details object's tier list holds after construction, so
                // only the edited tiers are stored.
                mktmkrCcyPairConfigDetails.CoreTieredPricesSettings.TieredPricesConfigList.Clear();
                mktmkrCcyPairConfigDetails.CoreTieredPricesSettings.TieredPricesConfigList.AddRange(tieredConfigs);
                mktmkrCcyPairConfigDetails.CoreTieredPricesSettings.MinimumSpreadEnabled = ccy.UseFixedSpreadAsMinimumSpread;
                mktmkrCcyPairConfigDetails.CorePriceSettings.AggregationStrategy = ccy.AggregationStrategy;

                mktMakerConfigData.CcyPairsConfigDetails.Add(ccy.CcyPair, mktmkrCcyPairConfigDetails);
            }

            mktMakerConfiguration.Update(mktMakerConfigData);

            return true;
        }

        /// <summary>
        /// Clears the old errors on the three controls, then checks that at least one pair is
        /// selected. It then checks the pairs in list order until one has no provider or no tier.
        /// That pair is selected so its details are shown, and the failing control is marked and
        /// focused. A pair missing both gets both errors, and the tier grid ends with focus.
        /// </summary>
        public bool ValidateControls()
        {
            ClearValidationError(listBoxCcySelected);
            ClearValidationError(listBoxLPSelected);
            ClearValidationError(gridViewTieredPrices);

            string ErrorMsg;
            // Counts the list box items, which are selectedCcyPairs because PopulateOptions sets
            // it as the ItemsSource.
            if (listBoxCcySelected.Items.Count < 1)
            {
                ErrorMsg = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_CCYPAIR");
                SetValidationError(ErrorMsg, listBoxCcySelected);
                listBoxCcySelected.Focus();
                listBoxCcySelectedIsInErrorMode = true;

                return false;
            }

            var bInvalidProvider = false;
            var bInvalidLimit = false;

            foreach (MktMakerViewCcyDetails ccyPair in selectedCcyPairs)
            {
                if (ccyPair.SelectedProviders.Count < 1)
                {
                    // Selection is set before the error because changing it runs
                    // OnListBoxCcySelectedSelectionChanged, which clears the provider and grid
                    // errors. Reversing the order would wipe the message just set.
                    listBoxCcySelected.SelectedItem = ccyPair;

                    ErrorMsg = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_PROVIDER");
                    SetValidationError(ErrorMsg, listBoxLPSelected);
                    listBoxLPSelected.Focus();
                    listBoxLPSelectedIsInErrorMode = true;
                    bInvalidProvider = true;
                }

                if (ccyPair.TieredConfigData.Count < 1)
                {
                    listBoxCcySelected.SelectedItem = ccyPair;

                    ErrorMsg = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_TIERCONFIG");
                    SetValidationError(ErrorMsg, gridViewTieredPrices);
                    gridViewTieredPrices.Focus();
                    gridViewTieredPricesIsInErrorMode = true;
                    bInvalidLimit = true;
                }

                // Returns at the first failing pair, so later pairs are not checked until this one
                // is corrected.
                if (bInvalidProvider || bInvalidLimit)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Only the rows in the grid, which belong to the selected pair, are updated here. Each row
        /// reformats itself through its own HandleNumberFormatChange.
        /// </summary>
        public void HandleNumberFormatChange()
        {
            var tieredConfigs = gridViewTieredPrices.ItemsSource as ObservableCollection<MktMakerViewTieredConfigData>;
            if (tieredConfigs != null && tieredConfigs.Count > 0)
            {
                foreach (var config in tieredConfigs)
                    config.HandleNumberFormatChange();
            }
        }

        #region Private Methods

        /// <summary>
        /// Wires the buttons, grid events, list box events and search box. It sets the default
        /// limit sort on the grid and installs this control's delete command and validators as
        /// static members of the tier row type. Because those members are static, a later instance
        /// of this control replaces them for all rows.
        /// </summary>
        private void Initialize()
        {
            // Event wireup
            this.btnAddAllCcyPairs.Click += OnAddAllCcyPairsClick;
            this.btnAddSelectedCcyPairs.Click += OnAddSelectedCcyPairsClick;
            this.btnRemoveSelectedCcyPairs.Click += OnRemoveSelectedCcyPairsClick;
            this.btnRemoveAllCcyPairs.Click += OnRemoveAllCcyPairsClick;

            this.btnAddAllLP.Click += OnAddAllLPClick;
            this.btnAddSelectedLP.Click += OnAddSelectedLPClick;
            this.btnRemoveSelectedLP.Click += OnRemoveSelectedLPClick;
            this.btnRemoveAllLP.Click += OnRemoveAllLPClick;
            this.btnUp.Click += OnUpClick;
            this.btnDown.Click += OnDownClick;

            this.gridViewTieredPrices.CellEditEnded += OnTierdPricesGridCellEditEnded;
            this.gridViewTieredPrices.RowEditEnded += OnTierdPricesGridRowEditEnded;
            this.gridViewTieredPrices.AddingNewDataItem += OnTierdPricesGridAddingNewDataItem;
            this.gridViewTieredPrices.RowValidating += OnTierdPricesGridRowValidating;
            this.gridViewTieredPrices.PreparingCellForEdit += OnTierdPricesGridPreparingCellForEdit;
            this.gridViewTieredPrices.Items.CollectionChanged += OnTierdPricesGridItemsCollectionChanged;

            // Sorts the grid ascending on the limit column. IsValidSpread relies on this order
            // when it finds a row's neighbours. AddSortDescriptors puts the sort back if it is
            // cleared.
            var sortByLimt = new ColumnSortDescriptor();
            sortByLimt.Column = this.gridViewTieredPrices.Columns["columnLimit"];
            sortByLimt.SortDirection = ListSortDirection.Ascending;
            this.gridViewTieredPrices.SortDescriptors.Add(sortByLimt);

            listBoxCcySelected.SelectionChanged += OnListBoxCcySelectedSelectionChanged;
            listBoxLPSelected.SelectionChanged += OnListBoxLPSelectionChanged;

            listBoxCcySelected.Loaded += OnListBoxCcySelectedLoaded;

            // Common Event Handlers to deal with Border Brush change on 
            // Control GotFocus and LostFocus
            this.listBoxCcySelected.GotFocus += OnListBoxGotFocus;
            this.listBoxCcySupported.GotFocus += OnListBoxGotFocus;
            this.listBoxLPAvailable.GotFocus += OnListBoxGotFocus;
            this.listBoxLPSelected.GotFocus += OnListBoxGotFocus;
            this.listBoxCcySelected.LostFocus += OnListBoxLostFocus;
            this.listBoxCcySupported.LostFocus += OnListBoxLostFocus;
            this.listBoxLPAvailable.LostFocus += OnListBoxLostFocus;
            this.listBoxLPSelected.LostFocus += OnListBoxLostFocus;

            tbCcyPairSearchText.TextChanged += OnCcyPairSearchTextChanged;

            // Created here, before PopulateOptions, so it can clear and fill the collection
            // without a null check.
            supportedCcyPairs = new ObservableCollection<MktMakerViewCcyDetails>();

            // The delete command is exposed through a static property of the tier row type, so
            // every row shares this instance.
            var deleteCommand = new GridViewDeleteCommand(CanExecuteDeleteCommand, ExecuteDeleteCommand);
            MktMakerViewTieredConfigData.GridViewDeleteCommand = deleteCommand;

            // Lets OnListBoxPreviewMouseLeftButtonDown swallow clicks on the pair list while a
            // tier row is being edited.
            listBoxCcySelected.PreviewMouseLeftButtonDown += OnListBoxPreviewMouseLeftButtonDown;

            // Prepares the three controls that ValidateControls marks with errors, using their Tag
            // property through UIHelpers.
            UIHelpers.SetValidationBinding(listBoxCcySelected,FrameworkElement.TagProperty);
            UIHelpers.SetValidationBinding(listBoxLPSelected, FrameworkElement.TagProperty);
            UIHelpers.SetValidationBinding(gridViewTieredPrices, FrameworkElement.TagProperty);

            // The row type calls these when its limit or spread text is set, so validation uses
            // this control's grid and selected pair.
            MktMakerViewTieredConfigData.ValidateLimitHandler = IsValidLimitSize;
            MktMakerViewTieredConfigData.ValidateSpreadHandler = IsValidSpread;
        }

        // Helps to filter the Supported Ccy Pair list items based on the search text
        private void FilterSupportedCcyPairs()
        {
            // Matches by substring, ignoring case through ToUpper, so "usd" matches "EURUSD". The
            // source becomes a query rather than the observable collection, so moves are not
            // reflected until the text is blanked and OnCcyPairSearchTextChanged restores the
            // collection.
            listBoxCcySupported.ItemsSource = supportedCcyPairs.Where(i => i.CcyPair.ToUpper().Contains(tbCcyPairSearchText.Text.ToUpper()));
        }

        /// <summary>
        /// Runs on every item change in the grid. It adds the ascending limit sort only when no
        /// sort descriptor remains.
        /// </summary>
        private void AddSortDescriptors()
        {
            if (gridViewTieredPrices.SortDescriptors.Count <= 0)
            {
                var sortByLimt = new ColumnSortDescriptor();
                sortByLimt.Column = this.gridViewTieredPrices.Columns["columnLimit"];
                sortByLimt.SortDirection = ListSortDirection.Ascending;
                this.gridViewTieredPrices.SortDescriptors.Add(sortByLimt);
            }
        }

        // Helper method to move all the Ccy Pairs from Left to Right ListBox
        private void MoveAllCcyPair(ObservableCollection<MktMakerViewCcyDetails> Left, ObservableCollection<MktMakerViewCcyDetails> Right)
        {
            var CcyPairsToMove = Left.Except(Right,new MktMakerViewCcyDetailsComparer());
            foreach (var CcyPair in CcyPairsToMove)
            {
                Right.Add(CcyPair);
            }

            Left.Clear();
          
            if (listBoxCcySupported.SelectedItems.Count >= 1)
                listBoxCcySupported.SelectedItems.Clear();

            if (listBoxCcySelected.SelectedItems.Count >= 1)
            listBoxCcySelected.SelectedItems.Clear();
        }

        // Helper method to move selected Ccy Pairs from Left to Right ListBox
        private void MoveSelectedCcyPair(IEnumerable<MktMakerViewCcyDetails> SelectedItems, ObservableCollection<MktMakerViewCcyDetails> Left, ObservableCollection<MktMakerViewCcyDetails> Right)
        {
            foreach (var Item in SelectedItems)
            {
                if (Left.Contains(Item))
                    Left.Remove(Item);

                if (!Right.Contains(Item))
                    Right.Add(Item);
            }
        }

        // Helper method to move all the Providers from Left to Right ListBox
        private void MoveAllProvider(ObservableCollection<MktMakerViewProvider> Left, ObservableCollection<MktMakerViewProvider> Right)
        {
            var CcyPairsToMove = Left.Except(Right, new MktMakerViewProviderComparer());
            foreach (var CcyPair in CcyPairsToMove)
            {
                // Set the Status as true
                CcyPair.Status = true;
                Right.Add(CcyPair);
            }

            Left.Clear();

            if (listBoxLPAvailable.SelectedItems.Count >= 1)
                listBoxLPAvailable.SelectedItems.Clear();

            if (listBoxLPSelected.SelectedItems.Count >= 1)
                listBoxLPSelected.SelectedItems.Clear();
        }

        // Helper method to move selected Providers from Left to Right ListBox
        private void MoveSelectedProvider(IEnumerable<MktMakerViewProvider> SelectedItems,
            ObservableCollection<MktMakerViewProvider> Left, ObservableCollection<MktMakerViewProvider> Right)
        {
            foreach (var Item in SelectedItems)
            {
                // Set the Status as true
                Item.Status = true; 

                if (Left.Contains(Item))
                    Left.Remove(Item);

                if (!Right.Contains(Item))
                    Right.Add(Item);
            }
        }

        /// <summary>
        /// True for any pair AppData does not treat as a metal. Amount.IsValid receives this flag
        /// for both the cell editor and the validator.
        /// </summary>
        private bool ShouldAppendAutomaticUOMShortcut(string CcyPair)
        {
            bool IsMetal = AppData.IsMetalCurrencyPair(CcyPair);

            return (IsMetal == false);
        }

        // Handler delegate method - validates the limit size
        private bool IsValidLimitSize(string AmountText, out string ErrorMsg)
        {
            bool IsTierdPricesGridInErrorState = true;
            ErrorMsg = string.Empty;

            // The pair shown in the details header decides whether the metal message and shortcut
            // rules apply.
            string CurrencyPair = textBlockSelectedCcyPair.Text;
            bool IsMetal = AppData.IsMetalCurrencyPair(CurrencyPair);

            if (string.IsNullOrEmpty(AmountText) || AmountText.Contains(Formatter.GetNumberFormatInfoObj().NumberDecimalSeparator))
            {
                IsTierdPricesGridInErrorState = false;
                ErrorMsg = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText(IsMetal == true ? "ID_INVALID_INT_AMOUNT_ERR1" : "ID_INVALID_INT_AMOUNT_ERR");
            }

            if (IsTierdPricesGridInErrorState)
            {
                if (!Amount.IsValid(ref AmountText, ShouldAppendAutomaticUOMShortcut(CurrencyPair), out ErrorMsg))
                {
                    IsTierdPricesGridInErrorState = false;
                    ErrorMsg = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText(IsMetal == true ? "ID_INVALID_INT_AMOUNT_ERR1" : "ID_INVALID_INT_AMOUNT_ERR");
                }
                else
                {
                    Amount am = new Amount(AmountText);

                    // Get the editing Row object
                    var editingRow = gridViewTieredPrices.ChildrenOfType<GridViewRow>().Where(i => i.IsInEditMode == true).Select(i => i.Item).FirstOrDefault();
                  
                    var items = gridViewTieredPrices.ItemsSource as ObservableCollection<MktMakerViewTieredConfigData>;
                    if (items != null && editingRow != null)
                    {
                        for (int i = 0; i < items.Count; i++)
                        {
                            var item = items[i]; 
                            if (editingRow != null && editingRow != item )
                            {
                                if (am.AbsoluteDecimalAmount == item.Size)
                                {
                                    IsTierdPricesGridInErrorState = false;
                                    ErrorMsg = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_LIMIT_DUPLICATE");
                                    break;
                                }
                            }
                        }
                    }
                }

            }

            return IsTierdPricesGridInErrorState;
        }

        // Handler delegate method - validates the spread
        private bool IsValidSpread(string SpreadText, out decimal NewSpread, out string ErrorMsg, MarketMakerSpreadTypes MarketMakerSpreadType)
        {
            bool IsTierdPricesGridInErrorState = true;
            ErrorMsg = string.Empty;
            NewSpread = 0M;

            if (String.IsNullOrEmpty(SpreadText))
            {
                IsTierdPricesGridInErrorState = false;
                ErrorMsg = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_SPREAD_EMPTY");
            }
            else
            {
                // NumberStyles.Any also accepts signs and group separators. A negative result is
                // then rejected by the range check.
                IsTierdPricesGridInErrorState = decimal.TryParse(SpreadText, NumberStyles.Any, FormatterBase.Instance.NumberFormatInfoObj, out NewSpread);
                if (IsTierdPricesGridInErrorState)
                {
                    if (NewSpread < 0M || NewSpread > 999M)
                    {
                        IsTierdPricesGridInErrorState = false;
                        ErrorMsg = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_SPREAD_RANGE");
                    }
                    else
                    {
                        NewSpread = Math.Round(NewSpread, 1);

                        // Get the editing Row object
                        var editingRow = gridViewTieredPrices.ChildrenOfType<GridViewRow>().Where(i => i.IsInEditMode == true).Select(i => i.Item).FirstOrDefault() as MktMakerViewTieredConfigData;

                        // The ordering check needs the row's limit, so a spread entered before any
                        // limit is accepted here. OnTierdPricesGridRowValidating checks it again
                        // once the row is complete.
                        if (!string.IsNullOrWhiteSpace(editingRow.DisplaySize))
                        {
                            decimal currVal = editingRow.Size;
                            // Get all the items except the currently being edited item.
                            var items = gridViewTieredPrices.Items.Cast<MktMakerViewTieredConfigData>().Where(i => i != editingRow).ToArray();
                            var recordCount = items.Count();
                            if (recordCount >= 1)
                            {
                                int maxIndex = recordCount - 1;
                                var valueCollection = items.Select(i => i.Size).ToList();

                                int insertIndex = 0;
                                for (insertIndex = 0; insertIndex < valueCollection.Count; insertIndex++)
                                {
                                    // A Size equal to a neighbour's counts as larger, so the
                                    // edited row is placed after it.
                                    if (currVal < valueCollection[insertIndex])
                                        break;
                                }

                                // Smallest limit: the spread may not exceed the next row's spread.
                                if (insertIndex == 0)
                                {
                                    var currItem = items[insertIndex];
                                    IsTierdPricesGridInErrorState = NewSpread <= currItem.GetSpread(MarketMakerSpreadType);
                                }
                                else if (insertIndex > 0 && insertIndex <= maxIndex)
                                {
                                    var prevItem = items[insertIndex - 1];
                                    var currItem = items[insertIndex];
                                    IsTierdPricesGridInErrorState = NewSpread >= prevItem.GetSpread(MarketMakerSpreadType) && NewSpread <= currItem.GetSpread(MarketMakerSpreadType);
                                }
                                else if (insertIndex == maxIndex + 1)
                                {
                                    var prevItem = items[maxIndex];
                                    IsTierdPricesGridInErrorState = NewSpread >= prevItem.GetSpread(MarketMakerSpreadType);
                                }
                            }

                            if (!IsTierdPricesGridInErrorState)
                                ErrorMsg = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_SPREAD_ORDER");
                        }
                    }

                }
                else
                {
                    ErrorMsg = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_SPREAD");
                }
            }

            return IsTierdPricesGridInErrorState;
        }

        /// <summary>
        /// Checks only the grid rows that have been generated. Any row in edit mode counts.
        /// </summary>
        private bool IsTierdPricesGridInEditMode()
        {
            bool IsInEditMode = false;

            var rows = gridViewTieredPrices.ChildrenOfType<GridViewRow>();
            foreach (var row in rows)
            {
                if (row.IsInEditMode == true)
                {
                    IsInEditMode = true;
                    break;
                }
            }

            return IsInEditMode;
        }

        #region Delete Command Handler

        /// <summary>
        /// Deletion is always allowed. OnTierdPricesGridRowDeleted disables the last row's delete
        /// button instead.
        /// </summary>
        private bool CanExecuteDeleteCommand(object Parameter)
        {
            return true;
        }

        /// <summary>
        /// Removes the row from the grid's items, which raises the CollectionChanged handler that
        /// renumbers the tiers. If the row is the pending new row, or is not found in Items, the
        /// pending add is cancelled. Refresh then reapplies the sort.
        /// </summary>
        private void ExecuteDeleteCommand(object Parameter)
        {
            var item = Parameter as MktMakerViewTieredConfigData;
            if (item != null)
            { 
                var index = gridViewTieredPrices.Items.IndexOf(item);
                if (index >= 0)
                {
                    var cDataItem = gridViewTieredPrices.Items[index];
                    gridViewTieredPrices.Items.RemoveAt(index);
                    if (cDataItem == gridViewTieredPrices.Items.CurrentAddItem)
                        gridViewTieredPrices.Items.CancelNew();
                }
                else
                {
                    gridViewTieredPrices.Items.CancelNew();
                }
                gridViewTieredPrices.Items.Refresh();
            }
        }

        #endregion

        #region ManagingValidationError

        /// <summary>
        /// Goes through UIHelpers, which works with the validation binding set up in Initialize.
        /// </summary>
        private void SetValidationError(string ErrorMsg, Control Control)
        {
            UIHelpers.SetValidationError(ErrorMsg, Control);
        }

        private void ClearValidationError(Control Control)
        {
            UIHelpers.ClearValidationError(Control);
        }

        #endregion

        #endregion

        #region Event Handlers

        /// <summary>
        /// Blank text restores the observable collection itself. Any other text applies the filter.
        /// </summary>
        private void OnCcyPairSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(tbCcyPairSearchText.Text))
                listBoxCcySupported.ItemsSource = supportedCcyPairs;
            else
                FilterSupportedCcyPairs();            
        }

        /// <summary>
        /// Accepts an item when its pair contains the search text, ignoring case, the same rule
        /// FilterSupportedCcyPairs uses.
        /// </summary>
        private void OnCollectionViewSourceFiltered(object sender, FilterEventArgs e)
        {
            MktMakerViewCcyDetails CcyPair = e.Item as MktMakerViewCcyDetails;
            e.Accepted = CcyPair.CcyPair.ToUpper().Contains(tbCcyPairSearchText.Text.ToUpper());
        }

        /// <summary>
        /// Clears both list selections through MoveAllCcyPair.
        /// </summary>
        private void OnRemoveAllCcyPairsClick(object sender, RoutedEventArgs e)
        {
            MoveAllCcyPair(selectedCcyPairs, supportedCcyPairs);
        }

        /// <summary>
        /// The selected items are copied first because moving them changes SelectedItems, which
        /// cannot change while it is enumerated. Clearing the search text afterwards restores the
        /// full supported list.
        /// </summary>
        private void OnRemoveSelectedCcyPairsClick(object sender, RoutedEventArgs e)
        {
            if (this.listBoxCcySelected.SelectedItems.Count <= 0)
                return;

            List<MktMakerViewCcyDetails> ToRemove = new List<MktMakerViewCcyDetails>();
            foreach (var selectedItem in this.listBoxCcySelected.SelectedItems)
            {
                ToRemove.Add(selectedItem as MktMakerViewCcyDetails);
            }

            MoveSelectedCcyPair(ToRemove, selectedCcyPairs, supportedCcyPairs);
            tbCcyPairSearchText.Text = string.Empty;
        }

        /// <summary>
        /// Adding a pair clears the "no pair" error, if ValidateControls set it earlier.
        /// </summary>
        private void OnAddSelectedCcyPairsClick(object sender, RoutedEventArgs e)
        {
            if (this.listBoxCcySupported.SelectedItems.Count <= 0)
                return;

            List<MktMakerViewCcyDetails> ToAdd = new List<MktMakerViewCcyDetails>();
            foreach (var selectedItem in this.listBoxCcySupported.SelectedItems)
            {
                ToAdd.Add(selectedItem as MktMakerViewCcyDetails);
            }

            MoveSelectedCcyPair(ToAdd, supportedCcyPairs, selectedCcyPairs);

            if (listBoxCcySelectedIsInErrorMode)
                ClearValidationError(listBoxCcySelected);

            tbCcyPairSearchText.Text = string.Empty;
        }

        private void OnAddAllCcyPairsClick(object sender, RoutedEventArgs e)
        {
            MoveAllCcyPair(supportedCcyPairs, selectedCcyPairs);

            if (listBoxCcySelectedIsInErrorMode)
                ClearValidationError(listBoxCcySelected);
        }

        /// <summary>
        /// Does nothing when no pair is selected. The providers return to that pair's supported
        /// list.
        /// </summary>
        private void OnRemoveAllLPClick(object sender, RoutedEventArgs e)
        {
            var selectedItem = this.listBoxCcySelected.SelectedItem as MktMakerViewCcyDetails;
            if (selectedItem == null)
                return;
            MoveAllProvider(selectedItem.SelectedProviders, selectedItem.SupportedProviders);
        }

        /// <summary>
        /// Copies the selection before moving, for the same reason as the pair handlers. The
        /// providers move within the pair currently selected.
        /// </summary>
        private void OnRemoveSelectedLPClick(object sender, RoutedEventArgs e)
        {
            if (this.listBoxLPSelected.SelectedItems.Count <= 0)
                return;

            List<MktMakerViewProvider> ToRemove = new List<MktMakerViewProvider>();
            foreach (var selectedItem in this.listBoxLPSelected.SelectedItems)
            {
                ToRemove.Add(selectedItem as MktMakerViewProvider);
            }

            MktMakerViewCcyDetails selectedItem1 = this.listBoxCcySelected.SelectedItem as MktMakerViewCcyDetails;

            MoveSelectedProvider(ToRemove, selectedItem1.SelectedProviders, selectedItem1.SupportedProviders);
        }

        /// <summary>
        /// Moves the chosen providers into the selected pair and clears the provider error set by
        /// ValidateControls, if any.
        /// </summary>
        private void OnAddSelectedLPClick(object sender, RoutedEventArgs e)
        {
            if (this.listBoxLPAvailable.SelectedItems.Count <= 0)
                return;

            List<MktMakerViewProvider> ToAdd = new List<MktMakerViewProvider>();
            foreach (var selectedItem in this.listBoxLPAvailable.SelectedItems)
            {
                ToAdd.Add(selectedItem as MktMakerViewProvider);
            }

            MktMakerViewCcyDetails selectedItem1 = this.listBoxCcySelected.SelectedItem as MktMakerViewCcyDetails;

            MoveSelectedProvider(ToAdd, selectedItem1.SupportedProviders, selectedItem1.SelectedProviders);

            if (listBoxLPSelectedIsInErrorMode)
                ClearValidationError(listBoxLPSelected);
        }

        /// <summary>
        /// Moves every supported provider of the selected pair across, all enabled, and clears any
        /// provider error.
        /// </summary>
        private void OnAddAllLPClick(object sender, RoutedEventArgs e)
        {
            var selectedItem = this.listBoxCcySelected.SelectedItem as MktMakerViewCcyDetails;
            if (selectedItem == null)
                return;
            MoveAllProvider(selectedItem.SupportedProviders, selectedItem.SelectedProviders);

            if (listBoxLPSelectedIsInErrorMode)
                ClearValidationError(listBoxLPSelected);
        }

        /// <summary>
        /// The list's source is the selected pair's SelectedProviders, so this reorders the data
        /// that ApplyChanges saves. For example, with the item at index 2, it is removed and
        /// reinserted at 1, and the selection is set again because removal drops it.
        /// </summary>
        private void OnUpClick(object sender, RoutedEventArgs e)
        {
            if (this.listBoxLPSelected.SelectedIndex > 0)
            {
                var selectedIndex = this.listBoxLPSelected.SelectedIndex;
                var selectedItem = this.listBoxLPSelected.SelectedItem as MktMakerViewProvider;
                var ProviderItems = this.listBoxLPSelected.ItemsSource as ObservableCollection<MktMakerViewProvider>;

                ProviderItems.Remove(selectedItem);
                ProviderItems.Insert(selectedIndex - 1, selectedItem);

                this.listBoxLPSelected.SelectedIndex = selectedIndex - 1;
            }
        }

        /// <summary>
        /// The bounds check keeps the last item in place. Otherwise the item at index i moves to i
        /// + 1 and stays selected.
        /// </summary>
        private void OnDownClick(object sender, RoutedEventArgs e)
        {
            if (this.listBoxLPSelected.SelectedIndex >= 0 && this.listBoxLPSelected.SelectedIndex < this.listBoxLPSelected.Items.Count - 1)
            {
                var selectedIndex = this.listBoxLPSelected.SelectedIndex; 
                var selectedItem = this.listBoxLPSelected.SelectedItem as MktMakerViewProvider;
                var ProviderItems = this.listBoxLPSelected.ItemsSource as ObservableCollection<MktMakerViewProvider>;

                ProviderItems.Remove(selectedItem);
                ProviderItems.Insert(selectedIndex + 1, selectedItem);

                this.listBoxLPSelected.SelectedIndex = selectedIndex + 1;
            }
        }

        /// <summary>
        /// The Up and Down buttons work only when exactly one provider is selected. Up is disabled
        /// for the first item and Down for the last. Any other selection disables both.
        /// </summary>
        private void OnListBoxLPSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.listBoxLPSelected.Items.Count > 0 && this.listBoxLPSelected.SelectedItems.Count == 1)
            {
                var selectedItem = this.listBoxLPSelected.SelectedItems[0];
                var firstItem = this.listBoxLPSelected.Items[0];
                var lastItem = this.listBoxLPSelected.Items[this.listBoxLPSelected.Items.Count - 1];

                if (this.listBoxLPSelected.SelectedItems.Count > 0)
                {   
                    this.btnUp.IsEnabled = !(firstItem == selectedItem);
                    this.btnDown.IsEnabled = !(lastItem == selectedItem);
                }
            }
            else
            {
                this.btnUp.IsEnabled = false;
                this.btnDown.IsEnabled = false;
            }
        }

        /// <summary>
        /// Scrolls the selection restored by PopulateOptions into view. The container can be null
        /// if it has not been generated yet, in which case nothing happens.
        /// </summary>
        private void OnListBoxCcySelectedLoaded(object sender, RoutedEventArgs e)
        {
            if (listBoxCcySelected.SelectedIndex >= 0)
            {
                var item = listBoxCcySelected.ItemContainerGenerator.ContainerFromIndex(listBoxCcySelected.SelectedIndex) as RadListBoxItem;
                if (item != null)
                    item.BringIntoView();
            }
        }

        /// <summary>
        /// Restores the normal border when a list box loses focus. Focus gain sets the highlight
        /// below.
        /// </summary>
        private void OnListBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is RadListBox)
            {
                RadListBox llistBx = sender as RadListBox;

                llistBx.BorderBrush = Application.Current.Resources["FXIListBoxBorderColor"] as SolidColorBrush;
            }
        }

        private void OnListBoxGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is RadListBox)
            {
                RadListBox llistBx = sender as RadListBox;

                llistBx.BorderBrush = Application.Current.Resources["FXIListBoxFocusedBorderBrushColor"] as SolidColorBrush;
            }
        }

        /// <summary>
        /// Blocks clicks on the pair list while a tier row is being edited, so the grid's data
        /// context cannot change under an open edit.
        /// </summary>
        private void OnListBoxPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsTierdPricesGridInEditMode())
                e.Handled = true;
        }

        /// <summary>
        /// The details grid takes the selected pair as its data context, so the provider lists and
        /// tier grid show that pair. Errors from the previous pair are cleared.
        /// </summary>
        private void OnListBoxCcySelectedSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            gridCcyPairDetails.DataContext = listBoxCcySelected.SelectedItem;
            ClearValidationError(listBoxLPSelected);
            ClearValidationError(gridViewTieredPrices);
        }

        /// <summary>
        /// Swallows both minus keys so a negative value cannot be typed.
        /// </summary>
        private void OnRangeUpDownPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Builds the text as it would be after the keystroke by inserting it at the caret, drops a
        /// leading minus, and splits on '.' or ','. Input is refused beyond three integer digits or
        /// one decimal digit, matching IsValidSpread's range and rounding. For example, "12.3"
        /// followed by "4" gives "12.34", which is refused. Text without a separator is treated as
        /// having a zero decimal part.
        /// </summary>
        private void OnSpreadPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (sender is RadNumericUpDown)
            {
                var numericUpDown = sender as RadNumericUpDown;
                var textBox = numericUpDown.ChildrenOfType<TextBox>().FirstOrDefault();
                if (textBox != null)
                {
                    string str = textBox.Text.Insert(textBox.CaretIndex, e.Text);
                    str = str.TrimStart('-');

                    string[] Parts = null;
                    if (str.Contains('.'))
                    {
                        Parts = str.Split('.');
                    }
                    else if (str.Contains(','))
                    {
                        Parts = str.Split(',');
                    }
                    else
                    {
                        Parts = new string[] { str, "0" };
                    }

                    if (Parts != null && Parts.Length == 2)
                    {
                        if (Parts[0].Length > 3 || Parts[1].Length > 1)
                        {
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On a committed limit edit, valid text is stored on the row: in upper case as the display
        /// size and as its absolute decimal amount as Size. Any exception is swallowed. Any
        /// committed cell edit clears a grid error set by ValidateControls.
        /// </summary>
        private void OnTierdPricesGridCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            if (e.EditAction == GridViewEditAction.Commit)
            {
                if (e.Cell.Column.UniqueName == "columnLimit")
                {
                    string AmountText = (e.EditingElement as TextBox).Text;
                    string ErrorMsg = string.Empty;

                    try
                    {
                        if (!string.IsNullOrWhiteSpace(AmountText) && Amount.IsValid(ref AmountText, ShouldAppendAutomaticUOMShortcut(textBlockSelectedCcyPair.Text), out ErrorMsg))
                        {
                            var mktMakerTieredConfig = e.Cell.ParentRow.Item as MktMakerViewTieredConfigData;
                            mktMakerTieredConfig.SetDisplaySize(Converter.ConvertToUpper(AmountText));
                            mktMakerTieredConfig.Size = new Amount(AmountText).AbsoluteDecimalAmount;
                        }
                    }
                    catch
                    {
                    }
                }

                if (gridViewTieredPricesIsInErrorMode)
                    ClearValidationError(gridViewTieredPrices);
            }
        }

        /// <summary>
        /// Inserts thousand separators as the user types, once the amount validates. The handler
        /// unsubscribes while it sets Text, because that assignment raises TextChanged again and
        /// would re-enter. A caret at the end is moved past the new end; otherwise its index is
        /// kept.
        /// </summary>
        private void OnLimitSizeChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            string NewText = tb.Text;
            if (!string.IsNullOrWhiteSpace(NewText) && ESPDealingUtils.ShouldAddThousandSeparator(NewText))
            {
                string sErr = string.Empty;
                string sText = NewText;
                bool bStatus = InputValidator.ValidateAmount(ref sText, false, String.Empty, out sErr, null);
                if (bStatus)
                {
                    NewText = FormatterBase.Instance.AddThousandSeparator(NewText);
                    if (NewText != tb.Text)
                    {
                        tb.TextChanged -= OnLimitSizeChanged;

                        int caret_index = tb.CaretIndex;
                        caret_index = (caret_index == tb.Text.Length) ? NewText.Length + 1 : caret_index;
                        tb.Text = NewText;
                        tb.CaretIndex = caret_index;

                        tb.TextChanged += OnLimitSizeChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Validates the edited cell by column. A limit result sets the cell's validity and
        /// tooltip. A valid spread is written to the row straight away in its rounded form, so the
        /// row holds what was validated. Exceptions are logged and the edit proceeds.
        /// </summary>
        private void OnTierdPricesGridCellValidating(object sender, GridViewCellValidatingEventArgs e)
        {
            try
            {
                decimal? NewValue = null;
                string ErrorMessage = string.Empty;
                bool bValid = true;

                var editingItem = (e.Row as RadRowItem).Item as MktMakerViewTieredConfigData;

                switch (e.Cell.Column.UniqueName)
                {
                    case "columnLimit":
                        string tmpLimitDisplayVal = e.NewValue as string;
                        bValid = IsValidLimitSize(tmpLimitDisplayVal, out ErrorMessage);
                        if (bValid)
                        {
                            e.IsValid = true;
                            e.ErrorMessage = null;
                            ToolTipService.SetToolTip(e.Cell, null);
                        }
                        else
                        {
                            e.IsValid = false;
                            e.ErrorMessage = ErrorMessage;
                            UIHelpers.SetErrorToolTip(e.Cell, ErrorMessage);
                        }
                        break;
                    case "columnSpread":
                        NewValue = ValidateSpread(e, MarketMakerSpreadTypes.Mid);
                        if (NewValue.HasValue)
                            editingItem.Spread = NewValue.Value;
                        break;

                    case "columnBidSpread":
                        NewValue = ValidateSpread(e, MarketMakerSpreadTypes.Bid);
                        if (NewValue.HasValue)
                            editingItem.BidSpread = NewValue.Value;
                        break;
                    case "columnOfferSpread":
                        NewValue = ValidateSpread(e, MarketMakerSpreadTypes.Offer);
                        if (NewValue.HasValue)
                            editingItem.OfferSpread = NewValue.Value;
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception in MktMakingSettingsControl.OnTierdPricesGridCellValidating : ", ex);
            }
        }

        /// <summary>
        /// Reads the numeric editor's text and validates it for the given side. It returns the
        /// rounded value, or null on failure, and sets the cell's validity and error tooltip either
        /// way.
        /// </summary>
        private decimal? ValidateSpread(GridViewCellValidatingEventArgs e, MarketMakerSpreadTypes MarketMakerSpreadType)
        {
            decimal? NewValue = null;
            decimal Value = 0;
            string ErrorMessage = string.Empty;

            var Editor = e.EditingElement as RadNumericUpDown;
            bool bValid = IsValidSpread(Editor.ContentText, out Value, out ErrorMessage, MarketMakerSpreadType);

            if (bValid)
            {
                e.IsValid = true;
                e.ErrorMessage = null;
                ToolTipService.SetToolTip(e.Cell, null);

                NewValue = Value;
            }
            else
            {
                e.IsValid = false;
                e.ErrorMessage = ErrorMessage;
                UIHelpers.SetErrorToolTip(e.Cell, ErrorMessage);
            }
            return NewValue;
        }

        /// <summary>
        /// Once only one row remains, the delete button of the first generated row is disabled.
        /// </summary>
        private void OnTierdPricesGridRowDeleted(object sender, GridViewDeletedEventArgs e)
        {
            if (gridViewTieredPrices.Items.Count == 1)
            {
                var firstRow = gridViewTieredPrices.ChildrenOfType<GridViewRow>().FirstOrDefault();
                if (firstRow != null)
                {
                    var delButton = firstRow.ChildrenOfType<RadButton>().FirstOrDefault();
                    if (delButton != null)
                    {
                        delButton.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// The new row gets Tier = count + 1 for now; OnTierdPricesGridItemsCollectionChanged
        /// renumbers it by size. The current decimal separator is set on the row, and focus moves
        /// to the first column.
        /// </summary>
        private void OnTierdPricesGridAddingNewDataItem(object sender, GridViewAddingNewEventArgs e)
        {
            e.NewObject = new MktMakerViewTieredConfigData
            {
                Tier = gridViewTieredPrices.Items.Count + 1,
                DecimalFormat = Formatter.GetNumberFormatInfoObj().NumberDecimalSeparator
            };

            var GridView = e.OwnerGridViewItemsControl;
            GridView.CurrentColumn = GridView.Columns[0];
        }

        /// <summary>
        /// A cancelled edit discards the row's user-defined errors. Both outcomes re-enable the
        /// pair list disabled by OnTierdPricesGridPreparingCellForEdit.
        /// </summary>
        private void OnTierdPricesGridRowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
        {
            if (e.EditAction == GridViewEditAction.Cancel)
            {
                e.UserDefinedErrors.Clear();
            } 
            listBoxCcySelected.IsEnabled = true; 
        }

        /// <summary>
        /// Checks the whole row again when the edit ends: the limit text, plus each spread
        /// formatted back to text and parsed again. Each failure is attached to the matching
        /// display property. The row is valid only when all four checks pass.
        /// </summary>
        private void OnTierdPricesGridRowValidating(object sender, GridViewRowValidatingEventArgs e)
        {
            var editingItem = (e.Row as RadRowItem).Item as MktMakerViewTieredConfigData;

            if (editingItem != null)
            {
                string ErrorMessage = string.Empty;
                string tmpLimitDisplayVal = editingItem.DisplaySize;
                bool validateLimit = IsValidLimitSize(tmpLimitDisplayVal, out ErrorMessage);

                if (validateLimit == false)
                {
                    e.ValidationResults.Add(new GridViewCellValidationResult { PropertyName = "DisplaySize", ErrorMessage = ErrorMessage });
                }

                decimal tmpValue;

                bool validateSpread = IsValidSpread(FormatterBase.Instance.GetFormattedValue(editingItem.Spread), out tmpValue, out ErrorMessage, MarketMakerSpreadTypes.Mid);
                if (validateSpread == false)
                {
                    e.ValidationResults.Add(new GridViewCellValidationResult { PropertyName = "DisplaySpread", ErrorMessage = ErrorMessage });
                }

                bool validateBidSpread = IsValidSpread(FormatterBase.Instance.GetFormattedValue(editingItem.BidSpread), out tmpValue, out ErrorMessage, MarketMakerSpreadTypes.Bid);
                if (validateBidSpread == false)
                {
                    e.ValidationResults.Add(new GridViewCellValidationResult { PropertyName = "DisplayBidSpread", ErrorMessage = ErrorMessage });
                }

                bool validateOfferSpread = IsValidSpread(FormatterBase.Instance.GetFormattedValue(editingItem.OfferSpread), out tmpValue, out ErrorMessage, MarketMakerSpreadTypes.Offer);
                if (validateOfferSpread == false)
                {
                    e.ValidationResults.Add(new GridViewCellValidationResult { PropertyName = "DisplayOfferSpread", ErrorMessage = ErrorMessage });
                }

                e.IsValid = (validateLimit == true && validateSpread == true && validateBidSpread == true && validateOfferSpread == true);
            }
        }

        /// <summary>
        /// Makes sure the limit sort is present, then numbers the rows 1 to n by ascending Size.
        /// For example, sizes 5M, 1M and 10M get tiers 2, 1 and 3. OrderBy is stable, so equal
        /// sizes keep their current order.
        /// </summary>
        private void OnTierdPricesGridItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            AddSortDescriptors();
            var items = gridViewTieredPrices.ItemsSource as ObservableCollection<MktMakerViewTieredConfigData>;
            if (items != null && items.Count > 0)
            {
                var SortedItems = items.OrderBy(i => i.Size).ToArray();
                for (int index = 0; index < SortedItems.Count(); index++)
                {
                    SortedItems[index].Tier = index + 1;
                }
            }
        }

        /// <summary>
        /// Clears error tooltips left on the row's cells and disables the pair list until
        /// OnTierdPricesGridRowEditEnded enables it again.
        /// </summary>
        private void OnTierdPricesGridPreparingCellForEdit(object sender, GridViewPreparingCellForEditEventArgs e)
        {
            foreach (var cell in e.Row.Cells)
            {
                cell.ToolTip = null;
            } 
            listBoxCcySelected.IsEnabled = false;
        }

        #endregion
    }
}

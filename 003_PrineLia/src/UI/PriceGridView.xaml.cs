/*
 * A price grid control that fills its rows with generated bid and offer prices and shows them from
 * one of two sides: one currency pair across its liquidity providers, or one provider across its
 * currency pairs. Both sides share one row collection, rendered through a filtered collection
 * view. Each change in a combo box rebuilds or re-filters those rows, and a spread sort puts the
 * tightest prices first. A shared container slides open to edit which providers or pairs are
 * selected and in what order. The view is built in the constructor, but InitializePostLogin must
 * run before any handler that indexes the mock lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.ComponentModel;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;
using BrameVan.Portable.GlobalData;

namespace PrineLia.UI
{
    public partial class PriceGridView : UserControl
    {
        /// <summary>
        /// Every provider, in creation order. The provider combo's items are projected from this
        /// list, so a combo SelectedIndex is used directly as an index into it.
        /// </summary>
        ObservableCollection<PGLiquidityProvider> pgLiquidityProviders
            = new ObservableCollection<PGLiquidityProvider>();

        /// <summary>
        /// Every currency pair. It is index-aligned with the pair combo in the same way, so the
        /// pair combo's SelectedIndex reads back into this list.
        /// </summary>
        ObservableCollection<PGCcyPair> pgCcyPairs
            = new ObservableCollection<PGCcyPair>();

        /// <summary>
        /// The rows of the grid. Both views rebuild this collection in place rather than replacing
        /// it, so the default view and its filter stay attached.
        /// </summary>
        ObservableCollection<PriceGridRowItem> priceGridRowItems
            = new ObservableCollection<PriceGridRowItem>();

        /// <summary>
        /// The filtered view bound to the grid. Changing combo selections does not re-run the
        /// filter by itself, so the handlers call Refresh on it.
        /// </summary>
        ICollectionView priceGridViewCollection = null;                

        /// <summary>
        /// The two header views that take turns as the content of radTransitonCtrl. The filter and
        /// the swap handler compare against these exact instances to tell which side is shown.
        /// </summary>
        CcyPairView ccyPairsView = new CcyPairView();
        LiquidityProviderView lpView = new LiquidityProviderView();

        /// <summary>
        /// The open size of the config container and the length of each animation in milliseconds.
        /// Both storyboards animate between zero and these sizes.
        /// </summary>
        const double LPCONFIG_PANEL_WIDTH = 370.0;
        const double LPCONFIG_PANEL_HEIGHT = 230.0;
        const int LPCONFIG_PANEL_TOGGLE_DELAY = 300;

        /// <summary>
        /// Both config controls are shown in the same configControlContainer. Each config button
        /// swaps its own control in as Content before it opens the container.
        /// </summary>
        PGLPConfigControl pgLPConfigCtrl = new PGLPConfigControl();
        PGCcyConfigControl pgCcyConfigCtrl = new PGCcyConfigControl();

        Storyboard storyBoardToShowConfigCtrl = null;
        Storyboard storyBoardToHideConfigCtrl = null;
        
        /// <summary>
        /// Every generated price shares these leading parts and differs only in the appended
        /// fractional digit.
        /// </summary>
        string bigFigure = "1.43";
        string pips = "78";

        /// <summary>
        /// Initialize uses elements named in the XAML, so it must follow InitializeComponent.
        /// </summary>
        public PriceGridView()
        {
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// Builds the mock pairs and providers, links them both ways, fills the combos and loads
        /// the first pair, then wires the selection handlers. The handlers are registered last so
        /// the initial selections made here do not fire them.
        /// </summary>
        public void InitializePostLogin(FXIPanel FXIPanel)
        {
            #region Generate mock data
            pgCcyPairs.Add(new PGCcyPair() { Name = "EUR/USD" });
            pgCcyPairs.Add(new PGCcyPair() { Name = "AUD/JPY" });
            pgCcyPairs.Add(new PGCcyPair() { Name = "USD/CAD" });
            pgCcyPairs.Add(new PGCcyPair() { Name = "EUR/JPY" });
            pgCcyPairs.Add(new PGCcyPair() { Name = "AUD/USD" });

            // These are deferred LINQ queries over pgCcyPairs, so they are re-evaluated on each
            // enumeration. ccyPairs1 is EUR/USD, AUD/JPY, USD/CAD and ccyPairs2 is USD/CAD,
            // EUR/JPY, AUD/USD. USD/CAD is in both.
            var ccyPairs1 = pgCcyPairs.Take(3);
            var ccyPairs2 = pgCcyPairs.Skip(2).Take(3);

            var random = new Random();
            for (int i = 0; i < 8; i++)
            {
                // BNK0, BNK2, BNK4 and BNK6 get ccyPairs2, and BNK1, BNK3, BNK5 and BNK7 get
                // ccyPairs1.
                var ccyPairSelection = (i % 2 == 0) ? ccyPairs2 : ccyPairs1;

                // Even providers are configured for the first two of their pairs, USD/CAD and
                // EUR/JPY. Odd providers get ccyPairs1 minus its first entry, AUD/JPY and USD/CAD.
                var liquidityProvider = new PGLiquidityProvider()
                {
                    Name = "BNK" + i.ToString(),
                    CcyPairs = ccyPairSelection,
                    ConfiguredCcyPairs = (i % 2 == 0) ?
                                        ccyPairSelection.Take(2).Select(k => k.Name)
                                        : ccyPairs1.Skip(1).Take(2).Select(k => k.Name)
                };

                pgLiquidityProviders.Add(liquidityProvider);
            }

            // Load the liquidity providers for each ccy pair.

            foreach (var ccyPair in pgCcyPairs)
            {
                // A deferred filter giving the providers that list this pair, in creation order.
                // EUR/USD and AUD/JPY get the four odd providers, USD/CAD gets all eight, and
                // EUR/JPY and AUD/USD get the four even ones.
                ccyPair.LiquidityProviders = pgLiquidityProviders.Where(
                    i =>
                    {
                        bool Result = false;

                        var ccyPairList = i.CcyPairs.Select(j => j.Name);
                        if (ccyPairList.Count() > 0)
                        {
                            Result = ccyPairList.Contains(ccyPair.Name);
                        }
                        
                        return Result;
                    });

                // Random.Next excludes the upper bound, so a pair with 4 providers gets 1 to 3
                // configured providers and USD/CAD gets 1 to 7. A pair with no providers would
                // make Next throw, because the upper bound would be below the lower one.
                var configuredProviderIndex = random.Next(1, ccyPair.LiquidityProviders.Count());

                // The configured set is always a prefix of the pair's provider order. The Take
                // query also holds the sequence assigned just above, so a later reassignment of
                // LiquidityProviders does not change it.
                ccyPair.ConfiguredLiquidityProviders = ccyPair.LiquidityProviders
                    .Take(configuredProviderIndex)
                    .Select(i => i.Name);
            }

            // Projecting names keeps combo positions identical to list positions, which every
            // pgCcyPairs[...SelectedIndex] and pgLiquidityProviders[...SelectedIndex] lookup
            // relies on.
            ccyPairsView.comboCcyPairs.ItemsSource = pgCcyPairs.Select(i => i.Name);
            lpView.comboLiquidityProviders.ItemsSource = pgLiquidityProviders.Select(i => i.Name);
            #endregion Generate mock data

            // The first pair is loaded by a direct call because OnCcyPairChanged is not yet
            // attached to SelectedIndexChanged.
            ccyPairsView.comboCcyPairs.SelectedIndex = 0;
            OnCcyPairChanged(null, null);

            // LoadLiquidityProviders has just reset the right-hand combo while its handler was
            // still unregistered, so the filter is re-applied here explicitly.
            priceGridViewCollection.Refresh();

            #region Register event handlers

            ccyPairsView.comboCcyPairs.SelectedIndexChanged += OnCcyPairChanged;

            ccyPairsView.comboLiquidityProvidersRight.SelectedIndexChanged 
                += OnLiquidityProvidersRightChanged;

            lpView.comboLiquidityProviders.SelectedIndexChanged += OnLiquidityProviderChanged;

            lpView.comboCcyPairsRight.SelectedIndexChanged += OnCcyPairsRightChanged;
            #endregion Register event handlers

        }

        /// <summary>
        /// Index 1 is the "Selected" entry that LoadLiquidityProviders puts at the top of the list.
        /// The provider config button is offered only then, and the grid is re-filtered for any
        /// choice.
        /// </summary>
        void OnLiquidityProvidersRightChanged(object sender, EventArgs e)
        {
            if (1 == ccyPairsView.comboLiquidityProvidersRight.SelectedIndex)
            {
                this.btnConfigLP.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.btnConfigLP.Visibility = System.Windows.Visibility.Hidden;
            }

            priceGridViewCollection.Refresh();
        }

        void OnCcyPairsRightChanged(object sender, EventArgs e)
        {
            if (1 == lpView.comboCcyPairsRight.SelectedIndex)
            {
                this.btnConfigCcyPair.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.btnConfigCcyPair.Visibility = System.Windows.Visibility.Hidden;
            }

            priceGridViewCollection.Refresh();
        }

        /// <summary>
        /// Rebuilds one row per provider of the chosen pair with fresh random prices, sorts the
        /// rows by spread, then resets the right-hand combo to "All". Throws if the pair combo has
        /// no selection, because the index is used unchecked.
        /// </summary>
        void OnCcyPairChanged(object sender, EventArgs e)
        {
            //
            // Once a ccy pair is changed, the liquidity providers defined for the
            // ccy pair changes and also the sorting order. This has to be 
            // re-calculated accordingly...
            //

            var selectedCcyPair = pgCcyPairs[ccyPairsView.comboCcyPairs.SelectedIndex];

            // Rows from the previous pair or provider are discarded, including their price
            // controls.
            priceGridRowItems.Clear();
            
            var random = new Random();

            foreach (var liquidityProvider in selectedCcyPair.LiquidityProviders)
            {
                var priceGridRowItem = new PriceGridRowItem();
                priceGridRowItem.DisplayProvider = liquidityProvider.Name;

                // For mock, we generate random fractional Price Strategies for each ccy pair / provider..
                var fractionalPipsBid = random.Next(0, 10);
                var fractionalPipsOffer = random.Next(0, 10);

                //
                // If the last char of the Liquidity Provider name is less than 3,
                // then the provider generates wide spread.
                //
                var lastChar = liquidityProvider.Name.Last();
                // The comparison is on the character code, so names ending in '0' to '3' get fixed
                // fractional digits 3 and 9. For example, BNK2 bids 1.43783 and offers 1.43789,
                // while BNK5 keeps its random digits.
                if (lastChar <= '3')
                {
                    fractionalPipsBid = 3;
                    fractionalPipsOffer = 9;
                }

                // The price controls are created with trading disabled and initialised before
                // their text parts are set.
                var currentBidControl = new BidPriceControl();
                currentBidControl.TradingDisabled = true;
                currentBidControl.Initialize();
                priceGridRowItem.BidPriceControl = currentBidControl;

                currentBidControl.BigFigure = bigFigure;
                currentBidControl.Pips = pips;
                currentBidControl.FractionalPips = fractionalPipsBid.ToString();
                // The price is built by text concatenation, for example "1.43" + "78" + "5" gives
                // 1.43785. double.Parse reads it with the invariant culture.
                var bidNumber = double.Parse(bigFigure + pips + fractionalPipsBid, CultureInfo.InvariantCulture);

                var currentOfferControl = new OfferPriceControl();
                currentOfferControl.TradingDisabled = true;
                currentOfferControl.Initialize();
                priceGridRowItem.OfferPriceControl = currentOfferControl;

                currentOfferControl.BigFigure = bigFigure;
                currentOfferControl.Pips = pips;
                currentOfferControl.FractionalPips = fractionalPipsOffer.ToString();
                // For example, fractionalPipsOffer 9 gives "1.43789" and so 1.43789. The invariant
                // culture keeps the '.' as the decimal separator in any locale.
                var offerNumber = double.Parse(bigFigure + pips + fractionalPipsOffer, CultureInfo.InvariantCulture);

                // Hands both numbers to the row. The Spread that the sort methods group by is read
                // from the row afterwards.
                priceGridRowItem.UpdatePrice(bidNumber, offerNumber);

                priceGridRowItems.Add(priceGridRowItem);
            }

            // Now sort the items, we are sorting by best spread..
            SortPriceGridRowItemsByProvider(selectedCcyPair);

            // Replaces the right-hand combo items and selects index 0, "All". Once the handlers
            // are attached, that selection change hides the config button and refreshes the
            // filter.
            LoadLiquidityProviders(selectedCcyPair);
            ShowProviderColumn();
        }


        /// <summary>
        /// Mirror of OnCcyPairChanged for the provider side. It builds one row per currency pair of
        /// the chosen provider, keyed by CcyPair instead of DisplayProvider.
        /// </summary>
        void OnLiquidityProviderChanged(object sender, EventArgs e)
        {
            // We do the same thing, but different filtering..

            var selectedProvider = pgLiquidityProviders[lpView.comboLiquidityProviders.SelectedIndex];

            priceGridRowItems.Clear();
            
            var random = new Random();

            foreach (var ccyPair in selectedProvider.CcyPairs)
            {
                var priceGridRowItem = new PriceGridRowItem();
                priceGridRowItem.CcyPair = ccyPair.Name;

                // For mock, we generate random fractional Price Strategies for each ccy pair / provider..
                var fractionalPipsBid = random.Next(0, 10);
                var fractionalPipsOffer = random.Next(0, 10);

                //
                // If the last char of the Liquidity Provider name is less than 3,
                // then the provider generates wide spread.
                //
                var lastChar = selectedProvider.Name.Last();
                // Here the rule depends on the one selected provider, so for BNK0 to BNK3 every
                // row gets the same 3 and 9 digits. Every row then ties on spread, and the sort
                // falls back entirely to the provider's pair order.
                if (lastChar <= '3')
                {
                    fractionalPipsBid = 3;
                    fractionalPipsOffer = 9;
                }

                var currentBidControl = new BidPriceControl();
                currentBidControl.TradingDisabled = true;
                currentBidControl.Initialize();
                priceGridRowItem.BidPriceControl = currentBidControl;

                currentBidControl.BigFigure = bigFigure;
                currentBidControl.Pips = pips;
                currentBidControl.FractionalPips = fractionalPipsBid.ToString();
                var bidNumber = double.Parse(bigFigure + pips + fractionalPipsBid, CultureInfo.InvariantCulture);

                var currentOfferControl = new OfferPriceControl();
                currentOfferControl.TradingDisabled = true;
                currentOfferControl.Initialize();
                priceGridRowItem.OfferPriceControl = currentOfferControl;

                currentOfferControl.BigFigure = bigFigure;
                currentOfferControl.Pips = pips;
                currentOfferControl.FractionalPips = fractionalPipsOffer.ToString();
                var offerNumber = double.Parse(bigFigure + pips + fractionalPipsOffer, CultureInfo.InvariantCulture);

                priceGridRowItem.UpdatePrice(bidNumber, offerNumber);

                priceGridRowItems.Add(priceGridRowItem);
            }

            // Now sort the items, we are sorting by best spread..
            SortPriceGridRowItemsByCcyPair(selectedProvider);

            LoadCcyPairs(selectedProvider);
            ShowCcyPairColumn();
        }

        /// <summary>
        /// Toggles between the two header views, selects their first entry and rebuilds the rows
        /// for it. The handler is called directly so the rows are rebuilt even if setting
        /// SelectedIndex raises no change event.
        /// </summary>
        void OnSwapClick(object sender, RoutedEventArgs e)
        {
            if (radTransitonCtrl.Content == ccyPairsView)
            {
                radTransitonCtrl.Content = lpView;
                lpView.comboLiquidityProviders.SelectedIndex = 0;
                OnLiquidityProviderChanged(this, null);
                ShowCcyPairColumn();
            }
            else
            {
                radTransitonCtrl.Content = ccyPairsView;
                ccyPairsView.comboCcyPairs.SelectedIndex = 0;
                OnCcyPairChanged(this, null);
                ShowProviderColumn();
            }

            // Both config buttons are hidden because each rebuild resets the right-hand combo to
            // "All", and a button is offered only for "Selected".
            this.btnConfigCcyPair.Visibility = System.Windows.Visibility.Hidden;
            this.btnConfigLP.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// One button both opens the provider config panel and applies its result. The container's
        /// current size decides which of the two happens.
        /// </summary>
        void OnConfigLPClicked(object sender, RoutedEventArgs e)
        {
            var selectedCcyPair = pgCcyPairs[ccyPairsView.comboCcyPairs.SelectedIndex];

            // The storyboards' end values persist as the effective Width and Height, so zero on
            // both means collapsed. This relies on the container starting at zero size.
            if ((configControlContainer.Width == 0) &&
               (configControlContainer.Height == 0))
            {
                configControlContainer.Content = pgLPConfigCtrl;
                
                var allLiquidityProviders = selectedCcyPair.LiquidityProviders.Select(i => i.Name);
                var selectedLiquidityProviders = selectedCcyPair.ConfiguredLiquidityProviders;
                var lpConfigDetails = new LiquidityProviderConfigDetails(allLiquidityProviders, 
                                                                         selectedLiquidityProviders,
                                                                         RFSPriceSortType.BySpread);

                pgLPConfigCtrl.LoadLPConfiguration(lpConfigDetails);
                // The container is passed as the object the storyboard resolves its target name
                // against. When the animation completes, lockGrid moves above the price details.
                storyBoardToShowConfigCtrl.Begin(configControlContainer);
            }
            else
            {
                // On click, if the config control is expanded, validate the control
                // before hiding it.
                if ((configControlContainer.Width != 0) &&
                    (configControlContainer.Height != 0))
                {
                    // If validation fails, nothing is applied and the panel stays open for
                    // correction.
                    if (pgLPConfigCtrl.ValidateControls())
                    {
                        var lpConfiguration = pgLPConfigCtrl.GetLPConfiguration();

                        // Apply the config changes..
                        // These include :
                        // 
                        //  1) Configured liquidity providers for ccy pair
                        //  2) The sort order...

                        selectedCcyPair.ConfiguredLiquidityProviders = 
                            lpConfiguration.SelectedProviders;

                        // Turns the returned name order back into provider objects, taking the
                        // first provider with each name. This list becomes the tie-break order
                        // that SortPriceGridRowItemsByProvider uses.
                        var liquidityProviders = new List<PGLiquidityProvider>();
                        foreach (var item in lpConfiguration.SortedProviders)
                        {
                            liquidityProviders.Add(pgLiquidityProviders.Where(
                                i => i.Name.Equals(item)).FirstOrDefault());
                        }

                        selectedCcyPair.LiquidityProviders = liquidityProviders;

                        // Index 1 selects "Selected", so the grid now shows only the newly
                        // configured providers. The rows are re-sorted but not rebuilt, so their
                        // prices stay as they were.
                        LoadLiquidityProviders(selectedCcyPair, 1);
                        SortPriceGridRowItemsByProvider(selectedCcyPair);
                        priceGridViewCollection.Refresh();

                        // Collapsing back to zero also restores the price details above lockGrid
                        // when the animation completes.
                        storyBoardToHideConfigCtrl.Begin(configControlContainer);
                    }
                }
            }
        }

        /// <summary>
        /// Provider-side counterpart of OnConfigLPClicked. It edits the selected provider's
        /// configured pairs and their order through pgCcyConfigControl in the same shared
        /// container.
        /// </summary>
        void OnConfigCcyClicked(object sender, RoutedEventArgs e)
        {
            var selectedProvider = pgLiquidityProviders[lpView.comboLiquidityProviders.SelectedIndex];

            if ((configControlContainer.Width == 0) &&
               (configControlContainer.Height == 0))
            {
                configControlContainer.Content = pgCcyConfigCtrl;
                
                var allCcyPair = selectedProvider.CcyPairs.Select(i => i.Name);
                var selectedCcyPairs = selectedProvider.ConfiguredCcyPairs;
                var ccyConfigDetails = new LiquidityProviderConfigDetails(allCcyPair, 
                                                                          selectedCcyPairs,
                                                                          RFSPriceSortType.BySpread);

                pgCcyConfigCtrl.LoadLPConfiguration(ccyConfigDetails);
                storyBoardToShowConfigCtrl.Begin(configControlContainer);
            }
            else
            {
                // On click, if the config control is expanded, validate the control
                // before hiding it.
                if ((configControlContainer.Width != 0) &&
                    (configControlContainer.Height != 0))
                {
                    if (pgCcyConfigCtrl.ValidateControls())
                    {
                        var ccyConfiguration = pgCcyConfigCtrl.GetLPConfiguration();

                        // Apply the config changes..
                        // These include :
                        // 
                        //  1) Configured ccy pairs for liquidity provider
                        //  2) The sort order...

                        selectedProvider.ConfiguredCcyPairs = ccyConfiguration.SelectedProviders;

                        var ccyPairs = new List<PGCcyPair>();
                        foreach (var item in ccyConfiguration.SortedProviders)
                        {
                            ccyPairs.Add(pgCcyPairs.Where(
                                i => i.Name.Equals(item)).FirstOrDefault());
                        }

                        // Sets the reordered pairs that SortPriceGridRowItemsByCcyPair uses to
                        // break ties, and that LoadCcyPairs lists after "All" and "Selected".
                        selectedProvider.CcyPairs = ccyPairs.AsEnumerable();

                        // Selects "Selected" so that FilterCcyPairs keeps only the configured
                        // pairs.
                        LoadCcyPairs(selectedProvider, 1);
                        SortPriceGridRowItemsByCcyPair(selectedProvider);
                        priceGridViewCollection.Refresh();

                        storyBoardToHideConfigCtrl.Begin(configControlContainer);
                    }
                }
            }
        }

        /// <summary>
        /// Wiring that does not depend on the mock data. It binds the filtered view, hooks both
        /// swap buttons and the config buttons, starts on the currency pair side and builds the
        /// storyboards.
        /// </summary>
        void Initialize()
        {
            // GetDefaultView returns the view WPF keeps for this collection. Setting Filter on it
            // makes every change to the collection pass through FilterPriceGrid.
            priceGridViewCollection = CollectionViewSource.GetDefaultView(priceGridRowItems);
            priceGridViewCollection.Filter = FilterPriceGrid;

            priceGridView.ItemsSource = priceGridViewCollection;

            ccyPairsView.btnSwap.Click += OnSwapClick;
            this.btnConfigLP.Click += OnConfigLPClicked;

            lpView.btnSwap.Click += OnSwapClick;
            this.btnConfigCcyPair.Click += OnConfigCcyClicked;

            // This choice makes the first FilterPriceGrid calls use the provider filter.
            radTransitonCtrl.Content = ccyPairsView;

            InitializeConfigCtrlAnimation();
        }

        void ShowProviderColumn()
        {
            this.columnCcyPair.IsVisible = false;
            this.columnProvider.IsVisible = true;
        }

        void ShowCcyPairColumn()
        {
            this.columnProvider.IsVisible = false;
            this.columnCcyPair.IsVisible = true;
        }

        /// <summary>
        /// Fills the right-hand provider combo in the pair's current provider order, after the
        /// fixed "All" and "Selected" entries. For example, [All, Selected, BNK1, BNK3] means index
        /// 2 is BNK1.
        /// </summary>
        void LoadLiquidityProviders(PGCcyPair SelectedCcyPair, int Index = 0)
        {
            // Add the 'All' and 'Selected' keys at the top of the list.
            var liquidityProviders = new List<string>()
            {
                "All",
                "Selected"
            };

            foreach (var lp in SelectedCcyPair.LiquidityProviders)
            {
                liquidityProviders.Add(lp.Name);
            }

            ccyPairsView.comboLiquidityProvidersRight.ItemsSource = liquidityProviders;
            // Callers pass 0 after a rebuild and 1 after applying a configuration. Index 1 is what
            // makes the config button visible through OnLiquidityProvidersRightChanged.
            ccyPairsView.comboLiquidityProvidersRight.SelectedIndex = Index;
        }

        void LoadCcyPairs(PGLiquidityProvider SelectedLiquidityProvider, int Index = 0)
        {
            // Add the 'All' and 'Selected' keys at the top of the list
            var ccyPairs = new List<string>()
            {
                "All",
                "Selected"
            };

            foreach (var cp in SelectedLiquidityProvider.CcyPairs)
            {
                ccyPairs.Add(cp.Name);
            }

            lpView.comboCcyPairsRight.ItemsSource = ccyPairs;
            lpView.comboCcyPairsRight.SelectedIndex = Index;
        }

        /// <summary>
        /// Keeps a row on the pair side by the right-hand combo's position. Index 0 ("All") keeps
        /// every row, index 1 ("Selected") keeps providers in the pair's configured list, and any
        /// higher index keeps only the provider named there.
        /// </summary>
        bool FilterLiquidityProviders(PriceGridRowItem PriceGridRowItem)
        {
            bool result = false;

            // by default if the used selected 'ALL' then we want to show
            // all information. We filter the liquidity providers only if 
            // the user has selected 'Selected' or a specific provider.

            if (ccyPairsView.comboLiquidityProvidersRight.SelectedIndex == 0)
            {
                result = true;
            }
            else if (1 == ccyPairsView.comboLiquidityProvidersRight.SelectedIndex)
            {
                var selectedCcyPair = pgCcyPairs[ccyPairsView.comboCcyPairs.SelectedIndex];
                var configuredProviders = selectedCcyPair.ConfiguredLiquidityProviders;

                result = configuredProviders.Contains(PriceGridRowItem.DisplayProvider);
            }
            else
            {
                // From index 2 on, the entry text itself is the provider name to match, which
                // works because the list starts with two fixed labels.
                var selectedLiquidityProvider = ccyPairsView.comboLiquidityProvidersRight.SelectedItem as string;
                result = PriceGridRowItem.DisplayProvider.Equals(selectedLiquidityProvider);
            }

            return result;
        }

        /// <summary>
        /// Same three-way rule for the provider side, matching each row's CcyPair against the
        /// selected provider's configured pairs or the chosen pair name.
        /// </summary>
        bool FilterCcyPairs(PriceGridRowItem PriceGridRowItem)
        {
            bool result = false;

            // by default if the used selected 'ALL' then we want to show
            // all information. We filter the ccy pairs only if 
            // the user has selected 'Selected' or a specific ccy pair.

            if (lpView.comboCcyPairsRight.SelectedIndex == 0)
            {
                result = true;
            }
            else if (1 == lpView.comboCcyPairsRight.SelectedIndex)
            {
                var selectedLiquidityProvider = pgLiquidityProviders[lpView.comboLiquidityProviders.SelectedIndex];
                var configuredCcyPairs = selectedLiquidityProvider.ConfiguredCcyPairs;

                result = configuredCcyPairs.Contains(PriceGridRowItem.CcyPair);
            }
            else
            {
                var selectedLiquidityProvider = lpView.comboCcyPairsRight.SelectedItem as string;
                result = PriceGridRowItem.CcyPair.Equals(selectedLiquidityProvider);
            }

            return result;
        }

        /// <summary>
        /// The single Filter delegate of the view. It chooses the rule by which header view is
        /// currently shown, so the filter must be refreshed whenever the view is swapped or a combo
        /// changes.
        /// </summary>
        bool FilterPriceGrid(Object Item)
        {
            bool result = false;

            var item = Item as PriceGridRowItem;
            if (radTransitonCtrl.Content == ccyPairsView)
            {
                result = FilterLiquidityProviders(item);
            }
            else
            {
                result = FilterCcyPairs(item);
            }

            return result;
        }

        /// <summary>
        /// Builds the show and hide storyboards once. Each animates the config container's Width
        /// and Height together, then swaps the z-order of priceDetailsGrid and lockGrid when it
        /// completes.
        /// </summary>
        void InitializeConfigCtrlAnimation()
        {
            //
            // This method is called only once. Hence creating two storyboards
            // one to show and another to hide the configuration control.
            //

            // Storyboard : 1
            // To show the configuration control //

            storyBoardToShowConfigCtrl = new Storyboard();
            
            var dblAnimataion = new DoubleAnimation();
            dblAnimataion.From = 0;
            dblAnimataion.To = LPCONFIG_PANEL_WIDTH;

            // 300 milliseconds, which the other three animations share.
            dblAnimataion.Duration = new Duration(new TimeSpan(0, 0, 0, 0, LPCONFIG_PANEL_TOGGLE_DELAY));

            var dblAnimation2 = new DoubleAnimation();
            dblAnimation2.From = 0;
            dblAnimation2.To = LPCONFIG_PANEL_HEIGHT;
            dblAnimation2.Duration = dblAnimataion.Duration;

            storyBoardToShowConfigCtrl.Children.Add(dblAnimataion);
            // The target is set by name and is resolved when Begin is given
            // configControlContainer.
            Storyboard.SetTargetName(dblAnimataion, configControlContainer.Name);
            Storyboard.SetTargetProperty(dblAnimataion, new PropertyPath(FrameworkElement.WidthProperty));

            storyBoardToShowConfigCtrl.Children.Add(dblAnimation2);
            Storyboard.SetTargetName(dblAnimation2, configControlContainer.Name);
            Storyboard.SetTargetProperty(dblAnimation2, new PropertyPath(FrameworkElement.HeightProperty));

            // While the panel is open, lockGrid sits above priceDetailsGrid, at 100 against 99.
            storyBoardToShowConfigCtrl.Completed += (obj, args) =>
                {
                    Panel.SetZIndex(priceDetailsGrid, 99);
                    Panel.SetZIndex(lockGrid, 100);
                };

            // Storyboard : 2
            // To hide the configuration control //

            storyBoardToHideConfigCtrl = new Storyboard();
            
            var dblAnimataion_hide = new DoubleAnimation();
            dblAnimataion_hide.From = LPCONFIG_PANEL_WIDTH;
            dblAnimataion_hide.To = 0;

            dblAnimataion_hide.Duration = new Duration(
                new TimeSpan(0, 0, 0, 0, LPCONFIG_PANEL_TOGGLE_DELAY));

            var dblAnimation_hide_2 = new DoubleAnimation();
            dblAnimation_hide_2.From = LPCONFIG_PANEL_HEIGHT;
            dblAnimation_hide_2.To = 0;
            // Copies the show animation's duration, which equals the hide width animation's, so
            // both dimensions collapse together.
            dblAnimation_hide_2.Duration = dblAnimataion.Duration;

            storyBoardToHideConfigCtrl.Children.Add(dblAnimataion_hide);
            Storyboard.SetTargetName(dblAnimataion_hide, configControlContainer.Name);
            Storyboard.SetTargetProperty(dblAnimataion_hide, 
                new PropertyPath(FrameworkElement.WidthProperty));

            storyBoardToHideConfigCtrl.Children.Add(dblAnimation_hide_2);
            Storyboard.SetTargetName(dblAnimation_hide_2, configControlContainer.Name);
            Storyboard.SetTargetProperty(dblAnimation_hide_2, 
                new PropertyPath(FrameworkElement.HeightProperty));

            // Restores the closed-state order, with priceDetailsGrid back on top.
            storyBoardToHideConfigCtrl.Completed += (obj, args) =>
                {
                    Panel.SetZIndex(priceDetailsGrid, 100);
                    Panel.SetZIndex(lockGrid, 99);
                };
        }

        /// <summary>
        /// Orders the rows by spread and breaks ties by the pair's provider order. For example, if
        /// BNK3 and BNK5 share a spread and LiquidityProviders lists BNK5 first, BNK5's row comes
        /// first.
        /// </summary>
        void SortPriceGridRowItemsByProvider(PGCcyPair SelectedCcyPair)
        {
            //
            // Sort all the items by spread, inorder to showcase best
            // spreads on the first rows...
            // However if some spread values are equal, those items keep the
            // providers order defined for the selected ccy pair...

            var groups = priceGridRowItems.OrderBy(
                i => i.Spread).GroupBy(i => i.Spread).ToArray();

            // The grouping is materialised by ToArray above. Without it, the deferred OrderBy and
            // GroupBy would read priceGridRowItems after this Clear and produce no rows.
            priceGridRowItems.Clear();

            foreach (var grp in groups)
            {
                // more than one providers with the same spread..
                // order according the providers order defined for the
                // selected ccyPair...
                //
                if (grp.Count() > 1)
                {
                    // Only providers found in SelectedCcyPair.LiquidityProviders are re-added, in
                    // that list's order, one row for each matching name.
                    var groupedProviders = grp.Select(i => i.DisplayProvider);
                    var ccyPairleProviders = SelectedCcyPair.LiquidityProviders
                        .Where(i => groupedProviders.Contains(i.Name));
                    var ccyPairProviderNames = ccyPairleProviders.Select(i => i.Name);

                    foreach (var brandedName in ccyPairProviderNames)
                    {
                        priceGridRowItems.Add(
                            grp.Where(i => i.DisplayProvider.Equals(brandedName))
                            .FirstOrDefault());
                    }
                }
                else
                {
                    // A group with one row is added as is. Groups arrive in ascending spread order
                    // because GroupBy keeps the order of the sorted input.
                    priceGridRowItems.Add(grp.FirstOrDefault());
                }
            }
        }

        /// <summary>
        /// Provider-side twin of SortPriceGridRowItemsByProvider. It sorts rows by spread and
        /// orders tied rows by SelectedProvider.CcyPairs, keyed on each row's CcyPair.
        /// </summary>
        void SortPriceGridRowItemsByCcyPair(PGLiquidityProvider SelectedProvider)
        {
            //
            // Sort all the items by spread, inorder to showcase best
            // spreads on the first rows...
            // However if some spread values are equal, those items keep the
            // ccy pairs order defined for the selected provider...

            var groups = priceGridRowItems.OrderBy(
                i => i.Spread).GroupBy(i => i.Spread).ToArray();

            // Safe to clear here only because the groups were copied into an array first.
            priceGridRowItems.Clear();

            foreach (var grp in groups)
            {
                // more than one ccy pair with the same spread..
                // order according the ccy pairs order defined for the
                // selected provider...
                //
                if (grp.Count() > 1)
                {
                    // Tied rows are re-added in the order the provider lists its pairs, for
                    // example after OnConfigCcyClicked reorders them.
                    var groupedCcyPairs = grp.Select(i => i.CcyPair);
                    var lpProviders = SelectedProvider.CcyPairs
                        .Where(i => groupedCcyPairs.Contains(i.Name));
                    var lpProvidersNames = lpProviders.Select(i => i.Name);

                    foreach (var brandedName in lpProvidersNames)
                    {
                        priceGridRowItems.Add(
                            grp.Where(i => i.CcyPair.Equals(brandedName))
                            .FirstOrDefault());
                    }
                }
                else
                {
                    // Each single-row group keeps its position in the ascending spread order.
                    priceGridRowItems.Add(grp.FirstOrDefault());
                }
            }
        }
    }
}

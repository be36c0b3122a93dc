/*
 * Lists the liquidity providers configured for one currency pair, one LiquidityManagerControl per
 * grid row, and keeps their status and prices current. SetCcyPair drives the sequence:
 * CreateLayout sizes the grid rows and controls to the provider count, PopulateControls writes
 * names and statuses by index, then HandlePriceUpdate matches stored prices to controls by
 * provider name. Configuration and price-store events are passed through the Dispatcher before
 * they touch controls, and a configuration change for the selected pair runs SetCcyPair again. A
 * row's toggle click becomes a Provided or Unprovided update sent to the configuration.
 */
namespace PrineLia.MarketMaker.UI
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;

    using PrineLia.UI;
    using BrameVan.Common.Data;
    using BrameVan.Common.Data.MarketMaker;
    using BrameVan.Common.RefData;
    using BrameVan.Portable.Utils;
    using System;
    using BrameVan.Portable.GridAPI;
    using System.Collections.Generic;
    using BrameVan;
    using GlobalData = BrameVan.Portable.GlobalData;

    public partial class LiquidityManagerPage : UserControl
    {
        /// <summary>
        /// Warning text shown when a provider update fails; loaded in InitializePostLogin.
        /// </summary>
        string updateFailedErrorMsg = string.Empty;
        /// <summary>
        /// Pair whose providers are shown; incoming price and configuration events for other pairs
        /// are ignored.
        /// </summary>
        string selectedCcyPair;
        /// <summary>
        /// Rebuilt from the grid's children after each layout change; PopulateControls indexes it
        /// by provider position.
        /// </summary>
        List<LiquidityManagerControl> liquidityManagerControls;
        /// <summary>
        /// Debounces resizing: each SizeChanged restarts this 250 ms timer, so the grid height is
        /// recomputed once, 250 ms after the last size change.
        /// </summary>
        private DispatcherTimer resizeTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, 250) };

        MarketMakerConfiguration mmConfiguration;
        FXIPanel owner;

        public LiquidityManagerPage()
        {
            InitializeComponent();
            Initialize();
        }

        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;

        public void InitializePostLogin(FXIPanel Owner)
        {
            owner = Owner;
            mmConfiguration = BrameVan.Portable.GlobalData.AppData.MarketMakerConfigurationObj as MarketMakerConfiguration;
            updateFailedErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_PROVIDER_UPDATE_FAILED");
            #region Unsubscribe from event handlers
            // Removing the handlers before adding them keeps a repeated login from subscribing
            // twice. Removing a new delegate works because delegates compare by target and method.
            // A failed removal is swallowed, and the finally block still subscribes.
            try
            {
                MarketPricesDataStore.GetInstance().PriceUpdateReceived -= new EventHandler<DataUpdateEventArgs>(OnPriceUpdateReceived);
                mmConfiguration.ProvidersUpdated -= OnMarketMakerConfigurationProvidersUpdated;
                mmConfiguration.ProvidersUpdateFailed -= OnProvidersUpdateFailed;
                this.SizeChanged -= OnSizeChanged;
            }
            catch (System.Exception) { }
            #endregion

            #region Subscribe to event handlers
            finally
            {
                MarketPricesDataStore.GetInstance().PriceUpdateReceived += new EventHandler<DataUpdateEventArgs>(OnPriceUpdateReceived);
                mmConfiguration.ProvidersUpdated += OnMarketMakerConfigurationProvidersUpdated;
                mmConfiguration.ProvidersUpdateFailed += OnProvidersUpdateFailed;
                this.SizeChanged += OnSizeChanged;
            }
            #endregion

            // Each existing row reads the user options again after login.
            foreach (LiquidityManagerControl liquidityManager in liquidityManagerControls)
            {
                liquidityManager.InitializePostLogin();
            }
        }

        public void SetCcyPair(string CcyPair)
        {
            selectedCcyPair = CcyPair;
            // Order matters: PopulateControls indexes the controls that CreateLayout creates, and
            // HandlePriceUpdate matches prices by the provider names that PopulateControls sets.
            CreateLayout();
            PopulateControls();
            //For initialiazing with the existing stored updates. 
            HandlePriceUpdate();
        }

        public void ApplyTheme()
        {
            mainGrid.Background = Application.Current.Resources["mmMainPanelsBackground"] as SolidColorBrush;
            foreach (var lmc in liquidityManagerControls)
            {
                lmc.ApplyTheme();
            }
        }

        public void Clear()
        {
            foreach (LiquidityManagerControl lmc in liquidityManagerControls)
            {
                lmc.Clear();
            }
        }

        public void ReleaseResources()
        {
            MarketPricesDataStore.GetInstance().PriceUpdateReceived -= new EventHandler<DataUpdateEventArgs>(OnPriceUpdateReceived);
            if (mmConfiguration != null)
            {
                mmConfiguration.ProvidersUpdated -= OnMarketMakerConfigurationProvidersUpdated;
                mmConfiguration.ProvidersUpdateFailed -= OnProvidersUpdateFailed;
            }
        }

        public void ApplySettings()
        {

        }

        public void HandleResourcesLoaded()
        {
            // Repopulating runs Clear first, which sets each Provider to "--", so assigning the
            // real names again runs each row's logo lookup once more.
            if (liquidityManagerControls.Count > 0)
                PopulateControls();
        }

        #region Event Handlers

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            HandleSizeChange();
        }

        void HandleSizeChange()
        {
            resizeTimer.Stop();
            resizeTimer.Start();
        }

        void OnResizeTimerTick(object sender, EventArgs e)
        {
            resizeTimer.Stop();
            UpdateContainerHeight();
        }

        void OnPriceUpdateReceived(object sender, DataUpdateEventArgs e)
        {
            // Ignores empty updates and updates for other pairs; the pair's full price list is
            // then reloaded from the store, not read from the event.
            if (e == null || e.UpdatedCcyPairs == null || e.UpdatedCcyPairs.Count == 0)
                return;

            if (!e.UpdatedCcyPairs.Contains(selectedCcyPair))
                return;

            HandlePriceUpdate();
        }

        private void OnButtonStatusChanged(object sender, EventArgs e)
        {
            LiquidityManagerControl updatedLMC = sender as LiquidityManagerControl;
            if (updatedLMC == null) return;
                // The toggle already holds the clicked state; checked means Provided.
                MarketMakerProviderStatus status = updatedLMC.buttonLiquidityToggle.IsChecked == true ? MarketMakerProviderStatus.Provided : MarketMakerProviderStatus.Unprovided;
            MarketMakerProviderData providerData = new MarketMakerProviderData(updatedLMC.Provider, status);
            mmConfiguration.Update(selectedCcyPair, providerData);
        }

        private void OnMarketMakerConfigurationProvidersUpdated(object sender, MarketMakerConfigUpdateEventArgs e)
        {
            if (e == null || e.CcyPairs == null || e.CcyPairs.Count == 0)
                return;

            if (!e.CcyPairs.Contains(selectedCcyPair))
                return;

            // Rebuilds layout, statuses and prices on the UI thread; BeginInvoke queues the work
            // instead of blocking the thread that raised the event.
            Dispatcher.BeginInvoke(new Action<string>(SetCcyPair), selectedCcyPair);
        }

        void OnProvidersUpdateFailed(object sender, EventArgs e)
        {
            // Calls itself again on the UI thread when raised elsewhere, so the message is shown
            // from the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<object, EventArgs>(OnProvidersUpdateFailed), sender, e);
                return;
            }

            owner.DisplayMessage(updateFailedErrorMsg, MesssageDisplayTypes.Warning);
        }
        #endregion Event Handlers

        #region Non-Public Methods
        void ClearPrice()
        {
            foreach (LiquidityManagerControl lmc in liquidityManagerControls)
            {
                lmc.ClearPrice();
            }
        }

        void CreateLayout()
        {
            MarketMakerCcyPairConfigDetails ccyPairMatrixRows = mmConfiguration.GetCcyPairConfigurationDetails(selectedCcyPair);
            // With no configuration for the pair, the rows are kept and only reset to "--"; the
            // control list is not rebuilt.
            if (ccyPairMatrixRows == null)
            {
                this.Clear();
                return;
            }

            int rowCount = ccyPairMatrixRows.Providers.Count;
            if (rowCount != mainGrid.RowDefinitions.Count)
            {
                // Example: 5 rows and 3 providers removes the controls on rows 3 and 4, then row
                // definitions 3 and 4. With 3 rows and 5 providers, star-height rows 3 and 4 are
                // added, each with a new subscribed control.
                if (mainGrid.RowDefinitions.Count > rowCount)
                {
                    int rowCountToBeRemoved = mainGrid.RowDefinitions.Count - rowCount;
                    List<LiquidityManagerControl> lmcControls = mainGrid.Children.OfType<LiquidityManagerControl>().ToList();
                    foreach (LiquidityManagerControl lmc in lmcControls)
                    {
                        int row = Grid.GetRow(lmc);
                        if (row >= rowCount)
                        {
                            mainGrid.Children.Remove(lmc);
                            // Detached controls no longer reach OnButtonStatusChanged.
                            lmc.LiquidityButtonStatusChanged -= OnButtonStatusChanged;
                        }
                    }
                    mainGrid.RowDefinitions.RemoveRange(rowCount, rowCountToBeRemoved);
                     
                }
                else if (rowCount > mainGrid.RowDefinitions.Count)
                {
                    for (int i = mainGrid.RowDefinitions.Count; i < rowCount; i++)
                    {
                        mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                        LiquidityManagerControl lmc = new LiquidityManagerControl();
                        lmc.LiquidityButtonStatusChanged += OnButtonStatusChanged;
                        lmc.Margin = new Thickness(2, 4, 0, 0);
                        mainGrid.Children.Add(lmc);
                        Grid.SetRow(lmc, i);
                        
                    }
                }
            }
            UpdateContainerHeight();
            // New controls are appended in row order, so list position matches row and provider
            // index.
            liquidityManagerControls = mainGrid.Children.OfType<LiquidityManagerControl>().ToList();
        }

        void UpdateContainerHeight()
        {

            if (mainGrid.RowDefinitions.Count == 0)
            {
                mainGrid.Height = 0;
                return;
            }
            try
            {
                // Row height aims at a fifth of the width, then is adjusted so a whole number of
                // rows fills the panel. Example before layout: width 250 gives 50, height 260
                // minus 4 gives 256, 256/50 gives 5 rows, and floor(256/5) gives 51, so 3
                // providers make the grid 153 high.
                double ratio = 0.2;
                double lmcWidth = this.ActualWidth > 0 ? this.ActualWidth : 250;
                double lmcHeight = lmcWidth * ratio;
                double panelHeight = this.ActualHeight > 0 ? this.ActualHeight : 260;
                panelHeight = panelHeight - 4;
                int visibleLMCs = (int)(panelHeight / lmcHeight);
                // A panel shorter than one target row gives 0, or less when the panel is under 4
                // high, and falls back to 5 rows.
                if (visibleLMCs <= 0) visibleLMCs = 5;
                lmcHeight = Math.Floor(panelHeight / visibleLMCs);
                mainGrid.Height = mainGrid.RowDefinitions.Count * lmcHeight;
            }
            catch { }
        }

        void PopulateControls()
        {
            // Queued again on the UI thread when called from another thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(PopulateControls));
            }
            else
            {
                // Clearing first makes rows without provider data show "--" and makes the name
                // assignments below count as changes.
                Clear();
                MarketMakerCcyPairConfigDetails ccyPairMatrixRows = mmConfiguration.GetCcyPairConfigurationDetails(selectedCcyPair);
                if (ccyPairMatrixRows == null)
                {
                    MessageLogger.Instance.LogMessage(string.Format("MarketMaker: Liquidity Manager controls are not populated. Configuration not found for '{0}'", selectedCcyPair));
                    return;
                }

                int rowCount = ccyPairMatrixRows.Providers.Count;
                // Relies on CreateLayout having made one control per provider; a null entry leaves
                // its row at "--".
                for (int i = 0; i < rowCount; i++)
                {
                    MarketMakerProviderData data = ccyPairMatrixRows.Providers[i];
                    if (data != null)
                    {
                        liquidityManagerControls[i].UpdateUI(data);
                    }
                }
            }
        }

        void Initialize()
        {
            liquidityManagerControls = new List<LiquidityManagerControl>();
            resizeTimer.Tick += new EventHandler(OnResizeTimerTick);
        }

        void HandlePriceUpdate()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(this.HandlePriceUpdate));
                return;
            }

            // Reads the stored prices rather than event data, so SetCcyPair can also show prices
            // that arrived earlier.
            List<LiquidityProviderMarketPrice> priceList = MarketPricesDataStore.GetInstance().GetMarketPrice(selectedCcyPair);
            
            if (priceList == null || priceList.Count == 0)
            {
                this.ClearPrice();
                return;
            }

            foreach (LiquidityManagerControl lmc in liquidityManagerControls)
            {
                string providerName = lmc.Provider;
                // Rows reset to "--" or never named have no price to match.
                if (string.IsNullOrEmpty(providerName) || providerName == "--")
                    continue;


                // The first price with the same provider name is used; a provider with no price
                // has its row cleared.
                var providerData = priceList.FirstOrDefault(x => x.ProviderName == providerName);
                if (providerData != null)
                {
                    lmc.UpdateUI(providerData);
                }
                else 
                {
                    lmc.ClearPrice();
                }
            }
        }

        #endregion Non-Public Methods
    }
}

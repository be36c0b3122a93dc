namespace PrineLia.UI
{
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using FXIPro = BrameVan;
    using BrameVan.Portable.GlobalData;
    using BrameVan;

    /// <summary>
    /// Interaction logic for LadderView.xaml
    /// </summary>
    public partial class LadderView : System.Windows.Controls.UserControl,IDealingViewBase
    {
        /// <summary>
        /// Used to re-post ClearPrices onto the UI thread when it is called from another thread.
        /// </summary>
        private delegate void UpdateUIEventHandler();

        /// <summary>
        /// FXIPanel object, used for trade calls...
        /// </summary>
        private FXIPanel ownerWindow;

        /// <summary>
        /// The priceLadderViewController instance, used for setting up and stuff...
        /// </summary>
        private PriceLadderViewController priceLadderViewController;

        /// <summary>
        /// TradeTickerView object used... for displaying trade information...
        /// </summary>
        private TradeTickerView tradeTickerView;

        /// <summary>
        /// Shared margin applied to every price grid and to the ticker when they are placed in the
        /// container grid.
        /// </summary>
        public Thickness CONTENT_CONTROL_MARGIN = new Thickness(2, 2, 2, 2);

        /// <summary>
        /// Only constructor
        /// </summary>
        public LadderView()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it adds children to priceGridTickerContainer,
            // which exists only once the XAML is loaded.
            this.Initialize();
        }

        /// <summary>
        /// View id of the ladder view
        /// </summary>
        public BrameVan.Portable.GlobalData.FXIViews FXIView
        {
            get { return FXIViews.PRICE_LADDER; }
        }

        /// <summary>
        /// The event which notifies the global config manager of changes
        /// </summary>
        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;

        /// <summary>
        /// The event used when an order is being submitted.
        /// </summary>
        public event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequested;

        /// <summary>
        /// The event used to indicate an ccy pair change, when ccy pair link is on...
        /// </summary>
        public event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated;

        /// <summary>
        /// The event used to Send Batch Order Request. 
        /// </summary>
        public event EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequested;

        /// <summary>
        /// The event used to indicate view changes, in the FullBookView...
        /// </summary>
        public event EventHandler<ViewsChangedEventArgs> ViewsChanged;

        /// <summary>
        /// Initialize method... used to initialize the page...
        /// </summary>
        public void InitializePostLogin(System.Windows.Controls.Control OwnerWindow)
        {
            // The cast yields null if the owner is not an FXIPanel; ActiveOrderQueryInProgress
            // then fails when it uses ownerWindow.
            ownerWindow = OwnerWindow as FXIPanel;
            // The ladder creates two price grids and the ticker, all sharing column 1 of the
            // container. With the ticker hidden, the second grid keeps column 1; otherwise the
            // second grid is removed and the ticker keeps it.
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.HideTradeTickModule)
            {
                this.priceGridTickerContainer.Children.Remove(tradeTickerView);
            }
            else
            {
                FXPriceGrid fxPriceGrid = null;
                if (this.priceLadderViewController.PriceGrids.Count > 1)
                {
                    fxPriceGrid = priceLadderViewController.PriceGrids[1];
                    if (fxPriceGrid != null)
                    {
                        this.priceGridTickerContainer.Children.Remove(fxPriceGrid);
                    }
                }
            }
            // The ticker is still initialized when it has been removed from the visual tree.
            this.tradeTickerView.InitializePostLogin();
            List<string> providerList = this.GetProviderListForSubscription();
           
            // Subscription uses the provider short names; an empty list is passed if the options
            // could not be read.
            this.priceLadderViewController.InitializePostLogin(providerList);


            // The market book handler feeds only the ticker, so it is attached only while the
            // ticker is shown. ReleaseResources always detaches it, which does nothing when it was
            // never attached.
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.HideTradeTickModule)
            {
                BrameVan.Common.Data.ESPMarketDataBookCollection.MarketBookUpdateAvailable += new BrameVan.Common.Data.ESPMarketDataBookCollection.MarketBookUpdateEventHandler(OnMarketBookUpdateAvailable);
            }
        }

        /// <summary>
        /// Applies the theme to the control.
        /// </summary>
        public void ApplyTheme()
        {
            foreach (FXPriceGrid fxPriceGrid in priceLadderViewController.PriceGrids)
            {
                fxPriceGrid.ApplyTheme();
            }

            this.tradeTickerView.ApplyTheme();
        }

        /// <summary>
        /// Applies the user preferences for the ladder view
        /// </summary>
        public void ApplySettings()
        {
            if (priceLadderViewController != null)
            {
                priceLadderViewController.ApplySettings();
            }
        }


        /// <summary>
        /// Handle the number formatting change for the control.
        /// </summary>
        public void HandleNumberFormattingChange()
        {
            if (this.tradeTickerView != null)
            {
                this.tradeTickerView.HandleNumberFormattingChange();
            }
            if (priceLadderViewController != null)
            {
                priceLadderViewController.HandleNumberFormattingChange();
            }
        }

        public void HandlePreferredProviderChange()
        {
            if (priceLadderViewController != null)
            {
                priceLadderViewController.HandlePreferredProviderChange();
            }  
            if (this.tradeTickerView != null)
            {
                this.tradeTickerView.HandlePreferredProviderChange();
            }
        }

        public void DisplayOrderSubmissionStatus(BrameVan.Common.OrderManagement.OrderUpdatedEventArgs OrderUpdatedEventArgsObj)
        {
            //handled in priceladder controller
        }

        /// <summary>
        /// GetLayoutDetails method... returns the layout details to be saved...
        /// </summary>
        public BrameVan.Portable.GlobalData.LadderLayout GetLayoutDetails()
        {
            LadderLayout layoutObj = new LadderLayout();
            List<BrameVan.Portable.GlobalData.CcyPairTenor> CcyPairTenorList = this.priceLadderViewController.GetLayoutDetails();
            // Index 0 becomes the main pair and any further entries go to the additional list.
            // This assumes the controller returns at least one entry, or indexing throws.
            layoutObj.CcyPairTenorObj = CcyPairTenorList[0];
            if (CcyPairTenorList.Count > 1)
            {
                for (int i = 1; i < CcyPairTenorList.Count; i++)
                {
                    layoutObj.AdditionalCcyPairTenorList.Add(CcyPairTenorList[i]);
                }
            }
            return layoutObj;
        }

        /// <summary>
        /// Create the default ccy pair for the ladder
        /// </summary>
        public void CreateDefaultLayout()
        {
        }

        /// <summary>
        /// RestoreLayout method ... used to restore the layout to the ladder view
        /// </summary>
        public void RestoreLayout(BrameVan.Portable.GlobalData.LadderLayout LayoutObj)
        {
            LadderLayout Layout = LayoutObj;
            
            CcyPairTenor CcyPairTenorObj = new CcyPairTenor();
            // A missing layout or main pair falls back to the first default currency pair.
            if (Layout == null || Layout.CcyPairTenorObj == null)
            {
                BrameVan.Portable.Utils.MessageLogger.Instance.LogMessage("PriceLadder layout Object is empty...");
                CcyPairTenorObj.CcyPairName = ApplicationLayout.DefaultCcyPairs[0];
            }
            else
            {
                CcyPairTenorObj = Layout.CcyPairTenorObj;
            }
            List<BrameVan.Portable.GlobalData.CcyPairTenor> CcyPairTenorList = new List<CcyPairTenor>();
            CcyPairTenorList.Add(CcyPairTenorObj);
            // With the ticker hidden the second grid is visible, so it gets a pair as well. It
            // uses the first saved additional pair, or repeats the main pair when none was saved.
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.HideTradeTickModule)
            {
                if (Layout != null && Layout.AdditionalCcyPairTenorList != null && Layout.AdditionalCcyPairTenorList.Count > 0)
                {
                    CcyPairTenorList.Add(Layout.AdditionalCcyPairTenorList[0]);
                }
                else
                {
                    CcyPairTenorList.Add(CcyPairTenorObj);
                }
            }
            this.priceLadderViewController.RestoreLayout(CcyPairTenorList);
            // Keeps the ticker on the same pair as the first grid once the layout is restored.
            this.tradeTickerView.ChangeCcyPair(this.priceLadderViewController.PriceGrids[0].CcyPairCombo.Text);
        }

        /// <summary>
        /// Clears the prices in the ladder view, will call ClearPrices() method 
        /// to do this...
        /// </summary>
        public void ClearPrices()
        {
            try
            {
                //<<dispatcher>>
                if (!this.Dispatcher.CheckAccess())
                {
                    // BeginInvoke queues the call without waiting, so ClearPrices returns before
                    // the prices are actually cleared.
                    this.Dispatcher.BeginInvoke(new UpdateUIEventHandler(ClearPrices));
                    return;
                }

                if (this.priceLadderViewController != null)
                {
                    foreach (FXPriceGrid fxPriceGrid in this.priceLadderViewController.PriceGrids)
                    {
                        if (fxPriceGrid != null)
                        {
                            fxPriceGrid.ClearPrices();
                        }
                    }
                }

                if (this.tradeTickerView != null)
                {
                    this.tradeTickerView.Reset();
                }
            }
            catch (Exception e)
            {
                BrameVan.Portable.Utils.MessageLogger.Instance.LogException(
                    BrameVan.Portable.Utils.MessageLogTypes.ERROR,
                    "Exception at FullBookView.Clear() ",
                    e);
            }
        }

        /// <summary>
        /// ReleaseResources method ... awesome name, isnt it?... 
        /// </summary>
        public void ReleaseResources()
        {
            BrameVan.Common.Data.ESPMarketDataBookCollection.MarketBookUpdateAvailable -= new BrameVan.Common.Data.ESPMarketDataBookCollection.MarketBookUpdateEventHandler(OnMarketBookUpdateAvailable);
            if (this.tradeTickerView != null)
            {
                this.tradeTickerView.ReleaseResources();
            }
            // Iterates every grid, including one that was removed from the container.
            foreach (FXPriceGrid fxPriceGrid in this.priceLadderViewController.PriceGrids)
            {
                if (fxPriceGrid != null)
                {
                    fxPriceGrid.ReleaseResources();
                }
            }
        }

        /// <summary>
        /// Returns a list of view ids...
        /// </summary>
        public List<string> GetViewIds()
        {
            List<string> result = new List<string>();

            foreach (FXPriceGrid fxPriceGrid in this.priceLadderViewController.PriceGrids)
            {
                if (fxPriceGrid != null)
                {
                    Dictionary<int, string> viewIds = fxPriceGrid.GetViewIds();
                    if (viewIds != null)
                    {
                        result.AddRange(viewIds.Values);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Changes the ccy pair in the ladder view...
        /// </summary>
        public void ChangeCcyPair(string CcyPair)
        {
            this.priceLadderViewController.ChangeCcyPair(CcyPair);
        }

        /// <summary>
        /// Updates the trading state of this view.
        /// </summary>
        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
            try
            {
                if (this.priceLadderViewController != null)
                {
                    foreach (FXPriceGrid fxPriceGrid in this.priceLadderViewController.PriceGrids)
                    {
                        if (fxPriceGrid != null)
                        {
                            fxPriceGrid.UpdateTradingState(DisabledCcyPairs);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                BrameVan.Portable.Utils.MessageLogger.Instance.LogException(
                    BrameVan.Portable.Utils.MessageLogTypes.ERROR,
                    "Exception at LadderView.UpdateTradingState",
                    e);
            }
        }

        public void EnablAdvancedTrading(bool Enable)
        {
           
        }

        /// <summary>
        /// Returns the ccy pair for the ladder view
        /// </summary>
        /// <returns></returns>
        public string GetCcyPair()
        {
            string ccyPair = string.Empty;

            // Only the first grid is read; an empty grid list yields an empty string.
            foreach (FXPriceGrid fxPriceGrid in this.priceLadderViewController.PriceGrids)
            {
                ccyPair = fxPriceGrid.CcyPairCombo.Text;
                break;
            }
            return ccyPair;
        }

        public void SetFocus()
        {
            // Focuses only the first grid's pair combo.
            foreach (FXPriceGrid fxPriceGrid in this.priceLadderViewController.PriceGrids)
            {
                fxPriceGrid.CcyPairCombo.Focus();
                break;
            }
        }

        public void ApplyTearOffStateChange(Boolean TearOffState)
        {
            priceLadderViewController.ApplyTearOffStateChange(TearOffState);
        }

        /// <summary>
        /// This method is called when a Dealing View Configuration is changed...
        /// this method is the owner of the ladder view, so this will bubble up the event...
        /// </summary>
        private void OnDealingViewConfigUpdatedInLadder(object sender, BrameVan.DealingViewConfigUpdateEventArgs e)
        {
            // Bubble-Up the event...
            if (this.DealingViewConfigUpdated != null)
            {
                this.DealingViewConfigUpdated(this, e);
            }
            // Only the first update entry is checked. A currency pair change there is mirrored to
            // the ticker so it follows the ladder.
            if (e.DealingViewConfigUpdateList.Length > 0)
            {
                if (e.DealingViewConfigUpdateList[0].ModifiedProperty == DealingViewConfigProperties.CCYPair)
                {
                    string ccyPair = e.DealingViewConfigUpdateList[0].CcyPair;
                    if (this.tradeTickerView != null)
                    {
                        this.tradeTickerView.ChangeCcyPair(ccyPair);
                    }
                    BrameVan.Portable.Utils.MessageLogger.Instance.LogMessage("Ccy pair in ladder changed to " + ccyPair);
                }
            }
        }

        private void OnDealingViewConfigUpdatedInTicker(object sender, BrameVan.DealingViewConfigUpdateEventArgs e)
        {
            //When the trade tick module is hidden, dont publish ticker events...
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.HideTradeTickModule)
            {
                return;
            }
            if (this.DealingViewConfigUpdated != null)
            {
                this.DealingViewConfigUpdated(this, e);
            }
        }

        /// <summary>
        /// Method called when market data is available...
        /// </summary>
        /// <param name="UpdatedViewIds">list of updated viewids</param>
        private void OnMarketBookUpdateAvailable(object sender, Dictionary<string, int> UpdatedViewIds)
        {
            string viewId = this.tradeTickerView.GetUID();
            // The event carries updates for all views; only the ticker's own view id is handled
            // here.
            if (!UpdatedViewIds.ContainsKey(viewId))
            {
                return;
            }

            BrameVan.Common.Data.MarketDataBook marketDataBookObj = BrameVan.Common.Data.DataSrcHolder.GetInstance().GetMarketDataBookByViewId(viewId);

            if (marketDataBookObj == null)
            {
                return;
            }

            Decimal bid = 0;
            string bidBigFigure = "--";
            string bidBigPips = "--";
            // Top of book is index 0. A side with no rate or no quote keeps a 0 rate and "--"
            // placeholders.
            if (marketDataBookObj.BidRates.Count > 0)
            {
                BrameVan.Common.Data.DataSrcRate dataSrcRateObj = marketDataBookObj.BidRates[0];
                if (dataSrcRateObj.FXQuoteObj != null)
                {
                    bid = dataSrcRateObj.FXQuoteObj.Rate;
                    bidBigFigure = dataSrcRateObj.BigFigure + dataSrcRateObj.Pips;
                    bidBigPips = dataSrcRateObj.ProviderName;
                }
            }

            Decimal offer = 0;
            string offerBigFigure = "--";
            string offerBigPips = "--";
            if (marketDataBookObj.OfferRates.Count > 0)
            {
                BrameVan.Common.Data.DataSrcRate dataSrcRateObj = marketDataBookObj.OfferRates[0];
                if (dataSrcRateObj.FXQuoteObj != null)
                {
                    offer = dataSrcRateObj.FXQuoteObj.Rate;
                    offerBigFigure = dataSrcRateObj.BigFigure + dataSrcRateObj.Pips;
                    offerBigPips = dataSrcRateObj.ProviderName;
                }
            }

            // Skips the update only when both sides are zero, so a one-sided book is still shown
            // with 0 on the missing side.
            if (offer == 0 && bid == 0) //If no valid data in spot bid/offer then return without update the view
                return;

            MarketBestPriceData marketDataObj = new MarketBestPriceData(marketDataBookObj.CcyPair, bid, bidBigFigure, bidBigPips, offer, offerBigFigure, offerBigPips, marketDataBookObj.TimeStamp);
            if (this.tradeTickerView != null)
            {
                this.tradeTickerView.AddMarketData(marketDataObj);
            }
        }

        /// <summary>
        /// Event handler called when an order is being submitted.
        /// Check whether an ActiveOrderQuery is in progress, if yes then 
        /// return... else post the main event.
        /// </summary>
        /// <param name="sender">DealTicketViewController</param>
        /// <param name="e">OrderSubmitRequestEventArgs object</param>
        private void OnOrderSubmissionRequested(object sender, OrderSubmitRequestEventArgs e)
        {
            // While an active order query runs, the order is dropped and a status message is shown
            // instead of forwarding it.
            if (this.ActiveOrderQueryInProgress())
                return;

            if (this.OrderSubmissionRequested != null)
            {
                this.OrderSubmissionRequested(this, e);
            }
        }

        /// <summary>
        /// The event handler ... to which we can pass on the ViewsChanged event...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnViewsChanged(object sender, ViewsChangedEventArgs e)
        {
            if (this.ViewsChanged != null)
            {
                this.ViewsChanged(this, e);
            }
        }

        // <summary>
        // Carry out initialization tasks that cannot be done prior to having attribute objects etc
        // </summary>
        private void Initialize()
        {
            // The controller is built without a FullBookView; the ladder is its owner here.
            this.priceLadderViewController = new PriceLadderViewController(null);
            int row = 0;
            // Despite the name, row counts columns: grid 0 goes to column 0 and grid 1 to column
            // 1, which the ticker also uses.
            foreach (FXPriceGrid fxPriceGrid in this.priceLadderViewController.PriceGrids)
            {
                Grid.SetRow(fxPriceGrid, 0);
                Grid.SetColumn(fxPriceGrid, row);
                fxPriceGrid.Margin = CONTENT_CONTROL_MARGIN;
                this.priceGridTickerContainer.Children.Add(fxPriceGrid);
                row++;
            }

            try
            {
                // Removing before adding keeps the handlers from being attached twice. Removing a
                // handler that was never attached does not throw.
                this.priceLadderViewController.DealingViewConfigUpdated -= new DealingViewConfigUpdateEventHandler(OnDealingViewConfigUpdatedInLadder);
                this.priceLadderViewController.OrderSubmissionRequested -= new EventHandler<OrderSubmitRequestEventArgs>(OnOrderSubmissionRequested);
            }
            catch (Exception)
            {
            }
            finally
            {
                this.priceLadderViewController.DealingViewConfigUpdated += new DealingViewConfigUpdateEventHandler(OnDealingViewConfigUpdatedInLadder);
                this.priceLadderViewController.OrderSubmissionRequested += new EventHandler<OrderSubmitRequestEventArgs>(OnOrderSubmissionRequested);
            }

            // The ticker is added last, so it starts above grid 1 in column 1 until
            // InitializePostLogin removes one of them.
            tradeTickerView = new TradeTickerView();
            Grid.SetRow(tradeTickerView, 0);
            Grid.SetColumn(tradeTickerView, 1);
            tradeTickerView.Margin = CONTENT_CONTROL_MARGIN;
            this.priceGridTickerContainer.Children.Add(tradeTickerView);


            try
            {
                tradeTickerView.DealingViewConfigUpdated -= new DealingViewConfigUpdateEventHandler(OnDealingViewConfigUpdatedInTicker);
            }
            catch (Exception) { }
            finally
            {
                tradeTickerView.DealingViewConfigUpdated += new DealingViewConfigUpdateEventHandler(OnDealingViewConfigUpdatedInTicker);
            }

            //Set events.
            foreach (FXPriceGrid fxPriceGrid in this.priceLadderViewController.PriceGrids)
            {
                // Only ladder-pro grids raise ViewsChanged, so other grid types are skipped.
                if (fxPriceGrid is FXPriceGridLadderPro)
                {
                    (fxPriceGrid as FXPriceGridLadderPro).ViewsChanged += new EventHandler<ViewsChangedEventArgs>(OnViewsChanged);
                }
            }
        }

        /// <summary>
        /// Gets the provider list for subscription
        /// </summary>
        private List<string> GetProviderListForSubscription()
        {
            List<string> providerList = new List<string>();
            FXIPro.Common.RefData.Options optionsObj = BrameVan.Portable.GlobalData.AppData.OptionsObj as BrameVan.Common.RefData.Options;
            try
            {
                // A missing options object throws inside the try and is logged. The list built so
                // far is still returned.
                for (int i = 0; i < optionsObj.FXIOptionsObj.AvailableProviderOrganizarionList.Count; i++)
                {
                    providerList.Add(optionsObj.FXIOptionsObj.AvailableProviderOrganizarionList[i].ShortName);
                }
            }
            catch (Exception e)
            {
                BrameVan.Portable.Utils.MessageLogger.Instance.LogException(
                    BrameVan.Portable.Utils.MessageLogTypes.ERROR,
                    "Exception at FullBookView.GetProviderListForSubscription.",
                    e);
            }
            return providerList;
        }

        /// <summary>
        /// Method used to check if any ActiveOrderQuery is in progress
        /// </summary>
        private Boolean ActiveOrderQueryInProgress()
        {
            if (BrameVan.Portable.GlobalData.AppData.ActiveOrderQueryIsInProgress)
            {
                this.ownerWindow.DisplayMessage(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ORDER_NOT_SUBMITTED"), MesssageDisplayTypes.INFO);
                return true;
            }

            return false;
        }
    }
}

/*
 * A WPF user control for the full-book dealing view that shows the price grids supplied by
 * FullBookViewController and a trade ticker in one row of priceGridTickerContainer. The
 * constructor creates the controller, adds each grid to the row one column apart, puts the ticker
 * in column 1 and hooks up the event handlers. InitializePostLogin must run next: a user
 * permission decides whether the ticker or the second grid stays in column 1, price subscriptions
 * start for the available providers, and market-book updates are fed to the ticker. Order requests
 * raised by the grids are turned into OrderRequest objects and raised again as
 * OrderSubmissionRequested, unless an active-order query is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Common.RefData;
using BrameVan.Common.Data;
using BrameVan.Common.OrderManagement;
using BrameVan;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FullBookView.xaml
    /// </summary>
    public partial class FullBookView : UserControl, IDealingViewBase
    {
        #region Public Desigate/Events

        #region IDealingViewBase Events
        /// <summary>
        /// The config-update handlers below raise this event with this view as sender and pass the
        /// original arguments through unchanged.
        /// </summary>
        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated = null;
        public event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequested = null;
        public event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated = null;
        public event EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequested = null;
        public event EventHandler<ViewsChangedEventArgs> ViewsChanged = null;
        #endregion
        
        #endregion

        #region Data Members
        #region Private
        /// <summary>
        /// Set by InitializePostLogin. It is used only to show the "not submitted" message when an
        /// order is blocked, so order handling depends on InitializePostLogin having run first.
        /// </summary>
        private FXIPanel ownerWindow = null;
        /// <summary>
        /// Created in Initialize. It owns the PriceGrids list that nearly every method here loops
        /// over, and most of those methods dereference it without a null check.
        /// </summary>
        private FullBookViewController fullBookViewController = null;

        /// <summary>
        /// Turns a grid's mid-rate or quick-order request into an OrderRequest; when the result is
        /// null, the handlers raise no submission event.
        /// </summary>
        private FXFullBookMidRateOrderRequestBuilder midRateOrderRequestBuilder = null;
        private FXFullBookQuickOrderRequestBuilder quickOrderRequestBuilder = null;

        /// <summary>
        /// Added to column 1, the same column Initialize gives the second price grid, so
        /// InitializePostLogin has to remove one of the two.
        /// </summary>
        private TradeTickerView tradeTickerView = null;
        #endregion

        #region Public
        /// <summary>
        /// Applied to every price grid and to the ticker when Initialize places them.
        /// </summary>
        public Thickness CONTENT_CONTROL_MARGIN = new Thickness(2, 2, 2, 2);
        #endregion

        #region Delegates
        /// <summary>
        /// Lets ClearPrices queue itself through Dispatcher.BeginInvoke when it is called from a
        /// thread other than the UI thread.
        /// </summary>
        public delegate void UpdateUIEventHandler();
        #endregion
        #endregion

        #region Constructor(s) and Destructor(s)
        public FullBookView()
        {
            InitializeComponent();
            // Must come after InitializeComponent, because Initialize adds children to
            // priceGridTickerContainer, which the XAML creates.
            Initialize();
        }
        #endregion

        #region Public Methods
        #region IDealingViewBase Methods
        /// <summary>
        /// Initializes the dealing view.
        /// </summary>
        /// <param name="OwnerWindow">Owner window for the dealing view.</param>
        public void InitializePostLogin(Control OwnerWindow)
        {
            // The as cast leaves ownerWindow null when the control passed in is not an FXIPanel.
            ownerWindow = OwnerWindow as FXIPanel;

            // Remove ticker if trade ticker is hidden
            FXPriceGrid priceGridRemove = null;
            // If the ticker module is hidden, the ticker is removed and the second grid keeps
            // column 1; otherwise the second grid, if there is one, is removed so the ticker shows
            // there. The removed grid stays in the controller's PriceGrids, so later loops such as
            // ApplyTheme, ClearPrices and EnablMidOrderUI still reach it.
            if (AppData.UserPermissionsObj.HideTradeTickModule)
            {
                priceGridTickerContainer.Children.Remove(tradeTickerView);
            }
            else // Remove extra price grid if exists
            {
                if (fullBookViewController.PriceGrids.Count > 1)
                {
                    priceGridRemove = fullBookViewController.PriceGrids[1];
                    if (priceGridRemove != null)
                    {
                        priceGridTickerContainer.Children.Remove(priceGridRemove);
                    }
                }
            }

            tradeTickerView.InitializePostLogin();
            List<string> providers = GetProviderListForSubscription();

            // Subscriptions start only after the layout decision above, using provider short names
            // in option order. The list can be partial or empty if reading the options failed.
            fullBookViewController.InitializePostLogin(providers);
           
            // Don't start listening for ticker if ticker is disabled.
            if (!AppData.UserPermissionsObj.HideTradeTickModule)
                ESPMarketDataBookCollection.MarketBookUpdateAvailable += new BrameVan.Common.Data.ESPMarketDataBookCollection.MarketBookUpdateEventHandler(OnMarketBookUpdateAvailable);
        }

        /// <summary>
        /// Applies the currently set theme to all the UI elements of the parent window.
        /// </summary>
        public void ApplyTheme()
        {
            // Reaches every grid in the controller's list, including one that InitializePostLogin
            // took off the screen.
            foreach (FXPriceGrid priceGrid in fullBookViewController.PriceGrids)
            {
                priceGrid.ApplyTheme();
            }
            if (tradeTickerView != null)
            {
                tradeTickerView.ApplyTheme();
            }
        }

        /// <summary>
        /// Only the controller gets the new settings; the ticker is not told.
        /// </summary>
        public void ApplySettings()
        {
            if (fullBookViewController != null)
            {
                fullBookViewController.ApplySettings();
            }
        }

        /// <summary>
        /// Changes the window based on the number formatting setting.
        /// </summary>
        public void HandleNumberFormattingChange()
        {
            // The ticker is updated first, then the controller's grids, and each is null-checked
            // on its own, so either one can be missing.
            if (tradeTickerView != null)
            {
                tradeTickerView.HandleNumberFormattingChange();
            }
            if (fullBookViewController != null)
            {
                fullBookViewController.HandleNumberFormattingChange();
            }
        }

        /// <summary>
        /// Changes the window based on the changes to the preferered provider setting.
        /// </summary>
        public void HandlePreferredProviderChange()
        {
            // Same pattern as number formatting, but the controller is updated before the ticker.
            if (fullBookViewController != null)
            {
                fullBookViewController.HandlePreferredProviderChange();
            }
            if (tradeTickerView != null)
            {
                tradeTickerView.HandlePreferredProviderChange();
            }
        }

        /// <summary>
        /// Gets the layout details of the full book view.
        /// </summary>
        /// <returns></returns>
        public FullBookLayout GetLayoutDetails()
        {
            FullBookLayout fullBookLayoutObj = new FullBookLayout();
            // The controller must return at least one entry, because index 0 is read with no count
            // check.
            List<CcyPairTenor> ccyPairTenorList = fullBookViewController.GetLayoutDetails();
            // The first entry becomes the primary pair/tenor and the rest are appended to
            // AdditionalCcyPairTenorList in order; for example [A, B, C] gives primary A and
            // additional [A's successors B, C].
            fullBookLayoutObj.CcyPairTenorObj = ccyPairTenorList[0];
            if (ccyPairTenorList.Count > 1)
            {
                for (int i = 1; i < ccyPairTenorList.Count; i++)
                {
                    fullBookLayoutObj.AdditionalCcyPairTenorList.Add(ccyPairTenorList[i]);
                }
            }
            return fullBookLayoutObj;
        }

        public void CreateDefaultLayout()
        {
        }

        /// <summary>
        /// Sets the dealing view based on the layout object passed in.
        /// </summary>
        /// <param name="LayoutObj"></param>
        public void RestoreLayout(FullBookLayout LayoutObj)
        {
            FullBookLayout fullBookLayoutObj = LayoutObj;
            CcyPairTenor ccyPairTenorObj = new CcyPairTenor();
            // A null layout, or one with no primary entry, falls back to the first default ccy
            // pair; the other CcyPairTenor fields keep whatever a new instance holds.
            if (fullBookLayoutObj == null || fullBookLayoutObj.CcyPairTenorObj == null)
            {
                MessageLogger.Instance.LogMessage("FullBookLayout Object is empty...");
                ccyPairTenorObj.CcyPairName = ApplicationLayout.DefaultCcyPairs[0];
            }
            else
            {
                ccyPairTenorObj = fullBookLayoutObj.CcyPairTenorObj;
            }
            List<CcyPairTenor> ccyPairTenorList = new List<CcyPairTenor>();
            ccyPairTenorList.Add(ccyPairTenorObj);
            // Two grids are restored only when the ticker is hidden, because that is the only case
            // where the second grid stays on screen. Only the first additional entry is used.
            // Without one, the primary object is added a second time, so both grids show the same
            // pair: a null layout gives [D, D], where D names DefaultCcyPairs[0].
            if (AppData.UserPermissionsObj.HideTradeTickModule)
            {
                if (fullBookLayoutObj != null && fullBookLayoutObj.AdditionalCcyPairTenorList != null && fullBookLayoutObj.AdditionalCcyPairTenorList.Count > 0)
                {
                    ccyPairTenorList.Add(fullBookLayoutObj.AdditionalCcyPairTenorList[0]);
                }
                else
                {
                    //just set the first ccy pair if not available
                    ccyPairTenorList.Add(ccyPairTenorObj);
                }
            }
            // The ticker is pointed at the pair shown in the first grid's combo, read after the
            // controller has restored it, so ticker and grid start on the same pair.
            fullBookViewController.RestoreLayout(ccyPairTenorList);
            //apply same currency pair in ticker...
            tradeTickerView.ChangeCcyPair(fullBookViewController.PriceGrids[0].CcyPairCombo.Text);
        }

        public void ClearPrices()
        {
            try
            {
                // Off the UI thread, the call is queued to the dispatcher and returns at once, so
                // the prices are cleared later and not before this method returns.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(new UpdateUIEventHandler(ClearPrices));
                    return;
                }
                if (fullBookViewController != null)
                {
                    foreach (FXPriceGrid priceGrid in fullBookViewController.PriceGrids)
                    {
                        if (priceGrid != null)
                        {
                            priceGrid.ClearPrices();
                        }
                    }
                }
                if (tradeTickerView != null)
                {
                    tradeTickerView.Reset();
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so callers cannot tell whether the clear
                // finished.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FullBookView.Clear() ", e);
            }
        }

        public void ReleaseResources()
        {
            // A new delegate for the same instance and method removes the existing subscription,
            // because delegate removal compares target and method. Without this, the static event
            // would keep this view alive.
            ESPMarketDataBookCollection.MarketBookUpdateAvailable -= new BrameVan.Common.Data.ESPMarketDataBookCollection.MarketBookUpdateEventHandler(OnMarketBookUpdateAvailable);
            if (tradeTickerView != null)
            {
                tradeTickerView.ReleaseResources();
            }
            foreach (FXPriceGrid priceGrid in fullBookViewController.PriceGrids)
            {
                if (priceGrid != null)
                {
                    // Each grid's mid-rate handler is detached before the grid releases its own
                    // resources.
                    priceGrid.MidRateOrderRequested -= new EventHandler<MidRateOrderRequestEventArgs>(OnMidRateOrderRequested);
                    priceGrid.ReleaseResources();
                }
            }
        }

        public FXIViews FXIView
        {
            // Identifies this view as the full-book view to code that handles IDealingViewBase
            // instances generally.
            get { return FXIViews.FULL_BOOK; }
        }

        /// <summary>
        /// Every non-null grid gets the same list of disabled pairs; a failure in one grid is
        /// logged and stops the loop for the grids after it.
        /// </summary>
        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
            try
            {
                if (fullBookViewController != null)
                {
                    foreach (FXPriceGrid priceGrid in fullBookViewController.PriceGrids)
                    {
                        if (priceGrid != null)
                        {
                            priceGrid.UpdateTradingState(DisabledCcyPairs);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FullBookView.UpdateTradingState", exp);
            }
        }

        public void EnablAdvancedTrading(bool Enable)
        {
        }

        public void ChangeCcyPair(string CcyPairName)
        {
            fullBookViewController.ChangeCcyPair(CcyPairName);
        }

        public void DisplayOrderSubmissionStatus(BrameVan.Common.OrderManagement.OrderUpdatedEventArgs OrderUpdatedEventArgsObj)
        {
        }

        /// <summary>
        /// Gathers the values of each grid's id dictionary, dropping the keys and skipping null
        /// dictionaries, with duplicates kept. For example, grid 1 {0:"a",1:"b"} and grid 2 null
        /// give ["a","b"].
        /// </summary>
        public List<string> GetViewIds()
        {
            List<string> viewIds = new List<string>();
            Dictionary<int, string> viewIdsDict;
            foreach (FXPriceGrid priceGrid in fullBookViewController.PriceGrids)
            {
                viewIdsDict = priceGrid.GetViewIds();
                if (null != viewIdsDict)
                {
                    viewIds.AddRange(viewIdsDict.Values);
                }
            }
            return viewIds;
        }

        public string GetCcyPair()
        {
            string ccyPair = string.Empty;
            // The break means only the first grid's combo text is returned; with no grids the
            // result stays string.Empty.
            foreach (FXPriceGrid priceGrid in fullBookViewController.PriceGrids)
            {
                ccyPair = priceGrid.CcyPairCombo.Text;
                break;
            }
            return ccyPair;
        }

        /// <summary>
        /// Applies to every grid in the list, including one removed from the screen.
        /// </summary>
        public void EnablMidOrderUI(bool Enable)
        {
            foreach (FXPriceGrid priceGrid in fullBookViewController.PriceGrids)
            {
                priceGrid.EnableMidOrderEntry(Enable);
            }
        }

        public void EnableAdditionalPriceDisplay(bool Enable)
        {
            foreach (FXPriceGrid priceGrid in fullBookViewController.PriceGrids)
            {
                priceGrid.EnableAdditionalPriceDisplay = Enable;
            }
        }

        /// <summary>
        /// Only the first grid's combo gets focus, because of the break.
        /// </summary>
        public void SetFocus()
        {
            foreach (FXPriceGrid priceGrid in fullBookViewController.PriceGrids)
            {
                priceGrid.CcyPairCombo.Focus();
                break;
            }
        }

        public void ApplyTearOffStateChange(bool TearOffState)
        {
            // The controller's PriceGrid receives the negated flag, so true here reaches the grid
            // as false.
            fullBookViewController.PriceGrid.ApplyTearOffStateChange(!TearOffState);
        }
        #endregion
        #endregion

        #region Private Methods
        private void Initialize()
        {
            // The controller receives this view, and its PriceGrids list decides how many grids
            // are added below.
            fullBookViewController = new FullBookViewController(this);

            midRateOrderRequestBuilder = new FXFullBookMidRateOrderRequestBuilder();
            quickOrderRequestBuilder = new FXFullBookQuickOrderRequestBuilder();

            // Column counter: grid i goes to column i of row 0, so two grids take columns 0 and 1.
            int priceGridWeightage = 0;
            // Add all available price grids to the full book view view
            foreach (FXPriceGrid priceGrid in fullBookViewController.PriceGrids)
            {
                Grid.SetRow(priceGrid, 0);
                Grid.SetColumn(priceGrid, priceGridWeightage);

                priceGrid.Margin = CONTENT_CONTROL_MARGIN;
                priceGrid.Margin = CONTENT_CONTROL_MARGIN;
                priceGridTickerContainer.Children.Add(priceGrid);
                priceGridWeightage++;
            }
            try
            {
                // Removing a handler that is not attached does nothing, and the finally block adds
                // it back. If this code runs again, each handler ends up attached once instead of
                // twice, and the adds still happen even if a removal throws.
                fullBookViewController.DealingViewConfigUpdated -= new DealingViewConfigUpdateEventHandler(OnDealingViewConfigUpdatedInFullBook);
                fullBookViewController.OrderSubmissionRequested -= new EventHandler<OrderSubmitRequestEventArgs>(OnOrderSubmissionRequested);

                foreach (FXPriceGrid priceGrid in fullBookViewController.PriceGrids)
                {
                    priceGrid.MidRateOrderRequested -= new EventHandler<MidRateOrderRequestEventArgs>(OnMidRateOrderRequested);
                    priceGrid.QuickOrderControlOrderRequested -= new EventHandler<QuickOrderRequestEventArgs>(OnQuickOrderControlOrderRequested);
                }
            }
            finally
            {
                fullBookViewController.DealingViewConfigUpdated += new DealingViewConfigUpdateEventHandler(OnDealingViewConfigUpdatedInFullBook);
                fullBookViewController.OrderSubmissionRequested += new EventHandler<OrderSubmitRequestEventArgs>(OnOrderSubmissionRequested);

                foreach (FXPriceGrid priceGrid in fullBookViewController.PriceGrids)
                {
                    priceGrid.MidRateOrderRequested += new EventHandler<MidRateOrderRequestEventArgs>(OnMidRateOrderRequested);
                    priceGrid.QuickOrderControlOrderRequested += new EventHandler<QuickOrderRequestEventArgs>(OnQuickOrderControlOrderRequested);
                }
            }

            // The ticker is placed in column 1, which the second grid also has;
            // InitializePostLogin settles which one stays.
            tradeTickerView = new TradeTickerView();
            Grid.SetRow(tradeTickerView, 0);
            Grid.SetColumn(tradeTickerView, 1);
            tradeTickerView.Margin = CONTENT_CONTROL_MARGIN;
            priceGridTickerContainer.Children.Add(tradeTickerView);
            try
            {
                // Same remove-then-add pattern as for the grids, so the ticker's config handler is
                // attached once.
                tradeTickerView.DealingViewConfigUpdated -= new DealingViewConfigUpdateEventHandler(OnDealingViewConfigUpdatedInTicker);
            }
            finally
            {
                tradeTickerView.DealingViewConfigUpdated += new DealingViewConfigUpdateEventHandler(OnDealingViewConfigUpdatedInTicker);
            }

            // Views-changed notices come only from the controller's PriceGrid property, not from
            // each grid in the list.
            fullBookViewController.PriceGrid.ViewsChanged += new EventHandler<ViewsChangedEventArgs>(OnViewsChanged);            
        }

        /// <summary>
        /// Get all providers list(Top to bottom) visible while creating subscribe price.
        /// Not consider whether provider is enabled or not.
        /// </summary>
        /// <returns></returns>      
        private List<string> GetProviderListForSubscription()
        {
            List<string> providersList = new List<string>();

            // If OptionsObj is not an Options instance, the as cast gives null and the loop
            // throws; the exception is caught below.
            Options iOptions = AppData.OptionsObj as Options;
            try
            {
                // Names keep the order of AvailableProviderOrganizarionList and are added whether
                // or not a provider is enabled.
                for (int iCntr = 0; iCntr < iOptions.FXIOptionsObj.AvailableProviderOrganizarionList.Count; iCntr++)
                {
                    providersList.Add(iOptions.FXIOptionsObj.AvailableProviderOrganizarionList[iCntr].ShortName);
                }
            }
            catch (Exception exe)
            {
                // The error is logged and the names gathered so far are still returned, so the
                // caller may get a partial or empty list.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FullBookView.GetProviderListForSubscription.", exe);
            }
            return providersList;
        }

        private bool ActiveOrderQueryInProgress()
        {
            // Don't submit any orders if active orders query is in progress(like when an acknowledgement dialog is showing).
            if (AppData.ActiveOrderQueryIsInProgress)
            {
                // The user sees an error message and true tells each order handler to drop the
                // request without raising anything.
                ownerWindow.DisplayMessage(MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ORDER_NOT_SUBMITTED"), MesssageDisplayTypes.ERROR);
                return true;
            }
            return false;
        }
        #endregion

        #region Event Handlers
        private void OnDealingViewConfigUpdatedInFullBook(object sender, DealingViewConfigUpdateEventArgs e)
        {
            // The update is forwarded before the ticker is synced, so outside listeners see it
            // even if the sync below fails.
            if (this.DealingViewConfigUpdated != null)
            {
                this.DealingViewConfigUpdated(this, e);
            }
            // Only the first update entry is checked. For example, [{DisplayedCcyPairTenor,
            // "EUR/USD"}] switches the ticker to EUR/USD, while the same change in a later entry
            // is ignored.
            if (e.DealingViewConfigUpdateList.Length > 0 && e.DealingViewConfigUpdateList[0].ModifiedProperty == DealingViewConfigProperties.DisplayedCcyPairTenor)
            {
                string ccyPair = e.DealingViewConfigUpdateList[0].CcyPair;
                if (tradeTickerView != null)
                {
                    tradeTickerView.ChangeCcyPair(ccyPair);
                }
                MessageLogger.Instance.LogMessage("Ccy pair in full book changed to " + ccyPair);
            }
        }
        private void OnDealingViewConfigUpdatedInPriceLadder(object sender, DealingViewConfigUpdateEventArgs e)
        {
            if (this.DealingViewConfigUpdated != null)
            {
                this.DealingViewConfigUpdated(this, e);
            }
            if (e.DealingViewConfigUpdateList.Length > 0 && e.DealingViewConfigUpdateList[0].ModifiedProperty == DealingViewConfigProperties.DisplayedCcyPairTenor)
            {
                string ccyPair = e.DealingViewConfigUpdateList[0].CcyPair;
                MessageLogger.Instance.LogMessage("Ccy pair in price ladder changed to " + ccyPair);
                fullBookViewController.ChangeCcyPair(ccyPair);
            }
        }
        private void OnDealingViewConfigUpdatedInTicker(object sender, DealingViewConfigUpdateEventArgs e)
        {
            // Ticker changes are only forwarded; they do not change the pair shown in the grids.
            if (this.DealingViewConfigUpdated != null)
            {
                this.DealingViewConfigUpdated(this, e);
            }
        }
        private void OnDealingViewConfigUpdatedInPricesView(object sender, DealingViewConfigUpdateEventArgs e)
        {
            if (this.DealingViewConfigUpdated != null)
            {
                this.DealingViewConfigUpdated(this, e);
            }
        }

        private void OnMarketBookUpdateAvailable(object sender, Dictionary<String, int> UpdatedViewIds)
        {
            // Check if this dealing view is interested in updates from the updated market book...
            string viewId = tradeTickerView.GetUID();
            // The event carries the ids of all updated books. Only the one matching the ticker's
            // UID matters here, and the dictionary values are ignored.
            if (!UpdatedViewIds.ContainsKey(viewId))
            {
                return;
            }
            // If no book exists for the id, nothing is sent to the ticker.
            MarketDataBook marketDataBook = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(viewId);
            if (null == marketDataBook)
            {
                return;
            }

            // Get the bid side details...
            decimal bestBid = 0;
            string bestBidBigFigure = "--";
            string bestBidProvider = "--";
            // The best bid is entry 0 of BidRates. When the side is empty or has no quote, it
            // stays at rate 0 with "--" text and provider.
            if (marketDataBook.BidRates.Count > 0)
            {
                DataSrcRate lBid = (DataSrcRate)marketDataBook.BidRates[0];
                if (lBid.FXQuoteObj != null)
                {
                    bestBid = lBid.FXQuoteObj.Rate;
                    // Both parts are joined as strings, so BigFigure "1.08" and Pips "45" display
                    // as "1.0845".
                    bestBidBigFigure = lBid.BigFigure + lBid.Pips;
                    bestBidProvider = lBid.ProviderName;
                }
            }

            // Get the offer side details...
            decimal bestOffer = 0;
            string bestOfferBigFigure = "--";
            string bestOfferProvider = "--";
            // The offer side follows the same rules as the bid side, using entry 0 of OfferRates.
            if (marketDataBook.OfferRates.Count > 0)
            {
                DataSrcRate lOffer = (DataSrcRate)marketDataBook.OfferRates[0];
                if (lOffer.FXQuoteObj != null)
                {
                    bestOffer = lOffer.FXQuoteObj.Rate;
                    bestOfferBigFigure = lOffer.BigFigure + lOffer.Pips;
                    bestOfferProvider = lOffer.ProviderName;
                }
            }

            // An update is skipped only when both rates are zero; a book with one side filled is
            // still sent, showing "--" on the empty side.
            if (bestOffer == 0 && bestBid == 0)
            {
                return;
            }
            // The timestamp is taken from the book, not from when this update is handled.
            MarketBestPriceData marketBestPriceDataObj = new MarketBestPriceData(marketDataBook.CcyPair, bestBid, bestBidBigFigure, bestBidProvider, bestOffer, bestOfferBigFigure, bestOfferProvider, marketDataBook.TimeStamp);

            if (this.tradeTickerView != null)
            {
                // To be able to match a view's market data book to a ticker, the ticker's UID is set to the view id
                // of the market data book as passed by the data source layer...
                this.tradeTickerView.AddMarketData(marketBestPriceDataObj);
            }
        }

        private void OnOrderSubmissionRequested(object sender, OrderSubmitRequestEventArgs e)
        {
            // Blocked requests are dropped here, after the message is shown, and the grid is not
            // told.
            if (ActiveOrderQueryInProgress())
            {
                return;
            }

            if (OrderSubmissionRequested != null)
            {
                // The original arguments are passed on unchanged, with this view as sender.
                OrderSubmissionRequested(this, e);
            }
        }

        private void OnMidRateOrderRequested(object sender, MidRateOrderRequestEventArgs e)
        {
            try
            {
                if (ActiveOrderQueryInProgress())
                {
                    return;
                }

                // The builder gets the sending grid as an FXPriceGrid, or null if the sender is
                // some other type.
                OrderRequest orderRequestObj = midRateOrderRequestBuilder.GetOrderRequest(sender as FXPriceGrid, e);
                if (OrderSubmissionRequested != null && orderRequestObj != null)
                {
                    OrderSubmissionRequested(this, new OrderSubmitRequestEventArgs() { OrderRequestObj = orderRequestObj });
                }
            }
            catch (Exception exp)
            {
                // Any exception is logged as FATAL and swallowed, so the grid that raised the
                // request sees no error.
                MessageLogger.Instance.LogException(MessageLogTypes.FATAL, "Exception in PrineLia.UI.FullBookView.OnMidRateOrderRequested", exp);
            }
        }

        private void OnQuickOrderControlOrderRequested(object sender, QuickOrderRequestEventArgs e)
        {
            try
            {
                if (ActiveOrderQueryInProgress())
                {
                    return;
                }

                // Same flow as the mid-rate path, using the quick-order builder.
                OrderRequest orderRequestObj = quickOrderRequestBuilder.GetOrderRequest(sender as FXPriceGrid, e);
                if (OrderSubmissionRequested != null && orderRequestObj != null)
                {
                    OrderSubmissionRequested(this, new OrderSubmitRequestEventArgs() { OrderRequestObj = orderRequestObj });
                }
            }
            catch (Exception exp)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.FATAL, "Exception in PrineLia.UI.FXBoardView.OnQuickOrderControlOrderRequested", exp);
            }
        }

        private void OnViewsChanged(object sender, ViewsChangedEventArgs e)
        {
            if (this.ViewsChanged != null)
            {
                // Raised again with this view as sender, so listeners see the full-book view
                // instead of the inner grid.
                this.ViewsChanged(this, e);
            }
        }
        #endregion
    }
}

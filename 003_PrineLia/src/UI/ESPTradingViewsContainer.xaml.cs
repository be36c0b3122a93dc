/*
 * Hosts six trading views (board, full book, ladder, prices, price grid and chart) inside one
 * titled panel and shows exactly one of them at a time through a sliding transition control,
 * switched by a toolbar in the panel's title bar. The constructor only builds the views;
 * InitializePostLogin must then run to subscribe to their events, after which order and trade
 * requests from the views pass permission and rapid-hit checks before being re-raised to the host
 * or sent on. The container also keeps the shared panel-link colour and spreads a linked currency
 * pair to the views other than the board. It collects and restores layout, and on tear-off
 * prepares the arguments the host uses to move the panel into a floating window, which
 * RestoreTearOffState replays after RestoreLayout has stored the saved layout.
 */
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RefData;
using BrameVan.Common.RFS;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BrameVan;

namespace PrineLia.UI
{
    public partial class ESPTradingViewsContainer : UserControl, IDealingViewBase
    {
        /// <summary>
        /// Minimum container size while docked; applied in the constructor, set to zero while the
        /// board is torn off, and re-applied when the board is attached again.
        /// </summary>
        private const double MIN_HEIGHT = 290;
        private const double MIN_WIDTH = 500;
        /// <summary>
        /// Extra pixels added to the detached board's grid size and minimum size to get the outer
        /// window size, e.g. a 640x300 grid becomes a 642x326 window.
        /// </summary>
        public const double NON_CLIENT_AREA_HEIGHT = 26;
        public const double NON_CLIENT_AREA_WIDTH = 2;

        /// <summary>
        /// Captions are loaded once in the constructor from display text and are later written to
        /// the panel title whenever the shown view changes.
        /// </summary>
        private readonly string BOARD_CAPTION;
        private readonly string FULL_BOOK_CAPTION;
        private readonly string LADDER_CAPTION;
        private readonly string PRICES_CAPTION;
        private readonly string PRICE_GRID_CAPTION;

        private readonly string CHART_CAPTION;


        /// <summary>
        /// Backing delegates for the custom event accessors at the end of the class; every raise
        /// checks them for null first.
        /// </summary>
        private DealingViewConfigUpdateEventHandler DealingViewConfigUpdatedEvent;
        private EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequestedEvent;
        private EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdatedEvent;
        private EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequestedEvent;
        private TearOffEventHandler TearOffButtonClickedEvent;

        private FXBoardView fxBoardView;
        private FXBoardToolbar fxBoardToolbar;
        private FXBoardMediator fxBoardMediator;
        private FullBookView fullBookView;
        private LadderView ladderView;
        private PricesView pricesView;

        private FXChartView chartView;
        private PriceGridView priceGridView;

        /// <summary>
        /// Points at DisplayOrderSubmissionStatus so that method can re-queue itself on the
        /// dispatcher; it is assigned only in InitializePostLogin.
        /// </summary>
        private OrderSubmissionStatusUIEventHandler showOrderSubmissionStatus;
        private ESPTradingViewsToolbar toolbar;
        /// <summary>
        /// Panel-link colour chosen in the toolbar or restored from layout; inbound and outbound
        /// currency-pair links are matched against it.
        /// </summary>
        private PanelLinks activePanelLink;
        /// <summary>
        /// Ids of the sub-views hosted by the board, full book and ladder; order status updates
        /// whose ViewId is not in this list are ignored, and OnViewsChanged keeps it current.
        /// </summary>
        private List<string> viewIds = new List<string>();
        /// <summary>
        /// Rank of each view used to pick the slide direction: moving to a higher rank slides
        /// right-to-left, otherwise left-to-right.
        /// </summary>
        private Dictionary<UserControl, int> transitionDictionary = new Dictionary<UserControl, int>();
        /// <summary>
        /// Layout last passed to RestoreLayout, kept so RestoreTearOffState can replay the floating
        /// state afterwards.
        /// </summary>
        private ESPTradingViewsContainerLayout layoutObj;
        /// <summary>
        /// Passed to PanelLinkHelper with every read and write of a link, so link entries are kept
        /// per trading window.
        /// </summary>
        public string FXTradingWindowId { get; set; }

        public ESPTradingViewsContainer()
        {
            // Must run first, because Initialize uses the panel and the transition control
            // declared in the markup.
            InitializeComponent();

            // Resolved here rather than as constants because the text comes from the display-text
            // lookup at runtime.
            BOARD_CAPTION = MessageDisplayUtils.Instance.GetDisplayText("BOARD_TEXT_PROPER_CASE");
            FULL_BOOK_CAPTION = MessageDisplayUtils.Instance.GetDisplayText("FULL_BOOK_TEXT_PROPER_CASE");
            LADDER_CAPTION = MessageDisplayUtils.Instance.GetDisplayText("LADDER_TEXT_PROPER_CASE");
            PRICES_CAPTION = MessageDisplayUtils.Instance.GetDisplayText("PRICES_TEXT_PROPER_CASE");
            PRICE_GRID_CAPTION = MessageDisplayUtils.Instance.GetDisplayText("PRICE_GRID_TEXT_PROPER_CASE");
            CHART_CAPTION = MessageDisplayUtils.Instance.GetDisplayText("CHART_TEXT_PROPER_CASE");
            MinHeight = MIN_HEIGHT;
            MinWidth = MIN_WIDTH;

            // Creates the views only; no view events are wired until InitializePostLogin.
            Initialize();

            // The container starts docked; ApplyTheme, GetLayoutDetails, ReleaseResources and the
            // tear-off handler all branch on this flag.
            Attached = true;
        }

        /// <summary>
        /// Builds the title-bar toolbar and all six views and makes the board the initially shown
        /// view, selected in the toolbar to match.
        /// </summary>
        private void Initialize()
        {
            toolbar = new ESPTradingViewsToolbar();

            // The main toolbar goes into the title bar immediately; the board toolbar created
            // below is added only when the board is torn off.
            fxiPanel.AddAdditionalTitlebarContent(toolbar);

            fxBoardView = new FXBoardView();
            viewTransition.Content = fxBoardView;
            fxiPanel.Tag = BOARD_CAPTION;
            toolbar.SelectView(FXIViews.FXBoard);
            fxBoardToolbar = new FXBoardToolbar();

            fullBookView = new FullBookView();

            ladderView = new LadderView();

            pricesView = new PricesView();

            chartView = new FXChartView();

            priceGridView = new PriceGridView();
        }

        /// <summary>
        /// Wires toolbar and view events, builds the view-id list and the slide ranking, and hooks
        /// the tear-off button. Everything runs inside one try block, so an exception part way
        /// through is logged and every later step is skipped, for example leaving
        /// transitionDictionary empty so SetSlideDirection never changes direction.
        /// </summary>
        public void InitializePostLogin(Control OwnerWindow)
        {
            try
            {
                toolbar.InitializePostLogin();
                // View switching and panel-link colour changes from the toolbar drive
                // OnTradingViewToggled and OnPanelLinkSelectionToggled.
                toolbar.TradingViewToggled += OnTradingViewToggled;
                toolbar.PanelLinkChanged += OnPanelLinkSelectionToggled;

                //TearOff
                fxiPanel.TearOffButtonVisibility = AppData.UserPermissionsObj.AllowDetachablePanels ? Visibility.Visible : Visibility.Collapsed;

                // The board is the only view whose currency-pair link and RFS events are handled
                // here; the full book and ladder forward config and order requests only.
                fxBoardView.DealingViewConfigUpdated += OnDealingViewConfigUpdated;
                fxBoardView.OrderSubmissionRequested += OnOrderSubmissionRequested;
                fxBoardView.CcyPairLinkUpdated += OnFXBoardViewCcyPairLinkUpdated;
                fxBoardView.RFSTradeRequestUpdated += OnRFSRequestUpdated;
                fxBoardView.RFSTradeRequested += OnRFSTradeRequested;
                fxBoardView.InitializePostLogin(fxiPanel);
                // ViewsChanged is hooked after each view's own initialisation; the id list is then
                // rebuilt from GetViewIds below, so ids that exist at this point are still
                // captured.
                fxBoardView.ViewsChanged += OnViewsChanged;

                fullBookView.DealingViewConfigUpdated += OnDealingViewConfigUpdated;
                fullBookView.OrderSubmissionRequested += OnOrderSubmissionRequested;
                fullBookView.InitializePostLogin(fxiPanel);
                fullBookView.ViewsChanged += OnViewsChanged;

                ladderView.DealingViewConfigUpdated += OnDealingViewConfigUpdated;
                ladderView.OrderSubmissionRequested += OnOrderSubmissionRequested;
                ladderView.InitializePostLogin(fxiPanel);
                ladderView.ViewsChanged += OnViewsChanged;

                // The prices and chart views only report config updates, and the price grid has no
                // events wired at all.
                pricesView.DealingViewConfigUpdated += OnDealingViewConfigUpdated;
                pricesView.InitializePostLogin(fxiPanel);

                chartView.DealingViewConfigUpdated += OnDealingViewConfigUpdated;
                chartView.InitializePostLogin(fxiPanel);

                priceGridView.InitializePostLogin(fxiPanel);

                // Rebuilt from scratch so a repeated call does not leave duplicate ids; only these
                // three views can own ids that receive order status.
                viewIds.Clear();
                viewIds.AddRange(fxBoardView.GetViewIds());
                viewIds.AddRange(fullBookView.GetViewIds());
                viewIds.AddRange(ladderView.GetViewIds());

                transitionDictionary.Clear();
                // Ranks 1 to 6 give the slide order; a switch from board (1) to ladder (3) slides
                // right-to-left.
                transitionDictionary[fxBoardView] = 1;
                transitionDictionary[fullBookView] = 2;
                transitionDictionary[ladderView] = 3;
                transitionDictionary[pricesView] = 4;
                transitionDictionary[priceGridView] = 5;
                transitionDictionary[chartView] = 6;

                showOrderSubmissionStatus = DisplayOrderSubmissionStatus;

                this.fxiPanel.TearOffButtonClicked += OnTearOffButtonClicked;
            }
            catch (Exception exObj)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at ESPTradingViewsContainer.InitializePostLogin: ", exObj);
            }
        }

        /// <summary>
        /// Temporarily takes the toolbars out of the title bar, themes the panel and each view,
        /// then puts them back in finally so they return even if theming throws. The board toolbar
        /// sits in the title bar only when the container is detached and showing the board, so both
        /// its removal and its re-adding test that same condition, captured once before the try.
        /// </summary>
        public void ApplyTheme()
        {
            var currentViewType = GetActiveView();
            try
            {
                if (!Attached && currentViewType == FXIViews.FXBoard)
                {
                    //remove FX Board toolbar
                    fxiPanel.RemoveAdditionalTitlebarContent(fxBoardToolbar);
                }
                fxiPanel.RemoveAdditionalTitlebarContent(toolbar);

                fxiPanel.ApplyTheme();
                toolbar.ApplyTheme();
                // Reapplies the current link colour, since the toolbar's theme pass would
                // otherwise leave its default colouring.
                toolbar.SetPanelLinkColor(activePanelLink);

                fxBoardToolbar.ApplyTheme();
                fxBoardView.ApplyTheme();
                fullBookView.ApplyTheme();
                ladderView.ApplyTheme();
                pricesView.ApplyTheme();
                chartView.ApplyTheme();
            }
            finally
            {
                // The main toolbar is added before the board toolbar, the same order
                // InitializeDetachableFXBoard produces.
                fxiPanel.AddAdditionalTitlebarContent(toolbar);
                if (!Attached && currentViewType == FXIViews.FXBoard)
                {
                    //add FX BOARD toolbar
                    fxiPanel.AddAdditionalTitlebarContent(fxBoardToolbar);
                }
            }
        }

        /// <summary>
        /// Fans the settings change out to every view except the price grid;
        /// HandleNumberFormattingChange below follows the same pattern.
        /// </summary>
        public void ApplySettings()
        {
            fxBoardView.ApplySettings();
            fullBookView.ApplySettings();
            ladderView.ApplySettings();
            pricesView.ApplySettings();
            chartView.ApplySettings();
        }

        public void HandleNumberFormattingChange()
        {
            fxBoardView.HandleNumberFormattingChange();
            fullBookView.HandleNumberFormattingChange();
            ladderView.HandleNumberFormattingChange();
            pricesView.HandleNumberFormattingChange();
            chartView.HandleNumberFormattingChange();
        }

        /// <summary>
        /// Only the four views that show provider-dependent prices are told; prices and price grid
        /// are left out.
        /// </summary>
        public void HandlePreferredProviderChange()
        {
            fxBoardView.HandlePreferredProviderChange();
            fullBookView.HandlePreferredProviderChange();
            ladderView.HandlePreferredProviderChange();
            chartView.HandlePreferredProviderChange();
        }

        #region IDealingView methods
        /// <summary>
        /// Turns an order update into a status message on the panel. Updates with no args, no view
        /// id or no order are dropped, as are updates for views not hosted here.
        /// </summary>
        public void DisplayOrderSubmissionStatus(OrderUpdatedEventArgs OrderUpdatedEventArgsObj)
        {
            if (OrderUpdatedEventArgsObj == null || string.IsNullOrEmpty(OrderUpdatedEventArgsObj.ViewId) || OrderUpdatedEventArgsObj.OrderObj == null)
                return;

            if (!viewIds.Contains(OrderUpdatedEventArgsObj.ViewId))
                return;

            // When called off the UI thread the same args are queued through
            // showOrderSubmissionStatus and this call returns, so the message is always shown from
            // the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(showOrderSubmissionStatus, OrderUpdatedEventArgsObj);
                return;
            }

            try
            {
                // FILL shows the success text with the order id, CANCEL shows the failure text in
                // error colour; any other trading event displays an empty string in success
                // colour.
                string statusText = string.Empty;
                MesssageDisplayTypes statusType = MesssageDisplayTypes.TextSuccessColor;
                if (OrderUpdatedEventArgsObj.OrderObj.TradingEvent == TradingEvents.FILL)
                {
                    statusText = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ESP_ORDER_SUBMIT_SUCCESS", OrderUpdatedEventArgsObj.OrderObj.OrderId);
                }
                else if (OrderUpdatedEventArgsObj.OrderObj.TradingEvent == TradingEvents.CANCEL)
                {
                    statusText = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ESP_ORDER_SUBMIT_FAILED", OrderUpdatedEventArgsObj.OrderObj.OrderId);
                    statusType = MesssageDisplayTypes.TextErrorColor;
                }

                fxiPanel.DisplayMessage(statusText, statusType);
            }
            catch (Exception exObj)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXBoardView.ShowOrderSubmissionResponse ", exObj);
            }
        }

        /// <summary>
        /// Gathers the layout of five views (the price grid contributes none), the shown view, the
        /// link colour and the current size, truncated to whole pixels, e.g. 812.6 becomes 812.
        /// </summary>
        public ESPTradingViewsContainerLayout GetLayoutDetails()
        {
            ESPTradingViewsContainerLayout EspTradingViewsContainerLayoutObj = new ESPTradingViewsContainerLayout();
            EspTradingViewsContainerLayoutObj.FXBoardLayoutObj = fxBoardView.GetLayoutDetails();
            EspTradingViewsContainerLayoutObj.FullBookLayoutObj = fullBookView.GetLayoutDetails();
            EspTradingViewsContainerLayoutObj.LadderLayoutObj = ladderView.GetLayoutDetails();
            EspTradingViewsContainerLayoutObj.FXChartLayoutObj = chartView.GetLayoutDetails();
            EspTradingViewsContainerLayoutObj.PricesViewLayoutObj = pricesView.GetLayoutDetails();

            EspTradingViewsContainerLayoutObj.ActiveView = GetActiveView();
            EspTradingViewsContainerLayoutObj.PanelLink = activePanelLink;
            EspTradingViewsContainerLayoutObj.Size = new ViewSize((int)ActualWidth, (int)ActualHeight);

            // When detached the layout is marked floating; window state and position are saved
            // only if the direct parent is a Window, otherwise Floating is set with no location.
            if (!Attached)
            {
                EspTradingViewsContainerLayoutObj.Floating = true;
                Window windowObj = Parent as Window;
                if (windowObj != null)
                {
                    EspTradingViewsContainerLayoutObj.WindowState = windowObj.WindowState.ToString();
                    EspTradingViewsContainerLayoutObj.Location = new ViewLocation((int)windowObj.Left, (int)windowObj.Top);
                }
            }

            return EspTradingViewsContainerLayoutObj;
        }

        public void CreateDefaultLayout()
        {
        }

        /// <summary>
        /// Off the UI thread the call is re-queued asynchronously, so the caller returns before any
        /// prices are cleared.
        /// </summary>
        public void ClearPrices()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new ClearUIEventHandler(ClearPrices));
                return;
            }
            fxBoardView.ClearPrices();
            fullBookView.ClearPrices();
            ladderView.ClearPrices();
            pricesView.ClearPrices();
            chartView.ClearPrices();
        }

        /// <summary>
        /// Unsubscribes this container from the view events it handles, lets every view release its
        /// own resources and, when detached, closes the floating parent window. Like ClearPrices it
        /// runs on the UI thread, re-queuing itself if needed.
        /// </summary>
        public void ReleaseResources()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new ClearUIEventHandler(ReleaseResources));
                return;
            }
            if (fxBoardView != null)
            {
                fxBoardView.DealingViewConfigUpdated -= OnDealingViewConfigUpdated;
                fxBoardView.OrderSubmissionRequested -= OnOrderSubmissionRequested;
                fxBoardView.CcyPairLinkUpdated -= OnFXBoardViewCcyPairLinkUpdated;
                fxBoardView.RFSTradeRequestUpdated -= OnRFSRequestUpdated;
                fxBoardView.RFSTradeRequested -= OnRFSTradeRequested;
            }

            if (fullBookView != null)
            {
                fullBookView.DealingViewConfigUpdated -= OnDealingViewConfigUpdated;
                fullBookView.OrderSubmissionRequested -= OnOrderSubmissionRequested;
            }

            if (ladderView != null)
            {
                ladderView.DealingViewConfigUpdated -= OnDealingViewConfigUpdated;
                ladderView.OrderSubmissionRequested -= OnOrderSubmissionRequested;
            }

            if (chartView != null)
            {
                chartView.DealingViewConfigUpdated -= OnDealingViewConfigUpdated;
            }

            fxBoardView.ReleaseResources();
            fullBookView.ReleaseResources();
            ladderView.ReleaseResources();
            pricesView.ReleaseResources();
            chartView.ReleaseResources();

            // Only a detached container owns its parent window; a docked one leaves its host
            // alone.
            if (!Attached)
            {
                Window windowObj = Parent as Window;
                if (windowObj != null)
                {
                    windowObj.Close();
                }
            }
        }

        /// <summary>
        /// Stores the layout for RestoreTearOffState, restores each view, selects the saved view
        /// and link colour, then shows the view.
        /// </summary>
        public void RestoreLayout(ESPTradingViewsContainerLayout LayoutObj)
        {
            layoutObj = LayoutObj;

            // && binds tighter than ||, so each unbracketed pair reads as "module hidden and it
            // was the saved view". A saved RFS view, or a hidden module view, falls back to the
            // board and clears Floating, e.g. a saved Ladder with the ladder module hidden
            // restores as a docked board.
            if ((layoutObj.ActiveView == FXIViews.OptionRFS || layoutObj.ActiveView == FXIViews.RFSRejectionStatistics) ||
                 (AppData.UserPermissionsObj.HideFullBookModule && layoutObj.ActiveView == FXIViews.FullBook) ||
                 (AppData.UserPermissionsObj.HideLadderModule && layoutObj.ActiveView == FXIViews.Ladder) ||
                AppData.UserPermissionsObj.HideWatchlistModule && layoutObj.ActiveView == FXIViews.Prices ||
                AppData.UserPermissionsObj.HideChartsModule && layoutObj.ActiveView == FXIViews.Charts)
            {
                layoutObj.ActiveView = FXIViews.FXBoard;
                layoutObj.Floating = false;
            }

            fxBoardView.RestoreLayout(layoutObj.FXBoardLayoutObj);
            fullBookView.RestoreLayout(layoutObj.FullBookLayoutObj);
            ladderView.RestoreLayout(layoutObj.LadderLayoutObj);
            chartView.RestoreLayout(layoutObj.FXChartLayoutObj);
            pricesView.RestoreLayout(layoutObj.PricesViewLayoutObj);

            toolbar.SelectView(layoutObj.ActiveView);
            // A saved NONE link leaves the current activePanelLink and toolbar colour unchanged.
            if (layoutObj.PanelLink != PanelLinks.NONE)
            {
                toolbar.SetPanelLinkColor(layoutObj.PanelLink);
                activePanelLink = layoutObj.PanelLink;
            }

            // Calling the toggle handler directly sets the slide direction, transition content and
            // panel title for the restored view.
            OnTradingViewToggled(this, layoutObj.ActiveView);
        }

        /// <summary>
        /// Replays a saved floating state; it relies on layoutObj stored by RestoreLayout and does
        /// nothing if there is none or the saved layout was docked.
        /// </summary>
        public void RestoreTearOffState()
        {
            if (layoutObj == null)
                return;

            if (!layoutObj.Floating)
                return;

            fxiPanel.SetTearOffButtonState(false);

            if (TearOffButtonClickedEvent != null)
            {
                // IsRestoreLayout is true so no screen position is computed; the saved size and
                // position below replace what GetTearOffEventArgs set.
                var EventArgs = GetTearOffEventArgs(layoutObj.ActiveView, true);
                EventArgs.WindowSize = new Size(layoutObj.Size.Width, layoutObj.Size.Height);
                EventArgs.Location = new Point(layoutObj.Location.X, layoutObj.Location.Y);

                WindowState detachWindowState = WindowState.Normal;
                // The saved window state is parsed case-insensitively; an empty or unparsable
                // value leaves DetachWindowState as the args created it.
                if (!string.IsNullOrEmpty(layoutObj.WindowState) &&
                    Enum.TryParse(layoutObj.WindowState, true, out detachWindowState))
                {
                    EventArgs.DetachWindowState = detachWindowState;
                }
                EventArgs.FXIPanelObj = fxiPanel;
                EventArgs.FXIView = layoutObj.ActiveView;
                TearOffButtonClickedEvent(this, EventArgs);
            }

            //apply topmost
            if (layoutObj.TopMost)
            {
                fxiPanel.SetTopMostButtonState(true);
            }

            if (FXIView == FXIViews.Ladder)
            {
                ladderView.ApplyTearOffStateChange(false);
            }
            else if (FXIView == FXIViews.FullBook)
            {
                fullBookView.ApplyTearOffStateChange(false);
            }
        }

        /// <summary>
        /// The disabled currency pairs go to the four views that can trade or chart a pair.
        /// </summary>
        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
            fxBoardView.UpdateTradingState(DisabledCcyPairs);
            fullBookView.UpdateTradingState(DisabledCcyPairs);
            ladderView.UpdateTradingState(DisabledCcyPairs);
            chartView.UpdateTradingState(DisabledCcyPairs);
        }
        #endregion

        #region IDealingViewBase implementation
        /// <summary>
        /// The container reports None for itself; GetActiveView gives the view actually shown.
        /// </summary>
        public FXIViews FXIView
        {
            get
            {
                return FXIViews.None;
            }
        }

        /// <summary>
        /// Set true by the constructor; changed only through this setter.
        /// </summary>
        public bool Attached { get; set; }

        /// <summary>
        /// Mid-order UI exists only on the board and full book, so only those two are switched.
        /// </summary>
        public void EnablAdvancedTrading(bool Enable)
        {
            fxBoardView.EnablMidOrderUI(Enable);
            fullBookView.EnablMidOrderUI(Enable);
        }

        /// <summary>
        /// Applies a pair published by another panel. It is ignored when no link colour is active
        /// or the colours differ, and also when the board is shown, since the board handles linked
        /// pairs on its own.
        /// </summary>
        public void HandleCcyPairLinkUpdated(CcyPairLinkEventArgs e)
        {
            if (activePanelLink == PanelLinks.NONE) return;

            if (e.PanelLink != activePanelLink) return;

            var activeView = GetActiveView();

            //For Fx Board View no need to change currency pair (Fx board will change currency pair internally)
            if (activeView == FXIViews.FXBoard) return;

            ChangeCcyPair(e.CcyPairName);
        }
        #endregion

        #region SetFocus
        /// <summary>
        /// Skipped while a layout is being restored; only the full book, ladder, chart and board
        /// take focus, so prices and price grid do nothing.
        /// </summary>
        public void SetFocus()
        {
            if (AppData.RestoringLayout)
                return;
            if (viewTransition.Content != null)
            {
                //Only for user control types
                if (viewTransition.Content == fullBookView)
                {
                    fullBookView.SetFocus();
                }
                else if (viewTransition.Content == ladderView)
                {
                    ladderView.SetFocus();
                }
                else if (viewTransition.Content == chartView)
                {
                    chartView.SetFocus();
                }
                else if (viewTransition.Content == fxBoardView)
                {
                    fxBoardView.SetFocus();
                }
            }
        }
        #endregion

        #region TEAR OFF
        /// <summary>
        /// Moves the board into a new detachable window. The toolbar shrinks to its panel-link
        /// part, the board toolbar joins the title bar, and the board is detached, returning its
        /// grid size and whether its header ribbon shows. A mediator then ties board toolbar, board
        /// and window together, and the window sizes are written into the args.
        /// </summary>
        private void InitializeDetachableFXBoard(TearOffEventArgs EventArgs)
        {
            toolbar.ChangedState(FXTradingViewToolbarState.OnlyPanelLink);

            fxiPanel.AddAdditionalTitlebarContent(fxBoardToolbar);

            bool IsHeaderRibbonVisible;
            //Add FX Borad Toolbar and Detach FXBoard
            Size GridSize = fxBoardView.Detach(out IsHeaderRibbonVisible);

            //Adding Width to accommodate one pixel border
            GridSize.Width += NON_CLIENT_AREA_WIDTH;
            // With the constants, a 640x300 grid yields a 642x326 window size.
            GridSize.Height += NON_CLIENT_AREA_HEIGHT;

            FXIDetachableWindow WindowObj = new FXIDetachableWindow();
            fxBoardMediator = new FXBoardMediator(fxBoardToolbar, fxBoardView, WindowObj, GridSize, EventArgs.Location, IsHeaderRibbonVisible);
            fxBoardToolbar.FXBoardMediator = fxBoardMediator;
            // Board toolbar and board share the same mediator instance so both act on the one
            // detached window.
            fxBoardView.FXBoardMediator = fxBoardMediator;

            //get minimum size
            Size MinSize = fxBoardMediator.GetFXBoardMinSize();

            //Set Minimum size to zero. On tear-off window minimum size is set from FXBoardMediator. We should not give minimum size for current container.
            this.MinHeight = 0;
            // The container's own minimum is cleared because the detached window enforces the
            // board's minimum through the mediator instead.
            this.MinWidth = 0;

            EventArgs.Window = WindowObj;

            //Adding one pixel border
            EventArgs.MinWidth = MinSize.Width + NON_CLIENT_AREA_WIDTH;
            // Minimum window size is the mediator's board minimum plus the same border and title
            // allowance used for the grid size.
            EventArgs.MinHeight = MinSize.Height + NON_CLIENT_AREA_HEIGHT;

            EventArgs.WindowSize = new Size(GridSize.Width, GridSize.Height);
            // The window may grow up to the full virtual screen, which spans all monitors.
            EventArgs.MaxHeight = SystemParameters.VirtualScreenHeight;
            EventArgs.MaxWidth = SystemParameters.VirtualScreenWidth;
        }

        /// <summary>
        /// Builds the tear-off args for the given view. The board goes through
        /// InitializeDetachableFXBoard; every other view keeps its current size, raised to at least
        /// 530x310 and marked maximizable, e.g. 480x350 becomes 530x350. Unless restoring a layout,
        /// the window is placed 16 pixels right and below the container's top-left screen point.
        /// </summary>
        private TearOffEventArgs GetTearOffEventArgs(FXIViews FXIView, bool IsRestoreLayout = false)
        {
            var EventArgs = new TearOffEventArgs();
            EventArgs.TearOffState = true;

            if (FXIView == FXIViews.FXBoard)
            {
                InitializeDetachableFXBoard(EventArgs);
            }
            else
            {
                // Without the board the toolbar drops the board button, since the board cannot be
                // switched into a detached non-board window.
                toolbar.ChangedState(FXTradingViewToolbarState.WithoutFXBoard);

                Size CurrentSize = new Size(ActualWidth, ActualHeight);
                if (CurrentSize.Width < 530)
                    CurrentSize.Width = 530;
                if (CurrentSize.Height < 310)
                    CurrentSize.Height = 310;

                EventArgs.WindowSize = CurrentSize;

                EventArgs.MinHeight = 310;
                EventArgs.MinWidth = 530;
                EventArgs.AllowWindowMaximizable = true;
            }

            if (!IsRestoreLayout)
            {
                EventArgs.Location = this.PointToScreen(new Point(0, 0));
                EventArgs.Location = new Point(EventArgs.Location.X + 16, EventArgs.Location.Y + 16);
            }

            return EventArgs;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Handles both detach (TearOffState true) and attach. An attach request while already
        /// docked is ignored. Detach builds full args through GetTearOffEventArgs; attach reverses
        /// the board detach if the board is shown and restores the full toolbar. The host is then
        /// told which view moved, and the ladder or full book is told of the new state.
        /// </summary>
        private void OnTearOffButtonClicked(object sender, PanelButtonClickedEventArgs e)
        {
            if (Attached && e.TearOffState == false)
                return;

            // These plain args are what the host receives on attach; on detach they are replaced
            // by the fully built ones.
            var EventArgs = new TearOffEventArgs();
            EventArgs.TearOffState = e.TearOffState;

            FXIViews CurrentView = GetActiveView();
            if (e.TearOffState)
            {
                EventArgs = GetTearOffEventArgs(CurrentView);
                MessageLogger.Instance.LogMessage("Detaching FXTradingViewsContainer: " + CurrentView.ToString());
            }
            else
            {
                MessageLogger.Instance.LogMessage("Attaching FXTradingViewsContainer: " + CurrentView.ToString());
                if (CurrentView == FXIViews.FXBoard)
                {
                    //Remove FX Board toolbar
                    fxiPanel.RemoveAdditionalTitlebarContent(fxBoardToolbar);
                    // The board toolbar leaves the title bar before the board reattaches, undoing
                    // InitializeDetachableFXBoard in reverse order.
                    fxBoardView.Attach();

                    //Set Default size and minimun height and minimum with
                    MinHeight = MIN_HEIGHT;
                    MinWidth = MIN_WIDTH;
                    // NaN returns height and width to automatic sizing after the fixed size used
                    // while detached.
                    Height = Double.NaN;
                    Width = Double.NaN;
                }
                toolbar.ChangedState(FXTradingViewToolbarState.FullView);
            }

            if (TearOffButtonClickedEvent != null)
            {
                EventArgs.FXIView = CurrentView;
                TearOffButtonClickedEvent(this, EventArgs);
            }

            if (CurrentView == FXIViews.Ladder)
            {
                ladderView.ApplyTearOffStateChange(e.TearOffState);
            }
            else if (CurrentView == FXIViews.FullBook)
            {
                fullBookView.ApplyTearOffStateChange(e.TearOffState);
            }
        }

        /// <summary>
        /// Slide direction is set before the content changes, because SetSlideDirection compares
        /// against the view still shown. A view with no case here, such as an RFS view, leaves
        /// content and title unchanged.
        /// </summary>
        private void OnTradingViewToggled(object sender, FXIViews CurrentView)
        {
            SetSlideDirection(CurrentView);
            switch (CurrentView)
            {
                case FXIViews.FXBoard:
                    viewTransition.Content = fxBoardView;
                    fxiPanel.Title = BOARD_CAPTION;
                    break;
                case FXIViews.FullBook:
                    viewTransition.Content = fullBookView;
                    fxiPanel.Title = FULL_BOOK_CAPTION;
                    break;
                case FXIViews.Ladder:
                    viewTransition.Content = ladderView;
                    fxiPanel.Title = LADDER_CAPTION;
                    break;
                case FXIViews.Prices:
                    viewTransition.Content = pricesView;
                    fxiPanel.Title = PRICES_CAPTION;
                    break;
                case FXIViews.PriceGrid:
                    viewTransition.Content = priceGridView;
                    fxiPanel.Title = PRICE_GRID_CAPTION;
                    break;
                case FXIViews.Charts:
                    viewTransition.Content = chartView;
                    fxiPanel.Title = CHART_CAPTION;
                    break;

            }
        }

        /// <summary>
        /// Forwards every config update to the host first, then publishes pair changes to the panel
        /// link. Only changes from the shown view, not excluded from linking, count; a pair change
        /// on the board is also pushed to the full book, ladder and chart.
        /// </summary>
        private void OnDealingViewConfigUpdated(object sender, DealingViewConfigUpdateEventArgs e)
        {
            if (DealingViewConfigUpdatedEvent != null)
            {
                DealingViewConfigUpdatedEvent(this, e);
            }
            var activeView = GetActiveView();
            foreach (DealingViewConfigUpdateInfo updateInfo in e.DealingViewConfigUpdateList)
            {
                if (!updateInfo.ExcludeFromPanelLinking &&
                    updateInfo.ModifiedProperty == DealingViewConfigProperties.CcyPair
                    && updateInfo.FXIView == activeView)
                {
                    PanelLinkHelper.UpdateLink(activePanelLink, updateInfo.CcyPair, FXTradingWindowId);

                    if (updateInfo.FXIView == FXIViews.FXBoard)
                    {
                        ChangeCcyPair(updateInfo.CcyPair);
                    }
                }
            }
        }

        /// <summary>
        /// Requests are forwarded only when trading is enabled and rapid-hit protection allows the
        /// pair; otherwise an error is shown on the panel and nothing is raised.
        /// </summary>
        private void OnOrderSubmissionRequested(object sender, OrderSubmitRequestEventArgs e)
        {
            if (!AppData.IsTradingEnabled)
            {
                string ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_NO_TRADING_CREDENTIAL_ERR");
                fxiPanel.DisplayMessage(ErrorMessage, MesssageDisplayTypes.TextErrorColor);
                return;
            }

            //Check Rapid Hit Protection
            if (!RapidHitProtector.Instance.IsTradingEnabled(e.OrderRequestObj.CcyPair))
            {
                string ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_RAPID_HIT_PROTECTION_DISABLE_TRADING", e.OrderRequestObj.CcyPair);
                fxiPanel.DisplayMessage(ErrorMessage, MesssageDisplayTypes.TextErrorColor);
                return;
            }

            if (OrderSubmissionRequestedEvent != null)
            {
                OrderSubmissionRequestedEvent(this, e);
            }
        }

        /// <summary>
        /// Stores the chosen colour and looks up the pair already linked under it for this window.
        /// If none is linked yet, the shown view's pair seeds the link and nothing else changes.
        /// Otherwise the shown view's current pair is saved to the options, and the linked pair is
        /// applied to every view except the board.
        /// </summary>
        private void OnPanelLinkSelectionToggled(object sender, PanelLinks PanelLinkColor)
        {
            activePanelLink = PanelLinkColor;
            string CcyPair = PanelLinkHelper.GetPanelLinkCcyPair(activePanelLink, FXTradingWindowId);
            if (string.IsNullOrEmpty(CcyPair))
            {
                string ActiveCcyPair = GetActiveCcyPair();
                if (!string.IsNullOrEmpty(ActiveCcyPair))
                {
                    PanelLinkHelper.UpdateLink(activePanelLink, ActiveCcyPair, FXTradingWindowId);
                }
                return;
            }

            SetActiveCcyPairInOptions(GetActiveCcyPair());

            //Don't apply panel link to Fx Board
            if (GetActiveView() == FXIViews.FXBoard)
                return;

            ChangeCcyPair(CcyPair);
        }

        /// <summary>
        /// Only link changes from the view currently shown are published; the pair is then spread
        /// to the full book, ladder and chart.
        /// </summary>
        private void OnFXBoardViewCcyPairLinkUpdated(object sender, CcyPairLinkEventArgs e)
        {
            //CcyPairLink is updated by FX BoardView . Object sender is here FX BoardView. We should not allow FX BoardView to update link information with other dealing views.
            //It is for current FX Board view only.
            if (GetActiveView() != e.FXIView)
                return;

            PanelLinkHelper.UpdateLink(activePanelLink, e.CcyPairName, FXTradingWindowId);

            ChangeCcyPair(e.CcyPairName);
        }

        /// <summary>
        /// Closed removes the old ids, Replaced removes old and adds new, Opened adds new.
        /// List.Remove drops only the first match, so an id added twice stays once after one
        /// removal.
        /// </summary>
        private void OnViewsChanged(object sender, ViewsChangedEventArgs e)
        {
            if (e.EventType == ViewsChangedEventType.Closed || e.EventType == ViewsChangedEventType.Replaced)
            {
                foreach (string id in e.OldViewIds)
                {
                    viewIds.Remove(id);
                }
            }
            if (e.EventType == ViewsChangedEventType.Replaced)
            {
                viewIds.AddRange(e.NewViewIds);
            }
            else if (e.EventType == ViewsChangedEventType.Opened)
            {
                viewIds.AddRange(e.NewViewIds);
            }
        }

        /// <summary>
        /// Turns an RFS request state into a panel message; turbo requests use their own text ids.
        /// A price rejection carries no transaction id, and any other state shows an empty string
        /// in success colour.
        /// </summary>
        private void OnRFSRequestUpdated(object sender, RFSRequestUpdateEventArgs e)
        {
            if (e == null || e.RFSRequestObj == null)
                return;

            try
            {
                string statusText = string.Empty;
                MesssageDisplayTypes statusType = MesssageDisplayTypes.TextSuccessColor;
                if (e.RFSRequestObj.RequestState == RFSRequestStates.REQUEST_SENDING_SUCCEEDED)
                {
                    string statusId = (e.RFSRequestObj.TurboMode) ? "ID_STATUS_RFS_TURBO_TRADE_REQUEST_SUBMIT_SUCCESS" : "ID_STATUS_RFS_TRADE_REQUEST_SUBMIT_SUCCESS";
                    statusText = MessageDisplayUtils.Instance.GetDisplayText(statusId, e.RFSRequestObj.TransactionId);
                }
                else if (e.RFSRequestObj.RequestState == RFSRequestStates.REQUEST_SENDING_FAILED)
                {
                    string statusId = (e.RFSRequestObj.TurboMode) ? "ID_STATUS_RFS_TURBO_TRADE_REQUEST_SUBMIT_FAILED" : "ID_STATUS_RFS_TRADE_REQUEST_SUBMIT_FAILED";
                    statusText = MessageDisplayUtils.Instance.GetDisplayText(statusId, e.RFSRequestObj.TransactionId);
                    statusType = MesssageDisplayTypes.TextErrorColor;
                }
                else if (e.RFSRequestObj.RequestState == RFSRequestStates.PRICE_REJECTED)
                {
                    statusText = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_RFS_PRICE_REQUEST_FAILED");
                    statusType = MesssageDisplayTypes.TextErrorColor;
                }

                fxiPanel.DisplayMessage(statusText, statusType);
            }
            catch (Exception exObj)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXBoardView.ShowOrderSubmissionResponse ", exObj);
            }
        }

        /// <summary>
        /// Uses the same trading-enabled and rapid-hit checks as order requests, but a passing
        /// request is sent straight to the RFS request manager instead of being raised to the host.
        /// </summary>
        private void OnRFSTradeRequested(object sender, RFSTradeRequestEventArgs e)
        {
            if (e == null || e.RFSTradeRequestObj == null)
                return;

            if (!AppData.IsTradingEnabled)
            {
                string ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_NO_TRADING_CREDENTIAL_ERR");
                fxiPanel.DisplayMessage(ErrorMessage, MesssageDisplayTypes.TextErrorColor);
                return;
            }

            //Check Rapid Hit Protection
            if (!RapidHitProtector.Instance.IsTradingEnabled(e.RFSTradeRequestObj.CcyPair))
            {
                string ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_RAPID_HIT_PROTECTION_DISABLE_TRADING", e.RFSTradeRequestObj.CcyPair);
                fxiPanel.DisplayMessage(ErrorMessage, MesssageDisplayTypes.TextErrorColor);
                return;
            }

            RFSRequestManager.Instance.SendRFSTradeRequest(e.RFSTradeRequestObj);
        }
        #endregion

        #region Event Registration
        /// <summary>
        /// Each accessor adds or removes a handler without a lock: it combines onto a snapshot and
        /// swaps it in only if the field still holds that snapshot. If another thread changed the
        /// field in between, CompareExchange returns the newer value and the loop repeats on it, so
        /// neither handler is lost.
        /// </summary>
        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated
        {
            add
            {
                DealingViewConfigUpdateEventHandler DealingViewConfigUpdatedEventHandlerObj = DealingViewConfigUpdatedEvent;
                DealingViewConfigUpdateEventHandler DealingViewConfigUpdatedEventHandlerObjTemp;
                do
                {
                    DealingViewConfigUpdatedEventHandlerObjTemp = DealingViewConfigUpdatedEventHandlerObj;
                    DealingViewConfigUpdateEventHandler DealingViewConfigUpdatedEventHandlerCombined = (DealingViewConfigUpdateEventHandler)Delegate.Combine(DealingViewConfigUpdatedEventHandlerObjTemp, value);
                    DealingViewConfigUpdatedEventHandlerObj = System.Threading.Interlocked.CompareExchange(ref DealingViewConfigUpdatedEvent, DealingViewConfigUpdatedEventHandlerCombined, DealingViewConfigUpdatedEventHandlerObjTemp);
                } while (DealingViewConfigUpdatedEventHandlerObj != DealingViewConfigUpdatedEventHandlerObjTemp);
            }

            remove
            {
                DealingViewConfigUpdateEventHandler DealingViewConfigUpdatedEventHandlerObj = DealingViewConfigUpdatedEvent;
                DealingViewConfigUpdateEventHandler DealingViewConfigUpdatedEventHandlerObjTemp;
                do
                {
                    DealingViewConfigUpdatedEventHandlerObjTemp = DealingViewConfigUpdatedEventHandlerObj;
                    DealingViewConfigUpdateEventHandler DealingViewConfigUpdatedEventHandlerCombined = (DealingViewConfigUpdateEventHandler)Delegate.Remove(DealingViewConfigUpdatedEventHandlerObjTemp, value);
                    DealingViewConfigUpdatedEventHandlerObj = System.Threading.Interlocked.CompareExchange(ref DealingViewConfigUpdatedEvent, DealingViewConfigUpdatedEventHandlerCombined, DealingViewConfigUpdatedEventHandlerObjTemp);
                } while (DealingViewConfigUpdatedEventHandlerObj != DealingViewConfigUpdatedEventHandlerObjTemp);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop as DealingViewConfigUpdated, applied to the order request
        /// delegate.
        /// </summary>
        public event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequested
        {
            add
            {
                EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequestedEventHandlerObj = OrderSubmissionRequestedEvent;
                EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequestedEventHandlerObjTemp;
                do
                {
                    OrderSubmissionRequestedEventHandlerObjTemp = OrderSubmissionRequestedEventHandlerObj;
                    EventHandler<OrderSubmitRequestEventArgs> CcyPairLinkUpdatedEventHandlerCombined = (EventHandler<OrderSubmitRequestEventArgs>)Delegate.Combine(OrderSubmissionRequestedEventHandlerObjTemp, value);
                    OrderSubmissionRequestedEventHandlerObj = System.Threading.Interlocked.CompareExchange(ref OrderSubmissionRequestedEvent, CcyPairLinkUpdatedEventHandlerCombined, OrderSubmissionRequestedEventHandlerObjTemp);
                } while (OrderSubmissionRequestedEventHandlerObj != OrderSubmissionRequestedEventHandlerObjTemp);

            }

            remove
            {
                EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequestedEventHandlerObj = OrderSubmissionRequestedEvent;
                EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequestedEventHandlerObjTemp;
                do
                {
                    OrderSubmissionRequestedEventHandlerObjTemp = OrderSubmissionRequestedEventHandlerObj;
                    EventHandler<OrderSubmitRequestEventArgs> CcyPairLinkUpdatedEventHandlerCombined = (EventHandler<OrderSubmitRequestEventArgs>)Delegate.Remove(OrderSubmissionRequestedEventHandlerObjTemp, value);
                    OrderSubmissionRequestedEventHandlerObj = System.Threading.Interlocked.CompareExchange(ref OrderSubmissionRequestedEvent, CcyPairLinkUpdatedEventHandlerCombined, OrderSubmissionRequestedEventHandlerObjTemp);
                } while (OrderSubmissionRequestedEventHandlerObj != OrderSubmissionRequestedEventHandlerObjTemp);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop, applied to the currency-pair link delegate.
        /// </summary>
        public event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated
        {
            add
            {
                EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdatedEventHandlerObj = CcyPairLinkUpdatedEvent;
                EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdatedEventHandlerObjTemp;
                do
                {
                    CcyPairLinkUpdatedEventHandlerObjTemp = CcyPairLinkUpdatedEventHandlerObj;
                    EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdatedEventHandlerCombined = (EventHandler<CcyPairLinkEventArgs>)Delegate.Combine(CcyPairLinkUpdatedEventHandlerObjTemp, value);
                    CcyPairLinkUpdatedEventHandlerObj = System.Threading.Interlocked.CompareExchange(ref CcyPairLinkUpdatedEvent, CcyPairLinkUpdatedEventHandlerCombined, CcyPairLinkUpdatedEventHandlerObjTemp);
                } while (CcyPairLinkUpdatedEventHandlerObj != CcyPairLinkUpdatedEventHandlerObjTemp);
            }

            remove
            {
                EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdatedEventHandlerObj = CcyPairLinkUpdatedEvent;
                EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdatedEventHandlerObjTemp;
                do
                {
                    CcyPairLinkUpdatedEventHandlerObjTemp = CcyPairLinkUpdatedEventHandlerObj;
                    EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdatedEventHandlerCombined = (EventHandler<CcyPairLinkEventArgs>)Delegate.Remove(CcyPairLinkUpdatedEventHandlerObjTemp, value);
                    CcyPairLinkUpdatedEventHandlerObj = System.Threading.Interlocked.CompareExchange(ref CcyPairLinkUpdatedEvent, CcyPairLinkUpdatedEventHandlerCombined, CcyPairLinkUpdatedEventHandlerObjTemp);
                } while (CcyPairLinkUpdatedEventHandlerObj != CcyPairLinkUpdatedEventHandlerObjTemp);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop, applied to the batch order delegate.
        /// </summary>
        public event EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequested
        {
            add
            {
                EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequestedEventHandlerObj = OrderBatchSubmissionRequestedEvent;
                EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequestedEventHandlerObjTemp;
                do
                {
                    OrderBatchSubmissionRequestedEventHandlerObjTemp = OrderBatchSubmissionRequestedEventHandlerObj;
                    EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequestedEventHandlerCombined = (EventHandler<OrderBatchSubmitRequestEventArgs>)Delegate.Combine(OrderBatchSubmissionRequestedEventHandlerObjTemp, value);
                    OrderBatchSubmissionRequestedEventHandlerObj = System.Threading.Interlocked.CompareExchange(ref OrderBatchSubmissionRequestedEvent, OrderBatchSubmissionRequestedEventHandlerCombined, OrderBatchSubmissionRequestedEventHandlerObjTemp);
                } while (OrderBatchSubmissionRequestedEventHandlerObj != OrderBatchSubmissionRequestedEventHandlerObjTemp);
            }

            remove
            {
                EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequestedEventHandlerObj = OrderBatchSubmissionRequestedEvent;
                EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequestedEventHandlerObjTemp;
                do
                {
                    OrderBatchSubmissionRequestedEventHandlerObjTemp = OrderBatchSubmissionRequestedEventHandlerObj;
                    EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequestedEventHandlerCombined = (EventHandler<OrderBatchSubmitRequestEventArgs>)Delegate.Remove(OrderBatchSubmissionRequestedEventHandlerObjTemp, value);
                    OrderBatchSubmissionRequestedEventHandlerObj = System.Threading.Interlocked.CompareExchange(ref OrderBatchSubmissionRequestedEvent, OrderBatchSubmissionRequestedEventHandlerCombined, OrderBatchSubmissionRequestedEventHandlerObjTemp);
                } while (OrderBatchSubmissionRequestedEventHandlerObj != OrderBatchSubmissionRequestedEventHandlerObjTemp);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop; RestoreTearOffState and OnTearOffButtonClicked raise this
        /// delegate.
        /// </summary>
        public event TearOffEventHandler TearOffButtonClicked
        {
            add
            {
                TearOffEventHandler TearOffButtonClickedEventHandlerObj = TearOffButtonClickedEvent;
                TearOffEventHandler TearOffButtonClickedEventHandlerObjTemp;
                do
                {
                    TearOffButtonClickedEventHandlerObjTemp = TearOffButtonClickedEventHandlerObj;
                    TearOffEventHandler TearOffButtonClickedEventHandlerCombined = (TearOffEventHandler)Delegate.Combine(TearOffButtonClickedEventHandlerObjTemp, value);
                    TearOffButtonClickedEventHandlerObj = System.Threading.Interlocked.CompareExchange(ref TearOffButtonClickedEvent, TearOffButtonClickedEventHandlerCombined, TearOffButtonClickedEventHandlerObjTemp);
                } while (TearOffButtonClickedEventHandlerObj != TearOffButtonClickedEventHandlerObjTemp);

            }

            remove
            {
                TearOffEventHandler TearOffButtonClickedEventHandlerObj = TearOffButtonClickedEvent;
                TearOffEventHandler TearOffButtonClickedEventHandlerObjTemp;
                do
                {
                    TearOffButtonClickedEventHandlerObjTemp = TearOffButtonClickedEventHandlerObj;
                    TearOffEventHandler TearOffButtonClickedEventHandlerCombined = (TearOffEventHandler)Delegate.Remove(TearOffButtonClickedEventHandlerObjTemp, value);
                    TearOffButtonClickedEventHandlerObj = System.Threading.Interlocked.CompareExchange(ref TearOffButtonClickedEvent, TearOffButtonClickedEventHandlerCombined, TearOffButtonClickedEventHandlerObjTemp);
                } while (TearOffButtonClickedEventHandlerObj != TearOffButtonClickedEventHandlerObjTemp);
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Pushes a pair to the full book, ladder and chart; empty or null pairs are ignored and
        /// the board, prices and price grid are never changed here.
        /// </summary>
        private void ChangeCcyPair(string CcyPairName)    //FX Board will not from here.
        {
            if (string.IsNullOrEmpty(CcyPairName))
                return;

            fullBookView.ChangeCcyPair(CcyPairName);
            ladderView.ChangeCcyPair(CcyPairName);
            chartView.ChangeCcyPair(CcyPairName);
        }

        /// <summary>
        /// Maps the target view to its control, defaulting to the board for any view not listed,
        /// and sets the slide direction from the two ranks. From ladder (3) to board (1) it slides
        /// left-to-right, and equal ranks also give left-to-right. Nothing changes if the
        /// transition element is absent or either control has no rank.
        /// </summary>
        private void SetSlideDirection(FXIViews DealingView)
        {
            UserControl desiredDealingViewControl = fxBoardView;

            if (DealingView == FXIViews.FullBook)
            {
                desiredDealingViewControl = fullBookView;
            }
            else if (DealingView == FXIViews.Ladder)
            {
                desiredDealingViewControl = ladderView;
            }
            else if (DealingView == FXIViews.Prices)
            {
                desiredDealingViewControl = pricesView;
            }
            else if (DealingView == FXIViews.Charts)
            {
                desiredDealingViewControl = chartView;
            }
            else if (DealingView == FXIViews.PriceGrid)
            {
                desiredDealingViewControl = priceGridView;
            }


            if (slideAndZoomTransition == null)
                return;

            var currentUserControl = viewTransition.Content as UserControl;
            if (currentUserControl != null && desiredDealingViewControl != null && transitionDictionary.ContainsKey(desiredDealingViewControl) && transitionDictionary.ContainsKey(currentUserControl))
            {
                int indexOfCurrentView = transitionDictionary[currentUserControl];
                int indexOfDesiredView = transitionDictionary[desiredDealingViewControl];

                if (indexOfDesiredView > indexOfCurrentView)
                {
                    slideAndZoomTransition.SlideDirection = FlowDirection.RightToLeft;
                }
                else
                {
                    slideAndZoomTransition.SlideDirection = FlowDirection.LeftToRight;
                }
            }
        }

        /// <summary>
        /// Derives the shown view by comparing the transition content with each view instance; None
        /// when it matches none of them.
        /// </summary>
        private FXIViews GetActiveView()
        {
            FXIViews CurrentView = FXIViews.None;
            if (viewTransition.Content == fxBoardView)
                CurrentView = FXIViews.FXBoard;
            else if (viewTransition.Content == fullBookView)
                CurrentView = FXIViews.FullBook;
            else if (viewTransition.Content == ladderView)
                CurrentView = FXIViews.Ladder;
            else if (viewTransition.Content == pricesView)
                CurrentView = FXIViews.Prices;
            else if (viewTransition.Content == priceGridView)
                CurrentView = FXIViews.PriceGrid;
            else if (viewTransition.Content == chartView)
                CurrentView = FXIViews.Charts;

            return CurrentView;
        }

        /// <summary>
        /// Reads the pair from the shown view; prices, price grid and None give an empty string,
        /// and any exception is logged and also yields an empty string.
        /// </summary>
        private string GetActiveCcyPair()
        {
            string CcyPair = string.Empty;
            try
            {
                FXIViews ActiveView = FXIViews.None;
                ActiveView = GetActiveView();

                if (ActiveView == FXIViews.FXBoard)
                {
                    CcyPair = fxBoardView.GetCcyPair();
                }
                else if (ActiveView == FXIViews.FullBook)
                {
                    CcyPair = fullBookView.GetCcyPair();
                }
                else if (ActiveView == FXIViews.Ladder)
                {
                    CcyPair = ladderView.GetCcyPair();
                }
                else if (ActiveView == FXIViews.Charts)
                {
                    CcyPair = chartView.GetCcyPair();
                }

            }
            catch (Exception exObj)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXTradingViewsContainer:GetActiveCcyPair", exObj);
            }
            return CcyPair;
        }

        /// <summary>
        /// Writes the pair into the shared options only when it is non-empty and differs from what
        /// is stored. If the options object is not an Options, the as-cast gives null and the
        /// resulting exception is caught and logged.
        /// </summary>
        private void SetActiveCcyPairInOptions(string SelectedCcyPair)
        {
            if (AppData.OptionsObj == null)
                return;

            try
            {
                if (!string.IsNullOrEmpty(SelectedCcyPair))
                {
                    FXIOptions FXIOptionsObj = (AppData.OptionsObj as Options).FXIOptionsObj;
                    if (FXIOptionsObj.SelectedCcyPair != SelectedCcyPair)
                    {
                        FXIOptionsObj.SelectedCcyPair = SelectedCcyPair;
                    }
                }
            }
            catch (Exception exObj)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXTradingViewsContainer:SetActiveCcyPairInOptions", exObj);
            }
        }
        #endregion
    }
}

/*
 * Hosts the tabbed blotter panel that shows done trades, orders, positions and audit messages, and
 * keeps them fed and filtered. After login, InitializePostLogin builds the combo lists, restores
 * the saved layout, and hooks order-book, RFS, chief-dealer and grid-API events. Each of those
 * handlers pushes the incoming trade or order into the shared BlottersDataStrore. Trade history is
 * fetched in date ranges chosen from the period combo: QueryTradeHistory decides whether a server
 * query is needed, a background task processes the reply, and the completion handlers record how
 * far back data now reaches and reapply the view filters. Positions are subscribed separately
 * through PositionDataStore from the view, group-by and session combos, and handlers raised off
 * the UI thread re-post themselves through the Dispatcher before touching controls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using PrineLia.GridAPI;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.Subscriptions;
using Telerik.Windows.Data;
using Telerik.Windows.Documents.Spreadsheet.Model.Printing;
using Telerik.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls.Spreadsheet.Controls;
using Telerik.Windows.Controls.Spreadsheet;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.PropertyBags;
using System.IO;
using System.Windows.Threading;
using BrameVan.Common.RFS;
using System.Xml.Serialization;
using PrineLia.UI;
using BrameVan.Common.RefData;
using IOPath = System.IO.Path;
using System.ComponentModel;
using System.Threading.Tasks;
using BrameVan;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for MonitoringViews.xaml
    /// </summary>
    public partial class MonitoringViews : UserControl
    {
        #region  Constants

        /// <summary>
        /// Tags stored on the period combo items; GetSelectedPeriod and the filter methods compare
        /// against these strings, so a tag not listed here behaves like the session period.
        /// </summary>
        public const string PERIOD_SESSION = "SESSION";
        public const string PERIOD_TODAY = "TODAY";
        public const string PERIOD_TWO_DAYS = "TWO_DAYS";
        public const string PERIOD_ONE_WEEK = "ONE_WEEK";
        /// <summary>
        /// Orders combo tags: ACTIVE filters orders by state alone, while ALL makes the orders grid
        /// follow the done trades period.
        /// </summary>
        public const string PERIOD_ACTIVE = "ACTIVE";
        public const string PERIOD_ALL = "ALL";
        /// <summary>
        /// Also used as the trader entry tag in the blotter view combo, and is the value
        /// GetLayoutDetails saves for users who are not chief dealers.
        /// </summary>
        public const string POSITIONS_TRADER_VIEW = "TRADER";
        private const string POSITIONS_ORG_VIEW = "ORGANIZATION";
        private const string BLOTTER_CUSTOMERS_VIEW = "CUSTOMERS";
        /// <summary>
        /// Display path for all the toolbar combos: Content holds the localized text, while Tag or
        /// Id hold the value the code compares.
        /// </summary>
        private const string PERIOD_DISPLAY_MEMBER_PATH = "Content";
        private const string SELECT_ALL = "Select All";

        #endregion

        #region Member variables

        private DealingPageControl parent;

        delegate void UpdateControlStateEventHandler(bool IsEnabled);
        public delegate void AddToQueueDelegate(object MessageObj);
        public delegate void OrderClosedEventHandler(object sender, OrderUpdatedEventArgs e);
        private delegate void OrderUpdateDelegate(object sender, OrderUpdatedEventArgs e);
        public delegate void UpdateUIEventHandler();
        
        /// <summary>
        /// Debounce timer for the search box: each keystroke restarts it, so the filters are
        /// applied once, 300 ms after the last change.
        /// </summary>
        private DispatcherTimer delayedSeachTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, 300) };
        /// <summary>
        /// One-day step: the TWO_DAYS period starts one day before the trade date, and a follow-up
        /// query ends one day before the earliest date already loaded.
        /// </summary>
        private TimeSpan timeSpanOneDay = new TimeSpan(1, 0, 0, 0);
        /// <summary>
        /// Six days, not seven: ONE_WEEK starts six days before the trade date, so together with
        /// the trade date itself it covers seven trade dates.
        /// </summary>
        private TimeSpan timeSpanOneWeek = new TimeSpan(6, 0, 0, 0);
        /// <summary>
        /// Mirrors the last value given to UpdateControlState, so UpdatePeriodEnableState keeps the
        /// period combo disabled while a trade history query is running, even when the user
        /// switches tabs.
        /// </summary>
        private bool comboPeriodEnableState = true;
        #endregion
        OrderClosedEventHandler orderClosedEventHandler;
        /// <summary>
        /// Earliest trade date whose history is already loaded. DateTime.MinValue means nothing has
        /// been loaded yet, which makes a period change query and makes GetTradeHisoryRequest end
        /// its range at the trade date.
        /// </summary>
        DateTime lastQueriedFromTradeDate;
        TradeHistoryProcessor tradeHistoryProcessor;
        UpdateControlStateEventHandler updateControlStateEventHandler;
        List<RadComboBoxItemEx> periodList;
        List<RadComboBoxItemEx> auditMessagesPeriodList;
        List<RadComboBoxItemEx> ordersPeriodList;
        List<RadComboBoxItemEx> positionsViewList;
        List<RadComboBoxItemEx> viewList;
        List<RadComboBoxItemEx> positionGroupByList;
        /// <summary>
        /// Entries for the positions period combo; the newest session sits at index 0, where
        /// OnNewPositionSessionClicked inserts it.
        /// </summary>
        Telerik.Windows.Data.RadObservableCollection<PositionSession> positionPeriods;
        /// <summary>
        /// Layout object received in RestoreLayout and reused by GetLayoutDetails, so fields this
        /// class does not write keep their loaded values when the layout is saved again.
        /// </summary>
        MonitoringViewsLayout monitoringViewsLayout;

        /// <summary>
        /// Clears the status bar 5 seconds after ShowError; ClearStatus stops it on its first tick.
        /// </summary>
        DispatcherTimer errorDisplayTimer;

        Options userOptions;

        /// <summary>
        /// Cached delegate used to re-post OnOrderAmendRequestAcknowledged to the UI thread.
        /// </summary>
        Action<object, OrderAmendmentAckEventArgs> orderAmendmentReqAcknowledged;
        /// <summary>
        /// Set to true from thread-pool tasks when orders change, and again after trade history
        /// completes; the setter writes only when the value differs and takes the lock for that
        /// write.
        /// </summary>
        private Boolean updateOffAllOrgButtonState;
        private Object updateOffAllOrgButtonStateLock = new Object();
        /// <summary>
        /// postIntializeCompleted must be true and triggeredTradeHistoryQueryOnLogin false for
        /// QueryTradeHistoryOnLogin to send its query; the second flag then stays true, so the
        /// login query is sent once.
        /// </summary>
        bool postIntializeCompleted;
        bool triggeredTradeHistoryQueryOnLogin;

        /// <summary>
        /// Toolbar hosted in the panel title bar; it owns the off-all-organization button that
        /// OffAllOrgButton exposes.
        /// </summary>
        MonitoringViewsToolbar toolbar;

        private RadTabItem manualRFQTabItem;
        private TradeHistoryHelper tradeHistoryHelper;
        /// <summary>
        /// Key bindings that SubscribeToKeyPadEvents adds to the main window; they are kept so
        /// Clear can remove exactly these.
        /// </summary>
        private KeyBinding dealBlotterKeyBinding;
        private KeyBinding messageBlotterKeyBinding;
        private KeyBinding printKeyBinding;
        #region Contructors

        /// <summary>
        /// Style selectors receive theme styles before InitializeComponent, so the grids created
        /// from XAML already see them. Initialize wires the named controls and therefore has to
        /// follow InitializeComponent.
        /// </summary>
        public MonitoringViews()
        {
            UpdateThemeInConditionalStyleSelector();
            InitializeComponent();

            Initialize();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Must run after login, because it reads user permissions, options and layout from
        /// AppData. The order matters. The trade history processor exists before
        /// SubscribeToDataEvents hooks its events. The combo lists and the restored selections are
        /// in place before SubscribeToControlEvents, so restoring the layout does not fire the
        /// selection handlers. HandleViewChangeInPositions then issues the first positions
        /// subscription explicitly.
        /// </summary>
        public void InitializePostLogin(DealingPageControl DealingPageControl)
        {
            orderAmendmentReqAcknowledged = OnOrderAmendRequestAcknowledged;
            userOptions = AppData.OptionsObj as Options;
            parent = DealingPageControl;
            HandlePermissions();
            orderClosedEventHandler = new OrderClosedEventHandler(OnOrderClosed);
            tradeHistoryProcessor = new TradeHistoryProcessor(this);
            BlottersDataStrore.Initialize(this);
            BlottersDataStrore.Instance.InitializePostLogin();
            PositionService.GetInstance().IntializePostLogin();

            doneTradesView.InitializePostLogin();
            ordersView.InitializePostLogin();
            positionsView.InitializePostLogin();
            auditMessagesView.InitializePostLogin();
            InitializeControls();

            SubscribeToDataEvents();
            SubscribeToControlEvents();

            HandleViewChangeInPositions();
            toolbar.InitializePostLogin();
            // Removing before adding keeps one subscription if this method runs again for a later
            // login; SubscribeToDataEvents and SubscribeToControlEvents use the same pattern.
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ViewOrdersForOrganization)
            {
                try
                {
                    (BlottersDataStrore.Instance.OrdersRepository as ObservableCollection<Order>).CollectionChanged -= OnOrdersCollectionChanged;
                    BlottersDataStrore.Instance.OrdersRepository.ItemPropertyChanged -= OnOrdersOffButtonStateChanged;
                }
                catch (Exception ex) { }
                finally
                {
                    (BlottersDataStrore.Instance.OrdersRepository as ObservableCollection<Order>).CollectionChanged += OnOrdersCollectionChanged;
                    BlottersDataStrore.Instance.OrdersRepository.ItemPropertyChanged += OnOrdersOffButtonStateChanged; 
                }
            }

            // Set before the posted QueryTradeHistoryOnLogin runs, since that method returns early
            // while this flag is false.
            postIntializeCompleted = true;

            // Posted rather than called, so it runs after the current dispatcher work. If the
            // chief-dealer subscription or the cached blotter is not ready yet, their completion
            // callbacks post it again.
            this.Dispatcher.BeginInvoke(new Action(QueryTradeHistoryOnLogin));

            SubscribeToKeyPadEvents();
        }

        /// <summary>
        /// Applies the user configurable application settings
        /// </summary>
        public void ApplySettings()
        {
            try
            {
                // Each helper applies settings to its own grid. An exception from any of them
                // skips the remaining steps and is only logged.
                doneTradesView.Helper.ApplySettings();
                ordersView.Helper.ApplySettings();
                auditMessagesView.Helper.ApplySettings();

                doneTradesView.UpdateNetPositionAvgPrice();

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at " + "BlottersDataStrore.ApplySettings", ex);
            }
        }

        public void HandleNumberFormattingChange()
        {
            
        }

        /// <summary>
        /// Can be called from any thread; off the UI thread it re-posts itself and returns at once.
        /// It detaches this control from every source hooked at login and closes the detached
        /// window when floating. It also releases the data stores and child views, and drops the
        /// grids' ItemsSource so they stop referencing the collections.
        /// </summary>
        public void ReleaseResources()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new ClearUIEventHandler(ReleaseResources));
                return;
            }
            OrderBook.ESPOrderBookInstance.OrderSubmitted -= OnOrderSubmitted;
            OrderBook.ESPOrderBookInstance.TradesProcessed -= OnTradesProcessed;
            OrderBook.ESPOrderBookInstance.OrderSubmissionFailed -= OnOrderSubmissionFailed;
            OrderBook.ESPOrderBookInstance.OrderSubmissionPending -= OnOrderSubmissionPending;
            OrderBook.ESPOrderBookInstance.OrderCancelled -= OnOrderCancelled;
            OrderBook.ESPOrderBookInstance.OrderCancellationFailed -= OnOrderCancellationFailed;
            OrderBook.ESPOrderBookInstance.OrderClosed -= OnOrderClosed;
            OrderBook.ESPOrderBookInstance.OrderRestated -= OnOrderRestated;
            OrderBook.ESPOrderBookInstance.OrderAmended -= OnOrderAmended;

            RFSRequestManager.Instance.TradesProcessed -= OnTradesProcessed;
            RFSRequestManager.Instance.RFSRequestUpdated -= OnRFSRequestUpdated;
            if (BrameVan.Portable.GlobalData.AppData.IsChiefDealerUser)
            {
                if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ViewOrdersForOrganization)
                {
                    ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).OrderSubmitted -= OnChiefDealerOrderSubmitted;
                    ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).OrderClosed -= OnOrderClosed;
                    ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).OrderCancelled -= OnOrderCancelled;
                    ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).OrderRestated -= OnOrderRestated;
                    ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).TradesProcessed -= OnTradesProcessed;
                    ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).OrderAmended -= OnOrderAmended;

                }
                ChiefDealerMessageController.Instance.TradesProcessed -= OnTradesProcessed;
                ChiefDealerMessageController.Instance.CDNotificationSubscriptionCompleted -= OnCDNotificationSubscriptionCompleted;
            }
            if (tradeHistoryProcessor != null)
            {
                tradeHistoryProcessor.TradeHisoryProcessingCompleted -= OnTradeHisoryProcessingCompleted;
                tradeHistoryProcessor.TradeHisoryProcessingFailed -= OnTradeHisoryProcessingFailed;
            }
            if (GridAPIClient.Instance != null)
            {
                GridAPIClient.Instance.TradeHistoryDownloaded -= OnTradeHistoryDownloaded;
                GridAPIClient.Instance.TradeCancellationsReceived -= OnTradeCancellationsReceived;
                GridAPIClient.Instance.TradeAmendmentReceived -= OnTradeAmendmentReceived;
                GridAPIClient.Instance.OrderAmendmentRequestAcknowledged -= OnOrderAmendRequestAcknowledged;
            }
            if (ordersView != null)
            {
                ordersView.OrderFillAtMarketRequested -= OnOrderFillAtMarketRequested;
                ordersView.CancelOrderRequested -= OnCancelOrderRequested;
            }
            // When torn off, the control lives in a separate detachable window, which is closed
            // along with it.
            if (!Attached)
            {
                FXIDetachableWindow parentWindow = UIHelpers.FindParent<FXIDetachableWindow>(this);
                if (parentWindow != null)
                {
                    TearOffHelper.CloseDetachedWindow(parentWindow);
                }
            }
            if (BlottersDataStrore.Instance != null)
            {
                BlottersDataStrore.Instance.ReleaseResources();
            }
            positionsView.ReleaseResources();
            doneTradesView.ReleaseResources();
            doneTradesView.doneTradesGridView.ItemsSource = null;
            ordersView.ordersGridView.ItemsSource = null;
            auditMessagesView.messagesGridView.ItemsSource = null;

            delayedSeachTimer.Tick -= OnDelayedSeachTimerTick;
        }

        /// <summary>
        /// Handles change in trade date.Queries the trade history details
        /// </summary>
        public void HandleTradeDateChange()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(HandleTradeDateChange));
                return;
            }
            // A DateChange trigger does not ask for a query by itself (see
            // IsTradeHistoryQueryRequired). Unless the cache still needs a timestamp query, this
            // only reapplies the view filters against the new trade date.
            QueryTradeHistory(TradeHistoryTriggers.DateChange);

            if (positionsView != null)
            {
                positionsView.HandleTradeDateChange();
            }

            if (AppData.UserPermissionsObj.UseClientSidePositionManagement)
            {
                // Session entries belong to the previous trade date, so all of them are removed.
                // The loop runs backwards so removals do not shift the indexes still to be
                // visited. The call below then inserts one fresh session at index 0 and selects
                // it.
                int itemCount = positionPeriods.Count;
                for (int i = itemCount - 1; i >= 0; i--)
                {
                    if (positionPeriods[i].PositionDuration == PositionDurations.Session)
                    {
                        positionPeriods.Remove(positionPeriods[i]);
                    }
                }
                OnNewPositionSessionClicked(btnNewSession, null);
            }
        }

        /// <summary>
        /// Builds the layout to persist. Child grid layouts come from each helper, and the combo
        /// selections, net-position flag, size and floating window details are written on top. The
        /// period combos are expected to hold a selection, which RestoreLayout provides by always
        /// setting an index.
        /// </summary>
        public MonitoringViewsLayout GetLayoutDetails()
        {

            MonitoringViewsLayout layoutobj = (monitoringViewsLayout == null ? new MonitoringViewsLayout() : monitoringViewsLayout);
            layoutobj.DoneTradesView = doneTradesView.Helper.GetLayoutDetails() as DoneTradesViewLayout;
            layoutobj.OrdersView = ordersView.Helper.GetLayoutDetails() as OrdersViewLayout;
            layoutobj.PositionsView = positionsView.Helper.GetLayoutDetails() as PositionsViewLayout;
            layoutobj.MessagesView = auditMessagesView.Helper.GetLayoutDetails() as MessagesViewLayout;

            RadComboBoxItemEx periodSelectionObj = comboBoxPeriod.SelectedItem as RadComboBoxItemEx;
            layoutobj.DoneTradesView.Period = periodSelectionObj.Tag;
            layoutobj.DoneTradesView.DisplayNetPosition = menuItemNetPosition.IsChecked;

            RadComboBoxItemEx ordersPeriodSelectionObj = comboBoxOrdersPeriod.SelectedItem as RadComboBoxItemEx;
            layoutobj.OrdersView.Period = ordersPeriodSelectionObj.Tag;
            if (layoutobj.PositionsView != null)
            {
                RadComboBoxItemEx positionPeriodSelectionObj = comboBoxPositiosView.SelectedItem as RadComboBoxItemEx;
                layoutobj.PositionsView.View = positionPeriodSelectionObj.Tag;
                RadComboBoxItemEx positionGroupByObj = comboBoxGroupBy.SelectedItem as RadComboBoxItemEx;
                if (positionGroupByObj != null)
                {
                    layoutobj.PositionsView.GroupBy = positionGroupByObj.Id;
                }
            }

            // Only chief dealers can change the blotter view combo (see HandlePermissions), so
            // everyone else saves the trader view.
            if (BrameVan.Portable.GlobalData.AppData.IsChiefDealerUser)
            {
                RadComboBoxItemEx viewListObj = comboBoxView.SelectedItem as RadComboBoxItemEx;
                layoutobj.DoneTradesView.View = viewListObj.Tag;
            }
            else
            {
                layoutobj.DoneTradesView.View = POSITIONS_TRADER_VIEW;
            }
            layoutobj.Size = new ViewSize((int)ActualWidth, (int)ActualHeight); ;
            layoutobj.Floating = !Attached;
            // Location, window state and topmost are known only when a torn-off parent window is
            // found among the visual parents.
            if (layoutobj.Floating)
            {
                FXIDetachableWindow parentWindow = UIHelpers.FindParent<FXIDetachableWindow>(this);
                if (parentWindow != null)
                {
                    layoutobj.Location = new ViewLocation((int)parentWindow.Left, (int)parentWindow.Top);
                    layoutobj.WindowState = parentWindow.WindowState.ToString();
                    layoutobj.TopMost = parentWindow.Topmost;
                }
            }
            return layoutobj;
        }

        /// <summary>
        /// Re-posts itself from other threads. Empties the blotter and position data and the status
        /// bar, and removes the key bindings that SubscribeToKeyPadEvents added;
        /// InitializePostLogin adds them again.
        /// </summary>
        public void Clear()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new UpdateUIEventHandler(Clear));
                return;
            }
            if (BlottersDataStrore.Instance != null)
            {
                BlottersDataStrore.Instance.Clear();
            }
            if (PositionDataStore.GetInstance() != null)
            {
                PositionDataStore.GetInstance().PositionDataCollection.Clear();
            }
            ClearStatus(this, new EventArgs());
            var MainWindow = Application.Current.MainWindow;
            UIHelpers.RemoveBinding(MainWindow.InputBindings, dealBlotterKeyBinding);
            UIHelpers.RemoveBinding(MainWindow.InputBindings, messageBlotterKeyBinding);
            UIHelpers.RemoveBinding(MainWindow.InputBindings, printKeyBinding);
        }

        public void ApplyTheme()
        {
            // The toolbar is taken out of the title bar while the panel reapplies its theme, then
            // put back.
            monitoringViewsPanel.RemoveAdditionalTitlebarContent(toolbar);
            monitoringViewsPanel.ApplyTheme();
            monitoringViewsPanel.AddAdditionalTitlebarContent(toolbar);

            tabControlBlotters.HeaderBackground = Application.Current.Resources["FXIBlotterTabHeaderBackColor"] as SolidColorBrush;

            //Toolbar
            textBlockPeriod.Foreground = Application.Current.Resources["FXIBlotterTitleBarForeColor"] as SolidColorBrush;
            textBlockPeriod.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            comboBoxPeriod.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            comboBoxPeriod.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

            comboBoxPositionsPeriod.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            comboBoxPositionsPeriod.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

            textBlockShow.Foreground = Application.Current.Resources["FXIBlotterTitleBarForeColor"] as SolidColorBrush;
            textBlockShow.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;


            textBlockView.Foreground = Application.Current.Resources["FXIBlotterTitleBarForeColor"] as SolidColorBrush;
            textBlockView.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

            comboBoxOrdersPeriod.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            comboBoxOrdersPeriod.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

            comboBoxGroupBy.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            comboBoxGroupBy.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;
            
            comboBoxPositiosView.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            comboBoxPositiosView.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;
            
            comboBoxView.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            comboBoxView.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

            textBlockDisplayNetPosition.Foreground = Application.Current.Resources["FXIBlotterTitleBarForeColor"] as Brush;
            checkBoxIncludeNewTrades.Style = Application.Current.Resources["FXICheckBoxStyle"] as Style;
            checkBoxIncludeNewTrades.Foreground = Application.Current.Resources["FXIBlotterTitleBarForeColor"] as Brush;

            textBlockFind.Foreground = Application.Current.Resources["FXIBlotterTitleBarForeColor"] as SolidColorBrush;
            textBlockFind.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            textBoxSearch.Style = Application.Current.Resources["FXITextBoxStyle"] as Style;
            buttonClear.Style = Application.Current.Resources["FXIButtonStyle"] as Style;

            busyIndicator.Style = Application.Current.Resources["BusyIndicatorProgressBarStyle"] as Style;
            textBlockStatus.Foreground = Application.Current.Resources["FXIBlotterTitleBarForeColor"] as SolidColorBrush;
            // Re-reads the selector styles, since they come from the current theme resources.
            UpdateThemeInConditionalStyleSelector();

            // Same colouring as OnTabControlPreviewSelectionChanged, so selected and unselected
            // tabs match the new theme at once.
            foreach (RadTabItem item in tabControlBlotters.Items)
            {
                if (item.IsSelected)
                    item.Background = Application.Current.Resources["TabItemNormalBackground"] as SolidColorBrush;
                else
                {
                    item.HeaderForeground = Application.Current.Resources["FXIGridTabItemForeground"] as SolidColorBrush;
                    item.Background = Application.Current.Resources["FXIGridTabItemBackground"] as SolidColorBrush;
                }
            }

            doneTradesView.ApplyTheme();
            ordersView.ApplyTheme();
            positionsView.ApplyTheme();
            auditMessagesView.ApplyThemes();

            // Context Menu
            contextMenuBlotter.Foreground = Application.Current.Resources["FXIContextMenuForeground"] as Brush;
            menuItemNetPosition.Background = Application.Current.Resources["FXIContextMenuBackground"] as Brush;
            menuItemSelectAll.Background = Application.Current.Resources["FXIContextMenuBackground"] as Brush;
            menuItemUnSelectAll.Background = Application.Current.Resources["FXIContextMenuBackground"] as Brush;
            menuItemCopyTradeId.Background = Application.Current.Resources["FXIContextMenuBackground"] as Brush;

            radToolBar.Style = Application.Current.Resources["FXIRadToolbarStyle"] as Style;
        }

        /// <summary>
        /// At startup, re-creates the torn-off window when the saved layout says the panel was
        /// floating. It does this by raising TearOffButtonClicked as if the user had clicked
        /// tear-off, and does nothing when no handler is attached.
        /// </summary>
        public void RestoreTearOffState()
        {
            var appLayout = BrameVan.Portable.GlobalData.AppData.Layout;
            if (appLayout == null || appLayout.MonitoringViews == null)
                return;
            MonitoringViewsLayout layout = appLayout.MonitoringViews;
            if(layout == null)
                return;
            if (!layout.Floating)
                return;
            if (TearOffButtonClicked != null)
            {
                monitoringViewsPanel.SetTearOffButtonState(false);
                TearOffEventArgs args = GetTearOffEventArgs();
                args.TearOffState = true;
                args.Location = new Point(layout.Location.X, layout.Location.Y);
                // A saved zero width or height is ignored and the current size from
                // GetTearOffEventArgs is kept. Example: a saved 0 x 600 keeps the on-screen size,
                // while 900 x 600 is applied.
                if (layout.Size.Width != 0 && layout.Size.Height != 0)
                    args.WindowSize = new Size(layout.Size.Width, layout.Size.Height);
                WindowState windowState = WindowState.Normal;
                // The saved state string is parsed case-insensitively; an empty or unparsable
                // value leaves DetachWindowState as GetTearOffEventArgs set it.
                if (!string.IsNullOrEmpty(layout.WindowState) && Enum.TryParse<WindowState>(layout.WindowState,true,out windowState))
                    args.DetachWindowState = windowState;
                args.AllowWindowMaximizable = true;
                TearOffButtonClicked(this, args);
                // Topmost is restored through the panel button once the window has been created by
                // the event above.
                if(layout.TopMost)
                    monitoringViewsPanel.SetTopMostButtonState(true);
            }
        }

        /// <summary>
        /// Shows only failed suspend or resume acknowledgements that belong to this view. The
        /// filter runs before the thread check, so messages for other views are dropped without
        /// being posted to the dispatcher. The failure text ID is chosen from the action, and the
        /// order id is filled in.
        /// </summary>
        public void DisplayOrderSuspendResumeStatus(SuspendResumeOrderAckEventArgs EventArgs)
        {
            if (EventArgs == null || string.IsNullOrEmpty(EventArgs.OrderId) ||
                                  EventArgs.FXIView != FXIViews.TradeAndMessages)
                return;
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new DisplayOrderSuspendResumeStatusEventHandler(DisplayOrderSuspendResumeStatus),
                                            new object[] { EventArgs });

                return;
            }

            try
            {
                if (!EventArgs.Successful)
                {
                    string msgID = EventArgs.SuspendResumeAction == SuspendResumeActions.Suspend
                                       ? "ID_ORDER_SUSPEND_FAILURE_MESSAGE"
                                       : "ID_ORDER_RESUME_FAILURE_MESSAGE";
                    string errMsg = MessageDisplayUtils.Instance.GetDisplayText(msgID, new string[] { EventArgs.OrderId });
                    monitoringViewsPanel.DisplayMessage(errMsg, MesssageDisplayTypes.Error);

                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at " + "FXBoardView.ShowOrderSubmissionResponse ", ex);
            }

        }

        public void ShowTradeTicket(Trade TradeObj)
        {
            doneTradesView.ShowTradeTicket(TradeObj, false);
        }

        public void PrintTradeTicket(Trade TradeObj)
        {
            doneTradesView.PrintTradeTicket(TradeObj);
        }


        /// <summary>
        /// Forwards preferred-provider changes to the top-of-book helper keyed by the orders view
        /// id, the same helper that OnOrderSubmitted uses for currency-pair subscriptions.
        /// </summary>
        public void HandlePreferredProviderChange()
        {
            TOBSubscriptionHelper.GetInstance(ordersView.ViewId).HandlePreferredProviderChange();
        }

        /// <summary>
        /// Can be called from any thread; off the UI thread it re-posts itself with the same
        /// message.
        /// </summary>
        public void UpdateStatus(string Msg)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<string>(UpdateStatus), new object[] { Msg });
                return;
            }
            textBlockStatus.Text = Msg;
        }

        /// <summary>
        /// Swaps the busy indicator for the error icon and starts the 5-second timer, whose tick
        /// calls ClearStatus.
        /// </summary>
        public void ShowError(string Msg)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<string>(ShowError), new object[] { Msg });
                return;
            }
            busyIndicator.Visibility = Visibility.Collapsed;
            imageStatus.Visibility = Visibility.Visible;
            UpdateStatus(Msg);
            errorDisplayTimer.Start();
        }

        /// <summary>
        /// Both this and PersistBlotterDataToDisk work through the TradeHistoryHelper created in
        /// Initialize, so they can run before InitializePostLogin.
        /// </summary>
        public void RestoreBlotterFromDisk()
        {
            tradeHistoryHelper.LoadPersistanceData();
        }

        public void PersistBlotterDataToDisk()
        {
            tradeHistoryHelper.PersistBlotterDataStore();
        }

        #endregion

        #region Public Properties

        public event EventHandler<OrderCancelEventArgs> CancelOrderRequested;

        public event EventHandler<FillAtMarktEventArgs> OrderFillAtMarketRequested;

        public event TearOffEventHandler TearOffButtonClicked;

        public event EventHandler<SupendResumeRequestEventArgs> OrderSuspendResumeRequested;



        /// <summary>
        /// False while the panel is torn off into its own window; Initialize sets it to true.
        /// </summary>
        public bool Attached { get; set; }
        public FXIOFFAllOrgButton OffAllOrgButton
        {
            get { return toolbar.buttonOffAllOrg; }
        }
        public Boolean UpdateOffAllOrgButtonState
        {
            get { return updateOffAllOrgButtonState; }
            set
            {
                if (updateOffAllOrgButtonState != value)
                {
                    lock (updateOffAllOrgButtonStateLock)
                    {
                        updateOffAllOrgButtonState = value;
                    }
                }
            }
        }

        public TradeHistoryHelper TradeHistoryHelperObj
        {
            get { return tradeHistoryHelper; }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Re-runs the net position display so the width threshold in UpdateNetPosition is checked
        /// again after a resize.
        /// </summary>
        private void OnMonitoringViewsSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateNetPosition(textBlockDisplayNetPosition.Text);
        }

        /// <summary>
        /// Sets control visibility and enabled state from permissions. The positions tab appears
        /// with trader or organization position rights, and its view combo is enabled only with
        /// organization rights. The blotter view combo is enabled only for chief dealers, and the
        /// tear-off button shows only when detachable panels are allowed.
        /// </summary>
        private void HandlePermissions()
        {
            if (AppData.UserPermissionsObj.ViewPositionsForTrader || AppData.UserPermissionsObj.ViewPositionsForOrganization)
            {
                positionsTabItem.Visibility = Visibility.Visible;
                if (AppData.UserPermissionsObj.ViewPositionsForOrganization)
                {
                    comboBoxPositiosView.IsEnabled = true;
                }
            }
            else
            {
                positionsTabItem.Visibility = Visibility.Collapsed;
            }

            comboBoxView.IsEnabled = BrameVan.Portable.GlobalData.AppData.IsChiefDealerUser;
            monitoringViewsPanel.TearOffButtonVisibility = BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowDetachablePanels ? 
                Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Runs before the selection changes, so it works from e.AddedItems: the tab being selected
        /// becomes bold with the normal background, and every other tab gets the grid tab colours.
        /// </summary>
        private void OnTabControlPreviewSelectionChanged(object sender, RadSelectionChangedEventArgs e)
        {
            foreach (RadTabItem item in tabControlBlotters.Items)
            {
                bool found = false;

                foreach (RadTabItem item2 in e.AddedItems)
                {
                    if (item2 == item)
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    item.FontWeight = FontWeights.Bold;
                    item.Background = Application.Current.Resources["TabItemNormalBackground"] as SolidColorBrush;
                }
                else
                {
                    item.FontWeight = FontWeights.Normal;
                    item.HeaderForeground = Application.Current.Resources["FXIGridTabItemForeground"] as SolidColorBrush;
                    item.Background = Application.Current.Resources["FXIGridTabItemBackground"] as SolidColorBrush;
                }
            }
        }

        /// <summary>
        /// Shows the toolbar controls that apply to the newly selected tab. The positions tab hides
        /// both trade period combos and shows the view and group-by controls; the session combo and
        /// new-session button appear only under client-side position management. The orders tab
        /// also shows the done-trades period combo, because UpdateOrdersViewFilters uses it for
        /// ALL. Afterwards, net position shows only on the done-trades tab, and the period combo
        /// and context menu states are refreshed.
        /// </summary>
        private void OnTabControlSelectionChanged(object sender, RadSelectionChangedEventArgs e)
        {
            if (tabControlBlotters.SelectedItem == positionsTabItem)
            {
                comboBoxPeriod.Visibility = Visibility.Collapsed;
                comboBoxOrdersPeriod.Visibility = Visibility.Collapsed;
                if (AppData.UserPermissionsObj.UseClientSidePositionManagement)
                {
                    comboBoxPositionsPeriod.Visibility = Visibility.Visible;
                    btnNewSession.Visibility = Visibility.Visible;
                    textBlockPeriod.Visibility = Visibility.Visible;
                }
                else
                {
                    comboBoxPositionsPeriod.Visibility = Visibility.Collapsed;
                    btnNewSession.Visibility = Visibility.Collapsed;
                     textBlockPeriod.Visibility = Visibility.Collapsed;
                }
                textBlockShow.Visibility = Visibility.Collapsed;
                textBlockView.Visibility = Visibility.Visible;
                comboBoxPositiosView.Visibility = Visibility.Visible;
                comboBoxView.Visibility = Visibility.Collapsed;
                gridPositionGroupBy.Visibility = Visibility.Visible;

            }
            else if (tabControlBlotters.SelectedItem == doneTradesTabItem)
            {
                textBlockPeriod.Visibility = Visibility.Visible;
                comboBoxPeriod.Visibility = Visibility.Visible;
                comboBoxPositionsPeriod.Visibility = Visibility.Collapsed;
                textBlockShow.Visibility = Visibility.Collapsed;
                comboBoxPositiosView.Visibility = Visibility.Collapsed;
                comboBoxOrdersPeriod.Visibility = Visibility.Collapsed;
                btnNewSession.Visibility = Visibility.Collapsed;
                textBlockView.Visibility = Visibility.Visible;
                comboBoxView.Visibility = Visibility.Visible;
                gridPositionGroupBy.Visibility = Visibility.Collapsed;

            }
            else if (tabControlBlotters.SelectedItem == OrdersTabItem)
            {
                textBlockShow.Visibility = Visibility.Visible;
                comboBoxOrdersPeriod.Visibility = Visibility.Visible;
                comboBoxPositionsPeriod.Visibility = Visibility.Collapsed;
                btnNewSession.Visibility = Visibility.Collapsed;
                comboBoxPositiosView.Visibility = Visibility.Collapsed;
                textBlockPeriod.Visibility = Visibility.Visible;
                comboBoxPeriod.Visibility = Visibility.Visible;
                textBlockView.Visibility = Visibility.Visible;
                comboBoxView.Visibility = Visibility.Visible;
                gridPositionGroupBy.Visibility = Visibility.Collapsed;
            }
            else if (tabControlBlotters.SelectedItem == messagesTabItem)
            {
                textBlockPeriod.Visibility = Visibility.Collapsed;
                comboBoxPositionsPeriod.Visibility = Visibility.Collapsed;
                btnNewSession.Visibility = Visibility.Collapsed;
                textBlockShow.Visibility = Visibility.Collapsed;
                comboBoxPositiosView.Visibility = Visibility.Collapsed;
                comboBoxPeriod.Visibility = Visibility.Collapsed;
                comboBoxOrdersPeriod.Visibility = Visibility.Collapsed;
                textBlockView.Visibility = Visibility.Visible;
                comboBoxView.Visibility = Visibility.Visible;
                gridPositionGroupBy.Visibility = Visibility.Collapsed;

            }

            if (tabControlBlotters.SelectedItem == doneTradesTabItem)
            {
                doneTradesView.UpdateNetPositionAvgPrice();
            }
            else
            {
                UpdateNetPosition(string.Empty);
            }
            UpdatePeriodEnableState();
            UpdateContextMenu();
        }

        void OnCancelOrderRequested(object sender, OrderCancelEventArgs e)
        {
            if (CancelOrderRequested != null)
            {
                CancelOrderRequested(sender, e);
            }
        }

        /// <summary>
        /// Refuses with an error message when trading is disabled. Otherwise it re-raises the
        /// request with this control as the sender, unlike cancel requests, which keep the original
        /// sender.
        /// </summary>
        void OnOrderFillAtMarketRequested(object sender, FillAtMarktEventArgs e)
        {
            if (!AppData.IsTradingEnabled)
            {
                string message = MessageDisplayUtils.Instance.GetDisplayText("ID_NO_TRADING_CREDENTIAL_ERR");
                monitoringViewsPanel.DisplayMessage(message, MesssageDisplayTypes.Error);
                return;
            }
            if (OrderFillAtMarketRequested != null)
            {
                OrderFillAtMarketRequested((object)this, e);
            }
        }

        void OnOrderSuspendResumeRequested(object sender, SupendResumeRequestEventArgs e)
        {
            if (OrderSuspendResumeRequested != null)
            {
                OrderSuspendResumeRequested((object)this, e);
            }
        }

        /// <summary>
        /// Exports the grid of the selected tab; with no known tab selected nothing happens.
        /// </summary>
        private void OnExportButtonClick(object sender, RoutedEventArgs e)
        {
            MonitoringChildViewHelperBase monitorHelper = GetSelectedViewHelper();
            if (monitorHelper == null)
            {
                return;
            }
            monitorHelper.ExportToCSV();
        }

        /// <summary>
        /// Builds the print workbook on a BackgroundWorker so the UI stays responsive. The print
        /// button stays disabled until PrintBlotter re-enables it, which also stops the Ctrl+P
        /// binding from starting a second print in the meantime.
        /// </summary>
        private void OnPrintButtonClick(object sender, RoutedEventArgs e)
        {
            MonitoringChildViewHelperBase monitorHelper = GetSelectedViewHelper();
            if (monitorHelper != null)
            {
                buttonPrint.IsEnabled = false;
                var blotterPrintOptions = monitorHelper.GetBlotterPrintOptions();
                var printBlotterAction = new Action<Telerik.Windows.Documents.Spreadsheet.Model.Workbook>(PrintBlotter);
                BackgroundWorker printBlotterWorker = new BackgroundWorker();
                printBlotterWorker.DoWork += (object obj, DoWorkEventArgs args) =>
                {
                    Workbook workBook = monitorHelper.ProcessPrintBlotter(args.Argument as BlotterPrintOptions);
                    args.Result = workBook;
                };
                printBlotterWorker.RunWorkerCompleted += (object obj, RunWorkerCompletedEventArgs args) =>
                 {
                     Workbook workBook = args.Result as Workbook;
                     // RunWorkerCompleted normally arrives on the thread that started the worker;
                     // the dispatcher check covers the case where it does not.
                     if (!this.Dispatcher.CheckAccess())
                     {
                         this.Dispatcher.BeginInvoke(printBlotterAction, workBook);
                         return;
                     }
                     printBlotterAction(workBook);
                 };
                printBlotterWorker.RunWorkerAsync(blotterPrintOptions);
            }
        }

        /// <summary>
        /// Ticket printing applies only to the done-trades tab; the button is disabled while the
        /// synchronous print call runs.
        /// </summary>
        private void OnPrintTradeTicketClicked(object sender, RoutedEventArgs e)
        {
            MonitoringChildViewHelperBase monitorHelper = GetSelectedViewHelper();
            if (monitorHelper != null && monitorHelper is DoneTradesViewHelper)
            {
                btnPrintTradeTickets.IsEnabled = false;

                (monitorHelper as DoneTradesViewHelper).PrintDoneTradeTickets();

                btnPrintTradeTickets.IsEnabled = true;
            }
        }

        /// <summary>
        /// An item with an empty tag is logged and ignored. Otherwise the change goes through
        /// QueryTradeHistory, which decides whether the loaded history already covers the new
        /// period.
        /// </summary>
        private void OnPeriodSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RadComboBoxItemEx selectedPeriod = comboBoxPeriod.SelectedItem as RadComboBoxItemEx;
            string period = selectedPeriod.Tag;
            if (String.IsNullOrEmpty(period))
            {
                MessageLogger.Instance.LogMessage("Blotter: Invalid Period Selected:" + selectedPeriod.Content.ToString());
                return;
            }
            MessageLogger.Instance.LogMessage("Blotter: User selected done trades period: " + comboBoxPeriod.Text);
            QueryTradeHistory(TradeHistoryTriggers.PeriodChange);
        }

        /// <summary>
        /// Switching between ACTIVE and ALL only refilters the orders; the period combo is then
        /// enabled or disabled, since ACTIVE ignores it.
        /// </summary>
        private void OnOrdersPeriodSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MessageLogger.Instance.LogMessage("Blotter: User selected orders State View: " + comboBoxOrdersPeriod.Text);
            UpdateOrdersViewFilters();
            UpdatePeriodEnableState();
        }

        private void OnPositiosViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MessageLogger.Instance.LogMessage("Blotter: User selected positions view: " + comboBoxPositiosView.Text);
            HandleViewChangeInPositions();

        }

        /// <summary>
        /// The session selection matters only under client-side position management; otherwise the
        /// change is ignored.
        /// </summary>
        private void OnPositionsPeriodSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AppData.UserPermissionsObj == null || !AppData.UserPermissionsObj.UseClientSidePositionManagement)
                return;
            MessageLogger.Instance.LogMessage("Blotter: User selected positions period: " + comboBoxPositionsPeriod.Text);
            HandlePositionInputParameterChange();
        }

        /// <summary>
        /// Starts a new position session. The first open Session entry gets the current UTC time as
        /// its end. A new Session entry built from that same instant is inserted at the top and
        /// selected, and positions are then subscribed for it.
        /// </summary>
        private void OnNewPositionSessionClicked(object sender, RoutedEventArgs e)
        {
            if (!AppData.UserPermissionsObj.UseClientSidePositionManagement)
                return;

            DateTime endTime = CommonUtils.GetCurrentDateTimeInUtc();

            // Only one open session is expected, so the loop stops at the first Session entry
            // without an end time.
            foreach (PositionSession session in positionPeriods)
            {
                if (session.PositionDuration == PositionDurations.Session)
                {
                    if (!session.EndTime.HasValue)
                    {
                        session.EndTime = endTime;
                        break;
                    }
                }
            }

            PositionSession newSession = new PositionSession(PositionDurations.Session, endTime);
            positionPeriods.Insert(0, newSession);

            comboBoxPositionsPeriod.SelectedIndex = 0;
            HandlePositionInputParameterChange();


        }

        /// <summary>
        /// A refresh always queries, and GetTradeHisoryRequest then ends the range at the trade
        /// date instead of before the loaded data.
        /// </summary>
        private void OnRefreshButtonClick(object sender, RoutedEventArgs e)
        {
            MessageLogger.Instance.LogMessage("User clicked Refresh button.");
            QueryTradeHistory(TradeHistoryTriggers.RefreshButtonClicked);
        }

        private void OnViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateViewFilters();
        }

        /// <summary>
        /// While attached, a request to attach again is ignored. Detaching, or re-attaching a
        /// floating panel, is forwarded with fresh window arguments.
        /// </summary>
        private void OnTearOffButtonClicked(object sender,PanelButtonClickedEventArgs e)
        {
            if (Attached && !e.TearOffState)
                return;
            if (TearOffButtonClicked != null)
            {
                TearOffEventArgs args = GetTearOffEventArgs();
                args.TearOffState = e.TearOffState;
                TearOffButtonClicked(this, args);
            }
        }

        /// <summary>
        /// RFS requests with no trading event are not blotter entries and are skipped.
        /// </summary>
        void OnRFSRequestUpdated(object sender, RFSRequestUpdateEventArgs e)
        {
            if (e == null || e.RFSRequestObj == null)
            {
                return;
            }
            if (e.RFSRequestObj.TradingEvent == TradingEvents.None)
            {
                return;
            }
            BlottersDataStrore.Instance.Add(e.RFSRequestObj);
        }

        /// <summary>
        /// Handles trades from the ESP order book, the RFS manager and the chief dealer sources.
        /// Provider notifications and null entries are skipped; every other trade is logged and
        /// added to the data store one at a time.
        /// </summary>
        void OnTradesProcessed(object sender, TradesProcessedEventArgs e)
        {
            if (e == null || e.Trades == null || e.Trades.Count == 0)
            {
                return;
            }

            foreach (Trade trade in e.Trades)
            {
                if (trade == null || trade.TradingEvent == TradingEvents.ProviderNotification)
                {
                    continue;
                }
                MessageLogger.Instance.LogMessage("Trading Event Occured, Trade Id:" + trade.OrderId + "|" + trade.TradeId + "|" + trade.TradingEvent.ToString() + "|Session" + "|" + (trade.IsChiefDealerMessage ? "Chief dealer" : "Trader"));
                BlottersDataStrore.Instance.Add(trade);
            }
        }

        /// <summary>
        /// From the cancellation feed, only trades marked as trade or allocation conflicts are
        /// taken; they are formatted before being added.
        /// </summary>
        void OnTradeCancellationsReceived(object sender, TradeUpdateEventArgs e)
        {
            if (e == null || e.TradeCollection == null || e.TradeCollection.Count == 0)
            {
                return;
            }
            foreach (Trade trade in e.TradeCollection)
            {
                if (trade == null)
                {
                    continue;
                }
                if (trade.TradingEvent != TradingEvents.TradeConflict && trade.TradingEvent != TradingEvents.AllocationConflict)
                {
                    continue;
                }
                trade.ApplyFormatting();
                MessageLogger.Instance.LogMessage("Trading Event Occured, Trade Details: " + trade.OrderId + "|" + trade.TradeId + "|" + trade.TradingEvent.ToString() + "|Session" + "|" + (trade.IsChiefDealerMessage ? "Chief dealer" : "Trader"));
                BlottersDataStrore.Instance.Add(trade);
            }
        }

        /// <summary>
        /// Re-posts itself to the UI thread before anything else, since it changes trades bound to
        /// the grid. Every amendment is logged first. Its customer and counterparty accounts are
        /// then copied onto every repository trade with the same TradeId, so duplicates under that
        /// id are all updated. An exception stops the loop and is logged.
        /// </summary>
        void OnTradeAmendmentReceived(object sender, TradeUpdateEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                TradeUpdateEventHandler handler = new TradeUpdateEventHandler(OnTradeAmendmentReceived);
                this.Dispatcher.BeginInvoke(handler, new object[] { sender, e });
                return;
            }

            if (e == null || e.TradeCollection == null || e.TradeCollection.Count == 0)
            {
                return;
            }
            try
            {
                foreach (Trade trade in e.TradeCollection)
                {
                    MessageLogger.Instance.LogMessage("Trading Event Occured, Trade Details: " + trade.OrderId + "|" + trade.TradeId + "|" + trade.TradingEvent.ToString() + "|" + trade.CustomerAccount + "|" + trade.CounterPartyAccount);
                }
                // Update customer and counterparty account for trades.
                foreach (Trade trade in e.TradeCollection)
                {
                    if (trade != null)

                    {
                        IEnumerable<Trade> tradesMatched = BlottersDataStrore.Instance.TradesRepository.Where(t => t.TradeId == trade.TradeId);
                        if (tradesMatched != null)
                        {
                            foreach (Trade tradeMatched in tradesMatched)
                            {
                                tradeMatched.CounterPartyAccount = trade.CounterPartyAccount;
                                tradeMatched.CustomerAccount = trade.CustomerAccount;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at MonitoringViews.OnTradeAmendmentReceived ", ex);

            }
        }

        /// <summary>
        /// The event carries only an order id, so the order is looked up in the ESP order book, and
        /// unknown ids are ignored. A top-of-book subscription for the order's currency pair is
        /// made for the orders view before the order is added.
        /// </summary>
        void OnOrderSubmitted(object sender, OrderUpdatedEventArgs e)
        {
            if (e == null || string.IsNullOrEmpty(e.OrderId))
            {
                return;
            }
            Order order = OrderBook.ESPOrderBookInstance.GetOrderByOrderId(e.OrderId);
            if (order == null)
            {
                return;
            }
            TOBSubscriptionHelper.GetInstance(ordersView.ViewId).MakeSubscription(order.CcyPair);
            MessageLogger.Instance.LogMessage("Trading Event Occured, Order Id:" + order.OrderId + "|" + order.TradingEvent.ToString() + "|" + "Session");
            BlottersDataStrore.Instance.Add(order);
        }

        /// <summary>
        /// Same flow as OnOrderSubmitted, except the order comes from the chief dealer order book.
        /// </summary>
        void OnChiefDealerOrderSubmitted(object sender, OrderUpdatedEventArgs e)
        {
            if (e == null || string.IsNullOrEmpty(e.OrderId))
            {
                return;
            }
            Order order = ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).GetOrderByOrderId(e.OrderId);
            if (order == null)
            {
                return;
            }
            TOBSubscriptionHelper.GetInstance(ordersView.ViewId).MakeSubscription(order.CcyPair);
            MessageLogger.Instance.LogMessage("Trading Event Occured, Order Id:" + order.OrderId + "|" + order.TradingEvent.ToString() + "|" + "Session");
            BlottersDataStrore.Instance.Add(order);
        }

        /// <summary>
        /// Restated, amended, cancelled and failed orders carry the order object itself. It is
        /// logged with its event, version and amount, then added to the data store.
        /// </summary>
        void OnOrderRestated(object sender, OrderUpdatedEventArgs e)
        {
            if (e == null || e.OrderObj == null)
            {
                return;
            }
            MessageLogger.Instance.LogMessage("Trading Event Occured, Order Id:" + e.OrderObj.OrderId + "|" + e.OrderObj.TradingEvent.ToString() + "|" + e.OrderObj.Version + "|" + e.OrderObj.OrderAmount.ToString() + "|Session");
            BlottersDataStrore.Instance.Add(e.OrderObj);
        }

        /// <summary>
        /// Same as a restatement, but the log line also records the amended price.
        /// </summary>
        void OnOrderAmended(object sender, OrderUpdatedEventArgs e)
        {
            if (e == null || e.OrderObj == null)
            {
                return;
            }
            MessageLogger.Instance.LogMessage("Trading Event Occured, Order Id:" + e.OrderObj.OrderId + "|" + e.OrderObj.TradingEvent.ToString() + "|" + e.OrderObj.Version + "|" + e.OrderObj.OrderAmount.ToString() + "|" + e.OrderObj.Price + "|Session");
            BlottersDataStrore.Instance.Add(e.OrderObj);
        }

        void OnOrderCancelled(object sender, OrderUpdatedEventArgs e)
        {
            if (e == null || e.OrderObj == null)
            {
                return;
            }
            MessageLogger.Instance.LogMessage("Trading Event Occured, Order Id:" + e.OrderObj.OrderId + "|" + e.OrderObj.TradingEvent.ToString() + "|Session");
            BlottersDataStrore.Instance.Add(e.OrderObj);
        }

        /// <summary>
        /// Submission failures are added like any other order update, so they show in the orders
        /// grid with their trading event.
        /// </summary>
        void OnOrderSubmissionFailed(object sender, OrderUpdatedEventArgs e)
        {
            if (e == null || e.OrderObj == null)
            {
                return;
            }
            MessageLogger.Instance.LogMessage("Trading Event Occured, Order Id:" + e.OrderObj.OrderId + "|" + e.OrderObj.TradingEvent.ToString() + "|Session");
            BlottersDataStrore.Instance.Add(e.OrderObj);
        }

        void OnOrderSubmissionPending(object sender, OrderUpdatedEventArgs e)
        {
            if (e == null || e.OrderObj == null)
            {
                return;
            }
            MessageLogger.Instance.LogMessage("Trading Event Occured, Order Id:" + e.OrderObj.OrderId + "|" + e.OrderObj.TradingEvent.ToString() + "|Session");
            BlottersDataStrore.Instance.Add(e.OrderObj);
        }

        void OnOrderCancellationFailed(object sender, OrderUpdatedEventArgs e)
        {
            if (e == null || e.OrderObj == null)
            {
                return;
            }
            MessageLogger.Instance.LogMessage("Trading Event Occured, Order Id:" + e.OrderObj.OrderId + "|" + e.OrderObj.TradingEvent.ToString() + "|Session");
            BlottersDataStrore.Instance.Add(e.OrderObj);
        }

        /// <summary>
        /// A client-side timeout is shown with the timeout icon and handled as a failure. Any other
        /// result, successful or not, is processed on a new task off the UI thread; the processor
        /// then raises its completed or failed event, handled below.
        /// </summary>
        private void OnTradeHistoryDownloaded(object sender, TradeHistoryDownloadEventArgs e)
        {
            if (e != null && !e.IsSuccessful && e.ErrorCode == "FX_CLIENT_TIME_OUT")
            {
                HandleTradeHistoryClientTimeout();
                return;
            }

            new Task(() => { tradeHistoryProcessor.Process(e); }).Start();
        }

        /// <summary>
        /// Returns the blotter to a usable state after a failed or timed-out history load:
        /// notifications are resumed if still suspended, the status is cleared and the controls are
        /// re-enabled.
        /// </summary>
        void OnTradeHisoryProcessingFailed(object sender, EventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                EventHandler handler = new System.EventHandler(OnTradeHisoryProcessingFailed);
                this.Dispatcher.BeginInvoke(handler, new object[] { sender, e });
                return;
            }

            if (BlottersDataStrore.Instance.TradesRepository.NotificationsSuspended)
            {
                BlottersDataStrore.Instance.TradesRepository.ResumeNotifications();
            }

            MessageLogger.Instance.LogMessage("Trade History Processing Failed.");
            ClearStatus(this, new EventArgs());
            UpdateControlState(true);
            // Selecting index 0, the session period, fires OnPeriodSelectionChanged. For the
            // session period, IsTradeHistoryQueryRequired finds no branch that asks for a query,
            // so normally it only refilters instead of retrying. The next line refilters in any
            // case, covering the situation where index 0 was already selected.
            comboBoxPeriod.SelectedIndex = 0;
            UpdateViewFilters();
        }

        /// <summary>
        /// Records how far back history now reaches: the event's FromTradeDate when given,
        /// otherwise a date derived from the selected period. The date is shared with the helper
        /// and drives the next GetTradeHisoryRequest. Notifications resume before the filters are
        /// reapplied, and then the controls are re-enabled.
        /// </summary>
        void OnTradeHisoryProcessingCompleted(object sender, TradeHistoryCompleteEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                EventHandler<TradeHistoryCompleteEventArgs> handler = new EventHandler<TradeHistoryCompleteEventArgs>(OnTradeHisoryProcessingCompleted);
                this.Dispatcher.BeginInvoke(handler, new object[] { sender, e });
                return;
            }
            MessageLogger.Instance.LogMessage("Trade History Processing completed.");
            if (e != null && e.FromTradeDate != DateTime.MinValue)
            {
                lastQueriedFromTradeDate = e.FromTradeDate;
            }
            else
            {
                UpdateLastQueriedFromTradeDate();
            }
            tradeHistoryHelper.LastQueriedFromTradeDate = lastQueriedFromTradeDate;
            BlottersDataStrore.Instance.TradesRepository.ResumeNotifications();
            if (BlottersDataStrore.Instance.OrdersRepository.NotificationsSuspended)
            {
                BlottersDataStrore.Instance.OrdersRepository.ResumeNotifications();
            }
            ClearStatus(this, new EventArgs());
            UpdateViewFilters();
            UpdateControlState(true);
            UpdateOffAllOrgButtonState = true;
        }

        /// <summary>
        /// Relevant only while the orders combo shows ACTIVE. The closed order is found in the
        /// repository and put through an edit and commit on the grid's items, so its row is
        /// re-evaluated by the view and can leave the active list. Off the UI thread it re-posts
        /// itself through the cached delegate.
        /// </summary>
        void OnOrderClosed(object sender, OrderUpdatedEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(orderClosedEventHandler, new object[] { sender, e });
                return;
            }
            if (e == null || e.OrderObj == null)
            {
                return;
            }
            if (!e.OrderObj.IsClosed)
            {
                return;
            }

            try
            {
                RadComboBoxItemEx ordersPeriodList = this.comboBoxOrdersPeriod.SelectedItem as RadComboBoxItemEx;
                if (ordersPeriodList != null && ordersPeriodList.Tag.ToString() != PERIOD_ACTIVE)
                {
                    return;
                }

                var ordersCollection = BlottersDataStrore.Instance.OrdersRepository;
                Order order = ordersCollection.FirstOrDefault(i => i.OrderId == e.OrderObj.OrderId);
                if (order != null)
                {
                    this.ordersView.ordersGridView.Items.EditItem(order);
                    this.ordersView.ordersGridView.Items.CommitEdit();
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at MonitoringViews.OnOrderClosed ", ex);

            }
        }

        /// <summary>
        /// The menu item's checked state is the source of truth for both the view flag and the net
        /// position text.
        /// </summary>
        private void OnMenuItemNetPositionClick(object sender, RadRoutedEventArgs e)
        {
            Telerik.Windows.Controls.RadMenuItem menuItem = e.OriginalSource as Telerik.Windows.Controls.RadMenuItem;
            doneTradesView.DisplayNetPosition = menuItem.IsChecked;
            HandleDisplayNetPositionValueChange(menuItem.IsChecked);
        }

        /// <summary>
        /// Shared by the menu click and RestoreLayout; turning the flag off also clears the net
        /// position text.
        /// </summary>
        private void HandleDisplayNetPositionValueChange(Boolean IsChecked)
        {
            doneTradesView.DisplayNetPosition = IsChecked;
            if (!doneTradesView.DisplayNetPosition)
            {
                UpdateNetPosition(string.Empty);
            }
        }

        /// <summary>
        /// Selects every visible trade in the net position currency pair. Nothing happens when no
        /// pair is known, and a null item ends the scan without changing the selection.
        /// </summary>
        private void OnMenuItemSelectAllClick(object sender, RadRoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(doneTradesView.NetPositionCcyPair))
            {
                return;
            }
            List<Trade> tradesToSelect = new List<Trade>();

            foreach (Trade trade in doneTradesView.doneTradesGridView.Items)
            {
                if (trade == null)
                {
                    return;
                }
                if (trade.CcyPair == doneTradesView.NetPositionCcyPair)
                {
                    tradesToSelect.Add(trade);
                }
            }
            doneTradesView.doneTradesGridView.Select(tradesToSelect);
        }

        /// <summary>
        /// Clears the grid selection, which also makes Select All disabled the next time the menu
        /// opens.
        /// </summary>
        private void OnMenuUnSelectAllClick(object sender, RadRoutedEventArgs e)
        {
            if (doneTradesView.doneTradesGridView.SelectedItems != null)
            {
                doneTradesView.doneTradesGridView.SelectedItems.Clear();
            }
        }

        /// <summary>
        /// Copies the trade id of the row under the context menu; a clipboard failure is logged.
        /// </summary>
        private void OnCopyTradeIdClick(object sender, RadRoutedEventArgs e)
        {
            GridViewRow row = contextMenuBlotter.GetClickedElement<GridViewRow>();
            if (row == null)
            {
                return;
            }
            Trade trade = row.DataContext as Trade;
            if (trade != null)
            {
                try
                {
                    Clipboard.SetText(trade.TradeId);
                    MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.INFORMATION, string.Format(CultureInfo.InvariantCulture, "Trade Id:{0} is copied to Clipboard", trade.TradeId));
                }
                catch (Exception exception)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.ERROR, exception.ToString());
                }
            }
         }

        /// <summary>
        /// Opens column configuration for the selected tab's grid.
        /// </summary>
        void OnMenuConfigureColumnsClick(object sender, RadRoutedEventArgs e)
        {
            MonitoringChildViewHelperBase monitorHelper = GetSelectedViewHelper();
            if (monitorHelper == null)
            {
                return;
            }
            monitorHelper.ConfigureGridColumns();                
        }

        /// <summary>
        /// Select All is enabled, and labelled with the currency pair, only when net position is
        /// on, rows are selected and a pair is known. Copy Trade Id needs a clicked row. Other tabs
        /// keep the states set by UpdateContextMenu.
        /// </summary>
        void OnBlotterContextMenuOpening(object sender, RadRoutedEventArgs e)
        {
            if (tabControlBlotters.SelectedItem == doneTradesTabItem)
            {
                if (menuItemNetPosition.IsChecked && doneTradesView.doneTradesGridView.SelectedItems.Count > 0 && !string.IsNullOrEmpty(doneTradesView.NetPositionCcyPair))
                {
                    menuItemSelectAll.Header = "Select All " + doneTradesView.NetPositionCcyPair;
                    menuItemSelectAll.IsEnabled = true;
                    menuItemUnSelectAll.IsEnabled = true;
                }
                else
                {
                    menuItemSelectAll.Header = SELECT_ALL;
                    menuItemSelectAll.IsEnabled = false;
                    menuItemUnSelectAll.IsEnabled = false;
                }
                GridViewRow row = contextMenuBlotter.GetClickedElement<GridViewRow>();
                menuItemCopyTradeId.IsEnabled = (row != null);
            }
        }

        /// <summary>
        /// Pending orders are logged and added the same way as the other order updates.
        /// </summary>
        void OnOrderPending(object sender, OrderUpdatedEventArgs e)
        {
            if (e == null || e.OrderObj == null)
            {
                return;
            }
            MessageLogger.Instance.LogMessage("Trading Event Occured, Order Id:" + e.OrderObj.OrderId + "|" + e.OrderObj.TradingEvent.ToString() + "|Session");
            BlottersDataStrore.Instance.Add(e.OrderObj);
        }

        /// <summary>
        /// Restarts the debounce timer; see delayedSeachTimer.
        /// </summary>
        private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            delayedSeachTimer.Stop();
            delayedSeachTimer.Start();
        }

        /// <summary>
        /// The timer is stopped so it fires once per pause, and the same text filters all four
        /// grids.
        /// </summary>
        private void OnDelayedSeachTimerTick(object sender, EventArgs e)
        {
            delayedSeachTimer.Stop();
            string searchText = textBoxSearch.Text;
            doneTradesView.Helper.ApplyFilter(searchText);
            ordersView.Helper.ApplyFilter(searchText);
            positionsView.Helper.ApplyFilter(searchText);
            auditMessagesView.Helper.ApplyFilter(searchText);
        }

        /// <summary>
        /// Clearing the text fires OnSearchTextChanged, so the filters reset after the debounce
        /// delay.
        /// </summary>
        private void OnButtonClearClick(object sender, RoutedEventArgs e)
        {
            textBoxSearch.Text = string.Empty;
        }
        /// <summary>
        /// Handles only acknowledgements for this view, checked before re-posting to the UI thread.
        /// A message is shown only when the order is in the blotter's repository; success and
        /// failure use different texts and message types.
        /// </summary>
        void OnOrderAmendRequestAcknowledged(object sender, OrderAmendmentAckEventArgs e)
        {
            if (e == null || e.RequestData == null || e.RequestData.FXIView != FXIViews.TradeAndMessages)
            {
                return;
            }
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(orderAmendmentReqAcknowledged, new object[] { sender, e });
                return;
            }
            Order order = BlottersDataStrore.Instance.OrdersRepository.Where((i) => i.OrderId.Equals(e.RequestData.OrderId)).FirstOrDefault();
            if (order == null)
            {
                return;
            }

            if (e.Successful)
            {
                string msg = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ESP_ORDER_AMEND_SUCCESS", new string[] { e.RequestData.OrderId });
                monitoringViewsPanel.DisplayMessage(msg, MesssageDisplayTypes.Information);
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Order Amend: request successful, Order Id: " + e.RequestData.OrderId);
            }
            else
            {
                string msg = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ESP_ORDER_AMEND_FAILED", new string[] { e.RequestData.OrderId });
                monitoringViewsPanel.DisplayMessage(msg, MesssageDisplayTypes.Error);
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Order Amend: request failed, Order Id: " + e.RequestData.OrderId);
            }
        }
        /// <summary>
        /// Both this handler and the next set the off-all-organization flag on a thread-pool task
        /// rather than the calling thread; the setter's lock guards the write.
        /// </summary>
        void OnOrdersCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

            System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
            {
                UpdateOffAllOrgButtonState = true;
            });

            task.Start();
        }
        void OnOrdersOffButtonStateChanged(object sender, EventArgs e)
        {
            System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
            {
                UpdateOffAllOrgButtonState = true;
            });

            task.Start();
        }

        /// <summary>
        /// Cancels all organization orders through the parent page's order book manager; the
        /// handler is hooked only when the user has organization order rights.
        /// </summary>
        void OnOffAllOrgButtonClicked(object sender, System.EventArgs e)
        {
            parent.OrderBookManagerObj.CancelAllOrgOrders();
        }
        private void OnPositionGroupBySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            HandlePositionInputParameterChange();
        }
        /// <summary>
        /// The blotter cache has finished loading, which is one of the conditions
        /// QueryTradeHistoryOnLogin waits for.
        /// </summary>
        void OnTradeHistoryCacheDeseralizationComplete(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(QueryTradeHistoryOnLogin));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Runs from the constructor, before login. It marks the panel as attached, hooks the tab
        /// events, and sets up the 5-second status timer and the status icons. It also adds the
        /// toolbar to the title bar and creates the trade history helper, whose cache-loaded event
        /// can later trigger the login query.
        /// </summary>
        private void Initialize()
        {
            Attached = true;
            tabControlBlotters.PreviewSelectionChanged += new RadSelectionChangedEventHandler(OnTabControlPreviewSelectionChanged);
            tabControlBlotters.SelectionChanged += new RadSelectionChangedEventHandler(OnTabControlSelectionChanged);
            errorDisplayTimer = new DispatcherTimer();
            errorDisplayTimer.Interval = new TimeSpan(0, 0, 5);
            errorDisplayTimer.Tick += new EventHandler(ClearStatus);
            imageStatus.Source = Application.Current.Resources["errorMessageImage"] as BitmapImage;
            imageTradeHistoryTimeout.Source = Application.Current.Resources["errorMessageImage"] as BitmapImage;

            toolbar = new MonitoringViewsToolbar();
            monitoringViewsPanel.AddAdditionalTitlebarContent(toolbar);

            tradeHistoryHelper = new TradeHistoryHelper();
            tradeHistoryHelper.TradeHistoryCacheDeseralized += OnTradeHistoryCacheDeseralizationComplete;
        }

        /// <summary>
        /// Fills every toolbar combo, with items that depend on permissions. ONE_WEEK needs
        /// one-week history rights; account and trader grouping need a chief dealer; organization
        /// grouping needs sales dealer trading. The customers view needs a chief dealer in a broker
        /// organization, where the organization view can also be hidden. The summary grouping is
        /// always added first, so other methods use index 0 as their fallback.
        /// </summary>
        private void InitializePeriods()
        {
            periodList = new List<RadComboBoxItemEx>();
            RadComboBoxItemEx sessionPeriod = new RadComboBoxItemEx
            {
                Tag = PERIOD_SESSION,
                Content = MessageDisplayUtils.Instance.GetDisplayText("PERIOD_SESSION")
            };
            RadComboBoxItemEx todayPeriod = new RadComboBoxItemEx
            {

                Tag = PERIOD_TODAY,
                Content = MessageDisplayUtils.Instance.GetDisplayText("PERIOD_TODAY")
            };
            RadComboBoxItemEx twoDayPeriod = new RadComboBoxItemEx
            {
                Tag = PERIOD_TWO_DAYS,
                Content = MessageDisplayUtils.Instance.GetDisplayText("PERIOD_TWO_DAYS")
            };
            RadComboBoxItemEx oneWeek = new RadComboBoxItemEx
            {
                Tag = PERIOD_ONE_WEEK,
                Content = MessageDisplayUtils.Instance.GetDisplayText("PERIOD_ONE_WEEK")
            };

            

            periodList.Add(sessionPeriod);
            periodList.Add(todayPeriod);
            periodList.Add(twoDayPeriod);
            if (AppData.UserPermissionsObj.AllowOneWeekTradeHistory)
            {
                periodList.Add(oneWeek);
            }
            comboBoxPeriod.ItemsSource = periodList;
            comboBoxPeriod.DisplayMemberPath = PERIOD_DISPLAY_MEMBER_PATH;

            ordersPeriodList = new List<RadComboBoxItemEx>();
            RadComboBoxItemEx ordersPeriod = new RadComboBoxItemEx
            {
                Tag = PERIOD_ACTIVE,
                Content = MessageDisplayUtils.Instance.GetDisplayText("PERIOD_ACTIVE")
            };
            RadComboBoxItemEx allPeriodOrders = new RadComboBoxItemEx
            {
                Tag = PERIOD_ALL,
                Content = MessageDisplayUtils.Instance.GetDisplayText("PERIOD_ALL")
            };
            ordersPeriodList.Add(ordersPeriod);
            ordersPeriodList.Add(allPeriodOrders);
            comboBoxOrdersPeriod.ItemsSource = ordersPeriodList;
            comboBoxOrdersPeriod.DisplayMemberPath = PERIOD_DISPLAY_MEMBER_PATH;


            positionsViewList = new List<RadComboBoxItemEx>();
            RadComboBoxItemEx traderview = new RadComboBoxItemEx
            {
                Tag = POSITIONS_TRADER_VIEW,
                Content = MessageDisplayUtils.Instance.GetDisplayText("POSITIONS_TRADER_VIEW")

            };
            RadComboBoxItemEx orgview = new RadComboBoxItemEx
            {
                Tag = POSITIONS_ORG_VIEW,
                Content = MessageDisplayUtils.Instance.GetDisplayText("POSITIONS_ORG_VIEW")
            };
            positionsViewList.Add(traderview);
            positionsViewList.Add(orgview);
            comboBoxPositiosView.ItemsSource = positionsViewList;
            comboBoxPositiosView.DisplayMemberPath = PERIOD_DISPLAY_MEMBER_PATH;

            positionGroupByList = new List<RadComboBoxItemEx>();
            RadComboBoxItemEx summaryGroupBy = new RadComboBoxItemEx
            {
                Id = PositionGroupBy.NetBySymbol.ToString(),
                Content = MessageDisplayUtils.Instance.GetDisplayText("ID_POSITION_GRP_BY_SUMMARY")
            };
            RadComboBoxItemEx accountGroupBy = new RadComboBoxItemEx
            {
                Id = PositionGroupBy.Account.ToString(),
                Content = MessageDisplayUtils.Instance.GetDisplayText("ID_POSITION_GRP_BY_ACCOUNT")
            };
            RadComboBoxItemEx traderGroupBy = new RadComboBoxItemEx
            {
                Id = PositionGroupBy.Trader.ToString(),
                Content = MessageDisplayUtils.Instance.GetDisplayText("ID_POSITION_GRP_BY_TRADER")
            };
            RadComboBoxItemEx orgGroupBy = new RadComboBoxItemEx
            {
                Id = PositionGroupBy.Organization.ToString(),
                Content = MessageDisplayUtils.Instance.GetDisplayText("ID_POSITION_GRP_BY_ORGANIZATION")
            };
            positionGroupByList.Add(summaryGroupBy);

            if (BrameVan.Portable.GlobalData.AppData.IsChiefDealerUser)
            {
                positionGroupByList.Add(accountGroupBy);
                positionGroupByList.Add(traderGroupBy);
            }

            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowSalesDealerTrading)
            {
                positionGroupByList.Add(orgGroupBy);
            }
            comboBoxGroupBy.ItemsSource = positionGroupByList;
            comboBoxGroupBy.DisplayMemberPath = PERIOD_DISPLAY_MEMBER_PATH;


            viewList = new List<RadComboBoxItemEx>();
            RadComboBoxItemEx traderviewlist = new RadComboBoxItemEx
            {
                Tag = POSITIONS_TRADER_VIEW,
                Content = MessageDisplayUtils.Instance.GetDisplayText("POSITIONS_TRADER_VIEW")

            };
            RadComboBoxItemEx orgviewlist = new RadComboBoxItemEx
            {
                Tag = POSITIONS_ORG_VIEW,
                Content = MessageDisplayUtils.Instance.GetDisplayText("POSITIONS_ORG_VIEW")
            };
            RadComboBoxItemEx customersview = new RadComboBoxItemEx
            {
                Tag = BLOTTER_CUSTOMERS_VIEW,
                Content = MessageDisplayUtils.Instance.GetDisplayText("BLOTTER_CUSTOMERS_VIEW")
            };
            viewList.Add(traderviewlist);
            viewList.Add(orgviewlist);
      
            if (AppData.IsChiefDealerUser && AppData.IsBrokerOrganization)
            {
               viewList.Add(customersview);

                if (AppData.UserPermissionsObj.HideBlotterOrganizationView)
                {
                    viewList.Remove(orgviewlist);
                }
            }

            comboBoxView.ItemsSource = viewList;
            comboBoxView.DisplayMemberPath = PERIOD_DISPLAY_MEMBER_PATH;

            // The Session entry comes first, stamped with the current UTC time, followed by a
            // FromTime entry and a TradeDate entry; the position methods expect the newest session
            // at index 0.
            positionPeriods = new RadObservableCollection<PositionSession>();
            positionPeriods.Add(new PositionSession(PositionDurations.Session, CommonUtils.GetCurrentDateTimeInUtc()));
            positionPeriods.Add(new PositionSession(PositionDurations.FromTime) { Content = MessageDisplayUtils.Instance.GetDisplayText("PERIOD_SESSION_TODAY")});
            positionPeriods.Add(new PositionSession(PositionDurations.TradeDate) { Content = MessageDisplayUtils.Instance.GetDisplayText("PERIOD_TODAY") });

            comboBoxPositionsPeriod.ItemsSource = positionPeriods;
            comboBoxPositionsPeriod.DisplayMemberPath = PERIOD_DISPLAY_MEMBER_PATH;



        }
        /// <summary>
        /// The lists must exist before RestoreLayout selects saved items in them; size changes are
        /// hooked only here, after login.
        /// </summary>
        private void InitializeControls()
        {
            InitializePeriods();

            updateControlStateEventHandler = new UpdateControlStateEventHandler(UpdateControlState);
            RestoreLayout(AppData.Layout.MonitoringViews);
            SizeChanged += new SizeChangedEventHandler(OnMonitoringViewsSizeChanged);
        }

        /// <summary>
        /// Removes every handler before adding it, so repeated calls leave one subscription each.
        /// The removals sit in a try block, so a failure there still reaches the additions in
        /// finally. Chief dealer order book events are hooked only for chief dealers with
        /// organization order rights.
        /// </summary>
        private void SubscribeToDataEvents()
        {
            try
            {
                OrderBook.ESPOrderBookInstance.OrderSubmitted -= OnOrderSubmitted;
                OrderBook.ESPOrderBookInstance.OrderRestated -= OnOrderRestated;
                OrderBook.ESPOrderBookInstance.TradesProcessed -= OnTradesProcessed;
                OrderBook.ESPOrderBookInstance.OrderSubmissionFailed -= OnOrderSubmissionFailed;
                OrderBook.ESPOrderBookInstance.OrderSubmissionPending -= OnOrderSubmissionPending;
                OrderBook.ESPOrderBookInstance.OrderCancelled -= OnOrderCancelled;
                OrderBook.ESPOrderBookInstance.OrderCancellationFailed -= OnOrderCancellationFailed;
                OrderBook.ESPOrderBookInstance.OrderClosed -= OnOrderClosed;
                OrderBook.ESPOrderBookInstance.OrderPending -= OnOrderPending;
                OrderBook.ESPOrderBookInstance.OrderAmended -= OnOrderAmended;
                GridAPIClient.Instance.TradeHistoryDownloaded -= OnTradeHistoryDownloaded;
                tradeHistoryProcessor.TradeHisoryProcessingCompleted -= OnTradeHisoryProcessingCompleted;
                tradeHistoryProcessor.TradeHisoryProcessingFailed -= OnTradeHisoryProcessingFailed;
                RFSRequestManager.Instance.TradesProcessed -= OnTradesProcessed;
                RFSRequestManager.Instance.RFSRequestUpdated -= OnRFSRequestUpdated;
                GridAPIClient.Instance.TradeAmendmentReceived -= OnTradeAmendmentReceived;
                GridAPIClient.Instance.TradeCancellationsReceived -= OnTradeCancellationsReceived;
                GridAPIClient.Instance.OrderAmendmentRequestAcknowledged -= OnOrderAmendRequestAcknowledged;

                if (BrameVan.Portable.GlobalData.AppData.IsChiefDealerUser)
                {
                    if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ViewOrdersForOrganization)
                    {
                        ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).OrderSubmitted -= OnChiefDealerOrderSubmitted;
                        ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).OrderClosed -= OnOrderClosed;
                        ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).OrderCancelled -= OnOrderCancelled;
                        ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).OrderRestated -= OnOrderRestated;
                        ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).TradesProcessed -= OnTradesProcessed;
                        ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).OrderAmended -= OnOrderAmended;
                    }
                    ChiefDealerMessageController.Instance.TradesProcessed -= OnTradesProcessed;
                    ChiefDealerMessageController.Instance.CDNotificationSubscriptionCompleted -= OnCDNotificationSubscriptionCompleted;

                }
            }
            catch (Exception ex)
            {
            }
            finally
            {

                OrderBook.ESPOrderBookInstance.OrderSubmitted += OnOrderSubmitted;
                OrderBook.ESPOrderBookInstance.OrderRestated += OnOrderRestated;
                OrderBook.ESPOrderBookInstance.TradesProcessed += OnTradesProcessed;
                OrderBook.ESPOrderBookInstance.OrderSubmissionFailed += OnOrderSubmissionFailed;
                OrderBook.ESPOrderBookInstance.OrderSubmissionPending += OnOrderSubmissionPending;
                OrderBook.ESPOrderBookInstance.OrderCancelled += OnOrderCancelled;
                OrderBook.ESPOrderBookInstance.OrderCancellationFailed += OnOrderCancellationFailed;
                OrderBook.ESPOrderBookInstance.OrderClosed += OnOrderClosed;
                OrderBook.ESPOrderBookInstance.OrderPending += OnOrderPending;
                OrderBook.ESPOrderBookInstance.OrderAmended += OnOrderAmended;
                GridAPIClient.Instance.TradeHistoryDownloaded += OnTradeHistoryDownloaded;
                tradeHistoryProcessor.TradeHisoryProcessingCompleted += OnTradeHisoryProcessingCompleted;
                tradeHistoryProcessor.TradeHisoryProcessingFailed += OnTradeHisoryProcessingFailed;
                RFSRequestManager.Instance.TradesProcessed += OnTradesProcessed;
                RFSRequestManager.Instance.RFSRequestUpdated += OnRFSRequestUpdated;
                GridAPIClient.Instance.TradeAmendmentReceived += OnTradeAmendmentReceived;
                GridAPIClient.Instance.TradeCancellationsReceived += OnTradeCancellationsReceived;
                GridAPIClient.Instance.OrderAmendmentRequestAcknowledged += OnOrderAmendRequestAcknowledged;
                if (BrameVan.Portable.GlobalData.AppData.IsChiefDealerUser)
                {
                    if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ViewOrdersForOrganization)
                    {
                        ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).OrderSubmitted += OnChiefDealerOrderSubmitted;
                        ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).OrderClosed += OnOrderClosed;
                        ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).OrderCancelled += OnOrderCancelled;
                        ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).OrderRestated += OnOrderRestated;
                        ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).TradesProcessed += OnTradesProcessed;
                        ((OrderBook)ChiefDealerOrderBook.ESPOrderBookInstance).OrderAmended += OnOrderAmended;
                    }
                    ChiefDealerMessageController.Instance.TradesProcessed += OnTradesProcessed;
                    ChiefDealerMessageController.Instance.CDNotificationSubscriptionCompleted += OnCDNotificationSubscriptionCompleted;

                }
            }
        }

        /// <summary>
        /// A successful chief dealer subscription unblocks the login query, which is posted to the
        /// UI thread; failures are ignored.
        /// </summary>
        void OnCDNotificationSubscriptionCompleted(object sender, ActiveOrderQueryStatusEventArgs e)
        {
            try
            {
                if(e == null || !e.IsSucessfull)
                    return;
                this.Dispatcher.BeginInvoke(new Action(QueryTradeHistoryOnLogin));
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at MonitoringViews.OnCDNotificationSubscriptionCompleted", ex);
                
            }
        }
        /// <summary>
        /// Same remove-then-add pattern for the child views, toolbar controls, search box, debounce
        /// timer and tear-off button.
        /// </summary>
        private void SubscribeToControlEvents()
        {
            try
            {
                doneTradesView.UpdateNetPosition -= OnNetPositionUpdated;
                ordersView.CancelOrderRequested -= new EventHandler<OrderCancelEventArgs>(OnCancelOrderRequested);
                ordersView.OrderFillAtMarketRequested -= new EventHandler<FillAtMarktEventArgs>(OnOrderFillAtMarketRequested);
                ordersView.OrderSuspendResumeRequested -= new EventHandler<SupendResumeRequestEventArgs>(OnOrderSuspendResumeRequested);
                comboBoxPeriod.SelectionChanged -= OnPeriodSelectionChanged;
                comboBoxOrdersPeriod.SelectionChanged -= OnOrdersPeriodSelectionChanged;
                comboBoxPositiosView.SelectionChanged -= OnPositiosViewSelectionChanged;
                comboBoxPositionsPeriod.SelectionChanged -= OnPositionsPeriodSelectionChanged;
                comboBoxView.SelectionChanged -= OnViewSelectionChanged;
                buttonExport.Click -= OnExportButtonClick;
                buttonPrint.Click -= OnPrintButtonClick;
                btnPrintTradeTickets.Click -= OnPrintTradeTicketClicked;
                buttonRefresh.Click -= OnRefreshButtonClick;

                checkBoxIncludeNewTrades.Checked -= OnCheckBoxInCludeNewTradesCheckChanged;
                checkBoxIncludeNewTrades.Unchecked -= OnCheckBoxInCludeNewTradesCheckChanged;
                contextMenuBlotter.Opening -= new Telerik.Windows.RadRoutedEventHandler(OnBlotterContextMenuOpening);
                textBoxSearch.TextChanged -= OnSearchTextChanged;
                buttonClear.Click -= OnButtonClearClick;
                delayedSeachTimer.Tick -= OnDelayedSeachTimerTick;
                comboBoxGroupBy.SelectionChanged -= OnPositionGroupBySelectionChanged;
                btnNewSession.Click -= OnNewPositionSessionClicked;
                monitoringViewsPanel.TearOffButtonClicked -= OnTearOffButtonClicked;
                if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ViewOrdersForOrganization)
                {
                    toolbar.buttonOffAllOrg.ClickEx -= OnOffAllOrgButtonClicked;
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                doneTradesView.UpdateNetPosition += new EventHandler<NetPositionEventArgs>(OnNetPositionUpdated);
                ordersView.CancelOrderRequested += new EventHandler<OrderCancelEventArgs>(OnCancelOrderRequested);
                ordersView.OrderFillAtMarketRequested += new EventHandler<FillAtMarktEventArgs>(OnOrderFillAtMarketRequested);
                ordersView.OrderSuspendResumeRequested += new EventHandler<SupendResumeRequestEventArgs>(OnOrderSuspendResumeRequested);
                comboBoxPeriod.SelectionChanged += OnPeriodSelectionChanged;
                comboBoxOrdersPeriod.SelectionChanged += OnOrdersPeriodSelectionChanged;
                comboBoxPositiosView.SelectionChanged += OnPositiosViewSelectionChanged;
                comboBoxPositionsPeriod.SelectionChanged += OnPositionsPeriodSelectionChanged;
                comboBoxView.SelectionChanged += OnViewSelectionChanged;
                buttonExport.Click += OnExportButtonClick;
                buttonPrint.Click += OnPrintButtonClick;
                btnPrintTradeTickets.Click += OnPrintTradeTicketClicked;
                buttonRefresh.Click += OnRefreshButtonClick;
                checkBoxIncludeNewTrades.Checked += OnCheckBoxInCludeNewTradesCheckChanged;
                checkBoxIncludeNewTrades.Unchecked += OnCheckBoxInCludeNewTradesCheckChanged;
                contextMenuBlotter.Opening += new Telerik.Windows.RadRoutedEventHandler(OnBlotterContextMenuOpening);
                textBoxSearch.TextChanged += OnSearchTextChanged;
                buttonClear.Click += OnButtonClearClick;
                delayedSeachTimer.Tick += OnDelayedSeachTimerTick;
                btnNewSession.Click += OnNewPositionSessionClicked;
                monitoringViewsPanel.TearOffButtonClicked += OnTearOffButtonClicked;
                if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ViewOrdersForOrganization)
                {
                    toolbar.buttonOffAllOrg.ClickEx += OnOffAllOrgButtonClicked;
                }
                comboBoxGroupBy.SelectionChanged += OnPositionGroupBySelectionChanged;
            }
        }

        /// <summary>
        /// Passes the checkbox state to the data store; an indeterminate state counts as unchecked.
        /// </summary>
        private void OnCheckBoxInCludeNewTradesCheckChanged(object sender, RoutedEventArgs e)
        {
            BlottersDataStrore.Instance.SelectNewTrades = checkBoxIncludeNewTrades.IsChecked.GetValueOrDefault(false);
        }

        void OnNetPositionUpdated(object sender, NetPositionEventArgs e)
        {
            UpdateNetPosition(e.DisplayNetPosition);
        }

        /// <summary>
        /// Maps the selected tab to its helper. It returns null when no known tab is selected,
        /// which callers treat as nothing to do.
        /// </summary>
        private MonitoringChildViewHelperBase GetSelectedViewHelper()
        {
            if (tabControlBlotters.SelectedItem == doneTradesTabItem)
            {
                return doneTradesView.Helper;
            }
            else if (tabControlBlotters.SelectedItem == OrdersTabItem)
            {
                return ordersView.Helper;
            }
            else if (tabControlBlotters.SelectedItem == messagesTabItem)
            {
                return auditMessagesView.Helper;
            }
            else if (tabControlBlotters.SelectedItem == positionsTabItem)
            {
                return positionsView.Helper;
            }
            return null;
        }

        /// <summary>
        /// Users who are not chief dealers never wait. For chief dealers, the nullable result
        /// counts only when it has a value, so no result yet reads as not completed.
        /// </summary>
        private bool IsCDSubscriptionCompleted()
        {
            bool subscribed = false;
            if(!AppData.IsChiefDealerUser)
            {
                subscribed = true;
                return subscribed;
            }

            if(ChiefDealerMessageController.Instance.IsSubsciptionSuccessful != null)
            {
                subscribed = ChiefDealerMessageController.Instance.IsSubsciptionSuccessful.Value;
            }

            return subscribed;

        }
        delegate void QueryTradeHistoryEventHandler(TradeHistoryTriggers TradeHistoryTrigger);
        /// <summary>
        /// Entry point for every history query trigger, and login triggers wait for the chief
        /// dealer subscription. When IsTradeHistoryQueryRequired says yes, the controls are
        /// disabled, busy status is shown, any pending error display is cancelled, and the request
        /// from GetTradeHisoryRequest is sent. The reply arrives through OnTradeHistoryDownloaded.
        /// Otherwise the already loaded data is just refiltered.
        /// </summary>
        private void QueryTradeHistory(TradeHistoryTriggers TradeHistoryTrigger)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new QueryTradeHistoryEventHandler(QueryTradeHistory), new object[] { TradeHistoryTrigger });
                return;
            }

            if(!IsCDSubscriptionCompleted() && TradeHistoryTrigger == TradeHistoryTriggers.LoginSuccess)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Query Trade history is triggered by: " + TradeHistoryTrigger.ToString() + " is ignored. Chief dealer notification subscription not complete.");
                return;
            }

            try
            {
                RadComboBoxItemEx selectedPeriod = comboBoxPeriod.SelectedItem as RadComboBoxItemEx;
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Query Trade history is triggered by: " + TradeHistoryTrigger.ToString() + " , Period: " + selectedPeriod.Content);
                bool queryRequired = IsTradeHistoryQueryRequired(TradeHistoryTrigger);
                if (queryRequired)
                {
                    UpdateControlState(false);
                    imageTradeHistoryTimeout.Visibility = Visibility.Collapsed;
                    busyIndicator.Visibility = Visibility.Visible;
                    UpdateStatus(MessageDisplayUtils.Instance.GetDisplayText("ID_TRADE_HISTORY_QUERY_STATUS_MSG"));

                    if (errorDisplayTimer.IsEnabled)
                    {
                        errorDisplayTimer.Stop();
                        imageStatus.Visibility = Visibility.Collapsed;
                    }
                    TradeHistoryRequest tradeHistoryRequestObj = GetTradeHisoryRequest(TradeHistoryTrigger);
                    MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Query Trade history required, Sending request to GridAPIClient." + FormatterBase.Instance.GetFormattedDate(tradeHistoryRequestObj.FromDate) + "|" + FormatterBase.Instance.GetFormattedDate(tradeHistoryRequestObj.ToDate) + " |Timestamp:  " + Converter.ConvertToString(tradeHistoryRequestObj.FromTimestamp));
                    GridAPIClient.Instance.QueryTradeHistory(tradeHistoryRequestObj);
                }
                else
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Query Trade history not required, Updating Blotter Filters.");
                    UpdateViewFilters();
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at MonitringViews.QueryTradeHistory :", ex);
            }
        }

        /// <summary>
        /// The group-by choice applies only in the organization view; in other views it is disabled
        /// and forced back to the summary entry. Changing SelectedItem can itself fire
        /// OnPositionGroupBySelectionChanged before the explicit call below.
        /// </summary>
        private void HandleViewChangeInPositions()
        {
            RadComboBoxItemEx selectedView = comboBoxPositiosView.SelectedItem as RadComboBoxItemEx;
            if (selectedView != null && selectedView.Tag.ToString() == POSITIONS_ORG_VIEW)
            {
                comboBoxGroupBy.IsEnabled = true;
            }
            else
            {
                comboBoxGroupBy.IsEnabled = false;
                if (comboBoxGroupBy.SelectedItem != positionGroupByList[0])
                {
                    comboBoxGroupBy.SelectedItem = positionGroupByList[0];
                }
            }
            HandlePositionInputParameterChange();
        }

        /// <summary>
        /// Builds a position subscription from the view, group-by and session combos and sends it
        /// on a background task. Each check returns early when its input is missing or the group-by
        /// id does not parse, so no partial request goes out.
        /// </summary>
        private void HandlePositionInputParameterChange()
        {
            RadComboBoxItemEx viewObj = comboBoxPositiosView.SelectedItem as RadComboBoxItemEx;
            if (viewObj == null)
            {
                return;
            }
            RadComboBoxItemEx groupByObj = comboBoxGroupBy.SelectedItem as RadComboBoxItemEx;
            if (groupByObj == null || String.IsNullOrEmpty(groupByObj.Id))
            {
                return;
            }
            PositionGroupBy groupbyValue = PositionGroupBy.NetBySymbol;
            if (!Enum.TryParse<PositionGroupBy>(groupByObj.Id, out groupbyValue))
            {
                return;
            }


            PositionSession currenSession = comboBoxPositionsPeriod.SelectedItem as PositionSession;
            if (AppData.UserPermissionsObj.UseClientSidePositionManagement && currenSession == null)
            {
               return;
            }

            bool requireOrgView = false;
            if (viewObj != null && viewObj.Tag == POSITIONS_ORG_VIEW)
            {
                requireOrgView = true;
            }

            PositionSubscriptionRequest positionSubscriptionRequest = new PositionSubscriptionRequest();
            // Each change produces a new request with its own unique id.
            positionSubscriptionRequest.RequestId = CommonUtils.CreateUniqueViewIdentifier();
            positionSubscriptionRequest.UseTradeDate = false;
            // Without client-side management, positions start at the trade date. With it, the
            // selected session's optional start and end times bound the request.
            if (!AppData.UserPermissionsObj.UseClientSidePositionManagement)
            {
                positionSubscriptionRequest.FromDate = BrameVan.Portable.GlobalData.AppData.TradeDate;
            }
            else
            {
                positionSubscriptionRequest.PositionDuration = currenSession.PositionDuration;
                if (currenSession.StartTime != null)
                {
                    positionSubscriptionRequest.FromDate = currenSession.StartTime.Value;
                }
                if (currenSession.EndTime != null)
                {
                    positionSubscriptionRequest.ToDate = currenSession.EndTime.Value;
                }
            }

            // The PNL currency is fixed to USD whatever the view or grouping.
            positionSubscriptionRequest.PNLCurrency = "USD";
            positionSubscriptionRequest.UpdatesRquiredForOrg = requireOrgView;
            positionSubscriptionRequest.GroupBy = groupbyValue;
            // Customer positions are included only in the organization view, for sales dealers
            // grouping by account or organization.
            if (requireOrgView && AppData.UserPermissionsObj.AllowSalesDealerTrading)
            {
                if (groupbyValue == PositionGroupBy.Account || groupbyValue == PositionGroupBy.Organization)
                {
                    positionSubscriptionRequest.IncludeCustomerPositions = true;
                }
            }


            Action subscribe = new Action(() => {
                PositionDataStore.GetInstance().MakeSubscription(positionSubscriptionRequest);
            });

            Task task = new Task(subscribe);
            task.Start();


        }

        /// <summary>
        /// Maps the blotter view combo to a view type; no selection, or the trader tag, gives
        /// Trader.
        /// </summary>
        private BlotterViewTypes GetBlotterViewType()
        {
            BlotterViewTypes expectedViewType = BlotterViewTypes.Trader;
            RadComboBoxItemEx viewObj = comboBoxView.SelectedItem as RadComboBoxItemEx;
            if (viewObj == null)
            {
                return expectedViewType;
            }
            if (viewObj.Tag.ToString() == POSITIONS_ORG_VIEW)
            {
                expectedViewType = BlotterViewTypes.Organization;
            }
            else if (viewObj.Tag.ToString() == BLOTTER_CUSTOMERS_VIEW)
            {
                expectedViewType = BlotterViewTypes.Customers;
            }
            return expectedViewType;
        }

        /// <summary>
        /// An empty period tag is logged and the done trades filter is left unchanged.
        /// </summary>
        private void UpdateDoneTradesViewFilters()
        {
            FilterParam filter = new FilterParam();
            RadComboBoxItemEx comboBoxItemObj = comboBoxPeriod.SelectedItem as RadComboBoxItemEx;
            filter.Period = comboBoxItemObj.Tag;
            if (string.IsNullOrEmpty(filter.Period))
            {
                MessageLogger.Instance.LogMessage("Invalid Done Trades Filter, Selected Item:" + comboBoxItemObj.Content);
                return;
            }
            filter.BlotterViewType = GetBlotterViewType();
            doneTradesView.Helper.UpdateDataFilters(filter);
            doneTradesView.Helper.ReloadView();
        }

        private string GetOrderComboShowSelection()
        {
            RadComboBoxItemEx selectedViewObj = comboBoxOrdersPeriod.SelectedItem as RadComboBoxItemEx;
            return selectedViewObj.Tag;
        }

        /// <summary>
        /// The period combo is disabled on the orders tab while ACTIVE is shown, since that filter
        /// uses order state instead of period. It is also disabled while a query is running.
        /// </summary>
        private void UpdatePeriodEnableState()
        {
            string selectedOrdersView = GetOrderComboShowSelection();
            if ((tabControlBlotters.SelectedItem == OrdersTabItem && selectedOrdersView == PERIOD_ACTIVE) || !comboPeriodEnableState)
            {
                comboBoxPeriod.IsEnabled = false;
            }
            else
            {
                comboBoxPeriod.IsEnabled = true;
            }
        }

        /// <summary>
        /// ACTIVE filters by order state alone. ALL instead takes the done trades period, so orders
        /// and trades then cover the same dates.
        /// </summary>
        private void UpdateOrdersViewFilters()
        {
            FilterParam filter = new FilterParam();
            RadComboBoxItemEx comboBoxItemObj = comboBoxOrdersPeriod.SelectedItem as RadComboBoxItemEx;
            string ordersComboSelection = comboBoxItemObj.Tag;
            if (string.IsNullOrEmpty(ordersComboSelection))
            {
                MessageLogger.Instance.LogMessage("Invalid Orders Filter, Selected Item:" + comboBoxItemObj.Content);
                return;
            }
            if (ordersComboSelection == PERIOD_ALL)
            {
                RadComboBoxItemEx doneTradescomboBoxItemObj = comboBoxPeriod.SelectedItem as RadComboBoxItemEx;
                filter.Period = doneTradescomboBoxItemObj.Tag;
            }
            else
            {
                filter.OrderState = ordersComboSelection;
            }
            filter.BlotterViewType = GetBlotterViewType();
            ordersView.Helper.UpdateDataFilters(filter);
            ordersView.Helper.ReloadView();
        }

        private void UpdateViewFilters()
        {
            UpdateDoneTradesViewFilters();
            UpdateOrdersViewFilters();
            UpdateMessagesViewFilters();
        }

        /// <summary>
        /// Audit messages always use the session period and only follow the view type.
        /// </summary>
        private void UpdateMessagesViewFilters()
        {
            FilterParam filter = new FilterParam();
            filter.Period = PERIOD_SESSION;
            filter.BlotterViewType = GetBlotterViewType();
            auditMessagesView.Helper.UpdateDataFilters(filter);
            auditMessagesView.Helper.ReloadView();
        }

        /// <summary>
        /// Computes the date range for a query. FromDate comes from the period: TODAY and the
        /// session period use the trade date, TWO_DAYS one day earlier, and ONE_WEEK six days
        /// earlier. Once some history is loaded, ToDate stops a day before the earliest loaded
        /// date, so only the missing days are requested; a refresh always ends at the trade date.
        /// Example: trade date day 10, loaded from day 10, user picks ONE_WEEK, giving FromDate day
        /// 4 and ToDate day 9.
        /// </summary>
        private TradeHistoryRequest GetTradeHisoryRequest(TradeHistoryTriggers TradeHistoryTrigger)
        {
            TradeHistoryRequest tradeHistoryRequest = new TradeHistoryRequest();
            tradeHistoryRequest.FromDate = BrameVan.Portable.GlobalData.AppData.TradeDate;
            TradeHistoryDurations period = GetSelectedPeriod();
            tradeHistoryRequest.UseTradeDetailsQuery = true;
            if (period == TradeHistoryDurations.OneWeek)
            {
                tradeHistoryRequest.FromDate = BrameVan.Portable.GlobalData.AppData.TradeDate.Subtract(timeSpanOneWeek);
            }
            else if (period == TradeHistoryDurations.ThreeDay)
            {
                tradeHistoryRequest.FromDate = BrameVan.Portable.GlobalData.AppData.TradeDate.Subtract(timeSpanOneDay);
            }
            else if (period == TradeHistoryDurations.Day)
            {
                tradeHistoryRequest.FromDate = BrameVan.Portable.GlobalData.AppData.TradeDate;
            }
            if (lastQueriedFromTradeDate != DateTime.MinValue && TradeHistoryTrigger != TradeHistoryTriggers.RefreshButtonClicked)
            {
                tradeHistoryRequest.ToDate = lastQueriedFromTradeDate.Subtract(timeSpanOneDay);
            }
            else
            {
                tradeHistoryRequest.ToDate = BrameVan.Portable.GlobalData.AppData.TradeDate;
            }

            // When the helper needs a timestamp query and the saved trade date is not after
            // FromDate, FromTimestamp is set from the last received message timestamp stored in
            // the options.
            if (tradeHistoryHelper.TimeStampQueryRequired())
            {
                long lastReceivedMessageTimestamp = Converter.ConvertToInt64(userOptions.SystemOptionsObj.TradeHistoryQueryOptionsObj.LastReceivedMessageTimestamp);
                DateTime utcTimeFromMs = CommonUtils.GetUTCTimeFromMs(lastReceivedMessageTimestamp);
                MessageLogger.Instance.LogMessage("TradeHistory: Last saved timestamp: " + Converter.ConvertToString(utcTimeFromMs, "MM/dd/yyyy HH:mm:ss:fff G\\MT"));
                DateTime tradeDate = tradeHistoryHelper.GetLastQueriedTradeDateFromOptions();
                if (tradeDate != DateTime.MinValue && tradeHistoryRequest.FromDate >= tradeDate)
                {
                    tradeHistoryRequest.FromTimestamp = lastReceivedMessageTimestamp;
                }
            }
            return tradeHistoryRequest;
        }

        /// <summary>
        /// Decides whether the loaded data already covers the trigger. Login and refresh always
        /// query, and date changes do not. A period change queries only when the new period starts
        /// before the earliest loaded date. Example with trade date day 10 and data loaded from day
        /// 9: TODAY (day 10) needs no query, while ONE_WEEK (day 4) does. The session period does
        /// not query on its own. Whatever the trigger, an unrestored cache that needs a timestamp
        /// query forces a query.
        /// </summary>
        private bool IsTradeHistoryQueryRequired(TradeHistoryTriggers TradeHistoryTrigger)
        {
            bool queryRequired = false;
            TradeHistoryDurations period = GetSelectedPeriod();
            switch (TradeHistoryTrigger)
            {
                case TradeHistoryTriggers.LoginSuccess:
                    queryRequired = true;
                    break;
                case TradeHistoryTriggers.PeriodChange:
                    if (period == TradeHistoryDurations.Day)
                    {
                        if (lastQueriedFromTradeDate == DateTime.MinValue || lastQueriedFromTradeDate.Date > BrameVan.Portable.GlobalData.AppData.TradeDate)
                        {
                            queryRequired = true;
                            break;
                        }
                    }
                    if (period == TradeHistoryDurations.ThreeDay)
                    {
                        if (lastQueriedFromTradeDate == DateTime.MinValue || lastQueriedFromTradeDate.Date > BrameVan.Portable.GlobalData.AppData.TradeDate.Subtract(timeSpanOneDay))
                        {
                            queryRequired = true;
                            break;
                        }
                    }
                    if (period == TradeHistoryDurations.OneWeek)
                    {
                        if (lastQueriedFromTradeDate == DateTime.MinValue || lastQueriedFromTradeDate.Date > BrameVan.Portable.GlobalData.AppData.TradeDate.Subtract(timeSpanOneWeek))
                        {
                            queryRequired = true;
                            break;
                        }
                    }
                    break;
                case TradeHistoryTriggers.DateChange:
                    queryRequired = false;
                    break;
                case TradeHistoryTriggers.RefreshButtonClicked:
                    queryRequired = true;
                    break;
                default:
                    break;
            }

            if (!tradeHistoryHelper.IsCacheRestored && tradeHistoryHelper.TimeStampQueryRequired())
            {
                queryRequired = true;
            }
            return queryRequired;
           
        }

        /// <summary>
        /// Enables or disables the period combo and refresh button together and records the state
        /// for UpdatePeriodEnableState; can be called from any thread.
        /// </summary>
        private void UpdateControlState(bool IsEnabled)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(updateControlStateEventHandler, new object[] { IsEnabled });
                return;
            }
            comboBoxPeriod.IsEnabled = IsEnabled;
            buttonRefresh.IsEnabled = IsEnabled;
            comboPeriodEnableState = IsEnabled;
        }

        /// <summary>
        /// Used when the completion event carries no from date: derives the date from the selected
        /// period, and the session period falls back to the login date.
        /// </summary>
        private void UpdateLastQueriedFromTradeDate()
        {
            TradeHistoryDurations period = GetSelectedPeriod();
            if (period == TradeHistoryDurations.OneWeek)
            {
                lastQueriedFromTradeDate = BrameVan.Portable.GlobalData.AppData.TradeDate.Subtract(timeSpanOneWeek);
            }
            else if (period == TradeHistoryDurations.ThreeDay)
            {
                lastQueriedFromTradeDate = BrameVan.Portable.GlobalData.AppData.TradeDate.Subtract(timeSpanOneDay);
            }
            else if (period == TradeHistoryDurations.Day)
            {
                lastQueriedFromTradeDate = BrameVan.Portable.GlobalData.AppData.TradeDate;
            }
            else
            {
                lastQueriedFromTradeDate = BrameVan.Portable.GlobalData.AppData.LoggedInTime.Date;
            }
        }

        /// <summary>
        /// Unknown tags and an empty selection map to the session duration; TWO_DAYS maps to
        /// ThreeDay.
        /// </summary>
        private TradeHistoryDurations GetSelectedPeriod()
        {
            TradeHistoryDurations period = TradeHistoryDurations.Session;
            RadComboBoxItemEx periodObj = comboBoxPeriod.SelectedItem as RadComboBoxItemEx;
            if (periodObj != null)
            {
                string tag = periodObj.Tag;
                if (tag == PERIOD_TODAY)
                {
                    period = TradeHistoryDurations.Day;
                }
                else if (tag == PERIOD_TWO_DAYS)
                {
                    period = TradeHistoryDurations.ThreeDay;
                }
                else if (tag == PERIOD_ONE_WEEK)
                {
                    period = TradeHistoryDurations.OneWeek;
                }
            }
            return period;
        }

        /// <summary>
        /// Restores the child grid layouts and each combo selection from the saved layout, keeps
        /// the layout object for GetLayoutDetails, and applies the resulting filters. For chief
        /// dealers, the saved view tag selects the matching blotter view, or the first entry when
        /// the tag is missing or no longer offered.
        /// </summary>
        private void RestoreLayout(MonitoringViewsLayout MonitoringViewsLayoutObj)
        {
            monitoringViewsLayout = MonitoringViewsLayoutObj;
            doneTradesView.Helper.RestoreLayout(MonitoringViewsLayoutObj.DoneTradesView);
            ordersView.Helper.RestoreLayout(MonitoringViewsLayoutObj.OrdersView);
            positionsView.Helper.RestoreLayout(MonitoringViewsLayoutObj.PositionsView);
            auditMessagesView.Helper.RestoreLayout(MonitoringViewsLayoutObj.MessagesView);
            RestoreLayout(MonitoringViewsLayoutObj.DoneTradesView);
            RestoreLayout(MonitoringViewsLayoutObj.OrdersView);
            RestoreLayout(MonitoringViewsLayoutObj.PositionsView);
            if (BrameVan.Portable.GlobalData.AppData.IsChiefDealerUser)
            {
                string viewString = MonitoringViewsLayoutObj.DoneTradesView == null ? null : (MonitoringViewsLayoutObj.DoneTradesView as BlotterDetails).View;
                int indexViewToSet = 0;

                for (int index = 0; index < comboBoxView.Items.Count; index++)
                {
                    RadComboBoxItemEx item = comboBoxView.Items[index] as RadComboBoxItemEx;
                    string viewStr = item.Tag;
                    if (!string.IsNullOrEmpty(viewStr) && viewStr == viewString)
                    {
                        indexViewToSet = index;
                        break;
                    }
                }

                comboBoxView.SelectedIndex = indexViewToSet;
            }
            UpdateViewFilters();
        }

        /// <summary>
        /// With no saved period, the second entry, TODAY, is selected. A saved ONE_WEEK without
        /// one-week rights becomes TWO_DAYS, since that item is not in the list; any other saved
        /// tag not in the list also leaves TODAY. Net position display defaults to on when no
        /// layout exists.
        /// </summary>
        private void RestoreLayout(DoneTradesViewLayout DoneTradesViewLayoutObj)
        {
            int indexToSet = 1;
            string period = string.Empty;
            if (DoneTradesViewLayoutObj != null)
            {
                if (!string.IsNullOrEmpty(DoneTradesViewLayoutObj.Period))
                {
                    period = DoneTradesViewLayoutObj.Period;
                    if (period == PERIOD_ONE_WEEK && !AppData.UserPermissionsObj.AllowOneWeekTradeHistory)
                    {
                        period = PERIOD_TWO_DAYS;
                    }
                }
            }
            if (!string.IsNullOrEmpty(period))
            {
                for (int index = 0; index < comboBoxPeriod.Items.Count; index++)
                {
                    RadComboBoxItemEx item = comboBoxPeriod.Items[index] as RadComboBoxItemEx;
                    string periodStr = item.Tag;
                    if (!string.IsNullOrEmpty(periodStr) && periodStr == period)
                    {
                        indexToSet = index;
                        break;
                    }
                }
            }
            comboBoxPeriod.SelectedIndex = indexToSet;
            menuItemNetPosition.IsChecked = DoneTradesViewLayoutObj == null || DoneTradesViewLayoutObj.DisplayNetPosition;
            HandleDisplayNetPositionValueChange(menuItemNetPosition.IsChecked);
        }

        /// <summary>
        /// Defaults to the second entry, ALL, when no matching period is saved.
        /// </summary>
        private void RestoreLayout(OrdersViewLayout OrdersViewLayoutObj)
        {
            int indexToSet = 1;
            string period = string.Empty;
            if (OrdersViewLayoutObj != null && !string.IsNullOrEmpty(OrdersViewLayoutObj.Period))
            {
                period = OrdersViewLayoutObj.Period;
            }
            if (!string.IsNullOrEmpty(period))
            {
                for (int index = 0; index < comboBoxOrdersPeriod.Items.Count; index++)
                {
                    RadComboBoxItemEx item = comboBoxOrdersPeriod.Items[index] as RadComboBoxItemEx;
                    string periodStr = item.Tag;
                    if (!string.IsNullOrEmpty(periodStr) && periodStr == period)
                    {
                        indexToSet = index;
                        break;
                    }
                }
            }
            comboBoxOrdersPeriod.SelectedIndex = indexToSet;
        }

        /// <summary>
        /// Without organization rights, the trader view is forced. Otherwise the saved view and
        /// group-by id are matched, falling back to the first view and the summary grouping.
        /// </summary>
        private void RestoreLayout(PositionsViewLayout PositionsViewLayoutObj)
        {
            int indexToSet = 0;
            if (!AppData.UserPermissionsObj.ViewPositionsForOrganization)
            {
                comboBoxPositiosView.SelectedIndex = indexToSet;
                return;
            }
            string view = string.Empty;
            if (PositionsViewLayoutObj != null && !string.IsNullOrEmpty(PositionsViewLayoutObj.View))
            {
                view = PositionsViewLayoutObj.View;
            }
            if (!string.IsNullOrEmpty(view))
            {
                for (int index = 0; index < comboBoxPositiosView.Items.Count; index++)
                {
                    RadComboBoxItemEx item = comboBoxPositiosView.Items[index] as RadComboBoxItemEx;
                    string viewStr = item.Tag;
                    if (!string.IsNullOrEmpty(viewStr) && viewStr == view)
                    {
                        indexToSet = index;
                        break;
                    }
                }
            }
            comboBoxPositiosView.SelectedIndex = indexToSet;
            RadComboBoxItemEx selectedGrpBy = positionGroupByList.FirstOrDefault(x => PositionsViewLayoutObj != null && x.Id == PositionsViewLayoutObj.GroupBy);
            if (selectedGrpBy == null)
            {
                selectedGrpBy = positionGroupByList[0];
            }
            comboBoxGroupBy.SelectedItem = selectedGrpBy;


        }

        /// <summary>
        /// Called from the constructor before InitializeComponent and again from ApplyTheme, so the
        /// row and cell style selectors used by the grids take their styles from the current theme
        /// resources.
        /// </summary>
        void UpdateThemeInConditionalStyleSelector()
        {

            DoneTradesStyleSelector.BuyTradeStyle = Application.Current.Resources["blotterBuyCellStyle"] as Style;
            DoneTradesStyleSelector.SellTradeStyle = Application.Current.Resources["blotterSellCellStyle"] as Style;

            OrderDetailsStyleSelector.BuyTradeStyle = Application.Current.Resources["blotterBuyRowStyle"] as Style;
            OrderDetailsStyleSelector.SellTradeStyle = Application.Current.Resources["blotterSellRowStyle"] as Style;

            OrdersStyleSelector.BuyOrderStyle = Application.Current.Resources["blotterBuyCellStyle"] as Style;
            OrdersStyleSelector.SellOrderStyle = Application.Current.Resources["blotterSellCellStyle"] as Style;

            PositionMessagesStyleSelector.LongPositionRowStyle = Application.Current.Resources["longPositionRowStyle"] as Style;
            PositionMessagesStyleSelector.ShortPositionRowStyle = Application.Current.Resources["shortPositionRowStyle"] as Style;
            PositionMessagesStyleSelector.FlatPositionRowStyle = Application.Current.Resources["flatPositionRowStyle"] as Style;

            AuditMessagesStyleSelector.TradeVerfiedRowStyle = Application.Current.Resources["blottermessageTradeVerified"] as Style;
            AuditMessagesStyleSelector.AlternateTradeVerfiedRowStyle = Application.Current.Resources["blotterAlternateMessageTradeVerified"] as Style;
            AuditMessagesStyleSelector.AlternateDefaultRowStyle = Application.Current.Resources["blotterAlternateDefaultMessage"] as Style;

            TradeOrderBlotterRowStyleSelector.NewTradeRowStyle = Application.Current.Resources["newTradeRowStyle"] as Style;
            TradeOrderBlotterRowStyleSelector.DefaultRowStyle = Application.Current.Resources["GridViewRowStyle"] as Style;
            TradeOrderBlotterRowStyleSelector.BuyAlternateRowStyle = Application.Current.Resources["blotterBuyTradeAlternateRowStyle"] as Style;
            TradeOrderBlotterRowStyleSelector.SellAlternateRowStyle = Application.Current.Resources["blotterSellTradeAlternateRowStyle"] as Style;
            TradeOrderBlotterRowStyleSelector.BuyTradeStyle = Application.Current.Resources["blotterBuyRowStyle"] as Style;
            TradeOrderBlotterRowStyleSelector.SellTradeStyle = Application.Current.Resources["blotterSellRowStyle"] as Style;

        }

        /// <summary>
        /// Arguments for a detached window: the current size, a position 16 pixels right and down
        /// from the control's screen origin, a minimum of 320 by 190, and this control as the panel
        /// to host.
        /// </summary>
        TearOffEventArgs GetTearOffEventArgs()
        {
            TearOffEventArgs tearOffArgs = new TearOffEventArgs();
            tearOffArgs.ResizeModeType = ResizeMode.CanResize;
            tearOffArgs.WindowSize = new Size(this.ActualWidth, this.ActualHeight);
            tearOffArgs.Location = this.PointToScreen(new Point(0, 0));
            tearOffArgs.Location = new Point(tearOffArgs.Location.X + 16, tearOffArgs.Location.Y + 16);
            tearOffArgs.MinWidth = 320;
            tearOffArgs.MinHeight = 190;
            tearOffArgs.DetachPanel = this;
            tearOffArgs.ResizeModeType = ResizeMode.CanResize;
            tearOffArgs.AllowWindowMaximizable = true;
            return tearOffArgs;
        }

        /// <summary>
        /// Net position text shows only on the done trades tab, when the text is not empty and the
        /// feature is on. The panel is visible only above 610 pixels of width; at 600 the text is
        /// kept but the panel stays collapsed.
        /// </summary>
        private void UpdateNetPosition(string DisplayNetPosition)
        {
            if (tabControlBlotters.SelectedItem != doneTradesTabItem || DisplayNetPosition == string.Empty || !doneTradesView.DisplayNetPosition)
            {
                textBlockDisplayNetPosition.Text = string.Empty;
                stackPanelNetPositions.Visibility = Visibility.Collapsed;
            }
            else
            {
                textBlockDisplayNetPosition.Text = DisplayNetPosition;
                if (this.ActualWidth > 610)
                {
                    stackPanelNetPositions.Visibility = Visibility.Visible;
                }
                else
                {
                    stackPanelNetPositions.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Hosts the spreadsheet in an invisible zero-size window, sets A5 landscape, and applies
        /// the computed scale factor only when either dimension exceeds 0.8. The preview window is
        /// shown modally with trading disabled on the parent page. Closing it closes the hidden
        /// window, and then trading and the print button are enabled again.
        /// </summary>
        private void PrintBlotter(Workbook WorkBook)
        {
            RadSpreadsheet spreadSheet = new RadSpreadsheet();
            RadWindow printDialog = new RadWindow { Width = 0, Height = 0, Opacity = 0, Content = spreadSheet };
            printDialog.Show();
            var worksheetPageSetup = WorkBook.ActiveWorksheet.WorksheetPageSetup;
            worksheetPageSetup.PaperType = PaperTypes.A5;
            worksheetPageSetup.PageOrientation = Telerik.Windows.Documents.Model.PageOrientation.Landscape;

            Size scaleFactor = SpreadSheetUtility.GetScaleFactor(WorkBook.ActiveWorksheet);
            if (scaleFactor.Height > 0.8 || scaleFactor.Width > 0.8)
            {
                worksheetPageSetup.ScaleFactor = scaleFactor;
            }
            spreadSheet.Workbook = WorkBook;

            RadWindow printWindow = new RadWindow();
            printWindow.Style = Application.Current.Resources["FXIWindowStyle"] as Style;
            printWindow.Header = ApplicationInfo.BrandingConfig.ApplicationName;
            printWindow.Height = 800;
            printWindow.Width = 1200;
            printWindow.IsTopmost = true;
            printWindow.HideMinimizeButton = true;
            Border b = new Border();
            b.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
            PrintPreviewControl printBlotter = new PrintPreviewControl { RadSpreadsheet = spreadSheet };
            b.Child = printBlotter;
            printWindow.Content = b;
            printWindow.Closed += delegate
            {
                printDialog.Close();
            };
            parent.DisableTrading();
            printWindow.ShowDialog();
            parent.EnableTrading();
            buttonPrint.IsEnabled = true;
        }

        /// <summary>
        /// Also the tick handler of errorDisplayTimer: stops the timer, hides the busy and error
        /// indicators and empties the status text.
        /// </summary>
        private void ClearStatus(object sender, EventArgs e)
        {
            errorDisplayTimer.Stop();
            busyIndicator.Visibility = Visibility.Collapsed;
            UpdateStatus(string.Empty);
            imageStatus.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the timeout icon, which QueryTradeHistory hides again on the next query, then
        /// follows the same recovery path as a processing failure.
        /// </summary>
        private void HandleTradeHistoryClientTimeout()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(HandleTradeHistoryClientTimeout));
                return;
            }

            imageTradeHistoryTimeout.Visibility = Visibility.Visible;
            MessageLogger.Instance.LogMessage("Blotter: Trade history query timed out.");
            OnTradeHisoryProcessingFailed(this, new EventArgs());
        }

        /// <summary>
        /// Enables the done-trades menu items only when that tab is selected;
        /// OnBlotterContextMenuOpening narrows them further when the menu opens.
        /// </summary>
        private void UpdateContextMenu()
        {
            bool isDoneTradeTabSelected = tabControlBlotters.SelectedItem == doneTradesTabItem;
            menuItemSelectAll.IsEnabled = isDoneTradeTabSelected;
            menuItemUnSelectAll.IsEnabled = isDoneTradeTabSelected;
            menuItemCopyTradeId.IsEnabled = isDoneTradeTabSelected;
        }

        /// <summary>
        /// Posted from three places: after post-login setup, after the blotter cache loads, and
        /// after a successful chief dealer subscription. It sends the login query only once all
        /// three are ready, and only the first time.
        /// </summary>
        private void QueryTradeHistoryOnLogin()
        {
            if(!IsCDSubscriptionCompleted() ||  !postIntializeCompleted || !tradeHistoryHelper.IsDeseralizeComplete)
            {
                return;
            }
            if (triggeredTradeHistoryQueryOnLogin)
                return;
            triggeredTradeHistoryQueryOnLogin = true;
            QueryTradeHistory(TradeHistoryTriggers.LoginSuccess);
        }
        #endregion

        /// <summary>
        /// Adds Alt+M then B for the deal blotter, Alt+M then M for messages, and Ctrl+P for print
        /// to the main window, so they work wherever focus is in the application. Clear removes
        /// them.
        /// </summary>
        private void SubscribeToKeyPadEvents()
        {
            InputBindingCollection MainWindowInputBindings = Application.Current.MainWindow.InputBindings;
            KeyPadCommand keyPadCommand = new KeyPadCommand(ExecuteKeyPadCommand, CanExecuteKeypadCommand);
            MultiKeyGesture dealBlotterKeyGesture = new MultiKeyGesture(new List<Key>() { Key.M, Key.B },
                         ModifierKeys.Alt);
            dealBlotterKeyBinding = new KeyBinding(keyPadCommand, dealBlotterKeyGesture);
            dealBlotterKeyBinding.CommandParameter = KeypadCommands.ShowDealBlotter;
            MultiKeyGesture messageBlotterKeyGesture = new MultiKeyGesture(new List<Key>() { Key.M, Key.M },
                 ModifierKeys.Alt);
            messageBlotterKeyBinding = new KeyBinding(keyPadCommand, messageBlotterKeyGesture);
            messageBlotterKeyBinding.CommandParameter = KeypadCommands.ShowMessageBlotter;
            printKeyBinding = new KeyBinding(keyPadCommand, new KeyGesture(Key.P, ModifierKeys.Control));
            printKeyBinding.CommandParameter = KeypadCommands.Print;
            MainWindowInputBindings.Add(dealBlotterKeyBinding);
            MainWindowInputBindings.Add(messageBlotterKeyBinding);
            MainWindowInputBindings.Add(printKeyBinding);
        }

        #region KeyPad
        private Boolean CanExecuteKeypadCommand(Object Parameter)
        {
            if (Parameter == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Switches to the requested tab or prints. Print runs only while the print button is
        /// enabled, so a print that is still being built is not started again.
        /// </summary>
        private void ExecuteKeyPadCommand(Object Parameter)
        {
            if (Parameter == null)
            {
                return;
            }
            KeypadCommands parameters = (KeypadCommands)Parameter;
            if (parameters == KeypadCommands.ShowDealBlotter)
            {
                this.tabControlBlotters.SelectedItem = this.doneTradesTabItem;
                return;
            }
            if (parameters == KeypadCommands.ShowMessageBlotter)
            {
                this.tabControlBlotters.SelectedItem = this.messagesTabItem;
                return;
            }
            if (parameters == KeypadCommands.Print)
            {
                if (this.buttonPrint.IsEnabled)
                {
                    HandleKeyPadPrintButtonClick();
                }
            }
        }

        /// <summary>
        /// The done trades view may handle the print key itself; only when it does not is the
        /// normal blotter print started. Exceptions are logged.
        /// </summary>
        private void HandleKeyPadPrintButtonClick()
        {
            try
            {
                Boolean handled = doneTradesView.HandleKeyPadPrintButtonPressed();
                if (handled == false)
                {
                    OnPrintButtonClick(this.buttonPrint, new RoutedEventArgs());
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at " + "MonitoringViews.HandleKeyPadPrintButtonClick", ex);
            }
        }
        #endregion
    }
}

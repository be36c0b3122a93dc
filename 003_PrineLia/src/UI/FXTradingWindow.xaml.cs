/*
 * Hosts the FX dealing views in one tab control: an ESP view always, plus RFS and Sales Dealer
 * views when the user's permissions allow them at construction. Each created view is kept in a
 * shared list, and most public calls (theme, settings, prices, trading state, release) are passed
 * on to every view in that list. Login-time permissions can later remove the RFS or Sales Dealer
 * tab, and the field set to null is what makes later calls skip that view. ESP order and config
 * events and RFS swap-point clicks are re-raised from this control. The RFS and Sales Dealer views
 * can be torn off into separate windows and docked back into their tabs.
 */
using System;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.Subscriptions;
using BrameVan.Portable.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using PrineLia.UILib;
using System.Windows;
using BrameVan;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FXTradingWindow.xaml
    /// </summary>
    public partial class FXTradingWindow : UserControl, IDealingViewBase
    {
        #region private members
        
        /// <summary>
        /// Created in code rather than XAML and placed in row 0, column 0 of mainGrid; each tab's
        /// Header is one of the string constants below.
        /// </summary>
        private TabControl tradingWindowTab;
        /// <summary>
        /// Holds the created views in creation order: ESP, RFS, Sales Dealer. The broadcast methods
        /// walk this list, so a view removed from it stops receiving those calls.
        /// </summary>
        List<IDealingViewBase> tradingChildWindows;
        
        /// <summary>
        /// Always created in Initialize, so the methods below call it without a null check.
        /// </summary>
        private ESPTradingWindow espTradingWindow;
        /// <summary>
        /// Null when RFS is not permitted, either from construction or after
        /// RemoveRFSTradingWindow.
        /// </summary>
        private RFSTradingWindow rfsTradingWindow;
        /// <summary>
        /// Null when Sales Dealer trading is not permitted, either from construction or after
        /// RemoveSalesDealerTradingWindow.
        /// </summary>
        private SDTradingWindow sdTradingWindow;

        /// <summary>
        /// Set through SetRFSPanelLinkController; until then tab changes are not reported to any
        /// controller.
        /// </summary>
        private RFSPanelLinkController rfsPanelLinkController;

        /// <summary>
        /// Passed to the ESP view and appended to torn-off window headers as " - " plus this value,
        /// e.g. "Main" gives " - Main"; a null or whitespace value adds nothing.
        /// </summary>
        string header;
        /// <summary>
        /// These texts are both the visible tab headers and the values GetTabItem, GetLayoutDetails
        /// and ActiveView match against, so changing one changes the lookup too.
        /// </summary>
        private const string ESP_TAB_HEADER_TEXT = "ESP";
        private const string RFS_TAB_HEADER_TEXT = "RFS";
        private const string SD_TAB_HEADER_TEXT = "Sales Dealer";
        #endregion

        #region Constructor - Initialize
        /// <summary>
        /// Constructor initializes the control
        /// </summary>
        public FXTradingWindow()
        {
            // InitializeComponent must run first because Initialize adds the tab control to
            // mainGrid, which exists only after the XAML is loaded.
            InitializeComponent();
            Initialize();
        }
        #endregion

        #region Public methods

        public List<IDealingViewBase> GetTradingChildWindows()
        {
            return tradingChildWindows;
        }

        public void CreateDefaultLayout()
        {
            // Views are called in list order, so ESP acts before RFS and Sales Dealer.
            foreach (IDealingViewBase dealingView in tradingChildWindows)
            {
                dealingView.CreateDefaultLayout();
            }
        }

        /// <summary>
        /// Every view gets the same list of disabled currency pairs.
        /// </summary>
        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
            foreach (IDealingViewBase dealingView in tradingChildWindows)
            {
                dealingView.UpdateTradingState(DisabledCcyPairs);
            }
        }

        
        public void ApplyTheme()
        {
            try
            {
                // Resources are read with as, so a missing key or a resource of another type
                // yields null and clears the property rather than throwing.
                this.mainGridBorder.BorderBrush = Application.Current.Resources["tradingWindowBorderColor"] as SolidColorBrush;
                this.mainGrid.Background = Application.Current.Resources["tradingWindowBackground"] as SolidColorBrush;
                this.tradingWindowTab.Style = Application.Current.Resources["FXIDealingPageChildTabControlStyle"] as Style;
                // Cast throws if Items holds anything but a TabItem; the catch below logs such an
                // exception so it does not reach the caller.
                foreach (TabItem TabItemObj in tradingWindowTab.Items.Cast<TabItem>())
                {
                    TabItemObj.Style = Application.Current.Resources["FXIDealingPageChildTabItemStyle"] as Style;
                }

                // Child views are themed after the tabs; an exception in one child skips the
                // children after it.
                foreach (IDealingViewBase dealingView in tradingChildWindows)
                {
                    dealingView.ApplyTheme();
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception occured FXTradingWindow.ApplyTheme", ex);
            }
        }
       
        public void EnablAdvancedTrading(bool Enable)
        {
            foreach (IDealingViewBase dealingView in tradingChildWindows)
            {
                dealingView.EnablAdvancedTrading(Enable);
            }
        }

        public void InitializePostLogin(Control OwnerWindow)
        {
            // AppData.UserPermissionsObj is read without a null check here, so it must be set by
            // the time login finishes. Views whose permission is now off are removed before the
            // loop, so they never receive InitializePostLogin.
            if (!AppData.UserPermissionsObj.EnableRFS && rfsTradingWindow != null)
            {
                RemoveRFSTradingWindow();
            }

            if (!AppData.UserPermissionsObj.AllowSalesDealerTrading && sdTradingWindow != null)
            {
                RemoveSalesDealerTradingWindow();
            }

            foreach (IDealingViewBase dealingView in tradingChildWindows)
            {
                dealingView.InitializePostLogin(OwnerWindow);
            }

        }

        /// <summary>
        /// Returns the first tab whose header text equals HeaderText, or null when none does, e.g.
        /// after the RFS tab was removed. Header.ToString would throw on a tab with a null header,
        /// which CreateTab never produces.
        /// </summary>
        private TabItem GetTabItem(string HeaderText)
        {
            TabItem tabItem = null;

            foreach (TabItem item in this.tradingWindowTab.Items.Cast<TabItem>())
            {
                if (item.Header.ToString() == HeaderText)
                {
                    tabItem = item as TabItem;
                    break;
                }
            }

            return tabItem;
        }


        /// <summary>
        /// Removes the Sales Dealer tab, then drops the view from the broadcast list and clears the
        /// field, so later null checks skip it. If the tab is not found, nothing changes, the field
        /// included.
        /// </summary>
        private void RemoveSalesDealerTradingWindow()
        {
            TabItem tabItem = GetTabItem(SD_TAB_HEADER_TEXT);
            if (tabItem != null)
            {
                tradingWindowTab.Items.Remove(tabItem);

                if (tradingChildWindows.Contains(sdTradingWindow))
                {
                    tradingChildWindows.Remove(sdTradingWindow);
                    sdTradingWindow = null;
                }
            }
            
        }

        /// <summary>
        /// Same steps as RemoveSalesDealerTradingWindow, for the RFS tab and view.
        /// </summary>
        private void RemoveRFSTradingWindow()
        {
            TabItem tabItem = GetTabItem(RFS_TAB_HEADER_TEXT);
            if (tabItem != null)
            {
                tradingWindowTab.Items.Remove(tabItem);

                if (tradingChildWindows.Contains(rfsTradingWindow))
                {
                    tradingChildWindows.Remove(rfsTradingWindow);
                    rfsTradingWindow = null;
                }
            }
        }

        public void ApplySettings()
        {
            foreach (IDealingViewBase dealingView in tradingChildWindows)
            {
                dealingView.ApplySettings();
            }  
        }

        public void DisplayOrderSubmissionStatus(BrameVan.Common.OrderManagement.OrderUpdatedEventArgs OrderUpdatedEventArgsObj)
        {
            // Only the ESP view receives order status, and it always exists.
            espTradingWindow.DisplayOrderSubmissionStatus(OrderUpdatedEventArgsObj);
        }

        public void ClearPrices()
        {
            foreach (IDealingViewBase dealingView in tradingChildWindows)
            {
                dealingView.ClearPrices();
            }      
        }

        public void ReleaseResources()
        {
            // Children release their own resources first; then the swap-point and ESP event
            // handlers attached in Initialize are removed.
            foreach (IDealingViewBase dealingView in tradingChildWindows)
            {
                dealingView.ReleaseResources();
            }    

            if (rfsTradingWindow != null)
            {
                rfsTradingWindow.SwapPointControlClicked -= OnSwapPointControlClicked;
            }

            if (espTradingWindow != null)
            {
                espTradingWindow.DealingViewConfigUpdated -= OnDealingViewConfigUpdated;
                espTradingWindow.OrderSubmissionRequested -= OnOrderSubmissionRequested;
                espTradingWindow.OrderBatchSubmissionRequested -= OnOrderBatchSubmissionRequested;
            }
        }
        
        public void HandlePreferredProviderChange()
        {
            foreach (IDealingViewBase dealingView in tradingChildWindows)
            {
                dealingView.HandlePreferredProviderChange();
            }      
        }

        public void HandleNumberFormattingChange()
        {
            foreach (IDealingViewBase dealingView in tradingChildWindows)
            {
                dealingView.HandleNumberFormattingChange();
            }   
        }

        public void RestoreTearOffState()
        {
            // ESP is restored unconditionally because Initialize always creates it; the other
            // views only when present.
            espTradingWindow.RestoreTearOffState();
            if (rfsTradingWindow != null)
            {
                rfsTradingWindow.RestoreTearOffState();
            }

            if (sdTradingWindow != null)
            {
                sdTradingWindow.RestoreTearOffState();
            }
        }

        public void UpdateOCXLayout(bool AnimationRequired)
        {
            espTradingWindow.UpdateOCXLayout(AnimationRequired);

            // RFS and Sales Dealer layouts are updated only when their windows exist.
            if (rfsTradingWindow != null)
            {
                rfsTradingWindow.UpdateOCXLayout(AnimationRequired);
            }

            if (sdTradingWindow != null)
            {
                sdTradingWindow.UpdateOCXLayout(AnimationRequired);
            }
        }

        internal void RestoreLayout(FXTradingWindowLayout TradingWindowLayoutObj)
        {
            // Restores each child layout, then picks the tab to show from ActiveView. RFS is
            // selected only while still permitted; for ESP or any other value, index 0 is
            // selected. If the Sales Dealer tab was removed, GetTabItem returns null and
            // SelectedItem becomes null.
            espTradingWindow.RestoreLayout(TradingWindowLayoutObj.ESPTradingWindowLayoutObj);

            if (rfsTradingWindow != null)
            {
                rfsTradingWindow.RestoreLayout(TradingWindowLayoutObj.RFSTradingWindowLayoutObj);
            }

            if (TradingWindowLayoutObj.ActiveView == FXIViews.RFSTRADINGWINDOW && AppData.UserPermissionsObj.EnableRFS)
            {
                tradingWindowTab.SelectedItem = GetTabItem(RFS_TAB_HEADER_TEXT);
                if (rfsPanelLinkController != null)
                {
                    // The hash code of this control identifies this window to the link controller,
                    // and true marks its RFS tab as active.
                    rfsPanelLinkController.SetActiveTab(this.GetHashCode(), true);
                }
            }
            else if (TradingWindowLayoutObj.ActiveView == FXIViews.SDTRADINGWINDOW)
            {
                tradingWindowTab.SelectedItem = GetTabItem(SD_TAB_HEADER_TEXT);
            }
            else
            {
                // Index 0 always holds the ESP tab, since it is the first tab created.
                tradingWindowTab.SelectedIndex = 0;
            }

            if (sdTradingWindow != null)
            {
                sdTradingWindow.RestoreLayout(TradingWindowLayoutObj.SDTradingWindowLayout);
            }
        }

        public FXTradingWindowLayout GetLayoutDetails()
        {
            FXTradingWindowLayout FXTradingWindowLayoutObj = new FXTradingWindowLayout();

            // ActiveView is set only for the RFS or Sales Dealer tab; with ESP or nothing
            // selected, it keeps whatever value a new FXTradingWindowLayout starts with.
            var selItem = tradingWindowTab.SelectedItem as TabItem;

            if (selItem != null && selItem.Header.ToString() == RFS_TAB_HEADER_TEXT)
            {
                FXTradingWindowLayoutObj.ActiveView = FXIViews.RFSTRADINGWINDOW;
            }
            else if (selItem != null && selItem.Header.ToString() == SD_TAB_HEADER_TEXT)
            {
                FXTradingWindowLayoutObj.ActiveView = FXIViews.SDTRADINGWINDOW;
            }

            FXTradingWindowLayoutObj.ESPTradingWindowLayoutObj = espTradingWindow.GetLayoutDetails();


            // Child layouts are taken only from views that still exist, so a removed view leaves
            // its layout field unset.
            if (rfsTradingWindow != null)
            {
                FXTradingWindowLayoutObj.RFSTradingWindowLayoutObj = rfsTradingWindow.GetLayoutDetails();
            }

            if (sdTradingWindow != null)
            {
                FXTradingWindowLayoutObj.SDTradingWindowLayout = sdTradingWindow.GetLayoutDetails();
            }

            return FXTradingWindowLayoutObj;
        }

        public void SetRFSPanelLinkController(RFSPanelLinkController RFSPanelLinkController)
        {
            // A null controller is ignored, and any earlier controller is kept.
            if (RFSPanelLinkController == null) return;

            try
            {
                this.rfsPanelLinkController = RFSPanelLinkController;
                // The RFS tab is taken to be at index 1, the position it gets when created right
                // after ESP.
                var isRFSTabActive = tradingWindowTab.SelectedIndex == 1;
                rfsPanelLinkController.SetActiveTab(this.GetHashCode(), isRFSTabActive);

                // hook up to trading windows that require sync'ing
                if (rfsTradingWindow != null)
                {
                    // Without an RFS view, only the tab state reported above reaches the
                    // controller.
                    rfsTradingWindow.SetRFSPanelLinkController(RFSPanelLinkController);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXTradingWindow.SetRFSPanelLinkController ", ex);
            }
        }

        #endregion

        #region private methods
        private void Initialize()
        {
            // The list must exist before any view is added below and before any broadcast method
            // runs.
            tradingChildWindows = new List<IDealingViewBase>();

            tradingWindowTab = new TabControl();
            mainGrid.Children.Add(tradingWindowTab);
            Grid.SetRow(tradingWindowTab, 0);
            Grid.SetColumn(tradingWindowTab, 0);
            this.tradingWindowTab.Style = Application.Current.Resources["FXIDealingPageChildTabControlStyle"] as Style;
            this.tradingWindowTab.SelectionChanged += OnTabSelectionChanged;

            // ESP is created and tabbed first, so it always sits at index 0.
            espTradingWindow = ESPTradingWindowFactory.GetNewFXTradingWindow();
            tradingChildWindows.Add(espTradingWindow);
            CreateTab(ESP_TAB_HEADER_TEXT).Content = espTradingWindow;
            espTradingWindow.DealingViewConfigUpdated += OnDealingViewConfigUpdated;
            espTradingWindow.OrderSubmissionRequested += OnOrderSubmissionRequested;
            espTradingWindow.OrderBatchSubmissionRequested += OnOrderBatchSubmissionRequested;

            // Permissions may still be null here; then neither RFS nor Sales Dealer is created,
            // and InitializePostLogin cannot add them later because it only removes views.
            if( AppData.UserPermissionsObj != null && AppData.UserPermissionsObj.EnableRFS)
            {
                rfsTradingWindow = new RFSTradingWindow();
                tradingChildWindows.Add(rfsTradingWindow);
                CreateTab(RFS_TAB_HEADER_TEXT).Content = rfsTradingWindow;
                try
                {
                    // Removing before adding leaves one subscription of each handler, and the
                    // finally block attaches them even if a removal throws.
                    rfsTradingWindow.TearOffButtonClicked -= OnRFSTradingWindowTearOffButtonClicked;
                    rfsTradingWindow.SwapPointControlClicked -= OnSwapPointControlClicked;
                }
                finally
                {
                    rfsTradingWindow.TearOffButtonClicked += OnRFSTradingWindowTearOffButtonClicked;
                    rfsTradingWindow.SwapPointControlClicked += OnSwapPointControlClicked;
                }
                
            }

            if (AppData.UserPermissionsObj != null && AppData.UserPermissionsObj.AllowSalesDealerTrading)
            {
                // Created after RFS, so its tab sits at index 2 when RFS exists and at index 1
                // otherwise.
                sdTradingWindow = new SDTradingWindow();
                sdTradingWindow.TearOffButtonClicked += OnSDTradingWindowTearOffButtonClicked;
                tradingChildWindows.Add(sdTradingWindow);
                CreateTab(SD_TAB_HEADER_TEXT).Content = sdTradingWindow;
            }
        }

        /// <summary>
        /// Adds a styled tab with the given header and returns it so the caller can set Content.
        /// ApplyTemplate builds the tab's template right away, so OnTabSelectionChanged can find
        /// the closeButtonMask part through Template.FindName.
        /// </summary>
        private TabItem CreateTab(string TabHeaderText)
        {
            TabItem tabItem = new TabItem();
            tabItem.Header = TabHeaderText;
            tradingWindowTab.Items.Add(tabItem);
            tabItem.Style = Application.Current.Resources["FXIDealingPageChildTabItemStyle"] as Style;
            tabItem.ApplyTemplate();
            return tabItem;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Shows the closeButtonMask border only on the selected tab and collapses it on the rest;
        /// tabs whose template lacks that part are skipped. It then reports to the link controller
        /// whether the tab at index 1 is selected.
        /// </summary>
        private void OnTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (TabItem item in this.tradingWindowTab.Items.Cast<TabItem>())
            {
                var _mask = item.Template.FindName("closeButtonMask", item) as Border;

                if (_mask != null)
                {
                    _mask.Visibility = item.IsSelected ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            // check tab
            var isRFSTabActive = tradingWindowTab.SelectedIndex == 1;

            if (rfsPanelLinkController != null)
            {
                rfsPanelLinkController.SetActiveTab(this.GetHashCode(), isRFSTabActive);
            } 
        }

        // propogate updated event
        private void OnDealingViewConfigUpdated(object sender, DealingViewConfigUpdateEventArgs e)
        {
            // Re-raises with the child's sender unchanged, so subscribers see the ESP view, not
            // this control, as the source.
            if (DealingViewConfigUpdated != null)
            {
                DealingViewConfigUpdated(sender, e);
            }
        }

        // propogate ESP order submission
        private void OnOrderSubmissionRequested(object sender, OrderSubmitRequestEventArgs e)
        {
            if (OrderSubmissionRequested != null)
            {
                OrderSubmissionRequested(sender, e);
            }
        }

        /// <summary>
        /// Passes batch order requests on with the ESP view as sender, like single orders.
        /// </summary>
        private void OnOrderBatchSubmissionRequested(object sender, OrderBatchSubmitRequestEventArgs e)
        {
            if (OrderBatchSubmissionRequested != null)
            {
                OrderBatchSubmissionRequested(sender, e);
            }
        }

        /// <summary>
        /// Handles both directions of tear-off for the RFS view. With TearOffState set, the event
        /// args get the RFS tab as parent, the view as the panel and a resizable window before
        /// TearOffHelper detaches it. Otherwise the view is docked back into its tab and the main
        /// window is brought forward.
        /// </summary>
        private void OnRFSTradingWindowTearOffButtonClicked(object sender, TearOffEventArgs e)
        {
            RFSTradingWindow tradingWindowObj = sender as RFSTradingWindow;

            if (tradingWindowObj == null)
                return;

            if (e.TearOffState)
            {
                e.ParentControl = GetTabItem(RFS_TAB_HEADER_TEXT);
                e.DetachPanel = tradingWindowObj;
                e.ResizeModeType = ResizeMode.CanResize;
                if (!String.IsNullOrWhiteSpace(header))
                {
                    e.Header = " - " + header;
                }
                TearOffHelper.DetachPanel(e);
                tradingWindowObj.Attached = false;
            }
            else
            {
                try
                {
                    // Walks up from the view to the detached window hosting it; if there is none,
                    // nothing is done.
                    FXIDetachableWindow wind = UIHelpers.FindParent<FXIDetachableWindow>(tradingWindowObj);
                    if (wind == null)
                        return;

                    // The content is taken out of the detached window before it becomes the tab's
                    // Content, since a WPF element can have only one logical parent; the window is
                    // hidden now and closed at the end.
                    wind.RemoveContent();
                    wind.Visibility = Visibility.Hidden;

                    TabItem rfsItem = GetTabItem(RFS_TAB_HEADER_TEXT);

                    rfsItem.Content = tradingWindowObj;
                    tradingWindowObj.Attached = true;

                    rfsItem.IsSelected = true;

                    // With tabbed trading windows, the outer tab holding this control's container
                    // is selected too, so the docked view is visible.
                    if (AppData.UserPermissionsObj.AllowTabbedTradingWindows)
                    {
                        FXTradingWindowContainer tradingWindowContainer = UIHelpers.FindParent<FXTradingWindowContainer>(this);
                        if (tradingWindowContainer != null)
                        {
                            TabItem tabItem = tradingWindowContainer.Parent as TabItem;
                            if (tabItem != null)
                            {
                                tabItem.IsSelected = true;
                            }
                        }
                    }
                    // The main window is restored and activated so the docked view is in front of
                    // the user.
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                    }
                    if (!Application.Current.MainWindow.IsActive)
                    {
                        Application.Current.MainWindow.Activate();
                    }

                    // Closed last, after the view has been moved out of it.
                    TearOffHelper.CloseDetachedWindow(wind);
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXTradingWindow.OnRFSTradingWindowTearOffButtonClicked ", ex);
                }
            }
        }

        private void OnSwapPointControlClicked(object sender, SwapPointsLinkEventArgs e)
        {
            //propogate to parent layout/view
            if (SwapPointControlClicked != null)
            {
                // Unlike the other re-raised events, the sender here is this control, not the RFS
                // view.
                SwapPointControlClicked(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Same steps as OnRFSTradingWindowTearOffButtonClicked, for the Sales Dealer tab and view.
        /// </summary>
        private void OnSDTradingWindowTearOffButtonClicked(object sender, TearOffEventArgs e)
        {
            SDTradingWindow tradingWindowObj = sender as SDTradingWindow;

            if (tradingWindowObj == null)
                return;

            if (e.TearOffState)
            {
                e.ParentControl = GetTabItem(SD_TAB_HEADER_TEXT);
                e.DetachPanel = tradingWindowObj;
                e.ResizeModeType = ResizeMode.CanResize;
                if (!String.IsNullOrWhiteSpace(header))
                {
                    e.Header = " - " + header;
                }
                TearOffHelper.DetachPanel(e);
                tradingWindowObj.Attached = false;
            }
            else
            {
                try
                {
                    FXIDetachableWindow wind = UIHelpers.FindParent<FXIDetachableWindow>(tradingWindowObj);
                    if (wind == null)
                        return;

                    wind.RemoveContent();
                    wind.Visibility = Visibility.Hidden;

                    TabItem sdItem = GetTabItem(SD_TAB_HEADER_TEXT);

                    sdItem.Content = tradingWindowObj;
                    tradingWindowObj.Attached = true;

                    sdItem.IsSelected = true;

                    if (AppData.UserPermissionsObj.AllowTabbedTradingWindows)
                    {
                        FXTradingWindowContainer tradingWindowContainer = UIHelpers.FindParent<FXTradingWindowContainer>(this);
                        if (tradingWindowContainer != null)
                        {
                            TabItem tabItem = tradingWindowContainer.Parent as TabItem;
                            if (tabItem != null)
                            {
                                tabItem.IsSelected = true;
                            }
                        }
                    }
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                    }
                    if (!Application.Current.MainWindow.IsActive)
                    {
                        Application.Current.MainWindow.Activate();
                    }

                    TearOffHelper.CloseDetachedWindow(wind);
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXTradingWindow.OnSDTradingWindowTearOffButtonClicked ", ex);
                }
            }
        }

        #region Public events

        /// <summary>
        /// Raised when the ESP view reports a config change.
        /// </summary>
        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;

        public event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequested;

        public event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated;

        public event EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequested;

        /// <summary>
        /// Raised with this control as sender when the RFS view's swap-point control is clicked.
        /// </summary>
        public event EventHandler<SwapPointsLinkEventArgs> SwapPointControlClicked;
        #endregion

        #region Public properities
        public FXIViews FXIView
        {
            // Always DEALING2WAY, whichever tab is selected.
            get { return FXIViews.DEALING2WAY; }
        }

        public string Header
        {
            // Set-only; a changed value is stored for torn-off window headers and passed to the
            // ESP view only. An equal value does nothing.
            set
            {
                if (header != value)
                {
                    header = value;
                    espTradingWindow.Header = header;
                }
            }
        }

        public FXIViews ActiveView
        {
            // Returns RFSTRADINGWINDOW only when the RFS tab is selected; ESP, Sales Dealer or no
            // selection all return ESPTRADINGWINDOW, unlike GetLayoutDetails, which records Sales
            // Dealer.
            get
            {
                var selItem = tradingWindowTab.SelectedItem as TabItem;

                if (selItem != null && selItem.Header.ToString() == RFS_TAB_HEADER_TEXT)
                {
                    return FXIViews.RFSTRADINGWINDOW;
                }
                else
                {
                    return FXIViews.ESPTRADINGWINDOW;
                }
            }
        }

        public RFSTradingWindow RFSTradingWindowObj
        {
            // Null when RFS is not permitted or was removed after login.
            get { return rfsTradingWindow; }
        }

        #endregion
    }
}

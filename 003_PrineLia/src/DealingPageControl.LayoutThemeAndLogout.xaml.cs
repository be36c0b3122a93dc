/*
 * Implements the dealing page's teardown, settings, logout, layout-building, theme, tab-style,
 * connection-indicator and upgrade-check logic. All of these work on the control's shared fields,
 * such as gridAPI, monitoringViews, dealingViewsController, the tab controls and
 * tradingWindowContainerCollection. The layout builders choose one of three arrangements: the
 * market-maker product gets a MarketMakerControl with no workspace tabs, and other products get
 * either a tabbed or a plain workspace and dealing area. Logout runs in a fixed order: it stops
 * trading activity, saves the layout and waits for the blotter to be written to disk before
 * releasing resources, then finishes on a BackgroundWorker. Work that must touch UI elements from
 * other threads goes back through the Dispatcher.
 */
#region Namespace Declarations

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Controls;

using Telerik.Windows;
using Telerik.Windows.Controls;

using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;
using BrameVan.Common.Utils;
using BrameVan.Common.RFS;
using BrameVan.Common.Subscriptions;
using BrameVan.Common.RefData;
using BrameVan.Common.OrderManagement;

using PrineLia.GridAPI;
using PrineLia.GlobalData;
using PrineLia.UI;

#endregion

namespace PrineLia
{
    /// <summary>
    /// Interaction logic for DealingPageControl.xaml
    /// </summary>
    public partial class DealingPageControl : UserControl
    {
        #region Events Unsubscription
        /// <summary>
        /// Unsubscribe all events hooked to various client and UI components.
        /// </summary>
        public void UnRegisterEvents()
        {
            try
            {
                // Detaches each handler from its source, one by one. Optional sources are
                // null-checked first. Any exception skips every later step and is discarded by the
                // empty catch below, so a failure early in this list leaves the later handlers
                // attached.
                resizeTimer.Tick -= this.OnResizeTimerTick;

                this.SizeChanged -= this.OnMainWindowSizeChanged;

                this.buttonSettings.Click -= this.OnSettingsPageClicked;
                this.buttonScreenLock.Click -= this.OnScreenLockToggled;
                this.buttonLogout.Click -= this.OnLogoutClick;
                this.buttonHelp.Click -= this.OnHelpButtonClick;
                this.buttonOffAllOrg.ClickEx -= this.OnOffAllOrgButtonClicked;

                if (settingsPageControl != null)
                {
                    settingsPageControl.SettingsApplied -= OnSettingsApplied;
                    settingsPageControl.SettingsCancelled -= OnSettingsCancelled;
                }

                if (statusView.OrdersStatusView != null)
                {
                    statusView.OrdersStatusView.CancelOrderRequested -= this.OnCancelOrderRequested;
                    statusView.OrdersStatusView.OrderFillAtMarketRequested -= this.OnOrderFillAtMarketRequested;
                    statusView.OrdersStatusView.OffAllButtonClick -= this.OnOrderStatusOffAllButtonClick;
                    statusView.OrdersStatusView.OrderSuspendResumeRequested -= this.OnOrderSuspendResumeRequested;
                    statusView.OrdersStatusView.OrdersSuspendResumeRequested -= this.OnOrdersSuspendResumeRequested;
                }

                OrderBook.ESPOrderBookInstance.OpenOrdersCountChanged -= OnOpenOrdersCountChanged;

                if (monitoringViews != null)
                {
                    monitoringViews.CancelOrderRequested -= this.OnCancelOrderRequested;
                    monitoringViews.TearOffButtonClicked -= this.OnMonitoringViewsTearOffButtonClicked;
                    monitoringViews.OrderFillAtMarketRequested -= this.OnOrderFillAtMarketRequested;
                    monitoringViews.OrderSuspendResumeRequested -= this.OnOrderSuspendResumeRequested;
                }

                orderEntryView.TearOffButtonClicked -= this.OnOrderEntryViewTearOffButtonClicked;

                MainWindowHelper.ModelObjectsLoaded -= this.OnModelObjectsLoaded;
                // Besides detaching handlers, this disposes the RapidHitProtector singleton and
                // releases the RFS request manager's resources. Those steps are therefore part of
                // teardown, not only of event cleanup.
                RapidHitProtector.Instance.Dispose();

                RFSRequestManager.Instance.ReleaseResources();

                if (gridAPI != null)
                {
                    gridAPI.SessionDisconnected -= this.OnSessionDisconnected;
                    gridAPI.PrimaryServerDisconnected -= this.OnPrimaryServerDisconnected;
                    gridAPI.SecondaryServerDisconnected -= this.OnSecondaryServerDisconnected;
                    gridAPI.MarketMakerSessionDisconnected -= this.OnMarketMakerSessionDisconnected;
                    gridAPI.TradeDateChanged -= this.OnTradeDateChanged;
                    gridAPI.BroadcastAlertMessageReceived -= this.OnBroadcastAlertMessageReceived;
                    gridAPI.LogUploadRequested -= this.OnLogUploadRequested;
                    gridAPI.OrderExecutionChanged -= this.OnOrderExecutionChanged;
                }

                if (AlertNotificationController.Instance != null)
                {
                    AlertNotificationController.Instance.OrderFillAtMarketRequested -= this.OnOrderFillAtMarketRequested;
                    AlertNotificationController.Instance.PrintTradeTicket -= this.OnPrintTradeTicketRequested;
                    AlertNotificationController.Instance.ShowTradeTicket -= this.OnShowTradeTicketRequested;
                }
            }
            catch
            { 
            }
        }
        #endregion

        #region Page Initialization

        /// <summary>
        /// Sets a flag indicating that the main window has completed loading pages.
        /// </summary>
        public void HandlePageLoadComplete()
        {
            // The main window is restored only once both this flag and layoutQueryComplete are
            // true. When the layout query has not finished, the method returns and leaves
            // pageLoadComplete set.
            pageLoadComplete = true;
            if (!layoutQueryComplete)
            {
                return;
            }

            RestoreMainWindow();
        }

        #endregion

        #region Settings

        /// <summary>
        /// Requests the dealing page control to apply relevant settings.
        /// </summary>
        public void ApplySettings()
        {
            try
            {
                // The idle detector, trade date, dealing views, monitoring views, status view and
                // position store are updated on the calling thread. The swap-points store and the
                // MRFQ manager are updated on unawaited background tasks, and exceptions thrown
                // there are not caught by the catch below.
                AppIdleDetector.Instance.ApplySettings();

                SetTradeDate();

                dealingViewsController.ApplySettings();
                monitoringViews.ApplySettings();
                statusView.ApplySettings();
                PositionDataStore.GetInstance().ApplySettings();

                Task task = new Task(() =>
                {
                    SwapPointsDataStore.GetInstance().ApplySettings();
                });
                task.Start();

                if (marketMakerControl != null)
                {
                    marketMakerControl.ApplySettings();
                }

                if (accountDetails != null)
                {
                    accountDetails.ApplySettings();
                }

                new Task(() =>
                {
                    // mrfqManager is null-checked inside the task itself, so the check happens at
                    // the moment the task runs.
                    if (mrfqManager != null)
                    {
                        mrfqManager.ApplySettings();
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.ApplySettings", ex);
            }
        }

        public bool IsTradingEnabled()
        {
            // Trading is treated as enabled exactly when the screen-lock toggle is unchecked.
            return !(bool)buttonScreenLock.IsChecked;
        }

        #endregion

        #region Logout

        /// <summary>
        /// Invoked by the containing main window to ensure graceful exit
        /// </summary>
        public void Logout()
        {
            try
            {

                // Loop orders are cancelled only for users whose permissions show loop orders, and
                // this happens before anything else is torn down.
                if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowLoopOrders)
                {
                    orderBookManager.TraderOrderBookManager.CancelLoopOrders();
                }

                // The blotter is written to disk on a background task so the UI can be disabled
                // meanwhile. The task is waited on further down, before ReleaseResources, so the
                // write finishes before resources are released.
                Task persistBlotterTask = new Task(() =>
                {
                    monitoringViews.PersistBlotterDataToDisk();
                });

                persistBlotterTask.Start();
                HideSettingsPanel(false);
                gridAPI.StopPolling();
                dealingViewsController.ClearPrices();
                if (marketMakerControl != null)
                {
                    marketMakerControl.Clear();
                }

                // Runs before DisableTrading, so it sees the trading state as it was before logout
                // disabled it.
                UpdateTradingEnabledInOptions();

                DisableTrading();

                // Disables the lock, settings and logout buttons and shows the logout status text,
                // so the user cannot start a second logout or change settings while this one runs.
                buttonScreenLock.IsEnabled = false;
                buttonSettings.IsEnabled = false;
                buttonLogout.IsEnabled = false;
                textBlockLogoutStatus.Visibility = Visibility.Visible;

                SaveLayoutDetails();

                if (persistBlotterTask != null && !persistBlotterTask.IsCompleted)
                {
                    Task.WaitAll(new Task[] { persistBlotterTask });
                }

                ReleaseResources();

                // Options are saved on an unawaited task, while the remaining logout work
                // continues on the BackgroundWorker. LogoutCompleted runs once LogoutAsync
                // returns.
                Task optionsTask = new Task(() =>
                {
                    Options.Save();
                });

                optionsTask.Start();

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += this.LogoutAsync;
                worker.RunWorkerCompleted += this.LogoutCompleted;
                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.Logout", ex);

                // Even when a step above throws, the exception is logged and the same background
                // logout still starts, so a failure during cleanup does not stop the logout.
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += this.LogoutAsync;
                worker.RunWorkerCompleted += this.LogoutCompleted;
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// A shorter logout path. It clears the page and releases resources, then starts
        /// LogoutAsync with no completion handler. If dl is set, it is invoked with this control
        /// and true right away, without waiting for the worker.
        /// </summary>
        public void HandleForcedLogout()
        {
            try
            {
                Clear();
                ReleaseResources();

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += this.LogoutAsync;
                worker.RunWorkerAsync();

                if (dl != null)
                {
                    dl(this, true);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.HandleForcedLogout", ex);
            }
        }

        public void HasUserConfirmedToExit(EventHandler<WindowClosedEventArgs> Callback)
        {
            // With no open orders, Callback is invoked at once with DialogResult true. Otherwise
            // an alert with only an OK button is shown, and Callback runs when that alert closes.
            List<Order> lisOpenOrders = OrderBook.ESPOrderBookInstance.GetAllOpenOrders();

            if (lisOpenOrders == null || lisOpenOrders.Count == 0)
            {
                Callback(this, new WindowClosedEventArgs() { DialogResult = true });
                return;
            }

            // The message depends on whether persistent orders are enabled. With open orders and
            // persistent orders disabled the key is ID_CLOSE_APP_ERR; with them enabled it stays
            // ID_CLOSE_APP_ERR1.
            string errorCode = "ID_CLOSE_APP_ERR1";
            if (lisOpenOrders.Count > 0 && !BrameVan.Portable.GlobalData.SessionControlParameters.PersistentOrdersEnabled)
            {
                errorCode = "ID_CLOSE_APP_ERR";
            }
            string message = MessageDisplayUtils.Instance.GetDisplayText(errorCode);
            FXIAlertWindow alert = new FXIAlertWindow(BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle, message, AlertImages.NONE);
            alert.Closed += Callback;
            alert.ShowValidationError(null, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);
        }

       
        private void OnLogoutAlertWindowClosed(object sender, WindowClosedEventArgs e)
        {
            // Only an explicit false result cancels. A result of true or null continues into
            // logout and restart.
            if (!(e.DialogResult.GetValueOrDefault()) && e.DialogResult != null)
            {
                return;
            }

            Action UpgradeAction = () =>
            {
                foreach (Window wind in Application.Current.Windows)
                {
                    wind.Visibility = Visibility.Collapsed;
                }
                // All windows are collapsed first, so the user does not see the old windows while
                // the Windows Forms restart relaunches the application; its Exit does not end WPF,
                // so this process is shut down here.
                System.Windows.Forms.Application.Restart();
                Application.Current.Shutdown();
            };

            Action LogoutAction = () =>
            {
               LogOutClicked = true;
               Logout();
            };

            // Two tasks queue work on the dispatcher. The logout action is queued at once. The
            // restart action is queued after a 3000 ms sleep, so the logout has about three
            // seconds to run before the windows are collapsed and the process restarts.
            new Task(() =>
            {
                Thread.Sleep(3000);
                this.Dispatcher.BeginInvoke(UpgradeAction);
            }).Start();

            new Task(() =>
            {
                this.Dispatcher.BeginInvoke(LogoutAction);
            }).Start();
        }
        #endregion
        #region Memory Leak and Release Stratergy Implementation

        /// <summary>
        /// Only drops the references to the main collaborators. It neither detaches handlers nor
        /// releases resources; UnRegisterEvents and ReleaseResources do that separately.
        /// </summary>
        public void Dispose()
        {
            gridAPI = null;
            dealingViewsController = null;
            orderBookManager = null;
            dealingPageLayoutManager = null;
            monitoringViews = null;
            tradingWindowContainer = null;
        }

        #endregion

        #region MarketMaker Initialization

        private void CreateMarketMakerLayout()
        {
            // Shrinks the order-entry column to zero width and removes the order-entry/status
            // panel and the alert media player from the visual tree, so the market maker control
            // fills row 0, column 0 of ContentArea on its own.
            this.orderEntryColumn.MinWidth = 0;
            this.orderEntryColumn.Width = new GridLength(0);
            this.ContentArea.Children.Remove(orderEntryStatusDockPanel);
            this.dealingWorkspacePanel.Children.Remove(mediaElementAlertPlayer);

            marketMakerControl = new MarketMakerControl();
            marketMakerControl.Initialize(this);
            this.ContentArea.Children.Add(marketMakerControl);

            Grid.SetRow(marketMakerControl, 0);
            Grid.SetColumn(marketMakerControl, 0);

            // Swaps the trading toolbar for the market maker toolbar. The toggle label is set to
            // the screen-lock display text.
            stackPanelTradingToolbar.Visibility = Visibility.Collapsed;
            stackPanelMarketmakerToolbar.Visibility = Visibility.Visible;
            textBlockTrading.Text = MessageDisplayUtils.Instance.GetDisplayText("ID_LABEL_SCREEN_LOCK");

            mmCcyPairSelected.Visibility = Visibility.Visible;

            marketMakerControl.RiskModeUpdated += this.OnMarketMakerRiskModeUpdated;
        }

        #endregion

        #region Main WorkSpace Initialization

        private void InitializeMainWorkspaceLayout()
        {
            // The market-maker product always gets its own layout and never the tabbed workspace,
            // whatever the tabbed-workspace setting says.
            if (BrameVan.Portable.GlobalData.ApplicationInfo.ProductCode == BrameVan.Portable.GlobalData.ProductCodes.FMM)
            {
                CreateMarketMakerLayout();
                return;
            }

            // Without a tabbed workspace, dealingWindowScrollViewer stays directly in fxMainGrid
            // and nothing else is built.
            if (!BrameVan.Portable.GlobalData.AppData.CreateTabbedWorkSpace)
            {
                return;
            }

            // The dealing scroll viewer is taken out of the main grid and becomes the content of
            // the first tab of a left-docked RadTabControl placed in row 2. A WPF element can have
            // only one logical parent, so it must be removed before it is reassigned.
            fxMainGrid.Children.Remove(dealingWindowScrollViewer);
            mainWorkspaceTab = new RadTabControl();
            mainWorkspaceTab.TabStripPlacement = System.Windows.Controls.Dock.Left;
            mainWorkspaceTab.Margin = new Thickness(0, 0, 0, 0);
            mainWorkspaceTab.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

            fxMainGrid.Children.Add(mainWorkspaceTab);
            Grid.SetRow(mainWorkspaceTab, 2);

            dealingWorkspaceTab = new RadTabItem();
            dealingWorkspaceTab.Tag = DEALING_WORKSPACE_TAB_ID;
            dealingWorkspaceTab.Width = 110;
            dealingWorkspaceTab.Header = MessageDisplayUtils.Instance.GetDisplayText("DEALING_WORKSPACE_TAB_NAME");
            mainWorkspaceTab.Items.Add(dealingWorkspaceTab);

            Grid.SetRow(dealingWindowScrollViewer, 0);
            dealingWorkspaceTab.Content = dealingWindowScrollViewer;

            // The admin tab is created only with the admin-module permission, and its viewer is
            // launched immediately, not when the tab is first selected.
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.EnableAdminModule)
            {
                adminWorkspaceTab = new RadTabItem();
                adminWorkspaceTab.Tag = ADMIN_WORKSPACE_TAB_ID;
                adminWorkspaceTab.Width = 110;
                adminWorkspaceTab.Header = MessageDisplayUtils.Instance.GetDisplayText("ADMIN_WORKSPACE_TAB_NAME");
                mainWorkspaceTab.Items.Add(adminWorkspaceTab);

                AdminViewer adminViewer = new AdminViewer();
                adminWorkspaceTab.Content = adminViewer;
                adminViewer.Launch();
            }

            UpdateWorkspaceTabStyle();

            // The handler is removed and then added, so it is attached exactly once to this tab
            // control.
            try
            {
                mainWorkspaceTab.SelectionChanged -= OnMainWorkSpaceTabSelectionChanged;
            }
            finally
            {
                mainWorkspaceTab.SelectionChanged += OnMainWorkSpaceTabSelectionChanged;
            }
        }
        #endregion

        #region Dealing Page Layout Initialization

        private void InitializeDealingPageLayout()
        {
            // The market-maker layout replaces the dealing page, so no trading window container is
            // built for that product.
            if (BrameVan.Portable.GlobalData.ApplicationInfo.ProductCode == BrameVan.Portable.GlobalData.ProductCodes.FMM)
            {
                return;
            }

            // The extra top offset applies only when the tabbed workspace exists. It feeds the
            // order-entry margins below, giving a top margin of 1 or 4 when untabbed and 24 or 27
            // when tabbed.
            int topMargin = 0;
            if (BrameVan.Portable.GlobalData.AppData.CreateTabbedWorkSpace)
            {
                topMargin = 3;
            }

            // The first container is added to tradingWindowContainerCollection, which
            // UpdateTradingWindowLayout walks. It gets an RFS panel link controller coloured from
            // the FXIRFSPanelLinkColor1 resource.
            tradingWindowContainer = new FXTradingWindowContainer();
            tradingWindowContainerCollection.Add(tradingWindowContainer);

            RFSPanelLinkController linkController = new RFSPanelLinkController();
            linkController.LinkColor = Application.Current.Resources["FXIRFSPanelLinkColor1"] as System.Windows.Media.SolidColorBrush;
            tradingWindowContainer.SetRFSPanelLinkController(linkController);

            // Without permission for tabbed trading windows, the single container sits directly in
            // ContentArea and the method stops here.
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowTabbedTradingWindows)
            {
                ContentArea.Children.Add(tradingWindowContainer);

                Grid.SetRow(tradingWindowContainer, 0);
                Grid.SetColumn(tradingWindowContainer, 0);

                orderEntryScrollViewer.Margin = new Thickness(0, 1 + topMargin, 0, 0);

                return;
            }

            dealingPageTab = new TabControl();
            ContentArea.Children.Add(dealingPageTab);

            Grid.SetRow(dealingPageTab, 0);
            Grid.SetColumn(dealingPageTab, 0);


            TabItem mainTabItem = new TabItem();
            mainTabItem.Header = DEFAULT_DEALING_TAB_NAME;
            dealingPageTab.Items.Add(mainTabItem);

            mainTabItem.Content = tradingWindowContainer;

            tradingWindowContainer.Header = DEFAULT_DEALING_TAB_NAME;

            // A second, headerless tab tagged NEW_TAB_TAG is added after the main tab.
            // UpdateDealingPageTabStyle recognises it by that tag and gives it the add-new style.
            // The item is kept in addNewTabItem.
            TabItem addNewTab = new TabItem();
            addNewTab.Tag = NEW_TAB_TAG;
            dealingPageTab.Items.Add(addNewTab);
            this.addNewTabItem = addNewTab;

            UpdateDealingPageTabStyle();

            orderEntryScrollViewer.Margin = new Thickness(0, 24 + topMargin, 0, 0);
        }

        private bool UpdateLayoutType()
        {
            OCXLayoutTypes oldLayoutType = BrameVan.Portable.GlobalData.AppData.CurrentLayout.OCXLayoutType;

            // Compact view is chosen only when the toggle is both checked and visible; a hidden
            // but checked toggle yields standard view.
            if (this.buttonToggleCompactView.IsChecked.Value && this.buttonToggleCompactView.Visibility == System.Windows.Visibility.Visible)
            {
                BrameVan.Portable.GlobalData.AppData.CurrentLayout = OCXLayouts.GetLayout(OCXLayoutTypes.CompactView);
            }
            else
            {
                BrameVan.Portable.GlobalData.AppData.CurrentLayout = OCXLayouts.GetLayout(OCXLayoutTypes.StandardView);
            }

            // Returns true only when the layout type actually changed. For example, going from
            // StandardView with the toggle checked and visible switches to CompactView and returns
            // true, while repeating the call returns false.
            if (oldLayoutType != BrameVan.Portable.GlobalData.AppData.CurrentLayout.OCXLayoutType)
            {
                return true;
            }

            return false;
        }

        public void UpdateTradingWindowLayout(bool AnimationRequired)
        {
            // Each trading window container is updated first, then the dealing views controller if
            // one exists, all with the same animation flag.
            foreach (FXTradingWindowContainer container in tradingWindowContainerCollection)
            {
                container.UpdateOCXLayout(AnimationRequired);
            }

            if (dealingViewsController != null)
                dealingViewsController.UpdateOCXLayout(AnimationRequired);
        }
        #endregion

        #region Theme Application

        private void UpdateTheme()
        {
            try
            {
                // Nothing is done, not even the tab-control initialisation, until the options
                // object exists.
                if (BrameVan.Portable.GlobalData.AppData.OptionsObj != null)
                {
                    bool themeApplicationEnabled = BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.EnableApplicationThemes;
                    bool updateRequired = false;
                    List<string> themeNames = ThemeHelper.GetThemeNames();
                    Options options = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
                    string appliedThemeName = options.ICCOptionsObj.SelectedTheme;
                    // An empty or missing selected theme is treated as "Default".
                    if (string.IsNullOrEmpty(appliedThemeName)) appliedThemeName = "Default";

                    if (themeApplicationEnabled)
                    {
                        // With theme permission and a known theme name, the theme is applied only
                        // when it differs from ThemeHelper.ActiveThemeName. No save is needed,
                        // because the stored value is unchanged.
                        if (themeNames != null && themeNames.Contains(appliedThemeName))
                        {
                            options.ICCOptionsObj.SelectedTheme = appliedThemeName;

                            if (options.ICCOptionsObj.SelectedTheme != ThemeHelper.ActiveThemeName)
                            {
                                ApplySelectedTheme(options.ICCOptionsObj.SelectedTheme);
                            }
                        }
                        else
                        {
                            options.ICCOptionsObj.SelectedTheme = "Default";
                            if (options.ICCOptionsObj.SelectedTheme != "Default")
                            {
                                ApplySelectedTheme(options.ICCOptionsObj.SelectedTheme);
                            }
                            updateRequired = true;
                            // An unknown theme name is replaced by "Default" in the options and
                            // marked for saving. For example, a stored name missing from
                            // ThemeHelper.GetThemeNames() is logged and reset.
                            MessageLogger.Instance.LogMessage("Reverting to Default theme. Previously selected theme not found, Name: " + appliedThemeName);
                        }
                    }
                    else
                    {
                        // Without theme permission, the stored selection is always reset to
                        // "Default" and saved. A message is logged only when the previous
                        // selection was something else.
                        updateRequired = true;
                        options.ICCOptionsObj.SelectedTheme = "Default";
                        if (options.ICCOptionsObj.SelectedTheme != "Default")
                        {
                            ApplySelectedTheme(options.ICCOptionsObj.SelectedTheme);
                        }

                        if (appliedThemeName != "Default")
                            MessageLogger.Instance.LogMessage("Reverting to Default theme. User does not have permissions to apply custom themes.");
                    }

                    if (updateRequired)
                    {
                        // The changed options are saved on a separate thread so the UI thread does
                        // not wait on the save.
                        Thread thread = new Thread(new ThreadStart(SaveOptions));
                        thread.Start();
                    }

                    InitializeDealingPageTabControl();
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.UpdateTheme()", ex);
            }
        }

        private void SaveOptions()
        {
            Options.Save();
        }

        private void ApplySelectedTheme(string ThemeName)
        {
            // BeginInvoke queues ApplyTheme on the dispatcher thread and returns at once. The
            // theme therefore changes after the current call finishes, and ApplyTheme logs its own
            // exceptions.
            this.Dispatcher.BeginInvoke(new ApplyThemesEventHandler(this.ApplyTheme), ThemeName);
        }

        private void ApplyTheme(string ThemeName)
        {
            try
            {
                ThemeHelper.ApplyTheme(ThemeName);
                MessageLogger.Instance.LogMessage("Applying Theme: " + ThemeName);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.ApplySelectedTheme()", ex);
            }
        }

        #endregion

        #region Workspace TabStyle

        private void UpdateWorkspaceTabStyle()
        {
            // Does nothing when no tabbed workspace was built. The styles are read from the
            // application resources at call time, so a later call picks up whatever those entries
            // hold by then.
            if (mainWorkspaceTab == null)
            {
                return;
            }

            try
            {
                mainWorkspaceTab.Style = Application.Current.Resources["FXIWorkSpaceTabControlStyle"] as Style;

                if (dealingWorkspaceTab != null)
                {
                    dealingWorkspaceTab.Style = Application.Current.Resources["FXIWorkSpaceTabItemStyle"] as Style;
                }

                if (marketMakerWorkspaceTab != null)
                {
                    marketMakerWorkspaceTab.Style = Application.Current.Resources["FXIWorkSpaceTabItemStyle"] as Style;
                }

                if (adminWorkspaceTab != null)
                {
                    adminWorkspaceTab.Style = Application.Current.Resources["FXIWorkSpaceTabItemStyle"] as Style;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.UpdateWorkspaceTabStyle", ex);
            }
        }

        private void UpdateDealingPageTabStyle()
        {
            if (dealingPageTab == null)
            {
                return;
            }

            try
            {
                dealingPageTab.Style = Application.Current.Resources["FXIDealingPageTabControlStyle"] as Style;

                // The add-new tab is told apart only by its NEW_TAB_TAG tag. Cast throws if any
                // item is not a TabItem, and that exception is caught and logged below.
                foreach (TabItem item in dealingPageTab.Items.Cast<TabItem>())
                {
                    if (item.Tag as string != NEW_TAB_TAG)
                    {
                        item.Style = Application.Current.Resources["FXIDealingPageTabItemStyle"] as Style;
                    }
                    else
                    {
                        item.Style = Application.Current.Resources["AddNewTabItemStyle"] as Style;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.UpdateDealingPageTabStyle", ex);
            }
        }
        #endregion

        #region Connection Status

        private void UpdateConnectionStatus(bool Connected)
        {
            // A call from a non-UI thread re-queues this same method on the dispatcher with the
            // same argument and returns. The panels are therefore only touched on the UI thread,
            // and exactly one of the ON and OFF panels ends up visible.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new ConnectionStatusUpdater(UpdateConnectionStatus), Connected);
                return;
            }

            if (Connected)
            {
                panelConnectionON.Visibility = Visibility.Visible;
                panelConnectionOFF.Visibility = Visibility.Collapsed;
            }
            else
            {
                panelConnectionOFF.Visibility = Visibility.Visible;
                panelConnectionON.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        #region ClickOnce Upgrade Methods

        internal void UpgradeApp()
        {
            // The upgrade check runs on a dedicated thread so that the proxy lookup and the
            // ClickOnce update do not block the caller.
            ThreadStart upgradeAppThreadStart = new ThreadStart(this.UpgradeAppAsync);
            Thread upgradeAppThread = new Thread(upgradeAppThreadStart);
            upgradeAppThread.Start();
        }

        private void UpgradeAppAsync()
        {
            try
            {
                // The defaults are an empty host, port 0 and empty credentials. They are passed
                // unchanged when there is no proxy, or when none of the three proxy modes is set.
                string url = string.Empty;
                int port = 0;
                string userName = string.Empty;
                string password = string.Empty;

                if (ConnectionProperties.Instance.HTTPProxy != null)
                {
                    if (ConnectionProperties.Instance.HTTPProxy.IsAutomaticallyDetectSettings || ConnectionProperties.Instance.HTTPProxy.IsAutomaticConfigScript || ConnectionProperties.Instance.HTTPProxy.IsProxyServer)
                    {
                        // A failure here, such as a non-numeric port, is logged and
                        // ClickOnceUpdater.Update still runs with what was gathered so far. For
                        // example, with port "abc" the host is already set, the port stays 0 and
                        // the credentials stay empty.
                        try
                        {
                            url = ConnectionProperties.Instance.HTTPProxy.Host;
                            port = int.Parse(ConnectionProperties.Instance.HTTPProxy.Port);

                            NetworkCredential credentials = ConnectionProperties.Instance.GetProxyCredentials() as NetworkCredential;

                            if (credentials != null)
                            {
                                userName = credentials.UserName;
                                password = credentials.Password;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception while trying to retrieve proxy settings at UpgradeAppAsync", ex);
                        }
                    }
                }

                ClickOnceUpdater.Update(url, port, userName, password);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at UpgradeAppAsync.", ex);
            }
        }

        private void InitializeUpgradeTimer()
        {
            // The current UTC time is recorded as the last upgrade check, so the first check is
            // measured from timer start.
            timeLastCheckedForUpgrade = CommonUtils.GetCurrentDateTimeInUtc();

            // A System.Timers.Timer of 60000 ms raises Elapsed about once a minute on a
            // thread-pool thread, and keeps doing so because AutoReset defaults to true. Setting
            // Enabled to true starts it.
            upgradeTimer = new System.Timers.Timer(60000);
            upgradeTimer.Elapsed += this.OnUpgradeTimerElapsed;
            upgradeTimer.Enabled = true;
        }

        #endregion
    }
}

/*
 * Wires the dealing page's buttons, views, combos, order-book and grid API events, and runs
 * post-login setup once model objects have loaded. SubscribeToEvents attaches the handlers. For
 * one block of buttons, views and combos it removes each handler and then adds it back in a
 * finally block, so repeat calls leave one subscription for each. When loading succeeds,
 * OnModelObjectsLoaded refreshes number formatting and queues a long setup sequence on the UI
 * dispatcher. That sequence builds controllers, restores layout, fills the combos and starts
 * background work for chief dealer notifications and manual RFQ. The di delegate, when set, is
 * told whether loading succeeded.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using PrineLia.UI;
using BrameVan;
using BrameVan.Common.OrderManagement;
using PrineLia.UILib;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using BrameVan.Common.RefData;
using BrameVan.Common.RFS;
using PrineLia.GlobalData;
using BrameVan.Common.Subscriptions;
using System.Collections.Generic;
using System.Threading;
using BrameVan.Common.Data;
using Common = BrameVan.Common;

namespace PrineLia
{
    /// <summary>
    /// Interaction logic for DealingPageControl.xaml
    /// </summary>
    public partial class DealingPageControl : UserControl
    {
        #region Events and Event Handlers

        /// <summary>
        /// Handlers in the try/finally block are removed before they are added, so calling this
        /// again keeps a single subscription for each. The handlers before and after that block are
        /// only ever added. The order of the groups has no dependency among them except that
        /// gridAPI must already be assigned for its events to be wired.
        /// </summary>
        private void SubscribeToEvents()
        {
            // Timer Events
            resizeTimer.Tick += OnResizeTimerTick;

            // Form events
            this.SizeChanged += OnMainWindowSizeChanged;

            // Super Grid Events
            buttonSettings.MouseDoubleClick += OnSettingsPageMouseDoubleClick;
            buttonSettings.Click += OnSettingsPageClicked;

            // Settings Page Control Events
            settingsPageControl.ThemeChanged += OnThemeSettingsChanged;
            settingsPageControl.NumberFormatChanged += OnNumberFormatChanged;

            // ThemeManager events
            ThemeHelper.ThemeChanged += OnThemeChanged;

            //Super Grid Events
            buttonScreenLock.Click += OnScreenLockToggled;
            buttonLogout.Click += OnLogoutClick;
            buttonPwdMaintenance.Click += OnPwdMaintenanceClick;
            buttonHelp.Click += OnHelpButtonClick;
            buttonSupport.Click += OnSupportButtonClick;

            // Settings Page Control events
            settingsPageControl.SettingsApplied += OnSettingsApplied;
            settingsPageControl.SettingsCancelled += OnSettingsCancelled;

            // OCX buttons Click handler
            try
            {
                // For ordinary C# events, removing a handler that was never attached does nothing.
                // On the first call these removals change nothing, and the finally block makes the
                // real subscriptions.
                btnToggleVolatileMarket.Click -= OnVolatileMarketClicked;
                buttonToggleAdvancedTrading.Click -= OnAdvancedTradingClicked;
                buttonToggleCompactView.Click -= OnCompactViewClicked;

                // Dealing views controls Event
                statusView.OrdersStatusView.CancelOrderRequested -= OnCancelOrderRequested;
                statusView.OrdersStatusView.OrderFillAtMarketRequested -= OnOrderFillAtMarketRequested;
                statusView.OrdersStatusView.OffAllButtonClick -= OnOrderStatusOffAllButtonClick;
                statusView.OrdersStatusView.OrderSuspendResumeRequested -= OnOrderSuspendResumeRequested;
                statusView.OrdersStatusView.OrdersSuspendResumeRequested -= OnOrdersSuspendResumeRequested;
                OrderBook.ESPOrderBookInstance.OpenOrdersCountChanged -= OnOpenOrdersCountChanged;
                monitoringViews.CancelOrderRequested -= OnCancelOrderRequested;
                monitoringViews.OrderFillAtMarketRequested -= OnOrderFillAtMarketRequested;
                monitoringViews.OrderSuspendResumeRequested -= OnOrderSuspendResumeRequested;
                orderEntryView.orderEntryPanel.PanelExpanded -= OnOrderEntryPanelExpanded;
                orderEntryView.orderEntryPanel.PanelCollapsed -= OnOrderEntryPanelCollapsed;

                // Test Combo Box Events
                comboTestMode.SelectedIndexChanged -= OnTestModeComboSelectedIndexChanged;
                comboTestMode.ItemNotFoundInList -= OnComboTestModeItemNotFoundInList;

                // Account Combo Box Events
                comboAccounts.SelectedIndexChanged -= OnAccountComboSelectedIndexChanged;
                comboAccounts.ItemNotFoundInList -= OnComboAccountItemNotFoundInList;

                #region User Control Event Handlers

                dealingWorkspacePanel.PreviewKeyDown -= OnPreviewKeyDown;
                buttonToggleRisk.Click -= OnRiskToggleButtonClick;
                buttonAdminReConnect.Click -= OnAdminReConnectClick;
                buttonOffAllOrg.ClickEx -= OnOffAllOrgButtonClicked;

                #endregion
            }
            finally
            {
                // Reattaching inside finally means every add below still runs if one of the
                // removals above throws. Any such exception is then rethrown after the finally
                // block completes.
                btnToggleVolatileMarket.Click += OnVolatileMarketClicked;
                buttonToggleAdvancedTrading.Click += OnAdvancedTradingClicked;
                buttonToggleCompactView.Click += OnCompactViewClicked;

                // Dealing views controls Event
                statusView.OrdersStatusView.CancelOrderRequested += OnCancelOrderRequested;
                statusView.OrdersStatusView.OrderFillAtMarketRequested += OnOrderFillAtMarketRequested;
                statusView.OrdersStatusView.OffAllButtonClick += OnOrderStatusOffAllButtonClick;
                statusView.OrdersStatusView.OrderSuspendResumeRequested += OnOrderSuspendResumeRequested;
                statusView.OrdersStatusView.OrdersSuspendResumeRequested += OnOrdersSuspendResumeRequested;
                // ESPOrderBookInstance is a static instance, so once this subscription is made its
                // event holds a reference to this control.
                OrderBook.ESPOrderBookInstance.OpenOrdersCountChanged += OnOpenOrdersCountChanged;
                monitoringViews.CancelOrderRequested += OnCancelOrderRequested;
                monitoringViews.OrderFillAtMarketRequested += OnOrderFillAtMarketRequested;
                monitoringViews.OrderSuspendResumeRequested += OnOrderSuspendResumeRequested;
                orderEntryView.orderEntryPanel.PanelExpanded += OnOrderEntryPanelExpanded;
                orderEntryView.orderEntryPanel.PanelCollapsed += OnOrderEntryPanelCollapsed;

                // Test Combo Box Events
                comboTestMode.SelectedIndexChanged += OnTestModeComboSelectedIndexChanged;
                comboTestMode.ItemNotFoundInList += OnComboTestModeItemNotFoundInList;

                // Account Combo Box Events
                comboAccounts.SelectedIndexChanged += OnAccountComboSelectedIndexChanged;
                comboAccounts.ItemNotFoundInList += OnComboAccountItemNotFoundInList;

                #region User Control Event Handlers

                dealingWorkspacePanel.PreviewKeyDown += OnPreviewKeyDown;
                buttonToggleRisk.Click += OnRiskToggleButtonClick;
                buttonAdminReConnect.Click += OnAdminReConnectClick;
                buttonOffAllOrg.ClickEx += OnOffAllOrgButtonClicked;
                #endregion
            }

            // Tear-Off Button Events
            monitoringViews.TearOffButtonClicked += OnMonitoringViewsTearOffButtonClicked;
            orderEntryView.TearOffButtonClicked += OnOrderEntryViewTearOffButtonClicked;

            // UI Helper events
            MainWindowHelper.ModelObjectsLoaded += OnModelObjectsLoaded;

            // Grid API events
            if (this.gridAPI != null)
            {
                // These grid API events are wired only when gridAPI is non-null at the moment this
                // method runs. Assigning gridAPI later does not subscribe them through this
                // method.
                this.gridAPI.SessionDisconnected += OnSessionDisconnected;
                this.gridAPI.PrimaryServerDisconnected += OnPrimaryServerDisconnected;
                this.gridAPI.SecondaryServerDisconnected += OnSecondaryServerDisconnected;
                this.gridAPI.MarketMakerSessionDisconnected += OnMarketMakerSessionDisconnected;
                this.gridAPI.TradeDateChanged += OnTradeDateChanged;
                this.gridAPI.BroadcastAlertMessageReceived += OnBroadcastAlertMessageReceived;
                this.gridAPI.LogUploadRequested += OnLogUploadRequested;
                this.gridAPI.OrderExecutionChanged += OnOrderExecutionChanged;
            }
            tbBannerInfo.SizeChanged += OnBannerTextBlockSizeChanged;
            gridToolbar.SizeChanged += OnGridToolbarSizeChanged;
        }

        private void OnGridToolbarSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Below 1050 units of toolbar width, the currency pair selector sits alone in column
            // 1. At 1050 or more it starts at column 0 and spans three columns. For example, a
            // width of 1049.5 gives column 1 with span 1, and a width of 1050.0 gives column 0
            // with span 3.
            if (gridToolbar.ActualWidth < 1050.0)
            {
                Grid.SetColumn(mmCcyPairSelected, 1);
                Grid.SetColumnSpan(mmCcyPairSelected, 1);
            }
            else
            {
                Grid.SetColumn(mmCcyPairSelected, 0);
                Grid.SetColumnSpan(mmCcyPairSelected, 3);
            }
        }

        /// <summary>
        /// Raised with the outcome of model loading. On failure it only passes false to di, if di
        /// is set, and returns. Formatter refresh, the dispatcher callback, idle-detector
        /// registration, logger and rapid-hit setup and the upgrade timer are all skipped.
        /// </summary>
        private void OnModelObjectsLoaded(object sender, bool IsSuccessful)
        {
            // if model load fails, check if there's anything to do and return
            if (!IsSuccessful)
            {
                if (this.di != null)
                    this.di.Invoke(this, IsSuccessful);
                return;
            }

            // Initialize the number formatter
            FormatterBase.Instance.UpdateFXIRefData();
            // These refreshes run synchronously on the thread that raised the event, before the UI
            // callback is queued.
            FormatterBase.Instance.UpdateFormattingInfo();
            FormatterBase.Instance.UpdateUseThousandSeparatorFlag();

            // BeginInvoke only queues this lambda and returns at once, so the registrations after
            // it in this method do not wait for it. Inside the lambda, the order matters. Options
            // are cached first, controllers are created before anything that uses them, and the
            // layout is restored before trading lock state and the combos are set.
            Action callback = () =>
                {
                    // The cast gives null if OptionsObj is not an Options instance. Later steps in
                    // this lambda read userOptions.FXIOptionsObj directly, as does UpdateTime.
                    this.userOptions = AppData.OptionsObj as Common.RefData.Options;

                    // Initialize the Application Idle Detector
                    AppIdleDetector.Instance.Initialize();

                    this.UpdateTheme();

                    if (AppData.UserPermissionsObj.HideOrderEntry)
                    {
                        // Hiding order entry works by detaching the content from the scroll
                        // viewer, not by collapsing it.
                        this.orderEntryScrollViewer.Content = null;
                    }

                    // Complete the post-login intialization for the Settings Page
                    this.settingsPageControl.InitializePostLogin();

                    // Initialize the monitoring views controller
                    this.monitoringViews.InitializePostLogin(this);

                    // The order book manager is created here, after the settings page and
                    // monitoring views are ready. AlertNotificationController.Initialize runs
                    // before the manager's post-login step, and the alert controller's own
                    // post-login step, which gets the media player, runs after it.
                    this.orderBookManager = new Common.OrderManagement.OrderBookManagerController();

                    AlertNotificationController.Initialize();
                    this.orderBookManager.InitializePostLogin();
                    AlertNotificationController.Instance.InitializePostLogin(this.mediaElementAlertPlayer);

                    // Register for events
                    this.orderBookManager.TraderOrderBookManager.ActiveOrderQueryCompleted += OnActiveOrderQueryCompleted;
                    this.orderBookManager.TraderOrderBookManager.OrderSuspendResumeResponseReceived += OnOrderSuspendResumeResponseReceived;
                    // Trader and CD suspend/resume acknowledgements feed the same handler. The CD
                    // manager can be null, and in that case only the trader book is subscribed.
                    if (this.orderBookManager.CDOrderBookManager != null)
                    {
                        this.orderBookManager.CDOrderBookManager.OrderSuspendResumeResponseReceived += OnOrderSuspendResumeResponseReceived;
                    }

                    // Chief dealer subscription runs on its own thread so it does not hold up the
                    // dispatcher. IsBackground lets the process exit without waiting for it.
                    Thread th = new Thread(SubscribeForChiefDealerNotifications);
                    th.IsBackground = true;
                    th.Start();

                    RFSRequestManager.Instance.InitializePostLogin();

                    // The views controller is created here. RestorePanelsTearOffState and the
                    // market maker setup further down both use dealingViewsController, so they
                    // depend on this step having run.
                    this.dealingViewsController = new DealingViewsController(this);
                    this.dealingViewsController.InitializePostLogin();

                    // Set the requested view against the Subscription helper
                    TOBSubscriptionHelper.GetInstance(this.statusView.OrdersStatusView.ViewId).RequestedView
                        = FXIViews.OrdersStatusView.ToString();
                    // Each view id has its own subscription helper instance, and each is tagged
                    // with the name of the view it serves.
                    TOBSubscriptionHelper.GetInstance(this.monitoringViews.ordersView.ViewId).RequestedView
                        = FXIViews.OrdersView.ToString();

                    // Show Advanced Trading Button and Label
                    this.buttonToggleAdvancedTrading.Visibility =
                        AppData.UserPermissionsObj.OCXTradingMode == OCXTradingModes.StandardNube
                        ? Visibility.Visible
                        : Visibility.Collapsed;

                    // The advanced trading button and its label share one condition: they are
                    // visible only in the StandardNube trading mode.
                    this.textBlockAdvancedTrading.Visibility =
                        AppData.UserPermissionsObj.OCXTradingMode == OCXTradingModes.StandardNube
                        ? Visibility.Visible
                        : Visibility.Collapsed;

                    // Set the Advanced Trading Flag from Local Settings file
                    this.buttonToggleAdvancedTrading.IsChecked =
                        (AppData.Layout.DealingViews.AdvancedTradingEnabled
                        && AppData.UserPermissionsObj.OCXTradingMode == OCXTradingModes.StandardNube);
                    // Calling the click handler directly applies the restored IsChecked state
                    // without a user click. For example, if the saved flag is true but the mode is
                    // not StandardNube, IsChecked becomes false and the handler runs with false.
                    OnAdvancedTradingClicked(this.buttonToggleAdvancedTrading, new RoutedEventArgs());

                    // Set the Compact View Flag from Local Settings file
                    this.buttonToggleCompactView.IsChecked = AppData.Layout.CompactView;

                    // Set the Fastmarket Flag from Local Settings file
                    bool fastMarket = userOptions.FXIOptionsObj.FastMarketMultiplierOn;
                    // The saved fast-market option is copied both into the global AppData flag and
                    // onto the toggle button, so the two start out in agreement.
                    AppData.IsFastMarketEnabled = fastMarket;
                    btnToggleVolatileMarket.IsChecked = fastMarket;

                    // The test mode label and combo share one permission. LoadTestModeCombo below
                    // fills the combo only under the same permission.
                    this.textBlockTestMode.Visibility = AppData.UserPermissionsObj.EnableTestMode ? Visibility.Visible : Visibility.Collapsed;
                    this.comboTestMode.Visibility = AppData.UserPermissionsObj.EnableTestMode ? Visibility.Visible : Visibility.Collapsed;

                    // Account Combo Visibility based on flags
                    UpdateLETradingControlsVisibility();

                    // Choose the layout based on screen resolution
                    this.UpdateLayoutType();

                    // The layout type is chosen from screen resolution first, and the trading
                    // window layout is then updated with false.
                    this.UpdateTradingWindowLayout(false);

                    AlertNotificationController.Instance.OrderFillAtMarketRequested += OnOrderFillAtMarketRequested;
                    AlertNotificationController.Instance.PrintTradeTicket += OnPrintTradeTicketRequested;
                    AlertNotificationController.Instance.ShowTradeTicket += OnShowTradeTicketRequested;

                    // This flag records that the layout step has been done. RestoreMainWindow is
                    // called here only when pageLoadComplete is already true.
                    this.layoutQueryComplete = true;
                    this.RestoreLayout();

                    if (pageLoadComplete)
                    {
                        RestoreMainWindow();
                    }

                    // di is told of success after the layout is restored, but before the trading
                    // lock, combos, upgrade and manual RFQ steps below have run.
                    if (this.di != null)
                    {
                        this.di.Invoke(this, true);
                    }

                    // If the dealer is not allowed to trade then Lock the trading controls
                    if (!userOptions.FXIOptionsObj.IsTradingEnabledByUser)
                    {
                        // toggle the button manually
                        this.buttonScreenLock.IsChecked = true;

                        // lock all the panels - but don't toggle the button
                        LockDealingPanels(true);
                    }

                    // Trading-enabled state is refreshed after the optional lock above, so it
                    // reflects whether the panels were locked.
                    this.UpdateTradingEnabledState();

                    this.ResizeMainWindow();

                    GlobalData.FileUploader.UploadConfigFiles(true);

                    // if ESP Trading window is to be created on demand, do the needful
                    if (!AppData.UserPermissionsObj.AllowTabbedTradingWindows)
                    {
                        // When tabbed trading windows are not allowed, the factory's resources are
                        // released here.
                        ESPTradingWindowFactory.ReleaseResources();
                    }

                    // populate the test mode combo
                    this.LoadTestModeCombo();

                    // populate the accounts combo
                    this.LoadAccountCombo();

                    // UpgradeApp runs only after both combos have been filled.
                    this.UpgradeApp();

                    // MM Control level subscriptions going here.
                    if (marketMakerControl != null)
                    {
                        // The market maker control is handed the ESP market book subscriber owned
                        // by dealingViewsController, which was created earlier in this callback.
                        marketMakerControl.InitializePostLogin(this.dealingViewsController.ESPMarketBookSubscriber);
                    }

                    InitializeAccountDetails();
                    InitializePasswordMaintenance();

                    if (AppData.UserPermissionsObj.ViewOrdersForOrganization)
                    {
                        // The organisation-wide off-all panel is only ever made visible here,
                        // never hidden.
                        this.spOffAllOrg.Visibility = Visibility.Visible;
                    }

                    //Enable RFQ Manager if needed
                    if (AppData.UserPermissionsObj.AllowManualRFQ)
                    {
                        // The manager is created and given to the status view right away. Its own
                        // post-login step runs on a BackgroundWorker, and the edit button is wired
                        // only when that worker completes.
                        mrfqManager = new ManualRFQManager();
                        if (statusView.ManualRFQStatusViewObj != null)
                        {
                            this.statusView.ManualRFQStatusViewObj.InitializePostLogin(mrfqManager);
                        }

                        // RunWorkerAsync is called from the dispatcher thread. BackgroundWorker
                        // raises RunWorkerCompleted through that thread's synchronization context,
                        // so the completion handler runs on the UI thread.
                        BackgroundWorker worker = new BackgroundWorker();
                        worker.DoWork += InitializeMRFQManager;
                        worker.RunWorkerCompleted += OnMRFQManagerInitializeCompleted;
                        worker.RunWorkerAsync();
                    }
                    // Keypad events are subscribed last, after all other post-login setup in this
                    // callback.
                    this.SubscribeToKeyPadEvents();
                };

            // invoke the delagate on the UI Dispatcher
            this.Dispatcher.BeginInvoke(callback);

            // register the events
            AppIdleDetector.Instance.LockTradingPanelOnTimeout += OnLockTradingPanelOnTimeout;

            // Initialize the MessageLogger
            MessageLogger.Instance.InitializePostLogin();

            // Initialize the Rapid Hit protector
            RapidHitProtector.Instance.InitializePostLogin();

            // we are ready to seize upgrade opportunities
            this.InitializeUpgradeTimer();
        }

        /// <summary>
        /// Runs on a thread-pool thread through the BackgroundWorker started in the post-login
        /// callback.
        /// </summary>
        private void InitializeMRFQManager(object sender, DoWorkEventArgs e)
        {
            mrfqManager.InitializePostLogin();
        }

        /// <summary>
        /// Called once manual RFQ initialization has finished. It returns if there is no manual RFQ
        /// status view, and otherwise wires the edit button, using remove-then-add so that only one
        /// subscription remains.
        /// </summary>
        private void OnMRFQManagerInitializeCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (statusView.ManualRFQStatusViewObj == null)
                return;
            try
            {
                statusView.ManualRFQStatusViewObj.EditButtonClick -= OnManualRFQStatusViewEditButtonClick;
            }
            finally
            {
                statusView.ManualRFQStatusViewObj.EditButtonClick += OnManualRFQStatusViewEditButtonClick;
            }
        }

        /// <summary>
        /// Switches to the admin tab and opens the manual RFQ page for the request id. It does
        /// nothing if the arguments or the admin tab are null, or if the tab content is not an
        /// AdminViewer. It changes the selected tab only when the admin tab is not already
        /// selected.
        /// </summary>
        void OnManualRFQStatusViewEditButtonClick(object sender, MRFQButtonClickEventArgs e)
        {
            if (e == null || adminWorkspaceTab == null)
                return;
            AdminViewer a = adminWorkspaceTab.Content as AdminViewer;
            if (a == null)
                return;
            if (mainWorkspaceTab.SelectedItem != adminWorkspaceTab)
            {
                mainWorkspaceTab.SelectedItem = adminWorkspaceTab;
            }
            a.NavigateToManualRFQPage(e.RequestId);
        }

        /// <summary>
        /// Runs on the background thread started in the post-login callback, and acts only for
        /// chief dealer users. The outer catch logs any exception, because an unhandled exception
        /// on a plain thread would end the process.
        /// </summary>
        private void SubscribeForChiefDealerNotifications()
        {
            try
            {
                if (AppData.IsChiefDealerUser)
                {
                    try
                    {
                        // Any failure in removing the handler is swallowed by the empty catch. The
                        // finally block still adds the handler and starts the controller's
                        // post-login step.
                        ChiefDealerMessageController.Instance.CDNotificationSubscriptionCompleted -= OnCDNotificationSubscriptionCompleted;
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        ChiefDealerMessageController.Instance.CDNotificationSubscriptionCompleted += OnCDNotificationSubscriptionCompleted;
                        ChiefDealerMessageController.Instance.InitializePostLogin();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.SubscribeForChiefDealerNotifications", ex);
            }
        }

                /// <summary>
        /// Updates the account combo visibility based on
        /// Flags and Legal Entity Count
        /// </summary>
        private void UpdateLETradingControlsVisibility()
        {
            // There are three cases. With legal entity trading off, or with zero entities, the
            // label, combo and text block are all collapsed. With exactly one entity, the label
            // and the read-only text block are shown. With two or more, the label and the combo
            // are shown.
            var userOpts = AppData.OptionsObj as Common.RefData.Options;
            if (AppData.UserPermissionsObj.AllowLegalEntityTrading
                && (userOpts.ICCOptionsObj.LegalEntities.Count != 0))
            {
                this.textBlockAccountsLabel.Visibility = System.Windows.Visibility.Visible;
                if (userOpts.ICCOptionsObj.LegalEntities.Count == 1)
                {
                    this.textBlockAccount.Visibility = System.Windows.Visibility.Visible;
                    this.comboAccounts.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.comboAccounts.Visibility = System.Windows.Visibility.Visible;
                    this.textBlockAccount.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else
            {
                this.textBlockAccountsLabel.Visibility = System.Windows.Visibility.Collapsed;
                this.comboAccounts.Visibility = System.Windows.Visibility.Collapsed;
                this.textBlockAccount.Visibility = System.Windows.Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Loads the test mode combo box with available organizations
        /// </summary>
        private void LoadTestModeCombo()
        {
            // Returns without changing the combo when test mode is off. Otherwise "ALL" is always
            // placed at index 0, followed by the organisations' short names in sorted order, and
            // index 0 is selected.
            if (AppData.UserPermissionsObj.EnableTestMode == false)
            {
                return;
            }
            Common.RefData.Options userOpts = AppData.OptionsObj as Common.RefData.Options;
            // clear the existing content and re-populate the combo box
            this.comboTestMode.Items.Clear();

            this.comboTestMode.Items.Add("ALL");

            // Organisations are filtered on DisplayName, but the entries added are their ShortName
            // values. For example, organisations with short names "B" and "A" plus one with an
            // empty display name produce ALL, A, B.
            List<string> list = userOpts.FXIOptionsObj.AvailableProviderOrganizarionList.Where(org => org != null && !string.IsNullOrEmpty(org.DisplayName)).Select(org => org.ShortName).ToList();
            list.Sort();

            foreach (string str in list)
            {
                this.comboTestMode.Items.Add(str);
            }
            this.comboTestMode.SelectedIndex = 0;
        }

        /// <summary>
        /// Loads the account combo
        /// </summary>
        private void LoadAccountCombo()
        {
            // When legal entity trading is off, the stored selection is cleared and the combo is
            // left untouched. Otherwise the combo is refilled from the options. The suppress flag
            // stays raised while items and selection change, and finally lowers it even when an
            // exception is logged.
            var optionsObj = AppData.OptionsObj as Common.RefData.Options;
            // if Account Selection is turned off reset and return
            if (AppData.UserPermissionsObj.AllowLegalEntityTrading == false)
            {
                optionsObj.ICCOptionsObj.SelectedLegalEntity = string.Empty;
                return;
            }

            // clear the existing content and re-populate the combo box
            try
            {
                this.supressLegalEntitySelectionChange = true;
                this.comboAccounts.Items.Clear();
                foreach (var legalEntity in optionsObj.ICCOptionsObj.LegalEntities)
                {
                    this.comboAccounts.Items.Add(legalEntity);
                }

                string reqValue = optionsObj.ICCOptionsObj.SelectedLegalEntity;
                // A saved entity that is no longer in the list falls back to the first item. With
                // an empty list, Items[0] throws ArgumentOutOfRangeException, which the catch
                // below logs.
                if (!this.comboAccounts.Items.Contains(reqValue))
                {
                    reqValue = this.comboAccounts.Items[0] as string;
                    this.comboAccounts.SelectedItem = reqValue;
                }
                else
                {
                    this.comboAccounts.SelectedItem = reqValue;
                }

                // The chosen value is written back so that the stored options match what the combo
                // shows.
                optionsObj.ICCOptionsObj.SelectedLegalEntity = reqValue;

                // if user is trading only for one legal entity
                // update textblockAccount
                if (optionsObj.ICCOptionsObj.LegalEntities.Count == 1)
                {
                    // With one entity the combo stays hidden, as UpdateLETradingControlsVisibility
                    // does, so the value is shown in the text block instead.
                    this.textBlockAccount.Text = reqValue;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(
                    MessageLogTypes.ERROR,
                    "Exception while Populating LegalEntities",
                    ex);
            }
            finally
            {
                this.supressLegalEntitySelectionChange = false;
            }
        }

        /// <summary>
        /// Event handler for Order suspend resume for two way order
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOrderSuspendResumeResponseReceived(object sender, SuspendResumeOrderAckEventArgs e)
        {
            //This is a single event so booth the dealer and Admin order Book can use this
            try
            {
                // A null acknowledgement is ignored. Otherwise both the monitoring views and the
                // order status view show the result, and any exception is logged rather than
                // rethrown.
                if (e == null)
                {
                    return;
                }
                this.monitoringViews.DisplayOrderSuspendResumeStatus(e);
                this.statusView.OrdersStatusView.DisplayOrderSuspendResumeStatus(e);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Error at DealingPageControl.OnOrderSuspendResumeResponseReceived", ex);
            }
        }

        /// <summary>
        /// Restores the tear off state of these panels
        /// </summary>
        public void RestorePanelsTearOffState()
        {
            // if tear-offs are not allowed, proceed with normal
            if (AppData.UserPermissionsObj.AllowDetachablePanels == false)
            {
                // finished restoring layout
                AppData.RestoringLayout = false;
                // RestoringLayout is cleared on this early return as well as after the restore
                // calls below, so restoration ends in both cases.
                return;
            }

            // Tear-off state is restored in this order: dealing views, then the status view, then
            // the monitoring views.
            this.dealingViewsController.RestoreTearOffState();
            this.statusView.RestoreTearOffState();
            this.monitoringViews.RestoreTearOffState();

            // finished restoring layout
            AppData.RestoringLayout = false;
        }

        /// <summary>
        /// Local time with a formatted UTC offset is shown only when local time is permitted,
        /// options are loaded and the chosen time zone is MyTime. Every other case shows UTC
        /// followed by " UTC". The format gives the abbreviated weekday, the day without a leading
        /// zero, the abbreviated month, a four-digit year and 24-hour time, with names taken from
        /// the current culture.
        /// </summary>
        private void UpdateTime()
        {
            string timeToDisplay;
            if (AppData.UserPermissionsObj.AllowLocalSystemTime &&
                userOptions != null && userOptions.FXIOptionsObj.ApplicationTimeZone == ApplicationTimeZones.MyTime)
                timeToDisplay = CommonUtils.GetCurrentDateTime().ToString("ddd, d MMM yyyy HH:mm:ss") +
                                FormatterBase.Instance.GetFormattedUTCOffset();
            else
                timeToDisplay = CommonUtils.GetCurrentDateTimeInUtc().ToString("ddd, d MMM yyyy HH:mm:ss") + " UTC";
            textBlockDateTime.Text = timeToDisplay;
        }

        #endregion
    }
}

/*
 * Handles the time-driven and user-driven changes to the dealing page: the weekly trading cutoff,
 * periodic upgrade checks, locking and unlocking the order-entry panels, logout, teardown and
 * restoring tabbed trading windows. A timer handler either forces a logout during the Friday
 * cutoff window or decides whether to start an upgrade check, stamping timeLastCheckedForUpgrade
 * to space checks out. Opening the settings panel locks trading when its width animation
 * completes, and closing it unlocks trading and repeats window resizes. buttonScreenLock's enabled
 * state is shared across these animations and is re-enabled by their completion handlers. Logout
 * runs as background-worker handlers: uploads, then the server logout, then Clear and either the
 * dl callback or application shutdown, depending on LogOutClicked.
 */
using System;
using System.Data;
using System.Linq;
using System.Media;
using System.Timers;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Windows.Media;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Spreadsheet;
using Telerik.Windows.Controls.Spreadsheet.Export;

using BrameVan.Portable.Utils;
using BrameVan.Portable.GridAPI;
using PrineLia.UI;
using PrineLia.GridAPI;
using BrameVan.Common.Data;
using BrameVan.Common.RefData;
using BrameVan.Common.GridAPI;
using BrameVan.Common.RFS;
using BrameVan.Common.OrderManagement;
using System.Windows.Media.Animation;
using PrineLia.UILib;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using PrineLia.GlobalData;


namespace PrineLia
{
    public partial class DealingPageControl : UserControl
    {
        /// <summary>
        /// Returns true only on a UTC Friday from 22:00:00 through 22:15:59, because minute 15
        /// still passes the &lt;= 15 test. For example, Friday 22:15:40 UTC returns true and
        /// 22:16:00 returns false. The Minute &gt;= 0 test always holds, so the hour and the upper
        /// minute bound decide the result.
        /// </summary>
        private bool HasTradingWeekEnded()
        {
            //Friday:  whan time is between 16:00 to 16:15 EST, then its Friday 22:00 to 22:15 UT. allow 1 minute buffer for logout
            DateTime GmtNow = DateTime.UtcNow;
            if (GmtNow.DayOfWeek == DayOfWeek.Friday && GmtNow.Hour == 22 && GmtNow.Minute >= 0 && GmtNow.Minute <= 15)
            {
                //currnt time is Friday 4:00 PM EST or Friday 22:00 UTC
                return true;
            }

            return false;
        }

        /// <summary>
        /// Elapsed handler for the upgrade timer. It can run off the UI thread, so all UI work is
        /// posted through the Dispatcher. On each tick it either forces the weekend logout or
        /// decides whether an upgrade check is due.
        /// </summary>
        private void OnUpgradeTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (HasTradingWeekEnded())
                {
                    // The early return below means no upgrade check is attempted on a tick that
                    // falls inside the cutoff window.
                    MessageLogger.Instance.LogMessage("Trading Week has ended. Logging off the client.");

                    // Let the lock trading come into place and the message be displayed
                    Action WindowActionDelegate = delegate()
                    {
                        // Setting LogOutClicked makes LogoutCompleted take the branch that resets
                        // the flag and calls dl, rather than the branch that shuts the application
                        // down.
                        LogOutClicked = true;
                        Logout();
                    };

                    // The task only posts the delegate to the UI thread and does not wait for it,
                    // so the timer callback returns at once.
                    Task TradingWeekendTask = new Task(() =>
                    {
                        this.Dispatcher.BeginInvoke(WindowActionDelegate);
                    });
                    TradingWeekendTask.Start();
                    return;
                }

                //Calculate time remaining before the daily upgrade check
                DateTime CurrDateTime = CommonUtils.GetCurrentDateTimeInUtc();
                // The parsed value carries the current date at 21:45:00. Only its hour, minute and
                // second are used, combined with the current UTC date.
                DateTime BackupTime = DateTime.ParseExact("09:45:00 PM", "hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture);
                DateTime NextBackup = new DateTime(CurrDateTime.Year, CurrDateTime.Month, CurrDateTime.Day, BackupTime.Hour, BackupTime.Minute, BackupTime.Second);

                // This is negative once 21:45 has passed, so the "< 5 minutes" test also holds for
                // the rest of that UTC day. For example, at 21:42 it is 3 minutes, and at 22:30 it
                // is -45 minutes.
                TimeSpan TimeLeftForBackup = NextBackup - CurrDateTime;
                TimeSpan TimeSinceLastTradeDateCheck = CurrDateTime - timeLastCheckedForUpgrade;

                // Near or after 21:45, checks may run every 30 minutes. For example, at 21:42 with
                // the last check at 21:00 (42 minutes ago), a check starts. With the last check at
                // 21:20 (22 minutes ago), it does not.
                if (TimeLeftForBackup.TotalMinutes < 5 && TimeSinceLastTradeDateCheck.TotalMinutes > 30)
                {
                    // The timestamp is set before the call, so later ticks measure from this
                    // attempt even if UpgradeAppAsync throws into the catch below.
                    timeLastCheckedForUpgrade = CommonUtils.GetCurrentDateTimeInUtc();
                    UpgradeAppAsync();
                }
                else if (TimeSinceLastTradeDateCheck.TotalMinutes >= 120)
                {
                    // Every two hours check for an upgrade
                    timeLastCheckedForUpgrade = CommonUtils.GetCurrentDateTimeInUtc();

                    UpgradeAppAsync();
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged rather than rethrown, so one bad tick does not stop later
                // ticks from being handled.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.OnUpgradeTimerElapsed ", exc);
            }
        }
        /// <summary>
        /// The lock toggle is disabled before the animation starts, so the user cannot change the
        /// lock state while the panel slides open.
        /// </summary>
        private void ShowSettingsPanel()
        {
            buttonScreenLock.IsEnabled = false;

            var DoubleAnimation = new DoubleAnimation(SETTINGS_PANEL_WIDTH, new Duration(new TimeSpan(0, 0, 0, 0, SETTINGS_PANEL_TOGGLE_DELAY)));
            // Trading is locked only when the width animation finishes, through
            // OnSettingsPanelOpened, not at the start of the slide.
            DoubleAnimation.Completed += new EventHandler(OnSettingsPanelOpened);

            settingsPanelContainer.BeginAnimation(FrameworkElement.WidthProperty, DoubleAnimation);
        }

        /// <summary>
        /// With EnableTrading false, the panel collapses but the lock button stays disabled and no
        /// completion handler is attached, so trading stays locked. With true, the button is
        /// re-enabled at once and trading is unlocked after the animation ends.
        /// </summary>
        private void HideSettingsPanel(bool EnableTrading)
        {
            var DoubleAnimation = new DoubleAnimation(0, new Duration(new TimeSpan(0, 0, 0, 0, SETTINGS_PANEL_TOGGLE_DELAY)));
            if (EnableTrading)
            {
                buttonScreenLock.IsEnabled = true;
                DoubleAnimation.Completed += new EventHandler(OnSettingsPanelClosed);
            }

            settingsPanelContainer.BeginAnimation(FrameworkElement.WidthProperty, DoubleAnimation);
        }

        private void OnSettingsPanelOpened(object sender, EventArgs e)
        {
            // DisableTrading does nothing unless the user option IsTradingEnabledByUser is set.
            DisableTrading();
        }

        private void OnSettingsPanelClosed(object sender, EventArgs e)
        {
            // Unlocking comes before the first resize, so the layout is measured with the panels
            // opening.
            EnableTrading();
            ResizeMainWindow();

            // Adding a few delayed calls, because sometimes we do not get the min height correctly
            // when trading is being re-enabled.
            Action resizeWindow = delegate()
            {
                ResizeMainWindow();
            };

            // Each task blocks a thread-pool thread for its delay and then posts ResizeMainWindow
            // to the UI thread. The resizes land roughly 100 ms, 200 ms and
            // SETTINGS_PANEL_TOGGLE_DELAY ms after the panel closes.
            Task DelayedWindowResizeTask = new Task(delegate()
            {
                Thread.Sleep(100);

                this.Dispatcher.BeginInvoke(resizeWindow);
            });
            DelayedWindowResizeTask.Start();

            Task AnotherDelayedWindowResizeTask = new Task(delegate()
            {
                Thread.Sleep(200);

                this.Dispatcher.BeginInvoke(resizeWindow);
            });
            AnotherDelayedWindowResizeTask.Start();

            Task WindowResizeAfterAnimationTask = new Task(delegate()
            {
                Thread.Sleep(SETTINGS_PANEL_TOGGLE_DELAY);

                this.Dispatcher.BeginInvoke(resizeWindow);
            });
            WindowResizeAfterAnimationTask.Start();

            // Options are saved on a background task that runs alongside the delayed resizes;
            // nothing waits for it to finish.
            Task OptionsSaveTask = new Task(delegate()
            {
                Options.Save();
            });

            OptionsSaveTask.Start();
        }
        #region Methods

        /// <summary>
        /// Public entry point that clears the lock toggle and animates the cover panes away. It
        /// returns without any change when IsTradingEnabledByUser is false.
        /// </summary>
        public void EnableTrading()
        {
            Options options = AppData.OptionsObj as Options;

            // Don't do anything if the user has not checked the 'allow me to manually lock the 
            // order entry screen' check box. 
            if (!options.FXIOptionsObj.IsTradingEnabledByUser)
                return;

            // The toggle is unchecked before the unlock so that the button state matches the
            // panels.
            buttonScreenLock.IsChecked = false;
            UnlockDealingPanels(true);
        }

        /// <summary>
        /// Mirror of EnableTrading: it checks the toggle and animates the cover panes closed, under
        /// the same IsTradingEnabledByUser guard.
        /// </summary>
        public void DisableTrading()
        {
            // Don't do anything if the user has not checked the 'allow me to manually lock the 
            // order entry screen' check box. 
            Options options = AppData.OptionsObj as Options;
            if (!options.FXIOptionsObj.IsTradingEnabledByUser)
                return;

            buttonScreenLock.IsChecked = true;
            LockDealingPanels(true);
        }

        /// <summary>
        /// Covers the dealing area with two panes. Without animation, any running width animation
        /// is removed, which releases its held value. Each pane is then set to Auto (NaN) width
        /// with Stretch alignment, so both fill the grid at once and keep filling it on later
        /// resizes.
        /// </summary>
        private void LockDealingPanels(bool Animate)
        {
            if (!Animate)
            {
                leftLockPane.BeginAnimation(FrameworkElement.WidthProperty, null);
                rightLockPane.BeginAnimation(FrameworkElement.WidthProperty, null);
                leftLockPane.Width = rightLockPane.Width = double.NaN;
                leftLockPane.HorizontalAlignment = HorizontalAlignment.Stretch;
                rightLockPane.HorizontalAlignment = HorizontalAlignment.Stretch;
                TearOffHelper.LockPanels();
                return;
            }

            // The button is re-enabled by the lock completion handlers, and only when the settings
            // panel is closed.
            buttonScreenLock.IsEnabled = false;

            // Each pane grows to half the grid's current width. For example, with lockGrid 1200 px
            // wide, each pane animates to 600 px. The completion handlers later switch the panes
            // to Auto width so they track resizes.
            var LeftLockAnimation = new DoubleAnimation(lockGrid.ActualWidth / 2, new Duration(new TimeSpan(0, 0, 0, 0, TRADING_STATE_TOGGLE_DELAY)));
            LeftLockAnimation.Completed += new EventHandler(OnLockLeftAnimationCompleted);

            var RightLockAnimation = new DoubleAnimation(lockGrid.ActualWidth / 2, new Duration(new TimeSpan(0, 0, 0, 0, TRADING_STATE_TOGGLE_DELAY)));
            RightLockAnimation.Completed += new EventHandler(OnLockRightAnimationCompleted);

            leftLockPane.BeginAnimation(FrameworkElement.WidthProperty, LeftLockAnimation);
            rightLockPane.BeginAnimation(FrameworkElement.WidthProperty, RightLockAnimation);
            // Tear-off panels are locked as soon as the animation starts, not when it finishes.
            TearOffHelper.LockPanels();
        }

        private void UnlockDealingPanels(bool Animate)
        {
            // Anchoring the panes to the left and right edges makes them shrink toward the sides
            // as their width drops to 0.
            leftLockPane.HorizontalAlignment = HorizontalAlignment.Left;
            rightLockPane.HorizontalAlignment = HorizontalAlignment.Right;

            if (!Animate)
            {
                // A local value of 0 has no effect if a lock animation is still holding a value.
                // LockDealingPanels clears that held value only when it runs without animation or
                // when its completion handlers fire.
                leftLockPane.Width = rightLockPane.Width = 0;
                TearOffHelper.UnlockPanels();
                return;
            }

            buttonScreenLock.IsEnabled = false;
            // An explicit half width gives the unlock animation a numeric starting value, since an
            // Auto (NaN) width left by the lock state has none to animate from.
            leftLockPane.Width = rightLockPane.Width = lockGrid.ActualWidth / 2;

            var LeftUnlockAnimation = new DoubleAnimation(0, new Duration(new TimeSpan(0, 0, 0, 0, TRADING_STATE_TOGGLE_DELAY)));
            LeftUnlockAnimation.Completed += new EventHandler(OnUnlockLeftAnimationCompleted);

            var RightUnlockAnimation = new DoubleAnimation(0, new Duration(new TimeSpan(0, 0, 0, 0, TRADING_STATE_TOGGLE_DELAY)));
            RightUnlockAnimation.Completed += new EventHandler(OnUnlockRightAnimationCompleted);

            // These animations keep holding their end value of 0 after completion, because the
            // unlock handlers below only re-enable the button.
            leftLockPane.BeginAnimation(FrameworkElement.WidthProperty, LeftUnlockAnimation);
            rightLockPane.BeginAnimation(FrameworkElement.WidthProperty, RightUnlockAnimation);
            TearOffHelper.UnlockPanels();
        }

        #endregion Methods

        #region Event Handlers

        /// <summary>
        /// Removing the animation drops its held width so the local NaN and Stretch values take
        /// effect. This lets the pane follow later grid resizes instead of staying at the width
        /// captured when locking began.
        /// </summary>
        private void OnLockLeftAnimationCompleted(object sender, EventArgs e)
        {
            leftLockPane.BeginAnimation(FrameworkElement.WidthProperty, null);
            leftLockPane.Width = double.NaN;
            leftLockPane.HorizontalAlignment = HorizontalAlignment.Stretch;

            // While the settings panel is open (non-zero width), the lock button stays disabled.
            if (settingsPanelContainer.Width == 0)
                buttonScreenLock.IsEnabled = true;
        }

        private void OnLockRightAnimationCompleted(object sender, EventArgs e)
        {
            rightLockPane.BeginAnimation(FrameworkElement.WidthProperty, null);
            rightLockPane.Width = double.NaN;
            rightLockPane.HorizontalAlignment = HorizontalAlignment.Stretch;

            if (settingsPanelContainer.Width == 0)
                buttonScreenLock.IsEnabled = true;
        }

        /// <summary>
        /// Unlock completions re-enable the button without checking the settings panel. Each of the
        /// two handlers does this on its own.
        /// </summary>
        private void OnUnlockLeftAnimationCompleted(object sender, EventArgs e)
        {
            buttonScreenLock.IsEnabled = true;
        }

        private void OnUnlockRightAnimationCompleted(object sender, EventArgs e)
        {
            buttonScreenLock.IsEnabled = true;
        }

        #endregion Event Handlers


        /// <summary>
        /// Does nothing until the layout manager exists. The order-entry size is updated before the
        /// layout pass, and the market maker control gets pixel sizes taken from the grid column
        /// and row lengths.
        /// </summary>
        public void ResizeMainWindow()
        {
            if (dealingPageLayoutManager == null)
                return;

            UpdateOrderEntryPanelSize();
            dealingPageLayoutManager.UpdateLayout();

            // Resize the market maker control.
            if (marketMakerControl != null)
                marketMakerControl.ResizeLayout(fxBoardFullBookColumn.Width.Value, fxBoardRow.Height.Value);
        }

        /// <summary>
        /// BackgroundWorker DoWork handler, so it runs off the UI thread. It waits 1 second by
        /// timing out on an event that is never signalled. It then uploads config and log files in
        /// parallel and logs out of the grid API only after both uploads finish.
        /// </summary>
        private void LogoutAsync(object sender, DoWorkEventArgs e)
        {
            try
            {
                AutoResetEvent ThreadSuspender = new AutoResetEvent(false);

                //Pause the thread for 1 second before uploading
                ThreadSuspender.WaitOne(1000);

                Task ConfigUploadTask = new Task(() =>
                    {
                        GlobalData.FileUploader.UploadConfigFiles(false);
                    });

                    Task LogUploadTask = new Task(() =>
                    {
                        GlobalData.FileUploader.UploadLogFiles(false, LogUploadTriggers.LOGGED_OFF);
                    });

                List<Task> listUploadTasks = new List<Task>();
                listUploadTasks.Add(ConfigUploadTask);
                listUploadTasks.Add(LogUploadTask);

                ConfigUploadTask.Start();
                LogUploadTask.Start();

                // If either upload throws, WaitAll throws an AggregateException, gridAPI.Logout is
                // skipped, and the empty catch swallows the exception.
                Task.WaitAll(listUploadTasks.ToArray());

                // Logout
                gridAPI.Logout();
            }
            catch { }
        }

        /// <summary>
        /// Worker completion handler. It clears page state first. If LogOutClicked is set, it
        /// resets the flag and reports through dl whether the main window is visible; otherwise it
        /// shuts down the application.
        /// </summary>
        private void LogoutCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Clear();

                if (LogOutClicked)
                {
                    LogOutClicked = false;
                    if (dl != null)
                    {
                        dl(this, (Application.Current.MainWindow.Visibility == Visibility.Visible));
                    }
                }
                else
                {
                    Application.Current.Shutdown();
                }
            }
            catch { }
        }

        /// <summary>
        /// Stores the handlers as fields so that cross-thread calls such as
        /// ProcessSessionDisconnected can re-post themselves through the Dispatcher with the same
        /// delegate.
        /// </summary>
        private void InitializeDelegates()
        {
            openOrdersCountChangEventHandler = new OpenOrdersCountChangeEventHandler(OnOpenOrdersCountChanged);
            sessionDisconnectionEventHandler = new SessionDisconnectionEventHandler(ProcessSessionDisconnected);
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it re-posts itself and returns, so the
        /// text block is only touched on the UI thread.
        /// </summary>
        private void SetTradeDate()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new UpdateControlEventHandler(SetTradeDate), null);
                return;
            }

            textBlockTradeDate.Text = FormatterBase.Instance.GetFormattedDate(AppData.TradeDate);
        }

        private void SetCurrentTime()
        {
            textBlockDateTime.Text = FormatterBase.Instance.GetFormattedDateTime(DateTime.UtcNow) + " UTC";
        }

        /// <summary>
        /// Tears down timers, event subscriptions and child resources. Off the UI thread it
        /// re-posts itself and returns. The outer catch swallows any failure, and a throw anywhere
        /// skips every later teardown step.
        /// </summary>
        public void ReleaseResources()
        {
            try
            {
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(new System.Action(ReleaseResources));
                    return;
                }

                if (appTimer != null)
                {
                    try
                    {
                        // Changing both due time and period to Infinite stops further callbacks
                        // before Dispose.
                        appTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        appTimer.Dispose();
                    }
                    catch { }
                }

                #region Control Events
                
                // Removing a newly created delegate works because delegate equality compares the
                // target and method, not the instance.
                this.Loaded -= new System.Windows.RoutedEventHandler(OnDealingPageControlLoaded);
                resizeTimer.Tick -= OnResizeTimerTick;

                this.SizeChanged -= new SizeChangedEventHandler(OnMainWindowSizeChanged);
                buttonSettings.Click -= new System.Windows.RoutedEventHandler(OnSettingsPageClicked);
                ThemeHelper.ThemeChanged -= OnThemeChanged;

                buttonScreenLock.Click -= new System.Windows.RoutedEventHandler(OnScreenLockToggled);
                buttonLogout.Click -= new System.Windows.RoutedEventHandler(OnLogoutClick);
                buttonHelp.Click -= new System.Windows.RoutedEventHandler(OnHelpButtonClick);
                buttonOffAllOrg.ClickEx -= new System.EventHandler(OnOffAllOrgButtonClicked);

                comboTestMode.SelectedIndexChanged -= new System.EventHandler(OnTestModeComboSelectedIndexChanged);
                comboTestMode.ItemNotFoundInList -= OnComboTestModeItemNotFoundInList;

                comboAccounts.SelectedIndexChanged -= new System.EventHandler(OnAccountComboSelectedIndexChanged);
                comboAccounts.ItemNotFoundInList -= OnComboAccountItemNotFoundInList;

                #endregion Control Events

                settingsPageControl.SettingsApplied -= OnSettingsApplied;
                settingsPageControl.SettingsCancelled -= OnSettingsCancelled;
                settingsPageControl.ReleaseResources();

                // Child views are released before their events are detached. The view objects may
                // be absent, so each is null-checked.
                if (statusView.OrdersStatusView != null)
                {
                    statusView.OrdersStatusView.ReleaseResources();
                    statusView.OrdersStatusView.CancelOrderRequested -= OnCancelOrderRequested;
                    statusView.OrdersStatusView.OrderFillAtMarketRequested -= OnOrderFillAtMarketRequested;
                    statusView.OrdersStatusView.OffAllButtonClick -= OnOrderStatusOffAllButtonClick;
                    statusView.OrdersStatusView.OrderSuspendResumeRequested -= OnOrderSuspendResumeRequested;
                    statusView.OrdersStatusView.OrdersSuspendResumeRequested -= OnOrdersSuspendResumeRequested;
                }

                if (statusView.ManualRFQStatusViewObj != null)
                {
                    statusView.ManualRFQStatusViewObj.ReleaseResources();
                }

                orderEntryView.TearOffButtonClicked -= OnOrderEntryViewTearOffButtonClicked;

                MainWindowHelper.ModelObjectsLoaded -= OnModelObjectsLoaded;
                AppIdleDetector.Instance.LockTradingPanelOnTimeout -= OnLockTradingPanelOnTimeout;
                RapidHitProtector.Instance.Dispose();

                // The grid API subscriptions are removed only if the API object was created.
                if (gridAPI != null)
                {
                    gridAPI.SessionDisconnected -= OnSessionDisconnected;
                    gridAPI.PrimaryServerDisconnected -= OnPrimaryServerDisconnected;
                    gridAPI.SecondaryServerDisconnected -= OnSecondaryServerDisconnected;
                    gridAPI.MarketMakerSessionDisconnected -= OnMarketMakerSessionDisconnected;
                    gridAPI.TradeDateChanged -= new TradeDateUpdateEventHandler(OnTradeDateChanged);
                    gridAPI.BroadcastAlertMessageReceived -= OnBroadcastAlertMessageReceived;
                    gridAPI.LogUploadRequested -= OnLogUploadRequested;
                    gridAPI.OrderExecutionChanged -= OnOrderExecutionChanged;
                }

                if (AppData.ConfigFilesDownloaded != null)
                    AppData.ConfigFilesDownloaded.Clear();

                if (monitoringViews != null)
                {
                    monitoringViews.CancelOrderRequested -= OnCancelOrderRequested;
                    monitoringViews.ReleaseResources();
                    monitoringViews.TearOffButtonClicked -= OnMonitoringViewsTearOffButtonClicked;
                    monitoringViews.OrderFillAtMarketRequested -= OnOrderFillAtMarketRequested;
                    monitoringViews.OrderSuspendResumeRequested -= OnOrderSuspendResumeRequested;
                }

                OrderBook.ESPOrderBookInstance.OpenOrdersCountChanged -= OnOpenOrdersCountChanged;

                // CDOrderBookManager may be absent, so it is unhooked separately before the whole
                // order book manager is cleared.
                if (orderBookManager != null)
                {
                    orderBookManager.TraderOrderBookManager.ActiveOrderQueryCompleted -= OnActiveOrderQueryCompleted;
                    orderBookManager.TraderOrderBookManager.OrderSuspendResumeResponseReceived -= OnOrderSuspendResumeResponseReceived;
                    if (orderBookManager.CDOrderBookManager != null)
                    {
                        orderBookManager.CDOrderBookManager.OrderSuspendResumeResponseReceived -= OnOrderSuspendResumeResponseReceived;
                    }

                    orderBookManager.Clear();
                }

                RFSRequestManager.Instance.ReleaseResources();

                MarketSnapshotDataStore.GetInstance().ReleaseResources();

                dealingViewsController.ReleaseResources();
                OrderBook.ESPOrderBookInstance.Clear();

                AppIdleDetector.Instance.ReleaseResource();

                if (AlertNotificationController.Instance != null)
                {
                    AlertNotificationController.Instance.OrderFillAtMarketRequested -= OnOrderFillAtMarketRequested;
                    AlertNotificationController.Instance.PrintTradeTicket -= OnPrintTradeTicketRequested;
                    AlertNotificationController.Instance.ShowTradeTicket -= OnShowTradeTicketRequested;
                }
                AlertNotificationController.Instance.ReleaseResources();

                if (marketMakerControl != null)
                {
                    marketMakerControl.ReleaseResources();
                }

                // The upgrade timer is disabled before disposal and then nulled, so a later call
                // to this method skips this block.
                if (upgradeTimer != null)
                {
                    upgradeTimer.Enabled = false;
                    upgradeTimer.Dispose();
                    upgradeTimer = null;
                }

                // The help window is released and then closed when one was created.
                if (fxiHelpWindow != null)
                {
                    fxiHelpWindow.ReleaseResources();
                    fxiHelpWindow.Close();
                }

                ESPTradingWindowFactory.ReleaseResources();

                if (this.accountDetails != null)
                {
                    this.accountDetails.ReleaseResources();
                }

                // The chief dealer controller is released only for chief dealer users.
                if (AppData.IsChiefDealerUser)
                {
                    ChiefDealerMessageController.Instance.ReleaseResources();
                }


                if (mrfqManager != null)
                {
                    mrfqManager.ReleaseResources();
                }
            }
            catch { }
        }
        /// <summary>
        /// Off the UI thread it re-posts through the stored delegate and returns. On the UI thread,
        /// ShowDialog blocks until the alert is dismissed, so HandleForcedLogout runs only after
        /// the user acknowledges the message.
        /// </summary>
        private void ProcessSessionDisconnected(string ErrorResourceKey)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(sessionDisconnectionEventHandler, ErrorResourceKey);
                return;
            }

            try
            {
                string MessageHeader = ApplicationInfo.ApplicatiionTitle; ;
                // The resource key is turned into display text, which is logged before the alert
                // is shown.
                string MessageText = MessageDisplayUtils.Instance.GetDisplayText(ErrorResourceKey, ApplicationInfo.ApplicatiionTitle);

                MessageLogger.Instance.LogMessage(MessageText);

                var AlertWindow = new FXIAlertWindow(MessageHeader, MessageText, AlertImages.AuthorizationError);
                AlertWindow.Owner = Application.Current.MainWindow;
                AlertWindow.IsTopmost = true;
                AlertWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                AlertWindow.ShowDialog();

                HandleForcedLogout();
            }
            catch (Exception Exc)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.ProcessSessionDisconnected", Exc);
            }
        }

        /// <summary>
        /// Tab IDs take the "Tab-" prefix followed by a value from
        /// CommonUtils.CreateUniqueViewIdentifier.
        /// </summary>
        private string GetNewTabId()
        {
            return "Tab-" + CommonUtils.CreateUniqueViewIdentifier();
        }

        /// <summary>
        /// Sets AppData.RestoringLayout and does not reset it here. When tabbed trading windows are
        /// allowed, it renames the default tab, creates one tab per saved layout and selects the
        /// saved tab. In all cases it then restores the controller layout and applies the
        /// advanced-trading state.
        /// </summary>
        private void RestoreLayout()
        {
            AppData.RestoringLayout = true;

            if (AppData.UserPermissionsObj.AllowTabbedTradingWindows)
            {
                // Update the default display name
                foreach (TabItem DealingPageTab in dealingPageTab.Items.Cast<TabItem>())
                {
                    // Only the first tab whose header equals the default name is updated, because
                    // the loop breaks after it. The header falls back to the default name when the
                    // saved name is empty.
                    if (DealingPageTab.Header.ToString() == DEFAULT_DEALING_TAB_NAME)
                    {
                        DealingPageTab.Header = !string.IsNullOrEmpty(AppData.Layout.DealingViews.FXTradingWindowContainerLayoutObj.Name) ? AppData.Layout.DealingViews.FXTradingWindowContainerLayoutObj.Name.Trim() : DEFAULT_DEALING_TAB_NAME;

                        FXTradingWindowContainer FXTradingWindow = DealingPageTab.Content as FXTradingWindowContainer;
                        FXTradingWindow.Header = DealingPageTab.Header as string;

                        // Ensure that the ID layout value of the TradingWindowContainer
                        // is valid
                        if (String.IsNullOrEmpty(AppData.Layout.DealingViews.FXTradingWindowContainerLayoutObj.Id))
                        {
                            // The generated ID is written back into the layout object, so the tab
                            // keeps this ID wherever the layout is used afterwards.
                            AppData.Layout.DealingViews.FXTradingWindowContainerLayoutObj.Id = GetNewTabId();
                        }
                        FXTradingWindow.Id = AppData.Layout.DealingViews.FXTradingWindowContainerLayoutObj.Id;

                        break;
                    }
                }

                // Create the tradingwindows for the additional tabs
                foreach (FXTradingWindowContainerLayout FXTradingWindowLayout in AppData.Layout.DealingViews.FXTradingWindowContainerTabCollection)
                {
                    // Null entries in the saved tab collection are skipped without creating a tab.
                    if (FXTradingWindowLayout != null)
                    {
                        // An empty or missing saved name is passed on as an empty string to
                        // CreateDealingPageTab.
                        string sDisplayName = !string.IsNullOrEmpty(FXTradingWindowLayout.Name) ? FXTradingWindowLayout.Name.Trim() : String.Empty;
                        TabItem NewDealingPageTab = CreateDealingPageTab(sDisplayName);

                        FXTradingWindowContainer NewFXTradingVindow = new FXTradingWindowContainer();

                        // Ensure that the ID layout value of the TradingWindowContainer
                        // is valid
                        if (String.IsNullOrEmpty(FXTradingWindowLayout.Id))
                        {
                            // As for the default tab, a missing ID is generated and stored in the
                            // layout entry before the window takes it.
                            FXTradingWindowLayout.Id = GetNewTabId();
                        }
                        NewFXTradingVindow.Header = NewDealingPageTab.Header as string;
                        NewFXTradingVindow.Id = FXTradingWindowLayout.Id;
                        dealingViewsController.AddTradingWindow(NewFXTradingVindow, false);


                        // Dequeue the rfs panel link color queue to assign the next available (valid) link color.
                        // Assign the default link color if the queue has no item left, which should not happen.
                        SolidColorBrush LinkColor = Application.Current.Resources["FXIRFSPanelLinkColor1"] as SolidColorBrush;
                        // The queue loses one color for each restored tab. Once it is empty, each
                        // later tab gets the FXIRFSPanelLinkColor1 resource.
                        if (rfsPanelLinkColorQueue.Count > 0)
                        {
                            LinkColor = rfsPanelLinkColorQueue.Dequeue();
                        }

                        RFSPanelLinkController rfsPanelLinkController = new RFSPanelLinkController() { LinkColor = LinkColor};
                        NewFXTradingVindow.SetRFSPanelLinkController(rfsPanelLinkController);

                        NewDealingPageTab.Content = NewFXTradingVindow;
                    }
                }

                // Save the TabItem that we need to restore to after restoring all the TabItems
                TabItem tabItemToRestoreTo = null;

                {//Put this code inside a block, so that it removes all these stuff from the stack.
                    if (!String.IsNullOrEmpty(AppData.Layout.DealingViews.SelectedTab))
                    {
                        IEnumerable<TabItem> DealingPageTabs = dealingPageTab.Items.Cast<TabItem>();
                        foreach (TabItem DealingPageTab in DealingPageTabs)
                        {
                            if (DealingPageTab.Header != null)
                            {
                                string currentTabHeader = DealingPageTab.Header as string;
                                string currentTabType = DealingPageTab.Tag as string;
                                // The match uses the trimmed saved name against the exact header.
                                // Tabs whose Tag equals NEW_TAB_TAG are skipped even when their
                                // header matches.
                                if (currentTabHeader == AppData.Layout.DealingViews.SelectedTab.Trim() && currentTabType != NEW_TAB_TAG)
                                {
                                    tabItemToRestoreTo = DealingPageTab;
                                    break;
                                }
                            }
                        }
                    }

                    // The handler is attached before the selection is set, so it receives the
                    // change that the restored selection causes.
                    dealingPageTab.SelectionChanged += OnDealingPageTabSelectionChanged;
                    // Select the saved tab
                    if (tabItemToRestoreTo != null)
                    {
                        dealingPageTab.SelectedItem = tabItemToRestoreTo;
                    }
                    else
                    {
                        // With no saved tab, or no match for it, the first tab is selected.
                        dealingPageTab.SelectedIndex = 0;
                    }
                    EnableAddNewDealingPageTab();
                    UpdateDealingPageTabCloseButtonState();
                }
            }

            // This runs whether or not tabbed windows are allowed, so the controller restores its
            // own layout in both cases.
            dealingViewsController.RestoreLayout();
            dealingViewsController.EnablAdvancedTrading(IsAdvancedTradingOn());
        }
    }
}

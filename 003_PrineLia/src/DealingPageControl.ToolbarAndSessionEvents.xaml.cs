namespace PrineLia
{
    #region Using Directives

    using BrameVan.Common.OrderManagement;
    using BrameVan.Portable.Utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;
    using PrineLia.GlobalData;
    using Telerik.Windows.Controls;
    using PrineLia.UI;
    using PrineLia.UILib;
    using Telerik.Windows.Controls.GridView;
    using BrameVan.Common.RefData;
    using BrameVan.Common.Utils;
    using BrameVan.Common.GridAPI;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Finance;

    #endregion

    /// <summary>
    /// Interaction logic for DealingPageControl.xaml
    /// </summary>
    public partial class DealingPageControl : UserControl
    {
        #region Event Handlers

        /// <summary>
        /// Event handler for main work space tab selection
        /// </summary>
        /// <param name="sender">Dealing page control/></param>
        /// <param name="e">Selection changed event arguments</param>
        private void OnMainWorkSpaceTabSelectionChanged(object sender, RadSelectionChangedEventArgs e)
        {
            // Only tabs whose Tag matches a known workspace ID change the buttons; a missing
            // selection or Tag leaves the toolbar as it was.
            RadTabItem selectedTab = this.mainWorkspaceTab.SelectedItem as RadTabItem;
            if (selectedTab == null || selectedTab.Tag == null)
            {
                return;
            }

            // Any tab Tag other than the two workspace IDs falls through the switch and leaves the
            // settings button enabled.
            bool isSettingsButtonDisabled = false;
            switch (selectedTab.Tag.ToString())
            {
                case DEALING_WORKSPACE_TAB_ID:
                    {
                        this.buttonAdminReConnect.Visibility = Visibility.Collapsed;
                        break;
                    }
                case ADMIN_WORKSPACE_TAB_ID:
                    {
                        this.buttonAdminReConnect.Visibility = Visibility.Visible;
                        // The settings panel stays unavailable while the admin workspace is shown.
                        isSettingsButtonDisabled = true;
                        break;
                    }
            }

            this.buttonSettings.IsEnabled = !isSettingsButtonDisabled;

            Action performLayoutUpdate = () =>
            {
                this.dealingPageLayoutManager.UpdateLayout();
            };

            // The layout is refreshed twice: once after TRADING_STATE_TOGGLE_DELAY and once after
            // 100 ms. Each pass waits on a pool thread and then marshals UpdateLayout back to the
            // UI thread, because the layout manager must not be touched off the dispatcher.
            new Task(() =>
            {
                Thread.Sleep(TRADING_STATE_TOGGLE_DELAY);
                this.Dispatcher.BeginInvoke(performLayoutUpdate);
            }).Start();

            new Task(() =>
            {
                Thread.Sleep(100);
                this.Dispatcher.BeginInvoke(performLayoutUpdate);
            }).Start();
        }

        /// <summary>
        /// Handles the Settings button click event
        /// </summary>
        /// <param name="sender">The object clicked</param>
        /// <param name="e">The event arguments</param>
        private void OnSettingsPageClicked(object sender, RoutedEventArgs e)
        {
            // A zero width marks the settings panel as hidden, so this click opens it. Any other
            // width means the panel is showing, and this click applies the changes.
            if (this.settingsPanelContainer.Width == 0)
            {
                try
                {
                    // The options are filled before the panel is shown, so it never appears with
                    // stale values.
                    this.settingsPageControl.PopulateOptions();
                    this.ShowSettingsPanel();
                }
                catch (Exception exception)
                {
                    // A failure while loading is logged and swallowed, and the panel stays hidden.
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception while loading Settings at DealingPageControl:OnSettingsPageClicked", exception);
                }
            }
            else
            {
                try
                {
                    // The panel stays open when ApplyChanges returns false. The formatter refresh
                    // and ApplySettings then do not run, so the screen keeps its current
                    // formatting.
                    if (this.settingsPageControl.ApplyChanges())
                    {
                        this.HideSettingsPanel(true);
                        // The formatter is refreshed before ApplySettings, so views redrawn by
                        // ApplySettings pick up the new number formats and thousand-separator
                        // flag.
                        FormatterBase.Instance.UpdateFormattingInfo();
                        FormatterBase.Instance.UpdateUseThousandSeparatorFlag();
                        this.ApplySettings();
                    }
                }
                catch (Exception exception)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception while saving Settings at DealingPageControl:OnSettingsPageClicked", exception);
                }
            }
        }

        /// <summary>
        /// Handles the settings panel double click event
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event data</param>
        private void OnSettingsPageMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the double click handled keeps it from bubbling to parent elements behind
            // the settings panel.
            e.Handled = true;
        }

        /// <summary>
        /// Handles the Volatile Market button click
        /// </summary>
        /// <param name="sender">The object clicked</param>
        /// <param name="e">The event arguments</param>
        private void OnVolatileMarketClicked(object sender, RoutedEventArgs e)
        {
            // This assumes AppData.OptionsObj is an Options instance. Any other type makes the
            // cast yield null and this line throws.
            FXIOptions fxiOption = (AppData.OptionsObj as Options).FXIOptionsObj;

            // IsChecked.Value throws if the toggle is ever in the indeterminate (null) state.
            bool currentUserSelection = this.btnToggleVolatileMarket.IsChecked.Value;
            // The global flag and the persisted option are set together, so both stay in step
            // before open tear-off windows are told to apply the change.
            AppData.IsFastMarketEnabled = currentUserSelection;
            fxiOption.FastMarketMultiplierOn = currentUserSelection;
            PrineLia.UI.TearOffHelper.ApplyVolatileMarket();
        }

        /// <summary>
        /// Handles Advance Trading button state changed
        /// </summary>
        /// <param name="sender">The object clicked</param>
        /// <param name="e">The event arguments</param>
        private void OnAdvancedTradingClicked(object sender, RoutedEventArgs e)
        {
            if (this.buttonToggleAdvancedTrading.IsChecked.Value)
            {
                AppData.IsAdvanceTradingEnabled = true;
                // The global flag is set before the controller is told, so anything it calls sees
                // the new state.
                this.dealingViewsController.EnablAdvancedTrading(true);
            }
            else
            {
                AppData.IsAdvanceTradingEnabled = false;
                this.dealingViewsController.EnablAdvancedTrading(false);
            }
        }

        /// <summary>
        /// Handles the compact view button click
        /// </summary>
        /// <param name="sender">The object clicked</param>
        /// <param name="e">The event arguments</param>
        public void OnCompactViewClicked(object sender, RoutedEventArgs e)
        {
            // Determine and update layout type
            bool didLayoutTypeChange = this.UpdateLayoutType();

            // Do not perform any action when the layout type is not updated
            if (!didLayoutTypeChange)
            {
                return;
            }

            // The layout type may already have changed above, but nothing is applied without a
            // layout manager.
            if (this.dealingPageLayoutManager == null)
            {
                return;
            }

            // Update element layouts
            this.dealingPageLayoutManager.UpdateWindowMinSize();

            // Update window size limits
            this.UpdateWindowSizeLimits();

            // Update trading window layout with default origin attachments
            this.UpdateTradingWindowLayout(e.RoutedEvent == ButtonBase.ClickEvent);

            // Fire Resize Dealing Panels Event since the layout type is updated
            if (this.dj != null)
            {
                // The event is raised only after the min sizes and trading window layout have been
                // updated, so handlers resize the dealing panels against the new limits.
                this.dj(this, new EventArgs());
            }
        }

        /// <summary>
        /// Handles the event raised when the user clicks on the Cancel button of the Settings panel
        /// </summary>
        /// <param name="sender">The object that raised the event</param>
        /// <param name="e">The event information</param>
        private void OnSettingsCancelled(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles the event raised when the user clicks on the Apply button of the Settings panel
        /// </summary>
        /// <param name="sender">The object that raised the event</param>
        /// <param name="e">The event information</param>
        private void OnSettingsApplied(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles the event raised when the user toggles the Scree lock button on the dealing page
        /// </summary>
        /// <param name="sender">The object that raised the event</param>
        /// <param name="e">The event information</param>
        private void OnScreenLockToggled(object sender, RoutedEventArgs e)
        {
            bool? isScreenLock = this.buttonScreenLock.IsChecked;
            // Only an explicit true locks the panels. False and the indeterminate null state both
            // unlock them.
            if (isScreenLock.GetValueOrDefault() && isScreenLock.HasValue)
            {
                this.LockDealingPanels(true);
            }
            else
            {
                this.UnlockDealingPanels(true);
            }

            // Update dealing page trading enabled state in Options file
            this.UpdateTradingEnabledInOptions();
        }

        /// <summary>
        /// Updates dealing page trading enabled state in Options
        /// </summary>
        private void UpdateTradingEnabledInOptions()
        {
            Options optionsObj = AppData.OptionsObj as Options;
            optionsObj.FXIOptionsObj.IsTradingEnabledByUser = this.IsTradingEnabled();
        }

        /// <summary>
        /// Handles the Toggle Risk button click
        /// </summary>
        /// <param name="sender">The object clicked</param>
        /// <param name="e">The event arguments</param>
        private void OnRiskToggleButtonClick(object sender, RoutedEventArgs e)
        {
            if (null != this.marketMakerControl)
            {
                // Checked turns risk mode on and unchecked turns it off. Nothing happens when no
                // market maker control exists.
                if (!this.buttonToggleRisk.IsChecked.Value)
                {
                    this.marketMakerControl.TurnOffRiskMode();
                }
                else
                {
                    this.marketMakerControl.TurnOnRiskMode();
                }
            }
        }

        /// <summary>
        /// Handles the event raised when the window is resized
        /// </summary>
        /// <param name="sender">The object that raised the event</param>
        /// <param name="e">The event information</param>
        private void OnMainWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Stop then Start restarts the timer on every size change. This debounces a
            // drag-resize into a single ResizeMainWindow call once the events pause for one timer
            // interval.
            this.resizeTimer.Stop();
            this.resizeTimer.Start();
        }

        /// <summary>
        /// Handles the event raised on timer resize event
        /// </summary>
        /// <param name="sender">The object that raised the event</param>
        /// <param name="e">The event information</param>
        private void OnResizeTimerTick(object sender, EventArgs e)
        {
            // The timer is stopped first so it fires only once per burst of resizes.
            this.resizeTimer.Stop();
            this.ResizeMainWindow();
        }
        #endregion

        #region Private Events
        /// <summary>
        /// Handles the Logout button click
        /// </summary>
        /// <param name="sender">The object clicked</param>
        /// <param name="e">The event arguments</param>
        private void OnLogoutClick(object sender, RoutedEventArgs e)
        {
            MessageLogger.Instance.LogMessage("Logout button clicked.");

            // Logging out goes through the exit confirmation; the actual logout continues in
            // OnLogoutAlertWindowClosed.
            this.HasUserConfirmedToExit(this.OnLogoutAlertWindowClosed);
        }

        /// <summary>
        /// Handles the Password Maintenance button click
        /// </summary>
        /// <param name="sender">The object clicked</param>
        /// <param name="e">The event arguments</param>
        private void OnPwdMaintenanceClick(object sender, RoutedEventArgs e)
        {
            string titleText = MessageDisplayUtils.Instance.GetDisplayText("ID_PWDMAINT_TITLE");
            // A fallback title is used when the display text lookup gives nothing usable.
            if (String.IsNullOrWhiteSpace(titleText))
            {
                titleText = "Password Maintenance";
            }

            //Create and display the Pwd maintenance control
            RadWindow radWindow = new RadWindow();
            radWindow.Header = titleText;
            radWindow.HideMinimizeButton = true;
            radWindow.ResizeMode = ResizeMode.NoResize;
            radWindow.Style = Application.Current.Resources["FXIWindowStyle"] as Style;
            radWindow.Owner = Application.Current.MainWindow;
            radWindow.IsTopmost = true;
            radWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            PwdMaintenanceControl pwdMaintenanceControl = new PwdMaintenanceControl();

            pwdMaintenanceControl.buttonCancel.Click += (RoutedEventHandler)
                ((obj, args) => { radWindow.Close(); });
            // On save success, close page and show success message
            pwdMaintenanceControl.PasswordChanged += delegate
            {
                radWindow.Close();
                string successText = MessageDisplayUtils.Instance.GetDisplayText("ID_PWDMAINT_SUCCESS");
                if (String.IsNullOrWhiteSpace(successText))
                {
                    successText = "Password is changed successfully";
                }

                FXIAlertWindow alert = new FXIAlertWindow(titleText, successText, AlertImages.INFO);
                alert.Owner = Application.Current.MainWindow;
                alert.IsTopmost = true;
                alert.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                alert.Width = BROADCAST_ALERT_WINDOW_MIN_WIDTH;
                alert.Height = BROADCAST_ALERT_WINDOW_MIN_HEIGHT;
                alert.ShowDialog();
            };

            radWindow.Content = pwdMaintenanceControl;
            // Trading is disabled for as long as the modal dialog is open. ShowDialog blocks until
            // the dialog closes, and then trading is enabled again.
            this.DisableTrading();
            radWindow.ShowDialog();
            this.EnableTrading();
        }

        /// <summary>
        /// Handles the Help button click
        /// </summary>
        /// <param name="sender">The object clicked</param>
        /// <param name="e">The event arguments</param>
        private void OnHelpButtonClick(object sender, RoutedEventArgs e)
        {
            //FORM Help
            string url = "$PROTOCOL$://$SERVER$/FXI6/Help/Help.html";
            url = url.Replace("$PROTOCOL$", Converter.ConvertToLower(ConnectionProperties.Instance.Scheme.ToString()));
            url = url.Replace("$SERVER$", ConnectionProperties.Instance.Host);
            // Only one help window exists at a time; a second click brings the existing one into
            // view instead of opening another.
            if (fxiHelpWindow != null)
            {
                fxiHelpWindow.BringIntoView();
            }
            else
            {
                fxiHelpWindow = new FXIHelpWindow();
                // The Closed handler clears the field, so the next click creates a fresh window.
                fxiHelpWindow.Closed += OnFxiHelpWindowClosed;
                fxiHelpWindow.Launch(url);
                fxiHelpWindow.Show();
            }
        }

        /// <summary>
        /// Handles the Support button click
        /// </summary>
        /// <param name="sender">The object clicked</param>
        /// <param name="e">The event arguments</param>
        private void OnSupportButtonClick(object sender, RoutedEventArgs e)
        {
            // Create and display the contact details control
            string titleText = ApplicationInfo.ApplicatiionTitle;
            RadWindow radWindow = new RadWindow();
            radWindow.Header = titleText;
            radWindow.HideMinimizeButton = true;
            radWindow.ResizeMode = ResizeMode.NoResize;
            radWindow.Style = Application.Current.Resources["FXIWindowStyle"] as Style;
            radWindow.Owner = Application.Current.MainWindow;
            radWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            ContactDetailsControl contactDetailControl = new ContactDetailsControl(true);
            contactDetailControl.PopulateControls();

            radWindow.Content = contactDetailControl;
            // As with password maintenance, trading is blocked while the modal support dialog is
            // open.
            this.DisableTrading();
            radWindow.ShowDialog();
            this.EnableTrading();
        }

        /// <summary>
        /// Handles the event raised when Help window is closed
        /// </summary>
        /// <param name="sender">The object raised the event</param>
        /// <param name="e">Event arguments</param>
        private void OnFxiHelpWindowClosed(object sender, EventArgs e)
        {
            fxiHelpWindow = null;
        }

        /// <summary>
        /// Handles the user off all order click
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event arguments</param>
        private void OnOffAllOrgButtonClicked(object sender, EventArgs e)
        {
            this.orderBookManager.CancelAllOrgOrders();
        }

        /// <summary>
        /// Handles the OffAll button click
        /// </summary>
        /// <param name="sender">The object clicked</param>
        /// <param name="e">The event arguments</param>
        private void OnOffAllButtonClick(object sender, RoutedEventArgs e)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "User clicked OFF ALL button");
            this.HandleOffAllButtonClick();
        }

        /// <summary>
        /// Handles the OffAll button clicked in order status window
        /// </summary>
        /// <param name="sender">The object clicked</param>
        /// <param name="e">The event parameters</param>
        private void OnOrderStatusOffAllButtonClick(object sender, EventArgs e)
        {
            this.HandleOffAllButtonClick();
        }

        /// <summary>
        /// Event raised when Grid session is disconnected
        /// </summary>
        /// <param name="sender">The object raised the event</param>
        /// <param name="e">Event arguments</param>
        private void OnSessionDisconnected(object sender, SessionDisconnectionEventArgs e)
        {
            // A null argument is ignored, so nothing is logged and the session is not torn down.
            if (null != e)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Client session disconnected. Reason: Forced logout message received.");
                // The connection status is shown as disconnected before the forced-logout message
                // is processed.
                this.UpdateConnectionStatus(false);
                ProcessSessionDisconnected("ID_FORCED_LOGOUT_ERR");
            }
        }

        /// <summary>
        /// Event raised when Grid session is disconnected
        /// </summary>
        /// <param name="sender">The object raised the event</param>
        /// <param name="e">Event arguments</param>
        private void OnPrimaryServerDisconnected(object sender, EventArgs e)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Client session disconnected. Reason: Http call failures due to connection issues.");
            this.HandleSessionDisconnection();
        }

        /// <summary>
        /// Event raised when Grid session is disconnected, for the secondary server
        /// </summary>
        /// <param name="sender">The object raised the event</param>
        /// <param name="e">Event arguments</param>
        private void OnSecondaryServerDisconnected(object sender, EventArgs e)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Client secondary session disconnected. Reason: Http call failures due to connection issues.");
            this.HandleSessionDisconnection();
        }

        /// <summary>
        /// Event raised when Grid session is disconnected
        /// </summary>
        /// <param name="sender">The object raised the event</param>
        /// <param name="e">Event arguments</param>
        private void OnMarketMakerSessionDisconnected(object sender, EventArgs e)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Client session disconnected. Reason: MarketMaker update/get query failed.");
            this.HandleSessionDisconnection();
        }

        /// <summary>
        /// Event raised when the CDNotification Subscription query is completed
        /// </summary>
        /// <param name="sender">The object raised the event</param>
        /// <param name="e">Event arguments</param>
        private void OnCDNotificationSubscriptionCompleted(object sender, ActiveOrderQueryStatusEventArgs e)
        {
            // Handle unsuccessfull subscription.
            if (!e.IsSucessfull)
            {
                // A failed subscription is treated as a lost session, using its own message ID.
                this.ProcessSessionDisconnected("ID_CHIEF_DEALER_NOTIFICATION_SUBSCRIPTION_FAIL");
            }
        }

        /// <summary>
        /// Event raised when the Active Order get query is completed
        /// </summary>
        /// <param name="sender">The object raised the event</param>
        /// <param name="e">Event arguments</param>
        private void OnActiveOrderQueryCompleted(object sender, ActiveOrderQueryStatusEventArgs e)
        {
            // Handle unsuccessfull query.
            if (!e.IsSucessfull)
            {
                this.ProcessSessionDisconnected("ID_ACTIVE_ORDER_QUERY_FAIL");
            }
        }

        /// <summary>
        /// Event raised when the trade date is changed on the server
        /// </summary>
        /// <param name="sender">The object raised the event</param>
        /// <param name="e">Event arguments</param>
        private void OnTradeDateChanged(object sender, TradeDateUpdateEventArgs e)
        {
            // Only trade-date notifications of type SERVER are acted on; all other notification
            // types are dropped.
            if (null == e || e.Notification != NotificationMessageTypes.SERVER)
            {
                return;
            }

            if (string.IsNullOrEmpty(e.TradeDate))
            {
                return;
            }

            try
            {
                MessageLogger.Instance.LogMessage("Trade Date change notification received: " + e.TradeDate);

                // DateTime.MinValue stands for "not parsed": a parse failure is logged here and
                // then caught by the MinValue check below.
                DateTime dt = DateTime.MinValue;
                try
                {
                    dt = Converter.ConvertToDateTime(e.TradeDate, "yyyy-MM-dd");
                }
                catch (Exception exc)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception while parsing TradeDate message, New TradeDate is:" + e.TradeDate, exc);
                }

                //Check if TradeDate is valid?
                if (dt == DateTime.MinValue)
                {
                    MessageLogger.Instance.LogMessage("TradeDate change message ignored");
                    return;
                }

                //Check if TradeDate is not changed.
                if (AppData.TradeDate == dt)
                {
                    MessageLogger.Instance.LogMessage("TradeDate not changed");
                    return;
                }
                // AppData.TradeDate is updated before the views are told, so HandleTradeDateChange
                // and SetTradeDate read the new date.
                AppData.TradeDate = dt;

                // Handle Trade Date on dealing page monitoring views
                this.monitoringViews.HandleTradeDateChange();
                this.SetTradeDate();
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.OnTradeDateChanged:", ex);
            }
        }

        /// <summary>
        /// Event raised when the broadcast alert message is received from the server
        /// </summary>
        /// <param name="sender">The object raised the event</param>
        /// <param name="e">Event arguments</param>
        private void OnBroadcastAlertMessageReceived(object sender, BroadcastAlertMessageEventArgs e)
        {
            if (null == e || String.IsNullOrEmpty(e.Message))
            {
                return;
            }

            // Synchronize with UI thread
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new BroadcastAlertMessageEventHandler(this.OnBroadcastAlertMessageReceived), new object[] { sender, e });
                return;
            }

            //Show alert
            string strTitle = MessageDisplayUtils.Instance.GetDisplayText("ID_BROADCAST_MESSAGE_TITLE");
            // Only NORMAL priority gets the info icon; every other priority is shown as a warning.
            AlertImages image = e.PriorityType == AlertPriorityTypes.NORMAL ? AlertImages.INFO : AlertImages.WARNING;
            FXIAlertWindow alert = new FXIAlertWindow(strTitle, e.Message, image);

            alert.Owner = Application.Current.MainWindow;
            alert.IsTopmost = true;
            alert.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Displaying Broadcast Alert message: " + e.Message);
            alert.Closed += OnBroadcastAlertWindowClosed;
            // ShowDialog blocks the UI thread until the user closes the alert.
            alert.ShowDialog();
        }

        /// <summary>
        /// Event raised when the broadcast alert window is closed or not visible
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">Event parameters</param>
        private void OnBroadcastAlertWindowClosed(object sender, WindowClosedEventArgs e)
        {
            // Invoke activation on UI thread
            Action activateMainWindow = () =>
            {
                Application.Current.MainWindow.Activate();
            };

            // The main window is reactivated after SETTINGS_PANEL_TOGGLE_DELAY instead of at once.
            // The wait runs on a pool thread, and Activate is posted back to the dispatcher.
            new Task(() =>
            {
                Thread.Sleep(SETTINGS_PANEL_TOGGLE_DELAY);
                this.Dispatcher.BeginInvoke(activateMainWindow);
            }).Start();
        }

        /// <summary>
        /// Event raised when the log upload is requested from GridAPI/server
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">Event parameters</param>
        private void OnLogUploadRequested(object sender, EventArgs e)
        {
            // Save layout details
            this.autoResetEventSaveLayout = new AutoResetEvent(false);
            this.SaveLayoutDetails();
            // WaitOne blocks the calling thread; if this handler runs on the UI thread, it can
            // stall the screen for up to one second.
            this.autoResetEventSaveLayout.WaitOne(1000);
            this.autoResetEventSaveLayout = null;

            //Upload the logs to the server.
            GlobalData.FileUploader.UploadLogFiles(true, GlobalData.LogUploadTriggers.EODLOgUpload);
        }
        #endregion
    }
}

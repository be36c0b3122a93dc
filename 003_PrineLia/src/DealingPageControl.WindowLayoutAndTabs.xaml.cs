/*
 * Saves and restores the main window's layout, handles cleanup when the session disconnects,
 * registers keyboard shortcuts and manages the dealing page tabs. RestoreMainWindow adjusts the
 * saved layout to the screen and animates the window to its saved size. When the height animation
 * completes, OnWindowRestoreAnimationCompleted applies the saved window state, sets layoutRestored
 * and restores the panels' tear-off state. SaveLayoutDetails collects layout from the child views
 * and the window, stores it in AppData.Layout, writes it through LayoutManager and signals
 * autoResetEventSaveLayout; HandleSessionDisconnection saves, then Clear empties views, data
 * stores and the shortcuts added by SubscribeToKeyPadEvents. Tab methods assume the last tab item
 * is the 'add new' item and insert new dealing tabs before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;

using Telerik.Windows.Controls;
using Telerik.Windows.Data;

using PrineLia.GridAPI;
using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;
using BrameVan.Common.RFS;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Common.OrderManagement;
using BrameVan.Portable.Finance;
using PrineLia.UI;
using System.Windows.Controls;
using Telerik.Windows.Controls.Spreadsheet;
using BrameVan;
using Screen = System.Windows.Forms.Screen;

namespace PrineLia
{
    public partial class DealingPageControl : UserControl
    {        
        /// <summary>
        /// Does nothing once layoutRestored is true. If an exception is thrown before the height
        /// animation starts, its Completed handler never runs, so layoutRestored stays false and a
        /// later call tries again.
        /// </summary>
        private void RestoreMainWindow()
        {
            if (layoutRestored)
                return;

            try
            {
                // The saved layout is adjusted first, so both animation targets read the corrected
                // size.
                AutoAdjustAppBoundries();

                if (Application.Current.MainWindow.WindowState != WindowState.Maximized)
                {
                    Application.Current.MainWindow.Width = Application.Current.MainWindow.Width + 1;
                    Application.Current.MainWindow.Height = Application.Current.MainWindow.Height + 1;
                }

                // This TimeSpan constructor takes days, hours, minutes, seconds and milliseconds,
                // so LAYOUT_RESTORE_ANIMATION_DELAY is a count of milliseconds. Both animations
                // use the same duration.
                var widthAnimation
                    = new DoubleAnimation(((ViewDetails)AppData.Layout).Size.Width, new Duration(new TimeSpan(0, 0, 0, 0, LAYOUT_RESTORE_ANIMATION_DELAY)));

                Application.Current.MainWindow.BeginAnimation(Window.WidthProperty, widthAnimation);

                var heightAnimation
                    = new DoubleAnimation(((ViewDetails)AppData.Layout).Size.Height, new Duration(new TimeSpan(0, 0, 0, 0, LAYOUT_RESTORE_ANIMATION_DELAY)));

                // Only the height animation has a completion handler, so the follow-up work runs
                // once rather than once per dimension.
                heightAnimation.Completed += OnWindowRestoreAnimationCompleted;

                Application.Current.MainWindow.BeginAnimation(Window.HeightProperty, heightAnimation);
            }
            catch { } // ignore all exceptions related to window animation
        }

        /// <summary>
        /// Only X and Width are compared with the virtual screen width. Example: a virtual width of
        /// 3840 and a saved X of 5000 reset the location to (0,0). A saved width of 4000 replaces
        /// both width and height with the virtual screen size, even when the saved height already
        /// fit.
        /// </summary>
        private void AutoAdjustAppBoundries()
        {
            if (((ViewDetails)AppData.Layout).Location.X > SystemParameters.VirtualScreenWidth)
            {
                ((ViewDetails)AppData.Layout).Location = new ViewLocation(0, 0);
            }

            if (((ViewDetails)AppData.Layout).Size.Width > SystemParameters.VirtualScreenWidth)
            {
                ((ViewDetails)AppData.Layout).Size = new ViewSize((int)SystemParameters.VirtualScreenWidth, (int)SystemParameters.VirtualScreenHeight);
            }
        }

        /// <summary>
        /// An empty or null saved state skips straight to marking the layout restored. Enum.Parse
        /// ignores case here, so "maximized" is accepted. An unparsable string throws inside the
        /// try, and the layout is still marked restored.
        /// </summary>
        private void OnWindowRestoreAnimationCompleted(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(((ViewDetails)AppData.Layout).WindowState))
            {
                try
                {
                    // clear the pending animations that are applied during restore as a workaround for WPF limitation of not able to programmatically maximize window immediately set during animation
                    Application.Current.MainWindow.BeginAnimation(Window.WidthProperty, null);
                    Application.Current.MainWindow.BeginAnimation(Window.HeightProperty, null);
                    var state = (WindowState)Enum.Parse(typeof(WindowState), ((ViewDetails)AppData.Layout).WindowState, true);
                    // A saved Minimized state is restored as Normal. Normal needs no assignment
                    // because the window is already in that state after the animation.
                    if (state == WindowState.Minimized)
                        state = WindowState.Normal;
                    if (state != WindowState.Normal)
                        Application.Current.MainWindow.WindowState = state;
                }
                catch { } // Ignore exceptions that can occur during layout restore
            }
            // This is set whether or not the state was applied, so RestoreMainWindow returns early
            // from now on.
            layoutRestored = true;
            // Now that the main app window was setup, restore tear off state of the required panels if their row visibility status is compact too
            RestorePanelsTearOffState();
        }

        /// <summary>
        /// When called off the UI thread, this queues itself on the dispatcher and returns at once
        /// without saving. The real save, and the signal on autoResetEventSaveLayout, happen later
        /// on the UI thread, so a caller waiting on that event unblocks only after that run.
        /// </summary>
        private void SaveLayoutDetails()
        {
            if (!this.Dispatcher.CheckAccess()) // ensure coverage for multi-threaded synchronous call scenario (eg. DealingPageControl.OnLogoutClick handler )
            {
                this.Dispatcher.BeginInvoke(new Action(() => SaveLayoutDetails()));
                return;
            }
            try // ensure coverage for multi-threaded call
            {
                try // ensure coverage for multi-threaded call
                {
                    ApplicationLayout layout = new ApplicationLayout();
                    layout.DealingViews = dealingViewsController.GetLayoutDetails(); // IMPORTANT: GetLayoutDetails() must be executed before save
                    // SelectedTab is recorded only for users allowed tabbed windows. A header that
                    // is not a string gives null.
                    if (AppData.UserPermissionsObj.AllowTabbedTradingWindows)
                    {
                        var ctrl = dealingPageTab.SelectedItem as TabItem; // dealingPageTab will not be null till the app is closed
                        if (ctrl != null) // app is closed then dealingPageTab.SelectedItem can be null
                        {
                            layout.DealingViews.SelectedTab = ctrl.Header as string;
                        }
                    }
                    layout.DealingViews.AdvancedTradingEnabled = buttonToggleAdvancedTrading.IsChecked.Value;
                    layout.CompactView = buttonToggleCompactView.IsChecked.Value;

                    layout.OrderStatusView = statusView.GetOrderStatusViewLayout();
                    layout.ManualRFQStatusView = statusView.GetManualRFQStatusViewLayout();
                    layout.MonitoringViews = monitoringViews.GetLayoutDetails();
                    // Size comes from the actual rendered size and location from Left/Top. The
                    // casts truncate, e.g. 1280.6 is saved as 1280.
                    layout.Size.Width = (int)Application.Current.MainWindow.ActualWidth;
                    layout.Size.Height = (int)Application.Current.MainWindow.ActualHeight;
                    layout.Location.X = (int)Application.Current.MainWindow.Left;
                    layout.Location.Y = (int)Application.Current.MainWindow.Top;

                    // A minimized window is stored as Normal, which matches the restore path that
                    // also never restores into Minimized.
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                        layout.WindowState = WindowState.Normal.ToString();
                    else
                        layout.WindowState = Application.Current.MainWindow.WindowState.ToString();

                    // The in-memory layout is replaced before writing to disk, so AppData.Layout
                    // holds the new values even if LayoutManager.Save throws and the error is only
                    // logged.
                    AppData.Layout = layout;
                    LayoutManager.Save(layout); // Save to file
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.SaveLayoutDetails", ex);
                }
            }
            finally
            {
                // Runs on success and on failure, so a thread waiting on the event is released
                // either way.
                if (autoResetEventSaveLayout != null)
                    autoResetEventSaveLayout.Set();
            }
        }

        private void HandleOffAllButtonClick()
        {
            orderBookManager.CancelAllOrders();
        }

        /// <summary>
        /// saveSettingsInProgress makes an overlapping call return early. Options are saved before
        /// the layout. Any exception is logged and the flag is reset in finally.
        /// </summary>
        private void SaveLayoutAndSettingsToLocalDisk()
        {
            try
            {
                if (saveSettingsInProgress)
                    return;

                lock (saveSettingsInProgressLockObj)
                {
                    saveSettingsInProgress = true;
                }

                MessageLogger.Instance.LogMessage("Saving layout and Options to local disk");

                var options = AppData.OptionsObj as Options;

                // DateTime ticks are 100-nanosecond intervals, here taken in UTC, stamping when
                // the options were last changed.
                options.ICCOptionsObj.LastModified = DateTime.UtcNow.Ticks;

                Options.Save();

                SaveLayoutDetails();
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception occured at SaveLayoutAndSettingsToLocalDisk ", ex);
            }
            finally
            {
                lock (saveSettingsInProgressLockObj)
                    saveSettingsInProgress = false;
            }
        }

        /// <summary>
        /// The disconnection events are detached only when an authentication mode is in use. The
        /// layout is saved before Clear empties the views, and both may be queued on the dispatcher
        /// in that order. onDisconnect is raised last.
        /// </summary>
        private void HandleSessionDisconnection()
        {
            AuthenticationModes authMode = ConnectionProperties.GetAuthenticationMode(ConnectionProperties.Instance.AuthenticationMode);

            if (authMode != AuthenticationModes.NONE) // Handled to close connection disconnection popup, when user explicitly chooses to exit
            {
                //unsubscribe from session disconnection event
                gridAPI.SessionDisconnected -= OnSessionDisconnected;
                gridAPI.PrimaryServerDisconnected -= OnPrimaryServerDisconnected;
                gridAPI.SecondaryServerDisconnected -= OnSecondaryServerDisconnected;
            }

            SaveLayoutAndSettingsToLocalDisk();
            // Marks the connection as inactive before the views are cleared.
            UpdateConnectionStatus(false); // explicitly make connection status inactive/ un-bold Conn xx in Small columns mode during app disconnected, advanced / special case handling
            Clear();

            //Ir is a specific room so, we are clearing at app level (On session disconnect)
            if (ApplicationInfo.ProductCode == ProductCodes.IR)
            {
                // Only the IR product releases the risk warehouse store here, because it is
                // cleared at application level on session disconnect.
                RiskWarehouseDataStore.GetInstance().ReleaseResources();
            }

            if (onDisconnect != null)
                onDisconnect(this, new EventArgs());
        }

        /// <summary>
        /// Marshals to the UI thread like the other view updates. The whole body shares one try
        /// with an empty catch, so the first failing step silently skips every clear after it.
        /// Views are cleared before the shared singleton stores and books.
        /// </summary>
        private void Clear() // To ensure the old database rows for ordersstatus etc. are cleared.
        {
            try
            {
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(new Action(() => Clear()));
                    return;
                }

                dealingViewsController.ClearPrices();

                //Clear MonitoringView
                monitoringViews.Clear();

                //Clear Order and Quote (Manual RFQ) status grid
                statusView.OrdersStatusView.Clear();

                // The Manual RFQ view, account details and market maker control may not exist. For
                // example, accountDetails is created only when the user has the
                // AllowAccountDetails permission.
                if (statusView.ManualRFQStatusViewObj != null)
                {
                    statusView.ManualRFQStatusViewObj.Clear();
                }

                if (AppData.UserPermissionsObj.AllowManualRFQ)
                {
                    ManualRFQRepository.Instance.Clear();
                }

                OrderBook.ESPOrderBookInstance.Clear();
                RFSRequestManager.Instance.ClearAll();
                ESPMarketDataBookCollection.ClearAll();
                DataSrcHolder.GetInstance().ClearMarkeDataBooks();
                BenchmarkDataStore.GetInstance().Reset();
                RFSMarketDataBookCollection.ClearAll();
                DataSrcHolder.GetRFSInstance().ClearMarkeDataBooks();
                SwapPointsDataStore.GetInstance().Reset();
                AlertNotificationController.Instance.Clear();
                if (accountDetails != null)
                {
                    accountDetails.Clear();
                }
                if (marketMakerControl != null)
                {
                    marketMakerControl.Clear();
                }
                // Removes the same four KeyBinding instances that SubscribeToKeyPadEvents added,
                // so the shortcuts stop working until they are subscribed again.
                Window window = Application.Current.MainWindow;
                UIHelpers.RemoveBinding(window.InputBindings, logoutKeyBinding);
                UIHelpers.RemoveBinding(window.InputBindings, clearAllKeyBinding);
                UIHelpers.RemoveBinding(window.InputBindings, offAllKeyBinding);
                UIHelpers.RemoveBinding(window.InputBindings, toolsKeyBinding);
            }
            catch { } // To ignore exceptions which might occur during logout
        }

        // do not rename or clean-up comments in this method. protectSessionStateTrading-logic
        private void UpdateTradingEnabledState()
        {
            // Marshals to the UI thread before touching controls.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(() => UpdateTradingEnabledState()));
                return;
            }

            // When trading is disabled, the disabled label and the server toggle are shown and the
            // screen lock is hidden and disabled. When it is enabled, the opposite applies.
            textBlockTradingDisabled.Visibility = !AppData.IsTradingEnabled ? Visibility.Visible : Visibility.Collapsed;
            buttonScreenLock.Visibility = !AppData.IsTradingEnabled ? Visibility.Collapsed : Visibility.Visible;
            buttonTradingToggleServer.Visibility = !AppData.IsTradingEnabled ? Visibility.Visible : Visibility.Collapsed;
            buttonScreenLock.IsEnabled = AppData.IsTradingEnabled;
        }

        /// <summary>
        /// Only with the account details permission: row 1 of the main grid is switched to Auto
        /// height so it sizes to the panel, and a new AccountDetails is created and initialised
        /// before being placed in the content control.
        /// </summary>
        private void InitializeAccountDetails()
        {
            if (AppData.UserPermissionsObj.AllowAccountDetails)
            {
                fxMainGrid.RowDefinitions[1].Height = GridLength.Auto;
                contentCtrlAccountDetails.Visibility = Visibility.Visible;
                accountDetails = new AccountDetails();
                // Any dependent initializations are completed before accountDetails.InitializePostLogin()
                accountDetails.InitializePostLogin();
                contentCtrlAccountDetails.Content = accountDetails;
            }
        }

        /// <summary>
        /// Only the DIFFUSIONTOKEN authentication mode disables the password maintenance button.
        /// Other modes leave it unchanged.
        /// </summary>
        private void InitializePasswordMaintenance()
        {
            AuthenticationModes authMode = ConnectionProperties.GetAuthenticationMode(ConnectionProperties.Instance.AuthenticationMode);
            if (AuthenticationModes.DIFFUSIONTOKEN == authMode)
            {
                buttonPwdMaintenance.IsEnabled = false;
            }
        }

        /// <summary>
        /// Logs the monitor count, then one entry per screen. Example: "Primary|1920|1080" followed
        /// by two tabs, then "Secondary|2560|1440" followed by two tabs. Any exception is ignored.
        /// </summary>
        private void LogSystemDetails()
        {
            try
            {
                List<Screen> all_screens = Screen.AllScreens.ToList();
                if (all_screens != null && all_screens.Count > 0)
                {
                    MessageLogger.Instance.LogMessage("No of monitors: " + Converter.ConvertToString(all_screens.Count));
                    StringBuilder screenlog = new StringBuilder();
                    foreach (Screen item in all_screens)
                    {
                        screenlog.Append((item.Primary ? "Primary" : "Secondary") + "|" + Converter.ConvertToString(item.Bounds.Width) + "|" + Converter.ConvertToString(item.Bounds.Height));
                        screenlog.Append("\t\t");
                    }
                    MessageLogger.Instance.LogMessage("monitor details: " + screenlog.ToString());
                }
            }
            catch (Exception)
            {
                // ignored. For logging system info, exceptions can be ignored.
            }
        }

        /// <summary>
        /// Off the UI thread, this re-invokes itself through the stored
        /// updateOffAllOrgButtonEnableStateAction delegate, passing IsEnable. The page's button and
        /// the monitoring views' button always get the same state.
        /// </summary>
        private void UpdateOffAllOrgButtonEnableState(bool IsEnable)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(updateOffAllOrgButtonEnableStateAction, IsEnable);
                return;
            }

            buttonOffAllOrg.IsEnabled = IsEnable;
            monitoringViews.OffAllOrgButton.IsEnabled = IsEnable;
        }

        /// <summary>
        /// The button is enabled exactly when some order in OrdersRepository has AllowCancel. The
        /// monitoring views' UpdateOffAllOrgButtonState flag is cleared first and set back to true
        /// only when the check throws.
        /// </summary>
        private void UpdateOffAllOrgButton()
        {
            try
            {
                monitoringViews.UpdateOffAllOrgButtonState = false;
                Order order = BlottersDataStrore.Instance.OrdersRepository.FirstOrDefault(t => t.AllowCancel);
                if (order == null)
                {
                    UpdateOffAllOrgButtonEnableState(false);
                }
                else
                {
                    UpdateOffAllOrgButtonEnableState(true);
                }

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.UpdateOffAllOrgButton ", ex);
                monitoringViews.UpdateOffAllOrgButtonState = true;
            }
        }

        /// <summary>
        /// One KeyPadCommand is shared by all four bindings, and the CommandParameter tells them
        /// apart. Logout uses a multi-key gesture of F then O with Alt, off-all is F4, clear-all is
        /// Alt+A and tools is Alt+T. The bindings are kept in fields so Clear can remove them.
        /// </summary>
        private void SubscribeToKeyPadEvents()
        {
            var inputBindings = Application.Current.MainWindow.InputBindings;
            KeyPadCommand command = new KeyPadCommand(ExecuteKeyPadCommand, CanExecuteKeypadCommand);
            MultiKeyGesture logoutkeyGesture = new MultiKeyGesture(new List<Key> { Key.F, Key.O }, ModifierKeys.Alt);
            logoutKeyBinding = new KeyBinding(command, logoutkeyGesture);
            logoutKeyBinding.CommandParameter = KeypadCommands.LOGOUT;
            offAllKeyBinding = new KeyBinding(command, new KeyGesture(Key.F4));
            offAllKeyBinding.CommandParameter = KeypadCommands.OFF_ALL;
            clearAllKeyBinding = new KeyBinding(command, new KeyGesture(Key.A, ModifierKeys.Alt));
            clearAllKeyBinding.CommandParameter = KeypadCommands.CLEAR_ALL;
            toolsKeyBinding = new KeyBinding(command, new KeyGesture(Key.T, ModifierKeys.Alt));
            toolsKeyBinding.CommandParameter = KeypadCommands.OPEN_TOOLS;

            inputBindings.Add(logoutKeyBinding);
            inputBindings.Add(offAllKeyBinding);
            inputBindings.Add(clearAllKeyBinding);
            inputBindings.Add(toolsKeyBinding);
        }

        /// <summary>
        /// Any non-null parameter can execute; the command itself is not checked.
        /// </summary>
        private bool CanExecuteKeypadCommand(object Parameter)
        {
            if (Parameter == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Unboxes the parameter to KeypadCommands and dispatches to the same handlers the
        /// on-screen buttons use, passing the matching button as sender. Every branch except
        /// OPEN_TOOLS logs the keypress first.
        /// </summary>
        private void ExecuteKeyPadCommand(object Parameter)
        {
            if (Parameter == null)
            { return; }

            KeypadCommands command = (KeypadCommands)Parameter;

            if (command == KeypadCommands.LOGOUT)
            {
                MessageLogger.Instance.LogMessage("User clicked LOGOUT button from keypad.");
                OnLogoutClick(buttonLogout, new RoutedEventArgs());
            }
            else
                if (command == KeypadCommands.OFF_ALL)
                {
                    MessageLogger.Instance.LogMessage("User clicked OFF ALL button from keypad.");
                    HandleOffAllButtonClick();
                }
                else
                    if (command == KeypadCommands.CLEAR_ALL)
                    {
                        MessageLogger.Instance.LogMessage("User clicked CLEAR ALL button from keypad.");
                        statusView.OrdersStatusView.HandleKeyPadClearAllButtonPress();
                    }
                    else
                        if (command == KeypadCommands.OPEN_TOOLS)
                        {
                            OnSettingsPageClicked(buttonSettings, new RoutedEventArgs());
                        }
        }

        /// <summary>
        /// ApplyTemplate is forced on each tab so that FindName can find the template parts. The
        /// item holding addNewButton gets the add handler and is not set up as a dealing tab.
        /// continue skips only that item; the loop still visits the items after it. The close mask
        /// state is refreshed even if the loop failed and was logged.
        /// </summary>
        private void InitializeDealingPageTabControl()
        {
            if (dealingPageTab == null) return;

            try
            {
                // forcefully apply the control's default template so that the templte's elements may be found
                foreach (TabItem item in dealingPageTab.Items.Cast<TabItem>())
                {
                    item.ApplyTemplate();

                    // find and wire up the 'Add New Tab' item
                    Button newBtn = item.Template.FindName("addNewButton", item) as Button;
                    if (newBtn != null)
                    {
                        newBtn.Click -= OnAddNewDealingPageTabClicked;  // first remove, which prevents duplicate subscriptions by any chance
                        newBtn.Click += OnAddNewDealingPageTabClicked;

                        continue;   // if found one then no need to search any more
                    }

                    InitializeDealingPageTabItem(item);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Error while reading DealingPageControl.InitializeDealingPageTabControl.", ex);
            }

            UpdateDealingPageTabCloseButtonState();
        }

        /// <summary>
        /// Returns early, leaving the tab unwired, if the template has no closeButton. Removing a
        /// handler that was never attached does nothing, so remove-then-add keeps exactly one
        /// subscription. The finally makes sure the add still happens if a removal throws.
        /// </summary>
        private void InitializeDealingPageTabItem(TabItem TabItemControl)
        {
            Button closeButton = TabItemControl.Template.FindName("closeButton", TabItemControl) as Button;
            if (closeButton == null)
            {
                return;
            }

            // The tab and its close button share one tag from a post-incremented counter. Example:
            // with the counter at 3, both get 3 and the counter becomes 4.
            TabItemControl.Tag = closeButton.Tag = dealingPageTabTag++;

            // ensure all the event handlers that need to be wired up are wired up only once
            try
            {
                closeButton.Click -= OnDealingPageTabCloseBtnClicked;                    // first remove to prevent duplicate subscriptions by any chance
                TabItemControl.MouseDoubleClick -= OnDealingPageTabDoubleClicked;
            }
            finally
            {
                closeButton.Click += OnDealingPageTabCloseBtnClicked;
                TabItemControl.MouseDoubleClick += OnDealingPageTabDoubleClicked;
            }

            // wire up to textbox events for a DealingPage header edit
            TextBox headerTextBox = TabItemControl.Template.FindName("headerEditor", TabItemControl) as TextBox;
            if (headerTextBox == null)
            {
                return;
            }

            // The header editor's Tag points back to its tab, which UpdateDealingPageTabHeader
            // uses to find the tab being renamed.
            headerTextBox.Tag = TabItemControl;

            try
            {
                headerTextBox.KeyDown -= OnDealingPageTabHeaderTextBoxKeyDown;
                headerTextBox.LostFocus -= OnDealingPageTabHeaderTextBoxLostFocus;
            }
            finally
            {
                headerTextBox.KeyDown += OnDealingPageTabHeaderTextBoxKeyDown;
                headerTextBox.LostFocus += OnDealingPageTabHeaderTextBoxLostFocus;
            }
        }

        /// <summary>
        /// An empty or null name is replaced with a generated one. The tab is returned even when
        /// insertion or styling failed and was logged.
        /// </summary>
        private TabItem CreateDealingPageTab(string HeaderText)
        {
            TabItem ti = new TabItem();
            if (string.IsNullOrEmpty(HeaderText))
            {
                // if no saved tab name is supplied, get a new one
                HeaderText = GetNewDealingPageTabName();
            }
            ti.Header = HeaderText;

            try
            {
                // add the dealing page tab before the last item, which is the 'add new tab' item
                dealingPageTab.Items.Insert(dealingPageTab.Items.Count - 1, ti);
                // The style is assigned before ApplyTemplate so that the template parts exist when
                // InitializeDealingPageTabItem looks them up.
                ti.Style = Application.Current.Resources["FXIDealingPageTabItemStyle"] as System.Windows.Style;
                ti.ApplyTemplate();

                InitializeDealingPageTabItem(ti);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Error while reading DealingPageControl.CreateDealingPageTab.", ex);
            }

            return ti;
        }

        /// <summary>
        /// Does nothing if the template lacks headerEditor. The editor is filled with the current
        /// header, given a new brush built from the resource's colour and made visible.
        /// </summary>
        private void EnableTabItemHeaderEditMode(TabItem TabItemControl)
        {
            TextBox headerTextBox = TabItemControl.Template.FindName("headerEditor", TabItemControl) as TextBox;
            if (headerTextBox == null)
            {
                return;
            }

            try
            {
                headerTextBox.Text = TabItemControl.Header.ToString();
            }
            catch
            {
                // ignored, going with the default string on exceptions
            }

            SolidColorBrush brush = Application.Current.Resources["dpTabItemEditModeCaretColor"] as SolidColorBrush;
            if (brush != null)
            {
                headerTextBox.CaretBrush = new SolidColorBrush(brush.Color);
            }

            headerTextBox.Visibility = Visibility.Visible;

            // Focus and SelectAll must run on the UI thread. They are posted through the
            // dispatcher from a background task after a 100 ms sleep.
            Action focusTabHeaderEditor = () =>
            {
                headerTextBox.Focus();
                headerTextBox.SelectAll();
            };

            //Focus & selecting the text with delay this is first we are invoking the task after a delay of 100 ms and then execute focus or selection these both operations
            //had thread depenency so we have used dispatcher to achieve it.
            new System.Threading.Tasks.Task(() =>
            {
                System.Threading.Thread.Sleep(100);
                this.Dispatcher.BeginInvoke(focusTabHeaderEditor);//To invoke on UI thread
            }).Start();
        }

        /// <summary>
        /// The item count includes the 'add new' item, so more than 2 means more than one dealing
        /// tab. Example: [Tab1, Add] shows every closeButtonMask, while [Tab1, Tab2, Add] hides
        /// them.
        /// </summary>
        private void UpdateDealingPageTabCloseButtonState()
        {
            Visibility state = Visibility.Visible;
            if (dealingPageTab.Items.Cast<TabItem>().Count() > 2) // The control has 1 additional tabitem - 'Add New'
            {
                state = Visibility.Collapsed;
            }

            foreach (TabItem item in dealingPageTab.Items.Cast<TabItem>())
            {
                Border mask = item.Template.FindName("closeButtonMask", item) as Border;
                if (mask != null)
                {
                    mask.Visibility = state;
                }
            }
        }

        /// <summary>
        /// The 'add new' item is recognised by its Tag text equalling NEW_TAB_TAG. Above 6 items it
        /// is removed; example: 6 dealing tabs plus the add item make 7, so the add item is
        /// removed. At 6 or fewer items it is appended again if missing.
        /// </summary>
        private void EnableAddNewDealingPageTab()
        {
            bool addTabExists = false;
            foreach (TabItem item in dealingPageTab.Items.Cast<TabItem>())
            {
                if (item.Tag != null && item.Tag.ToString() == NEW_TAB_TAG)
                {
                    addTabExists = true;
                }
            }

            try
            {
                if (dealingPageTab.Items.Cast<TabItem>().Count() > 6)
                {
                    if (addTabExists && addNewTabItem != null)
                    {
                        dealingPageTab.Items.Remove(addNewTabItem);
                    }
                    return;
                }

                if (!addTabExists && addNewTabItem != null)
                {
                    dealingPageTab.Items.Add(addNewTabItem);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Error while reading DealingPageControl.EnableAddNewDealingPageTab.", ex);
            }
        }

        /// <summary>
        /// The edited text is trimmed and accepted only if it is non-empty and differs from every
        /// other item's header, including the 'add new' item. The comparison uses string equality,
        /// so it is case-sensitive. A rejected edit leaves the old header. An accepted one is
        /// copied to the tab's trading window container.
        /// </summary>
        private void UpdateDealingPageTabHeader(TextBox HeaderEditBox)
        {
            if (HeaderEditBox == null)
            {
                return;
            }

            TabItem srcTab = HeaderEditBox.Tag as TabItem;
            string newHeader = HeaderEditBox.Text;

            // remove extra whitespaces from both ends
            newHeader = newHeader.Trim();

            bool headerExists = false;
            foreach (TabItem item in dealingPageTab.Items.Cast<TabItem>())
            {
                if (item != srcTab) // don't match with self
                {
                    if (item.Header != null && item.Header.ToString() == newHeader)
                    {
                        headerExists = true;
                        break;
                    }
                }
            }

            if (srcTab != null && !string.IsNullOrEmpty(newHeader) && !headerExists)
            {
                srcTab.Header = newHeader;
                FXTradingWindowContainer tradingWindowContainer = srcTab.Content as FXTradingWindowContainer;
                if (tradingWindowContainer != null)
                {
                    tradingWindowContainer.Header = newHeader;
                }
            }
        }

        /// <summary>
        /// The container gets a new id, the tab's header and the currently disabled currency pairs.
        /// It is registered in tradingWindowContainerCollection and with dealingViewsController
        /// before it becomes the tab's content. The tab is then selected, the tab-strip state is
        /// refreshed and header editing starts, and finally the theme, advanced trading and window
        /// layout are applied.
        /// </summary>
        private void OnAddNewDealingPageTabClicked(object sender, RoutedEventArgs e)
        {
            if (dealingPageTab == null)
            {
                return;
            }

            try
            {
                TabItem newTab = CreateDealingPageTab(GetNewDealingPageTabName());
                FXTradingWindowContainer tradingWindowContainer = new FXTradingWindowContainer();
                tradingWindowContainer.Id = GetNewTabId();
                tradingWindowContainer.Header = newTab.Header as string;
                tradingWindowContainer.UpdateTradingState(RapidHitProtector.Instance.GetCcyPairsDisabledForTrading());
                // FXIRFSPanelLinkColor1 is the fallback link colour. When rfsPanelLinkColorQueue
                // has entries, the next queued colour is taken instead, and it is removed from the
                // queue.
                SolidColorBrush color = Application.Current.Resources["FXIRFSPanelLinkColor1"] as SolidColorBrush;
                if (rfsPanelLinkColorQueue.Count > 0)
                {
                    color = rfsPanelLinkColorQueue.Dequeue();
                }
                RFSPanelLinkController rfsPanelLinkController = new RFSPanelLinkController { LinkColor = color };
                tradingWindowContainer.SetRFSPanelLinkController(rfsPanelLinkController);
                tradingWindowContainerCollection.Add(tradingWindowContainer);

                dealingViewsController.AddTradingWindow(tradingWindowContainer, true);

                newTab.Content = tradingWindowContainer;
                dealingPageTab.SelectedItem = newTab;
                UpdateDealingPageTabCloseButtonState();
                EnableAddNewDealingPageTab();
                EnableTabItemHeaderEditMode(newTab);

                tradingWindowContainer.ApplyTheme();
                tradingWindowContainer.EnablAdvancedTrading(IsAdvancedTradingOn());
                UpdateTradingWindowLayout(false);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.OnAddNewDealingPageTabClicked ", ex);
            }
        }
    }
}

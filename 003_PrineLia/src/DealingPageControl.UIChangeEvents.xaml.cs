/*
 * Reacts to application-wide changes and user actions on the dealing page: theme and number-format
 * changes, trading-enabled notices for an organization, tab and combo selections, timer ticks, and
 * order requests raised by child views. Handlers that can be raised off the UI thread re-post
 * themselves through the Dispatcher before touching controls, and some slower refreshes are
 * started on separate Task instances. Cancel, fill-at-market and suspend/resume requests are
 * forwarded to orderBookManager. A fill-at-market on an OTO parent with no fill that is still open
 * first needs a Yes/No confirmation, and the alert window's Tag carries the original arguments to
 * the close handler. InitializePostLogin fills the banner, wires delegates and events, and builds
 * the workspace and dealing page layouts in a fixed order.
 */
using BrameVan.Common.Data;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.Subscriptions;
using BrameVan.Common.TradeTickSubscriptions;
using BrameVan.Common.Utils;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using PrineLia.UI;
using BrameVan.Common.RefData;
using System;
using System.Drawing.Drawing2D;
using System.IO.Compression;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using Order = BrameVan.Common.GridAPI.Order;
using System.Windows.Threading;
using BrameVan.Common.GridAPI;
using Telerik.Windows.Documents.Spreadsheet.Expressions.Functions;

namespace PrineLia
{
    /// <summary>
    /// Interaction logic for DealingPageControl.xaml
    /// </summary>
    public partial class DealingPageControl : UserControl
    {
        #region "UI Change Events"

        /// <summary>
        /// Re-applies brushes, fonts and styles from Application.Current.Resources to the banner,
        /// toolbar and child controls. If called off the UI thread it re-queues itself on the
        /// Dispatcher with the same sender and args and returns, so the assignments below only run
        /// on the UI thread. An exception part way through, for example from a child ApplyTheme
        /// call, is logged, leaves earlier controls restyled and skips the rest.
        /// </summary>
        private void OnThemeChanged(object sender, EventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new EventHandler(OnThemeChanged), new object[] { sender, e });
                return;
            }
            try
            {
                // Each lookup uses "as", so a missing key or a resource of another type sets the
                // property to null instead of throwing.
                fxMainGrid.Background = Application.Current.Resources["mainPageBackground"] as SolidColorBrush;
                borderBanner.Background = Application.Current.Resources["mainPageBannerBackground"] as SolidColorBrush;
                separator1.Background = Application.Current.Resources["mainToolbarSeparatorBackground"] as SolidColorBrush;
                //Settings
                buttonSettings.BorderBrush = Application.Current.Resources["FXIImageButtonBorderColor"] as SolidColorBrush;
                buttonSettings.Style = Application.Current.Resources["FXISettingsButtonStyle"] as Style;
                //Volatile Markets Banner
                tbVolatileMarket.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                tbVolatileMarket.Foreground = Application.Current.Resources["bannerToolbarTextColor"] as SolidColorBrush;
                btnToggleVolatileMarket.Style = Application.Current.Resources["FXIVMToggleButtonStyle"] as Style;

                //Advanced Trading Banner
                textBlockAdvancedTrading.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBlockAdvancedTrading.Foreground = Application.Current.Resources["bannerToolbarTextColor"] as SolidColorBrush;
                buttonToggleAdvancedTrading.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                buttonToggleAdvancedTrading.Style = Application.Current.Resources["FXIToggleButtonStyle"] as Style;

                //Compact View
                textBlockCompactView.Foreground = Application.Current.Resources["bannerToolbarTextColor"] as SolidColorBrush;
                buttonToggleCompactView.Style = Application.Current.Resources["FXIToggleButtonStyle"] as Style;

                //Logged In User Row
                textBlockHostConnected.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBlockHostConnected.Foreground = Application.Current.Resources["bannerTextColor"] as SolidColorBrush;
                textBlockVersion.Foreground = Application.Current.Resources["FXILabelTextColor"] as SolidColorBrush;
                textBlockUserLabel.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBlockUserLabel.Foreground = Application.Current.Resources["FXILabelTextColor"] as SolidColorBrush;
                textBlockLoggedInUser.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBlockLoggedInUser.Foreground = Application.Current.Resources["bannerTextColor"] as SolidColorBrush;
                textBlockOrgLabel.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBlockOrgLabel.Foreground = Application.Current.Resources["FXILabelTextColor"] as SolidColorBrush;
                textBlockUserOrg.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBlockUserOrg.Foreground = Application.Current.Resources["bannerTextColor"] as SolidColorBrush;
                textBlockTradeDateLabel.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBlockTradeDateLabel.Foreground = Application.Current.Resources["FXILabelTextColor"] as SolidColorBrush;
                textBlockTradeDate.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBlockTradeDate.Foreground = Application.Current.Resources["bannerTextColor"] as SolidColorBrush;
                textBlockTimeLabel.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBlockTimeLabel.Foreground = Application.Current.Resources["FXILabelTextColor"] as SolidColorBrush;
                textBlockDateTime.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBlockDateTime.Foreground = Application.Current.Resources["bannerTextColor"] as SolidColorBrush;
                //Trading Enabled Banner
                borderConnectionON.Background = Application.Current.Resources["mpConnectionONColor"] as Brush;
                borderConnectionOFF.Background = Application.Current.Resources["mpConnectionOFFColor"] as Brush;
                textBlockTrading.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBlockTrading.Foreground = Application.Current.Resources["bannerToolbarTextColor"] as Brush;
                buttonScreenLock.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                buttonScreenLock.Style = Application.Current.Resources["FXIToggleButtonStyle"] as Style;
                verticalSeparator1.Background = Application.Current.Resources["mpVerticalSeparatorBackground"] as Brush;
                buttonPwdMaintenance.Style = Application.Current.Resources["FXILogoutButtonStyle"] as Style;

                verticalSeparator2.Background = Application.Current.Resources["mpVerticalSeparatorBackground"] as Brush;
                buttonLogout.Style = Application.Current.Resources["FXILogoutButtonStyle"] as Style;

                buttonHelp.Style = Application.Current.Resources["FXILogoutButtonStyle"] as Style;

                verticalSeparator3.Background = Application.Current.Resources["mpVerticalSeparatorBackground"] as Brush;
                buttonSupport.Style = Application.Current.Resources["FXILogoutButtonStyle"] as Style;
                verticalSeparator5.Background = Application.Current.Resources["mpVerticalSeparatorBackground"] as Brush;


                separator3.Background = Application.Current.Resources["mainPageHeaderSeparatorBackground"] as Brush;

                //Settings Control
                settingsPanelContainer.Background = Application.Current.Resources["spFormBackground"] as Brush;
                // Only the container background is set here; the settings page restyles its own
                // contents.
                settingsPageControl.ApplyTheme();

                //Trading Disabled ON Banner
                textBlockLogoutStatus.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBlockLogoutStatus.Foreground = Application.Current.Resources["mpLogoutStatusForeground"] as Brush;
                textBlockTradingDisabled.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                buttonTradingToggleServer.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                buttonTradingToggleServer.Style = Application.Current.Resources["FXIToggleButtonStyle"] as Style;
                textBlockTestMode.Foreground = Application.Current.Resources["bannerToolbarTextColor"] as Brush;
                comboTestMode.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                comboTestMode.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
                textBlockAccountsLabel.Foreground = Application.Current.Resources["FXILabelTextColor"] as Brush;
                comboAccounts.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                comboAccounts.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
                textBlockAccount.Foreground = Application.Current.Resources["bannerTextColor"] as Brush;
                verticalSeparator6.Background = Application.Current.Resources["mpVerticalSeparatorBackground"] as Brush;

                //CCY For DP
                mmCcyPairSelected.Foreground = Application.Current.Resources["mmSelectedCcyPairForeground"] as Brush;
                textBlockMMCcyPair.Foreground = Application.Current.Resources["bannerToolbarTextColor"] as Brush;
                comboMMCcyPairs.Style = Application.Current.Resources["IntelliComboStyle"] as Style;

                textBlockRisk.Foreground = Application.Current.Resources["bannerToolbarTextColor"] as Brush;
                verticalSeparator4.Background = Application.Current.Resources["mpVerticalSeparatorBackground"] as Brush;
                bannerToolbar.Style = Application.Current.Resources["FXIBannerRadToolbarStyle"] as Style;
                tradeDateEllipse.Style = Application.Current.Resources["FXIBannerEllipseButtonStyle"] as Style;
                tradeTimeEllipse.Style = Application.Current.Resources["FXIBannerEllipseButtonStyle"] as Style;
                // Tab styles for the workspace and dealing page are refreshed before the child
                // views are re-themed.
                UpdateWorkspaceTabStyle();
                UpdateDealingPageTabStyle();
                //Dealing Views
                dealingViewsController.ApplyTheme();
                //Monitoring Views
                monitoringViews.ApplyTheme();

                statusView.ApplyTheme();

                // accountDetails, fxiHelpWindow and marketMakerControl may not have been created
                // yet, so each is re-themed only when present.
                if (accountDetails != null)
                    accountDetails.ApplyTheme();

                AlertNotificationController.Instance.ApplyTheme();

                //ApplyTheme in TearOffHelper
                InitializeDealingPageTabControl();
                TearOffHelper.ApplyTheme();

                if (fxiHelpWindow != null)
                    fxiHelpWindow.ApplyTheme();

                if (marketMakerControl != null)
                    marketMakerControl.ApplyTheme();
            }
            catch (Exception xceptn)
            {
                // The error is logged only; the caller is not told that theming stopped part way.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.OnThemeChanged", xceptn);
            }
        }

        /// <summary>
        /// Unlike OnThemeChanged, this always queues ApplyTheme on the Dispatcher with the new
        /// theme name, even when already on the UI thread, so the theme is applied after the
        /// current event returns.
        /// </summary>
        private void OnThemeSettingsChanged(object sender, PrineLia.UI.ThemeChangeEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new ApplyThemesEventHandler(ApplyTheme), e.ThemeName);
        }

        /// <summary>
        /// Refreshes number formatting across data stores and views. The data source holder,
        /// position store, dealing, monitoring and status views, account details and market maker
        /// control are updated on the calling thread. Swap points and market snapshot stores run on
        /// one task and mrfqManager on another, started independently with no ordering between them
        /// or relative to the synchronous updates.
        /// </summary>
        private void OnNumberFormatChanged(object sender, EventArgs e)
        {
            DataSrcHolder.GetInstance().UpdateFormatting();
            PositionDataStore.GetInstance().ApplySettings();
            Task task2 = new Task(new Action(() =>
            {
                SwapPointsDataStore.GetInstance().ApplySettings();
                MarketSnapshotDataStore.GetInstance().HandleNumberFormattingChange();
            }));
            task2.Start();
            dealingViewsController.HandleNumberFormattingChange();
            monitoringViews.ApplySettings();

            statusView.HandleNumberFormattingChange();


            if (accountDetails != null)
                accountDetails.ApplySettings();

            if (marketMakerControl != null)
            {
                marketMakerControl.HandleNumberFormattingChange();
                marketMakerControl.ApplySettings();
            }

            // mrfqManager is checked for null inside the task, at the moment the task runs.
            Task task = new Task(new Action(() =>
            {
                if (mrfqManager != null)
                    mrfqManager.ApplySettings();
            }));
            task.Start();
        }

        /// <summary>
        /// Every notice is logged, but the trading flag is changed only when the notice names the
        /// logged-in user's organization; notices for other organizations end after logging, and
        /// null args end before it.
        /// </summary>
        private void OnOrderExecutionChanged(object sender, OrderExecutionUpdateEventArgs e)
        {
            if (e == null)
                return;

            MessageLogger.Instance.LogMessage("Trading Enabled Changed:" + e.Organization + "|" + e.IsTradingEnabled.ToString());

            if (e.Organization != UserInfo.UserOrganizationName)
                return;

            AppData.IsTradingEnabled = e.IsTradingEnabled;
            UpdateTradingEnabledState();
        }

        /// <summary>
        /// The last tab, tagged NEW_TAB_TAG, acts as a placeholder: selecting it moves selection
        /// back to the first tab, which raises this handler again for index 0. Focus handling then
        /// runs only when the mouse is over the tab control or the layout has not been restored
        /// yet; other selections after restore stop here.
        /// </summary>
        private void OnDealingPageTabSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (dealingPageTab.SelectedItem == null)
                return;

            TabItem selectedTabItem = dealingPageTab.SelectedItem as TabItem;
            // Example: with four tabs, choosing index 3 whose Tag is NEW_TAB_TAG resets
            // SelectedIndex to 0; choosing index 2 falls through to the focus logic.
            if (dealingPageTab.SelectedIndex == dealingPageTab.Items.Count - 1 && selectedTabItem.Tag == NEW_TAB_TAG)
            {
                dealingPageTab.SelectedIndex = 0;
                return;
            }
            
            if (!dealingPageTab.IsMouseOver && layoutRestored)
                return;

            //Sets focus to the Trading Window For Keyboard Shortcuts
            ESPTradingWindow tradingWindow = selectedTabItem.Content as ESPTradingWindow;
            // Only tabs hosting an ESPTradingWindow get focus, and only when keyboard focus is not
            // already inside that window.
            if (tradingWindow != null && !tradingWindow.IsKeyboardFocusWithin)
            {
                Action focusFXTradingWindow = () =>
                {
                    tradingWindow.SetFocus();
                };

                // No focus change while AppData.RestoringLayout is set. Otherwise the 100 ms wait
                // runs on a pool thread so the UI thread is not blocked, and SetFocus is
                // marshalled back through the Dispatcher.
                if (!AppData.RestoringLayout)
                {
                    new Task(() =>
                    {
                        //Must Wait For Trading Window Control to Load Up
                        System.Threading.Thread.Sleep(100);
                        this.Dispatcher.BeginInvoke(focusFXTradingWindow);
                    }).Start();
                }
            }
        }

        /// <summary>
        /// The combo's text becomes the test-mode preferred provider, with "ALL" stored as an empty
        /// string instead of the literal text; any other text is stored as typed. Dealing,
        /// monitoring and status views are then told to pick up the change.
        /// </summary>
        private void OnTestModeComboSelectedIndexChanged(object sender, EventArgs e)
        {
            Options options = AppData.OptionsObj as Options;
            options.FXIOptionsObj.TestModePreferredProvider = (comboTestMode.Text == "ALL") ? string.Empty : comboTestMode.Text;
            dealingViewsController.HandlePreferredProviderChange();
            monitoringViews.HandlePreferredProviderChange();
            statusView.HandlePreferredProviderChange();
        }

        /// <summary>
        /// When supressLegalEntitySelectionChange is set the change is ignored entirely: the
        /// selected legal entity in options is neither updated nor logged.
        /// </summary>
        private void OnAccountComboSelectedIndexChanged(object sender, EventArgs e)
        {
            if (supressLegalEntitySelectionChange)
                return;

            Options options = AppData.OptionsObj as Options;
            options.ICCOptionsObj.SelectedLegalEntity = comboAccounts.Text;
            MessageLogger.Instance.LogMessage("User selected account :" + options.ICCOptionsObj.SelectedLegalEntity);
            //Update Account Details
            if (AppData.UserPermissionsObj.AllowAccountDetails)
            {
                if (accountDetails != null)
                    accountDetails.Update();
            }
        }

        /// <summary>
        /// Validation callback for text the combo cannot find in its list: it always answers with
        /// ResetValue and Cancel both true, whatever the text was.
        /// </summary>
        private void OnComboTestModeItemNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            e = new FXIComboBoxValidateEventArgs();
            e.ResetValue = true;
            e.Cancel = true;
        }

        /// <summary>
        /// Gives the accounts combo the same answer as the test-mode combo.
        /// </summary>
        private void OnComboAccountItemNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            e = new FXIComboBoxValidateEventArgs();
            e.ResetValue = true;
            e.Cancel = true;
        }

        /// <summary>
        /// While trading is disabled, Tab and OemBackTab presses are marked handled in the preview
        /// (tunnelling) phase, so they never reach child controls. When trading is enabled every
        /// key passes through untouched.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (IsTradingEnabled() == false)
            {
                if (e.Key == Key.Tab)
                {
                    e.Handled = true;
                }

                if (e.Key == Key.OemBackTab)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the admin workspace tab currently hosts an AdminViewer.
        /// </summary>
        private void OnAdminReConnectClick(object sender, RoutedEventArgs e)
        {
            AdminViewer adminViewer = adminWorkspaceTab.Content as AdminViewer;

            if (adminViewer == null)
                return;

            adminViewer.Launch();
        }

        /// <summary>
        /// Timer callback taking a state object. The clock update is always posted to the
        /// Dispatcher rather than run directly, while the condition check below runs on the
        /// callback's own thread.
        /// </summary>
        private void OnAppTimerTicked(object state)
        {
            System.Action action = () =>
            {
                UpdateTime();
            };
            this.Dispatcher.BeginInvoke(action);

            //Update OFF Order (Other then Order Permission) Button State
            if (layoutQueryComplete && GridAPIClient.Instance.SessionValid &&
                AppData.UserPermissionsObj != null &&
                AppData.UserPermissionsObj.ViewOrdersForOrganization &&
                monitoringViews.UpdateOffAllOrgButtonState)
            {
                Task task = new Task(updateOffAllOrgButtonAction);
                task.Start();
            }
        }

        private void OnCancelOrderRequested(object sender, OrderCancelEventArgs e)
        {
            // The cancel request is passed on unchanged; this control adds no checks of its own.
            orderBookManager.CancelOrder(e);
        }

        /// <summary>
        /// Marshals to the UI thread like OnThemeChanged, then records the trading state in options
        /// before disabling trading.
        /// </summary>
        private void OnLockTradingPanelOnTimeout(object sender, EventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new EventHandler(OnLockTradingPanelOnTimeout), new object[] { sender, e });
                return;
            }

            UpdateTradingEnabledInOptions();
            DisableTrading();
        }

        /// <summary>
        /// An OTO parent with no fill received and still open needs user confirmation: the event
        /// args are stored in the alert window's Tag and the Closed handler picks them up. Every
        /// other order goes straight to HandleFillAtMartketRequest. Exceptions are logged, not
        /// rethrown.
        /// </summary>
        private void OnOrderFillAtMarketRequested(object sender, FillAtMarktEventArgs e)
        {
            try
            {
                if (e.OrderObj.IsOTOParent() &&
                    e.OrderObj.FilledAmountReceived == 0 && !e.OrderObj.IsClosed)
                {
                    //User Verification Alert
                    string message = MessageDisplayUtils.Instance.GetDisplayText("ID_IF_DONE_FILL_AT_MARKET_ALERT_MESSAGE");

                    FXIAlertWindow fxAlertWindow = new FXIAlertWindow(ApplicationInfo.ApplicatiionTitle,
                        message, AlertImages.ALERT);

                    fxAlertWindow.Tag = e;
                    fxAlertWindow.Closed += new EventHandler<Telerik.Windows.Controls.WindowClosedEventArgs>(OnFillAtMktUserConfirmWindowClosed);

                    // The request continues, if at all, from OnFillAtMktUserConfirmWindowClosed
                    // once this window closes.
                    fxAlertWindow.ShowValidationError(null, ValidationErrorWindowButtons.YesNo, ValidationErrorWindowButtons.No);
                }
                else
                {
                    HandleFillAtMartketRequest(e);
                }
            }
            catch (Exception xceptn)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.OnOrderFillAtMarketRequested ", xceptn);
            }
        }

        private void OnFillAtMktUserConfirmWindowClosed(object sender, WindowClosedEventArgs e)
        {
            // Only an explicit true result lets the request go through; a null dialog result drops
            // it.
            if (e.DialogResult != true)
                return;

            FXIAlertWindow fxAlertWindow = sender as FXIAlertWindow;

            // Reads back the args stored in Tag when the alert was shown; a Tag of any other type
            // means nothing is sent.
            FillAtMarktEventArgs fillAtMarketEventArgs = fxAlertWindow.Tag as FillAtMarktEventArgs;
    
            if (fillAtMarketEventArgs != null)
                HandleFillAtMartketRequest(fillAtMarketEventArgs);
        }

        /// <summary>
        /// Builds the order request from the event args; if the builder returns null nothing is
        /// sent. Otherwise the original order id and whether it belongs to the logged-in user are
        /// attached and the request goes to orderBookManager.
        /// </summary>
        private void HandleFillAtMartketRequest(FillAtMarktEventArgs FillAtMarktEventArgsObj)
        {
            FillAtMarketOrderRequestBuilder FillAtMarketOrderRequestBuilderObj = new FillAtMarketOrderRequestBuilder();

            FillAtMarketRequest request = new FillAtMarketRequest();

            request.OrderRequestObj = FillAtMarketOrderRequestBuilderObj.GetOrderRequest(FillAtMarktEventArgsObj);

            if (request.OrderRequestObj == null)
                return;

            request.OrderId = FillAtMarktEventArgsObj.OrderObj.OrderId;
            request.IsLoggedInUserOrder = FillAtMarktEventArgsObj.IsLoggedInUserOrder;
            orderBookManager.HandleFillAtMarketRequest(request);
        }

        /// <summary>
        /// Suspend or resume is sent for the requested order first, then, when
        /// GetTPSLOrderOtherLegForSuspendResume finds a matching other leg, a second request with
        /// the same view and action is sent for that leg. The two calls are separate, so an
        /// exception in the second leaves the first already sent; it is logged.
        /// </summary>
        private void OnOrderSuspendResumeRequested(object sender, SupendResumeRequestEventArgs e)
        {
            try
            {
                orderBookManager.HandleOrderSuspendResumeRequest(e);

                Order TPSLRelatedOrder = GetTPSLOrderOtherLegForSuspendResume(e.OrderId);
                if (TPSLRelatedOrder != null)
                {
                    SupendResumeRequestEventArgs args = new SupendResumeRequestEventArgs();
                    args.FXIView = e.FXIView;
                    args.SuspendResumeAction = e.SuspendResumeAction;
                    args.OrderId = TPSLRelatedOrder.OrderId;
                    orderBookManager.HandleOrderSuspendResumeRequest(args);
                }
            }
            catch (Exception xceptn)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.OnOrderSuspendResumeRequested ", xceptn);
            }
        }

        /// <summary>
        /// Bulk variant: the args go to orderBookManager as they are, without looking for paired
        /// TP/SL legs.
        /// </summary>
        private void OnOrdersSuspendResumeRequested(object sender, SupendResumeRequestEventArgs e)
        {
            try
            {
                orderBookManager.HandleOrdersSuspendResumeRequest(e);
            }
            catch (Exception xceptn)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DealingPageControl.OnOrderSuspendResumeRequested ", xceptn);
            }
        }

        /// <summary>
        /// Returns null for an empty id, an order missing from the ESP order book, or an order
        /// without an OUOGroupId. The other leg is returned only when its amount and buy/sell side
        /// both equal the order's. Example: order Buy 1,000,000 with other leg Buy 1,000,000
        /// returns that leg; other leg Buy 500,000 returns null.
        /// </summary>
        private Order GetTPSLOrderOtherLegForSuspendResume(string OrderId)
        {
            Order tpSLRelatedOrder = null;

            if (string.IsNullOrEmpty(OrderId))
                return tpSLRelatedOrder ;

            Order orderObj = OrderBook.ESPOrderBookInstance.GetOrderByOrderId(OrderId);

            if (orderObj == null || string.IsNullOrEmpty(orderObj.OUOGroupId))
                return tpSLRelatedOrder;

            Order ocoOtherLeg = OrderBook.ESPOrderBookInstance.GetTPSLOrderOtherLeg(orderObj);

            if (ocoOtherLeg != null && 
                ocoOtherLeg.OrderAmount == orderObj.OrderAmount &&
                ocoOtherLeg.BuySell == orderObj.BuySell)
                tpSLRelatedOrder = ocoOtherLeg;

            return tpSLRelatedOrder;
        }

        /// <summary>
        /// Both trade ticket handlers only forward the trade object to the monitoring views.
        /// </summary>
        private void OnShowTradeTicketRequested(object sender, TradeTicketEventArgs e)
        {
            monitoringViews.ShowTradeTicket(e.TradeObj);
        }

        private void OnPrintTradeTicketRequested(object sender, TradeTicketEventArgs e)
        {
            monitoringViews.PrintTradeTicket(e.TradeObj);
        }

        /// <summary>
        /// Expanding narrows the monitoring views to one column and stretches the order
        /// entry/status dock panel over two rows; collapsing reverses both spans.
        /// </summary>
        private void OnOrderEntryPanelExpanded(object sender, EventArgs e)
        {
            Grid.SetColumnSpan(monitoringViews, 1);
            Grid.SetRowSpan(orderEntryStatusDockPanel, 2);
        }

        private void OnOrderEntryPanelCollapsed(object sender, EventArgs e)
        {
            Grid.SetRowSpan(orderEntryStatusDockPanel, 1);
            Grid.SetColumnSpan(monitoringViews, 2);
        }

        /// <summary>
        /// Null args are ignored. Off the UI thread, the stored openOrdersCountChangEventHandler is
        /// invoked through the Dispatcher with the same sender and args.
        /// </summary>
        private void OnOpenOrdersCountChanged(object sender, OpenOrdersCountChangedEventArg e)
        {
            if (e == null)
                return;

            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(openOrdersCountChangEventHandler, new object[] { sender, e });
            }

        }

        /// <summary>
        /// Only RiskModes.Off unchecks the risk toggle; every other mode checks it.
        /// </summary>
        private void OnMarketMakerRiskModeUpdated(object sender, RiskModes ActiveRiskMode)
        {
            if (ActiveRiskMode == RiskModes.Off)
            {
                buttonToggleRisk.IsChecked = false;
            }
            else
            {
                buttonToggleRisk.IsChecked = true;
            }
        }
        
        #endregion

        public void SetHostConnected(string HostConnected)
        {
            textBlockHostConnected.Text = HostConnected;
        }

        /// <summary>
        /// Runs the post-login sequence in order: log system details, fill version, organization
        /// and user text, set the trade date and show the connection as up, default the tenor, wire
        /// delegates, start the status view, restore blotters, subscribe to events, load model
        /// objects, then lay out the main workspace before the dealing page.
        /// </summary>
        public void InitializePostLogin()
        {
            MessageLogger.Instance.LogMessage("Login complete.");
            LogSystemDetails();
            //Update Version
            textBlockVersion.Text = ApplicationInfo.ApplicatiionVersion;
            textBlockUserOrg.Text = UserInfo.UserOrganizationName;
            textBlockLoggedInUser.Text = UserInfo.UserName;
            SetTradeDate();
            UpdateConnectionStatus(true);
            // The default tenor is reset to "SPOT" on every login, before delegates and views are
            // initialised.
            AppData.DefaultTenor = "SPOT";
            InitializeDelegates();
            statusView.InitializePostLogin();
            // Blotter restore from disk runs on its own task and is not awaited, so it proceeds
            // alongside the rest of the sequence and the layout setup.
            Task task = new Task(new Action(() =>
                {
                    monitoringViews.RestoreBlotterFromDisk();
                }));
            task.Start();
            
            SubscribeToEvents();

            MainWindowHelper.LoadModelObjects();
            
            MainWindowHelper.InitializePostLogin();
            
            InitializeMainWorkspaceLayout();

            InitializeDealingPageLayout();
        }

        /// <summary>
        /// Reconnection here only covers the trade tick subscriber singleton.
        /// </summary>
        public void Reconnect()
        {
            TradeTickDataSubscriber.GetInstance().Reconnect();
        }
    }
}

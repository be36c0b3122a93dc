/*
 * Hosts the order status view and, for users allowed manual RFQ, a manual RFQ status view, each on
 * its own tab. InitializePostLogin picks the layout: a TabControl with two tabs, or the order view
 * placed straight into mainGrid. That choice sets how later methods find, select and reattach the
 * views. When manual RFQ is not allowed, manualRFQStatusView, statusWindowTab and both tab items
 * stay null, and the other methods check manualRFQStatusView before using them. Theme, number
 * formatting, settings and layout calls are passed on to the child views. The tear-off handlers
 * move a view into a detached window and back into its tab or grid cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Media.Effects;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for StatusView.xaml
    /// </summary>
    public partial class StatusView : UserControl
    {
        /// <summary>
        /// Created only when manual RFQ is allowed; in the single-view layout it stays null, along
        /// with both tab items.
        /// </summary>
        private TabControl statusWindowTab;
        private OrdersStatusView ordersStatusView;
        private TabItem ordersStatusViewTabItem;
        private ManualRFQStatusView manualRFQStatusView;
        private TabItem manualRFQStatusTabItem;
        /// <summary>
        /// Header texts are read once in the constructor from display-text IDs and used when the
        /// tabs are built.
        /// </summary>
        private readonly string ORDER_STATUS_TAB_HEADER_TEXT;
        private readonly string MANUAL_RFQ_STATUS_TAB_HEADER_TEXT;

        /// <summary>
        /// Basic initialization procedures are done in Constructor
        /// </summary>
        public StatusView()
        {
            InitializeComponent();      
            ORDER_STATUS_TAB_HEADER_TEXT = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATUS_TAB_HEADER_TEXT");
            MANUAL_RFQ_STATUS_TAB_HEADER_TEXT = MessageDisplayUtils.Instance.GetDisplayText("ID_MANUAL_RFQ_STATUS_TAB_HEADER_TEXT");
        }

        /// <summary>
        /// Must run before the other public methods, which use ordersStatusView without checking
        /// for null.
        /// </summary>
        public void InitializePostLogin()
        {
            ordersStatusView = new OrdersStatusView();           
            if (AppData.UserPermissionsObj.AllowManualRFQ)
            {
                statusWindowTab = new TabControl();
                mainGrid.Children.Add(statusWindowTab);
                Grid.SetRow(statusWindowTab, 0);
                Grid.SetColumn(statusWindowTab, 0);

                statusWindowTab.Style = Application.Current.Resources["FXIDealingPageChildTabControlStyle"] as Style;

                ordersStatusViewTabItem = new TabItem();
                ordersStatusViewTabItem.Content = ordersStatusView;
                ordersStatusViewTabItem.Header = ORDER_STATUS_TAB_HEADER_TEXT;
                statusWindowTab.Items.Add(ordersStatusViewTabItem);
                ordersStatusViewTabItem.Style = Application.Current.Resources["FXIDealingPageChildTabItemStyle"] as Style;
                // ApplyTemplate builds the tab item's visual tree from its style's template now,
                // rather than at the first layout pass.
                ordersStatusViewTabItem.ApplyTemplate();

                manualRFQStatusView = new ManualRFQStatusView();
                manualRFQStatusTabItem = new TabItem();
                manualRFQStatusTabItem.Content = manualRFQStatusView;
                manualRFQStatusTabItem.Header = MANUAL_RFQ_STATUS_TAB_HEADER_TEXT;
                statusWindowTab.Items.Add(manualRFQStatusTabItem);
                manualRFQStatusTabItem.Style = Application.Current.Resources["FXIDealingPageChildTabItemStyle"] as Style;
                manualRFQStatusTabItem.ApplyTemplate();

                // Only the manual RFQ view's tear-off is hooked up here; the order view's handler
                // is added below for both layouts.
                manualRFQStatusView.TearOffButtonClicked += OnManualRFQStatusViewTearOffButtonClicked;
            }
            else
            {
                mainGrid.Children.Add(ordersStatusView);
                Grid.SetRow(ordersStatusView, 0);
                Grid.SetColumn(ordersStatusView, 0);

                // Without a tab control, the grid background is made transparent and the border is
                // removed, so the order view has no extra frame around it.
                mainGrid.Background = new SolidColorBrush(Colors.Transparent);
                mainGridBorder.BorderThickness = new Thickness(0);
            }
            // Subscribed in both layouts; the handler itself checks AllowManualRFQ to decide
            // between the tab item and the grid.
            this.OrdersStatusView.TearOffButtonClicked += OnOrderStatusViewTearOffButtonClicked;

            ordersStatusView.InitializePostLogin();
        }

        public void HandleNumberFormattingChange()
        {
            ordersStatusView.HandleNumberFormattingChange();
            // A null manualRFQStatusView means manual RFQ is not allowed, so there is nothing more
            // to update.
            if (manualRFQStatusView != null)
            {
                manualRFQStatusView.HandleNumberFormattingChange();
            }
        }

        /// <summary>
        /// Method to Apply Selected Theme
        /// </summary>
        public void ApplyTheme()
        {
            ordersStatusView.ApplyTheme();
            
            if (manualRFQStatusView != null)
            {
                // The tab control exists only when manualRFQStatusView does, so its styles are
                // re-read from the current resources inside this check to pick up the new theme.
                statusWindowTab.Style = Application.Current.Resources["FXIDealingPageChildTabControlStyle"] as Style;
                foreach (TabItem eachTabItem in statusWindowTab.Items.Cast<TabItem>())
                {
                    eachTabItem.Style = Application.Current.Resources["FXIDealingPageChildTabItemStyle"] as Style;
                }
                manualRFQStatusView.ApplyTheme();
            }
        }

        public void ApplySettings()
        {
            ordersStatusView.ApplySettings();
        }

        public void HandlePreferredProviderChange()
        {
            ordersStatusView.HandlePreferredProviderChange();
        }

        public void RestoreTearOffState()
        {
            ordersStatusView.RestoreTearOffState();
            if (manualRFQStatusView != null)
            {
                manualRFQStatusView.RestoreTearOffState();

                // The RFQ tab is selected only if the saved layout exists and marks it active;
                // otherwise the order tab is selected.
                if ((AppData.Layout.ManualRFQStatusView != null) && AppData.Layout.ManualRFQStatusView.Active)
                {
                    statusWindowTab.SelectedItem = manualRFQStatusTabItem;
                }
                else
                {
                    statusWindowTab.SelectedItem = ordersStatusViewTabItem;
                }
            }
        }

        public OrderStatusViewLayout GetOrderStatusViewLayout()
        {
            OrderStatusViewLayout orderStatusViewLayout = ordersStatusView.GetLayoutDetails();
            if (AppData.UserPermissionsObj.AllowManualRFQ)
            {
                // In the tab layout, Active reflects whether the order tab is selected; otherwise
                // it keeps the value from GetLayoutDetails.
                orderStatusViewLayout.Active = (statusWindowTab.SelectedItem == ordersStatusViewTabItem);
            }
            return orderStatusViewLayout;
        }

        public ManualRFQStatusViewLayout GetManualRFQStatusViewLayout()
        {
            // Returns null when manual RFQ is not allowed, because there is no view to describe.
            ManualRFQStatusViewLayout manualRFQStatusWindowLayout = null;
            if (manualRFQStatusView != null)
            {
                manualRFQStatusWindowLayout = manualRFQStatusView.GetLayoutDetails();
                manualRFQStatusWindowLayout.Active = (statusWindowTab.SelectedItem == manualRFQStatusTabItem);
            }
            return manualRFQStatusWindowLayout;
        }  

        #region "Event Handlers"

        private void OnOrderStatusViewTearOffButtonClicked(object sender, TearOffEventArgs e)
        {
            try
            {
                // True means detach. In WPF an element can have only one logical parent, so the
                // view is first taken out of its tab item or grid before DetachPanel hosts it
                // elsewhere.
                if (e.TearOffState)
                {
                    if (AppData.UserPermissionsObj.AllowManualRFQ)
                    {
                        ordersStatusViewTabItem.Content = null;
                    }
                    else
                    {
                        mainGrid.Children.Remove(ordersStatusView);
                    }
                    TearOffHelper.DetachPanel(e);
                    this.OrdersStatusView.Attached = false;

                    MessageLogger.Instance.LogMessage("Detaching Order Status Panel.");
                }
                else
                {
                    // On reattach, the hosting window is found by walking up from the view; if
                    // none is found the handler returns and leaves the state unchanged.
                    FXIDetachableWindow detachedWindow = UIHelpers.FindParent<FXIDetachableWindow>(ordersStatusView);
                    if (detachedWindow == null)
                    {
                        // The parent may not be visible yet.
                        // This might happen when the parent details are set in the settings file for a tab, and the tab is currently in not displayed.
                        return;
                    }

                    MessageLogger.Instance.LogMessage("Attaching Order Status Panel.");
                    // The view is removed from the detached window before it goes back into the
                    // tab or grid, again because it can have only one parent.
                    detachedWindow.RemoveContent();
                    detachedWindow.Visibility = Visibility.Collapsed;

                    if (AppData.UserPermissionsObj.AllowManualRFQ)
                    {
                        ordersStatusViewTabItem.Content = this.OrdersStatusView;
                        statusWindowTab.SelectedItem = ordersStatusViewTabItem;
                    }
                    else
                    {
                        mainGrid.Children.Add(ordersStatusView);
                        Grid.SetRow(ordersStatusView, 0);
                        Grid.SetColumn(ordersStatusView, 0);
                    }
                    this.OrdersStatusView.Attached = true;

                    // The window is closed only after the view has been moved out of it and marked
                    // Attached.
                    TearOffHelper.CloseDetachedWindow(detachedWindow);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OnOrderStatusViewTearOffButtonClicked: ", ex);
            }
        }

        private void OnManualRFQStatusViewTearOffButtonClicked(object sender, TearOffEventArgs e)
        {
            try
            {
                if (e.TearOffState)
                {
                    // Clearing the tab content frees the view so DetachPanel can host it; the RFQ
                    // view is always on a tab, so there is no grid case here.
                    manualRFQStatusTabItem.Content = null;
                    TearOffHelper.DetachPanel(e);
                    manualRFQStatusView.Attached = false;

                    MessageLogger.Instance.LogMessage("Detaching Manual RFQ Status Panel.");
                }
                else
                {
                    FXIDetachableWindow detachedWindow = UIHelpers.FindParent<FXIDetachableWindow>(manualRFQStatusView);
                    if (detachedWindow == null)
                    {
                        // The parent may not be visible yet.
                        // This might happen when the parent details are set in the settings file for a tab, and the tab is currently in not displayed.
                        return;
                    }

                    MessageLogger.Instance.LogMessage("Attaching Manual RFQ Status Panel.");
                    detachedWindow.RemoveContent();
                    detachedWindow.Visibility = Visibility.Collapsed;

                    // The view goes back into its tab, and that tab is selected, so the reattached
                    // panel is visible at once.
                    manualRFQStatusTabItem.Content = manualRFQStatusView;
                    statusWindowTab.SelectedItem = manualRFQStatusTabItem;
                    manualRFQStatusView.Attached = true;

                    TearOffHelper.CloseDetachedWindow(detachedWindow);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OnManualRFQStatusViewTearOffButtonClicked: ", ex);
            }
        }

        #endregion

        #region "Public Properties"

        /// <summary>
        /// Returns null until InitializePostLogin has created the view.
        /// </summary>
        public OrdersStatusView OrdersStatusView
        {
            get { return ordersStatusView; }
        }

        public ManualRFQStatusView ManualRFQStatusViewObj
        {
            get { return manualRFQStatusView; }
        }

        #endregion
    }
}

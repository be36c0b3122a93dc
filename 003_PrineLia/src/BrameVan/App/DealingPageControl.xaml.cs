/*
 * A partial WPF user control for the dealing page. It keeps a tab strip of dealing pages, gives
 * each new tab a unique name and lets the user rename a tab header in place. Closing a tab removes
 * it, returns its link colour to a queue, and takes its trading window container out of the shared
 * collection before that container's resources are released. The order entry panel and the
 * monitoring panel can be torn off into detachable windows and put back. A size handler adjusts
 * the banner to its wrapped line count, and two helper types follow: event arguments carrying a
 * success flag and a converter from a bool to a lock image.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using PrineLia.UI;
using BrameVan.Common.OrderManagement;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace PrineLia
{
    public partial class DealingPageControl : UserControl
    {
        /// <summary>
        /// Static, so every DealingPageControl instance shares the same value.
        /// </summary>
        private static int dealingPageTabTag = 0;

        #region Events

        /// <summary>
        /// Occurs when the layout has been restored to the default settings.
        /// </summary>
        public event LayoutLoadEventHandler LayoutRestored { add { di += value; } remove { di -= value; } }
        /// <summary>
        /// Backing delegate for LayoutRestored. The explicit add and remove accessors store
        /// subscribers here, so the class raises the event by invoking this field.
        /// </summary>
        private LayoutLoadEventHandler di;

        /// <summary>
        /// Occurs when there is a change of layout (VEF to LVF or LVF to VEF)
        /// </summary>
        public event EventHandler LayoutTypeChanged { add { dj += value; } remove { dj -= value; } }
        /// <summary>
        /// Backing delegate for LayoutTypeChanged, filled through the explicit accessors above it.
        /// </summary>
        private EventHandler dj;

        public event EventHandler SettingsPageClicked;

        public event Action<object, bool> LoggedOut { add { dl += value; } remove { dl -= value; } }
        private Action<object, bool> dl;

        public event EventHandler PrimaryServerDisconneted { add { onDisconnect += value; } remove { onDisconnect -= value; } }
        /// <summary>
        /// Backing delegate for PrimaryServerDisconneted. Subscribers are added and removed through
        /// the event's explicit accessors.
        /// </summary>
        private EventHandler onDisconnect;

        #region Delegates

        private delegate void OpenOrdersCountChangeEventHandler(object sender, OpenOrdersCountChangedEventArg e);
        private delegate void ConnectionStatusUpdater(bool Connected);
        public delegate void UpdateControlEventHandler();
        private delegate void SessionDisconnectionEventHandler(string ErrorResourceKey);
        private delegate void ApplyThemesEventHandler(string ThemeName);
        public delegate void LayoutLoadEventHandler(object sender, bool IsSuccessful);

        #endregion Delegates

        #endregion End Events

        #region Properties

        /// <summary>
        /// Indicates whether dealing views have been constructed.
        /// </summary>
        public bool Initialized { get { return initialized; } }

        public bool LogOutClicked
        {
            get { return logOutClicked; }
            set { logOutClicked = value; }
        }

        /// <summary>
        /// Gets the height of the dealing workspace, that is the scroll viewer that holds the dealing views.
        /// </summary>
        public double DealingWorkSpaceHeight
        {
            // ActualHeight stays 0 until the scroll viewer has been laid out, so early callers get
            // 0.
            get { return dealingWindowScrollViewer.ActualHeight; }
        }

        /// <summary>
        /// Gets the width of the dealing workspace, that is the scroll viewer that holds the dealing views.
        /// </summary>
        public double DealingWorkSpaceWidth
        {
            get { return dealingWindowScrollViewer.ActualWidth; }
        }

        /// <summary>
        /// Returns the live list itself, so changes made by callers also change what tab closing
        /// searches and removes.
        /// </summary>
        public List<FXTradingWindowContainer> TradingWindowContainerCollection
        {
            get { return tradingWindowContainerCollection; }
        }

        /// <summary>
        /// Gets the container for trading window and position views.
        /// </summary>
        public FXTradingWindowContainer DefaultFXTradingWindowContainer
        {
            get { return tradingWindowContainer; }
        }

        public OrderBookManagerController OrderBookManagerObj
        {
            get { return orderBookManager; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Indicates whether the toggle button for advanced trading is on.
        /// </summary>
        /// <returns>
        /// True if the toggle button for the advanced trading is visible and enabled and
        /// is checked. False otherwise.
        /// </returns>
        private bool IsAdvancedTradingOn()
        {
            // IsChecked is a nullable bool. The && operators short-circuit, so its Value is read
            // only once the button is visible and enabled.
            return
                buttonToggleAdvancedTrading.Visibility == Visibility.Visible
                    && buttonToggleAdvancedTrading.IsEnabled
                    && buttonToggleAdvancedTrading.IsChecked.Value;
        }

        /// <summary>
        /// Builds "Tab - N" from the pre-incremented dealingPageNameSuffix and keeps incrementing
        /// until no existing header matches. For example, with a suffix of 2 and headers "Tab - 3"
        /// and "Tab - 4", it tries 3 and 4 and then returns "Tab - 5", leaving the suffix at 5. The
        /// counter only grows, so numbers freed by closed tabs are not reused.
        /// </summary>
        private string GetNewDealingPageTabName()
        {
            string dealingPageName = "Tab - " + ++dealingPageNameSuffix;
            List<string> dealingPageHeaders = new List<string>();
            // Items are cast to TabItem, so any item of another type throws here. Tabs without a
            // header are skipped.
            foreach (TabItem tbItem in dealingPageTab.Items.Cast<TabItem>())
            {
                if (tbItem != null && tbItem.Header != null)
                {
                    dealingPageHeaders.Add(tbItem.Header.ToString());
                }
            }
            // The loop ends because the header list is fixed and finite while the suffix keeps
            // rising.
            while (true)
            {
                if (!dealingPageHeaders.Contains(dealingPageName))
                    break;

                dealingPageName = "Tab - " + ++dealingPageNameSuffix;
            }
            return dealingPageName;
        }

        /// <summary>
        /// Edit mode starts only when the double-click is not over the tab's content. A
        /// double-click inside the dealing views therefore does not begin renaming the tab.
        /// </summary>
        private void OnDealingPageTabDoubleClicked(object sender, MouseButtonEventArgs e)
        {

            TabItem tabCtrl = sender as TabItem;
            if (tabCtrl == null)
                return;

            UIElement uiElement = tabCtrl.Content as UIElement;
            if (uiElement == null)
                return;

            if (uiElement.IsMouseOver)
                return;
            EnableTabItemHeaderEditMode(tabCtrl);
        }

        /// <summary>
        /// Finds the tab whose Tag is the same object as the clicked button's Tag. Tag is typed
        /// object, so == here compares references and not values.
        /// </summary>
        private void OnDealingPageTabCloseBtnClicked(object sender, RoutedEventArgs e)
        {
            TabItem selectedTabCtrl = null;
            foreach (TabItem tabCtrl in dealingPageTab.Items.Cast<TabItem>())
            {
                Button button = sender as Button;
                if (button != null)
                {
                    if (tabCtrl.Tag == button.Tag)
                    {
                        selectedTabCtrl = tabCtrl;
                        break;
                    }
                }
            }
            try
            {
                if (selectedTabCtrl != null)
                {
                    dealingPageTab.Items.Remove(selectedTabCtrl);
                    // After removing the tab, the first tab is selected and adding a new tab is
                    // enabled again, because the tab count has dropped.
                    dealingPageTab.SelectedIndex = 0;
                    EnableAddNewDealingPageTab();
                }
                FXTradingWindowContainer fxTradingWindowContainer = selectedTabCtrl.Content as FXTradingWindowContainer;
                if (fxTradingWindowContainer != null)
                {
                    RFSPanelLinkController fxRFSPanelLinkCtrl = fxTradingWindowContainer.GetRFSPanelLinkController();
                    if (fxRFSPanelLinkCtrl != null)
                    {
                        // The closed container's link colour goes back into the queue, where it
                        // becomes available again.
                        rfsPanelLinkColorQueue.Enqueue(fxRFSPanelLinkCtrl.LinkColor);
                    }
                    // The container leaves the shared collection first, and only then does the
                    // views controller release its resources.
                    tradingWindowContainerCollection.Remove(fxTradingWindowContainer);
                    dealingViewsController.ReleaseResources(fxTradingWindowContainer);
                    fxTradingWindowContainer = null;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Error while reading DealingPageControl.OnDealingPageTabCloseBtnClicked.", ex);
            }
            // Runs outside the try block, so the close-button state is refreshed even when an
            // exception was logged.
            UpdateDealingPageTabCloseButtonState();
        }

        /// <summary>
        /// Losing focus commits the edit. The collapsed check skips a box that Enter or Escape has
        /// already hidden, so an Escape cancel is not turned into a commit and an Enter commit does
        /// not run twice.
        /// </summary>
        private void OnDealingPageTabHeaderTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
                return;
            if (textBox.Visibility == Visibility.Collapsed)
                return;
            textBox.Visibility = Visibility.Collapsed;
            UpdateDealingPageTabHeader(textBox);
        }

        private void OnDealingPageTabHeaderTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
                return;

            // Enter and Key.System hide the box and apply the new header. Escape only hides it,
            // which discards the typed text. All other keys do nothing here.
            switch (e.Key)
            {
                case Key.Enter:
                case Key.System:
                    textBox.Visibility = Visibility.Collapsed;
                    UpdateDealingPageTabHeader(textBox);
                    break;
                case Key.Escape:
                    textBox.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private void OnOrderEntryViewTearOffButtonClicked(object sender, TearOffEventArgs e)
        {
            try
            {
                // A true TearOffState detaches the panel. The parent scroll viewer and the
                // surrogate view are set on the arguments before TearOffHelper receives them. A
                // false state reattaches the panel.
                if (e.TearOffState)
                {
                    e.ParentControl = orderEntryScrollViewer;
                    e.FXIView = FXIViews.OrderEntryPanelSurrogate;
                    TearOffHelper.DetachPanel(e);
                    orderEntryView.Attached = false;
                    MessageLogger.Instance.LogMessage("Detaching Order Entry Panel.");
                }
                else
                {
                    AttachOrderEntryPanel();
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OnOrderEntryViewTearOffButtonClicked ", ex);
            }
        }

        private void OnMonitoringViewsTearOffButtonClicked(object sender, TearOffEventArgs e)
        {
            // Ignores an attach request when the blotter is already attached.
            if (monitoringViews.Attached && !e.TearOffState)
                return;

            if (e.TearOffState)
            {
                e.ParentControl = ContentArea;
                // The grid row and column are recorded on the arguments.
                // AttachMonitoringViewsPanel later restores the blotter from the detachable
                // window's RowIndex and ColumnIndex.
                e.RowIndex = Grid.GetRow(monitoringViews);
                e.ColumnIndex = Grid.GetColumn(monitoringViews);
                TearOffHelper.DetachPanel(e);
                monitoringViews.Attached = false;
                MessageLogger.Instance.LogMessage("Detaching Blotter.");
            }
            else
            {
                AttachMonitoringViewsPanel();
            }
        }

        /// <summary>
        /// Does nothing unless the order entry view sits inside a detachable window. The window's
        /// content is removed before the view is assigned back to the scroll viewer, because a WPF
        /// element can have only one logical parent.
        /// </summary>
        private void AttachOrderEntryPanel()
        {
            FXIDetachableWindow detachableParent = UIHelpers.FindParent<FXIDetachableWindow>(orderEntryView);
            if (detachableParent == null)
                return;

            MessageLogger.Instance.LogMessage("Attaching Order Entry Panel.");

            detachableParent.RemoveContent();
            detachableParent.Visibility = System.Windows.Visibility.Collapsed;
            orderEntryView.Attached = true;

            orderEntryScrollViewer.Content = orderEntryView;
            TearOffHelper.CloseDetachedWindow(detachableParent);
        }

        private void AttachMonitoringViewsPanel()
        {
            FXIDetachableWindow detachableParent = UIHelpers.FindParent<FXIDetachableWindow>(monitoringViews);
            if (detachableParent == null)
                return;

            MessageLogger.Instance.LogMessage("Attaching Blotter.");

            detachableParent.RemoveContent();
            detachableParent.Content = null;
            detachableParent.Visibility = System.Windows.Visibility.Collapsed;
            // The blotter goes back into the grid cell recorded when it was detached, and is then
            // added to ContentArea again.
            Grid.SetRow(monitoringViews, detachableParent.RowIndex);
            Grid.SetColumn(monitoringViews, detachableParent.ColumnIndex);
            ContentArea.Children.Add(monitoringViews);
            monitoringViews.Attached = true;
            TearOffHelper.CloseDetachedWindow(detachableParent);
        }

        private void OnBannerTextBlockSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A banner taller than 47 device-independent units stretches vertically. Anything
            // shorter is centred.
            if (tbBannerInfo.ActualHeight > 47)
            {
                tbBannerInfo.VerticalAlignment = VerticalAlignment.Stretch;
            }
            else
            {
                tbBannerInfo.VerticalAlignment = VerticalAlignment.Center;
            }
            // At exactly three wrapped lines, an ellipsis with the time text as its tooltip is
            // shown. Any other line count hides it.
            if (tbBannerInfo.LineCount == 3)
            {
                tradeTimeEllipse.Visibility = Visibility.Visible;
                toolTipTradeTime.Text = textBlockDateTime.Text;
            }
            else
            {
                tradeTimeEllipse.Visibility = Visibility.Collapsed;
            }

            // At exactly four lines, the date ellipsis is shown with tooltips for both the date
            // and the time. With three lines, only the time ellipsis appears, so at most one of
            // the two is visible.
            if (tbBannerInfo.LineCount == 4)
            {
                tradeDateEllipse.Visibility = Visibility.Visible;
                toolTipTradeDate.Text = textBlockTradeDate.Text;
                toolTipTradeDateTime.Text = textBlockDateTime.Text;
            }
            else
            {
                tradeDateEllipse.Visibility = Visibility.Collapsed;
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// Event arguments that carry only a success flag.
    /// </summary>
    public class InitializeEventArgs : EventArgs
    {
        public bool Sucessfull { get; set; }
    }

    /// <summary>
    /// Maps true to the locked image and false to the unlocked image. Null or non-bool values give
    /// null. Both images are created once per converter instance and reused on every conversion.
    /// </summary>
    public class TradingToggleToImageConverter : IValueConverter
    {
        BitmapImage lockImg = new BitmapImage(new Uri("/BrameVan.Common.Media;Component/Locked.png", UriKind.RelativeOrAbsolute));
        BitmapImage UnLockImg = new BitmapImage(new Uri("/BrameVan.Common.Media;Component/UnLocked.png", UriKind.RelativeOrAbsolute));
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            BitmapImage img = null;
            if (value != null && value is bool)
            {
                bool val = (bool)value;
                if (val)
                {
                    img = lockImg;
                }
                else
                {
                    img = UnLockImg;
                }
            }
            return img;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so bindings that use this converter must not write
            // back to their source.
            throw new NotSupportedException();
        }

        #endregion
    }
}

/*
 * Hosts a fixed grid of trading-view containers (MAX_ROWS by MAX_COLUMNS, so two rows in one
 * column) and forwards each lifecycle, theme, settings, pricing and order call to every container
 * in the list. The constructor builds the grid and its containers and wires tear-off handling.
 * InitializePostLogin then wires the container config and order events, which are re-raised with
 * this control as sender, and subscribes to currency-pair link updates. Containers can be torn off
 * into detachable windows and reattached, and their grid cell travels with them so layouts can be
 * saved and restored by row and column. Row and column visibility follows the current layout's
 * counts through star-size animations that run back on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BrameVan;
using BrameVan.Portable.Utils;
using Telerik.Windows.Controls.Data.DataFilter;
using Telerik.Windows.Controls.TransitionEffects;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.OrderManagement;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TransitionEffects.Pages;
using System.Threading.Tasks;

using System.Windows.Threading;

namespace PrineLia.UI
{
    public partial class ESPTradingWindow : UserControl, IDealingViewBase
    {
        #region Constants

        /// <summary>
        /// The grid is built with this many rows and columns and one container per cell, so there
        /// are two containers in all; UpdateRowAndColumnSizes can collapse cells beyond the
        /// layout's counts but never adds more.
        /// </summary>
        public const int MAX_ROWS = 2;
        public const int MAX_COLUMNS = 1;
        public const int TRADING_VIEW_MIN_WIDTH = 530;
        public const int TRADING_VIEW_MIN_HEIGHT = 310;

        #endregion

        #region Private/Protected Fields

        /// <summary>
        /// Set only through the Header property; when not empty it is appended after " - " to the
        /// header of a detached window.
        /// </summary>
        private string header = string.Empty;
        /// <summary>
        /// Filled once by InitializeOCXLayout in row-major order, so index 0 is row 0, column 0;
        /// every forwarding method below iterates this list.
        /// </summary>
        private List<ESPTradingViewsContainer> tradingViewsContainerList;
        /// <summary>
        /// Cached on the first currency-pair link update when tabbed windows are allowed, so the
        /// parent lookup runs only once.
        /// </summary>
        private TabControl tabControl;
        private string id;

        /// <summary>
        /// Animation duration in milliseconds (0 or 400), set by UpdateOCXLayout and read later by
        /// the animate methods when the dispatched resize runs, so a second call before that
        /// dispatch changes the duration the first one uses.
        /// </summary>
        private int layoutAnimationDelay;

        #endregion

       
        #region Events

        /// <summary>
        /// Re-raised from the containers' matching events with this window as the sender; the
        /// container handlers are attached in InitializePostLogin.
        /// </summary>
        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;
        public event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequested;
        public event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated;
        public event EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequested;

        #endregion

        #region Public

        public ESPTradingWindow()
        {
            // InitializeComponent must run first because Initialize adds rows, columns and
            // containers to the tradingWindow grid defined in the markup.
            InitializeComponent();
            Initialize();
        }
        public void InitializePostLogin(Control OwnerWindow)
        {
            foreach (ESPTradingViewsContainer TradingViewsContainer in tradingViewsContainerList)
            {
                // Removing each handler before adding it keeps a single subscription per container
                // if this method runs more than once, and the finally block makes sure the add
                // still happens even if a removal throws.
                try
                {
                    TradingViewsContainer.DealingViewConfigUpdated -= OnDealingViewConfigUpdated;
                    TradingViewsContainer.OrderSubmissionRequested -= OnOrderSubmissionRequested;
                }
                finally
                {
                    TradingViewsContainer.DealingViewConfigUpdated += OnDealingViewConfigUpdated;

                    TradingViewsContainer.OrderSubmissionRequested += OnOrderSubmissionRequested;
                }

                TradingViewsContainer.InitializePostLogin(OwnerWindow);
            }

            // Paired with the removal in ReleaseResources.
            PanelLinkHelper.CcyPairLinkUpdated += OnPanelLinkHelperCcyPairLinkUpdated;
        }

        public void RestoreLayout(ESPTradingWindowLayout LayoutObj)
        {
            // A null layout is replaced by a newly constructed one, so the lookup below has an
            // object to read.
            if (LayoutObj == null)
            {
                LayoutObj = new ESPTradingWindowLayout();
            }

            int rowIndex;
            int columnIndex;

            ESPTradingViewsContainerLayout ESPTradingViewsContainerLayoutObj;

            foreach (ESPTradingViewsContainer TradingViewsContainer in tradingViewsContainerList)
            {
                // Each container's saved layout is matched by the grid cell it currently occupies.
                rowIndex = Grid.GetRow(TradingViewsContainer);
                columnIndex = Grid.GetColumn(TradingViewsContainer);

                ESPTradingViewsContainerLayoutObj = GetFXTradingViewsContainerLayout(LayoutObj, rowIndex, columnIndex);

                // If restoring the matched layout throws, the error is logged and the default
                // container layout is tried once; a failure of that second attempt is swallowed so
                // the remaining containers are still restored.
                try
                {
                    TradingViewsContainer.RestoreLayout(ESPTradingViewsContainerLayoutObj);
                }
                catch (Exception Ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.Internal, "Exception at FXTradingWindow.RestoreLayout", Ex);

                    try
                    {
                        MessageLogger.Instance.LogMessage(MessageLogTypes.Internal, "Resotring layout using default layout.");

                        ESPTradingViewsContainerLayoutObj = AppData.Layout.DealingViews.GetDefaultFXTradingViewsContainerLayout();
                        TradingViewsContainer.RestoreLayout(ESPTradingViewsContainerLayoutObj);
                    }
                    catch (Exception) { }
                }
            }
        }

        public void CreateDefaultLayout()
        {

            int rowIndex;
            int columnIndex;

            ESPTradingViewsContainerLayout ESPTradingViewsContainerLayoutObj;

            foreach (ESPTradingViewsContainer TradingViewsContainer in tradingViewsContainerList)
            {
                rowIndex = Grid.GetRow(TradingViewsContainer);
                columnIndex = Grid.GetColumn(TradingViewsContainer);

                // Each container is restored from a newly constructed layout rather than a saved
                // one; on failure the same log-and-fallback to the default layout used in
                // RestoreLayout applies.
                ESPTradingViewsContainerLayoutObj = new ESPTradingViewsContainerLayout();

                try
                {
                    TradingViewsContainer.RestoreLayout(ESPTradingViewsContainerLayoutObj);
                }
                catch (Exception Ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.Internal, "Exception at FXTradingWindow.CreateDefaultLayout", Ex);

                    try
                    {
                        MessageLogger.Instance.LogMessage(MessageLogTypes.Internal, "Resotring layout using default layout.");

                        ESPTradingViewsContainerLayoutObj = AppData.Layout.DealingViews.GetDefaultFXTradingViewsContainerLayout();
                        TradingViewsContainer.RestoreLayout(ESPTradingViewsContainerLayoutObj);
                    }
                    catch (Exception) { }
                }
            }

            // An id is generated only when none is set, as "Tab-" followed by a unique identifier,
            // and assigning it through the property also pushes it to every container.
            if (string.IsNullOrEmpty(Id))
            { 
                Id = "Tab-" + BrameVan.Portable.Utils.CommonUtils.CreateUniqueViewIdentifier();
            }
        }

        public void ApplyTheme()
        {
            foreach (ESPTradingViewsContainer TradingViewsContainer in tradingViewsContainerList)
            {
                TradingViewsContainer.ApplyTheme();

                // A torn-off container sits directly inside a detachable window, whose style is
                // refreshed as well; attached containers have another parent and are skipped.
                // Errors from the restyle are ignored so the other containers still get themed.
                try
                {
                    FXIDetachableWindow parent = TradingViewsContainer.Parent as FXIDetachableWindow;
                    if (parent == null)
                    {
                        continue;
                    }

                    parent.SetWindowStyle();
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Forwards to every container in grid order, as the other Handle, Apply and Update methods
        /// here do.
        /// </summary>
        public void ApplySettings()
        {
            foreach (ESPTradingViewsContainer TradingViewsContainer in tradingViewsContainerList)
            {
                TradingViewsContainer.ApplySettings();
            }
        }

        /// <summary>
        /// updates tradingviews numbers formating
        /// </summary>
        public void HandleNumberFormattingChange()
        {
            foreach (ESPTradingViewsContainer TradingViewsContainer in tradingViewsContainerList)
            {
                TradingViewsContainer.HandleNumberFormattingChange();
            }
        }

        public void HandlePreferredProviderChange()
        {
            foreach (ESPTradingViewsContainer TradingViewsContainer in tradingViewsContainerList)
            {
                TradingViewsContainer.HandlePreferredProviderChange();
            }
        }

        public void DisplayOrderSubmissionStatus(OrderUpdatedEventArgs OrderUpdatedEventArgsObj)
        {
            foreach (ESPTradingViewsContainer TradingViewsContainer in tradingViewsContainerList)
            {
                TradingViewsContainer.DisplayOrderSubmissionStatus(OrderUpdatedEventArgsObj);
            }
        }

        public ESPTradingWindowLayout GetLayoutDetails()
        {
            ESPTradingWindowLayout LayoutObj = new ESPTradingWindowLayout();

            ESPTradingViewsContainerLayout ESPTradingViewsContainerLayoutObj;

            FXIDetachableWindow parent;
            foreach (ESPTradingViewsContainer TradingViewsContainer in tradingViewsContainerList)
            {
                ESPTradingViewsContainerLayoutObj = TradingViewsContainer.GetLayoutDetails();

                // An attached container records the grid cell it sits in.
                if (TradingViewsContainer.Attached)
                {
                    ESPTradingViewsContainerLayoutObj.RowIndex = Grid.GetRow(TradingViewsContainer);
                    ESPTradingViewsContainerLayoutObj.ColumnIndex = Grid.GetColumn(TradingViewsContainer);
                }
                else
                {
                    // A torn-off container takes the cell stored on its detachable window, so
                    // RestoreLayout can later match it to the same cell, along with the window's
                    // position, size, state and topmost flag. If no such window is found, only the
                    // container's own details are kept.
                    parent = UIHelpers.FindParent<FXIDetachableWindow>(TradingViewsContainer);
                    if (parent != null)
                    {
                        ESPTradingViewsContainerLayoutObj.RowIndex = parent.RowIndex;
                        ESPTradingViewsContainerLayoutObj.ColumnIndex = parent.ColumnIndex;

                        // Coordinates are truncated by the int cast, so a Left of 120.7 is saved
                        // as 120.
                        ESPTradingViewsContainerLayoutObj.Location = new ViewLocation((int)parent.Left, (int)parent.Top);
                        // Width is the window's full ActualWidth, but height is its ContentHeight.
                        ESPTradingViewsContainerLayoutObj.Size = new ViewSize((int)parent.ActualWidth, (int)parent.ContentHeight);
                        ESPTradingViewsContainerLayoutObj.WindowState = parent.WindowState.ToString();
                        ESPTradingViewsContainerLayoutObj.TopMost = parent.Topmost;
                    }
                }

                // One entry is added per container, so the result always holds MAX_ROWS ×
                // MAX_COLUMNS entries, two here.
                LayoutObj.ESPTradingViewsContainerLayoutList.Add(ESPTradingViewsContainerLayoutObj);
            }

            return LayoutObj;
        }

        public void ClearPrices()
        {
            foreach (ESPTradingViewsContainer TradingViewsContainer in tradingViewsContainerList)
            {
                TradingViewsContainer.ClearPrices();
            }
        }

        public void ReleaseResources()
        {
            FXIDetachableWindow Window;
            foreach (ESPTradingViewsContainer TradingViewsContainer in tradingViewsContainerList)
            {
                // Unhooks the handlers attached in InitializePostLogin.
                TradingViewsContainer.DealingViewConfigUpdated -= OnDealingViewConfigUpdated;
                TradingViewsContainer.OrderSubmissionRequested -= OnOrderSubmissionRequested;

                // A torn-off container's detachable window is closed before the container releases
                // its own resources.
                if (!TradingViewsContainer.Attached)
                {
                    Window = UIHelpers.FindParent<FXIDetachableWindow>(TradingViewsContainer);
                    if (Window != null)
                    {
                        TearOffHelper.CloseDetachedWindow(Window);
                    }
                }

                TradingViewsContainer.ReleaseResources();
            }

            PanelLinkHelper.CcyPairLinkUpdated -= OnPanelLinkHelperCcyPairLinkUpdated;
        }

        public void RestoreTearOffState()
        {
            // All containers restore their tear-off state in a first pass; only then are the
            // windows of those left detached brought to the front, so every window is raised after
            // all restores have run.
            foreach (ESPTradingViewsContainer pl in tradingViewsContainerList)
            {
                if (pl != null)
                {
                    pl.RestoreTearOffState();
                }
            }

            FXIDetachableWindow fxWin;
            foreach (ESPTradingViewsContainer tradingViewsContainerObj in tradingViewsContainerList)
            {
                if (!tradingViewsContainerObj.Attached)
                {
                    // Detached containers sit directly inside their window, so the direct Parent
                    // is checked here.
                    fxWin = tradingViewsContainerObj.Parent as FXIDetachableWindow;

                    if (fxWin != null)
                    {
                        fxWin.BringToFront();
                    }
                }
            }
        }
        #endregion

        #region Public Properties

        public string Id
        {
            get { return id; }
            set
            {
                // Each container receives the id in its FXTradingWindowId.
                id = value;
                foreach (ESPTradingViewsContainer TradingViewsContainer in tradingViewsContainerList)
                {
                    if (TradingViewsContainer != null)
                    {
                        TradingViewsContainer.FXTradingWindowId = id;
                    }
                }
            }
        }

        /// <summary>
        /// Write-only; the value is used only when a container is torn off.
        /// </summary>
        public string Header
        {
            set
            {
                if (header != value)
                {
                    header = value;
                }
            }
        }

        public FXIViews FXIView
        {
            get { return FXIViews.ESPTradingWindow; }
        }

        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
            foreach (ESPTradingViewsContainer container in tradingViewsContainerList)
            {
                container.UpdateTradingState(DisabledCcyPairs);
            }
        }

        public void EnablAdvancedTrading(bool Enable)
        {
            foreach (ESPTradingViewsContainer tradingViewsContainer in tradingViewsContainerList)
            {
                tradingViewsContainer.EnablAdvancedTrading(Enable);
            }
        }

        public void SetFocus()
        {
            // Focus goes to the first container, the one in row 0; when the list is null or empty
            // the call does nothing.
            if (tradingViewsContainerList != null)
            {
                if (tradingViewsContainerList.Count > 0)
                {
                    tradingViewsContainerList[0].SetFocus();
                }
            }
        }

        public void UpdateOCXLayout(bool AnimationRequired)
        {
            // With animation, resizing starts after 200 ms and each row or column animates over
            // 400 ms; without it, both values are 0, so the cells snap to their new size almost at
            // once.
            int delay = 0;

            layoutAnimationDelay = 0;

            if (AnimationRequired == true)
            {
                delay = 200;
                layoutAnimationDelay = 400;
            }

            // The wait runs on a separate task so the UI thread is not blocked, and the resize is
            // marshalled back through the Dispatcher because the grid's definitions belong to the
            // UI thread.
            new Task(() =>
                {
                    System.Threading.Thread.Sleep(delay);
                    this.Dispatcher.BeginInvoke(new Action(UpdateRowAndColumnSizes));
                }
            ).Start();
        }

        #endregion

        #region Private

        private void Initialize()
        {
            // The grid and its containers must exist before UpdateOCXLayout and the tear-off
            // wiring run, since both read them.
            this.InitializeOCXLayout();
            this.UpdateOCXLayout(false);

            // Uses the same remove-then-add pattern as InitializePostLogin, keeping one tear-off
            // handler per container.
            foreach (ESPTradingViewsContainer pl in tradingViewsContainerList)
            {
                try
                {
                    pl.TearOffButtonClicked -= OnTearOffButtonClicked;
                }
                finally
                {
                    pl.TearOffButtonClicked += OnTearOffButtonClicked;
                }
            }
        }

        private void InitializeOCXLayout()
        {
            tradingViewsContainerList = new List<ESPTradingViewsContainer>();

            // Every row and column starts at one star, so with two rows each takes half the height
            // until UpdateRowAndColumnSizes collapses one.
            for (int i = 0; i < MAX_ROWS; i++)
            {
                RowDefinition rowDefinition = new RowDefinition();
                rowDefinition.Height = new GridLength(1, GridUnitType.Star);
                tradingWindow.RowDefinitions.Add(rowDefinition);
            }

            for (int i = 0; i < MAX_COLUMNS; i++)
            {
                ColumnDefinition columnDefinition = new ColumnDefinition();
                columnDefinition.Width = new GridLength(1, GridUnitType.Star);
                tradingWindow.ColumnDefinitions.Add(columnDefinition);
            }

            for (int i = 0; i < MAX_ROWS; i++)
            {
                for (int j = 0; j < MAX_COLUMNS; j++)
                {
                    // Containers are created row by row and placed in the cell given by the loop
                    // indices; GetLayoutDetails and RestoreLayout later read that cell back.
                    ESPTradingViewsContainer TradingViewsContainer = new ESPTradingViewsContainer();

                    tradingViewsContainerList.Add(TradingViewsContainer);
                    tradingWindow.Children.Add(TradingViewsContainer);

                    Grid.SetRow(TradingViewsContainer, i);
                    Grid.SetColumn(TradingViewsContainer, j);
                }
            }
        }

        private void UpdateRowAndColumnSizes()
        {

            // A row at or beyond the current layout's row count is animated to zero height, and a
            // row inside it that is at zero is animated back to one star; rows already in the
            // wanted state are left alone. With a row count of 1, row 1 goes from 1 to 0 star; if
            // the count later becomes 2, it returns from 0 to 1 star.
            for (int rowCounter = 0; rowCounter < tradingWindow.RowDefinitions.Count; rowCounter++)
            {
                if (rowCounter >= AppData.CurrentLayout.TradingWindowRowCount)
                {
                    if (tradingWindow.RowDefinitions[rowCounter].Height.Value != 0)
                    {
                        AnimateRowHeight(tradingWindow.RowDefinitions[rowCounter], false);
                    }
                }
                else
                {
                    if (tradingWindow.RowDefinitions[rowCounter].Height.Value == 0)
                    {
                        AnimateRowHeight(tradingWindow.RowDefinitions[rowCounter], true);
                    }
                }
            }

            // Columns follow the same rule against the layout's column count.
            for (int columnCounter = 0; columnCounter < tradingWindow.ColumnDefinitions.Count; columnCounter++)
            {
                if (columnCounter >= AppData.CurrentLayout.TradingWindowColumnCount)
                {
                    if (tradingWindow.ColumnDefinitions[columnCounter].Width.Value != 0)
                    {
                        AnimateColumnWidth(tradingWindow.ColumnDefinitions[columnCounter], false);
                    }
                }
                else
                {
                    if (tradingWindow.ColumnDefinitions[columnCounter].Width.Value == 0)
                    {
                        AnimateColumnWidth(tradingWindow.ColumnDefinitions[columnCounter], true);
                    }
                }
            }
        }

        private void AnimateRowHeight(RowDefinition Row, bool CompactMode)
        {
            GridLengthAnimation gridLengthAnimation = new GridLengthAnimation();

            // CompactMode swaps From and To: true grows the row from 0 to 1 star, false shrinks it
            // from 1 to 0, over layoutAnimationDelay milliseconds.
            gridLengthAnimation.From = new GridLength(CompactMode ? 0 : 1, GridUnitType.Star);

            gridLengthAnimation.To = new GridLength(CompactMode ? 1 : 0, GridUnitType.Star);
            gridLengthAnimation.Duration = new TimeSpan(0, 0, 0, 0, layoutAnimationDelay);

            Row.BeginAnimation(RowDefinition.HeightProperty, gridLengthAnimation);
        }
        private void AnimateColumnWidth(ColumnDefinition Column, bool CompactMode)
        {
            GridLengthAnimation gridLengthAnimation = new GridLengthAnimation();

            // Works like AnimateRowHeight, applied to a column's width.
            gridLengthAnimation.From = new GridLength(CompactMode ? 0 : 1, GridUnitType.Star);

            gridLengthAnimation.To = new GridLength(CompactMode ? 1 : 0, GridUnitType.Star);
            gridLengthAnimation.Duration = new TimeSpan(0, 0, 0, 0, layoutAnimationDelay);

            Column.BeginAnimation(ColumnDefinition.WidthProperty, gridLengthAnimation);
        }

        private ESPTradingViewsContainerLayout GetFXTradingViewsContainerLayout(ESPTradingWindowLayout LayoutObj, int RowIndex, int ColumnIndex)
        {
            ESPTradingViewsContainerLayout fxTradingViewsContainerLayoutObj = null;

            // If several entries share a cell, the first non-null one in the list wins.
            foreach (ESPTradingViewsContainerLayout tempObj in LayoutObj.ESPTradingViewsContainerLayoutList)
            {
                if (tempObj != null)
                {
                    if (tempObj.RowIndex == RowIndex && tempObj.ColumnIndex == ColumnIndex)
                    {
                        fxTradingViewsContainerLayoutObj = tempObj;
                        break;
                    }
                }
            }

            // When no entry matches the cell, the miss is logged and the application's default
            // container layout is returned instead.
            if (fxTradingViewsContainerLayoutObj == null)
            {
                MessageLogger.Instance.LogMessage("FXTradingViewsContainerLayout not found for RowIndex:" + RowIndex + ", ColumnIndex:" + ColumnIndex);
                fxTradingViewsContainerLayoutObj = AppData.Layout.DealingViews.GetDefaultFXTradingViewsContainerLayout();
            }

            return fxTradingViewsContainerLayoutObj;
        }

        private void AttachTradingViewsContainer(ESPTradingViewsContainer TradingViewsContainer)
        {
            try
            {
                // Only a container that sits inside a detachable window can be reattached;
                // otherwise nothing happens.
                FXIDetachableWindow parent = UIHelpers.FindParent<FXIDetachableWindow>(TradingViewsContainer);
                if (parent == null)
                {
                    return;
                }

                // The container is removed from the window's content before it is added to the
                // grid, since a WPF element can have only one logical parent. It goes back into
                // the cell the window remembered.
                parent.RemoveContent();
                parent.Visibility = Visibility.Collapsed;

                Grid.SetRow(TradingViewsContainer, parent.RowIndex);
                Grid.SetColumn(TradingViewsContainer, parent.ColumnIndex);

                tradingWindow.Children.Add(TradingViewsContainer);

                TradingViewsContainer.Attached = true;

                // With tabbed trading windows, the tab holding this grid is selected so the
                // reattached container is visible.
                if (AppData.UserPermissionsObj.AllowTabbedTradingWindows)
                {
                    TabItem tabItem = tradingWindow.ParentOfType<TabItem>();
                    if (tabItem != null && !tabItem.IsSelected)
                    {
                        tabItem.IsSelected = true;
                    }
                }

                // The main window is restored and activated so the reattached container is in
                // view.
                if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                {
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                }

                if (Application.Current.MainWindow.IsActive == false)
                {
                    Application.Current.MainWindow.Activate();
                }

                // The emptied detachable window is closed last, after the container has moved; any
                // exception along the way is logged and the remaining steps are skipped.
                TearOffHelper.CloseDetachedWindow(parent);
            }
            catch (Exception Ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Internal, "Exception at AttachTradingViewsContainer ", Ex);
            }
        }

        #endregion

        #region Event Handlers

        private void OnTearOffButtonClicked(object sender, TearOffEventArgs e)
        {
            ESPTradingViewsContainer TradingViewsContainer = sender as ESPTradingViewsContainer;

            if (TradingViewsContainer == null)
            {
                return;
            }

            // TearOffState true means detach. The arguments carry the grid, the container, a
            // resizable mode, an optional header suffix (header "Main" gives " - Main") and the
            // container's current cell, which the detachable window keeps for reattaching and for
            // saving layouts. False reattaches.
            if (e.TearOffState)
            {
                e.ParentControl = tradingWindow;
                e.DetachPanel = TradingViewsContainer;
                e.ResizeModeType = ResizeMode.CanResize;
                if (!string.IsNullOrEmpty(header))
                {
                    e.Header = " - " + header;
                }

                e.RowIndex = Grid.GetRow(TradingViewsContainer);
                e.ColumnIndex = Grid.GetColumn(TradingViewsContainer);

                TearOffHelper.DetachPanel(e);

                // Attached is cleared only after DetachPanel returns; GetLayoutDetails,
                // ReleaseResources and RestoreTearOffState branch on this flag.
                TradingViewsContainer.Attached = false;
            }
            else
            {
                AttachTradingViewsContainer(TradingViewsContainer);
            }
        }

        private void OnTradingViewContainerLoaded(object sender, RoutedEventArgs e)
        {
            // Acts only when the sender is a Window, which is then shown in the taskbar.
            Window window = sender as Window;

            if (window != null)
            {
                window.ShowInTaskbar = true;
            }
        }

        void OnDealingViewConfigUpdated(object sender, DealingViewConfigUpdateEventArgs e)
        {
            // Re-raises the container's event with this window as the sender, so subscribers see
            // the window rather than the individual container.
            if (DealingViewConfigUpdated != null)
            {
                DealingViewConfigUpdated(this, e);
            }
        }

        void OnOrderSubmissionRequested(object sender, OrderSubmitRequestEventArgs e)
        {
            // Same re-raise for order submissions coming from any container.
            if (OrderSubmissionRequested != null)
            {
                OrderSubmissionRequested(this, e);
            }
        }

        private void OnPanelLinkHelperCcyPairLinkUpdated(object sender, CcyPairLinkEventArgs e)
        {
            // With tabbed trading windows, a link update is ignored unless this window's tab is
            // the selected one, so only the visible tab follows a linked currency pair. Without
            // tabs, or when no tab control is found, every container is updated.
            if (AppData.UserPermissionsObj.AllowTabbedTradingWindows)
            {
                TabItem tabItem = this.Parent as TabItem;
                if (tabControl == null)
                {
                    tabControl = tabItem.ParentOfType<TabControl>();
                }

                if (tabControl != null)
                {
                    if (tabControl.SelectedItem != tabItem)
                    {
                        return;
                    }
                }
            }

            foreach (ESPTradingViewsContainer container in tradingViewsContainerList)
            {
                container.HandleCcyPairLinkUpdated(e);
            }
        }

        #endregion
    }
}

/*
 * Builds a one-row grid of two equal star-width columns, puts a trading window in each and
 * subscribes to four of its events. Most public calls (theme, settings, prices, trading state,
 * tear-off, advanced trading) go to every window in column order. Layout saving and restoring meet
 * in the column index: GetLayoutDetails records each window's grid column, and RestoreLayout uses
 * that index to give each saved window layout back to its window. Config, order and batch-order
 * events are raised again with the window as sender, while swap-point clicks are handled inside
 * the container. ReleaseResources detaches the handlers before each window releases its own
 * resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using BrameVan;
using BrameVan.Common.OrderManagement;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    /// <summary>
    /// Holds the trading windows of one dealing-page tab, side by side (one per column, as the
    /// saved FXTradingWindowContainerLayout lists them), and hands their events on to
    /// DealingViewsController, which registers the container as one dealing view.
    /// </summary>
    public class FXTradingWindowContainer : UserControl, IDealingViewBase
    {
        /// <summary>Two windows, one per column; the OCX migration and the RFS panel link expect two.</summary>
        private const int TRADING_WINDOW_COUNT = 2;

        /// <summary>
        /// The container's only content; UpdateColumnSizes resizes its column definitions to show
        /// or hide windows.
        /// </summary>
        private Grid mainGrid;
        /// <summary>
        /// Filled in column order by the constructor, so list index equals grid column;
        /// RestoreLayout indexes this list with a saved ColumnIndex.
        /// </summary>
        private List<FXTradingWindow> tradingWindows = new List<FXTradingWindow>();
        /// <summary>
        /// Kept only so GetRFSPanelLinkController can return it; every window receives the same
        /// controller.
        /// </summary>
        private RFSPanelLinkController rfsPanelLinkController;
        /// <summary>
        /// Only written out, as the layout Name, by GetLayoutDetails.
        /// </summary>
        private string header;
        private string id;

        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;
        public event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequested;
        public event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated;
        public event EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequested;

        public FXTradingWindowContainer()
        {
            mainGrid = new Grid();
            this.Content = mainGrid;

            // Each column starts at 1 star, so both windows begin with half the width;
            // UpdateColumnSizes sets a column to 0 stars to hide its window.
            for (int column = 0; column < TRADING_WINDOW_COUNT; column++)
            {
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                FXTradingWindow TradingWindow = new FXTradingWindow();
                // The grid has no row definitions, so every window sits in its single row and
                // GetLayoutDetails saves RowIndex 0.
                Grid.SetRow(TradingWindow, 0);
                Grid.SetColumn(TradingWindow, column);
                mainGrid.Children.Add(TradingWindow);
                tradingWindows.Add(TradingWindow);

                // These four subscriptions are the ones ReleaseResources removes; a handler added
                // here must also be removed there.
                TradingWindow.DealingViewConfigUpdated += OnDealingViewConfigUpdated;
                TradingWindow.OrderSubmissionRequested += OnOrderSubmissionRequested;
                TradingWindow.OrderBatchSubmissionRequested += OnOrderBatchSubmissionRequested;
                // Swap-point clicks are not raised again outside; OnSwapPointControlClicked
                // handles them across this tab's windows.
                TradingWindow.SwapPointControlClicked += OnSwapPointControlClicked;
            }
        }

        /// <summary>
        /// Tab id; panel links and saved layouts are keyed by it. It is handed on to the ESP window
        /// of each trading window, whose views link their pairs under it.
        /// </summary>
        public string Id
        {
            get { return id; }
            set
            {
                // Stored before the loop, so the getter already returns the new id while the child
                // windows are updated.
                id = value;

                foreach (FXTradingWindow TradingWindow in tradingWindows)
                {
                    // OfType skips every child window that is not an ESPTradingWindow, so only ESP
                    // windows receive the id.
                    foreach (ESPTradingWindow EspTradingWindow in TradingWindow.GetTradingChildWindows().OfType<ESPTradingWindow>())
                    {
                        EspTradingWindow.Id = value;
                    }
                }
            }
        }

        public string Header
        {
            set
            {
                // Stored for GetLayoutDetails, which saves it as the layout Name.
                header = value;

                foreach (FXTradingWindow TradingWindow in tradingWindows)
                {
                    TradingWindow.Header = value;
                }
            }
        }

        public FXIViews FXIView
        {
            // A constant, so the container reports the same view kind as a single trading window.
            get { return FXIViews.FXTradingWindow; }
        }

        public List<FXTradingWindow> GetTradingWindows()
        {
            // Returns the field itself rather than a copy, so changes made by a caller alter the
            // list every forwarding loop uses.
            return tradingWindows;
        }

        public void SetRFSPanelLinkController(RFSPanelLinkController RFSPanelLinkController)
        {
            rfsPanelLinkController = RFSPanelLinkController;

            foreach (FXTradingWindow TradingWindow in tradingWindows)
            {
                TradingWindow.SetRFSPanelLinkController(RFSPanelLinkController);
            }
        }

        public RFSPanelLinkController GetRFSPanelLinkController()
        {
            return rfsPanelLinkController;
        }

        public void InitializePostLogin(Control OwnerWindow)
        {
            foreach (FXTradingWindow TradingWindow in tradingWindows)
            {
                TradingWindow.InitializePostLogin(OwnerWindow);
            }
        }

        public void CreateDefaultLayout()
        {
            foreach (FXTradingWindow TradingWindow in tradingWindows)
            {
                TradingWindow.CreateDefaultLayout();
            }
        }

        /// <summary>
        /// Restores the windows from the saved container layout with this container's id: the main
        /// container layout when the id is blank or matches it, otherwise the tab of that id. A
        /// container with no saved layout gets the default layout.
        /// </summary>
        public void RestoreLayout()
        {
            // With no application layout, DealingViews stays null, no container layout is found
            // and the default layout is created.
            DealingViewsLayout DealingViews = AppData.Layout != null ? AppData.Layout.DealingViews : null;
            FXTradingWindowContainerLayout ContainerLayout = null;

            if (DealingViews != null)
            {
                // A blank Id, or one equal to the main container layout's id, takes the main
                // layout; e.g. Id "T2" against a main layout with id "T1" searches the tab
                // collection for "T2". With no main layout object the tab collection is searched,
                // even for a blank Id.
                if (DealingViews.FXTradingWindowContainerLayoutObj != null
                    && (String.IsNullOrEmpty(Id) || Id == DealingViews.FXTradingWindowContainerLayoutObj.Id))
                {
                    ContainerLayout = DealingViews.FXTradingWindowContainerLayoutObj;
                }
                else
                {
                    ContainerLayout = DealingViews.FXTradingWindowContainerTabCollection.FirstOrDefault(x => x != null && x.Id == Id);
                }
            }

            // A layout that is found but lists no windows also falls back to the default layout.
            if (ContainerLayout == null || ContainerLayout.FXTradingWindowLayoutList.Count == 0)
            {
                CreateDefaultLayout();
                return;
            }

            foreach (FXTradingWindowLayout WindowLayout in ContainerLayout.FXTradingWindowLayoutList)
            {
                // Null entries and column indexes outside 0 to tradingWindows.Count - 1 are
                // skipped, e.g. ColumnIndex 2 with two windows; a window with no matching entry is
                // left as it is.
                if (WindowLayout != null && WindowLayout.ColumnIndex >= 0 && WindowLayout.ColumnIndex < tradingWindows.Count)
                {
                    tradingWindows[WindowLayout.ColumnIndex].RestoreLayout(WindowLayout);
                }
            }
        }

        public FXTradingWindowContainerLayout GetLayoutDetails()
        {
            FXTradingWindowContainerLayout ContainerLayout = new FXTradingWindowContainerLayout();
            // Id may be null or empty here; RestoreLayout then matches it against the main
            // container layout.
            ContainerLayout.Id = Id;
            ContainerLayout.Name = header;

            foreach (FXTradingWindow TradingWindow in tradingWindows)
            {
                FXTradingWindowLayout WindowLayout = TradingWindow.GetLayoutDetails();
                // Row and column are read from the grid, as set in the constructor, so they line
                // up with the indexes RestoreLayout expects.
                WindowLayout.RowIndex = Grid.GetRow(TradingWindow);
                WindowLayout.ColumnIndex = Grid.GetColumn(TradingWindow);
                ContainerLayout.FXTradingWindowLayoutList.Add(WindowLayout);
            }

            return ContainerLayout;
        }

        public void ApplyTheme()
        {
            foreach (FXTradingWindow TradingWindow in tradingWindows)
            {
                TradingWindow.ApplyTheme();
            }
        }

        public void ApplySettings()
        {
            foreach (FXTradingWindow TradingWindow in tradingWindows)
            {
                TradingWindow.ApplySettings();
            }
        }

        public void DisplayOrderSubmissionStatus(OrderUpdatedEventArgs OrderUpdatedEventArgsObj)
        {
            foreach (FXTradingWindow TradingWindow in tradingWindows)
            {
                TradingWindow.DisplayOrderSubmissionStatus(OrderUpdatedEventArgsObj);
            }
        }

        public void ClearPrices()
        {
            foreach (FXTradingWindow TradingWindow in tradingWindows)
            {
                TradingWindow.ClearPrices();
            }
        }

        public void ReleaseResources()
        {
            foreach (FXTradingWindow TradingWindow in tradingWindows)
            {
                // Removes the four handlers the constructor attached, so the windows no longer
                // forward their events through this container.
                TradingWindow.DealingViewConfigUpdated -= OnDealingViewConfigUpdated;
                TradingWindow.OrderSubmissionRequested -= OnOrderSubmissionRequested;
                TradingWindow.OrderBatchSubmissionRequested -= OnOrderBatchSubmissionRequested;
                TradingWindow.SwapPointControlClicked -= OnSwapPointControlClicked;
                TradingWindow.ReleaseResources();
            }
        }

        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
            foreach (FXTradingWindow TradingWindow in tradingWindows)
            {
                TradingWindow.UpdateTradingState(DisabledCcyPairs);
            }
        }

        public void HandlePreferredProviderChange()
        {
            foreach (FXTradingWindow TradingWindow in tradingWindows)
            {
                TradingWindow.HandlePreferredProviderChange();
            }
        }

        public void HandleNumberFormattingChange()
        {
            foreach (FXTradingWindow TradingWindow in tradingWindows)
            {
                TradingWindow.HandleNumberFormattingChange();
            }
        }

        public void EnablAdvancedTrading(bool Enable)
        {
            foreach (FXTradingWindow TradingWindow in tradingWindows)
            {
                TradingWindow.EnablAdvancedTrading(Enable);
            }
        }

        public void RestoreTearOffState()
        {
            foreach (FXTradingWindow TradingWindow in tradingWindows)
            {
                TradingWindow.RestoreTearOffState();
            }
        }

        /// <summary>
        /// Shows as many trading windows as the current layout has columns (two extended, one
        /// compact), as ESPTradingWindow.UpdateOCXLayout does with its rows: with animation the
        /// change starts after 200 ms and runs 400 ms, otherwise it is immediate.
        /// </summary>
        public void UpdateOCXLayout(bool AnimationRequired)
        {
            // Each window updates its own layout first; the container's column sizes follow after
            // the delay.
            foreach (FXTradingWindow TradingWindow in tradingWindows)
            {
                TradingWindow.UpdateOCXLayout(AnimationRequired);
            }

            // With animation, the column change waits 200 ms and then animates for 400 ms; without
            // it both are 0, so the column widths jump at once.
            int delay = AnimationRequired ? 200 : 0;
            int duration = AnimationRequired ? 400 : 0;

            // The wait runs on a separate task so it does not hold up the UI thread; the column
            // change is sent back with Dispatcher.BeginInvoke because the grid belongs to the UI
            // thread.
            new Task(() =>
                {
                    System.Threading.Thread.Sleep(delay);
                    this.Dispatcher.BeginInvoke(new Action(() => UpdateColumnSizes(duration)));
                }
            ).Start();
        }

        /// <summary>
        /// Columns beyond the layout's trading window column count collapse to 0 stars, the others
        /// take 1 star; only columns whose size must change are animated.
        /// </summary>
        private void UpdateColumnSizes(int Duration)
        {
            // E.g. TradingWindowColumnCount 1 keeps column 0 and hides column 1; a count of 2
            // shows both columns.
            for (int columnCounter = 0; columnCounter < mainGrid.ColumnDefinitions.Count; columnCounter++)
            {
                ColumnDefinition Column = mainGrid.ColumnDefinitions[columnCounter];
                bool show = columnCounter < AppData.CurrentLayout.TradingWindowColumnCount;

                // A non-zero width counts as shown; a column already in the wanted state is left
                // alone, e.g. column 0 at 1 star with count 1.
                if (show == (Column.Width.Value != 0))
                {
                    continue;
                }

                GridLengthAnimation gridLengthAnimation = new GridLengthAnimation();
                // Hiding animates from 1 to 0 stars and showing from 0 to 1; a Duration of 0
                // applies the end value at once.
                gridLengthAnimation.From = new GridLength(show ? 0 : 1, GridUnitType.Star);
                gridLengthAnimation.To = new GridLength(show ? 1 : 0, GridUnitType.Star);
                gridLengthAnimation.Duration = new TimeSpan(0, 0, 0, 0, Duration);

                Column.BeginAnimation(ColumnDefinition.WidthProperty, gridLengthAnimation);
            }
        }

        private void OnDealingViewConfigUpdated(object sender, DealingViewConfigUpdateEventArgs e)
        {
            // The window is passed on as sender, not the container, so listeners can tell which
            // window raised the event.
            if (DealingViewConfigUpdated != null)
            {
                DealingViewConfigUpdated(sender, e);
            }
        }

        private void OnOrderSubmissionRequested(object sender, OrderSubmitRequestEventArgs e)
        {
            if (OrderSubmissionRequested != null)
            {
                OrderSubmissionRequested(sender, e);
            }
        }

        private void OnOrderBatchSubmissionRequested(object sender, OrderBatchSubmitRequestEventArgs e)
        {
            if (OrderBatchSubmissionRequested != null)
            {
                OrderBatchSubmissionRequested(sender, e);
            }
        }

        /// <summary>
        /// A swap-points click in one window's RFS board sets the tenors of the RFS swap view in
        /// the other windows of this tab.
        /// </summary>
        private void OnSwapPointControlClicked(object sender, SwapPointsLinkEventArgs e)
        {
            foreach (FXTradingWindow TradingWindow in tradingWindows)
            {
                // The clicked window is skipped, as are windows without an RFS trading window.
                if (TradingWindow != sender && TradingWindow.RFSTradingWindowObj != null)
                {
                    TradingWindow.RFSTradingWindowObj.SetTenorFromSwapPointsView(e);
                }
            }
        }
    }
}

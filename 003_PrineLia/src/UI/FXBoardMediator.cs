using BrameVan.Portable.Utils;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;


namespace PrineLia.UI
{
    /// <summary>
    /// Coordinates the toolbar, the board view and the detachable window so the window size and
    /// minimum size follow the number of price grids and the auto-arrange mode.
    /// </summary>
    public class FXBoardMediator 
    {
        #region const variables
        private const int MAX_CCY_PAIRS = 48;
        #endregion

        #region Public members

        /// <summary>
        /// In pixels
        /// </summary>
        public readonly double NON_CLIENT_AREA_HEIGHT;

        /// <summary>
        /// In pixels
        /// </summary>
        public readonly double NON_CLIENT_AREA_WIDTH;
        #endregion

        #region Private members
        private FXBoardToolbar fxBoardToolbar;
        private FXBoardView fxBoardView;
        private FXIDetachableWindow window;
        private double previousWindowHeight;
        private double previousWindowWidth;
        private Point defaultLocation;
        #endregion

        #region Constructors
        /// <summary>
        /// Mediator class acts as the brain between the toolbar and view. 
        /// To arrange the board accroding to mode selected, set IsAutoArrangeOn false or else true. 
        /// The mediator class adjust the window sizes based on the mode selected.
        /// </summary>
        /// <param name="FXBoardToolbar">An instance of FXBoardToolbar</param>
        /// <param name="FXBoardView">An instance of FXBoardView</param>
        /// <param name="Window">An instance of FXIDetachableWindow</param>
        /// <param name="InitialSize">An the inital window size</param>
        public FXBoardMediator(FXBoardToolbar FXBoardToolbar, FXBoardView FXBoardView, FXIDetachableWindow Window, Size InitialSize, Point Location, bool IsAutoArrangeOn)
        {
            this.fxBoardToolbar = FXBoardToolbar;
            this.fxBoardView = FXBoardView;
            this.window = Window;
            // The mode lives on the toolbar toggle, so this setter checks or unchecks it without
            // raising its Checked or Unchecked handlers.
            this.IsAutoArrangeOn = IsAutoArrangeOn;

            // Adds 26 pixels of height and 2 of width on top of the window's own non-client area,
            // so these public values are larger than the ones used for the cached initial size
            // just below.
            NON_CLIENT_AREA_HEIGHT = FXIDetachableWindow.NON_CLIENT_AREA_HEIGHT + 26;
            NON_CLIENT_AREA_WIDTH = FXIDetachableWindow.NON_CLIENT_AREA_WIDTH + 2;

            // The cached size starts as the client size plus the window's own non-client area; a
            // later difference from the actual window size is what triggers resizing after a user
            // drag.
            this.previousWindowHeight = InitialSize.Height + FXIDetachableWindow.NON_CLIENT_AREA_HEIGHT;
            this.previousWindowWidth = InitialSize.Width + FXIDetachableWindow.NON_CLIENT_AREA_WIDTH;

            this.defaultLocation = Location;

            Initialize();
        }
        #endregion

        #region Private methods
        private void Initialize()
        {
            window.Loaded += OnWindowLoaded;
            // The mediator follows the board when it is moved to another detached window, so it
            // must hear about window swaps.
            TearOffHelper.FXIDetachedWindowChanged += OnFXIDetachedWindowChanged;
        }

        /// <summary>
        /// Number of maximum rows which can fit in the visible WorkArea
        /// In other words, if window is maximized or moved to left or top side of the screen, how many FXPriceGrids can fit in the screen vertically.
        /// </summary>
        /// <returns></returns>
        private int GetMaximumVisibleRows()
        {
            Point pt = GetWindowPosition();
            double workAreaHeight = SystemParameters.WorkArea.Height;
            double availableWindowHeight = workAreaHeight - NON_CLIENT_AREA_HEIGHT;
            Size size = fxBoardView.GetFXPriceGridSize();

            int rupees = 1;

            // When the work area is no larger than a single grid, the result stays at 1, so the
            // value is never 0 and never a divisor of zero later on.
            if (availableWindowHeight > (size.Height))
            {
                // The count is rounded down, so only rows that fully fit are counted. For example,
                // 1000 available pixels over a 109-pixel grid gives 9.17, so 9 rows; 1040 gives
                // 9.54, also 9 rows.
                rupees = ((int)Math.Floor((double)((double)availableWindowHeight / (double)(size.Height))));
            }
            return rupees;
        }

        /// <summary>
        /// Number of maximum columns which can fit in the visible WorkArea
        /// In other words, if window is maximized or moved to left or top side of the screen, how many FXPriceGrids can fit in the screen horizontally.
        /// </summary>
        /// <returns></returns>
        private int GetMaximumVisibleColumns()
        {
            Point pt = GetWindowPosition();
            double workAreaWidth = SystemParameters.WorkArea.Width;
            double availableWindowWidth = workAreaWidth - NON_CLIENT_AREA_WIDTH;
            Size size = fxBoardView.GetFXPriceGridSize();
            int rupees = 1;

            if (availableWindowWidth > (size.Width))
            {
                // Rounds down the same way as the row count. For example, 1900 pixels over
                // 254-pixel grids gives 7.48, so 7 columns.
                rupees = ((int)Math.Floor((double)((double)availableWindowWidth / (double)(size.Width))));
            }

            return rupees;
        }
        /// <summary>
        /// Number of minimum rows in the FXBoard. Needs to be considered from the maximum number of columns whcih can fit in the visible WorkArea.
        /// </summary>
        /// <returns></returns>
        private int GetMinimumRows()
        {
            int visibleColumns = GetMaximumVisibleColumns();
            int FXPriceGridCount = fxBoardView.GetFXPriceGridCount();

            // Ceiling division of the grid count by the visible columns. For example, 10 grids
            // over 4 columns gives 3 rows.
            int minRows = GetRowOrColumnCount(visibleColumns, FXPriceGridCount);

            return minRows;
        }

        /// <summary>
        /// Number of minimum columns in the FXBoard. Needs to be considered from the maximum number of rows whcih can fit in the visible WorkArea.
        /// </summary>
        /// <returns></returns>
        private int GetMinimumColumns()
        {
            int visibleRows = GetMaximumVisibleRows();
            int FXPriceGridCount = fxBoardView.GetFXPriceGridCount();

            int minColumns = GetRowOrColumnCount(visibleRows, FXPriceGridCount);
            return minColumns;
        }

        /// <summary>
        /// Computes the required Number of Rows or Columns
        /// </summary>
        /// <param name="RowOrColumn">either rows or columns</param>
        /// <param name="ControlsCount">FXPriceGridCount</param>
        /// <returns></returns>
        private int GetRowOrColumnCount(int RowOrColumn, int ControlsCount)
        {
            int count = 1;

            // When the grids fit in one row or column, or there are none, the result is 1.
            // RowOrColumn must be non-zero; both callers return at least 1.
            if (RowOrColumn < ControlsCount)
            {
                count = ControlsCount / RowOrColumn;
                if (ControlsCount % RowOrColumn != 0)
                {
                    count += 1;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the screen position of FXIDetachable Window
        /// </summary>
        /// <returns></returns>
        private Point GetWindowPosition()
        {
            Point pt = defaultLocation;
            // Before the window is loaded, PointToScreen cannot be used, so the location passed to
            // the constructor is returned instead.
            if (window.IsLoaded)
            {
                try
                {
                    // If this call fails, the error is logged and the default location is
                    // returned, so callers always get a point.
                    pt = window.PointToScreen(new Point(0, 0));
                }
                catch (Exception ex)
                {
                    BrameVan.Portable.Utils.MessageLogger.Instance.LogMessage(BrameVan.Portable.Utils.MessageLogTypes.ERROR, BrameVan.Portable.Utils.LogLevels.HIGH, "Failed to get FXBoard detached window position");
                    BrameVan.Portable.Utils.MessageLogger.Instance.LogMessage(BrameVan.Portable.Utils.MessageLogTypes.ERROR, BrameVan.Portable.Utils.LogLevels.DEBUGGING, "Failed to get FXBoard detached window position" + ex.ToString());
                }
            }
            return pt;
        }

        /// <summary>
        /// Pop up Alert for FXIBoard
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="AlertImage"></param>
        private void ShowAlertWindow(string Message, AlertImages AlertImage)
        {
            FXIAlertWindow alertWindow = new FXIAlertWindow(window.HeaderText, Message, AlertImage);
            alertWindow.Height = 150;
            alertWindow.Width = 450;
            alertWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // The alert is owned by the application's main window and not by the board window,
            // because the board window may be detached.
            alertWindow.Owner = System.Windows.Application.Current.MainWindow;
            alertWindow.IsTopmost = true;
            alertWindow.ShowDialog(true);
        }

        /// <summary>
        /// Sets FXBoard Window Height
        /// </summary>
        /// <param name="height"></param>
        private void SetWindowHeight(double Height)
        {
            // Both branches currently set the same minimum size; the window's minimum is refreshed
            // before the new size is assigned, so the new size is checked against the current grid
            // count.
            if (!IsAutoArrangeOn)
            {
                SetAutoArrangeOffMinSize();
            }
            else
            {
                SetAutoArrangeOnMinSize();
            }

            //To avoid the multiple function calls after auto arrange / actual window resize, caching the window height
            previousWindowHeight = Height;

            window.Height = Height;
        }

        /// <summary>
        /// Sets FXBoard Window Width.
        /// </summary>
        /// <param name="width"></param>
        private void SetWindowWidth(double Width)
        {
            if (!IsAutoArrangeOn)
            {
                SetAutoArrangeOffMinSize();
            }
            else
            {
                SetAutoArrangeOnMinSize();
            }
            //To avoid the multiple function calls after auto arrange / actual window resize, caching the window width
            previousWindowWidth = Width;

            window.Width = Width;
        }

        /// <summary>
        /// Updates FXBoard Window Size after Auto Arrange
        /// </summary>
        private void UpdateWindowSizeAfterAutoArrange()
        {
            // True when the user resized the window since the last size this class set; otherwise
            // the wrap panel is not measured again.
            bool previousWindowSize = ((window.Width != previousWindowWidth) || (window.Height != previousWindowHeight));

            if (fxBoardToolbar.IsAutoArrangeOn)
            {
                if (previousWindowSize)
                {
                    Size wrapPanelSize = fxBoardView.GetWrapPenelSize();

                    SetAutoArrangeOnMinSize();
                    // Height is set before width here, while EnableAutoArrange sets width first.
                    SetWindowHeight(wrapPanelSize.Height + NON_CLIENT_AREA_HEIGHT);
                    SetWindowWidth(wrapPanelSize.Width + NON_CLIENT_AREA_WIDTH);
                }
            }
        }

        /// <summary>
        /// Sets the minimum size for FXBoard.
        /// </summary>
        private void SetAutoArrangeOnMinSize()
        {
            var minSize = GetFXBoardMinSize();
            window.MinWidth = minSize.Width + NON_CLIENT_AREA_WIDTH;
            window.MinHeight = minSize.Height + NON_CLIENT_AREA_HEIGHT;
        }

        /// <summary>
        /// Sets the minimum size for FXBoard..
        /// </summary>
        private void SetAutoArrangeOffMinSize()
        {
            var minSize = GetFXBoardMinSize();
            window.MinWidth = minSize.Width + NON_CLIENT_AREA_WIDTH;
            window.MinHeight = minSize.Height + NON_CLIENT_AREA_HEIGHT;
        }
        #endregion

        #region Windows events
        private void OnFXIDetachedWindowChanged(object sender, FXIDetachedWindowChangedEventArgs e)
        {
            // Only a swap away from the window this mediator currently tracks is followed; other
            // windows' swaps are ignored.
            if (e.OldWindow == window)
            {
                window = e.NewWindow;
                // The new window is already loaded, so its Loaded event will not fire; the handler
                // is called directly to add the message hook to it.
                OnWindowLoaded(e.NewWindow, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Intialize when FXIDetachableWindow is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Window wnd = sender as Window;
                if (null != wnd)
                {
                    System.Windows.Interop.HwndSource source = PresentationSource.FromVisual(wnd) as System.Windows.Interop.HwndSource;
                    // Hooks the native message loop so the end of a user drag or resize can be
                    // caught. If this fails, the exception is logged and auto-arrange resizing
                    // after drags will not happen for this window.
                    source.AddHook(new System.Windows.Interop.HwndSourceHook(WndProc));

                    if (IsAutoArrangeOn)
                    {
                        SetAutoArrangeOnMinSize();
                    }
                }
            }
            catch (Exception ex)
            {
                BrameVan.Portable.Utils.MessageLogger.Instance.LogMessage(BrameVan.Portable.Utils.MessageLogTypes.ERROR, BrameVan.Portable.Utils.LogLevels.HIGH, "Failed to intialize FXBoard detached window");
                BrameVan.Portable.Utils.MessageLogger.Instance.LogMessage(BrameVan.Portable.Utils.MessageLogTypes.ERROR, BrameVan.Portable.Utils.LogLevels.DEBUGGING, "Failed to intialize detached FXBoard window " + ex.ToString());
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_EXITSIZEMOVE = 0x0232;

            // WM_EXITSIZEMOVE arrives once when the user releases a move or resize, so the board
            // is refitted once per drag, not on every size change.
            if (msg == WM_EXITSIZEMOVE)
            {
                UpdateWindowSizeAfterAutoArrange();
            }
            // The message is never marked handled, so default processing continues.
            return IntPtr.Zero;
        }
        #endregion


        #region Public methods
        public void DisableAutoArrange()
        {
            // The view is told the current mode, which the toolbar has already switched off by the
            // time this runs.
            fxBoardView.ArrangeFXPriceGrids(IsAutoArrangeOn);

            SetAutoArrangeOffMinSize();
        }

        public void EnableAutoArrange()
        {
            // The view returns the arranged wrap panel size, and the window is fitted to it plus
            // the non-client area.
            Size wrapPanelSize = fxBoardView.ArrangeFXPriceGrids(IsAutoArrangeOn);

            SetAutoArrangeOnMinSize();
            SetWindowWidth(wrapPanelSize.Width + NON_CLIENT_AREA_WIDTH);
            SetWindowHeight(wrapPanelSize.Height + NON_CLIENT_AREA_HEIGHT);
        }

        public void RemoveCcyPair(FXPriceGrid FXPriceGrid)
        {
            string subscribeError;
            bool heightChanged, widthChanged;

            int FXPriceGridCount = fxBoardView.GetFXPriceGridCount();

            // The last remaining pair cannot be removed; the user is told why and nothing changes.
            if (FXPriceGridCount == 1)
            {
                string message = MessageDisplayUtils.Instance.GetDisplayText("INFO_REMOVE_CCY_PAIR_LEAST");
                ShowAlertWindow(message, AlertImages.ALERT_INFO);
                return;
            }

            // The view reports whether the grid matrix lost a row or column; the window shrinks by
            // one grid size only in those directions.
            var success = fxBoardView.RemoveCcyPair(FXPriceGrid, IsAutoArrangeOn, out heightChanged, out widthChanged, out subscribeError);
            if (!success)
            {
                ShowAlertWindow(subscribeError, AlertImages.ALERT_WARNING);
                return;
            }

            if (heightChanged)
            {
                Size FXPriceGridSize = fxBoardView.GetFXPriceGridSize();

                double newHeight = this.window.Height - FXPriceGridSize.Height;

                SetWindowHeight(newHeight);
            }

            if (widthChanged)
            {
                Size FXPriceGridSize = fxBoardView.GetFXPriceGridSize();
                double newWidth = this.window.Width - FXPriceGridSize.Width;

                SetWindowWidth(newWidth);
            }
        }

        public void AddCcyPair()
        {
            Size size = fxBoardView.GetFXPriceGridSize();
            int visibleRows = GetMaximumVisibleRows();

            var matrix = fxBoardView.GetPriceGridMatrix();
            int totalVisibleFXPriceGrids = matrix.Rows * matrix.Columns;
            int FXPriceGridCount = fxBoardView.GetFXPriceGridCount();

            // At 48 pairs no more are added. The check is for equality, so it assumes the count
            // never goes above the limit.
            if (FXPriceGridCount == MAX_CCY_PAIRS)
            {
                string message = MessageDisplayUtils.Instance.GetDisplayText("INFO_ADD_CCY_PAIR_MAX_COUNT");
                ShowAlertWindow(message.ToString(), AlertImages.ALERT_INFO);
                return;
            }

            // When every grid slot is full and the rows already reach the work area height, the
            // window cannot grow; the user is told to resize, and also to move the window when its
            // top is at least one grid height below the screen top.
            if ((totalVisibleFXPriceGrids == FXPriceGridCount) && (matrix.Rows == visibleRows))
            {
                StringBuilder message = new StringBuilder(MessageDisplayUtils.Instance.GetDisplayText("INFO_ADD_CCY_PAIR_WINDOW_HEIGHT"));

                Point pt = GetWindowPosition();
                if (pt.Y >= size.Height)
                {
                    message.AppendLine(MessageDisplayUtils.Instance.GetDisplayText("INFO_ADD_CCY_PAIR_WINDOW_POSITION"));
                }

                ShowAlertWindow(message.ToString(), AlertImages.ALERT_INFO);
                return;
            }

            bool heightChanged;
            string subscribeError;
            var success = fxBoardView.AddCcyPair(IsAutoArrangeOn, out heightChanged, out subscribeError);
            if (!success) { ShowAlertWindow(subscribeError, AlertImages.ALERT_WARNING); return; }

            if (heightChanged)
            {
                // A new row adds exactly one grid height to the window; width is not changed on
                // add.
                double height = this.window.Height + size.Height;
                SetWindowHeight(height);
            }
        }

        public Size GetFXBoardMinSize()
        {
            var minSize = new Size();

            //FXBoard should fit in the window as per the AutoArrange Mode selected. Hence when AutoArrange is On, Height and Width are alloted with the minimum(Number of) rows and/or columns.
            if (IsAutoArrangeOn)
            {
                var size = fxBoardView.GetFXPriceGridSize();

                // With auto-arrange on, the minimum is the smallest grid that still holds every
                // pair within the work area. For example, 9 visible rows and 20 pairs give 3
                // columns.
                minSize.Width = GetMinimumColumns() * size.Width;
                minSize.Height = GetMinimumRows() * size.Height;
            }
            else
            {
                var matrix = fxBoardView.GetPriceGridMatrix();
                // With auto-arrange off, the minimum follows the current matrix using fixed cell
                // sizes of 254 by 109 pixels, not the measured grid size.
                minSize.Width = 254d * matrix.Columns;
                minSize.Height = 109d * matrix.Rows;
            }
            return minSize;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets wheather AutoArrange is On or Off. To On/Off automatic AutoArrange, set this property to true/false.
        /// </summary>
        public bool IsAutoArrangeOn { get { return fxBoardToolbar.IsAutoArrangeOn; } private set { fxBoardToolbar.SetAutoArrangeOn(value); } }

        #endregion
    }
}

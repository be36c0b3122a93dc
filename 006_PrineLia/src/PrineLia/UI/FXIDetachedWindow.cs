/*
 * Hosts a detached panel in its own WPF window behind the IDetachableWindow contract, and works
 * out system-metric sizes that are later used to fit the title. Both constructors run
 * InitializeComponent and then Initialize, which sets the icon and style and wires the Loaded,
 * PreviewKeyDown and StateChanged handlers. The copy constructor moves the panel, the geometry and
 * the flags from an existing window into a new one. On Loaded the native handle is read, and the
 * Win32 close item and maximize box are disabled unless the matching dependency properties allow
 * them. WindowWidthToTitleWidthConverter turns the window width into a title width.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrameVan.Portable.GlobalData;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using BrameVan.Portable.Utils;
using System.Windows.Media.Imaging;
using PrineLia.GlobalData;
using BrameVan.Common.RefData;

namespace PrineLia.UI
{
    /// <summary>
    /// Contract for a window that hosts a panel. In FXIDetachableWindow, RowIndex and ColumnIndex
    /// are plain stored values that play no part in layout.
    /// </summary>
    public interface IDetachableWindow
    {
        System.Windows.UIElement DetachedPanel { get;set; }
        FXIViews FXIView { get; set; }
        string HeaderText { get;set; }

        int RowIndex{get;set;}
        int ColumnIndex{get;set;}

        void BringToFront();
        void SetWindowStyle();
        double ContentHeight { get;}
        bool AllowWindowClosable { get; set; }
        bool AllowWindowMaximizable { get; set; }
        void ApplyTheme();
        void DisableTrading();
        void EnableTrading();
    }
    
    public partial class FXIDetachableWindow : Window, IDetachableWindow
    {
        /// <summary>
        /// Win32 imports that act on the window's native handle once it exists: GWL_STYLE bits for
        /// the maximize box, and the system menu for the close item.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll")]
        static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
        [DllImport("user32.dll")]
        static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);
        [DllImport("user32.dll")]
        static extern IntPtr DestroyMenu(IntPtr hWnd);

        /// <summary>
        /// These are filled once in the static constructor from SystemParameters, so they hold the
        /// metrics in force when the type is first used and do not follow later changes.
        /// </summary>
        public static readonly double NON_CLIENT_AREA_HEIGHT;
        public static readonly double NON_CLIENT_AREA_WIDTH;
        public static readonly Thickness WindowNonClientFrameThickness;
        public static readonly double CaptionHeight;
        public static readonly double WindowNonTitleAreaWidth;
        public static readonly double TitleMinWidth;
        static Thickness WINDOW_OUTER_BORDER_THICKNESS = new Thickness(1);
        static double TITLE_MARGIN_WIDTH = 12;
       

        /// <summary>
        /// Both dependency properties default to false, so close and maximize end up disabled
        /// unless a caller sets them true before the window loads. WindowNonTitleAreaWidth is the
        /// fixed 138 plus the small icon width, both resize borders and the 12 title margin.
        /// </summary>
        static FXIDetachableWindow()
        {
            AllowWindowClosableProperty = DependencyProperty.Register("AllowWindowClosable", typeof(bool), typeof(FXIDetachableWindow),new PropertyMetadata(false));
            AllowWindowMaximizableProperty = DependencyProperty.Register("AllowWindowMaximizable", typeof(bool), typeof(FXIDetachableWindow), new PropertyMetadata(false));
            CaptionHeight = SystemParameters.ResizeFrameHorizontalBorderHeight + SystemParameters.WindowResizeBorderThickness.Top + SystemParameters.CaptionHeight;
            WindowNonClientFrameThickness = new Thickness(0, CaptionHeight, 0, 0);
            WindowNonTitleAreaWidth = 138 + SystemParameters.SmallIconWidth + SystemParameters.WindowResizeBorderThickness.Right + SystemParameters.WindowResizeBorderThickness.Left + TITLE_MARGIN_WIDTH;
            TitleMinWidth = 100;
            NON_CLIENT_AREA_HEIGHT = SystemParameters.WindowNonClientFrameThickness.Top + SystemParameters.WindowNonClientFrameThickness.Bottom + SystemParameters.WindowResizeBorderThickness.Top + SystemParameters.WindowResizeBorderThickness.Bottom;
            NON_CLIENT_AREA_WIDTH = SystemParameters.WindowNonClientFrameThickness.Left + SystemParameters.WindowNonClientFrameThickness.Right + SystemParameters.WindowResizeBorderThickness.Left + SystemParameters.WindowResizeBorderThickness.Right;
        }

        string headerText = string.Empty;
        private UIElement detachedPanel = null;
        private int rowIndex = 0;
        private int columnIndex = 0;
        IntPtr windowHandle;
        IntPtr menuHandle = IntPtr.Zero;

        public static readonly DependencyProperty AllowWindowClosableProperty;
        public static readonly DependencyProperty AllowWindowMaximizableProperty;
        
        public FXIDetachableWindow()
        {
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// Builds a replacement window that takes over the source window's size limits, position,
        /// state, indexes, view and flags. Setting the startup location to Manual keeps the copied
        /// Left and Top in effect.
        /// </summary>
        public FXIDetachableWindow(FXIDetachableWindow DetachedWindow)
        {
            InitializeComponent();
            ResizeMode = DetachedWindow.ResizeMode;
            HeaderText = DetachedWindow.HeaderText;
            Width = DetachedWindow.Width;
            Height = DetachedWindow.Height;
            MinWidth = DetachedWindow.MinWidth;
            MinHeight = DetachedWindow.MinHeight;
            MaxWidth = DetachedWindow.MaxWidth;
            MaxHeight = DetachedWindow.MaxHeight;
            WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            Left = DetachedWindow.Left;
            Top = DetachedWindow.Top;
            WindowState = DetachedWindow.WindowState;
            RowIndex = DetachedWindow.RowIndex;
            columnIndex = DetachedWindow.ColumnIndex;
            // The panel has to leave the old window's grid first. A WPF element can have only one
            // parent, so adding it to the new contentGrid while it is still attached would throw.
            DetachedWindow.contentGrid.Children.Remove(DetachedWindow.detachedPanel);
            DetachedPanel = DetachedWindow.detachedPanel;
            FXIView = DetachedWindow.FXIView;
            AllowWindowMaximizable = DetachedWindow.AllowWindowMaximizable;
            AllowWindowClosable = DetachedWindow.AllowWindowClosable;         
            Initialize();
        }
        
        /// <summary>
        /// Initialize all the default properties
        /// </summary>
        private void Initialize()
        {
            //set the icon image  of the window.
            try
            {
                // The icon is loaded from Resources/WindowIcon.ico under the application base
                // directory. Any failure is logged twice, as a short message and then with the
                // full exception, and the Icon is left unset.
                Uri oUri = new Uri("file://" + AppDomain.CurrentDomain.BaseDirectory + "Resources/WindowIcon.ico", UriKind.RelativeOrAbsolute);
                Icon = BitmapFrame.Create(oUri);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.logERROR, "Failed to set application icon for Window");
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.logINFO, "Failed to set application icon for Window " + ex.ToString());
            }
            this.Style = Application.Current.Resources["FXIMaximizedWindowStyle"] as Style;
            Loaded += OnWindowLoaded;
            PreviewKeyDown += OnPreviewKeyDown;
            StateChanged += OnWindowStateChanged;
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The native handle is zero until the window's source exists, which is why this
                // work waits for Loaded. The two flags are only read here, so changing them after
                // load has no effect on the buttons.
                windowHandle = new WindowInteropHelper(this).Handle;
                if (!AllowWindowClosable)
                {
                    DisableCloseButton();
                }
                if (!AllowWindowMaximizable)
                {
                    DisableMaximizeButton();
                }
                SetWindowStyle();
                
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.logERROR, "Failed to initialize detached window");
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.logINFO, "Failed to initialize detached window " + ex.ToString());
            }
        }

        /// <summary>
        /// PreviewKeyDown tunnels from the window downward, so marking the event handled here keeps
        /// keys from reaching the hosted panel while the user has trading switched off.
        /// </summary>
        private void OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Do not allow any keys for the detachable window if trading is disabled
            Options options = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            if (!options.FXIOptionsObj.IsTradingEnabledByUser)
            {
                e.Handled = true;
            }
        }

        private void OnWindowStateChanged(object sender, System.EventArgs e)
        {
           SetWindowStyle();
        }

        public void RemoveContent()
        {
            contentGrid.Children.Remove(detachedPanel);
        }
        
        public void DisableTrading()
        {
            // The localized TRADING_DISABLED_PROPER_CASE text is appended to the stored header, so
            // "EURUSD" becomes "EURUSD [text]". headerText itself is not changed, which lets
            // EnableTrading restore the plain title.
            Title = headerText + " [" + MessageDisplayUtils.Instance.GetDisplayText("TRADING_DISABLED_PROPER_CASE") + "]";
            // Each lock pane takes half of lockGrid.Width, so a width of 400 gives 200 to each;
            // EnableTrading sets both back to 0.
            leftLockPane.Width = rightLockPane.Width = lockGrid.Width / 2;
            Focus();
        }

        public void EnableTrading()
        {
            Title = headerText;
            leftLockPane.Width = rightLockPane.Width = 0;
        }

        public void ApplyTheme()
        {
            // The brush is assigned directly rather than bound as a resource, so this has to be
            // called again for a theme change to reach the panes.
            leftLockPane.Background = Application.Current.Resources["mpLockPaneBackground"] as Brush; 
            rightLockPane.Background = Application.Current.Resources["mpLockPaneBackground"] as Brush; 
        }

        public System.Windows.UIElement DetachedPanel
        {
            get
            {
                return detachedPanel;
            }

            set 
            {
                // Null and the panel already held are ignored. A new panel is put in row 0, column
                // 0 and added to contentGrid.
                if (value != null && value != detachedPanel)
                {
                    detachedPanel = value;
                    Grid.SetColumn(detachedPanel, 0);
                    Grid.SetRow(detachedPanel, 0);
                    contentGrid.Children.Add(detachedPanel);
                }
            }
        }

        public FXIViews FXIView { get; set; }

        public string HeaderText
        {
            get { return headerText; }

            set
            {
                // Title is set only when the header really changes. DisableTrading writes Title
                // directly without touching headerText.
                if (headerText != value)
                {
                    headerText = value;
                    Title = headerText;
                }
            }
        }

        public int RowIndex
        {
            get { return rowIndex; }

            set
            {
                rowIndex = value;
            }
        }

        public int ColumnIndex
        {
            get { return columnIndex; }

            set
            {
                columnIndex = value;
            }
        }

        public double ContentHeight
        {
            // ActualHeight stays 0 until the grid has been laid out, so reading this before the
            // window is shown gives 0.
            get { return contentGrid.ActualHeight; }
        }

        public bool AllowWindowClosable
        {
            get { return (bool)GetValue(AllowWindowClosableProperty); }

            set 
            {
                SetValue(AllowWindowClosableProperty, value);
            }
        }

        public bool AllowWindowMaximizable
        {
            get { return (bool)GetValue(AllowWindowMaximizableProperty); }
            set 
            {
                SetValue(AllowWindowMaximizableProperty, value);
            }
        }

        public void BringToFront()
        {
            Activate();
        }
        
        public void SetWindowStyle()
        {
        }
        
        protected void DisableMaximizeButton()
        {
            // Reads the current GWL_STYLE bits and writes them back with only WS_MAXIMIZEBOX
            // cleared.
            SetWindowLong(windowHandle, NativeAPIInterop.GWL_STYLE, GetWindowLong(windowHandle, NativeAPIInterop.GWL_STYLE) & ~NativeAPIInterop.WS_MAXIMIZEBOX);
        }

        protected void DisableCloseButton()
        {
            // Passing false returns the window's own system menu. Greying SC_CLOSE there disables
            // both the caption close button and the Close entry. The handle is kept so that
            // OnClosing can release it.
            menuHandle = GetSystemMenu(windowHandle, false);
            if (menuHandle != IntPtr.Zero)
            {
                EnableMenuItem(menuHandle, NativeAPIInterop.SC_CLOSE, NativeAPIInterop.MF_GRAYED);
            }
        }
        
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Only a window where DisableCloseButton obtained a menu holds a non-zero handle to
            // destroy.
            if (menuHandle != IntPtr.Zero)
            {
                DestroyMenu(menuHandle);
            }
        }
    }

    /// <summary>
    /// Title width is the window width minus WindowNonTitleAreaWidth, but never less than
    /// TitleMinWidth (100). If the non-title area came to 180, a 400-wide window gives 220 and a
    /// 250-wide window gives 100.
    /// </summary>
    public class WindowWidthToTitleWidthConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double width = FXIDetachableWindow.TitleMinWidth;
            try
            {
                // A null value converts to 0 and so yields 100. A value that cannot be converted
                // throws, is logged in the catch, and also yields 100.
                double windowWidth = System.Convert.ToDouble(value);
                double titleWidth = windowWidth - FXIDetachableWindow.WindowNonTitleAreaWidth;
                if (titleWidth > FXIDetachableWindow.TitleMinWidth)
                {
                    width = titleWidth;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.logERROR, "Failed to trim FXBoard detached window title");
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.logINFO, "Failed to trim FXBoard detached window title " + ex.ToString());
            }
            return width;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported; converting back throws.
            throw new NotImplementedException();
        }
    }
}

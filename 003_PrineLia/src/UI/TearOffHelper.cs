/*
 * Moves a panel out of its host container into its own FXIDetachableWindow and tracks detached
 * windows in one static list that the members share. DetachPanel takes the panel off its parent,
 * sizes and places the window, hooks the window and panel events, registers the window and shows
 * it. The handlers then cancel user closes, rebuild the window when its top-most state changes,
 * and refresh its title and volatile-market look. LockPanels, UnlockPanels, ApplyTheme, owner
 * changes and volatile-market updates reach a window only through the list, so windows enter and
 * leave it through DetachPanel, the top-most rebuild and CloseDetachedWindow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.ComponentModel;
using Telerik.Windows.Controls.Animation;
using BrameVan.Portable.GlobalData;

namespace PrineLia.UI
{
    /// <summary>
    /// Event Arguments for Window Changed Event.
    /// </summary>
    public class FXIDetachedWindowChangedEventArgs
    {
        /// <summary>
        /// Old Window.
        /// </summary>
        public FXIDetachableWindow OldWindow { get; set; }
        
        /// <summary>
        /// New Window.
        /// </summary>
        public FXIDetachableWindow NewWindow { get; set; }

    }

    /// <summary>
    /// TearOffHelper Class: This class is used to create detached window for any fx.ignite panel.
    /// </summary>
    public class TearOffHelper
    {
        /// <summary>
        /// Detach Window list.
        /// It maintains the all the detached window.
        /// </summary>
        static List<IDetachableWindow> detachedWindows = new List<IDetachableWindow>();

        /// <summary>
        /// This suffix is appended to window titles while fast-market mode is on. It is stripped
        /// before it is added again, so it appears only once.
        /// </summary>
        private const string VOLATILE_MARKET_HEADING = " [Volatile Market]";
        
        /// <summary>
        /// Dettach Window.
        /// </summary>
        /// <param name="TearOffEventArgsObj">Instance of TearOffEventArgs class</param>
        public static void DetachPanel(TearOffEventArgs TearOffEventArgsObj)
        {
            // A minimized request becomes Normal, so the window opens visible. Later, a state is
            // applied only when it is not Normal, for example Maximized.
            if (TearOffEventArgsObj.DetachWindowState == WindowState.Minimized)
            {
                TearOffEventArgsObj.DetachWindowState = WindowState.Normal;
            }

            //Checks for Window boundries and adjust the window position within allowed range 
            CheckBoundries(TearOffEventArgsObj);


            #region Remove DetachPanel from parent control
            // How the panel leaves its host depends on the view: chart views clear a TabItem's
            // content, Level2 clears a ScrollViewer's content, monitoring views leave the parent
            // untouched, and every other view is removed from a Panel's children. ParentControl
            // must have the type matched for the view, because each branch uses it directly after
            // an `as` cast.
            if (TearOffEventArgsObj.FXIView == FXIViews.Chart || TearOffEventArgsObj.FXIView == FXIViews.Level2Chart)
            {
                TabItem TradingViewsTabItem = TearOffEventArgsObj.ParentControl as TabItem;
                TradingViewsTabItem.Content = null;
            }
            else if (TearOffEventArgsObj.FXIView == FXIViews.Level2)
            {
                var TradingViewScrollViewer = TearOffEventArgsObj.ParentControl as ScrollViewer;
                TradingViewScrollViewer.Content = null;
            }
            else if (TearOffEventArgsObj.FXIView == FXIViews.MonitoringMainWindow ||
                    TearOffEventArgsObj.FXIView == FXIViews.MonitoringLiveOrder)
            {

            }
            else
            {
                var TradingViewScrollViewer = TearOffEventArgsObj.ParentControl as Panel;
                TradingViewScrollViewer.Children.Remove(TearOffEventArgsObj.DetachPanel);
            }
            #endregion Remove DetachPanel from parent control

            //If no window then create a window
            FXIDetachableWindow DetachedWindow = TearOffEventArgsObj.Window;
            // A window supplied in the event args is reused. Otherwise a new one is created, and
            // either way the properties below are set on it.
            if (DetachedWindow == null)
            {
                DetachedWindow = new FXIDetachableWindow();
            }



            AnimationManager.SetIsAnimationEnabled(DetachedWindow, false);
            
            //Set property of detached window
            DetachedWindow.ResizeMode = TearOffEventArgsObj.ResizeModeType;
            string WindowHeading = ApplicationInfo.ApplicatiionTitle;
            DetachedWindow.FXIView = TearOffEventArgsObj.FXIView;
            // The requested sizes describe the content, so the window's non-client allowance is
            // added to the size and the minimums. For example, a panel 300 wide gets a window 300
            // + NON_CLIENT_AREA_WIDTH wide. The maximums are copied without that allowance.
            DetachedWindow.Width = TearOffEventArgsObj.WindowSize.Width + FXIDetachableWindow.NON_CLIENT_AREA_WIDTH;
            DetachedWindow.Height = TearOffEventArgsObj.WindowSize.Height + FXIDetachableWindow.NON_CLIENT_AREA_HEIGHT;
            DetachedWindow.MinWidth = TearOffEventArgsObj.MinWidth + FXIDetachableWindow.NON_CLIENT_AREA_WIDTH;
            DetachedWindow.MinHeight = TearOffEventArgsObj.MinHeight + FXIDetachableWindow.NON_CLIENT_AREA_HEIGHT;
            // A maximum of 0 means no limit was requested, so the window keeps its own MaxWidth or
            // MaxHeight.
            if (TearOffEventArgsObj.MaxWidth != 0)
            {
                DetachedWindow.MaxWidth = TearOffEventArgsObj.MaxWidth;
            }
            if (TearOffEventArgsObj.MaxHeight != 0)
            {
                DetachedWindow.MaxHeight = TearOffEventArgsObj.MaxHeight;
            }
            // On load, the window goes to the taskbar and the front and gets volatile styling. On
            // closing, the close is cancelled unless AllowWindowClosable is set.
            DetachedWindow.Loaded += new RoutedEventHandler(OnTradingViewContainerLoaded);
            DetachedWindow.Closing += new CancelEventHandler(OnTradingViewContainerPreviewClosing);
            DetachedWindow.DetachedPanel = TearOffEventArgsObj.DetachPanel;
            DetachedWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            DetachedWindow.Left = TearOffEventArgsObj.Location.X;
            DetachedWindow.Top = TearOffEventArgsObj.Location.Y;
            if (TearOffEventArgsObj.DetachWindowState != WindowState.Normal)
            {
                DetachedWindow.WindowState = TearOffEventArgsObj.DetachWindowState;
            }
            DetachedWindow.RowIndex = TearOffEventArgsObj.RowIndex;
            DetachedWindow.ColumnIndex = TearOffEventArgsObj.ColumnIndex;
            // Registering the window here is what lets LockPanels, UnlockPanels, ApplyTheme,
            // HandleMainWindowStateChange and ApplyVolatileMarket reach it.
            detachedWindows.Add(DetachedWindow);
            // Under WPF ownership, an owned window stays above the main window, minimizes with it
            // and closes with it.
            DetachedWindow.Owner = System.Windows.Application.Current.MainWindow;
            DetachedWindow.AllowWindowMaximizable = TearOffEventArgsObj.AllowWindowMaximizable;
            //Create instance of fx.ignite panel
            //Get the FXIPanel 
            FXIPanel FXIPanelObj = GetFXIPanel(TearOffEventArgsObj.DetachPanel);
            // The panel is first searched for inside the detached element. The FXIPanelObj from
            // the args is only a fallback.
            if (FXIPanelObj == null)
            {
                FXIPanelObj = TearOffEventArgsObj.FXIPanelObj;
            }
            if (FXIPanelObj != null)
            {
                // Removing the handlers before adding them keeps one subscription of each when the
                // same panel is detached again. Removing an absent handler is a no-op, and the
                // finally block adds the handlers even if a removal throws.
                try
                {
                    //Reset all Events
                    FXIPanelObj.TopMostStateChanged -= new EventHandler(OnDetachedWindowTopMostStateChanged);
                    FXIPanelObj.TearOffButtonClicked -= new TearOffClickedEventHandler(OnTearOffButtonClicked);
                    FXIPanelObj.TitleChanged -= new EventHandler<TitleChangeEventArgs>(OnTitleChanged);

                }
                catch (Exception)
                {
                }
                finally
                {
                    //Asssigned detach events
                    FXIPanelObj.TopMostStateChanged += new EventHandler(OnDetachedWindowTopMostStateChanged);
                    FXIPanelObj.TearOffButtonClicked += new TearOffClickedEventHandler(OnTearOffButtonClicked);
                    FXIPanelObj.TitleChanged += new EventHandler<TitleChangeEventArgs>(OnTitleChanged);
                }
                
                // Example: a panel title "EURUSD" gives "<application title> - EURUSD", and an
                // empty title leaves only the application title. HeaderText is set only when a
                // panel was found.
                if (!string.IsNullOrEmpty(FXIPanelObj.Title))
                {
                    WindowHeading += " - " + FXIPanelObj.Title;
                }
                
                DetachedWindow.HeaderText = WindowHeading;
            }

            //For Free Quote only mode
            BrameVan.Common.RefData.Options optionsObj = AppData.OptionsObj
                    as BrameVan.Common.RefData.Options;
            // When the user has not enabled trading, the window opens with trading disabled.
            // AppData.OptionsObj must be an Options instance, since it is used directly after the
            // `as` cast.
            if (!optionsObj.FXIOptionsObj.IsTradingEnabledByUser)
            {
                DetachedWindow.DisableTrading();
            }
            //Show The Window.
            DetachedWindow.Show();

        }

        /// <summary>
        /// To handle tear off
        /// </summary>
        /// <param name="sender">Tearoff Sender</param>
        /// <param name="e">TearOffEventArgument</param>
        private static void OnTearOffButtonClicked(object sender, PanelButtonClickedEventArgs e)
        {
            // Only the fast-market case is handled. When TearOffState is false, the title bar goes
            // back to the normal background, replacing the volatile colour that
            // ApplyVolatileMarket sets.
            FXIPanel FXIPanelsObj = sender as FXIPanel;
            if (FXIPanelsObj == null)
            {
                return;
            }
            
            if (AppData.IsFastMarketEnabled)
            {
                if (!e.TearOffState)
                {
                    FXIPanelsObj.TitleBarBackground = Application.Current.Resources["fxipTitleBarBackground"] as SolidColorBrush;
                }
            }
        }

        /// <summary>
        /// Any exception from the child search is swallowed and returns null, so callers only need
        /// a null check before using the result.
        /// </summary>
        private static FXIPanel GetFXIPanel(UIElement DetachPanel)
        {
            FXIPanel FXIPanel = null;
            try
            {
                FXIPanel = DetachPanel.FindChildByType<FXIPanel>();
            }
            catch (Exception)
            {
            }
            return FXIPanel;
        }

        /// <summary>
        /// Check for the boundries condtion and alligns panel within allowed boundries
        /// </summary>
        /// <param name="TearOffEventArgsObj">Instance of TearOffEventArgs class</param>
        private static void CheckBoundries(TearOffEventArgs TearOffEventArgsObj)
        {
            if (TearOffEventArgsObj == null)
                return;

            // A position is reset to (0, 0) only when it lies past the right or bottom edge of the
            // virtual screen. Negative coordinates and partly visible windows are kept. Example: X
            // = 5000 on a virtual screen 3840 wide moves the window to the origin.
            Point WindowPositionPoint = TearOffEventArgsObj.Location;
            //If left / right / top / bottom is not visible allign the cooridinate
            if (WindowPositionPoint.X > SystemParameters.VirtualScreenWidth || 
                TearOffEventArgsObj.Location.Y > SystemParameters.VirtualScreenHeight)
            {
                TearOffEventArgsObj.Location = new Point(0, 0);
            }
        }

        /// <summary>
        /// Occurs when ParentWindow is Loaded.
        /// </summary>
        /// <param name="sender">Window</param>
        /// <param name="e">Router Event Arguments</param>
        private static void OnTradingViewContainerLoaded(object sender, RoutedEventArgs e)
        {
            FXIDetachableWindow DetachedWindow = sender as FXIDetachableWindow;
            if (DetachedWindow != null)
            {
                // The window goes to the taskbar only once it has loaded, and the current
                // fast-market state is applied to its title and panel then.
                DetachedWindow.ShowInTaskbar = true;
                DetachedWindow.BringToFront();
                ApplyVolatileMarket(DetachedWindow);
            }
        }

        /// <summary>
        /// Occurs when ParentWindow is preview closing.
        /// </summary>
        /// <param name="sender">Window</param>
        /// <param name="e">CancelEventArgs event</param>
        private static void OnTradingViewContainerPreviewClosing(object sender, CancelEventArgs e)
        {
            FXIDetachableWindow DetachedWindow = sender as FXIDetachableWindow;
            if (DetachedWindow != null)
            {
                // Unless AllowWindowClosable has been set, as CloseDetachedWindow does, the close
                // is cancelled. For the five panel types handled below that are not attached,
                // HandleTearOffButtonClicked is called on the panel's own title panel. Other panel
                // types just stay open.
                if (!DetachedWindow.AllowWindowClosable)
                {
                    //Remove On activated Events
                    DetachedWindow.Activated -= new EventHandler(OnRadWindowActivated);
                    e.Cancel = true;

                    if (DetachedWindow.DetachedPanel is RFSTradingWindow)
                    {
                        RFSTradingWindow tradingView = DetachedWindow.DetachedPanel as RFSTradingWindow;
                        if (!tradingView.Attached)
                        {
                            tradingView.fxiPanel.HandleTearOffButtonClicked();
                        }
                    }
                    else if (DetachedWindow.DetachedPanel is ESPTradingViewsContainer)
                    {
                        ESPTradingViewsContainer espTradingView = DetachedWindow.DetachedPanel as ESPTradingViewsContainer;
                        if (!espTradingView.Attached)
                        {
                            espTradingView.fxiPanel.HandleTearOffButtonClicked();
                        }
                    }
                    else if (DetachedWindow.DetachedPanel is MonitoringViews)
                    {
                        var monitoringView = DetachedWindow.DetachedPanel as MonitoringViews;
                        if (!monitoringView.Attached)
                        {
                            monitoringView.monitoringViewsPanel.HandleTearOffButtonClicked();
                        }
                    }
                    else if (DetachedWindow.DetachedPanel is OrderEntryView)
                    {
                        OrderEntryView orderEntryView = DetachedWindow.DetachedPanel as OrderEntryView;
                        if (!orderEntryView.Attached)
                        {
                            orderEntryView.orderEntryPanel.HandleTearOffButtonClicked();
                        }
                    }
                    else if (DetachedWindow.DetachedPanel is OrdersStatusView)
                    {
                        OrdersStatusView orderStatusView = DetachedWindow.DetachedPanel as OrdersStatusView;
                        if (!orderStatusView.Attached)
                        {
                            orderStatusView.orderStatusPanel.HandleTearOffButtonClicked();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handle title change event
        /// </summary>
        /// <param name="sender">FXIPanel</param>
        /// <param name="e">Event Argument</param>
        static void OnTitleChanged(object sender, TitleChangeEventArgs e)
        {
            // The heading is "<application title>-<new title>", without the spaces that
            // DetachPanel uses. When the new title is null or empty, the heading is just the
            // application title.
            FXIDetachableWindow DetachedWindow = sender as FXIDetachableWindow;
            if (DetachedWindow == null)
            {
                return;
            }

            string WindowHeading = ApplicationInfo.ApplicatiionTitle;

            if (e != null)
            {
                if (!string.IsNullOrEmpty(e.NewTitle))
                {
                    WindowHeading += "-" + e.NewTitle;
                }
            }

            DetachedWindow.HeaderText = WindowHeading;
        }

        /// <summary>
        /// Occurs when FXIPanel's TopMostState is changed
        /// </summary>
        /// <param name="sender">FXIDetachableWindow window</param>
        /// <param name="e">EventArgs</param>
        static void OnDetachedWindowTopMostStateChanged(object sender, EventArgs e)
        {

            // A top-most change is applied by building a replacement window from the old one and
            // swapping the two windows.
            FXIDetachableWindow DetachedWindow = sender as FXIDetachableWindow;
            if (DetachedWindow == null)
            {
                return;
            }

            FXIDetachableWindow NewTradingViewContainer = new FXIDetachableWindow(DetachedWindow);
            //Following events are not copied in FXIDetachableWindow c.tor, so remove it.
            DetachedWindow.Activated -= new EventHandler(OnRadWindowActivated);
            DetachedWindow.Loaded -= new RoutedEventHandler(OnTradingViewContainerLoaded);
            // The Closing handler has to come off the old window before DetachedWindow.Close()
            // below. Otherwise it would cancel that close, because AllowWindowClosable is not set
            // here.
            DetachedWindow.Closing -= new CancelEventHandler(OnTradingViewContainerPreviewClosing);

            NewTradingViewContainer.Loaded += new RoutedEventHandler(OnTradingViewContainerLoaded);
            NewTradingViewContainer.Closing += new CancelEventHandler(OnTradingViewContainerPreviewClosing);

            // A top-most replacement gets no owner and handles its own activation through
            // OnRadWindowActivated. A replacement that is not top-most is owned by the main
            // window.
            if (DetachedWindow.Topmost)
            {
                NewTradingViewContainer.Topmost = true;
                NewTradingViewContainer.Activated += new EventHandler(OnRadWindowActivated);
            }
            else
            {
                NewTradingViewContainer.Owner = System.Windows.Application.Current.MainWindow;
            }


            // The old window is swapped for the new one in the list, so lock, theme and owner
            // updates reach the window that is now shown.
            detachedWindows.Remove(DetachedWindow);
            detachedWindows.Add(NewTradingViewContainer);

            //For Free Quote only mode
            BrameVan.Common.RefData.Options optionsObj = AppData.OptionsObj
                    as BrameVan.Common.RefData.Options;
            if (!optionsObj.FXIOptionsObj.IsTradingEnabledByUser)
            {
                NewTradingViewContainer.DisableTrading();
            }

            // AnimationSpeedRatio is static on AnimationManager, so the finally block restores it
            // even if showing or closing throws. Showing the new window before closing the old one
            // keeps the panel on screen.
            DetachedWindow.SetValue(AnimationManager.IsAnimationEnabledProperty, false);
            double saveDuration = AnimationManager.AnimationSpeedRatio;
            try
            {
                AnimationManager.AnimationSpeedRatio = 0.7;
                NewTradingViewContainer.Show();
                DetachedWindow.Close();
            }
            finally
            {
                AnimationManager.AnimationSpeedRatio = saveDuration;
            }

            //Raise the window changed Event
            if (FXIDetachedWindowChanged != null)
            {
                // The args carry the old and new windows so that subscribers can switch their
                // references. The sender is a new plain object, not this class or either window.
                FXIDetachedWindowChanged(new object(),
                    new FXIDetachedWindowChangedEventArgs { OldWindow = DetachedWindow, NewWindow = NewTradingViewContainer });
            }

        }
        
        /// <summary>
        /// Occurs when Window gets Activated
        /// </summary>
        /// <param name="sender">Window</param>
        /// <param name="e">EventArgument</param>
        private static void OnRadWindowActivated(object sender, EventArgs e)
        {
            // This runs only when the window is not top-most. The handler unsubscribes itself
            // while it activates the main window and focuses this window, so that focus change
            // does not re-enter it, and then subscribes again.
            Window RadWindowObj = sender as Window;
            if (RadWindowObj != null)
            {
                if (!RadWindowObj.Topmost)
                {
                    RadWindowObj.Activated -= new EventHandler(OnRadWindowActivated);
                    Application.Current.MainWindow.Activate();
                    RadWindowObj.Focus();
                    RadWindowObj.Activated += new EventHandler(OnRadWindowActivated);
                }
            }
        }

        /// <summary>
        /// Close the detached window
        /// </summary>
        /// <param name="DetachedWindow">Detached Window</param>
        public static void CloseDetachedWindow(FXIDetachableWindow DetachedWindow)
        {
            if (DetachedWindow == null)
                return;
            // Inside the action, the window is unregistered and the panel's top-most handler is
            // removed, so later list walks and top-most changes no longer reach this window.
            Action d = () =>
                {
                    IDetachableWindow detachedWindow = DetachedWindow;
                    if (detachedWindow != null)
                    {
                        if (detachedWindows.Contains(detachedWindow))
                        {
                            detachedWindows.Remove(detachedWindow);
                        }

                        FXIPanel FXIPanelObj = GetFXIPanel(detachedWindow.DetachedPanel);
                        if (FXIPanelObj != null)
                        {
                            FXIPanelObj.TopMostStateChanged -= OnDetachedWindowTopMostStateChanged;
                        }
                    }

                    // AllowWindowClosable must be true before Close is called, or the Closing
                    // handler cancels the close. Topmost is cleared first, and the main window is
                    // activated afterwards.
                    DetachedWindow.Topmost = false;
                    DetachedWindow.AllowWindowClosable = true;
                    DetachedWindow.Close();

                    Application.Current.MainWindow.Activate();

                };
            // The close is deferred: a background task sleeps for 500 ms and then posts the action
            // to the window's dispatcher, because window members must be used on the window's UI
            // thread. The method itself returns at once.
            new System.Threading.Tasks.Task(() =>
            {
                System.Threading.Thread.Sleep(500); //to close the child window after mouse up event is fired
                DetachedWindow.Dispatcher.BeginInvoke(d);
            }).Start();
        }

        /// <summary>
        /// Lock all the panled in detached windows and disable popup
        /// </summary>
        public static void LockPanels()
        {

            // The list must not change while this loop runs, because List<T> enumeration throws
            // when the list is modified.
            foreach (IDetachableWindow tradingView in detachedWindows)
            {
                tradingView.DisableTrading();
            }
        }

        /// <summary>
        /// Unlock all panels and enable popup
        /// </summary>
        public static void UnlockPanels()
        {

            foreach (IDetachableWindow tradingView in detachedWindows)
            {
                tradingView.EnableTrading();
            }
        }

        /// <summary>
        /// Exposes the property for detached window
        /// </summary>
        public static List<IDetachableWindow> DetachedWindows
        {
            // This returns the live list itself, not a copy, so callers see and change the same
            // entries that these methods use.
            get { return TearOffHelper.detachedWindows; }
        }

        /// <summary>
        /// Fired when detached window is changed when user chages topmost state
        /// </summary>
        public static event EventHandler<FXIDetachedWindowChangedEventArgs> FXIDetachedWindowChanged;

        /// <summary>
        /// Handle main window state change event
        /// </summary>
        /// <param name="CurrentWindowState">Change current state</param>
        public static void HandleMainWindowStateChange(WindowState CurrentWindowState)
        {
            // While the main window is minimized, windows that are not top-most lose their owner,
            // so they do not minimize along with it. Otherwise they get the main window as owner
            // again, and top-most windows are left alone. The foreach casts each entry to
            // FXIDetachableWindow, so here the list may only hold that type.
            bool IsApplicationNotMinimized = true;
            if (CurrentWindowState == WindowState.Minimized)
            {
                IsApplicationNotMinimized = false;
            }

            foreach (FXIDetachableWindow DetachedWindow in detachedWindows)
            {
                if (DetachedWindow != null)
                {
                    if (!DetachedWindow.Topmost)
                    {
                        if (IsApplicationNotMinimized && DetachedWindow.Owner == null)
                        {
                            DetachedWindow.Owner = Application.Current.MainWindow;
                        }
                        else if (!IsApplicationNotMinimized && DetachedWindow != null)
                        {
                            DetachedWindow.Owner = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Apply theme to all detached windows.
        /// </summary>
        public static void ApplyTheme()
        {
            foreach (IDetachableWindow window in detachedWindows)
            {
                window.ApplyTheme();
            }
        }

        /// <summary>
        /// With no FXIPanel only the title is changed. The volatile heading is removed before it is added, so
        /// repeated calls leave exactly one copy.
        /// </summary>
        private static void ApplyVolatileMarket(IDetachableWindow DetachedWindow)
        {
            FXIViews fxiView = DetachedWindow.FXIView;
            #region Apply Volatile Market
            FXIPanel fxipanel = GetFXIPanel(DetachedWindow.DetachedPanel);
            if (AppData.IsFastMarketEnabled)
            {
                // With fast market on, only these views are restyled and other views are left as
                // they are. With it off, every window is reset. HeaderText must not be null, since
                // Replace is called on it.
                if (fxiView == FXIViews.CCYPanel || fxiView == FXIViews.RFSQuoteTraderView || fxiView == FXIViews.RFSCrossTraderView ||
                    fxiView == FXIViews.RFQTraderView || fxiView == FXIViews.RFQCrossTraderView || fxiView == FXIViews.Level2 ||
                    fxiView == FXIViews.MonitoringMainWindow)
                {
                    if (fxipanel != null)
                    {
                        fxipanel.TitleBarBackground = Application.Current.Resources["volatileMarketBackground"] as SolidColorBrush;
                    }

                    DetachedWindow.HeaderText = DetachedWindow.HeaderText.Replace(VOLATILE_MARKET_HEADING, string.Empty);
                    DetachedWindow.HeaderText += VOLATILE_MARKET_HEADING;
                }
            }
            else
            {
                if (fxipanel != null)
                {
                    fxipanel.TitleBarBackground = Application.Current.Resources["fxipTitleBarBackground"] as SolidColorBrush;
                }
                DetachedWindow.HeaderText = DetachedWindow.HeaderText.Replace(VOLATILE_MARKET_HEADING, string.Empty);
            }
            #endregion Apply Volatile Market
        }

        /// <summary>
        /// Applies the current fast-market state to each registered window through the per-window
        /// overload.
        /// </summary>
        public static void ApplyVolatileMarket()
        {
            foreach (IDetachableWindow window in DetachedWindows)
            {
                GetFXIPanel(window.DetachedPanel);
                TearOffHelper.ApplyVolatileMarket(window);
            }
        }
    }
}

/*
 * Shows incoming manual RFQ requests, lets the user price, send, withdraw or reject them, and can
 * be torn off into its own window. Requests arrive through the shared repository's events, which
 * InitializePostLogin subscribes: a request in the New state first appears as a popup notification
 * window, and any other state goes straight to a status row in the stack panel. Popup buttons
 * close the popup, turn it into a status row and then act. Edits open one pricer window per
 * request id. Every UI change is marshalled onto the dispatcher thread first, and Clear or
 * ReleaseResources undo all subscriptions and windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrameVan.Common.OrderManagement;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using Telerik.Windows.Controls;
using BrameVan.App;
using BrameVan;

namespace PrineLia.UI
{
    public partial class ManualRFQStatusView : UserControl
    {
        #region Constants

        /// <summary>
        /// Read as the docked flag: GetLayoutDetails reports Floating as its negation,
        /// OnTearOffButtonClicked ignores a re-attach request while it is true, and
        /// ReleaseResources closes the hosting window only when it is false.
        /// </summary>
        public bool Attached { get; set; }
        /// <summary>
        /// Minimum height handed to the tear-off window by GetTearOffEventArgs.
        /// </summary>
        private const int MIN_HEIGHT = 300;

        #endregion Constants

        #region Properties

        /// <summary>
        /// Raised to ask a host to detach or re-attach this view; with no subscriber, both tear-off
        /// paths do nothing.
        /// </summary>
        public event TearOffEventHandler TearOffButtonClicked;
        /// <summary>
        /// Raised only for FXSPOT and FXSWAP edits, which this view hands off instead of opening
        /// its own pricer window.
        /// </summary>
        public event EventHandler<MRFQButtonClickEventArgs> EditButtonClick;

        #endregion Properties

        #region Variables

        /// <summary>
        /// Open pricer windows keyed by request id, at most one per id. An entry is added after
        /// Show and removed by OnManualPricerWindowClosing or Clear. Readers tolerate null values.
        /// </summary>
        private Dictionary<string, FXIDetachableWindow> manualPricersList = new Dictionary<string, FXIDetachableWindow>();
        /// <summary>
        /// Open popup notification windows. OnNotificationWindowClosed removes each one when it
        /// closes, and Clear closes and empties the rest.
        /// </summary>
        private HashSet<MPNotificationWindow> notificationWindows = new HashSet<MPNotificationWindow>();
        /// <summary>
        /// Set by InitializePostLogin. Decline, publish, withdraw and EndQuoteEdit all go through
        /// it, so those paths need login initialisation first.
        /// </summary>
        private ManualRFQManager manualRFQManager;

        #endregion Variables

        #region Constructor

        public ManualRFQStatusView()
        {
            InitializeComponent();
            Initialize();
            Attached = true;
        }

        #endregion Constructor

        #region Public methods
        
        /// <summary>
        /// Can run more than once, for example on each login. Removing each handler before adding
        /// it leaves exactly one subscription, because removing a handler that is not subscribed is
        /// a no-op and delegates with the same target and method compare equal.
        /// </summary>
        public void InitializePostLogin(ManualRFQManager ManualRFQManagerObj)
        {
            try
            {
                ManualRFQRepository.Instance.NewRequestReceived -= new EventHandler<MRFQEventArgs>(OnNewRequestReceived);
                ManualRFQRepository.Instance.ActiveRequestsCountChanged -= new EventHandler<ActiveMRFQCountChangedEventArg>(OnActiveRequestsCountChanged);
                manualRFQStatusPanel.TearOffButtonClicked -= new TearOffClickedEventHandler(OnTearOffButtonClicked);
            }
            finally
            {
                ManualRFQRepository.Instance.NewRequestReceived += new EventHandler<MRFQEventArgs>(OnNewRequestReceived);
                ManualRFQRepository.Instance.ActiveRequestsCountChanged += new EventHandler<ActiveMRFQCountChangedEventArg>(OnActiveRequestsCountChanged);
                manualRFQStatusPanel.TearOffButtonClicked += new TearOffClickedEventHandler(OnTearOffButtonClicked); 
            }
            

            this.manualRFQManager = ManualRFQManagerObj;
            // The tear-off button is shown only when the user's permissions allow detachable
            // panels.
            manualRFQStatusPanel.TearOffButtonVisibility = AppData.UserPermissionsObj.AllowDetachablePanels ? Visibility.Visible : Visibility.Collapsed;
        }

        public void HandleNumberFormattingChange()
        {
            // Takes a snapshot of the keys, so a pricer window closing during the loop cannot
            // change the collection being enumerated. The ContainsKey check then skips ids removed
            // in the meantime.
            List<string> keys = manualPricersList.Keys.ToList();
            foreach (string key in keys)
            {
                if (!manualPricersList.ContainsKey(key))
                {
                    continue;
                }

                FXIDetachableWindow window = manualPricersList[key];
                if (window == null)
                {
                    continue;
                }

                ManualPricer manualPricerControl = window.Content as ManualPricer;
                if (manualPricerControl != null)
                {
                    manualPricerControl.HandleNumberFormattingChange();
                }
            }
        }

        public void ApplyTheme()
        {
            this.manualRFQStatusPanel.Style = Application.Current.Resources["FXIPanelStyle"] as Style;

            // Re-themes every status row and every live popup, so windows already open pick up the
            // new style as well as the panel.
            foreach (ManualRFQStatusControl child in this.rfqStatusStackPanel.Children)
            {
                child.ApplyTheme();
            }

            foreach (MPNotificationWindow window in this.notificationWindows)
            {
                if (window != null)
                {
                    window.ApplyTheme();
                }
            }
        }

        /// <summary>
        /// Docked layouts carry only Floating = false. Floating ones also store the view size,
        /// truncated to int (412.7 x 300.2 becomes 412 x 300), plus the hosting window's state,
        /// position and topmost flag when a parent detachable window is found.
        /// </summary>
        public ManualRFQStatusViewLayout GetLayoutDetails()
        {
            ManualRFQStatusViewLayout layout = new ManualRFQStatusViewLayout();
            layout.Floating = !this.Attached;

            if (layout.Floating)
            {
                layout.Size = new ViewSize((int)this.ActualWidth, (int)this.ActualHeight);
                FXIDetachableWindow window = UIHelpers.FindParent<FXIDetachableWindow>(this);
                if (window != null)
                {
                    layout.WindowState = window.WindowState.ToString();
                    layout.Location = new ViewLocation((int)window.Left, (int)window.Top);
                    layout.TopMost = window.Topmost;
                }
            }


            return layout;
        }

        /// <summary>
        /// Re-detaches the view at login when the saved layout says it was floating. It raises
        /// TearOffButtonClicked with the saved position, so nothing happens without a subscriber
        /// except the topmost button state.
        /// </summary>
        public void RestoreTearOffState()
        {
            ApplicationLayout AppLayout = AppData.Layout;

            if (AppLayout == null || AppLayout.ManualRFQStatusView == null)
            {
                return;
            }

            ManualRFQStatusViewLayout Layout = AppLayout.ManualRFQStatusView;

            if (Layout == null)
            {
                return;
            }

            if (!Layout.Floating)
            {
                return;
            }

            if (this.TearOffButtonClicked != null)
            {
                this.manualRFQStatusPanel.SetTearOffButtonState(false);

                TearOffEventArgs e = GetTearOffEventArgs();
                e.TearOffState = true;
                e.Location = new Point(Layout.Location.X, Layout.Location.Y);

                // A saved size of zero in either dimension keeps the current ActualWidth and
                // ActualHeight from GetTearOffEventArgs. Otherwise the saved width also becomes
                // both min and max width, which fixes the width.
                if (Layout.Size.Width != 0 && Layout.Size.Height != 0)
                {
                    e.WindowSize = new Size(Layout.Size.Width, Layout.Size.Height);
                    e.MinWidth = e.MaxWidth = e.WindowSize.Width;
                }

                WindowState windowState;
                // Parsing ignores case, so a saved "maximized" still restores
                // WindowState.Maximized; an empty or unknown string leaves the state alone.
                if (!string.IsNullOrEmpty(Layout.WindowState) && Enum.TryParse(Layout.WindowState, true, out windowState))
                {
                    e.DetachWindowState = windowState;
                }

                this.TearOffButtonClicked(this, e);
            }

            if (Layout.TopMost)
            {
                this.manualRFQStatusPanel.SetTopMostButtonState(true);
            }
        }

        /// <summary>
        /// Off the UI thread it only queues itself with BeginInvoke and returns, so the release
        /// happens later on the dispatcher. A floating view also closes its hosting window through
        /// TearOffHelper before Clear runs.
        /// </summary>
        public void ReleaseResources()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new ClearUIEventHandler(this.ReleaseResources), null);
                return;
            }

            try
            {
                this.manualRFQStatusPanel.TearOffButtonClicked -= new TearOffClickedEventHandler(OnTearOffButtonClicked);

                if (!this.Attached)
                {
                    FXIDetachableWindow window = UIHelpers.FindParent<FXIDetachableWindow>(this);

                    if (window != null)
                    {
                        TearOffHelper.CloseDetachedWindow(window);
                    }
                }

                this.Clear();
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception occured at ManualRFQStatusView.ReleaseResources", ex);
            }
        }

        /// <summary>
        /// Resets the view to empty: it drops the repository subscriptions, status rows, popups and
        /// pricer windows, and shows a count of "0". Exceptions are logged rather than rethrown.
        /// </summary>
        public void Clear()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new ClearUIEventHandler(this.Clear), null);
                return;
            }

            try
            {
                ManualRFQRepository.Instance.NewRequestReceived -= new EventHandler<MRFQEventArgs>(OnNewRequestReceived);
                ManualRFQRepository.Instance.ActiveRequestsCountChanged -= new EventHandler<ActiveMRFQCountChangedEventArg>(OnActiveRequestsCountChanged);

                this.rfqStatusStackPanel.Children.Clear();

                foreach (MPNotificationWindow window in notificationWindows)
                {
                    // The Closed handler is removed before Close, so OnNotificationWindowClosed
                    // cannot remove entries from notificationWindows while this loop enumerates
                    // it.
                    window.SendButtonClick -= OnNotificationWindowSendButtonClick;
                    window.RejectButtonClick -= OnNotificationWindowRejectButtonClick;
                    window.EditButtonClick -= OnNotificationWindowEditButtonClick;
                    window.CloseButtonClick -= OnNotificationWindowCloseButtonClick;
                    window.Closed -= OnNotificationWindowClosed;
                    window.Close();
                }

                this.notificationWindows.Clear();

                // Closes pricer windows from a copy of the values. Removing the Closing handler
                // first means closing does not call EndQuoteEdit or touch the dictionary, which is
                // emptied in one step afterwards.
                List<FXIDetachableWindow> manualPricers = new List<FXIDetachableWindow>(this.manualPricersList.Values);

                foreach (FXIDetachableWindow window in manualPricers)
                {
                    if (window != null)
                    {
                        window.Closing -= OnManualPricerWindowClosing;
                        window.Close();
                    }
                }

                this.manualPricersList.Clear();

                UpdateActiveRFQCount("0");

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception occured at ManualRFQStatusView.Clear", ex);
            }
        }

        #endregion Public methods

        #region Event Handlers

        /// <summary>
        /// Repository events may arrive on any thread, so the handler re-posts itself to the
        /// dispatcher with the same arguments before touching the text block.
        /// </summary>
        private void OnActiveRequestsCountChanged(object sender, ActiveMRFQCountChangedEventArg e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<object, ActiveMRFQCountChangedEventArg>(OnActiveRequestsCountChanged), sender, e);
                return;
            }

            UpdateActiveRFQCount(Converter.ConvertToString(e.Count));
        }

        private void UpdateActiveRFQCount(string Count)
        {
            textBlockActiveRFQCount.Text = Count;
        }

        /// <summary>
        /// Events without an id are ignored; all others go through HandleNewRequest, which handles
        /// threading.
        /// </summary>
        private void OnNewRequestReceived(object sender, MRFQEventArgs e)
        {
            if (e == null || string.IsNullOrEmpty(e.Id))
            {
                return;
            }
            HandleNewRequest(e.Id);
        }

        /// <summary>
        /// Closing a popup does not discard the request: it becomes a status row.
        /// </summary>
        private void OnNotificationWindowCloseButtonClick(object sender, MRFQButtonClickEventArgs e)
        {
            CreateMRFQStatusControl(sender as MPNotificationWindow);
        }

        /// <summary>
        /// The popup first becomes a status row, then the pricer opens. The row stays if the pricer
        /// window is closed later.
        /// </summary>
        private void OnNotificationWindowEditButtonClick(object sender, MRFQButtonClickEventArgs e)
        {
            CreateMRFQStatusControl(sender as MPNotificationWindow);
            CreateManualPricerWindow(e.RequestId);
        }

        private void OnNotificationWindowRejectButtonClick(object sender, MRFQButtonClickEventArgs e)
        {
            CreateMRFQStatusControl(sender as MPNotificationWindow);
            RejectRequest(e.RequestId);
        }

        /// <summary>
        /// Sending from a popup turns it into a status row before publishing, so the row is there
        /// to show the result.
        /// </summary>
        private void OnNotificationWindowSendButtonClick(object sender, MRFQButtonClickEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            CreateMRFQStatusControl(sender as MPNotificationWindow);
            PublishPrice(e.RequestId);
        }

        private void OnStatusWindowEditButtonClick(object sender, MRFQButtonClickEventArgs e)
        {
            CreateManualPricerWindow(e.RequestId);
        }

        private void OnStatusWindowRejectButtonClick(object sender, MRFQButtonClickEventArgs e)
        {
            if (e == null || string.IsNullOrEmpty(e.RequestId))
            {
                return;
            }
            RejectRequest(e.RequestId);
        }

        private void OnStatusWindowWithdrawButtonClick(object sender, MRFQButtonClickEventArgs e)
        {
            if (e == null || string.IsNullOrEmpty(e.RequestId))
            {
                return;
            }
            WithdrawPrice(e.RequestId);
        }

        private void OnStatusWindowSendButtonClick(object sender, MRFQButtonClickEventArgs e)
        {
            if (e == null || string.IsNullOrEmpty(e.RequestId))
            {
                return;
            }

            PublishPrice(e.RequestId);
        }        

        /// <summary>
        /// The row raises this event with itself as sender. Removal happens only if the row is
        /// still in the panel, and the removal is logged at error level with the request id.
        /// </summary>
        private void OnStatusWindowClearButtonClick(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            ManualRFQStatusControl statusControl = sender as ManualRFQStatusControl;

            if (statusControl == null)
            {
                return;
            }

            if (this.rfqStatusStackPanel.Children.Contains(statusControl))
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "MRFQ Status View: Removing Manual RFQ StatusControl, Trigger:Clear button,  Request Id: " + statusControl.RequestId);
                this.rfqStatusStackPanel.Children.Remove(statusControl);
            }
        }

        /// <summary>
        /// A re-attach request (TearOffState false) is ignored while docked. Otherwise the detached
        /// window is placed 16 pixels right and down of the view's top-left screen point, for
        /// example (100, 200) becomes (116, 216).
        /// </summary>
        private void OnTearOffButtonClicked(object sender, PanelButtonClickedEventArgs e)
        {
            if (this.Attached && !e.TearOffState)
            {
                return;
            }
            if (this.TearOffButtonClicked != null)
            {
                TearOffEventArgs tearOffEventArgs = GetTearOffEventArgs();

                tearOffEventArgs.Location = this.PointToScreen(new Point(0, 0));
                tearOffEventArgs.Location = new Point(tearOffEventArgs.Location.X + 16, tearOffEventArgs.Location.Y + 16);
                tearOffEventArgs.TearOffState = e.TearOffState;
                this.TearOffButtonClicked(this, tearOffEventArgs);
            }
        }

        #endregion Event Handlers

        #region Private Methods

        private void RejectRequest(string RequestId)
        {
            manualRFQManager.DeclineRequest(RequestId);
        }

        /// <summary>
        /// The second argument is true only when no pricer window is open for this request id.
        /// </summary>
        private void WithdrawPrice(string RequestId)
        {
            if (string.IsNullOrEmpty(RequestId))
            {
                return;
            }

            bool HasManualPricerWindow = manualPricersList.ContainsKey(RequestId);

            manualRFQManager.WithdrawPrice(RequestId, !HasManualPricerWindow);
        }

        private void PublishPrice(string RequestId)
        {
            manualRFQManager.PublishPrice(RequestId);
        }

        private void Initialize()
        {

        }

        /// <summary>
        /// Needs the dispatcher because it creates a window. Ids no longer in the repository are
        /// dropped silently, and any failure is logged instead of reaching the caller.
        /// </summary>
        private void CreateNewNotificationWindow(string Id)
        {
            try
            {
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(new Action<string>(this.CreateNewNotificationWindow), Id);
                    return;
                }

                ManualRFQRequest Request = ManualRFQRepository.Instance.GetRequestById(Id);

                if (Request == null)
                {
                    return;
                }

                MPNotificationWindow Window = new MPNotificationWindow(Request);
                Window.SendButtonClick += new EventHandler<MRFQButtonClickEventArgs>(OnNotificationWindowSendButtonClick);
                Window.RejectButtonClick += new EventHandler<MRFQButtonClickEventArgs>(OnNotificationWindowRejectButtonClick);
                Window.EditButtonClick += new EventHandler<MRFQButtonClickEventArgs>(OnNotificationWindowEditButtonClick);
                Window.CloseButtonClick += new EventHandler<MRFQButtonClickEventArgs>(OnNotificationWindowCloseButtonClick);
                Window.Closed += new EventHandler<WindowClosedEventArgs>(OnNotificationWindowClosed);
                Window.Show();
                // Added only after Show succeeds, so the set holds only windows that were actually
                // shown.
                notificationWindows.Add(Window);

            }
            catch (Exception Ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at ManualRFQStatusView.CreateNewNotificationWindow", Ex);
            }
        }

        private void HandleNewRequest(string Id)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // When called off the UI thread this re-queues itself on the UI thread, where the
                // state check below decides between a popup and a status row.
                this.Dispatcher.BeginInvoke(new Action<string>(this.HandleNewRequest), Id);
                return;
            }

            ManualRFQRequest RequestObj = ManualRFQRepository.Instance.GetRequestById(Id);

            if (RequestObj == null)
            {
                return;
            }

            // A status row is created only if none exists yet for this id, so repeated events for
            // a non-New request do not add duplicates.
            if (RequestObj.State == MRFQRequestStates.New)
            {
                CreateNewNotificationWindow(Id);
            }
            else
            {
                CreateMRFQStatusControl(Id);
            }
        }

        private void OnNotificationWindowClosed(object sender, WindowClosedEventArgs e)
        {
            MPNotificationWindow notificationWindow = sender as MPNotificationWindow;
            if (notificationWindow != null && notificationWindows.Contains(notificationWindow))
            {
                notificationWindows.Remove(notificationWindow);
            }
        }

        /// <summary>
        /// Closes the popup before adding its row. An id that is missing leaves the popup open.
        /// </summary>
        private void CreateMRFQStatusControl(MPNotificationWindow MPNotificationWindowObj)
        {
            if (MPNotificationWindowObj == null || string.IsNullOrEmpty(MPNotificationWindowObj.Id))
            {
                return;
            }
            
            MPNotificationWindowObj.Close();
            CreateMRFQStatusControl(MPNotificationWindowObj.Id);
        }

        /// <summary>
        /// Keeps one row per request id, and the newest row goes on top because it is inserted at
        /// index 0. Ids that the repository no longer knows are ignored.
        /// </summary>
        private void CreateMRFQStatusControl(string RequestId)
        {
            ManualRFQRequest requestObj = ManualRFQRepository.Instance.GetRequestById(RequestId);

            if (requestObj == null)
            {
                return;
            }

            ManualRFQStatusControl statusControl = GetStatusControl(requestObj.Id);

            if (statusControl != null)
            {
                return;
            }

            ManualRFQStatusControl newStatusControl = new ManualRFQStatusControl(requestObj);
            newStatusControl.ClearButtonClick += new EventHandler(OnStatusWindowClearButtonClick);
            newStatusControl.SendButtonClick += new EventHandler<MRFQButtonClickEventArgs>(OnStatusWindowSendButtonClick);
            newStatusControl.WithdrawButtonClick += new EventHandler<MRFQButtonClickEventArgs>(OnStatusWindowWithdrawButtonClick);
            newStatusControl.RejectButtonClick += new EventHandler<MRFQButtonClickEventArgs>(OnStatusWindowRejectButtonClick);
            newStatusControl.EditButtonClick += new EventHandler<MRFQButtonClickEventArgs>(OnStatusWindowEditButtonClick);

            this.rfqStatusStackPanel.Children.Insert(0, newStatusControl);
        }

        /// <summary>
        /// Scans the panel children in order, skips anything that is not a status row, and returns
        /// the first row whose RequestId matches, or null when none does.
        /// </summary>
        private ManualRFQStatusControl GetStatusControl(string RequestId)
        {
            ManualRFQStatusControl statusControl = null;

            for (int index = 0; index < this.rfqStatusStackPanel.Children.Count; index++)
            {
                UIElement element = this.rfqStatusStackPanel.Children[index];

                if (element != null && element is ManualRFQStatusControl)
                {
                    if (((ManualRFQStatusControl)element).RequestId == RequestId)
                    {
                        statusControl = element as ManualRFQStatusControl;
                        break;
                    }
                }
            }

            return statusControl;
        }

        /// <summary>
        /// Closed or unknown requests open nothing. An existing window for the id is brought
        /// forward instead of opening a second one. A new ManualPricer window opens only for
        /// requests still in the New state.
        /// </summary>
        private void CreateManualPricerWindow(string RequestId)
        {
            if (string.IsNullOrEmpty(RequestId))
            {
                return;
            }

            ManualRFQRequest requestObj = ManualRFQRepository.Instance.GetRequestById(RequestId);

            if (requestObj == null || requestObj.IsClosed)
            {
                return;
            }

            if (manualPricersList.ContainsKey(RequestId))
            {
                FXIDetachableWindow window = manualPricersList[RequestId];

                if (window != null)
                {
                    window.BringToFront();
                    window.Focus();
                }

                return;
            }

            // Swap requests (and FXSPOT, which no parsed request carries: a spot request is Spot)
            // never open a pricer window from this view; they are handed to EditButtonClick
            // subscribers, and nothing is added to manualPricersList for them.
            if (requestObj.TradeType == TradeTypes.FXSPOT || requestObj.TradeType == TradeTypes.FXSWAP)
            {
                CreateSwapManualPricerWindow(requestObj);
                return;
            }

            if (requestObj.State != MRFQRequestStates.New)
            {
                return;
            }

            FXIDetachableWindow manualPricerWindow = new FXIDetachableWindow();
            manualPricerWindow.Title = ApplicationInfo.ApplicatiionTitle + " - " + MessageDisplayUtils.Instance.GetDisplayText("MANUAL_PRICER_TEXT_PROPER_CASE");
            manualPricerWindow.Content = new ManualPricer(requestObj, manualRFQManager);
            manualPricerWindow.AllowWindowMaximizable = true;
            manualPricerWindow.AllowWindowClosable = true;
            // Width and height also serve as the minimum sizes, so the window opens at 650 x 600
            // and cannot be made smaller.
            manualPricerWindow.MinWidth = manualPricerWindow.Width = 650;
            manualPricerWindow.MinHeight = manualPricerWindow.Height = 600;
            manualPricerWindow.Closing += new System.ComponentModel.CancelEventHandler(OnManualPricerWindowClosing);
            manualPricerWindow.Show();
            manualPricersList[RequestId] = manualPricerWindow;
        }

        /// <summary>
        /// Hands the request id to EditButtonClick subscribers; with none, the edit does nothing.
        /// </summary>
        private void CreateSwapManualPricerWindow(ManualRFQRequest RequestObj)
        {
            if (RequestObj == null)
            {
                return;
            }

            if (this.EditButtonClick != null)
            {
                this.EditButtonClick(this, new MRFQButtonClickEventArgs(RequestObj.Id));
            }
        }

        /// <summary>
        /// Runs only for windows opened by CreateManualPricerWindow. It forgets the window and ends
        /// the quote edit for its id. It never sets Cancel, so the close always goes ahead, and
        /// failures are logged.
        /// </summary>
        private void OnManualPricerWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            FXIDetachableWindow manualPricerWindow = sender as FXIDetachableWindow;

            if (manualPricerWindow == null)
            {
                return;
            }

            ManualPricer manualPricerControl = manualPricerWindow.Content as ManualPricer;

            if (manualPricerControl == null || string.IsNullOrEmpty(manualPricerControl.RequestId))
            {
                return;
            }

            if (manualPricersList.ContainsKey(manualPricerControl.RequestId))
            {
                try
                {
                    manualPricersList.Remove(manualPricerControl.RequestId);
                    manualRFQManager.EndQuoteEdit(manualPricerControl.RequestId);
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception occured at ManualRFQStatusView.OnManualPricerWindowClosing", ex);
                }
            }
        }

        /// <summary>
        /// Starting arguments for both tear-off paths: the current size, this view as the panel, a
        /// width fixed at the current ActualWidth and a minimum height of MIN_HEIGHT. Callers then
        /// add the location and the tear-off state.
        /// </summary>
        private TearOffEventArgs GetTearOffEventArgs()
        {
            TearOffEventArgs tearOffEventArgs = new TearOffEventArgs();
            tearOffEventArgs.ResizeModeType = System.Windows.ResizeMode.CanResize;
            tearOffEventArgs.WindowSize = new Size(this.ActualWidth, this.ActualHeight);
            tearOffEventArgs.DetachPanel = this;
            tearOffEventArgs.FXIView = FXIViews.ManualRFQStatus;
            tearOffEventArgs.ResizeModeType = ResizeMode.CanResize;
            tearOffEventArgs.MaxWidth = tearOffEventArgs.MinWidth = this.ActualWidth;
            tearOffEventArgs.MinHeight = MIN_HEIGHT;
            return tearOffEventArgs;
        }

        #endregion Private Methods
    }

    /// <summary>
    /// A user control that declares its own TearOffButtonClicked event and Attached flag.
    /// ManualRFQStatusView above derives from UserControl directly and declares the same two
    /// members itself.
    /// </summary>
    public class StatusViewBase : UserControl
    {
        public event TearOffEventHandler TearOffButtonClicked;
        public bool Attached { get; set; }
    }
}

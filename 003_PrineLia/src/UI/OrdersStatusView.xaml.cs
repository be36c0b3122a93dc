/*
 * A WPF user control that shows one status card per order, newest at the top, and keeps the cards
 * in step with the order book. Order-book, amendment and count events can arrive on any thread;
 * each handler first drops input it does not care about, then re-posts itself to the dispatcher,
 * then creates, updates or removes cards and enables the bulk buttons. Buttons on the cards and on
 * the toolbar do not act on orders themselves: the view raises its own events for the host to
 * handle. A 500 ms timer removes closed cards once the user's auto-clear delay has passed.
 * InitializePostLogin must run before the view takes part in trading and ReleaseResources detaches
 * it again, while GetLayoutDetails and RestoreTearOffState save and restore the detached window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

using BrameVan.Portable.Utils;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.Subscriptions;
using System.Windows.Threading;

namespace PrineLia.UI
{
    public partial class OrdersStatusView : UserControl
    {
        /// <summary>
        /// Public minimum height constant, in device-independent pixels.
        /// </summary>
        public const double MIN_HEIGHT = 170;
        /// <summary>
        /// Minimum height given to the detached window by GetTearOffEventArgs, so a torn-off panel
        /// cannot be shrunk below 300.
        /// </summary>
        const int ORDER_STATUS_MIN_HEIGHT = 300;        
        /// <summary>
        /// Time window, in seconds, in which OnOrderUpdated keeps retrying for an order whose card
        /// does not exist yet. It is measured from the first miss recorded in
        /// controlsPendingToBeCreated.
        /// </summary>
        const int MAX_WAIT_TIME_TO_CREATE_CONTROL = 5; // seconds

        #region private fields

        /// <summary>
        /// Applied to every new card: a 3-pixel gap below each card in the stack.
        /// </summary>
        private Thickness controlMargin = new Thickness(0, 0, 0, 3);
        /// <summary>
        /// Empty until InitializePostLogin assigns a unique id. The id selects this view's
        /// TOBSubscriptionHelper instance and is stamped on each card and on Fill @ MKT requests.
        /// </summary>
        private string viewId = string.Empty;
        /// <summary>
        /// Maps an order id to the time OnOrderUpdated first found no card for it. It is read and
        /// written only after the dispatcher check, so only the UI thread touches it.
        /// </summary>
        private Dictionary<string, System.DateTime> controlsPendingToBeCreated = new Dictionary<string, System.DateTime>();

        /// <summary>
        /// The two handlers wrapped as delegates, so BeginInvoke can re-post them with their sender
        /// and arguments when an order event arrives off the UI thread.
        /// </summary>
        private OrderUpdateDelegate orderSubmitted;
        private OrderUpdateDelegate orderUpdated;
        /// <summary>
        /// Delegates used to re-post the button and counter updates to the dispatcher; they point
        /// at UpdateButtonEnableState and UpdateActiveOrdersCount.
        /// </summary>
        private UpdateButtonStateEventHandler buttonStateUpdater;
        private ActiveOrdersCountUpdateEventHandler activeOrdersCountUpdater;
        /// <summary>
        /// Created in InitializePostLogin on this control's dispatcher, so its Tick handler always
        /// runs on the UI thread and can touch the stack panel directly.
        /// </summary>
        private DispatcherTimer timer;
        private Options userOptions;

        /// <summary>
        /// Raised, when the user has clicked on the OFF button in one of the status panels.
        /// </summary>
        private System.EventHandler<OrderCancelEventArgs> orderCancelRequested;

        /// <summary>
        /// Raised, when the user has clicked on one/multiple order resume/suspend buttons.
        /// </summary>
        private System.EventHandler<SupendResumeRequestEventArgs> orderSuspendResumeRequested;
        /// <summary>
        /// Separate from orderSuspendResumeRequested: this one carries the Suspend All / Resume All
        /// requests, which have no order id.
        /// </summary>
        private System.EventHandler<SupendResumeRequestEventArgs> ordersSuspendResumeRequested;

        /// <summary>
        /// Raised, when the user has clicked on OFF ALL button.
        /// </summary>
        private System.EventHandler OffAllButtonClicked;

        /// <summary>
        /// Backing field of OrderFillAtMarketRequested, raised from OnFillAtMarketRequested.
        /// </summary>
        private System.EventHandler<FillAtMarktEventArgs> orderFillAtMarketRequested;

        /// <summary>
        /// Raised when the user wants to change the view type.
        /// </summary>
        private TearOffEventHandler TearOffButtonClick;

        #endregion

        #region Constructor
        /// <summary>
        /// Only wires up the delegates and the initial button states; the order-book subscriptions
        /// and the button click handlers wait for InitializePostLogin.
        /// </summary>
        public OrdersStatusView()
        {
            // Required to initialize variables
            InitializeComponent();

            // Built once here, so every cross-thread re-post reuses the same delegate instance.
            orderSubmitted = new OrderUpdateDelegate(this.OnOrderSubmitted);
            orderUpdated = new OrderUpdateDelegate(this.OnOrderUpdated);

            buttonStateUpdater = new UpdateButtonStateEventHandler(this.UpdateButtonEnableState);
            activeOrdersCountUpdater = new ActiveOrdersCountUpdateEventHandler(this.UpdateActiveOrdersCount);

            // All four toolbar buttons start disabled; the count events and
            // UpdateClearAllButtonState turn them on when there are orders to act on.
            this.buttonClearAll.IsEnabled = false;
            this.buttonOffAll.IsEnabled = false;

            this.buttonResumeAll.IsEnabled = false;
            this.buttonSuspendAll.IsEnabled = false;

            // The view starts docked in the main window; the tear-off code flips this flag and
            // GetLayoutDetails reads it to decide whether to save the floating window.
            this.Attached = true;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Call after login and before orders arrive. Each call adds the order-book, amendment and
        /// button handlers once more, and ReleaseResources removes one copy of each.
        /// </summary>
        public void InitializePostLogin()
        {
            // Drops any cards left from an earlier session, so the view starts empty.
            this.orderStatusStackPanel.Children.Clear();

            // These events may be raised on non-UI threads; every handler below deals with that
            // itself.
            OrderBook.ESPOrderBookInstance.OrderSubmitted += new EventHandler<OrderUpdatedEventArgs>(OnOrderSubmitted);
            OrderBook.ESPOrderBookInstance.OrderUpdated += new EventHandler<OrderUpdatedEventArgs>(OnOrderUpdated);
            OrderBook.ESPOrderBookInstance.OpenOrdersCountChanged += new EventHandler<OpenOrdersCountChangedEventArg>(OnOpenOrdersCountChanged);
            OrderBook.ESPOrderBookInstance.SuspendedOrdersCountChanged += new EventHandler<OrdersCountChangedEventArgs>(OnSuspendedOrdersCountChanged);
            
            // Amendment acks for every view arrive here; OnOrderAmendRequestAcknowledged keeps
            // only those tagged with FXIViews.OrderStatus.
            GridAPIClient.Instance.OrderAmendmentRequestAcknowledged += OnOrderAmendRequestAcknowledged;

            // TearOff button is shown only when detachable panels are allowed
            this.orderStatusPanel.TearOffButtonVisibility = AppData.UserPermissionsObj.AllowDetachablePanels ? Visibility.Visible : Visibility.Collapsed;
            // The panel's tear-off button is routed through OnTearOffButtonClicked, which turns it
            // into this view's TearOffButtonClicked event.
            this.orderStatusPanel.TearOffButtonClicked += new TearOffClickedEventHandler(OnTearOffButtonClicked);
            this.orderStatusPanel.TransitionControlMargin = new Thickness(70, 0, 0, 0);

            // The toolbar buttons only get their handlers here, so before login they do nothing
            // even if enabled.
            this.buttonClearAll.Click += new RoutedEventHandler(OnClearAllClick);
            this.buttonOffAll.Click += new RoutedEventHandler(OnOffAllClick);

            this.buttonSuspendAll.Click += new RoutedEventHandler(OnSuspendAllButtonClick);
            this.buttonResumeAll.Click += new RoutedEventHandler(OnResumeAllButtonClick);

            // Must be set before the first order arrives: CreateOrderStatusControl and the Fill @
            // MKT request both copy it.
            this.viewId = CommonUtils.CreateUniqueViewIdentifier();
            // OnOrderAmendRequestAcknowledged re-posts itself through this field when it is called
            // off the UI thread.
            this.orderAmendmentReqAcknowledged = OnOrderAmendRequestAcknowledged;

            // The extended header is used only when the branding setting holds "true" in any
            // letter case; a missing, empty or other value keeps the title from the markup.
            if (ApplicationInfo.BrandingConfig.OrderStatus != null)
            {
                string showAdditinalInfo = ApplicationInfo.BrandingConfig.OrderStatus.ShowAdditionalHeaderInfo;
                if (!string.IsNullOrEmpty(showAdditinalInfo))
                {
                    if (Converter.ConvertToLower(showAdditinalInfo) == "true")
                    {
                        this.orderStatusPanel.Title = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATUS_HEADER_WITH_ADDITIONAL_TEXT");
                    }
                }
            }

            // Cached option object; OnTimerElapsed reads AppData.OptionsObj again on every tick,
            // so changes to the auto-clear settings take effect at once.
            userOptions = AppData.OptionsObj as Options;

            //start the timer
            timer = new DispatcherTimer(DispatcherPriority.Render, this.Dispatcher);
            // Every 500 ms the timer looks for closed cards that are due for auto-clear, so a card
            // is removed at most about half a second after its delay expires.
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += new EventHandler(OnTimerElapsed);
            timer.Start();
        }

        /// <summary>
        /// Undoes InitializePostLogin: it detaches the handlers, empties the view and, when the
        /// view is floating, closes its detached window.
        /// </summary>
        public void ReleaseResources()
        {
            #region check whether the function is being called on the UI Thread

            // Off the UI thread the method posts itself to the dispatcher and returns at once, so
            // the caller may return before the handlers are actually removed.
            if (!Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new ClearUIEventHandler(this.ReleaseResources), null);
                return;
            }

            #endregion
            
            // Removing with a method group matches the delegates added in InitializePostLogin,
            // because a delegate to the same method on the same target compares equal.
            OrderBook.ESPOrderBookInstance.OrderSubmitted -= OnOrderSubmitted;
            OrderBook.ESPOrderBookInstance.OrderUpdated -= OnOrderUpdated;
            OrderBook.ESPOrderBookInstance.OpenOrdersCountChanged -= OnOpenOrdersCountChanged;
            OrderBook.ESPOrderBookInstance.SuspendedOrdersCountChanged -= OnSuspendedOrdersCountChanged;
            
            GridAPIClient.Instance.OrderAmendmentRequestAcknowledged -= OnOrderAmendRequestAcknowledged;

            // A new RoutedEventHandler for the same method and target is equal to the one added at
            // login, so this removes that handler.
            this.buttonClearAll.Click -= new RoutedEventHandler(OnClearAllClick);
            this.buttonOffAll.Click -= new RoutedEventHandler(OnOffAllClick);

            this.buttonSuspendAll.Click -= new RoutedEventHandler(OnSuspendAllButtonClick);
            this.buttonResumeAll.Click -= new RoutedEventHandler(OnResumeAllButtonClick);

            // Already on the UI thread here, so Clear empties the stack and resets the counter at
            // once.
            this.Clear();

            // Close Detached window
            if (!Attached)
            {
                // When floating, this control is hosted in a detachable window, which is found by
                // walking up the visual tree; a null result means no such parent and nothing to
                // close.
                FXIDetachableWindow parentWindow = UIHelpers.FindParent<FXIDetachableWindow>(this);
                if (parentWindow != null)
                {
                    TearOffHelper.CloseDetachedWindow(parentWindow);
                }
            }
        }

        /// <summary>
        /// Unlike the other loops over the stack, this one casts every child directly, so the panel
        /// must hold only OrderStatusControl instances when it runs.
        /// </summary>
        public void ApplySettings()
        {
            foreach (OrderStatusControl orderSummaryPanel in orderStatusStackPanel.Children)
            {
                orderSummaryPanel.ApplySettings();
            }
        }

        /// <summary>
        /// Refreshes every card so its numbers are shown in the new format.
        /// </summary>
        public void HandleNumberFormattingChange()
        {
            try
            {
                // Each card is first refilled from the order book, when the order is still there,
                // and then asked to re-apply its number formatting; a card whose order is gone is
                // still reformatted with its old data.
                for (int i = 0; i < orderStatusStackPanel.Children.Count; i++)
                {
                    UIElement element = orderStatusStackPanel.Children[i];

                    if (element != null && element is OrderStatusControl)
                    {
                        OrderStatusControl orderStatusControlObj = element as OrderStatusControl;
                        var orderObj = OrderBook.ESPOrderBookInstance.GetOrderByOrderId(orderStatusControlObj.OrderId);
                        if (orderObj != null)
                        {
                            orderStatusControlObj.Update(orderObj);
                        }

                        orderStatusControlObj.HandleNumberFormattingChange();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrdersStatusView.ApplySettings: ", ex);
            }
        }

        /// <summary>
        /// Removes all cards and shows zero active orders; when called off the UI thread it posts
        /// itself to the dispatcher and returns.
        /// </summary>
        public void Clear()
        {
            #region check whether the function is being called on the UI Thread

            if (!Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new UpdateUIEventHandler(this.Clear), null);
                return;
            }

            #endregion

            orderStatusStackPanel.Children.Clear();
            // The counter takes a display string, so zero is passed as text.
            UpdateActiveOrdersCount("0");
        }

        /// <summary>
        /// Colours, fonts and styles are looked up by key in the application resources; a missing
        /// key or a resource of another type gives null through the as cast.
        /// </summary>
        public void ApplyTheme()
        {
            this.orderStatusPanel.ApplyTheme();

            // Background Color
            gridOrderStatus.Background = Application.Current.Resources["ospBackground"] as Brush;
            gridOrderStatusHeader.Background = Application.Current.Resources["ospToolbarBackground"] as Brush;
            this.textBlockActiveOrders.Foreground = Application.Current.Resources["ospLabelForeground"] as Brush;
            //FontName
            this.textBlockActiveOrders.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

            //ActiveOrderCount
            this.textBlockActiveOrderCount.Foreground = Application.Current.Resources["ospValueForeground"] as Brush;
            //FontName
            this.textBlockActiveOrderCount.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

            //ButtonClearAll
            this.buttonClearAll.Background = Application.Current.Resources["ospClearButtonBackground"] as Brush;
            this.buttonClearAll.Foreground = Application.Current.Resources["ospClearButtonForeground"] as Brush;
            this.buttonClearAll.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

            //ButtonOFFAll
            this.buttonOffAll.Background = Application.Current.Resources["buttonOffAllBackground"] as Brush;
            this.buttonOffAll.Foreground = Application.Current.Resources["buttonOffAllForeground"] as Brush;
            this.buttonOffAll.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

            //ButtonSuspendAll
            this.buttonSuspendAll.Style = Application.Current.Resources["Win8ButtonStyle"] as Style;
            // Set Font Family
            this.buttonSuspendAll.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

            //ButtonResumeAll
            this.buttonResumeAll.Style = Application.Current.Resources["Win8ButtonStyle"] as Style;
            // Set Font Family
            this.buttonResumeAll.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

            //No Active Orders Label
            this.textBlockPanelText.Foreground = Application.Current.Resources["ospStatusLabelForeGround"] as Brush;

            // Cards are themed one by one, because each card holds its own brushes.
            for (int i = 0; i < orderStatusStackPanel.Children.Count; i++)
            {
                UIElement element = orderStatusStackPanel.Children[i];

                if (element != null && element is OrderStatusControl)
                {
                    OrderStatusControl orderStatusControlObj = element as OrderStatusControl;
                    orderStatusControlObj.ApplyTheme();
                }
            }
        }

        /// <summary>
        /// Need to call this method to apply any Tear Off settings which user has saved previously.
        /// </summary>
        public void RestoreTearOffState()
        {
            // Each of these checks returns early, so nothing happens unless a saved layout exists
            // and marks the view as floating.
            ApplicationLayout applicationLayout = AppData.Layout;
            if (applicationLayout == null || applicationLayout.OrderStatusView == null) return;

            OrderStatusViewLayout orderStatusViewLayout = applicationLayout.OrderStatusView;
            if (orderStatusViewLayout == null) return;

            if (!orderStatusViewLayout.Floating) return;

            // Without a TearOffButtonClicked subscriber nothing is detached, but the top-most flag
            // below is still applied.
            if (TearOffButtonClick != null)
            {
                // By default, tear off button will be visible on order status panel. So, before firing
                // the tear off state event, set the button state to false (i.e. detach) to make the panel in consistent state
                this.orderStatusPanel.SetTearOffButtonState(false);
                // Starts from the current size and position, then overrides them with the saved
                // location and, where present, the saved size.
                TearOffEventArgs tearOffArgs = GetTearOffEventArgs();
                tearOffArgs.TearOffState = true;
                tearOffArgs.Location = new Point(orderStatusViewLayout.Location.X, orderStatusViewLayout.Location.Y);

                // A saved size with a zero width or height is ignored and the current size is
                // kept.
                if (orderStatusViewLayout.Size.Width != 0 && orderStatusViewLayout.Size.Height != 0)
                {
                    tearOffArgs.WindowSize = new Size(orderStatusViewLayout.Size.Width, orderStatusViewLayout.Size.Height);
                    // Width is fixed to the saved value: for example a saved 420 x 600 window is
                    // locked at width 420, while the height may still change down to
                    // ORDER_STATUS_MIN_HEIGHT.
                    tearOffArgs.MinWidth = tearOffArgs.MaxWidth = tearOffArgs.WindowSize.Width;
                }

                WindowState windowState = WindowState.Normal;
                // Parsing ignores case, so the name written by GetLayoutDetails, such as
                // "Maximized", round-trips; if the text is empty or unknown, DetachWindowState
                // keeps whatever GetTearOffEventArgs gave it.
                if (!string.IsNullOrEmpty(orderStatusViewLayout.WindowState) && Enum.TryParse<WindowState>(orderStatusViewLayout.WindowState, true, out windowState))
                {
                    tearOffArgs.DetachWindowState = windowState;
                }
                TearOffButtonClick(this, tearOffArgs);
            }

            // Applied after the detach event, so the top-most button state is set on the panel
            // once it has been torn off.
            if (orderStatusViewLayout.TopMost)
            {
                this.orderStatusPanel.SetTopMostButtonState(true);
            }
        }

        /// <summary>
        /// Builds the layout that RestoreTearOffState reads back. When docked, only Floating =
        /// false is filled in; size, location, window state and top-most are saved only for a
        /// floating view.
        /// </summary>
        public OrderStatusViewLayout GetLayoutDetails()
        {
            OrderStatusViewLayout orderStatusViewLayout = new OrderStatusViewLayout();
            orderStatusViewLayout.Floating = !this.Attached;
            if (orderStatusViewLayout.Floating)
            {
                // The saved size is the view's own size, not the window's, and it is cut to whole
                // pixels: a width of 412.6 is saved as 412.
                orderStatusViewLayout.Size = new ViewSize((int)this.ActualWidth, (int)this.ActualHeight);

                FXIDetachableWindow parentWindow = UIHelpers.FindParent<FXIDetachableWindow>(this);
                if (parentWindow != null)
                {
                    // Stored as the enum name, the form that RestoreTearOffState parses back with
                    // Enum.TryParse.
                    orderStatusViewLayout.WindowState = parentWindow.WindowState.ToString();
                    orderStatusViewLayout.Location = new ViewLocation((int)parentWindow.Left, (int)parentWindow.Top);
                    orderStatusViewLayout.TopMost = parentWindow.Topmost;
                }                
            }

            return orderStatusViewLayout;
        }

        /// <summary>
        /// Display the order suspend/resume failure message in the Order Status status bar
        /// </summary>
        /// <param name="EventArgs"></param>
        public void DisplayOrderSuspendResumeStatus(SuspendResumeOrderAckEventArgs EventArgs)
        {
            #region Checks

            // The filter runs before the dispatcher hop, so acks for other views or without an
            // order id are dropped on the calling thread.
            if (EventArgs == null || string.IsNullOrEmpty(EventArgs.OrderId) || (EventArgs.FXIView != FXIViews.OrderStatus))
            {
                return;
            }

            #endregion

            #region check whether the function is being called on the UI Thread

            // Re-posted with the same argument object, so the checks above run again on the UI
            // thread and pass.
            if (!Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new DisplayOrderSuspendResumeStatusEventHandler(this.DisplayOrderSuspendResumeStatus), EventArgs);
                return;
            }

            #endregion

            try
            {
                // Only failures are shown; a successful suspend or resume puts no message in the
                // status bar.
                if (!EventArgs.Successful)
                {
                    // The action picks the message: Suspend gives the suspend-failure text and any
                    // other action the resume-failure text, each formatted with the order id.
                    string displayTextID = (EventArgs.SuspendResumeAction == SuspendResumeActions.Suspend ? "ID_ORDER_SUSPEND_FAILURE_MESSAGE" : "ID_ORDER_RESUME_FAILURE_MESSAGE");
                    string statusMessage = MessageDisplayUtils.Instance.GetDisplayText(displayTextID, EventArgs.OrderId);
                    orderStatusPanel.DisplayMessage(statusMessage, MesssageDisplayTypes.ERROR);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXBoardView.ShowOrderSubmissionResponse ", ex);
            }
        }

        public void HandlePreferredProviderChange()
        {
            // Passes the preferred-provider change on to this view's top-of-book subscriptions,
            // the same helper instance that OnOrderSubmitted subscribes through.
            TOBSubscriptionHelper.GetInstance(viewId).HandlePreferredProviderChange();
        }

        /// <summary>
        /// Lets a keypad shortcut act like clicking Clear All.
        /// </summary>
        public void HandleKeyPadClearAllButtonPress()
        {
            // A disabled Clear All button, meaning no closed cards, makes the shortcut do nothing.
            if (!this.buttonClearAll.IsEnabled)
                return;

            OnClearAllClick(this.buttonClearAll, new RoutedEventArgs());
        }
        #endregion

        #region public properties
       
        /// <summary>
        /// True while the view sits in the main window, false while floating; read by the tear-off
        /// handler, ReleaseResources, GetLayoutDetails and OnOrderSubmitted.
        /// </summary>
        public bool Attached { get; set; }
        /// <summary>
        /// Read-only; it is empty until InitializePostLogin has run.
        /// </summary>
        public string ViewId
        {
            get
            {
                return viewId;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Turns the panel's tear-off button into this view's TearOffButtonClicked event, filled in
        /// with the current size and position.
        /// </summary>
        private void OnTearOffButtonClicked(object sender, PanelButtonClickedEventArgs e)
        {
            // A request to re-attach (TearOffState false) while already attached is ignored; when
            // floating, both states are passed on.
            if (Attached && !e.TearOffState)
            {
                return;
            }

            if (TearOffButtonClick != null)
            {
                TearOffEventArgs tearOffArgs = GetTearOffEventArgs();
                tearOffArgs.TearOffState = e.TearOffState;
                TearOffButtonClick(this, tearOffArgs);
            }
        }

        #region Event Handlers

        /// <summary>
        /// Called when an order has been submitted; creates or updates the status control for the order
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOrderSubmitted(object sender, OrderUpdatedEventArgs e)
        {
            try
            {
                #region Checks

                // The filter runs before the dispatcher hop, so failed or id-less submissions are
                // never re-posted.
                if (e == null || string.IsNullOrEmpty(e.OrderId) || !e.IsSucessfull)
                {
                    return;
                }

                #endregion

                #region check whether the function is being called on the UI Thread

                // Off the UI thread the handler re-posts itself with the same sender and arguments
                // and returns; the checks above run again on the UI thread.
                if (!Dispatcher.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(this.orderSubmitted, sender, e);
                    return;
                }

                #endregion

                // The event carries only the id; the card is built from the order book's current
                // copy of the order.
                var orderObj = OrderBook.ESPOrderBookInstance.GetOrderByOrderId(e.OrderId);

                #region Checks

                if (orderObj == null)
                {
                    MessageLogger.Instance.LogMessage("OrderStatusView.OnOrderSubmitted, Order Object not found for OrderId: " + e.OrderId);
                    return;
                }

                #endregion

                // Loop orders that come back from the persistence query get no card and no
                // top-of-book subscription: the order book manager cancels them after the restore.
                if (orderObj.ReceivedInPersistenceOrderQuery && orderObj.ExecutionStrategyType == OrderTypes.Loop)
                {
                    // Non-executable order for which we are not interested
                    return;
                }

                // check whether there is already an control exists for this order or not.
                OrderStatusControl orderStatusControlObj = GetOrderStatusControl(e.OrderId);

                // A card that already exists gets a full Update and nothing else: no second
                // subscription and no change to Clear All or the window.
                if (orderStatusControlObj != null)
                {
                    orderStatusControlObj.Update(orderObj);
                    return;
                }

                // A new card goes to the top of the stack and hides the empty-view label.
                this.CreateOrderStatusControl(orderObj);

                // A newly submitted order may already be closed, so Clear All is recomputed from
                // the cards.
                this.UpdateClearAllButtonState();

                // Top-of-book prices for the order's currency pair are subscribed through this
                // view's own helper instance, keyed by viewId.
                TOBSubscriptionHelper.GetInstance(viewId).MakeSubscription(orderObj.CcyPair);

                // If the orders status is detached bring the it into focus for user, so that user can see filled order
                if (!Attached)
                {
                    // While floating, a new card brings the detached window forward, first
                    // restoring it if minimized, so the user sees the new order.
                    var detachedControl = Telerik.Windows.Controls.ParentOfTypeExtensions.ParentOfType<FXIDetachableWindow>(this);
                    if (detachedControl != null)
                    {
                        if (detachedControl.WindowState == WindowState.Minimized)
                        {
                            detachedControl.WindowState = WindowState.Normal;
                        }
                        detachedControl.BringToFront();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderStatusView.OnOrderSubmitted ", ex);
            }
        }
        /// <summary>
        /// Called when ESP Order Book has notified Removal or Update in ESP Order Book
        /// Gets the Order Object from ESPOrderBook and displays same in the view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOrderUpdated(object sender, OrderUpdatedEventArgs e)
        {
            try
            {
                #region Checks

                // Same filter as OnOrderSubmitted: failed or id-less updates are dropped before
                // any thread switch.
                if (e == null || string.IsNullOrEmpty(e.OrderId) || !e.IsSucessfull)
                {
                    return;
                }

                #endregion

                #region check whether the function is being called on the UI Thread

                // Also reached from the retry task below, which runs on a pool thread; this
                // re-post brings each retry back to the UI thread.
                if (!Dispatcher.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(this.orderUpdated, sender, e);
                    return;
                }

                #endregion

                // A missing order is only logged; the card, if any, keeps its last state.
                var orderObj = OrderBook.ESPOrderBookInstance.GetOrderByOrderId(e.OrderId);

                #region Checks

                if (orderObj == null)
                {
                    MessageLogger.Instance.LogMessage("OrderStatusView.OnOrderUpdated, Order Object not found for OrderId: " + e.OrderId);
                    return;
                }

                #endregion

                // check whether there is already an control exists for this order or not.
                OrderStatusControl orderStatusControlObj = GetOrderStatusControl(e.OrderId);

                // No card yet, usually because the update arrived before OnOrderSubmitted made it.
                // This branch only schedules another run of this handler; the card itself is
                // created only by OnOrderSubmitted.
                if (orderStatusControlObj == null)
                {
                    bool createControl = true;
                    // check whether we didn't already attempted to create control for given order id
                    if (!controlsPendingToBeCreated.ContainsKey(e.OrderId))
                    {
                        // The first miss records the current time; later misses compare against it
                        // and do not reset it.
                        controlsPendingToBeCreated[e.OrderId] = DateTime.Now;
                    }
                    else
                    {
                        // Once the first miss is more than MAX_WAIT_TIME_TO_CREATE_CONTROL seconds
                        // old, the retries stop. For example, first miss at 0 s: retries run at
                        // about 1, 2, 3, 4 and 5 s, and a miss after 5 s ends the loop.
                        var creationDate = controlsPendingToBeCreated[e.OrderId];
                        var pendingPeriod = (DateTime.Now - creationDate);
                        // The entry stays in the map, so every later miss for this order id past
                        // the window gives up at once.
                        if (pendingPeriod.TotalSeconds > MAX_WAIT_TIME_TO_CREATE_CONTROL)
                        {
                            createControl = false;
                        }
                    }
                    if (createControl)
                    {
                        // The retry waits one second on a pool thread, so the UI thread is never
                        // blocked, and then calls this handler again, which re-posts to the
                        // dispatcher.
                        var createOrderStatusControl = new Action(() =>
                        {
                            System.Threading.Thread.Sleep(1000);
                            this.OnOrderUpdated(sender, e);
                        });
                        var t = new System.Threading.Tasks.Task(createOrderStatusControl);
                        t.Start();
                    }
                    // Returns without touching Clear All; the retry, or OnOrderSubmitted, does
                    // that once the card exists.
                    return;
                }
                else
                {
                    // Existing cards get UpdateDynamicStates, unlike the full Update used on
                    // submission and on a formatting change.
                    orderStatusControlObj.UpdateDynamicStates(orderObj);
                }

                // The update may have closed the order, so Clear All is recomputed from all cards.
                this.UpdateClearAllButtonState();
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderStatusView.OnOrderUpdated ", ex);
            }
        }

        /// <summary>
        /// May run on any thread: both calls below re-post themselves to the dispatcher when
        /// needed.
        /// </summary>
        private void OnOpenOrdersCountChanged(object sender, OpenOrdersCountChangedEventArg e)
        {
            // OFF ALL is enabled only while at least one order is open.
            var state = e.Count > 0 ? true : false;
            this.UpdateButtonEnableState(buttonOffAll, state);
            // The counter shows the open-order count from the book, not the number of cards in the
            // stack.
            this.UpdateActiveOrdersCount(Converter.ConvertToString(e.Count));
        }

        /// <summary>
        /// The card's OFF button: the view looks up the order and raises CancelOrderRequested; the
        /// order is not cancelled here.
        /// </summary>
        private void OnCancelOrderRequested(object sender, EventArgs e)
        {
            // This event is raised when the user has clicked on the OFF button in the respsctive controls
            OrderStatusControl orderStatusControlObj = sender as OrderStatusControl;
            // The as cast above gives null for any other sender, and GetOrder turns that, an empty
            // id or an unknown order into null, which ends the handler.
            Order orderObj = GetOrder(orderStatusControlObj);
            if (orderObj == null)
            {
                return;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Order Status View: User Clicked On OFF Button. OrderId: " + orderObj.OrderId);

            #region Raise the event to notify the order

            // Only the order id is passed on; without a subscriber the click is logged and nothing
            // else happens.
            if (orderCancelRequested != null)
            {
                orderCancelRequested(this, new OrderCancelEventArgs() { OrderId = orderObj.OrderId });
            }

            #endregion
        }

        /// <summary>
        /// Handles a card's own Clear button by removing that one card.
        /// </summary>
        private void OnRemoveControlRequested(object sender, EventArgs e)
        {
            // When the user clicked the clear button, remove the orderstatus panel from the stackpanel
            if (sender == null) return;

            // Any sender that is not an OrderStatusControl is ignored.
            OrderStatusControl orderStatusControlObj = sender as OrderStatusControl;
            if (orderStatusControlObj == null)
            {
                return;
            }

            //remove the completed/rejected order status panel from the stack panel only when
            // the user clicked on it
            if (orderStatusStackPanel.Children.Contains(orderStatusControlObj))
            {
                // The Contains check makes a second request for a card that is already removed do
                // nothing.
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Order Status View: Removing OrderStatusControl, Trigger:Clear button,  OrderId: " + orderStatusControlObj.OrderId);
                orderStatusStackPanel.Children.Remove(orderStatusControlObj);
            }

            // Update the noActiveOrders label state only when removing the order status panel here
            //because when the user clicks the ClearAll button, it removes all the panels at once at the bottom
            this.UpdateNoActiveOrdersLabelState();

            // Update the Clear button state
            this.UpdateClearAllButtonState();
        }

        /// <summary>
        /// OFF ALL is only forwarded; the subscriber receives the button as sender and decides what
        /// to cancel.
        /// </summary>
        private void OnOffAllClick(object sender, RoutedEventArgs e)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Order Status View: User clicked OFF ALL button");

            // Passes the event to the subscribers to handle this request
            if (OffAllButtonClicked != null)
            {
                OffAllButtonClicked(sender, new EventArgs());
            }
        }

        /// <summary>
        /// Removes every closed card at once; open cards stay.
        /// </summary>
        private void OnClearAllClick(object sender, RoutedEventArgs e)
        {
            try
            {
                #region remove the closed/Rejected order status control from the Order status stack panel

                try
                {
                    // The closed cards are gathered into a separate list first, because removing
                    // children while looping over the Children collection itself would change it
                    // mid-loop.
                    List<OrderStatusControl> closedOrderStatusControls = GetClosedOrderStatusPanels();

                    foreach (OrderStatusControl orderStatusControlObj in closedOrderStatusControls)
                    {
                        if (orderStatusControlObj != null)
                        {
                            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Order Status View, Removing OrderStatusControl, Trigger:ClearAll,  OrderId: " + orderStatusControlObj.OrderId);
                            // Removal is by reference, so a card that is no longer in the stack
                            // does nothing.
                            orderStatusStackPanel.Children.Remove(orderStatusControlObj);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderStatusView.OnClearAllClick ", ex);
                }

                #endregion
            }
            finally
            {
                // Update the noActiveOrders label state
                this.UpdateNoActiveOrdersLabelState();
            }
        }

        /// <summary>
        /// The card's Fill @ MKT button: after checks the view raises OrderFillAtMarketRequested
        /// with the order, this view's id and a trade channel.
        /// </summary>
        private void OnFillAtMarketRequested(object sender, EventArgs e)
        {
            // This event is raised, when the user has clicked on the Fill @ MKT button in the Order Status Control
            OrderStatusControl orderStatusControlObj = sender as OrderStatusControl;
            Order orderObj = GetOrder(orderStatusControlObj);
            if (orderObj == null)
            {
                return;
            }
            // Closed orders are refused, except a closed order whose state is PartialFilled, which
            // may still be filled at market.
            if (orderObj.IsClosed && orderObj.OrderState != OrderStates.PartialFilled)
            {
                return;
            }

            // Without trading rights the user sees an error in the status bar and no request is
            // raised.
            if (!AppData.IsTradingEnabled)
            {
                string mesg = MessageDisplayUtils.Instance.GetDisplayText("ID_NO_TRADING_CREDENTIAL_ERR");
                orderStatusPanel.DisplayMessage(mesg, MesssageDisplayTypes.ERROR);
                return;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Order Status View: User Clicked Fill @ MKT, OrderId: " + orderObj.OrderId);

            #region Raise the event to notify the order

            if (orderFillAtMarketRequested != null)
            {
                // Hard code values to store
                string tradeChannel = "OCX/DT/OS/FM";
                // The trade channel text is passed on unchanged in the event arguments together
                // with the order and viewId.
                var eventArg = new FillAtMarktEventArgs() { OrderObj = orderObj, ViewId = this.viewId, TradeChannel = tradeChannel };
                orderFillAtMarketRequested(this, eventArg);
            }

            #endregion
        }

        /// <summary>
        /// Called when the user requested for order resume for a singe order.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOrderResumeRequested(object sender, EventArgs e)
        {
            // Suspend and resume share one event; the action field tells the subscriber which one
            // was asked for.
            OrderStatusControl orderStatusControlObj = sender as OrderStatusControl;
            Order orderObj = GetOrder(orderStatusControlObj);
            // Closed or unknown orders cannot be resumed, so the click is ignored.
            if (orderObj == null || orderObj.IsClosed) return;

            // The FXIViews.OrderStatus tag is what DisplayOrderSuspendResumeStatus later checks,
            // so failures come back to this view's status bar.
            if (orderSuspendResumeRequested != null)
            {
                SupendResumeRequestEventArgs eventArgs = new SupendResumeRequestEventArgs()
                {
                    OrderId = orderObj.OrderId,
                    SuspendResumeAction = SuspendResumeActions.Resume,
                    FXIView = FXIViews.OrderStatus
                };

                orderSuspendResumeRequested(this, eventArgs);
            }
        }

        /// <summary>
        /// Called when the user requested for order suspend for a single order.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOrderSuspendRequested(object sender, EventArgs e)
        {
            // Mirror of OnOrderResumeRequested with the Suspend action.
            OrderStatusControl orderStatusControlObj = sender as OrderStatusControl;
            Order orderObj = GetOrder(orderStatusControlObj);
            // Closed or unknown orders cannot be suspended, so the click is ignored.
            if (orderObj == null || orderObj.IsClosed) return;

            if (orderSuspendResumeRequested != null)
            {
                SupendResumeRequestEventArgs eventArgs = new SupendResumeRequestEventArgs()
                {
                    OrderId = orderObj.OrderId,
                    SuspendResumeAction = SuspendResumeActions.Suspend,
                    FXIView = FXIViews.OrderStatus
                };

                orderSuspendResumeRequested(this, eventArgs);
            }
        }

        /// <summary>
        /// Shows the outcome of an amendment made from this view.
        /// </summary>
        private void OnOrderAmendRequestAcknowledged(object sender, OrderAmendmentAckEventArgs e)
        {
            // Acks for other views, or without request data, are dropped before the thread check.
            if (e == null || e.RequestData == null || e.RequestData.FXIView != FXIViews.OrderStatus)
            {
                return;
            }

            #region check whether the function is being called on the UI Thread

            // Re-posts through orderAmendmentReqAcknowledged, the delegate set in
            // InitializePostLogin, with the same sender and arguments.
            if (!Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(this.orderAmendmentReqAcknowledged, sender, e);
                return;
            }

            #endregion

            // A message is shown only when a card for the amended order is still in the stack.
            OrderStatusControl orderStatusControlObj = GetOrderStatusControl(e.RequestData.OrderId);
            if (orderStatusControlObj == null)
            {
                // There is no control bound to given amendment response, do nothing.
                return;
            }

            // Success and failure differ only in the message text and its display type; both are
            // logged at INFO level.
            if (e.Successful)
            {
                string message = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ESP_ORDER_AMEND_SUCCESS", e.RequestData.OrderId);
                orderStatusPanel.DisplayMessage(message, MesssageDisplayTypes.NORMAL);

                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Order Amend: request successful, Order Id: " + e.RequestData.OrderId);
            }
            else
            {
                string message = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ESP_ORDER_AMEND_FAILED", e.RequestData.OrderId);
                orderStatusPanel.DisplayMessage(message, MesssageDisplayTypes.ERROR);

                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Order Amend: request failed, Order Id: " + e.RequestData.OrderId);
            }
        }

        /// <summary>
        /// Suspend All needs a Yes/No confirmation first; the request is sent from
        /// OnSuspendAllConfirmWindowClosed.
        /// </summary>
        private void OnSuspendAllButtonClick(object sender, RoutedEventArgs e)
        {
            string message = MessageDisplayUtils.Instance.GetDisplayText("ID_SUSPEND_ALL_CONFIRM_ALERT_MESSAGE");
            // The alert shows Yes and No buttons; its Closed event carries the choice as a
            // nullable DialogResult.
            FXIAlertWindow alertWindow = new FXIAlertWindow(ApplicationInfo.ApplicatiionTitle, message, AlertImages.Information);
            alertWindow.Closed += new EventHandler<Telerik.Windows.Controls.WindowClosedEventArgs>(this.OnSuspendAllConfirmWindowClosed);
            alertWindow.ShowValidationError(null, ValidationErrorWindowButtons.Yes, ValidationErrorWindowButtons.No);
        }

        /// <summary>
        /// Raises OrdersSuspendResumeRequested with no order id, leaving the choice of orders to
        /// the subscriber.
        /// </summary>
        private void OnSuspendAllConfirmWindowClosed(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            // Only an explicit confirmation sends Suspend All; a null DialogResult, for example when
            // the window is closed another way, cancels it.
            if ((e.DialogResult != true)) return;
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "User clicked on Suspend All button in Order Status view.");

            // Without a subscriber a confirmed click is only logged.
            if (ordersSuspendResumeRequested != null)
            {
                ordersSuspendResumeRequested(this, new SupendResumeRequestEventArgs()
                {
                    FXIView = FXIViews.OrderStatus,
                    SuspendResumeAction = SuspendResumeActions.Suspend //Send this as suspend
                });
            }
        }

        /// <summary>
        /// Same confirmation flow as Suspend All, ending in OnResumeAllConfirmWindowClosed.
        /// </summary>
        private void OnResumeAllButtonClick(object sender, RoutedEventArgs e)
        {
            string message = MessageDisplayUtils.Instance.GetDisplayText("ID_RESUME_ALL_CONFIRM_ALERT_MESSAGE");
            FXIAlertWindow alertWindow = new FXIAlertWindow(ApplicationInfo.ApplicatiionTitle, message, AlertImages.Information);
            alertWindow.Closed += new EventHandler<Telerik.Windows.Controls.WindowClosedEventArgs>(this.OnResumeAllConfirmWindowClosed);
            alertWindow.ShowValidationError(null, ValidationErrorWindowButtons.Yes, ValidationErrorWindowButtons.No);
        }
        
        /// <summary>
        /// Raises OrdersSuspendResumeRequested with the Resume action and no order id.
        /// </summary>
        private void OnResumeAllConfirmWindowClosed(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            // As with Suspend All, only an explicit confirmation sends the Resume All request.
            if ((e.DialogResult != true)) return;
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "User clicked on Resume All button in Order Status view.");

            if (ordersSuspendResumeRequested != null)
            {
                ordersSuspendResumeRequested(this, new SupendResumeRequestEventArgs()
                {
                    FXIView = FXIViews.OrderStatus,
                    SuspendResumeAction = SuspendResumeActions.Resume //Send this as Resume
                });
            }
        }

        /// <summary>
        /// Keeps Suspend All and Resume All in step with the order book's counts.
        /// </summary>
        private void OnSuspendedOrdersCountChanged(object sender, OrdersCountChangedEventArgs e)
        {
            if (e == null) return;

            // Resume All needs at least one suspended order and Suspend All at least one that is
            // not suspended: with 2 suspended and 0 others, Resume All is enabled and Suspend All
            // disabled.
            UpdateButtonEnableState(this.buttonResumeAll, e.SuspenedOrdersCount == 0 ? false : true);
            UpdateButtonEnableState(this.buttonSuspendAll, e.NonSuspenedOrdersCount == 0 ? false : true);
        }

        /// <summary>
        /// Runs every 500 ms on the UI thread and removes closed cards whose auto-clear delay has
        /// passed.
        /// </summary>
        private void OnTimerElapsed(object sender, EventArgs e)
        {
            //check if the automatic close is on .. if it is yes .. take the timetoclear value and 
            //clear the orders
            Options options = AppData.OptionsObj as Options;

            // The options are read again on every tick, so turning auto-clear off takes effect on
            // the next tick.
            if (!options.ICCOptionsObj.OrderEntryOptionsObj.AutoClearDoneOrders)
            {
                return;
            }

            try
            {
                // Cards due for removal are collected first and removed in a second loop, so the
                // Children collection is not changed while it is being indexed.
                List<OrderStatusControl> closedOrderStatusControlList = new List<OrderStatusControl>();
                for (int i = 0; i < orderStatusStackPanel.Children.Count; i++)
                {
                    UIElement element = orderStatusStackPanel.Children[i];

                    if (element != null && element is OrderStatusControl)
                    {
                        OrderStatusControl orderStatusControlObj = element as OrderStatusControl;

                        if (orderStatusControlObj.IsClosed)
                        {
                            // Time since the card recorded its close; it is compared with the
                            // user's delay in seconds.
                            double diffinseconds = DateTime.Now.Subtract(orderStatusControlObj.TimeClosed).TotalSeconds;

                            // For example, with a delay of 30, a card closed 29.8 s ago stays and
                            // is removed on the next tick, at about 30.3 s.
                            if (diffinseconds >= options.ICCOptionsObj.OrderEntryOptionsObj.TimeToAutoClearDoneOrders)
                            {
                                closedOrderStatusControlList.Add(orderStatusControlObj);
                            }
                        }
                    }
                }

                foreach (OrderStatusControl orderStatusControlObj in closedOrderStatusControlList)
                {
                    orderStatusStackPanel.Children.Remove(orderStatusControlObj);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrdersStatusView.OnTimerElapsed: ", ex);
            }
        }

        /// <summary>
        /// Gets a new instance of OrderStatursControl, updates its dataContext to OrderObj
        /// Adds and subscribes to the event of the control, new control to the Stackpanel
        /// </summary>
        /// <param name="OrderObj"></param>
        private void CreateOrderStatusControl(Order OrderObj)
        {
            // The card is filled from the order before it is added, so it never shows up empty.
            OrderStatusControl orderStatusControl = new OrderStatusControl();

            // Every card shares the same margin value.
            orderStatusControl.Margin = controlMargin;
            // Card events are wired before insertion, so a click on the new card always reaches
            // this view.
            orderStatusControl.Update(OrderObj);

            // Subscribe to events undertaken by the control
            this.SubscribeToControlEvents(orderStatusControl);

            //order needs to inserted at the top
            orderStatusStackPanel.Children.Insert(0, orderStatusControl);
            textBlockPanelText.Visibility = Visibility.Collapsed;

            // Links the card to this view's top-of-book subscriptions.
            orderStatusControl.TOBSubscriptionViewId = viewId;
        }

        /// <summary>
        /// Each card's buttons end up in the view's handlers above, which turn them into the view's
        /// public events.
        /// </summary>
        private void SubscribeToControlEvents(OrderStatusControl OrderStatusControlObj)
        {
            OrderStatusControlObj.RemoveControlRequested += new EventHandler(this.OnRemoveControlRequested);
            OrderStatusControlObj.CancelOrderRequested += new EventHandler(this.OnCancelOrderRequested);
            OrderStatusControlObj.FillAtMarketRequested += new EventHandler(this.OnFillAtMarketRequested);
            OrderStatusControlObj.OrderSuspendRequested += new EventHandler(this.OnOrderSuspendRequested);
            OrderStatusControlObj.OrderResumeRequested += new EventHandler(this.OnOrderResumeRequested);
        }

        /// <summary>
        /// Linear search from the top of the stack: returns the first card whose OrderId equals the
        /// id with ordinal string equality, or null if none does.
        /// </summary>
        private OrderStatusControl GetOrderStatusControl(string OrderId)
        {
            //this method gets the orderStatusControl given the order id

            OrderStatusControl orderStatusControlObj = null;

            for (int i = 0; i < orderStatusStackPanel.Children.Count; i++)
            {
                UIElement element = orderStatusStackPanel.Children[i];
                if (element != null && element is OrderStatusControl && (element as OrderStatusControl).OrderId == OrderId)
                {
                    orderStatusControlObj = element as OrderStatusControl;
                    break;
                }
            }

            return orderStatusControlObj;
        }

        /// <summary>
        /// Clear All is enabled only while at least one closed card is in the stack.
        /// </summary>
        private void UpdateClearAllButtonState()
        {
            bool enable = (GetClosedOrderStatusPanels().Count > 0 ? true : false);
            this.UpdateButtonEnableState(this.buttonClearAll, enable);
        }

        /// <summary>
        /// Safe to call from any thread: off the UI thread it re-posts itself with the same button
        /// and state, and any exception is logged rather than thrown.
        /// </summary>
        private void UpdateButtonEnableState(Telerik.Windows.Controls.RadButton RadButtonControl, bool EnableState)
        {
            try
            {
                #region check whether the function is being called on the UI Thread

                if (!Dispatcher.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(this.buttonStateUpdater, RadButtonControl, EnableState);
                    return;
                }

                #endregion

                // Runs only on the UI thread, which WPF needs to change a control property.
                RadButtonControl.IsEnabled = EnableState;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderStatusView.UpdateButtonEnableState: ", ex);
            }
        }

        /// <summary>
        /// Takes the count already formatted as text and shows it unchanged.
        /// </summary>
        private void UpdateActiveOrdersCount(string Count)
        {
            try
            {
                #region check whether the function is being called on the UI Thread

                // Off the UI thread the text is re-posted through activeOrdersCountUpdater.
                if (!Dispatcher.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(this.activeOrdersCountUpdater, Count);
                    return;
                }

                #endregion

                textBlockActiveOrderCount.Text = Count;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderStatusView.UpdateActiveOrdersCount: ", ex);
            }
        }

        /// <summary>
        /// Snapshot of the closed cards, in stack order from the top; used by Clear All and to
        /// decide that button's state.
        /// </summary>
        private List<OrderStatusControl> GetClosedOrderStatusPanels()
        {
            List<OrderStatusControl> closedOrderStatusControls = new List<OrderStatusControl>();

            for (int i = 0; i < orderStatusStackPanel.Children.Count; i++)
            {
                UIElement element = orderStatusStackPanel.Children[i];
                if (element != null && element is OrderStatusControl)
                {
                    OrderStatusControl orderStatusControlObj = element as OrderStatusControl;
                    if(orderStatusControlObj.IsClosed)
                    {
                        closedOrderStatusControls.Add(orderStatusControlObj);                    
                    }                   
                }
            }

            // A new list on every call, so callers may remove the listed cards from the stack
            // while walking it.
            return closedOrderStatusControls;
        }

        /// <summary>
        /// Only shows the empty-view label; hiding it is done in CreateOrderStatusControl when a
        /// card is added.
        /// </summary>
        private void UpdateNoActiveOrdersLabelState()
        {
            if (orderStatusStackPanel.Children.Count == 0)
            {
                this.textBlockPanelText.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Delegate types for Dispatcher.BeginInvoke, which needs a concrete delegate rather than a
        /// method group.
        /// </summary>
        public delegate void UpdateControlEventHandler();
        public delegate void UpdateUIEventHandler();
        /// <summary>
        /// Signatures match the handlers they wrap, so a re-posted call receives exactly the
        /// original arguments.
        /// </summary>
        private delegate void OrderUpdateDelegate(object sender, OrderUpdatedEventArgs e);
        private delegate void UpdateButtonStateEventHandler(Telerik.Windows.Controls.RadButton RadButtonControl, bool Enabled);
        private delegate void ActiveOrdersCountUpdateEventHandler(string Count);

        #endregion

        #endregion

        #region Private Methods
        /// <summary>
        /// Builds the detach request from the view's current state: size, screen position, minimum
        /// height and fixed width.
        /// </summary>
        private TearOffEventArgs GetTearOffEventArgs()
        {
            TearOffEventArgs tearOffArgs = new TearOffEventArgs();
            tearOffArgs.ResizeModeType = ResizeMode.CanResize;
            // Default window size is the view's current size; RestoreTearOffState may replace it
            // with a saved one.
            tearOffArgs.WindowSize = new Size(this.ActualWidth, this.ActualHeight);
            // Screen position of the view's top-left corner, converted from its own coordinates.
            tearOffArgs.Location = this.PointToScreen(new Point(0d, 0d));
            // The window opens 16 pixels right of and below the view: a view at screen point (200,
            // 150) gives (216, 166).
            tearOffArgs.Location = new Point(tearOffArgs.Location.X + 16, tearOffArgs.Location.Y + 16);
            tearOffArgs.DetachPanel = this;
            tearOffArgs.FXIView = FXIViews.OrderStatus;
            tearOffArgs.ResizeModeType = ResizeMode.CanResize;
            // Equal minimum and maximum widths lock the window to the view's current width, so
            // only the height can be changed.
            tearOffArgs.MaxWidth = tearOffArgs.MinWidth = this.ActualWidth;
            // Minimum height comes from ORDER_STATUS_MIN_HEIGHT, which is 300.
            tearOffArgs.MinHeight = ORDER_STATUS_MIN_HEIGHT;

            return tearOffArgs;
        }

        /// <summary>
        /// Resolves a card to its order in the book.
        /// </summary>
        private Order GetOrder(OrderStatusControl OrderStatusControlObj)
        {
            // A null card or a card without an order id gives null, as does an id that the book
            // does not know.
            if (OrderStatusControlObj == null || string.IsNullOrEmpty(OrderStatusControlObj.OrderId))
            {
                return null;
            }

            Order orderObj = OrderBook.ESPOrderBookInstance.GetOrderByOrderId(OrderStatusControlObj.OrderId);
            return orderObj;
        }
        #endregion

        #region events

        /// <summary>
        /// Raised, when the user has clicked on the OFF button in one of the status panels.
        /// </summary>
        public event EventHandler<OrderCancelEventArgs> CancelOrderRequested
        {
            // Explicit event accessors keep subscribers in the private field, which is null when
            // there are none; the raising code checks it before calling.
            add { this.orderCancelRequested = (EventHandler<OrderCancelEventArgs>)Delegate.Combine(this.orderCancelRequested, value); }
            remove { this.orderCancelRequested = (EventHandler<OrderCancelEventArgs>)Delegate.Remove(this.orderCancelRequested, value); }
        }

        /// <summary>
        /// Raised when the user has clicked on the Fill @ MKT button in the Order Summary Panel
        /// </summary>
        public event EventHandler<FillAtMarktEventArgs> OrderFillAtMarketRequested
        {
            // Same pattern: subscribers are combined into orderFillAtMarketRequested, which
            // OnFillAtMarketRequested raises.
            add { this.orderFillAtMarketRequested = (EventHandler<FillAtMarktEventArgs>)Delegate.Combine(this.orderFillAtMarketRequested, value); }
            remove { this.orderFillAtMarketRequested = (EventHandler<FillAtMarktEventArgs>)Delegate.Remove(this.orderFillAtMarketRequested, value); }
        }

        /// <summary>
        /// Public name for the OFF ALL click; OnOffAllClick raises it through the
        /// OffAllButtonClicked field.
        /// </summary>
        public event EventHandler OffAllButtonClick
        {
            add { this.OffAllButtonClicked = (EventHandler)Delegate.Combine(this.OffAllButtonClicked, value); }
            remove { this.OffAllButtonClicked = (EventHandler)Delegate.Remove(this.OffAllButtonClicked, value); }
        }

        /// <summary>
        /// Raised both for a user click and from RestoreTearOffState; the arguments carry the view
        /// itself as DetachPanel.
        /// </summary>
        public event TearOffEventHandler TearOffButtonClicked
        {
            add { this.TearOffButtonClick = (TearOffEventHandler)Delegate.Combine(TearOffButtonClick, value); }
            remove { this.TearOffButtonClick = (TearOffEventHandler)Delegate.Remove(TearOffButtonClick, value); }
        }

        /// <summary>
        /// Raised, when the user has clicked on order suspend/resume button in one of the status panels.
        /// </summary>
        public event EventHandler<SupendResumeRequestEventArgs> OrderSuspendResumeRequested
        {
            add { this.orderSuspendResumeRequested = (EventHandler<SupendResumeRequestEventArgs>)Delegate.Combine(this.orderSuspendResumeRequested, value); }
            remove { this.orderSuspendResumeRequested = (EventHandler<SupendResumeRequestEventArgs>)Delegate.Remove(this.orderSuspendResumeRequested, value); }
        }
        
        /// <summary>
        /// Bulk counterpart of OrderSuspendResumeRequested: raised by the Suspend All and Resume
        /// All confirmations with no order id.
        /// </summary>
        public event EventHandler<SupendResumeRequestEventArgs> OrdersSuspendResumeRequested
        {
            add { this.ordersSuspendResumeRequested = (EventHandler<SupendResumeRequestEventArgs>)Delegate.Combine(this.ordersSuspendResumeRequested, value); }
            remove { this.ordersSuspendResumeRequested = (EventHandler<SupendResumeRequestEventArgs>)Delegate.Remove(this.ordersSuspendResumeRequested, value); }
        }
        #endregion

        #region delegates fields

        /// <summary>
        /// Public delegate field set in InitializePostLogin; OnOrderAmendRequestAcknowledged
        /// re-posts itself through it to reach the UI thread.
        /// </summary>
        public Action<object, OrderAmendmentAckEventArgs> orderAmendmentReqAcknowledged;

        #endregion
    }
}

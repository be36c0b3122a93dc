/*
 * Hosts two sales dealer RFS tickets, spot/outright and swap, in one panel, and shows one at a
 * time through a transition control that switches when the toolbar is toggled. Price requests,
 * cancels and accepts raised by either ticket are forwarded to the RFSRequestManager singleton.
 * Its request updates and processed trades are routed back to the ticket whose ViewId or
 * ActiveTransactionId matches. The constructor builds the views, InitializePostLogin wires the
 * events, and ReleaseResources unwires them. Layout is saved by GetLayoutDetails and restored by
 * RestoreLayout followed by RestoreTearOffState. Detach and attach clicks become TearOffEventArgs
 * raised to the host through TearOffButtonClicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.OrderManagement;
using BrameVan.Portable.Finance;
using BrameVan.Common.Subscriptions;
using BrameVan.Common.Data;
using BrameVan.Portable.Utils;
using BrameVan.Common.RFS;
using Telerik.Windows.Controls;
using BrameVan;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for SDTradingWindow.xaml
    /// </summary>
    public partial class SDTradingWindow : UserControl, IDealingViewBase
    {
        #region Constants
        /// <summary>
        /// Minimum size of the detached window. RestoreTearOffState and OnTearOffButtonClicked
        /// raise any smaller saved or current size to these values, so a width of 400 and height of
        /// 700 become 530 by 700.
        /// </summary>
        public const int TRADING_WINDOW_MIN_WIDTH = 530;
        public const int TRADING_WINDOW_MIN_HEIGHT = 620;
        public const int TRADING_VIEW_MIN_WIDTH = 510;
        public const int TRADING_VIEW_MIN_HEIGHT = 560;
        #endregion

        #region Constructor
        public SDTradingWindow()
        {
            // Initialize uses fxiPanel and viewTransition, so the markup must be loaded before it
            // runs.
            InitializeComponent();
            // The captions are readonly, so they can only be set in the constructor. They must be
            // set before Initialize, which uses the spot/outright caption as the first panel
            // title.
            SD_SPOT_OUTRIGHT_CAPTION = MessageDisplayUtils.Instance.GetDisplayText("SD_SPOT_OUTRIGHT_TEXT_PROPER_CASE");
            SD_SWAP_CAPTION = MessageDisplayUtils.Instance.GetDisplayText("SD_SWAP_TEXT_PROPER_CASE");
            Initialize();
        }
        #endregion

        #region IDealingViewBase Members
        /// <summary>
        /// Must follow construction, because it works on the views that Initialize created. It is
        /// also the only place ownerWindow is set, and ActiveOrderQueryInProgress relies on that
        /// field.
        /// </summary>
        public void InitializePostLogin(Control OwnerWindow)
        {
            this.ownerWindow = this.fxiPanel;
            this.sdViewsToolbar.InitializePostLogin();
            this.sdSpotOutrightView.InitializePostLogin(OwnerWindow);
            this.sdSwapView.InitializePostLogin(OwnerWindow);


            //Remove rfs event handlers and re-add
            try
            {
                // Removing a handler that was never added does nothing in C#. Detaching before
                // attaching means each handler is registered once, even if this method runs again
                // after a later login.
                this.sdSpotOutrightView.RFSPriceRequested -= OnRFSPriceRequested;
                this.sdSpotOutrightView.CancelRFSPriceClick -= OnCancelRFSPriceClick;
                this.sdSpotOutrightView.RFSPriceAccepted -= OnRFSPriceAccepted;
                this.sdSwapView.RFSPriceRequested -= OnRFSPriceRequested;
                this.sdSwapView.CancelRFSPriceClick -= OnCancelRFSPriceClick;
                this.sdSwapView.RFSPriceAccepted -= OnRFSPriceAccepted;
                // RFSRequestManager is a singleton that outlives this control. Its subscriptions
                // are also removed in ReleaseResources; detaching here keeps them from piling up.
                RFSRequestManager.Instance.TradesProcessed -= OnTradesProcessed;
                RFSRequestManager.Instance.RFSRequestUpdated -= OnRFSRequestUpdated;
            }
            catch (Exception ex)
            {
            }
            finally
            {                
                // Runs whether or not the removals threw, so the handlers are always attached
                // again.
                this.sdSpotOutrightView.RFSPriceRequested += OnRFSPriceRequested;
                this.sdSpotOutrightView.CancelRFSPriceClick += OnCancelRFSPriceClick;
                this.sdSpotOutrightView.RFSPriceAccepted += OnRFSPriceAccepted;
                this.sdSwapView.RFSPriceRequested += OnRFSPriceRequested;
                this.sdSwapView.CancelRFSPriceClick += OnCancelRFSPriceClick;
                this.sdSwapView.RFSPriceAccepted += OnRFSPriceAccepted;
                RFSRequestManager.Instance.RFSRequestUpdated += OnRFSRequestUpdated;
                RFSRequestManager.Instance.TradesProcessed += OnTradesProcessed;
            }
        }

        public void ApplyTheme()
        {
            try
            {
                // The toolbar is taken out of the title bar while the panel and toolbar re-theme,
                // and it is put back afterwards. Any exception silently ends the sequence, so the
                // steps after the failing one do not run.
                this.fxiPanel.RemoveAdditionalTitlebarContent(this.sdViewsToolbar);
                this.fxiPanel.ApplyTheme();
                this.sdViewsToolbar.ApplyTheme();
                this.fxiPanel.AddAdditionalTitlebarContent(this.sdViewsToolbar);
                this.sdSpotOutrightView.ApplyTheme();
                this.sdSwapView.ApplyTheme();
            }
            catch (Exception ex)
            {
            }
        }

        public void ApplySettings()
        {
            this.sdSpotOutrightView.ApplySettings();
            this.sdSwapView.ApplySettings();
        }

        public void DisplayOrderSubmissionStatus(BrameVan.Common.OrderManagement.OrderUpdatedEventArgs OrderUpdatedEventArgsObj)
        {
            return;
        }

        public void CreateDefaultLayout()
        {
        }

        public void ClearPrices()
        {
        }

        public void ReleaseResources()
        {
            // Callers may be on a worker thread. In that case the method queues itself on the UI
            // dispatcher and returns at once, and the cleanup runs later on the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new ClearUIEventHandler(ReleaseResources), null);
                return;
            }

            // Stops singleton updates first, so no request or trade event reaches the views while
            // they are being released.
            RFSRequestManager.Instance.TradesProcessed -= OnTradesProcessed;
            RFSRequestManager.Instance.RFSRequestUpdated -= OnRFSRequestUpdated;

            if (this.sdSwapView != null)
            {
                this.sdSwapView.RFSPriceRequested -= OnRFSPriceRequested;
                this.sdSwapView.CancelRFSPriceClick -= OnCancelRFSPriceClick;
                this.sdSwapView.RFSPriceAccepted -= OnRFSPriceAccepted;
                this.sdSwapView.ReleaseResources();
            }

            if (this.sdSpotOutrightView != null)
            {                
                this.sdSpotOutrightView.RFSPriceRequested -= OnRFSPriceRequested;
                this.sdSpotOutrightView.CancelRFSPriceClick -= OnCancelRFSPriceClick;
                this.sdSpotOutrightView.RFSPriceAccepted -= OnRFSPriceAccepted;
                this.sdSpotOutrightView.ReleaseResources();
            }

            // A detached control lives in its own window, found by walking up the visual parents,
            // so that window is closed here. When attached, the host keeps the panel.
            if (this.Attached == false)
            {
                //Detached window
                FXIDetachableWindow detachedWindow = UIHelpers.FindParent<FXIDetachableWindow>(this);

                if (detachedWindow != null)
                {
                    TearOffHelper.CloseDetachedWindow(detachedWindow);
                }
            }
        }

        public BrameVan.Portable.GlobalData.FXIViews FXIView
        {
            get { return BrameVan.Portable.GlobalData.FXIViews.SalesDealerTradingWindow; }
        }

        public bool Attached
        {
            get
            {
                return this.attached;
            }
            set
            {
                // Only a real change does anything. The new state is pushed to both views without
                // animation. Initialize sets the backing field directly, so no layout update
                // happens at construction.
                if (this.attached != value)
                {
                    this.attached = value;
                    UpdateOCXLayout(false);
                }
            }
        }

        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
        }

        public void HandlePreferredProviderChange()
        {
        }

        /// <summary>
        /// Updates formatting strings, decimal digits and pips for live price display, status price and trade box based on the ccyPair configured.
        /// </summary>
        public void HandleNumberFormattingChange()
        {          
            this.sdSpotOutrightView.HandleNumberFormattingChange();
            this.sdSwapView.HandleNumberFormattingChange();
        }

        /// <summary>
        /// Enable advanced trading buttons on the trading window
        /// </summary>
        /// <param name="Enable"></param>
        public void EnablAdvancedTrading(bool Enable)
        {
        }

        /// <summary>
        /// Reset trading window and restore layout details. Window size, currency selection, price views and important settings are restored for each view in the trading window.
        /// </summary>
        /// <param name="SDTradingWindowLayout"></param>
        internal void RestoreLayout(SalesDealerTradingWindowLayout SDTradingWindowLayout)
        {
            // Kept for RestoreTearOffState, which does nothing until this method has stored a
            // layout.
            this.layoutObj = SDTradingWindowLayout;

            this.sdSpotOutrightView.RestoreLayout(SDTradingWindowLayout.SpotOutrightTradeView);
            this.sdSwapView.RestoreLayout(SDTradingWindowLayout.SwapTradeView);

            //Set the active view
            if (SDTradingWindowLayout.ActiveView == FXIViews.SpotOutrightTradeView
                || SDTradingWindowLayout.ActiveView == FXIViews.SwapTradeView)
            {
                // Only the two ticket views are accepted. Any other saved value, such as None,
                // leaves the current view showing. The toggle handler is called directly so the
                // content and title switch along with the toolbar selection.
                this.sdViewsToolbar.SelectView(SDTradingWindowLayout.ActiveView);
                this.OnSDViewToggled(this, new SDViewToggledEventArgs(SDTradingWindowLayout.ActiveView));
            }
        }

        /// <summary>
        /// Acts only on a layout stored by RestoreLayout that was saved while floating. It sends a
        /// detach request carrying the saved geometry, so call it after RestoreLayout.
        /// </summary>
        public void RestoreTearOffState()
        {
            if (this.layoutObj == null)
            {
                return;
            }

            if (!this.layoutObj.Floating)
            {
                return;
            }

            //Detached trading window maintenance
            this.fxiPanel.SetTearOffButtonState(false);

            // With no listener, no detach request is sent, but the top-most state below is still
            // restored.
            if (this.TearOffButtonClicked != null)
            {
                TearOffEventArgs eventArgs = new TearOffEventArgs();
                eventArgs.TearOffState = true;
                eventArgs.FXIView = FXIViews.SalesDealerTradingWindow;


                // Saved sizes are clamped to the window minimums, so a saved 500 by 900 becomes
                // 530 by 900.
                Size windowSize = new Size(this.layoutObj.Size.Width, this.layoutObj.Size.Height);
                if (windowSize.Width < TRADING_WINDOW_MIN_WIDTH)
                {
                    windowSize.Width = TRADING_WINDOW_MIN_WIDTH;
                }

                if (windowSize.Height < TRADING_WINDOW_MIN_HEIGHT)
                {
                    windowSize.Height = TRADING_WINDOW_MIN_HEIGHT;
                }

                eventArgs.WindowSize = windowSize;
                eventArgs.MinHeight = TRADING_WINDOW_MIN_HEIGHT;
                eventArgs.MinWidth = TRADING_WINDOW_MIN_WIDTH;
                eventArgs.AllowWindowMaximizable = true;

                Point location = new Point(this.layoutObj.Location.X, this.layoutObj.Location.Y);
                eventArgs.Location = location;

                WindowState state = WindowState.Normal;
                // The saved state name is parsed case-insensitively. If it is empty or unparsable,
                // DetachWindowState is left unset on the event args.
                if (!string.IsNullOrEmpty(this.layoutObj.WindowState) && Enum.TryParse(this.layoutObj.WindowState, true, out state))
                {
                    eventArgs.DetachWindowState = state;
                }

                eventArgs.FXIPanelObj = this.fxiPanel;
                this.TearOffButtonClicked(this, eventArgs);
            }

            // Applied whether or not a detach request was raised.
            if (this.layoutObj.TopMost)
            {
                this.fxiPanel.SetTopMostButtonState(true);
            }
        }

        /// <summary>
        /// Get the layout details of SDTradingWindow
        /// </summary>
        /// <returns></returns>
        public SalesDealerTradingWindowLayout GetLayoutDetails()
        {
            // The size is first taken from this control. When detached, it is replaced by the host
            // window's width and ContentHeight. Casting truncates, so 530.7 becomes 530.
            SalesDealerTradingWindowLayout layout = new SalesDealerTradingWindowLayout();
            layout.SwapTradeView = this.sdSwapView.GetLayoutDetails();
            layout.SpotOutrightTradeView = this.sdSpotOutrightView.GetLayoutDetails();
            layout.Size = new ViewSize((int)this.ActualWidth, (int)this.ActualHeight);
            layout.ActiveView = this.GetActiveView();

            // Location, window state and top-most are recorded only for a floating window whose
            // host window is found. Otherwise they keep their defaults.
            if (this.Attached == false)
            {
                layout.Floating = true;

                //Detached trading window maintenance
                FXIDetachableWindow detachedWindow = UIHelpers.FindParent<FXIDetachableWindow>(this.Parent);

                if (detachedWindow != null)
                {
                    layout.WindowState = detachedWindow.WindowState.ToString();
                    layout.Location = new ViewLocation((int)detachedWindow.Left, (int)detachedWindow.Top);
                    layout.TopMost = detachedWindow.Topmost;
                    layout.Size = new ViewSize((int)detachedWindow.ActualWidth, (int)detachedWindow.ContentHeight);
                }
            }

            return layout;
        }

        /// <summary>
        /// Both views get the same attached flag and animation choice.
        /// </summary>
        public void UpdateOCXLayout(bool AnimationRequired)
        {
            this.sdSwapView.UpdateOCXLayout(this.Attached, AnimationRequired);
            this.sdSpotOutrightView.UpdateOCXLayout(this.Attached, AnimationRequired);
        }

        public FXIViews GetActiveView()
        {
            FXIViews activeView = FXIViews.None;

            // The active view is found by comparing references with the transition content. If
            // neither ticket is shown, the result is None.
            if (this.viewTransition.Content == this.sdSpotOutrightView)
            {
                activeView = FXIViews.SpotOutrightTradeView;
            }
            else if (this.viewTransition.Content == this.sdSwapView)
            {
                activeView = FXIViews.SwapTradeView;
            }

            return activeView;
        }
        #endregion

        #region Private Members

        #region Initilaization
        /// <summary>
        /// The spot/outright ticket is shown first, and the title and toolbar selection are set to
        /// match it. The swap ticket is created here but is only displayed when the toolbar is
        /// toggled.
        /// </summary>
        private void Initialize()
        {
            #region Setup Trading Window
            this.sdViewsToolbar = new SDTradingViewsToolbar();
            this.sdViewsToolbar.SDViewToggled += OnSDViewToggled;
            this.fxiPanel.AddAdditionalTitlebarContent(this.sdViewsToolbar);

            this.sdSpotOutrightView = new SDSpotOutrightTradeView();
            this.viewTransition.Content = this.sdSpotOutrightView;
            this.fxiPanel.Title = SD_SPOT_OUTRIGHT_CAPTION;
            // Detach and attach clicks on the panel go to OnTearOffButtonClicked, which decides
            // whether to pass them on.
            this.fxiPanel.TearOffButtonClicked += OnTearOffButtonClicked;
            this.sdViewsToolbar.SelectView(FXIViews.SpotOutrightTradeView);

            this.sdSwapView = new SDSwapTradeView();

            // Set through the field rather than the Attached property, so UpdateOCXLayout is not
            // called during construction.
            this.attached = true;
            #endregion
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Checks if the active trade query is ongoing
        /// </summary>
        /// <returns></returns>
        private Boolean ActiveOrderQueryInProgress()
        {
            // When an active order query is running, an info message is shown on ownerWindow and
            // true is returned, and OnRFSPriceAccepted then drops the accept. ownerWindow is
            // assigned only in InitializePostLogin.
            if (AppData.ActiveOrderQueryIsInProgress)
            {
                this.ownerWindow.DisplayMessage(MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ACTIVE_ORDER_RETRIEVING_RFS"), MesssageDisplayTypes.INFO);
                return true;
            }

            return false;
        }

        /// <summary>
        /// validates trading state and displays status
        /// </summary>
        /// <param name="RFSRequestObj"></param>
        private void HandleRFSRequestUpdated(RFSRequest RFSRequestObj)
        {
            // Maps the request state to a status message. PriceAccepted gives a success message
            // with the TransactionId, Rejected gives an error with the TransactionId, and
            // PriceRejected gives an error. Any other state would display an empty message marked
            // SUCCESS, but OnRFSRequestUpdated calls this only for those three states. Exceptions
            // are logged, not rethrown.
            try
            {
                string statusMessage = string.Empty;
                MesssageDisplayTypes statusMsgType = MesssageDisplayTypes.SUCCESS;

                if (RFSRequestObj.RequestState == RFSRequestStates.PriceAccepted)
                {
                    string messageKey = "ID_STATUS_RFS_TRADE_REQUEST_SUBMIT_SUCCESS";
                    statusMessage = MessageDisplayUtils.Instance.GetDisplayText(messageKey, RFSRequestObj.TransactionId);
                }
                else if (RFSRequestObj.RequestState == RFSRequestStates.Rejected)
                {
                    string messageKey = "ID_STATUS_RFS_TRADE_REQUEST_SUBMIT_FAILED";
                    statusMessage = MessageDisplayUtils.Instance.GetDisplayText(messageKey, RFSRequestObj.TransactionId);
                    statusMsgType = MesssageDisplayTypes.ERROR;
                }
                else if (RFSRequestObj.RequestState == RFSRequestStates.PriceRejected)
                {
                    statusMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_RFS_PRICE_REQUEST_FAILED");
                    statusMsgType = MesssageDisplayTypes.ERROR;
                }

                this.fxiPanel.DisplayMessage(statusMessage, statusMsgType);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.OVERWRITE, "Exception at SDTradingWindow.HandleRFSRequestUpdated ", ex);
            }
        }

        /// <summary>
        /// Validate RFSTrade request and submit the request to Trading
        /// </summary>
        /// <param name="RFSTradeRequestObj"></param>
        private void SubmitRFSTradeRequest(RFSTradeRequest RFSTradeRequestObj)
        {
            // There are two gates before sending. The first is the global trading permission, and
            // the second is per-currency-pair rapid hit protection. Failing either shows an error
            // on the panel, and the request is not sent.
            if (!AppData.IsTradingEnabled)
            {
                string statusMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_NO_TRADING_CREDENTIAL_ERR");
                this.fxiPanel.DisplayMessage(statusMessage, MesssageDisplayTypes.ERROR);
                return;
            }

            if (!RapidHitProtector.Instance.IsTradingEnabled(RFSTradeRequestObj.CcyPair))
            {
                string statusMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_RAPID_HIT_PROTECTION_DISABLE_TRADING", RFSTradeRequestObj.CcyPair);
                this.fxiPanel.DisplayMessage(statusMessage, MesssageDisplayTypes.ERROR);
                return;
            }

            RFSRequestManager.Instance.SendRFSTradeRequest(RFSTradeRequestObj);
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Handles RFS request trade updates
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTradesProcessed(object sender, TradesProcessedEventArgs e)
        {
            // Each trade goes to the ticket whose ActiveTransactionId equals its TradeId. The
            // spot/outright ticket is checked first, and trades matching neither ticket are
            // ignored. A null argument is ignored.
            if (e != null)
            {
                foreach (var trade in e.Trades)
                {
                    if (trade.TradeId == this.sdSpotOutrightView.ActiveTransactionId)
                    {
                        this.sdSpotOutrightView.ProcessTrade(trade);
                    }
                    else if (trade.TradeId == this.sdSwapView.ActiveTransactionId)
                    {
                        this.sdSwapView.ProcessTrade(trade);
                    }
                }
            }
        }

        /// <summary>
        /// Handle RFS request changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRFSRequestUpdated(object sender, RFSRequestUpdateEventArgs e)
        {
            // Manager events can arrive off the UI thread. The handler re-posts itself with the
            // same arguments through the dispatcher and returns, so the views are only touched on
            // the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<object, RFSRequestUpdateEventArgs>(this.OnRFSRequestUpdated), sender, e);
                return;
            }

            // Updates are routed by ViewId. The matching view's state is updated for every request
            // state, but a status message is shown only for Rejected, PriceAccepted and
            // PriceRejected.
            if (e.ViewId == this.sdSpotOutrightView.ViewId)
            {
                this.sdSpotOutrightView.SetRFSViewState(e.RFSRequestObj);

                if (e.RFSRequestObj.RequestState == RFSRequestStates.Rejected || e.RFSRequestObj.RequestState == RFSRequestStates.PriceAccepted 
                    || e.RFSRequestObj.RequestState == RFSRequestStates.PriceRejected)
                {
                    this.HandleRFSRequestUpdated(e.RFSRequestObj);
                    return;
                }
            }
            else if (e.ViewId == this.sdSwapView.ViewId)
            {
                this.sdSwapView.SetRFSViewState(e.RFSRequestObj);

                if (e.RFSRequestObj.RequestState == RFSRequestStates.Rejected
                    || e.RFSRequestObj.RequestState == RFSRequestStates.PriceAccepted
                    || e.RFSRequestObj.RequestState == RFSRequestStates.PriceRejected)
                {
                    this.HandleRFSRequestUpdated(e.RFSRequestObj);
                }
            }
        }

        /// <summary>
        /// Cancel RFS price request
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ViewId"></param>
        private void OnCancelRFSPriceClick(object sender, string ViewId)
        {
            // Cancellation is keyed only by the view id that the ticket passes up.
            RFSRequestManager.Instance.CancelRFSPrice(ViewId);
        }

        /// <summary>
        /// Handle price request event from detail panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnRFSPriceRequested(object sender, RFSPriceRequestEventArgs e)
        {
            // A missing argument or payload is ignored, so nothing is sent.
            if (e == null || e.RFSPriceRequestObj == null)
            {
                return;
            }

            RFSRequestManager.Instance.SendRFSPriceRequest(e.RFSPriceRequestObj);
        }

        /// <summary>
        /// Handle RFS price accept request from detail panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRFSPriceAccepted(object sender, SDRFSPriceAcceptEventArgs e)
        {
            // Flow of an accept: check the arguments, stop if an active order query is running,
            // pick the ticket by FXIView, look up its live request by ViewId, and build a trade
            // request with that ticket's builder. The trade request is submitted only if it exists
            // and has a non-empty RFSQuoteId. Exceptions, including those from a sender of an
            // unexpected type after the as cast, are logged and not rethrown.
            try
            {
                if (sender == null || e == null)
                {
                    return;
                }

                bool activeOrderQueryInProgress = ActiveOrderQueryInProgress();
                if (activeOrderQueryInProgress)
                {
                    return;
                }                

                if (e.FXIView == BrameVan.Portable.GlobalData.FXIViews.SpotOutrightTradeView)
                {
                    SDSpotOutrightTradeView spotOutrightView = sender as SDSpotOutrightTradeView;
                    RFSRequest rfsRequest = RFSRequestDetails.GetRFSRequestByViewId(spotOutrightView.ViewId);
                    RFSTradeRequest rfsTradeRequest = this.spORTradeRequestBuilder.GetTradeRequest(rfsRequest, e);


                    if (rfsTradeRequest == null || String.IsNullOrEmpty(rfsTradeRequest.RFSQuoteId))
                    {
                        MessageLogger.Instance.LogMessage("RFS: Error occured while creating Sales Dealer RFS SPOT/OUTRIGHT Trade Request object. RFS trade request not submitted.");
                        return;
                    }

                    this.SubmitRFSTradeRequest(rfsTradeRequest);
                }
                else if (e.FXIView == BrameVan.Portable.GlobalData.FXIViews.SwapTradeView)
                {
                    SDSwapTradeView swapView = sender as SDSwapTradeView;
                    RFSRequest rfsRequest = RFSRequestDetails.GetRFSRequestByViewId(swapView.ViewId);
                    RFSTradeRequest rfsTradeRequest = this.swapTradeRequestBuilder.GetTradeRequest(rfsRequest, e);

                    if (rfsTradeRequest == null || String.IsNullOrEmpty(rfsTradeRequest.RFSQuoteId))
                    {
                        MessageLogger.Instance.LogMessage("RFS: Error occured while creating Sales Dealer RFS SWAP Trade Request object. RFS trade request not submitted.");
                        return;
                    }

                    this.SubmitRFSTradeRequest(rfsTradeRequest);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR_MSGS, "Exception in SDTradingWindow.OnRFSPriceAccepted", ex);
            }
        }

        void OnTearOffButtonClicked(object sender, PanelButtonClickedEventArgs e)
        {
            // While attached, only detach requests go through. Once detached, both detach and
            // attach requests are passed to the host.
            if (this.Attached && !e.TearOffState)
            {
                return;
            }

            TearOffEventArgs eventArgs = new TearOffEventArgs();
            eventArgs.TearOffState = e.TearOffState;

            FXIViews view = FXIViews.None;
            Size windowSize;

            if (e.TearOffState)
            {
                //Tear off trading view
                eventArgs.FXIView = FXIViews.SalesDealerTradingWindow;

                windowSize = new Size(this.ActualWidth, this.ActualHeight);
                if (windowSize.Width < TRADING_WINDOW_MIN_WIDTH)
                {
                    windowSize.Width = TRADING_WINDOW_MIN_WIDTH;
                }

                if (windowSize.Height < TRADING_WINDOW_MIN_HEIGHT)
                {
                    windowSize.Height = TRADING_WINDOW_MIN_HEIGHT;
                }

                // The new window opens 16 pixels right of and below the control's top-left screen
                // position, so a control at (100, 200) gives a window at (116, 216).
                Point location = this.PointToScreen(new Point(0, 0));
                location = new Point(location.X + 16, location.Y + 16);
                eventArgs.Location = location;

                eventArgs.WindowSize = windowSize;
                eventArgs.MinHeight = TRADING_WINDOW_MIN_HEIGHT;
                eventArgs.MinWidth = TRADING_WINDOW_MIN_WIDTH;
                eventArgs.AllowWindowMaximizable = true;
                MessageLogger.Instance.LogMessage("Detaching Sales Dealer Trading Window: " + view.ToString());
            }
            else
            {
                //Attach 
                MessageLogger.Instance.LogMessage("Attaching Sales Dealer Trading Window: " + view.ToString());
            }

            // Attach requests carry only TearOffState. Detach requests also carry the view, size,
            // minimums and location set above.
            if (this.TearOffButtonClicked != null)
            {
                this.TearOffButtonClicked(this, eventArgs);
            }
        }
        #endregion

        #region OCX Event handlers

        private void OnSDViewToggled(object sender, SDViewToggledEventArgs e)
        {
            UserControl prevView = this.viewTransition.Content as UserControl;
            // Leaving the swap ticket slides left to right, and any other change slides right to
            // left. The direction is set before Content changes so the transition uses it.
            if (prevView == this.sdSwapView)
            {
                this.slideAndZoomTransition.SlideDirection = FlowDirection.LeftToRight;
            }
            else
            {
                this.slideAndZoomTransition.SlideDirection = FlowDirection.RightToLeft;
            }

            // Any value other than SwapTradeView shows the spot/outright ticket.
            if (e.CurrentView == FXIViews.SwapTradeView)
            {
                this.fxiPanel.Title = SD_SWAP_CAPTION;
                this.viewTransition.Content = this.sdSwapView;                
            }
            else
            {
                this.fxiPanel.Title = SD_SPOT_OUTRIGHT_CAPTION;
                this.viewTransition.Content = this.sdSpotOutrightView;
            }
        }
        #endregion
        #endregion

        #region Controls
        /// <summary>
        /// Toggle between spot outright ticket and swap ticket
        /// </summary>
        SDTradingViewsToolbar sdViewsToolbar;
        /// <summary>
        /// Panel titles for the two tickets, loaded once from display text in the constructor.
        /// </summary>
        private readonly string SD_SPOT_OUTRIGHT_CAPTION;
        private readonly string SD_SWAP_CAPTION;
        #endregion

        #region View interfaces
        /// <summary>
        /// Trading instance for RFS spot outright
        /// </summary>
        SDSpotOutrightTradeView sdSpotOutrightView;

        /// <summary>
        /// Trading instance for RFS swap
        /// </summary>
        SDSwapTradeView sdSwapView;
        #endregion

        #region Other members
        /// <summary>
        /// True if rfs trade content is attached to the trading window
        /// </summary>
        private bool attached;

        /// <summary>
        /// Object that stores and returns layout details about the view
        /// </summary>
        private SalesDealerTradingWindowLayout layoutObj;

        /// <summary>
        /// Handle to the Trading Window
        /// </summary>
        private FXIPanel ownerWindow;

        #region Object builders
        /// <summary>
        /// Trade request object builder for RFS SPOT/OUTRIGHT window
        /// </summary>
        private SDSpotOutrightTradeRequestBuilder spORTradeRequestBuilder = new SDSpotOutrightTradeRequestBuilder();

        /// <summary>
        /// Trade request object builder for RFS SWAP window
        /// </summary>
        private SDSwapTradeRequestBuilder swapTradeRequestBuilder = new SDSwapTradeRequestBuilder();
        #endregion

        #region Event handlers
        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;
        public event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequested;
        public event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated;
        public event EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequested;
        /// <summary>
        /// Carries detach and attach requests from OnTearOffButtonClicked and RestoreTearOffState
        /// to the host that owns the windows.
        /// </summary>
        public event EventHandler<TearOffEventArgs> TearOffButtonClicked;
        #endregion
        #endregion
    }
}

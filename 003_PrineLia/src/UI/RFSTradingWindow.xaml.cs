/*
 * Hosts three RFS trading views (spot/outright, swap and the swap-points board) inside one titled
 * panel and shows one at a time through a transition control, changing the panel title and header
 * to match. A toolbar in the panel's title bar raises view toggles that go through
 * OnTradingViewToggled, which also picks a slide direction from a fixed ordering of the views.
 * Request and trade events from the two dealing views are handled here: status text is shown on
 * the panel, and trade requests must pass a global trading check and a per-pair rapid-hit check
 * before reaching the RFS request manager. Layout is captured and restored as one object, and the
 * restored object is kept so RestoreTearOffState can detach a floating window again. The
 * constructor builds the views, but event wiring and the view ordering only exist after
 * InitializePostLogin has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TransitionEffects;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.RFS;
using BrameVan.Portable.GridAPI;
using BrameVan;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for RFSTradingWindow.xaml
    /// </summary>
    public partial class RFSTradingWindow : UserControl, IDealingViewBase
    {
        public const int MAX_ROWS = 2;
        public const int MAX_COLUMNS = 1;
        /// <summary>
        /// Minimum size for the detached window: GetTearOffEventArgs raises a smaller current size
        /// to these values and also passes them on as the window's minimum width and height.
        /// </summary>
        public const int TRADING_VIEW_MIN_WIDTH = 530;
        public const int TRADING_VIEW_MIN_HEIGHT = 620;
        /// <summary>
        /// Captions are read once from display text in the constructor and reused on every view
        /// toggle.
        /// </summary>
        private readonly string RFS_SPOT_OUTRIGHT_CAPTION;
        private readonly string RFS_SWAP_CAPTION;
        private readonly string RFS_SWAP_POINTS_CAPTION;
        private readonly string RFS_SWAP_INDICATIVE_POINTS_HEADER;
        /// <summary>
        /// Gives each view its left-to-right position (1, 2, 3) so SetSlideDirection can compare
        /// the current and next view; it stays empty until InitializePostLogin, and while empty no
        /// slide direction is changed.
        /// </summary>
        private Dictionary<UserControl, int> transitionDictionary = new Dictionary<UserControl, int>();

        #region Event Handlers

        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;
        public event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequested;
        public event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated;
        public event EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequested;
        public event TearOffEventHandler TearOffButtonClicked;
        public event EventHandler<SwapPointsLinkEventArgs> SwapPointControlClicked;

        #endregion

        #region "Members"

        private RFSTradingViewsToolbar toolbar;
        private RFSSpotOutrightView rfsSpotOutrightView;
        private RFSSwapView rfsSwapView;
        private RFSSwapPointsBoard rfsSwapPointsBoard;

        /// <summary>
        /// The layout last handed to RestoreLayout, kept so RestoreTearOffState can reapply
        /// floating state later; while it is null RestoreTearOffState does nothing.
        /// </summary>
        private RFSTradingWindowLayout layoutObj = null;

        private bool attached = false;
        public bool Attached
        {
            get
            {
                return attached;
            }
            // The setter acts only on a real change, then re-lays out the compact swap trade
            // views; since the field starts false, the constructor's assignment of true always
            // triggers one adjustment.
            set
            {
                if (attached != value)
                {                    
                    attached = value;
                    AdjustCompactViewLayout();
                }
            }
        }

        public FXIViews FXIView
        {
            // Always Undefined here; the view actually shown is reported by GetActiveView instead.
            get
            {
                return FXIViews.Undefined;
            }
        }

        #endregion

        #region "Constructors"

        public RFSTradingWindow()
        {
            InitializeComponent();
            // Captions must be loaded before Initialize, which sets the panel title to the
            // spot/outright caption.
            RFS_SPOT_OUTRIGHT_CAPTION = MessageDisplayUtils.Instance.GetDisplayText("RFS_SPOT_OUTRIGHT_TEXT_PROPER_CASE");
            RFS_SWAP_CAPTION = MessageDisplayUtils.Instance.GetDisplayText("RFS_SWAP_TEXT_PROPER_CASE");
            RFS_SWAP_POINTS_CAPTION = MessageDisplayUtils.Instance.GetDisplayText("RFS_SWAP_POINTS_TEXT_PROPER_CASE");
            RFS_SWAP_INDICATIVE_POINTS_HEADER = MessageDisplayUtils.Instance.GetDisplayText("RFS_SWAP_INDICATIVE_POINTS_TEXT_PROPER_CASE");
            // Initialize must run before Attached is set, because the setter walks
            // rfsSwapView.SwapTradeViews and needs the swap view to exist.
            Initialize();
            Attached = true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes this control.
        /// </summary>
        private void Initialize()
        {
            toolbar = new RFSTradingViewsToolbar();
            fxiPanel.AddAdditionalTitlebarContent(toolbar);
            // The spot/outright view is the starting content and toolbar selection; the swap view
            // and the swap-points board are created now but not shown.
            rfsSpotOutrightView = new RFSSpotOutrightView();
            viewTransition.Content = rfsSpotOutrightView;
            fxiPanel.Title = RFS_SPOT_OUTRIGHT_CAPTION;
            toolbar.SelectView(FXIViews.RFSSpotOutright);
            rfsSwapView = new RFSSwapView();
            rfsSwapPointsBoard = new RFSSwapPointsBoard();
            // The swap-point click is wired at construction, unlike the other view events, which
            // wait for InitializePostLogin.
            rfsSwapPointsBoard.SwapPointControlClicked += OnSwapPointControlClicked;
        }

        /// <summary>
        /// Initializes the trading window post login.
        /// </summary>
        /// <param name="OwnerWindow"></param>
        public void InitializePostLogin(Control OwnerWindow)
        {
            // Any exception is swallowed, so a failure part way leaves the later subscriptions,
            // the ordering map and the tear-off setup unset.
            try
            {
                toolbar.InitializePostLogin();
                toolbar.TradingViewToggled += OnTradingViewToggled;
                rfsSpotOutrightView.RFSRequestUpdated += OnRFSRequestUpdated;
                rfsSpotOutrightView.RFSTradeRequested += OnRFSTradeRequested;
                rfsSpotOutrightView.InitializePostLogin(fxiPanel);
                rfsSwapView.RFSRequestUpdated += OnRFSRequestUpdated;
                rfsSwapView.RFSTradeRequested += OnRFSTradeRequested;
                rfsSwapView.InitializePostLogin(fxiPanel);
                rfsSwapPointsBoard.InitializePostLogin(fxiPanel);
                // The map is cleared and refilled so it holds only these three views; the numbers
                // set the order used for slide direction.
                transitionDictionary.Clear();
                transitionDictionary[rfsSpotOutrightView] = 1;
                transitionDictionary[rfsSwapView] = 2;
                transitionDictionary[rfsSwapPointsBoard] = 3;
                // The tear-off button is shown only when the user's permissions allow detachable
                // panels.
                fxiPanel.TearOffButtonVisibility = AppData.UserPermissionsObj.AllowDetachablePanels ? Visibility.Visible : Visibility.Collapsed;
                fxiPanel.TearOffButtonClicked += OnTearOffButtonClicked;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies the trading window theme.
        /// </summary>
        public void ApplyTheme()
        {
            try
            {
                // The toolbar is taken out of the title bar while the panel and toolbar are
                // re-themed, then put back before the three views are themed.
                fxiPanel.RemoveAdditionalTitlebarContent(toolbar);
                fxiPanel.ApplyTheme();
                toolbar.ApplyTheme();
                fxiPanel.AddAdditionalTitlebarContent(toolbar);
                rfsSwapView.ApplyTheme();
                rfsSpotOutrightView.ApplyTheme();
                rfsSwapPointsBoard.ApplyTheme();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reloads the UI with latest settings.
        /// </summary>
        public void ApplySettings()
        {
            // No exception handling here, unlike ApplyTheme, so a failure in one view stops the
            // remaining ones and reaches the caller.
            rfsSwapView.ApplySettings();
            rfsSpotOutrightView.ApplySettings();
            rfsSwapPointsBoard.ApplySettings();
        }

        /// <summary>
        /// Displays the status of the order submitted by the trading window.
        /// </summary>
        /// <param name="OrderUpdatedEventArgsObj"></param>
        public void DisplayOrderSubmissionStatus(BrameVan.Common.OrderManagement.OrderUpdatedEventArgs OrderUpdatedEventArgsObj)
        {
            //No implementation for RFS
        }

        /// <summary>
        /// Create default layout.
        /// </summary>
        public void CreateDefaultLayout()
        {
            try
            {
                // Each view gets a null layout; a failure is logged and the views after the
                // failing one are skipped.
                rfsSwapView.RestoreLayout(null);
                rfsSpotOutrightView.RestoreLayout(null);
                rfsSwapPointsBoard.RestoreLayout(null);
            }
            catch (Exception Ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.UNCATEGORISED, "Exception at RFSTradingWindow.CreateDefaultLayout", Ex);
            }
        }

        /// <summary>
        /// Gets the current applied trading window layout parameters from each possible RFS trading views.
        /// </summary>
        /// <returns></returns>
        public RFSTradingWindowLayout GetLayoutDetails()
        {
            // This local hides the field of the same name, so building a snapshot never changes
            // the stored restore layout.
            RFSTradingWindowLayout layoutObj = new RFSTradingWindowLayout();
            layoutObj.RFSSwapViewLayoutObj = rfsSwapView.GetLayoutDetails();
            layoutObj.RFSSpotOutrightViewLayoutObj = rfsSpotOutrightView.GetLayoutDetails();            
            layoutObj.RFSSwapPointsViewLayoutList = rfsSwapPointsBoard.GetLayoutDetails();
            // The size starts as the control's own size, truncated to whole pixels, and is
            // replaced by the host window's size when floating.
            layoutObj.Size = new ViewSize((int)ActualWidth, (int)ActualHeight);
            layoutObj.ActiveView = GetActiveView();

            // When detached, the layout is marked floating and the host window's state, position,
            // topmost flag and width and content height are recorded; if no host window is found
            // it is still marked floating but those values stay at their defaults.
            if(!Attached)
            {
                layoutObj.Floating = true;
                FXIDetachableWindow Wnd = UIHelpers.FindParent<FXIDetachableWindow>(Parent);
                if (Wnd != null)
                {
                    layoutObj.WindowState = Wnd.WindowState.ToString();
                    layoutObj.Location = new ViewLocation((int)(Wnd.Left), (int)(Wnd.Top));
                    layoutObj.TopMost = Wnd.Topmost;
                    layoutObj.Size = new ViewSize((int)(Wnd.ActualWidth), (int)(Wnd.ContentHeight));
                }
            }

            return layoutObj;
        }

        /// <summary>
        /// Restores the trading window with the given layout informations.
        /// </summary>
        /// <param name="LayoutObj"></param>
        public void RestoreLayout(RFSTradingWindowLayout LayoutObj)
        {
            // The caller's object is stored as is, so the active-view correction below also
            // changes the caller's copy; a null argument throws once any view is allowed.
            layoutObj = LayoutObj;

            // Check the Active View is permitted or not
            List<FXIViews> AllowedFxiModuleList = GetAllowedRFSViews();
            // With no allowed views the saved view is kept; otherwise a saved view that is not
            // allowed becomes the first allowed one, e.g. saved RFSSwap with swap hidden and spot
            // visible gives RFSSpotOutright.
            if(AllowedFxiModuleList.Count != 0)
            {
                if (!AllowedFxiModuleList.Contains(layoutObj.ActiveView))
                {
                    layoutObj.ActiveView = AllowedFxiModuleList[0];
                }
            }

            rfsSwapView.RestoreLayout(LayoutObj.RFSSwapViewLayoutObj);
            rfsSpotOutrightView.RestoreLayout(LayoutObj.RFSSpotOutrightViewLayoutObj);
            rfsSwapPointsBoard.RestoreLayout(LayoutObj.RFSSwapPointsViewLayoutList);

            // The toolbar is set first, then the toggle handler is called directly, so the view
            // switch does not depend on the toolbar raising its event.
            toolbar.SelectView(layoutObj.ActiveView);
            OnTradingViewToggled(this, layoutObj.ActiveView);                      
        }

        /// <summary>
        /// Clears the prices.
        /// </summary>
        public void ClearPrices()
        {
            // Calls from other threads are queued to the UI thread and return at once, without
            // waiting for the clear.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new ClearUIEventHandler(ClearPrices));
                return;
            }

            // Only the two dealing views are cleared; the swap-points board is left untouched.
            rfsSwapView.ClearPrices();
            rfsSpotOutrightView.ClearPrices();
        }

        /// <summary>
        /// Releases the resources used in the trading window.
        /// </summary>
        public void ReleaseResources()
        {
            // Runs on the UI thread: it unhooks the view events, releases the two dealing views,
            // closes the host window if detached, and finally unhooks the swap-point click.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new ClearUIEventHandler(ReleaseResources));
                return;
            }

            if (rfsSwapView != null)
            {               
                rfsSwapView.RFSRequestUpdated -= OnRFSRequestUpdated;
                rfsSwapView.RFSTradeRequested -= OnRFSTradeRequested;
            }

            if (rfsSpotOutrightView != null)
            {
                rfsSpotOutrightView.RFSRequestUpdated -= OnRFSRequestUpdated;
                rfsSpotOutrightView.RFSTradeRequested -= OnRFSTradeRequested;
            }

            // Unlike the unsubscriptions above, these calls have no null check and assume both
            // views exist.
            rfsSwapView.ReleaseResources();
            rfsSpotOutrightView.ReleaseResources();

            // A detached control also closes its floating host window, found by walking up from
            // this control.
            if (!this.Attached)
            {
                FXIDetachableWindow DetachedWindow = UIHelpers.FindParent<FXIDetachableWindow>(this);
                if (DetachedWindow != null)
                {
                    TearOffHelper.CloseDetachedWindow(DetachedWindow);
                }
            }

            if (rfsSwapPointsBoard != null)
            {
                rfsSwapPointsBoard.SwapPointControlClicked -= OnSwapPointControlClicked;
            }
        }

        /// <summary>
        /// Updates the state of the trading.
        /// </summary>
        /// <param name="DisabledCcyPairs"></param>
        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
            // Only the two dealing views receive the list of disabled currency pairs.
            rfsSwapView.UpdateTradingState(DisabledCcyPairs);
            rfsSpotOutrightView.UpdateTradingState(DisabledCcyPairs);
        }

        /// <summary>
        /// Handles the changing of the preferred provider.
        /// </summary>
        public void HandlePreferredProviderChange()
        {
            //Not applicable for RFS
        }

        /// <summary>
        /// Handles the changing of the number formatting.
        /// </summary>
        public void HandleNumberFormattingChange()
        {
            rfsSwapView.HandleNumberFormattingChange();
            rfsSpotOutrightView.HandleNumberFormattingChange();
        }

        /// <summary>
        /// Enables/Disables advanced trading.
        /// </summary>
        /// <param name="Enable"></param>
        public void EnablAdvancedTrading(bool Enable)
        {
            //Not applicable for RFS
        }

        /// <summary>
        /// Sets the focus on the trading window.
        /// </summary>
        public void SetFocus()
        {
            // Focus goes to whichever of the three views is current; any other content is ignored.
            if (viewTransition.Content != null)
            {
                if (viewTransition.Content == rfsSwapView)
                {
                    rfsSwapView.SetFocus();
                }
                else if (viewTransition.Content == rfsSpotOutrightView)
                {
                    rfsSpotOutrightView.SetFocus();
                }
                else if (viewTransition.Content == rfsSwapPointsBoard)
                {
                    rfsSwapPointsBoard.SetFocus();
                }
            }
        }

        /// <summary>
        /// Restores the tearoff window using the current layout information.
        /// </summary>
        public void RestoreTearOffState()
        {
            // Acts only after RestoreLayout has stored a layout marked floating.
            if (layoutObj == null)
                return;

            if (!layoutObj.Floating)
                return;

            this.fxiPanel.SetTearOffButtonState(false);

            if (TearOffButtonClicked != null)
            {
                // The restore flag skips the on-screen position in GetTearOffEventArgs; the saved
                // size then replaces the clamped one, so a saved width of 400 is passed as 400
                // while MinWidth still says 530.
                TearOffEventArgs teArgs = GetTearOffEventArgs(layoutObj.ActiveView, true);
                teArgs.WindowSize = new Size(layoutObj.Size.Width, layoutObj.Size.Height);
                teArgs.Location = new Point(layoutObj.Location.X, layoutObj.Location.Y);

                // The saved state is parsed case-insensitively; if it is empty or not a
                // WindowState name, DetachWindowState keeps its default on the arguments.
                WindowState windowState = WindowState.Normal;
                if (!String.IsNullOrEmpty(layoutObj.WindowState) &&
                    Enum.TryParse(layoutObj.WindowState, true, out windowState))
                {
                    teArgs.DetachWindowState = windowState;
                }
                teArgs.FXIPanelObj = fxiPanel;
                TearOffButtonClicked(this, teArgs);
            }

            // The topmost button is restored whether or not anyone handled the tear-off event.
            if (layoutObj.TopMost)
            {
                fxiPanel.SetTopMostButtonState(true);
            }
        }

        /// <summary>
        /// Updates the OCX layout.
        /// </summary>
        /// <param name="AnimationRequired"></param>
        public void UpdateOCXLayout(bool AnimationRequired)
        {
            // The OCX layout update is forwarded to all three views with the same animation flag.
            rfsSpotOutrightView.UpdateOCXLayout(AnimationRequired);
            rfsSwapView.UpdateOCXLayout(AnimationRequired);
            rfsSwapPointsBoard.UpdateOCXLayout(AnimationRequired);
        }

        /// <summary>
        /// Sets the RFS panel link controller.
        /// </summary>
        /// <param name="RFSPanelLinkController"></param>
        public void SetRFSPanelLinkController(RFSPanelLinkController RFSPanelLinkController)
        {
            // Only the toolbar receives the link controller.
            toolbar.SetRFSPanelLinkController(RFSPanelLinkController);            
        }

        #endregion Private Methods

        #region Private Event Handlers

        /// <summary>
        /// Event raised when the trading view is toggled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="CurrentView"></param>
        void OnTradingViewToggled(object sender, FXIViews CurrentView)
        {
            // The slide direction must be set before the content changes, because
            // SetSlideDirection reads the current content as the view being left.
            SetSlideDirection(CurrentView);
            switch (CurrentView)
            {
                // The compact value shows the same spot/outright view, and GetActiveView later
                // reports it as RFSSpotOutright, so the compact choice is not kept; values not
                // listed leave the content unchanged.
                case FXIViews.RFSSpotOutrightCompact:
                case FXIViews.RFSSpotOutright:
                    viewTransition.Content = rfsSpotOutrightView;
                    fxiPanel.Title = RFS_SPOT_OUTRIGHT_CAPTION;
                    fxiPanel.DisplayHeader(string.Empty);
                    break;

                case FXIViews.RFSSwap:
                    viewTransition.Content = rfsSwapView;
                    fxiPanel.Title = RFS_SWAP_CAPTION;
                    fxiPanel.DisplayHeader(string.Empty);
                    break;

                case FXIViews.RFSSwapPoints:
                    viewTransition.Content = rfsSwapPointsBoard;
                    fxiPanel.Title = RFS_SWAP_POINTS_CAPTION;
                    // Only the swap-points board gets a header, the indicative-points text in
                    // parentheses; the other views clear it.
                    fxiPanel.DisplayHeader(string.Format("({0})", RFS_SWAP_INDICATIVE_POINTS_HEADER));
                    break;
            }
        }

        /// <summary>
        /// Event handler for order submission response.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRFSRequestUpdated(object sender, RFSRequestUpdateEventArgs e)
        {
            // Events with no request object are ignored.
            if (e == null || e.RFSRequestObj == null)
                return;

            try
            {
                // States other than the three below leave an empty INFO message, which is still
                // passed to the panel.
                string Message = string.Empty;
                MesssageDisplayTypes OrderResponsetype = MesssageDisplayTypes.INFO;
                if (e.RFSRequestObj.RequestState == RFSRequestStates.TRADE_REQUEST_SUBMISSION_SUCCESS)
                {
                    // Turbo-mode requests use their own text key; the transaction id is given as
                    // the format argument.
                    string Key = e.RFSRequestObj.TurboMode ? "ID_STATUS_RFS_TURBO_TRADE_REQUEST_SUBMIT_SUCCESS" : "ID_STATUS_RFS_TRADE_REQUEST_SUBMIT_SUCCESS";
                    Message = MessageDisplayUtils.Instance.GetDisplayText(Key, e.RFSRequestObj.TransactionId);
                }
                else if (e.RFSRequestObj.RequestState == RFSRequestStates.TRADE_REQUEST_SUBMISSION_FAILED)
                {
                    string Key = e.RFSRequestObj.TurboMode ? "ID_STATUS_RFS_TURBO_TRADE_REQUEST_SUBMIT_FAILED" : "ID_STATUS_RFS_TRADE_REQUEST_SUBMIT_FAILED";
                    Message = MessageDisplayUtils.Instance.GetDisplayText(Key, e.RFSRequestObj.TransactionId);
                    OrderResponsetype = MesssageDisplayTypes.ERROR;
                }
                else if (e.RFSRequestObj.RequestState == RFSRequestStates.PRICE_REQUEST_FAILED)
                {
                    Message = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_RFS_PRICE_REQUEST_FAILED");
                    OrderResponsetype = MesssageDisplayTypes.ERROR;
                }

                this.fxiPanel.DisplayMessage(Message, OrderResponsetype);
            }
            catch (Exception Ex)
            {
                // Handling all Exceptions if any - defensive coding
                MessageLogger.Instance.LogException(MessageLogTypes.UNCATEGORISED, "Exception at FXBoardView.ShowOrderSubmissionResponse ", Ex);
            }
        }

        /// <summary>
        /// Checks run in order: the global trading flag first, then rapid-hit protection for the
        /// request's currency pair; either failure shows an error on the panel and sends nothing.
        /// </summary>
        private void OnRFSTradeRequested(object sender, RFSTradeRequestEventArgs e)
        {
            if (e == null || e.RFSTradeRequestObj == null)
                return;

            if (!AppData.IsTradingEnabled)
            {
                string ErrMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_NO_TRADING_CREDENTIAL_ERR");
                this.fxiPanel.DisplayMessage(ErrMsg, MesssageDisplayTypes.ERROR);
                return;
            }

            bool tradingEnabled = RapidHitProtector.Instance.IsTradingEnabled(e.RFSTradeRequestObj.CcyPair);

            if (!tradingEnabled)
            {
                string ErrMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_RAPID_HIT_PROTECTION_DISABLE_TRADING", e.RFSTradeRequestObj.CcyPair);
                this.fxiPanel.DisplayMessage(ErrMsg, MesssageDisplayTypes.ERROR);
                return;

            }

            // Only requests that passed both checks reach the RFS request manager.
            BrameVan.Common.RFS.RFSRequestManager.Instance.SendRFSTradeRequest(e.RFSTradeRequestObj);
        }

        /// <summary>
        /// Event handler for tear off button click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTearOffButtonClicked(object sender, PanelButtonClickedEventArgs e)
        {
            // While attached, an attach click (TearOffState false) is ignored; a detached panel
            // can raise either state.
            if (Attached && !e.TearOffState)
                return;

            // An attach request carries only the state; a detach request is replaced below with
            // full window arguments.
            TearOffEventArgs teArgs = new TearOffEventArgs { TearOffState = e.TearOffState };

            FXIViews activeView = GetActiveView();
            if (e.TearOffState)
            {
                teArgs = GetTearOffEventArgs(activeView);
                MessageLogger.Instance.LogMessage("Detaching RFSTradingWindow: " + activeView.ToString());
            }
            else
            {
                MessageLogger.Instance.LogMessage("Attaching RFSTradingWindow: " + activeView.ToString());
            }

            // The tear-off event is raised only if someone is listening.
            if (TearOffButtonClicked != null)
                TearOffButtonClicked(this, teArgs);            
        }

        /// <summary>
        /// Event handler for swap points window hyperlink.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSwapPointControlClicked(object sender, SwapPointsLinkEventArgs e)
        {
            // Raise the event outside
            if (SwapPointControlClicked != null)
            {
                // The board's event is raised again with this window as sender and the same
                // arguments.
                SwapPointControlClicked(this, e);
            }
        }

        #endregion Private Event Handlers

        #region Private Helpers

        /// <summary>
        /// Gets the allowed fxi modules to display.
        /// </summary>
        /// <returns></returns>
        private List<FXIViews> GetAllowedRFSViews()
        {
            // The order of additions decides the fallback in RestoreLayout, e.g. with spot hidden
            // and swap allowed the first entry is RFSSwap.
            List<FXIViews> AllowedViewList = new List<FXIViews>();            

            // Which trading panels need to made visible.
            if (!AppData.UserPermissionsObj.HideRFSSpotOutrightModule)
                AllowedViewList.Add(FXIViews.RFSSpotOutright);

            if (!AppData.UserPermissionsObj.HideRFSSwapModule)
                AllowedViewList.Add(FXIViews.RFSSwap);

            if (!AppData.UserPermissionsObj.HideRFSSwapPointsModule)
                AllowedViewList.Add(FXIViews.RFSSwapPoints);

            return AllowedViewList;
        }

        /// <summary>
        /// Passes the current attached state to every compact swap trade view inside the swap view.
        /// </summary>
        private void AdjustCompactViewLayout()
        {
            // Swap
            foreach (RFSSwapTradeView SwapTradeView in rfsSwapView.SwapTradeViews)
            {
                SwapTradeView.AdjustCompactViewLayout(attached);
            }
        }

        /// <summary>
        /// Gets the arguments required for tear off event.
        /// </summary>
        /// <param name="FXIView"></param>
        /// <returns></returns>
        private TearOffEventArgs GetTearOffEventArgs(FXIViews FXIView, bool IsRestoreLayout = false)
        {
            // The event always names the whole RFS trading window as the view being torn off.
            TearOffEventArgs teArgs = new TearOffEventArgs { TearOffState = true };
            teArgs.FXIView = FXIViews.RFSTradingWindow;
            // The size is raised to at least the minimum in each dimension, e.g. a 480 by 700
            // control gives a 530 by 700 window.
            Size DetachWindowSize = new Size(ActualWidth, ActualHeight);
            if (DetachWindowSize.Width < TRADING_VIEW_MIN_WIDTH)
            {
                DetachWindowSize.Width = TRADING_VIEW_MIN_WIDTH;
            }

            if (DetachWindowSize.Height < TRADING_VIEW_MIN_HEIGHT)
            {
                DetachWindowSize.Height = TRADING_VIEW_MIN_HEIGHT;
            }
            teArgs.WindowSize = DetachWindowSize;
            teArgs.MinHeight = TRADING_VIEW_MIN_HEIGHT;
            teArgs.MinWidth = TRADING_VIEW_MIN_WIDTH;

            // For a new detach, the window is placed at the control's top-left screen point moved
            // 16 pixels right and down; when restoring, the caller sets the location.
            if (!IsRestoreLayout)
            {
                teArgs.Location = PointToScreen(new Point(0, 0));
                teArgs.Location = new Point(teArgs.Location.X + 16, teArgs.Location.Y + 16);
            }

            // Detached RFS windows are allowed to maximize.
            teArgs.AllowWindowMaximizable = true;

            return teArgs;
        }

        /// <summary>
        /// Transitions to the required view.
        /// </summary>
        /// <param name="DealingView"></param>
        private void SetSlideDirection(FXIViews DealingView)
        {
            // Spot/outright is the default target, so the compact value and unlisted values also
            // map to it.
            UserControl NextView = rfsSpotOutrightView;

            switch (DealingView)
            {
                case FXIViews.RFSSwap:
                    NextView = rfsSwapView;
                    break;
                case FXIViews.RFSSwapPoints:
                    NextView = rfsSwapPointsBoard;
                    break;
            }

            // Without the transition element there is nothing to set; the next view is still
            // chosen above.
            if (slideAndZoomTransition == null)
                return;

            UserControl CurrentView = viewTransition.Content as UserControl;

            // Both views must be in the ordering map, which is empty before InitializePostLogin;
            // e.g. swap (2) to swap points (3) slides RightToLeft, while swap to spot (1), or a
            // move to the same view, slides LeftToRight.
            if(CurrentView != null && NextView != null && 
                transitionDictionary.ContainsKey(NextView) && transitionDictionary.ContainsKey(CurrentView))
            {
                int CurrentIndex = transitionDictionary[CurrentView];
                int NextIndex = transitionDictionary[NextView];

                if (NextIndex > CurrentIndex)
                {
                    slideAndZoomTransition.SlideDirection = FlowDirection.RightToLeft;
                }
                else
                {
                    slideAndZoomTransition.SlideDirection = FlowDirection.LeftToRight;
                }
            }
        }

        /// <summary>
        /// Gets the active view of the trading window.
        /// </summary>
        /// <returns></returns>
        public FXIViews GetActiveView()
        {
            // Undefined is returned when the content is none of the three views.
            FXIViews ActiveView = FXIViews.Undefined;

            if (viewTransition.Content == rfsSpotOutrightView)
                ActiveView = FXIViews.RFSSpotOutright;
            else if (viewTransition.Content == rfsSwapView)
                ActiveView = FXIViews.RFSSwap;
            else if (viewTransition.Content == rfsSwapPointsBoard)
                ActiveView = FXIViews.RFSSwapPoints;

            return ActiveView;
        }         

        /// <summary>
        /// Sets the tenor from the swap points linked update
        /// </summary>
        /// <param name="SwapPointsLinkRequestObj"></param>
        public void SetTenorFromSwapPointsView(SwapPointsLinkEventArgs SwapPointsLinkRequestObj)
        {
            // The tenor link only applies while the swap view is showing, and it is forwarded to
            // the swap view's nested rfsSwapView1.
            if (GetActiveView() != FXIViews.RFSSwap)
                return;

            if (rfsSwapView == null)
                return;

            rfsSwapView.rfsSwapView1.SetTenorFromSwapPointsView(SwapPointsLinkRequestObj);
        }

        #endregion
    }
}

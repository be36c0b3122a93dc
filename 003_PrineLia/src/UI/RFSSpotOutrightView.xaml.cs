/*
 * Hosts two RFS spot/outright trade panels in a grid and connects them to the shared RFS request
 * manager. Each panel's price request and cancel go straight to the manager. The manager's updates
 * come back on the UI thread to the panel with the matching view id, and finished, failed or
 * timed-out requests are raised again to this view's subscribers. Accepting a price builds a trade
 * request and raises it outward. A zoom toggle animates every other grid row and column to zero
 * and back, and that cell's position is saved with the layout. InitializePostLogin must run before
 * the panel events are handled at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Timers;
using System.Windows.Media.Animation;

using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RefData;

using BrameVan.Common.RFS;
using BrameVan.Common.Data;
using BrameVan;


namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for RFSSpotOutrightView.xaml
    /// </summary>
    public partial class RFSSpotOutrightView : UserControl, IDealingViewBase
    {
        /// <summary>
        /// Length in milliseconds of each row and column animation when zoom is switched on or off.
        /// </summary>
        private const int SUPER_SIZE_MODE_TOGGLE_INTERVAL = 250;  //Interval in milliseconds

        /// <summary>
        /// Private delegates behind the public events at the end of the class; code raises the
        /// events through these fields.
        /// </summary>
        DealingViewConfigUpdateEventHandler DealingViewConfigUpdatedEvent;
        event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequestedEvent;
        event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdatedEvent;
        event EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequestedEvent;
        event EventHandler<RFSRequestUpdateEventArgs> RFSRequestUpdatedEvent;
        event EventHandler<RFSTradeRequestEventArgs> RFSTradeRequestedEvent;

        /// <summary>
        /// Stays null until InitializePostLogin runs, and also if the owner passed there is not an
        /// FXIPanel.
        /// </summary>
        FXIPanel ownerWindow;

        /// <summary>
        /// Filled once by Initialize, and every forwarding loop visits the panels in this order.
        /// </summary>
        List<RFSSpotOutrightTradeView> rfsViews = new List<RFSSpotOutrightTradeView>();

        /// <summary>
        /// Created in InitializePostLogin; OnRFSPriceAccepted uses it to turn an accepted price
        /// into a trade request.
        /// </summary>
        RFSSpotOutrightTradeRequestBuilder rfsTradeRequestBuilder;

        /// <summary>
        /// True while one cell is zoomed; SetSuperSizeState flips it on each call.
        /// </summary>
        bool superSizeMode = false;

        /// <summary>
        /// The zoomed cell's row and column, or -1 for both when nothing is zoomed;
        /// GetLayoutDetails saves them.
        /// </summary>
        int superSizedGridRowIndex = -1;
        int superSizedGridColumnIndex = -1;
        public RFSSpotOutrightView()
        {
            // InitializeComponent must run first because it creates the two named panels that
            // Initialize adds to the list.
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// Toggles zoom and uses the current mode to choose the direction of the animation.
        /// </summary>
        private void SetSuperSizeState(int SuperSizeRowIndex, int SuperSizeColumnIndex)
        {
            superSizedGridRowIndex = SuperSizeRowIndex;
            superSizedGridColumnIndex = SuperSizeColumnIndex;
            try
            {

                // When entering zoom, every row except the chosen one shrinks from 1* to 0*; when
                // leaving, the same rows grow from 0* back to 1*. For example, with two rows and
                // row 0 chosen, only row 1 is animated. The chosen row itself is never touched.
                for (int rowIndex = 0; rowIndex < priceGridContainer.RowDefinitions.Count; rowIndex++)
                {
                    if (rowIndex != SuperSizeRowIndex)
                    {
                        GridLengthAnimation animation = new GridLengthAnimation();
                        animation.From = new GridLength(superSizeMode ? 0 : 1, GridUnitType.Star);
                        animation.To = new GridLength(superSizeMode ? 1 : 0, GridUnitType.Star);
                        animation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, SUPER_SIZE_MODE_TOGGLE_INTERVAL));
                        priceGridContainer.RowDefinitions[rowIndex].BeginAnimation(RowDefinition.HeightProperty, animation);
                    }
                }

                // Columns follow the same rule as rows, so only the single chosen cell stays
                // visible while zoomed.
                for (int columnIndex = 0; columnIndex < priceGridContainer.ColumnDefinitions.Count; columnIndex++)
                {
                    if (columnIndex != SuperSizeColumnIndex)
                    {
                        GridLengthAnimation animation = new GridLengthAnimation();
                        animation.From = new GridLength(superSizeMode ? 0 : 1, GridUnitType.Star);
                        animation.To = new GridLength(superSizeMode ? 1 : 0, GridUnitType.Star);
                        animation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, SUPER_SIZE_MODE_TOGGLE_INTERVAL));
                        priceGridContainer.ColumnDefinitions[columnIndex].BeginAnimation(ColumnDefinition.WidthProperty, animation);
                    }
                }
            }
            catch (Exception excep)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception in PrineLia.UI.FXBoardView.SetSuperSizeState", excep);
            }

            // The flip happens even after a logged exception, so the mode can change without the
            // animation having run.
            superSizeMode = !superSizeMode;
            if (!superSizeMode)
            {
                // After leaving zoom, the indices stored at the start are reset, so a saved layout
                // records no zoomed cell.
                superSizedGridRowIndex = -1;
                superSizedGridColumnIndex = -1;
            }
        }

        public void InitializePostLogin(System.Windows.Controls.Control OwnerWindow)
        {
            // A plain "as" cast: an owner of another type leaves ownerWindow null.
            ownerWindow = OwnerWindow as FXIPanel;

            foreach (RFSSpotOutrightTradeView rfsView in rfsViews)
            {
                rfsView.InitializePostLogin(OwnerWindow);
            }

            try
            {
                // Handlers are removed before being added so that repeated calls leave exactly one
                // subscription for each event.
                foreach (RFSSpotOutrightTradeView rfsView in rfsViews)
                {
                    rfsView.RFSPriceRequested -= OnRFSPriceRequested;
                    rfsView.CancelRFSPriceClick -= OnCancelRFSPriceClick;
                    rfsView.RFSPriceAccepted -= OnRFSPriceAccepted;
                    rfsView.ZoomButtonTogged -= OnZoomButtonTogged;
                }

                RFSRequestManager.Instance.RFSRequestUpdated -= OnRFSRequestUpdated;
            }
            catch
            {
            }
            finally
            {
                // This sits in finally, so the handlers are attached again even if removing them
                // threw.
                foreach (RFSSpotOutrightTradeView rfsView in rfsViews)
                {
                    rfsView.RFSPriceRequested += OnRFSPriceRequested;
                    rfsView.CancelRFSPriceClick += OnCancelRFSPriceClick;
                    rfsView.RFSPriceAccepted += OnRFSPriceAccepted;
                    rfsView.ZoomButtonTogged += OnZoomButtonTogged;
                }

                RFSRequestManager.Instance.RFSRequestUpdated += OnRFSRequestUpdated;
            }

            // A fresh builder is made on every call, which replaces any earlier one.
            rfsTradeRequestBuilder = new RFSSpotOutrightTradeRequestBuilder();
        }

        public void UpdateOCXLayout(bool AnimationRequired)
        {
            // Nothing happens unless the grid has a second row to collapse.
            if (priceGridContainer.RowDefinitions.Count >= 2)
            {
                // Compares the exact type, so a subclass of CompactOCXLayout takes the else
                // branch.
                if (AppData.CurrentLayout.GetType() == typeof(CompactOCXLayout))
                {
                    // A held zoom animation is removed first, so the zero height takes effect.
                    priceGridContainer.RowDefinitions[1].BeginAnimation(RowDefinition.HeightProperty, null);
                    priceGridContainer.RowDefinitions[1].Height = new GridLength(0);
                }
                else
                {
                    // Outside the compact layout, the second row gets a normal star share again.
                    priceGridContainer.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                }
            }
        }

        public void ApplyTheme()
        {
            foreach (RFSSpotOutrightTradeView rfsView in rfsViews)
            {
                rfsView.ApplyTheme();
            }
        }

        public void ApplySettings()
        {
            foreach (RFSSpotOutrightTradeView rfsView in rfsViews)
            {
                rfsView.ApplySettings();
            }
        }

        public void HandleNumberFormattingChange()
        {
            foreach (RFSSpotOutrightTradeView rfsView in rfsViews)
            {
                rfsView.HandleNumberFormattingChange();
            }
        }

        public void HandlePreferredProviderChange()
        {
        }

        public void DisplayOrderSubmissionStatus(OrderUpdatedEventArgs OrderUpdatedEventArgsObj)
        {
        }

        public RFSSpotOutrightViewLayout GetLayoutDetails()
        {
            // Each panel's own layout is stamped with the grid cell it sits in, and RestoreLayout
            // uses that cell to match the entry back to a panel.
            RFSSpotOutrightViewLayout LayoutObj = new RFSSpotOutrightViewLayout();
            RFSSpotOutrightTradeViewLayout RFSSpotOutrightTradeViewLayoutObj;

            foreach (RFSSpotOutrightTradeView RFSSpotOutrightViewObj in rfsViews)
            {
                RFSSpotOutrightTradeViewLayoutObj = RFSSpotOutrightViewObj.GetLayoutDetails();
                RFSSpotOutrightTradeViewLayoutObj.ColumnIndex = Grid.GetColumn(RFSSpotOutrightViewObj);
                RFSSpotOutrightTradeViewLayoutObj.RowIndex = Grid.GetRow(RFSSpotOutrightViewObj);
                LayoutObj.RFSSpotOutrightTradeViewList.Add(RFSSpotOutrightTradeViewLayoutObj);
            }
            // Both values are -1 when nothing is zoomed.
            LayoutObj.SuperSizePriceGridRow = superSizedGridRowIndex;
            LayoutObj.SuperSizePriceGridColumn = superSizedGridColumnIndex;
            return LayoutObj;
        }

        public void CreateDefaultLayout()
        {
        }

        public void RestoreLayout(RFSSpotOutrightViewLayout LayoutObj)
        {
            RFSSpotOutrightViewLayout layoutObj = LayoutObj;
            // A null layout is replaced by a default one, so every panel still gets a layout to
            // restore.
            if (layoutObj == null)
            {
                layoutObj = new RFSSpotOutrightViewLayout();
            }

            foreach (RFSSpotOutrightTradeView rfsView in rfsViews)
            {
                int columnIndex = Grid.GetColumn(rfsView);
                int rowIndex = Grid.GetRow(rfsView);

                // Panels are matched by grid cell, not by list position; a panel with no matching
                // entry gets a new default layout.
                RFSSpotOutrightTradeViewLayout LayoutObjToUse = GetRFSSpotOutrightViewLayout(layoutObj, columnIndex, rowIndex);
                rfsView.RestoreLayout(LayoutObjToUse);
            }

            // Zoom is restored only when both saved indices are set and lie inside the grid's
            // current rows and columns.
            if (layoutObj.SuperSizePriceGridColumn != -1 && layoutObj.SuperSizePriceGridColumn < priceGridContainer.ColumnDefinitions.Count &&
                layoutObj.SuperSizePriceGridRow != -1 && layoutObj.SuperSizePriceGridRow < priceGridContainer.RowDefinitions.Count)
            {
                SetSuperSizeState(new SuperSizePriceGridState(layoutObj.SuperSizePriceGridRow, layoutObj.SuperSizePriceGridColumn));
            }
        }

        public void SetSuperSizeState(SuperSizePriceGridState SuperSizeState)
        {
            // Null state, or -1 for either index, means nothing should be zoomed, so the method
            // returns.
            if (SuperSizeState == null || SuperSizeState.GridRowIndex == -1 || SuperSizeState.GridColumnIndex == -1)
            {
                return;
            }

            foreach (RFSSpotOutrightTradeView rfsView in rfsViews)
            {
                if (rfsView != null)
                {
                    int rowIndex = Grid.GetRow(rfsView);
                    int columnIndex = Grid.GetColumn(rfsView);

                    // Only the first panel at the target cell gets its zoom button set to
                    // ZoomedOut.
                    if (rowIndex == SuperSizeState.GridRowIndex && columnIndex == SuperSizeState.GridColumnIndex)
                    {
                        rfsView.UpdateZoomButtonState(PriceGridControlStates.ZoomedOut);
                        break;
                    }
                }
            }

            // Hands over to the toggling overload, which flips the current zoom mode.
            SetSuperSizeState(SuperSizeState.GridRowIndex, SuperSizeState.GridColumnIndex);
        }

        public void ClearPrices()
        {
            foreach (RFSSpotOutrightTradeView rfsView in rfsViews)
            {
                rfsView.ClearPrices();
            }
        }

        /// <summary>
        /// The request, cancel, accept and zoom handlers and the RFSRequestManager subscription
        /// are removed here.
        /// </summary>
        public void ReleaseResources()
        {
            // Each panel's four handlers are removed before that panel releases its own resources.
            foreach (RFSSpotOutrightTradeView rfsView in rfsViews)
            {
                rfsView.RFSPriceRequested -= OnRFSPriceRequested;
                rfsView.CancelRFSPriceClick -= OnCancelRFSPriceClick;
                rfsView.RFSPriceAccepted -= OnRFSPriceAccepted;
                rfsView.ZoomButtonTogged -= OnZoomButtonTogged;

                rfsView.ReleaseResources();
            }

            // The manager is a singleton, so this subscription would keep the view reachable until
            // it is removed here.
            RFSRequestManager.Instance.RFSRequestUpdated -= OnRFSRequestUpdated;
        }

        public FXIViews FXIView
        {
            get { return FXIViews.DealingView_RFS_SpotOutright; }
        }

        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
            foreach (RFSSpotOutrightTradeView rfsView in rfsViews)
            {
                rfsView.UpdateTradingState(DisabledCcyPairs);
            }
        }

        public void SetFocus()
        {
        }

        public void EnablAdvancedTrading(bool Enable)
        {
        }

        /// <summary>
        /// Event raised to notify update of RFS Request object
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRFSRequestUpdated(object sender, RFSRequestUpdateEventArgs e)
        {
            // Manager updates can arrive off the UI thread. They are queued asynchronously to the
            // dispatcher and handled again there with the same sender and arguments.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke((Action<object, RFSRequestUpdateEventArgs>)OnRFSRequestUpdated, sender, e);
                return;
            }

            foreach (RFSSpotOutrightTradeView rfsView in rfsViews)
            {
                // Updates go only to the first panel whose ViewId matches; if no panel matches,
                // the update is dropped and nothing is raised.
                if (e.ViewId == rfsView.ViewId)
                {
                    rfsView.SetRFSViewState(e.RFSRequestObj);

                    // Every update refreshes the panel's state, but only the Done, Failed and
                    // Timeout states are raised to this view's subscribers.
                    if (e.RFSRequestObj.RequestState == RFSRequestStates.Done || e.RFSRequestObj.RequestState == RFSRequestStates.Failed
                        || e.RFSRequestObj.RequestState == RFSRequestStates.Timeout)
                    {
                        if (RFSRequestUpdatedEvent != null)
                        {
                            RFSRequestUpdatedEvent(sender, e);
                        }
                    }
                    break;
                }
            }
        }

        #region Event Handlers for RFS price selection events.

        void OnCancelRFSPriceClick(object sender, string ViewId)
        {
            // The manager finds the request to cancel by the panel's ViewId alone.
            RFSRequestManager.Instance.CancelRFSPrice(ViewId);
        }

        private void OnRFSPriceRequested(object sender, RFSPriceRequestEventArgs e)
        {
            // Events with missing arguments or no request object are ignored, not passed to the
            // manager.
            if (e == null || e.RFSPriceRequestObj == null)
            {
                return;
            }
            RFSRequestManager.Instance.SendRFSPriceRequest(e.RFSPriceRequestObj);
        }

        private void OnRFSPriceAccepted(object sender, RFSPriceControlClickEventArgs e)
        {
            try
            {
                if (sender == null || e == null || e.FXPriceControlBase == null)
                {
                    return;
                }

                // No trade is built while active orders are being retrieved; the helper shows the
                // status message.
                if (ActiveOrderQueryInProgress())
                {
                    return;
                }

                RFSSpotOutrightTradeView view = sender as RFSSpotOutrightTradeView;

                // The live request is looked up by the sending panel's ViewId, so the panel must
                // be one of this view's panels.
                RFSRequest RFSRequestObj = RFSRequestDetails.GetRFSRequestByViewId(view.ViewId);

                RFSTradeRequest rfsTradeRequest = rfsTradeRequestBuilder.GetTradeRequest(e, RFSRequestObj);
                // A null request or an empty quote id is only logged, and no trade event is
                // raised.
                if (rfsTradeRequest == null || string.IsNullOrEmpty(rfsTradeRequest.RFSQuoteId))
                {
                    MessageLogger.Instance.LogMessage("RFS: Error occured while creating RFS SPOT/OUTRIGHT Trade Request object. RFS trade request not submitted.");
                    return;
                }

                if (RFSTradeRequestedEvent != null)
                {
                    // The sender is this view, not the panel that was clicked.
                    RFSTradeRequestedEvent(this, new RFSTradeRequestEventArgs() { RFSTradeRequestObj = rfsTradeRequest });
                }
            }
            catch (Exception Excep)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception in PrineLia.UI.RFSSpotOutrightView.OnRFSPriceAccepted", Excep);
            }
        }

        private void OnZoomButtonTogged(object sender, EventArgs e)
        {
            // The toggle uses the sending panel's grid cell, so the same panel switches zoom on
            // and then off.
            int columnIndex = Grid.GetColumn(sender as FrameworkElement);
            int rowIndex = Grid.GetRow(sender as FrameworkElement);
            SetSuperSizeState(rowIndex, columnIndex);
        }

        #endregion

        private void Initialize()
        {
            // Two panels are fixed by the XAML; their order here sets the order of every loop.
            rfsViews.Add(rfsSpotOutrightView1);
            rfsViews.Add(rfsSpotOutrightView2);
        }

        private RFSSpotOutrightTradeViewLayout GetRFSSpotOutrightViewLayout(RFSSpotOutrightViewLayout LayoutObj, int ColumnIndex, int RowIndex)
        {
            RFSSpotOutrightTradeViewLayout viewLayout = null;
            // The first non-null entry whose column and row both match wins, and later duplicates
            // are ignored.
            foreach (RFSSpotOutrightTradeViewLayout viewLayoutObj in LayoutObj.RFSSpotOutrightTradeViewList)
            {
                if (viewLayoutObj != null && viewLayoutObj.ColumnIndex == ColumnIndex && viewLayoutObj.RowIndex == RowIndex)
                {
                    viewLayout = viewLayoutObj;
                    break;
                }
            }

            if (viewLayout == null)
            {
                viewLayout = new RFSSpotOutrightTradeViewLayout();
            }

            return viewLayout;
        }

        //Returns true if ActiverOrderQuery is in progress so that the calling method need to exit submission process. 
        private bool ActiveOrderQueryInProgress()
        {
            // The message is shown through ownerWindow, which InitializePostLogin sets.
            if (AppData.ActiveOrderQueryIsInProgress)
            {
                ownerWindow.DisplayMessage(MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ACTIVE_ORDER_RETRIEVING_RFS"), MesssageDisplayTypes.Normal);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each public event only adds handlers to, or removes them from, its private field; the
        /// add and remove do nothing else.
        /// </summary>
        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated
        {
            add
            {
                DealingViewConfigUpdatedEvent += value;
            }

            remove
            {
                DealingViewConfigUpdatedEvent -= value;
            }
        }

        public event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequested
        {
            add
            {
                OrderSubmissionRequestedEvent += value;
            }

            remove
            {
                OrderSubmissionRequestedEvent -= value;
            }
        }

        public event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated
        {
            add
            {
                CcyPairLinkUpdatedEvent += value;
            }

            remove
            {
                CcyPairLinkUpdatedEvent -= value;
            }
        }

        public event EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequested
        {
            add
            {
                OrderBatchSubmissionRequestedEvent += value;
            }

            remove
            {
                OrderBatchSubmissionRequestedEvent -= value;
            }
        }

        public event EventHandler<RFSRequestUpdateEventArgs> RFSRequestUpdated
        {
            add
            {
                RFSRequestUpdatedEvent += value;
            }

            remove
            {
                RFSRequestUpdatedEvent -= value;
            }
        }

        public event EventHandler<RFSTradeRequestEventArgs> RFSTradeRequested
        {
            add
            {
                RFSTradeRequestedEvent += value;
            }

            remove
            {
                RFSTradeRequestedEvent -= value;
            }
        }

        /// <summary>
        /// Holds the clicked control and its event arguments in fields so the overrides below can
        /// read them while the base builder runs.
        /// </summary>
        private class RFSSpotOutrightTradeRequestBuilder : RFSGenericTradeRequestBuilder
        {
            private FXRFSPriceControlBase rfsPriceControl = null;
            private RFSPriceControlClickEventArgs rfsPriceControlClickEventArgs = null;

            public RFSTradeRequest GetTradeRequest(RFSPriceControlClickEventArgs RFSPriceControlEventArgsObj, RFSRequest RFSRequestObj)
            {
                if (RFSRequestObj == null || RFSPriceControlEventArgsObj == null || RFSPriceControlEventArgsObj.FXPriceControlBase == null)
                {
                    return null;
                }

                // These fields must be set before base.GetTradeRequest is called, because GetNPFT
                // and GetSFT read them during that call.
                rfsPriceControlClickEventArgs = RFSPriceControlEventArgsObj;
                rfsPriceControl = RFSPriceControlEventArgsObj.FXPriceControlBase as FXRFSPriceControlBase;

                // A spot rate shown as "--" makes the method return null, and OnRFSPriceAccepted
                // then logs an error and sends nothing.
                if (rfsPriceControl.SpotRate == "--")
                {
                    //Spot rate is required for filling up RFSPrice structure object
                    return null;
                }

                return base.GetTradeRequest(RFSPriceControlEventArgsObj.FXPriceControlBase, RFSRequestObj);
            }

            protected override string GetTradeChannel()
            {
                // The channel comes from the original price request held by the base class's
                // rfsRequest.
                return rfsRequest.RFSPriceRequestObj.Channel;
            }

            protected override bool? GetNPFT()
            {
                // The NPFT and SFT values come from the click event arguments stored in
                // GetTradeRequest.
                return rfsPriceControlClickEventArgs.NPFT;
            }

            protected override bool? GetSFT()
            {
                return rfsPriceControlClickEventArgs.SFT;
            }
        }
    }
}

/*
 * Hosts the swap request-for-stream (RFS) trade views, currently the single XAML-declared
 * rfsSwapView1, and passes lifecycle calls such as theme, settings, layout, number formatting and
 * trading state to each of them. Each child view raises price-request, cancel and accept events.
 * Requests and cancels go to the RFSRequestManager singleton. An accept is turned into a trade
 * request by the nested builder and raised as RFSTradeRequested. The manager reports back through
 * OnRFSRequestUpdated, which moves to the UI thread, updates the view with the matching ViewId and
 * re-raises only terminal states. The constructor fills the view list, InitializePostLogin sets
 * the owner window and wires the handlers, and ReleaseResources detaches them.
 */
using BrameVan.Common.Data;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RFS;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using FXII = BrameVan;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PrineLia.UI
{
    public partial class RFSSwapView : UserControl, IDealingViewBase
    {
        /// <summary>
        /// Set only in InitializePostLogin through an 'as' cast, so it is null before that call or
        /// when the owner is not an FXIPanel. ActiveOrderQueryInProgress uses it to show a status
        /// message.
        /// </summary>
        private FXIPanel ownerWindow;

        public RFSSwapView()  // DO NOT REMOVE PUBLIC MODIFIER OF THE CONSTRUCTOR
        {
            InitializeComponent();
            // Must follow InitializeComponent, because rfsSwapView1 is created by the XAML load
            // and would still be null before it.
            Initialize();
        }

        #region IDealingViewBase Members

        public event FXII.DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;
        public event EventHandler<FXII.OrderSubmitRequestEventArgs> OrderSubmissionRequested;
        public event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated;
        public event EventHandler<FXII.OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequested;
        /// <summary>
        /// Raised only when a request reaches Finished, Rejected or Failed; intermediate states
        /// only update the child view.
        /// </summary>
        public event EventHandler<FXII.Common.RFS.RFSRequestUpdateEventArgs> RFSRequestUpdated;
        /// <summary>
        /// Raised from OnRFSPriceAccepted with this control as the sender, once a trade request
        /// with a quote id has been built.
        /// </summary>
        public event EventHandler<RFSTradeRequestEventArgs> RFSTradeRequested;

        #endregion

        /// <summary>
        /// Filled once in Initialize; every fan-out method and every event subscription iterates
        /// this list.
        /// </summary>
        readonly List<RFSSwapTradeView> swapTradeViews = new List<RFSSwapTradeView>();

        /// <summary>
        /// Created in Initialize and reused for every accept, so its fields carry state from one
        /// GetTradeRequest call into the overrides it triggers.
        /// </summary>
        RFSSwapTradeRequestBuilder rfsTradeRequestBuilder;

        #region IDealingViewBase Members

        public void InitializePostLogin(Control OwnerWindow)
        {
            this.ownerWindow = OwnerWindow as FXIPanel;

            // Children receive the owner first, before this control subscribes to their events.
            foreach (RFSSwapTradeView RFSSwapViewObj in swapTradeViews)
            {
                RFSSwapViewObj.InitializePostLogin(OwnerWindow);
            }
            // Removing the handlers before adding them in the finally block means repeated
            // InitializePostLogin calls still leave one subscription per handler. Removing a
            // handler that was never attached does nothing, and the finally block subscribes even
            // if a removal throws.
            try
            {
                foreach (RFSSwapTradeView RFSSwapViewObj in swapTradeViews)
                {
                    RFSSwapViewObj.RFSPriceRequested -= OnRFSPriceRequested;
                    RFSSwapViewObj.CancelRFSPriceClick -= OnCancelRFSPriceClick;
                    RFSSwapViewObj.RFSPriceAccepted -= OnRFSPriceAccepted;
                }

                RFSRequestManager.Instance.RFSRequestUpdated -= OnRFSRequestUpdated;
            }
            catch (Exception ex)
            {
            }
            finally
            {
                foreach (RFSSwapTradeView RFSSwapViewObj in swapTradeViews)
                {
                    RFSSwapViewObj.RFSPriceRequested += OnRFSPriceRequested;
                    RFSSwapViewObj.CancelRFSPriceClick += OnCancelRFSPriceClick;
                    RFSSwapViewObj.RFSPriceAccepted += OnRFSPriceAccepted;
                }
                RFSRequestManager.Instance.RFSRequestUpdated += OnRFSRequestUpdated;
            }
        }

        /// <summary>
        /// Returns the field itself, so callers see and can change the live list.
        /// </summary>
        public List<RFSSwapTradeView> SwapTradeViews
        {
            get { return swapTradeViews; }
        }

        public void UpdateOCXLayout(bool AnimationRequired)
        {
            foreach (RFSSwapTradeView RFSSwapViewObj in swapTradeViews)
            {
                RFSSwapViewObj.UpdateOCXLayout(AnimationRequired);
            }
        }

        public void ApplyTheme()
        {
            foreach (RFSSwapTradeView RFSSwapViewObj in swapTradeViews)
            {
                RFSSwapViewObj.ApplyTheme();
            }
        }

        public void ApplySettings()
        {
            foreach (RFSSwapTradeView RFSSwapViewObj in swapTradeViews)
            {
                RFSSwapViewObj.ApplySettings();
            }
        }

        public void HandleNumberFormattingChange()
        {
            foreach (RFSSwapTradeView RFSSwapViewObj in swapTradeViews)
            {
                RFSSwapViewObj.HandleNumberFormattingChange();
            }
        }

        public void HandlePreferredProviderChange()
        {
        }

        public void DisplayOrderSubmissionStatus(OrderUpdatedEventArgs OrderUpdatedEventArgsObj)
        {
        }

        public RFSSwapViewLayout GetLayoutDetails()
        {
            RFSSwapViewLayout layoutObj = new RFSSwapViewLayout();

            RFSSwapTradeViewLayout RFSTradeViewLayoutObj;

            // Each child supplies its own layout, then its position in the parent Grid is stamped
            // onto it from the attached Column and Row properties.
            foreach (RFSSwapTradeView RFSSwapViewObj in swapTradeViews)
            {
                RFSTradeViewLayoutObj = RFSSwapViewObj.GetLayoutDetails();

                RFSTradeViewLayoutObj.ColumnIndex = Grid.GetColumn(RFSSwapViewObj);
                RFSTradeViewLayoutObj.RowIndex = Grid.GetRow(RFSSwapViewObj);

                layoutObj.RFSSwapTradeViewList.Add(RFSTradeViewLayoutObj);
            }
            return layoutObj;
        }

        public void CreateDefaultLayout()
        {
        }

        public void RestoreLayout(RFSSwapViewLayout LayoutObj)
        {
            // A null layout becomes an empty one, so every child falls back to a fresh default
            // layout from GetRFSSwapTradeViewLayout.
            RFSSwapViewLayout _layoutObj = LayoutObj ?? new RFSSwapViewLayout();

            int ColumnNumber;
            RFSSwapTradeViewLayout RFSSwapTradeViewLayoutObj;

            foreach (RFSSwapTradeView RFSSwapViewObj in swapTradeViews)
            {
                ColumnNumber = Grid.GetColumn(RFSSwapViewObj);
                // Saved layouts are matched to children by grid column only; the saved RowIndex is
                // not consulted here.
                RFSSwapTradeViewLayoutObj = GetRFSSwapTradeViewLayout(_layoutObj, ColumnNumber);
                RFSSwapViewObj.RestoreLayout(RFSSwapTradeViewLayoutObj);
            }
        }

        public void ClearPrices()
        {
            foreach (RFSSwapTradeView RFSSwapViewObj in swapTradeViews)
            {
                RFSSwapViewObj.ClearPrices();
            }
        }

        /// <summary>
        /// The price request, cancel and accept handlers are detached here, together with the
        /// request manager subscription.
        /// </summary>
        public void ReleaseResources()
        {
            RFSRequestManager.Instance.RFSRequestUpdated -= OnRFSRequestUpdated;

            foreach (RFSSwapTradeView RFSSwapViewObj in swapTradeViews)
            {
                RFSSwapViewObj.RFSPriceRequested -= OnRFSPriceRequested;
                RFSSwapViewObj.CancelRFSPriceClick -= OnCancelRFSPriceClick;
                RFSSwapViewObj.RFSPriceAccepted -= OnRFSPriceAccepted;

                // Each child releases its own resources after this control has detached from its
                // events.
                RFSSwapViewObj.ReleaseResources();
            }
        }

        public FXIViews FXIView
        {
            get { return FXIViews.RFSSwapView; }
        }

        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
            foreach (RFSSwapTradeView RFSSwapViewObj in swapTradeViews)
            {
                RFSSwapViewObj.UpdateTradingState(DisabledCcyPairs);
            }
        }

        public void SetFocus()
        {
        }

        public void EnablAdvancedTrading(bool Enable)
        {
        }

        #endregion

        #region Event handlers

        void OnRFSRequestUpdated(object sender, FXII.Common.RFS.RFSRequestUpdateEventArgs e)
        {
            // The manager can raise this event off the UI thread. BeginInvoke re-runs the handler
            // asynchronously on the dispatcher thread, and the return stops the current call from
            // touching the views off-thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<object, FXII.Common.RFS.RFSRequestUpdateEventArgs>(OnRFSRequestUpdated), sender, e);
                return;
            }
            foreach (RFSSwapTradeView RFSTradeViewObj in swapTradeViews)
            {
                // Only the first view whose ViewId matches is updated, then the loop breaks.
                if (e.ViewId == RFSTradeViewObj.ViewId)
                {
                    RFSTradeViewObj.SetRFSViewState(e.RFSRequestObj);

                    // Finished, Rejected and Failed are treated as terminal and forwarded to
                    // listeners; other states stop at the view.
                    if (e.RFSRequestObj.RequestState == RFSRequestStates.Finished || e.RFSRequestObj.RequestState == RFSRequestStates.Rejected
                        || e.RFSRequestObj.RequestState == RFSRequestStates.Failed)
                    {
                        if (RFSRequestUpdated != null)
                            RFSRequestUpdated(sender, e);
                    }
                    break;
                }
            }
        }

        void OnCancelRFSPriceClick(object sender, string ViewId)
        {
            FXII.Common.RFS.RFSRequestManager.Instance.CancelRFSPrice(ViewId);
        }

        void OnRFSPriceRequested(object sender, RFSPriceRequestEventArgs e)
        {
            // A missing request object is ignored rather than sent to the manager.
            if (e is null || e.RFSPriceRequestObj is null) return;
            FXII.Common.RFS.RFSRequestManager.Instance.SendRFSPriceRequest(e.RFSPriceRequestObj);
        }

        void OnRFSPriceAccepted(object sender, RFSPriceControlClickEventArgs e)
        {
            try
            {
                // Missing sender, arguments or price control end the accept silently.
                if (sender is null || e is null || e.FXPriceControlBase is null) return;

                // Trading is blocked while an active-order query runs; the helper shows the
                // message itself.
                if (ActiveOrderQueryInProgress()) return;

                RFSSwapTradeView RFSSwapViewObj = sender as RFSSwapTradeView;

                // The stored request for this view supplies the context the builder combines with
                // the clicked price.
                RFSRequest RFSRequestObj = RFSRequestDetails.GetRFSRequestByViewId(RFSSwapViewObj.ViewId);
                RFSTradeRequest RFSTradeRequestObj = rfsTradeRequestBuilder.GetTradeRequest(e, RFSRequestObj);

                // A null request or an empty quote id means there is no quote to trade on, so the
                // accept is logged and dropped. For example, the builder returns null when the
                // spot rate shows "--".
                if (RFSTradeRequestObj is null || String.IsNullOrEmpty(RFSTradeRequestObj.RFSQuoteId))
                {
                    MessageLogger.Instance.LogMessage("RFS: Error occured while creating RFS Trade Request object. RFS trade request not submitted.");
                    return;
                }

                if (this.RFSTradeRequested != null)
                {
                    this.RFSTradeRequested(this, new RFSTradeRequestEventArgs() { RFSTradeRequestObj = RFSTradeRequestObj });
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception in PrineLia.UI.RFSSwapView.OnRFSPriceAccepted", ex);
            }
        }

        #endregion Event handlers 

        #region Other methods

        /// <summary>
        /// Returns the first non-null entry whose ColumnIndex equals the given column, or a new
        /// default layout if none match. With saved entries for columns 0 and 1, a view in column 1
        /// gets the second entry and a view in column 2 gets a fresh layout.
        /// </summary>
        RFSSwapTradeViewLayout GetRFSSwapTradeViewLayout(RFSSwapViewLayout LayoutObj, int ColumnIndex)
        {
            RFSSwapTradeViewLayout RFSSwapTradeViewLayoutObj = null;
            foreach (RFSSwapTradeViewLayout LayoutDetailsObj in LayoutObj.RFSSwapTradeViewList)
            {
                if (LayoutDetailsObj != null && LayoutDetailsObj.ColumnIndex == ColumnIndex)
                {
                    RFSSwapTradeViewLayoutObj = LayoutDetailsObj;
                    break;
                }
            }
            if (RFSSwapTradeViewLayoutObj is null)
            {
                RFSSwapTradeViewLayoutObj = new RFSSwapTradeViewLayout();
            }

            return RFSSwapTradeViewLayoutObj;
        }

        void Initialize()
        {
            #region RFSTradeRequestBuilder

            rfsTradeRequestBuilder = new RFSSwapTradeRequestBuilder();

            #endregion

            // The list holds exactly one view, the one declared in XAML.
            swapTradeViews.Add(rfsSwapView1);
        }

        /// <summary>
        /// Reads the global flag; when it is set, it shows the localized notice through the owner
        /// window and returns true so the caller aborts.
        /// </summary>
        bool ActiveOrderQueryInProgress()
        {
            if (AppData.ActiveOrderQueryIsInProgress)
            {
                ownerWindow.DisplayMessage(MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ACTIVE_ORDER_RETRIEVING_RFS"), MesssageDisplayTypes.Information);
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Specializes the generic builder for swaps by fixing the trade channel and taking the
        /// NPFT and SFT flags from the click arguments.
        /// </summary>
        private class RFSSwapTradeRequestBuilder : RFSGenericTradeRequestBuilder
        {
            FXRFSPriceControlBase rfsPriceControl;
            /// <summary>
            /// Kept from the latest GetTradeRequest call so the overrides, called during
            /// base.GetTradeRequest, can read them; the values remain until the next call.
            /// </summary>
            RFSPriceControlClickEventArgs rfsPriceControlClickEventArgs;

            public RFSTradeRequest GetTradeRequest(RFSPriceControlClickEventArgs RFSPriceControlEventArgsObj, RFSRequest RFSRequestObj)
            {
                if (RFSRequestObj is null || RFSPriceControlEventArgsObj is null || RFSPriceControlEventArgsObj.FXPriceControlBase is null) return null;

                rfsPriceControlClickEventArgs = RFSPriceControlEventArgsObj;

                rfsPriceControl = RFSPriceControlEventArgsObj.FXPriceControlBase as FXRFSPriceControlBase;

                // A spot rate of "--" counts as no usable price, so no request is built.
                if (rfsPriceControl.SpotRate == "--")
                    return null;

                // The base builder builds the request from the price control and the RFS request,
                // calling the overrides below for the channel and flags.
                return base.GetTradeRequest(RFSPriceControlEventArgsObj.FXPriceControlBase, RFSRequestObj);
            }

            #region Overriden methods

            protected override string GetTradeChannel()
            {
                return "OCX/DT/RFS/SWAP";
            }

            protected override bool? GetNPFT()
            {
                // Comes from the click arguments stored at the start of GetTradeRequest, so it
                // reflects the most recent accept.
                return rfsPriceControlClickEventArgs.NPFT;
            }

            protected override bool? GetSFT()
            {
                return rfsPriceControlClickEventArgs.SFT;
            }

            #endregion
        }
    }
}

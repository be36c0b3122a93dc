/*
 * Coordinates the dealing views on one dealing page. After login it creates the market book
 * subscriber, registers the page's default trading window container and order entry view, and
 * hooks each view's events to handlers in this class. Theme, settings, number formatting,
 * provider, price clearing and trading-state changes are then fanned out to every registered view.
 * Order requests raised by views must pass the user's trading switch and an expiry check before
 * they reach the order book manager, and order book responses are passed back to every view.
 * Layout, including panel links keyed by trading window id, is read and restored here.
 * InitializePostLogin must run before any view event fires, because the handlers use the
 * subscriber it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

using PrineLia.UI;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RefData;
using BrameVan.Common.Subscriptions;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;
using GlobalData = BrameVan.Portable.GlobalData;
using BrameVan;

namespace PrineLia
{
    public class DealingViewsController
    {
        /// <summary>
        /// Page that owns the views. It supplies the order book manager, the default container, the
        /// order entry view and the dispatcher used for UI updates.
        /// </summary>
        private DealingPageControl dealingWindow;

        public IMarketBookSubscriptionManager ESPMarketBookSubscriber
        {
            get { return espMarketBookSubscriber; }
        }

        /// <summary>
        /// Stays null until InitializePostLogin runs. OnDealingViewConfigUpdated and
        /// ReleaseResources use it without a null check.
        /// </summary>
        private IMarketBookSubscriptionManager espMarketBookSubscriber;

        /// <summary>
        /// Registered views, in the order they were added. GetLayoutDetails relies on this order:
        /// the first trading window container found becomes the main container layout, and later
        /// ones become tabs.
        /// </summary>
        private List<IDealingViewBase> dealingViewsCollection = new List<IDealingViewBase>();
        private OrderBookManagerController orderBookManager;

        /// <summary>
        /// Bound to ClearPrices in the constructor.
        /// </summary>
        UpdateUIEventHandler ClearPricesEventHandler;

        /// <summary>
        /// The order book manager is read from the page here, once, so the page must already hold
        /// it when the controller is built.
        /// </summary>
        public DealingViewsController(DealingPageControl DealingPageControlObj)
        {
            dealingWindow = DealingPageControlObj;
            orderBookManager = dealingWindow.OrderBookManagerObj;
            ClearPricesEventHandler = new UpdateUIEventHandler(ClearPrices);
        }

        public void InitializePostLogin()
        {
            // The subscriber is created and handed to TOBSubscriptionHelper before the product
            // check, so a SingleFXPro session also gets one.
            espMarketBookSubscriber = new ESPMarketBookSubscriptionManager(BrameVan.Portable.GlobalData.AppData.OptionsObj as Options);
            TOBSubscriptionHelper.Initialize(espMarketBookSubscriber);

            // For SingleFXPro, no views are registered and no order book handlers are attached.
            // Every broadcast method below then loops over an empty collection.
            if (BrameVan.Portable.GlobalData.ApplicationInfo.ProductCode == ProductCodes.SingleFXPro)
            {
                return;
            }

            // The default container is added first. In GetLayoutDetails it is therefore the main
            // container layout, unless another container is placed ahead of it.
            dealingViewsCollection.Add(dealingWindow.DefaultFXTradingWindowContainer);
            dealingViewsCollection.Add(dealingWindow.orderEntryView);

            foreach (IDealingViewBase TradingWindow in dealingViewsCollection)
            {
                // Events are wired before the view's own InitializePostLogin runs, so events the
                // view raises during its initialisation already reach this controller.
                Initialize(TradingWindow);
                TradingWindow.InitializePostLogin(dealingWindow);
            }

            MessageLogger.Instance.LogMessage("Making subscriptions for maket prices...");

            // Handlers are removed and then added again in the finally block. This leaves exactly
            // one subscription even if this method runs more than once. Removing a handler that
            // was never attached does nothing.
            try
            {
                OrderBook.ESPOrderBookInstance.OrderSubmitted -= OnOrderSubmitted;
                OrderBook.ESPOrderBookInstance.OrderSubmissionFailed -= OnOrderSubmissionFailed;
            }
            finally
            {
                OrderBook.ESPOrderBookInstance.OrderSubmitted += OnOrderSubmitted;
                OrderBook.ESPOrderBookInstance.OrderSubmissionFailed += OnOrderSubmissionFailed;
            }
        }

        /// <summary>
        /// A null container is ignored. A new container is appended to the collection, so in saved
        /// layouts it appears as a tab entry after the first container.
        /// </summary>
        public void AddTradingWindow(FXTradingWindowContainer TradingWindowContainer, Boolean UseDefaultLayout)
        {
            if (TradingWindowContainer == null)
            {
                return;
            }

            dealingViewsCollection.Add(TradingWindowContainer);
            Initialize(TradingWindowContainer);
            TradingWindowContainer.InitializePostLogin(dealingWindow);

            if (UseDefaultLayout)
            {
                TradingWindowContainer.CreateDefaultLayout();
            }
        }

        /// <summary>
        /// Only views whose FXIView reports a trading window are considered. Among those, only
        /// actual FXTradingWindowContainer instances receive the flag.
        /// </summary>
        public void EnablAdvancedTrading(Boolean Enable)
        {
            FXTradingWindowContainer fXTradingWindowContainer = null;

            foreach (IDealingViewBase IDealingView in dealingViewsCollection)
            {
                if (IDealingView.FXIView != FXIViews.FXTradingWindow)
                {
                    continue;
                }

                fXTradingWindowContainer = IDealingView as FXTradingWindowContainer;

                if (fXTradingWindowContainer != null)
                {
                    fXTradingWindowContainer.EnablAdvancedTrading(Enable);
                }
            }
        }

        /// <summary>
        /// Forwards the animation flag to each registered view whose FXIView reports a trading
        /// window.
        /// </summary>
        public void UpdateOCXLayout(Boolean AnimationRequired)
        {
            FXTradingWindowContainer fXTradingWindowContainer = null;

            foreach (IDealingViewBase IDealingView in dealingViewsCollection)
            {
                if (IDealingView.FXIView != FXIViews.FXTradingWindow)
                {
                    continue;
                }

                fXTradingWindowContainer = IDealingView as FXTradingWindowContainer;
                fXTradingWindowContainer.UpdateOCXLayout(AnimationRequired);
            }
        }

        public void RestoreLayout()
        {
            // The selected pair is captured before anything is restored and written back at the
            // end. Whatever the view restores do to this option is therefore undone.
            String SelectedCcyPair = (BrameVan.Portable.GlobalData.AppData.OptionsObj as Options).FXIOptionsObj.SelectedCcyPair;

            // Linking stays suspended while the views restore. It is resumed before the saved
            // links are rebuilt.
            PanelLinkHelper.SuspendLinking();

            foreach (IDealingViewBase IDealingView in dealingViewsCollection)
            {
                // Each view restores inside its own try block, so a failure in one view is logged
                // and the remaining views still restore.
                try
                {
                    if (IDealingView.FXIView == FXIViews.OrderEntry)
                    {
                        (IDealingView as OrderEntryView).RestoreLayout();
                    }
                    else if (IDealingView.FXIView == FXIViews.FXTradingWindow)
                    {
                        (IDealingView as FXTradingWindowContainer).RestoreLayout();
                    }
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.Error, "Exception occured DealingViewsController.RestoreLayout. View: " + IDealingView.FXIView, ex);
                }
            }

            PanelLinkHelper.ResumeLinking();
            // Runs after every view has restored, so the container ids it collects come from the
            // restored views.
            RestorePanelLinks();

            (BrameVan.Portable.GlobalData.AppData.OptionsObj as Options).FXIOptionsObj.SelectedCcyPair = SelectedCcyPair;
        }

        /// <summary>
        /// Containers listed by the page are themed first, then every registered view. A container
        /// that appears in both lists receives ApplyTheme twice.
        /// </summary>
        public void ApplyTheme()
        {
            foreach (FXTradingWindowContainer TradingWindowContainer in dealingWindow.TradingWindowContainerCollection)
            {
                TradingWindowContainer.ApplyTheme();
            }

            foreach (IDealingViewBase IDealingView in dealingViewsCollection)
            {
                if (IDealingView != null)
                {
                    IDealingView.ApplyTheme();
                }
            }
        }

        public void ApplySettings()
        {
            foreach (IDealingViewBase IDealingView in dealingViewsCollection)
            {
                if (IDealingView != null)
                {
                    IDealingView.ApplySettings();
                }
            }
        }

        public void HandleNumberFormattingChange()
        {
            foreach (IDealingViewBase IDealingView in dealingViewsCollection)
            {
                if (IDealingView != null)
                {
                    IDealingView.HandleNumberFormattingChange();
                }
            }
        }

        public void HandlePreferredProviderChange()
        {
            foreach (IDealingViewBase IDealingView in dealingViewsCollection)
            {
                if (IDealingView != null)
                {
                    IDealingView.HandlePreferredProviderChange();
                }
            }
        }

        /// <summary>
        /// Only order entry views and trading window containers have tear-off state. Views of any
        /// other kind, and views whose cast fails, are skipped.
        /// </summary>
        public void RestoreTearOffState()
        {
            foreach (IDealingViewBase IDealingView in dealingViewsCollection)
            {
                if (IDealingView != null)
                {
                    if (IDealingView.FXIView == FXIViews.OrderEntry)
                    {
                        OrderEntryView OrderEntryViewObj = IDealingView as OrderEntryView;

                        if (OrderEntryViewObj != null)
                        {
                            OrderEntryViewObj.RestoreTearOffState();
                        }
                    }
                    else if (IDealingView.FXIView == FXIViews.FXTradingWindow)
                    {
                        FXTradingWindowContainer TradingWindowContainerObj = IDealingView as FXTradingWindowContainer;

                        if (TradingWindowContainerObj != null)
                        {
                            TradingWindowContainerObj.RestoreTearOffState();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a layout snapshot from the registered views. Example: containers A, B and C
        /// registered in that order. A becomes FXTradingWindowContainerLayoutObj and the tab
        /// collection is emptied. B and C are then appended as tabs. If more than one order entry
        /// view is registered, the last one's layout wins.
        /// </summary>
        public DealingViewsLayout GetLayoutDetails()
        {
            DealingViewsLayout Layout = new DealingViewsLayout();

            List<String> TradingWindowIdCollection = new List<string>();
            Boolean FirstInstanceRead = true;

            foreach (IDealingViewBase IDealingView in dealingViewsCollection)
            {
                if (IDealingView != null)
                {
                    if (IDealingView.FXIView == FXIViews.OrderEntry)
                    {
                        Layout.OrderEntryLayoutObj = (IDealingView as OrderEntryView).GetLayoutDetails();
                    }
                    else if (IDealingView.FXIView == FXIViews.FXTradingWindow)
                    {
                        FXTradingWindowContainer TradingWindowContainer = IDealingView as FXTradingWindowContainer;

                        FXTradingWindowContainerLayout TradingWindowContainerLayout = TradingWindowContainer.GetLayoutDetails();
                        // Each container layout is stamped with its container's Id, so the tab
                        // entry can later be matched to window-specific panel links.
                        TradingWindowContainerLayout.Id = TradingWindowContainer.Id;

                        // These ids filter the window-specific panel links further down. Empty ids
                        // and repeated ids are not added.
                        if (!String.IsNullOrEmpty(TradingWindowContainer.Id) && !TradingWindowIdCollection.Contains(TradingWindowContainer.Id))
                        {
                            TradingWindowIdCollection.Add(TradingWindowContainer.Id);
                        }

                        // A tab name is written only when tabbed trading windows are permitted,
                        // the container's parent is a TabItem, and that tab's header is a string.
                        // Otherwise Name keeps whatever GetLayoutDetails set.
                        if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowTabbedTradingWindows)
                        {
                            TabItem ParentTabbedWindowItem = TradingWindowContainer.Parent as TabItem;

                            if (ParentTabbedWindowItem != null)
                            {
                                TradingWindowContainerLayout.Name = ParentTabbedWindowItem.Header as String;
                            }
                        }

                        if (FirstInstanceRead)
                        {
                            Layout.FXTradingWindowContainerLayoutObj = TradingWindowContainerLayout;
                            Layout.FXTradingWindowContainerTabCollection.Clear();
                            FirstInstanceRead = false;
                        }
                        else
                        {
                            Layout.FXTradingWindowContainerTabCollection.Add(TradingWindowContainerLayout);
                        }
                    }
                }
            }

            // Page-wide links come first: one entry for each distinct PanelLinks value whose
            // linked pair is non-empty. An empty string is passed as the default pair. Distinct
            // drops repeated values that Enum.GetValues returns for aliased enum names.
            Layout.DealingPanelLinks.Clear();

            foreach (PanelLinks PanelLinkType in Enum.GetValues(typeof(PanelLinks)).Cast<PanelLinks>().Distinct())
            {
                String CurrencyPair = PanelLinkHelper.GetPanelLinkCcyPair(PanelLinkType, "");

                if (!String.IsNullOrEmpty(CurrencyPair))
                {
                    Layout.DealingPanelLinks.Add(new PanelLinkDetails() { Ccypair = CurrencyPair, PanelLink = PanelLinkType });
                }
            }

            String[] TradingWindowIdPanelLinks;
            String Id;
            PanelLinks PanelLink;
            String Ccypair;

            // Keys have the form "id|link". For example, "W1|X", where X is the name of a
            // PanelLinks member, gives Id "W1" and link X. The entry is kept only if W1 is the Id
            // of a registered container, the link is not None, and the stored pair is non-empty. A
            // key without '|' splits into one part and is skipped.
            foreach (String Key in PanelLinkHelper.TradingWindowPanelLinkDictionary.Keys)
            {
                if (String.IsNullOrEmpty(Key))
                {
                    continue;
                }

                TradingWindowIdPanelLinks = Key.Split('|');

                if (TradingWindowIdPanelLinks == null || TradingWindowIdPanelLinks.Length < 2)
                {
                    continue;
                }

                Id = TradingWindowIdPanelLinks[0];
                PanelLink = PanelLinks.None;

                // Enum.TryParse accepts member names and numeric strings. Anything else skips the
                // key.
                if (!Enum.TryParse(TradingWindowIdPanelLinks[1], out PanelLink))
                {
                    continue;
                }

                Ccypair = PanelLinkHelper.TradingWindowPanelLinkDictionary[Key];

                if (TradingWindowIdCollection.Contains(Id) && PanelLink != PanelLinks.None && !String.IsNullOrEmpty(Ccypair))
                {
                    Layout.DealingPanelLinks.Add(new PanelLinkDetails() { Ccypair = Ccypair, PanelLink = PanelLink, TradingWindowId = Id });
                }
            }

            return Layout;
        }

        /// <summary>
        /// Broadcast to every registered view. Null entries are skipped.
        /// </summary>
        public void ClearPrices()
        {
            foreach (IDealingViewBase IDealingView in dealingViewsCollection)
            {
                if (IDealingView != null)
                {
                    IDealingView.ClearPrices();
                }
            }
        }

        /// <summary>
        /// Gathers the child windows of every trading window inside the container. Each child is
        /// detached from this controller's handlers and released, and then the container is dropped
        /// from the registered views. A null container does nothing.
        /// </summary>
        internal void ReleaseResources(FXTradingWindowContainer TradingWindowContainer)
        {
            if (TradingWindowContainer == null)
            {
                return;
            }

            List<IDealingViewBase> LocalDealingViewCollection = new List<IDealingViewBase>();

            List<FXTradingWindow> FXTradingWindowCollection = TradingWindowContainer.GetTradingWindows();

            foreach (FXTradingWindow FXTradingWindowObj in FXTradingWindowCollection)
            {
                LocalDealingViewCollection.AddRange(FXTradingWindowObj.GetTradingChildWindows());
            }

            foreach (IDealingViewBase LocalDealingViewObj in LocalDealingViewCollection)
            {
                // Detaching is wrapped in an empty catch, so a failure while unsubscribing never
                // prevents ReleaseResources on the child.
                try
                {
                    LocalDealingViewObj.DealingViewConfigUpdated -= OnDealingViewConfigUpdated;
                    LocalDealingViewObj.OrderSubmissionRequested -= OnOrderSubmissionRequested;
                    LocalDealingViewObj.OrderBatchSubmissionRequested -= OnOrderBatchSubmissionRequested;
                }
                catch
                {
                }

                LocalDealingViewObj.ReleaseResources();
            }

            if (dealingViewsCollection.Contains(TradingWindowContainer))
            {
                dealingViewsCollection.Remove(TradingWindowContainer);
            }
        }

        public void ReleaseResources()
        {
            // Order book handlers are detached before the views are released, so no submission
            // response arrives at a view that is being torn down.
            OrderBook.ESPOrderBookInstance.OrderSubmitted -= OnOrderSubmitted;
            OrderBook.ESPOrderBookInstance.OrderSubmissionFailed -= OnOrderSubmissionFailed;

            foreach (IDealingViewBase DealingViewObj in dealingViewsCollection)
            {
                if (DealingViewObj == null)
                {
                    continue;
                }

                try
                {
                    DealingViewObj.DealingViewConfigUpdated -= OnDealingViewConfigUpdated;
                    DealingViewObj.OrderSubmissionRequested -= OnOrderSubmissionRequested;
                    DealingViewObj.OrderBatchSubmissionRequested -= OnOrderBatchSubmissionRequested;
                }
                catch
                {
                }

                DealingViewObj.ReleaseResources();
                espMarketBookSubscriber.ReleaseResources();
            }
        }

        /// <summary>
        /// Uses the same remove-then-add pattern as InitializePostLogin. The RapidHitProtector
        /// handler is shared by every view. Because it is removed before it is added, it stays
        /// attached only once however many views pass through here.
        /// </summary>
        private void Initialize(IDealingViewBase TradingWindow)
        {
            try
            {
                RapidHitProtector.Instance.TradingCcyPairUpdated -= OnTradingCcyPairUpdated;
                TradingWindow.DealingViewConfigUpdated -= OnDealingViewConfigUpdated;
                TradingWindow.OrderSubmissionRequested -= OnOrderSubmissionRequested;
                TradingWindow.OrderBatchSubmissionRequested -= OnOrderBatchSubmissionRequested;
            }
            finally
            {
                RapidHitProtector.Instance.TradingCcyPairUpdated += OnTradingCcyPairUpdated;
                TradingWindow.DealingViewConfigUpdated += OnDealingViewConfigUpdated;
                TradingWindow.OrderSubmissionRequested += OnOrderSubmissionRequested;
                TradingWindow.OrderBatchSubmissionRequested += OnOrderBatchSubmissionRequested;
            }
        }

        /// <summary>
        /// Delegate type that lets UpdateTradingState be posted to the page's dispatcher with the
        /// disabled pair list as its argument.
        /// </summary>
        private delegate void TradingStateUpdater(List<String> DisabledCcyPairs);

        /// <summary>
        /// Reassigned on every trading pair event before it is handed to BeginInvoke.
        /// </summary>
        TradingStateUpdater tradingStateUpdater;

        /// <summary>
        /// Runs on the page's dispatcher. Each view is updated inside its own try block, so one
        /// failing view is logged and the rest still receive the disabled pairs.
        /// </summary>
        private void UpdateTradingState(List<String> DisabledCcyPairs)
        {
            foreach (IDealingViewBase IDealingView in dealingViewsCollection)
            {
                if (IDealingView != null)
                {
                    try
                    {
                        IDealingView.UpdateTradingState(DisabledCcyPairs);
                    }
                    catch (Exception ex)
                    {
                        MessageLogger.Instance.LogException(MessageLogTypes.Error, "Exception at DealingViewsController.UpdateTradingState", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Rejects a null request, and rejects a DateTime expiry that has neither an ExpiryTime nor
        /// an EndTime. Example: TimeInForce DateTime, ExpiryTime 0 and empty EndTime gives a
        /// warning and false. The same request with an EndTime set returns true. Every other
        /// time-in-force passes.
        /// </summary>
        private Boolean ValidateOrderRequest(OrderRequest OrderRequestObj)
        {
            if (OrderRequestObj == null)
            {
                return false;
            }
            else if (OrderRequestObj.TimeInForce == OrderExpiryTypes.DateTime && OrderRequestObj.ExpiryTime == 0.00M && String.IsNullOrEmpty(OrderRequestObj.EndTime))
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.Warning, "Error: Expiry Time is zero.  Order Submission Ignored for " + OrderRequestObj.ClientOrderId + "|" + OrderRequestObj.CcyPair + "|" + OrderRequestObj.OrderAmount.ConvertToString() + "|" + OrderRequestObj.DealtCcy);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires the event, a ViewId and an order. It does not filter on ViewId itself: the
        /// status goes to every registered non-null view.
        /// </summary>
        private void HandleOrderSubmissionResponse(OrderUpdatedEventArgs e)
        {
            if (e == null || String.IsNullOrEmpty(e.ViewId) || e.OrderObj == null)
            {
                return;
            }

            foreach (IDealingViewBase IDealingView in dealingViewsCollection)
            {
                if (IDealingView != null)
                {
                    IDealingView.DisplayOrderSubmissionStatus(e);
                }
            }
        }

        /// <summary>
        /// Views are updated asynchronously on the UI thread through BeginInvoke, while the order
        /// book is told on the raising thread straight away. The order book can therefore act on
        /// the new disabled pairs before the views show them.
        /// </summary>
        private void OnTradingCcyPairUpdated(object sender, TradingCcyPairEventArgs e)
        {
            tradingStateUpdater = UpdateTradingState;
            dealingWindow.Dispatcher.BeginInvoke(tradingStateUpdater, e.DisabledCcyPairs);

            OrderBook.ESPOrderBookInstance.HandleTradingCcyPairUpdated(e.DisabledCcyPairs);
        }

        /// <summary>
        /// Turns the view's changed configuration into subscription request data and passes it to
        /// the market book subscriber.
        /// </summary>
        private void OnDealingViewConfigUpdated(object sender, DealingViewConfigUpdateEventArgs e)
        {
            espMarketBookSubscriber.Update(MainWindowHelper.CreateSubscriptionRequestData(e.DealingViewConfigUpdateList));
        }

        /// <summary>
        /// Requests are dropped when the user has switched trading off. A request that fails
        /// validation is dropped with only the validation's own log entry.
        /// </summary>
        private void OnOrderSubmissionRequested(object sender, OrderSubmitRequestEventArgs e)
        {
            Options OptionsObj = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

            if (OptionsObj.FXIOptionsObj.IsTradingEnabledByUser == false)
            {
                MessageLogger.Instance.LogMessage("Ignoring Order Submission, User Disabled Trading.");
                return;
            }

            Boolean IsValid = ValidateOrderRequest(e.OrderRequestObj);

            if (IsValid == true)
            {
                orderBookManager.SubmitOrder(e.OrderRequestObj);
            }
        }

        /// <summary>
        /// Successful and failed submissions take the same path, and each view shows the status.
        /// </summary>
        private void OnOrderSubmitted(object sender, OrderUpdatedEventArgs e)
        {
            HandleOrderSubmissionResponse(e);
        }

        private void OnOrderSubmissionFailed(object sender, OrderUpdatedEventArgs e)
        {
            HandleOrderSubmissionResponse(e);
        }

        /// <summary>
        /// Validation is all or nothing. One invalid request drops the whole batch, and nothing is
        /// submitted. As with single orders, batches are ignored when the user has switched trading off.
        /// </summary>
        private void OnOrderBatchSubmissionRequested(object sender, OrderBatchSubmitRequestEventArgs e)
        {
            Options OptionsObj = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

            if (OptionsObj.FXIOptionsObj.IsTradingEnabledByUser == false)
            {
                MessageLogger.Instance.LogMessage("Ignoring Order Batch Submission, User Disabled Trading.");
                return;
            }

            // Example: three requests where the second is invalid. The loop returns at the second,
            // and neither the first nor the third is submitted. An empty batch passes the loop and
            // is handed to SubmitOrderBatch as it is.
            foreach (OrderRequest OrderRequestObj in e.OrderRequests)
            {
                Boolean IsValid = ValidateOrderRequest(OrderRequestObj);

                if (IsValid == false)
                {
                    return;
                }
            }

            orderBookManager.SubmitOrderBatch(e.OrderRequests);
        }

        /// <summary>
        /// Parameterless UI callback type. ClearPricesEventHandler is of this type.
        /// </summary>
        public delegate void UpdateUIEventHandler();

        /// <summary>
        /// Rebuilds panel links from the saved layout. A saved pair that is no longer in
        /// CurrencyPairList is replaced by the list's first entry. A saved window id is kept only
        /// if it matches a registered container; otherwise the link is passed with an empty id.
        /// Entries that are null, link to None or have no pair are skipped.
        /// </summary>
        private void RestorePanelLinks()
        {
            Options OptionsObj = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

            if (OptionsObj == null)
            {
                return;
            }

            List<String> TradingWindowIdCollection = new List<string>();

            foreach (IDealingViewBase IDealingView in dealingViewsCollection)
            {
                if (IDealingView.FXIView == FXIViews.FXTradingWindow)
                {
                    FXTradingWindowContainer TradingWindowContainerObj = IDealingView as FXTradingWindowContainer;

                    if (TradingWindowContainerObj != null && !String.IsNullOrEmpty(TradingWindowContainerObj.Id) && !TradingWindowIdCollection.Contains(TradingWindowContainerObj.Id))
                    {
                        TradingWindowIdCollection.Add(TradingWindowContainerObj.Id);
                    }
                }
            }

            List<PanelLinkDetails> PanelLinkCollection = BrameVan.Portable.GlobalData.AppData.Layout.DealingViews.DealingPanelLinks;

            // Existing links are cleared first, so only links from the saved layout are applied.
            PanelLinkHelper.Clear();

            foreach (PanelLinkDetails PanelLinkDetailsObj in PanelLinkCollection)
            {
                if (PanelLinkDetailsObj == null || PanelLinkDetailsObj.PanelLink == PanelLinks.None || String.IsNullOrEmpty(PanelLinkDetailsObj.Ccypair))
                {
                    continue;
                }

                String Ccypair = PanelLinkDetailsObj.Ccypair;

                if (!OptionsObj.FXIOptionsObj.CurrencyPairList.Contains(Ccypair))
                {
                    Ccypair = OptionsObj.FXIOptionsObj.CurrencyPairList[0];
                }

                String TradingWindowId = String.Empty;

                if (!String.IsNullOrEmpty(PanelLinkDetailsObj.TradingWindowId) && TradingWindowIdCollection.Contains(PanelLinkDetailsObj.TradingWindowId))
                {
                    TradingWindowId = PanelLinkDetailsObj.TradingWindowId;
                }

                PanelLinkHelper.UpdateLink(PanelLinkDetailsObj.PanelLink, Ccypair, TradingWindowId);
            }
        }
    }
}

/*
 * Hosts a market-maker price ladder in a WPF user control and connects it to its owner panel.
 * Construction builds a MarketMakerPriceLadderViewController, adds its grid to mainGrid and relays
 * the controller's order and config events with this control as sender. InitializePostLogin must
 * come next: it stores the owner panel, hands the configured providers to the controller and
 * records the grid's view ids. Those ids filter DisplayOrderSubmissionStatus, which shows submit
 * success or failure on the owner panel, while order requests are held back during an active order
 * query. Calls from other threads are re-posted to the dispatcher.
 */
namespace PrineLia.UI
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Utils;
    using BrameVan.Common.OrderManagement;
    using BrameVan.Common.RefData;

    using Telerik.Windows.Controls;
    using BrameVan;

    /// <summary>
    /// Interaction logic for FXMarketMakerLadderView.UserControl.
    /// </summary>
    public partial class FXMarketMakerLadderView : UserControl
    {
        /// <summary>
        /// Two units on every side around the ladder grid, applied in Initialize.
        /// </summary>
        private Thickness CONTENT_CONTROL_MARGIN = new Thickness(2, 2, 2, 2);

        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;

        public event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequested;

        public event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated;

        public event EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequested;

        private MarketMakerPriceLadderViewController priceLadderViewController;
        private FXIPanel ownerWindow;
        /// <summary>
        /// View ids of the ladder grid, refilled on each InitializePostLogin; order updates
        /// carrying any other view id are ignored.
        /// </summary>
        private List<string> viewIds = new List<string>();
        /// <summary>
        /// Cached delegate to DisplayOrderSubmissionStatus, so calls made off the UI thread can be
        /// re-posted through the dispatcher.
        /// </summary>
        private OrderSubmissionStatusUIEventHandler showOrderSubmissionStatus;        

        public FXMarketMakerLadderView()
        {
            this.InitializeComponent();

            this.Initialize();
        }

        public void InitializePostLogin(Control OwnerWindow)
        {
            // OwnerWindow must be an FXIPanel: otherwise the as cast yields null and the next line
            // throws.
            this.ownerWindow = OwnerWindow as FXIPanel;
            this.ownerWindow.TransitionControlMargin = new Thickness(70, 0, 0, 0);

            List<string> subscriptionProviderList = this.GetProviderListForSubscription();
            this.priceLadderViewController.InitializePostLogin(subscriptionProviderList);

            // Clearing first makes a second login replace the ids instead of appending duplicates;
            // a null dictionary leaves the list empty, and every order update is then ignored.
            this.viewIds.Clear();
            Dictionary<int, string> viewIdsDict = this.priceLadderViewController.PriceGrid.GetViewIds();
            if (viewIdsDict != null)
            {
                this.viewIds.AddRange(viewIdsDict.Values);
            }
        }

        public void ApplyTheme()
        {
            this.priceLadderViewController.PriceGrid.ApplyTheme();
        }

        public void ApplySettings()
        {
            if (this.priceLadderViewController != null)
            {
                this.priceLadderViewController.ApplySettings();
            }
        }

        public void HandleNumberFormattingChange()
        {
            if (this.priceLadderViewController != null)
            {
                this.priceLadderViewController.HandleNumberFormattingChange();
            }
        }

        /// <summary>
        /// Displays Order Submission status through Messages shown on the Ticket.
        /// </summary>
        /// <param name="OrderUpdatedEventArgsObj">Order update holding the submitted order and the view it belongs to.</param>
        public void DisplayOrderSubmissionStatus(OrderUpdatedEventArgs OrderUpdatedEventArgsObj)
        {
            if (OrderUpdatedEventArgsObj == null
               || string.IsNullOrEmpty(OrderUpdatedEventArgsObj.ViewId)
               || OrderUpdatedEventArgsObj.OrderObj == null)
            {
                return;
            }

            if (!this.viewIds.Contains(OrderUpdatedEventArgsObj.ViewId))
            {
                return;
            }

            // When called from another thread, the same update is queued to the UI thread through
            // showOrderSubmissionStatus and this call returns; the queued call passes the checks
            // above again.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(this.showOrderSubmissionStatus, OrderUpdatedEventArgsObj);
                return;
            }

            try
            {
                string message = string.Empty;
                MesssageDisplayTypes messageType = MesssageDisplayTypes.Success;

                // Only OrderSubmitted and OrderSubmitFailed set text; any other trading event
                // leaves an empty message with type Success, which is still passed to
                // DisplayMessage.
                if (OrderUpdatedEventArgsObj.OrderObj.TradingEvent == TradingEvents.OrderSubmitted)
                {
                    message = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ESP_ORDER_SUBMIT_SUCCESS", OrderUpdatedEventArgsObj.OrderObj.OrderId);
                }
                else if (OrderUpdatedEventArgsObj.OrderObj.TradingEvent == TradingEvents.OrderSubmitFailed)
                {
                    message = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ESP_ORDER_SUBMIT_FAILED", OrderUpdatedEventArgsObj.OrderObj.OrderId);
                    messageType = MesssageDisplayTypes.Error;
                }

                this.ownerWindow.DisplayMessage(message, messageType);
            }
            catch (Exception Exc)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXBoardView.ShowOrderSubmissionResponse ", Exc);
            }
        }

        /// <summary>
        /// Keeps the grid's current dealt currency only when the pair is unchanged. If the grid
        /// shows EUR/USD and Ccypair is EUR/USD, the dealt currency stays; for USD/JPY it is
        /// cleared. The amount is always loaded empty.
        /// </summary>
        public void RestoreLayout(string Ccypair)
        {
            string ccyPair = this.priceLadderViewController.PriceGrid.CcyPairCombo.Text;
            string dealtCcy = this.priceLadderViewController.PriceGrid.DealtCcyButton.Content as string;
            if (ccyPair != Ccypair)
            {
                dealtCcy = string.Empty;
            }

            this.priceLadderViewController.PriceGrid.LoadData(Ccypair, dealtCcy, string.Empty);
        }

        public void ClearPrices()
        {
            try
            {
                // Off the UI thread the method queues itself on the dispatcher and returns, and
                // the queued call does the clearing.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(new Action(() => { this.ClearPrices(); }));
                    return;
                }

                if (this.priceLadderViewController != null && this.priceLadderViewController.PriceGrid != null)
                {
                    this.priceLadderViewController.PriceGrid.ClearPrices();
                }
            }
            catch (Exception Exc)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXMarketMakerLadderView.Clear() ", Exc);
            }
        }
        public void ReleaseResources()
        {
        }

        public void ChangeCcyPair(string CcyPair)
        {
            this.priceLadderViewController.ChangeCcyPair(CcyPair);
        }

        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
        }

        public void HandlePreferredProviderChange()
        {
        }
        /// <summary>
        /// Fixed identifier of this view kind.
        /// </summary>
        public FXIViews FXIView
        {
            get { return FXIViews.MarketMakerPriceLadderView; }
        }

        private void OnOrderSubmissionRequested(object sender, OrderSubmitRequestEventArgs e)
        {
            // While an active order query is in progress the request is dropped, and the user is
            // told through the owner panel.
            if (this.ActiveOrderQueryInProgress())
            {
                return;
            }

            if (this.OrderSubmissionRequested != null)
            {
                this.OrderSubmissionRequested(this, e);
            }
        }

        private void OnDealingViewConfigUpdatedInLadder(object sender, DealingViewConfigUpdateEventArgs e)
        {
            if (this.DealingViewConfigUpdated != null)
            {
                this.DealingViewConfigUpdated(this, e);
            }
        }

        private void Initialize()
        {
            // No view is passed, so the controller's ladderView stays null.
            this.priceLadderViewController = new MarketMakerPriceLadderViewController(null);
            // The ladder grid fills row 0, column 0 of mainGrid.
            System.Windows.Controls.Grid.SetRow(this.priceLadderViewController.PriceGrid, 0);
            System.Windows.Controls.Grid.SetColumn(this.priceLadderViewController.PriceGrid, 0);
            this.priceLadderViewController.PriceGrid.Margin = CONTENT_CONTROL_MARGIN;
            this.mainGrid.Children.Add(this.priceLadderViewController.PriceGrid);

            // Detaching and then attaching keeps one handler per event; exceptions from detaching
            // are swallowed, and the finally always attaches.
            try
            {
                this.priceLadderViewController.DealingViewConfigUpdated -= this.OnDealingViewConfigUpdatedInLadder;
                this.priceLadderViewController.OrderSubmissionRequested -= this.OnOrderSubmissionRequested;
            }
            catch (Exception) { }
            finally
            {
                this.priceLadderViewController.DealingViewConfigUpdated += this.OnDealingViewConfigUpdatedInLadder;
                this.priceLadderViewController.OrderSubmissionRequested += this.OnOrderSubmissionRequested;
            }

            this.showOrderSubmissionStatus = new OrderSubmissionStatusUIEventHandler(this.DisplayOrderSubmissionStatus);
        }

        private List<string> GetProviderListForSubscription()
        {
            List<string> subscriptionProviderList = new List<string>();

            // If OptionsObj is not an Options, the null reference thrown in the loop is caught and
            // logged, and the method returns whatever short names were collected, possibly none.
            Options OptionsObj = AppData.OptionsObj as Options;
            try
            {
                // Short names are added in the order of the options' provider list.
                for (int Idx = 0; Idx < OptionsObj.FXIOptionsObj.AvailableProviderOrganizarionList.Count; Idx++)
                {
                    subscriptionProviderList.Add(OptionsObj.FXIOptionsObj.AvailableProviderOrganizarionList[Idx].ShortName);
                }
            }
            catch (Exception Exc)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FullBookView.GetProviderListForSubscription.", Exc);
            }

            return subscriptionProviderList;
        }

        /// <summary>
        /// Takes care of active order query and notifies to the user if order query is in progress.
        /// </summary>
        /// <returns>Returns true if order query is in progress else returns false.</returns>
        private bool ActiveOrderQueryInProgress()
        {
            // Uses ownerWindow, so InitializePostLogin must have run before any order request
            // reaches here.
            if(AppData.ActiveOrderQueryIsInProgress)
            {                
                ownerWindow.DisplayMessage(MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ORDER_NOT_SUBMITTED"), MesssageDisplayTypes.Information);                
                return true;
            }
            
            return false;
        }
    }
}

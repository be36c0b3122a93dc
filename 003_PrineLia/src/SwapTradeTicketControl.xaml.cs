using PrineLia.UI;
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace PrineLia
{
    /// <summary>
    /// Interaction logic for SwapTradeTicketControl.xaml
    /// </summary>
    public partial class SwapTradeTicketControl : UserControl
    {
        /// <summary>
        /// Raised before both legs are cleared, so a handler can still read NearLegTrade and
        /// FarLegTrade.
        /// </summary>
        public event EventHandler CloseClick;
        /// <summary>
        /// Created once and reused for every snapshot request, so its state carries over between
        /// views.
        /// </summary>
        private MarketSnapshotView marketSnapshotView = new MarketSnapshotView();
        /// <summary>
        /// Details view shown by default; the Back button puts this same instance back into the
        /// transition control.
        /// </summary>
        private SDSwapTradeTicketDetails tradeTicketDetails = new SDSwapTradeTicketDetails();
        private Trade nearLegTrade = null;
        private Trade farLegTrade = null;

        #region Properties

        /// <summary>
        /// Get or set the far leg trade details
        /// </summary>
        public Trade FarLegTrade
        {
            get { return farLegTrade; }
            set { farLegTrade = value; }
        }

        /// <summary>
        /// Get or set the near leg trade details
        /// </summary>
        public Trade NearLegTrade
        {
            get { return nearLegTrade; }
            set { nearLegTrade = value; }
        }

        /// <summary>
        /// Set the sell amount text in the "Customer Sells" area
        /// </summary>
        protected string SellAmount
        {
            set
            {
                tradeTicketDetails.tblockCustSellsValue.Text = value;
            }
        }

        /// <summary>
        /// Set the buy amount text in the "Customer Buys" area
        /// </summary>
        protected string BuyAmount
        {
            set
            {
                tradeTicketDetails.tblockCustBuysValue.Text = value;
            }
        }

        /// <summary>
        /// Set the Spot rate value for the order
        /// </summary>
        protected string SpotRate
        {
            set
            {
                tradeTicketDetails.tblockSpotRateValue.Text = value;
            }
        }

        /// <summary>
        /// Set the forward points value for the order
        /// </summary>
        protected string ForwardPoints
        {
            set
            {
                tradeTicketDetails.tblockFwdPointsValue.Text = value;
            }
        }

        /// <summary>
        /// Set the rate value for the order
        /// </summary>
        protected string Rate
        {
            set
            {
                tradeTicketDetails.tblockRateValue.Text = value;
            }
        }

        /// <summary>
        /// Set the settlement date value for the order
        /// </summary>
        protected string ValueDate
        {
            set
            {
                tradeTicketDetails.tblockValueDateValue.Text = value;
            }
        }

        /// <summary>
        /// Set the account
        /// </summary>
        protected string Account
        {
            set
            {
                tradeTicketDetails.textBlockNearLegBuyCustAccount.Text = value;
                tradeTicketDetails.textBlockNearLegSellCustAccount.Text = value;
            }
        }

        /// <summary>
        /// Set the Far Sell amount text in the "Customer Sells" area
        /// </summary>
        protected string FarSellAmount
        {
            set
            {
                tradeTicketDetails.tblockFarLegCustSellsValue.Text = value;
            }
        }

        /// <summary>
        /// Set the Far Buy amount text in the "Customer Buys" area
        /// </summary>
        protected string FarBuyAmount
        {
            set
            {
                tradeTicketDetails.tblockFarLegCustBuysValue.Text = value;
            }
        }

        /// <summary>
        /// Set the Far forward points value for the order
        /// </summary>
        protected string FarForwardPoints
        {
            set
            {
                tradeTicketDetails.tblockFarLegFwdPointsValue.Text = value;
            }
        }

        /// <summary>
        /// Set the Far rate value for the order
        /// </summary>
        protected string FarRate
        {
            set
            {
                tradeTicketDetails.tblockFarLegRateValue.Text = value;
            }
        }

        /// <summary>
        /// Set the Far settlement date value for the order
        /// </summary>
        protected string FarValueDate
        {
            set
            {
                tradeTicketDetails.tblockFarLegValueDateValue.Text = value;
            }
        }

        /// <summary>
        /// Set the Far account
        /// </summary>
        protected string FarAccount
        {
            set
            {
                tradeTicketDetails.textBlockFarLegBuyCustAccount.Text = value;
                tradeTicketDetails.textBlockFarLegSellCustAccount.Text = value;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Swap Trade Ticket
        /// </summary>
        public SwapTradeTicketControl()
        {
            InitializeComponent();
            Initialize();
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Populates the Trade ticket with the current field values (does not call a web service)
        /// </summary>
        internal void Populate()
        {
            // Each leg returns early when its trade is null, so a missing leg leaves whatever text
            // the previous ticket left in those fields.
            PopulateFarLegTradeDetails();

            PopulateNearLegTradeDetails();

            // Only the near leg decides which row is highlighted; a far-leg-only ticket gets no
            // highlight.
            if (nearLegTrade != null)
            {
                TradeSide sideToHighlight = (nearLegTrade.BuySell == OrderSides.Buy) ? TradeSide.Buy : TradeSide.Sell;
                tradeTicketDetails.HighlightBuySellRow(sideToHighlight);
            }
        }

        /// <summary>
        /// Applies the theme changes
        /// </summary>
        public void ApplyTheme()
        {
            this.marketSnapshotView.ApplyTheme();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Handle the View Market Snapshot button click event.
        /// This will show the Market Snapshot table and hide the Trade Ticket Details
        /// </summary>
        private void OnViewMktSnapshotClicked(object sender, RoutedEventArgs e)
        {
            // Without a near leg there is nothing to query, so the button stays enabled and
            // nothing happens.
            if (nearLegTrade == null)
                return;

            // Disable the button while we wait for the response from the server
            btnViewMktSnapshot.IsEnabled = false;

            // Run the service call in asynchronous mode
            var worker = new System.ComponentModel.BackgroundWorker();
            // The query runs on a worker thread and receives the near leg as its argument; only
            // the near leg is sent.
            worker.DoWork += this.marketSnapshotView.QueryMarketSnapShotAsync;
            // RunWorkerCompleted fires on the thread that started the worker (the UI thread here),
            // so the handler can touch controls directly.
            worker.RunWorkerCompleted += this.OnMarketSnapShotQueryCompleted;
            worker.RunWorkerAsync(nearLegTrade);
        }

        /// <summary>
        /// Handle the event when the background thread is completed
        /// </summary>
        private void OnMarketSnapShotQueryCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // If the query fails or returns another type, the cast yields null and null is passed
            // on to PopulateData.
            List<MarketSnapshotRow> snapshotData = e.Result as List<MarketSnapshotRow>;
            // Re-enabled before the swap, so the button is usable again once Back brings it back.
            btnViewMktSnapshot.IsEnabled = true;
            marketSnapshotView.PopulateData(snapshotData, nearLegTrade, false);
            // Swap elements
            textBlockHeader.Text = MessageDisplayUtils.Instance.GetDisplayText("SD_MARKET_SNAPSHOT_PROPER_CASE");
            // Slides in the opposite direction to Back, so the two views appear to move past each
            // other.
            slideAndZoomTransition.SlideDirection = FlowDirection.LeftToRight;
            radTransitionCtrl.Content = marketSnapshotView;
            btnViewMktSnapshot.Visibility = Visibility.Collapsed;
            // Close is hidden while the snapshot is shown; the user must go Back before closing.
            btnClose.Visibility = System.Windows.Visibility.Collapsed;
            btnBack.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// On close click event called
        /// </summary>
        private void OnCloseClicked(Object sender, RoutedEventArgs e)
        {
            if (this.CloseClick != null)
                CloseClick(this, new EventArgs());

            // Cleared after raising CloseClick, so a later snapshot click does nothing until new
            // legs are set.
            this.nearLegTrade = null;
            this.farLegTrade = null;
        }

        /// <summary>
        /// Handler for the Back Button Click event
        /// </summary>
        private void OnBackClicked(object sender, RoutedEventArgs e)
        {
            // Swap back the elements
            textBlockHeader.Text = MessageDisplayUtils.Instance.GetDisplayText("SD_TRADE_TICKET_PROPER_CASE");
            slideAndZoomTransition.SlideDirection = FlowDirection.RightToLeft;
            radTransitionCtrl.Content = tradeTicketDetails;
            btnViewMktSnapshot.Visibility = Visibility.Visible;
            btnClose.Visibility = System.Windows.Visibility.Visible;
            btnBack.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Initalize control level events, etc.
        /// </summary>
        private void Initialize()
        {
            // Must run after InitializeComponent, because it uses the named controls the XAML
            // creates.
            radTransitionCtrl.Content = tradeTicketDetails;
            this.btnClose.Click += OnCloseClicked;
            btnViewMktSnapshot.Click += OnViewMktSnapshotClicked;
            btnBack.Click += OnBackClicked;
        }

        /// <summary>
        /// Populates swap near leg trade details
        /// </summary>
        private void PopulateNearLegTradeDetails()
        {
            if (nearLegTrade == null)
                return;

            // When the customer buys, the base amount goes under Buys and the term amount under
            // Sells; selling swaps them.
            CurrencyPair currPair = new CurrencyPair(nearLegTrade.CcyPair);

            // Customer buys / customer sells
            if (nearLegTrade.BuySell == OrderSides.Buy)
            {
                // Customer buys
                this.BuyAmount = nearLegTrade.DisplayBaseAmount + " " + currPair.BaseCurrency;

                // Customer sells
                this.SellAmount = nearLegTrade.DisplayTermAmount + " " + currPair.VariableCurrency;
            }
            else
            {
                // Customer sells
                this.SellAmount = nearLegTrade.DisplayBaseAmount + " " + currPair.BaseCurrency;

                // Customer buys
                this.BuyAmount = nearLegTrade.DisplayTermAmount + " " + currPair.VariableCurrency;
            }

            // Account
            this.Account = nearLegTrade.CustomerAccount;

            // Spot rate
            this.SpotRate = nearLegTrade.DisplaySpotRate;

            // Forward points
            this.ForwardPoints = nearLegTrade.DisplayForwardPoints;

            // Rate
            this.Rate = nearLegTrade.DisplayRate;

            // Value date
            this.ValueDate = nearLegTrade.DisplayValueDate;

            // Swap Points
            tradeTicketDetails.tblockFarLegSwapPointsValue.Text = nearLegTrade.DisplaySwapPoints;


        }

        /// <summary>
        /// Populates swap far leg trade details
        /// </summary>
        private void PopulateFarLegTradeDetails()
        {

            if (farLegTrade == null)
                return;

            // The far leg has no spot rate field; only forward points, rate and value date are
            // shown.
            CurrencyPair currPair = new CurrencyPair(farLegTrade.CcyPair);

            // Customer buys / customer sells
            if (farLegTrade.BuySell == OrderSides.Buy)
            {
                // Customer buys
                this.FarBuyAmount = farLegTrade.DisplayBaseAmount + " " + currPair.BaseCurrency;

                // Customer sells
                this.FarSellAmount = farLegTrade.DisplayTermAmount + " " + currPair.VariableCurrency;
            }
            else
            {
                // Customer sells
                this.FarSellAmount = farLegTrade.DisplayBaseAmount + " " + currPair.BaseCurrency;

                // Customer buys
                this.FarBuyAmount = farLegTrade.DisplayTermAmount + " " + currPair.VariableCurrency;
            }

            // Account
            this.FarAccount = farLegTrade.CustomerAccount;

            // Forward points
            this.FarForwardPoints = farLegTrade.DisplayForwardPoints;

            // Rate
            this.FarRate = farLegTrade.DisplayRate;

            // Value date
            this.FarValueDate = farLegTrade.DisplayValueDate;
        }

        #endregion

    }
}

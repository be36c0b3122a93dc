using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using System.Windows.Media.Animation;
using BrameVan.Portable.Utils;
using PrineLia.GlobalData;
using PrineLia.UI;
#if !OFFICE365
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
#endif

namespace PrineLia
{
    public partial class SpotOutrightTradeTicketControl : UserControl
    {
        SpotOutrightTradeTicketDetails tradeTicketDetails = new SpotOutrightTradeTicketDetails();
        MarketSnapshotView marketSnapshotView = new MarketSnapshotView();

        public SpotOutrightTradeTicketControl()
        {
            InitializeComponent();
            Initialize();
        }

        public void AdjustLayout(TradeTypes TradeType)
        {
            if (TradeType == TradeTypes.MM)
            {
                this.TradeTicketDetailsObj.textBlockSpotRate.Foreground = Application.Current.Resources["sdTradeTicketPriceForeground"] as Brush;
                this.TradeTicketDetailsObj.rowFwdPoints.Height = new GridLength(0);
                this.TradeTicketDetailsObj.rowOutrightRate.Height = new GridLength(0);
            }
            else
            {
                this.TradeTicketDetailsObj.textBlockSpotRate.Foreground = Application.Current.Resources["sdSpotOutrightForeground"] as Brush;
                this.TradeTicketDetailsObj.rowFwdPoints.Height = new GridLength(1, GridUnitType.Star);
                this.TradeTicketDetailsObj.rowOutrightRate.Height = new GridLength(1, GridUnitType.Star);
            }
        }

        internal void Populate(Trade TradeObj)
        {
            if (TradeObj == null)
                return;

            CurrencyPair tradeCcyPair = new CurrencyPair(TradeObj.CcyPair);

            AdjustLayout(TradeObj.TradeType);

            this.TradeTicketDetailsObj.HighlightBuySellRow(TradeObj.BuySell == OrderSides.Buy ? TradeSide.Buy : TradeSide.Sell);
            if (TradeObj.BuySell == OrderSides.Buy)
            {
                this.BuyAmount = TradeObj.DisplayBaseAmount + " " + tradeCcyPair.BaseCurrency;
                this.SellAmount = TradeObj.DisplayTermAmount + " " + tradeCcyPair.VariableCurrency;
            }
            else
            {
                this.SellAmount = TradeObj.DisplayBaseAmount + " " + tradeCcyPair.BaseCurrency;
                this.BuyAmount = TradeObj.DisplayTermAmount + " " + tradeCcyPair.VariableCurrency;
            }

            this.Account = TradeObj.CustomerAccount;
            this.SpotRate = TradeObj.DisplaySpotRate;
            this.ForwardPoints = TradeObj.DisplayForwardPoints;
            this.Rate = TradeObj.DisplayRate;
            this.ValueDate = TradeObj.DisplayValueDate;
            tradeObj = TradeObj;
        }

        public void ApplyTheme()
        {
            marketSnapshotView.ApplyTheme();
        }
        private void Initialize()
        {
            this.btnClose.Click += new RoutedEventHandler(OnCloseClicked);
            this.btnViewMktSnapshot.Click += new RoutedEventHandler(OnViewMktSnapshotClicked);
            this.btnBack.Click += new RoutedEventHandler(OnBackClicked);
            this.radTransitionCtrl.Content = tradeTicketDetails;
        }

        public event EventHandler CloseClick;

        private void OnCloseClicked(object sender, RoutedEventArgs e)
        {
            if (CloseClick != null)
                CloseClick(this, new EventArgs());
        }

        private Trade tradeObj;
        private void OnViewMktSnapshotClicked(object sender, RoutedEventArgs e)
        {
            this.btnViewMktSnapshot.IsEnabled = false;
            BackgroundWorker worker = new BackgroundWorker(); 
            worker.DoWork += new DoWorkEventHandler(marketSnapshotView.QueryMarketSnapShotAsync);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnMarketSnapShotQueryCompleted);
            worker.RunWorkerAsync(tradeObj);
        }

        private void OnMarketSnapShotQueryCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            List<MarketSnapshotRow> snapshotRows = e.Result as List<MarketSnapshotRow>;

            this.btnViewMktSnapshot.IsEnabled = true;
            marketSnapshotView.PopulateData(snapshotRows, tradeObj, false);
            this.textBlockHeader.Text = MessageDisplayUtils.Instance.GetDisplayText("SD_MARKET_SNAPSHOT_PROPER_CASE");
            this.slideAndZoomTransition.SlideDirection = FlowDirection.LeftToRight;
            this.radTransitionCtrl.Content = marketSnapshotView;

            this.btnViewMktSnapshot.Visibility = Visibility.Collapsed;
            this.btnClose.Visibility = Visibility.Collapsed;
            this.btnBack.Visibility = Visibility.Visible;
        }
        

        private void OnBackClicked(object sender, RoutedEventArgs e)
        {
            this.textBlockHeader.Text = MessageDisplayUtils.Instance.GetDisplayText("SD_TRADE_TICKET_PROPER_CASE");
            this.slideAndZoomTransition.SlideDirection = FlowDirection.RightToLeft;
            this.radTransitionCtrl.Content = tradeTicketDetails;

            this.btnViewMktSnapshot.Visibility = Visibility.Visible;
            this.btnClose.Visibility = Visibility.Visible;
            this.btnBack.Visibility = Visibility.Collapsed;
        }

        public string SellAmount
        {
            set { this.TradeTicketDetailsObj.textBlockCustSells.Text = value; }
        }

        public string BuyAmount
        {
            set { this.TradeTicketDetailsObj.textBlockCustBuys.Text = value; }
        }

        public string SpotRate
        {
            set { this.TradeTicketDetailsObj.textBlockSpotRate.Text = value; }
        }

        public string ForwardPoints
        {
            set { this.TradeTicketDetailsObj.textBlockFwdPoints.Text = value; }
        }

        public string Rate
        {
            set { this.TradeTicketDetailsObj.textBlockRate.Text = value; }
        }

        public string ValueDate
        {
            set { this.TradeTicketDetailsObj.textBlockValueDate.Text = value; }
        }

        public string Account
        {
            set
            {
                this.TradeTicketDetailsObj.textBlockSellCustomerAccount.Text = value;
                this.TradeTicketDetailsObj.textBlockBuyCustomerAccount.Text = value;
            }
        }

        public MarketSnapshotView MarketSnapshotViewObj
        {
            get { return marketSnapshotView; }
        }

        public SpotOutrightTradeTicketDetails TradeTicketDetailsObj
        {
            get { return tradeTicketDetails; }
        }
    }
}

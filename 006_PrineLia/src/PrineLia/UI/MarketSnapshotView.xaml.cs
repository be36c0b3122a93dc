/*
 * Shows a market snapshot for one trade as a list of rows, where row i pairs the i-th bid with the
 * i-th offer. QueryMarketSnapShotAsync has the BackgroundWorker DoWork signature: it reads the
 * snapshot for the Trade passed as the argument and hands back row objects through e.Result.
 * PopulateData binds a row list and the trade's header fields to the controls. ApplyTheme,
 * UpdatePrintLayout and UpdateTradeTicketLayout swap brush resources, list styles and item
 * templates for screen, print and trade ticket modes. Row heights follow row1's actual height and
 * are reapplied on load and on every resize.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.Data;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;
using System.Linq;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for MarketSnapshotView.xaml
    /// </summary>
    public partial class MarketSnapshotView : UserControl
    {
        /// <summary>
        /// When horizontal scrolling is Auto, the list box is never made narrower than this, so a
        /// narrower viewer scrolls instead of squeezing the columns.
        /// </summary>
        private const double MIN_WIDTH = 900;

        public MarketSnapshotView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it touches named elements and resources
            // that only exist once the XAML is loaded.
            Initialize();
        }
        public void QueryMarketSnapShotAsync(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                Trade tradeObj = e.Argument as Trade;
                MarketSnapshotCollection marketSnapshots = MarketSnapshotDataStore.GetInstance().GetSnapShot(tradeObj);

                List<MarketSnapshotRow> marketSnapshotRows = new List<MarketSnapshotRow>();
                // The result is set to an empty list before any lookup. A null snapshot, or an
                // exception caught below, then still yields a list (possibly partly filled) rather
                // than null.
                e.Result = marketSnapshotRows;

                if (marketSnapshots == null)
                    return;

                // The row count is the longer of the two sides. For example, 5 bids and 3 offers
                // give 5 rows, and the last two carry only bid fields.
                int maxRows = 0;
                if (marketSnapshots.BidPrices != null)
                {
                    maxRows = marketSnapshots.BidPrices.Count;
                }

                if (marketSnapshots.OfferPrices != null && marketSnapshots.OfferPrices.Count > maxRows)
                {
                    maxRows = marketSnapshots.OfferPrices.Count;
                }

                for (int i = 0; i < maxRows; i++)
                {
                    marketSnapshotRows.Add(new MarketSnapshotRow());
                }

                // For forwards and swaps, the rate columns carry swap points instead of the
                // outright rate, both as values and as display text.
                Boolean isForwardOrSwapTrade = tradeObj.TradeType == TradeTypes.Forward ||
                                               tradeObj.TradeType == TradeTypes.Swap;
                // The null test sits in the loop condition, so a missing bid list simply skips the
                // loop.
                for (int i = 0; marketSnapshots.BidPrices != null && i < marketSnapshots.BidPrices.Count; i++)
                {
                    MarketSnapshot marketSnapshot = marketSnapshots.BidPrices[i];
                    marketSnapshotRows[i].BidRate =
                        isForwardOrSwapTrade ? marketSnapshot.SwapPoints : marketSnapshot.Rate;
                    marketSnapshotRows[i].BidSize = marketSnapshot.Size;
                    marketSnapshotRows[i].HighlightBid = marketSnapshot.Highlight;
                    marketSnapshotRows[i].DisplayBidRate =
                        isForwardOrSwapTrade
                            ? marketSnapshot.DisplaySwapScaledSwapPoints
                            : marketSnapshot.DisplayRate;
                    marketSnapshotRows[i].DisplayBidSize = marketSnapshot.DisplaySize;
                    marketSnapshotRows[i].DisplayBidTimeStamp = marketSnapshot.TimeStamp;
                    marketSnapshotRows[i].BidProvider = marketSnapshot.ProviderName;
                    marketSnapshotRows[i].BidTier = marketSnapshot.DisplayTier;
                }

                // Offers fill the same rows from index 0, so row j holds the j-th bid and the j-th
                // offer side by side. The rows already exist because maxRows covered the longer
                // list.
                for (int j = 0; marketSnapshots.OfferPrices != null && j < marketSnapshots.OfferPrices.Count; j++)
                {
                    MarketSnapshot marketSnapshot = marketSnapshots.OfferPrices[j];
                    marketSnapshotRows[j].OfferRate =
                        isForwardOrSwapTrade ? marketSnapshot.SwapPoints : marketSnapshot.Rate;
                    marketSnapshotRows[j].OfferSize = marketSnapshot.Size;
                    marketSnapshotRows[j].HighlightOffer = marketSnapshot.Highlight;
                    marketSnapshotRows[j].DisplayOfferRate = isForwardOrSwapTrade
                        ? marketSnapshot.DisplaySwapScaledSwapPoints
                        : marketSnapshot.DisplayRate;
                    marketSnapshotRows[j].DisplayOfferSize = marketSnapshot.DisplaySize;
                    marketSnapshotRows[j].DisplayOfferTimeStamp = marketSnapshot.TimeStamp;
                    marketSnapshotRows[j].OfferProvider = marketSnapshot.ProviderName;
                    marketSnapshotRows[j].OfferTier = marketSnapshot.DisplayTier;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the worker finishes with whatever
                // e.Result holds at that point.
                MessageLogger.Instance.LogException(MessageLogTypes.TRADING, "MarketSnapshotView Query", ex);
            }
        }

        /// <summary>
        /// Sets control properties, so it must run on the UI thread. PopulateFarLegTradeDetails
        /// selects the far-leg value date. Trade types other than spot, outright, forward and swap
        /// leave the rate label and rate text as they were.
        /// </summary>
        public void PopulateData(List<MarketSnapshotRow> MktSnapShotRows, Trade TradeObj, bool PopulateFarLegTradeDetails = false)
        {
            textBlockTradeId.Text = TradeObj.TradeId;
            valueDateValue.Text = PopulateFarLegTradeDetails ? TradeObj.DisplayFarValueDate : TradeObj.DisplayValueDate;
            ccyPairValue.Text = TradeObj.CcyPair;
            listBoxMktSnapshot.ItemsSource = MktSnapShotRows;

            if (TradeObj.TradeType == TradeTypes.Spot)
            {
                textBlockRateLabel.Text = MessageDisplayUtils.Instance.GetDisplayText("SPOT_RATE_PROPER_CASE");
                textBlockRate.Text = TradeObj.DisplaySpotRate;
            }
            else if (TradeObj.TradeType == TradeTypes.Outright)
            {
                textBlockRateLabel.Text = MessageDisplayUtils.Instance.GetDisplayText("OUTRIGHT_RATE_PROPER_CASE");
                textBlockRate.Text = TradeObj.DisplayRate;
            }
            else if (TradeObj.TradeType == TradeTypes.Forward || TradeObj.TradeType == TradeTypes.Swap)
            {
                textBlockRateLabel.Text = MessageDisplayUtils.Instance.GetDisplayText("SWAP_POINTS_PROPER_CASE");
                textBlockRate.Text = TradeObj.DisplayScaledSwapPoints;
            }
        }

        public List<MarketSnapshotRow> GetMarketSnapshot()
        {
            // Returns null if ItemsSource was never set or is not a List<MarketSnapshotRow>.
            return listBoxMktSnapshot.ItemsSource as List<MarketSnapshotRow>;
        }

        /// <summary>
        /// Copies application-level brushes and styles into this control's local resource keys, so
        /// elements using those keys follow the current theme. A missing key, or one of another
        /// type, stores null through the as cast.
        /// </summary>
        public void ApplyTheme()
        {
            Resources["marketSnapShotForeground"] =
                Application.Current.Resources["sdSpotOutrightForeground"] as SolidColorBrush;
            Resources["marketSnapShotLabelForeground"] =
                Application.Current.Resources["sdTradeTicketLabelForeground"] as SolidColorBrush;
            Resources["marketSnapShotRowHighlightForeground"] =
                Application.Current.Resources["sdTradeTicketPriceForeground"] as SolidColorBrush;
            Resources["marketSnapShotRowSeparatorBackground"] =
                Application.Current.Resources["sdSpotOutrightSeparatorBackground"] as SolidColorBrush;
            listBoxMktSnapshot.Style =
                Application.Current.Resources["SDMarketSnapshotListBoxStyle"] as Style;
            listBoxMktSnapshot.ItemTemplate = Resources["SDListBoxItemTemplate"] as DataTemplate;
        }

        /// <summary>
        /// Switches to a print look: black text and separators, highlighted prices in red.
        /// </summary>
        public void UpdatePrintLayout()
        {
            SolidColorBrush solidBrush = new SolidColorBrush(Colors.Black);
            Resources["marketSnapShotForeground"] = solidBrush;
            Resources["marketSnapShotLabelForeground"] = solidBrush;
            Resources["marketSnapShotRowSeparatorBackground"] = solidBrush;
            Resources["marketSnapShotRowHighlightForeground"] = new SolidColorBrush(Colors.Red);
            listBoxMktSnapshot.Style = Application.Current.Resources["PrintMarketSnapshotListBoxStyle"] as Style;
            listBoxMktSnapshot.ItemTemplate = Resources["PrintListBoxItemTemplate"] as DataTemplate;
            // Always show Full MarketSnapshot and hide TradeId and CcyPair row
            grid.Children.Remove(vbTradeIdLabel);
            grid.Children.Remove(vbCcyPair);
            spTradeIdInfo.Visibility = Visibility.Visible;
            spCcyPairInfo.Visibility = Visibility.Visible;
            // Sizes the list row to fit every item without scrolling, at 22 px per row plus 22 px
            // for the header; 5 rows give 132 px. It needs ItemsSource to already hold the row
            // list, as set by PopulateData.
            row4.Height = new GridLength(((GetMarketSnapshot().Count * 22) + 22));
            listBoxScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            listBoxScrollViewer.Margin = new Thickness(0); //To through out space at the end of our page.
        }
        /// <summary>
        /// Only sets a flag on the row object; an index at or beyond the item count is ignored.
        /// </summary>
        public void HighlightRow(int Index, bool IsBid)
        {
            if (listBoxMktSnapshot.Items.Count > 0)
            {
                if (Index < listBoxMktSnapshot.Items.Count)
                {
                    MarketSnapshotRow obj = listBoxMktSnapshot.Items[Index] as MarketSnapshotRow;

                    if (IsBid)
                    {
                        obj.HighlightBid = true;
                    }
                    else
                    {
                        obj.HighlightOffer = true;
                    }
                }
            }
        }

        /// <summary>
        /// Adapts the view for a trade ticket: viewboxes stop scaling, the trade id and currency
        /// pair borders size to their content, and the header and info rows get fixed pixel
        /// heights.
        /// </summary>
        public void UpdateTradeTicketLayout()
        {
            listBoxMktSnapshot.Style = Application.Current.Resources["TradeTicketMarketSnapshotListBoxStyle"] as Style;
            listBoxMktSnapshot.ItemTemplate = Resources["TradeTicketListBoxItemTemplate"] as DataTemplate;
            vbTradeIdLabel.Stretch = System.Windows.Media.Stretch.None;
            vbCcyPair.Stretch = System.Windows.Media.Stretch.None;
            // A NaN height or width resets the element to automatic sizing in WPF.
            borderTradeIdLabel.Height = double.NaN;
            borderTradeIdLabel.Width = double.NaN;
            borderCcyPair.Height = double.NaN;
            borderCcyPair.Width = double.NaN;
            textBlockTradeIdInfo.FontSize = textBlocCcyPairInfo.FontSize = 12;
            textBlockRateInfo.Visibility = Visibility.Collapsed;
            listBoxMktSnapshot.HorizontalAlignment = HorizontalAlignment.Left;
            Margin = new Thickness(20, 0, 0, 0);
            headerRow.Height = new GridLength(40, GridUnitType.Pixel);
            row1.Height = row2.Height = new GridLength(22, GridUnitType.Pixel);
            row3.Height = new GridLength(40, GridUnitType.Pixel);
            listBoxScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            listBoxScrollViewer.Margin = new Thickness(0); //To through out space at the end of our page.
        }
        private void Initialize()
        {
            ApplyTheme();
            SizeChanged += OnSizeChanged;
            Loaded += OnLoaded;
        }
        /// <summary>
        /// The header and every generated item container take row1's actual height. Items with no
        /// container yet are skipped and keep their default height until a later call.
        /// </summary>
        private void SetRowHeight()
        {
            double lbItemHeight = row1.ActualHeight;
            listBoxMktSnapshot.HeaderRow.Height = lbItemHeight;
            foreach (var item in listBoxMktSnapshot.Items)
            {
                ListBoxItem lbItem = listBoxMktSnapshot.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (lbItem != null)
                    lbItem.Height = row1.ActualHeight;
            }
            // The width clamp applies only in Auto mode; the print and ticket layouts disable the
            // horizontal scrollbar, so it is skipped there. A 700 px viewer gives a 900 px list
            // with scrolling, while a 1200 px viewer gives a 1200 px list.
            if (listBoxScrollViewer.HorizontalScrollBarVisibility == ScrollBarVisibility.Auto)
            {
                if (listBoxScrollViewer.ActualWidth < MIN_WIDTH)
                {
                    listBoxMktSnapshot.Width = MIN_WIDTH;
                }
                else
                    listBoxMktSnapshot.Width = listBoxScrollViewer.ActualWidth;
            }
        }
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            //code check to addrees initial row height and layout informaiton
            SetRowHeight();
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            //code check to addrees initial row height and layout informaiton
            SetRowHeight();
        }
    }
}

/*
 * Shows a rolling list of up to 30 recent ticks for one currency pair. It mixes trade ticks pushed
 * through GridAPIClient with market best prices passed in through AddMarketData. Producers on any
 * thread append to tickerDataReceived under its lock. Every 350 ms a thread-pool timer moves that
 * batch, newest first, to the front of tickerDataCollection, trims the list to 30 and sets
 * updateRequired. The timer then queues the parameterless UpdateUI on the grid's Dispatcher, which
 * repaints the fixed 30×3 TextBlock cells and clears the flag. InitializePostLogin must run before
 * any subscription call, because it creates the subscriber and the timer.
 */
using BrameVan.Common.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Common.TradeTickSubscriptions;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using GlobalData = BrameVan.Portable.GlobalData;
using BrameVan;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for TradeTickerView.xaml
    /// </summary>
    public partial class TradeTickerView : UserControl
    {
        private const int ROW_HEIGHT = 18;
        private const int COLUMN_COUNT = 3;
        /// <summary>
        /// Also bounds the rows built in Initialize, the rows repainted, and the length that
        /// tickerDataCollection is trimmed to.
        /// </summary>
        public const int MAX_ROW_COUNT = 30;
        private const int UI_UPDATE_INTERVAL = 350;

        /// <summary>
        /// Sent as the dealt amount, in the pair's base currency, in every config update that
        /// MakeSubscription raises.
        /// </summary>
        public static readonly decimal SUBSCRIPTION_DEALT_AMOUNT = 1000000;

        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;

        private string viewId = string.Empty;
        private string currentCcyPair = string.Empty;
        /// <summary>
        /// Holds the displayed items, newest first, at most MAX_ROW_COUNT long. Locking on this
        /// list also guards updateRequired.
        /// </summary>
        private List<TickerData> tickerDataCollection = new List<TickerData>();
        /// <summary>
        /// Keyed by row and then by column (0 price, 1 side, 2 time); filled once in Initialize and
        /// never resized.
        /// </summary>
        private Dictionary<int, Dictionary<int, TextBlock>> gridCells = new Dictionary<int, Dictionary<int, TextBlock>>();
        /// <summary>
        /// Holds incoming items that have not been shown yet. Feed handlers append to it and the
        /// timer drains it, and the list itself serves as the lock for that handoff.
        /// </summary>
        private List<TickerData> tickerDataReceived = new List<TickerData>();        
        private FXIRefData fxiRefData;
        private TradeTickDataSubscriber tradeTickDataSubscriber = null;
        private MarketBestPriceData currentMarketBestPriceData = new MarketBestPriceData();
        /// <summary>
        /// Set whenever the displayed content or theme changes; the Dispatcher-side UpdateUI skips
        /// repainting while it is false.
        /// </summary>
        private bool updateRequired = false;
        private Action uiUpdater = null;
        private Timer uiUpdateTimer = null;
        private TickerDataComparer tickerDataComparer = null;

        public TradeTickerView()
        {
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// Creates the identifier on the first call and returns the cached one afterwards; an empty
        /// viewId means none has been created yet. Subscribe, Cancel and the config update all use
        /// this same id, so they match.
        /// </summary>
        public string GetUID()
        {
            if (!string.IsNullOrEmpty(viewId))
                return viewId;
            viewId = CommonUtils.CreateUniqueViewIdentifier();
            return viewId;
        }

        /// <summary>
        /// Must run after login and before ChangeCcyPair, HandlePreferredProviderChange or Close,
        /// because MakeSubscription and CancelSubscription use the tradeTickDataSubscriber set
        /// here.
        /// </summary>
        public void InitializePostLogin()
        {
            fxiRefData = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj as FXIRefData;
            
            tradeTickDataSubscriber = TradeTickDataSubscriber.GetInstance();
            // Created before the timer starts, because every timer tick passes uiUpdater to
            // BeginInvoke.
            uiUpdater = new Action(UpdateUI);

            // When the module is hidden, neither the trade-tick handler nor the timer is set up,
            // so nothing is ever repainted; ChangeCcyPair also returns early in that case.
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.HideTradeTickModule)
            {
                GridAPIClient.Instance.TradeTickUpdateReceived += OnTradeTickUpdateReceived;
                TimerCallback timerCallback = new TimerCallback(UpdateUI);
                // Due time and period are both 350 ms, so the first transfer happens 350 ms after
                // this call and then repeats; the callback runs on a thread-pool thread.
                uiUpdateTimer = new Timer(timerCallback, null, UI_UPDATE_INTERVAL, UI_UPDATE_INTERVAL);
            }
        }

        public void ReleaseResources()
        {
            // Removes the handler attached in InitializePostLogin; removing a handler that was
            // never attached has no effect.
            GridAPIClient.Instance.TradeTickUpdateReceived -= OnTradeTickUpdateReceived;
        }

        /// <summary>
        /// Ignores null, empty and unchanged pairs, so repeated calls with the same pair do not
        /// resubscribe. Old rows are cleared before the new subscription so no ticks of the
        /// previous pair remain after the next repaint.
        /// </summary>
        public void ChangeCcyPair(string CcyPairName)
        {
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.HideTradeTickModule)
                return;
            if (string.IsNullOrEmpty(CcyPairName))
                return;

            if (currentCcyPair == CcyPairName)
                return;
            currentCcyPair = CcyPairName;
            ClearData();
            MakeSubscription(DealingViewConfigProperties.CCY_PAIR);
        }

        public void HandlePreferredProviderChange()
        {
            // Resubscribes the current pair and reports PROVIDER_LIST as the changed property,
            // carrying the list from GetProvidersForSubscription.
            MakeSubscription(DealingViewConfigProperties.PROVIDER_LIST);
        }

        public void AddMarketData(MarketBestPriceData MarketBestPriceDataObj)
        {
            // Drops data when no pair is selected or the data belongs to another pair, so only the
            // selected pair reaches the queue.
            if (string.IsNullOrEmpty(currentCcyPair) || currentCcyPair != MarketBestPriceDataObj.CcyPair)
                return;

            #region Check User Permissions
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ExcludeMarketRateTicks)
                return;
            #endregion

            lock (tickerDataReceived)
            {
                // Kept as the latest best price; each call replaces it rather than merging with
                // it.
                currentMarketBestPriceData = MarketBestPriceDataObj;

                if(fxiRefData != null)
                    fxiRefData.GetQuoteConvention(MarketBestPriceDataObj.CcyPair);

                // Queued with TradeTick None, which UpdateUI paints in the default ticker colour
                // and the comparer orders after trade ticks that share its timestamp.
                TickerData tickerDataObj = new TickerData(MarketBestPriceDataObj.Offer,
                                                            MarketBestPriceDataObj.Bid,
                                                            currentCcyPair);

                tickerDataObj.Timestamp = MarketBestPriceDataObj.TimeStamp;
                tickerDataObj.TradeTick = TradeTickTypes.None;

                tickerDataReceived.Add(tickerDataObj);
            }
        }

        public void HandleNumberFormattingChange()
        {
            FormatDisplayData();
        }

        public void Reset()
        {
            currentCcyPair = string.Empty;
            currentMarketBestPriceData = new MarketBestPriceData();
            ClearData();
        }

        public void Close()
        {
            // Cancel runs before Reset because Reset empties currentCcyPair, which
            // CancelSubscription passes to identify the subscription.
            CancelSubscription();
            Reset();
        }

        /// <summary>
        /// Cell colours are read from resources at every repaint, so setting updateRequired makes
        /// the next timer tick repaint all rows in the new theme. Any exception is logged, not
        /// thrown.
        /// </summary>
        public void ApplyTheme()
        {
            try
            {
                FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                tickerGrid.Background = Application.Current.Resources["FXITickerBackColor"] as SolidColorBrush;
                lock (tickerDataCollection)
                {
                    updateRequired = true;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                    "Exception at TradeTickerView.ApplyTheme", ex);
            }
        }

        #region Private Methods

        /// <summary>
        /// Builds MAX_ROW_COUNT rows of ROW_HEIGHT pixels, each holding three TextBlocks in columns
        /// 0, 1 and 2, and records them in gridCells. Repaints then change only text and colour
        /// instead of rebuilding controls.
        /// </summary>
        private void Initialize()
        {
            tickerDataComparer = new TickerDataComparer();

            for (int rowIter = 0; rowIter < MAX_ROW_COUNT; rowIter++)
            {
                RowDefinition rowDefinition = new RowDefinition();
                rowDefinition.Height = new GridLength(ROW_HEIGHT);
                tickerGrid.RowDefinitions.Add(rowDefinition);

                Dictionary<int, TextBlock> columnTextBlocks = new Dictionary<int, TextBlock>();

                TextBlock priceTextBlock = new TextBlock();
                priceTextBlock.Margin = new Thickness(2);
                priceTextBlock.Foreground = Application.Current.Resources["FXITickerDefaultForeColor"] as SolidColorBrush;
                priceTextBlock.TextAlignment = TextAlignment.Left;
                Grid.SetRow(priceTextBlock, rowIter);
                Grid.SetColumn(priceTextBlock, 0);
                tickerGrid.Children.Add(priceTextBlock);
                columnTextBlocks[0] = priceTextBlock;

                TextBlock sideTextBlock = new TextBlock();
                sideTextBlock.Margin = new Thickness(2);
                sideTextBlock.Foreground = Application.Current.Resources["FXITickerDefaultForeColor"] as SolidColorBrush;
                sideTextBlock.TextAlignment = TextAlignment.Center;
                Grid.SetRow(sideTextBlock, rowIter);
                Grid.SetColumn(sideTextBlock, 1);
                tickerGrid.Children.Add(sideTextBlock);
                columnTextBlocks[1] = sideTextBlock;

                TextBlock timeTextBlock = new TextBlock();
                timeTextBlock.Margin = new Thickness(2);
                timeTextBlock.Foreground = Application.Current.Resources["FXITickerDefaultForeColor"] as SolidColorBrush;
                timeTextBlock.TextAlignment = TextAlignment.Center;
                Grid.SetRow(timeTextBlock, rowIter);
                Grid.SetColumn(timeTextBlock, 2);
                tickerGrid.Children.Add(timeTextBlock);
                columnTextBlocks[2] = timeTextBlock;

                gridCells[rowIter] = columnTextBlocks;
            }
        }

        /// <summary>
        /// Empties both the pending queue and the displayed list, each under its own lock, and sets
        /// updateRequired so that the next repaint blanks every row.
        /// </summary>
        private void ClearData()
        {
            lock(tickerDataReceived)
            {
                tickerDataReceived.Clear();
            }

            lock(tickerDataCollection)
            {
                tickerDataCollection.Clear();
                updateRequired = true;
            }
        }

        /// <summary>
        /// Subscribes before raising the event, then sends one config update: the current pair,
        /// SUBSCRIPTION_DEALT_AMOUNT in the base currency, SPOT tenor, the market-ticks view type
        /// and the provider list. Listeners are notified only when at least one is attached.
        /// </summary>
        private void MakeSubscription(DealingViewConfigProperties ModifiedProperty)
        {
            tradeTickDataSubscriber.Subscribe(currentCcyPair, GetUID());

            DealingViewConfigUpdateInfo dealingViewConfigUpdateInfoObj = new DealingViewConfigUpdateInfo();
            dealingViewConfigUpdateInfoObj.ID = GetUID();
            dealingViewConfigUpdateInfoObj.ModifiedProperty = ModifiedProperty;
            dealingViewConfigUpdateInfoObj.CcyPair = currentCcyPair;
            dealingViewConfigUpdateInfoObj.DealtAmount = SUBSCRIPTION_DEALT_AMOUNT;
            dealingViewConfigUpdateInfoObj.DealtCcy = new BrameVan.Portable.Finance.CurrencyPair(currentCcyPair).BaseCurrency;
            dealingViewConfigUpdateInfoObj.Tenor = "SPOT";
            dealingViewConfigUpdateInfoObj.FXIView = BrameVan.Portable.GlobalData.FXIViews.TradeTickerView;
            dealingViewConfigUpdateInfoObj.MarketDataViewType = MarketDataViewTypes.MarketTicks;
            dealingViewConfigUpdateInfoObj.ProviderList = GetProvidersForSubscription();

            DealingViewConfigUpdateEventArgs dealingViewConfigUpdateEventArgsObj = new DealingViewConfigUpdateEventArgs();
            dealingViewConfigUpdateEventArgsObj.DealingViewConfigUpdateList = new DealingViewConfigUpdateInfo[] { dealingViewConfigUpdateInfoObj };

            if (DealingViewConfigUpdated != null)
                DealingViewConfigUpdated(this, dealingViewConfigUpdateEventArgsObj);
        }

        /// <summary>
        /// Returns a one-item list holding the test-mode preferred provider when test mode is on
        /// and that provider is set; otherwise it returns null.
        /// </summary>
        private List<string> GetProvidersForSubscription()
        {
            Options FXOptionsObj = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            if(BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.EnableTestMode && !string.IsNullOrEmpty(FXOptionsObj.FXIOptionsObj.TestModePreferredProvider))
            {
                return new List<string> { FXOptionsObj.FXIOptionsObj.TestModePreferredProvider };
            }

            return null;
        }

        private void CancelSubscription()
        {
            tradeTickDataSubscriber.Cancel(currentCcyPair, GetUID());
        }

        /// <summary>
        /// Runs on whatever thread raises the event. Ticks for other pairs are skipped, and each
        /// remaining tick is queued as Bid when BuyTrade is true and as Offer otherwise, using the
        /// trade time as its timestamp.
        /// </summary>
        private void OnTradeTickUpdateReceived(object sender, TradeTickUpdateEventArgs e)
        {
            // Check User Permissions
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ExcludeTradeTicks)
                return;

            lock (tickerDataReceived)
            {
                for (int iter = 0; iter < e.TradeTickMessageCollection.Length; iter++)
                {
                    TradeTickMessage tradeTickMessage = e.TradeTickMessageCollection[iter];
                    if(tradeTickMessage.CcyPair != currentCcyPair)
                        continue;

                    if(fxiRefData != null)
                        fxiRefData.GetQuoteConvention(tradeTickMessage.CcyPair);

                    TickerData tickData = new TickerData(tradeTickMessage.Price, tradeTickMessage.BuyTrade ? TradeTickTypes.Bid : TradeTickTypes.Offer, currentCcyPair);
                    tickData.Timestamp = tradeTickMessage.TimeTraded;
                    tickerDataReceived.Add(tickData);
                }
            }
        }

        /// <summary>
        /// Timer callback. It copies and clears the whole pending batch under its lock and releases
        /// the lock before sorting, so producers wait only for the copy. The repaint is always
        /// queued and returns at once when nothing changed.
        /// </summary>
        public void UpdateUI(object State)
        {
            if(tickerDataReceived.Count > 0)
            {
                try
                {
                    List<TickerData> computedTickerDataCollection = new List<TickerData>();

                    lock (tickerDataReceived)
                    {
                        computedTickerDataCollection.AddRange(tickerDataReceived);
                        tickerDataReceived.Clear();
                    }

                    // Sorted newest first; when timestamps are equal, trade ticks come before
                    // market-rate entries.
                    computedTickerDataCollection.Sort(tickerDataComparer);

                    lock (tickerDataCollection)
                    {
                        int insertCount = 0;
                        // Walking the first 30 or fewer sorted items backwards and inserting each
                        // at index 0 keeps their order at the top. For example, sorted [C, B, A]
                        // inserts A, then B, then C, giving [C, B, A, older items]. Items beyond
                        // the 30th in a batch are dropped.
                        for (int iter = Math.Min(computedTickerDataCollection.Count, MAX_ROW_COUNT) - 1; iter >= 0; iter--)
                        {
                            tickerDataCollection.Insert(0, computedTickerDataCollection[iter]);

                            if (++insertCount >= MAX_ROW_COUNT) break;
                        }

                        // Trims the oldest entries: with 25 rows shown and 10 new items, the count
                        // becomes 35 and entries 30 to 34 are removed.
                        int remainingCount = tickerDataCollection.Count - MAX_ROW_COUNT;
                        if (remainingCount > 0)
                        {
                            tickerDataCollection.RemoveRange(MAX_ROW_COUNT, remainingCount);
                        }

                        updateRequired = true;
                    }
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                        "Exception at TradeTickerView.UpdateUI-1", ex);
                }
            }

            // TextBlocks may only be changed on the Dispatcher thread, so the cell work is queued
            // there through the parameterless overload held in uiUpdater.
            tickerGrid.Dispatcher.BeginInvoke(uiUpdater);
        }

        /// <summary>
        /// Runs on the Dispatcher thread. Rows past the end of tickerDataCollection are blanked.
        /// The other rows are coloured by TradeTick (sell colour for Offer, buy colour for Bid,
        /// default colour for None) and filled from the item's display strings.
        /// </summary>
        private void UpdateUI()
        {
            if (!updateRequired)
                return;

            lock (tickerDataCollection)
            {
                #region Update Cell View
                try
                {
                    for (int rowIter = 0; rowIter < MAX_ROW_COUNT; rowIter++)
                    {
                        TextBlock priceTextBlock = gridCells[rowIter][0];
                        TextBlock sideTextBlock = gridCells[rowIter][1];
                        TextBlock timeTextBlock = gridCells[rowIter][2];

                        if (tickerDataCollection.Count <= rowIter)
                        {
                            priceTextBlock.Text =
                            sideTextBlock.Text =
                            timeTextBlock.Text = string.Empty;
                        }
                        else
                        {
                            TickerData tickerDataObj = tickerDataCollection[rowIter];
                            switch (tickerDataObj.TradeTick)
                            {
                                case TradeTickTypes.Offer:
                                    priceTextBlock.Foreground = Application.Current.Resources["sellForeColor"] as SolidColorBrush;
                                    sideTextBlock.Foreground = Application.Current.Resources["sellForeColor"] as SolidColorBrush;
                                    timeTextBlock.Foreground = Application.Current.Resources["sellForeColor"] as SolidColorBrush;
                                    break;
                                case TradeTickTypes.Bid:
                                    priceTextBlock.Foreground = Application.Current.Resources["buyForeColor"] as SolidColorBrush;
                                    sideTextBlock.Foreground = Application.Current.Resources["buyForeColor"] as SolidColorBrush;
                                    timeTextBlock.Foreground = Application.Current.Resources["buyForeColor"] as SolidColorBrush;
                                    break;
                                case TradeTickTypes.None:
                                    priceTextBlock.Foreground = Application.Current.Resources["FXITickerDefaultForeColor"] as SolidColorBrush;
                                    sideTextBlock.Foreground = Application.Current.Resources["FXITickerDefaultForeColor"] as SolidColorBrush;
                                    timeTextBlock.Foreground = Application.Current.Resources["FXITickerDefaultForeColor"] as SolidColorBrush;
                                    break;
                            }

                            priceTextBlock.Text = tickerDataObj.DisplaySellPrice;
                            sideTextBlock.Text = tickerDataObj.DisplayBuyPrice;
                            timeTextBlock.Text = tickerDataObj.DisplayTimestamp;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                        "Exception at TradeTickerView.UpdateUI", ex);
                }
                #endregion

                // Cleared inside the lock. Every other write to updateRequired also holds this
                // lock, so a change requested during the repaint waits and then sets the flag
                // again, and is not lost.
                updateRequired = false;
            }
        }
        
        /// <summary>
        /// Reformats every displayed item and flags a repaint; items still waiting in
        /// tickerDataReceived are not touched.
        /// </summary>
        private void FormatDisplayData()
        {
            lock (tickerDataCollection)
            {
                foreach (TickerData tickerData in tickerDataCollection)
                {
                    tickerData.FormatDisplayData();
                }
                updateRequired = true;
            }
        }
        #endregion
    }

    /// <summary>
    /// Orders items newest first by Timestamp. At equal timestamps, an item whose TradeTick is None
    /// sorts after one that is not None: a market rate x against a Bid trade y gives 1. Two items
    /// of the same kind compare as 0.
    /// </summary>
    internal class TickerDataComparer : IComparer<TickerData>
    {
        public int Compare(TickerData x, TickerData y)
        {
            if (x.Timestamp > y.Timestamp)
                return -1;
            else if (x.Timestamp < y.Timestamp)
                return 1;

            if ((x.TradeTick == TradeTickTypes.None) == (y.TradeTick == TradeTickTypes.None)) return 0;
            if (x.TradeTick == TradeTickTypes.None) return 1;
            if (y.TradeTick == TradeTickTypes.None) return -1;

            return 0;
        }
    }
}

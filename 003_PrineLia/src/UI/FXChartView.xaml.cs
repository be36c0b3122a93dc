/*
 * Shows a foreign-exchange chart for one currency pair that the user picks from a combo box,
 * switching between a live tick chart and a historical bar chart for the period chosen on a
 * toolbar. After login, LoadData fills the pair list and selects a pair, then HandleCcyPairChange
 * points both chart controls at it and raises DealingViewConfigUpdated so a market-data
 * subscription is set up under this view's id. Best-price book updates filtered by that id, and
 * trade ticks filtered by the current pair, arrive on other threads and are marshalled to the UI
 * thread before reaching the tick chart. Choosing a non-tick period starts a worker thread that
 * queries history and hands the result back through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using System.Windows.Media;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.Data;
using BrameVan.Common.RefData;
using System.Threading;
using BrameVan.Portable.Finance;
using BrameVan.Common.OrderManagement;
using System.Windows.Input;
using Options = BrameVan.Common.RefData.Options;
using BrameVan.Common.GridAPI;
using Telerik.Windows.Controls;
using BrameVan;

namespace PrineLia.UI
{
    public partial class FXChartView : UserControl, IDealingViewBase
    {
        /// <summary>
        /// Number of historical bars requested per query; QureyHistoricData passes it into each
        /// HistoricalDataRequest.
        /// </summary>
        private const int DATA_POINTS_COUNT = 200;
        /// <summary>
        /// Created lazily by GetUID and reused, so every config update and every market book lookup
        /// for this view uses the same id.
        /// </summary>
        private string viewId;
        private Brush btnBGColor;
        private Brush btnForeColor;
        /// <summary>
        /// Period whose chart is shown; Tick means the live tick chart, any other value means the
        /// historical chart for that bar size.
        /// </summary>
        private HistoricalDataPeriod selectedPeriod;
        private delegate void UpdateUIDelegate(object DataObject);
        private FXTickChartControl fxTickChartControl;
        private FXHistoricChartControl fxHistoricChartControl;
        /// <summary>
        /// While true, HandleCcyPairChange in both overloads returns early; LoadCcyPairs sets it
        /// while adding pairs to the combo.
        /// </summary>
        protected bool suspendNotifications;
        /// <summary>
        /// Pair that the charts currently show; empty until the first pair change and again after
        /// Reset, and every incoming update is compared with it.
        /// </summary>
        private string currentCcyPair = string.Empty;
        private MarketBestPriceData currentMarketBestPriceData;
        /// <summary>
        /// These three delegates are created in InitializePostLogin and let each update method
        /// queue a call to itself on the UI thread.
        /// </summary>
        private UpdateUIDelegate tickerUIUpdater;
        private UpdateUIDelegate marketDataUIUpdater;
        private UpdateUIDelegate historicDataUIUpdater;

        /// <summary>
        /// Raised by HandleConfigurationChange with a single DealingViewConfigUpdateInfo that
        /// describes the subscription this view needs.
        /// </summary>
        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;
        public event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequested;
        public event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated;
        public event EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequested;

        public FXChartView()
        {
            // Initialize runs after InitializeComponent because it reads the named toolbar buttons
            // and the transition control.
            this.InitializeComponent();
            Initialize();
        }

        public void InitializePostLogin(Control OwnerWindow)
        {
            // Loads the pairs first so a pair is selected before the static update events below
            // are hooked up; passing an empty string selects the first pair.
            this.LoadData(string.Empty);
            this.fxTickChartControl.InitializePostLogin();
            this.fxHistoricChartControl.InitializePostLogin();
            this.tickerUIUpdater = new UpdateUIDelegate(AddTradeTicks);
            this.marketDataUIUpdater = new UpdateUIDelegate(AddMarketData);
            this.historicDataUIUpdater = new UpdateUIDelegate(AddHistoricalData);
            // Both events are static or singleton sources, so ReleaseResources has to remove these
            // handlers again.
            ESPMarketDataBookCollection.MarketBookUpdateAvailable += new ESPMarketDataBookCollection.MarketBookUpdateEventHandler(OnMarketBookUpdateAvailable);
            GridAPIClient.Instance.TradeTickUpdateReceived += new TradeTickUpdateEventHandler(OnTradeTickUpdateReceived);
        }

        public void ApplyTheme()
        {
            // Styles and brushes are read from application resources at call time, so calling this
            // again after a theme switch picks up the new values.
            this.comboCcyPair.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
            this.comboCcyPair.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.btnTick.Style = Application.Current.Resources["ChartButtonStyle"] as Style;
            this.btn1M.Style = Application.Current.Resources["ChartButtonStyle"] as Style;
            this.btn5M.Style = Application.Current.Resources["ChartButtonStyle"] as Style;
            this.btn15M.Style = Application.Current.Resources["ChartButtonStyle"] as Style;
            this.btnHour.Style = Application.Current.Resources["ChartButtonStyle"] as Style;
            this.btn4Hour.Style = Application.Current.Resources["ChartButtonStyle"] as Style;
            this.btnDay.Style = Application.Current.Resources["ChartButtonStyle"] as Style;
            this.btnWeek.Style = Application.Current.Resources["ChartButtonStyle"] as Style;
            btnBGColor = Application.Current.Resources["FXIChartButtonBackColor"] as Brush;
            btnForeColor = Application.Current.Resources["FXIChartButtonForeColor"] as Brush;
            chartToolBarPanel.Background = Application.Current.Resources["fxipTitleBarBackground"] as Brush;
            // The button brushes were refreshed just above, so button states are repainted with
            // them before the chart controls restyle themselves.
            UpdateButtonStates();
            fxTickChartControl.ApplyTheme();
            fxHistoricChartControl.ApplyTheme();
        }

        public virtual void ApplySettings()
        {
            // With nothing selected, nothing is reselected after the reload.
            string currentlySelectedItem = comboCcyPair.SelectedItem == null ? null : comboCcyPair.SelectedItem.ToString();
            // The handler is removed so that clearing and refilling the list does not run
            // HandleCcyPairChange; currentCcyPair stays unchanged, so the charts keep showing the
            // same pair.
            comboCcyPair.SelectedIndexChanged -= OnCcyPairSelectedIndexChanged;
            this.LoadCcyPairs();
            // Looks the previous pair up in the reloaded list; if that pair is no longer offered,
            // FirstOrDefault yields null and the selection is cleared.
            comboCcyPair.SelectedItem = comboCcyPair.Items.OfType<string>().Where(i => i.Equals(currentlySelectedItem)).FirstOrDefault();
            comboCcyPair.SelectedIndexChanged += OnCcyPairSelectedIndexChanged;
        }

        public void HandleNumberFormattingChange()
        {
            fxTickChartControl.FormatDisplayData();
            fxHistoricChartControl.FormatDisplayData();
        }

        public void HandlePreferredProviderChange()
        {
            // Sends the subscription again so GetProvidersForSubscription is evaluated afresh with
            // the new provider setting.
            this.HandleConfigurationChange(DealingViewConfigProperties.PreferredProvider);
        }

        public void DisplayOrderSubmissionStatus(OrderUpdatedEventArgs OrderUpdatedEventArgsObj)
        {
        }

        /// <summary>
        /// The layout records only the selected pair name; RestoreLayout feeds it back through
        /// LoadData.
        /// </summary>
        public FXChartLayout GetLayoutDetails()
        {
            FXChartLayout LayoutObj = new FXChartLayout();
            LayoutObj.CcyPairTenorObj.CcyPairName = comboCcyPair.SelectedItem as string;
            return LayoutObj;
        }

        public void CreateDefaultLayout()
        {
        }

        public void ClearPrices()
        {
            this.fxTickChartControl.ClearData();
            this.fxHistoricChartControl.ClearData();
        }

        public void ReleaseResources()
        {
            GridAPIClient.Instance.TradeTickUpdateReceived -= OnTradeTickUpdateReceived;
            ESPMarketDataBookCollection.MarketBookUpdateAvailable -= OnMarketBookUpdateAvailable;
        }

        public void ChangeCcyPair(string CcyPair)
        {
            // Returns at once when the pair is already selected, and a pair that is not in the
            // list is ignored; otherwise the change is made through the combo's selection, whose
            // SelectedIndexChanged handler drives the chart update.
            if ((comboCcyPair.SelectedItem as string) == CcyPair)
            {
                return;
            }
            if (comboCcyPair.Items.Contains(CcyPair))
            {
                comboCcyPair.SelectedItem = CcyPair;
            }
        }

        #region IDealingViewBase Members

        public FXIViews FXIView
        {
            get { return FXIViews.FXCHART; }
        }

        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
        }

        public void EnablAdvancedTrading(bool Enable)
        {
        }

        /// <summary>
        /// Reloads the pair list and selects SelectedCcyPairText when it is in the list, otherwise
        /// the first item; then applies the selection directly, because HandleCcyPairChange does
        /// nothing when the pair has not changed.
        /// </summary>
        public virtual void LoadData(string SelectedCcyPairText)
        {
            this.LoadCcyPairs();

            if (!string.IsNullOrEmpty(SelectedCcyPairText) && comboCcyPair.Items.Contains(SelectedCcyPairText))
            {
                comboCcyPair.SelectedItem = SelectedCcyPairText;
            }
            else
            {
                comboCcyPair.SelectedItem = comboCcyPair.Items[0];
            }

            this.HandleCcyPairChange(comboCcyPair.SelectedItem as string);
        }

        #endregion IDealingViewBase Members

        /// <summary>
        /// Guards run in this order: empty name, suspended notifications, and an unchanged pair
        /// each return without doing anything. A real change retargets both charts, clears them,
        /// and forces the period back to Tick before announcing the new pair.
        /// </summary>
        protected void HandleCcyPairChange(string CcyPairName)
        {
            if (string.IsNullOrEmpty(CcyPairName))
            {
                return;
            }

            if (suspendNotifications)
            {
                return;
            }

            if (currentCcyPair == CcyPairName)
            {
                return;
            }

            currentCcyPair = CcyPairName;
            fxTickChartControl.ChangeCcyPair(CcyPairName);
            fxHistoricChartControl.ChangeCcyPair(CcyPairName);
            ClearData();

            // Only when the period was not Tick is ProcessPeriodSelectionChange called, to swap
            // the tick chart back in and reset the button highlight; with Tick it would change
            // nothing.
            if (selectedPeriod != HistoricalDataPeriod.Tick)
            {
                selectedPeriod = HistoricalDataPeriod.Tick;
                ProcessPeriodSelectionChange();
            }
            // Calls the parameterless overload, which raises the CurrencyPair config update for
            // the new currentCcyPair.
            HandleCcyPairChange();
        }

        /// <summary>
        /// Can be called from any thread; off the UI thread it queues itself through the dispatcher
        /// with the same argument and returns. Updates are dropped when no pair is current or when
        /// their pair differs from currentCcyPair.
        /// </summary>
        public void AddMarketData(object MarketBestPriceDataObj)
        {
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke(this.marketDataUIUpdater, MarketBestPriceDataObj);
                return;
            }

            MarketBestPriceData bestPriceData = (MarketBestPriceData)MarketBestPriceDataObj;
            if (string.IsNullOrEmpty(this.currentCcyPair))
            {
                return;
            }

            if (this.currentCcyPair != bestPriceData.CcyPair)
            {
                return;
            }

            currentMarketBestPriceData = bestPriceData;
            ChartData tickData = new ChartData();
            // A rate of zero means that side had no price, so it stays unset on the chart point;
            // for example, bid 1.1 with offer 0 sets only BidRate.
            if (bestPriceData.Bid != 0)
            {
                tickData.BidRate = (double)bestPriceData.Bid;
            }
            if (bestPriceData.Offer != 0)
            {
                tickData.OfferRate = (double)bestPriceData.Offer;
            }

            tickData.TimeStamp = bestPriceData.TimeStamp;
            tickData.CcyPair = bestPriceData.CcyPair;
            this.fxTickChartControl.AddMarketData(tickData);
        }

        /// <summary>
        /// Clearing currentCcyPair makes AddMarketData and trade-tick handling ignore updates, and
        /// lets the next HandleCcyPairChange go through even for the same pair.
        /// </summary>
        public void Reset()
        {
            currentCcyPair = string.Empty;
            currentMarketBestPriceData = new MarketBestPriceData();
            ClearData();
        }

        /// <summary>
        /// Only resets the displayed data; event handlers stay attached until ReleaseResources
        /// runs.
        /// </summary>
        public void Close()
        {
            Reset();
        }

        public void RestoreLayout(FXChartLayout LayoutObj)
        {
            // A missing layout or missing pair object falls back to the first pair in the list.
            if (LayoutObj == null || LayoutObj.CcyPairTenorObj == null)
            {
                this.LoadData(string.Empty);
                return;
            }
            this.LoadData(LayoutObj.CcyPairTenorObj.CcyPairName);
        }

        /// <summary>
        /// Returns the combo's current text, which can differ from the selected item while the user
        /// is typing; returns an empty string when the text is null or empty.
        /// </summary>
        public string GetCcyPair()
        {
            string ccyPairText = string.Empty;
            if (!string.IsNullOrEmpty(comboCcyPair.Text))
            {
                ccyPairText = comboCcyPair.Text;
            }
            return ccyPairText;
        }

        public void SetFocus()
        {
            comboCcyPair.Focus();
        }

        #region Private Methods

        /// <summary>
        /// Empties the combo and refills it from the options' pair list. suspendNotifications is
        /// set while items are added and cleared in finally, so a failure while reading the list
        /// does not leave notifications blocked.
        /// </summary>
        private void LoadCcyPairs()
        {
            if (comboCcyPair.Items != null && comboCcyPair.Items.Count > 0)
            {
                comboCcyPair.Items.Clear();
            }

            // When the options object is missing or of another type, the combo is simply left
            // empty.
            Options optionsObj = AppData.OptionsObj as Options;
            try
            {
                if (optionsObj != null)
                {
                    this.suspendNotifications = true;
                    List<string> ccyPairList = optionsObj.FXIOptionsObj.GetCcyPairList();
                    foreach (var ccyPair in ccyPairList)
                    {
                        comboCcyPair.Items.Add(ccyPair);
                    }
                }
            }
            finally
            {
                this.suspendNotifications = false;
            }
        }

        private void ClearData()
        {
            fxTickChartControl.ClearData();
            fxHistoricChartControl.ClearData();
        }

        /// <summary>
        /// Hands a list of ChartData to the tick chart, queuing itself on the UI thread first when
        /// called from another thread.
        /// </summary>
        private void AddTradeTicks(object TradeTicks)
        {
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke(this.tickerUIUpdater, TradeTicks);
                return;
            }

            this.fxTickChartControl.AddTradeTicks(TradeTicks as List<ChartData>);
        }

        /// <summary>
        /// Tags each toolbar button with its period so OnPeriodClick can read the selection from
        /// the sender, then shows the tick chart before subscribing to control events.
        /// </summary>
        protected virtual void Initialize()
        {
            fxTickChartControl = new FXTickChartControl();
            fxHistoricChartControl = new FXHistoricChartControl();
            // Each swap of radTransition.Content animates over one second.
            radTransition.Duration = new TimeSpan(0, 0, 0, 1, 0);
            btnTick.Tag = HistoricalDataPeriod.Tick;
            btn1M.Tag = HistoricalDataPeriod.OneMinute;
            btn5M.Tag = HistoricalDataPeriod.FiveMinutes;
            btn15M.Tag = HistoricalDataPeriod.FifteenMinutes;
            btnHour.Tag = HistoricalDataPeriod.OneHour;
            btn4Hour.Tag = HistoricalDataPeriod.FourHours;
            btnDay.Tag = HistoricalDataPeriod.OneDay;
            btnWeek.Tag = HistoricalDataPeriod.OneWeek;
            btnBGColor = Application.Current.Resources["FXIChartButtonBackColor"] as Brush;
            btnForeColor = Application.Current.Resources["FXIChartButtonForeColor"] as Brush;
            // With Tick selected, ProcessPeriodSelectionChange only repaints the buttons and shows
            // the tick chart; no history query is started.
            selectedPeriod = HistoricalDataPeriod.Tick;
            ProcessPeriodSelectionChange();
            SubscribeToControlEvents();
        }

        private void SubscribeToControlEvents()
        {
            this.comboCcyPair.SelectedIndexChanged += this.OnCcyPairSelectedIndexChanged;
            this.comboCcyPair.ItemNotFoundInList += this.OnCcyPairItemNotFoundInList;
            this.btnTick.Click += this.OnPeriodClick;
            this.btn15M.Click += this.OnPeriodClick;
            this.btn1M.Click += this.OnPeriodClick;
            this.btn4Hour.Click += this.OnPeriodClick;
            this.btn5M.Click += this.OnPeriodClick;
            this.btnDay.Click += this.OnPeriodClick;
            this.btnHour.Click += this.OnPeriodClick;
            this.btnWeek.Click += this.OnPeriodClick;
            this.GotFocus += OnChartViewGotFocus;
            this.MouseLeftButtonUp += OnChartViewMouseLeftButtonUp;
        }

        /// <summary>
        /// Returns the tick chart for Tick and the historical chart for every other period.
        /// </summary>
        private object GetDisplayControl()
        {
            object displayControlObj = fxTickChartControl;
            if (selectedPeriod != HistoricalDataPeriod.Tick)
            {
                displayControlObj = fxHistoricChartControl;
            }
            return displayControlObj;
        }

        /// <summary>
        /// First paints every toolbar child of exact type RadButton with the default brushes, then
        /// gives the button for selectedPeriod the selected brushes, so exactly one period button
        /// looks active.
        /// </summary>
        private void UpdateButtonStates()
        {
            foreach (UIElement btnElement in chartToolBarPanel.Children)
            {
                // The comparison is on the exact type, so subclasses of RadButton are not
                // repainted here.
                if (btnElement.GetType() == typeof(RadButton))
                {
                    RadButton radBtn = btnElement as RadButton;
                    radBtn.Foreground = btnForeColor;
                    radBtn.Background = btnBGColor;
                }
            }

            RadButton btnSelected = null;
            switch (selectedPeriod)
            {
                case HistoricalDataPeriod.Tick:
                    btnSelected = this.btnTick;
                    break;
                case HistoricalDataPeriod.OneMinute:
                    btnSelected = this.btn1M;
                    break;
                case HistoricalDataPeriod.FifteenMinutes:
                    btnSelected = this.btn15M;
                    break;
                case HistoricalDataPeriod.FiveMinutes:
                    btnSelected = this.btn5M;
                    break;
                case HistoricalDataPeriod.OneHour:
                    btnSelected = this.btnHour;
                    break;
                case HistoricalDataPeriod.FourHours:
                    btnSelected = this.btn4Hour;
                    break;
                case HistoricalDataPeriod.OneDay:
                    btnSelected = this.btnDay;
                    break;
                case HistoricalDataPeriod.OneWeek:
                    btnSelected = this.btnWeek;
                    break;
            }
            if (btnSelected != null)
            {
                btnSelected.Foreground = Application.Current.Resources["FXIChartSelectedToolbarButtonForeColor"] as Brush;
                btnSelected.Background = Application.Current.Resources["FXIChartSelectedToolbarButtonBG"] as Brush;
            }
        }

        /// <summary>
        /// The id is created on first use and cached, so later calls return the same value.
        /// </summary>
        private string GetUID()
        {
            if (String.IsNullOrEmpty(viewId))
            {
                viewId = CommonUtils.CreateUniqueViewIdentifier();
            }
            return viewId;
        }

        /// <summary>
        /// Raises the CurrencyPair config update unless notifications are suspended or no pair is
        /// current.
        /// </summary>
        private void HandleCcyPairChange()
        {
            if (suspendNotifications)
            {
                return;
            }

            if (string.IsNullOrEmpty(currentCcyPair))
            {
                return;
            }

            this.HandleConfigurationChange(DealingViewConfigProperties.CurrencyPair);
        }

        /// <summary>
        /// Builds one subscription description for currentCcyPair: spot tenor, base currency as
        /// dealt currency, streaming with depth, tagged with this view's id so that the returning
        /// book updates can be matched in OnMarketBookUpdateAvailable.
        /// </summary>
        private void HandleConfigurationChange(DealingViewConfigProperties ModifiedProperty)
        {
            DealingViewConfigUpdateInfo configUpdateInfo = new DealingViewConfigUpdateInfo();
            configUpdateInfo.ID = GetUID();
            configUpdateInfo.ModifiedProperty = ModifiedProperty;
            configUpdateInfo.CcyPair = currentCcyPair;
            // Metal pairs use a dealt amount of 1,000 and all other pairs 1,000,000.
            if (AppData.IsMetalCurrencyPair(currentCcyPair))
            {
                configUpdateInfo.DealtAmount = (decimal)1000;
            }
            else
            {
                configUpdateInfo.DealtAmount = (decimal)1000000;
            }
            configUpdateInfo.ProviderList = this.GetProvidersForSubscription();
            CurrencyPair ccyPairObj = new CurrencyPair(currentCcyPair);
            configUpdateInfo.DealtCcy = ccyPairObj.BaseCurrency; ;
            configUpdateInfo.Tenor = "SPOT";
            configUpdateInfo.FXIView = FXIViews.FXCHART;
            configUpdateInfo.MarketDataViewType = MarketDataViewTypes.StreamingWithDepth;
            DealingViewConfigUpdateEventArgs arg = new DealingViewConfigUpdateEventArgs();
            arg.DealingViewConfigUpdateList = new DealingViewConfigUpdateInfo[] { configUpdateInfo };
            // The event is raised only when something has subscribed; otherwise the update is
            // dropped.
            if (this.DealingViewConfigUpdated != null)
            {
                this.DealingViewConfigUpdated(this, arg);
            }
        }

        /// <summary>
        /// Returns a one-item list holding the test-mode preferred provider when test mode is
        /// enabled and that provider is set; otherwise null.
        /// </summary>
        private List<string> GetProvidersForSubscription()
        {
            Options optionsObj = AppData.OptionsObj as Options;
            if (AppData.UserPermissionsObj.EnableTestMode && (!string.IsNullOrEmpty(optionsObj.FXIOptionsObj.TestModePreferredProvider)))
            {
                return new List<string>() { optionsObj.FXIOptionsObj.TestModePreferredProvider };
            }
            return null;
        }

        /// <summary>
        /// Repaints the buttons and swaps the visible chart; for a historical period it also
        /// disables the toolbar, clears and shows loading, then queries history on a new thread so
        /// the UI thread is not blocked.
        /// </summary>
        private void ProcessPeriodSelectionChange()
        {
            UpdateButtonStates();
            this.radTransition.Content = GetDisplayControl();
            if (selectedPeriod != HistoricalDataPeriod.Tick)
            {
                // The toolbar stays disabled until AddHistoricalData or the error path in
                // QureyHistoricData enables it again, which prevents a second query from starting
                // while one is running.
                DisableToolBar();
                fxHistoricChartControl.ClearData();
                fxHistoricChartControl.ShowLoading();
                Thread historyThread = new Thread(QureyHistoricData);
                historyThread.Start();
            }
        }

        /// <summary>
        /// Runs on the worker thread and reads currentCcyPair and selectedPeriod as they are when
        /// it runs. On success the result goes to AddHistoricalData, which marshals to the UI
        /// thread; on failure the error is logged and only the toolbar is re-enabled.
        /// </summary>
        private void QureyHistoricData()
        {
            try
            {
                HistoricalDataRequest historicalDataReq = new HistoricalDataRequest(currentCcyPair, selectedPeriod, DATA_POINTS_COUNT);
                HistoricalDataCollection historicalDataCollection = GridAPIClient.Instance.QueryHistoricalData(historicalDataReq);
                this.AddHistoricalData(historicalDataCollection);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXChartView:QureyHistoricData", ex);
                this.Dispatcher.BeginInvoke(new Action(EnableToolBar));
            }
        }

        private void EnableToolBar()
        {
            toolbarContentControl.IsEnabled = true;
        }

        private void DisableToolBar()
        {
            toolbarContentControl.IsEnabled = false;
        }

        /// <summary>
        /// Queues itself on the UI thread when needed, then re-enables the toolbar before handing
        /// the collection to the historical chart.
        /// </summary>
        private void AddHistoricalData(object ListObj)
        {
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke(this.historicDataUIUpdater, ListObj);
                return;
            }

            EnableToolBar();
            this.fxHistoricChartControl.AddHistoricalData(ListObj as HistoricalDataCollection);
        }

        /// <summary>
        /// Copies the selected pair into the shared FX options so other parts of the application
        /// can see which pair this view last had active; any exception is logged and swallowed.
        /// </summary>
        private void SetActiveCcyPairInOptions()
        {
            if (AppData.OptionsObj == null)
            {
                return;
            }
            try
            {
                if (comboCcyPair.SelectedItem != null)
                {
                    string currentCcyPairText = comboCcyPair.SelectedItem.ToString();
                    BrameVan.Common.RefData.FXIOptions fxiOptions = (AppData.OptionsObj as Options).FXIOptionsObj;
                    if (fxiOptions.SelectedCcyPair != currentCcyPairText)
                    {
                        fxiOptions.SelectedCcyPair = currentCcyPairText;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXChartView:SetActiveCcyPairInOptions", ex);
            }
        }

        #endregion Private Methods

        #region EventHandlers

        /// <summary>
        /// Uses the combo's Text rather than its SelectedItem as the pair name.
        /// </summary>
        protected void OnCcyPairSelectedIndexChanged(object sender, EventArgs e)
        {
            this.HandleCcyPairChange(this.comboCcyPair.Text);
        }

        /// <summary>
        /// Shows a warning alert for text that matches no listed pair and sets Cancel so the combo
        /// rejects the entry.
        /// </summary>
        protected void OnCcyPairItemNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            e = new FXIComboBoxValidateEventArgs();
            string invalidCcyPairMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_ESP_CCY_PAIR_NOT_VALID");
            string title = ApplicationInfo.ApplicatiionTitle;
            FXIAlertWindow alertWindow = new FXIAlertWindow(title, invalidCcyPairMsg, AlertImages.Warning);
            alertWindow.ShowValidationError(null, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);
            e.Cancel = true;
        }

        /// <summary>
        /// Called for book updates of many views; returns unless this view's id is among the
        /// updated keys. It takes the top entry on each side of the book, falls back to zero and
        /// "--" where a side is empty, and forwards the best prices to AddMarketData.
        /// </summary>
        private void OnMarketBookUpdateAvailable(object sender, Dictionary<string, int> UpdatedViewIds)
        {
            if (UpdatedViewIds.ContainsKey(GetUID()) == false)
            {
                return;
            }

            // GetUID above has already set viewId, so the field can be used directly here.
            MarketDataBook mktDataBoook = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(this.viewId);
            if (mktDataBoook == null)
            {
                return;
            }
            decimal bidRate = 0;
            string bidPips = "--";
            string bidProvider = "--";
            // Each side is read in its own try block, so a failure on the bid side still lets the
            // offer side be shown.
            try
            {
                if (mktDataBoook.BidRates.Count > 0)
                {
                    DataSrcRate bidRt = mktDataBoook.BidRates[0];

                    if (bidRt.FXQuoteObj != null)
                    {
                        bidRate = bidRt.FXQuoteObj.Rate;
                        // BigFigure and Pips are joined as strings to form the display figure.
                        bidPips = bidRt.BigFigure + bidRt.Pips;
                        bidProvider = bidRt.ProviderName;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception while extracting bid price in FXChartView.OnMarketBookUpdateAvailable", ex);
            }

            decimal offRate = 0;
            string offPips = "--";
            string offProvider = "--";
            try
            {
                if (mktDataBoook.OfferRates.Count > 0)
                {
                    DataSrcRate offerRt = mktDataBoook.OfferRates[0];

                    if (offerRt.FXQuoteObj != null)
                    {
                        offRate = offerRt.FXQuoteObj.Rate;
                        offPips = offerRt.BigFigure + offerRt.Pips;
                        offProvider = offerRt.ProviderName;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception while extracting offer price in FXChartView.OnMarketBookUpdateAvailable", ex);
            }

            // Skips the update when neither side produced a rate, so an empty book adds no point
            // to the chart.
            if ((offRate == 0) && (bidRate == 0))
            {
                return;
            }
            MarketBestPriceData marketBestPriceData = new MarketBestPriceData(mktDataBoook.CcyPair, bidRate, bidPips, bidProvider, offRate, offPips, offProvider, mktDataBoook.TimeStamp);
            this.AddMarketData(marketBestPriceData);
        }

        /// <summary>
        /// Keeps only ticks for the current pair and maps each to a chart point on one side: a buy
        /// trade sets BidTradeTick, any other sets OfferTradeTick. For example, three messages of
        /// which two match give a list of two points; when none match, an empty list is still
        /// passed on.
        /// </summary>
        private void OnTradeTickUpdateReceived(object sender, TradeTickUpdateEventArgs e)
        {
            // The user permission can turn trade ticks off entirely, in which case the whole batch
            // is ignored.
            if (AppData.UserPermissionsObj.ExcludeTradeTicks)
            {
                return;
            }

            List<ChartData> tradeTickList = new List<ChartData>();
            for (int i = 0; i < e.TradeTickMessageCollection.Length; i++)
            {
                TradeTickMessage tickMsg = e.TradeTickMessageCollection[i];
                if (tickMsg.CcyPair != this.currentCcyPair)
                {
                    continue;
                }

                ChartData tickData = new ChartData();
                if (tickMsg.BuyTrade)
                {
                    tickData.BidTradeTick = (double)tickMsg.Price;
                }
                else
                {
                    tickData.OfferTradeTick = (double)tickMsg.Price;
                }
                tradeTickList.Add(tickData);
            }
            this.fxTickChartControl.AddTradeTicks(tradeTickList);
        }

        /// <summary>
        /// Ignores buttons without a period tag and clicks on the period already shown, so clicking
        /// the active button does not start another history query.
        /// </summary>
        private void OnPeriodClick(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn.Tag == null)
            {
                return;
            }

            HistoricalDataPeriod newSelection = (HistoricalDataPeriod)btn.Tag;
            if (newSelection == selectedPeriod)
            {
                return;
            }
            selectedPeriod = newSelection;
            ProcessPeriodSelectionChange();
        }

        /// <summary>
        /// Focus and a left-button release both mark this view's pair as the active one in the
        /// options.
        /// </summary>
        private void OnChartViewGotFocus(object sender, RoutedEventArgs e)
        {
            SetActiveCcyPairInOptions();
        }

        private void OnChartViewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetActiveCcyPairInOptions();
        }

        #endregion EventHandlers
    }
}

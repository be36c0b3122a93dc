/*
 * Hosts the market-maker workspace of a dealing page. Initialize stores the owning
 * DealingPageControl, and InitializePostLogin then wires that page's currency-pair combo and risk
 * toggle, the chart, ladder and panel children, and the risk-warehouse and order-book events. It
 * also starts the five price data stores on a background task and fills the pair list. A chosen or
 * restored pair flows through HandleCcyPairChange into every child view and back into the user
 * options. Handlers that may be called off the UI thread re-post themselves to the dispatcher
 * before touching controls. Provider logos are downloaded by a BackgroundWorker and merged into
 * application resources as bitmaps.
 */
using PrineLia.MarketMaker.UI;
using BrameVan.Common.Data;
using BrameVan.Common.Data.MarketMaker;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using static BrameVan.Common.OrderManagement.OrderBook;
using BrameVan.Common.RefData;
using BrameVan.Common.Subscriptions;
using BrameVan.Common.Utils;
using BrameVan.Portable;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using BrameVan;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for MarketMakerControl.xaml
    /// </summary>
    public partial class MarketMakerControl
    {
        public MarketMakerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forces a synchronous measure, arrange and layout pass at the given size. It does nothing
        /// unless both dimensions are positive, so a collapsed container (width 0) leaves the last
        /// layout in place.
        /// </summary>
        public void ResizeLayout(double ContainerWidth, double ContainerHeight)
        {
            if (ContainerWidth > 0 && ContainerHeight > 0)
            {
                Size newSize = new Size(ContainerWidth, ContainerHeight);
                this.Measure(newSize);
                this.Arrange(new Rect(new Point(), newSize));
                this.UpdateLayout();
            }
        }

        /// <summary>
        /// Must run after Initialize, because dealingPageControl is read here. Both global objects
        /// are cast with `as`. A configuration object of another type gives null, and the call on
        /// the next line then throws; a null userOptions is tolerated by several handlers.
        /// </summary>
        public void InitializePostLogin(IMarketBookSubscriptionManager SubscriptionManager)
        {
            // Starts the logo download first so it runs in the background while the rest of the
            // setup proceeds.
            DownloadProviderLogos();
            userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            mmConfiguration = BrameVan.Portable.GlobalData.AppData.MarketMakerConfigurationObj as MarketMakerConfiguration;
            mmConfiguration.SubscribeForUpdates();

            espMarketBookSubscriber = SubscriptionManager;
            orderBookManager = dealingPageControl.OrderBookManagerObj as OrderBookManagerController;

            fxMarketMakerChartView.DealingViewConfigUpdated +=
                OnDealingViewConfigUpdated;
            fxMarketMakerChartView.InitializePostLogin(fxiChartPanel);

            dealingPageControl.comboMMCcyPairs.SelectedIndexChanged += OnCcyPairSelectedIndexChanged;
            dealingPageControl.comboMMCcyPairs.ItemNotFoundInList += OnCcyPairItemNotFoundInList;
            // Removing a handler first and re-adding it in finally keeps exactly one subscription
            // if this method runs more than once. Removing a handler that was never added is a
            // no-op for ordinary events, and the catch discards anything the removal throws.
            try
            {
                dealingPageControl.buttonToggleRisk.Checked -= OnRiskToggleButtonChecked;
                dealingPageControl.buttonToggleRisk.Unchecked -= OnRiskToggleButtonUnChecked;
            }
            catch (Exception)
            {

            }
            finally
            {
                dealingPageControl.buttonToggleRisk.Checked += OnRiskToggleButtonChecked;
                dealingPageControl.buttonToggleRisk.Unchecked += OnRiskToggleButtonUnChecked;
            }
            

            SubscibeToDataEvents();

            // The five stores initialize in this order on a separate task that is started and not
            // awaited. The remaining setup, including the settings read below, can therefore run
            // before the stores have finished.
            Task threadForDataIntitalization = new Task(() =>
            {
                RiskWarehouseDataStore.GetInstance().Intialize();
                MarketPricesDataStore.GetInstance().Intialize();
                SkewedPricesDataStore.GetInstance().Intialize();
                CorePricesDataStore.GetInstance().Intialize();
                CustomerPricesDataStore.GetInstance().Intialize();
            });
            threadForDataIntitalization.Start();
            // Same remove-then-add pattern, but with no catch: an exception from the removal still
            // re-adds in finally and then propagates out of this method.
            try
            {
                fxMarketMakerLadderView.DealingViewConfigUpdated -= OnDealingViewConfigUpdated;
                fxMarketMakerLadderView.OrderSubmissionRequested -= OnOrderSubmissionRequested;
            }
            finally
            {
                fxMarketMakerLadderView.DealingViewConfigUpdated += OnDealingViewConfigUpdated;
                fxMarketMakerLadderView.OrderSubmissionRequested += OnOrderSubmissionRequested;
            }
            fxMarketMakerLadderView.InitializePostLogin(fxiLadderPanel);
			
			// The response handler is attached before the subscription request is sent, so the
			// reply to that request reaches it.
			GridAPIClient.Instance.MarketMakerSubscriptionResponseReceived += OnMarketMakerSubscriptionResponseReceived;
            GridAPIClient.Instance.SubscribeForMarketMakerUpdates();

            mmConfiguration.SelectedCcyPairsUpdated += OnSelectedCcyPairsUpdated;
            mmLiquidityManager.InitializePostLogin(liquidityManagerPanel);
            mmPriceSkew.InitializePostLogin(priceSkewPanel);
            mmCorePrices.InitializePostLogin(corePricesPanel);
            mmCustomerSpreads.InitializePostLogin(customerSpreadsPanel);
            mmChannelManager.InitializePostLogin();
            riskWarehouseSummary.InitializePostLogin(riskWarehousePanel);
            // Seeds the risk-warehouse pair list from whatever settings the store already holds.
            // If none are available yet, the later RiskPolicyRulesUpdated event calls the same
            // method again.
            HandleRiskWarehouseSettingsUpdated();
            // Runs last so every child view has been initialized before HandleCcyPairChange pushes
            // the selected pair into them.
            LoadCcypairCombo();
        }

        /// <summary>
        /// Only a failed subscription response is logged; a successful one is ignored.
        /// </summary>
        private void OnMarketMakerSubscriptionResponseReceived(object sender, ResponseEventArgs e)
        {
            if (!e.Successful)
            {
                MessageLogger.Instance.LogMessage("MarketMaker: Subscribe for MarketMaker Updates call failed.");
            }
        }

        /// <summary>
        /// Stores the owning page. Every method that uses the page's combo, toggle or label depends
        /// on this having been called first.
        /// </summary>
        public void Initialize(DealingPageControl Owner)
        {
            dealingPageControl = Owner;
        }

        /// <summary>
        /// Forwards the mode to the summary and two panels only; activeRiskMode is not changed
        /// here.
        /// </summary>
        public void TurnOnRiskMode()
        {
            riskWarehouseSummary.TurnOnRiskMode();
            mmPriceSkew.HandleRiskModeChange(RiskModes.RiskModeOn);
            mmCorePrices.HandleRiskModeChange(RiskModes.RiskModeOn);
        }
        public void TurnOffRiskMode()
        {
            riskWarehouseSummary.TurnOffRiskMode();
            mmPriceSkew.HandleRiskModeChange(RiskModes.RiskModeOff);
            mmCorePrices.HandleRiskModeChange(RiskModes.RiskModeOff);

        }
        /// <summary>
        /// Detaches the handlers attached in InitializePostLogin and SubscibeToDataEvents before
        /// releasing the children and then the shared data stores. The stores are obtained through
        /// GetInstance, so releasing them here affects every other user of those instances.
        /// </summary>
        public void ReleaseResources()
        {
            dealingPageControl.comboMMCcyPairs.SelectedIndexChanged -= OnCcyPairSelectedIndexChanged;
            dealingPageControl.comboMMCcyPairs.ItemNotFoundInList -= OnCcyPairItemNotFoundInList;

            fxMarketMakerChartView.DealingViewConfigUpdated -=
                OnDealingViewConfigUpdated;
            fxMarketMakerLadderView.DealingViewConfigUpdated -= OnDealingViewConfigUpdated;
            fxMarketMakerLadderView.OrderSubmissionRequested -= OnOrderSubmissionRequested;
            mmLiquidityManager.DealingViewConfigUpdated -=
                OnDealingViewConfigUpdated;

            RiskWarehouseDataStore.GetInstance().RiskWarehouseSettingsUpdated -= OnRiskWarehouseSettingsUpdated;
            RiskWarehouseDataStore.GetInstance().RiskPolicyRulesUpdated -= OnRiskPolicyRulesUpdated;
            RiskWarehouseDataStore.GetInstance().RiskWarehouseSessionDisconnected -= OnRiskWarehouseSessionDisconnected;
            RiskWarehouseDataStore.GetInstance().RiskWarehouseSessionRestored -= OnRiskWarehouseSessionRestored;
            ESPOrderBookInstance.OrderSubmitted -= OnOrderSubmitted;
            ESPOrderBookInstance.OrderSubmissionFailed -= OnOrderSubmissionFailed;
            riskWarehouseSummary.ReleaseResources();
            fxMarketMakerChartView.ReleaseResources();
            fxMarketMakerLadderView.ReleaseResources();
            mmLiquidityManager.ReleaseResources();
            mmPriceSkew.ReleaseResources();
            mmCorePrices.ReleaseResources();
            mmCustomerSpreads.ReleaseResources();
            mmChannelManager.ReleaseResources();
            RiskWarehouseDataStore.GetInstance().ReleaseResources();
            MarketPricesDataStore.GetInstance().ReleaseResources();
            SkewedPricesDataStore.GetInstance().ReleaseResources();
            CorePricesDataStore.GetInstance().ReleaseResources();
            CustomerPricesDataStore.GetInstance().ReleaseResources();
        }

        /// <summary>
        /// A single try covers every call, so an exception from one panel skips theming for all the
        /// panels after it and is only logged.
        /// </summary>
        public void ApplyTheme()
        {
            try
            {
                liquidityManagerPanel.ApplyTheme();
                priceSkewPanel.ApplyTheme();
                corePricesPanel.ApplyTheme();
                customerSpreadsPanel.ApplyTheme();
                riskWarehousePanel.ApplyTheme();
                fxiLadderPanel.ApplyTheme();
                fxiChartPanel.ApplyTheme();
                fxMarketMakerChartView.ApplyTheme();
                riskWarehouseSummary.ApplyTheme();
                fxMarketMakerLadderView.ApplyTheme();
                mmLiquidityManager.ApplyTheme();
                mmPriceSkew.ApplyTheme();
                mmCorePrices.ApplyTheme();
                mmCustomerSpreads.ApplyTheme();
                mmChannelManager.ApplyTheme();
            }
            catch (Exception eApplyThemeError)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at MarketMaker.Theme", eApplyThemeError);
            }
        }
        public void HandleNumberFormattingChange()
        {
            fxMarketMakerChartView.HandleNumberFormattingChange();
            fxMarketMakerLadderView.HandleNumberFormattingChange();
        }
        /// <summary>
        /// Configuration and data stores take the new settings before the views do.
        /// </summary>
        public  void ApplySettings()
        {
            mmConfiguration.ApplySettings();
            RiskWarehouseDataStore.GetInstance().ApplySettings();
            MarketPricesDataStore.GetInstance().ApplySettings();
            SkewedPricesDataStore.GetInstance().ApplySettings();
            CorePricesDataStore.GetInstance().ApplySettings();
            CustomerPricesDataStore.GetInstance().ApplySettings();

            fxMarketMakerLadderView.ApplySettings();
            mmLiquidityManager.ApplySettings();
            mmPriceSkew.ApplySettings();
            mmCorePrices.ApplySettings();
            mmCustomerSpreads.ApplySettings();
            mmChannelManager.ApplySettings();
            riskWarehouseSummary.ApplySettings();

          
        }

        /// <summary>
        /// Clears views first, then data stores, then configuration. The logo dictionary is
        /// detached from application resources only when it holds images and is currently merged.
        /// Its contents are kept; DownloadProviderLogosCompleted empties it before refilling.
        /// </summary>
        public void Clear()
        {
            riskWarehouseSummary.Clear();
            fxMarketMakerChartView.ClearPrices();
            fxMarketMakerLadderView.ClearPrices();
            mmLiquidityManager.Clear();
            mmPriceSkew.Clear();
            mmCorePrices.ClearPrices();
            mmCustomerSpreads.ClearPrices();
            mmChannelManager.Clear();

            RiskWarehouseDataStore.GetInstance().Clear();
            MarketPricesDataStore.GetInstance().Clear();
            SkewedPricesDataStore.GetInstance().Clear();
            CorePricesDataStore.GetInstance().Clear();
            CustomerPricesDataStore.GetInstance().Clear();
            mmConfiguration.Clear();
            if (imagesResourceDictionary.Count != 0 &&
                Application.Current.Resources.MergedDictionaries.Contains(imagesResourceDictionary))
            {
                Application.Current.Resources.MergedDictionaries.Remove(imagesResourceDictionary);
            }
        }
        #region Events

        /// <summary>
        /// The out argument is always assigned and always cancelled, so text that is not in the
        /// list is always rejected. The alert is shown only when the combo has items; with an empty
        /// list the rejection is silent.
        /// </summary>
        private void OnCcyPairItemNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            e = new FXIComboBoxValidateEventArgs();
            string strMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ESP_CCY_PAIR_NOT_VALID");
            string strHeader = BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle;

            if (dealingPageControl.comboMMCcyPairs.Items != null && dealingPageControl.comboMMCcyPairs.Items.Count > 0)
            {
                FXIAlertWindow windowValidationError = new FXIAlertWindow(strHeader, strMessage,
                    AlertImages.INFORMATION);
                windowValidationError.ShowValidationError(null, ValidationErrorWindowButtons.None,
                    ValidationErrorWindowButtons.None);
            }

            e.Cancel = true;
        }

        private void OnCcyPairSelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Set while LoadCcypairCombo repopulates the combo, so selection changes caused by
            // refilling are ignored here; LoadCcypairCombo applies the pair itself.
            if (suspendNotifications)
                return;

            var control = sender as FXIComboBox;
            if (control == null)
                return;

            HandleCcyPairChange(control.Text);
        }

        private void OnDealingViewConfigUpdated(object sender,
            DealingViewConfigUpdateEventArgs e)
        {
            // Turns the changed view configuration into a subscription request and pushes it to
            // the market-book subscriber given to InitializePostLogin.
            espMarketBookSubscriber.Update(MainWindowHelper.CreateSubscriptionRequestData(e.DealingViewConfigUpdateList));
        }

        private void OnOrderSubmissionRequested(object sender, OrderSubmitRequestEventArgs e)
        {
            // The order is dropped only when options exist and trading is switched off. With null
            // options the order is submitted.
            if (userOptions != null && !userOptions.FXIOptionsObj.IsTradingEnabledByUser)
            {
                MessageLogger.Instance.LogMessage("Ignoring Order Submission, User Disabled Trading.");
                return;
            }
            orderBookManager.SubmitOrder(e.OrderRequestObj);
        }

        private void OnRiskWarehouseSettingsUpdated(object sender, EventArgs e)
        {
        }

        private void OnRiskWarehouseSessionRestored(object sender, EventArgs e)
        {
            HandleRiskWarehouseSessionRestored();
        }

        private void OnRiskWarehouseSessionDisconnected(object sender, EventArgs e)
        {
            HandleRiskWarehouseSessionDisconnected();
        }
        private void OnRiskPolicyRulesUpdated(object sender, EventArgs e)
        {
            HandleRiskWarehouseSettingsUpdated();
        }

        private void OnOrderSubmitted(object sender, OrderUpdatedEventArgs e)
        {
           
            // Success and failure both go to the same ladder method; it receives the event
            // arguments and shows the result from them.
            fxMarketMakerLadderView.DisplayOrderSubmissionStatus(e);
        }

        private void OnOrderSubmissionFailed(object sender, OrderUpdatedEventArgs e)
        {
            fxMarketMakerLadderView.DisplayOrderSubmissionStatus(e);
        }

        private void OnSelectedCcyPairsUpdated(object sender, EventArgs e)
        {
            try
            {
                LoadCcypairCombo();
            }
            catch (Exception eCcyPairUpdated)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at MarketMakerControl.OnSelectedCcyPairsUpdated", eCcyPairUpdated);
            }
        }

        /// <summary>
        /// External RiskModeUpdated listeners are notified on every report, even when the mode has
        /// not changed. The two panels are notified only on a change. For example, with
        /// activeRiskMode at RiskModeOn after a pair switch, a report of RiskModeOn is only
        /// forwarded, while RiskModeOff updates the field and refreshes both panels.
        /// </summary>
        private void OnRiskModeUpdated(object sender, RiskModes ActiveRiskMode)
        {
            if (RiskModeUpdated != null)
            {
                RiskModeUpdated(this, ActiveRiskMode);
            }
            
            if (activeRiskMode != ActiveRiskMode)
            {
                activeRiskMode = ActiveRiskMode;
                mmCorePrices.HandleRiskModeChanged();
                mmPriceSkew.HandleRiskModeChanged();
            }
        }

        private void OnRiskToggleButtonChecked(object sender, RoutedEventArgs e)
        {
            if (userOptions == null)
            {
                return;
            }
        }

        private void OnRiskToggleButtonUnChecked(object sender, RoutedEventArgs e)
        {
            if (userOptions == null)
            {
                return;
            }
        }

        #endregion

        #region PrivateMethods
        /// <summary>
        /// Re-posts itself to the dispatcher when called off the UI thread, for example from
        /// SelectedCcyPairsUpdated. It sorts the configured pairs, refills the combo with
        /// notifications suspended, and then shows the stored pair if it is in the list, otherwise
        /// the first entry. For example, pairs USDJPY and EURUSD sort to EURUSD, USDJPY; a stored
        /// GBPUSD is not present, so EURUSD is shown.
        /// </summary>
        private void LoadCcypairCombo()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(LoadCcypairCombo), null);
                return;
            }

            try
            {
                var ccyPairs = mmConfiguration.GetCcyPairs();
                ccyPairs.Sort();
                var storedCcyPair = userOptions.ICCOptionsObj.MarketMakerOptionsObj.SelectedCcyPair;
                dealingPageControl.comboMMCcyPairs.Items.Clear();
                suspendNotifications = true;

                foreach (string i in ccyPairs)
                {
                    dealingPageControl.comboMMCcyPairs.Items.Add(i);
                }
                if (!string.IsNullOrEmpty(storedCcyPair) && dealingPageControl.comboMMCcyPairs.Items.Contains(storedCcyPair))
                {
                    dealingPageControl.comboMMCcyPairs.EditableTextBox.Text = storedCcyPair;
                }
                else if (dealingPageControl.comboMMCcyPairs.Items.Count > 0)
                {
                    dealingPageControl.comboMMCcyPairs.EditableTextBox.Text = dealingPageControl.comboMMCcyPairs.Items[0] as string;
                }
            }
            catch (Exception eCcyPairsLoad)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at MarketMakerControl.LoadCcypairCombo", eCcyPairsLoad);
            }
            finally
            {
                // Runs even after a logged exception: it saves whatever text is displayed
                // (possibly empty) as the stored pair and re-enables notifications.
                userOptions.ICCOptionsObj.MarketMakerOptionsObj.SelectedCcyPair = dealingPageControl.comboMMCcyPairs.EditableTextBox.Text;
                suspendNotifications = false;
            }

            // Because selection events were suppressed while filling, the chosen pair is applied
            // explicitly here, after the ladder layout saved for that pair is restored.
            if (!String.IsNullOrEmpty(userOptions.ICCOptionsObj.MarketMakerOptionsObj.SelectedCcyPair))
            {
                fxMarketMakerLadderView.RestoreLayout(userOptions.ICCOptionsObj.MarketMakerOptionsObj.SelectedCcyPair);
                HandleCcyPairChange(userOptions.ICCOptionsObj.MarketMakerOptionsObj.SelectedCcyPair);
            }
        }

        /// <summary>
        /// Ignores an empty pair or the pair already applied. For example, with EURUSD current,
        /// another EURUSD returns at once, while USDJPY is stored in options and sent to every
        /// child.
        /// </summary>
        private void HandleCcyPairChange(string Ccypair)
        {
            if (String.IsNullOrEmpty(Ccypair))
            {
                return;
            }
            if (selectedCcyPair == Ccypair)
            {
                return;
            }

            selectedCcyPair = Ccypair;
            userOptions.ICCOptionsObj.MarketMakerOptionsObj.SelectedCcyPair = Ccypair;
          
            fxMarketMakerChartView.SetCcyPair(selectedCcyPair);

            // The summary update runs on the thread pool while the other children update
            // synchronously, so it can finish after this method returns.
            Task.Run(() => riskWarehouseSummary.SetCcyPair(selectedCcyPair));

            fxMarketMakerLadderView.ChangeCcyPair(Ccypair);
            mmLiquidityManager.SetCcyPair(selectedCcyPair);
            mmPriceSkew.SetCcyPair(selectedCcyPair);
            mmCorePrices.SetCcyPair(selectedCcyPair);
            dealingPageControl.mmCcyPairSelected.Text = selectedCcyPair;
            mmCustomerSpreads.SetCcyPair(selectedCcyPair);
            mmChannelManager.SetCcyPair(selectedCcyPair);


            // Every pair switch resets the tracked mode to RiskModeOn. A following RiskModeOff
            // report from the summary therefore counts as a change in OnRiskModeUpdated.
            activeRiskMode = RiskModes.RiskModeOn;
        }

        /// <summary>
        /// Uses the same remove-then-add pattern for the risk-warehouse store, the ESP order book
        /// and the summary's mode event, so repeated calls leave one subscription each. There is no
        /// catch, so an exception from a removal still re-adds the handler and then propagates.
        /// </summary>
        private void SubscibeToDataEvents()
        {
            try
            {
                RiskWarehouseDataStore.GetInstance().RiskWarehouseSettingsUpdated -= OnRiskWarehouseSettingsUpdated;
                RiskWarehouseDataStore.GetInstance().RiskPolicyRulesUpdated -= OnRiskPolicyRulesUpdated;
                RiskWarehouseDataStore.GetInstance().RiskWarehouseSessionDisconnected -= OnRiskWarehouseSessionDisconnected;
                RiskWarehouseDataStore.GetInstance().RiskWarehouseSessionRestored -= OnRiskWarehouseSessionRestored;
            }
            finally
            {
                RiskWarehouseDataStore.GetInstance().RiskWarehouseSettingsUpdated += OnRiskWarehouseSettingsUpdated;
                RiskWarehouseDataStore.GetInstance().RiskWarehouseSessionDisconnected += OnRiskWarehouseSessionDisconnected;
                RiskWarehouseDataStore.GetInstance().RiskWarehouseSessionRestored += OnRiskWarehouseSessionRestored;
                RiskWarehouseDataStore.GetInstance().RiskPolicyRulesUpdated += OnRiskPolicyRulesUpdated;
            }

            // ESP Order Submission
            try
            {
                ESPOrderBookInstance.OrderSubmitted -= OnOrderSubmitted;
                ESPOrderBookInstance.OrderSubmissionFailed -= OnOrderSubmissionFailed;
            }
            finally
            {
                ESPOrderBookInstance.OrderSubmitted += OnOrderSubmitted;
                ESPOrderBookInstance.OrderSubmissionFailed += OnOrderSubmissionFailed;
            }

            try
            {
                riskWarehouseSummary.RiskModeUpdated -= OnRiskModeUpdated;
            }
            finally
            {
                riskWarehouseSummary.RiskModeUpdated += OnRiskModeUpdated;
            }

            
        }

        /// <summary>
        /// Marshals to the UI thread, then re-enables the risk toggle that the disconnect handler
        /// disabled.
        /// </summary>
        private void HandleRiskWarehouseSessionRestored()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(HandleRiskWarehouseSessionRestored), null);
                return;
            }

            MessageLogger.Instance.LogMessage("Risk Warehouse session restored.");
            dealingPageControl.buttonToggleRisk.IsEnabled = true;

            riskWarehouseSummary.HandleRiskWarehouseSessionRestored();
        }

        /// <summary>
        /// Marshals to the UI thread, disables the risk toggle and unchecks it if it was checked.
        /// It then tells the summary, and for each configured pair it logs and calls
        /// ToggleMarketMakerPriceUpdates with true.
        /// </summary>
        private void HandleRiskWarehouseSessionDisconnected()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(HandleRiskWarehouseSessionDisconnected), null);
                return;
            }

            MessageLogger.Instance.LogMessage("Risk Warehouse session disconnected.");
            dealingPageControl.buttonToggleRisk.IsEnabled = false;
            if (dealingPageControl.buttonToggleRisk.IsChecked.Value)
                dealingPageControl.buttonToggleRisk.IsChecked = false;

            riskWarehouseSummary.HandleRiskWarehouseSessionDisconnected();
           
            var ccyPairs = mmConfiguration.GetCcyPairs();

            foreach(string ccyPair in ccyPairs)
            {
                MessageLogger.Instance.LogMessage("MarketMaker:  Turning Off  Market Maker Prices for " + ccyPair);
                GridAPIClient.Instance.ToggleMarketMakerPriceUpdates(ccyPair, true);
            }
        }

        /// <summary>
        /// Marshals to the UI thread and returns silently when options or settings are missing.
        /// Otherwise it copies the supported pairs into the market-maker options before the summary
        /// reacts, so the summary sees the new list.
        /// </summary>
        private void HandleRiskWarehouseSettingsUpdated()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(HandleRiskWarehouseSettingsUpdated), null);
                return;
            }
            if (userOptions == null)
            {
                return;
            }
            RiskWarehouseSettings settings = RiskWarehouseDataStore.GetInstance().GetSettings();
            if (settings == null)
            {
                return;
            }
            userOptions.ICCOptionsObj.MarketMakerOptionsObj.RiskWarehouseCcypairs = settings.SupportedCcyPairs;
            riskWarehouseSummary.HandleRiskWarehouseSettingsUpdated();
        }

        /// <summary>
        /// Three early exits: the FXIP product, a login response without the resource key, and an
        /// empty value for that key. Otherwise the download runs on a BackgroundWorker; its
        /// completion handler is raised on the synchronization context that RunWorkerAsync
        /// captures.
        /// </summary>
        private void DownloadProviderLogos()
        {
            // Provider logos are not available for FXIP.
            if (BrameVan.Portable.GlobalData.ApplicationInfo.ProductCode == BrameVan.Portable.GlobalData.ProductCodes.FXIP)
            {
                return;
            }
            if (!BrameVan.Portable.GlobalData.AppData.LoginResponse.ContainsKey("MARKETMAKERRESOURCEURL"))
            {
                return;
            }
            string downloadFileName = BrameVan.Portable.GlobalData.AppData.LoginResponse["MARKETMAKERRESOURCEURL"];
            if (string.IsNullOrEmpty(downloadFileName))
            {
                return;
            }
            BackgroundWorker workerDownloadCcyPairs = new BackgroundWorker();
            workerDownloadCcyPairs.DoWork += DownloadProviderLogosAsync;
            workerDownloadCcyPairs.RunWorkerCompleted += DownloadProviderLogosCompleted;
            workerDownloadCcyPairs.RunWorkerAsync(downloadFileName);
        }

        /// <summary>
        /// A null or empty result leaves current resources untouched. Otherwise the shared
        /// dictionary is emptied and merged into application resources before it is refilled.
        /// </summary>
        private void DownloadProviderLogosCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result == null)
                return;

            Dictionary<string, byte[]> filesData = (Dictionary<string, byte[]>)e.Result;

            if (filesData == null || filesData.Count == 0)
                return;

            imagesResourceDictionary.Clear();
            Application.Current.Resources.MergedDictionaries.Add(imagesResourceDictionary);

            foreach (KeyValuePair<string, byte[]> kv in filesData)
            {
                // Entries with no name or no bytes are skipped; the remaining entries are still
                // loaded.
                if (string.IsNullOrEmpty(kv.Key) || kv.Value == null)
                    continue;

                using (MemoryStream stream = new MemoryStream(kv.Value))
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad decodes the whole image during EndInit, which lets the using block
                    // dispose the stream right after.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = stream;
                    image.EndInit();

                    // The resource key is the text before the first dot, passed through
                    // Converter.ConvertToUpper. For example, prov.logo.png gives prov before
                    // conversion.
                    string key = kv.Key.Split('.')[0];
                    imagesResourceDictionary.Add(Converter.ConvertToUpper(key), image);
                }
            }
            // Panels are told to pick up the resources only if at least one image was added.
            if (imagesResourceDictionary.Count != 0)
            {
                mmLiquidityManager.HandleResourcesLoaded();
                mmChannelManager.HandleResourcesLoaded();
            }
            
        }

        /// <summary>
        /// Runs on a worker thread. Result is always a dictionary, left empty when the download
        /// fails or throws, so the completion handler then does nothing.
        /// </summary>
        private void DownloadProviderLogosAsync(object sender, DoWorkEventArgs e)
        {
            string downloadFileName = (string)e.Argument;
            
            Dictionary<string, byte[]> filesData = new Dictionary<string, byte[]>();
            try
            {
                MessageLogger.Instance.LogMessage("MarketMaker: Downloading resources. File: " + downloadFileName);
                FileDownloadData dataFromServer = GridAPIClient.Instance.DownloadFile(downloadFileName);
                if (dataFromServer != null && dataFromServer.RequestSuccessful)
                {
                    MessageLogger.Instance.LogMessage("MarketMaker: resources download Successful.");
                    filesData = CompressionHelper.DecompressFiles(dataFromServer.FileData);
                }
                else
                {
                    MessageLogger.Instance.LogMessage("MarketMaker: resources download failed.");
                }
            }
            catch (Exception exception)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception while downloading Market Maker Resources FileName: " + downloadFileName, exception);
            }
            e.Result = filesData;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Raised from OnRiskModeUpdated on every mode report from the risk-warehouse summary.
        /// </summary>
        public event RiskModeUpdateEventHandler RiskModeUpdated;

        #endregion

        #region Variables
        
        public const double MIN_WIDTH = 1380;
        public const double NON_BLOTTER_AREA_MIN_HEIGHT = 622;
        public const double BLOTTER_MIN_HEIGHT = 200;

        /// <summary>
        /// One dictionary for the control's lifetime. It is filled by the logo download, merged
        /// into application resources, and detached by Clear.
        /// </summary>
        ResourceDictionary imagesResourceDictionary = new ResourceDictionary();
        private DealingPageControl dealingPageControl;
         /// <summary>
         /// True only while LoadCcypairCombo refills the combo; it makes
         /// OnCcyPairSelectedIndexChanged ignore those changes.
         /// </summary>
         bool suspendNotifications;
        /// <summary>
        /// Last pair pushed to the children; HandleCcyPairChange compares against it to skip
        /// repeats, and it is null until the first pair is applied.
        /// </summary>
        string selectedCcyPair;
        private IMarketBookSubscriptionManager espMarketBookSubscriber;

        private Options userOptions;
        private OrderBookManagerController orderBookManager;
        private MarketMakerConfiguration mmConfiguration;
        /// <summary>
        /// Last risk mode seen; HandleCcyPairChange resets it to RiskModeOn and OnRiskModeUpdated
        /// compares reports against it.
        /// </summary>
        RiskModes activeRiskMode;

        #endregion
    }
}

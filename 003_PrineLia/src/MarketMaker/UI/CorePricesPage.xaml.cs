/*
 * Shows one tier control per configured price tier for the currency pair picked in a market-maker
 * panel, and keeps them in step with shared data stores and configuration. After
 * InitializePostLogin subscribes to those sources, any relevant update is marshalled to the UI
 * thread. There HandleCcyPairChange rebuilds the grid rows, pushes tier settings into the controls
 * and then pushes live tier prices. Spread edits from a control come back through
 * OnSpreadValidated, which checks range and tier ordering, and OnSpreadUpdated, which writes to
 * the configuration. The grid height is recalculated only after resizing has paused for the timer
 * interval.
 */
namespace PrineLia.MarketMaker.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using BrameVan.Common.Data.MarketMaker;
    using BrameVan.Common.RefData;
    using PrineLia.UI;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Utils;
    using BrameVan.Portable;
    using BrameVan.Common.Data;
    using System.Windows.Threading;
    using BrameVan;

    /// <summary>
    /// Interaction logic for CorePricesPage.xaml
    /// </summary>
    public partial class CorePricesPage : UserControl
    {
        #region "Constants"

        /// <summary>
        /// The inclusive range that ValidateSpread enforces on bid and ask spreads; bucket spreads
        /// skip this range check. GetSpread also returns MIN_SPREAD when a spread type is not
        /// matched.
        /// </summary>
        private static readonly decimal MIN_SPREAD = 0.0m;
        private static readonly decimal MAX_SPREAD = 999m;

        #endregion

        #region "Fields"

        private FXIRefData fxiRefData = null;
        private string selectedCcypair;
        /// <summary>
        /// Starts empty from Initialize and is rebuilt from the grid's children at the end of each
        /// CreateLayout. Lookups by tier read only this list, so a control not yet in it gets no
        /// updates.
        /// </summary>
        private List<ICorePriceTierControl> corePricesControls = null;
        private MarketMakerConfiguration mmConfiguration = null;
        /// <summary>
        /// Set by HandleCcyPairChange and read later by PopulateControls and GetTieredPriceConfig,
        /// so tier validation uses the configuration of the last successful pair change.
        /// </summary>
        private MarketMakerCcyPairConfigDetails ccyPairConfigDetails = null;
        private string invalidSpreadMsg = null;
        private string invalidBidOfferSpreadMsg = null;
        private FXIPanel owner = null;
        private Action uiUpdater = null;
        /// <summary>
        /// When userUpdatingRiskMode is true, riskMode is the mode the user picked and it overrides
        /// the risk warehouse snapshot in GetAggregationStrategy.
        /// </summary>
        private RiskModes riskMode = RiskModes.None;
        private bool userUpdatingRiskMode = false;
        /// <summary>
        /// Debounce timer: each size change restarts it, so the layout is recalculated only once
        /// 250 ms pass with no further resize.
        /// </summary>
        private DispatcherTimer resizeTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 250) };
        private string updateFailedErrorMsg = string.Empty;

        #endregion

        #region "Public Methods"

        public CorePricesPage()
        {
            InitializeComponent();
            Initialize();
        }

        public void InitializePostLogin(FXIPanel Owner)
        {
            owner = Owner;
            owner.TransitionControlMargin = new System.Windows.Thickness(78, 0, 0, 0);
            // The "as" cast gives null if the global object is another type, and the next line
            // would then throw, so this must run after the configuration object is in place.
            mmConfiguration = BrameVan.Portable.GlobalData.AppData.MarketMakerConfigurationObj as MarketMakerConfiguration;
            mmConfiguration.TieredConfigUpdated += OnTieredConfigUpdated;
            mmConfiguration.CorePriceSettingsUpdated += OnTieredConfigUpdated;
            mmConfiguration.TieredPricesConfigUpdateFailed += OnTieredPricesConfigUpdateFailed;
            try
            {
                // Unsubscribing before subscribing means a second call leaves one handler per
                // event instead of two; the finally block subscribes even if removal throws.
                CorePricesDataStore.GetInstance().PricesUpdated -= OnPricesUpdated;
                SkewedPricesDataStore.GetInstance().PricesUpdated -= OnSkewedPricesUpdated;
            }
            catch (Exception)
            {
            }
            finally
            {
                CorePricesDataStore.GetInstance().PricesUpdated += OnPricesUpdated;
                SkewedPricesDataStore.GetInstance().PricesUpdated += OnSkewedPricesUpdated;
            }
            this.SizeChanged += OnSizeChanged;
            fxiRefData = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj as FXIRefData;
            // Only controls already built reach this loop; controls made later by CreateLayout are
            // not passed through InitializePostLogin here.
            foreach (var item in corePricesControls)
            {
                item.InitializePostLogin();
            }

        }

        public void SetCcyPair(string CcyPair)
        {
            selectedCcypair = CcyPair;
            // A new pair drops any user-chosen risk mode, so the aggregation strategy again
            // follows the risk warehouse snapshot.
            riskMode = RiskModes.None;
            userUpdatingRiskMode = false;
            HandleCcyPairChange();
        }

        public void ApplyTheme()
        {
            mainGrid.Background = Application.Current.Resources["mmMainPanelsBackground"] as System.Windows.Media.Brush;
            foreach (var item in corePricesControls)
            {
                item.ApplyTheme();
            }
        }

        public void ApplySettings()
        {
            foreach (var item in corePricesControls)
            {
                item.ApplySettings();
            }
        }

        public void ReleaseResources()
        {
            CorePricesDataStore.GetInstance().PricesUpdated -= OnPricesUpdated;
            mmConfiguration.TieredConfigUpdated -= OnTieredConfigUpdated;
            mmConfiguration.CorePriceSettingsUpdated -= OnTieredConfigUpdated;
            mmConfiguration.TieredPricesConfigUpdateFailed -= OnTieredPricesConfigUpdateFailed;
            SkewedPricesDataStore.GetInstance().PricesUpdated -= OnSkewedPricesUpdated;
            foreach (var item in corePricesControls)
            {
                item.SpreadUpdated -= OnSpreadUpdated;
                item.SpreadValidated -= OnSpreadValidated;
            }
        }

        /// <summary>
        /// Resets to the warehouse-driven risk mode, unlike HandleRiskModeChange, which pins the
        /// user's mode.
        /// </summary>
        public void HandleRiskModeChanged()
        {
            riskMode = RiskModes.None;
            userUpdatingRiskMode = false;
            HandleCcyPairChange();
        }

        public void HandleRiskModeChange(RiskModes RiskMode)
        {
            riskMode = RiskMode;
            userUpdatingRiskMode = true;
            HandleCcyPairChange();
        }

        #endregion

        #region "Event Handlers"

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            HandleSizeChange();
        }

        private void HandleSizeChange()
        {
            // Stop then Start restarts the interval, so a burst of size changes yields one tick.
            resizeTimer.Stop();
            resizeTimer.Start();
        }

        private void OnResizeTimerTick(object sender, EventArgs e)
        {
            resizeTimer.Stop();
            UpdateContainerHeight();
        }

        private void OnTieredConfigUpdated(object sender, MarketMakerConfigUpdateEventArgs e)
        {
            // Also handles CorePriceSettingsUpdated. Events that do not list the selected pair are
            // ignored, so other pairs' changes cause no rebuild.
            if (e == null || e.CcyPairs == null || e.CcyPairs.Count == 0)
                return;
            if (!e.CcyPairs.Contains(selectedCcypair))
                return;

            HandleCcyPairChange();
        }

        private void OnPricesUpdated(object sender, DataUpdateEventArgs e)
        {
            if (e.UpdatedCcyPairs == null || e.UpdatedCcyPairs.Count == 0 || !e.UpdatedCcyPairs.Contains(selectedCcypair)) return;
            // The event gives only pair names, so the latest tier data is read back from the
            // store; a null result leaves the controls unchanged.
            CorePricesData corePricesData = CorePricesDataStore.GetInstance().GetTieredData(selectedCcypair);
            if (corePricesData == null) return;
            UpdateUI(corePricesData);
        }

        private void OnSkewedPricesUpdated(object sender, DataUpdateEventArgs e)
        {
            if (e.UpdatedCcyPairs == null || e.UpdatedCcyPairs.Count == 0 || !e.UpdatedCcyPairs.Contains(selectedCcypair)) return;
            if (!e.UpdatedCcyPairs.Contains(selectedCcypair))
                return;

            HandleSkewPriceUpdate();
        }

        private void OnSpreadUpdated(object sender, MarketMakerCorePriceTierSpreadEventArgs e)
        {
            if (e == null) return;
            // Bucket spreads use the overload without a side flag; for other types the flag is
            // true only for Bid, so Ask and any other type are sent as false.
            if (e.SpreadType == MarketMakerSpreadTypes.Buckets)
                mmConfiguration.UpdateTieredPriceSpread(selectedCcypair, e.Tier, e.Spread);
            else
                mmConfiguration.UpdateTieredPriceSpread(selectedCcypair, e.Tier, e.Spread, e.SpreadType == MarketMakerSpreadTypes.Bid ? true : false);
        }

        /// <summary>
        /// The arguments come by ref so the result goes back to the raising control. IsValid is
        /// only ever set to false here; a valid spread leaves it as the control set it.
        /// </summary>
        private void OnSpreadValidated(object sender, ref SpreadValidateEventArgs EventArgs)
        {
            bool valid = ValidateSpread(EventArgs.Tier, EventArgs.Spread, EventArgs.SpreadType);

            if (!valid)
            {
                EventArgs.IsValid = false;

                if (EventArgs.DisplayErrorMsg)
                {
                    owner.DisplayMessage(invalidSpreadMsg, MesssageDisplayTypes.Warning);
                }
            }
        }

        private void OnTieredPricesConfigUpdateFailed(object sender, EventArgs e)
        {
            // Config failures may be raised off the UI thread; the handler re-posts itself to the
            // dispatcher with the same arguments before showing the warning.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke((Action<object, EventArgs>)OnTieredPricesConfigUpdateFailed, sender, e);
                return;
            }
            owner.DisplayMessage(updateFailedErrorMsg, MesssageDisplayTypes.Warning);
        }

        #endregion

        #region "Private Methods"

        private void HandleSkewPriceUpdate()
        {
            // Re-posts through the cached uiUpdater delegate so the controls are only touched on
            // the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(uiUpdater);
                return;
            }
            decimal offsetValue = 0.1m;
            var skewedData = SkewedPricesDataStore.GetInstance().GetSkewDetails(selectedCcypair);
            if (skewedData != null)
            {
                // The step the controls use for spread edits: 1 when the absolute best-price
                // spread is above 10, else 0.1. For example 12 gives 1, while 10 or no skew data
                // gives 0.1.
                offsetValue = skewedData.AbsoluteBestPriceSpread > 10m ? 1m : 0.1m;
            }
            foreach (var item in corePricesControls)
            {
                item.IncrementOffset = offsetValue;
            }
        }

        private void Initialize()
        {
            corePricesControls = new List<ICorePriceTierControl>();

            resizeTimer.Tick += OnResizeTimerTick;

            invalidSpreadMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_CORE_PRICE_SPREAD");
            invalidBidOfferSpreadMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_CORE_PRICE_BID_OFFER_SPREAD");

            // Cached once so HandleSkewPriceUpdate can re-post itself without building a new
            // delegate on every call.
            uiUpdater = HandleSkewPriceUpdate;
            updateFailedErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_TIERED_PRICES_UPDATE_FAILED");

        }

        private void Clear()
        {
            foreach (var item in corePricesControls)
            {
                item.Clear();
            }
        }

        public void ClearPrices()
        {
            foreach (var item in corePricesControls)
            {
                item.ClearPrices();
            }
        }

        private void HandleCcyPairChange()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke((Action)HandleCcyPairChange);
                return;
            }
            var corePricesData = CorePricesDataStore.GetInstance().GetTieredData(selectedCcypair);
            ccyPairConfigDetails = mmConfiguration.GetCcyPairConfigurationDetails(selectedCcypair);
            // Both the live tier data and the pair configuration are required; if either is
            // missing the controls are cleared and the layout stays as it was.
            if (corePricesData == null || ccyPairConfigDetails == null)
            {
                Clear();
                return;
            }

            // Order matters: CreateLayout rebuilds corePricesControls, and PopulateControls and
            // UpdateUI find controls by tier in that list. The increment offset is applied last so
            // it reaches any newly created controls.
            CreateLayout();
            PopulateControls();
            UpdateUI(corePricesData);
            HandleSkewPriceUpdate();
        }

        private MarketMakerAggregationStrategies GetAggregationStrategy(MarketMakerCcyPairConfigDetails CcyPairConfigDetailsObj)
        {
            MarketMakerAggregationStrategies strategyToUse = CcyPairConfigDetailsObj.CorePriceSettings.AggregationStrategy;
            // A user-chosen mode wins. Only Greeks changes the strategy to
            // AdjustedWeightedAverage; any other user mode keeps the configured strategy without
            // looking at the warehouse.
            if (userUpdatingRiskMode)
            {
                if (riskMode == RiskModes.Greeks)
                    strategyToUse = MarketMakerAggregationStrategies.AdjustedWeightedAverage;
                return strategyToUse;
            }

            // With no user choice, the warehouse snapshot decides; a missing snapshot keeps the
            // configured strategy.
            BrameVan.Common.Data.RiskWarehouseData riskWarehouseData = RiskWarehouseDataStore.GetInstance().GetRiskWarehouseData(selectedCcypair);
            if (riskWarehouseData != null && riskWarehouseData.CcyPairSnapShot != null && riskWarehouseData.CcyPairSnapShot.RiskMode == RiskModes.Greeks)
                strategyToUse = MarketMakerAggregationStrategies.AdjustedWeightedAverage;
            return strategyToUse;
        }

        private void CreateLayout()
        {
            var ccyPairConfigDetails = mmConfiguration.GetCcyPairConfigurationDetails(selectedCcypair);
            if (ccyPairConfigDetails == null)
            {
                Clear();
                return;
            }
            MarketMakerAggregationStrategies aggregationStrategiesToUse = GetAggregationStrategy(ccyPairConfigDetails);
            // Each branch removes only one control type. When any are removed, every row
            // definition is cleared too, so the count comparison below then builds all rows again
            // from zero.
            if (aggregationStrategiesToUse == MarketMakerAggregationStrategies.WeightedAverage)
                RemoveAllCorePricesWeightedAverageControls();
            else
                RemoveAllCorePricesControls();


            int newCount = ccyPairConfigDetails.CoreTieredPricesSettings.TieredPricesConfigList.Count;
            if (newCount != mainGrid.RowDefinitions.Count)
            {
                if (mainGrid.RowDefinitions.Count > newCount)
                {
                    int removeCount = mainGrid.RowDefinitions.Count - newCount;
                    var controlsToRemove = mainGrid.Children.OfType<ICorePriceTierControl>().ToList();
                    foreach (var item in controlsToRemove)
                    {
                        UserControl ucPICoPanel = item as UserControl;
                        int index = Grid.GetRow(ucPICoPanel);
                        // Rows are zero-based and hold tiers in order, so a control whose row is
                        // at or past the new count belongs to a dropped tier and is detached from
                        // the grid and its events.
                        if (index >= newCount)
                        {
                            mainGrid.Children.Remove(ucPICoPanel);
                            item.SpreadUpdated -= OnSpreadUpdated;
                            item.SpreadValidated -= OnSpreadValidated;
                        }
                    }
                    mainGrid.RowDefinitions.RemoveRange(newCount, removeCount);
                }
                else if (newCount > mainGrid.RowDefinitions.Count)
                {
                    // Adds only the missing rows. Tiers are numbered one above the row, so row 0
                    // holds tier 1; each new row gets an equal star height.
                    for (int index = mainGrid.RowDefinitions.Count; index < newCount; index++)
                    {
                        mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                        ICorePriceTierControl priceTierControl = CreateTierPriceControl(aggregationStrategiesToUse);
                        priceTierControl.Tier = index + 1;
                        priceTierControl.SpreadUpdated += OnSpreadUpdated;
                        priceTierControl.SpreadValidated += OnSpreadValidated;

                        UserControl ucPICoPanel = priceTierControl as UserControl;
                        ucPICoPanel.Margin = new System.Windows.Thickness(2, 4, 0, 0);
                        mainGrid.Children.Add(ucPICoPanel);
                        Grid.SetRow(ucPICoPanel, index);
                    }
                }
            }
            UpdateContainerHeight();
            // Rebuilt from the grid so the list holds the surviving controls plus the new ones, in
            // child order.
            corePricesControls = mainGrid.Children.OfType<ICorePriceTierControl>().ToList();
        }

        private ICorePriceTierControl CreateTierPriceControl(MarketMakerAggregationStrategies AggregationStrategy)
        {
            ICorePriceTierControl priceTierControl = null;
            // WeightedAverage produces CorePricesControl and every other strategy produces
            // CorePricesWeightedAverageView, matching which type CreateLayout removes for each
            // strategy.
            if (AggregationStrategy == MarketMakerAggregationStrategies.WeightedAverage)
            {
                priceTierControl = new CorePricesControl();
            }
            else
            {
                priceTierControl = new CorePricesWeightedAverageView();
            }
            return priceTierControl;
        }

        private void RemoveAllCorePricesControls()
        {
            var controlsToRemove = mainGrid.Children.OfType<CorePricesControl>().ToList();
            if (controlsToRemove.Count != 0)
            {
                foreach (var item in controlsToRemove)
                {
                    int index = Grid.GetRow(item);
                    mainGrid.Children.Remove(item);
                    item.SpreadUpdated -= OnSpreadUpdated;
                    item.SpreadValidated -= OnSpreadValidated;
                }
                mainGrid.RowDefinitions.RemoveRange(0, mainGrid.RowDefinitions.Count);
            }
        }

        private void RemoveAllCorePricesWeightedAverageControls()
        {
            var controlsToRemove = mainGrid.Children.OfType<CorePricesWeightedAverageView>().ToList();
            if (controlsToRemove.Count != 0)
            {
                foreach (var item in controlsToRemove)
                {
                    int index = Grid.GetRow(item);
                    mainGrid.Children.Remove(item);
                    item.SpreadUpdated -= OnSpreadUpdated;
                    item.SpreadValidated -= OnSpreadValidated;
                }
                mainGrid.RowDefinitions.RemoveRange(0, mainGrid.RowDefinitions.Count);
            }
        }

        private bool ValidateSpread(int Tier, decimal Spread, MarketMakerSpreadTypes SpreadType)
        {
            // Buckets spreads skip the 0 to 999 range and face only the neighbour checks below.
            if (SpreadType != MarketMakerSpreadTypes.Buckets)
            {
                if (Spread < MIN_SPREAD || Spread > MAX_SPREAD)
                {
                    return false;
                }
            }
            // Tiers must not decrease from one tier to the next. For example, with bid spreads 0.5
            // on tier 1 and 1.2 on tier 3, tier 2 accepts 0.8 but rejects 0.4 or 1.5. A missing
            // neighbour, such as tier 0 before tier 1, skips that check.
            var prevTierPrice = GetTieredPriceConfig(Tier - 1);
            if (prevTierPrice != null)
            {
                var prevTierSpread = GetSpread(prevTierPrice, SpreadType);
                if (Spread < prevTierSpread)
                {
                    return false;
                }
            }
            var nextTierPrice = GetTieredPriceConfig(Tier + 1);
            if (nextTierPrice != null)
            {
                var nextTierSpread = GetSpread(nextTierPrice, SpreadType);
                if (Spread > nextTierSpread)
                {
                    return false;
                }
            }

            return true;
        }

        private void UpdateContainerHeight()
        {
            if (mainGrid.RowDefinitions.Count == 0)
            {
                mainGrid.Height = 0;
                return;
            }
            try
            {
                // Each block is 0.2 of the width, about five tiers, then shrunk so a whole number
                // fits. Width 300 gives 60; height 400 less 4 is 396, which fits 6 blocks of
                // floor(396 / 6) = 66, so three rows get 198. Width 0 uses 250 and height 0 uses
                // 260.
                var heightRatio = 0.2; // 5 Tiers
                var width = (this.ActualWidth > 0) ? this.ActualWidth : 250;
                var singleBlockHeight = width * heightRatio;

                var available = (this.ActualHeight > 0) ? this.ActualHeight : 260;
                available -= 4; // Account for some margin
                int fit = ((int)(available / singleBlockHeight));
                // If not even one block fits, five blocks share the space: 30 available with
                // 60-high blocks gives floor(30 / 5) = 6 each.
                if (fit <= 0) fit = 5;
                singleBlockHeight = Math.Floor(available / (double)(fit));
                mainGrid.Height = mainGrid.RowDefinitions.Count * singleBlockHeight;
            }
            catch { }
        }

        private void PopulateControls()
        {
            var tieredPriceConfigList = ccyPairConfigDetails.CoreTieredPricesSettings.TieredPricesConfigList;
            // Pushes configured tier settings, not live prices. Null entries and tiers with no
            // matching control are skipped.
            if (tieredPriceConfigList == null || tieredPriceConfigList.Count == 0)
            {
                return;
            }
            foreach (var item in tieredPriceConfigList)
            {
                if (item == null)
                    continue;
                var priceControl = GetCorePricesControl(item.Tier);
                if (priceControl != null)
                {
                    priceControl.UpdateUI(item);
                }
            }
        }

        private void UpdateUI(CorePricesData CorePricesDataObj)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // Price updates arrive from the data store's event and are re-posted with the same
                // data object to the UI thread.
                this.Dispatcher.BeginInvoke((Action<CorePricesData>)UpdateUI, CorePricesDataObj);
                return;
            }
            foreach (var item in CorePricesDataObj.Tiers)
            {
                if (item == null)
                    continue;
                var priceControl = GetCorePricesControl(item.Tier);
                if (priceControl != null)
                {
                    priceControl.UpdateUI(item);
                }
            }
        }

        private ICorePriceTierControl GetCorePricesControl(int Tier)
        {
            // Returns the first control with that tier, or null if none; both callers skip null.
            return corePricesControls.FirstOrDefault(t => t.Tier == Tier);
        }

        private MarketMakerTieredPricesConfig GetTieredPriceConfig(int Tier)
        {
            // Reads the configuration stored by the last HandleCcyPairChange and returns null for
            // a tier that is not configured, which ValidateSpread treats as no neighbour.
            return ccyPairConfigDetails.CoreTieredPricesSettings.TieredPricesConfigList.FirstOrDefault(t => t.Tier == Tier);
        }

        private decimal GetSpread(MarketMakerTieredPricesConfig TierPriceConfigObj, MarketMakerSpreadTypes SpreadType)
        {
            decimal spread = MIN_SPREAD;
            // Picks the stored spread matching the edited side, so neighbouring tiers are compared
            // on the same side only.
            switch (SpreadType)
            {
                case MarketMakerSpreadTypes.Bid:
                    spread = TierPriceConfigObj.BidSpread;
                    break;
                case MarketMakerSpreadTypes.Ask:
                    spread = TierPriceConfigObj.OfferSpread;
                    break;
                case MarketMakerSpreadTypes.Buckets:
                    spread = TierPriceConfigObj.Spread;
                    break;
            }
            return spread;
        }

        #endregion
    }
}

/*
 * Keeps the latest tiered market-maker prices per currency pair in one shared store and raises
 * PricesUpdated with the pairs that changed. After Intialize subscribes it, tier prices arriving
 * from GridAPIClient are routed by pair name to a CorePricesData object. That object is created on
 * first lookup from the market-maker configuration, matches each price to a configured tier by
 * size and recomputes the spreads. Configuration changes rebuild the tiers and replay the last
 * price list received, and ApplySettings reformats every stored tier. Each CorePricesData is
 * changed only while its LockObj is held, and the repository serialises creation on its own
 * monitor.
 */
using BrameVan.Common.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrameVan.Common.Data.MarketMaker
{
    /// <summary>
    /// Process-wide singleton reached through GetInstance; the constructor is private, so every
    /// caller shares one repository.
    /// </summary>
    public class CorePricesDataStore
    {
        private CorePriceDataRepository corePriceRepository;

        private MarketMakerConfiguration mmConfiguration;

        private static object instanceLock = new object();

        private static CorePricesDataStore instance;

        private const int TOP_TIER = 1;

        /// <summary>
        /// Raised with the list of pairs whose tiers changed; it is not raised when that list is
        /// null or empty.
        /// </summary>
        public event EventHandler<DataUpdateEventArgs> PricesUpdated;

        private CorePricesDataStore()
        {
            this.corePriceRepository = new CorePriceDataRepository();
        }

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both saw null from each building a store.
        /// </summary>
        public static CorePricesDataStore GetInstance()
        {
            if (CorePricesDataStore.instance == null)
            {
                Object obj = CorePricesDataStore.instanceLock;
                lock (obj)
                {
                    if (CorePricesDataStore.instance == null)
                    {
                        CorePricesDataStore.instance = new CorePricesDataStore();
                    }
                }
            }
            return CorePricesDataStore.instance;
        }

        /// <summary>
        /// Must run before prices or configuration changes can reach the store; it attaches both
        /// handlers that ReleaseResources later detaches.
        /// </summary>
        public void Intialize()
        {
            GridAPIClient.Instance.MarketMakerTierPricesReceived += new MarketMakerTierPricesEventHandler(this.OnTierPricesReceived);

            this.mmConfiguration = Portable.GlobalData.AppData.MarketMakerConfigurationObj as MarketMakerConfiguration;
            this.mmConfiguration.TieredConfigUpdated += new EventHandler<MarketMakerConfigUpdateEventArgs>(this.OnTieredConfigUpdated);
        }

        /// <summary>
        /// Returns the Tieres Object for the specified Ccy Pair
        /// </summary>
        /// <param name="CcyPair"></param>
        /// <returns></returns>
        public Data.MarketMaker.CorePricesData GetTieredData(string CcyPair)
        {
            if (string.IsNullOrEmpty(CcyPair))
                return null;

            // In the repository, a lookup for a pair not yet stored creates its entry from
            // configuration, so this getter can add data. It returns null only for an empty name
            // or a pair with no configuration details.
            return this.corePriceRepository.GetTieredData(CcyPair);
        }

        /// <summary>
        /// Returns the tiered data object for specified Ccy Pair at specified tier
        /// </summary>
        /// <param name="CcyPair"></param>
        /// <param name="Tier"></param>
        /// <returns></returns>
        public CorePricesTierData GetTieredData(string CcyPair, int Tier)
        {
            var tieredData = this.corePriceRepository.GetTieredData(CcyPair);
            if (tieredData == null)
                return null;

            // Returns the first tier whose number matches, or null when the pair has no data or no
            // tier has that number.
            return tieredData.Tiers.FirstOrDefault(t => t.Tier == Tier);
        }

        public void ReleaseResources()
        {
            // Removing a newly created delegate works because delegate removal compares target
            // object and method, so these lines detach the handlers Intialize added.
            GridAPIClient.Instance.MarketMakerTierPricesReceived -= new MarketMakerTierPricesEventHandler(this.OnTierPricesReceived);
            this.mmConfiguration.TieredConfigUpdated -= new EventHandler<MarketMakerConfigUpdateEventArgs>(this.OnTieredConfigUpdated);
        }

        public void Clear()
        {
            // Drops every stored pair; the next lookup rebuilds a pair's tiers from configuration,
            // with no prices until the next price update arrives.
            this.corePriceRepository.Clear();
        }

        public void ApplySettings()
        {
            // Copies the keys first so the loop walks a fixed list rather than the live
            // dictionary, and the same list is later sent to subscribers.
            var ccyPairs = new List<string>(this.corePriceRepository.Keys);
            if (ccyPairs.Count == 0)
                return;

            foreach (string ccyPair in ccyPairs)
            {
                CorePricesData tieredPrices = this.corePriceRepository[ccyPair];
                // Formatting runs under the pair's own lock so it cannot interleave with a price
                // or configuration update on the same object.
                lock (tieredPrices.LockObj)
                {
                    tieredPrices.ApplyFormatting();
                }
            }

            //Notify update
            NotifyPricesUpdated(ccyPairs);
        }

        #region Event handlers
        private void OnTierPricesReceived(object sender, MarketMakerTierPricesEventArgs e)
        {
            // A missing or empty batch returns before anything is notified.
            if ((e == null) || (e.TierPrices == null) || (e.TierPrices.Count == 0))
                return;

            try
            {
                // Collects only pairs whose data was found or created, so a pair with no
                // configuration details is left out of the notification.
                List<string> updatedCcyPairs = new List<string>();

                foreach (var tierPriceCollection in e.TierPrices)
                {
                    if ((tierPriceCollection != null) && (!(string.IsNullOrEmpty(tierPriceCollection.CcyPairName))))
                    {
                        CorePricesData tieredPrices = this.corePriceRepository.GetTieredData(tierPriceCollection.CcyPairName);
                        if (tieredPrices != null)
                        {
                            lock (tieredPrices.LockObj)
                            {
                                tieredPrices.UpdatePrice(tierPriceCollection.TierPrices);
                            }
                            updatedCcyPairs.Add(tierPriceCollection.CcyPairName);
                        }
                    }
                }

                // One event covers the whole batch; because it sits inside the try, an exception
                // thrown by a subscriber is logged here as well.
                NotifyPricesUpdated(updatedCcyPairs);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failure part way through leaves earlier
                // pairs updated without any event being raised.
                MessageLogger.Instance.LogException(MessageLogTypes.Error, "Exception at CorePricesDataStore.OnTierPricesReceived ", ex);
            }
        }

        /// <summary>
        /// Rebuilds the tiers of every listed pair that has or can get data, then reports all pairs
        /// named in the event, including any whose object could not be created.
        /// </summary>
        private void OnTieredConfigUpdated(object sender, MarketMakerConfigUpdateEventArgs e)
        {
            foreach (string ccyPair in e.CcyPairs)
            {
                CorePricesData tieredPrices = this.corePriceRepository.GetTieredData(ccyPair);
                if (tieredPrices == null)
                    continue;

                lock (tieredPrices.LockObj)
                {
                    tieredPrices.UpdateConfiguration();
                }
            }

            NotifyPricesUpdated(e.CcyPairs);
        }
        #endregion

        #region Utility functions
        private void NotifyPricesUpdated(List<string> CcyPairs)
        {
            if ((CcyPairs == null) || (CcyPairs.Count == 0))
                return;

            if (this.PricesUpdated != null)
            {
                // Subscribers receive the caller's list instance itself, not a copy.
                this.PricesUpdated(this, new DataUpdateEventArgs { UpdatedCcyPairs = CcyPairs });
            }
        }
        #endregion
    }
    #region CorePriceDataRepository
    /// <summary>
    /// Maps pair name to its CorePricesData and creates entries lazily; creation here goes through
    /// GetTieredData, so it happens under the instance monitor.
    /// </summary>
    class CorePriceDataRepository : Dictionary<string, CorePricesData>
    {
        public CorePriceDataRepository()
            : base()
        { }

        public CorePricesData GetTieredData(string CcyPair)
        {
            // An empty name is rejected before locking and never creates an entry.
            if (string.IsNullOrEmpty(CcyPair))
                return null;

            CorePricesData tieredData = null;
            // The lookup holds the same lock as AddTieredData, so a read never overlaps a
            // creation; the check inside AddTieredData keeps only one object.
            lock (this)
            {
                if (this.ContainsKey(CcyPair))
                {
                    tieredData = this[CcyPair];
                }
                else
                {
                    tieredData = this.AddTieredData(CcyPair);
                }
            }
            return tieredData;
        }

        /// <summary>
        /// Synchronized locks on the repository instance, so every creation runs one at a time;
        /// plain reads outside GetTieredData are not covered by this lock.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private CorePricesData AddTieredData(string CcyPair)
        {
            CorePricesData tieredData = null;
            if (!this.ContainsKey(CcyPair))
            {
                MarketMakerConfiguration mmConfiguration = Portable.GlobalData.AppData.MarketMakerConfigurationObj as MarketMakerConfiguration;
                var ccyPairConfigDetails = mmConfiguration.GetCcyPairConfigurationDetails(CcyPair);
                // When no configuration exists for the pair, nothing is stored and null is
                // returned, so every later lookup repeats the attempt and logs the message again.
                if (ccyPairConfigDetails == null)
                {
                    string message = "MarketMaker: CcyPair Configuration Details not found for " + CcyPair + " while creating CorePricesData object";
                    MessageLogger.Instance.LogMessage(message);
                    return null;
                }
                this[CcyPair] = new CorePricesData(ccyPairConfigDetails);
            }
            // Returns whichever object is stored for the pair, whether it was just created or
            // already present.
            return this[CcyPair];
        }
    }
    #endregion

    /// <summary>
    /// Holds one pair's tiers and the last raw price list, which UpdateConfiguration replays after
    /// rebuilding tiers; the store changes it only while holding LockObj.
    /// </summary>
    public class CorePricesData
    {
        public string CcyPair { get; set; }
        public List<CorePricesTierData> Tiers { get; set; }

        private decimal midRate;
        private FXRateBasis fxRateBasis;
        private MarketMakerCcyPairConfigDetails ccyPairConfigDetails;
        private List<MarketMakerTierPrice> marketMakerTierPriceList;

        object lockObj = new object();

        public object LockObj { get { return lockObj; } }

        public CorePricesData(MarketMakerCcyPairConfigDetails CcyPairConfigDetailsObj)
        {
            this.ccyPairConfigDetails = CcyPairConfigDetailsObj;
            this.CcyPair = CcyPairConfigDetailsObj.CcyPair;

            FXIRefData refData = Portable.GlobalData.AppData.FXIRefDataObj as FXIRefData;
            // The quote convention is read once here and handed to every tier, so it is not
            // refreshed when tiers are rebuilt.
            this.fxRateBasis = refData.GetQuoteConvention(CcyPair);

            this.Tiers = new List<CorePricesTierData>();
            CreateTiers();
        }

        /// <summary>
        /// The Tier Settings have been changed. Recreate the Tiers list in this object
        /// from the configuration. Preserve the prices received from GridServer, if any
        /// </summary>
        public void UpdateConfiguration()
        {
            // Update the tiered configuration
            CreateTiers();

            // Apply the already received price to the new set of tiers
            UpdatePrice(this.marketMakerTierPriceList);
        }


        /// <summary>
        /// Apply formatting (DP) to the tier objects
        /// </summary>
        public void ApplyFormatting()
        {
            foreach (CorePricesTierData tierData in this.Tiers)
            {
                tierData.ApplyFormatting();
            }
        }

        /// <summary>
        /// Update the prices of the tier objects
        /// </summary>
        /// <param name="MarketMakerTierPriceList"></param>
        internal void UpdatePrice(List<MarketMakerTierPrice> MarketMakerTierPriceList)
        {
            // Saved before the null test, so a null list is remembered too, and a later
            // configuration replay then leaves the fresh tiers without prices.
            this.marketMakerTierPriceList = MarketMakerTierPriceList;

            if (MarketMakerTierPriceList == null)
                return;

            foreach (var tierData in this.Tiers)
            {
                // Tiers are matched on exact equality of size, first match winning. For example,
                // with tiers of 1,000,000, 5,000,000 and 10,000,000 and prices only for the first
                // two, the 10,000,000 tier is cleared.
                MarketMakerTierPrice tierPrice = MarketMakerTierPriceList.FirstOrDefault(x => x.TierSize == tierData.Size);
                if (tierPrice != null)
                {
                    tierData.UpdatePrice(tierPrice);
                }
                else
                {
                    tierData.ClearPrices();
                }
            }

            // Runs after every tier has its new spread, since each percentile depends on the
            // largest spread across all tiers.
            UpdateSpreadInPercentile();
        }

        private void CreateTiers()
        {
            //if we don't clear, same tier gets added twice & hence tiers greater than configured tier count
            this.Tiers.Clear();
            List<MarketMakerTieredPricesConfig> TierConfigSettings = new List<MarketMakerTieredPricesConfig>();
            // Copies the configured list before iterating, and tiers keep the configuration's
            // order. A null setting is skipped, so the tier count can be below the number of
            // configured entries.
            TierConfigSettings.AddRange(this.ccyPairConfigDetails.CoreTieredPricesSettings.TieredPricesConfigList);

            foreach (var tierSetting in TierConfigSettings)
            {
                if (tierSetting != null)
                {
                    this.Tiers.Add(new CorePricesTierData(tierSetting, this.fxRateBasis));
                }
            }
        }
        /// <summary>
        /// Updates Spread for one item in percentile among the available ones. Like say if 
        /// the spread to be updated is the smallest, its assigned 0%, while the largest spread
        /// 100%.
        /// </summary>
        private void UpdateSpreadInPercentile()
        {
            if (this.Tiers == null || this.Tiers.Count == 0)
                return;

            // Percentiles are ratios to the largest spread, truncated by the int cast: spreads
            // 0.5, 1.5 and 2.0 give 25, 75 and 100, and 0.3 against 0.7 gives 42.
            decimal maxSpread = Tiers.Max(t => t.Spread);

            foreach (var tier in Tiers)
            {
                // A largest spread of zero, as when every tier was cleared, sets all percentiles
                // to zero instead of dividing by zero.
                if (maxSpread != 0)
                    tier.SpreadInPercentile = (int)((tier.Spread / maxSpread) * 100);
                else
                    tier.SpreadInPercentile = 0;
            }
        }

        /// <summary>
        /// Linear scan returning the first tier with the given number, or null when none matches.
        /// </summary>
        private CorePricesTierData GetCorePriceTierData(int Tier)
        {
            CorePricesTierData obj = null;
            foreach (var coreTierData in this.Tiers)
            {
                if (coreTierData.Tier == Tier)
                {
                    obj = coreTierData;
                    break;
                }
            }
            return obj;
        }
    }

    /// <summary>
    /// Container holding drilled down prices per tier
    /// </summary>
    public class CorePricesTierData
    {
        private decimal midRate;
        private FXRateBasis fxRateBasis;

        #region Data objects
        private string abbreviatedSize;
        private int tier;
        private decimal spread;

        private decimal size;
        private MarketMakerDataSrcRate bidRate;
        private MarketMakerDataSrcRate offerRate;
        // Display format of spread
        private string displaySpread;
        // Spread in percentile - says how high is the spread compared to the max spread
        private int spreadInPercentile;
        #endregion
        /// <summary>
        /// Starts with empty bid and offer rate objects and no display spread until UpdatePrice or
        /// ClearPrices runs.
        /// </summary>
        public CorePricesTierData(MarketMakerTieredPricesConfig TierDetailsObj, FXRateBasis FXRateBasisObj)
        {
            this.tier = TierDetailsObj.Tier;
            this.size = TierDetailsObj.Size;
            this.fxRateBasis = FXRateBasisObj;

            this.abbreviatedSize = FormatterBase.Instance.GetFormattedAbbreviatedAmount(size);

            this.bidRate = new MarketMakerDataSrcRate();
            this.offerRate = new MarketMakerDataSrcRate();
        }

        /// <summary>
        /// Apply formatting (Decimal Places)
        /// </summary>
        public void ApplyFormatting()
        {
            this.bidRate.ApplyFormatting();
            this.offerRate.ApplyFormatting();

            this.abbreviatedSize = FormatterBase.Instance.GetFormattedAbbreviatedAmount(size);
            // The spread text uses two fewer decimal places than the pair's spot points precision,
            // for example 2 when that precision is 4.
            this.displaySpread = FormatterBase.Instance.GetFormattedValue(spread, fxRateBasis.SpotPointsPrecision - 2);
        }

        /// <summary>
        /// Update the prices for this tier
        /// </summary>
        /// <param name="TierPriceObj"></param>
        public void UpdatePrice(MarketMakerTierPrice TierPriceObj)
        {
            if (TierPriceObj == null)
            {
                ClearPrices();
                return;
            }

            // Bid and offer are rounded to the spot precision with different third arguments to
            // MathUtil.round. New rate objects replace the old ones, so any reference held to a
            // previous rate keeps its old values.
            this.bidRate = new MarketMakerDataSrcRate(fxRateBasis, Portable.MathUtils.MathUtil.round(TierPriceObj.BidRate, fxRateBasis.SpotPrecision, 3));
            this.offerRate = new MarketMakerDataSrcRate(fxRateBasis, Portable.MathUtils.MathUtil.round(TierPriceObj.OfferRate, fxRateBasis.SpotPrecision, 2));
            // The spread comes from the unrounded offer minus bid, converted to pips through
            // double, so it can differ from the gap between the rounded rates shown.
            this.spread = (decimal)(double)Portable.Finance.Utils.GetSpreadInPips(fxRateBasis, (double)(double)(TierPriceObj.OfferRate - TierPriceObj.BidRate));
            this.displaySpread = FormatterBase.Instance.GetFormattedValue(spread, fxRateBasis.SpotPointsPrecision - 2);
        }

        /// <summary>
        /// Clear the prices but preserve the tier configuration. We use this when we don't get any price
        /// for the current tier but Higher tiers have prices.
        /// </summary>
        public void ClearPrices()
        {
            // Tier number and size are kept. The percentile is not touched here;
            // CorePricesData.UpdatePrice recomputes it after its tier loop.
            this.bidRate = new MarketMakerDataSrcRate();
            this.offerRate = new MarketMakerDataSrcRate();
            this.spread = 0;
            this.displaySpread = "--";
        }

        public int Tier
        {
            get { return tier; }
        }

        public decimal Size
        {
            get { return size; }
            set
            {
                // The abbreviation is recomputed only when the size actually changes.
                if (size != value)
                {
                    size = value;
                    this.abbreviatedSize = FormatterBase.Instance.GetFormattedAbbreviatedAmount(size);
                }
            }
        }

        public string AbbreviatedSize
        {
            get { return abbreviatedSize; }
        }

        public MarketMakerDataSrcRate BidRate
        {
            get { return bidRate; }
        }

        public MarketMakerDataSrcRate OfferRate
        {
            get { return offerRate; }
        }

        public decimal Spread
        {
            get { return spread; }
        }

        public string DisplaySpread
        {
            get { return displaySpread; }
        }

        public int SpreadInPercentile
        {
            get
            {
                // A negative stored value reads back as 0; it arises when a spread is negative
                // while the largest is positive, for example -0.5 against 2.0 stores -25.
                if (spreadInPercentile < 0)
                    return 0;

                return spreadInPercentile;
            }
            set
            {
                this.spreadInPercentile = value;
            }
        }
    }
}

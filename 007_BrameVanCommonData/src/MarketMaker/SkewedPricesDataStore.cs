/*
 * Process-wide store of skewed prices per currency pair, fed by three event sources and
 * republishing changes through PricesUpdated. No updates arrive until Intialize reads the
 * market-maker configuration and attaches handlers for risk-warehouse skew updates, core price
 * updates from GridAPIClient and core price settings changes. Each handler turns its event into
 * per-pair values, looks up or creates the pair's SkewPriceDetails in the repository, updates it
 * and collects the pairs that changed. The rate and skew handlers make their updates under the
 * object's LockObj. NotifyPricesUpdated then raises PricesUpdated with those pairs after the lock
 * is released, and subscribers read the new values through GetSkewDetails.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Portable;
using BrameVan.Portable.Finance;
using BrameVan.Common.GridAPI;
using GlobalData = BrameVan.Portable.GlobalData;

namespace BrameVan.Common.Data.MarketMaker
{
    public class SkewedPricesDataStore
    {
        /// <summary>
        /// Guards singleton creation only, not the repository.
        /// </summary>
        private static object instanceLock = new Object();
        private static SkewedPricesDataStore instance = null;

        /// <summary>
        /// Created once in the private constructor and never replaced; Clear empties it but keeps
        /// the same object.
        /// </summary>
        private SkewedPricesRepository skewedPricesRepository = null;
        /// <summary>
        /// Null until Intialize runs.
        /// </summary>
        private MarketMakerConfiguration mmConfiguration = null;

        private SkewedPricesDataStore()
        {
            skewedPricesRepository = new SkewedPricesRepository();
        }

        /// <summary>
        /// Returns the unique instance of SkewedPricesDataStore.
        /// </summary>
        /// <returns>Unique instance</returns>
        public static SkewedPricesDataStore GetInstance()
        {

            // Double-checked: the second test inside the lock stops two threads that both saw null
            // from creating two stores.
            if (instance == null)
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new SkewedPricesDataStore();

                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// Initialise the Skewed prices data store
        /// </summary>
        public void Intialize()
        {
            mmConfiguration = GlobalData.AppData.MarketMakerConfigurationObj as MarketMakerConfiguration;

            try
            {
                // Removing before adding keeps each handler attached once when Intialize is called
                // again; removing a handler that is not attached leaves a standard event
                // unchanged.
                RiskWarehouseDataStore.GetInstance().RiskWareHouseDataUpdateAvailable -= OnRiskWareHouseDataUpdateAvailable;
                GridAPIClient.Instance.MarketMakerCorePriceUpdatesReceived -= OnBestPriceUpdateReceived;
                mmConfiguration.CorePriceSettingsUpdated -= OnCorePriceSettingsUpdated;
            }
            catch(Exception)
            { }
            finally
            {
                // Placed in finally so the subscriptions still happen if the removal step throws.
                RiskWarehouseDataStore.GetInstance().RiskWareHouseDataUpdateAvailable += OnRiskWareHouseDataUpdateAvailable;
                GridAPIClient.Instance.MarketMakerCorePriceUpdatesReceived += OnBestPriceUpdateReceived;
                mmConfiguration.CorePriceSettingsUpdated += OnCorePriceSettingsUpdated;
            }
        }

        /// <summary>
        /// Raised on whichever thread delivered the source event, listing the pairs that changed;
        /// ApplySettings lists every pair.
        /// </summary>
        public event EventHandler<DataUpdateEventArgs> PricesUpdated;

        private void OnCorePriceSettingsUpdated(object sender, MarketMakerConfigUpdateEventArgs e)
        {
            if (e == null || e.CcyPairs == null || e.CcyPairs.Count == 0)
            { return; }

            List<string> UpdatedCcyPairs = new List<string>();
            foreach (var ccyPair in e.CcyPairs)
            {
                //1. Get Ccypair  skewedPricesRepository
                SkewPriceDetails SkewPriceDetailsObj = skewedPricesRepository.GetSkewDetails(ccyPair);
                // The lookup creates missing pairs, so null here means the details could not be
                // built, for example because the pair has no configuration.
                if (SkewPriceDetailsObj == null)
                {
                    MessageLogger.Instance.LogMessage("Error at SkewedPricesDataStore.OnCorePriceSettingsUpdated: Skew Price Details Object not found for  " + ccyPair);
                    continue;
                }

                //2. Update the Skewed MidRate 
                SkewPriceDetailsObj.CalculateSkewedMidRate();
                // Every pair found is reported, whether or not the recalculated mid actually
                // changed.
                UpdatedCcyPairs.Add(ccyPair);
            }

            if (UpdatedCcyPairs.Count > 0)
            {
                // One batched event for all pairs in the settings change.
                NotifyPricesUpdated(UpdatedCcyPairs);
            }
        }

        /// <summary>
        /// Returns the skew price details for the given ccypair
        /// </summary>
        /// <param name="CcyPair"></param>
        /// <returns></returns>
        public SkewPriceDetails GetSkewDetails(string CcyPair)
        {
            //Validate inputs
            if (string.IsNullOrEmpty(CcyPair))
                return null;

            // The repository creates an entry on a miss, so querying a pair registers it; null
            // comes back when construction fails.
            return skewedPricesRepository.GetSkewDetails(CcyPair);

        }

        /// <summary>
        /// Release resources such as unsubscribing events
        /// </summary>
        public void ReleaseResources()
        {
            // After this, no risk-warehouse or core price updates reach the store until Intialize
            // runs again.
            RiskWarehouseDataStore.GetInstance().RiskWareHouseDataUpdateAvailable -= OnRiskWareHouseDataUpdateAvailable;
            GridAPIClient.Instance.MarketMakerCorePriceUpdatesReceived -= OnBestPriceUpdateReceived;
            // Cleared pairs are rebuilt on demand the next time they are looked up.
            skewedPricesRepository.Clear();
        }

        /// <summary>
        /// Clear all skew price details
        /// </summary>
        public void Clear()
        {
            // Pairs come back, with fresh zero rates, the next time they are looked up.
            skewedPricesRepository.Clear();
        }

        /// <summary>
        /// Apply formatting
        /// </summary>
        public void ApplySettings()
        {
            // Keys are copied into a list first, so the loop does not enumerate the dictionary
            // itself.
            List<string> CcyPairList = new List<string>(skewedPricesRepository.Keys);
            if (CcyPairList.Count == 0)
            { return; }

            foreach (var CcyPair in CcyPairList)
            {
                //1. Get Ccypair skew price details
                SkewPriceDetails SkewPriceDetailsObj = skewedPricesRepository[CcyPair];

                //Lock the object for thread safety
                lock (SkewPriceDetailsObj.LockObj)
                {
                    // Reformatting under the lock stops a concurrent rate update from replacing
                    // display objects partway through.
                    SkewPriceDetailsObj.ApplyFormatting();
                }
            }

            // All pairs are reported, since reformatting can change any display string.
            NotifyPricesUpdated(CcyPairList);
        }

        //Event handler for RiskWarehouseUpdate
        private void OnRiskWareHouseDataUpdateAvailable(object sender, DataUpdateEventArgs e)
        {
            if (e == null || e.UpdatedCcyPairs == null || e.UpdatedCcyPairs.Count == 0)
            { return; }

            Dictionary<string, decimal> SkewDictionary = new Dictionary<string, decimal>();
            foreach (string CcyPairData in e.UpdatedCcyPairs)
            {
                // Current skew is read from the warehouse store; the event only names the pairs.
                RiskWarehouseData RWHdata = RiskWarehouseDataStore.GetInstance().GetRiskWarehouseData(CcyPairData);

                if (RWHdata != null && RWHdata.CcyPairSnapShot != null)
                {
                    // Pairs without data or a snapshot are skipped, and the indexer means a pair
                    // listed twice keeps a single entry.
                    SkewDictionary[CcyPairData] = RWHdata.CcyPairSnapShot.Skew;
                }
            }

            HandleSkewUpdate(SkewDictionary);
        }


        //Event handler for BestPriceUpdate
        private void OnBestPriceUpdateReceived(object sender, MarketMakerCorePriceUpdatesEventArgs e)
        {
            if (e == null || e.CorePrices == null || e.CorePrices.Count == 0)
            { return; }

            // Each tuple holds the pair name, a holder with only bid and offer set, and the mid
            // rate.
            var BestPrices = new List<Tuple<string, MarketMakerProviderCorePrice, decimal>>();
            foreach (var CorePrice in e.CorePrices)
            {
                // Null entries and entries without a pair name are skipped.
                if (CorePrice == null || string.IsNullOrEmpty(CorePrice.CcyPairName) || string.IsNullOrEmpty(CorePrice.CcyPairName))
                { continue; }

                // ProviderName is left unset; only the two rates are used further on.
                var ProviderCorePriceObj = new MarketMakerProviderCorePrice
                {
                    BidRate = (Decimal)(CorePrice.BidRate),
                    OfferRate = (Decimal)(CorePrice.OfferRate)
                };
                BestPrices.Add(new Tuple<string, MarketMakerProviderCorePrice, decimal>(CorePrice.CcyPairName, ProviderCorePriceObj, (Decimal)CorePrice.MidRate ));
            }

            HandleRateUpdate(BestPrices);
        }

        /// <summary>
        /// Calculate the Skewed Mid Rate
        /// </summary>
        /// <param name="SkewDictionary"></param>
        private void HandleSkewUpdate(Dictionary<string, decimal> SkewDictionary)
        {
            // The catch wraps the whole loop, so one exception is logged and the remaining pairs
            // are not processed.
            try
            {
                foreach (string CcyPair in SkewDictionary.Keys)
                {
                    decimal Skew = SkewDictionary[CcyPair];
                    SkewPriceDetails SkewPriceDetailsObj = skewedPricesRepository.GetSkewDetails(CcyPair);
                    if (SkewPriceDetailsObj == null)
                    {
                        MessageLogger.Instance.LogMessage("Error: Skew Price Details Object not found for " + CcyPair);
                        continue;
                    }

                    // A fresh list for each pair means every changed pair raises its own
                    // PricesUpdated event rather than one batch.
                    List<string> UpdatedCcyPairs = new List<string>();
                    //Lock the object for thread safety
                    lock (SkewPriceDetailsObj.LockObj)
                    {
                        // The SkewAuto setter recalculates the skewed mid, so comparing first
                        // avoids needless recalculation and events.
                        if (SkewPriceDetailsObj.SkewAuto != Skew)
                        {
                            SkewPriceDetailsObj.SkewAuto = Skew;
                            UpdatedCcyPairs.Add(CcyPair);
                        }
                    }

                    // Notification happens after the lock is released, so subscribers can lock the
                    // same object.
                    if (UpdatedCcyPairs.Count > 0)
                    { NotifyPricesUpdated(UpdatedCcyPairs); }
                }

            }
            catch (Exception Exp)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.LOG_FILE, "Exception at SkewedPricesDataStore.HandleSkewUpdate ", Exp);
            }
        }

        /// <summary>
        /// Update Mid/Bid/Offer Rates
        /// Update SpreadInPips
        /// </summary>
        /// <param name="BestPrices"></param>
        private void HandleRateUpdate(List<Tuple<string, MarketMakerProviderCorePrice, decimal>> BestPrices)
        {
            List<string> UpdatedCcyPairs = new List<string>();

            foreach (var detObj in BestPrices)
            {
                string CcyPair = detObj.Item1;
                decimal BidRate = detObj.Item2.BidRate;
                decimal OfferRate = detObj.Item2.OfferRate;
                decimal MidRate = detObj.Item3;

                SkewPriceDetails SkewPriceDetailsObj = skewedPricesRepository.GetSkewDetails(CcyPair);
                if (SkewPriceDetailsObj == null)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_FILE, LogLevels.ERROR, "Error at SkewedPricesDataStore.HandleRateUpdate : Skew Price Details Object not found for " + CcyPair);
                    continue;
                }

                // Set inside the lock and read after it, so the notification list is built without
                // holding the lock.
                bool IsDataUpdated = false;
                //Lock the object for thread safety
                lock (SkewPriceDetailsObj.LockObj)
                {
                    // If any of the three rates differs, all three are assigned; each setter still
                    // skips values that did not change.
                    if (SkewPriceDetailsObj.BidRate != BidRate || SkewPriceDetailsObj.OfferRate != OfferRate || SkewPriceDetailsObj.MidRate != MidRate)
                    {
                        SkewPriceDetailsObj.BidRate = BidRate;
                        SkewPriceDetailsObj.OfferRate = OfferRate;
                        // The MidRate setter recalculates the skewed mid when the mid changes.
                        SkewPriceDetailsObj.MidRate = MidRate;
                        //calculate bestpricespread
                        SkewPriceDetailsObj.CalculateBestPriceSpread();
                        IsDataUpdated = true;
                    }

                }

                if (IsDataUpdated)
                {
                    UpdatedCcyPairs.Add(CcyPair);
                }
            }

            // One event covers all changed pairs; an empty list raises nothing.
            NotifyPricesUpdated(UpdatedCcyPairs);    
        }


        //notity prices updated
        private void NotifyPricesUpdated(List<string> CcyPairs)
        {
            if (CcyPairs == null || CcyPairs.Count == 0)
            { return; }

            // With no subscribers, the update is not delivered anywhere.
            if (PricesUpdated != null)
            {
                PricesUpdated(this, new DataUpdateEventArgs { UpdatedCcyPairs = CcyPairs });
            }
        }
    }
}

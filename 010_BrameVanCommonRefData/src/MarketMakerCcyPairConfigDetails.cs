/*
 * Holds the configuration of one currency pair: its providers, core price settings, tiered price
 * settings, customer spreads and channel settings. The constructor creates empty settings objects
 * stamped with the pair name. Most Update methods copy incoming values into those existing
 * instances, so references taken earlier from the properties stay current. Channel settings are
 * the exception: they stay null until UpdateChannelSettings accepts an object, and each accepted
 * update builds a new instance. MarketMakerConfigData.ApplyFormatting locks on LockObj around its
 * work on a pair, and Clone gives its copy separate provider, tiered-price, core-price and spread
 * objects.
 */
using System.Collections.Generic;
using BrameVan.Portable.GridAPI;

namespace BrameVan.Common.RefData
{
    public class MarketMakerCcyPairConfigDetails
    {
        public MarketMakerCcyPairConfigDetails(string CurrencyPair)
        {
            ccyPair = CurrencyPair;
            providers = new List<MarketMakerProviderData>();
            // These three settings objects are only reassigned on the copy inside Clone. Every
            // Update method mutates them in place.
            coreTieredPricesSettings = new MarketMakerCoreTieredPricesSettings() { CcyPairName = ccyPair };
            corePriceSettings = new MarketMakerCorePriceSettings() { CcyPairName = ccyPair };
            customerSpreads = new MarketMakerCustomerSpreads() { CcyPairName = ccyPair };
        }

        public MarketMakerCcyPairConfigDetails Clone()
        {
            // MemberwiseClone copies every field by reference, including lockObj and
            // channelSettings, so the clone shares those with the original. Only the fields
            // replaced below are separate.
            MarketMakerCcyPairConfigDetails newMarketMakerCcyPairConfigDetailsObj = this.MemberwiseClone() as MarketMakerCcyPairConfigDetails;
            // The clone starts with its own list, and null providers are skipped. A source list of
            // three entries with one null clones to two.
            newMarketMakerCcyPairConfigDetailsObj.providers = new List<MarketMakerProviderData>();
            foreach (MarketMakerProviderData mmproviderObj in providers)
            {
                if (mmproviderObj != null)
                {
                    newMarketMakerCcyPairConfigDetailsObj.providers.Add(mmproviderObj.Clone());
                }
            }
            newMarketMakerCcyPairConfigDetailsObj.coreTieredPricesSettings = this.coreTieredPricesSettings.Clone();
            newMarketMakerCcyPairConfigDetailsObj.corePriceSettings = this.corePriceSettings.Clone();
            // The spread container is new, but the StreamSpreads entries are added as they stand
            // rather than cloned.
            newMarketMakerCcyPairConfigDetailsObj.customerSpreads = new MarketMakerCustomerSpreads() { CcyPairName = this.customerSpreads.CcyPairName };
            newMarketMakerCcyPairConfigDetailsObj.customerSpreads.StreamSpreadsCollection.AddRange(this.customerSpreads.StreamSpreadsCollection);
            return newMarketMakerCcyPairConfigDetailsObj;
        }

        #region Public Constants
        public const string PROVIDERS = "PROVIDERS";
        public const string PROVIDERS_ORDER = "PROVIDERS_ORDER";
        public const string TIEREDPRICES = "TIEREDPRICES";
        public const string CCY_PAIR = "CCYPAIR";
        public const string CORE_PRICE = "CORE_PRICE";
        #endregion

        #region Public Properties
        public string CcyPair
        {
            get
            {
                return ccyPair;
            }
            set
            {
                // Only ccyPair changes here; the settings objects keep their old CcyPairName.
                // UpdateCorePriceSettings compares against this value, so after a rename, incoming
                // core price settings must carry the new name.
                if (value != ccyPair)
                {
                    ccyPair = value;
                }
            }
        }
        public List<MarketMakerProviderData> Providers
        {
            get
            {
                return providers;
            }
            set
            {
                providers = value;
            }
        }

        public MarketMakerCorePriceSettings CorePriceSettings
        {
            get { return corePriceSettings; }
        }

        public MarketMakerCoreTieredPricesSettings CoreTieredPricesSettings
        {
            get { return coreTieredPricesSettings; }
        }

        public MarketMakerCustomerSpreads CustomerSpreads
        {
            get { return customerSpreads; }
        }

        public MarketMakerChannelSettings ChannelSettings
        {
            get { return channelSettings; }
        }
        #endregion
        #region Public Methods

        public void UpdateCorePriceSettings(MarketMakerCorePriceSettings MarketMakerCorePriceSettingsObj)
        {
            if(MarketMakerCorePriceSettingsObj == null)
            {
                return;
            }
            // A mismatched pair is ignored silently. For example, config for EURUSD ignores core
            // settings named GBPUSD. The tiered and spread updates below do not check the name.
            if(ccyPair != MarketMakerCorePriceSettingsObj.CcyPairName)
            {
                return;
            }
            // Copying field by field keeps the same corePriceSettings instance, so anyone holding
            // CorePriceSettings sees the new values.
            corePriceSettings.CcyPairName = ccyPair;
            corePriceSettings.ManualPrice= MarketMakerCorePriceSettingsObj.ManualPrice;
            corePriceSettings.PricingMode = MarketMakerCorePriceSettingsObj.PricingMode;
            corePriceSettings.Skew = MarketMakerCorePriceSettingsObj.Skew;
            corePriceSettings.SkewingMode = MarketMakerCorePriceSettingsObj.SkewingMode;
            corePriceSettings.Spread = MarketMakerCorePriceSettingsObj.Spread;
            corePriceSettings.AggregationStrategy = MarketMakerCorePriceSettingsObj.AggregationStrategy;
        }

        public void UpdateCoreTieredPriceSettings(MarketMakerCoreTieredPricesSettings CoreTieredPricesSettingsObj)
        {
            if(CoreTieredPricesSettingsObj == null)
            {
                return;
            }
            // The stored name is forced to this pair whatever the incoming object says.
            coreTieredPricesSettings.CcyPairName = ccyPair;
            coreTieredPricesSettings.MinimumSpreadEnabled = CoreTieredPricesSettingsObj.MinimumSpreadEnabled;
            // Without this guard, passing our own list would Clear it before AddRange and lose
            // every tier.
            if (!ReferenceEquals(coreTieredPricesSettings.TieredPricesConfigList, CoreTieredPricesSettingsObj.TieredPricesConfigList))
            {
                coreTieredPricesSettings.TieredPricesConfigList.Clear();
                coreTieredPricesSettings.TieredPricesConfigList.AddRange(CoreTieredPricesSettingsObj.TieredPricesConfigList);
            }
        }

        public void UpdateCustomerSpreads(MarketMakerCustomerSpreads MarketMakerCustomerSpreadsObj)
        {
            if (MarketMakerCustomerSpreadsObj == null)
            {
                return;
            }
            // The streams are replaced wholesale; the stored CcyPairName is left as it was.
            customerSpreads.StreamSpreadsCollection.Clear();
            customerSpreads.StreamSpreadsCollection.AddRange(MarketMakerCustomerSpreadsObj.StreamSpreadsCollection);
        }

        public void UpdateChannelSettings(MarketMakerChannelSettings ChannelSettingsObj)
        {
            if(ChannelSettingsObj == null)
            {
                return;
            }

            if(ChannelSettingsObj.CcyPairName != CcyPair)
            {
                return;
            }
            // A fresh object is built from the incoming values, so a reference obtained earlier
            // from ChannelSettings keeps the old values.
            channelSettings = new MarketMakerChannelSettings(CcyPair,ChannelSettingsObj.ESPWorkflowState, ChannelSettingsObj.RFSWorkflowState, ChannelSettingsObj.ChannelStates);
        }
        #endregion

        object lockObj = new object();

        #region Public Lock Obj
        /// <summary>
        /// This class never locks on this object itself; MarketMakerConfigData.ApplyFormatting
        /// takes it per pair.
        /// </summary>
        public object LockObj
        {
            get { return lockObj; }
        }
        #endregion

        #region Private Variables
        private string ccyPair;
        private List<MarketMakerProviderData> providers;
        private MarketMakerCorePriceSettings corePriceSettings;
        private MarketMakerCustomerSpreads customerSpreads;
        private MarketMakerChannelSettings channelSettings;
        private MarketMakerCoreTieredPricesSettings coreTieredPricesSettings;
        #endregion
    }
}

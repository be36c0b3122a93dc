// Market-maker page: with the market-maker product (the IMM brand), the program's login permissions
// enable the module and MainWindowHelper.RestoreMarketMakerConfiguration (003) loads the pairs,
// providers, tiers, core prices, customer spreads and channels from the stand-in trading server
// through MarketMakerConfigurationHelper into the MarketMakerConfiguration (010) the pages read.
using System.Linq;
using BrameVan.Common.Data.MarketMaker;
using BrameVan.Common.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using Tests.CommonLibs;
using Tests.TradingServer;
using Xunit;

namespace Tests.RFS
{
    [Collection("standin")]
    public class MarketMakerConfigTests : DealerSession
    {
        readonly StandInFixture fx;
        readonly object configuration = AppData.MarketMakerConfigurationObj;

        public MarketMakerConfigTests(StandInFixture fixture)
        {
            fx = fixture;
            // DealingPageControl.InitializeEx sets this for the IMM brand. The dealing page then
            // places no trading-window container, and DealingViewsController.InitializePostLogin
            // (whose page Mono can't load) stops after the price subscriber for this product.
            ApplicationInfo.ProductCode = ProductCodes.MD;
            Assert.Equal(ProductCodes.SingleFXPro, ApplicationInfo.ProductCode);
            LogIn();
            Assert.True(AppData.UserPermissionsObj.EnableMarketMakerModule);
        }

        public override void Dispose()
        {
            AppData.MarketMakerConfigurationObj = configuration;
            base.Dispose();
        }

        static MarketMakerConfiguration Load()
        {
            TestEnv.CallStatic(System.Type.GetType("PrineLia.UI.MainWindowHelper, PrineLia", true), "RestoreMarketMakerConfiguration");
            var loaded = (MarketMakerConfiguration)AppData.MarketMakerConfigurationObj;
            Assert.True(loaded.RestoreSuccessful);
            return loaded;
        }

        [Fact]
        public void PageLoadsTheServersConfiguration()
        {
            var loaded = Load();

            Assert.Equal(fx.Server.Market.Pairs.Keys.OrderBy(p => p), loaded.GetCcyPairs().OrderBy(p => p));
            var details = loaded.GetCcyPairConfigurationDetails("GBP/USD");
            Assert.Equal(new[] { "LP1", "LP2", "LP3" }, details.Providers.Select(p => p.Name));
            Assert.All(details.Providers, p => Assert.Equal(MarketMakerProviderStatus.on, p.Status));
            Assert.Equal(new[] { 1000000m, 2000000m, 3000000m }, details.CoreTieredPricesSettings.TieredPricesConfigList.Select(t => t.Size));
            // Core prices follow the market's quotes.
            Assert.Equal(MarketMakerPricingModes.AUTO, details.CorePriceSettings.PricingMode);
            Assert.InRange(details.CorePriceSettings.ManualPrice, 1.25m, 1.28m);
            // One customer stream and one channel for each customer org (ORG1, ORG2).
            Assert.Equal(new[] { "ORG1", "ORG2" }, details.CustomerSpreads.StreamSpreadsCollection.Select(s => s.Name).OrderBy(n => n));
            Assert.Equal(3, details.CustomerSpreads.StreamSpreadsCollection.Single(s => s.Name == "ORG1").TierSpreadsCollection.Count);
            Assert.Equal(MarketMakerChannelStates.ON, details.ChannelSettings.ESPWorkflowState);
            Assert.Equal(MarketMakerChannelStates.ON, details.ChannelSettings.ChannelStates["ORG1"]);
        }

        // The page's data stores, as MarketMakerControl.InitializePostLogin starts them, after its
        // subscription: the server's core prices reach the liquidity page's provider rates, the skew
        // page's best price (the best bid and offer of the providers on) and the core-prices page's
        // tiers; a provider the liquidity page turns off leaves the best price. The pair is one no
        // other test edits.
        [Fact]
        public void CorePricesReachThePagesDataStores()
        {
            const string pair = "AUD/USD";
            Assert.True(Loader.Load(false));
            var loaded = Load();
            MarketPricesDataStore.GetInstance().Intialize();
            SkewedPricesDataStore.GetInstance().Intialize();
            CorePricesDataStore.GetInstance().Intialize();
            System.Func<string, SkewPriceDetails> bestOf = off => StandInFixture.Wait(() =>
            {
                var rates = MarketPricesDataStore.GetInstance().GetMarketPrice(pair).Where(r => r.ProviderName != off).ToList();
                var best = SkewedPricesDataStore.GetInstance().GetSkewDetails(pair);
                return rates.Count > 0 && best != null && best.BidRate == rates.Max(r => r.BidMarketRate.Rate)
                    && best.OfferRate == rates.Min(r => r.OfferMarketRate.Rate) ? best : null;
            });
            try
            {
                GridAPIClient.Instance.SubscribeForMarketMakerUpdates();
                var price = bestOf(null);
                Assert.Equal((price.BidRate + price.OfferRate) / 2, price.MidRate);
                Assert.InRange(price.MidRate, 0.64m, 0.68m);
                var tiers = StandInFixture.Wait(() =>
                {
                    var data = CorePricesDataStore.GetInstance().GetTieredData(pair);
                    return data != null && data.Tiers.All(t => t.BidRate.Rate > 0) ? data.Tiers : null;
                });
                // Each tier at its own spread, wider with size.
                Assert.Equal(new[] { 1000000m, 2000000m, 3000000m }, tiers.Select(t => t.Size));
                Assert.True(0 < tiers[0].Spread && tiers[0].Spread < tiers[1].Spread && tiers[1].Spread < tiers[2].Spread);

                loaded.Update(pair, new MarketMakerProviderData("LP1", MarketMakerProviderStatus.off));
                bestOf("LP1");
            }
            finally
            {
                loaded.Update(pair, new MarketMakerProviderData("LP1", MarketMakerProviderStatus.on));
                StandInFixture.Wait(() => Load().GetCcyPairConfigurationDetails(pair).Providers.All(p => p.Status == MarketMakerProviderStatus.on) ? pair : null);
                MarketPricesDataStore.GetInstance().ReleaseResources();
                SkewedPricesDataStore.GetInstance().ReleaseResources();
                CorePricesDataStore.GetInstance().ReleaseResources();
                MarketPricesDataStore.GetInstance().Clear();
                CorePricesDataStore.GetInstance().Clear();
            }
        }

        // Edits on the liquidity, core prices, customer spreads and channel pages are kept by the
        // server and come back on the next load; a lowest-tier bid spread edit shifts the higher
        // tiers' bid spreads alike and leaves the offer spreads. The pair is one no other test edits.
        [Fact]
        public void PageChangesComeBackOnTheNextLoad()
        {
            const string pair = "USD/JPY";
            var loaded = Load();
            decimal mid = loaded.GetCcyPairConfigurationDetails(pair).CorePriceSettings.ManualPrice;

            loaded.Update(pair, new MarketMakerProviderData("LP2", MarketMakerProviderStatus.off));
            loaded.UpdateCorePriceSettings(pair, MarketMakerPricingModes.MANUAL);
            loaded.UpdateCustomerSpreadsSettings(pair, "ORG1", 0.5m, true, 1, true);
            loaded.UpdateChannelState(pair, "ORG1", MarketMakerChannelStates.CLOSED);

            StandInFixture.Wait(() =>
            {
                var details = Load().GetCcyPairConfigurationDetails(pair);
                return details.Providers.Single(p => p.Name == "LP2").Status == MarketMakerProviderStatus.off
                    && details.CorePriceSettings.PricingMode == MarketMakerPricingModes.MANUAL && details.CorePriceSettings.ManualPrice == mid
                    && details.CustomerSpreads.StreamSpreadsCollection.Single(s => s.Name == "ORG1").TierSpreadsCollection.Select(t => t.BidSpread).SequenceEqual(new[] { 0.5m, 0.5m, 0.5m })
                    && details.CustomerSpreads.StreamSpreadsCollection.Single(s => s.Name == "ORG1").TierSpreadsCollection.All(t => t.OfferSpread == 0m)
                    && details.ChannelSettings.ChannelStates["ORG1"] == MarketMakerChannelStates.OFF ? details : null;
            });
        }
    }
}

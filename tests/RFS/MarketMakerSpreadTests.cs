// Market maker, customer spreads (CustomerSpreadsPage.OnSpreadChanged ->
// 010/MarketMakerConfiguration.UpdateCustomerSpreadsSettings -> GridAPIClient.UpdateMarketMakerCustomerSpreads),
// sent to the stand-in trading server, which keeps the spreads it accepted.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BrameVan.Common.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Portable.GridAPI;
using Tests.TradingServer;
using Xunit;
using static BrameVan.Portable.GridAPI.MarketMakerCustomerSpreads;

namespace Tests.RFS
{
    [Collection("standin")]
    public class MarketMakerSpreadTests
    {
        readonly StandInFixture fx;

        public MarketMakerSpreadTests(StandInFixture fixture) { fx = fixture; }

        // One pair with stream GOLD, tiers 1..3 whose bid and offer spreads equal their index.
        static MarketMakerConfiguration Configuration()
        {
            var details = new MarketMakerCcyPairConfigDetails("EUR/USD");
            var stream = new StreamSpreads { Name = "GOLD" };
            for (int i = 3; i >= 1; i--) stream.TierSpreadsCollection.Add(new TierSpreads { Index = i, BidSpread = i, OfferSpread = i });
            details.CustomerSpreads.StreamSpreadsCollection.Add(stream);
            var data = new MarketMakerConfigData();
            data.CcyPairsConfigDetails["EUR/USD"] = details;
            data.SupportedCcyPairs.Add("EUR/USD");
            var configuration = new MarketMakerConfiguration();
            configuration.Restore(data);
            return configuration;
        }

        static List<TierSpreads> Tiers(MarketMakerConfiguration configuration)
        {
            return configuration.GetCcyPairConfigurationDetails("EUR/USD").CustomerSpreads.StreamSpreadsCollection[0]
                .TierSpreadsCollection.OrderBy(t => t.Index).ToList();
        }

        [Fact]
        public void LowestTierEditShiftsTheHigherTiersAndTheServerKeepsTheNewSpreads()
        {
            Assert.True(StandInFixture.Login().IsSuccessful);

            var configuration = Configuration();
            var sent = new ManualResetEventSlim();
            bool failed = false;
            configuration.CustomerSpreadSettingsUpdateFailed += (s, e) => failed = true;
            configuration.CustomerSpreadSettingsUpdated += (s, e) => sent.Set();

            configuration.UpdateCustomerSpreadsSettings("EUR/USD", "GOLD", 1.5m, true, 1, true);

            Assert.True(sent.Wait(15000));
            Assert.False(failed);
            var tiers = fx.Server.CustomerSpreads(StandInFixture.Org, "EUR/USD")[0]["ts"].OrderBy(t => (int)t["tid"]).ToList();
            Assert.Equal(new[] { 1.5m, 2.5m, 3.5m }, tiers.Select(t => (decimal)t["bsp"]));
            Assert.Equal(new[] { 1m, 2m, 3m }, tiers.Select(t => (decimal)t["osp"]));
        }

        [Fact]
        public void HigherTierEditOrEditWithoutAdjustChangesOnlyThatTier()
        {
            var configuration = Configuration();
            // Each accepted edit goes to the server on a task of its own: the test waits for both,
            // so none reaches the server after the test.
            int sent = 0;
            configuration.CustomerSpreadSettingsUpdated += (s, e) => Interlocked.Increment(ref sent);

            configuration.UpdateCustomerSpreadsSettings("EUR/USD", "GOLD", 2.2m, false, 2, true);
            configuration.UpdateCustomerSpreadsSettings("EUR/USD", "GOLD", 0.5m, true, 1, false);
            // Unknown streams and tiers are ignored.
            configuration.UpdateCustomerSpreadsSettings("EUR/USD", "SILVER", 9m, true, 1, true);
            configuration.UpdateCustomerSpreadsSettings("EUR/USD", "GOLD", 9m, true, 7, true);

            var tiers = Tiers(configuration);
            StandInFixture.Wait(() => sent == 2 ? configuration : null);
            Assert.Equal(new[] { 0.5m, 2m, 3m }, tiers.Select(t => t.BidSpread));
            Assert.Equal(new[] { 1m, 2.2m, 3m }, tiers.Select(t => t.OfferSpread));
        }
    }
}

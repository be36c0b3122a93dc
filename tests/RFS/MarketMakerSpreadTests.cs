// Market maker, customer spreads (CustomerSpreadsPage.OnSpreadChanged ->
// 010/MarketMakerConfiguration.UpdateCustomerSpreadsSettings -> GridAPIClient.UpdateMarketMakerCustomerSpreads),
// sent to the stand-in trading server: edits that leave the other tiers alone, and edits ignored.
// A lowest-tier edit that shifts the higher tiers is in MarketMakerConfigTests.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BrameVan.Common.RefData;
using Tests.TradingServer;
using Xunit;
using static BrameVan.Portable.GridAPI.MarketMakerCustomerSpreads;

namespace Tests.RFS
{
    [Collection("standin")]
    public class MarketMakerSpreadTests
    {
        // The edits go to the logged-in user's org: the trader's, whoever logged in last.
        public MarketMakerSpreadTests(StandInFixture fixture)
        {
            Assert.True(StandInFixture.Login().IsSuccessful);
        }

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

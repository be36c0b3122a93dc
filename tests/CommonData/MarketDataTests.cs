using System.Collections.Generic;
using System.Linq;
using System.Text;
using BrameVan.Common.Data;
using BrameVan.Common.RefData;
using BrameVan.Common.Subscriptions;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using Xunit;

namespace Tests.CommonData
{
    /// <summary>Rate aggregation into a book (007) and a market-book subscription sent to the server (011).</summary>
    [Collection("commondata")]
    public class MarketDataTests
    {
        readonly GridStandIn Server;

        public MarketDataTests(GridStandIn StandIn)
        {
            Server = StandIn;
            Server.SetGlobals();
        }

        static ESPQuote Quote(string Provider, bool Bid, decimal Rate, decimal Size)
        {
            return new ESPQuote { CcyPair = "EUR/USD", Provider = Provider, IsBid = Bid, Rate = Rate, Size = Size };
        }

        [Fact]
        public void TwoProvidersQuotesAggregateIntoOneBook()
        {
            var request = new MarketBookSubscriptionRequest { RequestId = "R1", CcyPair = "EUR/USD", Size = 1000000, ViewType = MarketDataViewTypes.FullBook };
            SubscriptionDetails.Add("view1", request, false);
            var book = new ESPQuoteBook("R1") { CcyPair = "EUR/USD", DealtCcyBase = true };
            book.BidQuotes.AddRange(new[] { Quote("LP2", true, 1.08512m, 2000000), Quote("LP1", true, 1.08510m, 1000000) });
            book.OfferQuotes.AddRange(new[] { Quote("LP1", false, 1.08515m, 1000000), Quote("LP2", false, 1.08515m, 3000000), Quote("LP1", false, 0m, 5000000) });
            ESPMarketDataBookCollection.Update(new List<ESPQuoteBook> { book });

            MarketDataBook mdb = DataSrcHolder.GetInstance().GetMarketDataBookByViewId("view1");
            Assert.Equal(new[] { "LP2", "LP1" }, mdb.BidRates.Take(2).Select(r => r.FXQuoteObj.Provider));
            Assert.NotEqual(mdb.BidRates[0].PriceGroup, mdb.BidRates[1].PriceGroup);
            // Both offers sit at one level: one colour group and the total of the level; the zero-rate row is cleared.
            Assert.Equal(mdb.OfferRates[0].PriceGroup, mdb.OfferRates[1].PriceGroup);
            Assert.Equal(FormatterBase.Instance.GetFormattedAbbreviatedAmount(4000000m, false, 0), mdb.OfferRates[1].TotalVolume);
            Assert.Equal("--", mdb.OfferRates[2].BigFigure);
            Assert.Equal((int)PriceGroupType.Inactive, mdb.OfferRates[2].PriceGroup);
            Assert.Equal((1.08512m + 1.08515m) / 2, mdb.MidRate);
            Assert.Null(DataSrcHolder.GetInstance().GetMarketDataBookByViewId("nosuchview"));
        }

        [Fact]
        public void MarketBookSubscriptionIsSentToTheServer()
        {
            var manager = new ESPMarketBookSubscriptionManager(AppData.OptionsObj as Options);
            var data = new SubscriptionRequestData { CcyPair = "EUR/USD", Tenor = "SPOT", DealtAmount = 1000000, MinFillSize = 1000, DealtCcy = "EUR", ProviderList = new List<string> { "LP1" }, ViewId = "sv1", RequestedView = "x", MarketDataViewType = MarketDataViewTypes.FullBook };
            manager.Update(new[] { data });
            var sent = Server.Take("/marketdata/subscribeBatch");
            Assert.Single(sent);
            string body = Encoding.UTF8.GetString(sent[0].Value);
            Assert.Contains("EUR/USD", body);
            Assert.Contains("LP1", body);

            // The same request again for the same view sends nothing, nor does one with no providers configured.
            manager.Update(new[] { data });
            data.ViewId = "sv2";
            data.ProviderList = null;
            manager.Update(new[] { data });
            Assert.Empty(Server.Take("/marketdata/subscribeBatch"));
            manager.ReleaseResources();
        }
    }
}

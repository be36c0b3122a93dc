/*
 * Tests ESP market-book subscriptions through ESPMarketBookSubscriptionManager against a logged-in
 * server, and the aggregation of hand-built ESP and RFS quote books into the MarketDataBook that a
 * view reads. The constructor resets the global permissions, reference data and options that the
 * manager and the static book collections read. The subscription tests collect event arguments in
 * concurrent queues, because the handlers are raised off the test thread, and poll those queues
 * with StandInFixture.Wait. The aggregation tests register a request under a view id, push a book
 * through the static Update of its collection, and read the view's book back from DataSrcHolder.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Common.Subscriptions;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using Tests.TradingServer;
using Xunit;

namespace Tests.CommonData
{
    /// <summary>
    /// A market-book subscription (011) sent to the stand-in trading server, and rate aggregation
    /// into a book (007).
    /// </summary>
    [Collection("standin")]
    public class MarketDataTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so these globals are reset before each one;
        /// the fixture parameter only ties the class to the collection's shared fixture.
        /// </summary>
        public MarketDataTests(StandInFixture fixture)
        {
            AppData.UserPermissionsObj = new BrameVan.Portable.GlobalData.UserPermissions();
            // The reference data has a quote convention for EUR/USD only, the single pair that
            // every test here quotes.
            AppData.FXIRefDataObj = new FXIRefData { QuoteConventions = new FXRateBasisList(new[] { new FXRateBasis("EUR/USD") }) };
            AppData.OptionsObj = new Options { ICCOptionsObj = new ICCOptions(), FXIOptionsObj = new FXIOptions() };
        }

        /// <summary>
        /// Builds one EUR/USD ESP quote; side, rate and size are the only fields that vary between
        /// rows.
        /// </summary>
        static ESPQuote Quote(string Provider, bool Bid, decimal Rate, decimal Size)
        {
            return new ESPQuote { CcyPair = "EUR/USD", Provider = Provider, IsBid = Bid, Rate = Rate, Size = Size };
        }

        [Fact]
        public void MarketBookSubscriptionIsAnsweredWithBooksAndSentOncePerRequest()
        {
            Assert.True(StandInFixture.Login().IsSuccessful);
            var manager = new ESPMarketBookSubscriptionManager(AppData.OptionsObj as Options);
            // Three queues: the manager's answers to views, the server's answers to subscriptions,
            // and every book update the client raises.
            var answered = new ConcurrentQueue<MarketBookSubscriptionResponse>();
            var sent = new ConcurrentQueue<MarketBookSubscriptionResponse>();
            var books = new ConcurrentQueue<ESPQuoteBook>();
            manager.MarketBookSubscriptionResponseReceived += (s, e) => { foreach (var r in e.SubscriptionResponses) answered.Enqueue(r); };
            MarketBookSubscriptionResponseEventHandler onServerAnswer = (s, e) => { foreach (var r in e.SubscriptionResponses) sent.Enqueue(r); };
            MarketBookUpdateEventHandler onBook = (s, e) => { foreach (var b in e.ESPQuoteBookCollection) books.Enqueue(b); };
            // The client handlers are kept in locals so the finally block can detach them from the
            // GridAPIClient singleton; otherwise they would outlive this test.
            GridAPIClient.Instance.MarketBookSubscriptionResponseReceived += onServerAnswer;
            GridAPIClient.Instance.MarketBookUpdateReceived += onBook;
            try
            {
                var data = new SubscriptionRequestData { CcyPair = "EUR/USD", Tenor = "SPOT", DealtAmount = 1000000, MinFillSize = 1000, DealtCcy = "EUR", ProviderList = new List<string> { "LP1" }, ViewId = "sv1", RequestedView = "x", MarketDataViewType = MarketDataViewTypes.FullBook };
                manager.Update(new[] { data });
                // The server's answer to the subscription, and the manager's to the view.
                var subscription = StandInFixture.Wait(() => sent.FirstOrDefault());
                // ErrorCode becomes the assertion message when the subscription fails.
                Assert.True(subscription.IsSucessful, subscription.ErrorCode);
                Assert.True(StandInFixture.Wait(() => answered.FirstOrDefault()).IsSucessful);
                // Waits for a book that carries this subscription's request id and has quotes on
                // both sides, which skips books for other requests and one-sided updates.
                var book = StandInFixture.Wait(() => books.FirstOrDefault(b => b.RequestId == subscription.RequestId && b.BidQuotes.Count > 0 && b.OfferQuotes.Count > 0));
                Assert.Equal("EUR/USD", book.CcyPair);
                Assert.All(book.BidQuotes.Concat(book.OfferQuotes), q => Assert.Equal("LP1", q.Provider));
                // The best bid lies below the best offer, so the book is not crossed.
                Assert.True(book.BidQuotes.Max(q => q.Rate) < book.OfferQuotes.Min(q => q.Rate));

                // The same request again for the same view sends nothing, nor does one with no providers configured.
                int count = sent.Count;
                // An identical request for view sv1 a second time.
                manager.Update(new[] { data });
                data.ViewId = "sv2";
                data.ProviderList = null;
                // The same data now under view sv2 with a null provider list.
                manager.Update(new[] { data });
                // Neither call gives a completion event to wait on, so a 1500 ms pause lets any
                // sent request show up in the sent queue before the count is compared.
                Thread.Sleep(1500);
                Assert.Equal(count, sent.Count);
            }
            finally
            {
                GridAPIClient.Instance.MarketBookSubscriptionResponseReceived -= onServerAnswer;
                GridAPIClient.Instance.MarketBookUpdateReceived -= onBook;
                // Runs even when an assertion fails, so the subscriptions are released before the
                // next test.
                manager.ReleaseResources();
            }
        }

        [Fact]
        public void AViewClosedAndOpenedAgainOnTheSamePairIsAnsweredAgain()
        {
            Assert.True(StandInFixture.Login().IsSuccessful);
            var manager = new ESPMarketBookSubscriptionManager(AppData.OptionsObj as Options);
            var answered = new ConcurrentQueue<MarketBookSubscriptionResponse>();
            manager.MarketBookSubscriptionResponseReceived += (s, e) => { foreach (var r in e.SubscriptionResponses) answered.Enqueue(r); };
            try
            {
                var data = new SubscriptionRequestData { CcyPair = "EUR/USD", Tenor = "SPOT", DealtAmount = 1000000, MinFillSize = 1000, DealtCcy = "EUR", ProviderList = new List<string> { "LP1" }, ViewId = "rv1", RequestedView = "x", MarketDataViewType = MarketDataViewTypes.FullBook };
                manager.Update(new[] { data });
                Assert.True(StandInFixture.Wait(() => answered.FirstOrDefault()).IsSucessful);

                // The view is removed and requested again as it was: it takes the subscription back.
                manager.Remove(new[] { data });
                manager.Update(new[] { data });
                // Skip(1) waits for a second answer, with a 3000 ms limit; this response's
                // RequestId carries the view id rv1.
                var again = StandInFixture.Wait(() => answered.Skip(1).FirstOrDefault(), 3000);
                Assert.Equal("rv1", again.RequestId);
                Assert.True(again.IsSucessful);
            }
            finally
            {
                manager.ReleaseResources();
            }
        }

        // Hand-made provider books: fixed rates with two offers at one level and a zero-rate row,
        // which the stand-in's moving quotes do not give on demand.
        [Fact]
        public void TwoProvidersQuotesAggregateIntoOneBook()
        {
            // The request id R1 links this request to the book built below, and view1 is
            // registered against it.
            var request = new MarketBookSubscriptionRequest { RequestId = "R1", CcyPair = "EUR/USD", Size = 1000000, ViewType = MarketDataViewTypes.FullBook };
            SubscriptionDetails.Add("view1", request, false);
            var book = new ESPQuoteBook("R1") { CcyPair = "EUR/USD", DealtCcyBase = true };
            // The bids arrive worst first, LP2 at 1.08512 ahead of LP1 at 1.08510 only by list
            // order, so the assertions check the sorting.
            book.BidQuotes.AddRange(new[] { Quote("LP2", true, 1.08512m, 2000000), Quote("LP1", true, 1.08510m, 1000000) });
            // Offers: LP1 1M and LP2 3M both at 1.08515, plus an LP1 row at rate zero for 5M.
            book.OfferQuotes.AddRange(new[] { Quote("LP1", false, 1.08515m, 1000000), Quote("LP2", false, 1.08515m, 3000000), Quote("LP1", false, 0m, 5000000) });
            ESPMarketDataBookCollection.Update(new List<ESPQuoteBook> { book });

            MarketDataBook mdb = DataSrcHolder.GetInstance().GetMarketDataBookByViewId("view1");
            // Bids are ordered best first: LP2 at 1.08512, then LP1 at 1.08510.
            Assert.Equal(new[] { "LP2", "LP1" }, mdb.BidRates.Take(2).Select(r => r.FXQuoteObj.Provider));
            Assert.NotEqual(mdb.BidRates[0].PriceGroup, mdb.BidRates[1].PriceGroup);
            // Both offers sit at one level: one colour group and the total of the level; the zero-rate row is cleared.
            Assert.Equal(mdb.OfferRates[0].PriceGroup, mdb.OfferRates[1].PriceGroup);
            // The second row at the level shows the level's total, 1M + 3M = 4M, in the
            // formatter's abbreviated form.
            Assert.Equal(FormatterBase.Instance.GetFormattedAbbreviatedAmount(4000000m, false, 0), mdb.OfferRates[1].TotalVolume);
            Assert.Equal("--", mdb.OfferRates[2].BigFigure);
            Assert.Equal((int)PriceGroupType.Inactive, mdb.OfferRates[2].PriceGroup);
            // Mid is (best bid 1.08512 + best offer 1.08515) / 2 = 1.085135; the zero-rate offer
            // does not count as the best offer.
            Assert.Equal((1.08512m + 1.08515m) / 2, mdb.MidRate);
            Assert.Null(DataSrcHolder.GetInstance().GetMarketDataBookByViewId("nosuchview"));
        }

        // An RFS book sorted by provider priority shows each quote once, in priority order.
        [Fact]
        public void PrioritySortedRFSBookShowsEachQuoteOnceInOrder()
        {
            // CUSTOMBOOK sorting with providers listed LP1 then LP2, under reference id RFSR1 that
            // the book below uses.
            var request = new RFSRequest(new RFSPriceRequest { ViewId = "rfsview1", CcyPair = "EUR/USD", PriceType = TradeTypes.Swap, SortType = RFSPriceSortType.CUSTOMBOOK, Providers = new List<string> { "LP1", "LP2" } }) { ReferenceId = "RFSR1" };
            RFSRequestDetails.Add(request, false);
            var book = new RFSQuoteBook("RFSR1") { CcyPair = "EUR/USD" };
            // LP2 comes first and has the higher bid, so rate order and provider order disagree.
            book.BidQuotes.AddRange(new[] { new RFSQuote { CcyPair = "EUR/USD", Provider = "LP2", IsBid = true, Rate = 1.08512m }, new RFSQuote { CcyPair = "EUR/USD", Provider = "LP1", IsBid = true, Rate = 1.08510m } });
            RFSMarketDataBookCollection.Update(new List<RFSQuoteBook> { book });

            MarketDataBook mdb = DataSrcHolder.GetRFSInstance().GetMarketDataBookByViewId("rfsview1");
            // An exact sequence of two rows: provider priority wins over rate, and no quote
            // appears twice.
            Assert.Equal(new[] { "LP1", "LP2" }, mdb.BidRates.Select(r => r.FXQuoteObj.Provider));
        }
    }
}

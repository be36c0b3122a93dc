/*
 * Checks the GridAPI client's parsing of market data, RFS, order and async batch replies, its
 * order request JSON, and compact chief-dealer messages, all from hand-made text. Each test calls
 * a parser or builder directly with a string and reads the result back. The async tests also read
 * the processor's acknowledgement list, which is empty when a batch fails. The constructor
 * installs program services before every test. Order1 is a minimal order fragment shared by the
 * order and async tests.
 */
using System;
using System.Collections.Generic;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.GridAPI;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.GridAPI
{
    /// <summary>
    /// Rules of the GridAPI client's request building and reply parsing (015) that the jobs run
    /// against the stand-in server (tests/TradingServer) do not reach: the replies here are
    /// hand-made because the stand-in never sends them (cut-short or odd fields, contingent
    /// orders, compact chief-dealer messages).
    /// </summary>
    public class GridAPITests
    {
        public GridAPITests()
        {
            ProgramServices.Install();
        }

        [Fact]
        public void MarketDataBookTakesAQuoteIdBeforeTheClosingBracketAndRejectsAShortHeader()
        {
            // The quote's last field, Q2, is taken as its reference id even though it sits right
            // before the closing bracket, and 2000000 becomes the quote's size.
            ESPQuoteBook book = MarketDataBookProcessor.Parse("[R1,5,EUR/USD,0,A,5,[1,2,2000000,LP2,1.08515,Q2]]");
            Assert.Equal(2000000m, book.OfferQuotes[0].Size);
            Assert.Equal("Q2", book.OfferQuotes[0].QuoteReferenceId);

            // A header cut off after the pair name gives a book with no bid quotes rather than an
            // error.
            Assert.Empty(MarketDataBookProcessor.Parse("[R1,5,EUR/USD").BidQuotes);
        }

        [Fact]
        public void RfsQuotesTakeAmountsInDealtOrderAndSkipShortQuotes()
        {
            // Quotes are split on '[' after a header that ends with expiry 30. The first quote's
            // amounts, 1000000 then 850000, follow dealt order, so the bid ends with base 850000
            // and term 1000000. The second quote is too short and is dropped, which leaves no
            // offers.
            RFSQuoteBook book = RFSPriceUpdateProcessor.Parse("RFS1|Spot|0|5|EUR/USD|1|01/17/2025|||||A|30[0|Q1|0|0|1000000|850000|LP1|1.17|1.17||[0|Q2|1|0");

            Assert.Equal("RFS1", book.RequestId);
            Assert.Equal(30, book.Expiry);
            RFSQuote bid = book.BidQuotes[0];
            Assert.Equal(850000m, bid.BaseAmount);
            Assert.Equal(1000000m, bid.TermAmount);
            Assert.Empty(book.OfferQuotes);
        }

        [Fact]
        public void OrderUpdateAppliesTypeRulesAndRecordsBadFields()
        {
            var order = new OrderBase(JObject.Parse("{\"orderId\":\"O1\",\"customerOrg\":\"o1\",\"customerAccount\":\"a1\",\"customerId\":\"u1\",\"orderType\":\"Stop\",\"limitRate\":1.1,\"stopPrice\":1.2," +
                "\"contingencyParameters\":[{\"type\":1,\"groupId\":\"G1\",\"linkedOrderIds\":[\"O2\"]},{\"type\":2,\"groupId\":\"G2\"}]}"));
            // For a Stop order, Price takes stopPrice 1.2 rather than limitRate 1.1. Contingency
            // type 1 reads as OTO, and OUOGroupId ends up as G1.
            Assert.Equal(1.2m, order.Price);
            Assert.Equal(OrderContingencyTypes.OTO, order.ContingencyParamsCollection[0].ContingencyType);
            Assert.Equal("G1", order.OUOGroupId);

            var bad = new OrderBase(JObject.Parse("{\"orderId\":\"O3\",\"customerOrg\":\"o1\",\"customerAccount\":\"a1\",\"customerId\":\"u1\",\"orderType\":\"Nonsense\"}"));
            // An unknown orderType does not throw; the problem is recorded in Exceptions with the
            // field's name in it.
            Assert.Contains(bad.Exceptions, e => e.Contains("orderType"));
        }

        [Fact]
        public void OrderUpdateWithATradesArrayAndNoAcceptedTradeKeepsItsFills()
        {
            OrderBase order = OrderUpdateResponseProcessor.Parse("{" + Order1 + "," +
                "\"trades\":[{\"orderId\":\"O1\",\"tradeId\":\"T1\",\"orderSide\":\"Buy\",\"maker\":false,\"tradeType\":\"Spot\",\"tenor\":\"SPOT\",\"tradeDate\":\"01/15/2025\",\"valueDate\":\"01/17/2025\"," +
                "\"executionTime\":\"01/15/2025 10:00:00:000 GMT\",\"status\":\"Verified\",\"instrument\":\"EUR/USD\",\"dealtIns\":\"EUR\",\"dealtAmount\":1000000,\"settledAmount\":1100000," +
                "\"baseAmount\":1000000,\"termAmount\":1100000,\"spotRate\":1.1,\"rate\":1.1,\"forwardPoints\":0,\"customerOrg\":\"o1\",\"customerAccount\":\"a1\",\"trader\":\"u1\"," +
                "\"counterParty\":\"LP1\",\"cptyTradeId\":\"CT1\",\"counterPartyAccount\":\"LP1-LE\"}]}");

            // The Verified trade in the trades array is kept as the order's one trade notification
            // update.
            Assert.Equal("T1", Assert.Single(order.TradeNotificationUpdates).TradeId);
        }

        [Fact]
        public void AsyncBatchKeepsItsOtherUpdatesBesideAnUnreadableTradeTick()
        {
            var processor = new AsyncMessageResponseProcessor();
            // Each message is an array of type, payload and two more strings, the last of them the
            // acknowledgement id. The TT payload x cannot be read, yet the OM order update is kept
            // and a1 is still acknowledged.
            var responses = processor.Process("[[\"OM\",{" + Order1 + "},\"1\",\"a1\"],[\"TT\",\"x\",\"0\",\"\"]]");

            Assert.Single((List<OrderBase>)responses[AsyncMessageTypes.OrderUpdates]);
            Assert.Equal("a1", processor.GetAckIdList());
        }

        [Fact]
        public void AsyncBatchThatFailsIsNotAcknowledged()
        {
            // The book's timestamp is not a number, so the batch fails after the order update.
            var processor = new AsyncMessageResponseProcessor();
            // The RM book has x where its timestamp belongs, so the whole batch fails, and even a1
            // from the earlier order update is not acknowledged.
            processor.Process("[[\"OM\",{" + Order1 + "},\"1\",\"a1\"],[\"RM\",\"[R1,x,EUR/USD,0,A,5]\",\"1\",\"a2\"]]");

            Assert.Equal("", processor.GetAckIdList());
        }

        /// <summary>
        /// This holds just the order id, customer org, account, user and a Limit type, the fields
        /// these tests need.
        /// </summary>
        const string Order1 = "\"orderId\":\"O1\",\"customerOrg\":\"o1\",\"customerAccount\":\"a1\",\"customerId\":\"u1\",\"orderType\":\"Limit\"";

        [Fact]
        public void OrderRequestJsonFollowsTheOrderTypeAndExpiryRules()
        {
            var request = new OrderRequest { ClientOrderId = "C1", OrderType = OrderTypes.Stop, Price = 1.1m, StopPrice = 1.2m, TimeInForce = OrderExpiryTypes.GTD, EndTime = "20250101-10:00:00", ExpiryTime = 60 };
            // For a Stop order with GTD expiry, no limitPrice is sent but stopPrice is. EndTime
            // goes into executionEndTime, ExpiryTime 60 is not sent, and with no algo strategy
            // there is no strategyType.
            JObject json = JObject.Parse(RequestMessageBuilder.CreateOrderSubmissionRequest(request));
            Assert.Null(json["limitPrice"]);
            Assert.Equal("1.2", (string)json["stopPrice"]);
            Assert.Equal("20250101-10:00:00", (string)json["executionEndTime"]);
            Assert.Null(json["expiryTime"]);
            Assert.Null(json["strategyType"]);

            JObject amend = JObject.Parse(RequestMessageBuilder.CreateOrderAmendmentRequest(new WorkingOrderAmendmentRequest { OrderId = "O1", UpdatedAmount = 5 }));
            // An amendment given only an order id and an amount serializes to exactly two fields,
            // so unset amendment fields are left out.
            Assert.Equal(2, amend.Count);
        }

        [Fact]
        public void OrderRequestSendsTheServerNameOfAValueThatHasOtherNames()
        {
            // GoodTillCancel and LitSwitch are other names the screens use for GTC and LIT_SWITCH.
            var request = new OrderRequest { ClientOrderId = "C1", OrderType = OrderTypes.Limit, Price = 1.1m, TimeInForce = OrderExpiryTypes.GoodTillCancel, AlgoStrategyType = AlgoStrategyTypes.LitSwitch };
            JObject json = JObject.Parse(RequestMessageBuilder.CreateOrderSubmissionRequest(request));
            Assert.Equal("GTC", (string)json["expiryType"]);
            Assert.Equal("LIT_SWITCH", (string)json["strategyType"]);
        }

        [Fact]
        public void CompactChiefDealerMessageDecodesThroughTheFieldTemplate()
        {
            // Base bits 1 (orderId), 3 (instrument) and 23 (msgType): 7 bits per number.
            ChiefDealerMessages messages = CompactMessageProcessor.Parse(@"{""data"":""{\""bitSetMap\"":{\""base\"":[10,0,0,4,0,0,0,0,0,0]},\""dataMap\"":{\""base\"":\""O1\u0001EUR/USD\u0001ORDER_SUBMITTED\""}}""}");

            Assert.Equal("O1", messages.OrderCollection[0].OrderId);
            Assert.Equal("EUR/USD", messages.OrderCollection[0].CcyPair);
        }
    }
}

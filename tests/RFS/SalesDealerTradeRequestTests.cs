// Sales-dealer RFS trades (003/UI/SDRFSTradeRequestBuilder.cs): the customer's accepted quote and
// the original price request become the RFSTradeRequest the GridAPI client sends
// (SDTradingWindow.SubmitRFSTradeRequest -> RFSRequestManager.SendRFSTradeRequest).
using System;
using System.Reflection;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using Xunit;

namespace Tests.RFS
{
    /// <summary>
    /// These tests call the program's internal builders by reflection.
    /// </summary>
    public class SalesDealerTradeRequestTests
    {
        // The builders and the accept arguments are internal to the program.
        static readonly Assembly Program = Assembly.Load("PrineLia");

        /// <summary>
        /// This creates the program's accept-arguments object through its non-public constructor
        /// and sets each property by name. A misspelt name makes GetProperty return null, so the
        /// call fails. The quoteId and provider defaults, Q-7 and LP1, are what the outright test
        /// asserts.
        /// </summary>
        internal static object AcceptArgs(decimal price, RFSTradeSides side, decimal? farSpread, string quoteId = "Q-7", string provider = "LP1")
        {
            object args = Activator.CreateInstance(Program.GetType("PrineLia.UI.SDRFSPriceAcceptEventArgs", true), true);
            Action<string, object> set = (name, value) => args.GetType().GetProperty(name).SetValue(args, value);
            set("CustomerPrice", price);
            set("SpotSpread", 0.0002m);
            set("ForwardSpread", 0.0001m);
            set("FarLegForwardSpread", farSpread);
            set("TradeSide", side);
            set("QuoteId", quoteId);
            set("Provider", provider);
            set("NPFT", (bool?)true);
            // The object is returned untyped because its type is internal.
            return args;
        }

        /// <summary>
        /// This takes a builder class name under PrineLia.UI, builds it through its non-public
        /// constructor and calls its public GetTradeRequest. Any exception the builder throws
        /// arrives wrapped in a TargetInvocationException.
        /// </summary>
        internal static RFSTradeRequest Build(string builder, RFSRequest request, object args)
        {
            object b = Activator.CreateInstance(Program.GetType("PrineLia.UI." + builder, true), true);
            // A null result from the builder passes through the cast as null.
            return (RFSTradeRequest)b.GetType().GetMethod("GetTradeRequest").Invoke(b, new[] { request, args });
        }

        /// <summary>
        /// This is a spot-channel request carrying only the fields the outright test reads back:
        /// reference id, pair, dealt currency and settlement instructions.
        /// </summary>
        static RFSRequest PriceRequest()
        {
            return new RFSRequest(new RFSPriceRequest
            {
                ClientReferenceId = "CR-1", CcyPair = "EUR/USD", DealtCcy = "EUR", SettlementInstructions = "SSI-1",
                Channel = FXIConstants.FXI_DEALING_CHANNEL_SALES_DEALER_RFS_SPOT
            });
        }

        [Fact]
        public void OutrightTradeTakesTheCustomerPriceAndTheRequestsChannel()
        {
            // The accept carries a far spread of 0.0003 even for an outright, so the final null
            // assert has something to drop.
            var trade = Build("SDSpotOutrightTradeRequestBuilder", PriceRequest(), AcceptArgs(1.10250m, RFSTradeSides.Sell, 0.0003m));

            Assert.Equal("EUR/USD", trade.CcyPair);
            Assert.Equal("EUR", trade.DealtCcy);
            Assert.Equal("CR-1", trade.ClientReferenceId);
            Assert.Equal("SSI-1", trade.SettlementInstructions);
            // The trade channel is copied from the price request's Channel.
            Assert.Equal(FXIConstants.FXI_DEALING_CHANNEL_SALES_DEALER_RFS_SPOT, trade.TradeChannel);
            Assert.Equal(1.10250m, trade.AcceptedPrice);
            Assert.Equal(RFSTradeSides.Sell, trade.TradeSide);
            Assert.Equal("Q-7", trade.RFSQuoteId);
            Assert.Equal("LP1", trade.Provider);
            // The spot and forward spreads come from the accept arguments, 0.0002 and 0.0001, not
            // from the request.
            Assert.Equal(0.0002m, trade.SpotSpread);
            Assert.Equal(0.0001m, trade.ForwardSpread);
            Assert.True(trade.NPFT);
            // SFT is never set on the accept, so it stays null.
            Assert.Null(trade.SFT);
            // An outright has no far leg, whatever the accept carried.
            Assert.Null(trade.FarLegForwardSpread);
        }

        [Fact]
        public void SwapTradeKeepsTheFarLegSpreadAndMissingInputsBuildNothing()
        {
            var trade = Build("SDSwapTradeRequestBuilder", PriceRequest(), AcceptArgs(0.00125m, RFSTradeSides.Buy, 0.0003m));
            // Unlike the outright builder, the swap builder keeps the accept's far-leg spread.
            Assert.Equal(0.0003m, trade.FarLegForwardSpread);
            Assert.Equal(RFSTradeSides.Buy, trade.TradeSide);

            // A null request or null accept yields null rather than an exception.
            Assert.Null(Build("SDSwapTradeRequestBuilder", null, AcceptArgs(1m, RFSTradeSides.Buy, null)));
            Assert.Null(Build("SDSwapTradeRequestBuilder", PriceRequest(), null));
        }
    }
}

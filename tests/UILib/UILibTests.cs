/*
 * Checks the non-UI rules of the UI library: InputValidator's price checks on order entry and
 * HtmlTradeTicketPrinter's ticket documents. Each price check takes a price, the bid, the offer,
 * the order type and the side, and its warning or error is compared against the display text for a
 * message key, so the tests follow the text the user would see. Each ticket test fetches the
 * template for a trade type and fills its $…$ placeholders from a Trade. The constructor runs
 * before every test, so an option one test changes is replaced for the next.
 */
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;
using PrineLia.UI;
using Tests.CommonLibs;
using Xunit;

namespace Tests.UILib
{
    /// <summary>
    /// The non-UI rules of PrineLia.UILib (006): order entry checks and the trade ticket print.
    /// </summary>
    [Collection("commonlibs")]
    public class UILibTests : RestoresGlobals
    {
        /// <summary>
        /// Fresh options per test; the off-market alert switch set in one test does not carry into
        /// another.
        /// </summary>
        public UILibTests()
        {
            AppData.OptionsObj = new Options { ICCOptionsObj = new ICCOptions(), FXIOptionsObj = new FXIOptions() };
        }

        /// <summary>
        /// Resolves a message key to its display text for comparison.
        /// </summary>
        static string Text(string key) { return MessageDisplayUtils.Instance.GetDisplayText(key); }

        [Fact]
        public void LimitPriceOffTheMarketOnlyWarns()
        {
            // A bid limit of 1.2010 is above the 1.2002 offer: it draws a warning but no error, so
            // the order may still go.
            InputValidationResult buy = InputValidator.ValidatePrice(1.2010m, 1.2000m, 1.2002m, OrderTypes.LIMIT, TradeSide.BID);
            Assert.Equal(Text("ID_ORDER_BID_GREATER_THAN_OFFER"), buy.WarningMessage);
            Assert.True(string.IsNullOrEmpty(buy.ErrorMessage));

            // An offer limit of 1.1990 is under the 1.2000 bid.
            InputValidationResult sell = InputValidator.ValidatePrice(1.1990m, 1.2000m, 1.2002m, OrderTypes.LIMIT, TradeSide.OFFER);
            Assert.Equal(Text("ID_ORDER_OFFER_LESSER_THAN_BID"), sell.WarningMessage);

            // The user can turn the off-market alert off.
            (AppData.OptionsObj as Options).ICCOptionsObj.OrderEntryOptionsObj.DisableOffMarketPriceOrderAlert = true;
            // With the alert turned off, the same off-market bid gives no warning.
            Assert.True(string.IsNullOrEmpty(
                InputValidator.ValidatePrice(1.2010m, 1.2000m, 1.2002m, OrderTypes.LIMIT, TradeSide.BID).WarningMessage));
        }

        [Fact]
        public void StopPriceMustBeBeyondTheMarket()
        {
            // A buy stop at the offer itself (1.2002) is refused, as is a sell stop at the bid;
            // 1.2010, above the offer, passes. A zero bid and offer mean no market rate, and a
            // zero stop price is invalid.
            Assert.Equal(Text("ID_INVALID_BID_TRIGGER"),
                InputValidator.ValidatePrice(1.2002m, 1.2000m, 1.2002m, OrderTypes.STOP, TradeSide.BID).ErrorMessage);
            Assert.Equal(Text("ID_INVALID_OFFER_TRIGGER"),
                InputValidator.ValidatePrice(1.2000m, 1.2000m, 1.2002m, OrderTypes.STOP, TradeSide.OFFER).ErrorMessage);
            Assert.True(string.IsNullOrEmpty(
                InputValidator.ValidatePrice(1.2010m, 1.2000m, 1.2002m, OrderTypes.STOP, TradeSide.BID).ErrorMessage));
            Assert.Equal(Text("ID_ORDER_MARKET_RATE_UNAVAILABLE"),
                InputValidator.ValidatePrice(1.2010m, 0m, 0m, OrderTypes.STOP, TradeSide.BID).ErrorMessage);
            Assert.Equal(Text("ID_INVALID_STOP_PRICE"),
                InputValidator.ValidatePrice(0m, 1.2000m, 1.2002m, OrderTypes.STOP, TradeSide.BID).ErrorMessage);
        }

        [Fact]
        public void IfDoneLegsMustLieOnTheirSideOfTheParentPrice()
        {
            // For a 1.2000 parent: a bid-side stop loss at 1.2100 and an offer-side one at 1.1900
            // are refused, and a bid-side take profit must lie above the parent, so 1.1900 fails
            // and 1.2100 passes.
            Assert.Equal(Text("ID_INVALID_IF_DONE_SL_TRIGGER_BID_RATE"),
                InputValidator.ValidateIfDoneSLTriggerPrice(1.2100m, 1.2000m, TradeSide.BID).ErrorMessage);
            Assert.Equal(Text("ID_INVALID_IF_DONE_SL_TRIGGER_OFFER_RATE"),
                InputValidator.ValidateIfDoneSLTriggerPrice(1.1900m, 1.2000m, TradeSide.OFFER).ErrorMessage);
            Assert.Equal(Text("ID_INVALID_IF_DONE_TP_LIMIT_BID_RATE"),
                InputValidator.ValidateIfDoneTPLimitPrice(1.1900m, 1.2000m, TradeSide.BID).ErrorMessage);
            Assert.True(string.IsNullOrEmpty(
                InputValidator.ValidateIfDoneTPLimitPrice(1.2100m, 1.2000m, TradeSide.BID).ErrorMessage));
        }

        [Fact]
        public void TradeTicketTemplateIsFilledFromTheTrade()
        {
            // Only the display amounts are given; the ticket must print them as set, each after
            // its currency.
            Trade trade = new Trade
            {
                TradeId = "T-17", OrderId = "O-9", CcyPair = "EUR/USD", TradeType = TradeTypes.Spot, BuySell = OrderSides.Buy,
                CustomerAccount = "ACC1", DisplayBaseAmount = "1,000,000.00", DisplayTermAmount = "1,200,200.00"
            };
            HtmlTradeTicketPrinter printer = HtmlTradeTicketPrinter.Instance();
            string template = printer.GetTradeTicketPrintTemplate(TradeTypes.Spot);
            // The template still holds its placeholders before filling.
            Assert.Contains("$TRADE_ID$", template);

            string html = printer.GetPrintDocument(trade, template);

            Assert.Contains("T-17", html);
            Assert.Contains("EUR 1,000,000.00", html);
            Assert.Contains("USD 1,200,200.00", html);
            // Fields the trade leaves unset print as N/A, and no placeholder such as $SPOT_RATE$
            // may remain.
            Assert.Contains("N/A", html);
            Assert.Contains("&copy; Copyright", html);
            Assert.DoesNotContain("$TRADE_ID$", html);
            Assert.DoesNotContain("$SPOT_RATE$", html);
            // A sell swaps the sides: the account buys the term currency.
            trade.BuySell = OrderSides.Sell;
            // For a sell, the term amount must come before the base amount on the ticket.
            string sell = printer.GetPrintDocument(trade, template);
            Assert.True(sell.IndexOf("USD 1,200,200.00") < sell.IndexOf("EUR 1,000,000.00"));
        }

        [Fact]
        public void SwapTicketTakesTheSwapTemplateAndFillsTheFarLeg()
        {
            // Only the far leg's tenor and UTI are set.
            Trade trade = new Trade { TradeId = "S-1", CcyPair = "EUR/USD", TradeType = TradeTypes.Swap, BuySell = OrderSides.Buy, FarTenor = "1M", FarUTI = "U-FAR" };
            HtmlTradeTicketPrinter printer = HtmlTradeTicketPrinter.Instance();
            string template = printer.GetTradeTicketPrintTemplate(TradeTypes.Swap);
            Assert.Contains("$FAR_TENOR$", template);

            string html = printer.GetPrintDocument(trade, template);

            Assert.Contains("U-FAR", html);
            // Every near and far placeholder must be replaced, even those for values the trade
            // lacks.
            Assert.DoesNotContain("$FAR_", html);
            Assert.DoesNotContain("$NEAR_", html);
        }

        [Fact]
        public void SwapTicketPrintsEachFarAmountInItsCurrency()
        {
            Trade trade = new Trade
            {
                TradeId = "S-2", CcyPair = "EUR/USD", TradeType = TradeTypes.Swap, BuySell = OrderSides.Buy,
                DisplayFarBaseAmount = "1,000,000.00", DisplayFarTermAmount = "1,201,500.00"
            };
            HtmlTradeTicketPrinter printer = HtmlTradeTicketPrinter.Instance();

            // Each far amount must be printed after its own currency: base EUR, term USD.
            string html = printer.GetPrintDocument(trade, printer.GetTradeTicketPrintTemplate(TradeTypes.Swap));

            Assert.Contains("EUR 1,000,000.00", html);
            Assert.Contains("USD 1,201,500.00", html);
        }
    }
}

/*
 * Builds Messages-blotter entries by calling the program's internal AuditMessageBuilder through
 * reflection, then checks how a cancelled order is shown. An OMS order's own cancel is shown as
 * rejected with OMS wording, while a broker cancel keeps the plain cancel wording. Expected texts
 * come from the same MessageDisplayUtils lookup the builder uses. A regenerated message carries no
 * order id.
 */
using System.Reflection;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using PrineLia;
using Xunit;

namespace Tests.Trading
{
    // Messages (audit) blotter: the entry AuditMessageBuilder makes for an order event.
    public class AuditMessageTests
    {
        // AuditMessageBuilder is internal to the program.
        static AuditMessage Build(Order OrderObj, bool ReGenerate = false)
        {
            // The builder is found in the assembly that defines AuditMessage. The parameter types
            // pin the (Order, bool) overload, and a null target works because the method is
            // static.
            MethodInfo get = typeof(AuditMessage).Assembly.GetType("PrineLia.AuditMessageBuilder").GetMethod("GetAuditMessage", new[] { typeof(Order), typeof(bool) });
            return (AuditMessage)get.Invoke(null, new object[] { OrderObj, ReGenerate });
        }

        /// <summary>
        /// Only the trading event and the OMS flag vary between the orders compared.
        /// </summary>
        static Order Cancelled(TradingEvents Event, bool Oms)
        {
            return new Order { OrderId = "O1", CcyPair = "EUR/USD", DealtCcy = "EUR", BuySell = OrderSides.Sell, OrderAmount = 1000000m, TradingEvent = Event, IsOmsOrder = Oms, CustomerId = "u1" };
        }

        [Fact]
        public void CancelledOmsOrder_ShowsRejected_WithOmsWording_BrokerCancelDoesNot()
        {
            // Program services are installed before MessageDisplayUtils and the builder are used.
            ProgramServices.Install();

            AuditMessage oms = Build(Cancelled(TradingEvents.OrderCancelled, true));
            Assert.Equal("O1", oms.OrderId);
            Assert.Equal("u1", oms.Trader);
            // Comparing against looked-up text keeps the test independent of the actual wording.
            Assert.Equal(MessageDisplayUtils.Instance.GetDisplayText("ORDER_REJECTED_PROPER_CASE"), oms.DisplayTradingEvent);
            Assert.Equal(MessageDisplayUtils.Instance.GetDisplayText("ID_OMS_ORDER_CANCELLED_TRADING_EVENT", null), oms.LogMessage);

            AuditMessage broker = Build(Cancelled(TradingEvents.BoOrderCancelled, true));
            Assert.Equal(MessageDisplayUtils.Instance.GetDisplayText("ORDER_CANCELLED_PROPER_CASE"), broker.DisplayTradingEvent);
            Assert.Equal(MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_CANCELLED_TRADING_EVENT", null), broker.LogMessage);
            // This holds only while the two display keys resolve to different texts.
            Assert.NotEqual(broker.DisplayTradingEvent, oms.DisplayTradingEvent);

            // Regenerated for a new log-on: only the time and the text are set.
            Assert.Null(Build(Cancelled(TradingEvents.OrderCancelled, true), true).OrderId);
        }
    }
}

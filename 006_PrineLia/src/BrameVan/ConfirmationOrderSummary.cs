using BrameVan.Portable.Utils;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Finance;

namespace BrameVan
{
    /// <summary>
    /// Represents a class that provide methods for creating different confirmation order summary texts.
    /// </summary>
    public class ConfirmationOrderSummary
    {
        /// <summary>
        /// Represents a method use to get formatted order amount according to status and decimal separator.
        /// </summary>
        /// <param name="OrderAmount">Represents order amount as <see cref="string"/>.</param>
        /// <returns>Formatted order summary as <see cref="string"/>.</returns>
        public static string GetFormatterAbsoluteOrderAmount(string OrderAmount)
        {
            // The amount is parsed from text and only its absolute value is formatted, so
            // "-1000000" shows without a minus sign and the side shown in the text carries the
            // direction.
            Amount amount = new Amount(OrderAmount, false);
            return BrameVan.Portable.Utils.FormatterBase.Instance.GetFormattedValue(amount.AbsoluteDecimalAmount);
        }

        /// <summary>
        /// Represents a method use to get Limit order summary text.
        /// </summary>
        /// <param name="OrderSide">Represents Order Side as <see cref="OrderSides"/>.</param>
        /// <param name="OrderAmount">Represents order amount as <see cref="string"/>.</param>
        /// <param name="DeatCcy">Represents Delt currency as <see cref="string"/>.</param>
        /// <param name="Price">Represents Order rate as <see cref="string"/>.</param>
        /// <returns>Returns order summary as <see cref="string"/>.</returns>
        public static string GetLimitOrderSummary(OrderSides OrderSide,string OrderAmount,string DeatCcy,string Price)
        {
            // Uses the OrderSides overload, so the operator follows limit direction: "<=" for Buy
            // and ">=" for Sell.
            string priceAttribute = OrderSummary.GetOrderSideConditionalPrice(OrderSide,Price);
            return MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_LIMIT", OrderSidesDisplayNameMap.GetDisplayName(OrderSide), ConfirmationOrderSummary.GetFormatterAbsoluteOrderAmount(OrderAmount), DeatCcy, priceAttribute);
        }

        /// <summary>
        /// Represents a method use to get Market order summary text.
        /// </summary>
        /// <param name="OrderSide">Represents Order Side as <see cref="OrderSides"/>.</param>
        /// <param name="OrderAmount">Represents order amount as <see cref="string"/>.</param>
        /// <param name="DeatCcy">Represents Delt currency as <see cref="string"/>.</param>
        /// <param name="Price">Represents Order rate as <see cref="string"/>.</param>
        /// <returns>Returns order summary as <see cref="string"/>.</returns>
        public static string GetMarketOrderSummary(OrderSides OrderSide, string OrderAmount, string DeatCcy, string Price)
        {
            //0:side, 1:amount, 2:ccy, 3:price
            return MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_LIMIT", OrderSidesDisplayNameMap.GetDisplayName(OrderSide), ConfirmationOrderSummary.GetFormatterAbsoluteOrderAmount(OrderAmount) ,DeatCcy , Price);
        }

        /// <summary>
        /// Represents a method use to get Stop order summary text.
        /// </summary>
        /// <param name="TradeSide">Represents trade side <see cref="TradeSide"/>.</param>
        /// <param name="OrderSide">Represents Order Side as <see cref="OrderSides"/>.</param>
        /// <param name="OrderAmount">Represents order amount as <see cref="string"/>.</param>
        /// <param name="DealtCcy">Represents Delt currency as <see cref="string"/>.</param>
        /// <param name="Price">Represents Order rate as <see cref="string"/>.</param>
        /// <param name="TriggerType">Represents trigger type as <see cref="string"/>.</param>
        /// <returns>Returns order summary as <see cref="string"/>.</returns>
        public static string GetStopOrderSummary(TradeSide TradeSide,OrderSides OrderSide, string OrderAmount, string DealtCcy, string Price, string TriggerType)
        {
            // The trigger operator comes from TradeSide (">=" for Buy), while the side shown in
            // the text comes from OrderSide. Callers must pass the two consistently.
            string PriceAttribute = OrderSummary.GetOrderSideConditionalPrice(TradeSide,Price);
            return MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_STOP", OrderSidesDisplayNameMap.GetDisplayName(OrderSide), ConfirmationOrderSummary.GetFormatterAbsoluteOrderAmount(OrderAmount), DealtCcy, TriggerType, PriceAttribute);
        }

        /// <summary>
        /// Represents a method use to get Stop Limit order summary text.
        /// </summary>
        /// <param name="TradeSideType">Represents trade side type <see cref="TradeSide"/>.</param>
        /// <param name="OrderSide">Represents Order Side as <see cref="OrderSides"/>.</param>
        /// <param name="OrderAmount">Represents order amount as <see cref="string"/>.</param>
        /// <param name="DealtCcy">Represents Delt currency as <see cref="string"/>.</param>
        /// <param name="Price">Represents Order rate as <see cref="string"/>.</param>
        /// <param name="LimitPrice">Represents limit price as <see cref="string"/>.</param>
        /// <param name="TriggerType">Represents trigger type as <see cref="string"/>.</param>
        /// <returns>Returns order summary as <see cref="string"/>.</returns>
        public static string GetStopLimitOrderSummary(TradeSide TradeSideType, OrderSides OrderSide, string OrderAmount, string DealtCcy, string Price, string LimitPrice, string TriggerType)
        {
            // Two operators are built: the trigger follows the TradeSide stop direction and the
            // limit follows the OrderSides limit direction. For a Buy with trigger 1.30 and limit
            // 1.31 this gives ">=1.30" and "<=1.31".
            string PriceAttribute = OrderSummary.GetOrderSideConditionalPrice(TradeSideType,Price);
            string LmtPriceAttribute = OrderSummary.GetOrderSideConditionalPrice(OrderSide,LimitPrice);
            // Arguments go as side, amount, currency, limit condition, trigger type, trigger
            // condition, and the resource text relies on these positions.
            return MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_STOP_LMT", OrderSidesDisplayNameMap.GetDisplayName(OrderSide), ConfirmationOrderSummary.GetFormatterAbsoluteOrderAmount(OrderAmount), DealtCcy, LmtPriceAttribute, TriggerType, PriceAttribute);
        }
    }
}

using System;
using System.Text;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Finance;

namespace BrameVan
{
    /// <summary>
    /// Represents a class that provide methods for creating different order summary texts.
    /// </summary>
    public class OrderSummary
    {
        /// <summary>
        /// Represents a method use to get Limit order summary text.
        /// </summary>
        /// <param name="OrderSide">Represents Order Side as <see cref="OrderSides"/>.</param>
        /// <param name="OrderAmount">Represents order amount as <see cref="string"/>.</param>
        /// <param name="DeatCcy">Represents Delt currency as <see cref="string"/>.</param>
        /// <param name="Price">Represents Order rate as <see cref="string"/>.</param>
        /// <param name="ShowAmount">Represents show amount as <see cref="string"/>.</param>
        /// <param name="IsOMSManual">Represents whether it's an OMS Manual Order or not.</param>
        /// <returns>Returns order summary as <see cref="string"/>.</returns>
        public static string GetLimitOrderSummary(OrderSides OrderSide, string OrderAmount, string DeatCcy, string Price, string ShowAmount, Boolean IsOMSManual = false)
        {
            // A buy limit fills at or below the price and a sell limit at or above it, so the
            // matching operator is put before the price. TrimEnd drops trailing blanks: Buy with
            // "1.2345 " gives "<=1.2345", and a null or empty price leaves only "<=".
            StringBuilder SummaryText = new StringBuilder();
            string PriceAttribute = OrderSide == OrderSides.Buy ? "<=" : ">=";
            PriceAttribute += Price;
            PriceAttribute = PriceAttribute.TrimEnd();

            // Only Buy and Sell produce a first line; for any other side the text begins empty.
            if (OrderSide == OrderSides.Buy)
            {
                SummaryText.Append("\t" + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_BUY_LIMIT", OrderAmount, DeatCcy, PriceAttribute));
            }
            else if (OrderSide == OrderSides.Sell)
            {
                SummaryText.Append("\t" + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_SELL_LIMIT", OrderAmount, DeatCcy,PriceAttribute));
            }

            // OMS manual orders carry no show size, so this second line is left out for them.
            // Otherwise it is always added, even when ShowAmount is empty.
            if (!IsOMSManual)
            {
                SummaryText.AppendLine();
                SummaryText.Append("\t" + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_SHOW_SIZE", ShowAmount));
            }

            return SummaryText.ToString();
        }

        /// <summary>
        /// Represents a method use to get Stop order summary text.
        /// </summary>
        /// <param name="OrderSide">Represents Order Side as <see cref="OrderSides"/>.</param>
        /// <param name="OrderAmount">Represents order amount as <see cref="string"/>.</param>
        /// <param name="DealtCcy">Represents Delt currency as <see cref="string"/>.</param>
        /// <param name="Price">Represents Order rate as <see cref="string"/>.</param>
        /// <param name="TriggerType">Represents trigger type as <see cref="string"/>.</param>
        /// <returns>Returns order summary as <see cref="string"/>.</returns>
        public static string GetStopOrderSummary(OrderSides OrderSide, string OrderAmount, string DealtCcy, string Price, string TriggerType)
        {
            string SummaryText = string.Empty;
            // Stops use the reverse operators of limits: a buy stop triggers at or above the price
            // and a sell stop at or below it.
            string PriceAttribute = OrderSide == OrderSides.Buy ? ">=" : "<=";
            PriceAttribute += Price;
            PriceAttribute = PriceAttribute.TrimEnd();

            // Sides other than Buy and Sell return an empty string.
            if (OrderSide == OrderSides.Buy)
            {
                SummaryText = "\t" + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_BUY_STOP_WO_TRIGGER", OrderAmount, DealtCcy, PriceAttribute);
            }
            else if(OrderSide == OrderSides.Sell)
            {
                SummaryText = "\t" + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_SELL_STOP_WO_TRIGGER", OrderAmount, DealtCcy, PriceAttribute);
            }

            return SummaryText;
        }

        /// <summary>
        /// Represents a method use to get Stop Limit order summary text.
        /// </summary>
        /// <param name="OrderSide">Represents Order Side as <see cref="OrderSides"/>.</param>
        /// <param name="OrderAmount">Represents order amount as <see cref="string"/>.</param>
        /// <param name="DealtCcy">Represents Delt currency as <see cref="string"/>.</param>
        /// <param name="Price">Represents Order rate as <see cref="string"/>.</param>
        /// <param name="LimitPrice">Represents limit price as <see cref="string"/>.</param>
        /// <returns>Returns order summary as <see cref="string"/>.</returns>
        public static string GetStopLimitOrderSummary(OrderSides OrderSide, string OrderAmount, string DealtCcy, string Price, string LimitPrice)
        {
            StringBuilder SummaryText = new StringBuilder();
            // The stop operator is applied to the trigger price only; the limit price goes into
            // the text without an operator.
            string PriceAttribute = OrderSide == OrderSides.Buy ? ">=" : "<=";
            PriceAttribute += Price;
            PriceAttribute = PriceAttribute.TrimEnd();

            if (OrderSide == OrderSides.Buy)
            {
                // The display text gets the limit price both trimmed and untrimmed, then the
                // trigger condition, and the resource text picks its placeholders by these
                // positions.
                SummaryText.Append("\t" + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_BUY_STOP_LMT_WO_TRIGGER", OrderAmount, DealtCcy, LimitPrice.TrimEnd(), LimitPrice, PriceAttribute));
            }
            else if(OrderSide == OrderSides.Sell)
            {
                SummaryText.Append("\t" + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_SELL_STOP_LMT_WO_TRIGGER", OrderAmount, DealtCcy, LimitPrice.TrimEnd(), LimitPrice, PriceAttribute));
            }

            return SummaryText.ToString();
        }

        /// <summary>
        /// Represents a method use to get Market order summary text.
        /// </summary>
        /// <param name="OrderAmount">Represents order amount as <see cref="string"/>.</param>
        /// <param name="Range">Represents range as <see cref="string"/>.</param>
        /// <returns>Returns order summary as <see cref="string"/>.</returns>
        public static string GetMarketOrderSummary(string OrderAmount, string Range)
        {
            StringBuilder SummaryText = new StringBuilder();

            // A range that is null, empty or only whitespace falls back to the plain market text.
            if (!string.IsNullOrWhiteSpace(Range))
            {
                SummaryText.Append("\t" + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_MARKET_RANGE", Range));
            }
            else
            {
                SummaryText.Append("\t" + MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_MARKET"));
            }

            return SummaryText.ToString();
        }

        /// <summary>
        /// Represents a method use to get TPSL order summary text.
        /// </summary>
        /// <param name="OrderSide">Represents Order Side as <see cref="OrderSides"/>.</param>
        /// <param name="OrderAmount">Represents order amount as <see cref="string"/>.</param>
        /// <param name="DealtCcy">Represents Delt currency as <see cref="string"/>.</param>
        /// <param name="TPLimitPrice">Represents profitable order price as <see cref="string"/>.</param>
        /// <param name="SLTriggerPrice">Represents stop order price as <see cref="string"/>.</param>
        /// <param name="TriggerType">Represents trigger type as <see cref="string"/>.</param>
        /// <returns>Returns order summary as <see cref="string"/>.</returns>
        public static string GetTPSLOrderSummary(OrderSides OrderSide, string OrderAmount, string DealtCcy, string TPLimitPrice, string SLTriggerPrice, string TriggerType)
        {
            // Builds two indented sections: the take-profit as a limit and the stop-loss as a
            // stop, both on the order's own side.
            StringBuilder SummaryText = new StringBuilder();

            SummaryText.Append("    " + MessageDisplayUtils.Instance.GetDisplayText("ID_TPSL_ORDER1_SUMMARY"));
            SummaryText.AppendLine();
            // An empty show amount with IsOMSManual false means the limit part always ends with a
            // show-size line that has no amount.
            SummaryText.Append(OrderSummary.GetLimitOrderSummary(OrderSide, OrderAmount, DealtCcy, TPLimitPrice, string.Empty, false));
            SummaryText.AppendLine();

            SummaryText.Append("    " + MessageDisplayUtils.Instance.GetDisplayText("ID_TPSL_ORDER2_SUMMARY"));
            SummaryText.AppendLine();
            SummaryText.Append(OrderSummary.GetStopOrderSummary(OrderSide, OrderAmount, DealtCcy, SLTriggerPrice, TriggerType));

            return SummaryText.ToString();
        }

        /// <summary>
        /// Represents a method use to get If Done - Limit order summary text.
        /// </summary>
        /// <param name="OrderSide">Represents Order Side as <see cref="OrderSides"/>.</param>
        /// <param name="OrderAmount">Represents order amount as <see cref="string"/>.</param>
        /// <param name="DealtCcy">Represents Delt currency as <see cref="string"/>.</param>
        /// <param name="TPLimitPrice">Represents profitable order price as <see cref="string"/>.</param>
        /// <returns>Returns order summary as <see cref="string"/>.</returns>
        public static string GetIfDoneLimitOrderSummary(OrderSides OrderSide, string OrderAmount, string DealtCcy, string TPLimitPrice)
        {
            StringBuilder SummaryText = new StringBuilder();
            // The take-profit leg of an if-done closes the first order, so it runs on the opposite
            // side: a Buy order gets a Sell limit shown with ">=" before the price.
            OrderSides profitableOrderSide = OrderSide == OrderSides.Buy ? OrderSides.Sell : OrderSides.Buy;

            SummaryText.Append("    " + MessageDisplayUtils.Instance.GetDisplayText("ID_IF_DONE_TP_LIMIT_SUMMARY"));
            SummaryText.AppendLine();
            SummaryText.Append(OrderSummary.GetLimitOrderSummary(profitableOrderSide, OrderAmount, DealtCcy, TPLimitPrice, string.Empty, false));

            return SummaryText.ToString();
        }

        /// <summary>
        /// Represents a method use to get If Done - Stop order summary text.
        /// </summary>
        /// <param name="OrderSide">Represents Order Side as <see cref="OrderSides"/>.</param>
        /// <param name="OrderAmount">Represents order amount as <see cref="string"/>.</param>
        /// <param name="DealtCcy">Represents Delt currency as <see cref="string"/>.</param>
        /// <param name="SLTriggerPrice">Represents stop order price as <see cref="string"/>.</param>
        /// <param name="TriggerType">Represents trigger type as <see cref="string"/>.</param>
        /// <returns>Returns order summary as <see cref="string"/>.</returns>
        public static string GetIfDoneStopOrderSummary(OrderSides OrderSide, string OrderAmount, string DealtCcy, string SLTriggerPrice, string TriggerType)
        {
            StringBuilder SummaryText = new StringBuilder();
            // The stop-loss leg also runs on the opposite side, so a Buy order gets a Sell stop
            // shown with "<=" before the price.
            OrderSides profitableOrderSide = OrderSide == OrderSides.Buy ? OrderSides.Sell : OrderSides.Buy;

            SummaryText.Append("    " + MessageDisplayUtils.Instance.GetDisplayText("ID_IF_DONE_SL_STOP_SUMMARY"));
            SummaryText.AppendLine();
            SummaryText.Append(OrderSummary.GetStopOrderSummary(profitableOrderSide, OrderAmount, DealtCcy, SLTriggerPrice, TriggerType));

            return SummaryText.ToString();
        }

        /// <summary>
        /// Represents a method use to get If Done order summary text.
        /// </summary>
        /// <param name="OrderSide">Represents Order Side as <see cref="OrderSides"/>.</param>
        /// <param name="OrderAmount">Represents order amount as <see cref="string"/>.</param>
        /// <param name="DealtCcy">Represents Delt currency as <see cref="string"/>.</param>
        /// <param name="TPLimitPrice">Represents profitable order price as <see cref="string"/>.</param>
        /// <param name="SLTriggerPrice">Represents stop order price as <see cref="string"/>.</param>
        /// <param name="TriggerType">Represents trigger type as <see cref="string"/>.</param>
        /// <returns>Returns order summary as <see cref="string"/>.</returns>
        public static string GetIfDoneOrderSummary(OrderSides OrderSide, string OrderAmount, string DealtCcy, string TPLimitPrice, string SLTriggerPrice, string TriggerType)
        {
            StringBuilder SummaryText = new StringBuilder();
            // The limit part comes first, then the stop part, separated by one line break.
            SummaryText.Append(GetIfDoneLimitOrderSummary(OrderSide, OrderAmount, DealtCcy, TPLimitPrice));
            SummaryText.AppendLine();
            SummaryText.Append(GetIfDoneStopOrderSummary(OrderSide, OrderAmount, DealtCcy, SLTriggerPrice, TriggerType));

            return SummaryText.ToString();
        }

        /// <summary>
        /// Represents a method use to get conditional text according to order side.
        /// </summary>
        /// <param name="OrderSide">Represents order side.</param>
        /// <returns>Returns conditional text.</returns>
        public static string GetOrderSideConditionalText(OrderSides OrderSide)
        {
            // This overload follows limit direction (Buy "<="), while the TradeSide overload below
            // follows stop direction (Buy ">="), so the two are not interchangeable.
            return OrderSide == OrderSides.Buy ? "<=" : ">=";
        }

        /// <summary>
        /// Represents a method use to get conditional text according to trade side.
        /// </summary>
        /// <param name="Side">Represents trade side.</param>
        /// <returns>Returns conditional text.</returns>
        public static string GetOrderSideConditionalText(TradeSide Side)
        {
            // Any side other than Buy yields "<=", matching the stop operators in the order
            // summaries.
            return Side == TradeSide.Buy ? ">=" : "<=";
        }

        /// <summary>
        /// Represents a method use to get the price text with conditional operation according to order side.
        /// </summary>
        /// <param name="OrderSide">Represents order side.</param>
        /// <param name="Price">Represents Order rate as <see cref="string"/>.</param>
        /// <returns>Returns order summary as <see cref="string"/>.</returns>
        public static string GetOrderSideConditionalPrice(OrderSides OrderSide,string Price)
        {
            string priceAttribute = GetOrderSideConditionalText(OrderSide);
            priceAttribute += Price;
            // Trailing whitespace of the price is removed, and a null price leaves only the
            // operator.
            priceAttribute = priceAttribute.TrimEnd();

            return priceAttribute;
        }

        /// <summary>
        /// Represents a method use to get the price text with conditional operation according to trade side.
        /// </summary>
        /// <param name="Side">Represents trade side.</param>
        /// <param name="Price">Represents Order rate as <see cref="string"/>.</param>
        /// <returns>Returns order summary as <see cref="string"/>.</returns>
        public static string GetOrderSideConditionalPrice(TradeSide Side, string Price)
        {
            string priceAttribute = GetOrderSideConditionalText(Side);
            priceAttribute += Price;
            priceAttribute = priceAttribute.TrimEnd();
            return priceAttribute;
        }
    }
}

/*
 * Builds an OrderRequest by calling a long list of abstract getters that each subclass supplies,
 * then stamps the order with a client id and submission times. GetOrderRequest calls the getters
 * in a fixed order, and some are called only in certain cases: market range for non-pure market
 * orders, stop price for stop orders, end and expiry time for GTD orders, and time in RiskNet for
 * directed orders. Client ids come from a static counter shared by every builder instance and
 * guarded by a static lock, so concurrent builders never draw the same sequence number.
 */
using System;
using System.Collections.Generic;

using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public abstract class OrderRequestBuilder
    {
        /// <summary>
        /// Pattern for start and end time text: four-digit year, month, day, a hyphen, then 24-hour
        /// hours, minutes and seconds.
        /// </summary>
        public const string START_TIME_STRING_FORMAT = "yyyyMMdd-HH:mm:ss";
        public const string END_TIME_STRING_FORMAT = "yyyyMMdd-HH:mm:ss";

        protected abstract string GetCcyPair();
        protected abstract string GetDealtCcy();
        protected abstract OrderSides GetOrderSide();
        protected abstract decimal GetPrice();
        protected abstract decimal GetOrderAmount();
        protected abstract decimal GetMinQuantity();
        protected abstract decimal GetMaxShowSize();
        protected abstract OrderTypes GetOrderType();
        protected abstract decimal GetMarketRange();
        protected abstract decimal GetStopPrice();
        protected abstract string GetStartTime();
        protected abstract OrderExpiryTypes GetTimeInForce();
        protected abstract string GetEndTime();
        protected abstract decimal GetExpiryTime();
        protected abstract List<OrderExecutionStrategies> GetExecutionStrategies();
        protected abstract List<string> GetPreferredProviders();
        protected abstract string GetTradeChannel();
        protected abstract string GetCustomerOrg();
        protected abstract string GetCustomerId();
        protected abstract string GetCustomerAccount();
        protected abstract string GetMetaData();
        protected abstract List<ContingencyParams> GetContingencyParams();
        protected abstract TradingAlgo GetExecutionStrategyParams();
        protected abstract string GetOrderNotes();
        protected abstract string GetSpotSpread();
        protected abstract string GetFixingDate();
        protected abstract string GetFixingTenor();
        protected abstract string GetValueDate();
        protected abstract string GetTenor();
        protected abstract string GetECNName();
        protected abstract int GetTimeInRiskeNet();
        protected abstract string GetExecutionStrategyName();
        protected abstract string GetViewId();
        protected abstract string GetFixingName();
        protected abstract AlgoStrategyTypes GetAlgoStrategyType();
        protected abstract bool IsPureMarketOrder { get; }
        protected abstract bool IsDirectedOrder { get; }
        protected abstract bool IsManualOrder { get; }

        /// <summary>
        /// Static, so one counter is shared by all subclasses and instances, and it is only changed
        /// inside the lock in GetNewClientOrderId.
        /// </summary>
        static Int32 sequenceId = 0;
        static object lockObj = new object();

        protected virtual OrderRequest GetOrderRequest()
        {
            OrderRequest order = new OrderRequest();

            // The id is drawn first, so every call to GetOrderRequest consumes a sequence number
            // even if a later getter throws.
            order.ClientOrderId = GetNewClientOrderId();
            order.CcyPair = GetCcyPair();
            order.DealtCcy = GetDealtCcy();
            order.BuySell = GetOrderSide();
            order.Price = GetPrice();
            order.OrderAmount = GetOrderAmount();
            order.MinQuantity = GetMinQuantity();
            order.MaxShowSize = GetMaxShowSize();
            order.OrderType = GetOrderType();
            // Must be set before the switch below, because the Market case reads
            // order.PureMarketOrder to decide whether a range applies.
            order.PureMarketOrder = IsPureMarketOrder;
            order.IsManualOrder = IsManualOrder;

            // Only Market, Stop and StopLimit get an extra field; for any other type, and for a
            // pure market order, MarketRange and StopPrice are left as OrderRequest initialises
            // them.
            switch (order.OrderType)
            {
                case OrderTypes.Market:
                    if (!order.PureMarketOrder)
                    {
                        order.MarketRange = GetMarketRange();
                    }
                    break;
                case OrderTypes.Stop:
                case OrderTypes.StopLimit:
                    order.StopPrice = GetStopPrice();
                    break;
            }


            order.StartTime = GetStartTime();
            order.TimeInForce = GetTimeInForce();
            if (order.TimeInForce == OrderExpiryTypes.GTD)
            {
                order.EndTime = GetEndTime();
                // A GTD order uses EndTime when the subclass gives one; only when it is null or
                // empty is the relative ExpiryTime asked for.
                if (String.IsNullOrEmpty(order.EndTime))
                    order.ExpiryTime = GetExpiryTime();
            }
            order.ExecutionStrategies = GetExecutionStrategies();
            order.PreferredProviders = GetPreferredProviders();
            order.TradeChannel = GetTradeChannel();
            order.CustomerOrg = GetCustomerOrg();
            order.CustomerId = GetCustomerId();
            order.SpotSpread = GetSpotSpread();
            order.CustomerAccount = GetCustomerAccount();
            order.ContingencyParamsCollection = GetContingencyParams();

            order.FixingDate = GetFixingDate();
            order.FixingTenor = GetFixingTenor();
            order.ValueDate = GetValueDate();
            order.Tenor = GetTenor();
            order.ExecutionStrategyParams = GetExecutionStrategyParams();
            order.MetaData = GetMetaData();
            order.OrderNotes = GetOrderNotes();
            order.ECNName = GetECNName();

            order.TimeSubmittedInUTC = DateTime.UtcNow;
            // Local clock ticks counted from year 1, converted to milliseconds; the status-query
            // time starts at this same value, while TimeSubmittedInUTC is stamped separately from
            // the UTC clock.
            order.TimeSubmitted = new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds;
            order.TimeLastQueriedForStatus = order.TimeSubmitted;
            order.DirectedOrder = IsDirectedOrder;
            // GetTimeInRiskeNet is consulted only for directed orders, so other builders may
            // return any value from it.
            if (order.DirectedOrder)
            {
                order.TimeInRiskNet = GetTimeInRiskeNet();
            }
            order.ExecutionStrategyName = GetExecutionStrategyName();
            order.ViewId = GetViewId();
            order.FixingName = GetFixingName();

            order.AlgoStrategyType = GetAlgoStrategyType();
            return order;

        }

        /// <summary>
        /// The id is the sequence followed by the "HHmmssfff" time. At 9:05:07.123 with sequence 12
        /// it gives "12090507123". The time part is always nine digits, so no two sequence numbers
        /// give the same id.
        /// </summary>
        protected string GetNewClientOrderId()
        {
            string uniqueId = string.Empty;
            DateTime dateTime;
            // The lock makes the increment and the time read one step, so two threads cannot take
            // the same sequence number.
            lock (lockObj)
            {
                try
                {
                    sequenceId++;
                    dateTime = CommonUtils.GetCurrentDateTime();

                    uniqueId = sequenceId.ToString() + dateTime.ToString("HHmmssfff");
                }
                catch (Exception ex)
                {
                    // On failure the error is logged and the method returns the empty string it
                    // started with, so callers can receive an empty ClientOrderId.
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception while generating New ClientOrder Id.", ex);
                }
            }
            return uniqueId;
        }
    }
}

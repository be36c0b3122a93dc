/*
 * Carries one order's fields as the client submits them, together with client-side tracking state
 * such as the submission times and the pending-status and timeout flags. Clone gives a copy whose
 * three lists can be changed without touching the source. GetAutomationLog and GetAutomationEvent
 * supply a log line and a fixed event name for IAutomationData.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// An ESP order as the client submits it (filled by OrderRequestBuilder, written to JSON by
    /// RequestMessageBuilder.CreateOrderSubmissionRequestData).
    /// </summary>
    public class OrderRequest : IAutomationData
    {
        public string ClientOrderId { get; set; }
        public string CcyPair { get; set; }
        public string DealtCcy { get; set; }
        public OrderSides BuySell { get; set; }
        public decimal Price { get; set; }
        public decimal OrderAmount { get; set; }
        public decimal MinQuantity { get; set; }
        public decimal MaxShowSize { get; set; }
        public OrderTypes OrderType { get; set; }
        public bool PureMarketOrder { get; set; }
        public bool IsManualOrder { get; set; }
        public decimal MarketRange { get; set; }
        public decimal StopPrice { get; set; }
        public string StartTime { get; set; }
        public OrderExpiryTypes TimeInForce { get; set; }
        public string EndTime { get; set; }
        public decimal ExpiryTime { get; set; }
        public List<OrderExecutionStrategies> ExecutionStrategies { get; set; }
        public List<string> PreferredProviders { get; set; }
        public string TradeChannel { get; set; }
        public string CustomerOrg { get; set; }
        public string CustomerId { get; set; }
        public string CustomerAccount { get; set; }
        public string SpotSpread { get; set; }
        public List<ContingencyParams> ContingencyParamsCollection { get; set; }
        public string FixingDate { get; set; }
        public string FixingTenor { get; set; }
        public string ValueDate { get; set; }
        public string Tenor { get; set; }
        public TradingAlgo ExecutionStrategyParams { get; set; }
        public string MetaData { get; set; }
        public string OrderNotes { get; set; }
        public string ECNName { get; set; }
        public DateTime TimeSubmittedInUTC { get; set; }
        /// <summary>Local time in milliseconds since year 0001.</summary>
        public double TimeSubmitted { get; set; }
        public double TimeLastQueriedForStatus { get; set; }
        public bool QueryingPendingStatus { get; set; }
        public bool TimeoutWarningIssued { get; set; }
        public bool DirectedOrder { get; set; }
        public int TimeInRiskNet { get; set; }
        public string ExecutionStrategyName { get; set; }
        public string ViewId { get; set; }
        public string FixingName { get; set; }
        public AlgoStrategyTypes AlgoStrategyType { get; set; }
        public FXIViews FXIView { get; set; }

        /// <summary>
        /// Shallow copy with its own lists (the list elements are shared).
        /// </summary>
        public OrderRequest Clone()
        {
            // MemberwiseClone copies every field as it stands, so any object reference held in a
            // field still points at the same object as in the source, except for the three lists
            // that are replaced below.
            OrderRequest clone = (OrderRequest)this.MemberwiseClone();
            // A null list stays null in the clone. Otherwise the new list holds the same elements,
            // so adding or removing items affects only one side, while changing a shared element
            // shows in both.
            if (ExecutionStrategies != null) clone.ExecutionStrategies = new List<OrderExecutionStrategies>(ExecutionStrategies);
            if (PreferredProviders != null) clone.PreferredProviders = new List<string>(PreferredProviders);
            if (ContingencyParamsCollection != null) clone.ContingencyParamsCollection = new List<ContingencyParams>(ContingencyParamsCollection);
            return clone;
        }

        public string GetAutomationLog()
        {
            // The fields are joined with '|' in a fixed order: id, pair, side, order type, amount,
            // price. A null ClientOrderId or CcyPair gives an empty field, because string
            // concatenation treats null as empty. Amount and price are formatted through
            // Converter.ConvertToString.
            return ClientOrderId + "|" + CcyPair + "|" + BuySell.ToString() + "|" + OrderType.ToString() + "|" + Converter.ConvertToString(OrderAmount) + "|" + Converter.ConvertToString(Price);
        }

        public string GetAutomationEvent()
        {
            // Every OrderRequest reports this same constant tag, whatever its content.
            return "ORDER_SUBMISSION";
        }
    }
}

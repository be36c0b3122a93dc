/*
 * Keeps a client trading order together with the trades executed against it, and works out filled
 * amount, unfilled amount, fill price and display counterparty from those trades. An Order is
 * built in one of three ways: from an OrderRequest through Update, by copying an OrderBase, or by
 * binary deserialization through the protected constructor, which reads the same keys that
 * GetObjectData writes. After construction, ProcessTrade and ProcessCancelledTrade add or remove
 * trades across the verified, pre-rate verified and cancelled lists, and then recompute the
 * totals. ProcessCancelledTrade holds SyncObject and reports changes through BeginEdit and
 * EndEdit, while Clone copies the lists so a snapshot can change independently of the live order.
 */
namespace BrameVan.Common.GridAPI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Security.Permissions;
    using System.Threading;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Utils;
    using BrameVan.Portable.Finance;
    using System.Collections.ObjectModel;
    using Telerik.Windows.Data;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Order uses custom ISerializable serialization, so any field added to the order must be both
    /// written in GetObjectData and read in the protected constructor, under the same key, or it is
    /// lost on a round trip.
    /// </summary>
    [Serializable]
    public class Order : OrderBase, ISerializable
    {
        // Names of the properties the order book reports as changed.
        public const string FNAME_ORDERSTATE = "OrderState";
        public const string FNAME_ALLOWCANCEL = "AllowCancel";
        public const string FNAME_ALLOWFILLATMARKET = "AllowFillAtMarket";
        public const string FNAME_ALLOWAMEND = "AllowAmend";

        public Order()
		{
		}

        /// <summary>
        /// Reads entries by name rather than fetching a fixed set of keys. A key missing from the
        /// stream leaves its member at its default value, and a name the switch does not list is
        /// ignored.
        /// </summary>
        protected Order(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // IsClosed is held here and applied to the backing field only after the loop, so a
            // stream without that key leaves isClosed at its default.
            bool? tempClosedVar = null;
            foreach (var entry in info)
            {
                if (!string.IsNullOrEmpty(entry.Name))
                {

                    switch (entry.Name)
                    {
                        case "OrderId":
                            // Each case reads its value again by the same key. The value is cast
                            // to the type GetObjectData wrote, so that cast must change if the
                            // written type changes.
                            this.OrderId = (string)info.GetValue("OrderId", typeof(string));
                            break;
                        case "ClientOrderId":
                            this.ClientOrderId = (string)info.GetValue("ClientOrderId", typeof(string));
                            break;
                        case "TransactionId":
                            this.TransactionId = (string)info.GetValue("TransactionId", typeof(string));
                            break;
                        case "CcyPair":
                            this.CcyPair = (string)info.GetValue("CcyPair", typeof(string));
                            break;
                        case "OrderType":
                            this.OrderType = (OrderTypes)info.GetValue("OrderType", typeof(OrderTypes));
                            break;
                        case "DealtCcy":
                            this.DealtCcy = (string)info.GetValue("DealtCcy", typeof(string));
                            break;
                        case "Price":
                            this.Price = (decimal)info.GetValue("Price", typeof(decimal));
                            break;
                        case "IsOmsOrder":
                            this.IsOmsOrder = (bool)info.GetValue("IsOmsOrder", typeof(bool));
                            break;
                        case "StopPrice":
                            this.StopPrice = (decimal)info.GetValue("StopPrice", typeof(decimal));
                            break;
                        case "MarketRange":
                            this.MarketRange = (decimal)info.GetValue("MarketRange", typeof(decimal));
                            break;
                        case "MarketRangeReceived":
                            this.MarketRangeReceived = (bool)info.GetValue("MarketRangeReceived", typeof(bool));
                            break;
                        case "MinQuantity":
                            this.MinQuantity = (decimal)info.GetValue("MinQuantity", typeof(decimal));
                            break;
                        case "MaxDisplaySize":
                            this.MaxDisplaySize = (decimal)info.GetValue("MaxDisplaySize", typeof(decimal));
                            break;
                        case "ExecutionStrategies":
                            // GetObjectData joins the strategies with ", ", so entries after the
                            // first keep a leading space here; Enum.Parse accepts surrounding
                            // whitespace, and the true argument makes the match case-insensitive.
                            // An empty string leaves ExecutionStrategies untouched instead of
                            // setting an empty list.
                            var executionStrategies = (string)info.GetValue("ExecutionStrategies", typeof(string));
                            if (!string.IsNullOrEmpty(executionStrategies))
                            {
                                var strategies = executionStrategies.Split(',');
                                this.ExecutionStrategies = new List<OrderExecutionStrategies>();
                                foreach (var strategy in strategies)
                                {
                                    // Skips empty pieces, such as the piece after a trailing
                                    // comma, because Enum.Parse throws on an empty string.
                                    if (!string.IsNullOrEmpty(strategy))
                                    {
                                        this.ExecutionStrategies.Add((OrderExecutionStrategies)Enum.Parse(typeof(OrderExecutionStrategies), strategy, true));
                                    }
                                }
                            }
                            break;
                        case "BuySell":
                            this.BuySell = (OrderSides)info.GetValue("BuySell", typeof(OrderSides));
                            break;
                        case "OrderAmount":
                            this.OrderAmount = (decimal)info.GetValue("OrderAmount", typeof(decimal));
                            break;
                        case "TimeInForce":
                            this.TimeInForce = (OrderExpiryTypes)info.GetValue("TimeInForce", typeof(OrderExpiryTypes));
                            break;
                        case "ExpiryTime":
                            this.ExpiryTime = (decimal)info.GetValue("ExpiryTime", typeof(decimal));
                            break;
                        case "CustomerOrg":
                            this.CustomerOrg = (string)info.GetValue("CustomerOrg", typeof(string));
                            break;
                        case "CustomerAccount":
                            this.CustomerAccount = (string)info.GetValue("CustomerAccount", typeof(string));
                            break;
                        case "CustomerId":
                            this.CustomerId = (string)info.GetValue("CustomerId", typeof(string));
                            break;
                        case "FillPrice":
                            this.FillPrice = (decimal)info.GetValue("FillPrice", typeof(decimal));
                            break;
                        case "FilledAmountReceived":
                            this.FilledAmountReceived = (decimal)info.GetValue("FilledAmountReceived", typeof(decimal));
                            break;
                        case "UnfilledAmountReceived":
                            this.UnfilledAmountReceived = (decimal)info.GetValue("UnfilledAmountReceived", typeof(decimal));
                            break;
                        case "PendingAmount":
                            this.PendingAmount = (decimal)info.GetValue("PendingAmount", typeof(decimal));
                            break;
                        case "TriggerReached":
                            this.TriggerReached = (bool)info.GetValue("TriggerReached", typeof(bool));
                            break;
                        case "OrderState":
                            this.OrderState = (OrderStates)info.GetValue("OrderState", typeof(OrderStates));
                            break;
                        case "OrderExecutionState":
                            this.OrderExecutionState = (OrderExecutionStates)info.GetValue("OrderExecutionState", typeof(OrderExecutionStates));
                            break;
                        case "TradeDate":
                            this.TradeDate = (DateTime)info.GetValue("TradeDate", typeof(DateTime));
                            break;
                        case "ValueDate":
                            this.ValueDate = (string)info.GetValue("ValueDate", typeof(string));
                            break;
                        case "FixingDate":
                            this.FixingDate = (string)info.GetValue("FixingDate", typeof(string));
                            break;
                        case "TimeSubmitted":
                            this.TimeSubmitted = (DateTime)info.GetValue("TimeSubmitted", typeof(DateTime));
                            break;
                        case "LastModifiedTime":
                            this.LastModifiedTime = (DateTime)info.GetValue("LastModifiedTime", typeof(DateTime));
                            break;
                        case "StartTime":
                            this.StartTime = (DateTime)info.GetValue("StartTime", typeof(DateTime));
                            break;
                        case "EndTime":
                            this.EndTime = (DateTime)info.GetValue("EndTime", typeof(DateTime));
                            break;
                        case "TradeClassification":
                            this.TradeClassification = (string)info.GetValue("TradeClassification", typeof(string));
                            break;
                        case "UnsolicitedCancellation":
                            this.UnsolicitedCancellation = (bool)info.GetValue("UnsolicitedCancellation", typeof(bool));
                            break;
                        case "CancelledBy":
                            this.CancelledBy = (string)info.GetValue("CancelledBy", typeof(string));
                            break;
                        case "OriginalPrice":
                            this.OriginalPrice = (decimal)info.GetValue("OriginalPrice", typeof(decimal));
                            break;
                        case "OriginalAmount":
                            this.OriginalAmount = (decimal)info.GetValue("OriginalAmount", typeof(decimal));
                            break;
                        case "Version":
                            this.Version = (int)info.GetValue("Version", typeof(int));
                            break;
                        case "ContingencyParamsCollection":
                            // Each ContingencyParams was written as a string dictionary by
                            // GetSeralizationData and is rebuilt one-for-one here. GetObjectData
                            // omits the key when the collection is empty, so this case only runs
                            // for a non-empty list.
                            var serializedParamsCollection = new List<Dictionary<string, string>>();
                            this.contingencyParamsCollection = new List<ContingencyParams>();
                            serializedParamsCollection = (List<Dictionary<string, string>>)info.GetValue("ContingencyParamsCollection", typeof(List<Dictionary<string, string>>));
                            if (serializedParamsCollection.Count > 0)
                            {
                                foreach (var paramMap in serializedParamsCollection)
                                {
                                    this.contingencyParamsCollection.Add(new ContingencyParams(paramMap));
                                }
                            }
                            break;
                        case "OUOGroupId":
                            this.OUOGroupId = (string)info.GetValue("OUOGroupId", typeof(string));
                            break;
                        // The key includes a leading space, and GetObjectData writes exactly the
                        // same string, so both places must change together.
                        case " OTOGroupId":
                            this.OTOGroupId = (string)info.GetValue(" OTOGroupId", typeof(string));
                            break;
                        case "MetaData":
                            this.MetaData = (string)info.GetValue("MetaData", typeof(string));
                            break;
                        case "VerifiedTradeIds":
                            // Only trade ids are serialized, not the Trade objects. A deserialized
                            // order therefore starts with an empty VerifiedTrades collection,
                            // taken from the field initializer.
                            this.verifiedTradeIds = (List<string>)info.GetValue("VerifiedTradeIds", typeof(List<string>));
                            break;
                        case "ExecutionStrategyName":
                            this.ExecutionStrategyName = (string)info.GetValue("ExecutionStrategyName", typeof(string));
                            break;
                        case "StrategyType":
                            this.StrategyType = (string)info.GetValue("StrategyType", typeof(string));
                            break;
                        case "OrderNotes":
                            this.OrderNotes = (string)info.GetValue("OrderNotes", typeof(string));
                            break;
                        case "TradeChannel":
                            this.TradeChannel = (string)info.GetValue("TradeChannel", typeof(string));
                            break;
                        case "AggregatedFills":
                            this.AggregatedFills = (bool)info.GetValue("AggregatedFills", typeof(bool));
                            break;
                        case "TimeStamp":
                            // GetObjectData writes the TimeStamp property, and the value is
                            // restored into the timeStamp field directly.
                            this.timeStamp = (long)info.GetValue("TimeStamp", typeof(long));
                            break;
                        case "DisplayContingencyType":
                            this.DisplayContingencyType = (string)info.GetValue("DisplayContingencyType", typeof(string));
                            break;
                        case "ExecutionStrategyType":
                            this.ExecutionStrategyType = (OrderTypes)info.GetValue("ExecutionStrategyType", typeof(OrderTypes));
                            break;
                        case "DisplayOrderExecutionStrategy":
                            this.DisplayOrderExecutionStrategy = (string)info.GetValue("DisplayOrderExecutionStrategy", typeof(string));
                            break;
                        case "DisplayOrderType":
                            this.DisplayOrderType = (string)info.GetValue("DisplayOrderType", typeof(string));
                            break;
                        case "MarketRate":
                            this.MarketRate = (decimal)info.GetValue("MarketRate", typeof(decimal));
                            break;
                        case "IsClosed":
                            tempClosedVar = (bool)info.GetValue("IsClosed", typeof(bool));
                            break;
                    }


                }
            }
            if (tempClosedVar.HasValue)
            {
                this.isClosed = tempClosedVar.Value;
            }
            // Must run after every entry is read, because Initialize branches on OrderType,
            // MarketRange, ExecutionStrategyType and MetaData.
            this.Initialize();
        }

        /// <summary>
        /// Holds verified trades for display and fill calculations. The initializer matters for the
        /// deserialization constructor, which never assigns this field.
        /// </summary>
        private RadObservableCollection<Trade> verifiedTrades = new RadObservableCollection<Trade>();

        public RadObservableCollection<Trade> VerifiedTrades
        {
            get { return verifiedTrades; }
            set { verifiedTrades = value; }
        }

        /// <summary>
        /// The base is keyed by the request's ClientOrderId. Update then copies the request fields
        /// and clears the change list, so construction reports no changes.
        /// </summary>
        public Order(OrderRequest OrderRequestObj) : base(OrderRequestObj.ClientOrderId)
        {
            this.Update(OrderRequestObj);
            this.VerifiedTrades = new RadObservableCollection<Trade>();
        }

        /// <summary>
        /// OriginalAmount is taken from the copied OrderAmount before Initialize runs. The verified
        /// trades are seeded from the source's TradeNotificationUpdates.
        /// </summary>
        public Order(OrderBase OrderBaseObj) : base(OrderBaseObj)
        {
            this.OriginalAmount = this.OrderAmount;
            this.Initialize();
            this.VerifiedTrades = new RadObservableCollection<Trade>(OrderBaseObj.TradeNotificationUpdates);
        }

        /// <summary>
        /// Some string members are written as-is and may be null, while the others are coalesced to
        /// string.Empty. The constructor reads both kinds back as strings.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            info.AddValue("OrderId", this.OrderId);
            info.AddValue("ClientOrderId", this.ClientOrderId);
            info.AddValue("TransactionId", this.TransactionId);
            info.AddValue("CcyPair", this.CcyPair);
            info.AddValue("OrderType", this.OrderType);
            info.AddValue("DealtCcy", this.DealtCcy);
            info.AddValue("Price", this.Price);
            info.AddValue("IsOmsOrder", this.IsOmsOrder);
            info.AddValue("StopPrice", this.StopPrice);
            info.AddValue("MarketRange", this.MarketRange);
            info.AddValue("MarketRangeReceived", this.MarketRangeReceived);
            info.AddValue("MinQuantity", this.MinQuantity);
            info.AddValue("MaxDisplaySize", this.MaxDisplaySize);

            // Strategies travel as a single comma-separated string of enum names, for example "A,
            // B" for two strategies, or an empty string when there are none; the constructor
            // splits this string back into a list.
            string strategies = string.Empty;
            if (this.ExecutionStrategies != null && this.ExecutionStrategies.Count > 0)
            {
                var strat = new List<string>();
                foreach (var strategy in this.ExecutionStrategies)
                {
                    strat.Add(strategy.ToString());
                }
                strategies = string.Join(", ", strat.ToArray());
            }
            info.AddValue("ExecutionStrategies", strategies);

            info.AddValue("BuySell", this.BuySell);
            info.AddValue("OrderAmount", this.OrderAmount);
            info.AddValue("TimeInForce", this.TimeInForce);
            info.AddValue("ExpiryTime", this.ExpiryTime);
            info.AddValue("CustomerOrg", this.CustomerOrg);
            info.AddValue("CustomerAccount", this.CustomerAccount);
            info.AddValue("CustomerId", this.CustomerId);
            info.AddValue("FillPrice", this.FillPrice);
            info.AddValue("FilledAmountReceived", this.FilledAmountReceived);
            info.AddValue("UnfilledAmountReceived", this.UnfilledAmountReceived);
            info.AddValue("PendingAmount", this.PendingAmount);
            info.AddValue("TriggerReached", this.TriggerReached);
            info.AddValue("OrderState", this.OrderState);
            info.AddValue("OrderExecutionState", this.OrderExecutionState);
            info.AddValue("TradeDate", this.TradeDate);
            info.AddValue("ValueDate", this.ValueDate ?? string.Empty);
            info.AddValue("FixingDate", this.FixingDate ?? string.Empty);
            info.AddValue("TimeSubmitted", this.TimeSubmitted);
            info.AddValue("LastModifiedTime", this.LastModifiedTime);
            info.AddValue("StartTime", this.StartTime);
            info.AddValue("EndTime", this.EndTime);
            info.AddValue("TradeClassification", this.TradeClassification ?? string.Empty);
            info.AddValue("UnsolicitedCancellation", this.UnsolicitedCancellation);
            info.AddValue("CancelledBy", this.CancelledBy);
            info.AddValue("OriginalPrice", this.OriginalPrice);
            info.AddValue("OriginalAmount", this.OriginalAmount);
            info.AddValue("Version", this.Version);
            // The ContingencyParamsCollection key is written only when the collection holds items.
            // A reader of an order with no contingencies gets no entry, and its collection keeps
            // whatever default the base sets.
            var serializedParamsCollection = new List<Dictionary<string, string>>();
            if (this.contingencyParamsCollection != null && this.contingencyParamsCollection.Count != 0)
            {
                serializedParamsCollection = new List<Dictionary<string, string>>();
                if (this.contingencyParamsCollection.Count != 0)
                {
                    foreach (var param in this.contingencyParamsCollection)
                    {
                        serializedParamsCollection.Add(param.GetSeralizationData());
                    }
                }
                info.AddValue("ContingencyParamsCollection", serializedParamsCollection);
            }
            info.AddValue("OUOGroupId", this.OUOGroupId ?? string.Empty);
            info.AddValue(" OTOGroupId", this.OTOGroupId ?? string.Empty);
            info.AddValue("MetaData", this.MetaData ?? string.Empty);
            info.AddValue("ExecutionStrategyName", this.ExecutionStrategyName ?? string.Empty);
            info.AddValue("StrategyType", this.StrategyType ?? string.Empty);
            info.AddValue("OrderNotes", this.OrderNotes ?? string.Empty);
            info.AddValue("TradeChannel", this.TradeChannel ?? string.Empty);
            info.AddValue("AggregatedFills", this.AggregatedFills);
            info.AddValue("TimeStamp", this.TimeStamp);
            info.AddValue("ExecutionStrategyType", this.ExecutionStrategyType);
            // The full verified Trade objects are not written, only their ids.
            info.AddValue("VerifiedTradeIds", this.VerifiedTradeIds);
            info.AddValue("MarketRate", this.MarketRate);
            info.AddValue("DisplayContingencyType", this.DisplayContingencyType ?? string.Empty);
            info.AddValue("DisplayOrderExecutionStrategy", this.DisplayOrderExecutionStrategy ?? string.Empty);
            info.AddValue("DisplayOrderType", this.DisplayOrderType);
            info.AddValue("IsClosed", this.IsClosed);
        }

        public Order Clone()
        {
            // OrderBase.Clone gives the clone its own change list, lock and cancelled trades and
            // no event subscribers. The lists below are copied so that adding or removing items
            // on the clone does not change the original. The Trade and ContingencyParams objects
            // inside those lists are still shared.
            var cloneInstance = base.Clone() as Order;

            // Clone reference type member variables.
            if (this.VerifiedTradeIds != null)
            {
                // A new list is made for each non-null collection. Without it, adding or removing
                // an id or a trade on the clone would also change the live order.
                cloneInstance.VerifiedTradeIds = new List<string>(this.VerifiedTradeIds);
            }
            if (this.VerifiedTrades != null)
            {
                cloneInstance.VerifiedTrades = new RadObservableCollection<Trade>(this.VerifiedTrades);
            }
            if (this.ExecutionStrategies != null)
            {
                cloneInstance.ExecutionStrategies = new List<OrderExecutionStrategies>(this.ExecutionStrategies);
            }
            if (this.ContingencyParamsCollection != null)
            {
                // This is a shallow list copy, so editing a ContingencyParams item through the
                // clone still changes the one seen by the original.
                cloneInstance.ContingencyParamsCollection = new List<ContingencyParams>(this.ContingencyParamsCollection);
            }
            if (this.Exceptions != null)
            {
                cloneInstance.Exceptions = new List<string>(this.Exceptions);
            }
            return cloneInstance;
        }

        /// <summary>
        /// Update the counter party to same or Multiple based on the cpty in the trades.
        /// </summary>
        public void UpdateDisplayCounterParty()
        {
            // With no verified trades, DisplayCounterParty keeps its previous value.
            if (this.verifiedTrades.Count > 0)
            {
                // The first trade's counterparty is the reference. Any later trade with a
                // non-empty, different counterparty switches the result to the localized multiple
                // text. For example, A, A, "" gives A, and A, B gives the multiple text. Trades
                // with empty counterparties are ignored after the first.
                var cpty = this.verifiedTrades[0].CounterParty;
                for (int i = 0; i < this.verifiedTrades.Count; i++)
                {
                    if (!string.IsNullOrEmpty(this.verifiedTrades[i].CounterParty) && cpty != this.verifiedTrades[i].CounterParty)
                    {
                        cpty = MessageDisplayUtils.Instance.GetDisplayText("MULTIPLE_TEXT_PROPER_CASE");
                        break;
                    }
                }
                this.DisplayCounterParty = cpty;
            }
        }

        /// <summary>
        /// Update the fill price, filled amount and unfilled amount of the order using the verified trades.
        /// </summary>
        public void UpdateFilledAmountUsingTrades()
        {
            // A zero FilledAmount means nothing has executed, so the whole order amount is treated
            // as unfilled before it is copied into the Received fields.
            if (this.FilledAmount == 0)
            {
                this.UnfilledAmount = this.OrderAmount;
            }
            this.FilledAmountReceived = this.FilledAmount;
            this.UnfilledAmountReceived = this.UnfilledAmount;

            if (this.FilledAmount != 0)
            {
                // FillPrice is always term currency per base currency. If EURUSD is dealt in EUR
                // with 1,000,000 dealt and 1,100,000 settled, the price is 1.1. If it is dealt in
                // USD with 1,100,000 dealt and 1,000,000 settled, it is 1,100,000 / 1,000,000,
                // which is also 1.1.
                var amounts = this.GetVerifiedDealtAndSettledAmount();
                var ccyPair = new CurrencyPair(this.CcyPair);
                // When either sum is zero, FillPrice keeps its previous value rather than dividing
                // by zero.
                if (amounts.Item1 != 0 && amounts.Item2 != 0)
                {
                    if (ccyPair.BaseCurrency == this.DealtCcy)
                    {
                        this.FillPrice = amounts.Item2 / amounts.Item1;
                    }
                    else
                    {
                        this.FillPrice = amounts.Item1 / amounts.Item2;
                    }
                }
            }

            // Runs last so the state is decided from the amounts just set.
            this.UpdateOrderState();
        }

        /// <summary>
        /// Processes a trade cancel update received from the Core.
        /// </summary>
        /// <param name="CancelledTrade">Cancelled trade information</param>
        public void ProcessCancelledTrade(Trade CancelledTrade, bool NotifyChanges = true)
        {
            // Changed property names are copied out while the lock is held, so that EndEdit can
            // raise notifications after the lock is released.
            var updatedProperties = new List<string>();
            bool lockAquired = false;
            try
            {
                // The ref overload sets lockAquired only once the lock is actually taken, so the
                // finally block never exits a monitor it does not hold.
                Monitor.Enter(this.SyncObject, ref lockAquired);
                Trade existingTrade = null;
                // CancelledTrades doubles as a duplicate filter. A repeated cancel returns here
                // before BeginEdit, and the finally block still releases the lock, so no edit or
                // notification happens.
                existingTrade = this.CancelledTrades.FirstOrDefault(t => t.TradeId == CancelledTrade.TradeId);
                if (existingTrade != null)
                {
                    // Duplicate Message received.
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Ignoring duplicate Trade Cancel Message recevied: " + CancelledTrade.OrderId + "|" + CancelledTrade.TradeId);
                    return;
                }
                this.CancelledTrades.Add(CancelledTrade);

                this.BeginEdit();

                // The cancelled trade is removed from all three places it may appear: the id list,
                // the verified trades and the pre-rate trades. This keeps the sums below from
                // still counting it.
                if (this.VerifiedTradeIds.Contains(CancelledTrade.TradeId))
                {
                    this.VerifiedTradeIds.Remove(CancelledTrade.TradeId);
                }

                var cancelledTrade = this.VerifiedTrades.FirstOrDefault(t => t.TradeId == CancelledTrade.TradeId);
                if (cancelledTrade != null)
                {
                    // Notifications are suspended around the single removal, so listeners bound to
                    // the collection are not told about this item removal while the order is
                    // mid-edit.
                    this.VerifiedTrades.SuspendNotifications();
                    this.VerifiedTrades.Remove(cancelledTrade);
                    this.VerifiedTrades.ResumeNotifications();
                }

                var preRateTrade = this.PreRateVerifiedTrades.FirstOrDefault(t => t.TradeId == CancelledTrade.TradeId);
                if (preRateTrade != null)
                {
                    this.PreRateVerifiedTrades.Remove(preRateTrade);
                }

                // The amounts are recomputed from what is left, not decremented. Stream orders
                // also count trades that are still pre-rate, matching ProcessTrade.
                this.FilledAmount = this.VerifiedTrades.Sum(t => t.DealtAmount);
                if (this.ExecutionStrategyType == OrderTypes.Stream)
                {
                    this.FilledAmount += this.PreRateVerifiedTrades.Sum(t => t.DealtAmount);
                }
                this.UnfilledAmount = this.OrderAmount - this.FilledAmount;
                decimal calcFillPrice = 0;
                if (this.FilledAmount != 0)
                {
                    // Like UpdateFilledAmountUsingTrades, the price comes from verified trades only
                    // and is expressed as term amount per base amount.
                    var amounts = this.GetVerifiedDealtAndSettledAmount();
                    if (amounts.Item1 != 0 && amounts.Item2 != 0)
                    {
                        calcFillPrice = new CurrencyPair(this.CcyPair).BaseCurrency == this.DealtCcy ? amounts.Item2 / amounts.Item1 : amounts.Item1 / amounts.Item2;
                    }
                }
                // FillPrice is reset to zero when no verified amounts remain, unlike
                // UpdateFilledAmountUsingTrades, which leaves it unchanged.
                this.FillPrice = calcFillPrice;

                // On a closed order, a trade cancel also moves the order to Cancelled and copies
                // the recomputed amounts into the Received fields.
                if (this.IsClosed)
                {
                    this.FilledAmountReceived = this.FilledAmount;
                    this.UnfilledAmountReceived = this.UnfilledAmount;
                    this.OrderState = OrderStates.Cancelled;
                }

                if (this.IsPropertiesUpdated)
                {
                    this.ApplyingFormattingForUpdatedProperties();
                }

                updatedProperties.AddRange(this.UpdatedProperties);
            }
            finally
            {
                if (lockAquired)
                {
                    Monitor.Exit(this.SyncObject);
                }
            }
            // With NotifyChanges false, the changes stay applied but EndEdit is not called, so no
            // property notification is raised here.
            if (NotifyChanges)
            {
                this.EndEdit(updatedProperties);
            }
        }

        /// <summary>
        /// Does a linear search that skips null entries and returns the first trade with a matching
        /// id, or null when there is none.
        /// </summary>
        private Trade FindPreRateVerfiedTrade(string TradeId)
        {
            Trade existingTrade = null;
            foreach (var trade in this.PreRateVerifiedTrades)
            {
                if (trade != null && TradeId == trade.TradeId)
                {
                    existingTrade = trade;
                    break;
                }
            }
            return existingTrade;
        }

        private Trade FindVerfiedTrade(string TradeId)
        {
            Trade existingTrade = null;
            foreach (var trade in this.VerifiedTrades)
            {
                if (trade != null && TradeId == trade.TradeId)
                {
                    existingTrade = trade;
                    break;
                }
            }
            return existingTrade;
        }

        /// <summary>
        /// Sums DealtAmount and SettledAmount over the verified trades, skipping nulls. Item1 is
        /// the dealt total and Item2 the settled total, and both are zero for an empty collection.
        /// </summary>
        private Tuple<decimal, decimal> GetVerifiedDealtAndSettledAmount()
        {
            decimal dealtAmount = 0;
            decimal settledAmount = 0;
            foreach (var trade in this.VerifiedTrades)
            {
                if (trade != null)
                {
                    dealtAmount += trade.DealtAmount;
                    settledAmount += trade.SettledAmount;
                }
            }
            return new Tuple<decimal, decimal>(dealtAmount, settledAmount);
        }

        /// <summary>
        /// Gives the same pair as GetVerifiedDealtAndSettledAmount, for the pre-rate verified
        /// trades.
        /// </summary>
        private Tuple<decimal, decimal> GetPreRateVerifiedDealtAndSettledAmount()
        {
            decimal dealtAmount = 0;
            decimal settledAmount = 0;
            foreach (var trade in this.PreRateVerifiedTrades)
            {
                dealtAmount += trade.DealtAmount;
                settledAmount += trade.SettledAmount;
            }
            return new Tuple<decimal, decimal>(dealtAmount, settledAmount);
        }

        /// <summary>
        /// Returns true only when the trade was newly added to one of the lists. A duplicate id, or
        /// a trading event other than the two handled, returns false and leaves the amounts
        /// unchanged.
        /// </summary>
        public bool ProcessTrade(Trade TradeObj)
        {
            bool isNew = false;
            if (TradeObj.TradingEvent == TradingEvents.PreRateVerifiedTrade)
            {
                Trade existingTrade = FindPreRateVerfiedTrade(TradeObj.TradeId);
                if (existingTrade == null)
                {
                    // A new trade is stamped with the order's amount and transaction id before
                    // formatting, so its formatted fields reflect this order.
                    TradeObj.OrderAmount = this.OrderAmount;
                    TradeObj.OrderTransactionId = this.TransactionId;
                    TradeObj.ApplyFormatting();
                    this.PreRateVerifiedTrades.Add(TradeObj);
                    isNew = true;
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Adding Trade to PreRateVerifiedTrades Collection: " + this.OrderId + "|" + TradeObj.TradeId);
                }
                else
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Duplicate PreRate Verified Trade: " + TradeObj.OrderId + "|" + TradeObj.TradeId);
                }
            } 
            else if (TradeObj.TradingEvent == TradingEvents.VerifiedTrade)
            {
                // For Stream orders a verified trade replaces its pre-rate copy. Removing that
                // copy first stops it being counted twice. For example, with 2M verified and 1M
                // pre-rate on a 5M order, Filled is 3M, and it stays 3M once the 1M trade is
                // verified.
                if (this.ExecutionStrategyType == OrderTypes.Stream)
                {
                    var preRateTrade = FindPreRateVerfiedTrade(TradeObj.TradeId);
                    if (preRateTrade != null)
                    {
                        this.PreRateVerifiedTrades.Remove(preRateTrade);
                        MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Removing Trade From PreRateVerifiedTrades Collection: " + this.OrderId + "|" + preRateTrade.TradeId);
                    }
                }
                Trade existingTrade = FindVerfiedTrade(TradeObj.TradeId);
                if (existingTrade == null)
                {
                    TradeObj.OrderAmount = this.OrderAmount;
                    TradeObj.OrderTransactionId = this.TransactionId;
                    TradeObj.ApplyFormatting();
                    this.VerifiedTrades.Add(TradeObj);
                    isNew = true;
                    // On a closed order the state is left as it is, although the trade is still
                    // recorded and the amounts are still recomputed below.
                    if (!this.IsClosed)
                    {
                        this.UpdateOrderState();
                    }
                    this.UpdateDisplayCounterParty();
                    if (this.NotifyChanges)
                    {
                        MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Adding Trade to VerifiedTrades Collection: " + this.OrderId + "|" + TradeObj.TradeId);
                    }
                }
                else
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Duplicate Trade: " + this.OrderId + "|" + TradeObj.TradeId);
                }
            }
            // FilledAmount is rebuilt from the full sums rather than incremented, so it always
            // matches the current lists. FillPrice is not updated here.
            if (isNew)
            {
                // Update the FilledAmount with sum of Dealt Amount.
                var amounts = this.GetVerifiedDealtAndSettledAmount();
                this.FilledAmount = amounts.Item1;
                if (this.ExecutionStrategyType == OrderTypes.Stream)
                {
                    this.FilledAmount += this.GetPreRateVerifiedDealtAndSettledAmount().Item1;
                }
                this.UnfilledAmount = this.OrderAmount - this.FilledAmount;
            }
            return isNew;
        }

        /// <summary>
        /// Returns null when there are no verified trades; otherwise it returns the latest
        /// ExecutionTime among them.
        /// </summary>
        public DateTime? GetMaxTradeExecutionTime()
        {
            DateTime? tradeExecutionTime = null;
            if (this.verifiedTrades.Count != 0)
            {
                tradeExecutionTime = this.verifiedTrades.Max(t => t.ExecutionTime);
            }

            return tradeExecutionTime;
        }

        /// <summary>
        /// Common initialization for Client Order instances.
        /// </summary>
        private void Initialize()
        {
            // A LimitL1 order with a non-zero market range has its price derived from the market
            // rate.
            if (this.OrderType == OrderTypes.LimitL1 && this.MarketRange != 0)
            {
                this.UpdatePriceFromMarketRate();
            }
            // TWAP and VWAP orders, and any order carrying metadata, are passed to
            // OrderMetadataProcessor. Because this reads ExecutionStrategyType and MetaData,
            // callers must set those before calling.
            if (this.ExecutionStrategyType == OrderTypes.TWAP || this.ExecutionStrategyType == OrderTypes.VWAP || !string.IsNullOrEmpty(this.MetaData))
            {
                OrderMetadataProcessor.Process(this);
            }
        }

        /// <summary>
        /// Updates the client order instance using an OrderRequest message.
        /// </summary>
        /// <param name="OrderRequestObj">Order request received from the server.</param>
        private void Update(OrderRequest OrderRequestObj)
        {
            // BeginEdit is paired with the UpdatedProperties.Clear at the end, so the assignments
            // below are not reported as changes.
            this.BeginEdit();
            // OrderId and TransactionId start as the ClientOrderId, because the request carries no
            // other identifier.
            this.ClientOrderId = OrderRequestObj.ClientOrderId;
            this.TransactionId = OrderRequestObj.ClientOrderId;
            this.OrderId = OrderRequestObj.ClientOrderId;

            this.TimeSubmitted = OrderRequestObj.TimeSubmittedInUTC;
            this.ExecutionStrategies = OrderRequestObj.ExecutionStrategies;
            this.MinQuantity = OrderRequestObj.MinQuantity;
            this.MaxDisplaySize = OrderRequestObj.MaxShowSize;
            this.TimeInForce = OrderRequestObj.TimeInForce;
            // ExecutionStrategyType starts equal to OrderType and may be replaced by
            // UpdateExecutionStrategyType, which runs after the fields it depends on have been
            // set.
            this.ExecutionStrategyType = this.OrderType = OrderRequestObj.OrderType;
            this.ExpiryTime = OrderRequestObj.ExpiryTime;
            this.OrderAmount = OrderRequestObj.OrderAmount;
            this.DealtCcy = OrderRequestObj.DealtCcy;
            this.BuySell = OrderRequestObj.BuySell;
            this.CcyPair = OrderRequestObj.CcyPair;
            this.Price = OrderRequestObj.Price;
            this.MarketRange = OrderRequestObj.MarketRange;
            this.CustomerOrg = OrderRequestObj.CustomerOrg;
            this.CustomerId = OrderRequestObj.CustomerId;
            this.CustomerAccount = OrderRequestObj.CustomerAccount;
            if (!string.IsNullOrEmpty(OrderRequestObj.StartTime))
            {
                // The parsed time is rebuilt from its ticks with DateTimeKind.Utc. This relabels
                // the kind without shifting the clock value, so the request string is taken to be
                // UTC already.
                var start = Converter.ConvertToDateTime(OrderRequestObj.StartTime, "yyyyMMdd-HH:mm:ss");
                this.StartTime = new DateTime(start.Ticks, DateTimeKind.Utc);
            }
            if (!string.IsNullOrEmpty(OrderRequestObj.EndTime))
            {
                var end = Converter.ConvertToDateTime(OrderRequestObj.EndTime, "yyyyMMdd-HH:mm:ss");
                this.EndTime = new DateTime(end.Ticks, DateTimeKind.Utc);
            }
            this.MetaData = OrderRequestObj.MetaData;
            this.ContingencyParamsCollection = OrderRequestObj.ContingencyParamsCollection;
            this.OrderNotes = OrderRequestObj.OrderNotes;
            this.ECNName = OrderRequestObj.ECNName;
            this.ClientOrderId = OrderRequestObj.ClientOrderId;
            this.ClientOrderId = OrderRequestObj.ClientOrderId;
            this.TradeChannel = OrderRequestObj.TradeChannel;
            this.ExecutionStrategyName = OrderRequestObj.ExecutionStrategyName;
            this.UpdateExecutionStrategyType();

            // Formatting runs after every field is set, so display values are derived from the
            // complete request.
            this.ApplyFormatting();
            this.UpdatedProperties.Clear();
        }
    }
}

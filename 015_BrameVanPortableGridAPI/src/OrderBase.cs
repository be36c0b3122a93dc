/*
 * Holds one trading order and keeps its raw values, derived display strings and action gates in
 * step. An order is built from a JSON object or a string-keyed message dictionary through the
 * matching private Update overload, or copied from another order. Most fields are parsed in their
 * own try block, and a failure there adds a note to Exceptions instead of stopping the parse.
 * Setters that change a value add the property name to updatedProperties. Callers then run
 * BeginEdit, set values, call ApplyingFormattingForUpdatedProperties to refresh Display* text
 * through FormatterBase, and call EndEdit with the collected names to raise PropertyChanged.
 * Setting OrderState recomputes the closed and pre-rate flags and the AllowCancel,
 * AllowFillAtMarket, AllowSuspendResume and AllowAmend gates.
 */
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Orderbase class
    /// </summary>
    public class OrderBase : INotifyPropertyChanged, IAutomationData
    {
        /// <summary>
        /// CTor
        /// </summary>
        public OrderBase()
        {
            // Only ClientOrderId is set here. timeStamp stays 0, ExecutionStrategyType keeps its
            // enum default, and every Display* string stays null until a caller runs
            // ApplyFormatting or the update helpers.
            ClientOrderId = String.Empty;
        }

        /// <summary>
        ///  CTor
        /// </summary>
        public OrderBase(string ID)
        {
            // Like the parameterless constructor, this only stores the identifier. No timestamp,
            // parsing, display refresh or gate calculation takes place, so a caller that needs
            // display text must set properties and format them itself.
            ClientOrderId = ID;
        }

        /// <summary>
        /// Order base constructor
        /// </summary>
        public OrderBase(JObject OrderDataCollection)
        {
            // The creation time is taken in UTC milliseconds before parsing. The TimeStamp setter
            // ignores 0, so this value stays in place until a caller supplies a different non-zero
            // one.
            timeStamp = CommonUtils.GetCurrentUTCTimeInMs();
            // Parsing has to come first, because every step below reads OrderType, MetaData and
            // the contingency list that Update fills in. Most field errors are recorded in
            // Exceptions. The customerOrg, customerAccount and customerId reads sit outside any
            // try, so an exception there leaves the constructor.
            Update(OrderDataCollection);
            // The contingency display text is built from the list that Update just filled. If that
            // list is empty, the helper returns early and DisplayContingencyType keeps its initial
            // empty string.
            UpdateDisplayContingencyType();
            // The execution strategy type starts out equal to the parsed order type, and the next
            // call may replace it with a metadata value. Setters that ran inside Update, such as
            // OrderState and FilledAmountReceived, computed their gates while this property still
            // held its enum default.
            ExecutionStrategyType = this.OrderType;
            // This runs before both display helpers because each of them branches on
            // ExecutionStrategyType. If the order were swapped, a COT metadata override would not
            // show in the display text.
            UpdateExecutionStrategyType();
            // Both display helpers write plain or unconditional properties.
            // DisplayOrderExecutionStrategy is an auto-property with no change tracking, and
            // DisplayOrderType records its name on every set.
            UpdateDisplayOrderExecutionStrategy();
            UpdateDisplayOrderType();
        }

        /// <summary>
        /// Order base constructor
        /// </summary>
        public OrderBase(Dictionary<string, string> OrderMessage)
        {
            // Same creation-time capture as the JSON constructor. It comes before parsing and is
            // independent of any time carried in the message.
            timeStamp = CommonUtils.GetCurrentUTCTimeInMs();
            // The dictionary overload treats most keys as optional. Missing keys leave their
            // fields at defaults, but the instrument key is read directly, so its absence throws
            // KeyNotFoundException out of the constructor.
            Update(OrderMessage);
            // Same sequence as the JSON constructor. The contingency text comes from the list
            // built from the cParams key, if that key was present.
            UpdateDisplayContingencyType();
            // Resets the strategy type to the parsed OrderType before any metadata override. The
            // dictionary path maps the message strings STOP LIMIT to Stop and REAL STOP LIMIT to
            // StopLimit, so this base value already reflects that mapping.
            ExecutionStrategyType = this.OrderType;
            // Looks for a COT entry in MetaData, which came from the orderMetaData key. If that
            // entry is absent, the base value from the previous line stays.
            UpdateExecutionStrategyType();
            UpdateDisplayOrderExecutionStrategy();
            UpdateDisplayOrderType();
        }


        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="OrderBaseObj">Order object that should be used to instantiate a new object.</param>
        public OrderBase(OrderBase OrderBaseObj)
        {
            // String object is immutable, no need to do a deep copy.
            ClientOrderId = OrderBaseObj.ClientOrderId;
            // Members are copied one at a time, mostly through property setters. Every copied
            // value that differs from its default is therefore recorded in the new object's
            // updatedProperties, so a fresh copy starts with a non-empty change list unless
            // BeginEdit is called.
            OrderId = OrderBaseObj.OrderId;
            TransactionId = OrderBaseObj.TransactionId;
            CcyPair = OrderBaseObj.CcyPair;
            DealtCcy = OrderBaseObj.DealtCcy;
            Price = OrderBaseObj.Price;
            MarketRate = OrderBaseObj.MarketRate;
            StopPrice = OrderBaseObj.StopPrice;
            MarketRange = OrderBaseObj.MarketRange;
            MarketRangeReceived = OrderBaseObj.MarketRangeReceived;
            MinQuantity = OrderBaseObj.MinQuantity;
            MaxDisplaySize = OrderBaseObj.MaxDisplaySize;
            // The source's field is read directly, and a new list is made so that the two orders
            // do not share one collection. The List constructor throws ArgumentNullException if
            // the source list has been set to null.
            ExecutionStrategies = new List<OrderExecutionStrategies>(OrderBaseObj.executionStrategies);
            OrderType = OrderBaseObj.OrderType;
            // The strategy type is not copied from the source. It is reset to the copied OrderType
            // and recomputed from MetaData by UpdateExecutionStrategyType at the end of this
            // constructor, after MetaData has been copied.
            ExecutionStrategyType = OrderType;
            BuySell = OrderBaseObj.BuySell;
            OrderAmount = OrderBaseObj.OrderAmount;
            TimeInForce = OrderBaseObj.TimeInForce;
            ExpiryTime = OrderBaseObj.ExpiryTime;
            CustomerOrg = OrderBaseObj.CustomerOrg;
            CustomerAccount = OrderBaseObj.CustomerAccount;
            CustomerId = OrderBaseObj.CustomerId;
            FillPrice = OrderBaseObj.FillPrice;
            // The FilledAmount setter calls UpdateAllowAmend at this point. It therefore reads
            // ExecutionStrategyType as set two dozen lines above, and the final refresh calls
            // below recompute AllowAmend once every field is in place.
            FilledAmount = OrderBaseObj.FilledAmount;
            FilledAmountReceived = OrderBaseObj.FilledAmountReceived;
            UnfilledAmount = OrderBaseObj.UnfilledAmount;
            UnfilledAmountReceived = OrderBaseObj.UnfilledAmountReceived;
            PendingAmount = OrderBaseObj.PendingAmount;
            TriggerReached = OrderBaseObj.TriggerReached;
            // IsOmsOrder is copied before OrderState on purpose. The OrderState setter's gate
            // calculations read isOmsOrder, so the new value must already be present when they
            // run.
            IsOmsOrder = OrderBaseObj.IsOmsOrder;
            // When the copied state differs from the enum default, the setter runs
            // HandleOrderStateUpdated and fills IsClosed, the gates and DisplayOrderState.
            // CancelledTrades and PreRateVerifiedTrades are not copied, so the new order starts
            // with empty lists for both.
            OrderState = OrderBaseObj.OrderState;
            OrderExecutionState = OrderBaseObj.OrderExecutionState;
            TradeDate = OrderBaseObj.TradeDate;
            ValueDate = OrderBaseObj.ValueDate;
            FixingDate = OrderBaseObj.FixingDate;
            TimeSubmitted = OrderBaseObj.TimeSubmitted;
            LastModifiedTime = OrderBaseObj.LastModifiedTime;
            // Exceptions, VerifiedTradeIds, ContingencyParamsCollection and
            // TradeNotificationUpdates are each given a new list holding the same elements. Trade
            // and ContingencyParams objects are therefore shared between the source and the copy,
            // while the lists themselves are not.
            Exceptions = new List<string>(OrderBaseObj.Exceptions);  // Clone the list before assignment.
            StartTime = OrderBaseObj.StartTime;
            EndTime = OrderBaseObj.EndTime;
            TradeClassification = OrderBaseObj.TradeClassification;
            UnsolicitedCancellation = OrderBaseObj.UnsolicitedCancellation;
            CancelledBy = OrderBaseObj.CancelledBy;
            OriginalPrice = OrderBaseObj.OriginalPrice;
            OriginalAmount = OrderBaseObj.OriginalAmount;
            // MetaData has to be copied before UpdateExecutionStrategyType runs below, because
            // that method reads the COT entry from it.
            MetaData = OrderBaseObj.MetaData;
            Version = OrderBaseObj.Version;
            VerifiedTradeIds = new List<string>(OrderBaseObj.VerifiedTradeIds);   // Clone the list before assignment.
            ContingencyParamsCollection = new List<ContingencyParams>(OrderBaseObj.ContingencyParamsCollection);   // Clone the list before assignment.
            OrderNotes = OrderBaseObj.OrderNotes;
            TradeNotificationUpdates = new List<Trade>(OrderBaseObj.TradeNotificationUpdates);   // Clone the list before assignment.
            TradingEvent = OrderBaseObj.TradingEvent;
            IsNew = OrderBaseObj.IsNew;
            ECNName = OrderBaseObj.ECNName;
            TradeChannel = OrderBaseObj.TradeChannel;
            ExecutionStrategyName = OrderBaseObj.ExecutionStrategyName;
            AggregatedFills = OrderBaseObj.AggregatedFills;
            OUOGroupId = OrderBaseObj.OUOGroupId;
            OTOGroupId = OrderBaseObj.OTOGroupId;
            IfDoneSLTriggerPrice = OrderBaseObj.IfDoneSLTriggerPrice;
            IfDoneTPLimitPrice = OrderBaseObj.IfDoneTPLimitPrice;
            // The display text is copied as it stands, not rebuilt from the contingency list, so
            // it matches the source even if the list and the text had drifted apart.
            DisplayContingencyType = OrderBaseObj.DisplayContingencyType;
            // The isMaker field is written directly. Its setter records nothing, so going through
            // the property would behave the same.
            isMaker = OrderBaseObj.isMaker;
            NotifyChanges = OrderBaseObj.NotifyChanges;
            StrategyType = OrderBaseObj.StrategyType;
            // AmendmentIsInProgress, SuspendResumeIsInProgress, FillAtMktRequested,
            // RapidHitProtectionEnabled, ViewId, TradingAlgoObj and the OCO amend block are not
            // copied. They start from their defaults on the new order.
            ReceivedInPersistenceOrderQuery = OrderBaseObj.ReceivedInPersistenceOrderQuery;
            LoopOrderLinkId = OrderBaseObj.LoopOrderLinkId;
            // The field is copied directly, bypassing the setter, so a zero timestamp on the
            // source is carried over as zero.
            timeStamp = OrderBaseObj.timeStamp;
            // Refresh the display fields.
            UpdateExecutionStrategyType();
            UpdateDisplayOrderExecutionStrategy();
            UpdateDisplayOrderType();
            UpdateAllowSuspendResume();
            UpdateAllowAmend();
            UpdateAllowFillAtMarket();
        }

        /// <summary>
        /// Duplicates this object.
        /// </summary>
        /// <returns>A deep copy of this object.</returns>
        public OrderBase Clone()
        {
            // MemberwiseClone copies every field, including list references, the sync object, the
            // event delegate and the updated-property list. The steps below replace the shared
            // mutable members. Strings, numbers and enums need nothing further.
            OrderBase OrderObj = this.MemberwiseClone() as OrderBase;     // The shallowest copy possible.
            // Each list is copied only when non-null, so a null list on the source stays null on
            // the clone instead of throwing.
            if (verifiedTradeIds != null)
            {
                OrderObj.VerifiedTradeIds = new List<string>(verifiedTradeIds);
            }

            if (TradeNotificationUpdates != null)
            {
                OrderObj.TradeNotificationUpdates = new List<Trade>(TradeNotificationUpdates);
            }

            if (ExecutionStrategies != null)
            {
                OrderObj.ExecutionStrategies = new List<OrderExecutionStrategies>(ExecutionStrategies);
            }

            if (ContingencyParamsCollection != null)
            {
                OrderObj.ContingencyParamsCollection = new List<ContingencyParams>(ContingencyParamsCollection);
            }

            if (Exceptions != null)
            {
                OrderObj.Exceptions = new List<string>(Exceptions);
            }

            // PreRateVerifiedTrades and cancelledTrades are cloned here, although the copy
            // constructor leaves them empty. Clone therefore keeps the cancelled-trade check in
            // UpdateIsClosed working the same way on the copy.
            if (PreRateVerifiedTrades != null)
            {
                OrderObj.PreRateVerifiedTrades = new List<Trade>(PreRateVerifiedTrades);
            }

            if (cancelledTrades != null)
            {
                OrderObj.cancelledTrades = new List<Trade>(cancelledTrades);
            }
            // The change log is copied, so the clone reports the same pending property names as
            // the source until BeginEdit clears it. No null check is needed, because the field is
            // initialised and never assigned null in this class.
            OrderObj.updatedProperties = new List<string>(updatedProperties);
            // A fresh lock object keeps a lock taken on the clone's SyncObject from blocking
            // threads that lock the original.
            OrderObj.syncObject = new object();
            // MemberwiseClone copies the event delegate, so without this line every handler on the
            // original would also receive the clone's notifications.
            OrderObj.PropertyChanged = null;
            return OrderObj;
        }

        /// <summary>
        /// Client application-assigned ID.
        /// </summary>
        public string ClientOrderId { get; set; }
        /// <summary>
        /// FB-assigned ID.
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// FB-assigned order-level ID.
        /// </summary>
        public string TransactionId { get; set; }
        /// <summary>
        /// Instrument
        /// </summary>
        public string CcyPair { get; set; }
        /// <summary>
        /// Currency of the order amount.
        /// </summary>
        public string DealtCcy { get; set; }

        /// <summary>
        /// Backing field for Price. Like most tracked properties here, the setter does nothing when
        /// the value is unchanged. On a change it only records the name; no event is raised until
        /// EndEdit.
        /// </summary>
        private decimal price;
        /// <summary>
        /// Limit price of the order.
        /// </summary>
        public decimal Price
        {
            get { return price; }
            set
            {
                // The equality test means setting the same price twice records nothing. This also
                // leaves out names whose values did not change when a new message repeats them.
                if (this.price != value)
                {
                    this.price = value;
                    AddToUpdatedPropertiesList("Price");
                }
            }
        }

        /// <summary>
        /// MarketRate feeds UpdatePriceFromMarketRate and, unless the strategy type is
        /// FixingRiskNet, Stop or NonFixingRiskNet, the DisplayMarketRate text.
        /// </summary>
        private decimal marketRate;
        /// <summary>
        /// Market rate of the order.
        /// </summary>
        public decimal MarketRate
        {
            get { return marketRate; }
            set
            {
                if (this.marketRate != value)
                {
                    this.marketRate = value;
                    AddToUpdatedPropertiesList("MarketRate");
                }
            }
        }

        /// <summary>
        /// Stop order attribute.
        /// </summary>
        protected decimal stopPrice;
        /// <summary>
        /// Stop order attribute.
        /// </summary>
        public decimal StopPrice
        {
            get { return stopPrice; }
            set
            {
                if (value != this.stopPrice)
                {
                    this.stopPrice = value;
                    AddToUpdatedPropertiesList("StopPrice");
                }
            }
        }

        /// <summary>
        /// The range defined for a "Market" order.
        /// </summary>
        public decimal MarketRange { get; set; }
        /// <summary>
        /// Whether or not MarketRange was received. Always true for JSON orders.
        /// </summary>
        public bool MarketRangeReceived { get; set; }

        /// <summary>
        /// For an order disclosing its quantity to the market, the minimum disclosed quantity.
        /// </summary>
        public decimal MinQuantity { get; set; }

        /// <summary>
        /// The amount of the order visible to the market.
        /// </summary>
        protected decimal maxDisplaySize;

        /// <summary>
        /// A formatted-amount helper rebuilt whenever MaxDisplaySize changes. ApplyFormatting reads
        /// its AbbreviatedAmount to fill AbbrivatedMaxDisplaySize.
        /// </summary>
        protected Amount maxDisplaySizeAmount = new Amount();

        public decimal MaxDisplaySize
        {
            get { return maxDisplaySize; }
            set
            {
                if (value != this.maxDisplaySize)
                {
                    this.maxDisplaySize = value;
                    // The helper is rebuilt only on a real change. Its AbbreviatedAmount is turned
                    // into display text only when ApplyFormatting handles MaxDisplaySize.
                    this.maxDisplaySizeAmount = new Amount(this.maxDisplaySize);
                    AddToUpdatedPropertiesList("MaxDisplaySize");
                }
                // This runs outside the change check, so every assignment refreshes
                // HiddenOrDisplayed and HiddenOrShow. That includes assigning 0 to a new order,
                // which records no MaxDisplaySize change.
                UpdateDisplayOrHiddenText();
            }
        }

        /// <summary>
        /// Filled only by UpdateDisplayOrHiddenText, which uses one text when maxDisplaySize is 0
        /// and another otherwise.
        /// </summary>
        protected string hiddenOrDisplayed;

        public string HiddenOrDisplayed
        {
            get { return hiddenOrDisplayed; }
            set
            {
                if (hiddenOrDisplayed != value)
                {
                    hiddenOrDisplayed = value;
                    AddToUpdatedPropertiesList("HiddenOrDisplayed");
                }
            }
        }

        /// <summary>
        /// A second display label filled alongside hiddenOrDisplayed. When the size is 0 both
        /// receive the same hidden text; otherwise this one gets the show text.
        /// </summary>
        protected string hiddenOrShow;

        public string HiddenOrShow
        {
            get { return hiddenOrShow; }
            set
            {
                if (hiddenOrShow != value)
                {
                    hiddenOrShow = value;
                    AddToUpdatedPropertiesList("HiddenOrShow");
                }
            }
        }

        /// <summary>
        /// The type of order, together with the execution strategy employed.
        /// </summary>
        protected List<OrderExecutionStrategies> executionStrategies = new List<OrderExecutionStrategies>();
        /// <summary>
        /// The execution strategies property is a plain wrapper with no change tracking. Both
        /// Update overloads assign the field directly, and UpdateDisplayOrderExecutionStrategy
        /// checks it for PegToVWAP on Limit orders.
        /// </summary>
        public List<OrderExecutionStrategies> ExecutionStrategies
        {
            get { return executionStrategies; }
            set { executionStrategies = value; }
        }

        /// <summary>
        /// The order type.
        /// </summary>
        public OrderTypes OrderType { get; set; }
        /// <summary>
        /// Buy / sell side of the trade.
        /// </summary>
        public OrderSides BuySell { get; set; }

        /// <summary>
        /// Computed on every read from BuySell, so it is never stored or recorded as changed.
        /// </summary>
        public string DisplayBuySell
        {
            get
            {
                return Converter.ConvertToString(BuySell);
            }
        }
        /// <summary>
        /// Starts as an empty string, not null. Nothing in this class writes it apart from its own
        /// setter.
        /// </summary>
        private string displayCounterParty = string.Empty;
        public string DisplayCounterParty
        {
            get { return displayCounterParty; }
            set
            {
                if (value != displayCounterParty)
                {
                    displayCounterParty = value;
                    AddToUpdatedPropertiesList("DisplayCounterParty");
                }
            }
        }

        /// <summary>
        /// Order size in the dealt currency. The OrderState getter and UpdateOrderState compare it
        /// with both filled amounts to work out a Filled state, and a value of 0 blocks that
        /// derivation.
        /// </summary>
        protected decimal orderAmount;
        public decimal OrderAmount
        {
            get { return orderAmount; }
            set
            {
                if (value != orderAmount)
                {
                    orderAmount = value;
                    AddToUpdatedPropertiesList("OrderAmount");
                }
            }
        }

        protected OrderExpiryTypes timeInForce;
        public OrderExpiryTypes TimeInForce
        {
            get { return timeInForce; }
            set
            {
                // There is no equality check and no change tracking. Every assignment recomputes
                // DisplayTimeInForce through the display map, and since that property is
                // untracked, EndEdit never announces either name from here.
                this.timeInForce = value;
                this.DisplayTimeInForce = OrderExpiryTypesDisplayNameMap.GetDisplayValue(this.timeInForce);

            }
        }
        /// <summary>
        /// Time when order should expire.
        /// </summary>
        public decimal ExpiryTime { get; set; }
        /// <summary>
        /// The originating organization.
        /// </summary>
        public string CustomerOrg { get; set; }
        /// <summary>
        /// The customer account.
        /// </summary>
        public string CustomerAccount { get; set; }
        /// <summary>
        /// Order's traders' IDs.
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        /// Zero is treated as no fill price. ApplyFormatting then empties DisplayFillPrice instead
        /// of formatting 0.
        /// </summary>
        protected decimal fillPrice;
        /// <summary>
        /// Rate at which this order was filled, zero if it is not yet filled.
        /// </summary>
        public decimal FillPrice
        {
            get { return fillPrice; }
            set
            {
                if (fillPrice != value)
                {
                    fillPrice = value;
                    AddToUpdatedPropertiesList("FillPrice");
                }
            }
        }

        /// <summary>
        /// FilledAmount is never written by either Update overload; only FilledAmountReceived is
        /// parsed. The OrderState getter needs both to equal OrderAmount before it reports Filled.
        /// </summary>
        protected decimal filledAmount;
        public decimal FilledAmount
        {
            get { return filledAmount; }
            set
            {
                if (value != this.filledAmount)
                {
                    this.filledAmount = value;
                    AddToUpdatedPropertiesList("FilledAmount");
                    // OrderState is recorded because its getter derives Filled from this amount,
                    // so a change here can change what OrderState returns without the stored state
                    // changing.
                    AddToUpdatedPropertiesList("OrderState");
                    UpdateAllowAmend();
                    // AllowAmend is added explicitly so that it reaches EndEdit even when
                    // UpdateAllowAmend leaves its value unchanged and its own setter records
                    // nothing.
                    AddToUpdatedPropertiesList("AllowAmend");
                }


            }
        }

        protected decimal filledAmountReceived;
        public decimal FilledAmountReceived
        {
            get { return filledAmountReceived; }
            set
            {
                if (filledAmountReceived != value)
                {
                    filledAmountReceived = value;
                    AddToUpdatedPropertiesList("FilledAmountReceived");
                    // UpdateAllowAmend allows amending only while FilledAmountReceived is 0, so
                    // the first non-zero received fill is where AllowAmend can turn false.
                    UpdateAllowAmend();
                    AddToUpdatedPropertiesList("AllowAmend");
                    // With aggregated fills, DisplayFillPrice stays empty until
                    // FilledAmountReceived equals FilledAmount. Recording FillPrice makes the next
                    // formatting pass re-check that. For example, with both at 1,000,000 the price
                    // is shown; with 500,000 received it is blanked.
                    if (aggregatedFills)
                    {
                        AddToUpdatedPropertiesList("FillPrice");
                    }
                }
            }
        }

        protected decimal unFilledAmount;
        public decimal UnfilledAmount
        {
            get { return unFilledAmount; }
            set
            {
                if (value != this.unFilledAmount)
                {
                    this.unFilledAmount = value;
                    AddToUpdatedPropertiesList("UnfilledAmount");
                }
            }
        }

        protected decimal unfilledAmountReceived;
        public decimal UnfilledAmountReceived
        {
            get { return unfilledAmountReceived; }
            set
            {
                if (value != this.unfilledAmountReceived)
                {
                    this.unfilledAmountReceived = value;
                    AddToUpdatedPropertiesList("UnfilledAmountReceived");
                }
            }
        }

        /// <summary>
        /// Both Update overloads set this only when a non-empty value is supplied, so a message
        /// without it keeps the previous amount.
        /// </summary>
        protected decimal pendingAmount;
        /// <summary>
        /// possible pending amount
        /// </summary>
        public decimal PendingAmount
        {
            get { return pendingAmount; }
            set
            {
                if (value != this.pendingAmount)
                {
                    this.pendingAmount = value;
                    AddToUpdatedPropertiesList("PendingAmount");
                }
            }
        }

        /// <summary>
        /// Has the trigger for a Stop order been reached. Always false for non-stop orders.
        /// </summary>
        public bool TriggerReached { get; set; }

        /// <summary>
        /// The stored state. Internal helpers such as UpdateAllowCancel and UpdateIsClosed read
        /// this field, not the OrderState getter, so they never see the derived Filled value.
        /// </summary>
        protected OrderStates orderState;
        public OrderStates OrderState
        {
            get
            {
                OrderStates state = orderState;
                // Derived Filled: with OrderAmount, filledAmount and FilledAmountReceived all
                // 1,000,000 and a strategy other than FixingRiskNet, the getter returns Filled
                // while the field may still hold Pending. A zero OrderAmount never produces
                // Filled.
                if (filledAmount == this.OrderAmount && this.FilledAmountReceived == this.OrderAmount && this.OrderAmount != 0 && this.ExecutionStrategyType != OrderTypes.FixingRiskNet)
                    state = OrderStates.Filled;

                return state;
            }
            set
            {
                // The comparison is with the stored field, not the derived getter. Assigning
                // Filled when the getter already shows Filled still runs the handler if the field
                // held something else.
                if (value != orderState)
                {
                    orderState = value;
                    // Every real state change is routed through one handler, so the flags, gates
                    // and display state are all recomputed together.
                    HandleOrderStateUpdated();
                }
            }

        }

        private void HandleOrderStateUpdated()
        {
            // The pre-rate flag is plain field state with no change tracking, so it has no
            // notification of its own.
            UpdateInPreRateFinalState();
            //check if state is a closed state and allow cancel is disabled true or false
            UpdateIsClosed();
            UpdateAllowCancel();
            UpdateAllowFillAtMarket();
            UpdateAllowSuspendResume();
            UpdateAllowAmend();
            UpdateSuspendResumeDisplayText();
            // These names are added even when the gate values did not change, so every EndEdit
            // after a state change re-announces the state and all four gates.
            AddToUpdatedPropertiesList("OrderState");
            AddToUpdatedPropertiesList("AllowCancel");
            AddToUpdatedPropertiesList("AllowFillAtMarket");
            AddToUpdatedPropertiesList("AllowSuspendResume");
            AddToUpdatedPropertiesList("AllowAmend");
            // Runs last because the display text depends on the final orderState, which
            // UpdateIsClosed may have rewritten above.
            UpdateOrderDisplayState();
        }



        protected OrderExecutionStates orderExecutionState;

        public OrderExecutionStates OrderExecutionState
        {
            get { return orderExecutionState; }
            set
            {
                if (orderExecutionState != value)
                {
                    orderExecutionState = value;
                    AddToUpdatedPropertiesList("OrderExecutionState");
                    // The display state also depends on the execution state: STOPPED takes
                    // precedence unless the order is Suspended, so it is recomputed here as well
                    // as on order-state changes.
                    UpdateOrderDisplayState();
                }
            }
        }

        /// <summary>
        /// Date on which order was traded.
        /// </summary>
        public DateTime TradeDate { get; set; }
        /// <summary>
        /// Value date of the trade.
        /// </summary>
        public string ValueDate { get; set; }
        /// <summary>
        /// Fixing date of the trade.
        /// </summary>
        public string FixingDate { get; set; }
        /// <summary>
        /// Time when the order was submitted to FB.
        /// </summary>
        public DateTime TimeSubmitted { get; set; }
        /// <summary>
        /// Time when the order was last updated.
        /// </summary>

        protected DateTime lastModifiedTime;
        /// <summary>
        /// Tracked like the other timestamps. Its display text is refreshed by ApplyFormatting
        /// under the LastModifiedTime name.
        /// </summary>
        public DateTime LastModifiedTime
        {
            get { return lastModifiedTime; }
            set
            {
                if (lastModifiedTime != value)
                {
                    lastModifiedTime = value;
                    AddToUpdatedPropertiesList("LastModifiedTime");
                }
            }
        }


        /// <summary>
        /// Collects parse notes. Update(JObject) replaces this list at the start of every parse,
        /// while Update(Dictionary) appends to it, so notes from dictionary messages build up over
        /// the object's life.
        /// </summary>
        protected List<string> exceptions = new List<string>();
        /// <summary>
        /// Any comments or exceptions found while parsing the response.
        /// </summary>
        public List<string> Exceptions
        {
            get { return exceptions; }
            set { exceptions = value; }
        }

        /// <summary>
        /// For TWAP/PEG orders, the actual start time of the order execution.
        /// </summary>
        public DateTime StartTime { get; set; }
        /// <summary>
        /// For TWAP/PEG orders, the actual end time of the order execution.
        /// </summary>
        public DateTime EndTime { get; set; }
        /// <summary>
        /// The classification of the order. Parameter is unused.
        /// </summary>
        public string TradeClassification { get; set; }
        /// <summary>
        /// Whether or not the order was scheduled to expire by itself (system-driven expiry).
        /// </summary>
        public bool UnsolicitedCancellation { get; set; }
        /// <summary>
        /// The App or Service that last canceled or expired the order.
        /// </summary>
        public string CancelledBy { get; set; }

        /// <summary>
        /// A value of 0 counts as not supplied. ApplyFormatting then empties DisplayOriginalPrice
        /// instead of formatting 0.
        /// </summary>
        protected decimal originalPrice;
        /// <summary>
        /// For TWAP/PEG orders, the rate at time of submission.
        /// </summary>
        public decimal OriginalPrice
        {
            get { return originalPrice; }
            set
            {
                if (value != originalPrice)
                {
                    originalPrice = value;
                    AddToUpdatedPropertiesList("OriginalPrice");
                }
            }
        }

        protected string displayOriginalPrice;
        public string DisplayOriginalPrice
        {
            get { return displayOriginalPrice; }
            set
            {
                if (displayOriginalPrice != value)
                {
                    displayOriginalPrice = value;
                    AddToUpdatedPropertiesList("DisplayOriginalPrice");
                }
            }
        }

        /// <summary>
        /// Unlike the other amounts, a 0 value leaves DisplayOriginalAmount as it was in
        /// ApplyFormatting, so an earlier formatted value survives.
        /// </summary>
        protected decimal originalAmount;
        /// <summary>
        /// For TWAP/PEG orders, the original order amount.
        /// </summary>
        public decimal OriginalAmount
        {
            get { return originalAmount; }
            set
            {
                if (originalAmount != value)
                {
                    originalAmount = value;
                    AddToUpdatedPropertiesList("OriginalAmount");
                }
            }
        }

        protected string displayOriginalAmount;
        public string DisplayOriginalAmount
        {
            get { return displayOriginalAmount; }
            set
            {
                if (displayOriginalAmount != value)
                {
                    displayOriginalAmount = value;
                    AddToUpdatedPropertiesList("DisplayOriginalAmount");
                }
            }
        }

        /// <summary>
        /// Miscellaneous key/value pairs provided by the client application.
        /// </summary>
        public string MetaData { get; set; }
        /// <summary>
        /// Version of the order.  An integer that increments with each change.
        /// </summary>
        public int Version { get; set; }
        /// <summary>
        /// Trade IDs of trades resulting from veritrade for the order.
        /// </summary>
        protected List<string> verifiedTradeIds = new List<string>();
        /// <summary>
        /// Update(JObject) adds entries from the tradeIds array without clearing first, so ids from
        /// each parse build up in this list.
        /// </summary>
        public List<string> VerifiedTradeIds
        {
            get { return verifiedTradeIds; }
            set { verifiedTradeIds = value; }
        }

        /// <summary>
        /// Collection of one or more ContingencyParams objects.
        /// </summary>
        protected List<ContingencyParams> contingencyParamsCollection = new List<ContingencyParams>();
        /// <summary>
        /// The JSON and dictionary parsers replace this list only when their contingency key is
        /// present. OTO entries are placed first, and UpdateDisplayContingencyType joins the names
        /// in list order.
        /// </summary>
        public List<ContingencyParams> ContingencyParamsCollection
        {
            get { return contingencyParamsCollection; }
            set { contingencyParamsCollection = value; }
        }

        /// <summary>
        /// Plain auto-property with no change tracking. It is written by
        /// UpdateDisplayOrderExecutionStrategy and is one of the fields in GetAutomationLog.
        /// </summary>
        public string DisplayOrderExecutionStrategy { get; set; }

        /// <summary>
        /// The notes parameter of the order, if available.
        /// </summary>
        public string OrderNotes { get; set; }

        public string ExecutionStrategyName { get; set; }

        /// <summary>
        /// Compared with "DARK_SWITCH" when the strategy type is TWAP, to choose the TWAP display
        /// variant.
        /// </summary>
        public string StrategyType { get; set; }

        /// <summary>
        /// Trade notifications that were received but not yet blotted into the order (instant fills).
        /// </summary>		
        protected List<Trade> tradeNotificationUpdates = new List<Trade>();
        /// <summary>
        /// Update(JObject) appends any accepted trade or trades-array entries here. The copy
        /// constructor and Clone both give the copy its own list.
        /// </summary>
        public List<Trade> TradeNotificationUpdates
        {
            get { return tradeNotificationUpdates; }
            set { tradeNotificationUpdates = value; }
        }
        /// <summary>
        /// A common synchronization object on which you can lock concurrently running threads.
        /// </summary>
        protected object syncObject = new object();
        /// <summary>
        /// Read-only access to the lock object. This class never locks on it itself; callers that
        /// share an order between threads are the ones who lock on it.
        /// </summary>
        public object SyncObject
        {
            get { return syncObject; }
        }

        /// <summary>
        /// A constant value identifying the last received trading event in conjunction with the order the event was received for.  Only populated for orders received from Pulse.
        /// </summary>
        public TradingEvents TradingEvent { get; set; }
        /// <summary>
        /// True if the order is in state Filled, Canceled, or Expired.
        /// </summary>
        protected bool isClosed;
        /// <summary>
        /// No setter. Only UpdateIsClosed changes the backing field, and only when the stored state
        /// moves into or out of Filled, Cancelled or Expired.
        /// </summary>
        public bool IsClosed
        {
            get { return isClosed; }
        }
        /// <summary>
        /// True if the order is in any one of the following states: PreRateCancelled, PreRateExpired, PreRateFilled.
        /// </summary>
        protected bool inPreRateFinalState;
        /// <summary>
        /// Set only by UpdateInPreRateFinalState, which runs on every stored-state change.
        /// </summary>
        public bool InPreRateFinalState
        {
            get { return inPreRateFinalState; }
        }
        protected bool isNew;
        public bool IsNew
        {
            get { return isNew; }
            set
            {
                if (value != this.isNew)
                {
                    this.isNew = value;
                    AddToUpdatedPropertiesList("IsNew");
                }
            }
        }
        public bool ReceivedInPersistenceOrderQuery { get; set; }

        public string ECNName { get; set; }
        /// <summary>
        /// A plain auto-property. Assigning it directly does not refresh DisplayOrderType,
        /// DisplayOrderExecutionStrategy or any gate, so callers that change it must call the
        /// update helpers themselves.
        /// </summary>
        public OrderTypes ExecutionStrategyType { get; set; }
        public string TradeChannel { get; set; }

        // Display properties.
        protected string displayTimeSubmitted;
        public string DisplayTimeSubmitted
        {
            get { return displayTimeSubmitted; }
            set
            {
                if (displayTimeSubmitted != value)
                {
                    displayTimeSubmitted = value;
                    AddToUpdatedPropertiesList("DisplayTimeSubmitted");
                }
            }
        }

        protected string displayOrderAmount;
        public string DisplayOrderAmount
        {
            get { return displayOrderAmount; }
            set
            {
                if (displayOrderAmount != value)
                {
                    displayOrderAmount = value;
                    AddToUpdatedPropertiesList("DisplayOrderAmount");
                }
            }
        }

        protected string displayPrice;
        public string DisplayPrice
        {
            get { return displayPrice; }
            set
            {
                if (displayPrice != value)
                {
                    displayPrice = value;
                    AddToUpdatedPropertiesList("DisplayPrice");
                }
            }
        }

        protected string displayMarketRate;
        public string DisplayMarketRate
        {
            get { return displayMarketRate; }
            set
            {
                if (displayMarketRate != value)
                {
                    displayMarketRate = value;
                    AddToUpdatedPropertiesList("DisplayMarketRate");
                }
            }
        }

        protected string displayStopPrice;
        public string DisplayStopPrice
        {
            get { return displayStopPrice; }
            set
            {
                if (displayStopPrice != value)
                {
                    displayStopPrice = value;
                    AddToUpdatedPropertiesList("DisplayStopPrice");
                }
            }
        }

        protected string displayFillPrice;
        public string DisplayFillPrice
        {
            get { return displayFillPrice; }
            set
            {
                if (displayFillPrice != value)
                {
                    displayFillPrice = value;
                    AddToUpdatedPropertiesList("DisplayFillPrice");
                }
            }
        }

        protected string displayFilledAmount;
        public string DisplayFilledAmount
        {
            get { return displayFilledAmount; }
            set
            {
                if (displayFilledAmount != value)
                {
                    displayFilledAmount = value;
                    AddToUpdatedPropertiesList("DisplayFilledAmount");
                }
            }
        }

        protected string displayFilledAmountReceived;
        public string DisplayFilledAmountReceived
        {
            get { return displayFilledAmountReceived; }
            set
            {
                if (displayFilledAmountReceived != value)
                {
                    displayFilledAmountReceived = value;
                    AddToUpdatedPropertiesList("DisplayFilledAmountReceived");
                }
            }
        }

        protected string displayUnfilledAmount;
        public string DisplayUnfilledAmount
        {
            get { return displayUnfilledAmount; }
            set
            {
                if (displayUnfilledAmount != value)
                {
                    displayUnfilledAmount = value;
                    AddToUpdatedPropertiesList("DisplayUnfilledAmount");
                }
            }
        }

        protected string displayUnfilledAmountReceived;
        public string DisplayUnfilledAmountReceived
        {
            get { return displayUnfilledAmountReceived; }
            set
            {
                if (displayUnfilledAmountReceived != value)
                {
                    displayUnfilledAmountReceived = value;
                    AddToUpdatedPropertiesList("DisplayUnfilledAmountReceived");
                }
            }
        }

        protected string displayLastModifiedTime;
        public string DisplayLastModifiedTime
        {
            get { return displayLastModifiedTime; }
            set
            {
                if (displayLastModifiedTime != value)
                {
                    displayLastModifiedTime = value;
                    AddToUpdatedPropertiesList("DisplayLastModifiedTime");
                }
            }
        }

        protected string displayMaxDisplaySize;
        public string DisplayMaxDisplaySize
        {
            get { return displayMaxDisplaySize; }
            set
            {
                if (displayMaxDisplaySize != value)
                {
                    displayMaxDisplaySize = value;
                    AddToUpdatedPropertiesList("DisplayMaxDisplaySize");
                }
            }
        }

        protected string displayMarketRange;
        public string DisplayMarketRange
        {
            get { return displayMarketRange; }
            set
            {
                if (displayMarketRange != value)
                {
                    displayMarketRange = value;
                    AddToUpdatedPropertiesList("DisplayMarketRange");
                }
            }
        }

        protected string displayExpiryTime;
        public string DisplayExpiryTime
        {
            get { return displayExpiryTime; }
            set 
            {
                if (displayExpiryTime != value)
                {
                    displayExpiryTime = value;
                    AddToUpdatedPropertiesList("DisplayExpiryTime");
                }
            
            }
        }

        protected string displayStartTime;
        public string DisplayStartTime
        {
            get { return displayStartTime; }
            set
            {
                if (displayStartTime != value)
                {
                    displayStartTime = value;
                    AddToUpdatedPropertiesList("DisplayStartTime");
                    
                }

            }
        }
        
        /// <summary>
        /// No change tracking. The TimeInForce setter writes this on every assignment, and the name
        /// is never added to updatedProperties.
        /// </summary>
        protected string displayTimeInForce;
        public string DisplayTimeInForce
        {
            get { return displayTimeInForce; }
            set { displayTimeInForce = value; }
        }

        protected string displayOrderState;
        public string DisplayOrderState
        {
            get { return displayOrderState; }
            set
            {
                if (displayOrderState != value)
                {
                    displayOrderState = value;
                    AddToUpdatedPropertiesList("DisplayOrderState");
                }
            }
        }

        /// <summary>
        /// Backing field for DisplayOrderType, whose setter appears further down and records the
        /// name on every assignment.
        /// </summary>
        protected string displayOrderType;

        /// <summary>
        /// Filled only in ApplyFormatting when MaxDisplaySize is non-zero, from the abbreviated
        /// amount helper. It is not cleared when the size later returns to 0.
        /// </summary>
        protected string abbrivatedMaxDisplaySize;
        public string AbbrivatedMaxDisplaySize
        {
            get { return abbrivatedMaxDisplaySize; }
            set
            {
                if (value != this.abbrivatedMaxDisplaySize)
                {
                    this.abbrivatedMaxDisplaySize = value;
                    AddToUpdatedPropertiesList("AbbrivatedMaxDisplaySize");
                }
            }
        }

        /// <summary>
        /// Cancel gate. UpdateAllowCancel writes it on every stored-state change, and the change is
        /// recorded by this setter as well as explicitly in HandleOrderStateUpdated.
        /// </summary>
        protected bool allowCancel;
        public bool AllowCancel
        {
            get { return allowCancel; }
            set
            {
                if (allowCancel != value)
                {
                    allowCancel = value;
                    AddToUpdatedPropertiesList("AllowCancel");
                }
            }
        }

        protected bool allowFillAtMarket;
        public bool AllowFillAtMarket
        {
            get { return allowFillAtMarket; }
            set
            {
                if (allowFillAtMarket != value)
                {
                    allowFillAtMarket = value;
                    AddToUpdatedPropertiesList("AllowFillAtMarket");
                }
            }
        }

        protected bool allowSuspendResume;
        public bool AllowSuspendResume
        {
            get { return allowSuspendResume; }
            set
            {
                if (allowSuspendResume != value)
                {
                    allowSuspendResume = value;
                    AddToUpdatedPropertiesList("AllowSuspendResume");
                }
            }
        }

        /// <summary>
        /// Written by UpdateAllowAmend, and directly as the field by AmendmentIsInProgress, which
        /// bypasses this setter's tracking.
        /// </summary>
        protected bool allowAmend;
        public bool AllowAmend
        {
            get { return allowAmend; }
            set
            {
                if (allowAmend != value)
                {
                    allowAmend = value;
                    AddToUpdatedPropertiesList("AllowAmend");
                }
            }
        }

        protected bool amendmentIsInProgress;
        /// <summary>
        /// When true, occludes the AllowAmend pointer.
        /// </summary>
        public bool AmendmentIsInProgress
        {
            get { return amendmentIsInProgress; }
            set
            {
                if (amendmentIsInProgress != value)
                {
                    amendmentIsInProgress = value;
                    // While an amendment is pending, the field is forced to false without going
                    // through the setter, so nothing is added to the change log.
                    if (value) // true, so occlude pointer, so only raise event.
                    {
                        this.allowAmend = false;
                    }
                    else
                    {
                        // After the pending flag clears, the normal rules decide again.
                        // UpdateAllowAmend goes through the setter, so a real change is also
                        // recorded.
                        UpdateAllowAmend(); // false, undo occlusion, and run regular update algorithm.
                    }
                    // Raised immediately and whether or not the gate value changed, unlike the
                    // deferred EndEdit path. Listeners are told to re-read AllowAmend at once.
                    OnPropertyChanged("AllowAmend");
                }
            }
        }

        /// <summary>
        /// Only DisableOCOOrderAmend writes this, and it sets it to true. Once set,
        /// UpdateAllowAmend keeps amend disabled for the rest of the object's life.
        /// </summary>
        protected bool disableOCOOrderAmend;

        public bool IsPropertiesUpdated
        {
            get
            {
                // Reads the live list, not a snapshot, so the answer can change as soon as any
                // tracked setter runs.
                if (this.updatedProperties.Count != 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The change log for the current edit cycle. AddToUpdatedPropertiesList keeps one entry
        /// per name in first-change order, and BeginEdit empties it.
        /// </summary>
        protected List<string> updatedProperties = new List<string>();

        public List<string> UpdatedProperties
        {
            get
            {
                // Returns a new list, so callers can iterate or pass it to EndEdit, which appends
                // to it, without altering the internal log.
                List<string> copiedUpdatedProperties = new List<string>();
                try
                {
                    // The upper bound is taken once at the start, and the count is re-checked on
                    // each step. If the log shrinks during the copy, for example through
                    // BeginEdit, copying stops early instead of reading past the end.
                    for (int counter = this.updatedProperties.Count,
                        count = 0; count < counter; count++)
                    {
                        if (count < this.updatedProperties.Count)
                        {
                            copiedUpdatedProperties.Add(this.updatedProperties[count]);
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Any exception during copying is swallowed, so the caller may receive a partial
                // list but never an error.
                return copiedUpdatedProperties;
            }
        }

        public string ViewId { get; set; }

        protected bool suspendResumeIsInProgress;
        public bool SuspendResumeIsInProgress
        {
            get
            {
                return suspendResumeIsInProgress;
            }
            set
            {
                if (suspendResumeIsInProgress != value)
                {
                    suspendResumeIsInProgress = value;
                    AddToUpdatedPropertiesList("SuspendResumeIsInProgress");
                    // A pending suspend or resume turns AllowSuspendResume off at once. Clearing
                    // the flag lets the other rules decide again.
                    UpdateAllowSuspendResume();
                }
            }
        }

        protected string suspendResumeDisplayText;
        public string SuspendResumeDisplayText
        {
            get { return suspendResumeDisplayText; }
            set
            {
                if (suspendResumeDisplayText != value)
                {
                    suspendResumeDisplayText = value;
                    AddToUpdatedPropertiesList("SuspendResumeDisplayText");
                }
            }
        }

        public TradingAlgo TradingAlgoObj { get; set; }

        public string DisplayOrderType
        {
            get { return displayOrderType; }
            set
            {
                // There is no equality check, so every assignment records DisplayOrderType, even
                // when the same text is written again.
                displayOrderType = value;
                AddToUpdatedPropertiesList("DisplayOrderType");
            }
        }
        /// <summary>
        /// Indicates whether or not the fill at market action has already been requested for this order
        /// </summary>
        protected bool fillAtMktRequested;
        /// <summary>
        /// Indicates whether or not the fill at market action has already been requested for this order
        /// </summary>
        public bool FillAtMktRequested
        {
            get { return fillAtMktRequested; }
            set
            {
                // Not change-checked or tracked. Every assignment recomputes AllowFillAtMarket,
                // and a true value keeps that gate off.
                this.fillAtMktRequested = value;
                UpdateAllowFillAtMarket();
            }
        }

        /// <summary>
        /// Read by the FilledAmountReceived setter and the FillPrice formatting rule. In
        /// Update(JObject) it is parsed last, after FilledAmountReceived, so that setter still sees
        /// the earlier value during the same parse.
        /// </summary>
        protected bool aggregatedFills;
        /// <summary>
        /// AggregatedFills flag to determine whether the order was filled using regular orders, or using
        /// a portion of cached deposit.
        /// </summary>
        public bool AggregatedFills
        {
            get { return aggregatedFills; }
            set
            {
                if (aggregatedFills != value)
                {
                    aggregatedFills = value;
                    AddToUpdatedPropertiesList("AggregatedFills");
                }
            }
        }

        /// <summary>
        /// Along with ifDoneSLTriggerPrice, a non-zero value here is what IsOTOParent treats as the
        /// parent of an OTO group.
        /// </summary>
        protected decimal ifDoneTPLimitPrice;
        public decimal IfDoneTPLimitPrice
        {
            get { return ifDoneTPLimitPrice; }
            set
            {
                if (value != this.ifDoneTPLimitPrice)
                {
                    this.ifDoneTPLimitPrice = value;
                    AddToUpdatedPropertiesList("IfDoneTPLimitPrice");
                }
            }
        }

        protected decimal ifDoneSLTriggerPrice;
        public decimal IfDoneSLTriggerPrice
        {
            get { return ifDoneSLTriggerPrice; }
            set
            {
                if (value != this.ifDoneSLTriggerPrice)
                {
                    this.ifDoneSLTriggerPrice = value;
                    AddToUpdatedPropertiesList("IfDoneSLTriggerPrice");
                }
            }
        }

        protected string displayIfDoneTPLimitPrice;
        public string DisplayIfDoneTPLimitPrice
        {
            get { return displayIfDoneTPLimitPrice; }
            set
            {
                if (value != this.displayIfDoneTPLimitPrice)
                {
                    this.displayIfDoneTPLimitPrice = value;
                    AddToUpdatedPropertiesList("DisplayIfDoneTPLimitPrice");
                }
            }
        }

        protected string displayIfDoneSLTriggerPrice;
        public string DisplayIfDoneSLTriggerPrice
        {
            get { return displayIfDoneSLTriggerPrice; }
            set
            {
                if (value != this.displayIfDoneSLTriggerPrice)
                {
                    this.displayIfDoneSLTriggerPrice = value;
                    AddToUpdatedPropertiesList("DisplayIfDoneSLTriggerPrice");
                }
            }
        }

        public string OUOGroupId { get; set; }


        public string DisplayLinkId
        {
            get
            {
                // The OUO group id takes precedence. For example, with OUOGroupId "G1" and
                // LoopOrderLinkId "L1" the result is "G1"; with an empty OUOGroupId it is "L1",
                // which may itself be null.
                if (!string.IsNullOrEmpty(OUOGroupId))
                {
                    return OUOGroupId;
                }

                return LoopOrderLinkId;
            }
        }

        /// <summary>
        /// The loop order link id for linking loop orders
        /// </summary>
        public string LoopOrderLinkId { get; set; }

        public string OTOGroupId { get; set; }

        /// <summary>
        /// Starts as an empty string, so an order with no contingencies shows empty text instead of
        /// null.
        /// </summary>
        protected string displayContingencyType = string.Empty;
        public string DisplayContingencyType
        {
            get { return displayContingencyType; }
            set
            {
                if (displayContingencyType != value)
                {
                    displayContingencyType = value;
                    AddToUpdatedPropertiesList("DisplayContingencyType");
                }
            }
        }

        /// <summary>
        /// Fills that are based upon regular prices (not "pre-rate") go here, to await veritrade.
        /// Once verified, their entries in VerifiedTradeIds will match entries in this collection on TradeId.
        /// </summary>
        protected List<Trade> preRateVerifiedTrades = new List<Trade>();
        /// <summary>
        /// A plain list property. Within this class it is touched only by Clone, which copies the
        /// list so the clone does not share it.
        /// </summary>
        public List<Trade> PreRateVerifiedTrades
        {
            get { return preRateVerifiedTrades; }
            set { preRateVerifiedTrades = value; }
        }

        /// <summary>
        /// List of the verified cancelled trades.
        /// </summary>
        protected List<Trade> cancelledTrades = new List<Trade>();

        /// <summary>
        /// Read by UpdateIsClosed. If this list has any entries when the stored state becomes
        /// Filled, the state is rewritten to Cancelled.
        /// </summary>
        public List<Trade> CancelledTrades
        {
            get { return cancelledTrades; }
            set { cancelledTrades = value; }
        }


        protected bool rapidHitProtectionEnabled;

        // RapidHit Protection represents the latest action on RapidHit stats( NEW STATE or CANCEL)
        public bool RapidHitProtectionEnabled
        {
            get { return rapidHitProtectionEnabled; }
            set
            {
                if (this.rapidHitProtectionEnabled != value)
                {
                    this.rapidHitProtectionEnabled = value;
                    // Any change recomputes AllowFillAtMarket, which stays off while this flag is
                    // true.
                    UpdateAllowFillAtMarket();
                }
            }
        }

        public bool IsOmsOrder
        {
            get { return isOmsOrder; }
            set
            {
                // Not tracked, and it does not recompute any gate by itself. The gates pick up a
                // new value only on the next state change or gate refresh.
                if (value != this.isOmsOrder)
                {
                    this.isOmsOrder = value;
                }
            }
        }

        protected bool isOmsOrder;

        public bool IsMaker
        {
            get { return isMaker; }
            set
            {
                if (value != this.isMaker)
                {
                    this.isMaker = value;
                }
            }
        }

        protected bool isMaker;
        public bool NotifyChanges
        {
            get { return notifyChanges; }
            set
            {
                this.notifyChanges = value;
            }
        }

        protected bool notifyChanges = true;
        /// <summary>
        /// Creation or caller-supplied time in milliseconds, exposed through TimeStamp. Both Clone
        /// and the copy constructor carry it over unchanged.
        /// </summary>
        protected long timeStamp;
        #region Delegates and Events
        /// <summary>
        /// Raised only through OnPropertyChanged, which EndEdit and the AmendmentIsInProgress
        /// setter call. Clone clears it on the copy.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Public functions
        /// <summary>
        /// Gets the BuySell in Dealt Ccy. Assumes both Instrument and DealtCcy is valid.
        /// </summary>
        /// <returns></returns>
        public OrderSides GetBuySellInDealtCurrency()
        {
            // Starts from the stored side and flips it only when the dealt currency is the suffix
            // of the pair. For example, with "EUR/USD", dealt "USD" and SELL the result is BUY;
            // with dealt "EUR" the side is returned unchanged.
            OrderSides tmpBuySell = this.BuySell;

            // If either the pair or the dealt currency is null or empty, the stored side is
            // returned without any comparison.
            if (!String.IsNullOrEmpty(this.CcyPair) && !String.IsNullOrEmpty(this.DealtCcy))
            {
                if (this.BuySell == OrderSides.SELL && this.CcyPair.EndsWith(this.DealtCcy))
                {
                    tmpBuySell = OrderSides.BUY;
                }
                else if (this.BuySell == OrderSides.BUY && this.CcyPair.EndsWith(this.DealtCcy))
                {
                    tmpBuySell = OrderSides.SELL;
                }
            }
            return tmpBuySell;
        }

        /// <summary>
        /// Formats every displayable value in one pass, regardless of the change log.
        /// ApplyingFormattingForUpdatedProperties is the narrower alternative that formats only
        /// changed names.
        /// </summary>
        public void ApplyFormatting()
        {
            ApplyFormatting("TimeSubmitted");
            ApplyFormatting("OrderAmount");
            ApplyFormatting("Price");
            ApplyFormatting("MarketRate");
            ApplyFormatting("StopPrice");
            ApplyFormatting("FillPrice");
            ApplyFormatting("FilledAmount");
            ApplyFormatting("UnfilledAmount");
            ApplyFormatting("LastModifiedTime");
            ApplyFormatting("MaxDisplaySize");
            ApplyFormatting("MarketRange");
            ApplyFormatting("ExpiryTime");
            ApplyFormatting("StartTime");
            ApplyFormatting("UnfilledAmountReceived");
            ApplyFormatting("FilledAmountReceived");
            ApplyFormatting("IfDoneTPLimitPrice");
            ApplyFormatting("IfDoneSLTriggerPrice");
            ApplyFormatting("OriginalAmount");
            ApplyFormatting("OriginalPrice");
        }

        private void ApplyFormatting(string SourcePropertyName)
        {
            // Without a formatter instance, nothing is formatted and every Display* value keeps
            // its previous text.
            FormatterBase formatter = FormatterBase.Instance;
            if (formatter == null || string.IsNullOrEmpty(SourcePropertyName))
            {
                return;
            }

            // Each case writes a Display* property through its setter, so formatting itself adds
            // display names to updatedProperties. Names with no case, such as OrderState, fall
            // through to default.
            switch (SourcePropertyName)
            {
                case "TimeSubmitted":
                    this.DisplayTimeSubmitted = formatter.GetFormattedDateTimeFromUTC(this.TimeSubmitted);
                    break;

                case "OrderAmount":
                    this.DisplayOrderAmount = formatter.GetFormattedAmount(this.OrderAmount, this.DealtCcy);
                    break;

                case "Price":
                    // For FixingRiskNet strategies the Price case writes DisplayMarketRate, taken
                    // from the FixingName metadata entry, and leaves DisplayPrice untouched.
                    if (this.ExecutionStrategyType != OrderTypes.FixingRiskNet)
                    {
                        // A zero price, a Stop strategy or a NonFixingRiskNet strategy gives an
                        // empty DisplayPrice, so those orders show no limit price.
                        if (this.Price != 0 && this.ExecutionStrategyType != OrderTypes.Stop && this.ExecutionStrategyType != OrderTypes.NonFixingRiskNet)
                        {
                            this.DisplayPrice = formatter.GetFormattedPrice(this.Price, this.CcyPair, true);
                        }
                        else
                            this.DisplayPrice = string.Empty;
                    }
                    else
                    {
                        this.DisplayMarketRate = OrderMetadataProcessor.GetMetaDataValue("FixingName", this.MetaData);
                    }
                    break;

                case "MarketRate":
                    // Same exclusions as the Price case. For FixingRiskNet, both cases write the
                    // same FixingName text into DisplayMarketRate.
                    if (this.ExecutionStrategyType != OrderTypes.FixingRiskNet)
                    {
                        if (this.MarketRate != 0 && this.ExecutionStrategyType != OrderTypes.Stop && this.ExecutionStrategyType != OrderTypes.NonFixingRiskNet)
                        {
                            this.DisplayMarketRate = formatter.GetFormattedPrice(this.MarketRate, this.CcyPair, true);
                        }
                        else
                            this.DisplayMarketRate = string.Empty;
                    }
                    else
                    {
                        this.DisplayMarketRate = OrderMetadataProcessor.GetMetaDataValue("FixingName", this.MetaData);
                    }
                    break;

                case "StopPrice":
                    // A stop price is shown for every strategy except NonFixingRiskNet, as long as
                    // it is non-zero.
                    if (this.StopPrice != 0 && this.ExecutionStrategyType != OrderTypes.NonFixingRiskNet)
                    {
                        this.DisplayStopPrice = formatter.GetFormattedPrice(this.StopPrice, this.CcyPair, true);
                    }
                    else
                        this.DisplayStopPrice = string.Empty;
                    break;

                case "OriginalPrice":
                    if (this.OriginalPrice != 0)
                    {
                        this.DisplayOriginalPrice = formatter.GetFormattedPrice(this.OriginalPrice, this.CcyPair, true);
                    }
                    else
                        this.DisplayOriginalPrice = string.Empty;
                    break;

                case "IfDoneTPLimitPrice":
                    if (this.IfDoneTPLimitPrice != 0)
                    {
                        this.DisplayIfDoneTPLimitPrice = formatter.GetFormattedPrice(this.IfDoneTPLimitPrice, this.CcyPair, true);
                    }
                    else
                        this.DisplayIfDoneTPLimitPrice = string.Empty;
                    break;

                case "IfDoneSLTriggerPrice":
                    if (this.IfDoneSLTriggerPrice != 0)
                    {
                        this.DisplayIfDoneSLTriggerPrice = formatter.GetFormattedPrice(this.IfDoneSLTriggerPrice, this.CcyPair, true);
                    }
                    else
                        this.DisplayIfDoneSLTriggerPrice = string.Empty;
                    break;

                case "FillPrice":
                    if (this.FillPrice != 0)
                    {
                        // When fills are aggregated, the price is shown only once the received and
                        // expected filled amounts match. For example, 500,000 received against
                        // 1,000,000 filled blanks the text.
                        if (!aggregatedFills || (this.aggregatedFills && this.FilledAmountReceived == this.FilledAmount))
                        {
                            this.DisplayFillPrice = formatter.GetFormattedPrice(this.FillPrice, this.CcyPair, true, 2);
                        }
                        else this.DisplayFillPrice = string.Empty;
                    }
                    else
                        this.DisplayFillPrice = string.Empty;
                    break;

                case "FilledAmount":
                    if (this.FilledAmount != 0)
                    {
                        this.DisplayFilledAmount = formatter.GetFormattedAmount(this.FilledAmount, this.DealtCcy);
                    }
                    else
                        this.DisplayFilledAmount = string.Empty;
                    break;

                case "UnfilledAmount":
                    // Unlike FilledAmount, a zero unfilled amount is still formatted, so an order
                    // with nothing left shows a formatted zero instead of an empty cell.
                    this.DisplayUnfilledAmount = formatter.GetFormattedAmount(this.UnfilledAmount, this.DealtCcy);
                    break;

                case "OriginalAmount":
                    // There is no else branch, so a zero original amount keeps whatever text
                    // DisplayOriginalAmount already held.
                    if (this.OriginalAmount != 0)
                    {
                        this.DisplayOriginalAmount = formatter.GetFormattedAmount(this.OriginalAmount, this.DealtCcy);
                    }
                    break;


                case "FilledAmountReceived":
                    if (this.FilledAmountReceived != 0)
                    {
                        this.DisplayFilledAmountReceived = formatter.GetFormattedAmount(this.FilledAmountReceived, this.DealtCcy);
                    }
                    else
                        this.DisplayFilledAmountReceived = string.Empty;
                    break;

                case "UnfilledAmountReceived":
                    this.DisplayUnfilledAmountReceived = formatter.GetFormattedAmount(this.UnfilledAmountReceived, this.DealtCcy);
                    break;

                case "LastModifiedTime":
                    this.DisplayLastModifiedTime = formatter.GetFormattedDateTimeFromUTC(this.LastModifiedTime);
                    break;

                case "MaxDisplaySize":
                    // A zero size empties DisplayMaxDisplaySize but leaves
                    // AbbrivatedMaxDisplaySize with its earlier text.
                    if (this.MaxDisplaySize != 0)
                    {
                        this.DisplayMaxDisplaySize = formatter.GetFormattedAmount(this.MaxDisplaySize, this.DealtCcy);
                        this.AbbrivatedMaxDisplaySize = formatter.ReplaceDecimalIndicator(this.maxDisplaySizeAmount.AbbreviatedAmount);
                    }
                    else
                        this.DisplayMaxDisplaySize = string.Empty;

                    break;

                case "ExpiryTime":
                    // The execution end time takes precedence over ExpiryTime. ExpiryTime is shown
                    // as a number with zero decimals only while EndTime is unset; when both are
                    // absent the text is empty.
                    if (this.ExpiryTime != 0 && this.EndTime == DateTime.MinValue)
                    {
                        this.DisplayExpiryTime = formatter.GetFormattedValue(this.ExpiryTime, 0);
                    }
                    else if (this.EndTime != DateTime.MinValue)
                    {
                        this.DisplayExpiryTime = formatter.GetFormattedDateTimeFromUTC(this.EndTime);
                    }
                    else
                        this.DisplayExpiryTime = string.Empty;

                    break;

                case "MarketRange":
                    // Decimal places for the range: a whole value such as 5 gives 0, and any
                    // fraction such as 2.5 or 2.55 gives 1.
                    int val = 1;
                    decimal truncatedValue = decimal.Truncate(this.MarketRange);
                    if (truncatedValue == this.MarketRange)
                    {
                        val = 0;    // Use no decimal places for zenvito numbers.
                    }
                    // The range is shown only when it was actually parsed. A zero range that was
                    // received is still formatted, while an unreceived one is blanked.
                    if (this.MarketRangeReceived)
                    {
                        this.DisplayMarketRange = formatter.GetFormattedValue(this.MarketRange, val);
                    }
                    else
                    {
                        this.DisplayMarketRange = string.Empty;
                    }
                    break;

                case "StartTime":
                    // DateTime.MinValue marks a start time that is absent; the parsers leave it at
                    // MinValue when the text is empty or unparseable.
                    if (this.StartTime != DateTime.MinValue)
                    {
                        this.DisplayStartTime = formatter.GetFormattedDateTimeFromUTC(this.StartTime);
                    }
                    else
                        this.DisplayStartTime = string.Empty;
                    break;

                default:
                    break;
            }

        }

        #endregion

        /// <summary>
        /// Begins an edit on the order. Effectively clears Updated Properties list.
        /// Call it when beginning an update cycle.
        /// </summary>
        public void BeginEdit()
        {
            // Starts a new edit cycle. Any names still in the log are dropped without
            // notification, so callers call EndEdit with the previous cycle's list before this.
            this.updatedProperties.Clear();
        }

        public void ApplyingFormattingForUpdatedProperties()
        {
            // Iterates a snapshot. Display names added by the formatting calls themselves are not
            // visited in this loop; they stay in the log for EndEdit.
            List<string> properties = this.UpdatedProperties;
            for (int i = 0; i < properties.Count; i++)
            {
                ApplyFormatting(properties[i]);
            }
        }

        /// <summary>
        /// Ends edit on the order and fires an event notifying all propery changes.
        /// </summary>
        public void EndEdit(List<string> Properties)
        {
            try
            {
                // A null or empty list raises nothing at all, not even the AllowAmend
                // notification.
                if (Properties == null || Properties.Count == 0)
                {
                    return;
                }
                // AllowAmend gate always triggered.
                Properties.Add("AllowAmend");
                // AllowAmend is appended to the list the caller passed in, so reusing the same
                // list object adds duplicates. Lists from UpdatedProperties are copies, so the
                // internal log is not touched.
                for (int counter = 0; counter < Properties.Count; counter++)
                {
                    // Notifications go out in list order on the calling thread. An exception from
                    // a handler is logged and stops the remaining names from being raised.
                    OnPropertyChanged(Properties[counter]);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderBase.EndEdit", ex);
            }
        }

        /// <summary>
        /// Checks whether this is an OTO parent order
        /// </summary>
        /// <returns>Returns if it is OTO parent</returns>
        public bool IsOTOParent()
        {
            // Either if-done price being non-zero is enough to count as a parent. Both at 0 means
            // not a parent.
            if (this.IfDoneTPLimitPrice != 0 || this.IfDoneSLTriggerPrice != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks whether this is an OTO child order
        /// </summary>
        /// <returns>Returns if it is OTO child</returns>
        public bool IsOTOChild()
        {
            bool isOTO = false;

            // A null list returns false. Otherwise the order is a child only if at least one entry
            // is OTO and neither if-done price is set.
            if (ContingencyParamsCollection != null)
            {
                foreach (ContingencyParams OrderContingencyParams in ContingencyParamsCollection)
                {
                    if (OrderContingencyParams.ContingencyType == OrderContingencyTypes.OTO)
                    {
                        isOTO = true;
                    }
                }

                if (isOTO == true && this.IsOTOParent() == false)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Updates contingency parameters along with displayContingencyType and OTOID if present
        /// </summary>
        /// <param name="OrderBaseObj">Order that needs to be updated</param>
        public void UpdateOrderContingencyParameters(OrderBase OrderBaseObj)
        {
            // The other order's list is assigned by reference, not copied, so both orders then
            // share one list. The group ids are plain properties, and the display text is rebuilt,
            // keeping its old value if the new list is empty.
            this.contingencyParamsCollection = OrderBaseObj.contingencyParamsCollection;
            this.OTOGroupId = OrderBaseObj.OTOGroupId;
            this.OUOGroupId = OrderBaseObj.OUOGroupId;
            UpdateDisplayContingencyType();
        }

        /// <summary>
        /// Updates the limit price from the given market rate
        /// </summary>
        public void UpdatePriceFromMarketRate()
        {
            // Converts MarketRange into a price offset for CcyPair. If that returns 0.0005 and
            // MarketRate is 1.1000, a buy gets Price 1.1005 and a sell gets 1.0995.
            decimal AbsoluteRange = Finance.Utils.GetAbsolutePips(MarketRange, CcyPair);

            if (this.BuySell == OrderSides.BUY)
            {
                this.Price = this.MarketRate + AbsoluteRange;
            }
            else
            {
                this.Price = this.MarketRate - AbsoluteRange;
            }
        }

        /// <summary>
        /// Update the order state.
        /// </summary>
        public void UpdateOrderState()
        {
            // Writes the derived Filled state into the stored field so that the flags, gates and
            // display state catch up. It only ever promotes to Filled, and it requires both filled
            // amounts to equal a non-zero OrderAmount.
            if (this.orderState != OrderStates.Filled && this.OrderAmount != 0 && filledAmount == this.OrderAmount && this.FilledAmountReceived == this.OrderAmount && this.ExecutionStrategyType != OrderTypes.FixingRiskNet)
            {
                this.OrderState = OrderStates.Filled;
                // The log reads the stored field after assignment. UpdateIsClosed may already have
                // turned Filled into Cancelled if cancelled trades exist.
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "Order State updated " + this.OrderId + "|" + this.orderState.ToString());
            }

        }

        public bool IsLoggedInUserOrder
        {
            get
            {
                // Both comparisons are exact, case-sensitive string equality against the current
                // user's name and organisation. A null CustomerId matches only a null user name.
                if (this.CustomerId == GlobalData.UserInfo.UserName
                    && this.CustomerOrg == GlobalData.UserInfo.OrganizationName)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Disables amend for an OCO order.
        /// </summary>
        public void DisableOCOOrderAmend()
        {
            // Sets the permanent block and recomputes the gate at once, so AllowAmend turns false
            // and its setter records the change.
            this.disableOCOOrderAmend = true;
            UpdateAllowAmend();
        }

        #region IAutomationData Members

        public string GetKey()
        {
            // Null parts concatenate as empty text. For example, OrderId "A1" with a null
            // TransactionId gives "A1|".
            return OrderId + "|" + TransactionId;
        }

        public string GetAutomationLog()
        {
            // A fixed 28-column pipe-delimited record built mostly from Display* text, so the
            // display values are empty or null unless formatting has run. Column 22 is always
            // empty, and a pipe inside any value shifts the later columns.
            string automationLog = this.OrderId + "|" +
                    this.CcyPair + "|" +
                    this.DisplayOrderType + "|" +
                    this.BuySell.ToString() + "|" +
                    this.DisplayPrice + "|" +
                    this.DisplayOrderAmount + "|" +
                    this.DealtCcy + "|" +
                    this.DisplayTimeInForce + "|" +
                    this.DisplayExpiryTime + "|" +
                    this.DisplayMarketRange + "|" +
                    this.HiddenOrDisplayed + "|" +
                    this.DisplayMaxDisplaySize + "|" +
                    this.DisplayOrderExecutionStrategy + "|" +
                    this.DisplayFilledAmountReceived + "|" +
                    this.DisplayFillPrice + "|" +
                    this.DisplayOrderState + "|" +
                    this.DisplayTimeSubmitted + "|" +
                    this.CustomerId + "|" +
                    this.DisplayStartTime + "|" +
                    this.DisplayStopPrice + "|" +
                    this.DisplayUnfilledAmountReceived + "|" +
                    "" + "|" +
                    this.DisplayLastModifiedTime + "|" +
                    this.DisplayContingencyType + "|" +
                    this.OUOGroupId + "|" +
                    this.OTOGroupId + "|" +
                    this.DisplayIfDoneTPLimitPrice + "|" +
                    this.DisplayIfDoneSLTriggerPrice;
            return automationLog;
        }

        public string GetAutomationEvent()
        {
            // Every order reports this same constant event name, whatever changed.
            return "ORDER_UPDATE";
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Update the order data using a Json response.
        /// </summary>
        /// <param name="JSONResponse">JSON order details response.</param>
        private void Update(JObject JSONResponse)
        {
            // Starts a fresh notes list for every JSON parse. Each try below adds one message
            // naming the field on failure and lets the later fields continue.
            exceptions = new List<string>();

            // Properties available on both Blob and Pulse
            ClientOrderId = (string)JSONResponse["customerOrder"];
            // The explicit string casts give null for absent keys instead of throwing, so these
            // identifiers can be null after parsing.
            OrderId = (string)JSONResponse["orderId"];
            TransactionId = (string)JSONResponse["transactionId"];
            CcyPair = (string)JSONResponse["instrument"];
            DealtCcy = (string)JSONResponse["currency"];
            try
            {
                // The parse is case-insensitive. An absent key throws on ToString, the error is
                // recorded, and OrderType keeps its previous value. Enum.Parse also accepts
                // numeric text, even for values that are not defined.
                OrderType = (OrderTypes)Enum.Parse(typeof(OrderTypes), (JSONResponse["orderType"]).ToString(), true);
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing orderType at Order.Update. " + ex.Message);
            }
            try
            {
                // Numeric fields are cast to JValue and turned into text with the converter's
                // default culture before conversion. An object or array token fails the cast, and
                // the error is recorded.
                Price = Converter.ConvertToDecimal((((JValue)JSONResponse["limitRate"]).ToString(Converter.GetDefaultCultureInfo())));
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing limitRate at Order.Update. " + ex.Message);
            }
            #region IsOMSOrder
            try
            {
                // Parsed only when the key exists. Boolean.Parse accepts true or false in any
                // letter case and throws on anything else.
                if (JSONResponse.GetValue("omsOrder") != null)
                {
                    IsOmsOrder = Boolean.Parse((JSONResponse["omsOrder"]).ToString());
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing omsOrder at OrderData.Update. " + ex.Message);
            }
            #endregion

            #region OrderType Specific
            // Only StopLimit, Stop and Market read type-specific fields, and the switch uses the
            // OrderType just parsed. A failed orderType parse falls into whichever branch matches
            // the previous value.
            switch (OrderType)
            {
                case OrderTypes.StopLimit:
                    try
                    {
                        StopPrice = Converter.ConvertToDecimal(((JValue)JSONResponse["stopPrice"]).ToString(Converter.GetDefaultCultureInfo()));
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add("Exception while parsing stopPrice at Order.Update. " + ex.Message);
                    }
                    break;
                case OrderTypes.Stop:
                    try
                    {
                        // For Stop orders the trigger value becomes both the stop price and the
                        // limit price, replacing the limitRate parsed above.
                        Price = StopPrice = Converter.ConvertToDecimal(((JValue)JSONResponse["stopPrice"]).ToString(Converter.GetDefaultCultureInfo()));
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add("Exception while parsing stopPrice at Order.Update_1. " + ex.Message);
                    }
                    break;
                case OrderTypes.Market:
                    try
                    {
                        MarketRange = Converter.ConvertToDecimal(((JValue)JSONResponse["range"]).ToString(Converter.GetDefaultCultureInfo()));
                        // Set only after the range parsed without error. The catch sets it false,
                        // so ApplyFormatting then blanks DisplayMarketRange.
                        MarketRangeReceived = true;
                    }
                    catch (Exception ex)
                    {
                        MarketRangeReceived = false;
                        exceptions.Add("Exception while parsing range at Order.Update. " + ex.Message);
                    }
                    break;
            }
            #endregion

            try
            {
                MinQuantity = Converter.ConvertToDecimal(((JValue)JSONResponse["minQuantity"]).ToString(Converter.GetDefaultCultureInfo()));
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing minQuantity at Order.Update. " + ex.Message);
            }
            try
            {
                MaxDisplaySize = Converter.ConvertToDecimal(((JValue)JSONResponse["maxShow"]).ToString(Converter.GetDefaultCultureInfo()));
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing maxShow at Order.Update. " + ex.Message);
            }
            #region Execution Strategy Flags
            try
            {
                // An absent execFlags key gives a null array, and the error is recorded. A single
                // unparseable flag abandons the whole list, so the previous strategies stay.
                JArray ExecutionFlags = (JArray)JSONResponse["execFlags"];
                List<OrderExecutionStrategies> ExecutionStrategiesList = new List<OrderExecutionStrategies>();
                for (int count = 0; count < ExecutionFlags.Count; count++)
                {
                    OrderExecutionStrategies ExecutionStrategy = (OrderExecutionStrategies)Enum.Parse(typeof(OrderExecutionStrategies), (ExecutionFlags[count]).ToString(), true);
                    ExecutionStrategiesList.Add(ExecutionStrategy);
                }

                // Assigned to the field directly, so the new list is not recorded as a change.
                executionStrategies = ExecutionStrategiesList;
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing execFlags at Order.Update. " + ex.Message);
            }
            #endregion
            try
            {
                BuySell = (OrderSides)Enum.Parse(typeof(OrderSides), (JSONResponse["orderSide"]).ToString(), true);
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing buySell at Order.Update. " + ex.Message);
            }
            try
            {
                OrderAmount = Converter.ConvertToDecimal(((JValue)JSONResponse["amount"]).ToString(Converter.GetDefaultCultureInfo()));
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing amount at Order.Update. " + ex.Message);
            }
            #region TimeInForce/ExpiryTime
            try
            {
                // Timeout and expiry share one try. If timeInForce fails, expiryTime is not read,
                // and expiryTime is read only for GTD orders.
                TimeInForce = (OrderExpiryTypes)Enum.Parse(typeof(OrderExpiryTypes), (JSONResponse["timeInForce"]).ToString(), true);
                if (TimeInForce == OrderExpiryTypes.GTD)
                {
                    ExpiryTime = Converter.ConvertToDecimal(((JValue)JSONResponse["expiryTime"]).ToString(Converter.GetDefaultCultureInfo()));
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing expiryTime at Order.Update. " + ex.Message);
            }
            #endregion
            // These three reads have no try around them. An absent key makes ToString throw, and
            // the exception leaves Update and therefore the constructor.
            CustomerOrg = (JSONResponse["customerOrg"]).ToString();
            CustomerAccount = (JSONResponse["customerAccount"]).ToString();
            CustomerId = (JSONResponse["customerId"]).ToString();
            #region FillPrice/FilledAmount/UnfilledAmount/PendingAmount
            try
            {
                // All four amounts share one try, so the first failure leaves the remaining
                // amounts unread. An empty fillRate is skipped and the other amounts are still
                // parsed.
                string strFillRate = (JSONResponse["fillRate"]).ToString();
                if (!string.IsNullOrEmpty(strFillRate)) // Pulse doesn't send this.
                {
                    FillPrice = Converter.ConvertToDecimal(((JValue)JSONResponse["fillRate"]).ToString(Converter.GetDefaultCultureInfo()));
                }
                FilledAmountReceived = Converter.ConvertToDecimal(((JValue)JSONResponse["filledAmount"]).ToString(Converter.GetDefaultCultureInfo()));
                UnfilledAmountReceived = Converter.ConvertToDecimal(((JValue)JSONResponse["unfilledAmount"]).ToString(Converter.GetDefaultCultureInfo()));
                // Read through a string cast, which is null for an absent key, so the empty check
                // handles both absent and empty values.
                string strPendingAmount = (string)JSONResponse["pendingAmount"];
                if (!string.IsNullOrEmpty(strPendingAmount))  // Pulse doesn't send this.
                {
                    PendingAmount = Converter.ConvertToDecimal(strPendingAmount);
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing fillRate/filledAmount/unfilledAmount/pendingAmount at Order.Update. " + ex.Message);
            }
            #endregion
            try
            {
                // Boolean.Parse is case-insensitive. An absent key or non-boolean text is
                // recorded, and TriggerReached keeps its previous value.
                TriggerReached = Boolean.Parse((JSONResponse["triggerReached"]).ToString());
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing triggerReached at Order.Update. " + ex.Message);
            }

            try
            {
                // Assigning the state here runs HandleOrderStateUpdated during parsing. Values
                // parsed earlier, such as IsOmsOrder and FilledAmountReceived, are already in
                // place, but ExecutionStrategyType still holds its previous value.
                OrderState = (OrderStates)Enum.Parse(typeof(OrderStates), (JSONResponse["orderStatus"]).ToString(), true);
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing orderStatus at Order.Update. " + ex.Message);
            }

            #region Order Execution State
            try
            {
                JValue jTokenVal = JSONResponse["executionState"] as JValue;

                // Both an absent key and an explicit JSON null leave the execution state
                // unchanged, so only a real value is parsed.
                if (jTokenVal != null && jTokenVal.Value != null)
                {
                    OrderExecutionState = (OrderExecutionStates)Enum.Parse(typeof(OrderExecutionStates), jTokenVal.ToString(), true);
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing orderExecutionState at Order.Update. " + ex.Message);
            }
            #endregion
            try
            {
                // Expects year-month-day text; any other shape is recorded as a tradeDate error.
                TradeDate = Converter.ConvertToDateTime((JSONResponse["tradeDate"]).ToString(), "yyyy-MM-dd");
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing tradeDate at Order.Update. " + ex.Message);
            }
            try
            {
                ValueDate = (JSONResponse["valueDate"]).ToString();
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing valueDate at Order.Update. " + ex.Message);
            }
            try
            {
                FixingDate = (JSONResponse["fixingDate"]).ToString();
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing fixingDate at Order.Update. " + ex.Message);
            }

            #region Timestamps
            try
            {
                // Both timestamps are integer millisecond counts turned into UTC DateTime values
                // by the converter. Text that is not an integer fails long.Parse, and the error is
                // recorded.
                TimeSubmitted = Converter.ConvertJavaTimeToUTC(long.Parse((JSONResponse["orderSubmissionTimeInMillis"]).ToString()));
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing orderSubmissionTimeInMillis at Order.Update. " + ex.Message);
            }
            try
            {
                LastModifiedTime = Converter.ConvertJavaTimeToUTC(long.Parse((JSONResponse["orderTimeInMillis"]).ToString()));
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing orderTimeInMillis at Order.Update. " + ex.Message);
            }
            try
            {
                // The text is trimmed and parsed with a fixed format including milliseconds. A
                // MinValue result counts as absent, and the ticks are rewrapped as UTC without
                // shifting the clock time.
                string strStartTime = ((JSONResponse["executionStartTime"])).ToString();
                if (!string.IsNullOrEmpty(strStartTime))
                {
                    DateTime dtStartTime = Converter.ConvertToDateTime(strStartTime.Trim(), "yyyyMMdd-HH:mm:ss.fff");
                    if (dtStartTime != DateTime.MinValue)
                    {
                        StartTime = new DateTime(dtStartTime.Ticks, DateTimeKind.Utc);
                    }
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing startTime at Order.Update. " + ex.Message);
            }
            try
            {
                // Same handling as the start time. The end time later takes precedence over
                // ExpiryTime when DisplayExpiryTime is formatted.
                string strEndTime = ((JSONResponse["executionEndTime"])).ToString();
                if (!string.IsNullOrEmpty(strEndTime))
                {
                    DateTime dtEndTime = Converter.ConvertToDateTime(strEndTime.Trim(), "yyyyMMdd-HH:mm:ss.fff");
                    if (dtEndTime != DateTime.MinValue)
                    {
                        EndTime = new DateTime(dtEndTime.Ticks, DateTimeKind.Utc);
                    }
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing endTime at Order.Update. " + ex.Message);
            }
            #endregion

            try
            {
                TradeClassification = (JSONResponse["tradeClassification"]).ToString();
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing tradeClassification at Order.Update. " + ex.Message);
            }

            #region Unsolicited cancellation
            try
            {
                // The cancelBySystem key feeds UnsolicitedCancellation. Unlike the dictionary
                // path, this does not change OrderState.
                UnsolicitedCancellation = Boolean.Parse((JSONResponse["cancelBySystem"]).ToString());
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing unsolicitedCancellation at Order.Update. " + ex.Message);
            }
            try
            {
                CancelledBy = (JSONResponse["cancelledBy"]).ToString();
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing cancelledBy at Order.Update. " + ex.Message);
            }
            #endregion
            try
            {
                //add original rate and amount for TWAP/PEG orders
                JValue jTokenOrigOrderRate = JSONResponse.GetValue("origOrderRate") as JValue;
                // Each original value is read only when its token exists and is not a JSON null. A
                // JSON null leaves the previous value and records nothing.
                if (jTokenOrigOrderRate != null && jTokenOrigOrderRate.Value != null)
                {
                    OriginalPrice = Converter.ConvertToDecimal(((JValue)JSONResponse["origOrderRate"]).ToString(Converter.GetDefaultCultureInfo()));
                }


                JValue jTokenOrigOrderAmount = JSONResponse.GetValue("origOrderAmount") as JValue;
                if (jTokenOrigOrderAmount != null && jTokenOrigOrderAmount.Value != null)
                {
                    OriginalAmount = Converter.ConvertToDecimal(((JValue)JSONResponse["origOrderAmount"]).ToString(Converter.GetDefaultCultureInfo()));
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing originalPrice/originalAmount at Order.Update. " + ex.Message);
            }
            try
            {
                if (JSONResponse.GetValue("eventSeqId") != null)
                {
                    // Version is set only when eventSeqId is present. Text that is not an integer
                    // is recorded as a version error.
                    Version = int.Parse((JSONResponse["eventSeqId"]).ToString());
                }

            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing version at OrderData.Update. " + ex.Message);
            }
            #region ContingencyParameters
            try
            {
                if (JSONResponse.GetValue("contingencyParameters") != null)
                {
                    // The list is replaced as soon as the key exists. If an entry throws partway
                    // through, the field keeps the partly filled new list, not the previous one.
                    contingencyParamsCollection = new List<ContingencyParams>();
                    JArray ContingencyParams = (JArray)JSONResponse["contingencyParameters"];
                    for (int count = 0; count < ContingencyParams.Count; count++)
                    {
                        ContingencyParams ContingencyParamObj = new ContingencyParams();
                        JObject ContingencyParamJson = ContingencyParams[count] as JObject;

                        // Contingency type                     
                        int ContingencyParamType = int.Parse((ContingencyParamJson["type"]).ToString());
                        ContingencyParamObj.ContingencyType = (OrderContingencyTypes)ContingencyParamType;

                        //Group Id
                        Object groupId = ContingencyParamJson["groupId"];
                        if (groupId != null)
                        {
                            ContingencyParamObj.GroupId = groupId.ToString();
                        }

                        //Linked order Ids

                        List<string> linkedIdList = new List<string>();
                        // A missing or non-array linkedOrderIds leaves LinkedOrderIds as whatever
                        // a new ContingencyParams holds, unlike the dictionary path, which always
                        // sets a list.
                        JArray jTokenLinkedOrderIds = ContingencyParamJson["linkedOrderIds"] as JArray;
                        if (jTokenLinkedOrderIds != null)
                        {
                            for (int linkCounter = 0; linkCounter < jTokenLinkedOrderIds.Count; linkCounter++)
                            {
                                linkedIdList.Add((jTokenLinkedOrderIds[linkCounter]).ToString());
                            }

                            ContingencyParamObj.LinkedOrderIds = linkedIdList;
                        }

                        // The following lists the contingency parameters for OTO order
                        // type = 3, groupId = "W_20131229120955229|DIS1230-110955229-3218", linkedOrderIds":["W_20131229120955229|DIS1230-110955229-3218",
                        // "W_20131229120955229|DIS1230-111245147-3218","W_20131229120955229|DIS1230-111456549-6622"]

                        // Add OTO orders to the beginning of the list so that OTO order details can be referenced in the order commands
                        if (ContingencyParamObj.ContingencyType == OrderContingencyTypes.OTO)
                        {
                            // Each OTO entry goes to the front. For example, entries OCO G1 then
                            // OTO G2 give the list [OTO G2, OCO G1]; with two OTO entries, the
                            // later one ends up first.
                            contingencyParamsCollection.Insert(0, ContingencyParamObj);
                        }
                        else
                        {
                            contingencyParamsCollection.Add(ContingencyParamObj);
                        }

                        // Update OUO and OTO Group IDs if order is in OUO/OCO contingency

                        if (ContingencyParamObj.ContingencyType == OrderContingencyTypes.OUO_PROPORTIONAL
                            || ContingencyParamObj.ContingencyType == OrderContingencyTypes.OCO
                            || ContingencyParamObj.ContingencyType == OrderContingencyTypes.OUO_ABSOLUTE)
                        {
                            // When several entries qualify, the last one read decides the group
                            // id. The OTO branch below works the same way for OTOGroupId.
                            OUOGroupId = ContingencyParamObj.GroupId;
                        }
                        else if (ContingencyParamObj.ContingencyType == OrderContingencyTypes.OTO)
                        {
                            OTOGroupId = ContingencyParamObj.GroupId;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing contingencyParamsCollection at Order.Update. " + ex.Message);
            }
            #endregion
            #region Order MetaData
            try
            {
                if (JSONResponse.GetValue("orderMetaData") != null)
                {
                    // Stores the token's text form. UpdateExecutionStrategyType and the
                    // FixingRiskNet formatting then look up COT and FixingName entries in it.
                    MetaData = (JSONResponse["orderMetaData"]).ToString();
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing orderMetaData at Order.Update. " + ex.Message);
            }
            #endregion
            try
            {
                if (JSONResponse.GetValue("tradeIds") != null)
                {
                    JArray tradeIdArray = JSONResponse["tradeIds"] as JArray;
                    if (tradeIdArray != null)
                    {
                        for (int count = 0; count < tradeIdArray.Count; count++)
                        {
                            // Ids are appended to the existing list. Failures in this block and
                            // the blocks below are swallowed without a note in Exceptions.
                            verifiedTradeIds.Add((tradeIdArray[count]).ToString());
                        }
                    }
                }
            }
            catch { } // Malformed response should not stop processing our Orders.
            try
            {
                if (JSONResponse.GetValue("executionStrategyName") != null)
                {
                    ExecutionStrategyName = (JSONResponse["executionStrategyName"]).ToString();
                }
            }
            catch { }
            try
            {
                if (JSONResponse.GetValue("strategyType") != null)
                {
                    StrategyType = (JSONResponse["strategyType"]).ToString();
                }
            }
            catch { }
            try
            {
                if (JSONResponse.GetValue("orderNotes") != null)
                {
                    OrderNotes = (JSONResponse["orderNotes"]).ToString();
                }
            }
            catch { }

            // Pulse doesn't use either of the following 2 fields:
            // "fillDate"
            // "note"

            try // Blob sends either acceptedTrade (single, object) or trades (multiple, array).
            {
                // One accepted trade and a trades array are alternatives. The array is read only
                // when acceptedTrade is missing or a JSON null.
                if (JSONResponse.GetValue("acceptedTrade") != null && JSONResponse.GetValue("acceptedTrade").Type != JTokenType.Null)
                {
                    // A present, non-null acceptedTrade means the trades array is ignored even if
                    // it is also present.
                    JObject acceptedTradeJson = JSONResponse["acceptedTrade"] as JObject;
                    Trade acceptedTradeObj = new Trade(acceptedTradeJson);
                    if (acceptedTradeObj != null)
                    {
                        tradeNotificationUpdates.Add(acceptedTradeObj);
                    }
                }
                else if (JSONResponse.GetValue("trades") != null)
                {
                    JArray tradesArray = JSONResponse["trades"] as JArray;
                    if (tradesArray != null)
                    {
                        // Each element is cast with as JObject, so a non-object element reaches
                        // the Trade constructor as null.
                        for (int count = 0; count < tradesArray.Count; count++)
                        {
                            Trade tradeObj = new Trade(tradesArray[count] as JObject);
                            if (tradeObj != null)
                            {
                                tradeNotificationUpdates.Add(tradeObj);
                            }
                        }
                    }
                }
            }
            catch { }
            try
            {
                if (JSONResponse.GetValue("tradeChannel") != null)
                {
                    TradeChannel = (JSONResponse["tradeChannel"]).ToString();
                }
            }
            catch { }

            try
            {
                if (JSONResponse.GetValue("aggregatedFills") != null)
                {
                    // Parsed last. The FilledAmountReceived setter, which ran earlier in this
                    // method, checked the aggregated flag before this value arrived.
                    this.AggregatedFills = Boolean.Parse((JSONResponse["aggregatedFills"]).ToString());
                }
            }
            catch { }
        }

        /// <summary>
        /// Update the order data using a Dictionary, which is Blob's organization.
        /// </summary>
        /// <param name="OrderMessage">Dictionary containing the raw order details in 'Blob' format.</param>
        private void Update(Dictionary<string, string> OrderMessage)
        {
            // Properties available on both Blob and Pulse.
            if (OrderMessage.ContainsKey("externalRequestId"))
            {
                // Most keys are checked with ContainsKey and skipped when absent, so a partial
                // message updates only what it carries. This overload does not reset Exceptions
                // and appends to the existing notes.
                ClientOrderId = OrderMessage["externalRequestId"];
            }

            if (OrderMessage.ContainsKey("orderId"))
            {
                OrderId = OrderMessage["orderId"];
            }

            if (OrderMessage.ContainsKey("tradeId"))
            {
                TransactionId = OrderMessage["tradeId"];
            }

            // Unlike the surrounding keys, instrument is read without a presence check, so a
            // message without it throws KeyNotFoundException.
            CcyPair = OrderMessage["instrument"];
            if (OrderMessage.ContainsKey("dealtCurrency"))
            {
                DealtCcy = OrderMessage["dealtCurrency"];
            }
            #region IsOMSOrder
            if (OrderMessage.ContainsKey("omsOrder"))
            {
                // Parsed outside any try. Non-boolean text throws FormatException out of Update,
                // as the isMaker parse below does.
                IsOmsOrder = Boolean.Parse((OrderMessage["omsOrder"]).ToString());
            }
            #endregion
            #region Maker
            if (OrderMessage.ContainsKey("isMaker"))
            {
                // Written to the field directly; the property setter would behave the same because
                // it records nothing.
                isMaker = Boolean.Parse((OrderMessage["isMaker"]).ToString());
            }
            #endregion
            try
            {
                if (OrderMessage.ContainsKey("orderType"))
                {
                    string String = OrderMessage["orderType"];
                    // Two exact-case message strings are remapped before the general parse: "STOP
                    // LIMIT" becomes Stop and "REAL STOP LIMIT" becomes StopLimit. Any other text
                    // is parsed case-insensitively.
                    if (String == "STOP LIMIT")
                    {
                        OrderType = OrderTypes.Stop;
                    }
                    else if (String == "REAL STOP LIMIT")
                    {
                        OrderType = OrderTypes.StopLimit;
                    }
                    else
                    {
                        OrderType = (OrderTypes)Enum.Parse(typeof(OrderTypes), OrderMessage["orderType"], true);
                    }
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing orderType at Order.Update. " + ex.Message);
            }
            try
            {
                if (OrderMessage.ContainsKey("price"))
                {
                    Price = Converter.ConvertToDecimal(OrderMessage["price"]);
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing limitRate at Order.Update. " + ex.Message);
            }

            #region OrderType Specific
            // The dictionary keys differ from the JSON ones: TriggerRate feeds the stop prices and
            // MarketRange feeds the range. An absent key leaves the previous values and
            // MarketRangeReceived unchanged.
            switch (OrderType)
            {
                case OrderTypes.StopLimit:
                    try
                    {
                        if (OrderMessage.ContainsKey("TriggerRate"))
                        {
                            StopPrice = Converter.ConvertToDecimal(OrderMessage["TriggerRate"]);
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add("Exception while parsing stopPrice at Order.Update. " + ex.Message);
                    }
                    break;
                case OrderTypes.Stop:
                    try
                    {
                        if (OrderMessage.ContainsKey("TriggerRate"))
                        {
                            Price = StopPrice = Converter.ConvertToDecimal(OrderMessage["TriggerRate"]);
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add("Exception while parsing stopPrice at Order.Update_1. " + ex.Message);
                    }
                    break;
                case OrderTypes.Market:
                    try
                    {
                        if (OrderMessage.ContainsKey("MarketRange"))
                        {
                            MarketRange = Converter.ConvertToDecimal(OrderMessage["MarketRange"]);
                            MarketRangeReceived = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        MarketRangeReceived = false;
                        exceptions.Add("Exception while parsing range at Order.Update. " + ex.Message);
                    }
                    break;
            }
            #endregion
            try
            {
                if (OrderMessage.ContainsKey("DisplayLimit"))
                {
                    MaxDisplaySize = Converter.ConvertToDecimal(OrderMessage["DisplayLimit"]);
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing maxShow at Order.Update. " + ex.Message);
            }

            #region Execution Strategy Flags
            try
            {
                // Strategy flags are not read from the message at all. Limit orders always get
                // [PegToVWAP] and every other type gets an empty list, and the field is replaced
                // each time.
                List<OrderExecutionStrategies> ExecutionStrategiesList = new List<OrderExecutionStrategies>();

                // Don't show pegtovwap for TWAPS OR PEG
                if ((OrderType == OrderTypes.Limit))
                {
                    ExecutionStrategiesList.Add(OrderExecutionStrategies.PegToVWAP);
                }
                executionStrategies = ExecutionStrategiesList;
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing execFlags at Order.Update. " + ex.Message);
            }
            #endregion

            try // Parse BuySell.
            {
                // The side defaults to SELL and becomes BUY only for the exact text "BID". For
                // example, "bid", "OFFER" or an absent key all give SELL.
                BuySell = OrderSides.SELL;
                if (true == OrderMessage.ContainsKey("side"))
                {
                    string SideValue = OrderMessage["side"];
                    if (SideValue == "BID")
                    {
                        BuySell = OrderSides.BUY;
                    }
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing buySell at Order.Update. " + ex.Message);
            }
            try
            {
                if (OrderMessage.ContainsKey("dealtAmount"))
                {
                    OrderAmount = Converter.ConvertToDecimal(OrderMessage["dealtAmount"]);
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing amount at Order.Update. " + ex.Message);
            }
            try
            {
                if (OrderMessage.ContainsKey("timeInForce"))
                {
                    string strOrderExpiryTypes = OrderMessage["timeInForce"];

                    // After upper-casing, "DAY" maps to DO. Any other text goes through a
                    // case-insensitive enum parse, and failures are recorded as expiryTime errors.
                    if (Converter.ConvertToUpper(strOrderExpiryTypes) == "DAY")
                    {
                        TimeInForce = OrderExpiryTypes.DO;
                    }
                    else
                        TimeInForce = (OrderExpiryTypes)Enum.Parse(typeof(OrderExpiryTypes), (OrderMessage["timeInForce"]), true);
                }
                // This check runs even when timeInForce is absent, using the TimeInForce left from
                // earlier, so an order already GTD picks up a new expiryTime.
                if (TimeInForce == OrderExpiryTypes.GTD)
                {
                    if (OrderMessage.ContainsKey("expiryTime"))
                    {
                        ExpiryTime = Converter.ConvertToDecimal(OrderMessage["expiryTime"]);
                    }
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing expiryTime at Order.Update. " + ex.Message);
            }
            if (OrderMessage.ContainsKey("customerOrg"))
            {
                CustomerOrg = OrderMessage["customerOrg"];
            }

            if (OrderMessage.ContainsKey("customerAccount"))
            {
                CustomerAccount = OrderMessage["customerAccount"];
            }

            if (OrderMessage.ContainsKey("customerId"))
            {
                CustomerId = OrderMessage["customerId"];
            }
            #region FillPrice/FilledAmount/UnfilledAmount/PendingAmount
            try
            {
                // Each amount key is optional, and empty values are skipped. They share one try,
                // so a bad fillPrice stops cumQty, leavesQty and pendingAmount from being read.
                if (OrderMessage.ContainsKey("fillPrice"))
                {
                    string strFillPrice = OrderMessage["fillPrice"];
                    if (!string.IsNullOrEmpty(strFillPrice)) // Pulse doesn't send this.
                    {
                        FillPrice = Converter.ConvertToDecimal(strFillPrice);
                    }
                }

                if (OrderMessage.ContainsKey("cumQty"))
                {
                    string strFilledAmountReceived = OrderMessage["cumQty"];
                    if (!string.IsNullOrEmpty(strFilledAmountReceived)) // Pulse doesn't send this.
                    {
                        FilledAmountReceived = Converter.ConvertToDecimal(strFilledAmountReceived);
                    }
                }

                if (OrderMessage.ContainsKey("leavesQty"))
                {
                    string strUnfilledAmountReceived = OrderMessage["leavesQty"];
                    if (!string.IsNullOrEmpty(strUnfilledAmountReceived)) // Pulse doesn't send this.
                    {
                        UnfilledAmountReceived = Converter.ConvertToDecimal(strUnfilledAmountReceived);
                    }
                }

                if (OrderMessage.ContainsKey("pendingAmount"))
                {
                    string strPendingAmount = OrderMessage["pendingAmount"];
                    if (!string.IsNullOrEmpty(strPendingAmount))  // Pulse doesn't send this.
                    {
                        PendingAmount = Converter.ConvertToDecimal(strPendingAmount);
                    }
                }

            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing fillRate/filledAmount/unfilledAmount/pendingAmount at Order.Update. " + ex.Message);
            }
            #endregion
            #region Order State
            try
            {
                if (OrderMessage.ContainsKey("msgType"))
                {
                    string strOrderMessageType = OrderMessage["msgType"];
                    // Each recognised message type sets its state through the setter, which
                    // recomputes the gates. An unrecognised type leaves the state unchanged
                    // without a note.
                    switch (strOrderMessageType)
                    {
                        case "ORDER_SUBMITTED":
                            OrderState = OrderStates.Pending;
                            break;

                        case "ORDER_CANCELLED":
                            OrderState = OrderStates.Cancelled;
                            break;

                        case "ORDER_AMENDED":
                            OrderState = OrderStates.Amended;
                            break;

                        case "ORDER_SUSPENDED":
                            OrderState = OrderStates.Suspended;
                            break;

                        case "ORDER_RESUMED":
                            OrderState = OrderStates.Resumed;
                            break;

                        case "ORDER_FILLED":
                            OrderState = OrderStates.Filled;
                            break;

                        case "ORDER_EXPIRED":
                            OrderState = OrderStates.Expired;
                            break;
                    }
                }
            }
            catch (Exception ex) // Blob sends this same tag in some kind of classification format. 
            {
                exceptions.Add("Exception while parsing orderStatus at Order.Update. " + ex.Message);
            }
            #endregion
            #region Order Execution State
            try
            {
                if (OrderMessage.ContainsKey("executionState"))
                {
                    string ExecutionState = OrderMessage["executionState"];
                    if (!string.IsNullOrEmpty(ExecutionState))
                    {
                        // The execution state is parsed case-insensitively only for non-empty
                        // text, and an unknown name is recorded.
                        OrderExecutionState = (OrderExecutionStates)Enum.Parse(typeof(OrderExecutionStates), ExecutionState, true);
                    }
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing orderExecutionState at Order.Update. " + ex.Message);
            }
            #endregion
            if (OrderMessage.ContainsKey("tradeDate"))
            {
                // Parsed outside any try, using the same year-month-day format as the JSON path.
                TradeDate = Converter.ConvertToDateTime(OrderMessage["tradeDate"], "yyyy-MM-dd");
            }

            if (OrderMessage.ContainsKey("valueDate"))
            {
                ValueDate = OrderMessage["valueDate"];
            }

            if (OrderMessage.ContainsKey("fixingDate"))
            {
                FixingDate = OrderMessage["fixingDate"];
            }
            #region Timestamps
            try
            {
                if (OrderMessage.ContainsKey("sendingTime"))
                {
                    // The format ends with a literal GMT suffix, with M escaped so it is not read
                    // as a month, and uses a colon before the milliseconds. The result is
                    // rewrapped as UTC.
                    TimeSubmitted = new DateTime(Converter.ConvertToDateTime(OrderMessage["sendingTime"], "yyyy-MM-dd HH:mm:ss:fff G\\MT").Ticks, DateTimeKind.Utc);
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing orderSubmissionTimeInMillis at Order.Update. " + ex.Message);
            }
            try
            {
                if (OrderMessage.ContainsKey("lastModified"))
                {
                    LastModifiedTime = new DateTime(Converter.ConvertToDateTime(OrderMessage["lastModified"], "yyyy-MM-dd HH:mm:ss:fff G\\MT").Ticks, DateTimeKind.Utc);
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing orderTimeInMillis at Order.Update. " + ex.Message);
            }
            try
            {
                if (OrderMessage.ContainsKey("TWAPSTABS"))
                {
                    string strStartTime = OrderMessage["TWAPSTABS"];
                    if (!string.IsNullOrEmpty(strStartTime))
                    {
                        DateTime dtStartTime = Converter.ConvertToDateTime(strStartTime.Trim(), "yyyyMMdd-HH:mm:ss");
                        if (dtStartTime != DateTime.MinValue)
                        {
                            // Trimmed and parsed without milliseconds. A start at or before
                            // TimeSubmitted is discarded back to MinValue, which is why
                            // sendingTime is parsed first.
                            StartTime = new DateTime(dtStartTime.Ticks, DateTimeKind.Utc);

                            // If sendingTime was absent, TimeSubmitted is still MinValue, so any
                            // parsed start time is kept.
                            if (StartTime <= TimeSubmitted)
                            {
                                StartTime = DateTime.MinValue;
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing startTime at Order.Update. " + ex.Message);
            }
            try
            {
                if (OrderMessage.ContainsKey("TWAPETABS"))
                {
                    string strEndTime = OrderMessage["TWAPETABS"];
                    if (!string.IsNullOrEmpty(strEndTime))
                    {
                        DateTime dtEndTime = Converter.ConvertToDateTime(strEndTime.Trim(), "yyyyMMdd-HH:mm:ss");
                        // An end time equal to MinValue or to the converter's JavaBaseTime counts
                        // as absent and leaves EndTime unchanged.
                        if (dtEndTime != DateTime.MinValue && dtEndTime != Converter.JavaBaseTime)
                        {
                            EndTime = new DateTime(dtEndTime.Ticks, DateTimeKind.Utc);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing endTime at Order.Update. " + ex.Message);
            }
            #endregion
            #region Unsolicited cancellation
            try
            {
                if (OrderMessage.ContainsKey("CancelledBy"))
                {
                    CancelledBy = OrderMessage["CancelledBy"];
                    // Cancellation by the scheduler is recorded as an expiry. This overrides any
                    // state set from msgType above; for example, ORDER_CANCELLED with CancelledBy
                    // "SCHEDULER" ends as Expired with UnsolicitedCancellation true.
                    if (CancelledBy == "SCHEDULER")
                    {
                        OrderState = OrderStates.Expired;
                        UnsolicitedCancellation = true;
                    }
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing cancelledBy at Order.Update. " + ex.Message);
            }
            #endregion
            try
            {
                if (OrderMessage.ContainsKey("OrigOrderRate"))
                {
                    string strOriginalPrice = OrderMessage["OrigOrderRate"];
                    if (!string.IsNullOrEmpty(strOriginalPrice))
                    {
                        // Empty text is skipped for both original values, and they share one try,
                        // so a bad rate leaves the amount unread.
                        OriginalPrice = Converter.ConvertToDecimal(strOriginalPrice);
                    }
                }

                if (OrderMessage.ContainsKey("OrigOrderAmount"))
                {
                    string strOriginalAmount = OrderMessage["OrigOrderAmount"];
                    if (!string.IsNullOrEmpty(strOriginalAmount))
                    {
                        OriginalAmount = Converter.ConvertToDecimal(strOriginalAmount);
                    }
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing originalPrice/originalAmount at Order.Update. " + ex.Message);
            }

            try
            {
                if (OrderMessage.ContainsKey("EventSeqId"))
                {
                    // int.Parse throws on non-integer text, and the error is recorded as a version
                    // note.
                    Version = int.Parse(OrderMessage["EventSeqId"]);
                }

            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing version at OrderData.Update. " + ex.Message);
            }

            #region ContingencyParameters
            try
            {
                if (OrderMessage.ContainsKey("cParams"))
                {
                    string strcParams = OrderMessage["cParams"];
                    if (!string.IsNullOrEmpty(strcParams))
                    {
                        contingencyParamsCollection = new List<ContingencyParams>();

                        // First split the cParams into arrays of cParams arrays
                        string[] seperator = new string[] { "@@@" };
                        // The cParams text holds entries split on "@@@", and each entry is
                        // comma-separated: type number, group id, then linked ids. For example,
                        // "1,G1,A,B@@@2,G2" gives two entries, with linked ids [A,B] and [].
                        string[] cParamsArray = strcParams.Split(seperator, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string cParamString in cParamsArray)
                        {
                            if (!string.IsNullOrEmpty(cParamString))
                            {
                                string[] contingencyParamArray = cParamString.Split(',');
                                ContingencyParams contingencyParamObj = new ContingencyParams();
                                // Here the linked id list is always created, so entries without
                                // ids carry an empty list instead of the constructor's default.
                                contingencyParamObj.LinkedOrderIds = new List<string>();

                                for (int count = 0; count < contingencyParamArray.Length; count++)
                                {
                                    string strParameter = contingencyParamArray[count];
                                    //Contingency Type
                                    if (count == 0)
                                    {
                                        // The first item is converted to an integer and cast to
                                        // the enum without validation, so unknown numbers become
                                        // undefined contingency types.
                                        int ContingencyParamType = Converter.ConvertToInt32(strParameter);
                                        contingencyParamObj.ContingencyType = (OrderContingencyTypes)ContingencyParamType;
                                    }
                                    // GroupId
                                    else if (count == 1)
                                    {
                                        contingencyParamObj.GroupId = strParameter;
                                    }
                                    //Linked Order Ids
                                    else
                                    {
                                        contingencyParamObj.LinkedOrderIds.Add(strParameter);
                                    }
                                }

                                // The following lists the contingency parameters for OTO order
                                // type = 3, groupId = "W_20131229120955229|DIS1230-110955229-3218", linkedOrderIds":["W_20131229120955229|DIS1230-110955229-3218",
                                // "W_20131229120955229|DIS1230-111245147-3218","W_20131229120955229|DIS1230-111456549-6622"]

                                // Add OTO orders to the beginning of the list so that OTO order details can be referenced in the order commands
                                if (contingencyParamObj.ContingencyType == OrderContingencyTypes.OTO)
                                {
                                    // As in the JSON path, OTO entries go to the front, and the
                                    // latest OTO entry also supplies OTOGroupId.
                                    contingencyParamsCollection.Insert(0, contingencyParamObj);
                                    OTOGroupId = contingencyParamObj.GroupId;
                                }
                                else
                                {
                                    contingencyParamsCollection.Add(contingencyParamObj);

                                    // Update OUO and OTO Group IDs if order is in OUO/OCO contingency

                                    if (contingencyParamObj.ContingencyType == OrderContingencyTypes.OUO_PROPORTIONAL
                                        || contingencyParamObj.ContingencyType == OrderContingencyTypes.OUO_ABSOLUTE
                                        || contingencyParamObj.ContingencyType == OrderContingencyTypes.OCO)
                                    {
                                        // The last OUO or OCO entry in the text supplies
                                        // OUOGroupId. Earlier group ids of those kinds are
                                        // overwritten.
                                        OUOGroupId = contingencyParamObj.GroupId;
                                    }
                                }
                            }
                        }
                    }
                }

                // These four optional keys share the contingency try, so a cParams failure also
                // leaves metadata, strategy name, notes and trade channel unread.
                if (OrderMessage.ContainsKey("orderMetaData"))
                {
                    MetaData = OrderMessage["orderMetaData"];
                }

                if (OrderMessage.ContainsKey("TWAPSTN"))
                {
                    ExecutionStrategyName = OrderMessage["TWAPSTN"];
                }

                if (OrderMessage.ContainsKey("orderNotes"))
                {
                    OrderNotes = OrderMessage["orderNotes"];
                }

                if (OrderMessage.ContainsKey("tradeChannel"))
                {
                    TradeChannel = OrderMessage["tradeChannel"];
                }
            }
            catch (Exception ex)
            {
                exceptions.Add("Exception while parsing contingencyParamsCollection at Order.Update. " + ex.Message);
            }
            #endregion
        }

        private void UpdateOrderDisplayState()
        {
            // The execution-state display takes precedence only for STOPPED orders that are not
            // Suspended. Every other combination shows the order-state name, looked up with the
            // OMS flag.
            string displayState = string.Empty;
            if (this.orderExecutionState == OrderExecutionStates.STOPPED && this.orderState != OrderStates.Suspended)
            {
                displayState = OrderExecutionStatesDisplayNameMap.GetDisplayValue(this.orderExecutionState);
            }
            else
            {
                displayState = OrderStatesDisplayNameMap.GetDisplayValue(this.orderState, this.isOmsOrder);
            }
            this.DisplayOrderState = displayState;
        }

        /// <summary>
        /// Whichever component has reference to the order (or - really - whichever routines house the 
        /// processes required), must call UpdateAllowCancel, UpdateSuspendResumeDisplayText, and UpdateAllowAmend when 
        /// updating the order
        /// </summary>
        private void UpdateAllowCancel()
        {
            // Cancel is blocked while cancelling and in every final state, including the pre-rate
            // ones. Every other state, including Suspended, allows it.
            if (this.orderState == OrderStates.Cancelling ||
                this.orderState == OrderStates.Cancelled ||
                this.orderState == OrderStates.Expired ||
                this.orderState == OrderStates.Filled ||
                this.orderState == OrderStates.PreRateCancelled ||
                this.orderState == OrderStates.PreRateExpired ||
                this.orderState == OrderStates.PreRateFilled)
            {
                this.AllowCancel = false;
            }
            else
            {
                this.AllowCancel = true;
            }
        }

        /// <summary>
        /// Whichever component has reference to the order (or - really - whichever routines house the 
        /// processes required), must call UpdateAllowFillAtMarket and UpdateAllowFillAtMarket when 
        /// updating the order
        /// </summary>
        private void UpdateAllowFillAtMarket()
        {
            // Fill-at-market is blocked by cancelling, cancelled, filled and two pre-rate final
            // states, and also by an earlier request, rapid-hit protection, OMS orders and Loop
            // strategies.
            if (this.orderState == OrderStates.Cancelling ||
                this.orderState == OrderStates.Cancelled ||
                this.orderState == OrderStates.Filled ||
                this.FillAtMktRequested ||
                this.orderState == OrderStates.PreRateCancelled ||
                this.orderState == OrderStates.PreRateFilled ||
                this.rapidHitProtectionEnabled || this.isOmsOrder ||
                this.ExecutionStrategyType == OrderTypes.Loop)
            {
                this.AllowFillAtMarket = false;
            }
            else
            {
                this.AllowFillAtMarket = true;
            }
        }


        private void UpdateAllowSuspendResume()
        {
            // IsClosed is read here, so HandleOrderStateUpdated runs UpdateIsClosed first. A
            // pending suspend or resume, FixingRiskNet strategies and OMS orders also block the
            // action.
            if (this.IsClosed || this.orderState == OrderStates.Cancelling || this.suspendResumeIsInProgress ||
                this.ExecutionStrategyType == OrderTypes.FixingRiskNet || this.isOmsOrder)
            {
                this.AllowSuspendResume = false;
            }
            else
            {
                this.AllowSuspendResume = true;
            }
        }


        /// <summary>
        /// Set the display execution strategy.
        /// </summary>
        private void UpdateDisplayOrderExecutionStrategy()
        {
            // Later checks override earlier ones. For example, a Limit order with PegToVWAP whose
            // strategy type is TWAP and whose StrategyType is "DARK_SWITCH" ends with the
            // TWAP-plus text, not the PegToVWAP name.
            string strSubscriptionId = string.Empty;

            if (OrderType == OrderTypes.Market)
            {
                strSubscriptionId = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_EXECUTION_STGY_MKT");
            }
            else if (OrderType == OrderTypes.Limit && this.executionStrategies != null && this.executionStrategies.Contains(OrderExecutionStrategies.PegToVWAP))
            {
                strSubscriptionId = OrderExecutionStrategiesDisplayNameMap.GetDisplayValue(OrderExecutionStrategies.PegToVWAP);
            }

            if (this.ExecutionStrategyType == OrderTypes.PEG)
            {
                strSubscriptionId = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_EXECUTION_STGY_PEG");
            }

            if (this.ExecutionStrategyType == OrderTypes.TWAP)
            {
                strSubscriptionId = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_EXECUTION_STGY_TWAP");
                if (!string.IsNullOrEmpty(this.StrategyType) && this.StrategyType == "DARK_SWITCH")
                {
                    strSubscriptionId = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_EXECUTION_STGY_TWAPPLUS");
                }
            }

            if (this.ExecutionStrategyType == OrderTypes.LitSwitch)
            {
                strSubscriptionId = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_EXECUTION_STGY_LIT_SWITCH");
            }

            if (this.ExecutionStrategyType == OrderTypes.DarkSwitch)
            {
                strSubscriptionId = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_EXECUTION_STGY_DARK_SWITCH");
            }

            // If nothing matched, the text is an empty string, not null.
            DisplayOrderExecutionStrategy = strSubscriptionId;
        }

        /// <summary>
        /// Update the execution strategy type using metadata.
        /// </summary>
        protected void UpdateExecutionStrategyType()
        {
            // Looks up the COT entry in MetaData. With no entry, ExecutionStrategyType is left as
            // it is, which the constructors have just set to OrderType.
            string strCot = OrderMetadataProcessor.GetMetaDataValue("COT", this.MetaData);

            if (!string.IsNullOrEmpty(strCot))
            {
                try
                {
                    // The parse is case-insensitive. Text that is not an OrderTypes name falls
                    // back to the plain order type instead of throwing.
                    this.ExecutionStrategyType = (OrderTypes)Enum.Parse(this.OrderType.GetType(), strCot, true);
                }
                catch (Exception)
                {
                    this.ExecutionStrategyType = this.OrderType;
                }
            }
        }

        /// <summary>
        /// Set the display order type.
        /// </summary>
        protected void UpdateDisplayOrderType()
        {
            // Types without a branch below, such as a type added to the enum later, show the
            // converter's string form of OrderType, not of the strategy type.
            string orderTypeDisplayValue = Converter.ConvertToString(this.OrderType);

            if (this.ExecutionStrategyType == OrderTypes.Limit)
            {
                orderTypeDisplayValue = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_ORDER_TYPE_LIMIT");
            }
            else if (this.ExecutionStrategyType == OrderTypes.Stop)
            {
                orderTypeDisplayValue = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_ORDER_TYPE_STOP");
            }
            else if (this.ExecutionStrategyType == OrderTypes.StopLimit)
            {
                orderTypeDisplayValue = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_ORDER_TYPE_STOP_LMT");
            }
            else if (this.ExecutionStrategyType == OrderTypes.Market)
            {
                orderTypeDisplayValue = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_ORDER_TYPE_MARKET");
            }
            else if (this.ExecutionStrategyType == OrderTypes.TWAP)
            {
                orderTypeDisplayValue = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_ORDER_TYPE_TWAP");
            }
            else if (this.ExecutionStrategyType == OrderTypes.PEG)
            {
                orderTypeDisplayValue = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_ORDER_TYPE_PEG");
            }
            else if (this.ExecutionStrategyType == OrderTypes.NonFixingRiskNet)
            {
                orderTypeDisplayValue = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_ORDER_TYPE_OCX_RISKNET");
            }
            else if (this.ExecutionStrategyType == OrderTypes.FixingRiskNet)
            {
                orderTypeDisplayValue = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_ORDER_TYPE_OCX_FIXING");
            }
            else if (this.ExecutionStrategyType == OrderTypes.LitSwitch)
            {
                orderTypeDisplayValue = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_ORDER_TYPE_LIT_SWITCH");
            }
            else if (this.ExecutionStrategyType == OrderTypes.DarkSwitch)
            {
                orderTypeDisplayValue = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_ORDER_TYPE_LIT_SWITCH");
            }
            else if (this.ExecutionStrategyType == OrderTypes.Loop)
            {
                orderTypeDisplayValue = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_ORDER_TYPE_LOOP");
            }

            DisplayOrderType = orderTypeDisplayValue;
        }

        protected void UpdateDisplayContingencyType()
        {
            string strDisplayContingencyType = string.Empty;

            // An empty or null list returns early and leaves the previous display text, so
            // removing all contingencies does not clear it.
            if (contingencyParamsCollection == null || contingencyParamsCollection.Count == 0)
            {
                return;
            }

            foreach (ContingencyParams contingencyParamObj in contingencyParamsCollection)
            {
                if (!string.IsNullOrEmpty(strDisplayContingencyType))
                {
                    strDisplayContingencyType += "/";
                }
                // Names are joined with "/" in list order. For example, [OTO, OCO] gives "<OTO
                // name>/<OCO name>", with OTO first because the parsers put OTO entries at the
                // front.
                strDisplayContingencyType += OrderContingencyTypesDisplayNameMap.GetDisplayName(contingencyParamObj.ContingencyType);
            }

            DisplayContingencyType = strDisplayContingencyType;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Raises the event synchronously on the calling thread, with no handler attached it
            // does nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void UpdateInPreRateFinalState()
        {
            // Exactly the three pre-rate final states set the flag, and every other state clears
            // it.
            if (this.orderState == OrderStates.PreRateCancelled ||
                this.orderState == OrderStates.PreRateExpired ||
                this.orderState == OrderStates.PreRateFilled)
            {
                this.inPreRateFinalState = true;
            }
            else
            {
                this.inPreRateFinalState = false;
            }
        }

        private void UpdateIsClosed()
        {
            bool newIsClosed = false;
            if (this.orderState == OrderStates.Filled ||
                this.orderState == OrderStates.Cancelled ||
                this.orderState == OrderStates.Expired)
            {
                newIsClosed = true;
            }

            // Work is done only when closedness changes, so moving from Cancelled to Expired, both
            // closed, records nothing.
            if (newIsClosed != this.isClosed)
            {
                // Attempt to repair the order if client receive a fill after a cancel. Check for cancel trade count also.
                // As of berlin, there is no way for us to determine if order got filled before cancel and then got a filled notification
                // after getting canceled.
                if (orderState == OrderStates.Filled && this.cancelledTrades.Count > 0)
                {
                    // Ideally, we should be checking veritrade ids against cancel trades and not cancels like
                    // we are doing in veritrade processor. But not sure how to do that
                    // for now, just slam order state back to cancelled and verify. As always, with a cancel, client can 
                    // still receive a series of fill notifications after the cancellation, but order will appear cancelled.
                    this.orderState = OrderStates.Cancelled;
                }
                this.isClosed = newIsClosed;
                AddToUpdatedPropertiesList("IsClosed");
            }
        }

        private void UpdateDisplayOrHiddenText()
        {
            if (this.maxDisplaySize == 0)
            {
                // A zero size sets both labels to the hidden text; a non-zero size sets them to
                // the displayed and show texts.
                this.HiddenOrShow = this.HiddenOrDisplayed = MessageDisplayUtils.Instance.GetDisplayText("HIDDEN_TEXT_PROPER_CASE");
            }
            else
            {
                this.HiddenOrDisplayed = MessageDisplayUtils.Instance.GetDisplayText("DISPLAYED_TEXT_PROPER_CASE");
                this.HiddenOrShow = MessageDisplayUtils.Instance.GetDisplayText("SHOW_TEXT_UPPER_CASE");
            }
        }

        private void UpdateSuspendResumeDisplayText()
        {
            // Only Suspended shows the resume text; every other state, including final ones, shows
            // the suspend text.
            if (this.orderState == OrderStates.Suspended)
            {
                this.SuspendResumeDisplayText = MessageDisplayUtils.Instance.GetDisplayText("RESUME_TEXT_PROPER_CASE");
            }
            else
            {
                this.SuspendResumeDisplayText = MessageDisplayUtils.Instance.GetDisplayText("SUSPEND_TEXT_PROPER_CASE");
            }
        }

        /// <summary>
        /// Enable amendment when applicable.
        /// </summary>
        private void UpdateAllowAmend()
        {
            bool canAmend = false;
            // Only Limit, Market, Stop and StopLimit strategies can be amended. For example, a
            // TWAP order always gets false whatever its state.
            if ((this.ExecutionStrategyType == OrderTypes.Limit) ||
                (this.ExecutionStrategyType == OrderTypes.Market) || (this.ExecutionStrategyType == OrderTypes.Stop) ||
                (this.ExecutionStrategyType == OrderTypes.StopLimit))
            {
                // FilledAmounts will only be non-zero in Pulsedump or regular Blob order queries.
                if (this.FilledAmountReceived == 0 &&
                    this.IsClosed == false &&
                    this.OrderState != OrderStates.Cancelling &&
                    this.IsOmsOrder == false &&
                    this.amendmentIsInProgress == false &&
                    this.disableOCOOrderAmend == false)
                {
                    canAmend = true;
                }
            }

            // This goes through the setter, so a real change is recorded. The
            // AmendmentIsInProgress path writes the field directly instead.
            this.AllowAmend = canAmend;
        }

        /// <summary>
        /// Adds the property name to the updated propertylist
        /// </summary>
        /// <param name="PropertyName">Property name to be added</param>
        protected void AddToUpdatedPropertiesList(string PropertyName)
        {
            // Null or empty names are ignored. Duplicates are dropped, so the log keeps each name
            // once in first-change order.
            if (string.IsNullOrEmpty(PropertyName))
            {
                return;
            }

            if (this.updatedProperties.Contains(PropertyName))
            {
                return;
            }

            this.updatedProperties.Add(PropertyName);
        }

        public long TimeStamp
        {
            get
            {
                return timeStamp;
            }
            set
            {
                // Zero and unchanged values are ignored, so a timestamp can never be reset to 0
                // through this property.
                if (value != 0 && value != this.timeStamp)
                {
                    this.timeStamp = value;
                }
            }
        }

        #endregion
    }
}

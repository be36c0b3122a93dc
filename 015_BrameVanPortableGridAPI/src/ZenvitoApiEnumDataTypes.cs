namespace BrameVan.Portable.GridAPI
{
    public enum TradeTypes { Spot, Outright, NDF, Swap, FwdFwd, NDSwap, SPT = Spot, FWD = Outright, Forward = Outright, SWP = Swap, FXS = Swap, Tom = 6, FixedSwaps, FloatSwaps, MM, Drawn, ManualRollover, FXSPOT, SPOT = Spot, SWAP = Swap, FXSWAP = Swap, OUTRIGHT = Outright, Forwards = Outright, Fwd = Outright, Deal = Spot, Live = Spot, FXSwap = Swap, NDS = NDSwap };

    public enum PegTypes { Bid, Offer, Mid, PriceMove = Mid };

    /// <summary>
    /// Unknown is zero, so an unset state reads as Unknown rather than as any real state.
    /// </summary>
    public enum OrderStates
    {
        Unknown, Failed, Pending, Activated, Partial, Filled, Rejected, Accepted, Cancelling, Cancelled, Replaced, Expired, Suspended, Resumed, Amended, Restated, NotifPending, PreAggregatedFill, PreRatePartial, PreRateFilled, PreRateCancelled, PreRateExpired, CHILDPENDINGEXEC, GROUPACTIVE, PARENTPOUO, PARENTSTP, PendingExecution, PartiallyFilledCancelled, PARTIALLYFILLED = Partial, PartialFilled = Partial, OrderCanceled = Cancelled, PendingCancellation = Cancelling, ORDER_COMPLETED = Filled, DONE_FOR_DAY = Filled, ORDER_EXPIRED = Expired, PreviewDisplayed = Unknown,
        // An order whose trade was cancelled: Order.ProcessCancelledTrade marks a closed order Cancelled.
        OrderTCS = Cancelled,
        // The blotter's active-orders filter names a working order and one being cancelled so.
        WORKING = Activated, PENDINGUPDATECANCEL = Cancelling
    };

    public enum RFSRequestStates
    {
        /// <summary>
        /// Withdrawn is zero, so an unset RFSRequestStates value reads as Withdrawn and not as
        /// Pending.
        /// </summary>
        Withdrawn, Declined, Rejected, Expired, Pending, Active, Failed, Cancelling, TradePending, TradeRequestFailed, TradeRequestSuccessfull, TradeRejected, TradeConfirmationDelayed, TradeVerified,
        // States of a sales-dealer request queue and others that the views test for but that
        // RFSRequestManager has no counterpart for; nothing publishes them.
        CLEAR,
        CREATED,
        DONE_NK_AWAY,
        ERROR,
        ERROR_REPORT_FROM_SERVER,
        JUST_TRADED_EVENT_RECEIVED,
        NA,
        None,
        OPERATION_ABORTED,
        READY_TO_SEND,
        REQUEST_RETRY_INITIATED,
        REQUEST_RETRY_SENT,
        Returned,
        // Other names for the states RFSRequestManager publishes. The price request: pending,
        // acknowledged (prices stream), failed, cancelling, withdrawn, expired.
        PricingRequestInProgress = Pending,
        PriceRequestSuccessfull = Active,
        Streaming = Active,
        Requested = Active,
        RFS_RECEIVED_PRICE = Active,
        SERVER_RESPONSE = Active,
        PRICESTREAM = Active,
        PriceRequestFailed = Failed,
        RFSError = Failed,
        FAILURE = Failed,
        Failure = Failed,
        RESPONSE_ERROR = Failed,
        PRICE_REQUEST_FAILED = Failed,
        PRICE_REJECTED = Failed,
        PriceRejected = Failed,
        RequestRejected = Failed,
        PriceCancellationRequestInProgress = Cancelling,
        PriceCancellationRequestSuccessfull = Withdrawn,
        Cancelled = Withdrawn,
        CANCELLED = Withdrawn,
        NOTHING_DONE = Withdrawn,
        EXPIRED = Expired,
        AllTradesStale = Expired,
        COMPLETION_RECEIVED_FROM_SENDER_QUEUE = Expired,
        // The trade request: sent, acknowledged, refused by the server (or the send failed).
        DealInProgress = TradePending,
        AwaitingTradeResult = TradePending,
        DEAL_PENDING = TradePending,
        SENT_TO_SERVER = TradePending,
        DealSubmissionInProgress = TradeRequestSuccessfull,
        Completed = TradeRequestSuccessfull,
        SERVER_COMPLETION = TradeRequestSuccessfull,
        PriceAccepted = TradeRequestSuccessfull,
        REQUEST_SENDING_SUCCEEDED = TradeRequestSuccessfull,
        RFS_TRADE_SUCCESS = TradeRequestSuccessfull,
        Ignored = TradeRejected,
        OrderProcessingFailed = TradeRejected,
        REQUEST_SENDING_FAILED = TradeRejected,
        RFS_LAST_LOOK_REJECTED = TradeRejected,
        TRADE_REQUEST_SUBMISSION_FAILED = TradeRejected,
        // The RFS spot ticket hands Done, Failed and Timeout on to RFSTradingWindow, which reports
        // TRADE_REQUEST_SUBMISSION_SUCCESS, PRICE_REQUEST_FAILED and TRADE_REQUEST_SUBMISSION_FAILED.
        Timeout = TradeRejected,
        TradeExecutionFailed = TradeRequestFailed,
        // The deal done: the trade is stored on the request.
        Done = TradeVerified,
        DealReceived = TradeVerified,
        Finished = TradeVerified,
        AllTradesCompleted = TradeVerified,
        TRADE_REQUEST_SUBMISSION_SUCCESS = TradeVerified
    };

    public enum OrderStartTypes
    {
        StartNow, StartIn, StartAt, AtlastPossibleMarketTime, ON_CHART_MARKER, ON_TRADE_CLICK, OrderStartNow = StartNow, NOW = StartNow, OrderStartIn = StartIn, In = StartIn, OrderStartAt = StartAt, At = StartAt, StartTime = StartIn, WaitTimeSpan = StartIn
    }

    public enum OrderTypes
    {
        /// <summary>
        /// OCO is pinned to 1001, and later members count on from it: NonFixingRiskNet is 1002 and
        /// Loop is 1009.
        /// </summary>
        Market, Limit, Stop, StopLimit, OCO = 1001, NonFixingRiskNet, FixingRiskNet, TWAP, PEG, TPSL, LitSwitch, DarkSwitch, Loop,
        // Execution types the desktop order (008) tests for.
        Stream, LimitL1, VWAP,
        // Other names the clients use for the types above.
        MarketOrder = Market, LimitOrder = Limit, StopOrder = Stop, StopLimitOrder = StopLimit,
        MARKET = Market, LIMIT = Limit, STOP = Stop, STOP_LIMIT = StopLimit,
        TWAPOrder = TWAP, PegOrder = PEG, Peg = PEG, TPSLOrder = TPSL, LoopOrder = Loop, LOOP = Loop,
        NonFixingRiskNetOrder = NonFixingRiskNet, FixingRiskNetOrder = FixingRiskNet,
        LitSwitchAlgo = LitSwitch, DarkSwitchAlgo = DarkSwitch,
        // Members the upper parts test for that nothing in this program sends (see README).
        FxDealOrder = 1013,
        FxOrder,
        IfDoneOrder,
        NetAmount,
        STP,
        STPThresholdLmt,
        TpSlDealOrder,
        // Other names the upper parts use for the types above: a market order sent with a market
        // range, the mid order types (limit, peg, non-fixing RiskNet), a stop order, a loop.
        MKTRange = Market, PegMarket = Market, None = Market, OneClickOrder = Market, Ioc = Market,
        NEW_ORDER = Limit,
        SPOT_MID = PEG, MidOrder = PEG, PegToMidLimit = PEG, MAActivationLimitOrder = PEG,
        SPOT_OUTRIGHT_MID = NonFixingRiskNet, OCXRiskNet = NonFixingRiskNet, RiskNet = NonFixingRiskNet, RiskNetDirected = NonFixingRiskNet, Existing = NonFixingRiskNet,
        STOP_LOSS_SINGLE = Stop,
        MATakeProfit = TPSL, MAStopLoss = TPSL,
        LINKED = Loop,
        STREAMING_PRICE = Stream,
        ALGO_TIME_WEIGHTED = TWAP,
        ALGO_HIT_LIT_POOLS = LitSwitch,
        ALGO_HIT_DARK_POOLS = DarkSwitch,
        ALGO_NON_FIXING_RISKNET = NonFixingRiskNet,
        ALGO_FIXING_RISKNET = FixingRiskNet,
        PEGGED = PEG,
        Pegged = PEG,
        Pegging = PEG,
        TrueProfitStopLoss = TPSL,
        TPSLOrderCategory = TPSL,
        OEO_TWAP = TWAP,
        OEO_LIT_SWITCH = LitSwitch,
        OEO_DARK_SWITCH = DarkSwitch,
        LimitLoop = Loop,
        Fixing = FixingRiskNet,
        MARKET_RANGE = MKTRange
    };
    /// <summary>
    /// ENDAt is pinned to 1001, while GTC through GTF take 0 through 5.
    /// </summary>
    public enum OrderExpiryTypes { GTC, IOC, FOK, GTD, DO, GTF, ENDAt = 1001, Good_For_Config, Specified, DateTime = GTD, TTLFromAcceptance = GTD, GoodTillFilled = GTF, ValidUntilLastTrading = DO, GoodTillCancel = GTC, GoodTillCancelled = GTC, GOOD_TILL_CANCEL = GTC, ImmediateOrCancel = IOC, Ioc = IOC, GoodForDay = DO, Day = DO, GoodTillDay = DO, EndOfDay = DO, GOOD_TILL_FIXING = GTF, EndAt = ENDAt, GTT = GTD, GTTime = GTD, GoodTillTime = GTD, GoodTillDate = ENDAt, ValidUntilTime = ENDAt, GOODTILLCANCELLED = GTC, DAY = DO, GOOD_TIL_TIME = GTD, GFX = GTF }

    public enum OrderContingencyTypes
    {
        /// <summary>
        /// None here is zero; OCO here is 1, not the 1001 of OrderTypes.OCO.
        /// </summary>
        None, OCO, OTO, OUO_ABSOLUTE, OUO_PROPORTIONAL
    };

    public enum OrderExecutionStates { ACTIVE, STOPPED, INACTIVE, AccountExecution, Completed = INACTIVE };


    public enum RiskNetMatchTypes { Once, Continuous, TIMED, WATER_FALL, MAKE };
    public enum OrderExecutionStrategies
    {
        OK_TO_CROSS, PegToVWAP, BestPrice, CallFirst, StayOnBidSide, StayOnOfferSide, MidPrice, PrimaryPeg, TrailingStopPeg, TWAP, ProviderPriority, SizePriority, TimePriority, Sweep, TradingVenue, FixingMarket, FixingTWAP, AtRate, BESTIMMED, BESTPARTIAL, BidTrigger, FillOrKill, FillUsingTWAP, NONE, OfferTrigger, PRICE_MOVE, RISKNET_NONFIXING, Range, RiskNet, Standard, StopTrigger, AUTO, PRICE_MATCH, OkToCross = OK_TO_CROSS,
        // The amend view reads a stop order's trigger side under these names.
        StopLossBid = BidTrigger, StopLossOffer = OfferTrigger
    };
    /// <summary>
    /// BUY is zero and so is the default side.
    /// </summary>
    public enum OrderSides { BUY, SELL, Buy = BUY, Sell = SELL };

    public enum OrderAtDays
    {
        /// <summary>
        /// T0 through T5 take the values 0 through 5, so the value equals the day offset.
        /// </summary>
        T0, T1, T2, T3, T4, T5
    };
    public enum MifidEntityTypes { None, User, LegalEntity };

    public enum RiskModes { AUTO, MANUAL, OFF, None, Greeks, MarginalCost, Discretionary = MANUAL, RiskModeOn = AUTO, BothSidesOn = AUTO, Off = OFF, RiskOff = OFF, RiskModeOff = OFF, BothSidesOff = OFF };
    public enum PollingTypes { HttpPoller, WebSocket, LongPolling = HttpPoller };

    //pendingOrdState checks
    public enum PendingOrderSubmissionStates
    {
        Unknown, Failed, Submitted,
        // Names the order reliability tracker (009) uses: a failed submission, and a timed-out
        // submission the server knows (its order data comes back).
        Failure = Failed, Timeout = Submitted
    };
}

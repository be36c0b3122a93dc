namespace BrameVan.Portable.GridAPI
{
    public enum TradeTypes { Spot, Outright, NDF, Swap, FwdFwd, NDSwap, SPT = Spot, FWD = Outright, Forward = Outright, SWP = Swap, FXS = Swap };

    public enum PegTypes { Bid, Offer, Mid };

    /// <summary>
    /// Unknown is zero, so an unset state reads as Unknown rather than as any real state.
    /// </summary>
    public enum OrderStates
    {
        Unknown, Failed, Pending, Activated, Partial, Filled, Rejected, Accepted, Cancelling, Cancelled, Replaced, Expired, Suspended, Resumed, Amended, Restated, NotifPending, PreAggregatedFill, PreRatePartial, PreRateFilled, PreRateCancelled, PreRateExpired
    };

    public enum RFSRequestStates
    {
        /// <summary>
        /// Withdrawn is zero, so an unset RFSRequestStates value reads as Withdrawn and not as
        /// Pending.
        /// </summary>
        Withdrawn, Declined, Rejected, Expired, Pending, Active, Failed, Cancelling, TradePending, TradeRequestFailed, TradeRequestSuccessfull, TradeRejected, TradeConfirmationDelayed, TradeVerified
    };

    public enum OrderStartTypes
    {
        StartNow, StartIn, StartAt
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
        LitSwitchAlgo = LitSwitch, DarkSwitchAlgo = DarkSwitch
    };
    /// <summary>
    /// ENDAt is pinned to 1001, while GTC through GTF take 0 through 5.
    /// </summary>
    public enum OrderExpiryTypes { GTC, IOC, FOK, GTD, DO, GTF, ENDAt = 1001 }

    public enum OrderContingencyTypes
    {
        /// <summary>
        /// None here is zero; OCO here is 1, not the 1001 of OrderTypes.OCO.
        /// </summary>
        None, OCO, OTO, OUO_ABSOLUTE, OUO_PROPORTIONAL
    };

    public enum OrderExecutionStates { ACTIVE, STOPPED, INACTIVE };


    public enum RiskNetMatchTypes { Once, Continuous, TIMED, WATER_FALL, MAKE };
    public enum OrderExecutionStrategies
    {
        OK_TO_CROSS, PegToVWAP, BestPrice, CallFirst, StayOnBidSide, StayOnOfferSide, MidPrice, PrimaryPeg, TrailingStopPeg, TWAP, ProviderPriority, SizePriority, TimePriority, Sweep, TradingVenue, FixingMarket, FixingTWAP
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

    public enum RiskModes { AUTO, MANUAL, OFF };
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

/*
 * Hosts FX price grids in two arrangements: while attached, four grids sit in fixed transition
 * cells; while detached, a variable set of bordered grids sits in a wrap panel or a uniform grid.
 * The view turns grid clicks and order events into requests that it raises as its own events. The
 * nested builders turn a grid and a mid-rate or quick-order event into an order request, taking
 * channel, price, side, expiry and strategy from the user's options. The attached flag decides
 * which container GetPriceGrids reads, so Detach and Attach move the same grid objects between
 * containers and must be called in pairs. Methods meant only for the detached board throw while it
 * is attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using System.Windows.Controls;
using BrameVan.Portable.GridAPI;
using System.Windows;
using BrameVan.Common.RefData;
using BrameVan.Common.RFS;
using BrameVan.Common.Data;
using BrameVan.Portable.Finance;
using Telerik.Windows.Controls;
using BrameVan;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FXBoardView.xaml
    /// </summary>
    public partial class FXBoardView : UserControl, IDealingViewBase
    {
        #region public Constants

        /// <summary>
        /// Spacing added per row and per column when SetMinSize works out the attached minimum
        /// size, e.g. 2 columns add 2 * 4 = 8 to the width.
        /// </summary>
        public const int MARGIN_BETWEEN_CONTROLS = 4;
        /// <summary>
        /// Duration in milliseconds of the row and column animations that enter or leave super-size
        /// mode. SetMinSize also uses this value as the per-column width, so changing it changes
        /// the attached minimum width too.
        /// </summary>
        private const int SUPER_SIZE_MODE_TOGGLE_INTERVAL = 250;
        /// <summary>
        /// Duration in milliseconds that AnimatePriceGrid restores on a transition control before
        /// it re-inserts a grid, so the transition is visible when an RFS price arrives.
        /// </summary>
        private const int PRICE_GRID_ANIMATION_PERIOD = 500;
        /// <summary>
        /// Minimum height given to every Border that wraps a grid on the detached board, both on
        /// Detach and when switching arrangement.
        /// </summary>
        public const double CELL_MIN_HEIGHT = 109;
        public const double CELL_MIN_WIDTH = 254;
        /// <summary>
        /// Number of fixed attached slots. Initialize builds exactly this many transition controls
        /// and grids, and Attach and RestoreLayout use it to cap how many grids go back into the
        /// fixed slots.
        /// </summary>
        public const int MAX_FXPRICEGRID_COUNT = 4;

        #endregion public Constants

        #region partial: FXBoardOrderRequestBuilder

        /// <summary>
        /// Builder for plain price-control clicks while pricing; it differs from its base only in
        /// the trade channel string it returns.
        /// </summary>
        private class FXBoardOrderRequestBuilder : FXPriceGridOrderRequestBuilder
        {
            public FXBoardOrderRequestBuilder() { }

            /// <summary>
            /// Returns a fixed channel string for board clicks; the mid-rate and quick-order
            /// builders each append their own suffixes to the same prefix.
            /// </summary>
            protected override string GetTradeChannel()
            {
                return "OCX/DT/BD";
            }
        }

        #endregion partial: FXBoardOrderRequestBuilder

        #region partial: FXBoardMidRateOrderRequestBuilder

        //warning:- Should be used only in FXBoardView
        internal class FXBoardMidRateOrderRequestBuilder : FXPriceGridOrderRequestBuilder
        {
            /// <summary>
            /// Event data for the request being built. The overrides below read it, so it is only
            /// valid during a GetOrderRequest call.
            /// </summary>
            protected MidRateOrderRequestEventArgs midRateEventArgs = null;

            /// <summary>
            /// Stores the grid, the current options and the event in fields, then checks them. It
            /// returns null if any of them, or the mid price, is missing, or if the grid's first
            /// order amount or the rounded mid is zero. Otherwise it builds through the inherited
            /// parameterless GetOrderRequest. Any exception is logged and gives null, so callers
            /// must treat null as nothing to submit.
            /// </summary>
            public BrameVan.Portable.GridAPI.OrderRequest GetOrderRequest(FXPriceGrid FXPriceGridObj, MidRateOrderRequestEventArgs MidRateOrderRequestEventArgsObj)
            {
                OrderRequest OrderRequestObj = null;

                try
                {
                    // These fields have to be assigned before the inherited build runs, because
                    // every override in this class reads userOptions or midRateEventArgs.
                    this.fxPriceGrid = FXPriceGridObj;
                    this.userOptions = AppData.OptionsObj as Options;
                    this.midRateEventArgs = MidRateOrderRequestEventArgsObj;

                    if (this.fxPriceGrid == null || this.userOptions == null || this.midRateEventArgs == null || this.midRateEventArgs.MidPrice == null)
                        return null;

                    // Amount slot 0 of the grid is taken as an absolute value, so the side is not
                    // taken from the amount's sign: GetOrderSide sets it from the event.
                    this.orderAmount = (Decimal)this.fxPriceGrid.GetOrderAmount(0).AbsoluteAmount;

                    if (this.orderAmount == 0 || this.midRateEventArgs.MidPrice.RoundedMid == 0) return null;

                    OrderRequestObj = GetOrderRequest();
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXPriceGridOrderRequestCreator.GetOrderRequest:", ex);
                }

                return OrderRequestObj;
            }

            /// <summary>
            /// Chooses the channel suffix from the configured mid-order type: Peg and
            /// RiskNetDirected each get their own string, and every other type, Limit included,
            /// keeps the LMT/MID default.
            /// </summary>
            protected override string GetTradeChannel()
            {
                string Result = "OCX/DT/BD/LMT/MID";

                if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == BrameVan.Portable.GridAPI.OrderTypes.Peg)
                    Result = "OCX/DT/BD/PEG/MID";
                else if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == BrameVan.Portable.GridAPI.OrderTypes.RiskNetDirected)
                    Result = "OCX/DT/BD/RISKNET/MID";

                return Result;
            }

            /// <summary>
            /// A RiskNetDirected order carries no price (0). Every other mid order is priced at the
            /// rounded mid from the event.
            /// </summary>
            protected override decimal GetPrice()
            {
                if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == BrameVan.Portable.GridAPI.OrderTypes.RiskNetDirected)
                    return 0;

                return this.midRateEventArgs.MidPrice.RoundedMid;
            }

            /// <summary>
            /// A BID in the event becomes a BUY and anything else becomes a SELL. The currency pair
            /// and dealt currency read here do not affect the result.
            /// </summary>
            protected override BrameVan.Portable.GridAPI.OrderSides GetOrderSide()
            {
                CurrencyPair CurrencyPairObj = new CurrencyPair(this.GetCcyPair());
                string DealtCcy = this.GetDealtCcy();
                OrderSides OrderSide = (this.midRateEventArgs.OrderSide == BidOffer.BID) ? OrderSides.BUY : OrderSides.SELL;

                return OrderSide;
            }

            /// <summary>
            /// Peg and RiskNetDirected are both sent as Pegging orders; every other configured type
            /// is sent as Limit.
            /// </summary>
            protected override OrderTypes GetOrderType()
            {
                if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == OrderTypes.Peg || this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == OrderTypes.RiskNetDirected)
                    return OrderTypes.Pegging;

                return OrderTypes.Limit;
            }

            protected override OrderExpiryTypes GetTimeInForce()
            {
                return this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderExpiryType;
            }

            /// <summary>
            /// Only GTTime orders get an expiry: the configured GTT value is multiplied by 1000,
            /// e.g. 30 gives 30000. Every other expiry type returns 0.
            /// </summary>
            protected override Decimal GetExpiryTime()
            {
                if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderExpiryType == OrderExpiryTypes.GTTime)
                    return (Decimal)this.userOptions.FXIOptionsObj.MidOrderOptionsObj.GTTExpiryTime * 1000;

                return 0;
            }

            /// <summary>
            /// Limit and RiskNetDirected orders carry no algo. Any other type gets a price-move peg
            /// with zero offset. The expiry action is copied only when the time in force is not
            /// ImmediateOrCancel.
            /// </summary>
            protected override TradingAlgo GetExecutionStrategyParams()
            {
                if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == OrderTypes.Limit || this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == OrderTypes.RiskNetDirected)
                    return null;

                TradingAlgo Algo = new TradingAlgo(OrderTypes.Peg);
                Algo.PegType = PegTypes.PriceMove;
                Algo.PegOffset = 0;

                if (this.GetTimeInForce() != OrderExpiryTypes.ImmediateOrCancel)
                    Algo.OrderExpiryAction = this.userOptions.FXIOptionsObj.MidOrderOptionsObj.ActionAtOrderExpiry;

                return Algo;
            }

            /// <summary>
            /// Always true for mid orders, whatever the configured order type.
            /// </summary>
            protected override bool IsPureMarketOrder
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// Directed only for RiskNetDirected; every other mid-order type is not directed.
            /// </summary>
            protected override bool IsDirectedOrder
            {
                get
                {
                    bool IsDirectedOrder = false;

                    if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == OrderTypes.RiskNetDirected)
                        IsDirectedOrder = true;

                    return IsDirectedOrder;
                }
            }

            /// <summary>
            /// Mid orders carry no market range.
            /// </summary>
            protected override decimal GetMarketRange()
            {
                return 0;
            }

            /// <summary>
            /// Limit uses the base list unchanged. Peg gets NONE then PRICE_MOVE. RiskNetDirected
            /// gets RISKNET_NONFIXING, with NONE in front only when the expiry action is Pull. Any
            /// other type returns an empty list.
            /// </summary>
            protected override List<OrderExecutionStrategies> GetExecutionStrategies()
            {
                if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == OrderTypes.Limit)
                    return base.GetExecutionStrategies();

                List<OrderExecutionStrategies> List = new List<OrderExecutionStrategies>();

                if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == OrderTypes.Peg)
                {
                    List.Add(OrderExecutionStrategies.NONE);
                    List.Add(OrderExecutionStrategies.PRICE_MOVE);
                }
                else if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == OrderTypes.RiskNetDirected)
                {
                    if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.ActionAtOrderExpiry == ActionsAtOrderExpiry.Pull)
                        List.Add(OrderExecutionStrategies.NONE);

                    List.Add(OrderExecutionStrategies.RISKNET_NONFIXING);
                }

                return List;
            }

            /// <summary>
            /// Only Peg orders carry a strategy name; for every other type the name is empty.
            /// </summary>
            protected override string GetExecutionStrategyName()
            {
                string Result = string.Empty;

                if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == OrderTypes.Peg)
                    Result = "Peg";

                return Result;
            }

            /// <summary>
            /// For RiskNetDirected the provider list is replaced by a single venue: the one named
            /// by the non-fixing RiskNet reference data. Every other type keeps the base providers.
            /// </summary>
            protected override List<string> GetPreferredProviders()
            {
                if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType != OrderTypes.RiskNetDirected)
                    return base.GetPreferredProviders();

                List<string> List = new List<string>();
                FXIRefData FXIRefDataObj = AppData.FXIRefDataObj as FXIRefData;
                List.Add(FXIRefDataObj.RiskNetRefData.NonFixingRiskNetDataCollection.GetRiskNetReferenceData().VenueName);

                return List;
            }

            /// <summary>
            /// RiskNetDirected orders send a show size of 0; every other type keeps the base value.
            /// </summary>
            protected override decimal GetMaxShowSize()
            {
                if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType != OrderTypes.RiskNetDirected)
                    return base.GetMaxShowSize();

                return 0;
            }

            /// <summary>
            /// Meta data is set only for Peg and RiskNetDirected, and stays empty for every other
            /// type. The two checks cannot both match, so their order does not matter.
            /// </summary>
            protected override string GetMetaData()
            {
                string Result = string.Empty;

                if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == OrderTypes.Peg)
                    Result = "COT/PEG";

                if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == OrderTypes.RiskNetDirected)
                    Result = "COT/NonFixingRiskNet";

                return Result;
            }

            /// <summary>
            /// Gives a time in RiskNet only for RiskNetDirected orders whose expiry action is Pull;
            /// in every other case it returns 0. For GTTime the configured value loses 3, with a
            /// floor of 2: GTT 10 gives 7, GTT 3 or less gives 2. For GoodForDay, the seconds left
            /// to end of day lose 60 when more than 60 remain (300 gives 240); otherwise they lose
            /// 3 (45 gives 42). Any other expiry type leaves 0.
            /// </summary>
            protected override int GetTimeInRiskeNet()
            {
                int iTimeInNonFixingRiskNet = 0;

                if (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == OrderTypes.RiskNetDirected &&
                    this.userOptions.FXIOptionsObj.MidOrderOptionsObj.ActionAtOrderExpiry == ActionsAtOrderExpiry.Pull)
                {
                    switch (this.userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderExpiryType)
                    {
                        case OrderExpiryTypes.GTTime:
                            {
                                int GTT = this.userOptions.FXIOptionsObj.MidOrderOptionsObj.GTTExpiryTime;
                                if (GTT <= 3) iTimeInNonFixingRiskNet = 2;
                                else iTimeInNonFixingRiskNet = GTT - 3;
                            }
                            break;
                        case OrderExpiryTypes.GoodForDay:
                            {
                                //Calculate remaining time in sec to EOD 

                                int TimeRemainingInSecondUntilEOD = CommonUtils.GetTimeLeftUntilEOD();

                                if (TimeRemainingInSecondUntilEOD > 60)
                                {
                                    iTimeInNonFixingRiskNet = TimeRemainingInSecondUntilEOD - 60;
                                }
                                else
                                {
                                    iTimeInNonFixingRiskNet = TimeRemainingInSecondUntilEOD - 3;
                                }
                            }
                            break;
                    }
                }

                return iTimeInNonFixingRiskNet;
            }
        }
        #endregion partial: GridOrderRequestCreator

        #region partial: FXBoardQuickOrderRequestBuilder

        //warning:- Should be used only in FXBoardView
        internal class FXBoardQuickOrderRequestBuilder : FXPriceGridOrderRequestBuilder
        {
            /// <summary>
            /// Quote convention for the grid's pair, looked up on every request. A null result
            /// makes GetOrderRequest return null.
            /// </summary>
            private BrameVan.Portable.Finance.FXRateBasis fxRateBasis = null;
            private QuickOrderRequestEventArgs quickOrderEventArgs = null;

            /// <summary>
            /// Stores the grid, options and event, then looks up the quote convention for the pair.
            /// It returns null if any of them is missing, if the grid's first order amount is zero,
            /// or if the event's market rate is zero. Otherwise it builds through the inherited
            /// parameterless GetOrderRequest. Exceptions are logged and give null.
            /// </summary>
            public BrameVan.Portable.GridAPI.OrderRequest GetOrderRequest(FXPriceGrid FXPriceGridObj, QuickOrderRequestEventArgs QuickOrderRequestEventArgsObj)
            {
                OrderRequest OrderRequestObj = null;

                try
                {
                    this.fxPriceGrid = FXPriceGridObj;
                    this.userOptions = AppData.OptionsObj as Options;
                    this.quickOrderEventArgs = QuickOrderRequestEventArgsObj;

                    FXIRefData FXIRefDataObj = AppData.FXIRefDataObj as FXIRefData;

                    this.fxRateBasis = FXIRefDataObj.GetQuoteConvention(this.GetCcyPair());

                    if (this.fxPriceGrid == null || this.userOptions == null || this.quickOrderEventArgs == null || this.fxRateBasis == null)
                        return null;

                    this.orderAmount = (Decimal)this.fxPriceGrid.GetOrderAmount(0).AbsoluteAmount;

                    if (this.orderAmount == 0 || this.quickOrderEventArgs.MarketRate == 0) return null;

                    OrderRequestObj = GetOrderRequest();
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXBoardQuickOrderRequestBuilder.GetOrderRequest:", ex);
                }

                return OrderRequestObj;
            }

            protected override string GetTradeChannel()
            {
                string TradeChannel = "OCX/DT/BD/LMT/QO";
                return TradeChannel;
            }

            /// <summary>
            /// Quick orders are priced at the price the user accepted in the quick-order control,
            /// not at the market rate that was checked above.
            /// </summary>
            protected override decimal GetPrice()
            {
                return this.quickOrderEventArgs.UserAcceptedPrice;
            }

            /// <summary>
            /// When the user's permissions show buy/sell labels on price controls, the event's side
            /// is swapped before it is mapped. For example, OFFER with that flag becomes BID, which
            /// gives BUY; without the flag OFFER gives SELL.
            /// </summary>
            protected override OrderSides GetOrderSide()
            {
                BidOffer BidOffer = this.quickOrderEventArgs.OrderSide;

                if (AppData.UserPermissionsObj.DisplayBuySellLabelsInPriceControls)
                    BidOffer = (this.quickOrderEventArgs.OrderSide == BidOffer.BID) ? BidOffer.OFFER : BidOffer.BID;

                OrderSides OrderSide = (BidOffer == BrameVan.Portable.GridAPI.BidOffer.BID) ? OrderSides.BUY : OrderSides.SELL;

                return OrderSide;
            }

            protected override OrderTypes GetOrderType()
            {
                return OrderTypes.Limit;
            }

            /// <summary>
            /// Parses the configured time-in-force string without regard to case. Enum.Parse throws
            /// ArgumentException when the string matches no OrderExpiryTypes member.
            /// </summary>
            protected override OrderExpiryTypes GetTimeInForce()
            {
                return (OrderExpiryTypes)Enum.Parse(typeof(OrderExpiryTypes), this.userOptions.ICCOptionsObj.QuickOrderEntryOptions.LimitOrderTimeInForce, true);
            }

            /// <summary>
            /// Calls GetTimeInForce again, so the options string is parsed on every call. A GTTime
            /// result scales the GTT setting by 1000, e.g. 15 gives 15000; every other result gives
            /// 0.
            /// </summary>
            protected override Decimal GetExpiryTime()
            {
                OrderExpiryTypes OrderExpiryType = this.GetTimeInForce();

                if (OrderExpiryType == OrderExpiryTypes.GTTime)
                    return (Decimal)this.userOptions.ICCOptionsObj.QuickOrderEntryOptions.GTTForLimitOrder * 1000;

                return 0;
            }

            protected override TradingAlgo GetExecutionStrategyParams()
            {
                return null;
            }

            /// <summary>
            /// Quick orders are limit orders at the accepted price, so they are never pure market
            /// orders.
            /// </summary>
            protected override bool IsPureMarketOrder
            {
                get
                {
                    return false;
                }
            }

            protected override bool IsDirectedOrder
            {
                get
                {
                    return false;
                }
            }

            protected override decimal GetMarketRange()
            {
                return 0;
            }
        }
        #endregion partial: FXBoardQuickOrderRequestBuilder

        #region Private members

        /// <summary>
        /// Row of the super-sized cell in the attached grid container, or -1 when nothing is
        /// super-sized. It is paired with superSizedGridColumnIndex.
        /// </summary>
        private int superSizedGridRowIndex = -1;
        private int superSizedGridColumnIndex = -1;
        /// <summary>
        /// True while the other rows and columns are collapsed around one cell. Each call to the
        /// private SetSuperSizeState flips it.
        /// </summary>
        private bool superSizeMode = false;
        /// <summary>
        /// Grids for the four fixed attached slots, index-aligned with transitionCtrls. Attach
        /// refills it from the detached containers.
        /// </summary>
        private FXPriceGrid[] fxPriceGrids = null;
        /// <summary>
        /// The four transition controls in the attached layout; slot i hosts fxPriceGrids[i].
        /// </summary>
        private RadTransitionControl[] transitionCtrls = null;
        private Options userOptions = null;
        /// <summary>
        /// True while the grids sit in the fixed attached slots. It selects the source
        /// GetPriceGrids reads and makes the detached-only methods throw.
        /// </summary>
        private bool attached = false;
        /// <summary>
        /// Detached-board state: cell size, rows, columns, arrangement mode, and the visible and
        /// hidden grid lists. It stays null until the first Detach or a restored layout creates it,
        /// and it is kept after Attach so the next Detach can rebuild the same board.
        /// </summary>
        private DetachedFXBoard detachedFXBoard = null;

        #endregion private members

        #region Private EventHandlers

        private FXIPanel ownerWindow = null;
        private FXBoardOrderRequestBuilder orderRequestBuilder = null;
        private FXBoardRFSTradeRequestBuilder rfsTradeRequestBuilder = null;
        private FXBoardMidRateOrderRequestBuilder midRateOrderRequestBuilder = null;
        private FXBoardQuickOrderRequestBuilder quickOrderRequestBuilder = null;
        /// <summary>
        /// Stored delegate for OnRFSRequestUpdated, used to re-post updates onto the UI dispatcher
        /// when they arrive on another thread.
        /// </summary>
        private EventHandler<RFSRequestUpdateEventArgs> rfsRequestUpdateEventHandler = null;

        #endregion  Private EventHandlers

        #region Public Events

        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;
        public event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequested;
        public event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated;
        public event EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequested;
        public event EventHandler<RFSRequestUpdateEventArgs> RFSTradeRequestUpdated;
        public event EventHandler<RFSTradeRequestEventArgs> RFSTradeRequested;

        /// <summary>
        /// Raised with the view ids of grids created by a restored detached layout or by
        /// AddCcyPair, so listeners can start handling those views.
        /// </summary>
        public event EventHandler<ViewsChangedEventArgs> ViewsChanged;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Coordinator of the detached board. Its IsAutoArrangeOn decides which container the
        /// detached-mode helpers read, so it must be set before anything runs while detached.
        /// </summary>
        public FXBoardMediator FXBoardMediator { get; set; }

        #endregion Public Properties

        #region Public method

        /// <summary>
        /// Builds the four attached grids and the builders, then marks the view as attached.
        /// Login-dependent setup waits for InitializePostLogin.
        /// </summary>
        public FXBoardView()
        {
            this.InitializeComponent();

            this.Initialize();

            this.attached = true;
        }

        /// <summary>
        /// Must run after login: it sets up each current grid with the user's label permissions,
        /// sets the attached minimum size, subscribes to RFS updates, and caches the options that
        /// AddCcyPair reads.
        /// </summary>
        public void InitializePostLogin(Control OwnerWindow)
        {
            this.ownerWindow = OwnerWindow as FXIPanel;

            List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();

            foreach (FXPriceGrid FXPriceGridObj in FXPriceGrids)
            {
                if (FXPriceGridObj != null)
                {
                    FXPriceGridObj.InitializePostLogin();
                    FXPriceGridObj.DisplayBuySellLabels(AppData.UserPermissionsObj.DisplayBuySellLabelsInPriceControls || AppData.UserPermissionsObj.DisplayBidOfferLabelsInPriceControls);
                }
            }

            this.SetMinSize();

            // Subscribes to the shared RFS manager. Every RFS update then reaches
            // OnRFSRequestUpdated, which keeps only the ones whose view id belongs to a grid on
            // this board.
            RFSRequestManager.Instance.RFSRequestUpdated += new EventHandler<RFSRequestUpdateEventArgs>(OnRFSRequestUpdated);

            this.userOptions = AppData.OptionsObj as Options;
        }

        /// <summary>
        /// Applies the theme to the grids in the current arrangement and to the detached board if
        /// it exists. The same pattern is used for settings and preferred-provider changes below.
        /// </summary>
        public void ApplyTheme()
        {
            List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();

            foreach (FXPriceGrid FXPriceGridObj in FXPriceGrids)
            {
                if (FXPriceGridObj != null)
                    FXPriceGridObj.ApplyTheme();
            }

            if (this.detachedFXBoard != null)
                this.detachedFXBoard.ApplyTheme();
        }

        public void ApplySettings()
        {
            List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();

            foreach (FXPriceGrid FXPriceGridObj in FXPriceGrids)
            {
                if (FXPriceGridObj != null)
                    FXPriceGridObj.ApplySettings();
            }

            if (this.detachedFXBoard != null)
                this.detachedFXBoard.ApplySettings();
        }

        /// <summary>
        /// Unlike the neighbouring handlers, only the grids in the current arrangement are updated
        /// here; the detached board is not called.
        /// </summary>
        public void HandleNumberFormattingChange()
        {
            List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();

            foreach (FXPriceGrid FXPriceGridObj in FXPriceGrids)
            {
                if (FXPriceGridObj != null)
                    FXPriceGridObj.HandleNumberFormattingChange();
            }
        }

        public void HandlePreferredProviderChange()
        {
            List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();

            foreach (FXPriceGrid FXPriceGridObj in FXPriceGrids)
            {
                if (FXPriceGridObj != null)
                    FXPriceGridObj.HandlePreferredProviderChange();
            }

            if (this.detachedFXBoard != null)
                this.detachedFXBoard.HandlePreferredProviderChange();
        }

        /// <summary>
        /// Builds a layout snapshot from the grids in the current arrangement: pair name,
        /// unformatted amount and dealt currency, plus the super-size indices. When a detached
        /// board exists it also records its cell size, rows, columns, arrangement mode, and visible
        /// and hidden grids.
        /// </summary>
        public FXBoardLayout GetLayoutDetails()
        {
            FXBoardLayout FXBoardLayoutObj = new FXBoardLayout();

            List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();

            foreach (FXPriceGrid FXPriceGridObj in FXPriceGrids)
            {
                if (FXPriceGridObj != null)
                {
                    CcyPairTenor CcyPairTenorObj = new CcyPairTenor();
                    CcyPairTenorObj.CcyPairName = FXPriceGridObj.CcyPairCombo.Text;
                    CcyPairTenorObj.DealtAmount = FormatterBase.Instance.GetUnFormattedAmount(FXPriceGridObj.OrderAmountCombo.Text);
                    CcyPairTenorObj.DealtCcy = FXPriceGridObj.DealtCcyButton.Content as string;

                    FXBoardLayoutObj.CcyPairTenorList.Add(CcyPairTenorObj);
                }
            }

            FXBoardLayoutObj.SuperSizePriceGridRow = this.superSizedGridRowIndex;
            FXBoardLayoutObj.SuperSizePriceGridColumn = this.superSizedGridColumnIndex;

            if (this.detachedFXBoard != null)
            {
                // While detached, the board's stored size, rows and grid list are refreshed from
                // the live containers first, so the saved layout matches what is on screen.
                if (attached == false)
                {
                    this.SaveDetachedFXBoard();
                }

                FXBoardLayoutObj.DetachedFXBoardLayout = new DetachedFXBoardLayout()
                        {
                            PriceGridSize = this.detachedFXBoard.Size,
                            Rows = this.detachedFXBoard.Rows,
                            Columns = this.detachedFXBoard.Columns,
                            IsAutoArrangeOn = this.detachedFXBoard.IsAutoArrangeOn,
                            CcyPairTenorList = new List<CcyPairTenor>(),
                            HiddenCcyPairTenorList = new List<CcyPairTenor>()
                        };

                // Detached grids are saved through GetCcyPairTenor, which stores amounts
                // unformatted; RestoreLayout formats them back in a culture-invariant way.
                foreach (FXPriceGrid FXPriceGridObj in this.detachedFXBoard.FXPriceGrids)
                {
                    CcyPairTenor CcyPairTenorObj = GetCcyPairTenor(FXPriceGridObj);
                    FXBoardLayoutObj.DetachedFXBoardLayout.CcyPairTenorList.Add(CcyPairTenorObj);
                }
                foreach (FXPriceGrid FXPriceGridObj in this.detachedFXBoard.HiddenFXPriceGrids)
                {
                    CcyPairTenor CcyPairTenorObj = GetCcyPairTenor(FXPriceGridObj);
                    FXBoardLayoutObj.DetachedFXBoardLayout.HiddenCcyPairTenorList.Add(CcyPairTenorObj);
                }
            }

            return FXBoardLayoutObj;
        }

        public void CreateDefaultLayout()
        {
        }

        /// <summary>
        /// Loads saved pairs into the attached grids. Saved entries are reused in a cycle when
        /// there are fewer of them than grids; with no saved entries, default pairs are used by
        /// position. It then re-applies a valid super-size cell and rebuilds the detached board
        /// state if one was saved.
        /// </summary>
        public void RestoreLayout(FXBoardLayout LayoutObj)
        {
            FXBoardLayout FXBoardLayoutObj = LayoutObj;

            // A missing layout or a missing pair list is replaced by an empty one, so the
            // default-pair branch below runs.
            if (FXBoardLayoutObj == null || FXBoardLayoutObj.CcyPairTenorList == null)
            {
                MessageLogger.Instance.LogMessage("FXBoardLayout is null...");
                FXBoardLayoutObj = new FXBoardLayout();
                FXBoardLayoutObj.CcyPairTenorList = new List<CcyPairTenor>();
            }

            int CcyPairListCount = FXBoardLayoutObj.CcyPairTenorList.Count;
            int iCcyPairCnt = 0;

            List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();

            for (int fxpctr = 0; fxpctr < FXPriceGrids.Count; fxpctr++)
            {
                FXPriceGrid FXPriceGridObj = FXPriceGrids[fxpctr];

                if (FXPriceGridObj != null)
                {
                    if (CcyPairListCount > 0)
                    {
                        // Wrap-around over the saved list: with 2 saved entries and 4 grids, the
                        // grids get entries 0, 1, 0, 1.
                        if (iCcyPairCnt >= CcyPairListCount)
                            iCcyPairCnt = 0;

                        CcyPairTenor CcyPairTenorObj = FXBoardLayoutObj.CcyPairTenorList[iCcyPairCnt++];

                        string OrderAmount = string.Empty;
                        if (!string.IsNullOrEmpty(CcyPairTenorObj.DealtAmount))
                        {
                            try
                            {
                                // A stored amount that cannot be formatted is logged, and the grid
                                // then loads with an empty amount instead of failing the restore.
                                OrderAmount = FormatterBase.Instance.GetFormattedAmountFromCultureInvariant(CcyPairTenorObj.DealtAmount);
                            }
                            catch (Exception ex)
                            {
                                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXBoardView.RestoreLayout ", ex);
                            }
                        }
                        FXPriceGridObj.LoadData(CcyPairTenorObj.CcyPairName, CcyPairTenorObj.DealtCcy, OrderAmount);
                    }
                    else
                    {
                        // Grid i takes default pair i when that many defaults exist, otherwise the
                        // first default. The grid's dealt currency is the base currency of that
                        // pair.
                        string DefaultCcyPair = ApplicationLayout.DefaultCcyPairs.Count > fxpctr ? ApplicationLayout.DefaultCcyPairs[fxpctr] : ApplicationLayout.DefaultCcyPairs[0];
                        BrameVan.Portable.Finance.CurrencyPair CurrencyPairObj = new BrameVan.Portable.Finance.CurrencyPair(DefaultCcyPair);

                        FXPriceGridObj.LoadData(DefaultCcyPair, CurrencyPairObj.BaseCurrency, string.Empty);
                    }
                }
            }

            // Super-size is restored only when both indices are set and fall inside the attached
            // container's row and column counts, so a saved layout from a different grid shape is
            // ignored.
            if (FXBoardLayoutObj.SuperSizePriceGridColumn != -1 && FXBoardLayoutObj.SuperSizePriceGridColumn < this.priceGridContainer.ColumnDefinitions.Count &&
                FXBoardLayoutObj.SuperSizePriceGridRow != -1 && FXBoardLayoutObj.SuperSizePriceGridRow < this.priceGridContainer.RowDefinitions.Count)
            {
                this.SetSuperSizeState(new SuperSizePriceGridState(FXBoardLayoutObj.SuperSizePriceGridRow, FXBoardLayoutObj.SuperSizePriceGridColumn));
            }

            if (FXBoardLayoutObj.DetachedFXBoardLayout != null && FXBoardLayoutObj.DetachedFXBoardLayout.PriceGridSize != null)
            {
                DetachedFXBoardLayout DetachedFXBoardLayoutObj = FXBoardLayoutObj.DetachedFXBoardLayout;
                List<string> ViewIds = new List<string>();
                // Only the board's description is rebuilt here; the grids stay in the attached
                // slots until Detach moves them into containers.
                this.detachedFXBoard = new PrineLia.UI.DetachedFXBoard()
                {
                    Size = DetachedFXBoardLayoutObj.PriceGridSize,
                    Rows = DetachedFXBoardLayoutObj.Rows,
                    Columns = DetachedFXBoardLayoutObj.Columns,
                    IsAutoArrangeOn = DetachedFXBoardLayoutObj.IsAutoArrangeOn
                };

                List<FXPriceGrid> Grids = GetPriceGrids();

                int GridCount = 0;

                // The first four entries, visible and hidden together, reuse the existing attached
                // grids as they are, and the saved entry's values are not loaded into them. Later
                // entries get new grids loaded from the saved entry, and their view ids are
                // collected for ViewsChanged.
                foreach (CcyPairTenor CcyPairTenor in DetachedFXBoardLayoutObj.CcyPairTenorList)
                {
                    FXPriceGrid FXPriceGridClone = null;
                    if (GridCount < MAX_FXPRICEGRID_COUNT)
                    {
                        FXPriceGridClone = Grids[GridCount];
                        GridCount++;
                    }

                    if (FXPriceGridClone == null)
                    {
                        FXPriceGridClone = this.GetDetachedFXPriceGrid(CcyPairTenor);

                        Dictionary<int, string> FXPriceGridViewId = FXPriceGridClone.GetViewIds();

                        if (FXPriceGridViewId != null && FXPriceGridViewId.Count > 0)
                        {
                            ViewIds.AddRange(FXPriceGridViewId.Values);
                        }
                    }

                    this.detachedFXBoard.FXPriceGrids.Add(FXPriceGridClone);
                }

                // Hidden entries continue the same counter. If fewer than four visible entries
                // were saved, the remaining attached grids go into the hidden list.
                foreach (CcyPairTenor CcyPairTenor in DetachedFXBoardLayoutObj.HiddenCcyPairTenorList)
                {
                    FXPriceGrid FXPriceGridClone = null;
                    if (GridCount < MAX_FXPRICEGRID_COUNT)
                    {
                        FXPriceGridClone = Grids[GridCount];
                        GridCount++;
                    }

                    if (FXPriceGridClone == null)
                    {
                        FXPriceGridClone = this.GetDetachedFXPriceGrid(CcyPairTenor);
                        Dictionary<int, string> FXPriceGridViewId = FXPriceGridClone.GetViewIds();
                        if (FXPriceGridViewId != null && FXPriceGridViewId.Count > 0)
                        {
                            ViewIds.AddRange(FXPriceGridViewId.Values);
                        }
                    }

                    this.detachedFXBoard.HiddenFXPriceGrids.Add(FXPriceGridClone);
                }

                // Raised only when new grids were created; reused attached grids already have
                // their views.
                if (ViewsChanged != null && ViewIds.Count > 0)
                {
                    ViewsChangedEventArgs args = new ViewsChangedEventArgs()
                    {
                        EventType = ViewsChangedEventType.ADDED,
                        NewViewIds = ViewIds
                    };
                    ViewsChanged(this, args);
                }
            }
        }

        public void ClearPrices()
        {
            List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();

            foreach (FXPriceGrid FXPriceGridObj in FXPriceGrids)
            {
                if (FXPriceGridObj != null)
                    FXPriceGridObj.ClearPrices();
            }
        }

        /// <summary>
        /// Unsubscribes this view's handlers from each grid in the current arrangement and releases
        /// the grid. Failures are swallowed per grid and for the whole loop, so one failing grid
        /// does not stop the rest.
        /// </summary>
        public void ReleaseResources()
        {
            if (this.priceGridContainer == null) return;

            try
            {
                List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();

                foreach (FXPriceGrid FXPriceGridObj in FXPriceGrids)
                {
                    if (FXPriceGridObj != null)
                    {
                        try
                        {
                            FXPriceGridObj.DealingViewConfigUpdated -= new DealingViewConfigUpdateEventHandler(OnDealingViewConfigUpdated);
                            FXPriceGridObj.PriceControlClick -= new EventHandler<PriceControlClickEventArgs>(OnPriceControlClick);
                            FXPriceGridObj.CcyPairLinkUpdated -= new EventHandler<CcyPairLinkEventArgs>(OnCcyPairLinkUpdated);
                            FXPriceGridObj.MidRateOrderRequested -= new EventHandler<MidRateOrderRequestEventArgs>(OnMidRateOrderRequested);
                            FXPriceGridObj.QuickOrderControlOrderRequested -= new EventHandler<QuickOrderRequestEventArgs>(OnQuickOrderControlOrderRequested);
                            FXPriceGridObj.ZoomButtonTogged -= new FXPriceGrid.PriceGridControlStateEventHandler(this.OnZoomButtonTogged);
                            FXPriceGridObj.CancelRFSPriceClick -= new CancelRFSPriceEventHandler(this.OnCancelRFSPriceClick);
                            FXPriceGridObj.RFSPriceRequested -= new EventHandler<RFSPriceRequestEventArgs>(this.OnRFSPriceRequested);
                            FXPriceGridObj.ReleaseResources();
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }

        public FXIViews FXIView
        {
            get { return FXIViews.FXBoard; }
        }

        /// <summary>
        /// Passes the disabled pair list to the current grids and to the detached board. Any
        /// exception is logged and not rethrown.
        /// </summary>
        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
            try
            {
                List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();

                foreach (FXPriceGrid FXPriceGridObj in FXPriceGrids)
                {
                    if (FXPriceGridObj != null)
                    {
                        FXPriceGridObj.UpdateTradingState(DisabledCcyPairs);
                    }
                }

                if (this.detachedFXBoard != null)
                {
                    this.detachedFXBoard.UpdateTradingState(DisabledCcyPairs);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXBoardView.UpdateTradingState", ex);
            }
        }

        public void EnablAdvancedTrading(bool Enable)
        {
        }

        public double GetMinHeight()
        {
            return this.MinHeight;
        }

        public double GetMinWidth()
        {
            return this.MinWidth;
        }


        /// <summary>
        /// Does nothing while a layout is being restored. Otherwise it focuses the pair combo of
        /// the grid whose selected pair matches the pair saved in options, falling back to the
        /// first grid. It needs a non-null first grid, so an empty or null grid list leaves focus
        /// unchanged.
        /// </summary>
        public void SetFocus()
        {
            if (AppData.RestoringLayout)
                return;

            List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();

            if (FXPriceGrids != null && FXPriceGrids.Count > 0 && FXPriceGrids[0] != null)
            {
                int GridIndex = 0;
                Options OptionsObj = AppData.OptionsObj as Options;
                FXIOptions FXIOptionsObj = OptionsObj.FXIOptionsObj;
                //Select previously selected FXPriceGrid
                if (!string.IsNullOrWhiteSpace(FXIOptionsObj.SelectedCcyPair))
                {
                    //Get FXPriceGrid with selected ccypair
                    FXPriceGrid FXPriceGridObj = FXPriceGrids.Where(i=>i.CcyPairCombo.SelectedItem != null && 
                                            i.CcyPairCombo.SelectedItem.Equals(FXIOptionsObj.SelectedCcyPair)).FirstOrDefault();

                    //If selected FXPriceGrid was not null, set it as available FXPriceGrid
                    if (FXPriceGridObj != null)
                    {
                        // IndexOf finds the matching grid's position in the current list, which is
                        // the same list used for the focus call below.
                        GridIndex = FXPriceGrids.IndexOf(FXPriceGridObj);
                    }
                }
                //Set focus on available FXPriceGrid
                FXPriceGrids[GridIndex].CcyPairCombo.Focus();
            }
        }

        /// <summary>
        /// Puts the zoom button of the grid sitting at the given row and column into its
        /// minimised-view state, then runs the private toggle. Because that toggle flips the mode,
        /// calling this while already super-sized restores the full grid instead. Null or -1
        /// indices do nothing.
        /// </summary>
        public void SetSuperSizeState(SuperSizePriceGridState SuperSizeState)
        {
            if (SuperSizeState == null || SuperSizeState.GridRowIndex == -1 ||
                SuperSizeState.GridColumnIndex == -1)
                return;

            List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();

            foreach (FXPriceGrid FXPriceGridObj in FXPriceGrids)
            {
                if (FXPriceGridObj != null)
                {
                    // Grid.GetRow and GetColumn are read from the grid itself; in the attached
                    // layout the grid usually sits inside a transition control, so these give the
                    // grid's own attached values.
                    int RowIndex = Grid.GetRow(FXPriceGridObj);
                    int ColumnIndex = Grid.GetColumn(FXPriceGridObj);

                    if (RowIndex == SuperSizeState.GridRowIndex && ColumnIndex == SuperSizeState.GridColumnIndex)
                    {
                        FXPriceGridObj.UpdateZoomButtonState(PriceGridControlStates.MIN_VIEW);

                        break;
                    }
                }
            }

            this.SetSuperSizeState(SuperSizeState.GridRowIndex, SuperSizeState.GridColumnIndex);
        }

        /// <summary>
        /// Reports the current cell, which is (-1, -1) when nothing is super-sized because the
        /// toggle resets the indices on leaving the mode.
        /// </summary>
        public SuperSizePriceGridState GetSuperSizeState()
        {
            SuperSizePriceGridState SuperSizeStateObj = new SuperSizePriceGridState(this.superSizedGridRowIndex, this.superSizedGridColumnIndex);

            return SuperSizeStateObj;
        }

        /// <summary>
        /// Turns the additional price display and mid-order entry on or off together for the
        /// current grids and for the detached board.
        /// </summary>
        public void EnablMidOrderUI(bool Enable)
        {
            List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();

            foreach (FXPriceGrid FXPriceGridObj in FXPriceGrids)
            {
                if (FXPriceGridObj != null)
                {
                    FXPriceGridObj.EnableAdditionalPriceDisplay = Enable;

                    FXPriceGridObj.EnableMidOrderEntry(Enable);
                }
            }

            if (this.detachedFXBoard != null)
                this.detachedFXBoard.EnableMidOrderEntry(Enable);
        }

        public void DisplayOrderSubmissionStatus(BrameVan.Common.OrderManagement.OrderUpdatedEventArgs OrderUpdatedEventArgsObj)
        {
        }

        /// <summary>
        /// Flattens the view ids of every current grid into one list. Grids with no ids add
        /// nothing.
        /// </summary>
        public List<string> GetViewIds()
        {
            List<string> ViewIds = new List<string>();

            List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();

            Dictionary<int, string> FXPriceGridViewId = null;
            for (int i = 0; i < FXPriceGrids.Count; i++)
            {
                if (FXPriceGrids[i] != null)
                {
                    FXPriceGridViewId = FXPriceGrids[i].GetViewIds();
                    if (FXPriceGridViewId != null && FXPriceGridViewId.Count > 0)
                    {
                        ViewIds.AddRange(FXPriceGridViewId.Values);
                    }
                }
            }
            return ViewIds;
        }
        /// <summary>
        /// The loop overwrites the result for each grid, so it returns the pair text of the last
        /// non-null grid, or an empty string when there is none.
        /// </summary>
        public string GetCcyPair()
        {
            string ccyPairIdId = string.Empty;
            List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();
            foreach (FXPriceGrid FXPriceGridObj in FXPriceGrids)
            {
                if (FXPriceGridObj != null)
                {
                    ccyPairIdId = FXPriceGridObj.CcyPairCombo.Text;
                }
            }
            return ccyPairIdId;
        }


        #endregion Public method

        #region Detachable Implementation

        /// <summary>
        /// Moves the grids into detached containers and returns the window size the board needs.
        /// With saved board state, the saved grids are wrapped in Borders and placed in the wrap
        /// panel (fixed size) or the uniform grid (rows and columns from state), and the window is
        /// cell size times columns by rows. Otherwise a new board gets the four attached grids in a
        /// 2x2 wrap panel. It ends by clearing the minimum size, switching visible containers, and
        /// leaving super-size mode if active.
        /// </summary>
        public Size Detach(out bool IsAutoArrangeOn)
        {
            Size DetachableWindowSize = new Size();
            List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();
           
            IsAutoArrangeOn = true;
            // Each grid is taken out of its transition control first, because a WPF element can
            // have only one parent and the same grids are about to be placed in Borders.
            foreach (RadTransitionControl ctrlTransition in transitionCtrls)
            {
                ctrlTransition.Content = null;
            }

            if (this.detachedFXBoard != null)
            {
                // For example, a saved cell of 255x109 with 3 columns and 2 rows gives a 765x218
                // window.
                DetachableWindowSize = new Size(this.detachedFXBoard.Size.Width * this.detachedFXBoard.Columns,
                                          this.detachedFXBoard.Size.Height * this.detachedFXBoard.Rows);

                foreach (FXPriceGrid FXPriceGridObj in this.detachedFXBoard.FXPriceGrids)
                {
                    Border FXPriceGridBorder = new Border();
                    FXPriceGridBorder.MinHeight = FXBoardView.CELL_MIN_HEIGHT;
                    FXPriceGridBorder.MinWidth = FXBoardView.CELL_MIN_WIDTH;

                    FXPriceGridObj.Padding = new Thickness(2);
                    FXPriceGridObj.ChangeRemoveCcyPairOption(Visibility.Visible);

                    FXPriceGridBorder.Child = FXPriceGridObj;

                    if (this.detachedFXBoard.IsAutoArrangeOn)
                    {
                        FXPriceGridBorder.Height = this.detachedFXBoard.Size.Height;
                        FXPriceGridBorder.Width = this.detachedFXBoard.Size.Width;
                        this.wrapPanelPriceGridContainer.Children.Add(FXPriceGridBorder);
                    }
                    else
                    {
                        this.uniformPriceGridContainer.Children.Add(FXPriceGridBorder);
                    }
                }
                if (this.detachedFXBoard.IsAutoArrangeOn)
                {
                    this.wrapPanelPriceGridContainer.Visibility = Visibility.Visible;
                    this.uniformPriceGridContainer.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.uniformPriceGridContainer.Rows = this.detachedFXBoard.Rows;
                    this.uniformPriceGridContainer.Columns = this.detachedFXBoard.Columns;
                    this.uniformPriceGridContainer.Visibility = Visibility.Visible;
                    this.wrapPanelPriceGridContainer.Visibility = Visibility.Collapsed;
                }
                IsAutoArrangeOn = this.detachedFXBoard.IsAutoArrangeOn;
            }
            else
            {
                this.detachedFXBoard = new PrineLia.UI.DetachedFXBoard();

                // The cell size comes from the first attached slot, rounded up and increased by 4.
                // For example, 250.4x104.2 gives 255x109, and the window is twice that in each
                // direction, 510x218.
                Size FXPriceGridSize = new Size(GetRoundedValue(this.radTransition1.ActualWidth) + 4,
                                                    GetRoundedValue(this.radTransition1.ActualHeight) + 4);

                DetachableWindowSize = new Size(FXPriceGridSize.Width * 2, FXPriceGridSize.Height * 2);

                foreach (FXPriceGrid FXPriceGridObj in FXPriceGrids)
                {
                    Border FXPriceGridBorder = new Border();
                    FXPriceGridObj.Padding = new Thickness(2);
                    FXPriceGridObj.ChangeRemoveCcyPairOption(Visibility.Visible);

                    FXPriceGridBorder.Child = FXPriceGridObj;
                    FXPriceGridBorder.MinHeight = FXBoardView.CELL_MIN_HEIGHT;
                    FXPriceGridBorder.MinWidth = FXBoardView.CELL_MIN_WIDTH;
                    FXPriceGridBorder.Height = FXPriceGridSize.Height;
                    FXPriceGridBorder.Width = FXPriceGridSize.Width;
                    wrapPanelPriceGridContainer.Children.Add(FXPriceGridBorder);
                }

                this.wrapPanelPriceGridContainer.Visibility = Visibility.Visible;
                this.uniformPriceGridContainer.Visibility = Visibility.Collapsed;
                IsAutoArrangeOn = true;
            }

            //Make minsize = 0,0
            this.MinWidth = 0;
            // The detached containers size themselves, so the attached minimum from SetMinSize is
            // dropped until Attach sets it again.
            this.MinHeight = 0;

            this.priceGridContainer.Visibility = Visibility.Collapsed;

            this.detachableGridContainer.Visibility = Visibility.Visible;

            // From here on GetPriceGrids reads the detached containers through FXBoardMediator.
            this.attached = false;

            // The private toggle runs while super-sized, so it animates the collapsed rows and
            // columns back and resets the indices to -1.
            if (this.superSizeMode)
            {
                SetSuperSizeState(this.superSizedGridRowIndex, this.superSizedGridColumnIndex);    
            }
            return DetachableWindowSize;
        }

        /// <summary>
        /// Saves the detached board state first, then moves up to four grids from the active
        /// container back into the fixed slots with padding and size reset. The borders are emptied
        /// and removed; any borders past the fourth are removed as well, and their grids are not
        /// placed in a slot. Empty slots are filled from the hidden grids in order. Finally the
        /// attached minimum size and container visibility are restored.
        /// </summary>
        public void Attach()
        {
            // This has to run before the borders are removed, because it reads their sizes and
            // children to record the board that the next Detach or GetLayoutDetails will use.
            SaveDetachedFXBoard();

            List<FXPriceGrid> FXPriceGrids = new List<FXPriceGrid>(MAX_FXPRICEGRID_COUNT);

            Border[] FXPriceGridBorders = null;

            if (this.FXBoardMediator.IsAutoArrangeOn)
                FXPriceGridBorders = this.wrapPanelPriceGridContainer.Children.OfType<Border>().ToArray();
            else
                FXPriceGridBorders = this.uniformPriceGridContainer.Children.OfType<Border>().ToArray();

            //Restore the original size of the FXPriceGrids
            foreach (Border FXPriceGridBorder in FXPriceGridBorders)
            {
                if (FXPriceGrids.Count < MAX_FXPRICEGRID_COUNT)
                {
                    FXPriceGrid FXPriceGridObj = FXPriceGridBorder.Child as FXPriceGrid;
                    FXPriceGridObj.Padding = new Thickness(0);
                    // NaN clears any explicit size so the grid stretches to fill its transition
                    // slot again.
                    FXPriceGridObj.Height = double.NaN;
                    FXPriceGridObj.Width = double.NaN;

                    FXPriceGrids.Add(FXPriceGridObj);
                }

                //Remove from the Parent
                if (this.FXBoardMediator.IsAutoArrangeOn)
                    this.wrapPanelPriceGridContainer.Children.Remove(FXPriceGridBorder);
                else
                    this.uniformPriceGridContainer.Children.Remove(FXPriceGridBorder);

                // Clearing the child frees the grid from the Border so it can become the content
                // of a transition control.
                FXPriceGridBorder.Child = null;
            }

            for (int i = 0; i < FXPriceGrids.Count; i++)
            {
                FXPriceGrids[i].ChangeRemoveCcyPairOption(Visibility.Collapsed);
                this.fxPriceGrids[i] = FXPriceGrids[i];
                this.transitionCtrls[i].Content = this.fxPriceGrids[i];
            }

            //Not Necessary but fine..
            if (this.transitionCtrls.Count() != FXPriceGrids.Count())
            {
                // Slot i takes hidden grid i minus the number of visible grids, e.g. 2 visible
                // grids put hidden grids 0 and 1 into slots 2 and 3. This needs enough hidden
                // grids to fill every remaining slot.
                for (int i = FXPriceGrids.Count; i < this.transitionCtrls.Count(); i++)
                {
                    FXPriceGrid FXPriceGridObj = this.detachedFXBoard.HiddenFXPriceGrids[i - FXPriceGrids.Count];
                    FXPriceGridObj.ChangeRemoveCcyPairOption(Visibility.Collapsed);
                    this.fxPriceGrids[i] = FXPriceGridObj;
                    this.transitionCtrls[i].Content = this.fxPriceGrids[i];
                }
            }

            this.SetMinSize();

            this.wrapPanelPriceGridContainer.Visibility = Visibility.Collapsed;
            this.uniformPriceGridContainer.Visibility = Visibility.Collapsed;

            this.detachableGridContainer.Visibility = Visibility.Collapsed;

            this.priceGridContainer.Visibility = Visibility.Visible;

            this.attached = true;
        }

        /// <summary>
        /// Detached only. It reuses the first hidden grid if there is one; otherwise it creates a
        /// grid for the first favourite pair not already open. It wraps the grid in a Border,
        /// places it in the active container and reports new view ids. NewRowAdded is set when the
        /// board was full before the add. It returns false with a display message when no pair is
        /// left or on error.
        /// </summary>
        public bool AddCcyPair(bool IsAutoArrangeOn, out bool NewRowAdded, out string ErrorMsg)
        {
            if (this.attached == true) throw new NotSupportedException("AddCcyPair is not supported when Board is in attached mode");

            bool IsCcyAdded = true;
            ErrorMsg = string.Empty;
            NewRowAdded = false;

            List<string> ViewIds = new List<string>();

            try
            {
                FXPriceGrid FXPriceGridObj = null;

                //First check if any of the Price grid is already hidden
                if (this.detachedFXBoard.HiddenFXPriceGrids.Count > 0)
                {
                    FXPriceGridObj = this.detachedFXBoard.HiddenFXPriceGrids[0];
                    FXPriceGridObj.ChangeRemoveCcyPairOption(Visibility.Visible);
                    this.detachedFXBoard.HiddenFXPriceGrids.Remove(FXPriceGridObj);
                }
                else
                {
                    List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();

                    // Compares combo text of the open grids with the favourites, so a favourite
                    // counts as open only when its text matches exactly.
                    List<string> AlreadOpenedCcyPairs = FXPriceGrids.Select(i => i.CcyPairCombo.Text).ToList<string>();
                    List<string> FavouriteCcyPairs = userOptions.FXIOptionsObj.GetCcyPairList();

                    var NewCcyPairs = FavouriteCcyPairs.Except(AlreadOpenedCcyPairs);
                    if (NewCcyPairs.Count() > 0)
                    {
                        string NewCcyPair = NewCcyPairs.FirstOrDefault();
                        CurrencyPair CurrencyPairObj = new CurrencyPair(NewCcyPair);

                        FXPriceGridObj = this.GetNewFXPriceGrid();
                        // Detached grids get the remove-pair option because this.attached is false
                        // here.
                        this.Initialize(FXPriceGridObj, this.attached);
                        FXPriceGridObj.LoadData(NewCcyPair, CurrencyPairObj.BaseCurrency, string.Empty);

                        Dictionary<int, string> FXPriceGridViewId = FXPriceGridObj.GetViewIds();

                        if (FXPriceGridViewId != null && FXPriceGridViewId.Count > 0)
                        {
                            ViewIds.AddRange(FXPriceGridViewId.Values);
                        }
                    }
                }

                if (FXPriceGridObj != null)
                {
                    PriceGridMatrix PriceGridMatrix = this.GetPriceGridMatrix();

                    int FXPriceGridCount = this.GetFXPriceGridCount();
                    int Cells = PriceGridMatrix.Rows * PriceGridMatrix.Columns;

                    //If this is true we need to add a new row while in auto arrange mode
                    //In fill box mode we need to change UniGrid.Row value
                    if (Cells == FXPriceGridCount)
                    {
                        NewRowAdded = true;
                    }

                    // Taken from the first existing Border, so every cell added in wrap-panel mode
                    // matches the size of the existing cells.
                    Size FXPriceGridSize = this.GetFXPriceGridSize();

                    Border FXPriceGridBorder = new Border();
                    FXPriceGridObj.Padding = new Thickness(2);
                    FXPriceGridBorder.Child = FXPriceGridObj;

                    if (IsAutoArrangeOn)
                    {
                        FXPriceGridBorder.Height = FXPriceGridSize.Height;
                        FXPriceGridBorder.Width = FXPriceGridSize.Width;
                        this.wrapPanelPriceGridContainer.Children.Add(FXPriceGridBorder);
                    }
                    else
                    {
                        // In the uniform grid, cells size to their share of the grid, so any
                        // explicit size is cleared.
                        FXPriceGridBorder.Height = double.NaN;
                        FXPriceGridBorder.Width = double.NaN;
                        if (NewRowAdded == true) this.uniformPriceGridContainer.Rows++;

                        this.uniformPriceGridContainer.Children.Add(FXPriceGridBorder);
                    }

                    if (ViewsChanged != null && ViewIds.Count > 0)
                    {
                        ViewsChangedEventArgs args = new ViewsChangedEventArgs()
                        {
                            EventType = ViewsChangedEventType.ADDED,
                            NewViewIds = ViewIds
                        };

                        ViewsChanged(this, args);
                    }

                    this.SetFocus();
                }
                else
                {
                    IsCcyAdded = false;
                    ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("INFO_ADD_CCY_NOT_AVAILABLE");
                }


            }
            catch (Exception ex)
            {
                ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ERROR_ADD_CCY_PAIR");
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception", ex);
                IsCcyAdded = false;
            }

            return IsCcyAdded;
        }

        /// <summary>
        /// Detached only, and only while more than one grid remains. It removes the grid's Border
        /// from the active container, shrinks the matrix when a row or column empties, and keeps
        /// the grid in the hidden list so AddCcyPair can bring it back. It returns false with a
        /// display message when only one grid is left or on error.
        /// </summary>
        public bool RemoveCcyPair(FXPriceGrid FXPriceGrid, bool IsAutoArrangeOn, out bool IsRowDeleted, out bool IsColumnDeleted, out string ErrorMsg)
        {
            if (this.attached == true) throw new NotSupportedException("RemoveCcyPair is not supported when Board is in attached mode");

            IsRowDeleted = false;
            IsColumnDeleted = false;
            ErrorMsg = string.Empty;
            bool IsCcyRemoved = true;

            try
            {
                int FXPriceGridCount = this.GetFXPriceGridCount();

                if (FXPriceGridCount > 1)
                {
                    // The grid's parent is expected to be the Border created by Detach or
                    // AddCcyPair; the container removes the Border, not the grid.
                    Border ContentBorder = FXPriceGrid.Parent as Border;

                    //Remove from the Parent
                    if (IsAutoArrangeOn)
                        this.wrapPanelPriceGridContainer.Children.Remove(ContentBorder);
                    else
                        this.uniformPriceGridContainer.Children.Remove(ContentBorder);

                    ContentBorder.Child = null;

                    PriceGridMatrix PriceGridMatrix = this.GetPriceGridMatrix();
                    int NumberOfCells = PriceGridMatrix.Rows * PriceGridMatrix.Columns;

                    FXPriceGridCount = this.GetFXPriceGridCount();

                    // A row has emptied when the remaining count equals the cells minus one row.
                    // For example, 3 rows by 2 columns is 6 cells, so 4 remaining grids drop a
                    // row. In the uniform grid the row count is lowered; in wrap-panel mode only
                    // the flag is set.
                    if (PriceGridMatrix.Rows > 1 && FXPriceGridCount == NumberOfCells - PriceGridMatrix.Columns)
                    {
                        if (IsAutoArrangeOn == false)
                            this.uniformPriceGridContainer.Rows -= 1;

                        IsRowDeleted = true;
                    }

                    //Remove Column when only 1 row is there
                    if (PriceGridMatrix.Rows == 1)
                    {
                        if (IsAutoArrangeOn == false)
                            this.uniformPriceGridContainer.Columns -= 1;

                        IsColumnDeleted = true;
                    }

                    this.detachedFXBoard.HiddenFXPriceGrids.Add(FXPriceGrid);

                    this.SetFocus();
                }
                else
                {
                    ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("INFO_REMOVE_CCY_PAIR_LEAST");
                    IsCcyRemoved = false;
                }
            }
            catch (Exception ex)
            {
                ErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ERROR_REMOVE_CCY_PAIR");
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXBoardView.RemoveCcyPair", ex);
                IsCcyRemoved = false;
            }

            return IsCcyRemoved;
        }

        /// <summary>
        /// Detached only. It reads the rendered size of the first Border in the active container,
        /// so the container must hold at least one Border that has already been laid out.
        /// </summary>
        public Size GetFXPriceGridSize()
        {
            if (this.attached == true) throw new NotSupportedException("GetFXPriceGridSize is not supported when Board is in attached mode");

            Border TempBorder = null;

            if (this.FXBoardMediator.IsAutoArrangeOn)
                TempBorder = this.wrapPanelPriceGridContainer.Children[0] as Border;
            else
                TempBorder = this.uniformPriceGridContainer.Children[0] as Border;


            return new Size(TempBorder.ActualWidth, TempBorder.ActualHeight);
        }

        /// <summary>
        /// Counts the children of whichever detached container FXBoardMediator marks as active.
        /// While attached this count is not the number of slot grids.
        /// </summary>
        public int GetFXPriceGridCount()
        {
            int Children;

            if (this.FXBoardMediator.IsAutoArrangeOn)
                Children = this.wrapPanelPriceGridContainer.Children.Count;
            else
                Children = this.uniformPriceGridContainer.Children.Count;

            return Children;
        }

        /// <summary>
        /// In wrap-panel mode rows and columns are derived by dividing the panel size by the cell
        /// size and rounding. For example, a 504x210 panel with 252x105 cells gives 2 rows and 2
        /// columns. In uniform-grid mode they are read directly from the grid.
        /// </summary>
        public PriceGridMatrix GetPriceGridMatrix()
        {
            PriceGridMatrix PriceGridMatrix = new PriceGridMatrix();

            if (this.FXBoardMediator.IsAutoArrangeOn)
            {
                Size FXPriceGridSize = this.GetFXPriceGridSize();

                PriceGridMatrix.Rows = (int)Math.Round(this.wrapPanelPriceGridContainer.ActualHeight / FXPriceGridSize.Height, 0);
                PriceGridMatrix.Columns = (int)Math.Round(this.wrapPanelPriceGridContainer.ActualWidth / FXPriceGridSize.Width, 0);
            }
            else
            {
                PriceGridMatrix.Rows = this.uniformPriceGridContainer.Rows;
                PriceGridMatrix.Columns = this.uniformPriceGridContainer.Columns;
            }

            return PriceGridMatrix;
        }

        public Size GetWrapPenelSize()
        {
            return new Size(this.wrapPanelPriceGridContainer.ActualWidth, this.wrapPanelPriceGridContainer.ActualHeight);
        }

        /// <summary>
        /// Detached only; moves every Border between the two containers. Switching to wrap-panel
        /// mode fixes each cell at its current size rounded up and returns the panel size the
        /// uniform shape needs. Switching to uniform mode computes rows and columns from the wrap
        /// panel before moving the cells, then clears their fixed sizes; in that direction it
        /// returns an empty Size.
        /// </summary>
        public Size ArrangeFXPriceGrids(bool IsAutoArrangeOn)
        {
            if (this.attached == true) throw new NotSupportedException("ArrangeFXPriceGrids is not supported when Board is in attached mode");

            Size AutoArrangeSize = new Size();

            if (IsAutoArrangeOn)
            {
                Border[] FXPriceGridBorders = this.uniformPriceGridContainer.Children.OfType<Border>().ToArray();

                foreach (Border TempBorder in FXPriceGridBorders)
                {
                    // Each cell is given its current rendered size, rounded up, as a fixed size,
                    // so it keeps that size in the wrap panel.
                    TempBorder.Height = GetRoundedValue(TempBorder.ActualHeight);
                    TempBorder.Width = GetRoundedValue(TempBorder.ActualWidth);

                    TempBorder.MinHeight = FXBoardView.CELL_MIN_HEIGHT;
                    TempBorder.MinWidth = FXBoardView.CELL_MIN_WIDTH;

                    this.uniformPriceGridContainer.Children.Remove(TempBorder);
                    this.wrapPanelPriceGridContainer.Children.Add(TempBorder);
                }

                // For example, 2 columns by 2 rows of 255x109 cells gives 510x218 for the wrap
                // panel.
                AutoArrangeSize.Width = this.uniformPriceGridContainer.Columns * ((this.wrapPanelPriceGridContainer.Children[0] as Border).Width);
                AutoArrangeSize.Height = this.uniformPriceGridContainer.Rows * ((this.wrapPanelPriceGridContainer.Children[0] as Border).Height);

                this.uniformPriceGridContainer.Visibility = Visibility.Collapsed;
                this.wrapPanelPriceGridContainer.Visibility = Visibility.Visible;
            }
            else
            {
                Border[] FXPriceGridBorders = this.wrapPanelPriceGridContainer.Children.OfType<Border>().ToArray();

                //Ex: Grid.row = 2, Grid.Column =2, Wrap panel width = 504, height = 210
                PriceGridMatrix PriceGridMatrix = new PriceGridMatrix();
                // This runs before the Borders leave the wrap panel, because it needs the panel's
                // and the first cell's rendered sizes; at least one Border must be present.
                PriceGridMatrix.Rows = (int)Math.Round(this.wrapPanelPriceGridContainer.ActualHeight / FXPriceGridBorders[0].ActualHeight,0);
                PriceGridMatrix.Columns = (int)Math.Round(this.wrapPanelPriceGridContainer.ActualWidth / FXPriceGridBorders[0].ActualWidth,0);

                foreach (Border TempBorder in FXPriceGridBorders)
                {
                    TempBorder.Height = double.NaN;
                    TempBorder.Width = double.NaN;

                    TempBorder.MinHeight = FXBoardView.CELL_MIN_HEIGHT;
                    TempBorder.MinWidth = FXBoardView.CELL_MIN_WIDTH;

                    this.wrapPanelPriceGridContainer.Children.Remove(TempBorder);

                    this.uniformPriceGridContainer.Children.Add(TempBorder);
                }

                this.wrapPanelPriceGridContainer.Visibility = Visibility.Collapsed;
                this.uniformPriceGridContainer.Visibility = Visibility.Visible;

                this.uniformPriceGridContainer.Rows = PriceGridMatrix.Rows;
                this.uniformPriceGridContainer.Columns = PriceGridMatrix.Columns;
            }

            this.SetFocus();

            return AutoArrangeSize;
        }

        public void SetMinSize(Size MinSize)
        {
            this.MinHeight = MinSize.Height;
            this.MinWidth = MinSize.Width;
        }

        #endregion Detachable Implementation

        #region Private method

        /// <summary>
        /// Creates the four attached grids with their event subscriptions, places them in the
        /// transition controls, and creates one builder of each kind for the view's lifetime. Focus
        /// is deferred to the Loaded event.
        /// </summary>
        private void Initialize()
        {
            this.rfsRequestUpdateEventHandler = new EventHandler<RFSRequestUpdateEventArgs>(OnRFSRequestUpdated);

            // The array literal must list exactly MAX_FXPRICEGRID_COUNT controls, or the declared
            // size would not match and the code would not compile.
            this.transitionCtrls = new RadTransitionControl[MAX_FXPRICEGRID_COUNT] { this.radTransition1, this.radTransition2, this.radTransition3, this.radTransition4 };

            this.fxPriceGrids = new FXPriceGrid[MAX_FXPRICEGRID_COUNT];

            for (int i = 0; i < MAX_FXPRICEGRID_COUNT; i++)
            {
                FXPriceGrid FXPriceGridObj = this.GetNewFXPriceGrid();
                SubscribeFXPriceGridEvent(FXPriceGridObj);

                this.fxPriceGrids[i] = FXPriceGridObj;
                this.transitionCtrls[i].Content = this.fxPriceGrids[i];
            }

            this.orderRequestBuilder = new FXBoardOrderRequestBuilder();
            this.midRateOrderRequestBuilder = new FXBoardMidRateOrderRequestBuilder();
            this.quickOrderRequestBuilder = new FXBoardQuickOrderRequestBuilder();
            this.rfsTradeRequestBuilder = new FXBoardRFSTradeRequestBuilder();

            this.Loaded += new RoutedEventHandler(OnFXBoardViewLoaded);
        }

        /// <summary>
        /// Removes every handler before adding it again, in a finally block, so calling this more
        /// than once on the same grid never stacks duplicate subscriptions, and the adds run even
        /// if a removal throws.
        /// </summary>
        private void SubscribeFXPriceGridEvent(FXPriceGrid FXPriceGridObj)
        {
            if (FXPriceGridObj == null) return;

            try
            {
                FXPriceGridObj.DealingViewConfigUpdated -= new DealingViewConfigUpdateEventHandler(OnDealingViewConfigUpdated);
                FXPriceGridObj.PriceControlClick -= new EventHandler<PriceControlClickEventArgs>(OnPriceControlClick);
                FXPriceGridObj.CcyPairLinkUpdated -= new EventHandler<CcyPairLinkEventArgs>(OnCcyPairLinkUpdated);
                FXPriceGridObj.MidRateOrderRequested -= new EventHandler<MidRateOrderRequestEventArgs>(OnMidRateOrderRequested);
                FXPriceGridObj.QuickOrderControlOrderRequested -= new EventHandler<QuickOrderRequestEventArgs>(OnQuickOrderControlOrderRequested);
                FXPriceGridObj.ZoomButtonTogged -= new FXPriceGrid.PriceGridControlStateEventHandler(this.OnZoomButtonTogged);
                FXPriceGridObj.CancelRFSPriceClick -= new CancelRFSPriceEventHandler(this.OnCancelRFSPriceClick);
                FXPriceGridObj.RFSPriceRequested -= new EventHandler<RFSPriceRequestEventArgs>(this.OnRFSPriceRequested);

                FXPriceGridObj.RemoveCcyPairClicked -= new EventHandler(OnRemoveCcyPairClicked);
            }
            finally
            {
                FXPriceGridObj.DealingViewConfigUpdated += new DealingViewConfigUpdateEventHandler(OnDealingViewConfigUpdated);
                FXPriceGridObj.PriceControlClick += new EventHandler<PriceControlClickEventArgs>(OnPriceControlClick);
                FXPriceGridObj.CcyPairLinkUpdated += new EventHandler<CcyPairLinkEventArgs>(OnCcyPairLinkUpdated);
                FXPriceGridObj.MidRateOrderRequested += new EventHandler<MidRateOrderRequestEventArgs>(OnMidRateOrderRequested);
                FXPriceGridObj.QuickOrderControlOrderRequested += new EventHandler<QuickOrderRequestEventArgs>(OnQuickOrderControlOrderRequested);

                FXPriceGridObj.ZoomButtonTogged += new FXPriceGrid.PriceGridControlStateEventHandler(this.OnZoomButtonTogged);
                FXPriceGridObj.CancelRFSPriceClick += new CancelRFSPriceEventHandler(this.OnCancelRFSPriceClick);
                FXPriceGridObj.RFSPriceRequested += new EventHandler<RFSPriceRequestEventArgs>(this.OnRFSPriceRequested);

                FXPriceGridObj.RemoveCcyPairClicked += new EventHandler(OnRemoveCcyPairClicked);
            }
        }

        /// <summary>
        /// Prepares a grid created after login with the same state the attached grids got: label
        /// permissions, mid-order entry and the additional price display from the advanced-trading
        /// flag. The remove-pair button shows only on detached grids.
        /// </summary>
        private void Initialize(FXPriceGrid FXPriceGrid, bool Attached)
        {
            if (FXPriceGrid == null) return;

            FXPriceGrid.InitializePostLogin();
            FXPriceGrid.DisplayBuySellLabels(AppData.UserPermissionsObj.DisplayBuySellLabelsInPriceControls || AppData.UserPermissionsObj.DisplayBidOfferLabelsInPriceControls);
            FXPriceGrid.EnableMidOrderEntry(AppData.IsAdvanceTradingEnabled);
            FXPriceGrid.EnableAdditionalPriceDisplay = AppData.IsAdvanceTradingEnabled;

            if (Attached == false)
            {
                FXPriceGrid.ChangeRemoveCcyPairOption(Visibility.Visible);

            }
            else
            {
                FXPriceGrid.ChangeRemoveCcyPairOption(Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Attached mode returns a copy of the four slot grids. Detached mode returns the grids
        /// inside the Borders of the active container, in child order. It returns null when
        /// detached and FXBoardMediator is unset.
        /// </summary>
        private List<FXPriceGrid> GetPriceGrids()
        {
            List<FXPriceGrid> FXPriceGrids = null;

            if (this.attached)
            {
                FXPriceGrids = this.fxPriceGrids.ToList();
            }
            else if (FXBoardMediator != null)
            {
                if (FXBoardMediator.IsAutoArrangeOn)
                    FXPriceGrids = this.wrapPanelPriceGridContainer.Children.OfType<Border>().
                                    Select<Border, FXPriceGrid>(i => i.Child as FXPriceGrid).ToList<FXPriceGrid>();
                else
                    FXPriceGrids = this.uniformPriceGridContainer.Children.OfType<Border>().
                                                            Select<Border, FXPriceGrid>(i => i.Child as FXPriceGrid).ToList<FXPriceGrid>();
            }

            return FXPriceGrids;
        }

        /// <summary>
        /// Builds a subscribed and initialised detached grid from a saved entry. If the stored
        /// amount cannot be formatted, the error is logged and the raw stored text is passed to
        /// LoadData.
        /// </summary>
        private FXPriceGrid GetDetachedFXPriceGrid(CcyPairTenor CcyPairTenor)
        {
            FXPriceGrid FXPriceGridObj = new FXPriceGrid();
            this.SubscribeFXPriceGridEvent(FXPriceGridObj);
            this.Initialize(FXPriceGridObj, false);

            string CcyPairName = CcyPairTenor.CcyPairName;

            string DealtAmount = CcyPairTenor.DealtAmount;

            if (!string.IsNullOrWhiteSpace(DealtAmount))
            {
                try
                {
                    DealtAmount = FormatterBase.Instance.GetFormattedAmountFromCultureInvariant(CcyPairTenor.DealtAmount);
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Failed to get fromatted amount", ex);
                }
            }
            string DealtCcy = CcyPairTenor.DealtCcy;
            FXPriceGridObj.LoadData(CcyPairName, DealtCcy, DealtAmount);
            return FXPriceGridObj;
        }

        /// <summary>
        /// Builds a new subscribed grid carrying the source grid's pair, amount text and dealt
        /// currency, with the remove-pair option set by the attached argument.
        /// </summary>
        private FXPriceGrid GetFXPriceGridClone(FXPriceGrid FXPriceGrid, bool Attached)
        {
            FXPriceGrid FXPriceGridClone = new FXPriceGrid();

            this.SubscribeFXPriceGridEvent(FXPriceGridClone);
            this.Initialize(FXPriceGridClone, Attached);

            string CcyPairName = FXPriceGrid.CcyPairCombo.Text;
            string DealtAmount = FXPriceGrid.OrderAmountCombo.Text;
            string DealtCcy = FXPriceGrid.DealtCcyButton.Content as string;

            FXPriceGridClone.LoadData(CcyPairName, DealtCcy, DealtAmount);
            return FXPriceGridClone;
        }

        /// <summary>
        /// The new grid is subscribed but not initialised with permissions; callers that run after
        /// login call Initialize(FXPriceGrid, bool) separately.
        /// </summary>
        private FXPriceGrid GetNewFXPriceGrid()
        {
            FXPriceGrid FXPriceGridObj = new FXPriceGrid();
            SubscribeFXPriceGridEvent(FXPriceGridObj);
            return FXPriceGridObj;
        }

        /// <summary>
        /// Minimum size comes from the attached container's row and column counts. For example, 2
        /// columns and 2 rows give a width of 2 * 250 + 2 * 4 = 508 and a height of 2 * 105 + 2 * 4
        /// = 218.
        /// </summary>
        private void SetMinSize()
        {
            int MinWidth = priceGridContainer.ColumnDefinitions.Count * SUPER_SIZE_MODE_TOGGLE_INTERVAL + priceGridContainer.ColumnDefinitions.Count * MARGIN_BETWEEN_CONTROLS;
            int MinHeight = priceGridContainer.RowDefinitions.Count * 105 + priceGridContainer.RowDefinitions.Count * MARGIN_BETWEEN_CONTROLS;

            this.MinWidth = MinWidth;
            this.MinHeight = MinHeight;
        }

        /// <summary>
        /// Toggles super-size. On entering, every other row and column animates from 1* to 0*,
        /// leaving only the chosen cell visible. On leaving, they animate from 0* back to 1*, and
        /// the stored indices reset to -1. The mode flag flips even if an animation fails, because
        /// that failure is only logged.
        /// </summary>
        private void SetSuperSizeState(int SuperSizeRowIndex, int SuperSizeColumnIndex)
        {
            this.superSizedGridRowIndex = SuperSizeRowIndex;
            this.superSizedGridColumnIndex = SuperSizeColumnIndex;

            try
            {
                for (int row = 0; row < this.priceGridContainer.RowDefinitions.Count; row++)
                {
                    if (row != SuperSizeRowIndex)
                    {
                        GridLengthAnimation HeightAnimation = new GridLengthAnimation();
                        // The From and To values depend on the mode before it is flipped below, so
                        // the same code collapses when entering and expands when leaving.
                        HeightAnimation.From = new GridLength(this.superSizeMode ? 0 : 1, GridUnitType.Star);
                        HeightAnimation.To = new GridLength(this.superSizeMode ? 1 : 0, GridUnitType.Star);
                        HeightAnimation.Duration = new TimeSpan(0, 0, 0, 0, SUPER_SIZE_MODE_TOGGLE_INTERVAL);

                        this.priceGridContainer.RowDefinitions[row].BeginAnimation(RowDefinition.HeightProperty, HeightAnimation);
                    }
                }

                for (int column = 0; column < this.priceGridContainer.ColumnDefinitions.Count; column++)
                {
                    if (column != SuperSizeColumnIndex)
                    {
                        GridLengthAnimation WidthAnimation = new GridLengthAnimation();
                        WidthAnimation.From = new GridLength(this.superSizeMode ? 0 : 1, GridUnitType.Star);
                        WidthAnimation.To = new GridLength(this.superSizeMode ? 1 : 0, GridUnitType.Star);
                        WidthAnimation.Duration = new TimeSpan(0, 0, 0, 0, SUPER_SIZE_MODE_TOGGLE_INTERVAL);

                        this.priceGridContainer.ColumnDefinitions[column].BeginAnimation(ColumnDefinition.WidthProperty, WidthAnimation);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.EXCEPTION, "Exception in PrineLia.UI.FXBoardView.SetSuperSizeState", ex);
            }

            this.superSizeMode = !this.superSizeMode;

            if (this.superSizeMode == false)
            {
                this.superSizedGridRowIndex = -1;
                this.superSizedGridColumnIndex = -1;
            }
        }

        /// <summary>
        /// Blocks order handling while an active-order query is running and tells the user in the
        /// owner panel's message area. ownerWindow is set in InitializePostLogin, so this needs
        /// login setup to have run.
        /// </summary>
        private bool ActiveOrderQueryInProgress()
        {
            //Dont allow Order processing when FXO Active order query is in progress.
            if (AppData.ActiveOrderQueryIsInProgress)
            {
                ownerWindow.DisplayMessage(MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ORDER_NOT_SUBMITTED"), MesssageDisplayTypes.ERROR);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Restarts a grid's transition: it clears the content with zero duration, then sets the
        /// same grid back with the normal duration so the animation plays. Grids not hosted in a
        /// transition control, as in detached mode, are skipped.
        /// </summary>
        private void AnimatePriceGrid(FXPriceGrid FXPriceGridObj)
        {
            RadTransitionControl TransitionCtrl = FXPriceGridObj.Parent as RadTransitionControl;

            if (TransitionCtrl == null) return;

            //Set Duration TimeSpan to Zero To Allow Transition to happen when the control is set to new place holder
            TransitionCtrl.Duration = new TimeSpan(0);
            TransitionCtrl.Content = null;

            TransitionCtrl.Duration = new TimeSpan(0, 0, 0, 0, PRICE_GRID_ANIMATION_PERIOD);
            TransitionCtrl.Content = FXPriceGridObj;
        }

        /// <summary>
        /// Rounds up for positive values: 108.3 rounds to 108, which is below the input, so it
        /// returns 109; 108.6 gives 109; 108 stays 108.
        /// </summary>
        private double GetRoundedValue(double Value)
        {
            double Result = Math.Round(Value, 0);

            if (Result < Value) Result++;
            return Result;
        }

        /// <summary>
        /// Copies the live detached arrangement into detachedFXBoard: the first Border's size
        /// rounded up, the current rows and columns, the arrangement mode, and the visible grids in
        /// child order. At least one Border must be present. Hidden grids are not changed here.
        /// </summary>
        private void SaveDetachedFXBoard()
        {
            Border[] FXPriceGridBorders = null;

            PriceGridMatrix PriceGridMatrix = this.GetPriceGridMatrix();

            if (this.FXBoardMediator.IsAutoArrangeOn)
                FXPriceGridBorders = this.wrapPanelPriceGridContainer.Children.OfType<Border>().ToArray();
            else
                FXPriceGridBorders = this.uniformPriceGridContainer.Children.OfType<Border>().ToArray();

            this.detachedFXBoard.Size = new ViewSize((int)this.GetRoundedValue(FXPriceGridBorders[0].ActualWidth),
                                                     (int)this.GetRoundedValue(FXPriceGridBorders[0].ActualHeight));

            this.detachedFXBoard.Rows = PriceGridMatrix.Rows;
            this.detachedFXBoard.Columns = PriceGridMatrix.Columns;
            this.detachedFXBoard.IsAutoArrangeOn = this.FXBoardMediator.IsAutoArrangeOn;

            if (this.detachedFXBoard.FXPriceGrids.Count > 0)
            {
                this.detachedFXBoard.FXPriceGrids.Clear();
            }

            foreach (Border FXPriceGridBorder in FXPriceGridBorders)
            {
                this.detachedFXBoard.FXPriceGrids.Add(FXPriceGridBorder.Child as FXPriceGrid);
            }
        }

        /// <summary>
        /// Saves the amount through GetUnFormattedAmount so the stored value does not depend on the
        /// display format.
        /// </summary>
        private CcyPairTenor GetCcyPairTenor(FXPriceGrid FXPriceGrid)
        {
            return new CcyPairTenor()
            {
                CcyPairName = FXPriceGrid.CcyPairCombo.Text,
                DealtAmount = FormatterBase.Instance.GetUnFormattedAmount(FXPriceGrid.OrderAmountCombo.Text),
                DealtCcy = FXPriceGrid.DealtCcyButton.Content as string
            };
        }
        #endregion Private method

        #region Event Handler
        /// <summary>
        /// Forwards a grid's RFS price request to the shared manager; missing event data is
        /// ignored.
        /// </summary>
        private void OnRFSPriceRequested(object sender, RFSPriceRequestEventArgs e)
        {
            if (e == null || e.RFSPriceRequestObj == null)
                return;

            RFSRequestManager.Instance.SendRFSPriceRequest(e.RFSPriceRequestObj);
        }

        private void OnCancelRFSPriceClick(object sender, string ViewId)
        {
            RFSRequestManager.Instance.CancelRFSPrice(ViewId);
        }

        /// <summary>
        /// The manager can raise updates on another thread, so the handler re-posts itself to the
        /// dispatcher before touching any controls. On the UI thread it finds the first grid that
        /// owns the update's view id, sets its RFS state, replays the transition when a price
        /// arrives, and passes on trade-success and last-look-rejected updates.
        /// </summary>
        private void OnRFSRequestUpdated(object sender, RFSRequestUpdateEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(this.rfsRequestUpdateEventHandler, sender, e);
            }
            else
            {
                List<FXPriceGrid> FXPriceGrids = this.GetPriceGrids();
                foreach (FXPriceGrid FXPriceGridObj in FXPriceGrids)
                {
                    if (FXPriceGridObj != null && FXPriceGridObj.GetViewIds().ContainsValue(e.ViewId))
                    {
                        FXPriceGridObj.SetRFSViewState(e.RFSRequestObj.RequestState);
                        if (e.RFSRequestObj.RequestState == RFSRequestStates.RFS_RECEIVED_PRICE)
                        {
                            AnimatePriceGrid(FXPriceGridObj);
                        }
                        if ((e.RFSRequestObj.RequestState == RFSRequestStates.RFS_TRADE_SUCCESS
                            || e.RFSRequestObj.RequestState == RFSRequestStates.RFS_LAST_LOOK_REJECTED) && this.RFSTradeRequestUpdated != null)
                        {
                            this.RFSTradeRequestUpdated(sender, e);
                        }
                        // View ids are treated as unique per grid, so the search stops at the
                        // first match.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Super-size works only in the attached layout: the grid's parent must be a transition
        /// control, whose row and column pick the cell. Detached grids sit in Borders, so the
        /// handler returns.
        /// </summary>
        void OnZoomButtonTogged(object sender, PriceGridControlStateEventArgs e)
        {
            FXPriceGrid FXPriceGridObj = sender as FXPriceGrid;
            if (FXPriceGridObj == null) return;

            RadTransitionControl TransitionCtrl = FXPriceGridObj.Parent as RadTransitionControl;
            if (TransitionCtrl == null) return;

            int ColumnIndex = Grid.GetColumn(TransitionCtrl);
            int RowIndex = Grid.GetRow(TransitionCtrl);

            this.SetSuperSizeState(RowIndex, ColumnIndex);
        }

        /// <summary>
        /// Removal is handed to the mediator, which knows the current arrangement; without a
        /// mediator the click is ignored.
        /// </summary>
        void OnRemoveCcyPairClicked(object sender, System.EventArgs e)
        {
            if (this.FXBoardMediator != null)
            {
                FXPriceGrid FXPriceGridObj = sender as FXPriceGrid;
                if (FXPriceGridObj != null)
                {
                    this.FXBoardMediator.RemoveCcyPair(FXPriceGridObj);
                }
            }
        }

        void OnDealingViewConfigUpdated(object sender, DealingViewConfigUpdateEventArgs e)
        {
            if (this.DealingViewConfigUpdated != null)
                this.DealingViewConfigUpdated(this, e);
        }

        /// <summary>
        /// In pricing mode, a click builds an order request from the clicked price control and grid
        /// and raises OrderSubmissionRequested. In trading mode, it builds an RFS trade request for
        /// the grid's TODAY_NEXT view and raises RFSTradeRequested. A trade request without a quote
        /// id is logged and dropped. Clicks are ignored while an active-order query runs.
        /// </summary>
        void OnPriceControlClick(object sender, PriceControlClickEventArgs e)
        {
            try
            {
                if (ActiveOrderQueryInProgress()) return;

                if (e == null || e.FXPriceGridObj == null)
                    return;

                if (e.FXPriceGridObj.PriceDisplayMode == PriceDisplayModes.PRICING)
                {
                    OrderRequest OrderRequestObj = this.orderRequestBuilder.GetOrderRequest(e.FXPriceControlBase, e.FXPriceGridObj);

                    if (this.OrderSubmissionRequested != null && OrderRequestObj != null)
                        this.OrderSubmissionRequested(this, new OrderSubmitRequestEventArgs() { OrderRequestObj = OrderRequestObj });
                }
                else if (e.FXPriceGridObj.PriceDisplayMode == PriceDisplayModes.TRADING)
                {
                    string ViewId = GetViewId(e.FXPriceGridObj);
                    //ViewId is blank in case PO is not authorised to trade cross CCYs
                    if (string.IsNullOrEmpty(ViewId))
                    {
                        return;
                    }
                    // The RFS request is looked up by view id, and the trade builder combines it
                    // with the clicked control.
                    RFSRequest RfsRequest = RFSRequestDetails.GetRFSRequestByViewId(ViewId);
                    RFSTradeRequest RfsTradeRequestObj = this.rfsTradeRequestBuilder.GetTradeRequest(e.FXPriceControlBase, RfsRequest);

                    if (RfsTradeRequestObj == null || string.IsNullOrEmpty(RfsTradeRequestObj.RFSQuoteId))
                    {
                        MessageLogger.Instance.LogMessage("RFS: Error occured while creating RFS Trade Request object. RFS trade request not submitted.");
                        return;
                    }

                    if (this.RFSTradeRequested != null)
                    {
                        this.RFSTradeRequested(this, new RFSTradeRequestEventArgs() { RFSTradeRequestObj = RfsTradeRequestObj });
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.EXCEPTION, "Exception in PrineLia.UI.FXBoardView.OnPriceControlClick", ex);
            }
        }

        /// <summary>
        /// Returns the view id the grid registered for the TODAY_NEXT channel, or an empty string
        /// when the grid has none or is null.
        /// </summary>
        private string GetViewId(FXPriceGrid FXPriceGridObj)
        {
            string ViewId = string.Empty;

            if (FXPriceGridObj == null)
                return ViewId;

            Dictionary<int, string> FXPriceGridViewId = FXPriceGridObj.GetViewIds();
            if (FXPriceGridViewId != null && FXPriceGridViewId.ContainsKey((int)TenorPriceChannels.TODAY_NEXT))
            {
                ViewId = FXPriceGridViewId[(int)TenorPriceChannels.TODAY_NEXT];
            }

            return ViewId;
        }

        private void OnCcyPairLinkUpdated(object sender, CcyPairLinkEventArgs e)
        {
            if (this.CcyPairLinkUpdated != null)
                this.CcyPairLinkUpdated(this, e);
        }

        /// <summary>
        /// Builds a mid-rate order from the sending grid and raises it for submission. A null
        /// request, for example from a zero amount or zero mid, raises nothing.
        /// </summary>
        private void OnMidRateOrderRequested(object sender, MidRateOrderRequestEventArgs e)
        {
            try
            {
                if (ActiveOrderQueryInProgress()) return;

                OrderRequest OrderRequestObj = this.midRateOrderRequestBuilder.GetOrderRequest(sender as FXPriceGrid, e);

                if (this.OrderSubmissionRequested != null && OrderRequestObj != null)
                    this.OrderSubmissionRequested(this, new OrderSubmitRequestEventArgs() { OrderRequestObj = OrderRequestObj });
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.EXCEPTION, "Exception in PrineLia.UI.FXBoardView.OnMidRateOrderRequested", ex);
            }
        }

        /// <summary>
        /// Builds a quick order from the sending grid and the accepted price, and raises it for
        /// submission only when the builder returns a request.
        /// </summary>
        private void OnQuickOrderControlOrderRequested(object sender, QuickOrderRequestEventArgs e)
        {
            try
            {
                if (ActiveOrderQueryInProgress()) return;

                OrderRequest OrderRequestObj = this.quickOrderRequestBuilder.GetOrderRequest(sender as FXPriceGrid, e);

                if (this.OrderSubmissionRequested != null && OrderRequestObj != null)
                    this.OrderSubmissionRequested(this, new OrderSubmitRequestEventArgs() { OrderRequestObj = OrderRequestObj });
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.EXCEPTION, "Exception in PrineLia.UI.FXBoardView.OnQuickOrderControlOrderRequested", ex);
            }
        }

        /// <summary>
        /// Focus is set once the view is loaded, because controls that are not in the visual tree
        /// cannot take focus.
        /// </summary>
        private void OnFXBoardViewLoaded(object sender, RoutedEventArgs e)
        {
            this.SetFocus();
        }

        #endregion Event Handler
    }
}

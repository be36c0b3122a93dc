using System;
using System.Collections.Generic;
using System.Linq;

using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;

namespace PrineLia.UI
{
    /// <summary>
    /// Client-side position management (UserPermissions.UseClientSidePositionManagement): keeps the
    /// trades of the session, aggregates them into positions (PositionData) and answers position
    /// subscriptions with the same events and messages the Grid API position feed uses, so
    /// PositionDataStore treats both sources alike.
    /// </summary>
    public class PositionService
    {
        private static PositionService instance;
        private static readonly object instanceLock = new object();

        private readonly object lockObj = new object();
        private readonly List<Trade> trades = new List<Trade>();
        private readonly HashSet<string> tradeKeys = new HashSet<string>();
        private PositionSubscriptionRequest currentSubscription;

        public event PositionSubscriptionResponseEventHandler PositionSubscriptionResponseReceived;
        public event PositionSubscriptionResponseEventHandler PositionUnSubscriptionResponseReceived;
        public event PositionsUpdateEventHandler PositionUpdateAvailable;

        public static PositionService GetInstance()
        {
            if (instance == null)
            {
                lock (instanceLock)
                {
                    if (instance == null)
                        instance = new PositionService();
                }
            }
            return instance;
        }

        /// <summary>A new login starts with no trades and no subscription.</summary>
        public void IntializePostLogin()
        {
            lock (lockObj)
            {
                trades.Clear();
                tradeKeys.Clear();
                currentSubscription = null;
            }
        }

        /// <summary>
        /// Takes a trade into the positions; rejected and already known trades are ignored. While
        /// subscribed, the positions of the trade's pair are published again.
        /// </summary>
        public void Add(Trade TradeObj)
        {
            if (TradeObj == null || TradeObj.Rejected)
                return;

            PositionSubscriptionRequest request;
            lock (lockObj)
            {
                if (!tradeKeys.Add(TradeObj.GetKey()))
                    return;

                trades.Add(TradeObj);
                request = currentSubscription;
            }

            if (request != null && IsInPeriod(TradeObj, request))
                Publish(request, TradeObj.CcyPair);
        }

        public void Subscribe(PositionSubscriptionRequest RequestData)
        {
            if (RequestData == null)
                return;

            lock (lockObj)
            {
                currentSubscription = RequestData;
            }

            if (PositionSubscriptionResponseReceived != null)
                PositionSubscriptionResponseReceived(this, new PositionSubscriptionResponseEventArgs(RequestData, true, RequestData.RequestId, string.Empty));

            Publish(RequestData, null);
        }

        public void CancelSubscription(PositionSubscriptionRequest RequestData)
        {
            if (RequestData == null)
                return;

            lock (lockObj)
            {
                if (currentSubscription != null && currentSubscription.RequestId == RequestData.RequestId)
                    currentSubscription = null;
            }

            if (PositionUnSubscriptionResponseReceived != null)
                PositionUnSubscriptionResponseReceived(this, new PositionSubscriptionResponseEventArgs(RequestData, true, RequestData.AckId, string.Empty));
        }

        /// <summary>
        /// A trade counts for a request when its execution time (trade date with UseTradeDate) lies
        /// in [FromDate, ToDate]; an unset (MinValue) bound is open.
        /// </summary>
        public static bool IsInPeriod(Trade TradeObj, PositionSubscriptionRequest RequestData)
        {
            DateTime time = RequestData.UseTradeDate ? TradeObj.TradeDate : TradeObj.ExecutionTime;

            if (RequestData.FromDate != DateTime.MinValue && time < RequestData.FromDate)
                return false;

            if (RequestData.ToDate != DateTime.MinValue && time > RequestData.ToDate)
                return false;

            return true;
        }

        /// <summary>
        /// Positions of the trades, in execution order: level 1 per currency pair, level 2 per pair
        /// and value date, level 3 per pair, value date and owner (account, trader or organization)
        /// unless the request groups by summary. Parents come before their children, as
        /// PositionDataStore builds the tree top-down.
        /// </summary>
        public static List<PositionMessage> GetPositionMessages(IEnumerable<Trade> Trades, PositionSubscriptionRequest RequestData)
        {
            List<PositionData>[] levels = { new List<PositionData>(), new List<PositionData>(), new List<PositionData>() };
            Dictionary<string, PositionData> positions = new Dictionary<string, PositionData>();

            foreach (Trade tradeObj in Trades.OrderBy(t => t.ExecutionTime))
            {
                string key = tradeObj.CcyPair;
                AddTrade(GetPosition(positions, levels[0], key, tradeObj, 1, RequestData.GroupBy), tradeObj);

                key += "|" + tradeObj.ValueDate.Ticks;
                AddTrade(GetPosition(positions, levels[1], key, tradeObj, 2, RequestData.GroupBy), tradeObj);

                if (RequestData.GroupBy != PositionGroupBy.Summary)
                {
                    PositionData ownerPosition = new PositionData(tradeObj, 3, RequestData.GroupBy);
                    if (!string.IsNullOrEmpty(ownerPosition.AccountOwnerName))
                    {
                        AddTrade(GetPosition(positions, levels[2], key + "|" + ownerPosition.AccountOwnerName, tradeObj, 3, RequestData.GroupBy), tradeObj);
                    }
                }
            }

            List<PositionMessage> messages = new List<PositionMessage>();
            foreach (List<PositionData> level in levels)
            {
                foreach (PositionData position in level)
                {
                    PositionMessage message = position.GetPositionMessage();
                    message.RequestId = RequestData.RequestId;
                    messages.Add(message);
                }
            }
            return messages;
        }

        /// <summary>
        /// Adds one trade (its base amount at its rate) to a position. The trade first closes open
        /// trades of the other side, oldest first; each closed amount realizes
        /// amount x (sell rate - buy rate) in the variable currency, turned into the base currency
        /// at the closing trade's rate. What is left stays open on the trade's side.
        /// </summary>
        public static void AddTrade(PositionData Position, Trade TradeObj)
        {
            decimal amount = Math.Abs(TradeObj.BaseAmount);
            decimal rate = TradeObj.Rate;
            bool isBuy = TradeObj.BuySell == OrderSides.Buy;

            lock (Position.LockObj)
            {
                if (isBuy)
                {
                    Position.NetBuyAmount += amount;
                    Position.NetBuyAmountInTerm += amount * rate;
                    Position.AvgBuyRate = Position.NetBuyAmount != 0 ? Position.NetBuyAmountInTerm / Position.NetBuyAmount : 0;
                }
                else
                {
                    Position.NetSellAmount += amount;
                    Position.NetSellAmountInTerm += amount * rate;
                    Position.AvgSellRate = Position.NetSellAmount != 0 ? Position.NetSellAmountInTerm / Position.NetSellAmount : 0;
                }

                decimal remaining = amount;
                List<TradeData> openTrades = isBuy ? Position.GetClonedSellTrades() : Position.GetClonedBuyTrades();
                foreach (TradeData openTrade in openTrades.Where(t => !t.IsDeleted))
                {
                    if (remaining == 0)
                        break;

                    decimal matched = Math.Min(remaining, openTrade.TradeAmount);
                    decimal termPnL = isBuy ? matched * (openTrade.TradeRate - rate) : matched * (rate - openTrade.TradeRate);
                    if (rate != 0)
                        Position.ClosedPnL += termPnL / rate;

                    openTrade.TradeAmount -= matched;
                    remaining -= matched;

                    if (openTrade.TradeAmount == 0)
                    {
                        openTrade.IsDeleted = true;
                        if (isBuy)
                            Position.RemoveSellTradeData(openTrade);
                        else
                            Position.RemoveBuyTradeData(openTrade);
                    }
                }

                if (remaining > 0)
                {
                    TradeData newTrade = new TradeData() { TradeAmount = remaining, TradeRate = rate };
                    if (isBuy)
                        Position.AddToBuyTrades(newTrade);
                    else
                        Position.AddToSellTrades(newTrade);
                }

                Position.NetOpenPosition = Position.NetBuyAmount - Position.NetSellAmount;
                Position.LongShort = Position.NetOpenPosition > 0 ? "Long" : (Position.NetOpenPosition < 0 ? "Short" : string.Empty);

                List<TradeData> openSide = Position.NetOpenPosition > 0 ? Position.GetClonedBuyTrades() : Position.GetClonedSellTrades();
                decimal openAmount = openSide.Sum(t => t.TradeAmount);
                Position.PositionRate = Position.NetOpenPosition != 0 && openAmount != 0 ? openSide.Sum(t => t.TradeAmount * t.TradeRate) / openAmount : 0;

                decimal totalAmount = Position.NetBuyAmount + Position.NetSellAmount;
                Position.AvgRate = totalAmount != 0 ? (Position.NetBuyAmountInTerm + Position.NetSellAmountInTerm) / totalAmount : 0;
            }
        }

        private static PositionData GetPosition(Dictionary<string, PositionData> Positions, List<PositionData> Level, string Key, Trade TradeObj, int LevelNumber, PositionGroupBy GroupBy)
        {
            PositionData position;
            if (!Positions.TryGetValue(Key, out position))
            {
                position = new PositionData(TradeObj, LevelNumber, GroupBy);
                Positions[Key] = position;
                Level.Add(position);
            }
            return position;
        }

        private void Publish(PositionSubscriptionRequest RequestData, string CcyPair)
        {
            List<Trade> snapshot;
            lock (lockObj)
            {
                snapshot = trades.Where(t => (CcyPair == null || t.CcyPair == CcyPair) && IsInPeriod(t, RequestData)).ToList();
            }

            List<PositionMessage> messages = GetPositionMessages(snapshot, RequestData);
            if (messages.Count > 0 && PositionUpdateAvailable != null)
                PositionUpdateAvailable(this, new PositionsUpdateEventArgs(messages));
        }
    }
}

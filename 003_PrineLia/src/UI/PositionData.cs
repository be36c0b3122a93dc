/*
 * Holds one aggregated FX position row: net buy and sell amounts, average rates, open, closed and
 * mark-to-market P&L, and the market rate to close. It also holds the lists of individual trades
 * behind the row, and GetPositionMessage turns all of this into a PositionMessage. Both
 * constructors create empty buy and sell lists through Initialize. The trade-taking constructor
 * also sets the currency pair and, depending on summary level, the value date and account owner.
 * Each trade list has its own lock, taken by the internal add, remove and copy methods. TradeData
 * is the amount/rate/deleted record stored in those lists, and PositionSession holds a duration
 * kind, start and end times and a display label.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;



namespace PrineLia.UI
{
    public class PositionData 
    {
        private String mtmPNLHomeCcy = String.Empty;
        private decimal positionRate;
        private decimal openPL;
        private decimal marketRateToClose;
        /// <summary>
        /// Exposed through LockObj for callers to lock on; no method in this class locks on it, and
        /// it is separate from the two trade-list locks.
        /// </summary>
        private object lockObj = new object();

        private string groupKey;
        private bool marketPriceAvailable;
        private decimal mtmPL;
        private decimal avgRate;
        /// <summary>
        /// Built from CcyPair by the trade-taking constructor; stays null after the parameterless
        /// constructor until GetPositionMessage creates it.
        /// </summary>
        private CurrencyPair ccyPairObj;
        private List<TradeData> buyTrades;
        private List<TradeData> sellTrades;
        /// <summary>
        /// Separate locks for the buy and sell lists, so a buy update and a sell update on the same
        /// position do not wait for each other.
        /// </summary>
        private object buyTradesLock = new object();
        private object sellTradesLock = new object();

        public decimal NetBuyAmount { get; set; }
        public decimal AvgBuyRate { get; set; }
        public decimal NetSellAmount { get; set; }
        public decimal AvgSellRate { get; set; }
        public decimal NetBuyAmountInTerm { get; set; }
        public decimal NetSellAmountInTerm { get; set; }

        public decimal ClosedPnL { get; set; }

        internal List<TradeData> BuyTrades 
        { 
            get { return buyTrades; }
            set { buyTrades = value; }
        }
            
        internal List<TradeData> SellTrades
        {
            get { return sellTrades; }
            set { sellTrades = value; }
        }
        /// <summary>
        /// This property represents the Ccypair for which the data pertains.
        /// </summary>
        public String CcyPair { get; set; }
        public string GroupKey
        {
            get { return groupKey; }
            set { groupKey = value; }
        }
        public decimal NetOpenPosition { get; set; }
        public decimal PositionRate { get { return positionRate; } set { positionRate = value; } }

        public decimal MarketRateToClose { get { return marketRateToClose; } set { marketRateToClose = value; } }

        public decimal OpenPL { get { return openPL; } set { openPL = value; } }

        public DateTime? ValueDate { get; set; }

        /// <summary>
        /// A position made this way is summary level 1 with no currency pair, value date or owner
        /// set.
        /// </summary>
        public PositionData()
        {
            this.GroupBySummaryLevel = 1;
            Initialize();
        }
        
        /// <summary>
        /// Level decides how much of the trade is copied: level 1 takes only the pair, level 2 adds
        /// the value date, and above 2 the account owner is also set. For example, Level 3 with
        /// Dealer copies the trade's Trader into AccountOwnerName.
        /// </summary>
        public PositionData(Trade TradeObj, int Level, PositionGroupBy GroupBy = default(PositionGroupBy))
        {
            this.CcyPair = TradeObj.CcyPair;
            this.ccyPairObj = new CurrencyPair(this.CcyPair);

            this.GroupBySummaryLevel = Level;
            if (this.GroupBySummaryLevel >= 2)
            {
                this.ValueDate = TradeObj.ValueDate;
            }

            if(this.GroupBySummaryLevel > 2)
            {
                switch (GroupBy)
                {
                    case PositionGroupBy.Customer:
                        this.AccountOwnerName = TradeObj.CustomerAccount;
                        break;
                    case PositionGroupBy.Dealer:
                        this.AccountOwnerName = TradeObj.Trader;
                        break;
                    case PositionGroupBy.Organization:
                        this.AccountOwnerName = TradeObj.CustomerOrg;
                        break;
                    // Any other GroupBy value, including the enum's default, leaves
                    // AccountOwnerName null.
                    default:
                        break;
                }
            }
            Initialize();
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the buy and sell lists, their lock
        /// objects, lockObj and ccyPairObj with the original. Trades added through the clone appear
        /// in the original as well.
        /// </summary>
        public PositionData Clone()
        {
            return this.MemberwiseClone() as PositionData;
        }

        /// <summary>
        /// This method returns the object of type PositionMessage.
        /// </summary>
        public PositionMessage GetPositionMessage()
        {
            PositionMessage currentpositionMessage = new PositionMessage();
            currentpositionMessage.CCYPair = this.CcyPair;
            // The message's ValueDate keeps its own default when this position has no value date,
            // as at summary level 1.
            if (this.ValueDate != null)
            {
                currentpositionMessage.ValueDate = (DateTime)this.ValueDate ;
            }
            currentpositionMessage.LongShort = this.LongShort;
            currentpositionMessage.GroupBySummaryLevel = this.GroupBySummaryLevel;
            // The amount is sent unsigned and the direction travels in LongShort; for example,
            // NetOpenPosition -1,000,000 gives NetAmount 1,000,000.
            currentpositionMessage.NetAmount = Math.Abs(this.NetOpenPosition);
            currentpositionMessage.NetBuyAmount = this.NetBuyAmount;
            currentpositionMessage.AvgBuyRate = this.AvgBuyRate;
            currentpositionMessage.NetSellAmount = this.NetSellAmount;
            currentpositionMessage.AvgSellRate = this.AvgSellRate;
            currentpositionMessage.PositionRate = this.PositionRate;
            currentpositionMessage.AvgRate = this.AvgRate;
            currentpositionMessage.RealizedPNL = this.ClosedPnL; 
            // Creates the currency pair object on demand for positions built with the
            // parameterless constructor, and caches it on this instance.
            if (this.ccyPairObj == null && this.CcyPair != null)
            {
                this.ccyPairObj = new CurrencyPair(this.CcyPair);
            }
            if (this.ccyPairObj != null)
            {
                // P&L is labelled in the pair's base currency.
                currentpositionMessage.PNLCcy = this.ccyPairObj.BaseCurrency;
            }
            currentpositionMessage.AccountOwnerName = this.AccountOwnerName; 
            // Without a market price, unrealized P&L and the close rate are sent as null rather
            // than as the stored decimals, so a missing price is not shown as zero.
            if (!this.marketPriceAvailable)
            {
                currentpositionMessage.UnRealizedPNL = null;
                currentpositionMessage.MarketRateToClose = null;
            }
            else
            {
                currentpositionMessage.UnRealizedPNL = this.OpenPL;
                currentpositionMessage.MarketRateToClose = this.MarketRateToClose;
            }
            currentpositionMessage.SpotMTMPNL = this.MTMPL;
            return currentpositionMessage;
        }

        /// <summary>
        /// Called by both constructors, so the trade lists are never null after construction.
        /// </summary>
        private void Initialize()
        {
            this.buyTrades = new List<TradeData>();
            this.sellTrades = new List<TradeData>();
        }

        #region Thread-safe Trade Collections methods
        internal void AddToBuyTrades(TradeData tradeData)
        {
            lock (this.buyTradesLock)
            {
                this.BuyTrades.Add(tradeData);
            }
        }

        internal void AddToSellTrades(TradeData tradeData)
        {
            lock (this.sellTradesLock)
            {
                this.SellTrades.Add(tradeData);
            }
        }

        /// <summary>
        /// TradeData does not override Equals, so matching is by reference; removing a trade that
        /// is not in the list leaves the list unchanged.
        /// </summary>
        internal void RemoveBuyTradeData(TradeData tradeData)
        {
            lock (this.buyTradesLock)
            {
                if (this.BuyTrades.Contains(tradeData))
                {
                    this.BuyTrades.Remove(tradeData);
                }
            }
        }

        internal void RemoveSellTradeData(TradeData tradeData)
        {
            lock (this.sellTradesLock)
            {
                if (this.SellTrades.Contains(tradeData))
                {
                    this.SellTrades.Remove(tradeData);
                }
            }
        }

        /// <summary>
        /// Returns a new list holding the same TradeData references, copied under the lock. The
        /// caller can iterate it without the lock while other threads add or remove, but property
        /// changes on a TradeData are seen through both lists.
        /// </summary>
        internal List<TradeData> GetClonedBuyTrades()
        {
            List<TradeData> clonedBuyTradesList = new List<TradeData>();
            lock (this.buyTradesLock)
            {
                foreach (TradeData tradeData in this.BuyTrades)
                {
                    clonedBuyTradesList.Add(tradeData);
                }
            }
            return clonedBuyTradesList;
        }

        internal List<TradeData> GetClonedSellTrades()
        {
            List<TradeData> clonedSellTradesList = new List<TradeData>();
            lock (this.sellTradesLock)
            {
                foreach (TradeData tradeData in this.SellTrades)
                {
                    clonedSellTradesList.Add(tradeData);
                }
            }
            return clonedSellTradesList;
        }

        #endregion

        /// <summary>
        /// Decides in GetPositionMessage whether OpenPL and MarketRateToClose are sent or replaced
        /// by null.
        /// </summary>
        public bool MarketPriceAvailable
        {
            get
            {
                return this.marketPriceAvailable;
            }
            set
            {
                this.marketPriceAvailable = value;
            }
        }

        public decimal MTMPL
        {
            get 
            { 
                return this.mtmPL; 
            }
            set 
            {
                this.mtmPL = value;
            }
        }

        public String MTLPNLHomeCcy
        {
            get 
            { 
                return this.mtmPNLHomeCcy; 
            }
            set 
            { 
                this.mtmPNLHomeCcy = value; 
            }
        }

        public decimal AvgRate
        {
            set
            {

                this.avgRate = value;
            }
            get
            {
                return avgRate;
            }
        }
        /// <summary>
        /// 1 for a position from the parameterless constructor, otherwise the Level passed in; 2
        /// and above carry a value date.
        /// </summary>
        public int GroupBySummaryLevel
        {
            get;
            set;
        }

        public string AccountOwnerName
        {
            get;
            set;
        }

        /// <summary>
        /// This property represents the Buy/Sell status of the position.
        /// </summary>
        public string LongShort
        {
            get;
            set;
        }
        /// <summary>
        /// This object is used to provide thread lock over this PositionData object.
        /// </summary>
        public object LockObj { get { return lockObj; } }


    }

    /// <summary>
    /// Plain amount and rate record kept in PositionData's buy and sell lists.
    /// </summary>
    internal class TradeData
    {
        #region Public Methods
        /// <summary>
        /// This method assigns the default values to the given fields.
        /// </summary>
        public TradeData()
        {
            // Zero is already the decimal default; IsDeleted starts false.
            this.TradeAmount = 0;
            this.TradeRate = 0;
        }
        #endregion

        #region Public Properties
        public decimal TradeAmount
        {
            get;
            set;
        }

        public decimal TradeRate
        {
            get;
            set;
        }

        public bool IsDeleted
        {
            get;
            set;
        }
        #endregion
    }

    /// <summary>
    /// This code snippet is part of Timer based Position Session implementation.
    /// </summary>
    internal class PositionSession
    {
        /// <summary>
        /// Stays null unless the start-time constructor builds a Session label or Content is set.
        /// </summary>
        string displayText = null;
        DateTime? startTime = null;
        DateTime? endTime = null;
        PositionDurations positionDuration;

        /// <summary>
        /// No start time and no label are set here.
        /// </summary>
        public PositionSession(PositionDurations Duration)
        {
            positionDuration = Duration;
        }

        /// <summary>
        /// A label is built only for Session durations: the localized PERIOD_SESSION text, " - "
        /// and the start time as HH:mm:ss. For example, a start at 09:30:05 gives that text
        /// followed by " - 09:30:05".
        /// </summary>
        public PositionSession(PositionDurations Duration, DateTime SessionStartTime)
        {
            positionDuration = Duration;
            startTime = SessionStartTime;
            if (string.IsNullOrEmpty(displayText))
            {
                if (this.positionDuration == PositionDurations.Session)
                {
                    displayText = MessageDisplayUtils.Instance.GetDisplayText("PERIOD_SESSION") + " - " + this.startTime.Value.ToString("HH:mm:ss");
                }
            }
        }

        public DateTime? StartTime
        {
            get
            {
                return startTime;
            }
            set
            {
                startTime = value;
            }
        }

        public DateTime? EndTime
        {
            get
            {
                return endTime;
            }
            set
            {
                endTime = value;
            }
        }

        public string Content
        {
            get
            {
                return displayText;
            }
            set
            {
                displayText = value;
            }
        }

        /// <summary>
        /// Read-only, so the duration kind is fixed at construction.
        /// </summary>
        public PositionDurations PositionDuration
        {
            get
            {
                return positionDuration;
            }
        }
    }
}

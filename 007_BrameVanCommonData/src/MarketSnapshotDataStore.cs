/*
 * Caches one market snapshot collection per trade id in a single process-wide instance.
 * GetSnapShot returns the cached collection if there is one. Otherwise it picks a query type from
 * the trade, fetches the snapshot through GridAPIClient, and runs Process to attach the pair's
 * quote convention, sort both sides, format every row and highlight the row matching the trade.
 * Only then does it store the result. Lookups, inserts and clears hold lockObj, but the fetch and
 * processing run outside it, so concurrent callers for one trade may each fetch, and the last
 * write is kept.
 */
using BrameVan.Common.RefData;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using System;
using System.Collections.Generic;

namespace BrameVan.Common.Data
{
    public class MarketSnapshotDataStore
    {
        /// <summary>
        /// Guards creation of the singleton so only one thread builds it.
        /// </summary>
        private static Object instanceLock = new Object();
        private static MarketSnapshotDataStore instance;

        /// <summary>
        /// Keyed by Trade.TradeId; each value is stored after Process has sorted and formatted it.
        /// </summary>
        Dictionary<string, MarketSnapshotCollection> mktSnapShotRepository = new Dictionary<string, MarketSnapshotCollection>();
        private object lockObj = new object();
        /// <summary>
        /// One comparer is shared by every Process call; it keeps no state between comparisons.
        /// </summary>
        private MarketSnapShotComparer mktSnapShotComparer = new MarketSnapShotComparer();

        private MarketSnapshotDataStore()
        { 
        }

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops a second thread that was waiting on the lock from building another
        /// instance.
        /// </summary>
        public static MarketSnapshotDataStore GetInstance()
        {
            if (instance == null)
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new MarketSnapshotDataStore();
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// A cache hit returns the stored collection without querying again. A null query result is
        /// returned as is and is not cached, so the next call for that trade queries again.
        /// </summary>
        public MarketSnapshotCollection GetSnapShot(Trade TradeObj)
        {
            string txn = TradeObj.TradeId;
            MarketSnapshotCollection snapShot = null;

            lock (lockObj)
            {
                if (mktSnapShotRepository.ContainsKey(txn))
                {
                    snapShot = mktSnapShotRepository[txn];
                }
            }

            if (snapShot != null)
            {
                return snapShot;
            }

            MarketSnapshotQueryTradeTypes marketSnapshotTradeType = GetSnapShotTradeType(TradeObj);
            MarketSnapshotCollection marketSnapShotCollection = GridAPIClient.Instance.QueryMarketSnapshot(txn, marketSnapshotTradeType);

            if (marketSnapShotCollection == null)
            {
                return marketSnapShotCollection;
            }

            // Processing happens before the insert so a cached collection is never seen unsorted
            // or unformatted.
            Process(TradeObj, marketSnapShotCollection);

            lock (lockObj)
            {
                mktSnapShotRepository[txn] = marketSnapShotCollection;
            }

            return marketSnapShotCollection;
        }

        public void HandleNumberFormattingChange()
        {
            ApplyFormatting();
        }

        /// <summary>
        /// After clearing, each trade's next GetSnapShot queries the grid again.
        /// </summary>
        public void ReleaseResources()
        {
            lock(lockObj)
            {
                mktSnapShotRepository.Clear();
            }
        }

        /// <summary>
        /// Reformats every cached collection in place. It does not take lockObj. The first
        /// exception is logged and skips the remaining entries.
        /// </summary>
        void ApplyFormatting()
        {
            try
            {
                Dictionary<string, MarketSnapshotCollection>.KeyCollection cols = mktSnapShotRepository.Keys;
                foreach (string key in cols)
                {
                    mktSnapShotRepository[key].ApplyFormatting();
                }
            }
            catch (Exception ex)
            {
                Portable.Utils.MessageLogger.Instance.LogException(Portable.Utils.MessageLogTypes.ERROR, "Exception at MarketSnapShotDataStore.ApplyFormatting", ex);
            }
        }

        /// <summary>
        /// Bids end up highest first and offers lowest first. On each side only the first matching
        /// row is highlighted. For FXS/SWP trades a row matches on counterparty and swap points,
        /// whatever the side. For other trades a bid row matches only when the trade is a Sell, and
        /// an offer row only when it is a Buy, on counterparty and rate.
        /// </summary>
        void Process(Trade TradeObj, MarketSnapshotCollection MarketSnapshotCollectionObj)
        {
            FXIRefData refData = AppData.FXIRefDataObj as FXIRefData;
            FXRateBasis fxRateBasisObj =  refData.GetQuoteConvention(TradeObj.CcyPair);
            foreach (MarketSnapshot snapshot in MarketSnapshotCollectionObj.BidPrices)
            {
                snapshot.FXRateBasisObj = fxRateBasisObj;
            }

            foreach (MarketSnapshot snapshot in MarketSnapshotCollectionObj.OfferPrices)
            { 
                snapshot.FXRateBasisObj = fxRateBasisObj; 
            }

            MarketSnapshotCollectionObj.BidPrices.Sort(mktSnapShotComparer);
            // The comparer sorts ascending, so reversing puts the best bid on top; e.g. 1.10,
            // 1.12, 1.11 sorts to 1.10, 1.11, 1.12 and reverses to 1.12, 1.11, 1.10.
            MarketSnapshotCollectionObj.BidPrices.Reverse();

            MarketSnapshotCollectionObj.OfferPrices.Sort(mktSnapShotComparer);
            bool bHighlight = false;
            for (int nIndex = 0; nIndex < MarketSnapshotCollectionObj.BidPrices.Count; nIndex++)
            {
                MarketSnapshot snapShot = MarketSnapshotCollectionObj.BidPrices[nIndex];
                snapShot.ApplyFormatting();
                if (!bHighlight)
                {
                    //Highlight matching rate in row.
                    if ((TradeObj.TradeType == TradeTypes.FXS || TradeObj.TradeType == TradeTypes.SWP))
                    {
                        if (snapShot.ProviderName == TradeObj.CounterParty && snapShot.SwapPoints == TradeObj.SwapPoints)
                        {
                            bHighlight = snapShot.Highlight = true;
                        }
                    }
                    else if (TradeObj.BuySell == OrderSides.Sell && snapShot.ProviderName == TradeObj.CounterParty && snapShot.Rate == TradeObj.Rate)
                    {
                        bHighlight = snapShot.Highlight = true;
                    }
                }

            }

            // Reset so the offer side can carry its own highlighted row, independent of the bids.
            bHighlight = false;
            for (int nIndex = 0; nIndex < MarketSnapshotCollectionObj.OfferPrices.Count; nIndex++)
            {
                MarketSnapshot snapShot = MarketSnapshotCollectionObj.OfferPrices[nIndex];
                snapShot.ApplyFormatting();
                if (!bHighlight)
                {
                    if ((TradeObj.TradeType == TradeTypes.FXS || TradeObj.TradeType == TradeTypes.SWP))
                    {
                        if (snapShot.ProviderName == TradeObj.CounterParty && snapShot.SwapPoints == TradeObj.SwapPoints)
                        {
                            bHighlight = snapShot.Highlight = true;
                        }
                    }
                    else if (TradeObj.BuySell == OrderSides.Buy && snapShot.ProviderName == TradeObj.CounterParty && snapShot.Rate == TradeObj.Rate)
                    {
                        bHighlight = snapShot.Highlight = true;
                    }
                }
            }
        }

        /// <summary>
        /// Trade type is checked before trading event. FXS/SWP maps to SWP and FWD/NDF to FWD. Any
        /// other type maps to FXO when the event is FXOrder, and to SPT otherwise.
        /// </summary>
        private MarketSnapshotQueryTradeTypes GetSnapShotTradeType(Trade TradeObj)
        {
            MarketSnapshotQueryTradeTypes marketSnapshotTradeType = MarketSnapshotQueryTradeTypes.SPT;
            if (TradeObj.TradeType == TradeTypes.FXS || TradeObj.TradeType == TradeTypes.SWP)
            {
                marketSnapshotTradeType = MarketSnapshotQueryTradeTypes.SWP;
            }
            else if (TradeObj.TradeType == TradeTypes.FWD || TradeObj.TradeType == TradeTypes.NDF)
            {
                marketSnapshotTradeType = MarketSnapshotQueryTradeTypes.FWD;
            }
            else if (TradeObj.TradingEvent == TradingEvents.FXOrder)
            {
                marketSnapshotTradeType = MarketSnapshotQueryTradeTypes.FXO;
            }
            return marketSnapshotTradeType;
        }
    }

    /// <summary>
    /// Null snapshots sort before non-null ones. Each side's key is Rate when its FarRate is zero
    /// and SwapPoints otherwise, so a mixed pair compares unlike values. E.g. x (FarRate 0, Rate
    /// 1.25) against y (FarRate 1.30, SwapPoints 12) compares 1.25 with 12, and x sorts first.
    /// </summary>
    public class MarketSnapShotComparer : IComparer<MarketSnapshot>
    {
        public int Compare(MarketSnapshot x, MarketSnapshot y)
        {
            if ((x == null) && (y == null))
            {
                return 0;
            }
            else if ((x == null) && (y != null))
            {
                return -1;
            }
            else if ((y == null) && (x != null))
            {
                return 1;
            }

            decimal xRate = (x.FarRate == 0) ? x.Rate : x.SwapPoints;
            decimal yRate = (y.FarRate == 0) ? y.Rate : y.SwapPoints;

            return xRate.CompareTo(yRate);
        }
    }
}

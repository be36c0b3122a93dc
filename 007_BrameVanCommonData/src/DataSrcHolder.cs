using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.Data
{
    public abstract class DataSrcHolder
    {
        //Key = Reference Id
        //Value = MarketDataBook
        protected Dictionary<string, MarketDataBook> marketDataBooks;
        /// <summary>
        /// Streaming and request-for-quote pricing each hold one separate, lazily created cache.
        /// </summary>
        private static DataSrcHolder instance, rfsInstance;

        protected abstract string GetReferenceIdByViewId(string ViewId);
        protected abstract MarketDataBook PerformSecondarySearch(string ViewId);
        protected abstract MarketDataBook GetNewMarketDataBook(string ReferenceId, string CcyPair);

        /// <summary>
        /// class Constructor
        /// </summary>
        public DataSrcHolder()
        {
            marketDataBooks = new Dictionary<string, MarketDataBook>();
        }

        /// <summary>
        /// Instace holder for esp
        /// </summary>
        /// <returns></returns>
        public static DataSrcHolder GetInstance()
        {
            if (instance == null)
                instance = new ESPDataSrcHolder();
            return instance;
        }

        /// <summary>
        /// Instace holder for rfs
        /// </summary>
        /// <returns></returns>
        public static DataSrcHolder GetRFSInstance()
        {
            if (rfsInstance == null)
                rfsInstance = new RFSDataSrcHolder();
            return rfsInstance;
        }

        /// <summary>
        /// To get Market Data Book by view Id
        /// </summary>
        /// <param name="ViewId"></param>
        /// <returns></returns>
        public MarketDataBook GetMarketDataBookByViewId(string ViewId)
        {
            string referenceId = GetReferenceIdByViewId(ViewId);
            MarketDataBook mdb = null;

            // A view with no reference id returns null at once, without trying the secondary
            // search.
            if (string.IsNullOrEmpty(referenceId))
                return mdb;
            else
            {
                if (marketDataBooks.ContainsKey(referenceId))
                    mdb = marketDataBooks[referenceId];
            }

            if (mdb == null)
                mdb = PerformSecondarySearch(ViewId);

            // Neither lookup found a book, so a blank book is returned without being cached. Null
            // is returned only when the view has no reference id.
            if (mdb == null)
                mdb = GetNewMarketDataBook(string.Empty, string.Empty);

            return mdb;
        }

        /// <summary>
        /// To add an return Market Data Book by Reference Id
        /// </summary>
        /// <param name="ReferenceId"></param>
        internal MarketDataBook GetMarketDataBookByReferenceId(string ReferenceId, string CcyPair)
        {
            // Creates and caches the book on first request, so later calls with the same reference
            // id get the same instance.
            if (GetMarkeDataBookByReferenceId(ReferenceId) == null)
            {
                marketDataBooks[ReferenceId] = GetNewMarketDataBook(ReferenceId, CcyPair);
            }
            return marketDataBooks[ReferenceId];
        }

        /// <summary>
        /// To get Market Data Book by Reference Id
        /// </summary>
        /// <param name="ReferenceId"></param>
        /// <returns></returns>
        internal MarketDataBook GetMarkeDataBookByReferenceId(string ReferenceId)
        {
            if (!marketDataBooks.ContainsKey(ReferenceId))
                return null;

            return marketDataBooks[ReferenceId]; ;
        }

        /// <summary>
        /// To Clear 
        /// </summary>
        public void ClearMarkeDataBooks()
        {
            marketDataBooks.Clear();
        }

        /// <summary>
        /// To update formatting when company level setting is changed.
        /// </summary>
        public void UpdateFormatting()
        {
            try
            {
                // Keys are copied first so that books added or removed while formatting runs
                // cannot invalidate the loop; a removed key is skipped by the check below.
                string[] keys = new string[this.marketDataBooks.Keys.Count];
                this.marketDataBooks.Keys.CopyTo(keys, 0);
                foreach (string ReferenceId in keys)
                {
                    if (this.marketDataBooks.ContainsKey(ReferenceId))
                    {
                        MarketDataBook book = this.marketDataBooks[ReferenceId];
                        if (book != null)
                            book.UpdateFormatting();
                    }
                }

            }
            catch (Exception Ex)
            {
                // Errors are logged, not rethrown, and any books after the failing one keep their
                // old formatting.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DataSrcHolder.UpdateFormatting", Ex);
            }

        }            
    }
}

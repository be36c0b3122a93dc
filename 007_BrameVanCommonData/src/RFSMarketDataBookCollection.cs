/*
 * Keeps the latest RFS quote book for each request id in a static map and turns each incoming
 * batch of books into a price-update event for the views that asked for them. The static
 * constructor subscribes to GridAPIClient price updates, so the feed starts the first time the
 * class is used. Update stores a batch under bookLock. Aggregate then hands the stored books for
 * that batch to the aggregator, and NotifyUpdate asks RFSRequestDetails which view ids match those
 * request ids before raising RFSPriceUpdateAvailable. Dictionaries of id to 0 serve as sets
 * throughout.
 */
using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrameVan.Common.Data
{
    public class RFSMarketDataBookCollection
    {

        public delegate void MarketBookUpdateEventHandler(object sender, Dictionary<string, int> UpdatedViewIds);

        /// <summary>
        /// Static, so handlers stay attached for the life of the process. The sender passed is the
        /// class's Type, and the dictionary is empty when no registered view matches the batch.
        /// </summary>
        public static event MarketBookUpdateEventHandler RFSPriceUpdateAvailable;
        private static Dictionary<string, RFSQuoteBook> marketDataBooks = new Dictionary<string, RFSQuoteBook>();
        private static object bookLock = new object();
        /// <summary>
        /// Replaced by a fresh instance in the static constructor and on every ClearAll.
        /// </summary>
        private static RFSRateAggregator rfsRateAggregator = new RFSRateAggregator();

        static RFSMarketDataBookCollection()
        {
            RestAggregatorInstance();
            GridAPIClient.Instance.RFSPriceUpdateReceived += OnRFSPriceUpdateReceived;
        }

        /// <summary>
        /// Clears books under bookLock, so a concurrent Update cannot race with it.
        /// </summary>
        public static void ClearAll()
        {
            lock (bookLock)
            {
                marketDataBooks.Clear();
                RestAggregatorInstance();
            }
        }

        public static void Update(List<RFSQuoteBook> RFSQuoteBookCollection)
        {
            if (RFSQuoteBookCollection == null)
            {
                return;
            }
            // Keys are the request ids seen in this batch; every value is 0.
            Dictionary<String, Int32> NewUpdates = new Dictionary<string, int>();
            int x;
            RFSQuoteBook rfsQuoteBook;

            lock (bookLock)
            {
                try
                {
                    for (x = 0; x < RFSQuoteBookCollection.Count; x++)
                    {
                        rfsQuoteBook = RFSQuoteBookCollection[x];
                        // Books without a request id are dropped. If a batch holds two books with
                        // the same id, the later one wins.
                        if (!string.IsNullOrEmpty(rfsQuoteBook.RequestId))
                        {
                            marketDataBooks[rfsQuoteBook.RequestId] = rfsQuoteBook;
                            NewUpdates[rfsQuoteBook.RequestId] = 0;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Ids stored before the exception stay stored and are still aggregated and
                    // announced below.
                    MessageLogger.Instance.LogMessage("Exception at RFSMarketDataBooks.Update. " + ex.Message);
                }
            }

            // Runs after the lock is released; GetAllProviderQuoteBooks takes bookLock again for
            // its own read.
            Aggregate(NewUpdates);
        }


        private static Dictionary<string, RFSQuoteBook> GetAllProviderQuoteBooks(Dictionary<string,int> NewUpdates)
        {
            Dictionary<string, RFSQuoteBook> rfsQuoteBook = new Dictionary<string, RFSQuoteBook>();
            lock (bookLock)
            {
                // Walks every stored book and keeps those whose id is in the batch, so the
                // aggregator sees only this batch's books in their newest stored form.
                foreach (string RequestId in marketDataBooks.Keys)
                {
                    if (NewUpdates.ContainsKey(RequestId))
                    {
                        rfsQuoteBook[RequestId] = marketDataBooks[RequestId];
                    }
                }
            }
            return rfsQuoteBook;
        }

        public static void NotifyUpdate(string ReferenceId)
        {
            Dictionary<String, Int32> NewUpdates = new Dictionary<string, int>();
            // Only the key matters here; 0 matches the placeholder values used by Update.
            NewUpdates[ReferenceId] = default(int);
            Dictionary<string, int> UpdatedViewIds = RFSRequestDetails.GetViewIds(NewUpdates);
            if (RFSPriceUpdateAvailable != null)
            {
                RFSPriceUpdateAvailable(typeof(RFSMarketDataBookCollection), UpdatedViewIds);
            }
        }

        public static void NotifyUpdate(Dictionary<string, int> NewUpdates)
        {

            Dictionary<string, int> UpdatedViewIds = RFSRequestDetails.GetViewIds(NewUpdates);
            if (RFSPriceUpdateAvailable != null)
            {
                RFSPriceUpdateAvailable(typeof(RFSMarketDataBookCollection), UpdatedViewIds);
            }
        }

        private static void Aggregate(Dictionary<string, Int32> NewUpdates)
        {
            rfsRateAggregator.Aggregate(GetAllProviderQuoteBooks(NewUpdates));
            NotifyUpdate(NewUpdates);
        }

        private static void RestAggregatorInstance()
        {
                rfsRateAggregator = new RFSRateAggregator();
        }

        private static void OnRFSPriceUpdateReceived(object sender, RFSPriceUpdateEventArgs e)
        {
            Update(e.QuoteBookCollection);
        }
    }
}

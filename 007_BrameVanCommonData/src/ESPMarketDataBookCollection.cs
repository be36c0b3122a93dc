/*
 * Keeps the session's provider quote books, keyed by subscription request id, and the user's own
 * order books, keyed by currency pair, in static dictionaries guarded by one lock. Provider
 * updates arrive through the grid client event and pass through Update, while user quotes arrive
 * through AddQuotesFromUserOrderBook. Either path stores the books under the lock and builds new
 * dictionaries of the affected provider books and of all user books. It then passes both to the
 * current rate aggregator outside the lock and raises MarketBookUpdateAvailable with the view ids
 * that SubscriptionDetails maps to the affected subscriptions.
 */
using System;
using System.Collections.Generic;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Common.RefData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Common.Data
{
    /// <summary>
    /// Holds the market data books.
    /// </summary>
    public class ESPMarketDataBookCollection
    {
        /// <summary>
        /// Listeners receive the ids of the views whose books changed; the dictionary is used as a
        /// set, with every value 0.
        /// </summary>
        public delegate void MarketBookUpdateEventHandler(Object sender, Dictionary<string,int> UpdatedViewIds);
        public static event MarketBookUpdateEventHandler MarketBookUpdateAvailable;
        private static Dictionary<string, ESPQuoteBook> marketDataBooks = new Dictionary<string, ESPQuoteBook>();
        private static Dictionary<string, ESPOrderBook> orderBookQuotes = new Dictionary<string, ESPOrderBook>();
        private static object bookLock = new object();
        /// <summary>
        /// The static constructor and ClearAll replace this through RestAggregatorInstance, so the
        /// instance built here is only a starting value.
        /// </summary>
        private static ESPRateAggregator espMarketBookAggregator = new ESPRateAggregator();

        static ESPMarketDataBookCollection()
        {
            // The aggregator is chosen before the grid event is hooked up, so the first provider
            // update already reaches the aggregator picked by the session setting.
            RestAggregatorInstance();
            GridAPIClient.Instance.MarketBookUpdateReceived += OnMarketBookUpdateReceived;
        }

        /// <summary>
        /// Resets the Market Data Book.
        /// </summary>
        public static void ClearAll()
        {
            lock (bookLock)
            {
                marketDataBooks.Clear();
                orderBookQuotes.Clear();
            }
            // The aggregator is replaced after the lock is released and is chosen again from the
            // session setting current at this moment.
            RestAggregatorInstance();
        }

        /// <summary>
        /// Updates the session collection of market data books.
        /// </summary>
        public static void Update(List<ESPQuoteBook> ESPQuoteBookCollection)
        {
            // A null list is ignored: no books change and no event is raised.
            if (ESPQuoteBookCollection == null)
                return;

            // Ids of the books stored by this call; the values are unused and always 0.
            Dictionary<string, int> NewUpdates = new Dictionary<string, int>();

            lock (bookLock)
            {
                // An exception part way through is logged, not thrown, and the books stored before
                // it are still aggregated and announced below.
                try
                {
                    for (int i = 0; i < ESPQuoteBookCollection.Count; i++)
                    {
                        var QuoteBook = ESPQuoteBookCollection[i];
                        // Books with a null or empty request id are skipped because that id is the
                        // key; a later book with the same id replaces the earlier one.
                        if (QuoteBook.RequestId != null && QuoteBook.RequestId != string.Empty)
                        {
                            marketDataBooks[QuoteBook.RequestId] = QuoteBook;
                            NewUpdates[QuoteBook.RequestId] = 0;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    MessageLogger.Instance.LogMessage("Exception at ESPMarketDataBooks.Update. " + e.Message);
                }
            }
            // Runs after the lock is released; Aggregate takes the lock again only to read.
            Aggregate(NewUpdates);
        }

        /// <summary>
        /// Add the User's Quotes for a CcyPair to GUI
        /// </summary>
        public static void AddQuotesFromUserOrderBook(ESPQuoteBook QuoteBook)
        {
            // Built before taking the lock; the ESPOrderBook constructor converts and sorts the
            // user's bids and offers.
            ESPOrderBook ESPOrderBookObj = new ESPOrderBook(QuoteBook);
            lock (bookLock)
            {
                // One user order book per currency pair, so a new one replaces the old.
                orderBookQuotes[QuoteBook.CcyPair] = ESPOrderBookObj;
            }

            // Only the provider books for this pair are aggregated again.
            AggregateCcyPair(QuoteBook.CcyPair);
        }

        /// <summary>
        /// Returns a copy of session's ESPQuoteBook data collection.
        /// </summary>
        static Dictionary<string, ESPQuoteBook> GetAllProviderQuoteBooks()
        {
            Dictionary<string, ESPQuoteBook> collQuoteBooks;

            lock (bookLock)
            {
                // A new dictionary is returned so callers can enumerate it without holding
                // bookLock while other threads store books.
                collQuoteBooks = new Dictionary<string, ESPQuoteBook>(marketDataBooks);
            }

            return collQuoteBooks;
        }

        /// <summary>
        /// Returns a copy of session's updated ESPQuoteBook data collection.
        /// </summary>
        static Dictionary<string, ESPQuoteBook> GetAllProviderQuoteBooks(Dictionary<string, int> NewUpdates)
        {
            Dictionary<string, ESPQuoteBook> collQuoteBooks = new Dictionary<string, ESPQuoteBook>();
            lock (bookLock)
            {
                foreach (var SubscriptionId in marketDataBooks.Keys)
                {
                    // Keeps only ids that are both stored and listed, so ids that Update skipped
                    // are left out; stored {R1, R2, R3} with updates {R2} gives {R2}.
                    if (NewUpdates.ContainsKey(SubscriptionId))
                    {
                        collQuoteBooks[SubscriptionId] = marketDataBooks[SubscriptionId];
                    }
                }
            }

            return collQuoteBooks;
        }

        /// <summary>
        /// Creates new market book if the subscriptionId does not exsit in the dictionary
        /// and include provider books for a particular CcyPair.
        /// </summary>
        static Dictionary<string, ESPQuoteBook> GetAllProviderQuoteBooksForCcyPair(string CcyPair)
        {
            Dictionary<string, ESPQuoteBook> collQuoteBooks = new Dictionary<string, ESPQuoteBook>();
            // SubscriptionDetails takes and releases its own lock before bookLock is taken, so the
            // two locks are not held together here.
            Dictionary<string, MarketBookSubscriptionRequest> collSubscriptionRequest = SubscriptionDetails.GetSubscriptionCollection(CcyPair);

            lock (bookLock)
            {
                foreach (var SubscriptionId in collSubscriptionRequest.Keys)
                {
                    if (marketDataBooks.ContainsKey(SubscriptionId))
                    {
                        collQuoteBooks[SubscriptionId] = marketDataBooks[SubscriptionId];
                    }
                    else
                    {
                        // A subscription with no provider book yet gets a new, active, empty book
                        // for this result only; it is not stored in marketDataBooks.
                        MarketBookSubscriptionRequest marketBookSubRequest = collSubscriptionRequest[SubscriptionId];
                        ESPQuoteBook ribbonQuoteBook = new ESPQuoteBook(SubscriptionId);
                        ribbonQuoteBook.Active = true;
                        ribbonQuoteBook.CcyPair = marketBookSubRequest.CcyPair;
                        ribbonQuoteBook.DealtCcyBase = true;
                        // DealtCcyBase stays true when the pair begins with the dealt currency,
                        // ignoring case: pair EURUSD with dealt eur gives true, with dealt USD
                        // gives false.
                        if (!ribbonQuoteBook.CcyPair.StartsWith(marketBookSubRequest.DealtCcy, true, null))
                        {
                            ribbonQuoteBook.DealtCcyBase = false;
                        }
                        collQuoteBooks[SubscriptionId] = ribbonQuoteBook;
                    }
                }
            }

            return collQuoteBooks;
        }

        static Dictionary<string, ESPOrderBook> GetAllUserQuoteBooks()
        {
            Dictionary<string, ESPOrderBook> collOrderBook;

            lock (bookLock)
            {
                collOrderBook = new Dictionary<string, ESPOrderBook>(orderBookQuotes);
            }

            return collOrderBook;
        }

        /// <summary>
        /// Announces the views of one subscription without aggregating again;
        /// SubscriptionDetails.Add calls this when asked to publish prices.
        /// </summary>
        public static void NotifyUpdate(string SubscriptionId)
        {
            Dictionary<string, int> SubscriptionIds = new Dictionary<string, int>();
            SubscriptionIds[SubscriptionId] = 0;

            Dictionary<string, int> UpdatedViewIds = SubscriptionDetails.GetViewIds(SubscriptionIds);
          
            if (MarketBookUpdateAvailable != null)
            {
                // The sender is the type itself because the collection has no instance.
                MarketBookUpdateAvailable(typeof(ESPMarketDataBookCollection), UpdatedViewIds);
            }
        }

        public static void NotifyUpdate(Dictionary<string, ESPQuoteBook> NewUpdates)
        {
            Dictionary<string, int> UpdatedViewIds = SubscriptionDetails.GetViewIds(NewUpdates);

            if (MarketBookUpdateAvailable != null)
            {
                MarketBookUpdateAvailable(typeof(ESPMarketDataBookCollection), UpdatedViewIds);
            }
        }

        public static void NotifyUpdate(Dictionary<string, int> NewUpdates)
        {
            Dictionary<string, int> UpdatedViewIds = SubscriptionDetails.GetViewIds(NewUpdates);

            if (MarketBookUpdateAvailable != null)
            {
                MarketBookUpdateAvailable(typeof(ESPMarketDataBookCollection), UpdatedViewIds);
            }
        }


        static void AggregateCcyPair(string CcyPair)
        {
            var marketQuotes = GetAllProviderQuoteBooksForCcyPair(CcyPair);
            // The aggregator gets this pair's provider books together with every user order book.
            espMarketBookAggregator.Aggregate(marketQuotes, GetAllUserQuoteBooks());
            // Views are found from the keys of marketQuotes, which include subscriptions that have
            // no stored book yet.
            NotifyUpdate(marketQuotes);
        }

        static void Aggregate(Dictionary<string, int> NewUpdates)
        {
            var marketQuotes = GetAllProviderQuoteBooks(NewUpdates);
            espMarketBookAggregator.Aggregate(marketQuotes, GetAllUserQuoteBooks());
            NotifyUpdate(NewUpdates);
        }

        static void RestAggregatorInstance()
        {
            // The FXI direct session setting picks FXIDirectMarketBookAggregator; otherwise
            // ESPRateAggregator is used.
            if (SessionControlParameters.IsFXIDirectEnabled)
            {
                espMarketBookAggregator = new FXIDirectMarketBookAggregator();
                return;
            }

            espMarketBookAggregator = new ESPRateAggregator();
        }

        private static void OnMarketBookUpdateReceived(object sender, MarketBookUpdateEventArgs e)
        {
            Update(e.ESPQuoteBookCollection);
        }
    }
}

using System.Collections.Concurrent;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.OrderManagement
{
    /// <summary>
    /// ESP client Level  Orderbook class for Chief Dealer. This class Handles Orders for all users.
    /// </summary>
    public class ChiefDealerOrderBook : OrderBook
    {
        /// <summary>
        /// Single shared instance; it is created on first read of ESPOrderBookInstance and kept for
        /// the process.
        /// </summary>
        private static ChiefDealerOrderBook chiefDealerOrderBook = null;

        /// <summary>
        /// Private so that ESPOrderBookInstance is the only way to obtain this book.
        /// </summary>
        private ChiefDealerOrderBook()
        {
        }

        // ESP client level orderbook singleton instance for Chief Dealer. This class Handles Orders of all users.
        public static ChiefDealerOrderBook ESPOrderBookInstance
        {
            get
            {
                if (chiefDealerOrderBook == null)
                {
                    try
                    {
                        // createObjectLock comes from the base OrderBook, so creation of this book
                        // uses the same lock as the base book.
                        System.Threading.Monitor.Enter(createObjectLock);
                        if (chiefDealerOrderBook == null)
                        {
                            chiefDealerOrderBook = new ChiefDealerOrderBook();
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(createObjectLock);
                    }
                }
                return chiefDealerOrderBook;
            }
        }

        // To enable computation of filldetails for CD's order book
        protected override bool ComputeFilledAmountUsingTrades
        {
            get
            {
                // The chief dealer sees other users' orders, so fill details are built from their
                // trades.
                return true;
            }
        }
    }
}

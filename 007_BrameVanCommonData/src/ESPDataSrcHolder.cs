/*
 * Supplies the ESP-specific steps that DataSrcHolder calls: mapping a view ID to a subscription
 * ID, a fallback lookup among subscriptions pending removal, and creation of ESP market data
 * books.
 */
namespace BrameVan.Common.Data
{
    public class ESPDataSrcHolder : DataSrcHolder
    {
        public ESPDataSrcHolder()
            : base()
        {
        }
        
        protected override string GetReferenceIdByViewId(string ViewId)
        {
            return SubscriptionDetails.GetSubscriptionId(ViewId);
        }

        /// <summary>
        /// Returns the book stored under the view's pending-removal subscription ID, or null when
        /// marketDataBooks has none.
        /// </summary>
        protected override MarketDataBook PerformSecondarySearch(string ViewId)
        {
            MarketDataBook MarkeDataObj = null;
            string SubId = SubscriptionDetails.GetSubscriptionIdPendingRemoval(ViewId);
            if (marketDataBooks.ContainsKey(SubId))
            {
                MarkeDataObj = marketDataBooks[SubId];
            }
            return MarkeDataObj;
        }

        protected override MarketDataBook GetNewMarketDataBook(string ReferenceId, string CcyPair)
        {
            return new ESPMarkeDataBook(ReferenceId, CcyPair);
        }
    }
}

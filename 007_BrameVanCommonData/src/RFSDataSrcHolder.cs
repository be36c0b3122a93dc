/*
 * Supplies the RFS steps for DataSrcHolder: view IDs map to RFS reference IDs and new books are
 * RFSMarketDataBook.
 */
namespace BrameVan.Common.Data
{
    public class RFSDataSrcHolder : DataSrcHolder
    {
        public RFSDataSrcHolder()
            : base()
        {
        }

        protected override string GetReferenceIdByViewId(string ViewId)
        {
            return RFSRequestDetails.GetReferenceId(ViewId);
        }

        /// <summary>
        /// There is no secondary lookup, so a miss returns null.
        /// </summary>
        protected override MarketDataBook PerformSecondarySearch(string ViewId)
        {
            return null;
        }

        protected override MarketDataBook GetNewMarketDataBook(string ReferenceId, string CcyPair)
        {
            return new RFSMarketDataBook(ReferenceId, CcyPair);
        }
    }
}

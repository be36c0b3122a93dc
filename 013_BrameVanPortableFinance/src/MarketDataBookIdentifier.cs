/*
 * Identifies a market-data book by currency pair name, tenor name and id, all read-only once
 * constructed.
 */
using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.Finance
{
    public struct MarketDataBookIdentifier
    {
        private string ccyPairName;
        private string tenorName;
        private string uId;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="CcyPairName"></param>
        /// <param name="TenorName"></param>
        /// <param name="ID"></param>
        public MarketDataBookIdentifier(string CcyPairName, string TenorName, string ID)
        {
            // Each null argument is stored as an empty string, so a constructed value never
            // returns null. A default(MarketDataBookIdentifier) bypasses this constructor and has
            // null fields.
            ccyPairName = string.Empty;
            if (CcyPairName != null)
            {
                this.ccyPairName = CcyPairName;
            }
            tenorName = string.Empty;
            if (TenorName != null)
            {
                this.tenorName = TenorName;
            }
            uId = string.Empty;
            if (ID != null)
            {
                this.uId = ID;
            }
        }
        /// <summary>
        /// CcyPair Name
        /// </summary>
        public string CcyPairName
        {
            get { return this.ccyPairName; }
        }

        /// <summary>
        /// Tenor Name
        /// </summary>
        public string TenorName
        {
            get { return this.tenorName; }
        }

        public string UID
        {
            get { return this.uId; }
        }
    }
}

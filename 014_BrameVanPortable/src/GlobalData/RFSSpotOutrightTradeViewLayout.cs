namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Represents the spot/outright RFS trade view layout
    ///<para></para>
    /// This class has all the RFS trade layout properties for the spot/outright trade view.
    /// This will be serialized and stored as an XML document
    /// </summary>
    public class RFSSpotOutrightTradeViewLayout : RFSTradeViewLayout
    {
        /// <summary>
        /// Persistes the selected tenor
        /// </summary>
        public string Tenor { get; set; }

        /// <summary>
        /// Persistes the selected provider
        /// </summary>
        public string Provider { get; set; }

        /// <summary>
        /// Persistes the selected side
        /// </summary>
        public RFSTradeSides RFSTradeSide { get; set; }
    }

    /// <summary>
    /// Represents the spot/outright RFS trade layout for Sales Dealer view
    ///<para></para>
    /// </summary>
    public class SalesDealerSpotOutrightTradeViewLayout : RFSSpotOutrightTradeViewLayout
    {
        /// <summary>
        /// Sales-dealer organisation and account for the ticket, saved along with the inherited RFS
        /// spot/outright fields.
        /// </summary>
        public string SDOrg { get; set; }

        public string SDAccount { get; set; }
    }
}

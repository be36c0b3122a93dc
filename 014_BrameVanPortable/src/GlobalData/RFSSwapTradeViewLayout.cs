namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Represents the Swap view layout
    ///<para></para>
    /// This class has all the layout properties for the Swap view.
    /// This will be serialized and stored as an XML document
    /// </summary>
    public class RFSSwapTradeViewLayout : RFSTradeViewLayout
    {
        /// <summary>
        /// When true, the near and far legs use different amounts; FarDealtAmount holds the far
        /// amount, and the near amount is kept in the inherited CcyPairTenor.
        /// </summary>
        public bool MisMatchedSwap { get; set; }

        /// <summary>
        /// Amounts are kept as entered text, for example "1M", not as numbers.
        /// </summary>
        public string FarDealtAmount { get; set; }
        public string NearTenor { get; set; }
        public string FarTenor { get; set; }

        public string Provider { get; set; }

        public bool IsFullBookActive { get; set; }

        /// <summary>
        /// Persistes the selected price sort type
        /// </summary>
        public RFSPriceSortType RFSPriceSortType { get; set; }

        /// <summary>
        /// Persistes the selected side
        /// </summary>
        public RFSTradeSides RFSTradeSide { get; set; }
    }
}

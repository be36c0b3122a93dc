using System.Collections.Generic;
using System.Xml.Serialization;

namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Represents the RFS Spot/Outright view layout
    ///<para></para>
    /// This class has all the layout properties for the RFS spot/outright view.
    /// This will be serialized and stored as an XML document
    /// </summary>
    public class RFSSpotOutrightViewLayout
    {
        /// <summary>
        /// Attribute order does not matter; items are written inside RFSSpotOutrightTradeViewList.
        /// </summary>
        [XmlArrayItem("RFSSpotOutrightTradeViewLayout")]
        [XmlArray("RFSSpotOutrightTradeViewList")]
        public List<RFSSpotOutrightTradeViewLayout> RFSSpotOutrightTradeViewList { get; set; }

        public int SuperSizePriceGridRow { get; set; }
        public int SuperSizePriceGridColumn { get; set; }

        public RFSSpotOutrightViewLayout()
        {
            RFSSpotOutrightTradeViewList = new List<RFSSpotOutrightTradeViewLayout>();
            // -1 means no enlarged price cell, matching the board layout.
            SuperSizePriceGridRow = -1;
            SuperSizePriceGridColumn = -1;
        }
    }
}

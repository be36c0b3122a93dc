using System.Collections.Generic;
using System.Xml.Serialization;

namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Represents the RFS Swap view layout
    ///<para></para>
    /// This class has all the layout properties for the RFS Swap view.
    /// This will be serialized and stored as an XML document
    /// </summary>
    public class RFSSwapViewLayout
    {
        [XmlArray("RFSSwapTradeViewList")]
        [XmlArrayItem("RFSSwapTradeViewLayout")]
        public List<RFSSwapTradeViewLayout> RFSSwapTradeViewList { get; set; }

        /// <summary>
        /// Starts with no swap tickets; one is added for each open swap ticket.
        /// </summary>
        public RFSSwapViewLayout()
        {
            RFSSwapTradeViewList = new List<RFSSwapTradeViewLayout>();
        }
    }
}

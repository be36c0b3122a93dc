using System.Collections.Generic;
using System.Xml.Serialization;

namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Price board layout. SuperSize row and column hold -1 when no price cell is enlarged.
    /// </summary>
    public class FXBoardLayout
    {
        [XmlArray("CcyPairTenorList")]
        [XmlArrayItem("CcyPairTenor")]
        public List<CcyPairTenor> CcyPairTenorList { get; set; }

        public bool ShowAdvancedTrading { get; set; }

        public int SuperSizePriceGridRow { get; set; }

        public int SuperSizePriceGridColumn { get; set; }

        [XmlElement("DetachedFXBoardLayout")]
        public DetachedFXBoardLayout DetachedFXBoardLayout { get; set; }

        public FXBoardLayout()
        {
            CcyPairTenorList = new List<CcyPairTenor>();

            ShowAdvancedTrading = false;

            // -1 marks no enlarged cell, because 0 is a valid grid index.
            SuperSizePriceGridRow = -1;
            SuperSizePriceGridColumn = -1;

            this.DetachedFXBoardLayout = new DetachedFXBoardLayout();
        }
    }

    /// <summary>
    /// Board shown in its own window. No constructor exists, so its lists stay null unless the XML
    /// supplies them.
    /// </summary>
    public class DetachedFXBoardLayout
    {
        [XmlArray("CcyPairTenorList")]
        [XmlArrayItem("CcyPairTenor")]
        public List<CcyPairTenor> CcyPairTenorList { get; set; }

        /// <summary>
        /// Pairs the user hid, saved apart from the visible list so they can be restored later.
        /// </summary>
        [XmlArray("HiddenCcyPairTenorList")]
        [XmlArrayItem("HiddenCcyPairTenor")]
        public List<CcyPairTenor> HiddenCcyPairTenorList { get; set; }

        public ViewSize PriceGridSize { get; set; }

        public int Rows { get; set; }

        public int Columns { get; set; }

        public bool IsAutoArrangeOn { get; set; }
    }

    /// <summary>
    /// Full-book view with a main pair and optional extra pairs.
    /// </summary>
    public class FullBookLayout
    {
        public CcyPairTenor CcyPairTenorObj { get; set; }

        [XmlArray("AdditionalCcyPairTenorList")]
        [XmlArrayItem("CcyPairTenor")]
        public List<CcyPairTenor> AdditionalCcyPairTenorList { get; set; }

        public FullBookLayout()
        {
            CcyPairTenorObj = new CcyPairTenor();
            AdditionalCcyPairTenorList = new List<CcyPairTenor>();
        }
    }

    /// <summary>
    /// Ladder view with a main pair and optional extra pairs, stored the same way as the full book.
    /// </summary>
    public class LadderLayout
    {
        public CcyPairTenor CcyPairTenorObj { get; set; }

        [XmlArray("AdditionalCcyPairTenorList")]
        [XmlArrayItem("CcyPairTenor")]
        public List<CcyPairTenor> AdditionalCcyPairTenorList { get; set; }

        public LadderLayout()
        {
            CcyPairTenorObj = new CcyPairTenor();
            AdditionalCcyPairTenorList = new List<CcyPairTenor>();
        }
    }

    /// <summary>
    /// Represents the FX Chart View layout
    ///<para></para>
    /// This class has all the layout properties for the FX Chart view.
    /// This will be serialized and stored as an XML document
    /// </summary>
    public class FXChartLayout
    {
        public CcyPairTenor CcyPairTenorObj { get; set; }

        public FXChartLayout()
        {
            CcyPairTenorObj = new CcyPairTenor();
        }
    }

    /// <summary>
    /// Represents the Order Entry panel layout
    ///<para></para>
    /// This class has all the layout properties for the Order Entry panel.
    /// This will be serialized and stored as an XML document
    /// </summary>
    public class OrderEntryLayout : ViewDetails
    {
        /// <summary>
        /// Pair currently loaded in the order entry panel; it is created empty so it is never null.
        /// </summary>
        public CcyPairTenor CcyPairTenorObj { get; set; }

        public PanelLinks PanelLink { get; set; }

        public OrderEntryLayout()
        {
            CcyPairTenorObj = new CcyPairTenor();
        }
    }
}

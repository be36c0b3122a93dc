/*
 * Defines the serializable layout tree for the dealing area. A root holds the order-entry layout,
 * panel links and trading-window containers. Each container holds trading windows, and each window
 * holds ESP, RFS and sales-dealer sub-layouts. Every constructor fills its child objects and
 * lists, so a freshly built tree has no null branches to guard. The XmlElement, XmlArray and
 * XmlArrayItem attributes fix the element names the XML serializer writes and reads, so renaming a
 * property leaves the stored format unchanged while the attribute stays.
 * GetDefaultFXTradingViewsContainerLayout builds a separate default ESP container.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BrameVan.Portable.GlobalData
{
    public class DealingViewsLayout
    {
        [XmlElement("OrderEntryLayout")]
        public OrderEntryLayout OrderEntryLayoutObj { get; set; }

        public bool AdvancedTradingEnabled { get; set; }

        [XmlArray("DealingPanelLinks")]
        [XmlArrayItem("PanelLinkDetails")]
        public List<PanelLinkDetails> DealingPanelLinks { get; set; }

        /// <summary>
        /// Both a single container and a tab collection of containers are stored; the constructor
        /// creates the single one and an empty collection.
        /// </summary>
        [XmlElement("FXTradingWindowContainerLayout")]
        public FXTradingWindowContainerLayout FXTradingWindowContainerLayoutObj { get; set; }

        [XmlArray("FXTradingWindowContainerTabCollection")]
        [XmlArrayItem("FXTradingWindowContainerLayout")]
        public List<FXTradingWindowContainerLayout> FXTradingWindowContainerTabCollection { get; set; }

        public string SelectedTab { get; set; }

        public DealingViewsLayout()
        {
            OrderEntryLayoutObj = new OrderEntryLayout();
            // Advanced trading starts enabled; a stored layout holding false overrides this when
            // it is read back, since the serializer sets properties after construction.
            AdvancedTradingEnabled = true;

            DealingPanelLinks = new List<PanelLinkDetails>();

            FXTradingWindowContainerTabCollection = new List<FXTradingWindowContainerLayout>();
            FXTradingWindowContainerLayoutObj = new FXTradingWindowContainerLayout();
        }

        /// <summary>
        /// Returns a new ESPTradingViewsContainerLayout without reading or changing this object.
        /// Each call builds fresh objects, so edits to one result never reach another.
        /// </summary>
        public ESPTradingViewsContainerLayout GetDefaultFXTradingViewsContainerLayout()
        {
            ESPTradingViewsContainerLayout Layout = new ESPTradingViewsContainerLayout();
            // The board starts with four pairs in this order, each dealt in its first-named
            // currency for an amount of "1M" kept as text.
            Layout.FXBoardLayoutObj.CcyPairTenorList.Add(new CcyPairTenor { CcyPairName = "EUR/USD", DealtCcy = "EUR", DealtAmount = "1M" });
            Layout.FXBoardLayoutObj.CcyPairTenorList.Add(new CcyPairTenor { CcyPairName = "USD/JPY", DealtCcy = "USD", DealtAmount = "1M" });
            Layout.FXBoardLayoutObj.CcyPairTenorList.Add(new CcyPairTenor { CcyPairName = "GBP/USD", DealtCcy = "GBP", DealtAmount = "1M" });
            Layout.FXBoardLayoutObj.CcyPairTenorList.Add(new CcyPairTenor { CcyPairName = "USD/CHF", DealtCcy = "USD", DealtAmount = "1M" });

            Layout.ColumnIndex = 0;
            Layout.RowIndex = 0;
            // ActiveView already defaults to FXBoard in the container constructor; setting it here
            // keeps this result independent of that default.
            Layout.ActiveView = FXIViews.FXBoard;

            // Full book, ladder and chart each get their own CcyPairTenor instance, so editing one
            // view's pair leaves the others unchanged.
            Layout.FullBookLayoutObj.CcyPairTenorObj = new CcyPairTenor { CcyPairName = "EUR/USD", DealtCcy = "EUR", DealtAmount = "1M" };
            Layout.LadderLayoutObj.CcyPairTenorObj = new CcyPairTenor { CcyPairName = "EUR/USD", DealtCcy = "EUR", DealtAmount = "1M" };
            Layout.FXChartLayoutObj.CcyPairTenorObj = new CcyPairTenor { CcyPairName = "EUR/USD", DealtCcy = "EUR", DealtAmount = "1M" };

            return Layout;
        }

    }

    /// <summary>
    /// A named tab of trading windows; Id and Name are free strings, and the window list starts
    /// empty.
    /// </summary>
    public class FXTradingWindowContainerLayout
    {
        public const string DEFAULT_TAB_ID = "DEFAULT";

        [XmlArray("FXTradingWindowLayoutList")]
        [XmlArrayItem("FXTradingWindowLayout")]
        public List<FXTradingWindowLayout> FXTradingWindowLayoutList { get; set; }

        public string Name { get; set; }
        public string Id { get; set; }

        public FXTradingWindowContainerLayout()
        {
            FXTradingWindowLayoutList = new List<FXTradingWindowLayout>();
        }
    }

    /// <summary>
    /// One trading window: RowIndex and ColumnIndex place it, and ActiveView records the selected
    /// view, starting at ESPWindow. All three sub-layouts are built and stored whatever ActiveView
    /// holds.
    /// </summary>
    public class FXTradingWindowLayout
    {
        [XmlElement("ESPTradingWindowLayout")]
        public ESPTradingWindowLayout ESPTradingWindowLayoutObj { get; set; }

        [XmlElement("RFSTradingWindowLayout")]
        public RFSTradingWindowLayout RFSTradingWindowLayoutObj { get; set; }

        [XmlElement("SDTradingWindowLayout")]
        public SalesDealerTradingWindowLayout SDTradingWindowLayout { get; set; }

        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }

        public FXIViews ActiveView { get; set; }

        public FXTradingWindowLayout()
        {
            ESPTradingWindowLayoutObj = new ESPTradingWindowLayout();

            RFSTradingWindowLayoutObj = new RFSTradingWindowLayout();

            SDTradingWindowLayout = new SalesDealerTradingWindowLayout();

            ActiveView = FXIViews.ESPWindow;
        }
    }

    public class ESPTradingWindowLayout
    {
        [XmlArray("ESPTradingViewsContainerLayoutList")]
        [XmlArrayItem("ESPTradingViewsContainerLayout")]
        public List<ESPTradingViewsContainerLayout> ESPTradingViewsContainerLayoutList { get; set; }

        public ESPTradingWindowLayout()
        {
            ESPTradingViewsContainerLayoutList = new List<ESPTradingViewsContainerLayout>();
        }
    }

    /// <summary>
    /// Keeps separate spot/outright and swap trade layouts, both built in the constructor, and
    /// starts with SDSpotOutright as the active view.
    /// </summary>
    public class SalesDealerTradingWindowLayout : ViewDetails
    {
        //This will hold Spot but trade ticket layout. 
        //In case we have SD specific trade ticket it should be added here
        [XmlElement("SDSpotOutrightTradeViewLayout")]
        public SalesDealerSpotOutrightTradeViewLayout SpotOutrightTradeView { get; set; }

        //This will hold swap tradeticket layout
        [XmlElement("SDSwapTradeViewLayout")]
        public SalesDealerSwapTradeViewLayout SwapTradeView { get; set; }

        public FXIViews ActiveView { get; set; }

        public SalesDealerTradingWindowLayout()
        {
            SpotOutrightTradeView = new SalesDealerSpotOutrightTradeViewLayout();
            SwapTradeView = new SalesDealerSwapTradeViewLayout();

            ActiveView = FXIViews.SDSpotOutright;
        }
    }

    public class RFSTradingWindowLayout : ViewDetails
    {
        [XmlElement("RFSSwapViewLayout")]
        public RFSSwapViewLayout RFSSwapViewLayoutObj { get; set; }

        [XmlElement("RFSSpotOutrightViewLayout")]
        public RFSSpotOutrightViewLayout RFSSpotOutrightViewLayoutObj { get; set; }

        [XmlArrayItem("RFSSwapPointsViewLayout")]
        [XmlArray("RFSSwapPointsViewLayoutList")]
        public List<RFSSwapPointsViewLayout> RFSSwapPointsViewLayoutList { get; set; }

        /// <summary>
        /// The constructor leaves ActiveView unset, so a new instance holds the FXIViews value 0,
        /// unlike the ESP and sales-dealer layouts, which set theirs.
        /// </summary>
        public FXIViews ActiveView { get; set; }

        public RFSTradingWindowLayout()
        {
            RFSSwapViewLayoutObj = new RFSSwapViewLayout();

            RFSSpotOutrightViewLayoutObj = new RFSSpotOutrightViewLayout();

            // Swap-points layouts start as an empty list, while the swap and spot/outright layouts
            // are single objects built up front.
            RFSSwapPointsViewLayoutList = new List<RFSSwapPointsViewLayout>();
        }
    }

    /// <summary>
    /// None is 0 and the four links count up from 1 to 4; GreenYellow follows at 5.
    /// </summary>
    public enum PanelLinks
    {
        None,
        FirstLink,
        SecondLink,
        ThirdLink,
        FourthLink,
        // Members the upper parts use, then other names they use for members above.
        GreenYellow,
        /// <summary>
        /// These aliases all equal None (0), so comparing any of them with None is true, and
        /// turning 0 back into text may give any of the four names.
        /// </summary>
        NONE = None,
        Unknown = None,
        NonBest = None
    }

    /// <summary>
    /// Ties a link value to a currency pair and a trading window id, both held as plain strings.
    /// </summary>
    public class PanelLinkDetails
    {
        public PanelLinks PanelLink { get; set; }
        public string Ccypair { get; set; }
        public string TradingWindowId { get; set; }
    }
}

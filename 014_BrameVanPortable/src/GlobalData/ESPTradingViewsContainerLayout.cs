/*
 * Holds the layout of one ESP trading-views container: the board, full book, ladder, chart and
 * prices sub-layouts, the active view, its row and column position, and its panel link. The
 * constructor builds every sub-layout, so none is null after construction. A new container starts
 * on the FXBoard view with no panel link.
 */
using System.Xml.Serialization;

namespace BrameVan.Portable.GlobalData
{
    public class ESPTradingViewsContainerLayout : ViewDetails
    {
        [XmlElement("FXBoardLayout")]
        public FXBoardLayout FXBoardLayoutObj { get; set; }

        [XmlElement("FullBookLayout")]
        public FullBookLayout FullBookLayoutObj { get; set; }

        [XmlElement("LadderLayout")]
        public LadderLayout LadderLayoutObj { get; set; }

        [XmlElement("FXChartLayout")]
        public FXChartLayout FXChartLayoutObj { get; set; }

        [XmlElement("PricesViewLayout")]
        public PricesViewLayout PricesViewLayoutObj { get; set; }

        public FXIViews ActiveView { get; set; }

        /// <summary>
        /// The constructor leaves RowIndex and ColumnIndex at 0.
        /// </summary>
        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }

        public PanelLinks PanelLink { get; set; }

        public ESPTradingViewsContainerLayout()
        {
            ActiveView = FXIViews.FXBoard;
            FXBoardLayoutObj = new FXBoardLayout();
            FullBookLayoutObj = new FullBookLayout();
            LadderLayoutObj = new LadderLayout();
            FXChartLayoutObj = new FXChartLayout();
            PricesViewLayoutObj = new PricesViewLayout();

            PanelLink = PanelLinks.None;
        }
    }
}

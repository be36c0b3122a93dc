/*
 * Serializable layout records for blotter grids: a shared base holds per-column settings plus
 * period and view strings, and four subclasses add their own options. The base constructor gives
 * every layout an empty, non-null column list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BrameVan.Portable.GlobalData
{
    public class BlotterDetails
    {
        /// <summary>
        /// XmlArray and XmlArrayItem write the list as a Columns element holding one ColumnDetails
        /// element per entry.
        /// </summary>
        [XmlArray("Columns")]
        [XmlArrayItem("ColumnDetails")]
        public List<ColumnDetails> Columns { get; set; }

        public string Period { get; set; }

        public string View { get; set; }

        public BlotterDetails()
        {
            Columns = new List<ColumnDetails>();
        }
    }

    public class DoneTradesViewLayout : BlotterDetails
    {
        public bool DisplayNetPosition { get; set; }

        public DoneTradesViewLayout()
        {
            // Done-trades layouts show net position unless a stored layout reads back false.
            DisplayNetPosition = true;
        }
    }

    public class OrdersViewLayout : BlotterDetails
    {
    }

    public class MessagesViewLayout : BlotterDetails
    {
    }

    public class PositionsViewLayout : BlotterDetails
    {
        public string GroupBy { get; set; }
    }

    public class ColumnDetails
    {
        public string Name { get; set; }

        public int DisplayIndex { get; set; }

        public int Width { get; set; }

        /// <summary>
        /// Nullable so a stored column can leave visibility unset, which is distinct from false.
        /// </summary>
        public bool? IsVisible { get; set; }
    }
}

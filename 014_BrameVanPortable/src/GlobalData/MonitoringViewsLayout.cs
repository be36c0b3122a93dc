/*
 * Serializable layouts for the monitoring screens; XmlRoot sets the root element name used when
 * each type is serialized as a whole document.
 */
using System.Xml.Serialization;

namespace BrameVan.Portable.GlobalData
{
    [XmlRoot("MonitoringViews")]
    public class MonitoringViewsLayout : ViewDetails
    {
        public DoneTradesViewLayout DoneTradesView { get; set; }

        public OrdersViewLayout OrdersView { get; set; }

        public PositionsViewLayout PositionsView { get; set; }

        public MessagesViewLayout MessagesView { get; set; }

        public MonitoringViewsLayout()
        {
            // All four blotter layouts are created here, each with an empty column list, and the
            // done-trades layout starts with net position shown.
            DoneTradesView = new DoneTradesViewLayout();
            OrdersView = new OrdersViewLayout();
            PositionsView = new PositionsViewLayout();
            MessagesView = new MessagesViewLayout();
        }
    }

    [XmlRoot("OrderStatusView")]
    public class OrderStatusViewLayout : ViewDetails
    {
    }

    [XmlRoot("ManualRFQStatusView")]
    public class ManualRFQStatusViewLayout : ViewDetails
    {
    }
}

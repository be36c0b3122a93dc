/*
 * Window layout model: ViewDetails holds the size, position and window flags of one view, and
 * ApplicationLayout adds the main window's child view layouts and a shared default currency-pair
 * list.
 */
using System.Collections.Generic;

namespace BrameVan.Portable.GlobalData
{
    public class ViewDetails
    {
        /// <summary>
        /// Size and Location start as fresh objects, so a new view never has them null.
        /// </summary>
        public ViewDetails()
        {
            Size = new ViewSize();
            Location = new ViewLocation();
        }
        public ViewSize Size { get; set; }
        public ViewLocation Location { get; set; }
        public bool Floating { get; set; }
        public bool Active { get; set; }
        public bool IsCollapsed { get; set; }
        public string WindowState { get; set; }
        public bool TopMost { get; set; }
    }

    public class ApplicationLayout : ViewDetails
    {
        /// <summary>
        /// The four child layouts are created up front, so after construction they are non-null
        /// unless a caller assigns null.
        /// </summary>
        public ApplicationLayout()
        {
            DealingViews = new DealingViewsLayout();
            MonitoringViews = new MonitoringViewsLayout();
            OrderStatusView = new OrderStatusViewLayout();
            ManualRFQStatusView = new ManualRFQStatusViewLayout();
        }

        public bool CompactView { get; set; }
        public DealingViewsLayout DealingViews { get; set; }
        public MonitoringViewsLayout MonitoringViews { get; set; }
        public OrderStatusViewLayout OrderStatusView { get; set; }
        public ManualRFQStatusViewLayout ManualRFQStatusView { get; set; }
        /// <summary>
        /// A single static list of fifteen pairs shared by every caller. The getter hands out the
        /// list itself, so any change to its contents is seen everywhere.
        /// </summary>
        public static List<string> DefaultCcyPairs { get; } = new List<string>
        {
            "EUR/USD",
            "USD/JPY",
            "GBP/USD",
            "USD/CHF",
            "USD/CAD",
            "AUD/USD",
            "NZD/USD",
            "EUR/JPY",
            "EUR/CAD",
            "EUR/AUD",
            "EUR/GBP",
            "GBP/CAD",
            "GBP/CHF",
            "AUD/CAD",
            "AUD/CHF"
        };
    }
}

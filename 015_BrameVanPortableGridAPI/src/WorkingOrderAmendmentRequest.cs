using System;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Amends a working order (order/amend: "orderId", "newOrderRate", "newOrderAmount",
    /// "newTriggerRate", "orderMetaData"); zero means unchanged.
    /// </summary>
    public class WorkingOrderAmendmentRequest
    {
        public string OrderId { get; set; }
        public decimal UpdatedPrice { get; set; }
        public decimal UpdatedAmount { get; set; }
        public decimal UpdatedStopPrice { get; set; }
        public string OrderMetaData { get; set; }
        public FXIViews FXIView { get; set; }
    }
}

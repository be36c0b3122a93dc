using System;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Cancels one order: GET order/cancel?oid=OrderId.
    /// </summary>
    public class OrderCancellationRequest
    {
        public string OrderId { get; set; }
    }
}

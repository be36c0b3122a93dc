using System;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Suspends or resumes one order (order/suspend or order/resume?oid=OrderId); the action and
    /// view come back in the ack.
    /// </summary>
    public class OrderSuspendResumeRequest
    {
        public string OrderId { get; set; }
        public SuspendResumeActions SuspendResumeAction { get; set; }
        public FXIViews FXIView { get; set; }
    }
}

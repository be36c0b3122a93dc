/*
 * Event data carrying a list of order requests for a handler to act on together.
 */
using BrameVan.Portable.GridAPI;
using System;
using System.Collections.Generic;

namespace BrameVan
{
    public class OrderBatchSubmitRequestEventArgs : EventArgs
    {
        public List<OrderRequest> OrderRequests { get; set; }
    }
}

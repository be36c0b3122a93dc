/*
 * Event data carrying a single order request to a handler.
 */
using BrameVan.Portable.GridAPI;
using System;

namespace BrameVan
{
    public class OrderSubmitRequestEventArgs : EventArgs
    {
        public OrderRequest OrderRequestObj { get; set; }
    }
}

/*
 * Event data for an active-order query result. It adds success and timeout flags to the order list
 * that OrderUpdateEventArgs holds. The list constructor marks the query successful and not timed
 * out. The parameterless one passes a null list and leaves both flags false.
 */
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    public class ActiveOrderQueryEventArgs : OrderUpdateEventArgs
    {
        public ActiveOrderQueryEventArgs() : base(null)
        {
        }

        /// <summary>
        /// Constructor to be used when handling successful response
        /// </summary>
        /// <param name="OrdersReceived"></param>
        public ActiveOrderQueryEventArgs(List<OrderBase> OrdersReceived) : base(OrdersReceived)
        {
            this.Successful = true;
            this.RequestTimedOut = false;
        }

        public bool Successful { get; set; }

        public bool RequestTimedOut { get; set; }
    }
}

/*
 * Event data holding a received order list. The constructor stores the given reference as is,
 * which can be null, as ActiveOrderQueryEventArgs passes.
 */
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    public class OrderUpdateEventArgs
    {
        private List<OrderBase> orderCollection;

        public OrderUpdateEventArgs(List<OrderBase> OrdersReceived)
        {
            this.orderCollection = OrdersReceived;
        }

        public List<OrderBase> OrderCollection
        {
            get { return orderCollection; }
        }
    }

}

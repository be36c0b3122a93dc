/*
 * Event data carrying MarketMakerCustomerSpreads keyed by string, given at construction and
 * exposed only through a getter.
 */
using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    public class MarketMakerCustomerSpreadsUpdateEventArgs
    {
        private Dictionary<String, MarketMakerCustomerSpreads> customerSpreadsUpdates;

        public MarketMakerCustomerSpreadsUpdateEventArgs(Dictionary<string, MarketMakerCustomerSpreads> CustomerSpreadsUpdateCollection)
        {
            // The dictionary reference is kept rather than copied, so the caller and every handler
            // see the same instance.
            customerSpreadsUpdates = CustomerSpreadsUpdateCollection;
        }

        public Dictionary<String, MarketMakerCustomerSpreads> CustomerSpreadsUpdates
        {
            get { return customerSpreadsUpdates; }
        }
    }
}

/*
 * An event payload for a trade request; unlike the price-request payload, its request stays null
 * until set.
 */
namespace BrameVan.Portable.GridAPI
{
    using System;

    public class RFSTradeRequestEventArgs  : EventArgs
    {

        public RFSTradeRequest RFSTradeRequestObj { get; set; }

        public RFSTradeRequestEventArgs()
        {

        }
    }
}

/*
 * An event payload carrying one price request, which starts as a new, empty RFSPriceRequest rather
 * than null.
 */
namespace BrameVan.Portable.GridAPI
{
    using System;
    public class RFSPriceRequestEventArgs : System.EventArgs
    {
        public RFSPriceRequestEventArgs()
        {
            RFSPriceRequestObj = new RFSPriceRequest();
        }

        public RFSPriceRequest RFSPriceRequestObj { get; set; }
    }
}

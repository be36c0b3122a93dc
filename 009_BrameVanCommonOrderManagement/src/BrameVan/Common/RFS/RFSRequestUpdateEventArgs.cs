/*
 * Carries an RFSRequest and a view identifier as an event payload.
 */
using System;
using BrameVan.Portable.GridAPI;

namespace BrameVan.Common.RFS
{
    public class RFSRequestUpdateEventArgs : EventArgs
    {
        public RFSRequest RFSRequestObj { get; set; }
        public String ViewId { get; set; }
    }
}

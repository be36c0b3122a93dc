/*
 * An event payload wrapping a list of request-state updates. It keeps the caller's list itself
 * rather than a copy, so later changes to that list show through Updates. A null list is accepted.
 */
namespace BrameVan.Portable.GridAPI
{
    using System.Collections.Generic;
    using BrameVan.Portable.GlobalData;

    public class RFSRequestStateEventArgs
    {
        List<RFSRequestStateUpdate> updateCollection;
        public RFSRequestStateEventArgs(List<RFSRequestStateUpdate> UpdateCollection)
        {
            this.updateCollection = UpdateCollection;
        }

        public List<RFSRequestStateUpdate> Updates
        {
            get { return this.updateCollection; }
        }
    }
}

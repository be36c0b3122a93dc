/*
 * Event data wrapping a list of ManualRFQRequest updates. The constructor keeps the caller's list
 * reference, so later changes to that list show through ManualRFQUpdateCollection.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace BrameVan.Portable.GridAPI
{
    public class ManualRFQUpdateEventArgs
    {
        private List<ManualRFQRequest> updates;

        public ManualRFQUpdateEventArgs(List<ManualRFQRequest> Updates)
        {
            updates = Updates;
        }

        public List<ManualRFQRequest> ManualRFQUpdateCollection
        {
            get
            {
                return updates;
            }
        }
    }
}

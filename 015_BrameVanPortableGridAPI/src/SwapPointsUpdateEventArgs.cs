/*
 * Event data wrapping a list of swap points updates. The constructor stores the caller's list
 * reference unchanged, so SwapPointsCollection returns that same list object.
 */
using System.Collections.Generic;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    public class SwapPointsUpdateEventArgs
    {
        private List<SwapPointsUpdateData> swapPointsCollection;

        public SwapPointsUpdateEventArgs(List<SwapPointsUpdateData> SwapPointsReceived)
        {
            this.swapPointsCollection = SwapPointsReceived;
        }

        public List<SwapPointsUpdateData> SwapPointsCollection
        {
            get { return swapPointsCollection; }
        }
    }
}

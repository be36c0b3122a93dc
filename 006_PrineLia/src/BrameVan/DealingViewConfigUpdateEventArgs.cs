/*
 * Carries a batch of dealing-view config changes in one array. A default struct holds a null
 * array.
 */
namespace BrameVan
{
    public struct DealingViewConfigUpdateEventArgs
    {
        public DealingViewConfigUpdateInfo[] DealingViewConfigUpdateList;
    }
}

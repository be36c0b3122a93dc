/*
 * Signature for handlers receiving a batch of dealing-view configuration updates.
 */
namespace BrameVan
{
    public delegate void DealingViewConfigUpdateEventHandler(object sender, DealingViewConfigUpdateEventArgs e);
}

/*
 * Signature for handlers told to cancel the RFS price of the view named by ViewId.
 */
namespace BrameVan
{
    public delegate void CancelRFSPriceEventHandler(object sender, string ViewId);
}

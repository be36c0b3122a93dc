/*
 * Declares the handler signature for broadcast alerts, taking a sender and
 * BroadcastAlertMessageEventArgs.
 */
namespace BrameVan.Portable.GridAPI
{
  public delegate void BroadcastAlertMessageEventHandler(object sender, BroadcastAlertMessageEventArgs e);
}

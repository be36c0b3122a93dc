/*
 * Declares the handler signature for chief dealer notifications, passing sender and
 * ChiefDealerNotificationEventArgs.
 */
namespace BrameVan.Portable.GridAPI
{
  public delegate void ChiefDealerNotificationEventHandler(object sender, ChiefDealerNotificationEventArgs e);
}

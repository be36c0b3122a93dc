using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
  /// <summary>
  /// Market Book Subscription delegate. 
  /// </summary>
  /// <param name="sender">GridAPIClient object</param>
  /// <param name="e">MarketBookSubscriptionResponseEventArgs object</param>
  public delegate void MarketBookSubscriptionResponseEventHandler(object sender, MarketBookSubscriptionResponseEventArgs e);
}

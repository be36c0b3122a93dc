namespace BrameVan.Portable.GridAPI
{
  /// <summary>
  /// FX Benchmark Price Subscription delegate. 
  /// </summary>
  /// <param name="sender">GridAPIClient object</param>
  /// <param name="e">FXBenchmarkPriceSubscriptionEventArgs object</param>
  public delegate void FXBenchmarkPriceSubscriptionResponseEventHandler(object sender, FXBenchmarkPriceSubscriptionEventArgs e); 
}

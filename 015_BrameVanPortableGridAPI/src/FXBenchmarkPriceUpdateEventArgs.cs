namespace BrameVan.Portable.GridAPI
{
	/// <summary>
	/// Delegate for benchmark price updates.
	/// </summary>
	public delegate void FXBenchmarkPriceUpdateEventHandler(object sender, FXBenchmarkPriceUpdateEventArgs e);
}

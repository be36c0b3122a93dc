namespace BrameVan.Portable.GridAPI
{
	/// <summary>
	/// Source of benchmark prices; each value matches a mid-rate channel in AsyncMessageTypes.
	/// </summary>
	public enum FXBenchmarkPriceSources
	{
		/// <summary>
		/// Corresponds to FXBMidRateUpdates.
		/// </summary>
		FXB,
		/// <summary>
		/// Corresponds to GMRMidRateUpdates.
		/// </summary>
		GMR
	}
}

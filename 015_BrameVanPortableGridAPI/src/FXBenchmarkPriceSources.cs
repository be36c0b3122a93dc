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
		GMR,
		/// <summary>
		/// Names the FX planner views use for the FXB benchmark.
		/// </summary>
		FXPlanner = FXB,
		FXPlannerStrategyPage = FXB,
		// Members the upper parts use.
		MIDRATE = 2,
		RefinitivWMR,
		// The source the board tile asks for its benchmark (IG) price.
		PRMPFXIG
	}
}

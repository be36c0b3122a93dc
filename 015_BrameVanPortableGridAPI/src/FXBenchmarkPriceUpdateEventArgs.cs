/*
 * Declares the benchmark price update handler and its event arguments, which carry one update's
 * prices in a dictionary keyed by currency pair.
 */
namespace BrameVan.Portable.GridAPI
{
	public delegate void FXBenchmarkPriceUpdateEventHandler(object sender, FXBenchmarkPriceUpdateEventArgs e);
}

namespace BrameVan.Portable.GridAPI
{
	/// <summary>
	/// Benchmark prices of one update, keyed by currency pair.
	/// </summary>
	public class FXBenchmarkPriceUpdateEventArgs : System.EventArgs
	{
		public FXBenchmarkPriceUpdateEventArgs(System.Collections.Generic.Dictionary<string, FXBenchmarkPrice> FXBenchmarkPriceUpdateCollection)
		{
			// Keeps the caller's dictionary reference as given; null is not rejected.
			this.FXBenchmarkPriceUpdateCollection = FXBenchmarkPriceUpdateCollection;
		}

		/// <summary>
		/// The private setter leaves the constructor as the only writer.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, FXBenchmarkPrice> FXBenchmarkPriceUpdateCollection { get; private set; }
	}
}

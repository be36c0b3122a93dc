/*
 * Names the currency pair and tenors for a swap points subscription, with a caller-chosen request
 * id.
 */
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
	public class SwapPointsSubscriptionRequest
	{
		#region Public Properties

		public string RequestId { get; set; }
		
		public string CcyPairName { get; set; }
		
		public List<string> TenorList { get; set; }
		#endregion
	}
}

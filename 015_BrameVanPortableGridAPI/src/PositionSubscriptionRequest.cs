/*
 * Describes a position subscription, including bookkeeping fields for retries, status and last
 * update. IsSameAs decides whether two requests ask for the same data.
 */
using System;

using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.GridAPI
{
	public class PositionSubscriptionRequest
	{
		#region Public Methods
		/// <summary>
		/// Compares only the eight fields that shape the data: dates, date basis, grouping, org
		/// updates, PnL currency, customer positions and duration. RequestId, AckId, retry count,
		/// status and update time are ignored, so a resent request still matches. A null argument
		/// throws NullReferenceException.
		/// </summary>
		public bool IsSameAs(PositionSubscriptionRequest RequestToCompare)
		{
			bool bSame = false;
			if (FromDate == RequestToCompare.FromDate && ToDate == RequestToCompare.ToDate &&
				UseTradeDate == RequestToCompare.UseTradeDate && GroupBy == RequestToCompare.GroupBy &&
				UpdatesRquiredForOrg == RequestToCompare.UpdatesRquiredForOrg && PNLCurrency == RequestToCompare.PNLCurrency &&
				IncludeCustomerPositions == RequestToCompare.IncludeCustomerPositions && PositionDuration == RequestToCompare.PositionDuration
				)
			{
				bSame = true;
			}

			return bSame;
		}
		#endregion

		#region  Public Properties
		public string RequestId { get; set; }
		public string AckId { get; set; }
		public DateTime FromDate { get; set; }
		public DateTime ToDate { get; set; }
		public bool UseTradeDate { get; set; }
		public string PNLCurrency { get; set; }
		public PositionGroupBy GroupBy { get; set; }
		public bool UpdatesRquiredForOrg { get; set; }
		public int RequestRetryAttempt { get; set; }
		public PositionSubscriptionStatus Status { get; set; }
		public double TimeLastUpdated { get; set; }
		public bool IncludeCustomerPositions { get; set; }
		public PositionDurations PositionDuration { get; set; } 
		#endregion
	}
}

/*
 * Describes a venue with its match type, optional fixing details and per-currency-pair settings.
 * Both lookup methods read the pair collection, which must be assigned first or they throw
 * NullReferenceException.
 */
using System;
using System.Collections.Generic;

using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
	public class RiskNetData
	{
		#region Public Properties

		public string VenueName { get; set; }
		public bool Default { get; set; }
		public RiskNetMatchTypes MatchType { get; set; }
		public bool FixingVenue { get; set; }
		public FixingDetails FixingDetailsObj { get; set; }
		public List<RiskNetCcyPairData> RiskNetCcyPairDataCollection { get; set; } 
		#endregion

		#region CCY Pair handling
		/// <summary>
		/// Returns the pair names in collection order, duplicates included.
		/// </summary>
		public List<string> GetCcyPairs()
		{
			List<string> Ccypairs = new List<string>();
			for (int i = 0; i < RiskNetCcyPairDataCollection.Count; i++)
			{
				Ccypairs.Add(RiskNetCcyPairDataCollection[i].Name);
			}

			return Ccypairs;
		}

		/// <summary>
		/// Returns the frequency of the first entry whose name matches exactly and
		/// case-sensitively. An unknown pair gives 0, which cannot be told apart from a stored
		/// zero.
		/// </summary>
		public decimal GetMatchFrequency(string CcyPairName)
		{
			decimal TempMatchFrequency = 0M;

			for (int i = 0; i < RiskNetCcyPairDataCollection.Count; i++)
			{
				if (RiskNetCcyPairDataCollection[i].Name == CcyPairName)
				{
					TempMatchFrequency = RiskNetCcyPairDataCollection[i].MatchFrequency;
					break;
				}
			}

			return TempMatchFrequency;
		}
		#endregion
	}

	public class FixingDetails
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public DateTime FixingTime { get; set; }
		public string TimeZone { get; set; }
	}
}

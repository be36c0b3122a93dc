using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// RiskNet venues of one kind, keyed by venue name.
    /// </summary>
    public class RiskNetDataCollection : Dictionary<string, RiskNetData>
    {
        /// <summary>The default venue, or null when none is marked default.</summary>
        public RiskNetData GetRiskNetReferenceData()
        {
            foreach (RiskNetData venue in this.Values)
            {
                if (venue.Default)
                    return venue;
            }
            return null;
        }

        /// <summary>The venue of that name, or null.</summary>
        public RiskNetData GetRiskNetReferenceData(string VenueName)
        {
            RiskNetData venue;
            this.TryGetValue(VenueName, out venue);
            return venue;
        }

        /// <summary>The venue whose fixing is named FixingName, or null.</summary>
        public RiskNetData GetRiskNetReferenceDataByFixingName(string FixingName)
        {
            foreach (RiskNetData venue in this.Values)
            {
                if (venue.FixingDetailsObj != null && venue.FixingDetailsObj.Name == FixingName)
                    return venue;
            }
            return null;
        }

        public List<string> GetVenues()
        {
            return new List<string>(this.Keys);
        }

        /// <summary>Name of the default venue, or null.</summary>
        public string GetDefaultVenue()
        {
            RiskNetData venue = GetRiskNetReferenceData();
            return venue == null ? null : venue.VenueName;
        }
    }
}

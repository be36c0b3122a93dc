// The currency pair reference data that Loader.ProcessCcyPairRefData builds
// from a supportedCcypairs reply (pairs keyed by name, providers keyed by short name).
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using System.Collections.Generic;
using System.Linq;

namespace BrameVan.Common.RefData
{
    public class CcyPairReferenceDataCollection
    {
        private Dictionary<string, CcyPairReferenceData> ccyPairs = new Dictionary<string, CcyPairReferenceData>();
        private Dictionary<string, Organization> providers = new Dictionary<string, Organization>();

        public CcyPairReferenceData this[string CcyPairName]
        {
            get { return ccyPairs[CcyPairName]; }
            set { ccyPairs[CcyPairName] = value; }
        }

        /// <summary>
        /// All providers named in the reply's providerInfo, in reply order.
        /// </summary>
        public List<Organization> SupportedProviders
        {
            get { return providers.Values.ToList(); }
        }

        public void AddProviders(Dictionary<string, ProviderInfo> ProviderInfoDictionary)
        {
            if (ProviderInfoDictionary == null)
            {
                return;
            }

            foreach (ProviderInfo info in ProviderInfoDictionary.Values)
            {
                Organization org = new Organization();
                org.ShortName = info.Name;
                org.LongName = info.LongName;
                org.Index = info.Index;
                org.IsRFSEnabled = info.SupportsRFS;
                providers[info.Name] = org;
            }
        }

        /// <summary>
        /// Maps provider names to the organizations added by AddProviders. A name without
        /// provider info is skipped, or with IncludeUnknown gets an organization carrying only its name.
        /// </summary>
        public List<Organization> GetProviders(List<string> ProviderNames, bool IncludeUnknown)
        {
            List<Organization> result = new List<Organization>();
            if (ProviderNames == null)
            {
                return result;
            }

            foreach (string name in ProviderNames)
            {
                Organization org;
                if (providers.TryGetValue(name, out org))
                {
                    result.Add(org);
                }
                else if (IncludeUnknown)
                {
                    org = new Organization();
                    org.ShortName = name;
                    result.Add(org);
                }
            }
            return result;
        }

        public List<string> GetSupportedCcyPairs()
        {
            return ccyPairs.Keys.ToList();
        }

        public CurrencyPair[] GetSupportedCcyPairObjects()
        {
            return ccyPairs.Values.Select(x => x.CurrencyPairObj).ToArray();
        }

        public FXRateBasis[] GetQuoteConventionList()
        {
            return ccyPairs.Values.Select(x => x.FXRateBasisObj).ToArray();
        }
    }
}

/*
 * Base layout shared by RFS trade views. It holds notes, a pair, a grid position, MiFID settings
 * and two provider lists. The provider lists are stored as comma-joined strings, and the Get and
 * Set pairs convert between those strings and sequences of ids.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Represents the RFS Trade View Base layout
    ///<para></para>
    /// This class has all the layout properties for the RFS Trade View base.
    /// This will be used by both Spot outright and Swap view.
    /// </summary>
    public class RFSTradeViewLayout
    {
        public string Notes { get; set; }
        public string LegalEntiry { get; set; }

        public CcyPairTenor CcyPairTenorObj { get; set; }

        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }

        [XmlElement("MifidDetails")]
        public MifidViewLayout MifidDetails { get; set; }

        public string SortedProviders { get; set; }
        public string SelectedProviders { get; set; }

        public RFSTradeViewLayout()
        {
            MifidDetails = new MifidViewLayout();

            CcyPairTenorObj = new CcyPairTenor();
        }

        /// <summary>
        /// Null, empty or whitespace text gives an empty sequence. Otherwise the text is split on
        /// commas with no trimming, so "P1,,P2" gives "P1", "", "P2".
        /// </summary>
        public IEnumerable<string> GetSelectedProviders()
        {
            IEnumerable<string> ProviderIds = Enumerable.Empty<string>();
            if (!string.IsNullOrWhiteSpace(SelectedProviders))
            {
                ProviderIds = SelectedProviders.Split(',').AsEnumerable();
            }
            return ProviderIds;
        }

        /// <summary>
        /// A null or empty input leaves the stored string as it was instead of clearing it. An
        /// input of "P1","P2" is stored as "P1,P2". Count() and Join each enumerate the input.
        /// </summary>
        public void SetSelectedProviders(IEnumerable<string> Providers)
        {
            if (Providers != null && Providers.Count() > 0)
            {
                SelectedProviders = string.Join(",", Providers);
            }
        }

        /// <summary>
        /// Works like GetSelectedProviders but reads SortedProviders.
        /// </summary>
        public IEnumerable<string> GetSortedProviders()
        {
            IEnumerable<string> ProviderIds = Enumerable.Empty<string>();
            if (!string.IsNullOrWhiteSpace(SortedProviders))
            {
                ProviderIds = SortedProviders.Split(',').AsEnumerable();
            }
            return ProviderIds;
        }

        public void SetSortedProviders(IEnumerable<string> Providers)
        {
            if (Providers != null && Providers.Count() > 0)
            {
                SortedProviders = string.Join(",", Providers);
            }
        }
    }
}

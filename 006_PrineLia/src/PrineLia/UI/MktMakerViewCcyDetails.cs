/*
 * Holds the market maker view details for one currency pair: its supported providers, the selected
 * providers, tier rows and strategy settings. Supported providers are shown through a
 * CollectionViewSource whose view sorts by Name in ascending order. The view keeps only providers
 * whose name contains the search text, ignoring case. Assigning SupportedProviders points the view
 * source at the new collection, and setting ProviderSearchText re-runs the filter. Two equality
 * comparers match currency details by CcyPair and providers by Name.
 */
#region Using Directives

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using BrameVan.Portable.GridAPI;
using System.Windows.Data;
using System.Globalization;
using BrameVan.Common.Data;

#endregion

namespace PrineLia.UI
{
    public class MktMakerViewCcyDetails : MktMakerViewBase
    {

        #region Constructors
        public MktMakerViewCcyDetails()
        {
            // Sort and filter are set once here on the source, so they still apply after
            // SupportedProviders swaps in a new collection.
            supportedProvidersViewSource = new CollectionViewSource();
            supportedProvidersViewSource.SortDescriptions.Add(new SortDescription() { PropertyName = "Name", Direction = ListSortDirection.Ascending });
            supportedProvidersViewSource.Filter += (sender, e) =>
            {
                MktMakerViewProvider provider = e.Item as MktMakerViewProvider;

                if (provider != null)
                {
                    // Both sides are upper-cased with the invariant culture, so the search "ab"
                    // matches "Cable", and an empty search text matches every name; items that are
                    // not providers keep the default acceptance.
                    e.Accepted = provider.Name.ToUpper(CultureInfo.InvariantCulture).Contains(ProviderSearchText.ToUpper(CultureInfo.InvariantCulture));
                }
            };
        }

        #endregion

        #region Member variables
        private CollectionViewSource supportedProvidersViewSource;
        private ObservableCollection<MktMakerViewProvider> supportedProviders;
        private string providerSearchText = string.Empty;
        #endregion


        #region Public properties

        public string CcyPair { get; set; }
        public ObservableCollection<MktMakerViewProvider> SupportedProviders
        {
            get
            {
                return supportedProviders;
            }

            set
            {
                supportedProviders = value;

                // Giving the view source a new collection makes it build a new view, which
                // SupportedProvidersView then returns.
                supportedProvidersViewSource.Source = supportedProviders;

            }
        }
        public ObservableCollection<MktMakerViewProvider> SelectedProviders { get; set; }
        public ObservableCollection<MktMakerViewTieredConfigData> TieredConfigData { get; set; }

        /// <summary>
        /// If this is TRUE it indicates a fixed spread is set to this cur pair and the tiers are computed based on
        /// dynamic spread. So the first tier's spread is used as a minimum spread limit.
        /// If this is FALSE the specified spread values in each tier are considered as minimum values.
        /// </summary>
        public bool UseFixedSpreadAsMinimumSpread { get; set; }
        public MarketMakerAggregationStrategies AggregationStrategy { get; set; }
        #endregion

        public string ProviderSearchText
        {
            get
            {
                return providerSearchText;
            }
            set
            {
                providerSearchText = value;
                NotifyPropertyChanged(this, "ProviderSearchText");
                // Refresh runs the filter lambda again over every item, because a change to the
                // search text alone does not re-filter the view.
                SupportedProvidersView.Refresh();
            }
        }

        public ICollectionView SupportedProvidersView
        {
            get
            {
                return this.supportedProvidersViewSource.View;
            }
        }
    }

    /// <summary>
    /// Two details are equal when their CcyPair strings match ordinally and case-sensitively; a
    /// null CcyPair hashes to 0.
    /// </summary>
    public class MktMakerViewCcyDetailsComparer : EqualityComparer<MktMakerViewCcyDetails>
    {
        public override bool Equals(MktMakerViewCcyDetails x, MktMakerViewCcyDetails y)
        {
            return x.CcyPair.Equals(y.CcyPair);
        }
        public override int GetHashCode(MktMakerViewCcyDetails obj)
        {
            return obj.CcyPair == null ? 0 : obj.CcyPair.GetHashCode();
        }
    }
    /// <summary>
    /// Providers are matched by an ordinal, case-sensitive compare of Name, so "ABC" and "abc"
    /// count as different providers; a null Name hashes to 0.
    /// </summary>
    public class MktMakerViewProviderComparer : EqualityComparer<MktMakerViewProvider>
    {
        public override bool Equals(MktMakerViewProvider x, MktMakerViewProvider y)
        {
            return x.Name.Equals(y.Name);
        }
        public override int GetHashCode(MktMakerViewProvider obj)
        {
            return obj.Name == null ? 0 : obj.Name.GetHashCode();
        }
    }
}

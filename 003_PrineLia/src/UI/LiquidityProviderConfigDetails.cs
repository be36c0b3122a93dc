/*
 * Holds the providers in their display order, the names switched on and the price-or-provider sort
 * choice, so GetLPConfiguration can hand back what the list shows and LoadLPConfiguration can
 * rebuild it.
 */
using System;
using System.Collections.Generic;

using BrameVan.Portable.GlobalData;
namespace PrineLia.UI
{
    public class LiquidityProviderConfigDetails
    {
        public IEnumerable<String> SortedProviders { get; set; }
        public IEnumerable<String> SelectedProviders { get; set; }
        public RFSPriceSortType RFSPriceSortType { get; set; }

        public LiquidityProviderConfigDetails(IEnumerable<String> SortedProviders, 
                                              IEnumerable<String> SelectedProviders,
                                              RFSPriceSortType RFSPriceSortType)
        {
            // Stored as passed, so a deferred LINQ query is evaluated only when it is enumerated.
            this.SortedProviders = SortedProviders;
            this.SelectedProviders = SelectedProviders;
            this.RFSPriceSortType = RFSPriceSortType;
        }
    }
}

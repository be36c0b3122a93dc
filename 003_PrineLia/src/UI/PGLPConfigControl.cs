/*
 * A provider list whose rows come wholly from the passed details rather than the RFS-enabled
 * providers in the options, with the header and sort rows shrunk to 8 pixels.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;

namespace PrineLia.UI
{
    public class PGLPConfigControl : LPConfigurationControl
    {
        public PGLPConfigControl() : base()
        {
            this.rowLPHeader.Height = new System.Windows.GridLength(8, System.Windows.GridUnitType.Pixel);
            this.rowSortBy.Height = new System.Windows.GridLength(8, System.Windows.GridUnitType.Pixel);
            this.rowLPConfigContent.Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            this.borderRoot.Height = 230;
            this.listBoxLP.Height = 150;
        }

        /// <summary>
        /// Unlike the base load, this keeps SortedProviders order exactly, drops no name and leaves
        /// the sort radio buttons untouched; both sequences must be non-null.
        /// </summary>
        public override void LoadLPConfiguration(LiquidityProviderConfigDetails LPConfigDetails)
        {
            liquidityProviders = new ObservableCollection<LiquidityProvider>();

            //LPs and their status are passed in the details. No need for separate options
            foreach (string lp in LPConfigDetails.SortedProviders)
            {
                LiquidityProvider curLP = new LiquidityProvider { Name = lp };
                curLP.Status = LPConfigDetails.SelectedProviders.Contains(lp);

                liquidityProviders.Add(curLP);
            }
            listBoxLP.ItemsSource = liquidityProviders;

        }
    }
}

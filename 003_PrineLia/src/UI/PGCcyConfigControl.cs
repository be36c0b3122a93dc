/*
 * Reuses the provider list control to pick currencies: the constructor swaps in currency title and
 * error text and shrinks the header and sort rows, and the load fills the list from the passed
 * details instead of the RFS options.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;

using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    public class PGCcyConfigControl : LPConfigurationControl
    {
        public PGCcyConfigControl() : base()
        {
            this.tbTitle.Text = MessageDisplayUtils.Instance.GetDisplayText("ID_PG_CCY_CONFIG_TITLE");
            // Set after the base constructor has run, so ValidateControls shows the currency
            // message rather than the provider one.
            this.errorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_PG_CCY_CONFIG_ERROR");

            this.rowLPHeader.Height = new System.Windows.GridLength(8, System.Windows.GridUnitType.Pixel);
            this.rowSortBy.Height = new System.Windows.GridLength(8, System.Windows.GridUnitType.Pixel);
            this.rowLPConfigContent.Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            this.borderRoot.Height = 230;
            this.listBoxLP.Height = 150;
        }

        public override void LoadLPConfiguration(LiquidityProviderConfigDetails LPConfigDetails)
        {
            liquidityProviders = new ObservableCollection<LiquidityProvider>();

            //Currencies are passed in the details. No need for separate options
            foreach (string curncy in LPConfigDetails.SortedProviders)
            {
                LiquidityProvider curcy = new LiquidityProvider { Name = curncy };
                // Ticked only if the name is in SelectedProviders: sorted EUR, USD, JPY with
                // selected USD gives only USD ticked, in sorted order.
                curcy.Status = LPConfigDetails.SelectedProviders.Contains(curncy);

                liquidityProviders.Add(curcy);
            }
            listBoxLP.ItemsSource = liquidityProviders;
        }
    }
}

/*
 * Market-maker form of the pro price ladder: it shows the dealt-currency label instead of the
 * currency-pair combo, and collapses the order amount, override and padding columns.
 */
using System.Collections.Generic;

using PrineLia.GlobalData;
using BrameVan.Portable.GlobalData;

using Options = BrameVan.Common.RefData.Options;

namespace PrineLia.UI
{
	public class FXMarketMakerPriceGridLadder : FXPriceGridLadderPro
	{
		public FXMarketMakerPriceGridLadder( FXIViews DealingViewType, int BookDepth, List<string> ProviderList )
			: base( DealingViewType, BookDepth, ProviderList )
		{
			// The pair column is fixed at 68 units, since the hidden combo no longer sets its
			// width.
			this.comboCcyPairContainer.MinWidth = 68;
			this.comboCcyPairContainer.Width = new System.Windows.GridLength( 68 );
			this.comboCcyPair.Visibility = System.Windows.Visibility.Collapsed;
			this.labelDealtCcy.Visibility = System.Windows.Visibility.Visible;
			this.comboOrderAmountContainer.Width = new System.Windows.GridLength( 0 );
			overrideBtnContainer.Width = new System.Windows.GridLength( 0 );
			columnPadding.Width = new System.Windows.GridLength( 0 );
		}

		protected override List<string> GetCcyPairsForLoading()
		{
			// Loads pairs from the FXI options; when AppData.OptionsObj is null or not an Options
			// instance, the list is empty.
			var _options = AppData.OptionsObj as Options;
			return _options != null
							? _options.FXIOptionsObj.GetCcyPairList()
							: new List<string>();
		}
	}
}

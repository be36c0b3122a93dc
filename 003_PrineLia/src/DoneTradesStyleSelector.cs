#region Namespaces.

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows;
using System.Windows.Controls;
using BrameVan.Portable.GridAPI;

#endregion

namespace PrineLia
{
	/// <summary>
	/// Used to select the style of a done trades row.
	/// </summary>
	public class DoneTradesStyleSelector : StyleSelector
	{
		#region Enums, Constants and Types.

		#endregion

		#region Fields.

		#endregion

		#region Properties.

		/// <summary>
		/// Gets and set buy trade style.
		/// </summary>
		public static Style BuyTradeStyle { get; set; }


		/// <summary>
		/// Gets and set sell trade style.
		/// </summary>
		public static Style SellTradeStyle { get; set; }
		
		#endregion

		#region Routed Event Definitions.

		#endregion

		#region Construction and Destruction.

		#endregion

		#region Implementation of Interfaces.

		#endregion

		#region Overrides.

		/// <summary>
		/// Selects the style of the trade done row.
		/// </summary>
		/// 
		/// <param name="item">
		/// Object to consider when choosing the desired container.
		/// </param>
		/// 
		/// <param name="container">
		/// The container element for which the style is applied.
		/// </param>
		/// 
		/// <returns>
		/// Trade done style.
		/// </returns>
		public override Style SelectStyle( object item , DependencyObject container )
		{
			//Cast as Trade to get the buy sell.
			Trade Item = item as Trade;
			// The style applies only when the container is a GridViewCell; a row container, or any
			// other, falls through to the base selector.
			GridViewCell gridCell = container as GridViewCell;

			//No item.
			if ( Item == null || gridCell == null || BuyTradeStyle == null ||
				SellTradeStyle == null )
			{
				// If either trade style is not yet set, every row gets the base style, even though
				// the other style may be present.
				return base.SelectStyle( item , container );
			}

			//Check if the item is a buy.
			if ( Item.BuySell == OrderSides.Buy )
			{
				// Buy and sell are checked separately so that any other side value still reaches
				// the base style below.
				return BuyTradeStyle;
			}
			
			//Check if the item is a sell.
			if ( Item.BuySell == OrderSides.Sell )
			{
				return SellTradeStyle;
			}

			// Reached when the side is neither buy nor sell.
			return base.SelectStyle( item , container );
		}

		#endregion

		#region Methods.

		#endregion

		#region Events handlers.

		#endregion
	}
}

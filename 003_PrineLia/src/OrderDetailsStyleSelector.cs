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
	/// Used to select the style of a order details row.
	/// </summary>
	public class OrderDetailsStyleSelector : StyleSelector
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
		/// Selects the style of the order details row.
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
		/// Order details style.
		/// </returns>
		public override Style SelectStyle( object item , DependencyObject container )
		{
			//Cast as Trade to get the buy sell.
			Trade Item = item as Trade;
			// Unlike the done trades selector, this one expects a GridViewRow, so cell containers
			// fall through to the base style.
			GridViewRow gridRow = container as GridViewRow;
			
			//No item.
			if ( Item == null || gridRow == null || BuyTradeStyle == null ||
				SellTradeStyle == null )
			{
				// Both trade styles must be set, and the item must be a Trade, not an Order.
				return base.SelectStyle( item , container );
			}

			//Check if the item is a buy.
			if ( Item.BuySell == OrderSides.Buy )
			{
				return BuyTradeStyle;
			}
			
			//Check if the item is a sell.
			if ( Item.BuySell == OrderSides.Sell )
			{
				return SellTradeStyle;
			}

			// A side other than buy or sell keeps the base style.
			return base.SelectStyle( item , container );
		}

		#endregion

		#region Methods.

		#endregion

		#region Events handlers.

		#endregion
	}
}

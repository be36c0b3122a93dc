#region Namespaces.

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows;
using System.Windows.Controls;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.GridAPI;

#endregion

namespace PrineLia
{
	/// <summary>
	/// Used to select the style of the orders grid row container.
	/// </summary>
	public class OrdersStyleSelector : StyleSelector
	{
		#region Enums, Constants and Types.

		#endregion

		#region Fields.

		#endregion

		#region Properties.

		/// <summary>
		/// Gets and set buy order style.
		/// </summary>
		public static Style BuyOrderStyle { get; set; }


		/// <summary>
		/// Gets and set sell order style.
		/// </summary>
		public static Style SellOrderStyle { get; set; }
		
		#endregion

		#region Routed Event Definitions.

		#endregion

		#region Construction and Destruction.

		#endregion

		#region Implementation of Interfaces.

		#endregion

		#region Overrides.

		/// <summary>
		/// Selects the style of the order row.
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
		/// Order style.
		/// </returns>
		public override Style SelectStyle( object item , DependencyObject container )
		{
			//Cast as Order to get the buy sell.
			Order Item = item as Order;
			// As in the done trades selector, only a GridViewCell container is styled; any other
			// container gets the base style.
			GridViewCell gridCell = container as GridViewCell;

			//No item.
			if ( Item == null || gridCell == null || BuyOrderStyle == null ||
				SellOrderStyle == null )
			{
				// Both order styles must be set before either is used; with only one set, every
				// order row keeps the base style.
				return base.SelectStyle( item , container );
			}

			//Check if the item is a buy.
			if ( Item.BuySell == OrderSides.Buy )
			{
				// The side decides the style; whether the row is alternating plays no part here.
				return BuyOrderStyle;
			}
			
			//Check if the item is a sell.
			if ( Item.BuySell == OrderSides.Sell )
			{
				return SellOrderStyle;
			}

			// An order side other than buy or sell gets the base style.
			return base.SelectStyle( item , container );
		}

		#endregion

		#region Methods.

		#endregion

		#region Events handlers.

		#endregion
	}
}

/*
 * A price entry control that offsets its increment button 0.3 from top and right, and its
 * decrement button 0.3 from right and bottom.
 */
#region Using Directives

using System.Windows;

#endregion

namespace PrineLia.UI
{
	public class FXSDPriceEntryControl : FXPriceEntryControl
	{
		#region Construction

		public FXSDPriceEntryControl(): base()
		{
			this.btnIncrement.Margin = new Thickness(0, 0.3, 0.3, 0);
			this.btnDecrement.Margin = new Thickness(0, 0, 0.3, 0.3);
		}

		#endregion
	}
}

/*
 * A price entry control whose increment and decrement buttons are made compact, with no padding,
 * square corners and font size 7.
 */
#region Using Directives

using System.Windows;

#endregion

namespace PrineLia.UI
{
	public class FXLimitPriceEntryControl : FXPriceEntryControl
	{
		#region Construction

		public FXLimitPriceEntryControl(): base()
		{
			this.btnIncrement.Padding = new Thickness(0);
			this.btnIncrement.CornerRadius = new System.Windows.CornerRadius(0);
			this.btnIncrement.FontSize = 7;

			this.btnDecrement.Padding = new Thickness(0);
			this.btnDecrement.CornerRadius = new System.Windows.CornerRadius(0);
			this.btnDecrement.FontSize = 7;
		}

		#endregion
	}
}

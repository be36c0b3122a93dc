/*
 * Turns an order-side display value into the buy or sell foreground brush from application
 * resources. Conversion works one way only, and ConvertBack throws.
 */
using BrameVan.Portable.GridAPI;
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;

namespace PrineLia.UI
{
    public class SelectedItemForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a null value reaches this branch, and it yields a null brush; any other object
            // is compared by its ToString text.
            if (value == null && !(value is string))
            {
                return null;
            }

            SolidColorBrush buyColor = Application.Current.Resources["buyForeColor"] as SolidColorBrush;
            SolidColorBrush sellColor = Application.Current.Resources["sellForeColor"] as SolidColorBrush;
            string orderSide = value.ToString();

            // Any text other than the sell display name, including unknown text, gets the buy
            // brush.
            SolidColorBrush retVal = buyColor;
            if (orderSide == OrderSidesDisplayNameMap.SELL)
            {
                retVal = sellColor;
            }

            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * A WPF binding converter that shows an element only while the bound tab index is 0 and collapses
 * it otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PrineLia.UI
{
    public class SelectedTabItemToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility vis = Visibility.Collapsed;
            if (value != null)
            {
                // Null gives Collapsed. A non-null value must be a boxed int, or the cast throws;
                // for example, 0 gives Visible and 2 gives Collapsed.
                int tabIndex = (int)value;
                vis = (tabIndex == 0) ? Visibility.Visible : Visibility.Collapsed;
            }
            return vis;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the source-to-target direction is supported, so a two-way binding would throw
            // here.
            throw new NotImplementedException();
        }
    }
}

/*
 * Converts a binding value to Visibility. The integer 1 gives Visible. Any other integer, null or
 * non-integer gives Collapsed.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace PrineLia.UI
{
    public class SelectedIndexToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;

            if (value != null && value is int)
            {
                int x = (int)value;
                visibility = x == 1 ? Visibility.Visible : Visibility.Collapsed;
            }
            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way. Binding back from Visibility is rejected.
            throw new NotSupportedException();
        }

        #endregion
    }
}

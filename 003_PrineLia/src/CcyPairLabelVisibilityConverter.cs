/*
 * Converts a value into a Visibility for binding: null, empty or whitespace-only text gives
 * Visible, and any other value gives Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace PrineLia
{
    public class CcyPairLabelVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility   visibility = Visibility.Collapsed;
            // ToString() is checked as well as null, so a non-string value whose text is blank
            // also counts as empty.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                visibility = Visibility.Visible;
            }

            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

using System;
using System.Windows.Data;

namespace PrineLia.UI
{
    /// <summary>
    /// Converted to set IsEnabled Value of GridViewDeleteColumn
    /// </summary>
    public class ItemsCountToIsEnabledConverted : IValueConverter
    {
        /// <summary>
        /// Converts Object Items Collection Count to Boolean value to set Enabled/Disabled states
        /// </summary>
        /// <param name="value">The value produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var retValue = true;

            // Any value that is not a DataItemCollection, including null, leaves the result true,
            // so deletion stays enabled by default.
            if (value != null && value is Telerik.Windows.Data.DataItemCollection)
            {
                var collection = value as Telerik.Windows.Data.DataItemCollection;
                // A count of zero or one disables deletion, so the last remaining row can never be
                // removed through this column.
                if (collection.Count <= 1)
                {
                    retValue = false;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding is one-way only; using this converter in a two-way binding throws.
            throw new NotSupportedException();
        }
    }
}

/*
 * Two WPF binding converters format chart labels. AxisYValueConverter receives a value and a
 * display precision from a multi-binding. It parses the value as a decimal in the binding culture
 * and passes it to the shared FormatterBase instance, falling back to the raw string when an input
 * is missing or unusable. TickChartTrackBallTimeStampConverter turns a ChartData point into a
 * "Time: HH:mm:ss" label.
 */
using System;
using System.Linq;
using Telerik.Windows.Controls.ChartView;
using System.Windows.Data;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using System.Windows;

namespace PrineLia.UI
{
    public class AxisYValueConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Validate the input value..
            if (values == null || values.Length == 0)
            {
                return string.Empty;
            }
            else if(values.Length < 2)
            {
                // When no precision is bound, the value's own string is shown unformatted.
                return values[0].ToString();
            }
            else if (values[1] == null)
            {
                return values[0].ToString();
            }

            // Get the input value
            string value = System.Convert.ToString(values[0], culture);

            // Get the value of the precision to be displayed..
            int precision = 2;
            try
            {
                // An unboxing cast only succeeds on a boxed int, so a long, double or string
                // precision throws and the unparsed text is returned.
                precision = (int)values[1];
            }
            catch(Exception)
            {
                return value;
            }

            decimal decimalvalue;
            // ToString and TryParse both use the binding culture, so the text round-trips, and
            // NumberStyles.Any also accepts group separators, signs and exponents.
            if (decimal.TryParse(value, System.Globalization.NumberStyles.Any, culture, out decimalvalue))
            {
                value = FormatterBase.Instance.GetFormattedValue(decimalvalue, precision);
            }

            // Return the formatted value
            return value;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Converter to display the tradetick info in the tooltip
    /// </summary>
    public class TickChartTrackBallTimeStampConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // This stays empty when TimeStamp is DateTime.MinValue, which means no time is shown.
            string timestamp = string.Empty;
            ChartData data = value as ChartData;

            if (data == null)
            {
                return string.Empty;
            }

            // Get the time stamp
            if (data.TimeStamp != DateTime.MinValue)
            {
                DateTime timeStamp = data.TimeStamp;
                // Adjust to local timezone only if the data is received in UTC format
                if (FormatterBase.Instance.ApplicationTimeZone ==
                    ApplicationTimeZones.Local)
                {
                    // ConvertTime takes the Kind of TimeStamp as its source zone, so only values
                    // marked UTC are actually shifted.
                    timeStamp = TimeZoneInfo.ConvertTime(data.TimeStamp, TimeZoneInfo.Local);
                }
                // HH is a 24-hour clock, and the date is dropped.
                timestamp = "Time: " + timeStamp.ToString("HH:mm:ss");
            }

            return timestamp;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}

namespace BrameVan.Portable.Utils
{
    /// <summary>
    /// Converter calls in extension form, as the upper parts write them.
    /// </summary>
    public static class ConverterExtensions
    {
        public static string ConvertToString(this decimal InputValue)
        {
            return Converter.ConvertToString(InputValue);
        }

        /// <summary>
        /// A null value (for example an unset IsChecked) counts as false.
        /// </summary>
        public static bool ToBool(this bool? InputValue)
        {
            return InputValue == true;
        }
    }
}

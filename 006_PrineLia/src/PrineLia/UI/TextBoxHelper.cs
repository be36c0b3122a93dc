/*
 * Registers two attached string properties, both named Watermark and both defaulting to empty. One
 * is owned by TextBoxHelper and one by PasswordBoxHelper. Each has a Get and Set pair that reads
 * or writes the value on any DependencyObject, which is how XAML styles reach them.
 */
namespace PrineLia.UI
{
    using System.Windows;

    /// <summary>
    /// Attached watermark text of the login text and password boxes; their styles show it while the
    /// box is empty.
    /// </summary>
    public static class TextBoxHelper
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.RegisterAttached(
            "Watermark", typeof(string), typeof(TextBoxHelper), new FrameworkPropertyMetadata(string.Empty));

        public static string GetWatermark(DependencyObject Element)
        {
            // Gives the empty default until a value is set; Element must not be null.
            return (string)Element.GetValue(WatermarkProperty);
        }

        public static void SetWatermark(DependencyObject Element, string Value)
        {
            Element.SetValue(WatermarkProperty, Value);
        }
    }

    /// <summary>
    /// Registers the same property under a second owner type, so XAML writes it as
    /// PasswordBoxHelper.Watermark.
    /// </summary>
    public static class PasswordBoxHelper
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.RegisterAttached(
            "Watermark", typeof(string), typeof(PasswordBoxHelper), new FrameworkPropertyMetadata(string.Empty));

        public static string GetWatermark(DependencyObject Element)
        {
            return (string)Element.GetValue(WatermarkProperty);
        }

        public static void SetWatermark(DependencyObject Element, string Value)
        {
            Element.SetValue(WatermarkProperty, Value);
        }
    }
}

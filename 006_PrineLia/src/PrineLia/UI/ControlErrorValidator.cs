/*
 * A WPF validation rule that accepts every value: it ignores the value and culture and always
 * returns a valid result with an empty message.
 */
using System.Windows.Controls;

namespace PrineLia.UI
{
    public class ControlErrorValidator : System.Windows.Controls.ValidationRule
    {
        #region ValidationRule Membe

        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            return new System.Windows.Controls.ValidationResult(true, string.Empty);
        }

        #endregion
    }
}

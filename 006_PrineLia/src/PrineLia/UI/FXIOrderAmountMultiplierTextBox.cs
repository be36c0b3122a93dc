namespace PrineLia.UI
{
    using BrameVan.Portable.Finance;
    using BrameVan.Portable.Utils;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// FXI order amount multiplier textbox
    /// </summary>
    public class FXIOrderAmountMultiplierTextBox : TextBox
    {
        /// <summary>
        /// Const for default multiplier
        /// </summary>
        private const int DEFAULT_MULTIPLIER = 2;

        /// <summary>
        /// Initializes a new instance of the <see cref="FXIOrderAmountMultiplierTextBox" /> class.
        /// </summary>
        public FXIOrderAmountMultiplierTextBox()
        {
            this.TextAlignment = TextAlignment.Right;
            this.MaxLength = 2;
            this.Reset();
            this.SetStyle();
        }

        /// <summary>
        /// Overriden Key down preview
        /// </summary>
        /// <param name="e">KeyEventArgs</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            bool isValidKey = false;

            switch (e.Key)
            {
                case Key.Back:
                case Key.Tab:
                case Key.End:
                case Key.Home:
                case Key.Left:
                case Key.Right:
                case Key.Delete:
                    isValidKey = true;
                    break;
                default:
                    // Only digits 1 to 9 are allowed, so zero can never be typed and a typed
                    // multiplier lies between 1 and 99.
                    isValidKey = (e.Key >= Key.D1 && e.Key <= Key.D9) || (e.Key >= Key.NumPad1 && e.Key <= Key.NumPad9);
                    break;
            }

            // Marking other keys handled blocks them before they reach the text box.
            e.Handled = !isValidKey;
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Overriden text input preview
        /// </summary>
        /// <param name="e">TextCompositionEventArgs</param>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            foreach (char c in e.Text)
            {
                if (c < '1' || c > '9')
                {
                    e.Handled = true;
                }
            }

            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// Overriden Lost keyboard focus
        /// </summary>
        /// <param name="e">KeyboardFocusChangedEventArgs</param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // An emptied box falls back to the default multiplier of 2 when focus leaves.
            if (string.IsNullOrWhiteSpace(this.Text))
            {
                this.Text = DEFAULT_MULTIPLIER.ToString();
            }

            base.OnLostKeyboardFocus(e);
        }

        /// <summary>
        /// Apply theme
        /// </summary>
        public void ApplyTheme()
        {
            this.SetStyle();
        }

        /// <summary>
        /// Gets ValuePerUnit with ammount mulitpler
        /// </summary>
        /// <param name="Amount">Value per unit</param>
        /// <returns>ValuePerUnit </returns>
        public string GetOrderAmount(string Amount)
        {
            string orderAmount = string.Empty;

            int multiplier = this.Multiplier;


            // The sign is dropped, so the result is always a non-negative amount.
            decimal absoluteOrderAmount = new Amount(Amount, false).AbsoluteDecimalAmount;

            // With an amount of 1,500 and a multiplier of 3 the result is 4500.
            decimal result = (decimal)absoluteOrderAmount * multiplier;

            orderAmount = FormatterBase.Instance.GetFormattedAbbreviatedAmount(result);

            // The abbreviated form is kept only when the input was itself abbreviated; otherwise
            // the full formatted amount is returned.
            if (!Validator.IsAbbreviatedAmout(Amount))
            {
                orderAmount = FormatterBase.Instance.GetFormattedAmount(result, false);
            }

            return orderAmount;
        }


        /// <summary>
        /// Reset
        /// </summary>
        public void Reset()
        {
            this.Text = Converter.ConvertToString(DEFAULT_MULTIPLIER);
        }

        /// <summary>
        /// Gets multiplier value
        /// </summary>
        public int Multiplier
        {
            get
            {
                int value;
                // Any text that fails to parse yields the default of 2, so the multiplier is never
                // zero from empty input.
                bool isSuccess = int.TryParse(this.Text, out value);

                if (!isSuccess)
                {
                    value = DEFAULT_MULTIPLIER;
                }

                return value;
            }
        }

        /// <summary>
        /// Set style of the textbox
        /// </summary>
        private void SetStyle()
        {
            this.Style = Application.Current.Resources["FXITextBoxStyle"] as Style;
        }
    }
}

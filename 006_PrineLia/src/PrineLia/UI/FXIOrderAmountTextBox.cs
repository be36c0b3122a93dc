/*
 * Order amount text box that reformats its text as the user types and when focus leaves. Each text
 * change runs AddThousandSeparator, which inserts separators once InputValidator.ValidateAmount
 * accepts the text for CcyPair. Losing focus or ApplySettings replace the text with the form
 * ValidateAmount writes back. Programmatic rewrites set muteTextChangedEvent so OnTextChanged
 * returns early instead of formatting again.
 */
namespace PrineLia.UI
{
    using BrameVan.Portable.Finance;
    using BrameVan.Portable.Utils;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class FXIOrderAmountTextBox : TextBox
    {
        /// <summary>
        /// CcyPair is passed to every ValidateAmount call; it has no default and no change
        /// callback, so setting it does not reformat text already shown.
        /// </summary>
        public static readonly DependencyProperty CcyPairProperty =
            DependencyProperty.Register("CcyPair", typeof(string), typeof(FXIOrderAmountTextBox), null);

        /// <summary>
        /// Flag to ignore text changed event 
        /// </summary>
        private bool muteTextChangedEvent;

        /// <summary>
        /// Initializes a new instance of the <see cref="FXIOrderAmountTextBox"/> class.
        /// </summary>
        public FXIOrderAmountTextBox()
        {
            this.TextAlignment = TextAlignment.Right;
            this.MaxLength = 10;
            this.SetStyle();
        }

        #region Overridden events methods
        /// <summary>
        /// Overriden OnGotKeyboardFocus for FXIOrderAmountTextBox
        /// </summary>
        /// <param name="e">KeyboardFocusChangedEventArgs</param>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Selecting everything on focus lets the first keystroke replace the whole amount.
            this.SelectAll();
        }

        /// <summary>
        /// Overriden OnPreviewMouseLeftButtonDown for FXIOrderAmountTextBox
        /// </summary>
        /// <param name="e">MouseButtonEventArgs</param>
        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // Selecting after base handling overrides the caret placed by the click.
            this.SelectAll();
        }

        /// <summary>
        /// Overriden OnTextChangedEvent for FXIOrderAmountTextBox
        /// </summary>
        /// <param name="e">TextChangedEventArgs</param>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // The flag is set only while this class writes Text itself; returning early skips both
            // reformatting and base.OnTextChanged, so TextChanged listeners do not see that write.
            if (this.muteTextChangedEvent)
            {
                return;
            }

            this.AddThousandSeparator();

            base.OnTextChanged(e);
        }

        /// <summary>
        /// Lost keyboard focus
        /// </summary>
        /// <param name="e">Keyboard focus eevnt</param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // This write is not muted, so OnTextChanged also adds separators to the converted
            // text.
            this.AddUnitShortcut();

            base.OnLostKeyboardFocus(e);
        }
        #endregion

        #region Exposed Methods
        /// <summary>
        /// Apply settings
        /// </summary>
        public void ApplySettings()
        {
            this.AddUnitShortcut();
        }

        /// <summary>
        /// Handle format change
        /// </summary>
        public void HandleNumberFormatChange()
        {
            string amount = this.Text;

            try
            {
                // The formatter rewrites amount in place, and Text changes only when it reports
                // success and the string really differs.
                if (FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref amount, false))
                {
                    if (this.Text != amount)
                    {
                        // Muting keeps the reformatted text out of AddThousandSeparator and raises
                        // no TextChanged event.
                        this.muteTextChangedEvent = true;
                        this.Text = amount;
                        this.muteTextChangedEvent = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // A formatter failure is logged and the current text is kept rather than
                // propagating.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Failed to change amount format", ex);
            }
        }

        /// <summary>
        /// Apply theme
        /// </summary>
        public void ApplyTheme()
        {
            this.SetStyle();
        }
        #endregion

        #region Properties Methods
        /// <summary>
        /// Gets or sets ccyPair of the textbox
        /// </summary>
        public string CcyPair
        {
            get { return (string)this.GetValue(CcyPairProperty); }
            set { this.SetValue(CcyPairProperty, value); }
        }
        #endregion  

        #region Private Methods
        /// <summary>
        /// Set style of the textbox
        /// </summary>
        private void SetStyle()
        {
            this.Style = Application.Current.Resources["FXITextBoxStyle"] as Style;
            this.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
        }

        /// <summary>
        /// Add thousand separator
        /// </summary>
        private void AddThousandSeparator()
        {
            string input = this.Text;
            string amount = input;
            string temp = string.Empty;

            // The rewritten amount and temp are discarded; only the validation result is used, so
            // separators go into the raw input.
            bool result = InputValidator.ValidateAmount(ref amount, false, this.CcyPair, out temp, null);

            if (result)
            {
                if (ESPDealingUtils.ShouldAddThousandSeparator(input))
                {
                        input = FormatterBase.Instance.AddThousandSeparator(input);
                    if (input != this.Text)
                    {
                        var cursorPosition = this.CaretIndex;
                        // A caret at the end is repositioned from the new text's length; a caret
                        // elsewhere keeps its old index even if separators were inserted before
                        // it.
                        cursorPosition = cursorPosition == this.Text.Length ? input.Length + 1 : cursorPosition;
                        {
                            this.muteTextChangedEvent = true;
                            this.Text = input;
                            this.CaretIndex = cursorPosition;
                            this.muteTextChangedEvent = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Add unit shortcut
        /// </summary>
        private void AddUnitShortcut()
        {
            string amount = this.Text;
            string amountAfterConversion = amount;
            string temp = string.Empty;

            // Text is replaced only when the amount is valid and ValidateAmount actually rewrote
            // it; a valid entry it leaves unchanged stays as typed.
            if (InputValidator.ValidateAmount(ref amountAfterConversion, false, this.CcyPair, out temp, null) && amount != amountAfterConversion )
            {
                this.Text = amountAfterConversion;
            }
        }
        #endregion
    }
}

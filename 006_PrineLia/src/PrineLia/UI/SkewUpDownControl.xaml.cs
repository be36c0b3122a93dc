/*
 * Implements a numeric spin box for a skew value: a text box filtered to number characters, plus
 * increment and decrement buttons. Typed text is parsed on every change into currentSkew and
 * announced through SkewUpdated. The buttons parse the text, add or subtract a step chosen by
 * GetIncrementValue from the rules or the default Increment, and write the result back through
 * UpdateSkew. UpdateSkew decides whether that write raises SkewUpdated by detaching the
 * TextChanged handler around it. Enabled, read-only and sign changes all lead into ApplyTheme,
 * which picks brushes from application resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    public partial class SkewUpDownControl : UserControl
    {
        /// <summary>
        /// Step rules scanned by GetIncrementValue. They can be replaced, or set to null, through
        /// IncrementRules; with null, only increment is used.
        /// </summary>
        List<IncrementRule> incrementRules = new List<IncrementRule>();
        /// <summary>
        /// Last value that parsed or was set in code; LostFocus restores the text from it when the
        /// text can't be parsed.
        /// </summary>
        decimal currentSkew;
        /// <summary>
        /// Fallback step when no rule matches; the Increment setter keeps it non-zero by turning 0
        /// into 0.1.
        /// </summary>
        decimal increment;
        bool isReadOnly = false;

        public SkewUpDownControl()
        {
            this.InitializeComponent();

            this.Initialize();
        }

        #region Public Methods

        /// <summary>
        /// Chooses one of three brush sets: disabled when the control itself is disabled, otherwise
        /// read-only or editable by isReadOnly. Each lookup uses as, so a resource that is not a
        /// SolidColorBrush assigns null.
        /// </summary>
        public void ApplyTheme()
        {
            if (this.IsEnabled)
            {
                if (!isReadOnly)
                {
                    this.textBoxSkew.Background = Application.Current.Resources["skcTextBoxBackground"] as SolidColorBrush;
                    this.textBoxSkew.Foreground = Application.Current.Resources["skcTextBoxForeground"] as SolidColorBrush;
                }
                else
                {
                    this.textBoxSkew.Background = Application.Current.Resources["skcTextBoxReadOnlyBackground"] as SolidColorBrush;
                    this.textBoxSkew.Foreground = Application.Current.Resources["skcTextBoxReadOnlyForeground"] as SolidColorBrush;
                }

                this.decrementButtonBackground.Fill = Application.Current.Resources["skcUpDownBackground"] as SolidColorBrush;
                this.buttonDecrement.Foreground = Application.Current.Resources["skcUpDownForeground"] as SolidColorBrush;

                this.incrementButtonBackground.Fill = Application.Current.Resources["skcUpDownBackground"] as SolidColorBrush;
                this.buttonIncrement.Foreground = Application.Current.Resources["skcUpDownForeground"] as SolidColorBrush;
            }
            else
            {
                // This branch ignores isReadOnly, so the disabled brushes take precedence over the
                // read-only ones.
                this.textBoxSkew.Background = Application.Current.Resources["skcTextBoxDisabledBackground"] as SolidColorBrush;
                this.textBoxSkew.Foreground = Application.Current.Resources["skcTextBoxDisabledForeground"] as SolidColorBrush;

                this.decrementButtonBackground.Fill = Application.Current.Resources["skcUpDownDisabledBackground"] as SolidColorBrush;
                this.buttonDecrement.Foreground = Application.Current.Resources["skcUpDownDisabledForeground"] as SolidColorBrush;

                this.incrementButtonBackground.Fill = Application.Current.Resources["skcUpDownDisabledBackground"] as SolidColorBrush;
                this.buttonIncrement.Foreground = Application.Current.Resources["skcUpDownDisabledForeground"] as SolidColorBrush;
            }
        }

        /// <summary>
        /// Re-formats currentSkew with the formatter's current settings. TextChanged stays attached
        /// here, so if the text changes it is re-parsed and SkewUpdated is raised, unlike with the
        /// Skew setter.
        /// </summary>
        public void ApplySettings()
        {
            this.textBoxSkew.Text = FormatterBase.Instance.GetFormattedValue(this.currentSkew, 1);
        }

        #endregion Public Methods

        #region Public Properties

        public decimal Increment
        {
            get
            {
                return increment;
            }
            set
            {
                // The zero check runs inside the change test, so the fallback step is never zero;
                // negative values are stored as given.
                if (value != increment)
                {
                    if (value == 0m)
                        value = 0.1m;
                    increment = value;
                }
            }
        }

        public List<IncrementRule> IncrementRules
        {
            get
            {
                return incrementRules;
            }
            set
            {
                // Stores the caller's list reference itself, so later changes to that list affect
                // the next button press; null is accepted.
                incrementRules = value;
            }
        }

        /// <summary>
        /// Raised only from the TextChanged handler, that is after typing, button presses or
        /// ApplySettings, never by the Skew setter.
        /// </summary>
        public event EventHandler SkewUpdated;

        public decimal Skew
        {
            get
            {
                return currentSkew;
            }
            set
            {
                // Writes without selecting the text and without raising SkewUpdated.
                UpdateSkew(value, false, false);
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                // Every assignment, even of the same value, re-runs the enable and theme update.
                isReadOnly = value;

                UpdateControlEnableState();
            }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Runs in the constructor after InitializeComponent, because it uses the named elements
        /// that call creates.
        /// </summary>
        private void Initialize()
        {
            //default recommended skews and increments
            increment = 0.1m;

            //attach events
            textBoxSkew.PreviewTextInput += new TextCompositionEventHandler(OnSkewTextBoxPreviewTextInput);
            textBoxSkew.PreviewKeyDown += new KeyEventHandler(OnSkewTextBoxPreviewKeyDown);
            textBoxSkew.TextChanged += new TextChangedEventHandler(OnSkewTextBoxTextChanged);
            textBoxSkew.LostFocus += new RoutedEventHandler(OnSkewTextBoxLostFocus);
            buttonIncrement.Click += new RoutedEventHandler(OnIncrementButtonClick);
            buttonDecrement.Click += new RoutedEventHandler(OnDecrementButtonClick);
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(OnIsEnabledChanged);

            // Set after TextChanged is attached: UpdateSkew detaches it for the write and attaches
            // it again, so it stays attached once and construction never raises SkewUpdated.
            Skew = 0.1m;
        }

        /// <summary>
        /// Stores SpreadValue, writes its formatted text, and optionally focuses and selects it.
        /// With RaiseNotification false, the TextChanged handler is removed for the write, so the
        /// text is not re-parsed and SkewUpdated is not raised. With true, the handler re-parses
        /// the formatted text, stores that result and raises the event.
        /// </summary>
        private void UpdateSkew(decimal SpreadValue, bool SelectText, bool RaiseNotification)
        {
            // Any zero is replaced by the literal 0.0m, whose scale is one, before it is stored
            // and formatted.
            if (SpreadValue == 0)
                SpreadValue = 0.0m;

            SaveCurrentSkew(SpreadValue);

            if (!RaiseNotification)
            {
                // Removing a newly created delegate works because delegates compare equal by
                // target and method, so the handler attached in Initialize is the one removed.
                textBoxSkew.TextChanged -= new TextChangedEventHandler(OnSkewTextBoxTextChanged);
            }

            this.textBoxSkew.Text = FormatterBase.Instance.GetFormattedValue(currentSkew, 1);

            if (!RaiseNotification)
            {
                this.textBoxSkew.TextChanged += new TextChangedEventHandler(OnSkewTextBoxTextChanged);
            }

            if (SelectText)
            {
                //selct text so that user can continue editing
                textBoxSkew.Focus();
                textBoxSkew.SelectAll();
            }

        }

        /// <summary>
        /// Read-only disables and collapses the buttons and disables the text box. The control's
        /// own IsEnabled is left as is, so ApplyTheme then takes its read-only branch rather than
        /// the disabled one.
        /// </summary>
        private void UpdateControlEnableState()
        {
            this.buttonDecrement.IsEnabled = !isReadOnly;
            this.textBoxSkew.IsEnabled = !isReadOnly;
            this.buttonIncrement.IsEnabled = !isReadOnly;

            this.decrementButtonBackground.Visibility = isReadOnly ? Visibility.Collapsed : Visibility.Visible;
            this.buttonDecrement.Visibility = isReadOnly ? Visibility.Collapsed : Visibility.Visible;
            this.incrementButtonBackground.Visibility = isReadOnly ? Visibility.Collapsed : Visibility.Visible;
            this.buttonIncrement.Visibility = isReadOnly ? Visibility.Collapsed : Visibility.Visible;

            ApplyTheme();
        }

        #endregion Private Methods

        #region Control Events

        /// <summary>
        /// Keeps the brushes and the read-only layout in step when the control is enabled or
        /// disabled, including through a parent.
        /// </summary>
        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateControlEnableState();
        }

        /// <summary>
        /// Key-level filter that runs before OnSkewTextBoxPreviewTextInput; setting Handled stops
        /// the key from producing text.
        /// </summary>
        void OnSkewTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            //ignore space key
            if (e.Key == Key.Space)
            {
                e.Handled = true;
                return;
            }

            //only one decimal point allowed
            if (e.Key == Key.OemPeriod && textBoxSkew.Text.Contains('.'))
            {
                e.Handled = true;
            }

            //only one negative sign allowed
            if (e.Key == Key.OemMinus && textBoxSkew.Text.Contains('-'))
            {
                e.Handled = true;
            }

            //ignore comma
            if (e.Key == Key.OemComma)
            {
                // A comma is refused once the text holds either a comma or a period, so text such
                // as 1.5 cannot gain a comma.
                if (this.textBoxSkew.Text.Contains(',') || this.textBoxSkew.Text.Contains('.'))
                {
                    e.Handled = true;
                }
            }

        }

        /// <summary>
        /// Rejects any input whose first character is not a digit unless the whole input is the
        /// culture's decimal separator, a minus sign when NumberNegativePattern is 2 or 4, or a
        /// parenthesis when it is 0, the (n) pattern.
        /// </summary>
        void OnSkewTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!Char.IsDigit(e.Text, 0)) //accept only digits
            {
                //allow decimal separator
                if (e.Text == FormatterBase.Instance.NumberFormatInfoObj.NumberDecimalSeparator)
                    return;

                int negativePattern = FormatterBase.Instance.NumberFormatInfoObj.NumberNegativePattern;

                //allow negative sign
                if (e.Text == "-" && (negativePattern == 2 || negativePattern == 4))
                    return;

                //allow parentheses for negative numbers
                if ((e.Text == "(" || e.Text == ")") && negativePattern == 0)
                    return;

                e.Handled = true;
            }
        }

        /// <summary>
        /// Parses the visible text rather than currentSkew, treats empty text as 0, and does
        /// nothing if parsing fails. Example with rules (0, 0.1) and (1, 0.5) in that order: from 1
        /// the step is 0.1 because 1 &gt; 1 fails, giving 0.9; from 1.5 the step is 0.5, giving
        /// 1.0.
        /// </summary>
        void OnDecrementButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string skewString = string.IsNullOrEmpty(this.textBoxSkew.Text) ? "0" : this.textBoxSkew.Text;
                decimal currentSkewValue = 0m;
                bool converted = BrameVan.Portable.Utils.Converter.ConvertToDecimal(skewString,
                                FormatterBase.Instance.NumberStyle, FormatterBase.Instance.NumberFormatInfoObj, out currentSkewValue);

                if (!converted)
                    return;

                // This local shadows the increment field; the field is not changed.
                decimal increment = GetIncrementValue(currentSkewValue, false);
                currentSkewValue -= increment;
                // Selects the new text and leaves TextChanged attached, so SkewUpdated is raised.
                UpdateSkew(currentSkewValue, true, true);
            }
            catch { }
        }

        /// <summary>
        /// Mirrors the decrement handler but uses the &gt;= rule test. With rules (0, 0.1) and (1,
        /// 0.5), text 1 steps by 0.5 to 1.5, while decrementing from 1 steps by 0.1.
        /// </summary>
        void OnIncrementButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string skewString = string.IsNullOrEmpty(this.textBoxSkew.Text) ? "0" : this.textBoxSkew.Text;
                // This local currentSkew shadows the field; the field changes only through
                // UpdateSkew.
                decimal currentSkew = 0m;
                bool converted = BrameVan.Portable.Utils.Converter.ConvertToDecimal(skewString,
                                FormatterBase.Instance.NumberStyle, FormatterBase.Instance.NumberFormatInfoObj, out currentSkew);

                if (!converted)
                    return;

                decimal increment = GetIncrementValue(currentSkew, true);
                currentSkew += increment;

                UpdateSkew(currentSkew, true, true);
            }
            catch { }
        }

        /// <summary>
        /// Runs on every edit while attached. Empty or unparsable text returns before the event and
        /// keeps the last valid currentSkew. An exception inside the try is swallowed, and
        /// SkewUpdated is still raised.
        /// </summary>
        void OnSkewTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(this.textBoxSkew.Text))
                    return;

                decimal currentSkew = 0m;
                bool converted = BrameVan.Portable.Utils.Converter.ConvertToDecimal(textBoxSkew.Text,
                    FormatterBase.Instance.NumberStyle, FormatterBase.Instance.NumberFormatInfoObj, out currentSkew);

                if (!converted)
                    return;

                decimal skewValue = currentSkew;
                SaveCurrentSkew(skewValue);
            }
            catch { }

            if (SkewUpdated != null)
            {
                this.SkewUpdated(this, new EventArgs());
            }
        }

        /// <summary>
        /// Restores the text from currentSkew, without raising SkewUpdated, only when the text is
        /// empty or unparsable. Valid text is left as typed and is not reformatted.
        /// </summary>
        void OnSkewTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            string skewString = textBoxSkew.Text;

            bool success = true;

            if (string.IsNullOrEmpty(skewString))
            {
                success = false;
            }
            else
            {
                decimal currentSkewValue = 0m;
                success = BrameVan.Portable.Utils.Converter.ConvertToDecimal(skewString,
                    FormatterBase.Instance.NumberStyle, FormatterBase.Instance.NumberFormatInfoObj, out currentSkewValue);
            }

            //set last valid
            if (!success)
                this.UpdateSkew(this.currentSkew, false, false);
        }

        #endregion Control Events

        /// <summary>
        /// Calls ApplyTheme only when the value crosses zero between negative and non-negative: 0.1
        /// to -0.1 triggers it, 0.1 to 0.2 does not. Zero counts as non-negative.
        /// </summary>
        private void SaveCurrentSkew(decimal SpreadValue)
        {
            bool applyTheme = false;
            if ((this.currentSkew < 0 && SpreadValue >= 0) ||
                (this.currentSkew >= 0 && SpreadValue < 0))
            {
                applyTheme = true;
            }

            this.currentSkew = SpreadValue;

            if (applyTheme)
                ApplyTheme();
        }

        /// <summary>
        /// Picks a step from the magnitude of Spread. Rules are scanned from last to first,
        /// stopping at the first whose RangeStart qualifies, so they are expected in ascending
        /// RangeStart order. Increments test &gt;= and decrements test &gt;, so at a boundary the
        /// upper range's step is used going up and the lower one going down. Null rules are
        /// skipped; with no match, the default increment is returned.
        /// </summary>
        private decimal GetIncrementValue(decimal Spread, bool IsIncrement)
        {
            decimal skewIncrement = increment;

            // Negative values use the same ranges by magnitude: incrementing from -1 with rules
            // (0, 0.1) and (1, 0.5) uses step 0.5 and gives -0.5.
            decimal SyncSpreadVal = Math.Abs(Spread);

            if (incrementRules != null && incrementRules.Count > 0)
            {
                for (int rulecount = incrementRules.Count - 1; rulecount >= 0; rulecount--)
                {
                    IncrementRule rule = incrementRules[rulecount];
                    if (rule != null)
                    {
                        if (IsIncrement)
                        {
                            if (SyncSpreadVal >= rule.RangeStart)
                            {
                                skewIncrement = rule.Increment;
                                break;
                            }
                        }
                        else
                        {
                            if (SyncSpreadVal > rule.RangeStart)
                            {
                                skewIncrement = rule.Increment;
                                break;
                            }
                        }

                    }
                }
            }

            return skewIncrement;
        }
    }
}

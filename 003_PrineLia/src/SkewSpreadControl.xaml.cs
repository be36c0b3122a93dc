/*
 * Lets the user change a decimal spread with increment and decrement buttons or by typing, and
 * step a skew with positive and negative buttons, reporting each change through SpreadUpdated or
 * SkewUpdated. Spread is a dependency property whose change callback rewrites the text box with
 * the value formatted to DisplayPrecision, so button clicks, external sets and typing all end with
 * the same displayed text. Every user action sets the overridden flag, which stays set until a
 * caller clears it through IsValueOverrriden. Skew is a plain field, so setting it from outside
 * raises nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrameVan.Portable.Utils;

namespace PrineLia
{
    /// <summary>
    /// Interaction logic for SkewSpreadControl.xaml
    /// </summary>
    public partial class SkewSpreadControl : UserControl
    {
        /// <summary>
        /// One click moves the spread by 0.1 by default and the skew by 1.0.
        /// </summary>
        public static readonly DependencyProperty SpreadStepValueProperty = DependencyProperty.Register("SpreadStepValue", typeof(decimal), typeof(SkewSpreadControl), new PropertyMetadata((decimal)0.1));
        public static readonly DependencyProperty SkewStepValueProperty = DependencyProperty.Register("SkewStepValue", typeof(decimal), typeof(SkewSpreadControl), new PropertyMetadata(1.0M));
        public static readonly DependencyProperty SpreadProperty =
            DependencyProperty.Register(
                "Spread",
                typeof(decimal),
                typeof(SkewSpreadControl),
                new PropertyMetadata(0.0M, OnSpreadUpdated));
        /// <summary>
        /// Holds the precision passed to the formatter whenever the spread is shown; it defaults to
        /// 1.
        /// </summary>
        public static readonly DependencyProperty DisplayPrecisionProperty = DependencyProperty.Register("IncrementOffset", typeof(int), typeof(SkewSpreadControl), new PropertyMetadata(1));

        public event EventHandler<SpreadUpdatedEventArgs> SpreadUpdated;
        public event EventHandler<SkewUpdatedEventArgs> SkewUpdated;

        /// <summary>
        /// Set by every typed edit and by every button click, and never cleared inside this class.
        /// </summary>
        private bool isValueOverriden = false;
        private decimal skew;

        public SkewSpreadControl()
        {
            InitializeComponent();

            btnInc.Click += OnIncrementClicked;
            btnDec.Click += OnDecrementClicked;
            btnNeg.Click += OnNegativeClicked;
            btnPos.Click += OnPositiveClicked;

            tbSpread.KeyUp += OnSpreadTextBoxKeyUp;
            // Pasting is cancelled, so the box only changes through typed keys.
            DataObject.AddPastingHandler(tbSpread, OnPaste);
        }

        public void ApplyTheme()
        {
            btnInc.Style = Application.Current.Resources["SDSkewSpreadButtonStyle"] as Style;
            btnDec.Style = Application.Current.Resources["SDSkewSpreadButtonStyle"] as Style;
            btnPos.Style = Application.Current.Resources["SDSkewSpreadButtonStyle"] as Style;
            btnNeg.Style = Application.Current.Resources["SDSkewSpreadButtonStyle"] as Style;
            tbSpread.Style = Application.Current.Resources["TextBoxDefStyle"] as Style;
        }

        public void HandleNumberFormatChange()
        {
            // Redraws the current spread after the number format changes, for example after a new
            // decimal separator.
            tbSpread.Text = FormatterBase.Instance.GetFormattedValue(this.Spread, this.DisplayPrecision);
        }

        private void OnSpreadTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            decimal oldSpread = Spread;
            decimal newSpread = 0;
            // An empty box is treated as zero, written with the formatter's decimal indicator, so
            // clearing the text sets Spread to 0.
            string strSpread = string.IsNullOrEmpty(tbSpread.Text) ? Formatter.ReplaceDecimalIndicator("0.0") : tbSpread.Text;
            bool val = Converter.ConvertToDecimal(strSpread, FormatterBase.Instance.NumberStyle, FormatterBase.Instance.NumberFormatInfoObj, out newSpread);

            // Text that cannot be parsed, such as a half-typed value, leaves Spread alone and
            // raises no event, and the typed text stays in the box.
            if (!val)
            {
                return;
            }

            // Keys that leave the value unchanged, such as arrow keys, raise no event. Setting
            // Spread runs OnSpreadUpdated, which may rewrite the box with the formatted value.
            if (oldSpread != newSpread)
            {
                isValueOverriden = true;
                Spread = newSpread;

                if (SpreadUpdated != null)
                {
                    SpreadUpdated(this, new SpreadUpdatedEventArgs(oldSpread, newSpread));
                }
            }
        }

        private void OnPositiveClicked(object sender, RoutedEventArgs e)
        {
            isValueOverriden = true;
            // The skew changes only in this field, and the event reports just the direction, not
            // the amount or the new value.
            skew += this.SkewStepValue;

            if (SkewUpdated != null)
            {
                SkewUpdated(this, new SkewUpdatedEventArgs(SkewState.Positive));
            }
        }

        private void OnNegativeClicked(object sender, RoutedEventArgs e)
        {
            isValueOverriden = true;
            skew -= this.SkewStepValue;

            if (SkewUpdated != null)
            {
                SkewUpdated(this, new SkewUpdatedEventArgs(SkewState.Negative));
            }
        }

        private void OnDecrementClicked(object sender, RoutedEventArgs e)
        {
            isValueOverriden = true;
            decimal oldSpread = this.Spread;
            // With a spread of 0.3 and a step of 0.1 the result is 0.2; nothing stops the spread
            // from going below zero.
            decimal newSpread = this.Spread - this.SpreadStepValue;
            // This set reformats the text box before listeners hear of the change.
            this.Spread = newSpread;

            if (SpreadUpdated != null)
            {
                SpreadUpdated(this, new SpreadUpdatedEventArgs(oldSpread, newSpread));
            }
        }

        private void OnIncrementClicked(object sender, RoutedEventArgs e)
        {
            isValueOverriden = true;
            decimal oldSpread = this.Spread;
            decimal newSpread = this.Spread + this.SpreadStepValue;
            this.Spread = newSpread;

            if (SpreadUpdated != null)
            {
                SpreadUpdated(this, new SpreadUpdatedEventArgs(oldSpread, newSpread));
            }
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            e.CancelCommand();
        }

        private static void OnSpreadUpdated(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SkewSpreadControl control = obj as SkewSpreadControl;
            decimal newSpread = 0.0M;
            try
            {
                // If the conversion fails, the error is logged and newSpread stays 0, so the box
                // shows a formatted zero.
                newSpread = Convert.ToDecimal(args.NewValue);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Failed to update Spread", ex);
            }

            string strSpread = FormatterBase.Instance.GetFormattedValue(newSpread, control.DisplayPrecision);

            // Writing only when the text differs avoids rewriting the box while the user types a
            // value that already formats the same way.
            if (!control.tbSpread.Text.Equals(strSpread))
            {
                control.tbSpread.Text = strSpread;
            }
        }

        public decimal SpreadStepValue
        {
            set
            {
                this.SetValue(SpreadStepValueProperty, value);
            }
            get
            {
                return (decimal)this.GetValue(SpreadStepValueProperty);
            }
        }

        public decimal SkewStepValue
        {
            set
            {
                this.SetValue(SkewStepValueProperty, value);
            }
            get
            {
                return (decimal)this.GetValue(SkewStepValueProperty);
            }
        }

        public decimal Spread
        {
            set
            {
                this.SetValue(SpreadProperty, value);
            }
            get
            {
                return (decimal)this.GetValue(SpreadProperty);
            }
        }

        /// <summary>
        /// Lets callers read or reset the flag that marks user edits.
        /// </summary>
        public bool IsValueOverrriden
        {
            set
            {
                isValueOverriden = value;
            }
            get
            {
                return isValueOverriden;
            }
        }

        /// <summary>
        /// Setting this moves no control state and raises no SkewUpdated event.
        /// </summary>
        public decimal Skew
        {
            set
            {
                skew = value;
            }
            get
            {
                return skew;
            }
        }

        public int DisplayPrecision
        {
            set
            {
                this.SetValue(DisplayPrecisionProperty, value);
            }
            get
            {
                return (int)this.GetValue(DisplayPrecisionProperty);
            }
        }
    }

    /// <summary>
    /// Carries the spread before and after a change, whether it came from typing or from a button.
    /// </summary>
    public class SpreadUpdatedEventArgs : EventArgs
    {
        public SpreadUpdatedEventArgs(decimal OldSpread, decimal NewSpread)
        {
            this.OldSpread = OldSpread;
            this.NewSpread = NewSpread;
        }

        public decimal OldSpread { set; get; }
        public decimal NewSpread { set; get; }
    }

    public class SkewUpdatedEventArgs : EventArgs
    {
        public SkewUpdatedEventArgs(SkewState SkewState)
        {
            this.SkewState = SkewState;
        }

        public SkewState SkewState { set; get; }
    }
}

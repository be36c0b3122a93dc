using System;
using BrameVan;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using BrameVan.Portable.Utils;
using System.ComponentModel;

namespace PrineLia.UI
{
	/// <summary>
	/// SpreadUpDownControl allows the user to set spread values by clicking on an up or down button to increment or decrement 
	/// the spread or to directly enter a value in the text box.
	/// </summary>
	public partial class SpreadUpDownControl : UserControl
	{
		/// <summary>
		/// Whole-number digits allowed while typing; a keystroke that would make the part before
		/// the decimal separator longer than this is rejected.
		/// </summary>
		private const int ALLOWED_INTEGER_DIGITS = 3;
		/// <summary>
		/// Fractional digits allowed while typing, and the number of decimals used whenever the
		/// spread is formatted back into the text box.
		/// </summary>
		private const int ALLOWED_FRACTIONAL_DIGITS = 1;

		#region Events ...

		/// <summary>
		/// Allows the owner control to receive notifications when the user has changed the spread settings.
		/// </summary>
		public event EventHandler SpreadUpdated;

		/// <summary>
		/// this event is fired when the control text box has lost focus. the event ask the caller as well as if the value 
		/// entered by the use is a valid incrementation of the control
		/// </summary>
		public event SpreadValidationEventHandler SpreadValidated;

		#endregion

		#region Member Variables ...

		private decimal currentSpread;
		private decimal increment;
		/// <summary>
		/// Searched from the last entry to the first, so rules should be ordered by ascending
		/// RangeStart for the highest matching range to win.
		/// </summary>
		private List<IncrementRule> incrementRules = new List<IncrementRule>();

		#endregion

		public SpreadUpDownControl()
		{
			this.InitializeComponent();

			this.Initialize();
		}

		#region Public Methods ..

		/// <summary>
		/// ApplySettings is used to update control setting when Spread base or current culture is changed
		/// </summary>
		public void ApplySettings()
		{
			this.textBoxSpread.Text = FormatterBase.Instance.GetFormattedValue(currentSpread, ALLOWED_FRACTIONAL_DIGITS);
		}

		/// <summary>
		/// Set up the styling for this control
		/// </summary>
		public void ApplyTheme()
		{
			this.borderDecrement.Background = Application.Current.Resources["sudcUpDownBackground"] as System.Windows.Media.Brush;
			this.borderIncrement.Background = Application.Current.Resources["sudcUpDownBackground"] as System.Windows.Media.Brush;
			this.textBoxSpread.Background = Application.Current.Resources["sudcTextBoxBackground"] as System.Windows.Media.Brush;
		}

		#endregion

		#region Public properties ...

		/// <summary>
		/// Determines the increment steps when Up or Down buttons are pressed.
		/// </summary>
		public decimal Increment
		{
			get
			{
				return increment;
			}
			set
			{
				if (value != increment)
				{
					// A zero step would make the buttons do nothing, so zero is turned into the
					// 0.1 default.
					if (value == 0) 
					{ 
						value = 0.1M; 
					}
					increment = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the Spread value via control or user settings.
		/// </summary>
		public decimal Spread
		{
			get
			{
				return currentSpread;
			}
			set
			{
				if (currentSpread != value)
				{
					// Programmatic sets go through UpdateSpread without selecting text or raising
					// TextChanged, so the owner gets no SpreadUpdated for its own change.
					UpdateSpread(value, false, false);
				}
			}
		}

		/// <summary>
		/// Gets or sets a boolean value indicating whether Negative values are to be allowed.
		/// </summary>
		public bool DoNotAllowNegativeSpread { get; set; }

		/// <summary>
		/// Each incremental rule will have a set of minimum spread value, and incremental change to be applied
		/// based on the current spread value. This allows the user to increment with different values based on the current value.
		/// </summary>
		public List<IncrementRule> IncrementRules
		{
			get { return this.incrementRules; }
			set { this.incrementRules = value; }
		}

		#endregion

		#region Private Methods ...


		private void Initialize()
		{

			// Set the field directly, because the Increment setter skips values equal to the
			// current one and treats zero specially.
			increment = 0.1M;
			// Default Spread value is 0.1
			Spread = 0.1M;
			//Attach the events after updating the Price
			this.textBoxSpread.PreviewTextInput += OnSpreadTextBoxPreviewTextInput;
			this.textBoxSpread.PreviewKeyDown += OnSpreadTextBoxPreviewKeyDown;
			// Forceful Refresh
			try
			{
				// Detaching before attaching makes sure each handler is registered exactly once,
				// even if Initialize runs again.
				this.textBoxSpread.TextChanged -= OnSpreadTextBoxTextChanged;
				this.buttonIncrement.Click -= OnIncrementButtonClick;
				this.buttonDecrement.Click -= OnDecrementButtonClick;
				this.textBoxSpread.LostFocus -= OnSpreadTextBoxLostFocus;
			}
			catch (Exception)
			{
			}
			finally
			{
				this.textBoxSpread.TextChanged += OnSpreadTextBoxTextChanged;
				this.textBoxSpread.LostFocus += OnSpreadTextBoxLostFocus;
				this.buttonIncrement.Click += OnIncrementButtonClick;
				this.buttonDecrement.Click += OnDecrementButtonClick;
			}
			//// End of - Forceful Refresh

			DataObject.AddPastingHandler(this.textBoxSpread, OnPaste);
		}

		/// <summary>
		/// This method is used to update the Spread value in the textbox when incremented or decremented
		/// </summary>
		/// <param name="SpreadValue"></param>
		/// <param name="SelectText"></param>
		/// <param name="RaiseNotification"></param>
		private void UpdateSpread(decimal SpreadValue, bool SelectText, bool RaiseNotification)
		{
			// Decimal keeps the scale of a result, so 0.1 - 0.1 gives a zero with a trailing
			// digit; the equality check catches every such zero and replaces it with a single
			// value.
			if (SpreadValue == 0)
			{
				SpreadValue = 0.0M;
			}

			currentSpread = SpreadValue;

			// When no notification is wanted, TextChanged is unhooked around the text write;
			// otherwise the handler would validate and raise SpreadUpdated for a value set by
			// code.
			if (!RaiseNotification)
			{
				// Avoid the un-necessary event to be fired
				this.textBoxSpread.TextChanged -= OnSpreadTextBoxTextChanged;
			}

			this.textBoxSpread.Text = FormatterBase.Instance.GetFormattedValue(currentSpread, ALLOWED_FRACTIONAL_DIGITS);

			if (!RaiseNotification)
			{
				// Add the event back
				this.textBoxSpread.TextChanged += OnSpreadTextBoxTextChanged;
			}

			// After a button step the text is focused and selected so that typing replaces the
			// whole value.
			if (SelectText)
			{
				this.textBoxSpread.Focus();
				this.textBoxSpread.SelectAll();
			}
		}

		/// <summary>
		/// Get the increment value, based on the user defined rules, the current spread value, 
		/// and whether the user is incrementing or decrementing.
		/// </summary>
		/// <param name="Spread">Current Spread Value</param>
		/// <param name="IsIncrement">Increment or Decrement</param>
		/// <returns>Increment Value to apply</returns>
		private decimal GetIncrementValue(decimal Spread, bool IsIncrement)
		{
			decimal incrementValue = this.increment;
			// Rules match on the magnitude, so -2.0 picks the same step as 2.0.
			decimal currentValue = Math.Abs(Spread);

			if (this.incrementRules != null && this.incrementRules.Count > 0)
			{
				// The first match from the end is taken. Example with rules {0 → 0.1, 1 → 0.5}:
				// incrementing from 1.0 uses 0.5, while decrementing from 1.0 uses 0.1, because
				// decrementing needs a value strictly above RangeStart. This keeps a step down
				// from a boundary from jumping below it.
				for (int index = this.incrementRules.Count - 1; index >= 0; --index)
				{
					IncrementRule incrementRule = this.incrementRules[index];

					if (incrementRule != null)
					{
						// If we are incrementing the Spread value, check that it is Greater than or equal to the range start
						if (IsIncrement && currentValue >= incrementRule.RangeStart)
						{
							incrementValue = incrementRule.Increment;
							break;
						}

						// If we are decrementing the Spread value, check only if it is Greater than the range start
						if (!IsIncrement && currentValue > incrementRule.RangeStart)
						{
							incrementValue = incrementRule.Increment;
							break;
						}
					}
				}
			}

			return incrementValue;
		}
		#endregion

		#region Event Handlers ...

		/// <summary>
		/// Handle custom key events for the TextBox
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSpreadTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Disallow the Space Key
			if (e.Key == Key.Space)
			{
				e.Handled = true;
				return;
			}

			// Disallow multiple decimals
			if (e.Key == Key.OemPeriod)
			{
				// Key events fire before text input. This blocks a second '.' key even in cultures
				// where the separator is some other character.
				if (this.textBoxSpread.Text.Contains('.'))
				{
					e.Handled = true;
				}
			}

			// Disallow multiple negatives
			if (e.Key == Key.OemMinus)
			{
				if (this.DoNotAllowNegativeSpread || this.textBoxSpread.Text.Contains('-'))
				{
					e.Handled = true;
				}
			}

			if (e.Key == Key.OemComma)
			{
				// A comma is blocked once the text holds either separator, so a comma and a period
				// can never both be typed.
				if (this.textBoxSpread.Text.Contains(',') || this.textBoxSpread.Text.Contains('.'))
				{
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Handle custom preview events to allow navigation and numeric key presses only
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSpreadTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// handle Number Negative Pattern type for cultures ...

			if (this.DoNotAllowNegativeSpread)
			{
				// Only digits and the culture's decimal separator get through; minus signs and
				// parentheses are refused here.
				if (!char.IsDigit(e.Text, 0) && e.Text != FormatterBase.Instance.NumberFormatInfoObj.NumberDecimalSeparator)
				{
					e.Handled = true;
					return;
				}
			}
			else
			{
				if (!char.IsDigit(e.Text, 0) && e.Text != FormatterBase.Instance.NumberFormatInfoObj.NumberDecimalSeparator)
				{
					bool handleText = false;

					// case 2, 4
					if (e.Text == "-" && (FormatterBase.Instance.NumberFormatInfoObj.NumberNegativePattern == 2 || FormatterBase.Instance.NumberFormatInfoObj.NumberNegativePattern == 4))
					{
						handleText = true;
					}

					// case 0
					if ((e.Text == "(" || e.Text == ")") && FormatterBase.Instance.NumberFormatInfoObj.NumberNegativePattern == 0)
					{
						handleText = true;
					}

					if (!handleText)
					{
						e.Handled = true;
						return;
					}
				}
			}

			//Handle Number Format ...
			if (string.IsNullOrEmpty(this.textBoxSpread.SelectedText))
			{
				// allow only one decimal point
				if (!char.IsDigit(e.Text, 0) && this.textBoxSpread.Text.Contains(e.Text))
				{
					e.Handled = true;
					return;
				}

				// insert input after current caret position
				string totalText = this.textBoxSpread.Text.Insert(this.textBoxSpread.CaretIndex, e.Text);
				decimal convertedValue = 0;
				bool Converstion_Successful = Converter.ConvertToDecimal(totalText, FormatterBase.Instance.NumberStyle, FormatterBase.Instance.NumberFormatInfoObj, out convertedValue);
				// When the candidate text does not parse, it is still allowed, so partial entries
				// such as "-" or "(" can be typed.
				if (Converstion_Successful)
				{
					// total count - allowed wholenumber + decimal point + fraction
					var array = totalText.Split(FormatterBase.Instance.NumberFormatInfoObj.NumberDecimalSeparator.ToCharArray());
					if (array.Length > 0)
					{
						if (array[0].Length > ALLOWED_INTEGER_DIGITS)
						{
							e.Handled = true;
							return;
						}

						// fractional digits
						if (array.Length > 1)
						{
							if (array[1].Length > ALLOWED_FRACTIONAL_DIGITS)
							{
								e.Handled = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Disallow paste via keyboard input, only typing in the UI
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnPaste(object sender, DataObjectPastingEventArgs e)
		{
			// block Pasting in textbox
			e.CancelCommand();
		}

		/// <summary>
		/// Decrement the value displayed in the textbox by the current increment value
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDecrementButtonClick(object sender, RoutedEventArgs e)
		{
			try
			{
				//Convert number formats to a universal numeric format for number conversions
				string xSpread = string.IsNullOrEmpty(this.textBoxSpread.Text) ? Formatter.ReplaceDecimalIndicator("0.0") : this.textBoxSpread.Text;
				decimal numSpread = 0;

				bool Converstion_Successful = Converter.ConvertToDecimal(xSpread, FormatterBase.Instance.NumberStyle, FormatterBase.Instance.NumberFormatInfoObj, out numSpread);

				if (!Converstion_Successful)
				{
					return;
				}

				// If we do not allow Negative Spread Values and the Spread being 0.0
				if (DoNotAllowNegativeSpread && numSpread == 0)
				{
					this.textBoxSpread.Text = xSpread;
					return;
				}

				decimal decrementBy = this.GetIncrementValue(numSpread, false);
				numSpread -= decrementBy;

				// A step that would go below zero is dropped entirely instead of being clamped to
				// zero.
				if (DoNotAllowNegativeSpread && numSpread < 0)
				{
					return;
				}

				// Subscribers may veto the new value through the ref argument. On a veto the old
				// text is kept and selected.
				if (this.SpreadValidated != null)
				{
					SpreadValidateEventArgs args = new SpreadValidateEventArgs { Spread = numSpread, IsValid = true };
					this.SpreadValidated(this, ref args);

					if (args.IsValid == false)
					{
						this.textBoxSpread.Focus();
						this.textBoxSpread.SelectAll();
						return;
					}
				}

				// Raising notification here lets TextChanged update currentSpread and fire
				// SpreadUpdated.
				UpdateSpread(numSpread, true, true);
			}
			catch
			{ }
		}

		/// <summary>
		/// Increment the value displayed in the textbox by the current increment value
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnIncrementButtonClick(object sender, RoutedEventArgs e)
		{
			try
			{
				//Convert number formats to a universal numeric format for number conversions
				string xSpread = string.IsNullOrEmpty(this.textBoxSpread.Text) ? Formatter.ReplaceDecimalIndicator("0.0") : this.textBoxSpread.Text;
				decimal numSpread = 0;

				bool Converstion_Successful = Converter.ConvertToDecimal(xSpread, FormatterBase.Instance.NumberStyle, FormatterBase.Instance.NumberFormatInfoObj, out numSpread);
				if (!Converstion_Successful)
				{
					return;
				}

				decimal incrementBy = this.GetIncrementValue(numSpread, true);

				numSpread += incrementBy;

				if (this.SpreadValidated != null)
				{
					SpreadValidateEventArgs args = new SpreadValidateEventArgs { Spread = numSpread, IsValid = true };
					this.SpreadValidated(this, ref args);

					if (args.IsValid == false)
					{
						this.textBoxSpread.Focus();
						this.textBoxSpread.SelectAll();
						return;
					}
				}

				UpdateSpread(numSpread, true, true);
			}
			catch
			{ }
		}

		/// <summary>
		/// Event handler for the TextChanged event on the spread textbox.  Fires the SpreadUpdated event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSpreadTextBoxTextChanged(object sender, TextChangedEventArgs e)
		{
			decimal? spread = null;

			try
			{
				// Basic validation before firing text changed
				if (!string.IsNullOrEmpty(this.textBoxSpread.Text))
				{
					// ...  basic validation
					decimal convertedValue = 0;
					bool ConversionSuccessful = Converter.ConvertToDecimal(this.textBoxSpread.Text, FormatterBase.Instance.NumberStyle, FormatterBase.Instance.NumberFormatInfoObj, out convertedValue);
					if (ConversionSuccessful)
					{
						spread = convertedValue;
					}
				}
			}
			catch
			{
			}

			// Text that is empty or does not parse leaves currentSpread unchanged, but
			// SpreadUpdated is still raised below.
			if (spread.HasValue)
			{

				if (this.SpreadValidated != null)
				{
					SpreadValidateEventArgs args = new SpreadValidateEventArgs { Spread = spread.Value, IsValid = true, DisplayErrorMsg = false };
					this.SpreadValidated(this, ref args);

					// On a veto nothing is stored and no update is raised; the invalid text stays
					// in the box until focus is lost.
					if (args.IsValid == false)
					{
						return;
					}
				}

				currentSpread = spread.Value;
			}

			if (this.SpreadUpdated != null)
			{
				this.SpreadUpdated(this, new EventArgs());
			}
		}

		/// <summary>
		/// Custom event handler to indicate that the control has lost focus.
		/// Fires the SpreadUpdated event only if the text in the textbox has changed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSpreadTextBoxLostFocus(object sender, RoutedEventArgs e)
		{
			string spreadValue = this.textBoxSpread.Text;

			// base validation
			bool isValid = true;
			if (string.IsNullOrEmpty(spreadValue))
			{
				isValid = false;
			}
			else
			{
				decimal convertedValue = 0;
				isValid = Converter.ConvertToDecimal(spreadValue, FormatterBase.Instance.NumberStyle, FormatterBase.Instance.NumberFormatInfoObj, out convertedValue);
			}

			// reset to previous spread because entered value is wrong and base validation failed
			if (!isValid)
			{
				// Invalid text is replaced by the last accepted spread, and the re-read text is
				// what gets validated next.
				UpdateSpread(currentSpread, false, false);

				// local refresh
				spreadValue = this.textBoxSpread.Text;
			}

			decimal newSpread = 0;
			isValid = Converter.ConvertToDecimal(spreadValue, FormatterBase.Instance.NumberStyle, FormatterBase.Instance.NumberFormatInfoObj, out newSpread);

			// case - TextChanged -> LostFocus, spread new value is entered but LostFocus is not fired
			if (this.SpreadValidated != null)
			{
				// Validated again on leaving the box, in case a value entered through TextChanged
				// was never checked on focus loss.
				SpreadValidateEventArgs args = new SpreadValidateEventArgs { Spread = newSpread, IsValid = true, DisplayErrorMsg = false };
				this.SpreadValidated(this, ref args);

				if (args.IsValid == false)
				{
					// reset to previous spread because entered value is wrong as per validation
					UpdateSpread(currentSpread, false, false);
					return;
				}
			}

			//Fire event only if user has changed the spread value manually. Add a new condition if you want to change the order of methods.
			// no updates needed if previous value is same as updated value
			string checkSpread = FormatterBase.Instance.GetFormattedValue(newSpread, ALLOWED_FRACTIONAL_DIGITS);
			// Reformats only when the display differs from the canonical form. For example, "2."
			// becomes "2.0", while "2.0" is left alone. Because notification is suppressed, no
			// extra update is raised.
			if (spreadValue != checkSpread)
			{
				UpdateSpread(newSpread, false, false);
			}
		}
		#endregion
	}
}

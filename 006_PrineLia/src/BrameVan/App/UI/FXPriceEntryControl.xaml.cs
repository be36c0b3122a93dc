/*
 * Lets the user enter an FX spot price in a RichTextBox, with up/down buttons that move the price
 * by pips. Setting CcyPair looks up the quote convention, which is the fraction digits, the points
 * digits and the pips factor. Keys are filtered in OnPreviewKeyDown. Each text change runs
 * ApplyFormat, which enlarges the two pips digits, and then raises PriceChanged. Losing focus pads
 * or cuts the fraction through AdjustSpotPrecision, with "--" standing for no rate. The fields
 * spotPrecision, pointsPrecision, pipsFactor and decimalSeperator are shared by the parsing,
 * formatting and selection code, so changing one affects all of them.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using System.Globalization;

using FXIRefData = BrameVan.Common.RefData.FXIRefData;

namespace PrineLia.UI
{
	/// <summary>
	/// Interaction logic for FXPriceEntryControl.xaml
	/// </summary>
	public partial class FXPriceEntryControl : UserControl
	{
		/// <summary>
		/// When a new string value is set, the convention is read from AppData.FXIRefDataObj. If
		/// there is no ref data or no convention for the pair, the control keeps its current
		/// precision and text.
		/// </summary>
		public static readonly DependencyProperty CcyPairProperty =
			DependencyProperty.Register("CcyPair", typeof(string), typeof(FXPriceEntryControl),
			new PropertyMetadata(null, 
								 new PropertyChangedCallback((obj, args) => 
								 {
									FXPriceEntryControl Control = obj as FXPriceEntryControl;
									if (args.NewValue != null && args.NewValue is string)
									{
										string ccyPair = args.NewValue as string;
										FXIRefData RefData = AppData.FXIRefDataObj as FXIRefData;
										if (RefData != null)
										{
											FXRateBasis quoteConvention = RefData.GetQuoteConvention(ccyPair);
											if (quoteConvention != null)
											{
												Control.InitializeQuoteConvention(
													quoteConvention.SpotPrecision,
													quoteConvention.SpotPointsPrecision,
													quoteConvention.PipsFactor);
											}
										}
									}
								 })));

		/// <summary>
		/// Raised from OnTextChanged after the text has been reformatted, including changes the
		/// control makes itself through UpdatePrice.
		/// </summary>
		public event EventHandler PriceChanged;

		/// <summary>
		/// Raised on a non-repeated Return key down, before the key is swallowed.
		/// </summary>
		public event EventHandler EnterKeyPressed;

		/// <summary>
		/// Raised on Return key up, passing on the inner text box as sender and the original key
		/// arguments.
		/// </summary>
		public event KeyEventHandler EnterKeyUp;

		/// <summary>
		/// Raised after a digit key is released, once the fraction is full and the caret is near
		/// the end (see TriggerMaxCharEntered).
		/// </summary>
		public event EventHandler MaxCharsEntered;

		/// <summary>
		/// Number of pips moved per button click. It is divided by pipsFactor, so the default of 1
		/// with factor 10000 moves the price by 0.0001.
		/// </summary>
		public static readonly DependencyProperty IncrementOffsetProperty =
			DependencyProperty.Register("IncrementOffset", typeof(double), typeof(FXPriceEntryControl),
			new PropertyMetadata(1.0));

		/// <summary>
		/// Count of characters, starting at the pips offset, that ApplyFormat shows bold and large.
		/// </summary>
		private const int pipsLength = 2;

		/// <summary>
		/// Digits kept after the separator; typing, padding and truncation all follow this value.
		/// </summary>
		private int spotPrecision = 5;

		/// <summary>
		/// Used to place the pips: they start at zenvito length + 1 + (spotPrecision -
		/// pointsPrecision). For "1.23456" that is 1 + 1 + 2 = 4, which points at "45".
		/// </summary>
		private int pointsPrecision = 3;

		/// <summary>
		/// A one-element array so it can be passed straight to string.Split. Element 0 is swapped
		/// by InitializeDecimalSeparator.
		/// </summary>
		string[] decimalSeperator = new string[] { ".", };

		double pipsFactor = 10000;

		/// <summary>
		/// Null until InitializeDecimalSeparator has run once; only that method reads it, to
		/// reparse the existing text.
		/// </summary>
		NumberFormatInfo NumberFormat;

		NumberStyles NumberStyle;

		/// <summary>
		/// normalBorder is loaded from the focus border resource and applied while focused;
		/// focussedBorder holds the other resource and is applied while unfocused.
		/// </summary>
		SolidColorBrush normalBorder;

		SolidColorBrush focussedBorder;

		/// <summary>
		/// Set by accepted keys and pip button clicks, cleared only by ClearPrice.
		/// </summary>
		bool priceOverridden = false;

		/// <summary>
		/// These four brushes are loaded in Initialize and ApplyTheme and applied by
		/// UpdateControlOnEnabledChanged.
		/// </summary>
		SolidColorBrush normalBackground;

		SolidColorBrush normalForeground;

		SolidColorBrush disabledBackground;

		SolidColorBrush disabledForeground;

		/// <summary>
		/// InitializeComponent must run first because Initialize hooks events on the named elements
		/// it creates.
		/// </summary>
		public FXPriceEntryControl()
		{
			InitializeComponent();
			Initialize();
		}

		/// <summary>
		/// Nothing happens unless at least one value differs. On a change the price is reset to
		/// "--", because text shaped for the old precision would put the pips in the wrong place.
		/// </summary>
		public void InitializeQuoteConvention(int SpotPrecision, int PointsPrecision, double PipsFactor)
		{
			if (spotPrecision != SpotPrecision
				|| pointsPrecision != PointsPrecision
				|| pipsFactor != PipsFactor)
			{
				spotPrecision = SpotPrecision;
				pointsPrecision = PointsPrecision;
				pipsFactor = PipsFactor;
				ClearPrice();
			}
		}

		/// <summary>
		/// The separator is replaced first, so UpdatePrice below splits on the new one. The old
		/// text is parsed with the previous NumberFormat and NumberStyle, because those fields are
		/// only assigned at the end. On the first call NumberFormat is null, so the text becomes
		/// "--". The fields are stored even when the reformat throws.
		/// </summary>
		public void InitializeDecimalSeparator(NumberFormatInfo NumberFormatObj, NumberStyles NumberStyleObj)
		{
			try
			{
				decimalSeperator[0] = NumberFormatObj.NumberDecimalSeparator;

				TextRange textRange = new TextRange(textBox.Document.ContentStart, textBox.Document.ContentEnd);
				// TextRange.Text ends with the paragraph's "\r\n", which would break parsing.
				string Input = textRange.Text.Replace("\r\n", string.Empty);

				decimal outValue = 0;
				bool success = false;

				// "--" is the no-rate marker, so it is never parsed.
				if (NumberFormat != null && !string.IsNullOrEmpty(Input) && Input != "--")
				{
					success = Converter.ConvertToDecimal(Input, NumberStyle, NumberFormat, out outValue);
				}

				string newPrice = "--";
				if (success)
				{
					newPrice = FormatterBase.Instance.GetFormattedValue(outValue, spotPrecision);
				}

				UpdatePrice(newPrice);
			}
			catch (Exception ex)
			{
				MessageLogger.Instance.LogException(BrameVan.Portable.Utils.MessageLogTypes.Error, "Exception at FXPriceEntryControl.InitializeDecimalSeparator", ex);
			}

			NumberFormat = NumberFormatObj;
			NumberStyle = NumberStyleObj;
		}

		/// <summary>
		/// Returns early when the text already matches, which avoids a rewrite that would raise
		/// TextChanged and PriceChanged again. Any other value is first shaped by
		/// AdjustSpotPrecision.
		/// </summary>
		public void UpdatePrice(string FormattedPrice)
		{
			if (GetFormattedPrice() == FormattedPrice)
			{
				return;
			}

			TextRange textRange = new TextRange(textBox.Document.ContentStart, textBox.Document.ContentEnd);

			textRange.Text = AdjustSpotPrecision(FormattedPrice);
		}

		/// <summary>
		/// Example: with IncrementOffset 1 and pipsFactor 10000, "1.23456" becomes 1.23466, written
		/// back with spotPrecision digits.
		/// </summary>
		public void IncrementPips()
		{
			var dif = IncrementOffset / pipsFactor;
			AdjustPips(dif);
		}

		public void DecrementPips()
		{
			var dif = -IncrementOffset / pipsFactor;
			AdjustPips(dif);
		}

		/// <summary>
		/// Returns the shown text without line breaks: a price, "--", or empty.
		/// </summary>
		public string GetFormattedPrice()
		{
			string FormattedPrice = string.Empty;
			TextRange textRange = new TextRange(textBox.Document.ContentStart, textBox.Document.ContentEnd);
			FormattedPrice = textRange.Text;

			if (!string.IsNullOrEmpty(FormattedPrice))
			{
				FormattedPrice = FormattedPrice.Replace("\r\n", string.Empty);
			}

			return FormattedPrice;
		}

		/// <summary>
		/// Any exception gives 0, so 0 means either no price or text that could not be parsed.
		/// </summary>
		public decimal GetPrice()
		{
			decimal Price = 0;
			try
			{
				TextRange textRange = new TextRange(textBox.Document.ContentStart, textBox.Document.ContentEnd);
				Price = Validator.ParseDecimal(textRange.Text);
			}
			catch
			{
				// consume exception
			}
			return Price;
		}

		public void ClearPrice()
		{
			UpdatePrice("--");
			priceOverridden = false;
		}

		/// <summary>
		/// While the text box has focus this is always true; otherwise a zero or unparsable price
		/// makes it false.
		/// </summary>
		public bool HasValidValue()
		{
			bool Result = true;

			if (!textBox.IsFocused && GetPrice() == 0)
			{
				Result = false;
			}

			return Result;
		}

		public bool PriceOverriden
		{
			get
			{
				return priceOverridden;
			}
			set
			{
				priceOverridden = value;
			}
		}

		/// <summary>
		/// True when any of the three inner elements has focus, so the whole control counts as
		/// focused while a pip button is pressed.
		/// </summary>
		public bool IsFocusedEx
		{
			get
			{
				return textBox.IsFocused ||
					btnIncrement.IsFocused ||
					btnDecrement.IsFocused;
			}
		}

		public void SetFocus()
		{
			textBox.Focus();
		}

		public string CcyPair
		{
			get { return (string)GetValue(CcyPairProperty); }
			set { SetValue(CcyPairProperty, value); }
		}

		public double IncrementOffset
		{
			get { return (double)GetValue(IncrementOffsetProperty); }
			set { SetValue(IncrementOffsetProperty, value); }
		}

		/// <summary>
		/// Reads every brush and font from application resources. UpdateControlOnEnabledChanged
		/// runs last, so the background set here is replaced by the normal or disabled brush that
		/// matches textBox.IsEnabled.
		/// </summary>
		public void ApplyTheme()
		{
			controlBorder.Background = Application.Current.Resources["pecBackColor"] as SolidColorBrush;
			controlBorder.BorderBrush = Application.Current.Resources["pecBorderColor"] as SolidColorBrush;

			textBox.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
			textBox.Foreground = Application.Current.Resources["pecForeColor"] as SolidColorBrush;

			Color white = Color.FromArgb(255, 255, 255, 255);
			SolidColorBrush caretBrush = new SolidColorBrush(white);

			textBox.CaretBrush = caretBrush;
			textBox.SelectionBrush = Application.Current.Resources["pecSelectionBackColor"] as SolidColorBrush;
			paragraph.Foreground = Application.Current.Resources["pecNoRateForeColor"] as SolidColorBrush;
			paragraph.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

			btnIncrement.Background = Application.Current.Resources["pecUpDownButtonBackColor"] as SolidColorBrush;
			btnIncrement.FontFamily = Application.Current.Resources["FXIShapesFontName"] as FontFamily;
			btnIncrement.Foreground = Application.Current.Resources["pecUpDownButtonForeColor"] as SolidColorBrush;

			btnDecrement.Background = Application.Current.Resources["pecUpDownButtonBackColor"] as SolidColorBrush;
			btnDecrement.FontFamily = Application.Current.Resources["FXIShapesFontName"] as FontFamily;
			btnDecrement.Foreground = Application.Current.Resources["pecUpDownButtonForeColor"] as SolidColorBrush;

			normalBackground = Application.Current.Resources["pecBackColor"] as SolidColorBrush;
			normalForeground = Application.Current.Resources["pecForeColor"] as SolidColorBrush;
			disabledBackground = Application.Current.Resources["pecDisabledBackColor"] as SolidColorBrush;
			disabledForeground = Application.Current.Resources["pecDisabledForeColor"] as SolidColorBrush;
			normalBorder = Application.Current.Resources["FXIControlFocusBorderColor"] as SolidColorBrush;
			focussedBorder = Application.Current.Resources["FXIControlBorderColor"] as SolidColorBrush;

			UpdateControlOnEnabledChanged();
			UpdateControlBorder();
		}

		public void HideUpDownControls()
		{
			btnIncrement.Visibility = System.Windows.Visibility.Collapsed;
			btnDecrement.Visibility = System.Windows.Visibility.Collapsed;
		}

		/// <summary>
		/// These edit-mode brushes are not cached. A later ApplyTheme or IsEnabled change resets
		/// the border background and text foreground to the theme brushes.
		/// </summary>
		public void ChangeColor()
		{
			SolidColorBrush backgroundBrush = Application.Current.Resources["oscEditModeControlBackgroundColor"] as SolidColorBrush;
			SolidColorBrush foregroundBrush = Application.Current.Resources["oscEditModeControlForegroundColor"] as SolidColorBrush;

			controlBorder.Background = backgroundBrush;
			textBox.Background = backgroundBrush;
			textBox.SelectionBrush = Application.Current.Resources["oscEditModePriceEntryControlSelectionColor"] as SolidColorBrush;
			textBox.Foreground = foregroundBrush;
			textBox.CaretBrush = foregroundBrush;
			paragraph.Foreground = foregroundBrush;

			btnIncrement.Background = backgroundBrush;
			btnIncrement.Foreground = foregroundBrush;

			btnDecrement.Background = backgroundBrush;
			btnDecrement.Foreground = foregroundBrush;
		}

		/// <summary>
		/// Scales the arrow glyphs to the button height, with 12 at a height of 22. Example: a
		/// height of 11 gives 6, which is clamped to 7. The step is skipped when the layout has no
		/// height yet.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (btnIncrement.ActualHeight > 0)
			{
				double ReferenceWindowHeight = 22;
				double ReferenceButtonSize = 12;
				double MinButtonSize = 7;

				double newButtonsSize = (ReferenceButtonSize * (btnIncrement.ActualHeight / ReferenceWindowHeight));

				if (newButtonsSize < MinButtonSize)
				{
					newButtonsSize = MinButtonSize;
				}
				btnIncrement.FontSize = btnDecrement.FontSize = newButtonsSize;
			}
		}

		/// <summary>
		/// Accepts navigation keys, the key that matches the current decimal separator, and
		/// unshifted digits. Every other key, including Return and Ctrl shortcuts, is marked
		/// handled, so the RichTextBox never inserts it.
		/// </summary>
		private void OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			bool allow = false;
			bool isNumeric = false;

			switch (e.Key)
			{
				case Key.Back:
				case Key.Tab:
				case Key.End:
				case Key.Home:
				case Key.Left:
				case Key.Right:
				case Key.Delete:
				case Key.Decimal:
				case Key.OemComma:
				case Key.OemPeriod:
					{
						// Shift+OemPeriod gives a character other than the period on common
						// layouts. The separator key that does not match decimalSeperator is also
						// refused.
						if (e.Key == Key.OemPeriod && e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
						{
							allow = false;
						}
						else if (((e.Key == Key.Decimal || e.Key == Key.OemPeriod) && decimalSeperator[0] == ",")
							|| (e.Key == Key.OemComma && decimalSeperator[0] == "."))
						{
							allow = false;
						}
						else
						{
							allow = true;
						}

						isNumeric = false;

						break;
					}
				// Digits count only when Shift is not the exact modifier; this branch is reached
				// by keys outside the list above.
				default:
					{
						if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
						{
							if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
							{
								isNumeric = true;
								allow = true;
							}
						}

						break;
					}
			}

			if (allow)
			{
				#region Handle the special case of the Decimal and Period keys

				// Only one separator may exist; the whole text is searched, not just the text
				// before the caret.
				if (((e.Key == Key.Decimal || e.Key == Key.OemPeriod) && decimalSeperator[0] == ".")
					|| (e.Key == Key.OemComma && decimalSeperator[0] == ","))
				{
					// check if the text already contains an instruction seperator.
					TextRange textRange = new TextRange(textBox.Document.ContentStart, textBox.Document.ContentEnd);
					if (!string.IsNullOrEmpty(textRange.Text) && textRange.Text.Contains(decimalSeperator[0]))
					{
						// text box already contains an instruction seperator.
						allow = false;
					}
				}

				#endregion

				if (isNumeric)
				{
					TextRange textRange = new TextRange(textBox.Document.ContentStart, textBox.Document.ContentEnd);

					string Data = textRange.Text;

					if (!string.IsNullOrEmpty(Data))
					{
						string fraction = string.Empty;
						string[] sections = Data.Split(decimalSeperator, StringSplitOptions.None);
						// Without a separator the fraction is empty, so the digit limit below
						// never blocks integer typing.
						if (sections.Length < 2)
						{
							fraction = string.Empty;
						}
						else
						{
							fraction = sections[1];
						}

						fraction = Regex.Replace(fraction, @"\r\n?|\n", string.Empty);
						// The fraction already has spotPrecision digits and nothing is selected. A
						// further digit is accepted only when the text before the caret has no
						// separator, i.e. the caret is in the zenvito part. Otherwise the key is
						// swallowed.
						if (fraction.Length >= spotPrecision
							&& string.IsNullOrEmpty(textBox.Selection.Text)) // Restrict typing in spot precision as per convention if
																			 // in case of no Text is selected
						{
							TextRange textRange1 = new TextRange(textBox.Document.ContentStart, textBox.CaretPosition);

							// If caret is at right side of "."
							if (!textRange1.Text.Contains(decimalSeperator[0]))
							{
								// Allow over-typing in right side.
								allow = true;
							}
							else
							{
								allow = false;
							}
						}
					}
				}

				// Set for every key that passed the first filter, including arrows, Home and
				// digits refused just above.
				priceOverridden = true;
			}

			// Checked whether or not the key was allowed; Return itself stays handled.
			if (e.Key == Key.Return && !e.IsRepeat)
			{
				if (EnterKeyPressed != null)
				{
					EnterKeyPressed(this, new EventArgs());
				}
			}

			e.Handled = !allow;
		}

		/// <summary>
		/// The first click into an unfocused control only moves focus (and so selects the pips).
		/// The click is then swallowed so it does not also move the caret.
		/// </summary>
		private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (textBox.IsKeyboardFocusWithin == false)
			{
				textBox.Focus();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Selecting the pips on focus lets typed digits or the buttons replace them straight away.
		/// </summary>
		private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			SelectPIPS();
			UpdateControlBorder();
		}

		private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			SelectPIPS();
		}

		/// <summary>
		/// The handler unhooks itself because applying formatting changes the document and could
		/// re-enter it. The finally block rehooks it even if ApplyFormat throws.
		/// </summary>
		private void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			textBox.TextChanged -= OnTextChanged;

			try
			{
				ApplyFormat();

				if (PriceChanged != null)
				{
					PriceChanged(this, new EventArgs());
				}
			}
			finally
			{
				textBox.TextChanged += OnTextChanged;
			}
		}

		/// <summary>
		/// Normalises the text on leaving: "1.2" becomes "1.20000" and empty text becomes "--".
		/// UpdatePrice skips the write when nothing changes.
		/// </summary>
		private void OnLostFocus(object sender, RoutedEventArgs e)
		{
			TextRange textRange = new TextRange(textBox.Document.ContentStart, textBox.Document.ContentEnd);

			string inValue = AdjustSpotPrecision(RemoveNewLineCharacters(textRange.Text));
			if (inValue == string.Empty)
			{
				UpdatePrice("--");
			}
			else
			{
				UpdatePrice(inValue);
			}

			UpdateControlBorder();
		}

		private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			UpdateControlOnEnabledChanged();
		}

		/// <summary>
		/// After the price moves, the pips are reselected so repeated clicks keep them highlighted.
		/// </summary>
		private void OnDecrementPips(object sender, RoutedEventArgs e)
		{
			priceOverridden = true;
			DecrementPips();
			UpdateControlBorder();
			SelectPIPS();
		}

		private void OnIncrementPips(object sender, RoutedEventArgs e)
		{
			priceOverridden = true;
			IncrementPips();
			UpdateControlBorder();
			SelectPIPS();
		}

		private void OnPipIncrementDecrementButtonFocusChanged(object sender, RoutedEventArgs e)
		{
			UpdateControlBorder();
		}

		/// <summary>
		/// KeyUp comes after the digit has been inserted, so TriggerMaxCharEntered sees the new
		/// text.
		/// </summary>
		private void OnTextBoxKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// Notify that return key was pressed.
				if (EnterKeyUp != null)
				{
					EnterKeyUp(sender, e);
				}
			}
			else
			{
				if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
				{
					TriggerMaxCharEntered();
				}
			}
		}

		/// <summary>
		/// This is hooked to PreviewGotKeyboardFocus of the text box and both buttons. In WPF,
		/// marking it handled cancels the focus change, so once focus is inside the control,
		/// keyboard focus stays on the element that holds it.
		/// </summary>
		private void OnPreviewGotOrLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (this.IsKeyboardFocusWithin)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Does nothing when no one listens, when there is no fraction, or when spotPrecision is 0.
		/// </summary>
		private void TriggerMaxCharEntered()
		{
			if (MaxCharsEntered == null)
			{
				return;
			}

			string fraction = GetFractionalPart();

			if (!string.IsNullOrEmpty(fraction))
			{
				if (spotPrecision != 0)
				{
					if (fraction.Length >= spotPrecision)
					{
						// The range from the caret to the end includes the paragraph's "\r\n", so
						// it is not empty even with the caret at the end.
						TextRange range = new TextRange(textBox.CaretPosition, textBox.Document.ContentEnd);
						string text = range.Text;
						System.Console.WriteLine(text);
						if (!string.IsNullOrEmpty(text))
						{
							text = Regex.Replace(text, @"\r\n?|\n", string.Empty);
							// Example with pointsPrecision 3: with the caret after "1.23456"
							// nothing follows, 0 < 3, and the event fires. With the caret after
							// "1.23", "456" remains and it does not fire.
							if (text.Length < pointsPrecision)
							{
								MaxCharsEntered(this, new EventArgs());
							}
						}
					}
				}
			}
		}

		private string GetFractionalPart()
		{
			string fraction = string.Empty;

			// Get text of Text Box
			TextRange textRange = new TextRange(textBox.Document.ContentStart, textBox.Document.ContentEnd);
			string Data = textRange.Text;
			if (!string.IsNullOrEmpty(Data))
			{
				// Decimal part is identified by splitting selected text with decimalSeperator.
				// Resulting array is checked for size.
				// If size of resulting array is 2 then its a valid decimal part. So fraction is set to decimal part.
				// If size of resulting array is 1 then its a tie breaker. So fraction is set to string.empty.
				string[] sections = Data.Split(decimalSeperator, StringSplitOptions.None);
				if (sections.Length < 2)
				{
					fraction = string.Empty;
				}
				else
				{
					fraction = sections[1];
				}

				fraction = Regex.Replace(fraction, @"\r\n?|\n", string.Empty);
			}
			return fraction;
		}

		/// <summary>
		/// The enabled and disabled brushes are loaded here so UpdateControlOnEnabledChanged works
		/// before ApplyTheme. The border brushes are loaded lazily by UpdateControlBorder.
		/// </summary>
		private void Initialize()
		{
			normalBackground = Application.Current.Resources["pecBackColor"] as SolidColorBrush;
			normalForeground = Application.Current.Resources["pecForeColor"] as SolidColorBrush;
			disabledBackground = Application.Current.Resources["pecDisabledBackColor"] as SolidColorBrush;
			disabledForeground = Application.Current.Resources["pecDisabledForeColor"] as SolidColorBrush;

			controlBorder.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
			textBoxBorder.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;

			textBox.GotKeyboardFocus += OnGotKeyboardFocus;
			textBox.MouseDoubleClick += OnMouseDoubleClick;
			textBox.PreviewKeyDown += OnPreviewKeyDown;
			textBox.KeyUp += OnTextBoxKeyUp;
			textBox.IsEnabledChanged += OnIsEnabledChanged;
			textBox.TextChanged += OnTextChanged;
			textBox.LostFocus += OnLostFocus;

			btnIncrement.Click += OnIncrementPips;
			btnDecrement.Click += OnDecrementPips;

			btnIncrement.GotFocus += OnPipIncrementDecrementButtonFocusChanged;
			btnIncrement.LostFocus += OnPipIncrementDecrementButtonFocusChanged;
			btnDecrement.GotFocus += OnPipIncrementDecrementButtonFocusChanged;
			btnDecrement.LostFocus += OnPipIncrementDecrementButtonFocusChanged;

			btnIncrement.PreviewGotKeyboardFocus += OnPreviewGotOrLostKeyboardFocus;
			btnDecrement.PreviewGotKeyboardFocus += OnPreviewGotOrLostKeyboardFocus;
			textBox.PreviewGotKeyboardFocus += OnPreviewGotOrLostKeyboardFocus;
			this.Loaded += OnLoaded;
		}

		/// <summary>
		/// Empty text or "--" is left alone. A result at or below zero becomes "--". If parsing
		/// throws, the original text is passed back to UpdatePrice unchanged.
		/// </summary>
		private void AdjustPips(double pips)
		{
			TextRange textRange = new TextRange(textBox.Document.ContentStart, textBox.Document.ContentEnd);
			if (string.IsNullOrEmpty(textRange.Text))
			{
				return;
			}

			string Data = textRange.Text;
			if (Data.StartsWith("--"))
			{
				return;
			}

			try
			{
				decimal Price = Validator.ParseDecimal(textRange.Text);
				Price += (decimal)pips;

				if (Price <= 0)
				{
					Data = "--";
				}
				else
				{
					Data = FormatterBase.Instance.GetFormattedValue(Price, spotPrecision);
				}
			}
			catch
			{
				// consume exception
			}

			UpdatePrice(Data);
		}

		/// <summary>
		/// "--" is selected whole. Text without a separator gets no new selection. Otherwise
		/// pointsPrecision + 1 characters are selected from the pips offset; for "1.23456" that
		/// starts at "4", and the end is clamped to the text end by GetTextPointAt. Exceptions are
		/// ignored.
		/// </summary>
		private void SelectPIPS()
		{
			try
			{
				TextRange textRange = new TextRange(textBox.Document.ContentStart, textBox.Document.ContentEnd);
				if (textRange.Text.StartsWith("--"))
				{
					GetTextSelection(textBox, 0, "--".Length);
				}
				else
				{
					// Locate the pips and select them for pips up-dn control.
					string[] sections = textRange.Text.Split(decimalSeperator, StringSplitOptions.None);
					if (sections.Length < 2)
					{
						return;
					}

					string zenvitoPart = sections[0];
					string decimalPart = sections[1];

					int offset = zenvitoPart.Length + 1 + (spotPrecision - pointsPrecision);

					GetTextSelection(textBox, offset, pointsPrecision + 1);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Example: at ActualHeight 50 the body is 14 and the pips are 36. At height 20 the body
		/// becomes 10 and the pips 18, through the minimums.
		/// </summary>
		private void ApplyFormat()
		{
			int minFontSize = 10;
			double SmallFontSizeRatio = 0.28;
			double LockedFontSizeRatio = 0.72;

			// Define font sizes
			int fontSize = (int)(ActualHeight * SmallFontSizeRatio);

			if (fontSize < minFontSize)
			{
				fontSize = minFontSize;
			}

			// Define tie breaker font size
			int tieBreakerFontSize = (int)(ActualHeight * LockedFontSizeRatio);

			if (tieBreakerFontSize < 18)
			{
				tieBreakerFontSize = 18;
			}

			TextRange textRange = new TextRange(textBox.Document.ContentStart, textBox.Document.ContentEnd);

			// For each update, character formatting is cleared from text range
			textRange.ClearAllProperties();
			// The no-rate marker and empty text get the no-rate style instead of price formatting.
			if (textRange.Text.StartsWith("--"))
			{
				SetStyleForNoRate(textRange);
				return;
			}

			string data = Regex.Replace(textRange.Text, @"\r\n?|\n", string.Empty);
			if (string.IsNullOrEmpty(data))
			{
				SetStyleForNoRate(textRange);
				return;
			}

			// Sets the small size on the whole text first; text without a separator keeps only
			// this.
			textRange.ApplyPropertyValue(TextElement.FontSizeProperty, fontSize.ToString());

			string[] sections = textRange.Text.Split(decimalSeperator, StringSplitOptions.None);
			if (sections.Length < 2)
			{
				return;
			}

			string zenvitoPart = sections[0];

			string decimalPart = sections[1];
			decimalPart = Regex.Replace(decimalPart, @"\r\n?|\n", string.Empty);

			int offset = zenvitoPart.Length + 1 + (spotPrecision - pointsPrecision);

			// Too few digits to reach the pips, for example "1.2" with offset 4, so only the small
			// size is applied.
			if (data.Length <= offset)
			{
				return;
			}

			TextRange pipsRange = GetTextRange(textBox, offset, pipsLength);

			pipsRange.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeights.SemiBold);
			pipsRange.ApplyPropertyValue(TextElement.FontSizeProperty, tieBreakerFontSize.ToString());
		}

		/// <summary>
		/// Pads or cuts the fraction to spotPrecision digits, with no rounding. With spotPrecision
		/// 5, "1.2" becomes "1.20000" and "1.234567" becomes "1.23456". A value of zero becomes
		/// "--". ".5" gets zenvito part "0".
		/// </summary>
		private string AdjustSpotPrecision(string price)
		{
			if (string.IsNullOrEmpty(price))
			{
				return price;
			}

			if (price.StartsWith("--"))
			{
				return price;
			}

			// An input whose parsed value is 0, such as "0.000", collapses to the no-rate marker.
			decimal Price = Validator.ParseDecimal(price);
			if (Price == 0)
			{
				price = "--";
				return price;
			}

			string[] sections = price.Split(decimalSeperator, StringSplitOptions.None);
			string zenvitoPart = Regex.Replace(sections[0], @"\r\n?|\n", string.Empty);

			string fraction;
			// An integer such as "5" gets an empty fraction, which is then padded to "5.00000".
			if (sections.Length < 2)
			{
				decimal zenvitoValue = Validator.ParseDecimal(zenvitoPart);
				if (zenvitoValue == 0)
				{
					price = "--";
					return price;
				}

				fraction = string.Empty;
			}
			else
			{
				if (zenvitoPart == string.Empty)
				{
					zenvitoPart = "0";
				}

				fraction = sections[1];
			}

			fraction = Regex.Replace(fraction, @"\r\n?|\n", string.Empty);

			// When the fraction already has exactly spotPrecision digits, the input string is
			// returned as given, not rebuilt.
			if (fraction.Length < spotPrecision)
			{
				fraction = fraction.PadRight(spotPrecision, '0');
				price = zenvitoPart + decimalSeperator[0] + fraction;
			}
			else if (fraction.Length > spotPrecision)
			{
				fraction = fraction.Substring(0, spotPrecision);
				price = zenvitoPart + decimalSeperator[0] + fraction;
			}

			return price;
		}

		/// <summary>
		/// Uses the same height-based size as the pips in ApplyFormat, with a minimum of 18.
		/// </summary>
		private void SetStyleForNoRate(TextRange RangeNoRate)
		{
			RangeNoRate.ApplyPropertyValue(TextElement.FontFamilyProperty, "Arial");
			SolidColorBrush NoRateForeground = Application.Current.Resources["pecNoRateForeColor"] as SolidColorBrush;
			RangeNoRate.ApplyPropertyValue(TextElement.ForegroundProperty, NoRateForeground);

			// Define tie breaker font size
			int tieBreakerFontSize = (int)(ActualHeight * 0.72);

			if (tieBreakerFontSize < 18)
			{
				tieBreakerFontSize = 18;
			}

			RangeNoRate.ApplyPropertyValue(TextElement.FontSizeProperty, tieBreakerFontSize.ToString());
		}

		/// <summary>
		/// Offset and Length count text characters only, so the paragraph and run tags before the
		/// text do not shift the range.
		/// </summary>
		private TextRange GetTextRange(RichTextBox TextBoxPrice, int Offset, int Length)
		{
			TextPointer startPos = TextBoxPrice.Document.ContentStart;
			TextPointer selStart = GetTextPointAt(startPos, Offset);
			TextPointer selEnd = GetTextPointAt(startPos, Offset + Length);
			TextRange r = new TextRange(selStart, selEnd);
			return r;
		}

		private TextSelection GetTextSelection(RichTextBox TextBoxPrice, int Offset, int Length)
		{
			TextSelection selection = TextBoxPrice.Selection;
			TextPointer startPos = TextBoxPrice.Document.ContentStart;
			TextPointer selStart = GetTextPointAt(startPos, Offset);
			TextPointer selEnd = GetTextPointAt(startPos, Offset + Length);
			selection.Select(selStart, selEnd);
			return selection;
		}

		/// <summary>
		/// Steps one symbol at a time and counts a step only when it crossed a text character. The
		/// result therefore sits just after the pos-th character. Past the document end it returns
		/// the last reachable pointer instead of null.
		/// </summary>
		private static TextPointer GetTextPointAt(TextPointer from, int pos)
		{
			TextPointer ret = from;
			int i = 0;
			while (i < pos)
			{
				if (ret.GetPositionAtOffset(1, LogicalDirection.Forward) == null)
				{
					return ret;
				}

				ret = ret.GetPositionAtOffset(1, LogicalDirection.Forward);
				TextPointerContext ctx = ret.GetPointerContext(LogicalDirection.Backward);
				if (ctx == TextPointerContext.Text)
				{
					i++;
				}
			}

			return ret;
		}

		/// <summary>
		/// The background is a formatting property, so it stays until ApplyFormat clears all
		/// properties on the next text change.
		/// </summary>
		internal string Select(RichTextBox rtb, int offset, int length, Color color)
		{
			TextSelection selection = rtb.Selection;

			TextPointer startPos = rtb.Document.ContentStart;

			TextPointer selStart = GetTextPointAt(startPos, offset);
			TextPointer selEnd = GetTextPointAt(startPos, offset + length);
			selection.Select(selStart, selEnd);
			selection.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(color));

			return rtb.Selection.Text;
		}

		/// <summary>
		/// Removes "\r\n", a lone "\r" and a lone "\n".
		/// </summary>
		private string RemoveNewLineCharacters(string Input)
		{
			string FormattedString = Regex.Replace(Input, @"\r\n?|\n", string.Empty);
			return FormattedString;
		}

		/// <summary>
		/// The brushes are looked up on first use when ApplyTheme has not set them. A missing
		/// resource leaves the current border brush in place.
		/// </summary>
		private void UpdateControlBorder()
		{
			if (textBox.IsFocused || btnIncrement.IsFocused || btnDecrement.IsFocused)
			{
				if (normalBorder == null)
				{
					normalBorder = Application.Current.Resources["FXIControlFocusBorderColor"] as SolidColorBrush;
				}

				if (normalBorder != null)
				{
					controlBorder.BorderBrush = normalBorder;
				}
			}
			else
			{
				if (focussedBorder == null)
				{
					focussedBorder = Application.Current.Resources["FXIControlBorderColor"] as SolidColorBrush;
				}

				if (focussedBorder != null)
				{
					controlBorder.BorderBrush = focussedBorder;
				}
			}
		}

		/// <summary>
		/// Follows the inner text box's IsEnabled, not the control's own, because
		/// OnIsEnabledChanged is hooked on the text box.
		/// </summary>
		private void UpdateControlOnEnabledChanged()
		{
			if (textBox.IsEnabled)
			{
				controlBorder.Background = normalBackground;
				textBox.Foreground = normalForeground;
			}
			else
			{
				controlBorder.Background = disabledBackground;
				textBox.Foreground = disabledForeground;
			}
		}
	}
}

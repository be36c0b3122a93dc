using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FXTimePicker.xaml
    /// </summary>
    public partial class FXTimePicker : UserControl
    {
        private EventHandler el = null;                                                                 //Event definition for EventHandler defined in the class
        private bool currentlyFocussed = false;                                                         //Indicates whether the control was currently focussed
        private bool raiseEventOnFormatUpdate = false;                                                  //Indicates whether the event should be raised when the format is updated
        private TimeSpan selectedTime;                                                                  //Used to store the selected time
        private TimePickerParts defaultFocus;                                                           //Default focus for the control
        private bool updateInProgress = false;                                                          //Indicates if the data update is in progress - to ensure that event is not raised for interim updates of individual textboxes
        private TextBox selectedTextBox = null;                                                         //Reference to the currently selected/focused textbox
        private SolidColorBrush normalBorder = null;                                                    //Reference to the normal border color brush
        private SolidColorBrush focussedBorder = null;                                                  //Reference to the focussed border color brush

        //Create the FXTimePicker instance
        public FXTimePicker()
        {
            InitializeComponent();
            Initialize();
        }
        /// <summary>
        /// Property used to specify the currently selected time
        /// </summary>
        public TimeSpan SelectedTime
        {
            get { return this.selectedTime; }
            set { SetSelectedTime(value, true); }
        }
        /// <summary>
        /// Property used to set the default focus
        /// </summary>
        public TimePickerParts DefaultFocus
        {
            get { return this.defaultFocus; }
            set { this.defaultFocus = value; }
        }

        /// <summary>
        /// Event handler used to listen to Focus Lost event raised by the textboxes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextLostFocus(object sender, RoutedEventArgs e)
        {
            //Perform the validation on the selected textbox
            this.UpdateFormat(sender as TextBox);
            this.UpdateControlBorder();
        }

        /// <summary>
        /// Event handler used to listen to the click events from the '-' or decrement button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDecrementClick(object sender, RoutedEventArgs e)
        {
            this.UpdateControlBorder();
            this.DecrementValue();
        }

        /// <summary>
        /// Event handler used to listen to the click events from the '+' or increment button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnIncrementClick(object sender, RoutedEventArgs e)
        {
            this.UpdateControlBorder();
            this.IncrementValue();
        }
        /// <summary>
        /// Event handler used to listen to the PreviewKeyDown events raised by the text boxes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextPreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.UpdateControlBorder();
            bool bValidateText = true;
            bool bIsValidKey = true;

            // Digits fall through with bValidateText still true, so a box that already holds two
            // characters with nothing selected swallows the key; the user must select text or
            // delete a digit before typing again.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                bIsValidKey = true;
            }
            else
            {
                switch (e.Key)
                {
                    // Editing and navigation keys skip the two-digit length check, so Backspace
                    // and Delete still work on a full box.
                    case Key.Back:
                    case Key.Tab:
                    case Key.End:
                    case Key.Home:
                    case Key.Left:
                    case Key.Right:
                    case Key.Delete:
                        bIsValidKey = true;
                        bValidateText = false;
                        break;
                    // Up and Down are handled and returned early so the caret does not move and
                    // the key does not reach the text box; they step the value the same way the
                    // +/- buttons do.
                    case Key.Up:
                        bIsValidKey = true;
                        IncrementValue();
                        e.Handled = true;
                        return;
                    case Key.Down:
                        bIsValidKey = true;
                        DecrementValue();
                        e.Handled = true;
                        return;
                    default:
                        bIsValidKey = false;
                        break;
                }
            }
            
            if (!bIsValidKey)
            {
                e.Handled = true;
                return;
            }
            if (bValidateText)
            {
                TextBox textbox = sender as TextBox;
                // Only blocks when nothing is selected; with a selection the typed digit replaces
                // it, and the range check in OnTextPreviewTextInput decides.
                if (!(string.IsNullOrEmpty(textbox.Text)) && string.IsNullOrEmpty(textbox.SelectedText) && textbox.Text.Length > 1)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Event handler used to listen to the PreviewTextInput events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                int iDummyValue;
                if (!int.TryParse(e.Text, out iDummyValue))
                {
                    e.Handled = true;
                }
                else
                {
                    TextBox textbox = sender as TextBox;
                    // Hours range over 0 to 23, and minutes and seconds over 0 to 59; any other
                    // box is treated as minutes or seconds.
                    int maxValue = (textbox == textBoxHours) ? 23 : 59;
                    if (!(string.IsNullOrEmpty(textbox.SelectedText)))
                    {
                        #region Selected Text

                        // When the whole text is selected, any single digit replaces it and is
                        // always within range, so no check is needed.
                        if (textbox.Text.Length == textbox.SelectionLength)
                        {
                            return;
                        }
                        string strText = textbox.Text;
                        int iStart = textbox.SelectionStart;
                        int iEnd = textbox.SelectionStart;
                        int iSelectionEnd = textbox.SelectionStart + textbox.SelectionLength;
                        int iLength = textbox.Text.Length;
                        // Builds the text as it would read after the typed digit replaces the
                        // selection. For example, "45" with the "4" selected and "7" typed gives
                        // "75", which is rejected for minutes because 75 > 59.
                        string strModifiedValue = strText.Substring(0, iStart) + e.Text;
                        if (iSelectionEnd < iLength)
                        {
                            strModifiedValue += strText.Substring(iSelectionEnd);
                        }

                        if(int.Parse(strModifiedValue) > maxValue)
                        {
                            e.Handled = true;
                        }

                        #endregion
                    }
                    else
                    {
                        #region No selected Text

                        // Caret at 0 means the digit goes in front of the existing text. For
                        // example, "5" typed before "9" in hours gives 59 > 23, so it is rejected.
                        if (textbox.CaretIndex == 0)
                        {
                            #region First Position

                            string strModifiedText = e.Text + textbox.Text;
                            int iModifiedText = int.Parse(strModifiedText);
                            if (iModifiedText > maxValue)
                            {
                                e.Handled = true;
                            }

                            #endregion
                        }
                        else if (textbox.CaretIndex == 1)
                        {
                            #region Second Position

                            // Caret at 1 means the digit is appended. For example, "2" then "4" in
                            // hours gives 24 > 23, so it is rejected. A caret at 2 never gets here
                            // because PreviewKeyDown has already blocked input into a full box.
                            string strModifiedText = textbox.Text + e.Text;
                            int iModifiedText = int.Parse(strModifiedText);
                            if (iModifiedText > maxValue)
                            {
                                e.Handled = true;
                            }

                            #endregion
                        }

                        #endregion
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Event handler used to listen to the TextChanged event raised by the textboxes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // SetSelectedTime sets the three boxes one at a time; without this guard each
                // interim change would call UpdateSelectedTime and could raise SelectedTimeChanged
                // with a mixed old and new time.
                if (!this.updateInProgress)
                {
                    this.UpdateSelectedTime();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Event handler used to listen to the PreviewMouseLeftButtonDown event raised by the textboxes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.UpdateControlBorder();
            TextBox textbox = sender as TextBox;
            // The first click into an unfocused box focuses it and selects everything, and is
            // marked handled so the mouse press does not place the caret and undo the selection;
            // later clicks position the caret as usual.
            if (!(textbox.IsKeyboardFocusWithin))
            {
                textbox.Focus();
                textbox.SelectAll();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Event handler used to listen to the GotKeyboardFocus event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.UpdateControlBorder();
            TextBox textbox = sender as TextBox;
            // Selecting everything on focus means the first typed digit replaces the value and
            // skips the two-digit block.
            textbox.SelectAll();
            e.Handled = true;
        }

        /// <summary>
        /// Event handler used to listen to the GotFocus event of the textboxes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextGotFocus(object sender, RoutedEventArgs e)
        {
            this.selectedTextBox = sender as TextBox;

        }

        /// <summary>
        /// Event handler used to listen to the Got Focus event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            //As the MouseDown event on the textbox propagates to the parent - this event can occur on clicking as well - ensure this used by the textbox does not get executed
            if (!this.currentlyFocussed && Mouse.LeftButton != MouseButtonState.Pressed)
            {
                switch (this.DefaultFocus)
                {
                    case TimePickerParts.Hours:
                        this.textBoxHours.Focus();
                        break;
                    case TimePickerParts.Seconds:
                        this.textBoxSeconds.Focus();
                        break;
                    case TimePickerParts.Minutes:
                        this.textBoxMinutes.Focus();
                        break;
                    default:
                        break;
                }
            }
            // Records whether focus is still inside the control, so later GotFocus events bubbling
            // up from its own text boxes do not move focus back to the default part.
            this.currentlyFocussed = this.IsKeyboardFocusWithin;
        }

        /// <summary>
        /// Event handler used to listen to the Lost Focus event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            this.currentlyFocussed = this.IsKeyboardFocusWithin;
        }

        /// <summary>
        /// Used to set the tab Index of the control and its textboxes
        /// </summary>
        /// <param name="Index"></param>
        public void SetTabIndex(int Index)
        {
            // The three boxes take the next three tab indexes after the control, so tabbing goes
            // hours, minutes, seconds.
            this.TabIndex = Index;
            this.textBoxHours.TabIndex = Index + 1;
            this.textBoxMinutes.TabIndex = Index + 2;
            this.textBoxSeconds.TabIndex = Index + 3;
        }

        /// <summary>
        /// Called from the main application, when the Theme is changed
        /// </summary>
        public void ApplyTheme()
        {
            // The resources are read again on every call, so a theme switch takes effect. The
            // brushes cached in UpdateControlBorder are not refreshed here.
            this.timePickerBorder.BorderBrush = Application.Current.Resources["FXIControlBorderColor"] as SolidColorBrush;
            this.timePickerBorder.Background = Application.Current.Resources["FXIControlBackColor"] as SolidColorBrush;

            this.textBoxHours.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            this.textBoxHours.Style = Application.Current.Resources["FXITimeTextBoxStyle"] as System.Windows.Style;
            this.txtBlockSeparator1.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            this.txtBlockSeparator1.Style = Application.Current.Resources["FXITimeTextBlockStyle"] as System.Windows.Style;

            this.textBoxMinutes.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            this.textBoxMinutes.Style = Application.Current.Resources["FXITimeTextBoxStyle"] as System.Windows.Style;
            this.txtBlockSeparator2.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            this.txtBlockSeparator2.Style = Application.Current.Resources["FXITimeTextBlockStyle"] as System.Windows.Style;

            this.textBoxSeconds.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            this.textBoxSeconds.Style = Application.Current.Resources["FXITimeTextBoxStyle"] as System.Windows.Style;

            this.btnIncrement.Style = Application.Current.Resources["FXITimePickerIncrementButtonStyle"] as System.Windows.Style;
            this.btnDecrement.Style = Application.Current.Resources["FXITimePickerDecrementButtonStyle"] as System.Windows.Style;
        }

        #region private methods

        /// <summary>
        /// Used to store the time and raise the change event if required
        /// </summary>
        /// <param name="ModifiedTime"></param>
        private void ValidateAndSetTime(TimeSpan ModifiedTime, bool RaiseEvent)
        {
            this.selectedTime = ModifiedTime;
            // An event is raised when the caller asks for one, or when UpdateFormat has just
            // filled an empty box.
            if (RaiseEvent || this.raiseEventOnFormatUpdate)
            { 
                if (this.el != null)
                {
                    el(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Used to initialize the control
        /// </summary>
        private void Initialize()
        {
            this.GotFocus += this.OnGotFocus;
            this.LostFocus += this.OnLostFocus;

            this.textBoxHours.PreviewKeyDown += this.OnTextPreviewKeyDown;
            this.textBoxHours.PreviewTextInput += this.OnTextPreviewTextInput;
            this.textBoxHours.TextChanged += this.OnTextChanged;
            this.textBoxHours.LostFocus += this.OnTextLostFocus;
            this.textBoxHours.GotKeyboardFocus += this.OnTextGotKeyboardFocus;
            this.textBoxHours.PreviewMouseLeftButtonDown += this.OnTextPreviewMouseLeftButtonDown;
            this.textBoxHours.GotFocus += this.OnTextGotFocus;

            this.textBoxMinutes.PreviewKeyDown += this.OnTextPreviewKeyDown;
            this.textBoxMinutes.PreviewTextInput += this.OnTextPreviewTextInput;
            this.textBoxMinutes.TextChanged += this.OnTextChanged;
            this.textBoxMinutes.LostFocus += this.OnTextLostFocus;
            this.textBoxMinutes.GotKeyboardFocus += this.OnTextGotKeyboardFocus;
            this.textBoxMinutes.PreviewMouseLeftButtonDown += this.OnTextPreviewMouseLeftButtonDown;
            this.textBoxMinutes.GotFocus += this.OnTextGotFocus;

            this.textBoxSeconds.PreviewKeyDown += this.OnTextPreviewKeyDown;
            this.textBoxSeconds.PreviewTextInput += this.OnTextPreviewTextInput;
            this.textBoxSeconds.TextChanged += this.OnTextChanged;
            this.textBoxSeconds.LostFocus += this.OnTextLostFocus;
            this.textBoxSeconds.GotKeyboardFocus += this.OnTextGotKeyboardFocus;
            this.textBoxSeconds.PreviewMouseLeftButtonDown += this.OnTextPreviewMouseLeftButtonDown;
            this.textBoxSeconds.GotFocus += this.OnTextGotFocus;

            this.btnIncrement.Click += this.OnIncrementClick;
            this.btnDecrement.Click += this.OnDecrementClick;

           this.IsTabStop = true;
            this.textBoxHours.IsTabStop = true;
            this.textBoxMinutes.IsTabStop = true;
            this.textBoxSeconds.IsTabStop = true;
        }

        /// <summary>
        /// Used to update the selected time from the values in the textboxes
        /// </summary>
        private void UpdateSelectedTime()
        {
            try
            {
                // While any box is empty no time is built, so selectedTime keeps its last complete
                // value during editing.
                if (!(string.IsNullOrEmpty(this.textBoxHours.Text)) && !(string.IsNullOrEmpty(this.textBoxMinutes.Text)) && !(string.IsNullOrEmpty(this.textBoxSeconds.Text)))
                {
                    // Parsing can throw on unusual text; the catch leaves selectedTime unchanged
                    // instead of breaking the text change.
                    this.ValidateAndSetTime(new TimeSpan(int.Parse(this.textBoxHours.Text), int.Parse(this.textBoxMinutes.Text), int.Parse(this.textBoxSeconds.Text)), true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Used to update the Time displayed on the UI and raise the event if required
        /// </summary>
        /// <param name="SelectedTime"></param>
        /// <param name="RaiseEvent"></param>
        private void SetSelectedTime(TimeSpan SelectedTime, bool RaiseEvent)
        {
            updateInProgress = true;
            try
            {
                // The boxes are cleared first so OnTextChanged never sees a full set that mixes
                // old and new parts; updateInProgress already suppresses it, and this is a second
                // guard.
                this.textBoxHours.Text = string.Empty;
                this.textBoxMinutes.Text = string.Empty;
                this.textBoxSeconds.Text = string.Empty;

                this.selectedTime = SelectedTime;
                
                // TimeSpan.Hours takes only the hour part of the day, so a span of one day or more
                // shows as its remainder. For example, 1.02:03:04 shows "02:03:04", while
                // selectedTime keeps the full span.
                this.textBoxHours.Text = string.Format("{0:00}", selectedTime.Hours);
                this.textBoxMinutes.Text = string.Format("{0:00}", selectedTime.Minutes);
                this.textBoxSeconds.Text = string.Format("{0:00}", selectedTime.Seconds);
                if ((RaiseEvent) && (this.el != null))
                {
                    el(this, new EventArgs());
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                updateInProgress = false;
            }
        }

        /// <summary>
        /// Used to update the format of the Selected TextBox Value
        /// </summary>
        /// <param name="TextBoxControl"></param>
        private void UpdateFormat(TextBox TextBoxControl)
        {
            try
            {
                if (TextBoxControl != null)
                {
                    bool bUpdateText = false;
                    int iTextValue = 0;
                    string text = TextBoxControl.Text;
                    if (string.IsNullOrEmpty(text))
                    {
                        iTextValue = 0;
                        bUpdateText = true;
                        // Filling an empty box with "00" must report the change even when other
                        // logic would not; the flag makes ValidateAndSetTime raise the event, and
                        // the finally block resets it.
                        raiseEventOnFormatUpdate = true;
                    }
                    else if (text.Length < 2)
                    {
                        iTextValue = int.Parse(text);
                        bUpdateText = true;
                    }
                    if (bUpdateText)
                    {
                        text = string.Format("{0:00}", iTextValue);
                        // Text is only assigned when it differs, so no TextChanged or event fires
                        // when the value is already formatted.
                        if (TextBoxControl.Text != text)
                        {
                            TextBoxControl.Text = text;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                raiseEventOnFormatUpdate = false;
            }
        }

        /// <summary>
        /// Used to increment the current value in the input TextBox Control
        /// </summary>
        /// <param name="TextBoxControl"></param>
        /// <returns></returns>
        private int Increment(TextBox TextBoxControl)
        {
            int iDummyValue = 0;
            int maxValue = 0;
            int minValue = 0;

            if (TextBoxControl == this.textBoxHours)
            {
                maxValue = 23;
            }
            else
            {
                maxValue = 59;
            }

            try
            {
                // An empty box steps up to 1, as if it held 0.
                if (string.IsNullOrEmpty(TextBoxControl.Text))
                {
                    iDummyValue = 1;
                }
                else
                {
                    if (int.TryParse(TextBoxControl.Text, out iDummyValue))
                    {
                        iDummyValue++;
                        // Wraps at the top of the range: 23 goes to 0 for hours and 59 goes to 0
                        // for minutes and seconds.
                        if (iDummyValue > maxValue)
                        {
                            iDummyValue = minValue;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return iDummyValue;
        }

        /// <summary>
        /// Used to decrement the current value in the input TextBox Control
        /// </summary>
        /// <param name="TextBoxControl"></param>
        /// <returns></returns>
        private int Decrement(TextBox TextBoxControl)
        {
            int iDummyValue = 0;
            int maxValue = 0;
            int minValue = 0;
            if (TextBoxControl == this.textBoxHours)
            {
                maxValue = 23;
            }
            else
            {
                maxValue = 59;
            }
            try
            {
                if (string.IsNullOrEmpty(TextBoxControl.Text))
                {
                    // An empty box steps down to the maximum, as if it held 0 and wrapped.
                    iDummyValue = maxValue;
                }
                else
                {
                    if (int.TryParse(TextBoxControl.Text, out iDummyValue))
                    {
                        iDummyValue--;
                        // Wraps at the bottom of the range: 0 goes to 23 for hours or to 59 for
                        // minutes and seconds.
                        if (iDummyValue < minValue)
                        {
                            iDummyValue = maxValue;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return iDummyValue;
        }

        /// <summary>
        /// Used to get the selected textbox
        /// </summary>
        /// <returns></returns>
        private TextBox GetSelectedTextBox()
        {
            // Until a text box has had focus, the target follows DefaultFocus. If DefaultFocus
            // matches none of the cases, this returns null and IncrementValue and DecrementValue
            // would fail on it.
            if (this.selectedTextBox == null)
            {
                switch (this.defaultFocus)
                {
                    case TimePickerParts.Hours:
                        this.selectedTextBox = textBoxHours;
                        break;
                    case TimePickerParts.Seconds:
                        this.selectedTextBox = textBoxSeconds;
                        break;
                    case TimePickerParts.Minutes:
                        this.selectedTextBox = textBoxMinutes;
                        break;
                    default:
                        break;
                }
            }
            return this.selectedTextBox;
        }

        /// <summary>
        /// Use this method to format UI string
        /// </summary>
        /// <param name="ValueToFormat"></param>
        /// <returns></returns>
        private string GetFormattedString(int ValueToFormat)
        {
            return string.Format("{0:00}", ValueToFormat);
        }

        /// <summary>
        /// Increment the value of the selected TextBox Control
        /// </summary>
        private void IncrementValue()
        {
            int iIntValue = 0;
            TextBox textbox = this.GetSelectedTextBox();
            iIntValue = this.Increment(textbox);
            // Setting Text goes through OnTextChanged, so stepping a value updates selectedTime
            // and raises SelectedTimeChanged.
            textbox.Text = this.GetFormattedString(iIntValue);
            // Focus and select-all bring keyboard input back to the stepped box after a button
            // click, so a following digit replaces the whole value.
            textbox.Focus();
            textbox.SelectAll();
        }

        /// <summary>
        /// Decrement the value of the selected TextBox Control
        /// </summary>
        private void DecrementValue()
        {
            int iIntValue = 0;
            TextBox textbox = this.GetSelectedTextBox();
            iIntValue = this.Decrement(textbox);
            textbox.Text = this.GetFormattedString(iIntValue);
            textbox.Focus();
            textbox.SelectAll();
        }

        /// <summary>
        /// Used to manage the border color of the time picker control
        /// </summary>
        private void UpdateControlBorder()
        {
            try
            {
                // IsFocused is checked on the three boxes and the two buttons, so the focus border
                // stays on while the user moves between parts of the control.
                if (this.textBoxHours.IsFocused || this.textBoxMinutes.IsFocused || this.textBoxSeconds.IsFocused || this.btnIncrement.IsFocused || this.btnDecrement.IsFocused)
                {
                    if (this.focussedBorder == null)
                    {
                        // Each brush is looked up once and cached. If the resource is missing, the
                        // border is left unchanged and the lookup is tried again on the next call.
                        this.focussedBorder = Application.Current.Resources["FXIControlFocusBorderColor"] as SolidColorBrush;
                    }
                    if (this.focussedBorder != null)
                    {
                        this.timePickerBorder.BorderBrush = this.focussedBorder;
                    }
                }
                else
                {
                    if (this.normalBorder == null)
                    {
                        this.normalBorder = Application.Current.Resources["FXIControlBorderColor"] as SolidColorBrush;
                    }
                    if (this.normalBorder != null)
                    {
                        this.timePickerBorder.BorderBrush = this.normalBorder;
                    }
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Event defined to listen to the Selected Time Changed event
        /// </summary>
        public event EventHandler SelectedTimeChanged
        {
            add
            {
                this.el += value;
            }
            remove
            {
                this.el -= value;
            }
        }

        #endregion
    }
}

/*
 * Keeps a full date-and-time value beside the DatePicker's date-only SelectedDate. A day picked in
 * the calendar reaches OnSelectedDateChanged, which adds the time of day of the kept value and
 * stores the result through SetSelectedValue. Setting SelectedValue writes only the date part back
 * to SelectedDate, while the settingValue flag stops that write from being read again as a user
 * pick. SelectionChanged then reports the old and new full values. Typed text the calendar culture
 * rejects gets a second parse with the format given to UpdateDateFormat.
 */
namespace PrineLia.UI
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Date and time picker of the order start/end times: the calendar picks the day, the time of
    /// day of the current value is kept; a date typed in the application's date format is accepted.
    /// </summary>
    public class FXITenorDateTimePicker : DatePicker
    {
        /// <summary>
        /// Full value including the time of day; SelectedDate only ever holds the date part of it.
        /// </summary>
        private DateTime? selectedValue;
        private string dateFormat;
        /// <summary>
        /// True only while SetSelectedValue writes SelectedDate, so the change it causes is not
        /// handled as a new pick.
        /// </summary>
        private bool settingValue;

        public FXITenorDateTimePicker()
        {
            DateValidationError += OnDateValidationError;
        }

        public event SelectionChangedEventHandler SelectionChanged;

        public event RoutedEventHandler DropDownOpened;

        /// <summary>
        /// Days before this one cannot be picked.
        /// </summary>
        public DateTime SelectableDateStart
        {
            // DateTime.MinValue when no start day has been set.
            get { return DisplayDateStart ?? DateTime.MinValue; }
            // Only the day counts; any time part of the value is dropped.
            set { DisplayDateStart = value.Date; }
        }

        public DateTime? SelectedValue
        {
            get { return selectedValue; }
            set { SetSelectedValue(value); }
        }

        public void UpdateDateFormat(string DateFormat)
        {
            dateFormat = DateFormat;
        }

        public void ApplyTheme()
        {
            if (Application.Current == null)
            {
                return;
            }
            Style style = Application.Current.Resources["FXIDatePickerStyle"] as Style;
            if (style != null)
            {
                Style = style;
            }
        }

        protected override void OnCalendarOpened(RoutedEventArgs e)
        {
            base.OnCalendarOpened(e);
            RoutedEventHandler handler = DropDownOpened;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            if (settingValue)
            {
                return;
            }
            DateTime? newValue = null;
            if (SelectedDate.HasValue)
            {
                // Example: the value is 10-Jan 14:30 and 12-Jan is picked, so the new value is
                // 12-Jan 14:30; with no earlier value the time is midnight.
                TimeSpan timeOfDay = selectedValue.HasValue ? selectedValue.Value.TimeOfDay : TimeSpan.Zero;
                newValue = SelectedDate.Value.Date + timeOfDay;
            }
            SetSelectedValue(newValue);
        }

        private void SetSelectedValue(DateTime? Value)
        {
            // Equal values, including both null, return here and raise no event.
            if (selectedValue == Value)
            {
                return;
            }
            DateTime? oldValue = selectedValue;
            selectedValue = Value;
            // Writing SelectedDate calls OnSelectedDateChanged again, so the flag must be set
            // first; finally clears it even if the write throws.
            settingValue = true;
            try
            {
                SelectedDate = Value.HasValue ? Value.Value.Date : (DateTime?)null;
            }
            finally
            {
                settingValue = false;
            }
            SelectionChangedEventHandler handler = SelectionChanged;
            if (handler != null)
            {
                // Each list holds one DateTime, or stays empty for a null side.
                List<object> removed = new List<object>();
                List<object> added = new List<object>();
                if (oldValue.HasValue) removed.Add(oldValue.Value);
                if (Value.HasValue) added.Add(Value.Value);
                handler(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent, removed, added));
            }
        }

        /// <summary>
        /// Text the calendar culture cannot read is tried in the application's date format.
        /// </summary>
        private void OnDateValidationError(object sender, DatePickerDateValidationErrorEventArgs e)
        {
            DateTime date;
            // Only when a format has been given; on success the exception is suppressed and
            // SelectedDate is set, which passes through OnSelectedDateChanged and keeps the
            // current time of day.
            if (!string.IsNullOrEmpty(dateFormat) &&
                DateTime.TryParseExact(e.Text, dateFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
            {
                e.ThrowException = false;
                SelectedDate = date;
            }
        }
    }
}

namespace PrineLia.UI
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Editable list of tenors (SPOT, 1W, 1M, ...) in which the user may also type a value date in
    /// DateFormat. The selected tenor or date stays what was chosen while the box shows a longer
    /// text for it (ShowSelectedDateTenor, e.g. "1M 12-Jan-2025").
    /// </summary>
    public class FXITenorDatePicker : FXIComboBox
    {
        private string selectedDateTenor = string.Empty;
        private string shownText;

        public FXITenorDatePicker()
        {
            IsEditable = true;
            DateFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            SelectableDateStart = DateTime.Today;
        }

        public new event RoutedEventHandler DropDownOpened;

        public new event RoutedEventHandler DropDownClosed;

        /// <summary>
        /// Raised as the text in the box changes.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> ValueChanged;

        public string DateFormat { get; set; }

        /// <summary>
        /// Earliest value date the user may choose.
        /// </summary>
        public DateTime SelectableDateStart { get; set; }

        public void LoadTenors(List<string> Tenors)
        {
            Items.Clear();
            foreach (string tenor in Tenors)
            {
                Items.Add(tenor);
            }
        }

        public void SetSelectedDateTenor(string DateTenor)
        {
            selectedDateTenor = DateTenor ?? string.Empty;
            shownText = null;
            Text = selectedDateTenor;
        }

        /// <summary>
        /// The chosen tenor or date; what the user typed once the box no longer shows the text put
        /// there by ShowSelectedDateTenor.
        /// </summary>
        public string GetSelectedDateTenor()
        {
            string text = Text ?? string.Empty;
            if (shownText != null && text == shownText)
            {
                return selectedDateTenor;
            }
            return text.Trim();
        }

        public void ShowSelectedDateTenor(string DisplayText)
        {
            selectedDateTenor = GetSelectedDateTenor();
            shownText = DisplayText;
            Text = DisplayText;
        }

        public void ApplyTheme()
        {
            if (Application.Current == null)
            {
                return;
            }
            Style style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            if (style != null)
            {
                Style = style;
            }
        }

        public override void OnApplyTemplate()
        {
            if (EditableTextBox != null)
            {
                EditableTextBox.TextChanged -= OnEditableTextChanged;
            }
            base.OnApplyTemplate();
            if (EditableTextBox != null)
            {
                EditableTextBox.TextChanged += OnEditableTextChanged;
            }
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
            RoutedEventHandler handler = DropDownOpened;
            if (handler != null)
            {
                handler(this, new RoutedEventArgs());
            }
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            RoutedEventHandler handler = DropDownClosed;
            if (handler != null)
            {
                handler(this, new RoutedEventArgs());
            }
        }

        private void OnEditableTextChanged(object sender, TextChangedEventArgs e)
        {
            EventHandler<TextChangedEventArgs> handler = ValueChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}

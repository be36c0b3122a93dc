// Stand-in for the outside UI control library: combo box, numeric up-down and auto-complete box,
// built on WPF's ComboBox, TextBox, Popup and ListBox.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>ComboBox with a style for its editable text box and a text-changed hook.</summary>
    public class RadComboBox : ComboBox
    {
        public static readonly DependencyProperty TextBoxStyleProperty = DependencyProperty.Register(
            "TextBoxStyle", typeof(Style), typeof(RadComboBox), new PropertyMetadata(null, (d, e) => ((RadComboBox)d).ApplyTextBoxStyle()));

        public Style TextBoxStyle
        {
            get { return (Style)GetValue(TextBoxStyleProperty); }
            set { SetValue(TextBoxStyleProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ApplyTextBoxStyle();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == TextProperty) OnTextChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>Called whenever Text changes.</summary>
        protected virtual void OnTextChanged(string oldValue, string newValue) { }

        protected override DependencyObject GetContainerForItemOverride() { return new RadComboBoxItem(); }

        private void ApplyTextBoxStyle()
        {
            var textBox = GetTemplateChild("PART_EditableTextBox") as TextBox;
            if (textBox != null && TextBoxStyle != null) textBox.Style = TextBoxStyle;
        }
    }

    /// <summary>
    /// Number entry over a TextBox: Value (double?, bindable) is parsed from the text when the box
    /// loses focus or Enter is pressed, Up/Down step it by SmallChange, and it is kept within
    /// Minimum..Maximum and shown with NumberDecimalDigits decimals.
    /// </summary>
    public class RadNumericUpDown : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(RadNumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(RadNumericUpDown), new PropertyMetadata(double.MinValue, OnRangeChanged));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(RadNumericUpDown), new PropertyMetadata(double.MaxValue, OnRangeChanged));
        public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register(
            "SmallChange", typeof(double), typeof(RadNumericUpDown), new PropertyMetadata(1.0));
        public static readonly DependencyProperty NumberDecimalDigitsProperty = DependencyProperty.Register(
            "NumberDecimalDigits", typeof(int), typeof(RadNumericUpDown), new PropertyMetadata(2, OnFormatChanged));
        public static readonly DependencyProperty NumberDecimalSeparatorProperty = DependencyProperty.Register(
            "NumberDecimalSeparator", typeof(string), typeof(RadNumericUpDown), new PropertyMetadata(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, OnFormatChanged));
        public static readonly DependencyProperty IsIntegerProperty = DependencyProperty.Register(
            "IsInteger", typeof(bool), typeof(RadNumericUpDown), new PropertyMetadata(false, OnFormatChanged));

        private TextBox textBox;

        static RadNumericUpDown()
        {
            var box = new FrameworkElementFactory(typeof(TextBox), "PART_TextBox");
            box.SetValue(TextBox.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
            TemplateProperty.OverrideMetadata(typeof(RadNumericUpDown), new FrameworkPropertyMetadata(new ControlTemplate(typeof(RadNumericUpDown)) { VisualTree = box }));
            FocusableProperty.OverrideMetadata(typeof(RadNumericUpDown), new FrameworkPropertyMetadata(false));
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double SmallChange
        {
            get { return (double)GetValue(SmallChangeProperty); }
            set { SetValue(SmallChangeProperty, value); }
        }

        public int NumberDecimalDigits
        {
            get { return (int)GetValue(NumberDecimalDigitsProperty); }
            set { SetValue(NumberDecimalDigitsProperty, value); }
        }

        public string NumberDecimalSeparator
        {
            get { return (string)GetValue(NumberDecimalSeparatorProperty); }
            set { SetValue(NumberDecimalSeparatorProperty, value); }
        }

        public bool IsInteger
        {
            get { return (bool)GetValue(IsIntegerProperty); }
            set { SetValue(IsIntegerProperty, value); }
        }

        /// <summary>The text now in the box, as typed (not yet parsed into Value).</summary>
        public string ContentText { get { return textBox != null ? textBox.Text : FormatValue(Value); } }

        public event EventHandler<RadRangeBaseValueChangedEventArgs> ValueChanged;

        public override void OnApplyTemplate()
        {
            if (textBox != null)
            {
                textBox.LostKeyboardFocus -= OnTextBoxLostFocus;
                textBox.PreviewKeyDown -= OnTextBoxKeyDown;
            }
            base.OnApplyTemplate();
            textBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (textBox != null)
            {
                textBox.LostKeyboardFocus += OnTextBoxLostFocus;
                textBox.PreviewKeyDown += OnTextBoxKeyDown;
                textBox.Text = FormatValue(Value);
            }
        }

        private void OnTextBoxLostFocus(object sender, KeyboardFocusChangedEventArgs e) { CommitText(); }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter) CommitText();
            else if (e.Key == Key.Up) Step(SmallChange);
            else if (e.Key == Key.Down) Step(-SmallChange);
            else return;
            e.Handled = e.Key != Key.Enter;
        }

        private void Step(double change)
        {
            CommitText();
            Value = (Value ?? 0) + change;
        }

        private void CommitText()
        {
            if (textBox == null) return;
            string text = textBox.Text.Trim();
            double parsed;
            if (text.Length == 0) Value = null;
            else if (double.TryParse(text, NumberStyles.Number, FormatInfo(), out parsed)) Value = parsed;
            textBox.Text = FormatValue(Value);
        }

        private NumberFormatInfo FormatInfo()
        {
            var info = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
            if (!string.IsNullOrEmpty(NumberDecimalSeparator)) info.NumberDecimalSeparator = NumberDecimalSeparator;
            info.NumberDecimalDigits = IsInteger ? 0 : Math.Max(0, NumberDecimalDigits);
            return info;
        }

        private string FormatValue(double? value)
        {
            return value.HasValue ? value.Value.ToString("N", FormatInfo()) : string.Empty;
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var control = (RadNumericUpDown)d;
            var value = (double?)baseValue;
            if (!value.HasValue) return null;
            double result = Math.Max(control.Minimum, Math.Min(control.Maximum, value.Value));
            return control.IsInteger ? Math.Round(result) : result;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (RadNumericUpDown)d;
            if (control.textBox != null) control.textBox.Text = control.FormatValue((double?)e.NewValue);
            control.ValueChanged?.Invoke(control, new RadRangeBaseValueChangedEventArgs(null, control));
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { d.CoerceValue(ValueProperty); }

        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (RadNumericUpDown)d;
            if (control.textBox != null) control.textBox.Text = control.FormatValue(control.Value);
        }
    }

    /// <summary>Holds the input box of a RadAutoCompleteBox (template part PART_Boxes).</summary>
    public class AutoCompleteBoxesItemsControl : ItemsControl { }

    /// <summary>Decides which of the filtered items an auto-complete box highlights for the typed text.</summary>
    public class HighlightBehavior
    {
        /// <summary>Index of the first item, not among escapedItems, whose text matches searchText as textSearchMode says; -1 if none.</summary>
        public virtual int FindHighlightedIndex(string searchText, IList filteredItems, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode)
        {
            if (string.IsNullOrEmpty(searchText) || filteredItems == null) return -1;
            var escaped = escapedItems != null ? new HashSet<object>(escapedItems) : new HashSet<object>();
            for (int i = 0; i < filteredItems.Count; i++)
            {
                object item = filteredItems[i];
                if (item != null && !escaped.Contains(item) && Matches(ItemText(item, textSearchPath), searchText, textSearchMode)) return i;
            }
            return -1;
        }

        internal static bool Matches(string text, string searchText, TextSearchMode mode)
        {
            switch (mode)
            {
                case TextSearchMode.Contains: return text.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
                case TextSearchMode.ContainsCaseSensitive: return text.IndexOf(searchText, StringComparison.CurrentCulture) >= 0;
                case TextSearchMode.StartsWithCaseSensitive: return text.StartsWith(searchText, StringComparison.CurrentCulture);
                default: return text.StartsWith(searchText, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        /// <summary>The item's text: the property chain named by path, or ToString when there is none.</summary>
        internal static string ItemText(object item, string path)
        {
            object value = item;
            if (!string.IsNullOrEmpty(path))
            {
                foreach (string name in path.Split('.'))
                {
                    if (value == null) break;
                    var property = value.GetType().GetProperty(name);
                    value = property != null ? property.GetValue(value, null) : null;
                }
            }
            return value != null ? value.ToString() : string.Empty;
        }
    }

    /// <summary>
    /// Text box with a drop-down of the ItemsSource entries matching the typed SearchText. Up/Down
    /// move the highlight, Enter or a click picks the item into SelectedItem.
    /// </summary>
    public class RadAutoCompleteBox : Control
    {
        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(
            "SearchText", typeof(string), typeof(RadAutoCompleteBox),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSearchTextChanged, (d, v) => v ?? string.Empty));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(RadAutoCompleteBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(RadAutoCompleteBox));

        private readonly Popup popup = new Popup { StaysOpen = false, Placement = PlacementMode.Bottom };
        private readonly ListBox list = new ListBox { MaxHeight = 200 };
        private TextBox input;
        private bool updating;

        static RadAutoCompleteBox()
        {
            var boxes = new FrameworkElementFactory(typeof(AutoCompleteBoxesItemsControl), "PART_Boxes");
            TemplateProperty.OverrideMetadata(typeof(RadAutoCompleteBox), new FrameworkPropertyMetadata(new ControlTemplate(typeof(RadAutoCompleteBox)) { VisualTree = boxes }));
        }

        public RadAutoCompleteBox()
        {
            popup.PlacementTarget = this;
            popup.Child = list;
            list.PreviewMouseLeftButtonUp += (s, e) => Commit(list.SelectedItem);
        }

        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private readonly HighlightBehavior highlightBehavior = new HighlightBehavior();

        public bool IsDropDownOpen { get { return popup.IsOpen; } }

        public event EventHandler SearchTextChanged;

        public event SelectionChangedEventHandler SelectionChanged;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var boxes = GetTemplateChild("PART_Boxes") as AutoCompleteBoxesItemsControl;
            if (boxes == null) return;
            if (boxes.Items.Count == 0) boxes.Items.Add(new RadWatermarkTextBox());
            if (input != null)
            {
                input.TextChanged -= OnInputTextChanged;
                input.PreviewKeyDown -= OnInputKeyDown;
            }
            input = boxes.Items[0] as TextBox;
            if (input != null)
            {
                input.Text = SearchText;
                input.TextChanged += OnInputTextChanged;
                input.PreviewKeyDown += OnInputKeyDown;
            }
        }

        /// <summary>Fills the drop-down with the items matching text and opens it when any match.</summary>
        public void Populate(string text)
        {
            var matches = new List<object>();
            if (ItemsSource != null && !string.IsNullOrEmpty(text))
            {
                foreach (object item in ItemsSource)
                {
                    if (item != null && HighlightBehavior.Matches(HighlightBehavior.ItemText(item, null), text, TextSearchMode.StartsWith)) matches.Add(item);
                }
            }
            updating = true;
            list.ItemsSource = matches;
            list.SelectedIndex = highlightBehavior.FindHighlightedIndex(text, matches, Enumerable.Empty<object>(), null, TextSearchMode.StartsWith);
            updating = false;
            popup.MinWidth = ActualWidth;
            popup.IsOpen = matches.Count > 0;
        }

        private void OnInputTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!updating) SearchText = input.Text;
        }

        private void OnInputKeyDown(object sender, KeyEventArgs e)
        {
            if (!popup.IsOpen) return;
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                int index = list.SelectedIndex + (e.Key == Key.Down ? 1 : -1);
                if (index >= 0 && index < list.Items.Count) list.SelectedIndex = index;
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                if (list.SelectedItem != null) Commit(list.SelectedItem);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                popup.IsOpen = false;
                e.Handled = true;
            }
        }

        private void Commit(object item)
        {
            popup.IsOpen = false;
            if (item == null) return;
            SelectedItem = item;
            SearchText = HighlightBehavior.ItemText(item, null);
        }

        private static void OnSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (RadAutoCompleteBox)d;
            if (box.input != null && box.input.Text != (string)e.NewValue)
            {
                box.updating = true;
                box.input.Text = (string)e.NewValue;
                box.input.CaretIndex = box.input.Text.Length;
                box.updating = false;
            }
            box.SearchTextChanged?.Invoke(box, EventArgs.Empty);
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (RadAutoCompleteBox)d;
            var removed = e.OldValue != null ? new object[] { e.OldValue } : new object[0];
            var added = e.NewValue != null ? new object[] { e.NewValue } : new object[0];
            box.SelectionChanged?.Invoke(box, new SelectionChangedEventArgs(Selector.SelectionChangedEvent, removed, added));
        }
    }
}

// Stand-in for the outside UI control library: routed-event types, the basic controls, MVVM
// helpers, the animation switch and the visual-tree helpers the UI parts call. Each control is the
// nearest WPF control; only the members the project uses are added.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Telerik.Windows
{
    /// <summary>Routed event data of the library's controls.</summary>
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs() { }
        public RadRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }
        public RadRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            var handler = genericHandler as RadRoutedEventHandler;
            if (handler != null) handler(genericTarget, this); else base.InvokeEventHandler(genericHandler, genericTarget);
        }
    }

    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);
}

namespace Telerik.Windows.Input
{
    public static class KeyboardModifiers
    {
        /// <summary>The modifier keys now held down.</summary>
        public static ModifierKeys Modifiers { get { return Keyboard.Modifiers; } }
    }
}

namespace Telerik.Windows.DragDrop
{
    /// <summary>Drag feedback data; UseDefaultCursors decides whether WPF shows its drag cursors.</summary>
    public class GiveFeedbackEventArgs : RoutedEventArgs
    {
        public GiveFeedbackEventArgs(System.Windows.GiveFeedbackEventArgs inner) : base(inner.RoutedEvent, inner.Source)
        {
            UseDefaultCursors = inner.UseDefaultCursors;
        }

        public bool UseDefaultCursors { get; set; }
    }

    public delegate void GiveFeedbackEventHandler(object sender, GiveFeedbackEventArgs e);

    public static class DragDropManager
    {
        /// <summary>Hooks the WPF GiveFeedback event of the element and hands the handler's choices back to it.</summary>
        public static void AddGiveFeedbackHandler(DependencyObject element, GiveFeedbackEventHandler handler, bool handledEventsToo)
        {
            var target = element as UIElement;
            if (target == null) throw new ArgumentException("element must be a UIElement", "element");
            target.AddHandler(System.Windows.DragDrop.GiveFeedbackEvent, new System.Windows.GiveFeedbackEventHandler((sender, e) =>
            {
                var args = new GiveFeedbackEventArgs(e);
                handler(sender, args);
                e.UseDefaultCursors = args.UseDefaultCursors;
                if (args.Handled) e.Handled = true;
            }), handledEventsToo);
        }
    }
}

namespace Telerik.Windows.Controls
{
    using Telerik.Windows;

    /// <summary>Button whose corners the template rounds by CornerRadius.</summary>
    public class RadButton : Button
    {
        /// <summary>
        /// No style in this stub reads CornerRadius, so the inherited WPF Button look draws the
        /// same square corners whatever the value, unlike the library's RadButton, whose own
        /// template rounds them by it.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            "CornerRadius", typeof(CornerRadius), typeof(RadButton), new FrameworkPropertyMetadata(new CornerRadius()));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
    }

    public class RadToggleButton : ToggleButton { }

    public class RadRadioButton : RadioButton { }

    public class RadListBox : ListBox { }

    public class RadListBoxItem : ListBoxItem { }

    public class RadProgressBar : ProgressBar { }

    public class RadSlider : Slider { }

    public class RadComboBoxItem : ComboBoxItem { }

    public class Tile : ListBoxItem { }

    public class RadTileList : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride() { return new Tile(); }
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is Tile; }
    }

    /// <summary>Expander whose Expanded/Collapsed handlers take RadRoutedEventArgs.</summary>
    public class RadExpander : Expander
    {
        /// <summary>
        /// These are plain CLR events raised directly to handlers added on this control and not
        /// routed through the element tree, whereas the library's RadExpander declares Expanded and
        /// Collapsed as routed events.
        /// </summary>
        public new event RadRoutedEventHandler Expanded;
        public new event RadRoutedEventHandler Collapsed;

        protected override void OnExpanded()
        {
            base.OnExpanded();
            Expanded?.Invoke(this, new RadRoutedEventArgs(Expander.ExpandedEvent, this));
        }

        protected override void OnCollapsed()
        {
            base.OnCollapsed();
            Collapsed?.Invoke(this, new RadRoutedEventArgs(Expander.CollapsedEvent, this));
        }
    }

    /// <summary>TextBox that shows WatermarkContent while it is empty and unfocused.</summary>
    public class RadWatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkContentProperty = DependencyProperty.Register(
            "WatermarkContent", typeof(object), typeof(RadWatermarkTextBox), new PropertyMetadata(null, (d, e) => ((RadWatermarkTextBox)d).InvalidateVisual()));

        public object WatermarkContent
        {
            get { return GetValue(WatermarkContentProperty); }
            set { SetValue(WatermarkContentProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e) { base.OnTextChanged(e); InvalidateVisual(); }
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e) { base.OnGotKeyboardFocus(e); InvalidateVisual(); }
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e) { base.OnLostKeyboardFocus(e); InvalidateVisual(); }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (WatermarkContent == null || !string.IsNullOrEmpty(Text) || IsKeyboardFocused) return;
            var text = new FormattedText(WatermarkContent.ToString(), System.Globalization.CultureInfo.CurrentUICulture, FlowDirection,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Brushes.Gray);
            drawingContext.DrawText(text, new Point(Padding.Left + BorderThickness.Left + 2, Padding.Top + BorderThickness.Top + 1));
        }
    }

    /// <summary>Button that opens a drop-down: a click toggles IsOpen, opening raises DropDownOpening then DropDownOpened.</summary>
    public class RadDropDownButton : Button
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(RadDropDownButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>Content the template shows in its drop-down while IsOpen.</summary>
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register(
            "DropDownContent", typeof(object), typeof(RadDropDownButton), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// This stub opens no popup of its own, so DropDownContent appears only where a template
        /// places it, unlike the library's control, which shows it in its drop-down while IsOpen is
        /// true.
        /// </summary>
        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        public event RoutedEventHandler DropDownOpening;
        public event RoutedEventHandler DropDownOpened;

        protected override void OnClick()
        {
            base.OnClick();
            IsOpen = !IsOpen;
        }

        /// <summary>
        /// Both events fire one after the other only after IsOpen has already turned true, so no
        /// handler can hold back the opening. Their arguments carry the Click event and are not
        /// routed, while the library raises its own routed events for the drop-down opening.
        /// </summary>
        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (RadDropDownButton)d;
            var args = new RoutedEventArgs(ButtonBase.ClickEvent, button);
            if ((bool)e.NewValue)
            {
                button.DropDownOpening?.Invoke(button, args);
                button.DropDownOpened?.Invoke(button, args);
            }
        }
    }

    public class RadRangeBaseValueChangedEventArgs : RoutedEventArgs
    {
        public RadRangeBaseValueChangedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
    }

    /// <summary>Base of view models: raises PropertyChanged.</summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }

    /// <summary>ICommand over an execute action and a can-execute predicate.</summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public DelegateCommand(Action<object> execute) : this(execute, null) { }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null) throw new ArgumentNullException("execute");
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) { return canExecute == null || canExecute(parameter); }

        public void Execute(object parameter) { execute(parameter); }

        public void InvalidateCanExecute() { CanExecuteChanged?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>Global switch and speed of the controls' own animations (window fade-in, transitions).</summary>
    public static class AnimationManager
    {
        public static readonly DependencyProperty IsAnimationEnabledProperty = DependencyProperty.RegisterAttached(
            "IsAnimationEnabled", typeof(bool), typeof(AnimationManager), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

        private static double animationSpeedRatio = 1.0;

        /// <summary>Multiplies the length of every animation.</summary>
        public static double AnimationSpeedRatio
        {
            get { return animationSpeedRatio; }
            set { animationSpeedRatio = value; }
        }

        public static bool GetIsAnimationEnabled(DependencyObject element) { return (bool)element.GetValue(IsAnimationEnabledProperty); }

        public static void SetIsAnimationEnabled(DependencyObject element, bool value) { element.SetValue(IsAnimationEnabledProperty, value); }

        /// <summary>Animates property from 'from' to 'to' over duration scaled by the speed ratio, or sets it at once when animation is off.</summary>
        internal static void Animate(UIElement element, DependencyProperty property, double from, double to, TimeSpan duration, EventHandler completed)
        {
            if (!GetIsAnimationEnabled(element) || duration <= TimeSpan.Zero)
            {
                element.BeginAnimation(property, null);
                element.SetValue(property, to);
                completed?.Invoke(element, EventArgs.Empty);
                return;
            }
            var animation = new DoubleAnimation(from, to, new Duration(TimeSpan.FromTicks((long)(duration.Ticks * AnimationSpeedRatio))));
            if (completed != null) animation.Completed += completed;
            element.BeginAnimation(property, animation);
        }
    }

    public enum TextSearchMode
    {
        StartsWith,
        Contains,
        StartsWithCaseSensitive,
        ContainsCaseSensitive
    }

    /// <summary>Visual-tree look-ups: ancestors and descendants of a given type (the element itself excluded).</summary>
    public static class ParentOfTypeExtensions
    {
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            for (DependencyObject parent = GetParent(element); parent != null; parent = GetParent(parent))
            {
                var match = parent as T;
                if (match != null) return match;
            }
            return null;
        }

        internal static DependencyObject GetParent(DependencyObject element)
        {
            if (element == null) return null;
            DependencyObject parent = (element is Visual || element is System.Windows.Media.Media3D.Visual3D) ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }

    public static class ChildrenOfTypeExtensions
    {
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            var result = new List<T>();
            Collect(element, result);
            return result;
        }

        public static T FindChildByType<T>(this UIElement element) where T : UIElement
        {
            foreach (T child in ChildrenOfType<T>(element)) return child;
            return null;
        }

        private static void Collect<T>(DependencyObject element, List<T> result) where T : DependencyObject
        {
            if (!(element is Visual)) return;
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                var match = child as T;
                if (match != null) result.Add(match);
                Collect(child, result);
            }
        }
    }
}

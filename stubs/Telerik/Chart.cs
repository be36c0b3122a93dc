// Stand-in for the outside UI control library: a cartesian chart (linear, categorical and date-time
// axes, line, point and candlestick series, a grid-line annotation, zoom and pan with the axis
// pan/zoom bar, a track ball) drawn with WPF drawing primitives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Charting;
using Telerik.Windows;
using Telerik.Windows.Controls.ChartView;

namespace Telerik.Charting
{
    /// <summary>Rectangle in chart pixels.</summary>
    public struct RadRect
    {
        public RadRect(double x, double y, double width, double height) : this()
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }
    }

    public enum DateTimeComponent
    {
        Year,
        Quarter,
        Month,
        Week,
        Hour,
        Minute,
        Second,
        Millisecond,
        Date,
        TimeOfDay,
        Day,
        DayOfWeek,
        DayOfYear,
        Ticks
    }
}

namespace Telerik.Windows.Controls.ChartView
{
    public enum ChartAnnotationLabelLocation
    {
        Left,
        Top,
        Right,
        Bottom,
        Inside
    }

    /// <summary>How an annotation shows its label.</summary>
    public class ChartAnnotationLabelDefinition
    {
        public ChartAnnotationLabelLocation Location { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public double HorizontalOffset { get; set; }
        public Style DefaultVisualStyle { get; set; }
    }

    /// <summary>Reads one value of a data item: a property (dotted path) named in markup.</summary>
    [TypeConverter(typeof(DataPointBindingConverter))]
    public abstract class DataPointBinding
    {
        public abstract object GetValue(object item);
    }

    public class PropertyNameDataPointBinding : DataPointBinding
    {
        public PropertyNameDataPointBinding() { }

        public PropertyNameDataPointBinding(string propertyName) { PropertyName = propertyName; }

        public string PropertyName { get; set; }

        public override object GetValue(object item) { return Telerik.Windows.Data.FilterDescriptor.ReadMember(item, PropertyName); }
    }

    public class DataPointBindingConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType); }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var name = value as string;
            return name != null ? new PropertyNameDataPointBinding(name) : base.ConvertFrom(context, culture, value);
        }
    }

    public enum GridLineVisibility
    {
        None,
        X,
        Y,
        XY
    }

    /// <summary>Grid lines behind the plot; line styles give Stroke, StrokeThickness and StrokeDashArray.</summary>
    public class CartesianChartGrid : FrameworkElement
    {
        public CartesianChartGrid() { MajorLinesVisibility = GridLineVisibility.XY; }

        public GridLineVisibility MajorLinesVisibility { get; set; }
        public Style MajorXLineStyle { get; set; }
        public Style MajorYLineStyle { get; set; }

        internal static Pen PenFrom(Style style, Brush fallback)
        {
            var pen = new Pen(fallback, 1);
            for (var s = style; s != null; s = s.BasedOn)
            {
                foreach (var setter in s.Setters.OfType<Setter>())
                {
                    if (setter.Property == Shape.StrokeProperty && pen.Brush == fallback) pen.Brush = setter.Value as Brush;
                    else if (setter.Property == Shape.StrokeThicknessProperty) pen.Thickness = Convert.ToDouble(setter.Value, CultureInfo.InvariantCulture);
                    else if (setter.Property == Shape.StrokeDashArrayProperty) pen.DashStyle = new DashStyle(setter.Value as DoubleCollection, 0);
                }
            }
            return pen;
        }

        internal static Brush BrushFrom(Style style, Brush fallback)
        {
            for (var s = style; s != null; s = s.BasedOn)
            {
                var setter = s.Setters.OfType<Setter>().FirstOrDefault(x => x.Property.Name == "Fill" || x.Property.Name == "Background");
                if (setter != null && setter.Value is Brush) return (Brush)setter.Value;
            }
            return fallback;
        }
    }

    /// <summary>An axis: colour of its line and labels, label format, and (horizontal, zoomed) its pan/zoom bar.</summary>
    public abstract class CartesianAxis : Control
    {
        private readonly PanZoomBar panZoomBar = new PanZoomBar { Visibility = Visibility.Collapsed };

        protected CartesianAxis()
        {
            ElementBrush = Brushes.Gray;
            AddVisualChild(panZoomBar);
        }

        public Brush ElementBrush { get; set; }
        /// <summary>
        /// The stub stores LabelTemplate but never applies it: axis labels are always plain text
        /// from Label or DateLabel. Telerik's axes render each label with this template when one is
        /// set.
        /// </summary>
        public DataTemplate LabelTemplate { get; set; }
        public string LabelFormat { get; set; }

        internal PanZoomBar PanZoomBar { get { return panZoomBar; } }

        protected override int VisualChildrenCount { get { return 1; } }
        protected override Visual GetVisualChild(int index) { return panZoomBar; }

        protected override Size MeasureOverride(Size constraint)
        {
            panZoomBar.Measure(constraint);
            return panZoomBar.Visibility == Visibility.Visible ? panZoomBar.DesiredSize : new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            panZoomBar.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        internal string Label(object value)
        {
            if (value == null) return string.Empty;
            if (value is double) return ((double)value).ToString(string.IsNullOrEmpty(LabelFormat) ? "0.#####" : LabelFormat, CultureInfo.CurrentCulture);
            var formattable = value as IFormattable;
            return formattable != null && !string.IsNullOrEmpty(LabelFormat) ? formattable.ToString(LabelFormat, CultureInfo.CurrentCulture) : value.ToString();
        }
    }

    /// <summary>Numeric axis; Minimum/Maximum (NaN: from the data) can be bound.</summary>
    public class LinearAxis : CartesianAxis
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(LinearAxis), new FrameworkPropertyMetadata(double.NaN, Redraw));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(LinearAxis), new FrameworkPropertyMetadata(double.NaN, Redraw));

        public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }

        internal static void Redraw(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = LogicalTreeHelper.GetParent(d) as RadCartesianChart;
            if (chart != null) chart.InvalidatePlot();
        }
    }

    /// <summary>Axis of categories placed at equal steps in the order they come.</summary>
    public class CategoricalAxis : CartesianAxis { }

    /// <summary>Categorical axis of dates, labelled by DateTimeComponent.</summary>
    public class DateTimeCategoricalAxis : CategoricalAxis
    {
        /// <summary>
        /// In this stub DateTimeComponent only picks the label format in DateLabel. Each distinct
        /// DateTime stays its own category, in the order it first appears in the series (see the
        /// category loop in OnRender). Telerik's DateTimeCategoricalAxis instead groups data points
        /// that share this component of the date into one category.
        /// </summary>
        public DateTimeComponent DateTimeComponent { get; set; }

        internal string DateLabel(DateTime value)
        {
            if (!string.IsNullOrEmpty(LabelFormat)) return value.ToString(LabelFormat, CultureInfo.CurrentCulture);
            switch (DateTimeComponent)
            {
                case DateTimeComponent.Minute: case DateTimeComponent.Hour: return value.ToString("HH:mm", CultureInfo.CurrentCulture);
                case DateTimeComponent.Month: return value.ToString("MMM yy", CultureInfo.CurrentCulture);
                case DateTimeComponent.Year: return value.ToString("yyyy", CultureInfo.CurrentCulture);
                default: return value.ToString("dd MMM", CultureInfo.CurrentCulture);
            }
        }
    }

    /// <summary>Data series: items of ItemsSource, placed by CategoryBinding and ValueBinding.</summary>
    public abstract class CartesianSeries : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(CartesianSeries), new PropertyMetadata(null, OnItemsSourceChanged));

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataPointBinding CategoryBinding { get; set; }
        public DataPointBinding ValueBinding { get; set; }
        public Style DefaultVisualStyle { get; set; }
        public DataTemplate TrackBallTemplate { get; set; }
        /// <summary>
        /// Both track ball templates are stored but never used: DrawTrackBall writes plain text
        /// lines instead. In Telerik they shape the track ball marker and its info box, shown
        /// through ChartTrackBallBehavior.
        /// </summary>
        public DataTemplate TrackBallInfoTemplate { get; set; }

        internal IEnumerable<object> Items { get { return ItemsSource != null ? ItemsSource.Cast<object>() : Enumerable.Empty<object>(); } }

        internal object Category(object item) { return CategoryBinding != null ? CategoryBinding.GetValue(item) : null; }

        internal static double? Number(object value)
        {
            if (value == null) return null;
            if (value is DateTime) return ((DateTime)value).ToOADate();
            try { return Convert.ToDouble(value, CultureInfo.InvariantCulture); } catch (FormatException) { return null; } catch (InvalidCastException) { return null; }
        }

        internal virtual IEnumerable<double> Values(object item) { var v = Number(ValueBinding != null ? ValueBinding.GetValue(item) : null); if (v.HasValue) yield return v.Value; }

        internal abstract void Draw(DrawingContext dc, Func<object, double?> x, Func<double, double> y, double step);

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (CartesianSeries)d;
            var chart = LogicalTreeHelper.GetParent(series) as RadCartesianChart;
            if (e.OldValue is INotifyCollectionChanged) ((INotifyCollectionChanged)e.OldValue).CollectionChanged -= series.OnItemsChanged;
            if (e.NewValue is INotifyCollectionChanged) ((INotifyCollectionChanged)e.NewValue).CollectionChanged += series.OnItemsChanged;
            if (chart != null) chart.InvalidatePlot();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var chart = LogicalTreeHelper.GetParent(this) as RadCartesianChart;
            if (chart != null) chart.InvalidatePlot();
        }
    }

    public class LineSeries : CartesianSeries
    {
        public LineSeries() { Stroke = Brushes.SteelBlue; }

        public Brush Stroke { get; set; }

        internal override void Draw(DrawingContext dc, Func<object, double?> x, Func<double, double> y, double step)
        {
            var line = new StreamGeometry();
            using (var g = line.Open())
            {
                bool started = false;
                foreach (object item in Items)
                {
                    double? px = x(item);
                    double? value = Values(item).Cast<double?>().FirstOrDefault();
                    if (!px.HasValue || !value.HasValue) { started = false; continue; }
                    var p = new Point(px.Value, y(value.Value));
                    if (started) g.LineTo(p, true, false); else g.BeginFigure(p, false, false);
                    started = true;
                }
            }
            // The pen width is fixed at 1.5 because this stub has no StrokeThickness property.
            // Telerik's LineSeries exposes StrokeThickness for the line width.
            dc.DrawGeometry(null, new Pen(Stroke, 1.5), line);
        }
    }

    /// <summary>Points drawn as small circles filled as DefaultVisualStyle says.</summary>
    public class PointSeries : CartesianSeries
    {
        internal override void Draw(DrawingContext dc, Func<object, double?> x, Func<double, double> y, double step)
        {
            Brush fill = CartesianChartGrid.BrushFrom(DefaultVisualStyle, Brushes.DarkOrange);
            foreach (object item in Items)
            {
                double? px = x(item);
                foreach (double value in Values(item)) if (px.HasValue) dc.DrawEllipse(fill, null, new Point(px.Value, y(value)), 3, 3);
            }
        }
    }

    public class ScatterPointSeries : PointSeries { }

    /// <summary>Open/high/low/close bars: green body when the close is above the open, red otherwise (or DefaultVisualStyle's fill).</summary>
    public class CandlestickSeries : CartesianSeries
    {
        public DataPointBinding OpenBinding { get; set; }
        public DataPointBinding HighBinding { get; set; }
        public DataPointBinding LowBinding { get; set; }
        public DataPointBinding CloseBinding { get; set; }

        private double? Read(DataPointBinding binding, object item) { return binding != null ? Number(binding.GetValue(item)) : null; }

        internal override IEnumerable<double> Values(object item)
        {
            foreach (var binding in new[] { OpenBinding, HighBinding, LowBinding, CloseBinding })
            {
                double? v = Read(binding, item);
                if (v.HasValue) yield return v.Value;
            }
        }

        internal override void Draw(DrawingContext dc, Func<object, double?> x, Func<double, double> y, double step)
        {
            Brush styled = CartesianChartGrid.BrushFrom(DefaultVisualStyle, null);
            double half = Math.Max(1, step * 0.35);
            foreach (object item in Items)
            {
                double? px = x(item), open = Read(OpenBinding, item), high = Read(HighBinding, item), low = Read(LowBinding, item), close = Read(CloseBinding, item);
                if (!px.HasValue || !open.HasValue || !high.HasValue || !low.HasValue || !close.HasValue) continue;
                Brush brush = styled ?? (close.Value >= open.Value ? Brushes.ForestGreen : Brushes.Firebrick);
                dc.DrawLine(new Pen(brush, 1), new Point(px.Value, y(high.Value)), new Point(px.Value, y(low.Value)));
                double top = y(Math.Max(open.Value, close.Value)), bottom = y(Math.Min(open.Value, close.Value));
                dc.DrawRectangle(brush, null, new Rect(px.Value - half, top, 2 * half, Math.Max(1, bottom - top)));
            }
        }
    }

    /// <summary>Line across the plot at Value of Axis (the vertical axis if none), with Label beside it.</summary>
    public class CartesianGridLineAnnotation : FrameworkElement
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(CartesianGridLineAnnotation), new PropertyMetadata(null, LinearAxis.Redraw));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(object), typeof(CartesianGridLineAnnotation), new PropertyMetadata(null, LinearAxis.Redraw));
        public static readonly DependencyProperty AxisProperty = DependencyProperty.Register("Axis", typeof(CartesianAxis), typeof(CartesianGridLineAnnotation), new PropertyMetadata(null, LinearAxis.Redraw));

        public CartesianGridLineAnnotation() { Stroke = Brushes.Gray; }

        public object Value { get { return GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public object Label { get { return GetValue(LabelProperty); } set { SetValue(LabelProperty, value); } }
        public CartesianAxis Axis { get { return (CartesianAxis)GetValue(AxisProperty); } set { SetValue(AxisProperty, value); } }
        public Brush Stroke { get; set; }
        /// <summary>
        /// Of LabelDefinition, OnRender reads only DefaultVisualStyle, for the label brush, and
        /// HorizontalOffset. Location, VerticalAlignment and HorizontalAlignment are ignored, and
        /// the label is always drawn just right of the plot area. Labels of annotations on the
        /// horizontal axis are never drawn. Telerik places the label by these settings.
        /// </summary>
        public ChartAnnotationLabelDefinition LabelDefinition { get; set; }
    }

    /// <summary>
    /// Range slider of an axis: SelectionStart..SelectionEnd (0..1) is the visible part of the axis.
    /// Dragging the thumb moves the range; SelectionChanged is raised after each change.
    /// </summary>
    public class PanZoomBar : Slider
    {
        public PanZoomBar()
        {
            Minimum = 0;
            Maximum = 1;
            IsSelectionRangeEnabled = true;
            SelectionStart = 0;
            SelectionEnd = 1;
        }

        public new event RadRoutedEventHandler SelectionChanged;

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            double width = SelectionEnd - SelectionStart;
            double start = Math.Max(Minimum, Math.Min(Maximum - width, newValue - width / 2));
            SelectionStart = start;
            SelectionEnd = start + width;
            base.OnValueChanged(oldValue, newValue);
            SelectionChanged?.Invoke(this, new RadRoutedEventArgs(RangeBase.ValueChangedEvent, this));
        }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Chart with a horizontal and a vertical axis, series, annotations and grid lines, drawn in its
    /// own OnRender. Zoom.Width widens the horizontal range; PanOffset.X (pixels, 0 or below)
    /// scrolls it, also through the horizontal axis's pan/zoom bar. The track ball follows the
    /// mouse and shows the values at the nearest category.
    /// </summary>
    [System.Windows.Markup.ContentProperty("Series")]
    public class RadCartesianChart : Control
    {
        /// <summary>
        /// Only Zoom.Width is used, widening the horizontal range. Zoom.Height and PanOffset.Y are
        /// kept but never affect drawing. In Telerik's chart, Zoom.Height and PanOffset.Y zoom and
        /// scroll the vertical axis in the same way.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(Size), typeof(RadCartesianChart), new FrameworkPropertyMetadata(new Size(1, 1), FrameworkPropertyMetadataOptions.AffectsRender, OnViewChanged));
        public static readonly DependencyProperty PanOffsetProperty = DependencyProperty.Register("PanOffset", typeof(Point), typeof(RadCartesianChart), new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsRender, OnViewChanged, CoercePanOffset));

        private const double LeftMargin = 8, BottomMargin = 22, RightMargin = 60, TopMargin = 8;
        private readonly ObservableCollection<CartesianSeries> series = new ObservableCollection<CartesianSeries>();
        private readonly ObservableCollection<CartesianGridLineAnnotation> annotations = new ObservableCollection<CartesianGridLineAnnotation>();
        private CartesianAxis horizontalAxis;
        private CartesianAxis verticalAxis;
        private CartesianChartGrid grid = new CartesianChartGrid();
        private Point? mouse;
        private bool syncingBar;

        public RadCartesianChart()
        {
            series.CollectionChanged += OnChildrenChanged;
            annotations.CollectionChanged += OnChildrenChanged;
            ClipToBounds = true;
        }

        public Size Zoom { get { return (Size)GetValue(ZoomProperty); } set { SetValue(ZoomProperty, value); } }
        public Point PanOffset { get { return (Point)GetValue(PanOffsetProperty); } set { SetValue(PanOffsetProperty, value); } }
        public ObservableCollection<CartesianSeries> Series { get { return series; } }
        public ObservableCollection<CartesianGridLineAnnotation> Annotations { get { return annotations; } }
        public Style TrackBallLineStyle { get; set; }

        public CartesianChartGrid Grid
        {
            get { return grid; }
            set { Adopt(grid, value); grid = value; }
        }

        public CartesianAxis HorizontalAxis
        {
            get { return horizontalAxis; }
            set
            {
                if (horizontalAxis != null) { RemoveVisualChild(horizontalAxis); horizontalAxis.PanZoomBar.ValueChanged -= OnPanZoomBarMoved; }
                Adopt(horizontalAxis, value);
                horizontalAxis = value;
                if (value != null) { AddVisualChild(value); value.PanZoomBar.ValueChanged += OnPanZoomBarMoved; }
                InvalidateMeasure();
            }
        }

        public CartesianAxis VerticalAxis
        {
            get { return verticalAxis; }
            set { Adopt(verticalAxis, value); verticalAxis = value; InvalidatePlot(); }
        }

        /// <summary>The plot area in pixels.</summary>
        public RadRect PlotAreaClip
        {
            get { return new RadRect(LeftMargin, TopMargin, Math.Max(0, ActualWidth - LeftMargin - RightMargin), Math.Max(0, ActualHeight - TopMargin - BottomMargin)); }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new object[] { horizontalAxis, verticalAxis, grid }.Concat(series).Concat(annotations).Where(o => o != null).GetEnumerator(); }
        }

        protected override int VisualChildrenCount { get { return horizontalAxis != null ? 1 : 0; } }
        protected override Visual GetVisualChild(int index) { return horizontalAxis; }

        protected override Size MeasureOverride(Size constraint)
        {
            if (horizontalAxis != null) horizontalAxis.Measure(constraint);
            return new Size(double.IsInfinity(constraint.Width) ? 300 : constraint.Width, double.IsInfinity(constraint.Height) ? 200 : constraint.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (horizontalAxis != null)
            {
                double height = horizontalAxis.DesiredSize.Height;
                horizontalAxis.Arrange(new Rect(LeftMargin, arrangeBounds.Height - height, Math.Max(0, arrangeBounds.Width - LeftMargin - RightMargin), height));
            }
            return arrangeBounds;
        }

        internal void InvalidatePlot() { InvalidateVisual(); }

        /// <summary>
        /// Every mouse move repaints the chart, so the track ball always follows the pointer in
        /// this stub. Telerik's chart shows a track ball only when ChartTrackBallBehavior is in its
        /// Behaviors collection.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); mouse = e.GetPosition(this); InvalidateVisual(); }
        protected override void OnMouseLeave(MouseEventArgs e) { base.OnMouseLeave(e); mouse = null; InvalidateVisual(); }

        protected override void OnRender(DrawingContext dc)
        {
            var plot = PlotAreaClip;
            var area = new Rect(plot.X, plot.Y, plot.Width, plot.Height);
            dc.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(RenderSize));
            if (area.Width <= 0 || area.Height <= 0) return;

            // Horizontal placement: numbers on a linear axis, else the category's index.
            var categories = new List<object>();
            foreach (var s in series) foreach (object item in s.Items) { object c = s.Category(item); if (c != null && !categories.Contains(c)) categories.Add(c); }
            bool linearX = horizontalAxis is LinearAxis;
            double xMin = 0, xMax = Math.Max(1, categories.Count);
            if (linearX)
            {
                var numbers = categories.Select(CartesianSeries.Number).Where(n => n.HasValue).Select(n => n.Value).ToList();
                var axis = (LinearAxis)horizontalAxis;
                xMin = !double.IsNaN(axis.Minimum) ? axis.Minimum : numbers.Count > 0 ? numbers.Min() : 0;
                xMax = !double.IsNaN(axis.Maximum) ? axis.Maximum : numbers.Count > 0 ? numbers.Max() : 1;
                if (xMax <= xMin) xMax = xMin + 1;
            }
            double fullWidth = area.Width * Math.Max(1, Zoom.Width);
            double step = linearX ? 0 : fullWidth / xMax;
            Func<object, double?> x = category =>
            {
                if (category == null) return null;
                if (linearX) { double? n = CartesianSeries.Number(category); return n.HasValue ? area.X + PanOffset.X + (n.Value - xMin) / (xMax - xMin) * fullWidth : (double?)null; }
                int index = categories.IndexOf(category);
                return index < 0 ? (double?)null : area.X + PanOffset.X + (index + 0.5) * step;
            };

            // Vertical range: the axis's bounds or the data's.
            var values = series.SelectMany(s => s.Items.SelectMany(s.Values)).ToList();
            var vAxis = verticalAxis as LinearAxis;
            double yMin = vAxis != null && !double.IsNaN(vAxis.Minimum) ? vAxis.Minimum : values.Count > 0 ? values.Min() : 0;
            double yMax = vAxis != null && !double.IsNaN(vAxis.Maximum) ? vAxis.Maximum : values.Count > 0 ? values.Max() : 1;
            if (yMax <= yMin) { yMax += 0.5; yMin -= 0.5; }
            Func<double, double> y = v => area.Bottom - (v - yMin) / (yMax - yMin) * area.Height;

            Brush axisBrush = verticalAxis != null ? verticalAxis.ElementBrush : Brushes.Gray;
            var typeface = new Typeface(FontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            Pen yGridPen = CartesianChartGrid.PenFrom(grid != null ? grid.MajorYLineStyle : null, Brushes.LightGray);
            Pen xGridPen = CartesianChartGrid.PenFrom(grid != null ? grid.MajorXLineStyle : null, Brushes.LightGray);
            // The vertical axis always gets six evenly spaced values, the ends included, and their
            // labels are drawn right of the plot area. Telerik places a vertical axis on the left
            // by default. It chooses tick spacing from MajorStep or from the available space.
            for (int i = 0; i <= 5; i++)
            {
                double value = yMin + (yMax - yMin) * i / 5, py = y(value);
                if (grid != null && (grid.MajorLinesVisibility == GridLineVisibility.Y || grid.MajorLinesVisibility == GridLineVisibility.XY)) dc.DrawLine(yGridPen, new Point(area.Left, py), new Point(area.Right, py));
                dc.DrawText(Text(verticalAxis != null ? verticalAxis.Label(value) : value.ToString("0.#####", CultureInfo.CurrentCulture), typeface, axisBrush), new Point(area.Right + 4, py - 7));
            }

            dc.PushClip(new RectangleGeometry(area));
            int labelEvery = Math.Max(1, (int)Math.Ceiling(70 / Math.Max(1, step)));
            for (int i = 0; !linearX && i < categories.Count; i += labelEvery)
            {
                double? px = x(categories[i]);
                if (!px.HasValue || px < area.Left - 70 || px > area.Right + 70) continue;
                if (grid != null && (grid.MajorLinesVisibility == GridLineVisibility.X || grid.MajorLinesVisibility == GridLineVisibility.XY)) dc.DrawLine(xGridPen, new Point(px.Value, area.Top), new Point(px.Value, area.Bottom));
            }
            foreach (var s in series) s.Draw(dc, item => x(s.Category(item)), y, step);
            foreach (var annotation in annotations)
            {
                double? value = CartesianSeries.Number(annotation.Value);
                if (!value.HasValue) continue;
                bool vertical = annotation.Axis != null && annotation.Axis == horizontalAxis;
                var pen = new Pen(annotation.Stroke, 1);
                // An annotation on a categorical horizontal axis draws nothing here, because px is
                // only computed when the axis is linear. Telerik's CartesianGridLineAnnotation
                // draws a vertical line at the matching category.
                if (vertical) { double? px = linearX ? x(value.Value) : null; if (px.HasValue) dc.DrawLine(pen, new Point(px.Value, area.Top), new Point(px.Value, area.Bottom)); }
                else dc.DrawLine(pen, new Point(area.Left, y(value.Value)), new Point(area.Right, y(value.Value)));
            }
            if (mouse.HasValue && area.Contains(mouse.Value) && categories.Count > 0) DrawTrackBall(dc, area, categories, x, typeface);
            dc.Pop();

            // Horizontal axis labels and the annotation labels, outside the plot clip.
            Brush xBrush = horizontalAxis != null ? horizontalAxis.ElementBrush : Brushes.Gray;
            dc.DrawLine(new Pen(xBrush, 1), new Point(area.Left, area.Bottom), new Point(area.Right, area.Bottom));
            dc.PushClip(new RectangleGeometry(new Rect(area.Left, area.Bottom, area.Width, BottomMargin)));
            // A linear horizontal axis likewise always gets six labels, at fifths of xMin..xMax,
            // whatever the zoom. Categorical labels come every labelEvery categories so they stay
            // about 70 pixels apart. For example, a step of 20 pixels gives ceil(70/20) = 4, a
            // label on every fourth category.
            var xLabels = linearX ? Enumerable.Range(0, 6).Select(i => (object)(xMin + (xMax - xMin) * i / 5)).ToList() : categories.Where((c, i) => i % labelEvery == 0).ToList();
            foreach (object category in xLabels)
            {
                double? px = x(category);
                if (!px.HasValue) continue;
                // Categories that are not DateTime fall back to the axis's Label formatting, or to
                // ToString when there is no axis.
                string label = horizontalAxis is DateTimeCategoricalAxis && category is DateTime ? ((DateTimeCategoricalAxis)horizontalAxis).DateLabel((DateTime)category) : horizontalAxis != null ? horizontalAxis.Label(category) : category.ToString();
                dc.DrawText(Text(label, typeface, xBrush), new Point(px.Value - 15, area.Bottom + 3));
            }
            dc.Pop();
            foreach (var annotation in annotations.Where(a => a.Label != null && (a.Axis == null || a.Axis == verticalAxis)))
            {
                double? value = CartesianSeries.Number(annotation.Value);
                var definition = annotation.LabelDefinition;
                Brush brush = CartesianChartGrid.BrushFrom(definition != null ? definition.DefaultVisualStyle : null, annotation.Stroke);
                if (value.HasValue) dc.DrawText(Text(annotation.Label.ToString(), typeface, brush), new Point(area.Right + (definition != null ? definition.HorizontalOffset : 4), y(value.Value) - 7));
            }
        }

        private void DrawTrackBall(DrawingContext dc, Rect area, List<object> categories, Func<object, double?> x, Typeface typeface)
        {
            object nearest = categories.OrderBy(c => Math.Abs((x(c) ?? double.MaxValue) - mouse.Value.X)).First();
            double? px = x(nearest);
            if (!px.HasValue) return;
            dc.DrawLine(CartesianChartGrid.PenFrom(TrackBallLineStyle, Brushes.DimGray), new Point(px.Value, area.Top), new Point(px.Value, area.Bottom));
            var lines = new List<string> { horizontalAxis != null ? horizontalAxis.Label(nearest) : nearest.ToString() };
            foreach (var s in series)
            {
                object item = s.Items.FirstOrDefault(i => Equals(s.Category(i), nearest));
                if (item != null) lines.Add(string.Join(" / ", s.Values(item).Select(v => verticalAxis != null ? verticalAxis.Label(v) : v.ToString(CultureInfo.CurrentCulture))));
            }
            var text = Text(string.Join(Environment.NewLine, lines.Where(l => l.Length > 0)), typeface, Foreground ?? Brushes.Black);
            double left = px.Value + 6 + text.Width > area.Right ? px.Value - 6 - text.Width : px.Value + 6;
            dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(220, 255, 255, 255)), null, new Rect(left - 2, area.Top + 2, text.Width + 4, text.Height + 4));
            dc.DrawText(text, new Point(left, area.Top + 4));
        }

        private FormattedText Text(string text, Typeface typeface, Brush brush)
        {
            return new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 11, brush);
        }

        private void Adopt(FrameworkElement old, FrameworkElement value)
        {
            if (old != null) RemoveLogicalChild(old);
            if (value != null) AddLogicalChild(value);
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null) foreach (FrameworkElement item in e.OldItems) RemoveLogicalChild(item);
            if (e.NewItems != null) foreach (FrameworkElement item in e.NewItems) AddLogicalChild(item);
            InvalidatePlot();
        }

        private static object CoercePanOffset(DependencyObject d, object value)
        {
            var chart = (RadCartesianChart)d;
            var offset = (Point)value;
            double width = chart.PlotAreaClip.Width, scroll = width * Math.Max(1, chart.Zoom.Width) - width;
            return new Point(Math.Max(-scroll, Math.Min(0, offset.X)), offset.Y);
        }

        /// <summary>Shows the pan/zoom bar when zoomed in and keeps its range on the visible part.</summary>
        private static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (RadCartesianChart)d;
            if (e.Property == ZoomProperty) chart.CoerceValue(PanOffsetProperty);
            var bar = chart.horizontalAxis != null ? chart.horizontalAxis.PanZoomBar : null;
            if (bar == null || chart.syncingBar) return;
            double zoom = Math.Max(1, chart.Zoom.Width), width = chart.PlotAreaClip.Width;
            bar.Visibility = zoom > 1 ? Visibility.Visible : Visibility.Collapsed;
            // This is the inverse of OnPanZoomBarMoved. A PanOffset.X of -200 over an 800-pixel
            // zoomed width gives a start of 0.25 and an end of 0.75. Setting Value moves the bar's
            // thumb to the range centre. The syncingBar flag keeps that change from coming back
            // through OnPanZoomBarMoved.
            double start = width > 0 ? -chart.PanOffset.X / (width * zoom) : 0;
            chart.syncingBar = true;
            bar.SelectionStart = start;
            bar.SelectionEnd = start + 1 / zoom;
            bar.Value = start + 0.5 / zoom;
            chart.syncingBar = false;
            chart.InvalidateMeasure();
        }

        private void OnPanZoomBarMoved(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (syncingBar) return;
            var bar = horizontalAxis.PanZoomBar;
            syncingBar = true;
            // This maps the bar's SelectionStart fraction back to pixels. For example, with a
            // 400-pixel plot at zoom 2 the full width is 800. A start of 0.25 then gives
            // PanOffset.X = -200, which CoercePanOffset clamps to the range -400..0.
            PanOffset = new Point(-bar.SelectionStart * PlotAreaClip.Width * Math.Max(1, Zoom.Width), PanOffset.Y);
            syncingBar = false;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            CoerceValue(PanOffsetProperty);
        }
    }
}

// Stand-in for the outside UI control library: linear and semicircle gauges. A scale is a WPF
// panel that draws its ticks, ranges and indicators and places its custom items at their values.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.Gauge;

namespace Telerik.Windows.Controls.Gauge
{
    public enum RangeColorMode
    {
        Default,
        ProportionalBrush,
        ProportionalGradientBrush
    }

    /// <summary>Part of a scale: Min..Max; IndicatorBackground colours the indicators that point into it.</summary>
    public class GaugeRange : FrameworkElement
    {
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(double), typeof(GaugeRange), new PropertyMetadata(0.0, Redraw));
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(double), typeof(GaugeRange), new PropertyMetadata(0.0, Redraw));
        public static readonly DependencyProperty IndicatorBackgroundProperty = DependencyProperty.Register("IndicatorBackground", typeof(Brush), typeof(GaugeRange), new PropertyMetadata(null, Redraw));

        internal ScaleBase Owner { get; set; }

        public double Min { get { return (double)GetValue(MinProperty); } set { SetValue(MinProperty, value); } }
        public double Max { get { return (double)GetValue(MaxProperty); } set { SetValue(MaxProperty, value); } }
        public Brush IndicatorBackground { get { return (Brush)GetValue(IndicatorBackgroundProperty); } set { SetValue(IndicatorBackgroundProperty, value); } }

        internal static void Redraw(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d is GaugeRange ? ((GaugeRange)d).Owner : d is GaugeIndicator ? ((GaugeIndicator)d).Owner : null;
            if (owner != null) owner.InvalidateVisual();
        }
    }

    /// <summary>Something that points at Value on its scale.</summary>
    public abstract class GaugeIndicator : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(GaugeIndicator), new PropertyMetadata(0.0, OnValueChanged));
        internal static readonly DependencyProperty ShownValueProperty = DependencyProperty.Register("ShownValue", typeof(double), typeof(GaugeIndicator), new PropertyMetadata(0.0, GaugeRange.Redraw));

        public GaugeIndicator()
        {
            Duration = new Duration(TimeSpan.FromMilliseconds(300));
        }

        internal ScaleBase Owner { get; set; }

        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        /// <summary>When true a new value is reached by an animation lasting Duration.</summary>
        public bool IsAnimated { get; set; }

        public Duration Duration { get; set; }

        internal double ShownValue { get { return (double)GetValue(ShownValueProperty); } }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (GaugeIndicator)d;
            if (indicator.IsAnimated && AnimationManager.GetIsAnimationEnabled(indicator))
                indicator.BeginAnimation(ShownValueProperty, new DoubleAnimation((double)e.NewValue, indicator.Duration));
            else
            {
                indicator.BeginAnimation(ShownValueProperty, null);
                indicator.SetValue(ShownValueProperty, e.NewValue);
            }
        }
    }

    /// <summary>Bar from the scale's start to Value, coloured by the ranges when UseRangeColor is set.</summary>
    public class BarIndicator : GaugeIndicator
    {
        public bool UseRangeColor { get; set; }
        public RangeColorMode RangeColorMode { get; set; }
    }

    /// <summary>Triangle (linear) or needle (semicircle) at Value, filled with Background.</summary>
    public class Marker : GaugeIndicator { }

    /// <summary>Attached Value of a custom item: where on the scale it is placed.</summary>
    public static class ScaleObject
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached(
            "Value", typeof(double), typeof(ScaleObject), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static double GetValue(DependencyObject element) { return (double)element.GetValue(ValueProperty); }

        public static void SetValue(DependencyObject element, double value) { element.SetValue(ValueProperty, value); }
    }

    /// <summary>Shared part of the scales: Min..Max, tick counts, ranges, indicators and custom items.</summary>
    public abstract class ScaleBase : Panel
    {
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(double), typeof(ScaleBase), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(double), typeof(ScaleBase), new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        private readonly ObservableCollection<GaugeRange> ranges = new ObservableCollection<GaugeRange>();
        private readonly ObservableCollection<GaugeIndicator> indicators = new ObservableCollection<GaugeIndicator>();
        private readonly ObservableCollection<UIElement> customItems = new ObservableCollection<UIElement>();

        protected ScaleBase()
        {
            MajorTicks = 10;
            MiddleTicks = 1;
            MinorTicks = 1;
            ranges.CollectionChanged += (s, e) => { foreach (var r in ranges) r.Owner = this; InvalidateVisual(); };
            indicators.CollectionChanged += (s, e) => { foreach (var i in indicators) i.Owner = this; InvalidateVisual(); };
            customItems.CollectionChanged += OnCustomItemsChanged;
        }

        public double Min { get { return (double)GetValue(MinProperty); } set { SetValue(MinProperty, value); } }
        public double Max { get { return (double)GetValue(MaxProperty); } set { SetValue(MaxProperty, value); } }
        /// <summary>
        /// These are plain properties in this stub, so changing a tick count after the scale has
        /// rendered does not redraw it. The library's tick counts are dependency properties that
        /// update the scale.
        /// </summary>
        public int MajorTicks { get; set; }
        public int MiddleTicks { get; set; }
        public int MinorTicks { get; set; }
        public ObservableCollection<GaugeRange> Ranges { get { return ranges; } }
        public ObservableCollection<GaugeIndicator> Indicators { get { return indicators; } }
        public ObservableCollection<UIElement> CustomItems { get { return customItems; } }

        /// <summary>0 at Min, 1 at Max (clamped).</summary>
        protected double Fraction(double value)
        {
            double span = Max - Min;
            return span == 0 ? 0 : Math.Max(0, Math.Min(1, (value - Min) / span));
        }

        /// <summary>Point on the scale line for a value, moved out from it by offset.</summary>
        protected abstract Point PointAt(double value, double offset, Size size);

        /// <summary>Band along the scale from one value to another, of the given thickness.</summary>
        protected abstract Geometry Band(double from, double to, double offset, double thickness, Size size);

        protected Brush IndicatorBrush(BarIndicator bar)
        {
            if (!bar.UseRangeColor || ranges.Count == 0) return bar.Background ?? Brushes.SteelBlue;
            var range = ranges.LastOrDefault(r => bar.ShownValue >= Math.Min(r.Min, r.Max) && bar.ShownValue <= Math.Max(r.Min, r.Max) && r.IndicatorBackground != null);
            if (bar.RangeColorMode == RangeColorMode.Default || bar.ShownValue == Min)
                return range != null ? range.IndicatorBackground : bar.Background ?? Brushes.SteelBlue;
            // Proportional: each part of the bar takes the colour of the range it crosses.
            var stops = new GradientStopCollection();
            double low = Math.Min(Min, bar.ShownValue), high = Math.Max(Min, bar.ShownValue);
            foreach (var r in ranges.Where(r => r.IndicatorBackground is SolidColorBrush && r.Max > r.Min).OrderBy(r => r.Min))
            {
                double start = (Math.Max(low, r.Min) - low) / (high - low), end = (Math.Min(high, r.Max) - low) / (high - low);
                if (end <= start) continue;
                Color color = ((SolidColorBrush)r.IndicatorBackground).Color;
                stops.Add(new GradientStop(color, start));
                stops.Add(new GradientStop(color, end));
            }
            return stops.Count > 0 ? new LinearGradientBrush(stops, 0) : (range != null ? range.IndicatorBackground : Brushes.SteelBlue);
        }

        /// <summary>
        /// Draws only tick marks, bars and markers. There are no tick labels and no bands for the
        /// ranges, which here only colour the bars. The library's scales label their ticks and draw
        /// their ranges.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var size = RenderSize;
            var tickPen = new Pen(Brushes.Gray, 1);
            int major = Math.Max(1, MajorTicks), parts = major * Math.Max(1, MiddleTicks) * Math.Max(1, MinorTicks);
            for (int i = 0; i <= parts; i++)
            {
                double value = Min + (Max - Min) * i / parts;
                double length = i % (parts / major) == 0 ? 8 : i % Math.Max(1, MinorTicks) == 0 ? 5 : 3;
                dc.DrawLine(tickPen, PointAt(value, 0, size), PointAt(value, length, size));
            }
            foreach (var bar in indicators.OfType<BarIndicator>())
                dc.DrawGeometry(IndicatorBrush(bar), null, Band(Min, bar.ShownValue, 16, 6, size));
            foreach (var marker in indicators.OfType<Marker>())
                DrawMarker(dc, marker, size);
        }

        protected abstract void DrawMarker(DrawingContext dc, Marker marker, Size size);

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in InternalChildren) child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return new Size(double.IsInfinity(availableSize.Width) ? 200 : availableSize.Width, double.IsInfinity(availableSize.Height) ? 40 : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                Point at = PointAt(ScaleObject.GetValue(child), 30, finalSize);
                child.Arrange(new Rect(new Point(at.X - child.DesiredSize.Width / 2, at.Y - child.DesiredSize.Height / 2), child.DesiredSize));
            }
            return finalSize;
        }

        private void OnCustomItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Children.Clear();
            foreach (var item in customItems) Children.Add(item);
        }
    }

    /// <summary>Horizontal scale: Min on the left, Max on the right, items above the line.</summary>
    public class HorizontalLinearScale : ScaleBase
    {
        protected override Point PointAt(double value, double offset, Size size)
        {
            double margin = 8;
            return new Point(margin + Fraction(value) * Math.Max(0, size.Width - 2 * margin), size.Height - 4 - offset);
        }

        protected override Geometry Band(double from, double to, double offset, double thickness, Size size)
        {
            Point a = PointAt(Math.Min(from, to), offset, size), b = PointAt(Math.Max(from, to), offset + thickness, size);
            return new RectangleGeometry(new Rect(a, b));
        }

        protected override void DrawMarker(DrawingContext dc, Marker marker, Size size)
        {
            Point tip = PointAt(marker.ShownValue, 14, size);
            var triangle = new StreamGeometry();
            using (var g = triangle.Open())
            {
                g.BeginFigure(tip, true, true);
                g.LineTo(new Point(tip.X - 5, tip.Y - 8), true, false);
                g.LineTo(new Point(tip.X + 5, tip.Y - 8), true, false);
            }
            dc.DrawGeometry(marker.Background ?? Brushes.Black, null, triangle);
        }
    }

    /// <summary>Upper half-circle scale: Min on the left, Max on the right, items inside the arc.</summary>
    public class SemicircleNorthScale : ScaleBase
    {
        private static Point Center(Size size) { return new Point(size.Width / 2, size.Height - 4); }

        private static double Radius(Size size) { return Math.Max(0, Math.Min(size.Width / 2, size.Height) - 8); }

        protected override Point PointAt(double value, double offset, Size size)
        {
            double angle = Math.PI * (1 - Fraction(value)), r = Math.Max(0, Radius(size) - offset);
            Point c = Center(size);
            return new Point(c.X + r * Math.Cos(angle), c.Y - r * Math.Sin(angle));
        }

        protected override Geometry Band(double from, double to, double offset, double thickness, Size size)
        {
            double low = Math.Min(from, to), high = Math.Max(from, to);
            bool large = Fraction(high) - Fraction(low) > 1;
            var band = new StreamGeometry();
            using (var g = band.Open())
            {
                double outer = Math.Max(0, Radius(size) - offset), inner = Math.Max(0, outer - thickness);
                g.BeginFigure(PointAt(low, offset, size), true, true);
                g.ArcTo(PointAt(high, offset, size), new Size(outer, outer), 0, large, SweepDirection.Clockwise, true, false);
                g.LineTo(PointAt(high, offset + thickness, size), true, false);
                g.ArcTo(PointAt(low, offset + thickness, size), new Size(inner, inner), 0, large, SweepDirection.Counterclockwise, true, false);
            }
            return band;
        }

        /// <summary>
        /// Draws a line from the centre out to the value, so on this scale a Marker acts as a
        /// needle. In the library, a Marker is a small shape placed at the value, and a needle is a
        /// separate indicator type.
        /// </summary>
        protected override void DrawMarker(DrawingContext dc, Marker marker, Size size)
        {
            dc.DrawLine(new Pen(marker.Background ?? Brushes.Black, 2), Center(size), PointAt(marker.ShownValue, 10, size));
        }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>Gauge frame holding a HorizontalLinearScale.</summary>
    public class RadHorizontalLinearGauge : ContentControl { }

    /// <summary>Gauge frame holding a SemicircleNorthScale.</summary>
    public class RadSemicircleNorthGauge : ContentControl { }
}

// Stand-in for the outside UI control library: the transition control, which animates its
// content in when the content changes.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.TransitionControl;
using Telerik.Windows.Controls.TransitionEffects;

namespace Telerik.Windows.Controls.TransitionControl
{
    public enum TransitionStatus
    {
        Started,
        Completed,
        Interrupted
    }

    public class TransitionStatusChangedEventArgs : EventArgs
    {
        public TransitionStatusChangedEventArgs(TransitionStatus status) { Status = status; }

        public TransitionStatus Status { get; private set; }
    }

    /// <summary>Base of the transition effects: applies the effect to the new content for the given progress (0..1).</summary>
    public abstract class TransitionProvider
    {
        public abstract void Apply(FrameworkElement content, double progress);
    }
}

namespace Telerik.Windows.Controls.TransitionEffects
{
    /// <summary>The new content slides in from the side given by SlideDirection while it grows to full size.</summary>
    public class SlideAndZoomTransition : TransitionProvider
    {
        public FlowDirection SlideDirection { get; set; }

        public override void Apply(FrameworkElement content, double progress)
        {
            double offset = (1 - progress) * content.ActualWidth * (SlideDirection == FlowDirection.LeftToRight ? 1 : -1);
            double scale = 0.8 + 0.2 * progress;
            var transform = new TransformGroup();
            transform.Children.Add(new ScaleTransform(scale, scale, content.ActualWidth / 2, content.ActualHeight / 2));
            transform.Children.Add(new TranslateTransform(offset, 0));
            content.RenderTransform = progress >= 1 ? Transform.Identity : transform;
        }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>ContentControl that plays Transition over Duration each time Content changes, raising TransitionStatusChanged.</summary>
    public class RadTransitionControl : ContentControl
    {
        public static readonly DependencyProperty TransitionProperty = DependencyProperty.Register(
            "Transition", typeof(TransitionProvider), typeof(RadTransitionControl));
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register(
            "Duration", typeof(TimeSpan), typeof(RadTransitionControl), new PropertyMetadata(TimeSpan.FromMilliseconds(300)));
        private static readonly DependencyProperty ProgressProperty = DependencyProperty.Register(
            "Progress", typeof(double), typeof(RadTransitionControl), new PropertyMetadata(1.0, OnProgressChanged));

        private bool running;

        public TransitionProvider Transition
        {
            get { return (TransitionProvider)GetValue(TransitionProperty); }
            set { SetValue(TransitionProperty, value); }
        }

        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public event EventHandler<TransitionStatusChangedEventArgs> TransitionStatusChanged;

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (running) TransitionStatusChanged?.Invoke(this, new TransitionStatusChangedEventArgs(TransitionStatus.Interrupted));
            running = true;
            TransitionStatusChanged?.Invoke(this, new TransitionStatusChangedEventArgs(TransitionStatus.Started));
            AnimationManager.Animate(this, ProgressProperty, 0, 1, IsLoaded && Transition != null ? Duration : TimeSpan.Zero, OnTransitionCompleted);
        }

        private void OnTransitionCompleted(object sender, EventArgs e)
        {
            if (!running) return;
            running = false;
            TransitionStatusChanged?.Invoke(this, new TransitionStatusChangedEventArgs(TransitionStatus.Completed));
        }

        private static void OnProgressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (RadTransitionControl)d;
            var content = control.Content as FrameworkElement;
            if (content != null && control.Transition != null) control.Transition.Apply(content, (double)e.NewValue);
        }
    }
}

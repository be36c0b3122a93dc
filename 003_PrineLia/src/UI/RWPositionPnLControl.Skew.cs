/*
 * Shows the snapshot's skew as a text value with a positive or negative direction arrow, and keeps
 * the skew gauge's bar indicator at the scale's maximum. The animated entry point only calls
 * UpdateSkew. A separate storyboard path animates the three skew ranges to a layout split at zero
 * and at the skew.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.Gauge;

namespace PrineLia.UI
{
    public partial class RWPositionPnLControl
    {
        #region Skew

        /// <summary>
        /// Reads the snapshot without a null check. A skew of zero hides the text and both arrows.
        /// Any other skew shows the text and exactly one arrow, chosen by sign.
        /// </summary>
        private void UpdateSkew()
        {
            if (this.riskWarehouseSnapshotData.Skew == 0)
            {
                this.currentSkewTextBlock.Visibility = Visibility.Collapsed;
                this.positiveSkewIndicator.Visibility = Visibility.Collapsed;
                this.negativeSkewIndicator.Visibility = Visibility.Collapsed;
                return;
            }

            this.currentSkewTextBlock.Visibility = Visibility.Visible;
            this.negativeSkewIndicator.Visibility = Visibility.Collapsed;

            this.currentSkewTextBlock.Text = this.riskWarehouseSnapshotData.DisplaySkew;

            if (this.riskWarehouseSnapshotData.Skew < 0)
            {
                this.positiveSkewIndicator.Visibility = Visibility.Collapsed;
                this.negativeSkewIndicator.Visibility = Visibility.Visible;
            }
            else
            {
                this.negativeSkewIndicator.Visibility = Visibility.Collapsed;
                this.positiveSkewIndicator.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Steps 0.1 below the scale maximum and back, so the final assignment is a change even
        /// when the maximum has not moved.
        /// </summary>
        private void UpdateSkewRangeBarIndicatorValue()
        {
            this.skewBarIndicator.Value = this.skewScale.Max - 0.1;
            this.skewBarIndicator.Value = this.skewScale.Max;
        }

        private void UpdateSkewWithAnimation()
        {
            if (this.riskWarehouseSnapshotData == null)
            {
                return;
            }

            this.UpdateSkew();
        }

        /// <summary>
        /// Places the label at the skew, sets its text, and fades its foreground brush over 500 ms
        /// to the cached skew label color. It reads the snapshot without a null check.
        /// </summary>
        private void OnCurrentSkewValueHidden(object sender, EventArgs e)
        {
            ScaleObject.SetValue(this.currentSkewTextBlock, (double)this.riskWarehouseSnapshotData.Skew);
            this.currentSkewTextBlock.Text = this.riskWarehouseSnapshotData.DisplaySkew;

            ColorAnimation valueAnimation = new ColorAnimation();
            valueAnimation.To = this.skewCurrentValueForeground.Color;
            valueAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, ANIMATION_INTERVAL));
            this.currentSkewTextBlock.Foreground.BeginAnimation(SolidColorBrush.ColorProperty, valueAnimation);
        }

        /// <summary>
        /// Animates the shared bounds so the current range spans from the skew to zero for a
        /// negative skew, and from zero to the skew otherwise. It uses raw skew values, with no
        /// clamping and no two-phase split.
        /// </summary>
        private void UpdateSkewRangeBarIndicatorWithAnimation()
        {
            if (this.riskWarehouseSnapshotData == null)
            {
                return;
            }

            if (this.riskWarehouseSnapshotData.Skew < 0)
            {
                this.UpdateSkewRangeBarIndicatorWithAnimation("skewOutsideLowRange", GaugeRange.MaxProperty, (double)this.riskWarehouseSnapshotData.Skew);
                this.UpdateSkewRangeBarIndicatorWithAnimation("skewCurrentRange", GaugeRange.MinProperty, (double)this.riskWarehouseSnapshotData.Skew);
                this.UpdateSkewRangeBarIndicatorWithAnimation("skewCurrentRange", GaugeRange.MaxProperty, 0);
                this.UpdateSkewRangeBarIndicatorWithAnimation("skewOutsideHighRange", GaugeRange.MinProperty, 0);
            }
            else
            {
                this.UpdateSkewRangeBarIndicatorWithAnimation("skewOutsideLowRange", GaugeRange.MaxProperty, 0);
                this.UpdateSkewRangeBarIndicatorWithAnimation("skewCurrentRange", GaugeRange.MinProperty, 0);
                this.UpdateSkewRangeBarIndicatorWithAnimation("skewCurrentRange", GaugeRange.MaxProperty, (double)this.riskWarehouseSnapshotData.Skew);
                this.UpdateSkewRangeBarIndicatorWithAnimation("skewOutsideHighRange", GaugeRange.MinProperty, (double)this.riskWarehouseSnapshotData.Skew);
            }

        }

        /// <summary>
        /// Unlike the position and PnL helpers, this animation has no From, so it starts from the
        /// bound's current value. It also keeps the default FillBehavior and writes no base value,
        /// so the storyboard holds the end value after it completes. Ticks and completion refresh
        /// the bar indicator.
        /// </summary>
        private void UpdateSkewRangeBarIndicatorWithAnimation(string RangeName, object RangeProperty, double RangeValue)
        {
            Storyboard storyboard = new Storyboard();

            DoubleAnimation animation = new DoubleAnimation();
            animation.To = RangeValue;
            animation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, ANIMATION_INTERVAL));

            storyboard.CurrentTimeInvalidated += new EventHandler(OnSkewRangeBarTimeLineUpdated);
            storyboard.Completed += new EventHandler(OnSkewRangeBarAnimationCompleted);

            Storyboard.SetTargetName(animation, RangeName);
            Storyboard.SetTargetProperty(animation, new PropertyPath(RangeProperty));

            storyboard.Children.Add(animation);
            storyboard.Begin(this);
        }

        private void OnSkewRangeBarTimeLineUpdated(object sender, EventArgs e)
        {
            this.UpdateSkewRangeBarIndicatorValue();
        }

        private void OnSkewCurrentRangeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.UpdateSkewRangeBarIndicatorValue();
        }

        private void OnSkewRangeBarAnimationCompleted(object sender, EventArgs e)
        {
            this.UpdateSkewRangeBarIndicatorValue();
        }
        #endregion
    }
}

/*
 * Keeps the net open position gauge in step with the snapshot, using the same structure as the PnL
 * gauge. It has a marker, three adjoining ranges split at zero and at the current value, a value
 * label, and one bar indicator at the scaled long limit. Values come from GetNetOpenPosition,
 * which clamps to the position limits and scales the long side by LongPositionDistributionFactor.
 * UpdatePosition sets the layout at once. UpdatePositionWithAnimation animates it, in two phases
 * when the position changes sign, with animationBalanceInterval holding the second phase's time.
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
        #region Position

        /// <summary>
        /// Sets the layout without animation. It reads the snapshot unchecked and is reached
        /// through Update after both rules and snapshot are checked. With LongPositionMaxLimit 1000
        /// and a factor of 0.5, a position of 800 puts the current range from 0 to 400 on a scale
        /// whose long end is 500.
        /// </summary>
        private void UpdatePosition()
        {
            // Update Position Range
            if (this.riskWarehouseSnapshotData.NetOpenPosition < 0)
            {
                this.positionOutsideLowRange.Max = this.positionCurrentRange.Min = this.GetNetOpenPosition();
                this.positionCurrentRange.Max = this.positionOutsideHighRange.Min = 0;
            }
            else
            {
                this.positionOutsideLowRange.Max = this.positionCurrentRange.Min = 0;
                this.positionCurrentRange.Max = this.positionOutsideHighRange.Min = this.GetNetOpenPosition();
            }

            // Jumps the marker, then re-enables animation for later animated updates.
            this.positionMarker.IsAnimated = false;
            this.positionMarker.Value = this.GetNetOpenPosition();
            this.positionMarker.IsAnimated = true;

            ScaleObject.SetValue(this.currentPositionTextBlock, this.GetNetOpenPosition());
            this.currentPositionTextBlock.Text = this.riskWarehouseSnapshotData.DisplayNetOpenPosition;

            this.UpdatePositionRangeColors();
            this.UpdatePositionRangeBarIndicatorValue();
        }

        /// <summary>
        /// Chooses one of three brushes for the current range by comparing the raw position with
        /// the unscaled limits. Missing rules or a missing snapshot leave the brush unchanged.
        /// </summary>
        private void UpdatePositionRangeColors()
        {
            if (this.riskWarehouseRules == null || this.riskWarehouseSnapshotData == null)
            {
                return;
            }

            bool normalRange = true;

            // Beyond either maximum, the overflow brush wins and the maintenance checks are
            // skipped. A position exactly equal to a maximum is not overflow.
            if (this.riskWarehouseSnapshotData.NetOpenPosition < this.riskWarehouseRules.ShortPositionMaxLimit
                || this.riskWarehouseSnapshotData.NetOpenPosition > this.riskWarehouseRules.LongPositionMaxLimit)
            {
                this.positionCurrentRange.IndicatorBackground = Application.Current.Resources["mmRWPositionOverflowRangeColor"] as SolidColorBrush;
                return;
            }

            // Maintenance limits are compared by magnitude, so their sign does not matter. With
            // ShortPositionMaxLimit -1000 and ShortPositionMaintenanceLimit -800, a position of
            // -900 gets the alert brush and -700 the normal one. A position of zero that passes
            // the overflow check is always normal.
            if (this.riskWarehouseSnapshotData.NetOpenPosition < 0)
            {
                if (Math.Abs(this.riskWarehouseSnapshotData.NetOpenPosition) > Math.Abs(this.riskWarehouseRules.ShortPositionMaintenanceLimit))
                {
                    normalRange = false;
                }
            }
            else if (Math.Abs(this.riskWarehouseSnapshotData.NetOpenPosition) > Math.Abs(this.riskWarehouseRules.LongPositionMaintenanceLimit))
            {
                normalRange = false;
            }

            if (normalRange)
            {
                this.positionCurrentRange.IndicatorBackground = Application.Current.Resources["mmRWPositionNormalRangeColor"] as SolidColorBrush;
            }
            else
            {
                this.positionCurrentRange.IndicatorBackground = Application.Current.Resources["mmRWPositionAlertRangeColor"] as SolidColorBrush;
            }
        }

        /// <summary>
        /// Puts the bar indicator at the scaled long limit, the right end of the position scale.
        /// The 0.1 step first makes the final assignment a change even when the value is the same
        /// as before.
        /// </summary>
        private void UpdatePositionRangeBarIndicatorValue()
        {
            if (this.riskWarehouseRules == null)
            {
                return;
            }

            this.barIndicator.Value = (double)(this.riskWarehouseRules.LongPositionMaxLimit * this.riskWarehouseRules.LongPositionDistributionFactor) - 0.1;
            this.barIndicator.Value = (double)(this.riskWarehouseRules.LongPositionMaxLimit * this.riskWarehouseRules.LongPositionDistributionFactor);
        }

        /// <summary>
        /// Works like the PnL version but sets no rate texts. The early return after an in-place
        /// label update means nothing follows the label branches.
        /// </summary>
        private void UpdatePositionWithAnimation()
        {
            if (this.riskWarehouseRules == null || this.riskWarehouseSnapshotData == null)
            {
                return;
            }

            this.positionMarker.Value = this.GetNetOpenPosition();

            UpdateRangeBarIndicatorWithAnimation();

            SolidColorBrush valueColor = Application.Current.Resources["mmRWPositionGaugeCurrentValueLabelColor"] as SolidColorBrush;

            // When there is no label brush, or the text is unchanged, the label is updated in
            // place without fading.
            if (valueColor == null || this.currentPositionTextBlock.Text == this.riskWarehouseSnapshotData.DisplayNetOpenPosition)
            {
                ScaleObject.SetValue(this.currentPositionTextBlock, this.GetNetOpenPosition());
                this.currentPositionTextBlock.Text = this.riskWarehouseSnapshotData.DisplayNetOpenPosition;
                return;
            }

            // Fade the value text into the gauge background color.
            this.currentPositionTextBlock.Foreground = new SolidColorBrush(valueColor.Color);

            // The fresh brush above keeps this fade off the shared resource. After 200 ms,
            // OnCurrentPositionValueHidden swaps the text and fades it back in.
            ColorAnimation valueAnimation = new ColorAnimation();
            valueAnimation.To = this.positionGaugeBackColor.Color;
            valueAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, ANIMATION_SHORT_INTERVAL));
            valueAnimation.Completed += new EventHandler(this.OnCurrentPositionValueHidden);

            this.currentPositionTextBlock.Foreground.BeginAnimation(SolidColorBrush.ColorProperty, valueAnimation);
        }

        /// <summary>
        /// Moves and updates the label while it matches the background, then fades it over 500 ms
        /// to the cached position label color.
        /// </summary>
        private void OnCurrentPositionValueHidden(object sender, EventArgs e)
        {
            if (this.riskWarehouseSnapshotData == null)
            {
                return;
            }

            ScaleObject.SetValue(this.currentPositionTextBlock, this.GetNetOpenPosition());
            this.currentPositionTextBlock.Text = this.riskWarehouseSnapshotData.DisplayNetOpenPosition;

            ColorAnimation valueAnimation = new ColorAnimation();
            valueAnimation.To = this.positionCurrentValueForeground.Color;
            valueAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, ANIMATION_INTERVAL));
            this.currentPositionTextBlock.Foreground.BeginAnimation(SolidColorBrush.ColorProperty, valueAnimation);
        }

        /// <summary>
        /// Crossing zero splits the 500 ms in proportion to the scaled distance on each side. An
        /// old current Max of 400 and a new clamped position of -600 give 400 / 1000 * 500 = 200 ms
        /// to collapse to zero, and 300 ms in animationBalanceInterval to grow to -600. Without a
        /// sign change, the four bounds animate straight to the new layout.
        /// </summary>
        private void UpdateRangeBarIndicatorWithAnimation()
        {
            if (this.riskWarehouseSnapshotData == null)
            {
                return;
            }

            // High - to - Low
            if (this.riskWarehouseSnapshotData.NetOpenPosition < 0)
            {
                if (this.positionCurrentRange.Max > 0)
                {
                    double percent = this.positionCurrentRange.Max / (this.positionCurrentRange.Max - this.GetNetOpenPosition()) * ANIMATION_INTERVAL;
                    this.animationBalanceInterval = ANIMATION_INTERVAL - (int)percent;
                    UpdateLowRangeBarIndicatorWithAnimation((int)percent);
                }
                else
                {
                    this.UpdateRangeBarIndicatorWithAnimation("positionOutsideLowRange", GaugeRange.MaxProperty, this.GetNetOpenPosition());
                    this.UpdateRangeBarIndicatorWithAnimation("positionCurrentRange", GaugeRange.MinProperty, this.GetNetOpenPosition());
                    this.UpdateRangeBarIndicatorWithAnimation("positionCurrentRange", GaugeRange.MaxProperty, 0);
                    this.UpdateRangeBarIndicatorWithAnimation("positionOutsideHighRange", GaugeRange.MinProperty, 0);
                }
            }
            else
            {
                // Low - to - High
                if (this.positionCurrentRange.Min < 0)
                {
                    // An old Min of -250 and a new scaled value of 250 give 250 / 500 * 500 = 250
                    // ms for each phase. A position of 0 takes this branch with a balance of 0, so
                    // the second phase is skipped.
                    double percent = Math.Abs(this.positionCurrentRange.Min) / (this.GetNetOpenPosition() - this.positionCurrentRange.Min) * ANIMATION_INTERVAL;
                    this.animationBalanceInterval = ANIMATION_INTERVAL - (int)percent;
                    UpdateHighRangeBarIndicatorWithAnimation((int)percent);
                }
                else
                {
                    this.UpdateRangeBarIndicatorWithAnimation("positionOutsideLowRange", GaugeRange.MaxProperty, 0);
                    this.UpdateRangeBarIndicatorWithAnimation("positionCurrentRange", GaugeRange.MinProperty, 0);
                    this.UpdateRangeBarIndicatorWithAnimation("positionCurrentRange", GaugeRange.MaxProperty, this.GetNetOpenPosition());
                    this.UpdateRangeBarIndicatorWithAnimation("positionOutsideHighRange", GaugeRange.MinProperty, this.GetNetOpenPosition());
                }
            }
        }

        private void UpdateRangeBarIndicatorWithAnimation(string RangeName, object RangeProperty, double RangeValue)
        {
            this.UpdateRangeBarIndicatorWithAnimation(RangeName, RangeProperty, RangeValue, RWPositionPnLControl.ANIMATION_INTERVAL);
        }

        /// <summary>
        /// Builds and starts one storyboard per bound, animating from the effective value to
        /// RangeValue, then writes RangeValue as the base value. Ticks refresh the bar indicator.
        /// Completion reruns the position color rules, so the color reflects the stored snapshot
        /// when each animation ends.
        /// </summary>
        private Storyboard UpdateRangeBarIndicatorWithAnimation(string RangeName, object RangeProperty, double RangeValue, int AnimationInterval)
        {
            Storyboard storyboard = new Storyboard();
            DependencyObject target = (DependencyObject)this.FindName(RangeName);
            DependencyProperty property = (DependencyProperty)RangeProperty;

            DoubleAnimation animation = new DoubleAnimation();
            animation.From = (double)target.GetValue(property);
            animation.To = RangeValue;
            animation.FillBehavior = FillBehavior.Stop;
            animation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, AnimationInterval));

            storyboard.CurrentTimeInvalidated += new EventHandler(OnRangeBarTimeLineUpdated);
            storyboard.Completed += new EventHandler(OnRangeBarAnimationCompleted);

            Storyboard.SetTargetName(animation, RangeName);
            Storyboard.SetTargetProperty(animation, new PropertyPath(RangeProperty));

            storyboard.Children.Add(animation);
            storyboard.Begin(this);
            // The end value is kept as the base value, so it stays once the animation stops.
            target.SetValue(property, RangeValue);

            return storyboard;
        }

        /// <summary>
        /// Collapses all four bounds to zero. Only the storyboard for the current range's Min
        /// triggers the second phase, since all four share the same duration.
        /// </summary>
        private void UpdateLowRangeBarIndicatorWithAnimation(int AnimationInterval)
        {
            Storyboard completeStoryboard = null;

            this.UpdateRangeBarIndicatorWithAnimation("positionOutsideLowRange", GaugeRange.MaxProperty, 0, AnimationInterval);
            completeStoryboard = this.UpdateRangeBarIndicatorWithAnimation("positionCurrentRange", GaugeRange.MinProperty, 0, AnimationInterval);
            this.UpdateRangeBarIndicatorWithAnimation("positionCurrentRange", GaugeRange.MaxProperty, 0, AnimationInterval);
            this.UpdateRangeBarIndicatorWithAnimation("positionOutsideHighRange", GaugeRange.MinProperty, 0, AnimationInterval);

            if (completeStoryboard != null)
            {
                completeStoryboard.Completed += new EventHandler(OnLowRangeBarAnimationCompleted);
            }
        }

        /// <summary>
        /// Extends the low side from zero to the position read at completion time, over the balance
        /// read at the same moment. A balance of 0 leaves both bounds at zero.
        /// </summary>
        private void OnLowRangeBarAnimationCompleted(object sender, EventArgs e)
        {
            if (this.animationBalanceInterval > 0)
            {
                this.UpdateRangeBarIndicatorWithAnimation("positionOutsideLowRange", GaugeRange.MaxProperty, this.GetNetOpenPosition(), this.animationBalanceInterval);
                this.UpdateRangeBarIndicatorWithAnimation("positionCurrentRange", GaugeRange.MinProperty, this.GetNetOpenPosition(), this.animationBalanceInterval);
            }
        }

        /// <summary>
        /// Mirror of the low case; the storyboard for the current range's Max triggers the second
        /// phase.
        /// </summary>
        private void UpdateHighRangeBarIndicatorWithAnimation(int AnimationInterval)
        {
            Storyboard completeStoryboard = null;

            this.UpdateRangeBarIndicatorWithAnimation("positionOutsideLowRange", GaugeRange.MaxProperty, 0, AnimationInterval);
            this.UpdateRangeBarIndicatorWithAnimation("positionCurrentRange", GaugeRange.MinProperty, 0, AnimationInterval);
            completeStoryboard = this.UpdateRangeBarIndicatorWithAnimation("positionCurrentRange", GaugeRange.MaxProperty, 0, AnimationInterval);
            this.UpdateRangeBarIndicatorWithAnimation("positionOutsideHighRange", GaugeRange.MinProperty, 0, AnimationInterval);

            if (completeStoryboard != null)
            {
                completeStoryboard.Completed += new EventHandler(OnHighRangeBarAnimationCompleted);
            }
        }

        /// <summary>
        /// Extends the current range's Max and the high outside range's Min from zero to the scaled
        /// position.
        /// </summary>
        private void OnHighRangeBarAnimationCompleted(object sender, EventArgs e)
        {
            if (this.animationBalanceInterval > 0)
            {
                this.UpdateRangeBarIndicatorWithAnimation("positionCurrentRange", GaugeRange.MaxProperty, this.GetNetOpenPosition(), this.animationBalanceInterval);
                this.UpdateRangeBarIndicatorWithAnimation("positionOutsideHighRange", GaugeRange.MinProperty, this.GetNetOpenPosition(), this.animationBalanceInterval);
            }
        }

        private void OnRangeBarTimeLineUpdated(object sender, EventArgs e)
        {
            this.UpdatePositionRangeBarIndicatorValue();
        }

        private void OnPositionCurrentRangeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.UpdatePositionRangeBarIndicatorValue();
        }

        private void OnRangeBarAnimationCompleted(object sender, EventArgs e)
        {
            this.UpdatePositionRangeColors();
            this.UpdatePositionRangeBarIndicatorValue();
        }
        #endregion
    }
}

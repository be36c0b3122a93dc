/*
 * Keeps the unrealized PnL gauge in step with the snapshot. The gauge has a marker, three
 * adjoining ranges split at zero and at the current value, a value label, and two bar indicators
 * set from the take-profit limits. UpdatePnL lays everything out at once. UpdatePnLWithAnimation
 * moves the marker, cross-fades the label and animates range bounds through storyboards built by
 * the four-argument helper. A move across zero runs in two phases, and pnlAnimationBalanceInterval
 * carries the second phase's time to a completion handler.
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
        #region PnL

        /// <summary>
        /// Lays out the gauge without animation. It reads the snapshot without a null check; Update
        /// calls it only after checking both rules and snapshot. Each chained assignment gives two
        /// neighbouring ranges one shared bound. For a PnL of -200, the low outside range and the
        /// current range meet at -200, and the current and high outside ranges meet at 0.
        /// </summary>
        private void UpdatePnL()
        {
            // Update PnL Range
            if (this.riskWarehouseSnapshotData.UnrealizedPnL < 0)
            {
                this.pnlOutsideLowRange.Max = this.pnlCurrentRange.Min = this.GetUnrealizedPnL();
                this.pnlCurrentRange.Max = this.pnlOutsideHighRange.Min = 0;
            }
            else
            {
                this.pnlOutsideLowRange.Max = this.pnlCurrentRange.Min = 0;
                this.pnlCurrentRange.Max = this.pnlOutsideHighRange.Min = this.GetUnrealizedPnL();
            }

            // Animation is off only for this assignment, so the marker jumps to the value; it is
            // turned back on for later calls to UpdatePnLWithAnimation.
            this.pnlMarker.IsAnimated = false;
            this.pnlMarker.Value = this.GetUnrealizedPnL();
            this.pnlMarker.IsAnimated = true;


            // The label sits at the clamped value, like the marker, but its text shows the
            // unclamped abbreviated PnL.
            ScaleObject.SetValue(this.currentUnrealizedPnLTextBlock, this.GetUnrealizedPnL());
            this.currentUnrealizedPnLTextBlock.Text = this.riskWarehouseSnapshotData.DisplayAbbreviatedUnrealizedPNL;

            this.UpdatePnLRangeColors();
            this.UpdatePnLRangeBarIndicatorValue();
        }

        /// <summary>
        /// Zero counts as positive here. Nothing changes until both rules and snapshot exist, and a
        /// missing resource leaves the brush null.
        /// </summary>
        private void UpdatePnLRangeColors()
        {
            if (this.riskWarehouseRules == null || this.riskWarehouseSnapshotData == null)
            {
                return;
            }

            bool normalRange = true;

            if (this.riskWarehouseSnapshotData.UnrealizedPnL < 0)
            {
                normalRange = false;
            }

            if (normalRange)
            {
                this.pnlCurrentRange.IndicatorBackground = Application.Current.Resources["mmRWPnLPositiveRangeColor"] as SolidColorBrush;
            }
            else
            {
                this.pnlCurrentRange.IndicatorBackground = Application.Current.Resources["mmRWPnLNegativeRangeColor"] as SolidColorBrush;
            }
        }

        /// <summary>
        /// The first assignment of each pair sets a value 0.1 below the limit, so the second is a
        /// real change of the indicator's value even when the limit has not moved. This runs on
        /// every storyboard tick and completion, and whenever the current range raises a change.
        /// </summary>
        private void UpdatePnLRangeBarIndicatorValue()
        {
            if (this.riskWarehouseRules == null)
            {
                return;
            }

            this.pnlBarIndicator.Value = (double)this.riskWarehouseRules.UnrealizedPnLTakeProfitLimit - 0.1;
            this.pnlBarIndicator.Value = (double)this.riskWarehouseRules.UnrealizedPnLTakeProfitLimit;
            this.pnlInnerBarIndicator.Value = (double)this.riskWarehouseRules.UnrealizedPnLTakeProfitDisplayLimit - 0.1;
            this.pnlInnerBarIndicator.Value = (double)this.riskWarehouseRules.UnrealizedPnLTakeProfitDisplayLimit;
        }

        /// <summary>
        /// The marker is set while IsAnimated is on, as UpdatePnL and Clear leave it, so it moves
        /// instead of jumping.
        /// </summary>
        private void UpdatePnLWithAnimation()
        {
            if (this.riskWarehouseRules == null || this.riskWarehouseSnapshotData == null)
            {
                return;
            }

            this.pnlMarker.Value = this.GetUnrealizedPnL();

            UpdatePnLRangeBarIndicatorWithAnimation();

            SolidColorBrush valueColor = Application.Current.Resources["mmRWPnLGaugeCurrentValueLabelColor"] as SolidColorBrush;

            // When there is no label brush, or the text would not change, the label is updated in
            // place with no fade.
            if (valueColor == null || this.currentUnrealizedPnLTextBlock.Text == this.riskWarehouseSnapshotData.DisplayAbbreviatedUnrealizedPNL)
            {
                ScaleObject.SetValue(this.currentUnrealizedPnLTextBlock, this.GetUnrealizedPnL());
                this.currentUnrealizedPnLTextBlock.Text = this.riskWarehouseSnapshotData.DisplayAbbreviatedUnrealizedPNL;
            }
            else
            {
                // Fade the value text into the gauge background color.
                this.currentUnrealizedPnLTextBlock.Foreground = new SolidColorBrush(valueColor.Color);

                // The brush assigned just above is a new instance, so this animation recolors only
                // this label and not the shared resource brush. Completion after 200 ms hands over
                // to OnCurrentPnLValueHidden.
                ColorAnimation valueAnimation = new ColorAnimation();
                valueAnimation.To = this.pnlGaugeBackColor.Color;
                valueAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, ANIMATION_SHORT_INTERVAL));
                valueAnimation.Completed += new EventHandler(this.OnCurrentPnLValueHidden);

                this.currentUnrealizedPnLTextBlock.Foreground.BeginAnimation(SolidColorBrush.ColorProperty, valueAnimation);
            }

            this.bigFigureTextBlock.Text = this.riskWarehouseSnapshotData.DisplayPositionRateBigFigure;
            this.pipsTextBlock.Text = this.riskWarehouseSnapshotData.DisplayPositionRatePips;
            this.fractionalPipsTextBlock.Text = this.riskWarehouseSnapshotData.DisplayPositionRateFractionalPips;
        }

        /// <summary>
        /// Second half of the cross-fade. While the label is drawn in the background color, it
        /// moves to the new value and takes the new text, then fades over 500 ms to the cached
        /// label color. It reads whichever snapshot is stored when the fade-out ends.
        /// </summary>
        private void OnCurrentPnLValueHidden(object sender, EventArgs e)
        {
            if (this.riskWarehouseSnapshotData == null)
            {
                return;
            }

            ScaleObject.SetValue(this.currentUnrealizedPnLTextBlock, this.GetUnrealizedPnL());
            this.currentUnrealizedPnLTextBlock.Text = this.riskWarehouseSnapshotData.DisplayAbbreviatedUnrealizedPNL;

            ColorAnimation valueAnimation = new ColorAnimation();
            valueAnimation.To = this.unrealizedPnLCurrentValueForeground.Color;
            valueAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, ANIMATION_INTERVAL));
            this.currentUnrealizedPnLTextBlock.Foreground.BeginAnimation(SolidColorBrush.ColorProperty, valueAnimation);
        }

        /// <summary>
        /// With no sign change, the four shared bounds animate straight to the new layout in 500
        /// ms. Crossing zero splits the 500 ms by the distance on each side of zero. An old current
        /// Max of 300 and a new value of -200 give 300 / 500 * 500 = 300 ms to collapse to zero,
        /// leaving 200 ms in pnlAnimationBalanceInterval to grow to -200.
        /// </summary>
        private void UpdatePnLRangeBarIndicatorWithAnimation()
        {
            if (this.riskWarehouseSnapshotData == null)
            {
                return;
            }

            // High - to - Low
            if (this.riskWarehouseSnapshotData.UnrealizedPnL < 0)
            {
                if (this.pnlCurrentRange.Max > 0)
                {
                    double percent = this.pnlCurrentRange.Max / (this.pnlCurrentRange.Max - this.GetUnrealizedPnL()) * ANIMATION_INTERVAL;
                    this.pnlAnimationBalanceInterval = ANIMATION_INTERVAL - (int)percent;
                    UpdatePnLLowRangeBarIndicatorWithAnimation((int)percent);
                }
                else
                {
                    this.UpdatePnLRangeBarIndicatorWithAnimation("pnlOutsideLowRange", GaugeRange.MaxProperty, this.GetUnrealizedPnL());
                    this.UpdatePnLRangeBarIndicatorWithAnimation("pnlCurrentRange", GaugeRange.MinProperty, this.GetUnrealizedPnL());
                    this.UpdatePnLRangeBarIndicatorWithAnimation("pnlCurrentRange", GaugeRange.MaxProperty, 0);
                    this.UpdatePnLRangeBarIndicatorWithAnimation("pnlOutsideHighRange", GaugeRange.MinProperty, 0);
                }
            }
            else
            {
                // Low - to - High
                if (this.pnlCurrentRange.Min < 0)
                {
                    // An old Min of -100 and a new value of 300 give 100 / 400 * 500 = 125 ms down
                    // to zero and 375 ms back out. A PnL of exactly 0 gives 500 ms and a balance
                    // of 0, so no second phase runs.
                    double percent = Math.Abs(this.pnlCurrentRange.Min) / (this.GetUnrealizedPnL() - this.pnlCurrentRange.Min) * ANIMATION_INTERVAL;
                    this.pnlAnimationBalanceInterval = ANIMATION_INTERVAL - (int)percent;
                    UpdatePnLHighRangeBarIndicatorWithAnimation((int)percent);
                }
                else
                {
                    this.UpdatePnLRangeBarIndicatorWithAnimation("pnlOutsideLowRange", GaugeRange.MaxProperty, 0);
                    this.UpdatePnLRangeBarIndicatorWithAnimation("pnlCurrentRange", GaugeRange.MinProperty, 0);
                    this.UpdatePnLRangeBarIndicatorWithAnimation("pnlCurrentRange", GaugeRange.MaxProperty, this.GetUnrealizedPnL());
                    this.UpdatePnLRangeBarIndicatorWithAnimation("pnlOutsideHighRange", GaugeRange.MinProperty, this.GetUnrealizedPnL());
                }
            }
        }

        private void UpdatePnLRangeBarIndicatorWithAnimation(string RangeName, object RangeProperty, double RangeValue)
        {
            this.UpdatePnLRangeBarIndicatorWithAnimation(RangeName, RangeProperty, RangeValue, RWPositionPnLControl.ANIMATION_INTERVAL);
        }

        /// <summary>
        /// Animates one bound of a named range to RangeValue and returns the started storyboard.
        /// The name must resolve in this control's name scope, and RangeProperty must be a
        /// DependencyProperty, because both are cast without checks. GetValue returns the animated
        /// value, so an interrupted move starts from where the bound is drawn.
        /// </summary>
        private Storyboard UpdatePnLRangeBarIndicatorWithAnimation(string RangeName, object RangeProperty, double RangeValue, int AnimationInterval)
        {
            Storyboard storyboard = new Storyboard();
            DependencyObject target = (DependencyObject)this.FindName(RangeName);
            DependencyProperty property = (DependencyProperty)RangeProperty;

            DoubleAnimation animation = new DoubleAnimation();
            animation.From = (double)target.GetValue(property);
            animation.To = RangeValue;
            // Stop drops the animated value when the timeline ends, so the base value written
            // below shows through.
            animation.FillBehavior = FillBehavior.Stop;
            animation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, AnimationInterval));

            storyboard.CurrentTimeInvalidated += new EventHandler(OnPnLRangeBarTimeLineUpdated);
            storyboard.Completed += new EventHandler(OnPnLRangeBarAnimationCompleted);

            Storyboard.SetTargetName(animation, RangeName);
            Storyboard.SetTargetProperty(animation, new PropertyPath(RangeProperty));

            storyboard.Children.Add(animation);
            storyboard.Begin(this);
            // The end value is kept as the base value, so it stays once the animation stops.
            target.SetValue(property, RangeValue);

            return storyboard;
        }

        /// <summary>
        /// First phase of a move below zero: all four bounds go to zero. Only the storyboard for
        /// the current range's Min gets the second-phase handler. All four share one duration, so
        /// its completion marks the end of the phase.
        /// </summary>
        private void UpdatePnLLowRangeBarIndicatorWithAnimation(int AnimationInterval)
        {
            Storyboard completeStoryboard = null;

            this.UpdatePnLRangeBarIndicatorWithAnimation("pnlOutsideLowRange", GaugeRange.MaxProperty, 0, AnimationInterval);
            completeStoryboard = this.UpdatePnLRangeBarIndicatorWithAnimation("pnlCurrentRange", GaugeRange.MinProperty, 0, AnimationInterval);
            this.UpdatePnLRangeBarIndicatorWithAnimation("pnlCurrentRange", GaugeRange.MaxProperty, 0, AnimationInterval);
            this.UpdatePnLRangeBarIndicatorWithAnimation("pnlOutsideHighRange", GaugeRange.MinProperty, 0, AnimationInterval);

            if (completeStoryboard != null)
            {
                completeStoryboard.Completed += new EventHandler(OnPnLLowRangeBarAnimationCompleted);
            }
        }

        /// <summary>
        /// Grows the low side from zero to the value over the balance time. Both the balance and
        /// the value are read when this fires, so an update made during the first phase changes
        /// them. A balance of 0 leaves both bounds at zero.
        /// </summary>
        private void OnPnLLowRangeBarAnimationCompleted(object sender, EventArgs e)
        {
            if (this.pnlAnimationBalanceInterval > 0)
            {
                this.UpdatePnLRangeBarIndicatorWithAnimation("pnlOutsideLowRange", GaugeRange.MaxProperty, this.GetUnrealizedPnL(), this.pnlAnimationBalanceInterval);
                this.UpdatePnLRangeBarIndicatorWithAnimation("pnlCurrentRange", GaugeRange.MinProperty, this.GetUnrealizedPnL(), this.pnlAnimationBalanceInterval);
            }
        }

        /// <summary>
        /// Same first phase for a move above zero; here the storyboard for the current range's Max
        /// starts the second phase.
        /// </summary>
        private void UpdatePnLHighRangeBarIndicatorWithAnimation(int AnimationInterval)
        {
            Storyboard completeStoryboard = null;

            this.UpdatePnLRangeBarIndicatorWithAnimation("pnlOutsideLowRange", GaugeRange.MaxProperty, 0, AnimationInterval);
            this.UpdatePnLRangeBarIndicatorWithAnimation("pnlCurrentRange", GaugeRange.MinProperty, 0, AnimationInterval);
            completeStoryboard = this.UpdatePnLRangeBarIndicatorWithAnimation("pnlCurrentRange", GaugeRange.MaxProperty, 0, AnimationInterval);
            this.UpdatePnLRangeBarIndicatorWithAnimation("pnlOutsideHighRange", GaugeRange.MinProperty, 0, AnimationInterval);

            if (completeStoryboard != null)
            {
                completeStoryboard.Completed += new EventHandler(this.OnPnLHighRangeBarAnimationCompleted);
            }
        }

        private void OnPnLHighRangeBarAnimationCompleted(object sender, EventArgs e)
        {
            if (this.pnlAnimationBalanceInterval > 0)
            {
                this.UpdatePnLRangeBarIndicatorWithAnimation("pnlCurrentRange", GaugeRange.MaxProperty, this.GetUnrealizedPnL(), this.pnlAnimationBalanceInterval);
                this.UpdatePnLRangeBarIndicatorWithAnimation("pnlOutsideHighRange", GaugeRange.MinProperty, this.GetUnrealizedPnL(), this.pnlAnimationBalanceInterval);
            }
        }

        private void OnPnLRangeBarTimeLineUpdated(object sender, EventArgs e)
        {
            this.UpdatePnLRangeBarIndicatorValue();
        }

        private void OnPnlCurrentRangeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.UpdatePnLRangeBarIndicatorValue();
        }

        private void OnPnLRangeBarAnimationCompleted(object sender, EventArgs e)
        {
            this.UpdatePnLRangeColors();
            this.UpdatePnLRangeBarIndicatorValue();
        }
        #endregion
    }
}

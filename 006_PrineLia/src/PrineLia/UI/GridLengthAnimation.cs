/*
 * Animates a GridLength property, such as a grid column width or row height, by interpolating
 * between the From and To dependency properties that the static constructor registers. The
 * animation system calls GetCurrentValue on each tick, passing a clock whose progress runs from 0
 * to 1. The result is always a Star-unit length, whatever unit From and To carry.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace PrineLia.UI
{
    /// <summary>
    /// Animation used to dynamically change a Grid pane's column width or row height value.
    /// </summary>
    public class GridLengthAnimation : AnimationTimeline
    {
        public static readonly DependencyProperty FromProperty;
        public static readonly DependencyProperty ToProperty;

        /// <summary>
        /// Initialize GridLengthAnimation dependency properties
        /// </summary>
        static GridLengthAnimation()
        {
            GridLengthAnimation.FromProperty = DependencyProperty.Register("From", typeof(GridLength),
              typeof(GridLengthAnimation));

            GridLengthAnimation.ToProperty = DependencyProperty.Register("To", typeof(GridLength),
              typeof(GridLengthAnimation));
        }

        /// <summary>
        /// Limits this animation to GridLength-typed target properties.
        /// </summary>
        public override Type TargetPropertyType
        {
            get
            {
                return typeof(GridLength);
            }
        }

        /// <summary>
        /// Freezable cloning and freezing need this override to create a fresh instance.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }

        /// <summary>
        /// The initial animation size.
        /// </summary>
        public GridLength From
        {
            get
            {
                return (GridLength)GetValue(GridLengthAnimation.FromProperty);
            }
            set
            {
                SetValue(GridLengthAnimation.FromProperty, value);
            }
        }

        /// <summary>
        /// The final animation size.
        /// </summary>
        public GridLength To
        {
            get
            {
                return (GridLength)GetValue(GridLengthAnimation.ToProperty);
            }
            set
            {
                SetValue(GridLengthAnimation.ToProperty, value);
            }
        }

        /// <summary>
        /// Automatically is called to update the animation value
        /// </summary>
        /// <param name="defaultOriginValue"></param>
        /// <param name="defaultDestinationValue"></param>
        /// <param name="animationClock"></param>
        /// <returns></returns>
        public override object GetCurrentValue(object defaultOriginValue, 
          object defaultDestinationValue, AnimationClock animationClock)
        {
            // Only the numeric Value of From and To is read, so their unit types are dropped, and
            // defaultOriginValue and defaultDestinationValue are ignored.
            double fromVal = ((GridLength)GetValue(GridLengthAnimation.FromProperty)).Value;
            double toVal = ((GridLength)GetValue(GridLengthAnimation.ToProperty)).Value;

            // Both branches give the same linear interpolation from fromVal toward toVal. For
            // example, with From 4, To 1 and progress 0.25, the result is 0.75*3+1 = 3.25. With
            // From 1 and To 4, it is 0.25*3+1 = 1.75.
            if (fromVal > toVal)
                return new GridLength((1 - animationClock.CurrentProgress.Value) * 
                  (fromVal - toVal) + toVal, GridUnitType.Star);
            else
                return new GridLength(animationClock.CurrentProgress.Value * 
                  (toVal - fromVal) + fromVal, GridUnitType.Star);
        }
    }
}

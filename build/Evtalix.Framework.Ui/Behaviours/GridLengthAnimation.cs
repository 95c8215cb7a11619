/*
 * Animation timeline that produces GridLength values moving from From to To as the clock
 * progresses, so grid row or column sizes can be animated.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Evtalix.Framework.Ui.Behaviours
{
    public class GridLengthAnimation : AnimationTimeline
    {
        public static readonly DependencyProperty FromProperty;
        public static readonly DependencyProperty ToProperty;


        static GridLengthAnimation()
        {
            FromProperty = DependencyProperty.Register("From", typeof (GridLength),
                typeof (GridLengthAnimation));

            ToProperty = DependencyProperty.Register("To", typeof (GridLength),
                typeof (GridLengthAnimation));
        }


        public override Type TargetPropertyType => typeof (GridLength);


        /// <summary>
        /// Freezable needs this factory to create copies of the animation.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }


        public GridLength From
        {
            get { return (GridLength) GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }


        public GridLength To
        {
            get { return (GridLength) GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }


        /// <summary>
        /// Only the numeric Value of From and To is used, the default origin and destination are
        /// ignored, and the result is always in pixels. Both branches compute the same linear
        /// interpolation. For example, From 100, To 200 at progress 0.25 gives 125, and From 200,
        /// To 100 at 0.25 gives 0.75×100+100 = 175.
        /// </summary>
        public override object GetCurrentValue(object defaultOriginValue,
            object defaultDestinationValue, AnimationClock animationClock)
        {
            double fromVal = ((GridLength) GetValue(FromProperty)).Value;
            double toVal = ((GridLength) GetValue(ToProperty)).Value;

            if (fromVal > toVal)
                return new GridLength((1 - animationClock.CurrentProgress.Value)*(fromVal - toVal) + toVal,
                    GridUnitType.Pixel);
            else
                return new GridLength((animationClock.CurrentProgress.Value)*(toVal - fromVal) + fromVal,
                    GridUnitType.Pixel);
        }
    }
}

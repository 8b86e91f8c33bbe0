/*
 * Places each child at its attached Bounds rectangle, scaled by one shared factor so the union of
 * all Bounds fills 90% of the arranged size on its limiting axis. It then centers that group with
 * a translation on the canvas's own RenderTransform. The base Canvas arrange runs first, and the
 * size it returns drives the scale. Each child's Canvas.Left, Top, Width and Height are then
 * overwritten from its Bounds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvteTo.Horizon.Client.Remote.Controls
{
    public class AutofitCanvas : Canvas
    {
        public static readonly DependencyProperty BoundsProperty = DependencyProperty.RegisterAttached("Bounds", typeof(Rect), typeof(AutofitCanvas));

        public static Rect GetBounds(DependencyObject dp)
        {
            return (Rect)dp.GetValue(BoundsProperty);
        }

        public static void SetBounds(DependencyObject dp, Rect value)
        {
            dp.SetValue(BoundsProperty, value);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var size = base.ArrangeOverride(arrangeSize);

            // Returns before the Min and Max calls, which would throw on an empty sequence.
            if (InternalChildren?.Count == 0)
            {
                return size;
            }

            // find min bounds
            double minLeft = Children.OfType<UIElement>().Min((UIElement e) => ((Rect)e.GetValue(BoundsProperty)).Left);
            double minTop = Children.OfType<UIElement>().Min((UIElement e) => ((Rect)e.GetValue(BoundsProperty)).Top);
            double maxRight = Children.OfType<UIElement>().Max((UIElement e) => ((Rect)e.GetValue(BoundsProperty)).Right);
            double maxBottom = Children.OfType<UIElement>().Max((UIElement e) => ((Rect)e.GetValue(BoundsProperty)).Bottom);
            double widthOfGroup = maxRight - minLeft;
            double heightOfGroup = maxBottom - minTop;

            // Example: a size of 200×100 and Bounds spanning (0,0) to (400,100) give min(0.5, 1) ×
            // 0.9 = 0.45.
            var ratio = Math.Min(size.Width / widthOfGroup, size.Height / heightOfGroup) * 0.9;

            var group = new TransformGroup();
            // Centers the scaled group: with the numbers above, X = 100 − 400 × 0.45 × 0.5 = 10
            // and Y = 50 − 100 × 0.45 × 0.5 = 27.5, so a 180×45 group sits centered in 200×100.
            group.Children.Add(new TranslateTransform(size.Width * 0.5 - ((maxRight + minLeft) * ratio * 0.5), size.Height * 0.5 - ((maxBottom + minTop) * ratio * 0.5)));
            RenderTransform = group;

            foreach (UIElement elem in this.Children)
            {
                Rect bounds = (Rect)elem.GetValue(BoundsProperty);
                elem.SetValue(LeftProperty, bounds.Left * ratio);
                elem.SetValue(TopProperty, bounds.Top * ratio);
                elem.SetValue(WidthProperty, bounds.Width * ratio);
                elem.SetValue(HeightProperty, bounds.Height * ratio);
            }

            return size;
        }
    }
}

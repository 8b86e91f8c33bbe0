/*
 * Adorner that hosts one UIElement as its only visual child and stretches it over the adorner's
 * full size. The Child setter keeps the visual-child registration in step with the field.
 * VisualChildrenCount and GetVisualChild report exactly that one child, or none when it is null.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace EvteTo.Horizon.Client.Remote.Controls
{
    public class ContentAdorner : Adorner
    {
        private UIElement child;

        public ContentAdorner(UIElement adornedElement, UIElement childElement) : base(adornedElement)
        {
            // Null is rejected here, although the Child setter itself accepts null.
            this.Child = childElement ?? throw new ArgumentNullException(nameof(childElement));
        }

        public UIElement Child {
            get { return this.child; }
            set {
                if (this.child != value)
                {
                    if (this.child != null)
                    {
                        // The old child is detached from this adorner's visual children before the
                        // new one is added.
                        this.RemoveVisualChild(this.child);
                    }

                    this.child = value;

                    if (this.child != null)
                    {
                        this.AddVisualChild(this.child);
                    }
                }
            }
        }

        protected override int VisualChildrenCount => this.child == null ? 0 : 1;

        protected override Visual GetVisualChild(int index)
        {
            if (index == 0 && this.child != null)
            {
                return this.child;
            }

            throw new ArgumentOutOfRangeException(nameof(index));
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            this.child?.Measure(availableSize);
            // Claims all of the available size, whatever size the child wants.
            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            this.child?.Arrange(new Rect(default(Point), finalSize));
            return finalSize;
        }
    }
}

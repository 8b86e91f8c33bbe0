using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace EvteTo.Horizon.Client.Controls.Extensions
{
    public static class TreeExtensions
    {
        /// <summary>
        /// The element itself or its nearest ancestor of type T; the visual parent is preferred,
        /// the logical parent is used where there is none. Null when d is null or none matches.
        /// </summary>
        public static T FindAncestorOrSelf<T>(this DependencyObject d) where T : DependencyObject
        {
            var current = d;
            while (current != null)
            {
                if (current is T match)
                {
                    return match;
                }

                var parent = current is Visual || current is Visual3D ? VisualTreeHelper.GetParent(current) : null;
                current = parent ?? LogicalTreeHelper.GetParent(current);
            }

            return null;
        }

        /// <summary>
        /// The first visual descendant of type T, breadth-first; d itself is not considered.
        /// </summary>
        public static T FindDescendant<T>(this DependencyObject d) where T : DependencyObject
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(d);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (!(current is Visual || current is Visual3D))
                {
                    continue;
                }

                var count = VisualTreeHelper.GetChildrenCount(current);
                for (var i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    if (child is T match)
                    {
                        return match;
                    }

                    queue.Enqueue(child);
                }
            }

            return null;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Extensions
{
    public static class GeometryExtensions
    {
        /// <summary>
        /// Scales the rectangle in place about its centre.
        /// </summary>
        public static void CenterScale(ref this Rect rect, double scaleX, double scaleY)
        {
            var center = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            rect.Width *= scaleX;
            rect.Height *= scaleY;
            rect.X = center.X - rect.Width / 2;
            rect.Y = center.Y - rect.Height / 2;
        }

        /// <summary>
        /// A rectangle of the given size centred in this one.
        /// </summary>
        public static Rect Center(this Rect rect, double width, double height)
        {
            return new Rect(rect.X + (rect.Width - width) / 2, rect.Y + (rect.Height - height) / 2, width, height);
        }

        public static int ToInt32(this double value) => (int)Math.Round(value);

        /// <summary>
        /// The union of the monitors' bounds.
        /// </summary>
        public static Rect GetBounds(this IEnumerable<IMonitor> monitors)
        {
            return monitors.Select(m => m.Bounds).Aggregate(Rect.Empty, Rect.Union);
        }
    }
}

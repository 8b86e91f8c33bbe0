/*
 * Converts between logical units and device pixels by multiplying by, or dividing by, a DpiScale's
 * per-axis factors. For example, at scale 1.5 a 100 x 50 logical size becomes 150 x 75 pixels.
 */
using System.Windows;
using System.Windows.Media;

namespace EvteTo.Horizon.Client.Controls.Extensions
{
    /// <summary>
    /// Conversions between logical units (1/96 inch) and device pixels.
    /// </summary>
    public static class DpiAwareness
    {
        public static Size LogicalToDeviceUnits(Size size, DpiScale dpi)
            => new Size(size.Width * dpi.DpiScaleX, size.Height * dpi.DpiScaleY);

        public static Vector LogicalToDeviceUnits(Vector vector, DpiScale dpi)
            => new Vector(vector.X * dpi.DpiScaleX, vector.Y * dpi.DpiScaleY);

        /// <summary>
        /// Uses the DPI of the monitor the visual is on.
        /// </summary>
        public static Point DeviceToLogicalUnits(Visual visual, Point point)
        {
            var dpi = VisualTreeHelper.GetDpi(visual);
            return new Point(point.X / dpi.DpiScaleX, point.Y / dpi.DpiScaleY);
        }

        public static Rect DeviceToLogicalUnits(this Rect rect, DpiScale dpi)
        {
            // Rect.Empty has negative infinite width and height, which the Rect constructor would
            // reject, so it is returned unchanged.
            if (rect.IsEmpty)
            {
                return rect;
            }

            return new Rect(rect.X / dpi.DpiScaleX, rect.Y / dpi.DpiScaleY, rect.Width / dpi.DpiScaleX, rect.Height / dpi.DpiScaleY);
        }
    }
}

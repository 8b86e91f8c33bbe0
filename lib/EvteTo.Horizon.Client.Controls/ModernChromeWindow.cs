using System.Windows;

namespace EvteTo.Horizon.Client.Controls
{
    public class ModernChromeWindow : Window
    {
        /// <summary>
        /// The system resize frame of a sizable window, in logical units (width of the vertical
        /// borders x height of the horizontal borders).
        /// </summary>
        public static Size LogicalResizeBorder
            => new Size(SystemParameters.ResizeFrameVerticalBorderWidth, SystemParameters.ResizeFrameHorizontalBorderHeight);
    }
}

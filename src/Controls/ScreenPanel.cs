/*
 * Shows a single content element in one of two template parts: a Border for windowed display, or a
 * Canvas holding one Border per monitor when Screens has any entries. LayoutContent picks the mode
 * and runs after the template applies, after SetContent, and after Screens changes once the
 * control is loaded. Each mode first empties the other's part, so the content never sits in both.
 * In fullscreen mode each monitor's border is placed relative to the combined screen bounds, and
 * the content goes into the first border with a scale transform. If a template part is missing,
 * the steps that use it do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.Extensions;

namespace EvteTo.Horizon.Client.Remote.Controls
{
    [TemplatePart(Name = "WindowedRoot", Type = typeof(Border))]
    [TemplatePart(Name = "FullscreenRoot", Type = typeof(Canvas))]
    public class ScreenPanel : Control
    {
        public static readonly DependencyProperty ScreensProperty = DependencyProperty.Register("Screens", typeof(IEnumerable<IMonitor>), typeof(ScreenPanel), new FrameworkPropertyMetadata(null, (d, e) => { ((ScreenPanel)d).OnScreensChanged(e); }));

        static ScreenPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScreenPanel), new FrameworkPropertyMetadata(typeof(ScreenPanel)));
        }

        public IEnumerable<IMonitor> Screens {
            get => (IEnumerable<IMonitor>)GetValue(ScreensProperty);
            set => SetValue(ScreensProperty, value);
        }

        private void OnScreensChanged(DependencyPropertyChangedEventArgs e)
        {
            // Before loading, the new value is only stored; OnApplyTemplate and SetContent call
            // LayoutContent themselves.
            if (IsLoaded)
            {
                LayoutContent();
            }
        }

        private void LayoutContent()
        {
            if (Content == null)
            {
                ClearWindowedElements();
                ClearFullscreenElements();
                // With no content, the panel takes no layout space.
                Visibility = Visibility.Collapsed;
                return;
            }

            Visibility = Visibility.Visible;
            if (Screens?.Any() == true)
            {
                LayoutFullscreen();
            }
            else
            {
                LayoutWindowed();
            }
        }

        private void LayoutWindowed()
        {
            ClearFullscreenElements();
            // Removes the scale transform left behind by fullscreen layout.
            Content.ClearValue(RenderTransformProperty);
            if (WindowedRoot != null)
            {
                WindowedRoot.Child = Content;
            }
        }

        private void LayoutFullscreen()
        {
            ClearWindowedElements();
            ClearFullscreenElements();

            if (FullscreenRoot == null)
            {
                return;
            }

            // Ensure we have at least one screen to scale to
            if (Screens?.Any() != true)
            {
                return;
            }

            // All dimensions are in device-independent device units, as we need the greatest precision while calculating.
            var dpi = VisualTreeHelper.GetDpi(this);
            // The left and top of these combined bounds serve as the canvas origin for the offsets
            // below.
            var screenBounds = Screens.GetBounds().DeviceToLogicalUnits(dpi);
            foreach (var screen in Screens)
            {
                var screenBoundsForScreen = screen.Bounds.DeviceToLogicalUnits(dpi);
                // create a screen overlay for each
                var fsWindow = new Border()
                {
                    Width = screenBoundsForScreen.Width,
                    Height = screenBoundsForScreen.Height
                };

                // Example: with a DPI scale of 1, combined bounds starting at x = −1920 and a
                // monitor starting at 0 place that monitor's border at Canvas.Left 1920.
                fsWindow.SetValue(Canvas.LeftProperty, screenBoundsForScreen.Left - screenBounds.Left);
                fsWindow.SetValue(Canvas.TopProperty, screenBoundsForScreen.Top - screenBounds.Top);

                FullscreenRoot.Children.Add(fsWindow);
            }

            double winScaleForView = Screens.First().Scale;
            // Index 0 is the border built for the first monitor, because borders are added in the
            // same enumeration order and the check above ensures at least one exists.
            var fsPanel = (Border)FullscreenRoot.Children[0];
            // The first monitor's Scale is divided by this control's DPI scale and applied around
            // the border's center; for example, Scale 2 at a DPI scale of 1.25 gives a factor of
            // 1.6 on each axis.
            Content.SetValue(RenderTransformProperty, new ScaleTransform(winScaleForView / dpi.DpiScaleX, winScaleForView / dpi.DpiScaleY, fsPanel.Width / 2, fsPanel.Height / 2));
            fsPanel.Child = Content;
        }

        private void ClearWindowedElements()
        {
            if (WindowedRoot == null)
            {
                return;
            }

            WindowedRoot.Child = null;
        }

        private void ClearFullscreenElements()
        {
            if (FullscreenRoot == null)
            {
                return;
            }

            // Each border's Child is cleared before the borders are removed, which detaches
            // Content so it can take another parent; the cast expects only the borders that
            // LayoutFullscreen adds.
            foreach (Border child in FullscreenRoot.Children)
            {
                child.Child = null;
            }

            FullscreenRoot.Children.Clear();
            FullscreenRoot.InvalidateVisual();
        }

        private UIElement Content { get; set; }
        private Border WindowedRoot { get; set; }
        private Canvas FullscreenRoot { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.WindowedRoot = this.GetTemplateChild("WindowedRoot") as System.Windows.Controls.Border;
            this.FullscreenRoot = this.GetTemplateChild("FullscreenRoot") as System.Windows.Controls.Canvas;
            LayoutContent();
        }

        public void SetContent(UIElement content)
        {
            Content = content;
            LayoutContent();
        }
    }
}

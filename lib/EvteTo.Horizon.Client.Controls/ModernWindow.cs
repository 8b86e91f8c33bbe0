/*
 * A WPF window that adds fullscreen switching and finer control over resizing and the caption
 * buttons. Setting IsFullscreen saves the state and normal bounds in WindowedState and
 * WindowedBounds, strips the frame and moves the window to FullscreenBounds; clearing it brings
 * back the frame, then the bounds, then the state. ResizeMode is derived from IsFullscreen,
 * IsResizable and CanResize. The Win32 minimize and maximize box styles are rewritten from
 * ResizeMode and the two button flags whenever WPF may have reset them. Bounds take effect only
 * through the window handle.
 */
using System;
using System.Windows;
using EvteTo.Horizon.Client.Controls.Extensions;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace EvteTo.Horizon.Client.Controls
{
    public class ModernWindow : ModernChromeWindow
    {
        /// <summary>
        /// IsResizable and CanResize must both be true, and the window not fullscreen, for
        /// ResizeMode to allow resizing.
        /// </summary>
        public static readonly DependencyProperty IsResizableProperty = DependencyProperty.Register(
            nameof(IsResizable), typeof(bool), typeof(ModernWindow), new PropertyMetadata(true, OnResizeChanged));

        public static readonly DependencyProperty CanResizeProperty = DependencyProperty.Register(
            nameof(CanResize), typeof(bool), typeof(ModernWindow), new PropertyMetadata(true, OnResizeChanged));

        /// <summary>
        /// These flags only narrow WPF's own rule: a button enabled here is still hidden when
        /// ResizeMode rules it out.
        /// </summary>
        public static readonly DependencyProperty IsMinButtonEnabledProperty = DependencyProperty.Register(
            nameof(IsMinButtonEnabled), typeof(bool), typeof(ModernWindow), new PropertyMetadata(true, OnButtonsChanged));

        public static readonly DependencyProperty IsMaxButtonEnabledProperty = DependencyProperty.Register(
            nameof(IsMaxButtonEnabled), typeof(bool), typeof(ModernWindow), new PropertyMetadata(true, OnButtonsChanged));

        /// <summary>
        /// Toggling enters or leaves fullscreen at once; a window without a handle still records
        /// its state, and its fullscreen bounds are applied in OnSourceInitialized.
        /// </summary>
        public static readonly DependencyProperty IsFullscreenProperty = DependencyProperty.Register(
            nameof(IsFullscreen), typeof(bool), typeof(ModernWindow), new PropertyMetadata(false, OnIsFullscreenChanged));

        /// <summary>Device pixels.</summary>
        public static readonly DependencyProperty FullscreenBoundsProperty = DependencyProperty.Register(
            nameof(FullscreenBounds), typeof(Rect), typeof(ModernWindow), new PropertyMetadata(Rect.Empty, OnFullscreenBoundsChanged));

        /// <summary>Device pixels; Rect.Empty until remembered or set.</summary>
        public static readonly DependencyProperty WindowedBoundsProperty = DependencyProperty.Register(
            nameof(WindowedBounds), typeof(Rect), typeof(ModernWindow), new PropertyMetadata(Rect.Empty));

        /// <summary>
        /// Saved by EnterFullscreen and reapplied by ExitFullscreen, so a window that was maximized
        /// before fullscreen comes back maximized.
        /// </summary>
        public static readonly DependencyProperty WindowedStateProperty = DependencyProperty.Register(
            nameof(WindowedState), typeof(WindowState), typeof(ModernWindow), new PropertyMetadata(WindowState.Normal));

        static ModernWindow()
        {
            // A transparent window must be frameless, or WPF refuses to create its handle.
            AllowsTransparencyProperty.OverrideMetadata(typeof(ModernWindow), new FrameworkPropertyMetadata(false, OnAllowsTransparencyChanged));
        }

        public bool IsResizable
        {
            get => (bool)GetValue(IsResizableProperty);
            set => SetValue(IsResizableProperty, value);
        }

        public bool CanResize
        {
            get => (bool)GetValue(CanResizeProperty);
            set => SetValue(CanResizeProperty, value);
        }

        public bool IsMinButtonEnabled
        {
            get => (bool)GetValue(IsMinButtonEnabledProperty);
            set => SetValue(IsMinButtonEnabledProperty, value);
        }

        public bool IsMaxButtonEnabled
        {
            get => (bool)GetValue(IsMaxButtonEnabledProperty);
            set => SetValue(IsMaxButtonEnabledProperty, value);
        }

        public bool IsFullscreen
        {
            get => (bool)GetValue(IsFullscreenProperty);
            set => SetValue(IsFullscreenProperty, value);
        }

        public Rect FullscreenBounds
        {
            get => (Rect)GetValue(FullscreenBoundsProperty);
            set => SetValue(FullscreenBoundsProperty, value);
        }

        public Rect WindowedBounds
        {
            get => (Rect)GetValue(WindowedBoundsProperty);
            set => SetValue(WindowedBoundsProperty, value);
        }

        public WindowState WindowedState
        {
            get => (WindowState)GetValue(WindowedStateProperty);
            set => SetValue(WindowedStateProperty, value);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The handle and its styles exist only from here on, so the button boxes and any
            // fullscreen set before showing are applied now.
            UpdateWindowButtons();
            if (IsFullscreen)
            {
                this.SetWindowPos(FullscreenBounds);
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // WPF rewrites the min/max boxes from ResizeMode whenever it restyles the window.
            if (e.Property == ResizeModeProperty || e.Property == WindowStyleProperty)
            {
                UpdateWindowButtons();
            }
        }

        private static void OnAllowsTransparencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only turning transparency on forces the style; turning it off leaves WindowStyle as
            // it is.
            if ((bool)e.NewValue)
            {
                ((Window)d).WindowStyle = WindowStyle.None;
            }
        }

        private static void OnResizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((ModernWindow)d).UpdateResizeMode();

        private static void OnButtonsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((ModernWindow)d).UpdateWindowButtons();

        private static void OnIsFullscreenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (ModernWindow)d;
            if ((bool)e.NewValue)
            {
                window.EnterFullscreen();
            }
            else
            {
                window.ExitFullscreen();
            }
        }

        private static void OnFullscreenBoundsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (ModernWindow)d;
            if (window.IsFullscreen)
            {
                window.SetWindowPos((Rect)e.NewValue);
            }
        }

        private void UpdateResizeMode()
        {
            // When the value changes, OnPropertyChanged sees ResizeModeProperty and refreshes the
            // caption buttons as well.
            ResizeMode = IsFullscreen || !IsResizable || !CanResize ? ResizeMode.NoResize : ResizeMode.CanResize;
        }

        private void EnterFullscreen()
        {
            // The state is saved before it is forced to Normal below; WindowedBounds already set
            // by a caller is kept, so a preset restore position wins.
            WindowedState = WindowState;
            if (WindowedBounds.IsEmpty)
            {
                WindowedBounds = GetNormalDeviceBounds();
            }

            WindowStyle = WindowStyle.None;
            UpdateResizeMode();
            // Leaving the maximized or minimized state before the move lets the explicit
            // fullscreen bounds take effect.
            WindowState = WindowState.Normal;
            this.SetWindowPos(FullscreenBounds);
        }

        private void ExitFullscreen()
        {
            // A transparent window must stay frameless, so the border comes back only without
            // transparency.
            WindowStyle = AllowsTransparency ? WindowStyle.None : WindowStyle.SingleBorderWindow;
            UpdateResizeMode();
            // When no bounds were saved, for example because fullscreen began before the window
            // had a handle, the window stays where fullscreen put it.
            if (!WindowedBounds.IsEmpty)
            {
                this.SetWindowPos(WindowedBounds);
                // Used once: the next fullscreen remembers wherever the window is then.
                WindowedBounds = Rect.Empty;
            }

            // The state is restored after the bounds, so a saved Maximized state maximizes from
            // the restored normal bounds.
            WindowState = WindowedState;
        }

        /// <summary>
        /// The bounds the window has (or returns to, when maximized or minimized) in its normal
        /// state, in device pixels; Rect.Empty without a handle.
        /// </summary>
        private Rect GetNormalDeviceBounds()
        {
            // For a maximized or minimized window GetWindowRect gives the current bounds rather
            // than the normal ones, so RestoreBounds is used instead.
            if (WindowState == WindowState.Normal || RestoreBounds.IsEmpty)
            {
                return this.GetWindowRect();
            }

            var dpi = System.Windows.Media.VisualTreeHelper.GetDpi(this);
            // RestoreBounds is in logical units; at scale 1.25 a restore location of (80, 40)
            // becomes (100, 50) in device pixels.
            var location = DpiAwareness.LogicalToDeviceUnits((Vector)RestoreBounds.Location, dpi);
            var size = DpiAwareness.LogicalToDeviceUnits(RestoreBounds.Size, dpi);
            return new Rect((Point)location, size);
        }

        private void UpdateWindowButtons()
        {
            var hwnd = (HWND)this.Handle();
            if (hwnd.IsNull)
            {
                return;
            }

            var style = (WINDOW_STYLE)PInvoke.GetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_STYLE);
            // Same rule WPF applies for ResizeMode, narrowed by the two properties.
            var showMin = IsMinButtonEnabled && ResizeMode != ResizeMode.NoResize;
            // For example, ResizeMode.CanMinimize shows the minimize box but not the maximize box
            // even when IsMaxButtonEnabled is true, and NoResize shows neither.
            var showMax = IsMaxButtonEnabled && (ResizeMode == ResizeMode.CanResize || ResizeMode == ResizeMode.CanResizeWithGrip);
            // Both boxes are cleared and then re-added from the rule above, so every other style
            // bit is kept.
            var newStyle = style & ~(WINDOW_STYLE.WS_MINIMIZEBOX | WINDOW_STYLE.WS_MAXIMIZEBOX);
            if (showMin)
            {
                newStyle |= WINDOW_STYLE.WS_MINIMIZEBOX;
            }
            if (showMax)
            {
                newStyle |= WINDOW_STYLE.WS_MAXIMIZEBOX;
            }

            // The style is written only when it changed, which avoids a frame refresh on each
            // unrelated property change.
            if (newStyle != style)
            {
                PInvoke.SetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_STYLE, (int)newStyle);
                // SWP_FRAMECHANGED makes Windows redraw the non-client area so the new caption
                // buttons show; the other flags leave position, size, z-order and activation
                // alone.
                PInvoke.SetWindowPos(hwnd, HWND.Null, 0, 0, 0, 0,
                    SET_WINDOW_POS_FLAGS.SWP_NOMOVE | SET_WINDOW_POS_FLAGS.SWP_NOSIZE | SET_WINDOW_POS_FLAGS.SWP_NOZORDER |
                    SET_WINDOW_POS_FLAGS.SWP_NOACTIVATE | SET_WINDOW_POS_FLAGS.SWP_FRAMECHANGED);
            }
        }
    }
}

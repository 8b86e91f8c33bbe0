using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dwm;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.UI.WindowsAndMessaging;

namespace EvteTo.Horizon.Client.Controls.Extensions
{
    /// <summary>
    /// Win32 helpers for WPF windows. Rects and points named "device" are in device pixels
    /// (screen coordinates); every call is a no-op (or returns Rect.Empty) when the window has no handle.
    /// </summary>
    public static class WindowExtensions
    {
        // Windows seen with a handle; one whose handle is gone since has been closed.
        private static readonly ConditionalWeakTable<Window, object> HadHandle = new ConditionalWeakTable<Window, object>();

        public static IntPtr Handle(this Window window)
        {
            if (window == null)
            {
                return IntPtr.Zero;
            }

            var handle = new WindowInteropHelper(window).Handle;
            if (handle != IntPtr.Zero)
            {
                HadHandle.AddOrUpdate(window, null);
            }

            return handle;
        }

        /// <summary>
        /// Creates the window's handle without showing it, and returns it.
        /// </summary>
        public static IntPtr EnsureHandle(this Window window)
        {
            new WindowInteropHelper(window).EnsureHandle();
            return window.Handle();
        }

        public static bool IsWindow(this Window window)
        {
            var handle = window.Handle();
            return handle != IntPtr.Zero && PInvoke.IsWindow((HWND)handle);
        }

        /// <summary>
        /// True for null, and for a window whose handle has been destroyed (it was closed). A
        /// window that never had a handle is not disposed.
        /// </summary>
        public static bool IsDisposed(this Window window)
        {
            if (window == null)
            {
                return true;
            }

            var handle = window.Handle();
            if (handle != IntPtr.Zero)
            {
                return !PInvoke.IsWindow((HWND)handle);
            }

            return HadHandle.TryGetValue(window, out _);
        }

        public static void SafeSetVisibility(this Window window, Visibility visibility)
        {
            if (window.IsDisposed())
            {
                return;
            }

            window.Visibility = visibility;
        }

        public static void SetWindowPos(this Window window, Rect deviceBounds)
        {
            var hwnd = (HWND)window.Handle();
            if (hwnd.IsNull || deviceBounds.IsEmpty)
            {
                return;
            }

            PInvoke.SetWindowPos(hwnd, HWND.Null, Round(deviceBounds.X), Round(deviceBounds.Y), Round(deviceBounds.Width), Round(deviceBounds.Height),
                SET_WINDOW_POS_FLAGS.SWP_NOZORDER | SET_WINDOW_POS_FLAGS.SWP_NOACTIVATE);
        }

        /// <summary>
        /// Sets the bounds the window has in its normal (restored) state, e.g. while maximized.
        /// </summary>
        public static void SetWindowPlacement(this Window window, Rect deviceBounds)
        {
            var hwnd = (HWND)window.Handle();
            if (hwnd.IsNull || deviceBounds.IsEmpty)
            {
                return;
            }

            var placement = new WINDOWPLACEMENT { length = (uint)Marshal.SizeOf<WINDOWPLACEMENT>() };
            if (!PInvoke.GetWindowPlacement(hwnd, ref placement))
            {
                return;
            }

            // rcNormalPosition is in workspace coordinates: relative to the work area of the
            // window's monitor, not to the screen.
            var offset = new Vector();
            if (TryGetMonitorInfo(hwnd, out var info))
            {
                offset = new Vector(info.rcWork.left - info.rcMonitor.left, info.rcWork.top - info.rcMonitor.top);
            }

            var left = Round(deviceBounds.X - offset.X);
            var top = Round(deviceBounds.Y - offset.Y);
            placement.rcNormalPosition = new RECT(left, top, left + Round(deviceBounds.Width), top + Round(deviceBounds.Height));
            PInvoke.SetWindowPlacement(hwnd, in placement);
        }

        public static void RestoreWindow(this Window window)
        {
            var hwnd = (HWND)window.Handle();
            if (!hwnd.IsNull)
            {
                PInvoke.ShowWindow(hwnd, SHOW_WINDOW_CMD.SW_RESTORE);
            }
        }

        public static void SetActive(this Window window)
        {
            window.Activate();
            var hwnd = (HWND)window.Handle();
            if (!hwnd.IsNull)
            {
                PInvoke.SetActiveWindow(hwnd);
            }
        }

        public static void SetForeground(this Window window)
        {
            var hwnd = (HWND)window.Handle();
            if (!hwnd.IsNull)
            {
                PInvoke.SetForegroundWindow(hwnd);
            }

            window.Activate();
        }

        /// <summary>
        /// Brings the window to the top of the z-order, or right below insertAfter when given.
        /// </summary>
        public static void SetTopWindow(this Window window, Window insertAfter, bool noActivate)
        {
            var hwnd = (HWND)window.Handle();
            if (hwnd.IsNull)
            {
                return;
            }

            var after = insertAfter == null ? PInvoke.HWND_TOP : (HWND)insertAfter.Handle();
            var flags = SET_WINDOW_POS_FLAGS.SWP_NOMOVE | SET_WINDOW_POS_FLAGS.SWP_NOSIZE;
            if (noActivate)
            {
                flags |= SET_WINDOW_POS_FLAGS.SWP_NOACTIVATE;
            }

            PInvoke.SetWindowPos(hwnd, after, 0, 0, 0, 0, flags);
        }

        /// <summary>
        /// Bounds of the monitor nearest to the window.
        /// </summary>
        public static Rect GetMonitorRect(this Window window)
        {
            var hwnd = (HWND)window.Handle();
            return !hwnd.IsNull && TryGetMonitorInfo(hwnd, out var info) ? ToRect(info.rcMonitor) : Rect.Empty;
        }

        public static Rect GetWindowRect(this Window window)
        {
            var hwnd = (HWND)window.Handle();
            return !hwnd.IsNull && PInvoke.GetWindowRect(hwnd, out var rect) ? ToRect(rect) : Rect.Empty;
        }

        /// <summary>
        /// The visible frame, without the invisible resize borders that GetWindowRect includes.
        /// </summary>
        public static unsafe Rect GetExtendedFrameBounds(this Window window)
        {
            var hwnd = (HWND)window.Handle();
            if (hwnd.IsNull)
            {
                return Rect.Empty;
            }

            RECT rect;
            var result = PInvoke.DwmGetWindowAttribute(hwnd, DWMWINDOWATTRIBUTE.DWMWA_EXTENDED_FRAME_BOUNDS, &rect, (uint)sizeof(RECT));
            return result.Succeeded ? ToRect(rect) : window.GetWindowRect();
        }

        public static Point DeviceToLogicalUnits(this Window window, Point point)
            => DpiAwareness.DeviceToLogicalUnits(window, point);

        /// <summary>
        /// Centres the window horizontally at the top edge of the monitor.
        /// </summary>
        public static void TopCenter(this Window window, Rect monitorDeviceBounds)
        {
            var topCenter = window.DeviceToLogicalUnits(new Point(monitorDeviceBounds.X + monitorDeviceBounds.Width / 2, monitorDeviceBounds.Y));
            window.Left = topCenter.X - window.ActualWidth / 2;
            window.Top = topCenter.Y;
        }

        /// <summary>
        /// Moves the window to a spot given as fractions of the monitor's size (0.5 = middle).
        /// </summary>
        public static void MoveTo(this Window window, Rect monitorDeviceBounds, Point relativeLocation)
        {
            var hwnd = (HWND)window.Handle();
            if (hwnd.IsNull)
            {
                return;
            }

            var x = monitorDeviceBounds.X + relativeLocation.X * monitorDeviceBounds.Width;
            var y = monitorDeviceBounds.Y + relativeLocation.Y * monitorDeviceBounds.Height;
            PInvoke.SetWindowPos(hwnd, HWND.Null, Round(x), Round(y), 0, 0,
                SET_WINDOW_POS_FLAGS.SWP_NOSIZE | SET_WINDOW_POS_FLAGS.SWP_NOZORDER | SET_WINDOW_POS_FLAGS.SWP_NOACTIVATE);
        }

        public static unsafe string GetClassName(HWND hwnd)
        {
            // Class names are at most 256 characters.
            const int MaxLength = 257;
            char* buffer = stackalloc char[MaxLength];
            var length = PInvoke.GetClassName(hwnd, buffer, MaxLength);
            return length > 0 ? new string(buffer, 0, length) : string.Empty;
        }

        private static bool TryGetMonitorInfo(HWND hwnd, out MONITORINFO info)
        {
            info = new MONITORINFO { cbSize = (uint)Marshal.SizeOf<MONITORINFO>() };
            var monitor = PInvoke.MonitorFromWindow(hwnd, MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONEAREST);
            return !monitor.IsNull && PInvoke.GetMonitorInfo(monitor, ref info);
        }

        private static Rect ToRect(RECT rect)
            => new Rect(rect.left, rect.top, Math.Max(0, rect.right - rect.left), Math.Max(0, rect.bottom - rect.top));

        private static int Round(double value) => (int)Math.Round(value);
    }
}

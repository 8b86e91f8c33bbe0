// Stand-in for the remote-display SDK: the host element that the remote renderer draws into.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace EvteTo.Horizon.Client.SDK
{
    public class HorizonRemoteHost : HwndHost
    {
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;
        private const int SWP_NOMOVE = 0x0002;
        private const int SWP_NOZORDER = 0x0004;
        private const int SWP_NOACTIVATE = 0x0010;

        private readonly IHorizonSession session;
        private IntPtr parentHandle;
        private int remoteWidth;
        private int remoteHeight;

        public HorizonRemoteHost(IHorizonSession session)
        {
            this.session = session;
        }

        // In the real SDK this switches the renderer offscreen so WPF content can draw over it. The stand-in
        // has nothing to render offscreen, so it is hidden: HwndHost then hides the child window and keeps
        // it hidden through layout passes, while the host keeps its place in the layout.
        public bool IsOffscreenMode
        {
            get => Visibility != Visibility.Visible;
            set => Visibility = value ? Visibility.Hidden : Visibility.Visible;
        }

        public bool Create(IntPtr parentHandle)
        {
            this.parentHandle = parentHandle;
            return parentHandle != IntPtr.Zero && IsWindow(parentHandle);
        }

        public void ResizeRemoteControl(int width, int height)
        {
            // The size is in device pixels, so it goes to the child window; the WPF layout stays with the window.
            remoteWidth = width;
            remoteHeight = height;
            if (Handle != IntPtr.Zero)
            {
                SetWindowPos(Handle, IntPtr.Zero, 0, 0, width, height, SWP_NOMOVE | SWP_NOZORDER | SWP_NOACTIVATE);
            }
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // WPF may place the host under a different parent than the one given to Create.
            var parent = hwndParent.Handle != IntPtr.Zero ? hwndParent.Handle : parentHandle;
            var hwnd = CreateWindowEx(0, "STATIC", session?.Name ?? string.Empty, WS_CHILD | WS_VISIBLE,
                0, 0, remoteWidth, remoteHeight, parent, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (hwnd == IntPtr.Zero)
            {
                throw new InvalidOperationException("CreateWindowEx failed: " + Marshal.GetLastWin32Error());
            }
            return new HandleRef(this, hwnd);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            DestroyWindow(hwnd.Handle);
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "CreateWindowExW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style,
            int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DestroyWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr insertAfter, int x, int y, int width, int height, int flags);
    }
}

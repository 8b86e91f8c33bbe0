// Stand-in for the remote-display SDK: the host element that the remote renderer draws into.
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace EvteTo.Horizon.Client.SDK
{
    public class HorizonRemoteHost : HwndHost
    {
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;

        private readonly IHorizonSession session;
        private IntPtr parentHandle;
        private int remoteWidth;
        private int remoteHeight;

        public HorizonRemoteHost(IHorizonSession session)
        {
            this.session = session;
        }

        // In the real SDK this switches the renderer offscreen so WPF content can draw over it.
        public bool IsOffscreenMode { get; set; }

        public bool Create(IntPtr parentHandle)
        {
            this.parentHandle = parentHandle;
            return parentHandle != IntPtr.Zero && IsWindow(parentHandle);
        }

        public void ResizeRemoteControl(int width, int height)
        {
            remoteWidth = width;
            remoteHeight = height;
            Width = width;
            Height = height;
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
    }
}

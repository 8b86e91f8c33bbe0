// Stand-in for Microsoft.Windows.CsWin32 generated code: the structs and enums of user32, dwmapi and shell32 that this module's calls use.
using System;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.Graphics.Gdi
{
    public readonly struct HMONITOR
    {
        public readonly nint Value;

        public HMONITOR(nint value)
        {
            Value = value;
        }

        public bool IsNull => Value == 0;
    }

    public enum MONITOR_FROM_FLAGS : uint
    {
        MONITOR_DEFAULTTONEAREST = 2,
    }

    public struct MONITORINFO
    {
        public uint cbSize;
        public RECT rcMonitor;
        public RECT rcWork;
        public uint dwFlags;
    }
}

namespace Windows.Win32.UI.WindowsAndMessaging
{
    [Flags]
    public enum SET_WINDOW_POS_FLAGS : uint
    {
        SWP_NOSIZE = 0x0001,
        SWP_NOMOVE = 0x0002,
        SWP_NOZORDER = 0x0004,
        SWP_NOACTIVATE = 0x0010,
        SWP_FRAMECHANGED = 0x0020,
    }

    public enum SHOW_WINDOW_CMD
    {
        SW_RESTORE = 9,
    }

    public enum WINDOW_LONG_PTR_INDEX
    {
        GWL_STYLE = -16,
    }

    [Flags]
    public enum WINDOW_STYLE : uint
    {
        WS_MAXIMIZEBOX = 0x00010000,
        WS_MINIMIZEBOX = 0x00020000,
    }

    public struct WINDOWPLACEMENT
    {
        public uint length;
        public uint flags;
        public SHOW_WINDOW_CMD showCmd;
        public POINT ptMinPosition;
        public POINT ptMaxPosition;
        public RECT rcNormalPosition;
    }
}

namespace Windows.Win32.Graphics.Dwm
{
    public enum DWMWINDOWATTRIBUTE
    {
        DWMWA_EXTENDED_FRAME_BOUNDS = 9,
    }
}

namespace Windows.Win32.UI.Shell
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct SHFILEINFOW
    {
        public nint hIcon;
        public int iIcon;
        public uint dwAttributes;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }
}

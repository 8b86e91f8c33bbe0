// Stand-in for Microsoft.Windows.CsWin32 generated code: the PInvoke class with the user32, dwmapi and shell32 calls this module makes.
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dwm;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.UI.Shell;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Windows.Win32
{
    public static partial class PInvoke
    {
        public const uint WM_SETTINGCHANGE = 0x001A;
        public const uint SHGFI_ICON = 0x100;
        public const uint SHGFI_SMALLICON = 0x1;

        public static readonly HWND HWND_TOP = (HWND)0;

        [DllImport("USER32.dll", ExactSpelling = true)]
        public static extern HWND GetFocus();

        [DllImport("USER32.dll", ExactSpelling = true)]
        public static extern BOOL IsChild(HWND hWndParent, HWND hWnd);

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern HWND SetActiveWindow(HWND hWnd);

        [DllImport("USER32.dll", ExactSpelling = true)]
        public static extern HWND GetForegroundWindow();

        [DllImport("USER32.dll", ExactSpelling = true)]
        public static extern BOOL SetForegroundWindow(HWND hWnd);

        [DllImport("USER32.dll", ExactSpelling = true)]
        public static extern BOOL IsWindow(HWND hWnd);

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern BOOL SetWindowPos(HWND hWnd, HWND hWndInsertAfter, int X, int Y, int cx, int cy, SET_WINDOW_POS_FLAGS uFlags);

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern BOOL GetWindowPlacement(HWND hWnd, ref WINDOWPLACEMENT lpwndpl);

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern BOOL SetWindowPlacement(HWND hWnd, in WINDOWPLACEMENT lpwndpl);

        [DllImport("USER32.dll", ExactSpelling = true)]
        public static extern BOOL ShowWindow(HWND hWnd, SHOW_WINDOW_CMD nCmdShow);

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern BOOL GetWindowRect(HWND hWnd, out RECT lpRect);

        [DllImport("USER32.dll", ExactSpelling = true)]
        public static extern HMONITOR MonitorFromWindow(HWND hwnd, MONITOR_FROM_FLAGS dwFlags);

        [DllImport("USER32.dll", EntryPoint = "GetMonitorInfoW", ExactSpelling = true)]
        public static extern BOOL GetMonitorInfo(HMONITOR hMonitor, ref MONITORINFO lpmi);

        [DllImport("USER32.dll", EntryPoint = "GetClassNameW", ExactSpelling = true, SetLastError = true)]
        public static extern unsafe int GetClassName(HWND hWnd, char* lpClassName, int nMaxCount);

        [DllImport("USER32.dll", EntryPoint = "GetWindowLongW", ExactSpelling = true, SetLastError = true)]
        public static extern int GetWindowLong(HWND hWnd, WINDOW_LONG_PTR_INDEX nIndex);

        [DllImport("USER32.dll", EntryPoint = "SetWindowLongW", ExactSpelling = true, SetLastError = true)]
        public static extern int SetWindowLong(HWND hWnd, WINDOW_LONG_PTR_INDEX nIndex, int dwNewLong);

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern BOOL DestroyIcon(nint hIcon);

        [DllImport("DWMAPI.dll", ExactSpelling = true)]
        public static extern unsafe HRESULT DwmGetWindowAttribute(HWND hwnd, DWMWINDOWATTRIBUTE dwAttribute, void* pvAttribute, uint cbAttribute);

        [DllImport("SHELL32.dll", EntryPoint = "SHGetFileInfoW", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern nuint SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFOW psfi, uint cbFileInfo, uint uFlags);
    }
}

// Stand-in for Microsoft.Windows.CsWin32 generated code: Windows.Win32.Foundation types (HWND, BOOL, HRESULT, RECT, POINT), written from this module's callers.
namespace Windows.Win32.Foundation
{
    public readonly struct HWND
    {
        public readonly nint Value;

        public HWND(nint value)
        {
            Value = value;
        }

        public static HWND Null => default;

        public bool IsNull => Value == 0;

        public static explicit operator HWND(nint value) => new HWND(value);

        public static implicit operator nint(HWND value) => value.Value;
    }

    public readonly struct BOOL
    {
        public readonly int Value;

        public BOOL(int value)
        {
            Value = value;
        }

        public static implicit operator bool(BOOL value) => value.Value != 0;
    }

    public readonly struct HRESULT
    {
        public readonly int Value;

        public HRESULT(int value)
        {
            Value = value;
        }

        public bool Succeeded => Value >= 0;
    }

    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }
    }

    public struct POINT
    {
        public int x;
        public int y;
    }
}

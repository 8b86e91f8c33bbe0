// Stand-in for Microsoft.Windows.CsWin32 generated code: Windows.Win32.Foundation types (HWND, BOOL, HRESULT, RECT, POINT), written from this module's callers.
using System;

namespace Windows.Win32.Foundation
{
    public readonly struct HWND : IEquatable<HWND>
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

        public static bool operator ==(HWND left, HWND right) => left.Value == right.Value;

        public static bool operator !=(HWND left, HWND right) => left.Value != right.Value;

        public bool Equals(HWND other) => Value == other.Value;

        public override bool Equals(object obj) => obj is HWND other && Equals(other);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => $"0x{Value:x}";
    }

    public readonly struct BOOL
    {
        public readonly int Value;

        public BOOL(int value)
        {
            Value = value;
        }

        public static implicit operator bool(BOOL value) => value.Value != 0;

        public static implicit operator BOOL(bool value) => new BOOL(value ? 1 : 0);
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

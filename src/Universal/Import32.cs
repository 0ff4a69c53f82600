/*
 * Declares the user32 functions that move and measure a window, with just the struct, handle and
 * flag they take. SetLastError lets a caller read the error code after a false return.
 */
using System.Runtime.InteropServices;

namespace Universal;

/// <summary>
/// The user32 calls that WindowTools makes.
/// </summary>
public static class Import32
{
    /// <summary>
    /// Sequential layout matches the native field order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public static class SpecialWindowHandles
    {
        public static readonly IntPtr HWND_TOP = IntPtr.Zero;
    }

    [Flags]
    public enum SetWindowPosFlags : uint
    {
        SWP_SHOWWINDOW = 0x0040
    }

    [DllImport("user32.dll", SetLastError = true)]
    public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SetWindowPosFlags uFlags);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
}

using System;
using System.Runtime.InteropServices;

namespace ExtendedWebBrowser2 {
    /// <summary>
    /// The WINDOWPOS structure that WM_WINDOWPOSCHANGING points to in its lParam.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WindowPosition {
        public IntPtr Hwnd;
        public IntPtr HwndInsertAfter;
        public int Left;
        public int Top;
        public int Width;
        public int Height;
        public WindowPositionFlags Flags;
    }

    /// <summary>
    /// The SWP_* flags of WindowPosition.Flags that the strip reads.
    /// </summary>
    [Flags]
    public enum WindowPositionFlags : uint {
        NoMove = 0x0002
    }
}

/*
 * Declares user32.dll window functions for managed code: finding the foreground window, its parent
 * and owning process, showing, styling, positioning and measuring windows, releasing mouse capture
 * and sending messages. Each is a direct P/Invoke with no wrapper, so callers check the return
 * values themselves and, where SetLastError is true, read Marshal.GetLastWin32Error.
 */
using System;
using System.Runtime.InteropServices;

namespace CalraRio.Win32
{
    /// <summary>
    /// user32.dll 的窗口函数
    /// </summary>
    public static class User32
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetParent(IntPtr hWnd);

        /// <summary>
        /// lpdwProcessId receives the process id, and the return value is the thread id.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, ref uint lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);

        /// <summary>
        /// 窗口的 RECT(左,上,右,下) 写入 Rectangle 的 X,Y,Width,Height
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetWindowRect(IntPtr hWnd, ref System.Drawing.Rectangle lpRect);

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, IntPtr lParam);
    }
}

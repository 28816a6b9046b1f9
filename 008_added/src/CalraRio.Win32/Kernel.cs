/*
 * Exposes the Win32 SetLastError call so managed code can set the thread's last-error value.
 */
using System.Runtime.InteropServices;

namespace CalraRio.Win32
{
    /// <summary>
    /// kernel32.dll 的函数
    /// </summary>
    public static class Kernel
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern void SetLastError(uint dwErrCode);
    }
}

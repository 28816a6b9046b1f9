/*
 * Reads a file's index on its volume through the Windows GetFileInformationByHandle call and
 * combines the two 32-bit halves into one 64-bit id.
 */
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// Windows API的帮助方法
/// </summary>
public static class WinAPIHelper
{
    /// <summary>
    /// Sequential layout matches the native struct so that the out parameter is filled field by
    /// field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct BY_HANDLE_FILE_INFORMATION
    {
        public uint FileAttributes;
        public System.Runtime.InteropServices.ComTypes.FILETIME CreationTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastAccessTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastWriteTime;
        public uint VolumeSerialNumber;
        public uint FileSizeHigh;
        public uint FileSizeLow;
        public uint NumberOfLinks;
        public uint FileIndexHigh;
        public uint FileIndexLow;
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern bool GetFileInformationByHandle(SafeFileHandle hFile, out BY_HANDLE_FILE_INFORMATION lpFileInformation);

    /// <summary>
    /// 文件在其卷上的唯一编号（文件索引），同一文件的不同路径得到同一编号；文件（尚）不存在时（如待下载的资源）为0
    /// </summary>
    public static ulong GetUnipueFileID(string path)
    {
        // A missing path returns 0 without opening anything, so callers must treat 0 as meaning no
        // file.
        if (!File.Exists(path))
            return 0;
        // Sharing ReadWrite and Delete lets the handle be opened while other code holds the file
        // open.
        using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
        {
            if (!GetFileInformationByHandle(fs.SafeFileHandle, out var info))
                throw new IOException("GetFileInformationByHandle failed: " + Marshal.GetLastWin32Error() + " " + path);
            // Example: a high part of 1 and a low part of 5 give 4294967301.
            return ((ulong)info.FileIndexHigh << 32) | info.FileIndexLow;
        }
    }
}

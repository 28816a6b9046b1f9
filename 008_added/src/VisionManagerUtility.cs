/*
 * Creates the Temp, Download and Data folders relative to the current directory. It then calls
 * onfinished with false on success, or with true and the exception message on the first failure.
 */
using System;
using System.IO;

/// <summary>
/// 资源管理部分的初始化：准备程序在工作目录中写入的文件夹（临时文件 Temp、下载 Download、资源 Data）
/// </summary>
public static class VisionManagerUtility
{
    static readonly string[] folders = { "Temp", "Download", "Data" };

    /// <summary>
    /// onfinished(error, message)
    /// </summary>
    public static void Init(Action<bool, string> onfinished)
    {
        try
        {
            foreach (var folder in folders)
                Directory.CreateDirectory(folder);
            onfinished?.Invoke(false, "VisionManager ready: " + string.Join(", ", folders));
        }
        catch (Exception e)
        {
            onfinished?.Invoke(true, "VisionManager: " + e.Message);
        }
    }
}

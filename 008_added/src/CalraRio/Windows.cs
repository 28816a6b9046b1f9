/*
 * Hands paths and URLs to the operating system: on Windows NT through explorer or shell execute,
 * elsewhere through xdg-open found on PATH. Every request is first appended to Opened under a lock
 * and logged, even when no program is found to launch it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Debug = UnityEngine.Debug;

namespace CalraRio
{
    /// <summary>
    /// 交给系统外壳：在资源管理器中显示文件、在浏览器中打开网页
    /// </summary>
    public static class Windows
    {
        /// <summary>
        /// 交给外壳打开过的路径和网址，按先后次序（没有外壳打开程序的机器上只记在这里）
        /// </summary>
        public static readonly List<string> Opened = new List<string>();

        static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// 在资源管理器中显示文件(选中它)或打开文件夹
        /// </summary>
        public static void OpenInExplorer(string path)
        {
            // The path is made absolute first, so a relative path resolves against the current
            // directory and explorer receives a full path.
            path = Path.GetFullPath(path);
            // On Windows a file is opened with /select, which shows it selected in its folder, and
            // a folder is opened directly. xdg-open has no selection, so a file's folder is opened
            // instead.
            if (IsWindows)
                Open(path, "explorer.exe", File.Exists(path) ? $"/select,\"{path}\"" : $"\"{path}\"");
            else
                Open(path, "xdg-open", $"\"{(File.Exists(path) ? Path.GetDirectoryName(path) : path)}\"");
        }

        /// <summary>
        /// 用默认浏览器打开网址
        /// </summary>
        public static void OpenInBrowser(string url)
        {
            // On Windows the URL itself is the program, and shell execute opens it with the
            // default handler.
            if (IsWindows)
                Open(url, url, null);
            else
                Open(url, "xdg-open", $"\"{url}\"");
        }

        static void Open(string target, string program, string arguments)
        {
            lock (Opened)
                Opened.Add(target);
            Debug.Log("打开 " + target);
            if (IsWindows)
            {
                Process.Start(new ProcessStartInfo(program, arguments ?? "") { UseShellExecute = true });
                return;
            }
            // Searches the PATH entries in order and starts the first one that contains the
            // program. If none matches, nothing starts and no error is raised.
            foreach (var dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
            {
                if (dir.Length > 0 && File.Exists(Path.Combine(dir, program)))
                {
                    Process.Start(new ProcessStartInfo(Path.Combine(dir, program), arguments) { UseShellExecute = false });
                    return;
                }
            }
        }
    }
}

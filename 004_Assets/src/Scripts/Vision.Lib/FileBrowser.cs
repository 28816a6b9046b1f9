/*
 * Shows native file and folder dialogs by running Managed/FileBrowser.exe and receiving the chosen
 * path over UDP. Each blocking method picks a free UDP port and listens on it with a UnicClient.
 * It then starts the helper with the port, a multi-select flag, the quoted filter and the dialog
 * kind, and polls until the helper exits. The first datagram becomes the result and kills the
 * helper, and a result of "cancel" counts as a failure. The Async methods run the blocking call on
 * a task, check the path on disk, and hand the callback to CoroutineHelper.PushJob.
 */
using System;
using System.IO;
using UnityEngine;
using CalraRio.Unity;
using CalraRio.Network;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Text;

public class FileBrowser
{
    /// <summary>
    /// Filter format is a label, then '|', then semicolon-separated patterns, passed to the helper
    /// as written.
    /// </summary>
    public const string ImageFilter = "图像文件|*.png;*.jpg;*.bmp";
    /// <summary>
    /// Cast to int as the helper's last argument, so member order is part of the protocol: OpenFile
    /// 0, SaveFile 1, OpenFolder 2.
    /// </summary>
    enum dialogT { OpenFile, SaveFile, OpenFolder };
    /// <summary>
    /// The relative path resolves against the process's working directory.
    /// </summary>
    static FileInfo exeFile = new FileInfo("Managed/FileBrowser.exe");

    [Obsolete("Using async instead.")]
    public static string OpenFile(string filter)
    {
        // The port is chosen first so the listener and the helper's argument use the same number.
        var port = NetworkEnv.GetAvailableUdpPort();
        UnicClient getResultNet = null;
        Process process = null;
        string result = string.Empty;
        ProcessStartInfo pStartInfo = new ProcessStartInfo();
        result = string.Empty;
        if (process?.HasExited == false)
        {
            process?.Kill();
        }
        process = null;
        // The listener starts before the helper, so a quick reply is not missed. Only the first
        // datagram is kept, and killing the helper ends the wait loop below.
        getResultNet = new UnicClient(port, (dat, ep) =>
        {
            if (string.IsNullOrEmpty(result))
            {
                result = Encoding.UTF8.GetString(dat);
            }
            if (process?.HasExited == false)
            {
                process?.Kill();
            }
        });

        pStartInfo.FileName = exeFile.FullName;
        pStartInfo.Arguments = GetOpenFolderParmater(false, filter, port, dialogT.OpenFile);
        process = System.Diagnostics.Process.Start(pStartInfo);

        // Blocks the calling thread, polling every 100 ms; if the helper exits without replying,
        // result stays empty and is returned.
        while (!process.HasExited)
        {
            Thread.Sleep(100);
        }
        getResultNet.Dispose();
        return result;
    }

    [Obsolete("Using async instead.")]
    public static string[] OpenFiles(string filter)
    {
        var port = NetworkEnv.GetAvailableUdpPort();
        UnicClient getResultNet = null;
        Process process = null;
        string result = string.Empty;
        ProcessStartInfo pStartInfo = new ProcessStartInfo();
        result = string.Empty;
        if (process?.HasExited == false)
        {
            process?.Kill();
        }
        process = null;
        getResultNet = new UnicClient(port, (dat, ep) =>
        {
            if (string.IsNullOrEmpty(result))
            {
                result = Encoding.UTF8.GetString(dat);
            }
            if (process?.HasExited == false)
            {
                process?.Kill();
            }
        });

        pStartInfo.FileName = exeFile.FullName;
        // Multi-select is on, and the reply is split on '|': "a.png|b.png" gives two paths, and an
        // empty reply gives one empty string.
        pStartInfo.Arguments = GetOpenFolderParmater(true, filter, port, dialogT.OpenFile);
        process = System.Diagnostics.Process.Start(pStartInfo);

        while (!process.HasExited)
        {
            Thread.Sleep(100);
        }
        getResultNet.Dispose();
        return result.Split('|');
    }

    [Obsolete("Using async instead.")]
    public static string SaveFile(string filter)
    {
        var port = NetworkEnv.GetAvailableUdpPort();
        UnicClient getResultNet = null;
        Process process = null;
        string result = string.Empty;
        ProcessStartInfo pStartInfo = new ProcessStartInfo();
        result = string.Empty;
        if (process?.HasExited == false)
        {
            process?.Kill();
        }
        process = null;
        getResultNet = new UnicClient(port, (dat, ep) =>
        {
            if (string.IsNullOrEmpty(result))
            {
                result = Encoding.UTF8.GetString(dat);
            }
            if (process?.HasExited == false)
            {
                process?.Kill();
            }
        });

        pStartInfo.FileName = exeFile.FullName;
        pStartInfo.Arguments = GetOpenFolderParmater(true, filter, port, dialogT.SaveFile);
        process = System.Diagnostics.Process.Start(pStartInfo);

        while (!process.HasExited)
        {
            Thread.Sleep(100);
        }
        getResultNet.Dispose();
        return result;
    }

    [Obsolete("Using async instead.")]
    public static string OpenFolder()
    {
        var port = NetworkEnv.GetAvailableUdpPort();
        UnicClient getResultNet = null;
        Process process = null;
        string result = string.Empty;
        ProcessStartInfo pStartInfo = new ProcessStartInfo();
        result = string.Empty;
        if (process?.HasExited == false)
        {
            process?.Kill();
        }
        process = null;
        getResultNet = new UnicClient(port, (dat, ep) =>
        {
            if (string.IsNullOrEmpty(result))
            {
                result = Encoding.UTF8.GetString(dat);
            }
            if (process?.HasExited == false)
            {
                process?.Kill();
            }
        });

        pStartInfo.FileName = exeFile.FullName;
        // The folder dialog takes no caller filter and sends a fixed image filter instead.
        pStartInfo.Arguments = GetOpenFolderParmater(true, "图像文件|*.png;*.jpg", port, dialogT.OpenFolder);
        process = System.Diagnostics.Process.Start(pStartInfo);

        while (!process.HasExited)
        {
            Thread.Sleep(100);
        }
        getResultNet.Dispose();
        return result;
    }

    [Obsolete("Using async instead.")]
    public static bool TryOpenFile(string filter, out string path)
    {
        var port = NetworkEnv.GetAvailableUdpPort();
        UnicClient getResultNet = null;
        Process process = null;
        string result = string.Empty;
        ProcessStartInfo pStartInfo = new ProcessStartInfo();
        result = string.Empty;
        if (process?.HasExited == false)
        {
            process?.Kill();
        }
        process = null;
        getResultNet = new UnicClient(port, (dat, ep) =>
        {
            if (string.IsNullOrEmpty(result))
            {
                result = Encoding.UTF8.GetString(dat);
            }
            if (process?.HasExited == false)
            {
                process?.Kill();
            }
        });

        pStartInfo.FileName = exeFile.FullName;
        pStartInfo.Arguments = GetOpenFolderParmater(false, filter, port, dialogT.OpenFile);
        process = System.Diagnostics.Process.Start(pStartInfo);

        while (!process.HasExited)
        {
            Thread.Sleep(100);
        }
        getResultNet.Dispose();
        path = result;
        // Returns false only for an exact "cancel"; an empty result returns true with an empty
        // path.
        return !result.Equals("cancel");
    }

    public static void OpenFileAsync(string filter, System.Action<bool, string> onfinished)
    {
        // The blocking call runs on a thread-pool thread, and the callback goes to PushJob instead
        // of running on that thread.
        Task.Run(() =>
        {
            var fileName = OpenFile(filter);
            // Success needs a non-empty path that is not "cancel" and names an existing file.
            var fileOK = !string.IsNullOrEmpty(fileName) && !fileName.Equals("cancel");
            fileOK = fileOK && File.Exists(fileName);
            CoroutineHelper.PushJob(() =>
            {
                onfinished?.Invoke(fileOK, fileName);
            });
        });
    }

    public static void OpenFilesAsync(string filter, System.Action<bool, string[]> onfinished)
    {
        Task.Run(() =>
        {
            var fileNames = OpenFiles(filter);
            // Only the first entry is checked; the rest of the array is passed on unchecked.
            var main = fileNames?[0];
            var fileOK = !string.IsNullOrEmpty(main) && !main.Equals("cancel");
            fileOK = fileOK && File.Exists(main);
            CoroutineHelper.PushJob(() =>
            {
                onfinished?.Invoke(fileOK, fileNames);
            });
        });
    }

    public static void SaveFileAsync(string filter, System.Action<bool, string> onfinished)
    {
        Task.Run(() =>
        {
            var savename = SaveFile(filter);
            var fileOK = !string.IsNullOrEmpty(savename) && !savename.Equals("cancel");
            // FileInfo throws on an empty or malformed path, and any exception turns into failure
            // with an empty name. Only the parent directory must exist, not the file.
            try
            {
                var dir = new FileInfo(savename); ;
                fileOK = fileOK && dir.Directory.Exists;
            }
            catch
            {
                fileOK = false;
                savename = string.Empty;
            }
            CoroutineHelper.PushJob(() =>
            {
                onfinished?.Invoke(fileOK, savename);
            });
        });
    }

    public static void OpenFolderAsync(Action<bool, string> onfinished)
    {
        Task.Run(() =>
        {
            var folder = OpenFolder();
            var fileOK = !string.IsNullOrEmpty(folder) && !folder.Equals("cancel");
            // Unlike the file variants, this checks for an existing directory.
            fileOK = fileOK && Directory.Exists(folder);
            CoroutineHelper.PushJob(() =>
            {
                onfinished?.Invoke(fileOK, folder);
            });
        });
    }

    /// <summary>
    /// These overloads call back only on success, so a cancelled or invalid choice produces no call
    /// at all.
    /// </summary>
    public static void OpenFileAsync(string filter, System.Action<string> onfinished)
    {
        OpenFileAsync(filter, (ok, filename) =>
        {
            if (ok)
            {
                onfinished?.Invoke(filename);
            }
        });
    }

    public static void OpenFilesAsync(string filter, System.Action<string[]> onfinished)
    {
        OpenFilesAsync(filter, (ok, filenames) =>
        {
            if (ok)
            {
                onfinished?.Invoke(filenames);
            }
        });
    }

    public static void SaveFileAsync(string filter, System.Action<string> onfinished)
    {
        SaveFileAsync(filter, (ok, filename) =>
        {
            if (ok)
            {
                onfinished?.Invoke(filename);
            }
        });
    }

    public static void OpenFolderAsync(Action<string> onfinished)
    {
        OpenFolderAsync((ok, folder) =>
        {
            if (ok)
            {
                onfinished?.Invoke(folder);
            }
        });
    }

    static string GetOpenFolderParmater(bool multipleSelect, string filter, int port, dialogT dialog)
    {
        // Wraps the filter in quotes and escapes inner quotes so it stays one argument; null
        // becomes "". Port 5000, multi-select false, filter a|*.png and OpenFile give: 5000 False
        // "a|*.png" 0.
        var quotedFilter = "\"" + (filter ?? string.Empty).Replace("\"", "\\\"") + "\"";
        return $"{port} {multipleSelect} {quotedFilter} {(int)dialog}";
    }
}

/*
 * Unpacks an opened project archive into the work folder on a worker thread, then indexes the
 * folder's top-level files by name so each entry's bytes can be read from disk later. When a file
 * name is given, the folder is wiped and recreated before extraction. When the name is null or
 * empty, only what the folder already holds is indexed. Progress, completion and errors are handed
 * to CoroutineHelper.PushJob rather than invoked on the worker thread. The constructor returns
 * before the worker has filled Items, so callers must wait for onCreated before reading it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CalraRio.Unity;
using Ionic.Zip;

namespace Vision.Manager
{
    /// <summary>
    /// 打开的项目文件（.fsv，zip）解压到工作目录 .fsv~ 后的条目表：条目名 -> 解压出的文件。
    /// 文件名为空时沿用工作目录中已有的内容（继续上次的项目）。
    /// </summary>
    public class VisionProjectTemp
    {
        /// <summary>
        /// 项目文件中的一个条目
        /// </summary>
        public class TempFile
        {
            public string ReferenceFileName { get; }
            public TempFile(string referenceFileName) { ReferenceFileName = referenceFileName; }
            /// <summary>
            /// Reads the file on every call, so it returns what is on disk now; it throws if the
            /// extracted file is gone, for example after ClearTmpFolder deletes the work folder.
            /// </summary>
            public byte[] GetBytes() => File.ReadAllBytes(ReferenceFileName);
        }

        public string FileName { get; }
        public Dictionary<string, TempFile> Items { get; } = new Dictionary<string, TempFile>();

        public VisionProjectTemp(string fileName, Action onCreated, VisionAsyncLogHandler log)
        {
            FileName = fileName;
            Task.Run(() =>
            {
                try
                {
                    var folder = new DirectoryInfo(ProjectManagerUtility.WorkFolder);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // Deleting first keeps files from a previous project from showing up in
                        // Items after extraction.
                        if (folder.Exists)
                            folder.Delete(true);
                        folder.Create();
                        using (var zip = ZipFile.Read(fileName))
                        {
                            int i = 0, n = zip.Count;
                            foreach (var entry in zip)
                            {
                                entry.Extract(folder.FullName, ExtractExistingFileAction.OverwriteSilently);
                                // i is shared by the queued closures and incremented only when
                                // each runs; with n = 4 the reports are 0.25, 0.5, 0.75 and 1 in
                                // queue order, and an empty archive reports nothing.
                                CoroutineHelper.PushJob(() => log?.Progress?.Invoke((float)++i / n));
                            }
                        }
                    }
                    // GetFiles lists only the top level, so entries extracted into subfolders get
                    // no Items key.
                    foreach (var file in folder.GetFiles())
                        Items[file.Name] = new TempFile(file.FullName);
                    CoroutineHelper.PushJob(onCreated);
                }
                catch (Exception e)
                {
                    // Any failure, including a missing or corrupt archive, is reported as an error
                    // and then as Finished(false, message), and onCreated is not queued.
                    CoroutineHelper.PushJob(() =>
                    {
                        log?.Error?.Invoke($"{e}");
                        log?.Finished?.Invoke(false, e.Message);
                    });
                }
            });
        }
    }
}

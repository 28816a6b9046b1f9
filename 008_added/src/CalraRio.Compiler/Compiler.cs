/*
 * Writes an executable on a worker thread: it copies the start-up code, then appends a
 * password-protected zip. The zip holds every file entry of MHX_DATA plus the icon. MHX_DATA must
 * already be built by CompilerHelper, or the read fails and onError is called. Progress goes 0.2,
 * 0.6 and then 1.
 */
using System;
using System.IO;
using Ionic.Zip;

namespace CalraRio.Compiler
{
    public static class Compiler
    {
        /// <summary>
        /// 生成可执行文件：启动代码（codeFile）后接以 password 加密的数据包（MHX_DATA 的内容与图标），
        /// 数据包是 zip，读取时从文件尾找到目录。
        /// </summary>
        public static CompileOperation AsyncTryComplire(string exePath, Action<Exception> onError, string password, string codeFile, string iconFile)
        {
            return CompileOperation.Run(op =>
            {
                using (var output = File.Create(exePath))
                {
                    // A missing code file is skipped, and the output then holds only the zip.
                    if (File.Exists(codeFile))
                        using (var code = File.OpenRead(codeFile))
                            code.CopyTo(output);
                    op.progress = .2f;
                    using (var data = ZipFile.Read(CompilerHelper.MHX_DATA))
                    using (var zip = new ZipFile())
                    {
                        zip.Password = password;
                        foreach (var e in data)
                        {
                            // Directory entries are skipped; file entries keep their full names,
                            // so folder structure survives.
                            if (e.IsDirectory) continue;
                            // Each entry is extracted into memory and rewound so the new zip reads
                            // it from the start when saving.
                            var ms = new MemoryStream();
                            e.Extract(ms);
                            ms.Position = 0;
                            zip.AddEntry(e.FileName, ms);
                        }
                        if (File.Exists(iconFile))
                            zip.AddFile(iconFile, string.Empty);
                        op.progress = .6f;
                        zip.Save(output);
                    }
                }
            }, onError);
        }
    }
}

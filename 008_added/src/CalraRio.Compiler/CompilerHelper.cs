/*
 * Zips template files and folders into Temp/MHX_DATA on a worker thread, reporting progress per
 * path; Compiler reads this zip afterwards.
 */
using System;
using System.IO;
using Ionic.Zip;

namespace CalraRio.Compiler
{
    public static class CompilerHelper
    {
        /// <summary>打包好的播放数据（模板文件与项目），Compiler 把它并入输出的 exe</summary>
        public static string MHX_DATA = Path.Combine("Temp", "MHX_DATA");

        /// <summary>把模板目录下的文件与文件夹打包为 MHX_DATA</summary>
        public static CompileOperation ASyncBuild_MHX_DATA(string[] paths, Action<Exception> onError)
        {
            return CompileOperation.Run(op =>
            {
                Directory.CreateDirectory(Path.GetDirectoryName(MHX_DATA));
                using (var zip = new ZipFile())
                {
                    for (int i = 0; i < paths.Length; i++)
                    {
                        // A folder is stored under its own name with its contents; a plain file
                        // goes to the zip root.
                        if (Directory.Exists(paths[i]))
                            zip.AddDirectory(paths[i], Path.GetFileName(paths[i]));
                        else
                            zip.AddFile(paths[i], string.Empty);
                        // Dividing by Length + 1 leaves room for the save: with 3 paths progress
                        // goes 0.25, 0.5, 0.75, then 1 after the save succeeds.
                        op.progress = (i + 1f) / (paths.Length + 1f);
                    }
                    zip.Save(MHX_DATA);
                }
            }, onError);
        }
    }
}

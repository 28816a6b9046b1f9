/*
 * Creates empty projects and saves the current project as a zip. SaveProject runs a fixed list of
 * handlers, each adding part of the project to the zip while its name and progress go to log. It
 * then writes the zip and reports success or the exception text. SaveProjectAsync drives that
 * coroutine to the end on the calling thread through RunToEnd, so no step waits for a frame.
 */
using System;
using System.Collections;
using Ionic.Zip;
using UnityEngine;
using Vision.Module;

namespace Vision.Manager
{
    public static partial class ProjectManagerUtility
    {
        /// <summary>
        /// 新建与保存项目
        /// </summary>
        public static ProjectMaster Master { get; } = new ProjectMaster();
    }

    /// <summary>
    /// 新建空项目；把当前项目连同其依赖（字体、图片、视频、模型、地面、天空盒、背景音乐、动画）打包保存为 .fsv（zip）
    /// </summary>
    public class ProjectMaster
    {
        public void CreateNewEmptyProject()
        {
            VisionApp.ClearTmpFolder();
            ProjectManagerUtility.SetProject(new VisionProject() { Data = new VisionGroup[0] }, string.Empty);
        }

        /// <summary>
        /// 保存当前项目，结果经 log 回报；返回前即已写完（退出时 QuitSaveProject 保存之后程序随即结束）
        /// </summary>
        public void SaveProjectAsync(string path, VisionAsyncLogHandler log)
        {
            RunToEnd(SaveProject(ProjectManagerUtility.Current, path, log));
        }

        static void RunToEnd(IEnumerator routine)
        {
            // Nested enumerators yielded by a handler are run to completion in place. Any other
            // yielded value, such as null, is ignored.
            while (routine.MoveNext())
                if (routine.Current is IEnumerator inner)
                    RunToEnd(inner);
        }

        IEnumerator SaveProject(VisionProject project, string path, VisionAsyncLogHandler log)
        {
            if (VisionApp.AnimationEditor)
                VisionApp.AnimationEditor.Flush(); // 动画写入 .fsv~/animate.ainf，由 SaveProjectHandlerAnimateInfo 打包
            var zip = new ZipFile(System.Text.Encoding.UTF8);
            ISaveProjectHandler[] handlers = new ISaveProjectHandler[]
            {
                new SaveProjectHandlerFlush(),
                new SaveProjectHandlerConfig(zip),
                new SaveProjectHandlerFonts(zip),
                new SaveProjectHandlerImageDependence(zip, log),
                new SaveProjectHandlerMultiMedia(zip, log),
                new SaveProjectHandlerBundleDependence(zip),
                new SaveProjectHandlerModule(zip),
                new SaveProjectHandlerSkybox(zip),
                new SaveProjectHandlerAudio(zip),
                new SaveProjectHandlerAnimateInfo(zip),
                new SaveProjectHandlerCustomLogo(zip),
            };

            for (int i = 0; i < handlers.Length; i++)
            {
                log.Log?.Invoke(handlers[i].ActionName);
                // Progress uses handler count + 1 steps so the final write gets the last share:
                // with 11 handlers, handler i reports i/12 and the write reports 1.
                log.Progress?.Invoke((float)i / (handlers.Length + 1));
                // The handler's enumerator is yielded so RunToEnd finishes it before the next
                // handler starts.
                yield return handlers[i].Handle(project);
            }

            log.Log?.Invoke("写入项目文件");
            string error = null;
            try
            {
                zip.Save(path);
            }
            catch (Exception e)
            {
                error = $"{e}";
            }
            finally
            {
                // Disposed in finally so the zip is released whether or not Save threw.
                zip.Dispose();
            }

            log.Progress?.Invoke(1f);
            if (error != null)
            {
                log.Error?.Invoke(error);
                log.Finished?.Invoke(false, error);
            }
            else
            {
                if (path == ProjectSaver.GetSaveLocation()) // 保存到项目的文件（输出 .exe 时另存到打包处的不算）
                    VisionApp.MarkAsSaved();
                log.Finished?.Invoke(true, path);
            }
        }
    }
}

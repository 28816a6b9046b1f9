/*
 * Holds the current project and prepares the work folder. INIT creates the folder relative to the
 * process's working directory and reports through onfinished, with the error flag set if creation
 * throws. SetProject replaces the current project and passes its save location to ProjectSaver,
 * turning null into an empty string.
 */
using System;
using System.IO;
using Vision.Module;

namespace Vision.Manager
{
    /// <summary>
    /// 项目管理：当前打开的项目与项目的工作目录（.fsv~，打开的项目文件解压到这里）
    /// </summary>
    public static partial class ProjectManagerUtility
    {
        /// <summary>
        /// 项目的工作目录
        /// </summary>
        internal const string WorkFolder = ".fsv~";

        /// <summary>
        /// 当前编辑/播放的项目
        /// </summary>
        public static VisionProject Current { get; private set; }

        /// <summary>
        /// 项目文件中资源条目名称的编码（bundle 名 -> 条目名）
        /// </summary>
        public static IStringConverter stringParse { get; } = new h5Coder();

        /// <summary>
        /// 启动时准备项目的工作目录；onfinished(finished, error, log)
        /// </summary>
        public static void INIT(Action<bool, bool, string> onfinished)
        {
            try
            {
                Directory.CreateDirectory(WorkFolder);
                // The first argument is true on both paths, so callers read success from the
                // second argument.
                onfinished?.Invoke(true, false, "project manager ready: " + new DirectoryInfo(WorkFolder).FullName);
            }
            catch (Exception e)
            {
                onfinished?.Invoke(true, true, "project manager: " + e.Message);
            }
        }

        /// <summary>
        /// 设置当前项目；saveLocation 为项目文件的保存位置（空：尚未保存过，保存时另存为）
        /// </summary>
        public static void SetProject(VisionProject project, string saveLocation = "")
        {
            Current = project;
            ProjectSaver.SetSaveLocation(saveLocation ?? string.Empty);
        }
    }
}

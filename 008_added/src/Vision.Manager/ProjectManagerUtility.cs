using System;
using System.IO;

namespace Vision.Manager
{
    /// <summary>
    /// 项目管理：当前打开的项目与项目的工作目录（.fsv~，打开的项目文件解压到这里）
    /// </summary>
    public static class ProjectManagerUtility
    {
        /// <summary>
        /// 项目的工作目录
        /// </summary>
        internal const string WorkFolder = ".fsv~";

        /// <summary>
        /// 启动时准备项目的工作目录；onfinished(finished, error, log)
        /// </summary>
        public static void INIT(Action<bool, bool, string> onfinished)
        {
            try
            {
                Directory.CreateDirectory(WorkFolder);
                onfinished?.Invoke(true, false, "project manager ready: " + new DirectoryInfo(WorkFolder).FullName);
            }
            catch (Exception e)
            {
                onfinished?.Invoke(true, true, "project manager: " + e.Message);
            }
        }
    }
}

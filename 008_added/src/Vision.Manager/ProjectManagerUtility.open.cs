/*
 * Opens a file dialog filtered to .fsv files and passes the chosen path to
 * HomePageOpenTemplate.OpenProject. Cancelling does nothing.
 */
namespace Vision.Manager
{
    public static partial class ProjectManagerUtility
    {
        /// <summary>
        /// 选择一个项目文件（.fsv）并打开
        /// </summary>
        public static void OpenExistProject()
        {
            FileBrowser.OpenFileAsync("FSV工程文件|*.fsv", (bool fileOk, string path) =>
            {
                if (fileOk)
                    HomePageOpenTemplate.OpenProject(path);
            });
        }
    }
}

/*
 * Exports the project as an executable; failure text comes back through error.
 */
namespace Vision.Manager.Compile
{
    /// <summary>
    /// 把项目导出为可执行程序
    /// </summary>
    public interface IOutputExe
    {
        bool OutputExe(string exeName, out string error);
    }
}

// A member of VisionApp (008_added/src/VisionApp.cs) held out of the build until VisionFontCollection is in it (it waits for
// action_s in DownloadHelper.cs, Global in Scripts/Account/Account.cs, objectDao in Database/Database.cs and VisionHelper_basic.cs):
// add it to VisionApp.cs then. FontManager, VisionFontCreateInfo, VisionFontSelection and ApplicationLauncher call it.
public static partial class VisionApp
{
    #region 字体
    /// <summary>
    /// 字体库：字体名与字体文件的对应，导入的字体文件
    /// </summary>
    public static VisionFontCollection FontCollection { get; } = new VisionFontCollection();
    #endregion
}

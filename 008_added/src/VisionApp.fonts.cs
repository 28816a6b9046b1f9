// VisionApp's font collection: FontManager, VisionFontCreateInfo, VisionFontSelection and ApplicationLauncher use it.
public static partial class VisionApp
{
    #region 字体
    /// <summary>
    /// 字体库：字体名与字体文件的对应，导入的字体文件
    /// </summary>
    public static VisionFontCollection FontCollection { get; } = new VisionFontCollection();
    #endregion
}

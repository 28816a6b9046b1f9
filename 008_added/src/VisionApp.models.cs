public static partial class VisionApp
{
    /// <summary>
    /// 3D物体的选择（层级面板点选、模型库放置后选中），经由运行时编辑器的选择
    /// </summary>
    public static VisionD3Selecter D3Selecter { get; } = new VisionD3Selecter();
}

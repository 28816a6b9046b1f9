// Members of VisionApp (008_added/src/VisionApp.cs) held out of the build until the classes they use are in it: add them
// to VisionApp.cs when ApplicationLauncher comes in (they are what it and the editor reach through VisionApp).
// RemoteResourceManager, AssetsUtility, VisionEditor/VisionSelecter (through Vision.Editor.VisionEditorUtility, pending),
// PlayerBuilder (observerve.cs) and VisionAnimationSystem are out until the data model and the editor are built.
public static partial class VisionApp
{
    // INIT adds:
    //     assets = new Vision.Assets.AssetsUtility(0);
    //     Builder = new PlayerBuilder();
    // (FontCollection: 008_added/pending/VisionApp.fonts.cs)

    /// <summary>
    /// 与资源服务器同步资源列表（update.json）到本地数据库
    /// </summary>
    public static void HandleRemoteResource()
    {
        RemoteResourceManager.HandleRemoteJsonUpdate();
    }

    /// <summary>
    /// 运行时的资源库：图片、资源包、文字预设
    /// </summary>
    public static Vision.Assets.AssetsUtility assets { get; private set; }

    /// <summary>
    /// 画布与画布元素的创建
    /// </summary>
    public static IVisionBuilder Builder { get; private set; }

    /// <summary>
    /// 编辑场景中的编辑器、选择器与撤销历史（进入编辑场景时由 VisionEditorUtility.Initialize 创建）
    /// </summary>
    public static Vision.Editor.VisionEditor Editor => Vision.Editor.VisionEditorUtility.Editor;
    public static Vision.Editor.VisionSelecter Selecter => Vision.Editor.VisionEditorUtility.Selecter;
    public static CalraRio.Unity.ITimeLineSystem History => Editor?.UndoSystem;

    /// <summary>
    /// 编辑场景中的动画编辑
    /// </summary>
    public static VisionAnimationSystem AnimationEditor => VisionAnimationSystem.animationEditor;
}

// VisionApp 中启动器一组的成员（ApplicationLauncher 与编辑器经由 VisionApp 取用的）：资源同步、资源库、画布构建、
// 编辑器/选择器/撤销历史、动画曲线、场景切换、窗口按钮、项目的更改与账号权限。
using System;

public static partial class VisionApp
{
    // (FontCollection: VisionApp.fonts.cs)

    /// <summary>
    /// 把本地的资源包文件（Data/ 与 Download/，表 LocalBundleFiles：模型库按包名从这里找到包文件）与资源服务器的资源列表（update.json）同步到本地数据库
    /// </summary>
    public static void HandleRemoteResource()
    {
        LocalResourceManager.UpdateLocalDatabase();
        RemoteResourceManager.HandleRemoteJsonUpdate();
    }

    /// <summary>
    /// 运行时的资源库：图片、资源包、文字预设
    /// </summary>
    public static Vision.Assets.AssetsUtility assets => _assets ??= new Vision.Assets.AssetsUtility(0);
    static Vision.Assets.AssetsUtility _assets;

    /// <summary>
    /// 画布与画布元素的创建
    /// </summary>
    public static IVisionBuilder Builder => _builder ??= new PlayerBuilder();
    static IVisionBuilder _builder;

    /// <summary>
    /// 编辑场景中的编辑器、选择器与撤销历史（进入编辑场景时由 VisionEditorUtility.Initialize 创建）
    /// </summary>
    public static Vision.Editor.VisionEditor Editor => Vision.Editor.VisionEditorUtility.Editor;
    public static Vision.Editor.VisionSelecter Selecter => Vision.Editor.VisionEditorUtility.Selecter;
    /// <summary>
    /// This is null whenever Editor is null, for example outside the edit scene; MarkAsSaved and
    /// GetIsProjectHasNew both allow for that.
    /// </summary>
    public static CalraRio.Unity.ITimeLineSystem History => Editor?.UndoSystem;

    /// <summary>
    /// 编辑场景中的动画编辑
    /// </summary>
    public static VisionAnimationSystem AnimationEditor => VisionAnimationSystem.animationEditor;

    /// <summary>
    /// 动画用的具名曲线（Managed/AnimateData，由 CurveEnumerator 读取），首次使用时读取
    /// </summary>
    public static System.Collections.Generic.IDictionary<string, UnityEngine.AnimationCurve> Curves => _curves ??= new CurveEnumerator();
    static System.Collections.Generic.IDictionary<string, UnityEngine.AnimationCurve> _curves;

    #region 场景切换（经由加载场景）
    public static void LoadHomePage() => ApplicationLauncher.singleton.LoadHomePage();
    public static void LoadEditor()
    {
        // Entering the editor resets change tracking: the template flag is cleared and savedStep
        // becomes null, so any later LastStep other than null counts as unsaved.
        templateUpdated = false;
        savedStep = null;
        ApplicationLauncher.singleton.LoadEditor();
    }
    public static void LoadMovieDirector() => ApplicationLauncher.singleton.LoadMovieDirector();

    /// <summary>
    /// 预览场景（ApplicationLauncher.LoadPreviewer 已停用，这里照它的步骤加载）
    /// </summary>
    [Obsolete("使用编辑器状态预览代替方案")]
    public static void LoadPreviewer()
    {
        var launcher = ApplicationLauncher.singleton;
        launcher.OnLoaderSceneLoaded.RemoveAllListeners();
        // The listeners are cleared first so that earlier handlers do not also fire; scene 3 loads
        // one second after the loader scene appears.
        launcher.OnLoaderSceneLoaded.AddListener(() => CalraRio.Unity.CoroutineHelper.DoInLater(() => UnityEngine.SceneManagement.SceneManager.LoadScene(3), 1f));
        launcher.LoadLoading();
    }
    #endregion

    #region 窗口
    public static void MiniSize() => ApplicationLauncher.HandleMinimize();
    public static void MaxSize() => ApplicationLauncher.HandleMaximize();
    public static void Close() => ApplicationLauncher.HandleClose();
    public static void ExitProgram() => ApplicationLauncher.HandleClose();
    public static void DragWindow() => ApplicationLauncher.MoveWindow();
    #endregion

    #region 项目的更改
    /// <summary>
    /// savedStep holds the history step that was current at the last save; because it is typed
    /// object, the comparison in GetIsProjectHasNew is by reference.
    /// </summary>
    static bool templateUpdated;
    static object savedStep;

    /// <summary>
    /// 模板（画布设置等不经撤销历史的内容）有了更改
    /// </summary>
    public static void MarkAsTemplateUpdate()
    {
        templateUpdated = true;
    }

    /// <summary>
    /// 项目已保存到它的文件：此后直到下一次编辑（或撤销、重做）没有尚未保存的更改
    /// </summary>
    public static void MarkAsSaved()
    {
        templateUpdated = false;
        // With no history present, savedStep becomes null.
        savedStep = History?.LastStep;
    }

    /// <summary>
    /// 编辑中的项目是否有尚未保存的更改：模板有更改，或可撤销的编辑不再是保存时（或载入时）的那一步
    /// </summary>
    public static bool GetIsProjectHasNew()
    {
        // Outside the Edit state the answer is always false, and a missing history counts as
        // unchanged.
        return AppState == ApplicationState.Edit && (templateUpdated || (History != null && History.LastStep != savedStep));
    }
    #endregion

    /// <summary>
    /// 登录的账号是否有权使用；无权时打开登录页（未登录）或升级页
    /// </summary>
    public static bool AccessRight(string rights)
    {
        // Signed-out users are sent to the login page and signed-in users without the right to the
        // purchase page; in both cases the caller gets false and should not proceed.
        if (AccessRightNowindow(rights))
            return true;
        if (Account.AccountState != AccountState.已登录)
            EwbManager.Login();
        else
            EwbManager.Purchase();
        return false;
    }
}

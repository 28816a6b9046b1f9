/*
 * A singleton editor panel that ties its own activity and the 2D root's input to the visibility
 * the EditorPanel base reports. Public KeyCode fields hold the shortcut bindings. Start wires the
 * adjust-path button and registers a 2D locker that reports whether the main menu dropdown is
 * open; OnDestroy removes both. Showing the panel preloads the prefab panel and enables 2D input.
 * Hiding it cancels the selection and disables 2D input.
 */
using UnityEngine;
using UnityEngine.UI;
using Vision;
using Vision.Animation;
using Vision.Module;
using CalraRio.Unity;
using Newtonsoft.Json;


public class VisionEditorPanel : EditorPanel<VisionEditorPanel>
{
    private CanvasGroup D2Canvas;

    public Button ShowAdjustPanelBtn;

    /// <summary>
    /// 主菜单子节点，用于关闭时，快捷菜单也关闭
    /// </summary>
    [SerializeField]
    private GameObject m_MenuDropObject;
    /// <summary>
    /// 主菜单子节点，用于关闭时，快捷菜单也关闭
    /// </summary>
    public static GameObject MenuDropObject => singleton.m_MenuDropObject;

    /// <summary>
    /// 保存作品
    /// </summary>
    public KeyCode SaveProjectKey = KeyCode.S;
    /// <summary>
    /// 撤销
    /// </summary>
    public KeyCode UndoKey = KeyCode.Z;
    /// <summary>
    /// 重做
    /// </summary>
    public KeyCode RedoKey = KeyCode.Y;
    /// <summary>
    /// 快捷键，创建：画布
    /// </summary>
    public KeyCode Quick_Canvas = KeyCode.P;
    /// <summary>
    /// 快捷键，创建：图片
    /// </summary>
    public KeyCode Quick_Image = KeyCode.I;
    /// <summary>
    /// 快捷键，创建：文本
    /// </summary>
    public KeyCode Quick_Text = KeyCode.T;
    /// <summary>
    /// 快捷键，复制所选项目
    /// </summary>
    public KeyCode Content_Copy = KeyCode.C;
    /// <summary>
    /// 快捷键，剪切所选项目
    /// </summary>
    public KeyCode Content_Cut = KeyCode.X;
    /// <summary>
    /// 快捷键，粘贴：对选中文本内容使用
    /// </summary>
    public KeyCode Content_Paste = KeyCode.V;
    /// <summary>
    /// 快捷键，克隆已选对象
    /// </summary>
    public KeyCode Content_Clone = KeyCode.D;
    /// <summary>
    /// 快捷键，删除已选对象，第一个
    /// </summary>
    public KeyCode Content_Delete_1 = KeyCode.Backspace;
    /// <summary>
    /// 快捷键，删除已选对象，第二个
    /// </summary>
    public KeyCode Content_Delete_2 = KeyCode.Delete;
    /// <summary>
    /// 快捷键，聚焦当前元素
    /// </summary>
    public KeyCode FocusTo = KeyCode.F;
    /// <summary>
    /// 快捷键，漫游编辑
    /// </summary>
    public KeyCode RoamSwitch = KeyCode.Space;
    /// <summary>
    /// 快捷键，聚焦到所有元素的布局中心
    /// </summary>
    public KeyCode ViewCenter = KeyCode.V;
    /// <summary>
    /// 快捷键，预览
    /// </summary>
    public KeyCode Preview = KeyCode.P;

    /// <summary>
    /// Resolves to the base class's shared instance, which MenuDropObject reads through.
    /// </summary>
    public static VisionEditorPanel singleton => EditorPanel<VisionEditorPanel>.instance;

    protected override void Awake()
    {
        base.Awake();
        // The visibility listener is added in Awake, so it is in place before Start and before any
        // later visibility change.
        OnVisibleChanged.AddListener(OnVisibleChange);
    }

    private void Start()
    {
        SubscribeEvents();
    }
    private void OnDestroy()
    {
        UnSubscribeEvents();
    }

    private void SubscribeEvents()
    {
        ShowAdjustPanelBtn.onClick.AddListener(OnShowAdjustPathPanelButtonClick);
        // The same method is passed to UnRegister2DLockers on destroy, so the registration can be
        // matched and removed.
        VisionApp.Register2DLockers(MainMenuState);
    }
    private void UnSubscribeEvents()
    {
        ShowAdjustPanelBtn.onClick.RemoveListener(OnShowAdjustPathPanelButtonClick);
        VisionApp.UnRegister2DLockers(MainMenuState);
    }

    /// <summary>
    /// 主菜单子菜单打开状态
    /// </summary>
    /// <returns></returns>
    private bool MainMenuState()
    {
        // Returns false when the dropdown object is unassigned or destroyed.
        return m_MenuDropObject && m_MenuDropObject.activeInHierarchy;
    }

    /// <summary>
    /// 打开调整路径面板
    /// </summary>
    private void OnShowAdjustPathPanelButtonClick()
    {
        PlayQueueAdjust.instance.SetOn();
    }

    private void OnVisibleChange(bool visile)
    {
        // The panel's own GameObject follows visibility.
        gameObject.SetActive(visile);
        if (!D2Canvas)
        {
            // The 2D root's CanvasGroup is looked up on the first visibility change and then
            // cached.
            D2Canvas = VisionApp.Editor.Data.D2Root.RawComponent<CanvasGroup>();
        }
        if (visile)
        {
            PrefabAndPropertiesPanelController.instance.preload();
            D2Canvas.interactable = D2Canvas.blocksRaycasts = true;
        }
        else
        {
            // Clearing the selection before input is disabled stops a selection from staying
            // active while the panel is hidden.
            VisionApp.Selecter.ManaulCancelSelect();
            D2Canvas.interactable = D2Canvas.blocksRaycasts = false;
        }
    }
}

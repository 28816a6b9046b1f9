/*
 * A toolbar whose buttons are wired in Start and unwired in OnDestroy. Each frame, Update copies
 * CanUndo and CanRedo from the undo system into the Undo and Redo buttons. Handlers hand off to
 * VisionApp.Editor, EditorSystem or the settings panel. _PreviewCurrent derives a start index from
 * the current selection, and _GotoHomePage asks whether to save unsaved changes before leaving.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Vision;
using Vision.Module;
using CalraRio.Unity;

public class EditorMenuTools : MonoBehaviour
{
    public Button Undo;
    public Button Redo;
    public Button HomePage;
    public Button InsertContent;
    public Button RTEditor;
    public Button EnableAlignBall;
    public Button RecrectScreen;
    public Button SaveProject;
    public Button Preview;
    public Button PreviewAll;
    public Button Output;
    public Button SettingBtn;
    public Button AnimateSet;

    void Start()
    {
        SubscribeEvents();
    }

    void OnDestroy()
    {
        UnSubscribeEvents();
    }

    void Update()
    {
        // Polled every frame, so the buttons follow undo-history changes made from anywhere.
        Undo.interactable = VisionApp.Editor.UndoSystem.CanUndo;
        Redo.interactable = VisionApp.Editor.UndoSystem.CanRedo;

    }

    void SubscribeEvents()
    {
        Undo.onClick.AddListener(_Undo);
        Redo.onClick.AddListener(_Redo);
        HomePage.onClick.AddListener(_GotoHomePage);
        InsertContent.onClick.AddListener(_InsertContent);
        RTEditor.onClick.AddListener(_EnableRuntimeEditor);
        EnableAlignBall.onClick.AddListener(_EnableAlignBall);
        RecrectScreen.onClick.AddListener(CorectSceenPosition);
        SettingBtn.onClick.AddListener(_OnOpenSettingPanelClick);
        SaveProject.onClick.AddListener(_SaveProject);
        Preview.onClick.AddListener(_PreviewCurrent);
        PreviewAll.onClick.AddListener(_Preview);
        Output.onClick.AddListener(_ShowOutputPanel);
        AnimateSet.onClick.AddListener(_SettingAnimate);
    }

    void UnSubscribeEvents()
    {
        Undo.onClick.RemoveListener(_Undo);
        Redo.onClick.RemoveListener(_Redo);
        HomePage.onClick.RemoveListener(_GotoHomePage);
        InsertContent.onClick.RemoveListener(_InsertContent);
        RTEditor.onClick.RemoveListener(_EnableRuntimeEditor);
        EnableAlignBall.onClick.RemoveListener(_EnableAlignBall);
        RecrectScreen.onClick.RemoveListener(CorectSceenPosition);
        SettingBtn.onClick.RemoveListener(_OnOpenSettingPanelClick);
        SaveProject.onClick.RemoveListener(_SaveProject);
        Preview.onClick.RemoveListener(_PreviewCurrent);
        PreviewAll.onClick.RemoveListener(_Preview);
        Output.onClick.RemoveListener(_ShowOutputPanel);
        AnimateSet.onClick.RemoveListener(_SettingAnimate);
    }

    void _OnOpenSettingPanelClick()
    {
        MainSettingPanel.singleton.SetOn();
    }

    void _SettingAnimate()
    {

    }

    void _SaveProject()
    {
        VisionApp.Editor.Saver.Save();
    }

    void _ShowOutputPanel()
    {
        // Looks up the panel manager in the scene on every click.
        FindObjectOfType<EditorPanelManager>().ShowOutoutSetting(null);


    }
    void _Preview()
    {
        // The "preview all" button always starts from index 0.
        EditorSystem.PreviewCurrent(0);

    }
    /// <summary>
    /// 针对当前物体的预览
    /// </summary>
    void _PreviewCurrent()
    {
        // The start index comes from the selected item's canvas, which is the item itself when it
        // is a canvas and otherwise its parent's canvas component. If nothing is selected it falls
        // back to the selected canvas, and then to 0.
        MonoVisionItem mvi = VisionApp.Editor.Data.CurrentSelect;
        int StartIndex = 0;
        if (mvi)
        {
            MonoVisionCanvas mvc = mvi as MonoVisionCanvas;
            if (!mvc)
            {
                mvc = mvi.transform.parent.GetComponent<MonoVisionCanvas>();
            }
            // Subtracts one from GetSerializeIndex: a result of 3 starts the preview at 2.
            StartIndex = GroupPlayControl.GetSerializeIndex(mvc) - 1;
        }
        else if (VisionApp.Editor.Data.CurrentSelectedCanvas)
        {
            var canvas = VisionApp.Editor.Data.CurrentSelectedCanvas;
            if (canvas)
                StartIndex = GroupPlayControl.GetSerializeIndex(canvas) - 1;
        }
        else
        {
            StartIndex = 0;
        }
        EditorSystem.PreviewCurrent(StartIndex);
    }

    /// <summary>
    /// 两侧镜头位置转正，用在恢复误操作的时候
    /// </summary>
    void CorectSceenPosition()
    {
        // Works on a copy of the camera transform: it zeroes the roll and keeps pitch and yaw, so
        // (20, 45, 7) becomes (20, 45, 0), rebuilds the rotation from those angles, and then
        // refocuses the camera on it.
        VirtualTransform vt = VirtualTransform.FromTransform(CameraView.Singleton.gameObject.transform);
        Vector3 euler = vt.LocalEulerAngles;
        euler.z = 0;
        vt.LocalEulerAngles = euler;
        Quaternion q = vt.Rotation;
        q.eulerAngles = euler;
        vt.Rotation = q;
        CameraView.Singleton.FocusTo(vt);

    }

    void _EnableAlignBall()
    {
        Debug.Log("激活对齐用的小球");
    }
    void _EnableRuntimeEditor()
    {
        VisionApp.isRuntimeEditor = true;
    }
    void _InsertContent()
    {
        VisionApp.Editor.ImportAndBuildNewImage();
    }
    void _GotoHomePage()
    {
        // Only asks when there are unsaved changes. No goes home without saving, Cancel stays, and
        // Yes saves through BackHomeSaveProject and returns here. Any other result is logged and
        // still goes home.
        if (VisionApp.GetIsProjectHasNew())
        {
            var result = CalraRio.Win32.MessageBox.ShowTopMost("项目有更改且尚未保存，是否保存内容并且退出", "返回主页", CalraRio.Win32.DefaultButtons.Buttons3
                );

            switch (result)
            {
                case CalraRio.Win32.DialogResult.No:
                    break;
                case CalraRio.Win32.DialogResult.Cancel:
                    return;
                case CalraRio.Win32.DialogResult.Yes:
                    VisionApp.Editor.BackHomeSaveProject();
                    return;
                default:
                    Debug.LogError("退出检测的时候返回了错误的结果：" + result);
                    break;
            }
        }

        VisionApp.LoadHomePage();
    }
    /// <summary>
    /// Raised after the undo system has applied the undo or redo.
    /// </summary>
    public UnityEvent OnUndo = new UnityEvent();
    public UnityEvent OnRedo = new UnityEvent();
    void _Redo()
    {
        VisionApp.Editor.UndoSystem.Redo();
        OnRedo?.Invoke();
    }
    void _Undo()
    {
        VisionApp.Editor.UndoSystem.Undo();
        OnUndo?.Invoke();
    }
}

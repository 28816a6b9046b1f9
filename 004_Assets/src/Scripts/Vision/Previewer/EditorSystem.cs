/*
 * Switches the app between the editor and the preview panel. The static PreviewCurrent checks that
 * nothing is still loading and that at least one canvas exists, then records the start stage in
 * EditorPreview.StartIndex, hides the editor, and shows the preview with its loading mask.
 * QuitPreview shows the editor again and redisplays all canvases. Both go through the instance set
 * in Start and cleared in OnDestroy.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using static Vision.Editor.VisionEditor;

public class EditorSystem : MonoBehaviour
{
    #region Static

    internal static EditorSystem instance;

    #endregion Static

    #region Attach

    [SerializeField]
    Camera MainCam;

    [SerializeField]
    CanvasGroup editor;

    private EditorPreview previewer;

    [SerializeField]
    EditorLoadingMask mask;

    [SerializeField]
    WaterMark mark;

    #endregion Attach

    #region React

    internal static bool InPreviewing { get; private set; } = false;

    #endregion React

    private void Start()
    {
        instance = this;

        mask.Init();
    }

    private void OnDestroy()
    {
        instance = null;
    }

    #region Preview Progress

    private void PreviewCurrent()
    {
        editor.gameObject.SetActive(false);
        previewer.SetOn();
        mark.gameObject.SetActive(!VisionApp.AccessRightNowindow("3"));
    }

    private void EnableEditor()
    {
        editor.gameObject.SetActive(true);
        previewer.SetOff(true);
    }

    #endregion Preview Progress

    #region Method

    /// <summary>
    /// index is the stage the preview jumps to once ready; 0 starts from the beginning.
    /// </summary>
    internal static void PreviewCurrent(int index = 0)
    {
        if (LoadingBlock.IsOn)
        {
            UnityEngine.Debug.LogWarning("一些东西未完成，无法预览");
            return;
        }
        if (VisionApp.Editor.Data.CanvasDataActives.Count == 0)
        {
            VisionTipsText.ShowTip("为创建任何画布,暂不支持预览,\n请先<b><color=blue>创建画布</color></b>和其他内容之后\n再尝试预览", 3.5f, 0.25f);
            return;
        }
        InPreviewing = true;
        // The previewer reference is taken from EditorPreview.instance on every call.
        instance.previewer = EditorPreview.instance;
        EditorPreview.StartIndex = index;
        instance.PreviewCurrent();
        EditorLoadingMask.Show(true);
    }

    /// <summary>
    /// Try to get the MainCamera. Might Be null.
    /// </summary>
    internal static Camera MainCamera
    {
        get
        {
            return instance?.MainCam;
        }
    }

    /// <summary>
    /// Shows the loading mask with its text, clears the flag and reactivates the editor.
    /// EditorPreview.QuitPlay calls this after quitting its player.
    /// </summary>
    internal static void QuitPreview()
    {
        EditorLoadingMask.Show(true);
        EditorLoadingMask.SetText("加载编辑器中...", false);
        InPreviewing = false;
        instance.EnableEditor();
        MonoVisionCanvasVisible.RedisplayAllCanvas();
    }

    #endregion Method
}

/*
 * Keeps one scene-wide manager that switches between the vision editor and runtime editor panels
 * and keeps only one of three settings panels open at a time. Update compares the runtime panel's
 * state with VisionApp.isRuntimeEditor each frame, so other code switches editors by setting that
 * flag, and the matching load event fires after the swap. A second instance throws in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Battlehub.RTHandles;
using UnityEngine.Events;

public class EditorPanelManager : MonoBehaviour
{
    public static EditorPanelManager singleton;
    public EditorPanel VisionEditor;
    public EditorPanel RuntimeEditor;
    [Space]
    public EditorPanel MainSetting;
    public EditorPanel CanvasPathAdjust;
    public EditorPanel OutputSetting;
    public EditorPanel ThrowaleWin;
    [HideInInspector]
    public UnityEvent OnLoadRuntimeEditor = new UnityEvent();
    [HideInInspector]
    public UnityEvent OnLoad2DEditor = new UnityEvent();
    [Obsolete]
    public Button GoRuntimeEditor;
    public Button GoVisionEditor;

    public bool AnyPanel { get { return anyPanelOn(); } }
    void Awake()
    {
        if (singleton)
        {
            throw new Exception("无法实例化多个页面管理器");
        }
        singleton = this;
    }
    private void OnDestroy()
    {
        singleton = null;
    }
    void Start()
    {
        GoVisionEditor.onClick.AddListener(() =>
        {
            Battlehub.RTHandles.SceneGizmo gizmo = GameObject.FindObjectOfType<Battlehub.RTHandles.SceneGizmo>();
            if (gizmo)
            {
                gizmo.IsPerspective = true;
            }
            // Only the flag is set here; the panels swap on the next Update.
            VisionApp.isRuntimeEditor = false;
        });

        VisionApp.isRuntimeEditor = false;
        // Setting the flag false and showing the vision editor means the first Update finds no
        // mismatch while the runtime panel is off.
        VisionEditor.SetOn(null);
    }
    void Update()
    {
        if (RuntimeEditor.isOn != VisionApp.isRuntimeEditor)
        {
            if (RuntimeEditor.isOn)
            {
                RuntimeEditor.SetOff(true);
                VisionEditor.SetOn(null);

                OnLoad2DEditor?.Invoke();
            }
            else
            {
                RuntimeEditor.SetOn(null);
                VisionEditor.SetOff(true);
                OnLoadRuntimeEditor?.Invoke();
            }
        }
    }
    private bool anyPanelOn()
    {
        try
        {
            // A missing panel reference throws and is caught, so the result is true and the editor
            // counts as blocked.
            return MainSetting.isOn || CanvasPathAdjust.isOn || OutputSetting.isOn;
        }
        catch
        {
            Debug.LogWarning("Error blocks editor in editor panel manager");
            return true;
        }
    }
    public void ShowMainSetting(EditorPanel panel)
    {
        // The passed panel becomes the fallback and is hidden; closing the other two with fall
        // true reopens any fallback they had stored.
        MainSetting.SetOn(panel);
        CanvasPathAdjust.SetOff(true);
        OutputSetting.SetOff(true);
    }


    public void ShowCanvasPathAdjust(EditorPanel panel)
    {
        CanvasPathAdjust.SetOn(panel);
        MainSetting.SetOff(true);
        OutputSetting.SetOff(true);
    }


    public void ShowOutoutSetting(EditorPanel panel)
    {
        // Here the other two close first, so any fallback they reopen can still be hidden when
        // OutputSetting opens with the passed panel.
        CanvasPathAdjust.SetOff(true);
        MainSetting.SetOff(true);
        OutputSetting.SetOn(panel);
    }
}

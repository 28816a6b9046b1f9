/*
 * Shows the transform and animation options of the runtime editor's active selection. Update
 * re-displays whenever the selected GameObject changes, and marks the transform data dirty while a
 * transform handle is dragged. The property is pushed to the drawer only once no key or mouse
 * button is held. With nothing selected, only the empty-selection tip is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using CalraRio;

public class ObjectPropertiesPanel : EditorPanel<ObjectPropertiesPanel>
{
    #region unity instance
    [SerializeField]
    HiePropertyDrawer_Transform transformComponent;

    [SerializeField]
    GameObject EmptySelectTips;

    [SerializeField]
    ObjectPropertiesPanelAnimations animationsOption;
    #endregion  

    GameObject activeGameobject;
    HieProperty_Transform m_Property;

    /// <summary>
    /// Set while a handle drags; cleared by UpdatePanelProperties.
    /// </summary>
    bool transformDataDirty;

    void Start()
    {
        OnVisibleChanged.AddListener(panelVisibleChanged);
    }

    void panelVisibleChanged(bool arg0)
    {
        if (arg0)
        {
            OnDisplayPropertiesPanel();
        }
        else
        {
            OnHidePropertiesPanel();
        }
    }

    void Update()
    {
        ObjectDirtyCheck();

        Battlehub.RTHandles.BaseHandle handle = Editor().Tools.ActiveTool as Battlehub.RTHandles.BaseHandle;
        if (handle && handle.IsDragging)
        {
            transformDataDirty = true;
        }

        if (canDirtyCheck() && transformDataDirty)
        {
            UpdatePanelProperties();
        }
    }

    static bool canDirtyCheck()
    {
        // Input.anyKey also counts mouse buttons, so a refresh after a drag waits until the mouse
        // is released.
        return !Input.anyKey;
    }

    void UpdatePanelProperties()
    {
        transformDataDirty = false;
        transformComponent.SetProperty(m_Property);
        Debug.Log("Update Properties");
    }

    private Battlehub.RTCommon.IRTE Editor()
    {
        return VisionRuntimeEditor.instance.Editor;
    }

    void ObjectDirtyCheck()
    {
        GameObject go = VisionRuntimeEditor.instance.Editor.Selection.activeGameObject;
        if (go != activeGameobject)
        {
            OnDisplayPropertiesPanel();
        }
    }

    void OnDisplayPropertiesPanel()
    {
        // Stored even when null, so ObjectDirtyCheck stays quiet until the selection changes
        // again.
        activeGameobject = Editor()?.Selection.activeGameObject;
        if (!activeGameobject)
        {
            EmptySelectTips.SetActive(true);
            return;
        }

        EmptySelectTips.SetActive(false);

        // Created once and reused for every later selection.
        if (m_Property == null)
        {
            m_Property = new HieProperty_Transform();
        }

        m_Property.FieldName = "transform";
        m_Property.Value = activeGameobject.transform;
        transformComponent.SetProperty(m_Property);

        // Null when the object has no MonoVisionPlayable, which turns the animation section off.
        AnimateController com = activeGameobject.GetComponent<MonoVisionPlayable>()?.TestAnimationStates();
        if (com)
        {
            animationsOption.SetOn(com);
        }
        else
        {
            animationsOption.SetOff();
        }
    }
    
    void OnHidePropertiesPanel()
    {
        
    }
}

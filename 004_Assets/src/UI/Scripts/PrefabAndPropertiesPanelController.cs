
/*
 * Switches which editor panel is shown, keeping one panel on at a time. Panels maps each toggle to
 * a panel and a name. Lookups compare those names with panelNames or literal strings, so a name
 * that does not match finds nothing. Toggle changes from the CustomToggleGroup, selection
 * callbacks and deselection all lead to ActivePanelItem, which calls SetOn on the matching entry
 * and SetOff(true) on every other. preload turns everything off and opens the image prefab panel,
 * both on Start and again whenever the 2D editor loads.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Vision;
using Vision.Module;

using Common;

public class PrefabAndPropertiesPanelController : MonoBehaviour
{
    public static PrefabAndPropertiesPanelController instance;

    /// <summary>
    /// 注意!!!,名字必须符合PanelMapItem中的名字匹配规则
    /// 顺序无定义
    /// </summary>
    [Header("注意名字,匹配内部规则")]
    [SerializeField] private PanelMapItem[] Panels;
    public CustomToggleGroup group;

    /// <summary>
    /// The typed getters index into this array, so reordering it changes what each getter returns.
    /// </summary>
    private readonly string[] panelNames = {
        "ImagePrefabPanel",//0
        "TextPrefabsPanel",//1
        "LightPropertiesPanel",//2
        "SkyboxPresetPanel",//3
        "ShapeOn", //4
        "ImagePropertiesPanel",//5
        "TextPropertiesPanel",//6
        "TextsPropertiesPanel",//7
        "MixedPropertiesPanel",//8
        "SVGShapePropertiesPanel"//9
    };
    bool e_togglelock = false;

    public LocalImageCollectionsPanel GetImagePrefabsPanel => ArrayHelper.Find(Panels, (o) => o.itemName.Equals(panelNames[0])).panel as LocalImageCollectionsPanel;
    public TextPrefabsPanel GetTextPrefabsPanel => getPanel<TextPrefabsPanel>(1);
    public EnviournmentSetting GetLightPropertiesPanel => getPanel<EnviournmentSetting>(2);
    public SkyboxPreviewPanel GetSkyboxPersetPanel => getPanel<SkyboxPreviewPanel>(3);
    
    public ImagePropertiesPanel GetImagePropertiesPanel => getPanel<ImagePropertiesPanel>(5);
    public TextPropertiesPanel GetTextPropertiesPanel => getPanel<TextPropertiesPanel>(6);
    public MultipleTextPropertiesPanel GetTextsPropertiesPanel => getPanel<MultipleTextPropertiesPanel>(7);
    public MixedPropertiesPanel GetMixedPropertiesPanel => getPanel<MixedPropertiesPanel>(8);


    /// <summary>
    /// These read each panel type's static instance and do not depend on the Panels array.
    /// </summary>
    public LocalImageCollectionsPanel ImagePrefabsPanel => LocalImageCollectionsPanel.instance;
    public TextPrefabsPanel TextPrefabsPanel => TextPrefabsPanel.instance;
    public EnviournmentSetting LightPropertiesPanel => EnviournmentSetting.instance;
    public SkyboxPreviewPanel SkyboxPersetPanel => SkyboxPreviewPanel.instance;
    public ImagePropertiesPanel ImagePropertiesPanel => ImagePropertiesPanel.instance;
    public TextPropertiesPanel TextPropertiesPanel => TextPropertiesPanel.instance;
    public MultipleTextPropertiesPanel TextsPropertiesPanel => MultipleTextPropertiesPanel.instance;
    public MixedPropertiesPanel MixedPropertiesPanel => MixedPropertiesPanel.instance;

    /// <summary>
    /// Finds the first entry whose name equals panelNames[index] and casts its panel with as,
    /// giving null for a wrong type. A missing or destroyed panel also returns null.
    /// </summary>
    private T getPanel<T>(int index) where T : EditorPanel<T>
    {
        EditorPanel panel = ArrayHelper.Find(Panels, (o) => o.itemName.Equals(panelNames[index])).panel;
        if (panel)
        {
            return panel as T;
        }

        return default;
    }

    void Awake()
    {
        instance = this;
        // 在VisionEditor的team对象上会有一个隐藏的本脚本，需要外部缘由触发执行。
        if (ApplicationLauncher.HasRunLauncher == false)
        {
            // Start does not run on a disabled behaviour, so the subscriptions below wait until
            // something enables this component.
            this.enabled = false;
        }
    }

    void Start()
    {
        // Keeps one toggle always on, so the area never shows no panel through the toggles.
        group.allowSwitchOff = false;

        preload();

        group.OnToggleChanged.AddListener(InvokeTogglePanel);

        // Relies on Panels having at least one entry; the first entry's toggle is the default.
        group.NotifyToggleOn(Panels[0].toggle);

        VisionApp.Selecter.OnItemCancelSelect += OnCancelSelectIten;

        EditorPanelManager.singleton.OnLoad2DEditor.AddListener(OnVisionEditorLoaded);
    }

    private void OnVisionEditorLoaded()
    {
        preload();
    }

    /// <summary>
    /// 如果要修改开启检视面板的逻辑，请修改本方法
    /// </summary>
    /// <param name="panelName"></param>
    void SetOnPanel(string panelName)
    {
        // If no entry has the name, the panels stay as they are.
        if (ArrayHelper.TryFind(Panels, out PanelMapItem value, (PanelMapItem item) => panelName.Equals(item.itemName)))
        {
            ActivePanelItem(value);
        }
    }

    /// <summary>
    /// 面板执行SetOn
    /// </summary>
    /// <param name="panelItem"></param>
    private void ActivePanelItem(PanelMapItem panelItem)
    {
        for (int i = 0; i < Panels.Length; i++)
        {
            // PanelMapItem does not override Equals, so only the very entry found by the caller is
            // switched on.
            if (Panels[i].Equals(panelItem))
            {
                Panels[i].panel?.SetOn();
            }
            else
            {
                Panels[i].panel?.SetOff(true);
            }
        }
    }

    private void InvokeTogglePanel(Toggle tg)
    {
        e_togglelock = true;
        e_togglelock = false;

        // Every panel is turned off first, so if no entry owns the toggle, all of them stay off.
        for (int i = 0; i < Panels.Length; i++)
        {
            Panels[i]?.panel?.SetOff(true);
        }

        if (ArrayHelper.TryFind(Panels, out PanelMapItem target, (PanelMapItem item) => tg.Equals(item.toggle)))
        {
            ActivePanelItem(target);
        }
    }

    /// <summary>
    /// Deselecting an item reopens the panel of the active toggle, replacing any properties panel.
    /// </summary>
    private void OnCancelSelectIten(MonoVisionItem mvi)
    {
        if (e_togglelock)
        {
            return;
        }
        LoadPrefabPanel();
    }

    private void OnDestroy()
    {
        VisionApp.Selecter.OnItemCancelSelect -= OnCancelSelectIten;
        group.OnToggleChanged.RemoveAllListeners();
    }
    internal void LoadPrefabPanel()
    {
        Toggle activeToggle = group.ActiveToggle;
        if (!activeToggle)
        {
            // Falls back to the first entry when no toggle is active.
            activeToggle = Panels[0].toggle;
        }
        InvokeTogglePanel(activeToggle);
    }

    internal void preload()
    {
        for (int i = 0; i < Panels.Length; i++)
        {
            if (Panels[i].panel)
            {
                Panels[i].panel.SetOff(true);
            }
        }

        if (ArrayHelper.TryFind(Panels, out PanelMapItem imagePrefabItem, (PanelMapItem item) => item.itemName.Equals("ImagePrefabPanel")))
        {
            ActivePanelItem(imagePrefabItem);
        }
        else
        {
            Debug.LogError("未能找到图像预制件面板, 无法加载");
        }
    }

    /// <summary>
    /// Ignored while animation editing. Two texts open panelNames[7]; a text with an image opens
    /// panelNames[8] as soon as the first non-text is met. One item goes to OnSelectItem; an empty
    /// array does nothing.
    /// </summary>
    internal void OnSelectItems(MonoVisionItem[] mvis)
    {
        if (VisionApp.AnimationEditor.AnimationEditing)
        {
            return;
        }
        if (mvis.Length > 1)
        {
            for (int i = 0; i < mvis.Length; i++)
            {
                if (mvis[i] is MonoVisionText == false)
                {
                    SetOnPanel(panelNames[8]);
                    return;
                }
            }
            SetOnPanel(panelNames[7]);
            return;
        }
        if (mvis.Length == 1)
        {
            OnSelectItem(mvis[0]);
            Debug.LogFormat("选择了单个对象, " );
        }
    }

    /// <summary>
    /// Picks a panel by the item's runtime type and stops at the first check that matches; types
    /// not listed leave the panels unchanged.
    /// </summary>
    internal void OnSelectItem(MonoVisionItem mvi)
    {
        if (VisionApp.AnimationEditor.AnimationEditing)
        {
            return;
        }
        if (mvi is MonoVisionText)
        {
            SetOnPanel("TextPropertiesPanel");
        }
        else if (mvi is MonoVisionCanvas)
        {
            SetOnPanel("Hierarchy");
        }
        else if (mvi is MonoVisionImage)
        {
            SetOnPanel("ImagePropertiesPanel");
        }
        else if (mvi is MonoVisionSVG)
        {
            SetOnPanel("SVGShapePropertiesPanel");
        }
        else if (mvi is MonoVisionVideo)
        {
            SetOnPanel("VideoPropertiesPanel");
        }
    }

    /// <summary>
    /// Serializable so the inspector can fill the Panels array; itemName starts empty rather than
    /// null.
    /// </summary>
    [Serializable]
    private class PanelMapItem
    {
        public Toggle toggle;
        public EditorPanel panel;
        public string itemName = string.Empty;
    }

}

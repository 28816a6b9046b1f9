/*
 * A picker panel that lists the available animations under category tabs. Start hides the panel,
 * builds one tab toggle per key of VisionAnimationSystem.Animations.Animations plus a
 * special-animations tab, and fills the list for the active tab from a pool of
 * VisionAnimateInfoPreview items. Before showing the panel, AddNewAnimate, ModifyNewAnimate and
 * AddNewAnimateAsHierarchyItem each store what a pick should do in the static
 * OnPanelSelectAnimate. Clicking an entry calls OnSelectAnimate, which runs that action, refreshes
 * AnimationSettingPanel and closes the picker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DisplayText = System.String;
using Stack = System.Collections.Generic.Stack<VisionAnimateInfoPreview>;

public class AnimateEnumPanel : EditorPanel<AnimateEnumPanel> {
    [SerializeField]
    Button close;
    [SerializeField]
    Text fan;
    [SerializeField]
    DS Ds;
    [SerializeField]
    GameObject NoneAnimateSetGo;

    const string specialAnimName = "特殊动画";
    ToggleGroup toggleGroup;

    /// <summary>
    /// The pool for the list entries. Every entry counts as visible, and new entries are cloned
    /// next to the prefab under the same parent.
    /// </summary>
    [Serializable]
    class DS : UIPanelDataStruct<VisionAnimateInfoPreview> {
        protected override Func<VisionAnimateInfoPreview, bool> checkInVisibleMethod => i => true;
        protected override VisionAnimateInfoPreview instantiate() {
            return Instantiate(prefab, prefab.transform.parent);
        }
    }

    /// <summary>
    /// The template tab and the prefab are hidden so only their clones show. DrawTabFans must run
    /// before TurnOnFirstOption because it finds toggleGroup.
    /// </summary>
    void Start() {
        SetOff(true);
        fan.gameObject.SetActive(false);
        Ds.prefab.gameObject.SetActive(false);
        Ds.freeToUse = new Stack();
        RegisterEvent();

        var animations = VisionAnimationSystem.Animations.Animations;
        DrawTabFans(animations.Keys);
        TurnOnFirstOption();
        Refresh();




    }

    /// <summary>
    /// A single static action shared by all callers; the last assignment before SetOn decides what
    /// a pick does.
    /// </summary>
    static Action<VisionAnimateInfo> OnPanelSelectAnimate;

    /// <summary>
    /// Both calls are null-conditional, so a pick with no action set or no settings panel open is a
    /// no-op for that part.
    /// </summary>
    internal static void OnSelectAnimate(VisionAnimateInfo anim) {
        OnPanelSelectAnimate?.Invoke(anim);
        EditorPanel<AnimationSettingPanel>.instance?.RefreshVirtualData();
    }

    /// <summary>
    /// Turning the first tab on fires OnToggleChanged, which calls Refresh, but only if that tab
    /// was off.
    /// </summary>
    private void TurnOnFirstOption() {
        var toggles = toggleGroup.GetComponentsInChildren<Toggle>();
        if (toggles != null && toggles.Length > 0) {
            toggles[0].isOn = true;
        }
    }

    private void RegisterEvent() {
        close.onClick.AddListener(() => SetOff(true));
        OnVisibleChanged.AddListener(PanelStateChanged);
    }
    Toggle SpecialAnimateTitle;
    private void PanelStateChanged(bool arg0) {
        if (arg0) {
            OnDisplayPanel();
        } else {
            OnClosePanel();
        }
    }

    private void OnClosePanel() {

    }

    private void OnDisplayPanel() {
        if (!toggleGroup) {
            toggleGroup = fan.transform.parent.GetComponent<ToggleGroup>();
        }
        TurnOnFirstOption();
    }

    /// <summary>
    /// Clones the template text once per key and joins each clone to the group. Switch-off is
    /// disallowed so one tab stays on. The special tab is added last and kept in
    /// SpecialAnimateTitle so callers can hide it.
    /// </summary>
    private void DrawTabFans(ICollection<string> keys) {
        if (!toggleGroup) {
            toggleGroup = fan.transform.parent.GetComponent<ToggleGroup>();
        }
        toggleGroup.allowSwitchOff = false;
        foreach (var item in keys) {
            var thisFan = Instantiate(fan, fan.transform.parent);
            thisFan.gameObject.SetActive(true);

            thisFan.text = item;
            var toggle = thisFan.GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(OnToggleChanged);
            toggle.group = toggleGroup;
        }
        var specialFan = Instantiate(fan, fan.transform.parent);
        specialFan.gameObject.SetActive(true);
        specialFan.text = specialAnimName;
        var specialToggle = specialFan.GetComponent<Toggle>();
        specialToggle.onValueChanged.AddListener(OnToggleChanged);
        specialToggle.group = toggleGroup;
        SpecialAnimateTitle = specialToggle;
    }
    private void OnToggleChanged(bool arg0) {
        if (arg0) {
            Refresh();
        }
    }

    /// <summary>
    /// Uses the active tab's label text as the category key. The special label lists
    /// specialAnimations by name and returns at once; any other label lists that category's
    /// entries.
    /// </summary>
    private void Refresh() {
        Ds.ClearAlreadyDisplay();
        if (!toggleGroup) {
            toggleGroup = fan.transform.parent.GetComponent<ToggleGroup>();
        }
        var toggles = toggleGroup.ActiveToggles();
        if (toggles != null) {
            foreach (var item in toggles) {
                var text = item.GetComponent<Text>();
                if (text) {
                    var displayName = text.text;
                    //if is "special animations"
                    if(string.Equals(displayName,specialAnimName)) {
                        // A null specialAnimations is treated as empty.
                        foreach (var item2 in specialAnimations ?? new string[0]) {
                            var control = Ds.GetT();
                            control.SetAnimateName(item2);
                            Ds.alreadyDisplay.Add(control);
                        }
                        return;
                    }
                    var animates = VisionAnimationSystem.Animations.Animations[displayName];
                    foreach (var item2 in animates) {
                        var control = Ds.GetT();
                        control.SetAnimateInfo(item2);
                        Ds.alreadyDisplay.Add(control);
                    }

                }
            }
        }
    }
    string[] specialAnimations;
    /// <summary>
    /// A pick adds a clip for item. The none option is hidden, and the special tab shows only when
    /// item has special animations.
    /// </summary>
    public void AddNewAnimate(Vision.Module.MonoVisionItem item) {


        OnPanelSelectAnimate = anim => {
            VisionAnimationSystem.AddAnimationClip(item, anim);
        };
        NoneAnimateSetGo.SetActive(false);
        specialAnimations = item.GetSpecialAnimations();
        SpecialAnimateTitle.gameObject.SetActive(specialAnimations != null && specialAnimations.Length > 0);
        SetOn();
    }
    /// <summary>
    /// A pick replaces the animation but keeps its ItemUid; a null pick deletes the animate and
    /// closes the properties panel. The none option is shown, and the special tab keeps its
    /// previous visibility.
    /// </summary>
    internal void ModifyNewAnimate(AnimateInfo animate) {
        OnPanelSelectAnimate = anim => {
            if (anim == null) {
                VisionAnimationSystem.DeleteAnimate(animate);
                AnimatePropertiesPanel.SetOff();
                return;
            }
            var uid = animate.animate.ItemUid;
            animate.regin = anim;
            animate.animate = VisionAnimationSystem.Construct(anim);
            animate.animate.ItemUid = uid;
            Debug.Log("重新设置动画完成");
        };
        NoneAnimateSetGo.SetActive(true);
        SetOn();
    }

    /// <summary>
    /// Acts only when a hierarchy item is selected and its reference is a MonoVisionItem; otherwise
    /// the panel stays closed.
    /// </summary>
    public void AddNewAnimateAsHierarchyItem() {
        var currentHierarchyItem = CanvasLayerItemPreview.currentSelect;
        if (currentHierarchyItem && currentHierarchyItem.isSelected) {
            var target = currentHierarchyItem.reference as Vision.Module.MonoVisionItem;
            if (!target) {
                return;
            }
            OnPanelSelectAnimate = anim => {
                VisionAnimationSystem.AddAnimationClip(target, anim);
            };
            NoneAnimateSetGo.SetActive(false);
            specialAnimations = target.GetSpecialAnimations();
            SpecialAnimateTitle.gameObject.SetActive(specialAnimations != null && specialAnimations.Length > 0);
            SetOn();
        }
    }
}


/// <summary>
/// One pooled picker entry. It shows an animation's thumbnail and name, fades its outline on hover,
/// and on a mouse press while hovered reports its animation to AnimateEnumPanel and closes the
/// panel.
/// </summary>
public class VisionAnimateInfoPreview : UserDetectable, IRecyclable {
    [SerializeField]
    Image image;
    [SerializeField]
    Text NameText;
    [SerializeField]
    Graphic outline;
    VisionAnimateInfo reference;
    void Start() {
        this.OnMouseEnter.AddListener(MouseEnter);
        this.OnMouseExit.AddListener(MouseExit);
    }
    /// <summary>
    /// Each reuse starts with the outline inactive and faded out.
    /// </summary>
    private void OnEnable() {
        outline.gameObject.SetActive(false);
        MouseExit();
    }
    /// <summary>
    /// The selection is reported before the panel closes, so the stored action runs while the panel
    /// is still open.
    /// </summary>
    void Update() {
        if (MouseOn && UserInputUtility.GetDown(0)) {
            AnimateEnumPanel.OnSelectAnimate(reference);
            VisionApp.ResetCloseTime(0.2f);
            EditorPanel<AnimateEnumPanel>.instance.SetOff(true);
        }
    }
    private void MouseExit() {
        outline.CrossFadeAlpha(0, 0.125f, true);
    }

    private void MouseEnter() {
        // The outline is activated first because OnEnable deactivates it; the fade alone would not
        // show it.
        outline.gameObject.SetActive(true);
        outline.CrossFadeAlpha(1, 0.125f, true);
    }

    public void Prepare() {
        gameObject.SetActive(true);
    }

    public void Recycle() {
        gameObject.SetActive(false);
    }

    public void SetAnimateInfo(VisionAnimateInfo info) {
        this.reference = info;
        image.sprite = info.thumbnail;
        image.SetNativeSize();
        NameText.text = info.DisplayName;
    }

    /// <summary>
    /// Throws when no animation info exists for the name, instead of showing an empty entry.
    /// </summary>
    internal void SetAnimateName(string animationName) {
        var info = VisionAnimationSystem.GetAnimateInfo(animationName);
        if (info == null) {
            throw new Exception("无法获取动画信息:" + animationName);
        }
        SetAnimateInfo(info);
    }
}

/*
 * Runs a singleton popup for adding an animation play event. setOn lists the clips of an
 * AnimateController, choosing one shows value fields that match its type, and submit turns the
 * chosen option into an AnimateInfo registered on a selected canvas. Start stores the instance and
 * hides the window, so the static SetOn, SetOff and NotifySelect calls do nothing before Start has
 * run or after OnDestroy. Canvas choices are every MonoVisionCanvas in the scene sorted by
 * DisplayIndex, and the dropdown index maps straight into that sorted list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.unity.anim.expose;

public class AddAnimationPlayEventWindow : MonoBehaviour {
    private static AddAnimationPlayEventWindow instance;
    #region Inspector

    [SerializeField]
    DataStruct ds = new DataStruct();


    [SerializeField]
    private Button submit;

    [SerializeField]
    private Button close;

    [SerializeField]
    private RectTransform lstContainer;


    [SerializeField]
    private RectTransform proFields;


    [SerializeField]
    private InputField objectInputField;
    [SerializeField]
    private Toggle toggle;

    private AnimateController controller;
    [SerializeField]
    private Text prefixText;
    [SerializeField]
    private AddAnimationWindowPreview preview;

    [SerializeField]
    private Dropdown canvasLst;
    /// <summary>
    /// Kept in the same order as the canvasLst options, so a dropdown index selects the canvas
    /// directly.
    /// </summary>
    List<MonoVisionCanvas> canvass = new List<MonoVisionCanvas>();

    List<AnimateOption> m_Opts;
    /// <summary>
    /// Option chosen most recently through NotifySelect; submit reads it.
    /// </summary>
    private AnimateOption lastActive;

    #endregion

    public static void SetOn(AnimateController ctrl) {
        instance?.setOn(ctrl);
    }
    public static void SetOff() {
        instance?.setOff();
    }

    internal static void NotifySelect(AnimateOption option) {
        instance?.notifySelect(option);
    }

    public List<AnimateOption> Options {
        get {
            // Created on first use, so Options is never null.
            if (m_Opts == null) {
                m_Opts = new List<AnimateOption>();
            }
            return m_Opts;
        }
    }

    #region Unity Method
    void Start() {
        instance = this;
        gameObject.SetActive(false);
        ds.prefab.gameObject.SetActive(false);
        submit.onClick.AddListener(submitAnimateAddRequest);
        // Listeners run in the order they were added, so the request is submitted before the
        // window closes.
        submit.onClick.AddListener(setOff);
        close.onClick.AddListener(setOff);
        // Submit stays disabled while the canvas dropdown has no options.
        UpdateSubmitBtnState();
    }

    private void UpdateSubmitBtnState() {
        submit.interactable = canvasLst.options.Count > 0;
    }

    private void submitAnimateAddRequest() {
        // With an empty ParmName nothing is created, but the settings panel is still marked dirty.
        if (!string.IsNullOrEmpty(lastActive.ParmName)) {
            // Non-Legacy options take the animator path and Legacy options take the animation
            // path.
            if (lastActive.Type != AnimateOptionType.Legacy) {
                CreateAnimatorEventClip();
            }
            else {
                CreateAnimationEventClip();
            }
        }
        EditorPanel<AnimationSettingPanel>.instance.SetPanelDirty();
    }

    private void CreateAnimationEventClip() {

        var cv = GetTargetAnimateCanvas();
        // When no canvas exists, GetTargetAnimateCanvas shows a message box and returns null, and
        // this exception then ends the submit.
        if (cv == null) {
            throw new Exception("Unable find canvas to animate this actio");
        }

        // The event starts with no delay, lasts the clip length the controller reports, and falls
        // back to the controller's default state.
        A_YA_Mvp_SendAnimationOption asao = new A_YA_Mvp_SendAnimationOption() {
            option = lastActive,
            Duration = controller.GetClipLength(lastActive),
            Delay = 0,
            isAnimating = false,
            ItemUid = controller.UID,
            fallbackAnimate = (controller as AnimateControllerAnimation).GetDefaultAnimateState()
        };


        VisionAnimationSystem.AddAnimateInfo(new AnimateInfo(VisionAnimateInfo.Create(asao, lastActive.ParmName), asao), cv);
    }

    private MonoVisionCanvas GetTargetAnimateCanvas() {
        MonoVisionCanvas cv = null;
        if (canvass != null && canvass.Count > 0) {
            // The dropdown value indexes canvass directly, because UpdateCanvasList fills both
            // together.
            int idx = canvasLst.value;
            cv = canvass[idx];
        }
        else {
            CalraRio.Win32.MessageBox.ShowTopMost("创建动画前, 必须先有一个镜头(画布),用来觉得什么时候播放此内容");
        }
        return cv;
    }

    private void CreateAnimatorEventClip() {

    }

    void OnDestroy() {
        instance = null;
    }
    #endregion
    #region Good Method
    public void setOn(AnimateController controller) {

        // The canvas list is rebuilt on each opening, so canvases added since the last one appear.
        UpdateCanvasList();
        UpdateSubmitBtnState();
        preview.Create(controller.gameObject);
        this.gameObject.SetActive(true);
        this.controller = controller;
        Options.Clear();
        Options.AddRange(controller.GetAnimationClips());
        DrawOptions();
        // Value fields stay hidden until an option is chosen.
        SetPanelState(false);
    }

    private void UpdateCanvasList() {
        canvasLst.ClearOptions();
        canvass.Clear();
        canvass.AddRange(FindObjectsOfType<MonoVisionCanvas>());
        // Canvases with DisplayIndex 3, 1 and 2 are labelled #1, #2 and #3 in the order 1, 2, 3,
        // so labels follow the sorted position, not DisplayIndex itself.
        canvass.Sort((a, b)=> {
            return a.DisplayIndex.CompareTo(b.DisplayIndex);
        });
        List<string> optionss = new List<string>();
        for (int i = 0; i < canvass.Count; i++) {
            optionss.Add(string.Format("镜头(画布) #{0}", (i + 1)));
        }
        if (optionss.Count == 0) {
            // With no canvases only the caption text changes; the options stay empty, which keeps
            // submit disabled.
            canvasLst.captionText.text = "请先添加镜头用于播放动画";
        }
        else {
            canvasLst.AddOptions(optionss);
        }
    }

    private void notifySelect(AnimateOption option) {
        Select(option);
        MarkOption(option);
    }

    private void MarkOption(AnimateOption opt) {
        lastActive = opt;
    }

    private void DrawOptions() {
        // Items shown before are cleared, then one item is taken and filled for each option.
        ds.ClearAlreadyDisplay();
        for (int i = 0; i < Options.Count; i++) {
            AnimationPlayOptionItem vop = ds.GetT();
            ds.alreadyDisplay.Add(vop);
            vop.Prepare();
            vop.SetOption(Options[i]);
        }
    }
    public void setOff() {
        this.gameObject.SetActive(false);
    }
    #endregion
    private void Select(AnimateOption animateOption) {
        // Legacy options show no value fields; other types show them, and the list container
        // shrinks to make room.
        bool state = animateOption.Type != AnimateOptionType.Legacy;
        SetPanelState(state);

        if (state) {
            // trig(true) shows the input field and hides the toggle; trig(false) does the reverse.
            Action<object> trig = (bol_v) => {
                bool isOn = (bool)bol_v;
                objectInputField.gameObject.SetActive(isOn);
                toggle.gameObject.SetActive(!isOn);
            };
            prefixText.text = GetValueString(animateOption);
            switch (animateOption.Type) {
                case AnimateOptionType.Int:
                    trig.Invoke(true);
                    objectInputField.contentType = InputField.ContentType.IntegerNumber;
                    break;
                case AnimateOptionType.Float:
                    trig.Invoke(true);
                    objectInputField.contentType = InputField.ContentType.DecimalNumber;
                    break;
                case AnimateOptionType.Trigger:
                    trig.Invoke(false);
                    break;
                case AnimateOptionType.Bool:
                    // Bool gives the same field state as Trigger, set directly.
                    objectInputField.gameObject.SetActive(false);
                    toggle.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }
    }

    private void SetPanelState(bool state) {
        proFields.gameObject.SetActive(state);
        Vector2 pos = lstContainer.offsetMin;
        // Bottom offset is 120 with the fields shown and 78 without them.
        pos.y = state ? 120 : 78;
        lstContainer.offsetMin = pos;
    }

    private string GetValueString(AnimateOption opt) {
        // ParmName speed with Value 2 gives speed:2.
        string ot = opt.ParmName + ":" + opt.Value;
        return ot;
    }




    [Serializable]
    class DataStruct : UIPanelDataStruct<AnimationPlayOptionItem> {
        protected override Func<AnimationPlayOptionItem, bool> checkInVisibleMethod {
            get {
                return _ => true;
            }
        }
    }
}

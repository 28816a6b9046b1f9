/*
 * Keeps an editor panel in step with the selected MonoVisionText and writes the user's edits back
 * to it. Each control is wired to a handler that changes the text's TMP component or material,
 * mostly between history begin/end calls so the change is recorded. The panel reloads its controls
 * from the selection on Start and each time it becomes visible. While controls are being filled
 * from data, LockPanelSync makes SetAble false, so handlers set off by those updates do not write
 * back. Typed text is only flagged and then applied in Update.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using VisionItem = Mono.Reflection.VisionItem;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using Vision.Module;
using Vision.RRRP;
using Color = UnityEngine.Color;

public class TextPropertiesPanel : EditorPanel<TextPropertiesPanel>
{
    public static bool SyncByPanel = false;

    public TextPropertiesPanel()
    {
    }

    [Header("基本属性")] [SerializeField] public InputField textInputField;
    [SerializeField] public Button FontSelection;
    [SerializeField] public Button fontSizeBigger;
    [SerializeField] public Button fontSizeSmaller;
    [SerializeField] public ColorItem FontColor;
    [SerializeField] private CustomToggleGroup m_AlignStyle;
    [SerializeField] private CustomToggleGroup m_FontStyle;
    [SerializeField] public NumberBox lineSpacing; //行间距
    [SerializeField] public NumberBox charSpacing; //字间距
    [SerializeField] public NumberBox Alpha;

    [Header("效果")] [SerializeField] private UserSwitch HasShadowSw;
    [SerializeField] private ColorItem ShadowColor;
    [SerializeField] private NumberBox ShadowAlpha;
    [SerializeField] private NumberBox ShadowAngle;
    [SerializeField] private NumberBox ShadowDistence;
    [SerializeField] private NumberBox ShadowDilate;
    [SerializeField] private NumberBox ShadowSoftness;
    [SerializeField] private CanvasGroup ShadowProperties;

    [Header("高级")] [SerializeField] public ToggleButtons FillIn;
    [SerializeField] public Button RectangleCopy;
    [SerializeField] public Button CircleCopy;
    [SerializeField] public ColorItem FillInColor; //填色
    [SerializeField] public ColorItem FillOutColor;
    [SerializeField] public NumberBox FillAngle;
    [SerializeField] public NumberBox FillAlpha;
    [SerializeField] public ColorItem FillRectOutline;

    [SerializeField] private Toggle italic;

    [SerializeField] private Toggle bold;

    [SerializeField] private Toggle underline;
    [SerializeField] private Toggle alignLeft;
    [SerializeField] private Toggle alignCenter;
    [SerializeField] private Toggle alignRight;
    /// <summary>
    /// Set by every input field change and cleared only after a successful write, so it stays set
    /// while SetAble is false and the text is applied once a writable text is selected.
    /// </summary>
    private bool isInputFieldValueDirty = false;

    [Header("other")] [SerializeField] private Text titleText;

    #region string const_value

    private const string n_alignLeft = "alignLeft";
    private const string n_alignRight = "alignRight";
    private const string n_alignCenter = "alignCenter";
    private const string n_Bold = "bold";
    private const string n_UnderLine = "underline";
    private const string n_Italic = "italics";
    /// <summary>
    /// Each bigger or smaller click multiplies or divides the font size by this ratio, e.g. 20
    /// becomes 27, and 27 goes back to 20.
    /// </summary>
    private readonly float fontResizeRatio = 1.35f;

    #endregion

    /// <summary>
    /// Raised while controls are filled from data; it makes SetAble false so change handlers fired
    /// by those assignments leave the text untouched.
    /// </summary>
    private bool LockPanelSync;


    /// <summary>
    /// Reads the one active toggle of m_FontStyle by its GameObject name: no active toggle gives
    /// Normal, and a name outside the three constants throws.
    /// </summary>
    public FontStyles FontStyle
    {
        get
        {
            UnityEngine.UI.Toggle te = m_FontStyle.ActiveToggle;
            if (!te)
                return FontStyles.Normal;
            switch (te.name)
            {
                case n_Bold:
                    return FontStyles.Bold;
                case n_Italic:
                    return FontStyles.Italic;
                case n_UnderLine:
                    return FontStyles.Underline;
                default:
                    throw new Exception("返回的字体样式不对" + te.name);
            }
        }
        // Only the exact single values match a case, so combined flags such as Bold|Italic fall to
        // default and turn every style toggle off.
        set
        {
            switch (value)
            {
                case FontStyles.Normal:
                    m_FontStyle.SetAllTogglesOff();
                    break;
                case FontStyles.Bold:
                    m_FontStyle.SetOnToggle(n_Bold);
                    break;
                case FontStyles.Italic:
                    m_FontStyle.SetOnToggle(n_Italic);
                    break;
                case FontStyles.Underline:
                    m_FontStyle.SetOnToggle(n_UnderLine);
                    break;
                default:
                    m_FontStyle.SetAllTogglesOff();
                    break;
            }
        }
    }

    /// <summary>
    /// Getter throws when no alignment toggle is active, and only ever returns the Capline variants
    /// of left, center and right.
    /// </summary>
    public TextAlignmentOptions Alignment
    {
        get
        {
            UnityEngine.UI.Toggle te = m_AlignStyle.ActiveToggle;
            if (!te)
            {
                throw new Exception(name + "+" + m_AlignStyle.name + " has no active toggle.");
            }

            switch (te.name)
            {
                case n_alignLeft:
                    return TextAlignmentOptions.CaplineLeft;
                case n_alignRight:
                    return TextAlignmentOptions.CaplineRight;
                case n_alignCenter:
                    return TextAlignmentOptions.CaplineCenter;
                default:
                    throw new Exception(name + "+" + m_AlignStyle.name + " GG.");
            }
        }
        set
        {
            // A zero value is treated as Left; plain and Capline horizontals share a toggle, and
            // anything else, e.g. TopLeft, logs an error and selects left.
            if (value == 0) //如果没扎到
                value = TextAlignmentOptions.Left; //默认左对齐
            switch (value)
            {
                case TextAlignmentOptions.CaplineLeft:
                    m_AlignStyle.SetOnToggle(n_alignLeft);
                    break;
                case TextAlignmentOptions.Left:
                    m_AlignStyle.SetOnToggle(n_alignLeft);
                    break;
                case TextAlignmentOptions.CaplineCenter:
                    m_AlignStyle.SetOnToggle(n_alignCenter);
                    break;
                case TextAlignmentOptions.Center:
                    m_AlignStyle.SetOnToggle(n_alignCenter);
                    break;
                case TextAlignmentOptions.CaplineRight:
                    m_AlignStyle.SetOnToggle(n_alignRight);
                    break;
                case TextAlignmentOptions.Right:
                    m_AlignStyle.SetOnToggle(n_alignRight);
                    break;
                default:
                    Debug.LogError("设置对其方式的时候有误:" + value);
                    m_AlignStyle.SetOnToggle(n_alignLeft);
                    break;
            }
        }
    }

    /// <summary>
    /// Moves the toggles first, then writes the style inside an outer history record wrapping a
    /// value record for txtFontStyle.
    /// </summary>
    internal void SetStyle(FontStyles fontStyle)
    {
        FontStyle = fontStyle;
        VisionApp.History.BeginRecord();
        VisionApp.History.BeginRecordValue(COM.txtComponent,VisionItem.Property.Text.txtFontStyle);
        COM.txtComponent.fontStyle = fontStyle;
        VisionApp.History.EndRecordValue(COM.txtComponent,VisionItem.Property.Text.txtFontStyle);
        VisionApp.History.EndRecord();
    }

    /// <summary>
    /// Same order as SetStyle: toggles first, then the alignment is written inside nested history
    /// records for txtFontAlign.
    /// </summary>
    internal void SetAlign(TextAlignmentOptions alignment)
    {
        Alignment = alignment;
        VisionApp.History.BeginRecord();
        VisionApp.History.BeginRecordValue(COM.txtComponent,VisionItem.Property.Text.txtFontAlign);
        COM.txtComponent.alignment = alignment;
        VisionApp.History.EndRecordValue(COM.txtComponent,VisionItem.Property.Text.txtFontAlign);
        VisionApp.History.EndRecord();
    }


    /// <summary>
    /// Goes through SetCurrentTextColor, so the alpha passed in is replaced by the Alpha box's
    /// value.
    /// </summary>
    internal void SetFontColor(Color arg0)
    {
        SetCurrentTextColor(arg0);
    }

    /// <summary>
    /// Re-evaluated on each access; null when nothing is selected or the selection is not a
    /// MonoVisionText.
    /// </summary>
    private MonoVisionText COM
    {
        get { return VisionApp.Editor.Data.CurrentSelect as MonoVisionText; }
    }

    private TMP_Text TXT
    {
        // Null whenever SetAble is false, so callers must check SetAble before using it.
        get { return SetAble ? COM.txtComponent : null; }
    }

    private bool SetAble
    {
        // False both when no text is selected and while the panel is redrawing; almost every
        // handler checks it before writing.
        get { return COM && !LockPanelSync; }
    }

    /// <summary>
    /// True while the panel's text input field has keyboard focus; reads the instance directly.
    /// </summary>
    public static bool IsFieldEditing => EditorPanel<TextPropertiesPanel>.instance.textInputField.isFocused;

    /// <summary>
    /// True only when an instance exists and its GameObject is active in the hierarchy.
    /// </summary>
    public static bool IsOn => EditorPanel<TextPropertiesPanel>.instance &&
                               EditorPanel<TextPropertiesPanel>.instance.gameObject.activeInHierarchy;


    /// <summary>
    /// Syncs once here as well as on later visibility changes, since the panel may already be
    /// visible when it starts; OnVisibleChanged then has both this listener and OnPanelStateChange.
    /// </summary>
    void Start()
    {
        SubscribeEvent();
        OnVisibleChanged.AddListener((on) =>
        {
            if (on)
            {
                SyncBackgroundData();
                SyncPanelInfomations();
            }
        });
        SyncBackgroundData();
        SyncPanelInfomations();
    }

    /// <summary>
    /// Polling here means many keystrokes arriving within one frame lead to a single SetText call.
    /// </summary>
    void Update()
    {
        if (isInputFieldValueDirty)
            ReadInputFieldValue();
    }

    /// <summary>
    /// The flag is cleared only inside the SetAble branch, so a write blocked by the lock or a
    /// missing selection is retried next frame.
    /// </summary>
    private void ReadInputFieldValue()
    {
        if (SetAble)
        {
            COM.SetText(textInputField.text);
            isInputFieldValueDirty = false;
        }
    }


    private void OnDestroy()
    {
        UnSubscribeEvent();
    }

    /// <summary>
    /// Called once from Start; UnSubscribeEvent in OnDestroy removes the same handlers.
    /// </summary>
    private void SubscribeEvent()
    {
        SubscribeBaseEvent();
        SubscribeShadowEffectEvent();
        OnVisibleChanged.AddListener(OnPanelStateChange);
    }

    private void UnSubscribeEvent()
    {
        UnSubscribeBaseEvent();
        UnSubscribeShadowEffectEvent();
        OnVisibleChanged.RemoveListener(OnPanelStateChange);
    }

    private void SubscribeShadowEffectEvent()
    {
        HasShadowSw.OnValueChanged.AddListener(OnShadowSwitchTrigger);
        ShadowColor.OnValueChanged.AddListener(OnShadowColorChanged);
        ShadowAlpha.OnValueChanged.AddListener(OnShadowColorAlphaChanged);
        ShadowAngle.OnValueChanged.AddListener(OnShadowAngleChanged);
        ShadowDistence.OnValueChanged.AddListener(OnShadowDistenceChanged);
        ShadowDilate.OnValueChanged.AddListener(OnShadowDilateChanged);
        ShadowSoftness.OnValueChanged.AddListener(OnShadowSoftnessChanged);
    }

    private void UnSubscribeShadowEffectEvent()
    {
        HasShadowSw.OnValueChanged.RemoveListener(OnShadowSwitchTrigger);
        ShadowColor.OnValueChanged.RemoveListener(OnShadowColorChanged);
        ShadowAlpha.OnValueChanged.RemoveListener(OnShadowColorAlphaChanged);
        ShadowAngle.OnValueChanged.RemoveListener(OnShadowAngleChanged);
        ShadowDistence.OnValueChanged.RemoveListener(OnShadowDistenceChanged);
        ShadowDilate.OnValueChanged.RemoveListener(OnShadowDilateChanged);
        ShadowSoftness.OnValueChanged.RemoveListener(OnShadowSoftnessChanged);
    }

    private void SubscribeBaseEvent()
    {
        textInputField.onValueChanged.AddListener(SetInputFieldValueDirty);
        FontSelection.onClick.AddListener(DisplayFontSelection);
        fontSizeBigger.onClick.AddListener(FontSizeChangeasBigger);
        fontSizeSmaller.onClick.AddListener(FontSizeChangeasSmaller);
        FontColor.OnValueChanged.AddListener(SetCurrentTextColor);
        // Opening the color picker starts a color record on the selection and closing it ends it,
        // so picker changes fall between the two calls.
        FontColor.OnSetonColorPicker.AddListener(CreateColorRecord);
        FontColor.OnSetOffColorPicker.AddListener(SealColorRecord);
        Alpha.OnValueChanged.AddListener(SetCurrentTextColorAlpha);
        m_AlignStyle.OnToggleChanged.AddListener(OnAlignStyleChange);
        m_FontStyle.OnToggleChanged.AddListener(OnFontStyleChange);
        lineSpacing.OnValueChanged.AddListener(SetCurrentTextLineSpacing);
        charSpacing.OnValueChanged.AddListener(SetCurrentTextCharSpcing);
    }

    private void UnSubscribeBaseEvent()
    {
        textInputField.onValueChanged.RemoveListener(SetInputFieldValueDirty);
        FontSelection.onClick.RemoveListener(DisplayFontSelection);
        fontSizeBigger.onClick.RemoveListener(FontSizeChangeasBigger);
        fontSizeSmaller.onClick.RemoveListener(FontSizeChangeasSmaller);
        FontColor.OnValueChanged.RemoveListener(SetCurrentTextColor);
        Alpha.OnValueChanged.RemoveListener(SetCurrentTextColorAlpha);
        m_AlignStyle.OnToggleChanged.RemoveListener(OnAlignStyleChange);
        m_FontStyle.OnToggleChanged.RemoveListener(OnFontStyleChange);
        lineSpacing.OnValueChanged.RemoveListener(SetCurrentTextLineSpacing);
        charSpacing.OnValueChanged.RemoveListener(SetCurrentTextCharSpcing);
    }

    private void SealColorRecord()
    {
        COM.EndRecordColor();
    }

    private void CreateColorRecord()
    {
        COM.BeganRecordColor();
    }

    /// <summary>
    /// On becoming visible with a text selected, reloads the shadow controls from the stored style
    /// and calls ManualFilterSize on the selection.
    /// </summary>
    private void OnPanelStateChange(bool arg0)
    {
        if (arg0 && COM)
        {
            ReDrawPanelShadowEffect(COM.Text);
            ((VisionApp.Editor.Data.CurrentSelect as MonoVisionText)).ManualFilterSize();
        }
    }

    private void OnShadowSoftnessChanged(float arg0)
    {
        if (SetAble)
        {
            COM.SetMat("_UnderlaySoftness", arg0);
        }
    }

    /// <summary>
    /// Maps the box value to the material's dilate: 0.5 gives 0, 1 gives 1, 0 gives -1.
    /// </summary>
    private void OnShadowDilateChanged(float arg0)
    {
        if (SetAble)
        {
            COM.SetMat("_UnderlayDilate", arg0 * 2 - 1);
        }
    }

    /// <summary>
    /// The distance value is written to the X underlay offset.
    /// </summary>
    private void OnShadowDistenceChanged(float x)
    {
        if (SetAble)
        {
            COM.SetMat("_UnderlayOffsetX", x);
        }
    }

    /// <summary>
    /// The angle value is written to the Y underlay offset.
    /// </summary>
    private void OnShadowAngleChanged(float y)
    {
        if (SetAble)
        {
            COM.SetMat("_UnderlayOffsetY", y);
        }
    }
    /// <summary>
    /// Combines this alpha with the RGB of ShadowColor; OnShadowColorChanged does the reverse, so
    /// both always write a full _UnderlayColor.
    /// </summary>
    private void OnShadowColorAlphaChanged(float arg0)
    {
        Color c = ShadowColor.Color;
        c.a = arg0;
        if (SetAble)
        {
            COM.SetMat("_UnderlayColor", c);
        }
    }

    private void OnShadowColorChanged(Color arg0)
    {
        Color c = arg0;
        c.a = ShadowAlpha.Value;
        if (SetAble)
        {
            COM.SetMat("_UnderlayColor", c);
        }
    }

    /// <summary>
    /// Calls COM.SetShadowEffect without a SetAble check, so it needs a MonoVisionText to be
    /// selected.
    /// </summary>
    private void OnShadowSwitchTrigger(bool arg0)
    {
        HasShadowSw.GetComponentInChildren<Text>().text = arg0 ? "开启" : "关闭";
        COM.SetShadowEffect(arg0);

        if (arg0)
        {
            // When dilate is near zero the shadow gets default values through SetValue; an alpha
            // at or below 0.1, e.g. 0.05, is raised to 0.5.
            if (NeedToResetShadowProperties())
            {
                ShadowSoftness.SetValue(.5f);
                ShadowDilate.SetValue(.5f);
                ShadowDistence.SetValue(1);
                ShadowAngle.SetValue(-1);
                Color c = ShadowColor.Color;
                c.a = ShadowAlpha.Value <= 0.1 ? .5f : ShadowAlpha.Value;
                ShadowAlpha.SetValue(c.a, false);
                OnShadowColorAlphaChanged(c.a);
            }
            else
            {
                // Otherwise the current control values are pushed to the material again so turning
                // the shadow on restores them.
                OnShadowSoftnessChanged(ShadowSoftness.Value);
                OnShadowDilateChanged(ShadowDilate.Value);
                OnShadowDistenceChanged(ShadowDistence.Value);
                OnShadowAngleChanged(ShadowAngle.Value);
                Color c = ShadowColor.Color;
                c.a = ShadowAlpha.Value <= 0.1 ? .5f : ShadowAlpha.Value;
                OnShadowColorChanged(c);
            }
        }

        // The HasShadow flag on the stored style is written only when SetAble, so redraws under
        // the lock leave it unchanged.
        if (SetAble)
        {
            COM.Text.Style.HasShadow = arg0;
        }

        // When off, the shadow controls are dimmed to 0.65 alpha and stop taking input.
        if (ShadowProperties)
        {
            ShadowProperties.alpha = arg0 ? 1.0f : .65f;
            ShadowProperties.blocksRaycasts = ShadowProperties.interactable = arg0;
        }
    }

    /// <summary>
    /// 是否需要重设文字阴影属性
    /// </summary>
    /// <returns></returns>
    private bool NeedToResetShadowProperties()
    {
        // Dilate counts as unset within 0.002 of zero, e.g. 0.001 gives true and 0.01 gives false.
        float tol = (float) .002f;
        if (Mathf.Abs(ShadowDilate.Value) <= tol)
        {
            return true;
        }

        return false;
    }

    private void DrawPanel()
    {
        if (!SetAble)
            return;

        Vision.Module.VisionText txt = COM.Text;
        ReDrawPanelBase(txt);
    }

    /// <summary>
    /// Controls are filled under the lock; angle comes from offset.y, distance from offset.x and
    /// dilate from ColorSize / 2.
    /// </summary>
    private void ReDrawPanelShadowEffect(VisionText txt)
    {
        LockPanelSync = true;
        //文字阴影
        HasShadowSw.IsOn = txt.Style.HasShadow;
        UnityEngine.Color c = txt.Style.ShadowColor;
        ShadowColor.Color = c;
        ShadowAlpha.SetValue(c.a, false);
        ShadowAngle.SetValue(txt.Style.ColorOffset.y, false);
        ShadowDistence.SetValue(txt.Style.ColorOffset.x, false);
        ShadowDilate.SetValue(txt.Style.ColorSize / 2, false);
        ShadowSoftness.SetValue(txt.Style.Softness, false);
        LockPanelSync = false;
        // Runs after the lock is lifted so the label, material and control dimming follow the
        // loaded switch state.
        OnShadowSwitchTrigger(HasShadowSw.IsOn);
    }

    private void DisplayFontSelection()
    {
        // Opens the font picker 15 units below the button; the chosen font's name is applied to
        // the selection.
        Vector3 offset = Vector3.up * 15f;
        VisionFontSelection.SetOn(FontSelection.transform.position - offset, (vfont) =>
        {
            SetCurrentFontName(vfont.FontName);
        });
    }

    /// <summary>
    /// Reads the VisionText model rather than the TMP component and casts its stored integers to
    /// the TMP enums, so the Alignment setter handles unknown values.
    /// </summary>
    private void ReDrawPanelBase(Vision.Module.VisionText txt)
    {
        LockPanelSync = true;

        // Setting the field's text marks it dirty, so the next Update writes the same text back
        // once the lock is off.
        textInputField.text = txt.PlainText;

        string fontName = txt.Font.FontName;
        SetFontLableText(fontName);

        FontColor.Color = txt.Font.FontColor;
        Alignment = (TextAlignmentOptions) (txt.Style.Alignment);
        FontStyle = (FontStyles) (txt.Style.FontStyle);
        charSpacing.SetValue(txt.Style.CharSpacing, false);
        lineSpacing.SetValue(txt.Style.LineSpacing, false);
        Alpha.SetValue(txt.Font.FontColor.a, false);
        LockPanelSync = false;

        // Passes the same text on to the floating hub panel when one exists.
        TextPropertiesPanelFloatHub.instance?.ReDrawPanelBase(txt);
    }

    /// <summary>
    /// Found lazily among the font button's children and cached after the first success.
    /// </summary>
    private Text fontNameLabel;

    private void SetFontLableText(string fontName)
    {
        // The label shows FontManager's display name, not the stored font name.
        fontName = FontManager.GetDisplayName(fontName);
        if (!fontNameLabel)
        {
            fontNameLabel = FontSelection.GetComponentInChildren<Text>();
        }

        if (fontNameLabel)
        {
            fontNameLabel.text = fontName;
        }
    }


    internal void OnAlignStyleChange(UnityEngine.UI.Toggle tg)
    {
        ChangeTextAlignStyle();
    }

    internal void OnFontStyleChange(UnityEngine.UI.Toggle tg)
    {
        ChangeTextFontStyle();
    }


    /// <summary>
    /// Only the sign of the argument matters to FontSizeChangeas; the magnitude is ignored.
    /// </summary>
    private void FontSizeChangeasSmaller()
    {
        FontSizeChangeas(-0.001f);
    }

    private void FontSizeChangeasBigger()
    {
        FontSizeChangeas(0.001f);
    }

    /// <summary>
    /// Keeps the RGB and changes only alpha inside a color record, then copies the result back to
    /// the FontColor control.
    /// </summary>
    private void SetCurrentTextColorAlpha(float alpha)
    {
        if (SetAble)
        {
            Color c = TXT.color;
            c.a = alpha;
            COM.BeginRecordTxtComponent(VisionItem.Property.Text.txtColorField);
            TXT.color = c;
            COM.EndRecordTxtComponent(VisionItem.Property.Text.txtColorField);
            FontColor.Color = TXT.color;
        }
    }

    private void SetCurrentTextCharSpcing(float spacing)
    {
        if(SetAble)
        {
            COM.BeginRecordTxtComponent(VisionItem.Property.Text.txtFontCharacterSpacing);
            // The panel value is scaled by font size and 1000: 0.002 at size 20 gives 40;
            // SyncPanelInfomations divides it back out.
            COM. txtComponent.characterSpacing = spacing * TXT.fontSize * 1000; 
            // The size filter runs inside the record so the resulting change is captured too.
            COM.ManualFilterSize();
            COM.EndRecordTxtComponent(VisionItem.Property.Text.txtFontCharacterSpacing);
        }
    }


    private void SetCurrentTextLineSpacing(float spacing)
    {
        if(SetAble)
        {
            COM.BeginRecordTxtComponent(VisionItem.Property.Text.txtFontLineSpacing);
            // Same scaling as character spacing, e.g. 0.01 at size 30 gives 300.
            COM. txtComponent.lineSpacing = spacing * TXT.fontSize * 1000; 
            COM.ManualFilterSize();
            COM.EndRecordTxtComponent(VisionItem.Property.Text.txtFontLineSpacing);
        }
    }


    /// <summary>
    /// Reads the style from the toggle group, so a toggle name the FontStyle getter does not know
    /// throws here.
    /// </summary>
    private void ChangeTextFontStyle()
    {
        if (SetAble)
        {
            COM.BeginRecordTxtComponent(VisionItem.Property.Text.txtFontStyle);
            COM.txtComponent.fontStyle = FontStyle;
            COM.EndRecordTxtComponent(VisionItem.Property.Text.txtFontStyle);
        }
    }

    /// <summary>
    /// Reads alignment from the toggles, so the result is always a Capline variant.
    /// </summary>
    private void ChangeTextAlignStyle()
    {
        if (SetAble)
        {
            COM.BeginRecordTxtComponent(VisionItem.Property.Text.txtFontAlign);
            COM.txtComponent.alignment = Alignment;
            COM.EndRecordTxtComponent(VisionItem.Property.Text.txtFontAlign);
        }
    }

    private void SetCurrentTextColor(UnityEngine.Color fontColor)
    {
        if (SetAble)
        {
            // The incoming alpha is replaced by the Alpha box's value; recording is left to the
            // color picker's open and close handlers.
            fontColor.a = Alpha.Value;
            COM.txtComponent.color = fontColor; // 忽略Alpha
            Alpha.SetValue(fontColor.a);
        }
    }

    private void SyncBackgroundData()
    {
    }

    /// <summary>
    /// An outer history record wraps the font-size record; after each change the viewport height is
    /// adjusted, e.g. 20 grows to 27 or shrinks to about 14.81.
    /// </summary>
    internal void FontSizeChangeas(float v)
    {
        if (SetAble)
        {
            VisionApp.History.BeginRecord();
            COM.BegainRecordFontSize();
            if (v > 0)
            {
                COM.txtComponent.fontSize *= fontResizeRatio;
                COM.AdjustViewPortHeight();
            }
            else
            {
                COM.txtComponent.fontSize /= fontResizeRatio;
                COM.AdjustViewPortHeight();
            }
            COM.EndRecordFontSize();
            VisionApp.History.EndRecord();
        }
    }

    /// <summary>
    /// Records and applies the font name, then refreshes the button label with its display name.
    /// </summary>
    internal void SetCurrentFontName(string fontName)
    {
        if (SetAble)
        {
            COM.BegainRecordFont();
            COM.Font = fontName;
            COM.EndRecordFont();
            SetFontLableText(fontName);
        }
    }


    private void SetInputFieldValueDirty(string arg)
    {
        isInputFieldValueDirty = true;
    }

    /// <summary>
    /// The error flag makes any call to this method fail to compile.
    /// </summary>
    [Obsolete("Using set value dirty instead", true)]
    private void SetCurrentText(string txt)
    {
        if (SetAble)
            COM.SetText(txt);
    }

    /// <summary>
    /// Reads the live TMP component, not the VisionText model, and sets no lock. Spacing is divided
    /// by font size and 1000, so a zero font size gives infinite or NaN values.
    /// </summary>
    public void SyncPanelInfomations()
    {
        if (SetAble)
        {
            //输入栏
            textInputField.text = TXT.text;
            //变量
            string fontName = TXT.font.name;
            SetFontLableText(fontName);
            FontColor.Color = TXT.color;
            FontStyle = TXT.fontStyle;
            Alignment = TXT.alignment;
            Alpha.SetValue(TXT.color.a);

            charSpacing.SetValue(TXT.characterSpacing / TXT.fontSize / 1000);
            lineSpacing.SetValue(TXT.lineSpacing / TXT.fontSize / 1000);
        }
    }
}

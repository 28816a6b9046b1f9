/*
 * Drives a panel that edits several selected texts at once: font, size, color, alpha, alignment,
 * style, and line and character spacing. Start binds each control's event to a setter. Every
 * setter goes through EnummviMethod, which runs a callback on each selected item, but only when
 * two or more items are selected. The alignment and style getters read the active toggle of a
 * CustomToggleGroup by its object name, so the toggle names and the string constants must agree.
 * Color picking is bracketed: opening the picker stores the color in startColor and starts the
 * history and undo records, and closing it seals them in reverse order.
 */
using VisionItem = Mono.Reflection.VisionItem;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vision.Module;
public class MultipleTextPropertiesPanel : EditorPanel<MultipleTextPropertiesPanel>
{
    [Header("基本属性")]
    public Button FontSelection;
    public Button fontSizeBigger;
    public Button fontSizeSmaller;
    //---------------------------------
    public ColorItem FontColor;
    [SerializeField]
    private CustomToggleGroup m_AlignStyle;
    [SerializeField]
    private CustomToggleGroup m_FontStyle;
    //----------------------------------
    public NumberBox lineSpacing;
    public NumberBox charSpacing;
    public NumberBox Alpha;

    /// <summary>
    /// Maps between a single TMP style and the style toggle group. Only one style can be on, so
    /// combined flags such as Bold|Italic fall to the default case and clear every toggle.
    /// </summary>
    public FontStyles FontStyle
    {
        get
        {
            Toggle tg = m_FontStyle.ActiveToggle;

            // No active toggle means no style, so the getter returns Normal rather than failing.
            if (!tg)
                return FontStyles.Normal;

            // Matches the toggle's GameObject name against the constants; a toggle with any other
            // name throws.
            switch (tg.name)
            {
                case n_Bold:
                    return FontStyles.Bold;
                case n_Italic:
                    return FontStyles.Italic;
                case n_UnderLine:
                    return FontStyles.Underline;
                default:
                    throw new Exception("返回的字体样式不对" + tg.name);
            }
        }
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
    /// Unlike FontStyle, the getter throws when no alignment toggle is active, so
    /// ChangeTextAlignStyle relies on one of the three toggles being on.
    /// </summary>
    public TextAlignmentOptions Alignment
    {
        get
        {
            Toggle tg = m_AlignStyle.ActiveToggle;

            if (!tg)
            {
                throw new Exception(name + "+" + m_AlignStyle.name + " has no active toggle.");
            }
            else
            {
                switch (tg.name)
                {
                    case n_alignLeft:
                        return TextAlignmentOptions.Left;
                    case n_alignRight:
                        return TextAlignmentOptions.Right;
                    case n_alignCenter:
                        return TextAlignmentOptions.Center;
                    default:
                        throw new Exception(name + "+" + m_AlignStyle.name + " 无法获取正确的align方式.");
                }
            }

        }
        set
        {
            // The setter folds the top-row variants onto the same three toggles. For example,
            // TopRight turns on alignRight, and the getter then returns Right. Any other value,
            // such as BottomLeft, throws.
            switch (value)
            {
                case TextAlignmentOptions.Left:
                    m_AlignStyle.SetOnToggle(n_alignLeft);
                    break;
                case TextAlignmentOptions.TopLeft:
                    m_AlignStyle.SetOnToggle(n_alignLeft);
                    break;
                case TextAlignmentOptions.Center:
                    m_AlignStyle.SetOnToggle(n_alignCenter);
                    break;
                case TextAlignmentOptions.Top:
                    m_AlignStyle.SetOnToggle(n_alignCenter);
                    break;
                case TextAlignmentOptions.Right:
                    m_AlignStyle.SetOnToggle(n_alignRight);
                    break;
                case TextAlignmentOptions.TopRight:
                    m_AlignStyle.SetOnToggle(n_alignRight);
                    break;
                default:
                    throw new Exception("设置对其方式的时候有误:" + value.ToString());
            }

        }
    }

    /// <summary consts>
    /// 这些需要同步在 toggle 的名字上；
    /// </summary>
    private const string n_alignLeft = "alignLeft";
    private const string n_alignRight = "alignRight";
    private const string n_alignCenter = "alignCenter";
    private const string n_Bold = "bold";
    private const string n_UnderLine = "underline";
    private const string n_Italic = "italics";
    //-------------------------------------------------
    /// <summary 字体样式>
    [SerializeField]
    private Toggle italic;
    [SerializeField]
    private Toggle bold;
    [SerializeField]
    private Toggle underline;
    //------------------------------------------------
    [SerializeField]
    private Toggle alignLeft;
    [SerializeField]
    private Toggle alignCenter;
    [SerializeField]
    private Toggle alignRight;
    //--------------------------------
   

    private void Start()
    {
        // Each control is bound to a setter that applies its value to every selected text through
        // EnummviMethod.
        FontSelection.onClick.AddListener(TryDisplayFontSelection);

        // Each click moves fontSize by a fixed step of 0.001 on every selected text.
        fontSizeBigger.onClick.AddListener(() => FontSizeChangeas(0.001f));
        fontSizeSmaller.onClick.AddListener(() => FontSizeChangeas(-0.001f));

        FontColor.OnValueChanged.AddListener(SetSelectedTextsColor);
        Alpha.OnValueChanged.AddListener((float alpha) => SetCurrentTextColorAlpha(alpha));

        // The toggle passed in is ignored; the handlers re-read the whole group through Alignment
        // and FontStyle.
        m_AlignStyle.OnToggleChanged.AddListener((Toggle tg) => ChangeTextAlignStyle());
        m_FontStyle.OnToggleChanged.AddListener((Toggle tg) => ChangeTextFontStyle());

        lineSpacing.OnValueChanged.AddListener((float spacing) => SetCurrentTextLineSpacing(spacing));
        charSpacing.OnValueChanged.AddListener((float spacing) => SetCurrentTextCharSpcing(spacing));

        //ColorPicker 
        FontColor.OnSetonColorPicker.AddListener(CreateColorRecord);
        // Opening and closing the color picker bound the history record that the
        // SetSelectedTextsColor changes fall into.
        FontColor.OnSetOffColorPicker.AddListener(SaveColorRecord);

        //同步一下当前的form 颜色
        OnVisibleChanged.AddListener((bool ison) =>
        {
            // Syncs only when the panel turns visible, in addition to the one sync at start.
            if (ison)
                SyncBackgroundData();
        });
        SyncBackgroundData();
    }

    private void TryDisplayFontSelection()
    {
        // Opens the font list 15 units below the button and passes the chosen font to
        // OnSelectVisionFont.
        VisionFontSelection.SetOn(FontSelection.transform.position - new Vector3(0, 15), OnSelectVisionFont);
    }
    private void OnSelectVisionFont(VisionFont obj)
    {
        // SetFontTo runs inside this History record, so each text's own font record is made
        // between BeginRecord and EndRecord.
        VisionApp.History.BeginRecord();
        SetFontTo(obj);
        VisionApp.History.EndRecord();
        print("Create an record, save and details");
    }

    //----------------------------------------------
    #region 反射数据库额，
    private void SyncBackgroundData()
    {
        // Does nothing while the panel is hidden; otherwise it prints the color of the first
        // selected item's text component.
        if (!isOn)
            return;
        print(((VisionApp.Editor.Data.SelectedItems[0] as MonoVisionText).txtComponent as Graphic).color);
    }

    #endregion
    /// <summary>
    /// 颜色是32位整数数据；
    /// </summary>
    private uint GetColorINT(Color c)
    {
        //转换记录下颜色；
        return ((uint)(
            (uint)(c.r * 255)
            + (uint)(c.g * 255) * (256)
            + (uint)(c.b * 255) * (65536)
            + (uint)(c.a * 255) * (16777216)
            ));
    }

    //-----------------------------------------------

    /// <summary>
    /// 枚举整个列表；
    /// </summary>
    /// <param name="method"></param>
    private void EnummviMethod(Action<MonoVisionText> method)
    {
        // Acts only when two or more items are selected; with one or none it returns without
        // calling the callback.
        if (VisionApp.Editor.Data.SelectedItems.Count < 2 || VisionApp.Editor?.Data?.SelectedItems == null)
            return;
        foreach (var mv in VisionApp.Editor.Data.SelectedItems)
        {
            // Items that are not MonoVisionText become null here, which is why every callback
            // checks its argument first.
            MonoVisionText mvt = mv as MonoVisionText;
            method?.Invoke(mvt);
        }
    }
    private void SetCurrentTextLineSpacing(float spacing)
    {
        EnummviMethod((mvt) =>
        {
            if (!mvt)
                return;
            // The box value is scaled by the text's own font size. For example, 0.01 on a 32-point
            // text gives 0.01 × 32 × 1000 = 320.
            mvt.txtComponent.lineSpacing = spacing * mvt.txtComponent.fontSize * 1000;
        });
    }
    private void SetCurrentTextCharSpcing(float spacing)
    {
        EnummviMethod((mvt) =>
        {
            if (!mvt)
                return;
            // Uses the same font-size scaling as SetCurrentTextLineSpacing, so texts of different
            // sizes get spacing in proportion to their size.
            mvt.txtComponent.characterSpacing = spacing * mvt.txtComponent.fontSize * 1000;
        });

    }


    /// <summary>
    /// 字体样式；、
    /// </summary>
    private void ChangeTextFontStyle()
    {
        EnummviMethod((mvt) =>
        {
            if (!mvt)
                return;
            // Every text gets the one style read from the toggle group, not a value of its own.
            mvt.txtComponent.fontStyle = FontStyle;
        });
    }

    /// <summary>
    /// 对齐方式改变；
    /// </summary>
    private void ChangeTextAlignStyle()
    {
        EnummviMethod((mvt) =>
        {
            if (!mvt)
                return;
            // Alignment throws if no toggle is active, and that exception stops the loop at the
            // first text.
            mvt.txtComponent.alignment = Alignment;
        });
    }

    private void SetCurrentTextColorAlpha(float alpha)
    {
        EnummviMethod((mvt) =>
        {
            if (!mvt)
                return;
            // Color is a struct, so it is copied, changed and assigned back; each text keeps its
            // own red, green and blue.
            Color col = mvt.txtComponent.color;
            col.a = alpha;
            mvt.txtComponent.color = col;
        });
    }
    #region 颜色记录；
    /// <summary>
    /// Holds the packed color taken when the picker opens. SetSelectedTextsColor compares against
    /// it to skip unchanged colors.
    /// </summary>
    uint startColor;
    private void CreateColorPoint(MonoVisionText mvi)
    {
        if (!mvi)
            return;
        var txt = mvi.txtComponent as TMP_Text;

        // Starts an undo record of the text color field for one item. SealColorPoint must end the
        // same field on the same text.
        VisionApp.Editor.UndoSystem.BeginRecordValue(txt, VisionItem.Property.Text.txtColorField);
    }
    private void SealColorPoint(MonoVisionText mvi)
    {
        if (!mvi)
            return;
        var txt = mvi.txtComponent as TMP_Text;

        VisionApp.Editor.UndoSystem.EndRecordValue(txt, VisionItem.Property.Text.txtColorField);
    }

    /// <summary>
    /// 开始记录指针使用的颜色picker功能；
    /// </summary>
    private void CreateColorRecord()
    {
        // Order matters: the color is stored and History.BeginRecord is called before the per-item
        // undo records, so those records nest inside it.
        startColor = GetColorINT(FontColor.Color);
        VisionApp.History.BeginRecord();
        EnummviMethod(CreateColorPoint);
    }

    /// <summary>
    /// 保存记录了；
    /// </summary>
    private void SaveColorRecord()
    {
        // Per-item records are sealed before History.EndRecord, the reverse of the order in
        // CreateColorRecord.
        EnummviMethod(SealColorPoint);
        VisionApp.History.EndRecord();
    }
    #endregion 

    /// <summary>
    /// 需要注意的是颜色的问题，这个应该记录下来；颜色数据应-= step，就像一个curve数据似滴？
    /// </summary>

    private void SetSelectedTextsColor(Color fontColor)
    {
        // Colors are compared after packing each channel into a byte: red in the low byte, then
        // green and blue, with alpha in the high byte. For example, opaque red (1,0,0,1) packs to
        // 255 + 255 × 16777216 = 4278190335. A change that stays within one 1/255 step packs to
        // the same value and is skipped.
        uint changenCol = GetColorINT(fontColor);
        //没有改变颜色的情况下，就不做修改了；
        if (startColor == changenCol)
            return;

        Action<MonoVisionText> changeTextColor = (mvi) =>
        {
            if (!mvi)
                return;
            (mvi.txtComponent as Graphic).color = fontColor;
        };
        EnummviMethod(changeTextColor);
    }

    /// <summary>
    /// 字体的大小变化；
    /// </summary>
    /// <param name="v"></param>
    private void FontSizeChangeas(float v)
    {
        EnummviMethod((mvt) =>
        {
            if (!mvt)
                return;
            // Adds the step to each text's own size, so the texts keep their size differences.
            mvt.txtComponent.fontSize += v;
        });
    }
    /// <summary>
    /// 设置字体；
    /// </summary>
    /// <param name="font"></param>
    private void SetFontTo(VisionFont font)
    {
        EnummviMethod((mvt) =>
        {
            if (!mvt)
                return;
            // The font swap is wrapped in the item's own begin and end font record, which runs
            // inside the History record opened by OnSelectVisionFont.
            mvt.BegainRecordFont(false);
            mvt.Font = font.FontName;
            mvt.EndRecordFont(false);
        });
    }
}

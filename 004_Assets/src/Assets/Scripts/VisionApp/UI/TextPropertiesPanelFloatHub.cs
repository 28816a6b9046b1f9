/*
 * Floating toolbar for the text being edited. It mirrors a TextMeshPro text's font, color, style
 * and alignment into its controls and forwards the user's changes to
 * EditorPanel<TextPropertiesPanel>.instance. Enable fills the controls from the text with
 * foreceNOEV raised, so that filling them is not echoed back as an edit; it then shows the panel
 * and registers it for notifications, and a "PopupPanel" message hides it again. Each frame the
 * panel moves to sit beside the FollowTargets images. The single instance is published in Start,
 * which then deactivates the object until Enable.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Vision;
using CalraRio.Notifications;
using Vision.Module;

/// <summary>
/// 显示编辑文本的数值
/// </summary>
public class TextPropertiesPanelFloatHub : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler,INotificationReceiver
{
    /// <summary>
    /// False when there is no instance or it is inactive, whatever the last pointer event said.
    /// </summary>
    public static bool IsHovered => instance && instance.gameObject.activeInHierarchy && instance.isHovered;

    [SerializeField]
    private CustomToggleGroup m_AlignStyle;
    [SerializeField]
    private CustomToggleGroup m_FontStyle;

    //input asset
    public ColorItem FontColor;
    
    //set font button
    public Button FontSelection;

    public Button fontSizeBigger;
    public Button fontSizeSmaller;
    [SerializeField]
    Image[] FollowTargets = default;
    [SerializeField]
    Text fontNameLabel;
    /// <summary>
    /// Raised only inside ReDrawPanelBase(TMP_Text); while it is set, the color, style and
    /// alignment handlers skip the editor, but the size buttons are not affected.
    /// </summary>
    bool foreceNOEV = false;
    internal static TextPropertiesPanelFloatHub instance { get; private set; }
    /// <summary>
    /// 字体style控件，获取到字体的输出格式变量，或者设置显示等于这个变量的控件激活
    /// </summary>
    public FontStyles FontStyle
    {
        get
        {
            // The group's single active toggle decides: no active toggle means Normal, and a
            // toggle name outside the three constants throws.
            Toggle activetog = m_FontStyle.ActiveToggle;

            if (!activetog)
            {
                return FontStyles.Normal;
            }
            switch (activetog.name)
            {
                case n_Bold: return FontStyles.Bold;
                case n_Italic: return FontStyles.Italic;
                case n_UnderLine: return FontStyles.Underline;
                default: throw new Exception("返回的字体样式不对" + activetog.name);
            }
        }
        set
        {
            // Only single flags map to a toggle; a combined value such as Bold|Italic matches no
            // case and turns every toggle off.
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
    /// 控件的列表，获取或者把对应的控件激活
    /// </summary>
    public TextAlignmentOptions Alignment
    {
        get
        {
            Toggle activetog = m_AlignStyle.ActiveToggle;

            // Unlike FontStyle, an alignment group with no active toggle throws instead of
            // returning a default.
            if (!activetog)
            {
                throw new Exception(base.name + "+" + m_AlignStyle.name + " has no active toggle.");
            }
            switch (activetog.name)
            {
                case n_alignLeft: return TextAlignmentOptions.Left;
                case n_alignRight: return TextAlignmentOptions.Right;
                case n_alignCenter: return TextAlignmentOptions.Center;
                default:
                    throw new Exception(base.name + "+" + m_AlignStyle.name + " GG.");
            }
        }
        set
        {
            // A zero value is treated as TopLeft.
            if (value == 0)
            {
                value = TextAlignmentOptions.TopLeft;
            }
            // Each side's Top variant and its plain variant share a toggle, e.g. Top and Center
            // both select alignCenter; any other value, such as a bottom alignment, logs an error
            // and selects left.
            switch (value)
            {
                case TextAlignmentOptions.TopLeft:
                    m_AlignStyle.SetOnToggle(n_alignLeft);
                    break;
                case TextAlignmentOptions.Left:
                    m_AlignStyle.SetOnToggle(n_alignLeft);
                    break;
                case TextAlignmentOptions.Top:
                    m_AlignStyle.SetOnToggle(n_alignCenter);
                    break;
                case TextAlignmentOptions.Center:
                    m_AlignStyle.SetOnToggle(n_alignCenter);
                    break;
                case TextAlignmentOptions.TopRight:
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
    /// 浮动面板的名称
    /// </summary>
    public string Name => base.name;

    /// <summary>
    /// Always 0 for this panel.
    /// </summary>
    public int UID => 0;

    /// <summary>
    /// These strings must match the toggle GameObject names in the two groups, since the getters
    /// compare activetog.name against them.
    /// </summary>
    private const string n_alignLeft = "alignLeft";
    private const string n_alignRight = "alignRight";
    private const string n_alignCenter = "alignCenter";
    private const string n_Bold = "bold";
    private const string n_UnderLine = "underline";
    private const string n_Italic = "italics";

    /// <summary>
    /// Start runs while the object is active, so the singleton and listeners are in place before
    /// the panel hides itself; later Enable calls reuse them.
    /// </summary>
    void Start()
    {
        instance = this;
        RegisterEventToTextProperties();
        gameObject.SetActive(false);
    }
    
    private void Update()
    {
        UpdateLocations();
    }

    void UpdateLocations()
    {
        // Takes the highest y and the lowest x among the targets' transform positions; with no
        // targets, x stays Screen.width and y stays 0.
        Vector2[] positions = new Vector2[FollowTargets.Length];
        for (int i = 0; i < positions.Length; i++)
        {
            positions[i] = GetScreenPosition(FollowTargets[i]);
        }

        float ypos = 0;
        float xpos = Screen.width;
        for (int i = 0; i < positions.Length; i++)
        {
            Vector2 rectDimensions = positions[i];

            if (rectDimensions.y > ypos)
            {
                ypos = rectDimensions.y;
            }
            if (rectDimensions.x < xpos)
            {
                xpos = rectDimensions.x;
            }
        }

        // Turns the top edge into an offset from the screen top plus 45, e.g. a top y of 900 on a
        // 1080-high screen gives anchoredPosition.y of -135.
        ypos = ypos - Screen.height + 45;

        (transform as RectTransform).anchoredPosition = new Vector2(xpos, ypos);
    }
    /// <summary>
    /// As the last sibling, the panel draws above its siblings after any interaction with it.
    /// </summary>
    private void TopMost()
    {
        transform.SetAsLastSibling();
    }
    private Vector2 GetScreenPosition(Image image)
    {
        return image.transform.position;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private void RegisterEventToTextProperties()
    {
        FontColor.OnValueChanged.AddListener(TrySetInstanceColor);

        FontSelection.onClick.AddListener(TryShowFontSelection);

        fontSizeBigger.onClick.AddListener(TryAddFontSize);
        fontSizeSmaller.onClick.AddListener(TryReduceFontSize);
        
        m_FontStyle.OnToggleChanged.AddListener(TryNotifyPanelStyleChange);
        m_AlignStyle.OnToggleChanged.AddListener(TryNotifyPanelAlignChange);
    }

    private void TryNotifyPanelAlignChange(Toggle arg0)
    {
        TopMost();
        if (!foreceNOEV)
            EditorPanel<TextPropertiesPanel>.instance?.SetAlign(Alignment);
    }

    private void TryNotifyPanelStyleChange(Toggle arg0)
    {
        TopMost();
        if (!foreceNOEV)
            EditorPanel<TextPropertiesPanel>.instance?.SetStyle(FontStyle);
    }

    private void TryReduceFontSize()
    {
        TopMost();
        // Each click changes the size by ±0.001 through the editor panel; nothing changes when
        // that panel's instance is null.
        EditorPanel<TextPropertiesPanel>.instance?.FontSizeChangeas(-0.001f);
    }

    private void TryAddFontSize()
    {
        TopMost();
        EditorPanel<TextPropertiesPanel>.instance?.FontSizeChangeas(0.001f);

    }

    private void TrySetInstanceColor(Color arg0)
    {
        TopMost();
        if (!foreceNOEV)
            EditorPanel<TextPropertiesPanel>.instance?.SetFontColor(arg0);
    }

    private void TryShowFontSelection()
    {
        //取出右上角,X=110,Y=2
        Vector3 offset = new Vector2(110, -2);
        TopMost();
        VisionFontSelection.SetOn(FontSelection.transform.position - offset, delegate (VisionFont vfont)
        {
            EditorPanel<TextPropertiesPanel>.instance?.SetCurrentFontName(vfont.FontName);
            SetFontLableText(vfont.FontName);
        });
    }

    private void SetFontLableText(string fontName)
    {
        // Shows the display name from FontManager, and finds the label under the font button when
        // none is assigned.
        fontName = FontManager.GetDisplayName(fontName);
        if (!fontNameLabel) fontNameLabel = FontSelection.GetComponentInChildren<Text>();
        if (fontNameLabel)
            fontNameLabel.text = fontName;
    }

    internal void ReDrawPanelBase(VisionText txt)
    {
        // Stored integer style values are cast to the TMP enums, so they must use TMP's numbering;
        // foreceNOEV is not raised here.
        FontColor.Color = txt.Font.FontColor;
        Alignment = (TextAlignmentOptions)txt.Style.Alignment;
        FontStyle = (FontStyles)txt.Style.FontStyle;
    }

    void ReDrawPanelBase(TMP_Text TXT)
    {
        foreceNOEV = true;

        // The asset name is used as the font key; VisionFont names the TMP assets it holds after
        // FontName, so those names resolve through GetDisplayName.
        string fontName = TXT.font.name;
        SetFontLableText(fontName);
        FontColor.Color = TXT.color;
        FontStyle = TXT.fontStyle;
        Alignment = TXT.alignment;

        foreceNOEV = false;
    }

    internal void Enable(MonoVisionText mvt)
    {
        // The controls are filled before activation, and registration is repeated on every Enable
        // because MarkAsDestroy reports true once the panel is hidden.
        ReDrawPanelBase(mvt.txtComponent);
        gameObject.SetActive(true);
        Notification.Register(this);
    }

    internal void Disable()
    {
        gameObject.SetActive(false);
    }

    private bool isHovered;

    public void OnPointerEnter(PointerEventData eventData)
    {
        isHovered = true;
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        isHovered = false;
    }


    public string[] GetInterestedMessages()
    {
        return new[] { "PopupPanel" };
    }

    public bool MarkAsDestroy()
    {
         return !gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Any of the interested messages hides the panel.
    /// </summary>
    public void Handle(NotificationMessage message)
    {
        print(name + " handle message");
        Disable();
    }
}

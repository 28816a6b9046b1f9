/*
 * List entry for a text preset in the scrolling text panel. SetData loads the preset into the TMP
 * label and shows sample text in Chinese or English, depending on the font's Chinese support.
 * While the panel is on, Update starts a drag preview when the button goes down over the entry. On
 * release, it creates a text object from the preset if the mouse is in the editor area. Each frame
 * the entry moves to the position the list computes for its index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class TextPrefab : InfinityScrollDragableItem<VisionTextPreset>, IPointerEnterHandler, IPointerExitHandler
{
    public Image outline;
    public TMP_Text text;
    bool lastMouseHoverState;
    /// <summary>
    /// Set on press over this entry and cleared on every release, so a release only builds text
    /// when the press started here.
    /// </summary>
    bool Runup;
    public static TextPrefabList controller { get { return TextPrefabList.single; } }

    protected override void Start()
    {
        base.Start();
        outline.gameObject.SetActive(false);
    }

    internal override void SetData(int key, VisionTextPreset value)
    {
        Data = value;
        DataIndex = key;
        VisionHelper.LoadPresetData(text, value);
        VisionFont preset = value.Font.GetFont();
        name = preset.DisplayName;
        text.text = preset.CN_Support?"示例字体":"Sample Text";
        text.color = Color.black;
        lastMouseHoverState = false;
    }

    internal void SetData2(BuildInFonts fontdata)
    {
        name = fontdata.FontName;
        text.font = fontdata.fontFile;
        text.text = fontdata.CNSupport ? "示例字体" : "Sample Text";
    }
    protected override void Update()
    {
        if (!TextPrefabsPanel.instance.isOn) return;
        if (MouseOn != lastMouseHoverState)
        {
            lastMouseHoverState = MouseOn;
        }

        if (MouseOn && UserInputUtility.GetDown(0))
        {
            DragDropDisplay.SetOn(text, 1);
            Runup = true;
        }
        if (UserInputUtility.GetUp(0))
        {
            DragDropDisplay.SetOff();// 填充文本
            if (VisionApp.MouseInEditorArea && Runup)
            {
                VisionApp.Editor.BuildNewText(Data);
            }
            Runup = false;
        }
        // The position comes from the list for this entry's index, so reusing the entry for
        // another index moves it.
        rect.anchoredPosition = controller.GetIndexLocation(DataIndex);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        outline.gameObject.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        outline.gameObject.SetActive(true);
    }
}

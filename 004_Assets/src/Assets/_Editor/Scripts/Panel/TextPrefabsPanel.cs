/*
 * Offers two ways to add text to the editor: a button that creates a blank text on the selected
 * canvas, and a sample text that can be dragged into the editor area. A drag starts from
 * TextPrefabsPanelPreviewObject and shows a drag display. Update then waits for the mouse release
 * and drops a preset text built from the last used font. SetLastActiveFont keeps that font in a
 * static property and refreshes the sample's font and wording on the panel instance.
 */
using CalraRio.Win32;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vision.Module;

public class TextPrefabsPanel: EditorPanel<TextPrefabsPanel>
{
    public Button CreateTextButton;
    public TextPrefabsPanelPreviewObject CreateTextPresetButton;
    public TMP_Text text;
    /// <summary>
    /// 代表最近所使用的字体文件实例；
    /// </summary>
    public static VisionFont LastActiveFont { get; private set; }


    internal static void SetLastActiveFont(VisionFont vfont)
    {
        //同步
        LastActiveFont = vfont;
        // The instance may not exist yet; the font is still kept and used by the next drop.
        instance?.OnUpdateDefaultFontFile();
    }
    private void Start()
    {
        CreateTextButton.onClick.AddListener(CreateAnEmptyText);
        CreateTextPresetButton.onBeginDrag.AddListener(CreateTextPresetText);
    }

    /// <summary>
    /// True between the start of a drag and the mouse release; Update does nothing while it is
    /// false.
    /// </summary>
    private bool Runup = false;
    private void Update()
    {
        if (Runup == false)
            return;
        if (UserInputUtility.GetUp(0))
        {
            DragDropDisplay.SetOff();
            Runup = false;
            // A release outside the editor area only hides the display and creates nothing.
            if (VisionApp.MouseInEditorArea)
                dropDown();
        }
    }

    /// <summary>
    /// 是的，，在这里创建一个 preview的对象；
    /// </summary>
    private void CreateTextPresetText()
    {
        // Ignores a second drag start while a drop is still pending.
        if (Runup)
            return;
        DragDropDisplay.SetOn(text, 1);
        Runup = true;
    }

    /// <summary>
    /// 只在结束Preview的时候执行一次；
    /// </summary>
    private void dropDown()
    {
        try
        {
            VisionTextPreset vtp = new VisionTextPreset()
            {
                Font = GetPresetFont(),
                Style = GetStyle(),
            };
            // Builds the text with the sample's current wording. Any exception is shown in a
            // warning box instead of propagating.
            VisionApp.Editor.BuildNewText(vtp, this.text.text);
        }
        catch (Exception er)
        {
            MessageBox.ShowTopMost(er.Message, "error", DefaultButtons.MB_OK, DefaultICON.MB_ICONWARNING);
        }
    }

    /// <summary>
    /// Builds a white, size-32 preset in the last used font.
    /// </summary>
    private VisionFontInfo GetPresetFont()
    {
        return new VisionFontInfo()
        {
            FontColor = new Color(1, 1, 1),
            FontName = GetShouldAbleFontName(),
            FontSize = 32,
        };
    }

    private string GetShouldAbleFontName()
    {
        if (LastActiveFont != null)
        {
            return LastActiveFont.FontName;
        }
        // When no font has been chosen yet, a fixed default font name is used.
        return "SourceHanSansCN";
    }

    /// <summary>
    /// 返回一个默认的文字样式
    /// </summary>
    private VisionTextStyle GetStyle()
    {
        return new VisionTextStyle();
    }

    /// <summary>
    /// 创建一个空白文字 并加到当前的canvas 上；
    /// </summary>
    private void CreateAnEmptyText()
    {
        VisionApp.Editor.BuildNewTextOnCurrentSelectCanvas();
    }

    private void OnUpdateDefaultFontFile()
    {
        // The sample takes the font even when it is null. The wording changes only when a font is
        // set: it becomes the Chinese sample if FontManager.TestLangZHContains reports true, and
        // SAMPLE otherwise.
        this.text.font = LastActiveFont;
        if (LastActiveFont != null)
        {
            bool szh = FontManager.TestLangZHContains(LastActiveFont);
            text.text = szh ? "示例文字" : "SAMPLE";
        }
    }
}

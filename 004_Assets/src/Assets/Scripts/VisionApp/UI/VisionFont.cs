/*
 * Holds one font's name, Chinese-support flag, Unity Font and TextMeshPro asset, and resolves its
 * display name through FontManager's overrides. TryRebuild recreates the TMP asset when it is
 * missing or its atlas is under 512 wide, and GetDefaultFont looks up, in FontManager, the name
 * set by SetDefaultFont.
 */
using TMPro;
using UnityEngine;
/// <summary>
/// 字体的数据类
/// </summary>
public class VisionFont
{
    /// <summary>
    /// 默认字体
    /// </summary>
    [System.Obsolete("NOT USE ANYMORE")]
    public static readonly VisionFont Default ;
    static string s_DefaultFontName;
    readonly public string FontName;
    public string DisplayName => FontManager.GetDisplayName(FontName);
    readonly public bool CN_Support;
    readonly public Font UnityFont;
    public TMP_FontAsset TMPFont { get; private set; }
    public VisionFont(string fontName, bool cn_Support = false, Font f = null, TMP_FontAsset tf = null)
    {
        FontName = fontName;
        CN_Support = cn_Support;
        UnityFont = f;
        TMPFont = tf;
        // The TMP asset is named after the font name, which the text panel later reads back as a
        // font key.
        if(TMPFont)
        TMPFont.name = fontName;
    }
    static VisionFont()
    {
        string fontName = "SourceHanSansCN";
        bool cn_support = true;
        TMP_FontAsset defaultTMPf = Resources.Load<TMP_FontAsset>("Fonts/System/ali_HuiPu_Ascii++");
        Default = new VisionFont(fontName,
            cn_support,
            Resources.Load<Font>("Fonts/Starnd/SourceHanSansCN"),
            defaultTMPf);
    }

    public static implicit operator TMP_FontAsset(VisionFont font)
    {
        return font.TMPFont;
    }

    internal void TryRebuild()
    {
        // Fonts named SourceHanSansCN, the same string as FontManager.DefaultFontName, are never
        // rebuilt.
        if (FontName.Equals("SourceHanSansCN")) return;
        var tmpFont = TMPFont;
        if (!tmpFont)
        {
            rebuildTmpFont();
        } 
        else
        {
            var tex = tmpFont.atlasTexture;
            // E.g. a 256-wide atlas triggers a rebuild, while 512 or wider is kept.
            if (tex.width < 512)
            {
                rebuildTmpFont();
            }
        }
    }

    void rebuildTmpFont()
    {
        // The old asset name is carried over. Both branches use 64 pt sampling and padding 5 and
        // differ only in atlas size: 1024 by 1024 for Chinese-capable fonts, 800 by 600 otherwise.
        // The underlay keyword is turned on for the new material.
        string name = TMPFont ? TMPFont.name : FontName;
        if (CN_Support)
        {
            TMPFont = TMP_FontAsset.CreateFontAsset(UnityFont, 64, 5, UnityEngine.TextCore.LowLevel.GlyphRenderMode.SDFAA_HINTED, 1024, 1024, AtlasPopulationMode.Dynamic, true);
        }
        else
        {
            TMPFont = TMP_FontAsset.CreateFontAsset(UnityFont, 64, 5, UnityEngine.TextCore.LowLevel.GlyphRenderMode.SDFAA_HINTED, 800, 600, AtlasPopulationMode.Dynamic, true);
        }
        TMPFont.name = name;
        TMPFont.material.EnableKeyword("UNDERLAY_ON");
    }

    internal static VisionFont GetDefaultFont()
    {
        // Checked with HasVisionFont first, so the GetVisionFont call takes its exact-key path and
        // cannot fall back into this method again.
        if(FontManager.HasVisionFont(s_DefaultFontName))
        {
            return FontManager.GetVisionFont(s_DefaultFontName);
        }
        else
        {
            throw new System.Exception("无法获取字体,参数不正确:" + s_DefaultFontName);
        }
    }

    internal static void SetDefaultFont(string v)
    {
        s_DefaultFontName = v;
    }
}

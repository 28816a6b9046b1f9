/*
 * Keeps a static registry of the app's fonts, mapping a font name to its VisionFont, with side
 * tables for alias names, display-name overrides, family locale data and create-info entries.
 * Fonts enter through the RegisterFont overloads and RegisterDefaultFont. RegisterDefaultFont must
 * succeed before a lookup can fall back, because GetVisionFont ends in VisionFont.GetDefaultFont,
 * which throws when the default name is not registered. A lookup tries the exact key, then an
 * alias, then shortened dotted names, then a display-name match, and finally the default font, and
 * it rebuilds the TextMeshPro asset of the font it returns. Chinese-capable fonts are told apart
 * by locale keys in FamilyDetailsInfo when that list is set, and otherwise by each entry's
 * CNSupport flag.
 */
using Evravel;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.TextCore.LowLevel;

/// <summary>
/// 字体管理中心
/// </summary>
public class FontManager
{
    #region fonts source
    public const string DefaultFontName = "SourceHanSansCN";
    const string DefaultFontDisplayName = "思源黑体 简中";
    /// <summary>
    /// Main registry keyed by font name; the IFontDetailsProvider overload replaces an existing
    /// entry, while the other overloads keep the first one.
    /// </summary>
    private static Dictionary<string, VisionFont> Fonts = new Dictionary<string, VisionFont>();
    /// <summary>
    /// Alias table that GetVisionFont reads only when the requested name is not itself a key; the
    /// alias target is then resolved like any other name.
    /// </summary>
    public static Dictionary<string, string> NamesFallBack = new Dictionary<string, string>();
    /// <summary>
    /// Family records whose FamilyNames keys are locale codes; IsFontNameContainsZH reads this list
    /// directly, so GetENFonts and GetCNFonts test it for null first in case SetFamilyMediaInfo
    /// cleared it.
    /// </summary>
    public static List<Evravel.FontFamilyMediaInfo> FamilyDetailsInfo = new List<FontFamilyMediaInfo>();
    /// <summary>
    /// Display names by font key, read by GetDisplayName and so by VisionFont.DisplayName.
    /// </summary>
    public static Dictionary<string,string> FontNamesOverride = new Dictionary<string,string>();
    /// <summary>
    /// Create-info entries that feed GetENFonts and GetCNFonts; the
    /// RegisterFont(VisionFontCreateInfo) overload adds a font here without adding it to Fonts.
    /// </summary>
    private static List<VisionFontCreateInfo> FontCreateCollections = new List<VisionFontCreateInfo>();
    #endregion
    #region initialze
    /// <summary>
    /// Set only by Initialize; nothing else in this class reads it.
    /// </summary>
    public static bool InitFinished { get; internal set; }

    internal static void Initialize()
    {
        InitFinished = true;
    }

    internal static List<VisionFontCreateInfo> GetENFonts()
    {
        // Works on a copy so the shared list is left unchanged; CNSupport entries are dropped
        // first, then, when family data exists, any entry whose display name has a "zh" locale is
        // dropped as well.
        var lst = new List<VisionFontCreateInfo>(FontCreateCollections);
        lst.RemoveAll(f => f.CNSupport);
        if (FamilyDetailsInfo != null)
            return lst.FindAll(vfc => !IsFontNameContainsZH(vfc.GetVisionFont().DisplayName));
        return lst;
    }

    internal static List<VisionFontCreateInfo> GetCNFonts()
    {
        var lst = new List<VisionFontCreateInfo>(FontCreateCollections);
        // With family data present, the locale check alone decides and the CNSupport flag is
        // ignored; only without family data does the flag decide.
        if (FamilyDetailsInfo != null)
            return lst.FindAll(vfc => IsFontNameContainsZH(vfc.GetVisionFont().DisplayName));

        return lst.FindAll(f => f.CNSupport);
    }

    internal static bool TestLangZHContains(VisionFont font)
    {
        if (font == null) return false;
        return IsFontNameContainsZH(font.DisplayName);
    }

    internal static List<string> GetAllFontNames()
    {
        List<string> names = new List<string>();
        var lstFonts = new List<VisionFont>(Fonts.Values);
        lstFonts.Sort((a, b) => a.CN_Support.CompareTo(b.CN_Support));
        //keyval
        foreach (var item in Fonts)
        {
            if (item.Value.CN_Support)
            {
                names.Add(item.Key);
            }
        }
        //keyval
        foreach (var item in Fonts)
        {
            if (!(item.Value.CN_Support))
            {
                names.Add(item.Key);
            }
        }
        Debug.Log(lstFonts.Count);
        return names;
    }

    internal static bool IsFontNameContainsZH(string familyName)
    {
        // Matches a family record by its main name or by any of its localized names, e.g. the
        // default record registered below matches "思源黑体 简中".
        var zhFontsFiles = FamilyDetailsInfo.Find(i
            => string.Equals(i.FamilyName, familyName) ||
            CollectionsContains(i.FamilyNames.Values, familyName));
        if (zhFontsFiles == null) return false;
        // True as soon as any locale key of the matched record contains "zh", such as "zh-cn";
        // names with no matching record give false.
        foreach (var item in zhFontsFiles.FamilyNames.Keys)
        {
            if (item.Contains("zh")) return true;
        }
        return false;
        bool CollectionsContains(Dictionary<string, string>.ValueCollection values, string familyName)
            => new List<string>(values).Contains(familyName);
    }

    internal static void SortFonts()
    {
    }

    internal static void RegisterFont(BuildInFonts font)
    {
        // Fallback fonts are never registered; an existing key is kept silently.
        if (font.IsFallBackFonts) return;
        if (!Fonts.ContainsKey(font.FontName))
        {
            Fonts.Add(font.FontName,
                new VisionFont(font.FontName, font.CNSupport,
                font.fontFile.sourceFontFile, font.fontFile)
                );
        }
    }

    private static string GetSysfontName(string fontName)
    {
        // Only these three font-file suffixes cause RemoveExtension to be applied; other names are
        // used as given.
        if (fontName.EndsWith(".ttf") ||
            fontName.EndsWith(".ttc") ||
            fontName.EndsWith(".otf")
            )
        {
            return fontName.RemoveExtension();
        }
        return fontName;
    }

    internal static void RegisterFont(VisionFont font)
    {
        var fn = GetSysfontName(font.FontName);

        // The key is the name after GetSysfontName, so the duplicate check compares stripped
        // names, while the error message shows the raw one.
        if (!Fonts.ContainsKey(fn))
        {
            Fonts.Add(fn,font);
        }
        else
        {
            Debug.LogError(string.Format("font {0} already exist, can not add to system", font.FontName));
        }
    }

    internal static void RegisterFonts(List<IFontDetailsProvider> lst)
    {
        foreach (var dp in lst)
        {
            RegisterFont(dp);
        }
    }

    internal static void RegisterFont(IFontDetailsProvider dp)
    {
        // The create info is appended on every call, even for a name already in Fonts, so
        // registering the same provider again gives repeated list entries.
        var fontcreate = new VisionFontCreateInfoIFP(dp);
        FontCreateCollections.Add(fontcreate);
        string fn = dp.GetFontName();
        if(!Fonts.ContainsKey(fn))
        {
            Fonts.Add(fn, null);
        }
        else
        {
            Debug.LogWarning(fn + " already in fonts library, may be instead ");
        }
        // Last registration wins; the provider's source is also added to VisionApp.FontCollection,
        // and its display name becomes the override for this key.
        Fonts[fn] = fontcreate.GetVisionFont();
        VisionApp.FontCollection.AddCustomToFontsMap(fn,dp.Source);
        FontNamesOverride[fn] = dp.GetFontDisplayName();
    }

    internal static void RegisterFont(VisionFontCreateInfo fontcreate)
    {
        // Duplicates are judged by List.Contains, so by the create-info type's own equality.
        if (!FontCreateCollections.Contains(fontcreate))
        {
            FontCreateCollections.Add(fontcreate);
        }
        else
        {
            Debug.LogWarning(fontcreate.FontName + " already display.");
        }
    }

    internal static void RegisterFont(UnityBuildInFonts font)
    {
        // Entries without a font file, or marked as fallback, are skipped; otherwise the TMP asset
        // is built here rather than on first lookup.
        if (font.fontFile == null)
        {
            return;
        }
        if (font.IsFallBackFonts) return;
        if (!Fonts.ContainsKey(font.FontName))
        {
            Fonts.Add(font.FontName,
                new VisionFont(font.FontName,
                font.CNSupport,
                font.fontFile,
                CreateTMP_FontAsset(font.fontFile,font.CNSupport))
                );
        }
    }

    static TMP_FontAsset CreateTMP_FontAsset(Font fontFile, bool cNSupport)
    {
        // Arguments are sampling point size, atlas padding, render mode, atlas width and height,
        // population mode and multi-atlas support. Chinese-capable fonts get 64 pt, padding 8 and
        // a 4096 square atlas, sixteen times the area of the 1024 square used otherwise, which
        // gives a dynamic atlas room for far more glyphs.
        return TMP_FontAsset.CreateFontAsset(fontFile,
            cNSupport ? 64 : 90, cNSupport ? 8 : 9, GlyphRenderMode.SDFAA,
            cNSupport ? 4096 : 1024, cNSupport ? 4096 : 1024,
            AtlasPopulationMode.Dynamic,
            true);
    }

    internal static VisionFont GetVisionFont(string fontName, bool forcelog = false)
    {
        // Aliases apply only to unknown names, so a registered key always wins over an alias with
        // the same name.
        if (!Fonts.ContainsKey(fontName) && NamesFallBack.ContainsKey(fontName))
        {
            fontName = NamesFallBack[fontName];
        }
        if (!Fonts.ContainsKey(fontName))
        {
            //test display names instand
            if (TryGetFontNameByDisplayName(fontName, out string realFontName))
            {
                return GetVisionFont(realFontName);
            }
            //test possible file names
            if (tryGetMatchFontName(fontName, out string realName))
            {
                // Recurses on the shortened name, which is known to be a key, so the call returns
                // that entry directly.
                return GetVisionFont(realName, forcelog);
            }
            if (forcelog)
            {
                Debug.LogWarning(string.Format("请求字体{0}没有在库中找到，自动fallback到默认字体", fontName));
            }
        }
        // Names still unknown go to GetFallBackFonts; the returned font, when not null, is rebuilt
        // if its TMP asset is missing or too small.
        var rqFont = Fonts.ContainsKey(fontName) ? Fonts[fontName] : GetFallBackFonts(fontName);
        rqFont?.TryRebuild();
        return rqFont;

        bool tryGetMatchFontName(string fontNameWithExt, out string result)
        {
            result = fontNameWithExt;
            // Applies RemoveExtension once per pass while a dot remains and stops at the first
            // shortened name that is a key.
            while (result.Contains(".")){
                result = result.RemoveExtension();
                if (Fonts.ContainsKey(result))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// 返回与名为fontName的字体最临近的一个字体
    /// </summary>
    /// <param name="fontName">要替代的字体名称</param>
    /// <returns></returns>
    private static VisionFont GetFallBackFonts(string fontName)
    {
        // A TMP asset name such as "Foo SDF" becomes "Foo" (length 7 minus 4) before display names
        // are compared.
        if (fontName.EndsWith(" SDF"))
        {
            fontName = fontName.Substring(0, fontName.Length - 4);
        }
        foreach (var val in Fonts)
        {
            if(string.Equals( val.Value.DisplayName, fontName))
            { 
                return val.Value;
            }
        }

        // When no display name matches, the result is the font named through
        // VisionFont.SetDefaultFont, which throws if that name is not registered.
        return VisionFont.GetDefaultFont();
    }

    private static bool TryGetFontNameByDisplayName(string fontName, out string realFontName)
    {
        realFontName = string.Empty;
        return false;
    }

    internal static bool HasVisionFont(string fontName)
    {
        return Fonts.ContainsKey(fontName);
    }

    internal static string GetDisplayName(string fontName)
    {
        // Names without an override display as their key.
        if(FontNamesOverride.ContainsKey(fontName))
        {
            return FontNamesOverride[fontName];
        }
        return fontName;
    }

    internal static void SetFamilyMediaInfo(List<FontFamilyMediaInfo> familyData)
    {
        FamilyDetailsInfo = familyData;
    }

    internal static void RegisterDefaultFont()
    {
        // The default name is stored before the font is registered. The added family record
        // carries a "zh-cn" key, so IsFontNameContainsZH reports the default display name as
        // Chinese.
        if(localFileDetail.TryGetDefault(DefaultFontName, DefaultFontDisplayName, out var details))
        {
            VisionFont.SetDefaultFont(details.GetFontName());
            RegisterFont(details);
            FamilyDetailsInfo.Add(
                new FontFamilyMediaInfo
                {
                    FamilyName = DefaultFontDisplayName,
                    FamilyNames = new Dictionary<string, string>(){ { "zh-cn", DefaultFontDisplayName } },
                    Source = details.Source
                });
        } 
        else
        {
            // Without the default font, the app shows a top-most message box and quits with exit
            // code 0.
            CalraRio.Win32.MessageBox.ShowTopMost("丢失系统字体思源雅黑,程序将无法运行");
            ApplicationLauncher.QuitWithoutRequest(0);
        }
        // Makes DefaultFontName itself resolve to the Chinese display name, even when the
        // registered provider's font name differs from it.
        if(!FontNamesOverride.ContainsKey(DefaultFontName))
        {
            FontNamesOverride.Add(DefaultFontName,DefaultFontDisplayName);
        }
    }
    #endregion
}

// Stands in for TextMesh Pro (namespace TMPro): TMP_Text / TextMeshProUGUI / TextMeshPro, TMP_FontAsset, TMP_InputField,
// TMP_Dropdown, ShaderUtilities and the enums. No rendering: text properties are data; materials are the Material
// stand-in with the TMP SDF shader's default properties; sizes (preferred, auto-size) come from the character-width
// estimate in TextMetrics with the font file's line height; a font asset knows its characters from its source file.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.TextCore;
using UnityEngine.TextCore.LowLevel;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineCenter = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
        Converted = 65535
    }
    public enum HorizontalAlignmentOptions { Left = 1, Center = 2, Right = 4, Justified = 8, Flush = 16, Geometry = 32 }
    public enum VerticalAlignmentOptions { Top = 256, Middle = 512, Bottom = 1024, Baseline = 2048, Geometry = 4096, Capline = 8192 }

    [Flags]
    public enum FontStyles
    {
        Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32,
        Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512
    }
    public enum FontWeight { Thin = 100, ExtraLight = 200, Light = 300, Regular = 400, Medium = 500, SemiBold = 600, Bold = 700, Heavy = 800, Black = 900 }
    public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3, ScrollRect = 4, Page = 5, Linked = 6 }
    public enum TextRenderFlags { DontRender = 0, Render = 255 }
    public enum AtlasPopulationMode { Static = 0, Dynamic = 1, DynamicOS = 2 }

    public static class ShaderUtilities
    {
        public static int ID_MainTex = Shader.PropertyToID("_MainTex");
        public static int ID_FaceTex = Shader.PropertyToID("_FaceTex");
        public static int ID_FaceColor = Shader.PropertyToID("_FaceColor");
        public static int ID_FaceDilate = Shader.PropertyToID("_FaceDilate");
        public static int ID_Shininess = Shader.PropertyToID("_FaceShininess");
        public static int ID_UnderlayColor = Shader.PropertyToID("_UnderlayColor");
        public static int ID_UnderlayOffsetX = Shader.PropertyToID("_UnderlayOffsetX");
        public static int ID_UnderlayOffsetY = Shader.PropertyToID("_UnderlayOffsetY");
        public static int ID_UnderlayDilate = Shader.PropertyToID("_UnderlayDilate");
        public static int ID_UnderlaySoftness = Shader.PropertyToID("_UnderlaySoftness");
        public static int ID_WeightNormal = Shader.PropertyToID("_WeightNormal");
        public static int ID_WeightBold = Shader.PropertyToID("_WeightBold");
        public static int ID_OutlineTex = Shader.PropertyToID("_OutlineTex");
        public static int ID_OutlineWidth = Shader.PropertyToID("_OutlineWidth");
        public static int ID_OutlineSoftness = Shader.PropertyToID("_OutlineSoftness");
        public static int ID_OutlineColor = Shader.PropertyToID("_OutlineColor");
        public static int ID_Padding = Shader.PropertyToID("_Padding");
        public static int ID_GradientScale = Shader.PropertyToID("_GradientScale");
        public static int ID_ScaleX = Shader.PropertyToID("_ScaleX");
        public static int ID_ScaleY = Shader.PropertyToID("_ScaleY");
        public static int ID_PerspectiveFilter = Shader.PropertyToID("_PerspectiveFilter");
        public static int ID_Sharpness = Shader.PropertyToID("_Sharpness");
        public static int ID_TextureWidth = Shader.PropertyToID("_TextureWidth");
        public static int ID_TextureHeight = Shader.PropertyToID("_TextureHeight");
        public static int ID_BevelAmount = Shader.PropertyToID("_Bevel");
        public static int ID_GlowColor = Shader.PropertyToID("_GlowColor");
        public static int ID_GlowOffset = Shader.PropertyToID("_GlowOffset");
        public static int ID_GlowPower = Shader.PropertyToID("_GlowPower");
        public static int ID_GlowOuter = Shader.PropertyToID("_GlowOuter");
        public static int ID_GlowInner = Shader.PropertyToID("_GlowInner");
        public static int ID_LightAngle = Shader.PropertyToID("_LightAngle");
        public static int ID_EnvMap = Shader.PropertyToID("_Cube");
        public static int ID_EnvMatrix = Shader.PropertyToID("_EnvMatrix");
        public static int ID_EnvMatrixRotation = Shader.PropertyToID("_EnvMatrixRotation");
        public static int ID_MaskCoord = Shader.PropertyToID("_MaskCoord");
        public static int ID_ClipRect = Shader.PropertyToID("_ClipRect");
        public static int ID_MaskSoftnessX = Shader.PropertyToID("_MaskSoftnessX");
        public static int ID_MaskSoftnessY = Shader.PropertyToID("_MaskSoftnessY");
        public static int ID_VertexOffsetX = Shader.PropertyToID("_VertexOffsetX");
        public static int ID_VertexOffsetY = Shader.PropertyToID("_VertexOffsetY");
        public static int ID_UseClipRect = Shader.PropertyToID("_UseClipRect");
        public static int ID_StencilID = Shader.PropertyToID("_Stencil");
        public static int ID_StencilOp = Shader.PropertyToID("_StencilOp");
        public static int ID_StencilComp = Shader.PropertyToID("_StencilComp");
        public static int ID_StencilReadMask = Shader.PropertyToID("_StencilReadMask");
        public static int ID_StencilWriteMask = Shader.PropertyToID("_StencilWriteMask");
        public static int ID_ShaderFlags = Shader.PropertyToID("_ShaderFlags");
        public static int ID_ScaleRatio_A = Shader.PropertyToID("_ScaleRatioA");
        public static int ID_ScaleRatio_B = Shader.PropertyToID("_ScaleRatioB");
        public static int ID_ScaleRatio_C = Shader.PropertyToID("_ScaleRatioC");
        public static string Keyword_Bevel = "BEVEL_ON";
        public static string Keyword_Glow = "GLOW_ON";
        public static string Keyword_Underlay = "UNDERLAY_ON";
        public static string Keyword_Ratios = "RATIOS_OFF";
        public static string Keyword_MASK_SOFT = "MASK_SOFT";
        public static string Keyword_MASK_HARD = "MASK_HARD";
        public static string Keyword_MASK_TEX = "MASK_TEX";
        public static string Keyword_Outline = "OUTLINE_ON";
        public static string ShaderTag_ZTestMode = "unity_GUIZTestMode";
        public static string ShaderTag_CullMode = "_CullMode";
        public static Shader ShaderRef_MobileSDF => Shader.Find("TextMeshPro/Mobile/Distance Field");
        public static Shader ShaderRef_MobileBitmap => Shader.Find("TextMeshPro/Mobile/Bitmap");
        /// <summary>
        /// This does nothing in this stub because every ID above is already set by its field
        /// initializer; in TMP this call is what fills the ID fields, once.
        /// </summary>
        public static void GetShaderPropertyIDs() { }
        public static bool IsMaskingEnabled(Material material) =>
            material != null && material.HasProperty(ID_ClipRect) && (material.IsKeywordEnabled(Keyword_MASK_SOFT) || material.IsKeywordEnabled(Keyword_MASK_HARD) || material.IsKeywordEnabled(Keyword_MASK_TEX));

        /// <summary>A material of the TMP SDF shader with the shader's default property values set.</summary>
        internal static Material NewSdfMaterial(Shader shader, Texture atlas, int width, int height, int padding)
        {
            var m = new Material(shader);
            m.SetTexture("_MainTex", atlas);
            foreach (var kv in new Dictionary<string, float>
            {
                ["_FaceDilate"] = 0, ["_OutlineWidth"] = 0, ["_OutlineSoftness"] = 0, ["_UnderlayOffsetX"] = 0, ["_UnderlayOffsetY"] = 0,
                ["_UnderlayDilate"] = 0, ["_UnderlaySoftness"] = 0, ["_WeightNormal"] = 0, ["_WeightBold"] = 0.75f, ["_ShaderFlags"] = 0,
                ["_ScaleRatioA"] = 1, ["_ScaleRatioB"] = 1, ["_ScaleRatioC"] = 1, ["_TextureWidth"] = width, ["_TextureHeight"] = height,
                ["_GradientScale"] = padding + 1, ["_ScaleX"] = 1, ["_ScaleY"] = 1, ["_PerspectiveFilter"] = 0.875f, ["_Sharpness"] = 0,
                ["_VertexOffsetX"] = 0, ["_VertexOffsetY"] = 0, ["_MaskSoftnessX"] = 0, ["_MaskSoftnessY"] = 0, ["_StencilComp"] = 8,
                ["_Stencil"] = 0, ["_StencilOp"] = 0, ["_StencilWriteMask"] = 255, ["_StencilReadMask"] = 255, ["_CullMode"] = 0, ["_ColorMask"] = 15,
            }) m.SetFloat(kv.Key, kv.Value);
            m.SetColor("_FaceColor", Color.white);
            m.SetColor("_OutlineColor", Color.black);
            m.SetColor("_UnderlayColor", new Color(0, 0, 0, 0.5f));
            m.SetVector("_ClipRect", new Vector4(-32767, -32767, 32767, 32767));
            return m;
        }
    }

    public abstract class TMP_Asset : ScriptableObject
    {
        public int hashCode;
        public Material material;
        public int materialHashCode;
        public int instanceID => GetInstanceID();
    }

    [Serializable]
    public class TMP_Character
    {
        public uint unicode { get; set; }
        public uint glyphIndex { get; set; }
        public float scale { get; set; } = 1f;
    }

    public class TMP_FontAsset : TMP_Asset
    {
        [SerializeField] FaceInfo m_FaceInfo;
        [SerializeField] Font m_SourceFontFile;
        [SerializeField] AtlasPopulationMode m_AtlasPopulationMode = AtlasPopulationMode.Dynamic;
        [SerializeField] Texture2D[] m_AtlasTextures = new Texture2D[0];
        [SerializeField] int m_AtlasWidth = 1024, m_AtlasHeight = 1024, m_AtlasPadding = 9;
        [SerializeField] GlyphRenderMode m_AtlasRenderMode = GlyphRenderMode.SDFAA;
        [SerializeField] List<TMP_Character> m_CharacterTable = new List<TMP_Character>();
        [NonSerialized] Dictionary<uint, TMP_Character> m_CharacterLookup;
        public List<TMP_FontAsset> fallbackFontAssetTable = new List<TMP_FontAsset>();
        public bool isMultiAtlasTexturesEnabled;
        public float normalStyle = 0, normalSpacingOffset = 0, boldStyle = 0.75f, boldSpacing = 7f, italicStyle = 35;
        public byte tabSize = 10;
        public string version { get; internal set; } = "1.1.0";

        public FaceInfo faceInfo { get => m_FaceInfo; set => m_FaceInfo = value; }
        public Font sourceFontFile { get => m_SourceFontFile; internal set => m_SourceFontFile = value; }
        public AtlasPopulationMode atlasPopulationMode { get => m_AtlasPopulationMode; set => m_AtlasPopulationMode = value; }
        public Texture2D atlasTexture => m_AtlasTextures != null && m_AtlasTextures.Length > 0 ? m_AtlasTextures[0] : null;
        public Texture2D[] atlasTextures { get => m_AtlasTextures; set => m_AtlasTextures = value; }
        public int atlasTextureCount => m_AtlasTextures?.Length ?? 0;
        public int atlasWidth { get => m_AtlasWidth; internal set => m_AtlasWidth = value; }
        public int atlasHeight { get => m_AtlasHeight; internal set => m_AtlasHeight = value; }
        public int atlasPadding { get => m_AtlasPadding; internal set => m_AtlasPadding = value; }
        public GlyphRenderMode atlasRenderMode { get => m_AtlasRenderMode; internal set => m_AtlasRenderMode = value; }
        public List<TMP_Character> characterTable { get => m_CharacterTable; internal set => m_CharacterTable = value; }
        public Dictionary<uint, TMP_Character> characterLookupTable { get { if (m_CharacterLookup == null) ReadFontAssetDefinition(); return m_CharacterLookup; } }

        /// <summary>The source font's file as read (null: the font carries no readable data).</summary>
        FontFileInfo sourceInfo => m_SourceFontFile != null ? FontFileInfo.Load(m_SourceFontFile.filePath) : null;

        public static TMP_FontAsset CreateFontAsset(Font font) =>
            CreateFontAsset(font, 90, 9, GlyphRenderMode.SDFAA, 1024, 1024, AtlasPopulationMode.Dynamic, true);

        public static TMP_FontAsset CreateFontAsset(Font font, int samplingPointSize, int atlasPadding, GlyphRenderMode renderMode, int atlasWidth, int atlasHeight,
                                                    AtlasPopulationMode atlasPopulationMode = AtlasPopulationMode.Dynamic, bool enableMultiAtlasSupport = true)
        {
            if (font == null) { Debug.LogWarning("Unable to load font face for [null]."); return null; }
            FontFileInfo info = null;
            // A font with no file path still gets an asset here, with the estimated face metrics
            // from MakeFaceInfo. TMP instead logs a warning and returns null whenever the font
            // engine cannot load the face.
            if (font.filePath != null)
            {
                info = FontFileInfo.Load(font.filePath);
                if (info == null)
                {
                    Debug.LogWarning("Unable to load font face for [" + font.name + "]. Make sure \"Include Font Data\" is enabled in the Font Import Settings.", font);
                    return null;
                }
            }
            var asset = CreateInstance<TMP_FontAsset>();
            asset.m_SourceFontFile = font;
            asset.m_AtlasPopulationMode = atlasPopulationMode;
            asset.m_AtlasWidth = atlasWidth; asset.m_AtlasHeight = atlasHeight; asset.m_AtlasPadding = atlasPadding;
            asset.m_AtlasRenderMode = renderMode;
            asset.isMultiAtlasTexturesEnabled = enableMultiAtlasSupport;
            asset.m_FaceInfo = MakeFaceInfo(info, font, samplingPointSize);
            // TMP starts a dynamic atlas empty and gives it its full size when the first glyph is added (here 1x1 until then).
            var texture = new Texture2D(1, 1, TextureFormat.Alpha8, false);
            asset.m_AtlasTextures = new[] { texture };
            bool bitmap = renderMode == GlyphRenderMode.SMOOTH || renderMode == GlyphRenderMode.SMOOTH_HINTED ||
                          renderMode == GlyphRenderMode.RASTER || renderMode == GlyphRenderMode.RASTER_HINTED;
            asset.material = ShaderUtilities.NewSdfMaterial(bitmap ? ShaderUtilities.ShaderRef_MobileBitmap : ShaderUtilities.ShaderRef_MobileSDF,
                                                            texture, atlasWidth, atlasHeight, bitmap ? atlasPadding - 1 : atlasPadding);
            asset.material.SetFloat("_WeightNormal", asset.normalStyle);
            asset.material.SetFloat("_WeightBold", asset.boldStyle);
            asset.ReadFontAssetDefinition();
            return asset;
        }

        static FaceInfo MakeFaceInfo(FontFileInfo info, Font font, int pointSize)
        {
            var fi = new FaceInfo { pointSize = pointSize, scale = 1f, familyName = font.fontNames.FirstOrDefault() ?? font.name, styleName = "Regular" };
            // These fixed fractions of the point size stand in for real metrics. At 90 points they
            // give a line height of 108, an ascent of 81, a descent of -27, a cap line of 63 and a
            // mean line of 45.
            if (info == null)
            {
                fi.lineHeight = pointSize * 1.2f; fi.ascentLine = pointSize * 0.9f; fi.descentLine = -pointSize * 0.3f; fi.capLine = pointSize * 0.7f; fi.meanLine = pointSize * 0.5f;
                fi.tabWidth = pointSize * 0.25f * 10;
                return fi;
            }
            float s = pointSize / (float)Math.Max(1, info.unitsPerEm);
            fi.familyName = info.familyName; fi.styleName = info.styleName; fi.unitsPerEM = info.unitsPerEm;
            fi.ascentLine = info.ascender * s; fi.descentLine = info.descender * s;
            fi.lineHeight = (info.ascender - info.descender + info.lineGap) * s;
            fi.capLine = info.capHeight * s; fi.meanLine = info.xHeight * s;
            fi.underlineOffset = info.underlinePosition * s; fi.underlineThickness = info.underlineThickness * s;
            fi.strikethroughOffset = fi.meanLine / 2.5f; fi.strikethroughThickness = fi.underlineThickness;
            fi.superscriptOffset = fi.ascentLine; fi.superscriptSize = 0.5f; fi.subscriptOffset = fi.descentLine; fi.subscriptSize = 0.5f;
            fi.tabWidth = pointSize * 0.25f * 10;
            return fi;
        }

        /// <summary>Line height in em (lineHeight / pointSize).</summary>
        internal float lineHeightEm => m_FaceInfo.pointSize > 0 && m_FaceInfo.lineHeight > 0 ? m_FaceInfo.lineHeight / m_FaceInfo.pointSize : 1.2f;

        public void ReadFontAssetDefinition()
        {
            m_CharacterLookup = new Dictionary<uint, TMP_Character>();
            foreach (var c in m_CharacterTable) if (c != null) m_CharacterLookup[c.unicode] = c;
            if (m_AtlasTextures == null) m_AtlasTextures = new Texture2D[0];
        }

        /// <summary>A character can be added when the source font maps it (dynamic fonts only).</summary>
        bool CanAdd(uint unicode)
        {
            // DynamicOS is treated like Dynamic here: only the asset's own source file is
            // consulted. In TMP, DynamicOS can also look the font up among the system's fonts.
            if (m_AtlasPopulationMode == AtlasPopulationMode.Static) return false;
            var info = sourceInfo;
            return info != null && info.HasCharacter(unicode);
        }

        void Add(uint unicode)
        {
            // Only a character record is added. No glyph is rasterized into the atlas and no glyph
            // table entry is made, as TMP would do. The glyphIndex is just the record's position
            // plus one, not the font's glyph index.
            var c = new TMP_Character { unicode = unicode, glyphIndex = (uint)m_CharacterTable.Count + 1 };
            m_CharacterTable.Add(c);
            characterLookupTable[unicode] = c;
            var tex = atlasTexture;
            if (tex != null && tex.width <= 1 && tex.height <= 1) tex.Reinitialize(m_AtlasWidth, m_AtlasHeight);
        }

        static IEnumerable<uint> CodePoints(string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                if (char.IsHighSurrogate(s[i]) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1])) { yield return (uint)char.ConvertToUtf32(s[i], s[i + 1]); i++; }
                else yield return s[i];
            }
        }

        public bool HasCharacter(int character) => characterLookupTable.ContainsKey((uint)character);
        public bool HasCharacter(char character, bool searchFallbacks = false, bool tryAddCharacter = false) => HasCharacter((uint)character, searchFallbacks, tryAddCharacter);
        public bool HasCharacter(uint character, bool searchFallbacks = false, bool tryAddCharacter = false)
        {
            if (characterLookupTable.ContainsKey(character)) return true;
            if (tryAddCharacter && CanAdd(character)) { Add(character); return true; }
            // Each fallback is asked with searchFallbacks false, so only direct fallbacks are
            // searched. TMP also goes on into the fallbacks of those fallbacks.
            if (searchFallbacks && fallbackFontAssetTable != null)
                foreach (var f in fallbackFontAssetTable) if (f != null && f != this && f.HasCharacter(character, false, tryAddCharacter)) return true;
            return false;
        }

        public bool HasCharacters(string text, out List<char> missingCharacters)
        {
            missingCharacters = new List<char>();
            foreach (char c in text ?? "") if (!characterLookupTable.ContainsKey(c)) missingCharacters.Add(c);
            return missingCharacters.Count == 0;
        }
        public bool HasCharacters(string text, out uint[] missingCharacters, bool searchFallbacks = false, bool tryAddCharacter = false)
        {
            var missing = new List<uint>();
            foreach (var c in CodePoints(text ?? "")) if (!HasCharacter(c, searchFallbacks, tryAddCharacter)) missing.Add(c);
            missingCharacters = missing.ToArray();
            return missing.Count == 0;
        }
        public bool HasCharacters(string text) => HasCharacters(text, out List<char> _);

        public bool TryAddCharacters(string characters, bool includeFontFeatures = false) => TryAddCharacters(characters, out string _, includeFontFeatures);
        public bool TryAddCharacters(string characters, out string missingCharacters, bool includeFontFeatures = false)
        {
            var missing = new System.Text.StringBuilder();
            if (characters == null) { missingCharacters = ""; return false; }
            foreach (var c in CodePoints(characters))
            {
                if (characterLookupTable.ContainsKey(c)) continue;
                if (CanAdd(c)) Add(c); else missing.Append(char.ConvertFromUtf32((int)c));
            }
            missingCharacters = missing.ToString();
            return missing.Length == 0;
        }
        public bool TryAddCharacters(uint[] unicodes, bool includeFontFeatures = false) => TryAddCharacters(unicodes, out _, includeFontFeatures);
        public bool TryAddCharacters(uint[] unicodes, out uint[] missingUnicodes, bool includeFontFeatures = false)
        {
            var missing = new List<uint>();
            foreach (var c in unicodes ?? new uint[0])
            {
                if (characterLookupTable.ContainsKey(c)) continue;
                if (CanAdd(c)) Add(c); else missing.Add(c);
            }
            missingUnicodes = missing.ToArray();
            return missing.Count == 0;
        }

        public void ClearFontAssetData(bool setAtlasSizeToZero = false)
        {
            m_CharacterTable.Clear();
            m_CharacterLookup = new Dictionary<uint, TMP_Character>();
            if (setAtlasSizeToZero && atlasTexture != null) atlasTexture.Reinitialize(1, 1);
        }
    }

    public static class TMP_Settings
    {
        static TMP_FontAsset s_DefaultFont;
        /// <summary>TMP's default font (LiberationSans SDF in the package), used by text that has no font.</summary>
        public static TMP_FontAsset defaultFontAsset
        {
            get
            {
                if (s_DefaultFont == null)
                {
                    // TMP loads its default font asset from its settings resource, which already
                    // holds characters. This one is built with Static population and an empty
                    // character table, so it never has or gains any character: HasCharacter and
                    // TryAddCharacters report every character as missing.
                    s_DefaultFont = TMP_FontAsset.CreateFontAsset(new Font("LiberationSans"), 90, 9, GlyphRenderMode.SDFAA, 1024, 1024, AtlasPopulationMode.Static, false);
                    s_DefaultFont.name = "LiberationSans SDF";
                }
                return s_DefaultFont;
            }
            set => s_DefaultFont = value;
        }
        public static List<TMP_FontAsset> fallbackFontAssets { get; set; } = new List<TMP_FontAsset>();
        public static bool enableWordWrapping { get; set; } = true;
        public static bool enableKerning { get; set; } = true;
        public static bool enableExtraPadding { get; set; }
        public static float defaultFontSize { get; set; } = 36;
        public static bool matchMaterialPreset { get; set; } = true;
        public static string defaultFontAssetPath => "Fonts & Materials/";
    }

    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [NonSerialized] protected Material m_fontMaterial;
        [SerializeField] protected float m_fontSize = 36, m_fontSizeBase = 36, m_fontSizeMin = 18, m_fontSizeMax = 72;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected FontWeight m_fontWeight = FontWeight.Regular;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected float m_characterSpacing, m_wordSpacing, m_lineSpacing, m_lineSpacingMax, m_paragraphSpacing, m_charWidthMaxAdj;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected float m_wordWrappingRatios = 0.4f;
        [SerializeField] protected TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
        [SerializeField] protected bool m_isRichText = true, m_parseCtrlCharacters = true, m_enableKerning = true, m_enableExtraPadding, m_isRightToLeft, m_isOrthographic;
        [SerializeField] protected Vector4 m_margin = Vector4.zero;
        [SerializeField] protected int m_maxVisibleCharacters = 99999, m_maxVisibleWords = 99999, m_maxVisibleLines = 99999, m_firstVisibleCharacter, m_pageToDisplay = 1;
        [SerializeField] protected bool m_isVolumetricText, m_enableVertexGradient, m_autoSizeTextContainer, m_isTextTruncated;
        protected bool m_havePropertiesChanged;
        protected bool m_isTextOverflowing;

        // ---- text ---------------------------------------------------------------------------------------------
        public virtual string text
        {
            get => m_text;
            set
            {
                if (m_text == value) return;
                m_text = value;
                m_havePropertiesChanged = true;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }
        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
        public void SetText(string sourceText, float arg0) => SetText(sourceText, arg0, 0, 0);
        public void SetText(string sourceText, float arg0, float arg1) => SetText(sourceText, arg0, arg1, 0);
        /// <summary>TMP's allocation-free formatting: {0}, {1}, {2} with an optional :N decimals (e.g. {0:2}).</summary>
        public void SetText(string sourceText, float arg0, float arg1, float arg2)
        {
            var args = new[] { arg0, arg1, arg2 };
            text = System.Text.RegularExpressions.Regex.Replace(sourceText ?? "", @"\{([0-2])(?::(\d+))?\}", m =>
            {
                float v = args[m.Groups[1].Value[0] - '0'];
                int decimals = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
                return v.ToString("F" + decimals, System.Globalization.CultureInfo.InvariantCulture);
            });
        }
        public void SetText(System.Text.StringBuilder sourceText) => text = sourceText?.ToString();
        public void SetCharArray(char[] sourceText) => text = sourceText == null ? "" : new string(sourceText);
        public string GetParsedText() => m_isRichText ? TextMetrics.StripTags(m_text) : (m_text ?? "");

        // ---- font and materials --------------------------------------------------------------------------------
        public TMP_FontAsset font
        {
            get { if (m_fontAsset == null) LoadDefaultFont(); return m_fontAsset; }
            set
            {
                if (m_fontAsset == value) return;
                m_fontAsset = value;
                m_sharedMaterial = value != null ? value.material : null;
                m_fontMaterial = null;
                m_havePropertiesChanged = true;
                SetVerticesDirty(); SetLayoutDirty(); SetMaterialDirty();
            }
        }

        void LoadDefaultFont()
        {
            if (m_fontAsset != null) return;
            m_fontAsset = TMP_Settings.defaultFontAsset;
            if (m_sharedMaterial == null && m_fontAsset != null) m_sharedMaterial = m_fontAsset.material;
        }

        public virtual Material fontSharedMaterial
        {
            get { if (m_sharedMaterial == null) LoadDefaultFont(); return m_sharedMaterial; }
            set
            {
                if (m_sharedMaterial == value) return;
                m_sharedMaterial = value;
                m_havePropertiesChanged = true;
                SetVerticesDirty(); SetMaterialDirty();
            }
        }
        public virtual Material[] fontSharedMaterials { get => new[] { fontSharedMaterial }; set { if (value != null && value.Length > 0) fontSharedMaterial = value[0]; } }

        /// <summary>This text's own material: made (once) as a copy of the shared one, which it then replaces.</summary>
        public Material fontMaterial
        {
            get
            {
                var shared = fontSharedMaterial;
                if (shared == null) return null;
                if (m_fontMaterial == null || m_fontMaterial != shared)
                {
                    m_fontMaterial = new Material(shared) { name = shared.name + " (Instance)" };
                    m_sharedMaterial = m_fontMaterial;
                    SetMaterialDirty();
                }
                return m_fontMaterial;
            }
            set
            {
                if (m_fontMaterial != null && m_fontMaterial == value) return;
                m_fontMaterial = value;
                m_sharedMaterial = value;
                m_havePropertiesChanged = true;
                SetVerticesDirty(); SetMaterialDirty();
            }
        }
        public virtual Material[] fontMaterials { get => new[] { fontMaterial }; set { if (value != null && value.Length > 0) fontMaterial = value[0]; } }

        public override Material material { get => fontMaterial; set => fontSharedMaterial = value; }
        public override Material materialForRendering => fontSharedMaterial;
        public override Texture mainTexture => font != null ? font.atlasTexture : base.mainTexture;

        Material InstanceForWrite() => fontMaterial;

        public Color32 faceColor
        {
            get => m_sharedMaterial == null ? (Color32)Color.white : (Color32)fontSharedMaterial.GetColor(ShaderUtilities.ID_FaceColor);
            set { var m = InstanceForWrite(); if (m == null) return; m.SetColor(ShaderUtilities.ID_FaceColor, value); m_havePropertiesChanged = true; SetVerticesDirty(); }
        }
        public Color32 outlineColor
        {
            get => fontSharedMaterial == null ? (Color32)Color.black : (Color32)fontSharedMaterial.GetColor(ShaderUtilities.ID_OutlineColor);
            set { var m = InstanceForWrite(); if (m == null) return; m.SetColor(ShaderUtilities.ID_OutlineColor, value); m_havePropertiesChanged = true; SetVerticesDirty(); }
        }
        public float outlineWidth
        {
            get => fontSharedMaterial == null ? 0 : fontSharedMaterial.GetFloat(ShaderUtilities.ID_OutlineWidth);
            set { var m = InstanceForWrite(); if (m == null) return; m.SetFloat(ShaderUtilities.ID_OutlineWidth, Mathf.Clamp01(value)); m_havePropertiesChanged = true; SetVerticesDirty(); }
        }

        // ---- style ---------------------------------------------------------------------------------------------
        public float alpha { get => color.a; set { if (color.a == value) return; var c = color; c.a = value; color = c; } }
        public override Color color { get => base.color; set { if (base.color == value) return; m_havePropertiesChanged = true; base.color = value; } }
        public float fontSize
        {
            get => m_fontSize;
            set { if (m_fontSize == value) return; m_havePropertiesChanged = true; m_fontSize = value; if (!m_enableAutoSizing) m_fontSizeBase = m_fontSize; SetVerticesDirty(); SetLayoutDirty(); }
        }
        public float fontSizeMin { get => m_fontSizeMin; set { if (m_fontSizeMin == value) return; m_fontSizeMin = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public float fontSizeMax { get => m_fontSizeMax; set { if (m_fontSizeMax == value) return; m_fontSizeMax = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool enableAutoSizing { get => m_enableAutoSizing; set { if (m_enableAutoSizing == value) return; m_enableAutoSizing = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public FontStyles fontStyle { get => m_fontStyle; set { if (m_fontStyle == value) return; m_fontStyle = value; m_havePropertiesChanged = true; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool isUsingBold => (m_fontStyle & FontStyles.Bold) != 0;
        public FontWeight fontWeight { get => m_fontWeight; set { if (m_fontWeight == value) return; m_fontWeight = value; m_havePropertiesChanged = true; SetVerticesDirty(); SetLayoutDirty(); } }
        public TextAlignmentOptions alignment { get => m_textAlignment; set { if (m_textAlignment == value) return; m_havePropertiesChanged = true; m_textAlignment = value; SetVerticesDirty(); } }
        public HorizontalAlignmentOptions horizontalAlignment
        {
            get => (HorizontalAlignmentOptions)((int)m_textAlignment & 0xFF);
            set => alignment = (TextAlignmentOptions)(((int)m_textAlignment & 0xFF00) | (int)value);
        }
        public VerticalAlignmentOptions verticalAlignment
        {
            get => (VerticalAlignmentOptions)((int)m_textAlignment & 0xFF00);
            set => alignment = (TextAlignmentOptions)(((int)m_textAlignment & 0xFF) | (int)value);
        }
        public float characterSpacing { get => m_characterSpacing; set { if (m_characterSpacing == value) return; m_havePropertiesChanged = true; m_characterSpacing = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public float wordSpacing { get => m_wordSpacing; set { if (m_wordSpacing == value) return; m_havePropertiesChanged = true; m_wordSpacing = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public float lineSpacing { get => m_lineSpacing; set { if (m_lineSpacing == value) return; m_havePropertiesChanged = true; m_lineSpacing = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public float lineSpacingAdjustment { get => m_lineSpacingMax; set { if (m_lineSpacingMax == value) return; m_lineSpacingMax = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public float paragraphSpacing { get => m_paragraphSpacing; set { if (m_paragraphSpacing == value) return; m_havePropertiesChanged = true; m_paragraphSpacing = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public float characterWidthAdjustment { get => m_charWidthMaxAdj; set { if (m_charWidthMaxAdj == value) return; m_charWidthMaxAdj = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool enableWordWrapping { get => m_enableWordWrapping; set { if (m_enableWordWrapping == value) return; m_havePropertiesChanged = true; m_enableWordWrapping = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public float wordWrappingRatios { get => m_wordWrappingRatios; set { if (m_wordWrappingRatios == value) return; m_wordWrappingRatios = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public TextOverflowModes overflowMode { get => m_overflowMode; set { if (m_overflowMode == value) return; m_havePropertiesChanged = true; m_overflowMode = value; SetVerticesDirty(); } }
        public bool isTextOverflowing { get { ComputeLayout(); return m_isTextOverflowing; } }
        public bool isTextTruncated => m_isTextTruncated;
        public bool enableKerning { get => m_enableKerning; set { if (m_enableKerning == value) return; m_enableKerning = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool extraPadding { get => m_enableExtraPadding; set { if (m_enableExtraPadding == value) return; m_enableExtraPadding = value; SetVerticesDirty(); } }
        public bool richText { get => m_isRichText; set { if (m_isRichText == value) return; m_havePropertiesChanged = true; m_isRichText = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool parseCtrlCharacters { get => m_parseCtrlCharacters; set { if (m_parseCtrlCharacters == value) return; m_parseCtrlCharacters = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool isOverlay { get; set; }
        public bool isOrthographic { get => m_isOrthographic; set { if (m_isOrthographic == value) return; m_isOrthographic = value; SetVerticesDirty(); } }
        public bool enableCulling { get; set; }
        public bool ignoreVisibility { get; set; }
        public bool isVolumetricText { get => m_isVolumetricText; set { if (m_isVolumetricText == value) return; m_isVolumetricText = value; SetVerticesDirty(); } }
        public bool enableVertexGradient { get => m_enableVertexGradient; set { if (m_enableVertexGradient == value) return; m_enableVertexGradient = value; SetVerticesDirty(); } }
        public bool isRightToLeftText { get => m_isRightToLeft; set { if (m_isRightToLeft == value) return; m_isRightToLeft = value; m_havePropertiesChanged = true; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool autoSizeTextContainer { get => m_autoSizeTextContainer; set { if (m_autoSizeTextContainer == value) return; m_autoSizeTextContainer = value; SetLayoutDirty(); } }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set { if (m_maxVisibleCharacters == value) return; m_maxVisibleCharacters = value; SetVerticesDirty(); } }
        public int maxVisibleWords { get => m_maxVisibleWords; set { if (m_maxVisibleWords == value) return; m_maxVisibleWords = value; SetVerticesDirty(); } }
        public int maxVisibleLines { get => m_maxVisibleLines; set { if (m_maxVisibleLines == value) return; m_maxVisibleLines = value; SetVerticesDirty(); } }
        public int firstVisibleCharacter { get => m_firstVisibleCharacter; set { if (m_firstVisibleCharacter == value) return; m_firstVisibleCharacter = value; SetVerticesDirty(); } }
        public int pageToDisplay { get => m_pageToDisplay; set { if (m_pageToDisplay == value) return; m_pageToDisplay = value; SetVerticesDirty(); } }
        public bool useMaxVisibleDescender { get; set; } = true;
        public virtual Vector4 margin { get => m_margin; set { if (m_margin == value) return; m_margin = value; m_havePropertiesChanged = true; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool havePropertiesChanged { get => m_havePropertiesChanged; set { if (m_havePropertiesChanged == value) return; m_havePropertiesChanged = value; SetAllDirty(); } }
        public float flexibleHeight => -1;
        public float flexibleWidth => -1;
        public float minWidth => 0;
        public float minHeight => 0;
        public float maxWidth => 10000;
        public float maxHeight => 10000;
        public virtual int layoutPriority => 0;

        // ---- size estimate -------------------------------------------------------------------------------------
        internal float LineHeight(float size) => size * (m_fontAsset != null ? m_fontAsset.lineHeightEm : 1.2f) + m_lineSpacing * 0.01f * size;

        Vector2 Measure(float size, float wrapWidth)
        {
            string s = GetParsedText();
            if ((m_fontStyle & FontStyles.UpperCase) != 0 || (m_fontStyle & FontStyles.SmallCaps) != 0) s = s.ToUpperInvariant();
            else if ((m_fontStyle & FontStyles.LowerCase) != 0) s = s.ToLowerInvariant();
            // The estimate uses only size, characterSpacing, bold and the case styles. Word
            // spacing, paragraph spacing, font weight, kerning and italic, which TMP applies when
            // it lays out, leave the measured size unchanged here.
            var m = TextMetrics.Measure(s, size, m_characterSpacing * 0.01f * size, wrapWidth, 1f, isUsingBold);
            int lines = (int)Math.Round(m.y);
            float height = lines == 0 ? 0 : size * (m_fontAsset != null ? m_fontAsset.lineHeightEm : 1.2f) * lines + m_lineSpacing * 0.01f * size * (lines - 1);
            return new Vector2(m.x, height);
        }

        float wrapWidth => m_enableWordWrapping ? Math.Max(0.0001f, rectTransform.rect.width - m_margin.x - m_margin.z) : 0f;

        /// <summary>Auto-size (largest size in [min, max] that fits the rect) and overflow state, as TMP computes when it lays out.</summary>
        void ComputeLayout()
        {
            var r = rectTransform.rect;
            float availH = r.height - m_margin.y - m_margin.w, availW = r.width - m_margin.x - m_margin.z;
            // Auto-size here only shrinks the font size, by bisection. TMP first narrows
            // characters (characterWidthAdjustment) and tightens line spacing
            // (lineSpacingAdjustment) before it reduces the size; both of those values are ignored
            // here.
            if (m_enableAutoSizing)
            {
                float lo = m_fontSizeMin, hi = m_fontSizeMax;
                bool Fits(float s) { var m = Measure(s, wrapWidth); return m.y <= availH + 0.01f && (m_enableWordWrapping || m.x <= availW + 0.01f); }
                if (Fits(hi)) lo = hi;
                else
                {
                    for (int i = 0; i < 20 && hi - lo > 0.05f; i++) { float mid = (lo + hi) / 2; if (Fits(mid)) lo = mid; else hi = mid; }
                }
                m_fontSize = (float)Math.Round(lo, 2);
            }
            var size = Measure(m_fontSize, wrapWidth);
            m_isTextOverflowing = size.y > availH + 0.01f || (!m_enableWordWrapping && size.x > availW + 0.01f);
            m_isTextTruncated = m_isTextOverflowing && m_overflowMode == TextOverflowModes.Truncate;
        }

        float preferredSizeFont => m_enableAutoSizing ? m_fontSizeMax : m_fontSize;
        public virtual float preferredWidth => Measure(preferredSizeFont, 0f).x + m_margin.x + m_margin.z;
        public virtual float preferredHeight => Measure(preferredSizeFont, wrapWidth).y + m_margin.y + m_margin.w;
        public virtual float renderedWidth { get { ComputeLayout(); return Math.Min(Measure(m_fontSize, wrapWidth).x, rectTransform.rect.width); } }
        public virtual float renderedHeight { get { ComputeLayout(); return Measure(m_fontSize, wrapWidth).y; } }

        public Vector2 GetPreferredValues() => new Vector2(preferredWidth, preferredHeight);
        public Vector2 GetPreferredValues(float width, float height) => GetPreferredValues(m_text, width, height);
        public Vector2 GetPreferredValues(string text) => GetPreferredValues(text, float.PositiveInfinity, float.PositiveInfinity);
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            string saved = m_text;
            m_text = text;
            try
            {
                float wrap = m_enableWordWrapping && !float.IsInfinity(width) ? Math.Max(0.0001f, width - m_margin.x - m_margin.z) : 0f;
                return new Vector2(Measure(preferredSizeFont, 0f).x + m_margin.x + m_margin.z, Measure(preferredSizeFont, wrap).y + m_margin.y + m_margin.w);
            }
            finally { m_text = saved; }
        }
        public Vector2 GetRenderedValues() => new Vector2(renderedWidth, renderedHeight);
        /// <summary>
        /// The argument is ignored. In TMP, true limits the values to characters that are visible
        /// (maxVisibleCharacters and similar); here the full text is always measured.
        /// </summary>
        public Vector2 GetRenderedValues(bool onlyVisibleCharacters) => GetRenderedValues();
        /// <summary>
        /// The box is centred on the rect's centre whatever the alignment. In TMP the bounds follow
        /// the generated mesh, so they shift with alignment and margins.
        /// </summary>
        public Bounds bounds { get { var r = GetRenderedValues(); return new Bounds(rectTransform.rect.center, new Vector3(r.x, r.y, 0)); } }
        public Bounds textBounds => bounds;

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }

        /// <summary>TMP's layout pass: loads missing characters into a dynamic font's atlas and applies auto-size.</summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            // No mesh and no text info are built, and forceTextReparsing is ignored. The pass only
            // adds missing characters to a non-static font asset and reruns the size estimate and
            // overflow check.
            if (!ignoreActiveState && !IsActive()) return;
            var f = font;
            if (f != null && f.atlasPopulationMode != AtlasPopulationMode.Static) f.TryAddCharacters(GetParsedText(), out string _);
            ComputeLayout();
            m_havePropertiesChanged = false;
        }
        /// <summary>
        /// These four are empty here. In TMP they recompute padding, clear the mesh, compute
        /// margins and push vertex data.
        /// </summary>
        public virtual void UpdateMeshPadding() { }
        public virtual void ClearMesh() { }
        public virtual void ComputeMarginSize() { }
        public void UpdateVertexData() { }

        public override void Rebuild(CanvasUpdate update)
        {
            if (update == CanvasUpdate.PreRender) ForceMeshUpdate();
            base.Rebuild(update);
        }

        protected override void OnEnable() { LoadDefaultFont(); base.OnEnable(); m_havePropertiesChanged = true; }

        /// <summary>
        /// No vertices are ever produced, so nothing is drawn. TMP fills the mesh with glyph quads
        /// here.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper toFill) => toFill.Clear();

        public override string ToString() => m_text;
    }

    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public class TextMeshProUGUI : TMP_Text
    {
        public override Material materialForRendering => fontSharedMaterial;
        public void SetAllDirtyUGUI() => SetAllDirty();
    }

    /// <summary>3D text (a MeshRenderer in Unity); here the same data and estimates as the UI text.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class TextMeshPro : TMP_Text
    {
        /// <summary>
        /// These two are plain values here. In TMP they read and write the renderer's sorting layer
        /// and order.
        /// </summary>
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        /// <summary>
        /// TMP's TextMeshPro requires a MeshRenderer, so this is never null there. Here only a
        /// RectTransform is required, so it is null unless a Renderer was added.
        /// </summary>
        public new Renderer renderer => GetComponent<Renderer>();
    }

    /// <summary>Extra material carrier TMP creates for fallback fonts and sprites under a TextMeshProUGUI.</summary>
    public class TMP_SubMeshUI : MaskableGraphic
    {
        public TMP_FontAsset fontAsset { get; set; }
        public Material sharedMaterial { get => m_Material; set { m_Material = value; SetMaterialDirty(); } }
        public TMP_Text textComponent => GetComponentInParent<TMP_Text>();
        public bool isDefaultMaterial { get; set; }
        public override Texture mainTexture => fontAsset != null ? fontAsset.atlasTexture : base.mainTexture;
        public void RefreshMaterial() { UpdateMaterial(); }
        protected override void OnPopulateMesh(VertexHelper toFill) => toFill.Clear();
    }

    public class TMP_InputField : Selectable, IUpdateSelectedHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, ISubmitHandler, ICanvasElement, ILayoutElement, IScrollHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        [Serializable] public class TextSelectionEvent : UnityEvent<string, int, int> { }

        [SerializeField] protected RectTransform m_TextViewport;
        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected Scrollbar m_VerticalScrollbar;
        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] InputType m_InputType = InputType.Standard;
        [SerializeField] char m_AsteriskChar = '*';
        [SerializeField] LineType m_LineType = LineType.SingleLine;
        [SerializeField] CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] int m_CharacterLimit, m_LineLimit;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] SelectionEvent m_OnDeselect = new SelectionEvent();
        [SerializeField] TextSelectionEvent m_OnTextSelection = new TextSelectionEvent();
        [SerializeField] TextSelectionEvent m_OnEndTextSelection = new TextSelectionEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] OnValidateInput m_OnValidateInput;
        [SerializeField] Color m_CaretColor = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
        [SerializeField] bool m_CustomCaretColor;
        [SerializeField] Color m_SelectionColor = new Color(168f / 255f, 206f / 255f, 255f / 255f, 192f / 255f);
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] bool m_ReadOnly, m_RichText = true, m_isRichTextEditingAllowed, m_ResetOnDeActivation = true, m_RestoreOriginalTextOnEscape = true;
        [SerializeField] bool m_OnFocusSelectAll = true;
        [SerializeField] float m_CaretBlinkRate = 0.85f;
        [SerializeField] int m_CaretWidth = 1;
        [SerializeField] protected TMP_FontAsset m_GlobalFontAsset;
        [SerializeField] protected float m_GlobalPointSize = 14;

        readonly TextEditBuffer m_Edit = new TextEditBuffer();
        protected bool m_AllowInput;
        protected string m_OriginalText = "";
        bool m_WasCanceled;

        protected TMP_InputField() { }

        public bool shouldHideMobileInput { get; set; }
        public bool shouldHideSoftKeyboard { get; set; }
        public bool shouldActivateOnSelect { get; set; } = true;
        public string text { get => m_Text; set => SetText(value); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);

        void SetText(string value, bool sendCallback = true)
        {
            if (text == value) return;
            if (value == null) value = "";
            m_Text = value.Replace("\0", string.Empty);
            m_Edit.Clamp(m_Text.Length);
            if (sendCallback) SendOnValueChanged();
            UpdateLabel();
        }

        public bool isFocused => m_AllowInput;
        public float caretBlinkRate { get => m_CaretBlinkRate; set => m_CaretBlinkRate = value; }
        public int caretWidth { get => m_CaretWidth; set => m_CaretWidth = value; }
        public RectTransform textViewport { get => m_TextViewport; set => m_TextViewport = value; }
        public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public Scrollbar verticalScrollbar { get => m_VerticalScrollbar; set => m_VerticalScrollbar = value; }
        public float scrollSensitivity { get; set; } = 1.0f;
        public Color caretColor { get => customCaretColor ? m_CaretColor : m_TextComponent != null ? m_TextComponent.color : Color.black; set => m_CaretColor = value; }
        public bool customCaretColor { get => m_CustomCaretColor; set => m_CustomCaretColor = value; }
        public Color selectionColor { get => m_SelectionColor; set => m_SelectionColor = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
        public SelectionEvent onDeselect { get => m_OnDeselect; set => m_OnDeselect = value; }
        public TextSelectionEvent onTextSelection { get => m_OnTextSelection; set => m_OnTextSelection = value; }
        public TextSelectionEvent onEndTextSelection { get => m_OnEndTextSelection; set => m_OnEndTextSelection = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public OnValidateInput onValidateInput { get => m_OnValidateInput; set => m_OnValidateInput = value; }
        public int characterLimit { get => m_CharacterLimit; set { m_CharacterLimit = Math.Max(0, value); UpdateLabel(); } }
        public int lineLimit { get => m_LineLimit; set => m_LineLimit = Math.Max(0, value); }
        public ContentType contentType { get => m_ContentType; set { m_ContentType = value; EnforceContentType(); } }
        public LineType lineType { get => m_LineType; set { m_LineType = value; if (m_ContentType != ContentType.Standard && m_ContentType != ContentType.Autocorrected) m_ContentType = ContentType.Custom; } }
        public InputType inputType { get => m_InputType; set { m_InputType = value; m_ContentType = ContentType.Custom; } }
        public CharacterValidation characterValidation { get => m_CharacterValidation; set { m_CharacterValidation = value; m_ContentType = ContentType.Custom; } }
        public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
        public bool richText { get => m_RichText; set { m_RichText = value; if (m_TextComponent != null) m_TextComponent.richText = value; } }
        public bool isRichTextEditingAllowed { get => m_isRichTextEditingAllowed; set => m_isRichTextEditingAllowed = value; }
        public bool multiLine => m_LineType == LineType.MultiLineNewline || m_LineType == LineType.MultiLineSubmit;
        public char asteriskChar { get => m_AsteriskChar; set { m_AsteriskChar = value; UpdateLabel(); } }
        public bool wasCanceled => m_WasCanceled;
        public bool onFocusSelectAll { get => m_OnFocusSelectAll; set => m_OnFocusSelectAll = value; }
        public bool resetOnDeActivation { get => m_ResetOnDeActivation; set => m_ResetOnDeActivation = value; }
        public bool restoreOriginalTextOnEscape { get => m_RestoreOriginalTextOnEscape; set => m_RestoreOriginalTextOnEscape = value; }

        public TMP_FontAsset fontAsset
        {
            get => m_GlobalFontAsset;
            set
            {
                m_GlobalFontAsset = value;
                if (m_TextComponent != null) m_TextComponent.font = value;
                if (m_Placeholder is TMP_Text p) p.font = value;
            }
        }
        public float pointSize
        {
            get => m_GlobalPointSize;
            set
            {
                m_GlobalPointSize = Math.Max(0, value);
                if (m_TextComponent != null) m_TextComponent.fontSize = m_GlobalPointSize;
                if (m_Placeholder is TMP_Text p) p.fontSize = m_GlobalPointSize;
            }
        }

        public int caretPosition { get => m_Edit.focus; set { selectionAnchorPosition = value; selectionFocusPosition = value; } }
        public int selectionAnchorPosition { get => m_Edit.anchor; set { m_Edit.anchor = value; m_Edit.Clamp(text.Length); } }
        public int selectionFocusPosition { get => m_Edit.focus; set { m_Edit.focus = value; m_Edit.Clamp(text.Length); } }
        public int stringPosition { get => caretPosition; set => caretPosition = value; }
        public int selectionStringAnchorPosition { get => selectionAnchorPosition; set => selectionAnchorPosition = value; }
        public int selectionStringFocusPosition { get => selectionFocusPosition; set => selectionFocusPosition = value; }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Text == null) m_Text = string.Empty;
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        public void MoveTextEnd(bool shift) { if (shift) m_Edit.focus = text.Length; else m_Edit.anchor = m_Edit.focus = text.Length; }
        public void MoveTextStart(bool shift) { if (shift) m_Edit.focus = 0; else m_Edit.anchor = m_Edit.focus = 0; }
        /// <summary>
        /// In TMP these move within the current line and ctrl changes how far. Here ctrl is ignored
        /// and the caret goes to the very end or start of the whole text.
        /// </summary>
        public void MoveToEndOfLine(bool shift, bool ctrl) => MoveTextEnd(shift);
        public void MoveToStartOfLine(bool shift, bool ctrl) => MoveTextStart(shift);

        char ValidateChar(string t, int pos, char ch)
        {
            if (m_OnValidateInput != null) return m_OnValidateInput(t, pos, ch);
            switch (m_CharacterValidation)
            {
                // Regex and CustomValidator accept every character here. TMP checks Regex against
                // the field's regular expression and hands CustomValidator characters to the
                // assigned validator.
                case CharacterValidation.None: case CharacterValidation.Regex: case CharacterValidation.CustomValidator: return ch;
                case CharacterValidation.Digit: return ch >= '0' && ch <= '9' ? ch : (char)0;
                case CharacterValidation.Integer: return TextEditBuffer.Validate(InputField.CharacterValidation.Integer, t, pos, ch, m_Edit.anchor, m_Edit.focus);
                case CharacterValidation.Decimal: return TextEditBuffer.Validate(InputField.CharacterValidation.Decimal, t, pos, ch, m_Edit.anchor, m_Edit.focus);
                case CharacterValidation.Alphanumeric: return TextEditBuffer.Validate(InputField.CharacterValidation.Alphanumeric, t, pos, ch, m_Edit.anchor, m_Edit.focus);
                case CharacterValidation.Name: return TextEditBuffer.Validate(InputField.CharacterValidation.Name, t, pos, ch, m_Edit.anchor, m_Edit.focus);
                case CharacterValidation.EmailAddress: return TextEditBuffer.Validate(InputField.CharacterValidation.EmailAddress, t, pos, ch, m_Edit.anchor, m_Edit.focus);
            }
            return ch;
        }

        bool MayDrag(PointerEventData eventData) => IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left && m_TextComponent != null;

        /// <summary>
        /// These are empty here. In TMP, dragging selects text and scrolling moves the text
        /// viewport.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData eventData) { }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            bool hadFocusBefore = m_AllowInput;
            base.OnPointerDown(eventData);
            // Without glyph positions the caret goes to the end of the text on a click into a focused field.
            if (hadFocusBefore) m_Edit.anchor = m_Edit.focus = text.Length;
            UpdateLabel();
            eventData.Use();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            if (!isFocused) return;
            string t = m_Text;
            // The line limit is not passed in, so lineLimit has no effect on editing here, unlike
            // in TMP.
            int r = m_Edit.ProcessKeys(ref t, m_LineType == LineType.MultiLineNewline, m_ReadOnly, ValidateChar, characterLimit);
            if (t != m_Text) { m_Text = t; SendOnValueChanged(); UpdateLabel(); }
            if (r == -1) m_WasCanceled = true;
            if (r == 1) SendOnSubmit();
            if (r != 0) DeactivateInputField();
            eventData.Use();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!isFocused) ActivateInputField();
        }

        protected void SendOnValueChanged() => onValueChanged?.Invoke(text);
        protected void SendOnEndEdit() => onEndEdit?.Invoke(m_Text);
        protected void SendOnSubmit() => onSubmit?.Invoke(m_Text);
        protected void SendOnFocus() => onSelect?.Invoke(m_Text);
        protected void SendOnFocusLost() => onDeselect?.Invoke(m_Text);

        /// <summary>As TMP: the text component shows the text (masked for passwords) plus a zero-width space used for caret tracking.</summary>
        protected void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                string processed = m_InputType == InputType.Password ? new string(asteriskChar, text.Length) : text;
                m_TextComponent.text = processed + "\u200B";
            }
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(text);
        }
        public void ForceLabelUpdate() => UpdateLabel();

        public void ActivateInputField()
        {
            // TMP also opens the touch-screen keyboard on platforms that support it; nothing of
            // that happens here, and shouldHideMobileInput and shouldHideSoftKeyboard are only
            // stored.
            if (m_TextComponent == null || !IsActive() || !IsInteractable() || m_AllowInput) return;
            // TMP selects the field first; its OnSelect comes back here and focuses it.
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
                EventSystem.current.SetSelectedGameObject(gameObject);
            if (m_AllowInput) return;
            m_AllowInput = true;
            m_OriginalText = text;
            m_WasCanceled = false;
            if (m_OnFocusSelectAll) { m_Edit.anchor = 0; m_Edit.focus = text.Length; }
            else m_Edit.Clamp(text.Length);
            UpdateLabel();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            SendOnFocus();
            if (shouldActivateOnSelect) ActivateInputField();
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            if (m_TextComponent != null && IsInteractable())
            {
                if (m_WasCanceled && m_RestoreOriginalTextOnEscape) text = m_OriginalText;
                if (m_ResetOnDeActivation) m_Edit.anchor = m_Edit.focus = 0;
                SendOnEndEdit();
                m_OnEndTextSelection?.Invoke(m_Text, m_Edit.SelMin, m_Edit.SelMax);
            }
            if (clearSelection && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject && !EventSystem.current.alreadySelecting)
                EventSystem.current.SetSelectedGameObject(null);
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            SendOnFocusLost();
        }

        /// <summary>
        /// These are empty here. In TMP, Rebuild generates the caret and selection-highlight
        /// geometry, so no caret or highlight is ever drawn here.
        /// </summary>
        public virtual void Rebuild(CanvasUpdate update) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }

        void EnforceContentType()
        {
            switch (m_ContentType)
            {
                case ContentType.Standard: m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.None; break;
                case ContentType.Autocorrected: m_InputType = InputType.AutoCorrect; m_CharacterValidation = CharacterValidation.None; break;
                case ContentType.IntegerNumber: m_LineType = LineType.SingleLine; m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.Integer; break;
                case ContentType.DecimalNumber: m_LineType = LineType.SingleLine; m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.Decimal; break;
                case ContentType.Alphanumeric: m_LineType = LineType.SingleLine; m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.Alphanumeric; break;
                case ContentType.Name: m_LineType = LineType.SingleLine; m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.Name; break;
                case ContentType.EmailAddress: m_LineType = LineType.SingleLine; m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.EmailAddress; break;
                case ContentType.Password: m_LineType = LineType.SingleLine; m_InputType = InputType.Password; m_CharacterValidation = CharacterValidation.None; break;
                case ContentType.Pin: m_LineType = LineType.SingleLine; m_InputType = InputType.Password; m_CharacterValidation = CharacterValidation.Digit; break;
            }
            UpdateLabel();
        }

        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            if (m_AllowInput) state = SelectionState.Selected;
            base.DoStateTransition(state, instant);
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        public virtual float preferredWidth => m_TextComponent == null ? 0 : m_TextComponent.preferredWidth + (-m_TextComponent.rectTransform.sizeDelta.x) + (m_TextViewport != null ? -m_TextViewport.sizeDelta.x : 0);
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight => m_TextComponent == null ? 0 : m_TextComponent.preferredHeight + (-m_TextComponent.rectTransform.sizeDelta.y) + (m_TextViewport != null ? -m_TextViewport.sizeDelta.y : 0);
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 1;
    }

    /// <summary>The project's customised input field (from its modified TMP package): a TMP_InputField.</summary>
    public class TMP_InputFieldCustom : TMP_InputField { }

    public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;
            [SerializeField] Color m_Color = Color.white;
            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
            public Color color { get => m_Color; set => m_Color = value; }
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public OptionData(string text, Sprite image, Color color) { this.text = text; this.image = image; this.color = color; }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] List<OptionData> m_Options = new List<OptionData>();
            public List<OptionData> options { get => m_Options; set => m_Options = value; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] RectTransform m_Template;
        [SerializeField] TMP_Text m_CaptionText;
        [SerializeField] Image m_CaptionImage;
        [SerializeField] Graphic m_Placeholder;
        [SerializeField] TMP_Text m_ItemText;
        [SerializeField] Image m_ItemImage;
        [SerializeField] int m_Value;
        [SerializeField] bool m_MultiSelect;
        [SerializeField] OptionDataList m_Options = new OptionDataList();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        [SerializeField] float m_AlphaFadeSpeed = 0.15f;
        GameObject m_Dropdown;
        static readonly OptionData s_NoOptionData = new OptionData();

        public RectTransform template { get => m_Template; set { m_Template = value; RefreshShownValue(); } }
        public TMP_Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public Image captionImage { get => m_CaptionImage; set { m_CaptionImage = value; RefreshShownValue(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; RefreshShownValue(); } }
        public TMP_Text itemText { get => m_ItemText; set { m_ItemText = value; RefreshShownValue(); } }
        public Image itemImage { get => m_ItemImage; set { m_ItemImage = value; RefreshShownValue(); } }
        public List<OptionData> options { get => m_Options.options; set { m_Options.options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float alphaFadeSpeed { get => m_AlphaFadeSpeed; set => m_AlphaFadeSpeed = value; }
        public int value { get => m_Value; set => SetValue(value); }
        public bool IsExpanded => m_Dropdown != null;
        public bool MultiSelect { get => m_MultiSelect; set => m_MultiSelect = value; }

        protected TMP_Dropdown() { }

        public void SetValueWithoutNotify(int input) => SetValue(input, false);

        void SetValue(int value, bool sendCallback = true)
        {
            if (value == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(value, m_Placeholder ? -1 : 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_CaptionImage) m_CaptionImage.enabled = m_CaptionImage.sprite != null && m_CaptionImage.color.a > 0;
            if (m_Template) m_Template.gameObject.SetActive(false);
        }

        protected override void Start() { base.Start(); RefreshShownValue(); }
        protected override void OnDisable() { if (m_Dropdown != null) { Destroy(m_Dropdown); m_Dropdown = null; } base.OnDisable(); }

        public void RefreshShownValue()
        {
            var data = s_NoOptionData;
            if (options.Count > 0 && m_Value >= 0) data = options[Mathf.Clamp(m_Value, 0, options.Count - 1)];
            if (m_CaptionText) m_CaptionText.text = data != null && data.text != null ? data.text : "";
            if (m_CaptionImage) { m_CaptionImage.sprite = data?.image; m_CaptionImage.enabled = m_CaptionImage.sprite != null; }
            if (m_Placeholder) m_Placeholder.enabled = options.Count == 0 || m_Value == -1;
        }

        public void AddOptions(List<OptionData> options) { this.options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { foreach (var o in options) this.options.Add(new OptionData(o)); RefreshShownValue(); }
        public void AddOptions(List<Sprite> options) { foreach (var o in options) this.options.Add(new OptionData(o)); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = m_Placeholder ? -1 : 0; RefreshShownValue(); }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
        public virtual void OnCancel(BaseEventData eventData) => Hide();

        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null) return;
            m_Dropdown = DropdownList.Show(m_Template, m_ItemText ? m_ItemText.transform : null, m_ItemImage ? m_ItemImage.transform : null,
                options.Count, m_Value,
                (i, label, image) =>
                {
                    var t = label ? label.GetComponent<TMP_Text>() : null;
                    if (t) t.text = options[i].text;
                    var img = image ? image.GetComponent<Image>() : null;
                    if (img) { img.sprite = options[i].image; img.enabled = img.sprite != null; }
                },
                i => { value = i; Hide(); });
        }

        public void Hide()
        {
            // The list is destroyed at once. TMP fades it out over alphaFadeSpeed and destroys it
            // afterwards; alphaFadeSpeed is stored but never used here.
            if (m_Dropdown != null) { var d = m_Dropdown; m_Dropdown = null; Destroy(d); }
            Select();
        }
    }
}

// Stands in for Unity's UnityEngine.TextCore (FaceInfo, GlyphRenderMode) as used by TextMeshPro, plus the small
// TrueType/OpenType reader behind it: a font file's family/style names, line metrics and character map (cmap), so a
// TMP font asset knows which characters its source font really has. No glyph rasterising.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.TextCore
{
    /// <summary>
    /// Unity's FaceInfo keeps each of these values in a private serialized field behind its
    /// property. Here they are auto-properties, which Unity's serializer does not save, so a
    /// FaceInfo set through this stub keeps none of its values in a serialized asset.
    /// </summary>
    [Serializable]
    public struct FaceInfo
    {
        public int faceIndex { get; set; }
        public string familyName { get; set; }
        public string styleName { get; set; }
        public int pointSize { get; set; }
        public float scale { get; set; }
        public int unitsPerEM { get; set; }
        public float lineHeight { get; set; }
        public float ascentLine { get; set; }
        public float capLine { get; set; }
        public float meanLine { get; set; }
        public float baseline { get; set; }
        public float descentLine { get; set; }
        public float superscriptOffset { get; set; }
        public float superscriptSize { get; set; }
        public float subscriptOffset { get; set; }
        public float subscriptSize { get; set; }
        public float underlineOffset { get; set; }
        public float underlineThickness { get; set; }
        public float strikethroughOffset { get; set; }
        public float strikethroughThickness { get; set; }
        public float tabWidth { get; set; }
    }
}

namespace UnityEngine.TextCore.LowLevel
{
    public enum GlyphRenderMode
    {
        SMOOTH_HINTED = 4121, SMOOTH = 4117, COLOR_HINTED = 69656, COLOR = 69652, RASTER_HINTED = 4169, RASTER = 4165,
        SDF = 4134, SDF8 = 8230, SDF16 = 16422, SDF32 = 32806, SDFAA_HINTED = 4105, SDFAA = 4101
    }

    /// <summary>
    /// This stub defines only six error codes. Unity's FontEngineError has more, such as
    /// Invalid_Glyph_Index and Invalid_Character_Code, so casting one of those numbers here gives a
    /// value with no name.
    /// </summary>
    public enum FontEngineError { Success = 0, Invalid_File_Path = 1, Invalid_File_Format = 2, Invalid_File_Structure = 3, Invalid_File = 4, Invalid_Table = 8 }

    /// <summary>What the stand-in reads from a .ttf/.otf/.ttc file (first face of a collection).</summary>
    internal sealed class FontFileInfo
    {
        public string familyName = "", styleName = "";
        public int unitsPerEm = 1000, ascender, descender, lineGap, capHeight, xHeight;
        public int underlinePosition, underlineThickness;
        readonly List<KeyValuePair<uint, uint>> m_Ranges = new List<KeyValuePair<uint, uint>>(); // [start, end] of mapped code points
        readonly HashSet<uint> m_Codes = new HashSet<uint>();

        static readonly Dictionary<string, FontFileInfo> s_Cache = new Dictionary<string, FontFileInfo>(StringComparer.Ordinal);

        /// <summary>The parsed file, or null when it cannot be read as a font.</summary>
        public static FontFileInfo Load(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(path, out var cached)) return cached;
                FontFileInfo info = null;
                try { info = Parse(File.ReadAllBytes(path)); } catch (Exception) { info = null; }
                s_Cache[path] = info;
                return info;
            }
        }

        public bool HasCharacter(uint code)
        {
            if (m_Codes.Contains(code)) return true;
            foreach (var r in m_Ranges) if (code >= r.Key && code <= r.Value) return true;
            return false;
        }

        static uint U32(byte[] b, int o) => (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]);
        static int U16(byte[] b, int o) => b[o] << 8 | b[o + 1];
        static int S16(byte[] b, int o) => (short)(b[o] << 8 | b[o + 1]);

        static FontFileInfo Parse(byte[] b)
        {
            int fontOffset = 0;
            if (b.Length < 12) return null;
            if (Encoding.ASCII.GetString(b, 0, 4) == "ttcf") fontOffset = (int)U32(b, 12);
            uint version = U32(b, fontOffset);
            if (version != 0x00010000 && version != 0x4F54544F /* OTTO */ && version != 0x74727565 /* true */) return null;
            int numTables = U16(b, fontOffset + 4);
            var tables = new Dictionary<string, int>();
            for (int i = 0; i < numTables; i++)
            {
                int rec = fontOffset + 12 + i * 16;
                tables[Encoding.ASCII.GetString(b, rec, 4)] = (int)U32(b, rec + 8);
            }
            if (!tables.TryGetValue("cmap", out int cmap)) return null;
            var info = new FontFileInfo();
            if (tables.TryGetValue("head", out int head)) info.unitsPerEm = U16(b, head + 18);
            if (tables.TryGetValue("hhea", out int hhea)) { info.ascender = S16(b, hhea + 4); info.descender = S16(b, hhea + 6); info.lineGap = S16(b, hhea + 8); }
            if (tables.TryGetValue("OS/2", out int os2) && U16(b, os2) >= 2) { info.xHeight = S16(b, os2 + 86); info.capHeight = S16(b, os2 + 88); }
            if (tables.TryGetValue("post", out int post)) { info.underlinePosition = S16(b, post + 8); info.underlineThickness = S16(b, post + 10); }
            if (tables.TryGetValue("name", out int name)) info.ReadNames(b, name);
            info.ReadCmap(b, cmap);
            return info;
        }

        void ReadNames(byte[] b, int table)
        {
            int count = U16(b, table + 2), strings = table + U16(b, table + 4);
            string family = null, style = null; int familyRank = -1, styleRank = -1;
            for (int i = 0; i < count; i++)
            {
                int r = table + 6 + i * 12;
                int platform = U16(b, r), lang = U16(b, r + 4), id = U16(b, r + 6), len = U16(b, r + 8), off = U16(b, r + 10);
                if (id != 1 && id != 2) continue;
                string s; int rank;
                if (platform == 3 || platform == 0) { s = Encoding.BigEndianUnicode.GetString(b, strings + off, len); rank = lang == 0x409 ? 3 : 2; }
                else if (platform == 1) { s = Encoding.ASCII.GetString(b, strings + off, len); rank = 1; }
                else continue;
                if (id == 1 && rank > familyRank) { family = s; familyRank = rank; }
                if (id == 2 && rank > styleRank) { style = s; styleRank = rank; }
            }
            familyName = family ?? ""; styleName = style ?? "";
        }

        void ReadCmap(byte[] b, int table)
        {
            int num = U16(b, table + 2);
            int best = -1, bestRank = -1;
            for (int i = 0; i < num; i++)
            {
                int r = table + 4 + i * 8;
                int platform = U16(b, r), encoding = U16(b, r + 2);
                int sub = table + (int)U32(b, r + 4);
                int format = U16(b, sub);
                int rank = format == 12 && (platform == 3 || platform == 0) ? 3 : format == 4 && (platform == 3 || platform == 0) ? 2 : format == 4 || format == 12 ? 1 : 0;
                if (rank > bestRank) { bestRank = rank; best = sub; }
            }
            if (best < 0 || bestRank == 0) return;
            int fmt = U16(b, best);
            if (fmt == 12)
            {
                uint groups = U32(b, best + 12);
                for (uint g = 0; g < groups; g++)
                {
                    int o = best + 16 + (int)g * 12;
                    uint start = U32(b, o), end = U32(b, o + 4), glyph = U32(b, o + 8);
                    if (glyph == 0) start++;
                    if (end >= start) m_Ranges.Add(new KeyValuePair<uint, uint>(start, end));
                }
                return;
            }
            int segX2 = U16(b, best + 6);
            int ends = best + 14, starts = ends + segX2 + 2, deltas = starts + segX2, rangeOffsets = deltas + segX2;
            for (int s = 0; s < segX2 / 2; s++)
            {
                int end = U16(b, ends + s * 2), start = U16(b, starts + s * 2), delta = S16(b, deltas + s * 2);
                int ro = U16(b, rangeOffsets + s * 2);
                if (start == 0xFFFF) continue;
                if (ro == 0)
                {
                    for (int c = start; c <= end; c++) if (((c + delta) & 0xFFFF) != 0) m_Codes.Add((uint)c);
                    continue;
                }
                for (int c = start; c <= end; c++)
                {
                    int at = rangeOffsets + s * 2 + ro + (c - start) * 2;
                    if (at + 1 >= b.Length) break;
                    int glyph = U16(b, at);
                    if (glyph != 0 && ((glyph + delta) & 0xFFFF) != 0) m_Codes.Add((uint)c);
                }
            }
        }
    }
}

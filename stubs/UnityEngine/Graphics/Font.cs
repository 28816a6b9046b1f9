// Stand-in for Unity's engine (no rendering: textures, meshes and materials hold data only; cameras do their projection math).
// Font: a named (optionally file-backed) dynamic font; the OS fonts are those fontconfig / System.Drawing report on this machine.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance { get; set; }
        public int glyphWidth { get; set; }
        public int glyphHeight { get; set; }
        public int bearing { get; set; }
        public int minX { get; set; }
        public int maxX { get; set; }
        public int minY { get; set; }
        public int maxY { get; set; }
    }

    public sealed class Font : Object
    {
        /// <summary>
        /// Never raised here; Unity raises it when a font's glyph texture is rebuilt.
        /// </summary>
        public static event Action<Font> textureRebuilt;
        string[] m_FontNames = new string[0];

        public Font() { name = ""; }
        // Unity's Font(name); given a font file's path it loads that file (TextMeshPro builds font assets from such fonts).
        public Font(string name)
        {
            this.name = name ?? "";
            if (!string.IsNullOrEmpty(name) && File.Exists(name))
            {
                filePath = Path.GetFullPath(name);
                this.name = Path.GetFileNameWithoutExtension(name);
                string family = FamilyOf(filePath);
                m_FontNames = family != null ? new[] { family } : new[] { this.name };
            }
            else m_FontNames = new[] { this.name };
        }
        internal string filePath { get; private set; }
        public string[] fontNames { get => (string[])m_FontNames.Clone(); set => m_FontNames = value ?? new string[0]; }
        /// <summary>
        /// Always true here; Unity reports false for fonts that are not dynamic.
        /// </summary>
        public bool dynamic => true;
        public int fontSize { get; internal set; }
        public Material material { get; set; }
        public CharacterInfo[] characterInfo { get; set; } = new CharacterInfo[0];
        public void RequestCharactersInTexture(string characters) => RequestCharactersInTexture(characters, 0, FontStyle.Normal);
        public void RequestCharactersInTexture(string characters, int size) => RequestCharactersInTexture(characters, size, FontStyle.Normal);
        /// <summary>
        /// Empty here, so no glyphs are added and GetCharacterInfo still fails.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
        public bool GetCharacterInfo(char ch, out CharacterInfo info) => GetCharacterInfo(ch, out info, 0, FontStyle.Normal);
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) => GetCharacterInfo(ch, out info, size, FontStyle.Normal);
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            info = default;
            return false; // no glyphs are rasterised in the stand-in
        }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => CreateDynamicFontFromOSFont(new[] { fontname }, size);
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size)
        {
            var f = new Font(fontnames != null && fontnames.Length > 0 ? fontnames[0] : "") { fontSize = size };
            f.m_FontNames = fontnames ?? new string[0];
            return f;
        }

        static string[] s_Names, s_Paths;
        // Family names of the fonts installed on this machine.
        public static string[] GetOSInstalledFontNames()
        {
            if (s_Names != null) return (string[])s_Names.Clone();
            var names = new SortedSet<string>(StringComparer.Ordinal);
            foreach (var line in FcList("%{family}\n"))
                foreach (var fam in line.Split(',')) if (fam.Trim().Length > 0) names.Add(fam.Trim());
            if (names.Count == 0)
                try { using (var c = new System.Drawing.Text.InstalledFontCollection()) foreach (var f in c.Families) names.Add(f.Name); } catch (Exception) { }
            s_Names = names.ToArray();
            return (string[])s_Names.Clone();
        }
        // Paths of the font files installed on this machine.
        public static string[] GetPathsToOSFonts()
        {
            if (s_Paths != null) return (string[])s_Paths.Clone();
            var paths = new SortedSet<string>(StringComparer.Ordinal);
            foreach (var line in FcList("%{file}\n")) if (line.Trim().Length > 0 && File.Exists(line.Trim())) paths.Add(line.Trim());
            if (paths.Count == 0)
            {
                string home = Environment.GetEnvironmentVariable("HOME") ?? "";
                foreach (var dir in new[] { "/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(home, ".fonts"), Path.Combine(home, ".local/share/fonts"),
                                            Environment.GetFolderPath(Environment.SpecialFolder.Fonts) })
                {
                    if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) continue;
                    try
                    {
                        foreach (var f in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories))
                        {
                            string ext = Path.GetExtension(f).ToLowerInvariant();
                            if (ext == ".ttf" || ext == ".otf" || ext == ".ttc" || ext == ".otc") paths.Add(f);
                        }
                    }
                    catch (Exception) { }
                }
            }
            s_Paths = paths.ToArray();
            return (string[])s_Paths.Clone();
        }

        static IEnumerable<string> FcList(string format)
        {
            try
            {
                var psi = new ProcessStartInfo("fc-list", "--format \"" + format.Replace("\n", "\\n") + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true };
                using (var p = Process.Start(psi))
                {
                    string output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit(10000);
                    return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch (Exception) { return new string[0]; }
        }
        static string FamilyOf(string path)
        {
            foreach (var line in FcQuery(path)) return line;
            try
            {
                using (var pfc = new System.Drawing.Text.PrivateFontCollection())
                {
                    pfc.AddFontFile(path);
                    if (pfc.Families.Length > 0) return pfc.Families[0].Name;
                }
            }
            catch (Exception) { }
            return null;
        }
        static IEnumerable<string> FcQuery(string path)
        {
            try
            {
                var psi = new ProcessStartInfo("fc-query", "--format \"%{family[0]}\\n\" \"" + path + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true };
                using (var p = Process.Start(psi))
                {
                    string output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit(10000);
                    return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Take(1).ToArray();
                }
            }
            catch (Exception) { return new string[0]; }
        }
    }
}

// Stand-in for FontFilePreviewImageGenerator.exe, the helper program that Vision starts from Managed/ to read font files.
//   updatedb pen=COLOR FILE| FILE| ...        fonts given one by one ("PATH|"), or
//   updatedb pen=COLOR LISTFILE<              a JSON file holding the list of font paths
//       → ./udres.json {quit, fails[], items[{originPath, FontName, FontNameOriginal, FontNameSystem, FontFamilyName, fontHash,
//         fontThumb}]}, fontThumb being a PNG of the family name drawn in that font (the caller reads and deletes it).
//   updatedb foldermod langs=true thumb=false FOLDER| ...   the fonts in those folders
//       → FontFamilyMediaInfo.json beside this program: [{Source, FamilyName, FamilyNames{lang: name}}].
// The Windows fonts folder (C:\Windows\Fonts) stands for this system's fonts. dialog= and console= are accepted; no window is shown.
// Previews are drawn by System.Drawing with the font as installed: the folders of the given files are added to fontconfig's
// configuration for this process (libgdiplus gives fonts loaded into a PrivateFontCollection no usable metrics).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;

static class Program
{
    static readonly string[] FontExtensions = { ".ttf", ".ttc", ".otf" };

    static int Main(string[] args)
    {
        var flags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var paths = new List<string>();
        string pending = null;
        foreach (var a in args)
        {
            string tok = pending == null ? a : pending + " " + a;
            if (tok.EndsWith("|")) { paths.Add(tok.TrimEnd('|').Trim()); pending = null; }
            else if (tok.EndsWith("<")) { paths.AddRange(ReadList(tok.TrimEnd('<').Trim())); pending = null; }
            else if (pending == null && tok.IndexOf('/') < 0 && tok.IndexOf('\\') < 0)
            {
                int eq = tok.IndexOf('=');
                flags[eq < 0 ? tok : tok.Substring(0, eq)] = eq < 0 ? "true" : tok.Substring(eq + 1);
            }
            else pending = tok;
        }
        if (pending != null) paths.Add(pending);
        if (!flags.ContainsKey("updatedb")) { Console.Error.WriteLine("usage: updatedb [foldermod] [pen=black] [langs=true] [thumb=false] PATH| ... | LISTFILE<"); return 2; }

        var files = flags.ContainsKey("foldermod") ? paths.SelectMany(FontsInFolder).Distinct().ToList() : paths;
        InstallFontFolders(files);
        var json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        if (Flag(flags, "thumb", true))
        {
            Color pen = Color.FromName(flags.TryGetValue("pen", out var p) ? p : "black");
            if (!pen.IsKnownColor) pen = Color.Black;
            var items = new List<Dictionary<string, object>>();
            var fails = new List<string>();
            foreach (var file in files)
            {
                var item = Describe(file, pen);
                if (item != null) items.Add(item); else fails.Add(file);
            }
            File.WriteAllText("udres.json", json.Serialize(new Dictionary<string, object> { { "quit", 0 }, { "fails", fails }, { "items", items } }), new UTF8Encoding(false));
        }
        if (Flag(flags, "langs", false))
        {
            var infos = new List<Dictionary<string, object>>();
            foreach (var file in files)
            {
                var names = FontNames.Read(file);
                if (names == null) continue;
                infos.Add(new Dictionary<string, object> { { "Source", file }, { "FamilyName", names.Family }, { "FamilyNames", names.Families } });
            }
            string outDir = AppDomain.CurrentDomain.BaseDirectory;
            File.WriteAllText(Path.Combine(outDir, "FontFamilyMediaInfo.json"), json.Serialize(infos), new UTF8Encoding(false));
        }
        return 0;
    }

    static bool Flag(Dictionary<string, string> flags, string key, bool @default)
        => flags.TryGetValue(key, out var v) ? string.Equals(v, "true", StringComparison.OrdinalIgnoreCase) : @default;

    static IEnumerable<string> ReadList(string listFile)
        => new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Deserialize<List<string>>(File.ReadAllText(listFile, Encoding.UTF8)) ?? new List<string>();

    static IEnumerable<string> FontsInFolder(string folder)
    {
        IEnumerable<string> dirs = new[] { folder };
        SearchOption depth = SearchOption.TopDirectoryOnly;
        if (!Directory.Exists(folder) && Path.DirectorySeparatorChar == '/' &&
            folder.TrimEnd('\\', '/').EndsWith(@"\Windows\Fonts", StringComparison.OrdinalIgnoreCase))
        {
            string home = Environment.GetEnvironmentVariable("HOME") ?? "";
            dirs = new[] { "/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(home, ".fonts"), Path.Combine(home, ".local/share/fonts") };
            depth = SearchOption.AllDirectories;
        }
        foreach (var dir in dirs.Where(Directory.Exists))
            foreach (var f in Directory.GetFiles(dir, "*", depth).OrderBy(f => f, StringComparer.Ordinal))
                if (FontExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())) yield return Path.GetFullPath(f);
    }

    // fontconfig (through which libgdiplus finds fonts) reads FONTCONFIG_FILE when System.Drawing first draws text.
    static void InstallFontFolders(IEnumerable<string> files)
    {
        if (Path.DirectorySeparatorChar != '/') return;
        var dirs = files.Select(f => Path.GetDirectoryName(Path.GetFullPath(f))).Distinct()
                        .Select(d => "<dir>" + System.Security.SecurityElement.Escape(d) + "</dir>");
        string system = Environment.GetEnvironmentVariable("FONTCONFIG_FILE") ?? "/etc/fonts/fonts.conf";
        string conf = Path.Combine(Path.GetTempPath(), "fontpreview_" + Guid.NewGuid().ToString("N") + ".conf");
        File.WriteAllText(conf, "<?xml version=\"1.0\"?>\n<!DOCTYPE fontconfig SYSTEM \"fonts.dtd\">\n<fontconfig><include ignore_missing=\"yes\">" +
            System.Security.SecurityElement.Escape(system) + "</include>" + string.Concat(dirs) + "</fontconfig>\n");
        Environment.SetEnvironmentVariable("FONTCONFIG_FILE", conf);
        AppDomain.CurrentDomain.ProcessExit += (s, e) => File.Delete(conf);
    }

    // One font file → its row for the font database, with its preview image written to a temporary PNG.
    static Dictionary<string, object> Describe(string file, Color pen)
    {
        try
        {
            var names = FontNames.Read(file);
            if (names == null) return null;
            string thumb = Path.Combine(Path.GetTempPath(), "fontthumb_" + Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(thumb, Render(names, pen));
            return new Dictionary<string, object>
            {
                { "originPath", file },
                { "FontName", Path.GetFileNameWithoutExtension(file) },
                { "FontNameOriginal", names.FullName ?? names.Family },
                { "FontNameSystem", names.Family },
                { "FontFamilyName", names.Family },
                { "fontHash", MD5Of(file) },
                { "fontThumb", thumb },
            };
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(file + ": " + e.Message);
            return null;
        }
    }

    // The family name drawn in the font itself, on a transparent ground.
    static byte[] Render(FontNames names, Color pen)
    {
        using (var family = new FontFamily(names.Family))
        using (var font = new Font(family, 15, names.Style))
        {
            SizeF size;
            using (var one = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(one))
                size = g.MeasureString(names.Family, font, 512) + new SizeF(10, 10);
            using (var bmp = new Bitmap(Math.Max(1, (int)size.Width), Math.Max(1, (int)size.Height)))
            {
                using (var g = Graphics.FromImage(bmp))
                using (var brush = new SolidBrush(pen))
                {
                    g.Clear(Color.Transparent);
                    g.TextRenderingHint = TextRenderingHint.AntiAlias;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.DrawString(names.Family, font, brush, 5, 5);
                }
                using (var ms = new MemoryStream())
                {
                    bmp.Save(ms, ImageFormat.Png);
                    return ms.ToArray();
                }
            }
        }
    }

    static string MD5Of(string file)
    {
        using (var md5 = MD5.Create())
        using (var s = File.OpenRead(file))
            return string.Concat(md5.ComputeHash(s).Select(b => b.ToString("X2")));
    }
}

/// <summary>The naming table ('name') of a TrueType/OpenType font file's first face.</summary>
class FontNames
{
    /// <summary>Family name by language ("en-us", "zh-cn", ...): the typographic family where the font has one.</summary>
    public Dictionary<string, string> Families = new Dictionary<string, string>();
    public string FullName;
    public FontStyle Style;
    /// <summary>The family name as the system knows it (in English where the font has that).</summary>
    public string Family => Families.TryGetValue("en-us", out var en) ? en : Families.Values.First();

    public static FontNames Read(string path)
    {
        try
        {
            byte[] b = File.ReadAllBytes(path);
            int font = Encoding.ASCII.GetString(b, 0, 4) == "ttcf" ? (int)U32(b, 12) : 0;
            uint version = U32(b, font);
            if (version != 0x00010000 && version != 0x4F54544F && version != 0x74727565) return null;
            int numTables = U16(b, font + 4), name = -1;
            for (int i = 0; i < numTables; i++)
            {
                int rec = font + 12 + 16 * i;
                if (Encoding.ASCII.GetString(b, rec, 4) == "name") name = (int)U32(b, rec + 8);
            }
            if (name < 0) return null;
            int count = U16(b, name + 2), strings = name + U16(b, name + 4);
            var typographic = new Dictionary<string, string>();
            var result = new FontNames();
            string fullAny = null, subfamily = "", typoSubfamily = null;
            for (int i = 0; i < count; i++)
            {
                int r = name + 6 + 12 * i;
                int platform = U16(b, r), encoding = U16(b, r + 2), lang = U16(b, r + 4), id = U16(b, r + 6), len = U16(b, r + 8), off = U16(b, r + 10);
                if (id != 1 && id != 2 && id != 4 && id != 16 && id != 17) continue;
                string key, text;
                if (platform == 3 || platform == 0) { text = Encoding.BigEndianUnicode.GetString(b, strings + off, len); key = platform == 3 ? Lang(lang) : "en-us"; }
                else if (platform == 1 && encoding == 0 && lang == 0) { text = Encoding.ASCII.GetString(b, strings + off, len); key = "en-us"; }
                else continue;
                if (id == 4) { if (key == "en-us" || fullAny == null) fullAny = text; continue; }
                if (id == 2 || id == 17) { if (key == "en-us") { if (id == 2) subfamily = text; else typoSubfamily = text; } continue; }
                var dict = id == 16 ? typographic : result.Families;
                if (platform == 3 || !dict.ContainsKey(key)) dict[key] = text;
            }
            foreach (var kv in typographic) result.Families[kv.Key] = kv.Value;
            result.FullName = fullAny;
            subfamily = typoSubfamily ?? subfamily;
            if (subfamily.IndexOf("Bold", StringComparison.OrdinalIgnoreCase) >= 0) result.Style |= FontStyle.Bold;
            if (subfamily.IndexOf("Italic", StringComparison.OrdinalIgnoreCase) >= 0 || subfamily.IndexOf("Oblique", StringComparison.OrdinalIgnoreCase) >= 0) result.Style |= FontStyle.Italic;
            return result.Families.Count > 0 ? result : null;
        }
        catch (Exception) { return null; }
    }

    static string Lang(int lcid)
    {
        try { return CultureInfo.GetCultureInfo(lcid).Name.ToLowerInvariant(); }
        catch (Exception) { return lcid.ToString("x4"); }
    }
    static uint U32(byte[] b, int o) => (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]);
    static int U16(byte[] b, int o) => b[o] << 8 | b[o + 1];
}

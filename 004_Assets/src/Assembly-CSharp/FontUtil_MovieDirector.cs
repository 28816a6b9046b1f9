/*
 * Keeps a SQLite table of font records in step with the font files on disk and exposes them as
 * IFontDetailsProvider objects. UpdateFontDetailDatabase scans the local Managed/Fonts folder and
 * the OS font paths. It compares them with the stored rows by path and MD5, deletes rows for
 * vanished or changed files, and hands new or changed paths to FontFilePreviewImageGenerator.exe,
 * whose JSON result FlushFontThumbdataFrom inserts. FetchDataFromDatabase then loads every row
 * into the shared collectedFonts list that ListFont returns. Each row is wrapped in a
 * localFileDetail, which builds fonts, TextMesh Pro assets and preview textures on demand.
 */
using LitJson;
using Evravel;
using SQLite4Unity3d;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class FontUtil_MovieDirector
{
    /// <summary>
    /// Filled only by FetchDataFromDatabase; ListFont hands out this same list instance, so anyone
    /// holding it sees it cleared and refilled on the next fetch.
    /// </summary>
    static List<IFontDetailsProvider> collectedFonts = new List<IFontDetailsProvider>();

    /// <summary>
    /// Absolute paths of the .ttf files in Managed/Fonts, rebuilt by UpdateFontFilesLocal on each
    /// database update.
    /// </summary>
    static List<string> LocalFontFiles = new List<string>();

    /// <summary>
    /// OS font paths with duplicates removed, rebuilt by UpdateFontFilesSystem on each database
    /// update.
    /// </summary>
    static List<string> SystemFontFiles = new List<string>();

    public const string SystemFontPath = @"C:\Windows\Fonts\";

    internal const string def_ttf_relativePath = @"Managed/SourceHanSansCN.ttf";

    internal const string def_ttf_thumb_relativePath = @"Managed/SourceHanSansCN.ttf.png";

    static string dbPath = "Managed/font.db";
    /// <summary>
    /// SQLite row shape whose index is auto-incremented and whose FontPath must be unique.
    /// </summary>
    public class FontCreationDetails
    {
        [Unique]
        [SQLite4Unity3d.PrimaryKey, AutoIncrement]
        public int index { get; set; }
        /// <summary>
        /// 字体路径复合键
        /// key:FontPath
        /// </summary>
        [Unique]
        public string FontPath { get; set; }
        /// <summary>
        /// 库字体族名
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// 字体文件的MD5
        /// </summary>
        public string FileMD5 { get; set; }
        /// <summary>
        /// 字体文件绝对路径的MD5
        /// </summary>
        public string PathMD5 { get; set; }
        /// <summary>
        /// 原始字体名
        /// </summary>
        public string FontName { get; set; }
        /// <summary>
        /// 预览图
        /// </summary>
        public byte[] thumbData { get; set; }
        public bool CNSsupport { get; set; }
        /// <summary>
        /// 字体描述信息 - JSON
        /// </summary>
        public string desc { get; set; }
    }

    public static List<IFontDetailsProvider> ListFont()
    {
        return collectedFonts;
    }
    internal static SQLiteConnection GetConnection()
    {
        return new SQLiteConnection(dbPath);
    }
    /// <summary>
    /// Rebuilds collectedFonts from every stored row without rescanning disk, so
    /// UpdateFontDetailDatabase has to run first for the list to reflect the current files.
    /// </summary>
    internal static void FetchDataFromDatabase()
    {
        collectedFonts.Clear();
        using (var mycon = GetConnection())
        {
            // Creating the table first keeps the select from failing on a fresh database file.
            mycon.CreateTable<SystemWindowsFontDetails>();

            var items = mycon.Query<SystemWindowsFontDetails>("select * from SystemWindowsFontDetails");
            foreach (var item in items)
            {
                var localFile = new localFileDetail(item);
                collectedFonts.Add(localFile);
            }
        }
    }

    /// <summary>
    /// Reconciles the table with disk in one pass. Example: rows exist for A and B, the scans find
    /// B and C, and A is gone from disk. A is deleted; B's file is hashed and its row is replaced
    /// only if the hash differs; C is added.
    /// </summary>
    internal static void UpdateFontDetailDatabase()
    {
        // Must run before the comparisons below, which read LocalFontFiles and SystemFontFiles.
        UpdateFontFiles();

        List<SystemWindowsFontDetails> itemsFromDB = null;
        using (var mycon = new SQLiteConnection(dbPath))
        {
            mycon.CreateTable<SystemWindowsFontDetails>();//ensure the table is exsist currently

            itemsFromDB = mycon.Query<SystemWindowsFontDetails>("select * from SystemWindowsFontDetails");
        }
        print(string.Format("fetch {0} from DB", itemsFromDB.Count));

        List<string> shouldBeAdd = new List<string>();
        List<string> shouldBeDelete = new List<string>();
        List<string> currentPath = new List<string>();
        // Stored paths that the current scan still sees; only these are rehashed, so each
        // unchanged path costs one MD5 of the whole file on every update.
        List<string> hasSameFilePathFromDB = new List<string>();
        List<string> hasMisMatchedMD5 = new List<string>();

        foreach (var item in itemsFromDB)
        {
            currentPath.Add(item.originPath);
        }

        foreach (var item in itemsFromDB)
        {
            // A row is dropped when its file no longer exists on disk; this checks the file
            // itself, not whether the scan lists contain it.
            var lineFile = System.IO.File.Exists(item.originPath);
            if (!lineFile)
            {
                shouldBeDelete.Add(item.originPath);//database do not contains target file, delete
            }

            //filter to get those db files that are unique from upper layers
            if (LocalFontFiles.Contains(item.originPath) || SystemFontFiles.Contains(item.originPath))
            {
                hasSameFilePathFromDB.Add(item.originPath);
            }
        }

        foreach (var item in LocalFontFiles)
        {
            if (!currentPath.Contains(item))
            {
                shouldBeAdd.Add(item);
            }
        }
        foreach (var item in SystemFontFiles)
        {
            if (!currentPath.Contains(item))
            {
                shouldBeAdd.Add(item);
            }
        }
        var startTime = System.DateTime.Now;
        foreach (var file in hasSameFilePathFromDB)
        {
            var MD5 = GetMD5(file);

            var finded = itemsFromDB.Find(i => string.Equals(i.originPath, file));

            // A stored hash that differs from the file's MD5 means the file at that path changed,
            // so its row is replaced.
            if (!string.Equals(finded.fontHash, MD5))
            {
                hasMisMatchedMD5.Add(file);//database may changed with same file path
            }
        }
        var totalTime = System.DateTime.Now - startTime;
        print(string.Format("{0}d-{1}n-{2}a-{3}e - {4}", shouldBeDelete.Count, hasMisMatchedMD5.Count, shouldBeAdd.Count, hasSameFilePathFromDB.Count, totalTime.TotalMilliseconds));

        if (shouldBeDelete.Count > 0)
        {
            RemoveItem(shouldBeDelete);
        }
        // Changed files are removed before being re-added because FlushFontThumbdataFrom inserts
        // without checking rows already in the table.
        if(hasMisMatchedMD5.Count > 0)
        {
            RemoveItem(hasMisMatchedMD5);
            AddNewFileJsonPath(hasMisMatchedMD5);
        }
        if(shouldBeAdd.Count > 0)
        {
            AddNewFileJsonPath(shouldBeAdd);
        }
    }


    /// <summary>
    /// Writes the paths as a JSON list to a temporary file, passes that file to
    /// FontFilePreviewImageGenerator.exe, blocks the calling thread until the process exits, and
    /// then imports its udres.json. Null or empty input returns without starting the process.
    /// </summary>
    static void AddNewFileJsonPath(List<string> fnames)
    {
        if (fnames == null)
        {
            return;
        }
        if (fnames.Count == 0)
        {
            print("no files");
            return;
        }

        var tmpfn = System.IO.Path.GetTempFileName();
        var cmpjson = VisionHelper.ToJson(fnames);
        File.WriteAllText(tmpfn, cmpjson);

        var args = new StringBuilder();
        args.Append("updatedb ");
        args.Append("pen=black ");
        args.AppendFormat("{0}< ", tmpfn);

        var outfn = @"udres.json";
        // Deleting the old result first means a run that writes nothing cannot be mistaken for
        // success through a stale file.
        if (File.Exists(outfn)) File.Delete(outfn);

        var procinfo = new ProcessStartInfo(new FileInfo("Managed/FontFilePreviewImageGenerator.exe").FullName);
        procinfo.Arguments = args.ToString();

        UnityEngine.Debug.Log(procinfo.Arguments);
        Process proc = Process.Start(procinfo);
        // Polls every 50 ms with no timeout.
        while (!proc.HasExited)
        {
            Thread.Sleep(50);
        }
        // Only a nonzero exit code together with a missing udres.json aborts; a nonzero exit that
        // still produced the file is imported.
        if (proc.ExitCode != 0 && !File.Exists(outfn))
        {
            UnityEngine.Debug.LogError("Error:" + proc.ExitCode);
            print(procinfo.Arguments);
            return;
        }

        cmpjson = System.IO.File.ReadAllText(outfn);
        FlushFontThumbdataFrom(cmpjson);
        print("finished");
    }

    /// <summary>
    /// Same flow as AddNewFileJsonPath, except the paths go straight into the argument string, each
    /// followed by a vertical bar and a space, instead of through a temporary JSON file.
    /// </summary>
    static void AddNewFile(List<string> fileNames)
    {
        if (fileNames == null)
        {
            return;
        }
        if (fileNames.Count == 0)
        {
            print("no files");
            return;
        }
        var args = new StringBuilder();
        args.Append("updatedb ");
        args.Append("pen=black ");
        foreach (var pathItem in fileNames)
        {
            args.AppendFormat("{0}| ", pathItem);
        }

        var outfn = @"udres.json";
        if (File.Exists(outfn)) File.Delete(outfn);
        var procinfo = new ProcessStartInfo(new FileInfo("Managed/FontFilePreviewImageGenerator.exe").FullName);
        procinfo.Arguments = args.ToString();

        UnityEngine.Debug.Log(procinfo.Arguments);
        Process proc = Process.Start(procinfo);
        while (!proc.HasExited)
        {
            Thread.Sleep(50);
        }
        if (proc.ExitCode != 0 && !File.Exists(outfn))
        {
            UnityEngine.Debug.LogError("Error:" + proc.ExitCode);
            print(procinfo.Arguments);
            return;
        }

        var cmpjson = System.IO.File.ReadAllText(outfn);

        FlushFontThumbdataFrom(cmpjson);
        print("finished");
    }

    /// <summary>
    /// receive command output form FontFilePreviewImageGenerator.exe
    /// </summary>
    /// <param name="json"></param>
    static void FlushFontThumbdataFrom(string json)
    {
        var response = LitJson.JsonMapper.ToObject<SystemWindowsFontCreateDetailsResult>(json);

        SystemWindowsFontDetails[] sysItems = new SystemWindowsFontDetails[response.items.Count];

        for (int i = 0; i < response.items.Count; i++)
        {
            var item = response.items[i];
            // Each thumbnail is read from the file path the generator returned, and that file is
            // deleted afterwards, so the image bytes live on only in the row.
            var toAdd = new SystemWindowsFontDetails()
            {
                originPath = item.originPath,
                FontFamilyName = item.FontFamilyName,
                fontHash = item.fontHash,
                FontName = item.FontName,
                FontNameOriginal = item.FontNameOriginal,
                FontNameSystem = item.FontNameSystem,
                fontThumb = System.IO.File.ReadAllBytes(item.fontThumb)
            };
            // An "err" hash from the generator is replaced by the MD5 computed here, which is "0"
            // if the file no longer exists.
            if (string.Equals(toAdd.fontHash, "err"))
            {
                toAdd.fontHash = GetMD5(toAdd.originPath);
            }
            sysItems[i] = toAdd;
            System.IO.File.Delete(item.fontThumb);
        }

        using (var mycon = new SQLiteConnection(dbPath))
        {
            mycon.CreateTable<SystemWindowsFontDetails>();
            mycon.BeginTransaction();

            // Tracks only the paths inserted in this batch, so duplicate entries within one
            // response are skipped; rows already in the table are not checked.
            List<string> existInDB = new List<string>();

            for (int i = 0; i < sysItems.Length; i++)
            {
                try
                {
                    if (!existInDB.Contains(sysItems[i].originPath))
                    {
                        mycon.Insert(sysItems[i]);
                        existInDB.Add(sysItems[i].originPath);
                    }
                    else
                    {
                        print("already exist " + sysItems[i].originPath);
                    }
                }
                catch
                {
                    // A failed insert is logged and skipped, and the remaining items are still
                    // inserted and committed together.
                    print("error add " + sysItems[i].originPath);
                }
            }
            mycon.Commit();
        }
    }

    /// <summary>
    /// Deletes every row whose originpath equals one of the given paths, all in one transaction. It
    /// does not create the table and relies on UpdateFontDetailDatabase having done so.
    /// </summary>
    static void RemoveItem(List<string> files)
    {
        using (var mycon = new SQLiteConnection(dbPath))
        {
            mycon.BeginTransaction();
            foreach (var item in files)
            {
                mycon.Query<SystemWindowsFontDetails>("delete from SystemWindowsFontDetails where originpath = ?", item);
            }
            mycon.Commit();
        }
    }
    /// <summary>
    /// Component that replaces the font of the first Text found on itself or its children with a
    /// Font constructed from that Text's current string.
    /// </summary>
    public class UpdateFontNameByTextName : MonoBehaviour
    {
        private void Start()
        {
            var text = this.GetComponentInChildren<Text>();
            text.font = new Font(text.text);
        }
    }

    static void UpdateFontFiles()
    {
        UpdateFontFilesLocal();
        UpdateFontFilesSystem();
    }

    /// <summary>
    /// Takes only *.ttf files directly inside Managed/Fonts; if the folder is missing, the list
    /// stays empty.
    /// </summary>
    static void UpdateFontFilesLocal()
    {
        LocalFontFiles = new List<string>();
        var localfloderName = "Managed/Fonts";
        if (Directory.Exists(localfloderName))
        {
            var localfillist = Directory.GetFiles(localfloderName, "*.ttf");
            for (int i = 0; i < localfillist.Length; i++)
            {
                // Full paths are stored so the same file always yields the same string in the path
                // comparisons of UpdateFontDetailDatabase.
                localfillist[i] = new FileInfo(localfillist[i]).FullName;
            }
            LocalFontFiles.AddRange(localfillist);
        }
    }

    static void UpdateFontFilesSystem()
    {
        SystemFontFiles = new List<string>();
        string[] osFonts = Font.GetPathsToOSFonts();
        foreach (var osFontPath in osFonts)
        {
            if (!SystemFontFiles.Contains(osFontPath))
            {
                SystemFontFiles.Add(osFontPath);
            }
        }
    }

    /// <summary>
    /// Runs the generator in folder mode over the Windows font folder, waits for it, and passes the
    /// FontFamilyMediaInfo list it writes to FontManager.SetFamilyMediaInfo. The output folder
    /// Managed/Fonts is created if absent.
    /// </summary>
    public static void UpdateFontLangsDetail()
    {
        var fontpreviewer = "Managed/FontFilePreviewImageGenerator.exe";
        var findPath = @"C:\Windows\Fonts\| ";
        var outputFolderPath = @"Managed/Fonts";

        DirectoryInfo od = new DirectoryInfo(outputFolderPath);
        if (!od.Exists) od.Create();
        // The folder's absolute path is wrapped in quotes so a space in it stays part of one
        // argument.
        outputFolderPath = "\"" + od.FullName + "|\" ";

        var args = new StringBuilder();
        args.Append("updatedb ");
        args.Append("foldermod ");
        args.Append("dialog=true ");
        args.Append("console=false ");
        args.Append("langs=true ");
        args.Append("thumb=false ");
        args.Append(findPath);
        args.Append(outputFolderPath);
        ProcessStartInfo proinfo = new ProcessStartInfo();
        var vexe = new FileInfo(fontpreviewer);
        proinfo.FileName = vexe.FullName;
        proinfo.Arguments = args.ToString();
        UnityEngine.Debug.Log(proinfo.Arguments);
        proinfo.UseShellExecute = false;
        proinfo.RedirectStandardOutput = true;
        Process proc = Process.Start(proinfo);
        // Standard output is redirected and drained here so the process cannot stall on a full
        // pipe; this call returns only once the output closes.
        proc.StandardOutput.ReadToEnd();
        while (!proc.HasExited)
        {
            Thread.Sleep(100);
        }
        UnityEngine.Debug.Log("process exit " + proc.ExitCode);

        var outfn = "Managed/FontFamilyMediaInfo.json";
        // If the tool wrote no file, ReadAllText throws; otherwise the file is deleted after
        // reading, so the next run starts without it.
        var datas = System.IO.File.ReadAllText(outfn);
        File.Delete(outfn);
        FontManager.SetFamilyMediaInfo(LitJson.JsonMapper.ToObject<List<FontFamilyMediaInfo>>(datas));
    }

    /// <summary>
    /// Returns the MD5 as 32 uppercase hexadecimal characters, two per byte.
    /// </summary>
    static string GetMD5(byte[] datas)
    {
        MD5 md5 = MD5.Create();
        byte[] hash = md5.ComputeHash(datas);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; ++i)
        {
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString();
    }

    static string GetMD5Str(string key)
    {
        return GetMD5(Encoding.UTF8.GetBytes(key));
    }
    /// <summary>
    /// This string overload treats its argument as a file path and returns "0" for a missing file
    /// instead of throwing; GetMD5Str is the one that hashes the text itself.
    /// </summary>
    static string GetMD5(string filename)
    {
        if (File.Exists(filename))
        {
            return GetMD5(File.ReadAllBytes(filename));
        }
        else
        {
            return "0";
        }
    }
    private static void print(object obj)
    {
        UnityEngine.Debug.Log(obj);
    }
    public static void ReadProgramFonts()
    {
    }
}


/// <summary>
/// Wraps one stored font record and builds the Unity font, the TextMesh Pro asset and the preview
/// texture lazily, keeping each after its first creation.
/// </summary>
class localFileDetail : IFontDetailsProvider
{
    SystemWindowsFontDetails SysfontInfo;
    Font m_font;
    TMPro.TMP_FontAsset m_asset;
    Texture m_Texture;

    /// <summary>
    /// Characters that GetFontName replaces: ampersand, double quote, angle brackets, vertical bar,
    /// slash, colon, backslash, question mark and exclamation mark.
    /// </summary>
    private const string pathDeny = @"[&""<>|/:\\\?!]";

    public Font Font
    {
        get
        {
            if (m_font == null)
            {
                // originPath is passed to the Font constructor; for records made by CreateFrom it
                // holds the font name rather than a file path.
                m_font = new Font(SysfontInfo.originPath);
            }

            return m_font;
        }
    }
    public TMPro.TMP_FontAsset FontAsset
    {
        get
        {
            if (null == m_asset)
            {
                CreateFontAssets();
            }
            return m_asset;
        }
    }
    private void CreateFontAssets()
    {
        // Dynamic SDF asset sampled at 96 points with 9 pixels of padding on a 1024 by 1024 atlas,
        // with multi-atlas support enabled.
        m_asset = TMPro.TMP_FontAsset.CreateFontAsset(Font, 96, 9, UnityEngine.TextCore.LowLevel.GlyphRenderMode.SDFAA, 1024, 1024, TMPro.AtlasPopulationMode.Dynamic, true);
    }

    public string Source
    {
        get
        {
            return SysfontInfo.originPath;
        }
    }

    public localFileDetail(SystemWindowsFontDetails item)
    {
        SysfontInfo = item;
    }

    localFileDetail()
    {
    }

    public TMPro.TMP_FontAsset GetFont()
    {
        if (m_asset == null)
        {
            CreateFontAssets();
        }
        return this.FontAsset;
    }

    public string GetFontDisplayName()
    {
        return this.SysfontInfo.FontFamilyName;
    }

    public string GetFontName()
    {
        // Example: C:\Windows\Fonts\arial.ttf becomes C--Windows-Fonts-arial.ttf.
        return Regex.Replace(SysfontInfo.originPath, pathDeny, "-");
    }

    public bool isFontCN_Support()
    {
        return false;
    }

    /// <summary>
    /// A successful decode is cached. On failure the error image is returned without caching, so
    /// each later call decodes again.
    /// </summary>
    public Texture GetPreviewImage()
    {
        if (m_Texture == null)
        {
            Texture texture;
            if (tryGetTexturePreview(out texture))
            {
                m_Texture = texture;
            }
            else
            {
                return texture;
            }
        }
        return m_Texture;
    }

    /// <summary>
    /// LoadImage resizes the 1 by 1 texture to the image's own size when the bytes decode.
    /// </summary>
    bool tryGetTexturePreview(out Texture texture)
    {
        Texture2D texture2D = new Texture2D(1, 1);
        byte[] fileData = SysfontInfo.fontThumb;
        if (texture2D.LoadImage(fileData))
        {
            texture = texture2D;
            return true;
        }
        else
        {
            texture = GetErrorImage();
            return false;
        }
    }
    Texture CreateTexturePreview()
    {
        Texture2D texture2D = new Texture2D(1, 1);
        byte[] fileData = SysfontInfo.fontThumb;
        if (texture2D.LoadImage(fileData))
        {
            return texture2D;
        }
        else
        {
            return GetErrorImage();
        }
    }

    Texture GetErrorImage()
    {
        return null;
    }

    /// <summary>
    /// Builds a record that names a font rather than a file: the path, family and every name are
    /// fontName, with a fixed placeholder hash and no thumbnail.
    /// </summary>
    internal static localFileDetail CreateFrom(string fontName, VisionFont @default, string displayFontname)
    {
        return new localFileDetail { SysfontInfo = new SystemWindowsFontDetails()
        {
            FontFamilyName = fontName,
            fontHash = "SYS_DEF_FONT_EMPTY_HASH",
            FontName = fontName,
            FontNameOriginal = fontName,
            FontNameSystem = fontName,
            fontThumb = null,
            originPath = fontName
        } };
    }

    /// <summary>
    /// Succeeds only if both the bundled SourceHanSansCN.ttf and its .png preview exist under
    /// Managed. The record then stores the font's absolute path and the preview bytes.
    /// </summary>
    internal static bool TryGetDefault(string fontName, string displayName, out localFileDetail lcfile)
    {
        lcfile = null;
        var fontInfo = new FileInfo("Managed/SourceHanSansCN.ttf");
        var fontPicInfo = new FileInfo("Managed/SourceHanSansCN.ttf.png");
        if (!fontInfo.Exists || !fontPicInfo.Exists) return false;
        lcfile = new localFileDetail(new SystemWindowsFontDetails()
        {
            FontFamilyName = displayName,
            fontHash = "0",
            FontName = fontName,
            FontNameOriginal = fontName,
            FontNameSystem = fontName,
            fontThumb = System.IO.File.ReadAllBytes(fontPicInfo.FullName),
            originPath = fontInfo.FullName,
        });
        return true;
    }
}

/*
 * Collects general-purpose VisionHelper extensions plus the asset data types they use. Config is a
 * shared static instance, read through its SYSTEM file and that file's Editor section. AssetsInfo
 * wraps either a resource path or a raw byte array and loads the bytes lazily on first Data
 * access, caching them in an AssetData. AssetInfo describes a database row for a bundle object and
 * keeps a static thumbnail cache. That cache is filled synchronously by an implicit conversion to
 * Texture2D, or asynchronously by a coroutine that queries SQLDAO on a worker thread.
 */
using LitJson;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using CalraRio.IO.Configuration;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Ionic.Zip;
using SQLite4Unity3d;
using System.Collections;
using CalraRio.Unity;
using Vision.RRRP;
using TMPro;
using Vision.Module;

/// <summary>
/// Vision高扩展的基本静态方法
/// </summary>
public static partial class VisionHelper
{
    public static ConfigFile SysConfig => Config["SYSTEM"];
    public static ConfigSection EditorConfig => SysConfig["Editor"];
    /// <summary>
    /// Truncates the reciprocal of the last frame time, e.g. a deltaTime of 0.016 s gives 62.
    /// </summary>
    public static int CurrentFPS => (int)(1 / Time.deltaTime);
    public static Config Config = new Config();

    public static string ToBase64String(this byte[] bs) => Convert.ToBase64String(bs);

    /// <summary>
    /// 得到去除缩略图与资源数据的项目副本
    /// </summary>
    /// <param name="project">项目</param>
    /// <returns>精简后的项目</returns>
    public static VisionProject_plain Plain(this VisionProject project)
    {
        // Serializing and parsing back yields an independent copy, so blanking the thumbnail and
        // skybox data below leaves the original project intact.
        VisionProject_plain plain = JsonMapper.ToObject<VisionProject_plain>(project.ToJson());
        plain.Template.ThumbnailData = string.Empty;
        plain.SkyBox.AssetsBundleData = string.Empty;
        plain.SkyBox.ThumbnailData = string.Empty;
        return plain;
    }

    public static T RawComponent<T>(this Component com) where T : Component
    {
        var c = com.GetComponent<T>();
        if (!c)
        {
            return com.gameObject.AddComponent<T>();
        }
        return c;
    }

    public static string Ellipsis(this string ori, int length)
    {
        if (ori.Length > length)
        {
            // Keeps length-3 characters and appends three dots, so the result is exactly length
            // long, e.g. "abcdefgh" with 6 gives "abc...".
            ori = ori.Remove(length - 3);
            return ori + "...";
        }
        return ori;
    }
    /// <summary>
    /// 将绝对路径转化为以相对路径
    /// </summary>
    /// <param name="ori">绝对路径</param>
    /// <returns>相对路径</returns>
    public static string toPlain(this string ori)
    {
        try
        {
            // Strips the working directory's full path from the file's full path, e.g. "C:\app"
            // and "C:\app\data\x.txt" give "\data\x.txt" with the leading separator kept. Any
            // exception returns the input unchanged.
            string newpath = new DirectoryInfo(Environment.CurrentDirectory).FullName;
            return Regex.Replace(new FileInfo(ori).FullName, Regex.Escape(newpath), string.Empty);
        }
        catch
        {
            return ori;
        }
    }

    public static Color From0xX2Color(int r, int g, int b)
    {
        float eps = -0f;
        float rf = r / 255f + eps, gf = g / 255f + eps, bf = b / 255f + eps;
        Color retC = new Color(rf, gf, bf, 1);
        return retC;
    }

    public static Color ToColor(this int cc)
    {
        // Splits a packed 0xRRGGBB integer in base 256, e.g. 16744448 (0xFF8000) gives b 0, g 128
        // and r 255.
        int baster = 256;
        int b = cc % baster;
        int g = cc / baster % baster;
        int r = cc / baster / baster;
        return From0xX2Color(r, g, b);
    }

    public static string ToJson(this object obj)
    {
        return JsonMapper.ToJson(obj);
    }

    public static bool IsNull(this object obj) => obj == null;

    public static T ToObject<T>(this string json)
    {
        return JsonMapper.ToObject<T>(json);
    }

    public static float RatioOf(this Vector2 vector, Vector2 direction)
    {
        // The projection length divided by the direction's length, e.g. vector (3,4) on direction
        // (2,0) gives 3 / 2 = 1.5.
        return vector.Indirection(direction) / direction.magnitude;
    }

    public static float Indirection(this Vector2 vector, Vector2 direction)
    {
        return Vector2.Dot(vector, direction.normalized);
    }

    public static float GetMiniSizeRatio(this Vector2 vector, Vector2 direction)
    {
        // Returns whichever per-axis ratio vector/direction has the smaller absolute value, and a
        // zero direction yields 0. For example, vector (6,4) with direction (2,4) gives ratios 3
        // and 1, so 1 is returned.
        if (direction.Equals(Vector2.zero))
        {
            return 0;
        }
        if (direction.x == 0)
            return vector.y / direction.y;
        if (direction.y == 0)
            return vector.x / direction.x;

        if (Mathf.Abs(vector.x / direction.x) < Mathf.Abs(vector.y / direction.y))
            return vector.x / direction.x;
        else
            return vector.y / direction.y;
    }

    public static float GetMiniSizeRatio(this Vector3 vector, Vector3 direction)
    {
        if (direction.Equals(Vector3.zero))
        {
            return 0;
        }
        // A zero x or y drops that axis and defers to the two-dimensional overload. Later, z joins
        // the comparison only when it is nonzero.
        if (direction.x == 0)
            return new Vector2(vector.y, vector.z).GetMiniSizeRatio(new Vector2(direction.y, direction.z));
        else if (direction.y == 0)
            return new Vector2(vector.x, vector.z).GetMiniSizeRatio(new Vector2(direction.x, direction.z));

        float ratio;
        if (Mathf.Abs(vector.x / direction.x) < Mathf.Abs(vector.y / direction.y))
            ratio = vector.x / direction.x;
        else
            ratio = vector.y / direction.y;
        if (direction.z != 0 && Mathf.Abs(vector.z / direction.z) < Mathf.Abs(ratio))
            ratio = vector.z / direction.z;
        return ratio;
    }
    /// <summary>
    /// 得到此目录下所有文件和子目录下的文件的<see cref="FileInfo"/>
    /// </summary>
    /// <param name="dirRoot">目录根</param>
    /// <returns>所有的文件</returns>
    public static List<FileInfo> GetAllFileInfo(this DirectoryInfo dirRoot)
    {
        List<FileInfo> files = new List<FileInfo>();
        // Depth-first: the files of every subdirectory come before the root's own files.
        DirectoryInfo[] tmpInfo = dirRoot.GetDirectories();
        foreach (var info in tmpInfo)
        {
            files.AddRange(info.GetAllFileInfo());
        }
        files.AddRange(dirRoot.GetFiles());
        return files;
    }
    /// <summary>
    /// 得到此目录下所有的文件目录和子目录中的的文件目录
    /// </summary>
    /// <param name="directoryRoot">目录根</param>
    /// <returns></returns>
    public static List<DirectoryInfo> GetAllDirectoryInfo(this DirectoryInfo directoryRoot)
    {
        List<DirectoryInfo> files = new List<DirectoryInfo>();
        // Each child's descendants are added before the direct children themselves, so deeper
        // directories come first.
        DirectoryInfo[] tmpInfo = directoryRoot.GetDirectories();
        foreach (var info in tmpInfo)
        {
            files.AddRange(info.GetAllDirectoryInfo());
        }
        files.AddRange(tmpInfo);
        return files;
    }
    /// <summary>
    /// 移除文件扩展名
    /// </summary>
    /// <param name="str"></param>
    /// <returns>不带扩展名的文件名</returns>
    public static string RemoveExtension(this string str)
    {
        try
        {
            // Cuts from the last dot to the end, so "archive.tar.gz" gives "archive.tar". With no
            // dot, LastIndexOf gives -1, Remove throws and the original string is returned.
            int p = str.LastIndexOf('.');
            return str.Remove(p, str.Length - p);
        }
        catch
        {
            return str;
        }
    }

    /// <summary>
    /// Uses fixed-point formatting. The value is not multiplied by 100.
    /// </summary>
    public static string ToPercentString(this float value, string format = "F") => value.ToString(format);

}

public class AssetData
{
    public bool HasLoad { get; set; }
    public byte[] data;

    public override string ToString()
    {
        return Convert.ToBase64String(data);
    }
}

/// <summary>
/// Assets不是指Unity的AssetBundle
/// </summary>
public class AssetsInfo
{
    /// <summary>
    /// Called with Uri on the first Data read. When null, File.ReadAllBytes is used.
    /// </summary>
    private Func<string, byte[]> dataLoader;
    protected AssetData assetData { get; private set; }
    public string Uri { get; protected set; }
    public ulong uid { get; protected set; }
    public bool HasLoad => assetData.HasLoad;
    /// <summary>
    /// Concatenates uid with Uri after replacing backslashes with underscores, e.g. uid 42 and
    /// "a\b.png" give "42a_b.png".
    /// </summary>
    public string GUID => uid + Uri.Replace('\\', '_');
    public byte[] Data {
        get {
            if (!HasLoad)
            {
                // HasLoad is set before the loader runs, so the loader is called at most once per
                // instance even if it throws.
                assetData.HasLoad = true;
                if (dataLoader == null)
                {
                    dataLoader = fileLoaderFallBack;
                }
                assetData.data = dataLoader(Uri);
            }
            return assetData.data;
        }
    }
    
    public List<AssetsTag> tags = new List<AssetsTag>();
    private readonly Func<string, byte[]> fileLoaderFallBack = File.ReadAllBytes;

    /// <summary>
    /// 构造资源信息
    /// </summary>
    /// <param name="uri">资源路径</param>
    /// <param name="dl">数据加载方法</param>
    public AssetsInfo(string uri, Func<string, byte[]> dl = null)
    {
        assetData = new AssetData();
        Uri = uri;
        uid = WinAPIHelper.GetUnipueFileID(uri);
        dataLoader = dl;
    }

    public AssetsInfo(byte[] data)
    {
        // The data counts as loaded from the start, so no loader is ever called and Uri stays
        // unset.
        assetData = new AssetData() { HasLoad = true, data = data };
        uid = (ulong)GetHashCode() + int.MaxValue;
    }

    public AssetData GetAssetData()
    {
        if (assetData == null)
            assetData = new AssetData() { HasLoad = false };
        // Reading Data triggers the lazy load, and a null result is returned as a null AssetData.
        if (Data == null)
            return null;
        assetData.HasLoad = true;
        return assetData;
    }

    public override string ToString()
    {
        return assetData.ToString();
    }

}

/// <summary>
/// 某一个资源对应数据库中的一行数据
/// </summary>
public class AssetInfo
{
    public string Thumbnail { get; set; }
    public string ObjectName { get; set; }
    public string BundleFileName { get; set; }
    [Ignore]
    public bool available {
        get {
            try
            {
                // A bundle unknown to VisionApp.assets reports false instead of throwing.
                return VisionApp.assets.ObjectAvailable(BundleFileName, ObjectName);
            }
            catch (ManagedBundleNotExistException)
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Shared thumbnail cache keyed by AssetInfo instance. The class defines no Equals, so rows
    /// with identical values are separate keys. ClearThumbnailReference empties it.
    /// </summary>
    static Dictionary<AssetInfo, Texture2D> ThumbnailPack = new Dictionary<AssetInfo, Texture2D>();

    /// <summary>
    /// 用于设置数据
    /// </summary>
    /// <param name="pngdat">二进制PNG数据（可能需要保证大小一致）</param>
    public void SetThumbnailData(byte[] pngdat)
    {
        Texture2D T = new Texture2D(1, 1);
        T.LoadImage(pngdat);
        if (!ThumbnailPack.ContainsKey(this))
        {
            ThumbnailPack.Add(this, T);
        }
        else
        {
            ThumbnailPack[this] = T;
        }
        return;
    }

    public static void ClearThumbnailReference()
    {
        ThumbnailPack.Clear();
    }

    /// <summary>
    /// Per-instance guard, so overlapping async loads on the same object wait instead of querying
    /// twice.
    /// </summary>
    bool isRunAsyncLoader = false;
    public void AsyncLoadTextureData(Action<Texture2D> OnFinished)
    {
        CoroutineHelper.Run(asyncLoadTextureData(OnFinished));
    }

    IEnumerator asyncLoadTextureData(Action<Texture2D> onFinished)
    {
        // A second caller waits here, then finds the cached texture and skips the query.
        while (isRunAsyncLoader)
        {
            yield return new WaitForEndOfFrame();
        }

        if (!ThumbnailPack.ContainsKey(this))
        {
            isRunAsyncLoader = true;
            var t = new Texture2D(1, 1);
            // The database read runs on the thread pool. Decoding into the texture stays on the
            // main thread after the task completes.
            var getdat = Task.Run(() => { return SQLDAO.GetThumbnailData(this); });
            while (!getdat.IsCompleted)
            {
                yield return new WaitForEndOfFrame();
            }
            var dat = getdat.Result;
            t.LoadImage(dat);
            // Checked again because SetThumbnailData or the implicit conversion may have added an
            // entry while the query ran.
            if (!ThumbnailPack.ContainsKey(this))
            {
                ThumbnailPack.Add(this, null);
            }
            ThumbnailPack[this] = t;
            isRunAsyncLoader = false;
        }
        onFinished.Invoke(ThumbnailPack[this]);
    }

    public static implicit operator Texture2D(AssetInfo info)
    {
        // On a cache miss, queries and decodes on the calling thread, unlike AsyncLoadTextureData.
        if (!ThumbnailPack.ContainsKey(info))
        {
            Texture2D t = new Texture2D(1, 1);
            var dat = SQLDAO.GetThumbnailData(info);
            t.LoadImage(dat);
            ThumbnailPack.Add(info, t);
        }
        return ThumbnailPack[info];
    }
}

/*
 * Holds the shared application state: the current stage, the version, the signed-in account and
 * the favourites. It also holds the bundle data cache, the manifest lookup and the conditions that
 * lock the 2D editor. INIT must run first, because LocalBundleManager and BundlesManifest stay
 * null until it does. Access checks compare the signed-in account's type number against a
 * comma-separated list of allowed types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Vision.Module;

/// <summary>
/// 魅演3D 的全局入口：程序状态、版本、资源与各个子系统的实例。
/// ApplicationLauncher 在启动时调用 INIT，之后各场景与面板通过这里取用。
/// </summary>
public static partial class VisionApp
{
    #region 程序状态与版本
    /// <summary>
    /// 程序当前所处的阶段：启动中，直到 ApplicationLauncher 注册场景事件（Nil），之后随场景切换（主页 TmpManage、编辑 Edit、预览 Play）
    /// </summary>
    public static ApplicationState AppState { get; set; } = ApplicationState.启动;

    /// <summary>
    /// 本程序的版本
    /// </summary>
    public static VisionEditorVersion Version { get; } = new VisionEditorVersion(2, 1, 3, 0, VersionMark.Release);

    /// <summary>
    /// 是否作为导出的演示播放程序运行（没有编辑器与账号面板）；编辑器中为 false
    /// </summary>
    public static bool Player { get; internal set; }

    /// <summary>
    /// 用户账号：登录状态与登录的用户
    /// </summary>
    public static EvravelAccount Account { get; } = new EvravelAccount();

    /// <summary>
    /// 登录的账号是否有权使用：rights 是有权的版本（AccountType 的值，逗号分隔，如 "1,2,3"），为空时人人可用
    /// </summary>
    public static bool AccessRightNowindow(string rights)
    {
        // A null or empty list means no restriction, so even a signed-out user passes.
        if (string.IsNullOrEmpty(rights))
            return true;
        if (Account.AccountState != AccountState.已登录)
            return false;
        // Example: with account type 2 and rights "1, 2,3" the result is true, because each item
        // is trimmed before the string compare.
        string plan = ((int)Account.GetAccountType()).ToString();
        return Array.Exists(rights.Split(','), r => r.Trim() == plan);
    }

    /// <summary>
    /// 用户收藏的模板（模板项目的 uid）
    /// </summary>
    public static ICollection<string> MyFavoriteTemplateList { get; } = new HashSet<string>();
    #endregion

    #region 初始化
    /// <summary>
    /// 创建各子系统的实例（由 ApplicationLauncher 在读取本地数据库之前调用）
    /// </summary>
    public static void INIT()
    {
        LocalBundleManager = new LocalBundleManager();
        BundlesManifest = new ManifestTable("Data/_manifest/");
        // INIT replaces the cache with a new empty dictionary, dropping anything cached before.
        bundleCache = new Dictionary<string, byte[]>();
        Global.EditorConf = UnityEngine.Resources.Load<Vision.Config.EditorConfig>("EditorConfig"); // 编辑器配置（资源）
    }
    #endregion

    #region 资源包
    /// <summary>
    /// 已加载的本地资源包
    /// </summary>
    public static LocalBundleManager LocalBundleManager { get; private set; }

    /// <summary>
    /// 资源包的依赖清单（Data/_manifest/&lt;包名&gt;.manifest），按包名读取
    /// </summary>
    public static ManifestTable BundlesManifest { get; private set; }

    static Dictionary<string, byte[]> bundleCache = new Dictionary<string, byte[]>();

    /// <summary>
    /// 项目中用到的资源包数据的缓存
    /// </summary>
    public static bool ContaintsBundleCache(string bundleName)
    {
        return bundleCache.ContainsKey(bundleName);
    }

    public static byte[] RequestBundleCache(string bundleName)
    {
        // Returns null instead of throwing when the name is not cached, so callers must check the
        // result.
        return bundleCache.TryGetValue(bundleName, out var data) ? data : null;
    }

    /// <summary>
    /// 回到主页时清空资源包缓存
    /// </summary>
    public static void ClearBundleCache()
    {
        bundleCache.Clear();
    }

    /// <summary>
    /// 资源包依赖清单表：清单文件存在即有记录，读取一次后缓存
    /// </summary>
    public class ManifestTable
    {
        readonly string folder;
        readonly Dictionary<string, Manifest> loaded = new Dictionary<string, Manifest>();

        public ManifestTable(string folder)
        {
            this.folder = folder;
        }

        public bool ContainsKey(string bundleName)
        {
            // A manifest counts as present if it was already loaded or if its file exists; the
            // file is not read here.
            return loaded.ContainsKey(bundleName) || File.Exists(folder + bundleName + ".manifest");
        }

        /// <summary>
        /// 包的依赖清单，没有清单文件时为 null
        /// </summary>
        public Manifest this[string bundleName]
        {
            get
            {
                // Only manifests that were found are stored, so a missing file returns null and is
                // checked again on the next lookup; a file added later is therefore picked up.
                // Example: bundle "trees" reads Data/_manifest/trees.manifest.
                if (!loaded.TryGetValue(bundleName, out var mf) && File.Exists(folder + bundleName + ".manifest"))
                    loaded[bundleName] = mf = Manifest.CreateFromFile(folder + bundleName + ".manifest");
                return mf;
            }
        }
    }
    #endregion

    #region 2D 编辑区的锁定
    static readonly List<Func<bool>> lockers2D = new List<Func<bool>>();

    /// <summary>
    /// 登记一个锁定条件：任一条件成立（如弹出的面板打开着）时 2D 编辑区不响应操作
    /// </summary>
    public static void Register2DLockers(Func<bool> locker)
    {
        // A duplicate delegate is ignored, so a single UnRegister call removes the registration.
        if (!lockers2D.Contains(locker))
            lockers2D.Add(locker);
    }

    public static void UnRegister2DLockers(Func<bool> locker)
    {
        lockers2D.Remove(locker);
    }

    /// <summary>
    /// 2D 编辑区是否被锁定
    /// </summary>
    public static bool Block2DEditor
    {
        get
        {
            // The conditions are polled on every read, and evaluation stops at the first true one;
            // with no lockers registered, the editor is unlocked.
            foreach (var locker in lockers2D)
                if (locker())
                    return true;
            return false;
        }
    }
    #endregion
}

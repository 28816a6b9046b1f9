/*
 * Keeps the runtime registries of images, asset bundle locations, per-object asset records and
 * text presets, and loads prefabs out of asset bundles on request. At startup, SQLite tables fill
 * BundleCollections with one location per bundle name and LoadedAssetsInfo with one record per
 * object row. Bundle names that share a parent are grouped so that GetRealBundleName can map a
 * member bundle to its group name. Images are keyed by CRC and filtered by tag through chained
 * searches. Loaded AssetBundle handles are cached in two dictionaries, one for requested packs and
 * one for their manifest dependencies; Init must run before any prefab call, and Clear unloads
 * both.
 */
using CalraRio.Unity;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using UnityEngine;
using VisionManager.Assets;
using VisionManager.Assets.Image;

namespace Vision.Assets
{
    public class AssetsUtility : IAssetsUtility
    {
        #region const
        public const string _T_PRELOAD = ".prel";//资源记录文档扩展名，来自于ABData但独立
        public const string _T_PackagePRELOAD = ".pprl";//用于在运行时将Assetbundle以pack的形式进行计算和检查是否存在于服务器上
        public const string _T_SKY = ".sky";
        public const string _T_SKY_INFO = ".vskf";
        /// <summary>
        /// ReadLocalTextPresets uses these two extensions as search patterns: one for files holding
        /// a single preset and one for files holding a JSON list of presets.
        /// </summary>
        public const string _T_TXT_PRESET = ".vtxt";
        public const string _T_TXT_PRESET_LST = ".ptxt";
        #endregion
        #region public Variables
        /// <summary>
        /// Static, so it is shared by every instance; the constructor sets it to true and nothing
        /// shown here resets it.
        /// </summary>
        public static bool INITFINISHED { get; private set; }
        public static bool IsAssetsbundleLoading { get; internal set; }
        /// <summary>
        /// 在运行过程中用以存储图片资源的静态引用
        /// </summary>
        public Dictionary<string, ImageAsset> ImageCollections { get; set; }
        /// <summary>
        /// Keyed by bundle name. The value is built from a local path with no loader, from a
        /// request URL with DownloadHelper.DownloadData, or from raw bytes in HandleABFile. In
        /// every case the first entry added for a name is kept and later ones are ignored.
        /// </summary>
        public Dictionary<string, AssetsInfo> BundleCollections { get; private set; }
        public Dictionary<string, string> BundleNameTables { get;  private set; }
        [Obsolete("不在使用这个表格做反射",true)]
        public Dictionary<string, SkyboxData> SkyboxTable { get; private set; }
        public List<VisionTextPreset> TextPresets { get; set; }
        /// <summary>
        /// Gets one entry per row of the _assets table and one per prefab passed through
        /// HandleABFile, with no de-duplication, so the same object can appear more than once.
        /// </summary>
        public List<AssetInfo> LoadedAssetsInfo { get; private set; }
        #endregion
        #region private Variables
        /// <summary>
        /// Filled by FetchDataBaseInfo. GetRealBundleName and IsRemoteBundle search it in list
        /// order.
        /// </summary>
        internal List<PackPreloadBundle> PPRLs { get; set; }
        /// <summary>
        /// 用于管理从本地内置的AssetBundles
        /// </summary>
        private List<string> managedAssetsBundleNames { get; set; }
        #endregion
        /// <summary>
        /// Creates every collection empty, so lookups work immediately; the prefab caches still
        /// need Init.
        /// </summary>
        public AssetsUtility(int level)
        {
            ImageCollections = new Dictionary<string, ImageAsset>();
            BundleCollections = new Dictionary<string, AssetsInfo>();
            LoadedAssetsInfo = new List<AssetInfo>();
            managedAssetsBundleNames = new List<string>();
            TextPresets = new List<VisionTextPreset>();
            BundleNameTables = new Dictionary<string, string>();
            PPRLs = new List<PackPreloadBundle>();
            INITFINISHED = true;
        }

        /// <summary>
        /// Coroutine that reads local_bundle before bundle. Because an existing key is never
        /// replaced, a name found in both tables keeps its local path entry. It yields a
        /// WaitForEndOfFrame after each row, so N rows take about N frames, and the connection
        /// stays open across those frames.
        /// </summary>
        internal IEnumerator RecordManagedBundles()
        {
            using (SQLiteConnection conn = SQLDAO.GetConnection())
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "select name,path from local_bundle";
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var bundleName = reader.GetString(0);
                            var bundlePath = reader.GetString(1);
                            if (!BundleCollections.ContainsKey(bundleName))
                                BundleCollections.Add(bundleName, new AssetsInfo(bundlePath, null));
                            yield return new WaitForEndOfFrame();
                        }
                    }
                    // Reuses the same command object; only the SQL text changes between the two
                    // reads.
                    cmd.CommandText = "select name,request_url from bundle";
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var bundleName = reader.GetString(0);
                            var downloadUrl = reader.GetString(1);
                            if (!BundleCollections.ContainsKey(bundleName))
                                BundleCollections.Add(bundleName, new AssetsInfo(downloadUrl, DownloadHelper.DownloadData));
                            yield return new WaitForEndOfFrame();
                        }
                    }
                }
                conn.Close();
            }
            yield return null;
        }

        /// <summary>
        /// The first yield defers the work by one frame. After that, every row of _assets is read
        /// synchronously within a single frame.
        /// </summary>
        internal IEnumerator FetchDataBaseInfo()
        {
            yield return null;
            // Keyed by the parent column. Each group collects the distinct bundle names whose rows
            // name that parent.
            Dictionary<string, PackPreloadBundle> No_Dup = new Dictionary<string, PackPreloadBundle>();
            using (SQLiteConnection conn = SQLDAO.GetConnection())
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "select bundlename,thumbnail,objectname,parent from _assets";
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        Debug.Log(string.Format("Has read {0} assets info from database.", reader.FieldCount));
                        while (reader.Read())
                        {
                            string bundleName = reader.GetString(0);
                            AssetInfo asset = new AssetInfo
                            {
                                BundleFileName = bundleName,
                                ObjectName = reader.GetString(2),
                            };
                            // For example, rows (a, parent p) and (b, parent p) produce a group p
                            // whose bundles are [a, b]. A repeated row for a only adds a second
                            // AssetInfo, not a second name in the group.
                            string prl = reader.GetString(3);
                            if (!No_Dup.ContainsKey(prl))
                            {
                                No_Dup.Add(prl, new PackPreloadBundle(prl));
                            }
                            if (!No_Dup[prl].bundles.Contains(bundleName))
                            {
                                No_Dup[prl].bundles.Add(bundleName);
                            }
                            // Added once per row, even when the same bundle and object appear
                            // again.
                            LoadedAssetsInfo.Add(asset);
                            if (!managedAssetsBundleNames.Contains(bundleName))
                            {
                                managedAssetsBundleNames.Add(bundleName);
                            }
                        }
                        // Groups holding a single bundle whose name equals the group name are
                        // dropped, because mapping such a name returns it unchanged anyway. For
                        // example, group x with [x] is removed, while group p with [a] stays so
                        // that GetRealBundleName("a") returns "p".
                        PPRLs = new List<PackPreloadBundle>(No_Dup.Values);
                        PPRLs.RemoveAll(prl => prl == null || prl.bundles == null || (prl.bundles.Count <= 1 && prl.PrelName.Equals(prl.bundles[0])));
                    }
                }
                conn.Close();
            }
        }

        internal bool ExistImage(string crc)
        {
            return ImageCollections.ContainsKey(crc);
        }

        /// <summary>
        /// Returns the name of the first group in PPRLs that lists bundleName. If no group lists
        /// it, including when PPRLs is empty, the input is returned unchanged.
        /// </summary>
        public string GetRealBundleName(string bundleName)
        {
            foreach (var pprl in PPRLs)
            {
                if (pprl.bundles.Contains(bundleName))
                {
                    return pprl.PrelName;
                }
            }
            return bundleName;
        }
        

        [Obsolete("did not generate pprl anymore .")]
        public bool IsRemoteBundle(string bundleName)
        {

            // True as soon as any group lists the name, which is the same membership test
            // GetRealBundleName uses.
            foreach (var pprl in PPRLs)
            {
                if (pprl.bundles.Contains(bundleName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 用于资源矫正。
        /// </summary>
        [Obsolete("skybox data was obsolute.")]
        internal void LoadBuildInSkybox()
        {
            // Both assets come from a Resources folder by name. The result replaces the static
            // SkyboxData.Default for every user of it.
            var reference = Resources.Load<Material>("defaultSkybox");
            var thumb = Resources.Load<Texture2D>("defaultSkyboxThumb");
            SkyboxData.Default = new SkyboxData(reference, thumb);
        }

        internal static Material LoadDefaultSkyboxMaterial()
        {
            // Resources.Load looks the material up by name inside Resources folders, so the name
            // must match the asset there.
            return LoadSkyboxMaterialByReferenceName("defaultSkybox");
        }

        internal static Material LoadSkyboxMaterialByReferenceName(string matname)
        {
            return Resources.Load<Material>(matname);
        }

        [Obsolete("Using try get imageasset instead")]
        public ImageAsset GetImageAsset(string crc)
        {
            // Throws a plain Exception when the CRC is absent; TryGetImageAsset does the same
            // lookup and reports a miss through its bool instead.
            if (ImageCollections.ContainsKey(crc))
            {
                return ImageCollections[crc];
            }
            else
            {
                throw new Exception(crc + " has not found in Image Collections");
            }
        }

        public bool TryGetImageAsset(string crc,out ImageAsset asset)
        {
            if (ImageCollections.ContainsKey(crc))
            {
                asset = ImageCollections[crc];
                return true;
            }
            else
            {
                asset = null;
                return false;
            }
        }

        public void AddImage(ImageAsset ia)
        {
            // The first image registered for a CRC wins. Later images with the same CRC are
            // dropped without notice.
            if (!ImageCollections.ContainsKey(ia.CRC))
            {
                ImageCollections.Add(ia.CRC, ia);
            }
        }

        public Dictionary<string, ImageAsset> Search(params string[] tags)
        {
            // With no tags the live ImageCollections dictionary itself is returned, so changes a
            // caller makes to the result change the registry. With tags, a new dictionary is
            // returned.
            if (tags.Length < 1)
                return ImageCollections;
            // Each pass filters the previous result, so the tags combine as an intersection. For
            // example, tags "a" and "b" keep only images matching both, and an empty intermediate
            // result stays empty.
            var source = Search(ImageCollections, tags[0]);
            for (int i = 1; i < tags.Length; i++)
            {
                source = Search(source, tags[i]);
            }
            return source;
        }

        public Dictionary<string, ImageAsset> Search(string tags)
        {
            return Search(ImageCollections, tags);
        }

        private Dictionary<string, ImageAsset> Search(Dictionary<string, ImageAsset> source, string tags)
        {
            Dictionary<string, ImageAsset> Results = new Dictionary<string, ImageAsset>();
            foreach (var itm in source)
            {
                // Whether an image matches depends on how its Tags type implements Contains.
                if (itm.Value.Tags.Contains(tags))
                {
                    Results.Add(itm.Key, itm.Value);
                }
            }
            return Results;
        }

        public Texture2D GetTexture(string message)
        {
            // Convert.FromBase64String throws FormatException on text that is not valid base64.
            byte[] dat = Convert.FromBase64String(message);
            Texture2D t = new Texture2D(1, 1);
            // LoadImage replaces the 1x1 placeholder's size and pixels with those of the decoded
            // PNG or JPG.
            t.LoadImage(dat);
            return t;
        }

        public void GetTextureAsync(string message, Action<Texture2D> onfinished)
        {
            // Returns at once; the texture, or null, arrives later through onfinished.
            CoroutineHelper.PushCoroutine(AsyncLoadTexture(message, onfinished));
        }

        private IEnumerator AsyncLoadTexture(string message, Action<Texture2D> onfinished)
        {
            // A null or empty message reports null without decoding anything.
            if (string.IsNullOrEmpty(message))
            {
                onfinished(null);
                yield break;
            }
            byte[] dat = Convert.FromBase64String(message);
            // Decoding the base64 text and decoding the image run at separate frame ends, which
            // spreads the work over frames.
            yield return new WaitForEndOfFrame();
            Texture2D t = new Texture2D(1, 1);
            if (t.LoadImage(dat))
            {
                yield return new WaitForEndOfFrame();
                // A texture whose PNG re-encoding is exactly 122 bytes long is rejected with a
                // warning and reported as null.
                if (t.EncodeToPNG().Length != 122)
                {
                    onfinished(t);
                }
                else
                {
                    Debug.LogWarning("Error Image Format");
                    onfinished(null);
                }
            }
            else
            {
                onfinished(null);
            }
        }

        public bool HasImageCode(string v)
        {
            return ImageCollections.ContainsKey(v);
        }

        /// <summary>
        /// Returns false without loading anything when the name is already registered or is a
        /// database-managed bundle; jumpCondition skips both checks. The bytes are registered only
        /// if the name is absent. The bundle is then loaded from memory, and each prefab gets a
        /// 64x64 preview stored as base64 PNG text. For example, a bundle with three prefabs adds
        /// three AssetInfo records.
        /// </summary>
        public bool HandleABFile(byte[] data, string bundleName, bool jumpCondition = false)
        {
            if (!jumpCondition)
            {
                if (BundleCollections.ContainsKey(bundleName))
                    return false;
                if (managedAssetsBundleNames.Contains(bundleName))
                    return false;
            }
            if (!BundleCollections.ContainsKey(bundleName))
                BundleCollections.Add(bundleName, new AssetsInfo(data));
            var bundle = AssetBundle.LoadFromMemory(data);
            var prefabs = bundle.LoadAllAssets<GameObject>();

            for (int i = 0; i < prefabs.Length; i++)
            {
                string objectThumb = Convert.ToBase64String(RuntimePreviewGenerator.GenerateModelPreview(prefabs[i].transform, 64, 64, true).EncodeToPNG());
                AssetInfo info = new AssetInfo
                {
                    BundleFileName = bundleName,
                    ObjectName = prefabs[i].name,
                    Thumbnail = objectThumb
                };
                LoadedAssetsInfo.Add(info);
            }
            return true;
        }

        public bool HasAssetBundle(string bundleName)
        {
            // Both of these lookups go through the global VisionApp.assets instance.
            // GetAssetBundleAsset throws KeyNotFoundException for an unknown name.
            return VisionApp.assets.BundleCollections.ContainsKey(bundleName);
        }

        public AssetsInfo GetAssetBundleAsset(string bundleName)
        {
            return VisionApp.assets.BundleCollections[bundleName];
        }



        /// <summary>
        /// Maps each pack name to its loaded AssetBundle, while dependence holds bundles named in
        /// manifests. Both stay null until Init runs.
        /// </summary>
        private Dictionary<string, AssetBundle> bundles;
        private Dictionary<string, AssetBundle> dependence;
        public void Init()
        {
            // Assigns new empty dictionaries, so handles tracked before this call are no longer
            // tracked and are not unloaded here.
            bundles = new Dictionary<string, AssetBundle>();
            dependence = new Dictionary<string, AssetBundle>();
        }

        public void Clear()
        {
            foreach (var item in bundles.Values)
            {
                // Unload(true) also unloads assets already loaded from these bundles, so scene
                // objects still using them lose those assets.
                item.Unload(true);
            }
            foreach (var itm in dependence.Values)
            {
                itm.Unload(true);
            }
            dependence.Clear();
            bundles.Clear();
        }

        public void LoadPrefabAsync(string packName, string objectName, Action<GameObject> onfinished)
        {
            // Starts the coroutine and returns; the instantiated object reaches onfinished later.
            CoroutineHelper.Run(AsyncGetPrefabs(packName, objectName, onfinished));
        }

        private IEnumerator AsyncGetPrefabs(string packName, string objectName, Action<GameObject> onfinished)
        {
            // Steps: load the pack from file if it is not cached, load every listed dependency
            // that is not cached, then instantiate the object. An exception thrown at any step
            // ends the coroutine without calling onfinished.
            yield return new WaitForEndOfFrame();
            if (!bundles.ContainsKey(packName))
            {
                string path;
                if (LocalResourceManager.TryRequestFileByName(packName, out path))
                {
                    AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(path);
                    yield return request;
                    // Checked again after the await because another coroutine may have cached the
                    // same pack while this one waited.
                    if (!bundles.ContainsKey(packName))
                        bundles.Add(packName, request.assetBundle);
                }
                else
                {
                    throw new Exception("无法请求到AssetBundle包");
                }
            }
            if (VisionApp.BundlesManifest.ContainsKey(packName))
            {
                Manifest manifest = VisionApp.BundlesManifest[packName];
                foreach (string depence in manifest.Dependencies)
                {
                    string dependencePath;
                    // Dependency entries that are literally "[]" are skipped.
                    if (!depence.Equals("[]"))
                    {
                        if (!this.dependence.ContainsKey(depence))
                        {
                            // A dependency whose file cannot be found is passed over without
                            // error; only a file that is found but fails to load throws.
                            if (LocalResourceManager.TryRequestFileByName(depence, out dependencePath))
                            {
                                AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(dependencePath);
                                yield return request;
                                AssetBundle ab = request.assetBundle;
                                if (ab)
                                {
                                    this.dependence.Add(depence, ab);
                                }
                                else
                                {
                                    throw new Exception("missing refrence bundle:" + depence);
                                }
                            }
                        }
                    }
                }
            }
            // Instantiate makes a scene copy, so the callback receives a clone rather than the
            // asset held in the bundle.
            GameObject go = GameObject.Instantiate((GameObject)bundles[packName].LoadAsset(objectName));
            onfinished?.Invoke(go);
        }

        public bool ObjectAvailable(string packName, string objectName)
        {
            // Loads nothing. It returns true only when the pack is cached, every dependency other
            // than "[]" is cached, and the pack contains objectName.
            if (!bundles.ContainsKey(packName))
            {
                return false;
            }
            if (VisionApp.BundlesManifest.ContainsKey(packName))
            {
                foreach (string depence in VisionApp.BundlesManifest[packName].Dependencies)
                {
                    if (!depence.Equals("[]"))
                    {
                        if (!this.dependence.ContainsKey(depence))
                        {
                            return false;
                        }
                    }
                }
            }
            var found = bundles[packName];
            // Unity's overloaded bool conversion treats a null or destroyed bundle as false.
            if (found)
            {
                return found.Contains(objectName);
            }
            return false;
        }

        /// <summary>
        /// Preloads a pack and its dependencies into the caches without instantiating anything, so
        /// a later LoadPrefab or ObjectAvailable call finds them ready. The pack is read from file;
        /// dependencies go through LocalResourceManager.CheckBundleAsync, whose callback adds them
        /// to the cache.
        /// </summary>
        public IEnumerator CheckPrefab(string packName, string objectName)
        {
            if (!bundles.ContainsKey(packName))
            {
                string path;
                if (LocalResourceManager.TryRequestFileByName(packName, out path))
                {
                    AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(path);
                    yield return request;
                    bundles.Add(packName, request.assetBundle);
                }
                else
                {
                    throw new Exception("无法请求到AssetBundle包");
                }
            }
            if (VisionApp.BundlesManifest.ContainsKey(packName))
            {
                Manifest manifest = VisionApp.BundlesManifest[packName];
                foreach (string depence in manifest.Dependencies)
                {
                    if (!this.dependence.ContainsKey(depence))
                    {
                        if (!depence.Equals("[]"))
                        {
                            yield return LocalResourceManager.CheckBundleAsync(depence, ab =>
                            {
                                if (ab)
                                {
                                    this.dependence.Add(depence, ab);
                                }
                                else
                                {
                                    throw new Exception("missing refrence bundle:" + depence);
                                }
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Synchronous, and it returns the bundle's asset itself rather than an instance. A pack is
        /// looked for first in the cache, then among bundles Unity already has loaded, then on
        /// disk, and finally through the editor loader. Unity refuses to load a bundle that is
        /// already loaded, which is why the loaded list is searched before any file is opened.
        /// </summary>
        public GameObject LoadPrefab(string packName, string objectName)
        {
            if (!bundles.ContainsKey(packName))
            {
                List<AssetBundle> bl = new List<AssetBundle>(AssetBundle.GetAllLoadedAssetBundles());
                AssetBundle fundle = bl.Find(loaded => loaded.name.Equals(packName));
                if (fundle)
                {
                    bundles.Add(packName, fundle);
                }
                else
                {
                    string path;
                    if (LocalResourceManager.TryRequestFileByName(packName, out path))
                    {
                        // When a file exists for env_trees_bi, nothing is read from disk. An
                        // already loaded bundle named env_trees is cached under env_trees_bi
                        // instead; if none is loaded, nothing is cached and the method later
                        // returns null.
                        if (packName.Equals("env_trees_bi"))
                        {
                            fundle = bl.Find(loaded => loaded.name.Equals("env_trees"));
                            if (fundle)
                            {
                                bundles.Add(packName, fundle);
                            }
                        }
                        else
                        {
                            fundle = AssetBundle.LoadFromFile(path);
                            if (fundle)
                            {
                                bundles.Add(packName, fundle);
                            }
                            else
                            {
                                throw new Exception("Unknow error in AssetsUtility 618");
                            }
                        }
                    }
                    else
                    {
                        // This fallback returns directly, so no manifest dependencies are loaded
                        // for objects it supplies.
                        GameObject goMaybe;
                        if (EditorAssetBundleManager.TryLoadGameObject(packName, objectName, out goMaybe))
                        {
                            return goMaybe;
                        }
                        else
                        {
                            Debug.LogError(string.Format("无法请求到AssetBundle包:{0},{1}", packName, objectName));
                            return null;
                        }
                    }
                }
            }
            if (VisionApp.BundlesManifest.ContainsKey(packName))
            {
                foreach (string depence in VisionApp.BundlesManifest[packName].Dependencies)
                {
                    if (!depence.Equals("[]"))
                    {
                        if (!this.dependence.ContainsKey(depence))
                        {
                            // The synchronous counterpart to CheckBundleAsync. A null result stops
                            // the whole call with an exception.
                            AssetBundle ab = LocalResourceManager.CheckBundle(depence);
                            if (ab)
                            {
                                this.dependence.Add(depence, ab);
                            }
                            else
                            {
                                throw new Exception("missing refrence bundle:" + depence);
                            }
                        }
                    }
                }
            }
            AssetBundle b;
            // TryGetValue leaves b null when nothing was cached, for example in the env_trees_bi
            // case, and that leads to a null return.
            bundles.TryGetValue(packName, out b);
            if (b)
            {
                return (GameObject)b.LoadAsset(objectName);
            }
            else
            {
                return null;
            }
        }

        internal static GameObject ManualGetObject(string bundleName, string objectName)
        {
            // Searches only bundles Unity already has loaded, matched by exact name. It neither
            // reads nor fills this class's caches.
            List<AssetBundle> bl = new List<AssetBundle>(AssetBundle.GetAllLoadedAssetBundles());
            AssetBundle fundle = bl.Find(b => b.name.Equals(bundleName));
            if (fundle)
            {
                return fundle.LoadAsset<GameObject>(objectName);
            }
            return null;
        }

        /// <summary>
        /// Lazily builds one UnityObjectsCollection per bundle name. The indexer creates a
        /// synchronous collection on first access. TestKey starts an asynchronous one and returns
        /// false on that first call; later calls return its Loaded flag, which turns true once the
        /// load callback has run.
        /// </summary>
        private class AssetsBundleCollection
        {

            private Dictionary<string, UnityObjectsCollection> assetsbundles { get; set; }

            public AssetsBundleCollection()
            {
                assetsbundles = new Dictionary<string, UnityObjectsCollection>();
            }


            public UnityObjectsCollection this[string key]
            {
                get
                {
                    if (!hasKey(key))
                    {
                        assetsbundles.Add(key, new UnityObjectsCollection(key));
                    }
                    return assetsbundles[key];
                }
            }

            public bool TestKey(string key)
            {
                if (!hasKey(key))
                {
                    assetsbundles.Add(key, UnityObjectsCollection.TestCreateUnityObjectsCollection(key));
                    return false;
                }
                else
                {
                    return assetsbundles[key].Loaded;
                }
            }

            public bool hasKey(string key)
            {
                return assetsbundles.ContainsKey(key);
            }
        }
        /// <summary>
        /// Holds a name-to-object map for the contents of one bundle. When two assets share a name,
        /// the first one found is kept.
        /// </summary>
        public class UnityObjectsCollection
        {

            public bool Loaded { get; private set; }


            private Dictionary<string, UnityEngine.Object> unityobjects { get; set; }
            public UnityEngine.Object this[string key]
            {
                get
                {
                    // A missing name yields null instead of throwing, so callers must check the
                    // result.
                    if (unityobjects.ContainsKey(key))
                    {
                        return unityobjects[key];
                    }
                    return null;
                }
            }


            public bool hasKey(string key)
            {
                return unityobjects.ContainsKey(key);
            }

            public UnityObjectsCollection(string key)
            {
                unityobjects = new Dictionary<string, UnityEngine.Object>();
                // The key must already exist in BundleCollections, otherwise the dictionary lookup
                // throws KeyNotFoundException.
                ab = VisionHelper.GetAssetsBundle(VisionApp.assets.BundleCollections[key]);
                foreach (var itm in ab.LoadAllAssets())
                {
                    if (!unityobjects.ContainsKey(itm.name))
                        unityobjects.Add(itm.name, itm);
                }
                Loaded = true;
            }

            /// <summary>
            /// Leaves the map null; TestCreateUnityObjectsCollection assigns one right after
            /// construction.
            /// </summary>
            internal UnityObjectsCollection() { }

            /// <summary>
            /// Adopts the given dictionary by reference, so later changes to it show through the
            /// indexer. Loaded stays false and no bundle is held.
            /// </summary>
            public UnityObjectsCollection(Dictionary<string, UnityEngine.Object> managed)
            {
                unityobjects = managed;
            }


            private AssetBundle ab;

            /// <summary>
            /// Returns at once. Until the callback runs, readers see an empty map and Loaded set to
            /// false.
            /// </summary>
            public static UnityObjectsCollection TestCreateUnityObjectsCollection(string key)
            {
                UnityObjectsCollection itm = new UnityObjectsCollection();
                itm.unityobjects = new Dictionary<string, UnityEngine.Object>();
                VisionHelper.AsyncGetAssetsBundle(VisionApp.assets.BundleCollections[key], _ab =>
                {
                    itm.ab = _ab;
                    foreach (var obj in itm.ab.LoadAllAssets())
                    {
                        if (!itm.unityobjects.ContainsKey(obj.name))
                            itm.unityobjects.Add(obj.name, obj);
                    }
                    itm.Loaded = true;
                });
                return itm;
            }
        }

        internal List<VisionTextPreset> GetTextPresets()
        {
            // Returns the live list, so changes made by the caller alter the stored presets.
            return TextPresets;
        }

        /// <summary>
        /// 资源包测试类
        /// </summary>
        internal class PackPreloadBundle
        {
            public PackPreloadBundle()
            {
                bundles = new List<string>();
            }

            public PackPreloadBundle(string pprl)
            {
                PrelName = pprl;
                bundles = new List<string>();
            }

            /// <summary>
            /// PrelName holds the parent value from the _assets table, and bundles holds the
            /// distinct member bundle names grouped under it.
            /// </summary>
            public string PrelName { get; set; }
            public List<string> bundles { get; set; }
        }

        /// <summary>
        /// 从目录中读取文件并转换为文本包供用户进行选择
        /// </summary>
        internal void ReadLocalTextPresets()
        {
            // The path is relative to the working directory. GetFiles throws if the directory is
            // missing, and that call is outside both try blocks.
            DirectoryInfo dt = new DirectoryInfo("Data/Text");
            var textfiles = dt.GetFiles("*" + _T_TXT_PRESET);
            var textlistfile = dt.GetFiles("*" + _T_TXT_PRESET_LST);
            foreach (var item in textlistfile)
            {
                try
                {
                    var textgroup = JsonMapper.ToObject<List<VisionTextPreset>>(File.ReadAllText(item.FullName));
                    // List files are read first and added without any duplicate check.
                    TextPresets.AddRange(textgroup);
                }
                catch (Exception ex)
                {
                    Debug.LogError(string.Format("导入文件{0}时出现未知错误{1},未能导入{0}", item.FullName, ex));
                }
            }
            foreach (var item in textfiles)
            {
                try
                {
                    var text = JsonMapper.ToObject<VisionTextPreset>(File.ReadAllText(item.FullName));
                    // Single-preset files are added only when List.Contains, using the preset
                    // type's equality, finds no match among presets already loaded, including
                    // those just read from list files.
                    if (!TextPresets.Contains(text))
                    {
                        TextPresets.Add(text);
                    }
                }
                catch (Exception ex)
                {
                    // A failing file is logged and skipped, and the remaining files are still
                    // imported.
                    Debug.LogError(string.Format("导入文件{0}时出现未知错误{1},未能导入{0}", item.FullName, ex));
                }
            }
        }
    }
}

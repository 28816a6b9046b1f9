// Stands in for Unity's engine (no rendering): Resources, AssetBundle and TextAsset. The project's assets are not here, so both
// give back what the host registered (EngineHost.RegisterResource / RegisterAssetBundle). Paths ignore case and take
// '\' as '/'. A bundle is registered under its file path; LoadFromMemory and LoadFromStream (and LoadFromFile of a
// copy) find it by the bytes of that file. Asynchronous calls complete at the start of the next frame. Unload(true) forgets the bundle but leaves
// its assets alive (the host's placeholders are shared by every load of the bundle).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly List<KeyValuePair<string, Object>> s_Assets = new List<KeyValuePair<string, Object>>();

        static string Norm(string path) => (path ?? "").Replace('\\', '/').Trim('/').ToLowerInvariant();

        internal static void Register(string path, Object asset)
        {
            if (asset is GameObject go) AssetBundle.MakeAsset(go);
            s_Assets.Add(new KeyValuePair<string, Object>(Norm(path), asset));
        }
        internal static void ResetAll() => s_Assets.Clear();

        static IEnumerable<Object> At(string path, Type type)
        {
            var p = Norm(path);
            return s_Assets.Where(kv => kv.Key == p && kv.Value && type.IsInstanceOfType(kv.Value)).Select(kv => kv.Value);
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance) => At(path, systemTypeInstance).FirstOrDefault();

        /// <summary>Everything in the folder and its subfolders ("" is all).</summary>
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var p = Norm(path);
            return s_Assets.Where(kv => (p.Length == 0 || kv.Key == p || kv.Key.StartsWith(p + "/")) && kv.Value && systemTypeInstance.IsInstanceOfType(kv.Value))
                           .Select(kv => kv.Value).ToArray();
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest();
            Engine.CompleteNextFrame(r, () => r.m_Asset = Load(path, type));
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            // Nothing is freed in this stub: the operation only completes at the start of the next
            // frame. Unity unloads the assets that nothing references any more.
            Engine.CompleteNextFrame(op, () => { });
            return op;
        }
        /// <summary>
        /// This does nothing in this stub, so the asset stays as it is. Unity frees the memory of
        /// the given asset and loads it again when it is next used.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        /// <summary>All objects: those of the scenes (inactive too), prefab assets and their parts, registered assets and bundle contents.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var list = Engine.FindObjects(type, true, true).ToList();
            foreach (var o in s_Assets.Select(kv => kv.Value).Concat(AssetBundle.AllRegisteredAssets()))
                if (o && type.IsInstanceOfType(o) && !list.Any(x => ReferenceEquals(x, o))) list.Add(o);
            return list.ToArray();
        }
    }

    /// <summary>A text or binary file asset.</summary>
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        public string text => System.Text.Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => (byte[])m_Bytes.Clone();
        public long dataSize => m_Bytes.Length;
        public override string ToString() => text;
    }

    public class AssetBundle : Object
    {
        static readonly Dictionary<string, IDictionary<string, Object>> s_Registered = new Dictionary<string, IDictionary<string, Object>>();
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        string m_Key;
        IDictionary<string, Object> m_Assets;

        AssetBundle() { }

        static string Key(string path)
        {
            if (string.IsNullOrEmpty(path)) return "";
            try { return Path.GetFullPath(path.Replace('\\', '/')); } catch (Exception) { return path.Replace('\\', '/'); }
        }

        internal static void Register(string path, IDictionary<string, Object> assets)
        {
            foreach (var o in assets.Values) if (o is GameObject go) MakeAsset(go);
            s_Registered[Key(path)] = assets;
        }
        internal static void ResetAll() { s_Registered.Clear(); s_Loaded.Clear(); }
        internal static IEnumerable<Object> AllRegisteredAssets() => s_Registered.Values.SelectMany(d => d.Values);

        /// <summary>A registered prefab leaves the scene it was built in: it is an asset from now on.</summary>
        internal static void MakeAsset(GameObject go)
        {
            if (go.transform.m_Parent != null || go.m_Scene == null) return;
            Engine.MoveRoot(go, null);
            Engine.Refresh(go);
        }

        static AssetBundle Open(string key, string what)
        {
            if (!s_Registered.TryGetValue(key, out var assets))
            {
                Debug.LogError($"Unable to open archive file: {what}");
                return null;
            }
            if (s_Loaded.Any(b => b.m_Key == key))
            {
                Debug.LogError($"The AssetBundle '{what}' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle { m_Key = key, m_Assets = assets, name = Path.GetFileName(key) };
            s_Loaded.Add(bundle);
            return bundle;
        }

        /// <summary>The registered bundle whose file holds exactly these bytes.</summary>
        static string KeyOfBytes(byte[] binary)
        {
            if (binary == null) return null;
            foreach (var key in s_Registered.Keys)
                try
                {
                    var fi = new FileInfo(key);
                    if (fi.Exists && fi.Length == binary.Length && File.ReadAllBytes(key).SequenceEqual(binary)) return key;
                }
                catch (Exception) { }
            return null;
        }

        /// <summary>A copy of a registered bundle's file (saved elsewhere, downloaded) loads as that bundle.</summary>
        public static AssetBundle LoadFromFile(string path) => Open(s_Registered.ContainsKey(Key(path)) || !File.Exists(path) ? Key(path) : KeyOfBytes(File.ReadAllBytes(path)) ?? Key(path), path);
        /// <summary>
        /// crc is ignored in this stub. In Unity, a nonzero crc is checked against the bundle's
        /// content, and the load fails on a mismatch.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc) => LoadFromFile(path);
        /// <summary>
        /// offset is ignored in this stub, so the whole file is matched from its first byte. In
        /// Unity, the bundle is read starting at that byte offset in the file.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset) => LoadFromFile(path);
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => Async(() => LoadFromFile(path));
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) => LoadFromFileAsync(path);
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset) => LoadFromFileAsync(path);

        public static AssetBundle LoadFromMemory(byte[] binary) => Open(KeyOfBytes(binary) ?? "", "<memory>");
        /// <summary>
        /// crc is ignored here as well. Unity checks a nonzero crc against the bytes and fails on a
        /// mismatch.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc) => LoadFromMemory(binary);
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => Async(() => LoadFromMemory(binary));
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc) => LoadFromMemoryAsync(binary);

        public static AssetBundle LoadFromStream(Stream stream)
        {
            if (stream is FileStream fs) return LoadFromFile(fs.Name);
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            return LoadFromMemory(ms.ToArray());
        }
        public static AssetBundle LoadFromStream(Stream stream, uint crc) => LoadFromStream(stream);
        public static AssetBundleCreateRequest LoadFromStreamAsync(Stream stream) => Async(() => LoadFromStream(stream));
        public static AssetBundleCreateRequest LoadFromStreamAsync(Stream stream, uint crc) => LoadFromStreamAsync(stream);

        static AssetBundleCreateRequest Async(Func<AssetBundle> load)
        {
            var r = new AssetBundleCreateRequest();
            Engine.CompleteNextFrame(r, () => r.m_Bundle = load());
            return r;
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => s_Loaded.ToArray();
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (var b in s_Loaded.ToArray()) b.Unload(unloadAllObjects); }

        /// <summary>
        /// A registered bundle holds only the host's objects, so in this stub this is always false
        /// and GetAllScenePaths is always empty. In Unity, a bundle built from scenes gives true
        /// and lists its scene paths.
        /// </summary>
        public bool isStreamedSceneAssetBundle => false;
        public string[] GetAllAssetNames() => m_Assets?.Keys.Select(k => k.Replace('\\', '/').ToLowerInvariant()).ToArray() ?? new string[0];
        public string[] GetAllScenePaths() => new string[0];

        /// <summary>By full asset path or by file name without extension, ignoring case.</summary>
        IEnumerable<Object> Named(string name, Type type)
        {
            if (m_Assets == null) yield break;
            var n = (name ?? "").Replace('\\', '/').ToLowerInvariant();
            foreach (var kv in m_Assets)
            {
                var k = kv.Key.Replace('\\', '/').ToLowerInvariant();
                if ((k == n || Path.GetFileNameWithoutExtension(k) == n || Path.GetFileName(k) == n) && kv.Value && type.IsInstanceOfType(kv.Value))
                    yield return kv.Value;
            }
        }
        public bool Contains(string name) => Named(name, typeof(Object)).Any();

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type) => Named(name, type).FirstOrDefault();
        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetAsync<T>(string name) => LoadAssetAsync(name, typeof(T));
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => Request(() => Named(name, type).Take(1).ToArray());

        public Object[] LoadAssetWithSubAssets(string name) => LoadAssetWithSubAssets(name, typeof(Object));
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object => LoadAssetWithSubAssets(name, typeof(T)).Cast<T>().ToArray();
        public Object[] LoadAssetWithSubAssets(string name, Type type) => Named(name, type).ToArray();
        public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name) => LoadAssetWithSubAssetsAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetWithSubAssetsAsync<T>(string name) => LoadAssetWithSubAssetsAsync(name, typeof(T));
        public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name, Type type) => Request(() => Named(name, type).ToArray());

        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).Cast<T>().ToArray();
        public Object[] LoadAllAssets(Type type) => m_Assets?.Values.Where(o => o && type.IsInstanceOfType(o)).ToArray() ?? new Object[0];
        public AssetBundleRequest LoadAllAssetsAsync() => LoadAllAssetsAsync(typeof(Object));
        public AssetBundleRequest LoadAllAssetsAsync<T>() => LoadAllAssetsAsync(typeof(T));
        public AssetBundleRequest LoadAllAssetsAsync(Type type) => Request(() => LoadAllAssets(type));

        AssetBundleRequest Request(Func<Object[]> load)
        {
            var r = new AssetBundleRequest();
            Engine.CompleteNextFrame(r, () => { r.m_All = load(); r.m_Asset = r.m_All.FirstOrDefault(); });
            return r;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            s_Loaded.Remove(this);
            m_Assets = null;
            Engine.DestroyNow(this);
        }
    }
}

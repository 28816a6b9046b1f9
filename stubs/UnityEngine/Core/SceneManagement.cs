// Stands in for Unity's engine (no rendering): UnityEngine.SceneManagement. Scenes are registered by the host
// (EngineHost.RegisterScene: build index, name, and code that creates its objects, since scene files are not here).
// A load happens at the start of the next frame, as in Unity. Single mode destroys the objects of the loaded scenes
// (not those marked DontDestroyOnLoad) and fires sceneUnloaded; then the new scene's objects are created, get
// Awake/OnEnable, and activeSceneChanged and sceneLoaded fire; Start follows before the first Update.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        static int s_NextHandle;
        internal static readonly Dictionary<int, SceneData> s_All = new Dictionary<int, SceneData>();
        internal readonly int handle;
        internal string name;
        internal int buildIndex;
        internal bool isLoaded, loading, gone;
        internal readonly List<Transform> roots = new List<Transform>();

        internal SceneData(string name, int buildIndex)
        {
            handle = ++s_NextHandle;
            this.name = name; this.buildIndex = buildIndex;
            s_All[handle] = this;
        }
        internal static SceneData Get(int handle) => handle != 0 && s_All.TryGetValue(handle, out var d) ? d : null;
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        SceneData D => SceneData.Get(m_Handle);

        public int handle => m_Handle;
        public string name => D?.name;
        /// <summary>
        /// The path is built from the name under a fixed Assets/Scenes folder, and it is empty for
        /// scenes without a build index. Unity gives the scene asset's real path as stored in the
        /// build settings.
        /// </summary>
        public string path => D == null ? "" : D.buildIndex < 0 ? "" : "Assets/Scenes/" + D.name + ".unity";
        public int buildIndex => D?.buildIndex ?? -1;
        public bool isLoaded => D != null && D.isLoaded;
        public bool isDirty => false;
        public int rootCount => D?.roots.Count ?? 0;
        public bool IsValid() => D != null && !D.gone;
        public GameObject[] GetRootGameObjects() { var l = new List<GameObject>(); GetRootGameObjects(l); return l.ToArray(); }
        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            var d = D;
            if (d == null || !d.isLoaded) return;
            foreach (var t in d.roots) rootGameObjects.Add(t.m_GameObject);
        }

        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal sealed class BuildScene { internal string name; internal Action<Scene> populate; }
        sealed class Pending { internal int index; internal LoadSceneMode mode; internal AsyncOperation op; }

        internal static readonly SortedDictionary<int, BuildScene> s_Build = new SortedDictionary<int, BuildScene>();
        internal static readonly List<SceneData> s_Loaded = new List<SceneData>();
        internal static SceneData s_Active, s_DontDestroy, s_Populating;
        static readonly List<Pending> s_Pending = new List<Pending>();

        static SceneManager() { ResetAll(); }

        public static int sceneCount => s_Loaded.Count;
        /// <summary>
        /// This counts up to the highest registered index plus one, so a gap in the host's
        /// registrations still counts as a scene. For example, indices 0 and 3 give 4. Unity's
        /// build settings have no gaps, so its count equals the number of scenes listed.
        /// </summary>
        public static int sceneCountInBuildSettings { get { int n = 0; foreach (var k in s_Build.Keys) n = Math.Max(n, k + 1); return n; } }

        public static Scene GetActiveScene() => new Scene(s_Active.handle);
        public static bool SetActiveScene(Scene scene)
        {
            var d = SceneData.Get(scene.handle);
            if (d == null || !d.isLoaded || d == s_DontDestroy) return false;
            if (d == s_Active) return true;
            var old = s_Active; s_Active = d;
            Raise(() => activeSceneChanged?.Invoke(new Scene(old.handle), scene));
            return true;
        }
        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= s_Loaded.Count) throw new ArgumentException("Invalid scene index " + index);
            return new Scene(s_Loaded[index].handle);
        }
        public static Scene GetSceneByName(string name)
        {
            foreach (var d in s_Loaded) if (d.name == name || "Assets/Scenes/" + d.name + ".unity" == name) return new Scene(d.handle);
            return default;
        }
        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (var d in s_Loaded) if (d.buildIndex == buildIndex) return new Scene(d.handle);
            return default;
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Request(sceneBuildIndex, mode, null);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Request(IndexOf(sceneName), mode, null, sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
            => Request(sceneBuildIndex, mode, new AsyncOperation());
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
            => Request(IndexOf(sceneName), mode, new AsyncOperation(), sceneName);

        static int IndexOf(string sceneName)
        {
            foreach (var kv in s_Build)
                if (string.Equals(kv.Value.name, sceneName, StringComparison.OrdinalIgnoreCase) || "Assets/Scenes/" + kv.Value.name + ".unity" == sceneName) return kv.Key;
            return -1;
        }

        static AsyncOperation Request(int index, LoadSceneMode mode, AsyncOperation op, string name = null)
        {
            if (!s_Build.ContainsKey(index))
            {
                Debug.LogError(name != null
                    ? $"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded."
                    : $"Scene with build index: {index} couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            s_Pending.Add(new Pending { index = index, mode = mode, op = op });
            return op;
        }

        /// <summary>Frame start: performs the requested loads in order; an async load waiting for allowSceneActivation holds back those after it.</summary>
        internal static void ProcessPending()
        {
            while (s_Pending.Count > 0)
            {
                var p = s_Pending[0];
                if (p.op != null && !p.op.allowSceneActivation) { p.op.SetProgress(0.9f); return; }
                s_Pending.RemoveAt(0);
                Load(p.index, p.mode);
                p.op?.SetDone();
            }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            var bs = s_Build[index];
            var old = s_Active;
            if (mode == LoadSceneMode.Single)
                foreach (var d in s_Loaded.ToArray()) Unload(d);
            var scene = new SceneData(bs.name, index) { loading = true };
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single) s_Active = scene;
            var prevPopulating = s_Populating;
            s_Populating = scene;
            try { bs.populate?.Invoke(new Scene(scene.handle)); }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_Populating = prevPopulating; }
            scene.loading = false;
            scene.isLoaded = true;
            Time.s_LevelLoad = Time.s_Time;
            foreach (var r in scene.roots.ToArray()) Engine.Refresh(r.m_GameObject);
            if (mode == LoadSceneMode.Single && old != scene)
                Raise(() => activeSceneChanged?.Invoke(old != null && !old.gone ? new Scene(old.handle) : default, new Scene(scene.handle)));
            Raise(() => sceneLoaded?.Invoke(new Scene(scene.handle), mode));
        }

        static void Unload(SceneData d)
        {
            foreach (var r in d.roots.ToArray()) Engine.DestroyNow(r.m_GameObject);
            d.isLoaded = false;
            s_Loaded.Remove(d);
            Raise(() => sceneUnloaded?.Invoke(new Scene(d.handle)));
            d.gone = true;
        }

        static void Raise(Action a) => Engine.Protect(a, null);

        /// <summary>The scene a new GameObject goes to: the one being populated, else the active one.</summary>
        internal static SceneData Current => s_Populating ?? s_Active;

        internal static SceneData DontDestroyScene
        {
            get
            {
                if (s_DontDestroy == null || s_DontDestroy.gone) s_DontDestroy = new SceneData("DontDestroyOnLoad", -1) { isLoaded = true };
                return s_DontDestroy;
            }
        }

        /// <summary>Back to one empty, untitled active scene; registrations, pending loads and handlers are dropped.</summary>
        internal static void ResetAll()
        {
            s_Pending.Clear();
            s_Build.Clear();
            s_Loaded.Clear();
            SceneData.s_All.Clear();
            s_DontDestroy = null; s_Populating = null;
            s_Active = new SceneData("", -1) { isLoaded = true };
            s_Loaded.Add(s_Active);
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
    }
}

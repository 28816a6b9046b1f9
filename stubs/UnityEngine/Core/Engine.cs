// Stands in for Unity's engine (no rendering): the frame loop, MonoBehaviour messages, coroutines, Invoke timers,
// activation and destruction. EngineHost is the stand-in's own API for whoever plays Unity's player part.
//
// HOST API (stand-in only, not Unity's):
//   EngineHost.RegisterScene(int buildIndex, string name, Action<Scene> populate = null)
//       a scene of the build settings; populate creates its objects when SceneManager loads it. The engine starts
//       in an empty untitled scene (build index -1); the player loads the first scene with SceneManager.LoadScene(0).
//   EngineHost.RegisterResource(string path, Object asset)        what Resources.Load(path) gives back
//   EngineHost.RegisterAssetBundle(string path, IDictionary<string, Object> assets)
//       what AssetBundle.LoadFromFile(path) holds (LoadFromMemory/Stream match the bytes of the file at that path)
//   IDisposable EngineHost.CreatingAssets()   GameObjects created in this scope are prefab assets: in no scene, no messages
//   EngineHost.Step(int frames = 1)           runs frames (order below)
//   bool EngineHost.RunUntil(Func<bool> condition, int maxFrames = 10000)  steps until condition, quit or maxFrames
//   float EngineHost.FrameDeltaTime           game time per frame, default 1/60 s (Time.time advances by it * timeScale)
//   bool EngineHost.QuitRequested, int EngineHost.ExitCode       set once Application.Quit went through
//   IReadOnlyList<string> EngineHost.OpenedUrls                  Application.OpenURL calls
//   EngineHost.SetFocus(bool focused)         window focus change: Application.isFocused, OnApplicationFocus(bool)
//   Texture2D EngineHost.CursorTexture, Vector2 EngineHost.CursorHotspot  what Cursor.SetCursor set
//   bool EngineHost.LogToConsole              Debug output to stdout/stderr (default true)
//   EngineHost.Reset()                        destroys everything; resets time, input, scenes, registrations, handlers
//   Input.SetKey/SetMouseButton/SetMousePosition/SetMouseScrollDelta/SetAxis/ClearAxes/SetInputString/
//         SetCompositionString/SetTouchCount        input state (see Input.cs)
//
// A frame (Step): time and input advance; queued main-thread work runs; requested scene loads happen; the first frame
// after the start or a Reset calls the [RuntimeInitializeOnLoadMethod] methods of the loaded assemblies; asynchronous
// operations due complete; pending Start; FixedUpdate (as many fixed steps as game time allows, WaitForFixedUpdate
// after each); Start; Update; Invoke timers; coroutines (yield null, WaitForSeconds, AsyncOperation, ...); Start;
// LateUpdate; WaitForEndOfFrame coroutines; Destroy. Awake (and OnEnable) run when a component is added to an active
// GameObject, or when it first becomes active. Exceptions from messages and coroutines are logged, as Unity does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<string> s_Urls = new List<string>();

        public static void RegisterScene(int buildIndex, string name, Action<Scene> populate = null)
            => SceneManager.s_Build[buildIndex] = new SceneManager.BuildScene { name = name, populate = populate };
        public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);
        public static void RegisterAssetBundle(string path, IDictionary<string, Object> assets) => AssetBundle.Register(path, assets);

        public static IDisposable CreatingAssets() { Engine.s_AssetScope++; return new Scope(); }
        sealed class Scope : IDisposable { bool done; public void Dispose() { if (!done) { done = true; Engine.s_AssetScope--; } } }

        public static float FrameDeltaTime { get; set; } = 1f / 60f;
        public static bool QuitRequested { get; internal set; }
        public static int ExitCode { get; internal set; }
        public static IReadOnlyList<string> OpenedUrls => s_Urls;
        public static Texture2D CursorTexture { get; internal set; }
        public static Vector2 CursorHotspot { get; internal set; }
        public static bool LogToConsole { get; set; } = true;

        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Engine.Frame(); }

        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                if (QuitRequested) break;
                Engine.Frame();
            }
            return condition();
        }

        public static void SetFocus(bool focused)
        {
            Engine.s_MainThread = Thread.CurrentThread;
            if (Application.s_Focused == focused) return;
            Application.s_Focused = focused;
            Application.RaiseFocusChanged(focused);
            Engine.Broadcast("OnApplicationFocus", focused, true);
        }

        public static void Reset() => Engine.Reset();
    }

    internal static class Engine
    {
        internal enum Wait { None, Frame, Seconds, EndOfFrame, Fixed, Async, Coroutine }

        [ThreadStatic] internal static GameObject s_NewOwner;
        internal static int s_AssetScope;
        internal static Thread s_MainThread = Thread.CurrentThread;
        internal static bool s_InFrame;
        static long s_Seq;
        static int s_Phase;

        static readonly ConcurrentQueue<Action> s_MainQueue = new ConcurrentQueue<Action>();
        static readonly List<Component> s_Scripts = new List<Component>();
        static bool s_ScriptsDirty;
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly List<KeyValuePair<int, Action>> s_DueOps = new List<KeyValuePair<int, Action>>();
        internal static readonly List<Transform> s_AssetRoots = new List<Transform>();
        static readonly HashSet<Object> s_Destroying = new HashSet<Object>();

        sealed class InvokeEntry { internal MonoBehaviour mb; internal string name; internal double time; internal float rate; internal bool dead; }

        // ---- threads -----------------------------------------------------------------------------------------
        internal static bool OnMainThread => Thread.CurrentThread == s_MainThread;
        internal static void RunOnMainThread(Action a) { if (OnMainThread) a(); else s_MainQueue.Enqueue(a); }

        internal static void Protect(Action a, Object context)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e, context); }
        }

        /// <summary>Runs `finish` then completes the operation at the start of the next frame, as Unity's loads do.</summary>
        internal static void CompleteNextFrame(AsyncOperation op, Action finish)
            => s_DueOps.Add(new KeyValuePair<int, Action>(Time.frameCount, () => { Protect(finish, null); op.SetDone(); }));

        internal static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        // ---- messages ----------------------------------------------------------------------------------------
        sealed class Info
        {
            internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;
            internal int order;
            internal bool loop;
        }
        static readonly Dictionary<Type, Info> s_Info = new Dictionary<Type, Info>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> s_Methods = new Dictionary<(Type, string, Type), MethodInfo>();

        static Info InfoOf(Type t)
        {
            if (s_Info.TryGetValue(t, out var i)) return i;
            i = new Info
            {
                Awake = FindMessage(t, "Awake"), OnEnable = FindMessage(t, "OnEnable"), Start = FindMessage(t, "Start"),
                Update = FindMessage(t, "Update"), LateUpdate = FindMessage(t, "LateUpdate"), FixedUpdate = FindMessage(t, "FixedUpdate"),
                OnDisable = FindMessage(t, "OnDisable"), OnDestroy = FindMessage(t, "OnDestroy"),
                order = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0,
            };
            i.loop = i.Start != null || i.Update != null || i.LateUpdate != null || i.FixedUpdate != null;
            return s_Info[t] = i;
        }

        internal static MethodInfo FindMessage(Type t, string name) => FindMessage(t, name, null, false);

        /// <summary>The most derived instance method of that name, of any visibility, taking no argument or (if allowed) one that fits arg.</summary>
        internal static MethodInfo FindMessage(Type type, string name, object arg, bool allowArg)
        {
            var key = (type, name, allowArg ? (arg?.GetType() ?? typeof(void)) : null);
            if (s_Methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) { found = m; break; }
                    if (allowArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { found = m; break; }
                }
            return s_Methods[key] = found;
        }

        static object Call(Object target, MethodInfo m, params object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (Exception e) { Debug.LogException(e, target); }
            return null;
        }

        /// <summary>SendMessage: every MonoBehaviour of the object that has the method; true if any had it.</summary>
        internal static bool SendMessage(GameObject go, string name, object arg)
        {
            bool any = false;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                var m = FindMessage(c.GetType(), name, arg, true);
                if (m == null) continue;
                any = true;
                Call(c, m, arg);
            }
            return any;
        }

        /// <summary>Engine notifications (OnTransformParentChanged, ...) to the awake, enabled components of an active object.</summary>
        internal static void SendToActive(GameObject go, string name)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
                if (c.m_Awoken && !c.m_Destroyed && (!(c is Behaviour b) || b.m_Enabled)) Call(c, FindMessage(c.GetType(), name));
        }
        static void SendToActiveTree(GameObject go, string name)
        {
            SendToActive(go, name);
            foreach (var ch in go.transform.m_Children.ToArray()) SendToActiveTree(ch.m_GameObject, name);
        }

        /// <summary>A message with one argument to the MonoBehaviours of every active object of the loaded scenes.</summary>
        internal static void Broadcast(string name, object arg, bool enabledOnly)
        {
            foreach (var go in AllSceneObjects(false))
                foreach (var c in go.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || !c.m_Awoken || c.m_Destroyed || (enabledOnly && !mb.m_Enabled)) continue;
                    var m = FindMessage(c.GetType(), name, arg, arg != null);
                    if (m != null) Call(c, m, arg);
                }
        }

        // ---- components and activation -----------------------------------------------------------------------
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
            {
                Debug.LogError($"AddComponent asking for invalid type '{type}'.");
                return null;
            }
            if (go == null || go.m_Destroyed) return null;
            if (type == typeof(RectTransform)) return ToRectTransform(go);
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            foreach (var dt in DisallowingTypes(type))
                if (go.GetComponent(dt) != null)
                {
                    Debug.LogWarning($"The component {type.Name} can't be added to '{go.m_Name}' because it already contains the same component.");
                    return null;
                }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && go.GetComponent(req) == null && (req != typeof(Transform)))
                        if (req.IsAbstract) Debug.LogError($"Can't add component '{type.Name}' because it requires the abstract '{req.Name}'.");
                        else AddComponent(go, req);
            var c = Create(go, type);
            if (c == null) return null;
            go.m_Components.Add(c);
            SerializedCopy.FillDefaults(c);
            Register(c);
            if (go.activeInHierarchy) ApplyState(c);
            return c;
        }

        static IEnumerable<Type> DisallowingTypes(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                if (t.IsDefined(typeof(DisallowMultipleComponent), false)) yield return t;
        }

        internal static Component Create(GameObject go, Type type)
        {
            var prev = s_NewOwner;
            s_NewOwner = go;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                c.m_GameObject = go;
                c.m_Seq = ++s_Seq;
                return c;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            catch (MissingMethodException e) { Debug.LogException(e); return null; }
            finally { s_NewOwner = prev; }
        }

        /// <summary>As Unity does when a UI component is added: the Transform is replaced by a RectTransform, keeping place and children.</summary>
        static RectTransform ToRectTransform(GameObject go)
        {
            var old = go.transform;
            if (old is RectTransform r) return r;
            var rt = new RectTransform { m_GameObject = go, m_Seq = ++s_Seq };
            rt.m_LocalRotation = old.m_LocalRotation; rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            rt.m_Children.AddRange(old.m_Children);
            foreach (var ch in rt.m_Children) ch.m_Parent = rt;
            var siblings = old.Siblings;
            if (siblings != null) siblings[siblings.IndexOf(old)] = rt;
            go.m_Components[0] = rt;
            rt.localPosition = old.m_LocalPosition;
            old.m_Destroyed = true;
            return rt;
        }

        static void Register(Component c)
        {
            if (c is Transform || c.m_Registered) return;
            c.m_Registered = true;
            var info = InfoOf(c.GetType());
            if (!info.loop) return;
            c.m_Update = Bind(c, info.Update);
            c.m_LateUpdate = Bind(c, info.LateUpdate);
            c.m_FixedUpdate = Bind(c, info.FixedUpdate);
            s_Scripts.Add(c);
            s_ScriptsDirty = true;
        }

        internal static void RegisterClone(Component c) => Register(c);

        static Action Bind(Component c, MethodInfo m)
        {
            if (m == null) return null;
            if (m.ReturnType == typeof(void))
                try { return (Action)Delegate.CreateDelegate(typeof(Action), c, m); } catch (ArgumentException) { }
            return () => m.Invoke(c, null);
        }

        /// <summary>Brings every component of the object and its children in line with its active state (Awake, OnEnable, OnDisable).</summary>
        internal static void Refresh(GameObject go)
        {
            if (go == null || go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray()) ApplyState(c);
            foreach (var ch in go.transform.m_Children.ToArray()) Refresh(ch.m_GameObject);
        }

        internal static void RefreshComponent(Component c)
        {
            if (c.m_GameObject != null && (c.m_Awoken || c.m_GameObject.activeInHierarchy)) ApplyState(c);
        }

        static void ApplyState(Component c)
        {
            if (c.m_Destroyed || c is Transform) return;
            var go = c.m_GameObject;
            var info = InfoOf(c.GetType());
            if (go.activeInHierarchy)
            {
                if (!c.m_Awoken)
                {
                    c.m_Awoken = true;
                    Call(c, info.Awake);
                    if (c.m_Destroyed || !go.activeInHierarchy) return;
                }
                bool enabled = !(c is Behaviour b) || b.m_Enabled;
                if (enabled && !c.m_EnabledReported) { c.m_EnabledReported = true; Call(c, info.OnEnable); }
                else if (!enabled && c.m_EnabledReported) { c.m_EnabledReported = false; Call(c, info.OnDisable); }
            }
            else
            {
                if (c.m_EnabledReported) { c.m_EnabledReported = false; Call(c, info.OnDisable); }
                if (c is MonoBehaviour mb && mb.m_RunningCoroutines > 0) StopCoroutines(mb, _ => true);
            }
        }

        internal static void AwakeScriptable(ScriptableObject so)
        {
            ScriptableObject.s_Live.Add(so);
            var t = so.GetType();
            Call(so, FindMessage(t, "Awake"));
            if (!so.m_Destroyed) Call(so, FindMessage(t, "OnEnable"));
        }

        // ---- hierarchy ---------------------------------------------------------------------------------------
        internal static SceneData SceneForNewObjects => s_AssetScope > 0 ? null : SceneManager.Current;
        internal static List<Transform> RootList(SceneData s) => s != null ? s.roots : s_AssetRoots;

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            go.m_Scene = scene;
            RootList(scene).Add(go.transform);
        }

        static void SetScene(Transform t, SceneData s)
        {
            t.m_GameObject.m_Scene = s;
            foreach (var c in t.m_Children) SetScene(c, s);
        }

        /// <summary>Moves t under p (or to the roots of its scene) without any message.</summary>
        internal static void Relink(Transform t, Transform p, int index = -1)
        {
            var scene = p != null ? p.m_GameObject.m_Scene : t.m_GameObject.m_Scene;
            t.Siblings?.Remove(t);
            t.m_Parent = p;
            var list = p != null ? p.m_Children : RootList(scene);
            if (index < 0 || index > list.Count) list.Add(t); else list.Insert(index, t);
            SetScene(t, scene);
        }

        /// <summary>Moves a root object to another scene (null: become an asset).</summary>
        internal static void MoveRoot(GameObject go, SceneData scene)
        {
            var t = go.transform;
            if (t.m_Parent != null) return;
            RootList(go.m_Scene).Remove(t);
            RootList(scene).Add(t);
            SetScene(t, scene);
        }

        internal static void SetParent(Transform t, Transform p, bool worldStays)
        {
            if (t == null || t.m_GameObject == null || t.m_Destroyed) return;
            if (p != null && p.IsChildOf(t)) { Debug.LogError($"Can't set '{p.name}' as the parent of '{t.name}': it is a child of it."); return; }
            if (t.m_Parent == p) return;
            var oldParent = t.m_Parent;
            Vector3 wp = default, ws = default; Quaternion wr = default;
            if (worldStays) { wp = t.position; wr = t.rotation; ws = t.lossyScale; }
            Relink(t, p);
            if (worldStays)
            {
                t.rotation = wr;
                var ps = p != null ? p.lossyScale : Vector3.one;
                t.localScale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
                t.position = wp;
            }
            t.hasChanged = true;
            Refresh(t.m_GameObject);
            SendToActiveTree(t.m_GameObject, "OnTransformParentChanged");
            if (oldParent != null) SendToActive(oldParent.m_GameObject, "OnTransformChildrenChanged");
            if (p != null) SendToActive(p.m_GameObject, "OnTransformChildrenChanged");
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go == null || go.m_Destroyed) return;
            if (go.transform.m_Parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            if (go.m_Scene == null || go.m_Scene == SceneManager.s_DontDestroy) return;
            MoveRoot(go, SceneManager.DontDestroyScene);
        }

        /// <summary>Objects of the loaded scenes (and the DontDestroyOnLoad one), depth first.</summary>
        internal static List<GameObject> AllSceneObjects(bool includeInactive)
        {
            var list = new List<GameObject>();
            void Walk(Transform t)
            {
                var go = t.m_GameObject;
                if (!includeInactive && !go.m_ActiveSelf) return;
                list.Add(go);
                foreach (var c in t.m_Children) Walk(c);
            }
            var scenes = new List<SceneData>(SceneManager.s_Loaded);
            if (SceneManager.s_DontDestroy != null) scenes.Add(SceneManager.s_DontDestroy);
            foreach (var s in scenes) if (!s.loading) foreach (var r in s.roots) Walk(r);
            return list;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive, bool withAssets)
        {
            var result = new List<Object>();
            void Add(GameObject go)
            {
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var c in go.m_Components) if (type.IsInstanceOfType(c)) result.Add(c);
            }
            foreach (var go in AllSceneObjects(includeInactive)) Add(go);
            if (withAssets)
            {
                void Walk(Transform t) { Add(t.m_GameObject); foreach (var c in t.m_Children) Walk(c); }
                foreach (var r in s_AssetRoots.ToArray()) Walk(r);
            }
            foreach (var so in ScriptableObject.s_Live) if (type.IsInstanceOfType(so) && !result.Contains(so)) result.Add(so);
            return result;
        }

        // ---- destruction -------------------------------------------------------------------------------------
        internal static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + Math.Max(0f, t)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed || !s_Destroying.Add(obj)) return;
            try
            {
                switch (obj)
                {
                    case GameObject go: DestroyGameObject(go); break;
                    case Transform _: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
                    case Component c: DestroyComponent(c); break;
                    case ScriptableObject so:
                        Call(so, FindMessage(so.GetType(), "OnDisable"));
                        Call(so, FindMessage(so.GetType(), "OnDestroy"));
                        so.m_Destroyed = true;
                        ScriptableObject.s_Live.Remove(so);
                        break;
                    default: obj.m_Destroyed = true; break;
                }
            }
            finally { s_Destroying.Remove(obj); }
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            void Collect(GameObject g) { all.Add(g); foreach (var ch in g.transform.m_Children) Collect(ch.m_GameObject); }
            Collect(go);
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c.m_EnabledReported) { c.m_EnabledReported = false; Call(c, InfoOf(c.GetType()).OnDisable); }
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c.m_Awoken && !c.m_Destroyed) Call(c, InfoOf(c.GetType()).OnDestroy);
            var t = go.transform;
            if (t != null) t.Siblings?.Remove(t);
            foreach (var g in all)
            {
                foreach (var c in g.m_Components) Forget(c);
                g.m_Components.Clear();
                g.m_Destroyed = true;
            }
            if (t != null && t.m_Parent != null) SendToActive(t.m_Parent.m_GameObject, "OnTransformChildrenChanged");
        }

        static void DestroyComponent(Component c)
        {
            var info = InfoOf(c.GetType());
            if (c.m_EnabledReported) { c.m_EnabledReported = false; Call(c, info.OnDisable); }
            if (c.m_Awoken) Call(c, info.OnDestroy);
            c.m_GameObject?.m_Components.Remove(c);
            Forget(c);
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c.m_Registered) s_ScriptsDirty = true;
            if (c is MonoBehaviour mb)
            {
                if (mb.m_RunningCoroutines > 0) StopCoroutines(mb, _ => true);
                CancelInvoke(mb, null);
            }
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = s_PendingDestroy.Where(p => Time.s_Time + 1e-6 >= p.Value).ToList();
                if (due.Count == 0) return;
                s_PendingDestroy.RemoveAll(p => due.Contains(p));
                foreach (var p in due) DestroyNow(p.Key);
            }
        }

        // ---- coroutines --------------------------------------------------------------------------------------
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!", mb);
                return null;
            }
            var c = new Coroutine(mb, routine, methodName);
            s_Coroutines.Add(c);
            mb.m_RunningCoroutines++;
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.phaseStamp = s_Phase;
            c.wait = Wait.None;
            c.waitObject = null;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c.owner); Finish(c); return; }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                c.waitFrame = Time.frameCount;
                switch (top.Current)
                {
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    case Coroutine other: if (other.done) continue; c.wait = Wait.Coroutine; c.waitObject = other; return;
                    case WaitForSeconds w: c.wait = Wait.Seconds; c.waitUntil = Time.time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: c.wait = Wait.EndOfFrame; return;
                    case WaitForFixedUpdate _: c.wait = Wait.Fixed; return;
                    case AsyncOperation op: c.wait = Wait.Async; c.waitObject = op; return;
                    default: c.wait = Wait.Frame; return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            if (c.done) return;
            c.done = true;
            c.owner.m_RunningCoroutines--;
            s_Coroutines.Remove(c);
            foreach (var w in s_Coroutines.ToArray())
                if (!w.done && w.wait == Wait.Coroutine && w.waitObject == c) Advance(w);
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (var c in s_Coroutines.ToArray()) if (c.owner == mb && !c.done && which(c)) Finish(c);
        }

        static void RunCoroutines(Wait phase)
        {
            s_Phase++;
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.done || c.phaseStamp == s_Phase) continue;
                if (c.owner.m_Destroyed) { Finish(c); continue; }
                bool later = Time.frameCount > c.waitFrame;
                bool ready;
                switch (c.wait)
                {
                    case Wait.Frame: ready = phase == Wait.Frame && later; break;
                    case Wait.Seconds: ready = phase == Wait.Frame && later && Time.s_Time + 1e-5 >= c.waitUntil; break;
                    case Wait.Async: ready = phase == Wait.Frame && later && ((AsyncOperation)c.waitObject).isDone; break;
                    case Wait.EndOfFrame: ready = phase == Wait.EndOfFrame; break;
                    case Wait.Fixed: ready = phase == Wait.Fixed; break;
                    default: ready = false; break;
                }
                if (ready) Advance(c);
            }
        }

        // ---- Invoke timers -----------------------------------------------------------------------------------
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
            => s_Invokes.Add(new InvokeEntry { mb = mb, name = name, time = Time.s_Time + time, rate = rate });
        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            foreach (var e in s_Invokes) if (e.mb == mb && (name == null || e.name == name)) e.dead = true;
            s_Invokes.RemoveAll(e => e.dead);
        }
        internal static bool IsInvoking(MonoBehaviour mb, string name) => s_Invokes.Any(e => !e.dead && e.mb == mb && (name == null || e.name == name));

        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (e.dead) continue;
                if (e.mb.m_Destroyed) { e.dead = true; continue; }
                if (Time.s_Time + 1e-5 < e.time) continue;
                if (e.rate > 0) e.time += e.rate; else e.dead = true;
                var m = FindMessage(e.mb.GetType(), e.name);
                if (m == null) Debug.LogError($"Trying to Invoke method: {e.mb.GetType().Name}.{e.name} couldn't be called.", e.mb);
                else Call(e.mb, m);
            }
            s_Invokes.RemoveAll(e => e.dead);
        }

        // ---- the frame ---------------------------------------------------------------------------------------
        static Component[] Scripts()
        {
            if (s_ScriptsDirty)
            {
                s_Scripts.RemoveAll(c => c.m_Destroyed);
                // Scripts run in DefaultExecutionOrder order, and scripts with the same order run
                // in the order they were created. Only that attribute is read here. Unity also
                // applies the Script Execution Order from the project settings, and it promises no
                // order between scripts that tie.
                s_Scripts.Sort((a, b) => { int o = InfoOf(a.GetType()).order.CompareTo(InfoOf(b.GetType()).order); return o != 0 ? o : a.m_Seq.CompareTo(b.m_Seq); });
                s_ScriptsDirty = false;
            }
            return s_Scripts.ToArray();
        }

        static bool Runnable(Component c)
            => !c.m_Destroyed && c.m_Awoken && (!(c is Behaviour b) || b.m_Enabled) && c.m_GameObject != null && c.m_GameObject.activeInHierarchy;

        static void RunStarts()
        {
            foreach (var c in Scripts())
            {
                if (c.m_Started || !Runnable(c)) continue;
                c.m_Started = true;
                var r = Call(c, InfoOf(c.GetType()).Start);
                if (r is IEnumerator e && c is MonoBehaviour mb && !mb.m_Destroyed) StartCoroutine(mb, e, "Start");
            }
        }

        static void RunLoop(Func<Component, Action> pick)
        {
            foreach (var c in Scripts())
            {
                var a = pick(c);
                if (a != null && c.m_Started && Runnable(c)) Protect(a, c);
            }
        }

        static void DrainMainQueue()
        {
            int n = s_MainQueue.Count;
            while (n-- > 0 && s_MainQueue.TryDequeue(out var a)) Protect(a, null);
        }

        static bool s_Initialized;

        static void RunInitializeOnLoadMethods()
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine")))
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var m in types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                    if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)) Protect(() => m.Invoke(null, null), null);
            }
        }

        internal static void Frame()
        {
            if (s_InFrame) throw new InvalidOperationException("EngineHost.Step cannot be called from inside a frame.");
            s_MainThread = Thread.CurrentThread;
            s_InFrame = true;
            try
            {
                Time.BeginFrame(EngineHost.FrameDeltaTime);
                Input.BeginFrame();
                DrainMainQueue();
                SceneManager.ProcessPending();
                if (!s_Initialized) { s_Initialized = true; RunInitializeOnLoadMethods(); }
                var due = s_DueOps.Where(p => p.Key < Time.frameCount).ToList();
                s_DueOps.RemoveAll(p => p.Key < Time.frameCount);
                foreach (var p in due) p.Value();
                RunStarts();
                while (Time.s_Fixed + Time.fixedDeltaTime <= Time.s_Time + 1e-6)
                {
                    Time.s_Fixed += Time.fixedDeltaTime;
                    Time.s_InFixed = true;
                    try { RunStarts(); RunLoop(c => c.m_FixedUpdate); RunCoroutines(Wait.Fixed); }
                    finally { Time.s_InFixed = false; }
                }
                RunStarts();
                RunLoop(c => c.m_Update);
                RunInvokes();
                RunCoroutines(Wait.Frame);
                RunStarts();
                RunLoop(c => c.m_LateUpdate);
                // WaitForEndOfFrame coroutines resume straight after LateUpdate here, since no
                // frame is rendered. In Unity they resume only once the frame has been rendered.
                RunCoroutines(Wait.EndOfFrame);
                // Objects given to Destroy without a delay are removed only now, after the
                // WaitForEndOfFrame coroutines, so those coroutines still find them alive. Unity
                // destroys them before rendering, and so before such coroutines resume.
                ProcessDestroys();
            }
            finally { s_InFrame = false; Time.s_InFixed = false; }
        }

        internal static void Reset()
        {
            s_MainThread = Thread.CurrentThread;
            var scenes = new List<SceneData>(SceneManager.s_Loaded);
            if (SceneManager.s_DontDestroy != null) scenes.Add(SceneManager.s_DontDestroy);
            foreach (var s in scenes) foreach (var r in s.roots.ToArray()) DestroyNow(r.m_GameObject);
            foreach (var r in s_AssetRoots.ToArray()) DestroyNow(r.m_GameObject);
            foreach (var so in ScriptableObject.s_Live.ToArray()) DestroyNow(so);
            s_AssetRoots.Clear();
            ScriptableObject.s_Live.Clear();
            s_Scripts.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_PendingDestroy.Clear(); s_DueOps.Clear(); s_Destroying.Clear();
            while (s_MainQueue.TryDequeue(out _)) { }
            s_AssetScope = 0;
            s_Initialized = false;
            s_InFrame = false;
            SceneManager.ResetAll();
            Resources.ResetAll();
            AssetBundle.ResetAll();
            Time.ResetAll();
            Input.ResetAll();
            Screen.ResetAll();
            Cursor.ResetAll();
            Application.ResetAll();
            PlayerPrefs.ResetAll();
            EngineHost.QuitRequested = false;
            EngineHost.ExitCode = 0;
            EngineHost.CursorTexture = null;
            EngineHost.CursorHotspot = default;
            EngineHost.s_Urls.Clear();
            EngineHost.FrameDeltaTime = 1f / 60f;
        }
    }
}

// Stands in for Unity's engine (no rendering): GameObject, a named, tagged node holding components, the first of
// which is its Transform (or RectTransform). New objects go to the active scene; inside EngineHost.CreatingAssets()
// they are prefab assets, outside any scene, and get no messages until instantiated.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene;
        string m_Tag = "Untagged";
        int m_Layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            m_Name = name ?? "";
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            var t = rect ? new RectTransform() : Transform.Create();
            t.m_GameObject = this;
            m_Components.Add(t);
            Engine.AddRoot(this, Engine.SceneForNewObjects);
            if (components != null)
                foreach (var c in components) if (c != typeof(RectTransform) && c != typeof(Transform)) AddComponent(c);
        }

        internal GameObject(string name, bool rect, SceneData scene)
        {
            m_Name = name ?? "";
            var t = rect ? new RectTransform() : Transform.Create();
            t.m_GameObject = this;
            m_Components.Add(t);
            Engine.AddRoot(this, scene);
        }

        public Transform transform => m_Components.Count > 0 ? (Transform)m_Components[0] : null;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        /// <summary>Active itself and all its parents, and in a loaded scene (prefab assets are not).</summary>
        public bool activeInHierarchy => ActiveInTree && RootScene != null && !RootScene.loading && !m_Destroyed;
        internal bool ActiveInTree
        {
            get { for (var t = transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false; return true; }
        }
        internal SceneData RootScene => m_Scene;
        public bool isStatic { get; set; }
        public int layer { get => m_Layer; set { if (value < 0 || value > 31) Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]"); else m_Layer = value; } }
        /// <summary>
        /// Any string is accepted as a tag here, and null or empty is stored as "Untagged"; Unity
        /// accepts only tags defined in the project.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        /// <summary>
        /// A plain string comparison, so a tag not defined in the project just gives false here,
        /// whereas Unity reports such a tag as an error.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;
        public Scene scene => m_Scene == null ? default : new Scene(m_Scene.handle);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            m_ActiveSelf = value;
            Engine.Refresh(this);
        }

        // ---- components --------------------------------------------------------------------------------------
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_Components) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }

        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_Components) if (c is T t) results.Add(t);
        }
        public Component[] GetComponents(Type type) => Collect(type, false, false).ToArray();
        public void GetComponents(Type type, List<Component> results) { results.Clear(); results.AddRange(Collect(type, false, false)); }

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (var c in Collect(type, true, includeInactive)) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (var c in Collect(typeof(T), true, includeInactive)) results.Add((T)(object)c);
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Collect(type, true, includeInactive).ToArray();

        public T GetComponentInParent<T>(bool includeInactive = false) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            foreach (var c in CollectUp(type, includeInactive)) return c;
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { var l = new List<T>(); GetComponentsInParent(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (var c in CollectUp(typeof(T), includeInactive)) results.Add((T)(object)c);
        }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) => CollectUp(type, includeInactive).ToArray();

        /// <summary>Depth first from this object; inactive objects are skipped unless includeInactive.</summary>
        List<Component> Collect(Type type, bool children, bool includeInactive)
        {
            var list = new List<Component>();
            void Walk(GameObject go)
            {
                if (!includeInactive && children && !go.ActiveInTree) return;
                foreach (var c in go.m_Components) if (type.IsInstanceOfType(c)) list.Add(c);
                if (children) foreach (var ch in go.transform.m_Children) Walk(ch.m_GameObject);
            }
            Walk(this);
            return list;
        }

        List<Component> CollectUp(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            for (var t = transform; t != null; t = t.m_Parent)
            {
                var go = t.m_GameObject;
                if (!includeInactive && !go.ActiveInTree) continue;
                foreach (var c in go.m_Components) if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return list;
        }

        // ---- messages ----------------------------------------------------------------------------------------
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (var t = transform; t != null; t = t.m_Parent) any |= Engine.SendMessage(t.m_GameObject, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            void Walk(GameObject go)
            {
                if (!go.activeInHierarchy) return;
                any |= Engine.SendMessage(go, methodName, parameter);
                foreach (var ch in go.transform.m_Children.ToArray()) Walk(ch.m_GameObject);
            }
            Walk(this);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError($"BroadcastMessage {methodName} has no receiver!");
        }

        // ---- find --------------------------------------------------------------------------------------------
        /// <summary>An active object by name, or by path "a/b" ("/a/b" from a root).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in Engine.AllSceneObjects(false))
            {
                var t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 1; i >= 0; i--, t = t?.m_Parent)
                    if (t == null || t.m_GameObject.m_Name != parts[i]) { ok = false; break; }
                if (ok && (!rooted || t == null)) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // Tags are matched as plain strings, so a tag not defined in the project gives null
            // here, unlike Unity, which throws a UnityException for it.
            foreach (var go in Engine.AllSceneObjects(false)) if (go.m_Tag == tag) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag gives an empty array in this stub, while Unity throws a
            // UnityException.
            var l = new List<GameObject>();
            foreach (var go in Engine.AllSceneObjects(false)) if (go.m_Tag == tag) l.Add(go);
            return l.ToArray();
        }

        /// <summary>A GameObject named after the primitive with a MeshFilter holding its mesh, a MeshRenderer and a collider.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            PrimitiveFactory.Fill(go, type);
            return go;
        }
    }
}

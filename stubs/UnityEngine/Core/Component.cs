// Stands in for Unity's engine (no rendering): Component, Behaviour, MonoBehaviour and ScriptableObject.
// Messages (Awake, OnEnable, Start, Update, ...) are found by name through reflection and called by the frame loop
// in Engine.cs; coroutines and Invoke timers run there too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_Started, m_EnabledReported, m_Registered;
        internal long m_Seq;
        internal Action m_Update, m_LateUpdate, m_FixedUpdate;

        public Component() { m_GameObject = Engine.s_NewOwner; }

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public string tag { get => m_GameObject?.tag; set { if (m_GameObject != null) m_GameObject.tag = value; } }
        public bool CompareTag(string tag) => m_GameObject != null && m_GameObject.CompareTag(tag);

        public T GetComponent<T>() => m_GameObject != null ? m_GameObject.GetComponent<T>() : default;
        public Component GetComponent(Type type) => m_GameObject?.GetComponent(type);
        public Component GetComponent(string type) => m_GameObject?.GetComponent(type);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public T[] GetComponents<T>() => m_GameObject?.GetComponents<T>() ?? new T[0];
        public void GetComponents<T>(List<T> results) { results.Clear(); m_GameObject?.GetComponents(results); }
        public Component[] GetComponents(Type type) => m_GameObject?.GetComponents(type) ?? new Component[0];
        public void GetComponents(Type type, List<Component> results) { results.Clear(); m_GameObject?.GetComponents(type, results); }
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject != null ? m_GameObject.GetComponentInChildren<T>(includeInactive) : default;
        public Component GetComponentInChildren(Type t, bool includeInactive = false) => m_GameObject?.GetComponentInChildren(t, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject?.GetComponentsInChildren<T>(includeInactive) ?? new T[0];
        public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); m_GameObject?.GetComponentsInChildren(false, results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); m_GameObject?.GetComponentsInChildren(includeInactive, result); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => m_GameObject?.GetComponentsInChildren(t, includeInactive) ?? new Component[0];
        public T GetComponentInParent<T>(bool includeInactive = false) => m_GameObject != null ? m_GameObject.GetComponentInParent<T>(includeInactive) : default;
        public Component GetComponentInParent(Type t, bool includeInactive = false) => m_GameObject?.GetComponentInParent(t, includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_GameObject?.GetComponentsInParent<T>(includeInactive) ?? new T[0];
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { results.Clear(); m_GameObject?.GetComponentsInParent(includeInactive, results); }
        public Component[] GetComponentsInParent(Type t, bool includeInactive = false) => m_GameObject?.GetComponentsInParent(t, includeInactive) ?? new Component[0];

        public void SendMessage(string methodName) => m_GameObject?.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_GameObject?.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => m_GameObject?.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_GameObject?.SendMessage(methodName, value, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => m_GameObject?.SendMessageUpwards(methodName, value, options);
        public void BroadcastMessage(string methodName) => m_GameObject?.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => m_GameObject?.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => m_GameObject?.BroadcastMessage(methodName, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => m_GameObject?.BroadcastMessage(methodName, parameter, options);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        /// <summary>Switching calls OnEnable/OnDisable when the GameObject is active, as in Unity.</summary>
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; Engine.RefreshComponent(this); }
        }
        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal int m_RunningCoroutines;

        public bool useGUILayout { get; set; } = true;

        public static void print(object message) => Debug.Log(message);

        // ---- coroutines --------------------------------------------------------------------------------------
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Engine.StartCoroutine(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMessage(GetType(), methodName, value, true);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
                return null;
            }
            var it = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Engine.StartCoroutine(this, it, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.routine == routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.methodName == methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        // ---- Invoke timers (game time) -----------------------------------------------------------------------
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0.00001f && repeatRate != 0f) throw new UnityException("Invoke repeat rate has to be larger than 0.00001F)");
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }
        public void CancelInvoke() => Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
        public bool IsInvoking() => Engine.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
    }

    /// <summary>A data object outside any scene; CreateInstance calls Awake and OnEnable, Destroy OnDisable and OnDestroy.</summary>
    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> s_Live = new List<ScriptableObject>();

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var t in Engine.SafeTypes(asm))
                    if ((t.Name == className || t.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            Debug.LogError($"Instance of {className} couldn't be created because there is no script with that name.");
            return null;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type.IsAbstract) { Debug.LogError($"Instance of {type.Name} couldn't be created because it is abstract."); return null; }
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedCopy.FillDefaults(so);
            Engine.AwakeScriptable(so);
            return so;
        }
    }
}

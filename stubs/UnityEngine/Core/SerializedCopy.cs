// Stands in for Unity's engine (no rendering): what Unity's serializer does for Instantiate and for loaded objects.
// Instantiate copies a GameObject tree: names, active state, tags, layers, transforms, and every component's fields.
// Script fields follow Unity's rules (public or [SerializeField], not static/readonly/[NonSerialized]; primitives,
// strings, enums, Unity structs, Object references, [Serializable] classes and structs, arrays and List<T> of those);
// fields of this stand-in's own engine types are copied whole. Object references into the copied tree point to the
// copies; others are kept. UnityEvents come out with no runtime listeners; other fields keep their constructor value.
// FillDefaults gives a new script what deserializing a scene would: "" for null strings, empty arrays and lists,
// new [Serializable] objects and UnityEvents, so scene-style components are never half-built.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class SerializedCopy
    {
        sealed class RefEq : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }

        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> s_Plain = new Dictionary<Type, bool>();
        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static bool IsCoreBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                                          || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        static bool IsEngine(Type t) => t.Assembly == s_Engine;

        static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !IsCoreBase(t); t = t.BaseType)
                list.AddRange(t.GetFields(Declared));
            return s_Fields[type] = list.ToArray();
        }

        static bool IsCollection(Type t, out Type element)
        {
            element = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
                    : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            return element != null;
        }

        /// <summary>Whether Unity would serialize a script field declared with this type.</summary>
        static bool SerializableType(Type t, bool inCollection = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            if (IsCollection(t, out var e)) return !inCollection && SerializableType(e, true);
            if (typeof(UnityEventBase).IsAssignableFrom(t)) return !t.IsAbstract;
            if (t.IsValueType) return IsEngine(t) || t.IsDefined(typeof(SerializableAttribute), false);
            if (t.IsAbstract || t.IsInterface || t == typeof(object)) return false;
            var ns = t.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System.")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool Copied(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) return false;
            if (IsEngine(f.DeclaringType)) return !typeof(Delegate).IsAssignableFrom(f.FieldType);
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && SerializableType(f.FieldType);
        }

        static object New(Type t, out bool constructed)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            constructed = ctor != null;
            return constructed ? ctor.Invoke(null) : FormatterServices.GetUninitializedObject(t);
        }

        // ---- Instantiate -------------------------------------------------------------------------------------
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component comp)
            {
                int index = comp.m_GameObject.m_Components.IndexOf(comp);
                return CloneTree(comp.m_GameObject, parent, worldStays, pos, rot).m_Components[index];
            }
            if (original is GameObject go) return CloneTree(go, parent, worldStays, pos, rot);
            return ClonePlain(original);
        }

        static GameObject CloneTree(GameObject src, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            var map = new Dictionary<object, object>(new RefEq());
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject Build(GameObject s, Transform under)
            {
                var d = new GameObject(s.m_Name, s.transform is RectTransform, null)
                {
                    m_ActiveSelf = s.m_ActiveSelf, tag = s.tag, layer = s.layer, isStatic = s.isStatic, hideFlags = s.hideFlags
                };
                map[s] = d; map[s.transform] = d.transform;
                CopyTransform(s.transform, d.transform);
                if (under != null) Engine.Relink(d.transform, under);
                for (int i = 1; i < s.m_Components.Count; i++)
                {
                    var sc = s.m_Components[i];
                    var dc = Engine.Create(d, sc.GetType());
                    if (dc == null) continue;
                    d.m_Components.Add(dc);
                    map[sc] = dc;
                    pairs.Add(new KeyValuePair<Component, Component>(sc, dc));
                }
                foreach (var ch in s.transform.m_Children) Build(ch.m_GameObject, d.transform);
                return d;
            }
            var root = Build(src, null);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map, 0, false);
            root.m_Name = src.m_Name + "(Clone)";
            var rt = root.transform;
            Vector3 wp = src.transform.position; Quaternion wr = src.transform.rotation;
            if (parent != null)
            {
                Engine.Relink(rt, parent);
                if (pos.HasValue) { rt.rotation = rot.Value; rt.position = pos.Value; }
                else if (worldStays) { rt.rotation = wr; rt.position = wp; }
            }
            else
            {
                Engine.MoveRoot(root, Engine.SceneForNewObjects);
                rt.localRotation = rot ?? wr;
                rt.localPosition = pos ?? wp;
            }
            foreach (var p in pairs) Engine.RegisterClone(p.Value);
            Engine.Refresh(root);
            return root;
        }

        static void CopyTransform(Transform s, Transform d)
        {
            d.m_LocalPosition = s.m_LocalPosition; d.m_LocalRotation = s.m_LocalRotation; d.m_LocalScale = s.m_LocalScale;
            if (s is RectTransform sr && d is RectTransform dr)
            {
                dr.m_AnchorMin = sr.m_AnchorMin; dr.m_AnchorMax = sr.m_AnchorMax; dr.m_AnchoredPosition = sr.m_AnchoredPosition;
                dr.m_SizeDelta = sr.m_SizeDelta; dr.m_Pivot = sr.m_Pivot;
            }
        }

        static Object ClonePlain(Object src)
        {
            var dst = (Object)New(src.GetType(), out bool constructed);
            if (!constructed) dst.AssignId();
            CopyFields(src, dst, new Dictionary<object, object>(new RefEq()) { [src] = dst }, 0, !constructed);
            dst.name = src.name + "(Clone)";
            dst.hideFlags = src.hideFlags;
            if (dst is ScriptableObject so) Engine.AwakeScriptable(so);
            return dst;
        }

        /// <summary>Copies the fields of src into dst (same type); with share, fields not copied by the rules are shared instead of left as constructed.</summary>
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth, bool share)
        {
            if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            foreach (var f in Fields(src.GetType()))
            {
                var v = f.GetValue(src);
                if (Copied(f) && Clone(v, map, depth, IsEngine(f.DeclaringType), out var copy)) f.SetValue(dst, copy);
                else if (share) f.SetValue(dst, v);
            }
        }

        /// <summary>A copy of a field value; false when the field keeps its constructed value.</summary>
        static bool Clone(object v, Dictionary<object, object> map, int depth, bool engine, out object copy)
        {
            copy = v;
            if (v == null || v is string) return true;
            if (v is Object o) { if (map.TryGetValue(o, out var m)) copy = m; return true; }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is decimal) return true;
            if (v is Delegate) return false;
            if (depth > 10) { copy = null; return !t.IsValueType; }
            // Each UnityEvent field gets a newly constructed event of the same type, so nothing
            // the source event holds is carried across. Unity's Instantiate, by contrast, copies
            // the event's serialized persistent listeners and drops only the ones added at
            // runtime.
            if (v is UnityEventBase) { copy = Activator.CreateInstance(t, true); return true; }
            if (t.IsValueType)
            {
                if (Plain(t)) return true;
                copy = s_MemberwiseClone.Invoke(v, null);
                CopyFields(v, copy, map, depth + 1, true);
                return true;
            }
            if (IsCollection(t, out var e))
            {
                if (t.IsArray)
                {
                    var a = (Array)v; var n = Array.CreateInstance(e, a.Length);
                    for (int i = 0; i < a.Length; i++) if (Clone(a.GetValue(i), map, depth + 1, engine, out var x)) n.SetValue(x, i);
                    copy = n;
                }
                else
                {
                    var n = (IList)Activator.CreateInstance(t);
                    foreach (var item in (IList)v) n.Add(Clone(item, map, depth + 1, engine, out var x) ? x : (e.IsValueType ? Activator.CreateInstance(e) : null));
                    copy = n;
                }
                return true;
            }
            if (engine && v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var n = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry kv in dict)
                    n[Clone(kv.Key, map, depth + 1, true, out var k) ? k : kv.Key] = Clone(kv.Value, map, depth + 1, true, out var x) ? x : kv.Value;
                copy = n;
                return true;
            }
            var ns = t.Namespace ?? "";
            bool system = ns == "System" || ns.StartsWith("System.");
            if (!system && (IsEngine(t) || t.IsDefined(typeof(SerializableAttribute), false)))
            {
                var n = New(t, out bool constructed);
                CopyFields(v, n, map, depth + 1, !constructed);
                copy = n;
                return true;
            }
            return engine;
        }

        /// <summary>A struct without reference fields: copying it is enough.</summary>
        static bool Plain(Type t)
        {
            if (s_Plain.TryGetValue(t, out var p)) return p;
            p = true;
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && (!f.FieldType.IsValueType || !Plain(f.FieldType))) { p = false; break; }
            return s_Plain[t] = p;
        }

        // ---- defaults of a deserialized script ---------------------------------------------------------------
        internal static void FillDefaults(object obj, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Fields(obj.GetType()))
            {
                if (IsEngine(f.DeclaringType) || !Copied(f) || f.GetValue(obj) != null) continue;
                var t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (typeof(Object).IsAssignableFrom(t) || t.IsValueType) continue;
                else if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    try { v = Activator.CreateInstance(t, true); } catch (TargetInvocationException) { continue; }
                    if (!(v is IList) && !(v is UnityEventBase)) FillDefaults(v, depth + 1);
                }
                if (v != null) f.SetValue(obj, v);
            }
        }
    }
}

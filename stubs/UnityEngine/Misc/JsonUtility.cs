// Stands in for UnityEngine.JsonUtility, handed on to Newtonsoft.Json with Unity's serialization rules:
// fields only (public, or private/protected with [SerializeField]); no properties, static, readonly or [NonSerialized]
// fields; nested custom types need [Serializable]; dictionaries are skipped; Object references are written as instanceID.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class UnityRules : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                var chain = new List<Type>();
                for (var b = t; b != null && b != typeof(object) && !IsEngineObjectBase(b); b = b.BaseType) chain.Insert(0, b);
                var list = new List<MemberInfo>();
                foreach (var b in chain)
                    foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsNotSerialized && !f.Name.Contains("<")
                            && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType, true))
                            list.Add(f);
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                p.Ignored = false;
                if (typeof(Object).IsAssignableFrom(((FieldInfo)member).FieldType)) p.Converter = new ObjectRefConverter();
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                var c = base.CreateObjectContract(t);
                c.MemberSerialization = MemberSerialization.Fields;
                if (c.DefaultCreator == null && !t.IsAbstract && !t.IsInterface)
                    c.DefaultCreator = () =>
                    {
                        try { return Activator.CreateInstance(t, true); }
                        catch (MissingMethodException) { return System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t); }
                    };
                return c;
            }
            public UnityRules() { IgnoreSerializableInterface = true; IgnoreSerializableAttribute = true; }
        }

        static bool IsEngineObjectBase(Type t) =>
            typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly;

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // Unity's rule for what a field may hold.
        static bool Serializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || IsList(t))
                return allowCollection && (t.IsArray ? t.GetArrayRank() == 1 : true) && Serializable(t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0], false);
            if (t.IsGenericTypeDefinition || t.IsAbstract || t.IsInterface || t == typeof(object)) return false;
            if (typeof(IDictionary).IsAssignableFrom(t) || t.Namespace?.StartsWith("System") == true) return false;
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true; // Vector3, Color, Rect...
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        sealed class ObjectRefConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override void WriteJson(JsonWriter w, object value, JsonSerializer s)
            {
                w.WriteStartObject(); w.WritePropertyName("instanceID");
                w.WriteValue(value is Object o && o != null ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
            {
                Newtonsoft.Json.Linq.JToken.Load(r); // references cannot be restored outside the editor
                return existing;
            }
        }

        /// <summary>
        /// These settings keep the serializer's default null handling, so a null string, array,
        /// list or nested [Serializable] class field is written as JSON null; Unity's serializer
        /// has no null for such fields and writes an empty string, an empty array or a
        /// default-constructed object instead.
        /// </summary>
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityRules(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Error,
            FloatFormatHandling = FloatFormatHandling.String,
            Culture = System.Globalization.CultureInfo.InvariantCulture,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            if (obj is Object uo && uo == null) return "";
            var t = obj.GetType();
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || t.IsArray || obj is IList)
                return "{}";
            var sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(settings).Serialize(w, obj);
            return sw.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (type.IsAbstract || type.IsGenericTypeDefinition || typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum || type.IsArray || IsList(type))
                throw new ArgumentException("JSON must represent an object type.");
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null || objectToOverwrite is Object uo && uo == null)
                throw new ArgumentNullException(nameof(objectToOverwrite));
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }
}

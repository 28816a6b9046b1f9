// Stand-in for LitJson's JsonMapper: handed on to Newtonsoft.Json with LitJson's rules.
// LitJson maps every public non-indexer property and every public field (in that order) (read if it has a getter, written if it has
// a setter of any visibility), ignores attributes, writes enums as numbers, compact text with non-ASCII escaped as \uXXXX,
// and always builds new member values when reading (it never fills the objects a constructor made).
// Unity's value types (Vector2/3/4, Quaternion, Color, Rect...) go as their public fields only ({"x":..,"y":..}), as
// LitJson builds for Unity map them; their computed properties (normalized, magnitude...) would otherwise recurse. One
// without public fields whose properties can all be set (Keyframe: time, value, inTangent...) goes by them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LitJson
{
    public class JsonMapper
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new LitJsonContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            StringEscapeHandling = StringEscapeHandling.EscapeNonAscii,
            DateParseHandling = DateParseHandling.None,
            Formatting = Formatting.None,
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);

        public static T ToObject<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        public static JsonData ToObject(string json)
        {
            using (var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return new JsonData(JToken.ReadFrom(reader));
        }

        class LitJsonContractResolver : DefaultContractResolver
        {
            static bool FieldsOnly(Type t) => t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Namespace == "UnityEngine" &&
                (t.GetFields(BindingFlags.Public | BindingFlags.Instance).Length > 0 || t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Any(p => p.GetSetMethod() == null));

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                if (!FieldsOnly(objectType))
                    members.AddRange(objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0));
                members.AddRange(objectType.GetFields(BindingFlags.Public | BindingFlags.Instance));
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Ignored = false;
                property.PropertyName = member.Name;
                property.DefaultValueHandling = DefaultValueHandling.Include;
                property.NullValueHandling = NullValueHandling.Include;
                property.Converter = null;
                if (member is PropertyInfo p)
                {
                    property.Readable = p.GetGetMethod(true) != null;
                    property.Writable = p.GetSetMethod(true) != null;
                }
                else
                {
                    property.Readable = true;
                    property.Writable = true;
                }
                return property;
            }
        }
    }
}

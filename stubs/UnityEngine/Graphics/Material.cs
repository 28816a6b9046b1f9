// Stand-in for Unity's engine (no rendering: textures, meshes and materials hold data only; cameras do their projection math).
// Shader (a named object found by name) and Material (a shader plus a dictionary of property values and keywords).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly List<string> s_IdNames = new List<string>();
        static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();
        static readonly HashSet<string> s_GlobalKeywords = new HashSet<string>();

        Shader() { }
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // Any non-empty name yields a shader here, created and cached on first use; Unity
            // returns null when no shader has that name.
            if (!s_Shaders.TryGetValue(name, out var s) || s == null) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
        /// <summary>
        /// isSupported is always true and passCount always 1 here, whatever the shader. The queue
        /// is 3000 when the name contains "Transparent" in any case, else 2000, where Unity reads
        /// these from the shader itself.
        /// </summary>
        public bool isSupported => true;
        public int maximumLOD { get; set; } = -1;
        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        public int renderQueue => name != null && name.IndexOf("Transparent", StringComparison.OrdinalIgnoreCase) >= 0 ? 3000 : 2000;
        public int passCount => 1;

        public static int PropertyToID(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id)) { id = s_IdNames.Count; s_Ids[name] = id; s_IdNames.Add(name); }
                return id;
            }
        }
        internal static string IDToName(int id) { lock (s_Ids) return id >= 0 && id < s_IdNames.Count ? s_IdNames[id] : null; }

        public static void SetGlobalFloat(string name, float value) => s_Globals[PropertyToID(name)] = value;
        public static void SetGlobalFloat(int nameID, float value) => s_Globals[nameID] = value;
        public static void SetGlobalInt(string name, int value) => s_Globals[PropertyToID(name)] = (float)value;
        public static void SetGlobalInt(int nameID, int value) => s_Globals[nameID] = (float)value;
        public static void SetGlobalColor(string name, Color value) => s_Globals[PropertyToID(name)] = (Vector4)value;
        public static void SetGlobalColor(int nameID, Color value) => s_Globals[nameID] = (Vector4)value;
        public static void SetGlobalVector(string name, Vector4 value) => s_Globals[PropertyToID(name)] = value;
        public static void SetGlobalVector(int nameID, Vector4 value) => s_Globals[nameID] = value;
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => s_Globals[PropertyToID(name)] = value;
        public static void SetGlobalTexture(string name, Texture value) => s_Globals[PropertyToID(name)] = value;
        public static void SetGlobalTexture(int nameID, Texture value) => s_Globals[nameID] = value;
        public static float GetGlobalFloat(string name) => s_Globals.TryGetValue(PropertyToID(name), out var v) && v is float f ? f : 0f;
        public static int GetGlobalInt(string name) => (int)GetGlobalFloat(name);
        public static Color GetGlobalColor(string name) => s_Globals.TryGetValue(PropertyToID(name), out var v) && v is Vector4 c ? (Color)c : new Color(0f, 0f, 0f, 0f);
        public static Vector4 GetGlobalVector(string name) => s_Globals.TryGetValue(PropertyToID(name), out var v) && v is Vector4 c ? c : Vector4.zero;
        public static Matrix4x4 GetGlobalMatrix(string name) => s_Globals.TryGetValue(PropertyToID(name), out var v) && v is Matrix4x4 m ? m : Matrix4x4.identity;
        public static Texture GetGlobalTexture(string name) => s_Globals.TryGetValue(PropertyToID(name), out var v) ? v as Texture : null;
        public static void EnableKeyword(string keyword) => s_GlobalKeywords.Add(keyword);
        public static void DisableKeyword(string keyword) => s_GlobalKeywords.Remove(keyword);
        public static bool IsKeywordEnabled(string keyword) => s_GlobalKeywords.Contains(keyword);
        /// <summary>
        /// Empty here; Unity fully loads all shaders.
        /// </summary>
        public static void WarmupAllShaders() { }
    }

    public class Material : Object
    {
        // Property values by name: float, Vector4 (colours and vectors), Matrix4x4, Texture (plus offset/scale in "<name>_ST").
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        readonly List<string> m_Keywords = new List<string>();
        Shader m_Shader;
        int m_RenderQueue = -1;

        public Material(Shader shader)
        {
            if (shader == null) throw new ArgumentNullException(nameof(shader), "Creating a material requires a shader.");
            m_Shader = shader; name = "";
        }
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            m_Shader = source.m_Shader; name = source.name;
            CopyPropertiesFromMaterial(source);
        }
        [Obsolete("Creating materials from shader source string is no longer supported. Use Shader assets instead.")]
        public Material(string contents) { m_Shader = Shader.Find("Hidden/InternalErrorShader"); name = ""; }

        public Shader shader { get => m_Shader; set { m_Shader = value; } }
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); set => m_RenderQueue = value; }
        public int rawRenderQueue => m_RenderQueue;
        public int passCount => m_Shader != null ? m_Shader.passCount : 0;
        public bool enableInstancing { get; set; }
        public bool doubleSidedGI { get; set; }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; } = MaterialGlobalIlluminationFlags.EmissiveIsBlack;

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        public string[] shaderKeywords { get => m_Keywords.ToArray(); set { m_Keywords.Clear(); if (value != null) foreach (var k in value) if (!string.IsNullOrEmpty(k) && !m_Keywords.Contains(k)) m_Keywords.Add(k); } }
        public void EnableKeyword(string keyword) { if (!m_Keywords.Contains(keyword)) m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);

        static string N(int nameID) => Shader.IDToName(nameID) ?? ("__id" + nameID);
        /// <summary>
        /// True only for names that have been set on this material; Unity answers from the shader's
        /// declared properties.
        /// </summary>
        public bool HasProperty(string name) => name != null && m_Props.ContainsKey(name);
        public bool HasProperty(int nameID) => HasProperty(N(nameID));
        public bool HasFloat(string name) => m_Props.TryGetValue(name, out var v) && v is float;
        public bool HasInt(string name) => HasFloat(name);
        public bool HasColor(string name) => m_Props.TryGetValue(name, out var v) && v is Vector4;
        public bool HasVector(string name) => HasColor(name);
        public bool HasTexture(string name) => m_Props.TryGetValue(name, out var v) && (v is Texture || v == null);
        public bool HasMatrix(string name) => m_Props.TryGetValue(name, out var v) && v is Matrix4x4;

        public void SetFloat(string name, float value) => m_Props[name] = value;
        public void SetFloat(int nameID, float value) => SetFloat(N(nameID), value);
        public float GetFloat(string name) => m_Props.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public float GetFloat(int nameID) => GetFloat(N(nameID));
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public void SetInteger(string name, int value) => SetFloat(name, value);
        public void SetInteger(int nameID, int value) => SetFloat(nameID, value);
        public int GetInteger(string name) => (int)GetFloat(name);
        public int GetInteger(int nameID) => (int)GetFloat(nameID);
        public void SetColor(string name, Color value) => m_Props[name] = (Vector4)value;
        public void SetColor(int nameID, Color value) => SetColor(N(nameID), value);
        public Color GetColor(string name) => m_Props.TryGetValue(name, out var v) && v is Vector4 c ? (Color)c : new Color(0f, 0f, 0f, 0f);
        public Color GetColor(int nameID) => GetColor(N(nameID));
        public void SetVector(string name, Vector4 value) => m_Props[name] = value;
        public void SetVector(int nameID, Vector4 value) => SetVector(N(nameID), value);
        public Vector4 GetVector(string name) => m_Props.TryGetValue(name, out var v) && v is Vector4 c ? c : Vector4.zero;
        public Vector4 GetVector(int nameID) => GetVector(N(nameID));
        public void SetMatrix(string name, Matrix4x4 value) => m_Props[name] = value;
        public void SetMatrix(int nameID, Matrix4x4 value) => SetMatrix(N(nameID), value);
        public Matrix4x4 GetMatrix(string name) => m_Props.TryGetValue(name, out var v) && v is Matrix4x4 m ? m : Matrix4x4.identity;
        public Matrix4x4 GetMatrix(int nameID) => GetMatrix(N(nameID));
        public void SetTexture(string name, Texture value) { m_Props[name] = value; if (!m_Props.ContainsKey(name + "_ST")) m_Props[name + "_ST"] = new Vector4(1f, 1f, 0f, 0f); }
        public void SetTexture(int nameID, Texture value) => SetTexture(N(nameID), value);
        public Texture GetTexture(string name) => m_Props.TryGetValue(name, out var v) ? v as Texture : null;
        public Texture GetTexture(int nameID) => GetTexture(N(nameID));
        Vector4 ST(string name) => m_Props.TryGetValue(name + "_ST", out var v) && v is Vector4 s ? s : new Vector4(1f, 1f, 0f, 0f);
        public void SetTextureOffset(string name, Vector2 value) { var s = ST(name); m_Props[name + "_ST"] = new Vector4(s.x, s.y, value.x, value.y); }
        public void SetTextureScale(string name, Vector2 value) { var s = ST(name); m_Props[name + "_ST"] = new Vector4(value.x, value.y, s.z, s.w); }
        public Vector2 GetTextureOffset(string name) { var s = ST(name); return new Vector2(s.z, s.w); }
        public Vector2 GetTextureScale(string name) { var s = ST(name); return new Vector2(s.x, s.y); }
        public void SetFloatArray(string name, float[] values) => m_Props[name] = values?.ToArray();
        public float[] GetFloatArray(string name) => m_Props.TryGetValue(name, out var v) ? v as float[] : null;
        public void SetColorArray(string name, Color[] values) => m_Props[name] = values?.Select(c => (Vector4)c).ToArray();
        public void SetVectorArray(string name, Vector4[] values) => m_Props[name] = values?.ToArray();
        public Vector4[] GetVectorArray(string name) => m_Props.TryGetValue(name, out var v) ? v as Vector4[] : null;
        public string[] GetTexturePropertyNames() => m_Props.Where(p => p.Value is Texture || (p.Value == null && m_Props.ContainsKey(p.Key + "_ST"))).Select(p => p.Key).ToArray();
        public void GetTexturePropertyNames(List<string> outNames) { outNames.Clear(); outNames.AddRange(GetTexturePropertyNames()); }
        public int[] GetTexturePropertyNameIDs() => GetTexturePropertyNames().Select(Shader.PropertyToID).ToArray();

        readonly Dictionary<string, string> m_Tags = new Dictionary<string, string>();
        public void SetOverrideTag(string tag, string val) => m_Tags[tag] = val;
        public string GetTag(string tag, bool searchFallbacks) => GetTag(tag, searchFallbacks, "");
        /// <summary>
        /// Only tags set with SetOverrideTag are found, and searchFallbacks is ignored; Unity also
        /// reads the shader's own tags.
        /// </summary>
        public string GetTag(string tag, bool searchFallbacks, string defaultValue) => m_Tags.TryGetValue(tag, out var v) ? v : defaultValue;
        readonly Dictionary<string, bool> m_Passes = new Dictionary<string, bool>();
        public void SetShaderPassEnabled(string passName, bool enabled) => m_Passes[passName] = enabled;
        public bool GetShaderPassEnabled(string passName) => !m_Passes.TryGetValue(passName, out var e) || e;
        /// <summary>
        /// Only checks the index against the fixed pass count; Unity also activates the pass for
        /// drawing.
        /// </summary>
        public bool SetPass(int pass) => pass >= 0 && pass < passCount;

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) throw new ArgumentNullException(nameof(mat));
            m_Props.Clear();
            foreach (var p in mat.m_Props) m_Props[p.Key] = p.Value is Array a ? a.Clone() : p.Value;
            shaderKeywords = mat.shaderKeywords;
            m_RenderQueue = mat.m_RenderQueue;
            foreach (var t in mat.m_Tags) m_Tags[t.Key] = t.Value;
            enableInstancing = mat.enableInstancing; doubleSidedGI = mat.doubleSidedGI; globalIlluminationFlags = mat.globalIlluminationFlags;
        }
        // Interpolates the float and colour/vector properties the two materials share.
        public void Lerp(Material start, Material end, float t)
        {
            foreach (var p in start.m_Props)
            {
                if (!end.m_Props.TryGetValue(p.Key, out var e)) continue;
                if (p.Value is float a && e is float b) m_Props[p.Key] = Mathf.Lerp(a, b, t);
                else if (p.Value is Vector4 va && e is Vector4 vb) m_Props[p.Key] = Vector4.Lerp(va, vb, t);
            }
        }
    }

    [Flags]
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4, AnyEmissive = 3 }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public bool isEmpty => m_Props.Count == 0;
        public void Clear() => m_Props.Clear();
        public void SetFloat(string name, float value) => m_Props[name] = value;
        public void SetColor(string name, Color value) => m_Props[name] = (Vector4)value;
        public void SetVector(string name, Vector4 value) => m_Props[name] = value;
        public void SetTexture(string name, Texture value) => m_Props[name] = value;
        public float GetFloat(string name) => m_Props.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public Color GetColor(string name) => m_Props.TryGetValue(name, out var v) && v is Vector4 c ? (Color)c : new Color(0f, 0f, 0f, 0f);
        public Vector4 GetVector(string name) => m_Props.TryGetValue(name, out var v) && v is Vector4 c ? c : Vector4.zero;
        public Texture GetTexture(string name) => m_Props.TryGetValue(name, out var v) ? v as Texture : null;
        internal MaterialPropertyBlock CopyTo(MaterialPropertyBlock dest) { dest.m_Props.Clear(); foreach (var p in m_Props) dest.m_Props[p.Key] = p.Value; return dest; }
    }
}

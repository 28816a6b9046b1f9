// Stand-in for Unity's engine (no rendering: textures, meshes and materials hold data only; cameras do their projection math).
// Renderer family: they hold materials and report world bounds from their mesh/sprite and transform; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        [NonSerialized] HashSet<Material> m_Owned = new HashSet<Material>(); // instances this renderer made or was given through material(s)

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Visibility is worked out on each read by testing the bounds against every camera's view.
        /// In Unity the flag instead tells whether any camera drew the renderer in the last render,
        /// shadow passes included.
        /// </summary>
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                var b = bounds;
                foreach (var cam in Camera.allCameras)
                    if (cam.SeesBounds(b)) return true;
                return false;
            }
        }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; } = MotionVectorGenerationMode.Object;
        public bool allowOcclusionWhenDynamic { get; set; } = true;
        public Transform probeAnchor { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get => sortingLayerID == 0 ? "Default" : SortingLayer.IDToName(sortingLayerID); set => sortingLayerID = value == "Default" ? 0 : SortingLayer.NameToID(value); }
        public int rendererPriority { get; set; }
        public uint renderingLayerMask { get; set; } = 1;
        public bool forceRenderingOff { get; set; }
        public int lightmapIndex { get; set; } = -1;
        public int realtimeLightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
        }
        // As in Unity, reading material(s) gives this renderer its own copies of the shared materials.
        public Material material
        {
            get { if (m_Materials.Length == 0) return null; Own(0); return m_Materials[0]; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; if (value != null) m_Owned.Add(value); }
        }
        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); foreach (var m in m_Materials) if (m != null) m_Owned.Add(m); }
        }
        void Own(int i)
        {
            if (m_Materials[i] == null || m_Owned.Contains(m_Materials[i])) return;
            var src = m_Materials[i];
            m_Materials[i] = new Material(src) { name = src.name + " (Instance)" };
            m_Owned.Add(m_Materials[i]);
        }
        public void GetMaterials(List<Material> m) { m.Clear(); m.AddRange(materials); }
        public void GetSharedMaterials(List<Material> m) { m.Clear(); m.AddRange(m_Materials); }

        MaterialPropertyBlock m_Block;
        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_Block = properties == null ? null : properties.CopyTo(new MaterialPropertyBlock());
        public void GetPropertyBlock(MaterialPropertyBlock dest) { if (m_Block != null) m_Block.CopyTo(dest); else dest.Clear(); }
        public bool HasPropertyBlock() => m_Block != null && !m_Block.isEmpty;

        internal virtual Bounds? LocalBoundsOrNull => null;
        internal virtual Bounds? WorldBoundsOrNull => null;
        Bounds? m_WorldBounds, m_LocalBounds; // overrides set by script (ResetBounds/ResetLocalBounds clear them)
        public Bounds localBounds { get => m_LocalBounds ?? LocalBoundsOrNull ?? new Bounds(); set => m_LocalBounds = value; }
        public void ResetBounds() => m_WorldBounds = null;
        public void ResetLocalBounds() => m_LocalBounds = null;
        // World-space axis-aligned box around the local bounds carried through the transform.
        public Bounds bounds
        {
            get
            {
                if (m_WorldBounds != null) return m_WorldBounds.Value;
                var wb = WorldBoundsOrNull;
                if (wb != null) return wb.Value;
                var lb = m_LocalBounds ?? LocalBoundsOrNull;
                if (lb == null) return new Bounds(transform.position, Vector3.zero);
                return TransformBounds(transform.localToWorldMatrix, lb.Value);
            }
            set => m_WorldBounds = value;
        }
        internal static Bounds TransformBounds(Matrix4x4 m, Bounds b)
        {
            Vector3 c = m.MultiplyPoint3x4(b.center), e = b.extents;
            Vector3 ext = new Vector3(
                Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
                Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
                Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
            return new Bounds(c, ext * 2f);
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Shared;
        [NonSerialized] Mesh m_Owned; // the copy this filter made (or was given through mesh)
        public Mesh sharedMesh { get => m_Shared; set => m_Shared = value; }
        // Reading mesh gives this filter its own copy, as Unity does.
        public Mesh mesh
        {
            get
            {
                if (m_Shared == null) m_Shared = m_Owned = new Mesh();
                else if (!ReferenceEquals(m_Shared, m_Owned)) { var src = m_Shared; m_Shared = m_Owned = src.Duplicate(); m_Shared.name = src.name + " Instance"; }
                return m_Shared;
            }
            set { m_Shared = m_Owned = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
        public Mesh additionalVertexStreams { get; set; }
        public Mesh enlightenVertexStream { get; set; }
        public int subMeshStartIndex => 0;
        internal override Bounds? LocalBoundsOrNull { get { var mf = GetComponent<MeshFilter>(); return mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : (Bounds?)null; } }
    }

    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }
    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> m_BlendWeights = new Dictionary<int, float>();
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public bool skinnedMotionVectors { get; set; } = true;
        public SkinQuality quality { get; set; }
        internal override Bounds? LocalBoundsOrNull => sharedMesh?.bounds;
        public float GetBlendShapeWeight(int index) => m_BlendWeights.TryGetValue(index, out var w) ? w : 0f;
        public void SetBlendShapeWeight(int index, float value) => m_BlendWeights[index] = value;
        /// <summary>
        /// Copies the shared mesh's vertices, normals, first UV set, colours and triangles as they
        /// stand, and leaves out bones and blend shape weights. Unity's BakeMesh bakes the current
        /// skinned pose with those weights applied.
        /// </summary>
        public void BakeMesh(Mesh mesh)
        {
            if (mesh == null) throw new ArgumentNullException(nameof(mesh));
            mesh.Clear();
            if (sharedMesh == null) return;
            var src = sharedMesh.Duplicate();
            mesh.vertices = src.vertices; mesh.normals = src.normals; mesh.uv = src.uv; mesh.colors = src.colors;
            mesh.subMeshCount = src.subMeshCount;
            for (int i = 0; i < src.subMeshCount; i++) mesh.SetTriangles(src.GetTriangles(i), i);
        }
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }
    public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2 }
    public sealed class SpriteRenderer : Renderer
    {
        Vector2? m_Size;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
        public Vector2 size { get => m_Size ?? (sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero); set => m_Size = value; }
        internal override Bounds? LocalBoundsOrNull
        {
            get
            {
                if (sprite == null) return null;
                var b = sprite.bounds;
                if (drawMode != SpriteDrawMode.Simple) b.size = new Vector3(size.x, size.y, 0f);
                Vector3 c = b.center; if (flipX) c.x = -c.x; if (flipY) c.y = -c.y; b.center = c;
                return b;
            }
        }
    }

    public enum LineAlignment { View = 0, TransformZ = 1 }
    public enum LineTextureMode { Stretch = 0, Tile = 1, DistributePerSegment = 2, RepeatPerSegment = 3 }
    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        public int positionCount { get => m_Positions.Length; set { if (value < 0) value = 0; Array.Resize(ref m_Positions, value); } }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) throw new ArgumentOutOfRangeException(nameof(index));
            m_Positions[index] = position;
        }
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetPositions(Vector3[] positions) { if (positions == null) return; for (int i = 0; i < Math.Min(positions.Length, m_Positions.Length); i++) m_Positions[i] = positions[i]; }
        public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, m_Positions.Length); Array.Copy(m_Positions, positions, n); return n; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public AnimationCurve widthCurve { get; set; } = AnimationCurve.Constant(0f, 1f, 1f);
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public int numCornerVertices { get; set; }
        public int numCapVertices { get; set; }
        public LineAlignment alignment { get; set; }
        public LineTextureMode textureMode { get; set; }
        internal override Bounds? LocalBoundsOrNull
        {
            get
            {
                if (m_Positions.Length == 0 || useWorldSpace) return null;
                var b = new Bounds(m_Positions[0], Vector3.zero);
                foreach (var p in m_Positions) b.Encapsulate(p);
                b.Expand(Math.Max(startWidth, endWidth) * widthMultiplier);
                return b;
            }
        }
        internal override Bounds? WorldBoundsOrNull
        {
            get
            {
                if (!useWorldSpace || m_Positions.Length == 0) return null;
                var b = new Bounds(m_Positions[0], Vector3.zero);
                foreach (var p in m_Positions) b.Encapsulate(p);
                b.Expand(Math.Max(startWidth, endWidth) * widthMultiplier);
                return b;
            }
        }
    }

    public struct SortingLayer
    {
        /// <summary>
        /// Default is the only layer, and nothing here adds one, so NameToID maps every other name
        /// to ID 0. Unity lists the sorting layers set up in the project.
        /// </summary>
        static readonly List<string> s_Names = new List<string> { "Default" };
        public int id { get; private set; }
        public string name => IDToName(id);
        public int value => id;
        public static SortingLayer[] layers => s_Names.Select((n, i) => new SortingLayer { id = i }).ToArray();
        public static string IDToName(int id) => id >= 0 && id < s_Names.Count ? s_Names[id] : "<unknown layer>";
        public static int NameToID(string name) => Math.Max(0, s_Names.IndexOf(name));
        public static int GetLayerValueFromID(int id) => id;
        public static int GetLayerValueFromName(string name) => s_Names.IndexOf(name);
        public static bool IsValid(int id) => id >= 0 && id < s_Names.Count;
    }

    public enum MotionVectorGenerationMode { Camera = 0, Object = 1, ForceNoMotion = 2 }
}

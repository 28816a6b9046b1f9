// Stand-in for Unity's engine (no rendering: textures, meshes and materials hold data only; cameras do their projection math).
// Mesh: vertex/index data with bounds and normals computed as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        readonly Vector2[][] m_UV = { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };
        Color[] m_Colors = new Color[0];
        List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        List<MeshTopology> m_Topology = new List<MeshTopology> { MeshTopology.Triangles };
        Bounds m_Bounds;
        bool m_Readable = true;

        public Mesh() { name = ""; }
        public bool isReadable => m_Readable;
        public int vertexCount => m_Vertices.Length;
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }
        public Rendering.IndexFormat indexFormat { get; set; } = Rendering.IndexFormat.UInt16;
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        /// <summary>
        /// Always 0 in this stub, which stores no blend shapes; Unity returns the number of blend
        /// shapes the mesh holds.
        /// </summary>
        public int blendShapeCount => 0;

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
        void CheckLen(Array a, string what)
        {
            if (a != null && a.Length != 0 && a.Length != m_Vertices.Length)
                throw new ArgumentException("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
        }
        public Vector3[] vertices { get => Copy(m_Vertices); set => m_Vertices = Copy(value); }
        public Vector3[] normals { get => Copy(m_Normals); set { CheckLen(value, "normals"); m_Normals = Copy(value); } }
        public Vector4[] tangents { get => Copy(m_Tangents); set { CheckLen(value, "tangents"); m_Tangents = Copy(value); } }
        public Vector2[] uv { get => Copy(m_UV[0]); set { CheckLen(value, "uv"); m_UV[0] = Copy(value); } }
        public Vector2[] uv2 { get => Copy(m_UV[1]); set { CheckLen(value, "uv2"); m_UV[1] = Copy(value); } }
        public Vector2[] uv3 { get => Copy(m_UV[2]); set { CheckLen(value, "uv3"); m_UV[2] = Copy(value); } }
        public Vector2[] uv4 { get => Copy(m_UV[3]); set { CheckLen(value, "uv4"); m_UV[3] = Copy(value); } }
        public Color[] colors { get => Copy(m_Colors); set { CheckLen(value, "colors"); m_Colors = Copy(value); } }
        public Color32[] colors32 { get => m_Colors.Select(c => (Color32)c).ToArray(); set { CheckLen(value, "colors32"); m_Colors = value == null ? new Color[0] : value.Select(c => (Color)c).ToArray(); } }
        public int[] triangles
        {
            get => m_SubMeshes.Where((s, i) => m_Topology[i] == MeshTopology.Triangles).SelectMany(s => s).ToArray();
            set { subMeshCount = 1; SetTriangles(value, 0, true); }
        }
        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set
            {
                if (value < 0) throw new ArgumentException("subMeshCount can't be negative");
                while (m_SubMeshes.Count < value) { m_SubMeshes.Add(new int[0]); m_Topology.Add(MeshTopology.Triangles); }
                while (m_SubMeshes.Count > value) { m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1); m_Topology.RemoveAt(m_Topology.Count - 1); }
            }
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices?.ToArray();
        public void SetVertices(Vector3[] inVertices) => vertices = inVertices;
        public void GetVertices(List<Vector3> v) { v.Clear(); v.AddRange(m_Vertices); }
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals?.ToArray();
        public void SetNormals(Vector3[] inNormals) => normals = inNormals;
        public void GetNormals(List<Vector3> n) { n.Clear(); n.AddRange(m_Normals); }
        public void SetTangents(List<Vector4> t) => tangents = t?.ToArray();
        public void SetColors(List<Color> inColors) => colors = inColors?.ToArray();
        public void SetColors(List<Color32> inColors) => colors32 = inColors?.ToArray();
        public void SetColors(Color[] inColors) => colors = inColors;
        public void GetColors(List<Color> c) { c.Clear(); c.AddRange(m_Colors); }
        public void SetUVs(int channel, List<Vector2> uvs) { CheckLen(uvs?.ToArray(), "uv"); m_UV[channel] = uvs == null ? new Vector2[0] : uvs.ToArray(); }
        public void SetUVs(int channel, Vector2[] uvs) { CheckLen(uvs, "uv"); m_UV[channel] = Copy(uvs); }
        public void GetUVs(int channel, List<Vector2> uvs) { uvs.Clear(); uvs.AddRange(m_UV[channel]); }

        public void SetTriangles(int[] triangles, int submesh) => SetTriangles(triangles, submesh, true, 0);
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds) => SetTriangles(triangles, submesh, calculateBounds, 0);
        public void SetTriangles(List<int> triangles, int submesh) => SetTriangles(triangles?.ToArray(), submesh, true, 0);
        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds) => SetTriangles(triangles?.ToArray(), submesh, calculateBounds, 0);
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds, int baseVertex) => SetIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds, baseVertex);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => SetIndices(indices, topology, submesh, true, 0);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds) => SetIndices(indices, topology, submesh, calculateBounds, 0);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds, int baseVertex)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count) throw new IndexOutOfRangeException("Specified sub mesh is out of range. Must be greater or equal to 0 and less than subMeshCount.");
            var idx = indices == null ? new int[0] : indices.Select(i => i + baseVertex).ToArray();
            if (topology == MeshTopology.Triangles && idx.Length % 3 != 0) throw new ArgumentException("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
            foreach (int i in idx) if (i < 0 || i >= m_Vertices.Length) throw new ArgumentException("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + idx.Length + ", VertexCount: " + m_Vertices.Length);
            m_SubMeshes[submesh] = idx; m_Topology[submesh] = topology;
            if (calculateBounds) RecalculateBounds();
        }
        public int[] GetTriangles(int submesh) => m_Topology[submesh] == MeshTopology.Triangles ? (int[])m_SubMeshes[submesh].Clone() : new int[0];
        public void GetTriangles(List<int> triangles, int submesh) { triangles.Clear(); triangles.AddRange(GetTriangles(submesh)); }
        public int[] GetIndices(int submesh) => (int[])m_SubMeshes[submesh].Clone();
        public MeshTopology GetTopology(int submesh) => m_Topology[submesh];
        public uint GetIndexCount(int submesh) => (uint)m_SubMeshes[submesh].Length;

        public void Clear() => Clear(true);
        /// <summary>
        /// keepVertexLayout is ignored in this stub; in Unity it decides whether the vertex
        /// attribute layout is kept after the data is cleared.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0]; m_Colors = new Color[0];
            for (int i = 0; i < m_UV.Length; i++) m_UV[i] = new Vector2[0];
            for (int i = 0; i < m_SubMeshes.Count; i++) m_SubMeshes[i] = new int[0];
            m_Bounds = new Bounds();
        }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
            foreach (var v in m_Vertices) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
            m_Bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int s = 0; s < m_SubMeshes.Count; s++)
            {
                if (m_Topology[s] != MeshTopology.Triangles) continue;
                var t = m_SubMeshes[s];
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 a = m_Vertices[t[i]], b = m_Vertices[t[i + 1]], c = m_Vertices[t[i + 2]];
                    Vector3 f = Vector3.Cross(b - a, c - a); // Unity's clockwise winding: this points out of the front face
                    n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
        public void RecalculateTangents()
        {
            var tan = new Vector3[m_Vertices.Length];
            var uv = m_UV[0];
            if (uv.Length != m_Vertices.Length || m_Normals.Length != m_Vertices.Length) { m_Tangents = new Vector4[m_Vertices.Length]; return; }
            foreach (var t in m_SubMeshes)
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    int i0 = t[i], i1 = t[i + 1], i2 = t[i + 2];
                    Vector3 e1 = m_Vertices[i1] - m_Vertices[i0], e2 = m_Vertices[i2] - m_Vertices[i0];
                    Vector2 d1 = uv[i1] - uv[i0], d2 = uv[i2] - uv[i0];
                    float r = d1.x * d2.y - d2.x * d1.y; r = Math.Abs(r) < 1e-12f ? 0f : 1f / r;
                    Vector3 sdir = (e1 * d2.y - e2 * d1.y) * r;
                    tan[i0] += sdir; tan[i1] += sdir; tan[i2] += sdir;
                }
            m_Tangents = new Vector4[m_Vertices.Length];
            for (int i = 0; i < tan.Length; i++)
            {
                Vector3 nn = m_Normals[i], tt = (tan[i] - nn * Vector3.Dot(nn, tan[i])).normalized;
                // The w component is always -1 here, while Unity sets it to +1 or -1 from the
                // handedness of each vertex's tangent frame.
                m_Tangents[i] = new Vector4(tt.x, tt.y, tt.z, -1f);
            }
        }
        /// <summary>
        /// Does nothing in this stub; in Unity it marks the mesh for frequent updates.
        /// </summary>
        public void MarkDynamic() { }
        /// <summary>
        /// Only clears isReadable here: nothing is uploaded and the getters still return the data,
        /// whereas Unity frees the CPU-side copy so scripts can no longer read it.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { if (markNoLongerReadable) m_Readable = false; }
        /// <summary>
        /// Empty in this stub; Unity reorders the mesh data for faster rendering.
        /// </summary>
        public void Optimize() { }

        public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true);
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) => CombineMeshes(combine, mergeSubMeshes, true);
        /// <summary>
        /// Only positions, normals and the first UV channel are combined here, and normals or UVs
        /// are kept only when every source supplied them for all its vertices; tangents, colors and
        /// the other UV channels are dropped, where Unity merges those channels too.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var v = new List<Vector3>(); var nn = new List<Vector3>(); var uv0 = new List<Vector2>(); var subs = new List<int[]>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                int baseV = v.Count;
                var m = useMatrices ? ci.transform : Matrix4x4.identity;
                v.AddRange(ci.mesh.m_Vertices.Select(p => m.MultiplyPoint3x4(p)));
                nn.AddRange(ci.mesh.m_Normals.Select(p => m.MultiplyVector(p).normalized));
                uv0.AddRange(ci.mesh.m_UV[0]);
                subs.Add(ci.mesh.GetTriangles(Math.Min(ci.subMeshIndex, ci.mesh.subMeshCount - 1)).Select(i => i + baseV).ToArray());
            }
            Clear(); m_Vertices = v.ToArray();
            if (nn.Count == v.Count) m_Normals = nn.ToArray();
            if (uv0.Count == v.Count) m_UV[0] = uv0.ToArray();
            if (mergeSubMeshes) { subMeshCount = 1; SetTriangles(subs.SelectMany(s => s).ToArray(), 0); }
            else { subMeshCount = subs.Count; for (int i = 0; i < subs.Count; i++) SetTriangles(subs[i], i); }
        }

        internal Mesh Duplicate()
        {
            var m = new Mesh { name = name };
            m.m_Vertices = Copy(m_Vertices); m.m_Normals = Copy(m_Normals); m.m_Tangents = Copy(m_Tangents); m.m_Colors = Copy(m_Colors);
            for (int i = 0; i < m_UV.Length; i++) m.m_UV[i] = Copy(m_UV[i]);
            m.m_SubMeshes = m_SubMeshes.Select(s => (int[])s.Clone()).ToList(); m.m_Topology = m_Topology.ToList();
            m.m_Bounds = m_Bounds; m.boneWeights = Copy(boneWeights); m.bindposes = Copy(bindposes);
            return m;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public struct BoneWeight
    {
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
    }
}

// Stand-in for Unity's engine (no rendering: textures, meshes and materials hold data only; cameras do their projection math).
// Colliders and Physics queries: rays are tested against each enabled collider's world-space bounding box (no physics simulation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Vector3 barycentricCoordinate { get; set; }
        /// <summary>
        /// These four values are fixed here, so no triangle or texture data is found; Unity fills
        /// triangleIndex and the texture and lightmap coordinates for hits on a MeshCollider.
        /// </summary>
        public int triangleIndex => -1;
        public Vector2 textureCoord => Vector2.zero;
        public Vector2 textureCoord2 => Vector2.zero;
        public Vector2 lightmapCoord => Vector2.zero;
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public float contactOffset { get; set; } = 0.01f;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        // The collider's shape as a local-space box.
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);
        public Bounds bounds => Renderer.TransformBounds(transform.localToWorldMatrix, LocalBounds);
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
        /// <summary>
        /// Uses the world bounding box here, so for spheres, capsules and rotated shapes the result
        /// differs from Unity, which returns the closest point on the collider's own surface.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!bounds.IntersectRay(ray, out float d, out Vector3 n) || d < 0f || d > maxDistance) return false;
            hitInfo = new RaycastHit { m_Collider = this, distance = d, point = ray.GetPoint(d), normal = n };
            return true;
        }
        // Size of the mesh this collider would wrap when added next to a renderer, as Unity fits a new collider.
        internal Bounds? MeshBounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                if (mf != null && mf.sharedMesh != null) return mf.sharedMesh.bounds;
                var smr = GetComponent<SkinnedMeshRenderer>();
                if (smr != null && smr.sharedMesh != null) return smr.sharedMesh.bounds;
                var sr = GetComponent<SpriteRenderer>();
                if (sr != null && sr.sprite != null) return sr.sprite.bounds;
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        Vector3? m_Center, m_Size;
        public Vector3 center { get => m_Center ?? (MeshBounds?.center ?? Vector3.zero); set => m_Center = value; }
        public Vector3 size { get => m_Size ?? (MeshBounds?.size ?? Vector3.one); set => m_Size = value; }
        internal override Bounds LocalBounds => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        Vector3? m_Center; float? m_Radius;
        public Vector3 center { get => m_Center ?? (MeshBounds?.center ?? Vector3.zero); set => m_Center = value; }
        public float radius { get { if (m_Radius.HasValue) return m_Radius.Value; var b = MeshBounds; if (b == null) return 0.5f; var e = b.Value.extents; return Math.Max(e.x, Math.Max(e.y, e.z)); } set => m_Radius = value; }
        internal override Bounds LocalBounds => new Bounds(center, Vector3.one * radius * 2f);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override Bounds LocalBounds
        {
            get
            {
                var s = Vector3.one * radius * 2f;
                s[Mathf.Clamp(direction, 0, 2)] = Math.Max(height, radius * 2f);
                return new Bounds(center, s);
            }
        }
    }

    public enum MeshColliderCookingOptions { None = 0, CookForFasterSimulation = 2, EnableMeshCleaning = 4, WeldColocatedVertices = 8, UseFastMidphase = 16 }
    public class MeshCollider : Collider
    {
        Mesh m_Mesh; bool m_Set;
        // Unity gives a new mesh collider the mesh of the MeshFilter beside it.
        public Mesh sharedMesh
        {
            get { if (!m_Set) { var mf = GetComponent<MeshFilter>(); return mf != null ? mf.sharedMesh : null; } return m_Mesh; }
            set { m_Mesh = value; m_Set = true; }
        }
        public bool convex { get; set; }
        public MeshColliderCookingOptions cookingOptions { get; set; } = MeshColliderCookingOptions.CookForFasterSimulation | MeshColliderCookingOptions.EnableMeshCleaning | MeshColliderCookingOptions.WeldColocatedVertices | MeshColliderCookingOptions.UseFastMidphase;
        internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : new Bounds();
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// Moves the transform at once here, while Unity applies MovePosition during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
        public void Sleep() { }
        public void WakeUp() { }
    }

    public class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesHitBackfaces { get; set; }
        public static bool autoSimulation { get; set; } = true;
        public static bool autoSyncTransforms { get; set; }
        public static void SyncTransforms() { }
        /// <summary>
        /// Does nothing in this stub, so velocity, gravity, drag and sleeping never move any body,
        /// unlike Unity, which advances the simulation by step.
        /// </summary>
        public static void Simulate(float step) { }

        static IEnumerable<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            RaycastHit hit;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !triggers) continue;
                if (c.Raycast(ray, out hit, maxDistance)) yield return hit;
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction) => Raycast(new Ray(origin, direction), out _, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default; bool any = false;
            foreach (var h in Cast(ray, maxDistance, layerMask, queryTriggerInteraction))
                if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
            return any;
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(ray, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            int n = 0;
            foreach (var h in Cast(ray, maxDistance, layerMask, queryTriggerInteraction)) { if (n >= results.Length) break; results[n++] = h; }
            return n;
        }
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Linecast(start, end, out _, layerMask, queryTriggerInteraction);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 d = end - start;
            return Raycast(new Ray(start, d), out hitInfo, d.magnitude, layerMask, queryTriggerInteraction);
        }
        /// <summary>
        /// queryTriggerInteraction is ignored here, so trigger colliders are always included. Unity
        /// leaves them out for Ignore, or for UseGlobal when queriesHitTriggers is off. The test is
        /// against each collider's world bounding box, not its shape.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Object.FindObjectsOfType<Collider>().Where(c => c != null && c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0
                && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;
        static readonly HashSet<long> s_IgnoredPairs = new HashSet<long>();
        /// <summary>
        /// The pairs are only recorded for GetIgnoreLayerCollision, since nothing here simulates
        /// contacts; Unity uses them to skip collisions between the two layers.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            long k = Math.Min(layer1, layer2) * 32L + Math.Max(layer1, layer2);
            if (ignore) s_IgnoredPairs.Add(k); else s_IgnoredPairs.Remove(k);
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => s_IgnoredPairs.Contains(Math.Min(layer1, layer2) * 32L + Math.Max(layer1, layer2));
    }

    // Builds the meshes Unity's primitives have (same sizes, orientation and colliders). GameObject.CreatePrimitive calls Fill.
    internal static class PrimitiveFactory
    {
        static readonly Dictionary<PrimitiveType, Mesh> s_Meshes = new Dictionary<PrimitiveType, Mesh>();
        static Material s_Default;

        internal static void Fill(GameObject go, PrimitiveType type)
        {
            go.name = type.ToString();
            if (!s_Meshes.TryGetValue(type, out var mesh) || mesh == null) s_Meshes[type] = mesh = Build(type);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            if (s_Default == null) s_Default = new Material(Shader.Find("Standard")) { name = "Default-Material" };
            go.AddComponent<MeshRenderer>().sharedMaterial = s_Default;
            switch (type)
            {
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>().size = Vector3.one; break;
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>().radius = 0.5f; break;
                case PrimitiveType.Capsule: case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                default: go.AddComponent<MeshCollider>().sharedMesh = mesh; break;
            }
        }

        sealed class Builder
        {
            internal readonly List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
            internal readonly List<Vector2> uv = new List<Vector2>();
            internal readonly List<int> t = new List<int>();
            internal void Quad(Vector3 c, Vector3 right, Vector3 up, Vector3 normal)
            {
                int b = v.Count;
                v.Add(c - right - up); v.Add(c + right - up); v.Add(c - right + up); v.Add(c + right + up);
                for (int i = 0; i < 4; i++) n.Add(normal);
                uv.Add(new Vector2(0, 0)); uv.Add(new Vector2(1, 0)); uv.Add(new Vector2(0, 1)); uv.Add(new Vector2(1, 1));
                Tri(b, b + 3, b + 1, normal); Tri(b, b + 2, b + 3, normal);
            }
            // Adds the triangle wound so that its front (Unity: clockwise) faces along 'outward'.
            internal void Tri(int a, int b, int c, Vector3 outward)
            {
                if (Vector3.Dot(Vector3.Cross(v[b] - v[a], v[c] - v[a]), outward) >= 0f) { t.Add(a); t.Add(b); t.Add(c); }
                else { t.Add(a); t.Add(c); t.Add(b); }
            }
            // Surface of revolution around Y from a profile of (radius, y) points, top to bottom; centre(y) gives each ring's normal origin.
            internal void Lathe(IList<Vector2> prof, int seg, Func<float, Vector3> centre)
            {
                int b = v.Count;
                for (int i = 0; i < prof.Count; i++)
                    for (int s = 0; s <= seg; s++)
                    {
                        float a = s * 2f * Mathf.PI / seg;
                        var p = new Vector3(prof[i].x * (float)Math.Cos(a), prof[i].y, prof[i].x * (float)Math.Sin(a));
                        v.Add(p); n.Add((p - centre(p.y)).normalized);
                        uv.Add(new Vector2(1f - (float)s / seg, 1f - (float)i / (prof.Count - 1)));
                    }
                for (int i = 0; i < prof.Count - 1; i++)
                    for (int s = 0; s < seg; s++)
                    {
                        int a0 = b + i * (seg + 1) + s, a1 = a0 + 1, c0 = a0 + seg + 1, c1 = c0 + 1;
                        Vector3 outward = n[a0] + n[a1] + n[c0] + n[c1];
                        if (v[a0] != v[a1]) Tri(a0, a1, c1, outward);
                        if (v[c0] != v[c1]) Tri(a0, c1, c0, outward);
                    }
            }
            internal void Cap(float y, float r, int seg, bool top)
            {
                int c = v.Count; var nn = top ? Vector3.up : Vector3.down;
                v.Add(new Vector3(0f, y, 0f)); n.Add(nn); uv.Add(new Vector2(0.5f, 0.5f));
                for (int s = 0; s <= seg; s++)
                {
                    float a = s * 2f * Mathf.PI / seg; float x = (float)Math.Cos(a), z = (float)Math.Sin(a);
                    v.Add(new Vector3(x * r, y, z * r)); n.Add(nn); uv.Add(new Vector2(0.5f + x * 0.5f, 0.5f + z * 0.5f));
                }
                for (int s = 0; s < seg; s++) Tri(c, c + s + 1, c + s + 2, nn);
            }
        }

        static Mesh Build(PrimitiveType type)
        {
            var B = new Builder();
            switch (type)
            {
                case PrimitiveType.Cube:
                    B.Quad(new Vector3(0, 0, -0.5f), new Vector3(0.5f, 0, 0), new Vector3(0, 0.5f, 0), Vector3.back);
                    B.Quad(new Vector3(0, 0, 0.5f), new Vector3(-0.5f, 0, 0), new Vector3(0, 0.5f, 0), Vector3.forward);
                    B.Quad(new Vector3(0.5f, 0, 0), new Vector3(0, 0, 0.5f), new Vector3(0, 0.5f, 0), Vector3.right);
                    B.Quad(new Vector3(-0.5f, 0, 0), new Vector3(0, 0, -0.5f), new Vector3(0, 0.5f, 0), Vector3.left);
                    B.Quad(new Vector3(0, 0.5f, 0), new Vector3(0.5f, 0, 0), new Vector3(0, 0, 0.5f), Vector3.up);
                    B.Quad(new Vector3(0, -0.5f, 0), new Vector3(0.5f, 0, 0), new Vector3(0, 0, -0.5f), Vector3.down);
                    break;
                case PrimitiveType.Quad:
                    B.Quad(Vector3.zero, new Vector3(0.5f, 0, 0), new Vector3(0, 0.5f, 0), Vector3.back);
                    break;
                case PrimitiveType.Plane:
                    for (int z = 0; z <= 10; z++)
                        for (int x = 0; x <= 10; x++) { B.v.Add(new Vector3(5f - x, 0f, 5f - z)); B.n.Add(Vector3.up); B.uv.Add(new Vector2(x / 10f, z / 10f)); }
                    for (int z = 0; z < 10; z++)
                        for (int x = 0; x < 10; x++)
                        {
                            int a = z * 11 + x, b = a + 1, c = a + 11, d = c + 1;
                            B.Tri(a, c, d, Vector3.up); B.Tri(a, d, b, Vector3.up);
                        }
                    break;
                case PrimitiveType.Sphere:
                    {
                        var prof = new List<Vector2>();
                        for (int i = 0; i <= 16; i++) { float a = i * Mathf.PI / 16; prof.Add(new Vector2(0.5f * (float)Math.Sin(a), 0.5f * (float)Math.Cos(a))); }
                        B.Lathe(prof, 24, y => Vector3.zero);
                        break;
                    }
                case PrimitiveType.Cylinder:
                    B.Lathe(new[] { new Vector2(0.5f, 1f), new Vector2(0.5f, -1f) }, 20, y => new Vector3(0f, y, 0f));
                    B.Cap(1f, 0.5f, 20, true); B.Cap(-1f, 0.5f, 20, false);
                    break;
                case PrimitiveType.Capsule:
                    {
                        var prof = new List<Vector2>();
                        for (int i = 0; i <= 8; i++) { float a = i * Mathf.PI / 16; prof.Add(new Vector2(0.5f * (float)Math.Sin(a), 0.5f + 0.5f * (float)Math.Cos(a))); }
                        for (int i = 8; i <= 16; i++) { float a = i * Mathf.PI / 16; prof.Add(new Vector2(0.5f * (float)Math.Sin(a), -0.5f + 0.5f * (float)Math.Cos(a))); }
                        B.Lathe(prof, 24, y => new Vector3(0f, Mathf.Clamp(y, -0.5f, 0.5f), 0f));
                        break;
                    }
            }
            var m = new Mesh { name = type.ToString() };
            m.vertices = B.v.ToArray(); m.normals = B.n.ToArray(); m.uv = B.uv.ToArray();
            m.triangles = B.t.ToArray();
            return m;
        }
    }
}

// Stand-in for Unity's engine (no rendering: textures, meshes and materials hold data only; cameras do their projection math).
// Camera: Unity's projection math (view = flip-Z of the inverse camera TRS, OpenGL-style projection), viewport/screen mapping, rays.
// Render() draws nothing: it clears its target (or the screen buffer) to the background colour.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }
    [Flags] public enum CameraType { Game = 1, SceneView = 2, Preview = 4, VR = 8, Reflection = 16 }
    public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2, CustomAxis = 3 }
    public enum StereoTargetEyeMask { None = 0, Left = 1, Right = 2, Both = 3 }

    public sealed class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);
        public static CameraCallback onPreCull, onPreRender, onPostRender;

        float m_Fov = 60f, m_Near = 0.3f, m_Far = 1000f, m_OrthoSize = 5f, m_Aspect = -1f;
        Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        Matrix4x4? m_Proj, m_View;

        public float fieldOfView { get => m_Fov; set => m_Fov = Mathf.Clamp(value, 1e-5f, 179f); }
        public float nearClipPlane { get => m_Near; set => m_Near = value; }
        public float farClipPlane { get => m_Far; set => m_Far = value; }
        public bool orthographic { get; set; }
        public float orthographicSize { get => m_OrthoSize; set => m_OrthoSize = value; }
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public float[] layerCullDistances { get; set; } = new float[32];
        public bool layerCullSpherical { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0.0196078438f);
        public RenderTexture targetTexture { get; set; }
        public int targetDisplay { get; set; }
        public bool allowMSAA { get; set; } = true;
        public bool allowHDR { get; set; } = true;
        public bool allowDynamicResolution { get; set; }
        public bool forceIntoRenderTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public RenderingPath actualRenderingPath => renderingPath == RenderingPath.UsePlayerSettings ? RenderingPath.Forward : renderingPath;
        public CameraType cameraType { get; set; } = CameraType.Game;
        public TransparencySortMode transparencySortMode { get; set; }
        public Vector3 transparencySortAxis { get; set; } = Vector3.forward;
        public StereoTargetEyeMask stereoTargetEye { get; set; } = StereoTargetEyeMask.Both;
        public bool usePhysicalProperties { get; set; }
        public float focalLength { get; set; } = 50f;
        public Vector2 sensorSize { get; set; } = new Vector2(36f, 24f);
        public Vector2 lensShift { get; set; }
        /// <summary>
        /// Always zero here; Unity reports the camera's speed in world space.
        /// </summary>
        public Vector3 velocity => Vector3.zero;
        public bool stereoEnabled => false;

        // Viewport rect (normalised) and its pixels on the target (the render texture, else the screen).
        public Rect rect { get => m_Rect; set => m_Rect = value; }
        int TargetW => targetTexture != null ? targetTexture.width : Math.Max(1, Screen.width);
        int TargetH => targetTexture != null ? targetTexture.height : Math.Max(1, Screen.height);
        Rect ClampedRect { get { var r = m_Rect; return Rect.MinMaxRect(Mathf.Clamp01(r.xMin), Mathf.Clamp01(r.yMin), Mathf.Clamp01(r.xMax), Mathf.Clamp01(r.yMax)); } }
        public Rect pixelRect
        {
            get { var r = ClampedRect; return new Rect(r.x * TargetW, r.y * TargetH, r.width * TargetW, r.height * TargetH); }
            set => m_Rect = new Rect(value.x / TargetW, value.y / TargetH, value.width / TargetW, value.height / TargetH);
        }
        public int pixelWidth => (int)Math.Round(pixelRect.width);
        public int pixelHeight => (int)Math.Round(pixelRect.height);
        public int scaledPixelWidth => pixelWidth;
        public int scaledPixelHeight => pixelHeight;
        public float aspect { get => m_Aspect > 0f ? m_Aspect : (pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f); set => m_Aspect = value; }
        public void ResetAspect() => m_Aspect = -1f;

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Proj.HasValue) return m_Proj.Value;
                if (orthographic) { float h = m_OrthoSize, w = h * aspect; return Matrix4x4.Ortho(-w, w, -h, h, m_Near, m_Far); }
                return Matrix4x4.Perspective(m_Fov, aspect, m_Near, m_Far);
            }
            set => m_Proj = value;
        }
        public Matrix4x4 nonJitteredProjectionMatrix { get => projectionMatrix; set => projectionMatrix = value; }
        public void ResetProjectionMatrix() => m_Proj = null;
        public Matrix4x4 worldToCameraMatrix
        {
            get => m_View ?? Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
            set => m_View = value;
        }
        public void ResetWorldToCameraMatrix() => m_View = null;
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;
        public Matrix4x4 previousViewProjectionMatrix => projectionMatrix * worldToCameraMatrix;

        // Screen points: x, y in pixels from the bottom-left of the target; z in world units in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
            var pr = pixelRect;
            if (clip.w == 0f) return new Vector3(pr.center.x, pr.center.y, -v.z);
            float nx = clip.x / clip.w, ny = clip.y / clip.w;
            return new Vector3(pr.x + (nx + 1f) * 0.5f * pr.width, pr.y + (ny + 1f) * 0.5f * pr.height, -v.z);
        }
        /// <summary>
        /// The eye argument is ignored here, as in every eye overload below; Unity uses it to pick
        /// that stereo eye's matrices.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position, MonoOrStereoscopicEye eye) => WorldToScreenPoint(position);
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var pr = pixelRect;
            float nx = pr.width != 0f ? (position.x - pr.x) / pr.width * 2f - 1f : 0f;
            float ny = pr.height != 0f ? (position.y - pr.y) / pr.height * 2f - 1f : 0f;
            Matrix4x4 p = projectionMatrix;
            float zv = -position.z;
            float w = p.m32 * zv + p.m33, cz = p.m22 * zv + p.m23;
            Vector4 view = p.inverse * new Vector4(nx * w, ny * w, cz, w);
            Vector3 vp = view.w != 0f ? new Vector3(view.x / view.w, view.y / view.w, view.z / view.w) : new Vector3(view.x, view.y, view.z);
            return cameraToWorldMatrix.MultiplyPoint3x4(vp);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position, MonoOrStereoscopicEye eye) => ScreenToWorldPoint(position);
        public Vector3 ScreenToViewportPoint(Vector3 position) { var pr = pixelRect; return new Vector3((position.x - pr.x) / pr.width, (position.y - pr.y) / pr.height, position.z); }
        public Vector3 ViewportToScreenPoint(Vector3 position) { var pr = pixelRect; return new Vector3(pr.x + position.x * pr.width, pr.y + position.y * pr.height, position.z); }
        public Vector3 WorldToViewportPoint(Vector3 position) => ScreenToViewportPoint(WorldToScreenPoint(position));
        public Vector3 WorldToViewportPoint(Vector3 position, MonoOrStereoscopicEye eye) => WorldToViewportPoint(position);
        public Vector3 ViewportToWorldPoint(Vector3 position) => ScreenToWorldPoint(ViewportToScreenPoint(position));
        public Vector3 ViewportToWorldPoint(Vector3 position, MonoOrStereoscopicEye eye) => ViewportToWorldPoint(position);
        // Rays start on the near plane and pass through the point (parallel to the view axis when orthographic).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 a = ScreenToWorldPoint(new Vector3(pos.x, pos.y, m_Near));
            Vector3 b = ScreenToWorldPoint(new Vector3(pos.x, pos.y, m_Near + 1f));
            return new Ray(a, b - a);
        }
        public Ray ScreenPointToRay(Vector3 pos, MonoOrStereoscopicEye eye) => ScreenPointToRay(pos);
        public Ray ViewportPointToRay(Vector3 pos) => ScreenPointToRay(ViewportToScreenPoint(pos));
        public Ray ViewportPointToRay(Vector3 pos, MonoOrStereoscopicEye eye) => ViewportPointToRay(pos);
        public void CalculateFrustumCorners(Rect viewport, float z, MonoOrStereoscopicEye eye, Vector3[] outCorners)
        {
            if (outCorners == null || outCorners.Length < 4) throw new ArgumentException("outCorners minimum size is 4", nameof(outCorners));
            Vector2[] c = { new Vector2(viewport.xMin, viewport.yMin), new Vector2(viewport.xMin, viewport.yMax), new Vector2(viewport.xMax, viewport.yMax), new Vector2(viewport.xMax, viewport.yMin) };
            Matrix4x4 v = worldToCameraMatrix;
            for (int i = 0; i < 4; i++) outCorners[i] = v.MultiplyPoint3x4(ViewportToWorldPoint(new Vector3(c[i].x, c[i].y, z)));
        }
        internal bool SeesBounds(Bounds b) => GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(this), b);

        public static Camera current { get; private set; }
        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c != null && c.enabled && c.gameObject.activeInHierarchy).OrderBy(c => c.depth).ToArray();
        public static int allCamerasCount => allCameras.Length;
        public static int GetAllCameras(Camera[] cameras) { var all = allCameras; int n = Math.Min(all.Length, cameras.Length); Array.Copy(all, cameras, n); return n; }
        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        // Draws nothing: clears its viewport of the target (or the screen buffer) as its clear flags say.
        public void Render()
        {
            var prev = current; current = this;
            try
            {
                onPreCull?.Invoke(this);
                onPreRender?.Invoke(this);
                var target = targetTexture ?? RenderTexture.ScreenBuffer;
                // A Skybox clear fills with the background colour here, where Unity draws the
                // skybox; Depth and Nothing leave the pixels as they were.
                if (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox) target.Fill(pixelRect, backgroundColor);
                onPostRender?.Invoke(this);
            }
            finally { current = prev; }
        }
        public void RenderWithShader(Shader shader, string replacementTag) => Render();
        /// <summary>
        /// Empty here, so no replacement shader is kept; Unity renders later frames with it.
        /// </summary>
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void ResetReplacementShader() { }
        /// <summary>
        /// Fills the whole texture with the background colour and reports success; Unity renders
        /// the scene into the six cube faces.
        /// </summary>
        public bool RenderToCubemap(RenderTexture rt) { rt.Fill(new Rect(0, 0, rt.width, rt.height), backgroundColor); return true; }

        public void CopyFrom(Camera other)
        {
            if (other == null) throw new ArgumentNullException(nameof(other));
            m_Fov = other.m_Fov; m_Near = other.m_Near; m_Far = other.m_Far; m_OrthoSize = other.m_OrthoSize; m_Aspect = other.m_Aspect; m_Rect = other.m_Rect;
            m_Proj = other.m_Proj; m_View = other.m_View; orthographic = other.orthographic; depth = other.depth; cullingMask = other.cullingMask; eventMask = other.eventMask;
            clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; targetTexture = other.targetTexture; targetDisplay = other.targetDisplay;
            allowMSAA = other.allowMSAA; allowHDR = other.allowHDR; useOcclusionCulling = other.useOcclusionCulling; depthTextureMode = other.depthTextureMode;
            renderingPath = other.renderingPath; layerCullDistances = (float[])other.layerCullDistances.Clone(); layerCullSpherical = other.layerCullSpherical;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        public enum MonoOrStereoscopicEye { Left = 0, Right = 1, Mono = 2 }
        public enum StereoscopicEye { Left = 0, Right = 1 }
    }

    public static class GeometryUtility
    {
        // Planes in Unity's order (left, right, bottom, top, near, far), normals pointing into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera) => CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
        public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
        {
            var planes = new Plane[6];
            CalculateFrustumPlanes(worldToProjectionMatrix, planes);
            return planes;
        }
        public static void CalculateFrustumPlanes(Camera camera, Plane[] planes) => CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix, planes);
        /// <summary>
        /// There is no length check here: a null or too-short array fails on indexing, and entries
        /// past the sixth are left untouched. Unity throws an ArgumentException unless the array
        /// holds exactly six planes.
        /// </summary>
        public static void CalculateFrustumPlanes(Matrix4x4 m, Plane[] planes)
        {
            Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
            Vector4[] p = { r3 + r0, r3 - r0, r3 + r1, r3 - r1, r3 + r2, r3 - r2 };
            for (int i = 0; i < 6; i++)
            {
                var n = new Vector3(p[i].x, p[i].y, p[i].z); float len = n.magnitude;
                planes[i] = new Plane(n / len, p[i].w / len);
            }
        }
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 lo = bounds.min, hi = bounds.max;
            foreach (var pl in planes)
            {
                Vector3 n = pl.normal;
                var pv = new Vector3(n.x >= 0f ? hi.x : lo.x, n.y >= 0f ? hi.y : lo.y, n.z >= 0f ? hi.z : lo.z);
                if (Vector3.Dot(n, pv) + pl.distance < 0f) return false;
            }
            return true;
        }
        public static Bounds CalculateBounds(Vector3[] positions, Matrix4x4 transform)
        {
            if (positions == null || positions.Length == 0) throw new ArgumentException("Zero-sized array is not allowed.");
            var b = new Bounds(transform.MultiplyPoint3x4(positions[0]), Vector3.zero);
            foreach (var p in positions) b.Encapsulate(transform.MultiplyPoint3x4(p));
            return b;
        }
    }

    public sealed class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    // UnityEngine.Graphics: copies between textures (no shading: a material is ignored).
    public sealed class Graphics
    {
        public static RenderTexture activeColorBuffer => RenderTexture.active;
        public static void Blit(Texture source, RenderTexture dest) => Copy(source, dest);
        public static void Blit(Texture source, RenderTexture dest, Material mat) => Copy(source, dest);
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) => Copy(source, dest);
        /// <summary>
        /// Scale and offset are ignored here; Unity applies them to the source coordinates.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset) => Copy(source, dest);
        public static void Blit(Texture source, Material mat) => Copy(source, RenderTexture.active);
        public static void Blit(Texture source, Material mat, int pass) => Copy(source, RenderTexture.active);
        /// <summary>
        /// Resamples to the destination's size here, where Unity copies texels directly and reports
        /// an error when sizes or formats differ. A destination that is neither a Texture2D nor a
        /// RenderTexture is silently skipped.
        /// </summary>
        public static void CopyTexture(Texture src, Texture dst)
        {
            if (dst is Texture2D t2) { var px = Sample(src, t2.width, t2.height); for (int i = 0; i < px.Length; i++) t2.m_Pixels[i] = t2.Store(px[i]); }
            else if (dst is RenderTexture rt) Copy(src, rt);
        }
        static void Copy(Texture source, RenderTexture dest)
        {
            var target = dest ?? RenderTexture.ScreenBuffer;
            var px = Sample(source, target.width, target.height);
            Array.Copy(px, target.Pixels, px.Length);
        }
        // Nearest-neighbour resample of a texture's pixels to w x h.
        static Color[] Sample(Texture src, int w, int h)
        {
            Color[] sp; int sw, sh;
            if (src is Texture2D t) { sp = t.m_Pixels; sw = t.width; sh = t.height; }
            else if (src is RenderTexture r) { sp = r.Pixels; sw = r.width; sh = r.height; }
            else return new Color[w * h];
            var o = new Color[w * h];
            for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) o[y * w + x] = sp[Math.Min(sh - 1, y * sh / h) * sw + Math.Min(sw - 1, x * sw / w)];
            return o;
        }
        /// <summary>
        /// These bodies are empty, so nothing is drawn here; Unity draws the mesh or texture.
        /// </summary>
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
        public static void DrawTexture(Rect screenRect, Texture texture) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
    }
}

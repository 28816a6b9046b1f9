// Stands in for Unity UI's graphics (UnityEngine.UI: Graphic, MaskableGraphic, Image, RawImage, Text, Mask, RectMask2D,
// mesh effects, VertexHelper). No rendering: a graphic keeps its color, material and texture, builds its vertices through
// OnPopulateMesh (and IMeshModifier effects) when dirty at the canvas update, and is hit tested by GraphicRaycaster.
// CrossFadeColor/CrossFadeAlpha fade the CanvasRenderer's color over the duration, as Unity's tween runner does (a coroutine
// of the graphic, a step a frame; at once when the duration is 0 or the graphic is inactive).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0, uv1, uv2, uv3;
        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero, normal = Vector3.back, tangent = new Vector4(1f, 0f, 0f, -1f),
            color = new Color32(255, 255, 255, 255), uv0 = Vector4.zero, uv1 = Vector4.zero, uv2 = Vector4.zero, uv3 = Vector4.zero
        };
    }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
        void LayoutComplete();
        void GraphicUpdateComplete();
        bool IsDestroyed();
    }

    public interface IMeshModifier { [Obsolete("use IMeshModifier.ModifyMesh (VertexHelper verts) instead", false)] void ModifyMesh(Mesh mesh); void ModifyMesh(VertexHelper verts); }
    public interface IMaterialModifier { Material GetModifiedMaterial(Material baseMaterial); }
    public interface IMaskable { void RecalculateMasking(); }
    public interface IClippable
    {
        GameObject gameObject { get; }
        void RecalculateClipping();
        RectTransform rectTransform { get; }
        void Cull(Rect clipRect, bool validRect);
        void SetClipRect(Rect value, bool validRect);
    }

    public class CanvasUpdateRegistry
    {
        static readonly CanvasUpdateRegistry s_Instance = new CanvasUpdateRegistry();
        readonly List<ICanvasElement> m_GraphicRebuildQueue = new List<ICanvasElement>();
        readonly List<ICanvasElement> m_LayoutRebuildQueue = new List<ICanvasElement>();
        public static CanvasUpdateRegistry instance => s_Instance;

        public static void RegisterCanvasElementForLayoutRebuild(ICanvasElement element) => TryRegisterCanvasElementForLayoutRebuild(element);
        public static bool TryRegisterCanvasElementForLayoutRebuild(ICanvasElement element)
        {
            if (s_Instance.m_LayoutRebuildQueue.Contains(element)) return false;
            s_Instance.m_LayoutRebuildQueue.Add(element); return true;
        }
        public static void RegisterCanvasElementForGraphicRebuild(ICanvasElement element) => TryRegisterCanvasElementForGraphicRebuild(element);
        /// <summary>
        /// Registering while the graphic pass runs still succeeds in this stub, and the element is
        /// rebuilt at the next update because the pass works on a copy of the queue. Unity instead
        /// logs an error and returns false.
        /// </summary>
        public static bool TryRegisterCanvasElementForGraphicRebuild(ICanvasElement element)
        {
            if (s_Instance.m_GraphicRebuildQueue.Contains(element)) return false;
            s_Instance.m_GraphicRebuildQueue.Add(element); return true;
        }
        public static void UnRegisterCanvasElementForRebuild(ICanvasElement element)
        {
            s_Instance.m_LayoutRebuildQueue.Remove(element); s_Instance.m_GraphicRebuildQueue.Remove(element);
        }
        /// <summary>
        /// In this stub this always gives false, even during the layout stages of
        /// PerformGraphicUpdate. Unity gives true while its layout rebuild is running.
        /// </summary>
        public static bool IsRebuildingLayout() => false;
        public static bool IsRebuildingGraphics() => s_Rebuilding;
        static bool s_Rebuilding;

        static bool Alive(ICanvasElement e) => e != null && !(e is Object o && o == null) && !e.IsDestroyed();

        /// <summary>
        /// Unlike Unity, this stub runs every stage of one element before moving to the next, keeps
        /// queue order instead of sorting layout elements by hierarchy depth, and runs no clipping
        /// pass between layout and graphics. An exception thrown by Rebuild ends the whole pass
        /// here, whereas Unity logs it and goes on with the remaining elements.
        /// </summary>
        internal static void PerformGraphicUpdate()
        {
            var layout = s_Instance.m_LayoutRebuildQueue.ToArray();
            s_Instance.m_LayoutRebuildQueue.Clear();
            foreach (var e in layout)
                if (Alive(e)) { for (int i = 0; i <= (int)CanvasUpdate.PostLayout; i++) e.Rebuild((CanvasUpdate)i); e.LayoutComplete(); }

            var graphics = s_Instance.m_GraphicRebuildQueue.ToArray();
            s_Instance.m_GraphicRebuildQueue.Clear();
            s_Rebuilding = true;
            try
            {
                foreach (var e in graphics)
                    if (Alive(e)) { e.Rebuild(CanvasUpdate.PreRender); e.Rebuild(CanvasUpdate.LatePreRender); e.GraphicUpdateComplete(); }
            }
            finally { s_Rebuilding = false; }
        }
    }

    public class VertexHelper : IDisposable
    {
        readonly List<Vector3> m_Positions = new List<Vector3>();
        readonly List<Color32> m_Colors = new List<Color32>();
        readonly List<Vector4> m_Uv0S = new List<Vector4>(), m_Uv1S = new List<Vector4>(), m_Uv2S = new List<Vector4>(), m_Uv3S = new List<Vector4>();
        readonly List<Vector3> m_Normals = new List<Vector3>();
        readonly List<Vector4> m_Tangents = new List<Vector4>();
        readonly List<int> m_Indices = new List<int>();

        public VertexHelper() { }
        /// <summary>
        /// The mesh argument is ignored in this stub, so the helper starts empty. Unity's
        /// constructor copies the mesh's vertices and indices into the helper.
        /// </summary>
        public VertexHelper(Mesh m) { }

        public void Clear()
        {
            m_Positions.Clear(); m_Colors.Clear(); m_Uv0S.Clear(); m_Uv1S.Clear(); m_Uv2S.Clear(); m_Uv3S.Clear();
            m_Normals.Clear(); m_Tangents.Clear(); m_Indices.Clear();
        }
        public int currentVertCount => m_Positions.Count;
        public int currentIndexCount => m_Indices.Count;

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex.position = m_Positions[i]; vertex.color = m_Colors[i];
            vertex.uv0 = m_Uv0S[i]; vertex.uv1 = m_Uv1S[i]; vertex.uv2 = m_Uv2S[i]; vertex.uv3 = m_Uv3S[i];
            vertex.normal = m_Normals[i]; vertex.tangent = m_Tangents[i];
        }
        public void SetUIVertex(UIVertex vertex, int i)
        {
            m_Positions[i] = vertex.position; m_Colors[i] = vertex.color;
            m_Uv0S[i] = vertex.uv0; m_Uv1S[i] = vertex.uv1; m_Uv2S[i] = vertex.uv2; m_Uv3S[i] = vertex.uv3;
            m_Normals[i] = vertex.normal; m_Tangents[i] = vertex.tangent;
        }
        /// <summary>
        /// This is an empty body in this stub, so the mesh is left unchanged. Unity writes the
        /// collected vertices, uvs and triangles into the mesh.
        /// </summary>
        public void FillMesh(Mesh mesh) { }
        public void Dispose() => Clear();

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0, Vector4 uv1, Vector4 uv2, Vector4 uv3, Vector3 normal, Vector4 tangent)
        {
            m_Positions.Add(position); m_Colors.Add(color);
            m_Uv0S.Add(uv0); m_Uv1S.Add(uv1); m_Uv2S.Add(uv2); m_Uv3S.Add(uv3);
            m_Normals.Add(normal); m_Tangents.Add(tangent);
        }
        public void AddVert(Vector3 position, Color32 color, Vector4 uv0, Vector4 uv1, Vector3 normal, Vector4 tangent) => AddVert(position, color, uv0, uv1, Vector4.zero, Vector4.zero, normal, tangent);
        public void AddVert(Vector3 position, Color32 color, Vector4 uv0) => AddVert(position, color, uv0, Vector4.zero, UIVertex.simpleVert.normal, UIVertex.simpleVert.tangent);
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => AddVert(position, color, (Vector4)uv0);
        public void AddVert(UIVertex v) => AddVert(v.position, v.color, v.uv0, v.uv1, v.uv2, v.uv3, v.normal, v.tangent);
        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = currentVertCount;
            for (int i = 0; i < 4; i++) AddVert(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }
        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
        {
            if (verts != null) foreach (var v in verts) AddVert(v);
            if (indices != null) m_Indices.AddRange(indices);
        }
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            int start = currentVertCount;
            foreach (var v in verts) AddVert(v);
            for (int i = 0; i < verts.Count; i++) m_Indices.Add(start + i);
        }
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            if (stream == null) return;
            stream.Clear();
            foreach (int i in m_Indices) { var v = new UIVertex(); PopulateUIVertex(ref v, i); stream.Add(v); }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        static Material s_DefaultUI;
        static readonly VertexHelper s_VertexHelper = new VertexHelper();

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [SerializeField] Vector4 m_RaycastPadding;
        [NonSerialized] bool m_VertsDirty, m_MaterialDirty;
        [NonSerialized] CanvasRenderer m_CanvasRenderer;

        public static Material defaultGraphicMaterial
        {
            get { if (s_DefaultUI == null) s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }; return s_DefaultUI; }
        }
        protected static Texture2D s_WhiteTexture => Texture2D.whiteTexture;

        public virtual Color color { get => m_Color; set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public Vector4 raycastPadding { get => m_RaycastPadding; set => m_RaycastPadding = value; }
        /// <summary>
        /// This stub never reads this flag, and UpdateGeometry always calls the VertexHelper
        /// overload of OnPopulateMesh. In Unity, true selects the legacy path through the Mesh
        /// overload and IMeshModifier.ModifyMesh(Mesh).
        /// </summary>
        protected bool useLegacyMeshGeneration { get; set; } = true;

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>The nearest active and enabled Canvas on this object or above it.</summary>
        public Canvas canvas
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    foreach (var c in t.GetComponents<Canvas>()) if (c.isActiveAndEnabled) return c;
                return null;
            }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                    if (m_CanvasRenderer == null) m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                }
                return m_CanvasRenderer;
            }
        }

        /// <summary>Draw order within the sorting canvas (hierarchy order, later is in front); -1 when not drawn.</summary>
        public int depth
        {
            get
            {
                if (!isActiveAndEnabled) return -1;
                var c = canvas;
                if (c == null) return -1;
                return GraphicDepth.Of(this, c);
            }
        }

        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
        }
        public virtual Material materialForRendering
        {
            get
            {
                var mat = material;
                foreach (var c in GetComponents<Component>())
                    if (c is IMaterialModifier m && !(c is Behaviour b && !b.isActiveAndEnabled)) mat = m.GetModifiedMaterial(mat);
                return mat;
            }
        }
        public virtual Texture mainTexture => s_WhiteTexture;

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty()
        {
            if (!IsActive()) return;
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            m_OnDirtyLayoutCallback?.Invoke();
        }
        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            m_VertsDirty = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
            m_OnDirtyVertsCallback?.Invoke();
        }
        public virtual void SetMaterialDirty()
        {
            if (!IsActive()) return;
            m_MaterialDirty = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
            m_OnDirtyMaterialCallback?.Invoke();
        }

        UnityAction m_OnDirtyLayoutCallback, m_OnDirtyVertsCallback, m_OnDirtyMaterialCallback;
        public void RegisterDirtyLayoutCallback(UnityAction action) => m_OnDirtyLayoutCallback += action;
        public void UnregisterDirtyLayoutCallback(UnityAction action) => m_OnDirtyLayoutCallback -= action;
        public void RegisterDirtyVerticesCallback(UnityAction action) => m_OnDirtyVertsCallback += action;
        public void UnregisterDirtyVerticesCallback(UnityAction action) => m_OnDirtyVertsCallback -= action;
        public void RegisterDirtyMaterialCallback(UnityAction action) => m_OnDirtyMaterialCallback += action;
        public void UnregisterDirtyMaterialCallback(UnityAction action) => m_OnDirtyMaterialCallback -= action;

        protected override void OnRectTransformDimensionsChange() { if (gameObject.activeInHierarchy) { SetLayoutDirty(); SetVerticesDirty(); } }
        protected override void OnBeforeTransformParentChanged() { LayoutRebuilder.MarkLayoutForRebuild(rectTransform); }
        protected override void OnTransformParentChanged() { base.OnTransformParentChanged(); if (IsActive()) SetAllDirty(); }
        protected override void OnCanvasHierarchyChanged() { }
        protected override void OnDidApplyAnimationProperties() => SetAllDirty();

        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }
        /// <summary>
        /// Unlike Unity, this stub does not clear the CanvasRenderer here, so its color and
        /// material settings stay in place while the graphic is disabled.
        /// </summary>
        protected override void OnDisable()
        {
            CanvasUpdateRegistry.UnRegisterCanvasElementForRebuild(this);
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }
        protected override void OnDestroy() { CanvasUpdateRegistry.UnRegisterCanvasElementForRebuild(this); base.OnDestroy(); }

        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update != CanvasUpdate.PreRender || canvasRenderer.cull) return;
            if (m_VertsDirty) { UpdateGeometry(); m_VertsDirty = false; }
            if (m_MaterialDirty) { UpdateMaterial(); m_MaterialDirty = false; }
        }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }

        protected virtual void UpdateMaterial()
        {
            if (!IsActive()) return;
            canvasRenderer.materialCount = 1;
            canvasRenderer.SetMaterial(materialForRendering, 0);
            canvasRenderer.SetTexture(mainTexture);
        }

        /// <summary>Builds the vertices (OnPopulateMesh, then every enabled IMeshModifier), as Unity does; nothing is drawn.</summary>
        protected virtual void UpdateGeometry()
        {
            var rt = rectTransform;
            if (rt != null && rt.rect.width >= 0 && rt.rect.height >= 0) OnPopulateMesh(s_VertexHelper);
            else s_VertexHelper.Clear();
            foreach (var c in GetComponents<Component>())
                if (c is IMeshModifier m && !(c is Behaviour b && !b.isActiveAndEnabled)) m.ModifyMesh(s_VertexHelper);
            lastVertexCount = s_VertexHelper.currentVertCount;
        }

        /// <summary>Vertex count of the last geometry build.</summary>
        internal int lastVertexCount { get; private set; }

        [Obsolete("Use OnPopulateMesh(VertexHelper vh) instead.", false)]
        protected virtual void OnPopulateMesh(Mesh m) { }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            var v = new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);
            Color32 color32 = color;
            vh.Clear();
            vh.AddVert(new Vector3(v.x, v.y), color32, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(v.x, v.w), color32, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(v.z, v.w), color32, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(v.z, v.y), color32, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        public virtual void SetNativeSize() { }

        /// <summary>Unity's hit filter walk: every ICanvasRaycastFilter from here up (CanvasGroups after one that ignores parents are skipped; stops above an overrideSorting canvas).</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return false;
            bool ignoreParentGroups = false, continueTraversal = true;
            for (var t = transform; t != null; t = continueTraversal ? t.parent : null)
            {
                foreach (var component in t.GetComponents<Component>())
                {
                    if (component is Canvas cv && cv.overrideSorting) continueTraversal = false;
                    if (!(component is ICanvasRaycastFilter filter)) continue;
                    if (component is Behaviour b && !b.enabled) continue;
                    bool valid = true;
                    if (component is CanvasGroup group)
                    {
                        if (!ignoreParentGroups && group.ignoreParentGroups) { ignoreParentGroups = true; valid = filter.IsRaycastLocationValid(sp, eventCamera); }
                        else if (!ignoreParentGroups) valid = filter.IsRaycastLocationValid(sp, eventCamera);
                    }
                    else valid = filter.IsRaycastLocationValid(sp, eventCamera);
                    if (!valid) return false;
                }
            }
            return true;
        }

        public Vector2 PixelAdjustPoint(Vector2 point)
        {
            var c = canvas;
            if (!c || c.renderMode == RenderMode.WorldSpace || c.scaleFactor == 0.0f || !c.pixelPerfect) return point;
            return RectTransformUtility.PixelAdjustPoint(point, transform, c);
        }

        public Rect GetPixelAdjustedRect()
        {
            var c = canvas;
            if (!c || c.renderMode == RenderMode.WorldSpace || c.scaleFactor == 0.0f || !c.pixelPerfect) return rectTransform.rect;
            return RectTransformUtility.PixelAdjustRect(rectTransform, c);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (canvasRenderer == null || (!useRGB && !useAlpha)) return;
            var current = canvasRenderer.GetColor();
            if (!useRGB) { targetColor.r = current.r; targetColor.g = current.g; targetColor.b = current.b; }
            if (!useAlpha) targetColor.a = current.a;
            if (m_Fade != null) StopCoroutine(m_Fade);
            m_Fade = null;
            if (duration <= 0 || !gameObject.activeInHierarchy) canvasRenderer.SetColor(targetColor);
            else m_Fade = StartCoroutine(Fade(current, targetColor, duration, ignoreTimeScale));
        }

        Coroutine m_Fade;

        System.Collections.IEnumerator Fade(Color from, Color to, float duration, bool ignoreTimeScale)
        {
            for (float elapsed = 0; elapsed < duration; )
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetColor(Color.Lerp(from, to, elapsed / duration));
                yield return null;
            }
            m_Fade = null;
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);

        /// <summary>
        /// In this stub only pending vertex changes requeue a graphic that becomes visible again.
        /// Unity also requeues when only the material is dirty, so here a material change made
        /// while the graphic was culled waits for the next dirty call.
        /// </summary>
        public virtual void OnCullingChanged() { if (!canvasRenderer.cull && m_VertsDirty) CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this); }

        Transform ICanvasElement.transform => transform;
    }

    /// <summary>Draw order of graphics: a depth-first walk of the sorting canvas (root or overrideSorting) in sibling order.</summary>
    internal static class GraphicDepth
    {
        internal static Canvas SortingRoot(Canvas c)
        {
            while (!c.isRootCanvas && !c.overrideSorting) c = c.parentCanvas;
            return c;
        }

        internal static int Of(Graphic g, Canvas c) => Map(SortingRoot(c)).TryGetValue(g, out int d) ? d : -1;

        /// <summary>Depth of every drawn graphic under a sorting root, in one walk.</summary>
        internal static Dictionary<Graphic, int> Map(Canvas root)
        {
            var map = new Dictionary<Graphic, int>();
            if (root != null) Walk(root.transform, root, map);
            return map;
        }

        static void Walk(Transform t, Canvas root, Dictionary<Graphic, int> map)
        {
            if (!t.gameObject.activeInHierarchy) return;
            if (t != root.transform)
                foreach (var cv in t.GetComponents<Canvas>())
                    if (cv.isActiveAndEnabled && cv.overrideSorting) return;
            foreach (var g in t.GetComponents<Graphic>())
                if (g.isActiveAndEnabled) map[g] = map.Count;
            for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), root, map);
        }
    }

    public abstract class MaskableGraphic : Graphic, IClippable, IMaskable, IMaterialModifier
    {
        [Serializable] public class CullStateChangedEvent : UnityEvent<bool> { }

        [SerializeField] bool m_Maskable = true;
        [SerializeField] CullStateChangedEvent m_OnCullStateChanged = new CullStateChangedEvent();
        [NonSerialized] protected bool m_ShouldRecalculateStencil = true;
        [NonSerialized] protected Material m_MaskMaterial;
        [NonSerialized] protected int m_StencilValue;

        public CullStateChangedEvent onCullStateChanged { get => m_OnCullStateChanged; set => m_OnCullStateChanged = value; }
        public bool maskable { get => m_Maskable; set { if (value == m_Maskable) return; m_Maskable = value; m_ShouldRecalculateStencil = true; SetMaterialDirty(); } }
        public bool isMaskingGraphic { get; set; }

        /// <summary>
        /// This stub returns the base material unchanged and builds no stencil material. In Unity,
        /// a maskable graphic under a Mask gets a stencil material here.
        /// </summary>
        public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;

        public virtual void Cull(Rect clipRect, bool validRect)
        {
            bool cull = !validRect || !clipRect.Overlaps(rootCanvasRect, true);
            if (canvasRenderer.cull != cull) { canvasRenderer.cull = cull; m_OnCullStateChanged.Invoke(cull); OnCullingChanged(); }
        }

        Rect rootCanvasRect
        {
            get
            {
                var corners = new Vector3[4];
                rectTransform.GetWorldCorners(corners);
                var c = canvas;
                if (c != null)
                {
                    var rootTransform = c.rootCanvas.transform;
                    for (int i = 0; i < 4; ++i) corners[i] = rootTransform.InverseTransformPoint(corners[i]);
                }
                return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
            }
        }

        public virtual void SetClipRect(Rect clipRect, bool validRect)
        {
            if (validRect) canvasRenderer.EnableRectClipping(clipRect); else canvasRenderer.DisableRectClipping();
        }
        /// <summary>
        /// This is an empty body in this stub. Unity passes the softness on to the CanvasRenderer.
        /// </summary>
        public virtual void SetClipSoftness(Vector2 clipSoftness) { }
        /// <summary>
        /// This is an empty body in this stub, so the graphic never finds or registers with a
        /// parent RectMask2D. Unity does that here.
        /// </summary>
        public virtual void RecalculateClipping() { }
        public virtual void RecalculateMasking() { m_ShouldRecalculateStencil = true; SetMaterialDirty(); }

        protected override void OnEnable() { base.OnEnable(); m_ShouldRecalculateStencil = true; }
        protected override void OnDisable() { base.OnDisable(); m_ShouldRecalculateStencil = true; }
    }

    public class Image : MaskableGraphic, ILayoutElement, ICanvasRaycastFilter
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
        public enum OriginHorizontal { Left, Right }
        public enum OriginVertical { Bottom, Top }
        public enum Origin90 { BottomLeft, TopLeft, TopRight, BottomRight }
        public enum Origin180 { Bottom, Left, Top, Right }
        public enum Origin360 { Bottom, Right, Top, Left }

        [SerializeField] Sprite m_Sprite;
        [NonSerialized] Sprite m_OverrideSprite;
        [SerializeField] Type m_Type = Type.Simple;
        [SerializeField] bool m_PreserveAspect;
        [SerializeField] bool m_FillCenter = true;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] float m_FillAmount = 1.0f;
        [SerializeField] bool m_FillClockwise = true;
        [SerializeField] int m_FillOrigin;
        [SerializeField] bool m_UseSpriteMesh;
        [SerializeField] float m_PixelsPerUnitMultiplier = 1.0f;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                if (m_Sprite == value) return;
                m_Sprite = value;
                SetAllDirty();
            }
        }
        public void DisableSpriteOptimizations() { }
        public Sprite overrideSprite { get => activeSprite; set { if (m_OverrideSprite == value) return; m_OverrideSprite = value; SetAllDirty(); } }
        Sprite activeSprite => m_OverrideSprite != null ? m_OverrideSprite : sprite;

        public Type type { get => m_Type; set { if (m_Type == value) return; m_Type = value; SetVerticesDirty(); } }
        public bool preserveAspect { get => m_PreserveAspect; set { if (m_PreserveAspect == value) return; m_PreserveAspect = value; SetVerticesDirty(); } }
        public bool fillCenter { get => m_FillCenter; set { if (m_FillCenter == value) return; m_FillCenter = value; SetVerticesDirty(); } }
        public FillMethod fillMethod { get => m_FillMethod; set { if (m_FillMethod == value) return; m_FillMethod = value; SetVerticesDirty(); m_FillOrigin = 0; } }
        public float fillAmount { get => m_FillAmount; set { float v = Mathf.Clamp01(value); if (m_FillAmount == v) return; m_FillAmount = v; SetVerticesDirty(); } }
        public bool fillClockwise { get => m_FillClockwise; set { if (m_FillClockwise == value) return; m_FillClockwise = value; SetVerticesDirty(); } }
        public int fillOrigin { get => m_FillOrigin; set { if (m_FillOrigin == value) return; m_FillOrigin = value; SetVerticesDirty(); } }
        public bool useSpriteMesh { get => m_UseSpriteMesh; set { if (m_UseSpriteMesh == value) return; m_UseSpriteMesh = value; SetVerticesDirty(); } }
        public float alphaHitTestMinimumThreshold { get; set; }
        [Obsolete("eventAlphaThreshold has been deprecated. Use eventMinimumAlphaThreshold instead (UnityUpgradable) -> alphaHitTestMinimumThreshold")]
        public float eventAlphaThreshold { get => 1 - alphaHitTestMinimumThreshold; set => alphaHitTestMinimumThreshold = 1 - value; }
        public float pixelsPerUnitMultiplier { get => m_PixelsPerUnitMultiplier; set => m_PixelsPerUnitMultiplier = Mathf.Max(0.01f, value); }

        public bool hasBorder => activeSprite != null && activeSprite.border.sqrMagnitude > 0f;

        public float pixelsPerUnit
        {
            get
            {
                float spritePixelsPerUnit = activeSprite != null ? activeSprite.pixelsPerUnit : 100;
                var c = canvas;
                float referencePixelsPerUnit = c != null ? c.referencePixelsPerUnit : 100;
                return spritePixelsPerUnit / referencePixelsPerUnit;
            }
        }
        protected float multipliedPixelsPerUnit => pixelsPerUnit * m_PixelsPerUnitMultiplier;

        public override Texture mainTexture
        {
            get
            {
                if (activeSprite == null)
                {
                    if (material != null && material.mainTexture != null) return material.mainTexture;
                    return s_WhiteTexture;
                }
                return activeSprite.texture;
            }
        }

        public override void SetNativeSize()
        {
            var s = activeSprite;
            if (s == null) return;
            float w = s.rect.width / pixelsPerUnit, h = s.rect.height / pixelsPerUnit;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(w, h);
            SetAllDirty();
        }

        /// <summary>
        /// Only a single quad with uvs from 0 to 1 is built here, not the sprite's atlas uvs.
        /// Sliced, Tiled and radial Filled images are drawn like Simple, and sprite meshes are not
        /// used. A horizontal or vertical fill shrinks the quad but keeps full uvs. For example, a
        /// width of 100 with fillAmount 0.25 and origin 0 gives x1 = x0 + 25. Unity slices, tiles,
        /// fills radially and trims the uvs too.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            if (activeSprite == null) { base.OnPopulateMesh(toFill); return; }
            var r = GetDrawingDimensions(preserveAspect);
            Color32 c = color;
            toFill.Clear();
            if (type == Type.Filled && fillAmount < 0.001f) return;
            float x0 = r.x, y0 = r.y, x1 = r.z, y1 = r.w;
            if (type == Type.Filled && (fillMethod == FillMethod.Horizontal || fillMethod == FillMethod.Vertical))
            {
                if (fillMethod == FillMethod.Horizontal) { float w = (x1 - x0) * fillAmount; if (fillOrigin == 1) x0 = x1 - w; else x1 = x0 + w; }
                else { float h = (y1 - y0) * fillAmount; if (fillOrigin == 1) y0 = y1 - h; else y1 = y0 + h; }
            }
            toFill.AddVert(new Vector3(x0, y0), c, new Vector2(0, 0));
            toFill.AddVert(new Vector3(x0, y1), c, new Vector2(0, 1));
            toFill.AddVert(new Vector3(x1, y1), c, new Vector2(1, 1));
            toFill.AddVert(new Vector3(x1, y0), c, new Vector2(1, 0));
            toFill.AddTriangle(0, 1, 2);
            toFill.AddTriangle(2, 3, 0);
        }

        /// <summary>
        /// Only preserveAspect adjusts the rect here. Unity also insets it by the sprite's padding.
        /// </summary>
        Vector4 GetDrawingDimensions(bool shouldPreserveAspect)
        {
            var size = activeSprite == null ? Vector2.zero : activeSprite.rect.size;
            var r = GetPixelAdjustedRect();
            if (shouldPreserveAspect && size.sqrMagnitude > 0.0f)
            {
                float spriteRatio = size.x / size.y, rectRatio = r.width / r.height;
                if (spriteRatio > rectRatio)
                {
                    float oldHeight = r.height; r.height = r.width * (1.0f / spriteRatio);
                    r.y += (oldHeight - r.height) * rectTransform.pivot.y;
                }
                else
                {
                    float oldWidth = r.width; r.width = r.height * spriteRatio;
                    r.x += (oldWidth - r.width) * rectTransform.pivot.x;
                }
            }
            return new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        public virtual float preferredWidth
        {
            get
            {
                if (activeSprite == null) return 0;
                if (type == Type.Sliced || type == Type.Tiled) return (activeSprite.border.x + activeSprite.border.z) / multipliedPixelsPerUnit;
                return activeSprite.rect.size.x / pixelsPerUnit;
            }
        }
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight
        {
            get
            {
                if (activeSprite == null) return 0;
                if (type == Type.Sliced || type == Type.Tiled) return (activeSprite.border.y + activeSprite.border.w) / multipliedPixelsPerUnit;
                return activeSprite.rect.size.y / pixelsPerUnit;
            }
        }
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;

        /// <summary>With a threshold above 0, reads the sprite texture's alpha under the point (as Unity, needs a readable texture).</summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            if (alphaHitTestMinimumThreshold <= 0) return true;
            if (alphaHitTestMinimumThreshold > 1) return false;
            var s = activeSprite;
            if (s == null || s.texture == null) return true;
            // The point is mapped straight across the pixel-adjusted rect whatever the image type
            // is. Unity maps Sliced and Tiled images through the sprite borders, and
            // preserve-aspect images through the drawn area.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out var local)) return false;
            var rect = GetPixelAdjustedRect();
            local.x += rectTransform.pivot.x * rect.width;
            local.y += rectTransform.pivot.y * rect.height;
            float u = rect.width > 0 ? local.x / rect.width : 0, v = rect.height > 0 ? local.y / rect.height : 0;
            var tr = s.textureRect;
            float tu = (tr.x + tr.width * u) / s.texture.width, tv = (tr.y + tr.height * v) / s.texture.height;
            try { return s.texture.GetPixelBilinear(tu, tv).a >= alphaHitTestMinimumThreshold; }
            catch (Exception e) { Debug.LogError("Using alphaHitTestMinimumThreshold greater than 0 on Image whose sprite texture cannot be read. " + e.Message, this); return true; }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public override Texture mainTexture
        {
            get
            {
                if (m_Texture == null)
                {
                    if (material != null && material.mainTexture != null) return material.mainTexture;
                    return s_WhiteTexture;
                }
                return m_Texture;
            }
        }
        public Texture texture { get => m_Texture; set { if (m_Texture == value) return; m_Texture = value; SetVerticesDirty(); SetMaterialDirty(); } }
        public Rect uvRect { get => m_UVRect; set { if (m_UVRect == value) return; m_UVRect = value; SetVerticesDirty(); } }

        public override void SetNativeSize()
        {
            var tex = mainTexture;
            if (tex == null) return;
            int w = Mathf.RoundToInt(tex.width * uvRect.width), h = Mathf.RoundToInt(tex.height * uvRect.height);
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(w, h);
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            var v = new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(v.x, v.y), c, new Vector2(m_UVRect.xMin, m_UVRect.yMin));
            vh.AddVert(new Vector3(v.x, v.w), c, new Vector2(m_UVRect.xMin, m_UVRect.yMax));
            vh.AddVert(new Vector3(v.z, v.w), c, new Vector2(m_UVRect.xMax, m_UVRect.yMax));
            vh.AddVert(new Vector3(v.z, v.y), c, new Vector2(m_UVRect.xMax, m_UVRect.yMin));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] Font m_Font;
        [SerializeField] protected string m_Text = string.Empty;
        int m_FontSize = 14, m_MinSize = 10, m_MaxSize = 40;
        FontStyle m_FontStyle = FontStyle.Normal;
        TextAnchor m_Alignment = TextAnchor.UpperLeft;
        bool m_AlignByGeometry, m_RichText = true, m_BestFit;
        HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;
        float m_LineSpacing = 1f;

        public Font font { get => m_Font; set { if (m_Font == value) return; m_Font = value; SetAllDirty(); } }
        public virtual string text
        {
            get => m_Text;
            set
            {
                if (string.IsNullOrEmpty(value)) { if (string.IsNullOrEmpty(m_Text)) return; m_Text = ""; SetVerticesDirty(); }
                else if (m_Text != value) { m_Text = value; SetVerticesDirty(); SetLayoutDirty(); }
            }
        }
        public bool supportRichText { get => m_RichText; set { if (m_RichText == value) return; m_RichText = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool resizeTextForBestFit { get => m_BestFit; set { if (m_BestFit == value) return; m_BestFit = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public int resizeTextMinSize { get => m_MinSize; set { if (m_MinSize == value) return; m_MinSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public int resizeTextMaxSize { get => m_MaxSize; set { if (m_MaxSize == value) return; m_MaxSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public TextAnchor alignment { get => m_Alignment; set { if (m_Alignment == value) return; m_Alignment = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool alignByGeometry { get => m_AlignByGeometry; set { if (m_AlignByGeometry == value) return; m_AlignByGeometry = value; SetVerticesDirty(); } }
        public int fontSize { get => m_FontSize; set { if (m_FontSize == value) return; m_FontSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public HorizontalWrapMode horizontalOverflow { get => m_HorizontalOverflow; set { if (m_HorizontalOverflow == value) return; m_HorizontalOverflow = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public VerticalWrapMode verticalOverflow { get => m_VerticalOverflow; set { if (m_VerticalOverflow == value) return; m_VerticalOverflow = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public float lineSpacing { get => m_LineSpacing; set { if (m_LineSpacing == value) return; m_LineSpacing = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public FontStyle fontStyle { get => m_FontStyle; set { if (m_FontStyle == value) return; m_FontStyle = value; SetVerticesDirty(); SetLayoutDirty(); } }

        public float pixelsPerUnit
        {
            get
            {
                var c = canvas;
                if (!c) return 1;
                if (!font || font.dynamic) return c.scaleFactor;
                if (m_FontSize <= 0 || font.fontSize <= 0) return 1;
                return font.fontSize / (float)m_FontSize;
            }
        }

        public override Texture mainTexture => font != null && font.material != null && font.material.mainTexture != null ? font.material.mainTexture : base.mainTexture;

        /// <summary>Size in use: with best fit, the largest size in [min, max] whose text fits the rect.</summary>
        internal int effectiveFontSize
        {
            get
            {
                if (!m_BestFit) return m_FontSize;
                var r = rectTransform.rect;
                for (int s = m_MaxSize; s > m_MinSize; s--)
                {
                    var m = Measure(s, m_HorizontalOverflow == HorizontalWrapMode.Wrap ? r.width : 0);
                    if (m.y <= r.height && (m_HorizontalOverflow == HorizontalWrapMode.Overflow || m.x <= r.width)) return s;
                }
                return m_MinSize;
            }
        }

        Vector2 Measure(float size, float wrapWidth) =>
            TextMetrics.Measure(m_RichText ? TextMetrics.StripTags(m_Text) : m_Text, size, 0f, wrapWidth, size * TextMetrics.LegacyLineHeight * m_LineSpacing, m_FontStyle == FontStyle.Bold || m_FontStyle == FontStyle.BoldAndItalic);

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        public virtual float preferredWidth => Measure(m_FontSize, 0f).x;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight => Measure(m_FontSize, m_HorizontalOverflow == HorizontalWrapMode.Wrap ? rectTransform.rect.width : 0f).y;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            // One quad per visible character, laid left to right; enough for effects that walk the vertices.
            toFill.Clear();
            if (font == null || string.IsNullOrEmpty(m_Text)) return;
            // Alignment, wrapping, vertical overflow and kerning are not applied to these quads,
            // and their uvs are fixed corners rather than glyph uvs. Unity's Text lays glyphs out
            // with its text generator.
            var r = GetPixelAdjustedRect();
            float size = effectiveFontSize, x = r.xMin, y = r.yMax - size;
            Color32 c = color;
            foreach (char ch in supportRichText ? TextMetrics.StripTags(m_Text) : m_Text)
            {
                if (ch == '\n') { x = r.xMin; y -= size * TextMetrics.LegacyLineHeight * m_LineSpacing; continue; }
                float w = TextMetrics.CharWidth(ch, size);
                if (!char.IsWhiteSpace(ch))
                {
                    int i = toFill.currentVertCount;
                    toFill.AddVert(new Vector3(x, y), c, Vector2.zero);
                    toFill.AddVert(new Vector3(x, y + size), c, Vector2.up);
                    toFill.AddVert(new Vector3(x + w, y + size), c, Vector2.one);
                    toFill.AddVert(new Vector3(x + w, y), c, Vector2.right);
                    toFill.AddTriangle(i, i + 1, i + 2); toFill.AddTriangle(i + 2, i + 3, i);
                }
                x += w;
            }
        }

        public override string ToString() => text;
    }

    /// <summary>
    /// Text size estimate shared by Text and TMP_Text (no glyph rendering): per-character advance in em
    /// (wide CJK/full-width 1.0, capitals 0.67, digits 0.56, narrow punctuation 0.28, others 0.5), greedy word wrap.
    /// </summary>
    internal static class TextMetrics
    {
        internal const float LegacyLineHeight = 1.15f;
        static readonly System.Text.RegularExpressions.Regex s_Tags = new System.Text.RegularExpressions.Regex("<[^<>]*>");

        internal static string StripTags(string s) => string.IsNullOrEmpty(s) ? "" : s_Tags.Replace(s, "");

        internal static bool IsWide(char c) =>
            (c >= 0x1100 && c <= 0x115F) || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3) ||
            (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60) || (c >= 0xFFE0 && c <= 0xFFE6);

        internal static float CharWidth(char c, float size, bool bold = false)
        {
            float em;
            if (c == '\t') em = 1.12f;
            else if (IsWide(c)) em = 1f;
            else if (c == ' ' || "iljt.,;:!|'`()[]{}".IndexOf(c) >= 0) em = 0.28f;
            else if (char.IsDigit(c)) em = 0.56f;
            else if (char.IsUpper(c) || c == 'm' || c == 'w' || c == '@' || c == '%') em = 0.67f;
            else em = 0.5f;
            return em * size * (bold ? 1.08f : 1f);
        }

        /// <summary>(widest line, total height) of text at size; wrapWidth &lt;= 0 means no wrapping.</summary>
        internal static Vector2 Measure(string text, float size, float extraPerChar, float wrapWidth, float lineHeight, bool bold = false)
        {
            if (string.IsNullOrEmpty(text)) return Vector2.zero;
            float maxW = 0f; int lines = 0;
            foreach (var para in text.Replace("\r\n", "\n").Split('\n'))
            {
                float lineW = 0f, wordW = 0f, lineWBeforeWord = 0f;
                lines++;
                for (int i = 0; i < para.Length; i++)
                {
                    char c = para[i];
                    float w = CharWidth(c, size, bold) + extraPerChar;
                    bool breakable = c == ' ' || IsWide(c);
                    if (wrapWidth > 0 && lineW + w > wrapWidth && lineW > 0 && c != ' ')
                    {
                        // Move the current word to a new line when the line had a break point before it; otherwise break the word.
                        if (wordW > 0 && lineWBeforeWord > 0 && wordW < lineW) { maxW = Math.Max(maxW, lineWBeforeWord); lineW = wordW; }
                        else { maxW = Math.Max(maxW, lineW); lineW = 0; wordW = 0; }
                        lines++;
                        lineWBeforeWord = 0;
                    }
                    lineW += w;
                    if (breakable) { wordW = 0; lineWBeforeWord = lineW; if (IsWide(c)) lineWBeforeWord = lineW; }
                    else wordW += w;
                }
                maxW = Math.Max(maxW, lineW);
            }
            return new Vector2(maxW, lines * lineHeight);
        }
    }

    public class Mask : UIBehaviour, ICanvasRaycastFilter, IMaterialModifier
    {
        [SerializeField] bool m_ShowMaskGraphic = true;
        Graphic m_Graphic;
        public RectTransform rectTransform => transform as RectTransform;
        public bool showMaskGraphic { get => m_ShowMaskGraphic; set { if (m_ShowMaskGraphic == value) return; m_ShowMaskGraphic = value; if (graphic != null) graphic.SetMaterialDirty(); } }
        public Graphic graphic { get { if (m_Graphic == null) m_Graphic = GetComponent<Graphic>(); return m_Graphic; } }
        public virtual bool MaskEnabled() => IsActive() && graphic != null;
        [Obsolete("Not used anymore.")] public virtual void OnSiblingGraphicEnabledDisabled() { }
        protected override void OnEnable()
        {
            base.OnEnable();
            if (graphic != null) { graphic.canvasRenderer.hasPopInstruction = true; graphic.SetMaterialDirty(); if (graphic is MaskableGraphic mg) mg.isMaskingGraphic = true; }
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            if (graphic != null) { graphic.SetMaterialDirty(); graphic.canvasRenderer.hasPopInstruction = false; if (graphic is MaskableGraphic mg) mg.isMaskingGraphic = false; }
        }
        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) =>
            !isActiveAndEnabled || RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
        /// <summary>
        /// This stub returns the base material unchanged. Unity builds stencil materials here and
        /// hides the mask graphic's color when showMaskGraphic is false.
        /// </summary>
        public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;
    }

    public class RectMask2D : UIBehaviour, ICanvasRaycastFilter
    {
        public Vector4 padding { get; set; }
        public Vector2Int softness { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
        public Rect canvasRect
        {
            get
            {
                var corners = new Vector3[4];
                rectTransform.GetWorldCorners(corners);
                var g = GetComponentInParent<Canvas>();
                if (g != null) for (int i = 0; i < 4; i++) corners[i] = g.transform.InverseTransformPoint(corners[i]);
                return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
            }
        }
        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) =>
            !isActiveAndEnabled || RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera, padding);
        /// <summary>
        /// This is an empty body in this stub, so children are never clipped or culled by this
        /// mask. Unity computes the clip rect here and calls SetClipRect and Cull on its
        /// clippables.
        /// </summary>
        public virtual void PerformClipping() { }
        /// <summary>
        /// The clippable is ignored in this stub, as it is in RemoveClippable. Unity adds it to the
        /// set clipped by this mask.
        /// </summary>
        public void AddClippable(IClippable clippable) { }
        public void RemoveClippable(IClippable clippable) { }
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        [NonSerialized] Graphic m_Graphic;
        protected Graphic graphic { get { if (m_Graphic == null) m_Graphic = GetComponent<Graphic>(); return m_Graphic; } }
        protected override void OnEnable() { base.OnEnable(); if (graphic != null) graphic.SetVerticesDirty(); }
        protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); base.OnDisable(); }
        protected override void OnDidApplyAnimationProperties() { if (graphic != null) graphic.SetVerticesDirty(); base.OnDidApplyAnimationProperties(); }
        public virtual void ModifyMesh(Mesh mesh) { }
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        const float kMaxEffectDistance = 600f;
        Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        Vector2 m_EffectDistance = new Vector2(1f, -1f);
        bool m_UseGraphicAlpha = true;

        public Color effectColor { get => m_EffectColor; set { m_EffectColor = value; if (graphic != null) graphic.SetVerticesDirty(); } }
        public Vector2 effectDistance
        {
            get => m_EffectDistance;
            set
            {
                value.x = Mathf.Clamp(value.x, -kMaxEffectDistance, kMaxEffectDistance);
                value.y = Mathf.Clamp(value.y, -kMaxEffectDistance, kMaxEffectDistance);
                if (m_EffectDistance == value) return;
                m_EffectDistance = value;
                if (graphic != null) graphic.SetVerticesDirty();
            }
        }
        public bool useGraphicAlpha { get => m_UseGraphicAlpha; set { m_UseGraphicAlpha = value; if (graphic != null) graphic.SetVerticesDirty(); } }

        protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            for (int i = start; i < end; ++i)
            {
                var vt = verts[i];
                verts.Add(vt);
                var v = vt.position; v.x += x; v.y += y; vt.position = v;
                var newColor = color;
                if (m_UseGraphicAlpha) newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
                vt.color = newColor;
                verts[i] = vt;
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            var output = new List<UIVertex>();
            vh.GetUIVertexStream(output);
            ApplyShadow(output, effectColor, 0, output.Count, effectDistance.x, effectDistance.y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(output);
        }
    }

    public class Outline : Shadow
    {
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            int start = 0, end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x, effectDistance.y);
            start = end; end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x, -effectDistance.y);
            start = end; end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x, effectDistance.y);
            start = end; end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x, -effectDistance.y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }

    public class PositionAsUV1 : BaseMeshEffect
    {
        public override void ModifyMesh(VertexHelper vh)
        {
            var vert = new UIVertex();
            for (int i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vert, i);
                vert.uv1 = new Vector2(vert.position.x, vert.position.y);
                vh.SetUIVertex(vert, i);
            }
        }
    }
}

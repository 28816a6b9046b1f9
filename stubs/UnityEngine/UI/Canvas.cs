// Stands in for Unity's UI module (UnityEngine.Canvas, CanvasGroup, CanvasRenderer, RectTransformUtility) and the UI
// package's GraphicRaycaster and CanvasScaler. No rendering: a canvas drives its root RectTransform to the screen (or
// camera plane) so world corners are in screen pixels as in Unity, runs the layout and graphic rebuilds once a frame,
// and hit tests go through RectTransform world corners and the Camera stand-in (null camera = screen space overlay).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [Flags]
    public enum AdditionalCanvasShaderChannels { None = 0, TexCoord1 = 1, TexCoord2 = 2, TexCoord3 = 4, Normal = 8, Tangent = 16 }

    public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

    /// <summary>Unity's Canvas (a native Behaviour); here a MonoBehaviour so the frame loop gives it LateUpdate.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : MonoBehaviour
    {
        public delegate void WillRenderCanvases();
        public static event WillRenderCanvases willRenderCanvases;
        public static event WillRenderCanvases preWillRenderCanvases;

        RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        Camera m_WorldCamera;
        int m_SortingOrder, m_SortingLayerID;
        float m_ScaleFactor = 1f;

        public RenderMode renderMode { get => isRootCanvas ? m_RenderMode : rootCanvas.renderMode; set => m_RenderMode = value; }
        public Camera worldCamera { get => isRootCanvas ? m_WorldCamera : rootCanvas.worldCamera; set => m_WorldCamera = value; }
        public float planeDistance { get; set; } = 100f;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get => isRootCanvas || overrideSorting || parentCanvas == null ? m_SortingOrder : parentCanvas.sortingOrder; set => m_SortingOrder = value; }
        public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }
        /// <summary>
        /// Only stored here: setting sortingLayerName does not change sortingLayerID, and setting
        /// the ID does not change the name. In Unity, setting either one updates the other.
        /// </summary>
        public string sortingLayerName { get; set; } = "Default";
        public int targetDisplay { get; set; }
        public bool pixelPerfect { get; set; }
        public bool overridePixelPerfect { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float normalizedSortingGridSize { get; set; } = 0.1f;
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
        public bool isRootCanvas => parentCanvas == null;
        public float scaleFactor { get => isRootCanvas ? m_ScaleFactor : rootCanvas.scaleFactor; set { if (value > 0) m_ScaleFactor = value; } }
        public int renderOrder { get { int i = s_Canvases.IndexOf(rootCanvas); return i < 0 ? 0 : i; } }
        public int cachedSortingLayerValue => m_SortingLayerID;

        /// <summary>Nearest enabled Canvas above this one, or null.</summary>
        internal Canvas parentCanvas
        {
            get
            {
                for (var t = transform.parent; t != null; t = t.parent)
                    foreach (var c in t.GetComponents<Canvas>()) if (c.isActiveAndEnabled) return c;
                return null;
            }
        }

        public Canvas rootCanvas { get { var c = this; for (var p = c.parentCanvas; p != null; p = p.parentCanvas) c = p; return c; } }

        public Rect pixelRect
        {
            get
            {
                var root = rootCanvas;
                if (root.m_RenderMode != RenderMode.ScreenSpaceOverlay && root.m_WorldCamera != null) return root.m_WorldCamera.pixelRect;
                return new Rect(0, 0, Screen.width, Screen.height);
            }
        }

        static readonly List<Canvas> s_Canvases = new List<Canvas>();
        static int s_LastUpdateFrame = -1;

        void OnEnable() { if (!s_Canvases.Contains(this)) s_Canvases.Add(this); DriveRootRect(); }
        void OnDisable() { s_Canvases.Remove(this); }
        void LateUpdate()
        {
            if (s_LastUpdateFrame == Time.frameCount) return;
            s_LastUpdateFrame = Time.frameCount;
            UpdateAll();
        }

        public static void ForceUpdateCanvases() => UpdateAll();

        /// <summary>What Unity does before rendering: size root canvases, rebuild layouts, rebuild dirty graphics.</summary>
        static void UpdateAll()
        {
            preWillRenderCanvases?.Invoke();
            s_Canvases.RemoveAll(c => c == null);
            var roots = s_Canvases.FindAll(c => c.isActiveAndEnabled && c.isRootCanvas);
            foreach (var c in roots) c.DriveRootRect();
            foreach (var c in roots) LayoutRebuilder.RebuildHierarchy(c.transform as RectTransform);
            LayoutRebuilder.RebuildPending();
            CanvasUpdateRegistry.PerformGraphicUpdate();
            willRenderCanvases?.Invoke();
        }

        /// <summary>As Unity's canvas does: a root screen-space canvas covers the screen (overlay) or the camera's view at planeDistance.</summary>
        internal void DriveRootRect()
        {
            if (!isRootCanvas || m_RenderMode == RenderMode.WorldSpace) return;
            if (!(transform is RectTransform rt)) return;
            float s = m_ScaleFactor;
            var size = new Vector2(Screen.width / s, Screen.height / s);
            var cam = m_WorldCamera;
            if (m_RenderMode == RenderMode.ScreenSpaceCamera && cam != null)
            {
                var pr = cam.pixelRect;
                size = new Vector2(pr.width / s, pr.height / s);
                float worldHeight = cam.orthographic ? 2f * cam.orthographicSize
                                                     : 2f * planeDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
                float k = size.y > 0 ? worldHeight / size.y : 1f;
                SetIfChanged(rt, size, cam.transform.position + cam.transform.forward * planeDistance, cam.transform.rotation, new Vector3(k, k, k));
            }
            else
                SetIfChanged(rt, size, new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f), Quaternion.identity, new Vector3(s, s, s));
        }

        static void SetIfChanged(RectTransform rt, Vector2 size, Vector3 pos, Quaternion rot, Vector3 scale)
        {
            if (rt.anchorMin != Vector2.zero) rt.anchorMin = Vector2.zero;
            if (rt.anchorMax != Vector2.zero) rt.anchorMax = Vector2.zero;
            if (rt.pivot != new Vector2(0.5f, 0.5f)) rt.pivot = new Vector2(0.5f, 0.5f);
            if (rt.sizeDelta != size) rt.sizeDelta = size;
            if (rt.localScale != scale) rt.localScale = scale;
            if (rt.rotation != rot) rt.rotation = rot;
            if (rt.position != pos) rt.position = pos;
        }

        public static Material GetDefaultCanvasMaterial() => Graphic.defaultGraphicMaterial;
        public static Material GetETC1SupportedCanvasMaterial() => Graphic.defaultGraphicMaterial;
    }

    public class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => blocksRaycasts;

        /// <summary>Product of the alphas of the enabled groups from t upwards, stopping after one that ignores its parents.</summary>
        internal static float InheritedAlpha(Transform t)
        {
            float a = 1f;
            for (; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    a *= g.alpha;
                    if (g.ignoreParentGroups) return a;
                }
            return a;
        }

        /// <summary>Unity's rule for Selectables: any enabled group up the chain with interactable off disables it.</summary>
        internal static bool GroupsAllowInteraction(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }
    }

    public class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        readonly List<Material> m_Materials = new List<Material>();
        Texture m_Texture;
        Mesh m_Mesh;

        public bool cull { get; set; }
        public bool cullTransparentMesh { get; set; }
        public bool hasPopInstruction { get; set; }
        /// <summary>
        /// Always false in this stub. Unity reports true when a change has invalidated the
        /// positions of the generated geometry.
        /// </summary>
        public bool hasMoved => false;
        public bool hasRectClipping { get; private set; }
        public Rect clipRect { get; private set; }
        public int absoluteDepth { get { var g = GetComponent<Graphic>(); return g != null ? g.depth : -1; } }
        public int relativeDepth => absoluteDepth;
        public int materialCount { get => m_Materials.Count; set { while (m_Materials.Count < value) m_Materials.Add(null); if (m_Materials.Count > value) m_Materials.RemoveRange(value, m_Materials.Count - value); } }
        public int popMaterialCount { get; set; }

        public void SetColor(Color color) => m_Color = color;
        public Color GetColor() => m_Color;
        public void SetAlpha(float alpha) => m_Color.a = alpha;
        public float GetAlpha() => m_Color.a;
        public float GetInheritedAlpha() => m_Color.a * CanvasGroup.InheritedAlpha(transform);
        public void SetMaterial(Material material, int index) { if (materialCount <= index) materialCount = index + 1; m_Materials[index] = material; }
        public void SetMaterial(Material material, Texture texture) { SetMaterial(material, 0); m_Texture = texture; }
        public Material GetMaterial() => GetMaterial(0);
        public Material GetMaterial(int index) => index < m_Materials.Count ? m_Materials[index] : null;
        public void SetTexture(Texture texture) => m_Texture = texture;
        /// <summary>
        /// The texture is ignored here. Unity stores it as the alpha texture used when the canvas
        /// renders.
        /// </summary>
        public void SetAlphaTexture(Texture texture) { }
        public void SetMesh(Mesh mesh) => m_Mesh = mesh;
        public Mesh GetMesh() => m_Mesh;
        public void Clear() { m_Mesh = null; m_Materials.Clear(); m_Texture = null; }
        public void EnableRectClipping(Rect rect) { hasRectClipping = true; clipRect = rect; }
        public void DisableRectClipping() { hasRectClipping = false; }
    }

    public static class RectTransformUtility
    {
        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            if (cam != null) return cam.ScreenPointToRay(screenPos);
            Vector3 pos = screenPos; pos.z -= 100f;
            return new Ray(pos, Vector3.forward);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            var ray = ScreenPointToRay(cam, screenPoint);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            float dist = 0f;
            float dotN = Vector3.Dot(Vector3.Normalize(rect.position - ray.origin), plane.normal);
            if (dotN != 0 && !plane.Raycast(ray, out dist)) return false;
            worldPoint = ray.GetPoint(dist);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var worldPoint)) return false;
            localPoint = rect.InverseTransformPoint(worldPoint);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) => RectangleContainsScreenPoint(rect, screenPoint, cam, Vector4.zero);

        /// <summary>offset: padding (left, bottom, right, top) shrinking the rect, as Graphic.raycastPadding.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam, Vector4 offset)
        {
            if (rect == null || !ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local)) return false;
            var r = rect.rect;
            float xMin = r.xMin + offset.x, yMin = r.yMin + offset.y, xMax = r.xMax - offset.z, yMax = r.yMax - offset.w;
            return local.x >= xMin && local.x <= xMax && local.y >= yMin && local.y <= yMax;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            return cam.WorldToScreenPoint(worldPoint);
        }

        /// <summary>
        /// This method and PixelAdjustRect below return their input unchanged, whatever
        /// canvas.pixelPerfect is set to. Unity snaps the point or rect to screen pixels when the
        /// canvas is pixel perfect.
        /// </summary>
        public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas) => point;
        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) => rectTransform.rect;

        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var rects = child.GetComponentsInChildren<RectTransform>(false);
            if (rects.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            var vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            var toLocal = root.worldToLocalMatrix;
            var corners = new Vector3[4];
            foreach (var r in rects)
            {
                r.GetWorldCorners(corners);
                for (int j = 0; j < 4; j++)
                {
                    var v = toLocal.MultiplyPoint3x4(corners[j]);
                    vMin = Vector3.Min(v, vMin); vMax = Vector3.Max(v, vMax);
                }
            }
            var b = new Bounds(vMin, Vector3.zero);
            b.Encapsulate(vMax);
            return b;
        }

        public static Bounds CalculateRelativeRectTransformBounds(Transform trans) => CalculateRelativeRectTransformBounds(trans, trans);

        public static void FlipLayoutOnAxis(RectTransform rect, int axis, bool keepPositioning, bool recursive)
        {
            if (rect == null) return;
            if (recursive)
                for (int i = 0; i < rect.childCount; i++)
                    if (rect.GetChild(i) is RectTransform child) FlipLayoutOnAxis(child, axis, false, true);
            var pivot = rect.pivot; pivot[axis] = 1f - pivot[axis]; rect.pivot = pivot;
            if (keepPositioning) return;
            var anchoredPosition = rect.anchoredPosition; anchoredPosition[axis] = -anchoredPosition[axis]; rect.anchoredPosition = anchoredPosition;
            var anchorMin = rect.anchorMin; var anchorMax = rect.anchorMax;
            float temp = anchorMin[axis];
            anchorMin[axis] = 1 - anchorMax[axis]; anchorMax[axis] = 1 - temp;
            rect.anchorMin = anchorMin; rect.anchorMax = anchorMax;
        }

        public static void FlipLayoutAxes(RectTransform rect, bool keepPositioning, bool recursive)
        {
            if (rect == null) return;
            if (recursive)
                for (int i = 0; i < rect.childCount; i++)
                    if (rect.GetChild(i) is RectTransform child) FlipLayoutAxes(child, false, true);
            rect.pivot = Swap(rect.pivot);
            rect.sizeDelta = Swap(rect.sizeDelta);
            if (keepPositioning) return;
            rect.anchoredPosition = Swap(rect.anchoredPosition);
            rect.anchorMin = Swap(rect.anchorMin);
            rect.anchorMax = Swap(rect.anchorMax);
        }

        static Vector2 Swap(Vector2 v) => new Vector2(v.y, v.x);
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }

        public bool ignoreReversedGraphics { get; set; } = true;
        /// <summary>
        /// In this stub, blockingObjects and blockingMask are stored but Raycast never reads them,
        /// so no collider blocks a graphic. Unity casts 2D and/or 3D physics rays with them and
        /// drops graphics that lie behind a hit collider.
        /// </summary>
        public BlockingObjects blockingObjects { get; set; } = BlockingObjects.None;
        public LayerMask blockingMask { get; set; } = -1;

        Canvas m_Canvas;
        Canvas canvas { get { if (m_Canvas == null) m_Canvas = GetComponent<Canvas>(); return m_Canvas; } }

        public override int sortOrderPriority => canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority;
        public override int renderOrderPriority => canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.rootCanvas.renderOrder : base.renderOrderPriority;

        public override Camera eventCamera
        {
            get
            {
                var c = canvas;
                if (c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null)) return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = canvas;
            if (c == null) return;
            c.rootCanvas.DriveRootRect();
            var graphics = GraphicRegistry.GetRaycastableGraphicsForCanvas(c);
            if (graphics.Count == 0) return;

            var currentEventCamera = eventCamera;
            Vector2 eventPosition = eventData.position;
            Vector2 viewPos;
            if (currentEventCamera == null) viewPos = new Vector2(eventPosition.x / Screen.width, eventPosition.y / Screen.height);
            else viewPos = currentEventCamera.ScreenToViewportPoint(eventPosition);
            if (viewPos.x < 0f || viewPos.x > 1f || viewPos.y < 0f || viewPos.y > 1f) return;

            var ray = new Ray();
            if (currentEventCamera != null) ray = currentEventCamera.ScreenPointToRay(eventPosition);

            var depths = GraphicDepth.Map(GraphicDepth.SortingRoot(c));
            int Depth(Graphic g) => depths.TryGetValue(g, out int d) ? d : -1;
            var hits = new List<Graphic>();
            foreach (var g in graphics)
            {
                if (!g.raycastTarget || g.canvasRenderer.cull || Depth(g) == -1) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventPosition, currentEventCamera, g.raycastPadding)) continue;
                if (currentEventCamera != null && currentEventCamera.WorldToScreenPoint(g.rectTransform.position).z > currentEventCamera.farClipPlane) continue;
                if (g.Raycast(eventPosition, currentEventCamera)) hits.Add(g);
            }
            hits.Sort((a, b) => Depth(b).CompareTo(Depth(a)));

            foreach (var g in hits)
            {
                var go = g.gameObject;
                var trans = go.transform;
                bool append = true;
                if (ignoreReversedGraphics)
                {
                    if (currentEventCamera == null) append = Vector3.Dot(Vector3.forward, trans.rotation * Vector3.forward) > 0;
                    else
                    {
                        var camForward = currentEventCamera.transform.rotation * Vector3.forward * currentEventCamera.nearClipPlane;
                        append = Vector3.Dot(trans.position - currentEventCamera.transform.position - camForward, trans.forward) >= 0;
                    }
                }
                if (!append) continue;
                float distance = 0f;
                var transForward = trans.forward;
                if (currentEventCamera != null && c.renderMode != RenderMode.ScreenSpaceOverlay)
                {
                    distance = Vector3.Dot(transForward, trans.position - ray.origin) / Vector3.Dot(transForward, ray.direction);
                    if (distance < 0) continue;
                }
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = go, module = this, distance = distance, screenPosition = eventPosition,
                    index = resultAppendList.Count, depth = Depth(g), sortingLayer = c.sortingLayerID, sortingOrder = c.sortingOrder,
                    worldPosition = ray.origin + ray.direction * distance, worldNormal = -transForward
                });
            }
        }
    }

    /// <summary>Graphics by canvas, found by walking the canvas hierarchy (Unity keeps a registry filled on enable).</summary>
    public static class GraphicRegistry
    {
        public static IList<Graphic> GetGraphicsForCanvas(Canvas canvas)
        {
            var list = new List<Graphic>();
            if (canvas == null) return list;
            foreach (var g in canvas.GetComponentsInChildren<Graphic>(false))
                if (g.isActiveAndEnabled && g.canvas == canvas) list.Add(g);
            return list;
        }
        public static IList<Graphic> GetRaycastableGraphicsForCanvas(Canvas canvas)
        {
            var list = (List<Graphic>)GetGraphicsForCanvas(canvas);
            list.RemoveAll(g => !g.raycastTarget);
            return list;
        }
        public static void RegisterGraphicForCanvas(Canvas c, Graphic graphic) { }
        public static void UnregisterGraphicForCanvas(Canvas c, Graphic graphic) { }
        public static void RegisterRaycastGraphicForCanvas(Canvas c, Graphic graphic) { }
        public static void UnregisterRaycastGraphicForCanvas(Canvas c, Graphic graphic) { }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public enum Unit { Centimeters, Millimeters, Inches, Points, Picas }

        public ScaleMode uiScaleMode { get; set; } = ScaleMode.ConstantPixelSize;
        public float referencePixelsPerUnit { get; set; } = 100;
        public float scaleFactor { get; set; } = 1;
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode { get; set; } = ScreenMatchMode.MatchWidthOrHeight;
        public float matchWidthOrHeight { get; set; }
        public Unit physicalUnit { get; set; } = Unit.Points;
        public float fallbackScreenDPI { get; set; } = 96;
        public float defaultSpriteDPI { get; set; } = 96;
        public float dynamicPixelsPerUnit { get; set; } = 1;

        protected virtual void Update() => Handle();

        /// <summary>Sets the root canvas' scaleFactor from the screen size as Unity's scaler does.</summary>
        internal void Handle()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas || !isActiveAndEnabled) return;
            // For a world space canvas, this stub sets only referencePixelsPerUnit and leaves
            // scaleFactor untouched. Unity also sets the canvas' scaleFactor to
            // dynamicPixelsPerUnit.
            if (canvas.renderMode == RenderMode.WorldSpace) { canvas.referencePixelsPerUnit = referencePixelsPerUnit; return; }
            float factor = 1f;
            switch (uiScaleMode)
            {
                case ScaleMode.ConstantPixelSize: factor = scaleFactor; break;
                case ScaleMode.ScaleWithScreenSize:
                    float w = Screen.width, h = Screen.height;
                    switch (screenMatchMode)
                    {
                        case ScreenMatchMode.MatchWidthOrHeight:
                            float logW = Mathf.Log(w / referenceResolution.x, 2), logH = Mathf.Log(h / referenceResolution.y, 2);
                            factor = Mathf.Pow(2, Mathf.Lerp(logW, logH, matchWidthOrHeight)); break;
                        case ScreenMatchMode.Expand: factor = Mathf.Min(w / referenceResolution.x, h / referenceResolution.y); break;
                        case ScreenMatchMode.Shrink: factor = Mathf.Max(w / referenceResolution.x, h / referenceResolution.y); break;
                    }
                    break;
                case ScaleMode.ConstantPhysicalSize:
                    float target = physicalUnit == Unit.Centimeters ? 2.54f : physicalUnit == Unit.Millimeters ? 25.4f : physicalUnit == Unit.Inches ? 1 : physicalUnit == Unit.Points ? 72 : 6;
                    // Always uses fallbackScreenDPI. Unity uses Screen.dpi and falls back only
                    // when it reports 0. Unity also multiplies referencePixelsPerUnit by the
                    // target DPI over defaultSpriteDPI, whereas the plain value is copied here.
                    // For example, with Points (72) and a fallback of 96, the factor is 96 / 72 ≈
                    // 1.33.
                    factor = fallbackScreenDPI / target;
                    break;
            }
            if (factor > 0 && !Mathf.Approximately(canvas.scaleFactor, factor)) { canvas.scaleFactor = factor; canvas.DriveRootRect(); }
            canvas.referencePixelsPerUnit = referencePixelsPerUnit;
        }
    }
}

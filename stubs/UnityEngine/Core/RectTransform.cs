// Stands in for Unity's engine (no rendering): RectTransform, a Transform placed by anchors in its parent's rect.
// As in Unity: rect.size = (anchorMax - anchorMin) * parentSize + sizeDelta, rect.position = -pivot * size, and
// localPosition.xy = parentRect.min + parentSize * lerp(anchorMin, anchorMax, pivot) + anchoredPosition
// (a parent without a rect counts as an empty rect at its origin). anchoredPosition is kept when the parent resizes.
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }

        public delegate void ReapplyDrivenProperties(RectTransform driven);
#pragma warning disable 67
        /// <summary>
        /// This stub never raises the event. Unity raises it when the driven properties of a
        /// RectTransform must be applied again.
        /// </summary>
        public static event ReapplyDrivenProperties reapplyDrivenProperties;
#pragma warning restore 67

        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);

        public RectTransform() { }

        Rect ParentRect => m_Parent is RectTransform p ? p.rect : Rect.zero;

        /// <summary>The anchor reference point in the parent's local space (before anchoredPosition).</summary>
        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                return new Vector2(pr.xMin + pr.width * Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                                   pr.yMin + pr.height * Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            }
        }

        public override Vector3 localPosition
        {
            get { var a = AnchorReference + m_AnchoredPosition; return new Vector3(a.x, a.y, m_LocalPosition.z); }
            set { m_AnchoredPosition = new Vector2(value.x, value.y) - AnchorReference; m_LocalPosition = new Vector3(0, 0, value.z); hasChanged = true; }
        }

        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                var size = new Vector2((m_AnchorMax.x - m_AnchorMin.x) * pr.width + m_SizeDelta.x,
                                       (m_AnchorMax.y - m_AnchorMin.y) * pr.height + m_SizeDelta.y);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchoredPosition { get => m_AnchoredPosition; set { m_AnchoredPosition = value; hasChanged = true; } }
        public Vector3 anchoredPosition3D
        {
            get => new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z);
            set { m_AnchoredPosition = new Vector2(value.x, value.y); m_LocalPosition.z = value.z; hasChanged = true; }
        }
        public Vector2 anchorMin { get => m_AnchorMin; set => Change(() => m_AnchorMin = value); }
        public Vector2 anchorMax { get => m_AnchorMax; set => Change(() => m_AnchorMax = value); }
        public Vector2 sizeDelta { get => m_SizeDelta; set => Change(() => m_SizeDelta = value); }
        public Vector2 pivot { get => m_Pivot; set => Change(() => m_Pivot = value); }

        public Vector2 offsetMin
        {
            get => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                var offset = value - offsetMin;
                Change(() => { m_SizeDelta -= offset; m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot); });
            }
        }
        public Vector2 offsetMax
        {
            get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                var offset = value - offsetMax;
                Change(() => { m_SizeDelta += offset; m_AnchoredPosition += Vector2.Scale(offset, m_Pivot); });
            }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements."); return; }
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements."); return; }
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            var pr = ParentRect;
            float parentSize = i == 0 ? pr.width : pr.height;
            var sd = m_SizeDelta;
            sd[i] = size - parentSize * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = sd;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchor = end ? 1f : 0f;
            Change(() =>
            {
                m_AnchorMin[axis] = anchor; m_AnchorMax[axis] = anchor;
                m_SizeDelta[axis] = size;
                m_AnchoredPosition[axis] = end ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
            });
        }

        /// <summary>
        /// The body is empty in this stub. Here rect and localPosition are worked out afresh on
        /// every read, so there is no stored layout to bring up to date. Unity uses this call to
        /// force its stored RectTransform data to update.
        /// </summary>
        public void ForceUpdateRectTransforms() { }

        /// <summary>Applies a change; if this rect's size changed, OnRectTransformDimensionsChange goes to it and to the children it stretches.</summary>
        void Change(Action apply)
        {
            var before = rect;
            apply();
            hasChanged = true;
            if (rect != before) NotifyDimensions(this);
        }

        static void NotifyDimensions(RectTransform rt)
        {
            if (rt.m_GameObject == null || !rt.m_GameObject.activeInHierarchy) return;
            Engine.SendToActive(rt.m_GameObject, "OnRectTransformDimensionsChange");
            foreach (var c in rt.m_Children.ToArray())
                if (c is RectTransform crt && (crt.m_AnchorMin.x != crt.m_AnchorMax.x || crt.m_AnchorMin.y != crt.m_AnchorMax.y))
                    NotifyDimensions(crt);
        }
    }
}

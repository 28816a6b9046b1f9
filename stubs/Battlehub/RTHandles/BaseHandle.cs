// Stand-in for Battlehub.RTHandles' transform handles (BaseHandle, BaseHandleModel, AxisHandleType) from the Battlehub
// runtime editor: the handle's three axes are hit by the pointer's ray; pressing on one starts a drag, releasing ends it.
using Battlehub.RTCommon;
using UnityEngine;

namespace Battlehub.RTHandles
{
    public enum AxisHandleType { None, X, Y, Z }

    /// <summary>
    /// 手柄的三个轴: 从物体位置沿其 right/up/forward 方向, 长度为缩放值.
    /// </summary>
    public class BaseHandleModel : MonoBehaviour
    {
        const float SelectionMargin = 0.1f;

        public AxisHandleType HitTest(Ray ray, out float distance)
        {
            distance = float.PositiveInfinity;
            AxisHandleType result = AxisHandleType.None;
            Vector3 scale = transform.lossyScale;
            Test(ray, transform.right * scale.x, AxisHandleType.X, ref result, ref distance);
            Test(ray, transform.up * scale.y, AxisHandleType.Y, ref result, ref distance);
            Test(ray, transform.forward * scale.z, AxisHandleType.Z, ref result, ref distance);
            return result;
        }

        void Test(Ray ray, Vector3 axis, AxisHandleType type, ref AxisHandleType result, ref float distance)
        {
            Vector3 p0 = transform.position, d = ray.direction, w = ray.origin - p0;
            float b = Vector3.Dot(d, axis), c = Vector3.Dot(axis, axis), e = Vector3.Dot(axis, w);
            float denom = c - b * b;
            float t = c <= 0 ? 0 : Mathf.Clamp01(denom > 1e-6f ? (e - b * Vector3.Dot(d, w)) / denom : e / c);
            Vector3 onAxis = p0 + axis * t;
            float s = Mathf.Max(0, Vector3.Dot(d, onAxis - ray.origin));
            float margin = SelectionMargin * Mathf.Sqrt(c);
            if ((ray.GetPoint(s) - onAxis).magnitude <= margin && s < distance)
            {
                distance = s;
                result = type;
            }
        }
    }

    /// <summary>
    /// 指针在手柄轴上按下开始拖动 (成为编辑器的 ActiveTool), 松开结束; 工具为 None 时不响应.
    /// </summary>
    public class BaseHandle : MonoBehaviour
    {
        bool m_IsDragging;
        public bool IsDragging => m_IsDragging;

        /// <summary>
        /// Dragging here changes no object, while in the library the position, rotation and scale
        /// handles built on BaseHandle move, rotate or scale the selected objects.
        /// </summary>
        void Update()
        {
            IRTE editor = IOC.Resolve<IRTE>();
            if (m_IsDragging)
            {
                if (!Input.GetMouseButton(0) || editor == null || editor.Tools.Current == RuntimeTool.None)
                {
                    m_IsDragging = false;
                    if (editor != null && editor.Tools.ActiveTool == this) editor.Tools.ActiveTool = null;
                }
                return;
            }
            if (editor == null || editor.Tools.Current == RuntimeTool.None || !Input.GetMouseButtonDown(0)) return;
            BaseHandleModel model = GetComponentInChildren<BaseHandleModel>();
            Camera cam = Camera.main;
            if (model && cam && model.HitTest(cam.ScreenPointToRay(Input.mousePosition), out _) != AxisHandleType.None)
            {
                m_IsDragging = true;
                editor.Tools.ActiveTool = this;
            }
        }
    }
}

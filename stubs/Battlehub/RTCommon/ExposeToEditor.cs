// Stand-in for Battlehub.RTCommon.ExposeToEditor (Battlehub runtime editor): marks a scene object as editable,
// with its editing permissions, its colliders and its bounds.
using UnityEngine;

namespace Battlehub.RTCommon
{
    public class ExposeToEditor : MonoBehaviour
    {
        public Collider[] Colliders { get; set; }
        public bool CanDelete { get; set; } = true;
        public bool CanDuplicate { get; set; } = true;
        public bool CanInspect { get; set; } = true;
        public bool CanSnap { get; set; } = true;
        public bool CanTransform { get; set; } = true;

        /// <summary>
        /// 物体及其子物体渲染器的世界包围盒 (无渲染器时为物体位置), 每边至少 minBoundsSize.
        /// </summary>
        public Bounds CalculateBounds(float minBoundsSize)
        {
            return BoundsOf(gameObject, minBoundsSize);
        }

        internal static Bounds BoundsOf(GameObject go, float minBoundsSize)
        {
            Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
            Bounds bounds = new Bounds(go.transform.position, Vector3.zero);
            for (int i = 0; i < renderers.Length; i++)
            {
                if (i == 0) bounds = renderers[i].bounds;
                else bounds.Encapsulate(renderers[i].bounds);
            }
            bounds.size = Vector3.Max(bounds.size, new Vector3(minBoundsSize, minBoundsSize, minBoundsSize));
            return bounds;
        }
    }
}

// Stand-in for Battlehub.RTHandles.SceneGizmo (Battlehub runtime editor): the scene view's orientation gizmo; its
// offset in the view and the perspective/orthographic switch of the main camera. Nothing is drawn.
using UnityEngine;

namespace Battlehub.RTHandles
{
    public class SceneGizmo : MonoBehaviour
    {
        public Vector2 Offset { get; set; }

        public bool IsPerspective
        {
            get { Camera cam = Camera.main; return cam == null || !cam.orthographic; }
            set { Camera cam = Camera.main; if (cam != null) cam.orthographic = !value; }
        }
    }
}

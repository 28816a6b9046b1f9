// Stand-in for Battlehub.RTHandles.RuntimeSceneInput (Battlehub runtime editor): the scene view's input; SendFocus
// frames the editor's selected object with the main camera.
using Battlehub.RTCommon;
using UnityEngine;

namespace Battlehub.RTHandles
{
    public class RuntimeSceneInput : MonoBehaviour
    {
        public void SendFocus()
        {
            IRTE editor = IOC.Resolve<IRTE>();
            GameObject go = editor?.Selection.activeGameObject;
            Camera cam = Camera.main;
            if (!go || !cam) return;
            ExposeToEditor exposed = go.GetComponent<ExposeToEditor>();
            Bounds bounds = exposed ? exposed.CalculateBounds(0.1f) : ExposeToEditor.BoundsOf(go, 0.1f);
            float radius = bounds.extents.magnitude;
            float distance;
            if (cam.orthographic)
            {
                cam.orthographicSize = radius;
                distance = radius * 2f;
            }
            else
            {
                distance = radius / Mathf.Sin(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            }
            cam.transform.position = bounds.center - cam.transform.forward * distance;
        }
    }
}

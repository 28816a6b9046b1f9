/*
 * Measures a child canvas's signed depth from the camera along the canvas normal.
 */
using UnityEngine;

public class MonoVisionCanvasIndexByCameraDistance : MonoBehaviour
{
    private Camera cam ;
    private void Update()
    {
        var list = base.GetComponentsInChildren<MonoVisionCanvas>();

        for (int i = 0; i < list.Length; i++)
        {

             
        }
         
    }

    private float GetDistance(MonoVisionCanvas c)
    {
        Vector3 dirInScene  = cam.transform.forward;
        Vector3 dirInCanvas = c.transform.forward;
        // Flips the canvas forward so it points along the camera view; the dot product with the
        // camera-to-canvas offset is then positive for canvases ahead of the camera.
        Vector3 normal = (Vector3.Dot(dirInScene, dirInCanvas) > 0 ? 1 : -1) * dirInCanvas;
        Vector3 diff = c.transform.position - cam.transform.position;
        return Vector3.Dot(normal.normalized, diff);
    }
}

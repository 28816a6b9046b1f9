/*
 * Projects the mouse cursor onto the plane that faces along a transform's forward axis. It also
 * declares a base class holding pointer and rotation state for handle tools.
 */
using UnityEngine;

public class VisionRaycaster : IVisionRaycasyter
{
    Vector3 hitCenter;
    Vector3 hitNormal;

    public Vector3 HitPoint { get { return this.hitCenter; } }

    public Vector3 HitNormal { get { return this.hitNormal; } }

    public void Run(Transform transform)
    {
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        var plane = new Plane(transform.forward, transform.position);
        float dist;
        // The Raycast result is not checked. For a ray parallel to the plane, dist is 0 and
        // HitPoint becomes the ray origin.
        plane.Raycast(ray, out dist);
        hitCenter = ray.GetPoint(dist);
        hitNormal = transform.forward;
    }
}

public abstract class HandleTools
{

    protected Vector3 OriginLocalEulerangles;
    protected Vector3 downPoint;
    protected Vector3 point;
    public bool isRecording=false;

}

/*
 * Keeps this object's camera viewport rect equal to a source camera's rect, copying it on every
 * fixed-timestep tick.
 */
using UnityEngine;

public class SceneCameraPropertiesSyncor : MonoBehaviour
{
    [SerializeField]
    private Camera cam;
    private Camera myCamera;
    void Start()
    {
        myCamera = GetComponent<Camera>();
        if (!myCamera) {
            Destroy(this);
        }
        // Destroy is deferred to the end of the frame, so this lookup still runs.
        // GetComponentInParent also searches this GameObject first.
        if (!cam)
        {
            cam = GetComponentInParent<Camera>();
        }
        if (!cam) {
            cam = Camera.main;
        }
    }

    private void FixedUpdate()
    {
        myCamera.rect = cam.rect;
    }
}

/*
 * Builds a shared preview camera aimed at a game object. CreatePreviewTexture merges the bounds of
 * every child renderer and copies projection and clear settings from an optional view camera onto
 * one static camera, which is created on first use. It then places that camera diagonally from the
 * object, at a distance that fits the bounds in the field of view. The static reference is dropped
 * when the host component is destroyed.
 */
using UnityEngine;

public class RuntimePreviewCamera : MonoBehaviour {

    private static Camera rendererCamera;
	// Use this for initialization
	void Init () {
		
	}
	
    void OnDestroy()
    {
        rendererCamera = null;
    }
    public struct RuntimePreviewCameraCreateResult
    {
        public float fovSize { get; set; }
        public bool success { get; set; }
        public Camera camera { get; set; }
        public Bounds targetBounds { get; set; }
    }

    public static RuntimePreviewCameraCreateResult CreatePreviewTexture(GameObject go, Camera viewCamera = null, float cameradistancescale = 1.0f)
    {
        RuntimePreviewCameraCreateResult result = new RuntimePreviewCameraCreateResult();
        var renderers = go.GetComponentsInChildren<Renderer>();
        // Because the box starts at zero size on the object's position, the merged bounds always
        // include that position.
        Bounds bounds = new Bounds(go.transform.position, Vector3.zero);

        foreach (var i in renderers)
        {
            bounds.Encapsulate(i.bounds);
        }

        result.targetBounds = bounds;

        // No renderers, or only zero-size ones at the pivot, leave the size at zero; failure is
        // then reported and no camera is created.
        if (bounds.size == Vector3.zero)
        {
            result.success = false;
            return result;
        }


        result.camera = CopyCamerasProperties(viewCamera);
        result.fovSize = bounds.extents.magnitude * 2;
        float targetdistance = GetFovDistance(result.camera.fieldOfView, bounds.extents.magnitude);

        var t = result.camera.transform;

        // forward+right+up has length √3, so the real distance is
        // √3·targetdistance/cameradistancescale, and a larger scale moves the camera closer.
        t.position = go.transform.position + (go.transform.forward + go.transform.right + go.transform.up) * targetdistance / cameradistancescale;
        t.LookAt(go.transform);

        result.success = true;
        return result;
    }

    public static float GetFovDistance(float fov, float halfsize)
    {
        // Converts half the field of view to radians; for example, fov 60 and halfsize 1 give
        // tan(30°) ≈ 0.577 and a distance of about 1.73.
        float a = Mathf.Tan(fov / 2f / 180 * Mathf.PI);
        return halfsize / a;
    }

    private static Camera CopyCamerasProperties(Camera viewCamera)
    {
        // Unity's bool test treats a destroyed camera as false, so a new camera object is made
        // after the old one is gone.
        if (!rendererCamera)
        {
            GameObject cameraGO = new GameObject("[preview-object-camera]");
            rendererCamera = cameraGO.AddComponent<Camera>();
            var cam = cameraGO.AddComponent<RuntimePreviewCamera>();
            cam.Init();
        }

        if (viewCamera)
        {
            rendererCamera.orthographic = viewCamera.orthographic;
            rendererCamera.orthographicSize = viewCamera.orthographicSize;
            rendererCamera.clearFlags = viewCamera.clearFlags;
        }

        rendererCamera.allowMSAA = false;
        rendererCamera.allowHDR = false;
        rendererCamera.targetDisplay = 8;

        return rendererCamera;
    }
}

/*
 * Aims one shared, lazily created camera so it frames a game object's combined renderer bounds.
 * CreatePreviewTexture merges the child renderer bounds and fails early on zero size. Otherwise it
 * gets the camera from CopyCamerasProperties, which creates it once along with a component whose
 * OnDestroy clears the static reference. It then places the camera along the object's diagonal at
 * a distance from GetFovDistance.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class RuntimePreviewCamera : MonoBehaviour
{

    public struct RuntimePreviewCameraCreateResult
    {
        public float fovSize { get; set; }
        public bool success { get; set; }
        public Camera camera { get; set; }
        public Bounds targetBounds { get; set; }
    }

    /// <summary>
    /// Every call reuses and repositions this one camera.
    /// </summary>
    static Camera rendererCamera;

    void Init()
    {
    }

    private void OnDestroy()
    {
        // Clearing the reference lets the next call build a fresh camera.
        rendererCamera = null;
    }

    /// <summary>
    /// Place the shared preview camera so that it frames the target game object.
    /// </summary>
    /// <param name="go">Render target</param>
    /// <param name="viewCamera">Reference camera ,it will copy the camera properties. </param>
    /// <param name="cameradistancescale">scale default = 1 , if target is small set a little bigger such as 3f else is 1 </param>
    public static RuntimePreviewCameraCreateResult CreatePreviewTexture(GameObject go, Camera viewCamera = null, float cameradistancescale = 1.0f)
    {
        var createResult = new RuntimePreviewCameraCreateResult();

        var ts = go.GetComponentsInChildren<Renderer>();
        // Growing from a zero-size box at the pivot keeps the pivot inside the result.
        Bounds bounds = new Bounds(go.transform.position, Vector3.zero);
        foreach (var t in ts)
        {
            bounds.Encapsulate(t.bounds);
        }

        createResult.targetBounds = bounds;

        // With no renderers the size stays zero, so no camera is touched.
        if (bounds.size == Vector3.zero)
        {
            createResult.success = false;
            return createResult;
        }

        createResult.camera = CopyCamerasProperties(viewCamera);
        createResult.fovSize = bounds.extents.magnitude * 2.0f;

        var distance = GetFovDistance(createResult.camera.fieldOfView, bounds.extents.magnitude);
        var t1 = createResult.camera.transform;
        // forward+right+up has length about 1.73, so the real distance is about 1.73 × distance /
        // scale; a larger scale moves the camera closer.
        t1.position = go.transform.position + (go.transform.forward + go.transform.right + go.transform.up) * distance / cameradistancescale;
        t1.LookAt(go.transform);
        createResult.success = true;
        return createResult;
    }

    public static float GetFovDistance(float fov,float halfsize)
    {
        // Half the FOV is converted to radians; e.g. fov 60 gives tan ≈ 0.577, so halfsize 1 gives
        // ≈ 1.73.
        float tan = Mathf.Tan(fov / 2f / 180f * 3.1415927f);

        return halfsize / tan;
    }

    static Camera CopyCamerasProperties(Camera viewCamera)
    {
        // Unity's bool check is also false for a destroyed camera, which triggers recreation.
        if (!rendererCamera)
        {
            var go = new GameObject("[preview-object-camera]");
            rendererCamera = go.AddComponent<Camera>();
            go.AddComponent<RuntimePreviewCamera>().Init();
        }
        // Without a reference camera, settings from earlier calls stay unchanged.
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

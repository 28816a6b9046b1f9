/*
 * Renders a camera into a temporary render texture that is shown on this object's RawImage,
 * releases that texture on destroy, and can switch the camera's object on or off.
 */
using UnityEngine;

public class CameraDisplayerBridge : MonoBehaviour {

    public Camera rendererCamera;

    private RenderTexture rt;
    
	// Use this for initialization
	void Start () {

        var w = Screen.width;
        // The height leaves 50 screen pixels out, and the last descriptor argument is the
        // depth-buffer bit count.
        var h = Screen.height - 50;
        rt = RenderTexture.GetTemporary(new RenderTextureDescriptor(w, h, RenderTextureFormat.ARGB32, 8));
        GetComponent<UnityEngine.UI.RawImage>().texture = rt;
        rendererCamera.targetTexture = rt;
    }

    void OnDestroy()
    {
        if (rt != null)
        {
            // The target is cleared only if the camera still points at this texture, so a texture
            // assigned elsewhere stays in place.
            if (rendererCamera != null && rendererCamera.targetTexture == rt)
                rendererCamera.targetTexture = null;
            RenderTexture.ReleaseTemporary(rt);
            rt = null;
        }
    }

    internal void SetCineCam(bool v)
    {
        rendererCamera.gameObject.SetActive(v);
    }
}

using UnityEngine;

public class CameraDisplayerBridge : MonoBehaviour {

    public Camera rendererCamera;
    
	// Use this for initialization
	void Start () {

        var w = Screen.width;
        var h = Screen.height - 50;
        var rt = RenderTexture.GetTemporary(new RenderTextureDescriptor(w, h, RenderTextureFormat.ARGB32, 8));
        GetComponent<UnityEngine.UI.RawImage>().texture = rt;
        rendererCamera.targetTexture = rt;
    }

    internal void SetCineCam(bool v)
    {
        rendererCamera.gameObject.SetActive(v);
    }
}

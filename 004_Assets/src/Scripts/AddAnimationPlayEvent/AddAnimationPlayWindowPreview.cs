/*
 * Renders a preview of a given GameObject into a RawImage. Create labels it with the object's name
 * and gets a preview camera from RuntimePreviewCamera. That camera is limited to one culling layer
 * on a white background, and on success it renders into a temporary texture sized to the image.
 */
using UnityEngine;
using CalraRio.Unity;
using UnityEngine.UI;
using com.unity.anim.expose;

public class AddAnimationWindowPreview : MonoBehaviour
{
    #region unity ins
    /// <summary>
    /// Used as a culling bitmask, so 1 selects layer 0 only.
    /// </summary>
    private int DefaultLayer = 1;

    [SerializeField]
    RawImage displayImage;

    [SerializeField]
    Text text;
    #endregion

    Vector2Int size;

    static string[] InVisibleLayers = new string[]
    {
        "hide","va2d","editoronly","UI"
    };

    void Start()
    {
        UpdateSizeInfo();
    }

    void UpdateSizeInfo()
    {
        // Truncated to ints, e.g. a 256.7 by 128.2 rect gives 256 by 128.
        size = new Vector2Int(
            (int)displayImage.rectTransform.rect.width,
            (int)displayImage.rectTransform.rect.height
        );
    }

    public void Create(GameObject go)
    {
        // Re-read so the texture matches the image's current rect rather than the size read in
        // Start.
        UpdateSizeInfo();
        text.text = go.name;

        var result = RuntimePreviewCamera.CreatePreviewTexture(go, Camera.main, 2f);

        Camera camera = result.camera;
        camera.cullingMask = DefaultLayer;
        camera.clearFlags = CameraClearFlags.Color;
        camera.backgroundColor = Color.white;

        if (result.success)
        {
            RenderTexture rt = RenderTexture.GetTemporary(size.x, size.y, 24, RenderTextureFormat.ARGB32);
            displayImage.rectTransform.sizeDelta = size;

            result.camera.targetTexture = rt;
            displayImage.texture = rt;
        }
    }
}

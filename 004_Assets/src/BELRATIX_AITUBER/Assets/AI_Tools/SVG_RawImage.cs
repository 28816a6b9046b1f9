/*
 * Rasterizes an SVG text asset once, at Start, and puts the result on the RawImage of the same
 * object. Start takes the pixel size from the RectTransform size delta and passes it to DrawSVG.
 * DrawSVG draws the parsed document onto an SVGAssets surface cleared to ClearColor, copies the
 * surface into a new ARGB32 texture, and then disposes the native surface and document.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(RawImage))]
public class SVG_RawImage : MonoBehaviour
{
    public Color ClearColor = new Color(1, 1, 1, 1f);
    private RawImage image;


    [SerializeField]
    private TextAsset svgAssets;
    void Start()
    {
        image = GetComponent<RawImage>();
        Vector2 sizeDelta = image.rectTransform.sizeDelta;
        // The cast truncates fractional sizes, so a size delta of 120.7 gives a 120-pixel texture.
        uint width = (uint)sizeDelta.x;
        uint height = (uint)sizeDelta.y;
        image.texture = DrawSVG(svgAssets.text, width, height, ClearColor, false);
    }

    Texture2D DrawSVG(string svgXml, uint texWidth, uint texHeight, Color clearColor, bool makeNoLongerReadable)
    {
        var tex = new Texture2D((int)texWidth, (int)texHeight, TextureFormat.ARGB32, false);
        tex.filterMode = FilterMode.Bilinear;

        var surface = SVGAssets.CreateSurface(texWidth, texHeight);
        if (surface == null) { return null; }

        var doc = SVGAssets.CreateDocument(svgXml);
        if (doc == null)
        {
            surface.Dispose();
            return null;
        }
        surface.Draw(doc, new SVGColor(clearColor.r, clearColor.g, clearColor.b, clearColor.a), SVGRenderingQuality.Better);
        surface.Copy(tex, true);
        tex.Apply(true, makeNoLongerReadable);
        surface.Dispose();
        doc.Dispose();
        return tex;
    }
}

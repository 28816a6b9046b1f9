// Stand-in for AmanithSVG's Unity binding (SVGAssets, SVGDocument, SVGSurface, SVGColor, SVGRenderingQuality).
// Plain C#: a document is the parsed <svg> root (viewport and size read from its attributes), a surface is a pixel
// buffer that Draw clears to the given colour; the shapes themselves are not rasterised (no renderer is rebuilt).
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

public enum SVGRenderingQuality
{
    NonAntialiased = 0,
    Faster = 1,
    Better = 2
}

public class SVGColor
{
    public SVGColor(float r, float g, float b, float a) { Red = r; Green = g; Blue = b; Alpha = a; }
    public float Red { get; }
    public float Green { get; }
    public float Blue { get; }
    public float Alpha { get; }
}

public class SVGViewport
{
    public SVGViewport(float x, float y, float width, float height) { X = x; Y = y; Width = width; Height = height; }
    public float X { get; }
    public float Y { get; }
    public float Width { get; }
    public float Height { get; }
}

public class SVGDocument : IDisposable
{
    internal SVGDocument(XmlElement root, SVGViewport viewport, float width, float height)
    {
        Root = root; Viewport = viewport; Width = width; Height = height;
    }
    XmlElement Root;
    /// <summary>viewBox of the document (or 0 0 width height when absent)</summary>
    public SVGViewport Viewport { get; }
    /// <summary>width attribute; a percentage (or none) is taken of the viewBox</summary>
    public float Width { get; }
    public float Height { get; }
    public bool Disposed => Root == null;
    public void Dispose() { Root = null; }
}

public class SVGSurface : IDisposable
{
    Color32[] m_Pixels;
    internal SVGSurface(uint width, uint height) { Width = width; Height = height; m_Pixels = new Color32[width * height]; }
    public uint Width { get; }
    public uint Height { get; }
    /// <summary>Clears the surface to the colour; the document's shapes are not rasterised</summary>
    public void Draw(SVGDocument document, SVGColor clearColor, SVGRenderingQuality renderingQuality)
    {
        if (document.Disposed) throw new ObjectDisposedException(nameof(SVGDocument));
        var c = (Color32)new Color(clearColor.Red, clearColor.Green, clearColor.Blue, clearColor.Alpha);
        for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = c;
    }

    /// <summary>Copies the surface into a texture of the same size</summary>
    public void Copy(Texture2D texture, bool dilateEdgesFix)
    {
        if (texture.width != Width || texture.height != Height) throw new ArgumentException("texture size differs from the surface");
        texture.SetPixels32(m_Pixels);
    }

    public void Dispose() { m_Pixels = null; }
}

public static class SVGAssets
{
    /// <summary>Largest surface side the library allocates</summary>
    public const uint SurfaceMaxDimension = 8192;

    public static SVGSurface CreateSurface(uint width, uint height)
    {
        return TryCreateSurface(width, height, out SVGSurface surface) ? surface : null;
    }

    public static bool TryCreateSurface(uint width, uint height, out SVGSurface surface)
    {
        surface = width == 0 || height == 0 || width > SurfaceMaxDimension || height > SurfaceMaxDimension ? null : new SVGSurface(width, height);
        return surface != null;
    }

    /// <summary>Parses the SVG text; null when it is not an SVG document</summary>
    public static SVGDocument CreateDocument(string xmlText)
    {
        var xml = new XmlDocument { XmlResolver = null };
        try { xml.LoadXml(xmlText); }
        catch (XmlException) { return null; }
        var root = xml.DocumentElement;
        if (root == null || root.LocalName != "svg") return null;
        float[] vb = null;
        var box = root.GetAttribute("viewBox").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        if (box.Length == 4) vb = Array.ConvertAll(box, s => float.Parse(s, CultureInfo.InvariantCulture));
        float w = Length(root.GetAttribute("width"), vb?[2]), h = Length(root.GetAttribute("height"), vb?[3]);
        if (vb == null) vb = new[] { 0f, 0f, w, h };
        return new SVGDocument(root, new SVGViewport(vb[0], vb[1], vb[2], vb[3]), w, h);
    }

    // SVG length: user units/px, or a percentage of the viewBox side; none means 100%
    static float Length(string value, float? side)
    {
        value = value.Trim();
        if (value.Length == 0) value = "100%";
        if (value.EndsWith("%")) return (side ?? 100f) * float.Parse(value.TrimEnd('%'), CultureInfo.InvariantCulture) / 100f;
        if (value.EndsWith("px")) value = value.Substring(0, value.Length - 2);
        return float.Parse(value, CultureInfo.InvariantCulture);
    }
}

/*
 * Converts between live SVGShape objects and their SVGModule descriptions, and renders SVG markup
 * into Unity textures. GetVGModule and ToSVG form a round trip keyed by the shape's class name,
 * size, style and config string. DrawSVG rasterises through an SVGAssets surface and falls back to
 * CalraRio's PNG conversion when no surface can be made.
 */
using System;
using UnityEngine;
using CalraRio.SVG;

public static class SvgUtil
{
    public static SVGModule GetVGModule(this SVGShape shape)
    {
        return new SVGModule
        {
            Config = shape.GetConfig(),
            Height = shape.viewBox.height,
            Width = shape.viewBox.width,
            Style = shape.Style,
            Type = shape.GetType().Name
        };
    }

    /// <summary>
    /// Needs ReflectionManager to resolve the stored type name, and needs that type to have a
    /// public (float, float, StrokeStyle) constructor, as every shape class here does. The config
    /// is applied after construction, so it overrides the constructor's defaults.
    /// </summary>
    public static SVGShape ToSVG(this SVGModule module)
    {
        var shape = (SVGShape)Activator.CreateInstance(ReflectionManager.GetType(module.Type), module.Width, module.Height, module.Style);
        shape.SetConfig(module.Config);
        return shape;
    }

    /// <summary>
    /// Negative sizes become 1, while zero and positive sizes pass through with fractions cut off
    /// by the uint cast, so 99.7 becomes 99. The texture is cleared to default(Color), which is
    /// transparent black, and is made non-readable.
    /// </summary>
    internal static Texture2D DrawSVG(string svgXml, Vector2 size)
    {
        if (size.x < 0f)
        {
            size.x = 1f;
        }
        if (size.y < 0f)
        {
            size.y = 1f;
        }
        return DrawSVG(svgXml, (uint)size.x, (uint)size.y, default(Color), true);
    }

    public static string ToSVGXML(this SVGModule module)
    {
        return module.ToSVG().ToString();
    }

    internal static Texture2D DrawSVG(string svgXml, uint texWidth, uint texHeight, Color clearColor, bool makeNoLongerReadable)
    {
        ApplicationLauncher.FreeCount++;
        SVGDocument document;
        SVGSurface surface;
        var texture = new Texture2D((int)texWidth, (int)texHeight, TextureFormat.ARGB32, false);
        texture.filterMode = FilterMode.Bilinear;
        texture.wrapMode = TextureWrapMode.Clamp;
        // In this fallback, LoadImage resizes the texture to the PNG's own size, and the method
        // returns before Apply, so makeNoLongerReadable has no effect here.
        if (!SVGAssets.TryCreateSurface(texWidth, texHeight, out surface))
        {
            UnityEngine.Debug.LogWarning("create svg surface fall, turn calrario svg creation.");
            byte[] pngData = CalraRio.SVG.SVGUtil.SVG2Png(svgXml);
            ImageConversion.LoadImage(texture, pngData);
            return texture;
        }
        document = SVGAssets.CreateDocument(svgXml);
        // When the markup cannot be turned into a document, the surface is released and null is
        // returned, so callers must check for null.
        if (ReferenceEquals(document, null))
        {
            surface.Dispose();
            return null;
        }
        surface.Draw(document, new SVGColor(clearColor.r, clearColor.g, clearColor.b, clearColor.a), SVGRenderingQuality.Better);
        surface.Copy(texture, true);
        texture.Apply(true, makeNoLongerReadable);
        surface.Dispose();
        document.Dispose();
        return texture;
    }
}

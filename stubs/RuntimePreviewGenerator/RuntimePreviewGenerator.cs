// Stand-in for RuntimePreviewGenerator (yasirkula's Unity asset): renders nothing; a model's preview is a blank
// texture of the asked size, transparent or filled with the background colour.
using UnityEngine;

public static class RuntimePreviewGenerator
{
    static readonly Color BackgroundColor = new Color(0.3f, 0.3f, 0.3f, 1f);

    public static bool TransparentBackground { get; set; }
    public static bool OrthographicMode { get; set; }

    public static Texture2D GenerateModelPreview(Transform model, int width = 64, int height = 64, bool shouldCloneModel = false)
    {
        if (model == null) return null;
        Texture2D result = new Texture2D(width, height, TextureFormat.RGBA32, false);
        Color fill = TransparentBackground ? new Color(0f, 0f, 0f, 0f) : BackgroundColor;
        Color[] pixels = new Color[width * height];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = fill;
        result.SetPixels(pixels);
        result.Apply();
        return result;
    }
}

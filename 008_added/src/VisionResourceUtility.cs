/*
 * Gives typed access to the canvas and item prefabs under Resources/Prefabs. Each property calls
 * Resources.Load on every read and returns null if the asset is missing or of another type.
 */
using UnityEngine;

/// <summary>
/// 编辑器中画布与画布元素的预制体（Resources/Prefabs/）
/// </summary>
public static class VisionResourceUtility
{
    public static MonoVisionCanvas Prefab_Canvas => Resources.Load<MonoVisionCanvas>("Prefabs/Canvas");
    public static MonoVisionText Prefab_Text => Resources.Load<MonoVisionText>("Prefabs/Text");
    public static MonoVisionImage Prefab_Image => Resources.Load<MonoVisionImage>("Prefabs/Image");
    public static MonoVisionVideo Prefab_Video => Resources.Load<MonoVisionVideo>("Prefabs/Video");
    public static MonoVisionSVG Prefab_SVG => Resources.Load<MonoVisionSVG>("Prefabs/SVG");
}

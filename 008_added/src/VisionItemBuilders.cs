/*
 * Defines one builder per canvas item kind, all sharing a base that instantiates the kind's prefab
 * and, when restoring, places it under a canvas and applies saved data. Each subclass supplies
 * only its prefab and a data setter that casts the VisionItem to its own model type, so passing an
 * item of another kind throws InvalidCastException. Build returns an unparented copy for the
 * caller to place.
 */
using UnityEngine;
using Vision.Module;

/// <summary>
/// 创建画布上的文本
/// </summary>
public interface ITextBuilder : IVisionBuilder<MonoVisionText> { }

/// <summary>
/// 创建画布上的图片
/// </summary>
public interface IImageBuilder : IVisionBuilder<MonoVisionImage> { }

/// <summary>
/// 创建画布上的视频
/// </summary>
public interface IVideoBuilder : IVisionBuilder<MonoVisionVideo> { }

/// <summary>
/// 创建画布上的形状
/// </summary>
public interface IShapeBuilder : IVisionBuilder<MonoVisionSVG> { }

/// <summary>
/// 画布元素的创建：Build 从预制体实例化（未放到画布上），Restore 在画布下实例化并写入保存的数据（含位置）
/// </summary>
public abstract class VisionItemBuilder<T> : IVisionBuilder<T> where T : MonoVisionCanvasItem
{
    protected abstract T Prefab { get; }
    /// <summary>
    /// Receives the base VisionItem; each implementation casts it to its own model type.
    /// </summary>
    protected abstract void SetData(T mono, VisionItem dat);

    public T Build()
    {
        // Prefab goes through Resources.Load again on every call.
        return Object.Instantiate(Prefab);
    }

    public T Restore(VisionItem dat, MonoVisionCanvas parent)
    {
        // The copy is parented at instantiation, before SetData, so the data is applied to an
        // object that is already under the canvas; a null parent throws.
        T mono = Object.Instantiate(Prefab, parent.transform);
        SetData(mono, dat);
        return mono;
    }
}

public class TextBuilder : VisionItemBuilder<MonoVisionText>, ITextBuilder
{
    protected override MonoVisionText Prefab => VisionResourceUtility.Prefab_Text;
    protected override void SetData(MonoVisionText mono, VisionItem dat) => mono.SetVisionText((VisionText)dat, true);
}

public class ImageBuilder : VisionItemBuilder<MonoVisionImage>, IImageBuilder
{
    protected override MonoVisionImage Prefab => VisionResourceUtility.Prefab_Image;
    protected override void SetData(MonoVisionImage mono, VisionItem dat) => mono.SetVisionImage((VisionImage)dat, true);
}

public class VideoBuilder : VisionItemBuilder<MonoVisionVideo>, IVideoBuilder
{
    protected override MonoVisionVideo Prefab => VisionResourceUtility.Prefab_Video;
    protected override void SetData(MonoVisionVideo mono, VisionItem dat) => mono.SetVideoInfo((VisionVideo)dat, true);
}

public class ShapeBuilder : VisionItemBuilder<MonoVisionSVG>, IShapeBuilder
{
    protected override MonoVisionSVG Prefab => VisionResourceUtility.Prefab_SVG;
    protected override void SetData(MonoVisionSVG mono, VisionItem dat) => mono.SetShape((VisionShape)dat, true);
}

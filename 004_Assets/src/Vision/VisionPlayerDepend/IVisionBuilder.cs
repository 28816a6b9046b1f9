/*
 * The main builder exposes builders for text, images, video and shapes. It builds or restores
 * canvases and restores a project asynchronously. That restore reports progress and a success flag
 * through callbacks.
 */
using System;
using Vision.Module;

public interface IVisionBuilder
{
	ITextBuilder txtBuilder { get; }
	IImageBuilder imgBuilder { get; }
	IVideoBuilder videoBuilder { get; }
	IShapeBuilder svgBuilder { get; }
	MonoVisionCanvas BuildCanvas();
	MonoVisionCanvas RestoreCanvas(VisionCanvas canvas);
	void AsyncRestoreVisionProject(VisionProject project, Action<bool, string> onfinished, Action<float, string> logHandle);
	void RestoreGroud();
}

public interface IVisionBuilder<T> where T : MonoVisionCanvasItem
{
	T Build();
	/// <summary>
	/// Rebuilds a typed item from saved data under the given parent canvas.
	/// </summary>
	T Restore(VisionItem dat, MonoVisionCanvas parent);
}

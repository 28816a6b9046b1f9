// Held out of the build (outside 008_added/src): it needs Vision.Module.MonoVisionItem, which is out until VisionApp and the
// 2D editor (VisionEditor.cs) are built. Move back to 008_added/src/ together with MonoVisionItem.cs.
using System.Collections.Generic;
using Vision.Module;

/// <summary>
/// 按同级顺序（由下层到上层）排列场景内容
/// </summary>
public class SortGameobjectBySlibingIndex : IComparer<MonoVisionItem>
{
    public int Compare(MonoVisionItem x, MonoVisionItem y)
    {
        return x.transform.GetSiblingIndex().CompareTo(y.transform.GetSiblingIndex());
    }
}

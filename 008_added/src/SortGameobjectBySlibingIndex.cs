/*
 * Orders items by their transform's sibling index in ascending order.
 */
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

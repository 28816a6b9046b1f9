/*
 * Moves its RectTransform horizontally to the given offset and leaves the y position unchanged.
 */
using UnityEngine;

/// <summary>
/// 时间轴刻度上的时间文字：随时间轴的横向偏移一起移动
/// </summary>
public class TimelineTextDrawer : MonoBehaviour
{
    public void SetOffset(float offset)
    {
        var rect = transform as RectTransform;
        var pos = rect.anchoredPosition;
        pos.x = offset;
        rect.anchoredPosition = pos;
    }
}

/*
 * Holds the ruler's pixels-per-second value. It starts at 100 and changes only through SetUnit.
 */
using UnityEngine;

/// <summary>
/// 时间轴的标尺：随时间轴偏移移动，按每秒的像素宽度（unit）画刻度
/// </summary>
public class TimelineRulerProvider : MonoBehaviour
{
    public RectTransform Rect => transform as RectTransform;

    /// <summary>一秒的像素宽度</summary>
    public float Unit { get; private set; } = 100;

    public void SetUnit(float unit)
    {
        Unit = unit;
    }
}

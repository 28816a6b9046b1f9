/*
 * Builds a diamond whose vertices are the midpoints of the inner box edges, (w/2,0), (w,h/2),
 * (w/2,h) and (0,h/2). The whole diamond is shifted by half the stroke width.
 */
using UnityEngine;

/// <summary>
/// 【四边形】svg图形类
/// </summary>
public class SvgShape_Diamond : SVGShape
{
    public SvgShape_Diamond(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle) { }
    protected override string GetBody()
    {
        float w = GetWidth();
        float h = GetHeight();
        return string.Format("<g transform=\"translate({0} {0})\">" +
            "<polygon points=" +
            "\"{2},{1} {4},{3} {2},{5} {1},{3} \" {6} />" +
            "</g>",
                Style.Width / 2,
                0,

                w / 2,
                h / 2,
                w,
                h,
                Style.ToString()
            );
    }
}

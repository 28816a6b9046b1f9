/*
 * Draws a T-shaped arrow as one polygon. A vertical shaft rises to an upward head, and near the
 * bottom it meets a horizontal bar that ends in a left head and a right head. control1 is the head
 * depth, control2 is the thickness of the shaft and the bar, and control3 is each barb's reach
 * past them. All three are saved and restored as a space-separated config string.
 */
using System;
using CalraRio.SVG;
using UnityEngine;

public class SvgShape_TriAxisArrow : SVGShape
{
    public float control1;
    public float control2;
    public float control3;
    public SvgShape_TriAxisArrow(float width, float height, StrokeStyle strokeStyle) : base(width, height, strokeStyle)
    {
        control1 = control2 = (width > height ? GetHeight() : GetWidth()) / 5f;
        control3 = control2 * 2f / 3f;
    }

    public override string GetConfig()
    {
        return string.Format("{0} {1} {2}", control1, control2, control3);
    }

    /// <summary>
    /// Needs at least three space-separated numbers and otherwise keeps all three values. Each part
    /// is parsed on its own, so a bad part keeps only that one value.
    /// </summary>
    public override void SetConfig(string config)
    {
        var splits = config.Split(' ');
        if (splits.Length < 3)
        {
            Debug.LogWarning("SvgShape_TriAxisArrow lost config parm");
            return;
        }
        if (float.TryParse(splits[0], out float result))
        {
            control1 = result;
        }
        else Debug.LogWarningFormat("SvgShape_TriAxisArrow error parse control1 width '{0}'", splits[0]);

        if (float.TryParse(splits[1], out result))
        {
            control2 = result;
        }
        else Debug.LogWarningFormat("SvgShape_TriAxisArrow error parse control2 width '{0}'", splits[1]);

        if (float.TryParse(splits[2], out result))
        {
            control3 = result;
        }
        else Debug.LogWarningFormat("SvgShape_TriAxisArrow error parse control3 width '{0}'", splits[2]);
    }

    protected override string GetBody()
    {
        float width = GetWidth();
        float height = GetHeight();

        float halfRight = (width - 2 * control1 - control2) / 2f;
        // fullDown first serves only as the clamp limit for wide boxes, 0.37224 of the height. It
        // is then recomputed as the length of the vertical shaft, which leaves the bar control2
        // thick and control3 above the bottom edge.
        float fullDown = 0.37224f * height;

        control3 = Mathf.Clamp(control3, 0f, width > height ? fullDown : halfRight);
        fullDown = height - control3 - control1 - control2;

        float up = halfRight - control3;
        float down = fullDown - control3;


        float zero = 0;

        float __ = control1;
        float __l = control1 + up;
        float __m = control1 + halfRight;

        float ___ = width / 2f;
        float _m = width - __m;
        float _l = width - __l;
        float _ = width - control1;
        float width2 = width;

        float __k = control1;
        float __j = control1 + down;
        float __i = control1 + fullDown;

        // Example: a 100 by 100 box with control1 = control2 = 20 and control3 = 13.33 gives
        // fullDown = 46.67. The bar then spans y 66.67 to 86.67, the side tips sit at its middle,
        // y 76.67, and the side heads span y 53.33 to 100.
        float __h = height - control3 - control2 / 2f;
        float _i = height - control3;
        float _j = height;

        return string.Format("<g transform=\"translate({0} {0})\"><polygon points=\"{3},{10} {5},{1} {7},{10} {6},{10} {6},{12} {8},{12} {8},{11} {9},{13} {8},{15} {8},{14} {2},{14} {2},{15} {1},{13} {2},{11} {2},{12} {4},{12} {4},{10} \" {16}/></g>", new object[] { Style.Width / 2f, zero, __, __l, __m, ___, _m, _l, _, width2, __k, __j, __i, __h, _i, _j, Style.ToString() });
    }
}

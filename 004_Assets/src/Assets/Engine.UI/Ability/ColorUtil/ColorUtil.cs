/*
 * Float colour structs: HSV holds hue, saturation and value, and RGB holds three channels. RGB
 * converts implicitly to and from Unity's Color, and through MonoHelper to and from HSV. HSV also
 * converts implicitly to and from Vector3, with x, y and z mapped to H, S and V.
 */
using CalraRio.Unity.Common;
using System;
using UnityEngine;

/// <summary>
/// h s v
/// </summary>
public struct HSV
{
    // h      0~360
    // s      0~1
    // v      0~1
    public float H { get; set; }
    public float S { get; set; }
    public float V { get; set; }
    /// <summary>
    /// Packs S and V into one Vector2 as (S, V). Setting it writes x to S and y to V and leaves H
    /// unchanged.
    /// </summary>
    public Vector2 SV
    {
        get { return new Vector2(S, V); }
        set { S = value.x; V = value.y; }
    }
    public HSV(float h, float s, float v)
    {
        H = h;
        S = s;
        V = v;
    }

    [Obsolete("May not functional")]
    public static HSV operator -(HSV left, HSV right)
    {
        return new HSV(left.H - right.H, left.S - right.S, left.V - right.V);
    }

    public static implicit operator HSV(Vector3 vector)
    {
        return new HSV(vector.x, vector.y, vector.z);
    }

    public static implicit operator Vector3(HSV hsv)
    {
        return new Vector3(hsv.H, hsv.S, hsv.V);
    }
}

/// <summary>
/// r g b
/// </summary>
public struct RGB
{
    // r g b
    public float   r { get; set; }
    public float g { get; set; }
    public float b { get; set; }
    public RGB(float r, float g, float b)
    {
        this.r = r; this.g = g; this.b = b;
    }

    public static RGB white { get { return new RGB(1, 1, 1); } }

    public static RGB Black { get { return new RGB(0, 0, 0); } }
    public static RGB Red { get { return new RGB(1, 0, 0); } }
    public static RGB operator -(RGB left, RGB right)
    {
        return new RGB(left.r - right.r, left.g - right.g, left.b - right.b);
    }

    public static RGB operator +(RGB left, RGB right)
    {
        return new RGB(left.r + right.r, left.g + right.g, left.b + right.b);
    }

    /// <summary>
    /// RGB is a struct, so left is a copy and the caller's value stays unchanged. No clamping
    /// happens: (1, 0.5, 0) * 2 gives (2, 1, 0).
    /// </summary>
    public static RGB operator *(RGB left, float value)
    {
        left.r *= value;
        left.g *= value;
        left.b *= value;

        return left;
    }

    public static RGB operator *(float value, RGB left)
    {
        left.r *= value;
        left.g *= value;
        left.b *= value;

        return left;
    }

    /// <summary>
    /// Dividing by zero gives infinite or NaN channels, as float division does, rather than
    /// throwing.
    /// </summary>
    public static RGB operator /(RGB left, float value)
    {
        left.r /= value;
        left.g /= value;
        left.b /= value;

        return left;
    }

    /// <summary>
    /// Unity's three-argument Color constructor sets alpha to 1, and the reverse conversion drops
    /// alpha.
    /// </summary>
    public static implicit operator Color(RGB rgb)
    {
        return new Color(rgb.r, rgb.g, rgb.b);
    }

    public static implicit operator RGB(Color rgb)
    {
        return new RGB(rgb.r, rgb.g, rgb.b);
    }

    /// <summary>
    /// Both HSV conversions go through MonoHelper, so the ranges and rounding are whatever it
    /// produces.
    /// </summary>
    public static implicit operator HSV(RGB  c)
    {
        HSV hsv = MonoHelper.GetHSVFromRGB(c);
        return hsv;
    }

    public static implicit operator RGB(HSV  c)
    {
        RGB rgb = MonoHelper.GetRGBFromHSV(c);
        return rgb;
    }
}

/*
 * Serializable int and float min/max pairs; Min not exceeding Max is not enforced.
 */
using System;
using UnityEngine;

[Serializable]
public struct Range
{
    public int Min;
    public int Max;
}
[Serializable]
public struct RangeF
{
    public float Min;
    public float Max;
}

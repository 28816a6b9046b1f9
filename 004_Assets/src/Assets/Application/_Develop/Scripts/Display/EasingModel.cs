/*
 * Holds easing curves as float functions; linner returns its input unchanged.
 */
using System;
using UnityEngine;

public static class EasingModel
{
    public static readonly Func<float,float> linner = (t) => t;
}

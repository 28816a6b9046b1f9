/*
 * Pairs a live animation clip with the catalog description of its animation type. The animation
 * system stores these per canvas and finds them by their clip.
 */
using LitJson;
using System;
using UnityEngine;
using Vision.Module;

public class AnimateInfo
{
    public VisionAnimateInfo regin;
    public IYieldableAnimateClip animate;
    public AnimateInfo(VisionAnimateInfo r, IYieldableAnimateClip a)
    {
        regin = r;
        animate = a;
    }
    [Obsolete]
    public AnimateInfo(IYieldableAnimateClip go)
    {
        VisionAnimateInfo info = VisionAnimateInfo.Create(go, string.Empty);
        regin = info;
        animate = go;
    }

    private AnimateInfo() { }
}

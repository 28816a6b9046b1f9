/*
 * Global holder for the currently loaded VisionProject; it stays null until something assigns it.
 */
using UnityEngine;
using Vision.Module;

public static class VisionWorkBench
{
    public static VisionProject CurrentLoaded { get; set; }
}

/*
 * Holds a project's ground settings, whose data VisionGroundHandler applies to the scene.
 */
using UnityEngine;
using Vision.Editor;
using Vision.Manager;
using Vision.Module;

public class VisionModule
{
    public VisionGround Ground { get; set; }
}

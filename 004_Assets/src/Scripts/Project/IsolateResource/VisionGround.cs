/*
 * Ground module data: the bundle name and Base64 bundle bytes that VisionGroundHandler loads.
 */
using UnityEngine;
using Vision.Module;

public class VisionGround : IProjModule
{
    public string GroundMaterialBundleName { get; set; }
    public string GroundMaterialData { get; set; }
}

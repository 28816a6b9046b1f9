/*
 * Editor view state saved with a project; ProjectSaver fills viewInfo with camera poses.
 */
using UnityEngine;

public class VisionModuleEditor
{
    public ViewInfo viewInfo { get; set; }
}

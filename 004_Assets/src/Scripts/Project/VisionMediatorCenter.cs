/*
 * VisionBackgroundMusic is the JSON shape of the background music descriptor read by
 * SaveProjectHandlerAudio; VisionMediatorCenter has no members.
 */
using UnityEngine;
using Vision.Editor;
using Vision.Manager;
using Vision.Module;

public class VisionBackgroundMusic
{
    public string fileName { get; set; }
    public bool LoopPlay { get; set; }
    public float Volume { get; set; }
}

public class VisionMediatorCenter
{

}

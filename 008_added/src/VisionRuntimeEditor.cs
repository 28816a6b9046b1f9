using Battlehub.RTCommon;
using UnityEngine;

/// <summary>
/// The 3D runtime editor's panel: it holds the runtime editor (IRTE) that the 3D side selects and moves objects through.
/// </summary>
public class VisionRuntimeEditor : EditorPanel<VisionRuntimeEditor>
{
    /// <summary>
    /// Whether the model panel takes the right 300 pixels of the screen.
    /// </summary>
    public static bool ShowPrefabPanel { get; set; }

    public IRTE Editor => IOC.Resolve<IRTE>();

    [SerializeField] private float orbitDistance = 10f;

    /// <summary>
    /// The point the view orbits around.
    /// </summary>
    public Vector3 OrbitPosition { get; private set; }

    /// <summary>
    /// Puts the orbit point in front of the main camera again, after the camera was moved freely (roaming).
    /// </summary>
    public void RecalculateOribitPosition()
    {
        var cam = Camera.main;
        if (cam)
            OrbitPosition = cam.transform.position + cam.transform.forward * orbitDistance;
    }
}

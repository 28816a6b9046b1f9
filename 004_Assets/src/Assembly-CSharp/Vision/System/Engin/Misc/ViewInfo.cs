/*
 * Holds a camera pose, a scene centre and a focus index; both transforms start from one preset
 * pose.
 */
using System;
using UnityEngine;

public class ViewInfo
{
    public VirtualTransform CameraPosition;
    public int CurrentFocusIndex;
    public VirtualTransform SceneCenter;

    public ViewInfo()
    {
        CameraPosition = GetVirtual();
        SceneCenter = GetVirtual();
        CurrentFocusIndex = 0;
    }

    /// <summary>
    /// Builds the preset through a throwaway GameObject, which is destroyed right after its
    /// transform is copied.
    /// </summary>
    private VirtualTransform GetVirtual()
    {
        GameObject pos = new GameObject()
        {
            transform =
            {
                position = new Vector3(0,10,-15),
                eulerAngles = new Vector3(15,0,0),
            }
        };

        VirtualTransform vTransform = VirtualTransform.FromTransform(pos.transform);
        UnityEngine.Object.DestroyImmediate(pos);
        return vTransform;
    }
}

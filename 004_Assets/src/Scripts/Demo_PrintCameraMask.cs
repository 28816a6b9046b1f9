/*
 * Prints the assigned camera's culling mask bit field every frame.
 */
using UnityEngine;

public class Demo_PrintCameraMask : MonoBehaviour
{
    [SerializeField] Camera Cam;

    void Update()
    {
        print(Cam.cullingMask);
    }
}

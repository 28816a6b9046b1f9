/*
 * Each frame, sets the attached camera's viewport rect from the editor margins in EditorConfig, or
 * to the full screen in Play state or the runtime editor. A second loop eases the main camera's
 * field of view toward 60 in Play state and 70 otherwise. Start launches both coroutines, and they
 * loop until the object is disabled or destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using CalraRio.Unity.Common;
using CalraRio.Unity;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraViewPortAutoAdjust : MonoBehaviour
{
    new Camera camera;
    /// <summary>
    /// Pixel margins become viewport fractions: with a left margin of 200 on a screen 1920 wide, x
    /// is 200/1920 ≈ 0.104.
    /// </summary>
    public Vector2 position => MaxSize ? Vector2.zero : new Vector2(((float)EditorConfig.MC_Viewport_left) / Screen.width, ((float)EditorConfig.MC_Viewport_down) / Screen.height);
    public Vector2 size => MaxSize ? Vector2.one : new Vector2((float)((float)Screen.width - EditorConfig.MC_Viewport_left - EditorConfig.MC_Viewport_right) / Screen.width,
                                                               (float)((float)Screen.height - EditorConfig.MC_Viewport_top - EditorConfig.MC_Viewport_down) / Screen.height);
    private bool MaxSize => VisionApp.AppState == ApplicationState.Play || VisionApp.isRuntimeEditor;

    void Start()
    {
        camera = GetComponent<Camera>();
        camera.nearClipPlane = 0.01f;
        StartCoroutine(FixViewPort());
        StartCoroutine(MainCameraFieldTo());
    }

    IEnumerator FixViewPort()
    {
        while (true)
        {
            // A blend factor of 1 makes the rect jump straight to the target each frame.
            var rect = new Rect((position - camera.rect.position) * 1 + camera.rect.position,
                                (size - camera.rect.size) * 1 + camera.rect.size);
            camera.rect = rect;
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator MainCameraFieldTo()
    {
        while (true)
        {
            var to_fov = VisionApp.AppState == ApplicationState.Play ? 60 : 70;
            var mainCam = MonoHelper.MainCamera;
            // Exponential ease: each frame closes 2.25·deltaTime of the remaining gap. Going from
            // 70 toward 60 at 60 fps, the first step moves 10·2.25/60 = 0.375 degrees.
            mainCam.fieldOfView = (to_fov - mainCam.fieldOfView) * 2.25f * Time.deltaTime + mainCam.fieldOfView;
            yield return new WaitForEndOfFrame();
        }
    }
}

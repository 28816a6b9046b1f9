/*
 * A stage step that moves the camera view to a group's observation point. Enter starts a coroutine
 * that waits a frame, focuses over the canvas's EnterTime and waits that long. It then marks entry
 * finished and calls MoveForward. Instantiate clears the enter, init and quit flags, and Quit
 * marks quitting done.
 */
using System;
using UnityEngine;

/// <summary>
/// 视点控制帧：
/// (1)场景切换的是，需要获得特定的视点
/// (2)视点的焦点
/// (3)场景的死区区域：
/// </summary>
[Obsolete("不再使用这个动画系统",true)]
public class VisionPointsKeyFrame : StageSample
{
    CameraView cv;
    Vision.Module.VisionGroup canvasGroup;

    public override void Enter()
    {
        CalraRio.Unity.CoroutineHelper.PushCoroutine(FocusToCanvasAndEnterTheCanvas());
    }

    System.Collections.IEnumerator FocusToCanvasAndEnterTheCanvas()
    {
        yield return new WaitForEndOfFrame();
        cv.FocusTo(canvasGroup.ObservationPoint,canvasGroup.Canvas.EnterTime);
        yield return new WaitForSeconds(canvasGroup.Canvas.EnterTime);
        EnterFinished = true;
        MoveForward();
    }

    public override void Instantiate()
    {
        EnterFinished = false;
        InitFinished = false;
        QuitFinished = false;
        InstantiateFinished = true;
    }

    public override void Quit()
    {
        QuitFinished = true;
    }
}

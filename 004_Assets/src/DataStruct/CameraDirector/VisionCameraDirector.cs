/*
 * Moves this object's transform smoothly to a target VirtualTransform. FocusTo records the current
 * pose, the position and angle differences and a start time, and sets Easing. While Easing is
 * true, Update calls EasingMethod each frame to blend from the recorded pose by a curve until the
 * duration has elapsed. FocusTo_0 jumps straight to the target without easing.
 */
using UnityEngine;

public class VisionCameraDirector : MonoBehaviour, ICameraDirector
{
    VirtualTransform locationData;
    float easingDutation = 1;
    float easingSpeed = 1;
    Vector3
    d_position,
    d_eulerAngle,
        l_eulerAngles;
    public bool Easing { get; private set; } = false;
    float startTime;
    float easingT { get => Time.time - startTime; }
    /// <summary>
    /// Elapsed time clamped to [0, easingDutation]; multiplied by easingSpeed (1/duration) it
    /// becomes a 0..1 progress, e.g. duration 2 and 1 s elapsed gives 1 * 0.5 = 0.5.
    /// </summary>
    float easingT01 { get => Mathf.Clamp(easingT, 0, easingDutation); }
    private void Update() {
        if (Easing) {
            EasingMethod();
        }
    }
    private void EasingMethod() {
        // Uses the "power" curve from the app parameters when one exists, otherwise a linear 0..1
        // ramp, so percent equals progress.
        var func = VisionApp.Para.HasCurve("power") ? VisionApp.Para["power"].To<AnimationCurve>() : AnimationCurve.Linear(0f, 0f, 1f, 1f);
        var time01 = easingT01 * easingSpeed;
        var percent = func.Evaluate(time01);
        transform.position = locationData.Position + percent * d_position;
        transform.eulerAngles = l_eulerAngles + percent * d_eulerAngle;



        // Compares against a hair under the duration so the float check still ends easing once the
        // clamped time reaches the end.
        if (easingT01 >= 0.999999f * easingDutation) {
            Easing = false;
        }
    }
    public void FocusTo(VirtualTransform vts,float easingtime=1) {
        if (vts == null) {
            throw new System.ArgumentNullException("virtual transform could not be null");
        }
        Easing = true;
        easingDutation = easingtime;
        locationData = VirtualTransform.FromTransform(transform);


        d_eulerAngle = vts.Rotation.eulerAngles - locationData.Rotation.eulerAngles;
        d_eulerAngle = VisionHelper.GetMinisizeEqualsAngle(d_eulerAngle);

        easingSpeed = 1f / easingtime;
        d_position = vts.Position - locationData.Position;


        // Euler angles are read here again and used as the base that percent * d_eulerAngle is
        // added to each frame.
        l_eulerAngles = transform.eulerAngles;
        startTime = Time.time;
    }
    public void FocusTo_0(VirtualTransform vts) {
        transform.position = vts.Position;
        transform.eulerAngles = vts.LocalEulerAngles;

    }
}

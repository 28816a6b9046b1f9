/*
 * Moves the editor scene camera from mouse and keyboard input: wheel zoom toward what is under the
 * cursor, rotation with Alt plus a drag button, drag panning, axis movement, and eased moves
 * through FocusTo. Update first clears TCamType, returns early when the view is locked or certain
 * panels are open, and otherwise sets TCamType to the kind of motion for that frame. Zooming in
 * pushes the prior pose onto RoadPinStack, so zooming out pops it and eases back; any drag or key
 * movement clears the stack. The first instance to run Awake becomes Singleton and loads the
 * shared easing curve.
 */
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class CameraView : MonoBehaviour, ICameraDirector
{
    /// <summary>
    /// Set by the first instance's Awake; later instances keep their own camera reference but
    /// return before touching shared state.
    /// </summary>
    public static CameraView Singleton;
    /// <summary>
    /// Shared by all instances; maps the normalized easing time to the interpolation factor used by
    /// EasingMethod.
    /// </summary>
    static AnimationCurve SpeedCuve;

    Camera SceneCamera;
    const float CameraFOV = 60;
    private static float m_CameraFov;
    /// <summary>
    /// Reset to None at the start of every Update, then set to the motion kind handled that frame.
    /// </summary>
    public static CameraTransformType TCamType = CameraTransformType.None;
    /// <summary>
    /// When true, Update returns right after clearing TCamType, so no input, zoom or easing runs.
    /// </summary>
    internal static bool CameraViewLock { get; private set; }



    /// <summary>
    /// Camera's origin transform information, this var provide easing method to back when camera changed.
    /// </summary>
    Stack<VirtualTransform> RoadPinStack;

    [Range(0.1f, 2.25f)]
    public float CameraZoomSpeed = 0.8f;

    /// <summary>
    /// Read when the component is constructed; Awake replaces values at or below 0.0001 with 1 and
    /// also writes 1 to the same config entry, after this read.
    /// </summary>
    float Config_DragRotateSpeed = VisionHelper.Config["SYSTEM"]["Editor"]["Camera"].ToSingle();
    float rotateSpeed = 95f;
    /// <summary>
    /// While this button drags, holding the other mouse button cancels panning.
    /// </summary>
    int DragViewButton = 1;

    public static float CameraFov
    {
        get
        {
            return m_CameraFov;
        }

        set
        {
            // Out-of-range values are clamped, e.g. 200 is stored as 115.
            m_CameraFov = Mathf.Clamp(value, 5, 115);
        }
    }

    /// <summary>
    /// Used only when the wheel hits nothing, where the forward step is clamped to half of each,
    /// i.e. between 1 and 50 units.
    /// </summary>
    float MaxFollowDistance = 100;
    float MinFollowDistance = 2;

    private void Awake()
    {
        SceneCamera = GetComponent<Camera>();
        if (Singleton)
            return;
        Singleton = this;
        string key = "power";
        // Without the launcher the curve comes from an AnimationCurveData component on this
        // object; otherwise from the app parameter "power", falling back to a linear 0 to 1 curve.
        if (!ApplicationLauncher.HasRunLauncher)
        {
            SpeedCuve = GetComponent<AnimationCurveData>().AnimationCurve;
        }
        else
        {
            if (VisionApp.Para.HasCurve(key))
            {
                SpeedCuve = VisionApp.Para[key].To<AnimationCurve>();
            }
            else
            {
                Debug.LogWarning("could not get curve " + key);
                SpeedCuve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            }
        }
        VisionHelper.Config["SYSTEM"]["Editor"]["Camera"].Set(1);
        if (Config_DragRotateSpeed <= 0.0001f)
            Config_DragRotateSpeed = 1f;


    }

    private System.Collections.IEnumerator AsyncFocus()
    {
        yield return null;
    }

    private void Start()
    {
        CameraViewLock = false;

        RoadPinStack = new Stack<VirtualTransform>();
        // The target FOV is static, so each instance's Start resets it to 60.
        ResetCameraFov();
    }

    private void OnEnable()
    {
        // Cancels any FocusTo motion in progress when the component is re-enabled.
        Easing = false;
    }
    internal void LockCameraView()
    {
        CameraViewLock = true;
    }
    internal void UnLockCameraView()
    {
        CameraViewLock = false;

    }

    private void Update()
    {
        TCamType = CameraTransformType.None;
        if (CameraViewLock)
            return;
        // Easing runs before the panel checks, so an eased move keeps going while those panels
        // block input.
        if (Easing)
            EasingMethod();
        if (VisionApp.isRuntimeEditor
            || VisionApp.Block2DEditor
            || Evravel.ColorPicker.IsOn
            || MainSettingPanel.singleton.isOn
            || CanvasSettingPanel.IsOn
            || EditorPanel<EditorPreview>.instance.isOn
            )

            return;

        MouseWheelZoom_IN_OUT();
        CameraFovLerpAnimations();
        if (CanDragView())
        {


            // Alt reports Rotate even when the drag button is not held; rotation itself needs the
            // button.
            if (UserInputUtility.Alt)
            {
                if (UserInputUtility.Get(DragViewButton))
                {
                    DragView();
                }
                TCamType = CameraTransformType.Rotate;


            }
            else if (UserInputUtility.Get(DragViewButton))
            {
                TCamType = CameraTransformType.Translate;
                if (UserInputUtility.Get(DragViewButton > 0 ? 0 : 1))
                    return;
                if (VisionApp.Editor.Tools.Handling)
                    return;
                // Sensitivity is measured only on the press frame, so pan speed stays fixed for
                // the rest of the drag.
                if (UserInputUtility.GetDown(DragViewButton))
                    CalculateDragSpeed();

                DragTranslate();
            }
            else if (!UserInputUtility.AnyCmd)
            {
                ArrowTranslate();
            }
        }

        // Records whether a press began inside the editor area; drag panning and rotation both
        // require it, and releasing either button clears it.
        if (UserInputUtility.GetDown(0) || UserInputUtility.GetDown(1))
        {
            if (VisionApp.MouseInEditorArea)
                downInArea = true;
        }
        if (UserInputUtility.GetUp(0) || UserInputUtility.GetUp(1))
            downInArea = false;
    }
    bool CanDragView()
    {
        if (Evravel.ColorPicker.IsOn)
            return false;
        if (TextPropertiesPanelFloatHub.IsHovered)
            return false;
        if (VisionFontSelection.IsHovered)
            return false;
        return true;
    }
    /// <summary>
    /// What kind of transform CamView is using?
    /// </summary>
    public enum CameraTransformType
    {
        None,
        Translate,
        Rotate,
        Zoom,
    }

    public bool Easing { get; private set; }
    float easingSpeed = 1f;
    float easingT
    {
        get
        {
            return Time.time - startTime;
        }
    }
    float easingT01
    {
        get
        {
            return Mathf.Clamp01(easingT);
        }
    }
    VirtualTransform locationData;
    Vector3 d_position;
    Vector3 d_eulerAngle;
    Vector3 l_eulerAngles;
    float startTime;

    /// <summary>
    /// The curve is sampled at easingT01 times easingSpeed and scales the stored deltas, e.g. with
    /// a linear curve and speed 1 the camera is halfway 0.5 s after FocusTo. Easing stops once
    /// easingT01 reaches 0.9999, about one second after it starts.
    /// </summary>
    private void EasingMethod()
    {
        TCamType = CameraTransformType.Zoom;
        float t = SpeedCuve.Evaluate(easingT01 * easingSpeed);
        transform.position = locationData.Position + t * d_position;
        transform.eulerAngles = l_eulerAngles + t * d_eulerAngle;
        if (easingT01 >= 0.9999f)
        {
            Easing = false;
        }
    }

    /// <summary>
    /// Shared by drag panning and ArrowTranslate; the latter resets it to 1 when no arrow axis is
    /// active and raises it by Acceleration per second while one is.
    /// </summary>
    float ViewTranslateSpeed = 0.1f;
    public float Sensitivity = 0.5f;
    float Acceleration = 3.5f;

    /// <summary>
    /// Uses the distance from the camera to the first 2D editor raycast hit, else to a 3D physics
    /// hit, else 25, so panning over distant content moves faster.
    /// </summary>
    void CalculateDragSpeed()
    {
        Ray ray = Camera.main.ScreenPointToRay(UserInputUtility.MousePosition);
        var ray0 = Vision2DEditorRaycaster.ManualRaycast();
        if (ray0.Count > 0)
        {
            var hit = ray0[0];
            Sensitivity = (hit.gameObject.transform.position - transform.position).magnitude;
        }
        else
        {
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                Sensitivity = (hit.point - transform.position).magnitude;
            }
            else
                Sensitivity = 25f;
        }
    }

    /// <summary>
    /// Set Camera View to static reset state.
    /// </summary>
    public static void ResetCameraFov()
    {
        CameraFov = CameraFOV;
    }

    /// <summary>
    /// In Edit state the FOV is left alone. Otherwise each frame closes 0.125 times CameraZoomSpeed
    /// of the gap, e.g. at speed 0.8 going from 60 to 30 gives 57 after one frame, and it snaps
    /// once within 0.001.
    /// </summary>
    void CameraFovLerpAnimations()
    {
        if (VisionApp.AppState == ApplicationState.Edit)
            return;

        if (Mathf.Abs(SceneCamera.fieldOfView - CameraFov) > 0.001f)
        {
            SceneCamera.fieldOfView = Mathf.Lerp(SceneCamera.fieldOfView, CameraFov, 0.125f * CameraZoomSpeed);

        }
        else
            SceneCamera.fieldOfView = CameraFov;

    }

    private void OnDestroy()
    {
        TCamType = CameraTransformType.None;
        if (RoadPinStack != null)
            RoadPinStack.Clear();
    }

    public void ClearRoadPins()
    {
        if (RoadPinStack != null)
        {
            if (RoadPinStack.Count > 0)
                RoadPinStack.Clear();
        }
    }

    /// <summary>
    /// A negative wheel with saved pins eases back to the last pin. Otherwise the wheel is scaled
    /// by 100 and values under 0.01 are ignored.
    /// </summary>
    void MouseWheelZoom_IN_OUT()
    {
        if (!VisionApp.MouseInEditorArea)
            return;
        if (Easing)
            return;
        if (!VisionApp.CanScrollView())
            return;

        float wheel = UserInputUtility.GetMouseWheel();
        if ((wheel) < 0)
        {
            if (RoadPinStack.Count > 0)
            {
                FocusTo(RoadPinStack.Pop(), 1f);
                return;
            }
        }
        wheel *= 100f;
        if (Mathf.Abs(wheel) > 0.01f)
        {
            var vt = VirtualTransform.FromTransform(transform);
            Ray ray = Camera.main.ScreenPointToRay(UserInputUtility.MousePosition);
            var ray0 = Vision2DEditorRaycaster.ManualRaycast();
            if (ray0.Count > 0)
            {
                var hit = ray0[0];
                var v3 = hit.gameObject.transform.position - transform.position;

                // Enforces a minimum step vector of 0.25 units; a hit 10 units away moves the
                // target 4.5 units toward it on zoom-in or away from it on zoom-out.
                if (v3.magnitude < 0.25f)
                    v3 = v3.normalized * 0.25f;

                vt.Position += ((wheel > 0 ? 1 : -1) * 0.45f * v3);
            }
            else
            {
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    var v3 = hit.point - transform.position;

                    if (v3.magnitude < 0.25f)
                        v3 = v3.normalized * 0.25f;

                    vt.Position += ((wheel > 0 ? 1 : -1) * 0.45f * v3);
                }
                else
                {
                    // With no hit the camera moves along its forward axis, e.g. a wheel of 0.1
                    // becomes 10 units.
                    float clampWheel = Mathf.Clamp(Mathf.Abs(wheel), MinFollowDistance / 2f, MaxFollowDistance / 2f);
                    vt.Position += (wheel > 0 ? 1 : -1) * transform.forward * clampWheel;
                }
            }
            // Only zoom-in pushes a pin, so a later zoom-out can return to this pose.
            if (wheel > 0)
            {
                RoadPinStack.Push(VirtualTransform.FromTransform(transform));
            }
            FocusTo(vt, 1);
        }
    }
    /// <summary>
    /// Stores the current pose and the deltas toward vts for EasingMethod; exp becomes the
    /// multiplier on the curve input. Throws on null.
    /// </summary>
    public void FocusTo(VirtualTransform vts, float exp = 1f)
    {
        if (vts == null)
            throw new System.ArgumentNullException("virtual transform could not be null");
        Easing = true;
        easingSpeed = exp;
        locationData = VirtualTransform.FromTransform(transform);
        d_eulerAngle = (vts.Rotation.eulerAngles - locationData.Rotation.eulerAngles);
        d_eulerAngle = VisionHelper.GetMinisizeEqualsAngle(d_eulerAngle);
        d_position = (vts.Position - locationData.Position);
        l_eulerAngles = transform.eulerAngles;
        startTime = Time.time;
    }

    /// <summary>
    /// Jumps straight to the pose with no easing and leaves the pin stack unchanged.
    /// </summary>
    public void FocusTo_0(VirtualTransform vts)
    {
        transform.position = vts.Position;
        transform.eulerAngles = vts.LocalEulerAngles;
    }

    /// <summary>
    /// Returns true, blocking panning, when the press did not start in the editor area or the
    /// cursor is neither Normal nor DrawRectangle.
    /// </summary>
    bool CantDragTranslate()
    {
        if (!downInArea)
            return true;

        var c = CustomCursor.Current;

        if (c != CursorType.Normal && c != CursorType.DrawRectangle)
            return true;

        return false;
    }

    private void DragTranslate()
    {
        if (CantDragTranslate())
            return;

        Easing = false;
        // Mouse speed is negated so the camera moves opposite to the mouse.
        float mY = -UserInputUtility.MouseSpeed.y * 0.1f;
        float mX = -UserInputUtility.MouseSpeed.x * 0.1f;

        if (mX != 0 || mY != 0)
        {
            ClearRoadPins();
        }
        Vector3 vector3 = ViewTranslateSpeed * (Vector3.up * mY + Vector3.right * mX) * Sensitivity * Time.deltaTime;
        transform.Translate
            (
vector3
            );
    }

    /// <summary>
    /// Is that mouse down screen in or other Limited areas?
    /// </summary>
    bool downInArea;

    private void DragView()
    {
        Easing = false;

        // Rotation is skipped entirely while the frame rate is under 15.
        if (VisionHelper.CurrentFPS < 15)
            return;

        if (!downInArea)
            return;
        float mY = UserInputUtility.MouseSpeed.y * 0.1f;
        float mX = UserInputUtility.MouseSpeed.x * 0.1f;
        if (mX != 0 || mY != 0)
        {
            ClearRoadPins();
        }
        // Horizontal mouse motion yaws around up and vertical motion pitches around left, capped
        // at 10 degrees per frame before the config multiplier.
        Vector3 aimPos = Vector3.up * mX * Time.deltaTime * rotateSpeed +
            Vector3.left * mY * Time.deltaTime * rotateSpeed;

        aimPos = Vector3.ClampMagnitude(aimPos, 10);
        transform.Rotate
            (
            aimPos * Config_DragRotateSpeed
            );
        // Roll is zeroed after each rotation to keep the horizon level.
        Vector3 angles2 = transform.eulerAngles;
        angles2.z = 0;
        transform.eulerAngles = angles2;
    }

    private void ArrowTranslate()
    {
        if (VisionApp.AppState == ApplicationState.Play)
            return;
        if (VisionApp.Editor.Data.CurrentSelect is MonoVisionText)
            return;
        if (MonoVisionText.AnyTextEditing)
            return;

        float a = Input.GetAxis("Horizontal");
        float b = Input.GetAxis("Vertical");
        float c = Input.GetAxis("level");

        if (a != 0 || b != 0 || c != 0)
        {
            ClearRoadPins();
        }


        // While held the speed grows from 1 by 3.5 per second, e.g. 4.5 after one second.
        if (Mathf.Abs(a) > 0.05f || Mathf.Abs(b) > 0.05f)
        {
            Easing = false;
            ViewTranslateSpeed += Acceleration * Time.deltaTime;
        }
        else
            ViewTranslateSpeed = 1f;
        Vector3 v3 = Time.deltaTime * ViewTranslateSpeed * (Vector3.forward * b + Vector3.right * a);
        // The horizontal move keeps the local height, so moving forward with a pitched camera
        // stays level; the "level" axis then moves along the camera's up.
        float y = transform.localPosition.y;
        transform.Translate
(
v3
);
        Vector3 v_2 = transform.localPosition;
        v_2.y = y;
        transform.localPosition = v_2;
        transform.Translate
(Time.deltaTime * ViewTranslateSpeed * Vector3.up * c);
    }

    private bool AnyTextFieldEnable()
    {
        return VisionApp.GetIfAnyUnityInputFieldFocused();
    }
}

/*
 * Lets the user fly the camera freely. Space toggles a roaming state, which is kept in the static
 * Roaming flag so the rest of the editor can read it. Update runs the toggle first; then, while
 * roaming, it moves or rotates this transform each frame from keyboard and mouse input. Entering
 * roaming stores the editor's current tool in lastMode, clears the tool, hides the cursor, locks
 * the CameraView and turns the operate mask on. Leaving undoes these steps and restores the stored
 * tool. While Alt is held, the mouse wheel changes RoamSpeed instead of moving the camera, and a
 * slider shows the value.
 */
using UnityEngine;
using UnityEngine.UI;
using CalraRio.Unity.Common;
using Vision;
using Battlehub.RTCommon;

public class CameraRoamMode : MonoBehaviour, ICursorStateDriver
{
    public static bool Roaming { get; set; } = false;

    [SerializeField] Slider SpeedDisplayer;
    [SerializeField] Text ValueText;
    /// <summary>
    /// Kept within 5 to 500, the same range the slider gets in Start and the clamp in RoamingMethod
    /// applies.
    /// </summary>
    [Range(5, 500)] public float RoamSpeed = 50;

    public string StateDriverName => "CameraRoamMode";

    public bool StateInControl => Roaming;

    /// <summary>
    /// The tool that was active before roaming began, stored as an int and cast back to RuntimeTool
    /// on exit.
    /// </summary>
    int lastMode = 0;
    CameraView view;
    // Start is called before the first frame update
    void Start()
    {
        view = GetComponent<CameraView>();
        // Roaming is static, so it is reset here; otherwise a new instance could start in a
        // roaming state left over from an earlier one.
        Roaming = false;
        if (SpeedDisplayer)
        {
            SpeedDisplayer.minValue = 5;
            SpeedDisplayer.maxValue = 500;
            // The label shows the value truncated to an integer, e.g. 57.9 shows as 57.
            SpeedDisplayer.onValueChanged.AddListener((float value) =>
            {
                if (ValueText)
                    ValueText.text = ((int)value).ToString();
            });
            // Hidden until Alt is held while roaming.
            SpeedDisplayer.gameObject.SetActive(false);
        }

    }

    // Update is called once per frame
    void Update()
    {
        // The toggle runs before movement, so the frame that turns roaming on also applies
        // movement.
        RoamingSwitch();
        if (Roaming)
        {
            RoamingMethod();
        }
    }


    void RoamingSwitch()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (Roaming)
            {
                Roaming = false;
                view.UnLockCameraView();
                CustomCursor.Show();

                //屏幕内容改变
                EditorPanel<RoamingModePanel>.instance.Disable();
                EditorPanel<VisionRuntimeEditor>.instance.RecalculateOribitPosition();

                OnShutdownRomingMode();
            }
            else
            {
                // Space does not start roaming while any text is being edited or any legacy or
                // TextMeshPro input field has focus, so typing a space in a field never toggles
                // the mode.
                if (MonoVisionText.AnyTextEditing)
                {
                    return;
                }
                var inputFields = FindObjectsOfType<InputField>();
                foreach (var item in inputFields)
                {
                    if (item.isFocused)
                    {
                        return;
                    }
                }
                var inputFieldsByTm = FindObjectsOfType<TMPro.TMP_InputField>();
                foreach (var item in inputFieldsByTm)
                {
                    if (item.isFocused)
                    {
                        return;
                    }
                }

                EditorPanel<RoamingModePanel>.instance.Enable();

                CustomCursor.Hide();
                Roaming = true;
                view.LockCameraView();


                OnTurnOnRoamingMode();
            }
        }
    }

    void OnTurnOnRoamingMode()
    {
        Debug.Log("打开漫游模式");
        // Saved before being set to None so OnShutdownRomingMode can put it back.
        lastMode = (int)EditorPanel<VisionRuntimeEditor>.instance.Editor.Tools.Current;
        EditorPanel<VisionRuntimeEditor>.instance.Editor.Tools.Current = RuntimeTool.None;
        EditorOperateMask.singleton.SetOn();
    }
    void OnShutdownRomingMode()
    {
        Debug.Log("关闭漫游模式");
        EditorPanel<VisionRuntimeEditor>.instance.Editor.Tools.Current = (RuntimeTool)lastMode;
        EditorOperateMask.singleton.SetOff();
    }




    void EnableSpeedController()
    {
        SpeedDisplayer?.gameObject.SetActive(true);
    }
    void DisableSpeedController()
    {
        SpeedDisplayer?.gameObject.SetActive(false);
    }

    /// <summary>
    /// Alt switches between tuning the speed and moving; the slider is visible only while Alt is
    /// held.
    /// </summary>
    void RoamingMethod()
    {
        if (UserInputUtility.Alt)
        {
            EnableSpeedController();
        }
        else
        {
            DisableSpeedController();
        }

        if (UserInputUtility.Alt)
        {
            float scroll = UserInputUtility.GetMouseWheel();
            // The wheel delta becomes a multiplier: a delta of 0.1 turns 50 into 55, and a delta
            // of -1 gives 0, which the clamp raises to 5.
            scroll += 1;
            RoamSpeed *= scroll;
            RoamSpeed = Mathf.Clamp(RoamSpeed, 5, 500);
            if (SpeedDisplayer)
            {
                SpeedDisplayer.value = RoamSpeed;
            }
        }

        else
        {

            // Translate and Rotate work in local space by default, so vertical input moves along
            // the camera's own forward and horizontal input along its right, at RoamSpeed units
            // per second.
            transform.Translate(Vector3.forward * UserInputUtility.GetVertical() * RoamSpeed * Time.deltaTime);
            transform.Translate(Vector3.right * UserInputUtility.GetHorizontal() * RoamSpeed * Time.deltaTime);

            transform.Rotate(Vector3.up, UserInputUtility.GetMouseX());
            transform.Rotate(Vector3.left, UserInputUtility.GetMouseY());
            // Zeroing the z Euler angle after the two rotations removes any roll that combined yaw
            // and pitch introduce.
            var v3 = transform.localEulerAngles;
            v3.z = 0;
            transform.localEulerAngles = v3;
        }
    }

    /// <summary>
    /// Reports Busy whenever asked, whether or not roaming is on.
    /// </summary>
    public CursorState GetState()
    {
        return CursorState.Busy;
    }
}

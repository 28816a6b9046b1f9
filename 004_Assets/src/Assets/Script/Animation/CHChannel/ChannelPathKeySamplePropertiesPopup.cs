/*
 * Popup for a motion clip's duration and speed, which stay tied by PathLength = Speed × Length, so
 * entering one recomputes the other. In Start the instance registers as the static singleton and
 * hides itself. Enable shows it, positions it and fills the fields, and a click while the pointer
 * is off it hides it again. Fields accept decimal input only while being typed in and switch back
 * to standard on end edit, so the unit suffixes can be shown.
 */
using UnityEngine;
using UnityEngine.UI;
using static TimelineGUI_Character_Chanel;

public class ChannelPathKeySamplePropertiesPopup : UserHoveredObject
{
    [SerializeField] Text pathLength;
    [SerializeField] InputField RunTimeSpan;
    [SerializeField] InputField RunSpeed;

    public ChannelClip_MotivationClip Motion { get; private set; }

    static ChannelPathKeySamplePropertiesPopup singleton;

    /// <summary>
    /// While true, SetTimespan and SetSpeed rewrite only their own field and leave Motion
    /// unchanged.
    /// </summary>
    static bool lockValues;

    /// <summary>
    /// Set during end-edit handling so the text written there does not flip the field back to
    /// decimal-only input through the value-changed listeners.
    /// </summary>
    bool blockinput;

    protected override void Start()
    {
        base.Start();
        RunTimeSpan.onValueChanged.AddListener(enableRuntimeSpanFloatCheck);
        RunSpeed.onValueChanged.AddListener(enableRuntimeSpeedFloatCheck);

        RunTimeSpan.onEndEdit.AddListener(verifyTimeSpanString);
        RunSpeed.onEndEdit.AddListener(verifyRunspeedString);

        singleton = this;
        disable();
    }

    private void OnDestroy()
    {
        singleton = null;
    }

    private void Update()
    {
        if (UserInputUtility.Click && !MouseOn)
        {
            disable();
        }
    }
    void disable()
    {
        gameObject.SetActive(false);
    }

    public static void Enable(ChannelClip_MotivationClip motion, float positionY)
    {
        // Does nothing when no instance has registered.
        singleton?.enable(motion, positionY);
    }

    public void enable(ChannelClip_MotivationClip motion, float positionY)
    {
        Motion = motion;
        SetOn(positionY);
        UpdateValues();
    }

    private void UpdateValues()
    {
        lockValues = true;
        pathLength.text = $"{Motion.PathLength.ToString("F")}m";
        RunTimeSpan.contentType = InputField.ContentType.Standard;
        RunSpeed.contentType = InputField.ContentType.Standard;
        RunTimeSpan.text = $"{Motion.Length.ToString("F")} s";
        RunSpeed.text = $"{Motion.Speed.ToString("F")} m/s";
        lockValues = false;
    }
    public void SetOn(float height)
    {
        // The anchored y is the given height plus 45, and x comes from VAEditor.GetPointerWidth().
        height += 45f;
        gameObject.SetActive(true);
        float x = VAEditor.GetPointerWidth();
        var rect = transform as RectTransform;
        var pos = rect.anchoredPosition;
        pos.y = height;
        pos.x = x;

        rect.anchoredPosition = pos;
    }

    void enableRuntimeSpeedFloatCheck(string arg0)
    {
        if (!blockinput)
            RunSpeed.contentType = InputField.ContentType.DecimalNumber;
    }

    void enableRuntimeSpanFloatCheck(string arg0)
    {
        if (!blockinput)
            RunTimeSpan.contentType = InputField.ContentType.DecimalNumber;
    }

    void verifyTimeSpanString(string arg0)
    {

        blockinput = true;
        RunTimeSpan.contentType = InputField.ContentType.Standard;

        // Unparseable text, such as a value still carrying its " s" suffix, leaves Motion and the
        // field as they are.
        if (float.TryParse(arg0, out float value))
        {
            value = ClampTimespan(value);
            SetTimespan(value);
        }
        blockinput = false;
    }

    void verifyRunspeedString(string arg0)
    {
        blockinput = true;
        RunSpeed.contentType = InputField.ContentType.Standard;
        if (float.TryParse(arg0, out float value))
        {
            value = ClampSpeed(value);
            SetSpeed(value);
        }
        blockinput = false;
    }

    /// <summary>
    /// E.g. PathLength 10 and 4 s give Speed 2.5 m/s; the 0.01 lower clamp keeps the divisor
    /// non-zero.
    /// </summary>
    void SetTimespan(float value)
    {
        if (!lockValues)
        {
            Motion.Length = value;
            Motion.Speed = Motion.PathLength / value;
            RunSpeed.text = $"{Motion.Speed.ToString("F")} m/s";
        }

        RunTimeSpan.text = $"{value.ToString("F")} s";
    }
    float ClampTimespan(float value)
    {
        return Mathf.Clamp(value, 0.01f, 999999f);
    }

    void SetSpeed(float value)
    {
        if (!lockValues)
        {
            Motion.Length = Motion.PathLength / value;
            Motion.Speed = value;
            RunTimeSpan.text = $"{Motion.Length.ToString("F")} s";
        }
        RunSpeed.text = $"{value.ToString("F")} m/s";
    }
    float ClampSpeed(float value)
    {
        return Mathf.Clamp(value, 0.01f, 999999f);
    }
}

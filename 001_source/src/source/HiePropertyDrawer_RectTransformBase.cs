/*
 * Drawer for a RectTransform property that edits its anchored position, size delta and Z rotation.
 * Two vector fields write straight into the RectTransform. A slider and a number field both set
 * localEulerAngles, then copy the normalized angle into each other. Every edit ends by raising the
 * property's OnValueChanged callback, and SetProperty seeds all controls from the current
 * RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

public class HiePropertyDrawer_RectTransformBase : CalraRio.PropertyDrawer<HieProperty_RectTransform>
{
    [SerializeField] HiePropertyVector2Field anchorPositionField;
    [SerializeField] HiePropertyVector2Field sizeDeltaField;

    [SerializeField] HiePropertyDrawer_NumberField field;
    [SerializeField] Slider slider;
    [SerializeField] Button resetAnchorPosition;
    [SerializeField] Button resetSize;

    void Start()
    {
        // Spans just above -180 to 180, the range ClampToRange produces from Unity's 0 to 360
        // Euler angles.
        slider.minValue = -180 + 0.01f;
        slider.maxValue = 180;
        slider.onValueChanged.AddListener(SliderValueChanged);
        field.OnValueChanged.AddListener(FieldValueChanged);
        anchorPositionField.OnValueChanged = (AnchorPositionValueChanged);
        sizeDeltaField.OnValueChanged = (SizeValueChanged);
        resetAnchorPosition.onClick.AddListener(ResetAnchorPositionClicked);
        resetSize.onClick.AddListener(ResetSizeClicked);
    }

    void ResetSizeClicked()
    {
        // Without a Graphic the size is left as it is, but the field is still marked dirty and the
        // change is still raised.
        var graphic = reference.Value.GetComponent<Graphic>();
        if (graphic)
        {
            graphic.SetNativeSize();
        }

        sizeDeltaField.SetDirty();
        OnValueChange();
    }

    void ResetAnchorPositionClicked()
    {
        // The zero reaches the x/y inputs on the vector field's next Update.
        anchorPositionField.Value = Vector2.zero;
        anchorPositionField.SetDirty();
        OnValueChange();
    }

    private void SizeValueChanged()
    {
        reference.Value.sizeDelta = sizeDeltaField.Value;
        OnValueChange();
    }

    private void AnchorPositionValueChanged()
    {
        reference.Value.anchoredPosition = anchorPositionField.Value;
        OnValueChange();
    }

    private void FieldValueChanged(float arg0)
    {
        // Any X or Y rotation is discarded; the angle is then read back normalized before being
        // mirrored to the slider.
        SetAngleZ(arg0);
        UpdateSliderValue(computeAngleZ());
        OnValueChange();
    }

    private void SetAngleZ(float value)
    {
        reference.Value.localEulerAngles = new Vector3(0, 0, value);
    }

    private void SliderValueChanged(float arg0)
    {
        SetAngleZ(arg0);
        UpdateFieldValue(computeAngleZ());
        OnValueChange();
    }


    private void UpdateValues()
    {
        var rotatez = computeAngleZ();
        UpdateSliderValue(rotatez);
        UpdateFieldValue(rotatez);
    }

    void UpdateSliderValue(float anglez)
    {
        // Assigning only on a difference keeps slider and field from re-setting each other once
        // their values match.
        if (slider.value != anglez)
            slider.value = anglez;
    }

    void UpdateFieldValue(float anglez)
    {
        if (field.Value != anglez)
            field.Value = anglez;
    }

    private float computeAngleZ()
    {
        // Example: a localEulerAngles.z of 270 returns -90; 90 stays 90.
        var anglez = reference.Value.localEulerAngles.z;
        return ClampToRange(anglez);
    }

    /// <summary>
    /// Wraps by whole turns, so 540 becomes 180 and -190 becomes 170; values already in -180 to 180
    /// are returned unchanged.
    /// </summary>
    float ClampToRange(float anglez)
    {
        //NOTE: clamp to slider values.
        while (anglez > 180)
            anglez -= 360;
        while (anglez < -180)
            anglez += 360;
        return anglez;
    }

    void OnValueChange()
    {
        reference.OnValueChanged?.Invoke();
    }

    public override void SetProperty(HieProperty_RectTransform property)
    {
        reference = property;
        var rectTrans = reference.Value;
        // Values are stored on the fields first; SetDirty makes each field show them on its next
        // Update.
        anchorPositionField.Value = rectTrans.anchoredPosition;
        sizeDeltaField.Value = rectTrans.sizeDelta;
        anchorPositionField.SetDirty();
        sizeDeltaField.SetDirty();

        UpdateValues();
    }
}

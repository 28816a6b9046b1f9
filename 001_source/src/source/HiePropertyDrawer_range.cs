/*
 * Drawer for a float property bounded by its MinValue and MaxValue, where slider and number field
 * both write the property and are then both resynced from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HiePropertyDrawer_range : CalraRio.PropertyDrawer<HieProperty_Range>
{
    [SerializeField] private HiePropertyDrawer_NumberField field;
    [SerializeField] private Slider slider;

    void Start()
    {
        slider.onValueChanged.AddListener(SliderValueChanged);
        field.OnValueChanged.AddListener(FieldValueChanged);
    }

    private void FieldValueChanged(float arg0)
    {
        reference.Value = arg0;
        UpdateValues();
    }

    private void SliderValueChanged(float arg0)
    {
        // Slider input takes the same path as typed input.
        FieldValueChanged(arg0);
    }


    public override void SetProperty(HieProperty_Range property)
    {
        reference = property;
        FieldText.text = property.FieldName;
        slider.minValue = reference.MinValue;
        slider.maxValue = reference.MaxValue;
        UpdateValues();
    }

    public override void Refresh()
    {
        UpdateValues();
    }

    void UpdateValues()
    {
        // Assigned only on a difference, so resyncing does not re-set a control already showing
        // the value.
        if (slider.value != reference.Value)
            slider.value = reference.Value;
        if (field.Value != reference.Value)
            field.Value = reference.Value;
    }
}

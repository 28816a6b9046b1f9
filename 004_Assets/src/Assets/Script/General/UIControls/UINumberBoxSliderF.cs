/*
 * Adds a Slider kept in step with the value in both directions. Slider moves call SetValue, and
 * value changes move the slider. lockSliderEvent stops each direction from echoing back into the
 * other. The slider bounds are copied from the range once, in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINumberBoxSliderF : UINumberBoxInputableF
{
    public Slider valueSlider;

    bool lockSliderEvent = false;


    protected override void Start()
    {
        if (valueSlider)
        {
            valueSlider.minValue = ___dRanged.Min;
            valueSlider.maxValue = ___dRanged.Max;
            // Value is still the initial 0 here; the default arrives in base.Start through the
            // listener registered below.
            valueSlider.value = Value;
            valueSlider.onValueChanged.AddListener(OnSliderValueChange);
            OnValueChanged.AddListener(SetSliderValue);
        }

        base.Start();
    }

    private void SetSliderValue(float value)
    {
        lockSliderEvent = true;
        // Clamped again in case the range object has changed since the slider's bounds were
        // copied.
        valueSlider.value = Mathf.Clamp(value, ___dRanged.Min, ___dRanged.Max);
        lockSliderEvent = false;
    }

    private void OnSliderValueChange(float v)
    {
        if (lockSliderEvent) return;
        lockSliderEvent = true;
        SetValue(valueSlider.value);
        lockSliderEvent = false;
    }
}

/*
 * Drawer for a float whose slider range is one of six decade bands picked with toggles. The band
 * is chosen from the value when the property is set or a number is typed, and turning a toggle on
 * switches the band. Every band change clamps the property's value into the new slider bounds.
 * Slider moves write the value and clamp it the same way but never change the band.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HiePropertyDrawer_userrange : CalraRio.PropertyDrawer<HieProperty_UserRange>
{
    //0.001 ~ 0.01
    //0.01 ~ 0.1
    //0.1 ~ 1
    //1 - 10
    //10 - 100
    //100 - 1000

    [SerializeField] Slider slider;
    [SerializeField] HiePropertyDrawer_NumberField field;
    [SerializeField] Text field_min;
    [SerializeField] Text field_max;
    [SerializeField] List<Toggle> enums = new List<Toggle>();
    bool updatingBounds;


    // Start is called before the first frame update
    void Start()
    {
        slider.onValueChanged.AddListener(sliderValueChanged);
        field.OnValueChanged.AddListener(fieldValueChanged);

        for (int i = 0; i < enums.Count; i++)
        {
            // Copies the index because the for-loop variable is shared by all the lambdas and
            // would otherwise read its final value.
            var curIndex = i;
            enums[i].onValueChanged.AddListener((val) =>
            {
                // Turning a toggle off is ignored; only the one switched on picks the band.
                if (val)
                {
                    setActiveEnumIndex(curIndex);
                }
            });
        }
    }

    void setActiveEnumIndex(int curIndex)
    {
        //force set it on
        if (!enums[curIndex].isOn)
            enums[curIndex].isOn = true;

        // An index outside 0 to 5 leaves both bounds at 0.
        float minValue = 0, maxValue = 0;

        switch (curIndex)
        {
            case 0:
                field_min.text = "0.001";
                field_max.text = "0.01";
                minValue = 0.001f;
                maxValue = 0.01f;
                break;
            case 1:
                field_min.text = "0.01";
                field_max.text = "0.1";
                // Each lower bound sits just above the previous band's top, so a value clamped to
                // it is still put in this band by ResetEnumsValue's strict greater-than, e.g.
                // 0.010001 goes to band 1.
                minValue = 0.010001f;
                maxValue = 0.1f;
                break;
            case 2:
                field_min.text = "0.1";
                field_max.text = "1";
                minValue = 0.10001f;
                maxValue = 1;
                break;
            case 3:
                field_min.text = "1";
                field_max.text = "10";
                minValue = 1.001f;
                maxValue = 10;
                break;
            case 4:
                field_min.text = "10";
                field_max.text = "100";
                minValue = 10.001f;
                maxValue = 100;
                break;
            case 5:
                field_min.text = "100";
                field_max.text = "1000";
                minValue = 100.001f;
                maxValue = 1000f;
                break;
        }


        // Changing the bounds can clamp the slider and raise its change event; the flag makes
        // sliderValueChanged ignore that, so only Refresh writes the clamped value.
        updatingBounds = true;
        slider.minValue = minValue;
        slider.maxValue = maxValue;
        updatingBounds = false;
        Refresh();
    }

    private void fieldValueChanged(float arg0)
    {
        reference.Value = arg0;
        ResetEnumsValue();
    }

    private void sliderValueChanged(float arg0)
    {
        if (updatingBounds)
            return;
        reference.Value = arg0;
        Refresh();
    }

    public override void SetProperty(HieProperty_UserRange property)
    {
        reference = property;
        FieldText.text = property.FieldName;
        ResetEnumsValue();
    }

    void ResetEnumsValue()
    {
        var value = reference.Value;
        // Strict comparisons: exactly 100 goes to band 4 and exactly 1 to band 2; 0 or a negative
        // value lands in band 0 and is then clamped up to 0.001.
        if (value > 100)
        {
            setActiveEnumIndex(5);
            return;
        }

        if (value > 10)
        {
            setActiveEnumIndex(4);
            return;
        }

        if (value > 1)
        {
            setActiveEnumIndex(3);
            return;
        }

        if (value > .1f)
        {
            setActiveEnumIndex(2);
            return;
        }


        if (value > .01f)
        {
            setActiveEnumIndex(1);
            return;
        }

        setActiveEnumIndex(0);
    }

    public override void Refresh()
    {
        RefreshValue();
    }

    void RefreshValue()
    {
        // Writes the clamped value back to the property; in band 2 (0.10001 to 1), 0.05 becomes
        // 0.10001.
        var value = reference.Value = Mathf.Clamp(reference.Value, slider.minValue, slider.maxValue);
        if (field.Value != value)
            field.Value = value;
        if (slider.value != value)
            slider.value = value;
    }
}

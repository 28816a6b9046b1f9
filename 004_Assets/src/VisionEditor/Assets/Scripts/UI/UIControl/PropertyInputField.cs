/*
 * An integer box with a reset button that loads a serialized default. Value re-parses the text on
 * every read, so empty or unparsable text reads as 0. Only SetValue clamps to Range; typed text is
 * not clamped. Init must be called by the owner to wire the listeners and order the range.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PropertyInputField : MonoBehaviour
{
    public InputField numerInputField;

    public Button ResetButton;

    [SerializeField]
    private Range Range;

    [SerializeField]
    private int defaultValue = 2;

    private int m_Value;
    public int Value
    {
        get
        {
            return GetValue();
        }
    }

    private int GetValue()
    {
        int.TryParse(numerInputField.text, out m_Value);
        return m_Value;
    }

    /// <summary>
    /// Unity editor callback that finds the child input field and button when the component is
    /// added or reset.
    /// </summary>
    private void Reset()
    {
        numerInputField = GetComponentInChildren<InputField>();
        ResetButton = GetComponentInChildren<Button>();
        if (numerInputField)
        {
            numerInputField.contentType = InputField.ContentType.IntegerNumber;
        }
    }

    internal void Init()
    {
        numerInputField.onValueChanged.AddListener(OnChangeTextValue);
        ResetButton.onClick.AddListener(ResetValue);

        // Swaps Min and Max without a temporary. For example, Min 3 and Max 1 give Min 4, then Max
        // 3, then Min 1.
        if (Range.Min > Range.Max)
        {
            Range.Min = Range.Max + Range.Min;
            Range.Max = Range.Min - Range.Max;
            Range.Min = Range.Min - Range.Max;
        }
    }

    private void OnChangeTextValue(string arg0)
    {
        int.TryParse(arg0, out m_Value);
    }


    private void ResetValue()
    {
        SetValue(defaultValue);
    }

    public void SetValue(int value)
    {
        value = Mathf.Clamp(value, Range.Min, Range.Max);
        m_Value = value;
        numerInputField.text = value.ToString();
    }
}

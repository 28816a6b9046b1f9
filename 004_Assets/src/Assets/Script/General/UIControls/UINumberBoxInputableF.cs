/*
 * Adds an InputField to the float number box. Text submitted at end of edit is parsed and applied
 * through SetValue. Every value change writes the value back into the field.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINumberBoxInputableF : UINumberBoxF
{
    public InputField valueInputField;
    private bool LockEvent = false;

    protected override void Start()
    {
        if (valueInputField)
        {
            valueInputField.contentType = InputField.ContentType.DecimalNumber;
            valueInputField.onEndEdit.AddListener(OnInputFieldSubmitValue);
            // Registered before base.Start, so the default value applied there already appears in
            // the text.
            OnValueChanged.AddListener(ChangeTxtValue);
        }
        base.Start();
    }

    protected virtual void ChangeTxtValue(float value)
    {
        LockEvent = true;
        // The "F" format gives two decimals by default in the current culture; for example 0.5
        // becomes "0.50".
        valueInputField.text = value.ToString("F");
        LockEvent = false;
    }

    private void OnInputFieldSubmitValue(string arg0)
    {
        Debug.Log($"{name} value has changed.");
        if (LockEvent) return;

        LockEvent = true;
        // Unparsable text changes nothing.
        if (float.TryParse(arg0, out var m_value))
        {
            SetValue(m_value);
            // Rewrites the field with the clamped value; typing 5 with a maximum of 1 shows
            // "1.00".
            ChangeTxtValue(Value);
        }

        LockEvent = false;
    }
}

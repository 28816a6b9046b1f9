/*
 * Drawer that binds an InputField to a string property, writing every keystroke and the
 * end-of-edit text into the property's Value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HiePropertyDrawer_Text : CalraRio.PropertyDrawer<HieProperty_Text>
{
    [SerializeField] InputField input;

    private void Start()
    {
        // Lets the input text be clipped by the Mask that DynamicPropertiesDrawer puts on the
        // panel.
        input.textComponent.maskable = true;
        // Clears runtime listeners so TrySubmitValue is the only one added here for end of edit.
        input.onEndEdit.RemoveAllListeners();
        input.onEndEdit.AddListener(TrySubmitValue);

        input.onValueChanged.AddListener(InputTextChanged);
    }

    private void InputTextChanged(string arg0)
    {
        reference.Value = arg0;
    }

    public override void SetProperty(HieProperty_Text property)
    {
        reference = property;
        FieldText.text = reference.FieldName;
        input.text = reference.Value;
    }

    void TrySubmitValue(string arg0)
    {
        reference.Value = arg0;
        Debug.LogWarning("TODO:创建Edit 的UndoRedo");
    }
}

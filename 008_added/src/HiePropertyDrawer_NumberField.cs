/*
 * A number field whose Value setter is the single path for changes: it rounds integer fields,
 * ignores unchanged values, then updates the text and raises OnValueChanged. Typed input is
 * applied when editing ends, and the old text is restored if parsing fails. A horizontal drag adds
 * delta.x times DragSensetive.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A number field of the HIE properties panel: typed in its input field or dragged, it raises OnValueChanged when its value changes.
/// </summary>
public class HiePropertyDrawer_NumberField : MonoBehaviour, IDragHandler
{
    [SerializeField] private InputField input;
    [SerializeField] private Text tips;
    [SerializeField] private NumberFieldType type = NumberFieldType.Decimal;
    private float m_value;

    public UnityEvent<float> OnValueChanged = new UnityFloatEvent();
    public float DragSensetive { get; set; } = 1f;

    public float Value
    {
        get => m_value;
        set
        {
            // For example, an Integer field at 3 dragged by 0.4 becomes 3.4, which rounds back to
            // 3, so no event fires. Drags of less than half a unit per event never move an integer
            // field.
            if (type == NumberFieldType.Integer)
                value = Mathf.Round(value);
            if (m_value == value)
                return;
            m_value = value;
            if (input)
                input.text = value.ToString();
            OnValueChanged.Invoke(value);
        }
    }

    void Start()
    {
        if (input)
            input.onEndEdit.AddListener(OnEndEdit);
    }

    private void OnEndEdit(string text)
    {
        if (float.TryParse(text, out var v))
            Value = v;
        else if (input)
            input.text = m_value.ToString();
    }

    public void OnDrag(PointerEventData eventData)
    {
        Value += eventData.delta.x * DragSensetive;
    }

    public void SetTipsText(string text, Color color)
    {
        if (!tips)
            return;
        tips.text = text;
        tips.color = color;
    }
}

/*
 * Float number field whose range, default and step come from serialized fields. Its conversions
 * are identity. It reports changes through the public OnValueChanged.
 */
using UnityEngine;
using UnityEngine.Events;

public class UINumberBoxF : UINunberField<float> {
    [SerializeField]
    private float m_DefaultValue;
    [SerializeField]
    private float m_MaxValue=1;
    [SerializeField]
    private float m_Step=0.1f;
    [SerializeField]
    private float m_MinValue;

    public UnityFloatEvent OnValueChanged = new UnityFloatEvent();
    protected override UnityEvent<float> __OnValueChanged => OnValueChanged;

    /// <summary>
    /// A new range object is built on every access, so Inspector edits to the bounds take effect on
    /// the next change.
    /// </summary>
    protected override __dabnProperties ___dRanged => GenerateLabelRange();

    private __dabnProperties GenerateLabelRange()
    {
        return new __dabnProperties(m_MinValue, m_MaxValue, m_DefaultValue, m_Step);
    }

    protected override float toD(float value)
    {
        return value;
    }

    protected override float toT(float value)
    {
        return value;
    }
}

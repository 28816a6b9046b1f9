/*
 * Generic number box that stores its value as a float and converts to and from T through the
 * subclass's toD and toT. Every change path ends in ___onvalueChange: SetValue, step up and down,
 * and reset to default. That method clamps to the range from ___dRanged, then raises the
 * subclass's event with the converted value. ___dRanged is read again on each change. Start
 * applies the default value.
 */
using System;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.EventSystems;


public abstract class AbstractNumberBox<T> : UIBehaviour
{

    protected abstract __dabnProperties ___dRanged { get; }

    /// <summary>
    /// Orders the two bounds so Min never exceeds Max whatever the argument order; for example (5,
    /// 1, …) gives Min 1 and Max 5. Default and step are stored unclamped; the default is clamped
    /// only when it is applied.
    /// </summary>
    protected class __dabnProperties
    {
        public float Max, Min, Step, DefaultValue;
        public __dabnProperties(float valueA, float valueB, float defaultValue, float step)
        {
            this.Step = step;
            this.DefaultValue = defaultValue;
            if (valueA.Equals(valueB))
            {
                this.Min = this.Max = valueA;
                return;
            }
            else if (valueA > valueB)
            {
                this.Max = valueA;
                this.Min = valueB;
                return;
            }
            else
            {
                this.Min = valueA;
                this.Max = valueB;
            }
        }
    }

    protected abstract float toD(T value);
 
    protected abstract T toT(float value);

    private float ___m_value;

    /// <summary>
    /// Returning null means no notification; the null-conditional Invoke then does nothing.
    /// </summary>
    protected virtual UnityEvent<T> __OnValueChanged => null;

    public T Value { get { return toT(___m_value); } }


    public void SetValue(T t)
    {
        ___m_value = toD(t);
        ___onvalueChange();
    }

    protected override void Start()
    {
        SetAsDefaultValue();
    }

    protected void ___stepUp()
    {
        ___m_value += ___dRanged.Step;
        ___onvalueChange();
    }

    protected void ___stepDown()
    {
        ___m_value -= ___dRanged.Step;
        ___onvalueChange();
    }

    public void SetAsDefaultValue()
    {
        ___m_value = ___dRanged.DefaultValue;
        ___onvalueChange();
    }

    private void ___onvalueChange()
    {
        // A step can overshoot the range, and this clamp pulls it back. For example, 0.95 + 0.1 =
        // 1.05 becomes 1 when Max is 1.
        var newValue = Mathf.Clamp(___m_value, ___dRanged.Min, ___dRanged.Max);
        this.___m_value = newValue;
        __OnValueChanged?.Invoke(Value);
    }
}

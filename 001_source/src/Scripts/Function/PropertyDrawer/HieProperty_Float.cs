/*
 * Holds a float value; SetValue stores it and raises OnValueChanged only on a real change, while
 * assigning value directly skips the notification.
 */
using System;
using UnityEngine;

public class Property_Float : IProperty<float>
{
    public float value { get; set; }

    public Action<float> OnValueChanged { get; set; }

    public int Height => 25;

    public int Location { get; set; }

    public string PropertyType => "string";
    
    [Obsolete("可以外部创建这个预制对象, 然后调用SetValue改变这个属性的value;setValue会触发OnValueChanged", true)]
    public void Create(RectTransform parent)
    {
       
    }

    /// <summary>
    /// Setting 2.5 when value is already 2.5 leaves it unchanged and fires nothing.
    /// </summary>
    public void SetValue(float value)
    {
        if(!this.value.Equals(value))
        {
            this.value = value;
            OnValueChanged?.Invoke(value);
        }
    }
}

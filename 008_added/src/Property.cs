using System;
using UnityEngine;

/// <summary>
/// Base of the properties shown by the HIE properties panel (HieProperty_*): a named row of a given type.
/// </summary>
public abstract class Property : IProperty
{
    public string FieldName { get; set; }
    public string[] interestkeywords { get; set; }
    public abstract string PropertyType { get; }
    public virtual int Height => 25;
    public int Location { get; set; }

    /// <summary>
    /// Creates this property's row under parent, at Location.
    /// </summary>
    public virtual void Create(RectTransform parent)
    {
        var row = new GameObject("_" + PropertyType + "_" + FieldName, typeof(RectTransform));
        var rect = row.GetComponent<RectTransform>();
        rect.SetParent(parent, false);
        rect.anchoredPosition = new Vector2(0, Location);
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, Height);
    }
}

/// <summary>
/// A property whose value is read and written through Get and Set.
/// </summary>
public abstract class Property<T> : Property
{
    public Func<T> Get { get; set; }
    public Action<T> Set { get; set; }
    public Action OnValueChanged;

    public T Value
    {
        get => Get != null ? Get() : default;
        set => Set?.Invoke(value);
    }
}

public class HieProperty_float : Property<float>
{
    public override string PropertyType => "float";
}

/*
 * Declares a property with a type name, a height, a settable location and a Create step.
 */
using UnityEngine;

public interface IProperty
{
    string PropertyType { get; }
    int Height { get; }
    int Location { get; set; }

    void Create(RectTransform parent);
}

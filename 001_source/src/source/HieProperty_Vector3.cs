/*
 * Vector3 property keyed "vector3old", with no getter or setter of its own.
 */
using UnityEngine;

public class HieProperty_Vector3old : Property<Vector3>
{
    public override string PropertyType => "vector3old";
}

/*
 * Vector3 property keyed "vector3", adding a reset callback and a drag sensitivity.
 */
using System;
using UnityEngine;

public class HieProperty_Vector3 : Property<Vector3>
{
    public override string PropertyType => "vector3";
    public Action OnResetClick;
    public float DragSensortive { get; set; } = 1.23f;
}

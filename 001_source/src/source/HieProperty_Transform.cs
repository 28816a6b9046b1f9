/*
 * Transform property keyed "transform" that keeps its object in a private field, null until Set is
 * called.
 */
using UnityEngine;

public class HieProperty_Transform : Property<Transform>
{
    private Transform referenceTransform;

    public override string PropertyType => "transform";

    public HieProperty_Transform()
    {
        Get = () => referenceTransform;
        Set = (Transform obj) => { referenceTransform = obj; };
    }
}

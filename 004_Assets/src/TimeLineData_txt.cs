/*
 * Holds a text item's size, position, rotation, scale, font size and text JSON as one value-type
 * snapshot.
 */
using UnityEngine;
using Vision.Module;

public struct TimeLineData_txt
{
    public Vector2 Size { get; set; }

    public Vector3 Position { get; set; }

    public Quaternion Rotation { get; set; }

    public Vector3 LocalScale { get; set; }

    public float FontSize { get; set; }

    public string TextJson { get; set; }
}

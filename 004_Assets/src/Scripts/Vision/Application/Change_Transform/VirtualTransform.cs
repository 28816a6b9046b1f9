/*
 * Plain copy of a transform's pose that can be stored and later applied back to a transform.
 */
using UnityEngine;
using Vision.Module; 

public class VirtualTransform
{
    public Vector3 Position { get; set; }
    public Quaternion Rotation{ get; set; }
    public Vector3 LocalPosition { get; set; }
    public Vector3 LocalEulerAngles { get; set; }
    public Vector3 LocalScale { get; set; }

    /// <summary>
    /// Applies only the world position, the world rotation and the local scale; LocalPosition and
    /// LocalEulerAngles are not written.
    /// </summary>
    public void ToTransform(Transform target) 
    {
        target.transform.position = Position;
        target.transform.rotation = Rotation;
        target.transform.localScale = LocalScale;
    }

    /// <summary>
    /// LocalScale is set to one instead of being read from origin, so applying the result sets the
    /// target's scale to 1.
    /// </summary>
    public static VirtualTransform FromTransform(Transform origin) 
    {
        return new VirtualTransform()
        {
            Position = origin.position,
            Rotation = origin.rotation,
            LocalEulerAngles = origin.localEulerAngles,
            LocalPosition = origin.localPosition,
            LocalScale = Vector3.one
        };
    }
}

/*
 * Obsolete world-space pose holder that stores position and rotation only, not scale. ToTransform
 * writes back exactly what FromTransform read.
 */
using UnityEngine;

namespace Vision.Module
{
    //自定义的变换方法，原先是以父对象作为锚点，记录时候我们直接记录世界坐标
    [System.Obsolete ("using TransformData instead")]
    public class VisionTransform
    {
        public Vector3 WorldPosition { get; set; }
        public Quaternion Rotation { get; set; }
        public void FromTransform (Transform origin)
        {
            WorldPosition = origin.position;
            Rotation = origin.rotation;
        }
        public void ToTransform (Transform transform)
        {
            transform.position = WorldPosition;
            transform.rotation = Rotation;
        }
    }
}

/*
 * Stores a transform's world position, world rotation and local scale. ReadFromTransform captures
 * these values and WriteToTransform applies them back.
 */
using UnityEngine;

/// <summary>
/// 素材的位置数据，记录世界坐标下的位置与旋转，以及本地缩放
/// </summary>
public class TransformData
{
    public Vector3 Position { get; set; }
    public Vector3 EulerAngles { get; set; }
    /// <summary>
    /// 本地缩放，默认为画布中素材的 1000（2D 根节点是缩放 0.001 的世界空间界面；粘贴、克隆也如此设置）
    /// </summary>
    public Vector3 Scale { get; set; } = Vector3.one * 1000;

    /// <summary>
    /// 从变换读取位置数据
    /// </summary>
    public void ReadFromTransform(Transform transform)
    {
        Position = transform.position;
        EulerAngles = transform.eulerAngles;
        Scale = transform.localScale;
    }

    /// <summary>
    /// 将位置数据写入变换
    /// </summary>
    public void WriteToTransform(Transform transform)
    {
        // Position and rotation are written in world space but scale in local space, so the result
        // depends on the transform's parent at write time.
        transform.position = Position;
        transform.eulerAngles = EulerAngles;
        transform.localScale = Scale;
    }
}

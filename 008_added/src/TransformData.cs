using UnityEngine;

/// <summary>
/// 素材的位置数据，记录世界坐标下的位置与旋转，以及本地缩放
/// </summary>
public class TransformData
{
    public Vector3 Position { get; set; }
    public Vector3 EulerAngles { get; set; }
    public Vector3 Scale { get; set; } = Vector3.one;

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
        transform.position = Position;
        transform.eulerAngles = EulerAngles;
        transform.localScale = Scale;
    }
}

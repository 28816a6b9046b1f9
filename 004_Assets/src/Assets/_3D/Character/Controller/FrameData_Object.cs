/// <summary>
/// 具体模型的帧信息
/// </summary>
public class FrameData_Object : IFrameData
{
    /// <summary>
    /// Transform state of the model recorded for this frame.
    /// </summary>
    public TransformSnapshot transform;
}

/// <summary>
/// 灯光的帧信息
/// </summary>
public class FrameData_Light : FrameData_Object
{
    /// <summary>
    /// Light state captured for this frame, next to the inherited transform.
    /// </summary>
    public LightSnapshot light;
}

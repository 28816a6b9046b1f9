/// <summary>
/// 时间线上某一帧的数据（模型、灯光等各自的帧信息）
/// </summary>
public interface IFrameData
{
}

/// <summary>
/// 一段范围（时间轴上的秒或像素）：最小值与最大值
/// </summary>
public struct RangeProvider
{
    public float min;
    public float max;
}

namespace CalraRio.Unity
{
    /// <summary>
    /// 时间线对象的种类
    /// </summary>
    public enum VisionItemType
    {
        Unknown,
        Video,
    }
}

namespace Vision.Module
{
    /// <summary>
    /// 版本标记（值参与版本的大小比较：Alpha &lt; Beta &lt; Trial &lt; Release &lt; Pro）
    /// </summary>
    public enum VersionMark
    {
        Alpha,
        Beta,
        Trial,
        Release,
        Pro
    }
}

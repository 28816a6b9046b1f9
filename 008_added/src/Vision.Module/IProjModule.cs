namespace Vision.Module
{
    /// <summary>
    /// 随项目保存的独立模块（如 VisionGround 地面），由 IProjModuleHandle&lt;T&gt; 处理
    /// </summary>
    public interface IProjModule
    {
    }
}

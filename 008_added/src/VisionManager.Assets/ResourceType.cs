/*
 * Three sources a resource can come from: local, network, or template.
 */
namespace VisionManager.Assets
{
    /// <summary>
    /// 资源的来源
    /// </summary>
    public enum ResourceType
    {
        本地资源,
        网络资源,
        模板资源
    }
}

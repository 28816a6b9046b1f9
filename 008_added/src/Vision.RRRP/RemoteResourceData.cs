using System.Collections.Generic;

namespace Vision.RRRP
{
    /// <summary>
    /// 服务器资源列表（update.json 列出的每个 json 文件）
    /// </summary>
    public class RemoteResourceData
    {
        public List<RRDItem> Items { get; set; } = new List<RRDItem>();
    }

    /// <summary>
    /// 服务器上的一个资源，对应本地数据库 ManagedPack 表的一行
    /// </summary>
    public class RRDItem
    {
        public string Name { get; set; }
        public int Version { get; set; }
        /// <summary>
        /// 0 资源包(bundle)，1 天空盒，2 预加载文件(pprl)
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 访问权限（0 免费）
        /// </summary>
        public int Access { get; set; }
        public string SHA_1 { get; set; }
        /// <summary>
        /// 相对资源服务器根目录的地址
        /// </summary>
        public string RequestURL { get; set; }
        public string Tags { get; set; }
        public string uid { get; set; }
        public string Thumbnail { get; set; }
        public string Append { get; set; }
    }
}
